/*
 * Keeps the window of rows and columns that the grid renders, along with the pixel offsets and
 * track sizes the client scroller needs. Scroll handlers copy indexes and translations from
 * client-supplied ActionArgs into this state, then notify listeners through the parent's
 * EventAggregator so headers and content re-render. The insert methods shift the window and
 * lengthen the tracks so the view stays anchored when rows or columns are added at the end. The
 * track-size getters rebuild sizes from the worksheet and push them to the browser, except while a
 * "VirtualRefresh" request is running. Dispose must be the last call, because every other method
 * relies on Parent.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Syncfusion.XlsIO;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// Internal class used to organize virtual scrolling.
    /// </summary>
    internal class VirtualScrollController
    {
        /// <summary>
        /// Represents the virtualized columns in the spreadsheet.
        /// </summary>
        internal List<SpreadsheetColumn> VirtualizedColumns = new List<SpreadsheetColumn>();
        /// <summary>
        /// Represents the starting index of the row to be virtualized.
        /// </summary>
        internal int RowStartIndex { get; set; } = 1;
        /// <summary>
        /// Represents the ending index of the row to be virtualized.
        /// </summary>
        internal int RowEndIndex { get; set; } = 50;
        /// <summary>
        /// Represents the starting index of the column to be virtualized.
        /// </summary>
        internal int StartColumnIndex { get; set; } = 1;
        /// <summary>
        /// Represents the ending index of the column to be virtualized.
        /// </summary>
        internal int EndColumnIndex { get; set; } = 40;
        /// <summary>
        /// specifies the row index of the currently selected cell.
        /// </summary>
        internal int CurrentRowIndex { get; set; } = 1;
        /// <summary>
        /// Used to indicate the spreadsheet control.
        /// </summary>
        private SfSpreadsheet Parent { get; set; }
        /// <summary>
        /// Constructor of the class <see cref="VirtualScrollController"/> class.
        /// </summary>
        /// <param name="parent">Parent instance of the <see cref="SfSpreadsheet"/> class.</param>
        public VirtualScrollController(SfSpreadsheet parent)
        {
            Parent = parent;
        }
        /// <summary>
        /// STores the width of the virtualized table.
        /// </summary>
        internal double VirtualTableWidth { get; set; } = 0;
        /// <summary>
        /// Stores the translation value for the horizontal scroller.
        /// </summary>
        internal int TranslateX { get; set; } = 0;
        /// <summary>
        /// Stores the translation value for the vertical scroller.
        /// </summary>
        internal int TranslateY { get; set; }
        /// <summary>
        /// Stores the height of the virtual track area.
        /// </summary>
        internal double VirtualTrackHeight { get; set; }
        /// <summary>
        /// Stores the width of the virtual track area.
        /// </summary>
        internal double VirtualTrackWidth { get; set; }
        /// <summary>
        /// Stores the width of the oveall scrollable contant area.
        /// </summary>
        internal int ScrollerWidth { get; set; }
        /// <summary>
        /// Stores the scrollbar width
        /// </summary>
        internal int ScrollbarWidth { get; set; }
        /// <summary>
        /// Stores the scrollbar Top
        /// </summary>
        internal double ScrollTop { get; set; }
        /// <summary>
        /// Stores the scrollbar left
        /// </summary>
        internal double ScrollLeft { get; set; }
        /// <summary>
        /// Processes the data to be virtualized.
        /// </summary>
        /// <returns>Task representing the asynchronous operation.</returns>

        private async Task DataProcess()
        {
            // Resets the window to the top. With the default RowEndIndex of 50, the end becomes 1
            // + 50 = 51.
            RowStartIndex = 1;
            RowEndIndex = RowStartIndex + RowEndIndex;
            // Re-renders first, so the success notification fires after the new window has been
            // drawn.
            await Parent.CallStateHasChangedAsync().ConfigureAwait(false);
            await Parent.InvokeSuccessAsync(null, null, false).ConfigureAwait(false);
        }
        /// <summary>
        /// Handles vertical scrolling.
        /// </summary>
        /// <param name="action">Event arguments.</param>
        /// <returns>Task representing the asynchronous operation.</returns>
        internal async Task VerticalScroll(ActionArgs action)
        {
            Sheet sheet = Parent.GetActiveSheet();
            // Clamps the client's end index to the sheet. For example, a request for 120 on a
            // 100-row sheet becomes 100.
            action.VirtualEndIndex = Math.Min(action.VirtualEndIndex, sheet!.RowCount);
            // Listeners are notified before the guard below, so they receive the clamped arguments
            // even when the window is left unchanged.
            Parent.EventAggregator.Notify("VirtualScroll", action);
            // A negative start or a non-positive end leaves the current window, translation and
            // content untouched.
            if (action.VirtualStartIndex >= 0 && action.VirtualEndIndex > 0)
            {
                RowStartIndex = action.VirtualStartIndex;
                RowEndIndex = action.VirtualEndIndex;
                // At the bottom the end goes one past the last row (100 becomes 101).
                // UpdateVirtualScrollForRowInsert tests for exactly RowCount + 1 to detect this
                // state.
                if (action.VirtualEndIndex >= sheet!.RowCount)
                {
                    RowEndIndex = action.VirtualEndIndex + 1;
                }
                // Fractional client offsets are truncated to whole pixels.
                TranslateY = (int)action.TranslateY;
                //Notifying components needing virtualization
                Parent.EventAggregator.Notify("ContentStateChange", "VirtualScroll");
            }
        }
        /// <summary>
        /// Handles horizontal scrolling.
        /// </summary>
        /// <param name="action">Event arguments.</param>
        /// <returns>Task representing the asynchronous operation.</returns>
        internal async Task HorizontalScroll(ActionArgs action)
        {
            // Only the horizontal handler and the initial setup take the table width from the
            // client.
            SetVirtualTableWidth((int)action.VirtualTableWidth);
            TranslateX = (int)action.TranslateX;
            // In right-to-left layout the horizontal offset is negated, because content moves in
            // the opposite direction.
            if (Parent.EnableRtl)
            {
                TranslateX = -(int)action.TranslateX;
            }
            // The vertical offset is refreshed as well, so a horizontal scroll keeps the row
            // translation in step with the client.
            TranslateY = (int)action.TranslateY;
            StartColumnIndex = action.StartColumnIndex;
            EndColumnIndex = action.EndColumnIndex;
            // Headers are updated first, then the content, then the width controller, so each one
            // reads the indexes already stored above.
            Parent.EventAggregator.Notify("VirtualHeaderComponentUpdate", null);
            Parent.EventAggregator.Notify("ContentStateChange", "VirtualScroll");
            Parent.EventAggregator.Notify("UpdateWidthController", null);
        }
        /// <summary>
        /// Initializes virtualization setup with action data.
        /// </summary>
        /// <param name="action">Event arguments.</param>
        /// <returns>Task representing the asynchronous operation.</returns>
        internal async Task InitialVirtualizationSetup(ActionArgs action)
        {
            ScrollerWidth = (int)action.ScrollerWidth;
            ScrollbarWidth = (int)action.ScrollbarWidth;
            StartColumnIndex = action.StartColumnIndex;
            // The client's end column is ignored and the window is fixed at 40 columns past the
            // start; a start of 1 gives 41.
            EndColumnIndex = StartColumnIndex + 40;
            SetVirtualTableWidth((int)action.VirtualTableWidth);
            // DataProcess resets the row window after the column state is set.
            await DataProcess().ConfigureAwait(false);
        }
        /// <summary>
        /// Updates virtualization parameters for column insertion.
        /// </summary>
        /// <param name="sheet">Instance of <see cref="Sheet"/> class.</param>
        /// <param name="count">Number of columns inserted.</param>
        internal void UpdateVirtualScrollForColumnInsert(Sheet sheet, int count)
        {
            // The window shifts only when it already ends at the last column, so the inserted
            // columns appear without the view jumping.
            if (EndColumnIndex == sheet.ColumnCount)
            {
                StartColumnIndex += count;
                EndColumnIndex += count;
                // Each inserted column is counted as 64 px; inserting 3 columns moves the offset
                // by 192.
                TranslateX += count * 64;
            }
            // The track and scroller widen for every insert, whether or not the window moved.
            VirtualTrackWidth += count * 64;
            ScrollerWidth += count * 64;
        }
        /// <summary>
        /// Updates virtualization parameters for row insertion.
        /// </summary>
        /// <param name="sheet">Instance of <see cref="Sheet"/> class.</param>
        /// <param name="count">Number of rows inserted.</param>
        internal void UpdateVirtualScrollForRowInsert(Sheet sheet, int count)
        {
            // The sheet's default row height, converted from points to pixels, is used as the
            // height of each inserted row.
            double height = SpreadsheetUtils.PointsToPixels(Parent.WorkBook.Worksheets[sheet.Index].StandardHeight);
            // RowCount + 1 is the bottom-of-sheet state set by VerticalScroll.
            if (RowEndIndex == sheet.RowCount + 1)
            {
                // The window and the offset both move by at most 20 rows.
                // Inserting 50 rows at a 20 px height shifts the window by 20 and TranslateY by
                // 400.
                int rowCount = Math.Min(count, 20);
                RowStartIndex += rowCount;
                RowEndIndex += rowCount;
                // The height is truncated to whole pixels here, while the track height below adds
                // the unrounded value.
                TranslateY += rowCount * (int)height;
            }
            VirtualTrackHeight += count * height;
        }
        /// <summary>
        /// Sets the width of the virtual table.
        /// </summary>
        /// <param name="width">The virtual table width</param>
        private void SetVirtualTableWidth(double width)
        {
            VirtualTableWidth = width;
        }
        /// <summary>
        /// Gets the width of the virtual table.
        /// </summary>
        /// <returns>Returns the width of the virtual table.</returns>
        internal double GetVirtualTableWidth()
        {
            return VirtualTableWidth;
        }
        /// <summary>
        /// Calculates the heights of rows in the active worksheet.
        /// </summary>
        /// <returns>The total height of the rows.</returns>
        internal double CalculateRowHeights()
        {
            Sheet sheet = Parent.GetActiveSheet();
            double resizedRowHeight = 0;
            // Each row key is counted once, even if it appears more than once in the collection.
            HashSet<int> processedRow = new HashSet<int>();
            foreach (KeyValuePair<int, double> rowHeights in sheet.ResizedRowHeights)
            {
                if (!processedRow.Contains(rowHeights.Key))
                {
                    processedRow.Add(rowHeights.Key);
                    resizedRowHeight += rowHeights.Value;
                }
                else
                {
                    continue;
                }
            }
            var standardHeight = SpreadsheetUtils.PointsToPixels(Parent.ExcelLibrary.GetActiveWorksheet().StandardHeight);
            // Rows without a custom height use the standard height. For example, 100 rows with two
            // resized to 30 and 40 at a standard height of 20 give 98 × 20 + 70 = 2030.
            double remainingHeight = (Parent.GetActiveSheet().RowCount - sheet.ResizedRowHeights.Count) * standardHeight;
            VirtualTrackHeight = remainingHeight + resizedRowHeight;
            return VirtualTrackHeight;
        }
        /// <summary>
        /// Gets the virtual track height of the spreadsheet.
        /// </summary>
        /// <returns>The virtual track height.</returns>
        internal double GetVirtualTrackHeight()
        {
            // During a "VirtualRefresh" the cached height is returned without recomputing or
            // calling the client.
            if (Parent.RequestType != "VirtualRefresh")
            {
                IWorksheet worksheet = Parent.ExcelLibrary.GetActiveWorksheet();
                Sheet sheet = Parent.GetActiveSheet();
                // The resized-height collection is emptied before GetRowsHeight is given this
                // sheet, so no stale entries remain from an earlier pass.
                sheet.ResizedRowHeights.Clear();
                double rowsHeight = SpreadsheetUtils.GetRowsHeight(worksheet, 1, sheet);
                // The larger of the used range and the sheet's row count is sent, so the client
                // knows heights for every row that holds content.
                int lastRow = Math.Max(worksheet.Range.LastRow, sheet.RowCount);
                // The JS calls are started but not awaited, so the returned height does not depend
                // on their completion.
                Parent.InvokeMethod("sfBlazor.Spreadsheet.updateOptions", Parent.DataId, Parent.GetClientOption(), false, false).GetAwaiter();
                Parent.InvokeMethod("sfBlazor.Spreadsheet.updateRowHeights", Parent.DataId, sheet.ResizedRowHeights, SpreadsheetUtils.PointsToPixels(worksheet.StandardHeight), lastRow).GetAwaiter();
                VirtualTrackHeight = rowsHeight;
                if (!string.IsNullOrEmpty(Parent.RequestType) && Parent.RequestType == "SheetCellReference")
                {
                    // After navigating to a cell reference, the client scrolls the selection into
                    // view.
                    Parent.InvokeMethod("sfBlazor.Spreadsheet.scrollToCell", Parent.DataId, sheet.SelectedRange!, sheet.ActiveCell!, Parent.GetClientOption().currentSheet, Parent.ActiveSheet).GetAwaiter();
                }
                else if (!string.IsNullOrEmpty(Parent.RequestType) && Parent.RequestType == "UndoRedo")
                {
                    HandleUndoRedo(sheet);
                }
            }
            return VirtualTrackHeight;
        }
        /// <summary>
        /// Handles undo/redo operations for the spreadsheet.
        /// </summary>
        /// <param name="activeSheet">The active sheet on which undo/redo operations are performed.</param>
        private void HandleUndoRedo(Sheet activeSheet)
        {
            // Restores the scroll position stored in ScrollTop and ScrollLeft, together with the
            // selection, on the client.
            Parent.InvokeMethod("sfBlazor.Spreadsheet.scrollbarUpdation", Parent.DataId, activeSheet.SelectedRange!, activeSheet.ActiveCell!, Parent.GetClientOption().currentSheet, Parent.ActiveSheet, ScrollTop, ScrollLeft).GetAwaiter();
            Parent.InvokeMethod("sfBlazor.Spreadsheet.finalizeActiveElement", Parent.DataId, Parent.ImageController.IsOverlayActive).GetAwaiter();
            // Clearing the request type stops later height queries from repeating the undo or redo
            // scroll.
            Parent.RequestType = "";
        }
        /// <summary>
        /// Gets the virtual track width of the spreadsheet.
        /// </summary>
        /// <returns>The virtual track width.</returns>
        internal double GetVirtualTrackWidth()
        {
            // As with the height, the stored width is reused during a "VirtualRefresh".
            if (Parent.RequestType != "VirtualRefresh")
            {
                // Sums the widths of columns 1 through the sheet's column count from the
                // worksheet.
                double columnsWidth = SpreadsheetUtils.GetColumnsWidth(Parent.ExcelLibrary.GetActiveWorksheet(), 1, Parent.GetActiveSheet().ColumnCount);
                VirtualTrackWidth = columnsWidth;
            }
            return VirtualTrackWidth;
        }
        /// <summary>
        /// Gets the row header width.
        /// </summary>
        /// <param name="isRowHeader">is for other virtualwrappers while scrolling and row insert.</param>
        /// <returns>Returns the width of the row header width.</returns>
        internal string GetRowHeaderWidth(bool isRowHeader = false)
        {
            int rowHeaderWidth = 30;
            // The header width depends on the digit count of the last rendered row number.
            int rowCount = RowEndIndex.ToString(CultureInfo.InvariantCulture).Length;
            // Up to three digits the width stays at 30 px; above that it is 10 px per digit, so
            // 12345 gives 50 px.
            if (Parent != null && (rowCount > 3))
                rowHeaderWidth = (rowCount * 10);

            // Row header elements take the bare width; other wrappers take a positioned offset on
            // the side that matches the text direction.
            if (isRowHeader)
            {
                return $"{rowHeaderWidth}px";
            }
            else if (!Parent!.EnableRtl)
            {
                return $"left:{rowHeaderWidth}px";
            }
            else
            {
                return $"right:{rowHeaderWidth}px";
            }
        }
        /// <summary>
        /// Gets the virtualized scroller clientwidth
        /// </summary>
        /// <returns>Returns the scroller width.</returns>
        internal double GetScroller()
        {
            // The scroller must be wider than the content by the scrollbar's width, so the last
            // column is not hidden under it.
            return VirtualTrackWidth + ScrollbarWidth;
        }
        /// <summary>
        /// Gets the scrollbar width
        /// </summary>
        /// <returns>Returns the scroller width.</returns>
        internal string GeScrollbarWidth()
        {
            // The margin goes on the side where the vertical scrollbar sits, which is the right
            // side unless the layout is right-to-left.
            return !Parent!.EnableRtl ? $"margin-right:{ScrollbarWidth}px" : $"margin-left:{ScrollbarWidth}px";
        }
        /// <summary>
        /// Dispose the  events initialized from this class.
        /// </summary>
        internal void Dispose()
        {
            // After this call Parent is null, so any later call that uses Parent will throw.
            VirtualizedColumns?.Clear();
            VirtualizedColumns = null!;
            Parent = null!;
        }
    }
}
