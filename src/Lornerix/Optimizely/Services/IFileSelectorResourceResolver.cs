/*
 * Contract exposing a script URL and a style URL, both read-only.
 */
namespace Lornerix.Optimizely.Services
{
    public interface IFileSelectorResourceResolver
    {
        string ScriptUrl { get; }

        string StyleUrl { get; }
    }
}
