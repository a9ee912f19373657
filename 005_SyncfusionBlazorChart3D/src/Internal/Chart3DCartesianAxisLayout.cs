/*
 * Sizes and draws the axes of a 3D cartesian chart. ComputePlotAreaBounds does the layout in two
 * passes. Each pass measures every row and column of axes through their renderers and subtracts
 * the largest near and far totals from the given rectangle; the first pass then places the axes
 * against a provisional area, and the second places them against the final SeriesClipRect.
 * AxisRenderingCalculation is then called once per axis renderer and emits grid lines, tick lines,
 * labels and the title as visuals through the chart's polygon and graphics renderers, with
 * positions taken from SeriesClipRect. The four size fields are shared scratch totals: the measure
 * methods only raise them, and ComputePlotAreaBounds zeroes them before each pass.
 */
using Syncfusion.Blazor.DataVizCommon;
using System;
using System.Collections.Generic;
using System.Linq;
using static System.Linq.Enumerable;
namespace Syncfusion.Blazor.Chart3D.Internal
{
    /// <summary>
    /// Represents a class that defines the layout of the Cartesian axis.
    /// </summary>
    internal sealed class Chart3DCartesianAxisLayout : Chart3DAxisLayout
    {
        /// <summary>
        /// Gets or sets the axes associated with Chart.
        /// </summary>
        internal List<Chart3DAxis> Axes { get; set; } = new List<Chart3DAxis>();

        // Holds the rectangle that defines the initial clip area for the chart
        private Rect initialClipRect = null!;

        // Measures from left, right, top and bottom axis positions
        private double leftSize = 0d;
        /// <summary>
        /// Each of these holds the largest total over all renderers, not a sum across renderers:
        /// left and right come from row renderers, top and bottom from column renderers.
        /// </summary>
        private double rightSize = 0d;
        private double topSize = 0d;
        private double bottomSize = 0d;

        // Additional resources: Used internal logic to calculate data
        internal static double previousAxisEnd = 0;
        /// <summary>
        /// These are static, so every instance of this layout in the process shares the same
        /// values.
        /// </summary>
        internal static double previousStartX = 0;
        internal static Chart3DAxis? previousAxis = null;

        /// <summary>
        /// Gives the combined inset for both ends of an axis. The two explicit end offsets are used
        /// when they are numbers, and PlotOffset stands in for any end whose offset is NaN.
        /// </summary>
        private static double GetAxisOffsetValue(double position1, double position2, double plotOffset)
        {
            // Worked cases with plotOffset 10: both NaN gives 20; position1 NaN and position2 4
            // gives 14; position1 6 and position2 NaN gives 16; position1 6 and position2 4 gives
            // 10.
            double hDistance = double.IsNaN(position1) ? double.IsNaN(position2) ? (2 * plotOffset) : position2 + plotOffset : position1 + (!double.IsNaN(position2) ? position2 : plotOffset);
            return hDistance;
        }

        /// <summary>
        /// Each axis renderer first computes its own size for the given space. The row renderer
        /// then records that axis into its NearSizes or FarSizes. The caller must create both lists
        /// beforehand, because the sums it reads afterwards come from them.
        /// </summary>
        private static void MeasureRowDefinition(Chart3DRowRenderer renderer, Size size)
        {
            foreach (Chart3DAxis axis in renderer.Axes)
            {
                axis.Renderer?.ComputeSize(size);
                renderer.ComputeSize(axis);
            }

            // Only the last recorded far entry is reduced by 10. A null or empty list is left
            // untouched, so a side with no axes never goes negative.
            if (renderer.FarSizes?.Count > 0)
            {
                renderer.FarSizes[renderer.FarSizes.Count - 1] -= 10;
            }

            if (renderer.NearSizes?.Count > 0)
            {
                renderer.NearSizes[renderer.NearSizes.Count - 1] -= 10;
            }
        }

        /// <summary>
        /// Same steps as MeasureRowDefinition, applied to a column renderer. ColumnLeftSizes and
        /// ColumnRightSizes, which the caller resets, are not touched here.
        /// </summary>
        private static void MeasureColumnDefinition(Chart3DColumnRenderer renderer, Size size)
        {
            foreach (Chart3DAxis axis in renderer.Axes)
            {
                axis.Renderer?.ComputeSize(size);
                renderer.ComputeSize(axis);
            }
            
            if (renderer.FarSizes?.Count > 0)
            {
                renderer.FarSizes[renderer.FarSizes.Count - 1] -= 10;
            }

            if (renderer.NearSizes?.Count > 0)
            {
                renderer.NearSizes[renderer.NearSizes.Count - 1] -= 10;
            }
        }

        /// <summary>
        /// Every row renderer gets fresh near and far lists before it is measured, so totals from
        /// an earlier pass never carry over. Each row is measured with the chart's full available
        /// width and its own ComputedHeight.
        /// </summary>
        private void MeasureRowAxis()
        {
            if (Chart?.Chart3DRowRendererContainer != null)
            {
                foreach (Chart3DRowRenderer renderer in Chart.Chart3DRowRendererContainer.Renderers)
                {
                    renderer.NearSizes = new List<double>();
                    renderer.FarSizes = new List<double>();
                    MeasureRowDefinition(renderer, new Size(Chart.AvailableSize.Width, renderer.ComputedHeight));
                    // Keeps the widest row. For example, rows whose near sums are 40 and 55 leave
                    // leftSize at 55, so every row's vertical axes fit in one shared left margin.
                    if (leftSize < Sum(renderer.NearSizes))
                    {
                        leftSize = Sum(renderer.NearSizes);
                    }

                    if (rightSize < Sum(renderer.FarSizes))
                    {
                        rightSize = Sum(renderer.FarSizes);
                    }
                }
            }
        }

        /// <summary>
        /// The mirror of MeasureRowAxis for column renderers. Near sums feed bottomSize and far
        /// sums feed topSize, and each column is measured with its own ComputedWidth and the
        /// chart's full available height.
        /// </summary>
        private void MeasureColumnAxis()
        {
            if (Chart?.Chart3DColumnRendererContainer != null)
            {
                foreach (Chart3DColumnRenderer renderer in Chart.Chart3DColumnRendererContainer.Renderers)
                {
                    renderer.FarSizes = new List<double>();
                    renderer.NearSizes = new List<double>();
                    renderer.ColumnLeftSizes = new List<double>();
                    renderer.ColumnRightSizes = new List<double>();
                    MeasureColumnDefinition(renderer, new Size(renderer.ComputedWidth, Chart.AvailableSize.Height));
                    if (bottomSize < Sum(renderer.NearSizes))
                    {
                        bottomSize = Sum(renderer.NearSizes);
                    }

                    if (topSize < Sum(renderer.FarSizes))
                    {
                        topSize = Sum(renderer.FarSizes);
                    }
                }
            }
        }

