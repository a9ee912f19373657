/*
 * Number and date formatting for display texts: .NET format strings ("N2", "P", "C0",
 * "#,##0.00", "dd/MM/yyyy"...) applied with the current culture or a named one; a field's format
 * settings give the currency, grouping and fraction digits.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;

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
        /// Currency symbols by ISO code ("EUR" gives "€"), from the first culture of that currency.
        /// </summary>
        private static readonly ConcurrentDictionary<string, string> CurrencySymbols = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// The current culture with the settings' currency (an ISO code, shown by its symbol),
        /// without group separators when UseGrouping is off, and with the fraction digits as the
        /// decimals of N, C and P formats that give none; no settings give the current culture.
        /// </summary>
        public static CultureInfo GetFormatCulture(FormatSettings settings)
        {
            CultureInfo culture = GetCulture();
            if (settings == null)
            {
                return culture;
            }
            // Fraction digits apply when either is above 0, as the larger of the two.
            var key = (settings.Currency, settings.UseGrouping, Math.Max(settings.MinimumFractionDigits, settings.MaximumFractionDigits));
            // A culture that cannot change is derived once per settings key, not once per number;
            // one that can is derived afresh each time.
            return culture.IsReadOnly ? FormatCultures.GetOrCreateValue(culture).GetOrAdd(key, DeriveFormatCulture, culture) : DeriveFormatCulture(key, culture);
        }

        /// <summary>
        /// The cultures GetFormatCulture derived from a read-only culture, by currency, grouping
        /// and fraction digits.
        /// </summary>
        private static readonly ConditionalWeakTable<CultureInfo, ConcurrentDictionary<(string Currency, bool UseGrouping, int FractionDigits), CultureInfo>> FormatCultures = new ConditionalWeakTable<CultureInfo, ConcurrentDictionary<(string Currency, bool UseGrouping, int FractionDigits), CultureInfo>>();

        /// <summary>
        /// A read-only copy of the culture with the currency, grouping and fraction digits applied
        /// (see GetFormatCulture).
        /// </summary>
        private static CultureInfo DeriveFormatCulture((string Currency, bool UseGrouping, int FractionDigits) settings, CultureInfo culture)
        {
            culture = (CultureInfo)culture.Clone();
            NumberFormatInfo number = culture.NumberFormat;
            if (!string.IsNullOrEmpty(settings.Currency))
            {
                number.CurrencySymbol = CurrencySymbols.GetOrAdd(settings.Currency, code => CultureInfo.GetCultures(CultureTypes.SpecificCultures).Select(item => new RegionInfo(item.Name)).FirstOrDefault(region => region.ISOCurrencySymbol == code)?.CurrencySymbol ?? code);
            }
            if (!settings.UseGrouping)
            {
                number.NumberGroupSeparator = number.CurrencyGroupSeparator = number.PercentGroupSeparator = string.Empty;
            }
            if (settings.FractionDigits > 0)
            {
                number.NumberDecimalDigits = number.CurrencyDecimalDigits = number.PercentDecimalDigits = settings.FractionDigits;
            }
            return CultureInfo.ReadOnly(culture);
        }

        /// <summary>
        /// The number in the given format with the current culture, as the settings adjust it (see
        /// GetFormatCulture); no format gives the plain number. NaN gives "NaN" and no number an
        /// empty text.
        /// </summary>
        public static string GetNumericFormat(double? value, string format, FormatSettings settings = null)
        {
            if (!value.HasValue)
            {
                return string.Empty;
            }
            if (double.IsNaN(value.Value))
            {
                return "NaN";
            }
            return string.IsNullOrEmpty(format) ? value.Value.ToString(GetCulture()) : value.Value.ToString(format, GetFormatCulture(settings));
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
