/*
 * Converts a nullable DeviceType to and from its number written as a JSON string; writing uses
 * format "d", so ReadJson can parse the output back.
 */
using Newtonsoft.Json;

using common_gear_lib_api.src.Enumerators;

namespace common_gear_lib_api.src.Helpers;

internal class DeviceTypeConverter : JsonConverter<DeviceType?>
{
    public override DeviceType? ReadJson(JsonReader reader, Type objectType, DeviceType? existingValue, bool hasExistingValue, JsonSerializer serializer)
    {
        if (reader.TokenType == JsonToken.String)
        {
            // Enum.ToObject does not check for defined members, so any parsed integer becomes a
            // DeviceType. Non-numeric strings and non-string tokens yield null.
            if (int.TryParse(reader.Value!.ToString(), out var number))
                return (DeviceType)Enum.ToObject(typeof(DeviceType), number);
        }
        return null;
    }

    public override void WriteJson(JsonWriter writer, DeviceType? value, JsonSerializer serializer)
    {
        writer.WriteValue(value.HasValue ? value.Value.ToString("d") : null);
    }
}