        /// <summary>
        /// Places every axis rectangle against rect. Vertical axes from the row renderers get a Y
        /// range spanning their rows and an X just outside rect's left or right edge. Horizontal
        /// axes from the column renderers get an X range spanning their columns and a Y just above
        /// or below rect. Axes stacked on the same side move outward by the sizes measured for the
        /// axes before them.
        /// </summary>
        private void CalculateAxisSize(Rect rect)
        {
            // The row container is handed rect before its renderers' ComputedHeight and
            // ComputedTop are read below.
            Chart?.Chart3DRowRendererContainer?.HandleChartSizeChange(rect);
            if (Chart?.Chart3DRowRendererContainer != null)
            {
                Chart3DAxis axis;
                for (int i = 0, len = Chart.Chart3DRowRendererContainer.Renderers.Count; i < len; i++)
                {
                    Chart3DRowRenderer? row = Chart.Chart3DRowRendererContainer.Renderers[i] as Chart3DRowRenderer;
                    double currentNear = 0;
                    double currentFar = 0;
                    // currentNear and currentFar count the non-opposed and opposed axes already
                    // placed in this row. They select how many measured sizes lie between rect and
                    // the current axis.
                    for (int j = 0, count = row.Axes.Count; j < count; j++)
                    {
                        axis = row.Axes[j];
                        double plot = axis.PlotOffset;
                        if (axis.Renderer != null)
                        {
                            // Height and Y are only rebuilt when Height is NaN, which RefreshAxis
                            // guarantees before the final placement.
                            if (double.IsNaN(axis.Renderer.Rect.Height))
                            {
                                axis.Renderer.Rect.Height = row.ComputedHeight;
                                double prevHeight = 0;
                                // With Span 1 this loop does not run. Larger spans add the heights
                                // of the following rows that exist; indexes past the end of the
                                // list are skipped.
                                for (int j1 = (i + 1), length = i + axis.Span; j1 < length; j1++)
                                {
                                    if (Chart.Chart3DRowRendererContainer.Renderers.Count > j1)
                                    {
                                        prevHeight += ((Chart3DRowRenderer?)Chart.Chart3DRowRendererContainer.Renderers[j1]).ComputedHeight;
                                    }
                                }

                                // The following rows are taken to lie above this one, since their
                                // heights are subtracted from ComputedTop. Example: ComputedTop
                                // 300, ComputedHeight 200, Span 2, next row height 150, PlotOffset
                                // 10, end offsets NaN. That gives Y = 300 - 150 + 10 = 160 and
                                // Height = 200 + 150 - 20 = 330.
                                axis.Renderer.Rect.Y = row.ComputedTop - prevHeight + (axis.PlotOffsetTop > 0 ? axis.PlotOffsetTop : plot);
                                axis.Renderer.Rect.Height = axis.Renderer.Rect.Height + prevHeight - GetAxisOffsetValue(axis.PlotOffsetTop, axis.PlotOffsetBottom, axis.PlotOffset);
                                axis.Renderer.Rect.Width = 0;
                            }

                            if (axis.IsAxisOpposedPosition)
                            {
                                double sum1 = rect.X + rect.Width;
                                // Sums the far sizes of the opposed axes placed earlier in this
                                // row, which assumes FarSizes holds at least that many entries.
                                // GetRange throws if the count exceeds the list length.
                                double intermediateFarSum = row.FarSizes?.GetRange(0, Convert.ToInt32(currentFar)).Sum() ?? 0;
                                double x1 = sum1 + intermediateFarSum;
                                // Keeps whichever X lies further right. A NaN X from RefreshAxis
                                // fails every comparison, so it is always replaced by x1.
                                axis.Renderer.Rect.X = axis.Renderer.Rect.X >= x1 ? axis.Renderer.Rect.X : x1;
                                currentFar++;
                            }
                            else
                            {
                                double difference = rect.X;
                                double intermediateNearSum = row.NearSizes?.GetRange(0, Convert.ToInt32(currentNear)).Sum() ?? 0;
                                // Example: rect.X 60 and NearSizes [40, 30]. The first left axis
                                // sits at 60 and the second at 60 - 40 = 20. The min below keeps
                                // an X that is already further left.
                                double x2 = difference - intermediateNearSum;
                                axis.Renderer.Rect.X = axis.Renderer.Rect.X <= x2 ? axis.Renderer.Rect.X : x2;
                                currentNear++;
                            }
                        }
                    }
                }
            }

            // The column container likewise receives rect before ComputedWidth and ComputedLeft
            // are read.
            Chart?.Chart3DColumnRendererContainer?.HandleChartSizeChange(rect);
            if (Chart?.Chart3DColumnRendererContainer != null)
            {
                Chart3DAxis axis;
                for (int i = 0, len = Chart.Chart3DColumnRendererContainer.Renderers.Count; i < len; i++)
                {
                    Chart3DColumnRenderer? column = Chart.Chart3DColumnRendererContainer.Renderers[i] as Chart3DColumnRenderer;
                    double currentNear = 0;
                    double currentFar = 0;
                    for (int j = 0, count = column.Axes.Count; j < count; j++)
                    {
                        axis = column.Axes[j];
                        double plot = axis.PlotOffset;
                        if (axis.Renderer != null)
                        {
                            if (double.IsNaN(axis.Renderer.Rect.Width))
                            {
                                double prevWidth = 0;
                                axis.Renderer.Rect.Width = 0;
                                // Unlike the row case, this sum starts at the axis's own column.
                                // With Span 2 over columns of width 300 and 250 it gives 550, and
                                // Width becomes 550 minus the end offsets.
                                for (int j1 = i, length = i + axis.Span; j1 < length; j1++)
                                {
                                    if (Chart.Chart3DColumnRendererContainer.Renderers.Count > j1)
                                    {
                                        prevWidth += ((Chart3DColumnRenderer?)Chart.Chart3DColumnRendererContainer.Renderers[j1]).ComputedWidth;
                                    }
                                }

                                axis.Renderer.Rect.X = column.ComputedLeft + (axis.PlotOffsetLeft > 0 ? axis.PlotOffsetLeft : plot);
                                axis.Renderer.Rect.Width = axis.Renderer.Rect.Width + prevWidth - GetAxisOffsetValue(axis.PlotOffsetLeft, axis.PlotOffsetRight, axis.PlotOffset);
                                axis.Renderer.Rect.Height = 0;
                            }

                            if (axis.IsAxisOpposedPosition)
                            {
                                // Opposed horizontal axes stack upward from rect's top edge: each
                                // one sits above rect.Y by the far sizes of the earlier opposed
                                // axes, and the min keeps any higher existing Y.
                                double difference = rect.Y;
                                double pre = column.FarSizes?.GetRange(0, Convert.ToInt32(currentFar)).Sum() ?? 0;
                                double y1 = difference - pre;
                                axis.Renderer.Rect.Y = axis.Renderer.Rect.Y <= y1 ? axis.Renderer.Rect.Y : y1;
                                currentFar++;
                            }
                            else
                            {
                                // Normal horizontal axes stack downward from rect's bottom edge.
                                // Example: bottom 500 and NearSizes [30, 25] put the second axis
                                // at Y 530.
                                double sum1 = rect.Y + rect.Height;
                                double pre = column.NearSizes?.GetRange(0, Convert.ToInt32(currentNear)).Sum() ?? 0;
                                double y1 = sum1 + pre;
                                axis.Renderer.Rect.Y = axis.Renderer.Rect.Y >= y1 ? axis.Renderer.Rect.Y : y1;
                                currentNear++;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets all four coordinates of every registered axis rectangle to NaN. The next
        /// CalculateAxisSize then rebuilds the span extents and replaces X and Y unconditionally
        /// instead of comparing them with earlier positions. Only axes added through AddAxis are
        /// reset.
        /// </summary>
        internal void RefreshAxis()
        {
            foreach (Chart3DAxis axis in Axes)
            {
                if (axis.Renderer != null)
                {
                    axis.Renderer.Rect = new Rect() { X = double.NaN, Y = double.NaN, Height = double.NaN, Width = double.NaN };
                }
            }
        }

        internal override void ClearAxes()
        {
        }

        /// <summary>
        /// Appends without any duplicate check, so an axis added twice appears twice in Axes.
        /// </summary>
        internal override void AddAxis(Chart3DAxis axis)
        {
            Axes.Add(axis);
        }

        internal override void RemoveAxis(Chart3DAxis axis)
        {
        }

        /// <summary>
        /// Sets SeriesClipRect, the plotting area that the grid, tick and label methods later draw
        /// against, and places the axes around it. Order matters: row axes are measured and removed
        /// from the width before column axes are measured, so the column pass sees the remaining
        /// horizontal space.
        /// </summary>
        internal override void ComputePlotAreaBounds(Rect rect)
        {
            // SeriesClipRect starts as a separate copy of rect, while initialClipRect starts as
            // rect itself.
            SeriesClipRect = new Rect() { X = rect.X, Y = rect.Y, Height = rect.Height, Width = rect.Width };
            initialClipRect = rect;
            // Zeroed because the measure methods only ever raise these totals.
            leftSize = rightSize = topSize = bottomSize = 0;
            MeasureRowAxis();
            initialClipRect = Chart3DHelper.SubtractThickness(initialClipRect, new Thickness(leftSize, rightSize, 0, 0));
            MeasureColumnAxis();
            initialClipRect = Chart3DHelper.SubtractThickness(initialClipRect, new Thickness(0, 0, topSize, bottomSize));
            // Gives the axes provisional positions against the first-pass area. The second pass
            // then measures every row and column again from scratch, starting from the untouched
            // copy in SeriesClipRect.
            CalculateAxisSize(initialClipRect);
            leftSize = rightSize = topSize = bottomSize = 0;
            MeasureRowAxis();
            SeriesClipRect = Chart3DHelper.SubtractThickness(SeriesClipRect, new Thickness(leftSize, rightSize, 0, 0));
            MeasureColumnAxis();
            SeriesClipRect = Chart3DHelper.SubtractThickness(SeriesClipRect, new Thickness(0, 0, topSize, bottomSize));
            // Clears the provisional rectangles so the final placement is not bounded by the first
            // pass's min/max comparisons or its span extents.
            RefreshAxis();
            CalculateAxisSize(SeriesClipRect);
        }

        /// <summary>
        /// A null renderer draws nothing.
        /// </summary>
        internal override void AxisRenderingCalculation(Chart3DAxisRenderer renderer)
        {
            if (renderer == null)
            {
                return;
            }

            CalculateAxisGridLines3D(renderer);
        }

        /// <summary>
        /// Grid lines are drawn whenever MajorGridLines.Width is positive, even for an axis that is
        /// not visible. Tick lines, labels and the title require both Visible and
        /// InternalVisibility.
        /// </summary>
        internal void CalculateAxisGridLines3D(Chart3DAxisRenderer renderer)
        {
            Chart3DAxis? axis = renderer.Axis;
            int labelsCount = renderer.VisibleLabels.Count;
            bool opposedPosition = axis?.OpposedPosition == true || axis?.IsAxisOpposedPosition == true;
            Orientation orientation = renderer.Orientation;
            // For a category axis with labels placed between ticks, every line and tick shifts
            // back by half a step and one extra position is added. Example: labels 0, 1, 2 with
            // interval 1 give positions -0.5, 0.5, 1.5 and 2.5, where the last is built from the
            // previous label plus the interval.
            double ticksbwtLabel = axis?.ValueType == ValueType.Category && axis?.LabelPlacement == Common.Enums.LabelPlacement.BetweenTicks ? 0.5 : 0;
            labelsCount = labelsCount + ((axis?.ValueType == ValueType.Category && (labelsCount > 0) && (axis?.LabelPlacement == Common.Enums.LabelPlacement.BetweenTicks)) ? 1 : 0);
            // A missing SeriesClipRect falls back to an empty rectangle at the origin.
            Rect areaBounds = SeriesClipRect ?? new Rect(0, 0, 0, 0);
            if ((axis?.MajorGridLines.Width > 0) == true)
            {
                if (orientation == Orientation.Horizontal)
                {
                    CalculateXAxisGridLines3D(renderer, areaBounds, opposedPosition, labelsCount, ticksbwtLabel);
                }
                else
                {
                    CalculateYAxisGridLines3D(renderer, areaBounds, opposedPosition, labelsCount, ticksbwtLabel);
                }
            }

            if ((axis?.Visible == true) && (axis?.InternalVisibility == true))
            {
                if (axis?.MajorTickLines?.Width > 0)
                {
                    CalculateAxisMajorTickLines3D(renderer, areaBounds, labelsCount, ticksbwtLabel, axis.MajorTickLines.Height, axis.MajorTickLines.Width, renderer.Index);
                }

                CalculateAxisLabels3D(renderer, areaBounds, labelsCount, renderer.Index);
                CalculateAxisTitle3D(renderer, opposedPosition, renderer.Index);
            }
        }

        /// <summary>
        /// For each label position this draws a vertical line across the plot area at the chart's
        /// depth. It also draws a matching line turned into the depth direction at the axis side of
        /// the area, and optional minor lines up to the next label.
        /// </summary>
        internal void CalculateXAxisGridLines3D(Chart3DAxisRenderer renderer, Rect areaBounds, bool opposedPosition, int labelsCount, double ticksbwtLabel)
        {
            Chart3DAxis? axis = renderer.Axis;
            double x = 0;
            double x1; // Stores the Axis Line X1 value
            double y1; // Stores the Axis Line Y1 value
            double y2; // Stores the Axis Line Y2 value
            for (int i = 0; i < labelsCount; i++)
            {
                double j;
                if (axis?.ValueType != ValueType.DateTimeCategory)
                {
                    // An index beyond the visible labels, which exists only for the extra
                    // between-ticks position, is derived from the previous label plus
                    // VisibleInterval.
                    j = i < renderer.VisibleLabels.Count && renderer.VisibleLabels[i] != null ? renderer.VisibleLabels[i].Value - ticksbwtLabel : renderer.VisibleLabels[i - 1].Value + renderer.VisibleInterval - ticksbwtLabel;
                }
                else
                {
                    // For DateTimeCategory, a NaN or zero label value is replaced by
                    // VisibleRange.End. labelsCount is never raised for this value type, so the
                    // index stays inside the label list.
                    j = !double.IsNaN(renderer.VisibleLabels[i].Value) && renderer.VisibleLabels[i].Value != 0 ? renderer.VisibleLabels[i].Value - ticksbwtLabel : renderer.VisibleRange.End;
                }

                double val = Chart3DHelper.ValueToCoefficient3D(j, renderer);
                val = double.IsNaN(val) ? 0 : val;
                // Example: Rect.Width 600, coefficient 0.25, area X 60 and PlotOffset 0 give x =
                // 150 + 60 = 210. A NaN coefficient is treated as 0, which puts the line at the
                // area's left edge.
                x1 = x = Math.Round(renderer.Rect.Width * val) + areaBounds.X + (axis?.PlotOffset ?? 0);
                y1 = areaBounds.Y;
                y2 = areaBounds.Y + areaBounds.Height;
                // Depth 100 gives 98. A chart with depth 2 or less, or no chart, uses 1.
                double depth = Chart?.Depth > 2 ? Chart.Depth - 2 : 1;
                // The fixed coordinate for the depth-direction line: the bottom of the area for a
                // normal axis and the top for an opposed one.
                double theta = areaBounds.Y + (!opposedPosition ? areaBounds.Height : 0);
                Chart3DTickElement tickElement = new()
                {
                    Opacity = 1,
                    Width = axis?.MajorGridLines.Width ?? 0,
                    Stroke = axis?.MajorGridLines.Color ?? Chart?.Chart3DThemeStyle?.MajorGridLine ?? string.Empty,
                    Child = Chart?.Element ?? default(Microsoft.AspNetCore.Components.ElementReference),
                    Tag = "line",
                    Id = string.Empty,
                };
                // The id ends with the rounded x position, so it depends on where the line falls,
                // not on the label index.
                tickElement.Id = Chart?.ID + "-" + renderer.Index.ToString() + "-grid-lines-" + x.ToString();
                if (Chart?.Chart3DPolygonRenderer != null)
                {
                    Chart.Chart3DGraphicsRenderer?.AddVisual(Chart.Chart3DPolygonRenderer.CreateLine(tickElement, x1, y1, x, y2, depth), Chart);
                }

                Chart3DTickElement tickElementParallel = new()
                {
                    Opacity = tickElement.Opacity,
                    Width = tickElement.Width,
                    Stroke = tickElement.Stroke,
                    Child = tickElement.Child,
                    Tag = tickElement.Tag,
                    Id = string.Empty,
                };
                tickElementParallel.Id = Chart?.ID + "-" + renderer.Index.ToString() + "-parallel-grid-lines-" + x.ToString();
                // Runs from 0 to -depth at x with theta as its fixed coordinate, and is passed
                // through Tilt(π/2) before being added when a matrix renderer exists.
                Chart3DPolygon? line = Chart?.Chart3DPolygonRenderer?.CreateLine(tickElementParallel, x, 0, x, -depth, theta);
                if (Chart?.Chart3DMatrixRenderer != null)
                {
                    Chart?.Chart3DPolygonRenderer?.Transform(Chart!.Chart3DMatrixRenderer.Tilt(Math.PI / 2), line);
                }

                Chart?.Chart3DGraphicsRenderer?.AddVisual(line, Chart!);
                // Minor lines fill only the gaps between consecutive positions, so none follow the
                // last one.
                if (axis?.MinorGridLines.Width > 0 && axis.MinorTicksPerInterval > 0 && i < labelsCount - 1)
                {
                    CalculateXAxisMinorGridLines(renderer, areaBounds, i, depth, theta);
                }
            }

            return;
        }

        /// <summary>
        /// Draws MinorTicksPerInterval evenly spaced minor lines after label i. Each gets a front
        /// line and a depth-direction line, as the major lines do. Example: VisibleInterval 10 and
        /// 4 minor ticks give a step of 2, placing lines at the label value plus 2, 4, 6 and 8.
        /// </summary>
        internal void CalculateXAxisMinorGridLines(Chart3DAxisRenderer renderer, Rect areaBounds, int i, double depth, double bottom)
        {
            Chart3DAxis? axis = renderer.Axis;
            double interval = (double)renderer.VisibleInterval / ((double)(axis?.MinorTicksPerInterval ?? 0) + 1);
            for (int j = 0; j < axis?.MinorTicksPerInterval; j++)
            {
                double val = Chart3DHelper.ValueToCoefficient3D(renderer.VisibleLabels[i].Value + (interval * (j + 1)), renderer);
                val = double.IsNaN(val) ? 0 : val;
                // Scales by the area width rather than the axis rectangle width, and adds no
                // PlotOffset.
                double x1 = Math.Round(areaBounds.Width * val) + areaBounds.X;
                double y1 = areaBounds.Y;
                double y2 = areaBounds.Y + areaBounds.Height;
                Chart3DTickElement lineElement = new()
                {
                    Opacity = 0.6,
                    Width = axis.MinorGridLines.Width,
                    Stroke = axis.MinorGridLines.Color ?? Chart?.Chart3DThemeStyle?.MinorGridLine,
                    Child = Chart?.Element ?? default(Microsoft.AspNetCore.Components.ElementReference),
                    Tag = "line",
                    Id = string.Empty,
                };
                lineElement.Id = Chart?.ID + "-" + renderer.Index.ToString() + "-minor-grid-lines-" + i.ToString() + "-" + j.ToString();
                if (Chart?.Chart3DPolygonRenderer != null)
                {
                    Chart.Chart3DGraphicsRenderer?.AddVisual(Chart.Chart3DPolygonRenderer.CreateLine(lineElement, x1, y1, x1, y2, depth), Chart);
                }

                Chart3DTickElement lineElementParallel = new()
                {
                    Opacity = lineElement.Opacity,
                    Width = lineElement.Width,
                    Stroke = lineElement.Stroke,
                    Child = lineElement.Child,
                    Tag = lineElement.Tag,
                    Id = string.Empty,
                };
                lineElementParallel.Id = Chart?.ID + "-" + renderer.Index.ToString() + "-parallel-minor-grid-lines-" + i.ToString();
                Chart3DPolygon? line = Chart?.Chart3DPolygonRenderer?.CreateLine(lineElementParallel, x1, 0, x1, -depth, bottom);
                if (Chart?.Chart3DMatrixRenderer != null)
                {
                    Chart?.Chart3DPolygonRenderer?.Transform(Chart!.Chart3DMatrixRenderer.Tilt(Math.PI / 2), line);
                }

                Chart?.Chart3DGraphicsRenderer?.AddVisual(line, Chart!);
            }

            return;
        }

        /// <summary>
        /// The vertical-axis counterpart of CalculateXAxisGridLines3D. Each position gets a
        /// horizontal line across the area at the chart's depth and a line along the depth
        /// direction at the axis's side wall, followed by optional minor lines.
        /// </summary>
        internal void CalculateYAxisGridLines3D(Chart3DAxisRenderer renderer, Rect areaBounds, bool opposedPosition, int labelsCount, double ticksbwtLabel)
        {
            Chart3DAxis? axis = renderer.Axis;
            double y = 0;
            double x1; // Stores the Axis Line X1 value
            double y1; // Stores the Axis Line Y1 value
            double x2; // Stores the Axis Line X2 value
            for (int i = 0; i < labelsCount; i++)
            {
                double j;
                // Normalises the position directly as (value - Start) / Delta instead of going
                // through ValueToCoefficient3D.
                j = ((i < renderer.VisibleLabels.Count && renderer.VisibleLabels[i] != null ? renderer.VisibleLabels[i].Value - ticksbwtLabel : renderer.VisibleLabels[i - 1].Value + renderer.VisibleInterval - ticksbwtLabel) - renderer.VisibleRange.Start) / renderer.VisibleRange.Delta;
                x1 = areaBounds.X;
                // Measured down from the top of the axis rectangle. Example: Height 400, j 0.25
                // and Rect.Y 40 give round(300) + 0.5 + 40 = 340.5.
                y = Math.Round(renderer.Rect.Height * (1 - j)) + 0.5;
                y = y + renderer.Rect.Y;
                y1 = y;
                x2 = x1 + areaBounds.Width;
                double depth = Chart?.Depth > 2 ? Chart.Depth - 2 : 1;
                Chart3DTickElement tickElement = new()
                {
                    Opacity = 1,
                    Width = axis?.MajorGridLines.Width ?? 0,
                    Stroke = axis?.MajorGridLines.Color ?? Chart?.Chart3DThemeStyle?.MajorGridLine,
                    AxisName = axis?.Name ?? string.Empty,
                    Child = Chart?.Element ?? default(Microsoft.AspNetCore.Components.ElementReference),
                    Tag = "line",
                    Id = string.Empty,
                };
                tickElement.Id = Chart?.ID + "-" + renderer.Index.ToString() + "-grid-lines-" + i.ToString();
                if (Chart?.Chart3DPolygonRenderer != null)
                {
                    Chart.Chart3DGraphicsRenderer?.AddVisual(Chart.Chart3DPolygonRenderer.CreateLine(tickElement, x1, y, x2, y1, depth), Chart);
                }

                // The side-wall coordinate: the area's left edge for a normal axis and one pixel
                // past its right edge for an opposed axis.
                double theta = areaBounds.X + (opposedPosition ? areaBounds.Width + 1 : 0);
                Chart3DTickElement tickElementParallel = new()
                {
                    Opacity = tickElement.Opacity,
                    Width = tickElement.Width,
                    Stroke = tickElement.Stroke,
                    Child = tickElement.Child,
                    Tag = tickElement.Tag,
                    Id = string.Empty,
                };
                tickElementParallel.Id = Chart?.ID + "-" + renderer.Index.ToString() + "-parallel-grid-lines-" + i.ToString();
                // Runs from -depth to 0 at height y1 and is turned by -π/2. Unlike the X-axis
                // case, this line is added only when a matrix renderer exists.
                Chart3DPolygon? line = Chart?.Chart3DPolygonRenderer?.CreateLine(tickElementParallel, -depth, y1, 0, y1, theta);
                if (Chart?.Chart3DMatrixRenderer != null)
                {
                    Chart?.Chart3DPolygonRenderer?.Transform(Chart!.Chart3DMatrixRenderer.Turn(-Math.PI / 2), line);
                    Chart?.Chart3DGraphicsRenderer?.AddVisual(line, Chart!);
                }

                if (axis?.MinorGridLines.Width > 0 && axis.MinorTicksPerInterval > 0 && i < labelsCount - 1)
                {
                    CalculateYAxisMinorGridLines(renderer, areaBounds, i, depth, theta);
                }
            }
        }

        /// <summary>
        /// Minor lines between label i and the next, spaced VisibleInterval /
        /// (MinorTicksPerInterval + 1) apart. Positions come from ValueToCoefficient3D scaled by
        /// the axis rectangle height. depthD is the side-wall coordinate computed by the caller.
        /// </summary>
        internal void CalculateYAxisMinorGridLines(Chart3DAxisRenderer renderer, Rect areaBounds, int i, double depth, double depthD)
        {
            Chart3DAxis? axis = renderer.Axis;
            double interval = (double)renderer.VisibleInterval / ((axis?.MinorTicksPerInterval ?? 0) + 1);
            for (int j = 0; j < axis?.MinorTicksPerInterval; j++)
            {
                double val = Chart3DHelper.ValueToCoefficient3D(renderer.VisibleLabels[i].Value + (interval * (j + 1)), renderer);
                val = double.IsNaN(val) ? 0 : val;
                double x1 = areaBounds.X;
                double y = Math.Round(renderer.Rect.Height * (1 - val)) + 0.5;
                y = y + renderer.Rect.Y;
                double y1 = y;
                double x2 = x1 + areaBounds.Width;
                Chart3DTickElement lineElement = new()
                {
                    Opacity = 0.6,
                    Width = axis.MinorGridLines.Width,
                    Stroke = axis.MinorGridLines.Color ?? Chart?.Chart3DThemeStyle?.MinorGridLine,
                    Child = Chart?.Element ?? default(Microsoft.AspNetCore.Components.ElementReference),
                    Tag = "line",
                    Id = string.Empty,
                };
                lineElement.Id = Chart?.ID + "-" + renderer.Index.ToString() + "-minor-grid-lines-" + i.ToString() + "-" + j.ToString();
                if (Chart?.Chart3DPolygonRenderer != null)
                {
                    Chart.Chart3DGraphicsRenderer?.AddVisual(Chart.Chart3DPolygonRenderer.CreateLine(lineElement, x1, y, x2, y1, depth), Chart);
                }

                Chart3DTickElement lineElementParallel = new()
                {
                    Opacity = lineElement.Opacity,
                    Width = lineElement.Width,
                    Stroke = lineElement.Stroke,
                    Child = lineElement.Child,
                    Tag = lineElement.Tag,
                    Id = string.Empty,
                };
                lineElementParallel.Id = Chart?.ID + "-" + renderer.Index.ToString() + "-parallel-minor-grid-lines-" + i.ToString();
                Chart3DPolygon? line = Chart?.Chart3DPolygonRenderer?.CreateLine(lineElementParallel, -depth, y1, 0, y1, depthD);
                if (Chart?.Chart3DMatrixRenderer != null)
                {
                    Chart?.Chart3DPolygonRenderer?.Transform(Chart!.Chart3DMatrixRenderer.Turn(-Math.PI / 2), line);
                    Chart?.Chart3DGraphicsRenderer?.AddVisual(line, Chart!);
                }
            }
        }

        /// <summary>
        /// Turns one axis coordinate into a tick segment at the wall edge. For a horizontal axis,
        /// x1 is the position and the tick is vertical. For a vertical axis, y1 is the position and
        /// the tick is horizontal. The other incoming coordinates are overwritten, and a missing
        /// chart counts WallSize as 0.
        /// </summary>
        private Chart3DTickPosition CalculatePosition3D(Chart3DAxis axis, double tickSize, Rect areaBounds, double x1, double y1, double x2, double y2)
        {
            bool opposedPosition = axis.OpposedPosition || axis.IsAxisOpposedPosition;
            double yAxisLocation = areaBounds.X + (opposedPosition ? areaBounds.Width : 0);
            double xAxisLocation = areaBounds.Y + (!opposedPosition ? areaBounds.Height : 0);
            if (axis.Renderer?.Orientation == Orientation.Horizontal)
            {
                y1 = 0;
                y2 = opposedPosition ? tickSize : y1 + tickSize;
                // Example for a normal horizontal axis: area bottom 500, WallSize 4 and tickSize 6
                // give value 501, so the tick runs from 501 to 507. An opposed axis runs from top
                // - 4 - 6 up to top - 4.
                double value = opposedPosition ? xAxisLocation - (Chart?.WallSize ?? 0) - tickSize : xAxisLocation + (Chart?.WallSize ?? 0) - (tickSize / 2);
                y1 += value;
                y2 += value;
                x1 = x2 = x1;
            }
            else
            {
                x1 = 0;
                x2 = opposedPosition ? x1 + tickSize : tickSize;
                // A normal vertical tick ends WallSize short of the area's left edge. An opposed
                // one starts WallSize past its right edge and extends outward by tickSize.
                double value = opposedPosition ? yAxisLocation + (Chart?.WallSize ?? 0) : yAxisLocation - (Chart?.WallSize ?? 0) - tickSize;
                x1 += value;
                x2 += value;
                y1 = y2 = y1;
            }

            return new Chart3DTickPosition() { X1 = x1, Y1 = y1, X2 = x2, Y2 = y2 };
        }

        /// <summary>
        /// Draws one major tick per label position in the front plane (depth 0). It uses the same
        /// half-step shift as the grid lines, and adds minor ticks between consecutive positions.
        /// size is the tick length that CalculatePosition3D receives.
        /// </summary>
        internal void CalculateAxisMajorTickLines3D(Chart3DAxisRenderer renderer, Rect areaBounds, int labelsCount, double ticksbtwLabel, double size, double width, int index)
        {
            Chart3DAxis? axis = renderer.Axis;
            double x;
            for (int i = 0; i < labelsCount; i++)
            {
                if (axis?.ValueType != ValueType.DateTimeCategory)
                {
                    x = i < renderer.VisibleLabels.Count && renderer.VisibleLabels[i] != null ? renderer.VisibleLabels[i].Value - ticksbtwLabel : renderer.VisibleLabels[i - 1].Value + renderer.VisibleInterval - ticksbtwLabel;
                }
                else
                {
                    x = i < renderer.VisibleLabels.Count && renderer.VisibleLabels[i] != null ? renderer.VisibleLabels[i].Value - ticksbtwLabel : renderer.VisibleRange.End;
                }

                double x1 = 0;
                double wx1 = 0;
                double x2 = 0;
                double wx2 = 0;
                // A NaN from a zero Delta is treated as 0.
                double x3 = (x - renderer.VisibleRange.Start) / renderer.VisibleRange.Delta;
                x3 = double.IsNaN(x3) ? 0 : x3;
                if (renderer.Orientation == Orientation.Horizontal)
                {
                    wx2 = x1 = Math.Round(renderer.Rect.Width * x3) + areaBounds.X + (axis?.PlotOffset ?? 0);
                }
                else
                {
                    x2 = wx1 = Math.Round((axis?.PlotOffset ?? 0) + (renderer.Rect.Height * (1 - x3))) + renderer.Rect.Y;
                }

                // The call maps its arguments so that a horizontal axis delivers its position as
                // x1 and a vertical axis delivers it as y1, matching CalculatePosition3D's
                // parameters.
                Chart3DTickPosition position = CalculatePosition3D(axis!, size, areaBounds, x1, x2, wx2, wx1);
                Chart3DTickElement tickElement = new()
                {
                    Width = axis?.MajorTickLines.Width ?? 0,
                    Opacity = 1,
                    Stroke = axis?.MajorTickLines.Color ?? Chart?.Chart3DThemeStyle?.MajorTickLine,
                    Child = Chart?.Element ?? default(Microsoft.AspNetCore.Components.ElementReference),
                    Tag = "line",
                    Id = string.Empty,
                };
                tickElement.Id = Chart?.ID + "-" + renderer.Index.ToString() + "-major-tick-lines-" + i.ToString();
                if (Chart?.Chart3DPolygonRenderer != null)
                {
                    Chart.Chart3DGraphicsRenderer?.AddVisual(Chart.Chart3DPolygonRenderer.CreateLine(tickElement, position.X1, position.Y1, position.X2, position.Y2, 0), Chart);
                }

                if (axis?.MinorTickLines.Width > 0 && axis.MinorTicksPerInterval > 0 && i < labelsCount - 1)
                {
                    CalculateAxisMinorTickLines3D(renderer, areaBounds, size, i);
                }
            }
        }

        /// <summary>
        /// Draws MinorTicksPerInterval minor ticks after label i at 0.6 opacity. Positions come
        /// from ValueToCoefficient3D scaled by the area's width or height, plus PlotOffset. Only
        /// the coordinate for the renderer's orientation is updated, and the others stay 0.
        /// </summary>
        internal void CalculateAxisMinorTickLines3D(Chart3DAxisRenderer renderer, Rect areaBounds, double size, int i)
        {
            var axis = renderer.Axis;
            var interval = renderer.VisibleInterval / ((axis?.MinorTicksPerInterval ?? 0) + 1);
            double val;
            double x1 = 0;
            double wx1 = 0;
            double x2 = 0;
            double wx2 = 0;
            for (int j = 0; j < axis?.MinorTicksPerInterval; j++)
            {
                val = Chart3DHelper.ValueToCoefficient3D(renderer.VisibleLabels[i].Value + (interval * (j + 1)), renderer);
                val = double.IsNaN(val) ? 0 : val;
                if (renderer.Orientation == Orientation.Horizontal)
                {
                    wx2 = x1 = Math.Round(axis.PlotOffset + (areaBounds.Width * val) + areaBounds.X);
                }
                else
                {
                    x2 = wx1 = Math.Round(axis.PlotOffset + (areaBounds.Height * (1 - val)) + renderer.Rect.Y);
                }

                Chart3DTickPosition position = CalculatePosition3D(axis, size, areaBounds, x1, x2, wx2, wx1);
                Chart3DTickElement tickElement = new()
                {
                    Width = axis.MinorTickLines.Width,
                    Opacity = 0.6,
                    Stroke = axis.MinorTickLines.Color ?? Chart?.Chart3DThemeStyle?.MinorTickLine ?? string.Empty,
                    Child = Chart?.Element ?? default(Microsoft.AspNetCore.Components.ElementReference),
                    Tag = "line",
                    Id = string.Empty,
                };
                tickElement.Id = Chart?.ID + "-" + renderer.Index.ToString() + "-minor-tick-lines-" + i.ToString() + j.ToString();
                Chart?.Chart3DGraphicsRenderer?.AddVisual(Chart.Chart3DPolygonRenderer?.CreateLine(tickElement, position.X1, position.Y1, position.X2, position.Y2, 0)!, Chart!);
            }
        }

        /// <summary>
        /// Places and draws each non-empty label. Horizontal labels are centred on their tick below
        /// the area, or above it when opposed. Vertical labels go beside the area, anchored towards
        /// it. Edge handling and the intersect action can shift, trim, rotate, stack or hide a
        /// label.
        /// </summary>
        internal void CalculateAxisLabels3D(Chart3DAxisRenderer renderer, Rect areaBounds, int labelsCount, int index)
        {
            Chart3DAxis axis = renderer.Axis!;
            List<Chart3DLabelRect> labelRects = new();
            bool opposedPosition = axis != null && (axis.OpposedPosition || axis.IsAxisOpposedPosition);
            // The margin is 5 when the renderer has a positive rotation angle and 10 otherwise,
            // including when the angle is NaN.
            int applyMargin = !double.IsNaN(renderer.Angle) && renderer.Angle > 0 ? 5 : 10;
            double yAxisLocation = areaBounds.X + (opposedPosition ? areaBounds.Width : 0);
            double xAxisLocation = areaBounds.Y + (!opposedPosition ? areaBounds.Height : 0);
            ChartFontOptions fontOptions = axis?.LabelStyle.GetChartFontOptions(Chart?.Chart3DThemeStyle) ?? null!;
            for (int i = 0; i < labelsCount; i++)
            {
                Chart3DVisibleLabels currentLabel = i < renderer.VisibleLabels.Count ? renderer.VisibleLabels[i] : null!;
                if (currentLabel != null && !string.IsNullOrEmpty(currentLabel.Text))
                {
                    double x1 = 0;
                    double y1 = 0;
                    string anchor;
                    Size size = Chart3DHelper.MeasureText(currentLabel.Text, fontOptions);
                    double pointX = currentLabel.Value;
                    double value = (pointX - renderer.VisibleRange.Start) / renderer.VisibleRange.Delta;
                    // An axis with IsInversed or IsAxisInverse mirrors the position, so value 0.2
                    // becomes 0.8.
                    value = axis != null && (axis.IsInversed || axis.IsAxisInverse) ? 1 - value : value;
                    value = double.IsNaN(value) ? 0 : value;
                    if (renderer.Orientation == Orientation.Horizontal)
                    {
                        x1 = Math.Round((renderer.Rect.Width * value)) + areaBounds.X + (axis?.PlotOffset ?? 0);
                        // Example for a normal axis: area bottom 500, WallSize 2, tick height 5,
                        // margin 10 and LabelPadding 5 give y1 = 522. An opposed axis goes above
                        // the top edge and uses only half the margin.
                        y1 = opposedPosition ? xAxisLocation - (Chart?.WallSize ?? 2) - (axis?.MajorTickLines.Height ?? 5) - (axis?.LabelPadding ?? 5) - (applyMargin / 2) : xAxisLocation + (Chart?.WallSize ?? 2) + (axis?.MajorTickLines.Height ?? 5) + applyMargin + (axis?.LabelPadding ?? 5);
                        anchor = "middle";
                    }
                    else
                    {
                        // A quarter of the text height is added so the text sits on its tick
                        // instead of hanging below it.
                        y1 = Math.Round((axis?.PlotOffset ?? 0) + renderer.Rect.Y + (size.Height / 4) + (renderer.Rect.Height * (1 - value)));
                        double margin;
                        // Labels rotated by a quarter or three-quarter turn get twice the margin.
                        if (axis?.LabelRotationAngle == 90 || axis?.LabelRotationAngle == -90 || axis?.LabelRotationAngle == 270 || axis?.LabelRotationAngle == -270)
                        {
                            margin = applyMargin * 2;
                        }
                        else
                        {
                            margin = applyMargin;
                        }

                        x1 = opposedPosition ? renderer.Rect.X + (axis?.MajorTickLines.Height ?? 5) + margin + (axis?.LabelPadding ?? 5) : yAxisLocation - (Chart?.WallSize ?? 2) - (axis?.MajorTickLines.Height ?? 5) - margin + (axis?.LabelPadding ?? 5);
                        // Opposed labels anchor at their start and normal labels at their end, so
                        // the text grows away from the area. Right-to-left mode swaps the two.
                        anchor = opposedPosition ? Chart?.SyncfusionService.options.EnableRtl == true ? "end" : "start" : Chart?.SyncfusionService.options.EnableRtl == true ? "start" : "end";
                    }

                    Chart3DLabelRect currentRect = new() { X = x1, Y = y1, Size = size };
                    labelRects.Add(currentRect);
                    // The trim width is an even share of the axis width less 5. Example: width 600
                    // with 6 labels gives 95.
                    double availableSpace = renderer.Rect.Width / renderer.VisibleLabels.Count - 5;
                    Chart3DLabelRect rect = labelRects[i];
                    // This applies only to the first label overhanging the axis's left end or the
                    // last label overhanging its right end.
                    if ((rect.X - (rect.Size.Width / 2) < renderer.Rect.X && i == 0) || (rect.X + (rect.Size.Width / 2) > renderer.Rect.X + renderer.Rect.Width && i == (renderer.VisibleLabels.Count - 1)))
                    {
                        if (axis?.LabelIntersectAction != LabelIntersectAction.Trim && axis != null)
                        {
                            LabelIntersectAction action = axis.LabelIntersectAction;
                            // Only intersect actions whose name contains "wrap" react here. Hide
                            // drops the label. Shift sets x1 and the stored rectangle half the label
                            // width inside the end it overhangs: Rect.X for the first label, Rect.X
                            // plus Rect.Width for the last.
                            if (action.ToString().Contains("wrap", StringComparison.OrdinalIgnoreCase))
                            {
                                if (axis.EdgeLabelPlacement == EdgeLabelPlacement.Hide)
                                {
                                    continue;
                                }
                                else if (axis.EdgeLabelPlacement == EdgeLabelPlacement.Shift)
                                {
                                    x1 = i == 0 ? (renderer.Rect.X + (rect.Size.Width / 2)) : (i == renderer.VisibleLabels.Count - 1) ? (renderer.Rect.X + renderer.Rect.Width - (rect.Size.Width / 2)) : x1;
                                    rect.X = x1;
                                }
                            }
                        }
                    }

                    // A nonzero rotation angle wins over every intersect action and lowers the
                    // label by half its rotated height. The branches below therefore run only when
                    // the angle is 0.
                    if (renderer.Orientation == Orientation.Horizontal && (axis == null || axis.LabelRotationAngle != 0))
                    {
                        double angle1 = axis?.LabelRotationAngle ?? 0;
                        Size tempSize = Chart3DHelper.RotateTextSize(fontOptions, currentLabel.Text, angle1);
                        y1 += tempSize.Height / 2;
                    }
                    else if (renderer.Orientation == Orientation.Horizontal && axis.LabelIntersectAction == LabelIntersectAction.Trim)
                    {
                        // Trimming rewrites the label object's own Text, so the shortened text
                        // stays on the visible label after this call.
                        currentLabel.Text = Chart3DHelper.TextTrim(availableSpace, currentLabel.Text, fontOptions);
                    }
                    else if (renderer.Orientation == Orientation.Horizontal)
                    {
                        if (!double.IsNaN(renderer.Angle) && (axis.LabelIntersectAction == LabelIntersectAction.Rotate45 || axis.LabelIntersectAction == LabelIntersectAction.Rotate90))
                        {
                            Size tempSize = Chart3DHelper.RotateTextSize(fontOptions, currentLabel.Text, renderer.Angle);
                            y1 += tempSize.Height / 2;
                        }
                        else if (axis.LabelIntersectAction == LabelIntersectAction.MultipleRows)
                        {
                            double x2 = rect.X;
                            x2 -= size.Width / 2;
                            MultipleRows(i, x2, currentLabel, axis, fontOptions);
                            // The row index from MultipleRows lowers the label by whole text rows.
                            // Example: text height 14 and Index 2 add 2 × 19 = 38.
                            y1 = currentLabel.Index != 0 ? y1 + (currentLabel.Index * (size.Height + 5)) : y1;
                        }
                        else if (axis.LabelIntersectAction == LabelIntersectAction.Hide)
                        {
                            // The comparison covers every earlier rectangle, including rectangles
                            // of labels that were themselves hidden, because each rectangle is
                            // stored before any continue.
                            bool intersect = false;
                            for (int j = 0; j < i; j++)
                            {
                                Chart3DLabelRect prev = labelRects[j];
                                if (prev.X + (prev.Size.Width / 2) >= rect.X - (rect.Size.Width / 2))
                                {
                                    intersect = true;
                                    break;
                                }
                            }

                            if (intersect)
                            {
                                continue;
                            }
                        }
                    }

                    Chart3DLabelElement labelElement = new()
                    {
                        Width = size.Width,
                        Height = size.Height,
                        Label = currentLabel,
                        TextAnchor = anchor,
                        Tag = "text",
                        Font = currentLabel.LabelStyle,
                        Id = Chart?.ID + "-" + index.ToString() + "-axis-label-" + i.ToString(),
                        Child = Chart?.Element ?? default(Microsoft.AspNetCore.Components.ElementReference),
                        Angle = renderer.Angle,
                    };
                    // An empty color or font family is filled from the theme. The filled values
                    // are written into the label's own style object.
                    labelElement.Font.Color = string.IsNullOrEmpty(labelElement.Font.Color) ? Chart?.Chart3DThemeStyle?.AxisLabel ?? string.Empty : labelElement.Font.Color;
                    labelElement.Font.FontFamily = string.IsNullOrEmpty(labelElement.Font.FontFamily) ? Chart?.Chart3DThemeStyle?.AxisLabelFontFamily ?? string.Empty : labelElement.Font.FontFamily;
                    // Labels are placed in the front plane at (x1, y1, 0).
                    Chart?.Chart3DGraphicsRenderer?.AddVisual(Chart.Chart3DPolygonRenderer?.CreateTextElement(Chart.Chart3DVectorRenderer?.Vector(x1, y1, 0), labelElement, 10, 10), Chart);
                }
            }
        }

        /// <summary>
        /// Chooses a row for currentLabel by walking the earlier labels from nearest to first. Each
        /// earlier label's position comes from its index j, converted with ValueToCoefficient3D. An
        /// overlapping label pushes the current row to one past that label's row and records that
        /// row as used. A non-overlapping label hands over its row unless that row is already
        /// recorded. Example: labels 0 and 1 in row 0, with only label 1 overlapping, leave the
        /// current label in row 1.
        /// </summary>
        private static void MultipleRows(int length, double currentX, Chart3DVisibleLabels currentLabel, Chart3DAxis axis, ChartFontOptions fontOptions)
        {
            Chart3DVisibleLabels label;
            Size measure;
            double previousX;
            List<double> visitedIndexes = new();
            for (int j = (length - 1); j >= 0; j--)
            {
                label = axis.Renderer?.VisibleLabels[j]!;
                measure = Chart3DHelper.MeasureText(label.Text!, fontOptions);
                previousX = Chart3DHelper.ValueToCoefficient3D(j, axis.Renderer!) * axis.Renderer!.Rect.Width + axis.Renderer.Rect.X;
                if (currentX < (previousX + measure.Width))
                {
                    label.Index = label.Index != 0 ? label.Index : 0;
                    visitedIndexes.Add(label.Index);
                    currentLabel.Index = currentLabel.Index > label.Index ? currentLabel.Index : (label.Index + 1);
                }
                else
                {
                    currentLabel.Index = visitedIndexes.IndexOf(label.Index) > -1 ? currentLabel.Index : label.Index;
                }
            }
        }

        /// <summary>
        /// Draws the axis title when one is set. Before either branch runs, the chart's 3D
        /// transform is reset to a flat view: no rotation or tilt, depth 100, a 90-degree
        /// perspective angle, and the chart's available size as the viewing area.
        /// </summary>
        internal void CalculateAxisTitle3D(Chart3DAxisRenderer renderer, bool opposedPosition, int index)
        {
            Chart3DAxis? axis = renderer.Axis;
            if (axis == null || string.IsNullOrEmpty(axis.Title))
            {
                return;
            }

            int elementSpacing = 10;
            Size size = new(Chart?.AvailableSize.Width ?? 0, Chart?.AvailableSize.Height ?? 0);
            Chart3DBasicTransform? transform = Chart?.Chart3DTransformRenderer.Transform3D(size);
            transform ??= null;
            transform!.ViewingArea = size;
            transform.Rotation = transform.Tilt = 0;
            transform.Depth = 100;
            transform.PerspectiveAngle = 90;
            Chart?.Chart3DTransformRenderer.Transform(transform);
            if (renderer.Orientation == Orientation.Horizontal)
            {
                CalculateXAxisTitle3D(axis, opposedPosition, elementSpacing, index);
            }
            else
            {
                CalculateYAxisTitle3D(axis, opposedPosition, elementSpacing, index);
            }
        }

        /// <summary>
        /// Centres the title under the horizontal axis, or above it when opposed. Example:
        /// MaxLabelSize height 14, TitlePadding 5, half text height 8, LabelPadding 5 and spacing
        /// 10 give padding 28 and a start of 42. Adding tick height 5 and WallSize 2 gives 49, so
        /// with Rect.Y 500 the title sits at 549, or at 451 when opposed.
        /// </summary>
        internal void CalculateXAxisTitle3D(Chart3DAxis axis, bool opposedPosition, int elementSpacing, int index)
        {
            double padding = 0;
            string text = axis.Title;
            Chart3DAxisTitleStyle titleStyle = axis.TitleStyle;
            double height = Chart3DHelper.MeasureText(text, titleStyle.GetChartFontOptions(Chart?.Chart3DThemeStyle!)).Height / 2;
            // A rotated title uses half the height of the renderer's TitleSize. An unrotated title
            // uses half its measured text height.
            padding = axis.TitleRotationAngle != 0 ? (axis.TitlePadding + elementSpacing + axis.LabelPadding) + ((axis.Renderer?.TitleSize?.Height ?? 0) / 2) : axis.TitlePadding + height + axis.LabelPadding + elementSpacing;
            double startLocation = (axis.Renderer?.MaxLabelSize.Height ?? 0) + padding;
            Chart3DDataElement element = new()
            {
                Text = axis.Title,
                Location = new Chart3DInternalLocation()
                {
                    X = ((axis.Renderer?.Rect.Width ?? 0) / 2),
                    Y = startLocation + (axis.MajorTickLines.Height) + (Chart?.WallSize ?? 2),
                },
            };
            var x = element.Location.X;
            double? rendererX = axis.Renderer?.Rect.X;
            double? x1 = rendererX == null ? null : x + rendererX.Value;
            double x2 = x1 ?? 0;
            double y2 = opposedPosition ? (axis.Renderer?.Rect.Y ?? 0) - element.Location.Y : element.Location.Y + (axis.Renderer?.Rect.Y ?? 0);
            Chart3DLabelElement titleElement = new()
            {
                Width = 0,
                Height = 0,
                Angle = axis.TitleRotationAngle != 0 ? axis.TitleRotationAngle : 0,
                Element = element,
                TextAnchor = "middle",
                Tag = "text",
                Font = titleStyle.GetChartFontOptions(Chart?.Chart3DThemeStyle!),
                Id = Chart?.ID + "-svg-axis-title-" + index.ToString(),
                Child = Chart?.Element ?? default(Microsoft.AspNetCore.Components.ElementReference),
            };
            // Only a null color or font family is replaced by the theme value; an empty string is
            // kept.
            titleElement.Font.Color = titleElement.Font.Color ?? Chart?.Chart3DThemeStyle?.AxisTitle ?? string.Empty;
            titleElement.Font.FontFamily = titleElement.Font.FontFamily ?? Chart?.Chart3DThemeStyle?.AxisTitleFontFamily ?? string.Empty;
            Chart?.Chart3DGraphicsRenderer?.AddVisual(Chart.Chart3DPolygonRenderer?.CreateTextElement(Chart.Chart3DVectorRenderer?.Vector(x2, y2, 0), titleElement, 10, 10), Chart);
        }

        /// <summary>
        /// Places the title beside the vertical axis, outside its labels, ticks and wall. It goes
        /// to the left, or to the right when opposed, and is vertically centred on the axis
        /// rectangle. Example: Rect.Y 40 and Height 400 give y = 40 + 400 - 200 = 240.
        /// </summary>
        internal void CalculateYAxisTitle3D(Chart3DAxis axis, bool opposedPosition, int elementSpacing, int index)
        {
            double padding = 0;
            string text = axis.Title;
            Chart3DAxisTitleStyle titleStyle = axis.TitleStyle;
            Size size = Chart3DHelper.MeasureText(text, titleStyle.GetChartFontOptions(Chart?.Chart3DThemeStyle!));
            padding = axis.TitleRotationAngle != 0 ? axis.LabelPadding + axis.TitlePadding + ((axis.Renderer?.TitleSize?.Width ?? 0) / 2) : axis.TitlePadding + axis.LabelPadding;
            double startLocation = opposedPosition ? (axis.Renderer?.Rect.X ?? 0) + (elementSpacing + (axis.Renderer?.MaxLabelSize.Width ?? 0) + axis.MajorTickLines.Height + (Chart?.WallSize ?? 2) + padding) : (axis.Renderer?.Rect.X ?? 0) - (elementSpacing + (axis.Renderer?.MaxLabelSize.Width ?? 0) + axis.MajorTickLines.Height + (Chart?.WallSize ?? 2) + padding);
            // An unrotated title is turned to 90 degrees for opposed axes and to -90 otherwise.
            // Any other angle is reduced modulo 360, so 450 becomes 90.
            double angle = axis.TitleRotationAngle == 0 ? (opposedPosition ? 90 : -90) : (axis.TitleRotationAngle % 360)!;
            Chart3DDataElement element = new()
            {
                Text = axis.Title,
                Location = new Chart3DInternalLocation() { X = size.Width / 2, Y = 0 },
            };
            double y = element.Location.Y + (axis.Renderer?.Rect.Y ?? 0) + (axis.Renderer?.Rect.Height ?? 0) + ((axis.Renderer?.Rect.Height ?? 0) / 2 * (-1));
            Chart3DLabelElement titleElement = new()
            {
                Width = size.Width,
                Height = size.Height,
                Angle = angle,
                Element = element,
                TextAnchor = "middle",
                Tag = "text",
                Font = titleStyle.GetChartFontOptions(Chart?.Chart3DThemeStyle!),
                Id = Chart?.ID + "-svg-axis-title-" + index.ToString(),
                Child = Chart?.Element ?? default(Microsoft.AspNetCore.Components.ElementReference),
            };
            titleElement.Font.Color = titleElement.Font.Color ?? Chart?.Chart3DThemeStyle?.AxisTitle ?? string.Empty;
            titleElement.Font.FontFamily = titleElement.Font.FontFamily ?? Chart?.Chart3DThemeStyle?.AxisTitleFontFamily ?? string.Empty;
            Chart?.Chart3DGraphicsRenderer?.AddVisual(Chart.Chart3DPolygonRenderer?.CreateTextElement(Chart.Chart3DVectorRenderer?.Vector(startLocation, y, 0), titleElement, 10, 10), Chart);
        }
    }
}
