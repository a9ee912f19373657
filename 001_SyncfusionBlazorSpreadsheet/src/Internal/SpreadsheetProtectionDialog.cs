/*
 * Drives a modal dialog that protects or unprotects the active worksheet, with three tabs: a
 * protection toggle with password fields, a list of named editable ranges, and checkboxes for the
 * actions all users may still take. The parent spreadsheet opens it through its event aggregator,
 * and the dialog also refreshes the range field when the selection changes. Opening the dialog
 * loads the sheet's state and the saved ranges through the parent's ProtectionController. Edits
 * stay in fields on this component until OK sends them back through that controller. Each
 * spreadsheet also keeps its own dialog, so static getters can read that dialog's ranges and
 * settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Lists;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.Popups;
using Syncfusion.XlsIO;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// Represents the sheet protection dialog component that provides an interface for protecting worksheets.
    /// </summary>
    public class SpreadsheetProtectionDialog : ComponentBase, IDisposable
    {
        /// <summary>
        /// Cascading parameter to access the parent spreadsheet component.
        /// </summary>
        [CascadingParameter]
        private SfSpreadsheet Parent { get; set; }

        /// <summary>
        /// Event callback that triggers when protection is applied to the worksheet.
        /// </summary>
        [Parameter]
        public EventCallback<bool> OnProtectionApplied { get; set; }

        /// <summary>
        /// Event callback that triggers when the protection dialog is closed.
        /// </summary>
        [Parameter]
        public EventCallback OnDialogClosed { get; set; }

        /// <summary>
        /// Set by the component reference capture in BuildRenderTree when the SfDialog is rendered.
        /// </summary>
        private SfDialog ProtectionDialog { get; set; }
        /// <summary>
        /// Two-way bound to the SfDialog Visible parameter. OnSelectionChanged also reads it, so
        /// selection updates are ignored while the dialog is hidden.
        /// </summary>
        private bool IsVisible { get; set; }
        /// <summary>
        /// Bound to the Protect Sheet checkbox. It decides whether the password fields render and
        /// whether OK applies or removes protection.
        /// </summary>
        private bool IsProtectionEnabled { get; set; }
        /// <summary>
        /// Password and ConfirmPassword hold what the user typed in the two password boxes;
        /// ValidatePasswords compares them before protection is applied.
        /// </summary>
        private string Password { get; set; } = string.Empty;
        private string ConfirmPassword { get; set; } = string.Empty;
        /// <summary>
        /// Shown under the password fields when not empty. It holds either the mismatch text or the
        /// message of an exception caught in ApplyProtection.
        /// </summary>
        private string PasswordError { get; set; } = string.Empty;
        /// <summary>
        /// Working list of editable ranges. The list view renders it directly, and
        /// GetUnlockedRanges hands out this same list.
        /// </summary>
        private List<UnlockedRange> UnlockedRanges { get; set; } = new();
        /// <summary>
        /// CurrentRangeName and CurrentRangeValue back the name and address text boxes on the
        /// Unlock Range tab. AddRange reads them and then clears them.
        /// </summary>
        private string CurrentRangeName { get; set; } = string.Empty;
        private string CurrentRangeValue { get; set; } = string.Empty;
        private string RangeError { get; set; } = string.Empty;
        /// <summary>
        /// Holds the allowed-action flags. They are edited through OnSheetOptionChange and passed
        /// to ApplySheetProtection, and they survive a reopen unless ResetToDefaults runs.
        /// </summary>
        private ProtectionSettings ProtectionSettings { get; set; } = new();
        /// <summary>
        /// Checkbox rows for the Sheet Options tab. Each Id must match a case in both
        /// OnSheetOptionChange and UpdateSheetOptionsList, or that option never reaches
        /// ProtectionSettings.
        /// </summary>
        private List<SheetOptionItem> SheetOptionItems { get; set; } = new();
        /// <summary>
        /// When IsEditMode is true, EditingRange is the existing list entry that AddRange
        /// overwrites in place instead of adding a new one.
        /// </summary>
        private UnlockedRange EditingRange { get; set; }
        private bool IsEditMode { get; set; } = false;
        /// <summary>
        /// Id of the range row under the mouse. Only that row's edit and delete buttons get the
        /// visible class.
        /// </summary>
        private string ActiveRangeId { get; set; }

        /// <summary>
        /// Method called when the component is initialized
        /// </summary>
        protected override void OnInitialized()
        {
            if (Parent != null)
            {
                // The spreadsheet keeps this dialog, so the static getters read the ranges and
                // settings of its own dialog and not those of another spreadsheet or session.
                Parent.ProtectionDialogReference = this;
                // Subscriptions let the spreadsheet open the dialog, push selection updates, and
                // reset the settings without holding a reference to this component.
                Parent.EventAggregator.Add("ShowProtectionDialog", ShowDialog);
                Parent.EventAggregator.Add("SelectionChanged", OnSelectionChanged);
                Parent.EventAggregator.Add("ResetProtectionSettings", (args) => ResetToDefaults());
            }
            // Builds the checkbox rows from the default ProtectionSettings. Labels come from
            // Parent.Localizer, so this line needs the cascaded parent.
            InitializeSheetOptions();
        }

        /// <summary>
        /// Opens the dialog and then fills its fields. The optional args parameter lets it match
        /// the event aggregator's handler shape.
        /// </summary>
        private void ShowDialog(object args = null)
        {
            IsVisible = true;
            // Loads protection state and ranges and clears the input fields before the toggle is
            // adjusted below.
            InitializeDialogState();
            var worksheet = Parent?.ExcelLibrary?.GetActiveWorksheet();
            if (worksheet != null)
            {
                // Overrides the value set in InitializeDialogState. The toggle starts checked when
                // the sheet has no password protection and unchecked when it has.
                IsProtectionEnabled = !worksheet.IsPasswordProtected;
            }
            // Fills the range address from the current selection, so a new range defaults to the
            // cells the user has selected.
            GetCurrentSelection();
        }

        /// <summary>
        /// Resets the dialog's inputs on every open. With an active sheet it reads the worksheet's
        /// protection flag and asks the controller for that sheet's saved ranges. Without one it
        /// clears everything through ResetToDefaults.
        /// </summary>
        private void InitializeDialogState()
        {
            if (Parent.GetActiveSheet() != null)
            {
                var activeSheet = Parent.ExcelLibrary.GetActiveWorksheet();
                IsProtectionEnabled = activeSheet.IsPasswordProtected;
                // Replaces the list reference with the controller's result, so the list view and
                // GetUnlockedRanges see the loaded ranges.
                UnlockedRanges = Parent.ProtectionController.LoadUnlockedRanges(activeSheet);
            }
            else
            {
                IsProtectionEnabled = false;
                UnlockedRanges.Clear();
                // Only the no-sheet path discards ProtectionSettings. With an active sheet, the
                // settings from the previous session are kept.
                ResetToDefaults();
            }
            // Copies ProtectionSettings into the existing checkbox rows, so the tab shows the kept
            // flags without rebuilding the rows.
            UpdateSheetOptionsList();
            Password = string.Empty;
            ConfirmPassword = string.Empty;
            PasswordError = string.Empty;
            CurrentRangeName = string.Empty;
            CurrentRangeValue = string.Empty;
            RangeError = string.Empty;
            IsEditMode = false;
            EditingRange = null;
        }

        /// <summary>
        /// Returns every field to its default and rebuilds the checkbox rows. It runs from
        /// InitializeDialogState and on the ResetProtectionSettings event.
        /// </summary>
        private void ResetToDefaults()
        {
            ProtectionSettings = new ProtectionSettings();
            UnlockedRanges.Clear();
            Password = string.Empty;
            ConfirmPassword = string.Empty;
            PasswordError = string.Empty;
            CurrentRangeName = string.Empty;
            CurrentRangeValue = string.Empty;
            RangeError = string.Empty;
            IsEditMode = false;
            EditingRange = null;
            // Rebuilds SheetOptionItems as new objects, so their IsChecked values follow the new
            // default ProtectionSettings.
            InitializeSheetOptions();
        }

        /// <summary>
        /// Creates one checkbox row per allowed action. Each Id is the key that OnSheetOptionChange
        /// and UpdateSheetOptionsList switch on, and each row starts with the matching
        /// ProtectionSettings flag.
        /// </summary>
        private void InitializeSheetOptions()
        {
            SheetOptionItems = new List<SheetOptionItem>
            {
                new SheetOptionItem { Id = "selectLockedCells", Label = Parent.Localizer.GetText(SpreadsheetLocaleKeys.SelectLockedCells), IsChecked = ProtectionSettings.SelectLockedCells },
                new SheetOptionItem { Id = "selectUnlockedCells", Label = Parent.Localizer.GetText(SpreadsheetLocaleKeys.SelectUnLockedCells), IsChecked = ProtectionSettings.SelectUnlockedCells },
                new SheetOptionItem { Id = "formatCells", Label = Parent.Localizer.GetText(SpreadsheetLocaleKeys.FormatCells), IsChecked = ProtectionSettings.FormatCells },
                new SheetOptionItem { Id = "formatColumns", Label = Parent.Localizer.GetText(SpreadsheetLocaleKeys.FormatColumns), IsChecked = ProtectionSettings.FormatColumns },
                new SheetOptionItem { Id = "formatRows", Label = Parent.Localizer.GetText(SpreadsheetLocaleKeys.FormatRows), IsChecked = ProtectionSettings.FormatRows },
                new SheetOptionItem { Id = "insertColumns", Label = Parent.Localizer.GetText(SpreadsheetLocaleKeys.InsertColumns), IsChecked = ProtectionSettings.InsertColumns },
                new SheetOptionItem { Id = "insertRows", Label = Parent.Localizer.GetText(SpreadsheetLocaleKeys.InsertRows), IsChecked = ProtectionSettings.InsertRows },
                new SheetOptionItem { Id = "insertHyperlinks", Label = Parent.Localizer.GetText(SpreadsheetLocaleKeys.InsertHyperlinks), IsChecked = ProtectionSettings.InsertHyperlinks },
                new SheetOptionItem { Id = "sort", Label = Parent.Localizer.GetText(SpreadsheetLocaleKeys.Sort), IsChecked = ProtectionSettings.Sort },
                new SheetOptionItem { Id = "filter", Label = Parent.Localizer.GetText(SpreadsheetLocaleKeys.Filter), IsChecked = ProtectionSettings.Filter }
            };
        }

        /// <summary>
        /// Writes a checkbox change into ProtectionSettings. The clicked row's own IsChecked is
        /// already updated by the CheckedChanged binding, so only a dependent row is updated here.
        /// </summary>
        private void OnSheetOptionChange(string id, Syncfusion.Blazor.Buttons.ChangeEventArgs<bool> args)
        {
            switch (id)
            {
                // The two selection options are linked so that selecting locked cells always
                // implies selecting unlocked cells. Checking the locked option turns the unlocked
                // option on, and unchecking the unlocked option turns the locked option off.
                case "selectLockedCells":
                    ProtectionSettings.SelectLockedCells = args.Checked;
                    if (args.Checked)
                    {
                        ProtectionSettings.SelectUnlockedCells = true;
                        UpdateSheetOptionItem("selectUnlockedCells", true);
                    }
                    break;

                case "selectUnlockedCells":
                    ProtectionSettings.SelectUnlockedCells = args.Checked;
                    // For example, with both options on, clearing selectUnlockedCells leaves both
                    // off, and both the settings and the row for selectLockedCells are updated.
                    if (!args.Checked)
                    {
                        ProtectionSettings.SelectLockedCells = false;
                        UpdateSheetOptionItem("selectLockedCells", false);
                    }
                    break;

                case "formatCells":
                    ProtectionSettings.FormatCells = args.Checked;
                    break;

                case "formatColumns":
                    ProtectionSettings.FormatColumns = args.Checked;
                    break;

                case "formatRows":
                    ProtectionSettings.FormatRows = args.Checked;
                    break;

                case "insertColumns":
                    ProtectionSettings.InsertColumns = args.Checked;
                    break;

                case "insertRows":
                    ProtectionSettings.InsertRows = args.Checked;
                    break;

                case "insertHyperlinks":
                    ProtectionSettings.InsertHyperlinks = args.Checked;
                    break;

                case "sort":
                    ProtectionSettings.Sort = args.Checked;
                    break;

                case "filter":
                    ProtectionSettings.Filter = args.Checked;
                    break;
            }
        }

        /// <summary>
        /// Updates the checkbox row whose Id matches. An unknown Id finds nothing and changes
        /// nothing.
        /// </summary>
        private void UpdateSheetOptionItem(string id, bool isChecked)
        {
            var item = SheetOptionItems.FirstOrDefault(i => i.Id == id);
            if (item != null)
            {
                item.IsChecked = isChecked;
            }
        }
        /// <summary>
        /// Hides the dialog and notifies listeners of ContentStateChange. OnDialogClosed is then
        /// invoked without being awaited. The Cancel button, the dialog's OnClose event and a
        /// successful ApplyProtection all end here.
        /// </summary>
        private void CloseDialog()
        {
            IsVisible = false;
            Parent.EventAggregator.Notify("ContentStateChange", null);
            OnDialogClosed.InvokeAsync();
        }

        /// <summary>
        /// Handles OK. When the toggle is on, it validates the passwords and applies protection
        /// with the current settings and ranges. When the toggle is off, it removes protection
        /// without checking the passwords. On success it raises OnProtectionApplied with the toggle
        /// value and closes the dialog.
        /// </summary>
        private async Task ApplyProtection()
        {
            // Password checks only apply when enabling protection. A mismatch returns before any
            // controller call, leaving the dialog open with the error shown.
            if (IsProtectionEnabled && !ValidatePasswords())
            {
                return;
            }

            try
            {
                if (IsProtectionEnabled)
                {
                    // The unlocked range list is passed as is. Ranges added or edited on the
                    // second tab reach the worksheet only through this call.
                    await Parent.ProtectionController.ApplySheetProtection(
                        ProtectionSettings,
                        Password,
                        UnlockedRanges,
                        null);
                }
                else
                {
                    await Parent.ProtectionController.RemoveSheetProtection("", null);
                }

                // Runs only after the controller call completes without an exception. Its argument
                // tells listeners whether protection was turned on or off.
                await OnProtectionApplied.InvokeAsync(IsProtectionEnabled);
                CloseDialog();
            }
            catch (UnauthorizedAccessException authEx)
            {
                // Access and operation failures from the controller are shown in the password
                // error area, and the dialog stays open. Any other exception type is not caught
                // here.
                PasswordError = authEx.Message;
            }
            catch (InvalidOperationException opEx)
            {
                PasswordError = opEx.Message;
            }
        }

        /// <summary>
        /// Clears any earlier error, then checks only that both entries are identical. A mismatch
        /// sets the localized error text and returns false.
        /// </summary>
        private bool ValidatePasswords()
        {
            PasswordError = string.Empty;
            if (Password != ConfirmPassword)
            {
                PasswordError = Parent.Localizer.GetText(SpreadsheetLocaleKeys.PasswordMatch);
                return false;
            }
            return true;
        }

        /// <summary>
        /// When an address is typed and the name box is empty, it fills in a default name. For
        /// example, with two ranges already listed the name becomes Range_3. A name the user typed
        /// is left unchanged.
        /// </summary>
        private void OnRangeValueChange(Syncfusion.Blazor.Inputs.ChangedEventArgs args)
        {
            if (!string.IsNullOrEmpty(args.Value) && string.IsNullOrEmpty(CurrentRangeName))
            {
                CurrentRangeName = $"Range_{UnlockedRanges.Count + 1}";
            }
        }

        /// <summary>
        /// Adds a new range, or saves the one being edited, after ValidateRange passes. It then
        /// clears the inputs and refills the address from the current selection so the next range
        /// can be added.
        /// </summary>
        private void AddRange()
        {
            if (!ValidateRange())
            {
                return;
            }
            // The stored address is the result of SpreadsheetUtils.RearrangingSelectedRange, not
            // the raw text typed into the box.
            string rangeAddress = SpreadsheetUtils.RearrangingSelectedRange(CurrentRangeValue);
            // Edit mode changes the existing object in place. Because the list holds that same
            // reference, the entry updates and keeps its Id without being re-added.
            if (IsEditMode && EditingRange != null)
            {
                EditingRange.Name = CurrentRangeName;
                EditingRange.Value = rangeAddress;
                IsEditMode = false;
                EditingRange = null;
            }
            else
            {
                // Each new range gets a fresh GUID string as its Id, so two ranges with the same
                // address stay distinct for edit, delete and hover tracking.
                UnlockedRanges.Add(new UnlockedRange { Id = Guid.NewGuid().ToString(),Name = CurrentRangeName,Value = rangeAddress });
            }
            CurrentRangeName = string.Empty;
            CurrentRangeValue = string.Empty;
            RangeError = string.Empty;
            // Refills the address box from the current selection, and the name box with the next
            // Range_n default, since both were just cleared.
            GetCurrentSelection();
        }

        /// <summary>
        /// Reads the active sheet's SelectedRange into the address box and suggests a name when the
        /// name box is empty. A null or empty selection leaves the fields unchanged.
        /// </summary>
        private void GetCurrentSelection()
        {
            try
            {
                var selectedRange = Parent?.GetActiveSheet()?.SelectedRange;
                if (!string.IsNullOrEmpty(selectedRange))
                {
                    // Only the last space-separated part is used. For example, a value of "A1:B2
                    // C3:D4" would put "C3:D4" in the box.
                    var rangeParts = selectedRange.Split(' ');
                    string rangeValue = rangeParts.LastOrDefault();
                    if (!string.IsNullOrEmpty(rangeValue))
                    {
                        CurrentRangeValue = rangeValue;
                        // A name the user has already entered is never replaced by a selection
                        // change.
                        if (string.IsNullOrEmpty(CurrentRangeName))
                        {
                            CurrentRangeName = $"Range_{UnlockedRanges.Count + 1}";
                        }
                        RangeError = string.Empty;
                        // A re-render is requested through InvokeAsync because this can run from
                        // an aggregator event rather than a UI event of this component.
                        InvokeAsync(StateHasChanged);
                    }
                }
            }
            catch (InvalidOperationException)
            {
                // Fixed English text, unlike the localized password messages.
                RangeError = "Could not get current selection";
            }
        }

        /// <summary>
        /// Enters edit mode for a listed range and copies its name and address into the inputs. The
        /// Add button then shows Update, and AddRange overwrites this object.
        /// </summary>
        private void EditRange(UnlockedRange range)
        {
            IsEditMode = true;
            EditingRange = range;
            CurrentRangeName = range.Name;
            CurrentRangeValue = range.Value;
        }

        /// <summary>
        /// Removes the range from the working list. If it is the range currently being edited,
        /// matched by Id, edit mode and the inputs are cleared so a later Update does not write to
        /// the removed object.
        /// </summary>
        private void DeleteRange(UnlockedRange range)
        {
            UnlockedRanges.Remove(range);
            if (IsEditMode)
            {
                if(EditingRange?.Id == range.Id)
                {
                    IsEditMode = false;
                    EditingRange = null;
                    CurrentRangeName = string.Empty;
                    CurrentRangeValue = string.Empty;
                }
            }

        }

        /// <summary>
        /// ShowRangeActions and HideRangeActions are driven by mouseover and mouseout on each list
        /// row. Only one row at a time shows its edit and delete buttons.
        /// </summary>
        private void ShowRangeActions(string rangeId)
        {
            ActiveRangeId = rangeId;
        }

        private void HideRangeActions()
        {
            ActiveRangeId = null;
        }

        /// <summary>
        /// Checks the inputs in a fixed order and stops at the first failure, putting its message
        /// in RangeError. The order is: name present, address present, address format, within the
        /// worksheet bounds, and then, only when adding, a unique name.
        /// </summary>
        private bool ValidateRange()
        {
            RangeError = string.Empty;
            if (string.IsNullOrWhiteSpace(CurrentRangeName))
            {
                RangeError = "Range name is required";
                return false;
            }

            if (string.IsNullOrWhiteSpace(CurrentRangeValue))
            {
                RangeError = "Range value is required";
                return false;
            }

            // Format and bounds checks go to RangeValidator. The bounds check is skipped when
            // there is no active worksheet.
            if (!RangeValidator.IsValidRangeFormat(CurrentRangeValue))
            {
                RangeError = "Invalid range format. Use format like 'A1:B10'";
                return false;
            }

            var worksheet = Parent.ExcelLibrary?.GetActiveWorksheet();
            if (worksheet != null && !RangeValidator.IsWithinWorksheetBoundaries(CurrentRangeValue, worksheet, out var boundaryError, Parent))
            {
                RangeError = boundaryError;
                return false;
            }

            // Names are compared case-insensitively, so "range_1" is rejected when "Range_1"
            // exists. In edit mode this check is skipped, so an edited range may keep its own
            // name.
            if (!IsEditMode && UnlockedRanges.Any(r => r.Name.Equals(CurrentRangeName, StringComparison.OrdinalIgnoreCase)))
            {
                RangeError = "A range with this name already exists";
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sets each existing checkbox row's IsChecked from the matching ProtectionSettings flag,
        /// matched by Id. Rows are updated in place rather than rebuilt.
        /// </summary>
        private void UpdateSheetOptionsList()
        {
            foreach (var option in SheetOptionItems)
            {
                switch (option.Id)
                {
                    case "selectLockedCells":
                        option.IsChecked = ProtectionSettings.SelectLockedCells;
                        break;
                    case "selectUnlockedCells":
                        option.IsChecked = ProtectionSettings.SelectUnlockedCells;
                        break;
                    case "formatCells":
                        option.IsChecked = ProtectionSettings.FormatCells;
                        break;
                    case "formatColumns":
                        option.IsChecked = ProtectionSettings.FormatColumns;
                        break;
                    case "formatRows":
                        option.IsChecked = ProtectionSettings.FormatRows;
                        break;
                    case "insertColumns":
                        option.IsChecked = ProtectionSettings.InsertColumns;
                        break;
                    case "insertRows":
                        option.IsChecked = ProtectionSettings.InsertRows;
                        break;
                    case "insertHyperlinks":
                        option.IsChecked = ProtectionSettings.InsertHyperlinks;
                        break;
                    case "filter":
                        option.IsChecked = ProtectionSettings.Filter;
                        break;
                    case "sort":
                        option.IsChecked = ProtectionSettings.Sort;
                        break;
                }
            }
        }

        /// <summary>
        /// Aggregator handler for selection changes. While the dialog is hidden it does nothing, so
        /// selections made outside the dialog don't overwrite stale inputs.
        /// </summary>
        private void OnSelectionChanged(object args)
        {
            if (IsVisible)
            {
                GetCurrentSelection();
            }
        }

        /// <summary>
        /// Returns the live working list of the spreadsheet's dialog, not a copy, so callers see
        /// later edits. It returns a new empty list when the spreadsheet has no dialog.
        /// </summary>
        internal static List<UnlockedRange> GetUnlockedRanges(SfSpreadsheet spreadsheet)
        {
            SpreadsheetProtectionDialog instance = spreadsheet?.ProtectionDialogReference;
            if (instance == null)
            {
                return new List<UnlockedRange>();
            }
            return instance.UnlockedRanges;
        }

        /// <summary>
        /// Returns the current settings object of the spreadsheet's dialog, or a fresh default
        /// ProtectionSettings when the spreadsheet has no dialog.
        /// </summary>
        internal static ProtectionSettings GetProtectedSettings(SfSpreadsheet spreadsheet)
        {
            SpreadsheetProtectionDialog instance = spreadsheet?.ProtectionDialogReference;
            if (instance == null)
            {
                return new ProtectionSettings();
            }
            return instance.ProtectionSettings;
        }

        /// <summary>
        /// Releases the allocated resources for the <see cref="SfSpreadsheet"/> component.
        /// </summary>
        public void Dispose()
        {
            // Standard dispose pattern. Finalization is suppressed because Dispose(true) already
            // releases everything.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the unused resources used by the <see cref="SfSpreadsheet"/> component.
        /// </summary>
        /// <param name="disposing">Determines whether the method call is from the Dispose method or from the finalizer.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Unsubscribes from the aggregator, empties the lists and drops the parent reference.
            // The spreadsheet's reference to the dialog is cleared only if it still points to
            // this component, so a newer dialog's registration is kept.
            if (disposing)
            {
                if (Parent != null)
                {
                    Parent.EventAggregator.Remove("ShowProtectionDialog", ShowDialog);
                    Parent.EventAggregator.Remove("SelectionChanged", OnSelectionChanged);
                    Parent.EventAggregator.Remove("ResetProtectionSettings", (args) => ResetToDefaults());
                    UnlockedRanges.Clear();
                    SheetOptionItems.Clear();
                    if (Parent.ProtectionDialogReference == this)
                    {
                        Parent.ProtectionDialogReference = null;
                    }
                    Parent = null;
                }
            }
        }

        /// <summary>
        /// Renders the protection dialog.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers in these builders are fixed literals that Blazor uses to match
            // frames between renders. They must stay constant and unique within each builder,
            // including the reference capture at 218.
            builder.OpenComponent<SfDialog>(0);
            builder.AddComponentParameter(1, "Width", "auto");
            builder.AddComponentParameter(2, "Height", "450px");
            builder.AddComponentParameter(3, "IsModal", true);
            builder.AddComponentParameter(4, "ShowCloseIcon", true);
            builder.AddComponentParameter(5, "CssClass", "e-spreadsheet-protection-dialog");
            // Targets the spreadsheet's own element by its ID, so the modal opens inside the
            // spreadsheet.
            builder.AddComponentParameter(6, "Target", "#" + Parent.ID);
            builder.AddComponentParameter(7, "EnableRtl", Parent.EnableRtl);
            builder.AddComponentParameter(8, "Visible", IsVisible);
            // Keeps IsVisible in step when the dialog closes itself, for example through the close
            // icon.
            builder.AddComponentParameter(9, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => IsVisible = value));
            builder.AddAttribute(10, "ChildContent", (RenderFragment)RenderDialogContent);
            // Captures the rendered SfDialog instance into ProtectionDialog after each render.
            builder.AddComponentReferenceCapture(218, component => ProtectionDialog = (SfDialog)component);
            builder.CloseComponent();
        }

        /// <summary>
        /// Builds the header, the tab body, the OK and Cancel buttons, and the close event hook. OK
        /// runs ApplyProtection, while Cancel and the dialog's own close both run CloseDialog.
        /// </summary>
        private void RenderDialogContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DialogTemplates>(11);
            builder.AddAttribute(12, "Header", (RenderFragment)(header =>
            {
                header.OpenElement(13, "span");
                header.AddAttribute(14, "class", "e-name-dlg-header");
                header.AddContent(15, Parent.Localizer.GetText(SpreadsheetLocaleKeys.ProtectSheet));
                header.CloseElement();
            }));
            // The tab strip is passed as a method group, so it is built again each time the dialog
            // content renders and reflects the current fields.
            builder.AddAttribute(16, "Content", (RenderFragment)RenderProtectionTabs);
            builder.CloseComponent();

            builder.OpenElement(201, "div");
            builder.AddAttribute(202, "class", "e-footer-buttons");
            builder.OpenComponent<DialogButtons>(203);
            builder.AddAttribute(204, "ChildContent", (RenderFragment)(buttons =>
            {
                buttons.OpenComponent<DialogButton>(205);
                buttons.AddComponentParameter(206, "Content", Parent.Localizer.GetText(SpreadsheetLocaleKeys.OkButton));
                buttons.AddComponentParameter(207, "CssClass", "e-btn");
                buttons.AddComponentParameter(208, "IsPrimary", true);
                // ApplyProtection is async. The button's event callback awaits it, and the
                // component re-renders afterwards to show any PasswordError.
                buttons.AddComponentParameter(209, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ApplyProtection));
                buttons.CloseComponent();

                buttons.OpenComponent<DialogButton>(211);
                buttons.AddComponentParameter(212, "Content", Parent.Localizer.GetText(SpreadsheetLocaleKeys.Cancel));
                buttons.AddComponentParameter(213, "CssClass", "e-btn");
                buttons.AddComponentParameter(214, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseDialog));
                buttons.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenComponent<DialogEvents>(216);
            // Closing through the dialog itself also runs CloseDialog, so OnDialogClosed and
            // ContentStateChange fire there as well as on Cancel.
            builder.AddComponentParameter(217, "OnClose", EventCallback.Factory.Create<Syncfusion.Blazor.Popups.BeforeCloseEventArgs>(this, CloseDialog));
            builder.CloseComponent();
        }

        /// <summary>
        /// Wraps the three tab items in an SfTab. Each item's content is built by its own render
        /// method.
        /// </summary>
        private void RenderProtectionTabs(RenderTreeBuilder builder)
        {
            builder.OpenComponent<SfTab>(17);
            builder.AddComponentParameter(18, "CssClass", "e-protection-tab");
            builder.AddComponentParameter(19, "Height", "auto");
            builder.AddAttribute(20, "ChildContent", (RenderFragment)(tab =>
            {
                tab.OpenComponent<TabItems>(21);
                tab.AddAttribute(22, "ChildContent", (RenderFragment)RenderTabItems);
                tab.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Declares the three tabs in display order: manage protection, unlock range and sheet
        /// options. Their sequence ranges are separate from those used inside each tab's content.
        /// </summary>
        private void RenderTabItems(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TabItem>(23);
            builder.AddAttribute(24, "ChildContent", TabHeaderFragment(Parent.Localizer.GetText(SpreadsheetLocaleKeys.ManageProtection)));
            builder.AddAttribute(27, "ContentTemplate", (RenderFragment)RenderManageProtectionTab);
            builder.CloseComponent();

            builder.OpenComponent<TabItem>(70);
            builder.AddAttribute(71, "ChildContent", TabHeaderFragment(Parent.Localizer.GetText(SpreadsheetLocaleKeys.UnlockRange)));
            builder.AddAttribute(74, "ContentTemplate", (RenderFragment)RenderUnlockRangeTab);
            builder.CloseComponent();

            builder.OpenComponent<TabItem>(165);
            builder.AddAttribute(166, "ChildContent", TabHeaderFragment(Parent.Localizer.GetText(SpreadsheetLocaleKeys.SheetOptions)));
            builder.AddAttribute(169, "ContentTemplate", (RenderFragment)RenderSheetOptionsTab);
            builder.CloseComponent();
        }

        /// <summary>
        /// Static helper that returns a fragment rendering a TabHeader with the given localized
        /// text. Its sequence numbers start at 0 because it writes to its own fragment.
        /// </summary>
        private static RenderFragment TabHeaderFragment(string text)
        {
            return header =>
            {
                header.OpenComponent<TabHeader>(0);
                header.AddComponentParameter(1, "Text", text);
                header.CloseComponent();
            };
        }

        /// <summary>
        /// Renders the protection checkbox and, only while it is checked, the two password boxes
        /// and any password error.
        /// </summary>
        private void RenderManageProtectionTab(RenderTreeBuilder builder)
        {
            builder.OpenElement(28, "div");
            builder.AddAttribute(29, "class", "e-protection-tab-content");

            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "e-protection-toggle-container");
            builder.OpenComponent<SfCheckBox<bool>>(32);
            builder.AddComponentParameter(33, "Label", Parent.Localizer.GetText(SpreadsheetLocaleKeys.ProtectSheet));
            builder.AddComponentParameter(34, "Checked", IsProtectionEnabled);
            // Unchecking the box hides the password fields at once, and ApplyProtection will then
            // remove protection instead of applying it.
            builder.AddComponentParameter(35, "CheckedChanged", EventCallback.Factory.Create<bool>(this, value => IsProtectionEnabled = value));
            builder.AddComponentParameter(36, "CheckedExpression", (Expression<Func<bool>>)(() => IsProtectionEnabled));
            builder.CloseComponent();
            builder.CloseElement();

            // The password boxes are rendered only while protection is on, so they leave the
            // markup as soon as the box is unchecked.
            if (IsProtectionEnabled)
            {
                builder.OpenElement(37, "div");
                builder.AddAttribute(38, "class", "e-protection-password-container");

                builder.OpenElement(39, "div");
                builder.AddAttribute(40, "class", "e-protection-password-field");
                builder.OpenElement(41, "label");
                builder.AddAttribute(42, "for", "protection-password");
                builder.AddContent(43, Parent.Localizer.GetText(SpreadsheetLocaleKeys.Password));
                builder.CloseElement();
                builder.OpenComponent<SfTextBox>(45);
                builder.AddComponentParameter(46, "ID", "protection-password");
                builder.AddComponentParameter(47, "Type", InputType.Password);
                builder.AddComponentParameter(48, "Placeholder", Parent.Localizer.GetText(SpreadsheetLocaleKeys.EnterPassword));
                builder.AddComponentParameter(49, "Value", Password);
                builder.AddComponentParameter(50, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Password = value));
                builder.AddComponentParameter(51, "ValueExpression", (Expression<Func<string>>)(() => Password));
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(53, "div");
                builder.AddAttribute(54, "class", "e-protection-password-field");
                builder.OpenElement(55, "label");
                builder.AddAttribute(56, "for", "protection-confirm-password");
                builder.AddContent(57, Parent.Localizer.GetText(SpreadsheetLocaleKeys.ConfirmPassword));
                builder.CloseElement();
                builder.OpenComponent<SfTextBox>(59);
                builder.AddComponentParameter(60, "ID", "protection-confirm-password");
                builder.AddComponentParameter(61, "Type", InputType.Password);
                builder.AddComponentParameter(62, "Placeholder", Parent.Localizer.GetText(SpreadsheetLocaleKeys.ConfirmPassword));
                builder.AddComponentParameter(63, "Value", ConfirmPassword);
                builder.AddComponentParameter(64, "ValueChanged", EventCallback.Factory.Create<string>(this, value => ConfirmPassword = value));
                builder.AddComponentParameter(65, "ValueExpression", (Expression<Func<string>>)(() => ConfirmPassword));
                builder.CloseComponent();
                builder.CloseElement();

                // PasswordError is cleared at the start of each validation, so it shows only the
                // result of the latest OK.
                if (!string.IsNullOrEmpty(PasswordError))
                {
                    builder.OpenElement(66, "div");
                    builder.AddAttribute(67, "class", "e-protection-error-message");
                    builder.AddContent(68, PasswordError);
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        /// <summary>
        /// Renders the name and address inputs, the range error, the Add or Update button, and,
        /// when the list is not empty, the list of ranges with per-row actions.
        /// </summary>
        private void RenderUnlockRangeTab(RenderTreeBuilder builder)
        {
            builder.OpenElement(75, "div");
            builder.AddAttribute(76, "class", "e-protection-tab-content");
            builder.OpenElement(77, "div");
            builder.AddAttribute(78, "class", "e-unlock-range-container");
            builder.OpenElement(79, "div");
            builder.AddAttribute(80, "class", "e-unlock-range-inputs");

            builder.OpenElement(81, "div");
            builder.AddAttribute(82, "class", "e-unlock-range-field");
            builder.OpenElement(83, "label");
            builder.AddAttribute(84, "for", "range-name");
            builder.AddContent(85, Parent.Localizer.GetText(SpreadsheetLocaleKeys.RangeName));
            builder.AddContent(86, ":");
            builder.CloseElement();
            builder.OpenComponent<SfTextBox>(88);
            builder.AddComponentParameter(89, "ID", "range-name");
            builder.AddComponentParameter(90, "Placeholder", Parent.Localizer.GetText(SpreadsheetLocaleKeys.EnterRangeName));
            builder.AddComponentParameter(91, "Value", CurrentRangeName);
            builder.AddComponentParameter(92, "ValueChanged", EventCallback.Factory.Create<string>(this, value => CurrentRangeName = value));
            builder.AddComponentParameter(93, "ValueExpression", (Expression<Func<string>>)(() => CurrentRangeName));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(95, "div");
            builder.AddAttribute(96, "class", "e-unlock-range-field");
            builder.OpenElement(97, "label");
            builder.AddAttribute(98, "for", "range-value");
            builder.AddContent(99, Parent.Localizer.GetText(SpreadsheetLocaleKeys.RangeValue));
            builder.AddContent(100, ":");
            builder.CloseElement();
            builder.OpenElement(102, "div");
            builder.AddAttribute(103, "class", "e-range-value-container");
            builder.OpenComponent<SfTextBox>(104);
            builder.AddComponentParameter(105, "ID", "range-value");
            builder.AddComponentParameter(106, "Placeholder", "e.g., A1:B10");
            // ValueChange fires OnRangeValueChange for the default name, while ValueChanged keeps
            // CurrentRangeValue bound to the box.
            builder.AddComponentParameter(107, "ValueChange", EventCallback.Factory.Create<Syncfusion.Blazor.Inputs.ChangedEventArgs>(this, OnRangeValueChange));
            builder.AddComponentParameter(108, "Value", CurrentRangeValue);
            builder.AddComponentParameter(109, "ValueChanged", EventCallback.Factory.Create<string>(this, value => CurrentRangeValue = value));
            builder.AddComponentParameter(110, "ValueExpression", (Expression<Func<string>>)(() => CurrentRangeValue));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            // RangeError holds the message from ValidateRange or GetCurrentSelection and is shown
            // just above the button.
            if (!string.IsNullOrEmpty(RangeError))
            {
                builder.OpenElement(111, "div");
                builder.AddAttribute(112, "class", "e-protection-error-message");
                builder.AddContent(113, RangeError);
                builder.CloseElement();
            }

            builder.OpenElement(114, "div");
            builder.AddAttribute(115, "class", "e-unlock-range-actions");
            builder.OpenComponent<SfButton>(116);
            builder.AddComponentParameter(117, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AddRange));
            builder.AddComponentParameter(118, "IsPrimary", true);
            builder.AddComponentParameter(119, "CssClass", "e-outline");
            builder.AddAttribute(120, "ChildContent", (RenderFragment)(button =>
            {
                // The button label follows IsEditMode, set by EditRange and cleared by AddRange or
                // by deleting the edited range.
                button.AddContent(121, IsEditMode ? Parent.Localizer.GetText(SpreadsheetLocaleKeys.UpdateRange) : Parent.Localizer.GetText(SpreadsheetLocaleKeys.AddRange));
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            // The heading and the list view render only when at least one range exists.
            if (UnlockedRanges.Count > 0)
            {
                builder.OpenElement(122, "div");
                builder.AddAttribute(123, "class", "e-unlock-text");
                builder.OpenElement(124, "span");
                builder.AddContent(125, Parent.Localizer.GetText(SpreadsheetLocaleKeys.UnlockedRanges));
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(126, "div");
                builder.AddAttribute(127, "class", "e-unlock-range-list");
                builder.OpenComponent<SfListView<UnlockedRange>>(128);
                builder.AddComponentParameter(129, "DataSource", UnlockedRanges);
                builder.AddComponentParameter(130, "CssClass", "e-list-template e-unlock-range-listview");
                builder.AddComponentParameter(131, "Height", "150px");
                builder.AddAttribute(132, "ChildContent", (RenderFragment)(listView =>
                {
                    listView.OpenComponent<ListViewFieldSettings<UnlockedRange>>(133);
                    listView.AddComponentParameter(134, "Id", "Id");
                    listView.AddComponentParameter(135, "Text", "Name");
                    listView.CloseComponent();
                    listView.OpenComponent<ListViewTemplates<UnlockedRange>>(137);
                    // Each list row is drawn by RenderUnlockedRangeItem with its UnlockedRange, so
                    // the edit and delete handlers receive that exact object.
                    listView.AddAttribute(138, "Template", (RenderFragment<UnlockedRange>)(range => item => RenderUnlockedRangeItem(item, range)));
                    listView.CloseComponent();
                }));
                builder.CloseComponent();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Renders one range row with its name and address. The edit and delete buttons are shown
        /// or hidden by comparing the row's Id with ActiveRangeId.
        /// </summary>
        private void RenderUnlockedRangeItem(RenderTreeBuilder builder, UnlockedRange range)
        {
            builder.OpenElement(139, "div");
            builder.AddAttribute(140, "class", "e-unlock-range e-list-wrapper e-list-multi-line");
            builder.AddAttribute(141, "onmouseover", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowRangeActions(range.Id)));
            builder.AddAttribute(142, "onmouseout", EventCallback.Factory.Create<MouseEventArgs>(this, () => HideRangeActions()));

            builder.OpenElement(143, "div");
            builder.AddAttribute(144, "class", "e-list-content-wrapper");
            builder.OpenElement(145, "span");
            builder.AddAttribute(146, "class", "e-list-item-header");
            builder.AddContent(147, range.Name);
            builder.CloseElement();
            builder.OpenElement(149, "span");
            builder.AddAttribute(150, "class", "e-list-content");
            builder.AddContent(151, range.Value);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(153, "div");
            // Only the hovered row gets the visible class, and every other row gets the hidden
            // class.
            builder.AddAttribute(154, "class", "e-list-item-actions " + (ActiveRangeId == range.Id ? "e-editor-visible" : "e-editor-hidden"));
            builder.OpenElement(155, "button");
            builder.AddAttribute(156, "class", "e-btn-icon e-edit-btn");
            builder.AddAttribute(157, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => EditRange(range)));
            builder.AddMarkupContent(158, "<span class=\"e-icons e-edit\"></span>");
            builder.CloseElement();
            builder.OpenElement(160, "button");
            builder.AddAttribute(161, "class", "e-btn-icon e-delete-btn");
            builder.AddAttribute(162, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteRange(range)));
            builder.AddMarkupContent(163, "<span class=\"e-icons e-trash\"></span>");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Renders the All Users heading and a list view with one checkbox per SheetOptionItem.
        /// </summary>
        private void RenderSheetOptionsTab(RenderTreeBuilder builder)
        {
            builder.OpenElement(170, "div");
            builder.AddAttribute(171, "class", "e-protection-tab-content");
            builder.OpenElement(172, "div");
            builder.AddAttribute(173, "class", "e-sheet-options-container");

            builder.OpenElement(174, "div");
            builder.AddAttribute(175, "class", "e-sheet-options-header");
            builder.OpenElement(176, "span");
            builder.AddContent(177, Parent.Localizer.GetText(SpreadsheetLocaleKeys.AllUsers));
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(179, "div");
            builder.AddAttribute(180, "class", "e-sheet-options-list");
            builder.OpenComponent<SfListView<SheetOptionItem>>(181);
            // The list view is bound to SheetOptionItems. When the rows are rebuilt by
            // InitializeSheetOptions, the new objects appear on the next render.
            builder.AddComponentParameter(182, "DataSource", SheetOptionItems);
            builder.AddComponentParameter(183, "CssClass", "e-sheet-options-listview");
            builder.AddComponentParameter(184, "Height", "199px");
            builder.AddAttribute(185, "ChildContent", (RenderFragment)(listView =>
            {
                listView.OpenComponent<ListViewFieldSettings<SheetOptionItem>>(186);
                listView.AddComponentParameter(187, "Id", "Id");
                listView.AddComponentParameter(188, "Text", "Label");
                listView.CloseComponent();
                listView.OpenComponent<ListViewTemplates<SheetOptionItem>>(190);
                listView.AddAttribute(191, "Template", (RenderFragment<SheetOptionItem>)(option => item => RenderSheetOptionItem(item, option)));
                listView.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Renders one checkbox row. The checkbox both sets the row's IsChecked through the binding
        /// and raises OnSheetOptionChange to update ProtectionSettings and any linked row.
        /// </summary>
        private void RenderSheetOptionItem(RenderTreeBuilder builder, SheetOptionItem option)
        {
            builder.OpenElement(192, "div");
            builder.AddAttribute(193, "class", "e-sheet-option-item");
            builder.OpenComponent<SfCheckBox<bool>>(194);
            builder.AddComponentParameter(195, "Label", option.Label);
            // The row Id is captured in the closure, so the shared handler knows which setting to
            // change.
            builder.AddComponentParameter(196, "ValueChange", EventCallback.Factory.Create<Syncfusion.Blazor.Buttons.ChangeEventArgs<bool>>(this, args => OnSheetOptionChange(option.Id, args)));
            builder.AddComponentParameter(197, "Checked", option.IsChecked);
            builder.AddComponentParameter(198, "CheckedChanged", EventCallback.Factory.Create<bool>(this, value => option.IsChecked = value));
            builder.AddComponentParameter(199, "CheckedExpression", (Expression<Func<bool>>)(() => option.IsChecked));
            builder.CloseComponent();
            builder.CloseElement();
        }
    }
}
