/*
 * Rewrites uploaded SVG bytes so the image scales to its container. The root svg element gets a
 * viewBox, loses its width and height attributes, and receives an inline style capping it at the
 * container size. When both width and height are present, the viewBox becomes "0 0 width height"
 * built from their leading numbers. When either is missing and there is no viewBox, one is
 * computed from the picture bounds rendered by Svg.Skia, and an existing viewBox is kept. Content
 * whose root element is not named svg comes back unchanged.
 */
using Svg;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.Drawing;
using System.Xml.Linq;

namespace Lornerix.Optimizely.Utility;

public class SvgTool
{
    /// <summary>
    /// Matches an optional minus sign, digits with an optional decimal point and an optional
    /// exponent, for example "12.5" inside "12.5px".
    /// </summary>
    private static readonly Regex SvgNumberRegex = new Regex(@"-?\d*\.?\d+(?:[eE][-+]?\d+)?", RegexOptions.Compiled);

    /// <summary>
    /// Loads the SVG with Svg.Skia and returns the picture's cull rectangle; a null picture means
    /// the content could not be loaded, which raises SvgException.
    /// </summary>
    private static RectangleF calculateBounds(string fileContent)
    {
        RectangleF bounds = RectangleF.Empty;

        using (var svg = new Svg.Skia.SKSvg())
        {
            svg.FromSvg(fileContent);

            if (svg.Picture == null)
                throw new SvgException("Svg content error.");

            var cullRect = svg.Picture.CullRect;
            bounds = RectangleF.FromLTRB(cullRect.Left, cullRect.Top, cullRect.Right, cullRect.Bottom);
        }

        return bounds;
    }

    public static byte[] SanitizeContent(byte[] fileContent)
    {
        string svgText = System.Text.Encoding.UTF8.GetString(fileContent);
        // Malformed XML makes Parse throw here, so invalid input is not returned as it came in.
        XDocument doc = XDocument.Parse(svgText);
        XElement root = doc.Root;
        // LocalName ignores the namespace, so an svg root in the SVG namespace still matches.
        if (root != null && root.Name.LocalName == "svg")
        {
            if (root.Attribute("width") == null || root.Attribute("height") == null)
            {
                if (root.Attribute("viewBox") == null)
                {
                    var boundRectangle = calculateBounds(svgText);
                    
                    // These take the rectangle's X and Y, rounded down so no content is cut off,
                    // which become the viewBox min-x and min-y; the size reaches from there to the
                    // rectangle's far edges.
                    var minX = -roundedInt(-boundRectangle.X, 1);
                    var minY = -roundedInt(-boundRectangle.Y, 1);
                    
                    root.SetAttributeValue( 
                        "viewBox",
                        $"{minX} {minY} {roundedInt(boundRectangle.Right - minX, 1)} {roundedInt(boundRectangle.Bottom - minY, 1)}"
                    );
                    
                    
                }
            }
            else
            {
                double width = parseSvgLength(root.Attribute("width").Value);
                double height = parseSvgLength(root.Attribute("height").Value);
                // For width="120.4px" and height="80", this writes viewBox "0 0 130 80".
                root.SetAttributeValue("viewBox", $"0 0 {roundedInt(width, 1)} {roundedInt(height, 1)}");
            }

            root.Attribute("width")?.Remove();
            root.Attribute("height")?.Remove();
            // SetAttributeValue replaces any style the root already had.
            root.SetAttributeValue("style", "max-width: 100%; max-height: 100%; display: block;");

            svgText = doc.ToString(SaveOptions.DisableFormatting);
            fileContent = System.Text.Encoding.UTF8.GetBytes(svgText);
        }

        return fileContent;
    }
    
    /// <summary>
    /// Rounds up to the next multiple of 10^factor; with factor 1, 41 becomes 50, 40 stays 40 and
    /// -15 becomes -10.
    /// </summary>
    private static int roundedInt(double val, int factor = 1)
    {
        double roundFactor = Math.Pow(10, factor);
        return (int)(Math.Ceiling(val / roundFactor) * roundFactor);
    }

    private static double parseSvgLength(string value)
    {
        // Match the leading number so units and wrappers don't break parsing
        Match match = SvgNumberRegex.Match(value);
        if (!match.Success)
            throw new FormatException("Could not parse SVG length: '" + value + "'");

        // The invariant culture makes "." the decimal separator whatever the server locale.
        return Convert.ToDouble(match.Value, CultureInfo.InvariantCulture);
    }
}
