/*
 * Holds one row's layout results and the axes placed in it. The row container passes the remaining
 * height and the current bottom-up position to HandleChartSizeChange. That method turns the row
 * element's Height string into ComputedHeight and ComputedTop. ComputeSize appends the space one
 * axis needs to NearSizes or FarSizes, depending on whether the axis is in opposed position. On
 * initialization the renderer registers with the row container and links itself back to its
 * ChartRow.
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
    /// Renders a 3D chart row element by managing its geometry, axis association, and responsive layout.
    /// </summary>
    public class Chart3DRowRenderer : Chart3DRenderer, IChart3DElementRenderer
    {
        #region Chart3D Properties

        /// <summary>
        /// Refers to the container property of the Chart3DRowRenderer.
        /// </summary>
        [CascadingParameter] internal Chart3DRendererContainer Container { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="Chart3DRow"/> instance that is rendered by this renderer.
        /// </summary>
        /// <remarks>
        /// This property holds the configuration or data model of the 3D chart row element.
        /// </remarks>
        public Chart3DRow ChartRow { get; set; }

        /// <summary>
        /// Gets or sets the pixel height computed during layout.
        /// </summary>
        /// <remarks>
        /// This value represents the actual vertical height allotted to this row 
        /// after accounting for available space and sizing preferences.
        /// </remarks>
        internal double ComputedHeight { get; set; }

        /// <summary>
        /// Gets or sets the vertical starting position of the row.
        /// </summary>
        /// <remarks>
        /// This value specifies the Y-coordinate in pixels where the row begins 
        /// within the overall layout or canvas.
        /// </remarks>
        internal double ComputedTop { get; set; }

        /// <summary>
        /// Gets or sets the list of offset values for elements placed on the near side of the row.
        /// </summary>
        /// <remarks>
        /// These values are used to stack or shift elements vertically to prevent overlap on the near side.
        /// </remarks>
        internal List<double> NearSizes { get; set; }

        /// <summary>
        /// Gets or sets the list of offset values for elements placed on the far side of the row.
        /// </summary>
        /// <remarks>
        /// These values are used to stack or shift elements vertically to prevent overlap on the far side.
        /// </remarks>
        internal List<double> FarSizes { get; set; }

        /// <summary>
        /// Gets or sets the collection of axes associated with the row.
        /// </summary>
        internal ObservableCollection<Chart3DAxis> Axes { get; set; } = new();

        #endregion
        /// <summary>
        /// Handles the post-initialization logic of the renderer.
        /// </summary>
        protected override void OnInitialized()
        {
            // ChartRow is dereferenced without a null check, so it must be assigned before this
            // runs, as the container's OnRendererAdded does. The back-link set here is what the
            // container uses to drop this renderer when the element is removed.
            this.Chart3D?.Chart3DRowRendererContainer?.AddRenderer(this);
            SvgRenderer = this.Chart3D?.SvgRenderer;
            ChartRow.Renderer = this;
        }
        #region Methods
        /// <summary>
        /// Updates the row renderer’s layout dimensions and position based on chart bounds and available height.
        /// </summary>
        /// <param name="rect">The updated chart area rect.</param>
        /// <param name="remainingHeight">Remaining available height for all row.</param>
        /// <param name="rowTop">The starting top position for this row.</param>
        /// <param name="isLast">Indicates whether this is the last row in the layout.</param>
        public void HandleChartSizeChange(Rect rect, double remainingHeight, double rowTop, bool isLast)
        {
            if (rect == null)
            {
                return;
            }

            double height;

            // A percentage is taken of the full chart height, then capped at what remains.
            // Example: with a height of 400, "30%" gives 120; if only 80 remains, the result is
            // 80.
            if (ChartRow.Height.Contains('%', StringComparison.InvariantCulture))
            {
                height = Math.Min(remainingHeight, (rect.Height * double.Parse(ChartRow.Height.Replace("%", string.Empty, StringComparison.InvariantCulture))) / 100);

            }
            else
            {
                // Otherwise a "px" suffix is stripped and the rest is parsed as pixels, capped in
                // the same way.
                height = Math.Min(remainingHeight, double.Parse(ChartRow.Height.Replace("px", string.Empty, StringComparison.InvariantCulture)));
            }
            // The final row, for which the container passes false, takes all remaining height
            // whatever its setting.
            height = isLast ? height : remainingHeight;
            ComputedHeight = height;
            // rowTop is this row's bottom edge, so the top lies one height above it. Example:
            // rowTop 410 and height 100 give a top of 310.
            ComputedTop = rowTop - height;
        }

        /// <summary>
        /// Computes the reserved space required by a given axis based on its labels and tick geometry.
        /// </summary>
        /// <param name="axis">The axis for which to compute spacing.</param>
        public void ComputeSize(Chart3DAxis axis)
        {
            // For a visible axis, the reserved size is the major tick length plus the label size
            // measured against the axis renderer's rect height. A hidden or null axis records 0,
            // so each call still adds one entry. Unlike the column version, only Visible is
            // checked.
            double size = 0;
            double fontSize = 5;
            if (axis != null && axis.Visible)
            {
                size += axis.MajorTickLines.Height + (axis.Renderer?.FindLabelSize(fontSize, axis.Renderer.Rect.Height) ?? 0);
            }
            // Opposed axes are recorded on the far side and all others on the near side; a list
            // that was never assigned drops the value.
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
        /// Method implementation to handle the internal data label position update once the chart area is defined.
        /// Not used in 3D chart.
        /// </summary>
        public void HandleLayoutChange()
        {
            //Not Implemented.
        }

        /// <summary>
        /// Re-renders the container renderer to reflect updated row or container state.
        /// </summary>
        public void InvalidateRender()
        {
            StateHasChanged();
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// Sets the default values in the chart's renderer container.
        /// </summary>
        internal override void SetChart3DDefaultRendererValues()
        {
            // Defaults are handled by the cascaded container; without one, nothing happens.
            Container?.Set3DDefaultRendererContainerValues();
        }
        #endregion
    }
}
