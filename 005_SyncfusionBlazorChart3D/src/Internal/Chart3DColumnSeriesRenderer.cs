/*
 * Draws a 3D column series: after the base pass, visible points are collected, segments are built,
 * and each visible point goes through the render event to settle its colour, update the legend
 * fill in point mode, and then either be drawn or lose its symbol location when cancelled;
 * animation follows drawing.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Syncfusion.Blazor.Chart3D.Internal
{
    /// <summary>
    /// This class represents a Chart3DColumnSeriesRenderer for rendering the column series, with the live Chart3d container and methods and properties to customize the way the renderer behave.
    /// </summary>
    public class Chart3DColumnSeriesRenderer : Chart3DColumnBaseRenderer
    {
        /// <summary>
        /// This method is responsible for rendering the series.
        /// </summary>
        protected override void RenderSeries()
        {
            // The base pass runs first, and drawing happens only for a visible series.
            base.RenderSeries();
            if (Series != null && Series.Visible)
            {
                VisiblePoints = Chart3DHelper.GetVisible3DPoints(Points);
                Draw();
                Animate();
            }
        }

        /// <summary>
        /// This method Draw the chart
        /// </summary>
        private void Draw()
        {
            // This method calculates the segments used for rendering the 3D bar chart.
            CreateSegments();
            for (int pointIndex = 0; pointIndex < VisiblePoints?.Count; pointIndex++)
            {
                Chart3DPoint point = VisiblePoints[pointIndex]; // Retrieve the point

                // Chart data is appended using the visible-point index into ChartPoints.
                this.AppendChart3DData<IChart3DPoint>(ChartPoints?[pointIndex]);
                Chart3DPointRenderEventArgs pointEventArgs;
                if (point.Visible)
                {
                    // Get the point event arguments after rendering
                    pointEventArgs = TriggerEvent(point, SetPointColor(point, Interior ?? String.Empty));
                    // The event's fill becomes the point colour, which the point legend and data
                    // label contrast rules read.
                    point.Color = pointEventArgs.Fill;
                    if (this.Chart3D?.Chart3DLegendRenderer?.Legend?.Mode == Chart3DLegendMode.Point)
                    {
                        this.Chart3D.Chart3DLegendRenderer?.UpdatePointLegendFill(point);
                    }
                    // Plans are reset before each update so the point is rebuilt from scratch.
                    point.Plans = null;

                    // Render the column when event cancel is false
                    if (!pointEventArgs.Cancel)
                    {
                        Update(pointEventArgs.Point, pointIndex);
                    }
                    else
                    {
                        // Clear the symbol location when event cancel is true
                        point.SymbolLocation = null;
                    }
                }
            }
        }
    }
}
