/*
 * Serves an authenticated editor-side JSON API under api/lornerix. It hands out the user's
 * Lornerix key, access token and UI texts, records where a Lornerix file is used, and imports a
 * file from a URL into the CMS as published media. Every endpoint first awaits hasCorrectRole and
 * answers 401 when it fails. Upload picks a media content type from the requested kind and the
 * file extension, then finds or creates a target folder through GetOrCreateFolder. It downloads
 * the bytes through a handler whose connections pass through ConnectPublicAsync and IsPublic, and
 * publishes the result. The metadata endpoints read and write alt text, description and
 * photographer on the three Lornerix media types, either one item at a time or as a capped batch.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAccess;
using EPiServer.DataAbstraction;
using EPiServer.Framework.Blobs;
using EPiServer.Security;
using EPiServer.Shell;
using EPiServer.Shell.Profile;
using EPiServer.Shell.Services.Rest;
using EPiServer.Web;
using EPiServer.Web.Routing;
using Lornerix.Optimizely.Models.Media;
using Lornerix.Optimizely.Security;
using Lornerix.Optimizely.Services;
using Lornerix.Optimizely.Utility;

namespace Lornerix.Optimizely.Api
{
    /// <summary>
    /// Routes combine the class prefix with either the action name, for example
    /// api/lornerix/Upload, or the fixed segments metadata, metadata/lookup and propertydata.
    /// </summary>
    [ApiController]
    [Route("api/lornerix")]
    public class MFUploadApiController : ControllerBase
    {
        private readonly IContentRepository _contentRepository;
        private readonly IContentTypeRepository _contentTypeRepository;
        private readonly IContentLoader _contentLoader;
        private readonly ILornerixSettingsService _settingsService;
        private readonly IPrincipalAccessor _principalAccessor;
        private readonly UrlResolver _urlResolver;
        private readonly IBlobFactory _blobFactory;
        /// <summary>
        /// Lists the media content types registered for a file extension; Upload filters that list
        /// to choose the type it creates.
        /// </summary>
        private readonly ContentMediaResolver _mediaDataResolver;
        private readonly ContentAssetHelper _contentAssetHelper;
        private readonly IProfileRepository _profileRepository;
        private readonly SystemDefinition _systemDefinition;
        /// <summary>
        /// Maps a contentId or URL to media content for LookupMetadata.
        /// </summary>
        private readonly ILornerixMediaResolver _mediaResolver;

        /// <summary>
        /// UI strings keyed by two-letter language code. Settings returns the whole table with the
        /// chosen key, and a user's language is used instead of en only if it is a key here. Every
        /// entry carries the same property names, so the client can read any of them for any
        /// language.
        /// </summary>
        public Dictionary<string, Object> dictionary = new Dictionary<string, object>
        {
            { "en", new { pickMedia = "Pick media from Lornerix", removeMedia = "Remove media", changeMedia = "Change media", editMedia = "Edit media", metadata = "Edit metadata", altText = "Alt text", description = "Description", photographer = "Photographer", save = "Save", insertMedia = "Insert media", clickHere = "Add media from Lornerix", addFromLornerix = "Add from Lornerix", noPermissionToRemove = "You do not have permission to remove this media", noPermissionToEdit = "You do not have permission to edit this media", altTextRequired = "Alt text is required", metadataSaveFailed = "Could not save metadata" } },
            { "sv", new { pickMedia = "Välj media från Lornerix", removeMedia = "Ta bort media", changeMedia = "Välj annan media", editMedia = "Redigera media", metadata = "Redigera metadata", altText = "Alternativtext", description = "Beskrivning", photographer = "Fotograf", save = "Spara", insertMedia = "Infoga media", clickHere = "Välj media från Lornerix", addFromLornerix = "Lägg till från Lornerix", noPermissionToRemove = "Du har inte behörighet att ta bort denna media", noPermissionToEdit = "Du har inte behörighet att redigera denna media", altTextRequired = "Alternativtext måste anges", metadataSaveFailed = "Det gick inte att spara metadata" } },
            { "no", new { pickMedia = "Velg media fra Lornerix", removeMedia = "Fjern media*", changeMedia = "Change media*", editMedia = "Edit media", metadata = "Metadata*", altText = "Alternativ tekst", description = "Description*", photographer = "Fotograf", save = "Lagre", insertMedia = "Sett inn media", clickHere = "Klikk her for å legge til media", addFromLornerix = "Legg til fra Lornerix", noPermissionToRemove = "Du har ikke tillatelse til å fjerne denne media", noPermissionToEdit = "Du har ikke tillatelse til å redigere denne media", altTextRequired = "Alternativ tekst er påkrevd", metadataSaveFailed = "Kunne ikke lagre metadata" } },
            { "fi", new { pickMedia = "Valitse media Lornerixsta", removeMedia = "Poista media", changeMedia = "Change media*", editMedia = "Edit media*", metadata = "Metadata*", altText = "Vaihtoehtoinen teksti", description = "Description*", photographer = "Valokuvaaja", save = "Tallenna", insertMedia = "Lisää mediatiedosto", clickHere = "Klikkaa tästä lisätäksesi mediaa", addFromLornerix = "Lisää Lornerixsta", noPermissionToRemove = "Sinulla ei ole oikeutta poistaa tätä mediaa", noPermissionToEdit = "Sinulla ei ole oikeutta muokata tätä mediaa", altTextRequired = "Vaihtoehtoinen teksti on pakollinen", metadataSaveFailed = "Metatietojen tallennus epäonnistui" } },
        };

        public MFUploadApiController(
            IContentRepository repo,
            IContentTypeRepository contentTypeRepository,
            ILornerixSettingsService settingsService,
            IPrincipalAccessor principalAccessor,
            IContentLoader contentLoader,
            UrlResolver urlResolver,
            IBlobFactory blobFactory,
            ContentMediaResolver mediaDataResolver,
            ContentAssetHelper contentAssetHelper,
            IProfileRepository profileRepository,
            SystemDefinition systemDefinition,
            ILornerixMediaResolver mediaResolver)
        {
            _mediaResolver = mediaResolver;
            _contentLoader = contentLoader;
            _contentRepository = repo;
            _contentTypeRepository = contentTypeRepository;
            _settingsService = settingsService;
            _principalAccessor = principalAccessor;
            _urlResolver = urlResolver;
            _blobFactory = blobFactory;
            _mediaDataResolver = mediaDataResolver;
            _contentAssetHelper = contentAssetHelper;
            _profileRepository = profileRepository;
            _systemDefinition = systemDefinition;
        }

        /// <summary>
        /// Returns true only when the request is authenticated after LornerixAuthentication has run
        /// and a non-empty Lornerix key resolves for the current user from the current settings;
        /// callers turn false into 401.
        /// </summary>
        private async Task<bool> hasCorrectRole()
        {
            // Awaited first so that the identity checked on the next line is the one left after
            // authentication has run.
            await LornerixAuthentication.EnsureAuthenticatedAsync(HttpContext).ConfigureAwait(false);
            if (HttpContext.User?.Identity == null || !HttpContext.User.Identity.IsAuthenticated) return false;
            if (string.IsNullOrEmpty(LornerixApi.ResolveKeyForCurrentUser(_settingsService.GetSettings()))) return false;
            return true;
        }

        [HttpGet]
        [Route("[action]")]
        public async Task<IActionResult> AccessToken()
        {
            // The token comes from a fresh LornerixApi built on the settings service; the
            // controller keeps no token between requests.
            if (!await hasCorrectRole().ConfigureAwait(false)) return Unauthorized();
            var api = new LornerixApi(_settingsService);
            return Ok(new { accessToken = api.GetAccessToken() });
        }

        [HttpGet]
        [Route("[action]")]
        public async Task<IActionResult> Settings()
        {
            if (!await hasCorrectRole().ConfigureAwait(false)) return Unauthorized();

            var settings = _settingsService.GetSettings();
            // Same key lookup as hasCorrectRole, so the key is non-empty whenever this line is
            // reached.
            var apiKey = LornerixApi.ResolveKeyForCurrentUser(settings);

            // Detect user language via profile settings and Ensure UI culture is valid
            string usrLang = "en";
            // A missing or unreadable profile throws into the empty catch, and usrLang keeps
            // whatever value it held at that point. An empty preference falls back to the thread's
            // UI culture name.
            try
            {
                var userSettings = _profileRepository.GetOrCreateProfile(HttpContext.User?.Identity?.Name)?.Settings as IDictionary<string, object>;
                userSettings.TryGetValue("episerver:ui:preferredlanguage", out var tmpUserLang);
                usrLang = tmpUserLang?.ToString() ?? "";
                if (usrLang == "") usrLang = System.Threading.Thread.CurrentThread.CurrentUICulture.Name;
            }
            catch { }

            // normalize to lower-case 2letter code
            usrLang = usrLang.Contains('_') ? usrLang.Split('_')[0] : usrLang;
            // Cuts off a region suffix after an underscore or hyphen. For example, sv-SE becomes
            // sv, and nb_NO becomes nb; since nb is not a key in dictionary, the next check turns
            // it into en.
            usrLang = usrLang.Contains('-') ? usrLang.Split('-')[0] : usrLang;
            if (!dictionary.ContainsKey(usrLang))
                usrLang = "en";

            // Besides the language and texts, the response passes the key and the configuration
            // values through unchanged; protectedPath comes from the CMS shell.
            return Ok(new {
                lang = usrLang,
                dictionary = dictionary,
                protectedPath = EPiServer.Shell.Paths.ProtectedRootPath,
                key = apiKey,
                clientId = settings.ClientId,
                limitEmbedType = settings.LimitEmbedType,
                enableMediaLibraryUpload = settings.EnableMediaLibraryUpload,
                forceAltText = settings.ForceAltText,
                fileTypeFilter = settings.FileTypeFilter
            });
        }

        /// <summary>
        /// Records that fileId is used on the content pageId without uploading anything. After
        /// authorization it always answers 200, because every failure, including content that
        /// cannot be loaded, is swallowed by the empty catch.
        /// </summary>
        [HttpGet]
        [Route("[action]")]
        public async Task<IActionResult> Report(int pageId, int fileId)
        {
            if (!await hasCorrectRole().ConfigureAwait(false)) return Unauthorized();
            try
            {
                var api = new LornerixApi(_settingsService);
                var pageContentLink = new ContentReference(pageId);
                PageData? pageData = null;
                IContent? originalContent = null;

                // pageId can name a block or other non-page content. In that case its parent is
                // tried, so usage inside a block placed on a page is reported against that page.
                bool isPage = _contentRepository.TryGet<PageData>(pageContentLink, out pageData);
                if (!isPage)
                {
                    _contentRepository.Get<ContentData>(pageContentLink);
                    originalContent = _contentLoader.Get<IContent>(pageContentLink);
                    isPage = _contentRepository.TryGet<PageData>(originalContent.ParentLink, out pageData);
                }

                if (isPage)
                {
                    // Uses the canonical URL in the page's own language; a null URL is reported as
                    // an empty string.
                    var url = _urlResolver.GetUrl(pageData.ContentLink, pageData.Language.Name, new VirtualPathArguments { ForceCanonical = true }) ?? "";
                    string? uploader = HttpContext?.User?.Identity?.Name;
                    api.ReportUsage(fileId, pageData.Name, url, uploader, false);
                }
                else
                {
                    string? uploader = HttpContext?.User?.Identity?.Name;
                    string url = Request.Headers["Referer"].ToString() + "#context=epi.cms.contentdata:///" + pageId.ToString();
                    api.ReportUsage(fileId, originalContent?.Name, url, uploader, false);
                }
            }
            catch
            {
            }
            return Ok();
        }

        /// <summary>
        /// Imports the file at imageUrl as published media and returns its id, URL and content
        /// reference string. Failures other than SVG parsing come back as 500 with the exception
        /// message.
        /// </summary>
        [HttpGet]
        [Route("[action]")]
        public async Task<IActionResult> Upload(
            string imageUrl,
            string fileName,
            int pageId,
            int fileId,
            int? folderId = 0,
            string? altText = null,
            string? description = null,
            string? photographer = null,
            string? mediaType = null)
        {
            if (!await hasCorrectRole().ConfigureAwait(false)) return Unauthorized();
            try
            {
                // Determine where to save the asset
                var settings = _settingsService.GetSettings();
                var fileNameExtension = System.IO.Path.GetExtension(fileName);

                // Usage reporting runs first and in its own try block, so a reporting error never
                // stops the import. It differs from Report only in asking for an absolute page
                // URL.
                try
                {
                    var api = new LornerixApi(_settingsService);
                    var pageContentLink = new ContentReference(pageId);
                    PageData? pageData = null;
                    IContent? originalContent = null;

                    bool isPage = _contentRepository.TryGet(pageContentLink, out pageData);
                    if (!isPage)
                    {
                        _contentRepository.Get<ContentData>(pageContentLink);
                        originalContent = _contentLoader.Get<IContent>(pageContentLink);
                        isPage = _contentRepository.TryGet(originalContent.ParentLink, out pageData);
                    }

                    if (isPage)
                    {
                        var url = _urlResolver.GetUrl(pageData.ContentLink, pageData.Language.Name, new VirtualPathArguments { ForceCanonical = true, ForceAbsolute = true }) ?? "";
                        string? uploader = HttpContext?.User?.Identity?.Name;
                        api.ReportUsage(fileId, pageData.Name, url, uploader, false);

                    }
                    else
                    {
                        string? uploader = HttpContext?.User?.Identity?.Name;
                        string url = Request.Headers["Referer"] + "#context=epi.cms.contentdata:///" + pageId.ToString();
                        api.ReportUsage(fileId, originalContent?.Name, url, uploader, false);
                    }
                }
                catch (Exception)
                {
                    // Ignore reporting failures
                }


                // Only the value page stores the file in the page's own asset folder, by passing
                // pageId as folderId. Any other non-empty SaveLocation names a folder under the
                // global assets root, and an empty one gives Lornerix.
                var saveLocation = "Lornerix";
                if (settings?.SaveLocation == "page") folderId = pageId;
                else
                {
                    if (!String.IsNullOrEmpty(settings?.SaveLocation)) saveLocation = settings.SaveLocation;
                    folderId = null;
                }

                // Determine preferred media type name from provided mediaType or file extension
                string? preferredMediaType = mediaType?.ToLower() switch
                {
                    LornerixObjectType.Image => typeof(LornerixImageMedia).FullName!.ToLower(),
                    LornerixObjectType.Vector => typeof(LornerixSvgMedia).FullName!.ToLower(),
                    "object" => typeof(LornerixMedia).FullName!.ToLower(),
                    _ => null,
                };

                // determine  the appropriate content type
                Type? supportedType = null;
                // mediaType image, vector or object, in any case, maps to the lowercased full name
                // of the matching Lornerix type. That type is used only if the resolver also lists
                // it for this extension.
                if (preferredMediaType != null)
                {
                    supportedType = _mediaDataResolver.ListAllMatching(fileNameExtension)
                        .FirstOrDefault(x => x.FullName.ToLower() == preferredMediaType);
                }

                // Fallback order: first a type registered for the extension that appears in the
                // allowed list, then any type registered for the extension, else an
                // ApplicationException that the outer catch turns into 500. For example, a .jpg
                // with no mediaType and no AllowedMediaTypes takes the first of the three Lornerix
                // types that the resolver lists for .jpg.
                if (supportedType == null)
                {
                    // some extensions are ambiguous, try to use a type that is compatible with media flow extension
                    List<string> allowedContentMedia = [ typeof(LornerixMedia).FullName!.ToLower(), typeof(LornerixImageMedia).FullName!.ToLower(), typeof(LornerixSvgMedia).FullName!.ToLower() ];
                    // A non-empty AllowedMediaTypes replaces the three Lornerix types instead of
                    // adding to them; names match case-insensitively because both sides are
                    // lowercased.
                    if (settings?.AllowedMediaTypes != null && settings.AllowedMediaTypes.Count > 0)
                    {
                        // If user supplied formats overwrite the default formats.
                        allowedContentMedia = settings.AllowedMediaTypes.Select(s => s.ToLower()).ToList();
                    }
                    
                    supportedType = _mediaDataResolver.ListAllMatching(fileNameExtension).FirstOrDefault(x => allowedContentMedia.Contains(x.FullName.ToLower()));
                    if (supportedType == null)
                    {
                        supportedType = _mediaDataResolver.ListAllMatching(fileNameExtension).FirstOrDefault() ?? throw new ApplicationException("Couldn't locate any media type for extension: '" + fileNameExtension + "'");
                    }
                }

                var contentType = _contentTypeRepository.Load(supportedType);
                // The fallback settings.SaveLocation ?? "page" matters only when folderId has a
                // value, which happens only when SaveLocation was page. With a null folderId,
                // GetOrCreateFolder uses the named global folder.
                var folder = GetOrCreateFolder(_systemDefinition.GlobalAssetsRoot, saveLocation, folderId, settings.SaveLocation ?? "page");

                //Create a new image file
                var file = _contentRepository.GetDefault<MediaData>(folder, contentType.ID);
                file.Name = fileName;

                // Metadata is set only from non-empty arguments, so the values from GetDefault
                // stay when one is omitted. The type checks run in order and the first match wins.
                if (file is LornerixImageMedia imageMedia)
                {
                    if (!string.IsNullOrEmpty(altText)) imageMedia.AltText = altText;
                    if (!string.IsNullOrEmpty(description)) imageMedia.Description = description;
                    if (!string.IsNullOrEmpty(photographer)) imageMedia.Photographer = photographer;
                }
                else if (file is LornerixSvgMedia svgMedia)
                {
                    if (!string.IsNullOrEmpty(altText)) svgMedia.AltText = altText;
                    if (!string.IsNullOrEmpty(description)) svgMedia.Description = description;
                    if (!string.IsNullOrEmpty(photographer)) svgMedia.Photographer = photographer;
                }
                else if (file is LornerixMedia standardMedia)
                {
                    if (!string.IsNullOrEmpty(altText)) standardMedia.AltText = altText;
                    if (!string.IsNullOrEmpty(description)) standardMedia.Description = description;
                    if (!string.IsNullOrEmpty(photographer)) standardMedia.Photographer = photographer;
                }

                //Assign the blob
                var apiHost = new Uri(settings.ApiBaseUrl).Host;
                // Every connection this client opens goes through ConnectPublicAsync, with the
                // host of ApiBaseUrl as the one host allowed to resolve to a non-public address.
                // The client is disposed when the block ends.
                using (var client = new HttpClient(new SocketsHttpHandler { ConnectCallback = (context, token) => ConnectPublicAsync(context, apiHost, token) }))
                {
                    // The whole download is held in memory before it is written to the blob.
                    var contentBytes = await client.GetByteArrayAsync(imageUrl);

                    // Only sanitize SVGs — sanitizing binary files (webp, jpg, png, pdf…) corrupts them
                    if (file is LornerixSvgMedia)
                    {
                        // SVG text is sanitized before storage. A parse failure returns 415 and
                        // nothing is saved, while any other exception reaches the outer 500
                        // handler.
                        try
                        {
                            contentBytes = SvgTool.SanitizeContent(contentBytes);
                        }
                        catch (Exception ex) when (ex is Svg.SvgException || ex is FormatException || ex is System.Xml.XmlException)
                        {
                            return StatusCode(415, new { error = "Invalid or unsupported SVG content" });
                        }
                    }

                    // The blob is created in the media item's own binary container and keeps the
                    // original extension.
                    var blob = _blobFactory.CreateBlob(file.BinaryDataContainer, fileNameExtension);

                    // Disposing the write stream at the end of this using block completes the
                    // write before the blob is attached and the item saved.
                    using (var writeStream = blob.OpenWrite())
                    {
                        writeStream.Write(contentBytes, 0, contentBytes.Length);
                        // close and flush the blob stream into the blob
                    }

                    file.BinaryData = blob;

                    //Save it
                    ContentReference mediaReference = _contentRepository.Save(file, SaveAction.Publish, AccessLevel.Publish);
                    // fileId, fileUrl and contentId are all taken from the reference that Save
                    // returned.
                    var url = _urlResolver.GetUrl(mediaReference);

                    return Ok(new { fileId = mediaReference.ID, fileUrl = url, contentId = mediaReference.ToString() });
                }


            }
            catch (System.Exception ex)
            {
                return StatusCode(500, new { error = ex.Message });
            }
        }

        /// <summary>
        /// Any parse or load failure, including a contentId that does not name media, is answered
        /// with 200 and isLornerix false instead of an error.
        /// </summary>
        [HttpGet]
        [Route("metadata")]
        public async Task<IActionResult> GetMetadata([FromQuery] string contentId)
        {
            if (!await hasCorrectRole().ConfigureAwait(false)) return Unauthorized();
            try
            {
                var contentReference = ContentReference.Parse(contentId);
                var content = _contentRepository.Get<MediaData>(contentReference);
                
                string altText = "";
                string description = "";
                string photographer = "";
                // Stays false for media that is not one of the three Lornerix types; those types
                // are read with nulls turned into empty strings.
                bool supportsMetadata = false;

                if (content is LornerixImageMedia imageMedia)
                {
                    altText = imageMedia.AltText ?? "";
                    description = imageMedia.Description ?? "";
                    photographer = imageMedia.Photographer ?? "";
                    supportsMetadata = true;
                }
                else if (content is LornerixSvgMedia svgMedia)
                {
                    altText = svgMedia.AltText ?? "";
                    description = svgMedia.Description ?? "";
                    photographer = svgMedia.Photographer ?? "";
                    supportsMetadata = true;
                }
                else if (content is LornerixMedia standardMedia)
                {
                    altText = standardMedia.AltText ?? "";
                    description = standardMedia.Description ?? "";
                    photographer = standardMedia.Photographer ?? "";
                    supportsMetadata = true;
                }

                return Ok(new { 
                    isLornerix = supportsMetadata,
                    altText = altText, 
                    description = description,
                    photographer = photographer
                });
            }
            catch
            {
                return Ok(new { isLornerix = false, altText = "", description = "", photographer = "" });
            }
        }

        /// <summary>
        /// Unlike Upload, null fields here overwrite the stored values with empty strings, so a
        /// caller must send every field it wants to keep.
        /// </summary>
        [HttpPost]
        [Route("metadata")]
        public async Task<IActionResult> UpdateMetadata([FromBody] MetadataUpdateRequest request)
        {
            if (!await hasCorrectRole().ConfigureAwait(false)) return Unauthorized();
            try
            {
                var contentReference = ContentReference.Parse(request.ContentId);
                // Content loaded from the repository is read-only, so a writable clone is edited
                // and then published with Save.
                var content = (MediaData)_contentRepository.Get<MediaData>(contentReference).CreateWritableClone();

                if (content is LornerixImageMedia imageMedia)
                {
                    imageMedia.AltText = request.AltText ?? "";
                    imageMedia.Description = request.Description ?? "";
                    imageMedia.Photographer = request.Photographer ?? "";
                }
                else if (content is LornerixSvgMedia svgMedia)
                {
                    svgMedia.AltText = request.AltText ?? "";
                    svgMedia.Description = request.Description ?? "";
                    svgMedia.Photographer = request.Photographer ?? "";
                }
                else if (content is LornerixMedia standardMedia)
                {
                    standardMedia.AltText = request.AltText ?? "";
                    standardMedia.Description = request.Description ?? "";
                    standardMedia.Photographer = request.Photographer ?? "";
                }
                else
                {
                    // Any other media type is refused with 400 before anything is saved.
                    return BadRequest(new { error = "Content is not a Lornerix media type" });
                }

                _contentRepository.Save(content, SaveAction.Publish, AccessLevel.Publish);
                return Ok(new { success = true });
            }
            catch (Exception ex)
            {
                // Parse, load, access and save errors all become 400 with the exception message.
                return BadRequest(new { error = ex.Message });
            }
        }

        /// <summary>
        /// Upper bound on the items handled per LookupMetadata call. Items beyond it are skipped
        /// without notice, so a 250-item request returns 200 results.
        /// </summary>
        private const int MaxMetadataLookupItems = 200;

        [HttpPost]
        [Route("metadata/lookup")]
        public async Task<IActionResult> LookupMetadata([FromBody] MetadataLookupRequest? request)
        {
            if (!await hasCorrectRole().ConfigureAwait(false)) return Unauthorized();
            // A null body or null Items is treated as an empty batch and returns an empty items
            // list.
            var items = request?.Items ?? new List<MetadataLookupItem>();
            var results = new List<object>();
            foreach (var item in items.Take(MaxMetadataLookupItems))
            {
                IContent? content = null;
                try
                {
                    // A resolver exception counts the same as no match.
                    content = _mediaResolver.Resolve(item.ContentId, item.Url);
                }
                catch { }
                // Results come back in request order, each with the caller's Key; contentId drops
                // the version part of the reference.
                if (content != null && LornerixMetadata.TryGet(content, out var meta))
                {
                    results.Add(new
                    {
                        key = item.Key,
                        isLornerix = true,
                        contentId = content.ContentLink.ToReferenceWithoutVersion().ToString(),
                        altText = meta.AltText,
                        description = meta.Description,
                        photographer = meta.Photographer
                    });
                }
                else
                {
                    results.Add(new { key = item.Key, isLornerix = false });
                }
            }
            return Ok(new { items = results });
        }

        /// <summary>
        /// Returns the raw value of one long-string property of a content item, after a read-access
        /// check.
        /// </summary>
        [HttpGet]
        [Route("propertydata")]
        public async Task<IActionResult> PropertyData([FromQuery] int contentId, [FromQuery] string propertyName)
        {
            if (!await hasCorrectRole().ConfigureAwait(false)) return Unauthorized();
            var contentReference = new ContentReference(contentId);
            if (!_contentLoader.TryGet<IContentData>(contentReference, out IContentData? block))
            {
                return NotFound(new { error = "Content not found" });
            }

            // Only content that implements ISecurable is checked against the current principal;
            // other content data gets no check. A denied check gives 403 through Forbid.
            if (block is ISecurable securable && !securable.GetSecurityDescriptor().HasAccess(_principalAccessor.Principal, AccessLevel.Read))
            {
                return Forbid();
            }

            var property = block?.Property[propertyName];
            if (property == null)
            {
                return NotFound(new { error = "Property not found" });
            }

            // A property of any type other than PropertyLongString, or one with no value, gives an
            // empty JSON object.
            var value = (property as PropertyLongString)?.Value;
            if (value == null)
            {
                return Ok(new { });
            }

            // Serializing the string produces a JSON string literal. A stored value such as
            // {"a":1} is therefore sent as one quoted, escaped string, and the client must parse
            // it twice.
            var jsonValue = JsonSerializer.Serialize(value);
            return Content(jsonValue, "application/json");
        }

        /// <summary>
        /// Resolves the folder for a new media item. Without a folderId, or with 0, it finds a
        /// child of parentFolder named folderName by exact, case-sensitive match, or creates and
        /// publishes one. With saveLocation page, folderId is a content id whose asset folder is
        /// used, falling back to the named folder. Any other saveLocation treats folderId itself as
        /// the folder's id.
        /// </summary>
        private ContentReference GetOrCreateFolder(ContentReference parentFolder, string folderName, int? folderId, string saveLocation = "")
        {
            // Upload with SaveLocation page and pageId 0 also lands here, since 0 is handled like
            // a missing id, and the file goes to the named global folder.
            if (!folderId.HasValue || folderId == 0)
            {
                var folder = _contentRepository.GetChildren<ContentFolder>(parentFolder).FirstOrDefault(f => f.Name == folderName);
                if (folder != null) return folder.ContentLink;
                // Create a new folder
                var folderNew = _contentRepository.GetDefault<ContentFolder>(parentFolder);
                folderNew.Name = folderName;
                _contentRepository.Save(folderNew, SaveAction.Publish, AccessLevel.Publish);
                return folderNew.ContentLink;
            }
            if (saveLocation == "page")
            {
                var contentLink = new ContentReference((int)folderId);
                var page = _contentRepository.Get<IContent>(contentLink);
                var pageFolder = _contentAssetHelper.GetOrCreateAssetFolder(page.ContentLink);
                if (pageFolder != null) return pageFolder.ContentLink;
                // fall back to global Lornerix folder
                var folder = _contentRepository.GetChildren<ContentFolder>(parentFolder).FirstOrDefault(f => f.Name == folderName);
                if (folder != null) return folder.ContentLink;
                var folderNew = _contentRepository.GetDefault<ContentFolder>(parentFolder);
                folderNew.Name = folderName;
                _contentRepository.Save(folderNew, SaveAction.Publish, AccessLevel.Publish);
                return folderNew.ContentLink;
            }
            else
            {
                return new ContentReference((int)folderId);
            }
        }

        /// <summary>
        /// Connects a download only to a public address, or to the host of the library's own API
        /// (ApiBaseUrl), so that imageUrl cannot reach this server or its network. The address that
        /// is connected to is the one checked, so host names and redirects cannot get round it.
        /// </summary>
        private static async ValueTask<Stream> ConnectPublicAsync(SocketsHttpConnectionContext context, string trustedHost, CancellationToken token)
        {
            var host = context.DnsEndPoint.Host;
            var addresses = await Dns.GetHostAddressesAsync(host, token).ConfigureAwait(false);
            // The trusted-host test compares names. When host equals the ApiBaseUrl host, the
            // first resolved address is used whatever it is; otherwise the first address that
            // passes IsPublic is used, and if none does, the request fails.
            var address = addresses.FirstOrDefault(a => string.Equals(host, trustedHost, StringComparison.OrdinalIgnoreCase) || IsPublic(a))
                ?? throw new HttpRequestException("Downloading from '" + host + "' is not allowed");
            var socket = new Socket(SocketType.Stream, ProtocolType.Tcp) { NoDelay = true };
            try
            {
                await socket.ConnectAsync(address, context.DnsEndPoint.Port, token).ConfigureAwait(false);
                // On success the stream owns the socket and closes it with itself; on failure the
                // socket is disposed here and the error rethrown.
                return new NetworkStream(socket, ownsSocket: true);
            }
            catch
            {
                socket.Dispose();
                throw;
            }
        }

        /// <summary>
        /// False for loopback, private, link-local, shared, multicast and unspecified addresses.
        /// </summary>
        private static bool IsPublic(IPAddress address)
        {
            if (address.IsIPv4MappedToIPv6) address = address.MapToIPv4();
            if (IPAddress.IsLoopback(address) || address.IsIPv6LinkLocal || address.IsIPv6SiteLocal || address.IsIPv6UniqueLocal || address.IsIPv6Multicast) return false;
            var bytes = address.GetAddressBytes();
            // For IPv6, only the unspecified address :: is rejected once the checks above have
            // passed.
            if (bytes.Length == 16) return !address.Equals(IPAddress.IPv6Any);
            // Rejected IPv4 ranges are 0/8, 10/8, 127/8, 224 and above, 169.254/16, 172.16/12,
            // 192.168/16 and 100.64/10. The masks test the second byte: 172.20.x.x gives 20 & 0xF0
            // = 16 and is rejected, 172.32.x.x gives 32 and passes, and 100.100.x.x gives 100 &
            // 0xC0 = 64 and is rejected.
            return !(bytes[0] == 0 || bytes[0] == 10 || bytes[0] == 127 || bytes[0] >= 224
                || (bytes[0] == 169 && bytes[1] == 254) || (bytes[0] == 172 && (bytes[1] & 0xF0) == 16)
                || (bytes[0] == 192 && bytes[1] == 168) || (bytes[0] == 100 && (bytes[1] & 0xC0) == 64));
        }
    }

    /// <summary>
    /// JSON body for POST metadata; a null field clears the stored value.
    /// </summary>
    public class MetadataUpdateRequest
    {
        /// <summary>
        /// Parsed by UpdateMetadata with ContentReference.Parse; a value that does not parse leads
        /// to 400.
        /// </summary>
        public string ContentId { get; set; } = string.Empty;
        public string? AltText { get; set; }
        public string? Description { get; set; }
        public string? Photographer { get; set; }
    }

    /// <summary>
    /// JSON body for POST metadata/lookup; only the first 200 Items are handled.
    /// </summary>
    public class MetadataLookupRequest
    {
        public List<MetadataLookupItem>? Items { get; set; }
    }

    public class MetadataLookupItem
    {
        /// <summary>
        /// Returned unchanged with the result for this item.
        /// </summary>
        public string? Key { get; set; }
        /// <summary>
        /// ContentId and Url are both handed to the resolver as they are, even when null.
        /// </summary>
        public string? ContentId { get; set; }
        public string? Url { get; set; }
    }
}
