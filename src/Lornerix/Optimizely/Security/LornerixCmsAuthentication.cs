/*
 * Resolves the signed-in user for requests whose User is not yet authenticated. It asks
 * OptimizelyIdentityScheme for a registered scheme, authenticates against it and, on success, puts
 * the returned principal on HttpContext.User for the rest of the request. On failure the user is
 * left as is. A warning is logged only when that scheme's handler is a remote handler, and at most
 * once per scheme name per process, tracked in a static set shared by all requests.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace Lornerix.Optimizely.Security
{
    public static class LornerixCmsAuthentication
    {
        /// <summary>
        /// Used as a concurrent set of warned scheme names; the byte value is unused and names
        /// compare case-sensitively.
        /// </summary>
        private static readonly ConcurrentDictionary<string, byte> WarnedSchemes = new ConcurrentDictionary<string, byte>(StringComparer.Ordinal);

        private const string RemoteHandlerTypeName = "Microsoft.AspNetCore.Authentication.RemoteAuthenticationHandler`1";

        public static async Task EnsureAuthenticatedAsync(HttpContext httpContext)
        {
            if (httpContext.User?.Identity?.IsAuthenticated == true)
            {
                return;
            }

            var authenticationOptions = httpContext.RequestServices.GetRequiredService<IOptions<AuthenticationOptions>>().Value;

            var scheme = OptimizelyIdentityScheme.FindRegistered(authenticationOptions);
            if (string.IsNullOrEmpty(scheme))
            {
                return;
            }

            var authenticateResult = await httpContext.AuthenticateAsync(scheme);
            if (authenticateResult.Succeeded && authenticateResult.Principal != null)
            {
                httpContext.User = authenticateResult.Principal;
                return;
            }

            // Failure leads only to diagnostics here, and the request continues unauthenticated.
            WarnIfSchemeCannotAuthenticate(httpContext, authenticationOptions, scheme);
        }

        private static void WarnIfSchemeCannotAuthenticate(HttpContext httpContext, AuthenticationOptions authenticationOptions, string scheme)
        {
            var handlerType = authenticationOptions.Schemes
                .FirstOrDefault(s => string.Equals(s.Name, scheme, StringComparison.Ordinal))?
                .HandlerType;
            if (handlerType == null || !IsRemoteHandler(handlerType))
            {
                return;
            }

            // TryAdd fails when any earlier or concurrent request already claimed this name, so
            // each scheme is warned about once.
            if (!WarnedSchemes.TryAdd(scheme, 0))
            {
                return;
            }

            var loggerFactory = httpContext.RequestServices.GetService<ILoggerFactory>();
            // The name is already recorded, so without a logger factory this scheme is never
            // warned about later.
            if (loggerFactory == null)
            {
                return;
            }

            loggerFactory.CreateLogger(typeof(LornerixCmsAuthentication).FullName).LogWarning(
                "Lornerix: authentication scheme '{Scheme}' is handled by {HandlerType}, a remote authentication handler, " +
                "so AuthenticateAsync never returns a principal outside its callback. Lornerix cannot resolve the signed-in user " +
                "on /api/lornerix routes and will answer 401 even for signed-in users. Sign-in state needs to be held by a " +
                "cookie (or equivalent) scheme carrying this name.",
                scheme,
                handlerType.FullName);
        }

        private static bool IsRemoteHandler(Type? handlerType)
        {
            // Walks up the base types, so a handler deriving from a closed form such as
            // RemoteAuthenticationHandler<TOptions> matches through its generic type definition.
            for (var type = handlerType; type != null; type = type.BaseType)
            {
                if (type.IsGenericType &&
                    string.Equals(type.GetGenericTypeDefinition().FullName, RemoteHandlerTypeName, StringComparison.Ordinal))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
