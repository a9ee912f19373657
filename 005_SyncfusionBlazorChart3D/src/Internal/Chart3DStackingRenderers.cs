/*
 * The stacking column and bar series renderers (plain and 100%). The container has already summed
 * the stacks (StackedValues); each point becomes a box from its stack start to its stack end.
 */
using System;

namespace Syncfusion.Blazor.Chart3D.Internal
{
    public abstract class Chart3DStackingSeriesRenderer : Chart3DColumnBaseRenderer
    {
        protected override void RenderSeries()
        {
            // The base work always runs first; a missing or hidden series stops after it.
            base.RenderSeries();
            if (Series != null && Series.Visible)
            {
                VisiblePoints = Chart3DHelper.GetVisible3DPoints(Points);
                Draw();
                Animate();
            }
        }

        private void Draw()
        {
            CreateStackSegments();
            // With ?. in the bound, a null VisiblePoints compares as false, so the loop runs zero
            // times.
            for (int pointIndex = 0; pointIndex < VisiblePoints?.Count; pointIndex++)
            {
                Chart3DPoint point = VisiblePoints[pointIndex];
                // Data is appended for hidden points too, because this runs before the visibility
                // check. ChartPoints is read at the same index as VisiblePoints.
                AppendChart3DData<IChart3DPoint>(ChartPoints?[pointIndex]);
                if (!point.Visible)
                {
                    continue;
                }
                // The point event may change the fill, and its result becomes the point's colour.
                // In point legend mode, the legend gets the same fill.
                Chart3DPointRenderEventArgs pointEventArgs = TriggerEvent(point, SetPointColor(point, Interior ?? string.Empty));
                point.Color = pointEventArgs.Fill;
                if (Chart3D?.Chart3DLegendRenderer?.Legend?.Mode == Chart3DLegendMode.Point)
                {
                    Chart3D.Chart3DLegendRenderer.UpdatePointLegendFill(point);
                }
                point.Plans = null;
                // A cancelled point is not updated, and its symbol location is cleared.
                if (!pointEventArgs.Cancel)
                {
                    Update(pointEventArgs.Point, pointIndex);
                }
                else
                {
                    point.SymbolLocation = null;
                }
            }
        }

        /// <summary>
        /// Always returns true for stacking series, whatever the arguments.
        /// </summary>
        internal override bool RectSeriesInChart(Chart3DSeries series, bool isStack) => true;
    }

    public class Chart3DStackingColumnSeriesRenderer : Chart3DStackingSeriesRenderer
    {
    }

    public class Chart3DStackingColumn100SeriesRenderer : Chart3DStackingSeriesRenderer
    {
    }

    public class Chart3DStackingBarSeriesRenderer : Chart3DStackingSeriesRenderer
    {
    }

    public class Chart3DStackingBar100SeriesRenderer : Chart3DStackingSeriesRenderer
    {
    }
}
