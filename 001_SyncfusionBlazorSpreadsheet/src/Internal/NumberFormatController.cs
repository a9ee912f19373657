/*
 * Applies number formats to the spreadsheet selection and builds the texts the Number Format
 * dialog shows. ApplyNumberFormat checks the permission flags, sheet protection and the action and
 * cancel hooks, then writes one format string to every selected reference inside a history
 * transaction and refreshes the view and ribbon. The static members convert between dialog
 * category labels and XlsIO format strings, deriving the currency, accounting, short date and time
 * formats from a CultureInfo. BuildPreviews turns a cell's raw value, value text and display text
 * into one preview per category, using the Try helpers to read numbers, dates and durations. The
 * only instance state is the owning spreadsheet, and Dispose clears it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// Holds only a reference to its spreadsheet; everything else is static and takes the culture
    /// as an argument.
    /// </summary>
    internal class NumberFormatController
    {
        /// <summary>
        /// Owning spreadsheet, reached for settings, the active sheet, events, history and the font
        /// style controller; set to null by Dispose, after which ApplyNumberFormat cannot be used.
        /// </summary>
        private SfSpreadsheet _parent;

        internal NumberFormatController(SfSpreadsheet spreadsheet)
        {
            // A null spreadsheet is rejected at construction, so every later member can
            // dereference _parent without a check.
            _parent = spreadsheet ?? throw new ArgumentNullException(nameof(spreadsheet));
        }

        /// <summary>
        /// Applies number format to the selected cells and saves the XlsIO custom format string directly.
        /// </summary>
        /// <param name="format">XlsIO custom format string.</param>
        internal void ApplyNumberFormat(string format)
        {
            // Both the number formatting and the general cell formatting switches must be on;
            // otherwise nothing changes and no event fires.
            if (!_parent.AllowNumberFormatting || !_parent.AllowCellFormatting)
            {
                return;
            }

            Syncfusion.XlsIO.IWorksheet workSheet = _parent.ExcelLibrary.GetActiveWorksheet();

            // On a password-protected sheet the format is applied only when the protection
            // settings allow cell formatting.
            if (workSheet.IsPasswordProtected && !SpreadsheetProtectionDialog.GetProtectedSettings(_parent).FormatCells)
            {
                return;
            }

            // SelectedRange can hold several space-separated references, for example "A1:B2 D4",
            // so it is split below and each part is formatted on its own.
            string range = _parent.GetActiveSheet().SelectedRange;

            if (string.IsNullOrWhiteSpace(range))
            {
                return;
            }

            // A false return from TriggerActionBegin stops the action before any change. The
            // ribbon is still refreshed so that it keeps showing the cell's current style.
            if (!_parent.TriggerActionBegin("Format"))
            {
                _parent.EventAggregator.Notify("ReflectCellStyleInRibbon", null);
                return;
            }

            string[] split = range.Split(' ', StringSplitOptions.RemoveEmptyEntries);

            // This gets the whole split list and the active cell. A true result stops the action
            // in the same way as a cancelled begin event, again before anything is written.
            if (_parent.FontStyleController.IsCellFormattingCancelled(
                    workSheet, split, _parent.GetActiveSheet().ActiveCell, "NumberFormat", true, range))
            {
                _parent.EventAggregator.Notify("ReflectCellStyleInRibbon", null);
                return;
            }

            // All references are formatted inside one history transaction named "Number Format",
            // so the writes of every part of a multi-range selection are recorded together.
            _parent.HistoryManagerModule.BeginTransaction("Number Format");

            foreach (string reference in range.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                // The normalized string is the reference used both for the format command and for
                // the XlsIO range, so the two always address the same cells.
                string normalized = Internal.SpreadsheetUtils.RearrangingSelectedRange(reference);

                // AddFormatCommand is called for each reference before that reference's
                // NumberFormat is assigned.
                _parent.FontStyleController.AddFormatCommand(false, normalized);

                // The format string is stored exactly as given, with no check here, and the same
                // format is written to every part of the selection.
                workSheet.Range[normalized].NumberFormat = format;
            }

            // Notifications are sent only after all references are written. TriggerActionComplete
            // comes last, so its handlers see the finished state.
            _parent.EventAggregator.Notify("ContentRefresh", "updateActivecellPosition");
            _parent.EventAggregator.Notify("ReflectCellStyleInRibbon", null);

            _parent.TriggerActionComplete("Format");
        }

        /// <summary>
        /// Maps an XlsIO number format string to a Number Format dialog category label.
        /// Used to set the active cell highlight when the dialog opens.
        /// </summary>
        /// <param name="xlsioFormat">XlsIO format string (e.g. "#,##0.00").</param>
        /// <returns>One of the dialog category labels.</returns>
        internal static string MapXlsioFormatToLabel(string xlsioFormat)
        {
            // Null, empty or blank formats count as General.
            if (string.IsNullOrWhiteSpace(xlsioFormat))
            {
                return "General";
            }

            // Upper-casing lets one set of tests match both "mm/dd" and "MM/DD". Order decides
            // ties: time before date, and the percentage, scientific, fraction, accounting and
            // currency tests all come before the broad Number test.
            string upper = xlsioFormat.Trim().ToUpperInvariant();

            // Time is tested first because time codes can also contain date-like pieces. For
            // example, "mm:ss" becomes "MM:SS" and matches "SS", so it is Time and never reaches
            // the date test.
            if (upper.Contains("AM/PM", StringComparison.Ordinal)
                || upper.Contains("H:", StringComparison.Ordinal)
                || upper.Contains("HH", StringComparison.Ordinal)
                || upper.Contains("SS", StringComparison.Ordinal))
            {
                return "Time";
            }

            // The length picks between the two date labels. "m/d/yyyy" becomes "M/D/YYYY", which
            // is 8 characters, so Short Date. "dddd, mmmm d, yyyy" is 18 characters, so Long Date.
            if (upper.Contains("YY", StringComparison.Ordinal)
                || upper.Contains("M/", StringComparison.Ordinal)
                || upper.Contains("D/", StringComparison.Ordinal))
            {
                return upper.Length <= 10 ? "Short Date" : "Long Date";
            }

            // "0.00%" contains "0.00" as well, so this test must come before the Number test.
            if (upper.Contains('%', StringComparison.Ordinal))
            {
                return "Percentage";
            }

            // "0.00E+00" would otherwise match "0.00" and be labelled Number.
            if (upper.Contains("E+", StringComparison.Ordinal))
            {
                return "Scientific";
            }

            // The "# ?/?" format from MapLabelToXlsIoFormat matches "?/?" here, so it maps back to
            // Fraction.
            if (upper.Contains("?/?", StringComparison.Ordinal) || upper.Contains("#/#", StringComparison.Ordinal))
            {
                return "Fraction";
            }

            // The accounting format built below contains both "_(@" and the currency symbol.
            // Testing it before Currency keeps it labelled Accounting.
            if (upper.Contains("_(@", StringComparison.Ordinal) || upper.Contains("ACCOUNT", StringComparison.Ordinal))
            {
                return "Accounting";
            }

            // "$#,##0.00" is caught here before the Number test, even though it also contains
            // "#,##0".
            if (upper.Contains('$', StringComparison.Ordinal)
                || upper.Contains('¤', StringComparison.Ordinal)
                || upper.Contains('€', StringComparison.Ordinal)
                || upper.Contains('£', StringComparison.Ordinal))
            {
                return "Currency";
            }

            if (upper.Contains("#,##0", StringComparison.Ordinal)
                || upper.Contains("0.00", StringComparison.Ordinal)
                || upper.Contains("#0", StringComparison.Ordinal))
            {
                return "Number";
            }

            // Text is tested last because accounting formats also contain "@". A lone "@", or any
            // remaining format with "@", is Text. "GENERAL" matches none of the tests and falls
            // through to General.
            if (string.Equals(upper, "@", StringComparison.Ordinal) || upper.Contains('@', StringComparison.Ordinal))
            {
                return "Text";
            }

            return "General";
        }

        /// <summary>
        /// Maps a Number Format dialog category label to a default XlsIO format string.
        /// Used to stage an unconfirmed selection in the preview before the user clicks OK.
        /// </summary>
        /// <param name="label">One of the dialog category labels.</param>
        /// <returns>A representative XlsIO format string for the category.</returns>
        internal static string MapLabelToXlsIoFormat(string label)
        {
            // The culture-dependent categories read CultureInfo.CurrentCulture at call time, so
            // their result follows the current thread culture.
            switch (label)
            {
                case "General":
                    return "General";
                case "Number":
                    return "#,##0.00";
                case "Currency":
                    return BuildCurrencyFormat(CultureInfo.CurrentCulture);
                case "Accounting":
                    return BuildAccountingFormat(CultureInfo.CurrentCulture);
                case "Short Date":
                    return BuildShortDateFormat(CultureInfo.CurrentCulture);
                case "Long Date":
                    return "dddd, mmmm d, yyyy";
                case "Time":
                    return BuildTimeFormat(CultureInfo.CurrentCulture);
                case "Percentage":
                    return "0.00%";
                case "Fraction":
                    return "# ?/?";
                case "Scientific":
                    return "0.00E+00";
                case "Text":
                    return "@";
                default:
                    // An unknown label is returned unchanged, so a string that is already a format
                    // code passes straight through.
                    return label;
            }
        }

        /// <summary>
        /// Symbol "$" with 2 currency digits gives "$#,##0.00". With 0 digits the decimal point is
        /// left out, giving "$#,##0".
        /// </summary>
        private static string BuildCurrencyFormat(CultureInfo culture)
        {
            string symbol = culture.NumberFormat.CurrencySymbol;
            int decimals = culture.NumberFormat.CurrencyDecimalDigits;
            string decimalPart = decimals > 0 ? "." + new string('0', decimals) : string.Empty;
            return symbol + "#,##0" + decimalPart;
        }

        /// <summary>
        /// Builds four sections: positive; negative in parentheses; zero shown as a dash; and text.
        /// With "$" and 2 digits the first section is "_($* #,##0.00_)".
        /// </summary>
        private static string BuildAccountingFormat(CultureInfo culture)
        {
            string symbol = culture.NumberFormat.CurrencySymbol;
            int decimals = culture.NumberFormat.CurrencyDecimalDigits;
            string decimalPart = decimals > 0 ? "." + new string('0', decimals) : string.Empty;
            return $"_({symbol}* #,##0{decimalPart}_);_({symbol}* (#,##0{decimalPart});_({symbol}* \"-\"??_);_(@_)";
        }

        /// <summary>
        /// Copies the culture's order of day, month and year, its first separator and its token
        /// widths. "M/d/yyyy" gives separator '/' and the tokens m, d and yyyy at positions 0, 2
        /// and 4, so the result is "m/d/yyyy". "dd.MM.yyyy" gives "dd.mm.yyyy".
        /// </summary>
        private static string BuildShortDateFormat(CultureInfo culture)
        {
            string pattern = culture.DateTimeFormat.ShortDatePattern;
            char separator = '/';
            // Only the first '/', '-' or '.' in the pattern is used, and it is placed in both
            // separator slots. If none is found, '/' is kept.
            foreach (char sepChar in pattern)
            {
                if (sepChar == '/' || sepChar == '-' || sepChar == '.')
                {
                    separator = sepChar;
                    break;
                }
            }

            bool hasMM = pattern.Contains("MM", StringComparison.Ordinal);
            bool hasDD = pattern.Contains("dd", StringComparison.Ordinal);
            bool hasYYYY = pattern.Contains("yyyy", StringComparison.Ordinal);

            string mToken = hasMM ? "mm" : "m";
            string dToken = hasDD ? "dd" : "d";
            string yToken = hasYYYY ? "yyyy" : "yy";

            // These searches ignore case, so each one finds the first letter of that part in
            // either case.
            int yearIndex = pattern.IndexOf('y', StringComparison.OrdinalIgnoreCase);
            int monthIndex = pattern.IndexOf('M', StringComparison.OrdinalIgnoreCase);
            int dayIndex = pattern.IndexOf('d', StringComparison.OrdinalIgnoreCase);

            // If any part is missing from the pattern, the order falls back to year, month, day.
            if (yearIndex < 0 || monthIndex < 0 || dayIndex < 0)
            {
                return $"{yToken}{separator}{mToken}{separator}{dToken}";
            }

            var tokens = new List<(int Position, string Token)>
            {
                (yearIndex, yToken),
                (monthIndex, mToken),
                (dayIndex, dToken)
            };
            // Sorting by first position gives the tokens in the order the culture writes them.
            tokens.Sort((a, b) => a.Position.CompareTo(b.Position));

            return tokens[0].Token + separator + tokens[1].Token + separator + tokens[2].Token;
        }

        private static string BuildTimeFormat(CultureInfo culture)
        {
            // A 't' in the short time pattern means an AM/PM designator, so "h:mm tt" gives
            // "h:mm:ss AM/PM". A pattern without one, such as "HH:mm", gives "hh:mm:ss".
            bool usesTwelveHour = culture.DateTimeFormat.ShortTimePattern.Contains('t', StringComparison.OrdinalIgnoreCase);
            return usesTwelveHour ? "h:mm:ss AM/PM" : "hh:mm:ss";
        }

        private static string FormatTimeOfDay(TimeSpan duration, CultureInfo culture)
        {
            // This is the number of 100-nanosecond ticks in one day, so the remainder keeps only
            // the time of day. For example, 1.5 days leaves 12:00:00.
            const long TicksPerDay = 864000000000L;
            long dayTicks = duration.Ticks % TicksPerDay;
            // The C# % operator keeps the sign of the dividend, so a negative remainder is shifted
            // up by one day. For example, -0.25 days becomes 0.75 days, which is 18:00:00.
            if (dayTicks < 0)
            {
                dayTicks += TicksPerDay;
            }

            TimeSpan timeOfDay = TimeSpan.FromTicks(dayTicks);
            // Adding the time to DateTime.MinValue lets the culture's long time pattern, which
            // includes seconds, format a plain time of day.
            return DateTime.MinValue.Add(timeOfDay).ToString(culture.DateTimeFormat.LongTimePattern, culture);
        }

        internal static Dictionary<string, string> BuildPreviews(
            object raw,
            string value,
            string display,
            CultureInfo culture)
        {
            // Every call fills all eleven category keys. A category that cannot use the value
            // falls back to the display text, which is an empty string when display is null.
            Dictionary<string, string> previews = new Dictionary<string, string>();
            string safeDisplay = display ?? string.Empty;

            TryToDecimal(raw, out decimal _);
            // This parses the raw value as a date. A raw double or decimal is read as an OLE
            // Automation date serial.
            bool canParseDate = TryToDate(raw, out DateTime parseDate, culture);

            // Parse from the value string first, then fall back to date or time values.
            decimal numericValue = 0;
            bool numericSuccess = false;
            if (!string.IsNullOrEmpty(value))
            {
                // The value text is read in the given culture first and then in the invariant
                // culture. If neither succeeds, it may still be read as a fraction when
                // ExcelFilterDialog.IsFractionNumber accepts it.
                if (decimal.TryParse(value, NumberStyles.Any, culture, out decimal pd)
                    || decimal.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out pd))
                {
                    numericValue = pd;
                    numericSuccess = true;
                }
                else if (ExcelFilterDialog.IsFractionNumber(value, out double fracVal, true))
                {
                    numericValue = (decimal)fracVal;
                    numericSuccess = true;
                }
            }

            // Reads a duration from the raw value, or else from the value text, so a text such as
            // "12:30" can still produce a number.
            bool canParseOaDate = TryToTimeSpan(raw, value, culture, out TimeSpan parseTime);
            if (!numericSuccess && (canParseDate | canParseOaDate))
            {
                // When both a duration and a date exist, the duration's total days is used. For
                // example, "12:30" gives 0.520833…, which then feeds the Number, Percentage and
                // other numeric previews.
                numericValue = canParseOaDate ? (decimal)parseTime.TotalDays : (decimal)parseDate.ToOADate();
                if (canParseOaDate && DateTime.TryParse(value, culture, DateTimeStyles.None, out DateTime parsedDate))
                {
                    parseDate = parsedDate;
                    canParseDate = true;
                }

                numericSuccess = true;
            }

            // With no date found yet, any number inside DateTime's OA range is treated as a date
            // serial, so the date and time previews also work for plain numbers.
            if (!canParseDate && numericSuccess)
            {
                canParseDate = TryConvertOaDate((double)numericValue, out parseDate);
            }

            // Dictionary keys match the category labels of the Number Format dialog.
            previews["Number"] = numericSuccess
                ? numericValue.ToString("N2", culture)
                : safeDisplay;

            // Some cultures write negative currency in parentheses, as in "($1.50)". This preview
            // rewrites that form as "-$1.50", while the Accounting preview keeps the parentheses.
            previews["Currency"] = numericSuccess
                ? numericValue.ToString("C2", culture).Replace("(", "-", StringComparison.Ordinal).Replace(")", "", StringComparison.Ordinal)
                : safeDisplay;

            previews["Accounting"] = numericSuccess
                ? numericValue.ToString("C2", culture)
                : safeDisplay;

            // A negative duration, or a negative number used as a date, cannot be shown as a date
            // or time, so those previews show "######".
            bool isNegativeTimeOrDate = (canParseOaDate && parseTime < TimeSpan.Zero)
                                        || (canParseDate && numericSuccess && numericValue < decimal.Zero);

            previews["Short Date"] = canParseDate
                ? (isNegativeTimeOrDate ? "######" : parseDate.ToString(culture.DateTimeFormat.ShortDatePattern, culture))
                : safeDisplay;

            previews["Long Date"] = canParseDate
                ? (isNegativeTimeOrDate ? "######" : parseDate.ToString(culture.DateTimeFormat.LongDatePattern, culture))
                : safeDisplay;

            if (canParseOaDate)
            {
                // A duration is shown as its time of day, wrapped by FormatTimeOfDay, so 1.75 days
                // shows 18:00:00 in the culture's long time pattern.
                previews["Time"] = parseTime < TimeSpan.Zero
                    ? "######"
                    : FormatTimeOfDay(parseTime, culture);
            }
            else
            {
                // Date-serial → DateTime path: format with LongTimePattern (includes seconds).
                previews["Time"] = canParseDate
                    ? (isNegativeTimeOrDate ? "######" : parseDate.ToString(culture.DateTimeFormat.LongTimePattern, culture))
                    : safeDisplay;
            }

            previews["Percentage"] = numericSuccess
                ? numericValue.ToString("P2", culture)
                : safeDisplay;

            previews["Fraction"] = numericSuccess
                ? FormatFraction(numericValue, culture)
                : safeDisplay;

            previews["Scientific"] = numericSuccess
                ? numericValue.ToString("0.00E+00", culture)
                : safeDisplay;

            // General and Text share one preview: the raw string itself when the raw value is a
            // string, otherwise the number or the display text.
            string textPreview = BuildTextPreview(raw, numericSuccess, numericValue, safeDisplay, culture);
            previews["Text"] = textPreview;
            previews["General"] = textPreview;
            return previews;
        }

        /// <summary>
        /// Values within 0.0001 of a whole number are shown as that integer with group separators.
        /// For example, 2.00005 gives "2".
        /// </summary>
        private static string FormatFraction(decimal value, CultureInfo culture)
        {
            bool isNegative = value < decimal.Zero;
            decimal absVal = Math.Abs(value);

            decimal rounded = Math.Round(absVal);
            if (Math.Abs(absVal - Math.Floor(absVal)) < new decimal(0.0001) || Math.Abs(absVal - Math.Ceiling(absVal)) < new decimal(0.0001))
            {
                string result = rounded.ToString("N0", culture);
                return isNegative ? "-" + result : result;
            }

            decimal whole = Math.Truncate(absVal);
            decimal frac = absVal - whole;

            int numerator = 0, denominator = 1;
            decimal minDiff = decimal.MaxValue;

            // Tries denominators 1 to 9, the single-digit range of "# ?/?", and keeps the first
            // closest fit. For 2.3 the fraction part is 0.3, and 2/7 (difference 0.0143) beats 1/3
            // (difference 0.0333), giving "2 2/7".
            for (int d = 1; d <= 9; d++)
            {
                int n = (int)Math.Round(frac * d);
                if (n > d)
                {
                    continue;
                }

                decimal diff = Math.Abs(((decimal)n / d) - frac);
                if (diff < minDiff)
                {
                    minDiff = diff;
                    numerator = n;
                    denominator = d;
                }
            }

            int gcd = GetGreatestCommonDivisor(numerator, denominator);
            numerator /= gcd;
            denominator /= gcd;

            // A fraction that rounds up to a whole, such as 0.99 fitting 1/1, is carried into the
            // whole part. So 0.99 gives "1".
            if (numerator == denominator)
            {
                whole += 1;
                numerator = 0;
            }

            string fracPart = string.Empty;
            if (denominator != 1 && numerator != 0)
            {
                fracPart = $" {numerator}/{denominator}";
            }
            // With no whole part only the fraction is shown, so 0.5 gives "1/2". The minus sign
            // goes in front of the whole result.
            string result2 = whole > decimal.Zero ? $"{whole}{fracPart}".Trim() : $"{numerator}/{denominator}";
            return isNegative ? "-" + result2 : result2;
        }

        private static int GetGreatestCommonDivisor(int dividend, int divisor)
        {
            // Euclid's algorithm. gcd(6, 9) goes to gcd(9, 6), then gcd(6, 3), then gcd(3, 0),
            // which returns 3, so 6/9 is reduced to 2/3.
            return divisor == 0 ? dividend : GetGreatestCommonDivisor(divisor, dividend % divisor);
        }

        private static bool TryToDecimal(object raw, out decimal value)
        {
            value = 0;

            if (raw == null)
            {
                return false;
            }

            switch (raw)
            {
                case decimal dec:
                    value = dec;
                    return true;
                case double dbl:
                    // Doubles beyond decimal's range are rejected here, because the cast below
                    // would throw OverflowException for them.
                    const double maxDecimalDouble = 7.922816251426434e+28; // decimal.MaxValue as double
                    const double minDecimalDouble = -7.922816251426434e+28; // decimal.MinValue as double
                    if (dbl > maxDecimalDouble || dbl < minDecimalDouble)
                    {
                        return false;
                    }
                    value = (decimal)dbl;
                    return true;
                case float f:
                    value = (decimal)f;
                    return true;
                case sbyte sb:
                    value = (decimal)sb;
                    return true;
                case byte b:
                    value = (decimal)b;
                    return true;
                case short s:
                    value = (decimal)s;
                    return true;
                case ushort us:
                    value = (decimal)us;
                    return true;
                case int i:
                    value = (decimal)i;
                    return true;
                case uint ui:
                    value = (decimal)ui;
                    return true;
                case long l:
                    value = (decimal)l;
                    return true;
                case ulong ul:
                    value = (decimal)ul;
                    return true;
                case string str:
                    // Strings are read in the current culture first and then in the invariant
                    // culture. NumberStyles.Any also allows currency symbols, thousands separators
                    // and parentheses.
                    return decimal.TryParse(str, NumberStyles.Any, CultureInfo.CurrentCulture, out value)
                        || decimal.TryParse(str, NumberStyles.Any, CultureInfo.InvariantCulture, out value);
                default:
                    return false;
            }
        }

        private static bool TryToDate(object raw, out DateTime date, CultureInfo culture)
        {
            date = default;
            if (raw == null)
            {
                return false;
            }

            switch (raw)
            {
                case DateTime dt:
                    date = dt;
                    return true;
                // Numbers are read as OA date serials, so a whole-number part becomes the date and
                // a fractional part the time.
                case double oa:
                    return TryConvertOaDate(oa, out date);
                case decimal oa2:
                    return TryConvertOaDate((double)oa2, out date);
                case string str:
                    if (DateTime.TryParse(str, culture, DateTimeStyles.None, out date))
                    {
                        return true;
                    }

                    if (DateTime.TryParse(str, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                    {
                        return true;
                    }

                    return false;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Unlike the other Try helpers this one accepts a null raw value, because it falls back to
        /// the value text. A raw double such as 0.5 is read as days, giving 12 hours.
        /// </summary>
        private static bool TryToTimeSpan(object raw, string value, CultureInfo culture, out TimeSpan time)
        {
            time = default;

            switch (raw)
            {
                case TimeSpan ts:
                    time = ts;
                    return true;
                case double oa:
                    return TryConvertDaysToTimeSpan(oa, out time);
                case decimal oa2:
                    return TryConvertDaysToTimeSpan((double)oa2, out time);
                case string str:
                    if (TimeSpan.TryParse(str, culture, out time) || TimeSpan.TryParse(str, CultureInfo.InvariantCulture, out time))
                    {
                        return true;
                    }

                    // A raw string that fails to parse falls through to the value text, which is
                    // tried again in both cultures.
                    break;
            }

            if (!string.IsNullOrEmpty(value))
            {
                if (TimeSpan.TryParse(value, culture, out time) || TimeSpan.TryParse(value, CultureInfo.InvariantCulture, out time))
                {
                    return true;
                }
            }

            return false;
        }

        private static string BuildTextPreview(
            object raw,
            bool isNumeric,
            decimal numericValue,
            string safeDisplay,
            CultureInfo culture)
        {
            if (raw is string str)
            {
                return str;
            }

            // Non-string raw values use the decimal's default culture formatting, with no
            // grouping. For example, 1234.5 gives "1234.5" in a culture that uses '.' as the
            // decimal point.
            return isNumeric ? numericValue.ToString(culture) : safeDisplay;
        }

        private static bool TryConvertOaDate(double oaDateValue, out DateTime dateTimeData)
        {
            double minOA = DateTime.MinValue.ToOADate();
            double maxOA = DateTime.MaxValue.ToOADate();

            // DateTime.FromOADate throws for serials outside the range DateTime can hold, so the
            // range is checked first. On failure the output is DateTime.MinValue.
            if (oaDateValue >= minOA && oaDateValue <= maxOA)
            {
                dateTimeData = DateTime.FromOADate(oaDateValue);
                return true;
            }

            dateTimeData = DateTime.MinValue;
            return false;
        }

        private static bool TryConvertDaysToTimeSpan(double days, out TimeSpan time)
        {
            double minDays = TimeSpan.MinValue.TotalDays;
            double maxDays = TimeSpan.MaxValue.TotalDays;

            // TimeSpan.FromDays throws OverflowException beyond TimeSpan's limits, so out-of-range
            // values return false with TimeSpan.Zero.
            if (days >= minDays && days <= maxDays)
            {
                time = TimeSpan.FromDays(days);
                return true;
            }

            time = TimeSpan.Zero;
            return false;
        }

        internal void Dispose()
        {
            // Releases the spreadsheet reference. The controller must not be used after this call.
            _parent = null;
        }
    }
}
