/*
 * Declares a header toolbar child of SfChatUI with a width (auto by default) and an ItemClicked
 * callback. It registers itself with the parent on first initialization and cascades itself to the
 * items declared inside it.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor;
using Syncfusion.Blazor.InteractiveChat;
using Syncfusion.Blazor.InteractiveChat.Internal;
using Syncfusion.Blazor.Navigations;
namespace Syncfusion.Blazor.InteractiveChat
{
    #region Ignore in Documentation

    /// <summary>
    /// Keeps no item list itself; items declared in ChildContent reach it through the cascade built
    /// in BuildRenderTree.
    /// </summary>
    public class HeaderToolbar : SfOwningComponentBase
    {
        #region Internal Properties

        /// <summary>
        /// Gets or sets the cascaded SfChatUI parent component.
        /// </summary>
        [CascadingParameter]
        internal SfChatUI? Parent { get; set; }

        #endregion

        #region Property

        /// <summary>
        /// Gets or sets the inner elements inside the SfChatUI Header tag.
        /// Used to specify HeaderToolbarItems declartively.
        /// </summary>
        /// <value>The <see cref="RenderFragment"/> containing the child items declaration.</value>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Parameter]
        public RenderFragment ChildContent { get; set; }

        /// <summary>
        /// Gets or sets the <b>Width</b> for the Toolbar.
        /// </summary>
        [Parameter]
        public string Width { get; set; } = "auto";

        /// <summary>
        /// Gets or sets the event that is raised when a toolbar item is clicked.
        /// </summary>
        [Parameter]
        public EventCallback<ChatToolbarItemClickedEventArgs> ItemClicked { get; set; }

        #endregion

        /// <summary>
        /// Initializes the component and registers the toolbar settings with the parent SfChatUI control.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            // Without a cascaded SfChatUI the toolbar is never registered, though it still renders
            // its child content.
            if (Parent != null)
            {
                await Parent.UpdateChatHeaderToolbar(this);
            }
        }

        /// <summary>
        /// After base disposal, and only when disposing is true, the parent and child content
        /// references are cleared.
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
        /// Cascades this instance as HeaderToolbar, so a nested HeaderToolbarItem's Parent
        /// parameter binds to it by type.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<CascadingValue<HeaderToolbar>>(0);
            builder.AddAttribute(1, "Value", this);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(childBuilder => childBuilder.AddContent(3, ChildContent)));
            builder.CloseComponent();
        }
    }

    #endregion
}
