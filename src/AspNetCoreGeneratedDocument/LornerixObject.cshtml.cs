/*
 * Display template for a LornerixObject that reads the model's Type string and renders the same
 * data again as a media object of the matching kind, so images, videos and vector graphics each go
 * through their own rendering. The conversion is a JSON round trip: the model is serialized with
 * System.Text.Json and deserialized into LornerixImageMediaData, LornerixVideoMediaData or
 * LornerixSvgMediaData. The converted object goes to PropertyFor together with this view's
 * ViewBag. Any inner template that reads ViewBag, as the video template does for its div
 * attributes, therefore sees the values the caller set.
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    using Lornerix.Optimizely.Models;
    using Lornerix.Optimizely.Utility;
    using System;
    using System.Net.Http;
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
    using Lornerix.Optimizely.Utility;
    using System.Text.Json;
    
    /// <summary>
    /// Records the view path that this class renders.
    /// </summary>
    [Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Lornerix.Views/Views/Shared/DisplayTemplates/LornerixObject.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Lornerix_Views_Views_Shared_DisplayTemplates_LornerixObject : Microsoft.AspNetCore.Mvc.Razor.RazorPage<Lornerix.Optimizely.Models.LornerixObject>
    {
        #pragma warning disable 1998
        /// <summary>
        /// The body writes its output synchronously and awaits nothing, which is why warning 1998
        /// is switched off around it.
        /// </summary>
        public override async global::System.Threading.Tasks.Task ExecuteAsync()
        {

// These two newlines are written before the null check, so a null model still leaves them in the
// output.
WriteLiteral("\n\n");


            
            #line 2 "/Views/Shared/DisplayTemplates/LornerixObject.cshtml"
  
    
    

            
            #line default
            #line hidden
            
            #line 5 "/Views/Shared/DisplayTemplates/LornerixObject.cshtml"
     // A null model renders nothing beyond the two newlines.
     if (Model != null)
    {
        
            
            #line default
            #line hidden
            
            #line 7 "/Views/Shared/DisplayTemplates/LornerixObject.cshtml"
         // The == comparisons are ordinal and case-sensitive, so "Image", an unknown value or a
         // null Type matches no branch and nothing is written. The three checks are separate ifs,
         // but a single Type value can satisfy at most one of them.
         if (Model.Type == "image")
        {
            // Serializing and then deserializing copies the data into the image type. Only JSON
            // properties whose names match a property of LornerixImageMediaData are filled; the
            // rest keep their default values.
            var mi = System.Text.Json.JsonSerializer.Deserialize<LornerixImageMediaData>(System.Text.Json.JsonSerializer.Serialize(Model));
            
            
            #line default
            #line hidden
            
            #line 9 "/Views/Shared/DisplayTemplates/LornerixObject.cshtml"
       // The lambda ignores its parameter and returns the local copy. ViewBag is passed as
       // additional view data, so the template that renders mi receives this view's values.
       Write(Html.PropertyFor(_ => mi, (object)ViewBag));

            
            #line default
            #line hidden
            
            #line 9 "/Views/Shared/DisplayTemplates/LornerixObject.cshtml"
                             
        }

        
            
            #line default
            #line hidden
            
            #line 11 "/Views/Shared/DisplayTemplates/LornerixObject.cshtml"
         if (Model.Type == "video")
        {
            // Same JSON round trip as the image branch, this time into the video type.
            var mv = System.Text.Json.JsonSerializer.Deserialize<LornerixVideoMediaData>(System.Text.Json.JsonSerializer.Serialize(Model));
            
            
            #line default
            #line hidden
            
            #line 13 "/Views/Shared/DisplayTemplates/LornerixObject.cshtml"
       // Rendered like the image branch, with the same ViewBag handed on.
       Write(Html.PropertyFor(_ => mv, (object)ViewBag));

            
            #line default
            #line hidden
            
            #line 13 "/Views/Shared/DisplayTemplates/LornerixObject.cshtml"
                             
        }

        
            
            #line default
            #line hidden
            
            #line 15 "/Views/Shared/DisplayTemplates/LornerixObject.cshtml"
         if (Model.Type == "vector")
        {
            // Vector graphics use the LornerixSvgMediaData type, reached by the same round trip.
            var ms = System.Text.Json.JsonSerializer.Deserialize<LornerixSvgMediaData>(System.Text.Json.JsonSerializer.Serialize(Model));
            
            
            #line default
            #line hidden
            
            #line 17 "/Views/Shared/DisplayTemplates/LornerixObject.cshtml"
       Write(Html.PropertyFor(_ => ms, (object)ViewBag));

            
            #line default
            #line hidden
            
            #line 17 "/Views/Shared/DisplayTemplates/LornerixObject.cshtml"
                             
        }
    }

            
            #line default
            #line hidden
            
        }
        #pragma warning restore 1998
        /// <summary>
        /// Razor sets these properties from dependency injection before the page runs; this
        /// template uses only Html.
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
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<Lornerix.Optimizely.Models.LornerixObject> Html { get; private set; }
    }
}
#pragma warning restore 1591
