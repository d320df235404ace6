/*
 * Holds the add-on's configuration values as bound from application settings. The credential
 * strings default to empty and the two service URLs to the live services; the optional lists
 * and filters stay null when they are absent.
 */
namespace Lornerix.Optimizely.Settings;

public class LornerixConfig
{
    public string Key { get; set; } = string.Empty;
    public string ClientId { get; set; } = string.Empty;
    public string ClientSecret { get; set; } = string.Empty;
    public string? LimitEmbedType { get; set; }
    public List<VirtualRoleMapping>? VirtualRoleMapping { get; set; }
    public bool EnableMediaLibraryUpload { get; set; }
    public bool ForceAltText { get; set; }
    public string? SaveLocation { get; set; }
    public List<string>? AllowedMediaTypes { get; set; }
    public string? FileTypeFilter { get; set; }
    public string AccountsBaseUrl { get; set; } = "https://accounts.lornerix.com";
    public string ApiBaseUrl { get; set; } = "https://api.lornerix.com";
}
