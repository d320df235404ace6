/*
 * Puts the add-on's protected Views folders ahead of the host's Razor search paths, so its views
 * win over host views with the same name.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc.Razor;

namespace Lornerix.Optimizely;

public class LornerixViewLocationExpander : IViewLocationExpander
{
public LornerixViewLocationExpander()
{
}

public IEnumerable<string> ExpandViewLocations(
ViewLocationExpanderContext context,
IEnumerable<string> viewLocations)
{
// Add our Views folder locations FIRST (they have explicit paths)
var ourPaths = new[]
{
"~/modules/_protected/Lornerix.Optimizely/Views/{1}/{0}.cshtml",
"~/modules/_protected/Lornerix.Optimizely/Views/Shared/{0}.cshtml",
"~/modules/_protected/Lornerix.Optimizely/Views/Shared/Blocks/{0}.cshtml",
"~/modules/_protected/Lornerix.Optimizely/Views/Shared/DisplayTemplates/{0}.cshtml"
};

// Razor stops at the first location where the view exists; {0} is the view name and {1} the
// controller name.
return ourPaths.Concat(viewLocations);
}

/// <summary>
/// Adding no values means the expanded locations do not vary from request to request.
/// </summary>
public void PopulateValues(ViewLocationExpanderContext context)
{
// Nothing needed
}
}
