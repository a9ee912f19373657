/*
 * Renders a ribbon gallery as an inline item list, an expand button and a hidden popup container
 * holding a second copy of the list, and drives the popup through browser script. After the first
 * render it waits 300 ms and then sends the ribbon, item, selected tab, layout, size and group
 * settings to the script to build the popup. Each click on the expand button raises a cancellable
 * opening or closing event chosen by isPopupVisible. Unless that event is cancelled, it asks the
 * script to toggle the popup and flips the flag, which also drives the button's active class.
 * A click outside that closes the popup (through the ribbon's document click handler) clears it.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Threading.Tasks;

namespace Syncfusion.Blazor.Ribbon.Internal
{
    /// <summary>
    /// Represents the Ribbon Gallery class.
    /// </summary>
    public class RibbonGallery : SfBaseComponent
    {
        /// <summary>
        /// Represents the gallery item.
        /// </summary>
        /// <value>
        /// Initialize the <see cref="RibbonItem"/> property.
        /// </value>
        [Parameter]
        public RibbonItem RibbonItem { get; set; }

        /// <summary>
        /// Starts false, matching the popup container's initial display:none, and changes only in
        /// TogglePopupVisibility after the script call.
        /// </summary>
        bool isPopupVisible = false;
        /// <summary>
        /// Represents the base component.
        /// </summary>
        /// <value>
        /// Initialize the <see cref="BaseParent"/> property.
        /// </value>
#pragma warning disable CA1707, CA1051
        [CascadingParameter]
        internal SfRibbon BaseParent { get; set; }
#pragma warning restore CA1707, CA1051

        /// <summary>
        /// Handles activities after the component rendered.
        /// </summary>
        /// <param name="firstRender">
        /// Gets or sets a value to check whether the render is the first one or not.
        /// </param>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender).ConfigureAwait(true);

            if (firstRender)
            {
                if (BaseParent != null)
                {
                    BaseParent.OnGalleryPopupCloseFromDocumentClick += PopupClosedFromDocumentClick;
                }
                // The popup is built once, 300 ms after the first render; later renders never
                // rebuild it.
                await Task.Delay(300).ConfigureAwait(true);

                await CreateGalleryPopup().ConfigureAwait(true);
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing && BaseParent != null)
            {
                BaseParent.OnGalleryPopupCloseFromDocumentClick -= PopupClosedFromDocumentClick;
            }
        }

        void PopupClosedFromDocumentClick(string itemId)
        {
            // The script has hidden this gallery's popup, so the next button click opens it again.
            if (itemId == this.RibbonItem?.ID && isPopupVisible)
            {
                isPopupVisible = false;
                StateHasChanged();
            }
        }

        async Task TogglePopupVisibility(MouseEventArgs args)
        {
            if (this.RibbonItem == null)
            {
                return;
            }

            bool cancel;

            // The current state picks the event: a visible popup raises PopupClosing and a hidden
            // one PopupOpening, each starting with Cancel false.
            if (isPopupVisible)
            {
                // Create closing event args and trigger the PopupClosing event
                GalleryPopupCloseEventArgs closingEventArgs = new GalleryPopupCloseEventArgs { Cancel = false };
                await this.RibbonItem.GallerySettings.PopupClosing.InvokeAsync(closingEventArgs).ConfigureAwait(true);
                cancel = closingEventArgs.Cancel;
            }
            else
            {
                // Create opening event args and trigger the PopupOpening event
                GalleryPopupOpenEventArgs openingEventArgs = new GalleryPopupOpenEventArgs { Cancel = false };
                await this.RibbonItem.GallerySettings.PopupOpening.InvokeAsync(openingEventArgs).ConfigureAwait(true);
                cancel = openingEventArgs.Cancel;
            }

            // Only an uncancelled event reaches the script and flips the flag, so a cancelled
            // click leaves both the popup and the button class unchanged.
            if (!cancel)
            {
                await ShowHideGalleryPopup().ConfigureAwait(true);
                // Flipped after the script call returns; the button's e-gallery-button-active
                // class follows this flag on the next render.
                isPopupVisible = !isPopupVisible;
            }
        }

        async Task ShowHideGalleryPopup()
        {
            // Create the parameters object to pass to the JavaScript method
            System.Collections.Generic.Dictionary<string, object> parameters = new System.Collections.Generic.Dictionary<string, object>
            {
                { "dataId", BaseParent?.dataId ?? string.Empty },
                { "itemId", this.RibbonItem?.ID?.ToString() ?? string.Empty },
            };
            // Sends only dataId and itemId, each falling back to an empty string when the ribbon
            // or item ID is null.
            await this.InvokeMethod("sfBlazor.Ribbon.showHideGalleryPopup", new object[] { parameters }).ConfigureAwait(true);
        }

        async Task CreateGalleryPopup()
        {
            // Returns without building the popup when the item or ribbon is missing or the ribbon
            // has no tabs.
            if (this.RibbonItem == null || BaseParent == null || BaseParent.Tabs == null || BaseParent.Tabs.Count <= 0)
            {
                return;
            }

            // Guards the Tabs index below: with two tabs SelectedTab must be 0 or 1, so 2 or -1
            // returns instead of throwing.
            if (BaseParent.SelectedTab < 0 || BaseParent.SelectedTab >= BaseParent.Tabs.Count)
            {
                return;
            }

            if (this.RibbonItem.GallerySettings == null)
            {
                return;
            }

            System.Collections.Generic.Dictionary<string, object> parameters = new System.Collections.Generic.Dictionary<string, object>
            {
                { "dataId", BaseParent.dataId ?? string.Empty },
                { "itemId", this.RibbonItem.ID.ToString() },
                { "enableRtl", SyncfusionService.options.EnableRtl },
                { "popupWidth", this.RibbonItem.GallerySettings.PopupWidth },
                { "popupHeight", this.RibbonItem.GallerySettings.PopupHeight },
                { "groups", this.RibbonItem.GallerySettings.Groups },
                { "itemCount", this.RibbonItem.GallerySettings.ItemCount },
                { "tabId", BaseParent.Tabs[BaseParent.SelectedTab].ID },
                { "activeLayout", BaseParent.ActiveLayout.ToString() },
            };
            // Sends the currently selected tab's ID and the active layout as its enum name string.
            await this.InvokeMethod("sfBlazor.Ribbon.createGalleryPopup", new object[] { parameters }).ConfigureAwait(true);
        }

        /// <summary>
        /// Renders the gallery, its popup button and the popup container.
        /// </summary>
        /// <param name="builder">The render tree builder.</param>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Cascades this gallery instance to everything rendered inside it.
            builder.OpenComponent<CascadingValue<RibbonGallery>>(0);
            builder.AddComponentParameter(1, "Value", this);
            builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(contentBuilder =>
            {
                contentBuilder.OpenElement(3, "div");
                // Element ids derive from the item ID, e.g. item g1 gives g1_galleryWrapper,
                // g1_popupButton and g1_popupContainer.
                contentBuilder.AddAttribute(4, "id", this.RibbonItem?.ID + "_galleryWrapper");
                contentBuilder.AddAttribute(5, "class", "e-ribbon-gallery-wrapper");
                contentBuilder.OpenComponent<GalleryItem>(6);
                contentBuilder.AddComponentParameter(7, "RibbonItem", this.RibbonItem);
                // Distinct keys for the inline and popup GalleryItem instances keep Blazor from
                // reusing one component for the other.
                contentBuilder.SetKey(this.RibbonItem?.ID + "_gallery");
                contentBuilder.CloseComponent();
                contentBuilder.CloseElement();
                contentBuilder.AddMarkupContent(8, "\r\n    ");
                contentBuilder.OpenElement(9, "button");
                contentBuilder.AddAttribute(10, "id", this.RibbonItem?.ID + "_popupButton");
                contentBuilder.AddAttribute(11, "class", "e-ribbon-gallery-button e-icons e-drop-icon " + (isPopupVisible ? "e-gallery-button-active" : ""));
                contentBuilder.AddAttribute(12, "aria-label", "gallerydropdownbutton");
                contentBuilder.AddAttribute(13, "tabindex", "0");
                contentBuilder.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, TogglePopupVisibility));
                contentBuilder.CloseElement();
                contentBuilder.AddMarkupContent(15, "\r\n\r\n    ");
                contentBuilder.OpenElement(16, "div");
                // The container starts hidden through data-sf-style and is shown or hidden only by
                // the script call.
                contentBuilder.AddAttribute(17, "data-sf-style", "display:none");
                contentBuilder.AddAttribute(18, "id", this.RibbonItem?.ID + "_popupContainer");
                contentBuilder.AddAttribute(19, "class", "e-ribbon-popup-container");
                contentBuilder.OpenComponent<GalleryItem>(20);
                contentBuilder.AddComponentParameter(21, "RibbonItem", this.RibbonItem);
                // IsPopup true marks the copy of the gallery rendered inside the popup container.
                contentBuilder.AddComponentParameter(22, "IsPopup", true);
                contentBuilder.SetKey(this.RibbonItem?.ID + "_galleryPopup");
                contentBuilder.CloseComponent();
                contentBuilder.CloseElement();
            }));
            builder.CloseComponent();
        }
    }
}
