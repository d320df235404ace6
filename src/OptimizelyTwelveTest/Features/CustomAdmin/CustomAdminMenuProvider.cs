/*
 * Supplies a single menu entry linking to an admin page, available to every user.
 */
using EPiServer.Shell.Navigation;
using System.Collections.Generic;

namespace OptimizelyTwelveTest.Features.CustomAdmin
{
    // This defines the actual menu 
    [MenuProvider]
    public class CustomAdminMenuProvider : IMenuProvider
    {
        public IEnumerable<MenuItem> GetMenuItems()
        {
            // The second argument is the menu path that places the entry; the third is the URL it
            // opens.
            var adminMenu = new UrlMenuItem(
                "Lornerix",
                "/global/cms/admin/csp",
                "/lornerix/settings"
            )
            {
                IsAvailable = (context) => true,
                SortIndex = 100
            };

            return new List<MenuItem> { adminMenu };
        }
    }
}
