using EPiServer.Core;

namespace Lornerix.Optimizely.Services
{
    /// <summary>
    /// Resolves Lornerix media content by contentId or by url,
    /// for the metadata-sync lookup endpoint.
    /// </summary>
    public interface ILornerixMediaResolver
    {
        /// <summary>Resolve a Lornerix media IContent from contentId and/or url.</summary>
        IContent? Resolve(string contentId, string url);
    }
}
