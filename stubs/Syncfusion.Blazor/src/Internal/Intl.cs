// Stand-in: Syncfusion.Blazor.Internal.Intl (replaces the vendor's number/date formatter). Formats
// with .NET format strings in the current culture; "{value}" in a format is replaced by the value.
using System.Globalization;

namespace Syncfusion.Blazor.Internal
{
    public static partial class Intl
    {
        public static CultureInfo GetCulture(string culture = null)
        {
            return string.IsNullOrEmpty(culture) ? CultureInfo.CurrentCulture : CultureInfo.GetCultureInfo(culture);
        }

        public static string GetNumericFormat<T>(T value, string format, string culture = null, string currencyCode = null)
        {
            CultureInfo info = GetCulture(culture);
            if (string.IsNullOrEmpty(format))
            {
                return Convert.ToString(value, info);
            }
            if (format.Contains("{value}", StringComparison.Ordinal))
            {
                return format.Replace("{value}", Convert.ToString(value, info), StringComparison.Ordinal);
            }
            try
            {
                return value is IFormattable formattable ? formattable.ToString(format, info) : Convert.ToString(value, info);
            }
            catch (FormatException)
            {
                return Convert.ToString(value, info);
            }
        }

        public static string GetDateFormat<T>(T value, string format = null, string culture = null)
        {
            CultureInfo info = GetCulture(culture);
            try
            {
                return value is IFormattable formattable ? formattable.ToString(string.IsNullOrEmpty(format) ? null : format, info) : Convert.ToString(value, info);
            }
            catch (FormatException)
            {
                return Convert.ToString(value, info);
            }
        }
    }
}
