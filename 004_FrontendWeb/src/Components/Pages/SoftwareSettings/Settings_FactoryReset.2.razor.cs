/*
 * Renders the page as a card with a title, four checkboxes two-way bound to the reset flags, an
 * Apply button and a style block. Each checkbox writes its flag on change, which re-renders the
 * component and re-evaluates AnyOptionSelected. As a result, the button is disabled whenever all
 * four boxes are clear, and clicking it calls OnApply. Colours for the checkbox accent and the
 * button come from static UIApparence properties, inserted into the CSS text each time the
 * component renders. The component runs in interactive server mode, which is what lets the change
 * and click handlers reach the code-behind.
 */
namespace Frontend.Web.Components.Pages.SoftwareSettings
{
    using global::Microsoft.AspNetCore.Components;
    using global::Microsoft.AspNetCore.Components.Rendering;
    using global::Microsoft.AspNetCore.Components.Web;
    using global::System;
    using global::Syncfusion.Blazor.Buttons;
    using global::Frontend.Web.Data;

    [Settings_FactoryReset.__PrivateComponentRenderModeAttribute]
    public partial class Settings_FactoryReset : global::Microsoft.AspNetCore.Components.ComponentBase, IDisposable
    {
        /// <summary>
        /// Each builder call carries a fixed sequence number for its position in the tree, and the
        /// renderer compares these numbers between renders to find what changed. A new element
        /// therefore needs new numbers of its own rather than reused ones.
        /// </summary>
        protected override void BuildRenderTree(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "factory-reset-layout");
            __builder.OpenElement(2, "div");
            __builder.AddAttribute(3, "class", "factory-reset-card");
            __builder.AddMarkupContent(4, "<h2 class=\"factory-reset-title\">Reset to Factory</h2>\n\n        ");
            __builder.OpenElement(5, "div");
            __builder.AddAttribute(6, "class", "factory-reset-options");
            __builder.OpenElement(7, "label");
            __builder.AddAttribute(8, "class", "factory-reset-option");
            __builder.OpenElement(9, "input");
            __builder.AddAttribute(10, "type", "checkbox");
            // A true flag renders the checked attribute and a false flag leaves it off the
            // element.
            __builder.AddAttribute(11, "checked", global::Microsoft.AspNetCore.Components.BindConverter.FormatValue(resetGeneral));
            // CreateBinder converts the checkbox's new state to bool and assigns it to
            // resetGeneral. The component re-renders after the callback, so the Apply button's
            // Disabled state follows at once.
            __builder.AddAttribute(12, "onchange", global::Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, __value => resetGeneral = __value, resetGeneral));
            // Marks checked as the attribute this onchange handler changes, so the renderer treats
            // the browser's own update of it as already applied.
            __builder.SetUpdatesAttributeName("checked");
            __builder.CloseElement();
            __builder.AddMarkupContent(13, "\n                ");
            __builder.AddMarkupContent(14, "<span>General</span>");
            __builder.CloseElement();
            __builder.AddMarkupContent(15, "\n            ");
            // Same checkbox pattern as General, bound to resetInternetApproval.
            __builder.OpenElement(16, "label");
            __builder.AddAttribute(17, "class", "factory-reset-option");
            __builder.OpenElement(18, "input");
            __builder.AddAttribute(19, "type", "checkbox");
            __builder.AddAttribute(20, "checked", global::Microsoft.AspNetCore.Components.BindConverter.FormatValue(resetInternetApproval));
            __builder.AddAttribute(21, "onchange", global::Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, __value => resetInternetApproval = __value, resetInternetApproval));
            __builder.SetUpdatesAttributeName("checked");
            __builder.CloseElement();
            __builder.AddMarkupContent(22, "\n                ");
            __builder.AddMarkupContent(23, "<span>Internet Approval</span>");
            __builder.CloseElement();
            __builder.AddMarkupContent(24, "\n            ");
            // Same checkbox pattern, bound to resetProfile.
            __builder.OpenElement(25, "label");
            __builder.AddAttribute(26, "class", "factory-reset-option");
            __builder.OpenElement(27, "input");
            __builder.AddAttribute(28, "type", "checkbox");
            __builder.AddAttribute(29, "checked", global::Microsoft.AspNetCore.Components.BindConverter.FormatValue(resetProfile));
            __builder.AddAttribute(30, "onchange", global::Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, __value => resetProfile = __value, resetProfile));
            __builder.SetUpdatesAttributeName("checked");
            __builder.CloseElement();
            __builder.AddMarkupContent(31, "\n                ");
            __builder.AddMarkupContent(32, "<span>Profile</span>");
            __builder.CloseElement();
            __builder.AddMarkupContent(33, "\n            ");
            // Same checkbox pattern, bound to resetEncoderConnection.
            __builder.OpenElement(34, "label");
            __builder.AddAttribute(35, "class", "factory-reset-option");
            __builder.OpenElement(36, "input");
            __builder.AddAttribute(37, "type", "checkbox");
            __builder.AddAttribute(38, "checked", global::Microsoft.AspNetCore.Components.BindConverter.FormatValue(resetEncoderConnection));
            __builder.AddAttribute(39, "onchange", global::Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, __value => resetEncoderConnection = __value, resetEncoderConnection));
            __builder.SetUpdatesAttributeName("checked");
            __builder.CloseElement();
            __builder.AddMarkupContent(40, "\n                ");
            __builder.AddMarkupContent(41, "<span>Encoder Connection</span>");
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(42, "\n\n        ");
            __builder.OpenElement(43, "div");
            __builder.AddAttribute(44, "class", "factory-reset-actions");
            __builder.OpenComponent<global::Syncfusion.Blazor.Buttons.SfButton>(45);
            __builder.AddComponentParameter(46, "CssClass", "factory-reset-apply-button");
            // Disabled is the inverse of AnyOptionSelected. With General, Internet Approval,
            // Profile and Encoder Connection all cleared, the button is disabled, and checking any
            // one of them enables it.
            __builder.AddComponentParameter(47, "Disabled", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(!AnyOptionSelected));
            // OnApply takes no arguments, so the click's MouseEventArgs is discarded. Because the
            // handler returns a Task, the renderer awaits the whole reset sequence.
            __builder.AddComponentParameter(48, "onclick", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, OnApply));
            // The button label is passed as child content of the SfButton.
            __builder.AddAttribute(49, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.AddContent(50, "Apply");
            }
            ));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(51, "\n\n\n\n\n");
            __builder.OpenElement(52, "style");
            // The style text is split wherever a colour is injected, and the pieces must be
            // emitted in this order to form valid CSS rules.
            __builder.AddMarkupContent(53, "\n\n    .factory-reset-layout {\n        width: 100%;\n        height: calc(100vh - 220px);\n        min-height: 520px;\n        display: flex;\n        align-items: flex-start;\n        justify-content: center;\n        padding: 8% 2% 0;\n        box-sizing: border-box;\n    }\n\n    .factory-reset-card {\n        flex: 0 0 auto;\n        width: min(480px, 100%);\n        background-color: #FFFFFF;\n        border-radius: 14px;\n        box-shadow: 0 8px 24px rgba(0, 0, 0, 0.10);\n        display: flex;\n        flex-direction: column;\n        align-items: stretch;\n        justify-content: flex-start;\n        padding: 32px 40px;\n        font-family: \'Montserrat\', \"Segoe UI\", Tahoma, Geneva, Verdana, sans-serif;\n        box-sizing: border-box;\n    }\n\n    .factory-reset-title {\n        font-size: 22px;\n        font-weight: 700;\n        color: #1a1a1a;\n        margin: 0;\n    }\n\n    .factory-reset-options {\n        display: flex;\n        flex-direction: column;\n        gap: 14px;\n        margin-top: 24px;\n    }\n\n    .factory-reset-option {\n        display: flex;\n        align-items: center;\n        gap: 10px;\n        font-size: 16px;\n        color: #1a1a1a;\n        cursor: pointer;\n        user-select: none;\n    }\n\n    .factory-reset-option input[type=\"checkbox\"] {\n        width: 18px;\n        height: 18px;\n        cursor: pointer;\n        accent-color: ");
            // The checkbox accent colour matches the Apply button's background.
            __builder.AddContent(54, global::Frontend.Web.Data.UIApparence.DallerelButton_BackgroundColor);
            __builder.AddMarkupContent(55, @";
    }

    .factory-reset-actions {
        margin-top: 32px;
        display: flex;
        justify-content: flex-end;
    }

    .factory-reset-apply-button.e-btn,
    .factory-reset-apply-button.e-css.e-btn {
        background-color: ");
            // Background and border use the same value, so the button shows no separate edge
            // colour.
            __builder.AddContent(56, global::Frontend.Web.Data.UIApparence.DallerelButton_BackgroundColor);
            __builder.AddMarkupContent(57, ";\n        border-color: ");
            __builder.AddContent(58, global::Frontend.Web.Data.UIApparence.DallerelButton_BackgroundColor);
            __builder.AddMarkupContent(59, @";
        color: #ffffff;
        border-radius: 999px;
        min-width: 90px;
        height: 34px;
        font-size: 16px;
        font-weight: 500;
        padding: 0 18px;
        display: inline-flex;
        align-items: center;
        justify-content: center;
    }

    .factory-reset-apply-button.e-btn:not(:disabled):not(.e-disabled):hover,
    .factory-reset-apply-button.e-css.e-btn:not(:disabled):not(.e-disabled):hover {
        background-color: ");
            // Hover colours apply only when the button is neither :disabled nor .e-disabled, so a
            // disabled button keeps the grey look defined in the rules below.
            __builder.AddContent(60, global::Frontend.Web.Data.UIApparence.DallerelButton_HoverBackgroundColor);
            __builder.AddMarkupContent(61, ";\n        border-color: ");
            __builder.AddContent(62, global::Frontend.Web.Data.UIApparence.DallerelButton_HoverBorderColor);
            __builder.AddMarkupContent(63, ";\n        color: ");
            __builder.AddContent(64, global::Frontend.Web.Data.UIApparence.DallerelButton_HoverForgroundColor);
            // The !important marks let the grey disabled colours win over the coloured button
            // rules above and over any theme rules for the same button.
            __builder.AddMarkupContent(65, @";
    }

    .factory-reset-apply-button.e-btn:disabled,
    .factory-reset-apply-button.e-btn.e-disabled,
    .factory-reset-apply-button.e-css.e-btn:disabled,
    .factory-reset-apply-button.e-css.e-btn.e-disabled {
        background-color: #efefef !important;
        border-color: #d5d5d5 !important;
        color: #9a9a9a !important;
        cursor: not-allowed;
        opacity: 1;
    }

");
            __builder.CloseElement();
        }

        /// <summary>
        /// Sets the render mode of Settings_FactoryReset to InteractiveServer. Without
        /// interactivity, the checkbox bindings and the Apply click would not run.
        /// </summary>
        private sealed class __PrivateComponentRenderModeAttribute : global::Microsoft.AspNetCore.Components.RenderModeAttribute
        {
            private static global::Microsoft.AspNetCore.Components.IComponentRenderMode ModeImpl => global::Microsoft.AspNetCore.Components.Web.RenderMode.InteractiveServer;
            public override global::Microsoft.AspNetCore.Components.IComponentRenderMode Mode => ModeImpl;
        }
    }
}
