/*
 * Describes one file an editor picked from the external media library, in the form
 * System.Text.Json reads and writes with camelCase property names. Most properties are nullable
 * and are left out of the output while null, so a serialized selection carries only the fields
 * that were set. Custom field values and the theme stay as raw JSON elements. CdnResourceId
 * derives a single resource identifier from the CDN block, or from the top-level field when the
 * CDN block has none.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using Lornerix.Optimizely.Models;

namespace Lornerix.Optimizely.Services;
public class LornerixSelectedFile
{

    /// <summary>
    /// This property is non-nullable and is not marked to be skipped, so it is always written, and
    /// a payload without "id" leaves it at 0.
    /// </summary>
    [JsonPropertyName("id")]
    public int Id { get; set; }

    [JsonPropertyName("mediaId")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string MediaId { get; set; }

    /// <summary>
    /// Because this is nullable, a missing folder stays null and is dropped from the output instead
    /// of being written as 0.
    /// </summary>
    [JsonPropertyName("folderId")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public int? FolderId { get; set; }

    [JsonPropertyName("url")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string Url { get; set; }

    [JsonPropertyName("name")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string Name { get; set; }

    [JsonPropertyName("filename")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string Filename { get; set; }

    [JsonPropertyName("basetype")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string Basetype { get; set; }

    [JsonPropertyName("filetype")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string Filetype { get; set; }

    /// <summary>
    /// The width is accepted either as a JSON number or as a numeric string such as "800".
    /// CanvasWidth and CanvasHeight lack this handling, so a quoted number in those fields makes
    /// deserialization fail.
    /// </summary>
    [JsonPropertyName("width")]
    [JsonNumberHandling(JsonNumberHandling.AllowReadingFromString)]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public int? Width { get; set; }

    /// <summary>
    /// Height uses the same string-or-number reading as Width.
    /// </summary>
    [JsonPropertyName("height")]
    [JsonNumberHandling(JsonNumberHandling.AllowReadingFromString)]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public int? Height { get; set; }

    [JsonPropertyName("additionalInfo")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string AdditionalInfo { get; set; }

    /// <summary>
    /// Null and an empty list give different output: null drops the "customFields" key, while an
    /// empty list writes [].
    /// </summary>
    [JsonPropertyName("customFields")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public List<LornerixCustomField> CustomFields { get; set; }

    [JsonPropertyName("description")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string Description { get; set; }

    [JsonPropertyName("photographer")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string Photographer { get; set; }

    [JsonPropertyName("instructions")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string Instructions { get; set; }

    [JsonPropertyName("keywords")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public List<string> Keywords { get; set; }

    [JsonPropertyName("altText")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string AltText { get; set; }

    [JsonPropertyName("canvasWidth")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public int? CanvasWidth { get; set; }

    [JsonPropertyName("canvasHeight")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public int? CanvasHeight { get; set; }

    [JsonPropertyName("cropCoordinates")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public CropCoordinates CropCoordinates { get; set; }

    /// <summary>
    /// The crop sizes are doubles, so fractional values such as 412.5 round-trip, unlike the
    /// integer canvas size.
    /// </summary>
    [JsonPropertyName("cropWidth")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public double? CropWidth { get; set; }

    [JsonPropertyName("cropHeight")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public double? CropHeight { get; set; }

    [JsonPropertyName("isCropped")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public bool? IsCropped { get; set; }

    [JsonPropertyName("cropFormat")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string CropFormat { get; set; }

    [JsonPropertyName("navigationLink")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string NavigationLink { get; set; }

    [JsonPropertyName("navigationLinkTarget")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string NavigationLinkTarget { get; set; }

    [JsonPropertyName("poster")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string Poster { get; set; }

    [JsonPropertyName("embedMethod")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string EmbedMethod { get; set; }

    [JsonPropertyName("embedCode")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string EmbedCode { get; set; }

    [JsonPropertyName("autoPlay")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public bool? AutoPlay { get; set; }

    [JsonPropertyName("startTime")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public int? StartTime { get; set; }

    /// <summary>
    /// The theme is held as an unparsed JsonElement, so any JSON shape (object, array or string)
    /// passes through without a matching C# type.
    /// </summary>
    [JsonPropertyName("theme")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public JsonElement? Theme { get; set; }

    [JsonPropertyName("isLornerixAsset")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public bool? IsLornerixAsset { get; set; }

    [JsonPropertyName("type")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public LornerixFileType Type { get; set; }
    
    /// <summary>
    /// The file size is 64-bit, so values above the int limit of 2,147,483,647 bytes (about 2 GB)
    /// still fit.
    /// </summary>
    [JsonPropertyName("filesize")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public long? Filesize { get; set; }
    
    [JsonPropertyName("thumbPreview")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string ThumbPreview { get; set; }
    
    [JsonPropertyName("smallPreview")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string SmallPreview { get; set; }
    
    [JsonPropertyName("mediumPreview")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string MediumPreview { get; set; }

    [JsonPropertyName("cdn")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public LornerixCdnInfo Cdn { get; set; }

    /// <summary>
    /// CdnResourceId falls back to this value only when Cdn is null or its ResourceId is null,
    /// empty or whitespace. For example, Cdn.ResourceId "  " with ResourceId "r1" yields "r1", and
    /// when both are missing the result is null.
    /// </summary>
    [JsonPropertyName("resourceId")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string ResourceId { get; set; }

    /// <summary>
    /// Normalized CDN resource identifier.
    /// </summary>
    [JsonIgnore]
    public string CdnResourceId =>
        string.IsNullOrWhiteSpace(Cdn?.ResourceId)
            ? ResourceId
            : Cdn.ResourceId;
}

/// <summary>
/// Each entry is one item of CustomFields; its value can be any JSON type, so it is kept raw rather
/// than converted to a string.
/// </summary>
public class LornerixCustomField
{
    [JsonPropertyName("field")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string Field { get; set; }

    [JsonPropertyName("fieldId")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public int? FieldId { get; set; }

    [JsonPropertyName("fieldType")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string FieldType { get; set; }

    [JsonPropertyName("title")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string Title { get; set; }

    /// <summary>
    /// The Newtonsoft converter attribute lets Newtonsoft.Json handle this System.Text.Json
    /// element, for which it has no built-in support. System.Text.Json ignores that attribute and
    /// reads the element directly.
    /// </summary>
    [JsonPropertyName("value")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [Newtonsoft.Json.JsonConverter(typeof(NewtonsoftJsonElementConverter))]
    public JsonElement? Value { get; set; }
}
