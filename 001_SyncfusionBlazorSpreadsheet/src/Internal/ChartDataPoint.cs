/*
 * One scatter point with untyped X and Y values and its display text.
 */
using System.ComponentModel;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// Represents a raw X-Y data point used by scatter chart series.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal class ChartDataPoint
    {
        /// <summary>
        /// Typed as object so that a cell value can be held without conversion.
        /// </summary>
        public object XValue { get; set; }

        public object YValue { get; set; }

        public string DisplayText { get; set; }
    }
}
