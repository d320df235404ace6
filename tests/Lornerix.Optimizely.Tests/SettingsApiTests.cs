/*
 * Checks the JSON settings endpoint and the admin menu entries that lead to the settings page.
 */
using System.Net;
using System.Text.Json;
using EPiServer.Shell.Navigation;
using Xunit;

namespace Lornerix.Optimizely.Tests;

[Collection("host")]
public class SettingsApiTests
{
    private readonly HostFixture _host;

    public SettingsApiTests(HostFixture host)
    {
        _host = host;
    }

    [Fact]
    public async Task EditorGetsTheSettingsAndNoUserIsRefused()
    {
        var response = await _host.Client("editor").GetAsync("/api/lornerix/Settings");
        var json = JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        // The editor's key is the refresh token registered for editors in HostFixture, and the
        // client secret is left out of the response.
        Assert.Equal("editor-server-key", json.GetProperty("key").GetString());
        Assert.Equal("host-sample-client", json.GetProperty("clientId").GetString());
        Assert.False(json.TryGetProperty("clientSecret", out _));
        Assert.Equal("en", json.GetProperty("lang").GetString());
        Assert.Equal(HttpStatusCode.Unauthorized, (await _host.Client(null).GetAsync("/api/lornerix/Settings")).StatusCode);
    }

    [Fact]
    public void BothAdminMenuEntriesOpenTheSettingsPage()
    {
        var items = _host.Service<IEnumerable<IMenuProvider>>().SelectMany(p => p.GetMenuItems()).ToList();

        // Items are gathered from every registered menu provider, so an extra provider anywhere in
        // the host would change this count of two.
        Assert.Equal(2, items.Count);
        Assert.All(items, item => Assert.Equal("/lornerix/settings", item.Url));
        Assert.Contains(items, item => item.AuthorizationPolicy == "Lornerix.Admins");
    }
}
