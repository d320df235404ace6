/*
 * Reorders Razor view search locations, only for the XhtmlString display template, so that module
 * view locations listed after the CMS default shared location are tried before it. The constructor
 * normalizes each module root to end in exactly one slash and drops case-insensitive duplicates.
 * ExpandViewLocations finds the CMS shared slot, collects the later module locations, inserts them
 * at that slot and removes them from their old positions. Other views, and lists with no CMS
 * shared slot or no later module locations, pass through in their original order.
 */
using Microsoft.AspNetCore.Mvc.Razor;

namespace Lornerix.Optimizely.Utility;

/// <summary>
/// Moves view locations from module (add-on) view roots ahead of the CMS default shared
/// location when the <c>XhtmlString</c> display template is resolved.
/// </summary>
internal sealed class LornerixXhtmlStringViewLocationExpander : IViewLocationExpander
{
    private const string CmsDefaultPrefix = "/CmsDefault/";

    private readonly string[] _moduleViewRoots;

    /// <summary>
    /// Trimming and then appending one slash turns both "/Areas/X" and "/Areas/X/" into
    /// "/Areas/X/", so a prefix match cannot also hit a sibling root such as "/Areas/XY".
    /// </summary>
    public LornerixXhtmlStringViewLocationExpander(IEnumerable<string> moduleViewRoots)
        => _moduleViewRoots = moduleViewRoots
            .Select(r => r.TrimEnd('/') + "/")
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .ToArray();

    /// <summary>
    /// No values are added here, so cached view lookups are not split by anything from this
    /// expander.
    /// </summary>
    public void PopulateValues(ViewLocationExpanderContext context)
    {
    }

    public IEnumerable<string> ExpandViewLocations(
        ViewLocationExpanderContext context,
        IEnumerable<string> viewLocations)
    {
        if (!IsXhtmlStringDisplayTemplate(context.ViewName))
            return viewLocations;

        var locations = viewLocations.ToList();

        // The exact CMS shared path is preferred; the fallback accepts any location under
        // /CmsDefault/ whose path contains /Shared/.
        var cmsDefaultShared = locations.FindIndex(
            l => l.Equals("/CmsDefault/Views/Shared/{0}.cshtml", StringComparison.OrdinalIgnoreCase));

        if (cmsDefaultShared < 0)
            cmsDefaultShared = locations.FindIndex(
                l => l.StartsWith(CmsDefaultPrefix, StringComparison.OrdinalIgnoreCase)
                     && l.IndexOf("/Shared/", StringComparison.OrdinalIgnoreCase) >= 0);

        if (cmsDefaultShared < 0)
            return locations;

        // Only module locations after the CMS slot are moved, because earlier ones already win.
        var moduleLocations = locations.Where(
            (loc, i) => i > cmsDefaultShared && IsModuleLocation(loc)).ToList();

        if (moduleLocations.Count == 0)
            return locations;

        var result = new List<string>(locations.Count);

        // For [A, /CmsDefault/Views/Shared/{0}.cshtml, B, /Mod/{0}.cshtml] with root /Mod/, the
        // result is [A, /Mod/{0}.cshtml, /CmsDefault/Views/Shared/{0}.cshtml, B].
        for (var i = 0; i < locations.Count; i++)
        {
            if (i == cmsDefaultShared)
                result.AddRange(moduleLocations);

            // Skips each moved entry at its old position so it appears only once; ordinal matching
            // fits because the entries were copied from this same list.
            if (i > cmsDefaultShared && moduleLocations.Contains(
                    locations[i], StringComparer.Ordinal))
                continue;

            result.Add(locations[i]);
        }

        return result;
    }

    private bool IsModuleLocation(string location)
    {
        foreach (var root in _moduleViewRoots)
        {
            if (location.StartsWith(root, StringComparison.OrdinalIgnoreCase))
                return true;
        }

        return false;
    }

    /// <summary>
    /// Backslashes become slashes and leading ~ and / are stripped, so
    /// "~/DisplayTemplates/XhtmlString" and "DisplayTemplates\XhtmlString" both match.
    /// </summary>
    private static bool IsXhtmlStringDisplayTemplate(string? viewName)
        => viewName != null
           && viewName.Replace('\\', '/').TrimStart('~', '/')
               .Equals("DisplayTemplates/XhtmlString", StringComparison.OrdinalIgnoreCase);
}
