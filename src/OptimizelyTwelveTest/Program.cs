/*
 * The host sample. It does the CMS host's part for the add-on and no more: registers the
 * in-memory CMS stand-in, a stand-in sign-in scheme and MVC with the add-on's assembly, runs the
 * add-on's initialization modules (ConfigureContainer, then Initialize) as the CMS would, serves
 * stored media files and maps the controllers. It listens on the URL that "Urls" configures.
 */
using EPiServer.Framework.Initialization;
using EPiServer.Shell.Navigation;
using EPiServer.Web;
using Lornerix.Optimizely;
using Microsoft.AspNetCore.Authentication;
using OptimizelyTwelveTest.Features.CustomAdmin;
using OptimizelyTwelveTest.Features.Identity;

var builder = WebApplication.CreateBuilder(args);

builder.Services.AddCmsStandIn();
builder.Services.AddAuthentication(StandInIdentityHandler.SchemeName)
    .AddScheme<AuthenticationSchemeOptions, StandInIdentityHandler>(StandInIdentityHandler.SchemeName, null);
builder.Services.AddAuthorization();
builder.Services.AddControllersWithViews().AddApplicationPart(typeof(DependencyInjection).Assembly);
builder.Services.AddSingleton<IMenuProvider, CustomAdminMenuProvider>();

var modules = new InitializationEngine(new[]
{
    typeof(InitializationModule).Assembly, typeof(DependencyInjection).Assembly, typeof(Program).Assembly
});
modules.ConfigureModules(builder.Services);

var app = builder.Build();
modules.Initialize(app.Services);

app.UseCmsMedia();
app.UseRouting();
app.UseAuthentication();
app.UseAuthorization();
app.MapControllers();
app.Run();

public partial class Program
{
}
