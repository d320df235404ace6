/*
 * Stand-in for the host's sign-in service. The user is picked per request by the X-User header
 * and must be listed under "StandInUsers" in configuration, with its roles. No header or an
 * unknown user leaves the request anonymous. The scheme name is the one the add-on looks for.
 */
using System.Security.Claims;
using System.Text.Encodings.Web;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Options;

namespace OptimizelyTwelveTest.Features.Identity
{
    public class StandInIdentityHandler : AuthenticationHandler<AuthenticationSchemeOptions>
    {
        public const string SchemeName = "OptimizelyIdentity";

        private readonly IConfiguration _configuration;

        public StandInIdentityHandler(IOptionsMonitor<AuthenticationSchemeOptions> options, ILoggerFactory logger, UrlEncoder encoder, IConfiguration configuration)
            : base(options, logger, encoder)
        {
            _configuration = configuration;
        }

        protected override Task<AuthenticateResult> HandleAuthenticateAsync()
        {
            var userName = Request.Headers["X-User"].ToString();
            var user = _configuration.GetSection("StandInUsers:" + userName);
            if (userName.Length == 0 || !user.Exists())
            {
                return Task.FromResult(AuthenticateResult.NoResult());
            }

            var claims = new List<Claim> { new Claim(ClaimTypes.Name, userName) };
            claims.AddRange(user.Get<string[]>()!.Select(role => new Claim(ClaimTypes.Role, role)));
            var principal = new ClaimsPrincipal(new ClaimsIdentity(claims, SchemeName));
            return Task.FromResult(AuthenticateResult.Success(new AuthenticationTicket(principal, SchemeName)));
        }
    }
}
