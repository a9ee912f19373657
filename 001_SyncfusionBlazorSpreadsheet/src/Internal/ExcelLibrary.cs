using Microsoft.AspNetCore.Components;
using System;
using Syncfusion.XlsIO;
using System.Net.Http;
using Syncfusion.XlsIO.Implementation;
using Syncfusion.XlsIO.Implementation.Collections;
using System.Linq;
using Syncfusion.XlsIO.Implementation.Interfaces;
using System.Collections.Generic;
using System.Threading.Tasks;
using Syncfusion.Blazor.Calendars;
using Syncfusion.XlsIO.Parser.Biff_Records;
using static Syncfusion.XlsIO.Parser.Biff_Records.CfRuleRecord;
using Syncfusion.XlsIO.Implementation.ConditionalFormattings;
#if NET10_0
using Microsoft.AspNetCore.Components.Web;
#endif
#if IOS || MACCATALYST || ANDROID
using Syncfusion.Licensing;
#endif

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// A utility class that encapsulates Excel functionality using the Syncfusion XlsIO library for the Blazor Spreadsheet component.
    /// </summary>
    /// <remarks>
    /// This class provides a comprehensive set of methods for working with Excel files, including reading data,
    /// modifying cell styles, inserting rows and columns, and managing hyperlinks. It serves as a bridge between 
    /// the presentation layer and Syncfusion's Excel object model.
    /// </remarks>
    internal class ExcelLibrary
    {
        #region Properties
        private SfSpreadsheet _parent { get; set; }
        private ExcelEngine _excelEngine { get; set; }
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ExcelLibrary"/> class with the specified parent component.
        /// </summary>
        /// <param name="parent">The parent <see cref="SfSpreadsheet"/> component that hosts the Excel functionality.</param>
        internal ExcelLibrary(SfSpreadsheet parent)
        {
            _parent = parent;
            _excelEngine = new ExcelEngine();
        }
        #endregion Constructor

        #region  Excel to JSON
        /// <summary>
        /// Computes the value for a cell based on its formula and returns the calculated value.
        /// </summary>
        /// <param name="range">The cell range containing the worksheet.</param>
        /// <param name="rowIndex">The row index of the target cell.</param>
        /// <param name="columnIndex">The column index of the target cell.</param>
        /// <param name="isEdit">If set to <c>true</c>, computes the value for edit mode.</param>
        /// <returns>The calculated value of the cell.</returns>
        internal static object GetCalculatedValueFromWorksheet(IRange range, int rowIndex, int columnIndex, bool isEdit = false)
        {
            return range[rowIndex, columnIndex].DisplayText;
        }
        #endregion Excel to JSON

        #region Worksheet
        /// <summary>
        /// Gets the active worksheet from the current workbook.
        /// </summary>
        /// <returns>The active <see cref="IWorksheet"/> instance.</returns>
        internal IWorksheet GetActiveWorksheet()
        {
            if (_parent == null)
                return null;

            IWorksheets worksheets = _parent.WorkBook.Worksheets;
            int index = _parent.ActiveSheet;

            if (worksheets == null || index < 0 || index >= worksheets.Count)
            {
                IWorksheet fallbackWorksheet = worksheets?.FirstOrDefault();
                if (fallbackWorksheet == null)
                    throw new InvalidOperationException("Workbook has no worksheets.");
                return fallbackWorksheet;
            }

            return worksheets[index];
        }

        /// <summary>
        /// Gets the range of the active worksheet.
        /// </summary>
        /// <returns>The <see cref="IRange"/> of the active worksheet.</returns>
        internal IRange GetRangeOfActiveSheet()
        {
            var activeWorksheet = GetActiveWorksheet();
            return activeWorksheet.Range;
        }
        #endregion Worksheet

        #region Get
        /// <summary>
        /// Sets the cell value at the specified row and column index.
        /// </summary>
        /// <param name="range">The cell range containing the worksheet.</param>
        /// <param name="rowIndex">The row index of the target cell.</param>
        /// <param name="columnIndex">The column index of the target cell.</param>
        /// <param name="value">The value to set in the target cell.</param>
        internal static void SetWorksheetValue(IRange range, int rowIndex, int columnIndex, string value)
        {
            range[rowIndex, columnIndex].Value = value;
        }

        internal string GetCellDisplayText(IRange cell)
        {
            try
            {
                return cell.DisplayText;
            }
            catch (Exception ex) when (ex.Message.Contains("circular reference:", StringComparison.OrdinalIgnoreCase))
            {
                cell.Worksheet.CalcEngine.IterationMaxCount = 10000;
                (_parent as SfSpreadsheet).EventAggregator.Notify("ShowValidationDialog", new Tuple<bool, string, string>(true, "CircularReference", "CircularReference"));
                return cell.DisplayText;
            }
        }
        #endregion Get

        #region Set Worksheet
        /// <summary>
        /// Sets a formula in the specified cell of the worksheet.
        /// </summary>
        /// <param name="range">The cell range containing the worksheet.</param>
        /// <param name="rowIndex">The row index of the target cell.</param>
        /// <param name="columnIndex">The column index of the target cell.</param>
        /// <param name="formula">The formula to be set in the cell.</param>
        internal static void SetWorkSheetFormula(IRange range, int rowIndex, int columnIndex, string formula)
        {
            if (range.Worksheet.CalcEngine != null)
                range.Worksheet.CalcEngine.IterationMaxCount = 0;

            range[rowIndex, columnIndex].Formula = formula;
        }

        /// <summary>
        /// Applies style changes to the specified range based on the selected <see cref="FontStyleAction"/>.
        /// </summary>
        /// <param name="range">The cell range to apply the style changes to.</param>
        /// <param name="activeCell">The address of the active cell determining style toggle.</param>
        /// <param name="style">The type of font style action to apply.</param>
        /// <param name="alignDirection">The alignment direction (used only for alignment actions).</param>
        internal static void ApplyStyleChanges(IRange range, string activeCell, FontStyleAction style, string alignDirection = null)
        {
            switch (style)
            {
                case FontStyleAction.Bold:
                    {
                        var fontActiveStyle = !range[activeCell].CellStyle.Font.Bold;
                        range.CellStyle.Font.Bold = fontActiveStyle;
                        break;
                    }
                case FontStyleAction.Italic:
                    {
                        var fontActiveStyle = !range[activeCell].CellStyle.Font.Italic;
                        range.CellStyle.Font.Italic = fontActiveStyle;
                        break;
                    }
                case FontStyleAction.Underline:
                    {
                        var fontActiveStyle = range[activeCell].CellStyle.Font.Underline == ExcelUnderline.Single
                                              ? ExcelUnderline.None
                                              : ExcelUnderline.Single;
                        range.CellStyle.Font.Underline = fontActiveStyle;
                        break;
                    }
                case FontStyleAction.Strikethrough:
                    {
                        var fontActiveStyle = !range[activeCell].CellStyle.Font.Strikethrough;
                        range.CellStyle.Font.Strikethrough = fontActiveStyle;
                        break;
                    }
                case FontStyleAction.WrapText:
                    {
                        var fontActiveStyle = !range[activeCell].CellStyle.WrapText;
                        range.CellStyle.WrapText = fontActiveStyle;
                        break;
                    }
                case FontStyleAction.HorizontalAlignment:
                    {
                        if (alignDirection == "Align Center")
                            range.HorizontalAlignment = ExcelHAlign.HAlignCenter;
                        else if (alignDirection == "Align Right")
                            range.HorizontalAlignment = ExcelHAlign.HAlignRight;
                        else
                            range.HorizontalAlignment = ExcelHAlign.HAlignLeft;
                        break;
                    }
                case FontStyleAction.VerticalAlignment:
                    {
                        if (alignDirection == "Align Middle")
                            range.CellStyle.VerticalAlignment = ExcelVAlign.VAlignCenter;
                        else if (alignDirection == "Align Top")
                            range.CellStyle.VerticalAlignment = ExcelVAlign.VAlignTop;
                        else
                            range.CellStyle.VerticalAlignment = ExcelVAlign.VAlignBottom;
                        break;
                    }
            }
        }
        #endregion Set Worksheet

        #region Sort
        /// <summary>
        /// Applies the sort operation on the specified range in the workbook and triggers the relevant notification
        /// if sorting occurs on a filtered range.
        /// </summary>
        /// <param name="sortingRange">The address range to be sorted.</param>
        /// <param name="sortingOrder">The order in which to sort the data (e.g., Ascending or Descending).</param>
        /// <param name="activeSheet">The currently active sheet in the Spreadsheet component.</param>
        /// <param name="activeWorksheet">The currently active worksheet from the workbook.</param>
        /// <param name="sortColumnIndex">The column index to be sorted.</param>
        internal void ApplySortOperation(string sortingRange, OrderBy sortingOrder, Sheet activeSheet, IWorksheet activeWorksheet, int sortColumnIndex)
        {
            if (activeSheet.ShowSortIcon)
            {
                var workbookAutoFilter = activeWorksheet.AutoFilters.DataSorter;
                workbookAutoFilter.SortFields.Add(sortColumnIndex, SortOn.Values, sortingOrder).SetPriority(0);
                workbookAutoFilter.Sort();
            }
            else
            {
                IDataSort sorter = _parent.WorkBook.CreateDataSorter();
                sorter.SortRange = activeWorksheet.Range[sortingRange];

                if (activeSheet.SelectedRange.Split(":")[0] != activeSheet.SelectedRange.Split(":")[1])
                {
                    var first = activeWorksheet.UsedRange.Row;
                    var active = SpreadsheetUtils.GetIndexesByCellAddress(activeSheet.ActiveCell).Item1;
                    bool isFirstRowHeader = SpreadsheetUtils.IsFirstRowHeader(sorter.SortRange.AddressLocal, activeWorksheet);
                    sorter.HasHeader = isFirstRowHeader;
                }
                sorter.SortFields.Add(sortColumnIndex, SortOn.Values, sortingOrder);
                sorter.Sort();
            }
        }
        #endregion Sort

        #region Clear
        /// <summary>
        /// Clears the content of the specified cell range asynchronously, and updates the auto filter range if applicable.
        /// </summary>
        /// <param name="cellRange">The range of cells to clear.</param>
        /// <param name="filterRange">The range that defines the current auto filter, if any.</param>
        /// <param name="rangeIndexes">An array containing the row and column indexes of the range to be cleared, from the first to the last cell.</param>
        /// <param name="activeSheet">The worksheet that is currently active in the spreadsheet view.</param>
        internal static async Task HandleClearContents(IRange cellRange, IRange filterRange, int[] rangeIndexes, IWorksheet activeSheet)
        {
            cellRange.Clear(ExcelClearOptions.ClearContent);

            // Refresh calculations if engine is present
            activeSheet.CalcEngine?.RefreshRange(new Syncfusion.XlsIO.Calculate.RangeInfo(
                rangeIndexes[0], rangeIndexes[1], rangeIndexes[2], rangeIndexes[3]));

            // Reset filter range if needed
            if (ClearController.ShouldRemoveAutoFilter(filterRange, rangeIndexes))
            {
                cellRange.Worksheet.AutoFilters.FilterRange = null;
            }
            return;
        }

        /// <summary>
        /// Clears the content, formatting, and hyperlinks from the specified cell range asynchronously in an Excel worksheet.
        /// </summary>
        /// <param name="cellRange">The range of cells to clear.</param>
        /// <param name="filterRange">The range that defines the current auto filter, if any.</param>
        /// <param name="rangeIndexes">An array containing the row and column indexes of the range to be cleared, from the first to the last cell.</param>
        /// <param name="activeSheet">The worksheet that is currently active in the spreadsheet view.</param>
        internal async Task HandleClearAll(IRange cellRange, IRange filterRange, int[] rangeIndexes, IWorksheet activeSheet)
        {
            // Clear content
            cellRange.Clear(ExcelClearOptions.ClearContent);
            // Clear format
            cellRange.Clear(ExcelClearOptions.ClearFormat);

            // Reset protection if applicable
            if (activeSheet.IsPasswordProtected &&
                _parent.ProtectionController.IsOperationAllowedOnProtectedsheet(SpreadsheetUtils.getRangeAddress(rangeIndexes), false, null))
            {
                cellRange.CellStyle.Locked = false;
            }

            // Reset font
            cellRange.CellStyle.Font.FontName = "Calibri";

            // Refresh calculations if engine is present
            activeSheet.CalcEngine?.RefreshRange(new Syncfusion.XlsIO.Calculate.RangeInfo(
                rangeIndexes[0], rangeIndexes[1], rangeIndexes[2], rangeIndexes[3]));

            // Reset filter range if needed
            if (ClearController.ShouldRemoveAutoFilter(filterRange, rangeIndexes))
            {
                cellRange.Worksheet.AutoFilters.FilterRange = null;
            }
            return;
        }

        /// <summary>
        /// Clears the cell formatting in the specified range of an Excel worksheet.
        /// </summary>
        /// <param name="cellRange">The range of cells to clear formatting from.</param>
        /// <param name="rangeIndexes">An array containing the row and column indexes of the range to be cleared, from the first to the last cell.</param>
        /// <param name="activeSheet">The worksheet that is currently active in the spreadsheet view.</param>
        internal void HandleClearFormats(IRange cellRange, int[] rangeIndexes, IWorksheet activeSheet)
        {
            // Clear format
            cellRange.Clear(ExcelClearOptions.ClearFormat);

            // Reset protection if applicable
            if (activeSheet.IsPasswordProtected &&
                _parent.ProtectionController.IsOperationAllowedOnProtectedsheet(SpreadsheetUtils.getRangeAddress(rangeIndexes), false, null))
            {
                cellRange.CellStyle.Locked = false;
            }

            // Reset font
            cellRange.CellStyle.Font.FontName = "Calibri";
        }

        /// <summary>
        /// Clears all hyperlinks within a specified range of cells in an Excel worksheet.
        /// </summary>
        /// <param name="activeSheet">The worksheet that is currently active in the spreadsheet view.</param>
        /// <param name="rangeIndexes">An array containing the row and column indexes of the range to be cleared, from the first to the last cell.</param>
        internal static void HandleClearHyperlinks(IWorksheet activeSheet, int[] rangeIndexes)
        {
            // Attempt to cast the hyperlinks collection
            if (!(activeSheet.Range[rangeIndexes[0], rangeIndexes[1], rangeIndexes[2], rangeIndexes[3]].Hyperlinks is HyperLinksCollection hyperlinksCollection))
                return;

            foreach (HyperLinkImpl hyperlink in hyperlinksCollection)
            {
                if (hyperlink != null)
                {
                    (activeSheet.HyperLinks as HyperLinksCollection).Remove(hyperlink);
                }
            }
        }

        #endregion Clear

        #region Row and column
        /// <summary>
        /// Inserts one or more columns at the specified location within the given worksheet using the Excel library.
        /// </summary>
        /// <param name="sheetIndex">The index of the worksheet where the columns will be inserted.</param>
        /// <param name="columnIndex">The index of the column after which the new column(s) will be inserted.</param>
        /// <param name="count">The number of columns to insert.</param>
        /// <param name="position">
        /// Specifies whether the new columns are inserted at the left or right of the selected column.
        /// Use <see cref="ColumnPosition.Left"/> to insert columns to the left, or <see cref="ColumnPosition.Right"/> to insert them to the right.
        /// </param>
        internal void InsertColumns(int sheetIndex, int columnIndex, int count, ColumnPosition position)
        {
            ExcelInsertOptions insertOption = position == ColumnPosition.Left ? ExcelInsertOptions.FormatAsBefore : ExcelInsertOptions.FormatAsAfter;
            _parent.WorkBook.Worksheets[sheetIndex].InsertColumn(columnIndex + 1, count, insertOption);
        }

        /// <summary>
        /// Inserts one or more rows at the specified position within the given worksheet.
        /// </summary>
        /// <param name="sheetIndex">The index of the worksheet where the rows will be inserted.</param>
        /// <param name="rowIndex">The index of the row after which the new row(s) will be inserted.</param>
        /// <param name="count">The number of rows to insert.</param>
        /// <param name="position">
        /// Specifies whether to insert the rows before or after the selected row. 
        /// Use <see cref="RowPosition.Top"/> to insert above, or <see cref="RowPosition.Bottom"/> to insert below.
        /// </param>
        internal void InsertRows(int sheetIndex, int rowIndex, int count, RowPosition position)
        {
            ExcelInsertOptions insertOption = position == RowPosition.Top ? ExcelInsertOptions.FormatAsBefore : ExcelInsertOptions.FormatAsAfter;
            _parent.WorkBook.Worksheets[sheetIndex].InsertRow(rowIndex + 1, count, insertOption);
        }

        #endregion Row and column
        

        /// <summary>
        /// Adds a named range to the workbook or a specific worksheet.
        /// </summary>
        internal bool AddNamedRange(string name, string range, string scope)
        {
            try
            {
                IWorksheet activeWorksheet = GetActiveWorksheet();

                List<string> rangeArray = range.Split(',').Select(r => r.Trim()).ToList();

                if (scope == "Workbook")
                {
                    if (rangeArray.Count == 1)
                    {
                        // Single range case: Create named range with workbook scope
                        IRange namedRange = activeWorksheet.Range[rangeArray[0]];
                        _parent.WorkBook.Names.Add(name, namedRange);
                    }
                    else
                    {
                        // Multiple ranges case: Create a non-contiguos collection of ranges
                        IRanges rangesCollection = activeWorksheet.CreateRangesCollection();
                        foreach (var r in rangeArray)
                        {
                            rangesCollection.Add(activeWorksheet.Range[r]);
                        }
                        // Add named range at workbook scope
                        _parent.WorkBook.Names.Add(name, rangesCollection);
                    }
                }
                else
                {
                    // Worksheet-scoped named range
                    IWorksheet workBook = _parent.WorkBook.Worksheets[scope];

                    if (rangeArray.Count == 1)
                    {
                        // Single range: Create and assign the named range to the worksheet
                        workBook.Names.Add(name).RefersToRange = workBook.Range[rangeArray[0]];
                    }
                    else
                    {
                        // Multiple ranges: Create and assign non-contiguous ranges to the worksheet
                        IRanges rangesCollection = workBook.CreateRangesCollection();
                        foreach (var r in rangeArray)
                        {
                            rangesCollection.Add(workBook.Range[r]);
                        }
                        workBook.Names.Add(name).RefersToRange = rangesCollection;
                    }
                }
                return true;
            }
            catch (ArgumentException ex)
            {
                // Handle invalid argument (e.g., invalid range format or scope)
                _parent.TriggerActionFailure(ex, "AddNamedRange");
                return false;
            }
            catch (InvalidOperationException ex)
            {
                // Handle any operations that cannot be performed in the current state
                _parent.TriggerActionFailure(ex, "AddNamedRange");
                return false;
            }
        }

        /// <summary>
        /// Removes a named range from Excel based on its name and scope.
        /// </summary>
        internal bool RemoveNamedRangeFromExcel(string name, string scope)
        {
            try
            {
                if (scope == "Workbook")
                {
                    // Remove the named range from the workbook-level names collection
                    _parent.WorkBook.Names.Remove(name);
                }
                else
                {
                    IWorksheet worksheet = _parent.WorkBook.Worksheets.FirstOrDefault(ws => ws.Name == scope);
                    if (worksheet != null)
                    {
                        worksheet.Names.Remove(name);
                    }
                }
                return true;
            }
            catch (KeyNotFoundException ex)
            {
                // Handle the case where the key is not found in the collection
                _parent.TriggerActionFailure(ex, "RemoveNamedRange");
                return false;
            }
            catch (InvalidOperationException ex)
            {
                // Handle any operations that cannot be performed in the current state
                _parent.TriggerActionFailure(ex, "RemoveNamedRange");
                return false;
            }
        }

        /// <summary>
        /// Disposes the object.
        /// </summary>
        internal void Dispose()
        {
            _excelEngine?.Dispose();
            _excelEngine = null;
            _parent = null;
        }
    }
}
