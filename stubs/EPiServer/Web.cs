/*
 * Stand-in for the CMS host's routing and media parts: system root folders, content URLs and
 * routing them back, permanent links, media type lookup by file extension, a content item's own
 * asset folder, and the HTML helpers that page templates call. Everything works over the
 * in-memory content repository.
 */
using System.Linq.Expressions;
using System.Reflection;
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.DataAccess;
using EPiServer.Framework.DataAnnotations;
using EPiServer.Security;
using EPiServer.Web.Routing;
using Microsoft.AspNetCore.Http;

namespace EPiServer
{
    /// <summary>
    /// A URL split into its path; the query and fragment are dropped.
    /// </summary>
    public class UrlBuilder
    {
        public UrlBuilder(string url)
        {
            var path = Uri.TryCreate(url, UriKind.Absolute, out var absolute) && absolute.Scheme.StartsWith("http")
                ? absolute.AbsolutePath
                : url;
            var end = path.IndexOfAny(new[] { '?', '#' });
            Path = end >= 0 ? path[..end] : path;
        }

        public string Path { get; set; }
    }
}

namespace EPiServer.Web
{
    /// <summary>
    /// The folders the CMS creates when it is installed: the root, the shared media folder and the
    /// folder that holds each content item's own assets.
    /// </summary>
    public class SystemDefinition
    {
        public SystemDefinition(IContentRepository repository)
        {
            RootPage = CreateFolder(repository, ContentReference.EmptyReference, "Root");
            GlobalAssetsRoot = CreateFolder(repository, RootPage, "Global assets");
            ContentAssetsRoot = CreateFolder(repository, RootPage, "Content assets");
        }

        public ContentReference RootPage { get; }

        public ContentReference GlobalAssetsRoot { get; }

        public ContentReference ContentAssetsRoot { get; }

        private static ContentReference CreateFolder(IContentRepository repository, ContentReference parent, string name)
        {
            var folder = repository.GetDefault<ContentFolder>(parent);
            folder.Name = name;
            return repository.Save(folder, SaveAction.Publish, AccessLevel.NoAccess);
        }
    }

    public class VirtualPathArguments
    {
        public bool ForceCanonical { get; set; }

        public bool ForceAbsolute { get; set; }
    }

    public class PermanentLinkMap
    {
        public PermanentLinkMap(Guid guid, ContentReference contentReference)
        {
            Guid = guid;
            ContentReference = contentReference;
        }

        public Guid Guid { get; }

        public ContentReference ContentReference { get; }
    }

    public interface IPermanentLinkMapper
    {
        PermanentLinkMap? Find(Guid guid);
    }

    /// <summary>
    /// A permanent link is the content item's GUID; it finds the item that carries it.
    /// </summary>
    public class PermanentLinkMapper : IPermanentLinkMapper
    {
        private readonly InMemoryContentRepository _repository;

        public PermanentLinkMapper(InMemoryContentRepository repository)
        {
            _repository = repository;
        }

        public PermanentLinkMap? Find(Guid guid)
        {
            var content = _repository.All().FirstOrDefault(c => c.ContentGuid == guid);
            return content == null ? null : new PermanentLinkMap(guid, content.ContentLink);
        }
    }

    /// <summary>
    /// Finds the media content types that take a file extension: first those whose MediaDescriptor
    /// lists it, then the generic ones that carry no MediaDescriptor.
    /// </summary>
    public class ContentMediaResolver
    {
        private readonly IContentTypeRepository _contentTypes;

        public ContentMediaResolver(IContentTypeRepository contentTypes)
        {
            _contentTypes = contentTypes;
        }

        public IEnumerable<Type> ListAllMatching(string extension)
        {
            var name = extension.TrimStart('.');
            var media = _contentTypes.List()
                .Select(t => t.ModelType)
                .Where(t => typeof(MediaData).IsAssignableFrom(t) && t.Assembly != typeof(MediaData).Assembly)
                .ToList();
            var listed = media.Where(t => t.GetCustomAttribute<MediaDescriptorAttribute>()?.Extensions
                .Contains(name, StringComparer.OrdinalIgnoreCase) == true);
            var generic = media.Where(t => t.GetCustomAttribute<MediaDescriptorAttribute>() == null);
            return listed.Concat(generic).ToList();
        }
    }

    public class ContentAssetHelper
    {
        private readonly IContentRepository _repository;
        private readonly SystemDefinition _systemDefinition;

        public ContentAssetHelper(IContentRepository repository, SystemDefinition systemDefinition)
        {
            _repository = repository;
            _systemDefinition = systemDefinition;
        }

        /// <summary>
        /// The folder under the content assets root that belongs to the given content item; made on
        /// first use.
        /// </summary>
        public ContentAssetFolder GetOrCreateAssetFolder(ContentReference owner)
        {
            var ownerGuid = _repository.Get<IContent>(owner).ContentGuid;
            var existing = _repository.GetChildren<ContentAssetFolder>(_systemDefinition.ContentAssetsRoot)
                .FirstOrDefault(f => f.ContentOwnerID == ownerGuid);
            if (existing != null)
            {
                return existing;
            }

            var folder = _repository.GetDefault<ContentAssetFolder>(_systemDefinition.ContentAssetsRoot);
            folder.Name = ownerGuid.ToString("N");
            folder.ContentOwnerID = ownerGuid;
            _repository.Save(folder, SaveAction.Publish, AccessLevel.NoAccess);
            return folder;
        }
    }
}

