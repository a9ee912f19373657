using System;
using System.Linq;
using Syncfusion.Blazor;

namespace Syncfusion.Blazor.InteractiveChat
{
    /// <summary>
    /// For internal use only - Used to get/set the streamed response from the AI.
    /// </summary>
    public class PromptResponse
    {
        /// <summary>
        /// Used to get/set the prompt given by user.
        /// </summary>
        /// <remarks>Type: <see cref="string"/></remarks>
        public string Prompt { get; set; } = string.Empty;
        /// <summary>
        /// Used to get/set the response passed from the AI.
        /// </summary>
        /// <remarks>Type: <see cref="string"/></remarks>
        public string Response { get; set; } = string.Empty;
    }
}
