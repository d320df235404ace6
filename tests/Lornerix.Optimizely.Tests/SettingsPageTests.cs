/*
 * Drives the admin settings form the way a browser would. It GETs the page, takes the antiforgery
 * token from its hidden field, and POSTs that token back with the form fields. The save test
 * changes the shared settings and then posts a reset, which restores defaults such as forceAltText
 * being true for the other tests.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.RegularExpressions;
using Xunit;

namespace Lornerix.Optimizely.Tests;

[Collection("host")]
public class SettingsPageTests
{
    private readonly HostFixture _host;

    public SettingsPageTests(HostFixture host)
    {
        _host = host;
    }

    /// <summary>
    /// Captures the value of the __RequestVerificationToken input; Groups[1].Value is an empty
    /// string when there is no match.
    /// </summary>
    private static string Token(string page) =>
        Regex.Match(page, "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value;

    [Fact]
    public async Task AdminSavesAndResetsTheSettings()
    {
        var admin = _host.Client("admin");
        var page = await admin.GetStringAsync("/lornerix/settings");
        Assert.Contains("value=\"editor-server-key\"", page);

        // Model binding reads the VirtualRoleMapping[n] names as a list, pairing CmsAdmins with
        // the admin key and CmsEditors with the editor key.
        var saved = await admin.PostAsync("/lornerix/settings", new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["__RequestVerificationToken"] = Token(page), ["ForceAltText"] = "false", ["FileTypeFilter"] = "gif",
            ["VirtualRoleMapping[0].VirtualRole"] = "CmsAdmins", ["VirtualRoleMapping[0].ServerKey"] = "admin-server-key",
            ["VirtualRoleMapping[1].VirtualRole"] = "CmsEditors", ["VirtualRoleMapping[1].ServerKey"] = "editor-server-key"
        }));
        page = await saved.Content.ReadAsStringAsync();
        var settings = await admin.GetFromJsonAsync<JsonElement>("/api/lornerix/Settings");

        Assert.Contains("value=\"gif\"", page);
        // The unissued key only appears on the page after the reset, so its absence here shows the
        // posted mapping replaced the default one.
        Assert.DoesNotContain("value=\"unissued-server-key\"", page);
        Assert.Equal("gif", settings.GetProperty("fileTypeFilter").GetString());
        Assert.False(settings.GetProperty("forceAltText").GetBoolean());

        // The token taken from the saved page is reused for the reset post.
        var reset = await admin.PostAsync("/lornerix/settings/reset", new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["__RequestVerificationToken"] = Token(page)
        }));
        settings = await admin.GetFromJsonAsync<JsonElement>("/api/lornerix/Settings");

        Assert.Contains("value=\"unissued-server-key\"", await reset.Content.ReadAsStringAsync());
        Assert.True(settings.GetProperty("forceAltText").GetBoolean());
    }

    [Fact]
    public async Task OnlyAdminsOpenTheSettingsPage()
    {
        Assert.Equal(HttpStatusCode.Forbidden, (await _host.Client("editor").GetAsync("/lornerix/settings")).StatusCode);
        Assert.Equal(HttpStatusCode.Unauthorized, (await _host.Client(null).GetAsync("/lornerix/settings")).StatusCode);
    }
}
