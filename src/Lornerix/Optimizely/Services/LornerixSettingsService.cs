/*
 * Merges the stored admin settings over the application configuration snapshot and returns that
 * snapshot object. The stored ForceAltText value is applied whenever a record exists. The stored
 * role mapping list is used only when it is non-empty, and the stored file type filter only when
 * it is not blank; otherwise a null configured filter becomes empty. With no store, no record, or
 * a file-not-found or type-load error while loading, the configuration comes back unmerged.
 */
using System;
using System.IO;
using EPiServer.Data.Dynamic;
using Lornerix.Optimizely.Settings;
using Microsoft.Extensions.Options;

namespace Lornerix.Optimizely.Services
{
    public class LornerixSettingsService : ILornerixSettingsService
    {
        private readonly LornerixConfig _appSettings;
        private readonly DynamicDataStoreFactory _storeFactory;

        public LornerixSettingsService(
            IOptionsSnapshot<LornerixConfig> options,
            DynamicDataStoreFactory storeFactory)
        {
            _appSettings = options.Value;
            _storeFactory = storeFactory;
        }

        public LornerixConfig GetSettings()
        {
            var store = _storeFactory.GetStore(typeof(LornerixSettings));
            LornerixSettings? dynamicValues = null;

            try
            {
                dynamicValues = store?.LoadAll<LornerixSettings>().FirstOrDefault();
            }
            catch (FileNotFoundException)
            {
                return _appSettings;
            }
            catch (TypeLoadException)
            {
                return _appSettings;
            }

            if (dynamicValues != null)
            {
                // The snapshot is changed in place; IOptionsSnapshot values are computed per
                // request scope, so the changes do not outlive it.
                _appSettings.ForceAltText = dynamicValues.ForceAltText;

                // An empty stored list counts as unset, so the mappings from configuration are
                // kept.
                _appSettings.VirtualRoleMapping = dynamicValues.VirtualRoleMapping.Count > 0
                    ? dynamicValues.VirtualRoleMapping
                    : _appSettings.VirtualRoleMapping;

                if(!string.IsNullOrWhiteSpace(dynamicValues.FileTypeFilter))
                    _appSettings.FileTypeFilter = dynamicValues.FileTypeFilter;
                else if (_appSettings.FileTypeFilter == null)
                    _appSettings.FileTypeFilter = string.Empty;
            }

            return _appSettings;
        }
    }
}
