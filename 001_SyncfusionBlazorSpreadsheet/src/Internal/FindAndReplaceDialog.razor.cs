/*
 * Shows a find-and-replace dialog over the spreadsheet and turns its inputs into FindOptions,
 * which the parent's find/replace controller runs. The dialog opens when the parent's event
 * aggregator raises the "FindAndReplaceDiallog" event. Each button handler reads the text boxes,
 * the two dropdowns and the two checkboxes through GetCurrentFindOptions. The SearchSession
 * returned by FindAsync is cached in _currentSearchSession, so repeated Find Next, Find Previous
 * and Replace clicks walk one result list. Editing the find text or changing the scope drops that
 * session. The input handlers set the button-enabled and alert flags, and the render tree reads
 * them.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Popups;
using Syncfusion.XlsIO;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection.Metadata;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// Represents the find and replace dialog.
    /// </summary>
    public partial class FindAndReplaceDialog : ComponentBase, IDisposable
    {
        /// <summary>
        /// Cascaded from the enclosing spreadsheet. OnInitialized, Dispose and the text handlers
        /// dereference it without a null check, so the dialog only works when rendered inside an
        /// SfSpreadsheet.
        /// </summary>
        [CascadingParameter]
        public SfSpreadsheet? Parent { get; set; }

        /// <summary>
        /// Holds the first eight characters of a new GUID in "N" format (hex with no hyphens). It
        /// is appended to every element ID in the render tree, so each dialog instance gets
        /// distinct IDs such as "find-replace-dialog-" followed by those eight characters.
        /// </summary>
        private string InstanceId { get; set; } = Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>
        /// Captured by reference when the dialog renders and null before that. OnCloseClick,
        /// HideAsync and OnDialogClose all dispose it on their close paths.
        /// </summary>
        private SfDialog? FindReplaceDialog { get; set; }

        /// <summary>
        /// The Index of this dropdown decides Sheet versus Workbook in GetCurrentFindOptions. It is
        /// null until the dialog has rendered at least once.
        /// </summary>
        private SfDropDownList<string, DropdownOption>? SearchScopeDropdown { get; set; }
        /// <summary>
        /// The Value of this dropdown decides row or column order through MapSearchByToDirection.
        /// Like the scope dropdown, it exists only after a render.
        /// </summary>
        private SfDropDownList<string, DropdownOption>? SearchByDropdown { get; set; }

        /// <summary>
        /// Supplies every visible label. It is taken from Parent in OnInitialized and set to null
        /// on dispose, so no label can be built after disposal.
        /// </summary>
        private ISyncfusionStringLocalizer? _localizer;

        /// <summary>
        /// Drives whether BuildRenderTree emits the dialog at all. ShowAsync sets it, while
        /// HideAsync, OnDialogClose and the Visible binding clear it.
        /// </summary>
        internal bool IsVisible { get; set; }

        private string FindText { get; set; } = string.Empty;

        private string ReplaceText { get; set; } = string.Empty;

        /// <summary>
        /// The remembered index of the scope selection, fed back as the dropdown's Index when the
        /// dialog is rebuilt. It is 0 for Sheet, 1 for Workbook, and -1 when FindIndex matches no
        /// option.
        /// </summary>
        private int _firstOperatorDropdownIndex;

        /// <summary>
        /// The remembered index of the search-by selection, restored on rebuild in the same way. It
        /// is 0 for By Rows and 1 for By Columns.
        /// </summary>
        private int _secondOperatorDropdownIndex;

        /// <summary>
        /// Assigned in InitializeSearchDropdownData during OnInitialized. It is non-null from then
        /// on, which the null-forgiving initializer relies on.
        /// </summary>
        private List<DropdownOption> SearchScopeOptions { get; set; } = null!;

        private List<DropdownOption> SearchByOptions { get; set; } = null!;

        /// <summary>
        /// All four action buttons start disabled. Only OnFindTextChanged and OnReplaceTextChanged
        /// enable them: the find buttons need find text, and the replace buttons also need replace
        /// text and an unprotected active sheet.
        /// </summary>
        private bool IsFindPreviousDisabled { get; set; } = true;

        private bool IsFindNextDisabled { get; set; } = true;

        private bool IsReplaceDisabled { get; set; } = true;

        private bool IsReplaceAllDisabled { get; set; } = true;

        /// <summary>
        /// Shows the no-match message. It is set when a search or replace finds nothing and cleared
        /// when a match is navigated to or the find text is emptied.
        /// </summary>
        private bool IsAlertNeeded { get; set; }

        /// <summary>
        /// Shows the replace-all count message. OnReplaceAllClick sets it, and any navigation,
        /// replace or text edit clears it. The render tree checks IsAlertNeeded first, so the
        /// no-match message hides the count when both are set.
        /// </summary>
        private bool IsReplaceAllAlertNeeded { get; set; }

        /// <summary>
        /// The number returned by the last ReplaceAllAsync, rendered at the start of the replace
        /// alert.
        /// </summary>
        private int ReplaceAllCount { get; set; }

        /// <summary>
        /// The result list and cursor shared by Find Next, Find Previous and Replace. Null means
        /// the next action starts with a fresh FindAsync using the current options.
        /// </summary>
        private SearchSession? _currentSearchSession;

        /// <summary>
        /// Reference to the match-case checkbox. Its Checked state is read directly in
        /// GetCurrentFindOptions rather than through a bound field.
        /// </summary>
        private SfCheckBox<bool>? _matchCaseCheckboxRef;

        /// <summary>
        /// Reference captured from the checkbox labelled with the MatchEntireCell text. Its Checked
        /// state becomes FindOptions.MatchEntireCell.
        /// </summary>
        private SfCheckBox<bool>? _matchCaseContentCheckboxRef;

        /// <summary>
        /// Initializes the dialog.
        /// </summary>
        protected override void OnInitialized()
        {
            // The localizer must be set before InitializeSearchDropdownData runs, because that
            // method reads it for every option label.
            this._localizer = this.Parent!.Localizer;
            // Registers ShowAsync under the same key that Dispose removes. The two key strings
            // must match exactly, or the handler stays subscribed after disposal.
            this.Parent!.EventAggregator.Add("FindAndReplaceDiallog", this.ShowAsync);
            // Builds both option lists once per component lifetime. Their labels are therefore
            // fixed to the culture active at initialization.
            this.InitializeSearchDropdownData();
        }

        /// <summary>
        /// Event handler used to dispose the find and replace dialog.
        /// </summary>
        public void Dispose()
        {
            // Standard dispose pattern: the managed cleanup runs in Dispose(true), and
            // finalization is suppressed because nothing remains for a finalizer to do.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// Protected virtual Dispose method
        protected virtual void Dispose(bool disposing)
        {
            // Cleanup runs only on the disposing path. With false nothing is released, because all
            // members are managed objects.
            if (disposing)
            {
                // Unhooks ShowAsync so the aggregator no longer holds this component and cannot
                // reopen a disposed dialog.
                this.Parent!.EventAggregator.Remove("FindAndReplaceDiallog", this.ShowAsync);
                this.FindReplaceDialog?.Dispose();
                // Dropping the session releases the result list held for navigation.
                this._currentSearchSession = null;
                _localizer = null;
            }
        }

        private void OnScopeTextChanged(ChangeEventArgs<string, DropdownOption> args)
        {
            // Matches the selected Value string against the stored options. For example,
            // "Workbook" gives index 1, and an unknown value gives -1.
            this._firstOperatorDropdownIndex = this.SearchScopeOptions.FindIndex(e => e.Value == args.Value);
            this._currentSearchSession = null; // Invalidate session as scope changed
        }

        /// Handle SearchBy dropdown change
        private void OnSearchByTextChanged(ChangeEventArgs<string, DropdownOption> args)
        {
            // Only the index is recorded here. The cached search session is kept, so a session
            // already in progress keeps its existing result order until the find text or scope
            // changes.
            this._secondOperatorDropdownIndex = this.SearchByOptions.FindIndex(e => e.Value == args.Value);
        }

        private void InitializeSearchDropdownData()
        {
            // Each option pairs a localized Text with a fixed, culture-independent Value.
            // OnScopeTextChanged, OnSearchByTextChanged and MapSearchByToDirection match on these
            // Value strings, and GetCurrentFindOptions treats scope index 1 as Workbook. Both the
            // strings and the order must stay in step with those readers.
            this.SearchScopeOptions = new List<DropdownOption>
            {
                new DropdownOption()
                {
                    Text = this._localizer!.GetText(SpreadsheetLocaleKeys.Sheet),
                    Value = "Sheet"
                },
                new DropdownOption()
                {
                    Text = this._localizer!.GetText(SpreadsheetLocaleKeys.WorkbookValue),
                    Value = "Workbook"
                }
            };

            // The second entry's Value "By Columns" is the only string that MapSearchByToDirection
            // maps to column order. Every other value means rows.
            this.SearchByOptions = new List<DropdownOption>
            {
                new DropdownOption()
                {
                    Text = this._localizer!.GetText(SpreadsheetLocaleKeys.ByRows),
                    Value = "By Rows"
                },
                new DropdownOption()
                {
                    Text = this._localizer!.GetText(SpreadsheetLocaleKeys.ByColumns),
                    Value = "By Columns"
                }
            };
        }

        /// <summary>
        /// Callback registered with the event aggregator. The args are ignored. InvokeAsync
        /// schedules the re-render on the component's dispatcher, and its task is not awaited, so
        /// this returns before the dialog appears.
        /// </summary>
        private void ShowAsync(object args)
        {
            this.IsVisible = true;
            InvokeAsync(this.StateHasChanged);
        }

        private async Task HideAsync()
        {
            // Setting IsVisible false removes the dialog from the next render tree. The cached
            // session, button flags and alert flags are left as they are.
            this.IsVisible = false;
            // Both texts are cleared so the text boxes are empty when the dialog is shown again.
            this.FindText = string.Empty;
            this.ReplaceText = string.Empty;
            // The dialog reference is disposed before the re-render that drops it from the tree.
            this.FindReplaceDialog?.Dispose();
            await InvokeAsync(this.StateHasChanged).ConfigureAwait(false);
        }

        private async Task OnCloseClick()
        {
            // The same dialog reference is disposed again inside HideAsync, so this path disposes
            // it twice.
            this.FindReplaceDialog?.Dispose();
            await this.HideAsync().ConfigureAwait(false);
        }

        /// Find Previous with dropdown support
        private async Task OnFindPrevious()
        {
            // Any earlier replace-all count is hidden as soon as navigation is attempted, even if
            // the find text turns out to be empty.
            this.IsReplaceAllAlertNeeded = false;

            // With empty find text nothing happens. OnFindTextChanged also keeps this button
            // disabled in that state.
            if (string.IsNullOrEmpty(this.FindText))
            {
                return;
            }

            // Options are taken from the live controls at click time. They are only used if a new
            // session has to be created.
            FindOptions currentOptions = this.GetCurrentFindOptions();

            if (this.Parent != null && this.Parent.FindReplaceControllerInstance != null)
            {
                // A missing session, or one whose result list is empty, triggers a new FindAsync.
                // Otherwise the stored session's cursor is moved back.
                if (this._currentSearchSession == null || this._currentSearchSession.Results?.Count == 0)
                {
                    // Create a new session for Find Previous
                    SearchSession? newSession = await this.Parent.FindReplaceControllerInstance.FindAsync(currentOptions).ConfigureAwait(false);

                    // The null-conditional comparison is false when FindAsync returned null or
                    // null Results, so both cases go to the no-match branch.
                    if (newSession?.Results?.Count > 0)
                    {
                        // On a fresh session the cursor is stepped back once before navigating,
                        // whereas Find Next shows CurrentResult without moving. The session is
                        // stored only when this step succeeds and yields a result.
                        bool movedToLast = newSession.MoveToPreviousResult();
                        if (movedToLast)
                        {
                            SearchResult? previousResult = newSession.CurrentResult;
                            if (previousResult != null)
                            {
                                this._currentSearchSession = newSession;
                                this.IsAlertNeeded = false;
                                // Navigation runs before the buttons are re-enabled and before the
                                // re-render that shows the new state.
                                await this.Parent.FindReplaceControllerInstance.NavigateToResultAsync(previousResult).ConfigureAwait(false);
                                this.IsFindNextDisabled = false;
                                this.IsFindPreviousDisabled = false;
                                await InvokeAsync(this.StateHasChanged).ConfigureAwait(false);
                            }
                        }
                    }
                    else
                    {
                        // Writes to debug output only. The user-visible signal is the alert flag
                        // set next.
                        Debug.WriteLine("No matches found for Find Previous");
                        // No matches: the alert span is shown and the session is dropped, so the
                        // next click searches again.
                        this.IsAlertNeeded = true;
                        this._currentSearchSession = null;
                        await InvokeAsync(StateHasChanged).ConfigureAwait(false);
                    }
                }
                else
                {
                    // Navigate backward in the stored session
                    bool movedBackward = this._currentSearchSession.MoveToPreviousResult();

                    // When the cursor cannot move back, nothing is navigated or re-rendered and
                    // the selection stays where it was.
                    if (movedBackward)
                    {
                        SearchResult? previousResult = this._currentSearchSession.CurrentResult;
                        if (previousResult != null)
                        {
                            // Only the spreadsheet selection changes here. The button and alert
                            // flags are left as they were.
                            await this.Parent.FindReplaceControllerInstance.NavigateToResultAsync(previousResult).ConfigureAwait(false);
                            await InvokeAsync(this.StateHasChanged).ConfigureAwait(false);
                        }
                    }
                }
            }
        }

        private async Task OnFindNext()
        {
            // Any replace-all count message is hidden as soon as Find Next is pressed.
            this.IsReplaceAllAlertNeeded = false;

            // Empty find text returns at once, matching the disabled state set by
            // OnFindTextChanged.
            if (string.IsNullOrEmpty(this.FindText))
            {
                return;
            }

            FindOptions currentOptions = this.GetCurrentFindOptions();

            if (this.Parent != null && this.Parent.FindReplaceControllerInstance != null)
            {
                // Reuses the stored session unless it is missing or its result list has been
                // emptied.
                if (this._currentSearchSession == null || this._currentSearchSession.Results?.Count == 0)
                {
                    // Create a new session for Find Next
                    SearchSession? newSession = await this.Parent.FindReplaceControllerInstance.FindAsync(currentOptions).ConfigureAwait(false);
                    // The new session is stored before its results are checked, and reset to null
                    // below if it has none.
                    this._currentSearchSession = newSession;

                    if (this._currentSearchSession?.Results?.Count > 0)
                    {
                        // The current result is shown as it is, without calling MoveToNextResult,
                        // so the first click visits the session's starting position.
                        SearchResult? firstResult = this._currentSearchSession.CurrentResult;
                        if (firstResult != null)
                        {
                            // Navigation happens first. The alert is then cleared and both find
                            // buttons are enabled before the re-render.
                            await this.Parent.FindReplaceControllerInstance.NavigateToResultAsync(firstResult).ConfigureAwait(false);
                            this.IsAlertNeeded = false;
                            this.IsFindNextDisabled = false;
                            this.IsFindPreviousDisabled = false;
                            await InvokeAsync(this.StateHasChanged).ConfigureAwait(false);
                        }
                    }
                    else
                    {
                        // No matches: the no-match alert is shown and the session is cleared, so a
                        // later click searches again.
                        this.IsAlertNeeded = true;
                        this._currentSearchSession = null;
                        await InvokeAsync(StateHasChanged).ConfigureAwait(false);
                    }
                }
                else
                {
                    // Move to next result in current session
                    bool movedToNext = this._currentSearchSession.MoveToNextResult();

                    // A false return leaves the current selection in place and triggers no
                    // re-render.
                    if (movedToNext)
                    {
                        SearchResult? currentResult = this._currentSearchSession.CurrentResult;
                        if (currentResult != null)
                        {
                            // Moves the spreadsheet selection to the new current result before the
                            // dialog re-renders.
                            await this.Parent.FindReplaceControllerInstance.NavigateToResultAsync(currentResult).ConfigureAwait(false);
                            await InvokeAsync(this.StateHasChanged).ConfigureAwait(false);
                        }
                    }
                }
            }
        }

        private async Task OnReplaceClick()
        {
            // Any replace-all count message is hidden at the start of a single replace.
            this.IsReplaceAllAlertNeeded = false;
            // Replace can run without a prior Find. A session is then created here from the
            // current options, dereferencing Parent and its controller without checks.
            if (this._currentSearchSession == null)
            {
                this._currentSearchSession = await this.Parent!.FindReplaceControllerInstance!.FindAsync(this.GetCurrentFindOptions()).ConfigureAwait(false);
            }

            // Nothing is replaced without a current result or with empty replacement text. In that
            // case an empty result list shows the no-match alert, so empty replacement text cannot
            // be used to clear cells from this dialog.
            if (this._currentSearchSession?.CurrentResult == null || string.IsNullOrEmpty(this.ReplaceText))
            {
                if (this._currentSearchSession?.Results?.Count == 0)
                {
                    this.IsAlertNeeded = true;
                }
                return;
            }

            SearchResult? currentResult = this._currentSearchSession.CurrentResult;
            if (currentResult == null)
            {
                return;
            }

            if (this.Parent != null && this.Parent.FindReplaceControllerInstance != null)
            {
                // Replace returns whether the replacement succeeded.
                bool success = await this.Parent.FindReplaceControllerInstance.ReplaceAsync(currentResult, this.ReplaceText).ConfigureAwait(false);

                if (success)
                {
                    SearchResult navigateTo = currentResult; // Store a reference to the current result before modification.
                    // The replaced match is removed from the session list, so the cursor index now
                    // names the following match, wrapping to 0 past the end. For example, with 3
                    // results and index 2, removal leaves 2 results, index 2 is out of range, and
                    // it becomes 0.
                    if (this._currentSearchSession.Results.Count > 0 && this._currentSearchSession.CurrentResultIndex >= 0)
                    {
                        this._currentSearchSession.Results.RemoveAt(this._currentSearchSession.CurrentResultIndex);
                        if (this._currentSearchSession.CurrentResultIndex >= this._currentSearchSession.Results.Count)
                        {
                            this._currentSearchSession.CurrentResultIndex = 0;
                        }
                    }
                    else if (this._currentSearchSession.Results.Count == 0)
                    {
                        this.IsAlertNeeded = true;
                        this._currentSearchSession.Clear();
                    }

                    // Navigation targets the cell just replaced, held in navigateTo, not the match
                    // now at the cursor. The next Replace acts on the match at the updated index.
                    await this.Parent.FindReplaceControllerInstance.NavigateToResultAsync(navigateTo).ConfigureAwait(false);
                    await InvokeAsync(this.StateHasChanged).ConfigureAwait(false);
                }
            }
        }

        private async Task OnReplaceAllClick()
        {
            if (this._currentSearchSession == null)
            {
                this._currentSearchSession = await this.Parent!.FindReplaceControllerInstance!.FindAsync(this.GetCurrentFindOptions()).ConfigureAwait(false);
            }

            // Empty replacement text returns without replacing anything or showing a count.
            if (string.IsNullOrEmpty(this.ReplaceText))
            {
                return;
            }

            // Fresh options are built for the replace-all call from the controls as they are at
            // click time.
            FindOptions currentOptions = this.GetCurrentFindOptions();

            if (this.Parent != null && this.Parent.FindReplaceControllerInstance != null)
            {
                // ReplaceAllAsync returns the number of replacements. That count is shown in the
                // replace alert span, followed by the localized message and then the replacement
                // text.
                int count = await this.Parent.FindReplaceControllerInstance.ReplaceAllAsync(currentOptions).ConfigureAwait(false);
                // Broadcasts a content change for the active sheet, passing only its name, so the
                // notification names the active sheet even when scope is Workbook.
                this.Parent.EventAggregator.Notify("ContentStateChange", this.Parent.GetActiveSheet().Name);
                // Shows the count message. IsAlertNeeded is not cleared here, and if it is set it
                // takes precedence in the render tree.
                this.IsReplaceAllAlertNeeded = true;
                this.ReplaceAllCount = count;
                await InvokeAsync(this.StateHasChanged).ConfigureAwait(false);
            }
        }

        private async Task OnFindTextChanged(InputEventArgs args)
        {
            // Null input is stored as an empty string, so the emptiness checks below treat both
            // the same way.
            this.FindText = args.Value ?? string.Empty;
            // The cached results belong to the old text, so the next Find, Replace or Replace All
            // searches again.
            this._currentSearchSession = null; // Invalidate session on text change
            this.IsReplaceAllAlertNeeded = false;
            // Only the active worksheet's IsPasswordProtected flag gates the replace buttons, and
            // it is read on every keystroke.
            bool isProtected = this.Parent!.ExcelLibrary.GetActiveWorksheet().IsPasswordProtected;
            // Worked cases: find "a" with empty replace text on an unprotected sheet leaves the
            // replace flags as they were. Find "a" with replace "b" on an unprotected sheet
            // enables both. Any find text on a protected sheet disables both.
            if (!string.IsNullOrEmpty(this.FindText))
            {
                this.IsFindPreviousDisabled = false;
                this.IsFindNextDisabled = false;
                if (!string.IsNullOrEmpty(this.FindText) && !string.IsNullOrEmpty(this.ReplaceText) && !isProtected)
                {
                    this.IsReplaceDisabled = false;
                    this.IsReplaceAllDisabled = false;
                }
                else if (isProtected)
                {
                    this.IsReplaceDisabled = true;
                    this.IsReplaceAllDisabled = true;
                }
            }
            else
            {
                // Clearing the find text disables every action button and hides the no-match
                // alert.
                this.IsFindPreviousDisabled = true;
                this.IsFindNextDisabled = true;
                this.IsAlertNeeded = false;
                this.IsReplaceDisabled = true;
                this.IsReplaceAllDisabled = true;
            }
            // Awaits an already completed task, so the handler finishes synchronously while still
            // fitting the Task-returning callback.
            await Task.CompletedTask.ConfigureAwait(false);
        }

        private async Task OnReplaceTextChanged(InputEventArgs args)
        {
            this.ReplaceText = args.Value ?? string.Empty;
            this.IsReplaceAllAlertNeeded = false;
            // Protection is rechecked here because the active sheet may have changed since the
            // find text was typed.
            bool isProtected = this.Parent!.ExcelLibrary.GetActiveWorksheet().IsPasswordProtected;
            // The replace buttons need both texts and an unprotected active sheet. The find
            // buttons are left to OnFindTextChanged.
            if (!string.IsNullOrEmpty(this.FindText) && !string.IsNullOrEmpty(this.ReplaceText) && !isProtected)
            {
                this.IsReplaceDisabled = false;
                this.IsReplaceAllDisabled = false;
            }
            else
            {
                this.IsReplaceDisabled = true;
                this.IsReplaceAllDisabled = true;
            }
            // Awaits an already completed task, like OnFindTextChanged, so the handler finishes
            // synchronously.
            await Task.CompletedTask.ConfigureAwait(false);
        }

        private FindOptions GetCurrentFindOptions()
        {
            // Built afresh on every call from the live controls, so each action uses the settings
            // shown at click time. It requires the dropdown and checkbox references, which exist
            // only after the dialog has rendered. ContentType is always Text, and ReplacementText
            // is included even for find-only calls.
            FindOptions options = new FindOptions
            {
                SearchText = this.FindText,
                ReplacementText = this.ReplaceText,
                SearchScope = SearchScopeDropdown!.Index == 1 ? SearchScope.Workbook : SearchScope.Sheet,
                ContentType = SearchContentType.Text,
                MatchCase = _matchCaseCheckboxRef!.Checked,
                MatchEntireCell = _matchCaseContentCheckboxRef!.Checked,
                SearchDirection = MapSearchByToDirection(SearchByDropdown!.Value)
            };
            return options;
        }

        /// Helper method to map dropdown value to SearchDirection
        private static SearchDirection MapSearchByToDirection(string searchByValue)
        {
            // Any value other than "By Columns", including null, falls through to row order.
            switch (searchByValue)
            {
                case "By Columns":
                    return SearchDirection.ByColumns;
                default:
                    return SearchDirection.ByRows;
            }
        }

        /// <summary>
        /// Event handler for closing the dialog.
        /// </summary>
        internal  void OnDialogClose(BeforeCloseEventArgs args)
        {
            // Runs when the dialog itself closes, for example from its close icon. Unlike
            // HideAsync it keeps the find and replace text and requests no re-render.
            this.FindReplaceDialog?.Dispose();
            IsVisible = false;
        }

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            // Element IDs combine a fixed prefix with InstanceId, so several spreadsheets on one
            // page do not share IDs.
            var dialogId = $"find-replace-dialog-{this.InstanceId}";
            // The dialog exists in the render tree only while visible. Its child components and
            // captured references are recreated each time it opens, which is why the dropdown
            // indexes are restored from fields.
            if (IsVisible)
            {
                __builder.OpenComponent<global::Syncfusion.Blazor.Popups.SfDialog>(0);
                __builder.AddComponentParameter(1, "ID", (string)(dialogId));
                // Target points at the parent spreadsheet's element ID, so the dialog is
                // positioned within that element.
                __builder.AddComponentParameter(2, "Target", (string)("#" + Parent!.ID));
                __builder.AddComponentParameter(3, "AllowDragging", (bool)(true));
                __builder.AddComponentParameter(4, "ShowCloseIcon", (bool)(true));
                __builder.AddComponentParameter(5, "Width", "540px");
                __builder.AddComponentParameter(6, "Height", "auto");
                __builder.AddComponentParameter(7, "CssClass", "e-find-dlg");
                __builder.AddComponentParameter(8, "Visible", (bool)(IsVisible));
                // Two-way binding of Visible: when the dialog changes its own visibility,
                // IsVisible is updated to match.
                __builder.AddComponentParameter(9, "VisibleChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<bool>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => IsVisible = __value, IsVisible)));
                __builder.AddAttribute(10, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                    __builder2.OpenComponent<global::Syncfusion.Blazor.Popups.DialogEvents>(11);
                    // Routes the dialog's close event to OnDialogClose, which clears IsVisible.
                    __builder2.AddComponentParameter(12, "OnClose", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Syncfusion.Blazor.Popups.BeforeCloseEventArgs>(this, this.OnDialogClose));
                    __builder2.CloseComponent();
                    __builder2.AddMarkupContent(13, "\r\n        ");
                    __builder2.OpenComponent<global::Syncfusion.Blazor.Popups.DialogTemplates>(14);
                    __builder2.AddAttribute(15, "Header", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                        __builder3.AddContent(16, _localizer!.GetText(SpreadsheetLocaleKeys.FindAndReplace));
                    }
                    ));
                    __builder2.AddAttribute(17, "Content", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                        __builder3.OpenElement(18, "div");
                        __builder3.AddAttribute(19, "class", "e-link-dialog");
                        __builder3.OpenElement(20, "div");
                        __builder3.AddAttribute(21, "class", "e-find");
                        __builder3.OpenElement(22, "div");
                        __builder3.AddAttribute(23, "class", "e-cont");
                        __builder3.OpenElement(24, "p");
                        __builder3.AddAttribute(25, "class", "e-header");
                        __builder3.AddContent(26, _localizer!.GetText(SpreadsheetLocaleKeys.FindWhat));
                        __builder3.CloseElement();
                        __builder3.AddMarkupContent(27, "\r\n                            ");
                        __builder3.OpenComponent<global::Syncfusion.Blazor.Inputs.SfTextBox>(28);
                        __builder3.AddComponentParameter(29, "ID", (string)("find-input-" + InstanceId));
                        __builder3.AddComponentParameter(30, "CssClass", "e-text-findNext");
                        __builder3.AddComponentParameter(31, "Placeholder", (string)(_localizer!.GetText(SpreadsheetLocaleKeys.FindValue)));
                        // Input fires on every keystroke and runs OnFindTextChanged, which updates
                        // FindText, drops the session and recomputes the button states.
                        __builder3.AddComponentParameter(32, "Input", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Syncfusion.Blazor.Inputs.InputEventArgs>(this, this.OnFindTextChanged));
                        __builder3.AddComponentParameter(33, "Width", "100%");
                        __builder3.AddComponentParameter(34, "Value", (string)(FindText));
                        // ValueChanged also writes FindText, so the field stays current whichever
                        // event fires.
                        __builder3.AddComponentParameter(35, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => FindText = __value, FindText)));
                        __builder3.AddComponentParameter(36, "ValueExpression", (System.Linq.Expressions.Expression<System.Func<string>>)(() => FindText));
                        __builder3.CloseComponent();
                        __builder3.CloseElement();
                        __builder3.AddMarkupContent(37, "\r\n\r\n                        \r\n                        ");
                        __builder3.OpenElement(38, "div");
                        __builder3.AddAttribute(39, "class", "e-cont");
                        __builder3.OpenElement(40, "p");
                        __builder3.AddAttribute(41, "class", "e-header");
                        __builder3.AddContent(42, _localizer!.GetText(SpreadsheetLocaleKeys.ReplaceWith));
                        __builder3.CloseElement();
                        __builder3.AddMarkupContent(43, "\r\n                            ");
                        __builder3.OpenComponent<global::Syncfusion.Blazor.Inputs.SfTextBox>(44);
                        __builder3.AddComponentParameter(45, "ID", (string)("replace-input-" + InstanceId));
                        __builder3.AddComponentParameter(46, "CssClass", "e-text-replaceInp");
                        __builder3.AddComponentParameter(47, "Placeholder", (string)(_localizer!.GetText(SpreadsheetLocaleKeys.ReplaceValue)));
                        // Each keystroke runs OnReplaceTextChanged, which only recomputes the
                        // replace buttons and leaves the cached session intact.
                        __builder3.AddComponentParameter(48, "Input", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Syncfusion.Blazor.Inputs.InputEventArgs>(this, this.OnReplaceTextChanged));
                        __builder3.AddComponentParameter(49, "Width", "100%");
                        __builder3.AddComponentParameter(50, "Value", (string)(ReplaceText));
                        __builder3.AddComponentParameter(51, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => ReplaceText = __value, ReplaceText)));
                        __builder3.AddComponentParameter(52, "ValueExpression", (System.Linq.Expressions.Expression<System.Func<string>>)(() => ReplaceText));
                        __builder3.CloseComponent();
                        __builder3.CloseElement();
                        __builder3.AddMarkupContent(53, "\r\n\r\n                        \r\n                        ");
                        __builder3.OpenElement(54, "div");
                        __builder3.AddAttribute(55, "class", "e-search-options");
                        __builder3.OpenElement(56, "div");
                        __builder3.AddAttribute(57, "class", "e-search-options-container");
                        __builder3.OpenElement(58, "p");
                        __builder3.AddAttribute(59, "class", "e-header");
                        __builder3.AddContent(60, _localizer!.GetText(SpreadsheetLocaleKeys.SearchWithin));
                        __builder3.CloseElement();
                        // Restores the last chosen scope index from _firstOperatorDropdownIndex
                        // when the dialog is rebuilt, 0 for Sheet and 1 for Workbook.
                        int dropdownIndex = this._firstOperatorDropdownIndex != 0 ? this._firstOperatorDropdownIndex : 0;
                        __builder3.OpenComponent<global::Syncfusion.Blazor.DropDowns.SfDropDownList<string, DropdownOption>>(61);
                        __builder3.AddComponentParameter(62, "ID", (string)("search-scope-dropdown-" + InstanceId));
                        __builder3.AddComponentParameter(63, "CssClass", "e-search-within");
                        __builder3.AddComponentParameter(64, "Index", (int?)(dropdownIndex));
                        __builder3.AddComponentParameter(65, "DataSource", (System.Collections.Generic.IEnumerable<DropdownOption>?)(SearchScopeOptions));
                        __builder3.AddComponentParameter(66, "Width", "100%");
                        __builder3.AddAttribute(67, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                            __builder4.OpenComponent<global::Syncfusion.Blazor.DropDowns.DropDownListFieldSettings>(68);
                            __builder4.AddComponentParameter(69, "Text", "Text");
                            __builder4.AddComponentParameter(70, "Value", "Value");
                            __builder4.CloseComponent();
                            __builder4.AddMarkupContent(71, "\r\n                                    ");
                            __builder4.OpenComponent<global::Syncfusion.Blazor.DropDowns.DropDownListEvents<string, DropdownOption>>(72);
                            // A scope change records the new index and drops the cached session.
                            __builder4.AddComponentParameter(73, "ValueChange", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Syncfusion.Blazor.DropDowns.ChangeEventArgs<string, DropdownOption>>(this, this.OnScopeTextChanged));
                            __builder4.CloseComponent();
                        }
                        ));
                        // Keeps the live dropdown so GetCurrentFindOptions can read its Index
                        // directly.
                        __builder3.AddComponentReferenceCapture(74, (__value) => {
                            SearchScopeDropdown = (Syncfusion.Blazor.DropDowns.SfDropDownList<string, DropdownOption>)__value;
                        }
                        );
                        __builder3.CloseComponent();
                        __builder3.CloseElement();
                        __builder3.AddMarkupContent(75, "\r\n                            ");
                        __builder3.OpenElement(76, "div");
                        __builder3.AddAttribute(77, "class", "e-search-options-container");
                        __builder3.OpenElement(78, "p");
                        __builder3.AddAttribute(79, "class", "e-header");
                        __builder3.AddContent(80, _localizer!.GetText(SpreadsheetLocaleKeys.SearchBy));
                        __builder3.CloseElement();
                        // Restores the last row or column choice in the same way, 0 for By Rows
                        // and 1 for By Columns.
                        int dropdownIndex1 = this._secondOperatorDropdownIndex != 0 ? this._secondOperatorDropdownIndex : 0;
                        __builder3.OpenComponent<global::Syncfusion.Blazor.DropDowns.SfDropDownList<string, DropdownOption>>(81);
                        __builder3.AddComponentParameter(82, "ID", (string)("search-by-dropdown-" + InstanceId));
                        __builder3.AddComponentParameter(83, "CssClass", "e-searchby");
                        __builder3.AddComponentParameter(84, "Index", (int?)(dropdownIndex1));
                        __builder3.AddComponentParameter(85, "DataSource", (System.Collections.Generic.IEnumerable<DropdownOption>?)(SearchByOptions));
                        __builder3.AddComponentParameter(86, "Width", "100%");
                        __builder3.AddAttribute(87, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                            __builder4.OpenComponent<global::Syncfusion.Blazor.DropDowns.DropDownListFieldSettings>(88);
                            __builder4.AddComponentParameter(89, "Text", "Text");
                            __builder4.AddComponentParameter(90, "Value", "Value");
                            __builder4.CloseComponent();
                            __builder4.AddMarkupContent(91, "\r\n                                    ");
                            __builder4.OpenComponent<global::Syncfusion.Blazor.DropDowns.DropDownListEvents<string, DropdownOption>>(92);
                            // A search-by change records the new index only and leaves the cached
                            // session in place.
                            __builder4.AddComponentParameter(93, "ValueChange", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Syncfusion.Blazor.DropDowns.ChangeEventArgs<string, DropdownOption>>(this, this.OnSearchByTextChanged));
                            __builder4.CloseComponent();
                        }
                        ));
                        // Keeps the live dropdown so GetCurrentFindOptions can read its Value.
                        __builder3.AddComponentReferenceCapture(94, (__value) => {
                            SearchByDropdown = (Syncfusion.Blazor.DropDowns.SfDropDownList<string, DropdownOption>)__value;
                        }
                        );
                        __builder3.CloseComponent();
                        __builder3.CloseElement();
                        __builder3.CloseElement();
                        __builder3.AddMarkupContent(95, "\r\n                       \r\n                        ");
                        __builder3.OpenElement(96, "div");
                        __builder3.AddAttribute(97, "class", "e-findCheck");
                        __builder3.OpenElement(98, "div");
                        __builder3.AddAttribute(99, "class", "e-checkbox-wrapper e-wrapper e-findnreplace-casecheckbox");
                        // The match-case checkbox starts unchecked on every open, because the
                        // dialog is rebuilt. Its reference is stored in _matchCaseCheckboxRef.
                        __Blazor.Syncfusion.Blazor.Spreadsheet.Internal.FindAndReplaceDialog.TypeInference.CreateSfCheckBox_0(__builder3, 100, 101, "e-findnreplace-checkcase", 102, false, 103, _localizer!.GetText(SpreadsheetLocaleKeys.MatchCase), 104, (Syncfusion.Blazor.Buttons.SfCheckBox<bool> __value) => _matchCaseCheckboxRef = __value);
                        __builder3.CloseElement();
                        __builder3.AddMarkupContent(105, "\r\n                            ");
                        __builder3.OpenElement(106, "div");
                        __builder3.AddAttribute(107, "class", "e-checkbox-wrapper e-wrapper e-findnreplace-exactmatchcheckbox");
                        // The entire-cell checkbox also starts unchecked on each open. Its
                        // reference is stored in _matchCaseContentCheckboxRef.
                        __Blazor.Syncfusion.Blazor.Spreadsheet.Internal.FindAndReplaceDialog.TypeInference.CreateSfCheckBox_1(__builder3, 108, 109, "e-findnreplace-checkmatch", 110, false, 111, _localizer!.GetText(SpreadsheetLocaleKeys.MatchEntireCell), 112, (Syncfusion.Blazor.Buttons.SfCheckBox<bool> __value) => _matchCaseContentCheckboxRef = __value);
                        __builder3.CloseElement();
                        __builder3.CloseElement();
                        __builder3.CloseElement();
                        __builder3.CloseElement();
                        // Only one message is shown at a time, and the no-match alert takes
                        // precedence over the replace-all count.
                        if (IsAlertNeeded)
                        {
                            __builder3.OpenElement(113, "span");
                            __builder3.AddAttribute(114, "class", "e-find-alert-span");
                            __builder3.AddContent(115, _localizer!.GetText(SpreadsheetLocaleKeys.FindValidation));
                            __builder3.CloseElement();
                        }
                        else if (IsReplaceAllAlertNeeded)
                        {
                            __builder3.OpenElement(116, "span");
                            __builder3.AddAttribute(117, "class", "e-replace-alert-span");
                            // With ReplaceAllCount 3 and ReplaceText "b", the span reads 3, a
                            // space, the localized message, a space, then b.
                            __builder3.AddContent(118, ReplaceAllCount);
                            __builder3.AddContent(119, " ");
                            __builder3.AddContent(120, _localizer!.GetText(SpreadsheetLocaleKeys.ReplaceAllValidation));
                            __builder3.AddContent(121, " ");
                            __builder3.AddContent(122, ReplaceText);
                            __builder3.CloseElement();
                        }
                    }
                    ));
                    __builder2.CloseComponent();
                    __builder2.AddMarkupContent(123, "\r\n        ");
                    __builder2.OpenComponent<global::Syncfusion.Blazor.Popups.DialogButtons>(124);
                    __builder2.AddAttribute(125, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                        __builder3.OpenComponent<global::Syncfusion.Blazor.Popups.DialogButton>(126);
                        // Find Previous. Its Disabled state comes from IsFindPreviousDisabled,
                        // which depends on non-empty find text.
                        __builder3.AddComponentParameter(127, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, this.OnFindPrevious));
                        __builder3.AddComponentParameter(128, "IsPrimary", (bool)(true));
                        __builder3.AddComponentParameter(129, "Content", (string)(_localizer!.GetText(SpreadsheetLocaleKeys.FindPrevious)));
                        __builder3.AddComponentParameter(130, "Disabled", (bool)(IsFindPreviousDisabled));
                        __builder3.AddComponentParameter(131, "CssClass", "e-find-dlg e-btn-findPrevious e-primary e-flat");
                        __builder3.CloseComponent();
                        __builder3.AddMarkupContent(132, "\r\n            ");
                        __builder3.OpenComponent<global::Syncfusion.Blazor.Popups.DialogButton>(133);
                        // Find Next, enabled by the same find-text rule as Find Previous.
                        __builder3.AddComponentParameter(134, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, this.OnFindNext));
                        __builder3.AddComponentParameter(135, "IsPrimary", (bool)(true));
                        __builder3.AddComponentParameter(136, "Content", (string)(_localizer!.GetText(SpreadsheetLocaleKeys.FindNext)));
                        __builder3.AddComponentParameter(137, "Disabled", (bool)(IsFindNextDisabled));
                        __builder3.AddComponentParameter(138, "CssClass", "e-find-dlg e-btn-findNext e-primary e-flat");
                        __builder3.CloseComponent();
                        __builder3.AddMarkupContent(139, "\r\n            ");
                        __builder3.OpenComponent<global::Syncfusion.Blazor.Popups.DialogButton>(140);
                        // Replace, disabled unless both texts are present and the active sheet is
                        // not protected.
                        __builder3.AddComponentParameter(141, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, this.OnReplaceClick));
                        __builder3.AddComponentParameter(142, "IsPrimary", (bool)(true));
                        __builder3.AddComponentParameter(143, "Content", (string)(_localizer!.GetText(SpreadsheetLocaleKeys.ReplaceButton)));
                        __builder3.AddComponentParameter(144, "Disabled", (bool)(IsReplaceDisabled));
                        __builder3.AddComponentParameter(145, "CssClass", "e-find-dlg e-btn-replace e-primary e-flat");
                        __builder3.CloseComponent();
                        __builder3.AddMarkupContent(146, "\r\n            ");
                        __builder3.OpenComponent<global::Syncfusion.Blazor.Popups.DialogButton>(147);
                        // Replace All, governed by the same rule as Replace.
                        __builder3.AddComponentParameter(148, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, this.OnReplaceAllClick));
                        __builder3.AddComponentParameter(149, "IsPrimary", (bool)(true));
                        __builder3.AddComponentParameter(150, "Content", (string)(_localizer!.GetText(SpreadsheetLocaleKeys.ReplaceAll)));
                        __builder3.AddComponentParameter(151, "Disabled", (bool)(IsReplaceAllDisabled));
                        __builder3.AddComponentParameter(152, "CssClass", "e-find-dlg e-btn-replaceAll e-primary e-flat");
                        __builder3.CloseComponent();
                        __builder3.AddMarkupContent(153, "\r\n            ");
                        __builder3.OpenComponent<global::Syncfusion.Blazor.Popups.DialogButton>(154);
                        // Cancel has no Disabled binding, so it is always clickable. It clears
                        // both texts through HideAsync.
                        __builder3.AddComponentParameter(155, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, this.OnCloseClick));
                        __builder3.AddComponentParameter(156, "Content", (string)(_localizer!.GetText(SpreadsheetLocaleKeys.Cancel)));
                        __builder3.AddComponentParameter(157, "CssClass", "e-flat");
                        __builder3.CloseComponent();
                    }
                    ));
                    __builder2.CloseComponent();
                }
                ));
                // Captures the dialog so the close paths can dispose it. The reference is replaced
                // each time the dialog is rendered again.
                __builder.AddComponentReferenceCapture(158, (__value) => {
                    FindReplaceDialog = (Syncfusion.Blazor.Popups.SfDialog)__value;
                }
                );
                __builder.CloseComponent();
            }
        }
    }
}
