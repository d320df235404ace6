/*
 * Gets OAuth access tokens from the library's accounts service and reports file usage to its API.
 * A server key is resolved for the current principal, from role mappings, then built-in roles,
 * then a global key. That key is exchanged as a refresh token, together with the client ID and
 * secret from settings. Tokens live in a static cache keyed by server key, client ID and a secret
 * hash, and expire shortly before the service's deadline. The constructor captures one token that
 * ReportUsage later sends, so each instance is tied to the principal and settings current when it
 * was created. Failures yield an empty token and a sanitised log line.
 */
using EPiServer.Logging;
using EPiServer.Security;
using Lornerix.Optimizely.Services;
using Lornerix.Optimizely.Settings;
using Microsoft.AspNetCore.Mvc.Rendering;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lornerix.Optimizely.Api
{
    public class LornerixApi
    {
        /// <summary>
        /// Static, so every instance and request shares it. The secret appears only as a SHA-256
        /// hex hash, so a changed secret produces a new entry.
        /// </summary>
        private static readonly ConcurrentDictionary<(string Key, string ClientId, string ClientSecretHash), (string Token, DateTime ExpiresAt)> _tokenCache = new();

        private static readonly ILogger _logger = LogManager.GetLogger(typeof(LornerixApi));

        /// <summary>
        /// Empty when the user has no key or the token request failed.
        /// </summary>
        private string bearerToken;


        private ILornerixSettingsService _settingsService;

        public LornerixApi(ILornerixSettingsService settingsService)
        {
            _settingsService = settingsService;

            // On a cache miss this blocks on the network call, so construction can wait for the
            // accounts service.
            bearerToken = Auth();                    
        }

        /// <summary>
        /// Resolves the Lornerix server key for the current user, using the VirtualRoleMapping configuration.
        /// Returns empty string if the current user has no access.
        /// </summary>
        public static string ResolveKeyForCurrentUser(LornerixConfig config)
        {
            return ResolveKeyWithSource(config).Key;
        }

        /// <summary>
        /// Resolves the server key for the current principal and reports where it came from (a
        /// VirtualRoleMapping role entry such as "*", a named mapping role, or the base
        /// Lornerix:Key fallback). Used for failure logging so a misconfigured VirtualRoleMapping
        /// key (for example a wildcard entry ahead of a named one) is diagnosable.
        /// </summary>
        internal static (string Key, string Source) ResolveKeyWithSource(LornerixConfig config)
        {
            var key = "";
            var keySource = "";

            // If VirtualRoleMapping is configured, use it for role-based key selection
            if (config.VirtualRoleMapping != null)
            {
                string vrFallback = "";
                // Named roles are checked in list order and the first match wins. For several "*"
                // entries the last one wins, because each overwrites vrFallback. Example: with [*
                // → A, Administrators → B], an administrator gets B, and any other user gets A.
                foreach (var mapping in config.VirtualRoleMapping)
                {
                    if (mapping.VirtualRole == "*")
                    {
                        // Defer wildcard to the end so a later named mapping (e.g. Administrators)
                        // still wins. Placing "*" first would otherwise hijack every user.
                        vrFallback = mapping.ServerKey;
                        continue;
                    }

                    if (PrincipalInfo.CurrentPrincipal.IsInRole(mapping.VirtualRole))
                    {
                        key = mapping.ServerKey;
                        keySource = $"VirtualRoleMapping role '{SanitizeForLog(mapping.VirtualRole, 64)}'";
                        break;
                    }
                }

                // The wildcard is used only when no named role matched.
                if (key == "")
                {
                    key = vrFallback;
                    if (key != "")
                    {
                        keySource = "VirtualRoleMapping role '*'";
                    }
                }
            }

            // Fall back to the hardcoded roles check if no VR mapping key was resolved
            // Keeps compatibility with installations that don't have VR Mapping configured
            if (key == "" && !PrincipalInfo.CurrentPrincipal.IsInRole("Lornerix")
                            && !PrincipalInfo.CurrentPrincipal.IsInRole("Administrators")
                            && !PrincipalInfo.CurrentPrincipal.IsInRole("WebAdmins")
                            && !PrincipalInfo.CurrentPrincipal.IsInRole("CmsAdmins")
                            && !PrincipalInfo.CurrentPrincipal.IsInRole("CmsEditors")
                            && !PrincipalInfo.CurrentPrincipal.IsInRole("WebEditors"))
            {
                // Reached only when no mapping produced a key and the user has none of the six
                // built-in roles. Auth then returns an empty token without making a request. A
                // mapped key grants access even to users outside those roles.
                return ("", "");
            }

            // Last resort: global fallback key
            if (key == "")
            {
                // config.Key may itself be empty, and Auth then treats the user as having no
                // access.
                key = config.Key;
                keySource = "Lornerix:Key";
            }

            return (key, keySource);
        }

        private string Auth()
        {
            var settings = _settingsService.GetSettings();
            var (key, keySource) = ResolveKeyWithSource(settings);

            // An empty key means no access, so no credentials are checked and nothing is logged.
            if (string.IsNullOrEmpty(key))
            {
                return "";
            }

            var clientId = settings.ClientId;
            var clientSecret = settings.ClientSecret;

            if (string.IsNullOrEmpty(clientId) || string.IsNullOrEmpty(clientSecret))
            {
                _logger.Error("Lornerix client credentials are missing. Set Lornerix:ClientId and Lornerix:ClientSecret, or build the add-on with LornerixClientId/LornerixClientSecret.");
                return "";
            }

            // Hashing lets the cache key notice a rotated secret without storing the secret in
            // plain text.
            var clientSecretHash = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(clientSecret)));

            // Evict cached tokens for this key that were minted with different client credentials,
            // so a rotated ClientSecret takes effect without waiting for token expiry.
            foreach (var staleKey in _tokenCache.Keys)
            {
                // Keys returns a snapshot, so removing entries inside this loop does not disturb
                // the enumeration. Entries for other server keys are left untouched.
                if (staleKey.Key == key && (staleKey.ClientId != clientId || staleKey.ClientSecretHash != clientSecretHash))
                {
                    _tokenCache.TryRemove(staleKey, out _);
                }
            }

            var cacheKey = (key, clientId, clientSecretHash);

            // Expired entries are not removed here. They stay in place until the next successful
            // fetch for the same cache key overwrites them.
            if (_tokenCache.TryGetValue(cacheKey, out var cached) && cached.ExpiresAt > DateTime.UtcNow)
            {
                return cached.Token;
            }

            // An unreachable service, a timeout or a malformed body is a failure too, so it
            // yields an empty token instead of escaping to the caller.
            try
            {
                using (var httpClient = new HttpClient())
                {
                    var postData = new List<KeyValuePair<string, string>>
                    {
                        new KeyValuePair<string, string>("grant_type", "refresh_token"),
                        new KeyValuePair<string, string>("client_id", clientId),
                        new KeyValuePair<string, string>("client_secret", clientSecret),
                        new KeyValuePair<string, string>("refresh_token", key)
                    };

                    // .Result blocks the calling thread until the accounts service responds.
                    using (var content = new FormUrlEncodedContent(postData))
                    using (var request = httpClient.PostAsync(settings.AccountsBaseUrl.TrimEnd('/') + "/oauth2/token", content))
                    using (var response = request.Result)
                    using (var resContent = response.Content)
                    {
                        if (!response.IsSuccessStatusCode)
                        {
                            var statusCode = (int)response.StatusCode;
                            // RFC 6749 section 5.2 puts only a short code under the "error" property
                            // on a 4xx response. Read and sanitise it so the log says WHY the grant
                            // was refused (for example server_unconfigured versus invalid_client).
                            var oauthError = statusCode >= 400 && statusCode < 500
                                ? ReadOAuthErrorCode(resContent)
                                : null;
                            var errorDetail = oauthError != null ? $", error \"{oauthError}\"" : "";
                            _logger.Error($"Lornerix token request failed ({statusCode} {response.StatusCode}{errorDetail}) for the refresh key from {keySource}. {TokenFailureHint(statusCode, oauthError, keySource)}");
                            return "";
                        }

                        var responseString = resContent.ReadAsStringAsync().Result;
                        var authResponse = JsonSerializer.Deserialize<AuthResponse>(responseString);

                        if (authResponse == null)
                        {
                            return "";
                        }

                        var token = authResponse.AccessToken ?? "";
                        // The expiry is set 10 seconds early so a nearly lapsed token is not handed
                        // out. For example, expires_in 3600 caches the token for 3590 seconds. A
                        // missing expires_in becomes 0, which sets the expiry in the past: that token
                        // is returned once but never served from the cache. A missing access_token is
                        // cached as an empty string.
                        _tokenCache[cacheKey] = (token, DateTime.UtcNow.AddSeconds(authResponse.ExpiresIn - 10));
                        return token;
                    }
                }
            }
            catch (Exception ex) when (ex is AggregateException || ex is HttpRequestException || ex is JsonException)
            {
                _logger.Error($"Lornerix token request failed ({ex.GetBaseException().GetType().Name}) for the refresh key from {keySource}.");
                return "";
            }
        }

        /// <summary>
        /// Maps a Lornerix accounts token response status and OAuth error code to a hint about
        /// the likely cause of the failure.
        /// </summary>
        private static string TokenFailureHint(int status, string oauthError, string keySource)
        {
            // A 400 with invalid_grant or no code points at the server key. A 400 with any other
            // code falls through to the generic hint at the end. A 401 whose code contains
            // "customer" points at the key's customer, and any other 401 points at the client
            // credentials. Any status of 500 or above is reported as a service error.
            if (status == 400)
            {
                if (oauthError == null || oauthError == "invalid_grant")
                {
                    return $"The refresh key was rejected (unknown or invalid server key): re-issue the server key for {keySource}.";
                }
            }
            if (status == 401)
            {
                if (oauthError != null && oauthError.Contains("customer", StringComparison.OrdinalIgnoreCase))
                {
                    return $"The refresh key belongs to a Lornerix customer this OAuth client may not access: check the server key for {keySource}.";
                }
                return "The OAuth client credentials were rejected (unknown or revoked client, or refresh not enabled for it): check Lornerix:ClientId / Lornerix:ClientSecret or the credentials embedded at build time.";
            }
            if (status >= 500)
            {
                return "The Lornerix accounts service returned a server error; this is not a credential problem, retry later.";
            }
            return $"Verify the OAuth client credentials and the server key for {keySource}.";
        }

        /// <summary>
        /// Reads the error code out of an RFC 6749 section 5.2 body of the form
        /// { "error": "...", "error_description": "..." }. Best effort: returns null when the body
        /// is absent or not that shape, never a raw response dump.
        /// </summary>
        private static string ReadOAuthErrorCode(HttpContent content)
        {
            const int maxBody = 8 * 1024;
            try
            {
                // The declared length is checked before reading, so an oversized body is skipped
                // without being loaded. The later check covers bodies without a Content-Length
                // header.
                if (content.Headers.ContentLength is long declared && declared > maxBody)
                {
                    return null;
                }
                var body = content.ReadAsStringAsync().Result;
                if (string.IsNullOrEmpty(body) || body.Length > maxBody)
                {
                    return null;
                }
                using var doc = JsonDocument.Parse(body);
                if (doc.RootElement.ValueKind == JsonValueKind.Object
                    && doc.RootElement.TryGetProperty("error", out var element)
                    && element.ValueKind == JsonValueKind.String)
                {
                    // The code is capped at 64 characters. If nothing is left after cleaning, the
                    // result is null, not an empty string.
                    var code = SanitizeForLog(element.GetString() ?? "", 64);
                    return code.Length > 0 ? code : null;
                }
            }
            catch (Exception)
            {
            }
            // Read and parse failures are swallowed by the empty catch above, so any malformed
            // body ends here as null.
            return null;
        }

        /// <summary>
        /// Neutralises customer-influenced text before it reaches a log line: keeps characters a
        /// well-formed OAuth error code could contain, maps anything else (CR, LF, ANSI escapes,
        /// control characters) to '?', and caps the length.
        /// </summary>
        private static string SanitizeForLog(string value, int maxLength)
        {
            // Capacity is the smaller of the input and cap lengths, so short values do not
            // allocate maxLength characters.
            var builder = new StringBuilder(Math.Min(value.Length, maxLength));
            foreach (var character in value)
            {
                // Checking before appending keeps the result at no more than maxLength characters.
                // For example, "bad\r\ncode" becomes "bad??code".
                if (builder.Length >= maxLength)
                {
                    break;
                }
                builder.Append(char.IsLetterOrDigit(character) || character == ' ' || character == '_' || character == '-' || character == '.'
                    ? character
                    : '?');
            }
            return builder.ToString();
        }

        public string GetAccessToken()
        {
            // Resolves and fetches again for the current principal and settings, unlike
            // bearerToken, which was fixed at construction. While the cached entry is valid it is
            // returned without a request.
            return Auth();
        }

        public void ReportUsage(int fileId, string pageName, string pageUrl, string userName, bool remove)
        {
            using (var httpClient = new HttpClient())
            using (var request = new HttpRequestMessage(new HttpMethod("POST"), _settingsService.GetSettings().ApiBaseUrl.TrimEnd('/') + "/1/files/multiple/usages"))
            {
                // The anonymous object serialises with these exact property names. removed is sent
                // as the string "True" or "False". date uses server local time, with day and month
                // names from the current culture.
                var data = new
                {
                    id = new List<int>() { fileId },
                    types = new List<string>() { "web" },
                    date = DateTime.Now.ToString("dddd, dd MMMM yyyy HH:mm:ss"),
                    contact = userName ?? "Optimzely editor",
                    amount = "1",
                    project = "Optimizely",
                    description = "",
                    web = new { page = pageUrl, pageName = pageName ?? "Unknown" },
                    removed = remove.ToString()
                };

                // Adds the header without parsing it, so an empty bearerToken still sends "Bearer
                // " with nothing after it.
                request.Headers.TryAddWithoutValidation("Authorization", "Bearer " + bearerToken);
                var json = JsonSerializer.Serialize(data);

                request.Content = new StringContent(json);
                request.Content.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse("application/json");
                
                // Blocks until the usage API responds.
                using (var response = httpClient.SendAsync(request).Result)
                using (var content = response.Content)
                {
                    _ = content.ReadAsStringAsync().Result;
                    response.EnsureSuccessStatusCode();
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Maps the token endpoint's JSON field names. Auth reads only AccessToken and ExpiresIn, and
    /// ExpiresIn stays 0 when the field is absent.
    /// </summary>
    public class AuthResponse
    {
        [JsonPropertyName("access_token")]
        public string AccessToken { get; set; }

        [JsonPropertyName("token_type")]
        public string TokenType { get; set; }

        [JsonPropertyName("expires_in")]
        public int ExpiresIn { get; set; }
    }
}
