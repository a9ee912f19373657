/*
 * Renders a ribbon gallery's groups as ordered lists of focusable items and handles selecting,
 * hovering and the first render of each item. BuildRenderTree walks every group and item, builds
 * each item's ID, class list and style string through the helper methods, and wires click,
 * Enter/Space and mouse-over to GalleryItemClickHandler and HandleItemHover. The selection is
 * stored on the shared RibbonGallerySettings and only changes after the cancellable Selecting
 * event. Outside a popup, rendering stops after ItemCount items unless a fixed item height is set;
 * isItemCountReached carries that stop to the outer loop and is cleared before each build and
 * after each render.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.HtmlRenderer;
using Syncfusion.Blazor.Internal;
using System.Linq;
using System.Text;

namespace Syncfusion.Blazor.Ribbon.Internal
{
    /// <summary>
    /// GalleryItem component
    /// </summary>
    public class GalleryItem : SfBaseComponent
    {
        /// <summary>
        /// Ribbon Item Settings
        /// </summary>
        [Parameter]
        public RibbonItem RibbonItem { get; set; }

        /// <summary>
        /// IsPopup
        /// </summary>
        [Parameter]
        public bool IsPopup { get; set; }

        /// <summary>
        /// Ribbon
        /// </summary>
        [CascadingParameter]
        internal SfRibbon Ribbon { get; set; }

        /// <summary>
        /// On after render async
        /// </summary>
        /// <param name="firstRender">fiirst render</param>
        /// <returns>task</returns>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // Clears the item-count stop flag once a render has finished, so the next
            // BuildRenderTree pass counts from zero instead of leaving its group loop early.
            await base.OnAfterRenderAsync(firstRender).ConfigureAwait(true);
            isItemCountReached = false;
        }

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // On disposal the stored item references are dropped and the record of which item IDs
            // already raised ItemRendering is emptied.
            if (disposing)
            {
                this.previousItem = null;
                this.currentItem = null;
                this.renderedItemIds.Clear();
            }
        }

        /// <summary>
        /// Both start at -1, so the first selection made through this component always counts as a
        /// change of index.
        /// </summary>
        private int previousGroupIndex = -1;
        private int previousItemIndex = -1;
        /// <summary>
        /// IDs of items whose ItemRendering event was already raised; it keeps that event to once
        /// per item ID across re-renders, and popup items count separately because their IDs carry
        /// the popup_ prefix.
        /// </summary>
        private HashSet<string> renderedItemIds = new HashSet<string>();

        /// <summary>
        /// Raises Selecting with the old and new items; unless a handler sets Cancel, it stores the
        /// new group and item indices on the shared settings, raises SelectedItemIndexChanged with
        /// the item index and then raises Selected.
        /// </summary>
        private async Task GalleryItemClickHandler(EventArgs args, RibbonGallerySettings gallerySettings, int groupIndex, int itemIndex)
        {
            // Validate group and item
            var groups = gallerySettings.Groups;
            // Both the clicked group and the currently selected group must have an item list; if
            // either is null nothing is selected and no event fires.
            var selectedGroupItems = groups?[groupIndex].Items;
            var currentGroupItems = groups?[gallerySettings.SelectedGroupIndex].Items;
            if (selectedGroupItems == null || currentGroupItems == null)
            {
                return;
            }

            var selectedItem = selectedGroupItems[itemIndex];
            var lastSelectedItem = currentGroupItems[gallerySettings.SelectedItemIndex];
            this.currentItem = selectedItem;
            this.previousItem = lastSelectedItem;

            // Trigger Before Select Event
            var beforeArgs = new GallerySelectEventArgs
            {
                Cancel = false,
                IsInteracted = true,
                PreviousItem = lastSelectedItem,
                CurrentItem = selectedItem,
            };
            await gallerySettings.Selecting.InvokeAsync(beforeArgs).ConfigureAwait(true);

            // A cancelled Selecting leaves SelectedGroupIndex and SelectedItemIndex as they were,
            // so the old item keeps the selected class on the next render.
            if (!beforeArgs.Cancel)
            {
                // Update selection
                gallerySettings.SelectedGroupIndex = groupIndex;
                gallerySettings.SelectedItemIndex = itemIndex;
                // Only the item index goes through the change callback; the group index is written
                // to the settings directly.
                await gallerySettings.SelectedItemIndexChanged.InvokeAsync(itemIndex).ConfigureAwait(true);

                // Trigger After Select Event
                var afterArgs = new GallerySelectedEventArgs
                {
                    IsInteracted = true,
                    PreviousItem = lastSelectedItem,
                    CurrentItem = selectedItem,
                };
                await gallerySettings.Selected.InvokeAsync(afterArgs).ConfigureAwait(true);

                // Track the previous selection if indices changed
                if (this.previousGroupIndex != groupIndex || this.previousItemIndex != itemIndex)
                {
                    this.previousItem = this.currentItem;
                    this.previousGroupIndex = groupIndex;
                    this.previousItemIndex = itemIndex;
                }
            }
        }

        /// <summary>
        /// Builds the li class list. Example: a disabled, selected item with CssClass "big" and no
        /// templates gets "e-ribbon-gallery-item e-disabled big e-ribbon-gallery-selected".
        /// </summary>
        private string UpdateGalleryItemClass(RibbonGallerySettings gallerySettings, int groupIndex, int itemIndex, string galleryItemId)
        {
            var item = gallerySettings.Groups[groupIndex].Items[itemIndex];
            bool isHidden = false;
            if (this.Ribbon != null)
            {
                // Hidden state is looked up by the full rendered item ID, so the popup copy and
                // the in-bar copy of an item are hidden independently.
                isHidden = this.Ribbon.hiddenGalleryItems.Contains(galleryItemId);
            }
            
            string itemClass = "e-ribbon-gallery-item";
            if (item.Disabled)
            {
                itemClass += " e-disabled";
            }
            if (!string.IsNullOrEmpty(item.CssClass))
            {
                itemClass += " " + item.CssClass;
            }
            if (gallerySettings.Template != null)
            {
                itemClass += " e-ribbon-gallery-template";
            }
            if (gallerySettings.PopupTemplate != null)
            {
                itemClass += " e-ribbon-gallery-popup-template";
            }
            if (isHidden)
            {
                itemClass += " e-hidden";
            }
            // A hidden item gets e-hidden but never the selected class, even when its indices
            // match the current selection.
            if (gallerySettings.SelectedGroupIndex == groupIndex && gallerySettings.SelectedItemIndex == itemIndex && !isHidden)
            {
                itemClass += " e-ribbon-gallery-selected";
            }
            return itemClass;
        }

        /// <summary>
        /// Returns "flex-flow: wrap;" only for an in-bar group with a fixed item height while the
        /// layout is not Simplified, and an empty string otherwise; a missing Ribbon counts as not
        /// Simplified.
        /// </summary>
        private string UpdateGalleryContainerStyle(RibbonGallerySettings gallerySettings, int index)
        {
            var group = gallerySettings.Groups[index];
            bool fixedDimensionsSet = group.ItemHeight != null && group.ItemHeight != "auto";
            string flexFlowStyle = "flex-flow: wrap;";

            StringBuilder containerStyle = new StringBuilder();

            // Stylings set from server-side
            if (fixedDimensionsSet && !this.IsPopup)
            {
                if (Ribbon?.ActiveLayout != RibbonLayout.Simplified)
                {
                    containerStyle.Append(flexFlowStyle);
                }
            }

            return containerStyle.ToString();
        }

        /// <summary>
        /// Builds the size styles from the group's ItemWidth and ItemHeight, written as pixel
        /// values. Example: width "80" and height "40" give "width: 80px; height: 40px;
        /// padding-top: 0px; padding-bottom: 0px; ", while null or "auto" leaves that size out.
        /// </summary>
        private static string UpdateGalleryItemStyle(RibbonGallerySettings gallerySettings, int index)
        {
            var group = gallerySettings.Groups[index];
            string widthStyle = "width: " + group.ItemWidth + "px; ";
            string heightStyle = "height: " + group.ItemHeight + "px; ";
            var itemStyle = new StringBuilder();
            if (group.ItemWidth != null && group.ItemWidth != "auto")
            {
                itemStyle.Append(widthStyle);
            }
            if (group.ItemHeight != null && group.ItemHeight != "auto")
            {
                itemStyle.Append(heightStyle);
                itemStyle.Append("padding-top: 0px; ");
                itemStyle.Append("padding-bottom: 0px; ");
            }
            return itemStyle.ToString();
        }

        private async Task TriggerBeforeItemRender(Ribbon.GalleryItem galleryItem, string galleryItemId)
        {
            // The ID is recorded before the event is awaited, so a render that comes while a
            // handler is still running does not raise the event a second time.
            if (renderedItemIds.Contains(galleryItemId))
            {
                return;
            }
            renderedItemIds.Add(galleryItemId);

            // With no RibbonItem or no ItemRendering handler, the ID is still recorded and no
            // event fires.
            if (this.RibbonItem != null)
            {
                if (this.RibbonItem.GallerySettings.ItemRendering.HasDelegate)
                {
                    var args = new GalleryItemRenderEventArgs
                    {
                        Item = galleryItem,
                    };
                    await SfBaseUtils.InvokeEvent(this.RibbonItem.GallerySettings.ItemRendering, args).ConfigureAwait(true);
                }
            }
        }

        /// <summary>
        /// Raises ItemHover on every mouse-over, with no de-duplication, when a handler is
        /// attached.
        /// </summary>
        private async Task HandleItemHover(Ribbon.GalleryItem galleryItem)
        {
            if (this.RibbonItem != null)
            {
                if (this.RibbonItem.GallerySettings.ItemHover.HasDelegate)
                {
                    var args = new GalleryItemHoverEventArgs
                    {
                        Item = galleryItem,
                    };
                    await SfBaseUtils.InvokeEvent(this.RibbonItem.GallerySettings.ItemHover, args).ConfigureAwait(true);
                }
            }
        }

        /// <summary>
        /// Takes the style entry out of the item's HtmlAttributes so it can be merged into
        /// data-sf-style. Only a copy is changed, so the item's own dictionary keeps its style.
        /// With no style key, the original dictionary, or a new empty one for null, comes back with
        /// an empty style.
        /// </summary>
        private static (Dictionary<string, object> attributes, string styleValue) ExtractStyleFromAttributes(
            Dictionary<string, object> htmlAttributes)
        {
            if (htmlAttributes == null || !htmlAttributes.ContainsKey("style"))
            {
                return (htmlAttributes ?? new Dictionary<string, object>(), string.Empty);
            }

            var attributes = new Dictionary<string, object>(htmlAttributes);
            string styleValue = attributes["style"] as string ?? string.Empty;
            attributes.Remove("style");
            return (attributes, styleValue);
        }

        /// <summary>
        /// Puts the user's inline style before the computed size styles. Example: "color: red;" and
        /// "width: 80px; " give "color: red; width: 80px;".
        /// </summary>
        private static string CombineGalleryItemStyles(string galleryItemStyle, string inlineStyle)
        {
            if (string.IsNullOrEmpty(inlineStyle))
            {
                return galleryItemStyle;
            }

            return (inlineStyle + " " + galleryItemStyle).Trim();
        }

        /// <inheritdoc/>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // The count of items that ItemCount limits runs over all groups. A component can build
            // again before OnAfterRenderAsync runs, so the stop flag of the last build is cleared
            // here too.
            int shownItemCount = 0;
            isItemCountReached = false;
            // A null RibbonItem or Groups makes the lifted comparison false, so no group is
            // rendered.
            for (int groupIndex = 0; groupIndex < this.RibbonItem?.GallerySettings.Groups?.Count; groupIndex++)
            {
                var gallerySettings = this.RibbonItem.GallerySettings;
                var galleryGroup = gallerySettings.Groups[groupIndex];
                // Example: RibbonItem ID "gal" and group 1 give container "gal_galleryContainer1",
                // and item 2 of that group in the popup gets
                // "popup_gal_galleryContainer1_gallery2".
                string containerId = this.RibbonItem.ID + "_galleryContainer" + groupIndex.ToString();
                // Group headers are rendered only in the popup view.
                if (this.IsPopup && !string.IsNullOrEmpty(galleryGroup.Header))
                {
                    __builder.OpenElement(0, "div");
                    __builder.AddAttribute(1, "class", "e-ribbon-gallery-header");
                    __builder.AddContent(2, galleryGroup.Header);
                    __builder.CloseElement();
                }

                string containerStyle = UpdateGalleryContainerStyle(gallerySettings, groupIndex);
                __builder.OpenElement(3, "ol");
                __builder.AddAttribute(4, "id", containerId);
                __builder.AddAttribute(5, "class", "e-ribbon-gallery-container " + galleryGroup.CssClass);
                __builder.AddAttribute(6, "data-sf-style", containerStyle);
                for (int itemIndex = 0; itemIndex < galleryGroup.Items?.Count; itemIndex++)
                {
                    var galleryItem = galleryGroup.Items[itemIndex];
                    string galleryItemId = (this.IsPopup ? "popup_" : string.Empty) + containerId + "_gallery" + itemIndex.ToString();
                    string galleryItemStyle = UpdateGalleryItemStyle(gallerySettings, groupIndex);
                    string iconCss = galleryItem.IconCss;
                    string content = galleryItem.Content;
                    bool fixedHeightSet = !string.IsNullOrEmpty(galleryGroup.ItemHeight) && galleryGroup.ItemHeight.ToLower() != "auto";
                    // The event lambdas capture these copies instead of the loop counters: a
                    // for-loop variable is shared by all iterations, so capturing it directly
                    // would give every handler its final value.
                    int currentItemIndex = itemIndex;
                    int currentGroupIndex = groupIndex;
                    // The task is discarded rather than awaited, so the ItemRendering event runs
                    // alongside the render instead of holding it up.
                    _ = TriggerBeforeItemRender(galleryItem, galleryItemId);

                    Dictionary<string, object> attributes = null;
                    string inlineStyle = string.Empty;
                    // Items without HtmlAttributes keep attributes null and use only the computed
                    // size styles.
                    if (galleryItem.HtmlAttributes?.Count > 0)
                    {
                        (attributes, inlineStyle) = ExtractStyleFromAttributes(galleryItem.HtmlAttributes);
                    }

                    string itemStyle = CombineGalleryItemStyles(galleryItemStyle, inlineStyle);
                    __builder.OpenElement(7, "li");
                    __builder.AddAttribute(8, "id", galleryItemId);
                    __builder.AddAttribute(9, "class", UpdateGalleryItemClass(gallerySettings, currentGroupIndex, currentItemIndex, galleryItemId));
                    __builder.AddAttribute(10, "tabindex", "0");
                    __builder.AddAttribute(11, "data-sf-style", itemStyle);
                    __builder.AddMultipleAttributes(12, attributes);
                    __builder.AddAttribute(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs e) => GalleryItemClickHandler(e, gallerySettings, currentGroupIndex, currentItemIndex)));
                    __builder.AddAttribute(14, "onmouseover", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs e) => HandleItemHover(galleryItem)));
                    __builder.AddAttribute(15, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, async (KeyboardEventArgs e) =>
                    {
                        // Enter and Space select the item just as a click does; other keys are
                        // ignored.
                        if (e.Key == "Enter" || e.Key == " ")
                        {
                            await GalleryItemClickHandler(e, gallerySettings, currentGroupIndex, currentItemIndex);
                        }
                    }));
                    // Without a Template the item shows an optional icon span and an optional text
                    // span; with one, the template output replaces both and receives the item and
                    // its position in the group.
                    if (gallerySettings.Template == null)
                    {
                        if (!string.IsNullOrEmpty(iconCss))
                        {
                            __builder.OpenElement(16, "span");
                            __builder.AddAttribute(17, "class", "e-ribbon-gallery-icons " + iconCss);
                            __builder.CloseElement();
                        }
                        if (!string.IsNullOrEmpty(content))
                        {
                            __builder.OpenElement(18, "span");
                            __builder.AddAttribute(19, "class", "e-ribbon-gallery-text");
                            __builder.AddContent(20, content);
                            __builder.CloseElement();
                        }
                    }
                    else
                    {
                        __builder.AddContent(21, gallerySettings.Template(new GalleryItemContext { Item = galleryItem, ItemIndex = galleryGroup.Items.IndexOf(galleryItem) }));
                    }
                    __builder.CloseElement();

                    // Outside the popup and without a fixed item height, rendering stops after the
                    // item that brings the count of such items, over all groups so far, to ItemCount.
                    // Example: with ItemCount 3 and groups of 2 and 5 items, the loop stops after
                    // item index 0 of the second group, and the outer loop then ends too, so later
                    // groups are not rendered.
                    if (!this.IsPopup && !fixedHeightSet && gallerySettings.ItemCount == ++shownItemCount)
                    {
                        isItemCountReached = true;
                        break;
                    }
                }
                __builder.CloseElement();

                if (!this.IsPopup && isItemCountReached)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Set in BuildRenderTree when the ItemCount limit is reached, and cleared at the start of
        /// BuildRenderTree and again in OnAfterRenderAsync.
        /// </summary>
        private bool isItemCountReached = false;

        private Ribbon.GalleryItem previousItem;
        private Ribbon.GalleryItem currentItem;
    }
}
