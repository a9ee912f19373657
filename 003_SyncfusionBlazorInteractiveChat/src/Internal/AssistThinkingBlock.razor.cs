/*
 * Renders one thinking block of the assist view, unless the parent supplies a
 * ThinkingBlockTemplate. The default layout is a header that toggles the block's Collapsed flag,
 * then its stages, then any closing Content. A block with one stage is drawn as a plain container,
 * and one with several stages as a vertical timeline whose dots come from GetStageDotCss. Each
 * stage's text goes through RenderStageContent, which turns {n} tokens into spans for
 * EditableContext items and HTML-encodes the rest. Collapse state is stored on the Block object
 * itself, not in this component.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor;
using Syncfusion.Blazor.Spinner;
using Syncfusion.Blazor.Layouts;
using System.Text.RegularExpressions;

namespace Syncfusion.Blazor.InteractiveChat.Internal
{
    using Syncfusion.Blazor.Internal;

    /// <summary>
    /// Internal component used by SfAIAssistView to render thinking blocks.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public partial class AssistThinkingBlock : ComponentBase
    {
        /// <summary>
        /// The thinking block instance to render.
        /// </summary>
        [Parameter]
        public ThinkingBlock Block { get; set; }
        /// <summary>
        /// Gets or sets the block index used by custom templates.
        /// </summary>
        [Parameter]
        public int BlockIndex { get; set; } = -1;
        /// <summary>
        /// Reference to the parent AIAssistView component.
        /// Automatically populated through CascadingParameter.
        /// </summary>
        [CascadingParameter]
        internal SfAIAssistView Parent { get; set; }
        /// <summary>
        /// Id base for the toggle button and timeline elements. It uses Block.ID when that is set;
        /// otherwise a new random suffix is made on each parameter update.
        /// </summary>
        private string BlockId { get; set; }
        private string PreviousBlockId;
        /// <summary>
        /// True when the block is marked not collapsible or has no stages. A null Block also
        /// counts, because Stages then reads as null. Disabled blocks ignore toggles, hide the
        /// chevron and report aria-disabled.
        /// </summary>
        private bool IsDisabled
        {
            get
            {
                return Block?.Collapsible == false || (Block?.Stages == null || Block.Stages.Count == 0);
            }
        }
        /// <summary>
        /// Recomputes BlockId on every parameter update, using the first eight characters of a new
        /// GUID's string form when Block.ID is null or empty.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            // Generate unique ID if not provided
            BlockId = !string.IsNullOrEmpty(Block?.ID) ? Block.ID : "e-thinking-item-" + Guid.NewGuid().ToString().Substring(0, 8);

            if (BlockId != PreviousBlockId)
            {
                PreviousBlockId = BlockId;
            }
        }
        /// <summary>
        /// Header click handler. It flips Block.Collapsed in place, and the markup reads that flag
        /// for the chevron, aria-expanded and the collapsed or expanded timeline class.
        /// </summary>
        private void ToggleCollapsed()
        {
            if (!IsDisabled && Block != null)
            {
                Block.Collapsed = !Block.Collapsed;
            }
        }
        /// <summary>
        /// Uses the stage's Content when it holds non-blank text; a null or blank stage gets the
        /// fixed title Stage.
        /// </summary>
        private static string GetStageTitle(ThinkingStage stage)
        {
            if (!string.IsNullOrWhiteSpace(stage?.Content))
            {
                return stage.Content;
            }
            return "Stage";
        }
        private static string GetStageContent(ThinkingStage stage)
        {
            if (!string.IsNullOrWhiteSpace(stage?.Content))
            {
                return stage.Content;
            }
            return string.Empty;
        }
        /// <summary>
        /// Supplies the status name for the e-stage-{status} class on a single-stage container.
        /// Completed is returned only for a null stage.
        /// </summary>
        private static string GetStageStatus(ThinkingStage stage)
        {
            return stage?.Status.ToString() ?? "Completed";
        }
        /// <summary>
        /// A non-blank IconCss on the stage wins. Otherwise the upper-cased status maps COMPLETED
        /// to a check, FAILED to an error icon, INPROGRESS to no class, and anything else to a
        /// check. IconCss is read before the null-conditional, so stage must not be null here.
        /// </summary>
        private static string GetStageDotCss(ThinkingStage stage)
        {
            if (!string.IsNullOrWhiteSpace(stage.IconCss))
            {
                return stage.IconCss;
            }
            string status = stage?.Status.ToString().ToUpperInvariant();
            if (status == "COMPLETED")
            {
                return "e-icons e-check";
            }
            else if (status == "FAILED")
            {
                return "e-icons e-error-treeview";
            }
            else if (status == "INPROGRESS")
            {
                // No class is needed because the default timeline template draws a spinner instead
                // of the dot for in-progress stages.
                return string.Empty;
            }
            return "e-icons e-check";
        }
        /// <summary>
        /// Interprets no markdown beyond newlines. The text is HTML-encoded first and then each \n
        /// becomes &lt;br /&gt;, so only the inserted breaks stay as markup; for example
        /// a&lt;b&gt;\nc becomes a&amp;lt;b&amp;gt;&lt;br /&gt;c. Blank or null input yields an
        /// empty string.
        /// </summary>
        private static string RenderMarkdown(string content)
        {
            // Simple markdown rendering - replace newlines with <br>
            if (string.IsNullOrWhiteSpace(content))
            {
                return string.Empty;
            }

            // Encode the text and convert newlines to <br> tags
            return WebUtility.HtmlEncode(content).Replace("\n", "<br />", StringComparison.Ordinal);
        }
        #region editable context render methods
        /// <summary>
        /// Builds the stage body lazily as a RenderFragment. Without context items, the whole
        /// Content becomes one encoded markup node. With context items, Content is split on {n}
        /// tokens and each token is replaced by spans for EditableContext[n].
        /// </summary>
        private RenderFragment RenderStageContent(ThinkingStage stage)
        {
            return builder =>
            {
                // Check if this stage has editable context
                if ((stage?.EditableContext == null || stage.EditableContext.Count == 0))
                {
                    builder.AddContent(0, (MarkupString)RenderMarkdown(stage.Content));
                    return;
                }

                // The capture group keeps the tokens in the result, so 'Read {0} then {1}.' splits
                // into 'Read ', '{0}', ' then ', '{1}' and '.'.
                string[] parts = Regex.Split(stage.Content ?? string.Empty, @"(\{\d+\})");
                int seq = 0;
                foreach (string part in parts)
                {
                    // This tells tokens apart from plain text. A token whose number overflows int
                    // fails TryParse and is shown as literal text.
                    Match match = Regex.Match(part, @"\{(\d+)\}");
                    if (match.Success && int.TryParse(match.Groups[1].Value, out int index))
                    {
                        // An index past the end, such as {5} with three context items, falls
                        // through and is rendered as the literal token text.
                        if (index < stage.EditableContext.Count)
                        {
                            ThinkingContextItem ctx = stage.EditableContext[index];
                            // Clickable items get button semantics (role, tabindex 0) and an
                            // onclick that raises the parent's event. Non-clickable items get the
                            // same icon, name and badge spans, but no handler and no
                            // e-context-clickable class.
                            if (ctx?.Clickable == true)
                            {
                                builder.OpenElement(seq++, "span");
                                builder.AddAttribute(seq++, "class", GetContextItemCss(ctx));
                                builder.AddAttribute(seq++, "role", "button");
                                builder.AddAttribute(seq++, "tabindex", 0);
                                builder.AddAttribute(seq++, "title", ctx.TooltipText ?? string.Empty);
                                builder.AddAttribute(seq++, "data-clickable", ctx.Clickable ? "true" : "false");
                                // The lambda captures this ctx, so each span reports its own item
                                // when clicked.
                                builder.AddAttribute(seq++, "onclick", EventCallback.Factory.Create(this, () => OnContextItemClicked(ctx)));
                                // The icon span is added only for types that map to an icon class;
                                // Variable and Context map to none.
                                string contextIconCss = GetContextIconCss(ctx.Type);
                                if (!string.IsNullOrWhiteSpace(contextIconCss))
                                {
                                    builder.OpenElement(seq++, "span");
                                    builder.AddAttribute(seq++, "class", $"e-context-icon {contextIconCss}");
                                    builder.CloseElement();
                                }
                                builder.OpenElement(seq++, "span");
                                builder.AddAttribute(seq++, "class", "e-inline-context-name");
                                builder.AddContent(seq++, ctx.Name);
                                builder.CloseElement();
                                string badgeIconCss = GetBadgeIconCss(ctx.Badge);
                                if (!string.IsNullOrWhiteSpace(badgeIconCss))
                                {
                                    builder.OpenElement(seq++, "span");
                                    builder.AddAttribute(seq++, "class", $"e-context-badge e-icons {badgeIconCss}");
                                    builder.CloseElement();
                                }
                                builder.CloseElement();
                            }
                            else
                            {
                                builder.OpenElement(seq++, "span");
                                builder.AddAttribute(seq++, "class", $"e-inline-context-item {GetContextTypeClass(ctx.Type)}");
                                builder.AddAttribute(seq++, "title", ctx.TooltipText ?? string.Empty);
                                builder.AddAttribute(seq++, "data-clickable", ctx.Clickable ? "true" : "false");
                                string contextIconCss = GetContextIconCss(ctx.Type);
                                if (!string.IsNullOrWhiteSpace(contextIconCss))
                                {
                                    builder.OpenElement(seq++, "span");
                                    builder.AddAttribute(seq++, "class", $"e-context-icon {contextIconCss}");
                                    builder.CloseElement();
                                }
                                builder.OpenElement(seq++, "span");
                                builder.AddAttribute(seq++, "class", "e-inline-context-name");
                                builder.AddContent(seq++, ctx.Name);
                                builder.CloseElement();
                                string badgeIconCss = GetBadgeIconCss(ctx.Badge);
                                if (!string.IsNullOrWhiteSpace(badgeIconCss))
                                {
                                    builder.OpenElement(seq++, "span");
                                    builder.AddAttribute(seq++, "class", $"e-context-badge e-icons {badgeIconCss}");
                                    builder.CloseElement();
                                }
                                builder.CloseElement();
                            }
                        }
                        else
                        {
                            builder.AddContent(seq++, (MarkupString)RenderMarkdown(part));
                        }
                    }
                    else
                    {
                        // Plain text parts are encoded one by one, so newlines inside them still
                        // become <br />.
                        builder.AddContent(seq++, (MarkupString)RenderMarkdown(part));
                    }
                }
            };
        }
        /// <summary>
        /// Joins the base class, the type class and e-context-clickable. Trim drops the trailing
        /// space when the item is not clickable, so a non-clickable File item gives
        /// 'e-inline-context-item e-context-file'.
        /// </summary>
        private static string GetContextItemCss(ThinkingContextItem context)
        {
            if (context == null)
            {
                return "e-inline-context-item";
            }
            string typeClass = GetContextTypeClass(context.Type);
            string clickableClass = context.Clickable ? "e-context-clickable" : string.Empty;
            return $"{"e-inline-context-item"} {typeClass} {clickableClass}".Trim();
        }
        /// <summary>
        /// Forwards the item to Parent.EditableContextClicked. It does nothing when no parent is
        /// cascaded or the item is not clickable.
        /// </summary>
        private async Task OnContextItemClicked(ThinkingContextItem contextItem)
        {
            if (Parent == null)
            {
                return;
            }
            if (contextItem?.Clickable == true)
            {
                EditableContextClickedEventArgs args = new EditableContextClickedEventArgs { ContextItem = contextItem };
                await Parent.EditableContextClicked.InvokeAsync(args).ConfigureAwait(true);
            }
        }
        /// <summary>
        /// An empty result for Variable, Context or any unknown type suppresses the icon span in
        /// RenderStageContent.
        /// </summary>
        private static string GetContextIconCss(ThinkingContextType contextType)
        {
            return contextType switch
            {
                ThinkingContextType.File => "e-icons e-file-document",
                ThinkingContextType.Variable => string.Empty,
                ThinkingContextType.Search => "e-icons e-search",
                ThinkingContextType.Tool => "e-icons e-settings",
                ThinkingContextType.Result => "e-icons e-circle-info",
                ThinkingContextType.Context => string.Empty,
                _ => string.Empty
            };
        }
        /// <summary>
        /// Returns the icon class without the e-icons prefix, which the caller adds. None gives
        /// empty, so no badge span is rendered.
        /// </summary>
        private static string GetBadgeIconCss(ThinkingContextBadge badge)
        {
            return badge switch
            {
                ThinkingContextBadge.Success => "e-check",
                ThinkingContextBadge.Warning => "e-warning",
                ThinkingContextBadge.Failed => "e-error-treeview",
                ThinkingContextBadge.None => string.Empty,
                _ => string.Empty
            };
        }
        /// <summary>
        /// Unknown enum values fall back to e-context-generic, the same class as Context.
        /// </summary>
        private static string GetContextTypeClass(ThinkingContextType contextType)
        {
            return contextType switch
            {
                ThinkingContextType.File => "e-context-file",
                ThinkingContextType.Variable => "e-context-variable",
                ThinkingContextType.Search => "e-context-search",
                ThinkingContextType.Tool => "e-context-tool",
                ThinkingContextType.Result => "e-context-result",
                ThinkingContextType.Context => "e-context-generic",
                _ => "e-context-generic"
            };
        }
        #endregion
    }
}
