/*
 * Keeps the chart walls in step with size changes. Each new rectangle triggers the wall renderer's
 * Update3DWall, while this component draws nothing itself and its render only clears the redraw
 * flag.
 */
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.DataVizCommon;
namespace Syncfusion.Blazor.Chart3D.Internal;

/// <summary>
/// Wall update rendering
/// </summary>
public partial class Chart3DWallUpdateRenderer : Chart3DRenderer
{
    private Rect? availableRect;

    /// <summary>
    /// New age IPanel.
    /// </summary>
    protected override void OnInitialized()
    {
        if (this.Chart3D != null)
        {
            this.Chart3D.Chart3DWallUpdateRenderer = this;
        }

        SvgRenderer = this.Chart3D?.SvgRenderer;
        AddToRenderQueue(this);
    }

    /// <inheritdoc/>
    public override void HandleChartSizeChange(Rect rect)
    {
        RendererShouldRender = true;
        // The wall update runs only for a rectangle different from the stored one; an equal rect
        // just marks for redraw.
        if (availableRect != rect)
        {
            availableRect = rect;
            this.Chart3D?.Chart3DWallRenderer?.Update3DWall(this.Chart3D);
        }
    }

    /// <summary>
    /// Build component tree
    /// </summary>
    /// <param name="builder">Rendertree builder</param>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (this.availableRect != null && builder != null)
        {
            // Nothing is drawn here; the walls are updated through Update3DWall above.
            this.RendererShouldRender = false;
        }
    }
}
