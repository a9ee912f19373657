using Syncfusion.Drawing;
using Syncfusion.XlsIO;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// Internal storage for cell state.
    /// </summary>
    internal class HyperlinkState
    { 
        /// <summary>
        /// True when this cell contains a hyperlink.
        /// </summary>
        internal bool IsHyperlink { get; set; }

        /// <summary>
        ///  Hyperlink target URL/path (if any).
        /// </summary>
        internal string HyperlinkAddress { get; set; }

        /// <summary>
        /// Raw cell value (number, string etc.).
        /// </summary>
        internal object ValueCache { get; set; }

        /// <summary>
        /// Font family name (eg. Arial).
        /// </summary>
        internal string FontStyle { get; set; }

        /// <summary>
        /// Font size in points.
        /// </summary>
        internal double FontSize { get; set; }

        /// <summary>
        /// True when font weight is bold.
        /// </summary>
        internal bool FontBold { get; set; }

        /// <summary>
        /// True when font style is italic.
        /// </summary>
        internal bool FontItalic { get; set; }

        /// <summary>
        /// True when strikethrough is applied.
        /// </summary>
        internal bool FontStrikethrough { get; set; }

        /// <summary>
        /// Underline style for cell text.
        /// </summary>
        internal ExcelUnderline FontUnderline { get; set; }

        /// <summary>
        /// Font color (named color enum).
        /// </summary>
        internal ExcelKnownColors FontColor { get; set; }

        /// <summary>
        /// Background fill color of the cell.
        /// </summary>
        internal Color BackgroundColor { get; set; }

        /// <summary>
        /// Horizontal alignment selection for the cell
        /// </summary>
        internal ExcelHAlign HorizontalAlignment { get; set; }

        /// <summary>
        /// Vertical alignment selection for the cell.
        /// </summary>
        internal ExcelVAlign VerticalAlignment { get; set; }

        /// <summary>
        /// True if cell contains any hyperlink.
        /// </summary>
        internal bool HasHyperlinks { get; set; }

        /// <summary>
        /// Type of hyperlink (URL, Mail, workbook etc.).
        /// </summary>
        internal ExcelHyperLinkType LinkType { get; set; }

        /// <summary>
        /// Target address for the hyperlink.
        /// </summary>
        internal string Address { get; set; }

        /// <summary>
        /// Text shown for the hyperlink.
        /// </summary>
        internal string TextToDisplay { get; set; }
    }
}
