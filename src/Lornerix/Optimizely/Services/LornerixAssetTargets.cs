/*
 * String constants for where a picked asset goes, plus a test that separates the three media
 * targets from all other values.
 */
namespace Lornerix.Optimizely.Services
{
    /// <summary>
    /// Where a picked Lornerix asset ends up.
    /// </summary>
    public static class LornerixAssetTargets
    {
        /// <summary>
        /// The values are lower-case, but NeedsMediaItem compares them without regard to case, so
        /// "IMAGE" gives false while "TinyMce", null or an unknown value gives true.
        /// </summary>
        public const string Image = "image";
        public const string Vector = "vector";
        public const string Object = "object";
        public const string Content = "content";
        public const string TinyMce = "tinymce";

        /// <summary>
        /// True when the target is none of Image, Vector or Object, compared without regard to case.
        /// </summary>
        internal static bool NeedsMediaItem(string target)
            => !string.Equals(target, Image, System.StringComparison.OrdinalIgnoreCase)
            && !string.Equals(target, Vector, System.StringComparison.OrdinalIgnoreCase)
            && !string.Equals(target, Object, System.StringComparison.OrdinalIgnoreCase);
    }
}
