/*
 * Holds a selected SVG file from the media bank as JSON text in a long-string property and returns
 * it typed as LornerixSvgMediaData. The setter accepts typed data, raw strings or other objects
 * and reduces each to text. The getter rebuilds the object from that text on every call. SaveData
 * persists the text, and the MFSvgSelector hint picks the editor.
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
    DisplayName = "LornerixSvgFile",
    Description = "Property for Lornerix SVG files",
    GUID = "14a0fd67-2f77-4ee7-a57c-ff61f948b608"
)]
[EditorHint(UIHint.MFSvgSelector)]
public class PropertySvgMedia : PropertyLongString
{
    public override Type PropertyValueType => typeof(LornerixSvgMediaData);

    public override object Value
    {
        [return: MaybeNull]
        get
        {
            // Empty or whitespace-only text yields null, because the parser would reject it. For
            // example, "" reads back as null.
            if (base.Value is not string json || string.IsNullOrWhiteSpace(json))
            {
                return null;
            }

            return JsonSerializer.Deserialize<LornerixSvgMediaData>(json, LornerixJson.Options);
        }
        set 
        {
            LornerixSvgMediaData dataValue = value as LornerixSvgMediaData;

            if (dataValue == null)
            {
                if (value is string stringVal)
                {
                    // Strings are treated as ready-made JSON and stored without any check.
                    base.Value = stringVal;
                }
                // If the value is another MediaData type, serialize it to json before storing
                else if (value != null)
                {
                    // Objects of other types become JSON here and are later read back as SVG data,
                    // so their fields need matching names.
                    base.Value = JsonSerializer.Serialize(value, LornerixJson.Options);
                } 
                else {
                    // Setting null wipes the stored text, so the next read returns null.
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
        // Persists the raw JSON text rather than a LornerixSvgMediaData instance.
        return LongString;
    }
}
