/*
 * Maps tool command enum members to and from their EnumMember string values for System.Text.Json.
 * Two dictionaries are built once by reflection when the type is first used. Read looks strings up
 * in the string-to-member map, and Write looks members up in the reverse map. Null and empty
 * strings read as None, and unknown strings make deserialization fail.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Syncfusion.Blazor.Spreadsheet
{
    /// <summary>
    /// Converts <see cref="SpreadsheetWebMcpToolCommand"/> values using the <see cref="EnumMemberAttribute"/> value
    /// defined on each enum member so the wire format matches the documented command names (for example,
    /// <c>ribbon-home-bold</c>).
    /// </summary>
        internal sealed class WebMcpToolCommandJsonConverter : JsonConverter<SpreadsheetWebMcpToolCommand>
    {
        /// <summary>
        /// Maps the wire value (from <see cref="EnumMemberAttribute"/>) back to the corresponding
        /// <see cref="SpreadsheetWebMcpToolCommand"/> member.
        /// </summary>
        private static readonly Dictionary<string, SpreadsheetWebMcpToolCommand> FromString = Build();

        /// <summary>
        /// Inverse of <see cref="FromString"/>; used when writing.
        /// </summary>
        private static readonly Dictionary<SpreadsheetWebMcpToolCommand, string> ToCanonical = BuildReverse();

        public override SpreadsheetWebMcpToolCommand Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            // JSON null reads as None, and so does an empty string below.
            if (reader.TokenType == JsonTokenType.Null)
            {
                return SpreadsheetWebMcpToolCommand.None;
            }

            // Numbers are rejected as well, so a member's numeric value can never be used on the
            // wire.
            if (reader.TokenType != JsonTokenType.String)
            {
                throw new JsonException($"Expected string for {nameof(SpreadsheetWebMcpToolCommand)}, got {reader.TokenType}.");
            }

            string? value = reader.GetString();

            if (string.IsNullOrEmpty(value))
            {
                return SpreadsheetWebMcpToolCommand.None;
            }

            // The lookup is ordinal and case-sensitive. If a member is marked ribbon-home-bold,
            // that exact text matches, while Ribbon-Home-Bold falls through to the exception.
            if (FromString.TryGetValue(value!, out SpreadsheetWebMcpToolCommand parsed))
            {
                return parsed;
            }

            throw new JsonException($"Unknown {nameof(SpreadsheetWebMcpToolCommand)} value '{value}'.");
        }

        public override void Write(Utf8JsonWriter writer, SpreadsheetWebMcpToolCommand value, JsonSerializerOptions options)
        {
            // Members with no mapping, and values outside the enum, fall through to ToString,
            // which gives the member name or the number. Read accepts that text back only if it
            // equals some EnumMember value.
            if (ToCanonical.TryGetValue(value, out string? canonical))
            {
                writer.WriteStringValue(canonical);
                return;
            }

            // Defensive: if a member lacks an EnumMemberAttribute, emit the C# member name.
            writer.WriteStringValue(value.ToString());
        }

        private static Dictionary<string, SpreadsheetWebMcpToolCommand> Build()
        {
            Dictionary<string, SpreadsheetWebMcpToolCommand> map = new Dictionary<string, SpreadsheetWebMcpToolCommand>(StringComparer.Ordinal);
            // The public static fields of an enum are exactly its members. The instance field that
            // holds the underlying value is excluded.
            foreach (FieldInfo field in typeof(SpreadsheetWebMcpToolCommand).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                EnumMemberAttribute? attr = field.GetCustomAttribute<EnumMemberAttribute>(inherit: false);

                // Members with no attribute or an empty Value are skipped, so they can never be
                // read from JSON.
                if (attr is null || string.IsNullOrEmpty(attr.Value))
                {
                    continue;
                }

                SpreadsheetWebMcpToolCommand member = (SpreadsheetWebMcpToolCommand)field.GetValue(null)!;
                // Uses indexer assignment rather than Add. If two members share a Value, no
                // exception is raised, and the one met last in reflection order wins.
                map[attr.Value!] = member;
            }

            return map;
        }

        private static Dictionary<SpreadsheetWebMcpToolCommand, string> BuildReverse()
        {
            Dictionary<SpreadsheetWebMcpToolCommand, string> reverse = new Dictionary<SpreadsheetWebMcpToolCommand, string>();
            foreach (FieldInfo field in typeof(SpreadsheetWebMcpToolCommand).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                EnumMemberAttribute? attr = field.GetCustomAttribute<EnumMemberAttribute>(inherit: false);

                if (attr is null || string.IsNullOrEmpty(attr.Value))
                {
                    continue;
                }

                SpreadsheetWebMcpToolCommand member = (SpreadsheetWebMcpToolCommand)field.GetValue(null)!;
                // Members that share one numeric value count as a single key here, and the string
                // of the last matching field is kept.
                reverse[member] = attr.Value!;
            }

            return reverse;
        }
    }
}
