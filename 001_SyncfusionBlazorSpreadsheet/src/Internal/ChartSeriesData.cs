using System.Collections.Generic;
using Syncfusion.Blazor.Charts;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// Represents the complete series data for a native Blazor chart,
    /// including categories/labels for the primary X axis and all series.
    /// </summary>
    internal class ChartSeriesData
    {
        /// <summary>Gets or sets the category or label values for the primary X axis.</summary>
        internal IEnumerable<object> Categories { get; set; }

        /// <summary>Gets or sets the collection of chart series, each with a name and numeric values.</summary>
        internal IEnumerable<ChartSeries> Series { get; set; }

        /// <summary>Gets or sets the title of the X axis.</summary>
        internal string XAxisTitle { get; set; }

        /// <summary>Gets or sets the title of the Y axis.</summary>
        internal string YAxisTitle { get; set; }

        /// <summary>Gets or sets the interval of the X axis.</summary>
        internal double XAxisInterval { get; set; }

        /// <summary>Gets or sets the interval of the Y axis.</summary>
        internal double YAxisInterval { get; set; }

        /// <summary>Gets or sets the value type of the X axis.</summary>
        internal ChartAxisValueType XAxisValueType { get; set; }

        /// <summary>Gets or sets the minimum value of the X axis.</summary>
        internal object XAxisMinimum { get; set; }

        /// <summary>Gets or sets the maximum value of the X axis.</summary>
        internal object XAxisMaximum { get; set; }

        /// <summary>Gets or sets the minimum value of the Y axis.</summary>
        internal double YAxisMinimum { get; set; }

        /// <summary>Gets or sets the maximum value of the Y axis.</summary>
        internal double YAxisMaximum { get; set; }

        /// <summary>Gets or sets the label format of the X axis.</summary>
        internal string XAxisLabelFormat { get; set; }

        /// <summary>Gets or sets the label format of the Y axis.</summary>
        internal string YAxisLabelFormat { get; set; }

        /// <summary>Gets or sets the interval type of the Y axis.</summary>
        internal IntervalType? YAxisIntervalType { get; set; }

        /// <summary>Gets or sets the interval type of the X axis.</summary>
        internal IntervalType? XAxisIntervalType { get; set; }

        /// <summary>Gets or sets the axis label format.</summary>
        internal string AxisLabelFormat { get; set; }

        /// <summary>Gets or sets the value type of the Y axis.</summary>
        internal ChartAxisValueType YAxisValueType { get; set; } = ChartAxisValueType.Double;
    }

    /// <summary>
    /// Represents a single series in a chart, containing a name and its numeric values.
    /// </summary>
    internal class ChartSeries
    {

        /// <summary>Gets or sets the name of the series as shown in the legend or tooltip.</summary>
        internal string Name { get; set; }

        /// <summary>Gets or sets the numeric data points for the series.</summary>
        internal IEnumerable<object> Data { get; set; }

        /// <summary>Gets or sets the series type, if set.</summary>
        internal ChartSeriesType? SeriesType { get; set; }
    }
}
