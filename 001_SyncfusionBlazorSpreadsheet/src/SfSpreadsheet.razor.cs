/*
 * Implements the spreadsheet editor component: it owns the XlsIO workbook, a list of per-sheet
 * view models kept in the same order as the workbook's worksheets, and one controller per feature,
 * all created in OnInitializedAsync and handed this instance. Public async methods check feature
 * flags and sheet protection, usually move the selection onto the target range, and then call a
 * controller or publish a named event through EventAggregator for the child components that
 * subscribe to it. The browser side is driven through JS interop keyed by DataId:
 * OnAfterScriptRendered initializes it with GetClientOption, InvokeSuccessAsync pushes later
 * state, and ComponentDispose destroys it and releases every controller. Many methods index
 * WorkBook.Worksheets and Spreadsheets with the same number, so the two lists must stay in step.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Internal;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.Spinner;
using Syncfusion.Blazor.Spreadsheet.Internal;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.Ribbon;
using Syncfusion.XlsIO;
using Syncfusion.Blazor;

namespace Syncfusion.Blazor.Spreadsheet
{
    /// <summary>
    ///
    /// The Spreadsheet component renders a spreadsheet editor that provides formula calculation,
    /// formatting, sorting, filtering, conditional formatting, data validation, hyperlinks,
    /// images, charts, and import/export capabilities.
    ///
    /// It supports sheet management, undo/redo, protection, and MCP tool exposure.
    ///
    /// </summary>
    public partial class SfSpreadsheet : SfBaseComponent
    {
        /// <summary>
        /// Specifies the height of the Spreadsheet. By default, it sets to auto.
        /// </summary>
        [Parameter]
        public string Height { get; set; } = "auto";

        /// <summary>
        /// Specifies the width of the Spreadsheet component.
        /// By default, it sets to auto.
        /// </summary>
        /// <value>The default value is auto.</value>
        [Parameter]
        public string Width { get; set; } = "auto";

        /// <summary>
        /// Sets a CSS class name to modify the UI and styles of an component. You can add single or multiple
        /// classes separated by a space.
        /// </summary>
        [Parameter]
        public string CssClass { get; set; } = string.Empty;

        /// <summary>
        ///  Specifies the number of columns in a Spreadsheet.
        ///  By default, it sets to 200.
        /// </summary>
        [Parameter]
        public int ColumnCount { get; set; } = 200;

        /// <summary>
        ///  Specifies the number of rows in a Spreadsheet.
        ///  By default, it sets to 1000.
        /// </summary>
        [Parameter]
        public int RowCount { get; set; } = 1000;

        /// <summary>
        /// Specifies whether users can insert hyperlink or not.
        /// By default, it sets to true.
        /// <br />
        /// If it is set to false, users can not insert hyperlink into Spreadsheet.
        /// </summary>
        [Parameter]
        public bool AllowHyperlink { get; set; } = true;

        /// <summary>
        ///  Specifies whether autofill in Spreadsheet is allowed or not.
        ///  By default, it sets to true.
        /// <br />
        /// If it is set to false, users can not autofill values into the cell.
        /// </summary>
        [Parameter]
        public bool AllowAutofill { get; set; } = true;

        /// <summary>
        /// Specifies whether merge cells is allowed or not.
        /// By default, it sets to true.
        /// <br />
        /// If it is set to false , then users can not merge the cells in spreadsheet.
        /// </summary>
        [Parameter]
        public bool AllowMerge { get; set; } = true;

        /// <summary>
        /// Specifies whether sorting cells is allowed or not.
        /// By default, it sets to true.
        /// <br />
        /// If it is set to false, then users can not sort the cells in Spreadsheet.
        /// </summary>
        [Parameter]
        public bool AllowSorting { get; set; } = true;

        /// <summary>
        /// Specifies a value that indicates whether to show or hide the formula bar.
        /// By default, it sets to true.
        /// <br />
        /// If it is set to false, then users can not view the formula bar in Spreadsheet.
        /// </summary>
        [Parameter]
        public bool ShowFormulaBar { get; set; } = true;

        /// <summary>
        /// Specify the context menu items of the component.
        /// </summary>
        internal object ContextMenuItems { get; set; } = new List<object>
        {
            "Insert",
            "Delete",
            "Duplicate",
            "Rename",
            "Hide",
            "Protect Sheet",
            "Move Right",
            "Move Left",
            "Cut",
            "Copy",
            "Paste",
            "Hyperlink",
            "Edit Hyperlink",
            "Open Hyperlink",
            "Remove Hyperlink",
            "Sort",
            "Insert Left",
            "Insert Right",
            "Insert Rows Above",
            "Insert Rows Below",
            "Clear Content",
            "Filter"
        };

        /// <summary>
        /// Specifies whether to enable or disable the context menu of the component.
        /// </summary>
        [Parameter]
        public bool EnableContextMenu { get; set; } = true;


        /// <summary>
        /// Specifies whether  clipboard action is allowed or not.
        /// By default, it sets to true.
        /// <br />
        /// If it is set to false, then users can not apply cut, copy and paste actions in Spreadsheet.
        /// </summary>
        [Parameter]
        public bool EnableClipboard { get; set; } = true;

        /// <summary>
        /// Specifies whether text formatting is allowed or not.
        /// By default, it sets to true.
        /// <br />
        /// If it is set to false, then users can not perform text formatting in Spreadsheet.
        /// </summary>
        [Parameter]
        public bool AllowCellFormatting { get; set; } = true;

        /// <summary>
        /// Specifies whether enable image or not. By default it will be true.
        /// </summary>
        [Parameter]
        public bool AllowImage { get; set; } = true;

        /// <summary>
        /// Specifies whether enable ribbon chart or not. By default it will be true.
        /// </summary>
        [Parameter]
        public bool AllowChart { get; set; } = true;

        /// <summary>
        /// Specifies the custom font names for the spreadsheet.
        /// </summary>
        [Parameter]
        public List<string> CustomFonts { get; set; } = new List<string>();

        /// <summary>
        /// Specifies whether enable filtering or not.
        /// By default, it sets to true.
        /// <br />
        /// If it is sets to false , then users can not filter values in Spreadsheet.
        /// </summary>
        [Parameter]
        public bool AllowFiltering { get; set; } = true;

        /// <summary>
        /// Specifies whether editing in spreadsheet is allowed or not.
        /// By default, it sets to true.
        /// <br />
        /// If it is sets to false ,then editing in Spreadsheet will not be allowed.
        /// </summary>
        [Parameter]
        public bool AllowEditing { get; set; } = true;

        /// <summary>
        /// Specifies whether column and row can be resizable or not.
        /// By default, it sets to true.
        /// <br />
        /// If it is sets to false, then users can not resize columns and rows in Spreadsheet.
        /// </summary>
        [Parameter]
        public bool AllowResizing { get; set; } = true;

        /// <summary>
        /// Specifies whether formatting number in Spreadsheet is allowed or not.
        /// By default, it sets to true.
        /// <br />
        /// If it is sets to false, then users can not perform number formatting in Spreadsheet.
        /// </summary>
        [Parameter]
        public bool AllowNumberFormatting { get; set; } = true;

        /// <summary>
        /// Specifies whether conditional formatting is allowed or not.
        /// By default, it sets to true.
        /// <br />
        /// If it is sets to false, then users can not perform conditional formatting in Spreadsheet.
        /// </summary>
        [Parameter]
        public bool AllowConditionalFormat { get; set; } = true;

        /// <summary>
        /// Specifies whether insert sheet is allowed or not.
        /// By default, it sets to true.
        /// <br />
        /// If it is sets to false, then users can not insert sheet in Spreadsheet.
        /// </summary>
        [Parameter]
        public bool AllowInsert { get; set; } = true;

        /// <summary>
        /// Specifies whether delete sheet is allowed or not.
        /// By default, it sets to true.
        /// <br />
        /// If it is sets to false, then users can not delete sheet in Spreadsheet.
        /// </summary>
        [Parameter]
        public bool AllowDelete { get; set; } = true;

        /// <summary>
        /// Specifies which mode(automatic or manual) the formulas can be recalculated.
        /// </summary>
        [Parameter]
        public string CalculationMode { get; set; } = "Automatic";

        /// <summary>
        /// Specifies whether the wrap text can be enabled or not in spreadsheet.
        /// By default,it sets to true
        /// <br />
        /// If it is sets to false , then the wrap
        /// text cannot be enabled in Spreadsheet.
        /// </summary>
        [Parameter]
        public bool AllowTextWrap { get; set; } = true;

        /// <summary>
        /// Specifies whether the undo and redo actions can be performed or not in Spreadsheet.
        /// By default,it sets to true
        /// <br />
        /// If it is sets to false , then the undo and redo
        /// cannot be performed in Spreadsheet.
        /// </summary>
        [Parameter]
        public bool AllowUndoRedo { get; set; } = true;

        /// <summary>
        /// Specifies whether the key-based spreadsheet editing actions like cut, copy, paste,
        /// find, go to, cell edit, bold, italic, underline, and alignment using keyboard shortcuts
        /// can be performed or not in Spreadsheet.
        /// By default, it sets to true.
        /// <br />
        /// If it is sets to false, then the shortcut actions cannot be performed in Spreadsheet.
        /// </summary>
        [Parameter]
        public bool EnableKeyboardShortcut { get; set; } = true;

        /// <summary>
        /// Specifies whether the cell navigation in Spreadsheet can be performed or not.
        /// By default, it sets to true.
        /// <br />
        /// If it is sets to false, then the cell navigation cannot be performed in Spreadsheet.
        /// </summary>
        [Parameter]
        public bool EnableKeyboardNavigation { get; set; } = true;

        /// <summary>
        /// Specifies whether enable or disable the save operation. By default the save operation is enabled.
        /// </summary>
        [Parameter]
        public bool AllowSave { get; set; } = true;


        /// <summary>
        /// Specifies whether enable or disable the open operation. By default the open operation is enabled.
        /// </summary>
        [Parameter]
        public bool AllowOpen { get; set; } = true;

        /// <summary>
        /// Gets an array of bytes that represents the Excel document for two-way binding. Or
        /// Allows getting the Spreadsheet source to bind the spreadsheet from a stream.
        /// </summary>
        [Parameter]
        public byte[] DataSource { get; set; }

        /// <summary>
        /// Specifies whether the sheet tab is shown or not. By default, sheet tab is shown.
        /// </summary>
        [Parameter]
        public bool ShowSheetTabs { get; set; } = true;

        /// <summary>
        /// Specifies whether the aggregate option is shown or not. By default, aggregate option is shown.
        /// </summary>
        [Parameter]
        public bool ShowAggregate { get; set; } = true;

        /// <summary>
        /// Specifies whether the data validation option is shown or not. By default, data validation option is shown.
        /// </summary>
        [Parameter]
        public bool AllowDataValidation { get; set; } = true;

        /// <summary>
        /// Specifies whether the find and replace option is shown or not. By default, find and replace option is shown.
        /// </summary>
        [Parameter]
        public bool AllowFindAndReplace { get; set; } = true;

        /// <summary>
        /// Specifies whether invalid data highlights are shown in Spreadsheet.
        /// </summary>
        [Parameter]
        public bool ShowInvalidDataHighlights { get; set; }

        /// <summary>
        /// The SpreadSheet source for the specified Spreadsheet data source.
        /// </summary>
        internal List<Sheet> Spreadsheets { get; set; } = new List<Sheet>();

        /// <summary>
        /// It is used to initialize spreadsheet ribbon property.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal FontStyleController FontStyleController { get; set; }

        /// <summary>
        /// It is used to initialize spreadsheet ribbon property.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal NumberFormatController NumberFormatController { get; set; }

        /// <summary>
        /// It is used to initialize spreadsheet ribbon property.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal ProtectionController ProtectionController { get; set; }

        /// <summary>
        /// It is used to initialize spreadsheet ribbon property.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal NamedRangeController NamedRangeController { get; set; }

        /// <summary>
        /// Applies sorting to whatever range is currently selected, since ApplySorting receives
        /// only a direction; SortRangeAsync moves the selection first when it is given an address.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal SortController SortController { get; set; }

        /// <summary>
        /// It is used to initialize spreadsheet ribbon property.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal HyperlinkController HyperlinkController { get; set; }

        /// <summary>
        /// It is used to initialize spreadsheet ribbon property.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal ColumnManagementController ColumnManagementController { get; set; }

        /// <summary>
        /// Used to initialize spreadsheet row property.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal RowManagementController RowManagementController { get; set; }

        /// <summary>
        /// Used to initialize spreadsheet clear cells property.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal MergeCellController MergeCellController { get; set; }

        /// <summary>
        /// Clears contents, formats or hyperlinks on the current selection; ClearAsync prepares
        /// that selection before calling ApplyClear with the chosen operation.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal ClearController ClearController { get; set; }

        /// <summary>
        /// It is used to initialize spreadsheet ribbon property.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal ClipboardController ClipboardController { get; set; }

        /// <summary>
        /// It is used to initialize spreadsheet ribbon property.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal FileHandlingController FileHandlingController { get; set; }

        /// <summary>
        /// It is used to initialize spreadsheet popup property.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal PopupController PopupController { get; set; }

        /// <summary>
        /// It is used to initialize spreadsheet context menu property.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal ContextMenuController ContextMenuController { get; set; }

        /// <summary>
        /// It is used to initialize spreadsheet conditional formatting property.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal ConditionalFormattingController ConditionalFormattingController { get; set; }

        /// <summary>
        /// It is used to initialize spreadsheet chart property.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal ChartController ChartController { get; set; }

        /// <summary>
        /// Adds and removes validation rules, and SaveAsStreamAsync asks it to strip them from the
        /// workbook when AllowDataValidation is false.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal DataValidationController DataValidationController { get; set; }

        /// <summary>
        /// Injected JS runtime used by every interop call; ComponentDispose sets it to null, so
        /// interop through this property is no longer possible after disposal.
        /// </summary>
        [Inject]
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal IJSRuntime JSRuntime { get; set; }

        [Inject]
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal HttpClient Http { get; set; }

        internal SfSpinner SpinnerRef { get; set; }

        /// <summary>
        /// Checks sheet-qualified addresses and writes single values or ranges; UpdateCellAsync and
        /// UpdateCellsAsync route every write through it.
        /// </summary>
        internal EditController EditController { get; set; }

        internal string ClipboardState { get; set; }

        /// <summary>
        /// A new GUID per instance, passed as the first argument of every sfBlazor.Spreadsheet
        /// call, so two spreadsheets on one page address different script-side instances.
        /// </summary>
        internal string DataId { get; } = $"SfSpreadsheet-{Guid.NewGuid()}";

        /// <summary>
        /// Named-event hub shared by this component and its children; the public ribbon, menu and
        /// sheet methods publish to it instead of calling child components directly, and
        /// ComponentDispose clears its event list.
        /// </summary>
        internal EventAggregator EventAggregator { get; set; } = new EventAggregator();

        internal Insert InsertModule { get; set; }

        internal ExcelLibrary ExcelLibrary { get; set; }

        internal VirtualScrollController VirtualScrollController { get; set; }

        internal AutofillController AutofillController { get; set; }

        internal ImageController ImageController { get; set; }

        /// <summary>
        /// Holds the undo and redo stacks; Undo, Redo and the filter-clearing methods push commands
        /// or entries onto them.
        /// </summary>
        internal HistoryManager HistoryManagerModule { get; set; }

        internal FilterController FilterModule { get; set; }

        /// <summary>
        /// Zero-based index of the shown sheet into both Spreadsheets and WorkBook.Worksheets; the
        /// rest of the component reads this value, while the ActiveSheetIndex parameter only feeds
        /// it through CompleteInitialAction.
        /// </summary>
        internal int ActiveSheet { get; set; }

        /// <summary>
        /// The XlsIO workbook with the cell data; OnParametersSetAsync sets it to null before a
        /// reload, and CompleteInitialAction reads WorkBook.ActiveSheetIndex right after
        /// FileHandlingController.CreateWorkSheet, so a workbook has to be in place by then.
        /// </summary>
        internal IWorkbook WorkBook { get; set; }

        internal string ExternalPasteValues { get; set; }

        internal bool IgnoreDivBlur { get; set; }

        /// <summary>
        /// Tells subscribers what caused a refresh; ModelChanged sets it, and the filter methods
        /// set it only around their ContentStateChange notification and reset it to empty
        /// immediately afterwards.
        /// </summary>
        internal string RequestType { get; set; }

        internal bool IsSelection { get; set; }

        [Inject]
        internal ISyncfusionStringLocalizer Localizer { get; set; }

        /// <summary>
        /// Interop bridge created before any controller; its Init runs before the script's
        /// initialize call and its GetRef result is passed to that call.
        /// </summary>
        internal SpreadsheetJSInteropAdaptor _jsAdaptor { get; set; }

        /// <summary>
        /// Reference to the root div from the markup, handed to the script's initialize call as the
        /// host element.
        /// </summary>
        private ElementReference _element { get; set; }

        internal string ComboBoxVal { get; set; }

        /// <summary>
        /// Copied from the Syncfusion service during OnAfterScriptRendered; GetClass reads the
        /// service directly rather than this copy.
        /// </summary>
        internal bool IsDeviceMode { get; set; }

        internal ConditionalFormattingDialog conditionalFormattingDialogRef { get; set; }

        internal DataValidationDialog DataValidationDialog { get; set; }

        internal FindAndReplaceDialog FindAndReplaceDialogReference { get; set; }

        /// <summary>
        /// The sheet protection dialog of this spreadsheet, whose ranges and settings the static
        /// getters of SpreadsheetProtectionDialog return.
        /// </summary>
        internal SpreadsheetProtectionDialog ProtectionDialogReference { get; set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        internal FindReplaceController FindReplaceControllerInstance { get; set; }

        internal MemoryStream PendingOpenStream { get; set; }

        /// <summary>
        /// Show Name manager manually from Name box or custom button.
        /// </summary>
        internal void OpenNameManagerDialog()
        {
            // This flag is two-way bound to the NameManagerDialog's IsVisible, so setting it opens
            // the dialog on the next render and the dialog can set it back when it closes.
            isNameManagerVisible = true;
            // The render is queued through InvokeAsync so the method works from outside the
            // renderer's context; the returned task is discarded, so the caller does not wait for
            // the render.
            _ = this.InvokeAsync(this.StateHasChanged);
        }

        internal bool isNameManagerVisible;

        internal List<string> NameBoxItems { get; set; } = new List<string>();

        internal bool IsNameRange { get; set; } = true;

        /// <summary>
        /// Defined names known to the component; AddDefinedNameAsync validates new names against
        /// this list and RemoveDefinedNameAsync looks names up in it case-insensitively.
        /// </summary>
        internal List<NamedRangeInfo> NamedRanges { get; set; } = new List<NamedRangeInfo>();

        internal string WorkbookNameDuringOpen { get; set; }

        /// <summary>
        /// Specifies the id of the Spreadsheet component.
        /// </summary>
        [Parameter]
        public string ID { get; set; }

        /// <summary>
        /// The DataSource array last loaded; OnParametersSetAsync compares by reference, so a new
        /// array reloads even with identical bytes, while changing bytes inside the same array does
        /// not reload.
        /// </summary>
        private byte[] _dataSource { get; set; }

        /// <summary>
        /// While true, CompleteInitialAction skips restoring filtered columns;
        /// OnAfterScriptRendered sets it back to false once the script is initialized.
        /// </summary>
        internal bool IsNewWorkbook { get; set; }

        private int _activeSheetIndex;

        /// <summary>
        /// Set by the ActiveSheetIndex setter and read only by CompleteInitialAction; nothing in
        /// this class resets it, so once the parameter has been supplied it is preferred on every
        /// later load.
        /// </summary>
        private bool IsActiveSheetIndexFromUser;

        /// <summary>
        /// Becomes true only after the script's initialize call returns; InvokeSuccessAsync and
        /// ComponentDispose check it so no contentReady or destroy call targets a script instance
        /// that was never created.
        /// </summary>
        private bool IsScriptRendered;

        /// <summary>
        /// Set at the end of ComponentDispose so the script's destroy call is issued at most once
        /// even if disposal runs again.
        /// </summary>
        private bool isDestroyed;

        /// <summary>
        /// Names Blazor as the primary licensing platform; the markup passes this context to
        /// LicenseContextProvider.
        /// </summary>
        private LicenseContext spreadsheetLicenseContext = new LicenseContext
        {
            PrimaryPlatform = new Syncfusion.Licensing.Platform[] { Syncfusion.Licensing.Platform.Blazor }
        };

        /// <summary>
        /// Sets and gets the active sheet in Spreadsheet.
        /// </summary>
        [Parameter]
        public int ActiveSheetIndex
        {
            // Returns the requested index as supplied; the sheet actually shown is ActiveSheet,
            // which may differ when this index is out of range or points to a hidden sheet.
            get { return _activeSheetIndex; }
            set
            {
                // The value is stored without range checks here; CompleteInitialAction validates
                // it against the sheet list before using it.
                _activeSheetIndex = value;

                // Set this true when user specified this to Active Sheet.
                IsActiveSheetIndexFromUser = true;
            }
        }

        /// <summary>
        /// This method is used to perform cell editing actions.
        /// </summary>
        [Parameter]
        [JsonIgnore]
        public Action<CellEditingEventArgs> CellEditing { get; set; }

        /// <summary>
        /// Triggers after completing the cell editing action.
        /// </summary>
        [Parameter]
        [JsonIgnore]
        public Action<CellSavedEventArgs> CellSaved { get; set; }

        /// <summary>
        /// This method is used to perform actions before performing cut,copy.
        /// </summary>
        [Parameter]
        [JsonIgnore]
        public EventCallback<CutCopyActionBeginEventArgs> CutCopyActionBegin { get; set; }

        /// <summary>
        /// This method is used to performing the actions before paste in Spreadsheet.
        /// </summary>
        [Parameter]
        [JsonIgnore]
        public EventCallback<PastingEventArgs> Pasting { get; set; }

        /// <summary>
        /// This method is used to perform actions before saving the Excel file.
        /// </summary>
        [Parameter]
        public EventCallback<BeforeSaveEventArgs> BeforeSave { get; set; }

        /// <summary>
        /// This method is used to perform actions before starting the column resizing action in Spreadsheet.
        /// </summary>
        [Parameter]
        public EventCallback<ColumnResizingEventArgs> ColumnResizing { get; set; }

        /// <summary>
        /// This method is used to  perform action before adding a worksheet to the Spreadsheet.
        /// </summary>
        [Parameter]
        public EventCallback<WorksheetAddingEventArgs> WorksheetAdding { get; set; }

        /// <summary>
        /// This method is used to performs action after resizing the column in Spreadsheet.
        /// </summary>
        [Parameter]
        public EventCallback<ColumnResizedEventArgs> ColumnResized { get; set; }

        /// <summary>
        /// This method is used to performs actions before starting the row resizing action in Spreadsheet.
        /// </summary>
        [Parameter]
        public EventCallback<RowResizingEventArgs> RowResizing { get; set; }

        /// <summary>
        /// This method is used to performs actions after resizing the row in Spreadsheet.
        /// </summary>
        [Parameter]
        public EventCallback<RowResizedEventArgs> RowResized { get; set; }

        /// <summary>
        /// This method is used to perform actions before creating a hyperlink in a cell.
        /// </summary>
        [Parameter]
        public EventCallback<HyperlinkCreatingEventArgs> HyperlinkCreating { get; set; }

        /// <summary>
        /// This method is used to performs the actions before open a hyperlink in a cell.
        /// </summary>
        [Parameter]
        public EventCallback<HyperlinkClickEventArgs> HyperlinkClick { get; set; }

        /// <summary>
        /// This method is used to performs the actions after creating a hyperlink in a cell.
        /// </summary>
        [Parameter]
        public EventCallback<HyperlinkCreatedEventArgs> HyperlinkCreated { get; set; }

        /// <summary>
        /// For autofill action this method will be triggering before starting the action.
        ///
        /// </summary>
        /// <event cref="ActionEventArgs">ActionEventArgs</event>
        /// <event cref="AutofillRequestTypes">AutofillRequestTypes</event>
        [Parameter]
        [JsonIgnore]
        public EventCallback<AutofillActionBeginEventArgs> AutofillActionBegin { get; set; }

        /// <summary>
        /// For autofill action this method will be triggering after completing the action.
        ///
        /// </summary>
        /// <event cref="ActionEventArgs">ActionEventArgs</event>
        /// <event cref="AutofillRequestTypes">AutofillRequestTypes</event>
        [Parameter]
        [JsonIgnore]
        public EventCallback<AutofillActionEndEventArgs> AutofillActionEnd { get; set; }

        /// <summary>
        /// Triggers after text selection in Spreadsheet.
        /// </summary>
        [Parameter]
        [JsonIgnore]
        public EventCallback<SelectedEventArgs> Selected { get; set; }

        /// <summary>
        /// This method is used to perform customization of cells styles before rendering.
        /// </summary>
        [Parameter]
        [JsonIgnore]
        public Action<CellFormattingEventArgs> CellFormatting { get; set; }

        /// <summary>
        /// Raised before an Spreadsheet toolbar, context menu or keyboard shortcut.
        /// </summary>
        [Parameter]
        [JsonIgnore]
        public Action<ActionBeginningEventArgs> ActionBeginning { get; set; }

        /// <summary>
        /// Raised after an Spreadsheet toolbar, context menu or keyboard shortcut.
        /// </summary>
        [Parameter]
        [JsonIgnore]
        public Action<ActionCompletedEventArgs> ActionCompleted { get; set; }

        /// <summary>
        /// Raised after Spreadsheet displays a toolbar action failure notification.
        /// </summary>
        [Parameter]
        [JsonIgnore]
        public Action<ActionFailedEventArgs> ActionFailed { get; set; }

        /// <summary>
        /// Raised after the Spreadsheet component is created on the client.
        /// </summary>
        [Parameter]
        [JsonIgnore]
        public EventCallback<object> Created { get; set; }

        /// <summary>
        /// Triggers when conditional formatting is performed in Spreadsheet.
        /// </summary>
        [Parameter]
        [JsonIgnore]
        public EventCallback<ConditionalFormattingEventArgs> ConditionalFormatting { get; set; }

        /// <summary>
        /// This method is used to perform actions before opening the file menu popup.
        /// </summary>
        [Parameter]
        [JsonIgnore]
        public EventCallback<FileMenuOpenCloseEventArgs> FileMenuOpening { get; set; }

        /// <summary>
        /// This method is used to perform actions before closing the file menu popup.
        /// </summary>
        [Parameter]
        [JsonIgnore]
        public EventCallback<FileMenuOpenCloseEventArgs> FileMenuClosing { get; set; }

        /// <summary>
        /// This method is used to perform actions before opening the context menu popup.
        /// </summary>
        [Parameter]
        [JsonIgnore]
        public EventCallback<ContextMenuOpenCloseEventArgs> ContextMenuOpening { get; set; }

        /// <summary>
        /// This method is used to perform actions before closing the context menu popup.
        /// </summary>
        [Parameter]
        [JsonIgnore]
        public EventCallback<ContextMenuOpenCloseEventArgs> ContextMenuClosing { get; set; }

        /// <summary>
        /// Triggers when a WebMCP tool is executed.
        /// </summary>
        [Parameter]
        [JsonIgnore]
        public EventCallback<SpreadsheetWebMcpExecuteEventArgs> OnWebMcpExecute { get; set; }

        /// <summary>
        /// Enables the WebMCP tool support. If false, tools will not be enabled.
        /// </summary>
        [Parameter]
        [JsonPropertyName("enableWebMcp")]
        [DefaultValue(false)]
        public bool EnableWebMcp { get; set; }

        /// <summary>
        /// Internal options for WebMCP.
        /// </summary>
        internal WebMcpAdapter _webMcpAdapter;

        internal bool EnableRtl { get; set; }

        internal bool HasWebMcpSettingsChanges { get; set; }

        internal SpreadsheetWebMcpSettings WebMcpSettings { get; set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [JsonIgnore]
        [Parameter]
        public RenderFragment ChildContent { get; set; }

        /// <summary>
        /// Creates every controller with a reference to this component before any sheet is built,
        /// then runs CompleteInitialAction, which already relies on FileHandlingController,
        /// FilterModule and the sizing helpers being present.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // The interop adaptor is created first so it exists before any controller or the later
            // OnAfterScriptRendered call uses it.
            _jsAdaptor = new SpreadsheetJSInteropAdaptor(this);
            InsertModule = new Insert(this);
            AutofillController = new AutofillController(this);
            VirtualScrollController = new VirtualScrollController(this);
            ImageController = new ImageController(this);
            ExcelLibrary = new ExcelLibrary(this);
            FontStyleController = new FontStyleController(this);
            NumberFormatController = new NumberFormatController(this);
            ClearController = new ClearController(this);
            NamedRangeController = new NamedRangeController(this);
            ProtectionController = new ProtectionController(this);
            SortController = new SortController(this);
            // The file-handling controller receives its own XlsIO ExcelEngine, from which
            // workbooks are created and opened.
            FileHandlingController = new FileHandlingController(this, new Syncfusion.XlsIO.ExcelEngine());
            ColumnManagementController = new ColumnManagementController(this);
            RowManagementController = new RowManagementController(this);
            MergeCellController = new MergeCellController(this);
            ClipboardController = new ClipboardController(this);
            EditController = new EditController(this);
            // PopupController and ContextMenuController receive the injected localizer, so their
            // texts follow the current culture.
            PopupController = new PopupController(this, Localizer);
            HistoryManagerModule = new HistoryManager(this);
            // RTL is read once from the global service options at initialization; later changes to
            // that option do not reach this instance.
            EnableRtl = SyncfusionService.options.EnableRtl;
            HyperlinkController = new HyperlinkController(this);
            FilterModule = new FilterController(this);
            ContextMenuController = new ContextMenuController(this, Localizer);
            ConditionalFormattingController = new ConditionalFormattingController(this);
            ChartController = new ChartController(this);
            DataValidationController = new DataValidationController(this);
            FindReplaceControllerInstance = new FindReplaceController(this);
            // FeatureList starts empty for every initialization.
            FeatureList = new();
            // Telemetry is logged with false and no feature name for component creation, while
            // public methods later log with true and a feature name.
            SpreadsheetTelemetry.LogTelemetry(this, false, string.Empty);
            // Builds the first sheet set and picks the active sheet; this must come after the
            // controllers above because it calls into them.
            await CompleteInitialAction().ConfigureAwait(false);
        }

        /// <summary>
        /// Set of feature names; OnInitializedAsync replaces it with a new empty set.
        /// </summary>
        internal HashSet<string> FeatureList { get; set; } = new();

        /// <summary>
        /// Returns the CSS class for a column header's sort icon, or an empty string when the
        /// column is not the primary sort key. Only the first sort field is examined, and its Key
        /// is compared directly with colIndex, so callers must pass the index in the same
        /// convention XlsIO uses for sort keys. Example: a descending first sort field whose Key
        /// equals colIndex yields e-sortdesc-filter; any other order yields e-sortasc-filter.
        /// </summary>
        internal string IsColumnSorted(int colIndex)
        {
            IWorksheet worksheet = ExcelLibrary.GetActiveWorksheet();

            // No worksheet or no sort fields means nothing has been sorted, so no icon class is
            // returned.
            if (worksheet?.DataSorter?.SortFields is null)
            {
                return string.Empty;
            }

            // Sort fields from the autofilter's sorter take precedence, so a sort started from a
            // filter dropdown wins over a plain range sort.
            ISortFields sortFields = (worksheet.AutoFilters.DataSorter.SortFields is not null) ? worksheet.AutoFilters.DataSorter.SortFields : worksheet.DataSorter.SortFields;
            if (sortFields.Count == 0)
            {
                return string.Empty;
            }

            // Only the first sort field counts; secondary keys never receive an icon.
            ISortField sortField = sortFields[0];
            if (sortField.Key != colIndex)
            {
                return string.Empty;
            }

            return sortField.Order != OrderBy.Descending ? "e-sortasc-filter" : "e-sortdesc-filter";
        }

        /// <summary>
        /// Reloads everything when a different DataSource array arrives: the sheet models and
        /// workbook are dropped, CompleteInitialAction rebuilds them from the new bytes, and the
        /// footer tabs and sheet view are refreshed afterwards.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            // Reference comparison: a parent re-render that passes the same array instance does
            // not trigger a reload.
            if (this.DataSource != _dataSource)
            {
                // Emptying the sheet list is what makes CompleteInitialAction create worksheets
                // again from the new DataSource.
                Spreadsheets.Clear();
                WorkBook = null;
                _dataSource = this.DataSource;
                await CompleteInitialAction().ConfigureAwait(false);
                // Sheet tabs are refreshed only after the new sheets exist, then the view is
                // rebuilt with false passed to InitializeSpreadsheetView.
                EventAggregator.Notify("UpdateFooterTabItems", null);
                FileHandlingController.InitializeSpreadsheetView(false);
            }
        }

        /// <summary>
        /// Runs once the component's script is available: it initializes the browser-side
        /// spreadsheet with the current client options, raises Created, and optionally registers
        /// WebMCP tools. The order matters, because IsScriptRendered must be true before
        /// InvokeSuccessAsync will push anything to the browser.
        /// </summary>
        internal override async Task OnAfterScriptRendered()
        {
            // Adaptor setup runs before initialize so the reference passed to the script is ready.
            _jsAdaptor?.Init();

            this.IsDeviceMode = this.SyncfusionService.IsDeviceMode;
            // The browser instance is keyed by DataId and receives the root element, the current
            // sheet and permission options, and the adaptor reference for callbacks into .NET.
            await SfBaseUtils.InvokeMethod(
                this.JSRuntime,
                "sfBlazor.Spreadsheet.initialize",
                this.DataId,
                this._element,
                this.GetClientOption(),
                _jsAdaptor?.GetRef()).ConfigureAwait(true);
            // From here on InvokeSuccessAsync and ComponentDispose may talk to the script;
            // IsNewWorkbook is cleared so later loads restore filtered columns again.
            IsScriptRendered = true;
            IsNewWorkbook = false;

            // Created is raised after the script is ready, so handlers can call public methods
            // that reach the browser.
            if (Created.HasDelegate)
            {
                await Created.InvokeAsync(null).ConfigureAwait(true);
            }

            // The adapter is created lazily and only once; a later EnsureWebMcpAdapter call reuses
            // this instance.
            if (this.EnableWebMcp && _webMcpAdapter == null)
            {
                _webMcpAdapter = new WebMcpAdapter(this);
            }

            if (this.EnableWebMcp && _webMcpAdapter != null && _jsAdaptor != null)
            {
                // Registration failures from JS, invalid state or cancellation are written to the
                // debug output and swallowed so they never stop the component from finishing its
                // first render; other exception types still propagate.
                try
                {
                    await _webMcpAdapter.RegisterWebMcpToolsAsync().ConfigureAwait(true);
                }
#pragma warning disable CS0168
                catch (JSException jsExp)
                {
                    // WebMCP tool registration failures should not impact component rendering
                    System.Diagnostics.Debug.WriteLine($"[WebMCP] Tool registration skipped: {jsExp.Message}");
                }
                catch (InvalidOperationException invalidExp)
                {
                    // WebMCP tool registration failures should not impact component rendering
                    System.Diagnostics.Debug.WriteLine($"[WebMCP] Tool registration skipped: {invalidExp.Message}");
                }
                catch (OperationCanceledException operationExp)
                {
                    // WebMCP tool registration failures should not impact component rendering
                    System.Diagnostics.Debug.WriteLine($"[WebMCP] Tool registration skipped: {operationExp.Message}");
                }
#pragma warning restore CS0168
            }
        }

        /// <summary>
        /// Tears down the browser instance and releases every controller, then drops references and
        /// clears per-sheet collections so the large workbook and view data can be collected.
        /// Nothing happens when the component never rendered.
        /// </summary>
        internal override void ComponentDispose()
        {
            if (IsRendered)
            {
                // The script's destroy is only requested for a script instance that exists and has
                // not been destroyed already.
                if (!isDestroyed && IsScriptRendered)
                {
                    // The destroy call is started without awaiting, so disposal does not wait for
                    // the browser to answer.
                    _ = SfBaseUtils.InvokeMethod(this.JSRuntime, "sfBlazor.Spreadsheet.destroy", new object[] { this.DataId }, TaskScheduler.Current).ConfigureAwait(true);
                }

                // Controllers are disposed before their references are cleared below; each call is
                // null-conditional because disposal may run after some of them were never created.
                _jsAdaptor?.Dispose();
                ExcelLibrary?.Dispose();
                EditController?.Dispose();
                ImageController?.Dispose();
                AutofillController?.Dispose();
                FilterModule?.Dispose();
                ClearController?.Dispose();
                ClipboardController?.Dispose();
                ColumnManagementController?.Dispose();
                FontStyleController?.Dispose();
                NumberFormatController?.Dispose();
                HyperlinkController?.Dispose();
                InsertModule?.Dispose();
                NamedRangeController?.Dispose();
                PopupController?.Dispose();
                ProtectionController?.Dispose();
                RowManagementController?.Dispose();
                SortController?.Dispose();
                VirtualScrollController?.Dispose();
                ExcelLibrary?.Dispose();
                FileHandlingController?.Dispose();
                ConditionalFormattingController?.Dispose();
                DataValidationController?.Dispose();
                ChartController?.Dispose();
                FindReplaceControllerInstance?.Dispose();

                // Clearing the references, including JSRuntime and WorkBook, means any member that
                // dereferences them afterwards throws instead of reaching disposed objects.
                _jsAdaptor = null;
                _webMcpAdapter = null;
                InsertModule = null;
                AutofillController = null;
                VirtualScrollController = null;
                ImageController = null;
                ExcelLibrary = null;
                FontStyleController = null;
                NumberFormatController = null;
                ClearController = null;
                NamedRangeController = null;
                ProtectionController = null;
                SortController = null;
                FileHandlingController = null;
                ColumnManagementController = null;
                RowManagementController = null;
                MergeCellController = null;
                ClipboardController = null;
                EditController = null;
                PopupController = null;
                HistoryManagerModule = null;
                HyperlinkController = null;
                FilterModule = null;
                ContextMenuController = null;
                ConditionalFormattingController = null;
                DataValidationController = null;
                FindReplaceControllerInstance = null;
                FindAndReplaceDialogReference = null;
                conditionalFormattingDialogRef = null;
                PendingOpenStream = null;
                NamedRanges = null;
                Localizer = null;
                WorkBook = null;
                JSRuntime = null;
                // Marks destroy as done so a repeated disposal does not call the script again.
                isDestroyed = true;

                // Each sheet's filter, column, hidden-row and size collections are emptied before
                // the list itself is cleared.
                if (Spreadsheets != null && Spreadsheets.Count > 0)
                {
                    foreach (Sheet sheet in Spreadsheets)
                    {
                        sheet.FilteredColumns?.Clear();
                        sheet.Columns?.Clear();
                        sheet.HiddenRows?.Clear();
                        sheet.HiddenRow?.Clear();
                        sheet.ResizedColumnWidths?.Clear();
                        sheet.ResizedRowHeights?.Clear();
                        sheet.UniqueRowHeights?.Clear();
                    }

                    Spreadsheets.Clear();
                }

                // Removing all event subscriptions stops publishers from reaching disposed child
                // components.
                EventAggregator?._eventList?.Clear();
                Spreadsheets = null;
            }
        }

        /// <summary>
        /// Ensures sheets exist, decides which sheet is active, assigns an id, sizes columns and,
        /// for a loaded workbook, restores filter state. It runs at initialization and again on
        /// every DataSource change.
        /// </summary>
        private async Task CompleteInitialAction()
        {
            // With no sheet models, the current DataSource is recorded and the worksheets are
            // built from it; when sheets already exist this step is skipped.
            if (Spreadsheets?.Count == 0)
            {
                _dataSource = this.DataSource;
                FileHandlingController.CreateWorkSheet(false);
            }

            // The user's index wins only when it points inside the sheet list at a sheet that is
            // not hidden. Example: ActiveSheetIndex 2 with three sheets where the third is hidden
            // falls back to the workbook's own active sheet.
            if (IsActiveSheetIndexFromUser && ActiveSheetIndex >= 0 && ActiveSheetIndex < Spreadsheets?.Count && Spreadsheets[ActiveSheetIndex].State != "Hidden")
            {
                ActiveSheet = ActiveSheetIndex;
            }
            else
            {
                // Fallback to the index stored in the workbook, so an opened file shows the sheet
                // that was active when it was saved.
                ActiveSheet = WorkBook.ActiveSheetIndex;
            }

            // Generate ID
            if (string.IsNullOrEmpty(ID))
            {
                // A random file name with its dot removed gives a letter-and-digit suffix, so the
                // generated id is a valid element id that also prefixes the sheet panel ids in the
                // markup.
                ID = "sfspreadsheet" + System.IO.Path.GetRandomFileName().Replace(".", string.Empty, StringComparison.Ordinal);
            }

            // Column widths are configured for the active sheet before any filter state is
            // restored.
            SpreadsheetUtils.ConfigureColumnWidth(this, false, null);

            // A freshly created workbook has no filters to restore, so that pass is skipped.
            if (!IsNewWorkbook)
            {
                await FilterModule.UpdateFilteredColumnAsync().ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Builds the option object sent to the script at initialize and on every contentReady,
        /// deriving selection and resize permissions from the active worksheet's protection flags.
        /// As a side effect it may create the active sheet's HiddenRows list, sized to its
        /// RowCount, when that list is missing or empty.
        /// </summary>
        internal SpreadsheetClientOptions GetClientOption()
        {
            IWorksheet worksheet = this.ExcelLibrary?.GetActiveWorksheet();
            bool EnableSelectionAllowed = true;
            bool EnableSelectUnlockedCell = false;
            bool CanAllowRowResize = true;
            // Without password protection all three permissions keep their permissive defaults:
            // selection allowed, any cell selectable, rows resizable.
            if (worksheet is not null && worksheet.IsPasswordProtected)
            {
                ExcelSheetProtection protection = worksheet.Protection;
                // LockedCells and UnLockedCells are bit flags of the protection value, so each is
                // tested with a bitwise AND.
                bool EnableFormatCell = (protection & ExcelSheetProtection.LockedCells) != 0;
                bool EnableSelectUnprotectedCell = (protection & ExcelSheetProtection.UnLockedCells) != 0;
                // Selection stays possible when either kind of cell may be selected.
                EnableSelectionAllowed = EnableFormatCell || EnableSelectUnprotectedCell;
                // Row resizing follows the FormattingRows flag. Example: a protected sheet that
                // allows only cell selection gets allowRowResize false.
                CanAllowRowResize = (protection & ExcelSheetProtection.FormattingRows) != 0;
                // Unlocked-only mode applies when locked cells may not be selected but unlocked
                // ones may.
                EnableSelectUnlockedCell = !EnableFormatCell && EnableSelectUnprotectedCell;
                // In unlocked-only mode with no unlocked ranges there is nothing the user could
                // select, so selection is turned off entirely.
                if (EnableSelectUnlockedCell && SpreadsheetProtectionDialog.GetUnlockedRanges(this).Count == 0)
                {
                    EnableSelectionAllowed = false;
                }
            }

            var currentSheet = this.GetActiveSheet();
            // The hiddenRows expression reuses a non-empty list, otherwise assigns a new all-false
            // list to the sheet itself. Example: a sheet with RowCount 1000 and no hidden rows
            // gets 1000 false entries stored on it. The used-range bounds default to 0 when the
            // worksheet is null.
            var result = new SpreadsheetClientOptions
            {
                currentSheet = currentSheet,
                activeSheet = this.ActiveSheet,
                hiddenRows = currentSheet is null
                ? new List<bool>()
                : currentSheet.HiddenRows is not null && currentSheet.HiddenRows.Count > 0
                ? currentSheet.HiddenRows
                : currentSheet.HiddenRows = new List<bool>(new bool[currentSheet.RowCount]),
                pageSize = 20,
                height = 600,
                enableRtl = this.EnableRtl,
                allowAutofill = this.AllowAutofill,
                enableClipboard = this.EnableClipboard,
                isSelectionAllowed = EnableSelectionAllowed,
                selectUnlockedCellsOnly = EnableSelectUnlockedCell,
                allowRowResize = CanAllowRowResize,
                allowEditing = this.AllowEditing,
                allowOpen = this.AllowOpen,
                allowSave = this.AllowSave,
                allowResizing = this.AllowResizing,
                allowHyperlink = this.AllowHyperlink,
                isPasswordProtected = worksheet != null && worksheet.IsPasswordProtected,
                isWorkbookProtected = this.WorkBook != null && this.WorkBook.IsCellProtection,
                usedRangeLastRow = worksheet?.UsedRange?.LastRow ?? 0,
                usedRangeLastColumn = worksheet?.UsedRange?.LastColumn ?? 0,
                isSheetSwitch = this.ImageController != null && this.ImageController.IsSheetSwitch,
                enableKeyboardShortcut = this.EnableKeyboardShortcut,
                enableKeyboardNavigation = this.EnableKeyboardNavigation,
            };
            return result;
        }

        /// <summary>
        /// Records why the model changed and pushes fresh options to the browser; a new workbook or
        /// a footer change asks the script to reset its data rather than update in place.
        /// </summary>
        internal async Task ModelChanged(string requestType)
        {
            this.RequestType = requestType;
            if (requestType == "New" || requestType == "Footer")
            {
                await this.InvokeSuccessAsync(isResetData: true).ConfigureAwait(false);
            }
            else
            {
                await this.InvokeSuccessAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Raises CellSaved after a value was written. CellSaved is a plain Action, so the handler
        /// runs synchronously and no re-render is triggered by the call; without a handler nothing
        /// is built.
        /// </summary>
        internal void TriggerCellSaveEvent(string address, object oldValue, object newValue, string displayText, string action = "Edit")
        {
            if (this.CellSaved != null)
            {
                var eventArgs = new CellSavedEventArgs
                {
                    Address = address,
                    OldValue = oldValue,
                    Value = newValue,
                    DisplayText = displayText,
                    Action = action
                };
                this.CellSaved.Invoke(eventArgs);
            }
        }

        /// <summary>
        /// Reports a failed action to the ActionFailed handler; UpdateCellAsync and
        /// UpdateCellsAsync call it and then rethrow, so the exception still reaches their callers.
        /// </summary>
        internal void TriggerActionFailure(Exception error, string action)
        {
            if (this.ActionFailed != null)
            {
                var eventArgs = new ActionFailedEventArgs
                {
                    Action = action,
                    Error = error
                };
                this.ActionFailed.Invoke(eventArgs);
            }
        }

        /// <summary>
        /// Asks the ActionBeginning handler whether an action may proceed. It returns true when no
        /// handler is set; otherwise the handler sees the active sheet's name and selected range
        /// and can set Cancel.
        /// </summary>
        internal bool TriggerActionBegin(string action)
        {
            if (this.ActionBeginning == null)
            {
                return true;
            }

            var activeSheet = this.GetActiveSheet();
            var eventArgs = new ActionBeginningEventArgs
            {
                Action = action,
                SheetName = activeSheet?.Name,
                Range = activeSheet?.SelectedRange
            };
            this.ActionBeginning.Invoke(eventArgs);
            // The result is the inverse of Cancel, so callers stop the action when this returns
            // false.
            return !eventArgs.Cancel;
        }

        /// <summary>
        /// Informs the ActionCompleted handler with the action name and the active sheet's name and
        /// selection as they stand after the action.
        /// </summary>
        internal void TriggerActionComplete(string action)
        {
            if (this.ActionCompleted == null)
            {
                return;
            }

            var activeSheet = this.GetActiveSheet();
            var eventArgs = new ActionCompletedEventArgs
            {
                Action = action,
                SheetName = activeSheet?.Name,
                Range = activeSheet?.SelectedRange
            };
            this.ActionCompleted.Invoke(eventArgs);
        }

        /// <summary>
        /// Lets the CellFormatting handler inspect a formatting request; the same args object is
        /// returned so the caller reads any changes the handler made to it, or the unchanged values
        /// when no handler is set.
        /// </summary>
        internal CellFormattingEventArgs RaiseOnCellFormat(string formatType, string range, CellStyle formatInfo, string numberFormat)
        {
            var eventArgs = new CellFormattingEventArgs
            {
                Range = range,
                FormatType = formatType,
                Format = formatInfo,
                NumberFormat = numberFormat,
            };
            this.CellFormatting?.Invoke(eventArgs);
            return eventArgs;
        }

        /// <summary>
        /// Pushes current client options and the active sheet's standard row height to the browser;
        /// it does nothing until both the component and its script have rendered.
        /// </summary>
        internal async Task InvokeSuccessAsync(object arguments = null, string requestType = null, bool isResetData = false)
        {
            if (IsRendered && IsScriptRendered)
            {
                // The standard height is converted from points to pixels with 96 passed as the
                // resolution.
                double standardHeight = SpreadsheetUtils.PointsToPixels(this.ExcelLibrary.GetActiveWorksheet().StandardHeight, 96);
                await this.InvokeMethod("sfBlazor.Spreadsheet.contentReady", this.DataId, this.GetClientOption(), isResetData, standardHeight).ConfigureAwait(false);
            }
        }

        internal async Task CallStateHasChangedAsync()
        {
            await this.InvokeAsync(this.StateHasChanged).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns how many sheets have State "Visible". Example: three sheets, one of them hidden,
        /// gives 2.
        /// </summary>
        internal int SkipHiddenSpreadsheets()
        {
            return this.Spreadsheets.Count(sheet => sheet.State == "Visible");
        }

        /// <summary>
        /// Compares names with the first visible sheet's name, so the answer depends on the sheet
        /// at sheetIndex, which must be inside the list or the indexer throws.
        /// </summary>
        internal bool IsFirstVisibleSheet(int sheetIndex)
        {
            string currentSheet = this.Spreadsheets[sheetIndex].Name;
            // FirstOrDefault yields null when no sheet is visible, and the comparison then returns
            // false.
            string firstSheet = this.Spreadsheets.FirstOrDefault(e => e?.State == "Visible")?.Name;
            return currentSheet == firstSheet;
        }

        /// <summary>
        /// Mirror of IsFirstVisibleSheet using the last visible sheet.
        /// </summary>
        internal bool IsLastVisibleSheet(int sheetIndex)
        {
            string currentSheet = this.Spreadsheets[sheetIndex].Name;
            string lastSheet = this.Spreadsheets.LastOrDefault(e => e?.State == "Visible")?.Name;
            return currentSheet == lastSheet;
        }

        /// <summary>
        /// Returns the view model of the shown sheet, or null when there are no sheets; ActiveSheet
        /// must be a valid index whenever sheets exist.
        /// </summary>
        internal Sheet GetActiveSheet()
        {
            if (this.Spreadsheets == null || this.Spreadsheets.Count == 0)
            {
                return null;
            }
            return this.Spreadsheets[this.ActiveSheet];
        }

        /// <summary>
        /// Builds the root div's class list from the fixed component classes and CssClass, adding
        /// e-device in device mode.
        /// </summary>
        internal string GetClass()
        {
            var className = $"e-control e-spreadsheet sf-spreadsheet e-lib  e-min-dimension {this.CssClass}";
            if (SyncfusionService.IsDeviceMode)
            {
                className += " e-device";
            }

            return className;
        }

        /// <summary>
        /// Normalizes every part of a multi-range string and joins them with commas; null or empty
        /// input is returned as is. Commas and spaces both act as separators, so "A1:B2,C3:D4" is
        /// split into two parts that are each passed through RearrangingSelectedRange.
        /// </summary>
        internal static string NormalizeMultipleRanges(string multiRangeString)
        {
            if (string.IsNullOrEmpty(multiRangeString))
            {
                return multiRangeString;
            }
            string[] ranges = multiRangeString.Split(new[] { ',', ' ' });
            for (int i = 0; i < ranges.Length; i++)
            {
                ranges[i] = SpreadsheetUtils.RearrangingSelectedRange(ranges[i].Trim());
            }
            return string.Join(",", ranges);
        }

        /// <summary>
        /// Chooses the autofill direction from two range index arrays whose elements 0 and 2 are
        /// row bounds and 1 and 3 are column bounds. Sharing the column bounds means a vertical
        /// fill; sharing the row bounds means a horizontal one. Example: data A1 as [0,0,0,0] and
        /// fill A2:A5 as [1,0,4,0] share columns and the fill starts at row 1, not before 0, so the
        /// result is Down.
        /// </summary>
        internal static string DetermineDirection(int[] fillRangeIndexes, int[] dataRangeIndexes)
        {
            if (dataRangeIndexes[1] == fillRangeIndexes[1] && dataRangeIndexes[3] == fillRangeIndexes[3])
            {
                // A fill that starts at or after the data's first row goes Down, otherwise Up.
                return fillRangeIndexes[0] >= dataRangeIndexes[0] ? "Down" : "Up";
            }

            if (dataRangeIndexes[0] == fillRangeIndexes[0] && dataRangeIndexes[2] == fillRangeIndexes[2])
            {
                // A fill that starts at or after the data's first column goes Right, otherwise
                // Left.
                return fillRangeIndexes[1] >= dataRangeIndexes[1] ? "Right" : "Left";
            }

            // Ranges that share neither column nor row bounds fall back to Down.
            return "Down";
        }

        /// <summary>
        /// Opens the find-and-replace dialog by setting its IsVisible and re-rendering; before the
        /// dialog reference exists it returns a completed task and shows nothing.
        /// </summary>
        internal Task ShowFindAndReplaceDialogAsync()
        {
            if (this.FindAndReplaceDialogReference is not null)
            {
                this.FindAndReplaceDialogReference.IsVisible = true;
                return this.InvokeAsync(this.StateHasChanged);
            }

            return Task.CompletedTask;
        }

        #region Public methods

        /// <summary>
        /// Copies the specified cell or range to the system clipboard.
        /// </summary>
        /// <param name="cellAddress">
        /// The cell or range address to copy. If not specified, the current selection is used.
        /// </param>
        /// <returns>A task that represents the copy operation.</returns>
        public async Task CopyCellAsync(string cellAddress = "")
        {
            // Null is turned into an empty string, which the clipboard controller treats as the
            // current selection.
            cellAddress ??= string.Empty;
            await this.ClipboardController.HandleClipboardAction("Copy", cellAddress).ConfigureAwait(false);
        }

        /// <summary>
        /// Cuts the specified cell or range to the system clipboard.
        /// </summary>
        /// <param name="cellAddress">
        /// The cell or range address to cut. If not specified, the current selection is used.
        /// </param>
        /// <returns>A task that represents the cut operation.</returns>
        public async Task CutCellAsync(string cellAddress = "")
        {
            cellAddress ??= string.Empty;
            // Cut first moves the selection onto the target with true passed as the last flag;
            // when that preparation fails the cut is abandoned.
            if (!await SpreadsheetUtils.PrepareTargetSelectionAsync(this, ActiveSheet, cellAddress, true).ConfigureAwait(false))
            {
                return;
            }

            await this.ClipboardController.HandleClipboardAction("Cut", cellAddress).ConfigureAwait(false);
        }

        /// <summary>
        /// Pastes the contents of the system clipboard to the specified cell or range address.
        /// </summary>
        /// <param name="cellAddress">
        /// The target cell or range address for the paste operation. If not specified, the current selection is used.
        /// </param>
        /// <returns>A task that represents the paste operation.</returns>
        public async Task PasteCellAsync(string cellAddress = "")
        {
            // Paste passes 0 as the third argument and does not prepare the selection beforehand,
            // unlike cut.
            await this.ClipboardController.ClipboardAction("Paste", cellAddress, 0).ConfigureAwait(false);
        }

        /// <summary>
        /// Sets the border style for the specified cell or range.
        /// </summary>
        /// <param name="borderType">
        /// The border position to modify, such as top, bottom, left, right, outer, or inner borders.
        /// </param>
        /// <param name="lineStyle">
        /// The Excel border line style to apply, such as thin, medium, thick, or dashed.
        /// </param>
        /// <param name="borderColor">
        /// The border color in CSS color format, for example <c>#000000</c> or <c>rgba(0, 0, 0, 1)</c>.
        /// </param>
        /// <param name="cellAddress">
        /// The target cell or range address. When omitted, the border is applied to the current selection.
        /// </param>
        /// <returns>A task that represents the border update operation.</returns>
        public async Task SetBordersAsync(BorderType borderType, ExcelLineStyle lineStyle, string borderColor, string cellAddress = null)
        {
            // A missing address resolves to the current selection's sheet and address; an
            // unparsable one stops the method.
            if (!SpreadsheetUtils.TryParseTargetAddress(this, cellAddress, out int sheetIndex, out string targetAddress))
            {
                return;
            }

            if (sheetIndex < 0)
            {
                return;
            }

            // The parsed index selects the worksheet that the optional range is validated against.
            IWorksheet worksheet = this.WorkBook.Worksheets[sheetIndex];
            if (!SpreadsheetUtils.IsValidOptionalRange(this, worksheet, targetAddress))
            {
                return;
            }

            // ApplyBorders receives no address, so the target range reaches it only through the
            // selection prepared here; skipping this step would border whatever was selected
            // before.
            if (!await SpreadsheetUtils.PrepareTargetSelectionAsync(this, sheetIndex, targetAddress, true).ConfigureAwait(false))
            {
                return;
            }

            // The enum name is passed as text, so BorderType member names must match what
            // ApplyBorders expects.
            string borderPosition = borderType.ToString();
            this.FontStyleController.ApplyBorders(borderPosition, lineStyle, borderColor);
        }

        /// <summary>
        /// Adds or updates a hyperlink on the specified cell.
        /// </summary>
        /// <param name="cellAddress">
        /// The target cell address in A1 notation. Include the sheet name for a cross-sheet link.
        /// </param>
        /// <param name="uri">
        /// The hyperlink target URL, file path, or cell reference.
        /// </param>
        /// <param name="displayText">
        /// Optional display text for the hyperlink. When omitted, the cell value or existing hyperlink text is used.
        /// </param>
        /// <returns>A task that represents the hyperlink update operation.</returns>
        /// <remarks>
        /// A <paramref name="uri"/> that contains a sheet reference creates a workbook link; any other value creates a URL link.
        /// </remarks>
        public async Task AddHyperlinkAsync(string cellAddress, string uri, string displayText = null)
        {
            // A null target cannot be turned into a link, so nothing is changed.
            if (uri == null)
            {
                return;
            }

            if (!this.AllowHyperlink)
            {
                return;
            }

            // The active worksheet is the default target; a sheet-qualified address replaces it
            // below.
            IWorksheet worksheet = this.ExcelLibrary.GetActiveWorksheet();
            this.GetActiveSheet();
            // For "Sheet2!B3" the part before '!' is looked up by exact name in the sheet list and
            // the same index selects the workbook worksheet, leaving "B3" as the cell.
            if (!string.IsNullOrEmpty(cellAddress) && cellAddress.Contains('!'))
            {
                string sheetName = cellAddress.Split('!')[0];
                cellAddress = cellAddress.Split('!')[1];
                int sheetIndex = this.Spreadsheets.FindIndex(e => e.Name == sheetName);
                worksheet = this.WorkBook.Worksheets[sheetIndex];
            }

            // A '!' in the target marks a reference into the workbook, so "Sheet2!A1" creates a
            // Workbook link and anything else, such as a web address or file path, creates a Url
            // link.
            var type = uri.Contains('!') ? ExcelHyperLinkType.Workbook : ExcelHyperLinkType.Url;
            await this.HyperlinkController.AddOrUpdateHyperlink(cellAddress, worksheet, uri, type, displayText: displayText).ConfigureAwait(false);
        }

        /// <summary>
        /// Saves the current workbook using the supplied options.
        /// </summary>
        /// <param name="options">
        /// Optional save settings, including the download file name and MIME type. If not specified, <c>workbook.xlsx</c> is used.
        /// </param>
        /// <returns>A task that represents the save operation.</returns>
        public async Task SaveAsync(SaveOptions options)
        {
            // Null options fall back to defaults, whose file name is workbook.xlsx.
            options = options ?? new SaveOptions();
            // The workbook's active sheet is synced with the view before saving, so the saved file
            // opens on the sheet being shown; this happens even when saving is disabled.
            this.WorkBook.ActiveSheetIndex = this.ActiveSheet;
            if (this.AllowSave)
            {
                // The save itself is done by the popup controller with the chosen file name and
                // save type.
                await this.PopupController.SaveFile(options.FileName, options.SaveType).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Saves the current workbook and returns the generated file as a <see cref="System.IO.MemoryStream"/>.
        /// </summary>
        /// <returns>
        /// A task that returns a <see cref="System.IO.MemoryStream"/> containing the XLSX file data, or an empty stream when save is disabled.
        /// </returns>
        /// <remarks>
        /// This method does not require the <c>BeforeSave</c> and download flow used by <see cref="SaveAsync"/>, so it produces the .xlsx file directly. The caller is responsible for disposing the returned stream.
        /// </remarks>
        public async Task<System.IO.MemoryStream> SaveAsStreamAsync()
        {
            // Telemetry for saving is logged before the AllowSave check, so disabled saves are
            // logged too.
            SpreadsheetTelemetry.LogTelemetry(this, true, "Save File");
            if (!this.AllowSave)
            {
                // With saving disabled the caller still gets a stream, but it is empty.
                return new System.IO.MemoryStream();
            }

            if (!this.AllowDataValidation)
            {
                // Validation rules are removed from the workbook before export when the feature is
                // off; the removal happens on the live workbook, not on a copy made here.
                this.DataValidationController.ClearDataValidationForExport();
            }

            // Syncing the active sheet and the selected range into the workbook makes the saved
            // file reopen where the user was.
            this.WorkBook.ActiveSheetIndex = this.ActiveSheet;

            SpreadsheetUtils.UpdateSelectedRange(this);
            var stream = new MemoryStream();
            this.WorkBook.SaveAs(stream);
            await stream.FlushAsync().ConfigureAwait(false);
            // Rewinding to position 0 lets the caller read the file from its start without seeking
            // first.
            stream.Position = 0;
            return stream;
        }

        /// <summary>
        /// Removes the hyperlink from the specified cell.
        /// </summary>
        /// <param name="cellAddress">
        /// The target cell address in A1 notation. Include the sheet name for a cell on another sheet.
        /// </param>
        /// <returns>A task that represents the hyperlink removal operation.</returns>
        public async Task RemoveHyperlinkAsync(string cellAddress)
        {
            // With hyperlinks disabled, existing links stay in place.
            if (!this.AllowHyperlink)
            {
                return;
            }

            IWorksheet worksheet = this.ExcelLibrary.GetActiveWorksheet();
            if (!string.IsNullOrEmpty(cellAddress) && cellAddress.Contains('!'))
            {
                // A sheet-qualified address selects that sheet's worksheet by exact name; the full
                // address, including the sheet part, is still passed to RemoveHyperlink.
                int sheetIndex = this.Spreadsheets.FindIndex(e => e.Name == cellAddress.Split("!")[0]);
                worksheet = this.WorkBook.Worksheets[sheetIndex];
            }

            this.HyperlinkController.RemoveHyperlink(cellAddress, worksheet);
        }

        /// <summary>
        /// Inserts one or more sheets into the workbook at the specified index.
        /// </summary>
        /// <param name="index">
        /// The zero-based position where the new sheet is inserted. When omitted, the sheet is inserted after the last existing sheet.
        /// </param>
        /// <param name="count">The number of sheets to insert. By default, one sheet is inserted.</param>
        /// <returns>A task that represents the sheet insertion operation.</returns>
        public async Task InsertSheetAsync(int? index = null, int count = 1)
        {
            // Inserting at an index equal to the count appends; a larger index or a protected
            // workbook structure stops the insert. Example: with three sheets, index 3 appends and
            // index 4 does nothing.
            int updatedSheetCount = this.Spreadsheets.Count;
            if ((index > updatedSheetCount) || this.WorkBook.IsCellProtection || !this.AllowInsert)
            {
                return;
            }

            // No index means append after the last sheet.
            index = index ?? updatedSheetCount;
            // The footer component performs the insertion when it receives this event with the
            // start index and number of sheets.
            this.EventAggregator.Notify("FooterComponentUpdate", new { Operation = "Insert", StartIndex = (int)index, SheetsToInsert = count });
        }

        /// <summary>
        /// Inserts one or more sheets into the workbook at the specified index.
        /// </summary>
        /// <param name="index">
        /// The zero-based position where the new sheet is inserted. When omitted, the sheet is inserted after the last existing sheet.
        /// </param>
        /// <param name="sheetName">The sheet name.(Like Sheet1)</param>
        /// <returns>A task that represents the sheet insertion operation.</returns>
        public async Task InsertSheetAsync(int index, string sheetName)
        {
            // The upper bound is checked only when the worksheet collection exists; protection and
            // AllowInsert are checked in all cases.
            if ((this.WorkBook?.Worksheets != null && index > this.WorkBook.Worksheets.Count) || this.WorkBook.IsCellProtection || !this.AllowInsert)
            {
                return;
            }

            // The footer inserts one sheet with the requested name at the given index.
            this.EventAggregator.Notify("FooterComponentUpdate", new { Operation = "Insert", StartIndex = index, SheetsToInsert = 1, SheetName = sheetName });
        }

        /// <summary>
        /// Deletes a sheet by its name. If multiple sheets have the same name, the first matching sheet will be deleted.
        /// </summary>
        /// <param name="sheetName">The sheet name.(Like Sheet1)</param>
        /// <returns>A task that represents the sheet deletion operation.</returns>

        public async Task DeleteSheetAsync(string sheetName)
        {
            if (string.IsNullOrEmpty(sheetName) || this.WorkBook.IsCellProtection)
            {
                return;
            }

            var workbook = this.WorkBook;
            if (workbook == null || workbook.Worksheets == null)
            {
                return;
            }

            // Find the first sheet with the given name (case-insensitive)
            var worksheet = workbook.Worksheets.FirstOrDefault(ws => ws.Name.Equals(sheetName, StringComparison.OrdinalIgnoreCase));
            if (worksheet == null)
            {
                return;
            }

            // The worksheet's position in the workbook is reused as the index into Spreadsheets,
            // relying on both lists having the same order.
            int sheetIndex = Syncfusion.Blazor.Data.EnumerableExtensions.IndexOf<IWorksheet>(workbook.Worksheets, worksheet);

            // Hidden sheets and a disabled delete feature both stop the deletion.
            if (this.Spreadsheets[sheetIndex].State == "Hidden" || !this.AllowDelete)
            {
                return;
            }

            // Continues through the index overload, which applies the visibility check and raises
            // the deletion event.
            await this.DeleteSheetAsync(sheetIndex).ConfigureAwait(false);
        }

        /// <summary>
        /// Deletes the sheet at the specified index.
        /// </summary>
        /// <param name="sheetIndex">The zero-based index of the sheet to delete. Use null to delete the currently active sheet.</param>
        /// <returns>A task that represents the sheet deletion operation.</returns>
        public async Task DeleteSheetAsync(int? sheetIndex = null)
        {
            // Structure protection or a disabled delete feature ends the call before any index is
            // examined.
            if (this.WorkBook.IsCellProtection || !this.AllowDelete)
            {
                return;
            }

            // No index means the sheet being shown.
            int index = sheetIndex ?? this.ActiveSheet;
            // Only an index that passes the footer's visible-index check can be deleted.
            if (!SpreadsheetFooter.IsValidVisibleIndex(this, index))
            {
                return;
            }

            var value = new Tuple<int, string>(index, "Delete");
            // The deletion is carried out by the subscriber of ShowValidationDialog, which
            // receives the index and the "Delete" action.
            this.EventAggregator.Notify("ShowValidationDialog", value);
        }

        /// <summary>
        /// Duplicates the sheet at the specified index.
        /// </summary>
        /// <param name="sheetIndex">
        /// The zero-based index of the sheet to duplicate. Use null to duplicate the currently active sheet.
        /// </param>
        /// <returns>A task that represents the sheet duplication operation.</returns>
        public async Task DuplicateSheetAsync(int? sheetIndex = null)
        {
            // No index means the sheet being shown; duplication also needs a valid visible index
            // and an unprotected workbook structure.
            int index = sheetIndex ?? this.ActiveSheet;

            if (!SpreadsheetFooter.IsValidVisibleIndex(this, index) || this.WorkBook.IsCellProtection)
            {
                return;
            }

            // The footer performs the duplication for the given sheet index.
            this.EventAggregator.Notify("FooterComponentUpdate", new { Operation = "Duplicate", SheetIndex = index });
        }

        /// <summary>
        /// Duplicates the specified worksheet.
        /// </summary>
        /// <param name="sheetName">
        /// The worksheet name to duplicate. When more than one sheet has the same name, the first matching sheet is used.
        /// </param>
        /// <returns>A task that represents the sheet duplication operation.</returns>
        public async Task DuplicateSheetAsync(string sheetName)
        {
            if (this.WorkBook.IsCellProtection)
            {
                return;
            }
            // The name is matched case-insensitively against the sheet models; FindIndex returns
            // -1 for an unknown name, which the visible-index check then has to reject before any
            // event is sent.
            int sheetIndex = this.Spreadsheets.FindIndex(e => e.Name.Equals(sheetName, StringComparison.OrdinalIgnoreCase));
            if (SpreadsheetFooter.IsValidVisibleIndex(this, sheetIndex))
            {
                this.EventAggregator.Notify("FooterComponentUpdate", new { Operation = "Duplicate", SheetIndex = sheetIndex });
            }
        }

        /// <summary>
        /// Moves the specified sheet before or after another sheet.
        /// </summary>
        /// <param name="sourceIndex">
        /// The zero-based index of the sheet to move. Use null to move the currently active sheet.
        /// </param>
        /// <param name="destinationIndex">
        /// The zero-based index of the sheet that identifies the new position of the moved sheet.
        /// </param>
        /// <returns>A task that represents the sheet move operation.</returns>
        public async Task MoveSheetAsync(int? sourceIndex, int destinationIndex)
        {
            if (this.WorkBook.IsCellProtection)
            {
                return;
            }
            // No source means the sheet being shown; both indexes must lie inside the sheet list.
            int source = sourceIndex ?? this.ActiveSheet;
            if (source < 0 || destinationIndex < 0 || source >= this.Spreadsheets.Count || destinationIndex >= this.Spreadsheets.Count)
            {
                return;
            }

            // Moving a hidden sheet or using a hidden sheet as the destination is refused.
            if (this.Spreadsheets[source].State == "Hidden" || this.Spreadsheets[destinationIndex].State == "Hidden")
            {
                return;
            }

            if (destinationIndex >= 0)
            {
                // The footer carries out the move with the source and destination indexes.
                this.EventAggregator.Notify("FooterComponentUpdate", new { Operation = "Move", SourceIndex = source, DestinationIndex = destinationIndex });
            }
        }

        /// <summary>
        /// Moves the first worksheet with the specified name before or after another worksheet.
        /// </summary>
        /// <param name="sourceSheetName">
        /// The name of the worksheet to move. When more than one sheet has the same name, the first matching sheet is moved.
        /// </param>
        /// <param name="destinationSheetName">
        /// The name of the worksheet that identifies the new position of the moved sheet. When more than one sheet has the same name, the first matching sheet is used.
        /// </param>
        /// <returns>A task that represents the sheet move operation.</returns>

        public async Task MoveSheetAsync(string sourceSheetName, string destinationSheetName)
        {
            if (this.WorkBook.IsCellProtection)
            {
                return;
            }
            // Both names are matched case-insensitively; the first matching sheet is used for
            // each, and an unknown name yields -1, which stops the move.
            int sourceIndex = this.Spreadsheets.FindIndex(e => string.Equals(e.Name, sourceSheetName, StringComparison.OrdinalIgnoreCase));
            int destinationIndex = this.Spreadsheets.FindIndex(e => string.Equals(e.Name, destinationSheetName, StringComparison.OrdinalIgnoreCase));
            if (sourceIndex < 0 || destinationIndex < 0)
            {
                return;
            }

            if (this.Spreadsheets[sourceIndex].State == "Hidden" || this.Spreadsheets[destinationIndex].State == "Hidden")
            {
                return;
            }

            if (sourceIndex >= 0 && destinationIndex >= 0)
            {
                // The move is carried out by the footer, as in the index overload.
                this.EventAggregator.Notify("FooterComponentUpdate", new { Operation = "Move", SourceIndex = sourceIndex, DestinationIndex = destinationIndex });
            }
        }

        /// <summary>
        /// Selects the specified cell or range.
        /// </summary>
        /// <param name="cellAddress">
        /// The cell or range address to select. Include the sheet name for a range on another sheet.
        /// </param>
        /// <returns>A task that represents the selection operation.</returns>
        public async Task SelectRangeAsync(string cellAddress)
        {
            // The address is stored on the active sheet as given and then sent to the script with
            // the sheet index and current active cell; the address is not validated here.
            var sheet = this.GetActiveSheet();
            sheet.SelectedRange = cellAddress;
            await this.InvokeMethod("sfBlazor.Spreadsheet.initSelection", this.DataId, sheet.SelectedRange, this.ActiveSheet, sheet.ActiveCell).ConfigureAwait(false);
        }

        /// <summary>
        /// Inserts columns at a specified worksheet index.
        /// </summary>
        /// <param name="columnIndex">The zero-based column index where the column will be inserted.</param>
        /// <param name="count">The number of columns to insert. Default value is 1.</param>
        /// <param name="sheet">When provided, the sheet index used for the operation. By default, current sheet is used.</param>
        /// <param name="position">The relative position used to insert the column relative to the active cell.</param>
        public async Task InsertColumnAsync(int columnIndex, int count, object sheet = null, ColumnPosition position = ColumnPosition.Right)
        {
            // A sheet argument is resolved to an index by the column controller; without one the
            // shown sheet is used.
            int sheetIndex = sheet is null ? this.ActiveSheet : ColumnManagementController.GetActiveSheetIndex(this, sheet);

            if (!this.ColumnManagementController.IsValidInsertColumn(sheetIndex, columnIndex, count) || !this.AllowInsert)
                return;

            IWorksheet activeSheet = this.WorkBook.Worksheets[sheetIndex];
            // On a protected sheet, inserting needs the InsertColumns permission from the current
            // protection settings.
            if (activeSheet.IsPasswordProtected
                && !SpreadsheetUtils.GetCurrentProtectionSettings(this, activeSheet).InsertColumns)
            {
                return;
            }

            var currentsheet = this.Spreadsheets[sheetIndex];
            // The sheet model is told its own index before being handed to the controller.
            currentsheet.Index = sheetIndex;
            // Left inserts at columnIndex itself, Right after it. Example: columnIndex 2 with
            // Right inserts starting at index 3.
            int index = (position == ColumnPosition.Left) ? columnIndex : columnIndex + 1;

            await this.ColumnManagementController.InsertingColumnAsync(index, count, currentsheet, position).ConfigureAwait(false);
        }

        /// <summary>
        /// Inserts rows at the specified worksheet index.
        /// </summary>
        /// <param name="rowIndex">The zero-based row index where the row will be inserted.</param>
        /// <param name="count">The number of rows to insert. Default value is 1.</param>
        /// <param name="sheet">When provided, the sheet index used for the operation. By default, current sheet is used.</param>
        /// <param name="position">The relative position used to insert the row relative to the active cell.</param>
        public async Task InsertRowAsync(int rowIndex, int count, object sheet = null, RowPosition position = RowPosition.Above)
        {
            // A sheet argument is resolved to an index by the row controller; without one the
            // shown sheet is used.
            int sheetIndex = sheet is null ? this.ActiveSheet : RowManagementController.GetActiveSheetIndex(this, sheet);
            if (!this.RowManagementController.IsValidInsertRow(sheetIndex, rowIndex, count) || !this.AllowInsert)
            {
                return;
            }

            IWorksheet activeSheet = this.WorkBook.Worksheets[sheetIndex];
            // On a protected sheet, inserting needs the InsertRows permission.
            if (activeSheet.IsPasswordProtected
                && !SpreadsheetUtils.GetCurrentProtectionSettings(this, activeSheet).InsertRows)
            {
                return;
            }

            var currentsheet = this.Spreadsheets[sheetIndex];
            currentsheet.Index = sheetIndex;
            // Above inserts at rowIndex itself, Below after it. Example: rowIndex 4 with Below
            // inserts at 5.
            int index = (position == RowPosition.Above) ? rowIndex : rowIndex + 1;
            await this.RowManagementController.InsertingRowAsync(index, count, currentsheet, position).ConfigureAwait(false);
        }

        /// <summary>
        /// Performs an AutoFill operation in the current Spreadsheet.
        /// </summary>
        /// <param name="fillRange">Specifies the destination range where the values should be autofilled.</param>
        /// <param name="dataRange">Specifies the source range from which the values are copied for autofill.</param>
        public async Task AutofillAsync(string fillRange, string dataRange = null)
        {
            // The fill range is validated against the active worksheet; the fill always runs on
            // the shown sheet.
            IWorksheet worksheet = this.ExcelLibrary.GetActiveWorksheet();
            if (!SpreadsheetUtils.ValidateCellAddress(fillRange, worksheet, this, out _, false))
            {
                return;
            }

            // Sheet prefixes are dropped from both ranges, so "Sheet1!A2:A5" becomes "A2:A5".
            fillRange = fillRange.Contains('!') ? fillRange.Split('!')[1] : fillRange;
            dataRange = dataRange?.Contains('!') ?? false ? dataRange.Split('!')[1] : dataRange;
            if (dataRange != null)
            {
                // Check if a valid excel address
                if (dataRange.Any(dataAddress => char.IsLower(dataAddress)))
                {
                    return;
                }
            }

            // A data range that is not a cell reference stops the fill; a null or empty data range
            // is allowed and means the active cell.
            if (!string.IsNullOrEmpty(dataRange) && !SpreadsheetUtils.IsCellReference(dataRange))
            {
                return;
            }

            // On a protected sheet the fill range must allow the operation, with true passed to
            // the protection check.
            if (worksheet.IsPasswordProtected && !this.ProtectionController.IsOperationAllowedOnProtectedsheet(fillRange, true))
            {
                return;
            }

            if (this.AllowAutofill)
            {
                // Trigger action beginning event
                if (!this.TriggerActionBegin("Autofill"))
                {
                    return;
                }

                // Both ranges become index arrays through GetSwapRange, which DetermineDirection
                // then compares.
                int[] fillRangeIndexes = SpreadsheetUtils.GetSwapRange(SpreadsheetUtils.GetRangeIndexes(fillRange));
                // Without a data range the active cell is the source. Example: active cell A1 with
                // fill range A2:A5 fills downward.
                int[] dataRangeIndexes = string.IsNullOrEmpty(dataRange) ? SpreadsheetUtils.GetSwapRange(SpreadsheetUtils.GetRangeIndexes(this.GetActiveSheet().ActiveCell)) :
                    SpreadsheetUtils.GetSwapRange(SpreadsheetUtils.GetRangeIndexes(dataRange));
                string direction = DetermineDirection(fillRangeIndexes, dataRangeIndexes);
                await this.AutofillController.PerformAutofillAsync(dataRangeIndexes, fillRangeIndexes, this.ActiveSheet, direction).ConfigureAwait(false);
                // Content is refreshed after the fill so the new values appear before
                // ActionCompleted runs.
                EventAggregator.Notify("ContentRefresh", null);

                // Trigger action complete event
                this.TriggerActionComplete("Autofill");
            }
        }

        /// <summary>
        /// Merges the cells for the specified merge type and range.
        /// </summary>
        /// <param name="mergeType">Specifies the type of merge to perform (for example, merge cells, merge center, or merge across).</param>
        /// <param name="cellRange">
        /// The cell or range address to merge. If not specified, the current selection is used.
        /// </param>
        /// <returns>A task that represents the merge operation.</returns>

        public async Task MergeAsync(MergeType mergeType = MergeType.Cells, string cellRange = null)
        {
            if (!this.AllowMerge)
            {
                return;
            }

            // No range means the current selection.
            cellRange ??= this.GetActiveSheet().SelectedRange;
            // The merge type is passed to the controller as localized text, so the controller
            // compares against the same locale strings. Any enum value outside the three cases
            // keeps the merge-cells text.
            string type = this.Localizer.GetText(SpreadsheetLocaleKeys.MergeCells);
            switch (mergeType)
            {
                case MergeType.Cells:
                    type = this.Localizer.GetText(SpreadsheetLocaleKeys.MergeCells);
                    break;

                case MergeType.Center:
                    type = this.Localizer.GetText(SpreadsheetLocaleKeys.MergeCenter);
                    break;

                case MergeType.Across:
                    type = this.Localizer.GetText(SpreadsheetLocaleKeys.MergeAcross);
                    break;
            }

            await this.MergeCellController.UpdateMergeCell(type, cellRange).ConfigureAwait(false);
        }

        /// <summary>
        /// Unmerges cell in the specified range.
        /// </summary>
        /// <param name="cellRange">
        /// The cell or range address to merge. If not specified, the current selection is used.
        /// </param>
        /// <returns>A task that represents the unmerge operation.</returns>

        public async Task UnmergeAsync(string cellRange = null)
        {
            if (!this.AllowMerge)
            {
                return;
            }

            // Unmerging also defaults to the current selection and passes the localized unmerge
            // text.
            cellRange ??= this.GetActiveSheet().SelectedRange;
            await this.MergeCellController.UpdateMergeCell(this.Localizer.GetText(SpreadsheetLocaleKeys.UnMergeCells), cellRange).ConfigureAwait(false);
        }

        /// <summary>
        /// Sorts the specified range in the Spreadsheet.
        /// </summary>
        /// <param name="selectedRange">
        /// The cell or range address to sort. If not specified, the current selection is used.
        /// </param>
        /// <param name="sortDirection">
        /// The direction in which the data should be sorted in Spreadsheet. By default, the sort order is set as <see cref="SortDirection.Ascending"/>.
        /// </param>
        /// <returns>A task that represents the sort operation.</returns>
        public async Task SortRangeAsync(string selectedRange = "", SortDirection sortDirection = SortDirection.Ascending)
        {
            // Sorting is refused when AllowSorting is false, or when the active sheet is protected
            // and its current protection settings deny sorting.
            if (!this.AllowSorting || (this.ExcelLibrary.GetActiveWorksheet().IsPasswordProtected && !SpreadsheetUtils.GetCurrentProtectionSettings(this, null).Sort))
            {
                return;
            }

            // With a range, it is selected first and its top-left corner becomes the active cell,
            // so "B2:D10" sorts by column B; without one the current selection and active cell are
            // used.
            if (!string.IsNullOrEmpty(selectedRange))
            {
                string sortKeyCell = selectedRange.Split(':')[0];
                await this.SelectRangeAsync(selectedRange).ConfigureAwait(false);
                this.GetActiveSheet().ActiveCell = sortKeyCell;
            }

            await this.SortController.ApplySorting(sortDirection).ConfigureAwait(false);
        }

        /// <summary>
        /// Applies filtering based on the specified cell value for the specified cell.
        /// </summary>
        /// <param name="cellAddress">
        /// The cell address whose filter condition should be updated.
        /// </param>
        /// <param name="cellValue">
        /// The value used to filter the selected cell column in the current sheet.
        /// </param>
        /// <returns>A task that represents the filtering operation.</returns>
        public async Task FilterByCellValueAsync(string cellAddress, object cellValue)
        {
            cellAddress ??= this.GetActiveSheet().ActiveCell;

            // A worksheet whose autofilter range address equals the given address is preferred;
            // otherwise the active worksheet is used.
            IWorksheet sheetLib = this.WorkBook.Worksheets.FirstOrDefault(sheet => string.Equals(sheet.AutoFilters.FilterRange.AddressLocal, cellAddress, StringComparison.OrdinalIgnoreCase));
            sheetLib ??= this.ExcelLibrary.GetActiveWorksheet();

            // The column comes from the active cell, or from cellAddress when the active cell is
            // itself a range; XlsIO columns are one-based, so subtracting 1 gives a zero-based
            // index. Example: active cell C5 has Column 3 and gives 2.
            int columnIndex = this.GetActiveSheet().ActiveCell.Contains(':') ? sheetLib.Range[cellAddress].Column - 1 : sheetLib.Range[this.GetActiveSheet().ActiveCell].Column - 1;

            // Time-period values are applied through the column's own ApplyFilter with the value's
            // text.
            if (SpreadsheetFilterDialog.IsTimePeriodFilterValue(cellValue))
            {
                await this.FilterModule.ApplyDateTimeFilterAsync(this.GetActiveSheet().FilteredColumns[columnIndex], cellValue.ToString()).ConfigureAwait(false);
            }
            else
            {
                // Initialize filtered columns if not exists
                var sheet = this.GetActiveSheet();
                // The filtered-columns dictionary and the column entry are created on first use.
                if (sheet.FilteredColumns == null)
                {
                    sheet.FilteredColumns = new Dictionary<int, SpreadsheetColumn>();
                }

                // Apply filter value
                if (!sheet.FilteredColumns.TryGetValue(columnIndex, out SpreadsheetColumn value))
                {
                    value = new SpreadsheetColumn();
                    sheet.FilteredColumns[columnIndex] = value;
                }

                // The localized "Blanks" text is turned into an empty string, so choosing it
                // filters empty cells.
                cellValue = cellValue?.ToString() == this.Localizer.GetText(SpreadsheetLocaleKeys.Blanks) ? string.Empty : cellValue;
                // A null value is kept as a single null entry instead of an empty list.
                sheet.FilteredColumns[columnIndex].FilterValue = cellValue is not null ? new List<object> { cellValue } : new List<object> { null };

                // The condition is an equality test on the first operand, using the controller's
                // constant keys.
                sheet.FilteredColumns[columnIndex].FilterCondition = new Dictionary<string, string>
                {
                    { Constants.LOGICALOPERATIONOPERATOR1, Constants.OPERATOREQUAL },
                    { Constants.LOGICALOPERATOROPERATOR1, Constants.VALUE1 },
                };

                // The filter module applies the prepared column filter and updates the view.
                await this.FilterModule.ApplyFilterAsync(columnIndex).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Clears the filter applied to the specified column in the Spreadsheet .
        /// </summary>
        /// <param name="columnIndex">The zero-based index of the column (relative to the active filter range) for which the filter should be cleared.</param>
        /// <returns>A task that represents the filter clear operation.</returns>
        public async Task ClearFilterAsync(int columnIndex)
        {
            if (!this.AllowFiltering)
            {
                return;
            }
            if (!this.TriggerActionBegin("Filter"))
            {
                return;
            }

            // A history transaction named Clear Filter is started and the full filter state is
            // captured before anything changes, so undo can restore hidden rows, filtered columns,
            // selection and scroll position.
            this.HistoryManagerModule.BeginTransaction("Clear Filter");
            Sheet sheet = this.GetActiveSheet();
            IWorksheet worksheet = this.ExcelLibrary.GetActiveWorksheet();
            bool hasFilter = sheet.HasFilter;
            // Copies are taken so later mutation of the sheet's collections does not alter the
            // stored history state.
            var previousHiddenRows = new HashSet<int>(sheet.HiddenRow ?? new HashSet<int>());
            var previousHiddenRowsList = new List<bool>(sheet.HiddenRows ?? new List<bool>());
            var previousFilteredColumns = new Dictionary<int, SpreadsheetColumn>(sheet.FilteredColumns ?? new Dictionary<int, SpreadsheetColumn>());
            IDictionary<int, List<string>> previousFilterValues = this.FilterModule.GetFilterStateValue(previousFilteredColumns);
            HistoryManager historyManager = this.HistoryManagerModule;
            historyManager.Push(new FilterCommand(this, worksheet.AutoFilters.FilterRange, hasFilter, previousHiddenRows, previousHiddenRowsList, previousFilteredColumns, previousFilterValues, sheet.SelectedRange, this.ActiveSheet, sheet.ActiveCell, this.VirtualScrollController.ScrollTop, this.VirtualScrollController.ScrollLeft));

            // Only this column's entry is removed from the sheet model; other columns keep their
            // filters.
            this.GetActiveSheet().FilteredColumns.Remove(columnIndex);

            int count = worksheet.AutoFilters.Count;
            for (int i = 0; i < count; i++)
            {
                IAutoFilter autofilter = worksheet.AutoFilters[i];
                var autoFilterImpl = autofilter as Syncfusion.XlsIO.Implementation.AutoFilterImpl;

                // Each autofilter's internal column index is compared with columnIndex, and only
                // the first match is cleared.
                if (autoFilterImpl?.m_colIndex == columnIndex)
                {
                    autoFilterImpl.Clear();
                    break;
                }
            }

            // Hidden rows are recomputed from the remaining filters, then the virtual scroll track
            // is reduced to match.
            await this.FilterModule.UpdateHiddenRowsFromFilterAsync().ConfigureAwait(false);
            await this.FilterModule.ReduceVirtualTrackAsync().ConfigureAwait(false);
            // RequestType marks this refresh as a filter action only for the duration of the
            // ContentStateChange notification.
            this.RequestType = "FilterAction";
            this.EventAggregator.Notify("ContentStateChange", null);
            this.RequestType = string.Empty;
            // The browser receives the new hidden-row list and focus returns to the active cell.
            await this.InvokeMethod("sfBlazor.Spreadsheet.updateHiddenRows", this.DataId, this.GetActiveSheet().HiddenRows).ConfigureAwait(false);
            await this.InvokeMethod("sfBlazor.Spreadsheet.focus", this.DataId, null, this.GetActiveSheet().ActiveCell, null).ConfigureAwait(false);
            SpreadsheetTelemetry.LogTelemetry(this, true, "Filtering");
            this.TriggerActionComplete("Filter");
        }

        /// <summary>
        /// Clears all filters in the Spreadsheet .
        /// </summary>
        /// <returns>A task that represents the filter clear operation.</returns>
        public async Task ClearAllFiltersAsync()
        {
            if (!this.AllowFiltering)
            {
                return;
            }

            if (!this.TriggerActionBegin(Constants.CLEAR_FILTER))
            {
                return;
            }

            // All filter state is captured before clearing, so undo can restore it in full.
            Sheet sheet = this.GetActiveSheet();
            IWorksheet worksheet = this.ExcelLibrary.GetActiveWorksheet();
            bool hasFilter = sheet.HasFilter;
            var previousHiddenRows = new HashSet<int>(sheet.HiddenRow ?? new HashSet<int>());
            var previousHiddenRowsList = new List<bool>(sheet.HiddenRows ?? new List<bool>());

            var previousFilteredColumns = new Dictionary<int, SpreadsheetColumn>(sheet.FilteredColumns ?? new Dictionary<int, SpreadsheetColumn>());
            IDictionary<int, List<string>> previousFilterValues = this.FilterModule.GetFilterStateValue(previousFilteredColumns);

            // Store the history
            this.HistoryManagerModule.Push(new FilterCommand(
                this,
                worksheet.AutoFilters.FilterRange,
                hasFilter,
                previousHiddenRows,
                previousHiddenRowsList,
                previousFilteredColumns,
                previousFilterValues,
                sheet.SelectedRange,
                this.ActiveSheet,
                sheet.ActiveCell,
                this.VirtualScrollController.ScrollTop,
                this.VirtualScrollController.ScrollLeft));

            // Every filter is removed, then hidden rows and the scroll track are recomputed as in
            // ClearFilterAsync.
            this.FilterModule.ClearAllFilters();

            await this.FilterModule.UpdateHiddenRowsFromFilterAsync().ConfigureAwait(false);
            await this.FilterModule.ReduceVirtualTrackAsync().ConfigureAwait(false);

            // RequestType is set only around the content notification so subscribers know it came
            // from filtering.
            this.RequestType = Constants.FILTERACTION;
            this.EventAggregator.Notify(Constants.EventTypes.ContentStateChange);
            this.RequestType = string.Empty;
            await this.InvokeMethod("sfBlazor.Spreadsheet.updateHiddenRows", this.DataId, this.GetActiveSheet().HiddenRows).ConfigureAwait(false);
            await this.InvokeMethod("sfBlazor.Spreadsheet.focus", this.DataId, null, this.GetActiveSheet().ActiveCell).ConfigureAwait(false);
            SpreadsheetTelemetry.LogTelemetry(this, true, "Filtering");
            this.TriggerActionComplete(Constants.CLEAR_FILTER);
        }

        /// <summary>
        /// Reatins the last applied filter and reapplies it to the specified sheet in the Spreadsheet .
        /// </summary>
        /// <returns>A task that represents the filter reapply operation.</returns>
        public async Task ReapplyFiltersAsync()
        {
            if (!this.AllowFiltering)
            {
                return;
            }

            if (!this.TriggerActionBegin(Constants.REAPPLY_FILTER))
            {
                return;
            }

            // Rebuilds each XlsIO autofilter's conditions from the filter state stored on the
            // sheet model, then asks the browser to apply the filters again and shows the rows the
            // worksheet's filters now hide.
            IWorksheet sheet = this.ExcelLibrary.GetActiveWorksheet();

            // Filter values are collected from the stored columns before any autofilter changes.
            IDictionary<int, List<string>> filterValues = this.FilterModule.GetFilterStateValue(this.GetActiveSheet().FilteredColumns);
            // Each stored FilterCondition becomes a ConditionalFilterInfo; the operator comes from
            // the first operator key or else the second, and a Not flag is set when that text
            // contains "Not". Keys are the stored column keys of FilteredColumns.
            Dictionary<int, ConditionalFilterInfo> filterCondition = this.GetActiveSheet().FilteredColumns
                .Select(column => new
                {
                    Index = column.Key,
                    FilterCondition = column.Value?.FilterCondition is null
                        ? null
                        : column.Value.FilterCondition.ToDictionary(c => c.Key, c => c.Value),
                })
                .Where(x => x.FilterCondition != null)
                .ToDictionary(
                    x => x.Index,
                    x => new ConditionalFilterInfo
                    {
                        LogicalOperator = x.FilterCondition.TryGetValue(Constants.LOGICALOPERATOROPERATOR2, out string logical2) ? logical2 : null,
                        Operator = x.FilterCondition.TryGetValue(Constants.LOGICALOPERATIONOPERATOR1, out string op1) ? op1 :
                                    x.FilterCondition.TryGetValue(Constants.LOGICALOPERATIONOPERATOR2, out string op2) ? op2 : null,
                        Value1 = x.FilterCondition.TryGetValue(Constants.LOGICALOPERATORVALUE1, out string value1) ? value1 : null,
                        Value2 = x.FilterCondition.TryGetValue(Constants.LOGICALOPERATORVALUE2, out string value2) ? value2 : null,
                        NotCondition1 = x.FilterCondition.TryGetValue(Constants.LOGICALOPERATIONOPERATOR1, out string notOp1) && notOp1.Contains("Not"),
                        NotCondition2 = x.FilterCondition.TryGetValue(Constants.LOGICALOPERATIONOPERATOR2, out string notOp2) && notOp2.Contains("Not"),
                    });

            foreach (var entry in this.GetActiveSheet().FilteredColumns)
            {
                int columnIndex = entry.Key;
                // The XlsIO autofilter is fetched with the stored column key.
                IAutoFilter autofilter = sheet.AutoFilters[columnIndex];
                string conditonValue1 = filterCondition.TryGetValue(columnIndex, out ConditionalFilterInfo info1) ? info1.Value1 as string : null;
                string conditonValue2 = filterCondition.TryGetValue(columnIndex, out ConditionalFilterInfo info2) ? info2.Value2 as string : null;
                autofilter.FirstCondition.Clear();
                autofilter.SecondCondition.Clear();
                autofilter.FirstCondition.Value = conditonValue1;
                autofilter.SecondCondition.Value = conditonValue2;
                string firstcondition = filterCondition.TryGetValue(columnIndex, out ConditionalFilterInfo info3) ? info3.Operator : null;
                string secondcondition = entry.Value?.FilterCondition is not null && entry.Value.FilterCondition.TryGetValue(Constants.LOGICALOPERATIONOPERATOR2, out string info4) ? info4 : null;
                string logCondition = filterCondition.TryGetValue(columnIndex, out ConditionalFilterInfo info) ? info.LogicalOperator : null;
                // Operator names are compared lower-cased, so "GreaterThan" maps to Greater; a
                // missing or unknown name maps to None.
                var operatorType = firstcondition == null ? FilterOperatorType.None :
                    firstcondition.ToLower() == "equalto" ? FilterOperatorType.Equal :
                    firstcondition.ToLower() == "notequalto" ? FilterOperatorType.NotEqual :
                    firstcondition.ToLower() == "greaterthan" ? FilterOperatorType.Greater :
                    firstcondition.ToLower() == "lessthan" ? FilterOperatorType.Less :
                    firstcondition.ToLower() == "greaterthanorequalto" ? FilterOperatorType.GreaterOrEqual :
                    firstcondition.ToLower() == "lessthanorequalto" ? FilterOperatorType.LessOrEqual :
                    firstcondition.ToLower() == Constants.CONTAINS1 ? FilterOperatorType.Contains :
                    firstcondition.ToLower() == Constants.NOTCONTAINS1 ? FilterOperatorType.NotContains :
                    firstcondition.ToLower() == Constants.ENDSWITH1 ? FilterOperatorType.EndsWith :
                    firstcondition.ToLower() == Constants.NOTENDSWITH1 ? FilterOperatorType.NotEndsWith :
                    firstcondition.ToLower() == Constants.BEGINSWITH1 ? FilterOperatorType.BeginsWith :
                    firstcondition.ToLower() == Constants.NOTBEGINSWITH1 ? FilterOperatorType.NotBeginsWith :
                    firstcondition.ToLower() == "between" ? FilterOperatorType.Between :
                    firstcondition.ToLower() == "notbetween" ? FilterOperatorType.NotBetween :
                    FilterOperatorType.None;
                var secondOperator = secondcondition == null ? FilterOperatorType.None :
                    secondcondition.ToLower() == "equalto" ? FilterOperatorType.Equal :
                    secondcondition.ToLower() == "notequalto" ? FilterOperatorType.NotEqual :
                    secondcondition.ToLower() == "greaterthan" ? FilterOperatorType.Greater :
                    secondcondition.ToLower() == "lessthan" ? FilterOperatorType.Less :
                    secondcondition.ToLower() == "greaterthanorequalto" ? FilterOperatorType.GreaterOrEqual :
                    secondcondition.ToLower() == "lessthanorequalto" ? FilterOperatorType.LessOrEqual :
                    secondcondition.ToLower() == Constants.CONTAINS1 ? FilterOperatorType.Contains :
                    secondcondition.ToLower() == Constants.NOTCONTAINS1 ? FilterOperatorType.NotContains :
                    secondcondition.ToLower() == Constants.ENDSWITH1 ? FilterOperatorType.EndsWith :
                    secondcondition.ToLower() == Constants.NOTENDSWITH1 ? FilterOperatorType.NotEndsWith :
                    secondcondition.ToLower() == Constants.BEGINSWITH1 ? FilterOperatorType.BeginsWith :
                    secondcondition.ToLower() == Constants.NOTBEGINSWITH1 ? FilterOperatorType.NotBeginsWith :
                    secondcondition.ToLower() == "between" ? FilterOperatorType.Between :
                    secondcondition.ToLower() == "notbetween" ? FilterOperatorType.NotBetween :
                    FilterOperatorType.None;
                // "And" in any casing maps to And, any other non-null text to Or, and a missing
                // value to None.
                var combineOperator = logCondition == null ? FilterPredicatesType.None :
                    logCondition.ToLower() == "and" ? FilterPredicatesType.And :
                    FilterPredicatesType.Or;
                autofilter.FirstCondition.ConditionOperator = (ExcelFilterCondition)operatorType;
                autofilter.SecondCondition.ConditionOperator = (ExcelFilterCondition)secondOperator;
                autofilter.IsAnd = combineOperator == FilterPredicatesType.And;
            }

            // The browser is asked to reapply only when the sheet model has a filter and the
            // worksheet holds at least one autofilter.
            if (this.GetActiveSheet().HasFilter)
            {
                if (sheet.AutoFilters.Count > 0)
                {
                    await this.InvokeMethod(Constants.APPLYFILTER, this.DataId, sheet.AutoFilters.FilterRange?.AddressLocal, this.GetActiveSheet().FilteredColumns, filterValues).ConfigureAwait(false);
                    // The worksheet filtered its rows again as its filters were set above: the
                    // sheet takes its hidden rows from it and redraws.
                    await this.FilterModule.UpdateHiddenRowsFromFilterAsync().ConfigureAwait(false);
                    this.EventAggregator.Notify("ContentStateChange", null);
                }
            }

            this.TriggerActionComplete(Constants.REAPPLY_FILTER);
        }

        /// <summary>
        /// Protects the specified worksheet or the workbook.
        /// </summary>
        /// <param name="sheetName">
        /// The sheet name to protect. If null or empty, the Spreadsheet is protected.
        /// </param>
        /// <returns>A task that represents the protect operation.</returns>

        public async Task ProtectSheetAsync(string sheetName = null)
        {
            // No sheet name means the workbook structure is protected, with an empty password,
            // unless it is already protected.
            if (string.IsNullOrEmpty(sheetName))
            {
                if (this.WorkBook != null && this.WorkBook.IsCellProtection)
                {
                    return;
                }

                this.ProtectionController?.ApplyWorkbookProtection(string.Empty);
                return;
            }

            // The sheet is looked up by name; an unknown sheet or one that is already protected is
            // left alone.
            IWorksheet worksheet = this.ProtectionController.GetWorksheetByName(sheetName);
            if (worksheet == null)
            {
                return;
            }

            if (worksheet.IsPasswordProtected)
            {
                return;
            }

            // The protection settings and unlocked ranges currently held by the protection dialog
            // are applied with an empty password.
            await this.ProtectionController.ApplySheetProtection(SpreadsheetProtectionDialog.GetProtectedSettings(this), string.Empty, SpreadsheetProtectionDialog.GetUnlockedRanges(this), worksheet).ConfigureAwait(false);
        }

        /// <summary>
        /// Unprotects the specified worksheet or the workbook.
        /// </summary>
        /// <param name="sheetName">The name of the sheet to unprotect. If null or empty, the Spreadsheet is unprotected.</param>
        /// <returns>A task that represents the unprotect operation.</returns>
        public async Task UnprotectSheetAsync(string sheetName = null)
        {
            // No sheet name means workbook structure protection is removed, but only when it is
            // on.
            if (string.IsNullOrEmpty(sheetName))
            {
                if (this.WorkBook != null && !this.WorkBook.IsCellProtection)
                {
                    return;
                }

                this.ProtectionController?.RemoveWorkbookProtection(string.Empty);
                return;
            }

            // An unknown sheet, or one that is not protected, is left alone; otherwise protection
            // is removed with an empty password.
            IWorksheet worksheet = this.ProtectionController.GetWorksheetByName(sheetName);
            if (worksheet == null)
            {
                return;
            }

            if (!worksheet.IsPasswordProtected)
            {
                return;
            }

            await this.ProtectionController.RemoveSheetProtection(string.Empty, worksheet).ConfigureAwait(false);
        }

        /// <summary>
        /// Updates the cell value for the specified cell address.
        /// </summary>
        /// <param name="cellAddress">
        /// The target cell or range address using A1 notation. Include the sheet name for a cell on another sheet.
        /// </param>
        /// <param name="cellValue">
        /// The new value to set. The value can be a string, number, or boolean.
        /// </param>
        /// <returns>A task that represents the cell update operation.</returns>
        public async Task UpdateCellAsync(string cellAddress, object cellValue)
        {
            // A null value is ignored rather than clearing the cell.
            if (cellValue == null)
            {
                return;
            }

            if (!this.AllowEditing)
            {
                return;
            }

            // Validate if referring to another sheet
            int sheetIndex = this.EditController.IsValidCellAddress(cellAddress);
            if (sheetIndex == -1)
            {
                return;
            }

            // Extract cell name
            string cellName = cellAddress.Split('!')[1];

            // Checking incorrect excel address
            if (cellName.Any(char.IsLower))
            {
                // Lower-case letters are rejected, so "a1" does not update A1.
                return;
            }

            IWorksheet worksheet = this.WorkBook.Worksheets[sheetIndex];

            // Checks if the given cell is locked while worksheet protected
            if (!this.ProtectionController.IsOperationAllowedOnProtectedsheet(cellName, false, worksheet))
            {
                return;
            }

            // A range such as "A1:B3" is written cell by cell through UpdateCellRangeAsync and
            // returns without the notification below.
            if (cellName.Contains(":"))
            {
                await this.EditController.UpdateCellRangeAsync(worksheet, sheetIndex, cellName, cellValue).ConfigureAwait(false);
                return;
            }

            try
            {
                await this.EditController.UpdateCellValueAsync(worksheet, cellName, cellValue).ConfigureAwait(false);
                // The content view is told which sheet changed so it can re-render.
                this.EventAggregator.Notify("ContentStateChange", worksheet.Name); // notify to content for the update
            }
            catch (Exception ex)
            {
                // Failures are reported to ActionFailed and then rethrown.
                this.TriggerActionFailure(ex, "Edit");
                throw;
            }
        }

        /// <summary>
        /// Updates one or more cells in the Spreadsheet .
        /// </summary>
        /// <param name="cellUpdates">
        /// A collection of cell update items containing the target cell or range addresses and new values. Cells on another sheet are processed in their target sheets.
        /// </param>
        /// <returns>A task that represents the update operation.</returns>
        public async Task UpdateCellsAsync(List<CellUpdateItem> cellUpdates)
        {
            if (!this.AllowEditing)
            {
                return;
            }

            if (cellUpdates == null || cellUpdates.Count == 0)
            {
                return;
            }

            // The spinner stays visible while all items are written.
            await this.SpinnerRef.ShowAsync().ConfigureAwait(false);

            try
            {
                foreach (var item in cellUpdates)
                {
                    // Validate if referring to another sheet
                    int sheetIndex = this.EditController.IsValidCellAddress(item.CellAddress);
                    // Items with an invalid, lower-case or locked address are skipped
                    // individually, so one bad item does not stop the rest.
                    if (sheetIndex == -1)
                    {
                        continue;
                    }

                    // Extract cell name
                    string cellName = item.CellAddress.Split('!')[1];

                    // Checking incorrect excel address
                    if (cellName.Any(char.IsLower))
                    {
                        continue;
                    }

                    IWorksheet worksheet = this.WorkBook.Worksheets[sheetIndex];

                    // Checks if the given cell is locked while worksheet protected
                    if (!this.ProtectionController.IsOperationAllowedOnProtectedsheet(cellName, false, worksheet))
                    {
                        continue;
                    }

                    if (cellName.Contains(":"))
                    {
                        await this.EditController.UpdateCellRangeAsync(worksheet, sheetIndex, cellName, item.Value).ConfigureAwait(false);
                        continue;
                    }

                    await this.EditController.UpdateCellValueAsync(worksheet, cellName, item.Value).ConfigureAwait(false);
                }

                // A single refresh is issued after the whole batch, naming the active sheet even
                // when other sheets were updated.
                this.EventAggregator.Notify("ContentStateChange", this.GetActiveSheet().Name); // notify to content for the update
            }
            catch (Exception ex)
            {
                // Failures are reported to ActionFailed and rethrown; the spinner is not hidden on
                // this path.
                this.TriggerActionFailure(ex, "Edit");
                throw;
            }

            await this.SpinnerRef.HideAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Gets the value, formula, display text, formatting metadata, and cell style for the specified cell or range.
        /// </summary>
        /// <param name="cellAddress">
        /// The cell or range address to read. Include the sheet name for a cell on another sheet.
        /// </param>
        /// <returns>
        /// A dictionary keyed by A1 cell address containing <see cref="CellData"/> for each cell in the requested range, or <see langword="null"/> when the address is empty.
        /// </returns>
        public Dictionary<string, CellData> GetData(string cellAddress)
        {
            if (string.IsNullOrWhiteSpace(cellAddress))
            {
                return null;
            }

            // Keys compare case-insensitively, so "a1" and "A1" name the same entry.
            var cellInfo = new Dictionary<string, CellData>(StringComparer.OrdinalIgnoreCase);
            IWorksheet worksheet = this.ExcelLibrary.GetActiveWorksheet();
            this.GetActiveSheet();
            // For a sheet-qualified address the sheet is found by exact name and the cell part
            // after '!' is used.
            if (cellAddress.Contains('!', StringComparison.OrdinalIgnoreCase))
            {
                int sheetIndex = this.Spreadsheets.FindIndex(e => e.Name == cellAddress.Split("!")[0]);
                worksheet = this.WorkBook.Worksheets[sheetIndex];
                _ = this.Spreadsheets[sheetIndex];
                cellAddress = cellAddress.Split('!')[1];
            }

            // The address passes through RearrangingSelectedRange before XlsIO resolves it.
            IRange selectedRange = worksheet.Range[SpreadsheetUtils.RearrangingSelectedRange(cellAddress)];

            // Every cell of the rectangle gets an entry. Example: "A1:B2" yields four entries
            // keyed A1, B1, A2 and B2.
            for (int row = selectedRange.Row; row <= selectedRange.LastRow; row++)
            {
                for (int column = selectedRange.Column; column <= selectedRange.LastColumn; column++)
                {
                    IRange cell = worksheet.Range[row, column];
                    string cellName = cell.AddressLocal;
                    object value = cell.Value2;
                    string formula = cell.HasFormula ? cell.Formula : null;
                    string hyperlink = null;
                    bool wrapText = false;
                    bool isLocked = cell.CellStyle.Locked;
                    // The default "General" format is reported as null.
                    string format = cell.NumberFormat == "General" ? null : cell.NumberFormat;
                    string displayText = cell.DisplayText;

                    // A hyperlink address is reported only for cells without a formula, using the
                    // first hyperlink.
                    if (!cell.HasFormula && cell.Hyperlinks.Count > 0)
                    {
                        hyperlink = cell.Hyperlinks[0].Address;
                    }

                    if (cell.CellStyle.WrapText)
                    {
                        wrapText = true;
                    }

                    // BuildStyle is told whether the cell shows a hyperlink, which again requires
                    // hyperlinks and no formula.
                    CellStyle style = FontStyleController.BuildStyle(cell, cell.Hyperlinks.Count > 0 && !cell.HasFormula);
                    // Formula is read from cell.Formula for every cell, while Value comes from
                    // Value2.
                    cellInfo[cellName] = new CellData { Value = value, Wraptext = wrapText, Format = format, Hyperlink = hyperlink, DisplayText = displayText, isLocked = isLocked, Formula = cell.Formula, Style = style };
                }
            }

            return cellInfo;
        }

        /// <summary>
        /// Gets the active sheet of the Spreadsheet.
        /// </summary>
        /// <returns>A <see cref="Worksheet"/> object representing the active sheet..</returns>
        public Worksheet GetActiveWorksheet()
        {
            // Returns a snapshot of the shown sheet's name, size, active cell and selection; later
            // changes to the sheet do not update the returned object.
            var activeSheet = this.GetActiveSheet();
            var worksheet = this.ExcelLibrary.GetActiveWorksheet();
            if (activeSheet == null)
            {
                return null;
            }

            return new Worksheet
            {
                Name = activeSheet.Name,
                Index = worksheet.Index,
                RowCount = activeSheet.RowCount,
                ColumnCount = activeSheet.ColumnCount,
                ActiveCell = activeSheet.ActiveCell,
                SelectedRange = activeSheet.SelectedRange,
            };
        }

        /// <summary>
        /// Applies a number format to the supplied range.
        /// </summary>
        /// <param name="format">
        /// The number format code to apply, such as <c>0.00</c>, <c>dd-mm-yyyy</c>, or a currency format code.
        /// </param>
        /// <param name="range">
        /// The cell or range address to format. If not specified, the current selection is used.
        /// </param>
        /// <returns>A task that represents the number-format operation.</returns>
        public async Task NumberFormatAsync(string format, string range = null)
        {
            // Number formatting needs both the number-format and the cell-format feature enabled.
            if (!this.AllowNumberFormatting || !this.AllowCellFormatting)
            {
                return;
            }

            if (!SpreadsheetUtils.TryParseTargetAddress(this, range, out int sheetIndex, out string targetAddress))
            {
                return;
            }

            IWorksheet worksheet = this.WorkBook.Worksheets[sheetIndex];
            if (!SpreadsheetUtils.IsValidOptionalRange(this, worksheet, targetAddress))
            {
                return;
            }

            // ApplyNumberFormat receives only the format, so the prepared selection is what
            // decides which cells change.
            if (!await SpreadsheetUtils.PrepareTargetSelectionAsync(this, sheetIndex, targetAddress, true).ConfigureAwait(false))
            {
                return;
            }

            this.NumberFormatController.ApplyNumberFormat(format);
        }

        /// <summary>
        /// Applies cell formatting to the supplied range.
        /// </summary>
        /// <param name="style">A <see cref="CellFormat"/> object that defines the formatting to apply.</param>
        /// <param name="cellRange">
        /// The target cell or range address. If not specified, the current selection is used.
        /// </param>
        /// <returns>A task that represents the formatting operation.</returns>
        public async Task CellFormatAsync(CellFormat style, string cellRange = null)
        {
            if (style == null || !this.AllowCellFormatting)
            {
                return;
            }

            // No range means the current selection; the range is then validated on the active
            // worksheet with true passed as the last flag.
            if (string.IsNullOrEmpty(cellRange))
            {
                cellRange = this.GetActiveSheet().SelectedRange;
            }

            IWorksheet worksheet = this.ExcelLibrary.GetActiveWorksheet();
            if (!SpreadsheetUtils.IsValidOptionalRange(this, worksheet, cellRange, true))
            {
                return;
            }

            // Unlike number formatting, the range is also passed explicitly to ApplyCellStyle
            // after the selection is prepared.
            if (!await SpreadsheetUtils.PrepareTargetSelectionAsync(this, ActiveSheet, cellRange, true).ConfigureAwait(false))
            {
                return;
            }

            this.FontStyleController.ApplyCellStyle(cellRange, style, worksheet);
        }

        /// <summary>
        /// Hides the specified Ribbon tabs.
        /// </summary>
        /// <param name="tabs">List of ribbon tab to be hidden.</param>
        public void HideRibbonTabs(List<string> tabs)
        {
            // Null or empty lists are ignored so no empty event is sent.
            if (tabs is null || tabs.Count == 0)
            {
                return;
            }

            // Notify the hide/show ribbon tab
            this.EventAggregator.Notify("HideRibbonTabs", new Tuple<List<string>, bool>(tabs, true));
        }

        /// <summary>
        /// Shows the specified ribbon tabs.
        /// </summary>
        /// <param name="tabs">List of ribbon tab to be shown.</param>
        public void ShowRibbonTabs(List<string> tabs)
        {
            if (tabs is null || tabs.Count == 0)
            {
                return;
            }

            // Notify the hide/show ribbon tab
            this.EventAggregator.Notify("HideRibbonTabs", new Tuple<List<string>, bool>(tabs, false));
        }

        /// <summary>
        /// Enables the specified Ribbon items.
        /// </summary>
        /// <param name="itemIds">List of ribbon item to be enabled.</param>
        public void EnableRibbonItems(List<string> itemIds)
        {
            if (itemIds is null || itemIds.Count == 0)
            {
                return;
            }

            // Notify the enable/disable ribbon item
            this.EventAggregator.Notify("EnableRibbonItems", new Tuple<List<string>, bool>(itemIds, true));
        }

        /// <summary>
        /// Disables the specified Ribbon items.
        /// </summary>
        /// <param name="itemIds">List of ribbon item to be disabled.</param>
        public void DisableRibbonItems(List<string> itemIds)
        {
            if (itemIds is null || itemIds.Count == 0)
            {
                return;
            }

            // Notify the enable/disable ribbon item
            this.EventAggregator.Notify("EnableRibbonItems", new Tuple<List<string>, bool>(itemIds, false));
        }

        /// <summary>
        /// Hides the specified Ribbon items.
        /// </summary>
        /// <param name="itemIds">List of ribbon item to be hidden.</param>
        public void HideRibbonItems(List<string> itemIds)
        {
            if (itemIds is null || itemIds.Count == 0)
            {
                return;
            }

            // Notify the hide/show ribbon item
            this.EventAggregator.Notify("HideRibbonItems", new Tuple<List<string>, bool>(itemIds, true));
        }

        /// <summary>
        /// Shows the specified Ribbon items.
        /// </summary>
        /// <param name="itemIds">List of ribbon items to be shown.</param>
        public void ShowRibbonItems(List<string> itemIds)
        {
            if (itemIds is null || itemIds.Count == 0)
            {
                return;
            }

            // Notify the hide/show ribbon item
            this.EventAggregator.Notify("HideRibbonItems", new Tuple<List<string>, bool>(itemIds, false));
        }

        /// <summary>
        /// Adds or updates a custom ribbon tab in the Spreadsheet ribbon.
        /// </summary>
        /// <param name="tab">The ribbon tab to be inserted.</param>
        /// <param name="index">The zero-based position where the tab should be inserted. Use <c>-1</c> to add it at the end of the tab list.</param>
        public void AddRibbonTab(RibbonTab tab, int index)
        {
            if (tab is null)
            {
                return;
            }

            // Notify to add or update custom tab in ribbon
            this.EventAggregator.Notify("AddRibbonTab", new Tuple<RibbonTab, int>(tab, index));
        }

        /// <summary>
        /// Adds ribbon items to a specific ribbon tab at a given index and position.
        /// </summary>
        /// <param name="tabName">The name of the ribbon tab where the items should be added.</param>
        /// <param name="items">The collection of ribbon items to be added.</param>
        /// <param name="index">The zero-based ribbon group index where the items will be inserted.</param>
        /// <param name="group">
        /// An optional ribbon group. If provided, the items are added to this group directly; otherwise, they are inserted at the specified index.
        /// </param>
        public void AddRibbonItems(string tabName, List<RibbonItem> items, int index, RibbonGroup group = null)
        {
            // A blank tab name, no items or a negative group index is ignored.
            if (string.IsNullOrWhiteSpace(tabName) || items == null || items.Count == 0 || index < 0)
            {
                return;
            }

            // Notify to add or update custom items in ribbon
            this.EventAggregator.Notify(
                "AddRibbonItemByIndex",
                new { TabName = tabName, Items = items, Index = index, Group = group });
        }

        /// <summary>
        /// Enables the specified Ribbon tabs..
        /// </summary>
        /// <param name="tabs">List of ribbon tabs to be enabled.</param>
        public void EnableRibbonTabs(List<string> tabs)
        {
            if (tabs is null || tabs.Count == 0)
            {
                return;
            }

            // Notify the enable/disable ribbon tab
            this.EventAggregator.Notify("EnableRibbonTabs", new Tuple<List<string>, bool>(tabs, true));
        }

        /// <summary>
        /// Disables the specified Ribbon tabs..
        /// </summary>
        /// <param name="tabs">List of ribbon tabs to be disabled.</param>
        public void DisableRibbonTabs(List<string> tabs)
        {
            if (tabs is null || tabs.Count == 0)
            {
                return;
            }

            // Notify the enable/disable ribbon tab
            this.EventAggregator.Notify("EnableRibbonTabs", new Tuple<List<string>, bool>(tabs, false));
        }

        /// <summary>
        /// Add customized items in the file menu of the Spreadsheet.
        /// </summary>
        /// <param name="menuItems">The list of items to be added in the file menu.</param>
        /// <param name="index">The index where the items need to be added.</param>
        public void AddFileMenuItems(List<MenuItem> menuItems, int index)
        {
            if (menuItems is null || menuItems.Count == 0)
            {
                return;
            }
            // The index is passed through unchecked; only an empty item list is rejected.
            this.EventAggregator.Notify("AddFileMenuItems", new Tuple<List<MenuItem>, int>(menuItems, index));
        }

        /// <summary>
        /// Hides the specified File menu items..
        /// </summary>
        /// <param name="menuItemIds">List of file menu item to be hidden.</param>
        public void HideFileMenuItems(List<string> menuItemIds)
        {
            if (menuItemIds is null || menuItemIds.Count == 0)
            {
                return;
            }

            // Notify the hide/show file menu
            this.EventAggregator.Notify("HideFileMenuItems", new Tuple<List<string>, bool>(menuItemIds, true));
        }

        /// <summary>
        /// Shows the specified file menu items.
        /// </summary>
        /// <param name="menuItemIds">List of file menu items to be shown.</param>
        public void ShowFileMenuItems(List<string> menuItemIds)
        {
            if (menuItemIds is null || menuItemIds.Count == 0)
            {
                return;
            }

            // Notify the hide/show file menu
            this.EventAggregator.Notify("HideFileMenuItems", new Tuple<List<string>, bool>(menuItemIds, false));
        }

        /// <summary>
        /// Enables the specified File menu items.
        /// </summary>
        /// <param name="menuItemIds">List of file menu item to be enabled.</param>
        public void EnableFileMenuItems(List<string> menuItemIds)
        {
            if (menuItemIds is null || menuItemIds.Count == 0)
            {
                return;
            }

            // Notify the enable/disable file menu
            this.EventAggregator.Notify("EnableFileMenuItems", new Tuple<List<string>, bool>(menuItemIds, true));
        }

        /// <summary>
        /// Disables the specified File menu items.
        /// </summary>
        /// <param name="menuItemIds">List of file menu item to be disabled.</param>
        public void DisableFileMenuItems(List<string> menuItemIds)
        {
            if (menuItemIds is null || menuItemIds.Count == 0)
            {
                return;
            }

            // Notify the enable/disable file menu
            this.EventAggregator.Notify("EnableFileMenuItems", new Tuple<List<string>, bool>(menuItemIds, false));
        }

        /// <summary>
        /// Applies UI-related updates and refreshes the Spreadsheet component.
        /// </summary>
        /// <returns>A task that represents the refresh operation.</returns>
        public async Task RefreshAsync()
        {
            // Only re-renders the Blazor tree; nothing is pushed to the script here.
            await this.InvokeAsync(this.StateHasChanged).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets the display text for the cell at the specified cell address.
        /// </summary>
        /// <param name="cellAddress">
        /// The cell address to get the display text from. The cell address can be in the format "A1" or "Sheet1!A2:C1".
        /// </param>
        /// <returns>A System.String value.</returns>
        public string GetDisplayText(string cellAddress)
        {
            // A blank address returns null, while an unknown sheet name below returns an empty
            // string.
            if (string.IsNullOrWhiteSpace(cellAddress))
            {
                return null;
            }

            IWorksheet worksheet = this.ExcelLibrary.GetActiveWorksheet();
            this.GetActiveSheet();
            if (cellAddress.Contains('!', StringComparison.OrdinalIgnoreCase))
            {
                int sheetIndex = this.Spreadsheets.FindIndex(e => e.Name == cellAddress.Split("!")[0]);
                if (sheetIndex == -1)
                {
                    return string.Empty;
                }

                worksheet = this.WorkBook.Worksheets[sheetIndex];
                _ = this.Spreadsheets[sheetIndex];
                cellAddress = cellAddress.Split('!')[1];
            }

            // Only the first cell of a range is read. Example: "Sheet1!A2:C5" returns the text of
            // A2.
            IRange selectedRange = worksheet.Range[SpreadsheetUtils.RearrangingSelectedRange(cellAddress)];
            IRange cell = worksheet.Range[selectedRange.Row, selectedRange.Column];
            // When the display text is empty, the raw value's string form is returned instead, or
            // an empty string when the value is null.
            if (!string.IsNullOrEmpty(cell.DisplayText))
            {
                return cell.DisplayText;
            }
            else
            {
                return cell.Value?.ToString() ?? string.Empty;
            }
        }

        /// <summary>
        /// Enables context menu items.
        /// </summary>
        /// <param name="Items">List of context menu items to be enabled.</param>
        public void EnableContextMenuItems(List<string> Items)
        {
            // Notify the enable/disable context menu
            if (Items == null || Items.Count == 0)
            {
                return;
            }
            // Enable and disable share one event, true meaning enable.
            this.EventAggregator.Notify("EnableContextMenuItems", new Tuple<List<string>, bool>(Items, true));
        }

        /// <summary>
        /// Disables context menu items.
        /// </summary>
        /// <param name="Items">List of context menu items to be disabled.</param>
        public void DisableContextMenuItems(List<string> Items)
        {
            // Notify the enable/disable context menu
            if (Items == null || Items.Count == 0)
            {
                return;
            }
            this.EventAggregator.Notify("EnableContextMenuItems", new Tuple<List<string>, bool>(Items, false));
        }

        /// <summary>
        /// Removes the specified items from the context menu.
        /// </summary>
        /// <param name="Items">The list of context menu items to be removed.</param>
        public void RemoveContextMenuItems(List<string> Items)
        {
            // Notify to remove the context menu items
            if (Items == null || Items.Count == 0)
            {
                return;
            }
            // Removal sends the names wrapped in a one-element tuple.
            this.EventAggregator.Notify("RemoveContextMenuItems", new Tuple<List<string>>(Items));
        }

        /// <summary>
        /// Clears the contents, formatting, or hyperlinks of the specified range, depending on the selected <see cref="ClearOperationType"/>.
        /// </summary>
        /// <param name="options">
        /// Specifies what should be cleared:
        /// <list type="bullet">
        /// <item>
        /// <description><b>ClearContents</b> – Removes only cell values and formulas.</description>
        /// </item>
        /// <item>
        /// <description><b>ClearFormats</b> – Removes cell formats (font styles, colors, borders, alignment, etc.).</description>
        /// </item>
        /// <item>
        /// <description><b>ClearHyperlinks</b> – Removes hyperlinks applied to the cells.</description>
        /// </item>
        /// </list>
        /// </param>
        /// <param name="range">
        /// The cell or range address to clear. If not specified, the current selection is used.
        /// </param>
        /// <returns>A task that represents the clear operation.</returns>
        public async Task ClearAsync(ClearOperationType options, string range = null)
        {
            // Address parsing, range validation and selection preparation run in that order;
            // ApplyClear only gets the operation type and clears the prepared selection.
            if (!SpreadsheetUtils.TryParseTargetAddress(this, range, out int sheetIndex, out string targetAddress))
            {
                return;
            }

            IWorksheet worksheet = this.WorkBook.Worksheets[sheetIndex];
            if (!SpreadsheetUtils.IsValidOptionalRange(this, worksheet, targetAddress))
            {
                return;
            }

            if (!await SpreadsheetUtils.PrepareTargetSelectionAsync(this, sheetIndex, targetAddress, false).ConfigureAwait(false))
            {
                return;
            }

            this.ClearController.ApplyClear(options);
        }

        /// <summary>
        /// Calculates formulas in the specified worksheet.
        /// </summary>
        /// <param name="sheetName">Worksheet name to calculate.</param>
        /// <returns>A task that represents the calculation operation.</returns>
        public async Task CalculateAsync(string sheetName)
        {
            // The sheet is found by case-insensitive name; an empty name, no workbook or an
            // unknown name does nothing.
            if (string.IsNullOrEmpty(sheetName) || this.WorkBook?.Worksheets == null)
            {
                return;
            }

            IWorksheet worksheet = this.WorkBook.Worksheets.FirstOrDefault(worksheet =>
                worksheet.Name.Equals(sheetName, StringComparison.OrdinalIgnoreCase));

            if (worksheet == null)
            {
                return;
            }

            // XlsIO recalculates synchronously; the awaited completed task only keeps the method
            // async.
            worksheet.Calculate();
            await Task.CompletedTask.ConfigureAwait(false);
        }

        /// <summary>
        /// Calculates formulas in the worksheet at the specified zero-based index.
        /// </summary>
        /// <param name="sheetIndex">Zero-based worksheet index.</param>
        /// <returns>A task that represents the calculation operation.</returns>
        public async Task CalculateAsync(int sheetIndex)
        {
            // Out-of-range indexes are ignored.
            if (this.WorkBook?.Worksheets == null || sheetIndex < 0 || sheetIndex >= this.WorkBook.Worksheets.Count)
            {
                return;
            }

            this.WorkBook.Worksheets[sheetIndex].Calculate();
            await Task.CompletedTask.ConfigureAwait(false);
        }

        /// <summary>
        /// Calculates formulas in all worksheets.
        /// </summary>
        /// <returns>A task that represents the calculation operation.</returns>
        public async Task CalculateAsync()
        {
            if (this.WorkBook?.Worksheets == null || this.WorkBook.Worksheets.Count == 0)
            {
                return;
            }

            // Every worksheet is recalculated in workbook order.
            foreach (IWorksheet worksheet in this.WorkBook.Worksheets)
            {
                worksheet.Calculate();
            }

            await Task.CompletedTask.ConfigureAwait(false);
        }

        /// <summary>
        /// Opens an Excel file in the Spreadsheet.
        /// </summary>
        /// <param name="stream">Stream that contains the Excel file data.</param>
        /// <returns>A task that represents the open operation.</returns>
        public async Task OpenAsync(Stream stream)
        {
            if (stream == null)
            {
                return;
            }

            // The input is copied completely into memory first, so the source need not be seekable
            // and may be closed after this method finishes.
            var memoryStream = new MemoryStream();
            await stream.CopyToAsync(memoryStream).ConfigureAwait(false);
            // Rewinding the copy lets the workbook be read from its start.
            memoryStream.Position = 0;
            await this.FileHandlingController.OpenWorkBookByMemoryStream(memoryStream, false).ConfigureAwait(false);
        }

        /// <summary>
        /// Sets the width of the specified column.
        /// </summary>
        /// <param name="width">The column width in device-independent pixels. Values below the minimum allowed width are ignored.</param>
        /// <param name="columnIndex">The zero-based column index.</param>
        /// <param name="sheetIndex">The zero-based sheet index. By default, the active sheet is used.</param>
        /// <returns>A task that represents the column width update operation.</returns>
        public async Task SetColumnWidthAsync(double width, int columnIndex, int? sheetIndex = null)
        {
            int targetSheetIndex = sheetIndex ?? this.ActiveSheet;
            // The zero-based column becomes XlsIO's one-based index. Example: columnIndex 0
            // targets column 1.
            int targetColumnIndex = columnIndex + 1;

            // Widths below 10 are rejected; writing the test as !(width >= 10) also rejects NaN,
            // because every comparison with NaN is false.
            if (targetSheetIndex < 0
                || targetSheetIndex >= this.WorkBook.Worksheets.Count
                || targetColumnIndex < 1
                || targetColumnIndex > this.Spreadsheets[targetSheetIndex].ColumnCount
                || !(width >= 10))
            {
                return;
            }

            if (this.WorkBook.Worksheets[targetSheetIndex].IsPasswordProtected)
            {
                var protectionSettings = SpreadsheetUtils.GetCurrentProtectionSettings(this, this.WorkBook.Worksheets[targetSheetIndex]);
                // On a protected sheet the width may change only when column or cell formatting is
                // permitted; missing settings block the change.
                if (protectionSettings is null || (!protectionSettings.FormatColumns && !protectionSettings.FormatCells))
                {
                    return;
                }
            }

            await this.ColumnManagementController.ApplyColumnWidthAsync(targetColumnIndex, width, targetSheetIndex).ConfigureAwait(false);
        }

        /// <summary>
        /// Sets the height of the specified row.
        /// </summary>
        /// <param name="height">The row height in device-independent pixels. Values less than or equal to <c>0</c> are ignored.</param>
        /// <param name="rowIndex">The zero-based row index.</param>
        /// <param name="sheetIndex">The zero-based sheet index. If not specified, the active sheet is used.</param>
        /// <returns>A task that represents the row height update operation.</returns>
        public async Task SetRowHeightAsync(double height, int rowIndex, int? sheetIndex = null)
        {
            int targetSheetIndex = sheetIndex ?? this.ActiveSheet;
            // The zero-based row becomes XlsIO's one-based index.
            int targetRowIndex = rowIndex + 1;

            // Heights of 0 or less are rejected, and NaN is rejected too because !(height > 0) is
            // true for it.
            if (targetSheetIndex < 0
                || targetSheetIndex >= this.WorkBook.Worksheets.Count
                || targetRowIndex < 1
                || targetRowIndex > this.Spreadsheets[targetSheetIndex].RowCount
                || !(height > 0))
            {
                return;
            }

            if (this.WorkBook.Worksheets[targetSheetIndex].IsPasswordProtected)
            {
                var protectionSettings = SpreadsheetUtils.GetCurrentProtectionSettings(this, this.WorkBook.Worksheets[targetSheetIndex]);
                // On a protected sheet only an explicit FormatRows denial blocks the change; when
                // the settings are null the height is still applied.
                if (protectionSettings is not null && !protectionSettings.FormatRows)
                {
                    return;
                }
            }

            await this.RowManagementController.ApplyRowHeightAsync(targetRowIndex, height, targetSheetIndex).ConfigureAwait(false);
        }

        /// <summary>
        /// Undoes the last action, if undo history is available.
        /// </summary>
        public void Undo()
        {
            HistoryManager historyManager = this.HistoryManagerModule;
            if (historyManager.UndoStack.Count > 0)
            {
                // A null entry is pushed onto the redo stack before the history manager undoes,
                // and only when there is something to undo.
                historyManager.RedoStack.Push(null);

                historyManager.Undo();

                // Enable or Disable based on stack states
                this.EventAggregator.Notify("ModifyUndoRedoState", null);
            }
        }

        /// <summary>
        /// Redoes the last undone action, if redo history is available.
        /// </summary>
        public void Redo()
        {
            HistoryManager historyManager = this.HistoryManagerModule;
            if (historyManager.RedoStack.Count > 0)
            {
                // A null entry is pushed onto the undo stack before the history manager redoes,
                // and only when the redo stack is not empty.
                historyManager.UndoStack.Push(null);

                historyManager.Redo();

                // Enable or Disable based on stack states
                this.EventAggregator.Notify("ModifyUndoRedoState", null);
            }
        }

        /// <summary>
        /// Adds a named range (defined name) to the Spreadsheet using the specified name and range address.
        /// </summary>
        /// <param name="name">The defined name to add.</param>
        /// <param name="range">
        /// The range address using A1 notation, including sheet name when applicable (for example, <c>"Sheet1!A1:C5"</c> or <c>"A1:C5"</c>).
        /// </param>
        /// <param name="scope">
        /// The defined name scope. Use <c>"Workbook"</c> for a workbook-level defined name or enter a worksheet name such as <c>"Sheet1"</c> for a worksheet-level defined name. If not specified, the name is added at workbook scope.
        /// </param>
        /// <returns>A task that represents the defined name operation.</returns>
        public async Task AddDefinedNameAsync(string name, string range, string scope = null)
        {
            // The checks run in order: arguments, an active sheet, the name against existing
            // names, the range, the scope, then ActionBeginning; any failure returns without
            // changes.
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(range) || this.WorkBook?.Worksheets == null)
            {
                return;
            }

            Sheet sheet = this.GetActiveSheet();

            // Return if there is no sheet.
            if (sheet == null)
            {
                return;
            }

            // Validate Name
            string nameError = NamedRangeValidator.ValidateName(name, this.NamedRanges, null, this);
            if (!string.IsNullOrEmpty(nameError))
            {
                return;
            }

            // Validate the range
            string rangeError = NamedRangeValidator.ValidateRange(range, this);
            if (!string.IsNullOrEmpty(rangeError))
            {
                return;
            }

            // Find the worksheet by sheet name
            if (string.IsNullOrEmpty(scope))
            {
                scope = "Workbook";
            }
            else if (!string.Equals(scope, "Workbook", StringComparison.OrdinalIgnoreCase))
            {
                // Validate the requested scope against the workbook sheets.
                if (this.WorkBook.Worksheets.FirstOrDefault(worksheet =>
                        string.Equals(worksheet.Name, scope, StringComparison.OrdinalIgnoreCase)) == null)
                {
                    return;
                }
            }

            // ActionBeginning is raised only after validation passed, so handlers never see a
            // request that would fail anyway.
            if (!this.TriggerActionBegin("NameManager"))
            {
                return;
            }

            NamedRangeInfo namedRangeInfo = new NamedRangeInfo { Name = name, Range = range, Scope = scope };

            this.NamedRangeController.AddNamedRange(namedRangeInfo, sheet);
            SpreadsheetTelemetry.LogTelemetry(this, true, "Name Manager");
            this.TriggerActionComplete("NameManager");

            await Task.CompletedTask.ConfigureAwait(false);
        }

        /// <summary>
        /// Removes a named range (defined name) from the Spreadsheet.
        /// </summary>
        /// <param name="name">The name of the defined name to remove.</param>
        /// <returns>A task that represents the remove operation.</returns>
        public async Task RemoveDefinedNameAsync(string name)
        {
            if (string.IsNullOrWhiteSpace(name) || this.WorkBook?.Worksheets == null)
            {
                return;
            }

            Sheet sheet = this.GetActiveSheet();

            // Return if there is no sheet.
            if (sheet == null)
            {
                return;
            }

            // Find the named range to remove
            var namedRange = this.NamedRanges.FirstOrDefault(namedrange => string.Equals(namedrange.Name, name, StringComparison.OrdinalIgnoreCase));
            if (namedRange == null)
            {
                return;
            }

            // Delete the named range
            this.NamedRangeController.DeleteNamedRange(namedRange, sheet);

            SpreadsheetTelemetry.LogTelemetry(this, true, "Name Manager");
        }

        /// <summary>
        /// Adds a conditional format to a cell range in the current Spreadsheet.
        /// </summary>
        /// <param name="rule">A condition rule that accepts the rule type, range, and required comparison value.</param>
        /// <returns>A task that represents the conditional format operation.</returns>
        public async Task ConditionalFormatAsync(ConditionalFormatRule rule)
        {
            if (rule == null)
            {
                return;
            }

            // An empty range is filled in from the selection on the caller's rule object itself,
            // so the caller sees the changed Range afterwards.
            if (string.IsNullOrEmpty(rule.Range))
            {
                rule.Range = this.GetActiveSheet().SelectedRange;
            }

            await this.ConditionalFormattingController.AddConditionalFormatAsync(rule, rule.Range).ConfigureAwait(false);
        }

        /// <summary>
        /// Removes conditional formatting from the specified cell or range.
        /// </summary>
        /// <param name="range">
        /// The cell or range address from which to remove conditional formatting. If not specified, conditional formatting is cleared from the entire Spreadsheet.
        /// </param>
        /// <returns>A task that represents the clear operation.</returns>
        public async Task ClearConditionalFormatsAsync(string range = null)
        {
            // With no range every conditional format is cleared; otherwise only formats for that
            // range.
            if (string.IsNullOrEmpty(range))
            {
                await this.ConditionalFormattingController.ClearAllConditionalFormatsAsync().ConfigureAwait(false);
                return;
            }

            await this.ConditionalFormattingController.ClearConditionalFormatsAsync(range).ConfigureAwait(false);
        }

        /// <summary>
        /// Adds a data validation rule to the specified range.
        /// </summary>
        /// <param name="rule">A validation rule that accepts the rule type, criteria value, alert title, and alert message.</param>
        /// <returns>A task that represents the data validation operation.</returns>
        public async Task AddDataValidationAsync(ValidationRule rule)
        {
            if (rule == null || !this.AllowDataValidation)
            {
                return;
            }

            // An empty Range is set on the caller's rule to the current selection.
            if (string.IsNullOrEmpty(rule.Range))
            {
                rule.Range = this.GetActiveSheet().SelectedRange;
            }

            if (!SpreadsheetUtils.TryParseTargetAddress(this, rule.Range, out int targetSheetIndex, out string targetAddress))
            {
                return;
            }

            IWorksheet targetWorksheet = this.WorkBook.Worksheets[targetSheetIndex];
            if (!SpreadsheetUtils.IsValidOptionalRange(this, targetWorksheet, targetAddress))
            {
                return;
            }

            // The target is selected with false passed as the last flag before the rule is
            // validated.
            if (!await SpreadsheetUtils.PrepareTargetSelectionAsync(this, targetSheetIndex, targetAddress, false).ConfigureAwait(false))
            {
                return;
            }

            // The rule's type and operator are mapped to the dialog's values, so the same
            // validation as the dialog applies.
            string condition = DataValidationDialog.MapAllowTypeToValue(rule.Type);
            string operator1 = DataValidationDialog.MapOperatorToValue(rule.Operator);

            // Check if the given value is valid
            string firstlValueValidationMessage = DataValidationDialog.ValidateInput(
                condition,
                operator1,
                rule.Value1 ?? string.Empty,
                rule.Value2 ?? string.Empty,
                rule.Value1 ?? string.Empty,
                rule.ListSource ?? string.Empty,
                rule.Value1 ?? string.Empty, this);

            // Any validation message means the rule is dropped without an error being raised.
            if (!string.IsNullOrWhiteSpace(firstlValueValidationMessage))
            {
                return;
            }

            await this.DataValidationController.AddValidationAsync(rule).ConfigureAwait(false);
        }

        /// <summary>
        /// Removes a data validation rule from the specified range.
        /// </summary>
        /// <param name="range">
        /// The range address from which to remove data validation. If not specified, the current selection is used.
        /// </param>
        /// <returns>A task that represents the data validation removal operation.</returns>
        public async Task RemoveDataValidationAsync(string range = null)
        {
            // An empty range falls back to the selection; after validation the original range
            // text, sheet part included, goes to the controller.
            if (string.IsNullOrEmpty(range))
            {
                range = this.GetActiveSheet().SelectedRange;
            }

            if (!SpreadsheetUtils.TryParseTargetAddress(this, range, out int targetSheetIndex, out string targetAddress))
            {
                return;
            }

            IWorksheet targetWorksheet = this.WorkBook.Worksheets[targetSheetIndex];
            if (!SpreadsheetUtils.IsValidOptionalRange(this, targetWorksheet, targetAddress))
            {
                return;
            }

            if (!await SpreadsheetUtils.PrepareTargetSelectionAsync(this, targetSheetIndex, targetAddress, false).ConfigureAwait(false))
            {
                return;
            }

            await this.DataValidationController.RemoveValidationAsync(range).ConfigureAwait(false);
        }

        /// <summary>
        /// Search the Spreadsheet.
        /// </summary>
        /// <param name="searchText">The text or regex pattern to search for.</param>.
        /// <param name="searchScope"><see cref="SearchScope.CurrentSheet"/> to search current sheet or
        /// <see cref="SearchScope.Workbook"/> to search entire cell.The default value is <see cref="SearchScope.CurrentSheet"/>.</param>
        /// <param name="matchCase">set <c>True</c> for make search operation as case sensitive.</param>
        /// <param name="matchEntireCell">set <c>True</c> for match the search string data completely with the cell value.</param>
        /// <param name="searchDirection">The direction in which the operation can be performed in spreadsheet.</param>
        /// <param name="findOption">The find option for identifying whether to perform find next or find previous operation.</param>
        /// <returns>A task that represents the find operation.</returns>".
        public async Task FindAsync(string searchText, SearchScope searchScope = SearchScope.CurrentSheet, bool matchCase = false, bool matchEntireCell = false, SearchDirection searchDirection = SearchDirection.ByRows, FindOption findOption = FindOption.Next)
        {
            if (!this.AllowFindAndReplace)
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(searchText))
            {
                return;
            }

            // Results are ordered by address, with the direction chosen by the caller.
            var options = new FindOptions
            {
                SearchText = searchText,
                SearchScope = searchScope,
                MatchCase = matchCase,
                MatchEntireCell = matchEntireCell,
                SearchDirection = searchDirection,
                SortBy = SearchBy.Address,
            };

            // Each call runs a new search and then moves one step backward or forward in its
            // results before navigating there.
            if (findOption.Equals(FindOption.Previous))
            {
                var searchSession = await this.FindReplaceControllerInstance.FindAsync(options).ConfigureAwait(false);
                searchSession.MoveToPreviousResult();
                await this.FindReplaceControllerInstance.NavigateToResultAsync(searchSession.CurrentResult).ConfigureAwait(false);
                return;
            }

            if (findOption.Equals(FindOption.Next))
            {
                var searchSession = await this.FindReplaceControllerInstance.FindAsync(options).ConfigureAwait(false);
                searchSession.MoveToNextResult();
                await this.FindReplaceControllerInstance.NavigateToResultAsync(searchSession.CurrentResult).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Search all the matching cell of the Spreadsheet and return the address of the cells.
        /// </summary>
        /// <param name="searchText">The text or regex pattern to search for.</param>>
        /// <param name="searchScope"><see cref="SearchScope.CurrentSheet"/> to search current sheet or
        /// <see cref="SearchScope.Workbook"/> to search entire cell.The default value is <see cref="SearchScope.CurrentSheet"/>.</param>
        /// <param name="matchCase">set <c>True</c> for make search operation as case sensitive.</param>
        /// <param name="matchEntireCell">set <c>True</c> for match the search string data completely with the cell value.</param>>
        /// <returns>A task result contains matching cell address.</returns>
        public async Task<string[]> FindAllAsync(string searchText, SearchScope searchScope = SearchScope.CurrentSheet, bool matchCase = false, bool matchEntireCell = false)
        {
            if (!this.AllowFindAndReplace)
            {
                return Array.Empty<string>();
            }

            if (string.IsNullOrWhiteSpace(searchText))
            {
                return Array.Empty<string>();
            }

            // Text search by rows with results ordered by address; scope and matching options come
            // from the caller.
            var options = new FindOptions
            {
                SearchText = searchText,
                SearchScope = searchScope,
                MatchCase = matchCase,
                MatchEntireCell = matchEntireCell,
                ContentType = SearchContentType.Text,
                SearchDirection = SearchDirection.ByRows,
                SortBy = SearchBy.Address,
            };

            var session = await this.FindReplaceControllerInstance.FindAsync(options).ConfigureAwait(false);

            if (session == null || session.Results == null || session.Results.Count == 0)
            {
                return Array.Empty<string>();
            }

            int resultCount = session.Results.Count;
            string[] addresses = new string[resultCount];

            // Results are returned as sheet-qualified addresses. Example: a match in B4 of Sheet2
            // becomes "Sheet2!B4".
            for (int i = 0; i < resultCount; i++)
            {
                var result = session.Results[i];
                addresses[i] = $"{result.SheetName}!{result.Address}";
            }

            return addresses;
        }

        /// <summary>
        /// This will replace the search content(Text or Number) to current sheet or entire workbook based on input.
        /// </summary>
        /// <param name="searchText">The text or regex pattern to search for.</param>
        /// <param name="replacementText">The text to replace with.</param>
        /// <param name="searchScope"><see cref="SearchScope.CurrentSheet"/> to search current sheet or.
        /// <see cref="SearchScope.Workbook"/> to search entire cell.The default value is <see cref="SearchScope.CurrentSheet"/>.</param>
        /// <param name="matchCase"><c>True</c> for case-sensitive search. The default value is <c>False</c>.</param>
        /// <param name="matchEntireCell"><c>True</c> to match the entire cell content. The default value is <c>False</c>.</param>
        /// <param name="isReplaceAll"><c>True</c> to replace all matches; <see langword="False"/> to replace only the current match.</param>
        /// <returns>Task that represents the results of the find/replace operation.</returns>
        public async Task ReplaceAsync(
        string searchText,
        string replacementText,
        SearchScope searchScope = SearchScope.CurrentSheet,
        bool matchCase = false,
        bool matchEntireCell = false,
        bool isReplaceAll = false)
        {
            // Check whether Find And Replace is enabled
            if (!this.AllowFindAndReplace)
            {
                return;
            }

            // Validate Search Text
            if (string.IsNullOrWhiteSpace(searchText))
            {
                return;
            }

            // Normalize replacement text
            replacementText = replacementText ?? string.Empty;

            // Prepare Search Options
            var options = new FindOptions
            {
                SearchText = searchText,
                ReplacementText = replacementText,
                SearchScope = searchScope,
                ContentType = SearchContentType.Text,
                MatchCase = matchCase,
                MatchEntireCell = matchEntireCell,
                SearchDirection = SearchDirection.ByRows,
                SortBy = SearchBy.Address,
            };

            // Execute Find Operation
            var findSession = await this.FindReplaceControllerInstance.FindAsync(options).ConfigureAwait(false);

            // A search that found nothing ends here without replacing.
            if (findSession?.Results.Count == 0)
            {
                return;
            }

            // Perform Replace
            if (isReplaceAll)
            {
                await this.FindReplaceControllerInstance.ReplaceAllAsync(options).ConfigureAwait(false);
            }
            else
            {
                await this.FindReplaceControllerInstance.ReplaceAsync(findSession.CurrentResult, replacementText).ConfigureAwait(false);
            }

            // Navigate to updated result
            await this.FindReplaceControllerInstance.NavigateToResultAsync(findSession.CurrentResult).ConfigureAwait(false);
        }

        /// <summary>
        /// Selects the specified cell or range and scrolls it into view.
        /// </summary>
        /// <param name="cellAddress">
        /// The cell or range address to navigate to. Include the sheet name for a reference on another sheet.
        /// </param>
        public void GoTo(string cellAddress)
        {
            if (string.IsNullOrEmpty(cellAddress))
            {
                return;
            }

            this.ExcelLibrary.GetActiveWorksheet();
            this.GetActiveSheet();

            // Get target worksheet if it is mentioned
            if (!string.IsNullOrEmpty(cellAddress) && cellAddress.Contains('!'))
            {
                string sheetName = cellAddress.Split('!')[0];
                cellAddress = cellAddress.Split('!')[1];
                int sheetIndex = this.Spreadsheets.FindIndex(e => e.Name == sheetName);
                this.HyperlinkController.NavigateToSheetReference(sheetIndex, cellAddress);
                return;
            }

            this.HyperlinkController.NavigateToSheetReference(this.ActiveSheet, cellAddress);
        }

        /// <summary>
        /// Inserts a chart into the Spreadsheet using the specified configuration.
        /// </summary>
        /// <param name="chart">Chart details such as type, data range, and optional chart identifier/theme.</param>
        public async Task InsertChartAsync(ChartModel chart)
        {
            if (chart == null || chart.ChartType == null || !this.AllowChart)
            {
                return;
            }

            // Parsing, validation and selection preparation are chained, and the first failure
            // stops the insert.
            if (!SpreadsheetUtils.TryParseTargetAddress(this, chart.Range, out int targetSheetIndex, out string targetAddress) ||
                !SpreadsheetUtils.IsValidOptionalRange(this, this.WorkBook.Worksheets[targetSheetIndex], targetAddress) ||
                !await SpreadsheetUtils.PrepareTargetSelectionAsync(this, targetSheetIndex, targetAddress, false).ConfigureAwait(false))
            {
                return;
            }

            // A multi-part range such as "A1:B5,D1:D5" is refused.
            if (SpreadsheetUtils.IsMultiRange(chart.Range))
            {
                return;
            }

            // The controller receives type, range, optional id, theme and series orientation.
            await this.ChartController.InsertChartAsync(chart.ChartType, chart.Range, chart.Id, chart.Theme, chart.IsSeriesInRows).ConfigureAwait(false);
        }

        /// <summary>
        /// Deletes a chart from the Spreadsheet by its identifier.
        /// </summary>
        /// <param name="chartId">The unique identifier of the chart to delete.</param>
        public async Task DeleteChartAsync(string chartId)
        {
            IWorksheet workSheet = this.ExcelLibrary.GetActiveWorksheet();
            if (string.IsNullOrEmpty(chartId) || this.ChartController == null || !this.AllowChart)
            {
                return;
            }

            // Charts cannot be deleted from a password-protected active sheet.
            if (workSheet.IsPasswordProtected)
            {
                return;
            }

            await this.ChartController.DeleteChartAsync(chartId).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets all tools that can be exposed over WebMCP.
        /// </summary>
        /// <param name="toolNames">Optional specific tool names to include; if null, all tools are returned.</param>
        /// <returns>The collection of available WebMCP tools.</returns>
        public Task<IReadOnlyList<ISpreadsheetWebMcpTool>> GetWebMcpToolsAsync(IEnumerable<string>? toolNames = null)
        {
            // With WebMCP disabled an empty list is returned instead of an error.
            if (EnsureWebMcpAdapter() is null)
            {
                return Task.FromResult<IReadOnlyList<ISpreadsheetWebMcpTool>>(Array.Empty<ISpreadsheetWebMcpTool>());
            }

            // The effective tool set depends on the registered settings, which may be null.
            IReadOnlyList<ISpreadsheetWebMcpTool> tools = WebMcpAdapter.ResolveEffectiveTools(WebMcpSettings);
            IEnumerable<ISpreadsheetWebMcpTool> tooling = tools;

            if (toolNames is not null)
            {
                var names = new HashSet<string>(toolNames, StringComparer.Ordinal);
                // An empty name set returns all tools; otherwise tool names must match exactly,
                // case included.
                if (names.Count > 0)
                {
                    tooling = tools.Where(tool => names.Contains(tool.Name));
                }
            }

            // Each tool is copied into a new WebMcpToolInfo with only name, description and input
            // schema, in a read-only list.
            var result = tooling
                .Select(tool => (ISpreadsheetWebMcpTool)new WebMcpToolInfo
                {
                    Name = tool.Name,
                    Description = tool.Description,
                    InputSchema = tool.InputSchema,
                })
                .ToList()
                .AsReadOnly();

            return Task.FromResult<IReadOnlyList<ISpreadsheetWebMcpTool>>(result);
        }

        /// <summary>
        /// Returns the shared adapter, creating it on first use; null means WebMCP is disabled.
        /// </summary>
        internal WebMcpAdapter? EnsureWebMcpAdapter()
        {
            if (!EnableWebMcp)
            {
                return null;
            }

            _webMcpAdapter ??= new WebMcpAdapter(this);
            return _webMcpAdapter;
        }

        /// <summary>
        /// Stores the settings and marks them as changed.
        /// </summary>
        internal void RegisterWebMcpSettings(SpreadsheetWebMcpSettings settings)
        {
            WebMcpSettings = settings;
            HasWebMcpSettingsChanges = true;
        }

        internal void UnregisterWebMcpSettings(SpreadsheetWebMcpSettings settings)
        {
            // Only the same settings instance that is registered can unregister, so removing an
            // older settings component does not clear newer settings.
            if (ReferenceEquals(WebMcpSettings, settings))
            {
                WebMcpSettings = null;
                HasWebMcpSettingsChanges = true;
            }
        }

        #endregion
    }
}
