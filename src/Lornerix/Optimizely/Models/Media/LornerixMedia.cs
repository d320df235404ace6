/*
 * Declares two CMS media content types for files taken from the asset library. The CMS matches
 * uploaded raster image extensions to one type and svg files to the other. Both types add the same
 * editable fields: alt text, description and photographer, shown in that order. The SVG type also
 * serves its own file as its thumbnail and can return its markup as text.
 * A third, generic type with the same fields takes every other file.
 */
using EPiServer.Core;
using EPiServer.DataAnnotations;
using EPiServer.Framework.Blobs;
using EPiServer.Framework.DataAnnotations;
using EPiServer.ServiceLocation;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Text.Json.Serialization;

namespace Lornerix.Optimizely.Models.Media
{
    /// <summary>
    /// The CMS identifies this content type by its GUID, so the GUID must stay the same once
    /// content of this type exists.
    /// </summary>
    [ContentType(DisplayName = "LornerixImageMedia",
        GUID = "50c83e82-468f-4363-bac0-c7e114b3ac29",
        Description = "Used for Lornerix image types",
        Order = 100)]
    [MediaDescriptor(ExtensionString = "jpg,jpeg,jpe,ico,gif,bmp,png,webp")]
    public class LornerixImageMedia : ImageData
    {
        [Display(
            Name = "Alt text",
            Order = 10)]
        public virtual string AltText { get; set; } = string.Empty;

        [Display(
            Name = "Description",
            Order = 20)]
        public virtual string Description { get; set; } = string.Empty;

        [Display(
            Name = "Photographer",
            Order = 30)]
        public virtual string Photographer { get; set; } = string.Empty;
    }

    [ContentType(DisplayName = "LornerixSvgMedia",
        GUID = "2646feff-bbf6-4355-acec-d48fc1e71c9c",
        Description = "Used for Lornerix SVG image types",
        Order = 100)]
    [MediaDescriptor(ExtensionString = "svg")]
    public class LornerixSvgMedia : ImageData
    {
        /// <summary>
        /// Returns the stored SVG blob itself as the thumbnail. JsonIgnore keeps this blob out of
        /// JSON output.
        /// </summary>
        [JsonIgnore]
        public override Blob Thumbnail => BinaryData;

        /// <summary>
        /// Opens and decodes the whole blob on every call. StreamReader's default UTF-8 decoding
        /// applies, with byte-order-mark detection.
        /// </summary>
        public virtual string GetVectorXml()
        {
            using var stream = BinaryData.OpenRead();
            using var sr = new StreamReader(stream);
            return sr.ReadToEnd();
        }

        [Display(
            Name = "Alt text",
            Order = 10)]
        public virtual string AltText { get; set; } = string.Empty;

        [Display(
            Name = "Description",
            Order = 20)]
        public virtual string Description { get; set; } = string.Empty;

        [Display(
            Name = "Photographer",
            Order = 30)]
        public virtual string Photographer { get; set; } = string.Empty;
    }

    /// <summary>
    /// The generic type for any other file from the library. It has no MediaDescriptor, so it
    /// takes the extensions that no other media type lists.
    /// </summary>
    [ContentType(DisplayName = "LornerixMedia",
        GUID = "8e0f6a52-3c1d-4b7e-9a45-1f2d6c7b8e90",
        Description = "Used for other Lornerix file types",
        Order = 100)]
    public class LornerixMedia : MediaData
    {
        [Display(
            Name = "Alt text",
            Order = 10)]
        public virtual string AltText { get; set; } = string.Empty;

        [Display(
            Name = "Description",
            Order = 20)]
        public virtual string Description { get; set; } = string.Empty;

        [Display(
            Name = "Photographer",
            Order = 30)]
        public virtual string Photographer { get; set; } = string.Empty;
    }
}
