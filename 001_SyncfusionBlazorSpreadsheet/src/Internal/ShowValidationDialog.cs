/*
 * Shows one modal spreadsheet dialog at a time and runs the follow-up for the answer the user
 * picks. Other parts of the spreadsheet raise the "ShowValidationDialog" or
 * "ShowMcpConfirmationDialog" events on the parent's event aggregator. InvokeStateChange and
 * InvokeMcpConfirmation turn the payload into shared state: action, sheetIndex, userCredentials,
 * mcpPrompt and mcpApprovalCallback, and they set showDialog. BuildRenderTree picks the header,
 * message and buttons by comparing action with literal keys or localized texts. Every button, the
 * close icon and Escape end in CloseDialog, which dispatches on the chosen action string to the
 * parent's controllers and then clears the shared state so the next render draws nothing.
 */
namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    #region Namespaces

    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Forms;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.AspNetCore.Components.Web;
    using Microsoft.AspNetCore.Components.Web.Virtualization;
    using Syncfusion.Blazor.Popups;
    using Syncfusion.Blazor.Buttons;
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Diagnostics.Metrics;
    using System.Linq.Expressions;
    using static System.Runtime.InteropServices.JavaScript.JSType;
    using System.Threading.Channels;
    using System.Threading.Tasks;
    using Syncfusion.Blazor.Inputs;
    using System.Collections.Generic;
    using System.Linq;
    using Microsoft.JSInterop;
    using Syncfusion.Blazor.Internal;
    #endregion
    /// <summary>
    /// Represents an internal Blazor component that renders a dialog to display validation messages.
    /// </summary>
    public class ShowValidationDialog : ComponentBase, IDisposable
    {
        /// <summary>
        /// Supplied by the enclosing spreadsheet. OnInitialized dereferences it without a check, so
        /// the component only works when rendered inside SfSpreadsheet. Dispose sets it back to
        /// null.
        /// </summary>
        [CascadingParameter]
        private SfSpreadsheet? Parent { get; set; }

        /// <summary>
        /// Copied from the parent during initialization. The footer buttons read this field
        /// directly, while the header and body texts go through Parent.Localizer.
        /// </summary>
        private ISyncfusionStringLocalizer? Localizer;
        /// <summary>
        /// Gates the whole render. When it is false, BuildRenderTree emits nothing, so hiding the
        /// dialog means clearing this flag and re-rendering rather than closing the SfDialog.
        /// </summary>
        private bool showDialog { get; set; }
        /// <summary>
        /// Index of the sheet to delete. Only the Tuple&lt;int, string&gt; payload sets it, and it
        /// is passed to HandleValidationAction when Delete is confirmed. The other payload shapes
        /// reset it to null.
        /// </summary>
        private int? sheetIndex { get; set; }
        /// <summary>
        /// Holds the third item of the Tuple&lt;bool, string, string&gt; payload. It is forwarded
        /// to OpenWorkBookByMemoryStream when a size-limit warning is accepted. For CorruptedFile
        /// it is also shown as the message text in the dialog body.
        /// </summary>
        private string userCredentials { get; set; }
        /// <summary>
        /// Gets or sets the action of the validation dialog.
        /// </summary>
        private string action { get; set; }

        /// <summary>
        /// Represents a method that is called during initialization of a component.
        /// </summary>
        protected override void OnInitialized()
        {
            // Both handlers are removed in Dispose under the same event names, so the two
            // registrations and removals must stay paired.
            Parent!.EventAggregator.Add("ShowValidationDialog", InvokeStateChange);
            Parent!.EventAggregator.Add("ShowMcpConfirmationDialog", InvokeMcpConfirmation);
            // Cached once here. If the parent's localizer were replaced later, the footer would
            // still use this copy, while other texts read Parent.Localizer on each render.
            this.Localizer = Parent.Localizer;
        }

        /// <summary>
        /// Determines if the current dialog action is a Data Validation dialog.
        /// </summary>
        /// <returns>True if the action is MultipleDataValidation, ExtendDataValidation, or EditValidationError; otherwise false.</returns>
        private bool IsDataValidationDialog()
        {
            // Besides the MCP prompt, these three actions get a fixed width instead of "auto" in
            // BuildRenderTree.
            return action == "MultipleDataValidation" || action == "ExtendDataValidation" || action == "EditValidationError";
        }

        /// <summary>
        /// Determines if the current dialog is an MCP confirmation dialog requesting user consent before external LLM processing.
        /// </summary>
        /// <returns>True if the action is MCPConfirmation; otherwise false.</returns>
        private bool IsMcpConfirmationDialog()
        {
            // Used together with IsDataValidationDialog to choose the fixed dialog width.
            return action == "MCPConfirmation";
        }

        /// <summary>
        /// Gets or sets the callback invoked with the user's decision for the MCP confirmation dialog.
        /// </summary>
        private Action<bool>? mcpApprovalCallback { get; set; }

        /// <summary>
        /// Asynchronously closes the dialog and handles the specified dialog action.
        /// </summary>
        /// <param name="dialogAction">The action to perform when closing the dialog. If null, the dialog is dismissed.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        private async Task CloseDialog(string? dialogAction = null)
        {
            // The New action is stored as the localized text itself, so it matches only when the
            // sender passed exactly what the current localizer returns for
            // SpreadsheetLocaleKeys.New. A dismiss or a plain Cancel arrives as null, so none of
            // the first three branches run and the final else applies.
            if (dialogAction != null && dialogAction == Parent!.Localizer.GetText(SpreadsheetLocaleKeys.New))
            {
                await Parent!.PopupController.CreateNewWorkBook();
            }
            else if (dialogAction != null && dialogAction == "Delete")
            {
                // sheetIndex was captured from the Tuple<int, string> payload. For example, a
                // payload of (2, "Delete") followed by OK calls HandleValidationAction("Delete",
                // 2).
                await Parent!.PopupController.HandleValidationAction(dialogAction, sheetIndex);
            }
            else if (dialogAction == "DataLimitExceed" || dialogAction == "FileLimitExceed")
            {
                // Example: after a payload of (true, "FileLimitExceed", c), OK calls
                // CloseDialog("FileLimitExceed"). That reopens the workbook from the parent's
                // pending stream, passing true and c. If no stream is pending, OK only closes the
                // dialog.
                if (Parent!.PendingOpenStream != null)
                {
                    await Parent!.FileHandlingController.OpenWorkBookByMemoryStream(Parent!.PendingOpenStream, true, userCredentials);
                }
            }
            else
            {
                // Every other answer drops the pending stream, including Cancel on a size warning
                // (which arrives as null) and OK on purely informational messages. A later OK on a
                // size warning then finds nothing to open.
                if (Parent!.PendingOpenStream != null)
                {
                    Parent!.PendingOpenStream = null;
                }
            }
            // This check is separate from the chain above. Merge actions are also stored as
            // localized texts, and confirming one calls UpdateMergeCell with that same text and a
            // null second argument.
            if (dialogAction == Parent!.Localizer.GetText(SpreadsheetLocaleKeys.MergeCenter) || dialogAction == Parent!.Localizer.GetText(SpreadsheetLocaleKeys.MergeAcross) || dialogAction == Parent!.Localizer.GetText(SpreadsheetLocaleKeys.MergeCells))
            {
                await Parent!.MergeCellController.UpdateMergeCell(dialogAction, null);
            }
            if (dialogAction == "MergeAutofill")
            {
                // Confirming the merge-autofill warning collapses the selection to the active
                // cell. It then raises ContentStateChange with the active sheet's name.
                Parent!.GetActiveSheet()!.SelectedRange = Parent.GetActiveSheet()!.ActiveCell;
                Parent.EventAggregator.Notify("ContentStateChange", Parent.GetActiveSheet()!.Name);
            }

            // The data-validation answers reopen the validation dialog on the current selection,
            // and only the second argument differs. MultipleDataValidation OK and
            // ExtendDataValidation No pass true, while ExtendDataValidation Yes passes false.
            // Nothing happens when the parent has no DataValidationDialog.
            if (dialogAction == "MultipleDataValidation")
            {
                string dvDialogRangeAddress = Parent!.GetActiveSheet()!.SelectedRange;
                if (Parent!.DataValidationDialog != null)
                {
                    Parent.DataValidationDialog.OpenDialog(dvDialogRangeAddress, true);
                }
            }
            else if (dialogAction == "ExtendDataValidation_Yes")
            {
                string dvDialogRangeAddress = Parent!.GetActiveSheet()!.SelectedRange;
                if (Parent!.DataValidationDialog != null)
                {
                    Parent.DataValidationDialog.OpenDialog(dvDialogRangeAddress, false);
                }
            }
            else if (dialogAction == "ExtendDataValidation_No")
            {
                string dvDialogRangeAddress = Parent!.GetActiveSheet()!.SelectedRange;
                if (Parent!.DataValidationDialog != null)
                {
                    Parent.DataValidationDialog.OpenDialog(dvDialogRangeAddress, true);
                }
            }
            else if (dialogAction == "EditValidationError_Retry")
            {
                // Retry is awaited because the edit controller returns a task for it, while Cancel
                // is a plain call. Closing the error dialog with the icon or Escape also lands
                // here as Retry, through the OnClose handler.
                await Parent!.EditController.HandleEditValidationRetry();
            }
            else if (dialogAction == "EditValidationError_Cancel")
            {
                Parent!.EditController.HandleEditValidationCancel();
            }
            else if (dialogAction == "MCPConfirmation_Yes")
            {
                // The MCP callback receives true only from the OK button of the MCP dialog.
                mcpApprovalCallback?.Invoke(true);
            }
            else if (dialogAction == "MCPConfirmation_No" || dialogAction == null)
            {
                // A null dialogAction also counts as a refusal, so dismissing the MCP dialog with
                // the icon or Escape reports false. When no callback is stored, the
                // null-conditional call does nothing.
                mcpApprovalCallback?.Invoke(false);
            }

            // This reset runs on every path, and the callback is cleared right after its single
            // invocation above, so one prompt is answered at most once here. Clearing action also
            // makes IsDataValidationDialog and IsMcpConfirmationDialog false for the next render.
            mcpPrompt = string.Empty;
            mcpApprovalCallback = null;
            this.action = "";
            // No StateHasChanged is needed here. Every caller is an EventCallback created with
            // this component as its receiver, and Blazor re-renders the receiver after the
            // handler's task completes, which removes the dialog.
            this.showDialog = false;
        }

        /// <summary>
        /// Handles the MCP confirmation dialog request; displays the user confirmation dialog.
        /// </summary>
        /// <param name="args">Tuple of prompt string and approval callback.</param>
        internal virtual void InvokeMcpConfirmation(object args)
        {
            // Only a ValueTuple of a string and an Action<bool> is accepted. Any other shape is
            // ignored without a re-render, and the current dialog state stays as it was.
            if (args is ValueTuple<string, Action<bool>> confirmationArgs)
            {
                // The prompt becomes the dialog body. The callback waits until CloseDialog or
                // Dispose supplies the user's answer.
                mcpPrompt = confirmationArgs.Item1;
                mcpApprovalCallback = confirmationArgs.Item2;
                this.action = "MCPConfirmation";
                // Cleared for the same reason as in the non-delete payloads, so no delete index is
                // left over from an earlier dialog.
                this.sheetIndex = null;
                this.showDialog = true;
                // StateHasChanged is marshalled through InvokeAsync so it runs on the renderer's
                // dispatcher even when the event is raised from elsewhere. The returned task is
                // not awaited.
                InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Invokes a state change in the dialog based on the provided arguments.
        /// </summary>
        /// <param name="args">The arguments that determine how to modify the dialog state.</param>
        internal virtual void InvokeStateChange(object? args)
        {
            // Three payload shapes are recognised, and tuples are matched by their exact type. A
            // ValueTuple, or a Tuple with other item types, falls through and only triggers a
            // re-render with the previous state.
            if (args is Tuple<int, string> DeleteArgs)
            {
                int index = DeleteArgs.Item1;
                string deleteaction = DeleteArgs.Item2;
                // With an empty or null action string, action and sheetIndex keep their current
                // values, yet the dialog is still shown.
                if (!string.IsNullOrEmpty(deleteaction))
                {
                    this.action = deleteaction;
                    this.sheetIndex = index;
                }
                this.showDialog = true;
            }
            else if (args is Tuple<bool, string> DialogArgs)
            {
                // The bool item is never read. Only the action key is used, and the sheet index is
                // reset.
                action = DialogArgs.Item2;
                sheetIndex = null;
                showDialog = true;
            }
            else if (args is Tuple<bool, string, string> OpenArgs)
            {
                // Same as the two-item form, plus the credentials string. The size-limit follow-up
                // and the CorruptedFile body read userCredentials, so those actions rely on this
                // shape to carry it.
                action = OpenArgs.Item2;
                sheetIndex = null;
                showDialog = true;
                userCredentials = OpenArgs.Item3;
            }
            // Runs for every payload, including shapes that were not recognised.
            InvokeAsync(StateHasChanged);
        }

        #region Dispose
        /// <summary>
        /// Disposes of the current instance and suppresses finalization.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the unmanaged resources used by the instance and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">
        /// A boolean value indicating whether the method is being called from an explicit dispose call (true)
        /// or from a finalizer (false).
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Parent is null-checked here because an earlier call to Dispose will already have
                // cleared it.
                Parent?.EventAggregator.Remove("ShowValidationDialog", InvokeStateChange);
                Parent?.EventAggregator.Remove("ShowMcpConfirmationDialog", InvokeMcpConfirmation);
                // A pending MCP request is answered with false when the component is disposed
                // before the user chooses.
                mcpApprovalCallback?.Invoke(false);
                Parent = null;
                Localizer = null;
            }
        }
        #endregion

        /// <summary>
        /// Body text of the MCP dialog. It is set from the payload's first item and emptied on
        /// every close.
        /// </summary>
        private string mcpPrompt { get; set; } = string.Empty;

        /// <summary>
        /// Renders the component tree for the data validation dialog UI, including dialog styling, localization,
        /// header/content templates, and action buttons based on the current dialog action.
        /// </summary>
        /// <param name="__builder">The RenderTreeBuilder used to construct the component markup.</param>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // When showDialog is false nothing is emitted, which removes the SfDialog from the
            // tree. The dialog's visibility is never toggled through SfDialog itself.
            if (showDialog)
            {
                // Blazor's diffing uses these literal sequence numbers to match frames across
                // renders. Each is distinct in this method, so new branches should take numbers
                // not already used.
                __builder.OpenComponent<SfDialog>(0);
                __builder.AddComponentParameter(1, "CssClass", "e-dlg-modal");
                __builder.AddComponentParameter(2, "ShowCloseIcon", true);
                __builder.AddComponentParameter(3, "AllowDragging", true);
                __builder.AddComponentParameter(4, "IsModal", true);
                __builder.AddComponentParameter(5, "CloseOnEscape", true);
                // Places the dialog and its modal overlay within the element whose id is the
                // spreadsheet's ID.
                __builder.AddComponentParameter(6, "Target", "#" + Parent!.ID);
                // Data-validation and MCP dialogs get a fixed width: 400px in device mode and
                // 350px otherwise. Every other message sizes itself with "auto".
                __builder.AddComponentParameter(7, "Width", IsMcpConfirmationDialog() || IsDataValidationDialog() ? (Parent!.IsDeviceMode ? "400px" : "350px" ) : "auto");
                __builder.AddComponentParameter(8, "EnableRtl", Parent!.EnableRtl);
                __builder.AddAttribute(9, "ChildContent", (RenderFragment)((__builder2) => {
                    __builder2.OpenComponent<DialogAnimationSettings>(10);
                    __builder2.AddComponentParameter(11, "Effect", DialogEffect.Zoom);
                    __builder2.CloseComponent();
                    __builder2.AddMarkupContent(12, "\r\n        ");
                    __builder2.OpenComponent<DialogEvents>(13);
                    // Cancelling the close event stops SfDialog from hiding itself. CloseDialog
                    // then hides it by clearing showDialog, so the icon, Escape and the buttons
                    // all share one path.
                    __builder2.AddComponentParameter(14, "OnClose", EventCallback.Factory.Create<BeforeCloseEventArgs>(this, async (BeforeCloseEventArgs args) => {
                        args.Cancel = true;
                        // Dismissing a validation error counts as Retry, so the edit controller
                        // always receives an outcome. Other dialogs are dismissed with null, which
                        // discards a pending stream and answers an MCP prompt with false.
                        if (action == "EditValidationError")
                        {
                            await CloseDialog("EditValidationError_Retry");
                        }
                        else
                        {
                            await CloseDialog();
                        }
                    }));
                    __builder2.CloseComponent();
                    __builder2.AddMarkupContent(15, "\r\n        ");
                    __builder2.OpenComponent<DialogTemplates>(16);
                    __builder2.AddAttribute(17, "Header", (RenderFragment)((__builder3) => {
                        // Only sheet deletion has its own title. Every other action uses the
                        // generic spreadsheet title.
                        if (action == "Delete")
                        {
                            __builder3.OpenElement(18, "div");
                            __builder3.AddContent(19, this.Parent!.Localizer.GetText(SpreadsheetLocaleKeys.DeleteSheet));
                            __builder3.CloseElement();
                        }
                        else
                        {
                            __builder3.OpenElement(20, "div");
                            __builder3.AddContent(21, this.Parent!.Localizer.GetText(SpreadsheetLocaleKeys.Spreadsheet));
                            __builder3.CloseElement();
                        }
                    }));
                    // The body is one outer div, and its content comes from the first branch whose
                    // action matches. An action with no branch leaves the div empty while still
                    // showing the footer.
                    __builder2.AddAttribute(22, "Content", (RenderFragment)((__builder3) => {
                        __builder3.OpenElement(23, "div");
                        if (action == "Clipboard")
                        {
                            __builder3.AddContent(24, this.Parent!.Localizer.GetText(SpreadsheetLocaleKeys.CopyCut));
                        }
                        else if (action == this.Parent!.Localizer.GetText(SpreadsheetLocaleKeys.New))
                        {
                            __builder3.AddContent(25, this.Parent!.Localizer.GetText(SpreadsheetLocaleKeys.WorkBook));
                        }
                        else if (action == "Delete")
                        {
                            // The delete warning pairs a small warning icon with the localized
                            // DeleteWarning text inside an e-delete-dialog span.
                            __builder3.OpenElement(26, "span");
                            __builder3.AddAttribute(27, "class", "e-delete-dialog");
                            __builder3.OpenComponent<SfIcon>(28);
                            __builder3.AddComponentParameter(29, "Name", IconName.Warning);
                            __builder3.AddComponentParameter(30, "Size", IconSize.Small);
                            __builder3.CloseComponent();
                            __builder3.OpenElement(31, "span");
                            __builder3.AddAttribute(32, "class", "e-spreadsheet-delete-warning");
                            __builder3.AddContent(33, this.Parent!.Localizer.GetText(SpreadsheetLocaleKeys.DeleteWarning));
                            __builder3.CloseElement();
                            __builder3.CloseElement();
                        }
                        else if (action == "InvalidName")
                        {
                            // An invalid name shows a syntax message followed by a bulleted list
                            // of the three localized naming rules.
                            __builder3.OpenElement(34, "div");
                            __builder3.OpenElement(35, "div");
                            __builder3.AddAttribute(36, "class", "syntax-error-message");
                            __builder3.AddContent(37, this.Parent!.Localizer.GetText(SpreadsheetLocaleKeys.InvalidNameSyntax));
                            __builder3.CloseElement();
                            __builder3.AddMarkupContent(38, "\r\n                            ");
                            __builder3.OpenElement(39, "div");
                            __builder3.AddAttribute(40, "class", "syntax-rules");
                            __builder3.OpenElement(41, "ul");
                            __builder3.OpenElement(42, "li");
                            __builder3.AddContent(43, this.Parent!.Localizer.GetText(SpreadsheetLocaleKeys.InvalidNameRule1));
                            __builder3.CloseElement();
                            __builder3.AddMarkupContent(44, "\r\n                                    ");
                            __builder3.OpenElement(45, "li");
                            __builder3.AddContent(46, this.Parent!.Localizer.GetText(SpreadsheetLocaleKeys.InvalidNameRule2));
                            __builder3.CloseElement();
                            __builder3.AddMarkupContent(47, "\r\n                                    ");
                            __builder3.OpenElement(48, "li");
                            __builder3.AddContent(49, this.Parent!.Localizer.GetText(SpreadsheetLocaleKeys.InvalidNameRule3));
                            __builder3.CloseElement();
                            __builder3.CloseElement();
                            __builder3.CloseElement();
                            __builder3.CloseElement();
                        }
                        else if (action == "NameExists")
                        {
                            // NameExists, RangeNotFound, NoDataInRange and CellReference show only
                            // their localized text, with no icon or wrapper span.
                            __builder3.AddContent(50, this.Parent!.Localizer.GetText(SpreadsheetLocaleKeys.NameExists));
                        }
                        else if (action == "RangeNotFound")
                        {
                            __builder3.AddContent(51, this.Parent!.Localizer.GetText(SpreadsheetLocaleKeys.RangeNotFound));
                        }
                        else if (action == "NoDataInRange")
                        {
                            __builder3.AddContent(52, this.Parent!.Localizer.GetText(SpreadsheetLocaleKeys.NoDataInRange));
                        }
                        else if (action == "CellReference")
                        {
                            __builder3.AddContent(53, this.Parent!.Localizer.GetText(SpreadsheetLocaleKeys.CellReference));
                        } 
                        else if (action == "ProtectionError")
                        {
                            // From here on most warnings share one layout: a small warning icon
                            // followed by the message in an e-warning-note span inside
                            // e-warning-content.
                            __builder3.OpenElement(54, "span");
                            __builder3.AddAttribute(55, "class", "e-warning-content");
                            __builder3.OpenComponent<SfIcon>(56);
                            __builder3.AddComponentParameter(57, "Name", IconName.Warning);
                            __builder3.AddComponentParameter(58, "Size", IconSize.Small);
                            __builder3.CloseComponent();
                            __builder3.OpenElement(59, "span");
                            __builder3.AddAttribute(60, "class", "e-warning-note");
                            __builder3.AddContent(61, this.Parent!.Localizer.GetText(SpreadsheetLocaleKeys.ProtectError));
                            __builder3.CloseElement();
                            __builder3.CloseElement();
                        }
                        else if (action == "Filter")
                        {
                            __builder3.OpenElement(62, "span");
                            __builder3.AddAttribute(63, "class", "e-warning-content");
                            __builder3.OpenComponent<SfIcon>(64);
                            __builder3.AddComponentParameter(65, "Name", IconName.Warning);
                            __builder3.AddComponentParameter(66, "Size", IconSize.Small);
                            __builder3.CloseComponent();
                            __builder3.OpenElement(67, "span");
                            __builder3.AddAttribute(68, "class", "e-warning-note");
                            __builder3.AddContent(69, this.Parent!.Localizer.GetText(SpreadsheetLocaleKeys.MultiRange));
                            // The filter warning places two localized sentences in the same note,
                            // separated by a line break.
                            __builder3.AddMarkupContent(70, "\r\n                                <br>\r\n                                ");
                            __builder3.AddContent(71, this.Parent!.Localizer.GetText(SpreadsheetLocaleKeys.SingleRange));
                            __builder3.CloseElement();
                            __builder3.CloseElement();
                        }
                        else if (action == "FilterRange")
                        {
                            __builder3.OpenElement(72, "span");
                            __builder3.AddAttribute(73, "class", "e-warning-content");
                            __builder3.OpenComponent<SfIcon>(74);
                            __builder3.AddComponentParameter(75, "Name", IconName.Warning);
                            __builder3.AddComponentParameter(76, "Size", IconSize.Small);
                            __builder3.CloseComponent();
                            __builder3.OpenElement(77, "span");
                            __builder3.AddAttribute(78, "class", "e-warning-note");
                            __builder3.AddContent(79, this.Parent!.Localizer.GetText(SpreadsheetLocaleKeys.SelectedRange));
                            __builder3.CloseElement();
                            __builder3.CloseElement();
                        }
                        else if (action == "DataLimitExceed")
                        {
                            __builder3.OpenElement(80, "span");
                            __builder3.AddAttribute(81, "class", "e-warning-content");
                            __builder3.OpenComponent<SfIcon>(82);
                            __builder3.AddComponentParameter(83, "Name", IconName.Warning);
                            __builder3.AddComponentParameter(84, "Size", IconSize.Small);
                            __builder3.CloseComponent();
                            __builder3.OpenElement(85, "span");
                            __builder3.AddAttribute(86, "class", "e-warning-note");
                            __builder3.AddContent(87, this.Parent!.Localizer.GetText(SpreadsheetLocaleKeys.DataLimitExceed));
                            __builder3.CloseElement();
                            __builder3.CloseElement();
                        }
                        else if (action == "FileLimitExceed")
                        {
                            __builder3.OpenElement(88, "span");
                            __builder3.AddAttribute(89, "class", "e-warning-content");
                            __builder3.OpenComponent<SfIcon>(90);
                            __builder3.AddComponentParameter(91, "Name", IconName.Warning);
                            __builder3.AddComponentParameter(92, "Size", IconSize.Small);
                            __builder3.CloseComponent();
                            __builder3.OpenElement(93, "span");
                            __builder3.AddAttribute(94, "class", "e-warning-note");
                            __builder3.AddContent(95, this.Parent!.Localizer.GetText(SpreadsheetLocaleKeys.FileLimitExceed));
                            __builder3.CloseElement();
                            __builder3.CloseElement();
                        }
                        else if (action == "UnsupportedFile")
                        {
                            __builder3.OpenElement(96, "span");
                            __builder3.AddAttribute(97, "class", "e-warning-content");
                            __builder3.OpenComponent<SfIcon>(98);
                            __builder3.AddComponentParameter(99, "Name", IconName.Warning);
                            __builder3.AddComponentParameter(100, "Size", IconSize.Small);
                            __builder3.CloseComponent();
                            __builder3.OpenElement(101, "span");
                            __builder3.AddAttribute(102, "class", "e-warning-note");
                            __builder3.AddContent(103, this.Parent!.Localizer.GetText(SpreadsheetLocaleKeys.UnsupportedFile));
                            __builder3.CloseElement();
                            __builder3.CloseElement();
                        }
                        else if (action == "CorruptedFile")
                        {
                            __builder3.OpenElement(104, "span");
                            __builder3.AddAttribute(105, "class", "e-warning-content");
                            __builder3.OpenComponent<SfIcon>(106);
                            __builder3.AddComponentParameter(107, "Name", IconName.Warning);
                            __builder3.AddComponentParameter(108, "Size", IconSize.Small);
                            __builder3.CloseComponent();
                            __builder3.OpenElement(109, "span");
                            __builder3.AddAttribute(110, "class", "e-warning-note");
                            // The corrupted-file message is not localized here. The stored third
                            // payload item is shown as it is.
                            __builder3.AddContent(111, userCredentials);
                            __builder3.CloseElement();
                            __builder3.CloseElement();
                        }
                        else if (action == "CircularReference")
                        {
                            __builder3.OpenElement(112, "span");
                            __builder3.AddAttribute(113, "class", "e-warning-content");
                            __builder3.OpenComponent<SfIcon>(114);
                            __builder3.AddComponentParameter(115, "Name", IconName.Warning);
                            __builder3.AddComponentParameter(116, "Size", IconSize.Small);
                            __builder3.CloseComponent();
                            __builder3.OpenElement(117, "span");
                            __builder3.AddAttribute(118, "class", "e-warning-note");
                            __builder3.AddContent(119, this.Parent!.Localizer.GetText(SpreadsheetLocaleKeys.CircularReference));
                            __builder3.CloseElement();
                            __builder3.CloseElement();
                        }
                        else if (action == this.Parent!.Localizer.GetText(SpreadsheetLocaleKeys.MergeCenter) || action == this.Parent!.Localizer.GetText(SpreadsheetLocaleKeys.MergeAcross) || action == this.Parent!.Localizer.GetText(SpreadsheetLocaleKeys.MergeCells))
                        {
                            __builder3.OpenElement(120, "span");
                            __builder3.AddAttribute(121, "class", "e-warning-content");
                            __builder3.OpenComponent<SfIcon>(122);
                            __builder3.AddComponentParameter(123, "Name", IconName.Warning);
                            __builder3.AddComponentParameter(124, "Size", IconSize.Small);
                            __builder3.CloseComponent();
                            __builder3.OpenElement(125, "span");
                            __builder3.AddAttribute(126, "class", "e-warning-note");
                            __builder3.AddContent(127, this.Parent!.Localizer.GetText(SpreadsheetLocaleKeys.MergeCellDialog));
                            __builder3.CloseElement();
                            __builder3.CloseElement();
                        }
                        else if (action == "MergeCellSort" || action == "MergeAutofill")
                        {
                            __builder3.OpenElement(128, "span");
                            __builder3.AddAttribute(129, "class", "e-warning-content");
                            __builder3.OpenComponent<SfIcon>(130);
                            __builder3.AddComponentParameter(131, "Name", IconName.Warning);
                            __builder3.AddComponentParameter(132, "Size", IconSize.Small);
                            __builder3.CloseComponent();
                            __builder3.OpenElement(133, "span");
                            __builder3.AddAttribute(134, "class", "e-warning-note");
                            __builder3.AddContent(135, this.Parent!.Localizer.GetText(SpreadsheetLocaleKeys.MergeCellSize));
                            __builder3.CloseElement();
                            __builder3.CloseElement();
                        }
                        else if (action == "MultipleDataValidation")
                        {
                            // The three data-validation messages use the same wrapper spans but
                            // omit the warning icon.
                            __builder3.OpenElement(136, "span");
                            __builder3.AddAttribute(137, "class", "e-warning-content");
                            __builder3.OpenElement(138, "span");
                            __builder3.AddAttribute(139, "class", "e-warning-note");
                            __builder3.AddContent(140, this.Parent!.Localizer.GetText(SpreadsheetLocaleKeys.MultipleValidationWarning));
                            __builder3.CloseElement();
                            __builder3.CloseElement();
                        }
                        else if (action == "ExtendDataValidation")
                        {
                            __builder3.OpenElement(141, "span");
                            __builder3.AddAttribute(142, "class", "e-warning-content");
                            __builder3.OpenElement(143, "span");
                            __builder3.AddAttribute(144, "class", "e-warning-note");
                            __builder3.AddContent(145, this.Parent!.Localizer.GetText(SpreadsheetLocaleKeys.ExtendValidationWarning));
                            __builder3.CloseElement();
                            __builder3.CloseElement();
                        }
                        else if (action == "EditValidationError")
                        {
                            __builder3.OpenElement(146, "span");
                            __builder3.AddAttribute(147, "class", "e-warning-content");
                            __builder3.OpenElement(148, "span");
                            __builder3.AddAttribute(149, "class", "e-warning-note");
                            __builder3.AddContent(150, this.Parent!.Localizer.GetText(SpreadsheetLocaleKeys.EditValidationError));
                            __builder3.CloseElement();
                            __builder3.CloseElement();
                        }
                        else if (action == "MCPConfirmation")
                        {
                            __builder3.OpenElement(151, "span");
                            __builder3.AddAttribute(152, "class", "e-warning-content");
                            __builder3.OpenElement(153, "span");
                            __builder3.AddAttribute(154, "class", "e-warning-note");
                            __builder3.AddContent(155, mcpPrompt);
                            __builder3.CloseElement();
                            __builder3.CloseElement();
                        }
                        // Closes the outer div opened before the branch chain, so it must stay
                        // after every branch.
                        __builder3.CloseElement();
                    }));
                    // Footer buttons are also chosen by action. Each button sends its own key to
                    // CloseDialog, which is how CloseDialog tells Yes, No and Retry apart for the
                    // same dialog.
                    __builder2.AddAttribute(156, "FooterTemplate", (RenderFragment)((__builder3) => {
                        // Offers three answers. Yes and No both reopen the validation dialog with
                        // different flags, while Cancel passes null and only closes.
                        if (action == "ExtendDataValidation")
                        {
                            __builder3.OpenComponent<SfButton>(157);
                            __builder3.AddComponentParameter(158, "CssClass", "e-control e-btn e-lib e-flat e-primary");
                            __builder3.AddComponentParameter(159, "Content", this.Localizer.GetText(SpreadsheetLocaleKeys.Yes));
                            __builder3.AddComponentParameter(160, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => {
                                await CloseDialog("ExtendDataValidation_Yes");
                            }));
                            __builder3.CloseComponent();
                            __builder3.AddMarkupContent(161, "\r\n                    ");
                            __builder3.OpenComponent<SfButton>(162);
                            __builder3.AddComponentParameter(163, "CssClass", "e-control e-btn e-lib e-flat");
                            __builder3.AddComponentParameter(164, "Content", this.Localizer.GetText(SpreadsheetLocaleKeys.No));
                            __builder3.AddComponentParameter(165, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => {
                                await CloseDialog("ExtendDataValidation_No");
                            }));
                            __builder3.CloseComponent();
                            __builder3.AddMarkupContent(166, "\r\n                    ");
                            __builder3.OpenComponent<SfButton>(167);
                            __builder3.AddComponentParameter(168, "CssClass", "e-control e-btn e-lib e-flat");
                            __builder3.AddComponentParameter(169, "Content", this.Localizer.GetText(SpreadsheetLocaleKeys.Cancel));
                            __builder3.AddComponentParameter(170, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => {
                                await CloseDialog(null);
                            }));
                            __builder3.CloseComponent();
                        }
                        else if (action == "EditValidationError")
                        {
                            __builder3.OpenComponent<SfButton>(171);
                            __builder3.AddComponentParameter(172, "CssClass", "e-control e-btn e-lib e-flat e-primary");
                            __builder3.AddComponentParameter(173, "Content", this.Localizer.GetText(SpreadsheetLocaleKeys.Retry));
                            __builder3.AddComponentParameter(174, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => {
                                await CloseDialog("EditValidationError_Retry");
                            }));
                            __builder3.CloseComponent();
                            __builder3.AddMarkupContent(175, "\r\n                    ");
                            __builder3.OpenComponent<SfButton>(176);
                            __builder3.AddComponentParameter(177, "CssClass", "e-control e-btn e-lib e-flat");
                            __builder3.AddComponentParameter(178, "Content", this.Localizer.GetText(SpreadsheetLocaleKeys.Cancel));
                            __builder3.AddComponentParameter(179, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => {
                                await CloseDialog("EditValidationError_Cancel");
                            }));
                            __builder3.CloseComponent();
                        }
                        else if (action == "MCPConfirmation")
                        {
                            __builder3.OpenComponent<SfButton>(180);
                            __builder3.AddComponentParameter(181, "CssClass", "e-control e-btn e-lib e-flat e-primary");
                            __builder3.AddComponentParameter(182, "Content", this.Localizer.GetText(SpreadsheetLocaleKeys.OkButton));
                            __builder3.AddComponentParameter(183, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => {
                                await CloseDialog("MCPConfirmation_Yes");
                            }));
                            __builder3.CloseComponent();
                            __builder3.AddMarkupContent(184, "\r\n                    ");
                            __builder3.OpenComponent<SfButton>(185);
                            __builder3.AddComponentParameter(186, "CssClass", "e-control e-btn e-lib e-flat");
                            __builder3.AddComponentParameter(187, "Content", this.Localizer.GetText(SpreadsheetLocaleKeys.Cancel));
                            __builder3.AddComponentParameter(188, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => {
                                await CloseDialog("MCPConfirmation_No");
                            }));
                            __builder3.CloseComponent();
                        }
                        else
                        {
                            // In the default footer, OK passes the current action itself to
                            // CloseDialog. Actions with a follow-up (New, Delete, size limits,
                            // merges, MergeAutofill, MultipleDataValidation) run it, and
                            // informational messages simply close.
                            __builder3.OpenComponent<SfButton>(189);
                            __builder3.AddComponentParameter(190, "CssClass", "e-control e-btn e-lib e-flat e-primary");
                            __builder3.AddComponentParameter(191, "Content", this.Localizer.GetText(SpreadsheetLocaleKeys.OkButton));
                            __builder3.AddComponentParameter(192, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => {
                                await CloseDialog(action);
                            }));
                            __builder3.CloseComponent();
                            // A Cancel button appears only for actions whose OK has a consequence.
                            // MergeAutofill is not in this list, so its dialog offers OK alone.
                            if (action == Parent!.Localizer.GetText(SpreadsheetLocaleKeys.New) || action == "Delete" || action == "DataLimitExceed" || action == "FileLimitExceed" || action == Parent!.Localizer.GetText(SpreadsheetLocaleKeys.MergeCenter) || action == Parent!.Localizer.GetText(SpreadsheetLocaleKeys.MergeAcross) || action == Parent!.Localizer.GetText(SpreadsheetLocaleKeys.MergeCells) || action == "MultipleDataValidation")
                            {
                                __builder3.OpenComponent<SfButton>(193);
                                __builder3.AddComponentParameter(194, "CssClass", "e-control e-btn e-lib e-flat");
                                __builder3.AddComponentParameter(195, "Content", this.Localizer.GetText(SpreadsheetLocaleKeys.Cancel));
                                __builder3.AddComponentParameter(196, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => {
                                    // Cancel passes null, so no follow-up runs, and for size
                                    // warnings the pending stream is discarded.
                                    await CloseDialog(null);
                                }));
                                __builder3.CloseComponent();
                            }
                        }
                    }));
                    __builder2.CloseComponent();
                }));
                __builder.CloseComponent();
            }
        }
    }
}
