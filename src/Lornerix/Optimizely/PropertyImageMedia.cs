/*
 * Keeps a chosen media-bank image as JSON in a long-string property and exposes it as
 * LornerixImageMediaData, with the MFImageSelector hint choosing the editor. Writes through Value
 * normalize any input to JSON text. Each read deserializes that text afresh, so a fresh object
 * comes back every time. SaveData hands the stored text to the CMS.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using EPiServer.Core;
using EPiServer.DataAnnotations;
using EPiServer.Framework.DataAnnotations;
using Lornerix.Optimizely.Models;
using Lornerix.Optimizely.Utility;

namespace Lornerix.Optimizely;

[PropertyDefinitionType(
    DisplayName = "LornerixImage",
    Description = "Property for Lornerix images",
    GUID = "87dff2cb-445b-41b6-972b-6ef4872c1c8d"
)]
[EditorHint(UIHint.MFImageSelector)]
public class PropertyImageMedia : PropertyLongString
{
    /// <summary>
    /// Tells the CMS that Value yields LornerixImageMediaData even though the data underneath is a
    /// string.
    /// </summary>
    public override Type PropertyValueType => typeof(LornerixImageMediaData);

    public override object Value
    {
        [return: MaybeNull]
        get
        {
            // Blank stored text stands for no image and returns null without calling the parser.
            if (base.Value is not string json || string.IsNullOrWhiteSpace(json))
            {
                return null;
            }

            return JsonSerializer.Deserialize<LornerixImageMediaData>(json, LornerixJson.Options);
        }
        set 
        {
            LornerixImageMediaData dataValue = value as LornerixImageMediaData;

            if (dataValue == null)
            {
                if (value is string stringVal)
                {
                    // The string goes in verbatim. A malformed string only shows up when the next
                    // read tries to parse it.
                    base.Value = stringVal;
                }
                // If the value is another MediaData type, serialize it to json before storing
                else if (value != null)
                {
                    // Any other non-null object is serialized as it is. Its JSON must therefore
                    // fit the LornerixImageMediaData shape for the getter to read it back.
                    base.Value = JsonSerializer.Serialize(value, LornerixJson.Options);
                } 
                else {
                    base.Value = null;
                }
                
                return;
            }
            else
            {
                // If the value is MediaData, serialize it to json before storing
                base.Value = JsonSerializer.Serialize(dataValue, LornerixJson.Options);
                return;
            }
        }
    }

    public override object? SaveData()
    {
        // Returns the stored JSON string, which is the same text the getter parses.
        return LongString;
    }
}
