/*
 * Groups settings objects that are read and written as JSON with camelCase names: chart settings
 * with a nested legend block, grid settings for cell size, line style and text wrapping, and a
 * record of edited rows. CustomProperties holds the ChartSettings and GridSettings types.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.Json.Serialization;

namespace Syncfusion.Pivot.Engine
{
    /// <summary>
    /// LegendSettings stays null when the JSON has no legendSettings key, so code must check it
    /// before reading Visible.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class ChartSettings
    {
        /// <summary>
        /// Specifies the legend setting for the chart.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [JsonPropertyName("legendSettings")]
        public LegendSettings LegendSettings { get; set; }

        /// <summary>
        /// Specifies the name of the chart.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [JsonPropertyName("title")]
        public string Title { get; set; }
    }

    /// <summary>
    /// ColumnWidth and RowHeight default to 0 when they are missing from the JSON. GridLines is
    /// free text and is not checked against any fixed set of styles.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class GridSettings
    {
        /// <summary>
        /// Specifies the column width of the pivot grid cells.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [JsonPropertyName("columnWidth")]
        public int ColumnWidth { get; set; }

        /// <summary>
        /// Specifies the row height of the pivot grid cells.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [JsonPropertyName("rowHeight")]
        public int RowHeight { get; set; }

        /// <summary>
        /// Specifies the grid lines style of the pivot grid cells.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [JsonPropertyName("gridLines")]
        public string GridLines { get; set; }

        /// <summary>
        /// Specifies whether the cell content must be wrapped when it overflows the cell.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [JsonPropertyName("allowTextWrap")]
        public bool AllowTextWrap { get; set; }
    }

    /// <summary>
    /// Visible defaults to false when the JSON omits it.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class LegendSettings
    {
        /// <summary>
        /// Returns the value whether the legend has to be visible or not.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [JsonPropertyName("visible")]
        public bool Visible { get; set; }
    }

    /// <summary>
    /// Holds the added, removed and updated records as ExpandoObject lists, so each row keeps
    /// whatever fields it arrived with. IndexObject is an int-to-int SortedList that keeps its keys
    /// in ascending order; Iterator uses the same type. Unlike the settings classes, this class
    /// gives no JSON names.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class EditArgs
    {
        /// <summary>
        /// Specifies the editOptions added data.
        /// </summary>
        public List<System.Dynamic.ExpandoObject> AddedData { get; set; }

        /// <summary>
        /// Specifies the editOptions removed data.
        /// </summary>
        public List<System.Dynamic.ExpandoObject> RemovedData { get; set; }

        /// <summary>
        /// Specifies the editOptions updated data.
        /// </summary>
        public List<System.Dynamic.ExpandoObject> UpdatedData { get; set; }

        /// <summary>
        /// It holds the edited row or column index.
        /// </summary>
        public System.Collections.Generic.SortedList<int, int> IndexObject { get; set; }
    }
}
