/*
 * Draws the chart's outer border rectangle and, when one is set, a background image stretched over
 * it. HandleChartSizeChange stores the available rect it receives and marks the renderer for
 * redraw. BuildRenderTree draws nothing until such a rect has arrived. A default Chart3DBorder is
 * created on the first build if none was assigned, and a theme change forces a redraw through the
 * render queue.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.DataVizCommon;

namespace Syncfusion.Blazor.Chart3D.Internal
{
    /// <summary>
    /// Represents a renderer class responsible for rendering the border and background of a 3D chart.
    /// </summary>
    public class Chart3DBorderRenderer : Chart3DRenderer
    {
        #region Chart3D properties

        /// <summary>
        /// Gets or sets the Chart3DBorder instance representing the border properties of the 3D chart.
        /// </summary>
        internal Chart3DBorder ChartBorder { get; set; }
        /// <summary>
        /// The last rect received from layout. It is null until the first size change, which keeps
        /// BuildRenderTree from drawing.
        /// </summary>
        private Rect availableRect;
        #endregion

        #region Methods
        /// <summary>
        /// Initializes the renderer and registers it in the chart's rendering queue and references.
        /// </summary>
        protected override void OnInitialized()
        {
            // Joins the render queue and registers itself as the chart's border renderer.
            this.AddToRenderQueue(this);
            if (this.Chart3D != null)
            {
                this.Chart3D.Chart3DBorderRenderer = this;
            }
        }

        /// <summary>
        /// Sets the default ChartBorder with no border color and no width if none is provided.
        /// </summary>
        private void SetDefaultBorder()
        {
            // An assigned border is kept; only a missing one is replaced by a new default.
            if (ChartBorder != null)
            {
                return;
            }

            ChartBorder = new Chart3DBorder();
        }

        /// <summary>
        /// Rerender the chart area called by theme change event for border changes.
        /// </summary>
        internal void OnChart3DThemeChanged()
        {
            // The flag is raised before the queue is processed, so this renderer is already marked
            // for redraw when the queue runs.
            this.RendererShouldRender = true;
            ProcessRenderQueue();
        }

        #endregion
        /// <summary>
        /// Handles the resizing of the chart and triggers re-rendering if the size has changed.
        /// </summary>
        /// <param name="rect">The new <see cref="Rect"/> representing the chart's available size.</param>
        public override void HandleChartSizeChange(Rect rect)
        {
            // Only a rect that differs from the stored one marks the border for redraw.
            if (availableRect != rect)
            {
                availableRect = rect;
                this.RendererShouldRender = true;
            }
        }
        #region Rendering

        /// <summary>
        /// Renders the chart border rectangle and background image if available.
        /// </summary>
        /// <param name="builder">The <see cref="RenderTreeBuilder"/> used to construct the UI.</param>
        private void RenderChartBorder(RenderTreeBuilder builder)
        {
            // The stroke is centred on the rectangle edge, so the rect is inset by half the border
            // width on each side and shrunk by the full width. Example: an available size of
            // 800x400 with border width 2 gives a rect at (1,1) sized 798x398, whose stroke spans
            // exactly 0 to 800 and 0 to 400.
            var width = (this.Chart3D?.AvailableSize.Width ?? 0) - (this.ChartBorder?.Width ?? 0);
            var height = (this.Chart3D?.AvailableSize.Height ?? 0) - (this.ChartBorder?.Width ?? 0);
            // Fill precedence: a background image makes the rect transparent; otherwise the
            // chart's BackgroundColor is used, then the theme background, then an empty value.
            this.Chart3D?.SvgRenderer?.RenderRect(builder, new RectOptions()
            {
                Id = this.Chart3D.ID + "-chart-border",
                Fill = string.IsNullOrEmpty(Chart3D.BackgroundImage) ? (string.IsNullOrEmpty(Chart3D.BackgroundColor) ? ((Chart3D.Chart3DThemeStyle?.Background) ?? string.Empty) : Chart3D.BackgroundColor) : "transparent",
                Stroke = ((this.ChartBorder?.Color) ?? string.Empty),
                StrokeWidth = ((this.ChartBorder?.Width ?? 0)),
                Opacity = 1,
                X = ((this.ChartBorder?.Width ?? 0) * 0.5),
                Y = ((this.ChartBorder?.Width ?? 0) * 0.5),
                Width = width,
                Height = height,
                AriaHidden = "true"
            });

            // The image is emitted after the rect, so it is drawn on top of it. It is placed at
            // the origin with the rect's size, and PreserveAspectRatio none stretches it to fill
            // that area.
            if (!string.IsNullOrEmpty(this.Chart3D?.BackgroundImage))
            {
                var imageOptions = new ImageOptions()
                {
                    Id = this.Chart3D.ID + "-chart-background",
                    Width = width,
                    Height = height,
                    Href = this.Chart3D.BackgroundImage,
                    X = 0,
                    Y = 0,
                    Visibility = "visible",
                    PreserveAspectRatio = "none",
                };
                this.Chart3D.SvgRenderer?.RenderImage(builder, imageOptions);
            }
        }

        /// <summary>
        /// Builds the Blazor render tree by rendering the border and background.
        /// </summary>
        /// <param name="builder">The <see cref="RenderTreeBuilder"/> used to create UI instructions.</param>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // A default border is ensured before drawing, so the width and colour lookups always
            // have an instance.
            SetDefaultBorder();
            base.BuildRenderTree(builder);
            if (availableRect != null)
            {
                RenderChartBorder(builder);
            }
            // Cleared after each build, so the border redraws only once a new size or theme change
            // raises the flag.
            RendererShouldRender = false;
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// Sets the default chart3d border renderer values.
        /// </summary>
        internal override void SetChart3DDefaultRendererValues()
        {
            // The chart's InitializeStaticChart3D runs before the size update. Without an initial
            // rect, a zero rect is stored; it is not null, so the border is still drawn.
            Chart3D?.InitializeStaticChart3D();
            HandleChartSizeChange(this.Chart3D?.InitialRect ?? new Rect(0, 0, 0, 0));
        }
        #endregion
    }
}
