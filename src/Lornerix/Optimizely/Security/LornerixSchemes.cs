/*
 * Builds the ordered list of registered authentication scheme names that belong to OptiID, for use
 * by both authentication and authorization. The canonical name is read by reflection from the
 * OptiID defaults type when that assembly is loaded, and it is listed first only if it is
 * registered. After it come the other registered names containing "OptimizelyIdentity", matched
 * case-insensitively. Any reflection failure simply drops the canonical step.
 */
using System.Reflection;
using Microsoft.AspNetCore.Authentication;

namespace Lornerix.Optimizely.Security;

internal static class LornerixSchemes
{
	private const string OptimizelyIdentityTypeName = "EPiServer.OptimizelyIdentity.OptimizelyIdentityDefaults, EPiServer.OptimizelyIdentity";
	private const string SchemeNameField = "SchemeName";
	private const string SchemeNameHint = "OptimizelyIdentity";

	/// <summary>
	/// Returns OptiID schemes: OptiID's canonical scheme first (when available), then the other registered schemes whose name carries the OptiID hint.
	/// </summary>
	public static IReadOnlyList<string> GetRegisteredOptiIdSchemes(AuthenticationOptions authenticationOptions)
	{
		if (authenticationOptions?.Schemes is null || !authenticationOptions.Schemes.Any())
		{
			return Array.Empty<string>();
		}

		// Empty names are dropped and duplicates collapse under ordinal comparison. A hash set's
		// iteration order is unspecified, so names after the canonical one come in no guaranteed
		// order.
		var registered = authenticationOptions.Schemes
			.Select(s => s.Name)
			.Where(n => !string.IsNullOrEmpty(n))
			.ToHashSet(StringComparer.Ordinal);

		var result = new List<string>();

		var canonical = TryGetOptimizelyIdentitySchemeName();
		if (!string.IsNullOrEmpty(canonical) && registered.Contains(canonical))
		{
			result.Add(canonical);
		}

		foreach (var name in registered)
		{
			// For example, with Cookies and MyOptimizelyIdentity registered and no canonical
			// match, the result is just MyOptimizelyIdentity.
			if (name.Contains(SchemeNameHint, StringComparison.OrdinalIgnoreCase) && !result.Contains(name, StringComparer.Ordinal))
			{
				result.Add(name);
			}
		}

		return result;
	}

	private static string? TryGetOptimizelyIdentitySchemeName()
	{
		try
		{
			// The fallback looks for an already-loaded assembly with the matching simple name,
			// skipping dynamic assemblies.
			var type = Type.GetType(OptimizelyIdentityTypeName, throwOnError: false);
			if (type is null)
			{
				foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
				{
					if (assembly.IsDynamic)
					{
						continue;
					}

					if (string.Equals(assembly.GetName().Name, "EPiServer.OptimizelyIdentity", StringComparison.OrdinalIgnoreCase))
					{
						type = assembly.GetType("EPiServer.OptimizelyIdentity.OptimizelyIdentityDefaults", throwOnError: false);
						break;
					}
				}
			}

			if (type is null)
			{
				return null;
			}

			// A public static string field is checked first, then a property of the same name.
			var field = type.GetField(SchemeNameField, BindingFlags.Public | BindingFlags.Static);
			if (field?.FieldType == typeof(string))
			{
				return field.GetValue(null) as string;
			}

			var property = type.GetProperty(SchemeNameField, BindingFlags.Public | BindingFlags.Static);
			if (property?.PropertyType == typeof(string))
			{
				return property.GetValue(null) as string;
			}
		}
		catch
		{
			// Best-effort
		}

		// Returned when the type or member is absent or when reflection throws.
		return null;
	}
}
