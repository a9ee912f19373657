/*
 * Keeps the ordered list of collections for one ribbon group and hands it to that group. On
 * initialization it registers itself as the group's InternalCollections. Each RibbonCollection
 * then adds itself through UpdateChildProperty, which sends the whole list to the group again.
 * Removal updates only the local list, and the component cascades itself so collections below can
 * find it.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.ComponentModel;

namespace Syncfusion.Blazor.Ribbon;

/// <summary>
/// The RibbonCollections component encapsulates a collection of Ribbon collections in a Ribbon group.
/// </summary>
public class RibbonCollections : SfOwningComponentBase
{
    /// <summary>
    /// Gets or sets the content which is used to represents the Blazor component's child content.
    /// </summary>
    [Parameter]
    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    public RenderFragment? ChildContent { get; set; }

    /// <summary>
    /// The group these collections belong to; AddGroup sets it for a group created in code.
    /// </summary>
    [CascadingParameter]
    internal RibbonGroup? Group { get; set; }

    /// <summary>
    /// Filled in the order the collections initialize.
    /// </summary>
    internal List<RibbonCollection> Collections { get; set; } = new List<RibbonCollection>();

    protected override void OnInitialized()
    {
        base.OnInitialized();
        if (this.Group != null)
        {
            this.Group.InternalCollections = this;
        }
    }

    internal void UpdateChildProperty(RibbonCollection collection)
    {
        this.Collections.Add(collection);
        this.Group?.UpdateCollections(this.Collections);
    }

    internal void RemoveChildProperty(RibbonCollection collection)
    {
        this.Collections.Remove(collection);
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
        builder.OpenComponent<CascadingValue<RibbonCollections>>(0);
        builder.AddAttribute(1, "Value", this);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(childBuilder => childBuilder.AddContent(3, this.ChildContent)));
        builder.CloseComponent();
    }
}
