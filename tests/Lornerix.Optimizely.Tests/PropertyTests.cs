/*
 * Covers the Lornerix property types on MediaPage. It checks the propertydata endpoint that
 * returns a stored value as JSON, how values are persisted and turned into soft links, and which
 * client editors the descriptors choose. Pages come from HostFixture.SavePage, so each test works
 * on its own published content inside the shared host.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using EPiServer;
using EPiServer.Core;
using EPiServer.Security;
using EPiServer.Shell.ObjectEditing;
using Lornerix.Optimizely.Descriptors;
using Lornerix.Optimizely.Models;
using Lornerix.Optimizely.References;
using OptimizelyTwelveTest.Features.Pages;
using Xunit;

namespace Lornerix.Optimizely.Tests;

[Collection("host")]
public class PropertyTests
{
    private readonly HostFixture _host;

    public PropertyTests(HostFixture host)
    {
        _host = host;
    }

    [Fact]
    public async Task PropertyDataReturnsTheStoredValue()
    {
        var page = _host.SavePage("Property page", p =>
        {
            p.Media = new LornerixObject { Type = "image", FileId = 12, AltText = "Boat", FileUrl = "/globalassets/boat.jpg" };
            p.Vector = new LornerixSvgMediaData { FileId = 13, FileUrl = "/logo.svg" };
        });
        var client = _host.Client("editor");

        // A property holding a value returns its fields, and a property left unset returns an
        // empty object; an unknown property name or content id gives 404 instead.
        var media = await client.GetFromJsonAsync<JsonElement>($"/api/lornerix/propertydata?contentId={page.ContentLink.ID}&propertyName=Media");
        var empty = await client.GetFromJsonAsync<JsonElement>($"/api/lornerix/propertydata?contentId={page.ContentLink.ID}&propertyName=Video");

        Assert.Equal("Boat", media.GetProperty("altText").GetString());
        Assert.Equal(12, media.GetProperty("fileId").GetInt32());
        Assert.Empty(empty.EnumerateObject());
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"/api/lornerix/propertydata?contentId={page.ContentLink.ID}&propertyName=Nope")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("/api/lornerix/propertydata?contentId=987654&propertyName=Media")).StatusCode);

        // A user who may not read the content gets none of it.
        var hidden = _host.SavePage("Hidden page", p => p.ACL = new AccessControlList { ["CmsEditors"] = AccessLevel.Read });
        var url = $"/api/lornerix/propertydata?contentId={hidden.ContentLink.ID}&propertyName=Media";
        Assert.Equal(HttpStatusCode.OK, (await client.GetAsync(url)).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await _host.Client("contractor").GetAsync(url)).StatusCode);
    }

    [Fact]
    public void PropertiesKeepTheirValueAsJsonAndReportTheLinkedFile()
    {
        var page = _host.SavePage("Stored page", p => p.Image = new LornerixImageMediaData { FileId = 21, AltText = "Dock", Width = 300 });
        var loaded = _host.Service<IContentLoader>().Get<MediaPage>(page.ContentLink);

        // SaveData is the string the property is persisted as; finding the alt text in it shows
        // the JSON form.
        var stored = (string)loaded.Property["Image"]!.SaveData()!;
        Assert.Contains("Dock", stored);
        // Reading the page back rebuilds the same values from that stored string.
        Assert.Equal((21, "Dock", 300), (loaded.Image!.FileId, loaded.Image.AltText, loaded.Image.Width));

        // Picks the image indexer from all registered soft-link indexers; Single fails if it is
        // missing or registered twice.
        var indexer = _host.Service<IEnumerable<IPropertySoftLinkIndexer>>().OfType<LornerixImageMediaDataSoftLinkIndexer>().Single();
        var link = Assert.Single(indexer.ResolveReferences(loaded.Image, loaded));
        // FileId 21 becomes a link to content 21, owned by the page in its language en.
        Assert.Equal(new ContentReference(21), link.ReferencedContentLink);
        Assert.Equal(page.ContentLink, link.OwnerContentLink);
        Assert.Equal("en", link.OwnerLanguage!.Name);
        // A FileId of 0 yields no link at all.
        Assert.Empty(new LornerixObjectSoftLinkIndexer().ResolveReferences(new LornerixObject { FileId = 0 }, loaded));
    }

    [Fact]
    public void EditorDescriptorsPickTheLibraryEditors()
    {
        var metadata = new ExtendedMetadata();
        var image = new CustomImageSelectorDescriptor();

        // ModifyMetadata fills EditorConfiguration on the metadata object; no attributes are
        // passed in.
        image.ModifyMetadata(metadata, Array.Empty<Attribute>());

        Assert.Equal("lornerix/Editors/contentReferenceEditor", image.ClientEditingClass);
        // Drag and drop is limited to content data and images, and the extra menu item flag is set
        // to true.
        Assert.Equal(new[] { "episerver.core.icontentdata", "episerver.core.imagedata" }, metadata.EditorConfiguration["allowedDndTypes"]);
        Assert.Equal(true, metadata.EditorConfiguration["addMfMenuItem"]);
        Assert.Equal("lornerix/Editors/svgSelector", new LornerixSvgEditorDescriptor().ClientEditingClass);
    }
}
