/*
 * Renders one sheet row as a tr, with one SpreadsheetCell for each column in the scroll
 * controller's visible column range. The row index comes from SpreadsheetContent through
 * RowParameters. Height, cells and the active sheet are read from the parent's XlsIO worksheet on
 * every render, so a re-render picks up edits. Every row instance subscribes to RowStateChanged
 * and re-renders when it fires.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Collections.Generic;
using System;
using System.Threading.Tasks;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// The SpreadsheetRow component renders row in sheet.
    /// </summary>
    public class SpreadsheetRow : ComponentBase, IDisposable
    {
        /// <summary>
        /// Gets or sets the spreadsheet parent.
        /// </summary>
        [CascadingParameter] public SfSpreadsheet? Parent { get; set; }

        /// <summary>
        /// Gets or sets the row parameters.
        /// </summary>
        [Parameter] public SpreadsheetRowParameters? RowParameters { get; set; }

        /// <summary>
        /// Spread onto the tr as attributes. It holds the row index as data-uid and aria-rowindex
        /// and is refreshed whenever parameters are set.
        /// </summary>
        private Dictionary<string, object?> RowAttributes { get; set; } = new Dictionary<string, object?>();

        /// <summary>
        /// Copied from RowParameters at render time and used to build the cell range.
        /// </summary>
        private int RowIndex { get; set; }

        protected override void OnInitialized()
        {
            Parent!.EventAggregator.Add("RowStateChanged", InvokeStateChange);
        }

        protected override async Task OnParametersSetAsync()
        {
            RowAttributes["data-uid"] = RowParameters!.RowHeaderIndex;
            RowAttributes["aria-rowindex"] = RowParameters!.RowHeaderIndex;
        }

        internal virtual void InvokeStateChange(object? args)
        {
            InvokeAsync(StateHasChanged);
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
                Parent?.EventAggregator.Remove("RowStateChanged", InvokeStateChange);
                Parent = null;
                RowParameters = null;
                RowAttributes = null!;
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            var excelSheet = Parent!.ExcelLibrary!.GetActiveWorksheet();
            var sheet = Parent!.GetActiveSheet();
            // The cell in column 1 of this row. Its only use is to reach EntireRow for every
            // cell's parameters.
            var columnIndex = excelSheet[RowParameters!.RowHeaderIndex, 1];
            var rowHeight = excelSheet.GetRowHeightInPixels(RowParameters!.RowHeaderIndex);
            this.RowIndex = RowParameters!.RowHeaderIndex;
            string height = $"height: {rowHeight}px;";
            // Rows shorter than 20 px get a line height one pixel below the row height, never
            // below zero. Example: 15 px gives line-height 14px and 0 px gives 0px.
            if (rowHeight < 20)
            {
                string lineHeight = $" line-height: {Math.Max(0, (rowHeight - 1))}px";
                height += lineHeight;
            }
            // Rows of 3 px or less also get the opacity class.
            string rowClass = rowHeight <= 3 ? "e-row e-row-opacity" : "e-row";
            var startIndex = Parent.VirtualScrollController!.StartColumnIndex;
            var endIndex = Parent.VirtualScrollController!.EndColumnIndex;
            {
                // A one-row range from the first to the last visible column; the loop creates one
                // cell component for each cell it enumerates.
                var cellRanges = excelSheet[RowIndex, startIndex, RowIndex, endIndex];
                __builder.OpenElement(0, "tr");
                __builder.AddAttribute(1, "class", rowClass);
                __builder.AddAttribute(2, "style", height);
                __builder.AddMultipleAttributes(3, RowAttributes);
                foreach (var cell in cellRanges)
                {
                    SpreadsheetCellParameters cellParameters = new SpreadsheetCellParameters()
                    {
                        Cell = cell,
                        Row = columnIndex.EntireRow,
                        Worksheet = excelSheet,
                        ActiveSheet = sheet,
                    };
                    // Sequence numbers stay fixed inside the loop.
                    __builder.OpenComponent<SpreadsheetCell>(4);
                    __builder.AddComponentParameter(5, "CellParameters", cellParameters);
                    __builder.CloseComponent();
                }
                __builder.CloseElement();
            }
        }
    }
}
