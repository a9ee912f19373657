/*
 * Declares the items of the assist view's toolbars. ChatToolbarItemBase holds what they share
 * with the inline assistant's InlineToolbarItem. AssistViewToolbarItem is a header toolbar item;
 * PromptToolbarItem and ResponseToolbarItem derive from it and go to the prompt and response
 * toolbars; AssistViewFooterToolbarItem adds an alignment and HTML attributes for the footer. Each
 * registers once, on first initialization, with the cascaded SfAIAssistView. The assist view
 * also makes items with new() and fills them through the Update methods: from a tooltip and an
 * icon class (its built-in buttons), or as a copy of a clicked toolbar item or of another item,
 * optionally with a different icon.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Syncfusion.Blazor.Navigations;

namespace Syncfusion.Blazor.InteractiveChat
{
    /// <summary>
    /// What a toolbar item of the assist view and of the inline assistant share: its options,
    /// registration with the cascaded parent, and filling it as a built-in button or as a copy.
    /// </summary>
    public abstract class ChatToolbarItemBase<TParent> : SfOwningComponentBase where TParent : class
    {
        /// <summary>
        /// Gets or sets the cascaded parent the item registers with.
        /// </summary>
        [CascadingParameter]
        internal TParent? BaseParent { get; set; }

        /// <summary>
        /// Gets or sets the text of the item.
        /// </summary>
        [Parameter]
        public string Text { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the icon class of the item; the built-in actions are recognised by it.
        /// </summary>
        [Parameter]
        public string IconCss { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the kind of the item (button, separator or input).
        /// </summary>
        [Parameter]
        public ItemType Type { get; set; }

        /// <summary>
        /// Gets or sets whether the item is shown.
        /// </summary>
        [Parameter]
        public bool Visible { get; set; } = true;

        /// <summary>
        /// Gets or sets whether the item is disabled.
        /// </summary>
        [Parameter]
        public bool Disabled { get; set; }

        /// <summary>
        /// Gets or sets the tooltip text of the item.
        /// </summary>
        [Parameter]
        public string Tooltip { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the tab index of the item.
        /// </summary>
        [Parameter]
        public int TabIndex { get; set; } = -1;

        /// <summary>
        /// Gets or sets the CSS class of the item.
        /// </summary>
        [Parameter]
        public string CssClass { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets a template that replaces the item's content.
        /// </summary>
        [Parameter]
        public RenderFragment? Template { get; set; }

        /// <summary>
        /// Registers the item once; without a cascaded parent nothing happens.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            if (BaseParent != null)
            {
                await RegisterWithParent(BaseParent);
            }
        }

        internal abstract Task RegisterWithParent(TParent parent);

        /// <summary>
        /// Sets the tooltip and icon of a built-in button; an empty tooltip lets the parent show its
        /// default text.
        /// </summary>
        protected void UpdateButton(string tooltip, string iconCss)
        {
            Tooltip = tooltip;
            IconCss = iconCss;
        }

        /// <summary>
        /// Copies a clicked toolbar item, or else another item, into this item. A non-null iconCss
        /// replaces the copied icon.
        /// </summary>
        protected void CopyFrom(ToolbarItem item, ChatToolbarItemBase<TParent> source, string iconCss)
        {
            if (item != null)
            {
                Text = item.Text;
                IconCss = item.PrefixIcon;
                Type = item.Type;
                Visible = item.Visible;
                Disabled = item.Disabled;
                Tooltip = item.TooltipText;
                TabIndex = item.TabIndex;
                CssClass = item.CssClass;
                Template = item.Template;
            }
            else if (source != null)
            {
                Text = source.Text;
                IconCss = source.IconCss;
                Type = source.Type;
                Visible = source.Visible;
                Disabled = source.Disabled;
                Tooltip = source.Tooltip;
                TabIndex = source.TabIndex;
                CssClass = source.CssClass;
                Template = source.Template;
            }

            if (iconCss != null)
            {
                IconCss = iconCss;
            }
        }

        /// <summary>
        /// Sets either the visibility (isVisibility true) or the disabled state (false) to value.
        /// </summary>
        protected void UpdateVisibility(bool isVisibility, bool value)
        {
            if (isVisibility)
            {
                Visible = value;
            }
            else
            {
                Disabled = value;
            }
        }

        /// <summary>
        /// Clears the parent reference after base disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                BaseParent = null;
            }
        }
    }

    /// <summary>
    /// One toolbar item of the assist view.
    /// </summary>
    public class AssistViewToolbarItem : ChatToolbarItemBase<SfAIAssistView>
    {
        /// <summary>
        /// Adds the item to the header toolbar items; derived items go to their own toolbars.
        /// </summary>
        internal override Task RegisterWithParent(SfAIAssistView parent) => parent.UpdateAssistToolbarItemViewTemplate(this);

        internal void UpdateAssistViewToolbar(string tooltip, string iconCss) => UpdateButton(tooltip, iconCss);

        internal void UpdateAssistViewToolbar(ToolbarItem item, AssistViewToolbarItem source = null, string iconCss = null) => CopyFrom(item, source, iconCss);

        internal void UpdateAssistViewToolbarVisiblity(bool isVisibility, bool value) => UpdateVisibility(isVisibility, value);
    }

    /// <summary>
    /// An item of the toolbar shown under each prompt.
    /// </summary>
    public class PromptToolbarItem : AssistViewToolbarItem
    {
        internal override Task RegisterWithParent(SfAIAssistView parent) => parent.UpdatePromptToolbarViewTemplate(this);
    }

    /// <summary>
    /// An item of the toolbar shown under each response.
    /// </summary>
    public class ResponseToolbarItem : AssistViewToolbarItem
    {
        internal override Task RegisterWithParent(SfAIAssistView parent) => parent.UpdateResponseToolbarViewTemplate(this);
    }

    /// <summary>
    /// An item of the footer toolbar; left-aligned items sit before the editor when the toolbar is
    /// inline.
    /// </summary>
    public class AssistViewFooterToolbarItem : AssistViewToolbarItem
    {
        /// <summary>
        /// Gets or sets the alignment of the item.
        /// </summary>
        [Parameter]
        public ItemAlign Align { get; set; } = ItemAlign.Right;

        /// <summary>
        /// Gets or sets extra HTML attributes of the item's element.
        /// </summary>
        [Parameter]
        public Dictionary<string, object> HtmlAttributes { get; set; }

        internal override Task RegisterWithParent(SfAIAssistView parent) => parent.UpdateFooterToolbarItems(this);

        /// <summary>
        /// Replaces the item's HTML attributes.
        /// </summary>
        internal void UpdateAssistViewToolbarAttributes(Dictionary<string, object> htmlAttributes)
        {
            HtmlAttributes = htmlAttributes;
        }
    }
}
