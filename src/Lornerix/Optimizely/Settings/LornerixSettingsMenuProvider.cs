/*
 * Adds one admin menu item, shown only to users who meet the Lornerix.Admins policy, that opens
 * the /lornerix/settings page served by the settings controller.
 */
using EPiServer.Shell.Navigation;

namespace Lornerix.Optimizely.Settings;

[MenuProvider]
public class LornerixSettingsMenuProvider : IMenuProvider
{
    public IEnumerable<MenuItem> GetMenuItems()
    {
        var menuItems = new List<MenuItem>
        {
            new UrlMenuItem("Lornerix",
                "/global/cms/admin/lornerix",
                "/lornerix/settings")
                {
                    SortIndex = 100, AuthorizationPolicy = "Lornerix.Admins"
                },
        };

        return menuItems;
    }
}
