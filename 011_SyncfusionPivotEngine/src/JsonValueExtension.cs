/*
 * Turns values that arrive as JSON elements (items of drilled members and other settings read
 * as object) into plain .NET values.
 */
using System.Globalization;
using System.Text.Json;

namespace Syncfusion.Pivot.Engine
{
    /// <summary>
    /// Reads JSON elements as plain values.
    /// </summary>
    public static class JsonValueExtension
    {
        /// <summary>
        /// A JSON string gives its text, a number a double (a whole number a long), true and
        /// false a bool, null null, and an object or array its raw JSON text. Any other value is
        /// returned as it is.
        /// </summary>
        public static object GetValue(object value)
        {
            if (value is not JsonElement element)
            {
                return value;
            }
            switch (element.ValueKind)
            {
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    return element.TryGetInt64(out long whole) ? whole : element.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                case JsonValueKind.Null:
                case JsonValueKind.Undefined:
                    return null;
                default:
                    return element.GetRawText();
            }
        }
    }
}
