using Microsoft.AspNetCore.Components;

namespace Syncfusion.Blazor.InteractiveChat
{
    /// <summary>
    /// Provides template context and data for rendering a thinking block in the AI Assist view.
    /// This class encapsulates information needed for custom rendering and interaction with thinking blocks.
    /// </summary>
    public class ThinkingBlockTemplateContext
    {
        /// <summary>
        /// Gets or sets the thinking block data model containing the title, content, status, and other properties.
        /// </summary>
        public ThinkingBlock? Block { get; set; }
        
        /// <summary>
        /// Gets or sets the index position of this thinking block within its parent response content list.
        /// </summary>
        public int BlockIndex { get; set; }
    }

    /// <summary>
    /// Provides template context and data for rendering a thinking stage item in the AI Assist view.
    /// This class encapsulates information needed for custom rendering and interaction with thinking stages.
    /// </summary>
    public class ThinkingStageTemplateContext
    {
        /// <summary>
        /// Gets or sets the thinking stage data model containing the title, details, and status information.
        /// </summary>
        public ThinkingStage? Stage { get; set; }
        
        /// <summary>
        /// Gets or sets the index position of this thinking stage item within its parent thinking block's items list.
        /// </summary>
        public int StageIndex { get; set; }
    }

    /// <summary>
    /// Provides template context and data for rendering a tool UI block in the AI Assist view.
    /// This class encapsulates information needed for custom rendering and interaction with tool UI blocks.
    /// </summary>
    public class ToolUIBlockContext
    {
        /// <summary>
        /// Gets or sets the tool block data model containing the tool name, state, props (input/output), and metadata.
        /// Contains all data about the tool invocation including its current state and any results or errors.
        /// </summary>
        public ToolBlock? Block { get; set; }
        
        /// <summary>
        /// Gets or sets the index position of this tool block within its parent response content list.
        /// Used to identify the specific tool invocation position in the response sequence.
        /// </summary>
        public int BlockIndex { get; set; }
        
        /// <summary>
        /// Gets or sets the index of the prompt response containing this tool call.
        /// Used to identify which response in the conversation history this tool invocation belongs to.
        /// </summary>
        public int ResponseIndex { get; set; }
    }
}
