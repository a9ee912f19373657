/*
 * Carries the file menu's caption, visibility, key tip, animation, tooltip, menu items, templates
 * and event callbacks, and registers them with the enclosing ribbon. Unlike the button settings,
 * its cascaded parent is the SfRibbon itself rather than a RibbonItem, so it configures the ribbon
 * as a whole instead of one item. Registration happens once during initialization, and the back
 * reference is cleared on disposal. TooltipSettings is a plain RibbonTooltipSettings object passed
 * in as a parameter, not a child component.
 */
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.SplitButtons;
using System.ComponentModel;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Syncfusion.Blazor.Inputs;

namespace Syncfusion.Blazor.Ribbon 
{
    /// <summary> 
    /// FileMenu settings. 
    /// </summary>
    public class RibbonFileMenuSettings : SfOwningComponentBase
	{
        /// <summary>
        /// Blazor cascades this from the enclosing SfRibbon. It is null when none is present, and
        /// in that case initialization registers nothing.
        /// </summary>
        [CascadingParameter]
        internal SfRibbon Parent { get; set; }
		/// <summary>
        /// Defines the text for the file menu.
        /// </summary>
        [Parameter] public string Text { get; set; } = "File";
        /// <summary>
        /// If `Visible` is set to true, the file menu will show.
        /// </summary>
        [Parameter] public bool Visible { get; set; }
        /// <summary>
        /// Specifies the key tip(shortcuts) for each Ribbon file menu item. To access by pressing "Alt" + "keyTips" on the keyboard ,
        /// instead of using a mouse.
        /// </summary>
        [Parameter] public string KeyTip { get; set; } = string.Empty;

        /// <summary>
        /// If `showItemOnClick` set to true, when dynamically added file menu items will be shown.
        /// </summary>
        [Parameter] public bool ShowItemOnClick { get; set; }

        /// <summary>
        /// Specifies the animation configuration settings when we using custom popup.
        /// </summary>
        [Parameter] public MenuAnimationSettings AnimationSettings { get; set; }

        /// <summary>
        /// Customize the tooltip for each FileMenu item.
        /// </summary>
        [Parameter] public RibbonTooltipSettings TooltipSettings { get; set; }

        /// <summary>
        /// Specifies the items of the file menu.
        /// </summary>
        [Parameter] public List<MenuItem> MenuItems { get; set; }
        /// <summary>
        /// ItemTemplate receives each MenuItem as its context, while PopupTemplate takes no
        /// context. The callbacks that follow are only stored, since nothing in this class invokes
        /// them.
        /// </summary>
        [Parameter] public RenderFragment<MenuItem> ItemTemplate { get; set; }
        [Parameter] public RenderFragment PopupTemplate { get; set; }
        [Parameter] public EventCallback<FileMenuCloseEventArgs> FileMenuClosing { get; set; }
        [Parameter] public EventCallback<FileMenuOpenEventArgs> FileMenuOpening { get; set; }
        [Parameter] public EventCallback<FileMenuItemRenderEventArgs> FileMenuItemRendering { get; set; }
        [Parameter] public EventCallback<FileMenuClosedEventArgs> FileMenuClosed { get; set; }
        [Parameter] public EventCallback<FileMenuOpenedEventArgs> FileMenuOpened { get; set; }
        [Parameter] public EventCallback<FileMenuItemSelectEventArgs> ItemSelecting { get; set; }

        /// <summary>
        /// Specifies the attributes for the Ribbon FileMenu. The attributes specified in this property will be applied to the wrapper element of the component.
        /// </summary>
        [Parameter(CaptureUnmatchedValues = true), EditorBrowsable(EditorBrowsableState.Never)]
        public Dictionary<string, object> HtmlAttributes { get; set; } = new Dictionary<string, object>();

        /// <summary>
        /// Called when RibbonFileMenuSettings is created.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // Evaluates base class async lifecycle
            await base.OnInitializedAsync().ConfigureAwait(true);
            // This passes this instance to the ribbon once, after the first parameters are
            // assigned. Without explicit values, the object handed over carries the caption
            // "File", Visible false, ShowItemOnClick false and an empty key tip.
            Parent?.UpdateFileMenuSettings(this);
        }

        /// <summary>
        /// Dispose method for FileMenuSettings component.
        /// </summary>
        /// <param name="disposing">True if disposing the FileMenuSettings component.</param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if(disposing)
            {
                // The ribbon reference is cleared only on the disposing-true path, after base
                // disposal has run. The SfRibbon may still hold its own reference to this object.
                this.Parent = null;
            }
        }
    }

}
