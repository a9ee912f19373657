/*
 * Runs the spreadsheet's insert/edit hyperlink dialog and its error popup as one Blazor component
 * driven by events from the parent spreadsheet's event aggregator. Opening reads the first
 * selected cell from the worksheet, captures its row, column and display text, and fills the
 * web-page tab or the this-document tab from any existing link. Tab switches, typing, tree-node
 * picks and cell clicks all update shared private fields that the render methods read back on the
 * next render. The Insert button then builds either a URL or a "Sheet!Cell" address and passes it
 * to the parent's hyperlink controller. Every close path runs HideDialogAndFocusCell, which resets
 * the state for the next opening.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.Popups;
using Syncfusion.XlsIO;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// Represents the hyperlink dialog component for inserting or editing hyperlinks
    /// in the Spreadsheet.
    /// </summary>
    public class Hyperlink : ComponentBase, IDisposable
    {
        private bool _isHyperlinkDialog;
        private SfDialog? _errorDialogRef;
        private bool _isErrorDialogVisible;
        /// <summary>
        /// Index of the active tab: 0 is the web page tab and 1 is the this-document tab.
        /// HandleInsertClick uses it to choose between a URL link and a workbook link.
        /// </summary>
        private int _selectedItem;
        /// <summary>
        /// Text typed into the URL box, or the address of an existing URL link in edit mode; null
        /// when no address is set.
        /// </summary>
        private object? _hyperlinkAddress;
        /// <summary>
        /// True when the URL box should show _hyperlinkAddress. It is false for an existing sheet
        /// link, so that link's address never appears in the URL box.
        /// </summary>
        private bool _isUrl;
        private bool _isEditMode;
        private bool _isFormulaCell;
        /// <summary>
        /// Sheet part of a workbook link, taken from the chosen tree node's text. A name with
        /// spaces is kept with its surrounding quotes.
        /// </summary>
        private string? _sheetCellReference;
        private string _errorDialogHeader = string.Empty;
        private string _errorDialogContent = string.Empty;
        /// <summary>
        /// Tree view source: one root node with Id "11" and one child per visible sheet. It is
        /// rebuilt each time the document tab is prepared.
        /// </summary>
        private List<TreeviewSheetDetails> _treeviewData = new List<TreeviewSheetDetails>();
        private string[] _selectedNodes = Array.Empty<string>();
        /// <summary>
        /// Drives the Disabled state of the Insert/Update button. It is recomputed by typing, tab
        /// switches, cell picks and edit preparation.
        /// </summary>
        private bool _insertDisabled = true;
        /// <summary>
        /// Cell part of a workbook link. It starts at "A1" and is reset to "A1" on every open.
        /// </summary>
        private string _hyperlinkCellAddress = "A1";
        /// <summary>
        /// Row and column of the target cell plus the display text. The text is edited through both
        /// tabs' display text boxes and handed to the controller on insert.
        /// </summary>
        private RowInfo _targetRowData = new RowInfo();

        /// <summary>
        /// Represents the cascaded parameter that references the parent SfSpreadsheet component.
        /// Provides access to the Spreadsheet's state, services, and APIs.
        /// </summary>
        /// <value>
        /// An instance of <see cref="SfSpreadsheet"/> representing the parent Spreadsheet.
        /// </value>
        [CascadingParameter]
        private SfSpreadsheet _parent { get; set; } = default!;

        /// <summary>
        /// Provides access to the localized strings used within the Spreadsheet component.
        /// </summary>
        /// <value>
        /// The <see cref="ISyncfusionStringLocalizer"/> to retrieve localized text.
        /// </value>
        private ISyncfusionStringLocalizer Localizer
        {
            get { return _parent.Localizer; }
        }

        /// <summary>
        /// Called when the component is initialized.
        /// </summary>
        protected override void OnInitialized()
        {
            // The handlers are added after base initialization so that all three are registered
            // before the parent can raise these events. Dispose removes the same three delegates.
            base.OnInitialized();

            // Register event handlers for dialog open, invalid link dialog open and key up events
            _parent.EventAggregator.Add("HyperlinkDialogOpen", DialogOpen);
            _parent.EventAggregator.Add("HyperlinkInvalidDialogOpen", InvalidDialogOpen);
            _parent.EventAggregator.Add("KeyUp", KeyUpHandler);
        }

        /// <summary>
        /// Called when the component is disposed.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the component and its resources.
        /// </summary>
        /// <param name="disposing">Whether the component is being disposed.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _parent.EventAggregator.Remove("HyperlinkDialogOpen", DialogOpen);
                _parent.EventAggregator.Remove("KeyUp", KeyUpHandler);
                _parent.EventAggregator.Remove("HyperlinkInvalidDialogOpen", InvalidDialogOpen);
                // The error dialog reference exists only if that dialog was rendered at least
                // once; the null-conditional covers the case where it never was.
                _errorDialogRef?.Dispose();
            }
        }

        /// <summary>
        /// Handles input events from the text box.
        /// </summary>
        /// <param name="args">Event arguments containing the new value.</param>
        private void InputHandler(InputEventArgs args)
        {
            // Runs on every keystroke in the URL box. An empty box keeps Insert disabled, so a URL
            // link is never submitted with no address.
            _hyperlinkAddress = args.Value?.ToString();
            _insertDisabled = string.IsNullOrEmpty(args.Value);
        }

        /// <summary>
        /// Handles blur events when the text box loses focus.
        /// </summary>
        /// <param name="args">Focus out event arguments.</param>
        private void TextBoxBlurHandler(FocusOutEventArgs args)
        {
            // The display text is stored only on blur, so the value typed last wins in either tab.
            // It reaches the controller through _targetRowData on insert.
            _targetRowData.CellValue = args.Value?.ToString();
        }

        /// <summary>
        /// Handles node selection events in the tree view.
        /// </summary>
        /// <param name="args">Node selection event args.</param>
        private void NodeSelectingHandler(NodeSelectEventArgs args)
        {
            // The clicked node's text, such as "'Q1 Data'", becomes the sheet part of the
            // "Sheet!Cell" address that HandleInsertClick builds.
            _sheetCellReference = args.NodeData.Text;
        }

        /// <summary>
        /// Handles tab selection events.
        /// </summary>
        /// <param name="args">Selecting event arguments.</param>
        private void OnSelecting(SelectingEventArgs args)
        {
            // Use the excel's API to get the values of cell to link as hyperlink
            IWorksheet worksheet = _parent.ExcelLibrary.GetActiveWorksheet();
            // Position of the cell captured in DialogOpen. The tab switch checks this cell for a
            // link, not the current selection.
            int rowIndex = _targetRowData.RowIndex;
            int colIndex = _targetRowData.CellIndex;
            IRange cell = worksheet[SpreadsheetUtils.GetCellAddress(rowIndex, colIndex)];
            switch (args.SelectingIndex)
            {
                // Returning to the web tab enables Insert only if a URL has already been typed or
                // loaded.
                case 0:
                    // Change the dialog content to link with an web page
                    _selectedItem = 0;
                    _insertDisabled = string.IsNullOrEmpty(_hyperlinkAddress?.ToString());
                    break;
                // The tree is rebuilt on every switch to the document tab. If the cell already has
                // a link, the sheet named in its address is selected; otherwise the active sheet
                // is selected, or failing that the first visible one.
                case 1:
                    // Change the dialog content to link with the current spreadsheet
                    if (cell.Hyperlinks.Count > 0)
                    {
                        PrepareSheetLinkEditDialog(cell.Hyperlinks[0].Address);
                    }
                    else
                    {
                        // Not an existing hyperlink
                        SetupSheetLinkDialog();
                    }
                    // Insert stays disabled unless the current cell address is a valid reference.
                    // The address is upper-cased first, so "b3" is checked as "B3".
                    _insertDisabled = !SpreadsheetUtils.IsCellReference(_hyperlinkCellAddress.ToUpper(CultureInfo.InvariantCulture));
                    break;
            }
        }

        /// <summary>
        /// Handles keyboard events in the spreadsheet.
        /// </summary>
        /// <param name="args">Key up event arguments.</param>
        private void KeyUpHandler(object args)
        {
            // The "KeyUp" event can carry a mouse payload. Only a SpreadsheetMouseDown with a
            // target updates the reference cell, so clicking a cell in the grid while the dialog
            // is open fills the reference box.
            SpreadsheetMouseDown? mouseArgs = args as SpreadsheetMouseDown;
            if (mouseArgs?.Target != null)
            {
                string sheetName = HyperlinkController.ProcessSheetName(_sheetCellReference);
                _hyperlinkCellAddress = mouseArgs.Target.ToString();
                // Validity is checked against the combined "sheet!cell" text, for example "Sheet2"
                // and "B3" give "Sheet2!B3". The Insert button follows that result.
                _insertDisabled = !_parent.HyperlinkController.IsValidSheetReference(sheetName + "!" + _hyperlinkCellAddress);
                // The event arrives outside the component's own event handling, so the render is
                // dispatched through InvokeAsync and not awaited.
                _ = InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Sets up the dialog for linking to a sheet.
        /// </summary>
        private void SetupSheetLinkDialog()
        {
            PopulateSheetReferenceFolders();

            // The active sheet's name is quoted when it contains a space, so it can be compared
            // with the FolderName values built in PopulateSheetReferenceFolders.
            int activeIndex = _parent.ActiveSheet;
            string activeSheetName = _parent.Spreadsheets[activeIndex].Name;
            string formattedActiveSheetName = activeSheetName.Contains(' ', StringComparison.Ordinal) ? $"'{activeSheetName}'" : activeSheetName;

            // A node matches either by Id, which holds the sheet index as text, or by quoted name.
            // For example, active index 2 named "Q1 Data" matches Id "2" or FolderName "'Q1
            // Data'".
            TreeviewSheetDetails? selectedNode = _treeviewData.FirstOrDefault(n =>
                n.ParentId == "11" &&
                (n.Id == activeIndex.ToString(CultureInfo.InvariantCulture) ||
                n.FolderName == formattedActiveSheetName));

            if (selectedNode != null)
            {
                _selectedNodes = new string[] { selectedNode.Id };
                _sheetCellReference = selectedNode.FolderName;
            }
            else
            {
                // Not found, try to get the first visible sheet
                TreeviewSheetDetails? firstVisibleSheetNode = _treeviewData.FirstOrDefault(n => n.ParentId == "11");
                if (firstVisibleSheetNode != null)
                {
                    _selectedNodes = new string[] { firstVisibleSheetNode.Id };
                    _sheetCellReference = firstVisibleSheetNode.FolderName;
                }
            }
        }

        /// <summary>
        /// Invalid Dialog Open
        /// </summary>
        /// <param name="args">invalid hyperlink</param>
        private void InvalidDialogOpen(object args)
        {
            // The payload is compared as a string; a null payload becomes empty and falls through
            // to the generic invalid address message.
            string reason = args?.ToString() ?? string.Empty;
            // "InvalidCellReference" gets the link-open-failed title with a reference-missing
            // message. Any other reason gets the hyperlink title with the invalid address message.
            if (reason == "InvalidCellReference")
            {
                ShowErrorDialog(Localizer.GetText(SpreadsheetLocaleKeys.LinkOpenFailed), Localizer.GetText(SpreadsheetLocaleKeys.LinkReferenceMissing));
            }
            else
            {
                ShowErrorDialog(Localizer.GetText(SpreadsheetLocaleKeys.Hyperlink), Localizer.GetText(SpreadsheetLocaleKeys.InvalidLinkAddress));
            }
        }

        /// <summary>
        /// Handles insert button click event.
        /// </summary>
        private async Task HandleInsertClick()
        {
            string hyperlinkAddress;
            ExcelHyperLinkType hyperlinkType;

            // The active tab decides the link kind. Tab 0 sends the typed URL as a Url link; tab 1
            // joins sheet and cell with "!", for example "'Q1 Data'" and "C4" give "'Q1 Data'!C4",
            // as a Workbook link.
            if (_selectedItem == 0)
            {
                hyperlinkAddress = _hyperlinkAddress?.ToString();
                hyperlinkType = ExcelHyperLinkType.Url;
            }
            else
            {
                hyperlinkAddress = _sheetCellReference + "!" + _hyperlinkCellAddress;
                hyperlinkType = ExcelHyperLinkType.Workbook;
            }

            Sheet activeSheet = _parent.GetActiveSheet();
            // The link is applied to the active sheet's whole selected range, not only to the
            // first cell used for display text. _targetRowData carries the display text the user
            // entered.
            await _parent.HyperlinkController.AddOrUpdateHyperlink(
                activeSheet.SelectedRange,
                _parent.ExcelLibrary.GetActiveWorksheet(),
                hyperlinkAddress,
                hyperlinkType, null, _targetRowData).ConfigureAwait(false);
            // Closing after a successful insert goes through the same reset and refocus path as
            // Cancel.
            await HideDialogAndFocusCell().ConfigureAwait(false);
        }

        private async Task InvalidOkClick()
        {
            // HideAsync runs only if the error dialog instance was captured. The flag is cleared
            // either way, so the next render removes the error dialog from the tree.
            if (_errorDialogRef != null)
            {
                await _errorDialogRef.HideAsync().ConfigureAwait(false);
            }
            _isErrorDialogVisible = false;
        }

        /// <summary>
        /// Opens the Hyperlink dialog and sets up its initial state.
        /// </summary>
        private void DialogOpen(object args)
        {
            // The flag is set first so the dialog enters the render tree. ResetHyperlinkState then
            // clears any address, tree or selection left from the previous opening.
            _isHyperlinkDialog = true;
            ResetHyperlinkState();

            // Retrieve the name of the selected cell
            string cellName = _parent.GetActiveSheet().SelectedRange.Split(' ', StringSplitOptions.None)[0].Split(':', StringSplitOptions.None)[0];
            int activeRowIndex = SpreadsheetUtils.SplitCellReference(cellName).Item2;
            // Column 1 of the active row is read only to take its Row number; the column comes
            // from the active cell itself.
            IRange? rowCell = _parent.ExcelLibrary.GetActiveWorksheet()[activeRowIndex, 1];
            IRange? activeCell = _parent.ExcelLibrary.GetActiveWorksheet()[cellName];

            // For a formula cell, both display text boxes are rendered disabled, so a formula's
            // text is not replaced by typed display text.
            _isFormulaCell = activeCell.Formula != null;

            if (activeCell != null && rowCell != null)
            {
                _targetRowData.CellIndex = activeCell.Column;
                _targetRowData.RowIndex = rowCell.Row;
                // A cell with a number format other than "General" shows its formatted
                // DisplayText. Otherwise the raw Value2 is converted to text.
                _targetRowData.CellValue = activeCell.NumberFormat != "General" ? activeCell.DisplayText : activeCell.Value2?.ToString();
            }

            // Get the hyperlink of the selected cell to edit the hyperlink
            _isEditMode = _parent.ExcelLibrary.GetActiveWorksheet().Range[SpreadsheetUtils.GetCellAddress(_targetRowData.RowIndex, _targetRowData.CellIndex)].Hyperlinks.Count > 0;

            if (_isEditMode)
            {
                // Edit Hyperlink. Prepare the dialog with the existing hyperlink values
                PrepareEditHyperlink();
            }
            else
            {
                // Insert Hyperlink. Reset all values
                _hyperlinkCellAddress = "A1";
                // A new link starts with Insert disabled until a URL is typed or a valid cell is
                // picked.
                _insertDisabled = true;
                _hyperlinkAddress = null;
                _isUrl = true;
            }

            // DialogOpen is raised through the event aggregator, so the render is dispatched with
            // InvokeAsync.
            _ = InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Handles the Opened event of the dialog.
        /// </summary>
        private async Task OpenedHandler()
        {
            // Invoke directly to ensure the dialog receives focus when it opens.
            await _parent.InvokeMethod("sfBlazor.Spreadsheet.focusHyperlinkDialog", new object[] { _parent.DataId }).ConfigureAwait(false);
        }

        /// <summary>
        /// Prepares the component for editing an existing hyperlink.
        /// Populates the text box and reference cell fields based on the hyperlink type.
        /// </summary>
        private void PrepareEditHyperlink()
        {
            // Only the first hyperlink of the cell is read. The other entries in Hyperlinks are
            // ignored.
            IRange cell = _parent.ExcelLibrary.GetActiveWorksheet().Range[SpreadsheetUtils.GetCellAddress(_targetRowData.RowIndex, _targetRowData.CellIndex)];
            if (cell.Hyperlinks.Count > 0)
            {
                // An existing hyperlink. So enable the Update button by default
                _insertDisabled = false;
                string fileAddress = cell.Hyperlinks[0].Address;
                if (cell.Hyperlinks[0].Type == ExcelHyperLinkType.Workbook)
                {
                    // The Link is with a sheet
                    _isUrl = false;
                    // The address is split at "!": "'Q1 Data'!C4" gives cell "C4" and sheet "'Q1
                    // Data'". An address without "!" is treated as a bare cell on the active
                    // sheet.
                    _hyperlinkCellAddress = fileAddress.Contains('!', StringComparison.OrdinalIgnoreCase) ? fileAddress.Split("!", StringSplitOptions.None)[1] : fileAddress;
                    _sheetCellReference = fileAddress.Contains('!', StringComparison.OrdinalIgnoreCase) ? fileAddress.Split("!", StringSplitOptions.None)[0] : _parent.GetActiveSheet().Name;
                    // Tab 1 is selected because the link points inside the workbook.
                    _selectedItem = 1;
                    // Sets up the tree view structure and highlights the referenced sheet when editing cell reference,
                    // as selections within the treeview are not retained and must be rebound dynamically.
                    PrepareSheetLinkEditDialog(fileAddress);
                }
                else
                {
                    // Any link type other than Workbook is loaded into the URL box on the web page
                    // tab.
                    _isUrl = true;
                    _hyperlinkAddress = fileAddress;
                    _selectedItem = 0;
                }
            }
        }

        /// <summary>
        /// Prepares the component for editing an existing sheet hyperlink.
        /// Populates the sheet reference folders and selects the active sheet.
        /// </summary>
        /// <param name="address">The hyperlink address to be loaded into the dialog.</param>
        private void PrepareSheetLinkEditDialog(string address)
        {
            // Populate the sheet references and select the active sheet if exists
            PopulateSheetReferenceFolders();
            // The tree has to be filled first because SelectActiveSheetReference searches
            // _treeviewData for the node to select.
            SelectActiveSheetReference(address);
        }

        /// <summary>
        /// Hides the hyperlink dialog and restores focus to the active cell.
        /// </summary>
        private async Task HideDialogAndFocusCell()
        {
            // The dialog leaves the render tree and the tab index returns to 0, so the next
            // opening starts on the web page tab unless edit preparation selects another tab.
            _isHyperlinkDialog = false;
            _selectedItem = 0;
            ResetHyperlinkState();

            // Set focus to the active cell
            await _parent.InvokeMethod("sfBlazor.Spreadsheet.focusActiveCellInSheet", new object[] { _parent.DataId, _parent.GetClientOption().currentSheet.ActiveCell }).ConfigureAwait(false);
            // This is awaited through InvokeAsync because the method can also run from the
            // dialog's close event.
            await InvokeAsync(StateHasChanged).ConfigureAwait(false);
        }

        /// <summary>
        /// Populates the sheet reference folders for navigation within the hyperlink dialog.
        /// </summary>
        private void PopulateSheetReferenceFolders()
        {
            // The list is cleared first so repeated tab switches do not duplicate nodes. Setting
            // _selectedItem to 1 keeps the document tab active while the tree is shown.
            _treeviewData.Clear();
            _selectedItem = 1;
            // The root node "11" has no ParentId and is expanded, so all sheet nodes are visible
            // at once. SetupSheetLinkDialog looks for its children by this Id.
            _treeviewData.Add(new TreeviewSheetDetails()
            {
                Id = "11",
                FolderName = "Cell Reference",
                HasSubFolders = true,
                Expanded = true,
            });

            // i holds the sheet count and j walks the sheet indexes. Each node's Id is its sheet
            // index as text, so Ids keep the workbook position even when hidden sheets are
            // skipped.
            for (int i = _parent.Spreadsheets.Count, j = 0; j < i; j++)
            {
                // Sheets whose State is "Hidden" are left out, so a link target can only be picked
                // from visible sheets.
                if (_parent.Spreadsheets[j].State != "Hidden")
                {
                    _treeviewData.Add(new TreeviewSheetDetails()
                    {
                        Id = j.ToString(CultureInfo.InvariantCulture),
                        ParentId = "11",
                        FolderName = _parent.Spreadsheets[j].Name.Contains(' ', StringComparison.Ordinal) ? $"'{_parent.Spreadsheets[j].Name}'" : _parent.Spreadsheets[j].Name,
                        Expanded = false,
                    });
                }
            }
        }

        /// <summary>
        /// Selects the active sheet reference in the tree view based on the hyperlink address.
        /// </summary>
        /// <param name="address">The hyperlink address containing sheet reference information.</param>
        private void SelectActiveSheetReference(string address)
        {
            // The text before the first "!" is the sheet name. An address with no "!" is compared
            // as a whole.
            string sheetName = address.Split("!", StringSplitOptions.None)[0];
            // Matching uses exact, case-sensitive equality with the quoted folder names built when
            // the tree was filled.
            TreeviewSheetDetails? selectedNode = _treeviewData.FirstOrDefault(node => node.FolderName == sheetName);
            if (selectedNode != null)
            {
                _selectedNodes = new string[] { selectedNode.Id };
                _sheetCellReference = selectedNode.FolderName;
            }
            else if (_treeviewData.Count > _parent.ActiveSheet + 1)
            {
                _selectedNodes = new string[] { _treeviewData[_parent.ActiveSheet + 1].Id };
                _sheetCellReference = _treeviewData[_parent.ActiveSheet + 1].FolderName;
            }
        }

        /// <summary>
        /// Shows an error dialog with the specified header and content.
        /// </summary>
        /// <param name="header">The dialog header text.</param>
        /// <param name="content">The dialog content text.</param>
        private void ShowErrorDialog(string header, string content)
        {
            // The header and content fields are read when the error dialog body renders. Setting
            // the flag adds that dialog to the render tree.
            _errorDialogHeader = header;
            _errorDialogContent = content;
            _isErrorDialogVisible = true;
            _ = InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Resets all hyperlink-related state variables to their default values.
        /// </summary>
        private void ResetHyperlinkState()
        {
            // Clears only the link address, tree and selection state. _insertDisabled, _isUrl,
            // _selectedItem and _targetRowData are set by the callers.
            _sheetCellReference = string.Empty;
            _hyperlinkAddress = null;
            _isEditMode = false;
            _hyperlinkCellAddress = "A1";
            _selectedNodes = Array.Empty<string>();
            _treeviewData.Clear();
        }

        /// <summary>
        /// Renders the hyperlink dialog and the error dialog.
        /// </summary>
        /// <param name="builder">The render tree builder.</param>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The hyperlink dialog exists in the render tree only while the flag is true. Clearing
            // the flag removes the SfDialog instead of just hiding it.
            if (_isHyperlinkDialog)
            {
                builder.OpenComponent<SfDialog>(0);
                builder.AddAttribute(1, "Width", "323px");
                // The "#" + ID selector targets the parent spreadsheet's element, so the modal
                // dialog is placed over the spreadsheet.
                builder.AddAttribute(2, "Target", "#" + _parent.ID);
                builder.AddAttribute(3, "ShowCloseIcon", true);
                builder.AddAttribute(4, "AllowDragging", true);
                builder.AddAttribute(5, "IsModal", true);
                builder.AddAttribute(6, "CssClass", "e-hyperlink-dlg");
                builder.AddAttribute(7, "ChildContent", (RenderFragment)RenderHyperlinkDialogBody);
                builder.CloseComponent();
            }

            // The error dialog is rendered independently of the hyperlink dialog, so it can appear
            // while the hyperlink dialog is closed.
            if (_isErrorDialogVisible)
            {
                builder.OpenComponent<SfDialog>(8);
                builder.AddAttribute(9, "Width", "250px");
                builder.AddAttribute(10, "ShowCloseIcon", true);
                builder.AddAttribute(11, "IsModal", true);
                builder.AddAttribute(12, "Visible", _isErrorDialogVisible);
                // This keeps the flag in step when the dialog closes itself, for example through
                // its close icon. Otherwise the dialog would be rendered again as visible.
                builder.AddAttribute(13, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => { _isErrorDialogVisible = value; }));
                builder.AddAttribute(14, "ChildContent", (RenderFragment)RenderErrorDialogBody);
                // The captured instance is what InvalidOkClick hides and what Dispose releases.
                builder.AddComponentReferenceCapture(15, reference => { _errorDialogRef = (SfDialog)reference; });
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// Renders the templates and events of the hyperlink dialog.
        /// </summary>
        private void RenderHyperlinkDialogBody(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DialogTemplates>(0);
            builder.AddAttribute(1, "Header", (RenderFragment)(headerBuilder =>
            {
                // The header reads _isEditMode at render time: Edit Hyperlink for a cell that
                // already has a link, Insert Link otherwise.
                string headerText = _isEditMode ? Localizer.GetText(SpreadsheetLocaleKeys.EditHyperlink) : Localizer.GetText(SpreadsheetLocaleKeys.InsertLink);
                headerBuilder.OpenElement(0, "div");
                headerBuilder.AddAttribute(1, "id", "template");
                headerBuilder.AddAttribute(2, "title", "Insert link");
                headerBuilder.AddAttribute(3, "class", "e-icon-settings");
                headerBuilder.AddContent(4, headerText);
                headerBuilder.CloseElement();
            }));
            builder.AddAttribute(2, "Content", (RenderFragment)RenderHyperlinkTabs);
            builder.AddAttribute(3, "FooterTemplate", (RenderFragment)RenderHyperlinkFooter);
            builder.CloseComponent();

            builder.OpenComponent<DialogEvents>(4);
            // Every close of the SfDialog, not only Cancel, runs the same hide, reset and refocus
            // sequence.
            builder.AddAttribute(5, "OnClose", EventCallback.Factory.Create<BeforeCloseEventArgs>(this, HideDialogAndFocusCell));
            builder.AddAttribute(6, "Opened", EventCallback.Factory.Create<Syncfusion.Blazor.Popups.OpenEventArgs>(this, OpenedHandler));
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders the web page and document tabs of the hyperlink dialog.
        /// </summary>
        private void RenderHyperlinkTabs(RenderTreeBuilder builder)
        {
            builder.OpenComponent<SfTab>(0);
            // The tab order below must stay web page first and document second. OnSelecting and
            // HandleInsertClick both treat index 0 as URL and 1 as sheet.
            builder.AddAttribute(1, "SelectedItem", _selectedItem);
            builder.AddAttribute(2, "CssClass", "e-link-dialog");
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(tabBuilder =>
            {
                tabBuilder.OpenComponent<TabItems>(0);
                tabBuilder.AddAttribute(1, "ChildContent", (RenderFragment)(itemsBuilder =>
                {
                    itemsBuilder.OpenComponent<TabItem>(0);
                    itemsBuilder.AddAttribute(1, "ChildContent", (RenderFragment)(headerBuilder =>
                    {
                        headerBuilder.OpenComponent<TabHeader>(0);
                        headerBuilder.AddAttribute(1, "Text", Localizer.GetText(SpreadsheetLocaleKeys.WebPage));
                        headerBuilder.CloseComponent();
                    }));
                    itemsBuilder.AddAttribute(2, "ContentTemplate", (RenderFragment)RenderWebPageContent);
                    itemsBuilder.CloseComponent();

                    itemsBuilder.OpenComponent<TabItem>(3);
                    itemsBuilder.AddAttribute(4, "ChildContent", (RenderFragment)(headerBuilder =>
                    {
                        headerBuilder.OpenComponent<TabHeader>(0);
                        headerBuilder.AddAttribute(1, "Text", Localizer.GetText(SpreadsheetLocaleKeys.ThisDocument));
                        headerBuilder.CloseComponent();
                    }));
                    itemsBuilder.AddAttribute(5, "ContentTemplate", (RenderFragment)RenderDocumentContent);
                    itemsBuilder.CloseComponent();

                    itemsBuilder.OpenComponent<TabEvents>(6);
                    // Selecting fires before a tab switch, so the tree and the Insert state are
                    // prepared before the new tab's content shows.
                    itemsBuilder.AddAttribute(7, "Selecting", EventCallback.Factory.Create<SelectingEventArgs>(this, OnSelecting));
                    itemsBuilder.CloseComponent();
                }));
                tabBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders the content of the web page tab.
        /// </summary>
        private void RenderWebPageContent(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "id", "web Page details");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "e-cont");
            builder.OpenElement(4, "span");
            builder.AddAttribute(5, "class", "displayText");
            builder.AddContent(6, Localizer.GetText(SpreadsheetLocaleKeys.DisplayText));
            builder.CloseElement();
            // Both tabs render the same _targetRowData.CellValue, so display text entered in one
            // tab shows in the other after a blur.
            string displayText = _targetRowData.CellValue?.ToString() ?? "";
            builder.OpenComponent<SfTextBox>(7);
            builder.AddAttribute(8, "Value", displayText);
            builder.AddAttribute(9, "Blur", EventCallback.Factory.Create<FocusOutEventArgs>(this, TextBoxBlurHandler));
            builder.AddAttribute(10, "CssClass", "e-text");
            builder.AddAttribute(11, "Enabled", !_isFormulaCell);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "e-cont");
            builder.OpenElement(14, "span");
            builder.AddAttribute(15, "class", "url");
            builder.AddContent(16, Localizer.GetText(SpreadsheetLocaleKeys.Url));
            builder.CloseElement();
            // The URL box is filled only for URL links with a non-empty address. A new link or a
            // sheet link shows an empty box.
            string urlText = _isUrl && _hyperlinkAddress != null && !string.IsNullOrEmpty(_hyperlinkAddress.ToString()) ? _hyperlinkAddress.ToString() : "";
            builder.OpenComponent<SfTextBox>(17);
            builder.AddAttribute(18, "Placeholder", "Enter the Url");
            // Input is used rather than Blur so the Insert button's enabled state follows every
            // keystroke.
            builder.AddAttribute(19, "Input", EventCallback.Factory.Create<InputEventArgs>(this, InputHandler));
            builder.AddAttribute(20, "Value", urlText);
            builder.AddAttribute(21, "CssClass", "e-hyperlink-input");
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Renders the content of the document tab.
        /// </summary>
        private void RenderDocumentContent(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "id", "Document details");
            builder.AddAttribute(2, "class", "e-document_details");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "e-cont");
            builder.OpenElement(5, "span");
            builder.AddAttribute(6, "class", "display-text");
            builder.AddContent(7, Localizer.GetText(SpreadsheetLocaleKeys.DisplayText));
            builder.CloseElement();
            string displayText = _targetRowData.CellValue?.ToString() ?? "";
            builder.OpenComponent<SfTextBox>(8);
            builder.AddAttribute(9, "Value", displayText);
            builder.AddAttribute(10, "CssClass", "e-text");
            builder.AddAttribute(11, "Blur", EventCallback.Factory.Create<FocusOutEventArgs>(this, TextBoxBlurHandler));
            builder.AddAttribute(12, "Enabled", !_isFormulaCell);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "e-cont");
            builder.OpenElement(15, "span");
            builder.AddAttribute(16, "class", "cell-reference");
            builder.AddContent(17, Localizer.GetText(SpreadsheetLocaleKeys.ReferenceCell));
            builder.CloseElement();
            builder.OpenComponent<SfTextBox>(18);
            builder.AddAttribute(19, "CssClass", "e-cell-reference-txtbox e-text e-hyperlink-input");
            // The reference cell box has no input handler of its own. Its value comes from
            // _hyperlinkCellAddress, which KeyUpHandler and edit preparation update.
            builder.AddAttribute(20, "Value", _hyperlinkCellAddress);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "e-cont");
            builder.OpenElement(23, "span");
            builder.AddAttribute(24, "class", "e-hyperlink-sheet");
            builder.AddContent(25, Localizer.GetText(SpreadsheetLocaleKeys.Sheet));
            builder.CloseElement();
            builder.OpenComponent<SfTreeView<TreeviewSheetDetails>>(26);
            builder.AddAttribute(27, "CssClass", "e-refcont");
            // SelectedNodes is bound both ways, so the node chosen by setup or by the user is kept
            // across re-renders.
            builder.AddAttribute(28, "SelectedNodes", _selectedNodes);
            builder.AddAttribute(29, "SelectedNodesChanged", EventCallback.Factory.Create<string[]>(this, value => { _selectedNodes = value; }));
            builder.AddAttribute(30, "ChildContent", (RenderFragment)(treeBuilder =>
            {
                treeBuilder.OpenComponent<TreeViewFieldsSettings<TreeviewSheetDetails>>(0);
                treeBuilder.AddAttribute(1, "Id", "Id");
                // The tree reads the live _treeviewData list, which PopulateSheetReferenceFolders
                // clears and refills.
                treeBuilder.AddAttribute(2, "DataSource", (IEnumerable<TreeviewSheetDetails>)_treeviewData);
                treeBuilder.AddAttribute(3, "Text", "FolderName");
                treeBuilder.AddAttribute(4, "ParentID", "ParentId");
                treeBuilder.AddAttribute(5, "HasChildren", "HasSubFolders");
                treeBuilder.AddAttribute(6, "Expanded", "Expanded");
                treeBuilder.CloseComponent();

                treeBuilder.OpenComponent<TreeViewEvents<TreeviewSheetDetails>>(7);
                // NodeSelecting, not SelectedNodesChanged, is what copies the node text into
                // _sheetCellReference for the link address.
                treeBuilder.AddAttribute(8, "NodeSelecting", EventCallback.Factory.Create<NodeSelectEventArgs>(this, NodeSelectingHandler));
                treeBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Renders the insert/update and cancel buttons of the hyperlink dialog.
        /// </summary>
        private void RenderHyperlinkFooter(RenderTreeBuilder builder)
        {
            builder.OpenComponent<SfButton>(0);
            builder.AddAttribute(1, "id", "insertButton");
            builder.AddAttribute(2, "class", "e-control e-btn e-primary");
            // Enabled only when the active tab holds a usable address. The label reads Update when
            // an existing link is being edited.
            builder.AddAttribute(3, "Disabled", _insertDisabled);
            builder.AddAttribute(4, "data-ripple", "true");
            builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, HandleInsertClick));
            builder.AddAttribute(6, "Content", _isEditMode ? Localizer.GetText(SpreadsheetLocaleKeys.Update) : Localizer.GetText(SpreadsheetLocaleKeys.Insert));
            builder.CloseComponent();

            builder.OpenComponent<SfButton>(7);
            builder.AddAttribute(8, "id", "cancelButton");
            builder.AddAttribute(9, "class", "e-control e-btn");
            builder.AddAttribute(10, "data-ripple", "true");
            // Cancel discards all edits through the same reset path used by the dialog's close
            // event.
            builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, HideDialogAndFocusCell));
            builder.AddAttribute(12, "ChildContent", (RenderFragment)(contentBuilder =>
            {
                contentBuilder.AddContent(0, Localizer.GetText(SpreadsheetLocaleKeys.Cancel));
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders the header, content and OK button of the error dialog.
        /// </summary>
        private void RenderErrorDialogBody(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DialogTemplates>(0);
            builder.AddAttribute(1, "Header", (RenderFragment)(headerBuilder =>
            {
                // The header and content are read when this body renders, so ShowErrorDialog must
                // set them before it sets the visibility flag.
                headerBuilder.AddContent(0, _errorDialogHeader);
            }));
            builder.AddAttribute(2, "Content", (RenderFragment)(contentBuilder =>
            {
                contentBuilder.AddContent(0, _errorDialogContent);
            }));
            builder.CloseComponent();

            builder.OpenComponent<DialogButtons>(3);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(buttonsBuilder =>
            {
                buttonsBuilder.OpenComponent<DialogButton>(0);
                buttonsBuilder.AddAttribute(1, "Content", Localizer.GetText(SpreadsheetLocaleKeys.OkButton));
                buttonsBuilder.AddAttribute(2, "IsPrimary", true);
                // OK hides the captured dialog instance and clears the flag that keeps the error
                // dialog in the render tree.
                buttonsBuilder.AddAttribute(3, "OnClick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, InvalidOkClick));
                buttonsBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
