/*
 * Image-selection property value edited through the MFImageSelector editor hint. It adds folder,
 * selected id, file URL and dimensions to the shared base fields.
 */
using System.Text.Json.Serialization;
using EPiServer.Framework.DataAnnotations;

namespace Lornerix.Optimizely.Models;

[EditorHint("MFImageSelector")]
public class LornerixImageMediaData : LornerixObjectBase
{
	[JsonPropertyName("selectedFolder")]
	public int? SelectedFolder { get; set; }

	[JsonPropertyName("selectedId")]
	public int? SelectedId { get; set; }

	/// <summary>
	/// Non-nullable with an empty default here, unlike the nullable FileUrl on LornerixObject.
	/// </summary>
	[JsonPropertyName("fileUrl")]
	public string FileUrl { get; set; } = string.Empty;

	[JsonPropertyName("width")]
	public int? Width { get; set; }

	[JsonPropertyName("height")]
	public int? Height { get; set; }
}
