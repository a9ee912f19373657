/*
 * Renders a ribbon group-button item as a row of SfButtons, one for each GroupButtonItem that has
 * an icon, with single or multiple selection. A click runs GroupButtonClickHandler, which builds
 * the previous and proposed selections, lets ItemClick cancel, then updates the Selected flags.
 * When the buttons sit inside a parent item container, the handler also toggles that container's
 * dropdown. Inside such a container, arrow keys cycle focus through the captured button references
 * without re-rendering, and SetFocusOnPopupItems focuses the selected button. Several fields carry
 * state across render passes and clicks, so the order of OnParametersSet, rendering and
 * OnAfterRender matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.SplitButtons;
using SyncfusionButtons = Syncfusion.Blazor.Buttons;

namespace Syncfusion.Blazor.Ribbon.Internal
{
    /// <summary>
    /// Renders the Ribbon control UI group buttons.
    /// </summary>
    public class RibbonGroupButton : SfBaseComponent
    {
        /// <summary>
        /// Gets or sets the Ribbon item container reference.
        /// </summary>
        [Parameter]
        public RibbonItemContainer? Parent { get; set; }

        /// <summary>
        /// Gets or sets the Ribbon item.
        /// </summary>
        [Parameter]
        public RibbonItem? RibbonItem { get; set; }

        // Previous items.
        private List<GroupButtonItem> previousItems = new List<GroupButtonItem>();

        // After selecting.
        private List<GroupButtonItem> selectingItems = new List<GroupButtonItem>();

        // GrpButton reference.
        private Dictionary<int, SfButton> GroupButtonRefs = new Dictionary<int, SfButton>();

        // Whether should trigger conponent rendering.
        private bool shouldRender = true;

        // Only a single item can have selected.
        private bool isSingleItemSelected = false;

        // Whether the default action should be prevented.
        private bool shouldPreventDefault;

        // Current Focused index.
        private int CurrentIndex = 0;

        /// <summary>
        /// Gets or sets the active layout of the Ribbon.
        /// </summary>
        [Parameter]
        public RibbonLayout ActiveLayout { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether simplified overflow is enabled.
        /// </summary>
        [Parameter]
        public bool IsSimplifiedOverflow { get; set; }

        // Record last selcted index for each group buttons
        private int? clickedItemIndex;

        /// <inheritdoc />
        protected override void OnParametersSet()
        {
            // isSingleItemSelected is cleared here before a render pass and again in
            // OnAfterRender, so in Single mode each pass marks only one item active.
            this.isSingleItemSelected = false;
        }

        /// <inheritdoc />
        protected override void OnAfterRender(bool firstRender)
        {
            base.OnAfterRender(firstRender);
            this.isSingleItemSelected = false;
        }

        /// <inheritdoc/>
        protected override bool ShouldRender()
        {
            // Keyboard navigation sets this false so that moving focus does not re-render, and a
            // click sets it back to true. While it is false, parameter changes from the parent do
            // not re-render this component either.
            return this.shouldRender;
        }

        /// <summary>
        /// Releases the resources used by the Ribbon.
        /// </summary>
        /// <param name="disposing">True to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                // The collections are emptied and released. The click handler, the reference
                // capture, SetFocusOnPopupItems and FocusCurrentButton all test them for null, so
                // a callback that arrives later does nothing.
                this.previousItems?.Clear();
                this.selectingItems?.Clear();
                this.GroupButtonRefs?.Clear();
                this.previousItems = null!;
                this.selectingItems = null!;
                this.GroupButtonRefs = null!;
            }
        }

        /// <summary>
        /// Renders individual button
        /// </summary>
        /// <param name="index">Button Index</param>
        private RenderFragment RenderButton(int index)
        {
            // The fragment captures index and runs later during rendering, so the guards re-check
            // RibbonItem and the Items bounds at that time.
            return (builder) =>
            {
                if (this.RibbonItem == null)
                {
                    return;
                }

                RibbonGroupButtonSettings groupBtnSettings = this.RibbonItem.GroupButtonSettings;
                if (groupBtnSettings.Items == null || index < 0 || index >= groupBtnSettings.Items.Count)
                {
                    return;
                }

                GroupButtonItem item = groupBtnSettings.Items[index];
                // The id matches the buttonId that BuildRenderTree uses as the tooltip target
                // selector.
                string id = $"{this.RibbonItem!.ID}{"_grpbtn"}{index}";
                // IsItemActive is called once per button in index order and has a side effect in
                // Single mode. Example: if items 0 and 2 are both Selected in Single mode, only
                // button 0 gets e-active.
                string cssClass = $"{"e-ribbon-group-button"} {(IsItemActive(groupBtnSettings, index) ? " e-active" : "")} {(string.IsNullOrEmpty(item.Content) ? "" : " e-ribbon-group-button-content")}";
                string ariaLabel = string.IsNullOrEmpty(item.Content) ? "groupbuttonitem" : item.Content;
                builder.OpenComponent<SfButton>(0);
                builder.AddAttribute(1, "id", id);
                // Only the last clicked button, or the last one rendered as Selected, gets the
                // ripple class, and only when ripple effects are enabled.
                if (this.clickedItemIndex == index && SyncfusionService.options.EnableRippleEffect)
                {
                    cssClass += " e-ripple";
                }

                builder.AddAttribute(2, "CssClass", cssClass);
                builder.AddAttribute(3, "IconCss", item.IconCss);
                builder.AddAttribute(4, "Disabled", this.RibbonItem!.Disabled);
                // Small items show the icon only. Large items put the icon above the text, and
                // other sizes put it to the left.
                builder.AddAttribute(5, "Content", this.RibbonItem!.ActiveSize == RibbonItemSize.Small ? "" : item.Content);
                builder.AddAttribute(6, "IconPosition", this.RibbonItem!.ActiveSize == RibbonItemSize.Large ? SyncfusionButtons.IconPosition.Top : SyncfusionButtons.IconPosition.Left);
                builder.AddAttribute(7, "aria-label", ariaLabel);
                builder.AddAttribute(8, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, async (MouseEventArgs args) =>
                {
                    await this.GroupButtonClickHandler(groupBtnSettings, index).ConfigureAwait(true);
                    return;
                }));
                builder.AddComponentReferenceCapture(9, (instance) =>
                {
                    if (instance is SfButton button && this.GroupButtonRefs != null)
                    {
                        this.GroupButtonRefs[index] = button;
                    }
                });
                builder.CloseComponent();

                // Rendering a Selected item moves the focus and ripple index to it, so arrow
                // navigation starts from the last Selected item in index order.
                if (item.Selected)
                {
                    this.clickedItemIndex = this.CurrentIndex = index;
                }
            };
        }

        /// <summary>
        /// Checks whether group button item can be active
        /// </summary>
        /// <param name="groupBtnSettings">Group button settings</param>
        /// <param name="itemIndex">Button item index</param>
        private bool IsItemActive(RibbonGroupButtonSettings groupBtnSettings, int itemIndex)
        {
            // Out-of-range indices and unselected items are never active. In Multiple mode every
            // Selected item is active.
            if (groupBtnSettings?.Items == null || itemIndex < 0 || itemIndex >= groupBtnSettings.Items.Count)
            {
                return false;
            }

            if (!groupBtnSettings.Items[itemIndex].Selected)
            {
                return false;
            }

            if (groupBtnSettings.Selection == GroupButtonSelection.Multiple)
            {
                return true;
            }
            else
            {
                // The first Selected item of a pass claims the single slot, and later Selected
                // items are refused until the flag is reset.
                if (!this.isSingleItemSelected)
                {
                    this.isSingleItemSelected = true;
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Checks whether the group button only has an icon.
        /// </summary>
        private bool IsIconOnlyGroupButton()
        {
            if (this.RibbonItem?.GroupButtonSettings?.Items == null)
            {
                return false;
            }

            // Any item with text, or any item without an icon, makes the group not icon-only. An
            // empty Items list counts as icon-only, but a null list does not.
            foreach (var item in this.RibbonItem.GroupButtonSettings.Items)
            {
                if (!string.IsNullOrEmpty(item.Content) || string.IsNullOrEmpty(item.IconCss))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Event binding for group button item click
        /// </summary>
        /// <param name="groupBtnSettings">Current group button settings</param>
        /// <param name="itemIndex">Current button item index</param>
        private async Task GroupButtonClickHandler(RibbonGroupButtonSettings groupBtnSettings, int itemIndex)
        {
            if (this.previousItems == null || this.selectingItems == null || groupBtnSettings == null || groupBtnSettings.Items == null)
            {
                return;
            }

            if (itemIndex < 0 || itemIndex >= groupBtnSettings.Items.Count)
            {
                return;
            }

            // Turning rendering back on lets the re-render that follows this click show the new
            // selection.
            this.shouldRender = true;
            GroupButtonItem clickedItem = groupBtnSettings.Items[itemIndex];
            // In Multiple mode a click on an already Selected item unselects it. In Single mode
            // that item stays selected.
            bool isUnselecting = clickedItem.Selected;

            this.clickedItemIndex = this.CurrentIndex = itemIndex;

            // The same two lists are reused on every click and handed to the event arguments, so
            // their contents are replaced by the next click.
            this.previousItems!.Clear();
            this.selectingItems!.Clear();
            // Multiple mode reports the proposed selection. Example: with A selected, clicking C
            // gives PreviousItems [A] and SelectedItems [A, C], while clicking A gives [A] and an
            // empty list. Single mode reports only the first previously Selected item and leaves
            // SelectedItems empty.
            if (groupBtnSettings.Selection == GroupButtonSelection.Multiple)
            {
                this.previousItems!.AddRange(groupBtnSettings.Items!.Where(item => item.Selected));

                if (isUnselecting)
                {
                    this.selectingItems!.AddRange(this.previousItems!.Where(item => item != clickedItem));
                }
                else
                {
                    this.selectingItems.AddRange(this.previousItems);
                    this.selectingItems.Add(clickedItem);
                }
            }
            else
            {
                GroupButtonItem? previous = groupBtnSettings.Items!.FirstOrDefault(item => item.Selected);
                if (previous != null)
                {
                    this.previousItems!.Add(previous);
                }
            }

            GroupButtonClickEventArgs beforeClickArgs = new GroupButtonClickEventArgs
            {
                Cancel = false,
                PreviousItems = this.previousItems,
                SelectedItems = this.selectingItems,
                CurrentItem = clickedItem,
            };

            // If the ItemClick callback sets Cancel, the handler returns before any Selected flag
            // changes or any dropdown is touched. With no callback, the click always proceeds.
            if (groupBtnSettings.ItemClick.HasDelegate)
            {
                await groupBtnSettings.ItemClick.InvokeAsync(beforeClickArgs).ConfigureAwait(true);
                if (beforeClickArgs.Cancel)
                {
                    return;
                }
            }

            // Single mode clears every item and then selects the clicked one. Multiple mode flips
            // only the clicked item.
            if (groupBtnSettings.Selection == GroupButtonSelection.Single)
            {
                groupBtnSettings?.Items?.ForEach((item) => { item.Selected = false; });
                clickedItem.Selected = true;
            }
            else
            {
                clickedItem.Selected = !isUnselecting;
            }

            // In Simplified layout, the handler toggles the SfDropDownButton registered under the
            // parent item's ID. Otherwise it passes the selected tab's ID, the group and the item
            // to the parent's ToggleDropDown. If any of these pieces is missing, the handler ends
            // without further action.
            if (this.Parent != null)
            {
                if (this.ActiveLayout == RibbonLayout.Simplified)
                {
                    if (this.Parent.RibbonItem == null || !this.Parent.simplifiedGrpBtnRefs.TryGetValue(this.Parent.RibbonItem.ID, out SfDropDownButton? dropDownButton) || dropDownButton == null)
                    {
                        return;
                    }

                    dropDownButton.Toggle();
                }
                else
                {
                    if (this.Parent.Ribbon == null)
                    {
                        return;
                    }

                    this.Parent.ToggleDropDown(this.Parent.Ribbon.Tabs[this.Parent.Ribbon.SelectedTab].ID, this.Parent.Group, this.Parent.RibbonItem);
                }
            }
        }

        /// <summary>
        /// Focus on the selected group button when DropDown is opened
        /// </summary>
        internal async Task SetFocusOnPopupItems()
        {
            if (this.GroupButtonRefs == null || this.RibbonItem == null)
            {
                return;
            }

            // FindIndex returns -1 when nothing is Selected, and -1 has no entry in
            // GroupButtonRefs. In that case the first button is focused only while CurrentIndex is
            // still 0.
            int selectedItemIndex = this.RibbonItem.GroupButtonSettings.Items?.FindIndex(item => item.Selected) ?? -1;
            this.GroupButtonRefs.TryGetValue(selectedItemIndex, out SfButton? selectedItem);
            if (selectedItem != null)
            {
                await selectedItem.FocusAsync().ConfigureAwait(true);
            }
            else if (this.CurrentIndex == 0)
            {
                this.GroupButtonRefs.TryGetValue(0, out SfButton? firstItem);
                if (firstItem != null)
                {
                    await firstItem.FocusAsync().ConfigureAwait(true);
                }
            }
        }

        private async Task HandleGroupButtonKeydown(KeyboardEventArgs args)
        {
            // Keyboard handling applies only when the buttons have a parent item container.
            if (this.Parent != null)
            {
                await this.HandleGroupButtonNavigation(args).ConfigureAwait(true);
            }
        }

        private async Task HandleGroupButtonNavigation(KeyboardEventArgs e)
        {
            // Rendering is switched off first, so a keydown that only moves focus does not
            // re-render the buttons. This also holds for ignored keys and for an empty Items list.
            this.shouldRender = false;
            if (this.RibbonItem?.GroupButtonSettings?.Items == null || this.RibbonItem.GroupButtonSettings.Items.Count == 0)
            {
                return;
            }

            var groupButtonSettings = this.RibbonItem!.GroupButtonSettings;

            // Once set, shouldPreventDefault is never cleared in this component. BuildRenderTree
            // reads it to prevent keydown default actions while Parent is set.
            if (e.Key == "Tab")
            {
                this.shouldPreventDefault = true;
            }

            // In the simplified overflow list, ArrowDown moves forward and ArrowUp moves backward
            // regardless of RTL. Elsewhere ArrowRight moves forward and ArrowLeft backward, and
            // the two swap when RTL is enabled. Other keys move nothing.
            if ((e.Key == "ArrowRight" && !this.IsSimplifiedOverflow) || (e.Key == "ArrowDown" && this.IsSimplifiedOverflow))
            {
                if (SyncfusionService.options.EnableRtl)
                {
                    if (e.Key == "ArrowDown" && this.IsSimplifiedOverflow)
                    {
                        await this.NavigateForward(groupButtonSettings.Items!.Count).ConfigureAwait(true);
                        return;
                    }
                    else
                    {
                        await this.NavigateBackward(groupButtonSettings.Items!.Count).ConfigureAwait(true);
                        return;
                    }
                }
                else
                {
                    await this.NavigateForward(groupButtonSettings.Items!.Count).ConfigureAwait(true);
                }
            }
            else if ((e.Key == "ArrowLeft" && !this.IsSimplifiedOverflow) || (e.Key == "ArrowUp" && this.IsSimplifiedOverflow))
            {
                if (SyncfusionService.options.EnableRtl)
                {
                    if (e.Key == "ArrowUp" && this.IsSimplifiedOverflow)
                    {
                        await this.NavigateBackward(groupButtonSettings.Items!.Count).ConfigureAwait(true);
                        return;
                    }
                    else
                    {
                        await this.NavigateForward(groupButtonSettings.Items!.Count).ConfigureAwait(true);
                        return;
                    }
                }
                else
                {
                    await this.NavigateBackward(groupButtonSettings.Items!.Count).ConfigureAwait(true);
                }
            }
        }

        private async Task NavigateForward(int count)
        {
            // The index wraps around. For example, with 3 buttons, moving forward from 2 gives (2
            // + 1) % 3 = 0.
            this.CurrentIndex = (this.CurrentIndex + 1) % count;
            await this.FocusCurrentButton().ConfigureAwait(true);
        }

        private async Task NavigateBackward(int count)
        {
            // Adding count before the modulo keeps the result non-negative. For example, moving
            // backward from 0 with 3 buttons gives (0 - 1 + 3) % 3 = 2.
            this.CurrentIndex = (this.CurrentIndex - 1 + count) % count;
            await this.FocusCurrentButton().ConfigureAwait(true);
        }

        private async Task FocusCurrentButton()
        {
            // Items without IconCss are never rendered and so have no reference. When CurrentIndex
            // lands on one of them, focus does not move.
            if (this.GroupButtonRefs != null && this.GroupButtonRefs.TryGetValue(this.CurrentIndex, out SyncfusionButtons.SfButton? currentButton))
            {
                await currentButton.FocusAsync().ConfigureAwait(true);
            }
        }

        /// <inheritdoc />
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "id", this.RibbonItem?.ID + "_grpbtn");
            builder.AddAttribute(2, "class", "e-btn-group " + (this.RibbonItem?.GroupButtonSettings.Selection == GroupButtonSelection.Single ? "e-ribbon-single-selection" : "e-ribbon-multiple-selection") + " " + (this.IsIconOnlyGroupButton() ? "e-icon-btn" : ""));
            builder.AddAttribute(3, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, this.HandleGroupButtonKeydown));
            // The prevent-default flag is read when this element is rendered, so a change to
            // shouldPreventDefault takes effect only at the next render.
            builder.AddEventPreventDefaultAttribute(4, "onkeydown", this.Parent != null && this.shouldPreventDefault);
            for (int index = 0; index < (this.RibbonItem?.GroupButtonSettings.Items?.Count ?? 0); index++)
            {
                // The loop index is copied because the tooltip's ChildContent lambda runs after
                // the loop and would otherwise see the final index.
                int currentItemIndex = index;
                GroupButtonItem? item = this.RibbonItem?.GroupButtonSettings.Items?[index];
                string buttonId = this.RibbonItem?.ID + "_grpbtn" + index.ToString();
                // Items with an empty IconCss are skipped, so the rendered buttons can have gaps
                // in their indices.
                if (item != null && !string.IsNullOrEmpty(item.IconCss))
                {
                    if (Utils.IsTooltipItem(item.RibbonTooltipSettings))
                    {
                        builder.OpenComponent<RibbonTooltip>(5);
                        builder.AddComponentParameter(6, "ID", this.RibbonItem?.ID);
                        // The target is '#' plus the same id that RenderButton gives the button.
                        builder.AddComponentParameter(7, "TargetID", "#" + buttonId);
                        builder.AddComponentParameter(8, "TooltipSettings", item.RibbonTooltipSettings);
                        builder.AddAttribute(9, "ChildContent", (RenderFragment)((childBuilder) =>
                        {
                            childBuilder.AddContent(10, this.RenderButton(currentItemIndex));
                        }));
                        builder.CloseComponent();
                    }
                    else
                    {
                        builder.AddContent(11, this.RenderButton(currentItemIndex));
                    }
                }
            }

            builder.CloseElement();
        }
    }
}
