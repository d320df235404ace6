/*
 * Registers the Lornerix.Admins and Lornerix.Editors authorization policies after other
 * configuration has run, adding each only if no policy with that name exists yet, so an
 * application's own definition takes precedence. Editors accepts the admin roles plus the two
 * editor roles. Both policies authenticate with any registered OptiID schemes.
 */
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Options;

namespace Lornerix.Optimizely.Security;

internal sealed class LornerixAuthorizationOptionsSetup : IPostConfigureOptions<AuthorizationOptions>
{
	private readonly IOptions<AuthenticationOptions> _authenticationOptions;

	public LornerixAuthorizationOptionsSetup(IOptions<AuthenticationOptions> authenticationOptions)
	{
		_authenticationOptions = authenticationOptions;
	}

	public void PostConfigure(string? name, AuthorizationOptions options)
	{
		// The scheme list is read once, when PostConfigure runs.
		var optiIdSchemes = LornerixSchemes.GetRegisteredOptiIdSchemes(_authenticationOptions.Value);

		if (options.GetPolicy("Lornerix.Admins") == null)
		{
			options.AddPolicy("Lornerix.Admins", policy =>
			{
				AddOptiIdSchemes(policy, optiIdSchemes);
				policy.RequireRole(
					"CmsAdmins",
					"WebAdmins",
					"Administrators");
			});
		}

		if (options.GetPolicy("Lornerix.Editors") == null)
		{
			options.AddPolicy("Lornerix.Editors", policy =>
			{
				AddOptiIdSchemes(policy, optiIdSchemes);
				policy.RequireRole(
					"CmsAdmins",
					"WebAdmins",
					"Administrators",
					"CmsEditors",
					"WebEditors");
			});
		}
	}

	private static void AddOptiIdSchemes(AuthorizationPolicyBuilder policy, IReadOnlyList<string> schemes)
	{
		// With no OptiID schemes, the policy falls back to the default authentication scheme.
		if (schemes.Count == 0)
		{
			return;
		}

		policy.AddAuthenticationSchemes(schemes.ToArray());
	}
}
