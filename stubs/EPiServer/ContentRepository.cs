/*
 * Stand-in for the CMS host: an in-memory content repository. It creates content of the scanned
 * content types, saves copies of what it is given, numbers new items, loads them by reference or
 * lists them by parent, and checks the access level that a save asks for. Content types are the
 * classes in the loaded assemblies that carry ContentTypeAttribute.
 */
using System.Collections.Concurrent;
using System.Reflection;
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.DataAccess;
using EPiServer.DataAnnotations;
using EPiServer.Security;

namespace EPiServer
{
    public interface IContentLoader
    {
        T Get<T>(ContentReference contentLink) where T : IContentData;

        bool TryGet<T>(ContentReference contentLink, out T content) where T : IContentData;

        IEnumerable<T> GetChildren<T>(ContentReference contentLink) where T : IContentData;
    }

    public interface IContentRepository : IContentLoader
    {
        T GetDefault<T>(ContentReference parentLink) where T : IContentData;

        T GetDefault<T>(ContentReference parentLink, int contentTypeID) where T : IContentData;

        ContentReference Save(IContent content, SaveAction action, AccessLevel access);
    }

    public class InMemoryContentRepository : IContentRepository
    {
        private readonly ConcurrentDictionary<int, IContent> _items = new();
        private readonly IContentTypeRepository _contentTypes;
        private int _lastId;

        public InMemoryContentRepository(IContentTypeRepository contentTypes)
        {
            _contentTypes = contentTypes;
        }

        public T Get<T>(ContentReference contentLink) where T : IContentData =>
            TryGet<T>(contentLink, out var content)
                ? content
                : throw new ContentNotFoundException(contentLink);

        public bool TryGet<T>(ContentReference contentLink, out T content) where T : IContentData
        {
            if (contentLink != null && _items.TryGetValue(contentLink.ID, out var stored) && stored is T typed)
            {
                content = typed;
                return true;
            }

            content = default!;
            return false;
        }

        public IEnumerable<T> GetChildren<T>(ContentReference contentLink) where T : IContentData =>
            _items.Values
                .Where(c => c.ParentLink.ID == contentLink.ID)
                .OrderBy(c => c.ContentLink.ID)
                .OfType<T>()
                .ToList();

        public T GetDefault<T>(ContentReference parentLink) where T : IContentData =>
            GetDefault<T>(parentLink, _contentTypes.Load(typeof(T)).ID);

        public T GetDefault<T>(ContentReference parentLink, int contentTypeID) where T : IContentData
        {
            var contentType = _contentTypes.Load(contentTypeID)
                ?? throw new ArgumentException("Unknown content type " + contentTypeID, nameof(contentTypeID));
            if (!typeof(T).IsAssignableFrom(contentType.ModelType))
            {
                throw new InvalidOperationException(contentType.ModelType + " is not a " + typeof(T));
            }

            var content = (ContentData)Activator.CreateInstance(contentType.ModelType)!;
            // Each property that names its backing type gets an empty property of that type.
            foreach (var property in contentType.ModelType.GetProperties())
            {
                var backingType = property.GetCustomAttribute<BackingTypeAttribute>()?.BackingType;
                if (backingType != null)
                {
                    content.Property.Add(property.Name, (PropertyData)Activator.CreateInstance(backingType)!);
                }
            }

            if (content is IContent item)
            {
                item.ParentLink = parentLink;
                item.ContentTypeID = contentType.ID;
                item.ContentGuid = Guid.NewGuid();
            }

            return (T)(object)content;
        }

        /// <summary>
        /// Stores a copy; a new item gets the next id, which is also set on the item passed in. An
        /// access level other than NoAccess must be held by the current principal on the stored
        /// item, or for a new item on its parent.
        /// </summary>
        public ContentReference Save(IContent content, SaveAction action, AccessLevel access)
        {
            if (access != AccessLevel.NoAccess
                && (_items.GetValueOrDefault(content.ContentLink?.ID ?? 0) ?? _items.GetValueOrDefault(content.ParentLink.ID) ?? content) is ISecurable item
                && !item.GetSecurityDescriptor().HasAccess(PrincipalInfo.CurrentPrincipal, access))
            {
                throw new AccessDeniedException();
            }

            if (ContentReference.IsNullOrEmpty(content.ContentLink))
            {
                content.ContentLink = new ContentReference(Interlocked.Increment(ref _lastId));
            }

            if (content.ContentGuid == Guid.Empty)
            {
                content.ContentGuid = Guid.NewGuid();
            }

            var copy = (IContent)((ContentData)content).CreateWritableClone();
            copy.ContentLink = content.ContentLink.ToReferenceWithoutVersion();
            _items[copy.ContentLink.ID] = copy;
            return copy.ContentLink;
        }

        public IEnumerable<IContent> All() => _items.Values.OrderBy(c => c.ContentLink.ID).ToList();
    }

    public class ContentNotFoundException : Exception
    {
        public ContentNotFoundException(ContentReference contentLink)
            : base("Content with id " + contentLink + " was not found")
        {
        }
    }

    /// <summary>
    /// Lists the content types found in the loaded assemblies, numbered in name order.
    /// </summary>
    public class ContentTypeRepository : IContentTypeRepository
    {
        private readonly Lazy<List<ContentType>> _types = new(Scan);

        public ContentType Load(Type modelType) =>
            _types.Value.FirstOrDefault(t => t.ModelType == modelType)
            ?? throw new InvalidOperationException(modelType + " is not a content type");

        public ContentType? Load(int id) => _types.Value.FirstOrDefault(t => t.ID == id);

        public IEnumerable<ContentType> List() => _types.Value;

        private static List<ContentType> Scan()
        {
            var found = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic)
                .SelectMany(a =>
                {
                    try { return a.GetTypes(); }
                    catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).Cast<Type>(); }
                })
                .Where(t => !t.IsAbstract && typeof(ContentData).IsAssignableFrom(t)
                            && (t.GetCustomAttribute<ContentTypeAttribute>(false) != null || t.Assembly == typeof(ContentData).Assembly))
                .OrderBy(t => t.FullName, StringComparer.Ordinal)
                .ToList();

            return found.Select((t, i) => new ContentType
            {
                ID = i + 1,
                ModelType = t,
                Name = t.GetCustomAttribute<ContentTypeAttribute>(false)?.DisplayName ?? t.Name
            }).ToList();
        }
    }
}
