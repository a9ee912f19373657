/*
 * Renders a modal data validation dialog inside the parent spreadsheet and turns its form into a
 * ValidationRule. OpenDialog stores the target range, either resets the fields or fills them from
 * the rule the controller returns for that range, and then sets the open flag; until that flag is
 * set, BuildRenderTree draws nothing. Every input writes straight into a private field. The Allow
 * type and the operator decide which input blocks are shown. Apply runs ValidateInput over those
 * fields and either shows the first error inline or builds a rule, passes it to the controller and
 * closes. The fixed key strings such as "Whole Number" and "greaterequal" connect the dropdown
 * items, the render branches, the parse and map switches and the validators, so all of them have
 * to spell a key the same way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

#pragma warning disable CS1591

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
	/// <summary>
	/// Holds all form state in private fields and no parameters apart from the cascading parent, so
	/// the only way to open it is through OpenDialog. _parent supplies the localizer, the
	/// validation controller, named ranges and the active worksheet.
	/// </summary>
	public class DataValidationDialog : ComponentBase, IDisposable
	{
		// Cascading parameter to access the parent Spreadsheet
		[CascadingParameter]
		private SfSpreadsheet _parent { get; set; }

		/// <summary>
		/// Gates rendering. It is set only by OpenDialog and cleared only by HideDialog, so a
		/// closed dialog leaves no markup behind.
		/// </summary>
		private bool _isDataValidationDialogOpen = false;
		/// <summary>
		/// Not changed by ResetForm. Once OpenDialog sets it, Clear All and type changes keep it.
		/// </summary>
		private string _cellRange = string.Empty;
		/// <summary>
		/// Holds one of the Value keys from _validationTypes, never a localized label. The default
		/// "Any" matches ResetForm.
		/// </summary>
		private string _selectedValidationType = "Any";
		/// <summary>
		/// Assigned by the reference capture on the Allow dropdown, and set to null in Dispose.
		/// </summary>
		private Syncfusion.Blazor.DropDowns.SfDropDownList<string, DropdownItem> _validationTypeDropdown;
		/// <summary>
		/// Holds one of the Value keys from _allOperators. It keeps its value when the type changes
		/// to List, Custom or Any, where it is hidden or locked.
		/// </summary>
		private string _selectedOperator = "between";
		/// <summary>
		/// Minimum, maximum and single value are kept as raw text because the validators accept
		/// formulas and references as well as numbers. The "0" defaults match ResetForm.
		/// </summary>
		private string _minValue = "0";
		private string _maxValue = "0";
		private string _singleValue = "0";
		/// <summary>
		/// Holds either a literal list or, after a leading '=', a reference or named range. Its
		/// empty default fails validation until the user enters something.
		/// </summary>
		private string _listSource = "";
		private string _customFormula = "0";
		private bool _ignoreBlank = true;
		private bool _showInCellDropdown = true;
		/// <summary>
		/// An empty or whitespace value means no error. A non-empty value is drawn under whichever
		/// value, list or formula block is currently rendered.
		/// </summary>
		private string _validationErrorMessage = string.Empty;
		/// <summary>
		/// Assigned by the reference capture on the operator dropdown, and set to null in Dispose.
		/// </summary>
		private Syncfusion.Blazor.DropDowns.SfDropDownList<string, DropdownItem> _operatorDropdown;

		/// <summary>
		/// Both lists are built once in OnInitialized with localized Text, so the labels keep the
		/// culture that was active when the component first initialized.
		/// </summary>
		private List<DropdownItem> _validationTypes;
		/// <summary>
		/// Points to the same list instance as _allOperators (see InitializeOperators), so every
		/// type offers all eight operators.
		/// </summary>
		private List<DropdownItem> _currentOperators;
		private List<DropdownItem> _allOperators;

		/// <summary>
		/// Method to run when the component is initialized. Initializes the dropdown items.
		/// </summary>
		protected override void OnInitialized()
		{
			// Both lists must exist before the first render because the dropdowns bind to them.
			// The cascading _parent is already set at this point, so its Localizer can be read.
			InitializeValidationTypes();
			InitializeOperators();
		}

		/// <summary>
		/// Renders the data validation dialog.
		/// </summary>
		/// <param name="builder">The render tree builder.</param>
		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			// Returning early drops the SfDialog from the render tree, so each open builds a new
			// dialog and new child components.
			if (!_isDataValidationDialogOpen)
			{
				return;
			}

			builder.OpenComponent<Syncfusion.Blazor.Popups.SfDialog>(0);
			// In device mode the dialog takes the full width; otherwise it is a fixed 360px.
			builder.AddComponentParameter(1, "Width", _parent.IsDeviceMode ? "100%" : "360px");
			// The target is the spreadsheet's element id, so the dialog positions and masks itself
			// inside the spreadsheet, not over the whole page.
			builder.AddComponentParameter(2, "Target", "#" + _parent.ID);
			builder.AddComponentParameter(3, "ShowCloseIcon", true);
			builder.AddComponentParameter(4, "AllowDragging", true);
			builder.AddComponentParameter(5, "IsModal", true);
			builder.AddComponentParameter(6, "CssClass", "e-datavalidation-dlg");
			builder.AddComponentParameter(7, "EnableRtl", _parent.EnableRtl);
			builder.AddComponentParameter(8, "CloseOnEscape", true);
			// Dialog events and templates are passed as child content. The header, body and footer
			// are separate render methods that are re-run on every StateHasChanged.
			builder.AddAttribute(9, "ChildContent", (RenderFragment)(dialogBuilder =>
			{
				dialogBuilder.OpenComponent<Syncfusion.Blazor.Popups.DialogEvents>(10);
				// Connects the dialog's own close path to OnDialogClose, so a close through the
				// dialog also goes through HideDialog and resets the form.
				dialogBuilder.AddComponentParameter(11, "OnClose", EventCallback.Factory.Create<Syncfusion.Blazor.Popups.BeforeCloseEventArgs>(this, OnDialogClose));
				dialogBuilder.CloseComponent();
				dialogBuilder.OpenComponent<Syncfusion.Blazor.Popups.DialogTemplates>(12);
				dialogBuilder.AddAttribute(13, "Header", (RenderFragment)(headerBuilder =>
				{
					headerBuilder.AddContent(14, _parent.Localizer.GetText(SpreadsheetLocaleKeys.DataValidation));
				}));
				// The content and footer are method groups cast to RenderFragment, so they read
				// the current field values each time the dialog renders.
				dialogBuilder.AddAttribute(15, "Content", (RenderFragment)BuildDialogContent);
				dialogBuilder.AddAttribute(16, "FooterTemplate", (RenderFragment)BuildDialogFooter);
				dialogBuilder.CloseComponent();
			}));
			builder.CloseComponent();
		}

		/// <summary>
		/// Renders the content of the dialog.
		/// </summary>
		/// <param name="builder">The render tree builder.</param>
		private void BuildDialogContent(RenderTreeBuilder builder)
		{
			// Sequence numbers here are fixed literals, and each conditional block uses its own
			// range, so the Blazor diff can match elements across renders even when blocks appear
			// and disappear.
			builder.OpenElement(0, "div");
			builder.AddAttribute(1, "class", "e-validation-dlg");

			// Cell range
			builder.OpenElement(2, "div");
			// The cell range box is always shown. Its text becomes the rule's Range on Apply and
			// falls back to "A1" when blank.
			builder.AddAttribute(3, "class", "e-cellrange");
			builder.OpenElement(4, "span");
			builder.AddAttribute(5, "class", "e-header");
			builder.AddContent(6, _parent.Localizer.GetText(SpreadsheetLocaleKeys.DataValidationCellRange));
			builder.CloseElement();
			builder.OpenComponent<Syncfusion.Blazor.Inputs.SfTextBox>(7);
			builder.AddComponentParameter(8, "CssClass", "e-cell-range-input");
			builder.AddComponentParameter(9, "Placeholder", _parent.Localizer.GetText(SpreadsheetLocaleKeys.DataValidationEnterCellRange));
			builder.AddComponentParameter(10, "Value", _cellRange);
			// Value, ValueChanged and ValueExpression together make up two-way binding: the lambda
			// writes the field, and the EventCallback re-renders this component.
			builder.AddComponentParameter(11, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _cellRange = value));
			builder.AddComponentParameter(12, "ValueExpression", (Expression<Func<string>>)(() => _cellRange));
			builder.CloseComponent();
			builder.CloseElement();

			// Allow and data
			builder.OpenElement(13, "div");
			builder.AddAttribute(14, "class", "e-allowdata");
			builder.OpenElement(15, "div");
			builder.AddAttribute(16, "class", "e-allow");
			builder.OpenElement(17, "span");
			builder.AddAttribute(18, "class", "e-header");
			builder.AddContent(19, _parent.Localizer.GetText(SpreadsheetLocaleKeys.DataValidationAllow));
			builder.CloseElement();
			builder.OpenComponent<Syncfusion.Blazor.DropDowns.SfDropDownList<string, DropdownItem>>(20);
			// Items bind by their Value key (see the field settings below), so
			// _selectedValidationType always holds a key such as "Text Length", never the
			// translated text.
			builder.AddComponentParameter(21, "DataSource", (IEnumerable<DropdownItem>)_validationTypes);
			builder.AddComponentParameter(22, "EnableRtl", _parent.EnableRtl);
			builder.AddComponentParameter(23, "Value", _selectedValidationType);
			// Two-way binding stores the new type, while the ValueChange event below stores it
			// again and also clears the error message.
			builder.AddComponentParameter(24, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _selectedValidationType = value));
			builder.AddComponentParameter(25, "ValueExpression", (Expression<Func<string>>)(() => _selectedValidationType));
			builder.AddAttribute(26, "ChildContent", (RenderFragment)(childBuilder =>
			{
				childBuilder.OpenComponent<Syncfusion.Blazor.DropDowns.DropDownListFieldSettings>(27);
				// These names must match the property names of DropdownItem; renaming either side
				// breaks the item binding.
				childBuilder.AddComponentParameter(28, "Text", "Text");
				childBuilder.AddComponentParameter(29, "Value", "Value");
				childBuilder.CloseComponent();
				childBuilder.OpenComponent<Syncfusion.Blazor.DropDowns.DropDownListEvents<string, DropdownItem>>(30);
				// OnValidationTypeChanged clears any stale error, so a message written for the
				// previous type does not show under the new type's inputs.
				childBuilder.AddComponentParameter(31, "ValueChange", EventCallback.Factory.Create<Syncfusion.Blazor.DropDowns.ChangeEventArgs<string, DropdownItem>>(this, OnValidationTypeChanged));
				childBuilder.CloseComponent();
			}));
			// The captured reference is replaced whenever the dialog is rebuilt, because closing
			// removes the old dropdown.
			builder.AddComponentReferenceCapture(32, reference => _validationTypeDropdown = (Syncfusion.Blazor.DropDowns.SfDropDownList<string, DropdownItem>)reference);
			builder.CloseComponent();
			builder.CloseElement();

			// List and Custom hide the operator because their rules carry a source or formula, not
			// a comparison. List shows the in-cell dropdown checkbox in its place.
			if (!IsHiddenOperator())
			{
				builder.OpenElement(33, "div");
				builder.AddAttribute(34, "class", "e-data");
				builder.OpenElement(35, "span");
				builder.AddAttribute(36, "class", "e-header");
				builder.AddContent(37, _parent.Localizer.GetText(SpreadsheetLocaleKeys.DataValidationData));
				builder.CloseElement();
				builder.OpenComponent<Syncfusion.Blazor.DropDowns.SfDropDownList<string, DropdownItem>>(38);
				builder.AddComponentParameter(39, "DataSource", (IEnumerable<DropdownItem>)_currentOperators);
				builder.AddComponentParameter(40, "EnableRtl", _parent.EnableRtl);
				// For "Any" the operator is still shown but disabled. CreateValidationRule forces
				// Between for that type anyway.
				builder.AddComponentParameter(41, "Enabled", !IsOperatorDisabled());
				builder.AddComponentParameter(42, "Value", _selectedOperator);
				builder.AddComponentParameter(43, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _selectedOperator = value));
				builder.AddComponentParameter(44, "ValueExpression", (Expression<Func<string>>)(() => _selectedOperator));
				builder.AddAttribute(45, "ChildContent", (RenderFragment)(childBuilder =>
				{
					childBuilder.OpenComponent<Syncfusion.Blazor.DropDowns.DropDownListFieldSettings>(46);
					childBuilder.AddComponentParameter(47, "Text", "Text");
					childBuilder.AddComponentParameter(48, "Value", "Value");
					childBuilder.CloseComponent();
					childBuilder.OpenComponent<Syncfusion.Blazor.DropDowns.DropDownListEvents<string, DropdownItem>>(49);
					// Changing the operator also clears the error, because switching between
					// one-value and two-value operators swaps the inputs the error refers to.
					childBuilder.AddComponentParameter(50, "ValueChange", EventCallback.Factory.Create<Syncfusion.Blazor.DropDowns.ChangeEventArgs<string, DropdownItem>>(this, OnOperatorChanged));
					childBuilder.CloseComponent();
				}));
				builder.AddComponentReferenceCapture(51, reference => _operatorDropdown = (Syncfusion.Blazor.DropDowns.SfDropDownList<string, DropdownItem>)reference);
				builder.CloseComponent();
				builder.CloseElement();
			}
			else if (_selectedValidationType == "List")
			{
				// Only List rules use the in-cell dropdown option. For other types the flag keeps
				// its value and is still copied into the rule.
				builder.OpenElement(52, "div");
				builder.AddAttribute(53, "class", "e-data");
				builder.OpenComponent<Syncfusion.Blazor.Buttons.SfCheckBox<bool>>(54);
				builder.AddComponentParameter(55, "Label", _parent.Localizer.GetText(SpreadsheetLocaleKeys.DataValidationInCellDropdown));
				builder.AddComponentParameter(56, "Checked", _showInCellDropdown);
				builder.AddComponentParameter(57, "CheckedChanged", EventCallback.Factory.Create<bool>(this, value => _showInCellDropdown = value));
				builder.AddComponentParameter(58, "CheckedExpression", (Expression<Func<bool>>)(() => _showInCellDropdown));
				builder.CloseComponent();
				builder.CloseElement();
			}

			// Closes the Allow and Data row. The value inputs that follow depend on both the type
			// and the operator.
			builder.CloseElement();

			// Values
			if (_selectedValidationType != null && !IsHiddenOperator() && _selectedValidationType != "Any")
			{
				// Rendered only for comparison types (whole number, decimal, date, time, text
				// length), because List, Custom and Any return earlier in the condition above.
				builder.OpenElement(59, "div");
				builder.AddAttribute(60, "class", "e-values");
				// "between" and "notbetween" need two bounds, so they show minimum and maximum.
				// Every other operator shows a single value.
				if (IsBetweenOperator())
				{
					builder.OpenElement(61, "div");
					builder.AddAttribute(62, "class", "e-minimum");
					builder.OpenElement(63, "span");
					builder.AddAttribute(64, "class", "e-header");
					builder.AddContent(65, _parent.Localizer.GetText(SpreadsheetLocaleKeys.DataValidationMinimum));
					builder.CloseElement();
					builder.OpenComponent<Syncfusion.Blazor.Inputs.SfTextBox>(66);
					builder.AddComponentParameter(67, "CssClass", "e-value-input");
					// The minimum and maximum keep their own fields, separate from _singleValue,
					// so switching operators does not overwrite one with the other.
					builder.AddComponentParameter(68, "Value", _minValue);
					builder.AddComponentParameter(69, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _minValue = value));
					builder.AddComponentParameter(70, "ValueExpression", (Expression<Func<string>>)(() => _minValue));
					builder.CloseComponent();
					builder.CloseElement();

					builder.OpenElement(71, "div");
					builder.AddAttribute(72, "class", "e-maximum");
					builder.OpenElement(73, "span");
					builder.AddAttribute(74, "class", "e-header");
					builder.AddContent(75, _parent.Localizer.GetText(SpreadsheetLocaleKeys.DataValidationMaximum));
					builder.CloseElement();
					builder.OpenComponent<Syncfusion.Blazor.Inputs.SfTextBox>(76);
					builder.AddComponentParameter(77, "CssClass", "e-value-input");
					builder.AddComponentParameter(78, "Value", _maxValue);
					builder.AddComponentParameter(79, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _maxValue = value));
					builder.AddComponentParameter(80, "ValueExpression", (Expression<Func<string>>)(() => _maxValue));
					builder.CloseComponent();
					builder.CloseElement();

					// An error appears under the inputs that caused it. Only one of the value,
					// list or formula blocks renders at a time, so the message shows once.
					if (!string.IsNullOrWhiteSpace(_validationErrorMessage))
					{
						builder.OpenElement(81, "div");
						builder.AddAttribute(82, "class", "e-dlg-error");
						builder.AddContent(83, _validationErrorMessage);
						builder.CloseElement();
					}
				}
				else
				{
					// Single-value branch for equal, notequal, greater, less, greaterequal and
					// lessequal.
					builder.OpenElement(84, "span");
					builder.AddAttribute(85, "class", "e-header");
					builder.AddContent(86, _parent.Localizer.GetText(SpreadsheetLocaleKeys.Value));
					builder.CloseElement();
					builder.OpenComponent<Syncfusion.Blazor.Inputs.SfTextBox>(87);
					builder.AddComponentParameter(88, "CssClass", "e-value-input");
					builder.AddComponentParameter(89, "Value", _singleValue);
					builder.AddComponentParameter(90, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _singleValue = value));
					builder.AddComponentParameter(91, "ValueExpression", (Expression<Func<string>>)(() => _singleValue));
					builder.CloseComponent();

					if (!string.IsNullOrWhiteSpace(_validationErrorMessage))
					{
						builder.OpenElement(92, "div");
						builder.AddAttribute(93, "class", "e-dlg-error");
						builder.AddContent(94, _validationErrorMessage);
						builder.CloseElement();
					}
				}

				builder.CloseElement();
			}

			// List source
			if (_selectedValidationType == "List")
			{
				// List source block. Its text is either a comma list or, with a leading '=', a
				// reference checked by IsValidListSourceReference.
				builder.OpenElement(95, "div");
				builder.AddAttribute(96, "class", "e-values");
				builder.OpenElement(97, "span");
				builder.AddAttribute(98, "class", "e-header");
				builder.AddContent(99, _parent.Localizer.GetText(SpreadsheetLocaleKeys.DataValidationSource));
				builder.CloseElement();
				builder.OpenComponent<Syncfusion.Blazor.Inputs.SfTextBox>(100);
				// The placeholder is only a hint; an empty source is rejected by
				// ValidateListInput.
				builder.AddComponentParameter(101, "Placeholder", _parent.Localizer.GetText(SpreadsheetLocaleKeys.EnterValue));
				builder.AddComponentParameter(102, "Value", _listSource);
				builder.AddComponentParameter(103, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _listSource = value));
				builder.AddComponentParameter(104, "ValueExpression", (Expression<Func<string>>)(() => _listSource));
				builder.CloseComponent();

				if (!string.IsNullOrWhiteSpace(_validationErrorMessage))
				{
					builder.OpenElement(105, "div");
					builder.AddAttribute(106, "class", "e-dlg-error");
					builder.AddContent(107, _validationErrorMessage);
					builder.CloseElement();
				}

				builder.CloseElement();
			}

			// Custom formula
			if (_selectedValidationType == "Custom")
			{
				// Formula block for Custom. A formula starting with '=' is test-evaluated on
				// Apply; other text is accepted as entered.
				builder.OpenElement(108, "div");
				builder.AddAttribute(109, "class", "e-values");
				builder.OpenElement(110, "span");
				builder.AddAttribute(111, "class", "e-header");
				builder.AddContent(112, _parent.Localizer.GetText(SpreadsheetLocaleKeys.DataValidationFormula));
				builder.CloseElement();
				builder.OpenComponent<Syncfusion.Blazor.Inputs.SfTextBox>(113);
				builder.AddComponentParameter(114, "CssClass", "e-formula-input");
				builder.AddComponentParameter(115, "Value", _customFormula);
				builder.AddComponentParameter(116, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _customFormula = value));
				builder.AddComponentParameter(117, "ValueExpression", (Expression<Func<string>>)(() => _customFormula));
				builder.CloseComponent();
				builder.CloseElement();

				// This error div is rendered after the Custom block closes, unlike the other
				// blocks, where the error sits inside its own container.
				if (!string.IsNullOrWhiteSpace(_validationErrorMessage))
				{
					builder.OpenElement(118, "div");
					builder.AddAttribute(119, "class", "e-dlg-error");
					builder.AddContent(120, _validationErrorMessage);
					builder.CloseElement();
				}
			}

			// Ignore blank
			builder.OpenElement(121, "div");
			// Ignore blank is shown for every type, including "Any", and is always copied into the
			// rule.
			builder.AddAttribute(122, "class", "e-ignoreblank");
			builder.OpenComponent<Syncfusion.Blazor.Buttons.SfCheckBox<bool>>(123);
			builder.AddComponentParameter(124, "Label", _parent.Localizer.GetText(SpreadsheetLocaleKeys.DataValidationIgnoreBlank));
			builder.AddComponentParameter(125, "Checked", _ignoreBlank);
			builder.AddComponentParameter(126, "CheckedChanged", EventCallback.Factory.Create<bool>(this, value => _ignoreBlank = value));
			builder.AddComponentParameter(127, "CheckedExpression", (Expression<Func<bool>>)(() => _ignoreBlank));
			builder.CloseComponent();
			builder.CloseElement();

			// Closes the root e-validation-dlg element opened at the start of this method.
			builder.CloseElement();
		}

		/// <summary>
		/// Renders the footer buttons of the dialog.
		/// </summary>
		/// <param name="builder">The render tree builder.</param>
		private void BuildDialogFooter(RenderTreeBuilder builder)
		{
			// Clear All only resets the fields. The dialog stays open and the cell range is kept.
			builder.OpenComponent<Syncfusion.Blazor.Buttons.SfButton>(0);
			builder.AddComponentParameter(1, "CssClass", "e-datavalidation-dlg e-clearall-btn e-flat");
			builder.AddComponentParameter(2, "onclick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, HandleClearAllClick));
			builder.AddComponentParameter(3, "Content", _parent.Localizer.GetText(SpreadsheetLocaleKeys.ClearAll));
			builder.CloseComponent();

			// Apply validates first and closes only when validation passes and the controller call
			// completes.
			builder.OpenComponent<Syncfusion.Blazor.Buttons.SfButton>(4);
			builder.AddComponentParameter(5, "CssClass", "e-datavalidation-dlg e-primary e-flat");
			builder.AddComponentParameter(6, "onclick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, HandleApplyClick));
			builder.AddComponentParameter(7, "Content", _parent.Localizer.GetText(SpreadsheetLocaleKeys.Apply));
			builder.CloseComponent();

			// Cancel calls HideDialog directly, which closes the dialog and resets the form
			// without saving anything.
			builder.OpenComponent<Syncfusion.Blazor.Buttons.SfButton>(8);
			builder.AddComponentParameter(9, "CssClass", "e-datavalidation-dlg e-flat");
			builder.AddComponentParameter(10, "onclick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, HideDialog));
			builder.AddComponentParameter(11, "Content", _parent.Localizer.GetText(SpreadsheetLocaleKeys.Cancel));
			builder.CloseComponent();
		}

		/// <summary>
		/// Handles the dialog close event.
		/// </summary>
		/// <param name="args">Dialog close event arguments.</param>
		private void OnDialogClose(Syncfusion.Blazor.Popups.BeforeCloseEventArgs args)
		{
			// Only closes that report IsInteracted call HideDialog. Any other close event is
			// ignored here and leaves the open flag unchanged.
			if (args.IsInteracted)
			{
				HideDialog();
			}
		}

		/// <summary>
		/// Shows the data validation dialog with an optional target reference.
		/// </summary>
		/// <param name="selectedRange">The selected cell range where validation will be applied.</param>
		/// <param name="resetForm">Indicates whether the form should be reset to default values without loading existing validation.</param>
		internal void OpenDialog(string selectedRange = "", bool resetForm = false)
		{
			// The range is stored before either branch because ResetForm leaves _cellRange alone,
			// and the load path needs the same range for the lookup.
			_cellRange = selectedRange;
			if (resetForm)
			{
				ResetForm();
			}
			else
			{
				// With resetForm false, a range that has a rule opens pre-filled; a range with
				// none falls back to ResetForm inside LoadExistingValidation.
				LoadExistingValidation(selectedRange);
			}

			// The flag is set after the fields are filled, so the first render already shows the
			// loaded values.
			_isDataValidationDialogOpen = true;
			// InvokeAsync lets OpenDialog be called from outside this component's renderer
			// context. The returned task is deliberately discarded.
			_ = InvokeAsync(StateHasChanged);
		}

		/// <summary>
		/// Loads the existing validation rule for the given range if available.
		/// </summary>
		/// <param name="selectedRange">The selected cell range.</param>
		private void LoadExistingValidation(string selectedRange)
		{
			// The controller looks up the rule by the same range text the user sees in the cell
			// range box.
			ValidationRule validationRule = _parent.DataValidationController.GetValidationRuleForRange(selectedRange);
			if (validationRule == null)
			{
				// With no rule found, the dialog opens with defaults, exactly as if resetForm had
				// been passed.
				ResetForm();
				return;
			}

			// Enum values are mapped back to dropdown keys; any value not listed becomes "Any".
			_selectedValidationType = MapAllowTypeToValue(validationRule.Type);
			// The operator must be restored before IsBetweenOperator is checked below, because
			// that check reads _selectedOperator. For example, a WholeNumber rule with GreaterThan
			// and Value1 "10" loads as "Whole Number" and "greater", and "10" goes into
			// _singleValue.
			_selectedOperator = MapOperatorToValue(validationRule.Operator);
			_ignoreBlank = validationRule.IgnoreBlank;
			// Only the fields for the loaded type are set. The others keep their current values,
			// which are the ResetForm defaults after a previous HideDialog.
			_showInCellDropdown = validationRule.ShowInCellDropdown;
			if (_selectedValidationType == "List")
			{
				// For List rules the source comes from ListSource, not Value1, and null becomes an
				// empty box.
				_listSource = validationRule.ListSource ?? string.Empty;
			}
			else if (_selectedValidationType == "Custom")
			{
				// A Custom rule keeps its formula in Value1, and null falls back to "0", the same
				// default ResetForm uses.
				_customFormula = validationRule.Value1 ?? "0";
			}
			else if (IsBetweenOperator())
			{
				// Empty bounds become "0", so a stored rule with a missing Value2 reopens with a
				// valid-looking maximum of 0.
				_minValue = string.IsNullOrEmpty(validationRule.Value1) ? "0" : validationRule.Value1;
				_maxValue = string.IsNullOrEmpty(validationRule.Value2) ? "0" : validationRule.Value2;
			}
			else
			{
				_singleValue = string.IsNullOrEmpty(validationRule.Value1) ? "0" : validationRule.Value1;
			}
		}

		/// <summary>
		/// Maps the validation type to the dialog value.
		/// </summary>
		/// <param name="allowType">The validation type.</param>
		/// <returns>The mapped dialog value.</returns>
		internal static string MapAllowTypeToValue(ValidationType allowType)
		{
			// The inverse of ParseAllowType. Each returned string must equal a Value in
			// _validationTypes, or the dropdown would show no selection.
			return allowType switch
			{
				ValidationType.Any => "Any",
				ValidationType.WholeNumber => "Whole Number",
				ValidationType.Decimal => "Decimal",
				ValidationType.Date => "Date",
				ValidationType.Time => "Time",
				ValidationType.TextLength => "Text Length",
				ValidationType.List => "List",
				ValidationType.Custom => "Custom",
				_ => "Any"
			};
		}

		/// <summary>
		/// Maps the validation operator to the dialog value.
		/// </summary>
		/// <param name="validationOperator">The validation operator.</param>
		/// <returns>The mapped dialog value.</returns>
		internal static string MapOperatorToValue(ValidationOperator validationOperator)
		{
			// The inverse of ParseOperator. Unknown operators fall back to "between", so the
			// dialog then shows the minimum and maximum boxes.
			return validationOperator switch
			{
				ValidationOperator.Between => "between",
				ValidationOperator.NotBetween => "notbetween",
				ValidationOperator.EqualTo => "equal",
				ValidationOperator.NotEqualTo => "notequal",
				ValidationOperator.GreaterThan => "greater",
				ValidationOperator.LessThan => "less",
				ValidationOperator.GreaterThanOrEqualTo => "greaterequal",
				ValidationOperator.LessThanOrEqualTo => "lessequal",
				_ => "between"
			};
		}

		/// <summary>
		/// Closes the data validation dialog.
		/// </summary>
		private void HideDialog()
		{
			// Closing always resets the form, so the next OpenDialog starts from defaults before
			// it loads anything.
			_isDataValidationDialogOpen = false;
			ResetForm();
			// A re-render is queued through InvokeAsync because HideDialog can run after an await
			// that may have continued off the render context.
			_ = InvokeAsync(StateHasChanged);
		}


		/// <summary>
		/// Initializes validation type items.
		/// </summary>
		private void InitializeValidationTypes()
		{
			// Text is the localized label shown to the user. Value is the fixed key that every
			// other method compares against.
			_validationTypes = new List<DropdownItem>
			{
				new DropdownItem { Text = _parent.Localizer.GetText(SpreadsheetLocaleKeys.Any), Value = "Any" },
				new DropdownItem { Text = _parent.Localizer.GetText(SpreadsheetLocaleKeys.WholeNumber), Value = "Whole Number" },
				new DropdownItem { Text = _parent.Localizer.GetText(SpreadsheetLocaleKeys.Decimal), Value = "Decimal" },
				new DropdownItem { Text = _parent.Localizer.GetText(SpreadsheetLocaleKeys.DataValidationDate), Value = "Date" },
				new DropdownItem { Text = _parent.Localizer.GetText(SpreadsheetLocaleKeys.Time), Value = "Time" },
				new DropdownItem { Text = _parent.Localizer.GetText(SpreadsheetLocaleKeys.TextLength), Value = "Text Length" },
				new DropdownItem { Text = _parent.Localizer.GetText(SpreadsheetLocaleKeys.List), Value = "List" },
				new DropdownItem { Text = _parent.Localizer.GetText(SpreadsheetLocaleKeys.Custom), Value = "Custom" }
			};
		}

		/// <summary>
		/// Initializes operator items.
		/// </summary>
		private void InitializeOperators()
		{
			// Holds the full comparison set. The order here is the order shown in the operator
			// dropdown.
			_allOperators = new List<DropdownItem>
			{
				new DropdownItem { Text = _parent.Localizer.GetText(SpreadsheetLocaleKeys.Between), Value = "between" },
				new DropdownItem { Text = _parent.Localizer.GetText(SpreadsheetLocaleKeys.NotBetween), Value = "notbetween" },
				new DropdownItem { Text = _parent.Localizer.GetText(SpreadsheetLocaleKeys.Equal), Value = "equal" },
				new DropdownItem { Text = _parent.Localizer.GetText(SpreadsheetLocaleKeys.NotEqual), Value = "notequal" },
				new DropdownItem { Text = _parent.Localizer.GetText(SpreadsheetLocaleKeys.GreaterThan), Value = "greater" },
				new DropdownItem { Text = _parent.Localizer.GetText(SpreadsheetLocaleKeys.LessThan), Value = "less" },
				new DropdownItem { Text = _parent.Localizer.GetText(SpreadsheetLocaleKeys.GreaterThanOrEqual), Value = "greaterequal" },
				new DropdownItem { Text = _parent.Localizer.GetText(SpreadsheetLocaleKeys.LessThanOrEqual), Value = "lessequal" },
			};
			// The same list object is shared, not copied, so changing one changes the other.
			_currentOperators = _allOperators;
		}

		/// <summary>
		/// Handles validation type dropdown change.
		/// </summary>
		/// <param name="args">Dropdown change event arguments.</param>
		private async Task OnValidationTypeChanged(Syncfusion.Blazor.DropDowns.ChangeEventArgs<string, DropdownItem> args)
		{
			// Re-assigns the value the binding already stored and clears the error. Blazor
			// re-renders after the callback completes.
			_selectedValidationType = args.Value;
			_validationErrorMessage = string.Empty;
		}

		/// <summary>
		/// Handles operator dropdown change.
		/// </summary>
		/// <param name="args">Dropdown change event arguments.</param>
		private async Task OnOperatorChanged(Syncfusion.Blazor.DropDowns.ChangeEventArgs<string, DropdownItem> args)
		{
			// Switching the operator can swap one input for two, so the old error is cleared along
			// with the change.
			_selectedOperator = args.Value;
			_validationErrorMessage = string.Empty;
		}

		/// <summary>
		/// Indicates whether the operator dropdown should be hidden.
		/// </summary>
		/// <returns>True when the operator dropdown should be hidden.</returns>
		private bool IsHiddenOperator()
		{
			// Decides both whether the operator row is shown and whether the value inputs are
			// rendered.
			return _selectedValidationType == "List" || _selectedValidationType == "Custom";
		}

		/// <summary>
		/// Indicates whether the selected operator is a between/notbetween operator.
		/// </summary>
		/// <returns>True when the selected operator is between/notbetween.</returns>
		private bool IsBetweenOperator()
		{
			// The single test that decides between two bounds and one value. It is used when
			// rendering, loading, validating and building the rule.
			return _selectedOperator == "between" || _selectedOperator == "notbetween";
		}

		/// <summary>
		/// Handles Apply button click.
		/// </summary>
		private async Task HandleApplyClick()
		{
			try
			{
				// All current field values are passed, even those the selected type does not use.
				// ValidateInput picks the relevant ones by type and operator.
				_validationErrorMessage = ValidateInput(
					_selectedValidationType,
					_selectedOperator,
					_minValue,
					_maxValue,
					_singleValue,
					_listSource,
					_customFormula,
					_parent);

				// On error the dialog stays open, and the message appears on the re-render that
				// follows the click callback.
				if (!string.IsNullOrWhiteSpace(_validationErrorMessage))
				{
					return;
				}

				// The rule is built only after validation passes, so its values are the same
				// strings that were just checked.
				var validationRule = CreateValidationRule();
				if (validationRule != null)
				{
					// The awaited save finishes before the dialog closes, so a failing save leaves
					// the dialog open with the entered values.
					await _parent.DataValidationController.AddValidationAsync(validationRule).ConfigureAwait(false);
				}

				// Reached only after a successful save. It resets the form, so the next open
				// reloads the stored rule from the controller.
				HideDialog();
			}
			catch (System.Exception ex) when (ex is System.ArgumentException || ex is System.ArgumentOutOfRangeException || ex is System.NullReferenceException || ex is System.IndexOutOfRangeException)
			{
				// Only these exception types become an inline error; any other exception
				// propagates out of the click handler.
				_validationErrorMessage = _parent.Localizer.GetText(SpreadsheetLocaleKeys.DataValidationGeneralError);
			}
		}

		/// <summary>
		/// Handles Clear All button click.
		/// </summary>
		private async Task HandleClearAllClick()
		{
			// Resets type, operator, values and checkboxes back to the defaults but keeps the
			// range. The re-render after the click shows the "Any" layout.
			ResetForm();
		}

		/// <summary>
		/// Creates a validation rule from the current dialog state.
		/// </summary>
		/// <returns>A validation rule or null if invalid.</returns>
		private ValidationRule CreateValidationRule()
		{
			// A blank range falls back to "A1", so a rule always has a target. For "Any" the
			// operator is fixed to Between whatever the hidden dropdown holds.
			var validationRule = new ValidationRule
			{
				Range = string.IsNullOrWhiteSpace(_cellRange) ? "A1" : _cellRange,
				Type = ParseAllowType(_selectedValidationType),
				Operator = _selectedValidationType == "Any"
					? ValidationOperator.Between
					: ParseOperator(_selectedOperator),
				IgnoreBlank = _ignoreBlank,
				ShowInCellDropdown = _showInCellDropdown
			};

			if (_selectedValidationType == "Any")
			{
				// "Any" rules carry no values or source, so stale inputs from another type are
				// never saved with them.
				validationRule.Value1 = null;
				validationRule.Value2 = null;
				validationRule.ListSource = null;
				return validationRule;
			}

			if (_selectedValidationType == "List")
			{
				// The source is written to both ListSource and Value1. For example, "Yes,No" sets
				// both fields to "Yes,No".
				validationRule.ListSource = _listSource;
				validationRule.Value1 = _listSource;
			}
			else if (_selectedValidationType == "Custom")
			{
				// The custom formula is stored as typed, including any leading '='.
				validationRule.Value1 = _customFormula;
			}
			else if (IsBetweenOperator())
			{
				// For between or notbetween both bounds are stored raw, in the same form
				// ValidateInput compared them.
				validationRule.Value1 = _minValue;
				validationRule.Value2 = _maxValue;
			}
			else
			{
				// Any other comparison stores only Value1 and leaves Value2 unset.
				validationRule.Value1 = _singleValue;
			}

			return validationRule;
		}

		/// <summary>
		/// Parses the allow type string to ValidationType.
		/// </summary>
		/// <param name="allowType">Allow type string.</param>
		/// <returns>ValidationType value.</returns>
		private static ValidationType ParseAllowType(string allowType)
		{
			// Keys must match the Value strings in _validationTypes exactly; any unknown or null
			// key becomes Any.
			return allowType switch
			{
				"Any" => ValidationType.Any,
				"Whole Number" => ValidationType.WholeNumber,
				"Decimal" => ValidationType.Decimal,
				"Date" => ValidationType.Date,
				"Time" => ValidationType.Time,
				"Text Length" => ValidationType.TextLength,
				"List" => ValidationType.List,
				"Custom" => ValidationType.Custom,
				_ => ValidationType.Any
			};
		}

		/// <summary>
		/// Parses the operator string to ValidationOperator.
		/// </summary>
		/// <param name="operatorValue">Operator string.</param>
		/// <returns>ValidationOperator value.</returns>
		private static ValidationOperator ParseOperator(string operatorValue)
		{
			// Keys must match _allOperators; anything else becomes Between.
			return operatorValue switch
			{
				"between" => ValidationOperator.Between,
				"notbetween" => ValidationOperator.NotBetween,
				"equal" => ValidationOperator.EqualTo,
				"notequal" => ValidationOperator.NotEqualTo,
				"greater" => ValidationOperator.GreaterThan,
				"less" => ValidationOperator.LessThan,
				"greaterequal" => ValidationOperator.GreaterThanOrEqualTo,
				"lessequal" => ValidationOperator.LessThanOrEqualTo,
				_ => ValidationOperator.Between
			};
		}

		/// <summary>
		/// Resets the form to default state.
		/// </summary>
		private void ResetForm()
		{
			// Restores the field initializer defaults. The range and the open flag are not
			// touched, so callers decide whether the dialog stays open.
			_selectedValidationType = "Any";
			_selectedOperator = "between";
			_minValue = "0";
			_maxValue = "0";
			_singleValue = "0";
			_listSource = "";
			_customFormula = "0";
			_ignoreBlank = true;
			_showInCellDropdown = true;
			// Clearing the error here means that reopening or Clear All never shows a message left
			// over from a previous Apply.
			_validationErrorMessage = string.Empty;
		}

		/// <summary>
		/// Indicates whether the operator dropdown should be disabled.
		/// </summary>
		private bool IsOperatorDisabled()
		{
			// Locks the operator only for "Any"; List and Custom hide it instead, through
			// IsHiddenOperator.
			return _selectedValidationType == "Any";
		}

		/// <summary>
		/// Validates the dialog inputs for the selected validation type.
		/// </summary>
		/// <returns>Empty string when valid; otherwise an error message.</returns>
		internal static string ValidateInput(
			string selectedValidationType,
			string selectedOperator,
			string minValue,
			string maxValue,
			string singleValue,
			string listSource,
			string customFormula,
			SfSpreadsheet spreadsheet = null)
        {
			// The worksheet is null when no spreadsheet is passed, and the evaluation helpers
			// receive it as it is.
			var worksheet = spreadsheet?.ExcelLibrary?.GetActiveWorksheet();
			// Whitespace or "Any" needs no values, so it is valid without further checks.
			if (string.IsNullOrWhiteSpace(selectedValidationType) || selectedValidationType == "Any")
			{
				return string.Empty;
			}

            // List and Custom are checked before the operator test because their rules ignore the
            // operator.
            if (selectedValidationType == "List")
            {
                return ValidateListInput(listSource, spreadsheet);
            }

            if (selectedValidationType == "Custom")
            {
                return ValidateCustomInput(customFormula, worksheet, spreadsheet);
            }

            // Range operators check, in order: both bounds present, neither is a raw reference,
            // then minimum ≤ maximum. The first failure is returned.
            if (selectedOperator == "between" || selectedOperator == "notbetween")
            {
				if (string.IsNullOrWhiteSpace(minValue) || string.IsNullOrWhiteSpace(maxValue))
				{
					return spreadsheet.Localizer.GetText(SpreadsheetLocaleKeys.DataValidationMustEnterAValue);
				}

				// A bound such as "B2" or "1,000" is rejected with a type-specific message, while
				// "=B2" goes on to the numeric comparison.
				if (HasRawValidationReference(minValue) || HasRawValidationReference(maxValue))
				{
					return DataValidationHighlightEvaluator.GetValidationErrorMessage(selectedValidationType, spreadsheet);
				}

				// Both bounds are evaluated as numbers. Unparsable values also land here, for
				// example "5" and "3" fail, while "3" and "3" pass.
				if (!IsMinimumLessThanOrEqualToMaximum(minValue, maxValue, worksheet))
				{
					return spreadsheet.Localizer.GetText(SpreadsheetLocaleKeys.DataValidationMaximumGreaterThanMinimum);
				}

				return string.Empty;
			}

			// Single-value operators apply the same empty and raw-reference checks, then delegate
			// the type-specific check (date, time, length and so on) to ValidateDialogValue.
			if (string.IsNullOrWhiteSpace(singleValue))
			{
				return spreadsheet.Localizer.GetText(SpreadsheetLocaleKeys.DataValidationMustEnterAValue);
			}
			if (HasRawValidationReference(singleValue))
			{
				return DataValidationHighlightEvaluator.GetValidationErrorMessage(selectedValidationType, spreadsheet);
			}

			// An empty or null message from the helper means the value is accepted.
			var message = DataValidationHighlightEvaluator.ValidateDialogValue(singleValue, selectedValidationType, worksheet, spreadsheet);
			if (!string.IsNullOrEmpty(message))
			{
				return message;
			}

			return string.Empty;
		}

		/// <summary>
		/// Validates the List type Source input.
		/// </summary>
		/// <param name="listSource">The List source value.</param>
		/// <param name="spreadsheet">The spreadsheet instance.</param>
		/// <returns>Empty string when valid; otherwise error message.</returns>
		private static string ValidateListInput(string listSource, SfSpreadsheet spreadsheet)
		{
			// Checks run in order: empty, then length over 256 characters, then the reference
			// shape for sources starting with '='.
			if (string.IsNullOrWhiteSpace(listSource))
			{
				return spreadsheet.Localizer.GetText(SpreadsheetLocaleKeys.DataValidationMustEnterAValue);
			}

			// The limit counts the whole source text, including any '='; a 257-character comma
			// list is rejected.
			if (listSource.Length > 256)
			{
				return spreadsheet.Localizer.GetText(SpreadsheetLocaleKeys.DataValidationListLengthLimit);
			}

			// Only sources starting with '=' are references. "=A1:A5" is checked as "A1:A5", while
			// a plain "Yes,No" passes here unchanged.
			if (listSource.StartsWith('='))
			{
				return IsValidListSourceReference(listSource.StartsWith('=') ? listSource.Substring(1) : listSource, spreadsheet);
			}

			return string.Empty;
		}

		/// <summary>
		/// Validates the Custom type Formula input.
		/// </summary>
		/// <param name="customFormula">The custom formula value.</param>
		/// <param name="worksheet">The worksheet instance.</param>
		/// <param name="spreadsheet">The spreadsheet instance.</param>
		/// <returns>Empty string when valid; otherwise error message.</returns>
		private static string ValidateCustomInput(string customFormula, Syncfusion.XlsIO.IWorksheet worksheet, SfSpreadsheet spreadsheet)
		{
			// Empty or whitespace formulas are rejected before any evaluation.
			if (string.IsNullOrWhiteSpace(customFormula))
			{
				return spreadsheet.Localizer.GetText(SpreadsheetLocaleKeys.DataValidationMustEnterAValue);
			}

			// Text without '=' is accepted as entered and never evaluated.
			if (!customFormula.StartsWith('='))
			{
				return string.Empty;
			}

			try
			{
				string formula = customFormula;
				// The formula is evaluated against the active worksheet's calc engine to detect
				// errors now, not to keep the result.
				var computedValue = worksheet.CalcEngine.ParseAndComputeFormula(formula);
				// A string result starting with '#' is treated as a spreadsheet error value, such
				// as "#DIV/0!", and rejected.
				if (computedValue is string strValue && strValue.StartsWith('#'))
				{
					return spreadsheet.Localizer.GetText(SpreadsheetLocaleKeys.DataValidationValidFormula);
				}
			}
			catch (System.Exception ex) when (ex is System.ArgumentException || ex is System.ArgumentOutOfRangeException || ex is System.NullReferenceException || ex is System.IndexOutOfRangeException)
			{
				// Only these exception types are turned into the formula error; others propagate
				// to HandleApplyClick.
				return spreadsheet.Localizer.GetText(SpreadsheetLocaleKeys.DataValidationValidFormula);
			}

			return string.Empty;
		}

		/// <summary>
		/// Checks if the minimum value is less than or equal to the maximum value.
		/// </summary>
		/// <param name="minimumValue">The minimum value.</param>
		/// <param name="maximumValue">The maximum value.</param>
		/// <param name="worksheet">The worksheet instance.</param>
		/// <returns>True when min is less than or equal max.</returns>
		private static bool IsMinimumLessThanOrEqualToMaximum(string minimumValue, string maximumValue, Syncfusion.XlsIO.IWorksheet worksheet)
		{
			// NaN is the fallback for values that cannot be evaluated, so "abc" makes the check
			// fail. The caller then reports it as a maximum/minimum error.
			var minimumParsedValue = DataValidationHighlightEvaluator.ParseFormulaValue(minimumValue, worksheet, double.NaN);
			var maximumParsedValue = DataValidationHighlightEvaluator.ParseFormulaValue(maximumValue, worksheet, double.NaN);
			if (double.IsNaN(minimumParsedValue) || double.IsNaN(maximumParsedValue))
			{
				return false;
			}

			return minimumParsedValue <= maximumParsedValue;
		}

		/// <summary>
		/// Checks if the reference is a valid named range in the spreadsheet.
		/// </summary>
		/// <param name="reference">The reference to check.</param>
		/// <param name="spreadsheet">The spreadsheet instance.</param>
		/// <returns>True if the reference is a valid named range; otherwise, false.</returns>
		private static bool IsValidNamedRange(string reference, SfSpreadsheet spreadsheet)
		{
			// Without a spreadsheet or a named-range collection, nothing counts as a named range.
			if (spreadsheet?.NamedRanges == null)
			{
				return false;
			}

			foreach (var namedRange in spreadsheet.NamedRanges)
			{
				// Names match case-insensitively, so "=fruits" finds a range named "Fruits".
				if (namedRange.Name.Equals(reference, StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Checks whether a value is a raw validation reference that should only be evaluated from cells.
		/// </summary>
		/// <param name="value">The validation value.</param>
		/// <returns>True when the value should be evaluated through a formula.</returns>
		private static bool HasRawValidationReference(string value)
		{
			// A leading '=' marks a formula, which is evaluated later, not rejected here.
			if (value.StartsWith('='))
			{
				return false;
			}

			// Bare cell references such as "B2" and any text containing a comma count as raw
			// references, so "1,000" is rejected even though it looks numeric.
			if (DataValidationController.IsCellReferenceValue(value) || value.Contains(',', StringComparison.Ordinal))
			{
				return true;
			}

			// Any other text counts as raw unless it reads as a number, date or time.
			return !DataValidationController.IsNumericDateOrTimeValue(value);
		}

		/// <summary>
		/// Validates the List source reference. It should be a single row or column range with column or row text
		/// </summary>
		/// <param name="reference">The reference to check.</param>
		/// <param name="spreadsheet">The spreadsheet instance.</param>
		/// <returns>Validity message of the reference.</returns>
		private static string IsValidListSourceReference(string reference, SfSpreadsheet spreadsheet)
		{
			// A source of just "=" reaches this point as an empty string and is rejected.
			if (string.IsNullOrWhiteSpace(reference))
			{
				return spreadsheet.Localizer.GetText(SpreadsheetLocaleKeys.DataValidationListSourceSingleRowOrColumn);
			}

			// Named ranges are checked before address parsing, so a name that also looks like an
			// address resolves as the name.
			if (IsValidNamedRange(reference, spreadsheet))
			{
				return string.Empty;
			}

			// The parse also resolves any sheet prefix. The sheet index is produced but not used
			// further here.
			if (!SpreadsheetUtils.TryParseTargetAddress(spreadsheet, reference, out int targetSheet, out string normalizedRef))
			{
				return spreadsheet.Localizer.GetText(SpreadsheetLocaleKeys.DataValidationListSourceSingleRowOrColumn);
			}

			// A single cell such as "B2" becomes "B2:B2", so the one-row-or-column test below can
			// treat it as a range.
			if (!normalizedRef.Contains(':', StringComparison.Ordinal) && SpreadsheetUtils.IsCellReference(normalizedRef))
			{
				normalizedRef = $"{normalizedRef}:{normalizedRef}";
			}

			// Text with no colon that is not a cell reference is reported as a missing named
			// range.
			if (!normalizedRef.Contains(':', StringComparison.Ordinal))
			{
				return spreadsheet.Localizer.GetText(SpreadsheetLocaleKeys.DataValidationNamedRangeNotFound);
			}

			var range = SpreadsheetUtils.GetRangeIndexes(normalizedRef);
			// The reference is accepted when index 0 equals index 2 or index 1 equals index 3, and
			// rejected only when both pairs differ. "B2:B2" passes because both pairs match.
			if (range[0] != range[2] && range[1] != range[3])
			{
				return spreadsheet.Localizer.GetText(SpreadsheetLocaleKeys.DataValidationListSourceSingleRowOrColumn);
			}

			return string.Empty;
		}

		/// <summary>
		/// Dispose method for the component.
		/// </summary>
		public void Dispose()
		{
			// Runs the dispose pattern with disposing set to true and suppresses finalization.
			Dispose(true);
			// To prevent GC from calling the finalizer
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Dispose method for the component.
		/// </summary>
		/// <param name="disposing">Indicates disposing.</param>
		protected virtual void Dispose(bool disposing)
		{
			// Managed cleanup runs only when disposing is true, dropping component references and
			// emptying the item lists.
			if (disposing)
			{
				_validationTypeDropdown = null;
				_operatorDropdown = null;
				// Clean up collections
				_validationTypes.Clear();
				_validationTypes = null;
				// _currentOperators is the same list as _allOperators, so this clear also empties
				// _allOperators before its own Clear call.
				_currentOperators.Clear();
				_currentOperators = null;
				_allOperators.Clear();
				_allOperators = null;
				// Clean up cascading parameter reference
				_parent = null;
			}
		}

        /// <summary>
		/// Internal class for dropdown items
		/// </summary>
		private class DropdownItem
		{
			/// <summary>
			/// Text holds the localized label and Value holds the fixed key. The dropdown field
			/// settings bind to these property names.
			/// </summary>
			public string Text { get; set; } = string.Empty;
			public string Value { get; set; } = string.Empty;
		}
	}
}
