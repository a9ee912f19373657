using System.Text.Json.Serialization;

namespace Syncfusion.Blazor.Spreadsheet
{
    /// <summary>
    /// Represents virtual scrolling context information for the spreadsheet grid.
    /// This class holds scroll positioning, track dimensions, virtual range indices,
    /// and axis information used to manage row/column virtualization during scrolling.
    /// </summary>
    public class ActionArgs
    {
        /// <summary>
        /// Gets or sets the scroll axis for which the virtual context applies (e.g., "row" or "column").
        /// </summary>
        [JsonPropertyName("axis")]
        public string Axis { get; set; }

        /// <summary>
        /// Gets or sets the end index of the column when the axis is "column".
        /// </summary>
        [JsonPropertyName("endColumnIndex")]
        public int EndColumnIndex { get; set; }

        /// <summary>
        /// Gets or sets the translate X value in pixels.
        /// </summary>
        [JsonPropertyName("translateX")]
        public double TranslateX { get; set; }

        /// <summary>
        /// Gets or sets the translate Y value in pixels.
        /// </summary>
        [JsonPropertyName("translateY")]
        public double TranslateY { get; set; }

        /// <summary>
        /// Gets or sets the total virtual table width in pixels.
        /// </summary>
        [JsonPropertyName("virtualTableWidth")]
        public double VirtualTableWidth { get; set; }

        /// <summary>
        /// Gets or sets the virtual track width in pixels.
        /// </summary>
        [JsonPropertyName("virtualTrackWidth")]
        public double VirtualTrackWidth { get; set; }

        /// <summary>
        /// Gets or sets the virtual track height in pixels.
        /// </summary>
        [JsonPropertyName("virtualTrackHeight")]
        public double VirtualTrackHeight { get; set; }

        /// <summary>
        /// Gets or sets the width of the scroller in pixels.
        /// </summary>
        [JsonPropertyName("scrollerWidth")]
        public double ScrollerWidth { get; set; }

        /// <summary>
        /// Gets or sets the width of the scroll bar in pixels.
        /// </summary>
        [JsonPropertyName("scrollbarWidth")]
        public double ScrollbarWidth { get; set; }

        /// <summary>
        /// Gets or sets the start virtual index of the visible content area.
        /// </summary>
        [JsonPropertyName("virtualStartIndex")]
        public int VirtualStartIndex { get; set; } = 1;

        /// <summary>
        /// Gets or sets the end virtual index of the visible content area.
        /// </summary>
        [JsonPropertyName("virtualEndIndex")]
        public int VirtualEndIndex { get; set; }

        /// <summary>
        /// Gets or sets the start column index of the visible content area.
        /// </summary>
        [JsonPropertyName("startColumnIndex")]
        public int StartColumnIndex { get; set; } = 1;

        /// <summary>
        /// Gets or sets the next row index to navigate to.
        /// </summary>
        [JsonPropertyName("nextRowToNavigate")]
        public int NextRowToNavigate { get; set; }

        /// <summary>
        /// Gets or sets the page size used for pagination.
        /// </summary>
        [JsonPropertyName("pageSize")]
        public int PageSize { get; set; }
    }
}
