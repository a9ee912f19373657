/*
 * Renders the row header: a table of numbered rows for the same window SpreadsheetContent renders,
 * skipping hidden rows and translated vertically by the scroll offset. Its width follows the digit
 * count of RowEndIndex, using the rule that also offsets the column header. It re-renders on
 * VirtualRowHeaderRefresh, which SpreadsheetContent raises after every render but the first. When
 * the window reaches the end of the sheet, it also re-applies header highlighting for the
 * selection.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System;
using System.Linq;
using System.Collections.Generic;
using Nodes = System.Text.Json.Nodes;
using Syncfusion.XlsIO;
using Microsoft.JSInterop;
using System.Globalization;
#nullable enable
namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    ///  The SpreadsheetRowVirtualHeader component renders the virtual row header.
    /// </summary>
    public class SpreadsheetVirtualRowHeader : ComponentBase, IDisposable
    {
        /// <summary>
        /// Gets or sets the spreadsheet parent instance.
        /// </summary>
        [CascadingParameter] public SfSpreadsheet? Parent { get; set; }

        protected override void OnInitialized()
        {
            Parent?.EventAggregator.Add("VirtualRowHeaderRefresh", HandleVirtualRowHeaderRefresh);
        }

        private string GetHeaderStyles()
        {
            // Only the Y offset applies, so horizontal scrolling does not move the row header.
            return $"transform: translate(0px, {Parent!.VirtualScrollController!.TranslateY}px);";
        }

        private int GetRowHeaderWidth()
        {
            if (Parent == null) return 30;

            // Example: RowEndIndex 45 gives 30 px and 12345 gives 50 px.
            int rowHeaderCount = Parent.VirtualScrollController!.RowEndIndex;

            int rowHeaderDigitsCount = rowHeaderCount.ToString(CultureInfo.InvariantCulture).Length;

            if (rowHeaderDigitsCount <= 3)
                return 30;
            else
                return rowHeaderDigitsCount * 10;
        }

        private void HandleVirtualRowHeaderRefresh(object? args)
        {
            InvokeAsync(StateHasChanged);
            // Highlighting is re-applied only when RowEndIndex is one past the parent's RowCount
            // and selection is allowed. Example: RowCount 1000 with RowEndIndex 1001 triggers it.
            // The script call is not awaited, so the handler returns before the call completes.
            if (Parent != null && (Parent.VirtualScrollController!.RowEndIndex - 1 == Parent.RowCount && Parent.GetClientOption().isSelectionAllowed))
            {
                Parent.InvokeMethod("sfBlazor.Spreadsheet.highlightHeaders", Parent.DataId, Parent.ActiveSheet, Parent.GetActiveSheet().SelectedRange).GetAwaiter();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            Parent?.EventAggregator.Remove("VirtualRowHeaderRefresh", HandleVirtualRowHeaderRefresh);
            Parent = null;
        }

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            var workBook = Parent!.ExcelLibrary!.GetActiveWorksheet();
            var hiddenRow = Parent.GetActiveSheet().HiddenRow;
            int renderedRows = 0;
            // The same start, visible-row count and RowCount bound as SpreadsheetContent, so each
            // header row lines up with a content row.
            int rowCount = Parent.VirtualScrollController!.RowEndIndex - Parent.VirtualScrollController.RowStartIndex;
            int rowStartIndex = Parent.VirtualScrollController.RowStartIndex;
            int totalRowCount = Parent.GetActiveSheet().RowCount;
            {
                __builder.OpenElement(0, "div");
                __builder.AddAttribute(1, "class", "e-row-header");
                __builder.AddAttribute(2, "style", "width: " + GetRowHeaderWidth().ToString() + "px;");
                __builder.OpenElement(3, "div");
                __builder.AddAttribute(4, "class", "e-virtualable");
                __builder.AddAttribute(5, "style", GetHeaderStyles() + ";");

                __builder.OpenElement(6, "table");
                __builder.AddAttribute(7, "class", "e-table e-rowhdr-table");

                __builder.OpenElement(8, "colgroup");
                __builder.OpenElement(9, "col");
                __builder.AddAttribute(10, "style", "width: " + GetRowHeaderWidth().ToString() + "px;");
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.AddMarkupContent(11, "\r\n            ");

                __builder.OpenElement(12, "tbody");
                while (renderedRows < rowCount && rowStartIndex <= totalRowCount)
                {
                    if (!hiddenRow.Contains(rowStartIndex))
                    {
                        // Heights come from the XlsIO sheet, the same source the content rows use.
                        int rowHeight = workBook.GetRowHeightInPixels(rowStartIndex);
                        string rowClass = rowHeight <= 3 ? "e-row e-row-opacity" : "e-row";
                        string height = $"height: {rowHeight}px";
                        // Short rows get a line height four pixels below the row height, never
                        // below zero, where content rows use one pixel. Example: 16 px gives
                        // line-height 12px.
                        if (rowHeight < 20)
                        {
                            string rowAttributes = $"; line-height: {Math.Max(0, (rowHeight - 4))}px";
                            height += rowAttributes;
                        }

                        __builder.OpenElement(13, "tr");
                        __builder.AddAttribute(14, "class", rowClass);
                        __builder.AddAttribute(15, "aria-rowindex", rowStartIndex);
                        __builder.AddAttribute(16, "style", height);

                        __builder.OpenElement(17, "td");
                        __builder.AddAttribute(18, "class", "e-header-cell");
                        __builder.AddAttribute(19, "tabindex", "-1");
                        // The label is the row index itself, so hidden rows leave gaps in the
                        // numbering.
                        __builder.AddContent(20, rowStartIndex);
                        __builder.CloseElement();
                        __builder.CloseElement();

                        renderedRows++;
                    }
                    rowStartIndex++;
                }
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
            }
        }
    }
}
