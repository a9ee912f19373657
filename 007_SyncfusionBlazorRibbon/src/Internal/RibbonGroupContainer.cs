/*
 * Renders one ribbon group inside its tab content. The classic layout shows the group's
 * collections above a header with the group's text and, when asked for, a launcher icon that
 * raises the ribbon's LauncherIconClick. The simplified layout shows the collections in one row
 * without a header; a group with its own overflow adds a drop-down listing the items moved to it
 * (by the script, or by an Overflow display option), under the group's popup header.
 */
using System.ComponentModel;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.SplitButtons;

namespace Syncfusion.Blazor.Ribbon.Internal
{
    /// <summary>
    /// Renders a Ribbon group: its collections, header, launcher icon and group overflow.
    /// </summary>
    public class RibbonGroupContainer : SfOwningComponentBase
    {
        /// <summary>
        /// Gets or sets the tab the group belongs to.
        /// </summary>
        [Parameter]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public RibbonTab? Tab { get; set; }

        /// <summary>
        /// Gets or sets the group to render.
        /// </summary>
        [Parameter]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public RibbonGroup? Group { get; set; }

        /// <summary>
        /// Identifies the ribbon; assigned through the cascading value.
        /// </summary>
        [CascadingParameter]
        public SfRibbon? Ribbon { get; set; }

        /// <summary>
        /// Raises the ribbon's LauncherIconClick with the group's ID. It does nothing when the
        /// cascading ribbon or the group parameter is missing.
        /// </summary>
        private async Task LauncherClickHandler()
        {
            if (this.Ribbon != null && this.Group != null)
            {
                await this.Ribbon.LauncherIconClick.InvokeAsync(new LauncherClickEventArgs { GroupId = this.Group.ID }).ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Keyboard path for the launcher span. Enter, or Space (Key " "), runs the same handler as
        /// a click, and every other key is ignored.
        /// </summary>
        private async Task LauncherKeyDownHandler(KeyboardEventArgs args)
        {
            if (args.Key == "Enter" || args.Key == " ")
            {
                await this.LauncherClickHandler().ConfigureAwait(true);
            }
        }

        /// <summary>
        /// True for an item shown in the group's own overflow drop-down.
        /// </summary>
        private static bool IsGroupOverflowItem(RibbonItem item)
        {
            // An item counts when it is flagged for group overflow, or when its DisplayOptions
            // hold the Overflow flag. Auto is ruled out before the flag test, so an Auto item
            // qualifies only through IsGroupOverflowItem.
            return item.IsGroupOverflowItem || (item.DisplayOptions != DisplayMode.Auto && (item.DisplayOptions & DisplayMode.Overflow) == DisplayMode.Overflow);
        }

        /// <summary>
        /// Wraps the collections in a "&lt;groupID&gt;_content" div with one
        /// RibbonCollectionContainer per collection. Each container is keyed by collection ID plus
        /// "collection", so Blazor keeps each instance across additions, removals and reorders.
        /// This container is passed down as GroupContainer.
        /// </summary>
        private void RenderCollections(RenderTreeBuilder builder, RibbonGroup group, string layoutClass)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "id", group.ID + "_content");
            builder.AddAttribute(2, "class", "e-ribbon-group-content " + layoutClass);
            // When Collections is null, the lifted comparison with a null count is false, so the
            // div renders empty instead of throwing.
            for (int index = 0; index < group.Collections?.Count; index++)
            {
                RibbonCollection collection = group.Collections[index];
                builder.OpenComponent<RibbonCollectionContainer>(3);
                builder.AddComponentParameter(4, "Collection", collection);
                builder.AddComponentParameter(5, "Group", group);
                builder.AddComponentParameter(6, "GroupContainer", this);
                builder.SetKey(collection.ID + "collection");
                builder.CloseComponent();
            }
            builder.CloseElement();
        }

