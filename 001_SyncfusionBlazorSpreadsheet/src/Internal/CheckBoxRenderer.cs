/*
 * Renders a checkbox as a wrapper div that holds an optional input, an icon span whose classes
 * show the state, and label spans, and passes clicks anywhere on the wrapper to the OnClick
 * callback. Before each render, OnParametersSet turns IsDisabled and IsRtl into extra wrapper
 * classes, so BuildRenderTree only has to join strings. Which of CCClass or CBSelectAllClass is
 * set decides the input's class and tab order. CCSelectAll, Intermediate and Checked choose the
 * icon class. When CheckBoxClass contains e-checkboxfiltertext, fixed markup icons are used and
 * the trailing empty label is left out.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Collections.Generic;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// Represents the checkbox renderer used in the spreadsheet.
    /// </summary>
    public class CheckBoxRenderer : ComponentBase
    {
        /// <summary>
        /// Gets or sets a value indicating whether the checkbox is checked.
        /// </summary>
        [Parameter]
        public bool Checked { get; set; }

        /// <summary>
        /// Gets or sets the column associated with the checkbox.
        /// </summary>
        [Parameter]
        public SpreadsheetColumn? Column { get; set; }

        /// <summary>
        /// Gets or sets aria-labelled by attributes for the library components.
        /// </summary>
        [Parameter]
        public Dictionary<string, string> AriaLabel { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// Gets or sets the label of the checkbox.
        /// </summary>
        [Parameter]
        public string? Lable { get; set; }

        /// <summary>
        /// Gets or sets the class for the checkbox that whether it's a select all or not
        /// </summary>
        [Parameter]
        public string CheckBoxClass { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets a value indicating whether the checkbox is a "Select All" checkbox.
        /// </summary>
        [Parameter]
        public bool CCSelectAll { get; set; }

        /// <summary>
        /// Gets or sets a class for the checkbox element.
        /// </summary>
        [Parameter]
        public string? CCClass { get; set; }

        /// <summary>
        /// Gets or sets a class for the select all checkbox element.
        /// </summary>
        [Parameter]
        public string? CBSelectAllClass { get; set; }

        /// <summary>
        /// Gets or sets a wrapper class for the checkbox element.
        /// </summary>
        [Parameter]
        public string WrapperClass { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets a value indicating whether an input element is rendered.
        /// </summary>
        [Parameter]
        public bool RequireInput { get; set; } = true;

        /// <summary>
        /// Gets or sets a value indicating the checkbox is in intermediate state.
        /// </summary>
        [Parameter]
        public bool Intermediate { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the checkbox is disabled.
        /// </summary>
        [Parameter]
        public bool IsDisabled { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the checkbox is right-to-left.
        /// </summary>
        [Parameter]
        public bool IsRtl { get; set; }

        /// <summary>
        /// Gets or sets the records which are given to check the checkbox.
        /// </summary>
        [Parameter]
        public object? Records { get; set; }

        /// <summary>
        /// Gets or sets the right-to-left class name of the checkbox.
        /// </summary>
        public string RtlClassName { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the class name of the checkbox.
        /// </summary>
        public string ClassName { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets a callback invoked when the checkbox is clicked.
        /// </summary>
        [Parameter]
        public Action<MouseEventArgs>? OnClick { get; set; }

        /// <inheritdoc/>
        protected override void OnParametersSet()
        {
            // This runs on every parameter set, so a checkbox that the parent re-enables loses the
            // disabled class again. When the flag is false the value is an empty string, which
            // only leaves extra spaces in the wrapper's class list.
            ClassName = IsDisabled ? "e-checkbox-disabled" : string.Empty;
            RtlClassName = IsRtl ? "e-rtl" : string.Empty;
        }

        /// <summary>
        /// Wraps the optional callback so the wrapper's onclick always has a target. If OnClick is
        /// null, clicks do nothing.
        /// </summary>
        private void ClickHandler(MouseEventArgs e)
        {
            OnClick?.Invoke(e);
        }

        /// <inheritdoc/>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            // Example: with WrapperClass "x", IsDisabled true and IsRtl false, the class is
            // "e-checkbox-wrapper e-css x e-checkbox-disabled " with a trailing space.
            __builder.AddAttribute(1, "class", "e-checkbox-wrapper e-css " + this.WrapperClass + " " + ClassName + " " + RtlClassName);
            // The click is bound on the wrapper div, not the input, so a click on the icon or the
            // label also reaches ClickHandler. Because the callback is created with this component
            // as receiver, Blazor re-renders it after each click.
            __builder.AddAttribute(2, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>((object)this, new System.Action<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this.ClickHandler)));
            // When RequireInput is false, only the icon and label spans render, and the state is
            // shown by classes alone.
            if (this.RequireInput)
            {
                // CCClass takes precedence over CBSelectAllClass. Only this branch gives the input
                // tabindex 0, so it is reachable by Tab; the other branches use -1.
                if (this.CCClass != null)
                {
                    string TabIndex = "0";
                    // aria-labelledby is added only when the caller's dictionary has that key. The
                    // same value becomes the id of the label spans below, which links the input to
                    // its label.
                    if (this.AriaLabel.ContainsKey("aria-labelledby"))
                    {
                        // Each branch uses its own sequence numbers, so Blazor's diff treats a
                        // switch between branches as a different element instead of patching the
                        // attributes of the old one.
                        __builder.OpenElement(3, "input");
                        __builder.AddAttribute(4, "class", this.CCClass);
                        __builder.AddAttribute(5, "type", "checkbox");
                        __builder.AddAttribute(6, "tabindex", TabIndex);
                        // The checked attribute follows the Checked parameter on each render. For
                        // the box and its icon to change, the parent has to update Checked in
                        // response to OnClick.
                        __builder.AddAttribute(7, "checked", this.Checked);
                        __builder.AddAttribute(8, "aria-labelledby", this.AriaLabel["aria-labelledby"]);
                        __builder.CloseElement();
                    }
                    else
                    {
                        __builder.OpenElement(9, "input");
                        __builder.AddAttribute(10, "class", this.CCClass);
                        __builder.AddAttribute(11, "type", "checkbox");
                        __builder.AddAttribute(12, "checked", this.Checked);
                        __builder.AddAttribute(13, "tabindex", TabIndex);
                        __builder.CloseElement();
                    }
                }
                else if (this.CBSelectAllClass != null)
                {
                    // The select-all input takes the same shape as above, but with tabindex -1.
                    if (this.AriaLabel.ContainsKey("aria-labelledby"))
                    {
                        __builder.OpenElement(14, "input");
                        __builder.AddAttribute(15, "class", this.CBSelectAllClass);
                        __builder.AddAttribute(16, "type", "checkbox");
                        __builder.AddAttribute(17, "checked", this.Checked);
                        __builder.AddAttribute(18, "tabindex", "-1");
                        __builder.AddAttribute(19, "aria-labelledby", this.AriaLabel["aria-labelledby"]);
                        __builder.CloseElement();
                    }
                    else
                    {
                        __builder.OpenElement(20, "input");
                        __builder.AddAttribute(21, "class", this.CBSelectAllClass);
                        __builder.AddAttribute(22, "type", "checkbox");
                        __builder.AddAttribute(23, "checked", this.Checked);
                        __builder.AddAttribute(24, "tabindex", "-1");
                        __builder.CloseElement();
                    }
                }
                else
                {
                    // When neither class is given, the input falls back to the e-checkselect
                    // e-focus classes.
                    if (this.AriaLabel.ContainsKey("aria-labelledby"))
                    {
                        __builder.OpenElement(25, "input");
                        __builder.AddAttribute(26, "class", "e-checkselect e-focus");
                        __builder.AddAttribute(27, "type", "checkbox");
                        __builder.AddAttribute(28, "checked", this.Checked);
                        __builder.AddAttribute(29, "tabindex", "-1");
                        __builder.AddAttribute(30, "aria-labelledby", this.AriaLabel["aria-labelledby"]);
                        __builder.CloseElement();
                    }
                    else
                    {
                        __builder.OpenElement(31, "input");
                        __builder.AddAttribute(32, "class", "e-checkselect e-focus");
                        __builder.AddAttribute(33, "type", "checkbox");
                        __builder.AddAttribute(34, "checked", this.Checked);
                        __builder.AddAttribute(35, "tabindex", "-1");
                        __builder.CloseElement();
                    }
                }
            }
            // CCSelectAll adds e-selectall to the icon. In this branch Intermediate is tested
            // before Checked, so a partly checked select-all shows e-stop even when Checked is
            // true.
            if (this.CCSelectAll)
            {
                // Outside the filter-text variant, CheckBoxClass is appended to the icon's class
                // list.
                if (!this.CheckBoxClass.Contains("e-checkboxfiltertext"))
                {
                    if (this.Intermediate)
                    {
                        __builder.OpenElement(36, "span");
                        __builder.AddAttribute(37, "class", "e-frame e-icons e-selectall e-stop " + this.CheckBoxClass);
                        __builder.CloseElement();
                    }
                    else if (this.Checked)
                    {
                        __builder.OpenElement(38, "span");
                        __builder.AddAttribute(39, "class", "e-frame e-icons e-selectall e-check " + this.CheckBoxClass);
                        __builder.CloseElement();
                    }
                    else
                    {
                        __builder.OpenElement(40, "span");
                        __builder.AddAttribute(41, "class", "e-frame e-icons e-selectall e-uncheck " + this.CheckBoxClass);
                        __builder.CloseElement();
                    }
                }
                else if (this.CheckBoxClass.Contains("e-checkboxfiltertext"))
                {
                    // The filter-text variant ignores Intermediate and CheckBoxClass and emits
                    // fixed markup with e-add-current, so only the checked or unchecked icon can
                    // appear.
                    if (Checked)
                    {
                        __builder.AddMarkupContent(42, "<span class=\"e-frame e-icons e-selectall e-check e-add-current\"></span>");
                    }
                    else
                    {
                        __builder.AddMarkupContent(43, "<span class=\"e-frame e-icons e-selectall e-uncheck e-add-current\"></span>");
                    }
                }
            }
            else
            {
                if (!this.CheckBoxClass.Contains("e-checkboxfiltertext"))
                {
                    // Here Checked is tested before Intermediate: with both true the icon shows
                    // e-check, the reverse of the select-all order.
                    if (this.Checked)
                    {
                        __builder.OpenElement(44, "span");
                        __builder.AddAttribute(45, "class", "e-frame e-icons e-check " + this.CheckBoxClass);
                        __builder.CloseElement();
                    }
                    else if (this.Intermediate)
                    {
                        __builder.OpenElement(46, "span");
                        __builder.AddAttribute(47, "class", "e-frame e-icons e-stop " + this.CheckBoxClass);
                        __builder.CloseElement();
                    }
                    else
                    {
                        __builder.OpenElement(48, "span");
                        __builder.AddAttribute(49, "class", "e-frame e-icons e-uncheck " + this.CheckBoxClass);
                        __builder.CloseElement();
                    }
                }
                else if (this.CheckBoxClass.Contains("e-checkboxfiltertext"))
                {
                    // The same fixed markup is used without e-selectall; Intermediate has no
                    // effect here either.
                    if (Checked)
                    {
                        __builder.AddMarkupContent(50, "<span class=\"e-frame e-icons e-check e-add-current\"></span>");
                    }
                    else
                    {
                        __builder.AddMarkupContent(51, "<span class=\"e-frame e-icons e-uncheck e-add-current\"></span>");
                    }
                }
            }
            // The text label renders only when Lable is non-null, and an empty string still
            // produces an empty span. Its id is the aria-labelledby value; when the key is absent,
            // GetValueOrDefault yields null and Blazor omits the id.
            if (this.Lable != null)
            {
                __builder.OpenElement(52, "span");
                __builder.AddAttribute(53, "class", "e-label " + this.CheckBoxClass);
                __builder.AddAttribute(54, "id", this.AriaLabel.GetValueOrDefault("aria-labelledby"));
                __builder.AddContent(55, this.Lable);
                __builder.CloseElement();
            }
            // Outside the filter-text variant, an empty label span always follows with the same
            // classes and id, so even an unlabelled checkbox gets an element styled by
            // CheckBoxClass.
            if (!this.CheckBoxClass.Contains("e-checkboxfiltertext"))
            {
                __builder.OpenElement(56, "span");
                __builder.AddAttribute(57, "class", "e-label " + this.CheckBoxClass);
                __builder.AddAttribute(58, "id", this.AriaLabel.GetValueOrDefault("aria-labelledby"));
                __builder.CloseElement();
            }
            __builder.CloseElement();
        }
    }
}
