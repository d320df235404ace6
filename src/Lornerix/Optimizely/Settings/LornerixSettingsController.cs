/*
 * Serves the admin settings page and handles saving and resetting the stored settings record,
 * behind the Lornerix.Admins policy. Each request builds a new controller, which loads the first
 * stored record or creates one from application configuration and saves it, so a record exists
 * before Index, Save or Reset runs. Save copies three posted fields onto the stored record. Reset
 * deletes every stored record, and the next request recreates one from configuration.
 */
using EPiServer.Data.Dynamic;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using System;

namespace Lornerix.Optimizely.Settings;

[Authorize(Policy = "Lornerix.Admins")]
public class LornerixSettingsController : Controller
{
    /// <summary>
    /// The controller lives for one request, so values assigned here in Save and Reset do not reach
    /// the page shown after the redirect.
    /// </summary>
    private LornerixSettings? _settings;
    private readonly DynamicDataStore _store;
    private LornerixConfig _appSettings;

    public LornerixSettingsController(IOptionsSnapshot<LornerixConfig> options)
    {
        _appSettings = options.Value;
        
        // Get store for this specific type
        _store = typeof(LornerixSettings).GetOrCreateStore()
                 ?? throw new Exception("DynamicDataStore for LornerixSettings could not be initialized.");

        // Load settings if available
        _settings = _store.LoadAll<LornerixSettings>().FirstOrDefault()
                    ?? new LornerixSettings
                    {
                        FileTypeFilter = string.Empty, // Default value
                        ForceAltText = _appSettings.ForceAltText,
                        VirtualRoleMapping = _appSettings.VirtualRoleMapping ?? []
                    };

        // Save the settings to ensure they're available for the view
        _store.Save(_settings);
    }

    [Route("lornerix/settings")]
    public IActionResult Index()
    {
        return View(
            "~/Areas/Lornerix.Optimizely/Views/LornerixSettings/Index.cshtml",
            _settings
        );
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    [Route("lornerix/settings")]
    public IActionResult Save(LornerixSettings model)
    {
        
        // Finds the record that the constructor saved during this same request.
        var settings = _store.LoadAll<LornerixSettings>().FirstOrDefault();
        settings.ForceAltText = model.ForceAltText;
        settings.VirtualRoleMapping = model.VirtualRoleMapping;
        settings.FileTypeFilter = model.FileTypeFilter;
        _store.Save(settings);
        
        _settings = settings;
        
        return RedirectToAction(nameof(Index));
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    [Route("lornerix/settings/reset")]
    public IActionResult Reset()
    {
        // Deleting all records means the constructor of the next request rebuilds one from
        // configuration.
        _store?.DeleteAll();
        
        _settings = new LornerixSettings
        {
            FileTypeFilter = string.Empty,
            ForceAltText = _appSettings.ForceAltText,
            VirtualRoleMapping = _appSettings.VirtualRoleMapping ?? []
        };
        
        return RedirectToAction(nameof(Index));
    }
}
