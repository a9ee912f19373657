/*
 * Represents one ribbon tab that numbers itself, registers with the enclosing RibbonTabs list and
 * keeps its Visible parameter in step with the ribbon. When Visible changes between parameter
 * sets, it asks the ribbon to show or hide the tab by ID. UpdateVisibility changes Visible and
 * raises VisibleChanged. Groups arrive later through UpdateGroups, and the tab cascades itself to
 * its content.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.ComponentModel;
using System.Text.Json.Serialization;

namespace Syncfusion.Blazor.Ribbon;

/// <summary>
/// The RibbonTab component encapsulates a RibbonTab in the Ribbon.
/// </summary>
public class RibbonTab : SfBaseComponent
{
    /// <summary>
    /// Gets or sets the CSS class name to append to RibbonTab.
    /// </summary>
    [Parameter]
    public string CssClass { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the HeaderText property for the tab.
    /// </summary>
    [Parameter]
    public string HeaderText { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the ID attribute for the tab.
    /// </summary>
    [Parameter]
    public string ID { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets a value that indicates whether the tab is visible or not.
    /// </summary>
    [Parameter]
    public bool Visible { get; set; } = true;

    /// <summary>
    /// Gets or sets the key tip for the tab.
    /// </summary>
    [Parameter]
    public string KeyTip { get; set; } = string.Empty;

    /// <summary>
    /// Tab content, rendered inside a cascading value of this tab.
    /// </summary>
    [Parameter]
    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    [JsonIgnore]
    public RenderFragment? ChildContent { get; set; }

    /// <summary>
    /// Gets or sets the event callback for Visible property change.
    /// </summary>
    [Parameter]
    public EventCallback<bool> VisibleChanged { get; set; }

    internal bool isOverallOverflow = false;
    internal bool isOverflowItem = false;
    internal bool isDisabled = false;
    /// <summary>
    /// Set to true by RibbonTabs when the tab list sits under a contextual tab.
    /// </summary>
    internal bool isContextual = false;
    /// <summary>
    /// Replaced as a whole by UpdateGroups, and included in JSON even though it is internal.
    /// </summary>
    [JsonInclude]
    internal List<RibbonGroup> Groups { get; set; } = new List<RibbonGroup>();

    /// <summary>
    /// Gets a value indicating whether the tab is visible or not.
    /// </summary>
    internal bool isVisible = true;

    [CascadingParameter]
    internal SfRibbon? BaseParent { get; set; }

    [CascadingParameter]
    internal RibbonTabs? Parent { get; set; }

    internal bool isHidden = false;

    internal RibbonGroups? InternalGroups { get; set; }

    /// <summary>
    /// Initializes the tab, assigns a default ID when none is set and registers the tab with its parent.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync().ConfigureAwait(true);
        // An ID is generated only when none was given and a ribbon is present. For example, ribbon
        // "r" with tabCount 2 gives "r_tab2" and the counter becomes 3; without a ribbon the ID
        // stays empty.
        if (string.IsNullOrEmpty(this.ID) && this.BaseParent != null)
        {
            this.ID = this.BaseParent.ID + "_tab" + this.BaseParent.tabCount;
            this.BaseParent.tabCount++;
        }
        this.Parent?.UpdateChildProperty(this);
    }

    /// <summary>
    /// Called when the parameters are set to the component.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync().ConfigureAwait(true);
        // Value before this parameter set, used to detect a real change.
        bool preValue = isVisible;
        this.Visible = this.isVisible = base.NotifyPropertyChanges(nameof(this.Visible), this.Visible, this.isVisible);
        // The ribbon is called only on an actual change, so re-rendering with the same Visible
        // value does not show or hide the tab again.
        if (preValue != isVisible && BaseParent != null)
        {
            if (this.Visible)
            {
                await BaseParent.ShowTabAsync(ID).ConfigureAwait(true);
            }
            else
            {
                await BaseParent.HideTabAsync(ID).ConfigureAwait(true);
            }
        }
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
    internal void UpdateGroups(List<RibbonGroup> groups)
    {
        this.Groups = groups;
    }

    internal async Task UpdateVisibility(bool value)
    {
        // Sets Visible and notifies a bound parent through VisibleChanged; isVisible is left
        // unchanged for OnParametersSetAsync to compare.
        this.Visible = value;
        await VisibleChanged.InvokeAsync(value).ConfigureAwait(true);
    }

    /// <inheritdoc />
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CascadingValue<RibbonTab>>(0);
        builder.AddAttribute(1, "Value", this);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(childBuilder => childBuilder.AddContent(3, this.ChildContent)));
        builder.CloseComponent();
    }
}
