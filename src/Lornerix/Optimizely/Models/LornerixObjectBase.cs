/*
 * JSON shape shared by the library property values. FileId is what the soft-link helper turns into
 * a content reference, and only when it is positive.
 */
using System.Text.Json.Serialization;

namespace Lornerix.Optimizely.Models;

public class LornerixObjectBase
{
	/// <summary>
	/// Virtual so that derived value types can override it. It defaults to empty when the JSON
	/// omits it.
	/// </summary>
	[JsonPropertyName("type")]
	public virtual string Type { get; set; } = string.Empty;

	[JsonPropertyName("mediaId")]
	public string? MediaId { get; set; }

	[JsonPropertyName("altText")]
	public string? AltText { get; set; }

	[JsonPropertyName("description")]
	public string? Description { get; set; }

	[JsonPropertyName("fileId")]
	public int? FileId { get; set; }

	[JsonPropertyName("photographer")]
	public string? Photographer { get; set; }

	[JsonPropertyName("croppingInfo")]
	public ImageCroppingInfo? CroppingInfo { get; set; }

	[JsonPropertyName("cropFormat")]
	public string? CropFormat { get; set; }
}
