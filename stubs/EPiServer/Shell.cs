/*
 * Stand-in for the CMS host's edit and admin shell: the protected path, user profiles, admin menu
 * entries, editor descriptors and the rich-text editor settings. In memory only; nothing here draws
 * a user interface.
 */
using System.Collections.Concurrent;
using Microsoft.AspNetCore.Http;

namespace EPiServer.Shell
{
    public static class Paths
    {
        /// <summary>
        /// The URL under which the shell serves protected modules.
        /// </summary>
        public static string ProtectedRootPath { get; set; } = "/EPiServer/";
    }
}

namespace EPiServer.Shell.Profile
{
    public class EPiServerProfile
    {
        public EPiServerProfile(string userName)
        {
            UserName = userName;
        }

        public string UserName { get; }

        public IDictionary<string, object> Settings { get; } = new ConcurrentDictionary<string, object>();
    }

    public interface IProfileRepository
    {
        EPiServerProfile GetOrCreateProfile(string? userName);
    }

    /// <summary>
    /// Keeps one profile per user name for the life of the application.
    /// </summary>
    public class InMemoryProfileRepository : IProfileRepository
    {
        private readonly ConcurrentDictionary<string, EPiServerProfile> _profiles = new(StringComparer.OrdinalIgnoreCase);

        public EPiServerProfile GetOrCreateProfile(string? userName) =>
            _profiles.GetOrAdd(userName ?? string.Empty, name => new EPiServerProfile(name));
    }
}

namespace EPiServer.Shell.Navigation
{
    [AttributeUsage(AttributeTargets.Class)]
    public class MenuProviderAttribute : Attribute
    {
    }

    public interface IMenuProvider
    {
        IEnumerable<MenuItem> GetMenuItems();
    }

    public class MenuItem
    {
        public MenuItem(string text, string path)
        {
            Text = text;
            Path = path;
        }

        public string Text { get; }

        /// <summary>
        /// Where the entry sits in the menu tree, e.g. "/global/cms/admin/name".
        /// </summary>
        public string Path { get; }

        public string? Url { get; set; }

        public int SortIndex { get; set; }

        /// <summary>
        /// The policy a user must meet to see the entry; null lets everyone see it.
        /// </summary>
        public string? AuthorizationPolicy { get; set; }

        public Func<HttpContext, bool> IsAvailable { get; set; } = _ => true;
    }

    public class UrlMenuItem : MenuItem
    {
        public UrlMenuItem(string text, string path, string url)
            : base(text, path)
        {
            Url = url;
        }
    }
}

namespace EPiServer.Shell.ObjectEditing
{
    /// <summary>
    /// What the edit UI learns about one property: the client editor and its settings.
    /// </summary>
    public class ExtendedMetadata
    {
        public string? ClientEditingClass { get; set; }

        public IDictionary<string, object> EditorConfiguration { get; } = new Dictionary<string, object>();
    }
}

namespace EPiServer.Shell.ObjectEditing.EditorDescriptors
{
    public enum EditorDescriptorBehavior
    {
        ExtendBase = 0,
        OverrideDefault = 1
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class EditorDescriptorRegistrationAttribute : Attribute
    {
        public Type? TargetType { get; set; }

        public string? UIHint { get; set; }

        public EditorDescriptorBehavior EditorDescriptorBehavior { get; set; }
    }

    public class EditorDescriptor
    {
        public string? ClientEditingClass { get; set; }

        /// <summary>
        /// Hands the descriptor's client editor to the property's metadata.
        /// </summary>
        public virtual void ModifyMetadata(ExtendedMetadata metadata, IEnumerable<Attribute> attributes)
        {
            if (ClientEditingClass != null)
            {
                metadata.ClientEditingClass = ClientEditingClass;
            }
        }
    }
}

namespace EPiServer.Cms.TinyMce.Core
{
    /// <summary>
    /// The rich-text editor settings; the host's options system hands the configured instance out.
    /// </summary>
    public class TinyMceConfiguration
    {
        private readonly TinyMceSettings _default = new();

        public TinyMceSettings Default() => _default;
    }

    public class TinyMceSettings
    {
        public IDictionary<string, string> ExternalPlugins { get; } = new Dictionary<string, string>();

        public IList<string> Plugins { get; } = new List<string>();

        public IList<string> Toolbar { get; } = new List<string>();

        public TinyMceSettings AddExternalPlugin(string name, string scriptUrl)
        {
            ExternalPlugins[name] = scriptUrl;
            return this;
        }

        /// <summary>
        /// Each space separated name is one more toolbar button after the existing ones.
        /// </summary>
        public TinyMceSettings AppendToolbar(string buttons)
        {
            foreach (var button in buttons.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                Toolbar.Add(button);
            }
            return this;
        }

        public TinyMceSettings AddPlugin(string plugins)
        {
            foreach (var plugin in plugins.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                if (!Plugins.Contains(plugin))
                {
                    Plugins.Add(plugin);
                }
            }
            return this;
        }
    }
}

namespace EPiServer.Framework.Hosting
{
    using Microsoft.Extensions.FileProviders;

    /// <summary>
    /// The host's view of all file sources (modules, content root) as one provider.
    /// </summary>
    public interface ICompositeFileProvider : IFileProvider
    {
    }
}

namespace EPiServer.Framework.Modules
{
    public interface IModuleResourceResolver
    {
        /// <summary>
        /// The virtual path of a file in a module's client resources, or null when the module is unknown.
        /// </summary>
        string? ResolvePath(string moduleName, string moduleRelativePath);
    }
}
