/*
 * Holds one column's layout results and the axes placed in it. The column container supplies the
 * remaining width and the running left edge to HandleChartSizeChange. That method turns the column
 * element's Width string into ComputedWidth and ComputedLeft. ComputeSize appends the space one
 * axis needs to NearSizes or FarSizes, depending on whether the axis is in opposed position. On
 * initialization the renderer registers with the column container and links itself back to its
 * ChartColumn.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.DataVizCommon;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Syncfusion.Blazor.Chart3D.Internal
{
    /// <summary>
    /// Renders a 3D chart column element by managing its geometry, axis association, and responsive layout.
    /// </summary>
    public class Chart3DColumnRenderer : Chart3DRenderer, IChart3DElementRenderer
    {
        #region Chart3D Properties

        /// <summary>
        /// Refers to the container property of the Chart3DColumnRenderer.
        /// </summary>
        [CascadingParameter] internal Chart3DRendererContainer Container { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="Chart3DColumn"/> instance that is rendered by this renderer.
        /// </summary>
        /// <remarks>
        /// This property holds the configuration or data model of the 3D chart column element.
        /// </remarks>
        public Chart3DColumn ChartColumn { get; set; }

        /// <summary>
        /// Gets or sets the width of the column as computed in pixels.
        /// </summary>
        /// <remarks>
        /// This value is calculated dynamically during layout based on available space and column configuration.
        /// </remarks>
        internal double ComputedWidth { get; set; }

        /// <summary>
        /// Gets or sets the X-coordinate position of the column in the rendered chart.
        /// </summary>
        /// <remarks>
        /// This represents the left edge of the column and is computed based on layout and stacking logic.
        /// </remarks>
        internal double ComputedLeft { get; set; }

        /// <summary>
        /// Gets or sets the list of offset values for elements placed on the near side of the column.
        /// </summary>
        /// <remarks>
        /// These values are used to stack or shift elements horizontally to prevent overlap on the near side.
        /// </remarks>
        internal List<double> NearSizes { get; set; }

        /// <summary>
        /// Gets or sets the list of offset values for elements placed on the far side of the column.
        /// </summary>
        /// <remarks>
        /// These values are used to stack or shift elements horizontally to prevent overlap on the far side.
        /// </remarks>
        internal List<double> FarSizes { get; set; }

        /// <summary>
        /// Gets or sets the list of computed left positions for column lefts.
        /// </summary>
        /// <remarks>
        /// Used internally for managing element alignment and offset on the left side.
        /// </remarks>
        internal List<double> ColumnLeftSizes { get; set; }

        /// <summary>
        /// Gets or sets the list of computed left positions for column rights.
        /// </summary>
        /// <remarks>
        /// Used internally for managing element alignment and offset on the right side.
        /// </remarks>
        internal List<double> ColumnRightSizes { get; set; }

        /// <summary>
        /// Gets or sets the collection of axes associated with this column.
        /// </summary>
        /// <remarks>
        /// The axes define the coordinate structure for the column's contents.
        /// </remarks>
        internal ObservableCollection<Chart3DAxis> Axes { get; set; } = new();
        #endregion

        #region OverridenMethods
        /// <summary>
        /// Handles the post-initialization logic of the renderer,
        /// including registering itself with the container renderer.
        /// </summary>
        protected override void OnInitialized()
        {
            // ChartColumn is dereferenced below without a null check, so it must already be
            // assigned when this runs, as the container's OnRendererAdded does.
            this.Chart3D?.Chart3DColumnRendererContainer?.AddRenderer(this);
            SvgRenderer = this.Chart3D?.SvgRenderer;
            // The container uses this back-link to find and remove the renderer when the element
            // is removed.
            ChartColumn.Renderer = this;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Adjusts the column’s layout and size based on the new chart rectangle.
        /// </summary>
        /// <param name="rect">The updated chart area rect.</param>
        /// <param name="remainingWidth">Remaining available width for all columns.</param>
        /// <param name="columnLeft">The starting left position for this column.</param>
        /// <param name="isLast">Indicates whether this is the last column in the layout.</param>
        public void HandleChartSizeChange(Rect rect, double remainingWidth, double columnLeft, bool isLast)
        {
            if (rect == null)
            {
                return;
            }

            double width;

            // A width containing '%' is a share of the whole chart width, not of what remains, and
            // is then capped at the remaining width. Example: with a rect width of 800, "25%"
            // gives 200, but if only 150 remains the width becomes 150.
            if (ChartColumn.Width.Contains('%', StringComparison.InvariantCulture))
            {
                width = Math.Min(remainingWidth, (rect.Width * double.Parse(ChartColumn.Width.Replace("%", string.Empty, StringComparison.InvariantCulture))) / 100);

            }
            else
            {
                // Any other width is converted to an integer pixel count and capped in the same
                // way.
                width = Math.Min(remainingWidth, Convert.ToInt32(ChartColumn.Width));
            }
            // When the flag is false, which the container passes only for the final column, the
            // configured width is ignored. That column absorbs all the remaining width, so
            // together the columns fill the area.
            width = isLast ? width : remainingWidth;
            ComputedWidth = width;
            ComputedLeft = columnLeft;
        }

        /// <summary>
        /// Computes and accumulates the reserved size needed by an associated axis,
        /// including its visual elements (such as ticks and labels).
        /// </summary>
        /// <param name="axis">The axis for which size is to be computed.</param>
        public void ComputeSize(Chart3DAxis axis)
        {
            // A hidden or internally hidden axis still records 0, so the list gains one entry per
            // call. For a visible axis, the reserved size is the major tick length plus the label
            // size measured against the axis renderer's rect width.
            double size = 0;
            if (axis != null)
            {
                if (axis.Visible && axis.InternalVisibility)
                {
                    var labelSize = axis.Renderer?.FindLabelSize(5, axis.Renderer.Rect.Width) ?? 0;
                    size += axis.MajorTickLines.Height + labelSize;
                }
            }
            // Opposed axes go to the far list; all others, including a null axis, go to the near
            // list. If the chosen list was never assigned, the value is dropped.
            if (axis != null && axis.IsAxisOpposedPosition)
            {
                FarSizes?.Add(size);
            }
            else
            {
                NearSizes?.Add(size);
            }
        }

        /// <summary>
        /// Method to handle the change renderer size.
        /// </summary>
        /// <param name="rect"></param>
        public override void HandleChartSizeChange(Rect rect)
        {
            //not used.
        }

        /// <summary>
        /// Method implementation to handle the internal data label position update once the chart area is defined.
        /// </summary>
        public void HandleLayoutChange()
        {
            // Not Implemented.
        }

        /// <summary>
        /// Re-renders the container renderer to reflect updated axis or container state.
        /// </summary>
        public void InvalidateRender()
        {
            // Forces a re-render of this component only.
            StateHasChanged();
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// Sets the default values in the chart's renderer container.
        /// </summary>
        internal override void SetChart3DDefaultRendererValues()
        {
            // Defaults are handled at container level; without a cascaded container nothing
            // happens.
            Container?.Set3DDefaultRendererContainerValues();
        }

        #endregion
    }
}
