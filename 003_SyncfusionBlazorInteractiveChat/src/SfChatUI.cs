/*
 * Declares the chat UI host that the HeaderToolbar, HeaderToolbarItem and ChatUIAttachment
 * children register with, and the types those children name. SfChatUI cascades itself to its
 * child content and keeps what they report: the header toolbar, its items in declaration order,
 * the attachment component and the last attachment settings snapshot. Holding nothing else, it
 * renders only its child content.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Inputs;

namespace Syncfusion.Blazor.InteractiveChat
{
    /// <summary>
    /// The chat UI component that hosts header toolbar and attachment settings children.
    /// </summary>
    public class SfChatUI : SfBaseComponent
    {
        /// <summary>
        /// Gets or sets the child tags (header toolbar, attachment settings).
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Parameter]
        public RenderFragment ChildContent { get; set; }

        internal HeaderToolbar? headerToolbar { get; set; }

        internal List<HeaderToolbarItem> headerToolbarItems { get; set; } = new List<HeaderToolbarItem>();

        internal ChatUIAttachment? attachment { get; set; }

        internal AttachmentSettingsModelState? attachmentSettings { get; set; }

        internal async Task UpdateChatHeaderToolbar(HeaderToolbar toolbar)
        {
            headerToolbar = toolbar;
            await RefreshView().ConfigureAwait(true);
        }

        internal async Task UpdateChatToolbarItem(HeaderToolbarItem item)
        {
            headerToolbarItems.Add(item);
            await RefreshView().ConfigureAwait(true);
        }

        internal async Task UpdateAttachmentSettings(ChatUIAttachment settings)
        {
            attachment = settings;
            await RefreshView().ConfigureAwait(true);
        }

        /// <summary>
        /// Stores the latest snapshot the attachment child reported; the child only reports when
        /// a value changed.
        /// </summary>
        internal void UpdateAttachmentSettingsFromChild(ChatUIAttachment settings, AttachmentSettingsModelState state)
        {
            attachment = settings;
            attachmentSettings = state;
            _ = RefreshView();
        }

        private Task RefreshView() => InvokeAsync(StateHasChanged);

        /// <summary>
        /// Cascades this instance to the child content.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<CascadingValue<SfChatUI>>(0);
            builder.AddAttribute(1, "Value", this);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(childBuilder => childBuilder.AddContent(3, ChildContent)));
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// A snapshot of ChatUIAttachment's settings; as a record it compares by value, so an unchanged
    /// snapshot is not reported twice.
    /// </summary>
    internal sealed record AttachmentSettingsModelState
    {
        public AttachmentSettingsModelState(bool enable, string saveUrl, string removeUrl, string path, SaveFormat saveFormat, double maxFileSize, string allowedFileTypes, bool allowDragAndDrop, int maximumCount)
        {
            Enable = enable;
            SaveUrl = saveUrl;
            RemoveUrl = removeUrl;
            Path = path;
            SaveFormat = saveFormat;
            MaxFileSize = maxFileSize;
            AllowedFileTypes = allowedFileTypes;
            AllowDragAndDrop = allowDragAndDrop;
            MaximumCount = maximumCount;
        }

        public bool Enable { get; }

        public string SaveUrl { get; }

        public string RemoveUrl { get; }

        public string Path { get; }

        public SaveFormat SaveFormat { get; }

        public double MaxFileSize { get; }

        public string AllowedFileTypes { get; }

        public bool AllowDragAndDrop { get; }

        public int MaximumCount { get; }
    }

    /// <summary>
    /// The context of the chat UI's attachment template.
    /// </summary>
    public class AttachmentTemplateContext
    {
        public FileInfo? SelectedFile { get; set; }
    }

    /// <summary>
    /// Provides data for the ItemClicked event of the chat UI's header toolbar.
    /// </summary>
    public class ChatToolbarItemClickedEventArgs
    {
        public HeaderToolbarItem? Item { get; set; }

        public MouseEventArgs? Event { get; set; }

        public bool Cancel { get; set; } = false;
    }
}
