/*
 * Renders the bottom strip of the spreadsheet: an add-sheet button, a drop-down that lists every
 * sheet, a scrollable tab strip with one tab per sheet, a selection aggregate button and a modal
 * rename dialog. Four lists are kept in the same order, index for index: Parent.Spreadsheets, the
 * XlsIO Worksheets collection, and the local _sheetTabs and _dropDownItems. Every insert, delete,
 * duplicate, hide, show, move and rename therefore edits them together, between
 * Parent.TriggerActionBegin and TriggerActionComplete, and then calls UpdateUIAfterContentChange,
 * which resets scrolling and notifies other parts through Parent.EventAggregator. Selection
 * changes arrive as "UpdateFooterAggregate" events. ShowFooterAggregate then classifies and parses
 * each non-empty cell, stores the count, sum, average, minimum and maximum, and Format renders
 * them using the active cell's number format.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.SplitButtons;
using Syncfusion.XlsIO;
using Syncfusion.XlsIO.FormatParser;
using Syncfusion.XlsIO.Implementation;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using BeforeCloseEventArgs = Syncfusion.Blazor.Popups.BeforeCloseEventArgs;
using BeforeOpenCloseMenuEventArgs = Syncfusion.Blazor.SplitButtons.BeforeOpenCloseMenuEventArgs;
using CloseEventArgs = Syncfusion.Blazor.Popups.CloseEventArgs;
using DragEventArgs = Syncfusion.Blazor.Navigations.DragEventArgs;
using MenuEventArgs = Syncfusion.Blazor.SplitButtons.MenuEventArgs;
using SelectEventArgs = Syncfusion.Blazor.Navigations.SelectEventArgs;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// This component handles the sheet tab panel.
    /// </summary>
    public class SpreadsheetFooter : ComponentBase, IDisposable
    {
        /// <summary>
        /// Reference captured when the tab strip renders. It stays null until ShowSheetTabs is true
        /// and _sheetTabs is non-null at render time. The rename, hide, show, move and state-change
        /// paths read its Items and SelectedItem, so they depend on the strip having rendered at
        /// least once.
        /// </summary>
        private SfTab _tabInstance;

        /// <summary>
        /// Reference to the rename dialog, captured only while _isDivElementNeeded keeps the dialog
        /// in the render tree. CloseEdit hides it through this reference and DialogClosed disposes
        /// it.
        /// </summary>
        private SfDialog _dialogInstance;

        /// <summary>
        /// Gets or set the value indicating whether the workbook is protected.
        /// </summary>
        private bool IsWorkbookProtected { get; set; }

        /// <summary>
        /// Specifies the SfSpreadsheet parent object.
        /// </summary>
        [CascadingParameter]
        private SfSpreadsheet Parent { get; set; }

        /// <summary>
        /// Renders the sheet tab panel, the footer aggregate and the rename dialog.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The tab panel, the sheet list and the aggregate button all live inside this block,
            // so turning off ShowSheetTabs also hides the selection aggregate. The rename dialog
            // is rendered outside the block.
            if (Parent.ShowSheetTabs)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", Parent.EnableRtl ? "e-sheet-tab-panel e-rtl" : "e-sheet-tab-panel");

                builder.OpenComponent<SfButton>(2);
                builder.AddComponentParameter(3, "CssClass", "e-add-sheet-tab e-btn e-css e-flat e-icon-btn");
                builder.AddComponentParameter(4, "Title", "Add Sheet");
                // Adding sheets is blocked while a cell is being edited, while the workbook is
                // protected (HandleWorkbookProtectionChanged keeps that flag current) and when the
                // parent disallows inserts.
                builder.AddComponentParameter(5, "Disabled", Parent.EditController.IsEdit || IsWorkbookProtected || !Parent.AllowInsert);
                builder.AddComponentParameter(6, "IconCss", "e-icons e-plus");
                builder.AddComponentParameter(7, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, InsertSheetTab));
                builder.CloseComponent();

                builder.OpenComponent<SfDropDownButton>(9);
                builder.AddComponentParameter(10, "CssClass", "e-sheets-list e-flat e-caret-hide e-icon-btn");
                builder.AddComponentParameter(11, "Title", "List All Sheets");
                builder.AddComponentParameter(12, "IconCss", "e-btn-icon e-icons");
                // Each entry's position matches the sheet's index in Parent.Spreadsheets.
                // ItemSelected relies on that match when it turns a clicked entry back into a
                // sheet index with IndexOf.
                builder.AddComponentParameter(13, "Items", _dropDownItems);
                builder.AddAttribute(14, "ChildContent", (RenderFragment)(listBuilder =>
                {
                    listBuilder.OpenComponent<DropDownButtonEvents>(15);
                    listBuilder.AddComponentParameter(16, "ItemSelected", EventCallback.Factory.Create<MenuEventArgs>(this, ItemSelected));
                    listBuilder.CloseComponent();
                }));
                builder.CloseComponent();

                if (_sheetTabs != null)
                {
                    builder.OpenComponent<SfTab>(17);
                    builder.AddComponentParameter(18, "CssClass", "e-sheet-tab");
                    builder.AddComponentParameter(19, "OverflowMode", OverflowMode.Scrollable);
                    // _activeSheetTab is written by every sheet-changing path, so each re-render
                    // pushes the current sheet into the tab strip's selection.
                    builder.AddComponentParameter(20, "SelectedItem", _activeSheetTab);
                    // Tab reordering by drag is allowed only while cell protection is off. Drops
                    // are handled by OnDrag.
                    builder.AddComponentParameter(21, "AllowDragAndDrop", !Parent.WorkBook.IsCellProtection);
                    builder.AddComponentParameter(22, "ScrollStep", 250);
                    builder.AddAttribute(23, "ChildContent", (RenderFragment)(tabBuilder =>
                    {
                        tabBuilder.OpenComponent<TabAnimationSettings>(24);
                        tabBuilder.AddAttribute(25, "ChildContent", (RenderFragment)(animationBuilder =>
                        {
                            animationBuilder.OpenComponent<TabAnimationPrevious>(26);
                            animationBuilder.AddComponentParameter(27, "Effect", AnimationEffect.None);
                            animationBuilder.CloseComponent();
                            animationBuilder.OpenComponent<TabAnimationNext>(29);
                            animationBuilder.AddComponentParameter(30, "Effect", AnimationEffect.None);
                            animationBuilder.CloseComponent();
                        }));
                        tabBuilder.CloseComponent();

                        tabBuilder.OpenComponent<TabEvents>(32);
                        tabBuilder.AddComponentParameter(33, "Dragged", EventCallback.Factory.Create<DragEventArgs>(this, OnDrag));
                        tabBuilder.AddComponentParameter(34, "Selected", EventCallback.Factory.Create<SelectEventArgs>(this, OnSelect));
                        tabBuilder.CloseComponent();

                        tabBuilder.OpenComponent<TabItems>(36);
                        tabBuilder.AddAttribute(37, "ChildContent", (RenderFragment)(itemsBuilder =>
                        {
                            // Tab i is paired with Parent.Spreadsheets[i], so _sheetTabs must
                            // never hold more entries than the model. Hidden sheets keep their tab
                            // but receive the e-hidden class, which keeps tab positions aligned
                            // with sheet indexes.
                            for (int i = 0; i < _sheetTabs.Count; i++)
                            {
                                var tab = _sheetTabs[i];
                                var sheet = Parent.Spreadsheets[i];
                                itemsBuilder.OpenComponent<TabItem>(38);
                                itemsBuilder.AddComponentParameter(39, "ID", tab.ID);
                                itemsBuilder.AddComponentParameter(40, "TabIndex", tab.TabIndex);
                                itemsBuilder.AddComponentParameter(41, "Header", tab.Header);
                                itemsBuilder.AddComponentParameter(42, "Content", tab.Content);
                                itemsBuilder.AddComponentParameter(43, "CssClass", sheet.State == "Visible" ? string.Empty : "e-hidden");
                                itemsBuilder.CloseComponent();
                            }
                        }));
                        tabBuilder.CloseComponent();
                    }));
                    builder.AddComponentReferenceCapture(44, value => _tabInstance = (SfTab)value);
                    builder.CloseComponent();
                }

                // IsVisible is true only after ShowFooterAggregate has seen at least two non-empty
                // cells in the selection.
                if (IsVisible)
                {
                    builder.OpenComponent<SfDropDownButton>(45);
                    builder.AddComponentParameter(46, "CssClass", IconCssClass);
                    builder.AddComponentParameter(47, "Content", Content);
                    builder.AddComponentParameter(48, "Items", AggregateItems);
                    builder.AddAttribute(49, "ChildContent", (RenderFragment)(aggregateBuilder =>
                    {
                        aggregateBuilder.OpenComponent<DropDownButtonEvents>(50);
                        aggregateBuilder.AddComponentParameter(51, "ItemSelected", EventCallback.Factory.Create<MenuEventArgs>(this, OnAggregateItemSelect));
                        // The open and close callbacks keep _isDropDownOpen current.
                        // HandleFooterAggregate uses it to delay hiding the aggregate until the
                        // menu closes.
                        aggregateBuilder.AddComponentParameter(52, "OnOpen", EventCallback.Factory.Create<BeforeOpenCloseMenuEventArgs>(this, DropDownMenuItemOpen));
                        aggregateBuilder.AddComponentParameter(53, "OnClose", EventCallback.Factory.Create<BeforeOpenCloseMenuEventArgs>(this, DropDownMenuItemClose));
                        aggregateBuilder.CloseComponent();
                    }));
                    builder.CloseComponent();
                }

                builder.CloseElement();
            }

            // The dialog exists in the render tree only while _isDivElementNeeded is true.
            // RenameSheetTab sets the flag, and CloseEdit or the VisibleChanged callback clears
            // it, which removes the component again.
            if (_isDivElementNeeded)
            {
                builder.OpenComponent<SfDialog>(54);
                builder.AddComponentParameter(55, "CssClass", "e-edit-dialog");
                builder.AddComponentParameter(56, "AllowDragging", true);
                builder.AddComponentParameter(57, "ShowCloseIcon", true);
                builder.AddComponentParameter(58, "IsModal", true);
                builder.AddComponentParameter(59, "CloseOnEscape", true);
                builder.AddComponentParameter(60, "Width", "330px");
                builder.AddComponentParameter(61, "Visible", _isDivElementNeeded);
                builder.AddComponentParameter(62, "VisibleChanged", EventCallback.Factory.Create<bool>(this, (bool value) =>
                {
                    _isDivElementNeeded = value;
                }));
                builder.AddAttribute(63, "ChildContent", (RenderFragment)(dialogBuilder =>
                {
                    dialogBuilder.OpenComponent<DialogPositionData>(64);
                    dialogBuilder.AddComponentParameter(65, "X", "center");
                    dialogBuilder.AddComponentParameter(66, "Y", "center");
                    dialogBuilder.CloseComponent();

                    dialogBuilder.OpenComponent<DialogAnimationSettings>(68);
                    dialogBuilder.AddComponentParameter(69, "Effect", DialogEffect.None);
                    dialogBuilder.CloseComponent();

                    dialogBuilder.OpenComponent<DialogEvents>(71);
                    dialogBuilder.AddComponentParameter(72, "OnClose", EventCallback.Factory.Create<BeforeCloseEventArgs>(this, async (BeforeCloseEventArgs args) =>
                    {
                        // Only closes reported as user interactions, such as the close icon or
                        // Escape, route through CloseEdit here. The Update and Cancel buttons call
                        // EndEdit or CloseEdit directly.
                        if (args.IsInteracted)
                        {
                            await CloseEdit();
                        }
                    }));
                    dialogBuilder.AddComponentParameter(73, "Closed", EventCallback.Factory.Create<CloseEventArgs>(this, DialogClosed));
                    dialogBuilder.CloseComponent();

                    dialogBuilder.OpenComponent<DialogTemplates>(75);
                    dialogBuilder.AddAttribute(76, "Header", (RenderFragment)(headerBuilder =>
                    {
                        headerBuilder.OpenElement(77, "div");
                        headerBuilder.AddContent(78, _localizer.GetText(SpreadsheetLocaleKeys.RenameSheet));
                        headerBuilder.CloseElement();
                    }));
                    dialogBuilder.AddAttribute(79, "Content", (RenderFragment)(contentBuilder =>
                    {
                        contentBuilder.OpenComponent<EditForm>(80);
                        // _editContext wraps _editorModel. OnInput calls NotifyFieldChanged on it
                        // so the DataAnnotationsValidator re-checks the field that changed.
                        contentBuilder.AddComponentParameter(81, "EditContext", _editContext);
                        contentBuilder.AddAttribute(82, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
                        {
                            formBuilder.OpenComponent<DataAnnotationsValidator>(83);
                            formBuilder.CloseComponent();

                            formBuilder.OpenElement(85, "div");
                            formBuilder.AddAttribute(86, "class", "form-field");
                            formBuilder.OpenElement(87, "label");
                            formBuilder.AddAttribute(88, "for", "Rename");
                            formBuilder.AddContent(89, _localizer.GetText(SpreadsheetLocaleKeys.RenameSheetTo));
                            formBuilder.AddContent(90, ":");
                            formBuilder.CloseElement();

                            formBuilder.OpenComponent<SfTextBox>(92);
                            formBuilder.AddComponentParameter(93, "ID", "Rename");
                            formBuilder.AddComponentParameter(94, "Placeholder", _localizer.GetText(SpreadsheetLocaleKeys.EnterName));
                            formBuilder.AddComponentParameter(95, "Value", _renameValue);
                            formBuilder.AddComponentParameter(96, "Input", EventCallback.Factory.Create<InputEventArgs>(this, OnInput));
                            formBuilder.CloseComponent();

                            // Each message is rendered only while its model property is non-null.
                            // OnInput fills the property that matches the failed check and clears
                            // the others, so normally one message shows at a time.
                            if (_editorModel.Compare != null)
                            {
                                formBuilder.OpenComponent<ValidationMessage<string>>(97);
                                formBuilder.AddComponentParameter(98, "For", (System.Linq.Expressions.Expression<Func<string>>)(() => _editorModel.Compare));
                                formBuilder.CloseComponent();
                            }

                            if (_editorModel.Name != null)
                            {
                                formBuilder.OpenComponent<ValidationMessage<string>>(99);
                                formBuilder.AddComponentParameter(100, "For", (System.Linq.Expressions.Expression<Func<string>>)(() => _editorModel.Name));
                                formBuilder.CloseComponent();
                            }

                            if (_editorModel.InvalidChars != null)
                            {
                                formBuilder.OpenComponent<ValidationMessage<string>>(101);
                                formBuilder.AddComponentParameter(102, "For", (System.Linq.Expressions.Expression<Func<string>>)(() => _editorModel.InvalidChars));
                                formBuilder.CloseComponent();
                            }

                            formBuilder.CloseElement();
                        }));
                        contentBuilder.CloseComponent();
                    }));
                    dialogBuilder.AddAttribute(103, "FooterTemplate", (RenderFragment)(footerBuilder =>
                    {
                        footerBuilder.OpenComponent<SfButton>(104);
                        footerBuilder.AddComponentParameter(105, "CssClass", "e-control e-btn e-lib e-primary e-flat");
                        footerBuilder.AddComponentParameter(106, "Content", _localizer.GetText(SpreadsheetLocaleKeys.Update));
                        // EndEdit applies the name held in _renameValue. The button stays disabled
                        // whenever OnInput rejected the latest text.
                        footerBuilder.AddComponentParameter(107, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, EndEdit));
                        footerBuilder.AddComponentParameter(108, "Disabled", _isButtonDisabled);
                        footerBuilder.AddComponentParameter(109, "DisabledChanged", EventCallback.Factory.Create<bool>(this, (bool value) =>
                        {
                            _isButtonDisabled = value;
                        }));
                        footerBuilder.CloseComponent();

                        footerBuilder.OpenComponent<SfButton>(111);
                        footerBuilder.AddComponentParameter(112, "CssClass", "e-control e-btn e-lib e-flat");
                        footerBuilder.AddComponentParameter(113, "Content", _localizer.GetText(SpreadsheetLocaleKeys.Cancel));
                        footerBuilder.AddComponentParameter(114, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseEdit));
                        footerBuilder.CloseComponent();
                    }));
                    dialogBuilder.CloseComponent();
                }));
                builder.AddComponentReferenceCapture(115, value => _dialogInstance = (SfDialog)value);
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// Called when initialization is complete.
        /// </summary>
        protected override async void OnInitialized()
        {
            _localizer = Parent.Localizer;
            // The tab and menu lists are built from Parent.Spreadsheets before any event
            // subscriptions, so the first render already shows every sheet.
            UpdateFooterTabItems(null);
            AddEventHandlers();
            // These two subscriptions, together with those in AddEventHandlers, are matched one
            // for one by the Remove calls in Dispose.
            Parent.EventAggregator.Add("UpdateFooterAggregate", HandleFooterAggregate);
            Parent.EventAggregator.Add("UpdateFooterTabItems", UpdateFooterTabItems);
        }

        private List<TabItem> _sheetTabs = new List<TabItem>();

        private List<DropDownMenuItem> _dropDownItems = new List<DropDownMenuItem>();

        /// <summary>
        /// Rebuilds the tab and menu lists from scratch, using new List instances, from
        /// Parent.Spreadsheets, and takes the parent's ActiveSheet as the selected tab. It also
        /// creates a fresh EditContext over the current editor model and recomputes
        /// _addedSheetCount, so the next default name continues after the highest existing
        /// "SheetN".
        /// </summary>
        private void UpdateFooterTabItems(object args)
        {
            _sheetTabs = new List<TabItem>();
            _dropDownItems = new List<DropDownMenuItem>();
            _activeSheetTab = Parent.ActiveSheet;
            var (tabItems, dropDownItems) = GetSheetTabItems();
            _editContext = new EditContext(_editorModel);
            _sheetTabs.AddRange(tabItems);
            _dropDownItems.AddRange(dropDownItems);
            // Asks the client script to hide the selection elements, passing the parent's current
            // client options.
            Parent?.InvokeMethod("sfBlazor.Spreadsheet.hideSelectionElements", Parent.DataId, Parent.GetClientOption());
            InitializeAddedSheetCount();
        }

        /// <summary>
        /// Refreshes the tab strip once the ribbon reports it was created. The work is marshalled
        /// through InvokeAsync onto the component's dispatcher and is skipped if the strip has not
        /// rendered yet.
        /// </summary>
        private void OnRibbonCreated(object args)
        {
            InvokeAsync(async () =>
            {
                if (_tabInstance != null)
                {
                    await _tabInstance.RefreshAsync();
                }
            });
        }

        /// <summary>
        /// Scans sheet names for the highest N in "SheetN". The "Sheet" prefix match ignores case,
        /// and the rest must parse as an integer. For example, "Sheet2", "sheet7" and "Data" give
        /// 7, while a bare "Sheet" fails to parse and is skipped. Because int.TryParse accepts
        /// leading white space by default, "Sheet 3" counts as 3.
        /// </summary>
        private void InitializeAddedSheetCount()
        {
            var maxExistingSheetNumber = 0;
            if (Parent?.Spreadsheets != null)
            {
                foreach (var sheet in Parent.Spreadsheets)
                {
                    if (sheet.Name.StartsWith("Sheet", StringComparison.OrdinalIgnoreCase) &&
                        int.TryParse(sheet.Name.AsSpan(5), out int sheetNumber))
                    {
                        maxExistingSheetNumber = Math.Max(maxExistingSheetNumber, sheetNumber);
                    }
                }
            }

            _addedSheetCount = maxExistingSheetNumber;
        }

        private void AddEventHandlers()
        {
            // "FooterComponentUpdate" carries sheet actions from other parts of the spreadsheet,
            // "SwitchTab" and "RefreshTab" carry a target sheet index, and
            // "WorkbookProtectionChanged" carries a bool.
            Parent?.EventAggregator.Add("FooterComponentUpdate", InvokeStateChange);
            Parent?.EventAggregator.Add("SwitchTab", SwitchSheetTab);
            Parent?.EventAggregator.Add("RefreshTab", RefreshSheetTabs);
            Parent?.EventAggregator.Add("WorkbookProtectionChanged", HandleWorkbookProtectionChanged);
            Parent?.EventAggregator.Add("RibbonCreated", OnRibbonCreated);
        }

        /// <summary>
        /// Highest number N seen in a "SheetN" name. GetNextSheetName starts searching at N+1, and
        /// every insert keeps the value at least as high as any inserted "SheetN".
        /// </summary>
        private int _addedSheetCount;
        /// <summary>
        /// Tab that was active when the rename dialog was opened.
        /// </summary>
        private TabItem _currentTabItem;
        /// <summary>
        /// When true, the rename dialog is rendered and shown. Setting it false removes the dialog
        /// component from the tree.
        /// </summary>
        private bool _isDivElementNeeded;
        /// <summary>
        /// Text currently in the rename box. It is seeded with the sheet's current name and
        /// replaced on every keystroke by OnInput.
        /// </summary>
        private string _renameValue;
        private bool _isButtonDisabled;
        private EditorModel _editorModel = new EditorModel();
        private ISyncfusionStringLocalizer _localizer;
        private EditContext _editContext;
        /// <summary>
        /// Index bound to the tab strip's SelectedItem on each render.
        /// </summary>
        private int _activeSheetTab;

        /// <summary>
        /// Validation model for the rename box. Each property carries one rule, and OnInput copies
        /// the typed text into the property whose rule the text breaks so that its message appears.
        /// </summary>
        private class EditorModel
        {
            [Required(ErrorMessage = "There's already a sheet with that name. Try another.")]
            public string Compare { get; set; }

            [Required(ErrorMessage = "Sheet name cannot be blank.")]
            [MaxLength(30, ErrorMessage = "Sheet name cannot exceed 30 characters.")]
            public string Name { get; set; }

            /// <summary>
            /// The negative lookahead matches only strings that contain none of the six characters
            /// [ ] * \ / ? anywhere.
            /// </summary>
            [RegularExpression(@"^(?!.*[\[\]\*\\\/\?]).*$", ErrorMessage = "Sheet name cannot contain any of the following characters: [ ] * \\ / ?")]
            public string InvalidChars { get; set; }
        }

        /// <summary>
        /// Applies the rename, then closes the dialog. If the RenameSheet action is refused,
        /// UpdateTabAndDropdownItems has already closed the dialog and returns without changes.
        /// </summary>
        private async Task EndEdit()
        {
            await UpdateTabAndDropdownItems();
            await CloseEdit();
        }

        /// <summary>
        /// Writes _renameValue into four places at the ActiveSheet index: the tab header, the menu
        /// entry, the Sheet model and the active XlsIO worksheet. It then rewrites named ranges
        /// that refer to the old name and pushes updated client options. The old name is taken from
        /// the tab header before that header is overwritten.
        /// </summary>
        private async Task UpdateTabAndDropdownItems()
        {
            if (!Parent.TriggerActionBegin("RenameSheet"))
            {
                await CloseEdit();
                return;
            }

            var oldSheetName = _tabInstance.Items[Parent.ActiveSheet].Header.Text;
            var newSheetName = _renameValue;

            _tabInstance.Items[Parent.ActiveSheet].Header.Text = _renameValue;
            _dropDownItems[Parent.ActiveSheet].Text = _renameValue;
            Parent.Spreadsheets[Parent.ActiveSheet].Name = _renameValue;
            var workBook = Parent.ExcelLibrary.GetActiveWorksheet();
            var sheets = Parent.WorkBook.Worksheets;

            ((ITabSheet)workBook).Name = _renameValue;

            // Must run with the old name captured above. Named-range scopes and references are
            // matched against that old text and rewritten to the new one.
            UpdateNamedRangesAfterSheetRename(oldSheetName, newSheetName);

            await Parent.InvokeMethod("sfBlazor.Spreadsheet.updateOptions", Parent.DataId, Parent.GetClientOption(), false, false, null, false).ConfigureAwait(false);

            Parent.TriggerActionComplete("RenameSheet");
        }

        /// <summary>
        /// Rewrites every named range tied to the renamed sheet, then refreshes the name box for
        /// the active sheet. For example, renaming "Sheet1" to "Sales" turns scope "Sheet1" into
        /// "Sales" and range "Sheet1!A1:B2" into "Sales!A1:B2". Both the scope comparison and the
        /// replacement are ordinal and case-sensitive.
        /// </summary>
        private void UpdateNamedRangesAfterSheetRename(string oldSheetName, string newSheetName)
        {
            foreach (var namedRange in Parent.NamedRanges)
            {
                var range = namedRange.Range;

                if (namedRange.Scope == oldSheetName)
                {
                    namedRange.Scope = newSheetName;
                }

                if (namedRange.Range.Contains(oldSheetName + "!"))
                {
                    range = namedRange.Range.Replace(oldSheetName + "!", newSheetName + "!");
                    namedRange.Range = range;
                }
            }

            Parent.NamedRangeController.UpdateNameBoxItems(Parent.GetActiveSheet());
        }

        private async Task CloseEdit()
        {
            // The dialog is hidden first and only then dropped from the render tree, so its close
            // runs while the component still exists.
            await _dialogInstance.HideAsync();
            _isDivElementNeeded = false;
        }

        /// <summary>
        /// Validates the rename text on every keystroke. The checks run in a fixed order (empty,
        /// duplicate, longer than 30, forbidden characters), and the first failure wins and
        /// disables Update. Only text that passes all four checks clears the model and enables the
        /// button.
        /// </summary>
        private void OnInput(InputEventArgs args)
        {
            _renameValue = args.Value;

            if (string.IsNullOrEmpty(_renameValue))
            {
                _editContext.NotifyFieldChanged(FieldIdentifier.Create(() => _editorModel.Name));
                _editorModel.Name = _renameValue;
                _editorModel.Compare = null;
                _editorModel.InvalidChars = null;
                _isButtonDisabled = true;
                return;
            }

            // A duplicate is any other sheet whose name matches, ignoring case. The active sheet's
            // own name is exempt, so renaming "Sheet1" to "SHEET1" passes this check, while
            // "sheet2" fails when a sheet named "Sheet2" exists.
            if (!Parent.Spreadsheets[Parent.ActiveSheet].Name.Equals(_renameValue, StringComparison.OrdinalIgnoreCase) && Parent.Spreadsheets.Any(e => e.Name.Equals(_renameValue, StringComparison.OrdinalIgnoreCase))
            )
            {
                _editContext.NotifyFieldChanged(FieldIdentifier.Create(() => _editorModel.Compare));
                _editorModel.Name = null;
                _editorModel.InvalidChars = null;
                _editorModel.Compare = _renameValue;
                _isButtonDisabled = true;
                return;
            }

            // The same 30-character limit is declared on EditorModel.Name and applied to names
            // returned by the WorksheetAdding handler during insert.
            if (_renameValue.Length > 30)
            {
                _editorModel.Name = _renameValue;
                _editorModel.Compare = null;
                _editorModel.InvalidChars = null;
                _isButtonDisabled = true;
                _editContext.NotifyFieldChanged(FieldIdentifier.Create(() => _editorModel.Name));
                return;
            }

            // Matches text that contains at least one of [ ] * \ / ? anywhere. It is the
            // complement of the pattern on EditorModel.InvalidChars.
            var invalidChars = @".*[\[\]\*\\\/\?].*";

            if (Regex.IsMatch(_renameValue, invalidChars))
            {
                _editorModel.InvalidChars = _renameValue;
                _editContext.NotifyFieldChanged(FieldIdentifier.Create(() => _editorModel.InvalidChars));
                _isButtonDisabled = true;
                return;
            }

            _editorModel.Name = null;
            _editorModel.Compare = null;
            _editorModel.InvalidChars = null;
            _isButtonDisabled = false;
        }

        private void DialogClosed(CloseEventArgs args)
        {
            // Runs after the dialog's close has finished. By then CloseEdit or the VisibleChanged
            // callback has set _isDivElementNeeded to false.
            _dialogInstance.Dispose();
        }

        /// <summary>
        /// Dispatcher for "FooterComponentUpdate". A plain string names an action on the active
        /// sheet, such as "Insert", "Delete", "Hide", "Duplicate" or "Rename". Any other non-null
        /// object is read by reflection, using an "Operation" property plus optional index, count
        /// and name properties. The component re-renders after every call.
        /// </summary>
        private void InvokeStateChange(object args)
        {
            if (args is string)
            {
                var state = (string)args;
                // The check mark is removed from the tab strip's selected entry before the action
                // runs. Insert, delete, hide and duplicate each place it again through
                // UpdateDropDownItems, and Rename puts it back on the active sheet.
                _dropDownItems[_tabInstance.SelectedItem].IconCss = string.Empty;
                switch (state)
                {
                    case "Insert":
                        InsertSheetTab().GetAwaiter();
                        break;
                    case "Delete":
                        DeleteSheetTab(Parent.ActiveSheet).GetAwaiter();
                        break;
                    case "Hide":
                        HideSheetTab().GetAwaiter();
                        break;
                    case "Duplicate":
                        DuplicateSheetTab(Parent.ActiveSheet).GetAwaiter();
                        break;
                    case "Rename":
                        _dropDownItems[Parent.ActiveSheet].IconCss = "e-check-tick e-icons";
                        RenameSheetTab().GetAwaiter();
                        break;
                }
            }
            else if (args != null)
            {
                // Properties are matched by exact name, so an object such as new { Operation =
                // "Insert", StartIndex = 2, SheetsToInsert = 3 } inserts three sheets at positions
                // 2, 3 and 4.
                var argType = args.GetType();
                var properties = argType.GetProperties();
                var operation = properties.FirstOrDefault(p => p.Name == "Operation")?.GetValue(args) as string;

                if (operation != null)
                {
                    switch (operation)
                    {
                        case "Insert":
                            // A missing StartIndex means just after the active sheet, and a
                            // missing SheetsToInsert means one sheet. A missing SheetName lets
                            // each inserted sheet take the next "SheetN" name.
                            var startIndex = (int?)properties.FirstOrDefault(p => p.Name == "StartIndex")?.GetValue(args) ?? (Parent.ActiveSheet + 1);
                            var sheetsToInsert = (int?)properties.FirstOrDefault(p => p.Name == "SheetsToInsert")?.GetValue(args) ?? 1;
                            var sheetName = properties.FirstOrDefault(p => p.Name == "SheetName")?.GetValue(args) as string;
                            InsertSheetTabInternal(startIndex, sheetsToInsert, sheetName).GetAwaiter();
                            break;
                        case "Delete":
                            var sheetIndex = (int?)properties.FirstOrDefault(p => p.Name == "SheetIndex")?.GetValue(args) ?? Parent.ActiveSheet;
                            DeleteSheetTab(sheetIndex).GetAwaiter();
                            break;
                        case "Duplicate":
                            var duplicateIndex = (int?)properties.FirstOrDefault(p => p.Name == "SheetIndex")?.GetValue(args) ?? Parent.ActiveSheet;
                            DuplicateSheetTab(duplicateIndex).GetAwaiter();
                            break;
                        case "Move":
                            var sourceIndex = (int?)properties.FirstOrDefault(p => p.Name == "SourceIndex")?.GetValue(args);
                            var destinationIndex = (int?)properties.FirstOrDefault(p => p.Name == "DestinationIndex")?.GetValue(args);
                            // A move needs both SourceIndex and DestinationIndex. If either is
                            // missing, nothing happens. MoveSheetTab also ignores equal or
                            // out-of-range indexes.
                            if (sourceIndex.HasValue && destinationIndex.HasValue)
                            {
                                MoveSheetTab(sourceIndex.Value, destinationIndex.Value).GetAwaiter();
                                _activeSheetTab = destinationIndex.Value;
                            }

                            break;
                    }
                }
            }

            InvokeAsync(() => StateHasChanged());
        }

        private async Task ItemRender(MenuEventArgs args)
        {
            var index = _dropDownItems.IndexOf(args.Item);
            if (Parent.Spreadsheets[index].State == "Hidden")
            {
                args.Item.HtmlAttributes = new Dictionary<string, object>
                {
                    { "class", "e-hide" },
                };
            }
        }

        /// <summary>
        /// Handles a tab dropped after a drag. The menu order is updated first, then the sheet
        /// model and workbook order, and finally the content area is reset to show the now-active
        /// sheet.
        /// </summary>
        private async Task OnDrag(DragEventArgs args)
        {
            if (args != null)
            {
                UpdateDropdownOrder(args);
                UpdateSheetOrder(args);
                await NotifyContentChangeAsync();
            }

            await Task.CompletedTask;
        }

        /// <summary>
        /// Moves the dragged sheet's menu entry to the drop position. The entry is found by its
        /// text, which works because sheet names are unique. It is replaced at args.Index by a new
        /// entry that carries the check mark, and the tick is first cleared from the old active
        /// entry.
        /// </summary>
        private void UpdateDropdownOrder(DragEventArgs args)
        {
            _dropDownItems[Parent.ActiveSheet].IconCss = string.Empty;
            var draggedItem = _dropDownItems.Find(e => e.Text == args.DraggedItem.Header.Text);
            if (draggedItem != null)
            {
                _dropDownItems.Remove(draggedItem);
            }

            _dropDownItems.Insert(args.Index, new DropDownMenuItem { Text = args.DraggedItem.Header.Text });
            _dropDownItems[args.Index].IconCss = "e-check-tick e-icons";
        }

        /// <summary>
        /// Cancels the tab strip's own reordering and reorders Parent.Spreadsheets and the XlsIO
        /// worksheets itself, then rebuilds _sheetTabs from the result. If MoveSheet is refused,
        /// the drop is cancelled and the sheet list is left unchanged.
        /// </summary>
        private void UpdateSheetOrder(DragEventArgs args)
        {
            if (!Parent.TriggerActionBegin("MoveSheet"))
            {
                args.Cancel = true;
                _dropDownItems = GetSheetTabItems().DropDownItems;
                return;
            }

            args.Cancel = true;
            var sheet = Parent.Spreadsheets.Find(e => e.Name == args.DraggedItem.Header.Text);
            var index = Parent.Spreadsheets.FindIndex(e => e.Name == args.DraggedItem.Header.Text);
            var actualIndex = args.Index;

            // Starting at the drop position, skips forward past hidden sheets. For example, with
            // S1, S2 (hidden), S3, S4 and S4 dropped at 1, actualIndex becomes 2. Removing S4 and
            // inserting it at 2 gives S1, S2, S4, S3, and the active sheet becomes 2.
            while (actualIndex < Parent.Spreadsheets.Count && Parent.Spreadsheets[actualIndex].State == "Hidden")
            {
                actualIndex++;
            }

            Parent.Spreadsheets.RemoveAt(index);

            if (args.Index > 0 && sheet != null)
            {
                var insertIndex = actualIndex;
                Parent.Spreadsheets.Insert(insertIndex, sheet);
                // Catches the case where skipping hidden sheets put the sheet back where it
                // started. For example, with S1, S2 (hidden), S3 and S3 dropped at 1, S3 lands at
                // index 2 again. It is then reinserted at index 1, giving S1, S3, S2, and
                // ActiveSheet becomes 1.
                if (Parent.Spreadsheets.FindIndex(e => e.Name == args.DraggedItem.Header.Text) == index)
                {
                    Parent.Spreadsheets.RemoveAt(index);
                    Parent.Spreadsheets.Insert(args.Index, sheet);

                    Parent.ActiveSheet = args.Index;
                    _activeSheetTab = insertIndex;
                }
                else
                {
                    _activeSheetTab = insertIndex;
                    Parent.ActiveSheet = insertIndex;
                }
            }
            else if (sheet != null)
            {
                // A drop at position 0 places the sheet first, with no hidden-sheet skipping.
                Parent.Spreadsheets.Insert(args.Index, sheet);
                _activeSheetTab = args.Index;
                Parent.ActiveSheet = args.Index;
            }

            // `index` is the sheet's position before the move, and Parent.ActiveSheet now holds
            // its final position. Moving that worksheet keeps the XlsIO order equal to
            // Parent.Spreadsheets.
            Parent.WorkBook.Worksheets[index].Move(Parent.ActiveSheet);

            _sheetTabs.Clear();
            // Both lists are rebuilt from the reordered model, so menu entries follow the sheets'
            // final positions.
            var (tabItems, dropDownItems) = GetSheetTabItems();
            _sheetTabs = tabItems;
            _dropDownItems = dropDownItems;
            Parent.TriggerActionComplete("MoveSheet");
        }

        /// <summary>
        /// Switches to the tab the user selected. GoToSheet maps the tab to a sheet index and moves
        /// the menu tick. The client then receives the sheet's hidden rows, the active cell's value
        /// is sent to "CellValueChanged" listeners and the ribbon styles are refreshed.
        /// IsSheetSwitch stays true while images are re-rendered for the new sheet.
        /// </summary>
        private async Task OnSelect(SelectEventArgs args)
        {
            if (args != null)
            {
                await GoToSheet(args);
                Parent.ImageController.IsSheetSwitch = true;
                _activeSheetTab = args.SelectedIndex;
                var activeSheet = Parent.GetActiveSheet();
                await Parent.InvokeMethod("sfBlazor.Spreadsheet.updateHiddenRows", Parent.DataId, activeSheet.HiddenRows, true);
                var value = Parent.ExcelLibrary.GetRangeOfActiveSheet()[Parent.GetActiveSheet().ActiveCell].Value;
                Parent.IsNameRange = true;
                Parent.EventAggregator.Notify("CellValueChanged", value);
                Parent.EventAggregator.Notify("ReflectCellStyleInRibbon", null);
                await NotifyContentChangeAsync();
                await Parent.ImageController.RenderImagesOnSheetSwitch(false).ConfigureAwait(false);
                Parent.ImageController.IsSheetSwitch = false;
            }

            await Task.CompletedTask;
        }

        /// <summary>
        /// Resets the virtual scroll state to the top-left: no translation, column indexes 1 to 40
        /// and row indexes 1 to 50. It then notifies the content area (with the sheet name),
        /// sheet-change listeners (with the index) and protection settings, and finally calls
        /// ModelChanged with "Footer", which matches RequestType.
        /// </summary>
        private async Task NotifyContentChangeAsync()
        {
            await Parent.InvokeMethod("sfBlazor.Spreadsheet.hideSelectionElements", Parent.DataId, Parent.GetClientOption());
            Parent.RequestType = "Footer";
            Parent.VirtualScrollController.TranslateX = 0;
            Parent.VirtualScrollController.TranslateY = 0;
            Parent.VirtualScrollController.StartColumnIndex = 1;
            Parent.VirtualScrollController.EndColumnIndex = 40;
            Parent.VirtualScrollController.RowStartIndex = 1;
            Parent.VirtualScrollController.RowEndIndex = 50;
            Parent.EventAggregator.Notify("ContentStateChange", Parent.Spreadsheets[Parent.ActiveSheet].Name);
            Parent.EventAggregator.Notify("SheetChanged", Parent.ActiveSheet);
            Parent.EventAggregator.Notify("ResetProtectionSettings", null);
            await Parent.ModelChanged("Footer");
        }

        /// <summary>
        /// Handles "SwitchTab", whose argument must be a boxed int sheet index. Because names are
        /// unique, comparing names skips the switch exactly when the target is already the active
        /// sheet.
        /// </summary>
        private void SwitchSheetTab(object args)
        {
            if (Parent.Spreadsheets[Parent.ActiveSheet].Name != Parent.Spreadsheets[(int)args].Name)
            {
                UpdateSheetTab((int)args).GetAwaiter();
            }
        }

        /// <summary>
        /// Handles "RefreshTab": makes the given index the active sheet and rebuilds both lists
        /// from the model. Arguments that are not an int are ignored.
        /// </summary>
        private void RefreshSheetTabs(object args)
        {
            if (args is int)
            {
                int index = (int)args;
                _sheetTabs.Clear();
                _dropDownItems.Clear();
                Parent.ActiveSheet = index;
                _activeSheetTab = index;
                var (tabItems, dropDownItems) = GetSheetTabItems();
                _sheetTabs = tabItems;
                _dropDownItems.AddRange(dropDownItems);
                InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Builds a tab and a menu entry for each sheet, in model order. Tab IDs are the positions
        /// as strings ("0", "1", ...), and GoToSheet uses them to find tabs again. Only the active
        /// sheet's entry gets the check mark, and hidden sheets' entries get the e-hide class. A
        /// null or empty sheet list yields two empty lists.
        /// </summary>
        private (List<TabItem> TabItems, List<DropDownMenuItem> DropDownItems) GetSheetTabItems()
        {
            if (Parent?.Spreadsheets == null || Parent.Spreadsheets.Count == 0)
            {
                return (new List<TabItem>(), new List<DropDownMenuItem>());
            }

            var count = Parent.Spreadsheets.Count;
            var tabItems = new List<TabItem>(count);
            var dropDownItems = new List<DropDownMenuItem>(count);

            for (int i = 0; i < count; i++)
            {
                var sheet = Parent.Spreadsheets[i];
                var isVisible = sheet.State == "Visible";
                var isActiveTab = i == Parent.ActiveSheet;

                tabItems.Add(new TabItem
                {
                    ID = i.ToString(),
                    Header = new TabHeader { Text = sheet.Name },
                    Content = string.Empty,
                    TabIndex = 0,
                });

                dropDownItems.Add(new DropDownMenuItem
                {
                    Text = sheet.Name,
                    IconCss = isActiveTab ? "e-check-tick e-icons" : string.Empty,
                    HtmlAttributes = new Dictionary<string, object>(1) { { "class", isVisible ? string.Empty : "e-hide" } },
                });
            }

            return (tabItems, dropDownItems);
        }

        /// <summary>
        /// Returns the first "SheetN" name, starting at _addedSheetCount + 1, that no sheet uses
        /// (ignoring case), and stores N as the new count. For example, with a count of 3 and an
        /// existing "Sheet4", it returns "Sheet5" and the count becomes 5. The count advances even
        /// if the WorksheetAdding handler later cancels the insert.
        /// </summary>
        private string GetNextSheetName()
        {
            int nextSheetNumber = _addedSheetCount + 1;

            while (Parent.Spreadsheets.Any(sheet => sheet.Name.Equals($"Sheet{nextSheetNumber}", StringComparison.OrdinalIgnoreCase)))
            {
                nextSheetNumber++;
            }

            _addedSheetCount = nextSheetNumber;
            return $"Sheet{nextSheetNumber}";
        }

        private async Task InsertSheetTab()
        {
            // The Add Sheet button inserts one sheet with a default name right after the active
            // sheet.
            await InsertSheetTabInternal(Parent.ActiveSheet + 1, 1, null);
        }

        /// <summary>
        /// Returns the requested name when no sheet has it, ignoring case. Otherwise it returns a
        /// numbered variant from GetUniqueSheetName, for example "Data (2)" when "Data" already
        /// exists.
        /// </summary>
        private string EnsureUniqueSheetName(string requestedName)
        {
            bool conflicts(string name) => Parent.Spreadsheets.Any(sheet => sheet.Name.Equals(name, StringComparison.OrdinalIgnoreCase));

            if (!conflicts(requestedName))
            {
                return requestedName;
            }

            return GetUniqueSheetName(requestedName);
        }

        /// <summary>
        /// Inserts one or more sheets. Each candidate passes through the WorksheetAdding callback,
        /// which may rename it, move it or cancel it. Accepted sheets are added at the same index
        /// to the menu, the tabs, the model and the XlsIO workbook. After the loop, the last
        /// inserted sheet becomes active, the UI is refreshed and its hidden-row state is reset.
        /// Zero or negative counts and a null Parent return before any action event is raised.
        /// </summary>
        private async Task InsertSheetTabInternal(int startIndex, int sheetsToInsert, string sheetName = null)
        {
            if (sheetsToInsert <= 0 || Parent == null)
            {
                return;
            }

            if (!Parent.TriggerActionBegin("InsertSheet"))
            {
                return;
            }

            // Both tick positions are cleared, the parent's active sheet and the tab strip's
            // selection, each after a bounds check. UpdateUIAfterContentChange then places one
            // tick on the new sheet.
            if (Parent.ActiveSheet >= 0 && Parent.ActiveSheet < _dropDownItems.Count)
            {
                _dropDownItems[Parent.ActiveSheet].IconCss = string.Empty;
            }

            if (_tabInstance?.SelectedItem >= 0 && _tabInstance.SelectedItem < _dropDownItems.Count)
            {
                _dropDownItems[_tabInstance.SelectedItem].IconCss = string.Empty;
            }

            int lastInsertedIndex = -1;

            for (int i = 0; i < sheetsToInsert; i++)
            {
                string defaultName = sheetName ?? GetNextSheetName();
                // The index is clamped to the current sheet count, which grows with each insert.
                // For example, a start index of 10 with three sheets appends at 3, then 4, and so
                // on. Consecutive inserts therefore land one after another.
                int currentIndex = Math.Clamp(startIndex + i, 0, Parent.Spreadsheets.Count);

                var args = new WorksheetAddingEventArgs
                {
                    Name = defaultName,
                    Index = currentIndex,
                    Cancel = false
                };

                await Parent.WorksheetAdding.InvokeAsync(args);

                // A cancelled candidate or a name longer than 30 characters skips only that sheet.
                // The remaining iterations still run.
                if (args.Cancel || (args.Name?.Length ?? 0) > 30)
                {
                    continue;
                }

                int insertIndex = Math.Clamp(args.Index, 0, Parent.Spreadsheets.Count);
                // A blank name from the handler falls back to the default name unchanged. Any
                // other name is made unique, so inserting two sheets named "X" yields "X" and then
                // "X (2)".
                string finalName = string.IsNullOrWhiteSpace(args.Name) ? defaultName : EnsureUniqueSheetName(args.Name);

                // The tab ID is the sheet count before this insert, for example "3" when three
                // sheets exist. DeleteSheetTab later renumbers the IDs to positions.
                var tabItem = new TabItem
                {
                    ID = Parent.Spreadsheets.Count.ToString(),
                    Header = new TabHeader { Text = finalName },
                    Content = string.Empty,
                    TabIndex = 0,
                };

                var newDropDownItem = new DropDownMenuItem { Text = finalName };
                var newSheet = new Sheet { Name = finalName, State = "Visible" };

                _dropDownItems.Insert(insertIndex, newDropDownItem);
                _sheetTabs.Insert(insertIndex, tabItem);
                _activeSheetTab = insertIndex;
                Parent.Spreadsheets.Insert(insertIndex, newSheet);

                var sheets = Parent.WorkBook.Worksheets;
                // Create appends the worksheet at the end, and Move places it at insertIndex so
                // the XlsIO order matches Parent.Spreadsheets.
                sheets.Create(finalName).Move(insertIndex);

                var sheet = sheets[insertIndex];
                // The new sheet is set up like an opened or duplicated one: its calculation engine
                // is switched on (formulas entered there are calculated) and its used range counts
                // contents only.
                SpreadsheetUtils.EnableCalculations(sheet);

                lastInsertedIndex = insertIndex;

                // Keeps _addedSheetCount ahead of any "SheetN" the handler chose. For example, a
                // sheet named "Sheet12" raises the count to 12, so the next default name is at
                // least "Sheet13".
                if (finalName.StartsWith("Sheet", StringComparison.OrdinalIgnoreCase) && int.TryParse(finalName.AsSpan(5), out int sheetNumberVal))
                {
                    _addedSheetCount = Math.Max(_addedSheetCount, sheetNumberVal);
                }
            }

            if (lastInsertedIndex >= 0)
            {
                Parent.ActiveSheet = lastInsertedIndex;
                await UpdateUIAfterContentChange();

                var activeSheet = Parent.GetActiveSheet();
                if (activeSheet != null)
                {
                    var value = Parent.ExcelLibrary.GetRangeOfActiveSheet()[activeSheet.ActiveCell].Value;
                    Parent.IsNameRange = true;
                    Parent.EventAggregator.Notify("CellValueChanged", value);
                    Parent.EventAggregator.Notify("ReflectCellStyleInRibbon", null);
                    await Parent.InvokeMethod("sfBlazor.Spreadsheet.focusActiveCellInSheet", Parent.DataId, activeSheet.ActiveCell);
                }

                // A new sheet has no hidden rows. A list of RowCount false values is sent to the
                // client and also stored on the sheet.
                await Parent.InvokeMethod(
                    "sfBlazor.Spreadsheet.updateHiddenRows",
                    Parent.DataId,
                    new List<bool>(new bool[Parent.GetActiveSheet().RowCount]));
                Parent.GetActiveSheet().HiddenRows = new List<bool>(new bool[Parent.GetActiveSheet().RowCount]);
            }

            Parent.TriggerActionComplete("InsertSheet");
        }

        /// <summary>
        /// Deletes one sheet, but never the last remaining one. The sheet is removed at the same
        /// index from all four lists, the active index is clamped, tab IDs are renumbered to
        /// positions, and named ranges tied to the sheet are dropped. Both undo and redo stacks are
        /// cleared before the UI is refreshed.
        /// </summary>
        private async Task DeleteSheetTab(int sheetIndex)
        {
            if (Parent.Spreadsheets.Count > 1)
            {
                if (!Parent.TriggerActionBegin("DeleteSheet"))
                {
                    return;
                }

                var sheetName = Parent.Spreadsheets[sheetIndex].Name;
                _dropDownItems.RemoveAt(sheetIndex);
                _sheetTabs.RemoveAt(sheetIndex);
                Parent.Spreadsheets.RemoveAt(sheetIndex);
                Parent.WorkBook.Worksheets.Remove(sheetIndex);

                // The active index is pulled back to the last sheet when it would fall past the
                // end. For example, with three sheets, deleting index 2 while it is active makes
                // index 1 active.
                if (Parent.ActiveSheet >= Parent.Spreadsheets.Count)
                {
                    Parent.ActiveSheet = Parent.Spreadsheets.Count - 1;
                }

                _activeSheetTab = Parent.ActiveSheet;

                // IDs are renumbered "0", "1", ... to match positions again. GoToSheet looks tabs
                // up by these IDs.
                for (int index = 0; index < _sheetTabs.Count; index++)
                {
                    _sheetTabs[index].ID = index + string.Empty;
                }

                await DeleteNamedRangesForSheet(sheetName);
                Parent.HistoryManagerModule.UndoStack.Clear();
                Parent.HistoryManagerModule.RedoStack.Clear();
                // Listeners are told the history changed so undo and redo controls reflect the
                // now-empty stacks.
                Parent.EventAggregator.Notify("ModifyUndoRedoState", null);

                await UpdateUIAfterContentChange();
                Parent.TriggerActionComplete("DeleteSheet");
            }
        }

        /// <summary>
        /// Removes two groups of named ranges. The first is those scoped to the sheet. The second
        /// is workbook-scoped ones whose range text contains "SheetName!", for example a workbook
        /// name pointing at "Sheet2!A1:A5" when Sheet2 is deleted. Both groups are copied to a list
        /// first, so deleting does not change the collection being enumerated.
        /// </summary>
        private async Task DeleteNamedRangesForSheet(string sheetName)
        {
            var namedRangesToDelete = Parent.NamedRanges
                .Where(nr => nr.Scope == sheetName)
                .ToList();

            var workbookNamedRanges = Parent.NamedRanges
                .Where(nr => nr.Scope == "Workbook" && nr.Range.Contains(sheetName + "!"))
                .ToList();

            namedRangesToDelete.AddRange(workbookNamedRanges);

            foreach (var namedRange in namedRangesToDelete)
            {
                Parent.NamedRangeController.DeleteNamedRange(namedRange, Parent.GetActiveSheet());
            }
        }

        /// <summary>
        /// Hides the active sheet. Its menu entry loses the tick and gets e-hide, the model and
        /// XlsIO visibility become Hidden and the tab is hidden. The tab strip's resulting
        /// SelectedItem then becomes the active sheet. The previous index is passed on so only
        /// those two menu entries change their tick.
        /// </summary>
        private async Task HideSheetTab()
        {
            int previousActiveSheet = Parent.ActiveSheet;
            if (!Parent.TriggerActionBegin("HideSheet"))
            {
                return;
            }
            _dropDownItems[Parent.ActiveSheet].IconCss = string.Empty;
            _dropDownItems[Parent.ActiveSheet].HtmlAttributes = new Dictionary<string, object>()
            {
                { "class", "e-hide" },
            };
            Parent.Spreadsheets[Parent.ActiveSheet].State = "Hidden";

            ((ITabSheet)Parent.ExcelLibrary.GetActiveWorksheet()).Visibility = WorksheetVisibility.Hidden;
            await _tabInstance.HideTabAsync(Parent.ActiveSheet, true);

            Parent.ActiveSheet = _tabInstance.SelectedItem;

            _activeSheetTab = _tabInstance.SelectedItem;

            var sheet = Parent.GetActiveSheet();
            var selectedRange = sheet.SelectedRange;

            // The content refresh runs only when the new sheet's selected range is not inside a
            // named range, as reported by IsSelectionInNamedRange.
            if (!Parent.NamedRangeController.IsSelectionInNamedRange(selectedRange, sheet, out _))
            {
                await UpdateUIAfterContentChange(previousActiveSheet);
            }

            Parent.TriggerActionComplete("HideSheet");
        }

        /// <summary>
        /// Copies a sheet and places the copy directly after the original under a unique "Name (n)"
        /// name. The copy's worksheet-level names are registered as named ranges scoped to it,
        /// chart titles are copied from the source charts and charts are reloaded. The copy then
        /// becomes the active sheet.
        /// </summary>
        private async Task DuplicateSheetTab(int sheetIndex)
        {
            if (!Parent.TriggerActionBegin("DuplicateSheet"))
            {
                return;
            }

            var originalSheet = Parent.Spreadsheets[sheetIndex];
            var originalXlSheet = Parent.WorkBook.Worksheets[sheetIndex];
            // For example, "Sales" becomes "Sales (2)", and copying "Sales (2)" while "Sales" and
            // "Sales (2)" exist gives "Sales (3)".
            string baseName = GetUniqueSheetName(originalSheet.Name);
            var clonedSheet = Sheet.CloneSheet(originalSheet);
            clonedSheet.Name = baseName;
            clonedSheet.ID = Parent.Spreadsheets.Count;

            int newSheetIndex = sheetIndex + 1;
            Parent.Spreadsheets.Insert(newSheetIndex, clonedSheet);
            // AddCopy appends the worksheet copy, Move places it at newSheetIndex, and the cast to
            // ITabSheet lets the copy take the unique name.
            Parent.WorkBook.Worksheets.AddCopy(originalXlSheet).Move(newSheetIndex);
            ((ITabSheet)Parent.WorkBook.Worksheets[newSheetIndex]).Name = baseName;
            var duplicatedSheet = Parent.WorkBook.Worksheets[newSheetIndex];
            SpreadsheetUtils.EnableCalculations(duplicatedSheet);

            var dropDownItem = new DropDownMenuItem { Text = baseName };
            var tabItem = new TabItem
            {
                Header = new TabHeader { Text = baseName },
                Content = string.Empty,
                TabIndex = 0,
                ID = (Parent.Spreadsheets.Count - 1).ToString(),
            };

            _dropDownItems.Insert(newSheetIndex, dropDownItem);
            _sheetTabs.Insert(newSheetIndex, tabItem);

            Parent.ActiveSheet = newSheetIndex;
            _activeSheetTab = newSheetIndex;

            // Only names whose RefersToRange has an address are added to Parent.NamedRanges. They
            // are scoped to the copy's new name.
            foreach (IName namedRange in Parent.WorkBook.Worksheets[newSheetIndex].Names)
            {
                if (namedRange.RefersToRange?.Address != null)
                {
                    var namedRangeInfo = new NamedRangeInfo
                    {
                        Name = namedRange.Name,
                        Range = namedRange.RefersToRange.Address,
                        Scope = Parent.WorkBook.Worksheets[newSheetIndex].Name
                    };
                    Parent.NamedRanges.Add(namedRangeInfo);
                }
            }

            // IsSheetSwitch stays true while charts load and the UI refreshes, and is cleared at
            // the end.
            Parent.ImageController.IsSheetSwitch = true;
            var count = duplicatedSheet.Charts.Count;

            if (count > 0)
            {
                for (int index = 0; index < count; index++)
                {
                    // Charts are paired by position between the source sheet and its copy. Each
                    // copy takes the source's HasTitle, and its title text is taken only when a
                    // title exists.
                    var chart = originalXlSheet.Charts[index];
                    var kvp = duplicatedSheet.Charts[index];
                    kvp.HasTitle = chart.HasTitle;
                    kvp.ChartTitle = chart.HasTitle ? chart.ChartTitle : string.Empty;
                }

                Parent.ChartController.LoadChartAsync(null);
            }

            await UpdateUIAfterContentChange();
            Parent.ImageController.IsSheetSwitch = false;
            Parent.TriggerActionComplete("DuplicateSheet");
        }

        /// <summary>
        /// Moves a sheet to a new position. Equal indexes and indexes outside the sheet list are
        /// ignored. The move updates the model, the XlsIO workbook, the tab strip (remove and
        /// re-add) and the menu, and the moved sheet becomes active. For example, A, B, C with a
        /// move from 0 to 2 gives B, C, A, and the active sheet is 2.
        /// </summary>
        private async Task MoveSheetTab(int sourceIndex, int destinationIndex)
        {
            if (sourceIndex != destinationIndex && sourceIndex >= 0 && sourceIndex < Parent.Spreadsheets.Count && destinationIndex >= 0 && destinationIndex < Parent.Spreadsheets.Count)
            {
                if (!Parent.TriggerActionBegin("MoveSheet"))
                {
                    return;
                }

                var sheetToMove = Parent.Spreadsheets[sourceIndex];
                var workbookSheetToMove = Parent.WorkBook.Worksheets[sourceIndex];
                Parent.Spreadsheets.RemoveAt(sourceIndex);
                Parent.Spreadsheets.Insert(destinationIndex, sheetToMove);
                workbookSheetToMove.Move(destinationIndex);

                var tabItem = _tabInstance.Items[sourceIndex];
                await _tabInstance.RemoveTab(sourceIndex);
                await _tabInstance.AddTab([tabItem], destinationIndex);

                var dropDownItem = _dropDownItems[sourceIndex];
                _dropDownItems.RemoveAt(sourceIndex);
                _dropDownItems.Insert(destinationIndex, dropDownItem);

                var sheetTab = _sheetTabs[sourceIndex];
                _sheetTabs.RemoveAt(sourceIndex);
                _sheetTabs.Insert(destinationIndex, sheetTab);

                Parent.ActiveSheet = destinationIndex;
                await UpdateUIAfterContentChange();
                Parent.TriggerActionComplete("MoveSheet");
            }
        }

        /// <summary>
        /// Opens the rename dialog. The text box is seeded with the active tab's current header,
        /// and the flag adds the dialog to the next render.
        /// </summary>
        private async Task RenameSheetTab()
        {
            _currentTabItem = _tabInstance.Items[Parent.ActiveSheet];
            _renameValue = _currentTabItem.Header.Text;
            _editorModel.Name = null;
            _editorModel.Compare = null;
            _editorModel.InvalidChars = null;
            _isButtonDisabled = false;
            _isDivElementNeeded = true;
        }

        /// <summary>
        /// Removes a trailing " (n)" to get the base name. Each sheet whose name starts with that
        /// base scores 1 if it equals the base, otherwise the number in its last parentheses, or 0
        /// when there is none. The result is the base plus " (highest + 1)". For example, with
        /// "Sheet1" and "Sheet1 (2)", it returns "Sheet1 (3)". "Sheet10" also starts with "Sheet1"
        /// but has no parentheses, so it scores 0.
        /// </summary>
        private string GetUniqueSheetName(string originalName)
        {
            var baseName = Regex.Replace(originalName, @" \(\d+\)$", "");
            var index = (Parent.Spreadsheets.Where(s => s.Name.StartsWith(baseName)).Select(s =>
            {
                if (s.Name == baseName)
                {
                    return 1;
                }

                return int.TryParse(s.Name.Split(new[] { '(', ')' }).ElementAtOrDefault(s.Name.Split(new[] { '(', ')' }).Length - 2), out int num) ? num : 0;
            }).DefaultIfEmpty(1).Max());
            return $"{baseName} ({index + 1})";
        }

        /// <summary>
        /// Handles a click in the sheet list. The clicked entry's position is its sheet index, and
        /// positions outside the sheet list are ignored. A hidden sheet is shown only while the
        /// workbook is unprotected. A visible sheet is always switched to through the same
        /// ShowSheetTab path.
        /// </summary>
        private async Task ItemSelected(MenuEventArgs args)
        {
            if (args != null)
            {
                int dropDownItem = _dropDownItems.IndexOf(args.Item);
                if (dropDownItem < 0 || dropDownItem >= Parent.Spreadsheets.Count)
                {
                    return;
                }

                if (!IsWorkbookProtected || Parent.Spreadsheets[dropDownItem].State != "Hidden")
                {
                    // The e-hide class is replaced on the clicked entry so the sheet shows as
                    // visible in the list again.
                    if (Parent.Spreadsheets[dropDownItem].State == "Hidden")
                    {
                        args.Item.HtmlAttributes = new Dictionary<string, object>
                        {
                            { "class", " " },
                        };
                    }

                    await ShowSheetTab(dropDownItem);
                }
            }
        }

        /// <summary>
        /// Makes a sheet visible and active. The tab is un-hidden, and the Visible state is set on
        /// the model, on the tab item and on the worksheet returned by GetActiveWorksheet, which is
        /// fetched after ActiveSheet is set. The previous index is passed on so only the old and
        /// new ticks change.
        /// </summary>
        private async Task ShowSheetTab(int dropDownItem)
        {
            if (!Parent.TriggerActionBegin("ShowSheet"))
            {
                return;
            }

            int previousIndex = Parent.ActiveSheet;
            await _tabInstance.HideTabAsync(dropDownItem, false);
            Parent.ActiveSheet = dropDownItem;
            Parent.Spreadsheets[dropDownItem].State = "Visible";
            _sheetTabs[dropDownItem].Visible = true;

            ((ITabSheet)Parent.ExcelLibrary.GetActiveWorksheet()).Visibility = WorksheetVisibility.Visible;
            _activeSheetTab = dropDownItem;
            await UpdateUIAfterContentChange(previousIndex);
            Parent.TriggerActionComplete("ShowSheet");
        }

        private void RemoveSheet()
        {
            Parent.Spreadsheets.RemoveAt(Parent.ActiveSheet);
        }

        /// <summary>
        /// Makes the given sheet active for "SwitchTab", refreshes the content using the previous
        /// index to move the tick, then re-renders the tab strip.
        /// </summary>
        private async Task UpdateSheetTab(int currentIndex)
        {
            var previousActiveSheet = Parent.ActiveSheet;
            Parent.ActiveSheet = currentIndex;
            _activeSheetTab = currentIndex;
            await UpdateUIAfterContentChange(previousActiveSheet);
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// The tab strip's SelectedIndex counts only tabs whose Visible is true, so it is mapped
        /// back through the tab ID. For example, with tab IDs "0", "1" (not visible) and "2",
        /// SelectedIndex 1 picks ID "2" and ActiveSheet becomes 2. Indexes outside the visible list
        /// leave everything unchanged.
        /// </summary>
        private async Task GoToSheet(SelectEventArgs args)
        {
            if (!args.IsInteracted)
            {
                // Selections made by code rather than by the user ask the tab strip not to take
                // focus.
                args.PreventFocus = true;
            }

            var visibleTabs = _sheetTabs.Where(tab => tab.Visible).ToList();

            if (args.SelectedIndex < 0 || args.SelectedIndex >= visibleTabs.Count)
            {
                return;
            }

            string selectedTabID = visibleTabs[args.SelectedIndex].ID;
            Parent.ActiveSheet = _sheetTabs.FindIndex(tab => tab.ID == selectedTabID);
            await UpdateDropDownItems(args.SelectedIndex, args.PreviousIndex);
        }

        /// <summary>
        /// With a previous index, only two entries change: the tick moves from previousIndex to
        /// currentIndex. Without one, every entry is rewritten so that only currentIndex carries
        /// the tick. Both indexes are positions in _dropDownItems.
        /// </summary>
        private async Task UpdateDropDownItems(int currentIndex, int previousIndex = -1)
        {
            if (previousIndex > -1)
            {
                _dropDownItems[previousIndex].IconCss = string.Empty;
                _dropDownItems[currentIndex].IconCss = "e-check-tick e-icons";
            }
            else
            {
                for (var i = 0; i < _dropDownItems.Count; i++)
                {
                    _dropDownItems[i].IconCss = i == currentIndex ? "e-check-tick e-icons" : string.Empty;
                }
            }
        }

        /// <summary>
        /// Common refresh after any sheet change: moves the menu tick to Parent.ActiveSheet,
        /// refreshes ribbon styles and resets the content area through NotifyContentChangeAsync.
        /// </summary>
        private async Task UpdateUIAfterContentChange(int previousIndex = -1)
        {
            await UpdateDropDownItems(Parent.ActiveSheet, previousIndex);
            Parent.EventAggregator.Notify("ReflectCellStyleInRibbon", null);
            await NotifyContentChangeAsync();
        }

        /// <summary>
        /// Gets or sets the value indicating whether the fotter component is visible or not.
        /// </summary>
        private bool IsVisible;

        /// <summary>
        /// Gets or sets the CSS class for the drop-down button icon.
        /// </summary>
        private string IconCssClass;

        /// <summary>
        /// Gets or sets the drop-down value selected by the user.
        /// </summary>
        private string DropDownValue = "Sum";

        /// <summary>
        /// Gets or sets the footer aggregate result value.
        /// </summary>
        private AggregateResult _aggregateResult = new AggregateResult();

        /// <summary>
        /// Gets or sets the displayed content in the footer aggregate component.
        /// </summary>
        private string Content;

        /// <summary>
        ///  Gets or sets the items displayed when the user clicks the drop-down button.
        /// </summary>
        private List<DropDownMenuItem> AggregateItems = new List<DropDownMenuItem>();

        /// <summary>
        /// Gets or sets the value indicating whether the menu item has to be visible.
        /// </summary>
        private bool _isDropDownMenuItemVisible;

        /// <summary>
        /// Gets or sets the value indicating whether the drop-down is open.
        /// </summary>
        private bool _isDropDownOpen;

        /// <summary>
        /// Handles "WorkbookProtectionChanged". A bool argument updates the flag that disables the
        /// Add Sheet button and blocks showing hidden sheets from the list. Any other argument is
        /// ignored.
        /// </summary>
        private void HandleWorkbookProtectionChanged(object args)
        {
            if (args is bool)
            {
                bool value = (bool)args;
                IsWorkbookProtected = value;
                InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Handles "UpdateFooterAggregate", whose argument is the selected range text. A blank
        /// range, or a single cell that is not part of a multi-range, hides the aggregate. Anything
        /// else is measured by ShowFooterAggregate.
        /// </summary>
        private void HandleFooterAggregate(object args)
        {
            string range = args as string;
            if (string.IsNullOrWhiteSpace(range) || (!SpreadsheetUtils.IsMultiRange(range) && SpreadsheetUtils.IsSingleCell(range)))
            {
                if (!IsVisible)
                {
                    // return is when the visible is false so no need to update the UI.
                    return;
                }

                // While the aggregate menu is open, the hide is only recorded.
                // DropDownMenuItemClose performs it when the menu closes.
                if (_isDropDownOpen)
                {
                    _isDropDownMenuItemVisible = true;
                    return;
                }

                IsVisible = false;
                InvokeAsync(StateHasChanged);
            }
            else
            {
                // Displays the footer aggregate to the user interface.
                ShowFooterAggregate(range);
            }
        }

        private void DropDownMenuItemOpen()
        {
            _isDropDownOpen = true;
        }

        /// <summary>
        /// Clears the open flag and applies any hide that HandleFooterAggregate recorded while the
        /// menu was open.
        /// </summary>
        private void DropDownMenuItemClose()
        {
            _isDropDownOpen = false;
            if (_isDropDownMenuItemVisible)
            {
                _isDropDownMenuItemVisible = false;
                IsVisible = false;
                InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Walks every cell of each selected area. Cells whose Value is not blank are counted, and
        /// each is classified as String, Numeric or Date. Numeric and Date cells are parsed from
        /// their DisplayText into numbers for the sum, average, minimum and maximum. The aggregate
        /// becomes visible only when two or more cells are non-empty.
        /// </summary>
        private void ShowFooterAggregate(string range)
        {
            IWorksheet workSheet = Parent.ExcelLibrary.GetActiveWorksheet();
            // A multi-range selection is split on spaces, for example "A1:A3 C1:C3" becomes two
            // areas. Any other selection is treated as one area.
            var ranges = SpreadsheetUtils.IsMultiRange(range) ? range.Split(' ', StringSplitOptions.RemoveEmptyEntries) : new[] { range };
            List<double> numericValues = new List<double>();
            int stringCellCount = 0, numericCellCount = 0, nonEmptyCellCount = 0;
            _aggregateResult.Sum = 0;
            _aggregateResult.Min = double.MaxValue;
            _aggregateResult.Max = double.MinValue;
            foreach (string rangeItem in ranges)
            {
                string rearrangedRange = SpreadsheetUtils.RearrangingSelectedRange(rangeItem);
                foreach (IRange cell in workSheet.Range[rearrangedRange])
                {
                    if (!string.IsNullOrWhiteSpace(cell.Value))
                    {
                        nonEmptyCellCount++;
                        string dominantType = DetermineRangeDominantDataType(cell);
                        if (dominantType == "String")
                        {
                            stringCellCount++;
                        }

                        if (dominantType == "Numeric" || dominantType == "Date")
                        {
                            numericCellCount++;
                            // Using DisplayText instead of Value for formatted number or date
                            string cellText = cell?.DisplayText ?? string.Empty;

                            if (!string.IsNullOrWhiteSpace(cellText))
                            {
                                // A date-typed cell whose display text parses as a date in the
                                // current culture contributes its OLE Automation day number, so
                                // dates can be summed and compared.
                                if (DateTime.TryParse(cellText, CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime parsedDateValue) && dominantType == "Date")
                                {
                                    numericValues.Add(parsedDateValue.ToOADate());  // Convert date to OADate (a double)
                                }
                                else
                                {
                                    // Keep only numeric characters, minus sign, parentheses, decimal points and commas
                                    string cleanedNumericText = Regex.Replace(cellText, @"[^0-9\-\(\)\.,/ ]", "");

                                    // Handle number in parentheses (accounting format): convert to negative
                                    if (cleanedNumericText.StartsWith("(") && cleanedNumericText.EndsWith(")"))
                                    {
                                        // For example, "(1,234.50)" becomes "-1,234.50". Under a
                                        // culture that uses commas as group separators, this then
                                        // parses as -1234.5.
                                        cleanedNumericText = "-" + cleanedNumericText.Trim('(', ')');
                                    }

                                    // Try to parse the cleaned numeric text using current culture
                                    if (double.TryParse(cleanedNumericText, NumberStyles.Any, CultureInfo.CurrentCulture, out double parsedNumeric))
                                    {
                                        numericValues.Add(cellText.Contains('%') ? parsedNumeric / 100 : parsedNumeric);
                                    }
                                    else if (ExcelFilterDialog.IsFractionNumber(cellText, out double fractionValue, true))
                                    {
                                        numericValues.Add(fractionValue);
                                    }
                                    else
                                    {
                                        // Fallback to a more culture-independent cleaning and parsing strategy
                                        string invariantCleanedText = Regex.Replace(cellText, @"[^\d.\-]", "");
                                        // The last attempt keeps only digits, dots and minus signs
                                        // and parses with the invariant culture. Text that still
                                        // fails is counted but contributes no value.
                                        if (double.TryParse(invariantCleanedText, NumberStyles.Any, CultureInfo.InvariantCulture, out double invariantParsedNumeric))
                                        {
                                            numericValues.Add(cellText.Contains('%') ? invariantParsedNumeric / 100 : invariantParsedNumeric);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // With no parsed values, all four results are zero rather than the starting extremes.
            if (numericValues.Count() > 0)
            {
                _aggregateResult.Sum = numericValues.Sum();
                _aggregateResult.Average = numericValues.Average();
                _aggregateResult.Min = numericValues.Min();
                _aggregateResult.Max = numericValues.Max();
            }
            else
            {
                _aggregateResult.Sum = 0;
                _aggregateResult.Average = 0;
                _aggregateResult.Min = 0;
                _aggregateResult.Max = 0;
            }

            // True when numeric-or-date cells are at least as many as text cells. For example, two
            // numbers and three words give false, so Count becomes the default choice.
            bool hasHighestDataType = (numericCellCount >= stringCellCount) && true;
            // A selection with fewer than two non-empty cells hides the aggregate and clears its
            // text.
            IsVisible = nonEmptyCellCount >= 2;
            if (IsVisible)
            {
                // Set footer aggregate value based on the highest occured data type from the selected non-empty range.
                SetFooterAggregateValue((numericCellCount > 0), nonEmptyCellCount, hasHighestDataType);
            }
            else
            {
                Content = string.Empty;
            }

            InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Classifies one cell. Formula cells use the calculated FormulaValue, and other cells use
        /// Value2. Strings that parse as a number in the current culture, or as a time in one of
        /// the four listed patterns (for example "12:30" or "9:05 PM"), count as Numeric. DateTime,
        /// DateTimeOffset and TimeSpan values count as Date, and any other type, such as bool, as
        /// String. A null value returns null, which ShowFooterAggregate counts as neither text nor
        /// number.
        /// </summary>
        private string DetermineRangeDominantDataType(IRange cell)
        {
            string dominantType = "";
            object value = cell.Formula != null ? ((RangeImpl)cell).FormulaValue : cell?.Value2;
            if (value == null)
            {
                return null;
            }

            if (value is string stringValue)
            {
                if (double.TryParse(stringValue, NumberStyles.Any, CultureInfo.CurrentCulture, out _)
                    || DateTime.TryParseExact(stringValue, new[] { "HH:mm", "H:mm", "hh:mm tt", "h:mm tt" }, CultureInfo.CurrentCulture, DateTimeStyles.None, out _))
                {
                    dominantType = "Numeric";
                }
                else
                {
                    dominantType = "String";
                }
            }
            else if (value is double || value is decimal || value is long || value is int)
            {
                dominantType = "Numeric";
            }
            else if (value is DateTime || value is DateTimeOffset || value is TimeSpan)
            {
                dominantType = "Date";
            }
            else
            {
                dominantType = "String";
            }

            return dominantType;
        }

        /// <summary>
        /// Chooses Sum as the default when numbers dominate, and Count otherwise. Any numeric cell
        /// enables the full menu. If there are none, a count-only class hides the caret and the
        /// text is just the count. For example, one number among four non-empty cells shows "Count:
        /// 4" with the full menu available.
        /// </summary>
        private void SetFooterAggregateValue(bool hasNumericValue, int nonEmptyCellCount, bool highestDataType)
        {
            DropDownValue = highestDataType ? "Sum" : "Count";
            if (highestDataType || hasNumericValue)
            {
                _aggregateResult.Count = nonEmptyCellCount;
                UpdateFooterContent(DropDownValue);
                IconCssClass = "e-aggregate-list e-flat";
            }
            else
            {
                IconCssClass = "e-aggregate-list e-flat e-aggregate-list-countonly e-caret-hide";
                Content = $"Count: {nonEmptyCellCount}";
            }
        }

        /// <summary>
        /// Updates the footer aggregate summary items.
        /// </summary>
        private void UpdateSummaryItems()
        {
            // Rebuilds all five entries from the current results. The tick goes on the entry whose
            // label before the colon equals DropDownValue, which is also how OnAggregateItemSelect
            // finds the entry to untick.
            AggregateItems = new List<DropDownMenuItem>
            {
                new DropDownMenuItem { Text = $"Count: {_aggregateResult.Count}", IconCss = DropDownValue == "Count" ? "e-check-tick e-icons" : "" },
                new DropDownMenuItem { Text = "Sum: " + Format(_aggregateResult.Sum), IconCss = DropDownValue == "Sum" ? "e-check-tick e-icons" : "" },
                new DropDownMenuItem { Text = "Average: " + Format(_aggregateResult.Average), IconCss = DropDownValue == "Average" ? "e-check-tick e-icons" : "" },
                new DropDownMenuItem { Text = "Min: " + Format(_aggregateResult.Min), IconCss = DropDownValue == "Min" ? "e-check-tick e-icons" : "" },
                new DropDownMenuItem { Text = "Max: " + Format(_aggregateResult.Max), IconCss = DropDownValue == "Max" ? "e-check-tick e-icons" : "" }
            };
        }

        /// <summary>
        /// Formats an aggregate value using the number format of the active cell, not the cells
        /// that were summed. The format is mapped to a category label. Currency and accounting use
        /// two-decimal currency, and the three date and time categories read the value as an OLE
        /// Automation date. Text and number use two-decimal grouping, percentage and scientific use
        /// two decimals, and anything else is rounded to two places.
        /// </summary>
        private string Format(double value)
        {
            var wk = Parent.ExcelLibrary.GetActiveWorksheet();
            var cell = Parent.GetActiveSheet().ActiveCell;
            var format = wk.Range[cell].NumberFormat;

            var category = NumberFormatController.MapXlsioFormatToLabel(format).ToLowerInvariant();

            switch (category)
            {
                case "currency":
                    return value.ToString("C2", CultureInfo.CurrentCulture);
                case "number":
                    return value.ToString("N2", CultureInfo.CurrentCulture);
                case "percentage":
                    return value.ToString("P2", CultureInfo.CurrentCulture);
                case "scientific":
                    return value.ToString("E2", CultureInfo.CurrentCulture);
                case "short date":
                    return DateTime.FromOADate(value).ToString(CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern, CultureInfo.CurrentCulture);
                case "long date":
                    return DateTime.FromOADate(value).ToString(CultureInfo.CurrentCulture.DateTimeFormat.LongDatePattern, CultureInfo.CurrentCulture);
                case "time":
                    return DateTime.FromOADate(value).ToString(CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern, CultureInfo.CurrentCulture);
                case "accounting":
                    return value.ToString("C2", CultureInfo.CurrentCulture);
                case "fraction":
                    var numeratorDenomimator = format.Split('/');
                    // The number of '?' after the slash sets the denominator's digit count. For
                    // example, "# ?/?" gives 1 and "# ??/??" gives 2. A format without exactly one
                    // slash uses 1.
                    int fractionDigits = numeratorDenomimator.Length == 2 ? numeratorDenomimator[1].Count(c => c == '?') : 1;
                    var fraction = Fraction.ConvertToFraction(value, fractionDigits);
                    // A negative denominator is flipped together with the numerator, so any sign
                    // sits on the numerator.
                    if (fraction.Denumerator < 0)
                    {
                        fraction.Numerator *= -1;
                        fraction.Denumerator *= -1;
                    }

                    string[] cellTextParts = wk.Range[cell].DisplayText.Split('/');
                    // When the active cell itself displays as a plain "a/b" with a nonzero b, the
                    // result is shown the same way. Otherwise it becomes a mixed fraction.
                    if (cellTextParts.Length == 2 && double.TryParse(cellTextParts[0], out double _) && double.TryParse(cellTextParts[1], out double denom))
                    {
                        if (denom != 0)
                        {
                            return $"{fraction.Numerator}/{fraction.Denumerator}";
                        }
                    }

                    return ToMixedFraction(fraction.Numerator, fraction.Denumerator);
                case "text":
                    return value.ToString("N2", CultureInfo.CurrentCulture);
                default:
                    value = Math.Round(value, 2);
                    return value.ToString(CultureInfo.CurrentCulture);
            }
        }

        /// <summary>
        /// Splits an improper fraction into a whole part and a remainder. For example, 7 over 2
        /// gives "3 1/2", and 4 over 2 has no remainder and gives "2".
        /// </summary>
        private static string ToMixedFraction(double numerator, double denominator)
        {
            double whole = Math.Floor(numerator / denominator);
            double remainder = numerator % denominator;
            if (remainder == 0)
            {
                return whole.ToString();
            }

            return $"{whole} {remainder}/{denominator}";
        }

        /// <summary>
        /// Applies a choice from the aggregate menu. The label before the colon becomes
        /// DropDownValue, the tick moves from the previous choice to the clicked entry and the
        /// button text is recomputed. The items are not rebuilt, so the tick changes made here
        /// remain.
        /// </summary>
        private void OnAggregateItemSelect(MenuEventArgs args)
        {
            if (args?.Item == null)
            {
                return;
            }

            string text = args.Item.Text;
            // Uncheck icon at the previous condition item
            AggregateItems.Find((Item) => Item.Text.Split(':')[0].Trim() == DropDownValue).IconCss = "";
            DropDownValue = text.Split(':')[0].Trim();
            args.Item.IconCss = "e-check-tick e-icons";
            UpdateFooterContent(text, true);
        }

        /// <summary>
        /// Updates the footer content based on selected item value.
        /// </summary>
        /// <param name="text">The selected item text</param>
        /// <param name="isFromEvent">return based on the context.</param>
        private void UpdateFooterContent(string text, bool isFromEvent = false)
        {
            // Chooses by prefix, so both a bare label like "Sum" and a menu text like "Average:
            // 12.5" work. Text with no recognised prefix falls through to Sum.
            if (text.StartsWith("Count"))
            {
                Content = $"Count: {_aggregateResult.Count}";
                DropDownValue = "Count";
            }
            else if (text.StartsWith("Average"))
            {
                Content = "Average: " + Format(_aggregateResult.Average).ToString(CultureInfo.CurrentCulture);
                DropDownValue = "Average";
            }
            else if (text.StartsWith("Min"))
            {
                Content = "Min: " + Format(_aggregateResult.Min).ToString(CultureInfo.CurrentCulture);
                DropDownValue = "Min";
            }
            else if (text.StartsWith("Max"))
            {
                Content = "Max: " + Format(_aggregateResult.Max).ToString(CultureInfo.CurrentCulture);
                DropDownValue = "Max";
            }
            else
            {
                Content = "Sum: " + Format(_aggregateResult.Sum).ToString(CultureInfo.CurrentCulture);
                DropDownValue = "Sum";
            }

            // Calls from SetFooterAggregateValue rebuild the menu with fresh values. Menu clicks
            // keep the existing items.
            if (!isFromEvent)
            {
                UpdateSummaryItems();
            }
        }

        /// <summary>
        /// True only for an index inside the sheet list whose sheet is not Hidden. A null entry
        /// also yields true, because its State reads as null.
        /// </summary>
        internal static bool IsValidVisibleIndex(SfSpreadsheet spreadsheetInstance, int index)
        {
            if (index < 0 || index >= spreadsheetInstance.Spreadsheets.Count)
            {
                return false;
            }

            return spreadsheetInstance.Spreadsheets[index]?.State != "Hidden";
        }

        /// <summary>
        /// Represents the footer aggregate result value.
        /// </summary>
        private class AggregateResult
        {
            /// <summary>
            /// Number of non-empty cells in the selection, including text cells, not only the
            /// parsed numbers.
            /// </summary>
            internal int Count
            {
                get; set;
            }

            /// <summary>
            /// Sum, Average, Min and Max are computed only from parsed numeric and date values. All
            /// four are zero when none were found.
            /// </summary>
            internal double Sum
            {
                get; set;
            }

            internal double Average
            {
                get; set;
            }

            internal double Min
            {
                get; set;
            }

            internal double Max
            {
                get; set;
            }
        }

        /// <summary>
        /// Provides the common usage funtionalities for this component.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Provides the common usage funtionalities for this component.
        /// </summary>
        /// <param name="disposing">Check if it is disposing.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Removes every handler that OnInitialized and AddEventHandlers registered, so the
            // parent's aggregator no longer calls into this instance. It then disposes the
            // captured tab strip and dialog and releases the lists, models and Parent reference.
            if (disposing)
            {
                Parent?.EventAggregator.Remove("UpdateFooterAggregate", HandleFooterAggregate);
                Parent?.EventAggregator.Remove("FooterComponentUpdate", InvokeStateChange);
                Parent?.EventAggregator.Remove("SwitchTab", SwitchSheetTab);
                Parent?.EventAggregator.Remove("RefreshTab", RefreshSheetTabs);
                Parent?.EventAggregator.Remove("WorkbookProtectionChanged", HandleWorkbookProtectionChanged);
                Parent?.EventAggregator.Remove("RibbonCreated", OnRibbonCreated);
                Parent?.EventAggregator.Remove("UpdateFooterTabItems", UpdateFooterTabItems);

                _dialogInstance?.Dispose();
                _tabInstance?.Dispose();
                IconCssClass = null;
                DropDownValue = null;
                Content = null;
                _aggregateResult = null;
                AggregateItems = null;
                _dialogInstance = null;
                _tabInstance = null;
                _editContext = null;
                _editorModel = null;
                _localizer = null;
                _currentTabItem = null;
                _dropDownItems = null;
                _sheetTabs = null;
                Parent = null;
            }
        }
    }
}
