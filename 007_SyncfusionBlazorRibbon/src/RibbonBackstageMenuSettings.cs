/*
 * The backstage: a full view that a button at the start of the tab header row opens in place of
 * the file menu. RibbonBackstageMenuSettings carries its caption, visibility, size, key tip,
 * tooltip, an optional template and the ItemClick callback, and registers with the enclosing
 * ribbon. BackstageMenuItems collects the BackstageMenuItem entries declared inside it; each entry
 * has a text, an icon, a key tip, the content it shows and whether it sits in the footer.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.Internal;
using System.ComponentModel;
using System.Text.Json.Serialization;

namespace Syncfusion.Blazor.Ribbon;

/// <summary>
/// Configures the Ribbon backstage.
/// </summary>
public class RibbonBackstageMenuSettings : SfOwningComponentBase
{
    [CascadingParameter]
    internal SfRibbon? Parent { get; set; }

    /// <summary>
    /// Gets or sets the caption of the button that opens the backstage.
    /// </summary>
    [Parameter]
    public string Text { get; set; } = "File";

    /// <summary>
    /// Gets or sets whether the backstage is shown (in place of the file menu).
    /// </summary>
    [Parameter]
    public bool Visible { get; set; }

    /// <summary>
    /// Gets or sets the key tip of the backstage button.
    /// </summary>
    [Parameter]
    public string KeyTip { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the width of the backstage view.
    /// </summary>
    [Parameter]
    public string Width { get; set; } = "auto";

    /// <summary>
    /// Gets or sets the height of the backstage view.
    /// </summary>
    [Parameter]
    public string Height { get; set; } = "auto";

    /// <summary>
    /// Gets or sets the text of the back button that closes the backstage.
    /// </summary>
    [Parameter]
    public string BackButtonText { get; set; } = "Close";

    /// <summary>
    /// Gets or sets the tooltip of the backstage button.
    /// </summary>
    [Parameter]
    public RibbonTooltipSettings? TooltipSettings { get; set; }

    /// <summary>
    /// Gets or sets a template that replaces the backstage menu.
    /// </summary>
    [Parameter]
    [JsonIgnore]
    public RenderFragment? Template { get; set; }

    /// <summary>
    /// Gets or sets the event raised when a backstage menu item or the back button is clicked.
    /// </summary>
    [Parameter]
    public EventCallback<BackstageItemClickEventArgs> ItemClick { get; set; }

    /// <summary>
    /// Gets or sets the content (the BackstageMenuItems element).
    /// </summary>
    [Parameter]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [JsonIgnore]
    public RenderFragment? ChildContent { get; set; }

    /// <summary>
    /// The menu items container, set when a BackstageMenuItems element is declared inside.
    /// </summary>
    internal BackstageMenuItems? BackstageMenuItems { get; set; }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync().ConfigureAwait(true);
        Parent?.UpdateBackstageSettings(this);
    }

    /// <inheritdoc />
    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        if (disposing)
        {
            this.Parent = null;
        }
    }

    /// <inheritdoc />
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CascadingValue<RibbonBackstageMenuSettings>>(0);
        builder.AddAttribute(1, "Value", this);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(childBuilder => childBuilder.AddContent(3, this.ChildContent)));
        builder.CloseComponent();
    }
}

/// <summary>
/// Collects the backstage menu items.
/// </summary>
public class BackstageMenuItems : SfOwningComponentBase
{
    [CascadingParameter]
    internal RibbonBackstageMenuSettings? Parent { get; set; }

    /// <summary>
    /// Gets or sets the content (the BackstageMenuItem elements).
    /// </summary>
    [Parameter]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public RenderFragment? ChildContent { get; set; }

    /// <summary>
    /// Filled in the order the items initialize.
    /// </summary>
    internal List<BackstageMenuItem> backStageItems = new List<BackstageMenuItem>();

    protected override void OnInitialized()
    {
        base.OnInitialized();
        if (this.Parent != null)
        {
            this.Parent.BackstageMenuItems = this;
        }
    }

    /// <inheritdoc />
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CascadingValue<BackstageMenuItems>>(0);
        builder.AddAttribute(1, "Value", this);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(childBuilder => childBuilder.AddContent(3, this.ChildContent)));
        builder.CloseComponent();
    }
}

/// <summary>
/// One entry of the backstage menu.
/// </summary>
public class BackstageMenuItem : SfOwningComponentBase
{
    [CascadingParameter]
    internal BackstageMenuItems? Parent { get; set; }

    /// <summary>
    /// Gets or sets the ID of the entry (its element ID and key tip target).
    /// </summary>
    [Parameter]
    public string ID { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the text of the entry.
    /// </summary>
    [Parameter]
    public string Text { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the icon of the entry.
    /// </summary>
    [Parameter]
    public string IconCss { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the key tip of the entry.
    /// </summary>
    [Parameter]
    public string KeyTip { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets whether the entry sits in the footer of the menu.
    /// </summary>
    [Parameter]
    public bool IsFooter { get; set; }

    /// <summary>
    /// Gets or sets whether a separator is drawn after the entry.
    /// </summary>
    [Parameter]
    public bool Separator { get; set; }

    /// <summary>
    /// Gets or sets the content shown beside the menu when the entry is selected.
    /// </summary>
    [Parameter]
    [JsonIgnore]
    public RenderFragment? Content { get; set; }

    protected override void OnInitialized()
    {
        base.OnInitialized();
        if (string.IsNullOrEmpty(this.ID))
        {
            this.ID = SfBaseUtils.GenerateID("backstageitem");
        }
        this.Parent?.backStageItems.Add(this);
    }

    /// <inheritdoc />
    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        if (disposing)
        {
            this.Parent?.backStageItems.Remove(this);
            this.Parent = null;
        }
    }

    /// <inheritdoc />
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
    }
}
