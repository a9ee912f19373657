using Syncfusion.Blazor.Inputs;

namespace Syncfusion.Blazor.InteractiveChat
{
    /// <summary>
    /// Represents the context for the attachment template of the SfAIAssistView component.
    /// </summary>
    public class AssistViewAttachmentTemplateContext
    {
        /// <summary>
        /// Gets or sets the selected file for the attachment template context.
        /// </summary>
        public FileInfo? SelectedFile { get; set; }
    }
}
