/*
 * Shows a modal "save as" dialog that collects a file name, displays the extension for the chosen
 * format, and hands both to the spreadsheet's popup controller. A "ShowSaveAsDialog" event
 * supplies the starting name and SaveType, or falls back to "Sample" and Xlsx, then clears earlier
 * errors and makes the dialog render. Each keystroke runs OnInput, which mirrors the text into an
 * EditorModel tracked by an EditContext and disables Save while the name is empty. Save calls the
 * controller; an ArgumentException from it keeps the dialog open and shows the exception message
 * under the input, while success closes the dialog. Dispose unsubscribes from the event and drops
 * the held references.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.Buttons;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.ComponentModel.DataAnnotations;
using Microsoft.JSInterop;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// Represents the FileNameInputDialog component in Blazor Spreadsheet control.
    /// </summary>
    public class FileNameInputDialog : ComponentBase, System.IDisposable
    {
        /// <summary>
        /// Cascading spreadsheet that raises the show event and supplies the localizer, the root
        /// element id and the popup controller that performs the save.
        /// </summary>
        [CascadingParameter]
        private SfSpreadsheet _parent { get; set; }
        private bool _isShowDialog { get; set; }
        /// <summary>
        /// Current name without extension; it starts as "Sample" and is reset to it on close and on
        /// a show event without a name tuple.
        /// </summary>
        private string _fileName { get; set; } = "Sample";
        /// <summary>
        /// Chosen output format; it selects the extension label and is passed to SaveFile.
        /// </summary>
        private SaveType _saveType { get; set; }
        private SfDialog _dialogInstance;
   
        /// <summary>
        /// Drives the Save button's Disabled state; OnInput sets it true for an empty name and
        /// false otherwise, and the button's own DisabledChanged callback can also write it.
        /// </summary>
        private bool _isButtonDisabled { get; set; }
        private ISyncfusionStringLocalizer _localizer;
        /// <summary>
        /// Message of the last ArgumentException from saving; cleared on each keystroke and on each
        /// show.
        /// </summary>
        private string _endingValidationError;
        /// <summary>
        /// Localized empty-name text while the input is empty, otherwise null.
        /// </summary>
        private string? _requiredValidationError;
        /// <summary>
        /// Built over _editorModel in OnInitialized; OnInput notifies it of Name changes so the
        /// DataAnnotationsValidator re-runs the [Required] rule.
        /// </summary>
        private EditContext _editContext;
        private EditorModel _editorModel = new EditorModel();

        /// <summary>
        /// Renders the save as dialog while it is shown.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Returning early keeps SfDialog out of the tree while hidden, so each open renders a
            // new dialog component.
            if (!_isShowDialog)
            {
                return;
            }

            builder.OpenComponent<SfDialog>(0);
            builder.AddComponentParameter(1, "CssClass", "e-open-dlg");
            builder.AddComponentParameter(2, "AllowDragging", true);
            builder.AddComponentParameter(3, "ShowCloseIcon", true);
            builder.AddComponentParameter(4, "IsModal", true);
            builder.AddComponentParameter(5, "CloseOnEscape", true);
            builder.AddComponentParameter(6, "Width", "330px");
            builder.AddComponentParameter(7, "Target", "#" + _parent.ID);
            builder.AddComponentParameter(8, "Visible", _isShowDialog);
            builder.AddComponentParameter(9, "VisibleChanged", EventCallback.Factory.Create<bool>(this, (bool value) =>
            {
                _isShowDialog = value;
            }));
            builder.AddAttribute(10, "ChildContent", (RenderFragment)(dialogBuilder =>
            {
                dialogBuilder.OpenComponent<DialogPositionData>(11);
                dialogBuilder.AddComponentParameter(12, "X", "center");
                dialogBuilder.AddComponentParameter(13, "Y", "center");
                dialogBuilder.CloseComponent();

                dialogBuilder.OpenComponent<DialogAnimationSettings>(14);
                dialogBuilder.AddComponentParameter(15, "Effect", DialogEffect.None);
                dialogBuilder.CloseComponent();

                dialogBuilder.OpenComponent<DialogEvents>(16);
                // User-initiated closes go through CloseDialog, which resets the name; the Closed
                // callback below runs after any close.
                dialogBuilder.AddComponentParameter(17, "OnClose", EventCallback.Factory.Create<BeforeCloseEventArgs>(this, async (BeforeCloseEventArgs args) =>
                {
                    if (args.IsInteracted)
                    {
                        await CloseDialog();
                    }
                }));
                dialogBuilder.AddComponentParameter(18, "Closed", EventCallback.Factory.Create<CloseEventArgs>(this, DialogClosed));
                dialogBuilder.CloseComponent();

                dialogBuilder.OpenComponent<DialogTemplates>(19);
                dialogBuilder.AddAttribute(20, "Header", (RenderFragment)(headerBuilder =>
                {
                    headerBuilder.OpenElement(21, "div");
                    headerBuilder.AddContent(22, _localizer.GetText(SpreadsheetLocaleKeys.SaveAs));
                    headerBuilder.CloseElement();
                }));
                dialogBuilder.AddAttribute(23, "Content", (RenderFragment)(contentBuilder =>
                {
                    // The EditForm receives the long-lived _editContext, so OnInput's
                    // NotifyFieldChanged calls reach the validator rendered inside it.
                    contentBuilder.OpenComponent<EditForm>(24);
                    contentBuilder.AddComponentParameter(25, "EditContext", _editContext);
                    contentBuilder.AddAttribute(26, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
                    {
                        formBuilder.OpenComponent<DataAnnotationsValidator>(27);
                        formBuilder.CloseComponent();

                        formBuilder.OpenElement(28, "div");
                        formBuilder.AddAttribute(29, "class", "e-open-dialog");

                        formBuilder.OpenElement(30, "div");
                        formBuilder.AddAttribute(31, "class", "e-open-head");
                        formBuilder.OpenElement(32, "p");
                        formBuilder.AddAttribute(33, "class", "e-header");
                        formBuilder.AddAttribute(34, "id", "spreadsheet_filename");
                        formBuilder.AddContent(35, _localizer.GetText(SpreadsheetLocaleKeys.FileName));
                        formBuilder.CloseElement();
                        formBuilder.CloseElement();

                        formBuilder.OpenElement(36, "div");
                        formBuilder.AddAttribute(37, "class", "e-input-group");
                        formBuilder.OpenElement(38, "input");
                        formBuilder.AddAttribute(39, "class", "e-input e-text-open");
                        formBuilder.AddAttribute(40, "type", "text");
                        // oninput runs OnInput on every keystroke for validation and the button
                        // state, while the onchange binder below also writes _fileName when the
                        // box commits.
                        formBuilder.AddAttribute(41, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, OnInput));
                        formBuilder.AddAttribute(42, "value", BindConverter.FormatValue(_fileName));
                        formBuilder.AddAttribute(43, "onchange", EventCallback.Factory.CreateBinder(this, (string value) =>
                        {
                            _fileName = value;
                        }, _fileName));
                        formBuilder.SetUpdatesAttributeName("value");
                        formBuilder.CloseElement();
                        formBuilder.OpenElement(44, "span");
                        formBuilder.AddAttribute(45, "class", "e-input-group-icon");
                        // Extension label beside the box, e.g. SaveType.Csv shows ".csv"; it is
                        // display only and is never appended to _fileName here.
                        formBuilder.AddContent(46, GetFileExtension());
                        formBuilder.CloseElement();
                        formBuilder.CloseElement();

                        // Name stays null until OnInput first sets it, so no message block appears
                        // before typing; after that the block is always rendered and holds text
                        // only while the name is empty.
                        if (_editorModel.Name != null)
                        {
                            formBuilder.OpenElement(47, "div");
                            formBuilder.AddAttribute(48, "class", "validation-message");
                            formBuilder.AddContent(49, _requiredValidationError);
                            formBuilder.CloseElement();
                        }

                        // The save error block appears only while a message is stored.
                        if (!string.IsNullOrEmpty(_endingValidationError))
                        {
                            formBuilder.OpenElement(50, "div");
                            formBuilder.AddAttribute(51, "class", "validation-message");
                            formBuilder.AddContent(52, _endingValidationError);
                            formBuilder.CloseElement();
                        }

                        formBuilder.CloseElement();
                    }));
                    contentBuilder.CloseComponent();
                }));
                dialogBuilder.AddAttribute(53, "FooterTemplate", (RenderFragment)(footerBuilder =>
                {
                    footerBuilder.OpenComponent<SfButton>(54);
                    footerBuilder.AddComponentParameter(55, "CssClass", "e-control e-btn e-lib e-primary e-flat");
                    footerBuilder.AddComponentParameter(56, "Content", _localizer.GetText(SpreadsheetLocaleKeys.Save));
                    footerBuilder.AddComponentParameter(57, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleSaveClick));
                    // Bound to _isButtonDisabled, so an empty name typed into the box blocks Save.
                    footerBuilder.AddComponentParameter(58, "Disabled", _isButtonDisabled);
                    footerBuilder.AddComponentParameter(59, "DisabledChanged", EventCallback.Factory.Create<bool>(this, (bool value) =>
                    {
                        _isButtonDisabled = value;
                    }));
                    footerBuilder.CloseComponent();

                    footerBuilder.OpenComponent<SfButton>(60);
                    footerBuilder.AddComponentParameter(61, "CssClass", "e-control e-btn e-lib e-flat");
                    footerBuilder.AddComponentParameter(62, "Content", _localizer.GetText(SpreadsheetLocaleKeys.Cancel));
                    footerBuilder.AddComponentParameter(63, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseDialog));
                    footerBuilder.CloseComponent();
                }));
                dialogBuilder.CloseComponent();
            }));
            builder.AddComponentReferenceCapture(64, reference =>
            {
                _dialogInstance = (SfDialog)reference;
            });
            builder.CloseComponent();
        }

        /// <summary>
        /// Method that invokes on the custom dialog initialization.
        /// </summary>
        protected override void OnInitialized()
        {
            // Caches the localizer and builds the EditContext once, before any render can read
            // them.
            _localizer = _parent.Localizer;
            _editContext = new EditContext(_editorModel);
            _parent?.EventAggregator.Add("ShowSaveAsDialog", new Action<object>(InvokeStateChange));
        }

        /// <summary>
        /// Holds the name for data-annotation validation; the [Required] message here belongs to
        /// the validator, while the dialog's own divs show the localized text set in OnInput.
        /// </summary>
        private class EditorModel
        {
            [Required(ErrorMessage = "File name cannot be empty.")]
            public string? Name { get; set; }
        }

        /// <summary>
        /// Method that closes the custom dialog.
        /// </summary>
        private async Task CloseDialog()
        {
            // Hides the dialog and restores the default name; the captured dialog instance is
            // disposed directly.
            _isShowDialog = false;
            _fileName = "Sample";
            _dialogInstance.Dispose();
        }

        /// <summary>
        /// Runs once the dialog has finished closing, whatever caused it, and disposes the captured
        /// instance.
        /// </summary>
        private void DialogClosed(CloseEventArgs args)
        {
            _dialogInstance.Dispose();
        }

        private void InvokeStateChange(object args)
        {
            // Expects a (fileName, saveType) tuple; any other payload, including null, opens with
            // "Sample" and Xlsx. Errors from an earlier session are cleared so they don't
            // reappear.
            if (args is Tuple<string, SaveType> arg)
            {
                _fileName = arg.Item1;
                _saveType = arg.Item2;
            }
            else
            {
                _fileName = "Sample";
                _saveType = SaveType.Xlsx;
            }

            _isShowDialog = true;
            _endingValidationError = null;
            _requiredValidationError = null;
            _editorModel.Name = null;
            _isButtonDisabled = false;
            // Goes through InvokeAsync so the render is queued on the renderer's dispatcher even
            // when the event is raised from another context; the returned task is not awaited.
            InvokeAsync(StateHasChanged);
        }

        private string GetFileExtension()
        {
            // Unlisted SaveType values fall back to ".xlsx".
            return _saveType switch
            {
                SaveType.Xlsx => ".xlsx",
                SaveType.Xls => ".xls",
                SaveType.Csv => ".csv",
                SaveType.Pdf => ".pdf",
                _ => ".xlsx"
            };
        }

        private void OnInput(ChangeEventArgs args)
        {
            // A null Value becomes a null name, which counts as empty below; any keystroke clears
            // the last save error.
            _fileName = args.Value?.ToString();
            _editorModel.Name = _fileName;
            _endingValidationError = null;

            // Example: deleting the last character of "Book1" gives "", so the localized
            // empty-name message is set, the validator is notified and Save is disabled; the early
            // return keeps that state.
            if (string.IsNullOrEmpty(_fileName))
            {
                _requiredValidationError = _localizer.GetText(SpreadsheetLocaleKeys.EmptyFileName);
                _editContext.NotifyFieldChanged(FieldIdentifier.Create(() => _editorModel.Name));
                _isButtonDisabled = true;
                return;
            }
            else
            {
                _requiredValidationError = null;
            }

            _fileName = args.Value?.ToString();
            _editorModel.Name = _fileName;

            // Notifying the field change re-runs validation for Name before Save is re-enabled.
            _editContext.NotifyFieldChanged(FieldIdentifier.Create(() => _editorModel.Name));
            _isButtonDisabled = false;
        }

        private async Task HandleSaveClick()
        {
            try
            {
                // On success the dialog closes; a thrown ArgumentException is caught below and the
                // dialog stays open with the name untouched, while other exception types
                // propagate.
                await _parent.PopupController.SaveFile(_fileName, _saveType);
                await CloseDialog();
            }
            catch (ArgumentException ex)
            {
                // Reports the failure to the spreadsheet under the "Save" action, then shows the
                // message under the input and re-renders through the dispatcher.
                _parent.TriggerActionFailure(ex, "Save");
                _endingValidationError = ex.Message;
                await InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Method that cleans up the resources once the component is disposed.
        /// </summary>
        public void Dispose()
        {
            // Standard dispose pattern: all cleanup lives in Dispose(bool).
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the managed resources used by the dialog instance
        /// </summary>
        /// <param name="disposing">Specifies whether the object is disposing.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The delegate is rebuilt over the same method and instance as the one subscribed;
                // after a first call _parent is null, so a repeat call skips the unsubscribe.
                _parent?.EventAggregator.Remove("ShowSaveAsDialog", new Action<object>(InvokeStateChange));
                _parent = null;
                _localizer = null;
                _editContext = null;
                _editorModel = null;
                _fileName = null;
                _requiredValidationError = null;
                _endingValidationError = null;
                _dialogInstance?.Dispose();
            }
        }
    }
}
