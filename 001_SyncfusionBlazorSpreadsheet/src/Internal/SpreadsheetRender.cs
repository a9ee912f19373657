/*
 * Renders the whole sheet area: a header panel with the select-all cell and column header, and a
 * main panel with the row header, the translated table holding SpreadsheetContent, the scroll
 * tracks, and the edit, formula list, autofill, chart and dialog components. All sizes and offsets
 * come from the parent's virtual scroll controller, so one re-render repositions every part
 * together. ContentStateChange records a newly active sheet and recomputes column widths;
 * ContentRendering recomputes widths and refreshes the tabs. After each render it calls browser
 * script in a fixed order, choosing steps by first render and by the parent's RequestType.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Collections.Generic;
using System;
using System.Threading.Tasks;
using System.Linq;
using Syncfusion.XlsIO;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Spreadsheet;

#nullable enable
namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// The SpreadsheetRender component renders the Spreadsheet component, RTL and theme.
    /// </summary>
    public class SpreadsheetRender : ComponentBase, IDisposable
    {
        /// <summary>
        /// Gets or sets the parent.
        /// </summary>
        [CascadingParameter]
        public SfSpreadsheet? Parent { get; set; }

        /// <summary>
        /// Set from the ContentStateChange payload and passed down to SpreadsheetContent as
        /// CurrentSheet. It is compared with PreviousSheetName to detect a sheet switch.
        /// </summary>
        private string? ActiveSheetName { get; set; }

        /// <summary>
        /// Trails ActiveSheetName and is updated only when a Footer request handles the switch, so
        /// any difference between the two marks a switch still pending.
        /// </summary>
        private string? PreviousSheetName { get; set; }

        /// <summary>
        /// Stays true after the first render's setup. From then on, showSelectionElements is
        /// skipped for request types other than Footer and New.
        /// </summary>
        private bool FirstRenderCompleted { get; set; }

        protected override void OnInitialized()
        {
            Parent?.EventAggregator.Add("ContentStateChange", InvokeStateChange);
            Parent?.EventAggregator.Add("ContentRendering", InvokeContentRendering);
        }

        protected override void OnParametersSet()
        {
            // Cleared on every parameter set, including the direct call from InvokeStateChange.
            Parent!.IgnoreDivBlur = false;
            base.OnParametersSet();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // Parent is copied to a local because Dispose can clear the property while this method
            // awaits.
            var spreadsheetInstance = Parent;
            await base.OnAfterRenderAsync(firstRender).ConfigureAwait(false);

            if (spreadsheetInstance != null)
            {
                if (firstRender)
                {
                    // The sheet panel is sized only after images and the initial selection are in
                    // place. The flag is set only once these first-render script calls have
                    // finished.
                    await InitializeFirstRender().ConfigureAwait(false);
                    await spreadsheetInstance.InvokeMethod("sfBlazor.Spreadsheet.updateSheetPanelSize", spreadsheetInstance.DataId).ConfigureAwait(false);
                    FirstRenderCompleted = true;
                }

                await HandleSheetChange().ConfigureAwait(false);
                await HandleRenderingOperations(firstRender).ConfigureAwait(false);
            }
        }

        private async Task InitializeFirstRender()
        {
            var spreadsheetInstance = Parent;
            // Passes true, the same value that HandleRenderingOperations passes for a New request.
            await spreadsheetInstance!.ImageController.RenderImagesOnSheetSwitch(true).ConfigureAwait(false);
            // Selection elements are shown only when the active sheet has an active cell.
            if (spreadsheetInstance.GetActiveSheet()?.ActiveCell != null)
            {
                await spreadsheetInstance.InvokeMethod("sfBlazor.Spreadsheet.showSelectionElements",
                    spreadsheetInstance.DataId, spreadsheetInstance.GetClientOption()).ConfigureAwait(false);
            }
        }

        private async Task HandleSheetChange()
        {
            var spreadsheetInstance = Parent;
            // A switch is handled only when the sheet name changed and the request type is Footer.
            // Other request types leave PreviousSheetName untouched, so the switch stays pending
            // until a Footer render.
            if (spreadsheetInstance != null && PreviousSheetName != ActiveSheetName && spreadsheetInstance.RequestType == "Footer")
            {
                var sheet = spreadsheetInstance.GetActiveSheet();
                if (sheet.SelectedRange != null)
                {
                    // The image controller's switch flag is set before selection is re-initialised
                    // for the newly active sheet.
                    spreadsheetInstance.ImageController.IsSheetSwitch = true;
                    await spreadsheetInstance.InvokeMethod("sfBlazor.Spreadsheet.initSelection",
                        spreadsheetInstance.DataId, sheet.SelectedRange, spreadsheetInstance.ActiveSheet, sheet.ActiveCell).ConfigureAwait(false);
                }

                // Recorded even when the sheet has no selected range, so each switch is handled
                // once.
                PreviousSheetName = ActiveSheetName;
            }
        }

        private async Task HandleRenderingOperations(bool firstRender)
        {
            var spreadsheetInstance = Parent;
            if (spreadsheetInstance != null)
            {
                // Images and charts are redrawn on the first render and for Footer and New
                // requests. Only the first render and New pass true; a Footer switch passes false,
                // after HandleSheetChange has already set IsSheetSwitch.
                if (firstRender || spreadsheetInstance?.RequestType == "Footer" || spreadsheetInstance?.RequestType == "New")
                {
                    var sheetChanged = firstRender || spreadsheetInstance.RequestType == "New";
                    await spreadsheetInstance.ImageController.RenderImagesOnSheetSwitch(sheetChanged).ConfigureAwait(false);
                    spreadsheetInstance.EventAggregator.Notify("ChartSheetChanged", spreadsheetInstance.ActiveSheet);
                }

                // A pending named range selection is completed only after the sheet it targets has
                // rendered.
                if (spreadsheetInstance.NamedRangeController != null && spreadsheetInstance.NamedRangeController.NamedRangeSelectionPending)
                {
                    await spreadsheetInstance.NamedRangeController.HandleSheetRenderComplete(spreadsheetInstance.GetActiveSheet()).ConfigureAwait(false);
                }

                await spreadsheetInstance.InvokeMethod("sfBlazor.Spreadsheet.onDataLoadComplete", spreadsheetInstance.DataId).ConfigureAwait(false);
                var activeSheet = spreadsheetInstance.GetActiveSheet();
                // Shows the selection elements when the sheet has an active cell and either the
                // first render is not yet complete or the request is Footer or New. Example: after
                // the first render, a VirtualRefresh request skips this call and a New request
                // makes it.
                if (!((spreadsheetInstance.RequestType != "Footer" && spreadsheetInstance.RequestType != "New") && FirstRenderCompleted) && activeSheet?.ActiveCell != null)
                {
                    await spreadsheetInstance.InvokeMethod("sfBlazor.Spreadsheet.showSelectionElements", spreadsheetInstance.DataId, spreadsheetInstance.GetClientOption()).ConfigureAwait(false);
                }

                // Header highlighting runs for named range navigation but not for VirtualRefresh
                // or Edit requests. RequestType is reset to empty before the call, so this pass's
                // request type no longer affects later renders.
                if (spreadsheetInstance.RequestType != "VirtualRefresh" && spreadsheetInstance.RequestType != "Edit" && spreadsheetInstance.GetClientOption().isSelectionAllowed && spreadsheetInstance.IsNameRange && activeSheet != null)
                {
                    spreadsheetInstance.RequestType = "";
                    await spreadsheetInstance.InvokeMethod("sfBlazor.Spreadsheet.highlightHeaders", spreadsheetInstance.DataId, spreadsheetInstance.ActiveSheet, activeSheet.SelectedRange).ConfigureAwait(false);
                }
            }
        }

        private void InvokeContentRendering(object? args)
        {
            // Column widths are recomputed before the tabs refresh and the component re-renders,
            // so that render uses the new widths.
            SpreadsheetUtils.ConfigureColumnWidth(Parent!, false);
            Parent!.EventAggregator.Notify("RefreshTab", Parent.ActiveSheet);
            InvokeAsync(StateHasChanged);
        }

        internal virtual void InvokeStateChange(object? args)
        {
            var sheetName = args as string;
            // The string VirtualScroll is a scroll notice, not a sheet name. It, and any
            // non-string payload, re-renders without changing ActiveSheetName or the widths.
            if (sheetName != null && !sheetName.Equals("VirtualScroll", StringComparison.Ordinal))
            {
                ActiveSheetName = sheetName;
                SpreadsheetUtils.ConfigureColumnWidth(Parent!, false);
                // The virtual table width is recomputed from the active worksheet for the
                // currently visible column range.
                Parent!.VirtualScrollController!.VirtualTableWidth = SpreadsheetUtils.GetColumnsWidth(Parent.ExcelLibrary!.GetActiveWorksheet(), Parent.VirtualScrollController.StartColumnIndex, Parent.VirtualScrollController.EndColumnIndex);
            }
            // OnParametersSet is called directly to reset IgnoreDivBlur, because a re-render
            // started by StateHasChanged does not pass through parameter setting.
            this.OnParametersSet();
            InvokeAsync(StateHasChanged);
        }

        private string GetStyles()
        {
            // Both offsets come from the scroll controller. The content table moves on both axes,
            // while the column header applies only X and the row header only Y.
            return $"transform: translate({Parent!.VirtualScrollController!.TranslateX}px,{Parent.VirtualScrollController.TranslateY}px);";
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
                Parent?.EventAggregator.Remove("ContentStateChange", InvokeStateChange);
                Parent?.EventAggregator.Remove("ContentRendering", InvokeContentRendering);
                Parent = null;
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // Nothing renders until at least one sheet exists.
            if (Parent!.Spreadsheets != null && Parent.Spreadsheets.Count() != 0 && Parent != null)
            {
                {
                    // A snapshot for the column header. SpreadsheetVirtualColumnHeader later
                    // overwrites this same object's fields when it handles
                    // VirtualHeaderComponentUpdate.
                    SpreadsheetVirtualHeaderParameters virtualHeaderParameters = new SpreadsheetVirtualHeaderParameters()
                    {
                        StartColumnIndex = Parent.VirtualScrollController!.StartColumnIndex,
                        EndColumnIndex = Parent.VirtualScrollController.EndColumnIndex,
                        VirtualTableWidth = Parent.VirtualScrollController.GetVirtualTableWidth(),
                        TranslateX = Parent.VirtualScrollController.TranslateX
                    };
                    // The row window given here matches the one SpreadsheetContent reads directly
                    // from the scroll controller.
                    SpreadsheetContentParameters contentParameters = new SpreadsheetContentParameters()
                    {
                        CurrentSheet = ActiveSheetName,
                        RowStartIndex = Parent.VirtualScrollController.RowStartIndex,
                        RowEndIndex = Parent.VirtualScrollController.RowEndIndex
                    };
                    __builder.OpenElement(0, "div");
                    __builder.AddAttribute(1, "class", "e-header-panel");
                    __builder.AddAttribute(2, "style", Parent.VirtualScrollController.GeScrollbarWidth());
                    __builder.OpenElement(3, "div");
                    __builder.AddAttribute(4, "class", "e-selectall-container e-select-all-cell");
                    // GetRowHeaderWidth(true) yields a CSS width string. Both the select-all cell
                    // and the content panel use it, so they line up with the row header.
                    __builder.AddAttribute(5, "style", "width: " + Parent.VirtualScrollController.GetRowHeaderWidth(true) + ";");
                    __builder.AddMarkupContent(6, "<button class=\"e-selectall\" aria-label=\"Select All\"></button>");
                    __builder.CloseElement();
                    __builder.AddMarkupContent(7, "\r\n        ");
                    __builder.OpenComponent<SpreadsheetVirtualColumnHeader>(8);
                    __builder.AddComponentParameter(9, "VirtualHeaderParameters", virtualHeaderParameters);
                    __builder.CloseComponent();
                    __builder.CloseElement();

                    __builder.OpenElement(10, "div");
                    __builder.AddAttribute(11, "class", "e-main-panel");
                    __builder.AddAttribute(12, "tabindex", "0");
                    __builder.OpenComponent<SpreadsheetVirtualRowHeader>(13);
                    __builder.CloseComponent();
                    __builder.AddMarkupContent(14, "\r\n        ");
                    __builder.OpenElement(15, "div");
                    // Gridlines are hidden through a CSS class when the XlsIO sheet has them
                    // turned off.
                    __builder.AddAttribute(16, "class", "e-sheet-content " + (Parent.ExcelLibrary!.GetActiveWorksheet().IsGridLinesVisible ? string.Empty : "e-hide-gridlines"));
                    __builder.AddAttribute(17, "id", Parent.ID + "_main_content");
                    // The touch-action rule is added only in device mode.
                    __builder.AddAttribute(18, "style", "width: calc(100% - " + Parent.VirtualScrollController.GetRowHeaderWidth(true) + "); " + Parent.VirtualScrollController.GetRowHeaderWidth(false) + ";" + (Parent.IsDeviceMode ? " touch-action: manipulation;" : ""));
                    __builder.OpenElement(19, "div");
                    __builder.AddAttribute(20, "class", "e-virtualable");
                    // The table is translated to the scroll offset and given the width of the
                    // visible columns.
                    __builder.AddAttribute(21, "style", GetStyles() + " width: " + Parent.VirtualScrollController.GetVirtualTableWidth().ToString() + "px;");
                    __builder.OpenElement(22, "table");
                    __builder.AddAttribute(23, "class", "e-table e-content-table");
                    __builder.OpenComponent<WidthSetter>(24);
                    __builder.CloseComponent();
                    __builder.AddMarkupContent(25, "\r\n                    ");
                    __builder.OpenComponent<SpreadsheetContent>(26);
                    __builder.AddComponentParameter(27, "ContentParameter", contentParameters);
                    __builder.CloseComponent();
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.AddMarkupContent(28, "\r\n            ");
                    __builder.OpenElement(29, "div");
                    __builder.AddAttribute(30, "class", "e-virtualtrack");
                    // The track takes its size from the controller's track height and width rather
                    // than from the rows actually rendered.
                    __builder.AddAttribute(31, "style", "height:" + Parent.VirtualScrollController.GetVirtualTrackHeight().ToString() + "px; width:" + Parent.VirtualScrollController.GetVirtualTrackWidth().ToString() + "px;");
                    __builder.CloseElement();
                    __builder.AddMarkupContent(32, "\r\n            ");
                    __builder.OpenComponent<SpreadsheetEdit>(33);
                    __builder.CloseComponent();
                    __builder.AddMarkupContent(34, "\r\n            ");
                    __builder.OpenComponent<FormulaListView>(35);
                    __builder.CloseComponent();
                    __builder.AddMarkupContent(36, "\r\n            ");
                    __builder.OpenComponent<SpreadsheetAutofill>(37);
                    __builder.CloseComponent();
                    __builder.AddMarkupContent(38, "\r\n            <div class=\"e-active-cell\"></div>\r\n            ");
                    __builder.OpenComponent<ChartRenderer>(39);
                    __builder.CloseComponent();
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.OpenElement(40, "div");
                    __builder.AddAttribute(41, "class", "e-scrollbar");
                    __builder.OpenElement(42, "div");
                    __builder.AddAttribute(43, "class", "e-scroller");
                    __builder.AddAttribute(44, "style", "width: calc(100% - " + Parent.VirtualScrollController.GetRowHeaderWidth(true) + "); " + Parent.VirtualScrollController.GetRowHeaderWidth(false) + ";");
                    __builder.OpenElement(45, "div");
                    __builder.AddAttribute(46, "class", "e-virtualtrack");
                    // The horizontal scrollbar has its own track, with its width taken from
                    // GetScroller.
                    __builder.AddAttribute(47, "style", "width: " + Parent.VirtualScrollController.GetScroller().ToString() + "px;");
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.AddMarkupContent(48, "\r\n    ");
                    // The dialogs sit outside the main panel, after the scrollbar.
                    __builder.OpenComponent<ShowValidationDialog>(49);
                    __builder.CloseComponent();
                    __builder.AddMarkupContent(50, "\r\n    ");
                    __builder.OpenComponent<FileNameInputDialog>(51);
                    __builder.CloseComponent();
                    __builder.AddMarkupContent(52, "\r\n    ");
                    __builder.OpenComponent<InsertFunctionDialog>(53);
                    __builder.CloseComponent();
                }
            }
        }
    }
}
