namespace Syncfusion.Blazor.Spreadsheet
{
    /// <summary>
    /// Model used to configure and represent cell-range chart settings in the SfSpreadsheet API.
    /// </summary>
    public class ChartModel
    {
        /// <summary>
        /// Gets or sets the chart ID.
        /// </summary>
        public string? Id { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the data range is plotted by row when <c>IsSeriesInRows</c> is true.
        /// If false, the range is treated as columns. This rule also applies to single-cell selections.
        /// 
        /// For example, when the selected range is J3:K11 where J3 contains X-axis values and Total sales,
        /// K3 contains 2020 sales, and K8 through K11 contain values for 2021.
        /// 
        /// If <c>IsSeriesInRows</c> = true, each row forms a data series.
        /// If false, each column forms a data series. Set this property based on how the underlying data is organized.
        /// </summary>
        public bool IsSeriesInRows { get; set; }

        /// <summary>
        /// Gets or sets the chart type.
        /// </summary>
        public string? ChartType { get; set; }

        /// <summary>
        /// Gets or sets the data range as a comma-separated string of cell references. 
        /// 
        /// Example: "A1:A7,E1:E7,F1:F7". Use this property to define the data region
        /// that should be rendered as a chart.
        /// </summary>
        public string? Range { get; set; }

        /// <summary>
        /// Gets or sets the theme to be applied when displaying the chart.
        /// </summary>
        public string? Theme { get; set; }
    }
}
