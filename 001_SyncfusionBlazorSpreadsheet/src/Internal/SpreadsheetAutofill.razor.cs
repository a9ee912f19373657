/*
 * Shows a drop-down after a fill-handle drag and re-applies the fill to the active worksheet using
 * the option the user picks. The parent spreadsheet drives it through three aggregator events.
 * "UpdateCellTypes" stores the kinds of values found in the source cells, and "ShowAutofillMenu"
 * records the source and fill ranges and preselects an option. "HideAutofillMenu" clears the
 * request state and releases the cloned sheet and format data held by the autofill controller.
 * Picking an item runs the matching XlsIO AutoFill from the source range into the fill range,
 * recalculates that range and raises "ContentRefresh".
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.SplitButtons;
using Syncfusion.XlsIO;
using Syncfusion.XlsIO.Calculate;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// Represents the autofill functionality for the spreadsheet.
    /// </summary>
    public class SpreadsheetAutofill : ComponentBase, IDisposable
    {
        /// <summary>
        /// Renders the autofill options drop-down button and its menu items.
        /// </summary>
        /// <param name="__builder">The render tree builder.</param>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            string cssClass = "e-filloption e-dragfill-ddb";
            // The button always stays in the render tree, and any RequestType other than
            // "AutoFillSeries" only adds the hide class, so the menu component and its state
            // survive between fills.
            if (_parent.RequestType != "AutoFillSeries")
            {
                cssClass += " e-hide";
            }
            __builder.OpenComponent<SfDropDownButton>(0);
            __builder.AddComponentParameter(1, "IconCss", "e-btn-icon e-icons e-dragfill-icon");
            __builder.AddComponentParameter(2, "CssClass", cssClass);
            __builder.AddAttribute(3, "ChildContent", (RenderFragment)(buttonBuilder =>
            {
                buttonBuilder.OpenComponent<DropDownButtonEvents>(4);
                buttonBuilder.AddComponentParameter(5, "ItemSelected", EventCallback.Factory.Create<MenuEventArgs>(this, OnItemSelected));
                buttonBuilder.CloseComponent();
                buttonBuilder.AddMarkupContent(6, "\r\n        ");
                buttonBuilder.OpenComponent<DropDownMenuItems>(7);
                buttonBuilder.AddAttribute(8, "ChildContent", (RenderFragment)(itemsBuilder =>
                {
                    // Item texts are localized, and the same strings identify the chosen item in
                    // OnItemSelected and decide which item is checked, so GetText must return the
                    // same text at each of those points.
                    string copyCells = _parent.Localizer.GetText(SpreadsheetLocaleKeys.CopyCells);
                    string fillSeries = _parent.Localizer.GetText(SpreadsheetLocaleKeys.FillSeries);
                    string fillFormattingOnly = _parent.Localizer.GetText(SpreadsheetLocaleKeys.FillFormattingOnly);
                    string fillWithoutFormatting = _parent.Localizer.GetText(SpreadsheetLocaleKeys.FillWithoutFormatting);

                    itemsBuilder.OpenComponent<DropDownMenuItem>(9);
                    itemsBuilder.AddComponentParameter(10, "Text", copyCells);
                    itemsBuilder.AddComponentParameter(11, "IconCss", GetOptionIconCss(copyCells));
                    itemsBuilder.CloseComponent();
                    itemsBuilder.AddMarkupContent(12, "\r\n            ");
                    itemsBuilder.OpenComponent<DropDownMenuItem>(13);
                    itemsBuilder.AddComponentParameter(14, "Disabled", ShouldDisableFillSeries());
                    itemsBuilder.AddComponentParameter(15, "Text", fillSeries);
                    itemsBuilder.AddComponentParameter(16, "IconCss", GetOptionIconCss(fillSeries));
                    itemsBuilder.CloseComponent();
                    itemsBuilder.AddMarkupContent(17, "\r\n            ");
                    itemsBuilder.OpenComponent<DropDownMenuItem>(18);
                    itemsBuilder.AddComponentParameter(19, "Text", fillFormattingOnly);
                    itemsBuilder.AddComponentParameter(20, "IconCss", GetOptionIconCss(fillFormattingOnly));
                    itemsBuilder.CloseComponent();
                    itemsBuilder.AddMarkupContent(21, "\r\n            ");
                    itemsBuilder.OpenComponent<DropDownMenuItem>(22);
                    itemsBuilder.AddComponentParameter(23, "Text", fillWithoutFormatting);
                    itemsBuilder.AddComponentParameter(24, "IconCss", GetOptionIconCss(fillWithoutFormatting));
                    itemsBuilder.CloseComponent();
                }));
                buttonBuilder.CloseComponent();
            }));
            __builder.CloseComponent();
        }

        private string GetOptionIconCss(string option)
        {
            // The comparison is by localized text, so only the item whose text equals
            // _selectedOption gets the check icon and every other item gets an empty class.
            return _selectedOption == option ? "e-icons e-check" : "";
        }

        [CascadingParameter]
        private SfSpreadsheet _parent { get; set; }

        private string _selectedOption { get; set; }

        private string _dataRange { get; set; }

        private string _fillRange { get; set; }

        private int[]? _copyDataRange { get; set; }

        private int[]? _fillSelectedRange { get; set; }

        private int _sheetIndex { get; set; }

        /// <summary>
        /// Kinds of value in the source cells, supplied by "UpdateCellTypes" and read to pick the
        /// default option and to disable Fill Series; it becomes null after HideMenu or Dispose.
        /// </summary>
        private List<CellType> cellTypes { get; set; } = new List<CellType>();

        /// <summary>
        /// Initializes it's members when the component is initialized.
        /// </summary>
        protected override void OnInitialized()
        {
            base.OnInitialized();
            // Copy Cells is the selection before any menu has been shown.
            _selectedOption = _parent.Localizer.GetText(SpreadsheetLocaleKeys.CopyCells);
            _parent.EventAggregator.Add("UpdateCellTypes", UpdateCellTypes);
            _parent.EventAggregator.Add("ShowAutofillMenu", ShowAutofillMenu);
            _parent.EventAggregator.Add("HideAutofillMenu", HideMenu);
        }

        private void UpdateCellTypes(object args)
        {
            // Arguments of any other type are ignored and the previous list is kept.
            if (args is List<CellType> cellTypesList)
            {
                cellTypes = cellTypesList;
            }
        }

        private void HideMenu(object args)
        {
            _parent.RequestType = "";
            // Cleanup runs only when the cloned sheet, the cell type list and the format data are
            // all present, and the format data is disposed before its reference is dropped.
            if (_parent.AutofillController.ClonedSheet != null && cellTypes != null && _parent.AutofillController.FillRangeFormatData != null)
            {
                _parent.AutofillController.ClonedSheet = null;
                // ShowAutofillMenu dereferences cellTypes, so after this a new "UpdateCellTypes"
                // must arrive before the next "ShowAutofillMenu".
                cellTypes = null;
                _parent.AutofillController.FillRangeFormatData.Dispose();
                _parent.AutofillController.FillRangeFormatData = null;
            }
            // With RequestType now empty, the re-render adds the hide class; InvokeAsync lets the
            // event arrive from outside the renderer's context.
            InvokeAsync(StateHasChanged);
        }

        private bool ShouldDisableFillSeries()
        {
            // Fill Series is disabled only when the source holds nothing but String values, and a
            // null list leaves it enabled.
            return cellTypes != null && cellTypes.Count == 1 && cellTypes.Contains(CellType.String);
        }

        private void ShowAutofillMenu(object args)
        {
            _selectedOption = _parent.Localizer.GetText(SpreadsheetLocaleKeys.CopyCells);
            // args is read late-bound as an object with Item1 to Item5: the sheet-qualified data
            // and fill addresses, two int arrays and the sheet index, and a member of another type
            // fails at runtime binding.
            dynamic data = args;
            _dataRange = data.Item1;
            _fillRange = data.Item2;
            _copyDataRange = data.Item3;
            _fillSelectedRange = data.Item4;
            _sheetIndex = data.Item5;
            // The text after '!' is the cell address, so "Sheet1!A3:A1" gives "A3:A1", which goes
            // through RearrangingSelectedRange before indexing the worksheet; an address without
            // '!' throws here.
            string getValues = _dataRange.Split('!')[1];
            string rearrangedRange = SpreadsheetUtils.RearrangingSelectedRange(getValues);
            var dataRange = _parent.ExcelLibrary.GetActiveWorksheet()[rearrangedRange];
            // Fill Series is preselected when the source spans several rows and holds numbers,
            // mixes numbers with other types, or holds dates or text with numbers. A single row
            // holding only numbers keeps Copy Cells.
            if ((dataRange.LastRow != dataRange.Row && cellTypes.Contains(CellType.Number)) ||
               (cellTypes.Count != 1 && cellTypes.Contains(CellType.Number)) ||
               (cellTypes.Contains(CellType.DateTime) || cellTypes.Contains(CellType.TextWithNumber)))
            {
                _selectedOption = _parent.Localizer.GetText(SpreadsheetLocaleKeys.FillSeries);
            }

            InvokeAsync(StateHasChanged);
        }

        private async Task OnItemSelected(MenuEventArgs args)
        {
            _parent.GetActiveSheet();
            // Stored before the fill runs so the next render checks the picked item.
            _selectedOption = args.Item.Text;
            await _parent.SpinnerRef.ShowAsync();

            var activeWorksheet = _parent.ExcelLibrary.GetActiveWorksheet();

            // Both addresses were stored by ShowAutofillMenu, and the source range is filled into
            // the target range.
            string originalData = _dataRange.Split('!')[1];
            var originalRange = activeWorksheet[SpreadsheetUtils.RearrangingSelectedRange(originalData)];
            string original = _fillRange.Split('!')[1];
            var dataRange = activeWorksheet[SpreadsheetUtils.RearrangingSelectedRange(original)];

            string copyCells = _parent.Localizer.GetText(SpreadsheetLocaleKeys.CopyCells);
            string fillFormattingOnly = _parent.Localizer.GetText(SpreadsheetLocaleKeys.FillFormattingOnly);
            string fillWithoutFormatting = _parent.Localizer.GetText(SpreadsheetLocaleKeys.FillWithoutFormatting);

            // Items are matched by localized text, so any text other than these three, which here
            // means Fill Series, falls through to ExcelAutoFillType.FillSeries.
            if (args.Item.Text == copyCells)
            {
                originalRange.AutoFill(dataRange, ExcelAutoFillType.CopyCells);
            }
            else if (args.Item.Text == fillFormattingOnly)
            {
                // Formatting only: clears the target's formatting, re-imports the values saved in
                // FillRangeFormatData at the target's top-left cell without column headers, then
                // fills the source formatting over them.
                dataRange.Clear(ExcelClearOptions.ClearFormat);
                activeWorksheet.ImportDataTable(_parent.AutofillController.FillRangeFormatData, false, dataRange.Row, dataRange.Column);
                originalRange.AutoFill(dataRange, ExcelAutoFillType.FillFormatting);
            }
            else if (args.Item.Text == fillWithoutFormatting)
            {
                // Without formatting: clears the target's content and format, copies the same
                // address back from ClonedSheet when one exists, then fills without the source
                // formatting.
                dataRange.Clear(ExcelClearOptions.ClearContent | ExcelClearOptions.ClearFormat);
                _parent.AutofillController.ClonedSheet?.Range[dataRange.AddressLocal].CopyTo(dataRange);
                originalRange.AutoFill(dataRange, ExcelAutoFillType.FillWithoutFormatting);
            }
            else
            {
                originalRange.AutoFill(dataRange, ExcelAutoFillType.FillSeries);
            }
            // The refresh covers the target bounds, so formulas in the filled cells are
            // recalculated before "ContentRefresh" redraws them.
            var range = new RangeInfo(dataRange.Row, dataRange.Column, dataRange.LastRow, dataRange.LastColumn);
            activeWorksheet.CalcEngine?.RefreshRange(range);
            _parent.EventAggregator.Notify("ContentRefresh", null);
            // Setting this back to "AutoFillSeries" keeps the button visible so another option can
            // be chosen.
            _parent.RequestType = "AutoFillSeries";
            await _parent.SpinnerRef.HideAsync();
        }

        /// <summary>
        /// Dispose the resources used by this instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose the resources used by this instance.
        /// </summary>
        /// <param name="disposing">Specifies whether to dispose the managed resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The handlers are removed before _parent is cleared, because removal goes through
                // it.
                _parent.EventAggregator.Remove("ShowAutofillMenu", ShowAutofillMenu);
                _parent.EventAggregator.Remove("HideAutofillMenu", HideMenu);
                _parent.EventAggregator.Remove("UpdateCellTypes", UpdateCellTypes);
                _parent = null;
                _selectedOption = null;
                _dataRange = null;
                _fillRange = string.Empty;
                _copyDataRange = null;
                _fillSelectedRange = null;
                cellTypes = null;
            }
        }
    }
}
