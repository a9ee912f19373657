/*
 * Shows one spreadsheet column's checkbox filter popup and turns the user's choices into an
 * auto-filter on the active worksheet. When the filter module publishes the popup position,
 * OpenDialog shows the dialog and RefreshFilterDataSourceAsync reads the column from the sheet. It
 * de-duplicates and sorts the values, then builds either a flat checkbox list in CheckedFilterData
 * or, when any value looks like a date, a year/month/day tree in CombinedTreeItems. Click, search
 * and select-all handlers change those collections and the select-all, intermediate and OK-button
 * flags, which BuildRenderTree reads on every render. On OK, the checked values become a text
 * filter on the column's auto-filter, or the filter is removed when everything is checked, and the
 * filter module recomputes the hidden rows. Many steps also read and write flags on
 * Parent.FilterModule, so the order of calls between this component and the module matters.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.Popups;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Syncfusion.XlsIO;
using Syncfusion.XlsIO.Implementation;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// Component that displays Excel style filter dialog.
    /// </summary>
    public class ExcelFilterDialog : ComponentBase, IDisposable
    {
        /// <summary>
        /// Cascading parameter of spreadsheet.
        /// </summary>
        [CascadingParameter]
        public SfSpreadsheet Parent { get; set; }

        /// <summary>
        /// Parameter that holds the column details for which Excel filter is applied.
        /// </summary>
        [Parameter]
        public SpreadsheetColumn Column { get; set; }

        /// <summary>
        /// Captured by the component reference at the end of BuildRenderTree, so it stays null
        /// until the dialog has rendered once. OpenFilterDialogAsync and
        /// OnApplyFilterButtonClickAsync call ShowAsync and HideAsync on it, and DialogCreated
        /// hands it to the filter module.
        /// </summary>
        private SfDialog _excelDialog { get; set; }

        /// <summary>
        /// Bound to the dialog's Visible parameter. OpenFilterDialogAsync sets it to true,
        /// OnDialogClose sets it to false, and the VisibleChanged callback keeps it in step when
        /// the dialog hides itself.
        /// </summary>
        private bool IsDialogVisible { get; set; } = false;

        /// <summary>
        /// Keyed by each item's Guid string, and every value is a FilterCheckboxModel, because the
        /// handlers cast without checking. UpdateCheckedFilterData rebuilds it. It feeds the flat
        /// checkbox list, the select-all counts and the values that OK applies for columns that are
        /// not date columns.
        /// </summary>
        private Dictionary<string, object> CheckedFilterData { get; set; } = new Dictionary<string, object>();

        /// <summary>
        /// Position handed to DialogPositionData on each render. OpenFilterDialogAsync overwrites
        /// it with the position the filter module computed for the clicked icon.
        /// </summary>
        private string DialogX { get; set; } = "center";

        private string DialogY { get; set; } = "center";

        /// <summary>
        /// Copies of the module's popup position, taken before OpenFilterDialogAsync resets the
        /// module's fields to null.
        /// </summary>
        private string InitialDialogX { get; set; } = "center";

        private string InitialDialogY { get; set; } = "center";

        /// <summary>
        /// Captured only when the date tree is rendered, so it is null for flat lists.
        /// OnTreeNodeClick and OnSelectAllClick check it before using tree APIs.
        /// </summary>
        private SfTreeView<FilterDateHierarchyNode> _treeViewRef;

        private bool IsDateTimeFilter { get; set; }

        /// <summary>
        /// Set by OnFocus and cleared by OnBlur, so the search box wrapper carries the focus style
        /// only while the input has focus.
        /// </summary>
        private string SearchInputFocusCssClass { get; set; } = string.Empty;

        /// <summary>
        /// Holds "e-chkcancel-icon" while the search box has text. BuildFilterContent compares
        /// against that exact value to decide whether to render the clickable clear icon or the
        /// passive search icon.
        /// </summary>
        private string SearchCancelIconCssClass { get; set; } = string.Empty;

        /// <summary>
        /// Mirrors SearchText after the Guid check. When it is null or empty,
        /// RefreshFilterDataSourceAsync hides and unchecks the current-selection option. The clear
        /// icon sets it to null.
        /// </summary>
        private object SearchInputValue { get; set; }

        /// <summary>
        /// True when every entry, or every leaf of the date tree, is checked. It drives the
        /// select-all checkbox and enables OK.
        /// </summary>
        private bool IsSelectAllChecked { get; set; }

        /// <summary>
        /// State of the add-current-selection option. When it is true, ApplyColumnFilterAsync keeps
        /// the column's existing auto-filter and adds the new values to it instead of clearing it
        /// first.
        /// </summary>
        private bool IsCurrentSelectionChecked { get; set; }

        /// <summary>
        /// The current-selection row is rendered only while this is true, which
        /// RefreshFilterDataSourceAsync allows only during a search with non-empty text.
        /// </summary>
        private bool IsCurrentSelectionFilterActive { get; set; } = false;

        /// <summary>
        /// True when some entries are checked but not all. BuildFilterContent renders a different
        /// select-all checkbox variant, showing the partial state, when it is set.
        /// </summary>
        private bool IsSelectAllIntermediate { get; set; }

        /// <summary>
        /// Bound to the OK button's Disabled parameter. Most handlers enable OK when anything, or
        /// the current-selection option, is checked.
        /// </summary>
        private bool IsOkButtonDisabled { get; set; }

        /// <summary>
        /// Latest text typed in the search box. For Guid columns it is null until the text parses
        /// as a full Guid.
        /// </summary>
        private string SearchText { get; set; } = string.Empty;

        /// <summary>
        /// Set from the isInputSearch argument of each refresh. When the list comes back empty, it
        /// chooses between showing the no-result message and showing nothing.
        /// </summary>
        private bool IsSearchOperationActive { get; set; } = false;

        /// <summary>
        /// Set by AnalyzeColumnDataType. It switches rendering, select-all, search and apply
        /// between the date tree path and the flat list path.
        /// </summary>
        private bool ContainsDateValues { get; set; } = false;

        /// <summary>
        /// Date nodes only, from CreateDateGroupHierarchy. CombinedTreeItems starts as a copy of it
        /// and then gains the non-date leaves.
        /// </summary>
        private List<FilterDateHierarchyNode> HierarchicalDateFilterItems { get; set; } = new List<FilterDateHierarchyNode>();

        /// <summary>
        /// Option items for the flat list. Each one is mirrored into CheckedFilterData, and search
        /// narrows this list before it is mirrored again.
        /// </summary>
        private List<FilterOptionItem> StandardFilterItems { get; set; } = new List<FilterOptionItem>();

        /// <summary>
        /// OnApplyFilterButtonClickAsync compares its node count with the number of checked nodes
        /// to decide whether every node is checked and the filter can be dropped.
        /// </summary>
        private List<FilterDateHierarchyNode> FilteredHierarchicalDateItems { get; set; } = new List<FilterDateHierarchyNode>();

        /// <summary>
        /// Set by the expand and collapse events. Those events fire before NodeClicked, so
        /// OnTreeNodeClick can tell a label click from an expander click. Reset at the end of each
        /// click.
        /// </summary>
        private bool IsExpandIconClicked { get; set; } = false;

        /// <summary>
        /// Set only by user-initiated check events, for the same purpose as the expander flag, so
        /// that a checkbox click is not toggled a second time by OnTreeNodeClick.
        /// </summary>
        private bool IsCheckBoxClicked { get; set; } = false;

        /// <summary>
        /// Maps a day key such as "Y-3-7" (year, month, day with no zero padding) to every display
        /// text seen in cells of that day. ApplyColumnFilterAsync uses it so the text filter
        /// matches what the cells show.
        /// </summary>
        private Dictionary<string, HashSet<string>> DateDisplayMappings { get; set; } = new Dictionary<string, HashSet<string>>();

        /// <summary>
        /// Data source of the tree view. It holds year, month and day nodes, followed by one leaf
        /// per non-date value. Search replaces it with a pruned copy.
        /// </summary>
        private List<FilterDateHierarchyNode> CombinedTreeItems { get; set; } = new List<FilterDateHierarchyNode>();

        /// <summary>
        /// Ids of the checked tree nodes, bound two-way through CheckedNodesChanged.
        /// OnTreeNodeClick edits it directly only when AutoCheck is off.
        /// </summary>
        private string[] CheckedNodes;

        private ISyncfusionStringLocalizer _localizer;

        /// <summary>
        /// Incremented each time the fully checked select-all checkbox renders, and used to build
        /// that checkbox's uid, which OnSelectAllClick passes to the focus script.
        /// </summary>
        private int count;

        /// <summary>
        /// These four fields hold the blank entry seen while the flat list renders. That entry is
        /// left out of the loop and drawn afterwards as a single Blanks row. isBlank is reset after
        /// drawing.
        /// </summary>
        private bool isBlank;

        private string nullKey = string.Empty;

        private bool isNullChecked;

        private object nullData;
        /// <summary>
        /// Extra cultures tried by TryParseAnyDateString after the current and invariant cultures,
        /// so their native date formats parse whatever the thread culture is.
        /// </summary>
        private static readonly CultureInfo[] ChineseCultures =
        {
            CultureInfo.GetCultureInfo("zh-CN"),
            CultureInfo.GetCultureInfo("zh-TW"),
            CultureInfo.GetCultureInfo("zh-HK"),
        };

        /// <summary>
        /// Matches a 2–4 digit year, a 1–2 digit month and a 1–2 digit day, each followed by its
        /// year, month or day marker character. The day marker is optional and whitespace is
        /// allowed between parts. It is not anchored, so it can match inside longer text.
        /// </summary>
        private static readonly Regex YmdChineseRegex = new(
            @"(?<y>\d{2,4})年\s*(?<m>\d{1,2})月\s*(?<d>\d{1,2})日?",
            RegexOptions.Compiled | RegexOptions.CultureInvariant);

        /// <summary>
        /// Anchored at the start. It matches one or two digits, a separator (hyphen, slash, dot or
        /// space), then one or two digits followed by the month marker. That shape means the
        /// leading number is a day, so the day-first pattern must run before the year-first token
        /// pattern.
        /// </summary>
        private static readonly Regex PreferDmyRegex = new(
            @"^\s*\d{1,2}[\-/\. ]\s*\d{1,2}\s*月",
            RegexOptions.Compiled | RegexOptions.CultureInvariant);

        /// <summary>
        /// Day, separator, month followed by the month marker, separator, then a 2–4 digit year.
        /// The groups are named d, m and y for TryParseDateFromRegex.
        /// </summary>
        private static readonly Regex DmyChineseRegex = new(
            @"(?<d>\d{1,2})[\-/\. ]\s*(?<m>\d{1,2})\s*月[\-/\. ]\s*(?<y>\d{2,4})",
            RegexOptions.Compiled | RegexOptions.CultureInvariant);

        /// <summary>
        /// Year, separator, month followed by the month marker, then any run of separators or day
        /// markers, then the day. Text in a shape like dd-m(marker)-yy would also match here with
        /// the day read as a two-digit year, which is why the day-first check comes first.
        /// </summary>
        private static readonly Regex YmdChineseTokenRegex = new(
            @"(?<y>\d{2,4})[\-/\. ]\s*(?<m>\d{1,2})\s*月[\-/\. 日]*\s*(?<d>\d{1,2})",
            RegexOptions.Compiled | RegexOptions.CultureInvariant);

        /// <summary>
        /// Called when the component is initialized.
        /// </summary>
        protected override void OnInitialized()
        {
            // Taken before the first render, because BuildRenderTree and BuildFilterContent call
            // _localizer on every render.
            _localizer = Parent.Localizer;
            CheckedFilterData.Clear();
            // The filter module publishes "FilterPopupPositioned" once it knows where the popup
            // goes. OpenDialog then shows this dialog. Dispose removes the subscription under the
            // same event name.
            Parent.EventAggregator.Add("FilterPopupPositioned", new Action<object>(OpenDialog));
        }

        /// <summary>
        /// Runs on every parameter update and resets the list used by OK's all-checked comparison.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync().ConfigureAwait(true);
            // Makes both properties refer to the same list. ProcessDataForMixedFilterTypesAsync
            // later points FilteredHierarchicalDateItems at CombinedTreeItems instead.
            FilteredHierarchicalDateItems = HierarchicalDateFilterItems;
        }

        /// <summary>
        /// Renders the filter dialog.
        /// </summary>
        /// <param name="builder">Render tree builder.</param>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Nothing is rendered until a filter icon has been clicked. The dialog, and with it
            // _excelDialog, exists only after that flag is set.
            if (!Parent.FilterModule.IsFilterIconClicked)
            {
                return;
            }

            builder.OpenComponent<SfDialog>(0);
            // This id is reused as the aria-labelledby target for the checkboxes and is passed to
            // the popup script in DialogCreated.
            builder.AddAttribute(1, "ID", Column.Uid + "_excelDlg");
            builder.AddAttribute(2, "AllowPrerender", true);
            builder.AddAttribute(3, "Width", "260");
            builder.AddAttribute(4, "Target", "#" + Parent.ID);
            builder.AddAttribute(5, "CssClass", "e-filter-popup e-excelfilter");
            builder.AddAttribute(6, "CloseOnEscape", true);
            builder.AddAttribute(7, "ShowCloseIcon", false);
            builder.AddAttribute(8, "EnableRtl", Parent.EnableRtl);
            builder.AddAttribute(9, "Visible", IsDialogVisible);
            // Keeps IsDialogVisible in sync when the dialog changes visibility itself, for example
            // when it closes on Escape.
            builder.AddAttribute(10, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => IsDialogVisible = value));
            builder.AddAttribute(11, "ChildContent", (RenderFragment)(dialogBuilder =>
            {
                dialogBuilder.OpenComponent<DialogPositionData>(12);
                dialogBuilder.AddAttribute(13, "X", DialogX);
                dialogBuilder.AddAttribute(14, "Y", DialogY);
                dialogBuilder.CloseComponent();

                dialogBuilder.OpenComponent<DialogEvents>(16);
                // Created registers the dialog and extends the filter range, OnClose runs before
                // closing, and Closed runs after the dialog has gone.
                dialogBuilder.AddAttribute(17, "Created", EventCallback.Factory.Create<object>(this, DialogCreated));
                dialogBuilder.AddAttribute(18, "OnClose", EventCallback.Factory.Create<BeforeCloseEventArgs>(this, OnDialogClose));
                dialogBuilder.AddAttribute(19, "Closed", EventCallback.Factory.Create<CloseEventArgs>(this, OnDialogClosed));
                dialogBuilder.CloseComponent();

                dialogBuilder.OpenComponent<DialogAnimationSettings>(21);
                // No open or close animation, so the popup appears at its computed position at
                // once.
                dialogBuilder.AddAttribute(22, "Effect", DialogEffect.None);
                dialogBuilder.CloseComponent();

                dialogBuilder.OpenComponent<DialogTemplates>(24);
                // The body, made up of the search box, select-all, current selection and the list
                // or tree, is built by BuildFilterContent on each render.
                dialogBuilder.AddAttribute(25, "Content", (RenderFragment)BuildFilterContent);
                dialogBuilder.CloseComponent();

                dialogBuilder.OpenComponent<DialogButtons>(140);
                dialogBuilder.AddAttribute(141, "ChildContent", (RenderFragment)(buttonBuilder =>
                {
                    buttonBuilder.OpenComponent<DialogButton>(142);
                    // OK applies the filter. Its Disabled state comes from IsOkButtonDisabled,
                    // which the click handlers keep current.
                    buttonBuilder.AddAttribute(143, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnApplyFilterButtonClickAsync));
                    buttonBuilder.AddAttribute(144, "Content", _localizer.GetText(SpreadsheetLocaleKeys.OkButton));
                    buttonBuilder.AddAttribute(145, "IsPrimary", true);
                    buttonBuilder.AddAttribute(146, "Disabled", IsOkButtonDisabled);
                    buttonBuilder.AddAttribute(147, "CssClass", "e-primary e-flat");
                    buttonBuilder.CloseComponent();

                    buttonBuilder.OpenComponent<DialogButton>(149);
                    // The second button is labelled Cancel. Its handler only closes the popup
                    // through module flags and leaves the filter unchanged.
                    buttonBuilder.AddAttribute(150, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClearFilterButtonClickAsync));
                    buttonBuilder.AddAttribute(151, "Content", _localizer.GetText(SpreadsheetLocaleKeys.Cancel));
                    buttonBuilder.AddAttribute(152, "CssClass", "e-flat");
                    buttonBuilder.CloseComponent();
                }));
                dialogBuilder.CloseComponent();
            }));
            // Keying on the column uid makes a different column produce a new dialog instance
            // instead of reusing the previous column's one.
            builder.SetKey(Column.Uid);
            builder.AddComponentReferenceCapture(153, value => _excelDialog = (SfDialog)value);
            builder.CloseComponent();
        }

        /// <summary>
        /// Builds the popup body from the current state fields. It reads CheckedFilterData or
        /// CombinedTreeItems depending on ContainsDateValues, and it also records the blank entry
        /// in the isBlank fields while looping.
        /// </summary>
        private void BuildFilterContent(RenderTreeBuilder builder)
        {
            Dictionary<string, string> ariaLabel = new Dictionary<string, string> { { "aria-labelledby", Column.Uid + "_excelDlg" } };
            // When the module's ExcelDialog flag is false, a CustomFilterDialog for the same
            // column is rendered above the search box.
            if (!Parent.FilterModule.ExcelDialog)
            {
                builder.OpenComponent<CustomFilterDialog>(26);
                builder.AddAttribute(27, "Column", Column);
                builder.CloseComponent();
            }

            builder.OpenElement(28, "div");
            builder.AddAttribute(29, "class", "e-searchcontainer");
            // Focus and blur events stop propagating at both the container and the input. Only the
            // input's own handlers, which toggle the focus class, react to them.
            builder.AddEventStopPropagationAttribute(30, "onblur", true);
            builder.AddEventStopPropagationAttribute(31, "onfocus", true);
            builder.OpenElement(32, "span");
            builder.AddAttribute(33, "class", "e-searchbox e-fields");
            builder.OpenElement(34, "span");
            builder.AddAttribute(35, "class", "e-input-group e-control-wrapper " + SearchInputFocusCssClass);
            builder.OpenElement(36, "input");
            builder.AddAttribute(37, "type", "text");
            builder.AddAttribute(38, "id", Parent.ID + "_SearchBox");
            builder.AddAttribute(39, "class", "e-searchinput e-input");
            builder.AddEventStopPropagationAttribute(40, "onblur", true);
            builder.AddEventStopPropagationAttribute(41, "onfocus", true);
            // Fires on every keystroke. OnSearchInputChanged re-reads the column from the sheet
            // and then narrows the list, so each keystroke costs a full refresh.
            builder.AddAttribute(42, "oninput", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, e => OnSearchInputChanged(e)));
            builder.AddAttribute(43, "onblur", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.FocusEventArgs>(this, OnBlur));
            builder.AddAttribute(44, "onfocus", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.FocusEventArgs>(this, OnFocus));
            builder.AddAttribute(45, "placeholder", _localizer.GetText(SpreadsheetLocaleKeys.Search));
            builder.AddAttribute(46, "aria-label", _localizer.GetText(SpreadsheetLocaleKeys.Search));
            builder.CloseElement();
            // The clear icon is clickable only while the search box has text. Otherwise a passive
            // search icon with the Search title is shown.
            if (SearchCancelIconCssClass == "e-chkcancel-icon")
            {
                builder.OpenElement(47, "span");
                builder.AddAttribute(48, "class", "e-searchclear e-search-icon e-icons e-input-group-icon " + SearchCancelIconCssClass);
                builder.AddAttribute(49, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => OnSearchCancelIconClickAsync(e)));
                builder.AddAttribute(50, "title", _localizer.GetText(SpreadsheetLocaleKeys.Cancel));
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(51, "span");
                builder.AddAttribute(52, "class", "e-searchclear e-search-icon e-icons e-input-group-icon");
                builder.AddAttribute(53, "title", _localizer.GetText(SpreadsheetLocaleKeys.Search));
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(55, "div");
            builder.AddAttribute(56, "class", "e-checkbox-spinner");
            builder.OpenElement(57, "div");
            builder.AddAttribute(58, "class", "e-checkboxlist e-fields");
            // The id ends in the lower-cased filter type name, so a DateTime column gives
            // Parent.ID + "datetime_CheckBoxList". A null Type leaves that part empty.
            builder.AddAttribute(59, "id", Parent.ID + Parent.FilterModule.Type?.Name.ToLower(CultureInfo.InvariantCulture) + "_CheckBoxList");
            bool hasFilterData = CheckedFilterData != null && CheckedFilterData.Count > 0;
            // The list area is drawn when flat entries exist, or when the column is a date column
            // with tree nodes. Otherwise, during a search, only the no-result message appears.
            if (hasFilterData || (Parent.FilterModule.Type?.Name == "DateTime" && HierarchicalDateFilterItems?.Count > 0))
            {
                // A fully checked or empty select-all is rendered through Checked. A partly
                // checked one is rendered through Intermediate instead, with the same uid pattern
                // and click handler.
                if (!IsSelectAllIntermediate)
                {
                    string focusClass = Parent.FilterModule.IsSelectAllClicked ? "e-chkfocus" : string.Empty;
                    string dateClass = ContainsDateValues ? "e-spreadsheet-ftrchk" : string.Empty;
                    count++;
                    builder.OpenElement(60, "div");
                    builder.AddAttribute(61, "class", "e-ftrchk " + focusClass + " " + dateClass);
                    builder.AddAttribute(62, "uid", $"cbox{count}");
                    builder.AddAttribute(63, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, args => OnSelectAllClick($"cbox{count}")));
                    builder.OpenComponent<CheckBoxRenderer>(64);
                    builder.AddAttribute(65, "AriaLabel", ariaLabel);
                    builder.AddAttribute(66, "Checked", IsSelectAllChecked);
                    builder.AddAttribute(67, "CheckBoxClass", "e-fltrcheck");
                    builder.AddAttribute(68, "CCSelectAll", true);
                    builder.AddAttribute(69, "CCClass", "e-chk-hidden e-selectall");
                    builder.AddAttribute(70, "Lable", _localizer.GetText(SpreadsheetLocaleKeys.SelectAll));
                    builder.CloseComponent();
                    builder.CloseElement();
                }
                else
                {
                    string focusClass = Parent.FilterModule.IsSelectAllClicked ? "e-chkfocus" : string.Empty;
                    string dateClass = ContainsDateValues ? "e-spreadsheet-ftrchk" : string.Empty;
                    builder.OpenElement(71, "div");
                    builder.AddAttribute(72, "class", "e-ftrchk " + focusClass + " " + dateClass);
                    builder.AddAttribute(73, "uid", $"cbox{count}");
                    builder.AddAttribute(74, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, args => OnSelectAllClick($"cbox{count}")));
                    builder.OpenComponent<CheckBoxRenderer>(75);
                    builder.AddAttribute(76, "AriaLabel", ariaLabel);
                    builder.AddAttribute(77, "Intermediate", IsSelectAllIntermediate);
                    builder.AddAttribute(78, "CheckBoxClass", "e-fltrcheck");
                    builder.AddAttribute(79, "CCSelectAll", true);
                    builder.AddAttribute(80, "CCClass", "e-chk-hidden e-selectall");
                    builder.AddAttribute(81, "Lable", _localizer.GetText(SpreadsheetLocaleKeys.SelectAll));
                    builder.CloseComponent();
                    builder.CloseElement();
                }

                // Shown only during a search with text. Checking it makes OK add the matching
                // values to the column's existing filter.
                if (IsCurrentSelectionFilterActive)
                {
                    string focusClass = !string.IsNullOrEmpty(Parent.FilterModule.ClickedCheckBoxId) ? "e-chkfocus" : string.Empty;
                    builder.OpenElement(82, "div");
                    builder.AddAttribute(83, "class", "e-ftrchk " + focusClass);
                    builder.AddAttribute(84, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, args => OnCurrentSelectionClick(args)));
                    builder.OpenComponent<CheckBoxRenderer>(85);
                    builder.AddAttribute(86, "AriaLabel", ariaLabel);
                    builder.AddAttribute(87, "Checked", IsCurrentSelectionChecked);
                    builder.AddAttribute(88, "CCClass", "e-chk-hidden");
                    builder.AddAttribute(89, "CheckBoxClass", "e-checkboxfiltertext");
                    builder.AddAttribute(90, "Lable", _localizer.GetText(SpreadsheetLocaleKeys.AddCurrentSelectionFilter));
                    builder.CloseComponent();
                    builder.CloseElement();
                }

                // Date columns render a checkbox tree. With AutoCheck on, checking a year or month
                // cascades to its children, and the tree's checked ids flow back through
                // CheckedNodesChanged.
                if (ContainsDateValues)
                {
                    builder.OpenComponent<SfTreeView<FilterDateHierarchyNode>>(91);
                    builder.AddAttribute(92, "ShowCheckBox", true);
                    builder.AddAttribute(93, "AutoCheck", true);
                    builder.AddAttribute(94, "CssClass", "e-checkboxtree");
                    builder.AddAttribute(95, "EnableRtl", Parent.EnableRtl);
                    builder.AddAttribute(96, "CheckedNodes", CheckedNodes);
                    // Keeps CheckedNodes equal to the tree's own checked ids, so OnTreeNodeClick
                    // starts from current state when AutoCheck is off.
                    builder.AddAttribute(97, "CheckedNodesChanged", EventCallback.Factory.Create<string[]>(this, value => CheckedNodes = value));
                    builder.AddAttribute(98, "ChildContent", (RenderFragment)(treeBuilder =>
                    {
                        treeBuilder.OpenComponent<TreeViewFieldsSettings<FilterDateHierarchyNode>>(99);
                        treeBuilder.AddAttribute(100, "Id", "Id");
                        treeBuilder.AddAttribute(101, "ParentID", "ParentId");
                        treeBuilder.AddAttribute(102, "Text", "Name");
                        treeBuilder.AddAttribute(103, "HasChildren", "HasChild");
                        treeBuilder.AddAttribute(104, "Expanded", "Expanded");
                        treeBuilder.AddAttribute(105, "IsChecked", "IsChecked");
                        treeBuilder.AddAttribute(106, "DataSource", (IEnumerable<FilterDateHierarchyNode>)CombinedTreeItems);
                        treeBuilder.CloseComponent();

                        treeBuilder.OpenComponent<TreeViewEvents<FilterDateHierarchyNode>>(108);
                        treeBuilder.AddAttribute(109, "NodeClicked", EventCallback.Factory.Create<NodeClickEventArgs>(this, OnTreeNodeClick));
                        treeBuilder.AddAttribute(110, "NodeChecking", EventCallback.Factory.Create<NodeCheckEventArgs>(this, OnTreeNodeBeforeCheck));
                        treeBuilder.AddAttribute(111, "NodeExpanding", EventCallback.Factory.Create<NodeExpandEventArgs>(this, OnTreeNodeExpandCollapse));
                        treeBuilder.AddAttribute(112, "NodeCollapsing", EventCallback.Factory.Create<NodeExpandEventArgs>(this, OnTreeNodeExpandCollapse));
                        treeBuilder.CloseComponent();
                    }));
                    builder.AddComponentReferenceCapture(113, value => _treeViewRef = (SfTreeView<FilterDateHierarchyNode>)value);
                    builder.CloseComponent();
                }
                else
                {
                    // At most the first 1000 entries are drawn. Select-all, the counts and OK
                    // still work on every entry in CheckedFilterData, including entries that are
                    // not shown.
                    foreach (KeyValuePair<string, object> item in CheckedFilterData.Take(1000))
                    {
                        string key = item.Key;
                        FilterCheckboxModel checkboxData = (FilterCheckboxModel)item.Value;
                        // Label text prefers FormattedValue, which is the display text from the
                        // sheet when available, and falls back to the raw value.
                        object displayValue = checkboxData.FormattedValue == null ? checkboxData.Value : checkboxData.FormattedValue;
                        ariaLabel = new Dictionary<string, string> { { "aria-labelledby", checkboxData.Guid } };
                        string focusClass = !string.IsNullOrEmpty(Parent.FilterModule.ClickedCheckBoxId) && key == Parent.FilterModule.ClickedCheckBoxId ? "e-chkfocus" : string.Empty;
                        // Entries whose label is null, empty or the literal "null" are not drawn
                        // here. They are stored and drawn once as the Blanks row after the loop.
                        // If several such entries exist, the last one wins.
                        if (displayValue != null && displayValue.ToString() != "null" && !string.IsNullOrEmpty(displayValue.ToString()))
                        {
                            builder.OpenElement(114, "div");
                            builder.AddAttribute(115, "class", "e-ftrchk " + focusClass);
                            builder.AddAttribute(116, "uid", key);
                            builder.AddAttribute(117, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, args => OnFilterCheckboxClick(args, key)));
                            builder.OpenComponent<CheckBoxRenderer>(118);
                            builder.AddAttribute(119, "AriaLabel", ariaLabel);
                            builder.AddAttribute(120, "Checked", checkboxData.IsChecked);
                            builder.AddAttribute(121, "CCClass", "e-chk-hidden");
                            builder.AddAttribute(122, "CheckBoxClass", "e-checkboxfiltertext");
                            builder.AddAttribute(123, "Column", Column);
                            builder.AddAttribute(124, "Records", (object)checkboxData.Data);
                            builder.AddAttribute(125, "Lable", displayValue.ToString());
                            builder.CloseComponent();
                            builder.CloseElement();
                        }
                        else
                        {
                            isBlank = true;
                            nullKey = key;
                            isNullChecked = checkboxData.IsChecked;
                            nullData = checkboxData.Data;
                        }
                    }
                }

                // The Blanks row always comes last. Clearing isBlank afterwards makes the next
                // render decide again from fresh data.
                if (isBlank)
                {
                    builder.OpenElement(126, "div");
                    builder.AddAttribute(127, "class", "e-ftrchk e-blanks");
                    builder.AddAttribute(128, "uid", nullKey);
                    builder.AddAttribute(129, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, args => OnFilterCheckboxClick(args, nullKey)));
                    builder.OpenComponent<CheckBoxRenderer>(130);
                    builder.AddAttribute(131, "AriaLabel", ariaLabel);
                    builder.AddAttribute(132, "Checked", isNullChecked);
                    builder.AddAttribute(133, "CCClass", "e-chk-hidden");
                    builder.AddAttribute(134, "Column", Column);
                    builder.AddAttribute(135, "Records", nullData);
                    builder.AddAttribute(136, "Lable", _localizer.GetText(SpreadsheetLocaleKeys.Blanks));
                    builder.CloseComponent();
                    builder.CloseElement();
                    isBlank = false;
                }
            }
            else if (IsSearchOperationActive)
            {
                // Shown only when a search left no flat entries and no date nodes.
                builder.OpenElement(137, "span");
                builder.AddContent(138, _localizer.GetText(SpreadsheetLocaleKeys.NoResult));
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Runs once the dialog component exists. It registers the dialog with the filter module,
        /// grows the filter range over new rows below it, and then asks the script to place the
        /// popup for this column.
        /// </summary>
        private async Task DialogCreated()
        {
            Parent.FilterModule.IsFilterIconClicked = true;
            Parent.FilterModule.FilterDialogInstance = _excelDialog;
            // IsFilterIconClicked was just set to true, so in practice the condition depends on
            // FilterIconColumn being set.
            if (Parent.FilterModule.IsFilterIconClicked && Parent.FilterModule.FilterIconColumn != null)
            {
                await UpdateFilterRangeIfRequiredAsync().ConfigureAwait(true);
                string dialogID = Column.Uid + "_excelDlg";
                // The range has to be extended before the popup script runs, because
                // RefreshFilterDataSourceAsync later reads values over the filter range.
                await Parent.InvokeMethod("sfBlazor.Spreadsheet.filterPopupRender", new object[] { Parent.DataId, dialogID, Column.Uid }).ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Event-aggregator handler, hence async void. It copies the module's position and opens
        /// the dialog only when the module has flagged IsFilterDialogShow.
        /// </summary>
        private async void OpenDialog(object args)
        {
            InitialDialogX = Parent.FilterModule.FilterDialogXposition;
            InitialDialogY = Parent.FilterModule.FilterDialogYposition;
            if (Parent.FilterModule.IsFilterDialogShow)
            {
                await OpenFilterDialogAsync(InitialDialogX, InitialDialogY).ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Order matters: position and visibility are set before ShowAsync, the search input is
        /// focused, and only then is the column data loaded. Finally, the module's position and
        /// show flags are cleared so the next opening needs a fresh notification.
        /// </summary>
        private async Task OpenFilterDialogAsync(string xPosition, string yPosition)
        {
            DialogX = xPosition;
            DialogY = yPosition;
            IsDialogVisible = true;
            // _excelDialog must already have been captured by a render, which the
            // FilterIconClicked check in BuildRenderTree allows.
            await _excelDialog.ShowAsync().ConfigureAwait(true);
            await Parent.InvokeMethod("sfBlazor.Spreadsheet.focusExcelInput", new object[] { Parent.DataId, Column.Uid }).ConfigureAwait(true);
            await RefreshFilterDataSourceAsync().ConfigureAwait(true);

            Parent.FilterModule.FilterDialogXposition = null;
            Parent.FilterModule.FilterDialogYposition = null;
            Parent.FilterModule.IsFilterDialogShow = false;
            Parent.FilterModule.IsFilterIconClicked = true;
        }

        /// <summary>
        /// Handles clicks in the date tree. A click on a label, meaning neither the expander nor
        /// the checkbox, toggles that node itself. The select-all state is then recomputed from the
        /// tree's data. The two click flags are reset here, since the expand and check events set
        /// them before this handler runs.
        /// </summary>
        private async void OnTreeNodeClick(NodeClickEventArgs args)
        {
            List<string> tempCheckedNodes = new List<string>();
            if (_treeViewRef == null)
            {
                return;
            }

            // Expander and checkbox clicks already changed the tree. Toggling again here would
            // undo the user's check.
            if (!IsExpandIconClicked && !IsCheckBoxClicked)
            {
                tempCheckedNodes = CheckedNodes?.ToList() ?? new List<string>();
                // Reads the node's current checked state from the tree. With AutoCheck on,
                // CheckAllAsync and UncheckAllAsync with its id cascade the change to its
                // children.
                if (_treeViewRef.GetTreeData(args.NodeData.Id)[0].IsChecked)
                {
                    if (_treeViewRef.AutoCheck)
                    {
                        await _treeViewRef.UncheckAllAsync(new string[] { args.NodeData.Id }).ConfigureAwait(true);
                    }
                    else
                    {
                        tempCheckedNodes.Remove(args.NodeData.Id);
                    }
                }
                else
                {
                    if (_treeViewRef.AutoCheck)
                    {
                        await _treeViewRef.CheckAllAsync(new string[] { args.NodeData.Id }).ConfigureAwait(true);
                    }
                    else
                    {
                        tempCheckedNodes.Add(args.NodeData.Id);
                    }
                }

                if (!_treeViewRef.AutoCheck)
                {
                    CheckedNodes = tempCheckedNodes.ToArray();
                }
            }

            // Select-all is checked when every node is checked, and partly checked when some are.
            // For example, 3 of 5 nodes checked gives the intermediate state.
            List<FilterDateHierarchyNode> data = _treeViewRef.GetTreeData();
            IsSelectAllChecked = data.All(y => y.IsChecked);
            IsSelectAllIntermediate = data.Any(y => y.IsChecked) && !IsSelectAllChecked;
            if (!IsSelectAllChecked && !IsSelectAllIntermediate)
            {
                IsOkButtonDisabled = !IsOkButtonDisabled;
            }
            else
            {
                IsOkButtonDisabled = false;
            }

            IsExpandIconClicked = false;
            IsCheckBoxClicked = false;
            _treeViewRef.PreventRender(false);
        }

        /// <summary>
        /// Shared by expand and collapse. It marks the next NodeClicked as an expander click so the
        /// node is not toggled.
        /// </summary>
        private void OnTreeNodeExpandCollapse(NodeExpandEventArgs args)
        {
            IsExpandIconClicked = true;
        }

        /// <summary>
        /// Only user-initiated checks set the flag. Programmatic checks from CheckAllAsync report
        /// IsInteracted as false and leave later clicks unaffected.
        /// </summary>
        private void OnTreeNodeBeforeCheck(NodeCheckEventArgs args)
        {
            if (args.IsInteracted)
            {
                IsCheckBoxClicked = true;
            }
        }

        /// <summary>
        /// Updates the search state and the clear icon, then rebuilds the list in search mode,
        /// where RefreshFilterDataSourceAsync narrows it to matching values.
        /// </summary>
        private async Task OnSearchInputChanged(Microsoft.AspNetCore.Components.ChangeEventArgs args)
        {
            SearchText = args.Value?.ToString();
            // For Guid columns, partial text becomes null until it is a complete Guid, so the list
            // stays unfiltered while the user types.
            SearchText = (Column.ValueType == typeof(Guid) || Column.ValueType == typeof(Guid?)) && !Guid.TryParse(SearchText, out _) ? null : SearchText;
            SearchInputValue = SearchText;
            if (string.IsNullOrEmpty(SearchText))
            {
                SearchCancelIconCssClass = string.Empty;
                UpdateFilterSelectAllState();
            }
            else
            {
                SearchCancelIconCssClass = "e-chkcancel-icon";
                UpdateFilterSelectAllState();
            }

            if (SearchInputValue == null || SearchInputValue.ToString() != "grd-search-notvalid")
            {
                // Rebuilding with isInputSearch true turns on the no-result message and the
                // current-selection option.
                await RefreshFilterDataSourceAsync(true).ConfigureAwait(true);
            }
        }

        private void OnBlur()
        {
            SearchInputFocusCssClass = string.Empty;
        }

        private void OnFocus()
        {
            SearchInputFocusCssClass = "e-input-focus";
        }

        /// <summary>
        /// If anything is checked, fully or partly, every item is unchecked and OK is disabled.
        /// Otherwise everything is checked and OK is enabled. Date columns use the tree's
        /// CheckAllAsync and UncheckAllAsync, while flat lists set every CheckedFilterData entry,
        /// including entries past the first 1000.
        /// </summary>
        private async Task OnSelectAllClick(string uid)
        {
            Parent.FilterModule.ClickedCheckBoxId = string.Empty;
            Parent.FilterModule.IsSelectAllClicked = true;
            // Clearing ClickedCheckBoxId and setting IsSelectAllClicked moves the focus style from
            // the last item onto the select-all row.
            if (IsSelectAllIntermediate || IsSelectAllChecked)
            {
                IsOkButtonDisabled = true;
                IsSelectAllChecked = false;
                IsSelectAllIntermediate = false;
            }
            else
            {
                IsOkButtonDisabled = false;
                IsSelectAllChecked = true;
            }

            if (_treeViewRef != null && Parent.FilterModule.Type?.Name == "DateTime")
            {
                if (IsSelectAllChecked)
                {
                    await _treeViewRef.CheckAllAsync().ConfigureAwait(true);
                }
                else
                {
                    await _treeViewRef.UncheckAllAsync().ConfigureAwait(true);
                }
            }
            else
            {
                foreach (var item in CheckedFilterData)
                {
                    ((FilterCheckboxModel)item.Value).IsChecked = IsSelectAllChecked;
                }
            }

            // The script refocuses the select-all checkbox by its uid after the re-render.
            await Parent.InvokeMethod("sfBlazor.Spreadsheet.focusFilterCheckBox", new object[] { Parent.DataId, uid, true }).ConfigureAwait(true);
        }

        /// <summary>
        /// Toggles one flat-list entry and records it as the focused checkbox. Blank entries,
        /// meaning null, empty or the literal "null", are all toggled together, because they share
        /// the single Blanks row.
        /// </summary>
        private async Task OnFilterCheckboxClick(MouseEventArgs args, string key)
        {
            Parent.FilterModule.IsSelectAllClicked = false;
            FilterCheckboxModel checkbox = (FilterCheckboxModel)CheckedFilterData[key];
            string currentValue = checkbox?.Value != null ? checkbox.Value.ToString() : null;
            bool isCurrentNull = string.IsNullOrEmpty(currentValue) || currentValue == "null";
            Parent.FilterModule.ClickedCheckBoxId = key;
            // A blank value's string never equals a non-blank value's string, so this loop flips
            // only the blank entries.
            if (isCurrentNull == true)
            {
                foreach (var item in CheckedFilterData)
                {
                    FilterCheckboxModel filterItem = (FilterCheckboxModel)item.Value;
                    string itemValue = filterItem.Value != null ? filterItem.Value.ToString() : null;
                    bool isItemNull = string.IsNullOrEmpty(itemValue) || itemValue == "null";

                    if (isItemNull && isCurrentNull)
                    {
                        filterItem.IsChecked = !filterItem.IsChecked;
                    }
                    else if (!isItemNull)
                    {
                        if (currentValue == filterItem.Value?.ToString())
                        {
                            filterItem.IsChecked = !filterItem.IsChecked;
                        }
                    }
                }
            }
            else
            {
                checkbox.IsChecked = !checkbox.IsChecked;
            }

            // Recomputes select-all and the OK button from the new counts before the script
            // refocuses the clicked box.
            UpdateFilterSelectAllState();
            await Parent.InvokeMethod("sfBlazor.Spreadsheet.focusFilterCheckBox", new object[] { Parent.DataId, key, false }).ConfigureAwait(true);
        }

        /// <summary>
        /// Select-all is checked when the checked count equals the entry count, which also holds
        /// for an empty dictionary. It is partly checked when the list is neither all checked nor
        /// all unchecked. An empty checkboxData sequence forces OK to be disabled.
        /// </summary>
        private void UpdateFilterSelectAllState(IEnumerable<object> checkboxData = null)
        {
            var checkedFilterDataCount = GetCheckedFilterDataCount();
            var uncheckedFilterDataCount = GetUncheckedFilterDataCount();
            IsSelectAllChecked = CheckedFilterData.Count == checkedFilterDataCount;
            // With 5 entries and 2 checked: 5 is not 2 and 5 is not 3, so the intermediate state
            // is set.
            IsSelectAllIntermediate =  CheckedFilterData.Count != checkedFilterDataCount && CheckedFilterData.Count != uncheckedFilterDataCount;
            if (IsSelectAllIntermediate || IsSelectAllChecked || IsCurrentSelectionChecked)
            {
                IsOkButtonDisabled = false;
            }
            else
            {
                IsOkButtonDisabled = !IsOkButtonDisabled;
            }

            if (checkboxData != null && !checkboxData.Any())
            {
                IsOkButtonDisabled = true;
            }
        }

        /// <summary>
        /// Proceeds only when Parent.TriggerActionBegin allows it. It hides the dialog, opens a
        /// filter transaction, and either removes the column's filter when every value is checked
        /// or applies the checked values. It then recomputes hidden rows, refreshes the content,
        /// and reports completion.
        /// </summary>
        private async Task OnApplyFilterButtonClickAsync()
        {
            if (Parent.TriggerActionBegin("Filter"))
            {
                await _excelDialog.HideAsync().ConfigureAwait(true);
                Parent.FilterModule.ExcelDialog = true;
                Parent.FilterModule.IsFilterIconClicked = false;
                await Parent.FilterModule.BeginFilterTransactionAsync("Filter Operation").ConfigureAwait(true);
                Sheet sheet = Parent.GetActiveSheet();
                IAutoFilter autoFilter = Parent.FilterModule.GetAutoFilterByColumnIndex(Column.Index);
                // The "equal" operator yields the string form of every checked entry, including
                // entries not drawn because of the 1000 cap.
                var selectedData = GetSelectedFilterValues("equal")?.ToList();
                var sheetData = Parent.FilterModule._uniqueColumnValues;
                // Counts checked nodes at every level: years, months, days and non-date leaves.
                // Equality with the node count therefore means every node is checked.
                var checkedNodes = CombinedTreeItems?.Count(e => e.IsChecked);
                // && binds tighter than ||. For a flat list, all values checked, or for a date
                // tree, all nodes checked, drops the filter instead of adding a filter that
                // matches everything.
                if (Parent.FilterModule.Type?.Name != "DateTime" && selectedData?.Count == sheetData?.Count
                || Parent.FilterModule.Type?.Name == "DateTime" && FilteredHierarchicalDateItems?.Count == checkedNodes)
                {
                    if (autoFilter != null)
                    {
                        // Removing the column from FilteredColumns as well as clearing the
                        // auto-filter keeps the sheet's record of filtered columns in line with
                        // the worksheet.
                        sheet.FilteredColumns.Remove(Column.Index);
                        ((AutoFilterImpl)autoFilter).Clear();
                    }
                }
                else
                    await ApplyColumnFilterAsync("equal").ConfigureAwait(true);

                // Hidden rows are recomputed from the new filter state first, and only then sent
                // to the client script.
                await Parent.FilterModule.UpdateHiddenRowsFromFilterAsync().ConfigureAwait(true);
                await Parent.FilterModule.ReduceVirtualTrackAsync().ConfigureAwait(true);
                Parent.EventAggregator.Notify("ContentStateChange", null);
                await Parent.InvokeMethod("sfBlazor.Spreadsheet.updateHiddenRows", new object[] { Parent.DataId, Parent.GetActiveSheet().HiddenRows }).ConfigureAwait(true);
                Parent.FilterModule.ExcelDialog = false;
                SpreadsheetTelemetry.LogTelemetry(Parent, true, "Filtering");
                Parent.TriggerActionComplete("Filter");
            }
        }

        /// <summary>
        /// Closes the popup without touching the filter. ExcelDialog is true only while
        /// "FilterComponentUpdate" is being handled, and IsFilterIconClicked false stops
        /// BuildRenderTree from drawing the dialog.
        /// </summary>
        private async Task OnClearFilterButtonClickAsync()
        {
            Parent.FilterModule.ExcelDialog = true;
            Parent.FilterModule.IsFilterIconClicked = false;
            Parent.EventAggregator.Notify("FilterComponentUpdate", null);
            Parent.FilterModule.ExcelDialog = false;
        }

        /// <summary>
        /// Checking the current-selection option always enables OK. Unchecking it disables OK only
        /// when select-all is neither checked nor partly checked.
        /// </summary>
        private async Task OnCurrentSelectionClick(MouseEventArgs args)
        {
            IsCurrentSelectionChecked = !IsCurrentSelectionChecked;
            if (IsCurrentSelectionChecked)
            {
                IsOkButtonDisabled = false;
            }
            else if (!IsCurrentSelectionChecked && !IsSelectAllChecked && !IsSelectAllIntermediate)
            {
                IsOkButtonDisabled = true;
            }
        }

        /// <summary>
        /// Clears the search state and reloads the full list without search mode, which also hides
        /// the current-selection option, and then asks the script to empty the input. SearchText
        /// keeps its old value, but the refresh only applies it when isInputSearch is true.
        /// </summary>
        private async Task OnSearchCancelIconClickAsync(MouseEventArgs e)
        {
            SearchCancelIconCssClass = string.Empty;
            SearchInputValue = null;
            // A refresh that is not a search ignores SearchText, so every value comes back.
            await RefreshFilterDataSourceAsync().ConfigureAwait(true);
            await Parent.InvokeMethod("sfBlazor.Spreadsheet.searchClear", new object[] { Parent.DataId, Parent.ID + "_SearchBox" }).ConfigureAwait(true);
        }

        /// <summary>
        /// Grows the worksheet's auto-filter range downward over rows typed below it. For example,
        /// a range ending at row 10 with data in rows 11 and 12 and an empty row 13 becomes a range
        /// ending at row 12.
        /// </summary>
        private async Task UpdateFilterRangeIfRequiredAsync()
        {
            IWorksheet worksheet = Parent.ExcelLibrary.GetActiveWorksheet();
            // With no auto-filter range there is nothing to extend.
            if (worksheet.AutoFilters?.FilterRange == null)
            {
                return;
            }

            IRange filterRange = worksheet.AutoFilters.FilterRange;
            int firstRow = filterRange.Row;
            int firstCol = filterRange.Column;
            int lastCol = filterRange.LastColumn;
            int lastRow = filterRange.LastRow;
            int sheetLastRow = worksheet.UsedRange.LastRow;
            int extendedLastRow = lastRow;

            // Stops at the first row whose cells within the filter columns are all empty or
            // whitespace, and never goes past the used range's last row.
            for (int r = lastRow + 1; r <= sheetLastRow; r++)
            {
                bool hasData = false;
                for (int c = firstCol; c <= lastCol; c++)
                {
                    IRange cell = worksheet.Range[r, c];
                    if (cell != null && cell.Value != null && !string.IsNullOrWhiteSpace(cell.Value.ToString()))
                    {
                        hasData = true;
                        break;
                    }
                }

                if (!hasData)
                {
                    break;
                }

                extendedLastRow = r;
            }

            // The current filter state is captured before FilterRange is reassigned and then
            // handed to RefreshFilterRangeAsync together with the new range.
            if (extendedLastRow > lastRow)
            {
                IRange updatedRange = worksheet.Range[firstRow, firstCol, extendedLastRow, lastCol];
                // A new dictionary, so later changes to the sheet's FilteredColumns do not change
                // this snapshot.
                Dictionary<int, SpreadsheetColumn> sheetFilterColumns = new Dictionary<int, SpreadsheetColumn>(Parent.GetActiveSheet().FilteredColumns ?? new Dictionary<int, SpreadsheetColumn>());
                Dictionary<int, ConditionalFilterInfo> sheetConditionalFilterColumns = Parent.FilterModule.CaptureConditionalFilters(sheetFilterColumns);
                IDictionary<int, List<string>> filterDataCollection = Parent.FilterModule.GetFilterStateValue(sheetFilterColumns);
                worksheet.AutoFilters.FilterRange = updatedRange;
                await Parent.FilterModule.RefreshFilterRangeAsync(sheetFilterColumns, filterDataCollection, sheetConditionalFilterColumns).ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Main data loader. It reads the column, decides between date tree and flat list, builds
        /// the items with their checked state taken from any existing filter, applies the search
        /// text in search mode, and finally sets select-all and OK. customFilterData, when given,
        /// replaces the sheet read and the existing-filter state.
        /// </summary>
        private async Task RefreshFilterDataSourceAsync(bool isInputSearch = false, IEnumerable<object> customFilterData = null)
        {
            // The current-selection option appears only in search mode. The next check hides it
            // again when the search text is empty.
            IsSearchOperationActive = isInputSearch;
            IsCurrentSelectionFilterActive = isInputSearch;
            if (SearchInputValue == null || string.IsNullOrEmpty(SearchInputValue.ToString()))
            {
                IsCurrentSelectionChecked = false;
                IsCurrentSelectionFilterActive = false;
            }

            // Present only when the column already has a filter. It then decides which items start
            // checked, and without it every item starts checked.
            SpreadsheetColumn currentFilter = Parent.GetActiveSheet().FilteredColumns.TryGetValue(Column.Index, out var existingFilter) ? existingFilter : null;

            if (customFilterData == null)
            {
                var selectedRange = Parent.GetActiveSheet().SelectedRange;
                bool isRangeExists = !string.IsNullOrEmpty(selectedRange) && selectedRange != "A1:A1";
                // Each row's first element is this column's value. The last argument tells the
                // module whether the column is already filtered.
                List<List<object>> sheetData = await Parent.FilterModule.GetSheetDataAsync(Parent.ActiveSheet, Column.Index, currentFilter != null).ConfigureAwait(true);
                // Sets ContainsDateValues and FilterModule.Type, which every later branch reads.
                AnalyzeColumnDataType(sheetData);
                if (ContainsDateValues)
                {
                    // Rebuilt on every refresh by scanning each cell of the filter range in this
                    // column. Cells with a DateTime value, or text that parses as a date, record
                    // their display text under the day key.
                    DateDisplayMappings.Clear();
                    IWorksheet worksheet = Parent.ExcelLibrary.GetActiveWorksheet();
                    int startRow = worksheet.AutoFilters.FilterRange.Row;
                    int endRow = worksheet.AutoFilters.FilterRange.LastRow;
                    for (int r = startRow; r <= endRow; r++)
                    {
                        IRange cell = worksheet.Range[r, Column.Index];
                        if (cell != null && cell.Value != null)
                        {
                            DateTime parsedKey;
                            if (cell.Value2 is DateTime dateTime)
                            {
                                parsedKey = dateTime;
                            }
                            else
                            {
                                if (!TryParseAnyDateString(cell.Value.ToString(), out var parsed))
                                {
                                    continue;
                                }

                                parsedKey = parsed;
                            }

                            // Same shape as the day node ids in CreateDateGroupHierarchy. Year Y,
                            // month 3, day 7 gives "Y-3-7", and that match is what lets
                            // ApplyColumnFilterAsync find the cell texts.
                            string normalizedKey = $"{parsedKey.Year}-{parsedKey.Month}-{parsedKey.Day}";
                            if (!DateDisplayMappings.TryGetValue(normalizedKey, out HashSet<string> displaySet))
                            {
                                displaySet = new HashSet<string>();
                                DateDisplayMappings[normalizedKey] = displaySet;
                            }
                            // One day can collect several texts when cells of the same date use
                            // different number formats. All of them go into the filter.
                            var cellDisplayValue = cell.DisplayText;
                            if (!string.IsNullOrEmpty(cellDisplayValue))
                            {
                                displaySet.Add(cellDisplayValue);
                            }
                        }
                    }

                    await ProcessDataForMixedFilterTypesAsync(sheetData, currentFilter, isInputSearch).ConfigureAwait(true);
                }
                else
                {
                    // Reads raw values from the rows below the header, so labels can use each
                    // value's display text. For example, a cell holding 0.5 and shown as 50% is
                    // labelled "50%".
                    if (Parent.FilterModule.IsMatched)
                    {
                        IWorksheet worksheet = Parent.ExcelLibrary.GetActiveWorksheet();
                        // Starts after the header row, so the column heading does not become a
                        // filter value.
                        int startRow = worksheet.AutoFilters.FilterRange.Row + 1;
                        int endRow = worksheet.AutoFilters.FilterRange.LastRow;
                        List<object> filteredColumnValue = new List<object>();
                        Dictionary<string, string> displayTextMap = new Dictionary<string, string>();
                        for (int r = startRow; r <= endRow; r++)
                        {
                            IRange cell = worksheet.Range[r, Column.Index];
                            if (cell != null && cell.Value != null)
                            {
                                filteredColumnValue.Add(cell.Value);
                                string stringValue = cell.Value.ToString();
                                if (!displayTextMap.ContainsKey(stringValue))
                                {
                                    displayTextMap[stringValue] = string.IsNullOrEmpty(cell.DisplayText) ? stringValue : cell.DisplayText;
                                }
                             }
                        }
                        // Values are sorted by type group first, then mapped to display text.
                        // GroupBy keeps the first occurrence, so two raw values with the same
                        // display text merge into one item.
                        List<object> filteredValue = GetSortedUniqueColumnValues(filteredColumnValue)
                                                        .Select(value =>
                                                        {
                                                            // A null raw value becomes "(Blank)", which the
                                                            // blank-matching checks elsewhere look for.
                                                            string rawValue = value?.ToString() ?? "(Blank)";
                                                            return displayTextMap.TryGetValue(rawValue, out string formattedValue) ? formattedValue : rawValue;
                                                        })
                                                        .Where(v => v != null)
                                                        .Select(v => v.ToString())
                                                        .GroupBy(v => v)
                                                        .Select(g => g.First())
                                                        .ToList<object>();
                        // The filter module keeps these unique values. OK compares their count
                        // with the checked count to decide whether the filter can be dropped.
                        Parent.FilterModule._uniqueColumnValues = filteredValue;
                        StandardFilterItems = CreateStandardFilterItems(filteredValue);
                        UpdateStandardFilterItemsCheckedState(StandardFilterItems, currentFilter);
                        UpdateCheckedFilterData(StandardFilterItems);
                    }
                    else
                    {
                        // Uses the values returned by GetSheetDataAsync directly, so labels show
                        // raw values.
                        List<object> distinctValues = GetSortedUniqueColumnValues(
                        sheetData.Where(d => d.Count > 0).Select(row => row[0]).ToList());
                        Parent.FilterModule._uniqueColumnValues = distinctValues;
                        StandardFilterItems = CreateStandardFilterItems(distinctValues);
                        UpdateStandardFilterItemsCheckedState(StandardFilterItems, currentFilter);
                        UpdateCheckedFilterData(StandardFilterItems);
                    }
                }
            }
            else
            {
                // Items built from supplied data all start checked. The column's existing filter
                // is not consulted.
                StandardFilterItems = CreateStandardFilterItems(customFilterData);
                UpdateCheckedFilterData(StandardFilterItems);
            }

            // Search runs after the rebuild, so it always filters fresh data. Flat items match by
            // case-insensitive substring of their label, and the remaining entries are all marked
            // checked, so OK applies just the matches.
            if (!string.IsNullOrEmpty(SearchText) & isInputSearch)
            {
                if (ContainsDateValues == true)
                {
                    CombinedTreeItems = SearchDateItems(CombinedTreeItems, SearchText);
                }
                else
                {
                    // The original values stay attached to each remaining item, so OK still
                    // applies raw values, not labels.
                    StandardFilterItems = StandardFilterItems.Where(item => item.Text.Contains(SearchText, StringComparison.OrdinalIgnoreCase)).ToList();
                    UpdateCheckedFilterData(StandardFilterItems, true);
                }
            }

            // Sets select-all and the OK state from whichever list is active. This comes last so
            // it sees the search-narrowed list.
            UpdateSelectAllCheckboxState();
        }

        /// <summary>
        /// De-duplicates by a type-tagged key, then orders by group: the single null first, then
        /// booleans, numbers, dates, strings and other values, each sorted within its group.
        /// Numeric strings join the numbers, and date strings become DateTime values, so the text
        /// "5" and the int 5 collapse to one value.
        /// </summary>
        private static List<object> GetSortedUniqueColumnValues(List<object> values)
        {
            if (values == null || values.Count == 0)
            {
                return new List<object>();
            }

            Dictionary<string, object> uniqueValues = new Dictionary<string, object>(StringComparer.Ordinal);
            List<object> nullItems = new List<object>();
            List<double> numericItems = new List<double>();
            List<DateTime> dateItems = new List<DateTime>();
            List<bool> boolItems = new List<bool>();
            List<string> stringItems = new List<string>();
            List<object> otherItems = new List<object>();

            foreach (object value in values)
            {
                // Only one null is kept, however many blank cells there are.
                if (value == null)
                {
                    if (!nullItems.Contains(null))
                    {
                        nullItems.Add(null);
                    }
                    continue;
                }

                // The first value seen for a key is kept, so its type decides which group the
                // merged value lands in.
                string key = GetUniqueValueKey(value);
                if (uniqueValues.ContainsKey(key))
                {
                    continue;
                }

                uniqueValues[key] = value;

                if (value is bool boolValue)
                {
                    boolItems.Add(boolValue);
                }
                else if (value is DateTime dateTimeValue)
                {
                    dateItems.Add(dateTimeValue);
                }
                else if (TryConvertValueToDouble(value, out var doubleValue))
                {
                    numericItems.Add(doubleValue);
                }
                else if (value is string stringValue)
                {
                    // A time-only string would also pass DateTime parsing, which fills in today's
                    // date. Checking TimeOnly first keeps times as strings.
                    if (TimeOnly.TryParse(stringValue, out _))
                    {
                        stringItems.Add(stringValue);
                    }
                    else if (TryParseAnyDateString(stringValue, out var parsedDate))
                    {
                        dateItems.Add(parsedDate);
                    }
                    else
                    {
                        stringItems.Add(stringValue);
                    }
                }
                else
                {
                    otherItems.Add(value);
                }
            }

            // Strings sort case-insensitively by ordinal comparison, so "apple" and "Apple" sit
            // together without depending on culture.
            boolItems.Sort();
            numericItems.Sort();
            dateItems.Sort();
            stringItems.Sort(StringComparer.OrdinalIgnoreCase);

            // Capacity is the sum of the group sizes, so the appends never reallocate.
            List<object> sortedValues = new List<object>(nullItems.Count + boolItems.Count + numericItems.Count + dateItems.Count + stringItems.Count + otherItems.Count);
            sortedValues.AddRange(nullItems);
            sortedValues.AddRange(boolItems.Cast<object>());
            sortedValues.AddRange(numericItems.Cast<object>());
            sortedValues.AddRange(dateItems.Cast<object>());
            sortedValues.AddRange(stringItems.Cast<object>());
            sortedValues.AddRange(otherItems);
            return sortedValues;
        }

        /// <summary>
        /// Builds the de-duplication key. Values that should count as the same, such as int 5,
        /// double 5.0 and the string "5" (all "num_5"), share one key.
        /// </summary>
        private static string GetUniqueValueKey(object value)
        {
            if (value == null)
            {
                return "null";
            }

            if (value is DateTime dateTimeValue)
            {
                // The round-trip format keeps the time of day, so two times on the same day stay
                // separate values here.
                return "dt_" + dateTimeValue.ToString("O");
            }

            if (TryConvertValueToDouble(value, out var numericValue))
            {
                // G17 under the invariant culture writes the number in full, so only numbers with
                // the same double value share a key.
                return "num_" + numericValue.ToString("G17", CultureInfo.InvariantCulture);
            }

            // Other values are keyed by type name and text, so bool true gives "Boolean_True" and
            // never merges with the string "True".
            return $"{value.GetType().Name}_{value}";
        }

        /// <summary>
        /// Accepts double, int, decimal, float and long, plus strings that parse as double under
        /// the current culture. Every other type, including short and byte, returns false with
        /// result 0.
        /// </summary>
        private static bool TryConvertValueToDouble(object value, out double result)
        {
            result = 0;
            if (value is double doubleValue)
            {
                result = doubleValue;
                return true;
            }

            if (value is int intValue)
            {
                result = intValue;
                return true;
            }

            if (value is decimal decimalValue)
            {
                result = (double)decimalValue;
                return true;
            }

            if (value is float floatValue)
            {
                result = floatValue;
                return true;
            }

            if (value is long longValue)
            {
                result = longValue;
                return true;
            }

            // Current-culture parsing: the same text can count as numeric in one culture and not
            // in another.
            if (value is string stringValue && double.TryParse(stringValue, out var parsedValue))
            {
                result = parsedValue;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Turns the column's current auto-filter back into typed values for matching against list
        /// items. Only a CombinationFilter's text entries are read, so any other filter kind yields
        /// an empty set and every item starts unchecked.
        /// </summary>
        private HashSet<object> GetColumnFilteredValues(SpreadsheetColumn column)
        {
            HashSet<object> filteredValues = new HashSet<object>();
            if (column == null)
            {
                return filteredValues;
            }

            IWorksheet worksheet = Parent.ExcelLibrary.GetActiveWorksheet();
            IAutoFilter autoFilter = Parent.FilterModule.GetAutoFilterByColumnIndex(column.Index);
            // No filter, or no filtered items, gives an empty set.
            if (autoFilter?.FilteredItems == null)
            {
                return filteredValues;
            }

            // Only CombinationFilter entries can be read back as selected values.
            CombinationFilter filteredCondition = autoFilter.FilteredItems as CombinationFilter;
            if (filteredCondition == null)
            {
                return filteredValues;
            }

            int filteredValueCount = filteredCondition.Count;
            for (int i = 0; i < filteredValueCount; i++)
            {
                TextFilter textFilter = filteredCondition[i] as TextFilter;
                if (textFilter != null)
                {
                    var text = textFilter.Text;
                    // Numeric and time-like text is kept out of date parsing, so "12" or "1/2"
                    // stay numbers and do not become dates.
                    if (!IsStringNumericTime(text) && TryParseAnyDateString(text, out DateTime parsedDate))
                    {
                        filteredValues.Add(parsedDate);
                    }
                    else if (int.TryParse(text, out int intValue))
                    {
                        filteredValues.Add(intValue);
                    }
                    else if (double.TryParse(text, out double doubleValue))
                    {
                        filteredValues.Add(doubleValue);
                    }
                    else if (string.IsNullOrEmpty(text))
                    {
                        // Both null and the empty string are added, so blank items match whichever
                        // form the item carries.
                        filteredValues.Add(null);
                        filteredValues.Add(string.Empty);
                    }
                    else
                    {
                        filteredValues.Add(text);
                    }
                }
            }

            // The filter's blank flag adds the empty string, so the Blanks entry starts checked.
            if (filteredCondition.IsBlank)
            {
                filteredValues.Add(string.Empty);
            }

            return filteredValues;
        }

        /// <summary>
        /// Returns true when the text should not be treated as a date. That covers numbers such as
        /// "42", fractions such as "1/2", pure times such as "10:30", and text that does not parse
        /// as a date at all. It returns false only for real date text.
        /// </summary>
        private static bool IsStringNumericTime(string value)
        {
            value = value.Trim();
            CultureInfo currentCulture = CultureInfo.CurrentCulture;
            // IsFractionNumber catches "a/b" and mixed forms such as "1 1/2" that double parsing
            // rejects.
            if (double.TryParse(value, NumberStyles.Float, currentCulture, out var result) || IsFractionNumber(value, out result))
            {
                return true;
            }
            // Text that parses as a date counts as a time only when it parses as TimeOnly in both
            // the current and invariant cultures and contains a colon.
            if (TryParseAnyDateString(value, out DateTime _))
            {
                if (TimeOnly.TryParse(value, currentCulture, DateTimeStyles.None, out _) && TimeOnly.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out _) && value.Contains(':'))
                {
                    return true;
                }
                return false;
            }
            // Text that is neither numeric nor a date returns true here too, since it cannot be a
            // date.
            return true;
        }

        /// <summary>
        /// A single date-like cell turns the whole column into a date column, and its other values
        /// become flat leaves in the tree. Otherwise the filter type comes from the first non-null
        /// value, or is string when every value is null.
        /// </summary>
        private void AnalyzeColumnDataType(List<List<object>> sheetData)
        {
            // String cells count as dates only when they parse as dates and are not numeric or
            // time-like, so a numeric column does not turn into a date tree.
            ContainsDateValues = sheetData.Any(row =>
            {
                if (row.Count > 0)
                {
                    if (row[0] is DateTime)
                    {
                        return true;
                    }
                    else if (row[0] is string str && (!IsStringNumericTime(str)) && TryParseAnyDateString(str, out _))
                    {
                        return true;
                    }
                }
                return false;
            });
            // Setting the module's Type to DateTime is what makes OnSelectAllClick and OK take the
            // tree path.
            if (ContainsDateValues)
            {
                Parent.FilterModule.Type = typeof(System.DateTime);
            }
            else
            {
                // Despite its name, this holds every non-null value. Only the first one is used,
                // so a mixed column takes the first value's type.
                var firstNonEmptyValue = sheetData
                .Where(row => row.Count > 0 && row[0] != null)
                .Select(row => row[0])
                .ToList();
                if (firstNonEmptyValue.Count > 0)
                {
                    Parent.FilterModule.Type = firstNonEmptyValue.First().GetType();
                }
                else
                {
                    Parent.FilterModule.Type = typeof(string);
                }
            }
        }

        /// <summary>
        /// Splits the column into date values and other values. Dates become the year/month/day
        /// hierarchy and each distinct other value becomes an unparented leaf, and the existing
        /// filter then sets the checked state. Any string that parses as a date goes to the date
        /// side here, even if AnalyzeColumnDataType would treat it as numeric.
        /// </summary>
        private async Task ProcessDataForMixedFilterTypesAsync(List<List<object>> sheetData, SpreadsheetColumn currentFilter, bool isInputSearch)
        {
            List<DateTime> dateValues = new List<DateTime>();
            List<object> uniqueNonDateValues = new List<object>();
            foreach (var row in sheetData.Where(r => r.Count > 0))
            {
                object value = row[0];
                if (value == null)
                {
                    if (!uniqueNonDateValues.Contains(null))
                    {
                        uniqueNonDateValues.Add(null);
                    }
                    continue;
                }

                if (value is DateTime dateTime)
                {
                    // Dates keep their time of day here, but the hierarchy only uses year, month
                    // and day, so times on the same day share one day node.
                    dateValues.Add(dateTime);
                }
                else if (value is string str && (TryParseAnyDateString(str, out DateTime parsedDate)))
                {
                    dateValues.Add(parsedDate);
                }
                else
                {
                    // Non-date values are de-duplicated with AreFilterValuesEqual, so "5" and 5,
                    // or "1/2" and 0.5, keep only the first one seen.
                    bool exists = false;
                    foreach (var existingValue in uniqueNonDateValues)
                    {
                        if (AreFilterValuesEqual(existingValue, value))
                        {
                            exists = true;
                            break;
                        }
                    }
                    if (!exists)
                    {
                        uniqueNonDateValues.Add(value);
                    }
                }
            }

            // Distinct dates are passed newest first. CreateDateGroupHierarchy orders years
            // descending and months and days ascending.
            HierarchicalDateFilterItems = CreateDateGroupHierarchy(dateValues.Distinct().OrderByDescending(d => d).ToList(), CultureInfo.CurrentCulture);
            List<object> distinctObjects = GetSortedUniqueColumnValues(uniqueNonDateValues);
            // A new list, so adding the non-date leaves leaves HierarchicalDateFilterItems
            // unchanged. The node objects themselves are shared between both lists.
            CombinedTreeItems = new List<FilterDateHierarchyNode>(HierarchicalDateFilterItems);
            foreach (var item in distinctObjects)
            {
                // Non-date leaves get an "ndt-" prefix plus a Guid. Later code tells them apart
                // from date nodes by that prefix, and by their hyphen count.
                FilterDateHierarchyNode objNode = new FilterDateHierarchyNode
                {
                    Id = $"ndt-{Guid.NewGuid()}",
                    ParentId = null,
                    Name = item?.ToString() ?? "(Blank)",
                    HasChild = false,
                    Expanded = false,
                    IsChecked = true,
                    OriginalValue = item
                };
                CombinedTreeItems.Add(objNode);
            }
            // Runs after all nodes exist, so the existing filter can also set non-date leaves and
            // parent nodes.
            UpdateDateTreeCheckedState(currentFilter);
            FilteredHierarchicalDateItems = CombinedTreeItems;
        }

        /// <summary>
        /// Loose equality used when matching filter values to items. It checks null against null,
        /// then Equals, then identical string forms, then numbers within 1e-6. For example, the
        /// string "1/2" and the double 0.5 compare equal through fraction parsing.
        /// </summary>
        private static bool AreFilterValuesEqual(object value1, object value2)
        {
            if (value1 == null && value2 == null)
            {
                return true;
            }

            if (value1 == null || value2 == null)
            {
                return false;
            }

            if (value1.Equals(value2))
            {
                return true;
            }

            // String forms catch cases such as an int 3 and the string "3" before numeric parsing
            // is needed.
            string strValue1 = value1.ToString();
            string strValue2 = value2.ToString();
            if (strValue1 == strValue2)
            {
                return true;
            }

            // The tolerance absorbs rounding, for example between a decimal converted to double
            // and a parsed string.
            if (TryMatchValueAsNumber(value1, out var numValue1) && TryMatchValueAsNumber(value2, out var numValue2))
            {
                return Math.Abs(numValue1 - numValue2) < 1e-6;
            }

            return false;
        }

        /// <summary>
        /// Tries the plain numeric types and current-culture strings first, then currency-style
        /// parsing in the current and then the invariant culture, then fractions. The first success
        /// wins.
        /// </summary>
        private static bool TryMatchValueAsNumber(object value, out double result)
        {
            result = 0;
            if (value == null)
            {
                return false;
            }

            if (TryConvertValueToDouble(value, out result))
            {
                return true;
            }

            if (value is string strValue)
            {
                // Currency styles accept symbols, thousands separators and parentheses, so
                // formatted amounts compare equal to plain numbers.
                if (double.TryParse(strValue, NumberStyles.Currency, CultureInfo.CurrentCulture, out result))
                {
                    return true;
                }

                if (double.TryParse(strValue, NumberStyles.Currency, CultureInfo.InvariantCulture, out result))
                {
                    return true;
                }

                // Last resort, for values such as "3/4" (0.75) or "2 1/2" (2.5).
                if (IsFractionNumber(strValue, out result))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Builds a date from parsed parts. Years below 100 are expanded through the current
        /// calendar's two-digit year window, or the Gregorian one if that calendar rejects the
        /// value. Impossible combinations such as month 13 return false instead of throwing.
        /// </summary>
        private static bool BuildDateTime(int year, int month, int day, out DateTime date)
        {
            // Covers 0 to 99, so "05" and "5" are both expanded, not taken as the literal year 5.
            if (year < 100)
            {
                Calendar calendar = CultureInfo.CurrentCulture.Calendar;
                try
                {
                    year = calendar.ToFourDigitYear(year);
                }
                catch (ArgumentOutOfRangeException)
                {
                    // The Gregorian window is used when the current calendar cannot expand the
                    // given year.
                    year = new GregorianCalendar().ToFourDigitYear(year);
                }
            }

            // The DateTime constructor validates month and day ranges, and its exception is turned
            // into a false result.
            try
            {
                date = new DateTime(year, month, day);
                return true;
            }
            catch (ArgumentOutOfRangeException)
            {
                date = default;
                return false;
            }
        }

        /// <summary>
        /// Parses the named y, m and d groups with invariant digits. All three must be integers and
        /// form a real date, otherwise it returns false with a default date.
        /// </summary>
        private static bool TryParseDateFromRegex(Regex pattern, string text, out DateTime date)
        {
            date = default;
            Match match = pattern.Match(text);
            if (!match.Success)
            {
                return false;
            }

            // The && chain stops at the first failure, so BuildDateTime runs only once all three
            // parts have parsed.
            return int.TryParse(match.Groups["y"].Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int year)
                && int.TryParse(match.Groups["m"].Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int month)
                && int.TryParse(match.Groups["d"].Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int day)
                && BuildDateTime(year, month, day, out date);
        }

        /// <summary>
        /// Tries each method in turn and returns at the first success: current culture, invariant
        /// culture, each extra culture, the year-marker pattern, the day-first pattern when the
        /// text starts day-first, the year-first token pattern, and finally the day-first pattern
        /// as a fallback. Empty or whitespace text returns false.
        /// </summary>
        private static bool TryParseAnyDateString(string text, out DateTime result)
        {
            result = default;
            if (string.IsNullOrWhiteSpace(text))
            {
                return false;
            }

            // Current/invariant culture full parse covers locale-native Chinese formats and ISO.
            if (DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out result)
                || DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
            {
                return true;
            }

            // When testing with multiple Chinese cultures, parse 2026年4月7日 etc. without relying on thread culture alone.
            foreach (var culture in ChineseCultures)
            {
                if (DateTime.TryParse(text, culture, DateTimeStyles.None, out result))
                {
                    return true;
                }
            }

            // Handles text with explicit year, month and day markers that culture parsing
            // rejected.
            if (TryParseDateFromRegex(YmdChineseRegex, text, out result))
            {
                return true;
            }

            // The day-first shape is checked first, so the year-first token pattern cannot read
            // the leading day as a two-digit year.
            if (PreferDmyRegex.IsMatch(text) && TryParseDateFromRegex(DmyChineseRegex, text, out result))
            {
                return true;
            }

            // Year-first text with only the month marker, and separators around the parts.
            if (TryParseDateFromRegex(YmdChineseTokenRegex, text, out result))
            {
                return true;
            }

            // Day-first text that PreferDmyRegex did not match at the start, for example because
            // of leading content, still gets a final chance.
            if (TryParseDateFromRegex(DmyChineseRegex, text, out result))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Parses simple fractions such as "3/4" as 0.75 when allowed, and mixed numbers such as "1
        /// 1/2" as 1.5. Zero denominators and any other shape return false.
        /// </summary>
        internal static bool IsFractionNumber(string str, out double result, bool allowSimpleFraction = true)
        {
            result = 0;

            if (str == null)
            {
                return false;
            }

            // Splitting on slashes yields exactly two parts only for a single slash, so date-like
            // text such as "1/2/3" fails this branch.
            var parts = str.Split('/');
            if (allowSimpleFraction && parts.Length == 2 &&
                double.TryParse(parts[0], out double numerator) &&
                double.TryParse(parts[1], out double denominator) &&
                denominator != 0)
            {
                result = numerator / denominator;
                return true;
            }

            // A mixed number is exactly two space-separated parts, with the second containing a
            // slash.
            var mixedParts = str.Split(' ');
            if (mixedParts.Length == 2 &&
                double.TryParse(mixedParts[0], out double whole) &&
                mixedParts[1].Contains('/'))
            {
                var fractionParts = mixedParts[1].Split('/');
                if (fractionParts.Length == 2 &&
                    double.TryParse(fractionParts[0], out double mixedNumerator) &&
                    double.TryParse(fractionParts[1], out double mixedDenominator) &&
                    mixedDenominator != 0)
                {
                    result = Math.Abs(whole) + (mixedNumerator / mixedDenominator);
                    // The sign is applied after adding the magnitudes. "-2 1/4" gives -(2 + 0.25)
                    // = -2.25, and the leading-minus check also covers "-0 1/2", where whole is
                    // zero.
                    if (whole < 0 || str.StartsWith('-'))
                    {
                        result *= -1;
                    }

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// With no filter on the column, every node is checked. Otherwise date nodes are checked
        /// when their year, year-month or year-month-day key appears among the filtered dates.
        /// Non-date leaves are checked when they match a filtered value, and parent nodes are then
        /// recomputed from their children.
        /// </summary>
        private void UpdateDateTreeCheckedState(SpreadsheetColumn currentFilter)
        {
            if (currentFilter == null)
            {
                CombinedTreeItems.ForEach(item => item.IsChecked = true);
                return;
            }

            // Converts the stored text filter back into typed values. Dates come back as DateTime,
            // which yields the keys below.
            HashSet<object> filteredValues = GetColumnFilteredValues(currentFilter);
            // Selects ids containing a hyphen or parsing as an integer, meaning days, months and
            // years. "ndt-" leaves also contain hyphens, so they are reset here and then set by
            // the loop that follows.
            List<FilterDateHierarchyNode> dateNodes = CombinedTreeItems.Where(i => i.Id != null && (i.Id.Contains('-', StringComparison.OrdinalIgnoreCase) || int.TryParse(i.Id, out var _))).ToList();
            HashSet<string> filteredDateKeys = new HashSet<string>();
            foreach (object filteredValue in filteredValues)
            {
                if (filteredValue is DateTime dateTimeValue)
                {
                    filteredDateKeys.Add(dateTimeValue.Year.ToString(CultureInfo.InvariantCulture));
                    filteredDateKeys.Add($"{dateTimeValue.Year}-{dateTimeValue.Month}");
                    filteredDateKeys.Add($"{dateTimeValue.Year}-{dateTimeValue.Month}-{dateTimeValue.Day}");
                }
            }

            // Every level's key is added for each filtered date, so a year or month node starts
            // checked when any of its days is filtered.
            foreach (FilterDateHierarchyNode item in dateNodes)
            {
                item.IsChecked = filteredDateKeys.Contains(item.Id);
            }

            // Non-date leaves are matched by blank, by loose equality with the original value, or
            // by label text.
            List<FilterDateHierarchyNode> objectNodes = CombinedTreeItems.Where(i => i.Id != null && i.Id.StartsWith("ndt-", StringComparison.OrdinalIgnoreCase)).ToList();
            foreach (FilterDateHierarchyNode item in objectNodes)
            {
                bool isChecked = false;
                foreach (var filteredValue in filteredValues)
                {
                    // The Blanks leaf matches a null or empty filtered value, which
                    // GetColumnFilteredValues adds for blank filters.
                    if (item.Name == "(Blank)")
                    {
                        if (filteredValue == null || string.IsNullOrEmpty(filteredValue.ToString()))
                        {
                            isChecked = true;
                            break;
                        }
                    }

                    if (item.OriginalValue != null && AreFilterValuesEqual(item.OriginalValue, filteredValue))
                    {
                        isChecked = true;
                        break;
                    }

                    if (item.Name == filteredValue?.ToString())
                    {
                        isChecked = true;
                        break;
                    }
                }

                item.IsChecked = isChecked;
            }

            // Parent states are recomputed so a month is checked only when all of its days are
            // checked.
            UpdateDateHierarchyParentNodeStates();
        }

        /// <summary>
        /// Sets each parent's checked state from its children. A parent with no children is
        /// unchecked.
        /// </summary>
        private void UpdateDateHierarchyParentNodeStates()
        {
            // Takes the distinct parent ids of month and day nodes in list order. "ndt-" leaves
            // have no parent and are skipped.
            foreach (string parentId in CombinedTreeItems.Where(i => !string.IsNullOrEmpty(i.ParentId) && i.Id.Contains('-', StringComparison.OrdinalIgnoreCase)).Select(i => i.ParentId).Distinct().ToList())
            {
                FilterDateHierarchyNode parentNode = CombinedTreeItems.FirstOrDefault(i => i.Id == parentId);
                if (parentNode != null)
                {
                    List<FilterDateHierarchyNode> childNodes = CombinedTreeItems.Where(i => i.ParentId == parentId).ToList();
                    // A parent is checked only when it has children and every child is checked.
                    parentNode.IsChecked = childNodes.Count > 0 && childNodes.All(c => c.IsChecked);
                }
            }
        }

        /// <summary>
        /// Writes the checked values into the column's auto-filter as text filters and records the
        /// column in FilteredColumns. When nothing is selected, the column is removed from
        /// FilteredColumns instead.
        /// </summary>
        private async Task ApplyColumnFilterAsync(string Operator)
        {
            Sheet sheet = Parent.GetActiveSheet();
            IAutoFilter autoFilter = Parent.FilterModule.GetAutoFilterByColumnIndex(Column.Index);
            // With the current-selection option checked, the existing filter is kept, so the new
            // values are added to those already filtered.
            if (autoFilter != null && !IsCurrentSelectionChecked)
            {
                ((AutoFilterImpl)autoFilter).Clear();
            }

            List<string> stringValues = new List<string>();
            if (ContainsDateValues == true)
            {
                // Only day nodes are taken. Their ids have exactly two hyphens, while "ndt-"
                // leaves have five (the prefix plus four in the Guid), and years and months have
                // fewer than two.
                List<FilterDateHierarchyNode> dateItems = CombinedTreeItems.Where(i => !i.HasChild && i.IsChecked && i.Id.Contains('-', StringComparison.OrdinalIgnoreCase) && i.Id.Count(c => c == '-') == 2).ToList();
                foreach (FilterDateHierarchyNode node in dateItems)
                {
                    // The filter needs the text as the cells display it, so the texts collected
                    // during the refresh are used when this day was seen.
                    if (DateDisplayMappings.TryGetValue(node.Id, out HashSet<string> displayStrings))
                    {
                        foreach (string displayValue in displayStrings)
                        {
                            stringValues.Add(displayValue);
                        }
                    }
                    else if (TryParseAnyDateString(node.Id.Replace("-", "/", StringComparison.OrdinalIgnoreCase), out var dt))
                    {
                        // As a fallback, "Y-3-7" becomes "Y/3/7", is parsed, and is written in the
                        // current culture's short date form.
                        stringValues.Add(dt.ToShortDateString());
                    }
                }

                // Checked non-date leaves add their label. The Blanks leaf becomes an empty
                // string, which matches empty cells.
                List<FilterDateHierarchyNode> objItems = CombinedTreeItems.Where(i => i.Id.StartsWith("ndt-", StringComparison.OrdinalIgnoreCase) && i.IsChecked).ToList();
                foreach (FilterDateHierarchyNode node in objItems)
                {
                    // Labels are the values' ToString, so non-date values are filtered by their
                    // text.
                    var value = node.Name == "(Blank)" ? "" : node.Name;
                    stringValues.Add(value);
                }
            }
            else
            {
                stringValues = GetSelectedFilterValues(Operator)?.ToList();
            }

            // Only a non-empty list is added to the auto-filter. An empty list removes the column
            // from FilteredColumns.
            if (stringValues.Count > 0)
            {
                if (autoFilter != null)
                {
                    autoFilter.AddTextFilter(stringValues);
                }

                // Worksheet ranges use Column.Index as a one-based column number, while
                // GetSpreadsheetColumn receives one less.
                if (Parent.GetActiveSheet().FilteredColumns.ContainsKey(Column.Index))
                    Parent.GetActiveSheet().FilteredColumns[Column.Index] = SpreadsheetUtils.GetSpreadsheetColumn(Column.Index - 1, Parent.GetActiveSheet());
                else
                    Parent.GetActiveSheet().FilteredColumns.Add(Column.Index, SpreadsheetUtils.GetSpreadsheetColumn(Column.Index - 1, Parent.GetActiveSheet()));
            }
            else
            {
                Parent.GetActiveSheet().FilteredColumns.Remove(Column.Index);
            }
        }

        /// <summary>
        /// With no filter, every flat item starts checked. Otherwise an item is checked when any
        /// filtered value equals it loosely, matches its label, or is blank when the item is
        /// "(Blank)".
        /// </summary>
        private void UpdateStandardFilterItemsCheckedState(List<FilterOptionItem> items, SpreadsheetColumn currentFilter)
        {
            if (currentFilter == null)
            {
                items.ForEach(item => item.IsChecked = true);
                return;
            }

            HashSet<object> filteredValues = GetColumnFilteredValues(currentFilter);
            foreach (FilterOptionItem item in items)
            {
                // Each item is tested against every filtered value, so the cost grows with items
                // times filtered values.
                item.IsChecked = filteredValues.Any(filteredValue =>
                {
                    if (AreFilterValuesEqual(filteredValue, item.Value))
                    {
                        return true;
                    }

                    if (item.Text == filteredValue?.ToString())
                    {
                        return true;
                    }

                    if (item.Text == "(Blank)" && (filteredValue == null || string.IsNullOrEmpty(filteredValue.ToString())))
                    {
                        return true;
                    }

                    return false;
                });
            }
        }

        /// <summary>
        /// A new Guid per item on every build, so CheckedFilterData keys change on each refresh and
        /// keys from an earlier build no longer match.
        /// </summary>
        private static List<FilterOptionItem> CreateStandardFilterItems(IEnumerable<object> values)
        {
            return values.Select(value => new FilterOptionItem
            {
                Value = value,
                Text = value?.ToString() ?? "(Blank)",
                IsChecked = true,
                Guid = Guid.NewGuid().ToString(),
            }).ToList();
        }

        /// <summary>
        /// Replaces every entry. In search mode every remaining item is marked checked, whatever
        /// its earlier state.
        /// </summary>
        private void UpdateCheckedFilterData(IEnumerable<FilterOptionItem> items, bool isSearch = false)
        {
            CheckedFilterData.Clear();
            foreach (FilterOptionItem item in items)
            {
                // FormattedValue carries the item label, so the checkbox shows display text while
                // Value keeps the raw value for OK.
                CheckedFilterData[item.Guid] = new FilterCheckboxModel
                {
                    Value = item.Value,
                    Data = item,
                    FormattedValue = item.Text,
                    IsChecked = isSearch || item.IsChecked,
                    Guid = item.Guid,
                };
            }
        }

        /// <summary>
        /// Builds year, month and day nodes in that list order. Each year is followed by its months
        /// and each month by its days. Ids are "Y", "Y-M" and "Y-M-D" without zero padding, and
        /// these are the ids the filter state and the display map key on.
        /// </summary>
        private static List<FilterDateHierarchyNode> CreateDateGroupHierarchy(List<DateTime> dates, CultureInfo culture = null)
        {
            List<FilterDateHierarchyNode> nodes = new();
            CultureInfo currentCulture = culture ?? CultureInfo.CurrentCulture;
            // Years run newest first. Month names come from the "MMMM" pattern in the given
            // culture.
            foreach (int year in dates.Select(d => d.Year).Distinct().OrderByDescending(y => y))
            {
                FilterDateHierarchyNode yearNode = new FilterDateHierarchyNode
                {
                    Id = year.ToString(currentCulture),
                    Name = year.ToString(currentCulture),
                    HasChild = true,
                    Expanded = false,
                    IsChecked = true
                };
                nodes.Add(yearNode);

                // Months and days within a year run in ascending order.
                foreach (int month in dates.Where(d => d.Year == year).Select(d => d.Month).Distinct().OrderBy(m => m))
                {
                    FilterDateHierarchyNode monthNode = new FilterDateHierarchyNode
                    {
                        Id = $"{year}-{month}",
                        ParentId = year.ToString(currentCulture),
                        Name = new DateTime(year, month, 1).ToString("MMMM", currentCulture),
                        HasChild = true,
                        Expanded = false,
                        IsChecked = true,
                    };
                    nodes.Add(monthNode);

                    foreach (int day in dates.Where(d => d.Year == year && d.Month == month).Select(d => d.Day).Distinct().OrderBy(d => d))
                    {
                        // Day ids are the join key with DateDisplayMappings and with the keys
                        // UpdateDateTreeCheckedState builds.
                        FilterDateHierarchyNode dayNode = new FilterDateHierarchyNode
                        {
                            Id = $"{year}-{month}-{day}",
                            ParentId = $"{year}-{month}",
                            Name = day.ToString(currentCulture),
                            HasChild = false,
                            IsChecked = true,
                        };

                        nodes.Add(dayNode);
                    }
                }
            }

            return nodes;
        }

        /// <summary>
        /// Counts checked entries across all of CheckedFilterData, not only the rendered ones.
        /// </summary>
        private int GetCheckedFilterDataCount()
        {
            int count = 0;

            foreach (var item in CheckedFilterData)
            {
                FilterCheckboxModel checkboxData = (FilterCheckboxModel)item.Value;
                if (checkboxData.IsChecked)
                {
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// Counterpart of the checked count. Together they let UpdateFilterSelectAllState tell
        /// "none checked" from "some checked".
        /// </summary>
        private int GetUncheckedFilterDataCount()
        {
            int count = 0;

            foreach (var item in CheckedFilterData)
            {
                FilterCheckboxModel checkboxData = (FilterCheckboxModel)item.Value;
                if (!checkboxData.IsChecked)
                {
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// Lazy iterator over CheckedFilterData. Callers enumerate it with ToList.
        /// </summary>
        private IEnumerable<string> GetSelectedFilterValues(string Operator)
        {
            // Only "notequal" flips the selection to unchecked entries. Any other operator string
            // yields the checked ones.
            var equal = Operator != "notequal";
            foreach (var item in CheckedFilterData)
            {
                FilterCheckboxModel checkboxData = (FilterCheckboxModel)item.Value;
                if (checkboxData.IsChecked == equal)
                {
                    // Yields the raw value's text, not the display label, so filters match cell
                    // values.
                    yield return checkboxData.Value?.ToString() ?? string.Empty;
                }
            }
        }

        /// <summary>
        /// Prunes the tree to nodes whose label contains the text, ignoring case. Each match brings
        /// its ancestors, and a matching year or month also brings all its descendants, with
        /// matched branches expanded. Searching a month name therefore returns its year, the month
        /// and all its days.
        /// </summary>
        private static List<FilterDateHierarchyNode> SearchDateItems(List<FilterDateHierarchyNode> items, string searchText)
        {
            if (string.IsNullOrWhiteSpace(searchText))
            {
                return items;
            }

            List<FilterDateHierarchyNode> filteredNodes = new List<FilterDateHierarchyNode>();
            // Ids are unique by construction, which ToDictionary requires, otherwise it throws.
            var nodesDict = items.ToDictionary(i => i.Id, i => i);
            HashSet<string> addedNodeIds = new HashSet<string>();
            HashSet<string> matchingNodeIds = new HashSet<string>();
            // Both sides are upper-cased with invariant rules and then compared ordinally, giving
            // a culture-independent case-insensitive match.
            string upperText = searchText.ToUpperInvariant();
            foreach (var node in items)
            {
                if (node.Name.ToUpperInvariant().Contains(upperText, StringComparison.Ordinal))
                {
                    matchingNodeIds.Add(node.Id);
                }
            }

            // Matches are handled in the order they were found. Nodes already added are skipped
            // through addedNodeIds, so no node appears twice.
            foreach (var nodeId in matchingNodeIds)
            {
                AddNodeAndAncestors(nodeId, filteredNodes, nodesDict, addedNodeIds);
                if (nodesDict.TryGetValue(nodeId, out var node) && node.HasChild)
                {
                    node.Expanded = true;
                    AddAllNodeDescendants(nodeId, items, filteredNodes, addedNodeIds);
                }
            }

            return filteredNodes;
        }

        /// <summary>
        /// Walks up from the node to the root, stopping at a missing id or a node already added,
        /// whose ancestors are already in the list. It then appends the collected path top-down, so
        /// parents always come before their children in filteredNodes.
        /// </summary>
        private static void AddNodeAndAncestors(string nodeId, List<FilterDateHierarchyNode> filteredNodes, Dictionary<string, FilterDateHierarchyNode> nodesDict, HashSet<string> addedNodeIds)
        {
            List<FilterDateHierarchyNode> pathNodes = new List<FilterDateHierarchyNode>(8);
            string currentId = nodeId;
            while (!string.IsNullOrEmpty(currentId))
            {
                // HashSet.Add returns false for an id already present, which ends the walk and
                // marks the id as added in the same step.
                if (!nodesDict.TryGetValue(currentId, out var node) || !addedNodeIds.Add(currentId))
                {
                    break;
                }

                pathNodes.Add(node);
                string parentId = node.ParentId;
                if (!string.IsNullOrEmpty(parentId) && nodesDict.TryGetValue(parentId, out var parentNode))
                {
                    parentNode.Expanded = true;
                }

                currentId = parentId;
            }

            // Reverse order puts the topmost new ancestor first.
            for (int i = pathNodes.Count - 1; i >= 0; i--)
            {
                FilterDateHierarchyNode node = pathNodes[i];
                filteredNodes.Add(node);
                if (node.HasChild)
                {
                    node.Expanded = true;
                }
            }
        }

        /// <summary>
        /// Recursively adds every node under the parent. Date trees are at most three levels deep,
        /// so the recursion stays shallow.
        /// </summary>
        private static void AddAllNodeDescendants(string parentId, List<FilterDateHierarchyNode> allNodes, List<FilterDateHierarchyNode> filteredNodes, HashSet<string> addedNodeIds)
        {
            foreach (var node in allNodes)
            {
                if (node.ParentId == parentId && addedNodeIds.Add(node.Id))
                {
                    filteredNodes.Add(node);
                    if (node.HasChild)
                    {
                        AddAllNodeDescendants(node.Id, allNodes, filteredNodes, addedNodeIds);
                    }
                }
            }
        }

        /// <summary>
        /// Sets select-all from the active list, then enables OK when anything, or the
        /// current-selection option, is checked.
        /// </summary>
        private void UpdateSelectAllCheckboxState()
        {
            if (ContainsDateValues)
            {
                // Only leaves count for dates, meaning days and non-date values. An empty tree
                // therefore counts as all checked.
                bool allChecked = true;
                bool anyChecked = false;
                foreach (FilterDateHierarchyNode item in CombinedTreeItems)
                {
                    // Years and months are skipped, because AutoCheck derives their state from
                    // their children.
                    if (!item.HasChild)
                    {
                        if (item.IsChecked)
                        {
                            anyChecked = true;
                        }
                        else
                        {
                            allChecked = false;
                        }
                    }
                }

                IsSelectAllChecked = allChecked;
                IsSelectAllIntermediate = anyChecked && !allChecked;
            }
            else
            {
                bool allChecked = true;
                bool anyChecked = false;
                foreach (var item in CheckedFilterData)
                {
                    FilterCheckboxModel checkboxData = (FilterCheckboxModel)item.Value;
                    if (checkboxData.IsChecked)
                    {
                        anyChecked = true;
                    }
                    else
                    {
                        allChecked = false;
                    }
                }

                // An empty flat list is never all checked, so OK stays disabled when there is
                // nothing to select.
                IsSelectAllChecked = allChecked && CheckedFilterData.Count > 0;
                IsSelectAllIntermediate = anyChecked && !allChecked;
            }

            // OK is disabled only when nothing is checked and the current-selection option is off.
            IsOkButtonDisabled = !IsSelectAllChecked && !IsSelectAllIntermediate && !IsCurrentSelectionChecked;
        }

        /// <summary>
        /// Method to call when the filter dialog closed.
        /// </summary>
        /// <param name="args">Dialog close event argument.</param>
        internal void OnDialogClose(BeforeCloseEventArgs args)
        {
            // Escape closes the dialog without OK or Cancel, so the module's icon and dialog flags
            // are reset here.
            if (args?.ClosedBy == "Escape" && Parent.FilterModule.FilterDialogInstance != null) 
            {
                Parent.FilterModule.IsFilterIconClicked = false;
                Parent.FilterModule.ExcelDialog = false;
            }
            
            // Always marked hidden, so the next OpenFilterDialogAsync has to set it again.
            IsDialogVisible = false;
        }

        /// <summary>
        /// Method to execute actions when the filter dialog closed.
        /// </summary>
        internal void OnDialogClosed()
        {
            // When the popup closed because a submenu was opened, the module keeps its state.
            // Otherwise the icon flag is reset and the filter component is told to update.
            if (!Parent.FilterModule.IsSubMenuClick)
            {
                Parent.FilterModule.IsFilterIconClicked = false;
                Parent.EventAggregator.Notify("FilterComponentUpdate", null);
            }
        }

        /// <summary>
        /// Performs the given tasks for releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Runs the shared cleanup, then tells the garbage collector that no finalizer needs to
            // run.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Managed cleanup runs only when called from Dispose, not from a finalizer.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Uses the same event name and handler method that OnInitialized registered.
                Parent.EventAggregator.Remove("FilterPopupPositioned", new Action<object>(OpenDialog));
            }
        }
    }
}
