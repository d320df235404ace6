/*
 * Registers MFUploadApiController with the CMS service container as transient, so each resolution
 * creates a new instance, together with the services, configuration, policies, view locations,
 * soft-link indexers and menu entry the add-on needs. ModuleDependency makes
 * ServiceContainerInitialization run before this module.
 */
using EPiServer.Framework;
using EPiServer.Framework.Initialization;
using EPiServer.ServiceLocation;
using EPiServer.Core;
using EPiServer.Shell.Navigation;
using Lornerix.Optimizely.Api;
using Lornerix.Optimizely.References;
using Lornerix.Optimizely.Security;
using Lornerix.Optimizely.Services;
using Lornerix.Optimizely.Settings;
using Lornerix.Optimizely.Utility;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc.Razor;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Options;

namespace Lornerix.Optimizely
{
    [ModuleDependency(typeof(ServiceContainerInitialization))]
    public class DependencyInjection : IConfigurableModule, IInitializableModule
    {
        /// <summary>
        /// Nothing happens at startup or shutdown; both methods exist because IInitializableModule
        /// requires them.
        /// </summary>
        void IInitializableModule.Initialize(InitializationEngine context)
        {
            
        }

        public void ConfigureContainer(ServiceConfigurationContext context)
        {
            context.Services.AddTransient<MFUploadApiController>();
            context.Services.AddTransient<ILornerixSettingsService, LornerixSettingsService>();
            context.Services.AddTransient<ILornerixMediaResolver, LornerixMediaResolver>();
            context.Services.AddTransient<ILornerixXhtmlMetadataSynchronizer, LornerixXhtmlMetadataSynchronizer>();

            context.Services.AddOptions<LornerixConfig>()
                .BindConfiguration("Lornerix")
                .PostConfigure(LornerixCredentials.ApplyDefaults);
            context.Services.TryAddEnumerable(
                ServiceDescriptor.Singleton<IPostConfigureOptions<AuthorizationOptions>, LornerixAuthorizationOptionsSetup>());

            // The compiled views are named /Lornerix.Views/Views/Shared/DisplayTemplates/*.cshtml.
            context.Services.Configure<RazorViewEngineOptions>(options =>
            {
                options.ViewLocationFormats.Add("/Lornerix.Views/Views/Shared/{0}.cshtml");
                options.ViewLocationExpanders.Add(new LornerixViewLocationExpander());
                options.ViewLocationExpanders.Add(new LornerixXhtmlStringViewLocationExpander(
                    new[] { "/Lornerix.Views/", "~/modules/_protected/Lornerix.Optimizely/" }));
            });

            context.Services.AddSingleton<IPropertySoftLinkIndexer, LornerixObjectSoftLinkIndexer>();
            context.Services.AddSingleton<IPropertySoftLinkIndexer, LornerixImageMediaDataSoftLinkIndexer>();
            context.Services.AddSingleton<IPropertySoftLinkIndexer, LornerixSvgMediaDataSoftLinkIndexer>();
            context.Services.AddSingleton<IMenuProvider, LornerixSettingsMenuProvider>();
        }

        void IInitializableModule.Uninitialize(InitializationEngine context)
        {
            
        }
    }
}
