/*
 * Reads alt text, description and photographer from a content item when it is one of three media
 * types, replacing null fields with empty strings. Any other content yields three empty strings
 * and false, so callers can branch on the result and still use the values safely.
 */
using EPiServer.Core;
using Lornerix.Optimizely.Models.Media;

namespace Lornerix.Optimizely.Utility;

public sealed record LornerixMetadataValues(string AltText, string Description, string Photographer);

public static class LornerixMetadata
{
    public static bool TryGet(IContent content, out LornerixMetadataValues values)
    {
        // Switch cases are tested in order, so an item matching more than one listed type takes
        // the values of the first matching case.
        switch (content)
        {
            case LornerixImageMedia image:
                values = new LornerixMetadataValues(image.AltText ?? "", image.Description ?? "", image.Photographer ?? "");
                return true;
            case LornerixSvgMedia svg:
                values = new LornerixMetadataValues(svg.AltText ?? "", svg.Description ?? "", svg.Photographer ?? "");
                return true;
            case LornerixMedia media:
                values = new LornerixMetadataValues(media.AltText ?? "", media.Description ?? "", media.Photographer ?? "");
                return true;
            default:
                values = new LornerixMetadataValues("", "", "");
                return false;
        }
    }
}
