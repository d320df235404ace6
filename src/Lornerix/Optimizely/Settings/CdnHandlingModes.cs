/*
 * Holds the two accepted CDN handling mode names and maps settings text onto them.
 */
namespace Lornerix.Optimizely.Settings
{
    /// <summary>
    /// How Lornerix's CDN handles pictures referenced from the Rich Text editor.
    /// </summary>
    public static class CdnHandlingModes
    {
        public const string Reference = "Reference";
        public const string CopyToOptimizely = "CopyToOptimizely";

        /// <summary>
        /// Maps a raw settings value to one of the known modes, ignoring case,
        /// and returns null for anything that is unknown or empty.
        /// </summary>
        public static string Normalize(string value)
        {
            // Matching ignores case and returns the constant's spelling, so "reference" gives
            // "Reference", while "copy" or null gives null.
            if (string.Equals(value, Reference, System.StringComparison.OrdinalIgnoreCase))
            {
                return Reference;
            }

            if (string.Equals(value, CopyToOptimizely, System.StringComparison.OrdinalIgnoreCase))
            {
                return CopyToOptimizely;
            }

            return null;
        }
    }
}
