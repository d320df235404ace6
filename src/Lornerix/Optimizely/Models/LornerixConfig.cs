/*
 * A plain settings holder with no logic. The string and list settings stay null until they are
 * assigned, so readers must handle unset values, while both flags default to false.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Lornerix.Optimizely.Models;

public class LornerixConfig
{
    public string? Key { get; set; }
    public string? LimitEmbedType { get; set; }
    public List<VirtualRoleMapping>? VirtualRoleMapping { get; set; }
    public bool EnableMediaLibraryUpload { get; set; }
    public bool ForceAltText { get; set; }
    public string? SaveLocation { get; set; }
    public List<string>? AllowedMediaTypes { get; set; }
}
