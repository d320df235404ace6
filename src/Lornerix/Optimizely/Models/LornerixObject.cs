/*
 * General library-media property value bound to the Lornerix editor hint. It adds selection,
 * playback, URL, size and embed fields to the shared base fields.
 */
using System.Text.Json.Serialization;
using EPiServer.Framework.DataAnnotations;

namespace Lornerix.Optimizely.Models;

[EditorHint("Lornerix")]
public class LornerixObject : LornerixObjectBase
{
	[JsonPropertyName("selectedFolder")]
	public int? SelectedFolder { get; set; }

	[JsonPropertyName("selectedId")]
	public int? SelectedId { get; set; }

	/// <summary>
	/// Typed as object, so System.Text.Json stores a number or a string here as a JsonElement.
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
