/*
 * Shows a single modal password dialog that runs in one of two modes, chosen each time it is
 * shown. In unprotect mode the OK button calls the protection controller's
 * RemoveWorkbookProtection. A false result shows an "incorrect password" message; otherwise the
 * dialog closes. In open-prompt mode the OK button retries opening the parent's pending stream
 * with the typed password. The dialog then leaves its own visibility and error text to the
 * aggregator's "ShowInvalidPassword" notification. Both aggregator subscriptions are made in
 * OnInitialized and removed in Dispose.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Inputs;
using Syncfusion.XlsIO;
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{

    /// <summary>
    /// Represents the SpreadsheetUnprotectWorkbookDialog component.
    /// </summary>
    public class SpreadsheetUnprotectWorkbookDialog : ComponentBase, IDisposable
        {
        #region Properties

        /// <summary>
        /// Gets or sets the parent SfSpreadsheet component instance.
        /// </summary>
        [CascadingParameter]
        private SfSpreadsheet? _parent { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the dialog is visible.
        /// </summary>
        private bool IsVisible { get; set; }

        /// <summary>
        /// Gets or sets the SfDialog component instance.
        /// </summary>
        private SfDialog? UnprotectWorkbookDialog { get; set; }

        /// <summary>
        /// Gets or sets the password for workbook protection.
        /// </summary>
        private string? Password { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the password error message.
        /// </summary>
        private string? PasswordError { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets a value indicating whether the dialog is in password prompt mode.
        /// </summary>
        private bool IsOpenPasswordPrompt { get; set; } = false;

        #endregion

        #region Private Methods

        /// <summary>
        /// Shows the unprotect workbook dialog.
        /// </summary>
        /// <param name="isOpenProtectedWorkbook">Specifies whether the dialog is for opening a protected workbook.</param>
        private void Show(bool isOpenProtectedWorkbook)
        {
            // The mode is set before the render so that the label and OK button are built for it.
            // ResetDialog clears text left over from a previous use.
            IsOpenPasswordPrompt = isOpenProtectedWorkbook;
            IsVisible = true;
            this.ResetDialog();
            _ = InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Handles the request to show the unprotect workbook dialog.
        /// </summary>
        /// <param name="args">True when the dialog is for opening a protected workbook.</param>
        private void ShowUnprotectWorkbookDialog(object? args)
        {
            // Only a boxed bool true selects open-prompt mode. Null, false, or a non-bool argument
            // all open the unprotect mode. For example, passing the string "true" gives unprotect
            // mode.
            Show(args is bool isOpenProtectedWorkbook && isOpenProtectedWorkbook);
        }

        /// <summary>
        /// Resets the dialog to its initial state.
        /// </summary>
        private void ResetDialog()
        {
            Password = string.Empty;
            PasswordError = string.Empty;
        }

        /// <summary>
        /// Closes the unprotect workbook dialog.
        /// </summary>
        private void CloseDialog()
        {
            // The mode falls back to unprotect, so the next Show call sets the mode afresh.
            IsVisible = false;
            IsOpenPasswordPrompt = false;
            ResetDialog();
        }

        /// <summary>
        /// Applies unprotection to the workbook.
        /// </summary>
        private void ApplyUnprotection()
        {
            try
            {
                // A false return is treated as a wrong password and keeps the dialog open with a
                // localized message. The two caught exception types show their own messages
                // instead, and other exceptions propagate.
                if (this._parent!.ProtectionController.RemoveWorkbookProtection(this.Password!))
                {
                    this.CloseDialog();
                }
                else
                {
                    this.PasswordError = this._parent!.Localizer.GetText(SpreadsheetLocaleKeys.IncorrectPassword);
                }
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
        /// Attempts to open the workbook with the provided password.
        /// </summary>
        private async Task TryOpenWithPassword()
        {
            // PendingOpenStream is the stream held by the parent for the workbook being opened.
            // Nothing in this component changes here. IsVisible and PasswordError change only when
            // ShowInvalidPassword is raised, and the typed password stays in the box.
            await this._parent!.FileHandlingController.OpenWorkBookByMemoryStream(this._parent!.PendingOpenStream!, false, this.Password!).ConfigureAwait(false);
        }

        /// <summary>
        /// A value equal to true marks the retry as failed. The dialog then stays visible with the
        /// localized invalid-password message. Any other value hides the dialog, without resetting
        /// the mode or the password.
        /// </summary>
        private void ShowInvalidPassword(object? args)
        {
            if (args!.Equals(true))
            {
                this.PasswordError = this._parent!.Localizer.GetText(SpreadsheetLocaleKeys.InvalidPassword);
                this.IsVisible = true;
            }
            else
            {
                this.IsVisible = false;
            }
        }

        #endregion

        #region Lifecycle Methods

        /// <inheritdoc/>
        protected override void OnInitialized()
        {
            if (this._parent != null)
            {
                // Both subscriptions exist only when a cascading parent is present, matching the
                // guard in Dispose.
                this._parent.EventAggregator.Add<object>("ShowUnprotectWorkbookDialog", this.ShowUnprotectWorkbookDialog);
                this._parent.EventAggregator.Add<object>("ShowInvalidPassword", this.ShowInvalidPassword);
            }
        }

        /// <inheritdoc/>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<SfDialog>(0);
            // The dialog is placed inside the spreadsheet's element, found by its ID, so the modal
            // overlay covers only that element.
            builder.AddComponentParameter(1, "Target", "#" + _parent!.ID);
            builder.AddComponentParameter(2, "Width", "323px");
            builder.AddComponentParameter(3, "IsModal", true);
            builder.AddComponentParameter(4, "ShowCloseIcon", true);
            builder.AddComponentParameter(5, "CssClass", "e-unprotectworkbook-dlg");
            builder.AddComponentParameter(6, "Visible", IsVisible);
            // This keeps IsVisible in step when the dialog hides itself, so a later render does
            // not reopen it with a stale true value.
            builder.AddComponentParameter(7, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => { IsVisible = value; }));
            builder.AddAttribute(8, "ChildContent", (RenderFragment)(dialogBuilder =>
            {
                dialogBuilder.OpenComponent<DialogTemplates>(9);
                dialogBuilder.AddAttribute(10, "Header", (RenderFragment)(headerBuilder =>
                {
                    headerBuilder.OpenElement(11, "span");
                    headerBuilder.AddContent(12, _parent!.Localizer.GetText(SpreadsheetLocaleKeys.Unprotectbook));
                    headerBuilder.CloseElement();
                }));
                dialogBuilder.AddAttribute(13, "Content", (RenderFragment)(contentBuilder =>
                {
                    contentBuilder.OpenElement(14, "div");
                    contentBuilder.AddAttribute(15, "class", "e-unprotectpwd-dialog");
                    contentBuilder.OpenElement(16, "div");
                    contentBuilder.AddAttribute(17, "class", "e-unprotectpwd-content");
                    contentBuilder.OpenElement(18, "label");
                    contentBuilder.AddAttribute(19, "class", "e-header");
                    contentBuilder.AddAttribute(20, "for", "workbook-unprotection-password");
                    // In open-prompt mode the label joins the workbook name being opened to the
                    // localized prompt text. In unprotect mode it shows the localized
                    // optional-password text.
                    contentBuilder.AddContent(21, IsOpenPasswordPrompt
                        ? _parent!.WorkbookNameDuringOpen + " " + _parent!.Localizer.GetText(SpreadsheetLocaleKeys.PasswordPrompt)
                        : _parent!.Localizer.GetText(SpreadsheetLocaleKeys.PasswordOptional));
                    contentBuilder.CloseElement();
                    contentBuilder.OpenComponent<SfTextBox>(23);
                    contentBuilder.AddComponentParameter(24, "ID", "workbook-unprotection-password");
                    contentBuilder.AddComponentParameter(25, "Type", InputType.Password);
                    contentBuilder.AddComponentParameter(26, "Placeholder", _parent!.Localizer.GetText(SpreadsheetLocaleKeys.RequiredPassword));
                    contentBuilder.AddComponentParameter(27, "Value", Password);
                    contentBuilder.AddComponentParameter(28, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { Password = value; }));
                    // The expression is typed Func<string?> because Password is nullable. Dispose
                    // sets it to null.
                    contentBuilder.AddComponentParameter(29, "ValueExpression", (Expression<Func<string?>>)(() => Password));
                    contentBuilder.CloseComponent();
                    contentBuilder.CloseElement();
                    // The error block appears only while PasswordError has text. Show, CloseDialog
                    // and ResetDialog all clear it.
                    if (!string.IsNullOrEmpty(PasswordError))
                    {
                        contentBuilder.OpenElement(30, "div");
                        contentBuilder.AddAttribute(31, "class", "e-protection-error-message");
                        contentBuilder.AddContent(32, PasswordError);
                        contentBuilder.CloseElement();
                    }
                    contentBuilder.CloseElement();
                }));
                dialogBuilder.AddAttribute(33, "FooterTemplate", (RenderFragment)(footerBuilder =>
                {
                    footerBuilder.OpenElement(34, "div");
                    footerBuilder.AddAttribute(35, "class", "e-footer-buttons");
                    // The two OK buttons use different sequence numbers, so switching modes makes
                    // Blazor replace the button rather than rebind its click handler.
                    if (IsOpenPasswordPrompt)
                    {
                        footerBuilder.OpenComponent<SfButton>(36);
                        footerBuilder.AddComponentParameter(37, "CssClass", "e-btn e-primary");
                        footerBuilder.AddComponentParameter(38, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, TryOpenWithPassword));
                        footerBuilder.AddAttribute(39, "ChildContent", (RenderFragment)(buttonBuilder =>
                        {
                            buttonBuilder.AddContent(40, _parent!.Localizer.GetText(SpreadsheetLocaleKeys.OkButton));
                        }));
                        footerBuilder.CloseComponent();
                    }
                    else
                    {
                        footerBuilder.OpenComponent<SfButton>(41);
                        footerBuilder.AddComponentParameter(42, "CssClass", "e-btn e-primary");
                        footerBuilder.AddComponentParameter(43, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ApplyUnprotection));
                        footerBuilder.AddAttribute(44, "ChildContent", (RenderFragment)(buttonBuilder =>
                        {
                            buttonBuilder.AddContent(45, _parent!.Localizer.GetText(SpreadsheetLocaleKeys.OkButton));
                        }));
                        footerBuilder.CloseComponent();
                    }
                    footerBuilder.OpenComponent<SfButton>(46);
                    footerBuilder.AddComponentParameter(47, "CssClass", "e-btn");
                    // Cancel runs the same reset as the close icon. The mode returns to unprotect
                    // and both text fields are cleared.
                    footerBuilder.AddComponentParameter(48, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseDialog));
                    footerBuilder.AddAttribute(49, "ChildContent", (RenderFragment)(buttonBuilder =>
                    {
                        buttonBuilder.AddContent(50, _parent!.Localizer.GetText(SpreadsheetLocaleKeys.Cancel));
                    }));
                    footerBuilder.CloseComponent();
                    footerBuilder.CloseElement();
                }));
                dialogBuilder.CloseComponent();
                dialogBuilder.OpenComponent<DialogEvents>(52);
                // EventCallback.Factory accepts the parameterless CloseDialog here, and the
                // BeforeCloseEventArgs is ignored. Every way of closing the SfDialog therefore
                // resets the mode and the fields.
                dialogBuilder.AddComponentParameter(53, "OnClose", EventCallback.Factory.Create<BeforeCloseEventArgs>(this, CloseDialog));
                dialogBuilder.CloseComponent();
            }));
            // Blazor stores the rendered SfDialog instance here after the render.
            builder.AddComponentReferenceCapture(54, value => { UnprotectWorkbookDialog = (SfDialog)value; });
            builder.CloseComponent();
        }

        /// <summary>
        /// Disposes the instance of SpreadsheetUnprotectWorkbookDialog.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the instance of SpreadsheetUnprotectWorkbookDialog.
        /// </summary>
        /// <param name="disposing">Specifies to dispose the component from resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing && this._parent != null)
            {
                // The removed delegates must match those added in OnInitialized, so the aggregator
                // no longer calls into this disposed component.
                this._parent.EventAggregator.Remove<object>("ShowUnprotectWorkbookDialog", this.ShowUnprotectWorkbookDialog);
                this._parent.EventAggregator.Remove<object>("ShowInvalidPassword", this.ShowInvalidPassword);
                // Nulling _parent makes a repeated Dispose skip this block. Clearing the strings
                // is why Password and PasswordError are declared nullable.
                this._parent = null;
                UnprotectWorkbookDialog = null;
                PasswordError = null;
                Password = null;
            }
        }
        #endregion
    }
}
