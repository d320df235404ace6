/*
 * The host sample's one page type, with a property of each of the add-on's property types and a
 * rich-text body. Each property reads and writes the page's property of the same name.
 */
using EPiServer.Core;
using EPiServer.DataAnnotations;
using Lornerix.Optimizely;
using Lornerix.Optimizely.Models;

namespace OptimizelyTwelveTest.Features.Pages
{
    [ContentType(DisplayName = "Media page", GUID = "6f1c2d3e-4a5b-4c6d-8e7f-9a0b1c2d3e4f")]
    public class MediaPage : PageData
    {
        [BackingType(typeof(PropertyLornerix))]
        public virtual LornerixObject? Media
        {
            get => this[nameof(Media)] as LornerixObject;
            set => this[nameof(Media)] = value;
        }

        [BackingType(typeof(PropertyImageMedia))]
        public virtual LornerixImageMediaData? Image
        {
            get => this[nameof(Image)] as LornerixImageMediaData;
            set => this[nameof(Image)] = value;
        }

        [BackingType(typeof(PropertySvgMedia))]
        public virtual LornerixSvgMediaData? Vector
        {
            get => this[nameof(Vector)] as LornerixSvgMediaData;
            set => this[nameof(Vector)] = value;
        }

        [BackingType(typeof(PropertyVideoMedia))]
        public virtual LornerixVideoMediaData? Video
        {
            get => this[nameof(Video)] as LornerixVideoMediaData;
            set => this[nameof(Video)] = value;
        }

        [BackingType(typeof(PropertyXhtmlString))]
        public virtual XhtmlString? MainBody
        {
            get => this[nameof(MainBody)] as XhtmlString;
            set => this[nameof(MainBody)] = value;
        }
    }
}
