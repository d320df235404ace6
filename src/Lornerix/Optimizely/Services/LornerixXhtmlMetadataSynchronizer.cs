/*
 * Rewrites the img tags in rich-text XHTML so that their alt, data-description and
 * data-photographer attributes match the metadata resolved for the library file each tag points
 * at. Synchronize wraps SynchronizeHtml for XhtmlString values. SynchronizeHtml runs ImgTagRegex
 * over the markup, and RewriteImgTag parses each tag's attributes, resolves its metadata once per
 * pass through the media resolver, then sets or removes attributes. A tag is rebuilt only when
 * something changed, so untouched tags keep their original text exactly.
 */
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using EPiServer.Core;
using Lornerix.Optimizely.Utility;

namespace Lornerix.Optimizely.Services;

/// <summary>
/// Masters alt/description/photographer in the XHTML from the Lornerix record.
///
/// An alt that no longer matches the Lornerix-authored snapshot copy in the tag
/// was changed by the editor and is left as it is.
/// </summary>
public class LornerixXhtmlMetadataSynchronizer : ILornerixXhtmlMetadataSynchronizer
{
    /// <summary>
    /// The resolver's result is passed to LornerixMetadata.TryGet, which supplies the alt,
    /// description and photographer values written into the tags.
    /// </summary>
    private readonly ILornerixMediaResolver _mediaResolver;

    public LornerixXhtmlMetadataSynchronizer(ILornerixMediaResolver mediaResolver)
    {
        _mediaResolver = mediaResolver;
    }

    // Anchored at <img; the attribute text is parsed separately.
    private static readonly Regex ImgTagRegex = new(
        @"<img\b(?<attrs>[^>]*?)(?<selfclose>\s*/)?>",
        RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);

    // One name[=value] pair with optional leading whitespace: no alternation, no
    // nested quantifiers - catastrophic backtracking is structurally impossible.
    private static readonly Regex AttributeRegex = new(
        @"(?<name>[^\s""'<>/=]+)(?:\s*=\s*(?:""(?<value>[^""]*)""|'(?<value>[^']*)'|(?<value>[^\s""'=<>`]+)))?",
        RegexOptions.Compiled | RegexOptions.CultureInvariant);

    public const string ContentIdAttribute = "data-mf-content-id";
    public const string AltSnapshotAttribute = "data-mf-alt";
    public const string DescriptionAttribute = "data-description";
    public const string PhotographerAttribute = "data-photographer";

    /// <summary>
    /// Null or empty input comes back as is. The original instance is returned whenever the
    /// rewritten text is ordinally equal, so a new XhtmlString is created only on a real change.
    /// </summary>
    public XhtmlString Synchronize(XhtmlString xhtmlString)
    {
        if (xhtmlString == null || xhtmlString.IsEmpty)
        {
            return xhtmlString;
        }

        try
        {
            string html = xhtmlString.ToInternalString();
            string synchronized = SynchronizeHtml(html);
            // The reference check is a shortcut for a replacement that matched no tags. The
            // ordinal comparison catches tags that matched but were all returned unchanged.
            return ReferenceEquals(html, synchronized) || string.Equals(html, synchronized, StringComparison.Ordinal)
                ? xhtmlString
                : new XhtmlString(synchronized);
        }
        catch
        {
            // Never let a markup-sync hiccup break an editor's publish.
            return xhtmlString;
        }
    }

    public string SynchronizeHtml(string html)
    {
        // A cheap case-insensitive scan for "<img" skips the regex pass entirely on markup without
        // images.
        if (string.IsNullOrEmpty(html) || html.IndexOf("<img", StringComparison.OrdinalIgnoreCase) < 0)
        {
            return html;
        }

        // Metadata is a property of the Lornerix file, not of the tag, and the same
        // image usually appears several times: resolve each file once per pass.
        var cache = new Dictionary<string, LornerixMetadataValues?>(StringComparer.Ordinal);

        // The cache is local to this call, so metadata is fresh on every synchronization pass.
        return ImgTagRegex.Replace(html, match => RewriteImgTag(match, cache));
    }

