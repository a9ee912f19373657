/*
 * Renders one ribbon collection as a div of item containers and takes one of two paths. In the
 * Classic layout with a shrink range, OnParametersSetAsync first checks the parameters and seeds
 * shrinkAttrs from the collection's shrink data. BuildRenderTree then places the items of that
 * range into one or more 'e-ribbon-shrink' rows that carry data-start, data-end and
 * data-large-width attributes, and renders the other items one by one. Otherwise each item is
 * rendered directly, wrapped in a RibbonTooltip when its tooltip settings call for one. A
 * Column-oriented group stops after a large first item or after the third item.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.Ribbon.Internal
{
    /// <summary>
    /// Renders the control UI Ribbon collection container.
    /// </summary>
    public class RibbonCollectionContainer : SfOwningComponentBase
    {
        /// <summary>
        /// Holds the shrink attributes for rendering.
        /// </summary>
        internal Dictionary<string, object>? shrinkAttrs;

        /// <summary>
        /// Holds the collection attributes for rendering.
        /// </summary>
        internal Dictionary<string, object>? collectionAttrs;

        /// <summary>
        /// Get set the value for <see cref="RibbonCollection"/> component.
        /// </summary>
        [Parameter]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public RibbonCollection? Collection { get; set; }

        /// <summary>
        /// Get set the value for <see cref="RibbonGroup"/> component.
        /// </summary>
        [Parameter]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public RibbonGroup? Group { get; set; }

        /// <summary>
        /// Get set the value for <see cref="RibbonGroupContainer"/> component.
        /// </summary>
        [Parameter]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public RibbonGroupContainer? GroupContainer { get; set; }

        /// <summary>
        /// Get set the value for <see cref="SfRibbon"/> component.
        /// </summary>
        [CascadingParameter]
        public SfRibbon? Ribbon { get; set; }

        /// <inheritdoc />
        protected override async Task OnParametersSetAsync()
        {
            // The base parameters are set first. Collection and Group are then required, and
            // BuildRenderTree relies on this check when it dereferences them without null tests.
            await base.OnParametersSetAsync().ConfigureAwait(true);

            if (this.Collection == null)
            {
                throw new InvalidOperationException("Collection cannot be null.");
            }

            if (this.Group == null)
            {
                throw new InvalidOperationException("Group cannot be null.");
            }

            // shrinkAttrs is only built when the collection has shrink data, so otherwise it stays
            // null. A missing Start, End or LargeWidth becomes an empty string here, and
            // BuildRenderTree later overwrites data-start and data-end with each container's
            // integer range.
            if (this.Collection.shouldCreateShrink && this.Collection.shrinkData != null)
            {
                this.shrinkAttrs = new Dictionary<string, object>()
                {
                    { "data-start", this.Collection.shrinkData.Start ?? string.Empty },
                    { "data-end", this.Collection.shrinkData.End ?? string.Empty },
                    { "data-large-width", this.Collection.shrinkData.LargeWidth ?? string.Empty }
                };
            }
        }

        /// <inheritdoc />
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            RibbonCollection collection = this.Collection!;
            RibbonGroup group = this.Group!;
            SfRibbon ribbon = this.Ribbon!;

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "id", collection.ID);
            // A group whose Orientation is not Column, and any group in the Simplified layout,
            // gets e-ribbon-column. Only a Column group in the Classic layout gets e-ribbon-row.
            builder.AddAttribute(2, "class", collection.CssClass + " e-ribbon-collection " + (this.Group?.Orientation != Orientation.Column || ribbon.ActiveLayout == RibbonLayout.Simplified ? "e-ribbon-column" : "e-ribbon-row"));

            if (ribbon.ActiveLayout == RibbonLayout.Classic && collection.shouldCreateShrink)
            {
                // canRenderItem turns false once the removeShrink path has rendered every item, so
                // the per-index rendering below adds nothing more.
                bool canRenderItem = true;
                for (int index = 0; index < (collection.Items?.Count ?? 0); index++)
                {
                    // Start is compared as text, so the range begins at the index whose decimal
                    // string equals it.
                    if (collection.shrinkData?.Start == index.ToString())
                    {
                        // Items from Start to End fill the first container, and each further
                        // container takes the next three. Example: with 7 items, Start 1 and End
                        // 3, remainingCount is |3 - 6| = 3 and shrinkContainerCount is 3 / 3 + 1 =
                        // 2. Items 1 to 3 go in the first container and 4 to 6 in the second. When
                        // End is the last index there is a single container.
                        int remainingCount = Math.Abs(int.Parse(collection.shrinkData.End) - (collection.Items!.Count - 1));
                        int shrinkContainerCount = int.Parse(collection.shrinkData.End) == collection.Items.Count - 1 ? 1 : (remainingCount / 3) + 1;
                        int startIndex = int.Parse(collection.shrinkData.Start);
                        int endIndex = int.Parse(collection.shrinkData.End);
                        if (!group.removeShrink)
                        {
                            for (int containerIndex = 0; containerIndex < shrinkContainerCount; containerIndex++)
                            {
                                if (this.shrinkAttrs == null)
                                {
                                    return;
                                }

                                // The shared dictionary is rewritten before each container opens,
                                // so every container's data-start and data-end describe its own
                                // range.
                                this.shrinkAttrs["data-start"] = startIndex;
                                this.shrinkAttrs["data-end"] = endIndex;
                                string shrinkContainerId = collection.ID + "_shrink_container" + collection.shrinkData.Start;
                                builder.OpenElement(3, "div");
                                builder.AddAttribute(4, "id", shrinkContainerId);
                                builder.AddAttribute(5, "class", "e-ribbon-shrink e-ribbon-row");
                                builder.AddMultipleAttributes(6, this.shrinkAttrs);
                                for (int itemIndex = 0; itemIndex < (collection.Items?.Count ?? 0); itemIndex++)
                                {
                                    if (itemIndex >= startIndex && itemIndex <= endIndex)
                                    {
                                        RibbonItem shrinkItem = collection.Items![itemIndex];
                                        builder.OpenComponent<RibbonItemContainer>(7);
                                        builder.AddComponentParameter(8, "Group", group);
                                        builder.AddComponentParameter(9, "RibbonItem", shrinkItem);
                                        // Each render path appends its own suffix to the item ID
                                        // for the key, so the same item rendered by two paths
                                        // under this element keeps distinct keys.
                                        builder.SetKey(shrinkItem.ID + "item-shrinked");
                                        builder.CloseComponent();
                                        // After the last item of a range, the following three
                                        // indices become the next range (4 to 6 in the example
                                        // above), and this container's item loop ends.
                                        if (shrinkContainerCount > 1 && itemIndex == endIndex)
                                        {
                                            startIndex = endIndex + 1;
                                            endIndex += 3;
                                            break;
                                        }
                                    }
                                }

                                builder.CloseElement();
                            }
                        }
                        else
                        {
                            // When removeShrink is set on the group, every item from Start onward
                            // is rendered flat instead of in shrink containers.
                            for (int itemIndex = startIndex; itemIndex < (collection.Items?.Count ?? 0); itemIndex++)
                            {
                                RibbonItem normalItem = collection.Items![itemIndex];
                                builder.OpenComponent<RibbonItemContainer>(10);
                                builder.AddComponentParameter(11, "Group", group);
                                builder.AddComponentParameter(12, "RibbonItem", normalItem);
                                builder.SetKey(normalItem.ID + "item-normal-shrink");
                                builder.CloseComponent();
                            }

                            canRenderItem = false;
                        }

                        // Unless the group is collapsed, the outer loop stops here, so items from
                        // Start onward appear only inside the containers. A collapsed group keeps
                        // looping and also renders each item individually below.
                        if (!group.IsCollapsed)
                        {
                            break;
                        }
                    }

                    // Items before Start are rendered here. For a collapsed group this branch also
                    // covers Start and everything after it, except when the removeShrink path has
                    // already rendered them.
                    if ((group.IsCollapsed || this.Collection?.shrinkData?.Start != index.ToString()) && canRenderItem)
                    {
                        RibbonItem? collapsedItem = this.Collection?.Items?[index];
                        builder.OpenComponent<RibbonItemContainer>(13);
                        builder.AddComponentParameter(14, "Group", group);
                        builder.AddComponentParameter(15, "RibbonItem", collapsedItem);
                        builder.SetKey(collapsedItem?.ID + "item-collapsed");
                        builder.CloseComponent();
                    }
                }
            }
            else
            {
                for (int index = 0; index < (collection.Items?.Count ?? 0); index++)
                {
                    RibbonItem item = collection.Items![index];
                    // In Classic, shrinkable items are left out. In Simplified, items marked for
                    // group or overall overflow are left out.
                    if ((ribbon.ActiveLayout == RibbonLayout.Classic && !item.IsShrinkableItem) || (ribbon.ActiveLayout == RibbonLayout.Simplified && !item.IsGroupOverflowItem && !item.IsOverallOverflowItem))
                    {
                        if (Utils.IsTooltipItem(item.TooltipSettings))
                        {
                            builder.OpenComponent<RibbonTooltip>(16);
                            builder.AddComponentParameter(17, "ID", item.ID);
                            // The tooltip targets the item's container element through the
                            // '#ID_container' selector, and the item itself is rendered as the
                            // tooltip's child with IsTooltip set.
                            builder.AddComponentParameter(18, "TargetID", "#" + item.ID + "_container");
                            builder.AddComponentParameter(19, "TooltipSettings", item.TooltipSettings);
                            builder.AddAttribute(20, "ChildContent", (RenderFragment)((childBuilder) =>
                            {
                                childBuilder.OpenComponent<RibbonItemContainer>(21);
                                childBuilder.AddComponentParameter(22, "IsTooltip", true);
                                childBuilder.AddComponentParameter(23, "Group", group);
                                childBuilder.AddComponentParameter(24, "RibbonItem", item);
                                childBuilder.SetKey(item.ID + "item-tooltip");
                                childBuilder.CloseComponent();
                            }));
                            builder.CloseComponent();
                        }
                        else
                        {
                            builder.OpenComponent<RibbonItemContainer>(25);
                            builder.AddComponentParameter(26, "Group", group);
                            builder.AddComponentParameter(27, "RibbonItem", item);
                            builder.SetKey(item.ID + "item-normal");
                            builder.CloseComponent();
                        }
                    }

                    // In a Column group the collection holds one item when the first item is
                    // Large, and otherwise three. The size check reads the first item even if it
                    // was filtered out above.
                    if (group.Orientation == Orientation.Column && ((item.ActiveSize == RibbonItemSize.Large && index == 0) || index == 2))
                    {
                        break;
                    }
                }
            }

            builder.CloseElement();
        }
    }
}
