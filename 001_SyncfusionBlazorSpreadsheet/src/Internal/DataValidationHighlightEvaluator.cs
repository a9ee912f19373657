/*
 * Decides whether a cell's value breaks its data-validation rule, and checks the bound values
 * typed into a validation dialog. IsValidationInvalid picks the text to test from the cell and
 * skips cells that are blank where blanks are allowed. It then dispatches on the rule's type to a
 * checker that returns true for an invalid cell. Every checker resolves FirstFormula and
 * SecondFormula through TryParseFormulaValue. That method tries a literal number, time or date
 * first and falls back to computing the expression with the active worksheet's CalcEngine. A cell
 * value or bound that cannot be parsed counts as invalid. ValidateDialogValue reuses the same
 * parsing, so dialog input is accepted only if the highlighter could later evaluate it.
 */
using System;
using System.Globalization;
using Syncfusion.XlsIO;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    internal static class DataValidationHighlightEvaluator
    {
        /// <summary>
        /// The display toggle is checked before any parsing, so turning highlights off skips all
        /// evaluation and always yields false.
        /// </summary>
        internal static bool ShouldHighlight(SfSpreadsheet spreadsheet, IRange cell)
        {
            if (!spreadsheet.ShowInvalidDataHighlights)
            {
                return false;
            }

            return IsValidationInvalid(spreadsheet, cell);
        }

        /// <summary>
        /// Returns false, meaning not invalid, when either argument is null, the cell has no rule,
        /// the feature is off or the rule allows any value.
        /// </summary>
        internal static bool IsValidationInvalid(SfSpreadsheet spreadsheet, IRange cell)
        {
            if (spreadsheet == null || cell == null || !cell.HasDataValidation || !spreadsheet.AllowDataValidation)
            {
                return false;
            }

            IDataValidation validation = cell.DataValidation;
            if (validation == null || validation.AllowType == ExcelDataType.Any)
            {
                return false;
            }

            // For a text-length rule on a date cell, the length is taken from the serial number's
            // invariant text; a serial of 45000 counts as 5 characters. Formula cells use their
            // calculated value when it is not blank; all other cells use Value2 as text, or an
            // empty string.
            string text = validation.AllowType == ExcelDataType.TextLength && cell.HasDateTime
                ? cell.Number.ToString(CultureInfo.InvariantCulture) ?? cell.Value2?.ToString() ?? string.Empty
                : cell.HasFormula && !string.IsNullOrWhiteSpace(cell.CalculatedValue)
                    ? cell.CalculatedValue
                    : cell.Value2?.ToString() ?? string.Empty;

            // A blank cell passes only when the rule allows blanks; otherwise it still goes
            // through the type check below.
            if (string.IsNullOrWhiteSpace(text) && validation.IsEmptyCellAllowed)
            {
                return false;
            }

            // Bounds that are expressions are computed on the active worksheet, whichever sheet
            // the cell belongs to.
            IWorksheet worksheet = spreadsheet.ExcelLibrary.GetActiveWorksheet();
            // User-typed rules are list rules; any other type is never reported as invalid.
            return validation.AllowType switch
            {
                ExcelDataType.Integer => IsIntegerInvalid(validation, cell, text, worksheet),
                ExcelDataType.Decimal => IsDecimalInvalid(validation, cell, text, worksheet),
                ExcelDataType.Date => IsDateInvalid(validation, cell, text, worksheet),
                ExcelDataType.Time => IsTimeInvalid(validation, cell, worksheet),
                ExcelDataType.TextLength => IsTextLengthInvalid(validation, text, worksheet),
                ExcelDataType.User => IsListInvalid(validation, cell, worksheet),
                ExcelDataType.Formula => IsFormulaInvalid(spreadsheet, validation, text),
                _ => false
            };
        }

        /// <summary>
        /// A fractional value is invalid before any bound is read; 3.5 truncates to 3, which
        /// differs from 3.5. Bounds are cut toward zero by the int cast, so a first bound of 2.9
        /// acts as 2. With Between 1 and 5, a value of 7 fails because 7 &gt; 5. A missing or
        /// unparseable bound, including the second bound for Between or NotBetween, makes the cell
        /// invalid.
        /// </summary>
        private static bool IsIntegerInvalid(IDataValidation validation, IRange cell, string text, IWorksheet worksheet)
        {
            if (!TryParseCellNumber(cell, text, out double number) || number != Math.Truncate(number))
            {
                return true;
            }

            int value = (int)number;
            if (!TryParseFormulaValue(validation.FirstFormula, worksheet, out double first))
            {
                return true;
            }

            int firstNumber = (int)first;
            return validation.CompareOperator switch
            {
                ExcelDataValidationComparisonOperator.Between =>
                    !TryParseFormulaValue(validation.SecondFormula, worksheet, out double second) || value < firstNumber || value > (int)second,
                ExcelDataValidationComparisonOperator.NotBetween =>
                    !TryParseFormulaValue(validation.SecondFormula, worksheet, out double secondForNotBetween) || (value >= firstNumber && value <= (int)secondForNotBetween),
                ExcelDataValidationComparisonOperator.Equal => value != firstNumber,
                ExcelDataValidationComparisonOperator.NotEqual => value == firstNumber,
                ExcelDataValidationComparisonOperator.Greater => value <= firstNumber,
                ExcelDataValidationComparisonOperator.Less => value >= firstNumber,
                ExcelDataValidationComparisonOperator.GreaterOrEqual => value < firstNumber,
                ExcelDataValidationComparisonOperator.LessOrEqual => value > firstNumber,
                _ => false
            };
        }

        /// <summary>
        /// Same comparisons as the integer check but without truncation. Equal and NotEqual compare
        /// the difference with double.Epsilon, so in practice they test for exact equality.
        /// </summary>
        private static bool IsDecimalInvalid(IDataValidation validation, IRange cell, string text, IWorksheet worksheet)
        {
            if (!TryParseCellNumber(cell, text, out double number))
            {
                return true;
            }

            if (!TryParseFormulaValue(validation.FirstFormula, worksheet, out double first))
            {
                return true;
            }

            return validation.CompareOperator switch
            {
                ExcelDataValidationComparisonOperator.Between =>
                    !TryParseFormulaValue(validation.SecondFormula, worksheet, out double second) || number < first || number > second,
                ExcelDataValidationComparisonOperator.NotBetween =>
                    !TryParseFormulaValue(validation.SecondFormula, worksheet, out double secondForNotBetween) || (number >= first && number <= secondForNotBetween),
                ExcelDataValidationComparisonOperator.Equal => Math.Abs(number - first) > double.Epsilon,
                ExcelDataValidationComparisonOperator.NotEqual => Math.Abs(number - first) <= double.Epsilon,
                ExcelDataValidationComparisonOperator.Greater => number <= first,
                ExcelDataValidationComparisonOperator.Less => number >= first,
                ExcelDataValidationComparisonOperator.GreaterOrEqual => number < first,
                ExcelDataValidationComparisonOperator.LessOrEqual => number > first,
                _ => false
            };
        }

        /// <summary>
        /// The cell text is first parsed as an invariant-culture date. Failing that, the cell's
        /// number is read as an OLE Automation serial. Bounds are computed as serials and converted
        /// the same way. A cell with neither form, or a first bound that is missing or out of
        /// range, is invalid.
        /// </summary>
        private static bool IsDateInvalid(IDataValidation validation, IRange cell, string text, IWorksheet worksheet)
        {
            if (!TryParseDate(text, out DateTime date) && (double.IsNaN(cell.Number) || !TryParseOADate(cell.Number, out date)))
            {
                return true;
            }

            if (!TryParseFormulaValue(validation.FirstFormula, worksheet, out double oaFirst) || !TryParseOADate(oaFirst, out DateTime first))
            {
                return true;
            }

            // The default is needed because the && may skip the conversion and leave second
            // unassigned. The second bound is computed even for operators that never use it.
            DateTime second = default;
            bool hasSecondDate = TryParseFormulaValue(validation.SecondFormula, worksheet, out double oaSecond) && TryParseOADate(oaSecond, out second);
            return validation.CompareOperator switch
            {
                ExcelDataValidationComparisonOperator.Between => !hasSecondDate || date < first || date > second,
                ExcelDataValidationComparisonOperator.NotBetween => !hasSecondDate || (date >= first && date <= second),
                ExcelDataValidationComparisonOperator.Equal => date != first,
                ExcelDataValidationComparisonOperator.NotEqual => date == first,
                ExcelDataValidationComparisonOperator.Greater => date <= first,
                ExcelDataValidationComparisonOperator.Less => date >= first,
                ExcelDataValidationComparisonOperator.GreaterOrEqual => date < first,
                ExcelDataValidationComparisonOperator.LessOrEqual => date > first,
                _ => false
            };
        }

        /// <summary>
        /// Times are compared as fractions of a day; "6:00 PM" parses to 0.75, and a bound of 0.5
        /// means noon. Date cells supply their calculated text and other cells their Value2 text.
        /// When that text is not a time, the cell's number is used, and NaN makes the cell invalid.
        /// </summary>
        private static bool IsTimeInvalid(IDataValidation validation, IRange cell, IWorksheet worksheet)
        {
            bool parsed = TryParseTime(cell.HasDateTime ? cell.CalculatedValue : cell.Value2?.ToString() ?? string.Empty, out double time);
            if (!parsed && double.IsNaN(cell.Number))
            {
                return true;
            }

            if (!parsed)
            {
                time = cell.Number;
            }

            if (!TryParseFormulaValue(validation.FirstFormula, worksheet, out double first))
            {
                return true;
            }

            return validation.CompareOperator switch
            {
                ExcelDataValidationComparisonOperator.Between =>
                    !TryParseFormulaValue(validation.SecondFormula, worksheet, out double second) || time < first || time > second,
                ExcelDataValidationComparisonOperator.NotBetween =>
                    !TryParseFormulaValue(validation.SecondFormula, worksheet, out double secondForNotBetween) || (time >= first && time <= secondForNotBetween),
                ExcelDataValidationComparisonOperator.Equal => Math.Abs(time - first) > double.Epsilon,
                ExcelDataValidationComparisonOperator.NotEqual => Math.Abs(time - first) <= double.Epsilon,
                ExcelDataValidationComparisonOperator.Greater => time <= first,
                ExcelDataValidationComparisonOperator.Less => time >= first,
                ExcelDataValidationComparisonOperator.GreaterOrEqual => time < first,
                ExcelDataValidationComparisonOperator.LessOrEqual => time > first,
                _ => false
            };
        }

        /// <summary>
        /// Compares the character count of the text chosen by IsValidationInvalid against bounds
        /// cut to int. For example, "abcdef" fails LessOrEqual 5 because 6 &gt; 5.
        /// </summary>
        private static bool IsTextLengthInvalid(IDataValidation validation, string text, IWorksheet worksheet)
        {
            int length = text?.Length ?? 0;
            if (!TryParseFormulaValue(validation.FirstFormula, worksheet, out double first))
            {
                return true;
            }

            int firstLength = (int)first;
            return validation.CompareOperator switch
            {
                ExcelDataValidationComparisonOperator.Between =>
                    !TryParseFormulaValue(validation.SecondFormula, worksheet, out double second) || length < firstLength || length > (int)second,
                ExcelDataValidationComparisonOperator.NotBetween =>
                    !TryParseFormulaValue(validation.SecondFormula, worksheet, out double secondForNotBetween) || (length >= firstLength && length <= (int)secondForNotBetween),
                ExcelDataValidationComparisonOperator.Equal => length != firstLength,
                ExcelDataValidationComparisonOperator.NotEqual => length == firstLength,
                ExcelDataValidationComparisonOperator.Greater => length <= firstLength,
                ExcelDataValidationComparisonOperator.Less => length >= firstLength,
                ExcelDataValidationComparisonOperator.GreaterOrEqual => length < firstLength,
                ExcelDataValidationComparisonOperator.LessOrEqual => length > firstLength,
                _ => false
            };
        }

        /// <summary>
        /// The cell is valid as soon as one list entry matches it, either as a string (compared
        /// exactly and case-sensitively against Value, Value2 text or DisplayText) or numerically
        /// against the cell's number within a small tolerance. A list with no entries therefore
        /// always reports invalid.
        /// </summary>
        private static bool IsListInvalid(IDataValidation validation, IRange cell, IWorksheet worksheet)
        {
            string value = cell.Value;
            string value2 = cell.Value2?.ToString();
            string displayText = cell.DisplayText;
            double number = cell.Number;
            foreach (string listValue in validation.ListOfValues)
            {
                // Entries that read as a literal number, time or date are turned into a number
                // first; "12:00" becomes 0.5 and is then compared as that number's text.
                string normalized = RemoveFormatting(listValue).ToString();
                if (normalized == value || normalized == value2 || normalized == displayText)
                {
                    return false;
                }

                if (!double.IsNaN(number) && double.TryParse(normalized, NumberStyles.Any, CultureInfo.InvariantCulture, out double numericLiteral) && Math.Abs(numericLiteral - number) < 0.0000001)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns a boxed double when the text is a literal number, time or date, and the text
        /// unchanged otherwise; no calc engine is used.
        /// </summary>
        private static object RemoveFormatting(string text)
        {
            if (TryParseLiteralFormulaValue(text, out double number))
            {
                return number;
            }

            return text;
        }

        /// <summary>
        /// Tries the raw Value2 first, then the chosen text in the current culture, then the cell's
        /// own number. A NaN result from any step counts as failure. The culture here differs from
        /// the invariant culture used for bounds.
        /// </summary>
        private static bool TryParseCellNumber(IRange cell, string text, out double number)
        {
            if (SpreadsheetUtils.TryParseDouble(cell.Value2, out number) || double.TryParse(text, NumberStyles.Any, CultureInfo.CurrentCulture, out number))
            {
                return !double.IsNaN(number);
            }

            number = cell.Number;
            return !double.IsNaN(number);
        }

        /// <summary>
        /// DateTime.FromOADate throws ArgumentException for serials outside its supported range;
        /// that becomes a false return instead of an exception.
        /// </summary>
        private static bool TryParseOADate(double value, out DateTime date)
        {
            try
            {
                date = DateTime.FromOADate(value);
                return true;
            }
            catch (ArgumentException)
            {
                date = default;
                return false;
            }
        }

        /// <summary>
        /// Evaluates the rule's first formula on the active worksheet. The cell is valid only when
        /// the result is boolean true or a string that bool.TryParse reads as true. Numbers, error
        /// strings and other results are invalid. The listed exceptions count as invalid; any other
        /// exception propagates.
        /// </summary>
        private static bool IsFormulaInvalid(SfSpreadsheet spreadsheet, IDataValidation validation, string text)
        {
            try
            {
                object? result = spreadsheet.ExcelLibrary.GetActiveWorksheet().CalcEngine.ParseAndComputeFormula(validation.FirstFormula);
                if (result is bool boolResult)
                {
                    return !boolResult;
                }

                return result is not string formulaText || !bool.TryParse(formulaText, out bool parsedResult) || !parsedResult;
            }
            catch (Exception exception) when (exception is ArgumentException
                || exception is ArgumentOutOfRangeException
                || exception is NullReferenceException
                || exception is IndexOutOfRangeException
                || exception is FormatException
                || exception is InvalidCastException)
            {
                return true;
            }
        }

        /// <summary>
        /// Returns defaultValue when the text is neither a literal nor a computable number;
        /// ValidateDialogValue passes NaN so that failure can be detected.
        /// </summary>
        internal static double ParseFormulaValue(string? value, IWorksheet worksheet, double defaultValue)
        {
            return TryParseFormulaValue(value, worksheet, out double parsedValue) ? parsedValue : defaultValue;
        }

        /// <summary>
        /// Literals are tried first, so plain numbers, times and dates never reach the calc engine.
        /// </summary>
        internal static bool TryParseFormulaValue(string? value, IWorksheet worksheet, out double parsedValue)
        {
            parsedValue = 0;
            if (TryParseLiteralFormulaValue(value, out parsedValue))
            {
                return true;
            }

            return TryParseComputedFormulaValue(value, worksheet, out parsedValue);
        }

        /// <summary>
        /// Order matters: "45000" is taken as a number before date parsing can see it, and "10:30"
        /// becomes 0.4375 through the time step. Blank input fails, which lets callers fall through
        /// to the computed path.
        /// </summary>
        private static bool TryParseLiteralFormulaValue(string? value, out double parsedValue)
        {
            parsedValue = 0;
            if (string.IsNullOrWhiteSpace(value))
            {
                return false;
            }

            if (double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out double number))
            {
                parsedValue = number;
                return true;
            }

            if (TryParseTime(value, out double time))
            {
                parsedValue = time;
                return true;
            }

            if (DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dateTime))
            {
                parsedValue = dateTime.ToOADate();
                return true;
            }

            return false;
        }

        /// <summary>
        /// A leading '=' is added when absent, so "A1+1" is computed as "=A1+1". A string result
        /// starting with '#' is treated as an error and fails. DateTime, double and int results are
        /// converted directly, and other results are parsed from their invariant text. A null
        /// engine or one of the listed exceptions yields false.
        /// </summary>
        private static bool TryParseComputedFormulaValue(string? value, IWorksheet worksheet, out double parsedValue)
        {
            parsedValue = 0;
            try
            {
                Syncfusion.XlsIO.Calculate.CalcEngine? calcEngine = worksheet.CalcEngine;
                if (calcEngine == null)
                {
                    return false;
                }

                string expression = value!.StartsWith('=') ? value : "=" + value;
                object? result = calcEngine.ParseAndComputeFormula(expression);
                if (result is string stringResult && stringResult.StartsWith('#'))
                {
                    return false;
                }

                if (result is DateTime dateResult)
                {
                    parsedValue = dateResult.ToOADate();
                    return true;
                }

                if (result is double number)
                {
                    parsedValue = number;
                    return true;
                }

                if (result is int integer)
                {
                    parsedValue = integer;
                    return true;
                }

                if (result != null && double.TryParse(result.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out double parsedResult))
                {
                    parsedValue = parsedResult;
                    return true;
                }
            }
            catch (Exception exception) when (exception is ArgumentException
                || exception is ArgumentOutOfRangeException
                || exception is NullReferenceException
                || exception is IndexOutOfRangeException)
            {
                return false;
            }

            return false;
        }

        /// <summary>
        /// Uses the invariant culture, so parsing does not vary with the user's locale.
        /// </summary>
        private static bool TryParseDate(string? text, out DateTime date)
        {
            return DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out date);
        }

        /// <summary>
        /// Text without ':' and without "am" or "pm" (in any case) is never a time, so "0.5" is
        /// rejected here. NoCurrentDateDefault plus TimeOfDay keeps only the time part; "6 PM"
        /// gives 0.75.
        /// </summary>
        private static bool TryParseTime(string? text, out double time)
        {
            time = 0;
            if (!text!.Contains(':', StringComparison.Ordinal) && !text.Contains("am", StringComparison.OrdinalIgnoreCase) && !text.Contains("pm", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            if (double.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out double serialTime))
            {
                time = serialTime;
                return true;
            }

            if (DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.NoCurrentDateDefault, out DateTime dateTime))
            {
                time = dateTime.TimeOfDay.TotalDays;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Validates a dialog value against the requested validation type and returns the
        /// localized error message that should be surfaced when the value is invalid.
        /// Returns <c>string.Empty</c> when the value is acceptable.
        /// </summary>
        internal static string ValidateDialogValue(string? value, string validationType, IWorksheet worksheet, SfSpreadsheet spreadsheet)
        {
            // NaN marks input that is neither a literal nor a computable expression.
            double parsed = ParseFormulaValue(value, worksheet, double.NaN);
            if (double.IsNaN(parsed))
            {
                return GetValidationErrorMessage(validationType, spreadsheet);
            }

            // Whole-number and text-length bounds must be integral; "2.5" fails because Math.Floor
            // gives 2. Decimal, Date and Time accept any parsed number.
            if ((validationType == "Whole Number" || validationType == "Text Length")
                && parsed != Math.Floor(parsed))
            {
                return GetValidationErrorMessage(validationType, spreadsheet);
            }

            return string.Empty;
        }

        /// <summary>
        /// Maps a dialog type label to its localized message; any label not listed gets the general
        /// data-validation error.
        /// </summary>
        internal static string GetValidationErrorMessage(string validationType, SfSpreadsheet spreadsheet)
        {
            return validationType switch
            {
                "Whole Number" => spreadsheet.Localizer.GetText(SpreadsheetLocaleKeys.WholeNumberError),
                "Decimal" => spreadsheet.Localizer.GetText(SpreadsheetLocaleKeys.DecimalError),
                "Date" => spreadsheet.Localizer.GetText(SpreadsheetLocaleKeys.DateError),
                "Time" => spreadsheet.Localizer.GetText(SpreadsheetLocaleKeys.TimeError),
                "Text Length" => spreadsheet.Localizer.GetText(SpreadsheetLocaleKeys.TextLengthError),
                _ => spreadsheet.Localizer.GetText(SpreadsheetLocaleKeys.DataValidationGeneralError)
            };
        }
    }
}
