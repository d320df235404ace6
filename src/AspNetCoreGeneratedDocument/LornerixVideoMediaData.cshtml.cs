/*
 * Display template for LornerixVideoMediaData that writes the video's embed code inside a div. The
 * div's attributes come from AppendLornerixAttributes, which reads ViewBag. When this template is
 * reached through PropertyFor from the LornerixObject template, that ViewBag carries the values
 * the caller passed along.
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    using Lornerix.Optimizely.Models;
    using Lornerix.Optimizely.Settings;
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
    using System.Text.Json;
    
    /// <summary>
    /// Records the view path that this class renders.
    /// </summary>
    [Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Lornerix.Views/Views/Shared/DisplayTemplates/LornerixVideoMediaData.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Lornerix_Views_Views_Shared_DisplayTemplates_LornerixVideoMediaData : Microsoft.AspNetCore.Mvc.Razor.RazorPage<Lornerix.Optimizely.Models.LornerixVideoMediaData>
    {
        #pragma warning disable 1998
        public override async global::System.Threading.Tasks.Task ExecuteAsync()
        {

// This newline and the next one are written before the null check, so a null model still yields
// two newlines.
WriteLiteral("\n");


WriteLiteral("\n");


            
            #line 3 "/Views/Shared/DisplayTemplates/LornerixVideoMediaData.cshtml"
 // A null model produces no div at all.
 if (Model != null)
{
    

            
            #line default
            #line hidden
            
            #line 5 "/Views/Shared/DisplayTemplates/LornerixVideoMediaData.cshtml"
// The interpolated string is wrapped in HtmlString, so neither the attribute text nor EmbedCode is
// HTML-encoded, and EmbedCode goes out as markup. Whatever AppendLornerixAttributes returns sits
// directly between "<div" and ">", so it must bring its own leading space; an empty result gives a
// bare <div>. A null EmbedCode interpolates as an empty string and gives an empty div.
Write(new global::Microsoft.AspNetCore.Html.HtmlString($"<div{Lornerix.Optimizely.Utility.HtmlHelperExtensions.AppendLornerixAttributes(ViewBag)}>{Model.EmbedCode}</div>"));

            
            #line default
            #line hidden
            
            #line 7 "/Views/Shared/DisplayTemplates/LornerixVideoMediaData.cshtml"
}

            
            #line default
            #line hidden
            
        }
        #pragma warning restore 1998
        /// <summary>
        /// Razor fills these properties through dependency injection; this template uses none of
        /// them and needs only Model and ViewBag.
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
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<Lornerix.Optimizely.Models.LornerixVideoMediaData> Html { get; private set; }
    }
}
#pragma warning restore 1591
