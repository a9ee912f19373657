/*
 * Shows a modal password dialog for removing protection from the active sheet, and reports the
 * outcome to its host. It opens when the parent spreadsheet's event aggregator raises
 * "ShowUnprotectDialog", and it unsubscribes on Dispose. Opening clears the password and any
 * error. The OK button passes the typed password to the parent's protection controller. On success
 * the dialog raises OnUnprotectionApplied, then closes and raises OnDialogClosed. If the
 * controller throws one of the caught exception types, the dialog stays open and shows the
 * exception message under the password box.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Popups;
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{

    /// <summary>
    /// Razor component for unprotect sheet dialog.
    /// </summary>
    public class SpreadsheetUnprotectDialog : ComponentBase, IDisposable
        {
        #region Properties

        /// <summary>
        /// Gets or sets the parent SfSpreadsheet component instance.
        /// </summary>
        [CascadingParameter]
		private SfSpreadsheet Parent { get; set; }

        /// <summary>
        /// Gets or sets the callback method to execute when the unprotection is applied.
        /// </summary>
        [Parameter]
        public EventCallback<bool> OnUnprotectionApplied{ get; set; }

        /// <summary>
        /// Gets or sets the callback method to execute when the dialog is closed.
        /// </summary>
        [Parameter]
        public EventCallback OnDialogClosed { get; set; }

        /// <summary>
        /// Gets or sets the SfDialog component instance.
        /// </summary>
        private SfDialog? UnprotectDialog { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the dialog is visible.
        /// </summary>
        private bool IsVisible { get; set; }

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        private string Password { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the password error.
        /// </summary>
        private string PasswordError { get; set; } = string.Empty;

        #endregion

        #region Lifecycle Methods

        /// <inheritdoc/>.
        protected override void OnInitialized()
        {
            // The subscription is made only when a cascading parent exists. Dispose checks the
            // same condition, so a component with no parent never registers and never unregisters.
            if (Parent != null)
            {
                Parent.EventAggregator.Add<object>("ShowUnprotectDialog", ShowDialog);
            }
        }

        #endregion

        #region Rendering

        /// <inheritdoc/>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Each sequence number is a fixed literal that Blazor's diff uses to match a frame
            // across renders. Gaps in the numbering are harmless, but a number must not be
            // computed or reused for a different frame.
            builder.OpenComponent<SfDialog>(0);
            builder.AddComponentParameter(1, "Width", "350px");
            builder.AddComponentParameter(2, "Height", "auto");
            builder.AddComponentParameter(3, "IsModal", true);
            builder.AddComponentParameter(4, "ShowCloseIcon", true);
            builder.AddComponentParameter(5, "CssClass", "e-spreadsheet-unprotect-dialog");
            // The dialog is positioned inside the spreadsheet's own element, found by its ID,
            // instead of the page body.
            builder.AddComponentParameter(6, "Target", "#" + Parent.ID);
            builder.AddComponentParameter(7, "EnableRtl", Parent.EnableRtl);
            builder.AddComponentParameter(8, "Visible", IsVisible);
            // This keeps IsVisible in step when the dialog hides itself, for example through the
            // close icon. Without it, the next render would pass the stale true value back and
            // reopen the dialog.
            builder.AddComponentParameter(9, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => { IsVisible = value; }));
            builder.AddAttribute(10, "ChildContent", (RenderFragment)(dialogBuilder =>
            {
                dialogBuilder.OpenComponent<DialogTemplates>(11);
                dialogBuilder.AddAttribute(12, "Header", (RenderFragment)(headerBuilder =>
                {
                    headerBuilder.OpenElement(13, "span");
                    headerBuilder.AddContent(14, Parent.Localizer.GetText(SpreadsheetLocaleKeys.UnprotectSheet));
                    headerBuilder.CloseElement();
                }));
                dialogBuilder.AddAttribute(15, "Content", (RenderFragment)(contentBuilder =>
                {
                    contentBuilder.OpenElement(16, "div");
                    contentBuilder.AddAttribute(17, "class", "e-unprotect-content");
                    contentBuilder.OpenElement(18, "div");
                    contentBuilder.AddAttribute(19, "class", "e-unprotect-password-field");
                    contentBuilder.OpenElement(20, "label");
                    contentBuilder.AddAttribute(21, "for", "unprotect-password");
                    contentBuilder.AddContent(22, Parent.Localizer.GetText(SpreadsheetLocaleKeys.Password));
                    contentBuilder.AddContent(23, ":");
                    contentBuilder.CloseElement();
                    contentBuilder.OpenComponent<SfTextBox>(25);
                    contentBuilder.AddComponentParameter(26, "ID", "unprotect-password");
                    contentBuilder.AddComponentParameter(27, "Type", InputType.Password);
                    contentBuilder.AddComponentParameter(28, "Placeholder", Parent.Localizer.GetText(SpreadsheetLocaleKeys.RequiredPassword));
                    contentBuilder.AddComponentParameter(29, "Value", Password);
                    contentBuilder.AddComponentParameter(30, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { Password = value; }));
                    // ValueExpression pairs with Value and ValueChanged in the same shape that
                    // @bind-Value produces, so the text box can identify the bound field.
                    contentBuilder.AddComponentParameter(31, "ValueExpression", (Expression<Func<string>>)(() => Password));
                    contentBuilder.CloseComponent();
                    contentBuilder.CloseElement();
                    // The error block is rendered only while PasswordError holds text. ShowDialog
                    // clears it, so a freshly opened dialog never shows an earlier failure.
                    if (!string.IsNullOrEmpty(PasswordError))
                    {
                        contentBuilder.OpenElement(32, "div");
                        contentBuilder.AddAttribute(33, "class", "e-unprotect-error-message");
                        contentBuilder.AddContent(34, PasswordError);
                        contentBuilder.CloseElement();
                    }
                    contentBuilder.CloseElement();
                }));
                dialogBuilder.CloseComponent();
                dialogBuilder.OpenComponent<DialogButtons>(36);
                dialogBuilder.AddAttribute(37, "ChildContent", (RenderFragment)(buttonsBuilder =>
                {
                    buttonsBuilder.OpenElement(38, "div");
                    buttonsBuilder.AddAttribute(39, "class", "e-footer-buttons");
                    buttonsBuilder.OpenComponent<DialogButton>(40);
                    buttonsBuilder.AddComponentParameter(41, "Content", Parent.Localizer.GetText(SpreadsheetLocaleKeys.OkButton));
                    buttonsBuilder.AddComponentParameter(42, "CssClass", "e-btn");
                    buttonsBuilder.AddComponentParameter(43, "IsPrimary", true);
                    // The handler is the async UnprotectSheet. Because the EventCallback is
                    // created with this component as receiver, Blazor re-renders the component
                    // after the task completes, and that render shows any PasswordError set in a
                    // catch block.
                    buttonsBuilder.AddComponentParameter(44, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, UnprotectSheet));
                    buttonsBuilder.CloseComponent();
                    buttonsBuilder.OpenComponent<DialogButton>(46);
                    buttonsBuilder.AddComponentParameter(47, "Content", Parent.Localizer.GetText(SpreadsheetLocaleKeys.Cancel));
                    buttonsBuilder.AddComponentParameter(48, "CssClass", "e-btn");
                    buttonsBuilder.AddComponentParameter(49, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseDialog));
                    buttonsBuilder.CloseComponent();
                    buttonsBuilder.CloseElement();
                }));
                dialogBuilder.CloseComponent();
                dialogBuilder.OpenComponent<DialogEvents>(51);
                // EventCallback.Factory accepts a parameterless delegate here, so the
                // BeforeCloseEventArgs is ignored. Any close of the SfDialog runs the same
                // CloseDialog path as the Cancel button.
                dialogBuilder.AddComponentParameter(52, "OnClose", EventCallback.Factory.Create<BeforeCloseEventArgs>(this, CloseDialog));
                dialogBuilder.CloseComponent();
            }));
            // Blazor stores the rendered SfDialog instance here after the render.
            builder.AddComponentReferenceCapture(53, value => { UnprotectDialog = (SfDialog)value; });
            builder.CloseComponent();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Shows the unprotect sheet dialog.
        /// </summary>
        private void ShowDialog(object? args = null)
        {
            IsVisible = true;
            Password = string.Empty;
            PasswordError = string.Empty;
            // The re-render goes through the component's dispatcher because the aggregator calls
            // this method from outside a Blazor UI event. The returned task is discarded, so the
            // call returns at once.
            _ = InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Closes the unprotect sheet dialog.
        /// </summary>
        private void CloseDialog()
        {
            IsVisible = false;
            // The host is notified on every close path, including after a successful unprotect.
            // The returned task is not awaited.
            OnDialogClosed.InvokeAsync();
        }

        /// <summary>
        /// Unprotects the sheet.
        /// </summary>
        private async Task UnprotectSheet()
        {
            try
            {
                // Removal is attempted only when the active worksheet is password protected. For
                // an unprotected sheet, OK behaves exactly like Cancel.
                if (this.Parent!.ExcelLibrary.GetActiveWorksheet().IsPasswordProtected)
                {
                    await this.Parent.ProtectionController.RemoveSheetProtection(this.Password, null).ConfigureAwait(true);
                    // The callback is raised only after RemoveSheetProtection completes without
                    // throwing. If it throws, the catch blocks below skip both this callback and
                    // the close, and the dialog stays open.
                    await this.OnUnprotectionApplied.InvokeAsync(true).ConfigureAwait(true);
                    this.CloseDialog();
                }
                else
                {
                    this.CloseDialog();
                }
            }
            catch (ArgumentException ex)
            {
                // Only these three exception types become an inline message. Any other exception
                // propagates out of the click handler.
                this.PasswordError = ex.Message;
            }
            catch (UnauthorizedAccessException ex)
            {
                this.PasswordError = ex.Message;
            }
            catch (InvalidOperationException ex)
            {
                this.PasswordError = ex.Message;
            }
        }

        /// <summary>
        /// Disposes the instance of SpreadsheetUnprotectDialog.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the instance of SpreadsheetUnprotectDialog.
        /// </summary>
        /// <param name="disposing">Specifies to dispose the component from resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing && this.Parent != null)
            {
                // The removed delegate must match the one registered in OnInitialized, or the
                // aggregator would keep calling into a disposed component.
                this.Parent.EventAggregator.Remove<object>("ShowUnprotectDialog", this.ShowDialog);
                // Clearing Parent makes any later Dispose call skip this block.
                this.Parent = null;
                UnprotectDialog = null;
            }
        }

        #endregion
    }
}
