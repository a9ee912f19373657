/*
 * Serializes doubles as JSON numbers, except NaN and the two infinities, which a JSON number
 * cannot hold. Those are written as the strings NaN, Infinity and -Infinity, and Read maps exactly
 * these strings back. For example, PositiveInfinity is written as "Infinity" and reads back as
 * PositiveInfinity.
 */
#region Namespaces

using System;
using System.Text.Json;
using System.Text.Json.Serialization;

#endregion

namespace Syncfusion.Pivot.Engine
{
    public class DoubleConverter : JsonConverter<double>
    {
        private const string NAN = "NaN";

        private const string POSITIVE_INFINITY = "Infinity";

        private const string NEGATIVE_INFINITY = "-Infinity";

        /// <summary>
        ///  Reads the current JSON token value from the source as a nullable string and advances the reader to the next token.
        /// </summary>
        /// <param name="reader">The Utf8JsonReader to read from</param>
        /// <param name="typeToConvert">The type of the object to convert</param>
        /// <param name="options">An object that specifies serialization options to use</param>
        public override double Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            // Matching is exact and case-sensitive, so a string such as "nan" falls through to
            // GetDouble, which throws on a string token.
            if (reader.TokenType == JsonTokenType.String && reader.GetString() == NAN)
            {
                return double.NaN;
            }
            else if (reader.TokenType == JsonTokenType.String && reader.GetString() == POSITIVE_INFINITY)
            {
                return double.PositiveInfinity;
            }
            else if (reader.TokenType == JsonTokenType.String && reader.GetString() == NEGATIVE_INFINITY)
            {
                return double.NegativeInfinity;
            }
            // Ordinary numeric tokens are read here.
            return reader.GetDouble();
        }
        /// <summary>
        /// Writes a UTF8-encoded JSON string value
        /// </summary>
        /// <param name="writer">The Utf8JsonWriter to write to</param>
        /// <param name="value">The value to be written as a UTF-8-encoded JSON string</param>
        /// <param name="options">An object that specifies serialization options to use</param>
        public override void Write(Utf8JsonWriter writer, double value, JsonSerializerOptions options)
        {
            if (double.IsNaN(value))
            {
                // With a null writer nothing is written in any branch.
                writer?.WriteStringValue(NAN);
            }
            else if (double.IsPositiveInfinity(value))
            {
                writer?.WriteStringValue(POSITIVE_INFINITY);
            }
            else if (double.IsNegativeInfinity(value))
            {
                writer?.WriteStringValue(NEGATIVE_INFINITY);
            }
            else
            {
                writer?.WriteNumberValue(value);
            }
        }
    }
}
