/*
 * Renders the sheet body as a tbody. It emits one SpreadsheetRow for each visible row, starting at
 * the virtual scroll controller's start index and skipping hidden rows. It re-renders whenever the
 * parent raises ContentRefresh. When that event carries the active-cell-position flag, the next
 * completed render sends resized row heights, the selection range and the vertical offset to
 * browser script. Every render after the first also raises VirtualRowHeaderRefresh, so the row
 * header redraws alongside the content rows.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.Spreadsheet;
using System.Collections.Generic;
using System;
using System.Threading.Tasks;
using Microsoft.JSInterop;
using System.Linq;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// The SpreadsheetContent component renders the Spreadsheet content.
    /// </summary>
    public class SpreadsheetContent : ComponentBase, IDisposable
    {
        /// <summary>
        /// Set by ContentRefresh and consumed once in OnAfterRenderAsync, so the client height
        /// update runs only after the render the flag asked for has reached the DOM.
        /// </summary>
        private Boolean _shouldUpdateClient = false;

        /// <summary>
        /// Specifies the spreadsheet parent instance.
        /// </summary>
        [CascadingParameter] SfSpreadsheet Parent { get; set; }

        /// <summary>
        /// Gets or sets the parameters-for spreadsheet content.
        /// </summary>
        [Parameter] public SpreadsheetContentParameters? ContentParameter { get; set; }

        protected override void OnInitialized()
        {
            // The handler is removed again in Dispose, before Parent is cleared.
            Parent?.EventAggregator.Add("ContentRefresh", ContentRefresh);
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // The row header builds itself on its first render, so only later renders need to ask
            // it to refresh.
            if (!firstRender)
            {
                Parent?.EventAggregator.Notify("VirtualRowHeaderRefresh", null);
            }

            if (_shouldUpdateClient)
            {
                // The flag is cleared only after the awaited call returns. If the call throws, the
                // flag stays set and the update is tried again after the next render.
                await UpdateRowHeights().ConfigureAwait(false);
                _shouldUpdateClient = false;
            }
        }

        private void ContentRefresh(object? args)
        {
            if (args?.ToString() == "updateActivecellPosition")
            {
                _shouldUpdateClient = true;
            }
            // InvokeAsync runs the re-render on the renderer's dispatcher, because the aggregator
            // may raise the event outside the component's synchronization context.
            InvokeAsync(StateHasChanged);
        }

        private async Task UpdateRowHeights()
        {
            Sheet sheet = Parent!.GetActiveSheet();
            string selectionRange = sheet.SelectedRange;

            Syncfusion.XlsIO.IWorksheet excelSheet = Parent.ExcelLibrary!.GetActiveWorksheet();

            // Takes the larger of the XlsIO sheet's last used row and the component's row count,
            // so the script's bound covers both. Example: LastRow 1200 and RowCount 1000 give
            // 1200.
            int maxRowCount = Math.Max(excelSheet.Range.LastRow, sheet.RowCount);
            // The sheet's standard height goes through PointsToPixels at 96, so the script
            // receives it in the same pixel units as the row heights.
            double standardHeight = SpreadsheetUtils.PointsToPixels(excelSheet.StandardHeight, 96);
            // The controller's CalculateRowHeights result is passed to the script as the total
            // vertical offset.
            double totalTranslateY = (double)Parent.VirtualScrollController!.CalculateRowHeights();
            SpreadsheetClientOptions clientOption = Parent.GetClientOption();

            await Parent.InvokeMethod(
                "sfBlazor.Spreadsheet.resizeActiveCellHeight",
                Parent.DataId!,
                sheet.ResizedRowHeights,
                selectionRange,
                clientOption,
                totalTranslateY,
                standardHeight,
                maxRowCount
                ).ConfigureAwait(false);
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
                // Unsubscribing before clearing Parent stops the aggregator from calling back into
                // a disposed component.
                Parent?.EventAggregator.Remove("ContentRefresh", ContentRefresh);
                Parent = null;
                ContentParameter = null;
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "tbody");
            HashSet<int> hiddenRow = Parent!.GetActiveSheet().HiddenRow;
            int renderedRows = 0;
            // rowCount is the number of visible rows to emit, not an end index. Hidden rows do not
            // count toward it, so the loop walks past them. Example: start 1, end 31 and row 3
            // hidden renders rows 1–2 and 4–31, thirty rows in all.
            int rowCount = Parent.VirtualScrollController!.RowEndIndex - Parent.VirtualScrollController.RowStartIndex;
            int rowStartIndex = Parent.VirtualScrollController.RowStartIndex;
            int totalRowCount = Parent.GetActiveSheet().RowCount;
            if (Parent.Spreadsheets != null && Parent.Spreadsheets.Count() > 0)
            {
                {
                    // The second bound stops at the sheet's RowCount, so near the end fewer rows
                    // than the window size are rendered. It also ends the loop when every
                    // remaining row is hidden.
                    while (renderedRows < rowCount && rowStartIndex <= totalRowCount)
                    {
                        {
                            if (!hiddenRow.Contains(rowStartIndex))
                            {
                                // Each row receives only its sheet row index. SpreadsheetRow reads
                                // the height, cells and column range from the parent itself.
                                SpreadsheetRowParameters rowParameters = new SpreadsheetRowParameters() { RowHeaderIndex = rowStartIndex };
                                // The same sequence numbers are reused on every pass of the loop,
                                // as Blazor expects for content emitted inside a loop.
                                __builder.OpenComponent<SpreadsheetRow>(1);
                                __builder.AddComponentParameter(2, "RowParameters", rowParameters);
                                __builder.CloseComponent();
                                renderedRows++;
                            }
                        }

                        rowStartIndex++;
                    }

                }
            }
            __builder.CloseElement();
        }
    }
}
