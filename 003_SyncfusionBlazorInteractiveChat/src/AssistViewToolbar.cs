/*
 * Declares the toolbars of SfAIAssistView and their items: the header toolbar (AssistViewToolbar),
 * the toolbars under each prompt and each response (PromptToolbar, ResponseToolbar) and the
 * footer toolbar beside the prompt editor (AssistViewFooterToolbar); their base, ChatToolbarBase,
 * also serves the inline assistant's InlineToolbar. A toolbar cascades itself to its items and
 * registers with the cascaded assist view; each item registers once, on first
 * initialization, in the list its kind belongs to. The assist view also creates items with new()
 * for its built-in buttons and for click arguments, and fills them through the internal Update
 * methods below.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.Navigations;

namespace Syncfusion.Blazor.InteractiveChat
{
    /// <summary>
    /// What the toolbars of the assist view and of the inline assistant share: the cascaded parent,
    /// the items declared inside the tag, registration with the parent on first initialization
    /// (without a cascaded parent nothing happens, though the items still render), and the cascade
    /// of the toolbar to its items under its own type.
    /// </summary>
    public abstract class ChatToolbarBase<TToolbar, TParent> : SfOwningComponentBase
        where TToolbar : ChatToolbarBase<TToolbar, TParent>
        where TParent : class
    {
        /// <summary>
        /// Gets or sets the cascaded parent component.
        /// </summary>
        [CascadingParameter]
        internal TParent? Parent { get; set; }

        /// <summary>
        /// Gets or sets the toolbar items declared inside the tag.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Parameter]
        public RenderFragment ChildContent { get; set; }

        internal abstract Task RegisterAsync(TParent parent);

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            if (Parent != null)
            {
                await RegisterAsync(Parent);
            }
        }

        /// <summary>
        /// Clears the parent and child content references after base disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                Parent = null;
                ChildContent = null;
            }
        }

        /// <summary>
        /// Cascades this toolbar to the items declared inside it.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<CascadingValue<TToolbar>>(0);
            builder.AddAttribute(1, "Value", (TToolbar)this);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(childBuilder => childBuilder.AddContent(3, ChildContent)));
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// The header toolbar of the assist view; its items are shown after the view tabs.
    /// </summary>
    public class AssistViewToolbar : ChatToolbarBase<AssistViewToolbar, SfAIAssistView>
    {
        /// <summary>
        /// Gets or sets the event raised when one of the toolbar's items is clicked.
        /// </summary>
        [Parameter]
        public EventCallback<AssistViewToolbarItemClickedEventArgs> ItemClicked { get; set; }

        internal override Task RegisterAsync(SfAIAssistView parent) => parent.UpdateAIAssistToolbarView(this);
    }

    /// <summary>
    /// The toolbar shown under each prompt; a width other than auto or an ItemClicked handler shows
    /// it even without items.
    /// </summary>
    public class PromptToolbar : ChatToolbarBase<PromptToolbar, SfAIAssistView>
    {
        /// <summary>
        /// Gets or sets the width of the toolbar.
        /// </summary>
        [Parameter]
        public string Width { get; set; } = "auto";

        /// <summary>
        /// Gets or sets the event raised when an item of a prompt's toolbar is clicked.
        /// </summary>
        [Parameter]
        public EventCallback<AssistViewToolbarItemClickedEventArgs> ItemClicked { get; set; }

        internal override Task RegisterAsync(SfAIAssistView parent) => parent.UpdatePromptToolbarView(this);
    }

    /// <summary>
    /// The toolbar shown under each response; a width other than auto or an ItemClicked handler
    /// shows it even without items.
    /// </summary>
    public class ResponseToolbar : ChatToolbarBase<ResponseToolbar, SfAIAssistView>
    {
        /// <summary>
        /// Gets or sets the width of the toolbar.
        /// </summary>
        [Parameter]
        public string Width { get; set; } = "auto";

        /// <summary>
        /// Gets or sets the event raised when an item of a response's toolbar is clicked.
        /// </summary>
        [Parameter]
        public EventCallback<AssistViewToolbarItemClickedEventArgs> ItemClicked { get; set; }

        internal override Task RegisterAsync(SfAIAssistView parent) => parent.UpdateResponseToolbarView(this);
    }

    /// <summary>
    /// The footer toolbar beside the prompt editor; its items replace or join the built-in attach,
    /// speech, clear and send buttons.
    /// </summary>
    public class AssistViewFooterToolbar : ChatToolbarBase<AssistViewFooterToolbar, SfAIAssistView>
    {
        /// <summary>
        /// Gets or sets where the toolbar sits relative to the prompt editor.
        /// </summary>
        [Parameter]
        public ToolbarPosition ToolbarPosition { get; set; } = ToolbarPosition.Inline;

        /// <summary>
        /// Gets or sets the event raised when a footer item is clicked; setting Cancel skips the
        /// built-in action of the item.
        /// </summary>
        [Parameter]
        public EventCallback<AssistViewToolbarItemClickedEventArgs> ItemClick { get; set; }

        internal override Task RegisterAsync(SfAIAssistView parent) => parent.UpdateFooterToolbar(this);
    }
}
