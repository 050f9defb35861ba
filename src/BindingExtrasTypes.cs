using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// The `standard` binding type only contains one string value (the system path)
/// This is converted to an `Action` (ie: a `Binding` with `type = standard` bound to a specific `action` value)
/// </summary>
public class ActionBindingJsonConverter : JsonConverter<Binding>
{
    public override bool CanWrite => false; // converts later, not a one-to-one mapping

    public override void WriteJson(JsonWriter writer, Binding binding, JsonSerializer serializer)
    {
    }

    public override Binding ReadJson(JsonReader reader, Type objectType, Binding existingValue, bool hasExistingValue, JsonSerializer serializer)
    {
        return reader.TokenType == JsonToken.String ? Binding.ForStandard((string)reader.Value ?? "") : null;
    }
}

/// <summary>
/// Binding deserializer
/// Mildly annoying due to the fact that some properties have different `Type`s depending on their context
/// Different binding types:
///  - new           = a binding that has not been assigned yet
///  - standard      = just an OpenXR action
///  - keyboard      = keyboard scancodes, stored as a hex string
///  - scale_set     = request to set the global scale of inputs to a given value
///  - scale_adjust  = request to alter the global scale of inputs by an amount
/// </summary>
public class BindingJsonConverter : JsonConverter<Binding>
{
    private static void TryParseHexStringToBytes(string hexString, out List<byte> bytes)
    {
        bytes = new List<byte>();
        if (hexString == null)
            return;
        // verify that the hex string is even and therefore similar to a byte array.
        if (hexString.Length % 2 != 0) return;
        var tempBytes = new List<byte>();
        // loop for each 2 bytes, and try to convert them into one byte.
        for (var i = 0; i < hexString.Length; i += 2)
        {
            if (!byte.TryParse(hexString.Substring(i, 2),
                    NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var b))
                return;
            tempBytes.Add(b);
        }

        bytes = tempBytes;
    }
    
    private static string BytesToHexString(List<byte> bytes)
    {
        var sb = new StringBuilder(bytes.Count * 2);
        foreach (var b in bytes)
        {
            sb.Append(b.ToString("X2")); // X2 = byte -> hex string in caps
        }
        return sb.ToString();
    }
    
    private static bool TryWriteBindingStart(JsonWriter writer, BindingType type, ulong flags)
    {
        var typeStr = type switch {
            BindingType.New => "new",
            BindingType.Standard => "standard",
            BindingType.Keyboard => "keyboard",
            BindingType.ScaleSet => "scale_set",
            BindingType.ScaleAdjust => "scale_adjust",
            _ => null,
        };

        if (typeStr == null)
            return false;

        writer.WriteStartObject();
        writer.WritePropertyName("type");
        writer.WriteValue(typeStr);
        writer.WritePropertyName("flags");
        writer.WriteValue(flags);
        
        return true;
    }
    
    public override void WriteJson(JsonWriter writer, Binding binding, JsonSerializer serializer)
    {
        if (binding == null) return;
        if (!TryWriteBindingStart(writer, binding.type, binding.flags)) return;
        switch (binding.type)
        {
            case BindingType.Standard:
                writer.WritePropertyName("action");
                writer.WriteValue(binding.action);
                break;
            
            case BindingType.Keyboard:
                writer.WritePropertyName("scancodes");
                writer.WriteValue(BytesToHexString(binding.scancodes ?? new List<byte>()));
                break;
            
            case BindingType.ScaleSet:
            case BindingType.ScaleAdjust:
                writer.WritePropertyName("value");
                writer.WriteValue(binding.value);
                break;

            case BindingType.New:
            case BindingType.Unknown:
            default:
                // nothing to flush
                break;
        }
        writer.WriteEndObject();
    }

    public override Binding ReadJson(JsonReader reader, Type objectType, Binding existingValue, bool hasExistingValue, JsonSerializer serializer)
    {
               
        if (reader.TokenType != JsonToken.StartObject) return null;
        
        var bindingType = BindingType.Unknown;
        var flags = 0ul;
                
        string bindingAction = null;
        List<byte> bindingScancodesList = null;
        float? bindingValue = null;

        var lastKeyName = null as string;
        
        // loop until end of binding, since we're about to yeet it anyway its easiest to just parse all optionals
        while (reader.TokenType != JsonToken.EndObject)
        {
            switch (reader.TokenType)
            {
                case JsonToken.PropertyName:
                    lastKeyName = (reader.Value as string)?.ToLower();
                    break;

                case JsonToken.Float:
                    if (lastKeyName == "value")
                        bindingValue = reader.Value switch {
                          float f => f,
                          double d => (float) d,
                          _ => 0f,
                        };
                    break;

                case JsonToken.Integer:
                    if (lastKeyName == "flags")
                        flags = (ulong?) (reader.Value as long?) ?? 0;
                    else if (lastKeyName == "value")
                        bindingValue = (reader.Value as long?) ?? 0;
                    break;

                case JsonToken.String:
                    switch (lastKeyName)
                    {
                        case "type":
                            bindingType = (reader.Value as string)?.ToLower() switch
                            {
                                "new" => BindingType.New,
                                "standard" => BindingType.Standard,
                                "keyboard" => BindingType.Keyboard,
                                "scale_set" => BindingType.ScaleSet,
                                "scale_adjust" => BindingType.ScaleAdjust,
                                _ => BindingType.Unknown
                            };
                            break;

                        case "action":
                            bindingAction = reader.Value as string;
                            break;

                        case "scancodes":
                            TryParseHexStringToBytes((reader.Value as string) ?? "", out bindingScancodesList);
                            break;
                    }

                    break;
            }
            reader.Read();
        }
        
        return bindingType switch {
            BindingType.New => Binding.ForNew().WithFlags(flags),
            BindingType.Standard when bindingAction != null => Binding.ForStandard(bindingAction).WithFlags(flags),
            BindingType.Keyboard when bindingScancodesList != null => Binding.ForKeyboard(bindingScancodesList).WithFlags(flags),
            BindingType.ScaleSet when bindingValue != null => Binding.ForScaleSet((float) bindingValue).WithFlags(flags),
            BindingType.ScaleAdjust when bindingValue != null => Binding.ForScaleAdjust((float) bindingValue).WithFlags(flags),
            BindingType.Unknown => null,
            // invalid Standard/Keyboard/ScaleSet/ScaleAdjust means nothing finished parsing
            _ => null,
        };
    }
}
