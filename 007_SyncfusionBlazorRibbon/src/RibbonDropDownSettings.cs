/*
 * Collects the text, icon, popup CSS class, popup items, event callbacks and extra HTML attributes
 * for a drop-down button inside a ribbon item, and hands the whole settings object to that item.
 * The link runs through the cascaded RibbonItem: once the component initializes it passes itself
 * to the item, and when it is disposed it drops that reference. Nothing here renders markup or
 * raises the callbacks; the item that receives this object is what uses them.
 */
using Syncfusion.Blazor.SplitButtons;
using System.ComponentModel;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Syncfusion.Blazor.Ribbon 
{
    /// <summary> 
    /// DropDown settings. 
    /// </summary>
    public class RibbonDropDownSettings : SfOwningComponentBase
	{
        /// <summary>
        /// Blazor fills this from the nearest enclosing cascading value of type RibbonItem. It
        /// stays null when the component sits outside one, which is why the register call uses a
        /// null-conditional.
        /// </summary>
        [CascadingParameter]
        internal RibbonItem Parent { get; set; }
		/// <summary>
        /// Gets the popup content`s CSS class. Helps to customize complete UI of the DropDown items.
        /// </summary>
        /// <seealso cref="Syncfusion.Blazor.SplitButtons.SplitButtonCssClass.Item"/>. 
        [Parameter] public string CssClass { get; set; } = string.Empty;
        /// <summary>
        /// Defines the text for the ribbon DropDown button.
        /// </summary>
        [Parameter] public string Content { get; set; } = string.Empty;
        /// <summary>
        /// Specifies a CSS class name to define  a custom button icon to the DropDown.
        /// It can also be used to add custom image in DropDown's button.
        /// </summary>
        [Parameter] public string IconCss { get; set; } = string.Empty;
        /// <summary>
        /// Specifies the button's popup. You can populate the button's popup pane with the list of popup items inside button tags.
        /// </summary>
        /// <seealso cref="Syncfusion.Blazor.SplitButtons.DropDownMenuItem"/> 
        [Parameter] public List<DropDownMenuItem> Items { get; set; }
        /// <summary>
        /// These event callbacks are only stored for the consumer. No code in this class invokes
        /// any of them, so they take effect only through whatever reads this settings object.
        /// </summary>
        [Parameter] public EventCallback<DropDownPopupCloseEventArgs> PopupClosing { get; set; }
        [Parameter] public EventCallback<DropDownPopupOpenEventArgs> PopupOpening { get; set; }
        [Parameter] public EventCallback<DropDownItemRenderEventArgs> ItemRendering { get; set; }
        [Parameter] public EventCallback Created { get; set; }
        [Parameter] public EventCallback<DropDownPopupOpenedEventArgs> PopupOpened { get; set; }
        [Parameter] public EventCallback<DropDownPopupClosedEventArgs> PopupClosed { get; set; }
        [Parameter] public EventCallback<DropDownItemSelectEventArgs> ItemSelecting { get; set; }

        /// <summary>
        /// Specifies the attributes for the DropDown. The attributes specified in this property will be applied to the wrapper element of the component.
        /// </summary>
        [Parameter(CaptureUnmatchedValues = true), EditorBrowsable(EditorBrowsableState.Never)]
        public Dictionary<string, object> HtmlAttributes { get; set; } = new Dictionary<string, object>();

        /// <summary>
        /// Called when RibbonDropDownSettings is created.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // Evaluates base class async lifecycle
            await base.OnInitializedAsync().ConfigureAwait(true);
            // This runs once per instance, after the first parameters are assigned, so the item is
            // handed this object only at initialization. Later parameter changes make no further
            // call from here. With ConfigureAwait(true) the call resumes on the captured
            // synchronization context.
            Parent?.UpdateDropDownSettings(this);
        }

        /// <summary>
        /// Dispose method for RibbonDropDownSettings component.
        /// </summary>
        /// <param name="disposing">True if disposing the RibbonDropDownSettings component.</param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if(disposing)
            {
                // This runs only when disposing is true, after the base class has finished its own
                // disposal. A call with disposing false leaves the link untouched.
                this.Parent = null;
            }
        }
    }

}
