/*
 * Flat list entry that repeats the base and LornerixObject fields without deriving from
 * LornerixObjectBase. It therefore has no croppingInfo or cropFormat and cannot be passed to the
 * soft-link helper, which takes LornerixObjectBase.
 */
using System.Text.Json.Serialization;

namespace Lornerix.Optimizely.Models;

public class LornerixObjectListItem
{
	[JsonPropertyName("type")]
	public string Type { get; set; } = string.Empty;

	[JsonPropertyName("mediaId")]
	public string? MediaId { get; set; }

	[JsonPropertyName("altText")]
	public string? AltText { get; set; }

	[JsonPropertyName("description")]
	public string? Description { get; set; }

	/// <summary>
	/// Null when the JSON omits it, as on the base type.
	/// </summary>
	[JsonPropertyName("fileId")]
	public int? FileId { get; set; }

	[JsonPropertyName("photographer")]
	public string? Photographer { get; set; }

	[JsonPropertyName("selectedFolder")]
	public int? SelectedFolder { get; set; }

	[JsonPropertyName("selectedId")]
	public int? SelectedId { get; set; }

	/// <summary>
	/// As on LornerixObject, a number or a string arrives as a JsonElement.
	/// </summary>
	[JsonPropertyName("startAt")]
	public object? StartAt { get; set; }

	[JsonPropertyName("autoPlay")]
	public bool? AutoPlay { get; set; }

	[JsonPropertyName("fileUrl")]
	public string? FileUrl { get; set; }

	[JsonPropertyName("width")]
	public int? Width { get; set; }

	[JsonPropertyName("height")]
	public int? Height { get; set; }

	[JsonPropertyName("embedType")]
	public string EmbedType { get; set; } = string.Empty;

	[JsonPropertyName("embedCode")]
	public string EmbedCode { get; set; } = string.Empty;
}
