/*
 * Keeps the ordered list of items for one ribbon collection and hands it to that collection. On
 * initialization it registers itself as the collection's InternalItems. Each RibbonItem then adds
 * itself through UpdateChildProperty, which sends the whole list to the collection again. Removal
 * updates only the local list, and the component cascades itself so items below can find it.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.ComponentModel;

namespace Syncfusion.Blazor.Ribbon;

/// <summary>
/// The RibbonItems component encapsulates a collection of Ribbon items in the Ribbon.
/// </summary>
public class RibbonItems : SfOwningComponentBase
{
    /// <summary>
    /// Gets or sets the content which is used to represents the Blazor component's child content.
    /// </summary>
    [Parameter]
    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    public RenderFragment? ChildContent { get; set; }

    [CascadingParameter]
    internal SfRibbon? BaseParent { get; set; }

    [CascadingParameter]
    internal RibbonCollection? Collection { get; set; }

    /// <summary>
    /// Filled in the order the items initialize.
    /// </summary>
    internal List<RibbonItem> Items { get; set; } = new List<RibbonItem>();

    protected override void OnInitialized()
    {
        base.OnInitialized();
        if (this.Collection != null)
        {
            this.Collection.InternalItems = this;
        }
    }

    internal void UpdateChildProperty(RibbonItem item)
    {
        this.Items.Add(item);
        // Every add resends the full list; for example, the third item to register sends a list of
        // three.
        this.Collection?.UpdateItems(this.Items);
    }

    internal void RemoveChildProperty(RibbonItem item)
    {
        this.Items.Remove(item);
    }

    /// <inheritdoc />
    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        if (disposing)
        {
            this.Collection = null!;
            this.ChildContent = null!;
        }
    }

    /// <inheritdoc />
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CascadingValue<RibbonItems>>(0);
        builder.AddAttribute(1, "Value", this);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(childBuilder => childBuilder.AddContent(3, this.ChildContent)));
        builder.CloseComponent();
    }
}
