using Lornerix.Optimizely.Settings;

namespace Lornerix.Optimizely.Services
{
    /// <summary>
    /// Central access to Lornerix settings.
    /// </summary>
    public interface ILornerixSettingsService
    {
        LornerixConfig GetSettings();
    }
}
