/*
 * Keeps the XlsIO worksheet's AutoFilters and the Blazor Sheet model in step. Conditions, text
 * values or dynamic date filters are written to the worksheet filters, the worksheet rows' hidden
 * flags are read back into the sheet's HiddenRow set and HiddenRows list, and that list is sent to
 * the browser through sfBlazor.Spreadsheet script calls. Each user-facing change first opens a
 * history transaction and pushes a FilterCommand holding copies of the current filter state, so
 * the snapshot must be taken before anything is changed. For a range refresh, the caller captures
 * conditional and value state with CaptureConditionalFilters and GetFilterStateValue, and
 * RefreshFilterRangeAsync replays it afterwards.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Syncfusion.Blazor.Data;
using Syncfusion.Blazor.Popups;
using Syncfusion.XlsIO;
using Syncfusion.XlsIO.Implementation;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// Provides advanced filtering capabilities for spreadsheet data.
    /// </summary>
    /// <remarks>
    /// The FilterController class enables users to filter spreadsheet data based on various criteria including:
    ///
    /// 1. Dynamic filters for dates (Today, Tomorrow, This Week, etc.)
    /// 2. Conditional filters (Equal, Not Equal, Greater Than, Contains, etc.)
    /// 3. Text pattern filters (Begins With, Ends With, Does Not Contain, etc.)
    ///
    /// Key features:
    /// - Supports multi-criteria filtering (applying multiple filters simultaneously)
    /// - Maintains filter state across spreadsheet operations
    /// - Handles large datasets with virtual scrolling to hide filtered rows
    /// - Applies filters to specific ranges or entire columns
    /// - Visually indicates active filters in the UI
    /// </remarks>
    internal partial class FilterController
    {
        /// <summary>
        /// Set by UpdateFilterIconState, which drops it to false and raises it again around two
        /// FilterComponentUpdate notifications.
        /// </summary>
        internal bool IsFilterIconClicked { get; set; }

        internal bool ExcelDialog { get; set; }

        /// <summary>
        /// Column whose header filter icon was clicked last; dropped in Dispose.
        /// </summary>
        internal SpreadsheetColumn FilterIconColumn { get; set; }

        /// <summary>
        /// Set once in the constructor and never null until Dispose clears it; almost every method
        /// reaches the workbook, the history and the browser through it.
        /// </summary>
        private SfSpreadsheet Parent { get; set; }

        /// <summary>
        /// Dialog placement strings, both "center" unless something else assigns them.
        /// </summary>
        internal string FilterDialogXposition { get; set; } = "center";

        internal string FilterDialogYposition { get; set; } = "center";

        internal string ClickedCheckBoxId { get; set; } = string.Empty;

        internal bool IsFilterDialogShow { get; set; }

        internal bool IsSubMenuClick { get; set; }

        internal SfDialog FilterDialogInstance { get; set; }

        internal Type Type { get; set; }

        internal bool IsSelectAllClicked { get; set; }

        /// <summary>
        /// Only cleared by Dispose in this class.
        /// </summary>
        internal List<object> _uniqueColumnValues { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="FilterController"/> class.
        /// </summary>
        /// <param name="spreadsheet">The spreadsheet instance to which this filter controller is attached.</param>
        internal FilterController(SfSpreadsheet spreadsheet)
        {
            // A null spreadsheet throws at once, so every other member can use Parent without
            // checking it.
            this.Parent = spreadsheet ?? throw new System.ArgumentNullException(nameof(spreadsheet));
        }

        /// <summary>
        /// Retrieves the AutoFilter associated with a specific column index in the worksheet.
        /// </summary>
        /// <param name="columnIndex">The index of the column for which to retrieve the filter.</param>
        /// <returns>The AutoFilter object for the specified column, or null if no filter exists.</returns>

        internal IAutoFilter GetAutoFilterByColumnIndex(int columnIndex)
        {
            // Filters are always looked up on the active worksheet, never on a chosen sheet.
            IWorksheet sheet = this.Parent.ExcelLibrary.GetActiveWorksheet();
            // With no filter range there are no filters, so a null result here means filtering is
            // not on for this sheet.
            if (sheet.AutoFilters.FilterRange == null) { return null; }

            IRange range = sheet.AutoFilters.FilterRange;
            // Columns outside the filter range have no filter; columnIndex is in the same 1-based
            // sheet numbering as FilterRange.Column.
            if (columnIndex < range.Column || columnIndex > range.LastColumn) { return null; }

            // AutoFilters are indexed from the range's first column: with a range over columns 3
            // to 7, column 5 gives delta 2 and AutoFilters[2].
            int delta = columnIndex - range.Column;
            // Guards against a filter collection shorter than the range, so a column inside the
            // range but past the last filter still returns null.
            if (delta < 0 || delta >= sheet.AutoFilters.Count) { return null; }

            return sheet.AutoFilters[delta];
        }

        /// <summary>
        /// Returns a boxed int, long or double, or null when the text does not parse; isInteger
        /// wins over isLong, and with neither set "12" becomes 12.0 and "abc" becomes null.
        /// </summary>
        internal static object TryParseNullable(string val, bool isInteger = false, bool isLong = false)
        {
            // Parsing follows the current culture, because no format provider is passed.
            if (isInteger)
            {
                return int.TryParse(val, out int intResult) ? intResult : null;
            }

            if (isLong)
            {
                return long.TryParse(val, out long longResult) ? longResult : null;
            }

            return double.TryParse(val, out double result) ? result : null;
        }

        /// <summary>
        /// Set by the column-reading helpers when a listed cell's raw Value text differs from its
        /// DisplayText; reset at the start of each ExtractColumnDataAsync call.
        /// </summary>
        internal bool IsMatched { get; set; } = false;

        /// <summary>
        /// Reduces the virtual track by updating visibility of rows with any active filters.
        /// </summary>
        /// <returns>A task representing the asynchronous operation.</returns>
        internal async Task ReduceVirtualTrackAsync()
        {
            // Reads the used range of the workbook sheet, not the filter range, so every used row
            // gets its hidden flag copied.
            IWorksheet sheet = this.Parent.ExcelLibrary.GetActiveWorksheet();
            var activeSheet = this.Parent.GetActiveSheet();
            IRange usedRange = sheet.UsedRange;

            // Copies each used row's hidden flag into the sheet's HiddenRows list; nothing is
            // filtered here, the worksheet rows must already carry their flags.
            await UpdateRowVisibilityAsync(sheet, activeSheet, usedRange.Row, usedRange.LastRow).ConfigureAwait(false);
        }

        /// <summary>
        /// Applies a filter to the spreadsheet based on the specified column and filter criteria.
        /// </summary>
        /// <param name="column">The spreadsheet column to be filtered.</param>
        /// <param name="operator1">The first filter operator (e.g., "Equal", "Greater", etc.).</param>
        /// <param name="value1">The first value to compare against in the filter.</param>
        /// <param name="operator2">The second filter operator for a second criterion (optional).</param>
        /// <param name="value2">The second value for a second filter criterion (optional).</param>
        /// <param name="predicate">The logical operator that connects two filter criteria - "and" or "or" (optional).</param>
        /// <returns>A task representing the asynchronous operation.</returns>
        internal async Task ApplyFilterAsync(SpreadsheetColumn column, string operator1, object value1, string operator2, object value2, string predicate = "and")
        {
            // The filter range is created from the used range before the action event fires, so it
            // stays in place even when the event cancels the filter.
            await EnsureFilterRangeExistsAsync(this.Parent.ExcelLibrary.GetActiveWorksheet()).ConfigureAwait(false);

            // A false result from the action-begin event stops the filter before any condition is
            // written.
            if (!this.Parent.TriggerActionBegin("Filter")) { return; }

            // Goes through Parent.FilterModule rather than this instance; a column outside the
            // filter range gives null here.
            IAutoFilter filter = this.Parent.FilterModule.GetAutoFilterByColumnIndex(column.Index);

            // The first condition is always written; an unknown operator name falls back to Equal.
            SetFilterCondition(filter.FirstCondition, operator1, value1);

            // A second condition needs both its operator and value; without either, IsAnd and the
            // second condition keep whatever they held.
            if (operator2 != null && value2 != null)
            {
                // Any predicate other than the exact text "and", including "And" or null, joins
                // the two conditions with OR.
                filter.IsAnd = predicate == "and";
                SetFilterCondition(filter.SecondCondition, operator2, value2);
            }

            // Recomputes hidden rows, refreshes charts, records the filtered column and updates
            // the browser, in that order.
            await ProcessFilterApplicationAsync(column, filter, operator1, operator2, value1, value2).ConfigureAwait(false);

            // Telemetry is logged only after the filter has been applied, and only when the action
            // was not cancelled.
            SpreadsheetTelemetry.LogTelemetry(this.Parent, true, "Filtering");

            this.Parent.TriggerActionComplete("Filter");
        }

        /// <summary>
        /// Maps the PascalCase operator names used by ApplyFilterAsync; the lowercase names written
        /// by GetOperatorString go through SetFilterConditions instead.
        /// </summary>
        internal static void SetFilterCondition(IAutoFilterCondition condition, string operatorString, object value)
        {
            // Any name not listed, including null and differently cased names such as "equal",
            // becomes Equal.
            ExcelFilterCondition conditionOperator = operatorString switch
            {
                "Equal" => ExcelFilterCondition.Equal,
                "NotEqual" => ExcelFilterCondition.NotEqual,
                "Greater" => ExcelFilterCondition.Greater,
                "GreaterOrEqual" => ExcelFilterCondition.GreaterOrEqual,
                "Less" => ExcelFilterCondition.Less,
                "LessOrEqual" => ExcelFilterCondition.LessOrEqual,
                "StartsWith" => ExcelFilterCondition.BeginsWith,
                "DoesNotStartWith" => ExcelFilterCondition.DoesNotBeginWith,
                "EndsWith" => ExcelFilterCondition.EndsWith,
                "DoesNotEndWith" => ExcelFilterCondition.DoesNotEndWith,
                "Contains" => ExcelFilterCondition.Contains,
                "DoesNotContain" => ExcelFilterCondition.DoesNotContain,
                _ => ExcelFilterCondition.Equal
            };

            // The operator is set before the value, and stays set even when the value is null.
            condition.ConditionOperator = conditionOperator;
            SetConditionValue(condition, value);
        }

        /// <summary>
        /// A null value returns early, so the condition keeps its previous String or Double.
        /// </summary>
        private static void SetConditionValue(IAutoFilterCondition condition, object value)
        {
            if (value == null)
            {
                return;
            }

            switch (value)
            {
                // Numbers go to Double and text to String; int 5 is stored as 5.0.
                case int intValue:
                    condition.Double = intValue;
                    break;
                case double doubleValue:
                    condition.Double = doubleValue;
                    break;
                case string stringValue:
                    condition.String = stringValue;
                    break;
                // Dates are stored as text in the current culture's format, not as numbers.
                case DateTime dateTimeValue:
                    condition.String = dateTimeValue.ToString(CultureInfo.CurrentCulture);
                    // Values of any other type, such as long or decimal, leave the condition's
                    // value unchanged.
                    break;
            }
        }

        /// <summary>
        /// Applies a date-time based filter to a spreadsheet column using predefined date filter types.
        /// </summary>
        /// <param name="column">The spreadsheet column to be filtered.</param>
        /// <param name="dateFilterType">The type of date filter to apply (e.g., "Today", "Yesterday", "ThisWeek").</param>
        /// <remarks>
        /// Supported date filter types include:
        /// - Today: Filters for records with today's date
        /// - Tomorrow: Filters for records with tomorrow's date
        /// - Yesterday: Filters for records with yesterday's date
        /// - ThisWeek/NextWeek/LastWeek: Filters for records in specific week periods
        /// - ThisMonth/NextMonth/LastMonth: Filters for records in specific month periods
        /// - ThisYear/NextYear/LastYear: Filters for records in specific year periods
        /// </remarks>
        internal async Task ApplyDateTimeFilterAsync(SpreadsheetColumn column, string dateFilterType)
        {
            // The transaction and state snapshot come first so undo brings back the state before
            // this date filter.
            await BeginFilterTransactionAsync("Filter Operation").ConfigureAwait(false);

            // Creates the filter range from the used range if filtering was not yet on.
            await EnsureFilterRangeExistsAsync(this.Parent.ExcelLibrary.GetActiveWorksheet()).ConfigureAwait(false);

            // The column index is 1-based, as used by GetAutoFilterByColumnIndex.
            SetDateTimeFilterCondition(this.GetAutoFilterByColumnIndex(column.Index), dateFilterType);

            // Updates the HiddenRow set before the HiddenRows list, then records the column and
            // refreshes the view.
            await FinalizeFilterOperationAsync(column).ConfigureAwait(false);
        }

        /// <summary>
        /// Accepts both the spaced labels and the joined names, such as "This Week" and "ThisWeek",
        /// the same set IsDateTimeOperator recognises.
        /// </summary>
        private static void SetDateTimeFilterCondition(IAutoFilter filter, string filterType)
        {
            // An unrecognised name falls back to Today, so a bad label still filters rather than
            // failing.
            DynamicFilterType dynamicFilterType = filterType switch
            {
                "Today" => DynamicFilterType.Today,
                "Tomorrow" => DynamicFilterType.Tomorrow,
                "Yesterday" => DynamicFilterType.Yesterday,
                "ThisWeek" or "This Week" => DynamicFilterType.ThisWeek,
                "NextWeek" or "Next Week" => DynamicFilterType.NextWeek,
                "LastWeek" or "Last Week" => DynamicFilterType.LastWeek,
                "NextMonth" or "Next Month" => DynamicFilterType.NextMonth,
                "ThisMonth" or "This Month" => DynamicFilterType.ThisMonth,
                "LastMonth" or "Last Month" => DynamicFilterType.LastMonth,
                "Next Quarter" or "NextQuarter" => DynamicFilterType.NextQuarter,
                "This Quarter" or "ThisQuarter" => DynamicFilterType.ThisQuarter,
                "Last Quarter" or "LastQuarter" => DynamicFilterType.LastQuarter,
                "NextYear" or "Next Year" => DynamicFilterType.NextYear,
                "ThisYear" or "This Year" => DynamicFilterType.ThisYear,
                "LastYear" or "Last Year" => DynamicFilterType.LastYear,
                _ => DynamicFilterType.Today
            };

            // Replaces whatever the column's filter held with a relative-date filter from the
            // library.
            filter.AddDynamicFilter(dynamicFilterType);
        }

        /// <summary>
        /// Captures the current conditional filter state into a dictionary keyed by column index.
        /// </summary>
        /// <param name="filterColumns">The filtered columns to capture conditional filter state for.</param>
        internal Dictionary<int, ConditionalFilterInfo> CaptureConditionalFilters(IDictionary<int, SpreadsheetColumn> filterColumns)
        {
            // Keys are 1-based sheet column indexes taken from the input dictionary.
            var conditionalStates = new Dictionary<int, ConditionalFilterInfo>();

            foreach (var column in filterColumns)
            {
                int columnIndex = column.Key;
                IAutoFilter filter = this.GetAutoFilterByColumnIndex(columnIndex);
                // Columns outside the filter range, or without a first condition, are skipped
                // rather than reported.
                if (filter?.FirstCondition == null)
                {
                    continue;
                }

                // Only columns whose filter says a first condition is set are captured; value-list
                // and date filters are left to GetFilterStateValue.
                if (filter is AutoFilterImpl filterImpl && filterImpl.IsFirstCondition)
                {
                    conditionalStates[columnIndex] = CreateConditionalFilterInfo(filter, filterImpl);
                }
            }

            return conditionalStates;
        }

        /// <summary>
        /// Builds the record that ApplyConditionalFilterAsync reads back, using the lowercase
        /// operator names that SetFilterConditions understands.
        /// </summary>
        private static ConditionalFilterInfo CreateConditionalFilterInfo(IAutoFilter filter, AutoFilterImpl filterImpl)
        {
            var info = new ConditionalFilterInfo
            {
                Operator1 = GetOperatorString(filter.FirstCondition.ConditionOperator),
                Value1 = filter.FirstCondition.String ?? (object)filter.FirstCondition.Double
            };

            // The second operator, value and predicate stay null unless the filter says a second
            // condition is set.
            if (filterImpl.IsSecondCondition)
            {
                info.Operator2 = GetOperatorString(filter.SecondCondition.ConditionOperator);
                info.Value2 = filter.SecondCondition.String ?? (object)filter.SecondCondition.Double;
                // Stored as "and" or "or", matching the test in ApplyConditionalFilterAsync.
                info.Predicate = filter.IsAnd ? "and" : "or";
            }

            return info;
        }

        /// <summary>
        /// Produces the lowercase names that SetFilterConditions maps back; operators not listed
        /// come out as "equal".
        /// </summary>
        internal static string GetOperatorString(ExcelFilterCondition condition)
        {
            return condition switch
            {
                ExcelFilterCondition.Equal => "equal",
                ExcelFilterCondition.NotEqual => "notequal",
                ExcelFilterCondition.Greater => "greaterthan",
                ExcelFilterCondition.GreaterOrEqual => "greaterthanorequal",
                ExcelFilterCondition.Less => "lessthan",
                ExcelFilterCondition.LessOrEqual => "lessthanorequal",
                ExcelFilterCondition.BeginsWith => "startswith",
                ExcelFilterCondition.DoesNotBeginWith => "doesnotstartwith",
                ExcelFilterCondition.EndsWith => "endswith",
                ExcelFilterCondition.DoesNotEndWith => "doesnotendwith",
                ExcelFilterCondition.Contains => "contains",
                ExcelFilterCondition.DoesNotContain => "doesnotcontain",
                _ => "equal"
            };
        }

        /// <summary>
        /// Applies a stored conditional filter to a column in the worksheet.
        /// </summary>
        /// <param name="worksheet">The worksheet containing the column to filter.</param>
        /// <param name="columnIndex">The 1-based column index.</param>
        /// <param name="conditionalInfo">The stored conditional filter information.</param>
        internal async Task ApplyConditionalFilterAsync(IWorksheet worksheet, int columnIndex, ConditionalFilterInfo conditionalInfo)
        {
            // The column index is 1-based; a column left of the filter range or past its last
            // filter gives null and nothing is applied.
            IAutoFilter filter = GetFilterForColumn(worksheet, columnIndex);
            if (filter == null)
            {
                return;
            }

            // Each condition is restored only when both its operator and value were captured.
            if (!string.IsNullOrEmpty(conditionalInfo.Operator1) && conditionalInfo.Value1 != null)
            {
                SetFilterConditions(filter.FirstCondition, conditionalInfo.Operator1, conditionalInfo.Value1);
            }

            if (!string.IsNullOrEmpty(conditionalInfo.Operator2) && conditionalInfo.Value2 != null)
            {
                // Only the exact text "and" restores AND; anything else gives OR.
                filter.IsAnd = conditionalInfo.Predicate == "and";
                SetFilterConditions(filter.SecondCondition, conditionalInfo.Operator2, conditionalInfo.Value2);
            }

            // Rebuilds only the HiddenRow set; the HiddenRows list and the browser are not updated
            // here.
            await UpdateHiddenRowsFromFilterAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Reverse of GetOperatorString; unknown names become Equal and the value goes through
        /// SetConditionValue.
        /// </summary>
        internal static void SetFilterConditions(IAutoFilterCondition condition, string operatorString, object value)
        {
            ExcelFilterCondition conditionOperator = operatorString switch
            {
                "equal" => ExcelFilterCondition.Equal,
                "notequal" => ExcelFilterCondition.NotEqual,
                "greaterthan" => ExcelFilterCondition.Greater,
                "greaterthanorequal" => ExcelFilterCondition.GreaterOrEqual,
                "lessthan" => ExcelFilterCondition.Less,
                "lessthanorequal" => ExcelFilterCondition.LessOrEqual,
                "startswith" => ExcelFilterCondition.BeginsWith,
                "doesnotstartwith" => ExcelFilterCondition.DoesNotBeginWith,
                "endswith" => ExcelFilterCondition.EndsWith,
                "doesnotendwith" => ExcelFilterCondition.DoesNotEndWith,
                "contains" => ExcelFilterCondition.Contains,
                "doesnotcontain" => ExcelFilterCondition.DoesNotContain,
                _ => ExcelFilterCondition.Equal
            };

            condition.ConditionOperator = conditionOperator;
            SetConditionValue(condition, value);
        }

        /// <summary>
        /// Captures the current filter state including selected values for each filtered column.
        /// </summary>
        /// <param name="filterColumns">Dictionary of filtered columns with their indices.</param>
        /// <returns>Dictionary where keys are column indices and values are lists of filtered values.</returns>
        internal IDictionary<int, List<string>> GetFilterStateValue(IDictionary<int, SpreadsheetColumn> filterColumns)
        {
            // Keys are 1-based sheet column indexes; columns with no values are left out of the
            // result.
            var filterValues = new Dictionary<int, List<string>>();

            foreach (var column in filterColumns)
            {
                int columnIndex = column.Key;
                List<string> values = ExtractFilterValues(columnIndex);

                // Skipping empty lists means a column with no values or no filter has no key,
                // which RestoreColumnFilter reads as nothing to restore.
                if (values.Count > 0)
                {
                    filterValues[columnIndex] = values;
                }
            }

            return filterValues;
        }

        /// <summary>
        /// Returns an empty list when the column has no filter or no filtered items.
        /// </summary>
        private List<string> ExtractFilterValues(int columnIndex)
        {
            IAutoFilter filter = GetAutoFilterByColumnIndex(columnIndex);
            var values = new List<string>();

            if (filter?.FilteredItems == null)
            {
                return values;
            }

            // A value-list filter yields its text items, plus an empty string when blanks are
            // included.
            if (filter.FilteredItems is CombinationFilter combinationFilter)
            {
                ExtractCombinationFilterValues(combinationFilter, values);
            }
            else if (filter.FilteredItems is DynamicFilter dynamicFilter)
            {
                // A date filter yields its enum name, for example "ThisWeek", which
                // IsDateTimeOperator accepts when the state is restored.
                values.Add(dynamicFilter.DateFilterType.ToString());
            }

            return values;
        }

        /// <summary>
        /// Only TextFilter entries are copied; other entries in the combination are skipped.
        /// </summary>
        private static void ExtractCombinationFilterValues(CombinationFilter combinationFilter, List<string> values)
        {
            int filterCount = combinationFilter.Count;
            for (int i = 0; i < filterCount; i++)
            {
                if (combinationFilter[i] is TextFilter textFilter)
                {
                    values.Add(textFilter.Text);
                }
            }

            // An empty string stands for the blank item and is added last, after the text values.
            if (combinationFilter.IsBlank)
            {
                values.Add(string.Empty);
            }
        }

        /// <summary>
        /// Updates the filtered view of the spreadsheet by adjusting row visibility and notifying UI of changes.
        /// </summary>
        /// <returns>A task representing the asynchronous operation.</returns>
        internal async Task UpdateFilteredViewAsync()
        {
            // The hidden flags must reach HiddenRows before listeners render and before the list
            // is sent to the browser.
            await ReduceVirtualTrackAsync().ConfigureAwait(false);
            await NotifyContentStateChangeAsync().ConfigureAwait(false);

            // Sends the whole HiddenRows list to the browser so it can hide and show rows; no
            // focus change here, unlike UpdateUIAsync.
            await this.Parent.InvokeMethod(
                "sfBlazor.Spreadsheet.updateHiddenRows",
                new object[] { this.Parent.DataId, this.Parent.GetActiveSheet().HiddenRows }
            ).ConfigureAwait(false);
        }

        /// <summary>
        /// Restores a previously saved filter condition to a worksheet column.
        /// </summary>
        /// <param name="worksheet">The worksheet containing the column to filter.</param>
        /// <param name="columnIndex">The 1-based column index.</param>
        /// <param name="filterValues">Dictionary containing filter values for restoration.</param>
        /// <returns>A task representing the asynchronous operation.</returns>
        internal async Task RestoreColumnFilter(IWorksheet worksheet, int columnIndex, IDictionary<int, List<string>> filterValues)
        {
            // Needs a non-null filter range, since GetFilterForColumn reads its first column.
            IAutoFilter filter = GetFilterForColumn(worksheet, columnIndex);
            if (filter == null)
            {
                return;
            }

            // Stored values are looked up by 1-based column index; a missing key gives an empty
            // list and the filter is left as it is.
            List<string> values = filterValues.Count > 0 && filterValues.TryGetValue(columnIndex, out List<string> storedValues) ? storedValues : new List<string>();

            // Only the first value is checked: a date label there means the whole list is one
            // relative-date filter.
            if (values.Count > 0 && IsDateTimeOperator(values[0]))
            {
                // GetSpreadsheetColumn takes a 0-based index, hence the minus one.
                SpreadsheetColumn column = SpreadsheetUtils.GetSpreadsheetColumn(columnIndex - 1, this.Parent.GetActiveSheet());
                // Opens its own history transaction and updates hidden rows and the browser for
                // this column.
                await this.ApplyDateTimeFilterAsync(column, values[0]).ConfigureAwait(true);
            }
            else if (values.Count > 0)
            {
                // Each stored value, including the empty string for blanks, becomes one text
                // filter item.
                foreach (string value in values)
                {
                    filter.AddTextFilter(value.ToString());
                }
            }
        }

        /// <summary>
        /// Offset from the filter range's first column; with the range starting at column 2, column
        /// 4 maps to AutoFilters[2].
        /// </summary>
        private static IAutoFilter GetFilterForColumn(IWorksheet worksheet, int columnIndex)
        {
            // Precondition: the worksheet must have a filter range.
            int colOffset = columnIndex - worksheet.AutoFilters.FilterRange.Column;

            if (colOffset < 0 || colOffset >= worksheet.AutoFilters.Count)
            {
                return null;
            }

            return worksheet.AutoFilters[colOffset];
        }

        /// <summary>
        /// Updates the filtered columns dictionary to reflect current filter settings.
        /// </summary>
        /// <returns>A task representing the asynchronous operation.</returns>
        internal async Task UpdateFilteredColumnAsync()
        {
            // With filtering turned off, FilteredColumns is left unchanged.
            if (!this.Parent.AllowFiltering) { return; }

            IWorksheet sheet = this.Parent.ExcelLibrary.GetActiveWorksheet();
            Sheet activeSheet = this.Parent.GetActiveSheet();

            // Adds or refreshes an entry for every filtered column; entries for columns no longer
            // filtered are not removed here.
            for (int i = 0, filterCount = sheet.AutoFilters.Count; i < filterCount; i++)
            {
                IAutoFilter filter = sheet.AutoFilters[i];

                // Columns with a filter object but no active criteria are skipped.
                if (filter != null && filter.IsFiltered)
                {
                    UpdateFilteredColumnEntry(filter, activeSheet);
                }
            }
        }

        /// <summary>
        /// Updates hidden rows based on the filter applied to the worksheet.
        /// </summary>
        /// <returns>A task representing the asynchronous operation.</returns>
        internal async Task UpdateHiddenRowsFromFilterAsync()
        {
            IWorksheet sheet = this.Parent.ExcelLibrary.GetActiveWorksheet();
            // With no filter range there is nothing to read and the HiddenRow set stays as it was.
            if (sheet.AutoFilters.FilterRange == null) { return; }

            Sheet activeSheet = this.Parent.GetActiveSheet();
            // Only an existing empty list is replaced with one false per row; a null list is left
            // null.
            EnsureHiddenRowsListExists(activeSheet);

            // The set is rebuilt from the worksheet's hidden flags, so rows hidden by any means
            // inside the range count as hidden.
            HashSet<int> hiddenRows = GetHiddenRowsFromWorksheet(sheet);
            // Replaces the set instead of changing it, so snapshots already taken keep their own
            // copies.
            activeSheet.HiddenRow = hiddenRows;
        }

        private static void UpdateFilteredColumnEntry(IAutoFilter filter, Sheet activeSheet)
        {
            // m_colIndex is the 1-based sheet column of this filter, the key FilteredColumns uses.
            int columnIndex = (filter as AutoFilterImpl).m_colIndex;

            // Removing first lets Add run without a duplicate-key error and refreshes the stored
            // column.
            activeSheet.FilteredColumns.Remove(columnIndex);
            SpreadsheetColumn column = SpreadsheetUtils.GetSpreadsheetColumn(columnIndex - 1, activeSheet);
            activeSheet.FilteredColumns.Add(columnIndex, column);
        }

        private static void EnsureHiddenRowsListExists(Sheet activeSheet)
        {
            if (activeSheet.HiddenRows?.Count == 0)
            {
                // RowCount entries, all false, indexed by 0-based row.
                activeSheet.HiddenRows = new List<bool>(new bool[activeSheet.RowCount]);
            }
        }

        /// <summary>
        /// Returns 1-based row numbers, starting one row below the header, whose worksheet row is
        /// hidden.
        /// </summary>
        private static HashSet<int> GetHiddenRowsFromWorksheet(IWorksheet worksheet)
        {
            HashSet<int> hiddenRows = new HashSet<int>();
            IRange filterRange = worksheet.AutoFilters.FilterRange;

            // The first row of the filter range is the header and is never reported hidden.
            int startRow = filterRange.Row + 1;
            int endRow = filterRange.LastRow;

            for (int i = startRow; i <= endRow; i++)
            {
                // Rows are fetched by 0-based index; a missing row, null here, counts as visible.
                var row = WorksheetHelper.GetOrCreateRow(worksheet as Syncfusion.XlsIO.Interfaces.IInternalWorksheet, i - 1, false);
                if (row?.IsHidden ?? false)
                {
                    hiddenRows.Add(i);
                }
            }

            return hiddenRows;
        }

        /// <summary>
        /// Clears all filters from all worksheets.
        /// </summary>
        /// <returns>A task representing the asynchronous operation.</returns>
        internal async Task ClearAllFiltersAsync()
        {
            // Nothing happens when filtering is off or the action-begin event cancels.
            if (!this.Parent.AllowFiltering) { return; }

            if (!this.Parent.TriggerActionBegin("ClearFilter")) { return; }

            // The snapshot is pushed before any filter is cleared so undo can bring the filters
            // back.
            await BeginFilterTransactionAsync("Clear All Filters").ConfigureAwait(false);

            IWorksheet worksheet = this.Parent.ExcelLibrary.GetActiveWorksheet();
            Sheet activeSheet = this.Parent.GetActiveSheet();

            // Clears the criteria of every column filter, but the filter range and HasFilter stay
            // set.
            ClearAllWorksheetFilters(worksheet);
            // Empties FilteredColumns and the HiddenRow set; the HiddenRows list is rebuilt next
            // from the worksheet's row flags.
            ClearActiveSheetFilterState(activeSheet);

            // Recomputes HiddenRows, notifies listeners and sends the list to the browser.
            await UpdateFilteredViewAsync().ConfigureAwait(false);

            this.Parent.TriggerActionComplete("ClearFilter");
        }

        private static void ClearAllWorksheetFilters(IWorksheet worksheet)
        {
            // Filters that are not AutoFilterImpl instances are skipped by the null-conditional
            // call.
            for (int i = 0, count = worksheet.AutoFilters.Count; i < count; i++)
            {
                (worksheet.AutoFilters[i] as AutoFilterImpl)?.Clear();
            }
        }

        /// <summary>
        /// FilteredColumns may be null, in which case it stays null; HiddenRow always becomes a new
        /// empty set.
        /// </summary>
        private static void ClearActiveSheetFilterState(Sheet activeSheet)
        {
            activeSheet.FilteredColumns?.Clear();
            activeSheet.HiddenRow = new HashSet<int>();
        }

        /// <summary>
        /// Refresh the worksheet filter range.
        /// </summary>
        /// <param name="currentFilterColumns">The currently filtered columns dictionary.</param>
        /// <param name="filterStateValues">The filter state values dictionary.</param>
        /// <param name="conditionalFilterState">The conditional filter state dictionary.</param>
        internal async Task RefreshFilterRangeAsync(IDictionary<int, SpreadsheetColumn> currentFilterColumns, IDictionary<int, List<string>> filterStateValues, IDictionary<int, ConditionalFilterInfo> conditionalFilterState)
        {
            // Filtering off, no filter range or no column filters all mean nothing to refresh.
            if (!this.Parent.AllowFiltering) { return; }

            IWorksheet worksheet = this.Parent.ExcelLibrary.GetActiveWorksheet();
            if (worksheet.AutoFilters.FilterRange == null || worksheet.AutoFilters.Count == 0) { return; }

            // The range is read once and handed to both steps.
            IRange filterRange = worksheet.AutoFilters.FilterRange;

            // Clearing must finish before the saved state is reapplied, or old and new criteria
            // would mix.
            await ClearAndResetFiltersAsync(worksheet, filterRange).ConfigureAwait(false);
            // The three dictionaries must have been captured before the range changed, keyed by
            // 1-based column index.
            await ReapplyFiltersAsync(worksheet, currentFilterColumns, filterStateValues, conditionalFilterState, filterRange).ConfigureAwait(false);
        }

        private async Task ReapplyFiltersAsync(IWorksheet worksheet, IDictionary<int, SpreadsheetColumn> currentFilterColumns, IDictionary<int, List<string>> filterStateValues, IDictionary<int, ConditionalFilterInfo> conditionalFilterState, IRange filterRange)
        {
            // Columns are replayed in the dictionary's enumeration order.
            foreach (var column in currentFilterColumns)
            {
                if (filterRange != null)
                {
                    // A captured condition wins over a value list for the same column; only
                    // columns without one fall back to RestoreColumnFilter.
                    if (conditionalFilterState.TryGetValue(column.Key, out ConditionalFilterInfo conditionalInfo))
                    {
                        await this.ApplyConditionalFilterAsync(worksheet, column.Key, conditionalInfo).ConfigureAwait(false);
                    }
                    else
                    {
                        await this.RestoreColumnFilter(worksheet, column.Key, filterStateValues).ConfigureAwait(false);
                    }
                }
            }
        }

        /// <summary>
        /// Handles clicking on a filter icon in a spreadsheet column header.
        /// </summary>
        /// <param name="Column">The column associated with the clicked filter icon.</param>
        /// <returns>A task representing the asynchronous operation.</returns>
        internal async Task FilterIconClickedAsync(SpreadsheetColumn Column)
        {
            // Clicks on a password-protected sheet are ignored, so the filter menu never opens
            // there.
            if (this.Parent.ExcelLibrary.GetActiveWorksheet().IsPasswordProtected) { return; }

            UpdateFilterIconState(Column);
        }

        private void UpdateFilterIconState(SpreadsheetColumn column)
        {
            // Listeners are notified twice: first with the flag cleared, then with it set, the new
            // column stored and the dialog flag cleared.
            this.IsFilterIconClicked = false;
            this.Parent.EventAggregator.Notify("FilterComponentUpdate", null);
            this.IsFilterIconClicked = true;
            this.FilterIconColumn = column;
            this.IsFilterDialogShow = false;
            this.Parent.EventAggregator.Notify("FilterComponentUpdate", null);
        }

        /// <summary>
        /// Determines if a column has active filters applied.
        /// </summary>
        /// <param name="columnIndex">The index of the column to check (1-based).</param>
        /// <returns>True if the column has active filters; otherwise, false.</returns>
        internal bool IsColumnFiltered(int columnIndex)
        {
            // The null-conditional also covers a null filters collection.
            IAutoFilters filters = this.Parent.ExcelLibrary.GetActiveWorksheet().AutoFilters;
            if (filters?.FilterRange == null) { return false; }

            for (int i = 0, count = filters.Count; i < count; i++)
            {
                IAutoFilter filter = filters[i];
                // Matches on the filter's 1-based sheet column, not its position in the
                // collection.
                if ((filter as AutoFilterImpl).m_colIndex == columnIndex)
                {
                    // A column counts as filtered when its filter has items or reports IsFiltered.
                    if (filter.FilteredItems != null || filter.IsFiltered)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Determines whether to show the filter icon at a specific cell position.
        /// </summary>
        /// <param name="rowIndex">The 1-based row index.</param>
        /// <param name="columnIndex">The 1-based column index.</param>
        /// <returns>True if the filter icon should be shown; otherwise, false.</returns>
        internal bool ShouldShowFilterIcon(int rowIndex, int columnIndex)
        {
            // The icon shows only when filtering is allowed and a filter range exists.
            IWorksheet sheet = this.Parent.ExcelLibrary.GetActiveWorksheet();
            if (!this.Parent.AllowFiltering || sheet.AutoFilters.FilterRange == null)
            {
                return false;
            }

            IRange range = sheet.AutoFilters.FilterRange;
            // True only where rowIndex equals the filter range's first row and the column lies
            // between its first and last columns.
            return rowIndex == range.Row && columnIndex >= range.Column && columnIndex <= range.LastColumn;
        }

        /// <summary>
        /// Handles the UI operations for filtering including filter application and UI updates.
        /// </summary>
        /// <param name="category">The type of filter operation (Filter, Reapply, Clear).</param>
        /// <returns>A task representing the asynchronous operation.</returns>
        /// <remarks>
        /// This method performs several key functions:
        /// 1. Retrieves the current sheet and validates selection
        /// 2. Stores the current filter state before making changes
        /// 3. Performs the requested filter operation (apply, reapply, or clear)
        /// 4. Updates the UI to reflect filter state
        /// </remarks>
        internal async Task FilterUIHandler(string category)
        {
            // A selection made of several ranges gets a validation dialog instead of a filter.
            if (SpreadsheetUtils.IsMultiRange(this.Parent.GetActiveSheet().SelectedRange))
            {
                // The flag and "Filter" tell the validation dialog which message to show.
                Tuple<bool, string> regionValidation = new Tuple<bool, string>(true, "Filter");
                this.Parent.EventAggregator.Notify("ShowValidationDialog", regionValidation);
                return;
            }

            Sheet activeSheet = this.Parent.GetActiveSheet();
            IWorksheet sheet = this.Parent.ExcelLibrary.GetActiveWorksheet();

            // Indexes are [top row, left column, bottom row, right column] after the selection is
            // put in order.
            int[] indexes = SpreadsheetUtils.GetRangeIndexes(SpreadsheetUtils.RearrangingSelectedRange(this.Parent.GetActiveSheet().SelectedRange));
            // A selection that starts below the last used row or right of the last used column has
            // no data to filter.
            if (indexes[0] > sheet.UsedRange.LastRow || indexes[1] > sheet.UsedRange.LastColumn)
            {
                Tuple<bool, string> regionValidation = new Tuple<bool, string>(true, "FilterRange");
                this.Parent.EventAggregator.Notify("ShowValidationDialog", regionValidation);
                return;
            }

            // Store existing filter state in history for undo/redo
            this.Parent.HistoryManagerModule.BeginTransaction("Filter Operation");

            // Copies are taken so the pushed command keeps the state from before this call,
            // whatever happens to the live collections later.
            bool existingFilter = activeSheet.HasFilter;
            var existingHiddenRows = new HashSet<int>(activeSheet.HiddenRow ?? new HashSet<int>());
            var existingHiddenRowsList = new List<bool>(activeSheet.HiddenRows ?? new List<bool>());
            var existingFilteredColumns = new Dictionary<int, SpreadsheetColumn>(activeSheet.FilteredColumns ?? new Dictionary<int, SpreadsheetColumn>());
            // Uses the copied columns, so the value lists match the snapshot.
            var existingFilterValues = this.Parent.FilterModule.GetFilterStateValue(existingFilteredColumns);

            // Store current filter state for undo operations
            this.Parent.HistoryManagerModule.Push(new FilterCommand(
                this.Parent,
                sheet.AutoFilters.FilterRange,
                existingFilter,
                existingHiddenRows,
                existingHiddenRowsList,
                existingFilteredColumns,
                existingFilterValues,
                activeSheet.SelectedRange,
                this.Parent.ActiveSheet,
                activeSheet.ActiveCell,
                this.Parent.VirtualScrollController.ScrollTop,
                this.Parent.VirtualScrollController.ScrollLeft
            ));

            // Handle "Filter" category - toggle filter on/off
            if (category == this.Parent.Localizer.GetText(SpreadsheetLocaleKeys.Filter))
            {
                IWorksheet workSheet = this.Parent.ExcelLibrary.GetActiveWorksheet();
                // When the sheet already has a filter, this branch turns filtering off and returns
                // at once.
                if (activeSheet.HasFilter)
                {
                    activeSheet.HasFilter = false;
                    await this.Parent.ClearAllFiltersAsync().ConfigureAwait(false);
                    return;
                }

                // HasFilter is set before the range exists so listeners notified below see
                // filtering turned on.
                activeSheet.HasFilter = true;

                // A single selected cell filters the whole used range; a larger selection filters
                // exactly that selection.
                if (SpreadsheetUtils.IsSingleCell(SpreadsheetUtils.RearrangingSelectedRange(this.Parent.GetActiveSheet().SelectedRange)))
                {
                    // An existing filter range is kept as is in both cases.
                    if (workSheet.AutoFilters.FilterRange == null)
                    {
                        workSheet.AutoFilters.FilterRange = workSheet.Range[workSheet.UsedRange.Row, workSheet.UsedRange.Column, workSheet.UsedRange.LastRow, workSheet.UsedRange.LastColumn];
                    }
                }
                else
                {
                    if (workSheet.AutoFilters.FilterRange == null)
                    {
                        workSheet.AutoFilters.FilterRange = workSheet.Range[indexes[0], indexes[1], indexes[2], indexes[3]];
                    }
                }

                // Asks listeners to redraw so the new header icons appear.
                this.Parent.EventAggregator.Notify("ContentStateChange", null);
            }

            // Handle "Reapply" category - reapply existing filters
            if (category == this.Parent.Localizer.GetText(SpreadsheetLocaleKeys.Reapply))
            {
                await this.Parent.ReapplyFiltersAsync().ConfigureAwait(false);
            }

            // Handle "Clear" category - clear all filters
            if (category == this.Parent.Localizer.GetText(SpreadsheetLocaleKeys.Clear))
            {
                // ClearAllFiltersAsync opens a transaction and pushes a snapshot of its own after
                // the one pushed above.
                await this.ClearAllFiltersAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Gets unique data from a specific column for the dropdown filter UI.
        /// </summary>
        /// <param name="sheetIndex">The sheet index.</param>
        /// <param name="columnIndex">The column index.</param>
        /// <param name="isFiltered">Whether to include only visible rows.</param>
        /// <param name="isDataType">Whether this is for data type detection.</param>
        /// <returns>Column data as a list of lists.</returns>
        internal async Task<List<List<object>>> GetSheetDataAsync(int sheetIndex, int columnIndex, bool isFiltered = false, bool isDataType = false)
        {
            IWorksheet worksheet = this.Parent.ExcelLibrary.GetActiveWorksheet();
            // No worksheet or no filter range gives an empty list.
            if (worksheet?.AutoFilters.FilterRange == null)
            {
                return new List<List<object>>();
            }

            IRange filterRange = worksheet.AutoFilters.FilterRange;
            // Reads from the row below the header to the last row of the filter range.
            return await ExtractColumnDataAsync(worksheet, filterRange, columnIndex, isFiltered, isDataType).ConfigureAwait(false);
        }

        private async Task<List<List<object>>> ExtractColumnDataAsync(IWorksheet worksheet, IRange filterRange, int columnIndex, bool isFiltered, bool isDataType)
        {
            // Reset so the flag only reflects the rows read in this call.
            this.IsMatched = false;
            var columnData = new List<List<object>>();
            int startRow = filterRange.Row + 1;
            int endRow = filterRange.LastRow;
            // Shared by reference across rows so only the first blank cell adds an entry; later
            // blanks give empty row lists.
            bool isEmpty = false;

            // One inner list per row, holding no value or one, so the result's length always
            // equals the number of data rows: values "a", "", "b", "" give [["a"], [""], ["b"],
            // []].
            for (int r = startRow; r <= endRow; r++)
            {
                var rowData = ExtractRowData(worksheet, r, columnIndex, isFiltered, isDataType, ref isEmpty);
                columnData.Add(rowData);
            }

            return columnData;
        }

        private List<object> ExtractRowData(IWorksheet worksheet, int row, int columnIndex, bool isFiltered, bool isDataType, ref bool isEmpty)
        {
            var rowData = new List<object>();
            IRange cell = worksheet.Range[row, columnIndex];

            // Data-type mode wins over isFiltered and keeps raw values, not display text.
            if (isDataType)
            {
                AddDataTypeValue(cell, rowData, ref isEmpty);
            }
            else if (isFiltered)
            {
                // With isFiltered true every row is read, hidden or not; with it false only
                // visible rows are read.
                AddFilteredValue(cell, rowData, ref isEmpty);
            }
            else
            {
                AddVisibleRowValue(worksheet, row, cell, rowData, ref isEmpty);
            }

            return rowData;
        }

        private static void AddDataTypeValue(IRange cell, List<object> rowData, ref bool isEmpty)
        {
            // The empty test and the non-empty test exclude each other, so each row adds at most
            // one value.
            if (ShouldAddEmptyValue(cell, ref isEmpty))
            {
                rowData.Add(GetCellValue(cell));
            }

            if (HasNonEmptyValue(cell))
            {
                rowData.Add(GetCellValue(cell));
            }
        }

        private void AddFilteredValue(IRange cell, List<object> rowData, ref bool isEmpty)
        {
            if (ShouldAddEmptyValue(cell, ref isEmpty))
            {
                // A raw value whose text differs from the shown text, such as 0.5 shown as "50%",
                // sets IsMatched.
                if (cell.Value.ToString() != cell.DisplayText)
                {
                    this.IsMatched = true;
                }

                // The display text is what the filter dialog lists.
                rowData.Add(cell.DisplayText);
            }

            if (HasNonEmptyValue(cell))
            {
                if (cell.Value.ToString() != cell.DisplayText)
                {
                    this.IsMatched = true;
                }

                rowData.Add(cell.DisplayText);
            }
        }

        private void AddVisibleRowValue(IWorksheet worksheet, int row, IRange cell, List<object> rowData, ref bool isEmpty)
        {
            // A row missing from storage counts as visible.
            var rowStorage = WorksheetHelper.GetOrCreateRow(worksheet as Syncfusion.XlsIO.Interfaces.IInternalWorksheet, row - 1, false);
            if (rowStorage?.IsHidden != true)
            {
                if (ShouldAddEmptyValue(cell, ref isEmpty))
                {
                    if (cell.Value.ToString() != cell.DisplayText)
                    {
                        this.IsMatched = true;
                    }

                    rowData.Add(cell.DisplayText);
                }

                if (HasNonEmptyValue(cell))
                {
                    if (cell.Value.ToString() != cell.DisplayText)
                    {
                        this.IsMatched = true;
                    }

                    rowData.Add(cell.DisplayText);
                }
            }
        }

        /// <summary>
        /// Treats null or empty Value2 as blank; it returns true only for the first blank cell and
        /// sets the shared flag.
        /// </summary>
        private static bool ShouldAddEmptyValue(IRange cell, ref bool isEmpty)
        {
            if (string.IsNullOrEmpty(cell.Value2?.ToString()) && !isEmpty)
            {
                isEmpty = true;
                return true;
            }

            return false;
        }

        private static bool HasNonEmptyValue(IRange cell)
        {
            // Same emptiness test as above, inverted, so a cell is either the blank entry, a value
            // or skipped.
            return cell.Value2 != null && !string.IsNullOrEmpty(cell.Value2.ToString());
        }

        private static object GetCellValue(IRange cell)
        {
            // Formula cells give their calculated result rather than the formula.
            return cell.Formula == null ? cell.Value2 : (cell as RangeImpl).FormulaValue;
        }

        private static async Task EnsureFilterRangeExistsAsync(IWorksheet worksheet)
        {
            // Precondition for the callers: afterwards the range always exists, covering the used
            // range including its first row, which becomes the header.
            if (worksheet.AutoFilters.FilterRange == null)
            {
                IRange usedRange = worksheet.UsedRange;
                worksheet.AutoFilters.FilterRange = worksheet.Range[usedRange.Row, usedRange.Column, usedRange.LastRow, usedRange.LastColumn];
            }
        }

        /// <summary>
        /// The transaction opens first so the pushed snapshot belongs to it; call this before
        /// changing anything.
        /// </summary>
        internal async Task BeginFilterTransactionAsync(string operation)
        {
            this.Parent.HistoryManagerModule.BeginTransaction(operation);
            await CaptureCurrentStateAsync().ConfigureAwait(false);
        }

        internal async Task CaptureCurrentStateAsync()
        {
            var activeSheet = this.Parent.GetActiveSheet();
            var worksheet = this.Parent.ExcelLibrary.GetActiveWorksheet();

            bool existingFilter = activeSheet.HasFilter;
            // Each collection is copied into a new one, so later changes to the sheet do not alter
            // the stored state; nulls become empty collections.
            var existingHiddenRows = new HashSet<int>(activeSheet.HiddenRow ?? new HashSet<int>());
            var existingHiddenRowsList = new List<bool>(activeSheet.HiddenRows ?? new List<bool>());
            var existingFilteredColumns = new Dictionary<int, SpreadsheetColumn>(activeSheet.FilteredColumns ?? new Dictionary<int, SpreadsheetColumn>());
            var existingFilterValues = this.Parent.FilterModule.GetFilterStateValue(existingFilteredColumns);

            // Along with the filter state, the command stores selection, active sheet, active cell
            // and scroll offsets so undo can also bring the view back.
            this.Parent.HistoryManagerModule.Push(new FilterCommand(
                this.Parent,
                worksheet.AutoFilters.FilterRange,
                existingFilter,
                existingHiddenRows,
                existingHiddenRowsList,
                existingFilteredColumns,
                existingFilterValues,
                activeSheet.SelectedRange,
                this.Parent.ActiveSheet,
                activeSheet.ActiveCell,
                this.Parent.VirtualScrollController.ScrollTop,
                this.Parent.VirtualScrollController.ScrollLeft
            ));
        }

        private async Task ProcessFilterApplicationAsync(SpreadsheetColumn column, IAutoFilter filter, string operator1, string operator2, object value1, object value2)
        {
            // Text items are added only when both operators are the lowercase text "equal".
            if (operator1 == "equal" && operator2 == "equal")
            {
                AddTextFilters(filter, value1, value2);
            }

            // Rebuilds the HiddenRow set from the worksheet after the filter has changed.
            await UpdateHiddenRowsFromFilterAsync().ConfigureAwait(false);

            // Copies the current row hidden flags into HiddenRows after the text items are added.
            await ReduceVirtualTrackAsync().ConfigureAwait(false);

            // Charts are refreshed only when at least one exists.
            if (this.Parent.ChartController.GetAllCharts().Count > 0)
            {
                IWorksheet sheet = this.Parent.ExcelLibrary.GetActiveWorksheet();

                if (sheet.AutoFilters.FilterRange != null)
                {
                    // Indexes are [top row, left column, bottom row, right column] of the filter
                    // range.
                    int[] attributes = SpreadsheetUtils.GetRangeIndexes(sheet.AutoFilters.FilterRange.AddressLocal);

                    // Passes the start cell and size: a range over rows 2 to 10 and columns 1 to 4
                    // gives start (2, 1), 9 rows and 4 columns.
                    await this.Parent.ChartController
                        .RefreshChartAsync(
                            sheet.Index,
                            attributes[0],
                            attributes[1],
                            ChartSeriesChange.CellValueChanged,
                            attributes[2] - attributes[0] + 1,
                            attributes[3] - attributes[1] + 1)
                        .ConfigureAwait(false);
                }
            }

            // Records the column and then pushes HiddenRows to the browser and restores focus.
            await UpdateFilteredColumnAsync(column).ConfigureAwait(false);
            await UpdateUIAsync().ConfigureAwait(false);
        }

        private static void AddTextFilters(IAutoFilter filter, object value1, object value2)
        {
            // The second value is optional; the first is always added.
            AddSingleTextFilter(filter, value1);

            if (value2 != null)
            {
                AddSingleTextFilter(filter, value2);
            }
        }

        private static void AddSingleTextFilter(IAutoFilter filter, object value)
        {
            // Dates become month/day/year text with two-digit month and day in the invariant
            // culture; other values use their own ToString.
            string text = value is DateTime dateValue
                ? dateValue.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture)
                : value.ToString();

            filter.AddTextFilter(text);
        }

        private async Task FinalizeFilterOperationAsync(SpreadsheetColumn column)
        {
            // The HiddenRow set is rebuilt before the HiddenRows list, then the column is recorded
            // and listeners redraw.
            await UpdateHiddenRowsFromFilterAsync().ConfigureAwait(false);
            await ReduceVirtualTrackAsync().ConfigureAwait(false);
            await UpdateFilteredColumnAsync(column).ConfigureAwait(false);
            await NotifyContentStateChangeAsync().ConfigureAwait(false);

            // The browser gets the new HiddenRows list last, after the model is complete.
            await UpdateUIAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Keyed by the column's 1-based Index; GetSpreadsheetColumn takes a 0-based index, hence
        /// the minus one.
        /// </summary>
        private async Task UpdateFilteredColumnAsync(SpreadsheetColumn column)
        {
            var activeSheet = this.Parent.GetActiveSheet();
            // Remove then Add replaces any existing entry without a duplicate-key error.
            activeSheet.FilteredColumns.Remove(column.Index);
            activeSheet.FilteredColumns.Add(column.Index, SpreadsheetUtils.GetSpreadsheetColumn(column.Index - 1, activeSheet));
        }

        private async Task NotifyContentStateChangeAsync()
        {
            // RequestType is "FilterAction" only while the synchronous Notify runs and is reset to
            // empty right after, so listeners reading it during the notification can tell a filter
            // redraw apart.
            this.Parent.RequestType = "FilterAction";
            this.Parent.EventAggregator.Notify("ContentStateChange", null);
            this.Parent.RequestType = "";
        }

        private async Task UpdateUIAsync()
        {
            // Sends the HiddenRows list first, then returns focus to the active cell.
            await this.Parent.InvokeMethod(
                "sfBlazor.Spreadsheet.updateHiddenRows",
                new object[] { this.Parent.DataId, this.Parent.GetActiveSheet().HiddenRows }
            ).ConfigureAwait(false);

            await this.Parent.InvokeMethod(
                "sfBlazor.Spreadsheet.focus",
                new object[] { this.Parent.DataId, null, this.Parent.GetActiveSheet().ActiveCell, null }
            ).ConfigureAwait(false);
        }

        /// <summary>
        /// HiddenRows is 0-based, so worksheet row 1 writes index 0; the list must reach endRow
        /// entries.
        /// </summary>
        private static async Task UpdateRowVisibilityAsync(Syncfusion.XlsIO.IWorksheet worksheet, Sheet activeSheet, int startRow, int endRow)
        {
            for (int i = startRow; i <= endRow; i++)
            {
                // A missing row counts as visible and writes false.
                var row = WorksheetHelper.GetOrCreateRow(worksheet as Syncfusion.XlsIO.Interfaces.IInternalWorksheet, i - 1, false);
                activeSheet.HiddenRows[i - 1] = row?.IsHidden ?? false;
            }
        }

        /// <summary>
        /// Common completion logic for filter operations.
        /// </summary>
        /// <param name="isUndo">True if this is being called from an undo operation.</param>
        internal async Task FilterCompletionUpdate(bool isUndo = false)
        {
            // Only call UpdateHiddenRowsFromFilterAsync if this is not an undo operation
            if (!isUndo)
            {
                await this.UpdateHiddenRowsFromFilterAsync().ConfigureAwait(false);
            }

            // The HiddenRows list is always recomputed from the worksheet row flags, undo or not.
            await this.ReduceVirtualTrackAsync().ConfigureAwait(false);
            await this.NotifyContentStateChangeAsync().ConfigureAwait(false);

            Sheet activeSheet = Parent.GetActiveSheet();
            // Same browser updates as UpdateUIAsync: the hidden-row list first, then focus on the
            // active cell.
            await this.Parent.InvokeMethod(
                "sfBlazor.Spreadsheet.updateHiddenRows",
                new object[] { this.Parent.DataId, activeSheet.HiddenRows }).ConfigureAwait(false);

            await this.Parent.InvokeMethod(
                "sfBlazor.Spreadsheet.focus",
                new object[] { this.Parent.DataId, null, activeSheet.ActiveCell, null }).ConfigureAwait(false);
        }

        /// <summary>
        /// Recognises the same spaced and joined date labels that SetDateTimeFilterCondition maps;
        /// RestoreColumnFilter uses it to tell a saved date filter from saved text values.
        /// </summary>
        internal static bool IsDateTimeOperator(string text)
        {
            return text switch
            {
                "Today" or "Tomorrow" or "ThisWeek" or "ThisYear" or "NextWeek" or "NextYear" or "LastWeek" or "LastYear" or "Yesterday" or "This Week" or "ThisMonth" or "This Year" or "Next Week" or "NextMonth" or "Next Year" or "Last Week" or "LastMonth" or "Last Year" or "Next Month" or "This Month" or "Last Month" or "Next Quarter" or "This Quarter" or "Last Quarter" or "NextQuarter" or "ThisQuarter" or "LastQuarter" => true,
                _ => false,
            };
        }

        /// <summary>
        /// Releases resources used by the <see cref="FilterController"/> instance.
        /// </summary>
        internal void Dispose()
        {
            // The dialog is disposed and every reference dropped; with Parent null the controller
            // must not be used again.
            this.FilterDialogInstance?.Dispose();
            this.FilterIconColumn = null;
            this.Type = null;
            this._uniqueColumnValues = null;
            this.Parent = null;
        }
    }
}
