/*
 * Shape of the JSON body for one picked asset: the page id, the target string and the selected
 * file, bound by the camelCase names in the attributes.
 */
using System.Text.Json.Serialization;

namespace Lornerix.Optimizely.Services
{
    /// <summary>
    /// A single asset that the FileSelector has picked.
    /// </summary>
    public class LornerixAssetRequest
    {
        /// <summary>
        /// A missing pageId deserializes to 0.
        /// </summary>
        [JsonPropertyName("pageId")]
        public int PageId { get; set; }

        /// <summary>
        /// Where the picked asset should end up: Image, Vector, Object, Content or TinyMce.
        /// </summary>
        [JsonPropertyName("target")]
        public string Target { get; set; }

        [JsonPropertyName("file")]
        public LornerixSelectedFile File { get; set; }
    }
}