        private void RenderGroupOverflow(RenderTreeBuilder builder, RibbonGroup group, SfRibbon ribbon)
        {
            // Gathers the overflow items of every collection in collection order. When none
            // qualify, no drop-down is rendered at all.
            List<RibbonItem> overflowItems = group.Collections.SelectMany(collection => collection.Items).Where(IsGroupOverflowItem).ToList();
            if (overflowItems.Count == 0)
            {
                return;
            }
            // This ID is the key under which the button is stored in ribbon.groupOverflowDdbRefs.
            // RibbonItemContainer.ToggleDropDown builds the same "_sim_grp_overflow" key to find
            // and close this popup, so the two must stay in step.
            string dropDownId = group.ID + "_sim_grp_overflow";
            // PopupHeaderText wins when set, otherwise HeaderText is used. The result serves both
            // as the aria-label and as the popup header.
            string headerText = !string.IsNullOrEmpty(group.PopupHeaderText) ? group.PopupHeaderText : group.HeaderText;
            builder.OpenComponent<SfDropDownButton>(10);
            builder.AddComponentParameter(11, "id", dropDownId);
            builder.AddComponentParameter(12, "IconCss", "e-icons e-more-horizontal-1");
            builder.AddComponentParameter(13, "CssClass", "e-caret-hide e-ribbon-group-overflow-ddb");
            builder.AddComponentParameter(14, "EnableRtl", this.SyncfusionService.options.EnableRtl);
            builder.AddComponentParameter(15, "aria-label", headerText);
            builder.AddComponentParameter(16, "ChildContent", (RenderFragment)(eventsBuilder =>
            {
                eventsBuilder.OpenComponent<DropDownButtonEvents>(17);
                // Before-open and before-close are relayed to the ribbon's OverflowPopupOpening
                // and OverflowPopupClosing handlers. The last argument is false for opening and
                // ribbon.canOverflowDDBClose for closing.
                eventsBuilder.AddComponentParameter(18, "OnOpen", EventCallback.Factory.Create<BeforeOpenCloseMenuEventArgs>(this, args => SfRibbon.HandleOverflowPopupBeforeOpenClose(args, ribbon.OverflowPopupOpening, false)));
                eventsBuilder.AddComponentParameter(19, "OnClose", EventCallback.Factory.Create<BeforeOpenCloseMenuEventArgs>(this, args => SfRibbon.HandleOverflowPopupBeforeOpenClose(args, ribbon.OverflowPopupClosing, ribbon.canOverflowDDBClose)));
                // Opened and Closed pass the drop-down's dataId, read back from
                // groupOverflowDdbRefs, with false after opening and true after closing. The
                // lookup indexes the dictionary directly, so it needs the reference captured at
                // the end of this method to be stored already.
                eventsBuilder.AddComponentParameter(20, "Opened", EventCallback.Factory.Create<OpenCloseMenuEventArgs>(this, () => ribbon.HandleDocClickListenerForOverflowPopup(dropDownId, ribbon.groupOverflowDdbRefs[dropDownId].dataId, false)));
                eventsBuilder.AddComponentParameter(21, "Closed", EventCallback.Factory.Create<OpenCloseMenuEventArgs>(this, () => ribbon.HandleDocClickListenerForOverflowPopup(dropDownId, ribbon.groupOverflowDdbRefs[dropDownId].dataId, true)));
                eventsBuilder.CloseComponent();
            }));
            builder.AddComponentParameter(22, "PopupContent", (RenderFragment)(popupBuilder =>
            {
                popupBuilder.OpenElement(23, "div");
                popupBuilder.AddAttribute(24, "id", group.ID + "_overflow_popup");
                popupBuilder.AddAttribute(25, "class", "e-ribbon-of-group-container");
                // The header div is written only when some header text exists.
                if (!string.IsNullOrEmpty(headerText))
                {
                    popupBuilder.OpenElement(26, "div");
                    popupBuilder.AddAttribute(27, "class", "e-ribbon-overflow-header");
                    popupBuilder.AddContent(28, headerText);
                    popupBuilder.CloseElement();
                }
                // Each overflow item renders with IsSimplifiedOverflowItem set. That gives it the
                // medium look with text, skips its display-mode check, and lets its clicks close
                // this popup. The "group-overflow" key suffix keeps these instances apart from the
                // same items rendered inline.
                foreach (RibbonItem item in overflowItems)
                {
                    popupBuilder.OpenComponent<RibbonItemContainer>(29);
                    popupBuilder.AddComponentParameter(30, "IsSimplifiedOverflowItem", true);
                    popupBuilder.AddComponentParameter(31, "Group", group);
                    popupBuilder.AddComponentParameter(32, "RibbonItem", item);
                    popupBuilder.SetKey(item.ID + "group-overflow");
                    popupBuilder.CloseComponent();
                }
                popupBuilder.CloseElement();
            }));
            // Stores the button under its ID on every render, replacing any earlier reference. The
            // Opened and Closed handlers above depend on this entry.
            builder.AddComponentReferenceCapture(33, component => ribbon.groupOverflowDdbRefs[dropDownId] = (SfDropDownButton)component);
            builder.CloseComponent();
        }

