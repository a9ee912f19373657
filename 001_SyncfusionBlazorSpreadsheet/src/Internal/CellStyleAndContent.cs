using Syncfusion.Drawing;
using Syncfusion.XlsIO;
using System;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// Combined cell state used to render a cell.
    /// Contains raw value, cached style and font/displayed state like bold/italic/alignment etc.
    /// </summary>
    internal class CellStyleAndContent
    {
        /// <summary>
        /// Raw cell value (number, string etc.).
        /// </summary>
        internal object Value { get; set; }

        /// <summary>
        /// Data validation rule associated with this cell (if any).
        /// </summary>
        internal ValidationRule Validation { get; set; }

        /// <summary>
        /// Formula string if any.
        /// </summary>
        internal string Formula { get; set; }

        /// <summary>
        /// Display format string for numeric/date values.
        /// </summary>
        internal string Format { get; set; }

        /// <summary>
        /// Background fill color of the cell.
        /// </summary>
        internal Color Background { get; set; }

        /// <summary>
        /// True when the cell uses no fill (transparent/empty).
        /// </summary>
        internal bool NoFill { get; set; }

        /// <summary>
        /// Optional indexed color fallback when explicit color not available.
        /// </summary>
        internal ExcelKnownColors ColorIndex { get; set; }

        /// <summary>
        /// Workbook extended format index referencing a predefined cell style.
        /// </summary>
        internal ushort XfIndex { get; set; }

        /// <summary>
        /// Font color (named color enum).
        /// </summary>
        internal ExcelKnownColors FontColor { get; set; }

        /// <summary>
        /// Font family name (eg. Arial).
        /// </summary>
        internal string FontName { get; set; }

        /// <summary>
        /// Font size in points.
        /// </summary>
        internal double FontSize { get; set; }

        /// <summary>
        /// True when font weight is bold.
        /// </summary>
        internal bool Bold { get; set; }

        /// <summary>
        /// True when font style is italic.
        /// </summary>
        internal bool Italic { get; set; }

        /// <summary>
        /// Underline style for cell text.
        /// </summary>
        internal ExcelUnderline Underline { get; set; }

        /// <summary>
        /// True when strikethrough is applied.
        /// </summary>
        internal bool Strikethrough { get; set; }

        /// <summary>
        /// Horizontal alignment selection for the cell.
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
        /// True if text wrapping is enabled in the cell.
        /// </summary>
        internal bool WrapText { get; set; }

        /// <summary>
        /// Type of hyperlink (URL, Mail, workbook etc.).
        /// </summary>
        internal ExcelHyperLinkType LinkType { get; set; }

        /// <summary>
        /// Target address for the hyperlink.
        /// </summary>
        internal string HyperlinkAddress { get; set; }

        /// <summary>
        /// Text shown for the hyperlink.
        /// </summary>
        internal string TextToDisplay { get; set; }
    }
}
