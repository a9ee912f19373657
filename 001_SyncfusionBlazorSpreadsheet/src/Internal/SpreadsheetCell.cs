/*
 * Renders one spreadsheet cell as a Blazor td element, rebuilding its class, attributes and
 * content from the XlsIO range passed in CellParameters. OnParametersSetAsync computes the shared
 * state: _className, _ariaLabel, the _attributes dictionary and the list-validation fields.
 * BuildRenderTree reads that state and adds merge spans, a filter button, an icon-set marker, a
 * validation dropdown for the active cell, and the value or hyperlink. When the parent flags a new
 * workbook, both phases take a short path that skips styling and optional parts and renders empty
 * content. OnInitialized subscribes to two EventAggregator messages, a matching cell change
 * re-runs parameter setup, and Dispose removes the subscriptions.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.XlsIO;
using Syncfusion.XlsIO.Implementation;
using Syncfusion.XlsIO.Implementation.CellStyle;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

using static Syncfusion.Blazor.Spreadsheet.Internal.ConditionalFormattingEvaluator;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// Keeps per-render state in private fields, so BuildRenderTree only reads what
    /// OnParametersSetAsync or an event handler prepared. It implements IDisposable to drop its
    /// event subscriptions and helper objects.
    /// </summary>
    public class SpreadsheetCell : ComponentBase, IDisposable
    {
        #region Internal Parameters

        /// <summary>
        /// Supplied by the enclosing spreadsheet. Dispose sets it to null, so the message handlers
        /// check for null before using it.
        /// </summary>
        [CascadingParameter]
        public SfSpreadsheet Parent { get; set; } = null!;

        /// <summary>
        /// Carries the cell range, the row range and, when the caller supplies them, the sheet
        /// model and worksheet. When ActiveSheet or Worksheet is null, the code falls back to the
        /// parent's active sheet and worksheet.
        /// </summary>
        [Parameter]
        public SpreadsheetCellParameters CellParameters { get; set; } = null!;

        /// <summary>
        /// Starts as the plain cell class. OnParametersSetAsync replaces it on every run, and
        /// BuildRenderTree may append merge-fragment text to it.
        /// </summary>
        private string _className = "e-cell";
        private string _ariaLabel = string.Empty;
        /// <summary>
        /// Attributes splatted onto the td. Entries persist between parameter runs, so each writer
        /// updates or removes its own keys (style, data-editable) instead of rebuilding the
        /// dictionary.
        /// </summary>
        private Dictionary<string, object?>? _attributes = [];
        /// <summary>
        /// Distinct list values shown in the dropdown. It is filled only when this cell is the
        /// active cell and has list validation.
        /// </summary>
        private List<string> _validationList = [];
        /// <summary>
        /// Value bound to the dropdown. It is set from the cell's display text and updated by the
        /// dropdown's ValueChanged and ValueChange callbacks.
        /// </summary>
        private string _selectedValue { get; set; } = string.Empty;
        /// <summary>
        /// True when data validation is enabled, the cell's validation type is User and its
        /// dropdown arrow is not suppressed.
        /// </summary>
        private bool _isDataValidationListType { get; set; }

        /// <summary>
        /// True for a workbook the parent flags as new. Parameter setup and rendering then take a
        /// short path with no styles, merges, filter button, icon sets or dropdown.
        /// </summary>
        private bool _isOptimizedRendering => Parent != null && Parent.IsNewWorkbook;

        /// <summary>
        /// Captured from the td and passed to the double-click handler.
        /// </summary>
        private ElementReference _editableCellReference;
        private CellFormatting? _formatting;
        private CellEventHandlers? _eventHandlers;
        /// <summary>
        /// Captured only while the dropdown is rendered for the active cell.
        /// OnShowDataValidationDropdown needs it to open the popup.
        /// </summary>
        private SfDropDownList<string, string>? _validationDropDownList;

        #endregion

        #region Lifecycle Methods

        /// <inheritdoc/>
        protected override void OnInitialized()
        {
            // Dispose removes both subscriptions using the same handler delegates. The formatting
            // and event helpers are created once per component and disposed with it.
            Parent!.EventAggregator.Add("CellStateChanged", InvokeStateChange);
            Parent!.EventAggregator.Add("ShowDataValidationDropdown", OnShowDataValidationDropdown);
            _formatting = new CellFormatting(Parent!);
            _eventHandlers = new CellEventHandlers(Parent!);
        }

        /// <inheritdoc/>
        protected override async Task OnParametersSetAsync()
        {
            // Returns early, keeping the previous state, when the cell, row or parent is not
            // available yet.
            if (CellParameters?.Cell == null || CellParameters?.Row == null || Parent == null)
            {
                return;
            }

            IRange cell = CellParameters.Cell;
            // The sheet model and worksheet come from the parameters when given, otherwise from
            // the parent's current active sheet and worksheet.
            Sheet activeSheet = CellParameters.ActiveSheet ?? Parent.GetActiveSheet();
            IWorksheet worksheet = CellParameters.Worksheet ?? Parent.ExcelLibrary.GetActiveWorksheet();

            // Priority 1: Cache Sheet.ActiveCell comparison to avoid repeated calls to workbook.ActiveSheet.ActiveCell
            bool isActiveCell = cell.AddressLocal == activeSheet?.ActiveCell;

            // Priority 1: Batch all cell attribute assignments together (eliminate multiple _attributes[key] = value operations)
            SetCellAttributes();

            // Priority 2: Fast path for optimized rendering (new workbooks)
            if (_isOptimizedRendering)
            {
                // On the short path the class only marks the active cell. The label is the raw
                // value plus the address, so 42 in A1 gives "42 A1". Any style kept from an
                // earlier full run is removed.
                _className = isActiveCell ? "e-cell e-active" : "e-cell";
                object? cellValue = cell.Value2;
                _ariaLabel = cellValue != null ? cellValue + " " + cell.AddressLocal : cell.AddressLocal;
                _attributes!.Remove("style");
                // Cleared so BuildRenderTree never shows a dropdown on this path.
                _isDataValidationListType = false;
                return;
            }

            // Priority 2 & 3: Handle protection states and cell class updates based on worksheet properties
            HandleProtectionState(worksheet);
            // Set before UpdateCellClass, which then assigns its own computed class string to
            // _className.
            _className = isActiveCell ? "e-cell e-active" : "e-cell";
            UpdateCellClass(worksheet);
            SetAriaLabel();

            // Priority 2: Call ApplyCellStyles once per parameters set instead of multiple rendering calls
            ApplyCellStyles(worksheet);

            // Capture data/list row nuances
            _isDataValidationListType = HasDataValidationListType(cell);
            // The list and selected value are loaded only for the active cell, because
            // BuildRenderTree renders the dropdown only there. Other list cells keep whatever list
            // they held before.
            if (isActiveCell && _isDataValidationListType)
            {
                // Copies into a new list, so the dropdown's DataSource receives a fresh instance
                // on each run.
                _validationList = new List<string>(GetDataValidationList());
                _selectedValue = cell.DisplayText ?? string.Empty;
            }
        }

        #endregion

        #region Optimized Parameter Setup Methods

        /// <summary>
        /// Priority 1: Batch cell attribute assignments to reduce dictionary access operations
        /// </summary>
        private void SetCellAttributes()
        {
            // Writes the column number to data-uid, aria-colindex and data-colindex.
            // BuildRenderTree later adds an explicit data-uid after splatting these attributes,
            // and Blazor keeps the later value for a repeated name, so data-uid ends up as the
            // cell address.
            int columnIndex = CellParameters.Cell.Column;
            SpreadsheetUtils.AddOrUpdateItem(_attributes!, "data-uid", columnIndex);
            SpreadsheetUtils.AddOrUpdateItem(_attributes!, "aria-colindex", columnIndex);
            SpreadsheetUtils.AddOrUpdateItem(_attributes!, "data-colindex", columnIndex);
        }

        /// <summary>
        /// Updates the editable attribute from the sheet's protection state and the cell's lock setting.
        /// </summary>
        private void HandleProtectionState(IWorksheet worksheet)
        {
            // Only a password-protected sheet gets data-editable. On other sheets, any value from
            // an earlier run is removed so it cannot linger on the td.
            if (worksheet.IsPasswordProtected)
            {
                // The value is the negation of the style's Locked flag. data-editable is therefore
                // "true" for unlocked cells and "false" for locked ones.
                bool locked = !worksheet.Range[CellParameters.Row.Row, CellParameters.Cell.Column].CellStyle.Locked;
                // bool.ToString gives True or False, which is lowered here to true or false.
                SpreadsheetUtils.AddOrUpdateItem(_attributes!, "data-editable", locked.ToString().ToLower(CultureInfo.CurrentCulture));
            }
            else if (_attributes!.ContainsKey("data-editable"))
            {
                _attributes!.Remove("data-editable");
            }
        }

        /// <summary>
        /// Priority 2: Apply CSS classes in a single pass from the worksheet to cells
        /// </summary>
        private void UpdateCellClass(IWorksheet worksheet)
        {
            int rowIndex = CellParameters.Row.Row;
            int colIndex = CellParameters.Cell.Column;
            IRange cell = CellParameters.Cell;

            // Any non-null Formula counts as a formula when the class is chosen.
            bool isFormula = cell.Formula != null;

            // Get alignment information
            ExcelHAlign alignment = worksheet.Range[rowIndex, colIndex].CellStyle.HorizontalAlignment;

            // Get cell type for class generation
            WorksheetImpl.TRangeValueType cellType = worksheet is WorksheetImpl impl ? impl.GetCellType(rowIndex, colIndex, false) : 0;
            // When the worksheet is not a WorksheetImpl, the cell type above falls back to 0.
            // CellFormatting then picks the class from the type, alignment, number format and the
            // formula result flags.
            string numberFormat = cell.CellStyle.NumberFormat;
            string cellClassName = CellFormatting.GetCellClassName(cellType, alignment, numberFormat, isFormula, cell.HasFormulaNumberValue, cell.HasFormulaBoolValue);

            // Apply wrap text classes
            string displayText = Parent!.ExcelLibrary.GetCellDisplayText(cell);
            // Wrap classes depend on the style, the row and the text that will show, so the
            // display text is fetched first. With no formatting helper, no wrap class is added.
            string wrapTextClasses = _formatting != null ?
                _formatting.GetWrapTextClasses(worksheet.Range[rowIndex, colIndex].CellStyle, rowIndex, displayText) : string.Empty;
            if (!string.IsNullOrEmpty(wrapTextClasses))
            {
                cellClassName += " " + wrapTextClasses;
            }

            // Replaces the whole class string, including the active-cell class assigned before
            // this call.
            _className = cellClassName;
        }

        /// <summary>
        /// Priority 3: Cache ARIA label calculation with local variables
        /// </summary>
        private void SetAriaLabel()
        {
            IRange cell = CellParameters.Cell;
            object? cellValue = cell.Value2;
            // A formula cell is labelled by its display text, its address and the words Contains
            // formula, so a formula showing 10 in B3 gives "10 B3 Contains formula". Other cells
            // use the raw value and address, or just the address when the value is null.
            _ariaLabel = cell.HasFormula ?
                cell.DisplayText + " " + cell.AddressLocal + " Contains formula" :
                cellValue != null ? $"{cellValue} {cell.AddressLocal}" : cell.AddressLocal;
        }

        /// <summary>
        /// Priority 2: Apply all style decorations in a single pass instead of multiple separate rendering calls
        /// </summary>
        private void ApplyCellStyles(IWorksheet worksheet)
        {
            // Each helper appends CSS declarations to one builder in a fixed order, and the result
            // becomes the td style attribute.
            StringBuilder stylesBuilder = new StringBuilder();
            int cellRowIndex = CellParameters.Row.Row;
            int cellColIndex = CellParameters.Cell.Column;
            IStyle cellStyle = worksheet.Range[cellRowIndex, cellColIndex].CellStyle;

            // With no formatting helper, which happens only after disposal, the style attribute is
            // left as it was.
            if (_formatting != null)
            {
                // Apply font styles first (largest impact)
                _formatting.ApplyFontStyles(stylesBuilder, cellStyle);
                _formatting.ApplyAlignmentStyles(stylesBuilder, cellStyle);
                _formatting.ApplyLineHeightStyles(stylesBuilder, cellRowIndex, cellStyle);

                // Apply text decorations
                _formatting.ApplyTextDecorationStyles(stylesBuilder, cellStyle);

                // Apply borders
                _formatting.ApplyBorderStyles(stylesBuilder, cellStyle, cellRowIndex, cellColIndex);

                // Apply number formatting
                _formatting.ApplyNumberFormatColor(stylesBuilder, worksheet, cellRowIndex, cellColIndex);

                // Apply conditional formatting and data validation
                _formatting.ApplyConditionalFormattingStyles(stylesBuilder, CellParameters.Cell);
                _formatting.ApplyDataValidationHighlightStyles(stylesBuilder, worksheet.Range[cellRowIndex, cellColIndex]);

                // Set the final style attribute once
                string styleString = stylesBuilder.ToString();
                // An empty result removes the key, so a style from an earlier run does not stay on
                // the td.
                if (string.IsNullOrEmpty(styleString))
                {
                    _attributes!.Remove("style");
                }
                else
                {
                    _attributes!["style"] = styleString;
                }
            }
        }

        /// <summary>
        /// Gets the distinct values of the cell's data validation list, in their original order.
        /// </summary>
        /// <returns>List of distinct source values.</returns>
        internal string[] GetDataValidationList()
        {
            // A null list is treated as empty.
            var values = CellParameters.Cell.DataValidation.ListOfValues ?? Array.Empty<string>();

            // Zero or one value cannot contain duplicates, so the list is returned as is.
            if (values.Length < 2)
            {
                return values;
            }

            // Uses ordinal comparison, so values differing only in case are both kept. The set
            // filters out repeats while the buffer keeps first occurrences in order. For A, B, A,
            // C the buffer ends as A, B, C with count 3.
            var set = new HashSet<string>(values.Length, StringComparer.Ordinal);
            var buffer = new string[values.Length];
            int count = 0;

            foreach (var value in values)
            {
                if (set.Add(value))
                {
                    buffer[count++] = value;
                }
            }

            // When nothing was removed, the full buffer is returned without copying. Otherwise
            // only the filled prefix is copied: 3 of the 4 slots in the example.
            return count == values.Length ? buffer : buffer.AsSpan(0, count).ToArray();
        }

        private bool HasDataValidationListType(IRange cell)
        {
            // With validation disabled on the parent, no cell shows a dropdown.
            if (!Parent!.AllowDataValidation)
            {
                return false;
            }

            IDataValidation dataValidation = cell.DataValidation;
            // Only the User validation type gets a dropdown; every other type returns false.
            if (dataValidation == null || dataValidation.AllowType != ExcelDataType.User)
            {
                return false;
            }

            // A list whose arrow is suppressed is treated as having no dropdown.
            return !dataValidation.IsSuppressDropDownArrow;
        }

        private static string GetValidationListTopStyle(IRange cell)
        {
            // Offsets the dropdown container by the font's pixel height minus 14. A font of 20 px
            // yields top: 6px, and a font of 14 px or less yields no style at all.
            double top = SpreadsheetUtils.PointsToPixels(cell.CellStyle.Font.Size, 96D) - 14D;
            if (top <= 0D)
            {
                return string.Empty;
            }

            // Invariant culture with up to three decimals keeps a dot as the decimal separator in
            // the CSS, whatever the current culture.
            return "top: " + top.ToString("0.###", CultureInfo.InvariantCulture) + "px;";
        }

        private async Task UpdateValidationValueAsync(string value)
        {
            // Picking the value already shown does nothing, so no edit is recorded.
            if (value == CellParameters.Cell.DisplayText)
            {
                return;
            }

            IWorksheet worksheet = CellParameters.Worksheet ?? Parent!.ExcelLibrary.GetActiveWorksheet();
            string cellAddress = CellParameters.Cell.AddressLocal;

            // Writes the new value through the parent's edit controller, by cell address, on the
            // worksheet in use.
            await Parent!.EditController.UpdateCellValueAsync(worksheet, cellAddress, value).ConfigureAwait(false);

            // While an editor is open, it is refreshed so it shows the new value.
            if (Parent!.EditController.IsEdit)
            {
                await Parent!.EditController.RefreshEditorAsync().ConfigureAwait(false);
            }

            // Styles are rebuilt because some depend on the value, such as conditional formatting
            // and validation highlights.
            ApplyCellStyles(worksheet);
        }

        private string CalculatedPopupWidth()
        {
            IRange cell = CellParameters?.Cell;
            IWorksheet worksheet = CellParameters.Worksheet ?? Parent.ExcelLibrary.GetActiveWorksheet();
            int currentColumnIndex = cell.Column;

            // An unmerged cell's popup is as wide as its own column.
            if (!cell.IsMerged)
            {
                return $"{worksheet.GetColumnWidthInPixels(currentColumnIndex)}px";
            }

            // For a merged cell, the widths from this column to the merge's last column are
            // summed. If this is C2 in C2:E2, with widths of 64, 80 and 100 px, the popup is
            // 244px.
            int lastCol = cell.MergeArea?.LastColumn ?? currentColumnIndex;
            int totalColWidth = 0;
            for (int colIndex = currentColumnIndex; colIndex <= lastCol; colIndex++)
            {
                totalColWidth += worksheet.GetColumnWidthInPixels(colIndex);
            }

            return $"{totalColWidth}px";
        }

        private async Task OnValidationListChange(ChangeEventArgs<string, string> args)
        {
            // A cleared selection is ignored.
            if (args?.Value == null)
            {
                return;
            }

            // Stored before the write, so the bound value matches the selection.
            _selectedValue = args.Value;
            await UpdateValidationValueAsync(args.Value).ConfigureAwait(false);
        }

        private async Task OnValidationDropdownOpened(PopupEventArgs args)
        {
            // Asks the browser script for the active cell's position, passing the spreadsheet's
            // DataId and the cell address.
            object[]? cellPosition = await Parent!.InvokeMethod<object[]>("sfBlazor.Spreadsheet.getActiveCellPosition", false, new object[] { Parent.DataId, CellParameters.Cell.AddressLocal }).ConfigureAwait(false);

            if (cellPosition != null)
            {
                // Both entries are parsed with the invariant culture and rounded, so 120.6 becomes
                // an offset of 121. When the script returns null, the popup keeps its default
                // position.
                args.Popup.OffsetX = (int)Math.Round(double.Parse(cellPosition[0].ToString(), CultureInfo.InvariantCulture));
                args.Popup.OffsetY = (int)Math.Round(double.Parse(cellPosition[1].ToString(), CultureInfo.InvariantCulture));
            }
        }

        private void OnShowDataValidationDropdown(object? args)
        {
            // Ignored when no dropdown instance has been captured, which is the case for every
            // cell except the active list cell.
            if (args == null || CellParameters?.Cell == null || _validationDropDownList == null)
            {
                return;
            }

            // The payload is the address of the cell whose dropdown should open. Every cell
            // receives the message and only the matching one acts on it.
            var cellAddress = args.ToString()!;

            if (CellParameters.Cell.AddressLocal == cellAddress && _isDataValidationListType)
            {
                // The popup call is not awaited, so the handler returns at once.
                _ = _validationDropDownList.ShowPopupAsync().ConfigureAwait(false);
            }
        }

        internal string GetIconSetHtml()
        {
            if (CellParameters?.Cell == null || Parent == null)
            {
                return string.Empty;
            }

            // Formula cells use the calculated result when there is one.
            object cellValue = CellParameters.Cell.Value2;
            if (CellParameters.Cell.HasFormula && CellParameters.Cell.CalculatedValue != null)
            {
                cellValue = CellParameters.Cell.CalculatedValue;
            }

            // Empty, whitespace or non-numeric values get no icon.
            if (cellValue == null || string.IsNullOrWhiteSpace(cellValue.ToString()))
            {
                return string.Empty;
            }

            if (!SpreadsheetUtils.TryParseDouble(cellValue, out _))
            {
                return string.Empty;
            }

            IConditionalFormat? iconSetFormat = null;
            var cd = CellParameters.Cell.ConditionalFormats;
            int cdCount = cd.Count;
            // All formats are scanned, and the last icon-set format wins.
            for (int i = 0; i < cdCount; i++)
            {
                var format = cd[i];
                if (format != null && format.FormatType == ExcelCFType.IconSet)
                {
                    iconSetFormat = format;
                }
            }

            if (iconSetFormat != null)
            {
                return GetIconClassFromFormat(iconSetFormat, cellValue);
            }

            return string.Empty;
        }

        /// <summary>
        /// Applies the same value checks as GetIconSetHtml, so BuildRenderTree adds the e-iconset
        /// class only when GetIconSetHtml will go on to look up an icon.
        /// </summary>
        private bool HasIconSetRule(IConditionalFormats conditionalFormats)
        {
            int count = conditionalFormats.Count;
            object cellValue = CellParameters.Cell.Value2;
            if (CellParameters.Cell.HasFormula && CellParameters.Cell.CalculatedValue != null)
            {
                cellValue = CellParameters.Cell.CalculatedValue;
            }

            if (cellValue == null || string.IsNullOrWhiteSpace(cellValue.ToString()))
            {
                return false;
            }

            if (!SpreadsheetUtils.TryParseDouble(cellValue, out _))
            {
                return false;
            }

            // Returns on the first icon-set format found.
            for (int i = 0; i < count; i++)
            {
                IConditionalFormat conditionalFormat = conditionalFormats[i];
                if (conditionalFormat != null && conditionalFormat.FormatType == ExcelCFType.IconSet)
                {
                    return true;
                }
            }

            return false;
        }

        private string GetIconClassFromFormat(IConditionalFormat format, object cellValue)
        {
            IIconSet iconSet = format.IconSet;
            IWorksheet worksheet = CellParameters.Worksheet ?? Parent.ExcelLibrary.GetActiveWorksheet();

            // Takes the last icon-set rule the evaluator reports for this row and column. The
            // tuple's first item is the address range the rule covers.
            var activeRule = ConditionalFormattingEvaluator.GetApplicableCFRules(worksheet, CellParameters.Cell.Row, CellParameters.Cell.Column, true)
                .LastOrDefault(range => range.Item2?.FormatType == ExcelCFType.IconSet);

            string appliedAddress = activeRule.Item1;

            // When no rule matches, LastOrDefault yields a default tuple whose address is null,
            // and no icon is shown.
            if (string.IsNullOrEmpty(appliedAddress))
            {
                return string.Empty;
            }

            // Min and max are computed over the whole covered range, so a cell's icon depends on
            // its neighbours. An empty range gives no icon.
            RangeStatistics stats = ConditionalFormattingEvaluator.ComputeRangeStatisticsForAddress(worksheet, appliedAddress);
            if (stats == null || stats.SortedValues.Count == 0)
            {
                return string.Empty;
            }

            // The index comes from where the value falls between min and max for the given icon
            // set type. It is then mapped to a CSS class.
            int iconIndex = ConditionalFormattingEvaluator.GetIconIndex(cellValue, stats.Min, stats.Max, iconSet.IconSet);
            return ConditionalFormattingEvaluator.GetIconClass(iconSet.IconSet, iconIndex);
        }

        private bool ShouldWrapContent(int rowIndex, int columnIndex, Sheet activeSheet)
        {
            // When the sheet has no manually resized rows, resized row heights or resized column
            // widths, content is never wrapped in a span.
            if ((activeSheet.ManuallyResizedRows == null || activeSheet.ManuallyResizedRows.Count == 0) &&
                (activeSheet.ResizedRowHeights == null || activeSheet.ResizedRowHeights.Count == 0) &&
                (activeSheet.ResizedColumnWidths == null || activeSheet.ResizedColumnWidths.Count == 0))
            {
                return false;
            }

            // Otherwise wrapping applies only when this row or column was resized and the cell
            // style has WrapText set.
            return (activeSheet.ManuallyResizedRows.Contains(rowIndex) ||
                    activeSheet.ResizedRowHeights.ContainsKey(rowIndex) ||
                    activeSheet.ResizedColumnWidths.ContainsKey(columnIndex)) &&
                   CellParameters.Cell.CellStyle.WrapText;
        }

        private void UpdateCellValue()
        {
            // Writes an empty string into the active sheet's cell at this cell's row and column.
            Parent!.ExcelLibrary.GetRangeOfActiveSheet()[CellParameters.Cell.Row, CellParameters.Cell.Column].Value2 = string.Empty;
        }

        private static int FindFirstVisibleRow(int startRow, int endRow, List<bool> hiddenRows)
        {
            // Returns endRow + 1 when every row in the range is hidden. The caller treats that as
            // having no visible row.
            for (int row = startRow; row <= endRow; row++)
            {
                if (!IsRowHidden(row, hiddenRows))
                {
                    return row;
                }
            }

            return endRow + 1;
        }

        private static int ComputeContiguousVisibleRowSpan(int topLeftRow, int endRow, List<bool> hiddenRows)
        {
            int span = 0;

            // Counts every non-hidden row from topLeftRow to endRow, skipping hidden ones without
            // stopping, and returns at least 1. For rows 4 to 6 with row 5 hidden, the span is 2.
            for (int row = topLeftRow; row <= endRow; row++)
            {
                if (IsRowHidden(row, hiddenRows))
                {
                    continue;
                }

                span++;
            }

            return Math.Max(1, span);
        }

        private static bool HasInternalHiddenGap(int startRow, int endRow, List<bool> hiddenRows)
        {
            bool sawVisibleRow = false;
            bool sawHiddenAfterVisible = false;
            bool sawVisibleAfterHidden = false;

            // Returns true only for a visible, hidden, visible pattern inside the range; hidden
            // rows only at the start or end give false. For rows 2 to 6, hiding only row 4 returns
            // true, while hiding only rows 2 and 3 returns false.
            for (int row = startRow; row <= endRow; row++)
            {
                if (!IsRowHidden(row, hiddenRows))
                {
                    if (sawHiddenAfterVisible)
                    {
                        sawVisibleAfterHidden = true;
                    }

                    sawVisibleRow = true;
                    continue;
                }

                if (sawVisibleRow)
                {
                    sawHiddenAfterVisible = true;
                }
            }

            return sawVisibleRow && sawHiddenAfterVisible && sawVisibleAfterHidden;
        }

        private static bool IsRowHidden(int row1Based, List<bool> hiddenRows)
        {
            // hiddenRows is zero-based while rows are one-based, so row 1 reads index 0. Rows
            // beyond the list, and row 0 or less, count as visible.
            int rowIndex = row1Based - 1;
            return rowIndex >= 0 && rowIndex < hiddenRows.Count && hiddenRows[rowIndex];
        }

        #endregion

        #region Actions

        internal virtual void InvokeStateChange(object args)
        {
            // The payload must be the changed cell or range; anything else is ignored.
            if (args is not IRange activeCell)
            {
                return;
            }

            // Stops when the parent is gone after disposal or has no spreadsheets collection.
            if (Parent?.Spreadsheets == null)
            {
                return;
            }

            // Reacts when this cell's address equals the changed address or lies inside the
            // changed range.
            if (CellParameters?.Cell != null && 
                (CellParameters!.Cell.AddressLocal == activeCell.AddressLocal || 
                 SpreadsheetUtils.IsCellInRange(CellParameters!.Cell.AddressLocal, activeCell.AddressLocal)))
            {
                // Re-runs parameter setup to recompute class, label and styles. The call is not
                // awaited, but that method contains no await, so its work finishes before the
                // render request.
                _ = OnParametersSetAsync().ConfigureAwait(false);

                // InvokeAsync makes StateHasChanged run on the renderer's synchronization context,
                // even when the message arrives from another caller.
                _ = InvokeAsync(() =>
                {
                    StateHasChanged();
                });
            }
        }

        #endregion

        #region IDisposable Implementation

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

            protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Removes the handler delegates registered in OnInitialized, so the aggregator no
                // longer calls into this cell.
                Parent?.EventAggregator.Remove("CellStateChanged", InvokeStateChange);
                Parent?.EventAggregator.Remove("ShowDataValidationDropdown", OnShowDataValidationDropdown);
                _validationDropDownList?.Dispose();
                _validationDropDownList = null;
                // With these references cleared, InvokeStateChange and
                // OnShowDataValidationDropdown return early if a message still arrives.
                Parent = null!;
                CellParameters = null!;
                _attributes = null!;

                // Priority 4: Dispose of formatting and event handler components
                _formatting?.Dispose();
                _formatting = null;
                _eventHandlers?.Dispose();
                _eventHandlers = null;
            }
        }

        #endregion
        /// <inheritdoc/>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // Here cell is the row range, used only for its row number, while renderCell is the
            // cell being drawn.
            IRange cell = CellParameters.Row;
            IRange renderCell = CellParameters.Cell;
            Sheet activeSheet = CellParameters.ActiveSheet ?? Parent.GetActiveSheet();

            // Priority 1: Skip all optional features (wrap, CF, single dropdowns) for optimized rendering
            bool wrapContent = !_isOptimizedRendering && ShouldWrapContent(cell.Row, renderCell.Column, activeSheet);

            // An icon set needs at least one conditional format plus a numeric value with an
            // icon-set rule.
            bool hasConfitionalFormatting = !_isOptimizedRendering &&
                renderCell.ConditionalFormats != null && renderCell.ConditionalFormats.Count > 0;

            bool hasIconSet = !_isOptimizedRendering && hasConfitionalFormatting &&
                HasIconSetRule(renderCell.ConditionalFormats!);

            // Extract those mapping flags for merged cell visual embedding
            var mergedAttributes = new Dictionary<string, object?>(_attributes ?? []);
            // Stays true for unmerged cells. For a merged cell it stays true only for the one cell
            // that draws the visible part of the merge.
            bool isRenderedMergeFragment = true; // Variable to tag merge fragments dynamically

            IRange? replacedRenderCell = null; // Variable to override display text on specific merges

            if (!_isOptimizedRendering && renderCell.IsMerged && renderCell.MergeArea != null)
            {
                // Splits the merge address into its two corners. An address without a colon skips
                // merge handling.
                string[]? segments = renderCell.MergeArea.AddressLocal.Split(':');
                if (segments.Length == 2)
                {
                    Tuple<int, int> topLeftIndices = SpreadsheetUtils.GetIndexesByCellAddress(segments[0]);
                    Tuple<int, int> bottomRightIndices = SpreadsheetUtils.GetIndexesByCellAddress(segments[1]);

                int mergeTopLeftRow = topLeftIndices.Item1;
                int mergeBottomRightRow = bottomRightIndices.Item1;
                int mergeTopLeftCol = topLeftIndices.Item2;
                int mergeBottomRightCol = bottomRightIndices.Item2;

                List<bool> hiddenRows = activeSheet.HiddenRows ?? [];
                int rangeStartRow = Parent.VirtualScrollController.RowStartIndex;
                // The visible window comes from the virtual scroll controller, whose row end is
                // treated as exclusive, hence the minus one. The merge's rows are clipped to this
                // window.
                int rangeEndRow = Parent.VirtualScrollController.RowEndIndex - 1;
                int intersectStartRow = Math.Max(mergeTopLeftRow, rangeStartRow);
                int intersectEndRow = Math.Min(mergeBottomRightRow, rangeEndRow);

                // A merge whose rows fall entirely outside the window is hidden.
                if (intersectStartRow > intersectEndRow)
                {
                    isRenderedMergeFragment = false;
                }
                else
                {
                    // The first unhidden row inside the clipped rows is where the merge is drawn;
                    // if there is none, the cell is hidden.
                    int firstVisible = FindFirstVisibleRow(intersectStartRow, intersectEndRow, hiddenRows);
                    if (firstVisible < intersectStartRow || firstVisible > intersectEndRow || IsRowHidden(firstVisible, hiddenRows))
                    {
                        isRenderedMergeFragment = false;
                    }
                    else
                    {
                        // Columns are clipped the same way, with the column end taken as
                        // inclusive.
                        int rangeStartCol = Parent.VirtualScrollController.StartColumnIndex;
                        int rangeEndCol = Parent.VirtualScrollController.EndColumnIndex;
                        int intersectStartCol = Math.Max(mergeTopLeftCol, rangeStartCol);
                        int intersectBottomRightCol = Math.Min(mergeBottomRightCol, rangeEndCol);

                        if (intersectStartCol > intersectBottomRightCol)
                        {
                            isRenderedMergeFragment = false;
                        }
                        else
                        {
                            int topLeftCollInView = intersectStartCol;
                            // Only the cell at the first visible row and the first in-view column
                            // draws the merge; every other covered cell is hidden. For example,
                            // with merge A2:C6, window rows 4 to 19, columns 1 to 10 and row 5
                            // hidden, only A4 draws.
                            if (!(renderCell.Column == topLeftCollInView && cell.Row == firstVisible))
                            {
                                isRenderedMergeFragment = false;
                            }
                            else
                            {
                                // In that example rowspan is 2 (rows 4 and 6) and colspan is 3.
                                // Spans of 1 are left out of the attributes.
                                int rowSpan = ComputeContiguousVisibleRowSpan(firstVisible, intersectEndRow, hiddenRows);
                                int colSpan = Math.Max(1, intersectBottomRightCol - topLeftCollInView + 1);
                                if (colSpan > 1)
                                {
                                    mergedAttributes["colspan"] = colSpan.ToString();
                                }

                                if (rowSpan > 1)
                                {
                                    mergedAttributes["rowspan"] = rowSpan.ToString();
                                }

                                // Act as a ghost placeholder for DOM fragments that don't contain origin content
                                if (firstVisible != mergeTopLeftRow || topLeftCollInView != mergeTopLeftCol)
                                {
                                     // Leave the rendering fragment visible - do not hide it - and show
                                     // the content of the merge's top-left cell, which is out of view
                                     replacedRenderCell = renderCell.Worksheet[mergeTopLeftRow, mergeTopLeftCol];
                                     // Set when the drawing cell is not the merge's own top-left
                                     // cell, as with A4 in the example.
                                     mergedAttributes["data-merge-fragment"] = "true";
                                }

                                // If the merged range loses rows (filter), cols (scroll), or has a hidden interior gap,
                                // mark it as fragmented.
                                if (intersectEndRow < mergeBottomRightRow ||
                                    intersectStartRow > mergeTopLeftRow ||
                                    intersectBottomRightCol < mergeBottomRightCol ||
                                    intersectStartCol > mergeTopLeftCol ||
                                    rowSpan < (mergeBottomRightRow - mergeTopLeftRow + 1) ||
                                    HasInternalHiddenGap(mergeTopLeftRow, mergeBottomRightRow, hiddenRows))
                                {
                                    // Appended when the merge is clipped on any side, or when
                                    // hidden rows shrink or split its row span. A2:C6 drawn from
                                    // row 4 qualifies because rows 2 and 3 lie outside the window.
                                    _className += " merge-fragmented";
                                }

                                // Write identifier flag value
                                mergedAttributes["data-merge-address"] = renderCell.MergeArea.AddressLocal;
                            }
                        }
                    }
                }
                }
            }

            // Sequence numbers are fixed per source position so Blazor can diff renders, and each
            // branch uses its own numbers.
            __builder.OpenElement(sequence: 0, "td");

            // Cells covered by a merge that do not draw it get e-hide e-merged.
            __builder.AddAttribute(sequence: 1, "class", _className! + (isRenderedMergeFragment ? string.Empty : " e-hide e-merged") + (hasIconSet ? " e-iconset" : ""));

            // Splatted before the explicit attributes below, so the later data-uid (the cell
            // address) overrides the column number.
            __builder.AddMultipleAttributes(sequence: 2, mergedAttributes);

            __builder.AddAttribute(sequence: 3, "data-uid", renderCell.AddressLocal);

            __builder.AddAttribute(sequence: 4, "tabindex", "-1");

            __builder.AddAttribute(sequence: 5, "aria-label", _ariaLabel!);

            // Key presses in the cell never run the browser default and do not bubble to parent
            // elements.
            __builder.AddEventPreventDefaultAttribute(sequence: 6, "onkeydown", true);

            __builder.AddEventStopPropagationAttribute(sequence: 7, "onkeydown", true);

            // Clicks and double-clicks go to the shared event helper with both the row and cell
            // ranges. After disposal the helper is null and they do nothing.
            __builder.AddAttribute(sequence: 8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async (MouseEventArgs args) =>
            {
                if (_eventHandlers != null)
                {
                    await _eventHandlers.HandleCellClick(args, cell, renderCell);
                }
            }));

            __builder.AddAttribute(sequence: 9, "ondblclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () =>
            {
                if (_eventHandlers != null)
                {
                    await _eventHandlers.HandleCellDoubleClick(cell, renderCell, _editableCellReference);
                }
            }));

            __builder.AddElementReferenceCapture(sequence: 10, __value => _editableCellReference = __value);

            // The filter button appears only on sheets with a filter, and only where the filter
            // module says this row and column carry its icon.
            if (!_isOptimizedRendering && activeSheet.HasFilter && Parent.FilterModule.ShouldShowFilterIcon(cell.Row, renderCell.Column))
            {
                __builder.OpenElement(sequence: 11, "div");

                __builder.AddAttribute(sequence: 12, "class", "e-filter-btn e-control e-btn e-lib e-filter-iconbtn e-icon-btn " + (Parent.EnableRtl ? "e-rtl" : ""));

                __builder.AddAttribute(sequence: 13, "aria-label", "Filter Options");

                __builder.AddAttribute(sequence: 14, "role", "button");

                __builder.AddAttribute(sequence: 15, "e-mappinguid", GetFilterColumn()?.Uid);

                // Mouse down, key down and click stop here, so the cell's own handlers do not also
                // run.
                __builder.AddEventStopPropagationAttribute(sequence: 16, "onmousedown", true);

                __builder.AddEventStopPropagationAttribute(sequence: 17, "onkeydown", true);

                __builder.AddEventStopPropagationAttribute(sequence: 18, "onclick", true);

                __builder.AddAttribute(sequence: 19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async (MouseEventArgs e) =>
                {
                    // The click passes the column from GetFilterColumn, which also supplies
                    // e-mappinguid, to the filter module.
                    await Parent.FilterModule.FilterIconClickedAsync(GetFilterColumn());
                }));

                __builder.OpenElement(sequence: 20, "span");

                // Adds e-filtered when the column has a filter, then appends whatever sort class
                // IsColumnSorted returns.
                __builder.AddAttribute(sequence: 21, "class", "e-btn-icon e-icons e-filter-icon " + (IsColumnFiltered ? "e-filtered" : "") + " " + IsColumnSorted);

                __builder.CloseElement();

                __builder.CloseElement();
            }

            if (!_isOptimizedRendering && _isDataValidationListType)
            {
                // Rendered only for the active cell, matching where OnParametersSetAsync fills the
                // list.
                if (renderCell.AddressLocal == activeSheet?.ActiveCell)
                {
                    __builder.OpenElement(sequence: 22, "div");

                    __builder.AddAttribute(sequence: 23, "class", "e-validation-list");

                    __builder.AddAttribute(sequence: 24, "style", GetValidationListTopStyle(renderCell));

                    __builder.OpenComponent<SfDropDownList<string, string>>(sequence: 25);

                    __builder.AddComponentParameter(sequence: 26, "DataSource", _validationList);

                    // Zero width hides the input itself, leaving only the popup, which spans the
                    // column or merged columns.
                    __builder.AddComponentParameter(sequence: 27, "Width", "0px");

                    __builder.AddComponentParameter(sequence: 28, "PopupWidth", CalculatedPopupWidth());

                    __builder.AddComponentParameter(sequence: 29, "CssClass", "e-cell-validation-dropdown");

                    __builder.AddComponentParameter(sequence: 30, "Value", _selectedValue);

                    // Value, ValueChanged and ValueExpression together form the usual two-way
                    // binding on _selectedValue.
                    __builder.AddComponentParameter(sequence: 31, "ValueChanged", EventCallback.Factory.Create<string>(this, __value => _selectedValue = __value));

                    __builder.AddComponentParameter(sequence: 32, "ValueExpression", (System.Linq.Expressions.Expression<Func<string>>)(() => _selectedValue));

                    __builder.AddAttribute(sequence: 33, "ChildContent", (RenderFragment)(__builder2 =>
                    {
                        __builder2.OpenComponent<DropDownListEvents<string, string>>(sequence: 34);

                        // A value change writes to the workbook, and opening the list positions
                        // the popup at the active cell.
                        __builder2.AddComponentParameter(sequence: 35, "ValueChange", EventCallback.Factory.Create<ChangeEventArgs<string, string>>(this, OnValidationListChange));

                        __builder2.AddComponentParameter(sequence: 36, "Opened", EventCallback.Factory.Create<PopupEventArgs>(this, OnValidationDropdownOpened));

                        __builder2.CloseComponent();
                    }));

                    // Keeps the instance for OnShowDataValidationDropdown.
                    __builder.AddComponentReferenceCapture(sequence: 37, __value => _validationDropDownList = (SfDropDownList<string, string>)__value);

                    __builder.CloseComponent();

                    // Close the ValidationList container div
                    __builder.CloseElement();
                }
            }

            // Priority 1: Fast path for optimized rendering - skip all optional wrappers and decorations
            if (_isOptimizedRendering)
            {
                // The short path writes no content.
                __builder.AddContent(sequence: 38, string.Empty);
            }
            else if (hasIconSet)
            {
                // The icon span comes before the value, and its class comes from the icon-set rule
                // that applies to this cell.
                string iconClass = GetIconSetHtml();
                __builder.OpenElement(sequence: 39, "span");
                __builder.AddAttribute(sequence: 40, "class", "e-iconset e-iconsetspan " + iconClass);
                __builder.CloseElement();

                // Priority 2: Render cell content directly without extra span wrapper when wrap is not needed
                if (wrapContent)
                {
                    __builder.OpenElement(sequence: 41, "span");
                    __builder.AddAttribute(sequence: 42, "class", "e-wrap-content");
                    __builder.AddContent(sequence: 43, RenderCellContent(replacedRenderCell ?? renderCell));
                    __builder.CloseElement();
                }
                else
                {
                    __builder.AddContent(sequence: 44, RenderCellContent(replacedRenderCell ?? renderCell));
                }
            }
            else if (wrapContent)
            {
                __builder.OpenElement(sequence: 45, "span");
                __builder.AddAttribute(sequence: 46, "class", "e-wrap-content");
                __builder.AddContent(sequence: 47, RenderCellContent(replacedRenderCell ?? renderCell));
                __builder.CloseElement();
            }
            else
            {
                __builder.AddContent(sequence: 48, RenderCellContent(replacedRenderCell ?? renderCell));
            }

            // On each full render, every cell hidden as part of a merge has its sheet value set to
            // empty.
            if (!_isOptimizedRendering && !isRenderedMergeFragment)
            {
                UpdateCellValue();
            }

            __builder.CloseElement();
        }

        private RenderFragment RenderCellContent(IRange renderCell)
        {
            return builder =>
            {
                // A null cell or the short path yields empty content.
                if (renderCell == null || _isOptimizedRendering)
                {
                    builder.AddContent(0, string.Empty);
                    return;
                }

                IRange cell = renderCell;
                // Only the first hyperlink is used.
                if (cell.Hyperlinks.Count > 0)
                {
                    string hyperlinkAddress = cell.Hyperlinks[0].Address;
                    // A link cell without a value takes the address as its value, as a link
                    // added without display text does.
                    if (cell.Value2 == null)
                    {
                        cell.Value2 = hyperlinkAddress;
                    }

                    var isWorkbookLink = (cell.Hyperlinks[0].Type == ExcelHyperLinkType.Workbook);
                    // Formula cells and cells with a non-General number format show their display
                    // text; others show the raw value.
                    var textValue = (cell.Formula != null || cell.NumberFormat != "General") ? cell.DisplayText : cell.Value2;

                    // A link that passes IsValidUrl gets an href that opens a new tab. Default
                    // navigation is prevented, and the controller handles the click.
                    if (IsValidUrl(hyperlinkAddress))
                    {
                        builder.OpenElement(0, "a");
                        builder.AddAttribute(1, "class", "e-hyperlink e-hyperlink-style");
                        builder.AddAttribute(2, "href", hyperlinkAddress);
                        builder.AddAttribute(3, "target", "_blank");
                        builder.AddEventPreventDefaultAttribute(4, "onclick", true);
                        builder.AddAttribute(5, "onclick", EventCallback.Factory.Create(this, async () =>
                        {
                            await Parent.HyperlinkController.ProcessHyperlinkClick(hyperlinkAddress, cell.AddressLocal,
                                cell.Hyperlinks[0].TextToDisplay, cell.Hyperlinks[0].Type);
                        }));
                        builder.AddContent(6, textValue);
                        builder.CloseElement();
                    }
                    else if (isWorkbookLink)
                    {
                        // Links of the Workbook type stop click propagation, so the cell's click
                        // handler does not also run.
                        builder.OpenElement(0, "a");
                        builder.AddAttribute(1, "class", "e-hyperlink e-hyperlink-style");
                        builder.AddEventStopPropagationAttribute(2, "onclick", true);
                        builder.AddAttribute(3, "onclick", EventCallback.Factory.Create(this, async () =>
                        {
                            await Parent.HyperlinkController.ProcessHyperlinkClick(hyperlinkAddress, cell.AddressLocal,
                                cell.Hyperlinks[0].TextToDisplay, cell.Hyperlinks[0].Type);
                        }));
                        builder.AddContent(4, textValue);
                        builder.CloseElement();
                    }
                    else
                    {
                        // Any other link has no href, and its click is handed to the controller.
                        builder.OpenElement(0, "a");
                        builder.AddAttribute(1, "class", "e-hyperlink e-hyperlink-style");
                        builder.AddAttribute(2, "onclick", EventCallback.Factory.Create(this, async () =>
                        {
                            await Parent.HyperlinkController.ProcessHyperlinkClick(hyperlinkAddress, cell.AddressLocal,
                                cell.Hyperlinks[0].TextToDisplay, cell.Hyperlinks[0].Type);
                        }));
                        builder.AddContent(3, textValue);
                        builder.CloseElement();
                    }
                    return;
                }

                // Cells without hyperlinks show the value chosen by GetCellValue.
                builder.AddContent(0, GetCellValue(cell));
            };
        }

        /// <summary>
        /// Gets the cell value with proper date-time conversion when needed.
        /// Uses the calculated value for date-time cells.
        /// </summary>
        /// <param name="renderCell">The cell range for which to retrieve the value.</param>
        /// <returns>The cell value, converted appropriately for rendering.</returns>
        private object GetCellValue(IRange renderCell)
        {
            if (renderCell == null)
            {
                return string.Empty;
            }

            IRange cell = renderCell;

            bool hasFormula = cell.Formula != null;
            bool hasCustomFormat = cell.NumberFormat != "General";
            object value = cell.Value2;

            // Priority 1: Use display text for formula/custom-format/numeric values
            if (hasFormula || hasCustomFormat || value is double)
            {
                // Formulas, custom formats and stored doubles use the formatted display text, so a
                // number appears as formatted rather than as its raw double.
                return cell.DisplayText;
            }

            // Priority 2: DateTime cells use the calculated value
            if (cell.HasDateTime)
            {
                // A date-time cell with General format and a non-double stored value returns its
                // calculated value.
                return cell.CalculatedValue;
            }

            // Priority 3: Text values use direct value
            return value;
        }

        private SpreadsheetColumn GetFilterColumn()
        {
            // The lookup is passed the one-based column number minus one, along with the sheet
            // from the parameters or the parent.
            return SpreadsheetUtils.GetSpreadsheetColumn(CellParameters.Cell.Column - 1, CellParameters.ActiveSheet ?? Parent.GetActiveSheet());
        }

        private bool IsColumnFiltered => Parent.FilterModule.IsColumnFiltered(CellParameters.Cell.Column);

        /// <summary>
        /// Returns a class string, which is empty when the sheet hides sort icons.
        /// </summary>
        private string IsColumnSorted => (CellParameters.ActiveSheet ?? Parent.GetActiveSheet()).ShowSortIcon ? Parent.IsColumnSorted(CellParameters.Cell.Column - 1) : string.Empty;

        private bool IsValidUrl(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
            {
                return false;
            }

            if (url.StartsWith("www.", StringComparison.OrdinalIgnoreCase) &&
                !url.StartsWith("http", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            // An absolute address whose scheme runs script is not valid, as the click handler
            // refuses to open it too.
            if (Uri.TryCreate(url, UriKind.Absolute, out Uri? parsedUri) && HyperlinkController.IsScriptScheme(parsedUri.Scheme))
            {
                return false;
            }

            // Otherwise the string is valid if either check accepts it as an absolute URI;
            // relative text is not valid.
            return Uri.IsWellFormedUriString(url, UriKind.Absolute) ||
                   Uri.TryCreate(url, UriKind.Absolute, out _);
        }

    }
}
