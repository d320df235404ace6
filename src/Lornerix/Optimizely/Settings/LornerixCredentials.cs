/*
 * Reads a client ID and secret from assembly metadata once, when the class is first used, and lets
 * configuration override them only as a complete pair. ApplyDefaults changes the passed config in
 * place. When both values are set it leaves them alone; otherwise it replaces both with the
 * embedded values, logging a warning at most once per process when exactly one of them was set.
 */
using EPiServer.Logging;
using System.Reflection;
using System.Threading;

namespace Lornerix.Optimizely.Settings;

/// <summary>
/// Read-only view of the Client ID and Client Secret embedded
/// into the add-on assembly at build time.
/// </summary>
internal static class LornerixCredentials
{
    private static readonly ILogger _logger = LogManager.GetLogger(typeof(LornerixCredentials));

    /// <summary>Client ID baked in at build time; empty if not configured.</summary>
    public static string ClientId { get; } = Read("LornerixClientId");

    /// <summary>Client Secret baked in at build time; empty if not configured.</summary>
    public static string ClientSecret { get; } = Read("LornerixClientSecret");

    /// <summary>
    /// Starts at 0; Interlocked.Exchange sets it to 1, and only the caller that sees the old value
    /// 0 logs, even when calls run at the same time.
    /// </summary>
    private static int _partialOverrideLogged;

    /// <summary>
    /// Applies the embedded credentials to the configuration.
    /// The configured Client ID and Client Secret are kept only when both are present.
    /// </summary>
    /// <param name="config">Configuration that will be updated in place.</param>
    public static void ApplyDefaults(LornerixConfig config)
    {
        // A whitespace-only value counts as not configured.
        var clientIdConfigured = !string.IsNullOrWhiteSpace(config.ClientId);
        var clientSecretConfigured = !string.IsNullOrWhiteSpace(config.ClientSecret);

        // Keep the configured credentials only when both are present, so that a partial
        // configuration does not pair a configured half with the embedded half.
        if (clientIdConfigured && clientSecretConfigured)
            return;

        // Log a single time when only one of the two keys is configured.
        if (clientIdConfigured != clientSecretConfigured
            && Interlocked.Exchange(ref _partialOverrideLogged, 1) == 0)
        {
            var configured = clientIdConfigured ? "Lornerix:ClientId" : "Lornerix:ClientSecret";
            var missing = clientIdConfigured ? "Lornerix:ClientSecret" : "Lornerix:ClientId";

            _logger.Warning(
                $"{configured} is configured but {missing} is not. The override is ignored and the " +
                $"credentials embedded in the add-on are used; set both keys to override them.");
        }

        // Reached when neither key or only one key is set; both are overwritten, with empty
        // strings if nothing was embedded.
        config.ClientId = ClientId;
        config.ClientSecret = ClientSecret;
    }

    /// <summary>
    /// Returns the value of the first AssemblyMetadataAttribute whose key matches exactly, or an
    /// empty string when there is none or its value is null.
    /// </summary>
    private static string Read(string key)
    {
        var attribute = typeof(LornerixCredentials).Assembly
            .GetCustomAttributes<AssemblyMetadataAttribute>()
            .FirstOrDefault(a => a.Key == key);

        return attribute?.Value ?? string.Empty;
    }
}
