/*
 * Renders the appearance settings page entirely in C#. BuildRenderTree lays out a modal card, a
 * footer, a close button and a generated style block, and the card's table is built from shared
 * row helpers that each open a render-tree region. Every picker and switch starts from a value
 * held on UIApparence and writes the new value back through a change handler. Each callback is
 * created with this component as receiver, so Blazor re-renders the page after the handler runs
 * and BuildStyle emits the new colour at once. Both close controls call OnClickClose, and a nested
 * attribute pins the page to interactive server rendering so the handlers can fire.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Cards;
using Syncfusion.Blazor.Notifications;
using Frontend.Web.Data;

namespace Frontend.Web.Components.Pages
{
    /// <summary>
    /// Served at /apparencesettings; the render-mode attribute on the next line is the private
    /// nested one declared at the end of the class.
    /// </summary>
    [Route("/apparencesettings")]
    [ApparenceSettings.PrivateComponentRenderMode]
    public class ApparenceSettings : ComponentBase
    {
        /// <summary>
        /// Supplies the appearance values that the rows and the style block read and that the
        /// change handlers write.
        /// </summary>
        [Inject]
        private UIApparence UIApparence { get; set; } = default!;

        /// <summary>
        /// Used only by OnClickClose to return to the home page.
        /// </summary>
        [Inject]
        private NavigationManager NavigationManager { get; set; } = default!;

        /// <summary>
        /// Sequence numbers are fixed literals so Blazor's diff can match each frame across
        /// renders. The card body, the button text and the style block are built in their own
        /// fragment or region, which is why their numbering restarts at 0 without clashing with the
        /// numbers here.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "align", "center");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "col-lg-6 control-section");
            builder.AddAttribute(4, "id", "target");
            // The card is the visible settings panel; its contents come from BuildCardBody, passed
            // as a ChildContent fragment that Blazor invokes with its own builder.
            builder.OpenComponent<SfCard>(5);
            builder.AddComponentParameter(6, "ID", "myDialog");
            builder.AddComponentParameter(7, "CssClass", "rounded-5");
            builder.AddComponentParameter(8, "Target", "#target");
            builder.AddComponentParameter(9, "Width", "300px");
            builder.AddComponentParameter(10, "IsModal", "true");
            builder.AddComponentParameter(11, "ShowCloseIcon", "true");
            builder.AddAttribute(12, "ChildContent", (RenderFragment)BuildCardBody);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenComponent<Frontend.Web.Components.Pages.Common.Footer>(13);
            builder.CloseComponent();

            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "align", "left");
            // This bottom button is the second way out besides the X in the card header; both are
            // bound to OnClickClose.
            builder.OpenComponent<SfButton>(16);
            builder.AddComponentParameter(17, "CssClass", "btn btn-primary rounded-5");
            builder.AddComponentParameter(18, "role", "button");
            builder.AddComponentParameter(19, "onclick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, OnClickClose));
            builder.AddComponentParameter(20, "IsPrimary", false);
            builder.AddComponentParameter(21, "class", "closeButton");
            builder.AddAttribute(22, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Close")));
            builder.CloseComponent();
            builder.CloseElement();

            // The style block is emitted last and on every render, so the CSS variables always
            // carry the colour currently stored in UIApparence.
            BuildStyle(builder, 23);
        }

        /// <summary>
        /// The header holds the title and a small X button that also calls OnClickClose; the
        /// content area is delegated to BuildSettingsTable.
        /// </summary>
        private void BuildCardBody(RenderTreeBuilder builder)
        {
            builder.OpenComponent<CardHeader>(0);
            builder.AddComponentParameter(1, "Title", "Apparence Settings");
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(header =>
            {
                header.OpenComponent<SfButton>(0);
                header.AddComponentParameter(1, "CssClass", "e-round e-small");
                header.AddComponentParameter(2, "IsPrimary", false);
                header.AddComponentParameter(3, "style", "font-weight: bold; margin-top: 1%;");
                header.AddComponentParameter(4, "OnClick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, OnClickClose));
                header.AddAttribute(5, "ChildContent", (RenderFragment)(content => content.AddContent(0, "X")));
                header.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<CardContent>(3);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)BuildSettingsTable);
            builder.CloseComponent();
        }

        /// <summary>
        /// Each row gets its own sequence number because the row helpers open a region at that
        /// number, and rows appear on screen in the order 1 to 5. For example, row 1 shows
        /// Main_BackgroundColor and routes changes to HandleMainColorChange.
        /// </summary>
        private void BuildSettingsTable(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "table");
            BuildColorPickerRow(builder, 1, "Application background color:", UIApparence.Main_BackgroundColor, HandleMainColorChange);
            BuildSwitchRow(builder, 2, "Home Dashboard Allow Dragging:", Data.UIApparence.HomeDashboard_AllowDragging, AllowDraggingChangeHandler);
            BuildSwitchRow(builder, 3, "Show Container Settings Button:", Data.UIApparence.ShowContianerSettingsButton, ShowContianerSettingsButtonChangeHandler);
            BuildColorPickerRow(builder, 4, "Encoder Information Panel background color:", Data.UIApparence.PanelEncoderInformation_BackgroundColor, HandleEncoderInformationColorChange);
            BuildColorPickerRow(builder, 5, "Connection Control Panel background color:", Data.UIApparence.PanelConnectionControl_BackgroundColor, HandleCommunicationControlColorChange);
            builder.CloseElement();
        }

        /// <summary>
        /// Builds one label-plus-picker row inside a region at the caller's sequence, so the inner
        /// numbers 0 to 10 stay local and the helper can be reused for several rows.
        /// EventCallback.Factory.Create wraps the handler so this component re-renders after it
        /// runs.
        /// </summary>
        private void BuildColorPickerRow(RenderTreeBuilder builder, int sequence, string label, string value,
            System.Action<Syncfusion.Blazor.Inputs.ColorPickerEventArgs> onChange)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "tr");
            BuildLabelCell(builder, 1, label);
            builder.OpenElement(2, "td");
            builder.OpenComponent<Syncfusion.Blazor.Inputs.SfColorPicker>(3);
            builder.AddComponentParameter(4, "Value", value);
            builder.AddComponentParameter(5, "Mode", Syncfusion.Blazor.Inputs.ColorPickerMode.Picker);
            builder.AddComponentParameter(6, "ModeSwitcher", false);
            builder.AddComponentParameter(7, "Inline", false);
            builder.AddComponentParameter(8, "ShowButtons", true);
            builder.AddComponentParameter(9, "ValueChange", EventCallback.Factory.Create(this, onChange));
            builder.AddComponentParameter(10, "style", "padding-left: 20px; padding-bottom: 12px;");
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Uses the same region pattern as the picker row. A null isChecked is passed straight to
        /// the switch, and the handlers later turn a null Checked back into false.
        /// </summary>
        private void BuildSwitchRow(RenderTreeBuilder builder, int sequence, string label, bool? isChecked,
            System.Action<Syncfusion.Blazor.Buttons.ChangeEventArgs<bool?>> onChange)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "tr");
            BuildLabelCell(builder, 1, label);
            builder.OpenElement(2, "td");
            builder.OpenComponent<SfSwitch<bool?>>(3);
            builder.AddComponentParameter(4, "CssClass", "handle-text");
            builder.AddComponentParameter(5, "style", "margin-top: 0px; margin-bottom: 5px; margin-left: 20px;");
            builder.AddComponentParameter(6, "Checked", isChecked);
            builder.AddComponentParameter(7, "ValueChange", EventCallback.Factory.Create(this, onChange));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Opens a region nested inside the caller's region, so its numbers 0 to 2 cannot collide
        /// with the caller's own frames.
        /// </summary>
        private static void BuildLabelCell(RenderTreeBuilder builder, int sequence, string label)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "td");
            builder.OpenElement(1, "p");
            builder.AddContent(2, label);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Writes a style element mixing fixed CSS with live settings. The fixed CSS goes through
        /// AddMarkupContent and each dynamic value through AddContent, so the segments alternate
        /// and each has its own sequence number. The main background colour is inserted three
        /// times: the --primary-color variable, the empty panel box shadow and the body background.
        /// The title font weight, size and decoration come from Data.UIApparence. For example, with
        /// Main_BackgroundColor set to #112233, the output begins with --primary-color: #112233 and
        /// the body gets background-color: #112233.
        /// </summary>
        private void BuildStyle(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "style");
            builder.AddMarkupContent(1, "\n    :root {\n        --primary-color: ");
            builder.AddContent(2, UIApparence.Main_BackgroundColor);
            builder.AddMarkupContent(3, ";\n        --panel-border-color: darkgray;\n        --panel-box-shadow: 2px 2px var(--panel-border-color);\n        --empty-panel-border-color: var(--primary-color);\n        --empty-panel-box-shadow: 1px 1px ");
            builder.AddContent(4, UIApparence.Main_BackgroundColor);
            builder.AddMarkupContent(5, ";\n    }\n\n    body {\n        background-color: ");
            builder.AddContent(6, UIApparence.Main_BackgroundColor);
            builder.AddMarkupContent(7, ";\n    }\n\n    #myDialog, #NewIconCard {\n        /* height: 150px; */\n        /* margin: 1px; */\n        /* background-color: #D1EBEB; */\n        /* background-color: #99d6d3; */\n        /* background-color: #b3e0de; */\n        background-color: #cceae9;\n        border-radius: 25px;\n        margin-top: 2%;\n    }\n\n    .e-card .e-card-header .e-card-header-caption .e-card-header-title {\n        font-weight: ");
            builder.AddContent(8, Data.UIApparence.GeneralTitle_FontWeight);
            builder.AddMarkupContent(9, ";\n        margin-bottom: 10px;\n        text-align: center;\n        font-size: ");
            builder.AddContent(10, Data.UIApparence.GeneralTitle_FontSize);
            builder.AddMarkupContent(11, ";\n        text-decoration: ");
            builder.AddContent(12, Data.UIApparence.GeneralTitle_TextDecoration);
            // This is a verbatim string, so the doubled quotes produce "Helvetica" in the emitted
            // CSS.
            builder.AddMarkupContent(13, @";
    }
    /* #myDialog { */
    /*     /* background-color: burlywood; */ */
    /* }    */
    a, a:hover, .highcontrast #dialog a, .highcontrast #dialog a:hover {
        color: inherit;
        text-decoration: none;
    }

    .fabric #target .e-dialog {
        height: 306px;
    }

    .material #target .e-dialog {
        height: 270px;
    }

    .bootstrap4 #target .e-dialog {
        height: 305px;
    }

    #target .e-dialog {
        height: 320px;
    }

    #target {
        height: 500px;
    }

    .e-dialog .e-dlg-header-content + .e-dlg-content {
        padding-bottom: 0;
        /* background-color: aqua; */
    }

    .closeButton111 {
        margin-top: 1%;
        /* background-color: #029993; */
    }

    .e-switch-wrapper.handle-text1 {
        /* width: 58px; */
        width: 45px;
        /* height: 24px; */
        height: 20px;
    }

    .e-switch-wrapper.handle-text .e-switch-handle.e-switch-active {
        /* left: 46px; */
        /* left: 30px; */
        left: 22px;
    }

    .e-switch-wrapper.handle-text .e-switch-inner:after,
    .e-switch-wrapper.handle-text .e-switch-inner:before {
        font-size: 10px;
        position: absolute;
        line-height: 21px;
        font-family: ""Helvetica"", sans-serif;
        z-index: 1;
        height: 100%;
        transition: all 200ms cubic-bezier(0.445, 0.05, 0.55, 0.95);
    }

