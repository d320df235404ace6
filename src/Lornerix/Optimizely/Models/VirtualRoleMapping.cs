/*
 * Pairs one server key with one virtual role name; either may stay null.
 */
namespace Lornerix.Optimizely.Models;

public class VirtualRoleMapping
{
    public string? ServerKey { get; set; }
    public string? VirtualRole { get; set; }
}
