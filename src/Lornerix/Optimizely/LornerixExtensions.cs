/*
 * Small helpers shared by the add-on's services.
 */
namespace Lornerix.Optimizely
{
    public static class LornerixExtensions
    {
        /// <summary>
        /// Turns "~/a/b", "a\b" or "/a/b" into the app-relative URL path "/a/b".
        /// </summary>
        public static string NormalizeVirtualPath(string path)
        {
            var normalized = path.Trim().Replace('\\', '/').TrimStart('~');
            return "/" + normalized.TrimStart('/');
        }
    }
}
