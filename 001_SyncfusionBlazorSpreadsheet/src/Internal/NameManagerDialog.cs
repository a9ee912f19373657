/*
 * Renders the spreadsheet's name manager as a modal SfDialog. The dialog's size, styling, header
 * and buttons switch on the parent's device mode, and the editing area is handed to
 * NameManagerContent. That content reports its validity back through a callback, and the result
 * gates the desktop OK button. OK and Cancel each broadcast a string message on the parent's event
 * aggregator and then ask the owner to hide the dialog through IsVisibleChanged. Any close raised
 * by the dialog itself takes the same discard path.
 */
using Syncfusion.Blazor.Popups;
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// Represents a component that allows you to manage the defined names.
    /// </summary>
    public class NameManagerDialog: ComponentBase
    {
        /// <summary>
        /// Supplied by the enclosing SfSpreadsheet. Rendering reads its device mode, ID, RTL flag
        /// and localizer without any null check, so this dialog can only render inside a
        /// spreadsheet.
        /// </summary>
        [CascadingParameter]
        private SfSpreadsheet parent { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether to open the dialog.
        /// </summary>
        [Parameter]
        public bool IsVisible { get; set; }

        /// <summary>
        /// Gets or sets the event callback for changes in the name manager visibility.
        /// </summary>
        [Parameter]
        public EventCallback<bool> IsVisibleChanged { get; set; }

        /// <summary>
        /// Holds the rendered SfDialog instance once the reference capture below runs, and stays
        /// null until after the first render.
        /// </summary>
        private SfDialog NameManagerDialogRef { get; set; }
        /// <summary>
        /// Starts false, so the desktop OK button stays disabled until NameManagerContent first
        /// reports a valid state.
        /// </summary>
        private bool IsFormValid { get; set; }
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            // Each frame's sequence number is a fixed literal so Blazor's diff can match frames
            // across renders. Keep them constant and unique when adding markup.
            __builder.OpenComponent<Syncfusion.Blazor.Popups.SfDialog>(0);
            // In device mode the dialog fills its host at 100% by 100%. On desktop it is 360px
            // wide and its height follows its content.
            __builder.AddComponentParameter(1, "Width", parent.IsDeviceMode ? "100%" : "360px");
            __builder.AddComponentParameter(2, "Height", parent.IsDeviceMode ? "100%" : "auto");
            __builder.AddComponentParameter(3, "IsModal", true);
            // Mobile gets no title-bar close icon, because its custom header renders its own close
            // button.
            __builder.AddComponentParameter(4, "ShowCloseIcon", !parent.IsDeviceMode);
            // Scopes the dialog to the spreadsheet's root element. For example, an ID of sheet1
            // yields the selector #sheet1.
            __builder.AddComponentParameter(5, "Target", "#" + parent.ID);
            __builder.AddComponentParameter(6, "CssClass", parent.IsDeviceMode ? "e-name-manager-dialog-mobile" : "e-name-manager-dialog");
            __builder.AddComponentParameter(7, "EnableRtl", parent.EnableRtl);
            __builder.AddComponentParameter(8, "Visible", IsVisible);
            // Copies the visibility the dialog reports into the local IsVisible only. The owner
            // learns of closes through IsVisibleChanged, which the handlers below raise.
            __builder.AddComponentParameter(9, "VisibleChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<bool>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => IsVisible = __value, IsVisible)));
            __builder.AddAttribute(10, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
            {
                __builder2.OpenComponent<Syncfusion.Blazor.Popups.DialogEvents>(11);
                // Every close the dialog raises, including the desktop close icon, goes through
                // OnCloseHandler and therefore discards pending edits.
                __builder2.AddComponentParameter(12, "OnClose", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Syncfusion.Blazor.Popups.BeforeCloseEventArgs>(this, OnCloseHandler));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(13, "\r\n    ");
                __builder2.OpenComponent<Syncfusion.Blazor.Popups.DialogTemplates>(14);
                __builder2.AddAttribute(15, "Header", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) =>
                {
                    // The mobile header carries close, title and OK together, because the footer
                    // buttons further down are rendered only on desktop.
                    if (parent.IsDeviceMode)
                    {
                        __builder3.OpenElement(16, "div");
                        __builder3.AddAttribute(17, "class", "e-name-dlg-header-mobile");
                        __builder3.OpenElement(18, "button");
                        __builder3.AddAttribute(19, "class", "e-btn e-flat e-icon-btn e-close e-icons custom-close-btn");
                        __builder3.AddAttribute(20, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, CancelDialog));
                        __builder3.AddAttribute(21, "aria-label", "Close");
                        __builder3.CloseElement();
                        __builder3.AddMarkupContent(22, "\r\n                    ");
                        __builder3.OpenElement(23, "span");
                        __builder3.AddAttribute(24, "class", "e-header-title");
                        __builder3.AddContent(25, parent.Localizer.GetText(SpreadsheetLocaleKeys.NameManager));
                        __builder3.CloseElement();
                        __builder3.AddMarkupContent(26, "\r\n                    ");
                        __builder3.OpenElement(27, "button");
                        __builder3.AddAttribute(28, "class", "e-btn e-flat e-name-manager-ok-btn");
                        __builder3.AddAttribute(29, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, ApplyChanges));
                        __builder3.AddContent(30, parent.Localizer.GetText(SpreadsheetLocaleKeys.OkButton));
                        __builder3.CloseElement();
                        __builder3.CloseElement();
                    }
                    else
                    {
                        __builder3.OpenElement(31, "div");
                        __builder3.AddAttribute(32, "class", "e-name-dlg-header");
                        __builder3.AddContent(33, parent.Localizer.GetText(SpreadsheetLocaleKeys.NameManager));
                        __builder3.CloseElement();
                    }
                }));
                __builder2.AddAttribute(34, "Content", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) =>
                {
                    // NameManagerContent hosts the editing UI, and its only link back to this
                    // dialog is the validation callback.
                    __builder3.OpenComponent<NameManagerContent>(35);
                    __builder3.AddComponentParameter(36, "OnValidationStateChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<bool>(this, OnValidationStateChanged));
                    __builder3.CloseComponent();
                }));
                __builder2.CloseComponent();
                // The footer with OK and Cancel exists only on desktop; on mobile the same two
                // actions live in the header.
                if (!parent.IsDeviceMode)
                {
                    __builder2.OpenComponent<Syncfusion.Blazor.Popups.DialogButtons>(37);
                    __builder2.AddAttribute(38, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) =>
                    {
                        __builder3.OpenComponent<Syncfusion.Blazor.Popups.DialogButton>(39);
                        __builder3.AddComponentParameter(40, "Content", parent.Localizer.GetText(SpreadsheetLocaleKeys.OkButton));
                        __builder3.AddComponentParameter(41, "IsPrimary", true);
                        __builder3.AddComponentParameter(42, "IsFlat", false);
                        __builder3.AddComponentParameter(43, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, ApplyChanges));
                        // Re-evaluated on every render from IsFormValid, so it follows the latest
                        // state reported by the content.
                        __builder3.AddComponentParameter(44, "Disabled", !IsFormValid);
                        __builder3.CloseComponent();
                        __builder3.AddMarkupContent(45, "\r\n            ");
                        __builder3.OpenComponent<Syncfusion.Blazor.Popups.DialogButton>(46);
                        __builder3.AddComponentParameter(47, "Content", parent.Localizer.GetText(SpreadsheetLocaleKeys.Cancel));
                        __builder3.AddComponentParameter(48, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, CancelDialog));
                        __builder3.CloseComponent();
                    }));
                    __builder2.CloseComponent();
                }
            }));
            // Captures the SfDialog instance after it is created; the assignment repeats on each
            // render with the same component.
            __builder.AddComponentReferenceCapture(49, (__value) => {
#pragma warning disable 414, 1998
                NameManagerDialogRef = (Syncfusion.Blazor.Popups.SfDialog)__value;
#pragma warning restore 414, 1998
            }
            );
            __builder.CloseComponent();
        }
        /// <summary>
        /// The callback is created with this component as receiver, so Blazor re-renders the dialog
        /// after it runs. For example, if the content reports false, the next render sets the OK
        /// button's Disabled to true.
        /// </summary>
        private async Task OnValidationStateChanged(bool isValid)
        {
            IsFormValid = isValid;
        }

        /// <summary>
        /// Shared by the mobile header OK button and the desktop footer OK button.
        /// </summary>
        private async Task ApplyChanges()
        {
            // Broadcasts before hiding, so subscribers act on the apply while the dialog is still
            // open. No payload is sent.
            parent.EventAggregator.Notify("ApplyChanges", null);
            await IsVisibleChanged.InvokeAsync(false);
        }

        /// <summary>
        /// Reached from the Cancel button, the mobile close button and OnCloseHandler, so every
        /// dismissal path sends the same discard message.
        /// </summary>
        private async Task CancelDialog()
        {
            // Notifies subscribers to drop pending edits before the owner is asked to hide the
            // dialog.
            parent.EventAggregator.Notify("DiscardChanges", null);
            await IsVisibleChanged.InvokeAsync(false);
        }

        /// <summary>
        /// The close arguments are never inspected and never cancel the close; this handler only
        /// reuses the Cancel path.
        /// </summary>
        private async Task OnCloseHandler(Syncfusion.Blazor.Popups.BeforeCloseEventArgs args)
        {
            await CancelDialog();
        }
    }
}
