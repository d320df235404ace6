/*
 * Defines the JSON payloads that the client-side pickers store for a chosen video or SVG. Each
 * type's EditorHint names the UI hint that an editor descriptor registers, so a property of that
 * type opens the matching custom selector. The video payload adds optional playback and embed
 * settings, and the SVG payload adds its size and file URL.
 */
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAnnotations;
using EPiServer.Framework.Blobs;
using EPiServer.Framework.DataAnnotations;
using EPiServer.ServiceLocation;
using System.Linq;
using System.Text.Json.Serialization;

namespace Lornerix.Optimizely.Models
{
    [EditorHint("MFVideoSelector")]
    public class LornerixVideoMediaData : LornerixObjectBase
    {
        // optional properties from media selector
        [JsonPropertyName("selectedFolder")]
        public int? SelectedFolder { get; set; }
        [JsonPropertyName("selectedId")]
        public int? SelectedId { get; set; }

        // optional properties from customizer
        [JsonPropertyName("startAt")]
        public object? StartAt { get; set; }

        [JsonPropertyName("autoPlay")]
        public bool? AutoPlay { get; set; }
        /// <summary>
        /// Defaults to an empty string rather than null, so a payload without this field still
        /// reads as a usable string.
        /// </summary>
        [JsonPropertyName("embedType")]
        public string EmbedType { get; set; } = string.Empty;

        [JsonPropertyName("embedCode")]
        public string EmbedCode { get; set; } = string.Empty;
    }

    [EditorHint("MFSVGSelector")]
    public class LornerixSvgMediaData : LornerixObjectBase
    {

        [JsonPropertyName("width")]
        public int? Width { get; set; }

        [JsonPropertyName("height")]
        public int? Height { get; set; }

        /// <summary>
        /// Empty by default when the selector sends no URL.
        /// </summary>
        [JsonPropertyName("fileUrl")]
        public string FileUrl { get; set; } = string.Empty;

        // optional properties from media selector
        [JsonPropertyName("selectedId")]
        public int? SelectedId { get; set; }
        [JsonPropertyName("selectedFolder")]
        public int? SelectedFolder { get; set; }
    }

}
