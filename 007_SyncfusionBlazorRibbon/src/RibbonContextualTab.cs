/*
 * Contextual tabs: tabs that appear only while their context applies (for example, while a
 * picture is selected). RibbonContextualTabs collects the RibbonContextualTab elements and hands
 * the list to the ribbon, which appends their tabs after the normal tabs on its first render. Each
 * RibbonContextualTab cascades itself, so the RibbonTabs inside it mark their tabs contextual and
 * send them here. Visible shows or hides all of its tabs through the ribbon; IsSelected follows
 * whether one of its tabs is the selected one.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.ComponentModel;
using System.Text.Json.Serialization;

namespace Syncfusion.Blazor.Ribbon;

/// <summary>
/// The RibbonContextualTabs component encapsulates the contextual tabs of the Ribbon.
/// </summary>
public class RibbonContextualTabs : SfOwningComponentBase
{
    /// <summary>
    /// Gets or sets the content which is used to represents the Blazor component's child content.
    /// </summary>
    [Parameter]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public RenderFragment? ChildContent { get; set; }

    [CascadingParameter]
    internal SfRibbon? Ribbon { get; set; }

    /// <summary>
    /// Filled in the order the contextual tabs initialize.
    /// </summary>
    internal List<RibbonContextualTab> ContextualTabs { get; set; } = new List<RibbonContextualTab>();

    internal void UpdateChildProperty(RibbonContextualTab contextualTab)
    {
        this.ContextualTabs.Add(contextualTab);
        this.Ribbon?.UpdateContextualTabs(this.ContextualTabs);
    }

    internal void RemoveChildProperty(RibbonContextualTab contextualTab)
    {
        this.ContextualTabs.Remove(contextualTab);
    }

    /// <inheritdoc />
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CascadingValue<RibbonContextualTabs>>(0);
        builder.AddAttribute(1, "Value", this);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(childBuilder => childBuilder.AddContent(3, this.ChildContent)));
        builder.CloseComponent();
    }
}

/// <summary>
/// The RibbonContextualTab component groups tabs that are shown only in a given context.
/// </summary>
public class RibbonContextualTab : SfBaseComponent
{
    /// <summary>
    /// Gets or sets whether the contextual tabs are shown.
    /// </summary>
    [Parameter]
    public bool Visible { get; set; }

    /// <summary>
    /// Gets or sets the event callback for Visible property change.
    /// </summary>
    [Parameter]
    public EventCallback<bool> VisibleChanged { get; set; }

    /// <summary>
    /// Gets or sets whether one of the contextual tabs is selected; when true at start, its first
    /// tab becomes the ribbon's selected tab.
    /// </summary>
    [Parameter]
    public bool IsSelected { get; set; }

    /// <summary>
    /// Gets or sets the event callback for IsSelected property change.
    /// </summary>
    [Parameter]
    public EventCallback<bool> IsSelectedChanged { get; set; }

    /// <summary>
    /// Gets or sets the content (the RibbonTabs element).
    /// </summary>
    [Parameter]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [JsonIgnore]
    public RenderFragment? ChildContent { get; set; }

    [CascadingParameter]
    internal RibbonContextualTabs? Parent { get; set; }

    [CascadingParameter]
    internal SfRibbon? BaseParent { get; set; }

    /// <summary>
    /// The tabs declared inside, sent by their RibbonTabs.
    /// </summary>
    internal List<RibbonTab> Tabs { get; set; } = new List<RibbonTab>();

    /// <summary>
    /// Last Visible value applied, to tell a real change in OnParametersSetAsync.
    /// </summary>
    private bool isVisible;

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync().ConfigureAwait(true);
        this.isVisible = this.Visible;
        this.Parent?.UpdateChildProperty(this);
    }

    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync().ConfigureAwait(true);
        bool preValue = this.isVisible;
        this.Visible = this.isVisible = base.NotifyPropertyChanges(nameof(this.Visible), this.Visible, this.isVisible);
        // Only a real change shows or hides the tabs, each through the ribbon.
        if (preValue != this.isVisible && this.BaseParent != null)
        {
            foreach (RibbonTab tab in this.Tabs.ToList())
            {
                if (this.Visible)
                {
                    await this.BaseParent.ShowTabAsync(tab.ID).ConfigureAwait(true);
                }
                else
                {
                    await this.BaseParent.HideTabAsync(tab.ID).ConfigureAwait(true);
                }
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

    internal void UpdateChildProperty(List<RibbonTab> tabs)
    {
        this.Tabs = tabs;
    }

    internal async Task UpdateSelection(bool value)
    {
        this.IsSelected = value;
        await IsSelectedChanged.InvokeAsync(value).ConfigureAwait(true);
    }

    internal async Task UpdateVisibility(bool value)
    {
        // Sets Visible and notifies a bound parent; isVisible is left for OnParametersSetAsync.
        this.Visible = value;
        await VisibleChanged.InvokeAsync(value).ConfigureAwait(true);
    }

    /// <inheritdoc />
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CascadingValue<RibbonContextualTab>>(0);
        builder.AddAttribute(1, "Value", this);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(childBuilder => childBuilder.AddContent(3, this.ChildContent)));
        builder.CloseComponent();
    }
}
