/*
 * Draws a 3D bar series point by point. After the base render pass, it collects the visible
 * points, builds segments, and raises the point render event for each visible point to set its
 * colour. It then either updates that point's drawing or, when the event is cancelled, clears its
 * symbol location so no data label is drawn for it. Animation runs only after all points are
 * drawn.
 */
using Syncfusion.Blazor.Internal;
using System;
using System.Diagnostics.CodeAnalysis;

namespace Syncfusion.Blazor.Chart3D.Internal
{
    /// <summary>
    /// This class represents a Chart3DBarSeriesRenderer for rendering bar series in a Chart3D.
    /// </summary>
    public class Chart3DBarSeriesRenderer : Chart3DColumnBaseRenderer
    {
        /// <summary>
        /// This method is responsible for rendering the series.
        /// </summary>
        protected override void RenderSeries()
        {
            // The base pass always runs first, and drawing happens only for a visible series.
            base.RenderSeries();
            if (Series != null && Series.Visible)
            {
                VisiblePoints = Chart3DHelper.GetVisible3DPoints(Points);
                Draw();
                Animate();
            }
        }

        /// <summary>
        /// Draws the bar chart 3D.
        /// </summary>
        void Draw()
        {
            // Calculate the segments for drawing the bar chart 3D
            CreateSegments();
            for (int pointIndex = 0; pointIndex < VisiblePoints?.Count; pointIndex++)
            {
                // Get the current point
                Chart3DPoint point = VisiblePoints[pointIndex];
                // Chart data is appended by visible-point index, so ChartPoints is read in the
                // same order as VisiblePoints.
                this.AppendChart3DData<IChart3DPoint>(ChartPoints?[pointIndex]);
                Chart3DPointRenderEventArgs pointEventArgs;

                // Check if the current point is visible
                if (point.Visible)
                {
                    // Get the point event arguments after rendering
                    pointEventArgs = TriggerEvent(point, SetPointColor(point, Interior ?? String.Empty));
                    // The event's fill becomes the point colour, which the point legend and data
                    // label contrast rules read.
                    point.Color = pointEventArgs.Fill;

                    // Update the points legend fill when point legend mode is enabled
                    if (this.Chart3D?.Chart3DLegendRenderer?.Legend?.Mode == Chart3DLegendMode.Point)
                    {
                        this.Chart3D.Chart3DLegendRenderer?.UpdatePointLegendFill(point);
                    }

                    // Reset the point plans
                    point.Plans = null;
                    // A cancelled event skips the update and nulls SymbolLocation, which the data
                    // label renderer checks before labelling the point.
                    if (!pointEventArgs.Cancel)
                    {
                        // Update the drawing for the current point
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
