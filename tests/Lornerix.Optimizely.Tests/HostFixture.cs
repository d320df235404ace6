/*
 * Starts three servers for the tests in the "host" collection. These are the accounts service, a
 * minimal file server that serves bytes from the Files dictionary, and the host sample through
 * WebApplicationFactory, with both Lornerix base URLs set to the accounts service. InitializeAsync
 * must finish before any helper is used, because the URLs and Factory are only assigned there.
 * Client, Service and SavePage are the shared entry points for requests, resolved services and
 * published pages.
 */
using System.Collections.Concurrent;
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAccess;
using EPiServer.Security;
using EPiServer.Web;
using LornerixAccounts;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using OptimizelyTwelveTest.Features.Pages;
using Xunit;

namespace Lornerix.Optimizely.Tests;

/// <summary>
/// The host sample over the CMS stand-in, pointed at the accounts stand-in, plus a small server
/// that hands out the files an upload downloads.
/// </summary>
public sealed class HostFixture : IAsyncLifetime
{
    private WebApplication _accounts = null!;
    private WebApplication _files = null!;

    public WebApplicationFactory<Program> Factory { get; private set; } = null!;

    public string AccountsUrl { get; private set; } = "";

    public string FilesUrl { get; private set; } = "";

    public ConcurrentDictionary<string, byte[]> Files { get; } = new();

    public async Task InitializeAsync()
    {
        // Port 0 lets the operating system choose a free port; the two refresh tokens are the
        // server keys that the settings tests expect to see.
        _accounts = AccountsService.Build(new[]
        {
            "--urls=http://127.0.0.1:0", "--Clients:0:ClientId=host-sample-client",
            "--Clients:0:ClientSecret=host-sample-secret", "--RefreshTokens:0=editor-server-key",
            "--RefreshTokens:1=admin-server-key"
        });
        await _accounts.StartAsync();
        // The bound address is only known after StartAsync has returned.
        AccountsUrl = _accounts.Urls.First();

        var files = WebApplication.CreateBuilder();
        files.WebHost.UseUrls("http://127.0.0.1:0");
        _files = files.Build();
        // Tests add an entry to Files before asking for an upload; a name that is not in the
        // dictionary gets a 404.
        _files.MapGet("/files/{name}", (string name) =>
            Files.TryGetValue(name, out var bytes) ? Results.Bytes(bytes) : Results.NotFound());
        await _files.StartAsync();
        FilesUrl = _files.Urls.First() + "/files/";

        // Both base URLs point at the same accounts server.
        Factory = new WebApplicationFactory<Program>().WithWebHostBuilder(builder => builder
            .UseSetting("Lornerix:AccountsBaseUrl", AccountsUrl)
            .UseSetting("Lornerix:ApiBaseUrl", AccountsUrl));
        // Creating and discarding a client makes the host start now rather than inside the first
        // test.
        Factory.CreateClient().Dispose();
    }

    public async Task DisposeAsync()
    {
        await Factory.DisposeAsync();
        await _accounts.DisposeAsync();
        await _files.DisposeAsync();
    }

    /// <summary>
    /// The X-User header names the user; null sends a request with no user, which the endpoints
    /// answer with 401.
    /// </summary>
    public HttpClient Client(string? user)
    {
        var client = Factory.CreateClient();
        if (user != null)
        {
            client.DefaultRequestHeaders.Add("X-User", user);
        }
        return client;
    }

    public T Service<T>() where T : notnull => Factory.Services.GetRequiredService<T>();

    public MediaPage SavePage(string name, Action<MediaPage>? fill = null)
    {
        var repository = Service<IContentRepository>();
        // Creates a new MediaPage under the site root and runs fill before saving;
        // AccessLevel.NoAccess makes the publish skip any access check.
        var page = repository.GetDefault<MediaPage>(Service<SystemDefinition>().RootPage);
        page.Name = name;
        fill?.Invoke(page);
        repository.Save(page, SaveAction.Publish, AccessLevel.NoAccess);
        return page;
    }
}

/// <summary>
/// Ties the collection name used by the test classes to one shared HostFixture instance.
/// </summary>
[CollectionDefinition("host")]
public class HostCollection : ICollectionFixture<HostFixture>
{
}
