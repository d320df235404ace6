/*
 * Immutable value record holding the requesting user's name and referer.
 */
using System.Security.Claims;

namespace Lornerix.Optimizely.Services;
public sealed record LornerixAssetCaller(string UserName, string Referer);
