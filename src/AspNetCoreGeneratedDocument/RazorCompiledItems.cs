// Lists the compiled display templates so MVC's compiled-view lookup finds them by identifier.
using Microsoft.AspNetCore.Razor.Hosting;

[assembly: RazorCompiledItem(typeof(AspNetCoreGeneratedDocument.Lornerix_Views_Views_Shared_DisplayTemplates_Image), "mvc.1.0.view", "/Lornerix.Views/Views/Shared/DisplayTemplates/Image.cshtml")]
[assembly: RazorCompiledItem(typeof(AspNetCoreGeneratedDocument.Lornerix_Views_Views_Shared_DisplayTemplates_LornerixImageMediaData), "mvc.1.0.view", "/Lornerix.Views/Views/Shared/DisplayTemplates/LornerixImageMediaData.cshtml")]
[assembly: RazorCompiledItem(typeof(AspNetCoreGeneratedDocument.Lornerix_Views_Views_Shared_DisplayTemplates_LornerixObject), "mvc.1.0.view", "/Lornerix.Views/Views/Shared/DisplayTemplates/LornerixObject.cshtml")]
[assembly: RazorCompiledItem(typeof(AspNetCoreGeneratedDocument.Lornerix_Views_Views_Shared_DisplayTemplates_LornerixVideoMediaData), "mvc.1.0.view", "/Lornerix.Views/Views/Shared/DisplayTemplates/LornerixVideoMediaData.cshtml")]
[assembly: RazorCompiledItem(typeof(AspNetCoreGeneratedDocument.Lornerix_Views_Views_Shared_DisplayTemplates_XhtmlString), "mvc.1.0.view", "/Lornerix.Views/Views/Shared/DisplayTemplates/XhtmlString.cshtml")]
