/*
 * Exercises the upload and metadata endpoints end to end. Upload places bytes on the fixture's
 * file server, creates a fresh page and asks the host, as editor, to download the file by URL and
 * store it as media. The contentId in the JSON answer is then loaded back from the content
 * repository so the stored item can be inspected. Further tests update and read metadata, check
 * refusals for an internal address, missing rights and non-Lornerix media, and resolve one item
 * from several reference forms in a single lookup call.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAccess;
using EPiServer.Security;
using EPiServer.Web;
using Lornerix.Optimizely.Models.Media;
using Xunit;

namespace Lornerix.Optimizely.Tests;

[Collection("host")]
public class UploadTests
{
    /// <summary>
    /// Width 40 and height 20 are expected to turn into viewBox 0 0 40 20 after sanitising.
    /// </summary>
    private const string Svg = "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"40\" height=\"20\"><rect width=\"4\" height=\"2\"/></svg>";

    private readonly HostFixture _host;

    public UploadTests(HostFixture host)
    {
        _host = host;
    }

    /// <summary>
    /// The GUID keeps page names unique across uploads; fileName must match the Files key so the
    /// download finds the bytes, and query adds optional parameters that start with &amp;.
    /// </summary>
    private async Task<HttpResponseMessage> Upload(string fileName, byte[] bytes, string query = "")
    {
        _host.Files[fileName] = bytes;
        var page = _host.SavePage("Upload page " + Guid.NewGuid().ToString("N"));
        return await _host.Client("editor").GetAsync(
            $"/api/lornerix/Upload?imageUrl={Uri.EscapeDataString(_host.FilesUrl + fileName)}&fileName={fileName}&pageId={page.ContentLink.ID}&fileId=9{query}");
    }

    /// <summary>
    /// contentId comes back as a string and is parsed as a ContentReference; Get throws if the
    /// stored item is not of type T.
    /// </summary>
    private T Load<T>(JsonElement answer) where T : IContentData =>
        _host.Service<IContentLoader>().Get<T>(ContentReference.Parse(answer.GetProperty("contentId").GetString()!));

    [Fact]
    public async Task UploadStoresAnImageWithItsMetadataAndServesIt()
    {
        var bytes = new byte[] { 1, 2, 3, 4 };

        var answer = await (await Upload("harbour.jpg", bytes, "&altText=Harbour&description=Dusk&photographer=Ann")).Content.ReadFromJsonAsync<JsonElement>();

        var media = Load<LornerixImageMedia>(answer);
        Assert.Equal(("Harbour", "Dusk", "Ann"), (media.AltText, media.Description, media.Photographer));
        Assert.Equal(media.ContentLink.ID, answer.GetProperty("fileId").GetInt32());
        var url = answer.GetProperty("fileUrl").GetString()!;
        // Uploads land in the lornerix folder of global assets under the given file name, and an
        // anonymous client can fetch the bytes from that URL.
        Assert.Equal("/globalassets/lornerix/harbour.jpg", url);
        Assert.Equal(bytes, await _host.Client(null).GetByteArrayAsync(url));
    }

    [Fact]
    public async Task UploadPicksTheMediaTypeAndSanitisesSvg()
    {
        // An .svg name stores LornerixSvgMedia, with its root rewritten the same way as in
        // SvgToolTests.
        var svg = Load<LornerixSvgMedia>(await (await Upload("logo.svg", Encoding.UTF8.GetBytes(Svg))).Content.ReadFromJsonAsync<JsonElement>());
        Assert.Contains("viewBox=\"0 0 40 20\"", svg.GetVectorXml());
        Assert.DoesNotContain("width=\"40\"", svg.GetVectorXml());

        var bad = await Upload("bad.svg", Encoding.UTF8.GetBytes("<svg"));
        Assert.Equal((HttpStatusCode)415, bad.StatusCode);

        // "object" asks for the generic type even for an image; an unlisted extension gets it too.
        Load<LornerixMedia>(await (await Upload("photo.png", new byte[] { 5 }, "&mediaType=object")).Content.ReadFromJsonAsync<JsonElement>());
        Load<LornerixMedia>(await (await Upload("clip.mp4", new byte[] { 6 }, "&mediaType=video")).Content.ReadFromJsonAsync<JsonElement>());
        // An X-User of nobody gets 401, just like a request with no user.
        Assert.Equal(HttpStatusCode.Unauthorized, (await _host.Client("nobody").GetAsync("/api/lornerix/Upload?imageUrl=x&fileName=a.jpg")).StatusCode);
    }

    [Fact]
    public async Task UploadIsRefusedAnInternalAddressAndAUserWithoutPublishRights()
    {
        // Both names are served, so any refusal comes from the host rather than from a missing
        // file.
        _host.Files["inside.jpg"] = _host.Files["contractor.jpg"] = new byte[] { 9 };
        var inside = Uri.EscapeDataString(_host.FilesUrl.Replace("127.0.0.1", "localhost") + "inside.jpg");
        var own = Uri.EscapeDataString(_host.FilesUrl + "contractor.jpg");

        var internalAddress = await _host.Client("editor").GetAsync($"/api/lornerix/Upload?imageUrl={inside}&fileName=inside.jpg&pageId=0&fileId=9");
        var contractor = await _host.Client("contractor").GetAsync($"/api/lornerix/Upload?imageUrl={own}&fileName=contractor.jpg&pageId=0&fileId=9");

        Assert.Contains("not allowed", await internalAddress.Content.ReadAsStringAsync());
        // The contractor's refusal surfaces as a 500 rather than a 403, and the final check
        // confirms that neither request left content behind.
        Assert.Equal(HttpStatusCode.InternalServerError, contractor.StatusCode);
        Assert.DoesNotContain(_host.Service<InMemoryContentRepository>().All(), c => c.Name is "inside.jpg" or "contractor.jpg");
    }

    [Fact]
    public async Task MetadataIsReadAndUpdated()
    {
        var answer = await (await Upload("pier.jpg", new byte[] { 7 }, "&altText=Pier")).Content.ReadFromJsonAsync<JsonElement>();
        var contentId = answer.GetProperty("contentId").GetString();
        var client = _host.Client("editor");

        // The update posts JSON carrying the contentId string exactly as the upload returned it.
        var update = await client.PostAsJsonAsync("/api/lornerix/metadata", new { contentId, altText = "Old pier", description = "Rain", photographer = "Bo" });
        var read = await client.GetFromJsonAsync<JsonElement>("/api/lornerix/metadata?contentId=" + contentId);

        Assert.Equal(HttpStatusCode.OK, update.StatusCode);
        Assert.True(read.GetProperty("isLornerix").GetBoolean());
        Assert.Equal("Old pier", read.GetProperty("altText").GetString());
        Assert.Equal("Bo", read.GetProperty("photographer").GetString());
        // The description is checked on the stored item itself, not only through the read
        // endpoint.
        Assert.Equal("Rain", Load<LornerixImageMedia>(answer).Description);

        var refused = await _host.Client("contractor").PostAsJsonAsync("/api/lornerix/metadata", new { contentId, altText = "Wreck" });
        // Missing rights give a 400 here, unlike the 500 that Upload returns for the same user.
        Assert.Equal(HttpStatusCode.BadRequest, refused.StatusCode);
        Assert.Equal("Old pier", Load<LornerixImageMedia>(answer).AltText);
    }

    [Fact]
    public async Task MetadataOfOtherMediaIsRefused()
    {
        var repository = _host.Service<IContentRepository>();
        // A plain MediaData item, not one of the Lornerix media types.
        var other = repository.GetDefault<MediaData>(_host.Service<SystemDefinition>().GlobalAssetsRoot);
        other.Name = "plain.bin";
        repository.Save(other, SaveAction.Publish, AccessLevel.NoAccess);
        var client = _host.Client("editor");

        var update = await client.PostAsJsonAsync("/api/lornerix/metadata", new { contentId = other.ContentLink.ToString(), altText = "x" });
        var read = await client.GetFromJsonAsync<JsonElement>("/api/lornerix/metadata?contentId=" + other.ContentLink);

        Assert.Equal(HttpStatusCode.BadRequest, update.StatusCode);
        // Updating it is refused, while reading it still answers 200 with isLornerix set to false.
        Assert.False(read.GetProperty("isLornerix").GetBoolean());
    }

    [Fact]
    public async Task LookupResolvesEachFormOfReference()
    {
        var answer = await (await Upload("quay.jpg", new byte[] { 8 }, "&altText=Quay")).Content.ReadFromJsonAsync<JsonElement>();
        var media = Load<LornerixImageMedia>(answer);
        // Each form must resolve to the same item. These are an id with version suffix _3, a
        // permanent /link/{guid} URL that wins over a wrong contentId, an edit-view URL with
        // version _5, and a public route with query and fragment; the last entry points at
        // nothing.
        var items = new[]
        {
            new { key = "id", contentId = media.ContentLink.ID + "_3", url = (string?)null },
            new { key = "link", contentId = "999999", url = (string?)$"/link/{media.ContentGuid:N}.aspx?x=1" },
            new { key = "edit", contentId = "", url = (string?)$"/episerver/cms/#context=epi.cms.contentdata:///,,{media.ContentLink.ID}_5" },
            new { key = "route", contentId = "", url = (string?)"https://site.example/globalassets/lornerix/quay.jpg?w=100#top" },
            new { key = "missing", contentId = "", url = (string?)"/globalassets/nothing.jpg" }
        };

        var response = await _host.Client("editor").PostAsJsonAsync("/api/lornerix/metadata/lookup", new { items });
        var results = (await response.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("items").EnumerateArray().ToList();

        // Results are checked by position, so the endpoint must return them in request order; the
        // first four must report the uploaded item's unversioned id and its alt text.
        foreach (var result in results.Take(4))
        {
            Assert.True(result.GetProperty("isLornerix").GetBoolean(), result.GetProperty("key").GetString());
            Assert.Equal(media.ContentLink.ID.ToString(), result.GetProperty("contentId").GetString());
            Assert.Equal("Quay", result.GetProperty("altText").GetString());
        }
        Assert.False(results[4].GetProperty("isLornerix").GetBoolean());
    }
}
