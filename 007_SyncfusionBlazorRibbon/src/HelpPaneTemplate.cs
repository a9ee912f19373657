/*
 * Holds the help pane content: markup the ribbon shows at the right end of its tab header row.
 * It registers with the enclosing ribbon once, during initialization; the ribbon renders the
 * content, so this component renders nothing itself.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.Ribbon;

/// <summary>
/// The content shown in the Ribbon's help pane, at the end of the tab header row.
/// </summary>
public class HelpPaneTemplate : SfOwningComponentBase
{
    [CascadingParameter]
    internal SfRibbon? Parent { get; set; }

    /// <summary>
    /// Gets or sets the help pane content.
    /// </summary>
    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync().ConfigureAwait(true);
        Parent?.UpdateHelpPaneTemplateSettings(this);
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
    }
}
