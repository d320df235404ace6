/*
 * Registers a callback that edits the default TinyMCE settings when they are built: it loads an
 * external plugin script, adds that plugin's button to the toolbar and enables the word count and
 * code plugins.
 */
using EPiServer.Cms.TinyMce.Core;
using EPiServer.Framework;
using EPiServer.Framework.Initialization;
using EPiServer.ServiceLocation;
using EPiServer.Web;
using Microsoft.Extensions.DependencyInjection;

namespace Lornerix.Optimizely
{
    // We include the module and the module dependency in order to guarantee
    // that the TinyMCE module has completed initialization before our module runs.
    // The custom initialization configuration logic is performed in ConfigureContainer.
    [InitializableModule]
    [ModuleDependency(typeof(InitializationModule))]
    public class ExtendedTinyMceInitialization : IConfigurableModule
    {
        public void Initialize(InitializationEngine context) { }

        public void Uninitialize(InitializationEngine context) { }

        public void ConfigureContainer(ServiceConfigurationContext context)
        {
            context.Services
                .Configure<TinyMceConfiguration>(config => {
                    // The toolbar entry must match the external plugin name for its button to
                    // appear.
                    config.Default()
                            .AddExternalPlugin("mfinsertmedia", "/ClientResources/Scripts/mfselector/tinymce.selector.js")
                            .AppendToolbar("mfinsertmedia")
                            .AddPlugin("wordcount code");
                });
        }
    }
}
