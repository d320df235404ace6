/*
 * Stand-in for the media library's outside accounts and usage service, which cannot be had here.
 * Written from the add-on's calls in Api/LornerixApi.cs:
 * - POST /oauth2/token exchanges a refresh token (a server key) for a fresh random access token,
 *   for the clients and refresh tokens listed in configuration; other requests get the OAuth
 *   error answers the add-on tells apart.
 * - POST /1/files/multiple/usages records a usage report sent with an access token it issued;
 *   GET on the same path lists what was recorded.
 */
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text.Json;

namespace LornerixAccounts;

public static class AccountsService
{
    public static void Main(string[] args) => Build(args).Run();

    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        var app = builder.Build();
        var config = app.Configuration;
        var tokens = new ConcurrentDictionary<string, DateTime>();
        var usages = new ConcurrentQueue<Usage>();

        app.MapPost("/oauth2/token", async (HttpRequest request) =>
        {
            var form = await request.ReadFormAsync();
            if (form["grant_type"] != "refresh_token")
            {
                return Results.BadRequest(new { error = "unsupported_grant_type" });
            }

            var client = config.GetSection("Clients").GetChildren()
                .FirstOrDefault(c => c["ClientId"] == form["client_id"]);
            if (client == null || client["ClientSecret"] != form["client_secret"])
            {
                return Results.Json(new { error = "invalid_client" }, statusCode: 401);
            }

            var refreshTokens = config.GetSection("RefreshTokens").Get<string[]>() ?? Array.Empty<string>();
            if (!refreshTokens.Contains(form["refresh_token"].ToString()))
            {
                return Results.BadRequest(new { error = "invalid_grant" });
            }

            var lifetime = config.GetValue("TokenLifetimeSeconds", 3600);
            var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
            tokens[token] = DateTime.UtcNow.AddSeconds(lifetime);
            return Results.Json(new Dictionary<string, object>
            {
                ["access_token"] = token, ["token_type"] = "Bearer", ["expires_in"] = lifetime
            });
        });

        app.MapPost("/1/files/multiple/usages", async (HttpRequest request) =>
        {
            var header = request.Headers.Authorization.ToString();
            var token = header.StartsWith("Bearer ") ? header["Bearer ".Length..] : "";
            if (!tokens.TryGetValue(token, out var expires) || expires < DateTime.UtcNow)
            {
                return Results.Json(new { error = "invalid_token" }, statusCode: 401);
            }

            var body = await JsonDocument.ParseAsync(request.Body);
            var root = body.RootElement;
            var web = root.GetProperty("web");
            var usage = new Usage(
                root.GetProperty("id").EnumerateArray().Select(id => id.GetInt32()).ToArray(),
                web.GetProperty("pageName").GetString(),
                web.GetProperty("page").GetString(),
                root.GetProperty("contact").GetString(),
                string.Equals(root.GetProperty("removed").GetString(), "true", StringComparison.OrdinalIgnoreCase));
            usages.Enqueue(usage);
            return Results.Ok(new { success = true });
        });

        app.MapGet("/1/files/multiple/usages", () => usages.ToArray());

        return app;
    }

    public record Usage(int[] FileIds, string? PageName, string? PageUrl, string? User, bool Removed);
}
