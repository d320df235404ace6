/*
 * Reads six members of a dynamic object by name at run time and, for each one that is not null,
 * appends an attribute pair with its value converted to text and HTML-encoded.
 */
using System;
using System.Net;
using EPiServer.Core;
using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace Lornerix.Optimizely.Utility
{
    public static class HtmlHelperExtensions
    {
        public static string AppendLornerixAttributes(dynamic data)
        {
            // Stays empty when all six members are null, so callers get "" rather than null.
            var output = "";

            if (data.Class != null)
            {
                // Each pair starts with a space, so a Width of 300 and a Title of "A&B" give `
                // width="300" title="A&amp;B"`.
                output += $" class=\"{EncodeAttributeValue(data.Class)}\"";
            }

            if (data.Width != null)
            {
                output += $" width=\"{EncodeAttributeValue(data.Width)}\"";
            }

            if (data.Height != null)
            {
                output += $" height=\"{EncodeAttributeValue(data.Height)}\"";
            }

            if (data.AltText != null)
            {
                output += $" alt=\"{EncodeAttributeValue(data.AltText)}\"";
            }

            if (data.Title != null)
            {
                output += $" title=\"{EncodeAttributeValue(data.Title)}\"";
            }

            if (data.Css != null)
            {
                output += $" style=\"{EncodeAttributeValue(data.Css)}\"";
            }

            return output;
        }

        private static string EncodeAttributeValue(object value)
        {
            // HtmlEncode escapes quotes, angle brackets and ampersands, so a value cannot close
            // its attribute early.
            return WebUtility.HtmlEncode(Convert.ToString(value));
        }
    }
}
