/*
 * Declares one header toolbar item as a child component. It holds text, icon, item type,
 * visibility, tooltip, tab index, CSS class, a disabled flag and an optional template. It receives
 * two cascaded values, the enclosing HeaderToolbar and the SfChatUI, but registers itself only
 * with the SfChatUI, once, on first initialization. Its settings therefore reach the chat
 * component through that registration rather than through the HeaderToolbar.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components;
using Syncfusion.Blazor;
using Syncfusion.Blazor.Navigations;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Syncfusion.Blazor;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.InteractiveChat;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.DropDowns;
namespace Syncfusion.Blazor.InteractiveChat
{
    #region Ignore in Documentation

    public class HeaderToolbarItem : SfOwningComponentBase
    {
        #region Internal Properties

        /// <summary>
        /// Both cascading parameters bind by type: Parent from an enclosing HeaderToolbar and
        /// BaseParent from an SfChatUI ancestor. Either stays null when no ancestor cascades a
        /// value of that type, so an item outside a HeaderToolbar can still get BaseParent.
        /// </summary>
        [CascadingParameter]
        internal HeaderToolbar? Parent { get; set; }

        [CascadingParameter]
        internal SfChatUI? BaseParent { get; set; }
        #endregion

        #region Property

        /// <summary>
        /// Gets or sets the <b>Text</b> for the HeaderToolbarItem.
        /// </summary>
        [Parameter]
        public string Text { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the <b>IconCss</b> for the HeaderToolbarItem.
        /// </summary>
        [Parameter]
        public string IconCss { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the <b>Type</b> for the HeaderToolbarItem.
        /// </summary>
        [Parameter]
        public ItemType Type { get; set; }

        /// <summary>
        /// Gets or sets the <b>Visible</b> for the HeaderToolbarItem.
        /// </summary>
        [Parameter]
        public bool Visible { get; set; } = true;

        /// <summary>
        /// Gets or sets the <b>Tooltip</b> for the HeaderToolbarItem.
        /// </summary>
        [Parameter]
        public string Tooltip { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the <b>TabIndex</b> for the HeaderToolbarItem.
        /// </summary>
        [Parameter]
        public int TabIndex { get; set; } = -1;

        /// <summary>
		/// Gets or sets the custom 'CssClass' for the HeaderToolbeItem. 
		/// </summary>
		[Parameter]
        public string CssClass { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the <b>Disabled</b> for the HeaderToolbarItem.
        /// </summary>
        [Parameter]
        public bool Disabled { get; set; }

        /// <summary>
		/// Gets or sets the custom template for the HeaderToolbarItem.
		/// </summary>
        [Parameter]
        public RenderFragment? Template { get; set; }

        #endregion

        #region Function

        /// <summary>
        /// Registration goes to BaseParent rather than Parent. An item therefore registers even
        /// when no HeaderToolbar encloses it, and never registers when no SfChatUI ancestor exists.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            if (BaseParent != null)
            {
                await BaseParent.UpdateChatToolbarItem(this);
            }
        }

        /// <summary>
        /// After base disposal, and only when disposing is true, both cascaded references are
        /// cleared.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                Parent = null;
                BaseParent = null;
            }
        }

        #endregion
    }

    #endregion
}
