/*
 * Supplies the logic for showing one message attachment. The markup uses an img tag for image MIME
 * types, a video element for video types, and otherwise a file-type icon with the name and a
 * formatted size. The image check runs before the video check. The icon markup comes from a shared
 * InteractiveChatBase helper.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Infrastructure;
using System.ComponentModel;
using Syncfusion.Blazor;
using Syncfusion.Blazor.Inputs;

namespace Syncfusion.Blazor.InteractiveChat.Internal
{
    /// <summary>
    /// The Attachment internal component handles rendering and styling of files attached to user messages in the SfChatUI. Its primary responsibilities are:
    /// Displaying attachments with file type icons, names, and sizes.
    /// This component helps users view attachments clearly alongside their messages.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public partial class Attachment : SfBaseComponent
    {
        /// <summary>
        /// Holds reference to the parent SfChatUI Component.
        /// </summary>
        [CascadingParameter]
        internal SfChatUI Parent { get; set; }
        /// <summary>
        /// File attachment to render.
        /// </summary>
        [Parameter]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public FileInfo FileAttachment { get; set; }

        /// <summary>
        /// Indicates whether the current user is the sender.
        /// </summary>
        [Parameter]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsCurrentUser { get; set; }

        /// <summary>
        /// To know the progress state.
        /// </summary>
        [Parameter]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string ProgressState { get; set; }

        /// <summary>
        /// Gets or sets the localizer for handling localized strings.
        /// </summary>
        [Inject]
        internal ISyncfusionStringLocalizer Localizer { get; set; }

        /// <summary>
        /// True only for a non-null attachment whose MIME type starts with image/, compared
        /// ordinally and case-sensitively.
        /// </summary>
        internal bool IsImageFile()
        {
            return FileAttachment != null && FileAttachment.MimeContentType.StartsWith("image/", System.StringComparison.Ordinal);
        }
        internal bool IsVideoFile()
        {
            return FileAttachment != null && FileAttachment.MimeContentType.StartsWith("video/", System.StringComparison.Ordinal);

        }

        // Converts raw file size (in bytes) into a formatted string with the appropriate unit (KB or MB)
        internal static string GetFileSize(double fileSize)
        {
            // The size is always divided by 1024 first, so small files show fractions: 512 bytes
            // gives 0.50 KB. At 1024 KB the unit switches, so 1572864 bytes gives 1.50 MB. F2 uses
            // the current culture's decimal separator.
            double kb = fileSize / 1024;
            if (kb < 1024)
            {
                return $"{kb:F2} KB";
            }
            double mb = kb / 1024;
            return $"{mb:F2} MB";
        }

        /// <summary>
        /// Passes only the file name to the shared InteractiveChatBase helper.
        /// </summary>
        private static MarkupString RenderFileTypeSvg(string fileName) => InteractiveChatBase.RenderFileTypeSvg(fileName);
    }
}
