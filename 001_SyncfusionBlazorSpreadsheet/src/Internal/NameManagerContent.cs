/*
 * Stages edits to the spreadsheet's named ranges inside the name manager dialog, and renders the
 * form and list for them. On initialization it subscribes to the spreadsheet's ApplyChanges,
 * DiscardChanges and SelectionChanged events. It then copies the workbook's named ranges into a
 * working list and prefills the range box from the active sheet's selection. Add, edit and delete
 * change only the working list, and each change is recorded in AddedRanges, UpdatedRanges or
 * DeletedRanges. Nothing reaches the workbook until ApplyChanges passes those lists to the
 * NamedRangeController, and every input or state change reports IsFormValid to the parent.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Data.Common;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Generic;
using System.Threading.Tasks;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Lists;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// Represents the content of the name manager dialog, containing the form to define or edit named ranges.
    /// </summary>
    public class NameManagerContent : ComponentBase, IDisposable
    {
        /// <summary>
        /// Supplied by the enclosing SfSpreadsheet. Most methods use it without a null check, so
        /// the component must be rendered inside one.
        /// </summary>
        [CascadingParameter]
        private SfSpreadsheet Spreadsheet { get; set; }

        /// <summary>
        /// Event callback that is triggered when the validation state of the form changes, allowing the parent component to enable or disable the apply button accordingly.
        /// </summary>
        [Parameter]
        public EventCallback<bool> OnValidationStateChanged { get; set; }

        private List<NamedRangeInfo> OriginalNamedRanges { get; set; } = new List<NamedRangeInfo>();
        /// <summary>
        /// Working copy of the named ranges shown in the list. Add, update and delete change it
        /// immediately, while the workbook changes only through the staged lists below.
        /// </summary>
        private List<NamedRangeInfo> NamedRanges { get; set; } = new List<NamedRangeInfo>();
        /// <summary>
        /// Entries created during this session that the workbook does not have yet. Deleting one of
        /// them removes it from here instead of staging a deletion.
        /// </summary>
        private List<NamedRangeInfo> AddedRanges { get; set; } = new List<NamedRangeInfo>();
        /// <summary>
        /// Copies of pre-existing entries removed in this session, handed to ProcessDeletedRanges
        /// on apply.
        /// </summary>
        private List<NamedRangeInfo> DeletedRanges { get; set; } = new List<NamedRangeInfo>();
        /// <summary>
        /// Each update is stored as a (before, after) pair. Item1 is a separate copy made by
        /// CreateOriginalRange, and Item2 is the same object placed into NamedRanges.
        /// </summary>
        private List<System.Tuple<NamedRangeInfo, NamedRangeInfo>> UpdatedRanges { get; set; } = new List<System.Tuple<NamedRangeInfo, NamedRangeInfo>>();
        /// <summary>
        /// Dropdown choices: "Workbook" first, then every sheet name in sheet order.
        /// </summary>
        private List<string> ScopeOptions { get; set; } = new List<string>();

        private string CurrentName { get; set; } = string.Empty;
        private string CurrentRange { get; set; } = string.Empty;
        /// <summary>
        /// Scope of the entry being typed: either "Workbook" or one of the sheet names in
        /// ScopeOptions.
        /// </summary>
        private string CurrentScope { get; set; } = "Workbook";
        /// <summary>
        /// Messages returned by NamedRangeValidator, where an empty string means no error. Any
        /// non-empty value keeps IsFormValid false and is shown under its input.
        /// </summary>
        private string NameError { get; set; } = string.Empty;
        private string RangeError { get; set; } = string.Empty;
        private bool IsScopeSelectionEnabled { get; set; } = true;
        /// <summary>
        /// True from EditNamedRange until UpdateNamedRange succeeds or CancelEdit runs. It switches
        /// the form buttons and stops selection changes from overwriting the range box.
        /// </summary>
        private bool IsEditing { get; set; } = false;
        /// <summary>
        /// The list entry being edited. Its Name locates the entry to replace, and its ActiveCell
        /// is carried into the updated entry.
        /// </summary>
        private NamedRangeInfo EditingRange { get; set; }

        // Original values for change detection
        private string OriginalName { get; set; } = string.Empty;
        /// <summary>
        /// Holds the address with any sheet prefix already stripped, matching what the range box
        /// shows, so an untouched box compares equal.
        /// </summary>
        private string OriginalRange { get; set; } = string.Empty;
        private string OriginalScope { get; set; } = string.Empty;

        /// <summary>
        /// Meaningful only while editing: the Update button stays disabled until the name, range or
        /// scope differs from the values captured in EditNamedRange. The comparison is ordinal and
        /// case-sensitive, so changing "a1:b2" to "A1:B2" counts as a change.
        /// </summary>
        private bool HasChanges => IsEditing &&
            (CurrentName != OriginalName ||
             CurrentRange != OriginalRange ||
             CurrentScope != OriginalScope);

        /// <summary>
        /// Gets a value indicating whether the name manager form is valid and ready for submission.
        /// </summary>
        public bool IsFormValid => string.IsNullOrEmpty(NameError)
            && string.IsNullOrEmpty(RangeError)
            && !string.IsNullOrEmpty(CurrentName)
            && !string.IsNullOrEmpty(CurrentRange);

        /// <summary>
        /// Name of the list entry under the mouse pointer. The item template shows the edit and
        /// delete buttons only on entries whose Name matches it.
        /// </summary>
        private string ActiveRangeId { get; set; }

        /// <summary>
        /// Called from the item template's mouseover handler. The re-render that follows an
        /// EventCallback applies the visible class.
        /// </summary>
        internal async Task ShowRangeActions(string name)
        {
            ActiveRangeId = name;
        }

        internal async Task HideRangeActions()
        {
            ActiveRangeId = null;
        }

        /// <summary>
        /// Reports IsFormValid to the parent only when a callback is bound. Synchronous callers
        /// start this task and discard it without awaiting.
        /// </summary>
        internal async Task NotifyValidationStateChanged()
        {
            if (OnValidationStateChanged.HasDelegate)
            {
                await OnValidationStateChanged.InvokeAsync(IsFormValid).ConfigureAwait(false);
            }
        }

        /// <inheritdoc/>
        protected override void OnInitialized()
        {
            // Subscribe to events first
            SubscribeToEvents();

            // Initialize collections
            InitializeScopeOptions();
            // The working list must be filled before GetCurrentSelection runs, because the default
            // name "Range_n" is numbered from its count.
            RefreshNamedRanges();

            // Get the current selection after initialization
            Sheet activeSheet = Spreadsheet.GetActiveSheet();
            // Prefills the range box and a default name from whatever is selected when the dialog
            // opens.
            GetCurrentSelection(activeSheet);

            // Initial validation state
            _ = NotifyValidationStateChanged();
        }

        /// <summary>
        /// Registers the handlers that the dialog host raises through the event aggregator. Dispose
        /// removes the same three names.
        /// </summary>
        private void SubscribeToEvents()
        {
            Spreadsheet?.EventAggregator.Add("ApplyChanges", new Action<object>(ApplyChanges));
            Spreadsheet?.EventAggregator.Add("DiscardChanges", new Action<object>(DiscardChanges));
            Spreadsheet?.EventAggregator.Add("SelectionChanged", new Action<object>(OnSelectionChanged));
        }

        private void InitializeScopeOptions()
        {
            ScopeOptions.Add("Workbook");
            foreach (var sheet in Spreadsheet.Spreadsheets)
            {
                ScopeOptions.Add(sheet.Name);
            }
            // The scope can be chosen only when the workbook has more than one sheet.
            IsScopeSelectionEnabled = Spreadsheet.Spreadsheets.Count > 1;
        }

        /// <summary>
        /// Rebuilds the working list from the workbook's current named ranges as new NamedRangeInfo
        /// copies, so edits in the dialog never touch the workbook's own objects. The staged lists
        /// are left as they are.
        /// </summary>
        internal void RefreshNamedRanges()
        {
            NamedRanges = Spreadsheet.NamedRanges
                .Select(nr => new NamedRangeInfo
                {
                    Name = nr.Name,
                    Range = NamedRangeController.CleanRangeAddress(nr.Range),
                    Scope = nr.Scope,
                    ActiveCell = nr.ActiveCell
                })
                .ToList();
        }

        /// <summary>
        /// Copies the active sheet's selection into the range box and supplies a default name. A
        /// null sheet or an empty selection leaves the form unchanged.
        /// </summary>
        internal void GetCurrentSelection(Sheet activeSheet)
        {
            if (activeSheet == null || string.IsNullOrEmpty(activeSheet.SelectedRange))
            {
                return;
            }

            UpdateCurrentRange(activeSheet.SelectedRange);
            SetDefaultNameIfNeeded();

            _ = NotifyValidationStateChanged();
        }

        /// <summary>
        /// Turns the sheet's space-separated selection into a comma-separated list in which every
        /// part is a start:end pair. A single cell has no colon and is doubled, so "A1 B2:C3"
        /// becomes "A1:A1,B2:C3".
        /// </summary>
        private void UpdateCurrentRange(string selectedRange)
        {
            string[] rangeParts = selectedRange.Split(' ');
            for (int i = 0; i < rangeParts.Length; i++)
            {
                if (!rangeParts[i].Contains(':', StringComparison.OrdinalIgnoreCase))
                {
                    rangeParts[i] += ":" + rangeParts[i];
                }
            }
            CurrentRange = string.Join(",", rangeParts);
        }

        /// <summary>
        /// Keeps any name the user already typed. Otherwise the name is numbered one past the
        /// current list size, so with two entries it becomes "Range_3".
        /// </summary>
        private void SetDefaultNameIfNeeded()
        {
            if (string.IsNullOrEmpty(CurrentName))
            {
                CurrentName = $"Range_{NamedRanges.Count + 1}";
            }
        }

        /// <summary>
        /// Ignored while editing, so selecting cells does not replace the range being edited.
        /// Otherwise the range box follows the sheet selection.
        /// </summary>
        internal void OnSelectionChanged(object args)
        {
            if (!IsEditing)
            {
                var activeSheet = Spreadsheet.GetActiveSheet();
                GetCurrentSelection(activeSheet);
            }
        }

        /// <summary>
        /// A null value sets CurrentName to null, which IsFormValid treats like an empty name.
        /// Validation runs on every keystroke and replaces any earlier message.
        /// </summary>
        internal async Task OnNameInput(ChangeEventArgs args)
        {
            CurrentName = args.Value?.ToString();
            NameError = NamedRangeValidator.ValidateName(CurrentName, NamedRanges, EditingRange, Spreadsheet);
            await NotifyValidationStateChanged().ConfigureAwait(false);
        }

        /// <summary>
        /// Same flow as OnNameInput: each keystroke stores the text, revalidates it and reports the
        /// new form state.
        /// </summary>
        internal async Task OnRangeInput(ChangeEventArgs args)
        {
            CurrentRange = args.Value?.ToString();
            RangeError = NamedRangeValidator.ValidateRange(CurrentRange, Spreadsheet);
            await NotifyValidationStateChanged().ConfigureAwait(false);
        }

        /// <summary>
        /// Loads an entry into the form for editing. The stored range is cleaned and, if it has a
        /// sheet prefix, reduced to bare addresses, so "Sheet1!A1:B2" becomes "A1:B2". Original and
        /// current values start out identical, so HasChanges is false and Update stays disabled
        /// until something is changed.
        /// </summary>
        internal void EditNamedRange(NamedRangeInfo namedRange)
        {
            IsEditing = true;
            EditingRange = namedRange;

            string rangeToEdit = NamedRangeController.CleanRangeAddress(namedRange.Range);
            if (rangeToEdit.Contains('!', StringComparison.OrdinalIgnoreCase))
            {
                rangeToEdit = GetRangeAddressOnly(rangeToEdit);
            }

            OriginalName = namedRange.Name;
            OriginalRange = rangeToEdit;
            OriginalScope = namedRange.Scope;

            CurrentName = namedRange.Name;
            CurrentRange = rangeToEdit;
            CurrentScope = namedRange.Scope;

            _ = NotifyValidationStateChanged();
        }

        /// <summary>
        /// Leaves edit mode and clears every form field and error. It then refills the range box
        /// and a default name from the current selection, as for a fresh add.
        /// </summary>
        internal void CancelEdit()
        {
            IsEditing = false;
            EditingRange = null;
            CurrentName = string.Empty;
            CurrentRange = string.Empty;
            CurrentScope = "Workbook";
            OriginalName = string.Empty;
            OriginalRange = string.Empty;
            OriginalScope = string.Empty;
            NameError = string.Empty;
            RangeError = string.Empty;

            // Get fresh selection from active sheet
            var activeSheet = Spreadsheet.GetActiveSheet();
            GetCurrentSelection(activeSheet);

            _ = NotifyValidationStateChanged();
        }

        /// <summary>
        /// Stages a new entry. The range is normalized first, and the active cell is derived from
        /// that range and the sheet's active cell. If the range has no data, the controller shows
        /// its error and the form keeps its values so the user can correct them.
        /// </summary>
        internal void AddNamedRange()
        {
            CurrentRange = SfSpreadsheet.NormalizeMultipleRanges(CurrentRange);
            var activeSheet = Spreadsheet.GetActiveSheet();

            string activeCell = NamedRangeController.DetermineActiveCell(CurrentRange, activeSheet.ActiveCell);

            if (!Spreadsheet.NamedRangeController.RangeHasData(CurrentRange, CurrentScope))
            {
                Spreadsheet.NamedRangeController.ShowNoDataError();
                return;
            }

            var newRange = new NamedRangeInfo
            {
                Name = CurrentName,
                Range = CurrentRange,
                Scope = CurrentScope,
                ActiveCell = activeCell
            };

            // The entry goes into the working list, so it appears at once, and into AddedRanges,
            // so ApplyChanges writes it. Both lists hold the same object.
            NamedRanges.Add(newRange);
            AddedRanges.Add(newRange);
            // Clearing the name lets GetCurrentSelection assign the next default, numbered from
            // the list that now includes the new entry. The scope is kept for the next entry.
            CurrentName = string.Empty;
            CurrentRange = string.Empty;

            GetCurrentSelection(activeSheet);
            _ = NotifyValidationStateChanged();
        }

        /// <summary>
        /// Commits the form to the entry being edited. Errors are cleared first, and the same data
        /// check used in AddNamedRange can end the method with edit mode still on.
        /// </summary>
        internal void UpdateNamedRange()
        {
            NameError = string.Empty;
            RangeError = string.Empty;

            var activeSheet = Spreadsheet.GetActiveSheet();

            // Normalize multiple ranges at once
            CurrentRange = SfSpreadsheet.NormalizeMultipleRanges(CurrentRange);

            if (!Spreadsheet.NamedRangeController.RangeHasData(CurrentRange, CurrentScope))
            {
                Spreadsheet.NamedRangeController.ShowNoDataError();
                return;
            }

            // The before values are copied from EditingRange and the after values come from the
            // form, reusing the original ActiveCell.
            var originalRange = CreateOriginalRange();
            var updatedRange = CreateUpdatedRange();

            UpdateNamedRangeInList(originalRange, updatedRange, activeSheet);
            _ = NotifyValidationStateChanged();
        }

        private NamedRangeInfo CreateOriginalRange()
        {
            return new NamedRangeInfo
            {
                Name = EditingRange.Name,
                Range = EditingRange.Range,
                Scope = EditingRange.Scope,
                ActiveCell = EditingRange.ActiveCell
            };
        }

        private NamedRangeInfo CreateUpdatedRange()
        {
            return new NamedRangeInfo
            {
                Name = CurrentName,
                Range = CurrentRange,
                Scope = CurrentScope,
                ActiveCell = EditingRange.ActiveCell
            };
        }

        /// <summary>
        /// Replaces the first working-list entry whose Name matches the edited entry's name, and
        /// stages the (before, after) pair even when none matched, unless the entry was added in
        /// this session, in which case its staged addition is replaced. It then leaves edit mode
        /// and loads the selection into the emptied form.
        /// </summary>
        private void UpdateNamedRangeInList(NamedRangeInfo originalRange, NamedRangeInfo updatedRange, Sheet activeSheet)
        {
            int index = NamedRanges.FindIndex(nr => nr.Name == EditingRange.Name);

            if (index >= 0)
            {
                NamedRanges[index] = updatedRange;
            }

            int addedIndex = AddedRanges.FindIndex(nr => ReferenceEquals(nr, EditingRange));
            if (addedIndex >= 0)
            {
                AddedRanges[addedIndex] = updatedRange;
            }
            else
            {
                UpdatedRanges.Add(new System.Tuple<NamedRangeInfo, NamedRangeInfo>(originalRange, updatedRange));
            }
            CurrentName = string.Empty;
            CurrentRange = string.Empty;
            IsEditing = false;
            EditingRange = null;

            GetCurrentSelection(activeSheet);
        }

        /// <summary>
        /// Removes every entry with the same name and scope from the working list. If one of them
        /// was added in this session, dropping it from AddedRanges is enough because the workbook
        /// never received it. Otherwise a copy is staged for deletion.
        /// </summary>
        internal void DeleteNamedRange(NamedRangeInfo namedRange)
        {
            NamedRanges.RemoveAll(nr => nr.Name == namedRange.Name && nr.Scope == namedRange.Scope);

            int addedCount = AddedRanges.RemoveAll(nr => nr.Name == namedRange.Name && nr.Scope == namedRange.Scope);

            if (addedCount == 0)
            {
                var deleteSource = namedRange;
                System.Tuple<NamedRangeInfo, NamedRangeInfo> staged;
                while ((staged = UpdatedRanges.FindLast(u => u.Item2.Name == deleteSource.Name && u.Item2.Scope == deleteSource.Scope)) != null)
                {
                    UpdatedRanges.Remove(staged);
                    deleteSource = staged.Item1;
                }
                var deleteRange = new NamedRangeInfo
                {
                    Name = deleteSource.Name,
                    Range = deleteSource.Range,
                    Scope = deleteSource.Scope,
                    ActiveCell = deleteSource.ActiveCell
                };
                DeletedRanges.Add(deleteRange);
            }
        }

        /// <summary>
        /// Handler for the dialog's apply event. The active sheet, its index, the scroll offsets
        /// and the selection are read once, before anything changes, and passed unchanged to all
        /// three processing calls.
        /// </summary>
        internal void ApplyChanges(object args)
        {
            Sheet sheet = Spreadsheet.GetActiveSheet();
            int index = Spreadsheet.ActiveSheet;
            double scrollTop = Spreadsheet.VirtualScrollController.ScrollTop;
            double scrollLeft = Spreadsheet.VirtualScrollController.ScrollLeft;
            string selectedRange = sheet.SelectedRange;

            // When TriggerActionBegin returns false, nothing is applied and the staged lists keep
            // their entries.
            if (!Spreadsheet.TriggerActionBegin(nameof(ActionType.NameManager)))
            {
                return;
            }

            // Process deleted ranges
            Spreadsheet.NamedRangeController.ProcessDeletedRanges(DeletedRanges, sheet, index, scrollTop, scrollLeft, selectedRange);

            // Process updated ranges
            Spreadsheet.NamedRangeController.ProcessUpdatedRanges(UpdatedRanges, sheet, index, scrollTop, scrollLeft, selectedRange);

            // Process added ranges
            Spreadsheet.NamedRangeController.ProcessAddedRanges(AddedRanges, sheet, index, scrollTop, scrollLeft, selectedRange);

            // Raised only after deletions, updates and additions have been handed over, in that
            // order.
            Spreadsheet.TriggerActionComplete(nameof(ActionType.NameManager));
        }

        /// <summary>
        /// Handler for the dialog's discard event, which forgets every staged change. The working
        /// list is not rebuilt here; RefreshNamedRanges does that.
        /// </summary>
        internal void DiscardChanges(object args)
        {
            AddedRanges.Clear();
            UpdatedRanges.Clear();
            DeletedRanges.Clear();
        }

        /// <summary>
        /// Builds the list item's subtitle: a sheet name followed by bare addresses. A
        /// Workbook-scoped "Sheet1!A1:B2" shows "Sheet1 A1:B2", and a sheet-scoped entry shows its
        /// scope name instead.
        /// </summary>
        private string GetSheetDisplayName(NamedRangeInfo namedRange)
        {
            string sheetName = namedRange.Scope == "Workbook"
                ? GetWorkbookScopeSheetName(namedRange)
                : namedRange.Scope;

            string rangeOnly = GetRangeAddressOnly(namedRange.Range);
            return sheetName + " " + rangeOnly;
        }

        /// <summary>
        /// For Workbook scope, the sheet name comes from the prefix of the first comma-separated
        /// part, with single quotes trimmed, so "'My Sheet'!A1:B2,Sheet2!C3" gives "My Sheet". A
        /// range without any '!' falls back to the active sheet's name.
        /// </summary>
        private string GetWorkbookScopeSheetName(NamedRangeInfo namedRange)
        {
            if (namedRange.Range.Contains('!', StringComparison.OrdinalIgnoreCase))
            {
                string firstPart = namedRange.Range.Split(',')[0].Trim();
                int exclamationIndex = firstPart.IndexOf('!', StringComparison.OrdinalIgnoreCase);
                return firstPart.Substring(0, exclamationIndex).Trim('\'');
            }

            return Spreadsheet.GetActiveSheet().Name;
        }

        /// <summary>
        /// Strips the sheet prefix from each comma-separated part, trims spaces and rejoins the
        /// parts with commas, so "Sheet1!A1:B2, C3" becomes "A1:B2,C3". Null or empty input returns
        /// an empty string.
        /// </summary>
        internal static string GetRangeAddressOnly(string multiRange)
        {
            if (string.IsNullOrEmpty(multiRange))
            {
                return string.Empty;
            }

            string[] ranges = multiRange.Split(',').Select(r => r.Trim()).ToArray();
            var addresses = new List<string>();

            foreach (string range in ranges)
            {
                if (range.Contains('!', StringComparison.OrdinalIgnoreCase))
                {
                    int exclamationIndex = range.IndexOf('!', StringComparison.OrdinalIgnoreCase);
                    addresses.Add(range.Substring(exclamationIndex + 1));
                }
                else
                {
                    addresses.Add(range);
                }
            }

            return string.Join(",", addresses);
        }

        /// <inheritdoc/>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The numeric sequence arguments are the positions Blazor's diffing matches across
            // renders, so each must stay a fixed literal. Gaps between them are allowed.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "e-spreadsheet-name-manager-content");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "e-spreadsheet-name-manager-form");

            // Name input
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "e-spreadsheet-name-manager-form-group");
            builder.OpenElement(6, "label");
            builder.AddAttribute(7, "for", "nameInput");
            builder.AddContent(8, Spreadsheet.Localizer.GetText(SpreadsheetLocaleKeys.RangeName));
            builder.CloseElement();
            // The text box reports every keystroke through OnInput, so validation runs while the
            // user types.
            builder.OpenComponent<SfTextBox>(10);
            builder.AddComponentParameter(11, "ID", "nameInput");
            builder.AddComponentParameter(12, "Value", CurrentName);
            builder.AddComponentParameter(13, "OnInput", EventCallback.Factory.Create<ChangeEventArgs>(this, new Func<ChangeEventArgs, Task>(OnNameInput)));
            builder.AddComponentParameter(14, "Placeholder", Spreadsheet.Localizer.GetText(SpreadsheetLocaleKeys.EnterRangeName));
            builder.CloseComponent();
            if (!string.IsNullOrEmpty(NameError))
            {
                builder.OpenElement(15, "div");
                builder.AddAttribute(16, "class", "e-spreadsheet-name-manager-error");
                builder.AddContent(17, NameError);
                builder.CloseElement();
            }
            builder.CloseElement();

            // Range input
            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "e-spreadsheet-name-manager-form-group");
            builder.OpenElement(21, "label");
            builder.AddAttribute(22, "for", "rangeInput");
            builder.AddContent(23, Spreadsheet.Localizer.GetText(SpreadsheetLocaleKeys.RangeValue));
            builder.CloseElement();
            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "e-spreadsheet-name-manager-range-input");
            builder.OpenComponent<SfTextBox>(27);
            builder.AddComponentParameter(28, "ID", "rangeInput");
            builder.AddComponentParameter(29, "Value", CurrentRange);
            builder.AddComponentParameter(30, "OnInput", EventCallback.Factory.Create<ChangeEventArgs>(this, new Func<ChangeEventArgs, Task>(OnRangeInput)));
            builder.AddComponentParameter(31, "Placeholder", "e.g.,A1:B10");
            builder.CloseComponent();
            builder.CloseElement();
            if (!string.IsNullOrEmpty(RangeError))
            {
                builder.OpenElement(32, "div");
                builder.AddAttribute(33, "class", "e-spreadsheet-name-manager-error");
                builder.AddContent(34, RangeError);
                builder.CloseElement();
            }
            builder.CloseElement();

            // Form actions
            builder.OpenElement(36, "div");
            builder.AddAttribute(37, "class", "e-spreadsheet-name-manager-form-actions");
            // Edit mode shows Update and Cancel; otherwise a single Add button is shown. Update
            // needs both a change and a valid form, while Add needs only a valid form.
            if (IsEditing)
            {
                builder.OpenComponent<SfButton>(38);
                builder.AddComponentParameter(39, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(UpdateNamedRange)));
                builder.AddComponentParameter(40, "CssClass", "e-primary");
                builder.AddComponentParameter(41, "Disabled", !HasChanges || !IsFormValid);
                builder.AddAttribute(42, "ChildContent", (RenderFragment)(content =>
                {
                    content.AddContent(43, Spreadsheet.Localizer.GetText(SpreadsheetLocaleKeys.UpdateRange));
                }));
                builder.CloseComponent();
                builder.OpenComponent<SfButton>(45);
                builder.AddComponentParameter(46, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(CancelEdit)));
                builder.AddComponentParameter(47, "CssClass", "e-outline");
                builder.AddAttribute(48, "ChildContent", (RenderFragment)(content =>
                {
                    content.AddContent(49, "Cancel");
                }));
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<SfButton>(50);
                builder.AddComponentParameter(51, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(AddNamedRange)));
                builder.AddComponentParameter(52, "IsPrimary", true);
                builder.AddComponentParameter(53, "CssClass", "e-outline");
                builder.AddComponentParameter(54, "Disabled", !IsFormValid);
                builder.AddAttribute(55, "ChildContent", (RenderFragment)(content =>
                {
                    content.AddContent(56, Spreadsheet.Localizer.GetText(SpreadsheetLocaleKeys.AddRange));
                }));
                builder.CloseComponent();
            }
            builder.CloseElement();

            // Scope selection
            builder.OpenElement(58, "div");
            builder.AddAttribute(59, "class", "e-spreadsheet-name-manager-form-group");
            builder.OpenElement(60, "label");
            builder.AddAttribute(61, "for", "scopeDropdown");
            builder.AddContent(62, Spreadsheet.Localizer.GetText(SpreadsheetLocaleKeys.Scope));
            builder.CloseElement();
            // The scope is two-way bound: ValueChanged writes CurrentScope, and ValueExpression
            // names that property for the dropdown. Changing the scope does not rerun validation.
            builder.OpenComponent<SfDropDownList<string, string>>(64);
            builder.AddComponentParameter(65, "ID", "scopeDropdown");
            builder.AddComponentParameter(66, "DataSource", (IEnumerable<string>)ScopeOptions);
            builder.AddComponentParameter(67, "Enabled", IsScopeSelectionEnabled);
            builder.AddComponentParameter(68, "Value", CurrentScope);
            builder.AddComponentParameter(69, "ValueChanged", EventCallback.Factory.Create<string>(this, new Action<string>(value => CurrentScope = value)));
            builder.AddComponentParameter(70, "ValueExpression", (Expression<Func<string>>)(() => CurrentScope));
            builder.CloseComponent();
            builder.CloseElement();

            // Named range list
            builder.OpenElement(72, "div");
            builder.AddAttribute(73, "class", "e-spreadsheet-name-manager-list");
            // Shows the working copy, so staged adds, updates and deletes appear before they are
            // applied. Name serves as both the item id and the item text.
            builder.OpenComponent<SfListView<NamedRangeInfo>>(74);
            builder.AddComponentParameter(75, "ID", "namedRangesList");
            builder.AddComponentParameter(76, "DataSource", (IEnumerable<NamedRangeInfo>)NamedRanges);
            builder.AddComponentParameter(77, "Height", "120px");
            builder.AddComponentParameter(78, "CssClass", "e-list-template e-namedRangesList");
            builder.AddComponentParameter(79, "ChildContent", (RenderFragment)(listContent =>
            {
                listContent.OpenComponent<ListViewFieldSettings<NamedRangeInfo>>(80);
                listContent.AddComponentParameter(81, "Id", "Name");
                listContent.AddComponentParameter(82, "Text", "Name");
                listContent.CloseComponent();
                listContent.OpenComponent<ListViewTemplates<NamedRangeInfo>>(84);
                listContent.AddAttribute(85, "Template", (RenderFragment<NamedRangeInfo>)(context => item =>
                {
                    item.OpenElement(86, "div");
                    item.AddAttribute(87, "class", "e-named-range e-list-wrapper e-list-multi-line");
                    // Mouseover records this entry's name and mouseout clears it. The resulting
                    // class decides whether the edit and delete buttons are visible.
                    item.AddAttribute(88, "onmouseover", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(() => ShowRangeActions(context.Name))));
                    item.AddAttribute(89, "onmouseout", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(() => HideRangeActions())));
                    item.OpenElement(90, "div");
                    item.AddAttribute(91, "class", "e-list-content-wrapper");
                    item.OpenElement(92, "span");
                    item.AddAttribute(93, "class", "e-list-item-header");
                    item.AddContent(94, context.Name);
                    item.CloseElement();
                    item.OpenElement(96, "span");
                    item.AddAttribute(97, "class", "e-list-content");
                    item.AddContent(98, GetSheetDisplayName(context));
                    item.CloseElement();
                    item.CloseElement();
                    item.OpenElement(100, "div");
                    item.AddAttribute(101, "class", "e-list-item-actions " + (ActiveRangeId == context.Name ? "e-editor-visible" : "e-editor-hidden"));
                    item.OpenElement(102, "button");
                    // Edit loads this entry into the form, and delete stages its removal
                    // immediately, without any confirmation.
                    item.AddAttribute(103, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(() => EditNamedRange(context))));
                    item.AddAttribute(104, "class", "e-btn-icon e-edit-btn");
                    item.AddMarkupContent(105, "<span class=\"e-icons e-edit\"></span>");
                    item.CloseElement();
                    item.OpenElement(107, "button");
                    item.AddAttribute(108, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(() => DeleteNamedRange(context))));
                    item.AddAttribute(109, "class", "e-btn-icon e-delete-btn");
                    item.AddMarkupContent(110, "<span class=\"e-icons e-trash\"></span>");
                    item.CloseElement();
                    item.CloseElement();
                    item.CloseElement();
                }));
                listContent.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            // Standard dispose pattern: unsubscribes through Dispose(true), and no finalizer needs
            // to run afterwards.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the resources the component uses.
        /// </summary>
        /// <param name="disposing">Indicates if called from dispose method.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Each Remove passes a new delegate over the same instance method. In C#, such
                // delegates compare equal to the ones passed to Add.
                Spreadsheet?.EventAggregator.Remove("ApplyChanges", new Action<object>(ApplyChanges));
                Spreadsheet?.EventAggregator.Remove("DiscardChanges", new Action<object>(DiscardChanges));
                Spreadsheet?.EventAggregator.Remove("SelectionChanged", new Action<object>(OnSelectionChanged));
            }
        }
    }
}
