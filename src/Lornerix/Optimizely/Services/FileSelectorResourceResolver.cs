/*
 * Works out the URLs from which the asset picker dialog loads its script and stylesheet. Resolve
 * looks for the file in this module's Scripts/Dialogs folder. FindLocalFile tries each path from
 * CandidatePaths against the CMS composite file provider and then against the content root. A
 * found file becomes the path it was found under with a version stamp, while a miss or any
 * exception gives the CDN default. Outside development the result is computed once per resolver
 * instance through the two Lazy fields; in development every property read searches again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EPiServer.Framework.Hosting;
using EPiServer.Framework.Modules;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Hosting;

namespace Lornerix.Optimizely.Services
{
    /// <summary>
    /// Picks between the local FileSelector build and the public Lornerix CDN
    /// copy. The local build ships in the client resources of this module and is
    /// served by module routing, so under Shell mode it becomes
    /// /EPiServer/Lornerix.Optimizely/Scripts/Dialogs/fileselector.min.js.
    /// The public CDN URL is only a fallback for when that file is not present.
    /// </summary>
    public sealed class FileSelectorResourceResolver : IFileSelectorResourceResolver
    {
        public const string DefaultScriptUrl = "https://cdn.example/js/fileselector.min.js";
        public const string DefaultStyleUrl = "https://cdn.example/css/fileselector.css";

        internal const string ModuleName = "Lornerix.Optimizely";
        internal const string ScriptFileName = "fileselector.min.js";
        internal const string StyleFileName = "fileselector.css";

        // Folder inside the module's client resources that holds the dialog
        // build.
        private const string DialogFolder = "Scripts/Dialogs/";

        private readonly IServiceProvider _services;
        private readonly bool _cache;
        private readonly Lazy<string> _scriptUrl;
        private readonly Lazy<string> _styleUrl;

        public FileSelectorResourceResolver(IServiceProvider services)
        {
            _services = services;

            // Re-check on every call in development so a file that is added on
            // disk without an app restart gets picked up straight away.
            var environment = services.GetService<IWebHostEnvironment>();
            // A missing environment service counts as non-development, so caching is turned on.
            _cache = environment == null || !environment.IsDevelopment();

            // A Lazy built from a delegate is thread-safe by default, so concurrent first reads
            // run Resolve only once. Resolve catches every exception, so no failure is cached.
            _scriptUrl = new Lazy<string>(() => Resolve(ScriptFileName, DefaultScriptUrl));
            _styleUrl = new Lazy<string>(() => Resolve(StyleFileName, DefaultStyleUrl));
        }

        public string ScriptUrl => _cache ? _scriptUrl.Value : Resolve(ScriptFileName, DefaultScriptUrl);

        public string StyleUrl => _cache ? _styleUrl.Value : Resolve(StyleFileName, DefaultStyleUrl);

        private string Resolve(string fileName, string defaultUrl)
        {
            try
            {
                var file = FindLocalFile(DialogFolder + fileName, out var url);
                // The URL is the path the file was found under. The v value is the file's
                // last-modified time in UTC ticks, so it changes whenever the file changes.
                if (file != null)
                {
                    // Cache busting so the CMS never hands an old build to the dialog.
                    return url + "?v=" + file.LastModified.UtcTicks;
                }
            }
            catch (Exception)
            {
                // Never let a resolution problem leave the CMS without a dialog.
            }

            return defaultUrl;
        }

        private IFileInfo FindLocalFile(string moduleRelativePath, out string url)
        {
            foreach (var path in CandidatePaths(moduleRelativePath))
            {
                url = path;
                // The provider service is fetched again for each path. If no provider is
                // registered, ?. yields null and the next path is tried; missing files and
                // directories are skipped.
                var file = _services.GetService<ICompositeFileProvider>()?.GetFileInfo(path);
                if (file != null && file.Exists && !file.IsDirectory)
                {
                    return file;
                }
            }

            // Last resort: the module folder under the content root, served by module routing at
            // the module's own path.
            url = CandidatePaths(moduleRelativePath).First();
            var fallbackProvider = _services.GetService<IWebHostEnvironment>()?.ContentRootFileProvider;
            // This path is relative to the content root. Null comes back when neither it nor any
            // candidate path exists.
            var fallback = fallbackProvider?.GetFileInfo("modules/_protected/" + ModuleName + "/" + moduleRelativePath);
            return fallback != null && fallback.Exists && !fallback.IsDirectory ? fallback : null;
        }

        private IEnumerable<string> CandidatePaths(string moduleRelativePath)
        {
            // Asks the CMS directly where this module's client resources are
            // mounted.
            var resolver = _services.GetService<IModuleResourceResolver>();
            // The resolver's answer is tried first, and only when it is not null or whitespace.
            var resolved = resolver?.ResolvePath(ModuleName, moduleRelativePath);
            if (!string.IsNullOrWhiteSpace(resolved))
            {
                yield return LornerixExtensions.NormalizeVirtualPath(resolved);
            }

            // The method is an iterator, so these fixed paths are produced and looked up only when
            // the earlier ones found nothing.
            yield return "/EPiServer/" + ModuleName + "/" + moduleRelativePath;
            yield return "/modules/_protected/" + ModuleName + "/" + moduleRelativePath;
        }
    }
}
