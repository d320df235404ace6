/*
 * Exposes an extension method that passes rich text through the registered metadata synchronizer.
 * It returns the input unchanged when the input is null or empty, or when no synchronizer is
 * registered.
 */
using EPiServer.Core;
using EPiServer.ServiceLocation;
using Lornerix.Optimizely.Services;

namespace Lornerix.Optimizely.Utility;

public static class XhtmlStringLornerixExtensions
{
    /// <summary>
    /// Syncs <c>alt</c>, <c>data-description</c>, and <c>data-photographer</c> on
    /// Lornerix <c>img</c> tags from the linked content.
    /// </summary>
    public static XhtmlString WithLornerixMetadata(this XhtmlString xhtmlString)
    {
        if (xhtmlString == null || xhtmlString.IsEmpty)
            return xhtmlString;

        if (!ServiceLocator.Current.TryGetExistingInstance<ILornerixXhtmlMetadataSynchronizer>(out var synchronizer))
            return xhtmlString;

        return synchronizer.Synchronize(xhtmlString);
    }
}
