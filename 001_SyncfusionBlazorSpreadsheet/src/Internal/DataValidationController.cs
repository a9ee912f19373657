/*
 * Maintains data-validation rules on the active worksheet through XlsIO and records each change
 * for undo and redo. Adding and removing follow one fixed order: check the guards, normalize the
 * range, begin a history transaction, snapshot every cell's rule, change the sheet, snapshot
 * again, then push a command and refresh the grid. Snapshots hold per-cell rule copies that
 * RestoreValidationState can replay one cell at a time. Read-only scans answer two questions:
 * whether a selection mixes different rules, and which rule a range carries. Paired mapping
 * helpers convert the component's type and operator enums to XlsIO's and back.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Syncfusion.XlsIO;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// Handles data validation operations for cells, including adding, removing, 
    /// retrieving validation rules, and checking for duplicate validations.
    /// </summary>
    internal class DataValidationController
    {
        /// <summary>
        /// Set to a non-null component by the constructor and cleared by Dispose, so any member
        /// that reads it after Dispose fails with a null reference.
        /// </summary>
        private SfSpreadsheet _spreadsheet;
        internal bool isPreviousValue;
        internal string PreviousValue;
        
        internal DataValidationController(SfSpreadsheet spreadsheet)
        {
            // A null component is rejected here, which lets every other member dereference it
            // without checks.
            _spreadsheet = spreadsheet ?? throw new ArgumentNullException(nameof(spreadsheet));
        }
        
        /// <summary>
        /// Returns silently, with no history entry, when validation is disabled, the rule or its
        /// range is missing, the sheet is password-protected, or the range fails
        /// NamedRangeValidator.
        /// </summary>
        internal async Task AddValidationAsync(ValidationRule rule)
        {
            if (!_spreadsheet.AllowDataValidation || rule == null || string.IsNullOrEmpty(rule.Range))
            return;
            
            IWorksheet worksheet = _spreadsheet.ExcelLibrary.GetActiveWorksheet();
            if (!ValidateRule(rule.Range, worksheet))
                return;
            
            string normalizedRange = ConditionalFormattingController.ExtractFirstRange(rule.Range);
            // The caller's rule object is changed in place, so ApplyRuleToXlsIO and the caller
            // both see the normalized range.
            rule.Range = normalizedRange;
            
            // The transaction starts before the first snapshot, so the before state, the XlsIO
            // change and the pushed command all belong to one history step.
            _spreadsheet.HistoryManagerModule.BeginTransaction("Add Data Validation");
            
            // Both snapshots cover the same range, so undo and redo can set each cell back to its
            // exact rule, or to no rule.
            ValidationStateSnapshot previousState = CaptureValidationSnapshot(normalizedRange);
            ApplyRuleToXlsIO(worksheet, rule);
            ValidationStateSnapshot currentState = CaptureValidationSnapshot(normalizedRange);
            
            PushValidationChange(normalizedRange, previousState, currentState);
        }

        /// <summary>
        /// Uses the same guards, normalization and snapshot order as AddValidationAsync, but clears
        /// the validations instead of applying a rule.
        /// </summary>
        internal async Task RemoveValidationAsync(string range)
        {
            if (!_spreadsheet.AllowDataValidation || string.IsNullOrEmpty(range))
            return;
            
            IWorksheet worksheet = _spreadsheet.ExcelLibrary.GetActiveWorksheet();
            if (!ValidateRule(range, worksheet))
                return;
            
            string normalizedRange = ConditionalFormattingController.ExtractFirstRange(range);
            
            _spreadsheet.HistoryManagerModule.BeginTransaction("Remove Data Validation");
            
            ValidationStateSnapshot previousState = CaptureValidationSnapshot(normalizedRange);
            ClearValidationFromXlsIO(worksheet, normalizedRange);
            ValidationStateSnapshot currentState = CaptureValidationSnapshot(normalizedRange);
            
            PushValidationChange(normalizedRange, previousState, currentState);
        }
        
        /// <summary>
        /// Scans every cell of each comma- or space-separated range in row-major order. Cells with
        /// no rule, or with type Any, only set HasNormalCell. Each validated cell is compared with
        /// the previous validated one, and the scan stops as soon as two different rules have been
        /// seen. Example: A1 and A2 both hold Integer Between 1 and 10, so the count stays 1. If A2
        /// holds Decimal instead, the count becomes 2, HasMultipleValidations is set and the method
        /// returns early.
        /// </summary>
        internal DataValidationCheckResult CheckDataValidation(string range)
        {
            DataValidationCheckResult result = new DataValidationCheckResult();
            IWorksheet worksheet = _spreadsheet.ExcelLibrary.GetActiveWorksheet();
            string[] ranges = SplitRanges(range);
            result.ValidationCount = 0;
            
            // Seeded from the validation of the active sheet's whole Range. When that is non-null,
            // the first validated cell is compared against it instead of being adopted at the null
            // branch below.
            IDataValidation previousValidation = _spreadsheet.WorkBook.ActiveSheet.Range.DataValidation;
            
            foreach (string currentRange in ranges)
            {
                IRange rangeObj = worksheet.Range[currentRange];
                int startRow = rangeObj.Row;
                int endRow = rangeObj.LastRow;
                int startCol = rangeObj.Column;
                int endCol = rangeObj.LastColumn;
                
                for (int row = startRow; row <= endRow; row++)
                {
                    for (int col = startCol; col <= endCol; col++)
                    {
                        IDataValidation currentValidation = worksheet[row, col]?.DataValidation;
                        
                        // Cells without a rule do not replace previousValidation, so blank gaps
                        // between two equal rules do not count as a difference.
                        if (currentValidation == null || currentValidation.AllowType == ExcelDataType.Any)
                        {
                            result.HasNormalCell = true;
                            continue;
                        }
                        
                        if (previousValidation == null)
                        {
                            previousValidation = currentValidation;
                            result.ValidationCount = 1;
                            continue;
                        }
                        
                        if (previousValidation.AllowType == currentValidation.AllowType)
                        {
                            result.ValidationCount = UpdateValidationCountForSameType(previousValidation, currentValidation, result.ValidationCount);
                        }
                        else
                        {
                            result.ValidationCount++;
                        }

                        if (result.ValidationCount > 1)
                        { 
                            result.HasMultipleValidations = true; 
                            return result;
                        }
                        
                        previousValidation = currentValidation;
                    }
                }
            }
            
            return result;
        }
        
        /// <summary>
        /// Returns 1 when the operator matches, the first values match and the second values match;
        /// in every other case it returns the count plus one. For each value, an equal non-null
        /// formula is enough to count as a match; for Date and Time rules an equal DateTime also
        /// is, and for other types two null formulas are.
        /// </summary>
        private static int UpdateValidationCountForSameType(IDataValidation validation, IDataValidation cellValidation, int validationCount)
        {
            bool isDateOrTime = validation.AllowType == ExcelDataType.Date || validation.AllowType == ExcelDataType.Time;
            if (validation.CompareOperator == cellValidation.CompareOperator)
            {
                if ((validation.FirstFormula != null && validation.FirstFormula == cellValidation.FirstFormula) ||
                    (isDateOrTime ? validation.FirstDateTime == cellValidation.FirstDateTime : validation.FirstFormula == null && cellValidation.FirstFormula == null))
                {
                    if ((validation.SecondFormula != null && validation.SecondFormula == cellValidation.SecondFormula) ||
                        (isDateOrTime ? validation.SecondDateTime == cellValidation.SecondDateTime : validation.SecondFormula == null && cellValidation.SecondFormula == null))
                    {
                        return 1;
                    }
                    else
                        return validationCount + 1;
                }
                else
                    return validationCount + 1;
            }
            else
                return validationCount + 1;
        }

        /// <summary>
        /// Returns the first non-Any rule found in row-major order, or null when there is none. The
        /// returned rule's Range is the whole sub-range being scanned, not the single cell where
        /// the rule was found.
        /// </summary>
        internal ValidationRule GetValidationRuleForRange(string range)
        {
            ValidationRule rule = null;
            string[] ranges = SplitRanges(range);
            
            foreach (string currentRange in ranges)
            {
                IRange rangeObj = _spreadsheet.ExcelLibrary.GetActiveWorksheet().Range[currentRange];
                int startRow = rangeObj.Row;
                int endRow = rangeObj.LastRow;
                int startCol = rangeObj.Column;
                int endCol = rangeObj.LastColumn;
                
                for (int row = startRow; row <= endRow; row++)
                {
                    for (int col = startCol; col <= endCol; col++)
                    {
                        IDataValidation validation = _spreadsheet.ExcelLibrary.GetActiveWorksheet()[row, col]?.DataValidation;
                        
                        if (validation != null && validation.AllowType != ExcelDataType.Any)
                        {
                            rule = CreateRuleSnapshot(currentRange, validation);
                            return rule;
                        }
                    }
                }
            }
            
            return rule;
        }
        
        /// <summary>
        /// Records one state per cell, including cells with no rule (Validation null), so restoring
        /// also clears rules that had been added. For "A1:B2" it yields four states, in the order
        /// A1, B1, A2, B2.
        /// </summary>
        internal ValidationStateSnapshot CaptureValidationSnapshot(string range)
        {
            ValidationStateSnapshot snapshot = new ValidationStateSnapshot { Range = range ?? string.Empty };
            IWorksheet worksheet = _spreadsheet.ExcelLibrary.GetActiveWorksheet();
            
            foreach (string currentRange in SplitRanges(range))
            {
                IRange rangeObj = worksheet.Range[currentRange];
                int startRow = rangeObj.Row;
                int endRow = rangeObj.LastRow;
                int startCol = rangeObj.Column;
                int endCol = rangeObj.LastColumn;
                
                for (int row = startRow; row <= endRow; row++)
                {
                    for (int col = startCol; col <= endCol; col++)
                    {
                        snapshot.CellStates.Add(CreateCellValidationState(worksheet[row, col]));
                    }
                }
            }
            
            return snapshot;
        }
        
        /// <summary>
        /// Returns null for a null cell, a cell with no validation, or a validation of type Any.
        /// Any other rule is copied into a ValidationRule keyed by the cell's own address.
        /// </summary>
        internal static ValidationRule GetValidationRuleForCell(IRange cell)
        {
            IDataValidation validation = cell?.DataValidation;
            
            if (validation != null && validation.AllowType != ExcelDataType.Any)
            {
                return CreateRuleSnapshot(cell.AddressLocal, validation);
            }
            
            return null;
        }
        
        /// <summary>
        /// Replays one snapshot entry. A null or Any rule clears any real validation on the cell.
        /// Any other rule is written back after its Range is pointed at this cell, which mutates
        /// the rule object taken from the snapshot. An empty address does nothing.
        /// </summary>
        internal void RestoreValidationState(IWorksheet worksheet, string cellAddress, ValidationRule rule)
        {
            if (string.IsNullOrEmpty(cellAddress))
                return;
                
            IRange range = worksheet.Range[cellAddress];
            
            if (rule == null || rule.Type == ValidationType.Any)
            {
                IDataValidation existingValidation = range.DataValidation;
                if (existingValidation != null && existingValidation.AllowType != ExcelDataType.Any)
                {
                    range.Clear(ExcelClearOptions.ClearDataValidations);
                }
                return;
            }
            
            rule.Range = range.AddressLocal ?? cellAddress;
            ApplyRuleToXlsIO(worksheet, rule);
        }

        private static CellValidationState CreateCellValidationState(IRange cell)
        {
            return new CellValidationState
            {
                CellAddress = cell.AddressLocal,
                Validation = GetValidationRuleForCell(cell)
            };
        }
        
        /// <summary>
        /// Stores the selection, the active sheet, the active cell and both scroll offsets with the
        /// two snapshots, so the command can restore the view as well as the rules. ContentRefresh
        /// is raised only after the push.
        /// </summary>
        private void PushValidationChange(string range, ValidationStateSnapshot previousState, ValidationStateSnapshot currentState)
        {
            Sheet sheet = _spreadsheet.GetActiveSheet();
            VirtualScrollController scrollController = _spreadsheet.VirtualScrollController;
            
            DataValidationCommand command = new DataValidationCommand(
                _spreadsheet,
                range,
                previousState,
                currentState,
                sheet.SelectedRange,
                _spreadsheet.ActiveSheet,
                sheet.ActiveCell,
                scrollController.ScrollTop,
                scrollController.ScrollLeft
            );
            
            _spreadsheet.HistoryManagerModule.Push(command);
            _spreadsheet.EventAggregator.Notify("ContentRefresh", null);
        }
        
        /// <summary>
        /// Removes validations from every worksheet in the workbook directly, without snapshots or
        /// history.
        /// </summary>
        internal void ClearDataValidationForExport()
        {
            foreach (IWorksheet sheet in _spreadsheet.WorkBook.Worksheets)
            {
                sheet?.Range.Clear(ExcelClearOptions.ClearDataValidations);
            }
        }
        
        /// <summary>
        /// Fails for any password-protected sheet, whatever the range.
        /// </summary>
        private static bool ValidateRule(string range, IWorksheet worksheet)
        {
            if (worksheet.IsPasswordProtected)
                return false;
            
            return NamedRangeValidator.IsValidMultiRange(range);
        }
        
        /// <summary>
        /// Treats commas and spaces the same and drops empty parts, so "A1:B2, C3" gives ["A1:B2",
        /// "C3"].
        /// </summary>
        private static string[] SplitRanges(string range)
        {
            return range.Replace(",", " ", StringComparison.Ordinal).Split(' ', StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// Value1 depends on the type. For a Custom (Formula) rule, a quoted "\"abc\"" becomes abc
        /// and A1&gt;0 becomes =A1&gt;0. For other types it goes through NormalizeValidationValue,
        /// so $B$2 becomes =B2 and 5 stays 5. ShowInCellDropdown is the inverse of XlsIO's suppress
        /// flag.
        /// </summary>
        private static ValidationRule CreateRuleSnapshot(string range, IDataValidation validation)
        {
            string formula1 = validation.FirstFormula;
            return new ValidationRule
            {
                Range = range,
                Type = MapAllowType(validation.AllowType),
                Operator = MapOperator(validation.CompareOperator),
                Value1 = validation.AllowType == ExcelDataType.Formula && IsQuotedString(formula1)
                    ? formula1.Trim('"')
                    : validation.AllowType == ExcelDataType.Formula
                        ? "=" + formula1
                        : NormalizeValidationValue(formula1),
                Value2 = NormalizeValidationValue(validation.SecondFormula),
                ListSource = GetListSource(validation),
                IgnoreBlank = validation.IsEmptyCellAllowed,
                ShowInCellDropdown = !validation.IsSuppressDropDownArrow
            };
        }

        /// <summary>
        /// Null, empty and non-reference values come back unchanged. Only cell references get a
        /// leading "=" and lose their "$" signs.
        /// </summary>
        private static string NormalizeValidationValue(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;

            if (!IsCellReferenceValue(value))
                return value;

            return "=" + value.Replace("$", string.Empty, StringComparison.Ordinal);
        }

        private static bool IsQuotedString(string value)
        {
            return !string.IsNullOrEmpty(value) && value.StartsWith('"') && value.EndsWith('"');
        }

        /// <summary>
        /// Matches an optional sheet prefix (quoted, or an identifier followed by "!") and then a
        /// single cell or an area, each part allowing "$" anchors, with case ignored.
        /// "Sheet1!$A$1:B2" and "c5" match; "5" and "A1+1" do not.
        /// </summary>
        internal static bool IsCellReferenceValue(string value)
        {
            return Regex.IsMatch(value, @"^(?:(?:'[^']+'|[A-Za-z_][A-Za-z0-9_]*)!)?\$?[A-Z]+\$?[0-9]+(?::\$?[A-Z]+\$?[0-9]+)?$", RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// True when the text parses as an invariant-culture number or as an invariant-culture
        /// date/time.
        /// </summary>
        internal static bool IsNumericDateOrTimeValue(string value)
        {
            return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _) ||
                DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out _);
        }

        /// <summary>
        /// Called for every rule type, so non-list rules also carry a ListSource built from their
        /// first formula. With no DataRange the formula is treated as a literal list and its quotes
        /// are trimmed. With a DataRange it gets "=" and its "$" signs are removed.
        /// </summary>
        private static string GetListSource(IDataValidation validation)
        {
            if (validation == null || string.IsNullOrEmpty(validation.FirstFormula))
                return string.Empty;

            if (validation.DataRange == null)
                return validation.FirstFormula.Trim('"');

            return "=" + validation.FirstFormula.Replace("$", string.Empty, StringComparison.Ordinal);
        }

        /// <summary>
        /// AllowType is set first because ApplyValues branches on the validation's AllowType, not
        /// on the rule's type. Operator and values apply only to the comparison types. IgnoreBlank
        /// and the dropdown flag are written for every type.
        /// </summary>
        internal void ApplyRuleToXlsIO(IWorksheet worksheet, ValidationRule rule)
        {
            IDataValidation validation = worksheet.Range[rule.Range].DataValidation;
            validation.AllowType = MapAllowType(rule.Type);
            if (rule.Type != ValidationType.List && rule.Type != ValidationType.Custom)
            {
                validation.CompareOperator = MapOperator(rule.Operator);
                ApplyValues(validation, rule);
            }
            else if (rule.Type == ValidationType.List)
            {
                ApplyListValidation(validation, rule);
            }
            else if (rule.Type == ValidationType.Custom)
            {
                // A custom value that starts with "=" is stored as a formula. Any other value is
                // passed through QuoteString first.
                validation.FirstFormula = rule.Value1.StartsWith('=') ? rule.Value1 : ConditionalFormattingXlsIOMapper.QuoteString(rule.Value1);
            }
            validation.IsEmptyCellAllowed = rule.IgnoreBlank;
            validation.IsSuppressDropDownArrow = !rule.ShowInCellDropdown;
        }
        
        private static void ClearValidationFromXlsIO(IWorksheet worksheet, string range)
        {
            worksheet.Range[range].Clear(ExcelClearOptions.ClearDataValidations);
        }
        
        /// <summary>
        /// For Date and Time, Value1 is always written, even when empty it becomes
        /// default(DateTime). Value2 is written only when present. For the other types, each
        /// formula is written only when its value is non-empty.
        /// </summary>
        private static void ApplyValues(IDataValidation validation, ValidationRule rule)
        {
            if (validation.AllowType == ExcelDataType.Date || validation.AllowType == ExcelDataType.Time)
            {
                validation.FirstDateTime = TryParseDateTime(rule.Value1);
                if (!string.IsNullOrEmpty(rule.Value2))
                    validation.SecondDateTime = TryParseDateTime(rule.Value2);
            }
            else
            {
                if (!string.IsNullOrEmpty(rule.Value1))
                    validation.FirstFormula = NormalizeFormula(rule.Value1);
                if (!string.IsNullOrEmpty(rule.Value2))
                    validation.SecondFormula = NormalizeFormula(rule.Value2);
            }
        }
        
        /// <summary>
        /// Numbers are read as OLE Automation dates, so "1.5" means noon of OA day 1. Other text is
        /// parsed with invariant culture, and anything unparseable gives default(DateTime).
        /// DateTime.FromOADate throws for numbers outside its valid range.
        /// </summary>
        private static DateTime TryParseDateTime(string value)
        {
            if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double oaDate))
                return DateTime.FromOADate(oaDate);
            if (DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dateValue))
                return dateValue;
            return default;
        }
        
        /// <summary>
        /// Only text that begins with "=" is upper-cased, so "=a1" becomes "=A1" while "10" and
        /// "abc" pass through unchanged.
        /// </summary>
        private static string NormalizeFormula(string value)
        {
            if (!value.StartsWith('='))
                return value;
            
            return value.ToUpperInvariant();
        }
        
        /// <summary>
        /// ListOfValues is always set from a comma split, for example "Yes,No" becomes ["Yes",
        /// "No"]. A source starting with "=" then has every "$" and "=" removed and is tried in
        /// order: as a calc-engine library function named by the text before "(", then as a named
        /// range in the active sheet's scope, and otherwise as a range address. Example:
        /// "=$A$1:$A$5" becomes "A1:A5", which has no "(" and is not a named range, so it is
        /// assigned as DataRange.
        /// </summary>
        private void ApplyListValidation(IDataValidation validation, ValidationRule rule)
        {
            string[] options = rule.ListSource.Split(',');
            validation.ListOfValues = options;
            
            if (rule.ListSource.StartsWith('='))
            {
                string modifiedFormula = rule.ListSource.Replace("$", "", StringComparison.Ordinal).Replace("=", "", StringComparison.Ordinal);
                int startBracket = modifiedFormula.IndexOf('(', StringComparison.Ordinal);
                
                if (startBracket > -1 && _spreadsheet.ExcelLibrary.GetActiveWorksheet().CalcEngine.LibraryFunctions[modifiedFormula.Substring(0, startBracket).ToUpperInvariant()] != null)
                {
                    validation.FirstFormula = modifiedFormula;
                }
                else
                {
                    string sheetName = _spreadsheet.GetActiveSheet()?.Name ?? string.Empty;
                    if (_spreadsheet.NamedRangeController?.FindNamedRange(modifiedFormula, sheetName) != null)
                    {
                        validation.FirstFormula = modifiedFormula;
                    }
                    else
                    {
                        validation.DataRange = _spreadsheet.WorkBook.ActiveSheet.Range[modifiedFormula];
                    }
                }
            }
        }
        
        /// <summary>
        /// List maps to User and Custom maps to Formula. Any value not listed falls back to Any,
        /// which the scans treat as no rule. The reverse mapping below mirrors these pairs.
        /// </summary>
        private static ExcelDataType MapAllowType(ValidationType type)
        {
            return type switch
            {
                ValidationType.WholeNumber => ExcelDataType.Integer,
                ValidationType.Decimal => ExcelDataType.Decimal,
                ValidationType.Date => ExcelDataType.Date,
                ValidationType.Time => ExcelDataType.Time,
                ValidationType.TextLength => ExcelDataType.TextLength,
                ValidationType.Custom => ExcelDataType.Formula,
                ValidationType.List => ExcelDataType.User,
                _ => ExcelDataType.Any
            };
        }
        
        /// <summary>
        /// Unlisted operators fall back to Between, and the reverse mapping below does the same.
        /// </summary>
        private static ExcelDataValidationComparisonOperator MapOperator(ValidationOperator comparisonOperator)
        {
            return comparisonOperator switch
            {
                ValidationOperator.Between => ExcelDataValidationComparisonOperator.Between,
                ValidationOperator.NotBetween => ExcelDataValidationComparisonOperator.NotBetween,
                ValidationOperator.EqualTo => ExcelDataValidationComparisonOperator.Equal,
                ValidationOperator.NotEqualTo => ExcelDataValidationComparisonOperator.NotEqual,
                ValidationOperator.GreaterThan => ExcelDataValidationComparisonOperator.Greater,
                ValidationOperator.LessThan => ExcelDataValidationComparisonOperator.Less,
                ValidationOperator.GreaterThanOrEqualTo => ExcelDataValidationComparisonOperator.GreaterOrEqual,
                ValidationOperator.LessThanOrEqualTo => ExcelDataValidationComparisonOperator.LessOrEqual,
                _ => ExcelDataValidationComparisonOperator.Between
            };
        }

        private static ValidationType MapAllowType(ExcelDataType type)
        {
            return type switch
            {
                ExcelDataType.Integer => ValidationType.WholeNumber,
                ExcelDataType.Decimal => ValidationType.Decimal,
                ExcelDataType.Date => ValidationType.Date,
                ExcelDataType.Time => ValidationType.Time,
                ExcelDataType.TextLength => ValidationType.TextLength,
                ExcelDataType.Formula => ValidationType.Custom,
                ExcelDataType.User => ValidationType.List,
                _ => ValidationType.Any
            };
        }

        private static ValidationOperator MapOperator(ExcelDataValidationComparisonOperator comparisonOperator)
        {
            return comparisonOperator switch
            {
                ExcelDataValidationComparisonOperator.Between => ValidationOperator.Between,
                ExcelDataValidationComparisonOperator.NotBetween => ValidationOperator.NotBetween,
                ExcelDataValidationComparisonOperator.Equal => ValidationOperator.EqualTo,
                ExcelDataValidationComparisonOperator.NotEqual => ValidationOperator.NotEqualTo,
                ExcelDataValidationComparisonOperator.Greater => ValidationOperator.GreaterThan,
                ExcelDataValidationComparisonOperator.Less => ValidationOperator.LessThan,
                ExcelDataValidationComparisonOperator.GreaterOrEqual => ValidationOperator.GreaterThanOrEqualTo,
                ExcelDataValidationComparisonOperator.LessOrEqual => ValidationOperator.LessThanOrEqualTo,
                _ => ValidationOperator.Between
            };
        }
        
        /// <summary>
        /// Clears state and drops the component reference; the controller cannot be used again
        /// after this call.
        /// </summary>
        internal void Dispose()
        {
            isPreviousValue = false;
            PreviousValue = null;
            _spreadsheet = null;
        }
    }
}
