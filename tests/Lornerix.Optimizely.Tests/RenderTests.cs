/*
 * Renders MediaPage properties through the host's /render/{id}/{property} route and compares the
 * trimmed HTML exactly. The first test covers the display template for each media kind. The second
 * covers how rich text replaces stored image metadata with the current values of the referenced
 * media item. The third covers the TinyMCE plugin registration.
 */
using EPiServer;
using EPiServer.Cms.TinyMce.Core;
using EPiServer.Core;
using EPiServer.DataAccess;
using EPiServer.Security;
using EPiServer.Web;
using Lornerix.Optimizely.Models;
using Lornerix.Optimizely.Models.Media;
using Microsoft.Extensions.Options;
using Xunit;

namespace Lornerix.Optimizely.Tests;

[Collection("host")]
public class RenderTests
{
    private readonly HostFixture _host;

    public RenderTests(HostFixture host)
    {
        _host = host;
    }

    /// <summary>
    /// Uses an anonymous client, because rendering needs no signed-in user.
    /// </summary>
    private Task<string> Render(ContentReference page, string property) =>
        _host.Client(null).GetStringAsync($"/render/{page.ID}/{property}");

    [Fact]
    public async Task DisplayTemplatesRenderEachKindOfMedia()
    {
        var image = _host.SavePage("Image template", p => p.Media = new LornerixObject
        {
            Type = "image", FileUrl = "/a.jpg", AltText = "Bay & boats", Description = "Noon", Photographer = "Cy", Width = 640
        });
        var video = _host.SavePage("Video template", p => p.Media = new LornerixObject { Type = "video", EmbedCode = "<video src=\"/v.mp4\"></video>" });
        var vector = _host.SavePage("Vector template", p => p.Media = new LornerixObject { Type = "vector", FileUrl = "/l.svg", AltText = "Logo" });
        var media = _host.SavePage("Media template", p => p.Image = new LornerixImageMediaData { FileUrl = "/b.jpg", AltText = "Beach" });

        // Description and photographer become data attributes, the alt text is HTML-encoded (&
        // becomes &amp;), and Width does not appear in the output.
        Assert.Equal("<img src=\"/a.jpg\" data-description=\"Noon\" data-photographer=\"Cy\" alt=\"Bay &amp; boats\"/>", (await Render(image.ContentLink, "Media")).Trim());
        // The embed code is written raw inside a div.
        Assert.Equal("<div><video src=\"/v.mp4\"></video></div>", (await Render(video.ContentLink, "Media")).Trim());
        // A vector renders as a plain img with only src and alt.
        Assert.Equal("<img src=\"/l.svg\" alt=\"Logo\"/>", (await Render(vector.ContentLink, "Media")).Trim());
        Assert.Equal("<img src=\"/b.jpg\" alt=\"Beach\"/>", (await Render(media.ContentLink, "Image")).Trim());
    }

    [Fact]
    public async Task RichTextShowsTheMediaCurrentMetadata()
    {
        var repository = _host.Service<IContentRepository>();
        // A published image media item whose alt text and photographer are the current values the
        // rich text should show.
        var file = repository.GetDefault<LornerixImageMedia>(_host.Service<SystemDefinition>().GlobalAssetsRoot);
        file.Name = "rich.jpg";
        file.AltText = "Lighthouse";
        file.Photographer = "Dee";
        repository.Save(file, SaveAction.Publish, AccessLevel.NoAccess);
        // Three images refer to the item: one with a stale alt and description, one whose alt
        // equals its data-mf-alt marker, and one whose alt differs from that marker.
        var page = _host.SavePage("Rich text", p => p.MainBody = new XhtmlString(
            $"<p>Look</p><img src=\"/globalassets/rich.jpg\" data-mf-content-id=\"{file.ContentLink.ID}\" alt=\"Old\" data-description=\"Gone\">" +
            $"<img data-mf-content-id=\"{file.ContentLink.ID}\" alt=\"Old\" data-mf-alt=\"Old\"><img data-mf-content-id=\"{file.ContentLink.ID}\" alt=\"Mine\" data-mf-alt=\"Old\">"));

        var html = await Render(page.ContentLink, "MainBody");

        // Expected output: the first alt is replaced, the second alt and its data-mf-alt both
        // follow the media, and the third keeps the editor's own alt. The stale description is
        // dropped, the media having none, and the photographer is added to every image.
        Assert.Equal($"<p>Look</p><img src=\"/globalassets/rich.jpg\" data-mf-content-id=\"{file.ContentLink.ID}\" alt=\"Lighthouse\" data-photographer=\"Dee\">" +
            $"<img data-mf-content-id=\"{file.ContentLink.ID}\" alt=\"Lighthouse\" data-mf-alt=\"Lighthouse\" data-photographer=\"Dee\">" +
            $"<img data-mf-content-id=\"{file.ContentLink.ID}\" alt=\"Mine\" data-mf-alt=\"Old\" data-photographer=\"Dee\">", html.Trim());
    }

    [Fact]
    public void TinyMceGetsTheInsertMediaPlugin()
    {
        var settings = _host.Service<IOptions<TinyMceConfiguration>>().Value.Default();

        // The plugin is registered as external from the client resource path and added to the
        // toolbar, while the built-in plugin list stays wordcount and code.
        Assert.Equal("/ClientResources/Scripts/mfselector/tinymce.selector.js", settings.ExternalPlugins["mfinsertmedia"]);
        Assert.Contains("mfinsertmedia", settings.Toolbar);
        Assert.Equal(new[] { "wordcount", "code" }, settings.Plugins);
    }
}