        /// <inheritdoc />
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Nothing renders until both the group parameter and the cascading ribbon are present.
            RibbonGroup? group = this.Group;
            SfRibbon? ribbon = this.Ribbon;
            if (group == null || ribbon == null)
            {
                return;
            }
            // A Column group places its collections side by side, a Row group stacks them.
            string layoutClass = group.Orientation == Orientation.Column ? "e-ribbon-collections-inline" : "e-ribbon-collections-stacked";
            builder.OpenElement(40, "div");
            builder.AddAttribute(41, "id", group.ID + "_container");
            // The simplified layout forces the inline collection class whatever the group's
            // orientation. It writes no header or launcher and adds the overflow drop-down only
            // for groups with EnableGroupOverflow.
            if (ribbon.ActiveLayout == RibbonLayout.Simplified)
            {
                builder.AddAttribute(42, "class", "e-ribbon-group-container e-ribbon-simplified-group");
                this.RenderCollections(builder, group, "e-ribbon-collections-inline");
                if (group.EnableGroupOverflow)
                {
                    this.RenderGroupOverflow(builder, group, ribbon);
                }
            }
            else
            {
                // The classic layout honours the orientation class and follows the collections
                // with a "<groupID>_header" div holding the header text and the optional launcher.
                builder.AddAttribute(43, "class", "e-ribbon-group-container");
                this.RenderCollections(builder, group, layoutClass);
                builder.OpenElement(44, "div");
                builder.AddAttribute(45, "id", group.ID + "_header");
                builder.AddAttribute(46, "class", "e-ribbon-group-header");
                builder.AddContent(47, group.HeaderText);
                if (group.ShowLauncherIcon)
                {
                    builder.OpenElement(48, "span");
                    builder.AddAttribute(49, "id", group.ID + "_launcher");
                    // An empty LauncherIconCss falls back to "e-launcher", giving
                    // "e-ribbon-launcher-icon e-icons e-launcher"; a custom class replaces only
                    // the last part.
                    builder.AddAttribute(50, "class", "e-ribbon-launcher-icon e-icons " + (string.IsNullOrEmpty(group.LauncherIconCss) ? "e-launcher" : group.LauncherIconCss));
                    // tabindex 0 and the button role make the span focusable. The keydown handler
                    // then gives it the same action as a click.
                    builder.AddAttribute(51, "tabindex", "0");
                    builder.AddAttribute(52, "role", "button");
                    builder.AddAttribute(53, "aria-label", "Launcher Icon");
                    builder.AddAttribute(54, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, this.LauncherClickHandler));
                    builder.AddAttribute(55, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, this.LauncherKeyDownHandler));
                    // Only the default icon also gets a text character as content; a custom icon
                    // class gets none.
                    if (string.IsNullOrEmpty(group.LauncherIconCss))
                    {
                        builder.AddContent(56, "\u2198");
                    }
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            builder.CloseElement();
        }
    }
}
