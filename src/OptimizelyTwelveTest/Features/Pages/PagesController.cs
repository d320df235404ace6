/*
 * Saves a page as the CMS's edit mode would, for a signed-in user: POST pages with the form fields
 * "name" and any of MediaPage's property names, each holding the text the editor posts. Each
 * field is set through the page's property of that name, so the property types take the text.
 */
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAccess;
using EPiServer.Security;
using EPiServer.Web;
using EPiServer.Web.Routing;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace OptimizelyTwelveTest.Features.Pages
{
    [Authorize]
    public class PagesController : Controller
    {
        private readonly IContentRepository _contentRepository;
        private readonly SystemDefinition _systemDefinition;
        private readonly IUrlResolver _urlResolver;

        public PagesController(IContentRepository contentRepository, SystemDefinition systemDefinition, IUrlResolver urlResolver)
        {
            _contentRepository = contentRepository;
            _systemDefinition = systemDefinition;
            _urlResolver = urlResolver;
        }

        [HttpPost("pages")]
        public IActionResult Create([FromForm] IFormCollection form)
        {
            var page = _contentRepository.GetDefault<MediaPage>(_systemDefinition.RootPage);
            page.Name = form["name"].ToString();
            foreach (var field in form.Where(f => f.Key != "name"))
            {
                if (page.Property[field.Key] == null)
                {
                    return BadRequest(new { error = "Unknown property", name = field.Key });
                }
                page[field.Key] = field.Value.ToString();
            }

            var contentLink = _contentRepository.Save(page, SaveAction.Publish, AccessLevel.NoAccess);
            return Ok(new { id = contentLink.ID, url = _urlResolver.GetUrl(contentLink) });
        }
    }
}