");
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Stores the picker's hex string. The re-render that follows the callback rewrites the
        /// style block, so the page background changes immediately.
        /// </summary>
        private void HandleMainColorChange(Syncfusion.Blazor.Inputs.ColorPickerEventArgs args)
        {
            UIApparence.Main_BackgroundColor = args.CurrentValue.Hex;
        }
        /// <summary>
        /// Stores the hex value on the static PanelEncoderInformation_BackgroundColor; this page's
        /// style block does not read it.
        /// </summary>
        private void HandleEncoderInformationColorChange(Syncfusion.Blazor.Inputs.ColorPickerEventArgs args)
        {
            Data.UIApparence.PanelEncoderInformation_BackgroundColor = args.CurrentValue.Hex;
        }

        /// <summary>
        /// Writes to PanelConnectionControl_BackgroundColor even though the handler's name says
        /// CommunicationControl; this is the row labelled Connection Control Panel.
        /// </summary>
        private void HandleCommunicationControlColorChange(Syncfusion.Blazor.Inputs.ColorPickerEventArgs args)
        {
            Data.UIApparence.PanelConnectionControl_BackgroundColor = args.CurrentValue.Hex;
        }

        /// <summary>
        /// The switch is typed bool?, so Checked can be null, and null is treated as off. For
        /// example, Checked true stores true, while Checked null stores false.
        /// </summary>
        public void AllowDraggingChangeHandler(Syncfusion.Blazor.Buttons.ChangeEventArgs<bool?> args)
        {
            bool newValue = args.Checked.HasValue ? args.Checked.Value : false;
            UIApparence.HomeDashboard_AllowDragging = newValue;
        }
        /// <summary>
        /// Uses the same null-to-false mapping as the dragging switch.
        /// </summary>
        public void ShowContianerSettingsButtonChangeHandler(Syncfusion.Blazor.Buttons.ChangeEventArgs<bool?> args)
        {
            bool newValue = args.Checked.HasValue ? args.Checked.Value : false;
            UIApparence.ShowContianerSettingsButton = newValue;
        }

        /// <summary>
        /// Passing forceLoad false keeps the navigation inside the running app instead of reloading
        /// the page. Passing replace false adds a history entry, so the browser's back button
        /// returns here.
        /// </summary>
        private void OnClickClose()
        {
            NavigationManager.NavigateTo("/", false, false);
        }

        /// <summary>
        /// A nested render-mode attribute that always returns InteractiveServer. It is applied to
        /// the page class so the page runs over a server connection, which the event handlers need
        /// in order to fire.
        /// </summary>
        private sealed class PrivateComponentRenderModeAttribute : Microsoft.AspNetCore.Components.RenderModeAttribute
        {
            private static Microsoft.AspNetCore.Components.IComponentRenderMode ModeImpl => Microsoft.AspNetCore.Components.Web.RenderMode.InteractiveServer;
            public override Microsoft.AspNetCore.Components.IComponentRenderMode Mode => ModeImpl;
        }
    }

}
