/*
 * Registers how the editing UI edits library-backed properties. The first descriptor replaces the
 * default editor for ContentReference properties with the "image" UI hint. It swaps in a custom
 * client editor and passes that editor the content types it may accept. The other three
 * descriptors each bind one picker data type, through the same UI hint its EditorHint attribute
 * names, to a client-side selector module.
 */
using EPiServer.Core;
using EPiServer.Shell.ObjectEditing;
using EPiServer.Shell.ObjectEditing.EditorDescriptors;
using Lornerix.Optimizely.Models;
using Lornerix.Optimizely.Models.Media;
using System;
using System.Collections.Generic;

namespace Lornerix.Optimizely.Descriptors
{
    /// <summary>
    /// OverrideDefault makes this descriptor replace the built-in one for image-hinted content
    /// references instead of combining with it.
    /// </summary>
    [EditorDescriptorRegistration(
        TargetType = typeof(ContentReference), UIHint = "image", 
        EditorDescriptorBehavior = EditorDescriptorBehavior.OverrideDefault
    )]
    public class CustomImageSelectorDescriptor : EditorDescriptor
    {
        public override void ModifyMetadata(ExtendedMetadata metadata, IEnumerable<Attribute> attributes)
        {
            ClientEditingClass = "lornerix/Editors/contentReferenceEditor";

            base.ModifyMetadata(metadata, attributes);

            // The same lower-case type list feeds the allowed, accepted and drag-and-drop
            // settings, so all three checks admit the same content.
            var types = new string[] { "episerver.core.icontentdata", "episerver.core.imagedata" };

            metadata.EditorConfiguration["allowedTypes"] = types;
            metadata.EditorConfiguration["accept"] = types;
            metadata.EditorConfiguration["allowedDndTypes"] = types;
            // A plain flag that the client editor module reads from its editor configuration.
            metadata.EditorConfiguration["addMfMenuItem"] = true;
        }
    }

    [EditorDescriptorRegistration(
       TargetType = typeof(LornerixImageMediaData), UIHint = "MFImageSelector"
    )]
    public class LornerixImageEditorDescriptor : EditorDescriptor
    {
        /// <summary>
        /// Setting the module in the constructor applies it to every property that matches this
        /// target type and UI hint.
        /// </summary>
        public LornerixImageEditorDescriptor() 
        {
            ClientEditingClass = "lornerix/Editors/imageSelector";
        }
    }

    [EditorDescriptorRegistration(
       TargetType = typeof(LornerixSvgMediaData), UIHint = "MFSVGSelector"
    )]
    public class LornerixSvgEditorDescriptor : EditorDescriptor
    {
        public LornerixSvgEditorDescriptor()
        {
            ClientEditingClass = "lornerix/Editors/svgSelector";
        }
    }

    [EditorDescriptorRegistration(
       TargetType = typeof(LornerixVideoMediaData), UIHint = "MFVideoSelector"
    )]
    public class LornerixVideoEditorDescriptor : EditorDescriptor
    {
        public LornerixVideoEditorDescriptor()
        {
            ClientEditingClass = "lornerix/Editors/videoSelector";
        }
    }
}
