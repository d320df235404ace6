/*
 * Holds one shared JSON serializer options instance that matches property names without regard to
 * case.
 */
using System.Text.Json;

namespace Lornerix.Optimizely.Utility;

internal static class LornerixJson
{
    internal static readonly JsonSerializerOptions Options = new() { PropertyNameCaseInsensitive = true };
}
