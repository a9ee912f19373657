/*
 * Defines one prompt and its answer, the block types an answer is built from, and the context and
 * event argument types passed to templates and handlers. An answer can be read as plain Response
 * text and as a list of IResponseBlock items. Those items are thinking blocks (with ordered stages
 * and context items), text blocks or tool blocks. The two wrapper argument types copy their fields
 * from an upload library argument and fall back to fixed values when that source is null.
 */
using System;
using System.Collections.Generic;
using Syncfusion.Blazor.Inputs;

namespace Syncfusion.Blazor.InteractiveChat
{
    /// <summary>
    /// Blocks starts as an empty list, while AttachedFiles and RegeneratedResponses stay null until
    /// set, so readers must null-check those two.
    /// </summary>
    public class AssistViewPrompt
    {
        /// <summary>
        /// Gets or sets the Prompt that is used to specify the prompt.
        /// </summary>
        public string Prompt { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the Response that is used to specify the response.
        /// </summary>
        public string Response { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the response blocks content.
        /// </summary>
        public List<IResponseBlock> Blocks { get; set; } = new List<IResponseBlock>();

        /// <summary>
        /// A nullable bool gives three states: true, false, or null when it has never been set.
        /// </summary>
        public bool? IsResponseHelpful { get; set; }

        public List<FileInfo>? AttachedFiles { get; set; }

        public List<string>? RegeneratedResponses { get; set; }
    }

    /// <summary>
    /// A new block is already active, titled Thinking..., collapsible and collapsed, and has
    /// BlockType set to Thinking, so callers need not set the type.
    /// </summary>
    public class ThinkingBlock : IResponseBlock
    {
        public BlockType BlockType { get; set; } = BlockType.Thinking;

        public string ID { get; set; } = string.Empty;

        public bool IsActive { get; set; } = true;

        public string Title { get; set; } = "Thinking...";

        public string Content { get; set; } = string.Empty;

        public List<ThinkingStage> Stages { get; set; } = new List<ThinkingStage>();

        public bool Collapsible { get; set; } = true;

        public bool Collapsed { get; set; } = true;
    }

    public class ThinkingStage
    {
        public string ID { get; set; } = string.Empty;

        /// <summary>
        /// Status has no initializer, so a new stage holds the enum's zero value.
        /// </summary>
        public ThinkingStageStatus Status { get; set; }

        public string IconCss { get; set; } = string.Empty;

        public string Content { get; set; } = string.Empty;

        public List<ThinkingContextItem> EditableContext { get; set; } = new List<ThinkingContextItem>();
    }

    public class ThinkingContextItem
    {
        public ThinkingContextType Type { get; set; }

        /// <summary>
        /// Context items are not clickable unless Clickable is set to true.
        /// </summary>
        public bool Clickable { get; set; } = false;

        public ThinkingContextBadge Badge { get; set; }

        public string TooltipText { get; set; } = string.Empty;

        public string Name { get; set; } = string.Empty;

        public string Value { get; set; } = string.Empty;
    }

    /// <summary>
    /// Unlike ThinkingBlock and ToolBlock, BlockType has no initializer here, so a new TextBlock
    /// reports the enum's zero value until the caller sets it.
    /// </summary>
    public class TextBlock : IResponseBlock
    {
        public BlockType BlockType { get; set; }

        public string Content { get; set; } = string.Empty;
    }

    public class ToolBlock : IResponseBlock
    {
        public BlockType BlockType { get; set; } = BlockType.Tool;

        public string ToolName { get; set; } = string.Empty;

        /// <summary>
        /// Props is typed as object, so template code must cast it to whatever type the tool
        /// supplied.
        /// </summary>
        public object? Props { get; set; }
    }

    public class PromptItemTemplateContext
    {
        public List<AssistViewToolbarItem>? ToolbarItems { get; set; }

        /// <summary>
        /// In every template context, Index starts at -1, which is no valid position until it is
        /// set.
        /// </summary>
        public int Index { get; set; } = (-1);

        public string Prompt { get; set; } = string.Empty;

        public List<FileInfo>? AttachedFiles { get; set; }
    }

    public class ResponseItemTemplateContext
    {
        public List<AssistViewToolbarItem>? ToolbarItems { get; set; }

        public int Index { get; set; } = (-1);

        public string Prompt { get; set; } = string.Empty;

        public string Response { get; set; } = string.Empty;
    }

    public class PromptSuggestionItemTemplateContext
    {
        public int Index { get; set; } = (-1);

        public string PromptSuggestion { get; set; } = string.Empty;
    }

    public class AttachmentClickEventArgs
    {
        public FileInfo? SelectedFile { get; set; }
    }

    /// <summary>
    /// Represents the event argument class for the attachment removing event of the chat UI component.
    /// </summary>
    public class AttachmentRemovingEventArgs : RemovingEventArgs
    {
        /// <summary>
        /// A null source leaves FilesData, CustomFormData and CurrentRequest null, with Cancel
        /// false and PostRawFile true.
        /// </summary>
        public AttachmentRemovingEventArgs(RemovingEventArgs src)
        {
            FilesData      = src?.FilesData;
            CustomFormData = src?.CustomFormData;
            Cancel         = src?.Cancel ?? false;
            PostRawFile    = src?.PostRawFile ?? true;
            CurrentRequest = src?.CurrentRequest;
        }
    }


    /// <summary>
    /// Represents the event argument class for the attachment upload ready event of the chat UI component.
    /// </summary>
    public class AttachmentUploadReadyEventArgs : BeforeUploadEventArgs
    {
        /// <summary>
        /// A null source leaves FilesData, CustomFormData and CurrentRequest null, with Cancel and
        /// WithCredentials false.
        /// </summary>
        public AttachmentUploadReadyEventArgs(BeforeUploadEventArgs src)
        {
            FilesData  = src?.FilesData;
            CustomFormData = src?.CustomFormData;
            Cancel     = src?.Cancel ?? false;
            WithCredentials = src?.WithCredentials ?? false;
            CurrentRequest = src?.CurrentRequest;
        }
    }

    /// <summary>
    /// Represents the event argument class for the prompt requested event of the AssistView component.
    /// </summary>
    public class AssistViewPromptRequestedEventArgs
    {
        public bool Cancel { get; set; } = false;

        /// <summary>
        /// Blocks starts as an empty list, while Response, ResponseToolbarItems and AttachedFiles
        /// start null; Prompt has no initializer, so it starts null too.
        /// </summary>
        public List<IResponseBlock>? Blocks { get; set; } = new List<IResponseBlock>();

        public string? Response { get; set; } = null;

        public List<AssistViewToolbarItem>? ResponseToolbarItems { get; set; } = null;

        public string Prompt { get; set; }

        public List<string>? PromptSuggestions { get; set; }

        public List<FileInfo>? AttachedFiles { get; set; } = null;
    }

    /// <summary>
    /// Provides data for the AssistViewToolbarItemClicked event of the SfAIAssistView component.
    /// </summary>
    public class AssistViewToolbarItemClickedEventArgs
    {
        public AssistViewToolbarItem? Item { get; set; }

        /// <summary>
        /// DataIndex starts at -1 and Cancel at false until a handler or caller changes them.
        /// </summary>
        public int DataIndex { get; set; } = (-1);

        public Microsoft.AspNetCore.Components.Web.MouseEventArgs? Event { get; set; }

        public bool Cancel { get; set; } = false;
    }

    public class ResponseStoppedEventArgs
    {
        public string? Prompt { get; set; }

        public int DataIndex { get; set; } = (-1);
    }

    public class EditableContextClickedEventArgs
    {
        public ThinkingContextItem? ContextItem { get; set; }
    }
}
