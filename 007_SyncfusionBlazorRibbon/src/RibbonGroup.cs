/*
 * Represents one ribbon group: a titled block of collections inside a tab. It numbers itself when
 * no ID is given, registers with the enclosing RibbonGroups list and cascades itself to its
 * collections. Collections arrive through UpdateCollections. The flags below the parameters are
 * state the ribbon and the browser script set: disabled, collapsed into a drop-down, items moved
 * to the group overflow, and the shrink range reported for the classic layout.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.ComponentModel;
using System.Text.Json.Serialization;

namespace Syncfusion.Blazor.Ribbon;

/// <summary>
/// The RibbonGroup component encapsulates a group of collections in a Ribbon tab.
/// </summary>
public class RibbonGroup : SfBaseComponent
{
    /// <summary>
    /// Gets or sets the ID of the group.
    /// </summary>
    [Parameter]
    public string ID { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the header text shown under the group in the classic layout.
    /// </summary>
    [Parameter]
    public string HeaderText { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the CSS class name to append to the group.
    /// </summary>
    [Parameter]
    public string CssClass { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets how the group arranges its collections.
    /// </summary>
    [Parameter]
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public Orientation Orientation { get; set; } = Orientation.Column;

    /// <summary>
    /// Gets or sets the icon of the drop-down button shown when the group is collapsed.
    /// </summary>
    [Parameter]
    public string GroupIconCss { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the key tip of the group.
    /// </summary>
    [Parameter]
    public string KeyTip { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets whether the launcher icon is shown in the group header.
    /// </summary>
    [Parameter]
    public bool ShowLauncherIcon { get; set; }

    /// <summary>
    /// Gets or sets the CSS class of the launcher icon.
    /// </summary>
    [Parameter]
    public string LauncherIconCss { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the key tip of the launcher icon.
    /// </summary>
    [Parameter]
    public string LauncherIconKeyTip { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the header shown for the group's items in an overflow popup; HeaderText when empty.
    /// </summary>
    [Parameter]
    public string PopupHeaderText { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets whether the group's overflowing items go to a drop-down of its own in the
    /// simplified layout instead of the ribbon's overall overflow.
    /// </summary>
    [Parameter]
    public bool EnableGroupOverflow { get; set; }

    /// <summary>
    /// Gets or sets whether the group may be collapsed into a drop-down button.
    /// </summary>
    [Parameter]
    public bool IsCollapsible { get; set; } = true;

    /// <summary>
    /// Gets or sets whether the group is collapsed into a drop-down button.
    /// </summary>
    [Parameter]
    public bool IsCollapsed { get; set; }

    /// <summary>
    /// Gets or sets the event callback for IsCollapsed property change.
    /// </summary>
    [Parameter]
    public EventCallback<bool> IsCollapsedChanged { get; set; }

    /// <summary>
    /// Gets or sets the group's content (the RibbonCollections element).
    /// </summary>
    [Parameter]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [JsonIgnore]
    public RenderFragment? ChildContent { get; set; }

    /// <summary>
    /// Replaced as a whole by UpdateCollections.
    /// </summary>
    [JsonInclude]
    internal List<RibbonCollection> Collections { get; set; } = new List<RibbonCollection>();

    internal RibbonCollections? InternalCollections { get; set; }

    [CascadingParameter]
    internal RibbonGroups? Parent { get; set; }

    [CascadingParameter]
    internal SfRibbon? BaseParent { get; set; }

    /// <summary>
    /// Set through EnableGroup and DisableGroup.
    /// </summary>
    internal bool IsDisabled { get; set; }

    /// <summary>
    /// Set by the script when the group's items overflow into its own drop-down.
    /// </summary>
    internal bool IsGroupOverflow { get; set; }

    internal bool isOverflowItem = false;

    /// <summary>
    /// True while the group is hosted in its collapsed drop-down (RibbonContent sets it).
    /// </summary>
    internal bool removeShrink = false;

    internal bool shouldCreateShrink = false;

    internal ShrinkData? shrinkData;

    /// <summary>
    /// Initializes the group, assigns a default ID when none is set and registers the group with its parent.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync().ConfigureAwait(true);
        // For example, ribbon "r" with groupCount 1 gives "r_group1" and the counter becomes 2.
        if (string.IsNullOrEmpty(this.ID) && this.BaseParent != null)
        {
            this.ID = this.BaseParent.ID + "_group" + this.BaseParent.groupCount;
            this.BaseParent.groupCount++;
        }
        this.Parent?.UpdateChildProperty(this);
    }

    /// <inheritdoc />
    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        if (disposing)
        {
            this.Parent?.RemoveChildProperty(this);
            this.Parent = null!;
        }
    }

    internal void UpdateCollections(List<RibbonCollection> collections)
    {
        this.Collections = collections;
    }

    /// <summary>
    /// Sets IsCollapsed (the script collapses or expands the group) and notifies a bound parent.
    /// </summary>
    internal void UpdateIsCollapsed(bool value)
    {
        this.IsCollapsed = value;
        _ = IsCollapsedChanged.InvokeAsync(value);
    }

    /// <inheritdoc />
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CascadingValue<RibbonGroup>>(0);
        builder.AddAttribute(1, "Value", this);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(childBuilder => childBuilder.AddContent(3, this.ChildContent)));
        builder.CloseComponent();
    }
}
