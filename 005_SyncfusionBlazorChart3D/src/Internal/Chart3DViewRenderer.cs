/*
 * Draws the 3D scene view. A size change stores the rectangle and marks the renderer for redraw.
 * Each render emits every visible series' clip path and then asks the graphics renderer for the
 * view. Until OnRotate3D is called, the view is requested with NaN and null in place of angles,
 * size, perspective and depth. After it is called, the stored rotate and tilt are passed together
 * with the chart's size, perspective angle and depth.
 */
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.DataVizCommon;
namespace Syncfusion.Blazor.Chart3D.Internal;

/// <summary>
/// ViewChart3DRenderer
/// </summary>
public partial class Chart3DViewRenderer : Chart3DRenderer
{
    private Rect? availableRect;

    public double Tilt { get; set; }
    public double Rotate { get; set; }

    /// <summary>
    /// True until the first OnRotate3D call and never set back.
    /// </summary>
    private bool isFirstRenderer;

    /// <summary>
    /// NewAge IViewChart3DRenderer.
    /// </summary>
    protected override void OnInitialized()
    {
        if (this.Chart3D != null)
        {
            Chart3D.Chart3DViewRenderer = this;
        }

        this.isFirstRenderer = true;
        SvgRenderer = this.Chart3D?.SvgRenderer;
        AddToRenderQueue(this);
    }

    /// <inheritdoc/>
    public override void HandleChartSizeChange(Rect rect)
    {
        RendererShouldRender = true;
        if (availableRect != rect)
        {
            availableRect = rect;
        }
    }

    /// <summary>
    /// Buildrendertree
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (availableRect != null && builder != null)
        {
            if (this.Chart3D != null)
            {
                // Clip paths are emitted before the view on every render, so the series drawing
                // can refer to them.
                foreach (Chart3DSeriesRenderer s in this.Chart3D.Chart3DVisibleSeriesRenderers)
                {
                    s.CreateClipPathElement(builder);
                }
            }

            if (this.isFirstRenderer)
            {
                this.Chart3D?.Chart3DGraphicsRenderer?.View(builder, this.Chart3D!, double.NaN, double.NaN, null, double.NaN, double.NaN);
            }
            else
            {
                this.Chart3D?.Chart3DGraphicsRenderer?.View(builder, this.Chart3D!, this.Rotate, this.Tilt, this.Chart3D.AvailableSize, this.Chart3D.PerspectiveAngle, this.Chart3D.Depth);
                // After a rotation with selection enabled, the legend is re-rendered unless its
                // ToggleVisibility is on.
                if (this.Chart3D?.Chart3DSelectionModule != null)
                {
                    if (this.Chart3D.Chart3DLegendRenderer?.Legend != null && !this.Chart3D.Chart3DLegendRenderer.Legend.ToggleVisibility)
                    {
                        this.Chart3D.Chart3DLegendRenderer.ProcessRenderQueue();
                    }
                }
            }

            RendererShouldRender = false;
        }
    }

    /// <summary>
    /// Stores the new angles and leaves first-render mode, so this and every later render passes
    /// real rotate and tilt values.
    /// </summary>
    internal void OnRotate3D(double tilt, double rotate)
    {
        this.Tilt = tilt;
        this.Rotate = rotate;
        this.isFirstRenderer = false;
        this.RendererShouldRender = true;
        this.ProcessRenderQueue();
    }
}
