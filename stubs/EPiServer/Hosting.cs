/*
 * Stand-in for the CMS host: registers the in-memory CMS services with the application's
 * container and serves stored media files at their URLs, as the CMS does in a site.
 */
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.Data.Dynamic;
using EPiServer.Framework.Blobs;
using EPiServer.Security;
using EPiServer.Shell.Profile;
using EPiServer.Web.Routing;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.Extensions.DependencyInjection;

namespace EPiServer.Web
{
    public static class CmsStandInExtensions
    {
        public static IServiceCollection AddCmsStandIn(this IServiceCollection services)
        {
            services.AddHttpContextAccessor();
            services.AddSingleton<ContentTypeRepository>();
            services.AddSingleton<IContentTypeRepository>(sp => sp.GetRequiredService<ContentTypeRepository>());
            services.AddSingleton<InMemoryContentRepository>();
            services.AddSingleton<IContentRepository>(sp => sp.GetRequiredService<InMemoryContentRepository>());
            services.AddSingleton<IContentLoader>(sp => sp.GetRequiredService<InMemoryContentRepository>());
            services.AddSingleton<IBlobFactory, InMemoryBlobFactory>();
            services.AddSingleton<SystemDefinition>();
            services.AddSingleton<UrlResolver>();
            services.AddSingleton<IUrlResolver>(sp => sp.GetRequiredService<UrlResolver>());
            services.AddSingleton<IPermanentLinkMapper, PermanentLinkMapper>();
            services.AddSingleton<ContentMediaResolver>();
            services.AddSingleton<ContentAssetHelper>();
            services.AddSingleton<IProfileRepository, InMemoryProfileRepository>();
            services.AddSingleton<IPrincipalAccessor, HttpContextPrincipalAccessor>();
            services.AddSingleton(DynamicDataStoreFactory.Instance);
            return services;
        }

        /// <summary>
        /// Answers a GET for a media URL with the media's blob; other requests go on.
        /// </summary>
        public static IApplicationBuilder UseCmsMedia(this IApplicationBuilder app)
        {
            var contentTypes = new FileExtensionContentTypeProvider();
            // Only GET is answered, with no caching headers and no read-access check, whereas the
            // CMS's media handling also checks that the user may read the item and sets caching
            // headers.
            return app.Use(async (context, next) =>
            {
                var path = context.Request.Path.Value ?? "";
                if (HttpMethods.IsGet(context.Request.Method)
                    && (path.StartsWith("/globalassets/") || path.StartsWith("/contentassets/"))
                    && context.RequestServices.GetRequiredService<UrlResolver>().Route(new UrlBuilder(path)) is MediaData { BinaryData: { } blob } media)
                {
                    context.Response.ContentType = contentTypes.TryGetContentType(media.Name, out var type) ? type : "application/octet-stream";
                    await using var stream = blob.OpenRead();
                    await stream.CopyToAsync(context.Response.Body);
                    return;
                }
                await next();
            });
        }
    }
}
