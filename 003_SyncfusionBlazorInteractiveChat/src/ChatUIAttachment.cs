/*
 * Declares a child component of the chat UI that gathers attachment options as parameters and
 * reports them to the enclosing SfChatUI. On first initialization it hands itself to the parent.
 * Each parameter pass then packs the current values into an AttachmentSettingsModelState and
 * forwards that snapshot only when it differs from the last one recorded. The component also
 * cascades itself to its child content, so nested components can receive it. When disposed, it
 * drops its parent and child content references.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.Inputs;
namespace Syncfusion.Blazor.InteractiveChat
{
    #region Ignore in Documentation
    
    /// <summary>
    /// Represents the attachment component for configuring file upload capabilities in ChatUI messages.
    /// </summary>
    /// <remarks>
    /// This attachment component provides file upload functionality with the following features:
    /// - Configurable file upload endpoints via <see cref="SaveUrl"/> and <see cref="RemoveUrl"/>
    /// - File type restrictions through <see cref="AllowedFileTypes"/> configuration
    /// - Size limits controlled by <see cref="MaxFileSize"/>
    /// - Support for multiple file uploads and drag-and-drop operations
    /// - Custom save format options via <see cref="SaveFormat"/> parameter
    /// - Integration with Syncfusion Uploader component for consistent file handling
    /// 
    /// Example usage:
    /// <code>
    /// &lt;ChatUIAttachment Enable="true" 
    ///                   AllowedFileTypes=".pdf,.doc,.docx,.jpg,.png" 
    ///                   MaxFileSize="5000000" 
    ///                   SaveUrl="api/chatui/upload"
    ///                   AllowMultiple="true"
    ///                   AllowDragAndDrop="true"
    ///                   ShowImagePreview="true"&gt;
    /// &lt;/ChatUIAttachment&gt;
    /// </code>
    /// </remarks>
    #endregion

    public class ChatUIAttachment : SfOwningComponentBase
    {
        #region Internal Properties

        /// <summary>
        /// Gets or sets the cascaded ChatUI parent component.
        /// </summary>
        [CascadingParameter]
        internal SfChatUI? Parent { get; set; }

        #endregion

        #region Property

        /// <summary>
        /// Gets or sets the inner elements inside the ChatUI Attachment tag.
        /// Used to specify ToolbarItems declartively.
        /// </summary>
        /// <value>The <see cref="RenderFragment"/> containing the child items declaration.</value>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Parameter]
        public RenderFragment ChildContent { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the attachment feature is enabled for the ChatUI component.
        /// When true, users can upload files to attach to their messages.
        /// When false, the attachment UI and functionality are hidden.
        /// </summary>
        /// <value>
        /// <see langword="true"/> to enable attachment functionality; otherwise, <see langword="false"/>.
        /// Defaults to <see langword="false"/>.
        /// </value>
        [Parameter]
        public bool Enable { get; set; }

        /// <summary>
        /// Gets or sets the URL endpoint for saving/uploading attachments.
        /// </summary>
        [Parameter]
        public string SaveUrl { get; set; }= string.Empty;

        /// <summary>
        /// Gets or sets the URL endpoint for removing attachments.
        /// </summary>

        [Parameter]
        public string RemoveUrl { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the file path for attachments in the Blazor ChatUI component.
        /// Specifies the directory or folder where uploaded files should be stored on the server.
        /// </summary>
        [Parameter]
        public string Path { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the data format for attachments in the Blazor ChatUI component.
        /// Supports switching between file upload and different data formats.
        /// </summary>
        [Parameter]
        public SaveFormat SaveFormat { get; set; }

        /// <summary>
        /// Gets or sets the maximum file size allowed for attachments in bytes.
        /// Controls the upper limit for individual file uploads to prevent oversized files.
        /// </summary>
        [Parameter]
        public double MaxFileSize { get; set; } = 30000000;

        /// <summary>
        /// Gets or sets the allowed file types for attachments in the Blazor ChatUI component.
        /// Specifies which file extensions are permitted for upload (e.g., ".jpg,.png,.pdf").
        /// </summary>
        [Parameter]
        public string AllowedFileTypes { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets whether drag-and-drop file upload is enabled in the Blazor ChatUI component.
        /// </summary>
        [Parameter]
        public bool AllowDragAndDrop { get; set; } = true;

        /// <summary>
        /// Gets or sets the maximum number of attachments allowed per ChatUI instance.
        /// </summary>
        [Parameter]
        public int MaximumCount { get; set; } = 10;

		/// <summary>
        /// Gets or sets a custom template for rendering attachment preview items within the ChatUI component.
        /// If set, this template will be used to display each attachment instead of the default rendering.
        /// </summary>
		[Parameter]
		public RenderFragment<AttachmentTemplateContext>? AttachmentTemplate { get; set; }

		#endregion
		

		/// <summary>
		/// The last snapshot recorded. It is null until the first parameter pass, and null never
		/// equals a built snapshot, so that first pass always reports.
		/// </summary>
		private AttachmentSettingsModelState? lastAttachmentSettingsState;

        /// <summary>
        /// Updates the maximum attachment count for the ChatUI component.
        /// This method is called by the ChatUIAttachment component to synchronize
        /// the attachment count with the parent ChatUI.
        /// </summary>
        /// <param name="Count">The new maximum attachment count to set.</param>
        internal void UpdateAttachmentCount(int Count)
        {
            // Writes the parameter property directly. A later parameter pass that supplies
            // MaximumCount from markup replaces this value, and the parent sees the new count only
            // when a later OnParametersSet builds and sends a snapshot.
            MaximumCount = Count;
        }

        /// <summary>
        /// Called when the component parameters are set.
        /// Synchronizes the attachment configuration with the ChatUI parent component.
        /// </summary>
        protected override void OnParametersSet()
        {
            base.OnParametersSet();
            // Null strings become empty strings in the snapshot, so the parent never receives a
            // null SaveUrl, RemoveUrl, Path or AllowedFileTypes.
            AttachmentSettingsModelState currentAttachment = new(
                enable: Enable,
                saveUrl: SaveUrl ?? string.Empty,
                removeUrl: RemoveUrl ?? string.Empty,
                path: Path ?? string.Empty,
                saveFormat: this.SaveFormat,
                maxFileSize: MaxFileSize,
                allowedFileTypes: AllowedFileTypes ?? string.Empty,
                allowDragAndDrop: AllowDragAndDrop,
                maximumCount: MaximumCount);

            // Only update if something changed
            if (!EqualityComparer<AttachmentSettingsModelState>.Default.Equals(lastAttachmentSettingsState, currentAttachment))
            {
                // The snapshot is recorded before the parent call. If the call throws, or Parent
                // is null, the same values are still treated as sent and are not forwarded again
                // until something changes.
                lastAttachmentSettingsState = currentAttachment;
                // Notify ChatUI only when there is an actual change
                Parent?.UpdateAttachmentSettingsFromChild(this, currentAttachment);
            }
        }


        /// <summary>
        /// Without a cascaded SfChatUI nothing is registered, and every later snapshot is dropped
        /// by the null-conditional call in OnParametersSet.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();

            if (Parent != null)
            {
                await Parent.UpdateAttachmentSettings(this);
            }
        }

        /// <summary>
        /// Base disposal runs first. Then, only when disposing is true, both references are
        /// cleared, so any later parameter pass finds Parent null and skips the update.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if(disposing)
            {
                Parent = null;
				ChildContent = null;
            }
        }

        /// <summary>
        /// Wraps the child content in a CascadingValue of this component, so items declared inside
        /// can bind it as a cascading parameter. The sequence numbers 0 to 3 are literal constants,
        /// as Blazor's render tree diffing expects.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<CascadingValue<ChatUIAttachment>>(0);
            builder.AddAttribute(1, "Value", this);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(childBuilder => childBuilder.AddContent(3, ChildContent)));
            builder.CloseComponent();
        }
    }
}
