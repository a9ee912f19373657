/*
 * Declares the children of SfInlineAIAssist: the footer toolbar (InlineToolbar) and its items
 * (InlineToolbarItem), the command menu listed when the editor is empty (CommandMenu) and the
 * actions offered on a generated response (ResponseActions). Each registers with the cascaded
 * inline assistant once, on first initialization; the toolbar also cascades itself to its items.
 * The assistant creates items with new() for its built-in send and dictation buttons and for
 * click arguments, and fills them through the internal Update methods.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Syncfusion.Blazor.Navigations;

namespace Syncfusion.Blazor.InteractiveChat
{
    /// <summary>
    /// The footer toolbar of the inline assistant.
    /// </summary>
    public class InlineToolbar : ChatToolbarBase<InlineToolbar, SfInlineAIAssist>
    {
        /// <summary>
        /// Gets or sets where the toolbar sits relative to the editor.
        /// </summary>
        [Parameter]
        public ToolbarPosition ToolbarPosition { get; set; } = ToolbarPosition.Inline;

        /// <summary>
        /// Gets or sets the event raised when a footer item is clicked; setting Cancel skips the
        /// built-in action of the item.
        /// </summary>
        [Parameter]
        public EventCallback<ToolbarItemClickEventArgs> ItemClick { get; set; }

        internal override Task RegisterAsync(SfInlineAIAssist parent) => parent.UpdateFooterToolbar(this);
    }

    /// <summary>
    /// One item of the inline assistant's footer toolbar; the built-in send and dictation buttons are
    /// recognised by its icon class.
    /// </summary>
    public class InlineToolbarItem : ChatToolbarItemBase<SfInlineAIAssist>
    {
        [Parameter]
        public ItemAlign Align { get; set; } = ItemAlign.Right;

        [Parameter]
        public Dictionary<string, object> HtmlAttributes { get; set; }

        internal override Task RegisterWithParent(SfInlineAIAssist parent) => parent.UpdateFooterToolbarItems(this);

        internal void UpdateFooterToolbar(string tooltip, string iconCss) => UpdateButton(tooltip, iconCss);

        /// <summary>
        /// Copies a clicked toolbar item, or else another item, into this item, with its alignment
        /// and HTML attributes. A non-null iconCss replaces the copied icon.
        /// </summary>
        internal void UpdateFooterToolbar(ToolbarItem item, InlineToolbarItem source = null, string iconCss = null)
        {
            CopyFrom(item, source, iconCss);
            if (item != null)
            {
                Align = item.Align;
                HtmlAttributes = item.HtmlAttributes;
            }
            else if (source != null)
            {
                Align = source.Align;
                HtmlAttributes = source.HtmlAttributes;
            }
        }

        internal void UpdateFooterToolbarVisiblity(bool isVisibility, bool value) => UpdateVisibility(isVisibility, value);
    }

    /// <summary>
    /// The commands the inline assistant lists while its editor is empty; choosing one sends its
    /// prompt unless ItemSelect cancels it.
    /// </summary>
    public class CommandMenu : SfOwningComponentBase
    {
        [CascadingParameter]
        internal SfInlineAIAssist? Parent { get; set; }

        [Parameter]
        public List<CommandItem> Commands { get; set; } = new List<CommandItem>();

        [Parameter]
        public string PopupHeight { get; set; } = "auto";

        [Parameter]
        public string PopupWidth { get; set; } = "auto";

        [Parameter]
        public EventCallback<CommandItemSelectEventArgs> ItemSelect { get; set; }

        /// <summary>
        /// Registers the menu with the parent.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            if (Parent != null)
            {
                await Parent.UpdateCommandSettings(this);
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                Parent = null;
            }
        }
    }

    /// <summary>
    /// Extra actions offered on a generated response, after the built-in Accept and Discard.
    /// </summary>
    public class ResponseActions : SfOwningComponentBase
    {
        [CascadingParameter]
        internal SfInlineAIAssist? Parent { get; set; }

        [Parameter]
        public List<ResponseItem> Items { get; set; } = new List<ResponseItem>();

        [Parameter]
        public EventCallback<ResponseItemSelectEventArgs> ItemSelect { get; set; }

        /// <summary>
        /// Registers the actions with the parent.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            if (Parent != null)
            {
                await Parent.UpdateResponseSettings(this);
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                Parent = null;
            }
        }
    }
}
