/*
 * Saves a picked media-bank video as JSON text in a long-string property and gives it back as
 * LornerixVideoMediaData. Whatever is assigned to Value is reduced to text first. Reading Value
 * parses that text each time with LornerixJson.Options. SaveData persists the same text, and the
 * MFVideoSelector hint selects the editor.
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
    DisplayName = "LornerixVideo",
    Description = "Property for Lornerix video files",
    GUID = "647700c4-327b-41a1-a559-1a0f286ac68c"
)]
[EditorHint(UIHint.MFVideoSelector)]
public class PropertyVideoMedia : PropertyLongString
{
    public override Type PropertyValueType => typeof(LornerixVideoMediaData);

    public override object Value
    {
        [return: MaybeNull]
        get
        {
            // No text, or only whitespace, means no video. In that case null is returned before
            // parsing, so a blank value never reaches the parser.
            if (base.Value is not string json || string.IsNullOrWhiteSpace(json))
            {
                return null;
            }

            return JsonSerializer.Deserialize<LornerixVideoMediaData>(json, LornerixJson.Options);
        }
        set 
        {
            LornerixVideoMediaData dataValue = value as LornerixVideoMediaData;

            if (dataValue == null)
            {
                if (value is string stringVal)
                {
                    // A string is assumed to be video JSON already and is stored exactly as given.
                    base.Value = stringVal;
                }
                // If the value is another MediaData type, serialize it to json before storing
                else if (value != null)
                {
                    // Non-null values of other types are serialized, so reading them back depends
                    // on their JSON matching LornerixVideoMediaData.
                    base.Value = JsonSerializer.Serialize(value, LornerixJson.Options);
                } 
                else {
                    // A null assignment empties the property, so Value then reads as null.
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
        // Persists the JSON string that the getter deserializes.
        return LongString;
    }
}
