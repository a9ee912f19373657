/*
 * Collects the tabs declared beneath it and forwards the list to whichever owner encloses it. It
 * registers itself as the ribbon's InternalTabs, and each RibbonTab adds itself through
 * UpdateChildProperty. Inside a contextual tab, each added tab is marked contextual and the list
 * goes to that contextual parent instead of the ribbon.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.ComponentModel;

namespace Syncfusion.Blazor.Ribbon;

/// <summary>
/// The RibbonTabs component encapsulates a collection of Ribbon tabs in the Ribbon.
/// </summary>
public class RibbonTabs : SfOwningComponentBase
{
    /// <summary>
    /// Gets or sets the content which is used to represents the Blazor component's child content.
    /// </summary>
    [Parameter]
    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    public RenderFragment? ChildContent { get; set; }

    [CascadingParameter]
    internal SfRibbon? Ribbon { get; set; }

    [CascadingParameter]
    internal RibbonContextualTab? ContextualParent { get; set; }

    internal List<RibbonTab> Tabs { get; set; } = new List<RibbonTab>();

    protected override void OnInitialized()
    {
        base.OnInitialized();
        if (this.Ribbon != null)
        {
            this.Ribbon.InternalTabs = this;
        }
    }

    internal void UpdateChildProperty(RibbonTab tab)
    {
        this.Tabs.Add(tab);
        // A contextual parent takes precedence, so in that case this method never sends the list
        // to Ribbon.UpdateTabs.
        if (this.ContextualParent != null)
        {
            tab.isContextual = true;
            this.ContextualParent.UpdateChildProperty(this.Tabs);
        }
        else
        {
            this.Ribbon?.UpdateTabs(this.Tabs);
        }
    }

    internal void RemoveChildProperty(RibbonTab tab)
    {
        // Removal changes only this list; neither owner is sent the shortened list.
        this.Tabs.Remove(tab);
    }

    /// <inheritdoc />
    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        if (disposing)
        {
            this.Ribbon = null!;
            this.ChildContent = null!;
        }
    }

    /// <inheritdoc />
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CascadingValue<RibbonTabs>>(0);
        builder.AddAttribute(1, "Value", this);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(childBuilder => childBuilder.AddContent(3, this.ChildContent)));
        builder.CloseComponent();
    }
}
