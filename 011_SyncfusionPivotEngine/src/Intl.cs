/*
 * Number and date formatting for display texts: .NET format strings ("N2", "P", "C0",
 * "#,##0.00", "dd/MM/yyyy"...) applied with the current culture or a named one.
 */
using System;
using System.Globalization;

namespace Syncfusion.Pivot.Engine
{
    /// <summary>
    /// Formats numbers and dates for display.
    /// </summary>
    public static class Intl
    {
        /// <summary>
        /// The named culture, or the current culture when no name is given or the name is unknown.
        /// </summary>
        public static CultureInfo GetCulture(string culture = null)
        {
            if (string.IsNullOrEmpty(culture))
            {
                return CultureInfo.CurrentCulture;
            }
            try
            {
                return CultureInfo.GetCultureInfo(culture);
            }
            catch (CultureNotFoundException)
            {
                return CultureInfo.CurrentCulture;
            }
        }

        /// <summary>
        /// The number in the given format with the current culture; no format gives the plain
        /// number. NaN gives "NaN" and no number an empty text.
        /// </summary>
        public static string GetNumericFormat(double? value, string format)
        {
            if (!value.HasValue)
            {
                return string.Empty;
            }
            if (double.IsNaN(value.Value))
            {
                return "NaN";
            }
            return string.IsNullOrEmpty(format) ? value.Value.ToString(GetCulture()) : value.Value.ToString(format, GetCulture());
        }

        /// <summary>
        /// The date in the given format with the named (or current) culture; no format gives the
        /// culture's short date and time.
        /// </summary>
        public static string GetDateFormat(DateTime value, string format, string culture)
        {
            return value.ToString(string.IsNullOrEmpty(format) ? "g" : format, GetCulture(culture));
        }
    }
}
