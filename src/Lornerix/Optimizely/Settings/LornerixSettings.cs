/*
 * Defines the admin-editable settings record kept in the dynamic data store named
 * LornerixSettingsStore. A new instance starts with alt text not forced, an empty role mapping
 * list and an empty file type filter.
 */
using EPiServer.Data;
using EPiServer.Data.Dynamic;

namespace Lornerix.Optimizely.Settings;

[EPiServerDataStore(
    StoreName = "LornerixSettingsStore",
    AutomaticallyRemapStore = true)]
public class LornerixSettings : IDynamicData
{
    public LornerixSettings()
    {
        this.ForceAltText = false;
        this.VirtualRoleMapping = new();
        FileTypeFilter = string.Empty;
    }

    public Identity Id { get; set; }
    public bool ForceAltText { get; set; }
    
    public List<VirtualRoleMapping> VirtualRoleMapping { get; set; }
    public string? FileTypeFilter { get; set; }
}
