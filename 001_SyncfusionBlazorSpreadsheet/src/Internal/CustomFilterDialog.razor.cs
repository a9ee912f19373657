/*
 * Drives a spreadsheet column's filter menu and its two-condition custom filter dialog. On
 * initialization it samples the column's cells to find a dominant data type, and that type decides
 * which submenu, operator list and value editors the markup renders. Each render of the markup
 * reads the column's existing AutoFilter into the condition, operator and logic fields, so the
 * menu can tick the filter already applied and the dialog can prefill it. Picking a date range, a
 * sort direction or Clear Filter acts at once through the parent spreadsheet, while picking a
 * condition item swaps the menu for the dialog. Applying the dialog first pushes an undoable
 * FilterCommand holding the sheet's current filter state, then hands the chosen operators and
 * values to the filter module, and every exit path resets the shared FilterModule flags and raises
 * the FilterComponentUpdate event.
 */
#region Namespace
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Calendars;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.Buttons;
using Microsoft.AspNetCore.Components;
using Syncfusion.Blazor.Inputs;
using Syncfusion.XlsIO;
using Syncfusion.XlsIO.Implementation;
using Syncfusion.Blazor.Internal;

#endregion

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// The CustomFilterDialog component provides a context menu with options for applying custom filters to a column in the spreadsheet.
    /// It allows users to select predefined filter conditions or define their own custom filter criteria.
    /// The dialog dynamically displays relevant filter options based on the column's data type (e.g., text, numeric, date/time).
    /// </summary>
    public partial class CustomFilterDialog : ComponentBase, IDisposable
    {
        private SfDialog? _customFilterDialog;
        /// <summary>
        /// When true, the markup stops rendering the context menu, and OnCustomFilterDialogClosed
        /// lets a dialog close go through instead of cancelling it; every menu handler sets it
        /// before the action that ends the menu.
        /// </summary>
        private bool _isDialogClosed;
        private ISyncfusionStringLocalizer? _localizer;
        /// <summary>
        /// When true, the markup renders the custom filter dialog. It is set when a condition item
        /// is picked from a submenu and cleared again when the dialog is applied.
        /// </summary>
        private bool _isSubMenuItemSelected;
        /// <summary>
        /// Id of the submenu item the user picked, such as "Between" or "CustomFilter". The markup
        /// uses it to choose the default operator in each dropdown and to decide which parts of the
        /// existing filter to prefill.
        /// </summary>
        private string? _selectedFilterOperator;
        /// <summary>
        /// Operators of the filter already applied to this column. They are filled while the markup
        /// renders and compared with the menu item Ids to decide where the check icon goes.
        /// </summary>
        private string? _firstFilterOperator;
        private string? _secondFilterOperator;
        private SfAutoComplete<string, string>? _firstStringAutoComplete;
        private SfDatePicker<DateTime?>? _firstDateFilterPicker;
        private SfAutoComplete<string, string>? _secondStringAutoComplete;
        private SfDatePicker<DateTime?>? _secondDateFilterPicker;
        private SfContextMenu<MenuItem>? _contextMenu;
        /// <summary>
        /// Number of conditions in the column's existing filter, recomputed on each render of the
        /// markup: 0 with no filter, 1 or 2 for condition filters, or the item count of a
        /// CombinationFilter, which can exceed 2.
        /// </summary>
        private int _activeFilterConditionCount;
        /// <summary>
        /// Value prefilled into the first value editor: an existing filter value, the
        /// autocomplete's current text, or a typed value. For date columns it can be a DateTime or
        /// a raw string that did not parse as a date.
        /// </summary>
        private object? _firstFilterConditionValue;
        private object? _secondFilterConditionValue;
        /// <summary>
        /// "and" or "or", read from the existing filter so the radio buttons start on the logic
        /// already applied.
        /// </summary>
        private string? _filterConditionLogic;
        /// <summary>
        /// Operator lists shown in the dropdowns. They are filled in OnInitializedAsync before the
        /// menu is built, and their positions are the indices stored by the operator change
        /// handlers.
        /// </summary>
        private List<Operator> _numericOperatorOptions = null!;
        private List<Operator> _textOperatorOptions = null!;
        /// <summary>
        /// Dropdown references for the numeric list, which the markup also uses for DateTime and
        /// TimeSpan columns, and for the text list; the operator getters read whichever pair
        /// matches _highestDataType.
        /// </summary>
        private SfDropDownList<string, Operator>? _firstNumericOperatorDropdownRef;
        private SfDropDownList<string, Operator>? _secondNumericOperatorDropdownRef;
        private SfDropDownList<string, Operator>? _firstTextOperatorDropdownRef;
        private SfDropDownList<string, Operator>? _secondTextOperatorDropdownRef;
        private SfCheckBox<bool>? _matchCaseCheckboxRef;
        /// <summary>
        /// Logic chosen by the user. The markup defaults it from _filterConditionLogic the first
        /// time the dialog renders, and it is passed unchanged to ApplyFilterAsync.
        /// </summary>
        private string? _andRadioButton;
        /// <summary>
        /// Dominant cell type of the column, found once during initialization. Its Name picks the
        /// submenu, the operator list, and whether the value editor is a text box, a date picker or
        /// an autocomplete.
        /// </summary>
        private Type? _highestDataType;
        /// <summary>
        /// Top-level menu list. BuildDefaultMenuItems clears, refills and returns this same
        /// instance, so after the first build _initialContextMenuItems refers to the same list
        /// object.
        /// </summary>
        private List<MenuItem> _contextMenuItems = new List<MenuItem>();
        /// <summary>
        /// Submenus rebuilt by BuildDefaultMenuItems and attached as the Items of the typed parent
        /// entry.
        /// </summary>
        private List<MenuItem> _numberFilterSubMenuItems = new List<MenuItem>();
        private List<MenuItem> _textFilterSubMenuItems = new List<MenuItem>();
        private List<MenuItem> _dateTimeFilterSubMenuItems = new List<MenuItem>();
        /// <summary>
        /// Items bound to the SfContextMenu in the markup.
        /// </summary>
        private List<MenuItem> _initialContextMenuItems = new List<MenuItem>();
        /// <summary>
        /// Position the user last picked in the first or second operator dropdown, or -1 while the
        /// user has not changed it. In that case the markup computes the index from the applied
        /// operator or from the selected submenu item.
        /// </summary>
        private int _firstOperatorDropdownIndex = -1;
        private int _secondOperatorDropdownIndex = -1;
        /// <summary>
        /// Raw text typed into the date pickers, captured by their oninput handlers, so that a date
        /// the picker could not parse still reaches the filter.
        /// </summary>
        private string? _firstDateFilterInputValue = string.Empty;
        private string? _secondDateFilterInputValue = string.Empty;
        /// <summary>
        /// HTML attributes passed to the SfDialog, giving it the e-xlflmenu class.
        /// </summary>
        private Dictionary<string, object> _spreadsheetDialogCssClass = new Dictionary<string, object>() { { "class", "e-xlflmenu" } };

        /// <summary>
        /// Gets or sets the parent SfSpreadsheet component that manages the overall spreadsheet functionality.
        /// This parameter provides access to the spreadsheet's filtering capabilities and column management features.
        /// </summary>
        [CascadingParameter]
        public SfSpreadsheet? Parent { get; set; }

        /// <summary>
        /// Gets or sets the column to which the filter will be applied. Identifies the target column for the filtering operation.
        /// This parameter specifies which spreadsheet column will have its data filtered based on the selected conditions.
        /// </summary>
        [Parameter]
        public SpreadsheetColumn Column { get; set; }
        
        /// <summary>
        /// Indicates whether any filter is currently applied to the column.
        /// Set to false when no filter condition is active.
        /// </summary>
        [Parameter]
        public bool IsFiltered { get; set; }

        /// <summary>
        /// Gets or sets the SfTextBox reference for the first filter value input in numeric filter mode.
        /// This textbox captures the first numeric filter threshold entered by the user.
        /// </summary>
        private SfTextBox? _firstTextBox { get; set; }

        /// <summary>
        /// Gets or sets the SfTextBox reference for the second filter value input in numeric filter mode.
        /// This textbox captures the second numeric filter threshold when applicable (e.g., for "Between" filter condition).
        /// </summary>
        private SfTextBox? _secondTextBox { get; set; }

        /// <summary>
        /// Initializes the localizer and the operator options, determines the dominant data type of the column
        /// and builds the initial context menu items.
        /// This method is part of the OnInitializedAsync lifecycle method.
        /// </summary>
        /// <returns>A task that represents the completion of data initialization.</returns>
        protected override async Task OnInitializedAsync()
        {
            // The localizer has to be set first, because both the operator lists and the menu
            // items take their text from it.
            _localizer = Parent!.Localizer;

            this.InitializeFilterDropdownData();
            // Scans the column's cells. The result has to be known before BuildDefaultMenuItems
            // runs, because its switch on the type name decides which filter submenu is offered.
            Type highestdatatype = await DetermineColumnDominantDataType().ConfigureAwait(false);
            _highestDataType = highestdatatype;
            Parent!.FilterModule.Type = _highestDataType;
            // Builds the menu from the type and from the condition fields, which are still empty
            // before the first render of the markup.
            _initialContextMenuItems = BuildDefaultMenuItems();
        }

        /// <summary>
        /// Rebuilds the context menu initial items asynchronously when parameters change, especially when the IsFiltered parameter changes.
        /// This method is called after parameters are set and ensures the menu displays correct filter state information.
        /// </summary>
        /// <returns>A task that represents the completion of the parameter initialization and menu rebuild operation.</returns>
        protected override async Task OnParametersSetAsync()
        {
            // Rebuilt on every parameter change, because the Clear Filter item's Disabled state
            // and icon follow IsFiltered, and the check icons follow the condition fields filled
            // by the previous render.
            _initialContextMenuItems = BuildDefaultMenuItems();
            await Task.CompletedTask.ConfigureAwait(false);
        }

        /// <summary>
        /// Handles the change event for the first text filter operator dropdown.
        /// Updates the filter operator index when selection changes to maintain filter state.
        /// </summary>
        /// <param name="args">The event arguments containing new filter operator value.</param>
        private void OnFirstTextOperatorChanged(ChangeEventArgs<string, Operator> args)
        {
            // Stores a position in _textOperatorOptions rather than the value. FindIndex gives -1
            // when the value is absent, and the markup treats -1 as "not changed by the user". For
            // example, picking "Contains" stores 4.
            _firstOperatorDropdownIndex = _textOperatorOptions.FindIndex((e) => e.Value == args.Value);
        }

        /// <summary>
        /// Handles the change event for the second text filter operator dropdown.
        /// Updates the filter operator index when selection changes to maintain filter state.
        /// </summary>
        /// <param name="args">The event arguments containing new filter operator value.</param>
        private void OnSecondTextOperatorChanged(ChangeEventArgs<string, Operator> args)
        {
            // The second row keeps its own index, so each dropdown keeps its pick when the dialog
            // re-renders.
            _secondOperatorDropdownIndex = _textOperatorOptions.FindIndex((e) => e.Value == args.Value);
        }

        /// <summary>
        /// Handles the change event for the first numeric filter operator dropdown.
        /// Updates the filter operator index when selection changes to maintain filter state.
        /// </summary>
        /// <param name="args">The event arguments containing new filter operator value.</param>
        private void OnFirstNumericOperatorChanged(ChangeEventArgs<string, Operator> args)
        {
            // Positions in the numeric list: picking "GreaterOrEqual" stores 3 and picking "Less"
            // stores 4. The same list serves Double, DateTime and TimeSpan columns.
            _firstOperatorDropdownIndex = _numericOperatorOptions.FindIndex((e) => e.Value == args.Value);
        }

        /// <summary>
        /// Handles the change event for the second numeric filter operator dropdown.
        /// Updates the filter operator index when selection changes to maintain filter state.
        /// </summary>
        /// <param name="args">The event arguments containing new filter operator value.</param>
        private void OnSecondNumericOperatorChanged(ChangeEventArgs<string, Operator> args)
        {
            _secondOperatorDropdownIndex = _numericOperatorOptions.FindIndex((e) => e.Value == args.Value);
        }

        /// <summary>
        /// Handles the click event for AND/OR logic radio button selection.
        /// Updates the filter predicate to AND or OR logic to control how multiple conditions are combined.
        /// </summary>
        /// <param name="predicate">The selected predicate value: "and" for AND logic or "or" for OR logic.</param>
        private void OnAndOrRadioButtonClick(string predicate)
        {
            // Wired to the radio buttons' click rather than their change event, and holds either
            // "and" or "or".
            _andRadioButton = predicate;
        }

        /// <summary>
        /// Handles the value change event for the first string autocomplete control.
        /// Updates the first filter condition value to maintain filter state when text value changes.
        /// </summary>
        /// <param name="args">The event arguments containing the new filter value.</param>
        private void OnFirstAutoCompleteValueChange(ChangeEventArgs<string, string?> args)
        {
            // The markup also copies the autocomplete's current Value back into this field on each
            // render, so the text survives a re-render of the dialog.
            _firstFilterConditionValue = args.Value;
        }

        /// <summary>
        /// Handles the value change event for the second string autocomplete control.
        /// Updates the second filter condition value to maintain filter state when text value changes.
        /// </summary>
        /// <param name="args">The event arguments containing the new filter value.</param>
        private void OnSecondAutoCompleteValueChange(ChangeEventArgs<string, string?> args)
        {
            _secondFilterConditionValue = args.Value;
        }

        /// <summary>
        /// Handles the apply filter button click event in the custom filter dialog asynchronously.
        /// Applies the selected filter conditions to the column and closes the dialog.
        /// </summary>
        /// <returns>A task representing the async operation of applying the filter and closing the dialog.</returns>
        private async Task OnApplyFilterClick()
        {
            // Set before anything is awaited, so that a close event raised during the awaits below
            // is not cancelled by OnCustomFilterDialogClosed.
            _isDialogClosed = true;
            _isSubMenuItemSelected = false;
            await Parent!.CallStateHasChangedAsync().ConfigureAwait(false);
            Parent!.FilterModule.IsSubMenuClick = false;
            // The operators and values are read from the child editor references, choosing the
            // numeric, date or text editor by _highestDataType.
            string? firstFilterOperator = GetFirstActiveFilterOperator();
            string? secondFilterOperator = GetSecondActiveFilterOperator();
            object? firstFilterValue = GetFirstActiveFilterValue();
            object? secondFilterValue = GetSecondActiveFilterValue();

            // Both values null means neither editor produced anything, and the filter is left
            // untouched. For a numeric column a blank text box yields an empty string rather than
            // null, so this test still passes.
            if (firstFilterValue != null || secondFilterValue != null)
            {
                Sheet sheet = Parent!.GetActiveSheet();
                IWorksheet worksheet = Parent!.ExcelLibrary.GetActiveWorksheet()!;
                bool sheetHasFilter = sheet.HasFilter;
                // The hidden rows, hidden-row flags and filtered columns are copied into new
                // collections, so the undo record does not share instances with the sheet; a null
                // collection becomes an empty one.
                HashSet<int> hiddenRows = new HashSet<int>(sheet.HiddenRow ?? new HashSet<int>());
                List<bool> hiddenRowsList = new List<bool>(sheet.HiddenRows ?? new List<bool>());
                Dictionary<int, SpreadsheetColumn> previousFilteredColumns = new Dictionary<int, SpreadsheetColumn>(sheet.FilteredColumns ?? new Dictionary<int, SpreadsheetColumn>());
                // Reads the filter values of the previously filtered columns from the copied
                // dictionary, for the same undo record.
                IDictionary<int, List<string>> filterStateValue = Parent!.FilterModule.GetFilterStateValue(previousFilteredColumns);

                // The command is pushed before the filter runs. It holds the XlsIO worksheet's
                // current AutoFilters range, the old filter state, the selection, the active sheet
                // and cell, and both scroll offsets as they are before this filter.
                Parent!.HistoryManagerModule.BeginTransaction("Filter Operation");
                Parent!.HistoryManagerModule.Push(new FilterCommand((Parent as SfSpreadsheet)!, worksheet.AutoFilters.FilterRange, sheetHasFilter, hiddenRows, hiddenRowsList, previousFilteredColumns, filterStateValue!, sheet.SelectedRange, Parent.ActiveSheet, sheet.ActiveCell!, Parent.VirtualScrollController.ScrollTop, Parent.VirtualScrollController.ScrollLeft));

                // Reached only from the dialog's OK button, whose render has already set
                // _andRadioButton to "and" or "or".
                await Parent!.FilterModule.ApplyFilterAsync(Column, firstFilterOperator, firstFilterValue!, secondFilterOperator, secondFilterValue!, _andRadioButton!).ConfigureAwait(false);
                Parent!.FilterModule.IsFilterIconClicked = false;
                await Parent!.FilterModule.FilterDialogInstance!.HideAsync().ConfigureAwait(false);
                _isDialogClosed = true;
                Parent!.FilterModule.ExcelDialog = false;
            }
            
            // These steps run whether or not a filter was applied, so the filter dialog is hidden,
            // the icon flag is reset and listeners are told to refresh even when both values were
            // empty.
            await Parent!.FilterModule.FilterDialogInstance!.HideAsync().ConfigureAwait(false);
            Parent!.FilterModule.IsFilterIconClicked = false;
            Parent!.EventAggregator.Notify("FilterComponentUpdate");
            Parent!.FilterModule.ExcelDialog = false;
        }

        /// <summary>
        /// Handles the clear filter button click event in the custom filter dialog asynchronously.
        /// Clears all filter criteria for the column and closes the dialog.
        /// </summary>
        /// <returns>A task representing the async operation of clearing the filter and closing the dialog.</returns>
        private async void OnClearFilterClick()
        {
            // Handler of the dialog's Cancel button. It changes no filter; it only marks the menu
            // closed, resets the shared flags and raises the refresh event.
            _isDialogClosed = true;
            Parent!.FilterModule.IsSubMenuClick = false;
            Parent!.FilterModule.IsFilterIconClicked = false;
            Parent!.EventAggregator.Notify("FilterComponentUpdate");
            Parent!.FilterModule.ExcelDialog = false;
            await Task.CompletedTask.ConfigureAwait(false);
        }

        /// <summary>
        /// Handles the menu created event of the context menu.
        /// Opens the context menu when it's rendered.
        /// </summary>
        private void OnMenuCreated()
        {
            // Opens the menu as soon as it is created, so it appears without a right click. The
            // returned task is not awaited.
            _contextMenu?.OpenAsync();
        }

        /// <summary>
        /// Handles the close event of the context menu.
        /// Cancels the close operation for parent menu items to maintain always-open state.
        /// </summary>
        /// <param name="args">Event arguments containing information about the menu close event.</param>
        private static void OnCloseMenu(BeforeOpenCloseMenuEventArgs<MenuItem> args)
        {
            // Prevent the context menu from closing by cancelling the "close" action for parent items
            if (args.ParentItem == null)
            {
                // Closes that carry a ParentItem, such as a submenu closing, are allowed through.
                // The top-level menu stays open until one of the handlers stops rendering it.
                args.Cancel = true;
            }
        }

        /// <summary>
        /// Handles the item selected event for the context menu.
        /// Processes user selection from the menu to apply filters, sort, or clear filters.
        /// </summary>
        /// <param name="args">Event arguments containing information about the selected menu item.</param>
        private async Task OnContextMenuItemSelected(MenuEventArgs<MenuItem> args)
        {
            // Date-range items are matched by Id before any text comparison. The top-level items
            // have no Id, and a null Id falls to the switch's default case and returns false.
            if (IsDateTimeOperator(args.Item.Id))
            {
                // Date ranges need no dialog, so the filter is applied at once and the menu is
                // closed.
                await Parent!.FilterModule.ApplyDateTimeFilterAsync(Column, args.Item.Id).ConfigureAwait(false);
                _isDialogClosed = true;
                Parent!.FilterModule.IsFilterIconClicked = false;
                Parent!.EventAggregator.Notify("FilterComponentUpdate");
                Parent!.FilterModule.ExcelDialog = false;
            }
            else if ((string.Equals(args.Item.Text, _localizer!.GetText(SpreadsheetLocaleKeys.Ascending), StringComparison.OrdinalIgnoreCase)) || string.Equals(args.Item.Text, _localizer!.GetText(SpreadsheetLocaleKeys.Descending), StringComparison.OrdinalIgnoreCase))
            {
                // Sort and Clear items carry no Id, so they are told apart by their text, compared
                // case-insensitively. Both sides come from the same localizer, so the match holds
                // in any language.
                SortDirection direction = string.Equals(args.Item.Text, _localizer!.GetText(SpreadsheetLocaleKeys.Ascending), StringComparison.OrdinalIgnoreCase) ? SortDirection.Ascending : SortDirection.Descending;
                await Parent!.SortController.ApplySorting(direction).ConfigureAwait(false);
                _isDialogClosed = true;
                Parent!.FilterModule.IsSubMenuClick = false;
                Parent!.FilterModule.IsFilterIconClicked = false;
                Parent!.EventAggregator.Notify("FilterComponentUpdate");
                Parent!.FilterModule.ExcelDialog = false;
            }
            else if (!string.Equals(args.Item.Text, _localizer!.GetText(SpreadsheetLocaleKeys.ClearFilter), StringComparison.OrdinalIgnoreCase) &&
            !string.Equals(args.Item.Text, _localizer!.GetText(SpreadsheetLocaleKeys.TextFilter), StringComparison.OrdinalIgnoreCase) &&
            !string.Equals(args.Item.Text, _localizer!.GetText(SpreadsheetLocaleKeys.NumberFilter), StringComparison.OrdinalIgnoreCase) &&
            !string.Equals(args.Item.Text, _localizer!.GetText(SpreadsheetLocaleKeys.DateFilter), StringComparison.OrdinalIgnoreCase) &&
            !string.Equals(args.Item.Text, _localizer!.GetText(SpreadsheetLocaleKeys.DateTimeFilter), StringComparison.OrdinalIgnoreCase) &&
            !string.Equals(args.Item.Text, _localizer!.GetText(SpreadsheetLocaleKeys.TimeFilter), StringComparison.OrdinalIgnoreCase))
            {
                // Any remaining item that is not Clear Filter or a submenu header is a condition
                // item such as "Equal", "Between" or "CustomFilter". Setting these flags makes the
                // markup drop the menu and render the custom filter dialog instead.
                _isSubMenuItemSelected = true;
                Parent!.FilterModule.IsSubMenuClick = true;
                if (args.Item != null && !string.IsNullOrEmpty(args.Item.Id))
                {
                    // The Id is kept rather than the text, because the markup compares it with
                    // operator values. For example, "Between" starts the first numeric dropdown on
                    // "GreaterOrEqual" (index 3) and the second on "LessOrEqual" (index 5).
                    _selectedFilterOperator = args.Item.Id;
                }

                _isDialogClosed = true;
                // Hides the filter module's dialog instance. The custom filter dialog comes from
                // this component's own markup on its next render, since _isSubMenuItemSelected is
                // now true.
                await Parent!.FilterModule.FilterDialogInstance!.HideAsync().ConfigureAwait(false);
            }
            else if (string.Equals(args.Item.Text, _localizer!.GetText(SpreadsheetLocaleKeys.ClearFilter), StringComparison.OrdinalIgnoreCase))
            {
            _isDialogClosed = true;
                // Clears the filter of this column through the parent spreadsheet, using the
                // column's index.
                await Parent!.ClearFilterAsync(Column.Index).ConfigureAwait(false);
                Parent!.FilterModule.IsFilterIconClicked = false;
                Parent!.EventAggregator.Notify("FilterComponentUpdate");
            }
        }

        /// <summary>
        /// Gets the active filter operator based on the column's data type.
        /// Determines the operator to apply for the filter condition based on whether the column contains text or numeric data.
        /// </summary>
        /// <returns>The selected filter operator as a string (e.g., Equal, GreaterThan, Between).</returns>
        private string? GetFirstActiveFilterOperator()
        {
            // Picks the dropdown reference that the markup rendered for the column's type. Returns
            // null when that dropdown was not rendered or has no selected value.
            string? datatype = _highestDataType?.Name!;
            // Compares Type.Name, so typeof(double) matches "Double" and typeof(DateTime) matches
            // "DateTime".
            if ((datatype == "Double") || (datatype == "DateTime") || (datatype == "TimeSpan"))
            {
                return _firstNumericOperatorDropdownRef?.Value?.ToString();
            }
            else
            {
                return _firstTextOperatorDropdownRef?.Value?.ToString();
            }
        }

        /// <summary>
        /// Same as GetFirstActiveFilterOperator, but for the second condition row. It returns null
        /// when the second dropdown has nothing selected; the markup leaves its Index null unless
        /// "Between" or an applied second operator fills it.
        /// </summary>
        private string? GetSecondActiveFilterOperator()
        {
            string? datatype = _highestDataType?.Name!;
            if ((datatype == "Double") || (datatype == "DateTime") || (datatype == "TimeSpan"))
            {
                return _secondNumericOperatorDropdownRef?.Value?.ToString();
            }
            else
            {
                return _secondTextOperatorDropdownRef?.Value?.ToString();
            }
        }

        /// <summary>
        /// Gets the active filter value based on the column's data type.
        /// Determines the value(s) to filter by, depending on whether the column contains text or numeric data.
        /// For date filters, returns the date picker value or the typed date text.
        /// For string autocomplete, returns the selected string filter value.
        /// </summary>
        /// <returns>The active filter value(s).</returns>
        private object? GetFirstActiveFilterValue()
        {
            // Follows the editor that the markup renders for _highestDataType. A null type falls
            // to the default branch.
            string? datatype = _highestDataType?.Name;
            string? filterValue;
            switch (datatype)
            {
                case "Double":
                case "TimeSpan":
                    filterValue = _firstTextBox?.Value;
                    if (string.IsNullOrEmpty(filterValue))
                    {
                        // A blank text box returns an empty string rather than null.
                        return string.Empty;
                    }

                    // Parses with the current culture. For example, "12.5" becomes the double 12.5
                    // where "." is the decimal separator, while "abc" fails to parse and is passed
                    // on as the raw string.
                    if (double.TryParse(filterValue, out double doubleVal))
                    {
                        return doubleVal;
                    }

                    return filterValue;
                case "DateTime":
                    // A value the picker parsed takes priority. The fallbacks below cover text
                    // that the picker could not parse.
                    if (_firstDateFilterPicker?.Value != null)
                    {
                        return _firstDateFilterPicker?.Value;
                    }

                    // Only a string condition value counts here. If the applied filter held the
                    // text "TBD", that text is returned; if it held a DateTime or nothing, the
                    // as-cast yields null and the text captured by oninput is returned instead.
                    if (string.IsNullOrEmpty((_firstFilterConditionValue as string)?.ToString()))
                    {
                        return _firstDateFilterInputValue;
                    }

                    return _firstFilterConditionValue;
                // String and every other type name read the autocomplete.
                default:
                    if (_firstStringAutoComplete != null)
                    {
                        return _firstStringAutoComplete.Value;
                    }

                    // Null only when no autocomplete has been rendered.
                    return null;
            }
        }

        /// <summary>
        /// Same as GetFirstActiveFilterValue, but for the second row, with the same order of
        /// fallbacks.
        /// </summary>
        private object? GetSecondActiveFilterValue()
        {
            string? datatype = _highestDataType?.Name;
            string? filterValue;
            switch (datatype)
            {
                case "Double":
                case "TimeSpan":
                    filterValue = _secondTextBox?.Value;
                    if (string.IsNullOrEmpty(filterValue))
                    {
                        return string.Empty;
                    }

                    if (double.TryParse(filterValue, out double doubleVal))
                    {
                        return doubleVal;
                    }

                    return filterValue;
                // Order for dates: the picker's parsed value, then a non-empty string condition
                // value, then the raw typed text.
                case "DateTime":
                    if (_secondDateFilterPicker != null && _secondDateFilterPicker.Value != null)
                    {
                        return _secondDateFilterPicker.Value;
                    }
                    else
                    {
                        if (string.IsNullOrEmpty((_secondFilterConditionValue as string)?.ToString()))
                        {
                            return _secondDateFilterInputValue;
                        }

                        return _secondFilterConditionValue;
                    }

                default:
                    if (_secondStringAutoComplete != null)
                    {
                        return _secondStringAutoComplete.Value;
                    }

                    return null;
            }
        }
        
        /// <summary>
        /// Finds the most common kind of value among the column's cells and returns it as a Type,
        /// defaulting to string.
        /// </summary>
        private async Task<Type> DetermineColumnDominantDataType()
        {
            // Each row's first entry is taken as the cell value. Empty rows and null cells are
            // dropped before counting, so blank cells never count toward any type.
            List<object> columnData = (await Parent!.FilterModule.GetSheetDataAsync(Parent.ActiveSheet, Column.Index, false, true).ConfigureAwait(false))
                .Where(row => row.Count > 0)
                .Select(row => row?[0])
                .Where(value => value != null)
                .ToList();

            // Every candidate type starts at zero, so the increments below never meet a missing
            // key.
            Dictionary<Type, int> typeCounts = new Dictionary<Type, int>
            {
                { typeof(string), 0 },
                { typeof(DateTime), 0 },
                { typeof(double), 0 },
                { typeof(decimal), 0 },
                { typeof(long), 0 },
                { typeof(int), 0 },
                { typeof(TimeSpan), 0 },
            };

            foreach (object value in columnData)
            {
                if (value is string strValue)
                {
                    // Numeric text counts as a number, parsed with NumberStyles.Any and the
                    // current culture. For example, "1,234" counts as a double where "," is the
                    // group separator, and so does "$5" where "$" is the culture's currency
                    // symbol.
                    if (double.TryParse(strValue, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.CurrentCulture, out _))
                    {
                        typeCounts[typeof(double)]++;
                    }
                    else
                    {
                        typeCounts[typeof(string)]++;
                    }
                }
                else if (value is DateTime || value is DateTimeOffset)
                {
                    // DateTimeOffset values are counted together with DateTime.
                    typeCounts[typeof(DateTime)]++;
                }
                else if (value is double)
                {
                    typeCounts[typeof(double)]++;
                }
                else if (value is decimal)
                {
                    typeCounts[typeof(decimal)]++;
                }
                else if (value is long)
                {
                    typeCounts[typeof(long)]++;
                }
                else if (value is int)
                {
                    typeCounts[typeof(int)]++;
                }
                else if (value is TimeSpan)
                {
                    typeCounts[typeof(TimeSpan)]++;
                }
            }

            // Takes the largest count. OrderByDescending is a stable sort, so on a tie the type
            // enumerated first from the dictionary wins. Example: "12", "abc", 3.5 and one
            // DateTime give double 2, string 1 and DateTime 1, so Double is returned.
            KeyValuePair<Type, int> dominantType = typeCounts
                .OrderByDescending(kv => kv.Value)
                .FirstOrDefault();

            // An empty column leaves every count at zero, and String is returned.
            return dominantType.Key == null || dominantType.Value == 0 ? typeof(string) : dominantType.Key;
        }

        /// <summary>
        /// Determines if the specified operator is a DateTime filter option.
        /// </summary>
        /// <param name="operatorId">The ID of the filter operator to check.</param>
        /// <returns>True if the operator represents a DateTime filter option; otherwise, false.</returns>
        private static bool IsDateTimeOperator(string operatorId)
        {
            // Accepts both the spaced and the unspaced spelling of each range, such as "ThisWeek"
            // and "This Week"; the date submenu built in this class uses the unspaced Ids.
            switch (operatorId)
            {
                case "Today":
                case "Tomorrow":
                case "ThisWeek":
                case "ThisYear":
                case "NextWeek":
                case "NextYear":
                case "LastWeek":
                case "LastYear":
                case "Yesterday":
                case "This Week":
                case "ThisMonth":
                case "This Year":
                case "Next Week":
                case "NextMonth":
                case "Next Year":
                case "Last Week":
                case "LastMonth":
                case "Last Year":
                case "Next Month":
                case "This Month":
                case "Last Month":
                case "Next Quarter":
                case "This Quarter":
                case "Last Quarter":
                case "NextQuarter":
                case "ThisQuarter":
                case "LastQuarter":
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Determines whether the filter value input should be enabled for the selected filter operator.
        /// Disables text/date value input when the operator is inherently value-less (IsNull, IsNotNull).
        /// </summary>
        /// <param name="operatorIndex">The index of the selected operator in the operator list.</param>
        /// <param name="operatorList">The list of available filter operators.</param>
        /// <returns>True if the filter value input should remain enabled; otherwise, false.</returns>
        private static bool IsFilterValueInputEnabled(int? operatorIndex, List<Operator> operatorList)
        {
            // A null, negative or out-of-range index leaves the input enabled; the -1 returned by
            // FindIndex is one such case.
            if (operatorIndex.HasValue && operatorIndex.Value >= 0 && operatorIndex.Value < operatorList.Count)
            {
                Operator operatorItem = operatorList[operatorIndex.Value];
                // Exact, case-sensitive comparison of the operator's Value.
                if (operatorItem.Value == "isnull" || operatorItem.Value == "isnotnull")
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Handles the close event of the custom filter dialog.
        /// When the dialog is not yet marked as closed, cancels the close action, marks it closed and disposes the child components.
        /// </summary>
        internal async Task OnCustomFilterDialogClosed(BeforeCloseEventArgs args)
        {
            // A close raised while _isDialogClosed is false, for example by the close icon or the
            // Escape key, is cancelled. The method instead marks the component closed, re-renders
            // the parent and disposes the child editors. Once the flag is true, later closes pass
            // through untouched.
            if (!_isDialogClosed)
            {
                args.Cancel = true;
                _isDialogClosed = true;
                await Parent!.CallStateHasChangedAsync().ConfigureAwait(false);
                Parent!.FilterModule.IsFilterIconClicked = false;
                _firstTextOperatorDropdownRef?.Dispose();
                _secondTextOperatorDropdownRef?.Dispose();
                _firstNumericOperatorDropdownRef?.Dispose();
                _secondNumericOperatorDropdownRef?.Dispose();
                _firstDateFilterPicker?.Dispose();
                _secondDateFilterPicker?.Dispose();
                _firstStringAutoComplete?.Dispose();
                _secondStringAutoComplete?.Dispose();
                _matchCaseCheckboxRef?.Dispose();
                _contextMenu?.Dispose();
                // Raised after the flags are reset, so listeners see the closed state.
                Parent!.EventAggregator.Notify("FilterComponentUpdate");
                Parent!.FilterModule.ExcelDialog = false;
            }
        }

        /// <summary>
        /// Builds the initial context menu items for the filter dialog.
        /// These items include filter options, custom filter, and clear filter.
        /// </summary>
        /// <returns>A list of menu items for the initial context menu.</returns>
        private List<MenuItem> BuildDefaultMenuItems()
        {
            // Clearing first stops repeated builds, one per parameter change, from stacking
            // duplicate items.
            _contextMenuItems.Clear();

            // The submenus are rebuilt each time because their icons follow the condition fields
            // refreshed on every render. "Between" gets the check only for two conditions,
            // GreaterOrEqual then LessOrEqual, and "Custom Filter" for any other pair; for
            // example, Greater with Less ticks Custom Filter.
            _numberFilterSubMenuItems = new List<MenuItem>
            {
                new MenuItem {
                    // Icon rule shared by every condition item. The item gets a check when exactly
                    // one condition is applied and its operator equals this item's Id, and no icon
                    // when none or more than two conditions are applied; otherwise it gets the
                    // empty placeholder icon. For example, with one "Less" condition, Less Than
                    // gets the check and Equal gets the placeholder.
                    Text = _localizer!.GetText(SpreadsheetLocaleKeys.Equal),
                    IconCss = _activeFilterConditionCount == 1 && string.Equals(_firstFilterOperator, "Equal", StringComparison.OrdinalIgnoreCase)
                        ? "e-icons e-icon-check"
                        : _activeFilterConditionCount == 0 || _activeFilterConditionCount > 2
                            ? ""
                            : "e-icons e-excl-filter-icon e-emptyicon",
                    Id = "Equal"
                },
                new MenuItem {
                    Text = _localizer!.GetText(SpreadsheetLocaleKeys.NotEqual),
                    IconCss = _activeFilterConditionCount == 1 && string.Equals(_firstFilterOperator, "NotEqual", StringComparison.OrdinalIgnoreCase)
                        ? "e-icons e-icon-check"
                        : _activeFilterConditionCount == 0 || _activeFilterConditionCount > 2
                            ? ""
                            : "e-icons e-excl-filter-icon e-emptyicon",
                    Id = "NotEqual"
                },
                new MenuItem() { Separator = true },
                new MenuItem {
                    Text = _localizer!.GetText(SpreadsheetLocaleKeys.LessThan),
                    IconCss = _activeFilterConditionCount == 1 && string.Equals(_firstFilterOperator, "Less", StringComparison.OrdinalIgnoreCase)
                        ? "e-icons e-icon-check"
                        : _activeFilterConditionCount == 0 || _activeFilterConditionCount > 2
                            ? ""
                            : "e-icons e-excl-filter-icon e-emptyicon",
                    Id = "Less"
                },
                new MenuItem {
                    Text = _localizer!.GetText(SpreadsheetLocaleKeys.LessThanOrEqual),
                    IconCss = _activeFilterConditionCount == 1 && string.Equals(_firstFilterOperator, "LessOrEqual", StringComparison.OrdinalIgnoreCase)
                        ? "e-icons e-icon-check"
                        : _activeFilterConditionCount == 0 || _activeFilterConditionCount > 2
                            ? ""
                            : "e-icons e-excl-filter-icon e-emptyicon",
                    Id = "LessOrEqual"
                },
                new MenuItem {
                    Text = _localizer!.GetText(SpreadsheetLocaleKeys.GreaterThan),
                    IconCss = _activeFilterConditionCount == 1 && string.Equals(_firstFilterOperator, "Greater", StringComparison.OrdinalIgnoreCase)
                        ? "e-icons e-icon-check"
                        : _activeFilterConditionCount == 0 || _activeFilterConditionCount > 2
                            ? ""
                            : "e-icons e-excl-filter-icon e-emptyicon",
                    Id = "Greater"
                },
                new MenuItem {
                    Text = _localizer!.GetText(SpreadsheetLocaleKeys.GreaterThanOrEqual),
                    IconCss = _activeFilterConditionCount == 1 && string.Equals(_firstFilterOperator, "GreaterOrEqual", StringComparison.OrdinalIgnoreCase)
                        ? "e-icons e-icon-check"
                        : _activeFilterConditionCount == 0 || _activeFilterConditionCount > 2
                            ? ""
                            : "e-icons e-excl-filter-icon e-emptyicon",
                    Id = "GreaterOrEqual"
                },
                new MenuItem {
                    Text = _localizer!.GetText(SpreadsheetLocaleKeys.Between),
                    IconCss = _activeFilterConditionCount == 2 && string.Equals(_firstFilterOperator, "GreaterOrEqual", StringComparison.OrdinalIgnoreCase) && string.Equals(_secondFilterOperator, "LessOrEqual", StringComparison.OrdinalIgnoreCase)
                        ? "e-icons e-icon-check"
                        : _activeFilterConditionCount == 0 || _activeFilterConditionCount > 2
                            ? ""
                            : "e-icons e-excl-filter-icon e-emptyicon",
                    Id = "Between"
                },
                new MenuItem() { Separator = true },
                new MenuItem {
                    Text = _localizer!.GetText(SpreadsheetLocaleKeys.CustomFilter),
                    IconCss = _activeFilterConditionCount == 2 && (!string.Equals(_firstFilterOperator, "GreaterOrEqual", StringComparison.OrdinalIgnoreCase) || !string.Equals(_secondFilterOperator, "LessOrEqual", StringComparison.OrdinalIgnoreCase))
                        ? "e-icons e-icon-check"
                        : _activeFilterConditionCount == 0 || _activeFilterConditionCount > 2
                            ? ""
                            : "e-icons e-excl-filter-icon e-emptyicon",
                    Id = "CustomFilter"
                }
            };

           // The text items follow the same icon rule, except that Custom Filter is ticked for any
           // two conditions, since the text submenu has no Between item.
           _textFilterSubMenuItems = new List<MenuItem>
            {
                new MenuItem {
                    Text = _localizer!.GetText(SpreadsheetLocaleKeys.Equal),
                    IconCss = _activeFilterConditionCount == 1 && string.Equals(_firstFilterOperator, "Equal", StringComparison.OrdinalIgnoreCase)
                        ? "e-icons e-icon-check"
                        : _activeFilterConditionCount == 0 || _activeFilterConditionCount > 2
                            ? ""
                            : "e-icons e-excl-filter-icon e-emptyicon",
                    Id = "Equal"
                },
                new MenuItem {
                    Text = _localizer!.GetText(SpreadsheetLocaleKeys.NotEqual),
                    IconCss = _activeFilterConditionCount == 1 && string.Equals(_firstFilterOperator, "NotEqual", StringComparison.OrdinalIgnoreCase)
                        ? "e-icons e-icon-check"
                        : _activeFilterConditionCount == 0 || _activeFilterConditionCount > 2
                            ? ""
                            : "e-icons e-excl-filter-icon e-emptyicon",
                    Id = "NotEqual"
                },
                new MenuItem() { Separator = true },
                new MenuItem {
                    Text = _localizer!.GetText(SpreadsheetLocaleKeys.StartsWith),
                    IconCss = _activeFilterConditionCount == 1 && string.Equals(_firstFilterOperator, "StartsWith", StringComparison.OrdinalIgnoreCase)
                        ? "e-icons e-icon-check"
                        : _activeFilterConditionCount == 0 || _activeFilterConditionCount > 2
                            ? ""
                            : "e-icons e-excl-filter-icon e-emptyicon",
                    Id = "StartsWith"
                },
                new MenuItem {
                    Text = _localizer!.GetText(SpreadsheetLocaleKeys.EndsWith),
                    IconCss = _activeFilterConditionCount == 1 && string.Equals(_firstFilterOperator, "EndsWith", StringComparison.OrdinalIgnoreCase)
                        ? "e-icons e-icon-check"
                        : _activeFilterConditionCount == 0 || _activeFilterConditionCount > 2
                            ? ""
                            : "e-icons e-excl-filter-icon e-emptyicon",
                    Id = "EndsWith"
                },
                new MenuItem() { Separator = true },
                new MenuItem {
                    Text = _localizer!.GetText(SpreadsheetLocaleKeys.Contains),
                    IconCss = _activeFilterConditionCount == 1 && string.Equals(_firstFilterOperator, "Contains", StringComparison.OrdinalIgnoreCase)
                        ? "e-icons e-icon-check"
                        : _activeFilterConditionCount == 0 || _activeFilterConditionCount > 2
                            ? ""
                            : "e-icons e-excl-filter-icon e-emptyicon",
                    Id = "Contains"
                },
                new MenuItem {
                    Text = _localizer!.GetText(SpreadsheetLocaleKeys.DoesNotContain),
                    IconCss = _activeFilterConditionCount == 1 && string.Equals(_firstFilterOperator, "DoesNotContain", StringComparison.OrdinalIgnoreCase)
                        ? "e-icons e-icon-check"
                        : _activeFilterConditionCount == 0 || _activeFilterConditionCount > 2
                            ? ""
                            : "e-icons e-excl-filter-icon e-emptyicon",
                    Id = "DoesNotContain"
                },
                new MenuItem() { Separator = true },
                new MenuItem {
                    Text = _localizer!.GetText(SpreadsheetLocaleKeys.CustomFilter),
                    IconCss = _activeFilterConditionCount == 2
                        ? "e-icons e-icon-check"
                        : _activeFilterConditionCount == 0 || _activeFilterConditionCount > 2
                            ? ""
                            : "e-icons e-excl-filter-icon e-emptyicon",
                    Id = "CustomFilter"
                }
            };

            // In the date submenu, quick-range items such as "Today" go straight to
            // ApplyDateTimeFilterAsync through IsDateTimeOperator, while Equal, NotEqual and
            // Custom Filter open the dialog.
            _dateTimeFilterSubMenuItems = new List<MenuItem>
            {
                new MenuItem {
                    Text = _localizer!.GetText(SpreadsheetLocaleKeys.Equal),
                    IconCss = _activeFilterConditionCount == 1 && string.Equals(_firstFilterOperator, "Equal", StringComparison.OrdinalIgnoreCase)
                        ? "e-icons e-icon-check"
                        : _activeFilterConditionCount == 0 || _activeFilterConditionCount > 2
                            ? ""
                            : "e-icons e-excl-filter-icon e-emptyicon",
                    Id = "Equal"
                },
                new MenuItem {
                    Text = _localizer!.GetText(SpreadsheetLocaleKeys.NotEqual),
                    IconCss = _activeFilterConditionCount == 1 && string.Equals(_firstFilterOperator, "NotEqual", StringComparison.OrdinalIgnoreCase)
                        ? "e-icons e-icon-check"
                        : _activeFilterConditionCount == 0 || _activeFilterConditionCount > 2
                            ? ""
                            : "e-icons e-excl-filter-icon e-emptyicon",
                    Id = "NotEqual"
                },
                new MenuItem() { Separator = true },
                new MenuItem {
                    Text = _localizer!.GetText(SpreadsheetLocaleKeys.Tomorrow),
                    IconCss = _activeFilterConditionCount == 1 && string.Equals(_firstFilterOperator, "Tomorrow", StringComparison.OrdinalIgnoreCase)
                        ? "e-icons e-icon-check"
                        : _activeFilterConditionCount == 0 || _activeFilterConditionCount > 2
                            ? ""
                            : "e-icons e-excl-filter-icon e-emptyicon",
                    Id = "Tomorrow"
                },
                new MenuItem {
                    Text = _localizer!.GetText(SpreadsheetLocaleKeys.Today),
                    IconCss = _activeFilterConditionCount == 1 && string.Equals(_firstFilterOperator, "Today", StringComparison.OrdinalIgnoreCase)
                        ? "e-icons e-icon-check"
                        : _activeFilterConditionCount == 0 || _activeFilterConditionCount > 2
                            ? ""
                            : "e-icons e-excl-filter-icon e-emptyicon",
                    Id = "Today"
                },
                new MenuItem {
                    Text = _localizer!.GetText(SpreadsheetLocaleKeys.Yesterday),
                    IconCss = _activeFilterConditionCount == 1 && string.Equals(_firstFilterOperator, "Yesterday", StringComparison.OrdinalIgnoreCase)
                        ? "e-icons e-icon-check"
                        : _activeFilterConditionCount == 0 || _activeFilterConditionCount > 2
                            ? ""
                            : "e-icons e-excl-filter-icon e-emptyicon",
                    Id = "Yesterday"
                },
                new MenuItem() { Separator = true },
                new MenuItem {
                    Text = _localizer!.GetText(SpreadsheetLocaleKeys.NextWeek),
                    IconCss = _activeFilterConditionCount == 1 && string.Equals(_firstFilterOperator, "NextWeek", StringComparison.OrdinalIgnoreCase)
                        ? "e-icons e-icon-check"
                        : _activeFilterConditionCount == 0 || _activeFilterConditionCount > 2
                            ? ""
                            : "e-icons e-excl-filter-icon e-emptyicon",
                    Id = "NextWeek"
                },
                new MenuItem {
                    Text = _localizer!.GetText(SpreadsheetLocaleKeys.ThisWeek),
                    IconCss = _activeFilterConditionCount == 1 && string.Equals(_firstFilterOperator, "ThisWeek", StringComparison.OrdinalIgnoreCase)
                        ? "e-icons e-icon-check"
                        : _activeFilterConditionCount == 0 || _activeFilterConditionCount > 2
                            ? ""
                            : "e-icons e-excl-filter-icon e-emptyicon",
                    Id = "ThisWeek"
                },
                new MenuItem {
                    Text = _localizer!.GetText(SpreadsheetLocaleKeys.LastWeek),
                    IconCss = _activeFilterConditionCount == 1 && string.Equals(_firstFilterOperator, "LastWeek", StringComparison.OrdinalIgnoreCase)
                        ? "e-icons e-icon-check"
                        : _activeFilterConditionCount == 0 || _activeFilterConditionCount > 2
                            ? ""
                            : "e-icons e-excl-filter-icon e-emptyicon",
                    Id = "LastWeek"
                },
                new MenuItem() { Separator = true },
                new MenuItem {
                    Text = _localizer!.GetText(SpreadsheetLocaleKeys.NextMonth),
                    IconCss = _activeFilterConditionCount == 1 && string.Equals(_firstFilterOperator, "NextMonth", StringComparison.OrdinalIgnoreCase)
                        ? "e-icons e-icon-check"
                        : _activeFilterConditionCount == 0 || _activeFilterConditionCount > 2
                            ? ""
                            : "e-icons e-excl-filter-icon e-emptyicon",
                    Id = "NextMonth"
                },
                new MenuItem {
                    Text = _localizer!.GetText(SpreadsheetLocaleKeys.ThisMonth),
                    IconCss = _activeFilterConditionCount == 1 && string.Equals(_firstFilterOperator, "ThisMonth", StringComparison.OrdinalIgnoreCase)
                        ? "e-icons e-icon-check"
                        : _activeFilterConditionCount == 0 || _activeFilterConditionCount > 2
                            ? ""
                            : "e-icons e-excl-filter-icon e-emptyicon",
                    Id = "ThisMonth"
                },
                new MenuItem {
                    Text = _localizer!.GetText(SpreadsheetLocaleKeys.LastMonth),
                    IconCss = _activeFilterConditionCount == 1 && string.Equals(_firstFilterOperator, "LastMonth", StringComparison.OrdinalIgnoreCase)
                        ? "e-icons e-icon-check"
                        : _activeFilterConditionCount == 0 || _activeFilterConditionCount > 2
                            ? ""
                            : "e-icons e-excl-filter-icon e-emptyicon",
                    Id = "LastMonth"
                },
                new MenuItem() { Separator = true },
                new MenuItem {
                    Text = _localizer!.GetText(SpreadsheetLocaleKeys.NextQuarter),
                    IconCss = _activeFilterConditionCount == 1 && string.Equals(_firstFilterOperator, "NextQuarter", StringComparison.OrdinalIgnoreCase)
                        ? "e-icons e-icon-check"
                        : _activeFilterConditionCount == 0 || _activeFilterConditionCount > 2
                            ? ""
                            : "e-icons e-excl-filter-icon e-emptyicon",
                    Id = "NextQuarter"
                },
                new MenuItem {
                    Text = _localizer!.GetText(SpreadsheetLocaleKeys.ThisQuarter),
                    IconCss = _activeFilterConditionCount == 1 && string.Equals(_firstFilterOperator, "ThisQuarter", StringComparison.OrdinalIgnoreCase)
                        ? "e-icons e-icon-check"
                        : _activeFilterConditionCount == 0 || _activeFilterConditionCount > 2
                            ? ""
                            : "e-icons e-excl-filter-icon e-emptyicon",
                    Id = "ThisQuarter"
                },
                new MenuItem {
                    Text = _localizer!.GetText(SpreadsheetLocaleKeys.LastQuarter),
                    IconCss = _activeFilterConditionCount == 1 && string.Equals(_firstFilterOperator, "LastQuarter", StringComparison.OrdinalIgnoreCase)
                        ? "e-icons e-icon-check"
                        : _activeFilterConditionCount == 0 || _activeFilterConditionCount > 2
                            ? ""
                            : "e-icons e-excl-filter-icon e-emptyicon",
                    Id = "LastQuarter"
                },
                new MenuItem() { Separator = true },
                new MenuItem {
                    Text = _localizer!.GetText(SpreadsheetLocaleKeys.NextYear),
                    IconCss = _activeFilterConditionCount == 1 && string.Equals(_firstFilterOperator, "NextYear", StringComparison.OrdinalIgnoreCase)
                        ? "e-icons e-icon-check"
                        : _activeFilterConditionCount == 0 || _activeFilterConditionCount > 2
                            ? ""
                            : "e-icons e-excl-filter-icon e-emptyicon",
                    Id = "NextYear"
                },
                new MenuItem {
                    Text = _localizer!.GetText(SpreadsheetLocaleKeys.ThisYear),
                    IconCss = _activeFilterConditionCount == 1 && string.Equals(_firstFilterOperator, "ThisYear", StringComparison.OrdinalIgnoreCase)
                        ? "e-icons e-icon-check"
                        : _activeFilterConditionCount == 0 || _activeFilterConditionCount > 2
                            ? ""
                            : "e-icons e-excl-filter-icon e-emptyicon",
                    Id = "ThisYear"
                },
                new MenuItem {
                    Text = _localizer!.GetText(SpreadsheetLocaleKeys.LastYear),
                    IconCss = _activeFilterConditionCount == 1 && string.Equals(_firstFilterOperator, "LastYear", StringComparison.OrdinalIgnoreCase)
                        ? "e-icons e-icon-check"
                        : _activeFilterConditionCount == 0 || _activeFilterConditionCount > 2
                            ? ""
                            : "e-icons e-excl-filter-icon e-emptyicon",
                    Id = "LastYear"
                },
                new MenuItem {
                    Text = _localizer!.GetText(SpreadsheetLocaleKeys.CustomFilter),
                    IconCss = _activeFilterConditionCount == 2 && (!string.Equals(_firstFilterOperator, "GreaterOrEqual", StringComparison.OrdinalIgnoreCase) || !string.Equals(_secondFilterOperator, "LessOrEqual", StringComparison.OrdinalIgnoreCase))
                        ? "e-icons e-icon-check"
                        : _activeFilterConditionCount == 0 || _activeFilterConditionCount > 2
                            ? ""
                            : "e-icons e-excl-filter-icon e-emptyicon",
                    Id = "CustomFilter"
                }
            };

            // The sort items are disabled rather than removed when the spreadsheet does not allow
            // sorting.
            this._contextMenuItems.Add(new MenuItem()
            {
                Text = _localizer!.GetText(SpreadsheetLocaleKeys.Ascending),
                Disabled = !Parent!.AllowSorting,
                IconCss = "e-icons e-sort-ascending"
            });
            
            this._contextMenuItems.Add(new MenuItem()
            {
                Text = _localizer!.GetText(SpreadsheetLocaleKeys.Descending),
                Disabled = !Parent!.AllowSorting,
                IconCss = "e-icons e-sort-descending"
            });

            // Clear Filter is enabled only while IsFiltered is true, and the markup sets
            // IsFiltered from the column's applied filter.
            this._contextMenuItems.Add(new MenuItem()
            {
                Text = _localizer!.GetText(SpreadsheetLocaleKeys.ClearFilter),
                Disabled = !IsFiltered,
                IconCss = IsFiltered ? "e-icons e-excl-filter-icon e-filtered" : "e-icons e-excl-filter-icon"
            });

            // Only one typed submenu is added. TimeSpan shares the number submenu, while a null
            // type or any other type name adds none.
            switch (_highestDataType?.Name)
            {
                // The parent item shows a check whenever any condition is applied, whichever
                // condition it is.
                case "Double":
                case "TimeSpan":
                    this._contextMenuItems.Add(
                        new MenuItem()
                        {
                            Text = _localizer!.GetText(SpreadsheetLocaleKeys.NumberFilter),
                            IconCss = _activeFilterConditionCount > 0 ? "e-icons e-icon-check" : "e-icons e-excl-filter-icon e-emptyicon",
                            Items = _numberFilterSubMenuItems
                        });
                    
                    break;
                case "DateTime":
                    this._contextMenuItems.Add(
                        new MenuItem()
                        {
                            Text = _localizer!.GetText(SpreadsheetLocaleKeys.DateTimeFilter),
                            IconCss = _activeFilterConditionCount > 0 ? "e-icons e-icon-check" : "e-icons e-excl-filter-icon e-emptyicon",
                            Items = _dateTimeFilterSubMenuItems
                        });
                    
                    break;
                case "String":
                    this._contextMenuItems.Add(
                        new MenuItem()
                        {
                            Text = _localizer!.GetText(SpreadsheetLocaleKeys.TextFilter),
                            IconCss = _activeFilterConditionCount > 0 ? "e-icons e-icon-check" : "e-icons e-excl-filter-icon e-emptyicon",
                            Items = _textFilterSubMenuItems
                        });
                    
                    break;
            }

            // Returns the same list instance that was just cleared and refilled, so callers hold a
            // live reference rather than a snapshot.
            return _contextMenuItems;
        }

        /// <summary>
        /// Initializes the filter dropdown data.
        /// This method sets up the text and numeric operator options for filter operations.
        /// </summary>
        private void InitializeFilterDropdownData()
        {
            // The order sets the positions stored by the change handlers and used as the dropdown
            // Index. The Value strings must match the menu item Ids, because the markup looks up
            // the selected Id here by Value.
            _numericOperatorOptions = new List<Operator>
            {
                new Operator { Value = "Equal", Text = _localizer!.GetText(SpreadsheetLocaleKeys.Equal) },
                new Operator { Value = "NotEqual", Text = _localizer!.GetText(SpreadsheetLocaleKeys.NotEqual) },
                new Operator { Value = "Greater", Text = _localizer!.GetText(SpreadsheetLocaleKeys.GreaterThan) },
                new Operator { Value = "GreaterOrEqual", Text = _localizer!.GetText(SpreadsheetLocaleKeys.GreaterThanOrEqual) },
                new Operator { Value = "Less", Text = _localizer!.GetText(SpreadsheetLocaleKeys.LessThan) },
                new Operator { Value = "LessOrEqual", Text = _localizer!.GetText(SpreadsheetLocaleKeys.LessThanOrEqual) }
            };

            // The text list has no Greater or Less entries, and it adds the negated starts-with
            // and ends-with operators, which the text submenu does not offer directly.
            _textOperatorOptions = new List<Operator>
            {
                new Operator { Value = "StartsWith", Text = _localizer!.GetText(SpreadsheetLocaleKeys.StartsWith) },
                new Operator { Value = "DoesNotStartWith", Text = _localizer!.GetText(SpreadsheetLocaleKeys.DoesNotStartWith) },
                new Operator { Value = "EndsWith", Text = _localizer!.GetText(SpreadsheetLocaleKeys.EndsWith) },
                new Operator { Value = "DoesNotEndWith", Text = _localizer!.GetText(SpreadsheetLocaleKeys.DoesNotEndWith) },
                new Operator { Value = "Contains", Text = _localizer!.GetText(SpreadsheetLocaleKeys.Contains) },
                new Operator { Value = "DoesNotContain", Text = _localizer!.GetText(SpreadsheetLocaleKeys.DoesNotContain) },
                new Operator { Value = "Equal", Text = _localizer!.GetText(SpreadsheetLocaleKeys.Equal) },
                new Operator { Value = "NotEqual", Text = _localizer!.GetText(SpreadsheetLocaleKeys.NotEqual) }
            };
        }

        /// <summary>
        /// Attempts to convert the filter value to the specified target type.
        /// Handles date conversion from serial number to DateTime.
        /// </summary>
        /// <param name="value">The filter value to convert.</param>
        /// <param name="targetType">The type to convert the value to.</param>
        /// <returns>The converted value if successful, otherwise the original value.</returns>
        private object? ConvertFilterValueToTargetType(object? value, Type targetType)
        {
            // A null value, a missing target type, or a value already of the target type is
            // returned unchanged.
            if (value == null || targetType == null || value.GetType() == targetType)
            {
                return value;
            }

            try
            {
                // Only DateTime targets are converted.
                if (targetType == typeof(DateTime))
                {
                    if (value is string strValue)
                    {
                        // Parses with the current culture. Text that does not parse falls through
                        // and the original string is returned.
                        if (DateTime.TryParse(strValue, out DateTime dateTime))
                        {
                            return dateTime;
                        }
                    }
                    else if (value is double doubleValue)
                    {
                        // Treats a double as an OLE Automation date serial: the whole part counts
                        // days and the fraction is the time of day, so a value ending in .5 lands
                        // on noon. DateTime.FromOADate throws for serials outside its range, which
                        // the catch below handles.
                        return DateTime.FromOADate(doubleValue);
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is written to the console and reported through the spreadsheet's
                // action-failure path, then rethrown with its stack intact, so the caller still
                // fails.
                Console.WriteLine($"Error converting filter value '{value}' to type '{targetType.Name}': {ex.Message}");
                Parent!.TriggerActionFailure(ex, "Filter");
                throw;
            }

            // Any other target type or value kind is returned unchanged.
            return value;
        }

        /// <summary>
        /// Converts filter values to a nullable DateTime.
        /// Returns the DateTime filter value, or the date picker value when no filter value is set.
        /// </summary>
        /// <param name="filterValue">The filter value to convert.</param>
        /// <param name="datePickerValue">The DateTime value from the date picker control.</param>
        /// <returns>A nullable DateTime representation of the input value, or null if conversion is not possible.</returns>
        private static DateTime? GetNullableDateTimeValue(object? filterValue, DateTime? datePickerValue = null)
        {
            // With no filter value, the picker's own current value is kept, so a re-render does
            // not clear a date the user has picked.
            if (filterValue == null)
            {
                if (datePickerValue.HasValue && datePickerValue.HasValue)
                {
                    return datePickerValue.GetValueOrDefault();
                }
    
                return null;
            }

            // A DateTime is returned as is. Strings and numbers give null, which leaves the picker
            // empty so the Created handlers can write the raw text into it.
            if (filterValue is DateTime dateTimeValue)
            {
                return dateTimeValue;
            }

            return null;
        }

        /// <summary>
        /// Handles the Created event of the first filter DatePicker.
        /// Sets the initial text of the DatePicker when the filter value is not a date.
        /// </summary>
        private async Task OnFirsDatePickerCreated()
        {
            // Runs when the picker is created and writes a prefilled value that the picker cannot
            // hold, such as unparsed text, straight into its input through JavaScript.
            if (_firstFilterConditionValue != null)
            {
                var dateValue = GetNullableDateTimeValue(_firstFilterConditionValue);
                // A DateTime prefill is already shown through the picker's Value binding, so only
                // non-date values with text are written.
                if (!dateValue.HasValue && !string.IsNullOrEmpty(_firstFilterConditionValue.ToString()))
                {
                    // This element id has to match the ID given to the first SfDatePicker in the
                    // markup.
                    string datePickerId = this.Column.Field + "-xlfl-frstvalue";
                    await this.Parent!.InvokeMethod("sfBlazor.Spreadsheet.setDateTimeInputText", datePickerId, _firstFilterConditionValue.ToString()!).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Handles the Created event of the second filter DatePicker.
        /// Sets the initial text of the DatePicker when the filter value is not a date.
        /// </summary>
        private async Task OnSecondDatePickerCreated()
        {
            // Same as OnFirsDatePickerCreated, but for the second date picker.
            if (_secondFilterConditionValue != null)
            {
                var dateValue = GetNullableDateTimeValue(_secondFilterConditionValue);
                if (!dateValue.HasValue && !string.IsNullOrEmpty(_secondFilterConditionValue.ToString()))
                {
                    // This element id has to match the ID given to the second SfDatePicker in the
                    // markup.
                    string datePickerId = this.Column.Field + "-xlfl-secondvalue";
                    await this.Parent!.InvokeMethod("sfBlazor.Spreadsheet.setDateTimeInputText", datePickerId, _secondFilterConditionValue.ToString()!).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Gets unique column values for autocomplete data source.
        /// </summary>
        private List<string> GetUniqueColumnTextValues()
        {
            // Returns an empty list when the filter module has no unique values.
            if (Parent!.FilterModule._uniqueColumnValues == null || Parent!.FilterModule._uniqueColumnValues.Count == 0)
            {
                return new List<string>();
            }

            // Null entries are dropped and the rest turned into text before Distinct, so the
            // string "5" and the double 5 both become "5" and collapse into one entry. Distinct
            // uses the default case-sensitive string comparison, so "Abc" and "abc" both remain.
            return Parent!.FilterModule._uniqueColumnValues
                .Where(value => value != null)
                .Select(value => value!.ToString()!)
                .Distinct()
                .ToList();
        }

        /// <summary>
        /// Disposes all child Blazor components and clears field lists to release resources.
        /// </summary>
        public void Dispose()
        {
            // Follows the standard dispose pattern: the managed cleanup happens in Dispose(true),
            // and finalization is suppressed.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes Blazor child components and clears field lists if disposing is true.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // With disposing false, nothing is released.
            if (disposing)
            {
                // Releases every child component the markup may have created, then empties the
                // lists and drops the cached values.
                _customFilterDialog?.Dispose();
                _customFilterDialog = null;
                _contextMenu?.Dispose();
                _contextMenu = null;
                _firstTextOperatorDropdownRef?.Dispose();
                _secondTextOperatorDropdownRef?.Dispose();
                _firstNumericOperatorDropdownRef?.Dispose();
                _secondNumericOperatorDropdownRef?.Dispose();
                _firstTextBox?.Dispose();
                _secondTextBox?.Dispose();
                _firstDateFilterPicker?.Dispose();
                _secondDateFilterPicker?.Dispose();
                _firstStringAutoComplete?.Dispose();
                _secondStringAutoComplete?.Dispose();
                _matchCaseCheckboxRef?.Dispose();
                // The lists are emptied with null-conditional calls because
                // _numericOperatorOptions and _textOperatorOptions are declared non-null but are
                // only filled during initialization.
                _contextMenuItems?.Clear();
                _numberFilterSubMenuItems?.Clear();
                _textFilterSubMenuItems?.Clear();
                _dateTimeFilterSubMenuItems?.Clear();
                _initialContextMenuItems?.Clear();
                _numericOperatorOptions?.Clear();
                _textOperatorOptions?.Clear();
                _spreadsheetDialogCssClass?.Clear();
                // Dropping the cached type and values means nothing left over from this column is
                // shown if the instance is rendered again.
                _highestDataType = null;
                _firstFilterConditionValue = null;
                _secondFilterConditionValue = null;
                _filterConditionLogic = null;
                _firstDateFilterInputValue = null;
                _secondDateFilterInputValue = null;
            }
        }
    }
}
