/*
 * Shows and fills the suggestion popup of the cell editor. The parent spreadsheet's event
 * aggregator calls OnShowFormulaSuggestions with the typed text or null, and
 * OnShowNameRangeSuggestions with the formula text being typed. Each handler rebuilds
 * _filteredFormulas, which BuildRenderTree binds as the dropdown's data source, and then opens,
 * keeps or hides the popup. Built-in function names are read once from the active worksheet's
 * calculation engine and paired with localized descriptions; named ranges are re-added on each
 * call, limited to workbook scope or the active sheet. _canShowDropdown lets the popup be shown
 * only once per opening, _isSelectionInProgress stops a close caused by a pick from resetting that
 * flag, and a pick writes the built formula text into the active cell's editor through script
 * calls and a CellValueChanged notification.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.XlsIO;
using System.Threading.Tasks;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// Represents a formula list view
    /// </summary>
    public class FormulaListView : ComponentBase, IDisposable
    {
        /// <summary>
        /// Represents the cascading parameter to get the parent spreadsheet component.
        /// </summary>
        [CascadingParameter]
        private SfSpreadsheet _parent { get; set; }

        /// <summary>
        /// The filter text for formulas
        /// </summary>
        private string _filterText { get; set; } = string.Empty;

        /// <summary>
        /// All available formulas
        /// </summary>
        private List<FormulaItem> _allFormulas { get; set; } = new List<FormulaItem>();

        /// <summary>
        /// Filtered formulas based on user input
        /// </summary>
        private List<FormulaItem> _filteredFormulas { get; set; } = new List<FormulaItem>();

        /// <summary>
        /// List of named ranges available in the spreadsheet.
        /// </summary>
        private List<FormulaItem> _namedRange { get; set; } = new List<FormulaItem>();

        /// <summary>
        /// The dropdown list component for formulas
        /// </summary>
        private SfDropDownList<string, FormulaItem> DDLObj;
        /// <summary>
        /// Holds the calculation engine's library functions as fetched in LoadAllFormulas, and the
        /// string form of each key becomes a built-in entry's name. It starts empty, is replaced on
        /// the first successful load, and is cleared and set to null in Dispose.
        /// </summary>
        private Dictionary<object, object> _libraryFunctions = new Dictionary<object, object>();

        /// <summary>
        /// The named range formula being processed
        /// </summary>
        private (string FormulaName, string Arguments, string LastArg) _nameRangeFormula = (string.Empty, string.Empty, string.Empty);

        /// <summary>
        /// Flag to control dropdown visibility during formula insertion
        /// </summary>
        private bool _canShowDropdown = true;

        /// <summary>
        /// Tracks if the dropdown is being closed due to selection vs manual closure
        /// </summary>
        private bool _isSelectionInProgress = false;

        /// <summary>
        /// Represents the localizer for localizing text in this component
        /// </summary>
        private ISyncfusionStringLocalizer Localizer;

        /// <summary>
        /// Renders the formula suggestions dropdown.
        /// </summary>
        /// <param name="builder">The render tree builder.</param>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are constant literals so that Blazor's diffing can match each frame
            // to the same source position on every render. The dropdown's value type is string and
            // its items are FormulaItem.
            builder.OpenComponent<SfDropDownList<string, FormulaItem>>(0);
            // The current _filteredFormulas is passed on every render. The suggestion handlers
            // reassign or clear that list and then request a render, so the dropdown receives the
            // new contents.
            builder.AddAttribute(1, "DataSource", (IEnumerable<FormulaItem>)_filteredFormulas);
            // The dropdown's class list carries "e-hide" alongside the suggestion classes. In this
            // component the popup is opened and closed only from code, through ShowPopupAsync and
            // HidePopupAsync on DDLObj.
            builder.AddAttribute(2, "CssClass", "e-hide sf-spreadsheet formula-suggestions-container");
            builder.AddAttribute(3, "PopupHeight", "300px");
            // Device mode narrows the popup to 130px, and the item template below leaves out the
            // description in that mode so only the name is shown.
            builder.AddAttribute(4, "PopupWidth", _parent.IsDeviceMode ? "130px" : "340px");
            // Field settings, the item template and the event bindings reach the dropdown as child
            // components placed inside its ChildContent fragment.
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(childBuilder =>
            {
                // The field settings component tells the dropdown which FormulaItem property
                // supplies each entry's value.
                childBuilder.OpenComponent<DropDownListFieldSettings>(6);
                // Maps the value field to FormulaItem.Name, so the dropdown's selected value is
                // the entry's name string.
                childBuilder.AddAttribute(7, "Value", "Name");
                childBuilder.CloseComponent();

                // Each entry is rendered as a div holding its name and, outside device mode, its
                // description. The title attribute repeats the name as the element's tooltip text.
                RenderFragment<FormulaItem> itemTemplate = item => itemBuilder =>
                {
                    // The item template uses its own sequence numbers, 11 to 19, because it is a
                    // separate render fragment from the child content around it.
                    itemBuilder.OpenElement(11, "div");
                    itemBuilder.AddAttribute(12, "class", "formula-item");
                    itemBuilder.AddAttribute(13, "title", item.Name);
                    itemBuilder.OpenElement(14, "span");
                    itemBuilder.AddAttribute(15, "class", "formula-name");
                    itemBuilder.AddContent(16, item.Name);
                    itemBuilder.CloseElement();
                    // IsDeviceMode is read at render time, so whether the description column
                    // appears follows the parent's mode at the moment of each render.
                    if (!_parent.IsDeviceMode)
                    {
                        // The description is a range reference for named ranges and localized help
                        // text for built-in functions, as set when the entries are created.
                        itemBuilder.OpenElement(17, "span");
                        itemBuilder.AddAttribute(18, "class", "e-formula-description");
                        itemBuilder.AddContent(19, item.Description);
                        itemBuilder.CloseElement();
                    }
                    itemBuilder.CloseElement();
                };

                // Registers the item template so that the dropdown renders each FormulaItem with
                // it instead of its default text.
                childBuilder.OpenComponent<DropDownListTemplates<FormulaItem>>(9);
                childBuilder.AddAttribute(10, "ItemTemplate", itemTemplate);
                childBuilder.CloseComponent();

                // Opened places the popup beside the editor, OnValueSelect writes the pick into
                // the cell, and Closed resets the visibility flags. Each callback is created with
                // this component as receiver, so Blazor re-renders this component after the
                // callback runs.
                childBuilder.OpenComponent<DropDownListEvents<string, FormulaItem>>(21);
                childBuilder.AddAttribute(22, "Opened", EventCallback.Factory.Create<PopupEventArgs>(this, OnDropdownOpened));
                childBuilder.AddAttribute(23, "OnValueSelect", EventCallback.Factory.Create<SelectEventArgs<FormulaItem>>(this, OnFormulaSelected));
                childBuilder.AddAttribute(24, "Closed", EventCallback.Factory.Create<ClosedEventArgs>(this, OnDropdownClosed));
                childBuilder.CloseComponent();
            }));
            // Stores the rendered dropdown in DDLObj once it exists. The suggestion handlers call
            // ShowPopupAsync and HidePopupAsync on it, so they depend on this component having
            // rendered at least once.
            builder.AddComponentReferenceCapture(25, component => DDLObj = (SfDropDownList<string, FormulaItem>)component);
            // Closes the dropdown component that was opened at sequence 0; the reference capture
            // must come before this close to belong to the dropdown.
            builder.CloseComponent();
        }

        /// <inheritdoc/>
        protected override void OnInitialized()
        {
            // Subscribes the two suggestion handlers to events raised through the parent's
            // aggregator. Dispose removes these same two delegates.
            _parent.EventAggregator.Add("ShowFormulaSuggestions", OnShowFormulaSuggestions);
            _parent.EventAggregator.Add("ShowNameRangeSuggestions", OnShowNameRangeSuggestions);
            // GetFormulaDescription reads this localizer while LoadAllFormulas builds the built-in
            // entries, so the load depends on initialization having run first.
            Localizer = _parent.Localizer;
        }

        /// <summary>
        /// Loads all available formulas from the XLS engine and combines them with named ranges.
        /// </summary>
        private void LoadAllFormulas()
        {
            // Without a loaded workbook nothing is fetched or rebuilt, and the caller goes on to
            // filter whatever lists earlier calls left behind.
            if (_parent.ExcelLibrary == null)
            {
                // An early return here also skips the named-range refresh below, since both need
                // the workbook.
                return;
            }

            // Built-in functions are fetched only while the list is empty, which normally means
            // once per component. Named ranges added at the end of an earlier call also keep the
            // count above zero.
            if (_allFormulas.Count() == 0)
            {
                // The function list is taken from the worksheet that is active at the time of the
                // first load.
                IWorksheet sheet = _parent.ExcelLibrary.GetActiveWorksheet();
                // Sheet calculation is switched on before the read, so that CalcEngine is set up
                // before its LibraryFunctions are read.
                sheet.EnableSheetCalculations();

                // Fetch built-in formulas
                _libraryFunctions = (Dictionary<object, object>)sheet.CalcEngine.LibraryFunctions ?? new Dictionary<object, object>();

                // Every library function becomes one entry flagged IsFormula, with its description
                // looked up by name. The entries keep the dictionary's enumeration order.
                foreach (var formula in _libraryFunctions)
                {
                    // GetFormulaDescription rebuilds its whole lookup table on each call, so this
                    // loop repeats that work once for every library function.
                    _allFormulas.Add(new FormulaItem
                    {
                        Name = formula.Key.ToString(),
                        Description = GetFormulaDescription(formula.Key.ToString()),
                        IsFormula = true
                    });
                }
                // When the workbook's calculation mode is Manual, sheet calculation is switched
                // back off after the read. In any other mode it stays enabled.
                if (sheet.Workbook.CalculationOptions.CalculationMode == ExcelCalculationMode.Manual)
                {
                    sheet.DisableSheetCalculations();
                }
            }

            // The field is set to null only in Dispose, so outside of disposal this branch always
            // runs.
            if (_libraryFunctions != null)
            {
                // Copies _allFormulas with names starting with "_" moved to the end and the rest
                // in alphabetical order; for "_X", "SUM" and "ABS" the result is ABS, SUM, _X. At
                // this point _allFormulas still holds any named ranges from the previous call,
                // because they are swapped out below. OnShowFormulaSuggestions then replaces this
                // list through FilterFormulas right away.
                _filteredFormulas = new List<FormulaItem>(_allFormulas.OrderBy(f => f.Name.StartsWith("_") ? 1 : 0).ThenBy(f => f.Name).ToList());
            }

            // Add named ranges to formulas
            if (_parent.NamedRanges.Count > 0)
            {
                // Remove only non-formula items to retain built-in formulas
                _allFormulas.RemoveAll(a => !a.IsFormula);
                // This block runs only when the parent has at least one named range. With none,
                // the removal above is skipped as well, and named-range entries from an earlier
                // call remain in _allFormulas.
                for (int i = 0; i < _parent.NamedRanges.Count; i++)
                {
                    // After the removal, the only non-formula items are the ones added earlier in
                    // this loop, so this skips a later named range whose name repeats one already
                    // added. A name equal to a built-in function is still added, because the check
                    // ignores formula entries.
                    if (!_allFormulas.Any(x => x.Name == _parent.NamedRanges[i].Name && !x.IsFormula))
                    {
                        // Only ranges scoped to the whole workbook, or whose scope exactly equals
                        // the active sheet's name, are listed. A range scoped to "Sheet2" while
                        // "Sheet1" is active is left out.
                        if (_parent.NamedRanges[i].Scope == "Workbook" || _parent.NamedRanges[i].Scope == _parent.Spreadsheets[_parent.ActiveSheet]!.Name)
                        {
                            // Named ranges use their range reference as the description and are
                            // flagged non-formula, which makes OnFormulaSelected insert them
                            // without an opening parenthesis.
                            _allFormulas.Add(new FormulaItem
                            {
                                Name = _parent.NamedRanges[i].Name,
                                Description = _parent.NamedRanges[i].Range,
                                IsFormula = false
                            });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shows formula suggestions based on the provided filter text
        /// </summary>
        /// <param name="filterText">The filter text</param>
        private async void OnShowFormulaSuggestions(object filterText)
        {
            // The list is refreshed on every call, so the named-range entries follow the active
            // sheet and the parent's current named ranges.
            LoadAllFormulas();
            // A string starts a filter pass, null hides the popup further below, and any other
            // object only triggers the load above.
            if (filterText is string filter)
            {
                // Drops the first character and lowercases the rest with the current culture, so
                // "=Su" becomes the filter "su". An empty string would make Substring(1) throw, so
                // callers must pass at least one character.
                string filterTexts = filter.Substring(1).ToLower(System.Globalization.CultureInfo.CurrentCulture);
                // FilterFormulas reads the filter from this field rather than from a parameter, so
                // the value must be stored before that call.
                _filterText = filterTexts;

                // Overwrites _filteredFormulas with the entries of _allFormulas that match the
                // stored filter.
                FilterFormulas();

                // A bare "=" or a filter that matches nothing hides the popup and re-arms
                // _canShowDropdown, so that the next match can open it again.
                if (string.IsNullOrEmpty(filterTexts) || _filteredFormulas.Count == 0)
                {
                    await DDLObj.HidePopupAsync();
                    // Re-arming here is needed because the open branch below runs only while this
                    // flag is true.
                    _canShowDropdown = true;
                    // The edit controller's visibility flag is kept in step with the popup here
                    // and in every other show and hide path.
                    _parent.EditController.IsFormulaSuggestionsVisible = false;
                }

                // The popup is opened only when it is not already shown. While it stays open,
                // later keystrokes skip this block and only re-render and reposition below.
                if (_canShowDropdown && _filteredFormulas.Count > 0 && !string.IsNullOrEmpty(filterTexts))
                {
                    // The popup opens only after FilterFormulas has produced a non-empty list.
                    await DDLObj.ShowPopupAsync();
                    // Cleared so that later calls do not call ShowPopupAsync again while the popup
                    // is open. Hiding or closing the popup sets it back to true.
                    _canShowDropdown = false;
                    _parent.EditController.IsFormulaSuggestionsVisible = true;
                }

                // Re-renders this component so that the dropdown receives the newly filtered data
                // source.
                await InvokeAsync(StateHasChanged);
                // Asks the script side to position the suggestion popup once the render request
                // has been made. This runs on every string call, including the one that has just
                // hidden the popup.
                await _parent.InvokeMethod("sfBlazor.Spreadsheet.positionFormulaSuggestions", _parent.DataId, true);
            }

            // Null closes the suggestions and re-arms the flag. Unlike HideDropdownAndReset, this
            // path leaves the lists untouched.
            if (filterText == null)
            {
                // Hides the popup without a re-render, since the lists do not change in this path.
                await DDLObj.HidePopupAsync();
                _canShowDropdown = true;
                _parent.EditController.IsFormulaSuggestionsVisible = false;
            }
        }

        /// <summary>
        /// Filters formulas based on the current filter text
        /// </summary>
        private void FilterFormulas()
        {
            // An empty filter keeps every entry, built-in functions and named ranges alike, in
            // _allFormulas order.
            if (string.IsNullOrEmpty(_filterText))
            {
                // Returns a copy so that later changes to _filteredFormulas, such as clearing it,
                // leave _allFormulas untouched.
                _filteredFormulas = _allFormulas.ToList();
                // The early return skips the prefix filtering below.
                return;
            }

            // Keeps the entries whose lowercased name starts with the lowercased filter; with
            // "av", AVERAGE, AVEDEV and AVERAGEIF match while ABS does not. The result follows
            // _allFormulas order, not the sorted order built in LoadAllFormulas.
            _filteredFormulas = _allFormulas
                .Where(f => f.Name.ToLower().StartsWith(_filterText.ToLower()))
                .ToList();
        }

        /// <summary>
        /// Handles formula selection from dropdown
        /// </summary>
        /// <param name="args">The select event arguments</param>
        private async Task OnFormulaSelected(SelectEventArgs<FormulaItem> args)
        {
            // The finally block clears _isSelectionInProgress and re-renders even when one of the
            // script calls fails.
            try
            {
                // Set before any await, so that a Closed event raised while the pick is being
                // applied leaves _canShowDropdown alone.
                _isSelectionInProgress = true;
                // A built-in function becomes its name after "=" plus an opening parenthesis, so
                // picking SUM gives "=SUM(". A named range called Sales gives "=Sales".
                string formulaName = args.ItemData.IsFormula ? ("=" + args.ItemData.Name + "(") : "=" + args.ItemData.Name;
                // When a named range is picked while _nameRangeFormula holds a function name
                // parsed by OnShowNameRangeSuggestions, the range is added as that function's next
                // argument instead.
                if (!args.ItemData.IsFormula && _nameRangeFormula.FormulaName != null && _nameRangeFormula.FormulaName != "")
                {
                    // FormulaName already begins with "=". With ("=SUM", "A1", "Sa") and Sales
                    // picked, the text is "=SUM(A1, Sales"; with empty Arguments it is
                    // "=SUM(Sales". No closing parenthesis is added.
                    formulaName = _nameRangeFormula.FormulaName + "(" + (_nameRangeFormula.Arguments == "" ? args.ItemData.Name : _nameRangeFormula.Arguments + ", " + args.ItemData.Name);
                }
                // The active cell address tells the editor refresh which cell receives the text.
                string ranges = _parent.GetActiveSheet().ActiveCell;
                // Calls the script function isFormulaNotComplete with false before the editor is
                // refreshed with the new text.
                await _parent.InvokeMethod("sfBlazor.Spreadsheet.isFormulaNotComplete", _parent.DataId, false);
                // Passes the editor name, the active cell address and the built formula text to
                // the script refreshEditor call, along with the fixed flags shown.
                await _parent.InvokeMethod("sfBlazor.Spreadsheet.refreshEditor", _parent.DataId, "spreadsheet_edit", null, false, ranges, true, formulaName, true);
                // Subscribers to CellValueChanged receive the same text that was passed to the
                // editor refresh.
                _parent.EventAggregator.Notify("CellValueChanged", formulaName);
                // Called with false after the value notification has gone out.
                _parent.EditController.RibbonAndFooterStatechange(false);
                // Re-armed so that the next matching input can open the popup again. This runs
                // only when every call above has succeeded.
                _canShowDropdown = true;
            }
            finally
            {
                // Cleared only after the awaited calls, so any close that happened during them has
                // already skipped resetting _canShowDropdown.
                _isSelectionInProgress = false;
                // Re-renders through InvokeAsync so the render runs on the component's dispatcher
                // after the script calls.
                await InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Shows named range suggestions when typing "=name" pattern
        /// </summary>
        /// <param name="rangeText">The typed text after "="</param>
        private async void OnShowNameRangeSuggestions(object rangeText)
        {
            // Early validation
            if (_parent?.NamedRanges == null || _parent.NamedRanges.Count == 0)
            {
                // With no named ranges there is nothing to suggest, so the popup closes and the
                // list is emptied.
                await HideDropdownAndReset();
                // The early return also leaves _nameRangeFormula as it was from the previous call.
                return;
            }

            // Any exception from parsing, filtering or the popup calls is caught below, so this
            // async void handler reports it instead of letting it escape.
            try
            {
                // A null argument is parsed as empty text, which yields three empty parts.
                _nameRangeFormula = ParseFormula(rangeText?.ToString() ?? string.Empty);
                // Only the argument currently being typed filters the ranges; for "=SUM(A1,Sa"
                // that argument is "Sa".
                string filterText = _nameRangeFormula.LastArg ?? string.Empty;

                // Handle closing parenthesis scenario
                if (rangeText?.ToString()?.EndsWith(')') == true)
                {
                    // A trailing ")" means the call is closed, so the parsed state is dropped and
                    // the popup closes. A later pick then acts as a plain named-range insert.
                    _nameRangeFormula = (string.Empty, string.Empty, string.Empty);
                    // Returns before filtering, so the ranges are not matched against the last
                    // argument of a closed call.
                    await HideDropdownAndReset();
                    return;
                }

                // _filterText is updated here, but the query below reads the local filterText.
                _filterText = filterText;
                // A null sheet entry gives an empty name, which matches no sheet-scoped range and
                // leaves only workbook-scoped ones.
                string currentSheetName = _parent.Spreadsheets?[_parent.ActiveSheet]?.Name ?? string.Empty;

                // Built from the parent's named ranges rather than _allFormulas, so built-in
                // functions never appear here. The prefix test ignores case and the result is
                // ordered by name; with Sales, Tax and sample in scope and the filter "sa", Sales
                // and sample are listed.
                _filteredFormulas = _parent.NamedRanges
                    .Where(nr => IsNamedRangeInScope(nr, currentSheetName))
                    .Where(nr => string.IsNullOrEmpty(filterText) || nr.Name.StartsWith(filterText, StringComparison.OrdinalIgnoreCase))
                    .Select(nr => new FormulaItem { Name = nr.Name, Description = nr.Range, IsFormula = false })
                    .OrderBy(item => item.Name)
                    .ToList();
                // Chooses between opening, keeping or hiding the popup for the new list.
                await HandleDropdownVisibility(filterText);
            }
            catch (Exception ex)
            {
                // Failures are reported through the parent's action-failure path with this
                // component's name, and the popup is then closed so no outdated list stays
                // visible.
                _parent.TriggerActionFailure(ex, nameof(FormulaListView));
                await HideDropdownAndReset();
            }
        }

        /// <summary>
        /// Checks if a named range is in the current scope (workbook or current sheet)
        /// </summary>
        /// <param name="namedRange">The named range to check</param>
        /// <param name="currentSheetName">Current active sheet name</param>
        /// <returns>True if named range is in scope</returns>
        private bool IsNamedRangeInScope(dynamic namedRange, string currentSheetName)
        {
            // Scope is compared as a string, so matches are exact and case-sensitive: workbook
            // scope is the literal "Workbook", and sheet scope must equal the active sheet's name.
            // The parameter is dynamic, so Scope is looked up at run time.
            return namedRange.Scope == "Workbook" || namedRange.Scope == currentSheetName;
        }

        /// <summary>
        /// Handles dropdown visibility based on filtered results
        /// </summary>
        /// <param name="filterText">The filter text</param>
        private async Task HandleDropdownVisibility(string filterText)
        {
            // An empty argument or no match hides the popup and clears the list, rather than
            // listing every range in scope.
            if (string.IsNullOrEmpty(filterText) || _filteredFormulas.Count == 0)
            {
                // Also re-arms _canShowDropdown, so the next non-empty match reopens the popup.
                await HideDropdownAndReset();
                return;
            }

            // Only the first matching call opens and positions the popup. While it stays open,
            // this method only re-renders so the dropdown receives the new list.
            if (_canShowDropdown)
            {
                // The list was already assigned by the caller, so the popup opens with the
                // filtered ranges.
                await DDLObj.ShowPopupAsync();
                // Blocks repeated ShowPopupAsync calls until the popup is hidden or closed.
                _canShowDropdown = false;
                _parent.EditController.IsFormulaSuggestionsVisible = true;
                // The render request comes before positioning, the same order the formula path
                // uses.
                await InvokeAsync(StateHasChanged);
                // Positions the popup through the same script call that the formula path uses.
                await _parent.InvokeMethod("sfBlazor.Spreadsheet.positionFormulaSuggestions", _parent.DataId, true);
            }
            else
            {
                await InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Hides dropdown and resets to initial state
        /// </summary>
        private async Task HideDropdownAndReset()
        {
            // Every named-range hide path goes through here: it closes the popup, re-arms
            // _canShowDropdown, clears the edit controller's flag and empties the list.
            await DDLObj.HidePopupAsync();
            _canShowDropdown = true;
            _parent.EditController.IsFormulaSuggestionsVisible = false;
            // Clears the list in place, so the render requested next passes an empty list to the
            // dropdown.
            _filteredFormulas.Clear();
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Parses the formula and returns a tuple with formula name, arguments, and last argument
        /// </summary>
        /// <param name="input">The formula input string</param>
        /// <returns>Tuple containing (formula name, arguments, last argument)</returns>
        private static (string Formula, string Args, string LastArg) ParseFormula(string input)
        {
            // Splits typed formula text into the function name including its "=", the arguments
            // before the last comma, and the argument after that comma.
            string FormulaName = string.Empty;
            string Args = string.Empty;
            string LastArg = string.Empty;

            // Text that does not start with "=", or that is null or empty, yields three empty
            // strings.
            if (string.IsNullOrEmpty(input) || !input.StartsWith("="))
            {
                return (FormulaName, Args, LastArg);
            }

            // Find the first opening parenthesis
            int firstParenIndex = input.IndexOf('(');

            // Without "(" the whole input, "=" included, is taken as the name and no arguments are
            // returned, so "=Sa" gives ("=Sa", "", "").
            if (firstParenIndex == -1)
            {
                // No parentheses found, entire string is formula name
                FormulaName = input;
                // OnFormulaSelected then treats the name as a function to extend, since
                // FormulaName is not empty.
                return (FormulaName, Args, LastArg);
            }

            // Extract formula name (everything before first parenthesis)
            FormulaName = input.Substring(0, firstParenIndex);

            // Extract arguments section (everything after first parenthesis)
            string argumentsSection = input.Substring(firstParenIndex + 1);

            // Parse arguments if there are any
            if (!string.IsNullOrEmpty(argumentsSection))
            {
                // Find the last comma to get the last argument
                int lastCommaIndex = argumentsSection.LastIndexOf(',');

                // The last comma separates the finished arguments from the one being typed:
                // "=SUM(A1, B2,Sa" gives FormulaName "=SUM", Args "A1, B2" and LastArg "Sa". Only
                // the position of the last comma matters, including commas inside nested calls.
                if (lastCommaIndex != -1)
                {
                    // Get all arguments before the last comma
                    Args = argumentsSection.Substring(0, lastCommaIndex).Trim();

                    // Get the last argument after the last comma
                    LastArg = argumentsSection.Substring(lastCommaIndex + 1).Trim();
                }
                else
                {
                    // No commas found, everything after ( is the last argument
                    LastArg = argumentsSection.Trim();
                }
            }

            // The name is cut at the first "(" only, so "=IF(SUM(A" returns ("=IF", "", "SUM(A"),
            // and "=SUM(" returns ("=SUM", "", "").
            return (FormulaName, Args, LastArg);
        }

        /// <summary>
        /// Updates the suggestion state when the dropdown closes.
        /// </summary>
        /// <param name="args">Closed event arguments.</param>
        private void OnDropdownClosed(ClosedEventArgs args)
        {
            // Any close, whether caused by a pick, by the user or by code, clears the edit
            // controller's visibility flag.
            _parent.EditController.IsFormulaSuggestionsVisible = false;
            // A close during a pick leaves _canShowDropdown for OnFormulaSelected to reset when it
            // finishes. Any other close re-arms it, so that the next match can open the popup.
            if (!_isSelectionInProgress)
            {
                // Without this, a popup closed by the user would stay blocked, because both show
                // paths require the flag to be true.
                _canShowDropdown = true;
            }
            // The render is queued without being awaited, since this handler is synchronous.
            InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Sets formula suggestions popup position on dropdown open.
        /// </summary>
        /// <param name="args">Popup event arguments.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        private async Task OnDropdownOpened(PopupEventArgs args)
        {
            // Asks the script side for the popup position; element 0 is used as the vertical
            // offset and element 1 as the horizontal offset.
            object[] position = await _parent.InvokeMethod<object[]>("sfBlazor.Spreadsheet.getFormulaPosition", false, _parent.DataId);
            // Each element is converted to int through its string form. A null or non-numeric
            // element makes int.Parse throw, and an array shorter than two elements throws when
            // indexed.
            args.Popup.OffsetX = int.Parse(position[1]?.ToString());
            args.Popup.OffsetY = int.Parse(position[0]?.ToString());
        }

        /// <summary>
        /// Gets the description for a formula
        /// </summary>
        /// <param name="formulaName">The name of the formula</param>
        /// <returns>The formula description</returns>
        private string GetFormulaDescription(string formulaName)
        {
            // Maps built-in function names to localized descriptions, matching names exactly and
            // case-sensitively. The table is built on every call, so each call makes one localizer
            // lookup per entry.
            var descriptions = new Dictionary<string, string>
            {
                { "ABS", Localizer.GetText(SpreadsheetLocaleKeys.ABS) },
                { "ACOS", Localizer.GetText(SpreadsheetLocaleKeys.ACOS) },
                { "ACOSH", Localizer.GetText(SpreadsheetLocaleKeys.ACOSH) },
                { "ADDRESS", Localizer.GetText(SpreadsheetLocaleKeys.ADDRESS) },
                { "AND", Localizer.GetText(SpreadsheetLocaleKeys.ANDFormula) },
                { "AREAS", Localizer.GetText(SpreadsheetLocaleKeys.AREAS) },
                { "ARRAYTOTEXT", Localizer.GetText(SpreadsheetLocaleKeys.ARRAYTOTEXT) },
                { "ASC", Localizer.GetText(SpreadsheetLocaleKeys.ASC) },
                { "ASIN", Localizer.GetText(SpreadsheetLocaleKeys.ASIN) },
                { "ASINH", Localizer.GetText(SpreadsheetLocaleKeys.ASINH) },
                { "ATAN", Localizer.GetText(SpreadsheetLocaleKeys.ATAN) },
                { "ATAN2", Localizer.GetText(SpreadsheetLocaleKeys.ATAN2) },
                { "ATANH", Localizer.GetText(SpreadsheetLocaleKeys.ATANH) },
                { "AVEDEV", Localizer.GetText(SpreadsheetLocaleKeys.AVEDEV) },
                { "AVERAGE", Localizer.GetText(SpreadsheetLocaleKeys.AVERAGE) },
                { "AVERAGEA", Localizer.GetText(SpreadsheetLocaleKeys.AVERAGEA) },
                { "AVERAGEIF", Localizer.GetText(SpreadsheetLocaleKeys.AVERAGEIF) },
                { "AVERAGEIFS", Localizer.GetText(SpreadsheetLocaleKeys.AVERAGEIFS) },
                { "BESSELI", Localizer.GetText(SpreadsheetLocaleKeys.BESSELI) },
                { "BESSELJ", Localizer.GetText(SpreadsheetLocaleKeys.BESSELJ) },
                { "BESSELK", Localizer.GetText(SpreadsheetLocaleKeys.BESSELK) },
                { "BESSELY", Localizer.GetText(SpreadsheetLocaleKeys.BESSELY) },
                { "BIN2DEC", Localizer.GetText(SpreadsheetLocaleKeys.BIN2DEC) },
                { "BIN2HEX", Localizer.GetText(SpreadsheetLocaleKeys.BIN2HEX) },
                { "BIN2OCT", Localizer.GetText(SpreadsheetLocaleKeys.BIN2OCT) },
                { "BINOMDIST", Localizer.GetText(SpreadsheetLocaleKeys.BINOMDIST) },
                { "BYCOL", Localizer.GetText(SpreadsheetLocaleKeys.BYCOL) },
                { "BYROW", Localizer.GetText(SpreadsheetLocaleKeys.BYROW) },
                { "CEILING", Localizer.GetText(SpreadsheetLocaleKeys.CEILING) },
                { "CELL", Localizer.GetText(SpreadsheetLocaleKeys.CELL) },
                { "CHAR", Localizer.GetText(SpreadsheetLocaleKeys.CHAR) },
                { "CHIDIST", Localizer.GetText(SpreadsheetLocaleKeys.CHIDIST) },
                { "CHIINV", Localizer.GetText(SpreadsheetLocaleKeys.CHIINV) },
                { "CHITEST", Localizer.GetText(SpreadsheetLocaleKeys.CHITEST) },
                { "CHOOSE", Localizer.GetText(SpreadsheetLocaleKeys.CHOOSE) },
                { "CHOOSECOLS", Localizer.GetText(SpreadsheetLocaleKeys.CHOOSECOLS) },
                { "CHOOSEROWS", Localizer.GetText(SpreadsheetLocaleKeys.CHOOSEROWS) },
                { "CLEAN", Localizer.GetText(SpreadsheetLocaleKeys.CLEAN) },
                { "CODE", Localizer.GetText(SpreadsheetLocaleKeys.CODE) },
                { "COLUMN", Localizer.GetText(SpreadsheetLocaleKeys.COLUMN) },
                { "COLUMNS", Localizer.GetText(SpreadsheetLocaleKeys.COLUMNS) },
                { "COMBIN", Localizer.GetText(SpreadsheetLocaleKeys.COMBIN) },
                { "COMPLEX", Localizer.GetText(SpreadsheetLocaleKeys.COMPLEX) },
                { "CONCAT", Localizer.GetText(SpreadsheetLocaleKeys.CONCAT) },
                { "CONCATENATE", Localizer.GetText(SpreadsheetLocaleKeys.CONCATENATE) },
                { "CONFIDENCE", Localizer.GetText(SpreadsheetLocaleKeys.CONFIDENCE) },
                { "CONVERT", Localizer.GetText(SpreadsheetLocaleKeys.CONVERT) },
                { "CORREL", Localizer.GetText(SpreadsheetLocaleKeys.CORREL) },
                { "COS", Localizer.GetText(SpreadsheetLocaleKeys.COS) },
                { "COSH", Localizer.GetText(SpreadsheetLocaleKeys.COSH) },
                { "COUNT", Localizer.GetText(SpreadsheetLocaleKeys.COUNT) },
                { "COUNTA", Localizer.GetText(SpreadsheetLocaleKeys.COUNTA) },
                { "COUNTBLANK", Localizer.GetText(SpreadsheetLocaleKeys.COUNTBLANK) },
                { "COUNTIF", Localizer.GetText(SpreadsheetLocaleKeys.COUNTIF) },
                { "COVAR", Localizer.GetText(SpreadsheetLocaleKeys.COVAR) },
                { "CRITBINOM", Localizer.GetText(SpreadsheetLocaleKeys.CRITBINOM) },
                { "CUMIPMT", Localizer.GetText(SpreadsheetLocaleKeys.CUMIPMT) },
                { "CUMPRINC", Localizer.GetText(SpreadsheetLocaleKeys.CUMPRINC) },
                { "DATE", Localizer.GetText(SpreadsheetLocaleKeys.DATE) },
                { "DATEVALUE", Localizer.GetText(SpreadsheetLocaleKeys.DATEVALUE) },
                { "DAY", Localizer.GetText(SpreadsheetLocaleKeys.DAY) },
                { "DAYS360", Localizer.GetText(SpreadsheetLocaleKeys.DAYS360) },
                { "DB", Localizer.GetText(SpreadsheetLocaleKeys.DB) },
                { "DDB", Localizer.GetText(SpreadsheetLocaleKeys.DDB) },
                { "DEC2BIN", Localizer.GetText(SpreadsheetLocaleKeys.DEC2BIN) },
                { "DEC2HEX", Localizer.GetText(SpreadsheetLocaleKeys.DECHEX) },
                { "DEC2OCT", Localizer.GetText(SpreadsheetLocaleKeys.DEC2OCT) },
                { "DEGREES", Localizer.GetText(SpreadsheetLocaleKeys.DEGREES) },
                { "DELTA", Localizer.GetText(SpreadsheetLocaleKeys.DELTA) },
                { "DEVSQ", Localizer.GetText(SpreadsheetLocaleKeys.DEVSQ) },
                { "DISC", Localizer.GetText(SpreadsheetLocaleKeys.DISC) },
                { "DOLLAR", Localizer.GetText(SpreadsheetLocaleKeys.DOLLAR) },
                { "DOLLARDE", Localizer.GetText(SpreadsheetLocaleKeys.DOLLARDE) },
                { "DOLLARFR", Localizer.GetText(SpreadsheetLocaleKeys.DOLLARFR) },
                { "DURATION", Localizer.GetText(SpreadsheetLocaleKeys.DURATION) },
                { "EDATE", Localizer.GetText(SpreadsheetLocaleKeys.EDATE) },
                { "EFFECT", Localizer.GetText(SpreadsheetLocaleKeys.EFFECT) },
                { "EOMONTH", Localizer.GetText(SpreadsheetLocaleKeys.EOMONTH) },
                { "ERF", Localizer.GetText(SpreadsheetLocaleKeys.ERF) },
                { "ERFC", Localizer.GetText(SpreadsheetLocaleKeys.ERFC) },
                { "ERROR.TYPE", Localizer.GetText(SpreadsheetLocaleKeys.ERRORTYPE) },
                { "EVEN", Localizer.GetText(SpreadsheetLocaleKeys.EVEN) },
                { "EXACT", Localizer.GetText(SpreadsheetLocaleKeys.EXACT) },
                { "EXP", Localizer.GetText(SpreadsheetLocaleKeys.EXP) },
                { "EXPONDIST", Localizer.GetText(SpreadsheetLocaleKeys.EXPONDIST) },
                { "FACT", Localizer.GetText(SpreadsheetLocaleKeys.FACT) },
                { "FACTDOUBLE", Localizer.GetText(SpreadsheetLocaleKeys.FACTDOUBLE) },
                { "FDIST", Localizer.GetText(SpreadsheetLocaleKeys.FDIST) },
                { "FIND", Localizer.GetText(SpreadsheetLocaleKeys.FIND) },
                { "FINDB", Localizer.GetText(SpreadsheetLocaleKeys.FINDB) },
                { "FINV", Localizer.GetText(SpreadsheetLocaleKeys.FINV) },
                { "FISHER", Localizer.GetText(SpreadsheetLocaleKeys.FISHER) },
                { "FISHERINV", Localizer.GetText(SpreadsheetLocaleKeys.FISHERINV) },
                { "FIXED", Localizer.GetText(SpreadsheetLocaleKeys.FIXED) },
                { "FLOOR", Localizer.GetText(SpreadsheetLocaleKeys.FLOOR) },
                { "FORECAST", Localizer.GetText(SpreadsheetLocaleKeys.FORECAST) },
                { "FV", Localizer.GetText(SpreadsheetLocaleKeys.FV) },
                { "FVSCHEDULE", Localizer.GetText(SpreadsheetLocaleKeys.FVSCHEDULE) },
                { "GAMMADIST", Localizer.GetText(SpreadsheetLocaleKeys.GAMMADIST) },
                { "GAMMAINV", Localizer.GetText(SpreadsheetLocaleKeys.GAMMAINV) },
                { "GAMMALN", Localizer.GetText(SpreadsheetLocaleKeys.GAMMALN) },
                { "GCD", Localizer.GetText(SpreadsheetLocaleKeys.GCD) },
                { "GEOMEAN", Localizer.GetText(SpreadsheetLocaleKeys.GEOMEAN) },
                { "GESTEP", Localizer.GetText(SpreadsheetLocaleKeys.GESTEP) },
                { "GROWTH", Localizer.GetText(SpreadsheetLocaleKeys.GROWTH) },
                { "HARMEAN", Localizer.GetText(SpreadsheetLocaleKeys.HARMEAN) },
                { "HEX2BIN", Localizer.GetText(SpreadsheetLocaleKeys.HEX2BIN) },
                { "HEX2DEC", Localizer.GetText(SpreadsheetLocaleKeys.HEX2DEC) },
                { "HEX2OCT", Localizer.GetText(SpreadsheetLocaleKeys.HEX2OCT) },
                { "HLOOKUP", Localizer.GetText(SpreadsheetLocaleKeys.HLOOKUP) },
                { "HOUR", Localizer.GetText(SpreadsheetLocaleKeys.HOUR) },
                { "HYPERLINK", Localizer.GetText(SpreadsheetLocaleKeys.HYPERLINKFormula) },
                { "HYPGEOMDIST", Localizer.GetText(SpreadsheetLocaleKeys.HYPGEOMDIST) },
                { "IF", Localizer.GetText(SpreadsheetLocaleKeys.IF) },
                { "IFERROR", Localizer.GetText(SpreadsheetLocaleKeys.IFERROR) },
                { "IFS", Localizer.GetText(SpreadsheetLocaleKeys.IFS) },
                { "IMABS", Localizer.GetText(SpreadsheetLocaleKeys.IMABS) },
                { "IMAGINARY", Localizer.GetText(SpreadsheetLocaleKeys.IMAGINARY) },
                { "IMARGUMENT", Localizer.GetText(SpreadsheetLocaleKeys.IMARGUMENT) },
                { "IMCONJUGATE", Localizer.GetText(SpreadsheetLocaleKeys.IMCONJUGATE) },
                { "IMCOS", Localizer.GetText(SpreadsheetLocaleKeys.IMCOS) },
                { "IMDIV", Localizer.GetText(SpreadsheetLocaleKeys.IMDIV) },
                { "IMEXP", Localizer.GetText(SpreadsheetLocaleKeys.IMEXP) },
                { "IMLN", Localizer.GetText(SpreadsheetLocaleKeys.IMLN) },
                { "IMLOG10", Localizer.GetText(SpreadsheetLocaleKeys.IMLOG10) },
                { "IMLOG2", Localizer.GetText(SpreadsheetLocaleKeys.IMLOG2) },
                { "IMPOWER", Localizer.GetText(SpreadsheetLocaleKeys.IMPOWER) },
                { "IMPRODUCT", Localizer.GetText(SpreadsheetLocaleKeys.IMPRODUCT) },
                { "IMREAL", Localizer.GetText(SpreadsheetLocaleKeys.IMREAL) },
                { "IMSIN", Localizer.GetText(SpreadsheetLocaleKeys.IMSIN) },
                { "IMSQRT", Localizer.GetText(SpreadsheetLocaleKeys.IMSQRT) },
                { "IMSUB", Localizer.GetText(SpreadsheetLocaleKeys.IMSUB) },
                { "IMSUM", Localizer.GetText(SpreadsheetLocaleKeys.IMSUM) },
                { "INDEX", Localizer.GetText(SpreadsheetLocaleKeys.INDEX) },
                { "INDIRECT", Localizer.GetText(SpreadsheetLocaleKeys.INDIRECT) },
                { "INFO", Localizer.GetText(SpreadsheetLocaleKeys.INFO) },
                { "INT", Localizer.GetText(SpreadsheetLocaleKeys.INT) },
                { "INTERCEPT", Localizer.GetText(SpreadsheetLocaleKeys.INTERCEPT) },
                { "INTRATE", Localizer.GetText(SpreadsheetLocaleKeys.INTRATE) },
                { "IPMT", Localizer.GetText(SpreadsheetLocaleKeys.IPMT) },
                { "IRR", Localizer.GetText(SpreadsheetLocaleKeys.IRR) },
                { "ISBLANK", Localizer.GetText(SpreadsheetLocaleKeys.ISBLANK) },
                { "ISERR", Localizer.GetText(SpreadsheetLocaleKeys.ISERR) },
                { "ISERROR", Localizer.GetText(SpreadsheetLocaleKeys.ISERROR) },
                { "ISEVEN", Localizer.GetText(SpreadsheetLocaleKeys.ISEVEN) },
                { "ISLOGICAL", Localizer.GetText(SpreadsheetLocaleKeys.ISLOGICAL) },
                { "ISNA", Localizer.GetText(SpreadsheetLocaleKeys.ISNA) },
                { "ISNONTEXT", Localizer.GetText(SpreadsheetLocaleKeys.ISNONTEXT) },
                { "ISNUMBER", Localizer.GetText(SpreadsheetLocaleKeys.ISNUMBER) },
                { "ISODD", Localizer.GetText(SpreadsheetLocaleKeys.ISODD) },
                { "ISPMT", Localizer.GetText(SpreadsheetLocaleKeys.ISPMT) },
                { "ISREF", Localizer.GetText(SpreadsheetLocaleKeys.ISREF) },
                { "ISTEXT", Localizer.GetText(SpreadsheetLocaleKeys.ISTEXT) },
                { "KURT", Localizer.GetText(SpreadsheetLocaleKeys.KURT) },
                { "LAMBDA", Localizer.GetText(SpreadsheetLocaleKeys.LAMBDA) },
                { "LARGE", Localizer.GetText(SpreadsheetLocaleKeys.LARGE) },
                { "LCM", Localizer.GetText(SpreadsheetLocaleKeys.LCM) },
                { "LEFT", Localizer.GetText(SpreadsheetLocaleKeys.LEFT) },
                { "LEFTB", Localizer.GetText(SpreadsheetLocaleKeys.LEFTB) },
                { "LEN", Localizer.GetText(SpreadsheetLocaleKeys.LEN) },
                { "LENB", Localizer.GetText(SpreadsheetLocaleKeys.LENB) },
                { "LET", Localizer.GetText(SpreadsheetLocaleKeys.LET) },
                { "LN", Localizer.GetText(SpreadsheetLocaleKeys.LN) },
                { "LOG", Localizer.GetText(SpreadsheetLocaleKeys.LOG) },
                { "LOG10", Localizer.GetText(SpreadsheetLocaleKeys.LOG10) },
                { "LOGEST", Localizer.GetText(SpreadsheetLocaleKeys.LOGEST) },
                { "LOGINV", Localizer.GetText(SpreadsheetLocaleKeys.LOGINV) },
                { "LOGNORMDIST", Localizer.GetText(SpreadsheetLocaleKeys.LOGNORMDIST) },
                { "LOOKUP", Localizer.GetText(SpreadsheetLocaleKeys.LOOKUP) },
                { "LOWER", Localizer.GetText(SpreadsheetLocaleKeys.LOWER) },
                { "MATCH", Localizer.GetText(SpreadsheetLocaleKeys.MATCH) },
                { "MAX", Localizer.GetText(SpreadsheetLocaleKeys.MAX) },
                { "MAXA", Localizer.GetText(SpreadsheetLocaleKeys.MAXA) },
                { "MAXIFS", Localizer.GetText(SpreadsheetLocaleKeys.MAXIFS) },
                { "MDETERM", Localizer.GetText(SpreadsheetLocaleKeys.MDETERM) },
                { "MEDIAN", Localizer.GetText(SpreadsheetLocaleKeys.MEDIAN) },
                { "MID", Localizer.GetText(SpreadsheetLocaleKeys.MID) },
                { "MIDB", Localizer.GetText(SpreadsheetLocaleKeys.MIDB) },
                { "MIN", Localizer.GetText(SpreadsheetLocaleKeys.MIN) },
                { "MINA", Localizer.GetText(SpreadsheetLocaleKeys.MINA) },
                { "MINIFS", Localizer.GetText(SpreadsheetLocaleKeys.MINIFS) },
                { "MINUTE", Localizer.GetText(SpreadsheetLocaleKeys.MINUTE) },
                { "MINVERSE", Localizer.GetText(SpreadsheetLocaleKeys.MINVERSE) },
                { "MIRR", Localizer.GetText(SpreadsheetLocaleKeys.MIRR) },
                { "MMULT", Localizer.GetText(SpreadsheetLocaleKeys.MMULT) },
                { "MOD", Localizer.GetText(SpreadsheetLocaleKeys.MOD) },
                { "MODE", Localizer.GetText(SpreadsheetLocaleKeys.MODE) },
                { "MONTH", Localizer.GetText(SpreadsheetLocaleKeys.MONTH) },
                { "MROUND", Localizer.GetText(SpreadsheetLocaleKeys.MROUND) },
                { "MULTINOMIAL", Localizer.GetText(SpreadsheetLocaleKeys.MULTINOMIAL) },
                { "N", Localizer.GetText(SpreadsheetLocaleKeys.N) },
                { "NA", Localizer.GetText(SpreadsheetLocaleKeys.NA) },
                { "NEGBINOMDIST", Localizer.GetText(SpreadsheetLocaleKeys.NEGBINOMDIST) },
                { "NETWORKDAYS", Localizer.GetText(SpreadsheetLocaleKeys.NETWORKDAYS) },
                { "NORMDIST", Localizer.GetText(SpreadsheetLocaleKeys.NORMDIST) },
                { "NORMINV", Localizer.GetText(SpreadsheetLocaleKeys.NORMINV) },
                { "NORMSDIST", Localizer.GetText(SpreadsheetLocaleKeys.NORMSDIST)},
                { "NORMSINV", Localizer.GetText(SpreadsheetLocaleKeys.NORMSINV) },
                { "NOT", Localizer.GetText(SpreadsheetLocaleKeys.NOT) },
                { "NOW", Localizer.GetText(SpreadsheetLocaleKeys.NOW) },
                { "NPER", Localizer.GetText(SpreadsheetLocaleKeys.NPER) },
                { "NPV", Localizer.GetText(SpreadsheetLocaleKeys.NPV) },
                { "OCT2BIN", Localizer.GetText(SpreadsheetLocaleKeys.OCT2BIN) },
                { "OCT2DEC", Localizer.GetText(SpreadsheetLocaleKeys.OCT2DEC) },
                { "OCT2HEX", Localizer.GetText(SpreadsheetLocaleKeys.OCT2HEX) },
                { "ODD", Localizer.GetText(SpreadsheetLocaleKeys.ODD) },
                { "OFFSET", Localizer.GetText(SpreadsheetLocaleKeys.OFFSET) },
                { "OR", Localizer.GetText(SpreadsheetLocaleKeys.ORFormula) },
                { "PEARSON", Localizer.GetText(SpreadsheetLocaleKeys.PEARSON) },
                { "PERCENTILE", Localizer.GetText(SpreadsheetLocaleKeys.PERCENTILE) },
                { "PERCENTRANK", Localizer.GetText(SpreadsheetLocaleKeys.PERCENTRANK) },
                { "PERMUT", Localizer.GetText(SpreadsheetLocaleKeys.PERMUT) },
                { "PI", Localizer.GetText(SpreadsheetLocaleKeys.PI) },
                { "PMT", Localizer.GetText(SpreadsheetLocaleKeys.PMT) },
                { "POISSON", Localizer.GetText(SpreadsheetLocaleKeys.POISSON) },
                { "POWER", Localizer.GetText(SpreadsheetLocaleKeys.POWER) },
                { "PPMT", Localizer.GetText(SpreadsheetLocaleKeys.PPMT) },
                { "PROB", Localizer.GetText(SpreadsheetLocaleKeys.PROB) },
                { "PRODUCT", Localizer.GetText(SpreadsheetLocaleKeys.PRODUCT) },
                { "PROPER", Localizer.GetText(SpreadsheetLocaleKeys.PROPER) },
                { "PV", Localizer.GetText(SpreadsheetLocaleKeys.PV) },
                { "QUARTILE", Localizer.GetText(SpreadsheetLocaleKeys.QUARTILE) },
                { "QUOTIENT", Localizer.GetText(SpreadsheetLocaleKeys.QUOTIENT) },
                { "RADIANS", Localizer.GetText(SpreadsheetLocaleKeys.RADIANS) },
                { "RAND", Localizer.GetText(SpreadsheetLocaleKeys.RAND) },
                { "RANDBETWEEN", Localizer.GetText(SpreadsheetLocaleKeys.RANDBETWEEN) },
                { "RANK", Localizer.GetText(SpreadsheetLocaleKeys.RANK) },
                { "RATE", Localizer.GetText(SpreadsheetLocaleKeys.RATE) },
                { "RECEIVED", Localizer.GetText(SpreadsheetLocaleKeys.RECEIVED) },
                { "REPLACE", Localizer.GetText(SpreadsheetLocaleKeys.REPLACE) },
                { "REPLACEB", Localizer.GetText(SpreadsheetLocaleKeys.REPLACEB) },
                { "REPT", Localizer.GetText(SpreadsheetLocaleKeys.REPT) },
                { "RIGHT", Localizer.GetText(SpreadsheetLocaleKeys.RIGHT) },
                { "RIGHTB", Localizer.GetText(SpreadsheetLocaleKeys.RIGHTB) },
                { "ROMAN", Localizer.GetText(SpreadsheetLocaleKeys.ROMAN) },
                { "ROUND", Localizer.GetText(SpreadsheetLocaleKeys.ROUND) },
                { "ROUNDDOWN", Localizer.GetText(SpreadsheetLocaleKeys.ROUNDDOWN) },
                { "ROUNDUP", Localizer.GetText(SpreadsheetLocaleKeys.ROUNDUP) },
                { "ROW", Localizer.GetText(SpreadsheetLocaleKeys.ROW) },
                { "ROWS", Localizer.GetText(SpreadsheetLocaleKeys.ROWS) },
                { "RSQ", Localizer.GetText(SpreadsheetLocaleKeys.RSQ) },
                { "SEARCH", Localizer.GetText(SpreadsheetLocaleKeys.SEARCHFormula) },
                { "SEARCHB", Localizer.GetText(SpreadsheetLocaleKeys.SEARCHB) },
                { "SECOND", Localizer.GetText(SpreadsheetLocaleKeys.SECOND) },
                { "SERIESSUM", Localizer.GetText(SpreadsheetLocaleKeys.SERIESSUM) },
                { "SIGN", Localizer.GetText(SpreadsheetLocaleKeys.SIGN) },
                { "SIN", Localizer.GetText(SpreadsheetLocaleKeys.SIN) },
                { "SINH", Localizer.GetText(SpreadsheetLocaleKeys.SINH) },
                { "SKEW", Localizer.GetText(SpreadsheetLocaleKeys.SKEW) },
                { "SLN", Localizer.GetText(SpreadsheetLocaleKeys.SLN) },
                { "SLOPE", Localizer.GetText(SpreadsheetLocaleKeys.SLOPE) },
                { "SORT", Localizer.GetText(SpreadsheetLocaleKeys.SORTFormula) },
                { "SMALL", Localizer.GetText(SpreadsheetLocaleKeys.SMALL) },
                { "SQRT", Localizer.GetText(SpreadsheetLocaleKeys.SQRT) },
                { "SQRTPI", Localizer.GetText(SpreadsheetLocaleKeys.SQRTPI) },
                { "STANDARDIZE", Localizer.GetText(SpreadsheetLocaleKeys.STANDARDIZE) },
                { "STDEV", Localizer.GetText(SpreadsheetLocaleKeys.STDEV) },
                { "STDEVA", Localizer.GetText(SpreadsheetLocaleKeys.STDEVA) },
                { "STDEVP", Localizer.GetText(SpreadsheetLocaleKeys.STDEVP) },
                { "STDEVPA", Localizer.GetText(SpreadsheetLocaleKeys.STDEVPA) },
                { "STEYX", Localizer.GetText(SpreadsheetLocaleKeys.STEYX) },
                { "SUBSTITUTE", Localizer.GetText(SpreadsheetLocaleKeys.SUBSTITUTE) },
                { "SUBTOTAL", Localizer.GetText(SpreadsheetLocaleKeys.SUBTOTAL) },
                { "SUM", Localizer.GetText(SpreadsheetLocaleKeys.SUM) },
                { "SUMIF", Localizer.GetText(SpreadsheetLocaleKeys.SUMIF) },
                { "SUMPRODUCT", Localizer.GetText(SpreadsheetLocaleKeys.SUMPRODUCT) },
                { "SUMSQ", Localizer.GetText(SpreadsheetLocaleKeys.SUMSQ) },
                { "SUMX2MY2", Localizer.GetText(SpreadsheetLocaleKeys.SUMX2MY2) },
                { "SUMX2PY2", Localizer.GetText(SpreadsheetLocaleKeys.SUMX2PY2) },
                { "SUMXMY2", Localizer.GetText(SpreadsheetLocaleKeys.SUMXMY2) },
                { "SWITCH", Localizer.GetText(SpreadsheetLocaleKeys.SWITCH) },
                { "SYD", Localizer.GetText(SpreadsheetLocaleKeys.SYD) },
                { "T", Localizer.GetText(SpreadsheetLocaleKeys.T) },
                { "TAN", Localizer.GetText(SpreadsheetLocaleKeys.TAN) },
                { "TANH", Localizer.GetText(SpreadsheetLocaleKeys.TANH) },
                { "TEXT", Localizer.GetText(SpreadsheetLocaleKeys.TEXTFormula) },
                { "TEXTBEFORE", Localizer.GetText(SpreadsheetLocaleKeys.TEXTBEFORE) },
                { "TEXTJOIN", Localizer.GetText(SpreadsheetLocaleKeys.TEXTJOIN) },
                { "TEXTSPLIT", Localizer.GetText(SpreadsheetLocaleKeys.TEXTSPLIT) },
                { "TIME", Localizer.GetText(SpreadsheetLocaleKeys.TIMEFormula) },
                { "TIMEVALUE", Localizer.GetText(SpreadsheetLocaleKeys.TIMEVALUE) },
                { "TOCOL", Localizer.GetText(SpreadsheetLocaleKeys.TOCOL) },
                { "TODAY", Localizer.GetText(SpreadsheetLocaleKeys.TODAYFormula) },
                { "TOROW", Localizer.GetText(SpreadsheetLocaleKeys.TOROW) },
                { "TRANSPOSE", Localizer.GetText(SpreadsheetLocaleKeys.TRANSPOSE) },
                { "TRIM", Localizer.GetText(SpreadsheetLocaleKeys.TRIM) },
                { "TRIMMEAN", Localizer.GetText(SpreadsheetLocaleKeys.TRIMMEAN) },
                { "TRUNC", Localizer.GetText(SpreadsheetLocaleKeys.TRUNC) },
                { "TYPE", Localizer.GetText(SpreadsheetLocaleKeys.TYPE) },
                { "UNIQUE", Localizer.GetText(SpreadsheetLocaleKeys.UNIQUE) },
                { "UPPER", Localizer.GetText(SpreadsheetLocaleKeys.UPPER) },
                { "VALUE", Localizer.GetText(SpreadsheetLocaleKeys.VALUEFormula) },
                { "VALUETOTEXT", Localizer.GetText(SpreadsheetLocaleKeys.VALUETOTEXT) },
                { "VAR", Localizer.GetText(SpreadsheetLocaleKeys.VAR) },
                { "VARA", Localizer.GetText(SpreadsheetLocaleKeys.VARA) },
                { "VARP", Localizer.GetText(SpreadsheetLocaleKeys.VARP) },
                { "VARPA", Localizer.GetText(SpreadsheetLocaleKeys.VARPA) },
                { "VDB", Localizer.GetText(SpreadsheetLocaleKeys.VDB) },
                { "VLOOKUP", Localizer.GetText(SpreadsheetLocaleKeys.VLOOKUP) },
                { "WEEKDAY", Localizer.GetText(SpreadsheetLocaleKeys.WEEKDAY) },
                { "WEEKNUM", Localizer.GetText(SpreadsheetLocaleKeys.WEEKNUM) },
                { "WEIBULL", Localizer.GetText(SpreadsheetLocaleKeys.WEIBULL) },
                { "WORKDAY", Localizer.GetText(SpreadsheetLocaleKeys.WORKDAY) },
                { "XIRR", Localizer.GetText(SpreadsheetLocaleKeys.XIRR) },
                { "XLOOKUP", Localizer.GetText(SpreadsheetLocaleKeys.XLOOKUP) },
                { "XMATCH", Localizer.GetText(SpreadsheetLocaleKeys.XMATCH) },
                { "YEAR", Localizer.GetText(SpreadsheetLocaleKeys.YEAR) },
                { "YEARFRAC", Localizer.GetText(SpreadsheetLocaleKeys.YEARFRAC) },
                { "ZTEST", Localizer.GetText(SpreadsheetLocaleKeys.ZTEST) },
                { "TRUE", Localizer.GetText(SpreadsheetLocaleKeys.TRUE) }
            };

            // Names with no entry, including the ones starting with "_", fall through to the
            // generic description below.
            if (descriptions.ContainsKey(formulaName))
            {
                // Returns the localized text for a known name, such as the SUM entry when
                // LoadAllFormulas passes "SUM".
                return descriptions[formulaName];
            }

            // Builds the fallback from two localized texts placed around the name, separated by
            // single spaces.
            return Localizer.GetText(SpreadsheetLocaleKeys.function) + " " + formulaName + " " + Localizer.GetText(SpreadsheetLocaleKeys.operation);
        }

        /// <summary>
        /// Disposes the component and unsubscribes from events
        /// </summary>
        public void Dispose()
        {
            // Follows the standard dispose pattern, with the managed cleanup done in Dispose(bool)
            // with true.
            Dispose(true);
            // Tells the runtime that no finalization is needed once the component has been
            // disposed.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the managed and native resources.
        /// </summary>
        /// <param name="disposing">Specifies whether to dispose the managed and native resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            // All of the cleanup is managed, so nothing runs when disposing is false.
            if (disposing)
            {
                // Unsubscribes first, while _parent is still set, so the aggregator no longer
                // holds this component's handlers. The delegates match the ones added in
                // OnInitialized.
                _parent?.EventAggregator.Remove("ShowFormulaSuggestions", OnShowFormulaSuggestions);
                _parent?.EventAggregator.Remove("ShowNameRangeSuggestions", OnShowNameRangeSuggestions);
                // Disposes the child dropdown and drops the reference to it.
                DDLObj?.Dispose();
                DDLObj = null;
                // The handlers use these lists, so they are released only after the unsubscribes
                // above. Each list is emptied before it is set to null.
                _allFormulas.Clear();
                _filteredFormulas.Clear();
                _namedRange.Clear();
                _libraryFunctions.Clear();
                _allFormulas = null;
                _filteredFormulas = null;
                _namedRange = null;
                _libraryFunctions = null;
                Localizer = null;
                // The parent reference is released last, after the unsubscribes above have used
                // it.
                _parent = null;
            }
        }

        /// <summary>
        /// Represents a formula or named range entry in the suggestion list.
        /// </summary>
        private class FormulaItem
        {
            /// <summary>
            /// Gets or sets the name of the formula or named range.
            /// </summary>
            public string Name { get; set; }

            /// <summary>
            /// Gets or sets the description shown next to the name.
            /// </summary>
            public string Description { get; set; }

            /// <summary>
            /// Gets or sets a value indicating whether the entry is a built-in formula.
            /// </summary>
            public bool IsFormula { get; set; }
        }
    }
}
