using Syncfusion.Blazor.Charts;
using System;
using System.Collections.Generic;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// Represents metadata for a chart including its type, range, position, and axis configuration.
    /// </summary>
    internal class ChartInfo
    {
        /// <summary>
        /// Gets or sets the unique identifier of the chart.
        /// </summary>
        internal string Id { get; set; }

        /// <summary>
        /// Gets or sets the chart type (e.g., "Column").
        /// </summary>
        internal string Type { get; set; }

        /// <summary>
        /// Gets or sets the data source range of the chart (e.g., "A1:C4").
        /// </summary>
        internal string Range { get; set; }

        /// <summary>
        /// Gets or sets the top position of the chart.
        /// </summary>
        internal int Top { get; set; }

        /// <summary>
        /// Gets or sets the left position of the chart.
        /// </summary>
        internal int Left { get; set; }

        /// <summary>
        /// Gets or sets the width of the chart in pixels.
        /// </summary>
        internal double Width { get; set; }

        /// <summary>
        /// Gets or sets the height of the chart in pixels.
        /// </summary>
        internal double Height { get; set; }

        /// <summary>
        /// Gets or sets the theme applied to the chart.
        /// </summary>
        internal string Theme { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the chart orientation is switched.
        /// </summary>
        internal bool IsOrientationSwitched { get; set; }

        /// <summary>
        /// Gets or sets the chart elements.
        /// </summary>
        internal IEnumerable<ChartElement> Elements { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the primary horizontal axis is visible.
        /// </summary>
        internal bool PrimaryHorizontalAxisVisible { get; set; } = true;

        /// <summary>
        /// Gets or sets a value indicating whether the primary vertical axis is visible.
        /// </summary>
        internal bool PrimaryVerticalAxisVisible { get; set; } = true;

        /// <summary>
        /// Gets or sets the title for the primary horizontal axis.
        /// </summary>
        internal string PrimaryHorizontalAxisTitle { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the title for the primary vertical axis.
        /// </summary>
        internal string PrimaryVerticalAxisTitle { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets a value indicating whether the legend is visible.
        /// </summary>
        internal bool LegendVisible { get; set; } = true;

        /// <summary>
        /// Gets or sets the legend position.
        /// </summary>
        internal string LegendPosition { get; set; } = "Bottom";

        /// <summary>
        /// Gets or sets the chart title.
        /// </summary>
        internal string ChartTitle { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets a value indicating whether the chart title is visible.
        /// </summary>
        internal bool ChartTitleVisible { get; set; } = true;

        /// <summary>
        /// Gets or sets a value indicating whether the primary major horizontal gridlines are visible.
        /// </summary>
        internal bool PrimaryMajorHorizontalGridlinesVisible { get; set; } = true;

        /// <summary>
        /// Gets or sets a value indicating whether the primary major vertical gridlines are visible.
        /// </summary>
        internal bool PrimaryMajorVerticalGridlinesVisible { get; set; } = false;

        /// <summary>
        /// Gets or sets a value indicating whether the primary minor horizontal gridlines are visible.
        /// </summary>
        internal bool PrimaryMinorHorizontalGridlinesVisible { get; set; } = false;

        /// <summary>
        /// Gets or sets a value indicating whether the primary minor vertical gridlines are visible.
        /// </summary>
        internal bool PrimaryMinorVerticalGridlinesVisible { get; set; } = false;

        /// <summary>
        /// Gets or sets a value indicating whether data labels are visible.
        /// </summary>
        internal bool DataLabelsVisible { get; set; } = false;

        /// <summary>
        /// Gets or sets the data label position.
        /// </summary>
        internal string DataLabelPosition { get; set; } = "None";
    }
}
