/*
 * Stand-in for the CMS host: content references, content data with its property collection, and
 * the page, media and folder base types that the add-on derives from or loads, and their access
 * lists. In memory only.
 */
using System.Globalization;
using System.Security.Principal;
using EPiServer.Framework.Blobs;
using EPiServer.Security;

namespace EPiServer.Core
{
    public class ContentReference : IEquatable<ContentReference>
    {
        public static readonly ContentReference EmptyReference = new ContentReference(0);

        public ContentReference(int id, int workId = 0)
        {
            ID = id;
            WorkID = workId;
        }

        public int ID { get; }

        public int WorkID { get; }

        public static bool IsNullOrEmpty(ContentReference? reference) => reference == null || reference.ID <= 0;

        public ContentReference ToReferenceWithoutVersion() => new ContentReference(ID);

        /// <summary>
        /// Reads "12" or "12_5" (id and version).
        /// </summary>
        public static bool TryParse(string? value, out ContentReference result)
        {
            result = EmptyReference;
            if (string.IsNullOrWhiteSpace(value))
            {
                return false;
            }

            var parts = value.Trim().Split('_');
            // A string with a third part, such as "12_5_ProviderName" or "12__ProviderName", makes
            // this stub return false, while the CMS's parser reads the last part as the provider
            // name; this stub keeps no provider name at all.
            if (parts.Length > 2 || !int.TryParse(parts[0], NumberStyles.None, CultureInfo.InvariantCulture, out var id))
            {
                return false;
            }

            var workId = 0;
            if (parts.Length == 2 && !int.TryParse(parts[1], NumberStyles.None, CultureInfo.InvariantCulture, out workId))
            {
                return false;
            }

            result = new ContentReference(id, workId);
            return true;
        }

        public static ContentReference Parse(string value) =>
            TryParse(value, out var result) ? result : throw new FormatException("Not a content reference: '" + value + "'");

        public override string ToString() => WorkID > 0 ? ID + "_" + WorkID : ID.ToString(CultureInfo.InvariantCulture);

        public bool Equals(ContentReference? other) => other != null && other.ID == ID && other.WorkID == WorkID;

        public override bool Equals(object? obj) => Equals(obj as ContentReference);

        public override int GetHashCode() => HashCode.Combine(ID, WorkID);
    }

    public interface IContentData
    {
        PropertyDataCollection Property { get; }
    }

    public interface IContent : IContentData
    {
        ContentReference ContentLink { get; set; }

        ContentReference ParentLink { get; set; }

        Guid ContentGuid { get; set; }

        int ContentTypeID { get; set; }

        string Name { get; set; }
    }

    public interface ILocale
    {
        CultureInfo Language { get; }
    }

    public abstract class PropertyData
    {
        public string Name { get; set; } = string.Empty;

        public abstract object? Value { get; set; }

        public abstract Type PropertyValueType { get; }

        public virtual object? SaveData() => Value;

        public virtual PropertyData Copy() => (PropertyData)MemberwiseClone();
    }

    public class PropertyLongString : PropertyData
    {
        private string? _longString;

        protected string? LongString => _longString;

        public override object? Value
        {
            get => _longString;
            set => _longString = value?.ToString();
        }

        public override Type PropertyValueType => typeof(string);
    }

    public class PropertyXhtmlString : PropertyData
    {
        private XhtmlString? _value;

        public override object? Value
        {
            get => _value;
            set => _value = value as XhtmlString ?? (value == null ? null : new XhtmlString(value.ToString()));
        }

        public override Type PropertyValueType => typeof(XhtmlString);
    }

    public class PropertyDataCollection : IEnumerable<PropertyData>
    {
        private readonly List<PropertyData> _properties = new();

