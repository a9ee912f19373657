/*
 * Applies formatting from the editor's toolbar and style API to the active worksheet, and turns a
 * cell's stored style back into CSS-like strings. Most entry points follow one sequence: check
 * that formatting is allowed, ask TriggerActionBegin for permission, and let
 * IsCellFormattingCancelled raise the cancellable formatting event. They then open a history
 * transaction, push undo commands before changing cells, apply the change, fit row heights where
 * text size or wrapping changed, notify listeners through the event aggregator, and finish with
 * TriggerActionComplete. BuildStyle and its helpers work in the other direction, reading fonts,
 * fills, alignment and borders, and their result is also what the formatting event receives. All
 * shared state lives in the owning spreadsheet, reached through one field.
 */
using Syncfusion.XlsIO;
using Syncfusion.XlsIO.Implementation;
using Syncfusion.XlsIO.Implementation.Collections;
using Syncfusion.XlsIO.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// Handles font styling, alignment, color, and border operations for spreadsheet cells
    /// including bold, italic, borders, fonts, colors, and text formatting.
    /// </summary>
    internal class FontStyleController
    {
        /// <summary>
        /// The owning spreadsheet is the only state this class keeps. Selection, active cell,
        /// scroll offsets, history, events and per-sheet row data are all read through it on every
        /// call, so nothing is cached between calls. It becomes null after Dispose.
        /// </summary>
        private SfSpreadsheet? _spreadsheet;

        internal FontStyleController(SfSpreadsheet spreadsheet)
        {
            // Rejects a null spreadsheet up front, since every method dereferences this field
            // without a further check.
            _spreadsheet = spreadsheet ?? throw new ArgumentNullException(nameof(spreadsheet));
        }

        /// <summary>
        /// Toggles font styles (bold, italic, underline, strikethrough, wrap text) on selected cells.
        /// </summary>
        /// <param name="style">The font style action to toggle.</param>
        /// <remarks>
        /// <example>
        /// <code>
        /// sf.ToggleFontStyle(FontStyleAction.Bold);
        /// </code>
        /// </example>
        /// </remarks>
        internal void ToggleFontStyle(FontStyleAction style)
        {
            // When formatting is disabled the call returns before any event is raised, so neither
            // the begin nor the complete action fires.
            if (!_spreadsheet.AllowCellFormatting)
            {
                return;
            }

            // A false result from TriggerActionBegin vetoes the whole action, and returning here
            // skips TriggerActionComplete as well.
            if(!_spreadsheet.TriggerActionBegin("Format"))
            {
                return;
            }

            // The selection, active cell and scroll offsets are captured once, before anything
            // changes, and are passed down so every history command stores the same view state.
            var workSheet = _spreadsheet.ExcelLibrary.GetActiveWorksheet();
            string? cellRanges = _spreadsheet.GetActiveSheet().SelectedRange;
            var activeCell = _spreadsheet.GetActiveSheet().ActiveCell;
            double scrollTop = _spreadsheet.VirtualScrollController.ScrollTop;
            double scrollLeft = _spreadsheet.VirtualScrollController.ScrollLeft;

            // SelectedRange may hold several space-separated ranges, e.g. "A1:B2 D4" becomes two
            // entries; empty pieces from repeated spaces are dropped.
            var rangesData = cellRanges.Split(" ", StringSplitOptions.RemoveEmptyEntries);
            // Each toggle maps to its own transaction name, which names the undo step. Values
            // outside these five cases fall through without changing anything, yet
            // TriggerActionComplete still runs below.
            switch (style)
            {
                case FontStyleAction.Bold:
                    ApplyFontStyle(workSheet, rangesData, activeCell, scrollTop, scrollLeft, FontStyleAction.Bold, "Bold");
                    break;
                case FontStyleAction.Italic:
                    ApplyFontStyle(workSheet, rangesData, activeCell, scrollTop, scrollLeft, FontStyleAction.Italic, "Italic");
                    break;
                case FontStyleAction.Underline:
                    ApplyFontStyle(workSheet, rangesData, activeCell, scrollTop, scrollLeft, FontStyleAction.Underline, "Underline");
                    break;
                case FontStyleAction.Strikethrough:
                    ApplyFontStyle(workSheet, rangesData, activeCell, scrollTop, scrollLeft, FontStyleAction.Strikethrough, "Strikethrough");
                    break;
                case FontStyleAction.WrapText:
                    ApplyFontStyle(workSheet, rangesData, activeCell, scrollTop, scrollLeft, FontStyleAction.WrapText, "Wraptext");
                    break;
            }

            _spreadsheet.TriggerActionComplete("Format");
        }

        /// <summary>
        /// Applies font styles (like bold, italic, underline, strikethrough, wrap text) to the specified cell ranges in a worksheet,
        /// handling cell formatting events, history tracking, and alignment adjustments.
        /// </summary>
        /// <param name="worksheet">The worksheet where the styles will be applied.</param>
        /// <param name="cellRanges">The cell ranges to which the style should be applied.</param>
        /// <param name="activeCell">The currently active cell.</param>
        /// <param name="scrollTop">The vertical scroll position.</param>
        /// <param name="scrollLeft">The horizontal scroll position.</param>
        /// <param name="styleAction">The type of font style action to apply.</param>
        /// <param name="transactionName">The name of the history transaction.</param>
        /// <param name="alignDirection">The alignment direction (optional).</param>
        /// <remarks>
        /// Handles row height adjustment when text wrapping is applied.
        /// </remarks>        
        private void ApplyFontStyle(IWorksheet worksheet, string[] cellRanges,
            string activeCell, double scrollTop, double scrollLeft,
            FontStyleAction styleAction, string transactionName, string? alignDirection = null)
        {
            // The same worksheet index, active cell and scroll offsets go into every history
            // command built below, so undo can bring the view back to where it was when the change
            // was made.
            var historyManager = _spreadsheet.HistoryManagerModule;
            var excelLibrary = _spreadsheet.ExcelLibrary;
            var eventAggregator = _spreadsheet.EventAggregator;
            var activeSheet = _spreadsheet.GetActiveSheet();
            int worksheetIndex = worksheet.Index;
            // Wrap text is the only action here that changes row heights, so this flag decides
            // both the per-range refresh and the final notification.
            bool wrapText = styleAction == FontStyleAction.WrapText;

            // The event sees the whole selection. If a handler cancels, no transaction is opened
            // and nothing changes.
            if (this.IsCellFormattingCancelled(worksheet, cellRanges, activeCell, "CellFormat"))
            {
                return;
            }

            // All per-cell commands pushed below belong to this one transaction, so a single undo
            // reverts the whole multi-range change.
            historyManager.BeginTransaction(transactionName);

            foreach (string cellRange in cellRanges)
            {
                // The range text is passed through RearrangingSelectedRange before it is used as a
                // worksheet address, while each history command still records the original piece
                // of the selection.
                var range = SpreadsheetUtils.RearrangingSelectedRange(cellRange);
                IRange cell = worksheet.Range[range];
                foreach (IRange iRange in cell.Cells)
                {
                    // Commands are created per cell and before ApplyStyleChanges runs, so each one
                    // is built while the cell still holds its old style.
                    HistoryCommandBase historyCommand = CreateHistoryCommand<HistoryCommandBase>(styleAction, worksheetIndex, activeCell, scrollTop, scrollLeft, iRange, cellRange);

                    // Only push command if one was created.
                    if (historyCommand != null)
                    {
                        historyManager.Push(historyCommand);
                    }
                }

                // Since the wrapText becomes true after using the necessary styles, we need to use the prevState.
                ExcelLibrary.ApplyStyleChanges(cell, activeCell, styleAction, alignDirection);

                // For every format other than wrap, the range is redrawn through CellStateChanged
                // right after its style changes.
                if (!wrapText)
                {
                    eventAggregator.Notify("CellStateChanged", cell);
                }
                else
                {
                    // Wrapped ranges go through row fitting instead. The checks here gate only a
                    // single-row range, and FitRowHeight then repeats the hidden, manual-resize
                    // and bad-font-height checks for each row it visits.
                    var row = WorksheetHelper.GetOrCreateRow(_spreadsheet.ExcelLibrary.GetActiveWorksheet()! as IInternalWorksheet, cell.Row - 1, false);
                    // Since we arrange the rows based on the font height when the row resized.
                    bool badFontHeight = row != null && row.IsBadFontHeight;
                    // Rows resized by the user keep their height.
                    bool resize = _spreadsheet.GetActiveSheet().ManuallyResizedRows.Any(x => x == cell.Row);
                    if ((!resize && !badFontHeight) || cell.Row != cell.LastRow)
                    {
                        FitRowHeight(range);
                    }
                }
            }

            // Since the wrap text action does not need the dimension check.
            // Because we not allowed to scroll more when user performing fit text.
            if (wrapText)
            {
                // Passing the active sheet's name asks for that sheet's content to be refreshed
                // once all rows may have new heights.
                eventAggregator.Notify("ContentStateChange", _spreadsheet.Spreadsheets[_spreadsheet.ActiveSheet].Name);
            }

            // Fires for every action, wrap included, so the ribbon reflects the new formatting.
            eventAggregator.Notify("ReflectCellStyleInRibbon", null);
        }

        /// <summary>
        /// Handles horizontal or vertical text alignment for the cells.
        /// </summary>
        /// <param name="alignDirection">Left, center, right, ...</param>
        /// <param name="isHorizontal">Determines if the alignment is horizontal (true) or vertical (false).</param>
        /// <remarks>
        /// This method delegates core alignment behavior to <see cref="ApplyFontStyle"/>,
        /// using the <see cref="FontStyleAction.HorizontalAlignment"/> or <see cref="FontStyleAction.VerticalAlignment"/>
        /// flag to determine the type of alignment.
        /// <example>
        /// <code>
        /// sf.HandleAlignment("left", true); // For horizontal
        /// sf.HandleAlignment("middle", false); // For vertical
        /// </code>
        /// </example>
        /// </remarks>
        internal void HandleAlignment(string alignDirection, bool isHorizontal)
        {
            // Uses the same gate as ToggleFontStyle: disabled formatting returns before any event,
            // and a vetoed begin skips the complete action.
            if (!_spreadsheet.AllowCellFormatting)
            {
                return;
            }

            if(!_spreadsheet.TriggerActionBegin("Format"))
            {
                return;
            }

            var workSheet = _spreadsheet.ExcelLibrary.GetActiveWorksheet();
            // Both directions share ApplyFontStyle. The direction text travels as alignDirection
            // and also forms the undo name, e.g. "left" gives "Change left Alignment".
            string[]? cellRangesArray = _spreadsheet.GetActiveSheet().SelectedRange?.Split(" ", StringSplitOptions.RemoveEmptyEntries);
            var activeCell = _spreadsheet.GetActiveSheet().ActiveCell;
            double scrollTop = _spreadsheet.VirtualScrollController.ScrollTop;
            double scrollLeft = _spreadsheet.VirtualScrollController.ScrollLeft;

            // Determine alignment type
            FontStyleAction action = isHorizontal ? FontStyleAction.HorizontalAlignment : FontStyleAction.VerticalAlignment;

            // Apply the style change using unified method
            ApplyFontStyle(workSheet, cellRangesArray!, activeCell, scrollTop, scrollLeft, action, $"Change {alignDirection} Alignment", alignDirection);

            _spreadsheet.TriggerActionComplete("Format");
        }

        /// <summary>
        /// Applies background or font color to the selected cells.
        /// </summary>
        /// <param name="isBackgroundColor">Indicates whether the color is applied to the background.</param>
        /// <param name="colorValue">The color value to apply in hex format.</param>
        internal bool HandleColorChange(bool isBackgroundColor, string colorValue)
        {
            // Returns true only when the colour was applied. False means there was no selection,
            // TriggerActionBegin vetoed the action, or a formatting handler cancelled it.
            var workSheet = _spreadsheet.ExcelLibrary.GetActiveWorksheet();
            string? cellRanges = _spreadsheet.GetActiveSheet().SelectedRange;

            if (cellRanges != null)
            {
                if (!_spreadsheet.TriggerActionBegin("Format"))
                {
                    return false;
                }

                string[]? rangeArray = cellRanges.Split(" ", StringSplitOptions.RemoveEmptyEntries);
                // Passes includeDefaultValues true, so the handler receives a style with every
                // property filled. The event range is the selection rejoined with ", ", e.g.
                // "A1:B2, D4".
                if (this.IsCellFormattingCancelled(workSheet, rangeArray, _spreadsheet.GetActiveSheet().ActiveCell, "CellFormat", true, string.Join(", ", rangeArray)))
                {
                    return false;
                }

                // One transaction covers every range of the selection, so one undo restores all of
                // them.
                _spreadsheet.HistoryManagerModule.BeginTransaction("Change Format");
                foreach (string cellRange in rangeArray)
                {
                    var range = SpreadsheetUtils.RearrangingSelectedRange(cellRange);
                    IRange cell = workSheet.Range[range];
                    // Records the cells' current colours before they are overwritten below, using
                    // the normalized range rather than the raw selection piece.
                    AddFormatCommand(isBackgroundColor, range);

                    if (isBackgroundColor)
                    {
                        // ColorTranslator.FromHtml parses hex text such as "#FF0000" into red 255,
                        // green 0, blue 0. Fill and font colour each go to their own property, so
                        // one call never changes both.
                        cell.CellStyle.Color = Drawing.ColorTranslator.FromHtml(colorValue);
                    }
                    else
                    {
                        cell.CellStyle.Font.RGBColor = Drawing.ColorTranslator.FromHtml(colorValue);
                    }

                    // Each range is redrawn as soon as its colour changes.
                    _spreadsheet.EventAggregator.Notify("CellStateChanged", cell);
                }

                _spreadsheet.TriggerActionComplete("Format");

                return true;
            }

            return false;
        }

        /// <summary>
        /// Adds a history command for color changes.
        /// </summary>
        /// <param name="isBackgroundColor">Indicates whether the color change is for background or font.</param>
        /// <param name="ranges">The cell ranges where the color change is applied.</param>
        internal void AddFormatCommand(bool isBackgroundColor, string ranges)
        {
            // The sheet index, scroll offsets and full selection stored in each command are read
            // here, not passed in by the caller.
            var workSheet = _spreadsheet.ExcelLibrary.GetActiveWorksheet();
            int worksheetIndex = workSheet.Index;
            double scrollTop = _spreadsheet.VirtualScrollController.ScrollTop;
            double scrollLeft = _spreadsheet.VirtualScrollController.ScrollLeft;
            string? cellRanges = _spreadsheet.GetActiveSheet().SelectedRange;
            // The caller passes one normalized range, so this split usually gives a single entry,
            // though space-separated input is still handled.
            var rangesData = ranges.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            foreach (string cellRange in rangesData)
            {
                // The history command is recorded per cell so that undo restores each cell correctly.
                foreach (IRange iRange in workSheet.Range[cellRange].Cells)
                {
                    // Each cell is re-addressed by its own local address, giving a single-cell
                    // range whose style is read next.
                    string rearrangedRange = iRange.AddressLocal;
                    IRange sheetCell = workSheet.Range[rearrangedRange];
                    // Everything needed to rebuild the cell's look is captured before the change:
                    // fill, font colour, number format, colour index, whether that index is the
                    // automatic None value, and the extended format index, which is read through
                    // the RangeImpl implementation.
                    var backgroundColor = sheetCell.CellStyle.Color;
                    var fonColor = sheetCell.CellStyle.Font.RGBColor;
                    var numberFormat = sheetCell.NumberFormat;
                    bool isAutomaticColorIndex = sheetCell.CellStyle.ColorIndex == ExcelKnownColors.None;
                    var colorIndex = sheetCell.CellStyle.ColorIndex;
                    var extendedFormatIndex = (sheetCell as RangeImpl)!.ExtendedFormatIndex;

                    // Both branches push a FormatCommand built from the same snapshot, so one
                    // command type serves fill and font colour changes alike.
                    if (isBackgroundColor)
                    {
                        _spreadsheet.HistoryManagerModule.Push(new FormatCommand(_spreadsheet, sheetCell, cellRanges, sheetCell.AddressLocal, worksheetIndex, _spreadsheet.GetActiveSheet().ActiveCell, scrollTop, scrollLeft, backgroundColor, fonColor, numberFormat, isAutomaticColorIndex, colorIndex, extendedFormatIndex));
                    }
                    else
                    {
                        _spreadsheet.HistoryManagerModule.Push(new FormatCommand(_spreadsheet, sheetCell, cellRanges, sheetCell.AddressLocal, worksheetIndex, _spreadsheet.GetActiveSheet().ActiveCell, scrollTop, scrollLeft, backgroundColor, fonColor, numberFormat, isAutomaticColorIndex, colorIndex, extendedFormatIndex));
                    }
                }
            }
        }

        /// <summary>
        /// Updates the font style of the selected cells.
        /// </summary>
        /// <param name="args">Font size or font name value.</param>
        /// <param name="isFontSize">Specifies whether to update the font size and name.</param>
        internal void UpdateFontStyle(string args, bool isFontSize)
        {
            // args carries either a point size as text, e.g. "14", or a font name, as chosen by
            // isFontSize. Nothing happens without a selection.
            var workSheet = _spreadsheet.ExcelLibrary.GetActiveWorksheet();
            string? cellRanges = _spreadsheet.GetActiveSheet().SelectedRange;

            if (cellRanges != null)
            {
                if(!_spreadsheet.TriggerActionBegin("Format"))
                {
                    return;
                }

                string[]? rangeArray = cellRanges.Split(" ", StringSplitOptions.RemoveEmptyEntries);
                // The event range here is the raw selection text with its spaces kept, unlike
                // HandleColorChange, which rejoins it with commas.
                if (this.IsCellFormattingCancelled(workSheet, rangeArray, _spreadsheet.GetActiveSheet().ActiveCell, "CellFormat", true, cellRanges))
                {
                    return;
                }

                // One transaction groups the font commands of every range in the selection.
                _spreadsheet.HistoryManagerModule.BeginTransaction("Change Font Style");
                foreach (string cellRange in rangeArray)
                {
                    var range = SpreadsheetUtils.RearrangingSelectedRange(cellRange);
                    IRange cell = workSheet.Range[range];
                    // Undo commands are pushed before the font changes, so they hold the old name
                    // and size.
                    AddFontSizeAndNameCommandsForRange(isFontSize, range);

                    // double.TryParse uses the current culture, so "10.5" parses as 10.5 only
                    // where the decimal separator is a point.
                    if (isFontSize && double.TryParse(args, out double fontSizeValue))
                    {
                        cell.CellStyle.Font.Size = fontSizeValue;
                    }
                    else
                    {
                        cell.CellStyle.Font.FontName = args;
                    }

                    // Since the font be not shifted if the row has empty cells and the font size exceed the row cells.
                    workSheet.UsedRangeIncludesFormatting = true;

                    // Since the rows have bad font height performing fitrowheight action.
                    FitRowHeight(range);

                    // Reset the previous state to avoid cell values loss after undo.
                    workSheet.UsedRangeIncludesFormatting = false;
                }

                // Refreshes the active cell's position, since rows may have grown, and then asks
                // the ribbon to reflect the new style.
                _spreadsheet.EventAggregator.Notify("ContentRefresh", "updateActivecellPosition");
                _spreadsheet.EventAggregator.Notify("ReflectCellStyleInRibbon", null);
                _spreadsheet.TriggerActionComplete("Format");
            }
        }

        /// <summary>
        /// Applies borders to the selected cells based on the specified border type, line style, and color.
        /// Supports predefined border types like All, Inside, Outside, Top, Bottom, Left, Right, and None.
        /// Tracks changes for undo/redo and updates the UI.
        /// </summary>
        /// <param name="borderType">Type of border to apply (One of the string value among BorderType enum).</param>
        /// <param name="lineStyle">Line style for the border.</param>
        /// <param name="color">Hex color string for the border.</param>
        internal bool ApplyBorders(string borderType, ExcelLineStyle lineStyle, string color)
        {
            // Returns true once borders were applied. It returns false when formatting is
            // disabled, the begin action is vetoed, nothing is selected, or a handler cancels.
            if (!_spreadsheet.AllowCellFormatting)
            {
                return false;
            }

            if(!_spreadsheet.TriggerActionBegin("Format"))
            {
                return false;
            }

            var worksheetInstance = _spreadsheet.ExcelLibrary.GetActiveWorksheet();
            var currentSheet = _spreadsheet.GetActiveSheet();
            var rangeState = currentSheet.SelectedRange;
            if (string.IsNullOrWhiteSpace(rangeState)) return false;
            var selectedRangesArray = rangeState!.Split(" ", StringSplitOptions.RemoveEmptyEntries);
            var activeCellAddress = currentSheet.ActiveCell;
            double scrollTopOffset = _spreadsheet.VirtualScrollController.ScrollTop;
            double scrollLeftOffset = _spreadsheet.VirtualScrollController.ScrollLeft;
            var historyTracker = _spreadsheet.HistoryManagerModule;
            int worksheetIdx = worksheetInstance!.Index;
            // The colour is parsed once, before the loop, and shared by every range.
            Drawing.Color borderColor = Drawing.ColorTranslator.FromHtml(color);

            // includeDefaultValues is false here, so the handler sees only the properties that
            // differ from the defaults.
            if (this.IsCellFormattingCancelled(worksheetInstance, selectedRangesArray, activeCellAddress, "CellFormat", false, rangeState))
            {
                return false;
            }

            // Mark the beginning of this operation for undo/redo functionality
            historyTracker.BeginTransaction($"Apply {borderType} Border");

            // Process each range in the selection
            foreach (string rangeAddress in selectedRangesArray)
            {
                var normalizedAddress = SpreadsheetUtils.RearrangingSelectedRange(rangeAddress);
                IRange selectedRange = worksheetInstance.Range[normalizedAddress];

                // One BorderCommand is pushed per range before ApplyBorderToRange runs. It carries
                // the border type, line style and colour along with the full selection text.
                var borderHistoryEntry = new BorderCommand(_spreadsheet, selectedRange, rangeState, worksheetIdx, activeCellAddress, scrollTopOffset, scrollLeftOffset, borderType, lineStyle, borderColor);
                historyTracker.Push(borderHistoryEntry);

                ApplyBorderToRange(selectedRange, borderType, lineStyle, borderColor, worksheetInstance);
                // A content refresh is requested per range, not once at the end.
                _spreadsheet.EventAggregator.Notify("ContentStateChange", _spreadsheet.Spreadsheets[_spreadsheet.ActiveSheet].Name);
            }

            _spreadsheet.EventAggregator.Notify("ReflectCellStyleInRibbon", null);
            _spreadsheet.TriggerActionComplete("Format");
            return true;
        }

        /// <summary>
        /// Applies border configuration to a RowColumn range based on specified border type.
        /// Handles various border placement scenarios including outside, inside, and edge-specific borders.
        /// </summary>
        /// <param name="range">The Excel range object to which borders will be applied.</param>
        /// <param name="borderType">The type of border to apply (All, Outside, Inside, Top, Bottom, Left, Right, or None).</param>
        /// <param name="lineStyle">The line style to use for the border.</param>
        /// <param name="borderColor">The color to apply to the border.</param>
        /// <param name="worksheet">The worksheet containing the range to border.</param>
        /// <remarks>
        /// <example>
        /// <code>
        /// sfSpreadsheet.ApplyBorderToRange(range, "All", ExcelLineStyle.Medium, Color.Red, worksheet);
        /// </code>
        /// </example>
        /// </remarks>
        internal static void ApplyBorderToRange(IRange range, string borderType, ExcelLineStyle lineStyle, Drawing.Color borderColor, IWorksheet worksheet)
        {
            var border = range.CellStyle.Borders;
            // Border type names not listed here fall through with no change.
            switch (borderType)
            {
                case "AllBorders":
                    // Apply border to the perimeter of the cells with Excel's BorderAround
                    range.BorderAround(lineStyle, borderColor);

                    // A single cell has no inner edges, so BorderInside is called only for
                    // multi-cell ranges. The same check guards the inside and no-border cases.
                    if (!SpreadsheetUtils.IsSingleCell(range.AddressLocal))
                    {
                        // Apply internal borders with Excel's BorderInside
                        range.BorderInside(lineStyle, borderColor);
                    }
                    
                    break;
                case "OutsideBorders":
                    // Apply perimeter border only
                    range.BorderAround(lineStyle, borderColor);
                    break;
                case "InsideBorders":
                    if(!SpreadsheetUtils.IsSingleCell(range.AddressLocal))
                    {
                        // Apply internal grid borders only
                        range.BorderInside(lineStyle, borderColor);
                    }
                    
                    break;
                case "HorizontalBorders":
                    // Apply horizontal borders
                    IBorder horizontalBorder = range.Borders[ExcelBordersIndex.InsideHorizontal];
                    // InsideHorizontal covers the lines between rows inside the range, while
                    // InsideVertical below covers the lines between columns.
                    horizontalBorder.LineStyle = lineStyle;
                    horizontalBorder.ColorRGB = borderColor;
                    break;

                case "VerticalBorders":
                    // Apply vertical borders
                    IBorder verticalBorder = range.Borders[ExcelBordersIndex.InsideVertical];
                    verticalBorder.LineStyle = lineStyle;
                    verticalBorder.ColorRGB = borderColor;
                    break;

                case "BottomBorder":
                    // Apply bottom border
                    IBorder bottomBorder = worksheet.Range[range.LastRow, range.Column, range.LastRow, range.LastColumn].Borders[ExcelBordersIndex.EdgeBottom];
                    bottomBorder.LineStyle = lineStyle;
                    bottomBorder.ColorRGB = borderColor;
                    break;

                case "TopBorder":
                    // Apply top border
                    IBorder topBorder = worksheet.Range[range.Row, range.Column, range.Row, range.LastColumn].Borders[ExcelBordersIndex.EdgeTop];
                    topBorder.LineStyle = lineStyle;
                    topBorder.ColorRGB = borderColor;
                    // Set bottom borders of the previous row if needed
                    int previousRow = range.Row - 1;
                    // Row 1 has no row above it, so the pairing step is skipped there.
                    if (previousRow < 1) break;
                    IBorder rowAboveBorder = worksheet.Range[previousRow, range.Column, previousRow, range.LastColumn].Borders[ExcelBordersIndex.EdgeBottom];
                    // The row above is rewritten only when its style or colour differs from the
                    // new top edge.
                    if (rowAboveBorder.LineStyle != topBorder.LineStyle || rowAboveBorder.ColorRGB != topBorder.ColorRGB)
                    {
                        rowAboveBorder.LineStyle = lineStyle;
                        rowAboveBorder.ColorRGB = borderColor;
                    }

                    break;

                case "LeftBorder":
                    // Apply left border
                    IBorder leftBorder = worksheet.Range[range.Row, range.Column, range.LastRow, range.Column].Borders[ExcelBordersIndex.EdgeLeft];
                    leftBorder.LineStyle = lineStyle;
                    leftBorder.ColorRGB = borderColor;
                    // Set right borders of the column to the left if needed
                    int leftColumn = range.Column - 1;
                    // Column A has no column to its left, so the matching step is skipped there.
                    if (leftColumn < 1) break;
                    IBorder leftColumnRightBorder = worksheet.Range[range.Row, leftColumn, range.LastRow, leftColumn].Borders[ExcelBordersIndex.EdgeRight];
                    if (leftColumnRightBorder.LineStyle != leftBorder.LineStyle || leftColumnRightBorder.ColorRGB != leftBorder.ColorRGB)
                    {
                        leftColumnRightBorder.LineStyle = lineStyle;
                        leftColumnRightBorder.ColorRGB = borderColor;
                    }
                    break;

                case "RightBorder":
                    // Apply right border
                    IBorder rightBorder = worksheet.Range[range.Row, range.LastColumn, range.LastRow, range.LastColumn].Borders[ExcelBordersIndex.EdgeRight];
                    rightBorder.LineStyle = lineStyle;
                    rightBorder.ColorRGB = borderColor;
                    break;

                case "NoBorder":
                    // Remove all borders
                    range.BorderAround(ExcelLineStyle.None);
                    if(!SpreadsheetUtils.IsSingleCell(range.AddressLocal))
                    {
                        range.BorderInside(ExcelLineStyle.None);
                    }

                    break;
            }
        }

        /// <summary>
        /// Adds history commands for font size and name changes.
        /// </summary>
        /// <param name="isFontSize">Indicates whether the change is for font size or font name.</param>
        /// <param name="ranges">The cell ranges where the font changes are applied.</param>
        private void AddFontSizeAndNameCommandsForRange(bool isFontSize, string ranges)
        {
            // Pushes one FontCommand per cell holding that cell's current font name and size. Both
            // branches build the same command, so each records both values whether the size or the
            // name is changing.
            var workSheet = _spreadsheet.ExcelLibrary.GetActiveWorksheet();
            var rangesData = ranges.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            foreach (string cellRange in rangesData)
            {
                foreach (IRange iRange in workSheet.Range[cellRange].Cells)
                {
                    // The command receives the single-cell address together with the containing
                    // range text.
                    string cell = iRange.AddressLocal;
                    double previousFontSize = workSheet.Range[cell].CellStyle.Font.Size;
                    string previousFontName = workSheet.Range[cell].CellStyle.Font.FontName;
                    if (isFontSize)
                    {
                        _spreadsheet.HistoryManagerModule.Push(new FontCommand(_spreadsheet, iRange, cellRange, cell, workSheet.Index, _spreadsheet.GetActiveSheet().ActiveCell, _spreadsheet.VirtualScrollController.ScrollTop, _spreadsheet.VirtualScrollController.ScrollLeft, previousFontName, previousFontSize));
                    }
                    else
                    {
                        _spreadsheet.HistoryManagerModule.Push(new FontCommand(_spreadsheet, iRange, cellRange, cell, workSheet.Index, _spreadsheet.GetActiveSheet().ActiveCell, _spreadsheet.VirtualScrollController.ScrollTop, _spreadsheet.VirtualScrollController.ScrollLeft, previousFontName, previousFontSize));
                    }
                }
            }
        }

        /// <summary>
        /// Resizes row height to accommodate cell content after font changes.
        /// </summary>
        /// <param name="range">Cell range (e.g., "A1:C5").</param>
        private void FitRowHeight(string range)
        {
            // For each row from the range's first row to its last, fits the height to the content
            // and stores the resulting pixel height in the sheet's ResizedRowHeights map.
            var workSheet = _spreadsheet.ExcelLibrary.GetActiveWorksheet();
            // Indexes 0 and 2 of GetRangeIndexes serve as the first and last row. The loop value
            // is used directly for worksheet row calls, while row storage is looked up at i - 1.
            int[] rangeArray = SpreadsheetUtils.GetRangeIndexes(range);
            for (int i = rangeArray[0]; i <= rangeArray[2]; i++)
            {
                // Rows the user resized by hand are left alone entirely: they are neither fitted
                // nor recorded.
                bool resize = _spreadsheet.GetActiveSheet().ManuallyResizedRows.Any(x => x == i);
                RowStorage? row = WorksheetHelper.GetOrCreateRow(workSheet! as IInternalWorksheet, i - 1, false);
                bool badFontHeight = row != null && row.IsBadFontHeight;

                // Hidden, manually resized and bad font height rows are not auto-fitted.
                if (!(row != null && row.IsHidden) && !resize && !badFontHeight)
                    workSheet.AutofitRow(i);

                // The height is read after any autofit, so a hidden or bad-font-height row records
                // its current height unchanged.
                double rowHeight = workSheet.GetRowHeightInPixels(i);
                if (!resize)
                {
                    // TryAdd fails when the row already has an entry, and the indexer then
                    // overwrites it, so the map always holds the latest height; e.g. 20 and then
                    // 30 pixels leaves 30.
                    if (!_spreadsheet.GetActiveSheet().ResizedRowHeights.TryAdd(i, rowHeight))
                        _spreadsheet.GetActiveSheet().ResizedRowHeights[i] = rowHeight;

                    // The height is written back only when it differs from what the worksheet
                    // reports now.
                    if (rowHeight != workSheet.GetRowHeightInPixels(i))
                        workSheet.SetRowHeightInPixels(i, rowHeight);
                }
            }
        }

        /// <summary>
        /// Applies the specified style to a given cell range in the worksheet, based on the provided CellFormat object.
        /// </summary>
        /// <param name="cellRange">The range of cells to which the style should be applied (e.g., "A1:C3").</param>
        /// <param name="style">A CellFormat object containing style properties like background color, font color, alignment, etc.</param>
        /// <param name="worksheet">The worksheet where the style should be applied.</param>
        /// <example>
        /// Usage:
        /// var style = new CellFormat
        /// {
        ///     BackgroundColor = "#FF0000",
        ///     FontColor = "#FFFFFF",
        ///     FontSize = "14pt",
        ///     FontFamily = "Arial",
        ///     FontWeight = "bold",
        ///     TextAlign = "center",
        ///     VerticalAlign = "middle"
        /// };
        /// ApplyCellStyle("A1:B2", style, worksheet);
        /// </example>
        internal void ApplyCellStyle(string cellRange, CellFormat style, IWorksheet worksheet)
        {
            // Applies a CSS-like CellFormat to a range. Unlike the toolbar actions, the cancel
            // event is raised before TriggerActionBegin, and the event receives only non-default
            // style values.
            string[] rangesData = cellRange.Split(" ", StringSplitOptions.RemoveEmptyEntries);
            if (IsCellFormattingCancelled(worksheet, rangesData, _spreadsheet.GetActiveSheet().ActiveCell, "CellFormat", false, cellRange))
            {
                return;
            }

            if(!_spreadsheet.TriggerActionBegin("Format"))
            {
                return;
            }

            // History is recorded before any property changes, and one transaction covers all of
            // them.
            _spreadsheet.HistoryManagerModule.BeginTransaction("Cell Format");
            // The whole cellRange text is normalized as one address here, while the cancel event
            // above saw it split on spaces.
            var selectedRange = SpreadsheetUtils.RearrangingSelectedRange(cellRange);
            IRange cell = worksheet.Range[selectedRange];

            // Create history command before applying style to track cell state for undo
            AddCellStyleHistoryCommand(worksheet, cell);

            // Apply any style changes
            ApplyColorStyles(cell, style);
            // ApplyFontStyles writes bold and italic only when the style names them, so a style
            // that names neither keeps both.
            ApplyFontStyles(cell, style);
            // Row fitting runs only when the size or the family changed, since only these change
            // text height. Colour and alignment leave row heights as they are.
            if(!string.IsNullOrEmpty(style.FontSize) || style.FontFamily != null)
            {
                FitRowHeight(selectedRange);
            }
            // Decoration and the two alignments are optional; a null value keeps the cell's
            // current setting.
            if (style.TextDecoration != null)
            {
                ApplyTextDecoration(cell, style.TextDecoration.Value);
            }

            if (style.TextAlign != null)
            {
                ApplyHorizontalAlignment(cell, style.TextAlign.Value);
            }

            if (style.VerticalAlign != null)
            {
                ApplyVerticalAlignment(cell, style.VerticalAlign.Value);
            }

            _spreadsheet.EventAggregator.Notify("ContentRefresh", "updateActivecellPosition");
            _spreadsheet.TriggerActionComplete("Format");
        }

        /// <summary>
        /// Applies background color and font color to the specified Excel range.
        /// </summary>
        /// <param name="range">The Excel range to apply colors to.</param>
        /// <param name="style">The cell format containing color information.</param>
        private static void ApplyColorStyles(IRange range, CellFormat style)
        {
            // A null or empty colour string leaves that colour unchanged.
            if (!string.IsNullOrEmpty(style.BackgroundColor))
            {
                range.CellStyle.Color = Drawing.ColorTranslator.FromHtml(style.BackgroundColor);
            }

            if (!string.IsNullOrEmpty(style.Color))
            {
                range.CellStyle.Font.RGBColor = Drawing.ColorTranslator.FromHtml(style.Color);
            }
        }

        /// <summary>
        /// Applies font styles (size, family, weight, style) to the specified range.
        /// </summary>
        /// <param name="range">The Excel range to apply font styles to.</param>
        /// <param name="style">The cell format containing font style information.</param>
        private static void ApplyFontStyles(IRange range, CellFormat style)
        {
            // Units are stripped before parsing, e.g. "14pt" gives 14 and "12px" gives 12. The
            // number is used as the font size as it stands, with no conversion between px and pt.
            // Text that does not parse leaves the size unchanged.
            if (!string.IsNullOrEmpty(style.FontSize) && double.TryParse(style.FontSize.Replace("pt", "", StringComparison.Ordinal).Replace("px", "", StringComparison.Ordinal), out double fontSize))
            {
                range.CellStyle.Font.Size = fontSize;
            }

            if (style.FontFamily != null)
            {
                // The family is written through ToString, so the value stored is the text form of
                // FontFamily.
                range.CellStyle.Font.FontName = style.FontFamily.ToString();
            }

            // Bold is true only for FontWeight.Bold, and italic only for FontStyle.Italic; Normal
            // sets false, and a missing value keeps the cell's current setting.
            if (style.FontWeight != null)
            {
                range.CellStyle.Font.Bold = (style.FontWeight == FontWeight.Bold);
            }

            if (style.FontStyle != null)
            {
                range.CellStyle.Font.Italic = (style.FontStyle == FontStyle.Italic);
            }
        }

        /// <summary>
        /// Applies the specified text decoration to the Excel range.
        /// </summary>
        /// <param name="range">The Excel range to apply decoration to.</param>
        /// <param name="decoration">The text decoration to apply (underline, line-through, etc.).</param>
        private static void ApplyTextDecoration(IRange range, TextDecoration decoration)
        {
            // Underline and LineThrough each set one flag and leave the other untouched, so
            // applying both in turn gives both. None clears both, and any other value is ignored.
            switch (decoration)
            {
                case TextDecoration.Underline:
                    range.CellStyle.Font.Underline = ExcelUnderline.Single;
                    break;
                case TextDecoration.LineThrough:
                    range.CellStyle.Font.Strikethrough = true;
                    break;
                case TextDecoration.None:
                    range.CellStyle.Font.Underline = ExcelUnderline.None;
                    range.CellStyle.Font.Strikethrough = false;
                    break;
            }
        }

        /// <summary>
        /// Applies horizontal alignment to the Excel range.
        /// </summary>
        /// <param name="range">The Excel range to apply alignment to.</param>
        /// <param name="alignment">The text alignment to apply.</param>
        private static void ApplyHorizontalAlignment(IRange range, TextAlign alignment)
        {
            // Only left, center and right are mapped; any other TextAlign value keeps the current
            // alignment.
            switch (alignment)
            {
                case TextAlign.Left:
                    range.CellStyle.HorizontalAlignment = ExcelHAlign.HAlignLeft;
                    break;
                case TextAlign.Center:
                    range.CellStyle.HorizontalAlignment = ExcelHAlign.HAlignCenter;
                    break;
                case TextAlign.Right:
                    range.CellStyle.HorizontalAlignment = ExcelHAlign.HAlignRight;
                    break;
            }
        }

        /// <summary>
        /// Applies vertical alignment to the Excel range.
        /// </summary>
        /// <param name="range">The Excel range to apply alignment to.</param>
        /// <param name="alignment">The vertical alignment to apply.</param>
        private static void ApplyVerticalAlignment(IRange range, VerticalAlign alignment)
        {
            // Only top, middle and bottom are mapped; middle becomes VAlignCenter, and any other
            // value keeps the current alignment.
            switch (alignment)
            {
                case VerticalAlign.Top:
                    range.CellStyle.VerticalAlignment = ExcelVAlign.VAlignTop;
                    break;
                case VerticalAlign.Middle:
                    range.CellStyle.VerticalAlignment = ExcelVAlign.VAlignCenter;
                    break;
                case VerticalAlign.Bottom:
                    range.CellStyle.VerticalAlignment = ExcelVAlign.VAlignBottom;
                    break;
            }
        }

        /// <summary>
        /// Raises the OnCellFormat event to allow canceling cell formatting.
        /// </summary>
        internal bool IsCellFormattingCancelled(IWorksheet worksheet, string[] cellRanges, string activeCell, string formatType = "CellFormat", bool includeDefaultValues = true, string? eventRange = null)
        {
            // With no handler subscribed nothing can cancel, so the style is not even built.
            if (_spreadsheet.CellFormatting == null)
            {
                return false;
            }

            // The event describes one representative cell: the active cell when there are several
            // ranges, otherwise the first range. For example, ["A1:B2"] uses A1:B2, while
            // ["A1","C3"] uses the active cell. At least one range entry is expected.
            string rearrangedRange = (cellRanges.Length > 1) ? activeCell : cellRanges[0];
            IRange eventCell = worksheet.Range[rearrangedRange];

            // The range text defaults to the entries joined with ", ". The style is built with no
            // hyperlink underline, and the result is the Cancel flag the handler set.
            return _spreadsheet.RaiseOnCellFormat(formatType, eventRange ?? string.Join(", ", cellRanges), BuildStyle(eventCell, false, includeDefaultValues), eventCell.NumberFormat).Cancel;
        }

        /// <summary>
        /// Adds a clipboard command to the history for undo functionality and resets the bad font height flag of the rows.
        /// </summary>
        /// <param name="worksheet">The worksheet containing the cells.</param>
        /// <param name="range">The Excel range to add to history.</param>
        private void AddCellStyleHistoryCommand(IWorksheet worksheet, IRange range)
        {
            // Pushes a ClipboardCommand holding the range's state for undo, then clears
            // IsBadFontHeight on each selected row that was not resized by hand.
            var currentSheet = _spreadsheet.GetActiveSheet();
            int worksheetIndex = worksheet.Index;
            double scrollTop = _spreadsheet.VirtualScrollController.ScrollTop;
            double scrollLeft = _spreadsheet.VirtualScrollController.ScrollLeft;
            string cellRanges = currentSheet.SelectedRange!;
            string activeCell = currentSheet.ActiveCell;
            _spreadsheet.HistoryManagerModule.Push(new ClipboardCommand(_spreadsheet, range, cellRanges, worksheetIndex, activeCell, scrollTop, scrollLeft));

            // Rows come from the current selection, not from the range argument. Row storage is
            // looked up at i - 1, as in FitRowHeight, and rows with no storage are skipped.
            int[] rangeArray = SpreadsheetUtils.GetRangeIndexes(cellRanges);
            for (int i = rangeArray[0]; i <= rangeArray[2]; i++)
            {
                RowStorage? row = WorksheetHelper.GetOrCreateRow(worksheet! as IInternalWorksheet, i - 1, false);
                // The IsBadFontHeight value is being stored in history and causing issues when applying the Undo action.
                // To resolve this, set IsBadFontHeight is false So the RowHeight is fitted based on cell.
                // Since we arrange the rows based on the font height when the row resized, we need to skip highlited rows.
                if (!currentSheet.ManuallyResizedRows.Contains(i) && row != null)
                {
                    row.IsBadFontHeight = false;
                }
            }
        }

        /// <summary>
        /// Creates and returns a history command based on the specified font style action and related parameters.
        /// </summary>
        /// <typeparam name="TValue">The type of history command to create (must derive from HistoryCommandBase).</typeparam>
        /// <param name="styleAction">The font style action (e.g., Bold, Italic, alignment, etc.).</param>
        /// <param name="worksheetIndex">The index of the worksheet where the action occurs.</param>
        /// <param name="activeCell">The currently active cell's reference.</param>
        /// <param name="scrollTop">The top scroll position in the worksheet.</param>
        /// <param name="scrollLeft">The left scroll position in the worksheet.</param>
        /// <param name="cell">The target cell.</param>
        /// <param name="cellRange">The range of cells being modified.</param>
        /// <returns>
        /// A formatted <see cref="HistoryCommandBase"/> object representing the style action, or null if no command applicable.
        /// </returns>
        private TValue? CreateHistoryCommand<TValue>(
    FontStyleAction styleAction,
    int worksheetIndex,
    string activeCell,
    double scrollTop,
    double scrollLeft,
    IRange cell,
    string cellRange) where TValue : HistoryCommandBase
        {
            // Each style action has its own command class, built from the same arguments; any
            // other action yields null. The cast to TValue also yields null when the command is
            // not a TValue, and ApplyFontStyle pushes nothing in either case.
            HistoryCommandBase? command = styleAction switch
            {
                FontStyleAction.Bold =>
                    new HistoryBoldCommand(_spreadsheet, cell, cellRange, cell.AddressLocal, worksheetIndex, activeCell, scrollTop, scrollLeft),
                FontStyleAction.Italic =>
                    new HistoryItalicCommand(_spreadsheet, cell, cellRange, cell.AddressLocal, worksheetIndex, activeCell, scrollTop, scrollLeft),
                FontStyleAction.Underline =>
                    new HistoryUnderlineCommand(_spreadsheet, cell, cellRange, cell.AddressLocal, worksheetIndex, activeCell, scrollTop, scrollLeft),
                FontStyleAction.Strikethrough =>
                    new HistoryStrikethroughCommand(_spreadsheet, cell, cellRange, cell.AddressLocal, worksheetIndex, activeCell, scrollTop, scrollLeft),
                FontStyleAction.WrapText =>
                    new HistoryWrapTextCommand(_spreadsheet, cell, cellRange, cell.AddressLocal, worksheetIndex, activeCell, scrollTop, scrollLeft),
                FontStyleAction.HorizontalAlignment =>
                    new HorizontalAlignmentCommand(_spreadsheet, cell, cellRange, cell.AddressLocal, worksheetIndex, activeCell, scrollTop, scrollLeft),
                FontStyleAction.VerticalAlignment =>
                    new VerticalAlignmentCommand(_spreadsheet, cell, cellRange, cell.AddressLocal, worksheetIndex, activeCell, scrollTop, scrollLeft),
                _ => (HistoryCommandBase?)null
            };
            return command as TValue;
        }


        /// <summary>
        /// Builds style information for a cell including font, formatting, and borders.
        /// </summary>
        /// <param name="cell">The cell to build style for.</param>
        /// <param name="hasHyperlink">Indicates whether the cell holds a hyperlink, which is shown underlined.</param>
        /// <param name="includeDefaultValues">Indicates whether default values are included.</param>
        /// <returns>A CellStyle object containing the cell's formatting information.</returns>
        internal static CellStyle BuildStyle(IRange cell, bool hasHyperlink, bool includeDefaultValues = false)
        {
            // Returns an empty CellStyle when the cell or its style is null. With
            // includeDefaultValues false, only values that differ from a default are filled and
            // the rest stay null; with it true, every property is filled.
            IStyle? cellStyle = cell?.CellStyle;
            if (cellStyle == null)
            {
                return new CellStyle();
            }

            // Calibri and 11 points are the defaults compared against. A 14-point Arial cell gives
            // "Arial" and "14pt", while an 11-point Calibri cell gives null for both unless
            // defaults are requested.
            IFont? font = cellStyle.Font;

            // Only include font-family when user explicitly changed it from default (Calibri).
            string? fontFamily = !includeDefaultValues && (string.IsNullOrWhiteSpace(font?.FontName) || font?.FontName == "Calibri")
? null
: font.FontName;

            // Only include font-size when user explicitly changed it from default (11pt).
            string? fontSize = !includeDefaultValues && (font == null || font.Size <= 0 || font.Size == 11.0)
                ? null
                : $"{font.Size}pt";

            // Only include font-weight when bold.
            string? fontWeight = !includeDefaultValues && (font == null || !font.Bold) ? null : (font != null && font.Bold) ? "bold" : "normal";

            // Only include font-style when italic.
            string? fontStyle = !includeDefaultValues && (font == null || !font.Italic) ? null : (font != null && font.Italic) ? "italic" : "normal";

            // Font colour is formatted as uppercase two-digit hex per channel, e.g. red 255, green
            // 128, blue 0 becomes "#FF8000". The alpha channel is dropped.
            string? textColor = null;
            if (font?.RGBColor is Drawing.Color fontColor)
            {
                textColor = $"#{fontColor.R:X2}{fontColor.G:X2}{fontColor.B:X2}";
            }

            string? bgColor = null;
            Drawing.Color bg = cellStyle.Color;
            // A fill whose red, green and blue are all zero counts as no fill and stays null
            // unless defaults are requested.
            if (bg.R != 0 || bg.G != 0 || bg.B != 0 || includeDefaultValues)
            {
                bgColor = $"#{bg.R:X2}{bg.G:X2}{bg.B:X2}";
            }

            // A hyperlink counts as underline. Both flags together give "line-through underline";
            // with neither, the result is an empty string when defaults are requested and null
            // otherwise.
            bool strikethrough = (font != null ? font.Strikethrough : false);
            bool underline = (font != null && font.Underline != ExcelUnderline.None) || hasHyperlink;
            string? textDecoration = (strikethrough && underline) ? "line-through underline" : strikethrough ? "line-through" : underline ? "underline" : includeDefaultValues ? string.Empty : null;

            // Alignments outside the mapped cases report "general" horizontally and "bottom"
            // vertically when defaults are requested, and null otherwise.
            string? horizontalAlignment = cellStyle.HorizontalAlignment switch
            {
                ExcelHAlign.HAlignCenter => "center",
                ExcelHAlign.HAlignLeft => "left",
                ExcelHAlign.HAlignRight => "right",
                ExcelHAlign.HAlignJustify => "justify",
                _ => includeDefaultValues ? "general" : null,
            };

            string? verticalAlignment = cellStyle.VerticalAlignment switch
            {
                ExcelVAlign.VAlignCenter => "middle",
                ExcelVAlign.VAlignTop => "top",
                ExcelVAlign.VAlignBottom => "bottom",
                _ => includeDefaultValues ? "bottom" : null,
            };

            // A missing edge becomes an empty string when defaults are requested, and null
            // otherwise.
            string? borderTop = BuildBorderStyle(cellStyle.Borders, ExcelBordersIndex.EdgeTop) ?? (includeDefaultValues ? string.Empty : null);
            string? borderBottom = BuildBorderStyle(cellStyle.Borders, ExcelBordersIndex.EdgeBottom) ?? (includeDefaultValues ? string.Empty : null);
            string? borderLeft = BuildBorderStyle(cellStyle.Borders, ExcelBordersIndex.EdgeLeft) ?? (includeDefaultValues ? string.Empty : null);
            string? borderRight = BuildBorderStyle(cellStyle.Borders, ExcelBordersIndex.EdgeRight) ?? (includeDefaultValues ? string.Empty : null);

            return new CellStyle
            {
                FontFamily = fontFamily,
                FontSize = fontSize,
                FontWeight = fontWeight,
                FontStyle = fontStyle,
                Color = textColor,
                BackgroundColor = bgColor,
                TextDecoration = textDecoration,
                TextAlign = horizontalAlignment,
                VerticalAlign = verticalAlignment,
                BorderTop = borderTop,
                BorderBottom = borderBottom,
                BorderLeft = borderLeft,
                BorderRight = borderRight
            };
        }

        /// <summary>
        /// Builds border style string for a specific border position.
        /// </summary>
        /// <param name="borders">The borders collection from the worksheet.</param>
        /// <param name="edge">The specific border edge to build style for.</param>
        /// <returns>Border style string in format "[thickness] [style] [color]" or null if no border defined.</returns>
        private static string? BuildBorderStyle(IBorders borders, ExcelBordersIndex edge)
        {
            // Returns "thickness kind colour", e.g. a medium red edge gives "2px solid #FF0000". A
            // missing border, line style None, or an empty colour gives null.
            IBorder border = borders[edge];
            if (border == null || border.LineStyle == ExcelLineStyle.None)
            {
                return null;
            }

            // Map Excel line style to CSS border style
            (string kind, string thickness) = MapLineStyle(border.LineStyle);

            // Get border color
            Drawing.Color borderColor = border.ColorRGB;
            if (borderColor == Drawing.Color.Empty)
            {
                return null;
            }

            string colorHex = $"#{borderColor.R:X2}{borderColor.G:X2}{borderColor.B:X2}";

            return $"{thickness} {kind} {colorHex}";
        }

        /// <summary>
        /// Maps Excel line style to CSS border style and thickness.
        /// </summary>
        /// <param name="lineStyle">Excel line style enum value.</param>
        /// <returns>Tuple containing border style type and thickness.</returns>
        private static (string kind, string thickness) MapLineStyle(ExcelLineStyle lineStyle)
        {
            // Six line styles are mapped and every other one falls back to a 1px solid line.
            // Double maps to 3px, and Medium and Thick to 2px and 3px solid.
            switch (lineStyle)
            {
                case ExcelLineStyle.Thin:
                    return ("solid", "1px");
                case ExcelLineStyle.Medium:
                    return ("solid", "2px");
                case ExcelLineStyle.Thick:
                    return ("solid", "3px");
                case ExcelLineStyle.Dotted:
                    return ("dotted", "1px");
                case ExcelLineStyle.Dashed:
                    return ("dashed", "1px");
                case ExcelLineStyle.Double:
                    return ("double", "3px");
                default:
                    return ("solid", "1px");
            }
        }

        /// <summary>
        /// Disposes of the FontStyleController and releases resources.
        /// </summary>
        internal void Dispose()
        {
            // Drops the reference to the spreadsheet. Every method dereferences it without a null
            // check, so none may be called after this.
            _spreadsheet = null;
        }
    }
}
