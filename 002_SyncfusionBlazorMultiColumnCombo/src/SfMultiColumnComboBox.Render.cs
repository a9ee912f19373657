/*
 * The markup of SfMultiColumnComboBox: the child content (column definitions) inside a cascading
 * value of the component, the input (SfInputBase) with the drop-down icon, and the popup holder
 * with, while the popup is shown, the popup and its grid (SfGrid). The references and handlers
 * that the component's code reads are wired here: InputBaseObject, GridInstance, PopupElement and
 * PopupHolderElement; input, key-up, focus, focus-out, clear and drop-down click; the grid's
 * settings and events come from RenderGridSettings. The grid shows the declared columns, or, with
 * none declared, one column per property of the item (the grid generates them).
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Internal;

namespace Syncfusion.Blazor.MultiColumnComboBox
{
    public partial class SfMultiColumnComboBox<TValue, TItem>
    {
        /// <summary>
        /// The cascade is fixed (IsFixed true), so the column components get this combo box once,
        /// when they initialize, and are not notified again when it re-renders; the cascade is
        /// emitted before the root div and only when child content exists.
        /// </summary>
        private void RenderComboBox(RenderTreeBuilder builder)
        {
            if (ChildContent != null)
            {
                builder.OpenComponent<CascadingValue<IMultiColumnComboBox>>(0);
                builder.AddComponentParameter(1, "Value", (IMultiColumnComboBox)this);
                builder.AddComponentParameter(2, "IsFixed", true);
                builder.AddComponentParameter(3, "ChildContent", ChildContent);
                builder.CloseComponent();
            }

            builder.OpenElement(4, "div");
            builder.AddMultipleAttributes(5, HtmlAttributes);
            builder.AddAttribute(6, "class", RootElementClass);
            // The root style is the string "position:relative;width:" followed by Width unchanged,
            // so a Width of "300px" yields "position:relative;width:300px", and a null Width
            // leaves the width declaration empty.
            builder.AddAttribute(7, "style", "position:relative;width:" + Width);
            RenderInput(builder);
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "e-multicolumn-popup-holder");
            builder.AddAttribute(22, "style", "position:relative");
            // The holder div is always rendered, so PopupHolderElement is captured even while the
            // popup is hidden, unlike PopupElement and GridInstance.
            builder.AddElementReferenceCapture(23, reference => PopupHolderElement = reference);
            // When ShowGrid is false the popup subtree is left out, so Blazor disposes the SfGrid;
            // each opening renders a new grid instance, and the capture callbacks reassign
            // PopupElement and GridInstance.
            if (ShowGrid)
            {
                RenderPopup(builder);
            }
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// InputAttributes is copied into a new dictionary, so adding the key-up handler leaves the
        /// caller's dictionary unchanged; an existing "onkeyup" entry is overwritten by the
        /// indexer, and a null InputAttributes throws in the Dictionary copy constructor.
        /// </summary>
        private void RenderInput(RenderTreeBuilder builder)
        {
            // The key-up handler goes on the input element with the ARIA attributes; the input
            // base raises the other events itself.
            var inputAttributes = new Dictionary<string, object>(InputAttributes)
            {
                ["onkeyup"] = EventCallback.Factory.Create<KeyboardEventArgs>(this, FilterKeyUpHandler)
            };
            // The region gives the input its own sequence-number space, so its numbers 0 to 15 do
            // not clash with the outer numbers 4 to 7 and 20 to 23.
            builder.OpenRegion(8);
            builder.OpenComponent<SfInputBase>(0);
            builder.AddComponentParameter(1, nameof(SfInputBase.ID), ID);
            builder.AddComponentParameter(2, nameof(SfInputBase.Placeholder), Placeholder);
            // SfInputBase takes an enabled flag, so Disabled is negated here.
            builder.AddComponentParameter(3, nameof(SfInputBase.Enabled), !Disabled);
            builder.AddComponentParameter(4, nameof(SfInputBase.Readonly), ReadOnly);
            builder.AddComponentParameter(5, nameof(SfInputBase.EnableRtl), EnableRtl);
            builder.AddComponentParameter(6, nameof(SfInputBase.CssClass), ContainerElementClass.AddClass(CssClass));
            builder.AddComponentParameter(7, nameof(SfInputBase.ShowClearButton), ShowClearButton);
            builder.AddComponentParameter(8, nameof(SfInputBase.FloatLabelType), FloatLabelType);
            builder.AddComponentParameter(9, nameof(SfInputBase.InputAttributes), inputAttributes);
            builder.AddComponentParameter(10, nameof(SfInputBase.OnInput), EventCallback.Factory.Create<ChangeEventArgs>(this, InputHandlerAsync));
            builder.AddComponentParameter(11, nameof(SfInputBase.OnFocus), EventCallback.Factory.Create<FocusEventArgs>(this, FocusHandlerAsync));
            builder.AddComponentParameter(12, nameof(SfInputBase.OnBlur), EventCallback.Factory.Create<FocusEventArgs>(this, args => FocusOutHandlerAsync(args)));
            builder.AddComponentParameter(13, nameof(SfInputBase.OnClearClick), EventCallback.Factory.Create<MouseEventArgs>(this, args => ClearButtonClickHandler(args)));
            // The drop-down icon is passed as the input base's child content, so it renders inside
            // the input group rather than beside the root div.
            builder.AddComponentParameter(14, nameof(SfInputBase.ChildContent), (RenderFragment)RenderDropDownIcon);
            // InputBaseObject stays unassigned until the first render that creates the input base
            // has completed.
            builder.AddComponentReferenceCapture(15, reference => InputBaseObject = (SfInputBase)reference);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        private void RenderDropDownIcon(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "span");
            // The class is "e-input-group-icon " plus the first DropdownIcon entry, with a space
            // and DISABLE_ICON appended only when Disabled is true.
            builder.AddAttribute(1, "class", "e-input-group-icon " + DropdownIcon[0] + (Disabled ? " " + DISABLE_ICON : string.Empty));
            builder.AddAttribute(2, "role", "button");
            builder.AddAttribute(3, "aria-label", "select");
            builder.AddAttribute(4, "style", "cursor:pointer;padding:0 6px");
            // The input keeps the focus when the icon is pressed.
            builder.AddAttribute(5, "onmousedown", EventCallback.Factory.Create<MouseEventArgs>(this, () => { }));
            // Only the mousedown default is prevented, so the click event still reaches
            // DropDownClickHandlerAsync while the browser does not move focus to the span.
            builder.AddEventPreventDefaultAttribute(6, "onmousedown", true);
            builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, DropDownClickHandlerAsync));
            // The icon's visible content is the Unicode down-pointing small triangle character.
            builder.AddContent(8, "\u25BE");
            builder.CloseElement();
        }

        private void RenderPopup(RenderTreeBuilder builder)
        {
            builder.OpenRegion(24);
            builder.OpenElement(0, "div");
            // The popup and grid ids derive from ID; for an ID of "combo" they are "combo_popup"
            // and "combo_grid".
            builder.AddAttribute(1, "id", ID + "_popup");
            builder.AddAttribute(2, "class", PopupContainer);
            builder.AddAttribute(3, "role", "dialog");
            builder.AddAttribute(4, "aria-label", PopupAriaLabel);
            // ZIndex is formatted with the invariant culture so the number has no culture-specific
            // characters; PopupHeight becomes max-height, so taller grids scroll inside the popup
            // through overflow:auto.
            builder.AddAttribute(5, "style", "position:absolute;left:0;top:0;background:#fff;border:1px solid #d0d0d0;box-sizing:border-box;overflow:auto" +
                ";z-index:" + ZIndex.ToString(System.Globalization.CultureInfo.InvariantCulture) + ";width:" + PopupWidth + ";max-height:" + PopupHeight);
            // Clicks inside the popup keep the focus in the input.
            builder.AddAttribute(6, "onmousedown", EventCallback.Factory.Create<MouseEventArgs>(this, () => { }));
            builder.AddEventPreventDefaultAttribute(7, "onmousedown", true);
            builder.AddElementReferenceCapture(8, reference => PopupElement = reference);
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", PopupContent);
            builder.OpenComponent<SfGrid<TItem>>(11);
            builder.AddComponentParameter(12, nameof(SfGrid<TItem>.ID), ID + "_grid");
            builder.AddComponentParameter(13, nameof(SfGrid<TItem>.DataSource), GridData);
            builder.AddComponentParameter(14, nameof(SfGrid<TItem>.Width), "100%");
            builder.AddComponentParameter(15, nameof(SfGrid<TItem>.AllowPaging), AllowPaging);
            builder.AddComponentParameter(16, nameof(SfGrid<TItem>.AllowSorting), AllowSorting);
            builder.AddComponentParameter(17, nameof(SfGrid<TItem>.AllowTextWrap), EnableTextWrap);
            // Grouping is switched on only when GroupByField holds non-whitespace text.
            builder.AddComponentParameter(18, nameof(SfGrid<TItem>.AllowGrouping), !string.IsNullOrWhiteSpace(GroupByField));
            builder.AddComponentParameter(19, nameof(SfGrid<TItem>.GridLines), GridLines);
            builder.AddComponentParameter(20, nameof(SfGrid<TItem>.RowHeight), RowHeight);
            // The Columns parameter is omitted when no columns were declared, which lets the grid
            // generate its own columns.
            if (Columns.Count > 0)
            {
                builder.AddComponentParameter(21, nameof(SfGrid<TItem>.Columns), Columns);
            }
            // IsActionFailed selects between the failure and no-records content; each uses its
            // template when set, otherwise the localized text, and falls back to the constant when
            // Localizer is null or returns null.
            builder.AddComponentParameter(22, nameof(SfGrid<TItem>.EmptyRecordTemplate), IsActionFailed
                ? ActionFailureTemplate ?? (RenderFragment)(text => text.AddContent(0, Localizer?.GetText(ACTION_FAILURE_LOCALE_KEY) ?? ACTION_FAILURE_LOCALE_VALUE))
                : NoRecordsTemplate ?? (RenderFragment)(text => text.AddContent(0, Localizer?.GetText(NO_RECORD_LOCALE_KEY) ?? NO_RECORD_LOCALE_VALUE)));
            // Inside the grid's child content, the settings from RenderGridSettings come first,
            // and text-wrap settings follow only when EnableTextWrap is true, matching
            // AllowTextWrap above.
            builder.AddComponentParameter(23, nameof(SfGrid<TItem>.ChildContent), (RenderFragment)(settings =>
            {
                settings.AddContent(0, RenderGridSettings());
                if (EnableTextWrap)
                {
                    settings.OpenComponent<GridTextWrapSettings>(1);
                    settings.AddComponentParameter(2, nameof(GridTextWrapSettings.WrapMode), GridTextWrapSettings.WrapMode);
                    settings.CloseComponent();
                }
            }));
            builder.AddComponentReferenceCapture(24, reference => GridInstance = (SfGrid<TItem>)reference);
            builder.CloseComponent();
            builder.CloseElement();
            // The footer sits inside the popup after the grid's content div; each render passes a
            // new FooterTemplateContext, which carries no data.
            if (FooterTemplate != null)
            {
                builder.OpenElement(25, "div");
                builder.AddAttribute(26, "class", "e-popup-footer");
                builder.AddContent(27, FooterTemplate(new FooterTemplateContext()));
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseRegion();
        }
    }
}
