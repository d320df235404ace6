/*
 * When the request has no authenticated user, tries the OptiID authentication schemes in order and
 * adopts the first successful principal as the request's user. The scheme list comes from
 * LornerixSchemes when AuthenticationOptions can be resolved, otherwise from a name match on the
 * scheme provider.
 */
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;

namespace Lornerix.Optimizely.Security;

internal static class LornerixAuthentication
{
	public static async Task EnsureAuthenticatedAsync(Microsoft.AspNetCore.Http.HttpContext httpContext)
	{
		if (httpContext.User?.Identity?.IsAuthenticated ?? false)
		{
			return;
		}

		var schemeProvider = httpContext.RequestServices.GetService<IAuthenticationSchemeProvider>();
		var authenticationOptions = httpContext.RequestServices.GetService<IOptions<AuthenticationOptions>>();

		IReadOnlyList<string> schemes;
		// The options path also finds OptiID's canonical scheme by reflection. The provider
		// fallback matches names only.
		if (authenticationOptions != null)
		{
			schemes = LornerixSchemes.GetRegisteredOptiIdSchemes(authenticationOptions.Value);
		}
		else if (schemeProvider != null)
		{
			schemes = await GetOptiIdSchemesFromProviderAsync(schemeProvider).ConfigureAwait(false);
		}
		else
		{
			// With neither service available, the user is left unauthenticated.
			return;
		}

		// The first scheme that succeeds wins. Failed schemes leave the user unchanged.
		foreach (var scheme in schemes)
		{
			var result = await httpContext.AuthenticateAsync(scheme).ConfigureAwait(false);
			if (result.Succeeded && result.Principal != null)
			{
				httpContext.User = result.Principal;
				return;
			}
		}
	}

	private static async Task<IReadOnlyList<string>> GetOptiIdSchemesFromProviderAsync(IAuthenticationSchemeProvider schemeProvider)
	{
		var schemes = await schemeProvider.GetAllSchemesAsync().ConfigureAwait(false);
		var result = new List<string>();

		foreach (var scheme in schemes)
		{
			if (scheme.Name.Contains("OptimizelyIdentity", StringComparison.OrdinalIgnoreCase))
			{
				result.Add(scheme.Name);
			}
		}

		return result;
	}
}
