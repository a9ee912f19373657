using Syncfusion.XlsIO;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// Holds the details of a mouse down interaction on the spreadsheet.
    /// </summary>
    internal class SpreadsheetMouseDown
    {
        /// <summary>
        /// Gets or sets the target.
        /// </summary>
        internal string Target { get; set; }

        /// <summary>
        /// Gets or sets the sheet index.
        /// </summary>
        internal int SheetIndex { get; set; }

        /// <summary>
        /// Gets or sets the row.
        /// </summary>
        internal int Row { get; set; }

        /// <summary>
        /// Gets or sets the cell.
        /// </summary>
        internal Syncfusion.XlsIO.IRange Cell { get; set; }
    }
}
