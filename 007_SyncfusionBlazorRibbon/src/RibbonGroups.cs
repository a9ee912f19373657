/*
 * Keeps the ordered list of groups for one ribbon tab and hands it to that tab. On initialization
 * it registers itself as the tab's InternalGroups. Each RibbonGroup then adds itself through
 * UpdateChildProperty, which sends the whole list to the tab again. Removal updates only the local
 * list, and the component cascades itself so groups below can find it.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.ComponentModel;

namespace Syncfusion.Blazor.Ribbon;

/// <summary>
/// The RibbonGroups component encapsulates a collection of Ribbon groups in a Ribbon tab.
/// </summary>
public class RibbonGroups : SfOwningComponentBase
{
    /// <summary>
    /// Gets or sets the content which is used to represents the Blazor component's child content.
    /// </summary>
    [Parameter]
    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    public RenderFragment? ChildContent { get; set; }

    /// <summary>
    /// The tab these groups belong to; AddTab sets it for a tab created in code.
    /// </summary>
    [CascadingParameter]
    internal RibbonTab? Tab { get; set; }

    /// <summary>
    /// Filled in the order the groups initialize.
    /// </summary>
    internal List<RibbonGroup> Groups { get; set; } = new List<RibbonGroup>();

    protected override void OnInitialized()
    {
        base.OnInitialized();
        if (this.Tab != null)
        {
            this.Tab.InternalGroups = this;
        }
    }

    internal void UpdateChildProperty(RibbonGroup group)
    {
        this.Groups.Add(group);
        this.Tab?.UpdateGroups(this.Groups);
    }

    internal void RemoveChildProperty(RibbonGroup group)
    {
        this.Groups.Remove(group);
    }

    /// <inheritdoc />
    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        if (disposing)
        {
            this.ChildContent = null!;
        }
    }

    /// <inheritdoc />
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CascadingValue<RibbonGroups>>(0);
        builder.AddAttribute(1, "Value", this);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(childBuilder => childBuilder.AddContent(3, this.ChildContent)));
        builder.CloseComponent();
    }
}
