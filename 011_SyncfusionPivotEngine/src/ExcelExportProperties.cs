/*
 * Describes a spreadsheet export as plain data: a file name plus optional header and footer
 * blocks, each made of rows of cells. Every cell carries its own index, spans, value, style and
 * optional link. The types only hold values and run no logic.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Syncfusion.Pivot.Engine
{
    public class ExcelExportProperties
    {
        /// <summary>
        /// Only FileName has an explicit JSON name, so the other properties use their C# names
        /// unless the serializer options change naming.
        /// </summary>
        [JsonPropertyName("fileName")]
        public string FileName { get; set; }

       public ExcelHeader Header { get; set; }
       public ExcelFooter Footer { get; set; }

    }

    public class ExcelHeader
    {
        /// <summary>
        /// HeaderRows is stored apart from Rows, and nothing here keeps it equal to the number of
        /// rows in the list.
        /// </summary>
        public int HeaderRows { get; set; }

        public List<ExcelRow> Rows { get; set; }
    }

    public class ExcelFooter
    {

        public int FooterRows { get; set; }

        public List<ExcelRow> Rows { get; set; }
    }

    public class ExcelRow
    {
        public List<ExcelCell> Cells { get; set; }
        public int Index { get; set; }
    }

    public class ExcelCell
    {
        /// <summary>
        /// ColSpan and RowSpan are plain ints with no range check, and they default to 0 when
        /// unset.
        /// </summary>
        public int ColSpan { get; set; }

        public Hyperlink Hyperlink { get; set; }

        public int Index { get; set; }

        public int RowSpan { get; set; }

        public ExcelStyle Style { get; set; }

        public object Value { get; set; }
    }

    public class Hyperlink
    {
        public string DisplayText { get; set; }

        public string Target { get; set; }
    }

    public class ExcelStyle
    {
        public string BackColor { get; set; }

        public bool Bold { get; set; }

        public Border Borders { get; set; }

        public string FontColor { get; set; }

        public string FontName { get; set; }

        public double FontSize { get; set; }

        public ExcelHorizontalAlign HAlign { get; set; }

        public int Indent { get; set; }

        public bool Italic { get; set; }

        public string NumberFormat { get; set; }

        public string Type { get; set; }

        public bool Underline { get; set; }

        public ExcelVerticalAlign VAlign { get; set; }

        public bool WrapText { get; set; }
    }

    public class Border
    {
        public string Color { get; set; }

        public LineStyle LineStyle { get; set; }
    }
}
