/*
 * Renders the formula bar row: a name box combo box, an insert-function button, a textarea that
 * shows the active cell's content, and an expand toggle. Most of the state it reads lives on the
 * parent spreadsheet (ComboBoxVal, NameBoxItems, IsNameRange) and is read again on every render.
 * The bar reacts to parent events that are registered in OnInitialized and removed in Dispose.
 * CellValueChanged carries new cell text into the textarea and keeps the name box in step with
 * whether the selection sits inside a named range. Typing in the textarea only raises
 * formula-suggestion notices, while picking a name box entry selects that named range and calls
 * the script focus function.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Buttons;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// Represents a formula bar for a spreadsheet, allowing users to view and edit cell formulas.
    /// </summary>
    public class SpreadsheetFormulaBar : ComponentBase, IDisposable
    {
        /// <summary>
        /// Holds the cascading parameter.
        /// </summary>
        [CascadingParameter]
        private SfSpreadsheet _parent { get; set; }

        private ElementReference textAreaElement;

        /// <summary>
        /// Per-element extra attributes keyed by the three fixed names used in rendering; the inner
        /// dictionaries start empty and receive their localized title and aria-label entries in
        /// OnInitialized.
        /// </summary>
        private Dictionary<string, Dictionary<string, object>> htmlAttributes = new Dictionary<string, Dictionary<string, object>>
        {
            { "nameBox", new Dictionary<string, object>() },
            { "insertFunction", new Dictionary<string, object>() },
            { "formulaBar", new Dictionary<string, object>() }
        };

        /// <summary>
        /// Text shown in the textarea; it is set on first render and by InvokeStateChange, and
        /// typing never writes back to it.
        /// </summary>
        private string formulaBarTextValue { get; set; }

        /// <summary>
        /// Textarea row count, either 1 (collapsed) or 3 (expanded), as chosen by ExpandClick.
        /// </summary>
        private int formulaInputRows { get; set; } = 1;

        /// <summary>
        /// Gains the e-active-formulabar class in OnInputFocus.
        /// </summary>
        private string formulaBarClass { get; set; } = "e-formula-bar e-css";

        private ElementReference expandElement { get; set; }

        private string expandElementParentClass { get; set; }

        private string expandElementTitle { get; set; }

        private string expandElementAriaLabel { get; set; }

        private bool isExpanded = false;

        /// <summary>
        /// Latest typed text, or the shown value copied in at focus time.
        /// </summary>
        private string result { get; set; }

        /// <summary>
        /// Captured during rendering, so it stays null until the first render; RefreshNameBox
        /// checks for that.
        /// </summary>
        private SfComboBox<string, string> ComboBoxRef { get; set; }

        /// <summary>
        /// Renders nothing at all when the parent hides the formula bar, so all element references
        /// stay unset in that case.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            if (_parent.ShowFormulaBar)
            {
                string panelClass = _parent.EnableRtl ? "e-formula-bar-panel e-rtl" : "e-formula-bar-panel";
                __builder.OpenElement(0, "div");
                // When the bar is collapsed, expandElementParentClass is empty, so only the panel
                // classes take effect.
                __builder.AddAttribute(1, "class", panelClass + " " + expandElementParentClass);

                __builder.OpenComponent<SfComboBox<string, string>>(2);
                __builder.AddComponentParameter(3, "CssClass", "e-name-box");
                __builder.AddComponentParameter(4, "Width", "90px");
                __builder.AddComponentParameter(5, "PopupWidth", "132px");
                __builder.AddComponentParameter(6, "HtmlAttributes", htmlAttributes["nameBox"]);
                __builder.AddComponentParameter(7, "DataSource", (IEnumerable<string>)_parent.NameBoxItems);
                __builder.AddComponentParameter(8, "AllowFiltering", true);
                // Two-way binding to the parent's ComboBoxVal: the parameter, callback and
                // expression must stay together so that edits in the combo write back to the
                // parent.
                __builder.AddComponentParameter(9, "Value", _parent.ComboBoxVal);
                __builder.AddComponentParameter(10, "ValueChanged", EventCallback.Factory.Create<string>(this, new Action<string>(value =>
                {
                    _parent.ComboBoxVal = value;
                })));
                __builder.AddComponentParameter(11, "ValueExpression", (Expression<Func<string>>)(() => _parent.ComboBoxVal));
                __builder.AddAttribute(12, "ChildContent", (RenderFragment)(comboContent =>
                {
                    comboContent.OpenComponent<ComboBoxEvents<string, string>>(13);
                    // Selection changes in the name box are handled by NameBoxValueChanged.
                    comboContent.AddComponentParameter(14, "ValueChange", EventCallback.Factory.Create<ChangeEventArgs<string, string>>(this, new Func<ChangeEventArgs<string, string>, Task>(NameBoxValueChanged)));
                    // Filtering is routed to a handler that cancels it, so typed text does not
                    // narrow the list.
                    comboContent.AddComponentParameter(15, "Filtering", EventCallback.Factory.Create<FilteringEventArgs>(this, new Action<FilteringEventArgs>(Filteringhandler)));
                    comboContent.CloseComponent();
                    comboContent.AddMarkupContent(16, "\r\n            ");
                    comboContent.OpenComponent<ComboBoxTemplates<string>>(17);
                    comboContent.AddAttribute(18, "NoRecordsTemplate", (RenderFragment)(noRecords =>
                    {
                        noRecords.OpenElement(19, "span");
                        noRecords.AddAttribute(20, "class", "norecord");
                        noRecords.AddContent(21, _parent.Localizer.GetText(SpreadsheetLocaleKeys.NoRecords));
                        noRecords.CloseElement();
                    }));
                    comboContent.AddAttribute(22, "FooterTemplate", (RenderFragment)(footer =>
                    {
                        footer.OpenElement(23, "div");
                        footer.AddAttribute(24, "class", "e-name-manager-footer");
                        footer.OpenComponent<SfButton>(25);
                        footer.AddComponentParameter(26, "CssClass", "e-btn e-name-manager-button");
                        // The footer button opens the name manager dialog from inside the name box
                        // popup.
                        footer.AddComponentParameter(27, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(OpenNameManager)));
                        footer.AddAttribute(28, "ChildContent", (RenderFragment)(buttonContent =>
                        {
                            buttonContent.OpenElement(29, "span");
                            buttonContent.AddContent(30, _parent.Localizer.GetText(SpreadsheetLocaleKeys.ManageNames));
                            buttonContent.CloseElement();
                        }));
                        footer.CloseComponent();
                        footer.CloseElement();
                    }));
                    comboContent.CloseComponent();
                }));
                __builder.AddComponentReferenceCapture(31, component => ComboBoxRef = (SfComboBox<string, string>)component);
                __builder.CloseComponent();
                __builder.AddMarkupContent(32, "\r\n        ");

                __builder.OpenComponent<SfButton>(33);
                __builder.AddComponentParameter(34, "CssClass", "e-btn e-css e-flat e-icon-btn e-insert-function");
                __builder.AddComponentParameter(35, "IconCss", "e-btn-icon e-icons");
                __builder.AddComponentParameter(36, "HtmlAttributes", htmlAttributes["insertFunction"]);
                __builder.AddComponentParameter(37, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(OpenInsertFunction)));
                __builder.CloseComponent();
                __builder.AddMarkupContent(38, "\r\n        <div class=\"e-separator\"></div> \r\n        ");

                __builder.OpenElement(39, "textarea");
                __builder.AddAttribute(40, "id", SpreadsheetUtils.GetElementID(_parent, "_formula_input"));
                __builder.AddAttribute(41, "class", formulaBarClass);
                // One-way value: the oninput handler does not store the text here, so a re-render
                // shows formulaBarTextValue again.
                __builder.AddAttribute(42, "value", formulaBarTextValue);
                __builder.AddAttribute(43, "aria-label", "Formula Bar");
                __builder.AddAttribute<FocusEventArgs>(44, "onfocus", EventCallback.Factory.Create<FocusEventArgs>(this, new Action(OnInputFocus)));
                __builder.AddAttribute<ChangeEventArgs>(45, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, new Action<ChangeEventArgs>(OnFormulaInputValue)));
                __builder.AddAttribute(46, "rows", formulaInputRows);
                // The textarea becomes read-only whenever the parent reports a locked range.
                __builder.AddAttribute(47, "readonly", SpreadsheetUtils.IsLockedRange(_parent));
                // Adds the localized title entry that OnInitialized put into the formulaBar
                // dictionary.
                __builder.AddMultipleAttributes(48, htmlAttributes["formulaBar"]);
                __builder.AddElementReferenceCapture(49, reference => textAreaElement = reference);
                __builder.CloseElement();
                __builder.AddMarkupContent(50, "\r\n\r\n        ");

                __builder.OpenElement(51, "span");
                __builder.AddAttribute(52, "class", "e-drop-icon e-icons");
                __builder.AddAttribute(53, "title", expandElementTitle);
                __builder.AddAttribute(54, "role", "button");
                __builder.AddAttribute(55, "tabindex", "-1");
                __builder.AddAttribute(56, "aria-label", expandElementAriaLabel);
                __builder.AddAttribute<MouseEventArgs>(57, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(ExpandClick)));
                __builder.AddElementReferenceCapture(58, reference => expandElement = reference);
                __builder.CloseElement();

                __builder.CloseElement();
            }
        }
        /// <summary>
        /// Registers the three parent event handlers, fills the localized attributes, and seeds the
        /// name box with the active cell address. This must run before the first render reads
        /// htmlAttributes.
        /// </summary>
        protected override void OnInitialized()
        {
            base.OnInitialized();
            _parent?.EventAggregator.Add("CellValueChanged", new Action<object>(InvokeStateChange));
            _parent?.EventAggregator.Add("SheetChanged", new Action<object>(OnSheetChanged));
            _parent?.EventAggregator.Add("RefreshNameBoxCombo", new Action<object>(RefreshNameBox));
            htmlAttributes["nameBox"].Add("title", _parent.Localizer.GetText(SpreadsheetLocaleKeys.NameBox));
            htmlAttributes["nameBox"].Add("aria-label", _parent.Localizer.GetText(SpreadsheetLocaleKeys.NameBox));
            htmlAttributes["insertFunction"].Add("title", _parent.Localizer.GetText(SpreadsheetLocaleKeys.InsertFunction));
            htmlAttributes["formulaBar"].Add("title", _parent.Localizer.GetText(SpreadsheetLocaleKeys.FormulaBar));
            expandElementTitle = _parent.Localizer.GetText(SpreadsheetLocaleKeys.ExpandFormulaBar);
            // The aria-label starts from the collapse text, while the title starts from the expand
            // text; ExpandClick later makes the two equal.
            expandElementAriaLabel = _parent.Localizer.GetText(SpreadsheetLocaleKeys.CollapseFormulaBar);
            _parent.ComboBoxVal = _parent.GetActiveSheet().ActiveCell;
        }

        /// <summary>
        /// After a sheet switch, marks the name box as showing a named range and rebuilds its items
        /// for the new active sheet.
        /// </summary>
        private void OnSheetChanged(object args)
        {
            _parent.IsNameRange = true;
            _parent.NamedRangeController.UpdateNameBoxItems(_parent.GetActiveSheet());
        }

        /// <summary>
        /// Only the first render loads the active cell's value; later updates arrive through
        /// InvokeStateChange.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                await CreatedHandler();
            }
        }

        private async Task CreatedHandler()
        {
            // Reads the active cell's value from the active sheet's range. No re-render is
            // requested here, so the text appears on the next render.
            formulaBarTextValue = _parent.ExcelLibrary.GetRangeOfActiveSheet()[_parent.GetActiveSheet().ActiveCell].Value;
        }

        private void OpenNameManager()
        {
            _parent.OpenNameManagerDialog();
        }

        /// <summary>
        /// Acts only when the chosen entry is in NameBoxItems. If SelectNamedRange returns false,
        /// the combo reverts to the active cell address. On success, and only when the client
        /// allows selection, it updates the ribbon styles, calls the script focus function for the
        /// active cell, and refreshes the footer aggregate if it is shown.
        /// </summary>
        private async Task NameBoxValueChanged(ChangeEventArgs<string,string> args)
        {
            string selectedValue = args.Value;
            var activeSheet = _parent.GetActiveSheet();

            if (_parent.NameBoxItems.Contains(selectedValue))
            {
                if (!_parent.NamedRangeController.SelectNamedRange(selectedValue, activeSheet))
                {
                    // Resetting the bound value makes the name box show the active cell address
                    // again instead of the entry that could not be selected.
                    _parent.ComboBoxVal = activeSheet.ActiveCell;
                    return;
                }
                else if (_parent.GetClientOption().isSelectionAllowed)
                {
                    _parent.EventAggregator.Notify("ReflectCellStyleInRibbon", null);
                    await _parent.InvokeMethod("sfBlazor.Spreadsheet.focus", _parent.DataId, null, _parent.GetActiveSheet().ActiveCell, null);
                    if (_parent.ShowAggregate)
                    {
                        // Passes the active sheet's selected range, which SelectNamedRange has
                        // just changed, as the data for the aggregate update.
                        _parent.EventAggregator.Notify("UpdateFooterAggregate", _parent.Spreadsheets[_parent.ActiveSheet].SelectedRange);
                    }
                }
            }
        }

        /// <summary>
        /// Responds to RefreshNameBoxCombo by reloading the combo data and focusing the active cell
        /// again. It does nothing before the combo has been captured.
        /// </summary>
        private void RefreshNameBox(object args)
        {
            if(ComboBoxRef != null)
            {
                ComboBoxRef.RefreshDataAsync();
                _parent.InvokeMethod("sfBlazor.Spreadsheet.focus", _parent.DataId, null, _parent.GetActiveSheet().ActiveCell, null);
            }

        }

        private void Filteringhandler(FilteringEventArgs args)
        {
            // Cancelling every filtering request keeps the full name list in the popup.
            args.Cancel = true;
        }

        private void OpenInsertFunction()
        {
            // While an image overlay is active, the insert-function button does nothing.
            if (!_parent.ImageController.IsOverlayActive)
            {
                _parent.EventAggregator.Notify("InsertFunctionDialog", "OpenInsertfunctionDialog");
            }
        }

        /// <summary>
        /// Stores the typed text and asks for formula suggestions only for text that begins with
        /// "=". For example, "=SU" raises ShowFormulaSuggestions, while "SU", an empty string or a
        /// null value do not. When editing is disabled, nothing is stored.
        /// </summary>
        private void OnFormulaInputValue(ChangeEventArgs args)
        {
            if (!_parent.AllowEditing)
            {
                return;
            }
            result = args.Value?.ToString();
            if (!string.IsNullOrEmpty(result) && result.StartsWith("="))
            {
                _parent.EventAggregator.Notify("ShowFormulaSuggestions", result);
            }
        }

        private void OnInputFocus()
        {
            // Replaces the class string outright, adding the active marker to the base classes.
            formulaBarClass = "e-formula-bar e-css e-active-formulabar";
            result = formulaBarTextValue;
            // Passes the negation of the current edit flag, so the ribbon and footer state is
            // toggled according to whether an edit is already in progress.
            _parent.EditController.RibbonAndFooterStatechange(!_parent.EditController.IsEdit);
        }

        /// <summary>
        /// Receives CellValueChanged data, which is either a (string, bool) tuple whose first item
        /// becomes the text or any other object whose ToString is used (null gives null). It then
        /// clears the pending edited value, syncs the name box and flushes a pending
        /// data-validation value.
        /// </summary>
        internal void InvokeStateChange(object args)
        {
            var sheet = _parent.GetActiveSheet();
            if (args is ValueTuple<string, bool> tuple)
            {
                string argValue = tuple.Item1;
                if (tuple.Item2)
                {
                    formulaBarTextValue = string.Empty;
                }
                // The first tuple item is the text that ends up shown, whatever the second item
                // is.
                formulaBarTextValue = argValue;
            }
            else
            {
                formulaBarTextValue = args?.ToString();
            }
            _parent.EditController.EditedValue = null;
            // Checks whether the current selection lies in a named range, and if so returns that
            // range's address for the name box.
            bool isInNamedRange = _parent.NamedRangeController.IsSelectionInNamedRange(sheet.SelectedRange, sheet, out string namedRangeAddress);

            // Only a mismatch changes the name box. If the combo is marked as a named range but
            // the selection is outside one, it shows the active cell. If it is not marked but the
            // selection is inside one, it shows the range address. Any other case leaves the name
            // box unchanged.
            if (_parent.IsNameRange && !isInNamedRange)
            {
                _parent.ComboBoxVal = sheet.ActiveCell;
            }
            else if (!_parent.IsNameRange & isInNamedRange)
            {
                _parent.ComboBoxVal = namedRangeAddress;
            }
            // When data validation has stored a previous cell, raises CellStateChanged for that
            // cell's range, then clears both the flag and the stored address so that the notice is
            // sent only once.
            if (_parent.DataValidationController.isPreviousValue)
            {
                _parent.EventAggregator.Notify("CellStateChanged", _parent.ExcelLibrary.GetRangeOfActiveSheet()[_parent.DataValidationController.PreviousValue]);
                _parent.DataValidationController.isPreviousValue = false;
                _parent.DataValidationController.PreviousValue = null;
            }

            // Uses InvokeAsync because this handler can run from parent events outside the
            // component's render context.
            InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Toggles between collapsed and expanded. For example, going from collapsed to expanded
        /// sets the parent class to e-expanded, sets 3 rows, and changes both the title and
        /// aria-label to the collapse text. It then calls the script toggleFormulaBar function.
        /// </summary>
        private async void ExpandClick()
        {
            isExpanded = !isExpanded;
            expandElementParentClass = isExpanded ? "e-expanded" : string.Empty;
            formulaInputRows = isExpanded ? 3 : 1;
            expandElementTitle = isExpanded
                ? _parent.Localizer.GetText(SpreadsheetLocaleKeys.CollapseFormulaBar)
                : _parent.Localizer.GetText(SpreadsheetLocaleKeys.ExpandFormulaBar);
            expandElementAriaLabel = expandElementTitle;
            await _parent.InvokeMethod("sfBlazor.Spreadsheet.toggleFormulaBar", _parent.DataId);
        }

        /// <summary>
        /// Dispose the spreadsheet formula bar component.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose the spreadsheet formula bar component.
        /// </summary>
        /// <param name="disposing">A boolean value indicating whether to dispose managed and unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Unsubscribes the three handlers registered in OnInitialized, then drops the
            // references to the parent, the combo and the attributes. Any later render would fail
            // on the null fields.
            if (disposing)
            {
                _parent?.EventAggregator.Remove("CellValueChanged", new Action<object>(InvokeStateChange));
                _parent?.EventAggregator.Remove("SheetChanged", new Action<object>(OnSheetChanged));
                _parent?.EventAggregator.Remove("RefreshNameBoxCombo", new Action<object>(RefreshNameBox));
                _parent = null;
                ComboBoxRef = null;
                htmlAttributes = null;
            }
        }
    }
}
