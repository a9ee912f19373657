/*
 * Computes where each point of a 3D column or bar series sits and draws it as a box or cylinder.
 * CreateSegments and CreateStackSegments first call GetSideBySideInfo, which calls
 * FindRectPosition for every column and row pair to set each series' shared Position and
 * RectCount. They then call GetSegmentDepth, which reads those same values, so this order must be
 * kept. SetData stores each point's bounds and depth, and a data-label anchor is set next to them.
 * Update later reads the stored bounds, clips them to the visible axis ranges, turns them into 3D
 * vectors and draws the shape. TriggerEvent lets a PointRendering handler change a point's fill or
 * hide the point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syncfusion.Blazor.Charts;
using static Syncfusion.Blazor.Chart3D.Internal.Chart3DPolygonRenderer;
using static Syncfusion.Blazor.Chart3D.Internal.Chart3DHelper;

namespace Syncfusion.Blazor.Chart3D.Internal
{
    /// <summary>
    /// Base class for column type renderers.
    /// </summary>
    public abstract class Chart3DColumnBaseRenderer : Chart3DSeriesRenderer
    {
        /// <summary>
        /// Returns the depth band a series' columns take along the z axis. With side-by-side
        /// placement every series gets the same band: for depth 50, start is 12.5 and end is 31.25
        /// for Rectangle or 37.5 otherwise. Without it, the depth is cut into 3*RectCount+1
        /// segments. For depth 50 and RectCount 3 each segment is 5, so Position 2 (i = 1) gives
        /// start 20 and end 27.5 for Rectangle or 30 otherwise.
        /// </summary>
        internal Chart3DDepthInfoType GetSegmentDepth()
        {
            // A depth of 50 is used when no chart is attached.
            double depth = this.Chart3D?.Depth ?? 50;
            double start = double.NaN;
            double end = double.NaN;
            if (this.Chart3D != null && this.Chart3D.EnableSideBySidePlacement)
            {
                end = start = depth / 4.0;
                // Overwrites the end set on the line above, so end is always a multiple of start.
                end = start * ((this.Series?.ColumnFacet == Chart3DShapeType.Rectangle) ? 2.5 : 3);
            }
            else
            {
                double i = (Series?.Position ?? 0) - 1;
                double z = Series?.RectCount ?? default;
                // When RectCount is 0 this divides by 1, so one segment fills the whole depth.
                double segment = depth / ((z * 2.0) + z + 1);
                start = segment + (segment * i * 3);
                end = start + (segment * ((this.Series?.ColumnFacet == Chart3DShapeType.Rectangle) ? 1.5 : 2.0));
            }

            return new Chart3DDepthInfoType
            {
                Start = start,
                End = end,
                Delta = end - start
            };
        }

        /// <summary>
        /// Gives each series in one column and row cell a slot number (Position) and gives all of
        /// them the total slot count (RectCount). Series with the same stacking key share one slot.
        /// Example: Column A, StackingColumn B and C in group "g", then Column D. A gets 1. B gets
        /// 1 (the count before it is raised to 2). C reuses 1, and D gets 3. All four end with
        /// RectCount 3.
        /// </summary>
        internal static void FindRectPosition(List<Chart3DSeries> seriesCollection)
        {
            Dictionary<string, double> stackingPositions = new Dictionary<string, double>();
            Chart3DRectPosition rectPosition = new Chart3DRectPosition() { RectCount = 0, Position = double.NaN };
            for (int i = 0; i < seriesCollection.Count; i++)
            {
                Chart3DSeries series = seriesCollection[i];
                if (series.Type.ToString().Contains("Stacking", StringComparison.InvariantCulture) || !string.IsNullOrEmpty(series.GroupName))
                {
                    // Stacking series are keyed by StackingGroup. Other grouped series are keyed
                    // by their type name plus GroupName, so same-named groups of different types
                    // stay apart.
                    var stackingGroup = series.Type.ToString().Contains("Stacking", StringComparison.InvariantCulture) ? series.StackingGroup : series.Type.ToString() + series.GroupName;
                    if (!string.IsNullOrEmpty(stackingGroup))
                    {
                        if (!stackingPositions.TryGetValue(stackingGroup, out double position))
                        {
                            // A stacking-group slot stores the count before it is raised, so it is
                            // 0-based. GetSideBySideInfo subtracts 1 only when StackingGroup is
                            // empty to match this.
                            series.Position = rectPosition.RectCount;
                            stackingPositions.Add(stackingGroup, rectPosition.RectCount++);
                        }
                        else
                        {
                            series.Position = stackingPositions[stackingGroup];
                        }
                    }
                    else if (double.IsNaN(rectPosition.Position))
                    {
                        rectPosition.RectCount++;
                        series.Position = rectPosition.RectCount;
                        rectPosition.Position = rectPosition.RectCount;
                    }
                    else
                    {
                        series.Position = rectPosition.Position;
                    }
                }
                else
                {
                    series.Position = ++rectPosition.RectCount;
                }
            }

            // Runs after every series has a Position, so every series sees the same final count.
            for (int index = 0; index < seriesCollection.Count; index++)
            {
                seriesCollection[index].RectCount = rectPosition.RectCount;
            }
        }

        /// <summary>
        /// Recomputes slot positions for every series in every column and row pair each time it is
        /// called, not only for this renderer's series.
        /// </summary>
        private void GetSideBySidePositions()
        {
            if (Series?.Container?.Chart3DColumnRendererContainer != null)
            {
                foreach (Chart3DColumnRenderer column in Series.Container.Chart3DColumnRendererContainer.Renderers)
                {
                    if (Series.Container.Chart3DRowRendererContainer != null)
                    {
                        foreach (Chart3DRowRenderer row in Series.Container.Chart3DRowRendererContainer.Renderers)
                        {
                            List<Chart3DSeries> seriesCollection = FindSeriesCollection(column, row, false);
                            FindRectPosition(seriesCollection);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Any type whose name contains "column" or "bar", in any letter case, counts as a rect
        /// series. Other types pass isStack through.
        /// </summary>
        internal override bool RectSeriesInChart(Chart3DSeries series, bool isStack)
        {
            string? type = series.Type.ToString();
            bool isColumn = type.Contains("column", StringComparison.OrdinalIgnoreCase) || type.Contains("bar", StringComparison.OrdinalIgnoreCase);
            return isColumn ? true : isStack;
        }

        /// <summary>
        /// Returns this series' x offset range around a point's x value. Example with side-by-side
        /// placement, a minimum point gap of 1, width 0.7, RectCount 3, Position 2, no stacking
        /// group and spacing 0.2. Placement is (2-1)/3-0.5 = -0.1667, so the range is -0.1667 to
        /// 0.1667. Scaled by 0.7 this becomes ±0.1167. Spacing then takes 0.0467 off the total,
        /// giving ±0.0933.
        /// </summary>
        private Chart3DRangeValues GetSideBySideInfo()
        {
            Chart3DAxis? x = XAxisRenderer?.Axis;
            List<Chart3DSeriesRenderer>? visibleSeries = this.Chart3D?.Chart3DVisibleSeriesRenderers;
            double minPointDelta = Chart3DHelper.Get3DMinPointsDelta(x, visibleSeries);
            double spacing = Series?.ColumnSpacing ?? 0;
            // A NaN ColumnWidth falls back to 0.7, and any other width is capped at 1.
            double width = Series != null && double.IsNaN(Series.ColumnWidth) ? 0.7 : Math.Min(Series?.ColumnWidth ?? 0, 1);
            // Must run before Position and RectCount are read below, because it writes them.
            GetSideBySidePositions();
            Chart3DSeries? dSeries = Series;
            double position = dSeries == null ? 0 : dSeries.Position;
            double rectCount = Series?.RectCount ?? default;
            double widthInPixel = minPointDelta * width;
            double placement = ((position - (string.IsNullOrEmpty(Series?.StackingGroup) ? 1 : 0)) / rectCount) - 0.5;
            Chart3DRangeValues values = Chart3DHelper.GetDoubleRange(placement, placement + (1 / rectCount));
            if (this.Chart3D != null && !this.Chart3D.EnableSideBySidePlacement)
            {
                // Without side-by-side placement every series is centred on the point at the full
                // column width, so the series overlap in x and are kept apart only by depth.
                return Chart3DHelper.GetDoubleRange(-widthInPixel / 2, widthInPixel / 2);
            }
            else
            {
                if (!values.IsEmpty)
                {
                    values = Chart3DHelper.GetDoubleRange(values.Start * widthInPixel, values.End * widthInPixel);
                    double spacingInPixel = spacing * values.Delta;
                    values = Chart3DHelper.GetDoubleRange(values.Start + (spacingInPixel / 2), values.End - (spacingInPixel / 2));
                }

                return values;
            }
        }

        /// <summary>
        /// Builds each column from the y value down to zero and sets its data-label anchor. It
        /// relies on the x and y value lists having an entry for every visible point.
        /// </summary>
        protected void CreateSegments()
        {
            List<double>? xValues = GetXValues();
            List<double>? yValues = GetYValues();
            if (xValues == null || yValues == null)
            {
                return;
            }

            var sideBySideInfo = GetSideBySideInfo();
            var depth = GetSegmentDepth();
            double zero = 0;
            // Half the column width, added to x1 so labels sit at the column's centre.
            double coefficient = sideBySideInfo.Delta / 2;
            List<Chart3DPoint>? points = VisiblePoints;
            double dataLabelDistance = .2;
            for (int i = 0; i < points?.Count; i++)
            {
                double x1 = xValues[i] + sideBySideInfo.Start;
                double x2 = xValues[i] + sideBySideInfo.End;
                double y1 = yValues[i];
                double y2 = zero;
                SetData(x1, y1, x2, y2, depth.Start, depth.End, i);
                // With no series the condition holds, and the null Position falls to the default
                // branch.
                if (Series == null || Series.DataLabel.Visible)
                {
                    points[i].SymbolLocation = new Chart3DInternalLocation();
                    switch (Series?.DataLabel.Position)
                    {
                        case Chart3DDataLabelPosition.Top:
                            points[i].SymbolLocation.X = x1 + coefficient;
                            points[i].SymbolLocation.Y = y1;
                            points[i].SymbolLocation.Z = depth.Start;
                            break;
                        case Chart3DDataLabelPosition.Bottom:
                            points[i].SymbolLocation.X = x1 + coefficient;
                            // Places the label 0.2 below zero, shifted by the start of the visible
                            // y range.
                            points[i].SymbolLocation.Y = y2 - dataLabelDistance + YAxisRenderer.VisibleRange.Start;
                            points[i].SymbolLocation.Z = depth.Start + ((depth.End - depth.Start) / 2);
                            break;
                        default:
                            points[i].SymbolLocation.X = x1 + coefficient;
                            // Example: y1 = 10, y2 = 0 and a visible start of 0 put the label at
                            // 5, halfway up the column.
                            points[i].SymbolLocation.Y = Math.Abs(y2 - y1) / 2 + (YAxisRenderer.VisibleRange.Start / 2);
                            points[i].SymbolLocation.Z = depth.Start;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Stores a point's bounds and depth range for Update to read when drawing.
        /// </summary>
        private void SetData(double x1, double y1, double x2, double y2, double start, double end, int index)
        {
            Chart3DPoint? point = VisiblePoints?[index];
            if (point != null)
            {
                point.Left = x1;
                point.Top = y1;
                point.Right = x2;
                point.Bottom = y2;
                point.StartDepth = start;
                point.EndDepth = end;
                point.XRange = Chart3DHelper.GetDoubleRange(point.Left, point.Right);
                // A NaN top or bottom leaves YRange unchanged.
                if (!double.IsNaN(point.Top) && !double.IsNaN(point.Bottom))
                {
                    point.YRange = Chart3DHelper.GetDoubleRange(point.Top, point.Bottom);
                }
            }
        }

        /// <summary>
        /// Raises the point rendering event.
        /// </summary>
        /// <param name="point">The point.</param>
        /// <param name="fill">The fill.</param>
        /// <returns>The arguments.</returns>
        protected Chart3DPointRenderEventArgs TriggerEvent(Chart3DPoint point, string fill)
        {
            // The starting fill comes from SetPointColor. The handler may change Fill or set
            // Cancel, and both are written back to the point even when no handler is attached. A
            // null point returns null.
            if (point != null)
            {
                var args = new Chart3DPointRenderEventArgs("PointRendering", false, point, Series, this.SetPointColor(point, fill));
                if (Series?.Container?.PointRendering != null)
                {
                    Series.Container?.PointRendering.Invoke(args);
                }

                point.Interior = args.Fill;
                point.Visible = !args.Cancel;
                return args;
            }

            return null;
        }

        /// <summary>
        /// Like CreateSegments, but each column spans its stacked start and end values instead of
        /// reaching down to zero.
        /// </summary>
        protected void CreateStackSegments()
        {
            List<double>? xValues = GetXValues();
            if (xValues == null)
            {
                return;
            }

            var sideBySideInfo = GetSideBySideInfo();
            var depth = GetSegmentDepth();
            double coefficient = sideBySideInfo.Delta / 2;
            List<Chart3DPoint>? points = VisiblePoints;
            double dataLabelDistance = .2;
            for (int i = 0; i < points?.Count; i++)
            {
                double x1 = xValues[i] + sideBySideInfo.Start;
                double x2 = xValues[i] + sideBySideInfo.End;
                // With no stacked values, both ends fall back to 0.
                double y1 = StackedValues?.StartValues[i] ?? 0;
                double y2 = StackedValues?.EndValues[i] ?? 0;
                SetData(x1, y1, x2, y2, depth.Start, depth.End, i);
                if (Series == null || Series.DataLabel.Visible)
                {
                    points[i].SymbolLocation = new Chart3DInternalLocation();
                    switch (Series?.DataLabel.Position)
                    {
                        case Chart3DDataLabelPosition.Top:
                            points[i].SymbolLocation.X = x1 + coefficient;
                            points[i].SymbolLocation.Y = y1;
                            // Unlike CreateSegments, the Top label sits halfway through the depth
                            // band instead of on its front face.
                            points[i].SymbolLocation.Z = depth.Start + depth.Delta / 2;
                            break;
                        case Chart3DDataLabelPosition.Bottom:
                            points[i].SymbolLocation.X = x1 + coefficient;
                            points[i].SymbolLocation.Y = y2 - dataLabelDistance;
                            points[i].SymbolLocation.Z = depth.Start + ((depth.End - depth.Start) / 2);
                            break;
                        default:
                            points[i].SymbolLocation.X = x1 + coefficient;
                            // Example: a stack running from 10 to 25 puts the label at 17.5.
                            points[i].SymbolLocation.Y = y1 + ((y2 - y1) / 2);
                            points[i].SymbolLocation.Z = depth.Start;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Draws one stored point when any part of it lies inside the visible x range, clipping it
        /// to that range; otherwise nothing is drawn.
        /// </summary>
        protected void Update(Chart3DPoint? point, int pointIndex)
        {
            var seriesIndex = this.Index;
            double top1 = point?.Left ?? 0;
            double top2 = point?.Right ?? 0;
            // For a logarithmic axis the visible range holds exponents, so it is raised back to
            // values. For example, base 10 and start 1 give 10.
            double yVisibleRangeMin = YAxisRenderer.Axis?.ValueType == Syncfusion.Blazor.Charts.ValueType.Logarithmic ? Math.Pow(YAxisRenderer.Axis.LogBase, YAxisRenderer.VisibleRange.Start) : YAxisRenderer.VisibleRange.Start;
            double yVisibleRangeMax = YAxisRenderer.Axis?.ValueType == Syncfusion.Blazor.Charts.ValueType.Logarithmic ? Math.Pow(YAxisRenderer.Axis.LogBase, YAxisRenderer.VisibleRange.End) : YAxisRenderer.VisibleRange.End;
            double xVisibleRangeMin = XAxisRenderer.VisibleRange.Start;
            double xVisibleRangeMax = XAxisRenderer.VisibleRange.End;
            if (top1 <= xVisibleRangeMax && top2 >= xVisibleRangeMin)
            {
                double bottom;
                // A negative top is raised to the visible minimum. A non-negative top is lowered
                // to the visible maximum, except on a logarithmic axis.
                if (point != null && point.Top < 0)
                {
                    bottom = point.Top > yVisibleRangeMin ? point.Top : yVisibleRangeMin;
                }
                else
                {
                    if (point == null)
                    {
                        return;
                    }

                    bottom = YAxisRenderer.Axis?.ValueType == Syncfusion.Blazor.Charts.ValueType.Logarithmic ? point.Top : (point.Top < yVisibleRangeMax) ? point.Top : yVisibleRangeMax;
                }

                var topLeft = Chart3DHelper.Transform3DToVisible(Series?.Renderer, (point.Left > xVisibleRangeMin) ? point.Left : xVisibleRangeMin, bottom, this.Chart3D);
                // The right edge is cut down to the visible x maximum, and the bottom is raised to
                // the visible y minimum.
                var bottomRight = Chart3DHelper.Transform3DToVisible(Series?.Renderer, (xVisibleRangeMax > point.Right) ? point.Right : xVisibleRangeMax, (yVisibleRangeMin > point.Bottom) ? yVisibleRangeMin : point.Bottom, this.Chart3D);
                // Min and Max put the corners in order whichever way the transform flips them. The
                // start depth goes on the first corner and the end depth on the second.
                var topLeftVector = this.Chart3D?.Chart3DVectorRenderer?.Vector(Math.Min(topLeft.X, bottomRight.X), Math.Min(topLeft.Y, bottomRight.Y), point.StartDepth);
                var bottomRightVector = this.Chart3D?.Chart3DVectorRenderer?.Vector(Math.Max(topLeft.X, bottomRight.X), Math.Max(topLeft.Y, bottomRight.Y), point.EndDepth);
                Chart3DStyleOptions styleOptions = SetStyle();
                // For example, series 0 and point 3 give "region-series-0-point-3".
                var id = "region-series-" + seriesIndex.ToString() + "-point-" + pointIndex.ToString();
                var accessibility = CalculateAccessibilityText(point);
                // A facet other than Cylinder or Rectangle draws nothing.
                if (Series?.ColumnFacet == Chart3DShapeType.Cylinder)
                {
                    this.Chart3D?.Chart3DPolygonRenderer?.CreateCylinder(topLeftVector, bottomRightVector, this.Chart3D, pointIndex, this.Series.Type.ToString(), string.Empty, point.Color ?? string.Empty, double.NaN, styleOptions.Opacity, id, this.Chart3D.Element, "url(#" + this.ClipPathId() + ")");
                }
                else if (Series?.ColumnFacet == Chart3DShapeType.Rectangle)
                {
                    this.Chart3D?.Chart3DPolygonRenderer?.CreateBox(topLeftVector, bottomRightVector, this.Chart3D, pointIndex, string.Empty, point.Color ?? string.Empty, double.NaN, styleOptions.Opacity, this.Chart3D.RequireInvertedAxis, id, this.Chart3D.Element, accessibility, "url(#" + this.ClipPathId() + ")");
                }
            }
        }

        /// <summary>
        /// Internal method used for chart animation.
        /// </summary>
        protected virtual void Animate()
        {
            // Sets up a rect animation on the clip rect only when Should3DAnimate allows it.
            if (Should3DAnimate())
            {
                AnimationOptions = new AnimationOptions(this.ClipRectId(), AnimationType.Rect);
            }
        }
    }
}
