using System.Collections.Generic;
using Syncfusion.Blazor.Charts;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// Represents intermediate series data prepared from cell values before
    /// populating chart objects.
    /// </summary>
    internal class PreparedSeriesData
    {
        /// <summary>Gets or sets the series display name.</summary>
        internal string Name { get; set; }

        /// <summary>Gets or sets the extracted data points for the series.</summary>
        internal List<ChartDataPoint> Data { get; set; }

        /// <summary>Gets or sets the native Blazor chart series type.</summary>
        internal ChartSeriesType SeriesType { get; set; }

        /// <summary>Gets or sets a value indicating whether this is an accumulation chart (Pie / Doughnut).</summary>
        internal bool IsAccumulation { get; set; }

        /// <summary>Gets or sets the chart type string used for legend shape determination.</summary>
        internal string ChartType { get; set; }
    }
}
