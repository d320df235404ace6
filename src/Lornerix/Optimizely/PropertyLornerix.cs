/*
 * Stores an asset picked from the media bank as JSON text inside a long-string CMS property and
 * hands it back as a LornerixObject. The Value setter turns whatever it receives into that text.
 * The getter parses the text again on every read. SaveData persists the raw text, so writes and
 * reads must agree on LornerixJson.Options.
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
    DisplayName = "Lornerix",
    Description = "A property for Lornerix",
    GUID = "41723a4f-08fa-4653-924d-bb0cac7de8e5"
)]
[EditorHint(UIHint.MFSelector)]
public class PropertyLornerix : PropertyLongString
{
    public override Type PropertyValueType => typeof(LornerixObject);

    public override object Value
    {
        [return: MaybeNull]
        get
        {
            // Null, empty or whitespace text means no asset. A stored "  " therefore reads back as
            // null instead of reaching the parser, which would throw on it.
            if (base.Value is not string json || string.IsNullOrWhiteSpace(json))
            {
                return null;
            }

            return JsonSerializer.Deserialize<LornerixObject>(json, LornerixJson.Options);
        }
        set 
        {
            LornerixObject objectValue = value as LornerixObject;

            if (objectValue == null)
            {
                // A string is kept unchanged and not parsed here, so it must already be JSON in
                // the LornerixObject shape for later reads to work.
                if (value is string stringVal)
                {
                    base.Value = stringVal;
                }
                // If the value is another Media type, serialize it to json before storing
                else if (value != null)
                {
                    base.Value = JsonSerializer.Serialize(value, LornerixJson.Options);
                } 
                else {
                    // Null clears the stored text, so the getter returns null afterwards.
                    base.Value = null;
                }
                
                return;
            }
            else
            {
                // If the value is LornerixObject, serialize it to json before storing
                base.Value = JsonSerializer.Serialize(objectValue, LornerixJson.Options);
                return;
            }
        }
    }

    public override object? SaveData()
    {
        // Persists the JSON text itself, not the deserialized object that Value returns.
        return LongString;
    }
}
