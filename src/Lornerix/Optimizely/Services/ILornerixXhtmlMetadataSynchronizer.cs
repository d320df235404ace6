using EPiServer.Core;
using Lornerix.Optimizely.Utility;

namespace Lornerix.Optimizely.Services
{
    /// <summary>
    /// Synchronizes the alt/title attributes on img tags in rich-text content with the current Lornerix metadata.
    /// </summary>
    public interface ILornerixXhtmlMetadataSynchronizer
    {
        /// <summary>
        /// Returns a new XhtmlString whose Lornerix images have their alt/title attributes refreshed from Optimizely metadata.
        /// </summary>
        XhtmlString Synchronize(XhtmlString xhtmlString);

        /// <summary>
        /// Same as <see cref="Synchronize(XhtmlString)"/> but operates on a raw HTML fragment string.
        /// </summary>
        string SynchronizeHtml(string html);
    }
}
