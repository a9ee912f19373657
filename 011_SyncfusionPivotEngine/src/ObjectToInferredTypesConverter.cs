/*
 * Reads a JSON value bound to an object-typed target as a concrete CLR value instead of a
 * JsonElement, choosing the type from the token kind. Objects, arrays and any other token kinds
 * become a detached JsonElement. Write serializes by the runtime type, so the inferred values go
 * back out in their natural JSON form.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Syncfusion.Pivot.Engine
{
    /// <summary>
    /// Provides to perform detection of object type of the provided object for de-serialization.
    /// </summary>
    public class ObjectToInferredTypesConverter : JsonConverter<object>
    {
        /// <summary>
        /// Reads the current JSON token value from the source as a nullable string and advances the reader to the next token.
        /// </summary>
        /// <param name="reader">The Utf8JsonReader to read from</param>
        /// <param name="typeToConvert">The type of the object to convert</param>
        /// <param name="options">An object that specifies serialization options to use</param>
        public override object Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
        switch (reader.TokenType)
        {
        case JsonTokenType.True:
            return true;
        case JsonTokenType.False:
            return false;
        case JsonTokenType.Number:
            // Whole numbers that fit in a long come back as long, for example 42 gives 42L;
            // fractions or values beyond the long range, such as 42.5, come back as double.
            if (reader.TryGetInt64(out long longValue)){
                return longValue;
            }
            return reader.GetDouble();
        case JsonTokenType.String:
            // Only strings that parse as an ISO 8601 date-time become DateTime; every other string
            // stays a string.
            if (reader.TryGetDateTime(out DateTime dateTimeValue)){
                return dateTimeValue;
            }
            return reader.GetString();
        default:
            {
                // Use JsonElement as fallback.
                JsonDocument document = JsonDocument.ParseValue(ref reader);
                // Clone gives an element that no longer depends on the parsed document's buffer.
                return document.RootElement.Clone();
            }
        }
        }

        /// <summary>
        /// Writes a UTF8-encoded JSON string value
        /// </summary>
        /// <param name="writer">The Utf8JsonWriter to write to</param>
        /// <param name="objectToWrite">The value to be written as a UTF-8-encoded JSON string</param>
        /// <param name="options">An object that specifies serialization options to use</param>
        public override void Write(Utf8JsonWriter writer, object objectToWrite, JsonSerializerOptions options)
        {
            // Passing the runtime type rather than object serializes the actual type's members
            // instead of resolving back to this converter.
            JsonSerializer.Serialize(writer, objectToWrite, objectToWrite.GetType(), options);
        }
    }
}
