/*
 * Finds the content item behind a media reference by trying several sources in order and returning
 * the first that loads. The sources are a parsed content ID, a permanent-link GUID in the URL, a
 * number after ",," in the URL, and finally URL routing. Each reference is loaded without its
 * version part. Null is returned when no source yields content or routing throws.
 */
using EPiServer;
using EPiServer.Core;
using EPiServer.Web;
using EPiServer.Web.Routing;
using System.Text.RegularExpressions;

namespace Lornerix.Optimizely.Services;

public class LornerixMediaResolver : ILornerixMediaResolver
{
    /// <summary>
    /// Matches "/link/" followed by 32 hex digits and an optional ".aspx"; the digits are the GUID
    /// in "N" format.
    /// </summary>
    private static readonly Regex PermanentLinkRegex = new(
        @"/link/([0-9a-fA-F]{32})(?:\.aspx)?",
        RegexOptions.Compiled | RegexOptions.CultureInvariant);

    /// <summary>
    /// Captures the number after ",," and ignores a "_" suffix, so ",,42_105" yields 42.
    /// </summary>
    private static readonly Regex EditModeIdRegex = new(
        @",,(\d+)(?:_\d+)?",
        RegexOptions.Compiled | RegexOptions.CultureInvariant);

    private readonly IContentLoader _contentLoader;
    private readonly IPermanentLinkMapper _permanentLinkMapper;
    private readonly IUrlResolver _urlResolver;

    public LornerixMediaResolver(
        IContentLoader contentLoader,
        IPermanentLinkMapper permanentLinkMapper,
        IUrlResolver urlResolver)
    {
        _contentLoader = contentLoader;
        _permanentLinkMapper = permanentLinkMapper;
        _urlResolver = urlResolver;
    }

    public IContent? Resolve(string? contentId, string? url)
    {
        // An ID that parses but does not load does not stop the search; the URL steps still run.
        if (!string.IsNullOrWhiteSpace(contentId)
            && ContentReference.TryParse(contentId, out var contentLink)
            && !ContentReference.IsNullOrEmpty(contentLink)
            && TryLoad(contentLink, out var byId))
        {
            return byId;
        }

        if (string.IsNullOrWhiteSpace(url))
            return null;

        var permanentLinkMatch = PermanentLinkRegex.Match(url);
        if (permanentLinkMatch.Success && Guid.TryParseExact(
                permanentLinkMatch.Groups[1].Value, "N", out var permanentLinkId))
        {
            var permanentLink = _permanentLinkMapper.Find(permanentLinkId);
            if (permanentLink != null && !ContentReference.IsNullOrEmpty(permanentLink.ContentReference)
                && TryLoad(permanentLink.ContentReference, out var byPermanentLink))
            {
                return byPermanentLink;
            }
        }

        // The first ",," match anywhere in the URL is used.
        var editModeIdMatch = EditModeIdRegex.Match(url);
        if (editModeIdMatch.Success
            && int.TryParse(editModeIdMatch.Groups[1].Value, out var editModeId)
            && TryLoad(new ContentReference(editModeId), out var byEditModeId))
        {
            return byEditModeId;
        }

        try
        {
            var relativeUrl = url.Trim();
            // The query and the fragment are cut off, so "/media/a.jpg?w=100#x" is routed as
            // "/media/a.jpg".
            var queryIndex = relativeUrl.IndexOfAny(['?', '#']);
            if (queryIndex >= 0)
                relativeUrl = relativeUrl[..queryIndex];

            return _urlResolver.Route(new UrlBuilder(relativeUrl));
        }
        catch
        {
            return null;
        }
    }

    private bool TryLoad(ContentReference contentLink, out IContent? content)
    {
        // When the load fails, content is set to null whatever TryGet put out.
        var found = _contentLoader.TryGet(contentLink.ToReferenceWithoutVersion(), out IContent? loaded);
        content = found ? loaded : null;

        return found;
    }
}
