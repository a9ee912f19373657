/*
 * SpreadsheetFilterDialog: tells the relative-date (time-period) filter values, such as "Today" or
 * "This Week", from plain cell values, with the names FilterController's date filter accepts.
 */
namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>Helpers of the filter dialogs.</summary>
    internal static class SpreadsheetFilterDialog
    {
        private static readonly System.Collections.Generic.HashSet<string> TimePeriods = new System.Collections.Generic.HashSet<string>
        {
            "Today", "Tomorrow", "Yesterday",
            "ThisWeek", "This Week", "NextWeek", "Next Week", "LastWeek", "Last Week",
            "ThisMonth", "This Month", "NextMonth", "Next Month", "LastMonth", "Last Month",
            "ThisQuarter", "This Quarter", "NextQuarter", "Next Quarter", "LastQuarter", "Last Quarter",
            "ThisYear", "This Year", "NextYear", "Next Year", "LastYear", "Last Year",
        };

        /// <summary>Whether value is the name of a relative-date filter.</summary>
        internal static bool IsTimePeriodFilterValue(object value)
        {
            return value is string text && TimePeriods.Contains(text);
        }
    }
}
