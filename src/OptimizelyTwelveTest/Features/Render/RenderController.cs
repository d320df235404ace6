/*
 * Renders one property of a stored content item through Html.PropertyFor, as a CMS page template
 * would, so the add-on's display templates can be seen: GET render/{id}/{propertyName}.
 */
using EPiServer;
using EPiServer.Core;
using Microsoft.AspNetCore.Mvc;

namespace OptimizelyTwelveTest.Features.Render
{
    public class RenderController : Controller
    {
        private readonly IContentLoader _contentLoader;

        public RenderController(IContentLoader contentLoader)
        {
            _contentLoader = contentLoader;
        }

        [HttpGet("render/{id:int}/{propertyName}")]
        public IActionResult Property(int id, string propertyName)
        {
            if (!_contentLoader.TryGet<ContentData>(new ContentReference(id), out var content) || content.Property[propertyName] == null)
            {
                return NotFound();
            }

            return View("~/Views/Render/Property.cshtml", content[propertyName]);
        }
    }
}
