/*
 * Extension methods that read typed tool-call arguments from a string-keyed object dictionary.
 * Each required getter first calls ValidateRequired, then converts the value or throws
 * WebMcpException with InvalidArgument, naming the tool and the key. The OrDefault variants never
 * throw: a missing, null or unconvertible value gives the fallback. Accepted forms are native int,
 * long, double and bool values, plus strings parsed with invariant culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// Safe accessor helper to process the raw serialized WebMCP arguments.
    /// </summary>
    internal static class DictionaryExtensions
    {
        /// <summary>
        /// A null dictionary, an absent key, a null value and a whitespace-only string all count as
        /// missing. Non-string values such as 0 or false pass.
        /// </summary>
        internal static void ValidateRequired(this Dictionary<string, object> args, string toolName, string key)
        {
            if (args == null || !args.TryGetValue(key, out object value) || value == null || (value is string s && string.IsNullOrWhiteSpace(s)))
            {
                throw new WebMcpException(
                    WebMcpErrorCode.InvalidArgument,
                    toolName,
                    $"Required argument '{key}' is missing or empty for tool '{toolName}'.");
            }
        }

        /// <summary>
        /// Formats with invariant culture, so 1.5 becomes "1.5" in any locale. Booleans become
        /// lowercase "true" or "false"; any other type falls back to ToString.
        /// </summary>
        internal static string GetStringOrNull(this Dictionary<string, object> args, string key)
        {
            if (args == null || !args.TryGetValue(key, out object value) || value == null)
                return null;

            return value switch
            {
                string s => s,
                bool b => b ? "true" : "false",
                int i => i.ToString(CultureInfo.InvariantCulture),
                long l => l.ToString(CultureInfo.InvariantCulture),
                double d => d.ToString(CultureInfo.InvariantCulture),
                _ => value.ToString()
            };
        }

        internal static string GetString(this Dictionary<string, object> args, string toolName, string key)
        {
            ValidateRequired(args, toolName, key);
            // Never returns null once validation has passed.
            return args.GetStringOrNull(key) ?? string.Empty;
        }

        /// <summary>
        /// Longs and doubles are narrowed by cast, so a double is truncated toward zero: 3.9 gives
        /// 3 and -3.9 gives -3. Strings must be whole integers: "42" parses, while "4.2" throws.
        /// </summary>
        internal static int GetInt(this Dictionary<string, object> args, string toolName, string key)
        {
            ValidateRequired(args, toolName, key);
            object val = args[key];

            int result = val switch
            {
                int i => i,
                long l => (int)l,
                double d => (int)d,
                string s when int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out int parsed) => parsed,
                _ => throw new WebMcpException(
                        WebMcpErrorCode.InvalidArgument,
                        toolName,
                        $"Argument '{key}' must be an integer for tool '{toolName}'.")
            };

            return result;
        }

        /// <summary>
        /// Uses the same conversions as GetInt, but a string such as "abc", or any other
        /// unsupported type, returns defaultValue.
        /// </summary>
        internal static int GetIntOrDefault(this Dictionary<string, object> args, string key, int defaultValue)
        {
            if (args == null || !args.TryGetValue(key, out object val) || val == null)
                return defaultValue;

            return val switch
            {
                int i => i,
                long l => (int)l,
                double d => (int)d,
                string s when int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out int parsed) => parsed,
                _ => defaultValue
            };
        }

        /// <summary>
        /// Strings go through bool.TryParse, which ignores case, so "False" works but "1" throws.
        /// Only int values use the non-zero rule; a long 1 throws.
        /// </summary>
        internal static bool GetBool(this Dictionary<string, object> args, string toolName, string key)
        {
            ValidateRequired(args, toolName, key);
            object val = args[key];

            bool result = val switch
            {
                bool b => b,
                string s when bool.TryParse(s, out bool parsed) => parsed,
                int i => i != 0,
                _ => throw new WebMcpException(
                        WebMcpErrorCode.InvalidArgument,
                        toolName,
                        $"Argument '{key}' must be a boolean for tool '{toolName}'.")
            };

            return result;
        }

        /// <summary>
        /// Uses the same conversions as GetBool, but any unconvertible value returns defaultValue.
        /// </summary>
        internal static bool GetBoolOrDefault(this Dictionary<string, object> args, string key, bool defaultValue)
        {
            if (args == null || !args.TryGetValue(key, out object val) || val == null)
                return defaultValue;

            return val switch
            {
                bool b => b,
                string s when bool.TryParse(s, out bool parsed) => parsed,
                int i => i != 0,
                _ => defaultValue
            };
        }

        internal static T GetEnum<T>(this Dictionary<string, object> args, string toolName, string key) where T : struct, Enum
        {
            ValidateRequired(args, toolName, key);
            string val = args[key]?.ToString();

            if (string.IsNullOrEmpty(val))
            {
                throw new WebMcpException(
                    WebMcpErrorCode.InvalidArgument,
                    toolName,
                    $"Argument '{key}' is empty for tool '{toolName}'.");
            }

            // Matching ignores case. Enum.TryParse also accepts numeric strings, so "5" parses
            // even when 5 is not a defined member.
            if (Enum.TryParse(val, ignoreCase: true, out T parsed))
                return parsed;

            throw new WebMcpException(
                WebMcpErrorCode.InvalidArgument,
                toolName,
                $"Argument '{key}' value '{val}' is not a valid {typeof(T).Name} for tool '{toolName}'.");
        }
    }
}
