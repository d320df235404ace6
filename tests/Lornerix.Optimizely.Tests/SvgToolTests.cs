/*
 * Tests SvgTool.SanitizeContent on raw SVG bytes: how width, height and viewBox on the root become
 * one viewBox plus a fixed style, and what happens to non-SVG and malformed input.
 */
using System.Text;
using System.Xml.Linq;
using Lornerix.Optimizely.Utility;
using Xunit;

namespace Lornerix.Optimizely.Tests;

public class SvgToolTests
{
    /// <summary>
    /// Round-trips through UTF-8 so the assertions work on the parsed root element.
    /// </summary>
    private static XElement Sanitize(string svg) =>
        XElement.Parse(Encoding.UTF8.GetString(SvgTool.SanitizeContent(Encoding.UTF8.GetBytes(svg))));

    [Fact]
    public void WidthAndHeightBecomeARoundedViewBox()
    {
        var root = Sanitize("<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"120.4px\" height=\"80\"><rect width=\"5\" height=\"5\"/></svg>");

        // Width 120.4px becomes 130 while 80 stays 80, so sizes are rounded up to a multiple of
        // ten.
        Assert.Equal("0 0 130 80", (string?)root.Attribute("viewBox"));
        Assert.Null(root.Attribute("width"));
        Assert.Null(root.Attribute("height"));
        Assert.Equal("max-width: 100%; max-height: 100%; display: block;", (string?)root.Attribute("style"));
    }

    [Fact]
    public void MissingSizeKeepsAnExistingViewBox()
    {
        // With only width present, the existing viewBox is kept and width is still removed.
        var root = Sanitize("<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"10\" viewBox=\"1 2 3 4\"/>");

        Assert.Equal("1 2 3 4", (string?)root.Attribute("viewBox"));
        Assert.Null(root.Attribute("width"));
    }

    [Fact]
    public void MissingSizeAndViewBoxTakeTheRenderedBounds()
    {
        var root = Sanitize("<svg xmlns=\"http://www.w3.org/2000/svg\"><rect x=\"0\" y=\"0\" width=\"41\" height=\"20\"/></svg>");

        // Bounds are widened outward to tens: 41 wide becomes 50, and a rect from -15 to 5 becomes
        // -20 to 10, giving origin -20 and size 30.
        Assert.Equal("0 0 50 20", (string?)root.Attribute("viewBox"));
        var offset = Sanitize("<svg xmlns=\"http://www.w3.org/2000/svg\"><rect x=\"-15\" y=\"-15\" width=\"20\" height=\"20\"/></svg>");
        Assert.Equal("-20 -20 30 30", (string?)offset.Attribute("viewBox"));
    }

    [Fact]
    public void OtherRootElementsAndBadInput()
    {
        var html = Encoding.UTF8.GetBytes("<html width=\"1\" height=\"2\"/>");
        // A non-SVG root comes back as the very same array; an unclosed tag throws from the XML
        // parser, and a non-numeric width throws FormatException.
        Assert.Same(html, SvgTool.SanitizeContent(html));
        Assert.Throws<System.Xml.XmlException>(() => SvgTool.SanitizeContent(Encoding.UTF8.GetBytes("<svg")));
        Assert.Throws<FormatException>(() => SvgTool.SanitizeContent(Encoding.UTF8.GetBytes("<svg width=\"wide\" height=\"1\"/>")));
    }
}
