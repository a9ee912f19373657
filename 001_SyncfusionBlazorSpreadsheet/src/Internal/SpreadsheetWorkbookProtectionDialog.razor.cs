/*
 * Shows a modal dialog tied to the spreadsheet that takes a password twice and asks the parent's
 * protection controller to protect the workbook. The dialog opens through an event: OnInitialized
 * subscribes Show to the parent's event aggregator under "ShowWorkbookProtectionDialog", and
 * Dispose removes that same subscription. Show, CloseDialog and a successful ApplyProtection all
 * go through ResetDialog, so every session starts with empty inputs and no error text.
 * BuildRenderTree binds Password and ConfirmPassword two-way through SfTextBox callbacks and
 * renders PasswordError inline. Rendering reads the parent's ID and Localizer, so the cascading
 * Parent is used on every render.
 */
using System;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Popups;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// A component that represents the Spreadsheet workbook protection dialog.
    /// </summary>
    public class SpreadsheetWorkbookProtectionDialog : ComponentBase, IDisposable
    {
        #region Properties

        /// <summary>
        /// Gets or sets the parent spreadsheet component.
        /// </summary>
        [CascadingParameter]
        private SfSpreadsheet? Parent { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the dialog is visible.
        /// </summary>
        private bool isVisible { get; set; }

        /// <summary>
        /// Gets or sets the workbook protection dialog component.
        /// </summary>
        private SfDialog? WorkbookProtectionDialog { get; set; }

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        private string Password { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the confirmation password.
        /// </summary>
        private string ConfirmPassword { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the inline dialog validation message.
        /// </summary>
        private string PasswordError { get; set; } = string.Empty;
        #endregion

        #region Private Methods

        /// <summary>
        /// Shows the workbook protection dialog.
        /// </summary>
        /// <param name="args">The event arguments.</param>
        private void Show(object args)
        {
            // Visibility is set before the reset, so the next render opens the dialog with cleared
            // inputs; args is never read.
            isVisible = true;
            ResetDialog();
            // Show is called by the event aggregator rather than by a Blazor event handler, so it
            // does not get an automatic re-render; InvokeAsync dispatches StateHasChanged onto the
            // component's dispatcher.
            InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Resets inputs and inline validation messages.
        /// </summary>
        private void ResetDialog()
        {
            // All three values are cleared together, so a stale error never appears next to fresh,
            // empty inputs.
            Password = string.Empty;
            ConfirmPassword = string.Empty;
            PasswordError = string.Empty;
        }

        /// <summary>
        /// Closes the workbook protection dialog.
        /// </summary>
        private void CloseDialog()
        {
            // No StateHasChanged is needed here, because every caller runs inside an EventCallback
            // whose receiver is this component, and Blazor re-renders the receiver after the
            // handler returns.
            isVisible = false;
            ResetDialog();
        }

        /// <summary>
        /// Applies workbook protection.
        /// </summary>
        private void ApplyProtection()
        {
            // On a mismatch ValidatePasswords has already set PasswordError, so the re-render
            // after the click shows the message and keeps what was typed.
            if (!ValidatePasswords())
            {
                return;
            }

            try
            {
                // The dialog closes only when the controller returns true. On false it stays open
                // and shows no message, because validation left PasswordError empty; for example,
                // "abc" typed twice and rejected leaves both fields filled and no error line.
                if (Parent.ProtectionController.ApplyWorkbookProtection(Password))
                {
                    CloseDialog();
                }
            }
            catch (InvalidOperationException ex)
            {
                // Only InvalidOperationException is caught, and its message becomes the inline
                // error text; any other exception type propagates out of the click handler.
                PasswordError = ex.Message;
            }
        }

        /// <summary>
        /// Validates workbook protection password inputs.
        /// </summary>
        private bool ValidatePasswords()
        {
            // The error is cleared first, so an earlier mismatch message disappears once the two
            // entries agree.
            PasswordError = string.Empty;
            // The string != operator compares ordinally and is case-sensitive, so "Abc" and "abc"
            // fail. Two empty fields count as equal and reach the controller as an empty password.
            if (Password != ConfirmPassword)
            {
                PasswordError = Parent.Localizer.GetText(SpreadsheetLocaleKeys.PasswordMatch);
                return false;
            }

            return true;
        }
        #endregion

        #region Events

        /// <inheritdoc/>
        protected override void OnInitialized()
        {
            // Show is passed as a method group; Dispose passes the same method group to Remove,
            // and the two delegates compare equal, which lets the aggregator find and drop this
            // subscription.
            Parent?.EventAggregator.Add("ShowWorkbookProtectionDialog", Show);
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            // Standard dispose pattern: the real work happens in Dispose(bool), and finalization
            // is suppressed afterwards.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the event subscription and component references.
        /// </summary>
        /// <param name="disposing">Whether the method is called from <see cref="Dispose()"/>.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Parent is set to null below, so a second Dispose call, or a component that never
            // received a Parent, skips this block.
            if (disposing && Parent != null)
            {
                Parent.EventAggregator.Remove("ShowWorkbookProtectionDialog", Show);
                // Dropping the dialog and parent references keeps this instance from holding the
                // spreadsheet alive after disposal.
                WorkbookProtectionDialog = null;
                Parent = null;
            }
        }
        #endregion

        #region Rendering

        /// <inheritdoc/>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The sequence numbers are fixed literals, which Blazor's diffing needs; they must
            // stay the same on every render and not be computed.
            builder.OpenComponent<SfDialog>(0);
            // Target confines the modal to the spreadsheet's element, using the parent's ID as a
            // CSS id selector.
            builder.AddAttribute(1, "Target", "#" + Parent.ID);
            builder.AddAttribute(2, "Width", "323px");
            builder.AddAttribute(3, "IsModal", true);
            builder.AddAttribute(4, "ShowCloseIcon", true);
            builder.AddAttribute(5, "CssClass", "e-protectworkbook-dlg");
            builder.AddAttribute(6, "Visible", isVisible);
            // Together with Visible this forms a two-way binding: when SfDialog reports a
            // visibility change, isVisible follows it, so a later render does not reopen a dialog
            // that the dialog itself hid.
            builder.AddAttribute(7, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => isVisible = value));
            // The child content holds DialogTemplates for the header, content and footer, and
            // DialogEvents for the close hook.
            builder.AddAttribute(8, "ChildContent", (RenderFragment)(dialogBuilder =>
            {
                dialogBuilder.OpenComponent<DialogTemplates>(9);
                dialogBuilder.AddAttribute(10, "Header", (RenderFragment)(headerBuilder =>
                {
                    headerBuilder.OpenElement(11, "span");
                    headerBuilder.AddContent(12, Parent.Localizer.GetText(SpreadsheetLocaleKeys.Protectbook));
                    headerBuilder.CloseElement();
                }));
                dialogBuilder.AddAttribute(13, "Content", (RenderFragment)(contentBuilder =>
                {
                    contentBuilder.OpenElement(14, "div");
                    contentBuilder.AddAttribute(15, "class", "e-password-dialog");

                    contentBuilder.OpenElement(16, "div");
                    contentBuilder.AddAttribute(17, "class", "e-password-content");
                    contentBuilder.OpenElement(18, "label");
                    contentBuilder.AddAttribute(19, "class", "e-header");
                    // The for value matches the text box ID below, so clicking the label focuses
                    // that input.
                    contentBuilder.AddAttribute(20, "for", "workbook-protection-password");
                    contentBuilder.AddContent(21, Parent.Localizer.GetText(SpreadsheetLocaleKeys.Password));
                    contentBuilder.CloseElement();
                    contentBuilder.OpenComponent<SfTextBox>(23);
                    contentBuilder.AddAttribute(24, "ID", "workbook-protection-password");
                    contentBuilder.AddAttribute(25, "Type", InputType.Password);
                    contentBuilder.AddAttribute(26, "Placeholder", Parent.Localizer.GetText(SpreadsheetLocaleKeys.EnterPassword));
                    // Value, ValueChanged and ValueExpression together are the form that
                    // @bind-Value expands to; ValueExpression tells the text box which property it
                    // is bound to.
                    contentBuilder.AddAttribute(27, "Value", Password);
                    contentBuilder.AddAttribute(28, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Password = value));
                    contentBuilder.AddAttribute(29, "ValueExpression", (Expression<Func<string>>)(() => Password));
                    contentBuilder.CloseComponent();
                    contentBuilder.CloseElement();

                    contentBuilder.OpenElement(31, "div");
                    contentBuilder.AddAttribute(32, "class", "e-password-content");
                    contentBuilder.OpenElement(33, "label");
                    contentBuilder.AddAttribute(34, "class", "e-header");
                    contentBuilder.AddAttribute(35, "for", "workbook-protection-confirm-password");
                    contentBuilder.AddContent(36, Parent.Localizer.GetText(SpreadsheetLocaleKeys.ConfirmPassword));
                    contentBuilder.CloseElement();
                    contentBuilder.OpenComponent<SfTextBox>(38);
                    contentBuilder.AddAttribute(39, "ID", "workbook-protection-confirm-password");
                    contentBuilder.AddAttribute(40, "Type", InputType.Password);
                    contentBuilder.AddAttribute(41, "Placeholder", Parent.Localizer.GetText(SpreadsheetLocaleKeys.ConfirmPassword));
                    // The second field uses the same binding pattern, writing into
                    // ConfirmPassword, which ValidatePasswords compares with Password.
                    contentBuilder.AddAttribute(42, "Value", ConfirmPassword);
                    contentBuilder.AddAttribute(43, "ValueChanged", EventCallback.Factory.Create<string>(this, value => ConfirmPassword = value));
                    contentBuilder.AddAttribute(44, "ValueExpression", (Expression<Func<string>>)(() => ConfirmPassword));
                    contentBuilder.CloseComponent();
                    contentBuilder.CloseElement();

                    // The error element is rendered only while a message exists, so the layout has
                    // no empty error row.
                    if (!string.IsNullOrEmpty(PasswordError))
                    {
                        contentBuilder.OpenElement(45, "div");
                        contentBuilder.AddAttribute(46, "class", "e-protection-error-message");
                        contentBuilder.AddContent(47, PasswordError);
                        contentBuilder.CloseElement();
                    }

                    contentBuilder.CloseElement();
                }));
                dialogBuilder.AddAttribute(48, "FooterTemplate", (RenderFragment)(footerBuilder =>
                {
                    footerBuilder.OpenComponent<SfButton>(49);
                    footerBuilder.AddAttribute(50, "CssClass", "e-protectworkbook-dlg e-btn e-primary");
                    // An EventCallback with this as receiver re-renders the dialog after
                    // ApplyProtection returns, which shows either the new error or the closed
                    // state.
                    footerBuilder.AddAttribute(51, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ApplyProtection));
                    footerBuilder.AddAttribute(52, "ChildContent", (RenderFragment)(buttonBuilder =>
                    {
                        buttonBuilder.AddContent(53, Parent.Localizer.GetText(SpreadsheetLocaleKeys.OkButton));
                    }));
                    footerBuilder.CloseComponent();

                    footerBuilder.OpenComponent<SfButton>(55);
                    footerBuilder.AddAttribute(56, "CssClass", "e-protectworkbook-dlg e-btn");
                    // Cancel takes the same path as a successful apply, so inputs are cleared
                    // without protecting the workbook.
                    footerBuilder.AddAttribute(57, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseDialog));
                    footerBuilder.AddAttribute(58, "ChildContent", (RenderFragment)(buttonBuilder =>
                    {
                        buttonBuilder.AddContent(59, Parent.Localizer.GetText(SpreadsheetLocaleKeys.Cancel));
                    }));
                    footerBuilder.CloseComponent();
                }));
                dialogBuilder.CloseComponent();

                dialogBuilder.OpenComponent<DialogEvents>(61);
                // OnClose also calls CloseDialog, so a close that SfDialog handles itself clears
                // the inputs and sets isVisible false.
                dialogBuilder.AddAttribute(62, "OnClose", EventCallback.Factory.Create<BeforeCloseEventArgs>(this, CloseDialog));
                dialogBuilder.CloseComponent();
            }));
            // The captured SfDialog instance is replaced on each capture and set to null in
            // Dispose.
            builder.AddComponentReferenceCapture(63, reference => WorkbookProtectionDialog = (SfDialog)reference);
            builder.CloseComponent();
        }
        #endregion
    }
}