        /// <summary>
        /// Null when no property has that name.
        /// </summary>
        public PropertyData? this[string name] =>
            _properties.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));

        public void Add(string name, PropertyData property)
        {
            property.Name = name;
            _properties.Add(property);
        }

        public PropertyDataCollection Copy()
        {
            var copy = new PropertyDataCollection();
            foreach (var property in _properties)
            {
                copy._properties.Add(property.Copy());
            }
            return copy;
        }

        public IEnumerator<PropertyData> GetEnumerator() => _properties.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public abstract class ContentData : IContentData
    {
        public PropertyDataCollection Property { get; private set; } = new();

        /// <summary>
        /// The value of the named property; null when there is no such property.
        /// </summary>
        public object? this[string name]
        {
            get => Property[name]?.Value;
            set => (Property[name] ?? throw new KeyNotFoundException(name)).Value = value;
        }

        /// <summary>
        /// Copies fields and properties, so editing the clone leaves the stored item as it was.
        /// </summary>
        public virtual object CreateWritableClone()
        {
            var clone = (ContentData)MemberwiseClone();
            clone.Property = Property.Copy();
            return clone;
        }
    }

    public abstract class ContentBase : ContentData, IContent, ISecurable
    {
        /// <summary>
        /// Who may do what with this item; every item starts with the same default list.
        /// </summary>
        public AccessControlList ACL { get; set; } = new()
        {
            ["Everyone"] = AccessLevel.Read,
            ["CmsEditors"] = AccessLevel.Read | AccessLevel.Edit | AccessLevel.Publish,
            ["WebEditors"] = AccessLevel.Read | AccessLevel.Edit | AccessLevel.Publish,
            ["CmsAdmins"] = AccessLevel.FullAccess,
            ["WebAdmins"] = AccessLevel.FullAccess,
            ["Administrators"] = AccessLevel.FullAccess
        };

        public ISecurityDescriptor GetSecurityDescriptor() => ACL;

        public ContentReference ContentLink { get; set; } = ContentReference.EmptyReference;

        public ContentReference ParentLink { get; set; } = ContentReference.EmptyReference;

        public Guid ContentGuid { get; set; }

        public int ContentTypeID { get; set; }

        public string Name { get; set; } = string.Empty;
    }

    public class PageData : ContentBase, ILocale
    {
        public CultureInfo Language { get; set; } = CultureInfo.GetCultureInfo("en");
    }

    public class ContentFolder : ContentBase
    {
    }

    /// <summary>
    /// The "for this page" folder that holds a content item's own assets.
    /// </summary>
    public class ContentAssetFolder : ContentFolder
    {
        public Guid ContentOwnerID { get; set; }
    }

    public class MediaData : ContentBase
    {
        public virtual Blob? BinaryData { get; set; }

        public Uri BinaryDataContainer => new Uri("blob://default/" + ContentGuid.ToString("N") + "/");

        public virtual Blob? Thumbnail { get; set; }
    }

    public class ImageData : MediaData
    {
    }

    public class XhtmlString
    {
        private readonly string _html;

        public XhtmlString(string? html)
        {
            _html = html ?? string.Empty;
        }

        public bool IsEmpty => string.IsNullOrWhiteSpace(_html);

        public string ToInternalString() => _html;

        public string ToHtmlString() => _html;

        public override string ToString() => _html;
    }

    /// <summary>
    /// Marks a class that reports the content a property value of T links to.
    /// </summary>
    public interface IPropertySoftLinkIndexer
    {
    }

    public interface IPropertySoftLinkIndexer<T> : IPropertySoftLinkIndexer
    {
        IEnumerable<EPiServer.DataAbstraction.SoftLink> ResolveReferences(T propertyValue, IContent owner);
    }
}

namespace EPiServer.DataAbstraction
{
    using System.Globalization;
    using EPiServer.Core;

    public enum ReferenceType
    {
        PageLinkReference = 0,
        ImageReference = 1,
        ExternalReference = 2
    }

    public class SoftLink
    {
        public ContentReference OwnerContentLink { get; set; } = ContentReference.EmptyReference;

        public CultureInfo? OwnerLanguage { get; set; }

        public ContentReference ReferencedContentLink { get; set; } = ContentReference.EmptyReference;

        public ReferenceType SoftLinkType { get; set; }
    }

    public class ContentType
    {
        public int ID { get; set; }

        public string Name { get; set; } = string.Empty;

        public Type ModelType { get; set; } = typeof(object);
    }

    public interface IContentTypeRepository
    {
        ContentType Load(Type modelType);

        ContentType? Load(int id);

        IEnumerable<ContentType> List();
    }
}

namespace EPiServer.DataAccess
{
    public enum SaveAction
    {
        Default = 0,
        Save = 1,
        Publish = 2
    }
}

namespace EPiServer.Security
{
    public enum AccessLevel
    {
        NoAccess = 0,
        Read = 1,
        /// <summary>
        /// The stub numbers these levels differently from the CMS, which has Read 1, Create 2, Edit
        /// 4, Delete 8, Publish 16, Administer 32 and FullAccess 63. So an Edit or Publish value
        /// stored or compared as a number does not match the CMS, and the stub has no Create,
        /// Delete or Administer level.
        /// </summary>
        Edit = 2,
        Publish = 4,
        FullAccess = 63
    }

    public interface ISecurable
    {
        ISecurityDescriptor GetSecurityDescriptor();
    }

    public interface ISecurityDescriptor
    {
        bool HasAccess(IPrincipal principal, AccessLevel access);
    }

    /// <summary>
    /// Access levels by role or user name; "Everyone" names every principal. A principal has the
    /// levels of all the entries that name it together.
    /// </summary>
    public class AccessControlList : Dictionary<string, AccessLevel>, ISecurityDescriptor
    {
        public bool HasAccess(IPrincipal principal, AccessLevel access)
        {
            // A key counts for the principal when it is "Everyone", the principal's name or one of
            // its roles. The stub has no separate user and role entries, as the CMS's access
            // entries do.
            var granted = this
                .Where(e => e.Key == "Everyone" || e.Key == principal.Identity?.Name || principal.IsInRole(e.Key))
                .Aggregate(AccessLevel.NoAccess, (all, e) => all | e.Value);
            return (granted & access) == access;
        }
    }

    public class AccessDeniedException : Exception
    {
        public AccessDeniedException()
            : base("Access was denied")
        {
        }
    }
}
