/*
 * Describes a set of buttons shown as one group inside a ribbon item: a header, a selection mode,
 * the button list and a click callback. RibbonGroupButtonSettings registers itself with the
 * cascaded RibbonItem when it initializes and clears that reference when it is disposed.
 * GroupButtonItem is a plain data class for each button, carrying its icon, text, key tip,
 * selected flag, attributes and tooltip.
 */
using Syncfusion.Blazor.Buttons;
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
    /// Group button settings.
    /// </summary>
    public class RibbonGroupButtonSettings : SfOwningComponentBase
	{
        /// <summary>
        /// Blazor cascades this from the enclosing RibbonItem. It is also marked for
        /// System.Text.Json to skip, so a serialized copy of these settings carries no link back to
        /// the item.
        /// </summary>
        [CascadingParameter]
        [JsonIgnore]
        internal RibbonItem Parent { get; set; }
        
        /// <summary>
        /// Specifies the attributes for the Ribbon GroupButtonSettings. The attributes specified in this property will be applied to the wrapper element of the component.
        /// </summary>
        [Parameter(CaptureUnmatchedValues = true), EditorBrowsable(EditorBrowsableState.Never)]
        public Dictionary<string, object> HtmlAttributes { get; set; } = new Dictionary<string, object>();
        /// <summary>
        /// Specifies the header text for each item of GroupButton.
        /// </summary>
        [Parameter] public string HeaderText { get; set; } = string.Empty;

        /// <summary>
        /// Specifies the type of selection in the GroupButton. They are,
        ///* Single -  It allows the user to select only one item in the GroupButton.
        ///* multiple -  It allows the user to select any number of items in the GroupButton.
        ///* None - In this mode, disables the sliding animation effect when selecting an item, providing
        ///*   a standard selection behavior without the default movement animation.
        /// </summary>
        [Parameter] public GroupButtonSelection Selection { get; set; }
        /// <summary>
        /// Specifies the item collection in the GroupButton.
        /// </summary>
        [Parameter] public List<GroupButtonItem> Items { get; set; }
        /// <summary>
        /// This callback is stored for the consumer; this class does not raise it. Selection,
        /// above, has no initializer, so it holds the GroupButtonSelection member whose underlying
        /// value is zero.
        /// </summary>
        [Parameter] public EventCallback<GroupButtonClickEventArgs> ItemClick { get; set; }

        /// <summary>
        /// Called when RibbonGroupButtonSettings is created.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // Evaluates base class async lifecycle
            await base.OnInitializedAsync().ConfigureAwait(true);
            // This hands the object to the item once. Items is still null at this point unless the
            // markup supplied a list.
            Parent?.UpdateGroupButtonSettings(this);
        }

        /// <summary>
        /// Dispose method for GroupButtonSettings component.
        /// </summary>
        /// <param name="disposing">True if disposing the GroupButtonSettings component.</param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if(disposing)
            {
                // Only the disposing-true path clears the link, after base disposal.
                this.Parent = null;
            }
        }
    }

    /// <summary>
    /// Group button item properties.
    /// </summary>
    public class GroupButtonItem
    {
        /// <summary>
        /// Sets the icon for Ribbon GroupButton button.
        /// </summary>
        [Parameter] public string IconCss { get; set; } = string.Empty;
        /// <summary>
        /// Sets the HTML attributes to use it as custom styling.
        /// </summary>
        [Parameter(CaptureUnmatchedValues = true), EditorBrowsable(EditorBrowsableState.Never)]
        public Dictionary<string, object> HtmlAttributes { get; set; } = new Dictionary<string, object>();
        /// <summary>
        /// Specifies the key tip for the GroupButton button.
        /// </summary>
        [Parameter] public string KeyTip { get; set; }
        /// <summary>
        /// Specifies the header text of each Ribbon GroupButton button.
        /// </summary>
        [Parameter] public string Content { get; set; } = string.Empty;
        /// <summary>
        /// When 'selected' set to true, that particular Ribbon GroupButton button will be active.
        /// </summary>
        [Parameter] public bool Selected { get; set; }
        /// <summary>
        /// This plain property has no [Parameter] and is set in C# like the rest of this object; it
        /// is null unless assigned. KeyTip, unlike the other strings in this class, also starts as
        /// null rather than empty.
        /// </summary>
        public RibbonTooltipSettings RibbonTooltipSettings { get; set; }
    }

}