namespace EPiServer.Web.Routing
{
    using EPiServer.Web;

    public interface IUrlResolver
    {
        string? GetUrl(ContentReference contentLink);

        string? GetUrl(ContentReference contentLink, string? language, VirtualPathArguments? arguments);

        IContent? Route(UrlBuilder url);
    }

    /// <summary>
    /// Media in the shared folder are at /globalassets/folder/name, a content item's own assets at
    /// /contentassets/folder/name, and pages at /name/ under the root. Segments are the item names,
    /// escaped; routing compares them ignoring case.
    /// </summary>
    public class UrlResolver : IUrlResolver
    {
        private readonly IContentLoader _loader;
        private readonly SystemDefinition _systemDefinition;
        private readonly IHttpContextAccessor _httpContextAccessor;

        public UrlResolver(IContentLoader loader, SystemDefinition systemDefinition, IHttpContextAccessor httpContextAccessor)
        {
            _loader = loader;
            _systemDefinition = systemDefinition;
            _httpContextAccessor = httpContextAccessor;
        }

        public string? GetUrl(ContentReference contentLink) => GetUrl(contentLink, null, null);

        public string? GetUrl(ContentReference contentLink, string? language, VirtualPathArguments? arguments)
        {
            if (!_loader.TryGet<IContent>(contentLink, out var target))
            {
                return null;
            }

            var segments = new List<string>();
            for (var content = target; content != null; content = Parent(content))
            {
                var prefix = Roots().FirstOrDefault(r => r.Root.Equals(content.ContentLink)).Prefix;
                if (prefix != null)
                {
                    // Media end in their file name; pages and folders end in a slash.
                    var path = "/" + prefix + (prefix.Length > 0 ? "/" : "") + string.Join("/", segments) + (target is MediaData || segments.Count == 0 ? "" : "/");
                    return arguments?.ForceAbsolute == true ? Absolute(path) : path;
                }
                segments.Insert(0, Uri.EscapeDataString(content.Name.ToLowerInvariant()));
            }
            return null;
        }

        private IContent? Parent(IContent content) =>
            _loader.TryGet<IContent>(content.ParentLink, out var parent) ? parent : null;

        public IContent? Route(UrlBuilder url)
        {
            var segments = url.Path.Split('/', StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString).ToList();
            var current = _systemDefinition.RootPage;
            var assets = Roots().FirstOrDefault(r => r.Prefix.Length > 0 && segments.FirstOrDefault() == r.Prefix);
            if (assets.Prefix != null)
            {
                current = assets.Root;
                segments.RemoveAt(0);
            }

            foreach (var segment in segments)
            {
                var child = _loader.GetChildren<IContent>(current)
                    .FirstOrDefault(c => string.Equals(c.Name, segment, StringComparison.OrdinalIgnoreCase));
                if (child == null)
                {
                    return null;
                }
                current = child.ContentLink;
            }
            return _loader.Get<IContent>(current);
        }

        /// <summary>
        /// The first URL segment of each root folder; the root page has none.
        /// </summary>
        private (string Prefix, ContentReference Root)[] Roots() => new[]
        {
            ("globalassets", _systemDefinition.GlobalAssetsRoot),
            ("contentassets", _systemDefinition.ContentAssetsRoot),
            ("", _systemDefinition.RootPage)
        };

        private string Absolute(string path)
        {
            var request = _httpContextAccessor.HttpContext?.Request;
            return request == null ? path : request.Scheme + "://" + request.Host + path;
        }
    }
}

namespace EPiServer.Web.Mvc.Html
{
    using System.Dynamic;
    using Microsoft.AspNetCore.Html;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Routing;
    using Microsoft.Extensions.DependencyInjection;

    public static class HtmlHelperExtensions
    {
        /// <summary>
        /// Renders a property through its display template, as a page template does. A ViewBag
        /// passed as additional view data hands on all of its values.
        /// </summary>
        public static IHtmlContent PropertyFor<TModel, TValue>(this IHtmlHelper<TModel> html, Expression<Func<TModel, TValue>> expression, object? additionalViewData = null)
        {
            if (additionalViewData is DynamicObject bag)
            {
                var values = new RouteValueDictionary();
                foreach (var name in bag.GetDynamicMemberNames())
                {
                    values[name] = html.ViewData[name];
                }
                additionalViewData = values;
            }
            return html.DisplayFor(expression, additionalViewData);
        }

        /// <summary>
        /// Writes the rich text's markup straight to the view output.
        /// </summary>
        public static void RenderXhtmlString(this IHtmlHelper html, XhtmlString? xhtml)
        {
            html.ViewContext.Writer.Write(xhtml?.ToHtmlString() ?? string.Empty);
        }
    }

    public static class UrlHelperExtensions
    {
        public static string? ContentUrl(this IUrlHelper url, ContentReference? contentLink) =>
            contentLink == null
                ? null
                : url.ActionContext.HttpContext.RequestServices.GetRequiredService<IUrlResolver>().GetUrl(contentLink);
    }
}
