using System.Collections.Generic;
using Syncfusion.Blazor;

namespace Syncfusion.Blazor.InteractiveChat
{
    /// <summary>
    /// Provides context data for <see cref="SfAIAssistView.ResponseItemsTemplate"/>.
    /// </summary>
    public class ResponseTemplateContext
    {
        /// <summary>
        /// Gets the response text used when the template was evaluated.
        /// </summary>
        public string Response { get; set; } = string.Empty;
        /// <summary>
        /// Gets the response action items available for the template.
        /// </summary>
        public List<ResponseItem> ResponseItems { get; set; } = new List<ResponseItem>();
    }
}
