/*
 * JSON shapes for crop rectangles, CDN data and file types, plus the two source values.
 * System.Text.Json attributes give camel-case names and drop null properties when writing. The CDN
 * params dictionary is also handled by Newtonsoft.Json, whose item converter turns each value into
 * a System.Text.Json JsonElement on read. It writes JsonElement values back as their raw text, so
 * both serializers see the same value type.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using Newtonsoft.Json.Linq;

namespace Lornerix.Optimizely.Models
{
    /// <summary>
    /// Two corner points as doubles; nothing here orders them or checks them against the canvas.
    /// </summary>
    public class CropCoordinates
    {
        [JsonPropertyName("x1")]
        public double X1 { get; set; }

        [JsonPropertyName("y1")]
        public double Y1 { get; set; }

        [JsonPropertyName("x2")]
        public double X2 { get; set; }

        [JsonPropertyName("y2")]
        public double Y2 { get; set; }
    }

    public class LornerixCdnInfo
    {
        [JsonPropertyName("resourceId")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string? ResourceId { get; set; }

        [JsonPropertyName("url")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string? Url { get; set; }

        [JsonPropertyName("versionedUrl")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string? VersionedUrl { get; set; }

        [JsonPropertyName("status")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string? Status { get; set; }

        [JsonPropertyName("params")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [Newtonsoft.Json.JsonProperty(ItemConverterType = typeof(NewtonsoftJsonElementConverter))]
        public Dictionary<string, object?>? Params { get; set; }
    }

    public static class LornerixSources
    {
        public const string Upload = "upload";

        public const string Cdn = "cdn";

        /// <summary>
        /// Case-insensitive and null-tolerant: "CDN" gives true, null gives false.
        /// </summary>
        public static bool IsCdn(string? source) =>
            string.Equals(source, Cdn, System.StringComparison.OrdinalIgnoreCase);
    }

    public class LornerixFileType
    {
        [JsonPropertyName("id")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public int? Id { get; set; }

        [JsonPropertyName("type")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string? Type { get; set; }

        [JsonPropertyName("description")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string? Description { get; set; }

        [JsonPropertyName("extension")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string? Extension { get; set; }
    }

    internal class NewtonsoftJsonElementConverter : Newtonsoft.Json.JsonConverter
    {
        /// <summary>
        /// Object is accepted because the dictionary's item type is object, which is what
        /// ItemConverterType applies to.
        /// </summary>
        public override bool CanConvert(Type objectType) =>
            objectType == typeof(JsonElement) || objectType == typeof(JsonElement?) || objectType == typeof(object);

        public override object? ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, object? existingValue, Newtonsoft.Json.JsonSerializer serializer)
        {
            // A JSON null becomes a null value, not a JsonElement of kind Null.
            if (reader.TokenType == Newtonsoft.Json.JsonToken.Null)
            {
                return null;
            }

            // Any token, whether object, array or scalar, is re-serialized compactly and reparsed,
            // so {"w": 300} becomes {"w":300}.
            var rawJson = JToken.Load(reader).ToString(Newtonsoft.Json.Formatting.None);
            using (var document = JsonDocument.Parse(rawJson))
            {
                // Clone detaches the element from the document, which is disposed when the using
                // block ends.
                return document.RootElement.Clone();
            }
        }

        public override void WriteJson(Newtonsoft.Json.JsonWriter writer, object? value, Newtonsoft.Json.JsonSerializer serializer)
        {
            if (value is JsonElement element)
            {
                writer.WriteRawValue(element.GetRawText());
                return;
            }

            // Values added from code, such as plain strings or numbers, go through normal
            // serialization.
            serializer.Serialize(writer, value);
        }
    }
}
