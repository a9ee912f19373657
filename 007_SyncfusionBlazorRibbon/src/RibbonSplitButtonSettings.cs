/*
 * Holds the text, icon, popup CSS class, popup items, attributes and callbacks for a split button
 * in a ribbon item, and registers the object with the cascaded RibbonItem during initialization.
 * It follows the same register-then-clear pattern as the drop-down settings. Its callback set
 * differs: it adds Clicked and reports ItemSelected rather than a selecting event.
 */
using Syncfusion.Blazor.SplitButtons;
using System.ComponentModel;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using System.Text.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Syncfusion.Blazor.Ribbon 
{
    /// <summary> 
    /// SplitButton settings.
    /// </summary>
    public class RibbonSplitButtonSettings : SfOwningComponentBase
	{
        /// <summary>
        /// Blazor cascades this from the nearest enclosing RibbonItem. It is null outside one, so
        /// the register call is guarded with a null-conditional.
        /// </summary>
        [CascadingParameter]
        internal RibbonItem Parent { get; set; }
		/// <summary>
        /// Gets the popup content`s CSS class. Helps to customize complete UI of the popup items.
        /// </summary>
        /// <seealso cref="Syncfusion.Blazor.SplitButtons.SplitButtonCssClass.Item"/>. 
        [Parameter] public string CssClass { get; set; } = string.Empty;
        /// <summary>
        /// Defines the text for the ribbon split button.
        /// </summary>
        [Parameter] public string Content { get; set; } = string.Empty;
        /// <summary>
        /// Specifies a CSS class name to define  a custom button icon to the split button.
        /// It can also be used to add custom image in split button.
        /// </summary>
        [Parameter] public string IconCss { get; set; } = string.Empty;
        /// <summary>
        /// Specifies the button's popup. You can populate the button's popup pane with the list of popup items inside button tags.
        /// </summary>
        /// <seealso cref="Syncfusion.Blazor.SplitButtons.DropDownMenuItem"/> 
        [Parameter] public List<DropDownMenuItem> Items { get; set; }
        /// <summary>
        /// None of these callbacks is invoked in this class; they travel with the settings object
        /// to the item. Unmatched attributes on the component tag go into HtmlAttributes below, and
        /// Blazor allows only one capturing parameter per component.
        /// </summary>
        [Parameter] public EventCallback<SplitButtonPopupCloseEventArgs> PopupClosing { get; set; }
        [Parameter] public EventCallback<SplitButtonPopupOpenEventArgs> PopupOpening { get; set; }
        [Parameter] public EventCallback<SplitButtonItemRenderEventArgs> ItemRendering { get; set; }
        [Parameter] public EventCallback Created { get; set; }
        [Parameter] public EventCallback<SplitButtonPopupOpenedEventArgs> PopupOpened { get; set; }
        [Parameter] public EventCallback<SplitButtonPopupClosedEventArgs> PopupClosed { get; set; }
        [Parameter] public EventCallback<SplitButtonItemSelectedEventArgs> ItemSelected { get; set; }
        [Parameter] public EventCallback<SplitButtonClickedEventArgs> Clicked { get; set; }

        /// <summary>
        /// Specifies the attributes for the SplitButton. The attributes specified in this property will be applied to the wrapper element of the component.
        /// </summary>
        [Parameter(CaptureUnmatchedValues = true), EditorBrowsable(EditorBrowsableState.Never)]
        public Dictionary<string, object> HtmlAttributes { get; set; } = new Dictionary<string, object>();

        /// <summary>
        /// Called when RibbonSplitButtonSettings is created.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // Evaluates base class async lifecycle
            await base.OnInitializedAsync().ConfigureAwait(true);
            // This is called once per instance, after the first parameters are set.
            // ConfigureAwait(true) keeps the continuation on the captured context, so the item is
            // updated there. Later parameter changes do not repeat this call.
            Parent?.UpdateSplitButtonSettings(this);
        }

        /// <summary>
        /// Dispose method for RibbonSplitButtonSettings component.
        /// </summary>
        /// <param name="disposing">True if disposing the RibbonSplitButtonSettings component.</param>
        protected override void Dispose(bool disposing)
        {
            // Base disposal runs first. The parent link is cleared afterwards, and only on the
            // disposing-true path.
            base.Dispose(disposing);
            if(disposing)
            {
                this.Parent = null;
            }
        }
    }
}
