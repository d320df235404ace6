/*
 * Checks CdnUrlHelper.WithMaxWidth against the inline cases.
 */
using Lornerix.Optimizely.Utility;
using Xunit;

namespace Lornerix.Optimizely.Tests;

public class CdnUrlHelperTests
{
    /// <summary>
    /// Cases: w 2000 capped to 800 scales h 1000 to 400 and keeps q and the fragment; a smaller w
    /// stays; h without w is dropped and w appended; a bare path gains w; a non-numeric w with
    /// width 0 is left as is.
    /// </summary>
    [Theory]
    [InlineData("https://cdn.example/a.jpg?w=2000&h=1000&q=80#x", 800, "https://cdn.example/a.jpg?w=800&h=400&q=80#x")]
    [InlineData("https://cdn.example/a.jpg?w=600", 800, "https://cdn.example/a.jpg?w=600")]
    [InlineData("https://cdn.example/a.jpg?h=50&flag", 800, "https://cdn.example/a.jpg?flag&w=800")]
    [InlineData("img.jpg", 800, "img.jpg?w=800")]
    [InlineData("img.jpg?w=abc", 0, "img.jpg?w=abc")]
    public void WithMaxWidthCapsWidthAndScalesHeight(string url, int width, string expected)
    {
        Assert.Equal(expected, CdnUrlHelper.WithMaxWidth(url, width));
    }
}
