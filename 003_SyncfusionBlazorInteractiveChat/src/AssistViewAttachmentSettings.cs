/*
 * Holds the assist view's upload options: an on/off switch, save and remove endpoints, allowed
 * extensions, a byte size limit and a count limit. With nothing set, attachments are off (bool
 * defaults to false), each file may be up to 2,000,000 bytes and at most 10 files may be attached.
 */
using Microsoft.AspNetCore.Components;

namespace Syncfusion.Blazor.InteractiveChat
{
    /// <summary>
    /// Represents the attachment settings configuration for the Blazor SfAIAssistView component.
    /// </summary>
    public class AssistViewAttachmentSettings
    {
        /// <summary>
        /// Gets or sets a value indicating whether the attachment feature is enabled.
        /// When true, users can upload files to the Blazor AssistView component.
        /// When false, the attachment UI and functionality are hidden.
        /// </summary>
        [Parameter]
        public bool Enable { get; set; }

        /// <summary>
        /// Gets or sets the URL endpoint for saving/uploading attachments.
        /// </summary>
        [Parameter]
        public string SaveUrl { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the URL endpoint for removing attachments.
        /// </summary>
        [Parameter]
        public string RemoveUrl { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the allowed file types for attachments in the Blazor AssistView component.
        /// Specifies which file extensions are permitted for upload (e.g., ".jpg,.png,.pdf").
        /// </summary>
        [Parameter]
        public string AllowedFileTypes { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the maximum file size allowed for attachments in bytes.
        /// Controls the upper limit for individual file uploads to prevent oversized files.
        /// </summary>
        [Parameter]
        public double MaxFileSize { get; set; } = 2000000;

        /// <summary>
        /// Gets or sets the maximum number of attachments allowed per AssistView instance. 
        /// </summary>
        [Parameter]
        public int MaximumCount { get; set; } = 10;

        /// <summary>
        /// Lets code in this assembly overwrite MaximumCount directly; any int is stored as given,
        /// including zero or a negative number.
        /// </summary>
        internal void UpdateAttachmentCount(int Count)
        {
            MaximumCount = Count;
        }
    }
}
