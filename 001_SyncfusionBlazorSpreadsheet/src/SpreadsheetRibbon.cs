/*
 * Provides the spreadsheet's ribbon as a Blazor component that must render inside an
 * SfSpreadsheet, which it receives as a cascading parent. OnInitialized first builds every menu,
 * option list and tooltip from the parent's localizer. It then registers handlers on the parent's
 * event aggregator, so other parts of the spreadsheet can push selection, clipboard, undo/redo,
 * overlay, protection and customization changes into the ribbon by event name. Last, it reads the
 * starting protection state of the active sheet and the workbook. OnParametersSet hands the host's
 * tab, group and item lists to the customization controller. OnAfterRenderAsync carries out work
 * that needs rendered elements, using one-shot flags that are cleared after each use.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Popups;
using System.Collections.Generic;
using Syncfusion.Blazor.Navigations;
using System.Threading.Tasks;
using Syncfusion.XlsIO;
using System;
using Syncfusion.Blazor.Ribbon;
using Syncfusion.Blazor.SplitButtons;
using Syncfusion.Blazor.DropDowns;
using DropDownMenuItem = Syncfusion.Blazor.SplitButtons.DropDownMenuItem;
using Syncfusion.Blazor.Inputs;
using TextBoxMaskType = Syncfusion.Blazor.Inputs.TextBoxMaskType;
using Syncfusion.Blazor.Buttons;
using TextAlign = Syncfusion.Blazor.Buttons.TextAlign;
using Syncfusion.Blazor.Charts;
using Syncfusion.Blazor.Spreadsheet.Internal;
using System.Text.Json.Serialization;

namespace Syncfusion.Blazor.Spreadsheet
{
    /// <summary>
    /// Represents the Ribbon/Menu component of the Spreadsheet.
    /// </summary>
    public partial class SpreadsheetRibbon : ComponentBase, IDisposable
    {
        /// <summary>
        /// Created in OnInitialized with the parent spreadsheet, and given the host's customization
        /// lists in OnParametersSet; it stays null until OnInitialized has run.
        /// </summary>
        private Internal.RibbonCustomizationController? _ribbonCustomizationController;

        /// <summary>
        /// Specify the list of tab objects.
        /// </summary>
        [Parameter]
        public List<SpreadsheetRibbonTab>? RibbonTabItems { get; set; }

        /// <summary>
        /// Specify the list of group button items.
        /// </summary>
        [Parameter]
        public List<SpreadsheetRibbonGroup>? RibbonGroupItems { get; set; }

        /// <summary>
        /// Specify the list of ribbon items.
        /// </summary>
        [Parameter]
        public List<SpreadsheetRibbonItem>? RibbonItems { get; set; }

        /// <summary>
        /// Specify the list of custom ribbon tab objects.
        /// </summary>
        [Parameter]
        public List<SpreadsheetCustomRibbonTab>? CustomRibbonTabs { get; set; }

        /// <summary>
        /// Specify the list of custom group button items.
        /// </summary>
        [Parameter]
        public List<SpreadsheetCustomRibbonGroup>? CustomRibbonGroups { get; set; }

        /// <summary>
        /// Specify the list of custom ribbon items.
        /// </summary>
        [Parameter]
        public List<SpreadsheetCustomRibbonItem>? CustomRibbonItems { get; set; }

        /// <summary>
        /// Defines the child content for RibbonItem's.
        /// </summary>
        [Parameter]
        [JsonIgnore]
        public RenderFragment? ChildContent { get; set; }

        /// <summary>
        /// Supplied by the enclosing spreadsheet; most members dereference it with the
        /// null-forgiving operator, so the ribbon only works when rendered inside one.
        /// </summary>
        [CascadingParameter]
        internal SfSpreadsheet? _parent { get; set; }

        /// <summary>
        /// True when the parent disallows cell formatting, a cell is being edited, or an image
        /// overlay is active, or when the sheet is protected and its settings do not allow
        /// FormatCells. With no parent, the first three checks each yield false. For example, a
        /// protected sheet whose FormatCells is true and with no edit in progress gives false, so
        /// formatting stays enabled; a protected sheet with null settings gives true.
        /// </summary>
        private bool FormattingDisabled => ((!_parent?.AllowCellFormatting ?? false) || (_parent?.EditController?.IsEdit ?? false) || (_parent?.ImageController?.IsOverlayActive ?? false))
        || (this.IsSheetProtected && !(CurrentProtectionSettings?.FormatCells ?? false));

        private SfRibbon? ribbonRef { get; set; }

        private string? fontFamily { get; set; }

        private string? fontSize { get; set; }

        private RibbonItem? boldButtonRef { get; set; }

        private RibbonItem? italicButtonRef { get; set; }

        private RibbonItem? underlineButtonRef { get; set; }

        private RibbonItem? strikethroughButtonRef { get; set; }

        private RibbonItem? wrapTextButtonRef { get; set; }

        private RibbonItem? fontColorItemRef { get; set; }

        private RibbonItem? backgroundColorItemRef { get; set; }

        private RibbonItem? borderButtonRef { get; set; }

        /// <summary>
        /// Set when the ribbon is collapsed or expanded; after the next render the sheet panel is
        /// resized through JavaScript and the flag is reset.
        /// </summary>
        private bool IsRibbonToggled { get; set; } = false;

        private SfDropDownButton? borderButton { get; set; }

        private SfMenu<MenuItem>? borderMenu { get; set; }

        private SfColorPicker? borderColorPicker { get; set; }

        private List<MenuItem> borderMenuItems { get; set; } = new List<MenuItem>();

        private SfDropDownButton? numberFormatButtonRef { get; set; }

        private List<DropDownMenuItem> CalculationOption { get; set; } = new List<DropDownMenuItem>();

        private bool HasItalicFormat { get; set; } = false;

        private bool HasBoldFormat { get; set; } = false;

        private bool HasUnderline { get; set; } = false;

        private bool HasStrikethrough { get; set; } = false;

        /// <summary>
        /// Undo and redo start disabled, and OnInitialized immediately recomputes them.
        /// </summary>
        private bool isUndoDisabled { get; set; } = true;

        private bool isRedoDisabled { get; set; } = true;

        private bool HasWrapText { get; set; } = false;

        private bool IsSheetProtected { get; set; } = false;

        private bool IsWorkbookProtected { get; set; } = false;

        private bool isCalculationDisable { get; set; } = false;

        private bool showButton { get; set; } = false;

        private string? popup { get; set; }

        /// <summary>
        /// Cut and copy start disabled until a clipboard state event arrives.
        /// </summary>
        private bool IsCutButtonDisabled { get; set; } = true;

        private bool IsCopyButtonDisabled { get; set; } = true;

        private List<ComboBoxItem> textFormatItems { get; set; } = new List<ComboBoxItem>();

        private List<DropDownMenuItem> fontFamilyItems { get; set; } = new List<DropDownMenuItem>();

        private List<DropDownMenuItem> fontSizeItems { get; set; } = new List<DropDownMenuItem>();

        private bool IsNumberFormatDisabled { get; set; } = false;

        private bool IsConditionalFormatDisabled { get; set; } = false;

        private bool _keepBorderDropdownOpen { get; set; } = false;

        private bool IsChartButtonDisabled { get; set; } = false;

        private bool _isChartSelected { get; set; } = false;

        /// <summary>
        /// Maps the Text and IconCss fields of the bound data items by property name.
        /// </summary>
        private FieldSettingsModel fieldSetings { get; set; } = new FieldSettingsModel
        {
            Text = "Text",
            IconCss = "IconCss",
        };

        private List<DropDownMenuItem> clearItems { get; set; } = new List<DropDownMenuItem>();

        private List<DropDownMenuItem> dataValidationItems { get; set; } = new List<DropDownMenuItem>();

        private bool IsDataValidationDisabled { get; set; } = false;

        private List<DropDownMenuItem> sortFilterItems { get; set; } = new List<DropDownMenuItem>();

        private bool IsSortButtonDisabled { get; set; } = false;

        private List<DropDownMenuItem> mergeCellItems { get; set; } = new List<DropDownMenuItem>();

        private SfDropDownButton? _chartButtonRef { get; set; }

        private bool IsLinkButtonDisabled { get; set; }

        private bool IsImageButtonDisabled { get; set; }

        private List<MenuItem> conditionalFormatMenuItems{ get; set; } = new List<MenuItem>();

        private SfDropDownButton? conditionalFormatButton { get; set; }

        private SfMenu<MenuItem>? conditionalFormatMenu { get; set; }

        private RibbonItem? conditionalFormatButtonRef { get; set; }

        private List<MenuItem>? _chartMenuItems { get; set; }

        private SfDropDownButton? _chartTypeButtonRef { get; set; }

        private SfDropDownButton? _themeButtonRef { get; set; }

        private SfDropDownButton? _addChartbuttonref { get; set; }

        private bool isDropDownClosed { get; set; }

        private string? _selectedChartId { get; set; }

        private int _selectedTab { get; set; }

        private int _previousTab { get; set; } = 0;

        private List<MenuItem>? _themeMenuItems { get; set; }

        private MenuItem? _axisMenu { get; set; }

        private MenuItem? _axisTitleMenu { get; set; }

        private MenuItem? _chartTitleMenu { get; set; }

        private MenuItem? _gridLineMenu { get; set; }

        private MenuItem? _legendMenu { get; set; }

        private MenuItem? _dataLabelMenu { get; set; }

        private List<MenuItem>? _addChartElementMenuItems { get; set; }

        private List<MenuItem> fileMenuItems { get; set; } = new List<MenuItem>();

        private List<GroupButtonItem>? verticalAlignItems { get; set; }

        private List<GroupButtonItem>? horizontalAlignItems { get; set; }

        private bool IsCalculateSheetDisabled { get; set; } = false;

        private bool IsCalculateWorkbookDisabled { get; set; } = false;

        private SfSplitButton? backgroundColorButtonRef { get; set; }
        private SfSplitButton? fontColorButtonRef { get; set; }

        private SaveType selectedSaveType { get; set; }

        /// <summary>
        /// One-shot request to re-measure the ribbon layout after the next render;
        /// OnAfterRenderAsync clears it once the refresh completes.
        /// </summary>
        private bool RefreshLayout { get; set; }

        private RibbonTooltipSettings? undoTooltip { get; set; }

        private RibbonTooltipSettings? redoTooltip { get; set; }

        private RibbonTooltipSettings? cutTooltip { get; set; }

        private RibbonTooltipSettings? copyTooltip { get; set; }

        private RibbonTooltipSettings? pasteTooltip { get; set; }

        private RibbonTooltipSettings? fontFamilyTooltip { get; set; }

        private RibbonTooltipSettings? fontSizeTooltip { get; set; }

        private RibbonTooltipSettings? boldTooltip { get; set; }

        private RibbonTooltipSettings? italicTooltip { get; set; }

        private RibbonTooltipSettings? underlineTooltip { get; set; }

        private RibbonTooltipSettings? findandReplace { get; set; }

        private RibbonTooltipSettings? strikethroughTooltip { get; set; }

        private RibbonTooltipSettings? fontColorTooltip { get; set; }

        private RibbonTooltipSettings? fillColorTooltip { get; set; }

        private RibbonTooltipSettings? mergeCellTooltip { get; set; }

        private RibbonTooltipSettings? horizontalAlignTooltip { get; set; }

        private RibbonTooltipSettings? verticalAlignTooltip { get; set; }

        private RibbonTooltipSettings? wrapTextTooltip { get; set; }

        private RibbonTooltipSettings? clearTooltip { get; set; }

        private RibbonTooltipSettings? sortFilterTooltip { get; set; }

        private RibbonTooltipSettings? conditionalFormatTooltip { get; set; }

        private RibbonTooltipSettings? hyperlinkTooltip { get; set; }

        private RibbonTooltipSettings? insertPictureTooltip { get; set; }

        private RibbonTooltipSettings? insertFunctionTooltip { get; set; }

        private RibbonTooltipSettings? calculationOptionsTooltip { get; set; }

        private RibbonTooltipSettings? calculateSheetTooltip { get; set; }

        private RibbonTooltipSettings? calculateWorkbookTooltip { get; set; }

        private RibbonTooltipSettings? nameManagerTooltip { get; set; }

        private RibbonTooltipSettings? borderTooltip { get; set; }

        private RibbonTooltipSettings? numberFormatTooltip { get; set; }

        private RibbonTooltipSettings? dataValidationTooltip { get; set; }

        private RibbonTooltipSettings? chartTooltip { get; set; }

        /// <summary>
        /// Built fresh on each read so the title switches between the protect and unprotect wording
        /// as IsSheetProtected changes; it requires a non-null parent.
        /// </summary>
        private RibbonTooltipSettings ProtectSheetTooltip
        {
            get
            {
                return new RibbonTooltipSettings
                {
                    Title = IsSheetProtected ? _parent!.Localizer.GetText(SpreadsheetLocaleKeys.UnprotectSheet) : _parent!.Localizer.GetText(SpreadsheetLocaleKeys.ProtectSheet),
                };
            }
        }

        /// <summary>
        /// Same pattern as the sheet tooltip, keyed on IsWorkbookProtected and showing the protect
        /// or unprotect workbook text.
        /// </summary>
        private RibbonTooltipSettings ProtectWorkbookTooltip
        {
            get
            {
                return new RibbonTooltipSettings
                {
                    Title = IsWorkbookProtected ? _parent!.Localizer.GetText(SpreadsheetLocaleKeys.Unprotectbook) : _parent!.Localizer.GetText(SpreadsheetLocaleKeys.Protectbook),
                };
            }
        }

        /// <summary>
        /// Initializes ribbon component and its options.
        /// </summary>
        protected override void OnInitialized()
        {
            // Created here because Blazor runs OnInitialized before OnParametersSet, which feeds
            // this controller the customization lists.
            _ribbonCustomizationController = new Internal.RibbonCustomizationController(_parent);
            // Builds every menu and option list from localized text before any aggregator handler
            // is registered, so no handler can run against empty lists.
            InitializeProperties();

            // Called with null to set the starting undo and redo enabled state before any history
            // event has arrived.
            UpdateUndoRedoButtonStates(null);

            // Each handler is stored under a string name; publishers elsewhere must use exactly
            // these names for their events to reach the ribbon.
            _parent!.EventAggregator!.Add("ModifyUndoRedoState", UpdateUndoRedoButtonStates);
            _parent!.EventAggregator!.Add("ModifyClipboardState", ModifyClipboardState);
            _parent!.EventAggregator!.Add("ReflectCellStyleInRibbon", UpdateRibbonStyleButtonState);
            _parent!.EventAggregator!.Add("OverlayStateChanged", UpdateRibbonBasedOnOverlay);
            _parent!.EventAggregator!.Add("ContentStateChange", UpdateProtectionButtonStates);
            _parent!.EventAggregator!.Add("ProtectionOptionsChanged", UpdateProtectionOptions);
            _parent!.EventAggregator!.Add("WorkbookProtectionChanged", UpdateWorkbookProtectionState);

            _parent!.EventAggregator!.Add("ModifyMergeIconState", ModifyMergeIconState);

            // Register RibbonItemCustomization event handlers
            _parent!.EventAggregator!.Add("HideRibbonTabs", HandleHideRibbonTabs);
            // Host customization requests are routed here by name, so tabs, items and file-menu
            // entries can be changed after the ribbon is built.
            _parent!.EventAggregator!.Add("EnableRibbonTabs", HandleEnableRibbonTabs);
            _parent!.EventAggregator!.Add("AddRibbonTab", HandleAddRibbonTab);
            _parent!.EventAggregator!.Add("AddRibbonItemByIndex", HandleAddRibbonItemByIndex);
            _parent!.EventAggregator!.Add("EnableRibbonItems", HandleEnableRibbonItems);
            _parent!.EventAggregator!.Add("HideRibbonItems", HandleHideRibbonItems);
            _parent!.EventAggregator!.Add("AddFileMenuItems", HandleAddFileMenuItems);
            _parent!.EventAggregator!.Add("HideFileMenuItems", HandleHideFileMenuItems);
            _parent!.EventAggregator!.Add("EnableFileMenuItems", HandleEnableFileMenuItems);
            // Undo and redo can also be triggered through the aggregator, not only from the ribbon
            // buttons.
            _parent!.EventAggregator!.Add("Undo", ExecuteUndo);
            _parent!.EventAggregator!.Add("Redo", ExecuteRedo);
            _parent!.EventAggregator!.Add("ChartSelectionChanged", OnChartSelectionChanged);
            // With no Excel library or no active sheet, this block is skipped and both protection
            // flags keep their false defaults.
            var sheet = _parent.ExcelLibrary?.GetActiveWorksheet();
            if (sheet != null)
            {
                // The sheet's password protection state decides IsSheetProtected; when it is
                // false, CurrentProtectionSettings is left untouched.
                IsSheetProtected = sheet.IsPasswordProtected;
                if (IsSheetProtected)
                {
                    // The failure is reported through TriggerActionFailure under "ProtectSheet",
                    // and the settings are set to defaults before rethrowing. Component
                    // initialization therefore still fails, but the settings are never left null.
                    try
                    {
                        ExcelSheetProtection protection = sheet.Protection;
                        CurrentProtectionSettings = ProtectionSettings.FromExcelSheetProtection(protection);
                    }
                    catch (Exception ex)
                    {
                        _parent.TriggerActionFailure(ex, "ProtectSheet");
                        CurrentProtectionSettings = new ProtectionSettings();
                        throw;
                    }
                }
            }

            var workbook = _parent.WorkBook;
            if (workbook != null)
            {
                // The workbook's IsCellProtection value sets the starting workbook protection
                // flag; later changes arrive through WorkbookProtectionChanged.
                IsWorkbookProtected = workbook.IsCellProtection;
            }
        }

        /// <summary>
        /// Invoked when parameters change.
        /// Initializes ribbon customization items.
        /// </summary>
        protected override void OnParametersSet()
        {
            // Runs on every parameter update, so a host that replaces any of the six lists gets
            // them passed to the controller again.
            if (_ribbonCustomizationController != null)
            {
                _ribbonCustomizationController.Initialize(
                    RibbonTabItems,
                    RibbonGroupItems,
                    RibbonItems,
                    CustomRibbonTabs,
                    CustomRibbonGroups,
                    CustomRibbonItems);
            }

            base.OnParametersSet();
        }

        /// <summary>
        /// Invoked after the component has been rendered. Use this method to update the selection states after rendering the Ribbon component.
        /// </summary>
        /// <param name="firstRender">Indicates whether this is the first time the component has been rendered.</param>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (_parent != null)
            {
                // Component references such as the style buttons are only captured during render,
                // so the initial style sync waits until after the first render.
                if (firstRender)
                {
                    UpdateRibbonStyleButtonState(null);
                }
                // Resizes the sheet panel through the JavaScript helper, passing the spreadsheet's
                // DataId, and then clears the flag so the call happens once per toggle.
                if (this.IsRibbonToggled)
                {
                    await _parent.InvokeMethod("sfBlazor.Spreadsheet.updateSheetPanelSize", [_parent.DataId]).ConfigureAwait(false);
                    this.IsRibbonToggled = false;
                }
                // Relies on ribbonRef having been captured by the render that just finished.
                if (RefreshLayout)
                {
                    await ribbonRef!.RefreshLayoutAsync().ConfigureAwait(false);
                    RefreshLayout = false;
                }
            }
        }

        /// <summary>
        /// Ignores any argument that is not a bool. The re-render goes through InvokeAsync because
        /// the event may be raised outside the renderer's context, and the returned task is
        /// discarded.
        /// </summary>
        private void UpdateWorkbookProtectionState(object? args)
        {
            if (args is bool isProtected)
            {
                IsWorkbookProtected = isProtected;
                _ = InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Initializes properties of ribbon component.
        /// </summary>
        private void InitializeProperties()
        {
            // Each step reads localized text from the parent, so the parent must be set before
            // this runs.
            InitializeAlignmentOptions();
            InitializeFontOptions();
            InitializeClearOptions();
            InitializeDataValidationOptions();
            InitializeSortFilterOptions();
            InitializeMergeCellOptions();
            InitializeConditionalFormattingOptions();
            InitializeChartOptions();
            InitializeChartThemeOptions();
            InitializeAddChartElementOptions();
            InitializeFileMenuOptions();
            InitializeCalculationOptions();
            InitializeTooltipSettings();
            InitializeBorderOptions();
            InitializeNumberFormatMenu();
        }

        /// <summary>
        /// Maps a number format value to its localized display string.
        /// </summary>
        /// <param name="key">The standard number format key (e.g., "General", "Number").</param>
        /// <returns>A localized string corresponding to the key, or the original key when no mapping exists.</returns>
        private string LocalizeNumberFormatLabel(string key)
        {
            // Matches are exact and case-sensitive on the English keys, so "general" or "Custom"
            // falls through and is returned unchanged as the label.
            return key switch
            {
                "General" => _parent!.Localizer.GetText(SpreadsheetLocaleKeys.General),
                "Number" => _parent!.Localizer.GetText(SpreadsheetLocaleKeys.Number),
                "Currency" => _parent!.Localizer.GetText(SpreadsheetLocaleKeys.Currency),
                "Accounting" => _parent!.Localizer.GetText(SpreadsheetLocaleKeys.Accounting),
                "Short Date" => _parent!.Localizer.GetText(SpreadsheetLocaleKeys.ShortDate),
                "Long Date" => _parent!.Localizer.GetText(SpreadsheetLocaleKeys.LongDate),
                "Time" => _parent!.Localizer.GetText(SpreadsheetLocaleKeys.Time),
                "Percentage" => _parent!.Localizer.GetText(SpreadsheetLocaleKeys.Percentage),
                "Fraction" => _parent!.Localizer.GetText(SpreadsheetLocaleKeys.Fraction),
                "Scientific" => _parent!.Localizer.GetText(SpreadsheetLocaleKeys.Scientific),
                "Text" => _parent!.Localizer.GetText(SpreadsheetLocaleKeys.Text),
                _ => key,
            };
        }

        /// <summary>
        /// Initializes properties of alignment options.
        /// </summary>
        private void InitializeAlignmentOptions()
        {
            // Three buttons in the order left, center, right; each uses the same localized text
            // for its content and its tooltip title.
            horizontalAlignItems = new List<GroupButtonItem>()
            {
                new GroupButtonItem()
                {
                    IconCss = "e-icons e-align-left",
                    Content = _parent!.Localizer!.GetText(SpreadsheetLocaleKeys.AlignLeft),
                    RibbonTooltipSettings = new RibbonTooltipSettings { Title = _parent!.Localizer!.GetText(SpreadsheetLocaleKeys.AlignLeft) },
                },
                new GroupButtonItem()
                {
                    IconCss = "e-icons e-align-center",
                    Content = _parent!.Localizer!.GetText(SpreadsheetLocaleKeys.AlignCenter),
                    RibbonTooltipSettings = new RibbonTooltipSettings { Title = _parent!.Localizer!.GetText(SpreadsheetLocaleKeys.AlignCenter) },
                },
                new GroupButtonItem()
                {
                    IconCss = "e-icons e-align-right",
                    Content = _parent!.Localizer!.GetText(SpreadsheetLocaleKeys.AlignRight),
                    RibbonTooltipSettings = new RibbonTooltipSettings { Title = _parent!.Localizer!.GetText(SpreadsheetLocaleKeys.AlignRight) },
                },
            };

            // Listed in the order bottom, middle, top, which is the reverse of top-to-bottom
            // screen order, so code that picks an item by position must use this order.
            verticalAlignItems = new List<GroupButtonItem>()
            {
                new GroupButtonItem()
                {
                    IconCss = "e-icons e-align-bottom",
                    Content = _parent!.Localizer!.GetText(SpreadsheetLocaleKeys.AlignBottom),
                    RibbonTooltipSettings = new RibbonTooltipSettings { Title = _parent!.Localizer!.GetText(SpreadsheetLocaleKeys.AlignBottom) },
                },
                new GroupButtonItem()
                {
                    IconCss = "e-icons e-align-middle",
                    Content = _parent!.Localizer!.GetText(SpreadsheetLocaleKeys.AlignMiddle),
                    RibbonTooltipSettings = new RibbonTooltipSettings { Title = _parent!.Localizer!.GetText(SpreadsheetLocaleKeys.AlignMiddle) },
                },
                new GroupButtonItem()
                {
                    IconCss = "e-icons e-align-top",
                    Content = _parent!.Localizer!.GetText(SpreadsheetLocaleKeys.AlignTop),
                    RibbonTooltipSettings = new RibbonTooltipSettings { Title = _parent!.Localizer!.GetText(SpreadsheetLocaleKeys.AlignTop) },
                },
            };
        }
    }
}
