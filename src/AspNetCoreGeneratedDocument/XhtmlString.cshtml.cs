/*
 * Display template for CMS rich text held in an XhtmlString. Instead of rendering the value as
 * stored, it calls WithLornerixMetadata on it and renders the XhtmlString that comes back with
 * RenderXhtmlString. Unlike the two media templates, it writes no literal text of its own, so a
 * null value produces empty output.
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using global::EPiServer;
    using global::EPiServer.Core;
    using global::EPiServer.Framework.DataAnnotations;
    using global::EPiServer.Framework.Localization;
    using global::EPiServer.Framework.Web;
    using global::EPiServer.Framework.Web.Resources;
    using global::EPiServer.Globalization;
    using global::EPiServer.PlugIn;
    using global::EPiServer.Shell;
    using global::EPiServer.Shell.ViewComposition;
    using global::EPiServer.Web;
    using global::EPiServer.Web.Mvc.Html;
    using global::EPiServer.Web.Routing;
    using global::Microsoft.AspNetCore.Authentication;
    using global::Microsoft.AspNetCore.Authorization;
    using global::Microsoft.AspNetCore.Builder;
    using global::Microsoft.AspNetCore.Cors;
    using global::Microsoft.AspNetCore.Diagnostics;
    using global::Microsoft.AspNetCore.Hosting;
    using global::Microsoft.AspNetCore.Http;
    using global::Microsoft.AspNetCore.Mvc.Filters;
    using global::Microsoft.AspNetCore.Mvc.Infrastructure;
    using global::Microsoft.AspNetCore.ResponseCaching;
    using global::Microsoft.AspNetCore.ResponseCompression;
    using global::Microsoft.AspNetCore.Routing;
    using global::Microsoft.AspNetCore.Localization;
    using global::Microsoft.AspNetCore.Rewrite;
    using global::Microsoft.Extensions.Logging;
    using global::Microsoft.Extensions.Options;
    using Lornerix.Optimizely.Models;
    using Lornerix.Optimizely.Settings;
    using Lornerix.Optimizely.Utility;
    
    /// <summary>
    /// Records the view path that this class renders.
    /// </summary>
    [Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Lornerix.Views/Views/Shared/DisplayTemplates/XhtmlString.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Lornerix_Views_Views_Shared_DisplayTemplates_XhtmlString : Microsoft.AspNetCore.Mvc.Razor.RazorPage<EPiServer.Core.XhtmlString>
    {
        #pragma warning disable 1998
        public override async global::System.Threading.Tasks.Task ExecuteAsync()
        {
            
            #line 3 "/Views/Shared/DisplayTemplates/XhtmlString.cshtml"
 // Null rich text renders nothing.
 if (Model != null)
{
    
            
            #line default
            #line hidden
            
            #line 5 "/Views/Shared/DisplayTemplates/XhtmlString.cshtml"
// RenderXhtmlString writes directly to the view output instead of returning content, which is why
// it stands as a statement and not inside Write. Model itself is never rendered; only the value
// that WithLornerixMetadata returns is.
Html.RenderXhtmlString(Model.WithLornerixMetadata());

            
            #line default
            #line hidden
            
            #line 5 "/Views/Shared/DisplayTemplates/XhtmlString.cshtml"
                                                         
}

            
            #line default
            #line hidden
            
        }
        #pragma warning restore 1998
        /// <summary>
        /// Html is the injected helper that supplies RenderXhtmlString; the other injected
        /// properties go unused here.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<EPiServer.Core.XhtmlString> Html { get; private set; }
    }
}
#pragma warning restore 1591
