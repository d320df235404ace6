/*
 * Access token paired with its UTC expiry; ExpiresInSeconds is recomputed from the current clock
 * on every read.
 */
namespace Lornerix.Optimizely.Api
{
    public sealed record class LornerixToken(
        string AccessToken,
        System.DateTime ExpiresAtUtc
    )
    {
        /// <summary>
        /// Seconds remaining until ExpiresAtUtc, never below zero.
        /// </summary>
        public int ExpiresInSeconds => (int)System.Math.Max(0, System.Math.Floor((ExpiresAtUtc - System.DateTime.UtcNow).TotalSeconds));
    }
}
