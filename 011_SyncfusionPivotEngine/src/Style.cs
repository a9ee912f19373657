using System.Text.Json.Serialization;

namespace Syncfusion.Pivot.Engine
{
    /// <summary>
    /// User can customize the pivot table styling features like background-color, color, fontFamily, fontSize of the pivot table with the style property of PivotEngine. 
    /// It is the important property of engine which where the user will decide the color, fontFamily, and backGround color of the pivot table.
    /// </summary>
    public class Style
    {
        /// <summary>
        /// Gets or sets backgroundColor.
        /// </summary>
        /// <summary>
        /// Sets the background color of the entire pivot table.
        /// </summary>
        [JsonPropertyName("backgroundColor")]
        public string BackgroundColor { get; set; } = "white";

        /// <summary>
        /// Gets or sets color.
        /// </summary>
        /// <summary>
        /// Sets the color of the entire pivot table.
        /// </summary>
        [JsonPropertyName("color")]
        public string Color { get; set; } = "black";

        /// <summary>
        /// Gets or sets fontFamily.
        /// </summary>
        /// <summary>
        /// Sets the fontFamily of the entire pivot table.
        /// </summary>
        [JsonPropertyName("fontFamily")]
        public string FontFamily { get; set; } = "Arial";

        /// <summary>
        /// Gets or sets fontSize.
        /// </summary>
        /// <summary>
        /// Sets the fontSize of the entire pivot table.
        /// </summary>
        [JsonPropertyName("fontSize")]
        public string FontSize { get; set; } = "12px";
    }
}
