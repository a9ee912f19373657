/*
 * Represents one ribbon collection: a column (or row) of items inside a group. It numbers itself
 * when no ID is given, registers with the enclosing RibbonCollections list and cascades itself to
 * its items. Items arrive through UpdateItems. The shrink fields hold the range the browser script
 * reports when items of the classic layout are folded into a shrink container.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.ComponentModel;
using System.Text.Json.Serialization;

namespace Syncfusion.Blazor.Ribbon;

/// <summary>
/// The RibbonCollection component encapsulates a collection of items in a Ribbon group.
/// </summary>
public class RibbonCollection : SfBaseComponent
{
    /// <summary>
    /// Gets or sets the ID of the collection.
    /// </summary>
    [Parameter]
    public string ID { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the CSS class name to append to the collection.
    /// </summary>
    [Parameter]
    public string CssClass { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the collection's content (the RibbonItems element).
    /// </summary>
    [Parameter]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [JsonIgnore]
    public RenderFragment? ChildContent { get; set; }

    /// <summary>
    /// Replaced as a whole by UpdateItems.
    /// </summary>
    [JsonInclude]
    internal List<RibbonItem> Items { get; set; } = new List<RibbonItem>();

    internal RibbonItems? InternalItems { get; set; }

    [CascadingParameter]
    internal RibbonCollections? Parent { get; set; }

    [CascadingParameter]
    internal SfRibbon? BaseParent { get; set; }

    internal bool IsShrinkableCollection { get; set; }

    internal bool shouldCreateShrink = false;

    internal ShrinkData? shrinkData;

    /// <summary>
    /// Initializes the collection, assigns a default ID when none is set and registers the collection with its parent.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync().ConfigureAwait(true);
        // For example, ribbon "r" with collectionCount 0 gives "r_collection0".
        if (string.IsNullOrEmpty(this.ID) && this.BaseParent != null)
        {
            this.ID = this.BaseParent.ID + "_collection" + this.BaseParent.collectionCount;
            this.BaseParent.collectionCount++;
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

    internal void UpdateItems(List<RibbonItem> items)
    {
        this.Items = items;
    }

    /// <inheritdoc />
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CascadingValue<RibbonCollection>>(0);
        builder.AddAttribute(1, "Value", this);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(childBuilder => childBuilder.AddContent(3, this.ChildContent)));
        builder.CloseComponent();
    }
}
