/*
 * Draws the chart legend inside its own SVG group, using the chart's legend renderer for the
 * actual content. The component redraws only when RendererShouldRender is set.
 * HandleChartSizeChange sets it once the legend renderer has an available rect, and each build
 * clears it again.
 */
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components;
using Syncfusion.Blazor.DataVizCommon;

namespace Syncfusion.Blazor.Chart3D.Internal
{
    /// <summary>
    /// Represents a renderer class responsible for rendering the legend of a 3D chart.
    /// </summary>
    public class Chart3DCustomLegendRenderer : Chart3DRenderer
    {
        #region Methods
        /// <summary>
        /// The method called after the renderer component is initialized.
        /// </summary>
        protected override void OnInitialized()
        {
            // Joins the render queue and registers as the chart's custom legend renderer.
            base.OnInitialized();
            this.AddToRenderQueue(this);
            if (this.Chart3D != null)
            {
                this.Chart3D.Chart3DCustomLegendRenderer = this;
            }
        }

        /// <summary>
        /// Method to identify the rendering of open element.
        /// </summary>
        /// <returns>Returns the rendering of legend or not.</returns>
        protected override bool ShouldRender()
        {
            // Blazor skips rendering unless the flag is raised, so parent re-renders alone do not
            // redraw the legend.
            return this.RendererShouldRender;
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Handles the change in the chart dimensions and triggers a re-render if necessary.
        /// </summary>
        /// <param name="rect">The rect passed to the chart renderer.</param>
        public override void HandleChartSizeChange(Rect rect)
        {
            // A redraw is requested only after the legend renderer has been given its available
            // rect; the rect passed in is not used.
            if ((this.Chart3D != null) && (this.Chart3D.Chart3DLegendRenderer?.availableRect != null))
            {
                this.RendererShouldRender = true;
            }
        }

        /// <summary>
        /// Builds the render tree for the component.
        /// </summary>
        /// <param name="builder">The RenderTreeBuilder instance used to build the component's render tree.</param>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (builder == null)
            {
                return;
            }
            // Drawing needs the legend renderer, its available rect and at least one legend
            // option; otherwise the build emits nothing. The content is wrapped in a group whose
            // id is the legend id plus "_g", and the group is closed after RenderLegend returns.
            if ((this.Chart3D != null) && (this.Chart3D.Chart3DLegendRenderer != null) && (this.Chart3D.Chart3DLegendRenderer.availableRect != null) && (this.Chart3D.Chart3DLegendRenderer.LegendOptions.Count != 0))
            {
                base.BuildRenderTree(builder);
                this.Chart3D.SvgRenderer?.OpenGroupElement(builder, this.Chart3D.Chart3DLegendRenderer.LegendID + "_g", "", "", "", "", "", "", "", "", "false");
                this.Chart3D.Chart3DLegendRenderer.RenderLegend(builder, this.Chart3D.SvgRenderer!, this.Chart3D.Chart3DLegendRenderer.LegendSettings?.Border!);
                builder.CloseElement();
            }
            // Cleared even when nothing was drawn, so the next redraw again waits for a size
            // change.
            this.RendererShouldRender = false;
        }
        #endregion

        #region internal methods
        /// <summary>
        /// Sets the default values for the renderer components.
        /// </summary>
        internal override void SetChart3DDefaultRendererValues()
        {
            //Not Implemented
        }
        #endregion
    }
}
