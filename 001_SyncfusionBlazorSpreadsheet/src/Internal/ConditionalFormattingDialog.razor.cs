/*
 * Shows a modal dialog that collects the inputs for one conditional formatting rule and hands the
 * finished rule to the parent spreadsheet. ShowDialog resets every field, sorts the rule into
 * boolean flags by looking for phrases in its title, and picks localized labels. BuildRenderTree
 * and BuildDialogContent then read those flags to show one text box, two text boxes, a dropdown, a
 * rank box or only a label, followed by a shared format dropdown. Input handlers write the entered
 * values back into fields and check again whether Ok may be pressed. HandleApplyClick turns the
 * title, the chosen value and the chosen format into a ConditionalFormatRule for the current
 * selection, applies it and hides the dialog. The cascading Parent must be present from
 * initialization on, because every label and option text is read through its localizer.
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
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Popups;
using static Syncfusion.Blazor.Spreadsheet.Internal.SpreadsheetLocaleKeys;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// Represents the conditional formatting dialog component.
    /// </summary>
    public class ConditionalFormattingDialog : ComponentBase, IDisposable
    {
        /// <summary>
        /// Gets or sets the instance of spreadsheet to which the conditional formatting dialog is connected.
        /// </summary>
        [CascadingParameter]
        public SfSpreadsheet? Parent { get; set; }

        /// <summary>
        /// Dialog component instance for interop operations.
        /// </summary>
        private SfDialog? _dialogInstance = null;

        /// <summary>
        /// The text box component instance for the first condition value.
        /// </summary>
        private SfTextBox? _firstConditionInput;

        /// <summary>
        /// The text box component instance for the second condition value (for Between rule).
        /// </summary>
        private SfTextBox? _secondConditionInput;

        /// <summary>
        /// The numeric text box component instance for the rank value (for Top/Bottom rules).
        /// </summary>
        private SfNumericTextBox<int>? _rankValueInput;

        /// <summary>
        /// The dropdown component instance for format selection.
        /// </summary>
        private SfDropDownList<string, SelectOption>? _formatDropdown;

        /// <summary>
        /// Dropdown for duplicate value selection.
        /// </summary>
        private SfDropDownList<string, SelectOption>? _duplicateDropdown;

        /// <summary>
        /// Dropdown for date occurrence selection.
        /// </summary>
        private SfDropDownList<string, SelectOption>? _dateOccurringDropdown;

        /// <summary>
        /// Indicates whether the dialog is currently shown.
        /// </summary>
        private bool _isShowDialog = false;

        /// <summary>
        /// Indicates whether this is a highlight cells rule.
        /// </summary>
        private bool _isHighlightCellsRule;

        /// <summary>
        /// Indicates whether this is a top/bottom rule.
        /// </summary>
        private bool _isTopBottomRule;

        /// <summary>
        /// Indicates whether this is an above/below average rule.
        /// </summary>
        private bool _isAboveBelowRule;

        /// <summary>
        /// Indicates whether this is a duplicate rule.
        /// </summary>
        private bool _isDuplicateRule;

        /// <summary>
        /// Indicates whether this is a between rule.
        /// </summary>
        private bool _isBetweenRule;

        /// <summary>
        /// Indicates whether this is a date occurring rule.
        /// </summary>
        private bool _isDateOccurringRule;

        /// <summary>
        /// Rank value for top/bottom rules.
        /// </summary>
        private int _rankValue = 10;

        /// <summary>
        /// The currently selected rule title.
        /// </summary>
        private string _selectedRuleTitle = "";

        /// <summary>
        /// The localized rule title for display.
        /// </summary>
        private string _localizedRuleTitle = "";

        /// <summary>
        /// The minimum condition value entered by the user.
        /// </summary>
        private string _minConditionValue = "";

        /// <summary>
        /// The maximum condition value entered by the user.
        /// </summary>
        private string _maxConditionValue = "";

        /// <summary>
        /// The selected format option value.
        /// </summary>
        private string _selectedFormat = "";

        /// <summary>
        /// The selected duplicate option value.
        /// </summary>
        private string _selectedDuplicate = "Duplicate";

        /// <summary>
        /// The selected date occurring option value.
        /// </summary>
        private string _selectedDateOccurring = "Today";

        /// <summary>
        /// Indicates whether the Ok button is enabled.
        /// </summary>
        private bool _isOkButtonEnabled = false;

        /// <summary>
        /// The rule label text to display in the dialog.
        /// </summary>
        private string _ruleLabel = "";

        /// <summary>
        /// The list of format options available in the dropdown.
        /// </summary>
        private List<SelectOption> _formatOptions = new List<SelectOption>();

        /// <summary>
        /// Initializes the component and sets up format options.
        /// </summary>
        protected override void OnInitialized()
        {
            // Blazor assigns cascading parameters before this runs, so Parent is available here.
            // The format options are built only once and reused by every later ShowDialog call and
            // render, so their display texts are the localizer's output at this moment.
            InitializeFormatOptions();
        }

        /// <summary>
        /// Shows the dialog for the specified conditional formatting rule type.
        /// </summary>
        /// <param name="ruleType">The type of rule to configure.</param>
        internal async Task ShowDialog(string ruleType)
        {
            // The raw title is kept because HandleApplyClick passes it to
            // DetermineConditionalFormatType. The flags set below only decide which inputs are
            // rendered.
            _selectedRuleTitle = ruleType;
            // Setting this flag is what makes BuildRenderTree emit the SfDialog at all. Nothing is
            // drawn until the StateHasChanged call at the end of this method.
            _isShowDialog = true;

            // Reset field values
            _minConditionValue = string.Empty;
            // Both condition values are cleared so text typed for a previous rule never carries
            // over. The second value is always sent as SecondaryValue, so it stays empty for every
            // rule except Between.
            _maxConditionValue = string.Empty;
            // Preselects the first format option, which is LightRedDarkRed with the list from
            // InitializeFormatOptions. If the list were empty, the value falls back to an empty
            // string, which DetermineConditionalFormatColor maps to null.
            _selectedFormat = _formatOptions.FirstOrDefault()?.Value ?? string.Empty;
            
            // Reset additional field values
            _selectedDuplicate = "Duplicate";
            // These defaults match Value strings in GetDuplicateOptions and
            // GetDateOccurringOptions, so both dropdowns open on a real entry.
            _selectedDateOccurring = "Today";
            // The default rank of 10 lies within the 1 to 1000 range that the rank box allows.
            _rankValue = 10;

            // Determine what fields to show based on rule type
            _isHighlightCellsRule = IsHighlightCellsRule(ruleType);
            // The flags are not exclusive. A Between title sets both the highlight flag and the
            // between flag, and an Above Average title sets both the top/bottom flag and the
            // above/below flag. BuildDialogContent settles such overlaps by testing highlight
            // first, then duplicate, date occurring and top/bottom.
            _isTopBottomRule = IsTopBottomRule(ruleType);
            _isAboveBelowRule = ruleType.Contains("Above Average", StringComparison.OrdinalIgnoreCase) || 
                               ruleType.Contains("Below Average", StringComparison.OrdinalIgnoreCase);
            // Any title containing Duplicate sets this flag, case-insensitively. For a Duplicate
            // title this flag decides the panel, because IsHighlightCellsRule has no Duplicate
            // phrase.
            _isDuplicateRule = ruleType.Contains("Duplicate", StringComparison.OrdinalIgnoreCase);
            // This flag only matters inside the highlight panel, where it switches from one input
            // box to two.
            _isBetweenRule = ruleType.Contains("Between", StringComparison.OrdinalIgnoreCase);
            // Both words are required, so a title containing only Date leaves this flag false.
            _isDateOccurringRule = ruleType.Contains("Date", StringComparison.OrdinalIgnoreCase) && 
                                  ruleType.Contains("Occurring", StringComparison.OrdinalIgnoreCase);

            // Get localized labels based on rule type
            _ruleLabel = GetRuleLabel(ruleType);
            // The localized title serves as the dialog header and as the tail of the rank label
            // built by GetRankLabel. It must therefore be assigned before the render below.
            _localizedRuleTitle = GetLocalizedRuleTitle(ruleType);

            // This must run after the flags above are set, because it reads the highlight and
            // between flags; run earlier, it would judge the new rule by the previous rule's
            // flags. Example: Greater Than with its value just cleared starts with Ok disabled.
            ValidateAndUpdateButtonState();

            // Update component state
            await InvokeAsync(StateHasChanged).ConfigureAwait(false);
        }

        /// <summary>
        /// Determines if the rule type is a highlight cells rule.
        /// </summary>
        /// <param name="ruleType">The rule type to check.</param>
        /// <returns>True if it's a highlight cells rule; otherwise, false.</returns>
        private static bool IsHighlightCellsRule(string ruleType)
        {
            // Matching uses case-insensitive substrings. Text alone is not enough; it must appear
            // together with Contains. A title that passes here gets the text-box panel, and Ok
            // waits for typed input.
            return ruleType.Contains("Greater Than", StringComparison.OrdinalIgnoreCase) ||
                   ruleType.Contains("Less Than", StringComparison.OrdinalIgnoreCase) ||
                   ruleType.Contains("Between", StringComparison.OrdinalIgnoreCase) ||
                   ruleType.Contains("Equal To", StringComparison.OrdinalIgnoreCase) ||
                   ruleType.Contains("Highlight Cells", StringComparison.OrdinalIgnoreCase) ||
                   (ruleType.Contains("Text", StringComparison.OrdinalIgnoreCase) && 
                    ruleType.Contains("Contains", StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Determines if the rule type is a top/bottom rule.
        /// </summary>
        /// <param name="ruleType">The rule type to check.</param>
        /// <returns>True if it's a top/bottom rule; otherwise, false.</returns>
        private static bool IsTopBottomRule(string ruleType)
        {
            // This also returns true for the average rules, because they share the top/bottom
            // panel in BuildDialogContent, where the above/below flag hides the rank box. Any
            // title containing top or bottom, in any case, qualifies.
            return ruleType.Contains("Top", StringComparison.OrdinalIgnoreCase) ||
                   ruleType.Contains("Bottom", StringComparison.OrdinalIgnoreCase) ||
                   ruleType.Contains("Above Average", StringComparison.OrdinalIgnoreCase) ||
                   ruleType.Contains("Below Average", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Gets the localized label text for the specified rule type.
        /// </summary>
        /// <param name="ruleType">The rule type.</param>
        /// <returns>The localized label text.</returns>
        private string GetRuleLabel(string ruleType)
        {
            // Branch order matters because the first matching phrase wins. A title containing both
            // Greater Than and Equal To gets the greater-than label. Top and Bottom titles have no
            // branch here and fall through to the raw title, which is never shown for them because
            // BuildDialogContent uses GetRankLabel instead.
            if (ruleType.Contains("Greater Than", StringComparison.OrdinalIgnoreCase))
            {
                return this.Parent!.Localizer.GetText(SpreadsheetLocaleKeys.FormatCellsGreaterThan);
            }
            else if (ruleType.Contains("Less Than", StringComparison.OrdinalIgnoreCase))
            {
                return this.Parent!.Localizer.GetText(SpreadsheetLocaleKeys.FormatCellsLessThan);
            }
            else if (ruleType.Contains("Between", StringComparison.OrdinalIgnoreCase))
            {
                return this.Parent!.Localizer.GetText(SpreadsheetLocaleKeys.FormatCellsBetween);
            }
            else if (ruleType.Contains("Equal To", StringComparison.OrdinalIgnoreCase))
            {
                return this.Parent!.Localizer.GetText(SpreadsheetLocaleKeys.FormatCellsEqualTo);
            }
            else if (ruleType.Contains("Text", StringComparison.OrdinalIgnoreCase) && ruleType.Contains("Contains", StringComparison.OrdinalIgnoreCase))
            {
                return this.Parent!.Localizer.GetText(SpreadsheetLocaleKeys.FormatCellsContainText);
            }
            else if (ruleType.Contains("Duplicate", StringComparison.OrdinalIgnoreCase))
            {
                return this.Parent!.Localizer.GetText(SpreadsheetLocaleKeys.FormatCellsContain); // "Format cells that contain: " (for duplicate values)
            }
            else if (ruleType.Contains("Above Average", StringComparison.OrdinalIgnoreCase))
            {
                return this.Parent!.Localizer.GetText(SpreadsheetLocaleKeys.FormatCellsAboveAverage); // For Above Average rules
            }
            else if (ruleType.Contains("Below Average", StringComparison.OrdinalIgnoreCase))
            {
                return this.Parent!.Localizer.GetText(SpreadsheetLocaleKeys.FormatCellsBelowAverage); // For Below Average rules
            }
            else if (ruleType.Contains("Date", StringComparison.OrdinalIgnoreCase) && ruleType.Contains("Occurring", StringComparison.OrdinalIgnoreCase))
            {
                return this.Parent!.Localizer.GetText(SpreadsheetLocaleKeys.FormatCellsDateOccurring); // "Format cells with a date occurring: "
            }
            // An unrecognised title is returned as it was passed in, without translation.
            return ruleType;
        }

        /// <summary>
        /// Gets the rank label text for the specified rule type.
        /// </summary>
        /// <param name="selectedRuleTitle">The selected rule title.</param>
        /// <returns>The rank label text.</returns>
        private string GetRankLabel(string selectedRuleTitle)
        {
            
            // The label is the localized rank prefix, one space, _localizedRuleTitle and a
            // trailing colon. It reads that field, not its argument, so ShowDialog must have
            // assigned the field before rendering.
            return this.Parent!.Localizer.GetText(SpreadsheetLocaleKeys.FormatCellsRankIn) + " " + _localizedRuleTitle + ":"; // "Format cells ranked in the top:"
        }

        /// <summary>
        /// Gets the localized title text for the rule that will be shown in format cells ranked in top.
        /// </summary>
        /// <param name="ruleType">The rule type.</param>
        /// <returns>The localized title text.</returns>
        private string GetLocalizedRuleTitle(string ruleType)
        {
            // This uses the same branch order as DetermineConditionalFormatType, so the header
            // shown and the rule type applied come from the same first matching phrase. The Top
            // and Bottom branches need the full phrase: a title such as Top 5 Items matches none
            // and falls back to the raw text.
            if (ruleType.Contains("Greater Than", StringComparison.OrdinalIgnoreCase))
            {
                return this.Parent!.Localizer.GetText(SpreadsheetLocaleKeys.GreaterThan);
            }
            else if (ruleType.Contains("Less Than", StringComparison.OrdinalIgnoreCase))
            {
                return this.Parent!.Localizer.GetText(SpreadsheetLocaleKeys.LessThan);
            }
            else if (ruleType.Contains("Between", StringComparison.OrdinalIgnoreCase))
            {
                return this.Parent!.Localizer.GetText(SpreadsheetLocaleKeys.Between);
            }
            else if (ruleType.Contains("Equal To", StringComparison.OrdinalIgnoreCase))
            {
                return this.Parent!.Localizer.GetText(SpreadsheetLocaleKeys.EqualTo);
            }
            else if (ruleType.Contains("Text", StringComparison.OrdinalIgnoreCase) && ruleType.Contains("Contains", StringComparison.OrdinalIgnoreCase))
            {
                return this.Parent!.Localizer.GetText(SpreadsheetLocaleKeys.TextThatContains);
            }
            else if (ruleType.Contains("Duplicate", StringComparison.OrdinalIgnoreCase))
            {
                return this.Parent!.Localizer.GetText(SpreadsheetLocaleKeys.DuplicateValuesTitle);
            }
            else if (ruleType.Contains("Date", StringComparison.OrdinalIgnoreCase) && ruleType.Contains("Occurring", StringComparison.OrdinalIgnoreCase))
            {
                return this.Parent!.Localizer.GetText(SpreadsheetLocaleKeys.ADateOccurringTitle);
            }
            else if (ruleType.Contains("Top 10 Items", StringComparison.OrdinalIgnoreCase))
            {
                return this.Parent!.Localizer.GetText(SpreadsheetLocaleKeys.Top10ItemsTitle);
            }
            else if (ruleType.Contains("Top 10 Percent", StringComparison.OrdinalIgnoreCase))
            {
                return this.Parent!.Localizer.GetText(SpreadsheetLocaleKeys.Top10PercentTitle);
            }
            else if (ruleType.Contains("Bottom 10 Items", StringComparison.OrdinalIgnoreCase))
            {
                return this.Parent!.Localizer.GetText(SpreadsheetLocaleKeys.Bottom10ItemsTitle);
            }
            else if (ruleType.Contains("Bottom 10 Percent", StringComparison.OrdinalIgnoreCase))
            {
                return this.Parent!.Localizer.GetText(SpreadsheetLocaleKeys.Bottom10PercentTitle);
            }
            else if (ruleType.Contains("Above Average", StringComparison.OrdinalIgnoreCase))
            {
                return this.Parent!.Localizer.GetText(SpreadsheetLocaleKeys.AboveAverageTitle);
            }
            else if (ruleType.Contains("Below Average", StringComparison.OrdinalIgnoreCase))
            {
                return this.Parent!.Localizer.GetText(SpreadsheetLocaleKeys.BelowAverageTitle);
            }
            // An unmatched title is returned unchanged and so appears as-is in the dialog header.
            return ruleType;
        }

        /// <summary>
        /// Initializes the format options for the dropdown.
        /// </summary>
        private void InitializeFormatOptions()
        {
            // Following the established pattern: string, SelectOption for text and value
            _formatOptions = new List<SelectOption>
            {
                new SelectOption { Text = this.Parent!.Localizer.GetText(SpreadsheetLocaleKeys.LightRedFillDarkRedText), Value = "LightRedDarkRed" },
                new SelectOption { Text = this.Parent!.Localizer.GetText(SpreadsheetLocaleKeys.YellowFillDarkYellowText), Value = "YellowDarkYellow" },
                new SelectOption { Text = this.Parent!.Localizer.GetText(SpreadsheetLocaleKeys.GreenFillDarkGreenText), Value = "GreenDarkGreen" },
                new SelectOption { Text = this.Parent!.Localizer.GetText(SpreadsheetLocaleKeys.RedFill), Value = "RedFill" },
                new SelectOption { Text = this.Parent!.Localizer.GetText(SpreadsheetLocaleKeys.RedText), Value = "RedText" }
            };
        }

        /// <summary>
        /// Gets the duplicate options list.
        /// </summary>
        private List<SelectOption> GetDuplicateOptions()
        {
            // The list is rebuilt on every render of the duplicate panel, so the texts follow the
            // localizer at render time. The Value strings are what HandleApplyClick sends, and
            // DetermineConditionalFormatType looks for Unique in them.
            return new List<SelectOption>
            {
                new SelectOption { Text = this.Parent!.Localizer.GetText(SpreadsheetLocaleKeys.DuplicateValues), Value = "Duplicate" },
                new SelectOption { Text = this.Parent!.Localizer.GetText(SpreadsheetLocaleKeys.UniqueValues), Value = "Unique" }
            };
        }

        /// <summary>
        /// Gets the date occurring options list.
        /// </summary>
        private List<SelectOption> GetDateOccurringOptions()
        {
            // The nine Value strings are passed through unchanged as PrimaryValue for date
            // occurring rules. Today matches the default set in ShowDialog.
            return new List<SelectOption>
            {
                new SelectOption { Text = this.Parent!.Localizer.GetText(SpreadsheetLocaleKeys.Yesterday), Value = "Yesterday" },
                new SelectOption { Text = this.Parent!.Localizer.GetText(SpreadsheetLocaleKeys.Today), Value = "Today" },
                new SelectOption { Text = this.Parent!.Localizer.GetText(SpreadsheetLocaleKeys.Tomorrow), Value = "Tomorrow" },
                new SelectOption { Text = this.Parent!.Localizer.GetText(SpreadsheetLocaleKeys.LastWeek), Value = "LastWeek" },
                new SelectOption { Text = this.Parent!.Localizer.GetText(SpreadsheetLocaleKeys.ThisWeek), Value = "ThisWeek" },
                new SelectOption { Text = this.Parent!.Localizer.GetText(SpreadsheetLocaleKeys.NextWeek), Value = "NextWeek" },
                new SelectOption { Text = this.Parent!.Localizer.GetText(SpreadsheetLocaleKeys.LastMonth), Value = "LastMonth" },
                new SelectOption { Text = this.Parent!.Localizer.GetText(SpreadsheetLocaleKeys.ThisMonth), Value = "ThisMonth" },
                new SelectOption { Text = this.Parent!.Localizer.GetText(SpreadsheetLocaleKeys.NextMonth), Value = "NextMonth" }
            };
        }

        /// <summary>
        /// Validates the condition input and updates the Ok button state.
        /// </summary>
        private void ValidateAndUpdateButtonState()
        {
            // Only highlight rules need typed input. Duplicate, date occurring, top/bottom and
            // average rules always start with a default selection, so Ok is enabled for them
            // straight away.
            if (_isHighlightCellsRule)
            {
                // For Between rule, both fields are required
                if (_isBetweenRule)
                {
                    // Between needs both bounds. Example: min 5 with max empty leaves Ok disabled,
                    // and typing 10 in the second box enables it. Any non-empty text counts,
                    // numeric or not.
                    _isOkButtonEnabled = !string.IsNullOrEmpty(_minConditionValue) && 
                                        !string.IsNullOrEmpty(_maxConditionValue);
                }
                else
                {
                    // Every other highlight rule needs only the first value.
                    _isOkButtonEnabled = !string.IsNullOrEmpty(_minConditionValue);
                }
            }
            else
            {
                // Rules outside the highlight group have nothing to type, so Ok is enabled as soon
                // as they are shown.
                _isOkButtonEnabled = true;
            }
        }

        /// <summary>
        /// Handles format selection changes.
        /// </summary>
        /// <param name="args">The change event arguments.</param>
        private void OnFormatSelectionChanged(ChangeEventArgs<string, SelectOption> args)
        {
            // A missing or empty selection is ignored, so the last valid format stays selected.
            // The ValueChanged binding in BuildDialogContent writes the same field too.
            if (args != null && !string.IsNullOrEmpty(args.Value))
            {
                _selectedFormat = args.Value;
            }
        }

        /// <summary>
        /// Handles condition value input changes.
        /// </summary>
        /// <param name="args">The change event arguments.</param>
        private void OnConditionValueChanged(Microsoft.AspNetCore.Components.ChangeEventArgs args)
        {
            // This handler is wired to OnInput, so it runs on each keystroke and keeps the Ok
            // state in step with typing. A null value becomes an empty string, which disables Ok
            // for highlight rules.
            _minConditionValue = args.Value?.ToString() ?? string.Empty;
            ValidateAndUpdateButtonState();
        }

        /// <summary>
        /// Handles second condition value input changes.
        /// </summary>
        /// <param name="args">The change event arguments.</param>
        private void OnConditionValue2Changed(Microsoft.AspNetCore.Components.ChangeEventArgs args)
        {
            // This stores the upper bound, which only Between uses, then checks the Ok state again
            // because Between needs both fields.
            _maxConditionValue = args.Value?.ToString() ?? string.Empty;
            ValidateAndUpdateButtonState();
        }

        /// <summary>
        /// Close the conditional formatting dialog.
        /// </summary>
        private async Task CloseDialog()
        {
            // Clearing the flag makes the next render drop the SfDialog and its inputs from the
            // tree. No rule is applied on this path, so Cancel and user-initiated closes discard
            // whatever was entered.
            _isShowDialog = false;
        }


        /// <summary>
        /// Handles duplicate selection changes.
        /// </summary>
        /// <param name="args">The change event arguments.</param>
        private void OnDuplicateSelectionChanged(ChangeEventArgs<string, SelectOption> args)
        {
            // An empty selection keeps the previous choice, so the value sent on apply is still a
            // Duplicate or Unique key.
            if (args != null && !string.IsNullOrEmpty(args.Value))
            {
                _selectedDuplicate = args.Value;
            }
        }

        /// <summary>
        /// Handles date occurring selection changes.
        /// </summary>
        /// <param name="args">The change event arguments.</param>
        private void OnDateOccurringSelectionChanged(ChangeEventArgs<string, SelectOption> args)
        {
            // An empty selection keeps the previous occurrence key in place.
            if (args != null && !string.IsNullOrEmpty(args.Value))
            {
                _selectedDateOccurring = args.Value;
            }
        }

        /// <summary>
        /// Handles the Apply button click event to apply conditional formatting.
        /// </summary>
        private async Task HandleApplyClick()
        {
            // Get the current selected range
            string range = this.Parent!.GetActiveSheet().SelectedRange;
            
            // Determine the value based on rule type
            string value;
            // This picks PrimaryValue by rule kind. Top/bottom and average rules send the rank as
            // invariant-culture digits, duplicate rules send Duplicate or Unique, date rules send
            // the occurrence key, and all others send the first typed value. Example: Top 10
            // Percent with rank 25 sends 25, and Duplicate Values with Unique chosen sends Unique.
            // The range is the active sheet's selection at click time. Format is an empty
            // CellFormat whenever a predefined color matched. The dialog closes only after
            // ConditionalFormatAsync completes.
            if (_isTopBottomRule)
            {
                // For top/bottom rules, use the rank value
                value = _rankValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            else
            {
                // For other rules, use the condition value or duplicate/date occurring selection
                value = _isDuplicateRule ? _selectedDuplicate :
                       _isDateOccurringRule ? _selectedDateOccurring :
                       _minConditionValue;
            }
            
            // Determine the conditional format type based on the rule title and selected value
            var formatType = DetermineConditionalFormatType(_selectedRuleTitle, value);
            
            // Get the conditional format color based on the format value
            var conditionalFormatColor = DetermineConditionalFormatColor(_selectedFormat);
            
            // Build the conditional format rule
            var rule = new ConditionalFormatRule
            {
                ConditionalFormatType = formatType,
                ConditionalFormatColor = conditionalFormatColor,
                PrimaryValue = value,
                SecondaryValue = _maxConditionValue,
                Range = range,
                Format = conditionalFormatColor != null ? new CellFormat() : ApplyFormatFromSelection(_selectedFormat) // Use the conditional format color; if it's not set, apply the format based on the selected format option.
            };
            
            // Apply the conditional formatting
            await this.Parent!.ConditionalFormatAsync(rule).ConfigureAwait(false);
            
            // Close the dialog
            await CloseDialog().ConfigureAwait(false);
        }

        /// <summary>
        /// Determines the conditional format type based on the rule title and value.
        /// </summary>
        /// <param name="ruleTitle">The rule title.</param>
        /// <param name="value">The value to compare.</param>
        /// <returns>The conditional format type.</returns>
        private static ConditionalFormatType DetermineConditionalFormatType(string ruleTitle, string value)
        {
			// The title is mapped to a rule type by the first matching phrase in a fixed order.
			// The value is consulted only for duplicate rules, where containing Unique in any case
			// selects Unique. Example: a title containing Top 10 Items yields Top10Items before
			// the percent branch is reached. A title matching nothing yields GreaterThan.
			if (ruleTitle.Contains("Greater Than", StringComparison.OrdinalIgnoreCase))
			return ConditionalFormatType.GreaterThan;
			else if (ruleTitle.Contains("Less Than", StringComparison.OrdinalIgnoreCase))
			return ConditionalFormatType.LessThan;
			else if (ruleTitle.Contains("Between", StringComparison.OrdinalIgnoreCase))
			return ConditionalFormatType.Between;
			else if (ruleTitle.Contains("Equal To", StringComparison.OrdinalIgnoreCase))
			return ConditionalFormatType.EqualTo;
			else if (ruleTitle.Contains("Text", StringComparison.OrdinalIgnoreCase) && ruleTitle.Contains("Contains", StringComparison.OrdinalIgnoreCase))
			return ConditionalFormatType.ContainsText;
			else if (ruleTitle.Contains("Duplicate", StringComparison.OrdinalIgnoreCase))
			return !string.IsNullOrEmpty(value) && value.Contains("Unique", StringComparison.OrdinalIgnoreCase) ? ConditionalFormatType.Unique : ConditionalFormatType.Duplicate;
			else if (ruleTitle.Contains("Date", StringComparison.OrdinalIgnoreCase) && ruleTitle.Contains("Occurring", StringComparison.OrdinalIgnoreCase))
			return ConditionalFormatType.DateOccur;
			else if (ruleTitle.Contains("Top 10 Items", StringComparison.OrdinalIgnoreCase))
			return ConditionalFormatType.Top10Items;
			else if (ruleTitle.Contains("Top 10 Percent", StringComparison.OrdinalIgnoreCase))
			return ConditionalFormatType.Top10Percentage;
			else if (ruleTitle.Contains("Bottom 10 Items", StringComparison.OrdinalIgnoreCase))
			return ConditionalFormatType.Bottom10Items;
			else if (ruleTitle.Contains("Bottom 10 Percent", StringComparison.OrdinalIgnoreCase))
			return ConditionalFormatType.Bottom10Percentage;
			else if (ruleTitle.Contains("Above Average", StringComparison.OrdinalIgnoreCase))
			return ConditionalFormatType.AboveAverage;
			else if (ruleTitle.Contains("Below Average", StringComparison.OrdinalIgnoreCase))
			return ConditionalFormatType.BelowAverage;
			return ConditionalFormatType.GreaterThan; // Default fallback
        }

        /// <summary>
        /// Determines the conditional format color based on the format value.
        /// </summary>
        /// <param name="formatValue">The format value from the dropdown.</param>
        /// <returns>The conditional format color or null if using custom cell format.</returns>
        private static ConditionalFormatColor? DetermineConditionalFormatColor(string formatValue)
        {
            // The switch is case-sensitive, so these keys must match the Value strings in
            // InitializeFormatOptions exactly. A null result makes HandleApplyClick build explicit
            // colors through ApplyFormatFromSelection instead of an empty CellFormat.
            switch (formatValue)
            {
                case "LightRedDarkRed":
                    return ConditionalFormatColor.RedFillWithDarkRedText;
                case "YellowDarkYellow":
                    return ConditionalFormatColor.YellowFillWithDarkYellowText;
                case "GreenDarkGreen":
                    return ConditionalFormatColor.GreenFillWithDarkGreenText;
                case "RedFill":
                    return ConditionalFormatColor.RedFill;
                case "RedText":
                    return ConditionalFormatColor.RedText;
                default:
                    return null; // Use custom cell format
            }
        }

        /// <summary>
        /// Applies the format directly to the CellFormat based on the selected format value.
        /// </summary>
        /// <param name="formatValue">The format value from the dropdown.</param>
        /// <returns>A CellFormat with the appropriate styling.</returns>
        private static CellFormat ApplyFormatFromSelection(string formatValue)
        {
            // This starts from a blank format and sets only what each choice needs. RedFill leaves
            // the text color unset, and RedText leaves the background unset.
            var cellFormat = new CellFormat();
            
            // It uses the same keys as DetermineConditionalFormatColor. Any other value, including
            // an empty string, falls to the default branch and gets the same colors as
            // LightRedDarkRed.
            switch (formatValue)
            {
                case "LightRedDarkRed":
                    cellFormat.BackgroundColor = "#FFC7CE";  // Light red background
                    cellFormat.Color = "#9C0006";            // Dark red text
                    break;
                case "YellowDarkYellow":
                    cellFormat.BackgroundColor = "#FFEB9C";  // Yellow background
                    cellFormat.Color = "#9C6500";            // Dark yellow text
                    break;
                case "GreenDarkGreen":
                    cellFormat.BackgroundColor = "#C6EFCE";  // Light green background
                    cellFormat.Color = "#006100";            // Dark green text
                    break;
                case "RedFill":
                    cellFormat.BackgroundColor = "#FF0000";  // Red background
                    break;
                case "RedText":
                    cellFormat.Color = "#FF0000";            // Red text
                    break;
                default:
                    cellFormat.BackgroundColor = "#FFC7CE";  // Default light red background
                    cellFormat.Color = "#9C0006";            // Default dark red text
                    break;
            }

            return cellFormat;
        }

        /// <summary>
        /// Builds the dialog layout.
        /// </summary>
        /// <param name="builder">The render tree builder.</param>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The SfDialog exists in the render tree only while the flag is set. Hiding the dialog
            // removes it and its inputs, and the next ShowDialog renders them anew from the reset
            // fields.
            if (_isShowDialog)
            {
                // Sequence numbers are fixed literals so Blazor's diff can match frames across
                // renders. A new frame needs a number not already used in this component's
                // builders.
                builder.OpenComponent<SfDialog>(0);
                builder.AddComponentParameter(1, "CssClass", "e-conditionalformatting-dlg");
                builder.AddComponentParameter(2, "AllowDragging", true);
                builder.AddComponentParameter(3, "ShowCloseIcon", true);
                builder.AddComponentParameter(4, "IsModal", true);
                builder.AddComponentParameter(5, "CloseOnEscape", true);
                builder.AddComponentParameter(6, "Width", "400px");
                // The dialog is given the spreadsheet's own element, selected by its id, as its
                // target.
                builder.AddComponentParameter(7, "Target", "#" + this.Parent!.ID);
                builder.AddComponentParameter(8, "EnableRtl", this.Parent!.EnableRtl);
                builder.AddComponentParameter(9, "Visible", _isShowDialog);
                // This keeps the flag in step when the dialog changes its own visibility, so the
                // next render does not bring it back.
                builder.AddComponentParameter(10, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => { _isShowDialog = value; }));
                builder.AddAttribute(11, "ChildContent", (RenderFragment)(dialogBuilder =>
                {
                    dialogBuilder.OpenComponent<DialogEvents>(12);
                    // When args.IsInteracted is set, CloseDialog clears the flag so the dialog
                    // leaves the tree. Other closes rely on the VisibleChanged callback above.
                    dialogBuilder.AddComponentParameter(13, "OnClose", EventCallback.Factory.Create<BeforeCloseEventArgs>(this, async args =>
                    {
                        if (args.IsInteracted)
                        {
                            await CloseDialog();
                        }
                    }));
                    dialogBuilder.CloseComponent();
                    dialogBuilder.OpenComponent<DialogTemplates>(15);
                    dialogBuilder.AddAttribute(16, "Header", (RenderFragment)(headerBuilder =>
                    {
                        // The header shows the localized title chosen in ShowDialog.
                        headerBuilder.AddContent(17, _localizedRuleTitle);
                    }));
                    // Content and footer are separate methods whose sequence numbers continue from
                    // here and must not clash with the numbers used in this method.
                    dialogBuilder.AddAttribute(18, "Content", (RenderFragment)BuildDialogContent);
                    dialogBuilder.AddAttribute(129, "FooterTemplate", (RenderFragment)BuildDialogFooter);
                    dialogBuilder.CloseComponent();
                }));
                // The dialog reference is captured only so Dispose can release it.
                builder.AddComponentReferenceCapture(140, value => _dialogInstance = (SfDialog)value);
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// Builds the content of the dialog based on the rule type.
        /// </summary>
        /// <param name="builder">The render tree builder.</param>
        private void BuildDialogContent(RenderTreeBuilder builder)
        {
            // Exactly one rule panel is emitted, tested in the order highlight, duplicate, date
            // occurring, top/bottom, so overlapping flags never produce two panels. The format
            // picker after the panels is always shown.
            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "e-cf-dlg");
            if (_isHighlightCellsRule)
            {
                builder.OpenElement(21, "div");
                builder.AddAttribute(22, "class", "e-cfmain");
                // Between shows the label, a lower bound box, the localized and keyword, and an
                // upper bound box. Both boxes send each keystroke to their handlers, which check
                // the Ok state again.
                if (_isBetweenRule)
                {
                    builder.OpenElement(23, "span");
                    builder.AddAttribute(24, "class", "e-header e-top-header");
                    builder.AddContent(25, _ruleLabel);
                    builder.CloseElement();
                    builder.OpenComponent<SfTextBox>(27);
                    builder.AddComponentParameter(28, "Value", _minConditionValue);
                    builder.AddComponentParameter(29, "OnInput", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, OnConditionValueChanged));
                    builder.AddComponentParameter(30, "EnableRtl", this.Parent!.EnableRtl);
                    // Captured references are kept only for Dispose. Values flow through the
                    // OnInput handlers, not through these references.
                    builder.AddComponentReferenceCapture(31, value => _firstConditionInput = (SfTextBox)value);
                    builder.CloseComponent();
                    builder.OpenElement(33, "span");
                    builder.AddAttribute(34, "class", "e-header");
                    builder.AddContent(35, this.Parent!.Localizer.GetText(SpreadsheetLocaleKeys.AndKeyword));
                    builder.CloseElement();
                    builder.OpenComponent<SfTextBox>(37);
                    builder.AddComponentParameter(38, "Value", _maxConditionValue);
                    builder.AddComponentParameter(39, "OnInput", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, OnConditionValue2Changed));
                    builder.AddComponentParameter(40, "EnableRtl", this.Parent!.EnableRtl);
                    builder.AddComponentReferenceCapture(41, value => _secondConditionInput = (SfTextBox)value);
                    builder.CloseComponent();
                }
                else
                {
                    // Other highlight rules get one box with a localized placeholder. Its text
                    // becomes PrimaryValue on apply.
                    builder.OpenElement(42, "span");
                    builder.AddAttribute(43, "class", "e-header e-top-header");
                    builder.AddContent(44, _ruleLabel);
                    builder.CloseElement();
                    builder.OpenComponent<SfTextBox>(46);
                    builder.AddComponentParameter(47, "Placeholder", this.Parent!.Localizer.GetText(SpreadsheetLocaleKeys.Value));
                    builder.AddComponentParameter(48, "Value", _minConditionValue);
                    builder.AddComponentParameter(49, "OnInput", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, OnConditionValueChanged));
                    builder.AddComponentParameter(50, "EnableRtl", this.Parent!.EnableRtl);
                    builder.AddComponentReferenceCapture(51, value => _firstConditionInput = (SfTextBox)value);
                    builder.CloseComponent();
                }
                builder.CloseElement();
            }
            else if (_isDuplicateRule)
            {
                builder.OpenElement(52, "div");
                builder.AddAttribute(53, "class", "e-cfmain");
                builder.OpenElement(54, "span");
                builder.AddAttribute(55, "class", "e-header e-top-header");
                builder.AddContent(56, _ruleLabel);
                builder.CloseElement();
                builder.OpenComponent<SfDropDownList<string, SelectOption>>(58);
                // Value and ValueChanged form a two-way binding on _selectedDuplicate. The
                // ValueChange event below writes the same field but ignores empty choices.
                builder.AddComponentParameter(59, "DataSource", (IEnumerable<SelectOption>)GetDuplicateOptions());
                builder.AddComponentParameter(60, "EnableRtl", this.Parent!.EnableRtl);
                builder.AddComponentParameter(61, "Value", _selectedDuplicate);
                builder.AddComponentParameter(62, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _selectedDuplicate = value; }));
                builder.AddComponentParameter(63, "ValueExpression", (Expression<Func<string>>)(() => _selectedDuplicate));
                builder.AddAttribute(64, "ChildContent", (RenderFragment)(listBuilder =>
                {
                    listBuilder.OpenComponent<DropDownListFieldSettings>(65);
                    // This names the SelectOption properties that supply the display text and the
                    // stored value.
                    listBuilder.AddComponentParameter(66, "Text", "Text");
                    listBuilder.AddComponentParameter(67, "Value", "Value");
                    listBuilder.CloseComponent();
                    listBuilder.OpenComponent<DropDownListEvents<string, SelectOption>>(69);
                    listBuilder.AddComponentParameter(70, "ValueChange", EventCallback.Factory.Create<ChangeEventArgs<string, SelectOption>>(this, OnDuplicateSelectionChanged));
                    listBuilder.CloseComponent();
                }));
                builder.AddComponentReferenceCapture(71, value => _duplicateDropdown = (SfDropDownList<string, SelectOption>)value);
                builder.CloseComponent();
                builder.CloseElement();
            }
            else if (_isDateOccurringRule)
            {
                builder.OpenElement(72, "div");
                builder.AddAttribute(73, "class", "e-cfmain");
                builder.OpenElement(74, "span");
                builder.AddAttribute(75, "class", "e-header e-top-header");
                builder.AddContent(76, _ruleLabel);
                builder.CloseElement();
                builder.OpenComponent<SfDropDownList<string, SelectOption>>(78);
                // This uses the same binding pattern as the duplicate dropdown, over the nine date
                // ranges. The chosen Value string goes out unchanged as PrimaryValue.
                builder.AddComponentParameter(79, "DataSource", (IEnumerable<SelectOption>)GetDateOccurringOptions());
                builder.AddComponentParameter(80, "EnableRtl", this.Parent!.EnableRtl);
                builder.AddComponentParameter(81, "Value", _selectedDateOccurring);
                builder.AddComponentParameter(82, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _selectedDateOccurring = value; }));
                builder.AddComponentParameter(83, "ValueExpression", (Expression<Func<string>>)(() => _selectedDateOccurring));
                builder.AddAttribute(84, "ChildContent", (RenderFragment)(listBuilder =>
                {
                    listBuilder.OpenComponent<DropDownListFieldSettings>(85);
                    listBuilder.AddComponentParameter(86, "Text", "Text");
                    listBuilder.AddComponentParameter(87, "Value", "Value");
                    listBuilder.CloseComponent();
                    listBuilder.OpenComponent<DropDownListEvents<string, SelectOption>>(89);
                    listBuilder.AddComponentParameter(90, "ValueChange", EventCallback.Factory.Create<ChangeEventArgs<string, SelectOption>>(this, OnDateOccurringSelectionChanged));
                    listBuilder.CloseComponent();
                }));
                builder.AddComponentReferenceCapture(91, value => _dateOccurringDropdown = (SfDropDownList<string, SelectOption>)value);
                builder.CloseComponent();
                builder.CloseElement();
            }
            else if (_isTopBottomRule)
            {
                builder.OpenElement(92, "div");
                builder.AddAttribute(93, "class", "e-cfmain");
                // Average rules show only their label because they need no rank. The rank box
                // appears only for titles that reach this panel without the above/below flag.
                if (_isAboveBelowRule)
                {
                    builder.OpenElement(94, "span");
                    builder.AddAttribute(95, "class", "e-header e-top-header");
                    builder.AddContent(96, _ruleLabel);
                    builder.CloseElement();
                }
                else
                {
                    builder.OpenElement(97, "span");
                    builder.AddAttribute(98, "class", "e-header e-top-header");
                    builder.AddContent(99, GetRankLabel(_selectedRuleTitle));
                    builder.CloseElement();
                    builder.OpenComponent<SfNumericTextBox<int>>(101);
                    // The rank is limited to 1 through 1000 and bound two-way to _rankValue, which
                    // HandleApplyClick formats with the invariant culture.
                    builder.AddComponentParameter(102, "Min", 1);
                    builder.AddComponentParameter(103, "Max", 1000);
                    builder.AddComponentParameter(104, "EnableRtl", this.Parent!.EnableRtl);
                    builder.AddComponentParameter(105, "Value", _rankValue);
                    builder.AddComponentParameter(106, "ValueChanged", EventCallback.Factory.Create<int>(this, value => { _rankValue = value; }));
                    builder.AddComponentParameter(107, "ValueExpression", (Expression<Func<int>>)(() => _rankValue));
                    builder.AddComponentReferenceCapture(108, value => _rankValueInput = (SfNumericTextBox<int>)value);
                    builder.CloseComponent();
                }
                builder.CloseElement();
            }
            // The format picker follows every rule panel. Its value decides, on apply, between a
            // predefined color and explicit CellFormat colors.
            builder.OpenElement(109, "div");
            builder.AddAttribute(110, "class", "e-cfsub");
            builder.OpenElement(111, "span");
            builder.AddAttribute(112, "class", "e-header");
            builder.AddContent(113, this.Parent!.Localizer.GetText(SpreadsheetLocaleKeys.WithKeyword));
            builder.CloseElement();
            builder.OpenComponent<SfDropDownList<string, SelectOption>>(115);
            // This shares the list created in OnInitialized, so its Value strings are exactly the
            // keys DetermineConditionalFormatColor recognises.
            builder.AddComponentParameter(116, "DataSource", (IEnumerable<SelectOption>)_formatOptions);
            builder.AddComponentParameter(117, "EnableRtl", this.Parent!.EnableRtl);
            builder.AddComponentParameter(118, "Value", _selectedFormat);
            // The two-way binding and the OnFormatSelectionChanged event both write
            // _selectedFormat. The event skips empty values.
            builder.AddComponentParameter(119, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _selectedFormat = value; }));
            builder.AddComponentParameter(120, "ValueExpression", (Expression<Func<string>>)(() => _selectedFormat));
            builder.AddAttribute(121, "ChildContent", (RenderFragment)(listBuilder =>
            {
                listBuilder.OpenComponent<DropDownListFieldSettings>(122);
                listBuilder.AddComponentParameter(123, "Text", "Text");
                listBuilder.AddComponentParameter(124, "Value", "Value");
                listBuilder.CloseComponent();
                listBuilder.OpenComponent<DropDownListEvents<string, SelectOption>>(126);
                listBuilder.AddComponentParameter(127, "ValueChange", EventCallback.Factory.Create<ChangeEventArgs<string, SelectOption>>(this, OnFormatSelectionChanged));
                listBuilder.CloseComponent();
            }));
            builder.AddComponentReferenceCapture(128, value => _formatDropdown = (SfDropDownList<string, SelectOption>)value);
            builder.CloseComponent();
            builder.CloseElement();
            // This closes the outer e-cf-dlg container opened at the start of the method.
            builder.CloseElement();
        }

        /// <summary>
        /// Builds the footer buttons of the dialog.
        /// </summary>
        /// <param name="builder">The render tree builder.</param>
        private void BuildDialogFooter(RenderTreeBuilder builder)
        {
            builder.OpenComponent<SfButton>(130);
            builder.AddComponentParameter(131, "CssClass", "e-control e-btn e-lib e-primary e-flat");
            builder.AddComponentParameter(132, "Content", this.Parent!.Localizer.GetText(SpreadsheetLocaleKeys.OkButton));
            // The button is disabled until validation passes, for example while a Between rule has
            // an empty bound. HandleApplyClick therefore runs only once the required highlight
            // inputs are filled.
            builder.AddComponentParameter(133, "Disabled", !_isOkButtonEnabled);
            builder.AddComponentParameter(134, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleApplyClick));
            builder.CloseComponent();
            builder.OpenComponent<SfButton>(136);
            builder.AddComponentParameter(137, "CssClass", "e-control e-btn e-lib e-flat");
            builder.AddComponentParameter(138, "Content", this.Parent!.Localizer.GetText(SpreadsheetLocaleKeys.Cancel));
            // Cancel only hides the dialog. No rule is built or applied.
            builder.AddComponentParameter(139, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseDialog));
            builder.CloseComponent();
        }

        #region Blazor - Public method

        /// <summary>
        /// Releases the unmanaged resources used by the component and optionally releases the managed resources.
        /// </summary>
        public void Dispose()
        {
            // The overload does the work, and finalization is suppressed for this instance.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// It calls when dispose
        /// </summary>
        /// <param name="disposing">When disposing value is true.</param>
        protected virtual void Dispose(bool disposing)
        {
            // This releases every captured child reference. Each call is null-conditional because
            // a reference stays null until its panel has been rendered at least once.
            if (disposing)
            {
                _dialogInstance?.Dispose();
                _firstConditionInput?.Dispose();
                _secondConditionInput?.Dispose();
                _rankValueInput?.Dispose();
                _formatDropdown?.Dispose();
                _duplicateDropdown?.Dispose();
                _dateOccurringDropdown?.Dispose();
            }
        }

        #endregion
    }
}
