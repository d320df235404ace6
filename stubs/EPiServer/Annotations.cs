/*
 * Stand-in for the CMS host: the attributes that mark content types, property types, editor
 * hints and media extensions. They only carry their values; the stand-in repository and media
 * resolver read them.
 */
namespace EPiServer.DataAnnotations
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ContentTypeAttribute : Attribute
    {
        public string? DisplayName { get; set; }

        public string? GUID { get; set; }

        public string? Description { get; set; }

        public int Order { get; set; }

        public string? GroupName { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class PropertyDefinitionTypeAttribute : Attribute
    {
        public string? DisplayName { get; set; }

        public string? GUID { get; set; }

        public string? Description { get; set; }
    }

    /// <summary>
    /// Names the property data class that stores a content type's property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class BackingTypeAttribute : Attribute
    {
        public BackingTypeAttribute(Type backingType)
        {
            BackingType = backingType;
        }

        public Type BackingType { get; }
    }
}

namespace EPiServer.Framework.DataAnnotations
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
    public class EditorHintAttribute : Attribute
    {
        public EditorHintAttribute(string uiHint)
        {
            UIHint = uiHint;
        }

        public string UIHint { get; }
    }

    /// <summary>
    /// Lists the comma separated file extensions a media type takes.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class MediaDescriptorAttribute : Attribute
    {
        public string ExtensionString { get; set; } = "";

        public string[] Extensions => ExtensionString.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
    }
}
