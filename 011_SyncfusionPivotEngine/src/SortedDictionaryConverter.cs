/*
 * Converts a SortedDictionary of int to int to and from a JSON object whose property names and
 * values are both decimal strings. For example, keys 1 and 3 mapped to 5 and 2 are written as
 * {"1":"5","3":"2"}. Read parses the same shape back, and the keys come out in ascending order
 * because the dictionary keeps them sorted.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Globalization;

#endregion
namespace Syncfusion.Pivot.Engine
{
    public class SortedDictionaryConverter : JsonConverter<SortedDictionary<int, int>>
    {
        /// <summary>
        /// Reads the current JSON token value from the source as a nullable string and advances the reader to the next token.
        /// </summary>
        /// <param name="reader">The Utf8JsonReader to read from</param>
        /// <param name="typeToConvert">The type of the object to convert</param>
        /// <param name="options">An object that specifies serialization options to use</param>
        public override SortedDictionary<int, int> Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            // The reader must be positioned on the opening brace; any other token is rejected.
            if (reader.TokenType != JsonTokenType.StartObject)
            {
                throw new JsonException();
            }

            SortedDictionary<int, int> dictionary = new SortedDictionary<int, int>();

            // Each pass consumes one property name and then one value, stopping at the closing
            // brace.
            while (reader.Read())
            {
                if (reader.TokenType == JsonTokenType.EndObject)
                {
                    return dictionary;
                }

                // Get the key.
                string key = reader.GetString();

                int numberKey;
                // A property name that is not an integer, such as "a", fails with a message that
                // includes the key.
                if (!int.TryParse(key,out numberKey))
                {
                    throw new JsonException($"Unable to convert \"{key}\" to System.Int32 data type.");
                }

                // Get the value.
                reader.Read();
                // The value is read with GetString, so it must be a JSON string as Write produces;
                // a numeric token makes GetString throw. A duplicate key makes Add throw.
                dictionary.Add(numberKey, System.Convert.ToInt32(reader.GetString(), CultureInfo.InvariantCulture));
            }

            // This is reached only when the input runs out before the closing brace.
            throw new JsonException($"Error occured. Class Name: Syncfusion.Blazor.PivotView.Internal.CustomConverter");
        }

        /// <summary>
        /// Writes a UTF8-encoded JSON string value
        /// </summary>
        /// <param name="writer">The Utf8JsonWriter to write to</param>
        /// <param name="value">The value to be written as a UTF-8-encoded JSON string</param>
        /// <param name="options">An object that specifies serialization options to use</param>
        public override void Write(Utf8JsonWriter writer, SortedDictionary<int, int> value, JsonSerializerOptions options)
        {
            writer?.WriteStartObject();
            // A null dictionary is written as an empty object.
            if (value != null)
            {
                foreach (var item in value)
                {
                    // Invariant culture keeps the digits and minus sign identical whatever the
                    // current culture, so Read can parse them back.
                    writer.WriteString(item.Key.ToString(CultureInfo.InvariantCulture), item.Value.ToString(CultureInfo.InvariantCulture));
                }
            }
            writer.WriteEndObject();
        }
    }
}