    private string RewriteImgTag(Match match, Dictionary<string, LornerixMetadataValues?> cache)
    {
        var attributes = ParseAttributes(match.Groups["attrs"].Value);
        string? src = Get(attributes, "src");
        string? contentId = Get(attributes, ContentIdAttribute);

        // Only a tag with neither src nor a content id attribute has nothing to resolve by, and it
        // is returned untouched.
        if (string.IsNullOrWhiteSpace(src) && string.IsNullOrWhiteSpace(contentId))
        {
            return match.Value;
        }

        // A null content id concatenates as empty. For example, src "/a.jpg" with no id gives the
        // key "|/a.jpg", and id "42" with the same src gives "42|/a.jpg".
        string cacheKey = contentId + "|" + src;
        if (!cache.TryGetValue(cacheKey, out LornerixMetadataValues? values))
        {
            // Null is cached too, so a file that does not resolve is not looked up again for later
            // tags in the same pass.
            values = LornerixMetadata.TryGet(_mediaResolver.Resolve(contentId, src), out LornerixMetadataValues? resolved) ? resolved : null;
            cache[cacheKey] = values;
        }

        if (values == null)
        {
            return match.Value;
        }

        bool changed = false;

        string? altCurrent = Get(attributes, "alt");
        string? altSnapshot = Get(attributes, AltSnapshotAttribute);
        // For example, snapshot "Harbour" with alt "Harbour at dusk" counts as edited and is kept.
        // Without a snapshot attribute, alt is overwritten. A missing alt with an empty snapshot
        // counts as unedited.
        bool altEditedByEditor = altSnapshot != null
            && !string.Equals(altCurrent ?? "", altSnapshot, StringComparison.Ordinal);
        // An empty alt in the record leaves the tag's alt as it is rather than removing it. A
        // snapshot follows the alt it was taken of, so the next change in the record is synced too.
        if (!altEditedByEditor && values.AltText.Length > 0)
        {
            changed |= Set(attributes, "alt", values.AltText);
            if (altSnapshot != null)
            {
                changed |= Set(attributes, AltSnapshotAttribute, values.AltText);
            }
        }

        // Unlike alt, an empty record value removes these attributes from the tag.
        changed |= Set(attributes, DescriptionAttribute, values.Description.Length > 0 ? values.Description : null);
        changed |= Set(attributes, PhotographerAttribute, values.Photographer.Length > 0 ? values.Photographer : null);

        if (!changed)
        {
            return match.Value;
        }

        // Each attribute's Raw text is joined by single spaces, so untouched attributes keep their
        // quoting. Any other whitespace between attributes is collapsed, and a self-closing slash
        // is written as " />".
        var rebuilt = new StringBuilder("<img");
        foreach (var attribute in attributes)
        {
            rebuilt.Append(' ').Append(attribute.Raw);
        }

        rebuilt.Append(match.Groups["selfclose"].Success ? " />" : ">");
        return rebuilt.ToString();
    }

    private static List<HtmlAttribute> ParseAttributes(string attributeText)
    {
        var attributes = new List<HtmlAttribute>();
        foreach (Match attributeMatch in AttributeRegex.Matches(attributeText))
        {
            string name = attributeMatch.Groups["name"].Value;
            // The value is HTML-decoded, so comparisons against record values run on plain text. A
            // valueless attribute such as "hidden" gets a null Value, and Raw keeps the source
            // text for rebuilding.
            string? rawValue = attributeMatch.Groups["value"].Success
                ? WebUtility.HtmlDecode(attributeMatch.Groups["value"].Value)
                : null;
            attributes.Add(new HtmlAttribute(name, rawValue, attributeMatch.Value));
        }

        return attributes;
    }

    /// <summary>
    /// Returns the first case-insensitive name match. A valueless attribute yields "" so that
    /// presence stays distinct from absence, which yields null.
    /// </summary>
    private static string? Get(List<HtmlAttribute> attributes, string name)
    {
        foreach (var attribute in attributes)
        {
            if (string.Equals(attribute.Name, name, StringComparison.OrdinalIgnoreCase))
            {
                return attribute.Value ?? "";
            }
        }

        return null;
    }

    /// <summary>
    /// Sets (value != null) or removes (value == null) an attribute, preserving its
    /// position among the other attributes. Returns whether anything changed.
    /// </summary>
    private static bool Set(List<HtmlAttribute> attributes, string name, string? value)
    {
        int index = attributes.FindIndex(a => string.Equals(a.Name, name, StringComparison.OrdinalIgnoreCase));

        if (value == null)
        {
            if (index < 0)
            {
                return false;
            }

            attributes.RemoveAt(index);
            return true;
        }

        // Compares the decoded value, so an entity-encoded but equal value does not count as a
        // change. Only the first attribute with this name is touched.
        if (index >= 0 && string.Equals(attributes[index].Value, value, StringComparison.Ordinal))
        {
            return false;
        }

        // The name is written with this method's casing and the value in double quotes, encoded. A
        // missing attribute is appended after all the others.
        var replacement = new HtmlAttribute(name, value, name + "=\"" + EncodeAttribute(value) + "\"");
        if (index >= 0)
        {
            attributes[index] = replacement;
        }
        else
        {
            attributes.Add(replacement);
        }

        return true;
    }

    /// <summary>
    /// The ampersand is replaced first so that entities produced by the later replacements are not
    /// encoded again. For example, Tom &amp; "Jo" becomes Tom &amp;amp; &amp;quot;Jo&amp;quot;.
    /// </summary>
    private static string EncodeAttribute(string value)
        => value.Replace("&", "&amp;").Replace("\"", "&quot;").Replace("<", "&lt;").Replace(">", "&gt;");

    /// <summary>
    /// Name is as written, Value is decoded or null, and Raw is the source text written back when
    /// the tag is rebuilt.
    /// </summary>
    private sealed record HtmlAttribute(string Name, string? Value, string Raw);
}
