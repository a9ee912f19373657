/*
 * Summary statistics for a cell range: minimum, maximum, median and quartiles, plus the sorted
 * numeric values and all raw values.
 */
using System.Collections.Generic;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    internal class RangeStatistics
    {
        internal double Min { get; set; }
        internal double Max { get; set; }
        internal double Median { get; set; }
        internal double Percentile25 { get; set; }
        internal double Percentile50 { get; set; }
        internal double Percentile75 { get; set; }
        internal List<double> SortedValues { get; set; }
        internal List<object> AllValues { get; set; }
        internal string RangeAddress { get; set; }
        /// <summary>
        /// Each access returns a fresh all-zero instance with empty, non-null lists, so callers may
        /// change it freely.
        /// </summary>
        internal static RangeStatistics Empty => new RangeStatistics
        {
            Min = 0,
            Max = 0,
            Median = 0,
            Percentile25 = 0,
            Percentile50 = 0,
            Percentile75 = 0,
            SortedValues = new List<double>(),
            AllValues = new List<object>(),
            RangeAddress = string.Empty,
        };
        /// <summary>
        /// True when either list has items, so a range holding only non-numeric values still counts
        /// as valid, while Empty does not.
        /// </summary>
        internal bool IsValid =>
            (this.SortedValues != null && this.SortedValues.Count > 0)
            ||
            (this.AllValues != null && this.AllValues.Count > 0);
    }
}
