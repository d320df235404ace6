/*
 * Renders an image media item as an img tag, either bare or wrapped in a figure with a
 * photographer caption, as an MVC display template whose model is LornerixImageMediaData.
 * ExecuteAsync reads two ViewBag values set by the caller: AltText, which it fills from the model
 * when the caller left it empty, and RenderAs, which picks the markup. The description and
 * photographer become encoded data attributes. HtmlHelperExtensions.AppendLornerixAttributes is
 * given the ViewBag after AltText is settled, and its result is placed unencoded after those
 * attributes inside the tag.
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    #line default
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    #nullable restore
#line (9,2)-(9,24) "/Lornerix.Views/Views/Shared/DisplayTemplates/LornerixImageMediaData.cshtml"
using Microsoft.AspNetCore.Mvc.Rendering

    #line default
    #line hidden
    #nullable disable
    ;
    #nullable restore
#line (10,2)-(10,26) "/Lornerix.Views/Views/Shared/DisplayTemplates/LornerixImageMediaData.cshtml"
using Microsoft.AspNetCore.Mvc.TagHelpers

    #line default
    #line hidden
    #nullable disable
    ;
    #nullable restore
#line (11,2)-(11,20) "/Lornerix.Views/Views/Shared/DisplayTemplates/LornerixImageMediaData.cshtml"
using EPiServer.Core

    #line default
    #line hidden
    #nullable disable
    ;
    #nullable restore
#line (12,2)-(12,25) "/Lornerix.Views/Views/Shared/DisplayTemplates/LornerixImageMediaData.cshtml"
using EPiServer.Web.Routing

    #line default
    #line hidden
    #nullable disable
    ;
    #nullable restore
#line (13,2)-(13,22) "/Lornerix.Views/Views/Shared/DisplayTemplates/LornerixImageMediaData.cshtml"
using System.Text

    #line default
    #line hidden
    #nullable disable
    ;
    #nullable restore
#line (14,2)-(14,44) "/Lornerix.Views/Views/Shared/DisplayTemplates/LornerixImageMediaData.cshtml"
using Lornerix.Optimizely.Utility

    #line default
    #line hidden
    #nullable disable
    ;
    #nullable restore
#line (15,2)-(15,42) "/Lornerix.Views/Views/Shared/DisplayTemplates/LornerixImageMediaData.cshtml"
using Lornerix.Optimizely.Models

    #line default
    #line hidden
    #nullable disable
    ;
#nullable restore
#line (4,2)-(4,32) "/Lornerix.Views/Views/Shared/DisplayTemplates/LornerixImageMediaData.cshtml"
using Microsoft.AspNetCore.Html;

#line default
#line hidden
#nullable disable
#nullable restore
#line (5,2)-(5,52) "/Lornerix.Views/Views/Shared/DisplayTemplates/LornerixImageMediaData.cshtml"
using Microsoft.AspNetCore.Mvc.ViewFeatures;

#line default
#line hidden
#nullable disable
#nullable restore
#line (6,2)-(6,24) "/Lornerix.Views/Views/Shared/DisplayTemplates/LornerixImageMediaData.cshtml"

#line default
#line hidden
#nullable disable
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Lornerix.Views/Views/Shared/DisplayTemplates/LornerixImageMediaData.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Lornerix_Views_Views_Shared_DisplayTemplates_LornerixImageMediaData : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<Lornerix.Optimizely.Models.LornerixImageMediaData>
    {
        #pragma warning disable 1998
        public override async global::System.Threading.Tasks.Task ExecuteAsync()
        {
            WriteLiteral("\n");
            WriteLiteral("\n");
#nullable restore
#line (18,3)-(18,4) "/Lornerix.Views/Views/Shared/DisplayTemplates/LornerixImageMediaData.cshtml"


#line default
#line hidden
#nullable disable
#nullable restore
#line (19,1)-(44,2) "/Lornerix.Views/Views/Shared/DisplayTemplates/LornerixImageMediaData.cshtml"
// A null model writes only the two newlines above and no tag.
if(Model != null)
{
    var altText = ViewBag.AltText;

    // The caller's alt text wins, and the model's only fills an empty one. This is done before the
    // ViewBag is passed to AppendLornerixAttributes below.
    if (string.IsNullOrEmpty(altText) && !string.IsNullOrEmpty(Model.AltText))
    {
        ViewBag.AltText = Model.AltText;
    }

    // Each attribute starts with a space so it can follow the src value directly. Values are
    // HTML-encoded here because the tag is written as an HtmlString, which is not encoded again; a
    // description of A & B gives data-description="A &amp; B".
    var additionalAttributes = string.Empty;
    if (!string.IsNullOrEmpty(Model.Description))
    {
        additionalAttributes += " data-description=\"" + Html.Encode(Model.Description) + "\"";
    }

    if (!string.IsNullOrEmpty(Model.Photographer))
    {
        additionalAttributes += " data-photographer=\"" + Html.Encode(Model.Photographer) + "\"";
    }

    var renderOption = ViewBag.RenderAs;

    // Null, empty or "img" gives a bare tag and "figure" a captioned one. The match is
    // case-sensitive, so "Figure" or any other value writes no image at all.
    if (string.IsNullOrEmpty(renderOption) || renderOption == "img")
    {

#line default
#line hidden
#nullable disable
#nullable restore
#line (37,9)-(37,96) "/Lornerix.Views/Views/Shared/DisplayTemplates/LornerixImageMediaData.cshtml"
// With FileUrl /m/a.jpg, no description or photographer and an empty helper result, this writes
// <img src="/m/a.jpg"/>.
Write(new HtmlString(string.Format("<img src=\"{0}\"{1}{2}/>", Html.Encode(Model.FileUrl), additionalAttributes, (object)HtmlHelperExtensions.AppendLornerixAttributes(ViewBag))));

#line default
#line hidden
#nullable disable
#nullable restore
#line (37,97)-(38,13) "/Lornerix.Views/Views/Shared/DisplayTemplates/LornerixImageMediaData.cshtml"

    }
    else if(renderOption == "figure")
    {

#line default
#line hidden
#nullable disable
            WriteLiteral("        <figure>\n            ");
#nullable restore
#line (41,13)-(41,100) "/Lornerix.Views/Views/Shared/DisplayTemplates/LornerixImageMediaData.cshtml"
       Write(new HtmlString(string.Format("<img src=\"{0}\"{1}{2}/>", Html.Encode(Model.FileUrl), additionalAttributes, (object)HtmlHelperExtensions.AppendLornerixAttributes(ViewBag))));

#line default
#line hidden
#nullable disable
            // The caption is written even when Photographer is empty, which leaves "Photo:"
            // followed by an empty span.
            WriteLiteral("\n            <figcaption style=\"font-size: 9px; font-style: italic;\">Photo: <span>");
#nullable restore
#line (42,80)-(42,101) "/Lornerix.Views/Views/Shared/DisplayTemplates/LornerixImageMediaData.cshtml"
// Unlike the tag above, this Write gets a plain string, which Razor encodes itself.
Write(Model.Photographer);

#line default
#line hidden
#nullable disable
            WriteLiteral("</span></figcaption>\n        </figure>\n");
#nullable restore
#line (43,9)-(44,2) "/Lornerix.Views/Views/Shared/DisplayTemplates/LornerixImageMediaData.cshtml"

    }
}

#line default
#line hidden
#nullable disable
        }
        #pragma warning restore 1998
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IModelExpressionProvider ModelExpressionProvider { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IUrlHelper Url { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IViewComponentHelper Component { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; }
        /// <summary>
        /// Its Encode escapes the file URL and the data attribute values before they go into the
        /// raw HtmlString.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<Lornerix.Optimizely.Models.LornerixImageMediaData> Html { get; private set; }
    }
}
#pragma warning restore 1591
