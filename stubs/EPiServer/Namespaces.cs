/*
 * Stand-in for the CMS host: namespaces that the add-on's compiled views import but whose types it
 * never calls. One empty marker class each lets those using directives resolve.
 */
namespace EPiServer.Framework.Localization { public static class LocalizationNamespace { } }
namespace EPiServer.Framework.Web { public static class WebNamespace { } }
namespace EPiServer.Framework.Web.Resources { public static class ResourcesNamespace { } }
namespace EPiServer.Globalization { public static class GlobalizationNamespace { } }
namespace EPiServer.PlugIn { public static class PlugInNamespace { } }
namespace EPiServer.Shell.ViewComposition { public static class ViewCompositionNamespace { } }
namespace EPiServer.Shell.Services.Rest { public static class RestNamespace { } }
namespace EPiServer.SpecializedProperties { public static class SpecializedPropertiesNamespace { } }
