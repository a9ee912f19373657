/*
 * Models one ribbon command as a Blazor component that holds its per-type settings, adds itself to
 * the enclosing RibbonItems list on initialization and removes itself on disposal. After the first
 * render it narrows AllowedSizes based on its type and on the parent group's orientation and item
 * count. It turns the result into the isLarge, isMedium and isSmall flags and picks ActiveSize
 * from them for the active layout. Split button items then refresh their content, and gallery
 * items send their groups to the browser script for the selected tab. Later renders repeat that
 * layout step only for gallery items, and only when the ribbon's selected tab has changed.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.Ribbon.Internal;
using Syncfusion.Blazor.SplitButtons;
using System.ComponentModel;
using System.Text.Json.Serialization;

namespace Syncfusion.Blazor.Ribbon;

/// <summary>
/// Represents the RibbonItem component that encapsulates a single item within a RibbonItems collection.
/// </summary>
public class RibbonItem : SfBaseComponent
{
    /// <summary>
    /// Gets or sets the CSS class name to append to the item.
    /// </summary>
    [Parameter]
    public string CssClass { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets a value indicating whether the item is disabled.
    /// </summary>
    [Parameter]
    public bool Disabled { get; set; } = false;

    /// <summary>
    /// Gets or sets the event callback for Disabled property change.
    /// </summary>
    [Parameter]
    public EventCallback<bool> DisabledChanged { get; set; }

    /// <summary>
    /// Gets or sets the ID for the item.
    /// </summary>
    [Parameter]
    public string ID { get; set; } = string.Empty;

    /// <summary>
    /// Flags derived from AllowedSizes by ValidateItemSize; they stay false until the first render,
    /// and HandleLayoutSwitch picks ActiveSize from them, largest first.
    /// </summary>
    internal bool isLarge = false;
    internal bool isMedium = false;
    internal bool isSmall = false;
    /// <summary>
    /// Last Disabled value seen; OnParametersSetAsync passes it with the incoming value to
    /// NotifyPropertyChanges and then keeps both equal.
    /// </summary>
    internal bool isDisabled = false;

    /// <summary>
    /// Gets or sets the Child content which is used to represents the Blazor component's child content.
    /// </summary>
    [Parameter]
    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    [JsonIgnore]
    public RenderFragment? ChildContent { get; set; }

    /// <summary>
    /// Gets or sets the active size of the Ribbon item.
    /// </summary>
    [Parameter]
    public RibbonItemSize ActiveSize { get; set; } = RibbonItemSize.Medium;

    /// <summary>
    /// Gets or sets the allowed sizes for the Ribbon item.
    /// </summary>
    [Parameter]
    public RibbonItemSize AllowedSizes { get; set; } = RibbonItemSize.Large | RibbonItemSize.Medium | RibbonItemSize.Small;

    /// <summary>
    /// Gets or sets the display mode for the Ribbon item. 
    /// Specifies how the item should be displayed based on the selected layout.
    /// The default value is <see cref="DisplayMode.Auto"/>, which adjusts the display automatically.
    /// </summary>
    [Parameter]
    public DisplayMode DisplayOptions { get; set; } = DisplayMode.Auto;

    /// <summary>
    /// Gets or sets the type of the item.
    /// </summary>
    [Parameter]
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public RibbonItemType Type { get; set; }

    /// <summary>
    /// Gets or sets the settings for the button.
    /// </summary>
    private RibbonButtonSettings? button;

    /// <summary>
    /// Gets or sets the settings for the split button.
    /// </summary>
    private RibbonSplitButtonSettings? splitButton;

    /// <summary>
    /// Gets or sets the settings for the dropdown button.
    /// </summary>
    private RibbonDropDownSettings? dropDownButton;

    /// <summary>
    /// Gets or sets the settings for the combo box.
    /// </summary>
    private RibbonComboBoxSettings? comboBox;

    /// <summary>
    /// Gets or sets the settings for the check box.
    /// </summary>
    private RibbonCheckBoxSettings? checkBoxSettings;

    /// <summary>
    /// Gets or sets the settings for the color picker.
    /// </summary>
    private RibbonColorPickerSettings? colorpickerSettings;

    /// <summary>
    /// Gets or sets the settings for the gallery.
    /// </summary>
    private RibbonGallerySettings? gallerySettings;

    /// <summary>
    /// Gets or sets the settings for the group button.
    /// </summary>
    private RibbonGroupButtonSettings? groupButtonSettings;

    /// <summary>
    /// Gets or sets the key tip of the item.
    /// </summary>
    [Parameter]
    public string KeyTip { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the tooltip settings for the item.
    /// </summary>
    [Parameter]
    public RibbonTooltipSettings? TooltipSettings { get; set; }

    /// <summary>
    /// Gets or sets the ButtonSettings property for the Ribbon item.
    /// The button will be a RibbonButton which is a button with only an icon or both icon and text.
    /// </summary>
    public RibbonButtonSettings ButtonSettings
    {
        // Before any assignment each read returns a new default settings object rather than null,
        // and the field stays null until this setter or the matching Update method stores one; the
        // other settings properties below follow the same pattern.
        get { return this.button ?? new RibbonButtonSettings(); }
        set { this.button = value; }
    }

    /// <summary>
    /// Gets or sets the SplitButtonSettings property for the Ribbon item.
    /// SplitButtonSettings offers an appearance similar to the command above it, while displaying the current status of the adjacent item,
    /// such as the current colors of the font and fill in the above image.
    /// </summary>
    public RibbonSplitButtonSettings SplitButtonSettings
    {
        get { return this.splitButton ?? new RibbonSplitButtonSettings(); }
        set { this.splitButton = value; }
    }

    /// <summary>
    /// Gets or sets the DropDownSettings property for the Ribbon item.
    /// It display is based on its active size.
    /// </summary>
    public RibbonDropDownSettings DropDownSettings
    {
        get { return this.dropDownButton ?? new RibbonDropDownSettings(); }
        set { this.dropDownButton = value; }
    }

    /// <summary>
    /// Gets or sets the ComboBoxSettings property for the Ribbon item.
    /// The ComboBox item contains the Header text and item template in small / medium / large sizes.
    /// </summary>
    public RibbonComboBoxSettings ComboBoxSettings
    {
        get { return this.comboBox ?? new RibbonComboBoxSettings(); }
        set { this.comboBox = value; }
    }

    /// <summary>
    /// Gets or sets the <see cref="CheckBoxSettings"/> property for the Ribbon item.
    /// The Checkbox item contains checkboxes in medium / large sizes.
    /// </summary>
    public RibbonCheckBoxSettings CheckBoxSettings
    {
        get { return this.checkBoxSettings ?? new RibbonCheckBoxSettings(); }
        set { this.checkBoxSettings = value; }
    }

    /// <summary>
    /// Gets or sets the ColorPickerSettings property for the Ribbon item.
    /// The ColorPicker item contains the ColorPicker off small size.
    /// </summary>
    public RibbonColorPickerSettings ColorPickerSettings
    {
        get { return this.colorpickerSettings ?? new RibbonColorPickerSettings(); }
        set { this.colorpickerSettings = value; }
    }

    /// <summary>
    /// Gets or sets the GallerySettings property for the Ribbon item.
    /// The Gallery item consists of a number of galleries on the Ribbon.
    /// Galleries range from 4–7 lines in height, enabling users to see more options and view variations more easily.
    /// In addition, gallery buttons are generally wider than small and medium buttons so that more information can fit onto the button
    /// and is more discoverable.
    /// </summary>
    public RibbonGallerySettings GallerySettings
    {
        // HandleLayoutSwitch reads Groups and ItemCount from here, so with nothing assigned it
        // sends the values of a fresh default object.
        get { return this.gallerySettings ?? new RibbonGallerySettings(); }
        set { this.gallerySettings = value; }
    }

    /// <summary>
    /// Gets or sets the GroupButtonSettings property for the Ribbon item.
    /// The GroupButton item contains the Group of Buttons off small size.
    /// </summary>
    public RibbonGroupButtonSettings GroupButtonSettings
    {
        get { return this.groupButtonSettings ?? new RibbonGroupButtonSettings(); }
        set { this.groupButtonSettings = value; }
    }

    /// <summary>
    /// Gets or sets the template for custom content rendering.
    /// This template allows you to define custom content to be displayed within the RibbonItem.
    /// </summary>
    [Parameter]
    [JsonIgnore]
    public RenderFragment<RibbonItemContext> ItemTemplate { get; set; } = null!;

    internal bool IsGroupOverflowItem { get; set; }

    internal bool IsOverallOverflowItem { get; set; }

    internal bool IsShrinkableItem { get; set; }

    /// <summary>
    /// Supplied by the enclosing SfRibbon; its itemCount numbers generated IDs, and its
    /// SelectedTab, Tabs and ActiveLayout drive the size and gallery updates.
    /// </summary>
    [CascadingParameter]
    internal SfRibbon? BaseParent { get; set; }

    /// <summary>
    /// The enclosing item list this item registers with on initialization and unregisters from on
    /// disposal.
    /// </summary>
    [CascadingParameter]
    internal RibbonItems? Parent { get; set; }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync().ConfigureAwait(true);
        // Seeds the last-seen value, so the first OnParametersSetAsync compares Disabled with
        // itself.
        this.isDisabled = this.Disabled;
        // A generated ID joins the collection ID, "_item" and the ribbon-wide counter. For
        // example, collection "c1" with itemCount 3 gives "c1_item3" and the counter moves to 4.
        // Without a ribbon the ID ends in "_item" with no number, since a null concatenates as an
        // empty string.
        if (string.IsNullOrEmpty(this.ID))
        {
            this.ID = this.Parent?.Collection?.ID + "_item" + this.BaseParent?.itemCount;
            if (this.BaseParent != null)
            {
                this.BaseParent.itemCount++;
            }
        }
        // Registration happens once, here, so the parent's list grows in initialization order.
        this.Parent?.UpdateChildProperty(this);
    }

    protected override async Task OnParametersSetAsync()
    {
        try
        {
            await base.OnParametersSetAsync().ConfigureAwait(true);
            // The result of NotifyPropertyChanges is written to both Disabled and isDisabled, so
            // later calls compare against the value just applied.
            this.Disabled = this.isDisabled = base.NotifyPropertyChanges(nameof(this.Disabled), this.Disabled, this.isDisabled);
        }
        catch (InvalidOperationException ex)
        {
            // Exceptions of these three types are written to the console and not rethrown, so the
            // parameter-set step still completes.
            Console.WriteLine("Invalid operation error occurred: " + ex.Message);
        }
        catch (NullReferenceException ex)
        {
            Console.WriteLine("Null reference error occurred: " + ex.Message);
        }
        catch (TimeoutException ex)
        {
            Console.WriteLine("TimeoutException occurred: " + ex.Message);
        }
    }

    /// <summary>
    /// Called after the component has rendered.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender).ConfigureAwait(true);
        if (firstRender)
        {
            // Records the tab selected at first render, or -1 when there is no ribbon, so later
            // renders can detect a tab change.
            this.lastSelectedTab = this.BaseParent?.SelectedTab ?? -1;
            // Sizes are validated before HandleLayoutSwitch because it reads the flags this call
            // sets.
            this.ValidateItemSize();
            await HandleLayoutSwitch().ConfigureAwait(true);
        }
        else
        {
            // Only gallery items react to later renders, and only when a real tab (index 0 or
            // more) differs from the one last handled; updating lastSelectedTab first means each
            // tab change triggers one refresh.
            if (Type == RibbonItemType.Gallery && BaseParent != null &&
            BaseParent.SelectedTab >= 0 &&
            BaseParent.SelectedTab != lastSelectedTab)
            {
                this.lastSelectedTab = BaseParent.SelectedTab;
                await HandleLayoutSwitch().ConfigureAwait(true);
            }
        }
    }

    /// <inheritdoc />
    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        if (disposing)
        {
            // Keeps the parent list from holding a disposed item.
            this.Parent?.RemoveChildProperty(this);
            this.Parent = null!;
        }
    }

    /// <summary>
    /// Each Update method stores the given settings object through the matching property, after
    /// which that property's getter returns it instead of a new default.
    /// </summary>
    internal void UpdateButtonSettings(RibbonButtonSettings button)
    {
        this.ButtonSettings = button;
    }

    internal void UpdateSplitButtonSettings(RibbonSplitButtonSettings splitButton)
    {
        this.SplitButtonSettings = splitButton;
    }

    internal void UpdateDropDownSettings(RibbonDropDownSettings dropDownButton)
    {
        this.DropDownSettings = dropDownButton;
    }

    internal void UpdateComboBoxSettings(RibbonComboBoxSettings comboBox)
    {
        this.ComboBoxSettings = comboBox;
    }

    internal void UpdateCheckBoxSettings(RibbonCheckBoxSettings checkBox)
    {
        this.CheckBoxSettings = checkBox;
    }

    internal void UpdateColorPickerSettings(RibbonColorPickerSettings colorpicker)
    {
        this.ColorPickerSettings = colorpicker;
    }

    internal void UpdateGallerySettings(RibbonGallerySettings gallery)
    {
        this.GallerySettings = gallery;
    }

    internal void UpdateGroupButtonSettings(RibbonGroupButtonSettings groupButton)
    {
        this.GroupButtonSettings = groupButton;
    }

    /// <summary>
    /// Applies active size rules and refreshes item content.
    /// </summary>

    internal async Task HandleLayoutSwitch()
    {
        // Simplified layout caps the size at Medium. Classic uses the largest size
        // ValidateItemSize allowed: for example, flags Medium and Small give Medium, and with no
        // flags set the result is Small.
        if (this.BaseParent?.ActiveLayout == RibbonLayout.Simplified)
        {
            this.ConvertItemSizeOnSimplified();
        }
        else
        {
            this.ActiveSize = this.isLarge ? RibbonItemSize.Large : this.isMedium ? RibbonItemSize.Medium : RibbonItemSize.Small;
        }
        if (this.Type == RibbonItemType.SplitButton)
        {
            // Runs after ActiveSize is settled, so the split button content is built from the item
            // with its new size.
            await RibbonItemContainer.UpdateSplitButtonContent(this, false).ConfigureAwait(true);
        }
        if (this.Type == RibbonItemType.Gallery)
        {
            // The index check guards the Tabs lookup below; when no tab is selected or the index
            // is out of range, the gallery sends nothing.
            if (this.BaseParent?.Tabs != null &&
            this.BaseParent.SelectedTab >= 0 && this.BaseParent.SelectedTab < this.BaseParent.Tabs.Count)
            {
                await Task.Delay(10).ConfigureAwait(true);
                int? tabIndex = -1;
                if (this.BaseParent != null)
                {
                    tabIndex = this.BaseParent.SelectedTab;
                }

                // Payload for the browser script: the ribbon dataId, this item's ID, the gallery
                // groups and item count, the selected tab's ID and the layout name such as
                // "Classic" or "Simplified". Missing values become empty strings or 0.
                Dictionary<string, object> args = new()
                {
                    { "dataId", this.BaseParent?.dataId ?? string.Empty },
                    { "itemId", this.ID.ToString() },
                    { "groups", this.GallerySettings?.Groups! },
                    { "itemCount", this.GallerySettings?.ItemCount ?? 0 },
                    { "tabId", this.BaseParent?.Tabs[(int)tabIndex]?.ID ?? string.Empty },
                    { "activeLayout", this.BaseParent?.ActiveLayout.ToString() ?? string.Empty }
                };

                await this.InvokeMethod("sfBlazor.Ribbon.switchGalleryItems", args).ConfigureAwait(true);
            }
        }
    }

    /// <summary>
    /// Tab index handled by the last gallery refresh; -1 until the first render records one.
    /// </summary>
    private int lastSelectedTab = -1;

    /// <summary>
    /// Adjusts the active size of each item in the collection based on the specified orientation and layout constraints.
    /// </summary>
    /// <remarks>
    /// The method evaluates the parent container's orientation and the number of items to determine valid sizes for ribbon items.
    /// For item types ColorPicker, GroupButton, ComboBox, and CheckBox, the size is restricted accordingly regardless of their count.
    /// For Column orientation, if there are multiple items (more than one),
    /// each item is assigned only the Medium or Small size if possible.
    /// For Row orientation, if multiple collections exist, a similar adjustment is made.
    /// The active size is then set to Large, Medium, or Small based on the final configuration.
    /// </remarks>
    internal void ValidateItemSize()
    {
        // The group that owns this item is reached through the item list, its collection and that
        // collection's parent. When any link is missing it is null, which skips the orientation
        // rule below.
        RibbonGroup? parent = this.Parent?.Collection?.Parent?.Group;
        // Type rules replace AllowedSizes outright and take priority over the orientation rule.
        if (Type == RibbonItemType.ColorPicker || Type == RibbonItemType.GroupButton)
        {
            AllowedSizes = RibbonItemSize.Small;
        }
        else if (Type == RibbonItemType.ComboBox || Type == RibbonItemType.CheckBox)
        {
            AllowedSizes = RibbonItemSize.Medium;
        }
        else if ((parent?.Orientation == Orientation.Column && this.Parent?.Items.Count > 1) ||
            (parent != null && parent.Orientation == Orientation.Row && this.Parent?.Collection?.Parent?.Collections.Count > 1))
        {
            // Only size sets that include Large are changed; sets holding just Medium or Small
            // pass through untouched.
            if ((this.AllowedSizes & RibbonItemSize.Large) != 0)
            {
                // Drops Large but keeps whatever of Medium and Small was allowed. For example,
                // Large|Medium|Small becomes Medium|Small, while Large alone leaves nothing and
                // falls back to Medium.
                RibbonItemSize reducedSizes = this.AllowedSizes & (RibbonItemSize.Medium | RibbonItemSize.Small);
                this.AllowedSizes = reducedSizes != 0 ? reducedSizes : RibbonItemSize.Medium;
            }
        }
        // Flags and ActiveSize are recomputed from the final AllowedSizes. For example, a Column
        // group with two items and default sizes ends with isLarge false, isMedium and isSmall
        // true, and ActiveSize Medium.
        this.isLarge = (this.AllowedSizes & RibbonItemSize.Large) != 0;
        this.isSmall = (this.AllowedSizes & RibbonItemSize.Small) != 0;
        this.isMedium = (this.AllowedSizes & RibbonItemSize.Medium) != 0;
        this.ActiveSize = this.isLarge ? RibbonItemSize.Large : this.isMedium ? RibbonItemSize.Medium : RibbonItemSize.Small;
    }

    /// <summary>
    /// Sets ActiveSize directly, without checking it against AllowedSizes or the size flags.
    /// </summary>
    internal void UpdateItemSize(RibbonItemSize size)
    {
        ActiveSize = size;
    }

    internal bool ShouldRenderItemBasedOnDisplayMode()
    {
        // Auto shows the item in every layout; otherwise the layout's DisplayMode flag must be
        // set, so Classic alone hides the item in Simplified. Without a ribbon the switch falls to
        // the discard arm and the item is hidden.
        if (this.DisplayOptions == DisplayMode.Auto) return true;
        return this.BaseParent?.ActiveLayout switch
        {
            RibbonLayout.Classic => (this.DisplayOptions & DisplayMode.Classic) != 0,
            RibbonLayout.Simplified => (this.DisplayOptions & DisplayMode.Simplified) != 0,
            _ => false
        };
    }

    private void ConvertItemSizeOnSimplified()
    {
        // Any item that allows Medium or Large shows as Medium in the Simplified layout; only
        // items restricted to Small, or with no flags set yet, show as Small.
        if ((this.isLarge && this.isMedium && this.isSmall) ||
            (this.isMedium || this.isLarge))
        {
            this.ActiveSize = RibbonItemSize.Medium;
        }
        else
        {
            this.ActiveSize = RibbonItemSize.Small;
        }
    }

    /// <inheritdoc />
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Cascades this item to everything in ChildContent, so descendants can receive it as a
        // cascading parameter.
        builder.OpenComponent<CascadingValue<RibbonItem>>(0);
        builder.AddAttribute(1, "Value", this);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(childBuilder => childBuilder.AddContent(3, this.ChildContent)));
        builder.CloseComponent();
    }
}
