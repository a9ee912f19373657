/*
 * Renders the column header strip: a horizontally translated table whose header row lists the
 * active sheet's columns within the visible index range. Each column is labelled by
 * GetHeaderTextByColumnIndex and, when resizing is allowed, given a resize handle. The strip is
 * offset from the left, or from the right in RTL, by a width that follows the digit count of the
 * last rendered row. This uses the same rule as SpreadsheetVirtualRowHeader. On
 * VirtualHeaderComponentUpdate it copies the controller's current column range, width and offset
 * into its parameters object and re-renders.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System;
using System.Collections.Generic;
using Syncfusion.XlsIO;
using Microsoft.JSInterop;
using System.Globalization;
using System.Linq;

#nullable enable
namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    ///  The SpreadsheetVirtualColumnHeader component renders the column header.
    /// </summary>
    public class SpreadsheetVirtualColumnHeader : ComponentBase, IDisposable
    {
        /// <summary>
        /// Gets or sets the spreadsheet parent instance.
        /// </summary>
        [CascadingParameter] public SfSpreadsheet? Parent { get; set; }

        /// <summary>
        /// Gets or sets the VirtualHeader parameters.
        /// </summary>
        [Parameter] public SpreadsheetVirtualHeaderParameters? VirtualHeaderParameters { get; set; }

        protected override void OnInitialized()
        {
            Parent?.EventAggregator.Add("VirtualHeaderComponentUpdate", HandleVirtualHeaderUpdate);
        }

        private string GetColumnHeaderStyles()
        {
            int headerWidth = CalculateHeaderWidth();

            // In RTL the strip is offset from the right and its border moves to the left side.
            if (!Parent!.EnableRtl)
            {
                return $"width: calc(100% - {headerWidth}px); left: {headerWidth}px; border-right-width: 1px;";
            }
            else
            {
                return $"width: calc(100% - {headerWidth}px); right: {headerWidth}px; border-left-width: 1px;";
            }
        }

        private int CalculateHeaderWidth()
        {
            // Falls back to 30 px when there is no parent.
            if (Parent == null)
                return 30;

            // The width stays at 30 px up to three digits in the last rendered row index, then
            // grows by 10 px per digit. Example: 999 gives 30, 1000 gives 40 and 100000 gives 60.
            int rowHeaderCount = Parent.VirtualScrollController!.RowEndIndex;
            int rowHeaderDigitsCount = rowHeaderCount.ToString(CultureInfo.InvariantCulture).Length;
            if (rowHeaderDigitsCount <= 3)
                return 30;
            else
                return rowHeaderDigitsCount * 10;
        }

        private bool IsColumnResizeAllowed()
        {
            // When resizing is turned off for the spreadsheet, the sheet's protection settings are
            // never consulted.
            if (!Parent!.AllowResizing)
            {
                return false;
            }

            IWorksheet? sheet = Parent.ExcelLibrary?.GetActiveWorksheet();
            // No worksheet, or an unprotected sheet, allows resizing. A password-protected sheet
            // allows it only when its protection flags include FormattingColumns.
            if (sheet == null || !((ITabSheet)sheet).IsPasswordProtected)
            {
                return true;
            }

            return ((ITabSheet)sheet).Protection.HasFlag(ExcelSheetProtection.FormattingColumns);
        }

        private void HandleVirtualHeaderUpdate(object? args)
        {
            // Ignored until the parameters have been assigned.
            if (VirtualHeaderParameters == null) return;
            // Changes the object the parent passed in, so this header shows the new range without
            // waiting for the parent to re-render.
            VirtualHeaderParameters.StartColumnIndex = Parent!.VirtualScrollController!.StartColumnIndex;
            VirtualHeaderParameters.EndColumnIndex = Parent.VirtualScrollController.EndColumnIndex;
            VirtualHeaderParameters.VirtualTableWidth = Parent.VirtualScrollController.GetVirtualTableWidth();
            VirtualHeaderParameters.TranslateX = Parent.VirtualScrollController.TranslateX;
            InvokeAsync(StateHasChanged);
        }

        private List<SpreadsheetColumn> GetColumns(int startIndex, int endIndex)
        {
            // With no sheets or an out-of-range ActiveSheet, the header row is empty and no
            // exception is raised.
            if (Parent?.Spreadsheets == null || Parent.ActiveSheet >= Parent.Spreadsheets.Count)
            {
                return new List<SpreadsheetColumn>();
            }

            // Only columns present in the sheet's Columns collection are rendered. An index in the
            // range with no entry gets no th.
            return Parent.Spreadsheets[Parent.ActiveSheet].Columns
                .Where(col => col.Index >= startIndex && col.Index <= endIndex)
                .ToList();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Parent?.EventAggregator.Remove("VirtualHeaderComponentUpdate", HandleVirtualHeaderUpdate);
                Parent = null;
                VirtualHeaderParameters = null;
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            {
                __builder.OpenElement(0, "div");
                __builder.AddAttribute(1, "class", "e-column-header");
                __builder.AddAttribute(2, "style", GetColumnHeaderStyles() + ";");
                __builder.OpenElement(3, "div");
                __builder.AddAttribute(4, "class", "e-virtualable");
                // Only the X offset applies here, so vertical scrolling leaves the column header
                // in place.
                __builder.AddAttribute(5, "style", $"transform: translate({Parent!.VirtualScrollController!.TranslateX}px, 0px);" +
                    $"width:{VirtualHeaderParameters?.VirtualTableWidth}px");

                __builder.OpenElement(6, "table");
                __builder.AddAttribute(7, "class", "e-table e-colhdr-table");
                __builder.OpenComponent<WidthSetter>(8);
                __builder.CloseComponent();
                __builder.AddMarkupContent(9, "\r\n            ");

                __builder.OpenElement(10, "thead");
                __builder.OpenElement(11, "tr");
                __builder.AddAttribute(12, "class", "e-header-row");

                foreach (var column in GetColumns(VirtualHeaderParameters!.StartColumnIndex, VirtualHeaderParameters.EndColumnIndex))
                {
                    __builder.OpenElement(13, "th");
                    __builder.AddAttribute(14, "colindex", column.Index);
                    __builder.AddAttribute(15, "tabindex", "-1");
                    __builder.AddAttribute(16, "class", "e-header-cell");
                    __builder.AddAttribute(17, "uid", column.Uid);
                    __builder.AddContent(18, SpreadsheetUtils.GetHeaderTextByColumnIndex(column.Index));

                    // Checked for every column, so the sheet's protection is read once per header
                    // cell.
                    if (IsColumnResizeAllowed())
                    {
                        __builder.OpenElement(19, "div");
                        __builder.AddAttribute(20, "class", Parent.IsDeviceMode
                            ? "e-resize-cursor e-device"
                            : "e-resize-cursor");
                        __builder.CloseElement();
                    }

                    __builder.CloseElement();
                }
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.AddMarkupContent(21, "\r\n    ");

                __builder.OpenElement(22, "div");
                __builder.AddAttribute(23, "class", "e-virtualtrack");
                // The track width comes from the controller's VirtualTrackWidth property.
                __builder.AddAttribute(24, "style", "width:" + Parent.VirtualScrollController.VirtualTrackWidth.ToString() + "px;");
                __builder.CloseElement();
                __builder.CloseElement();
            }
        }
    }
}
