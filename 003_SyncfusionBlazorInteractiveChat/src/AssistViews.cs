/*
 * Declares the view children of SfAIAssistView. AssistViews only groups them and renders its
 * content. AssistView holds the templates of the built-in assist view (banner, whole view,
 * footer, prompt, response and suggestion items), its header text and icon and the clear-button
 * switch; CustomView adds a further header tab with a view template of its own. Each registers
 * itself with the cascaded SfAIAssistView once, on first initialization, and the assist view reads
 * the stored instance on each later render.
 */
using System.ComponentModel;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.InteractiveChat
{
    /// <summary>
    /// Container for the <see cref="AssistView"/> and <see cref="CustomView"/> tags of an
    /// SfAIAssistView; its children reach the assist view through the assist view's own cascade.
    /// </summary>
    public class AssistViews : SfOwningComponentBase
    {
        /// <summary>
        /// Gets or sets the view tags declared inside AssistViews.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Parameter]
        public RenderFragment ChildContent { get; set; }

        /// <summary>
        /// Renders the declared views in place.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddContent(0, ChildContent);
        }

        /// <summary>
        /// Clears the child content reference after base disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                ChildContent = null;
            }
        }
    }

    /// <summary>
    /// Settings and templates of the built-in assist view (the first header tab).
    /// </summary>
    public class AssistView : SfOwningComponentBase
    {
        /// <summary>
        /// Gets or sets the cascaded SfAIAssistView parent component.
        /// </summary>
        [CascadingParameter]
        internal SfAIAssistView? Parent { get; set; }

        /// <summary>
        /// Gets or sets the header text of the view's tab.
        /// </summary>
        [Parameter]
        public string Header { get; set; } = "AI Assist";

        /// <summary>
        /// Gets or sets the icon class of the view's tab and of the responses.
        /// </summary>
        [Parameter]
        public string IconCss { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the content shown while the conversation is empty.
        /// </summary>
        [Parameter]
        public RenderFragment? BannerTemplate { get; set; }

        /// <summary>
        /// Gets or sets a template that replaces the whole view (conversation and footer).
        /// </summary>
        [Parameter]
        public RenderFragment? ViewTemplate { get; set; }

        /// <summary>
        /// Gets or sets a template that replaces the prompt editor in the footer.
        /// </summary>
        [Parameter]
        public RenderFragment? FooterTemplate { get; set; }

        /// <summary>
        /// Gets or sets whether the footer shows a button that clears the typed prompt.
        /// </summary>
        [Parameter]
        public bool ShowClearButton { get; set; }

        /// <summary>
        /// Gets or sets the template of each prompt item.
        /// </summary>
        [Parameter]
        public RenderFragment<PromptItemTemplateContext>? PromptItemTemplate { get; set; }

        /// <summary>
        /// Gets or sets the template of each response item.
        /// </summary>
        [Parameter]
        public RenderFragment<ResponseItemTemplateContext>? ResponseItemTemplate { get; set; }

        /// <summary>
        /// Gets or sets the template of each prompt suggestion.
        /// </summary>
        [Parameter]
        public RenderFragment<PromptSuggestionItemTemplateContext>? PromptSuggestionItemTemplate { get; set; }

        /// <summary>
        /// Registers the view with the parent; without a cascaded SfAIAssistView nothing happens.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            if (Parent != null)
            {
                await Parent.UpdateViewProperties(this);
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
                Parent = null;
            }
        }
    }

    /// <summary>
    /// An additional view of the assist view, shown as its own header tab.
    /// </summary>
    public class CustomView : SfOwningComponentBase
    {
        /// <summary>
        /// Gets or sets the cascaded SfAIAssistView parent component.
        /// </summary>
        [CascadingParameter]
        internal SfAIAssistView? Parent { get; set; }

        /// <summary>
        /// Gets or sets the header text of the view's tab.
        /// </summary>
        [Parameter]
        public string Header { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the icon class of the view's tab.
        /// </summary>
        [Parameter]
        public string IconCss { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the content of the view.
        /// </summary>
        [Parameter]
        public RenderFragment? ViewTemplate { get; set; }

        /// <summary>
        /// Adds the view to the parent's custom views; without a cascaded SfAIAssistView nothing
        /// happens.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            if (Parent != null)
            {
                await Parent.UpdateCustomViewProperties(this);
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
                Parent = null;
            }
        }
    }
}
