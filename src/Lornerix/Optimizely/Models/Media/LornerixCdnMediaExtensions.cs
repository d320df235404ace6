/*
 * Extension checks on content carrying a CDN URL. IsCdnBacked only needs a non-blank CdnUrl, while
 * GetCdnUrl also demands an absolute http or https URL, so "cdn/a.jpg" counts as CDN-backed yet
 * yields null.
 */
using System;
using EPiServer.Core;

namespace Lornerix.Optimizely.Models.Media
{
    public static class LornerixCdnMediaExtensions
    {
        public static bool IsCdnBacked(this IContent content) =>
            content is ILornerixCdnMedia cdnMedia && !string.IsNullOrWhiteSpace(cdnMedia.CdnUrl);

        public static string? GetCdnUrl(this IContent content)
        {
            if (!(content is ILornerixCdnMedia cdnMedia) || !IsAbsoluteHttpUrl(cdnMedia.CdnUrl))
            {
                return null;
            }

            return cdnMedia.CdnUrl;
        }

        private static bool IsAbsoluteHttpUrl(string? url) =>
            Uri.TryCreate(url, UriKind.Absolute, out var uri) &&
            (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
    }
}
