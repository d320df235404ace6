/*
 * Finds the name of the identity authentication scheme registered in the app. A name read by
 * reflection from a static SchemeName property on the defaults type wins, but only if a scheme
 * with exactly that name is registered. Otherwise the first scheme whose name contains the hint,
 * ignoring case, is used. Null options or no match give null.
 */
using System;
using System.Linq;
using System.Reflection;
using Microsoft.AspNetCore.Authentication;

namespace Lornerix.Optimizely.Security
{
    public static class OptimizelyIdentityScheme
    {
        private const string SchemeNameHint = "OptimizelyIdentity";

        private const string DefaultsTypeName = "EPiServer.OptimizelyIdentity.OptimizelyIdentityDefaults";

        private const string SchemeNameProperty = "SchemeName";

        public static string? FindRegistered(AuthenticationOptions? authenticationOptions)
        {
            if (authenticationOptions == null)
            {
                return null;
            }

            var reflectedName = TryGetSchemeNameViaReflection();
            if (!string.IsNullOrEmpty(reflectedName) &&
                authenticationOptions.Schemes.Any(s => string.Equals(s.Name, reflectedName, StringComparison.Ordinal)))
            {
                return reflectedName;
            }

            return authenticationOptions.Schemes
                .FirstOrDefault(s => s.Name != null && s.Name.Contains(SchemeNameHint, StringComparison.OrdinalIgnoreCase))?
                .Name;
        }

        private static string? TryGetSchemeNameViaReflection()
        {
            // Any exception during the scan yields null, which leaves the hint search in
            // FindRegistered as the fallback.
            try
            {
                // The first loaded assembly defining the type with a non-empty string value wins,
                // and the remaining assemblies are not examined.
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type? defaultsType;
                    try
                    {
                        defaultsType = assembly.GetType(DefaultsTypeName, throwOnError: false, ignoreCase: false);
                    }
                    catch (ReflectionTypeLoadException)
                    {
                        continue;
                    }

                    if (defaultsType == null)
                    {
                        continue;
                    }

                    var property = defaultsType.GetProperty(SchemeNameProperty, BindingFlags.Public | BindingFlags.Static);
                    // A missing, non-string or empty property moves the search on to the next
                    // assembly.
                    if (property?.GetValue(null) is string name && !string.IsNullOrEmpty(name))
                    {
                        return name;
                    }
                }
            }
            catch
            {
            }

            return null;
        }
    }
}
