/*
 * Rewrites a URL so that its w query parameter is at most the given width, and scales h by the
 * same ratio. Split separates path, query and fragment. The query then becomes an ordered
 * key/value list that is read and updated in place, and the pieces are joined again in their old
 * order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Lornerix.Optimizely.Utility
{
    public static class CdnUrlHelper
    {
        public static string WithMaxWidth(string url, int width)
        {
            // Null or empty input, or a width of zero or less, returns the URL unchanged.
            if (string.IsNullOrEmpty(url) || width <= 0)
            {
                return url;
            }

            var (path, query, fragment) = Split(url);
            var parameters = ParseQuery(query);

            var hasW = TryGetInt(parameters, "w", out var currentW);
            var hasH = TryGetInt(parameters, "h", out var currentH);

            // A URL that is already narrow enough comes back as it is, for example w=600 with a
            // width of 800. A w of zero or less also ends here.
            if (hasW && currentW <= width)
            {
                return url;
            }

            if (hasW && hasH && currentW > 0)
            {
                // Example: w=2000&h=1000 with a width of 800 gives h = round(1000*800/2000) = 400.
                // The ratio is below 1, so the new h never exceeds the old one, and Math.Max keeps
                // it at 1 or more.
                Set(parameters, "h", Math.Max(1, (int)Math.Round(currentH * (double)width / currentW)).ToString(CultureInfo.InvariantCulture));
            }
            else if (!hasW && hasH)
            {
                // When h is present but w cannot be read, there is no ratio to scale h by, so
                // every h is removed. A non-integer w such as w=abc counts as missing and is
                // overwritten below.
                parameters.RemoveAll(p => p.Key == "h");
            }

            Set(parameters, "w", width.ToString(CultureInfo.InvariantCulture));

            // Keys without "=" are written back bare, and nothing is encoded or decoded. A URL
            // without a query gains one, so img.jpg with a width of 800 becomes img.jpg?w=800.
            var newQuery = string.Join("&", parameters.Select(p => p.Value == null ? p.Key : p.Key + "=" + p.Value));
            return path + "?" + newQuery + fragment;
        }

        private static (string Path, string Query, string Fragment) Split(string url)
        {
            var fragment = "";
            var hashIndex = url.IndexOf('#');
            if (hashIndex >= 0)
            {
                fragment = url.Substring(hashIndex);
                url = url.Substring(0, hashIndex);
            }

            var queryIndex = url.IndexOf('?');
            return queryIndex < 0
                ? (url, "", fragment)
                : (url.Substring(0, queryIndex), url.Substring(queryIndex + 1), fragment);
        }

        private static List<KeyValuePair<string, string>> ParseQuery(string query)
        {
            return query.Split('&', StringSplitOptions.RemoveEmptyEntries)
                .Select(part =>
                {
                    var i = part.IndexOf('=');
                    return i < 0
                        ? new KeyValuePair<string, string>(part, null)
                        : new KeyValuePair<string, string>(part.Substring(0, i), part.Substring(i + 1));
                })
                .ToList();
        }

        private static bool TryGetInt(List<KeyValuePair<string, string>> parameters, string key, out int value)
        {
            value = 0;
            var match = parameters.FirstOrDefault(x => x.Key == key);
            // A default pair has a null Key, which signals that nothing was found. Only the first
            // match counts, and keys are compared case-sensitively.
            return match.Key != null && int.TryParse(match.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
        }

        /// <summary>
        /// Replaces the first pair with this key while keeping its position, or appends a new pair.
        /// </summary>
        private static void Set(List<KeyValuePair<string, string>> parameters, string key, string value)
        {
            var index = parameters.FindIndex(x => x.Key == key);
            if (index >= 0)
            {
                parameters[index] = new KeyValuePair<string, string>(key, value);
                return;
            }

            parameters.Add(new KeyValuePair<string, string>(key, value));
        }
    }
}
