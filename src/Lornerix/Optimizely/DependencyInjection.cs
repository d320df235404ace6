/*
 * Registers MFUploadApiController with the CMS service container as transient, so each resolution
 * creates a new instance. ModuleDependency makes ServiceContainerInitialization run before this
 * module.
 */
using EPiServer.Framework;
using EPiServer.Framework.Initialization;
using EPiServer.ServiceLocation;
using Lornerix.Optimizely.Api;
using Microsoft.Extensions.DependencyInjection;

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
        }

        void IInitializableModule.Uninitialize(InitializationEngine context)
        {
            
        }
    }
}
