using System.Linq;
using Syncfusion.XlsIO;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// Represents parameters used for autofill operations in the spreadsheet.
    /// This class holds details about the copied range, pasted range, and the direction of the autofill process.
    /// </summary>
    internal class AutofillParameters
    {
        /// <summary>
        /// Gets or sets the range of cells that are currently selected for the copy operation.
        /// </summary>
        internal int[] CopySelectedRange { get; set; }

        /// <summary>
        /// Gets or sets the range of cells where the target range is selected.
        /// </summary>
        internal int[] PasteSelectedRange { get; set; }

        /// <summary>
        /// Gets or sets the sheet index for the copy action.
        /// </summary>
        internal int CopySheetIndex { get; set; }

        /// <summary>
        /// Gets or sets the direction in which the autofill operation should occur.
        /// </summary>
        internal string Direction { get; set; }
    }

    /// <summary>
    /// Represents all lightweight context information required to perform an autofill operation.
    /// This model contains only general information—excluding big objects such as XlsIO.Workbook,
    /// full ranges, full datasets, publish objects, etc.
    /// </summary>
    internal class AutofillContext
    {
        /// <summary>
        /// Gets or sets the source cell range definition.
        /// Contains row/column start and end index for the highlighted or copied area.
        /// </summary>
        internal (int StartRow, int EndRow, int StartCol, int EndCol) SourceRange { get; set; }

        /// <summary>
        /// Gets or sets the target cell range definition.
        /// Defines where the autofill should occur.
        /// </summary>
        internal (int StartRow, int EndRow, int StartCol, int EndCol) TargetRange { get; set; }

        /// <summary>
        /// Gets or sets the worksheet object from XlsIO.
        /// </summary>
        internal IWorksheet Worksheet { get; set; }

        /// <summary>
        /// Gets or sets the worksheet range object from XlsIO.
        /// </summary>
        internal IRange WorksheetRange { get; set; }

        /// <summary>
        /// Gets or sets the currently active sheet model from Spreadsheet:
        /// contains set of, index, row/column header info, etc.
        /// </summary>
        internal Sheet ActiveSheet { get; set; }

        /// <summary>
        /// Gets or sets calculated fill direction and step.
        /// This supports both series fill & flash fill logic.
        /// </summary>
        internal (bool IsDefaultDescending, bool IsVerticalFill, int Step) FillDirection { get; set; }

        /// <summary>
        /// Gets or sets the indexes of the paste range.
        /// </summary>
        internal int[] PasteRangeIndexes { get; set; }
    }
}
