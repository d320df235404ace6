/*
 * Pairs a server key with a virtual role name; both default to empty.
 */
namespace Lornerix.Optimizely.Settings;

public class VirtualRoleMapping
{
    public string ServerKey { get; set; } = string.Empty;
    public string VirtualRole { get; set; } = string.Empty;
}
