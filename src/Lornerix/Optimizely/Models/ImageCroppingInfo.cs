/*
 * A crop rectangle and the format id it belongs to, read from camelCase JSON through
 * System.Text.Json.
 */
using System.Text.Json.Serialization;

namespace Lornerix.Optimizely.Models;

public class ImageCroppingInfo
{
	/// <summary>
	/// Stays empty when the JSON omits it.
	/// </summary>
	[JsonPropertyName("formatId")]
	public string FormatId { get; set; } = string.Empty;

	[JsonPropertyName("top")]
	public double Top { get; set; }

	[JsonPropertyName("left")]
	public double Left { get; set; }

	[JsonPropertyName("width")]
	public double Width { get; set; }

	[JsonPropertyName("height")]
	public double Height { get; set; }
}
