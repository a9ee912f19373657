/*
 * Declares the enums the chat components switch on: where a footer toolbar sits, which kind a
 * response block is, how the inline assistant shows its answer, and the kinds, badges and states
 * used by thinking blocks. Each first member is the value a new setting or block holds.
 */
namespace Syncfusion.Blazor.InteractiveChat
{
    /// <summary>
    /// Position of a footer toolbar relative to the prompt text area. Inline puts the items beside
    /// the text (left-aligned custom items before it), Bottom puts them on a row under it, and
    /// Default lets the component choose, which is Inline.
    /// </summary>
    public enum ToolbarPosition
    {
        Inline,
        Bottom,
        Default
    }

    /// <summary>
    /// The kind of an <see cref="IResponseBlock"/>.
    /// </summary>
    public enum BlockType
    {
        Text,
        Thinking,
        Tool
    }

    /// <summary>
    /// Where the inline assistant shows a generated response: in its popup or in the editor itself.
    /// </summary>
    public enum ResponseDisplayMode
    {
        Popup,
        Inline
    }

    /// <summary>
    /// The kind of an editable context item inside a thinking stage; it picks the item's icon and
    /// CSS class.
    /// </summary>
    public enum ThinkingContextType
    {
        File,
        Variable,
        Search,
        Tool,
        Result,
        Context
    }

    /// <summary>
    /// The status badge shown beside a thinking context item; None shows no badge.
    /// </summary>
    public enum ThinkingContextBadge
    {
        None,
        Success,
        Warning,
        Failed
    }

    /// <summary>
    /// The state of one thinking stage; its upper-cased name becomes part of the stage's CSS class.
    /// </summary>
    public enum ThinkingStageStatus
    {
        InProgress,
        Completed,
        Failed
    }
}
