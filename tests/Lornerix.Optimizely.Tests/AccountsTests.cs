/*
 * Exercises the host's access-token and usage-report endpoints against the accounts service that
 * HostFixture starts. Every request goes through HostFixture.Client, whose X-User header picks the
 * signed-in user, while a null user sends no header at all. The token test briefly points the live
 * configuration at another accounts address and restores it in a finally block, because the tests
 * in the "host" collection share one host.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.Extensions.Configuration;
using Xunit;

namespace Lornerix.Optimizely.Tests;

[Collection("host")]
public class AccountsTests
{
    private readonly HostFixture _host;

    public AccountsTests(HostFixture host)
    {
        _host = host;
    }

    /// <summary>
    /// GetFromJsonAsync throws on a non-success status, so this helper is only used where a 200
    /// answer with an accessToken field is expected.
    /// </summary>
    private async Task<string?> AccessToken(string user) =>
        (await _host.Client(user).GetFromJsonAsync<JsonElement>("/api/lornerix/AccessToken")).GetProperty("accessToken").GetString();

    [Fact]
    public async Task AccessTokenComesFromTheAccountsServiceForAMappedKey()
    {
        var token = await AccessToken("editor");

        // The token must be exactly 64 upper-case hexadecimal characters.
        Assert.Matches("^[0-9A-F]{64}$", token);
        // A key the accounts service never issued gives an empty token; no user is refused.
        Assert.Equal("", await AccessToken("contractor"));
        Assert.Equal(HttpStatusCode.Unauthorized, (await _host.Client(null).GetAsync("/api/lornerix/AccessToken")).StatusCode);

        // An unreachable accounts service gives an empty token too.
        var configuration = _host.Service<IConfiguration>();
        // The setting is changed in place on the host's IConfiguration, and the next token request
        // is expected to use it.
        configuration["Lornerix:AccountsBaseUrl"] = "http://127.0.0.1:1";
        try
        {
            Assert.Equal("", await AccessToken("contractor"));
        }
        finally
        {
            // Restored even when the assertion fails, so later tests in the collection reach the
            // real accounts service again.
            configuration["Lornerix:AccountsBaseUrl"] = _host.AccountsUrl;
        }
    }

    [Fact]
    public async Task ReportSendsTheUsageWithThePageNameAndUrl()
    {
        var page = _host.SavePage("Usage report page");

        var response = await _host.Client("admin").GetAsync($"/api/lornerix/Report?pageId={page.ContentLink.ID}&fileId=4711");

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        // A plain HttpClient reads back what the accounts service recorded, since that service is
        // separate from the host under test.
        var usages = await new HttpClient().GetFromJsonAsync<JsonElement>(_host.AccountsUrl + "/1/files/multiple/usages");
        var usage = Assert.Single(usages.EnumerateArray(), u => u.GetProperty("fileIds")[0].GetInt32() == 4711);
        Assert.Equal("Usage report page", usage.GetProperty("pageName").GetString());
        // The expected page URL is the lower-cased page name with its space escaped as %20.
        Assert.Equal("/usage%20report%20page/", usage.GetProperty("pageUrl").GetString());
        Assert.Equal("admin", usage.GetProperty("user").GetString());
        Assert.False(usage.GetProperty("removed").GetBoolean());
    }
}
