using System;
using Newtonsoft.Json;

namespace ZenlaNor.Helpers
{
    /// <summary>
    /// Writes an enum as its name and reads either its name (any case) or its number. A value that
    /// names no member reads as the enum's default.
    /// </summary>
    public class EnumJsonConverter<T> : JsonConverter<T> where T : struct, Enum
    {
        public override void WriteJson(JsonWriter writer, T value, JsonSerializer serializer)
        {
            writer.WriteValue(value.ToString());
        }

        public override T ReadJson(JsonReader reader, Type objectType, T existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            var text = reader.Value?.ToString();
            if (string.IsNullOrWhiteSpace(text))
                return default;

            if (Enum.TryParse(text.Trim(), true, out T value) && Enum.IsDefined(typeof(T), value))
                return value;

            return default;
        }
    }
}
