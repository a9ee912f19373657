/*
 * Configures an image gallery inside a ribbon item: how many items show per row, the popup size,
 * the selected item, item templates, event callbacks and the groups of items to show.
 * RibbonGallerySettings is the component part; it registers with the cascaded RibbonItem on
 * initialization and drops the link on disposal. GalleryGroup and GalleryItem are plain data
 * classes that fill its Groups list, each group holding its own items, header, CSS class and item
 * sizing.
 */
using Syncfusion.Blazor.SplitButtons;
using Syncfusion.Blazor.Notifications;
using Syncfusion.Blazor.Popups;
using System.ComponentModel;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Syncfusion.Blazor.Inputs;
using System.Text.Json.Serialization;

namespace Syncfusion.Blazor.Ribbon 
{
    /// <summary> 
    /// Gallery settings.
    /// </summary>
    public class RibbonGallerySettings : SfOwningComponentBase
	{
        /// <summary>
        /// This is the cascaded RibbonItem. It is null outside an item, so registration is then
        /// skipped.
        /// </summary>
        [CascadingParameter]
        internal RibbonItem Parent { get; set; }
        /// <summary>
        /// Specifies the number of gallery items to be displayed in the row wise.
        /// </summary>
        [Parameter] public int ItemCount { get; set; } = 3;
        /// <summary>
        /// Specifies the collection of gallery groups.
        /// </summary>
        [Parameter] public List<GalleryGroup> Groups { get; set; }
        /// <summary>
        /// Controls the height of the ribbon gallery.
        /// </summary>
        [Parameter] public string PopupHeight { get; set; } = "auto";
        /// <summary>
        /// Set the width of the gallery popup.
        /// </summary>
        [Parameter] public string PopupWidth { get; set; } = "auto";
        /// <summary>
        /// Defines the index of the gallery item that is selected in a group.
        /// </summary>
        [Parameter] public int SelectedItemIndex { get; set; }
        [Parameter] public EventCallback<int> SelectedItemIndexChanged { get; set; }
        /// <summary>
        /// This is not a parameter and is never assigned in this class, so markup cannot set it. It
        /// stays at the int default of 0 unless other code assigns it.
        /// </summary>
        internal int SelectedGroupIndex { get; set; }
        /// <summary>
        /// Specifies the template for items in the gallery control.
        /// </summary>
        [Parameter][JsonIgnore] public RenderFragment<GalleryItemContext> Template { get; set; }
        /// <summary>
        /// Specifies the template for items in the gallery popup.
        /// </summary>
        [Parameter][JsonIgnore] public RenderFragment<GalleryItemContext> PopupTemplate { get; set; }
        /// <summary>
        /// None of these callbacks is raised here. The JsonIgnore on the two templates above makes
        /// System.Text.Json skip those delegate-valued properties whenever the settings are
        /// serialized.
        /// </summary>
        [Parameter] public EventCallback<GalleryPopupOpenEventArgs> PopupOpening { get; set; }
        [Parameter] public EventCallback<GalleryPopupCloseEventArgs> PopupClosing { get; set; }
        [Parameter] public EventCallback<GalleryItemHoverEventArgs> ItemHover { get; set; }
        [Parameter] public EventCallback<GalleryItemRenderEventArgs> ItemRendering { get; set; }
        [Parameter] public EventCallback<GallerySelectEventArgs> Selecting { get; set; }
        [Parameter] public EventCallback<GallerySelectedEventArgs> Selected { get; set; }

        /// <summary>
        /// Called when RibbonGallerySettings is created.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // Evaluates base class async lifecycle
            await base.OnInitializedAsync().ConfigureAwait(true);
            // This registers once at initialization. With the defaults, the object handed to the
            // item asks for three items per row and "auto" popup height and width, and
            // SelectedItemIndex is 0.
            Parent?.UpdateGallerySettings(this);
        }

        /// <summary>
        /// Dispose method for GallerySettings component.
        /// </summary>
        /// <param name="disposing">True if disposing the GallerySettings component.</param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if(disposing)
            {
                // The link is cleared only when disposing is true, after the base class disposal.
                this.Parent = null;
            }
        }
    }

    /// <summary>
    /// This is a plain class, not a component, so no lifecycle runs for it. Its properties are
    /// assigned directly in C# before the group is added to Groups. Item width and height default
    /// to "auto", header and CSS class to empty, and Items to null.
    /// </summary>
    public class GalleryGroup
    {
        /// <summary>
        /// Represents gallery items.
        /// </summary>
        [Parameter] public List<GalleryItem> Items { get; set; }
        /// <summary>
        /// Set the header text for the group.
        /// </summary>
        [Parameter] public string Header { get; set; } = string.Empty;
        /// <summary>
        /// Set the with for the gallery item in the group.
        /// </summary>
        [Parameter] public string ItemWidth { get; set; } = "auto";
        /// <summary>
        /// Set the height for the gallery item in the group
        /// </summary>
        [Parameter] public string ItemHeight { get; set; } = "auto";
        /// <summary>
        /// Applies the CSS class name to gallery group.
        /// </summary>
        [Parameter] public string CssClass { get; set; } = string.Empty;
    }
    /// <summary>
    /// This is one entry in a group's Items list. It is enabled by default because Disabled is
    /// false. Content, icon and CSS class start empty, and each instance gets its own attribute
    /// dictionary.
    /// </summary>
    public class GalleryItem
    {
        /// <summary>
        /// Specifies the header text of each gallery item.
        /// </summary>
        [Parameter] public string Content { get; set; } = string.Empty;
        /// <summary>
        /// Sets the HTML attributes to use it as custom styling.
        /// </summary>
        [Parameter(CaptureUnmatchedValues = true), EditorBrowsable(EditorBrowsableState.Never)]
        public Dictionary<string, object> HtmlAttributes { get; set; } = new Dictionary<string, object>();
        /// <summary>
        /// Applies the CSS class name to gallery item.
        /// </summary>
        [Parameter] public string CssClass { get; set; } = string.Empty;
        /// <summary>
        /// When the value is true, then the gallery item will be disabled.
        /// </summary>
        [Parameter] public bool Disabled { get; set; }
        /// <summary>
        /// Specifies the icon CSS for each gallery item.
        /// </summary>
        [Parameter] public string IconCss { get; set; } = string.Empty;
    }
}
