/*
 * Lets a string property accept JSON numbers as well as strings, and always writes it back as a
 * JSON string.
 */
using System.Text.Json.Serialization;
using System.Text.Json;

namespace Frontend.Web.Converters
{
    public class StringConverter : JsonConverter<string>
    {
        public override string Read( ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options )
        {
            if (reader.TokenType == JsonTokenType.Number)
            {
                // For example, 42 becomes "42"; a number outside Int32 or with a fraction makes
                // GetInt32 throw.
                return reader.GetInt32().ToString();
            }
            return reader.GetString();
        }

        public override void Write( Utf8JsonWriter writer, string value, JsonSerializerOptions options )
        {
            writer.WriteStringValue( value );
        }
    }
}
