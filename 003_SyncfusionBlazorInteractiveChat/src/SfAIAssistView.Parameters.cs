using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Syncfusion.Blazor;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Internal;
using Syncfusion.Blazor.Layouts;
using Syncfusion.Blazor.Inputs.Internal;
using Syncfusion.Blazor.Navigations.Internal;
using DialogCompCommon = Syncfusion.Blazor.Popups.Internal;
namespace Syncfusion.Blazor.InteractiveChat
{
    /// <summary>
    /// The SfAIAssistView component enables interaction between users and AI assistants.
    /// It supports streaming responses and right to left rendering.
    /// </summary>
    /// <remarks>
    /// The <code>SfAIAssistView</code> provides built-in events for capturing user and assistant interactions.
    /// Using the <code>Created</code> event, you can access the component immediately after it is initialized.
    /// The <code>PromptRequested</code> event is triggered whenever a new user prompt is sent
    /// </remarks>
    public partial class SfAIAssistView : SfBaseComponent
    {
        /// <summary>
        /// Triggers when the active view changes.
        /// </summary>
        [Parameter]
        public EventCallback<int> ActiveViewChanged { set; get; }

        /// <summary>
        /// Specifies the direction of the component as right to left.
        /// </summary>
        [Parameter]
        public bool EnableRtl { set; get; }

        /// <summary>
        /// Enables streaming mode where assistant responses appear word by word incrementally.
        /// When false, responses appear all at once after completion.
        /// </summary>
        [Parameter]
        public bool EnableStreaming { set; get; }

        /// <summary>
        /// Content placed inside the tag which is to be rendered in the component.
        /// </summary>
        [Parameter]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public RenderFragment ChildContent { set; get; }

        /// <summary>
        /// Triggers when the user clicks the send button or presses the Enter key in the prompt window,
        /// sending the entered text as a prompt to the assistant.
        /// </summary>
        [Parameter]
        public EventCallback<AssistViewPromptRequestedEventArgs> PromptRequested { get; set; }

        /// <summary>
        /// Triggers when the value of the prompt changes.
        /// </summary>
        [Parameter]
        public EventCallback<string> PromptChanged { get; set; }

        /// <summary>
        /// Triggers after the SfAIAssistView is successfully created, allowing you to access all component properties and methods via the event argument.
        /// </summary>
        [Parameter]
        public EventCallback<object> Created { get; set; }

        /// <summary>
        /// Triggers when the user clicks the stop response button.
        /// </summary>
        [Parameter]
        public EventCallback<ResponseStoppedEventArgs> ResponseStopped { get; set; }

        /// <summary>
        /// Triggers when an editable context is clicked.
        /// </summary>
        [Parameter]
        public EventCallback<EditableContextClickedEventArgs> EditableContextClicked { get; set; }

        /// <summary>
        /// Triggers during the upload of attachments, either by clicking the attachment button or using the drag-and-drop feature,
        /// but before the files are selected.
        /// </summary>
        [Parameter]
        public EventCallback<AttachmentUploadReadyEventArgs> OnAttachmentUploadReady { get; set; }

        /// <summary>
        /// Triggers before an attachment is uploaded.
        /// </summary>
        [Parameter]
        [Obsolete("This method is deprecated from 2025 Volume 4 release. Use OnAttachmentUploadReady instead.")]
        public EventCallback<Syncfusion.Blazor.Inputs.UploadingEventArgs> BeforeAttachmentUpload { get; set; }

        /// <summary>
        /// Triggers when the user selects an attachment.
        /// </summary>
        [Parameter]
        public EventCallback<Syncfusion.Blazor.Inputs.UploadChangeEventArgs> AttachmentUploadChange { get; set; }

        /// <summary>
        /// Triggers when the attachment upload succeeds.
        /// </summary>
        [Parameter]
        public EventCallback<Syncfusion.Blazor.Inputs.SuccessEventArgs> AttachmentUploadSuccess { get; set; }

        /// <summary>
        /// Triggers when the attachment upload fails.
        /// </summary>
        [Parameter]
        public EventCallback<Syncfusion.Blazor.Inputs.FailureEventArgs> AttachmentUploadFailed { get; set; }

        /// <summary>
        /// Triggers after the attachment is removed.
        /// </summary>
        [Parameter]
        public EventCallback<Syncfusion.Blazor.Inputs.RemovingEventArgs> AttachmentRemoved { get; set; }

        /// <summary>
        /// Triggers when the user clicks the remove button in the attachment toolbar.
        /// </summary>
        [Parameter]
        public EventCallback<AttachmentRemovingEventArgs> AttachmentRemoving { get; set; }

        /// <summary>
        /// Triggers when the user clicks any attached file in the attachment toolbar.
        /// </summary>
        [Parameter]
        public EventCallback<AttachmentClickEventArgs> AttachmentClick { get; set; }
    }
}
