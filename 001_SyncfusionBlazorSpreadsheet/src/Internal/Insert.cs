/*
 * Moves the active sheet to another position, keeping the component's sheet list and the XlsIO
 * workbook in the same order and landing only on visible positions.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// Provides functionality for performing update operations on spreadsheet.
    /// </summary>
    internal class Insert
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Insert"/> class.
        /// </summary>
        /// <param name="parent">Represents parent spreadsheet.</param>
        public Insert(SfSpreadsheet parent)
        { this.Parent = parent; }

        /// <summary>
        /// Gets or sets parent spreadsheet.
        /// </summary>
        private SfSpreadsheet? Parent { get; set; }

        /// <summary>
        /// Moves the currently active sheet to the specified target index.
        /// </summary>
        internal async Task MoveSheet(int targetIndex)
        {
            // Targets outside the sheet list are ignored before any action event is raised.
            if (targetIndex < 0 || targetIndex >= this.Parent!.Spreadsheets.Count)
            {
                return;
            }

            if (!(this.Parent?.TriggerActionBegin(Constants.ActionBeginArgs.MoveSheet) ?? false))
            {
                return;
            }

            int currentSheet = this.Parent!.ActiveSheet;

            // A hidden target is replaced by the nearest visible sheet, searching toward the start
            // when moving left and toward the end otherwise; with the active sheet at 2 and a
            // hidden sheet at 1, target 1 becomes 0.
            targetIndex = GetNearestVisibleSheetIndex(this.Parent!.Spreadsheets, targetIndex, currentSheet > targetIndex);

            Sheet sheetData = this.Parent.Spreadsheets[currentSheet];

            // Move at sheet list
            this.Parent.Spreadsheets.RemoveAt(currentSheet);
            // The target index applies to the list after removal, so moving sheet 0 of four to
            // index 3 puts it last.
            this.Parent.Spreadsheets.Insert(targetIndex, sheetData);

            // Update active sheet and apply the move in the worksheet.
            this.Parent.ActiveSheet = targetIndex;
            // The workbook has not been reordered yet, so currentSheet still finds the moved sheet
            // there.
            this.Parent.WorkBook.Worksheets[currentSheet].Move(targetIndex);
            this.Parent.EventAggregator.Notify(Constants.EventTypes.RefreshTab, targetIndex);
            this.Parent?.TriggerActionComplete(Constants.ActionBeginArgs.MoveSheet);
        }

        /// <summary>
        /// Gets the index of the next visible sheet starting from the given index,
        /// depending on the direction (previous or next).
        /// </summary>
        /// <param name="sheets">The collection of sheets.</param>
        /// <param name="startIndex">The starting index to search from.</param>
        /// <param name="isPrevious">True if searching in the previous direction; otherwise, next direction.</param>
        /// <returns>The index of the nearest visible sheet.</returns>
        private static int GetNearestVisibleSheetIndex(List<Sheet> sheets, int startIndex, bool isPrevious)
        {
            // If no visible sheet exists in that direction, the start index is returned unchanged.
            int step = isPrevious ? -1 : 1;
            int limit = isPrevious ? 0 : sheets.Count - 1;

            for (int i = startIndex; isPrevious ? i >= limit : i <= limit; i += step)
            {
                if (sheets[i].State != "Hidden")
                {
                    return i;
                }
            }

            return startIndex;
        }

        internal void Dispose()
        {
            this.Parent = null;
        }
    }
}
