/*
 * Builds the Ribbon's render tree by hand: a cascading value that makes this SfRibbon available to
 * the declared children, then a container div holding a tab strip whose items are the ribbon tabs.
 * Each tab item renders either a skeleton overlay followed by RibbonContent, or nothing while
 * minimized. The tab strip's extra content holds the file menu or backstage, the overall overflow
 * dropdown of the simplified layout, the help pane and the layout switcher. What gets drawn
 * depends on state set elsewhere in the class: isContentRendered, IsLoading, IsMinimized,
 * ActiveLayout and the overflow flags on tabs and items.
 */
using System;
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Internal;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.Notifications;
using Syncfusion.Blazor.Ribbon.Internal;
using Syncfusion.Blazor.SplitButtons;

namespace Syncfusion.Blazor.Ribbon
{
    public partial class SfRibbon
    {
        /// <summary>
        /// Renders the ribbon container with its tab, backstage and layout switcher.
        /// </summary>
        /// <param name="builder">The render tree builder.</param>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<CspStyleSourceProvider>(0);
            builder.CloseComponent();
            builder.AddMarkupContent(1, "\r\n");
            // Declared children render inside a cascading value of this component, so the tab,
            // group and item components can reach the ribbon.
            builder.OpenComponent<CascadingValue<SfRibbon>>(2);
            builder.AddComponentParameter(3, "Value", this);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(childBuilder => childBuilder.AddContent(5, ChildContent)));
            builder.CloseComponent();
            builder.AddMarkupContent(6, "\r\n");
            builder.OpenElement(7, "div");
            // The class list combines fixed classes with ribbonClass. The width is passed as a
            // data attribute rather than an inline style.
            builder.AddAttribute(8, "class", "e-control e-ribbon e-lib e-ribbon-container " + ribbonClass);
            builder.AddAttribute(9, "id", ID);
            builder.AddAttribute(10, "data-sf-style", ribbonStyles);
            builder.AddElementReferenceCapture(11, element => ribbonElement = element);
            // Tab content loads on demand, and the strip receives the ribbon's animation, width
            // and right-to-left settings.
            builder.OpenComponent<SfTab>(12);
            builder.AddComponentParameter(13, "LoadOn", ContentLoad.Dynamic);
            builder.AddComponentParameter(14, "Animation", TabAnimation);
            builder.AddComponentParameter(15, "ID", ID + "_tab");
            builder.AddComponentParameter(16, "CssClass", "e-ribbon-tab");
            builder.AddComponentParameter(17, "OverflowMode", OverflowMode.Popup);
            builder.AddComponentParameter(18, "Width", Width);
            builder.AddComponentParameter(19, "EnableRtl", SyncfusionService.options.EnableRtl);
            // Selection is two-way: the strip writes SelectedTab back directly, separately from
            // TabSelectedHandler.
            builder.AddComponentParameter(20, "SelectedItem", SelectedTab);
            builder.AddComponentParameter(21, "SelectedItemChanged", EventCallback.Factory.Create<int>(this, value => SelectedTab = value));
            builder.AddAttribute(22, "ChildContent", (RenderFragment)RenderTabContent);
            // Captures the tab strip used for index-based hide, show and enable calls.
            builder.AddComponentReferenceCapture(146, component => ribbonTabRef = (SfTab)component);
            builder.CloseComponent();
            // A separate backstage popup is rendered outside the tab strip whenever the backstage
            // is visible.
            if (BackstageSettings.Visible)
            {
                builder.OpenComponent<RibbonBackstage>(147);
                builder.AddComponentParameter(148, "Parent", this);
                builder.AddComponentParameter(149, "RenderPopup", true);
                builder.CloseComponent();
            }
            builder.CloseElement();
        }

        /// <summary>
        /// Renders the content of the tab component.
        /// </summary>
        /// <param name="builder">The render tree builder.</param>
        private void RenderTabContent(RenderTreeBuilder builder)
        {
            // Connects the tab strip's created, selecting and selected events to the handlers in
            // this class.
            builder.OpenComponent<TabEvents>(23);
            builder.AddComponentParameter(24, "Created", EventCallback.Factory.Create<object>(this, TabCreated));
            builder.AddComponentParameter(25, "Selecting", EventCallback.Factory.Create<SelectingEventArgs>(this, TabSelectingHandler));
            builder.AddComponentParameter(26, "Selected", EventCallback.Factory.Create<SelectEventArgs>(this, TabSelectedHandler));
            builder.CloseComponent();
            // The file menu and backstage wait for isContentRendered. The backstage takes
            // precedence when both are visible, and each is wrapped in a tooltip when its tooltip
            // settings call for one.
            if (isContentRendered)
            {
                if (BackstageSettings.Visible)
                {
                    if (Internal.Utils.IsTooltipItem(BackstageSettings.TooltipSettings))
                    {
                        builder.OpenComponent<RibbonTooltip>(27);
                        builder.AddComponentParameter(28, "TargetID", "#" + ID + "_backstage");
                        builder.AddComponentParameter(29, "TooltipSettings", BackstageSettings.TooltipSettings);
                        builder.AddAttribute(30, "ChildContent", (RenderFragment)(tooltipBuilder =>
                        {
                            tooltipBuilder.OpenComponent<RibbonBackstage>(31);
                            tooltipBuilder.AddComponentParameter(32, "Parent", this);
                            tooltipBuilder.AddComponentParameter(33, "IsTooltip", true);
                            tooltipBuilder.CloseComponent();
                        }));
                        builder.CloseComponent();
                    }
                    else
                    {
                        builder.OpenComponent<RibbonBackstage>(34);
                        builder.AddComponentParameter(35, "Parent", this);
                        builder.CloseComponent();
                    }
                }
                else if (FileMenuSettings.Visible)
                {
                    if (Internal.Utils.IsTooltipItem(FileMenuSettings.TooltipSettings))
                    {
                        builder.OpenComponent<RibbonTooltip>(36);
                        builder.AddComponentParameter(37, "TargetID", "#" + ID + "_filemenu");
                        builder.AddComponentParameter(38, "TooltipSettings", FileMenuSettings.TooltipSettings);
                        builder.AddAttribute(39, "ChildContent", (RenderFragment)(tooltipBuilder =>
                        {
                            tooltipBuilder.OpenComponent<RibbonFileMenu>(40);
                            tooltipBuilder.AddComponentParameter(41, "Parent", this);
                            tooltipBuilder.AddComponentParameter(42, "IsTooltip", true);
                            tooltipBuilder.CloseComponent();
                        }));
                        builder.CloseComponent();
                    }
                    else
                    {
                        builder.OpenComponent<RibbonFileMenu>(43);
                        builder.AddComponentParameter(44, "Parent", this);
                        builder.CloseComponent();
                    }
                }
            }
            builder.OpenComponent<TabItems>(45);
            builder.AddAttribute(46, "ChildContent", (RenderFragment)RenderTabItems);
            // The key is the tab IDs in order, for example "home,insert". Any add, remove or
            // reorder changes it, so the tab items are rebuilt rather than compared.
            builder.SetKey(Tabs == null ? string.Empty : string.Join(',', Tabs.Select(t => t.ID)));
            builder.CloseComponent();
            // Renders nothing unless the simplified layout has items in overflow.
            RenderOverallOverflow(builder);
            // The help pane appears only after the first content pass and when a template was
            // given.
            if (HelpPaneTemplateSettings.ChildContent != null && isContentRendered)
            {
                builder.OpenElement(133, "div");
                builder.AddAttribute(134, "class", "e-ribbon-help-template");
                builder.AddAttribute(135, "id", ID + "_helppanetemplate");
                builder.AddContent(136, HelpPaneTemplateSettings.ChildContent);
                builder.CloseElement();
            }
            if (!HideLayoutSwitcher && isContentRendered)
            {
                builder.OpenElement(137, "span");
                builder.AddAttribute(138, "id", ID + "_tab_collapsebutton");
                // The switcher gets the expand style in the simplified layout and the disabled
                // class while loading.
                builder.AddAttribute(139, "class", "e-ribbon-collapse-btn e-icons e-drop-icon " + (ActiveLayout == RibbonLayout.Simplified ? "e-ribbon-expand-btn" : "") + " " + (IsLoading ? "e-disabled" : ""));
                builder.AddAttribute(140, "tabindex", "0");
                builder.AddAttribute(141, "type", "button");
                builder.AddAttribute(142, "aria-label", "Layout Switcher");
                builder.AddAttribute(143, "role", "button");
                builder.AddAttribute(144, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleLayout));
                builder.AddAttribute(145, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, HandleLayoutSwitcherKeyDown));
                builder.CloseElement();
            }
        }

        /// <summary>
        /// Renders a tab item for each ribbon tab.
        /// </summary>
        /// <param name="builder">The render tree builder.</param>
        private void RenderTabItems(RenderTreeBuilder builder)
        {
            // Tabs render in list order, so a tab's position here equals the index used for
            // hiding, enabling and selection.
            for (int tabIndex = 0; tabIndex < Tabs?.Count; tabIndex++)
            {
                RibbonTab ribbonTab = Tabs[tabIndex];
                // Copied so each header closure keeps its own index rather than the loop variable.
                int index = tabIndex;
                string tabCssClass = ribbonTab.CssClass;
                // Contextual tabs get an extra class on top of their own CssClass.
                if (ribbonTab.isContextual)
                {
                    tabCssClass += " e-ribbon-contextual-tab";
                }
                builder.OpenComponent<TabItem>(47);
                builder.AddComponentParameter(48, "ID", "e-item-" + ribbonTab.ID);
                builder.AddComponentParameter(49, "CssClass", tabCssClass);
                builder.AddAttribute(50, "HeaderTemplate", (RenderFragment)(headerBuilder =>
                {
                    headerBuilder.OpenElement(51, "span");
                    headerBuilder.AddAttribute(52, "id", ribbonTab.ID + "_header");
                    // isDisabled, set through EnableTabAsync and DisableTabAsync, greys out the
                    // header.
                    headerBuilder.AddAttribute(53, "class", ribbonTab.isDisabled ? "e-disabled" : "");
                    // A single click restores a minimized ribbon, a double click minimizes it, and
                    // mousedown prepares the skeleton before the strip's selection runs.
                    headerBuilder.AddAttribute(54, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => HandleRibbonMinimize(false)));
                    headerBuilder.AddAttribute(55, "onmousedown", EventCallback.Factory.Create<MouseEventArgs>(this, e => PreShowSkeletonIfTabChange(index)));
                    headerBuilder.AddAttribute(56, "ondblclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => HandleRibbonMinimize(true)));
                    headerBuilder.AddContent(57, ribbonTab.HeaderText);
                    headerBuilder.CloseElement();
                }));
                builder.AddAttribute(58, "ContentTemplate", (RenderFragment)(contentBuilder => RenderTabItemContent(contentBuilder, ribbonTab)));
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// Renders the loading skeleton and the content of a ribbon tab.
        /// </summary>
        /// <param name="builder">The render tree builder.</param>
        /// <param name="ribbonTab">The ribbon tab to render.</param>
        private void RenderTabItemContent(RenderTreeBuilder builder, RibbonTab ribbonTab)
        {
            // A minimized ribbon renders no tab content at all.
            if (IsMinimized)
            {
                return;
            }
            // While loading, an overlay with one skeleton block per group is drawn before the real
            // content, which is still rendered. The classic layout uses a 52px and an 8px bar per
            // group; the simplified layout uses one bar.
            if (IsLoading)
            {
                builder.OpenElement(59, "div");
                builder.AddAttribute(60, "class", "e-ribbon-overlay");
                if (ActiveLayout == RibbonLayout.Classic)
                {
                    foreach (RibbonGroup group in ribbonTab.Groups)
                    {
                        builder.OpenElement(61, "div");
                        builder.AddAttribute(62, "class", "e-ribbon-skeleton-container");
                        builder.OpenComponent<SfSkeleton>(63);
                        builder.AddComponentParameter(64, "Height", "52px");
                        builder.AddComponentParameter(65, "CssClass", "e-ribbon-skeleton");
                        builder.CloseComponent();
                        builder.AddMarkupContent(66, "\r\n");
                        builder.OpenComponent<SfSkeleton>(67);
                        builder.AddComponentParameter(68, "Height", "8px");
                        builder.AddComponentParameter(69, "CssClass", "e-ribbon-skeleton");
                        builder.CloseComponent();
                        builder.CloseElement();
                    }
                }
                else
                {
                    foreach (RibbonGroup group in ribbonTab.Groups)
                    {
                        builder.OpenElement(70, "div");
                        builder.AddAttribute(71, "class", "e-ribbon-skeleton-container e-simplified");
                        builder.OpenComponent<SfSkeleton>(72);
                        builder.AddComponentParameter(73, "CssClass", "e-ribbon-skeleton");
                        builder.CloseComponent();
                        builder.CloseElement();
                    }
                }
                builder.CloseElement();
            }
            // The content receives the cascading ribbon, the whole Tabs list and its own tab. The
            // captured reference ends up pointing at the last content rendered.
            builder.OpenComponent<CascadingValue<SfRibbon>>(74);
            builder.AddComponentParameter(75, "Value", this);
            builder.AddAttribute(76, "ChildContent", (RenderFragment)(contentBuilder =>
            {
                contentBuilder.OpenComponent<RibbonContent>(77);
                contentBuilder.AddComponentParameter(78, "Tabs", Tabs);
                contentBuilder.AddComponentParameter(79, "Tab", ribbonTab);
                contentBuilder.AddComponentReferenceCapture(80, component => ribbonContent = (RibbonContent)component);
                contentBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders the overall overflow dropdown of the simplified layout.
        /// </summary>
        /// <param name="builder">The render tree builder.</param>
        private void RenderOverallOverflow(RenderTreeBuilder builder)
        {
            // Only the simplified layout with a valid selection can show the overall overflow.
            if (ActiveLayout != RibbonLayout.Simplified || Tabs == null || SelectedTab < 0 || SelectedTab >= Tabs.Count)
            {
                return;
            }
            RibbonTab selectedTab = Tabs[SelectedTab];
            // Renders when some item has an explicit overflow display option, or when the tab has
            // overflow flags and at least one item is actually in the overall overflow. The &&
            // binds tighter than the ||.
            if (!(IsDisplayOverflowItemExist || (selectedTab.isOverallOverflow || selectedTab.isOverflowItem) && ShouldRenderOverflowDropdown()))
            {
                return;
            }
            string tabId = selectedTab.ID;
            builder.OpenComponent<SfDropDownButton>(81);
            builder.AddComponentParameter(82, "id", ID + "_tab_sim_ovrl_overflow");
            builder.AddComponentParameter(83, "IconCss", "e-icons e-more-horizontal-1");
            builder.AddComponentParameter(84, "EnableRtl", SyncfusionService.options.EnableRtl);
            builder.AddComponentParameter(85, "CssClass", "e-caret-hide e-ribbon-overall-of-btn e-ribbon-group-overflow-ddb " + CssClass);
            builder.AddAttribute(86, "ChildContent", (RenderFragment)(eventsBuilder =>
            {
                eventsBuilder.OpenComponent<DropDownButtonEvents>(87);
                // The open and close handlers look up the dropdown by tab ID when they fire, after
                // the reference capture below has stored it.
                eventsBuilder.AddComponentParameter(88, "Opened", EventCallback.Factory.Create<OpenCloseMenuEventArgs>(this, () => HandleDocClickListenerForOverflowPopup(tabId, overallOverflowDdbRefs[selectedTab.ID].dataId, false)));
                eventsBuilder.AddComponentParameter(89, "OnOpen", EventCallback.Factory.Create<BeforeOpenCloseMenuEventArgs>(this, args => HandleOverflowPopupBeforeOpenClose(args, OverflowPopupOpening, false)));
                // The close handler passes canOverflowDDBClose, so the ribbon can keep the popup
                // open.
                eventsBuilder.AddComponentParameter(90, "OnClose", EventCallback.Factory.Create<BeforeOpenCloseMenuEventArgs>(this, args => HandleOverflowPopupBeforeOpenClose(args, OverflowPopupClosing, canOverflowDDBClose)));
                eventsBuilder.AddComponentParameter(91, "Closed", EventCallback.Factory.Create<OpenCloseMenuEventArgs>(this, () => HandleDocClickListenerForOverflowPopup(tabId, overallOverflowDdbRefs[selectedTab.ID].dataId, true)));
                eventsBuilder.CloseComponent();
            }));
            builder.AddAttribute(92, "PopupContent", (RenderFragment)(popupBuilder => RenderOverflowPopupContent(popupBuilder, selectedTab)));
            // Stores the dropdown under the tab ID, so the handlers and the document click
            // callback can find it.
            builder.AddComponentReferenceCapture(123, component => overallOverflowDdbRefs[tabId] = (SfDropDownButton)component);
            builder.CloseComponent();
            // A separate container lists the items moved to overall overflow, skipping groups with
            // their own overflow. Each is keyed by item ID, so its component survives re-renders.
            builder.OpenElement(124, "div");
            builder.AddAttribute(125, "class", "e-ribbon-overall-overflow-popup");
            for (int groupIndex = 0; groupIndex < selectedTab.Groups?.Count; groupIndex++)
            {
                RibbonGroup group = selectedTab.Groups[groupIndex];
                if (group.EnableGroupOverflow)
                {
                    continue;
                }
                for (int collectionIndex = 0; collectionIndex < group.Collections?.Count; collectionIndex++)
                {
                    RibbonCollection collection = group.Collections[collectionIndex];
                    for (int itemIndex = 0; itemIndex < collection.Items?.Count; itemIndex++)
                    {
                        RibbonItem item = collection.Items[itemIndex];
                        if (item.IsOverallOverflowItem)
                        {
                            builder.OpenComponent<CascadingValue<SfRibbon>>(126);
                            builder.AddComponentParameter(127, "Value", this);
                            builder.AddAttribute(128, "ChildContent", (RenderFragment)(itemBuilder =>
                            {
                                itemBuilder.OpenComponent<RibbonItemContainer>(129);
                                itemBuilder.AddComponentParameter(130, "Group", group);
                                itemBuilder.AddComponentParameter(131, "RibbonItem", item);
                                itemBuilder.SetKey(item.ID + "overflow-popup");
                                itemBuilder.CloseComponent();
                            }));
                            builder.SetKey(item.ID + "overflow-popup");
                            builder.CloseComponent();
                        }
                    }
                }
            }
            builder.CloseElement();
        }

        /// <summary>
        /// Renders the popup content of the overall overflow dropdown.
        /// </summary>
        /// <param name="builder">The render tree builder.</param>
        /// <param name="overflowTab">The selected ribbon tab.</param>
        private void RenderOverflowPopupContent(RenderTreeBuilder builder, RibbonTab overflowTab)
        {
            builder.OpenElement(93, "div");
            builder.AddAttribute(94, "class", "e-ribbon-overflow-target");
            builder.AddAttribute(95, "tabindex", "0");
            builder.OpenElement(96, "div");
            builder.AddAttribute(97, "id", overflowTab.ID + "_overflow");
            builder.AddAttribute(98, "class", "e-ribbon-of-tab e-ribbon-active");
            // Groups are listed in the ribbon's order.
            for (int groupIndex = 0; groupIndex < overflowTab.Groups.Count; groupIndex++)
            {
                RibbonGroup group = overflowTab.Groups[groupIndex];
                // The header is added at most once per group, just before its first item that
                // qualifies.
                bool isHeaderAdded = false;
                if (group.EnableGroupOverflow)
                {
                    continue;
                }
                // Each group gets a container even when none of its items qualify.
                builder.OpenElement(99, "div");
                builder.AddAttribute(100, "id", group.ID + "_container");
                builder.AddAttribute(101, "class", "e-ribbon-of-group-container");
                // PopupHeaderText is used when set; otherwise the group's HeaderText.
                string headerText = !string.IsNullOrEmpty(group.PopupHeaderText) ? group.PopupHeaderText : group.HeaderText;
                for (int collectionIndex = 0; collectionIndex < group.Collections?.Count; collectionIndex++)
                {
                    RibbonCollection collection = group.Collections[collectionIndex];
                    for (int itemIndex = 0; itemIndex < collection.Items?.Count; itemIndex++)
                    {
                        RibbonItem item = collection.Items[itemIndex];
                        // Same flag test as CheckOverflowDisplayModeItem: an item qualifies if the
                        // script moved it or its display options ask for overflow.
                        bool isOverflowDisplay = item.DisplayOptions != DisplayMode.Auto && (item.DisplayOptions & DisplayMode.Overflow) == DisplayMode.Overflow;
                        if (!(item.IsOverallOverflowItem || isOverflowDisplay))
                        {
                            continue;
                        }
                        if (!isHeaderAdded && !string.IsNullOrEmpty(headerText))
                        {
                            builder.OpenElement(102, "div");
                            builder.AddAttribute(103, "id", group.ID + "_header");
                            builder.AddAttribute(104, "class", "e-ribbon-overflow-header");
                            builder.AddContent(105, headerText);
                            builder.CloseElement();
                            isHeaderAdded = true;
                        }
                        builder.OpenComponent<CascadingValue<SfRibbon>>(106);
                        builder.AddComponentParameter(107, "Value", this);
                        builder.AddAttribute(108, "ChildContent", (RenderFragment)(itemBuilder =>
                        {
                            // Items with tooltip settings are wrapped in a tooltip that targets
                            // the item's container element, and return early so the plain version
                            // below is not added as well.
                            if (Internal.Utils.IsTooltipItem(item.TooltipSettings))
                            {
                                itemBuilder.OpenComponent<RibbonTooltip>(109);
                                itemBuilder.AddComponentParameter(110, "ID", item.ID);
                                itemBuilder.AddComponentParameter(111, "TargetID", "#" + item.ID + "_container");
                                itemBuilder.AddComponentParameter(112, "TooltipSettings", item.TooltipSettings);
                                itemBuilder.AddAttribute(113, "ChildContent", (RenderFragment)(tooltipBuilder =>
                                {
                                    tooltipBuilder.OpenComponent<RibbonItemContainer>(114);
                                    tooltipBuilder.AddComponentParameter(115, "IsSimplifiedOverflowItem", true);
                                    tooltipBuilder.AddComponentParameter(116, "IsTooltip", true);
                                    tooltipBuilder.AddComponentParameter(117, "Group", group);
                                    tooltipBuilder.AddComponentParameter(118, "RibbonItem", item);
                                    tooltipBuilder.CloseComponent();
                                }));
                                itemBuilder.CloseComponent();
                                return;
                            }
                            itemBuilder.OpenComponent<RibbonItemContainer>(119);
                            itemBuilder.AddComponentParameter(120, "IsSimplifiedOverflowItem", true);
                            itemBuilder.AddComponentParameter(121, "Group", group);
                            itemBuilder.AddComponentParameter(122, "RibbonItem", item);
                            // Keyed by item ID plus "overflow", so the popup copy is kept apart
                            // from the same item's other renderings.
                            itemBuilder.SetKey(item.ID + "overflow");
                            itemBuilder.CloseComponent();
                        }));
                        builder.CloseComponent();
                    }
                }
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
