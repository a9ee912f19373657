/*
 * Renders one ribbon item inside a container div whose ID is the item ID plus "_container" (the
 * tooltip target). The control follows the item's Type: a button, check box, colour picker, combo
 * box, drop-down button, split button, gallery, group button or the item template. Its look
 * follows ActiveSize: large items put the icon above the text, medium items beside it, small items
 * show only the icon, except inside an overflow popup where the text is always shown. Events of
 * the controls are relayed to the item's settings callbacks with the ribbon's own event args.
 * In the simplified layout a group button collapses into a drop-down of its buttons. A click on an
 * item inside an overflow or collapsed-group popup closes that popup.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.SplitButtons;

namespace Syncfusion.Blazor.Ribbon.Internal
{
    /// <summary>
    /// Renders a single Ribbon item by its type and size.
    /// </summary>
    public class RibbonItemContainer : SfBaseComponent
    {
        /// <summary>
        /// The text each split button item shows at its current size, set by UpdateSplitButtonContent.
        /// </summary>
        private static readonly ConditionalWeakTable<RibbonItem, string> splitButtonContents = new ConditionalWeakTable<RibbonItem, string>();

        /// <summary>
        /// Gets or sets the group the item belongs to.
        /// </summary>
        [Parameter]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public RibbonGroup? Group { get; set; }

        /// <summary>
        /// Gets or sets the item to render.
        /// </summary>
        [Parameter]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public RibbonItem? RibbonItem { get; set; }

        /// <summary>
        /// Gets or sets whether the item is rendered inside an overflow popup of the simplified layout.
        /// </summary>
        [Parameter]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsSimplifiedOverflowItem { get; set; }

        /// <summary>
        /// Gets or sets whether the item is the target of a ribbon tooltip.
        /// </summary>
        [Parameter]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsTooltip { get; set; }

        /// <summary>
        /// Identifies the ribbon; assigned through the cascading value.
        /// </summary>
        [CascadingParameter]
        public SfRibbon? Ribbon { get; set; }

        /// <summary>
        /// The drop-downs of group button items collapsed in the simplified layout, keyed by item ID.
        /// </summary>
        internal Dictionary<string, SfDropDownButton> simplifiedGrpBtnRefs = new Dictionary<string, SfDropDownButton>();

        /// <summary>
        /// Works out the text a split button item shows at its active size: none at the small size
        /// unless the item sits in an overflow popup.
        /// </summary>
        internal static Task UpdateSplitButtonContent(RibbonItem item, bool isOverflowItem)
        {
            // Content is emptied only for a small item outside an overflow popup. For example,
            // Small outside an overflow gives "", Small inside an overflow keeps
            // SplitButtonSettings.Content, and Medium or Large keep it too.
            string content = item.ActiveSize == RibbonItemSize.Small && !isOverflowItem ? string.Empty : item.SplitButtonSettings.Content;
            // Stores the text per item for RenderSplitButton to read. The ConditionalWeakTable
            // holds no strong reference to the item, so an entry goes away with its item. The
            // method completes synchronously.
            splitButtonContents.AddOrUpdate(item, content);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Closes the open popup that holds the item: its collapsed group's drop-down, its group's
        /// overflow drop-down or the tab's overall overflow drop-down.
        /// </summary>
        internal void ToggleDropDown(string tabId, RibbonGroup? group, RibbonItem? item)
        {
            // Picks at most one popup, by priority. First comes the collapsed group's drop-down
            // from ribbonContent.classicGroupDDBRefs. Next comes the group's own overflow button,
            // stored by RibbonGroupContainer under "<groupID>_sim_grp_overflow". Last comes the
            // tab's overall overflow, looked up by tabId, but only for an overall-overflow item or
            // an item rendered in an overflow popup.
            if (this.Ribbon == null || group == null)
            {
                return;
            }
            SfDropDownButton? dropDown = null;
            // A collapsed group without a stored entry, or with no ribbonContent, falls through to
            // the later branches instead of stopping here.
            if (group.IsCollapsed && this.Ribbon.ribbonContent != null && this.Ribbon.ribbonContent.classicGroupDDBRefs.TryGetValue(group.ID, out SfDropDownButton? collapsed))
            {
                dropDown = collapsed;
            }
            else if (group.EnableGroupOverflow)
            {
                // TryGetValue leaves dropDown null when the key is absent, and the guard below
                // then does nothing.
                this.Ribbon.groupOverflowDdbRefs.TryGetValue(group.ID + "_sim_grp_overflow", out dropDown);
            }
            else if (item != null && (item.IsOverallOverflowItem || this.IsSimplifiedOverflowItem))
            {
                this.Ribbon.overallOverflowDdbRefs.TryGetValue(tabId, out dropDown);
            }
            // Toggle runs only while renderPopup is set, so this call never toggles a drop-down
            // whose renderPopup is false.
            if (dropDown != null && dropDown.renderPopup)
            {
                dropDown.Toggle();
            }
        }

        /// <inheritdoc />
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // Only on the first render, and only for drop-down and split button items, the item's
            // Created callback is raised, once per component instance. Other item types raise
            // nothing here.
            await base.OnAfterRenderAsync(firstRender).ConfigureAwait(true);
            if (firstRender && this.RibbonItem != null)
            {
                if (this.RibbonItem.Type == RibbonItemType.DropDownButton)
                {
                    await this.RibbonItem.DropDownSettings.Created.InvokeAsync().ConfigureAwait(true);
                }
                else if (this.RibbonItem.Type == RibbonItemType.SplitButton)
                {
                    await this.RibbonItem.SplitButtonSettings.Created.InvokeAsync().ConfigureAwait(true);
                }
            }
        }

        /// <summary>
        /// After a click inside an overflow or collapsed-group popup, closes that popup.
        /// </summary>
        private void ClosePopupOfItem()
        {
            // An item counts as in a popup when it renders in an overflow popup, or when its group
            // is both collapsed and collapsible. A SelectedTab outside the Tabs range, for example
            // -1, leaves the popup alone.
            if (this.Ribbon == null || this.RibbonItem == null)
            {
                return;
            }
            bool inPopup = this.IsSimplifiedOverflowItem || (this.Group != null && this.Group.IsCollapsed && this.Group.IsCollapsible);
            if (inPopup && this.Ribbon.SelectedTab >= 0 && this.Ribbon.SelectedTab < this.Ribbon.Tabs.Count)
            {
                // The selected tab's ID is used only for the overall-overflow lookup in
                // ToggleDropDown.
                this.ToggleDropDown(this.Ribbon.Tabs[this.Ribbon.SelectedTab].ID, this.Group, this.RibbonItem);
            }
        }

        /// <summary>
        /// Text is hidden only at the small size outside an overflow popup.
        /// </summary>
        private bool ShowText => this.RibbonItem!.ActiveSize != RibbonItemSize.Small || this.IsSimplifiedOverflowItem;

        /// <summary>
        /// Items in an overflow popup never take the large, icon-on-top look, even when their
        /// ActiveSize is Large.
        /// </summary>
        private bool IsLarge => this.RibbonItem!.ActiveSize == RibbonItemSize.Large && !this.IsSimplifiedOverflowItem;

        /// <summary>
        /// Falls back to false when the service or its options are missing.
        /// </summary>
        private bool EnableRtl => this.SyncfusionService?.options?.EnableRtl ?? false;

        /// <inheritdoc />
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            RibbonItem? item = this.RibbonItem;
            if (item == null)
            {
                return;
            }
            // Items hidden for the active layout are still listed in the overflow popup.
            if (!this.IsSimplifiedOverflowItem && !item.ShouldRenderItemBasedOnDisplayMode())
            {
                return;
            }
            // Overflow-popup items always take the medium class. Otherwise ActiveSize decides, and
            // any size other than Large or Small is medium. Large outside a popup gives
            // "e-ribbon-large-item", and Large inside one gives "e-ribbon-medium-item".
            string sizeClass = this.IsSimplifiedOverflowItem ? "e-ribbon-medium-item" : item.ActiveSize == RibbonItemSize.Large ? "e-ribbon-large-item" : item.ActiveSize == RibbonItemSize.Small ? "e-ribbon-small-item" : "e-ribbon-medium-item";
            builder.OpenElement(0, "div");
            // The "_container" suffix makes the ID of the tooltip target element.
            builder.AddAttribute(1, "id", item.ID + "_container");
            // Classes are appended in a fixed order. A small, disabled tooltip target with
            // CssClass "x" gives "e-ribbon-item e-ribbon-small-item e-ribbon-tooltip-target
            // e-disabled x".
            builder.AddAttribute(2, "class", "e-ribbon-item " + sizeClass + (this.IsTooltip ? " e-ribbon-tooltip-target" : string.Empty) + (item.Disabled ? " e-disabled" : string.Empty) + (string.IsNullOrEmpty(item.CssClass) ? string.Empty : " " + item.CssClass));
            // A type with no case here, or a Template item without ItemTemplate, leaves only the
            // empty container div.
            switch (item.Type)
            {
                case RibbonItemType.Button:
                    this.RenderButton(builder, item);
                    break;
                case RibbonItemType.CheckBox:
                    this.RenderCheckBox(builder, item);
                    break;
                case RibbonItemType.ColorPicker:
                    this.RenderColorPicker(builder, item);
                    break;
                case RibbonItemType.ComboBox:
                    this.RenderComboBox(builder, item);
                    break;
                case RibbonItemType.DropDownButton:
                    this.RenderDropDownButton(builder, item);
                    break;
                case RibbonItemType.SplitButton:
                    this.RenderSplitButton(builder, item);
                    break;
                case RibbonItemType.Gallery:
                    // Galleries are handed whole to RibbonGallery; no size or text handling
                    // happens here.
                    builder.OpenComponent<RibbonGallery>(3);
                    builder.AddComponentParameter(4, "RibbonItem", item);
                    builder.CloseComponent();
                    break;
                case RibbonItemType.GroupButton:
                    this.RenderGroupButton(builder, item);
                    break;
                case RibbonItemType.Template:
                    if (item.ItemTemplate != null)
                    {
                        // The template receives the item's ActiveSize, so it can lay itself out
                        // for the current size.
                        builder.AddContent(5, item.ItemTemplate(new RibbonItemContext { ActiveSize = item.ActiveSize }));
                    }
                    break;
            }
            builder.CloseElement();
        }

        /// <summary>
        /// Renders a plain button. Its HtmlAttributes are splatted first and the named parameters
        /// follow.
        /// </summary>
        private void RenderButton(RenderTreeBuilder builder, RibbonItem item)
        {
            RibbonButtonSettings settings = item.ButtonSettings;
            builder.OpenComponent<SfButton>(10);
            builder.AddMultipleAttributes(11, settings.HtmlAttributes);
            builder.AddComponentParameter(12, "id", item.ID);
            // The text is blanked when ShowText is false. The aria-label below still uses the
            // configured text, and the item ID only when that text is empty, so a small icon-only
            // button keeps a label.
            builder.AddComponentParameter(13, "Content", this.ShowText ? settings.Content : string.Empty);
            builder.AddComponentParameter(14, "IconCss", settings.IconCss);
            builder.AddComponentParameter(15, "IconPosition", this.IsLarge ? IconPosition.Top : IconPosition.Left);
            // Trim drops the trailing space when settings.CssClass is empty or null, leaving just
            // "e-ribbon-button".
            builder.AddComponentParameter(16, "CssClass", ("e-ribbon-button " + settings.CssClass).Trim());
            builder.AddComponentParameter(17, "IsPrimary", settings.IsPrimary);
            builder.AddComponentParameter(18, "IsToggle", settings.IsToggle);
            builder.AddComponentParameter(19, "Disabled", item.Disabled);
            builder.AddComponentParameter(20, "EnableRtl", this.EnableRtl);
            builder.AddComponentParameter(21, "aria-label", string.IsNullOrEmpty(settings.Content) ? item.ID : settings.Content);
            // The user's Clicked handler is awaited first, and only then is the holding popup
            // closed, so the handler runs while the popup is still open.
            builder.AddComponentParameter(22, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, async (MouseEventArgs args) =>
            {
                await settings.Clicked.InvokeAsync(args).ConfigureAwait(true);
                this.ClosePopupOfItem();
            }));
            builder.CloseComponent();
        }

        private void RenderCheckBox(RenderTreeBuilder builder, RibbonItem item)
        {
            RibbonCheckBoxSettings settings = item.CheckBoxSettings;
            builder.OpenComponent<SfCheckBox<bool>>(30);
            builder.AddMultipleAttributes(31, settings.HtmlAttributes);
            builder.AddComponentParameter(32, "id", item.ID);
            builder.AddComponentParameter(33, "Checked", settings.Checked);
            // The new state is written back to settings.Checked before being forwarded. The next
            // render then passes the new value rather than the old one.
            builder.AddComponentParameter(34, "CheckedChanged", EventCallback.Factory.Create<bool>(this, async (bool value) =>
            {
                settings.Checked = value;
                await settings.CheckedChanged.InvokeAsync(value).ConfigureAwait(true);
            }));
            // Checkbox events do not call ClosePopupOfItem, so toggling a checkbox inside a popup
            // leaves the popup open.
            builder.AddComponentParameter(35, "ValueChange", EventCallback.Factory.Create<Syncfusion.Blazor.Buttons.ChangeEventArgs<bool>>(this, args => settings.ValueChange.InvokeAsync(args)));
            builder.AddComponentParameter(36, "Label", settings.Label);
            builder.AddComponentParameter(37, "CssClass", ("e-ribbon-checkbox " + settings.CssClass).Trim());
            builder.AddComponentParameter(38, "Disabled", item.Disabled);
            builder.CloseComponent();
        }

        private void RenderColorPicker(RenderTreeBuilder builder, RibbonItem item)
        {
            RibbonColorPickerSettings settings = item.ColorPickerSettings;
            builder.OpenComponent<SfColorPicker>(40);
            builder.AddMultipleAttributes(41, settings.HtmlAttributes);
            builder.AddComponentParameter(42, "id", item.ID);
            builder.AddComponentParameter(43, "Value", settings.Value);
            // As with the checkbox, the picked colour is written back to settings.Value first, so
            // a re-render keeps it.
            builder.AddComponentParameter(44, "ValueChanged", EventCallback.Factory.Create<string>(this, async (string value) =>
            {
                settings.Value = value;
                await settings.ValueChanged.InvokeAsync(value).ConfigureAwait(true);
            }));
            // The picker's change args are copied into the ribbon's own
            // ColorPickerSelectedEventArgs, taking the current value, the previous value and the
            // name.
            builder.AddComponentParameter(45, "ValueChange", EventCallback.Factory.Create<ColorPickerEventArgs>(this, async (ColorPickerEventArgs args) =>
            {
                await settings.ValueChange.InvokeAsync(new ColorPickerSelectedEventArgs { CurrentValue = args.CurrentValue, PreviousValue = args.PreviousValue, Name = args.Name }).ConfigureAwait(true);
            }));
            builder.AddComponentParameter(46, "CssClass", ("e-ribbon-colorpicker " + settings.CssClass).Trim());
            builder.AddComponentParameter(47, "Disabled", item.Disabled);
            builder.CloseComponent();
        }

        private void RenderComboBox(RenderTreeBuilder builder, RibbonItem item)
        {
            RibbonComboBoxSettings settings = item.ComboBoxSettings;
            // The combo box item is rendered by a drop-down list typed on string values and object
            // items. That control takes Enabled, so it gets the inverse of item.Disabled.
            builder.OpenComponent<SfDropDownList<string, object>>(50);
            builder.AddMultipleAttributes(51, settings.HtmlAttributes);
            builder.AddComponentParameter(52, "ID", item.ID);
            builder.AddComponentParameter(53, "DataSource", settings.DataSource);
            builder.AddComponentParameter(54, "Value", settings.Value);
            // The selected value is written back to settings.Value before ValueChanged is raised,
            // keeping the stored value in step with the list.
            builder.AddComponentParameter(55, "ValueChanged", EventCallback.Factory.Create<string>(this, async (string value) =>
            {
                settings.Value = value;
                await settings.ValueChanged.InvokeAsync(value).ConfigureAwait(true);
            }));
            builder.AddComponentParameter(56, "Placeholder", settings.Placeholder);
            builder.AddComponentParameter(57, "Width", settings.Width);
            builder.AddComponentParameter(58, "PopupHeight", settings.PopupHeight);
            builder.AddComponentParameter(59, "AllowFiltering", settings.AllowFiltering);
            builder.AddComponentParameter(60, "CssClass", ("e-ribbon-combobox " + settings.CssClass).Trim());
            builder.AddComponentParameter(61, "Enabled", !item.Disabled);
            builder.AddComponentParameter(62, "ChildContent", (RenderFragment)(childBuilder =>
            {
                // Field mappings are added only when a text or value field is named; otherwise the
                // list uses its own field defaults.
                if (!string.IsNullOrEmpty(settings.TextField) || !string.IsNullOrEmpty(settings.ValueField))
                {
                    childBuilder.OpenComponent<DropDownListFieldSettings>(63);
                    childBuilder.AddComponentParameter(64, "Text", settings.TextField);
                    childBuilder.AddComponentParameter(65, "Value", settings.ValueField);
                    childBuilder.CloseComponent();
                }
                childBuilder.OpenComponent<DropDownListEvents<string, object>>(66);
                // The list's change args are mapped into ComboBoxChangeEventArgs. The popup
                // holding the item is closed only after the user's handler finishes.
                childBuilder.AddComponentParameter(67, "ValueChange", EventCallback.Factory.Create<Syncfusion.Blazor.DropDowns.ChangeEventArgs<string, object>>(this, async (Syncfusion.Blazor.DropDowns.ChangeEventArgs<string, object> args) =>
                {
                    await settings.ValueChange.InvokeAsync(new ComboBoxChangeEventArgs { Value = args.Value, PreviousValue = args.PreviousValue, ItemData = args.ItemData, PreviousItemData = args.PreviousItemData, IsInteracted = args.IsInteracted, Event = args.Event }).ConfigureAwait(true);
                    this.ClosePopupOfItem();
                }));
                // Selection can be vetoed: after the user's Select handler runs, its Cancel is
                // copied back onto the list's args.
                childBuilder.AddComponentParameter(68, "OnValueSelect", EventCallback.Factory.Create<Syncfusion.Blazor.DropDowns.SelectEventArgs<object>>(this, async (Syncfusion.Blazor.DropDowns.SelectEventArgs<object> args) =>
                {
                    var selectArgs = new ComboBoxSelectEventArgs { ItemData = args.ItemData, IsInteracted = args.IsInteracted, Event = args.Event };
                    await settings.Select.InvokeAsync(selectArgs).ConfigureAwait(true);
                    args.Cancel = selectArgs.Cancel;
                }));
                // Both Cancel and PreventDefaultAction are copied back, so the user's Filtering
                // handler can stop the list's own filtering.
                childBuilder.AddComponentParameter(69, "Filtering", EventCallback.Factory.Create<FilteringEventArgs>(this, async (FilteringEventArgs args) =>
                {
                    var filterArgs = new ComboBoxFilterEventArgs { Text = args.Text, BaseEventArgs = args.BaseEventArgs };
                    await settings.Filtering.InvokeAsync(filterArgs).ConfigureAwait(true);
                    args.Cancel = filterArgs.Cancel;
                    args.PreventDefaultAction = filterArgs.PreventDefaultAction;
                }));
                // The open event starts from empty args, so only Cancel flows back to the list.
                childBuilder.AddComponentParameter(70, "OnOpen", EventCallback.Factory.Create<PopupEventArgs>(this, async (PopupEventArgs args) =>
                {
                    var openArgs = new ComboBoxPopupOpenEventArgs();
                    await settings.PopupOpening.InvokeAsync(openArgs).ConfigureAwait(true);
                    args.Cancel = openArgs.Cancel;
                }));
                // The close event is raised with fresh, empty args; nothing from the list's args
                // is passed on.
                childBuilder.AddComponentParameter(71, "Closed", EventCallback.Factory.Create<ClosedEventArgs>(this, () => settings.PopupClosed.InvokeAsync(new ComboBoxPopupClosedEventArgs())));
                childBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders a drop-down button item. The large look adds "e-vertical", so Large with
        /// CssClass "x" gives "e-ribbon-dropdown-btn e-vertical x".
        /// </summary>
        private void RenderDropDownButton(RenderTreeBuilder builder, RibbonItem item)
        {
            RibbonDropDownSettings settings = item.DropDownSettings;
            builder.OpenComponent<SfDropDownButton>(80);
            builder.AddMultipleAttributes(81, settings.HtmlAttributes);
            builder.AddComponentParameter(82, "id", item.ID);
            builder.AddComponentParameter(83, "Content", this.ShowText ? settings.Content : string.Empty);
            builder.AddComponentParameter(84, "IconCss", settings.IconCss);
            builder.AddComponentParameter(85, "IconPosition", this.IsLarge ? SplitButtonIconPosition.Top : SplitButtonIconPosition.Left);
            builder.AddComponentParameter(86, "CssClass", ("e-ribbon-dropdown-btn " + (this.IsLarge ? "e-vertical " : string.Empty) + settings.CssClass).Trim());
            builder.AddComponentParameter(87, "Items", settings.Items);
            builder.AddComponentParameter(88, "Disabled", item.Disabled);
            builder.AddComponentParameter(89, "EnableRtl", this.EnableRtl);
            builder.AddComponentParameter(90, "ChildContent", (RenderFragment)(childBuilder =>
            {
                childBuilder.OpenComponent<DropDownButtonEvents>(91);
                // Cancel set in PopupOpening or PopupClosing is copied back, so the user can keep
                // the menu closed or open.
                childBuilder.AddComponentParameter(92, "OnOpen", EventCallback.Factory.Create<BeforeOpenCloseMenuEventArgs>(this, async (BeforeOpenCloseMenuEventArgs args) =>
                {
                    var openArgs = new DropDownPopupOpenEventArgs { Items = args.Items, Event = args.Event };
                    await settings.PopupOpening.InvokeAsync(openArgs).ConfigureAwait(true);
                    args.Cancel = openArgs.Cancel;
                }));
                childBuilder.AddComponentParameter(93, "OnClose", EventCallback.Factory.Create<BeforeOpenCloseMenuEventArgs>(this, async (BeforeOpenCloseMenuEventArgs args) =>
                {
                    var closeArgs = new DropDownPopupCloseEventArgs { Items = args.Items, Event = args.Event };
                    await settings.PopupClosing.InvokeAsync(closeArgs).ConfigureAwait(true);
                    args.Cancel = closeArgs.Cancel;
                }));
                childBuilder.AddComponentParameter(94, "Opened", EventCallback.Factory.Create<OpenCloseMenuEventArgs>(this, args => settings.PopupOpened.InvokeAsync(new DropDownPopupOpenedEventArgs { Items = args.Items })));
                childBuilder.AddComponentParameter(95, "Closed", EventCallback.Factory.Create<OpenCloseMenuEventArgs>(this, args => settings.PopupClosed.InvokeAsync(new DropDownPopupClosedEventArgs { Items = args.Items })));
                childBuilder.AddComponentParameter(96, "OnItemRender", EventCallback.Factory.Create<Syncfusion.Blazor.SplitButtons.MenuEventArgs>(this, args => settings.ItemRendering.InvokeAsync(new DropDownItemRenderEventArgs { Item = args.Item, Event = args.Event })));
                // The selection is forwarded first, then the popup holding this item is closed.
                childBuilder.AddComponentParameter(97, "ItemSelected", EventCallback.Factory.Create<Syncfusion.Blazor.SplitButtons.MenuEventArgs>(this, async (Syncfusion.Blazor.SplitButtons.MenuEventArgs args) =>
                {
                    await settings.ItemSelecting.InvokeAsync(new DropDownItemSelectEventArgs { Item = args.Item, Event = args.Event }).ConfigureAwait(true);
                    this.ClosePopupOfItem();
                }));
                childBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void RenderSplitButton(RenderTreeBuilder builder, RibbonItem item)
        {
            RibbonSplitButtonSettings settings = item.SplitButtonSettings;
            // The text stored by UpdateSplitButtonContent is used when there is one. Inside an
            // overflow popup, or when nothing is stored, ShowText decides instead. For example, a
            // small item stored with "" still shows SplitButtonSettings.Content when it renders in
            // an overflow popup.
            if (!splitButtonContents.TryGetValue(item, out string? content) || this.IsSimplifiedOverflowItem)
            {
                content = this.ShowText ? settings.Content : string.Empty;
            }
            builder.OpenComponent<SfSplitButton>(100);
            builder.AddMultipleAttributes(101, settings.HtmlAttributes);
            builder.AddComponentParameter(102, "id", item.ID);
            builder.AddComponentParameter(103, "Content", content);
            builder.AddComponentParameter(104, "IconCss", settings.IconCss);
            builder.AddComponentParameter(105, "IconPosition", this.IsLarge ? SplitButtonIconPosition.Top : SplitButtonIconPosition.Left);
            // As with the drop-down button, the large look adds "e-vertical" between the fixed
            // class and the user's classes.
            builder.AddComponentParameter(106, "CssClass", ("e-ribbon-split-btn " + (this.IsLarge ? "e-vertical " : string.Empty) + settings.CssClass).Trim());
            builder.AddComponentParameter(107, "Items", settings.Items);
            builder.AddComponentParameter(108, "Disabled", item.Disabled);
            builder.AddComponentParameter(109, "EnableRtl", this.EnableRtl);
            builder.AddComponentParameter(110, "ChildContent", (RenderFragment)(childBuilder =>
            {
                childBuilder.OpenComponent<SplitButtonEvents>(111);
                // Before-open and before-close are relayed with the ribbon's split button args,
                // and the user's Cancel is copied back.
                childBuilder.AddComponentParameter(112, "OnOpen", EventCallback.Factory.Create<BeforeOpenCloseMenuEventArgs>(this, async (BeforeOpenCloseMenuEventArgs args) =>
                {
                    var openArgs = new SplitButtonPopupOpenEventArgs { Items = args.Items, Event = args.Event };
                    await settings.PopupOpening.InvokeAsync(openArgs).ConfigureAwait(true);
                    args.Cancel = openArgs.Cancel;
                }));
                childBuilder.AddComponentParameter(113, "OnClose", EventCallback.Factory.Create<BeforeOpenCloseMenuEventArgs>(this, async (BeforeOpenCloseMenuEventArgs args) =>
                {
                    var closeArgs = new SplitButtonPopupCloseEventArgs { Items = args.Items, Event = args.Event };
                    await settings.PopupClosing.InvokeAsync(closeArgs).ConfigureAwait(true);
                    args.Cancel = closeArgs.Cancel;
                }));
                childBuilder.AddComponentParameter(114, "Opened", EventCallback.Factory.Create<OpenCloseMenuEventArgs>(this, args => settings.PopupOpened.InvokeAsync(new SplitButtonPopupOpenedEventArgs { Items = args.Items })));
                childBuilder.AddComponentParameter(115, "Closed", EventCallback.Factory.Create<OpenCloseMenuEventArgs>(this, args => settings.PopupClosed.InvokeAsync(new SplitButtonPopupClosedEventArgs { Items = args.Items })));
                childBuilder.AddComponentParameter(116, "OnItemRender", EventCallback.Factory.Create<Syncfusion.Blazor.SplitButtons.MenuEventArgs>(this, args => settings.ItemRendering.InvokeAsync(new SplitButtonItemRenderEventArgs { Item = args.Item, Event = args.Event })));
                // Choosing a menu entry closes the popup holding the item, after ItemSelected has
                // run.
                childBuilder.AddComponentParameter(117, "ItemSelected", EventCallback.Factory.Create<Syncfusion.Blazor.SplitButtons.MenuEventArgs>(this, async (Syncfusion.Blazor.SplitButtons.MenuEventArgs args) =>
                {
                    await settings.ItemSelected.InvokeAsync(new SplitButtonItemSelectedEventArgs { Item = args.Item, Event = args.Event }).ConfigureAwait(true);
                    this.ClosePopupOfItem();
                }));
                // A click on the primary part is relayed as SplitButtonClickedEventArgs and also
                // closes the holding popup.
                childBuilder.AddComponentParameter(118, "Clicked", EventCallback.Factory.Create<Syncfusion.Blazor.SplitButtons.ClickEventArgs>(this, async (Syncfusion.Blazor.SplitButtons.ClickEventArgs args) =>
                {
                    await settings.Clicked.InvokeAsync(new SplitButtonClickedEventArgs { Event = args.Event }).ConfigureAwait(true);
                    this.ClosePopupOfItem();
                }));
                childBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void RenderGroupButton(RenderTreeBuilder builder, RibbonItem item)
        {
            // Without a cascading ribbon the layout counts as Classic, so the buttons render
            // inline.
            RibbonLayout layout = this.Ribbon?.ActiveLayout ?? RibbonLayout.Classic;
            // Only the simplified layout outside an overflow popup collapses the buttons into a
            // drop-down. In the classic layout, or inside an overflow popup, they render side by
            // side.
            if (layout == RibbonLayout.Simplified && !this.IsSimplifiedOverflowItem)
            {
                // The buttons collapse into a drop-down showing the icon of the selected (or first) button.
                GroupButtonItem? shown = item.GroupButtonSettings.Items?.FirstOrDefault(button => button.Selected) ?? item.GroupButtonSettings.Items?.FirstOrDefault();
                builder.OpenComponent<SfDropDownButton>(120);
                builder.AddComponentParameter(121, "id", item.ID + "_grpbtn_dropdown");
                // IconCss is null when the group button has no items.
                builder.AddComponentParameter(122, "IconCss", shown?.IconCss);
                builder.AddComponentParameter(123, "CssClass", "e-ribbon-group-button-overflow-ddb");
                builder.AddComponentParameter(124, "Disabled", item.Disabled);
                builder.AddComponentParameter(125, "EnableRtl", this.EnableRtl);
                // The popup renders the same RibbonGroupButton with the active layout and with
                // IsSimplifiedOverflow false, because this branch is taken only outside overflow
                // popups.
                builder.AddComponentParameter(126, "PopupContent", (RenderFragment)(popupBuilder => this.RenderGroupButtons(popupBuilder, item, layout)));
                // Stores the drop-down under the item ID on every render, replacing any earlier
                // reference.
                builder.AddComponentReferenceCapture(127, component => this.simplifiedGrpBtnRefs[item.ID] = (SfDropDownButton)component);
                builder.CloseComponent();
                return;
            }
            this.RenderGroupButtons(builder, item, layout);
        }

        /// <summary>
        /// Passes this container as Parent, so RibbonGroupButton can reach it, including
        /// simplifiedGrpBtnRefs.
        /// </summary>
        private void RenderGroupButtons(RenderTreeBuilder builder, RibbonItem item, RibbonLayout layout)
        {
            builder.OpenComponent<RibbonGroupButton>(130);
            builder.AddComponentParameter(131, "Parent", this);
            builder.AddComponentParameter(132, "RibbonItem", item);
            builder.AddComponentParameter(133, "ActiveLayout", layout);
            builder.AddComponentParameter(134, "IsSimplifiedOverflow", this.IsSimplifiedOverflowItem);
            builder.CloseComponent();
        }
    }
}
