/*
 * Settable CDN URL and resource id; the media extensions read CdnUrl.
 */
namespace Lornerix.Optimizely.Models.Media
{
    public interface ILornerixCdnMedia
    {
        string? CdnUrl { get; set; }

        string? CdnResourceId { get; set; }
    }
}
