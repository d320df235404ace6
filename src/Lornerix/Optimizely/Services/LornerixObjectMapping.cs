/*
 * Builds the stored media object from one picker selection and, for non-video files, the asset
 * service result. Fields shared by all types are copied first, then the base type picks a branch.
 * Videos must carry a media id and get embed settings, with nulls turned into empty strings and an
 * empty file URL. Every other type, including a null base type, must come with an asset result
 * that supplies the file id, URL, source and CDN data.
 */
using System;
using System.Linq;
using Lornerix.Optimizely.Models;

namespace Lornerix.Optimizely.Services
{
    public static class LornerixObjectMapping
    {
        public static LornerixObject ToLornerixObject(LornerixSelectedFile file, LornerixAssetResult? asset)
        {
            var lornerixObject = new LornerixObject
            {
                MediaId = file.MediaId,
                SelectedId = file.Id,
                SelectedFolder = file.FolderId,
                IsLornerixAsset = file.IsLornerixAsset,
                AltText = file.AltText,
                Description = file.Description,
                Photographer = file.Photographer,
                Filename = file.Filename,
                Filetype = file.Filetype,
                FileType = file.Type,
                Type = file.Basetype ?? string.Empty,
                Filesize = file.Filesize,
                CanvasWidth = file.CanvasWidth,
                CanvasHeight = file.CanvasHeight,
                IsCropped = file.IsCropped,
                CropCoordinates = file.CropCoordinates,
                CropWidth = file.CropWidth,
                CropHeight = file.CropHeight,
                CropFormat = file.CropFormat,
                CustomFields = file.CustomFields?.ToList()
            };

            // Case-insensitive, so "Video" matches; a null Basetype fails this test and takes the
            // asset branch.
            if (string.Equals(file.Basetype, "video", StringComparison.OrdinalIgnoreCase))
            {
                if (string.IsNullOrEmpty(file.MediaId))
                {
                    throw new ArgumentException("A video file needs a mediaId.", nameof(file));
                }

                // Only videos get empty-string defaults for these texts; other types keep any
                // nulls copied above.
                lornerixObject.AltText = file.AltText ?? string.Empty;
                lornerixObject.Description = file.Description ?? string.Empty;
                lornerixObject.Photographer = file.Photographer ?? string.Empty;
                lornerixObject.ResourceId = file.CdnResourceId;
                lornerixObject.EmbedCode = file.EmbedCode ?? string.Empty;
                lornerixObject.EmbedType = file.EmbedMethod ?? string.Empty;
                lornerixObject.AutoPlay = file.AutoPlay;
                lornerixObject.StartAt = file.StartTime;
                lornerixObject.FileUrl = string.Empty;
            }
            else
            {
                if (asset == null)
                {
                    throw new ArgumentNullException(nameof(asset), $"A {file.Basetype} file needs the result of UseAsync.");
                }

                lornerixObject.EmbedType = null;
                // The selection's resource id is kept only when the asset result has CDN data;
                // otherwise it is cleared.
                lornerixObject.ResourceId = asset.Cdn == null ? null : file.CdnResourceId;
                lornerixObject.Width = file.Width;
                lornerixObject.Height = file.Height;
                lornerixObject.FileId = asset.FileId;
                lornerixObject.FileUrl = asset.FileUrl;
                lornerixObject.Source = asset.Source;
                lornerixObject.Cdn = asset.Cdn;
                // The start offset applies to video only, so other types store 0 whatever the
                // selection holds.
                lornerixObject.StartAt = 0;
            }

            return lornerixObject;
        }
    }
}
