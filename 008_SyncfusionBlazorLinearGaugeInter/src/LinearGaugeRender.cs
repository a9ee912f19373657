/*
 * Computes and stores the SVG outline and fill of every coloured range on each gauge axis, then
 * turns those stored shapes into the drawing options the gauge renders, with palette or gradient
 * fills. CalculateRangesBounds must run for an axis before DrawRange: it appends one list of path
 * and fill entries per axis to the parent's AxisRender.RangeBound. DrawRange later reads that list
 * back by axis index, adds gradient fills, borders and element ids, and appends the result to
 * RangeOptions. Both gradient helpers rewrite the range's gradient settings in place and leave the
 * last gradient id in renderer fields. A small Blazor component also triggers the parent gauge's
 * static rendering once the parent and its axes are present.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Syncfusion.Blazor.Internal;
using static Syncfusion.Blazor.LinearGauge.Internal.GaugeHelper;

namespace Syncfusion.Blazor.LinearGauge.Internal
{
    /// <summary>
    /// The <c>RangeRenderer</c> class is responsible for handling the rendering logic related to ranges
    /// for a linear gauge, including range bound calculations, range drawing, and linear gradient color generation.
    /// </summary>
    internal sealed class RangeRenderer
    {
        /// <summary>
        /// Separator used between path values.
        /// </summary>
        private const string SPACE = " ";

        /// <summary>
        /// Tolerance used to decide whether the start and end widths of a range are equal.
        /// </summary>
        private const double RangeWidthTolerance = 0.1;

        /// <summary>
        /// Parent linear gauge.
        /// </summary>
        private SfLinearGauge? parent;

        /// <summary>
        /// Stores the id based on the linear gradient option's
        /// Id, start value, and end value defined in the linear gauge range.
        /// </summary>
        private string linearColorString = string.Empty;

        /// <summary>
        /// Stores the id based on the radial gradient option's Id, start value, and end value defined in the linear gauge range.
        /// </summary>
        private string radialColorString = string.Empty;

        /// <summary>
        /// Holds the culture information used for formatting and parsing, ensuring consistent behavior regardless of the current culture.
        /// </summary>
        private CultureInfo culture = CultureInfo.InvariantCulture;

        /// <summary>
        /// Initializes a new instance of the <see cref="RangeRenderer" /> class.
        /// </summary>
        internal RangeRenderer()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RangeRenderer" /> class.
        /// </summary>
        /// <param name="parentEle">Parent element.</param>
        internal RangeRenderer(SfLinearGauge parentEle)
        {
            // Every method reaches the gauge's axis renderer, orientation, container and palettes
            // through this reference, so a renderer made with the parameterless constructor has no
            // parent to read from.
            this.parent = parentEle;
        }

        /// <summary>
        /// Calculates the path and fill of each range of the specified axis and stores them.
        /// </summary>
        /// <param name="axis">Axis.</param>
        /// <param name="axisIndex">Axis index.</param>
        internal void CalculateRangesBounds(LinearGaugeAxis axis, int axisIndex)
        {
            GaugeHelper helper = new GaugeHelper();
            // The axis line bounds and visible range are read by axis index, so the axis renderer
            // must already have filled LineBounds and VisibleRange for this axis.
            RectOptions lineBounds = this.parent?.AxisRender?.LineBounds?[axisIndex] ?? null!;
            string pathString = string.Empty;
            string colorString = string.Empty;
            // One entry is added per configured range, so the position of an entry in this list
            // matches the range's index in axis.Ranges, which DrawRange relies on.
            List<RectOptions> rangeBounds = new List<RectOptions>();
            VisibleRange visibleRange = this.parent?.AxisRender?.VisibleRange?[axisIndex] ?? null!;
            if (axis.Ranges?.Count > 0)
            {
                for (int i = 0; i < axis.Ranges.Count; i++)
                {
                    LinearGaugeRange range = axis.Ranges[i];
                    double offset;
                    // An offset that converts to a positive integer is resolved through
                    // StringToNumber against half the available cross size (height when
                    // horizontal, width when vertical). For example, a horizontal gauge with an
                    // available height of 200 passes 100. Zero or negative offsets are converted
                    // directly to a double.
                    if (Convert.ToInt32(range.Offset, this.culture) > 0)
                    {
                        string offsetValue = range.Offset;
                        double offsetSize = this.parent?.Orientation == Orientation.Horizontal ? (this.parent?.AxisRender?.AvailableSize?.Height ?? 0) / 2 : (this.parent?.AxisRender?.AvailableSize?.Width ?? 0) / 2;
                        offset = SfLinearGauge.StringToNumber(offsetValue, offsetSize);
                    }
                    else
                    {
                        offset = Convert.ToDouble(range.Offset, this.culture);
                    }

                    // Clamps the range to the visible axis: a range of 20 to 80 on a visible range
                    // of 0 to 50 becomes 20 to 50.
                    double start = Math.Max(range.Start, visibleRange.Min);
                    double end = Math.Min(range.End, visibleRange.Max);
                    if (GaugeHelper.WithinRange(0, start, end, visibleRange.Max, visibleRange.Min, "Range"))
                    {
                        // Keeps end from falling below start. A reversed range with Start 30 and
                        // End 20 on a 0 to 100 axis gives start 20 and end 20, a zero-length band.
                        start = Math.Min(start, range.End);
                        end = Math.Max(start, end);
                        Position position = range.Position;
                        double startWidth = range.StartWidth;
                        double endWidth = range.EndWidth;
                        // Uses the gauge's own palette when one is set and not empty, otherwise
                        // the theme palette, with Material when there is no parent.
                        string[] palettes = this.parent?.RangePalettes == null || this.parent.RangePalettes.Length == 0 ? GaugeHelper.GetRangePalette(this.parent?.Theme ?? Theme.Material) : this.parent.RangePalettes;
                        // An explicit range colour wins; otherwise the palette is cycled by range
                        // index, so with 7 palette colours the range at index 9 takes palettes[2].
                        colorString = !string.IsNullOrEmpty(range.Color) ? range.Color : palettes[i % palettes.Length];
                        if (this.parent?.Orientation == Orientation.Vertical)
                        {
                            // Vertical gauge: the band's inner edge sits at the line's X plus the
                            // offset, moved by the placement. Outside and Auto shift it left by
                            // half the line width, Inside shifts it right by half, and Cross right
                            // by half the start width. For example, line X 100, width 4,
                            // offset 0 and Inside give centerX 102.
                            double tickPosition = lineBounds.X + offset;
                            double offsetPoint = position == Position.Outside || position == Position.Auto ? (-(lineBounds.Width / 2))
                                : (position == Position.Cross ? startWidth / 2
                                : (position == Position.Inside ? lineBounds.Width / 2 : 0));
                            double centerX = tickPosition + offsetPoint;
                            // y2 is the pixel y of the end value and y1 that of the start value,
                            // each the axis coefficient times the line height plus the line top.
                            double y2 = (GaugeHelper.ValueToCoefficient(end, axis, this.parent.Orientation, visibleRange, this.parent.Container.Type) * lineBounds.Height) + lineBounds.Y;
                            double y1 = (GaugeHelper.ValueToCoefficient(start, axis, this.parent.Orientation, visibleRange, this.parent.Container.Type) * lineBounds.Height) + lineBounds.Y;
                            // After this line y1 holds start y minus end y, so y2 + y1 is the
                            // start value's y in the paths below.
                            y1 = y1 - y2;
                            // Picks the side the start width extends to. Without OpposedPosition
                            // only Inside goes right (+); with it, Cross and Inside go left and
                            // the other placements go right.
                            double startX = axis.OpposedPosition ? (position == Position.Cross ? centerX - startWidth
                            : (position == Position.Inside ? centerX - startWidth :
                            centerX + startWidth)) : (position == Position.Auto ? centerX - startWidth
                            : (position == Position.Inside ?
                            centerX + startWidth : centerX - startWidth));
                            // Same choice for the end width.
                            double endX = axis.OpposedPosition ? (position == Position.Cross ?
                             centerX - endWidth : position == Position.Inside ?
                             centerX - endWidth : centerX + endWidth) : (position == Position.Auto ?
                             centerX - endWidth : (position == Position.Inside ?
                             centerX + endWidth : centerX - endWidth));

                            if (this.parent?.AxisRender?.ContainerRender == null)
                            {
                                // Without a container renderer the band is a quadrilateral traced
                                // from the end on the centre line, down to the start, out to the
                                // start edge, across to the end edge and closed. For example,
                                // centerX 102, end y 50, start y 150, start width 10, end width
                                // 20, Inside and not opposed give M102 50 L 102 150 L 112 150 L
                                // 122 50 L 102 50 z. Invariant culture keeps the decimal point a
                                // dot.
                                pathString = "M" + centerX.ToString(this.culture) + " " + y2.ToString(this.culture) + " L " + centerX.ToString(this.culture)
                                + " " + (y2 + y1).ToString(this.culture) + " L " + startX.ToString(this.culture) + " " +
                                (y2 + y1).ToString(this.culture) + " L " + endX.ToString(this.culture) + " " + y2.ToString(this.culture) +
                                " L " + centerX.ToString(this.culture) + " " + y2.ToString(this.culture) + " z ";
                            }
                            else if (this.parent.Container.Type == ContainerType.RoundedRectangle && Math.Abs(startWidth - endWidth) < RangeWidthTolerance)
                            {
                                // Calculate bounding box for the rounded rectangle path
                                double xMin = Math.Min(centerX, Math.Min(startX, endX));
                                // The rounded-rectangle shape is used only when start and end
                                // widths differ by less than 0.1. Its box spans from the leftmost
                                // to the rightmost of the centre line and both edges, clamped to
                                // be non-negative, and runs vertically between the start and end
                                // values.
                                double width = Math.Max(0, Math.Max(centerX, Math.Max(startX, endX)) - xMin);
                                double ay = Math.Min(y2, y2 + y1);
                                double height = Math.Abs(y1);
                                // The corner radius is capped at half the smaller side, so a
                                // configured radius of 10 on a box 6 wide and 40 tall becomes 3.
                                double baseRadius = Math.Min(this.parent.Container.RoundedCornerRadius, Math.Min(width, height) / 2);
                                DomRect bounds = new DomRect
                                {
                                    X = xMin,
                                    Y = ay,
                                    Width = width,
                                    Height = height,
                                };
                                // The container renderer builds the rounded outline from the box,
                                // anchored at the centre, with the capped radius.
                                pathString = this.parent.AxisRender.ContainerRender!.GetBox(bounds, ContainerType.RoundedRectangle, this.parent.Orientation, GaugeHelper.Point.Center, 0, axis, baseRadius);
                            }
                            else if (this.parent.Container.Type == ContainerType.Thermometer && Math.Abs(startWidth - endWidth) < RangeWidthTolerance)
                            {
                                // Thermometer container: the band takes the container's X and
                                // width rather than the computed edges, and the start value is not
                                // used.
                                DomRect? cBounds = this.parent.AxisRender.ContainerBounds;
                                double cWidth = cBounds?.Width ?? 0;
                                double cX = cBounds?.X ?? 0;
                                // The band runs from the end value's y down to the container
                                // bottom. Container Y 20 and height 300 give a base at 320, so an
                                // end y of 120 yields height 200. A negative height is clamped to
                                // 0.
                                double cBaseY = (cBounds?.Y ?? 0) + (cBounds?.Height ?? 0);
                                double cTopY = y2; // value end (top)
                                double cHeight = Math.Max(0, cBaseY - y2);
                                DomRect cRangeBounds = new DomRect
                                {
                                    X = cX,
                                    Y = cTopY,
                                    Width = cWidth,
                                    Height = cHeight,
                                };
                                // The container width is passed along with the Left anchor and the
                                // container's corner radius, so the container renderer can shape
                                // the thermometer outline.
                                pathString = this.parent.AxisRender.ContainerRender!.GetBox(cRangeBounds, ContainerType.Thermometer, this.parent.Orientation, GaugeHelper.Point.Left, cWidth, axis, this.parent.Container.RoundedCornerRadius);
                            }
                            else
                            {
                                // Unequal widths or other container types fall back to the same
                                // quadrilateral as the renderer-less case.
                                pathString = "M" + centerX.ToString(this.culture) + " " + y2.ToString(this.culture) + " L " + centerX.ToString(this.culture)
                                + " " + (y2 + y1).ToString(this.culture) + " L " + startX.ToString(this.culture) + " " +
                                (y2 + y1).ToString(this.culture) + " L " + endX.ToString(this.culture) + " " + y2.ToString(this.culture) +
                                " L " + centerX.ToString(this.culture) + " " + y2.ToString(this.culture) + " z ";
                            }
                        }
                        else
                        {
                            double endWEy = end;
                            // Horizontal gauge: centerX is the pixel x of the range end, the
                            // coefficient times the line width plus the line's left.
                            double centerX = GaugeHelper.ValueToCoefficient(endWEy, axis, this.parent?.Orientation ?? Orientation.Horizontal, visibleRange, this.parent?.Container.Type ?? ContainerType.Normal) * lineBounds.Width + lineBounds.X;

                            // The band's base line sits at the line's Y plus the offset. Outside
                            // and Auto move it up by half the line height, Cross moves it down by
                            // half the start width, and Inside moves it down by half the line
                            // height.
                            double tickPosition = lineBounds.Y + offset;
                            double offsetPoint = position == Position.Outside || position == Position.Auto ? (-(lineBounds.Height / 2))
                                : (position == Position.Cross ? startWidth / 2
                                : (position == Position.Inside ? lineBounds.Height / 2 : 0));
                             double centerY = tickPosition + offsetPoint;
                            double startEY = start;
                            double x1 = GaugeHelper.ValueToCoefficient(startEY, axis, this.parent?.Orientation ?? Orientation.Horizontal, visibleRange, this.parent?.Container.Type ?? ContainerType.Normal) * lineBounds.Width + lineBounds.X;
                            // x1 becomes end x minus start x, so centerX - x1 in the paths is the
                            // start value's x.
                            x1 = centerX - x1;

                            // y2 is the start edge. With OpposedPosition, Cross and Inside go up
                            // (-) and the rest go down; otherwise only Inside goes down.
                            double y2 = axis.OpposedPosition ? ((position == Position.Cross) ? centerY - startWidth
                            : ((position == Position.Inside) ? centerY - startWidth :
                            centerY + startWidth)) : ((position == Position.Outside || position == Position.Cross) ? centerY - startWidth
                            : ((position == Position.Inside) ?
                            centerY + startWidth : centerY - startWidth));

                            // y1 is the end edge, chosen by the same table using the end width.
                            double y1 = axis.OpposedPosition ? ((position == Position.Cross) ? centerY - endWidth
                            : ((position == Position.Inside) ? centerY - endWidth :
                            centerY + endWidth)) : ((position == Position.Outside || position == Position.Cross) ? centerY - endWidth
                            : ((position == Position.Inside) ?
                            centerY + endWidth : centerY - endWidth));

                            if (this.parent?.AxisRender?.ContainerRender == null)
                            {
                                // Traces end on the base line, start on the base line, the start
                                // edge, the end edge, then closes. For example, start x 50, end x
                                // 250, base y 80 and width 10 upward give M250 80 L 50 80 L 50 70
                                // L 250 70 L 250 80 z.
                                pathString = "M" + centerX.ToString(this.culture) + " " + centerY.ToString(this.culture)
                                + " L " + (centerX - x1).ToString(this.culture) + " " + centerY.ToString(this.culture) +
                                " L " + (centerX - x1).ToString(this.culture) + " " + y2.ToString(this.culture) +
                                " L " + centerX.ToString(this.culture) + " " + y1.ToString(this.culture) +
                                " L " + centerX.ToString(this.culture) + " " + centerY.ToString(this.culture) + " z ";
                            }
                            else if (this.parent.Container.Type == ContainerType.RoundedRectangle && Math.Abs(startWidth - endWidth) < RangeWidthTolerance)
                            {
                                // Calculate bounding box for the rounded rectangle path
                                double rx = Math.Min(centerX - x1, centerX);
                                // The box starts at the lesser of start x and end x, is as wide as
                                // their distance, and spans vertically from the base line to the
                                // farther edge.
                                double width = Math.Abs(x1);
                                double ay = Math.Min(centerY, Math.Min(y2, y1));
                                double height = Math.Max(0, Math.Max(centerY, Math.Max(y2, y1)) - ay);
                                // Caps the corner radius at half the smaller side, as in the
                                // vertical case.
                                double baseRadius = Math.Min(this.parent.Container.RoundedCornerRadius, Math.Min(width, height) / 2);
                                double originX = rx;
                                double newWidth = width;
                                DomRect bounds = new DomRect
                                {
                                    X = originX,
                                    Y = ay,
                                    Width = newWidth,
                                    Height = height,
                                };
                                // The container renderer builds the rounded path from this box,
                                // anchored at the centre.
                                pathString = this.parent.AxisRender.ContainerRender!.GetBox(bounds, ContainerType.RoundedRectangle, this.parent.Orientation, GaugeHelper.Point.Center, 0, axis, baseRadius);
                            }
                            else if (this.parent.Container.Type == ContainerType.Thermometer && Math.Abs(startWidth - endWidth) < RangeWidthTolerance)
                            {
                                // Horizontal thermometer: the band fills the container's full
                                // height from its left edge to the end value, and the start value
                                // is not used.
                                DomRect? cBounds = this.parent.AxisRender.ContainerBounds;
                                double cHeight = cBounds?.Height ?? 0;
                                double cY = cBounds?.Y ?? 0;
                                double cX = cBounds?.X ?? 0;
                                double originX = cX;
                                // Container X 40 and end x 240 give width 200. An end left of the
                                // container clamps the width to 0.
                                double width = Math.Max(0, centerX - cX);
                                DomRect cRangeBounds = new DomRect
                                {
                                    X = originX,
                                    Y = cY,
                                    Width = width,
                                    Height = cHeight,
                                };
                                // Passes the container height with the Left anchor and the
                                // container corner radius.
                                pathString = this.parent.AxisRender.ContainerRender!.GetBox(cRangeBounds, ContainerType.Thermometer, this.parent.Orientation, GaugeHelper.Point.Left, cHeight, axis, this.parent.Container.RoundedCornerRadius);
                            }
                            else
                            {
                                // Fallback quadrilateral for unequal widths or other container
                                // types.
                                pathString = "M" + centerX.ToString(this.culture) + " " + centerY.ToString(this.culture)
                                + " L " + (centerX - x1).ToString(this.culture) + " " + centerY.ToString(this.culture) +
                                " L " + (centerX - x1).ToString(this.culture) + " " + y2.ToString(this.culture) +
                                " L " + centerX.ToString(this.culture) + " " + y1.ToString(this.culture) +
                                " L " + centerX.ToString(this.culture) + " " + centerY.ToString(this.culture) + " z ";
                            }
                        }
                    }

                    // Added even when the range fails the visibility check, so the entries stay
                    // index-aligned with axis.Ranges.
                    rangeBounds.Add(new RectOptions
                    {
                        Path = pathString,
                        Fill = colorString,
                    });
                }
            }

            // Lists are appended in call order, so DrawRange's lookup by axisIndex assumes axes
            // are processed once each, in index order.
            this.parent?.AxisRender?.RangeBound?.Add(rangeBounds);
        }

        /// <summary>
        /// Adds the range options and render the ranges to view.
        /// </summary>
        /// <param name="axis">Axis.</param>
        /// <param name="axisIndex">Axis index.</param>
        internal void DrawRange(LinearGaugeAxis axis, int axisIndex)
        {
            // Reads back what CalculateRangesBounds stored, so that method must already have run
            // for this axis.
            List<List<RectOptions>>? rangeCollection = this.parent?.AxisRender?.RangeBound;
            List<RectOptions> range = new List<RectOptions>();
            if (axis.Ranges?.Count > 0)
            {
                // Loops over the stored entries. When the collection is null the lifted comparison
                // is false and the loop does not run.
                for (int itr = 0; itr < rangeCollection?[axisIndex].Count; itr++)
                {
                    string rangeGradientColor = string.Empty;
                    LinearGaugeRange eachRange = axis.Ranges[itr];
                    // A linear gradient takes priority. A radial gradient is tried only when the
                    // linear result is empty and a radius is given.
                    if (eachRange.LinearGradient != null)
                    {
                        rangeGradientColor = this.GetLinearGradientColor(eachRange, itr);
                    }

                    if (eachRange.RadialGradient != null && string.IsNullOrEmpty(rangeGradientColor) && !string.IsNullOrEmpty(eachRange.RadialGradient.Radius))
                    {
                        // GetRadialGradientColor returns null when there is no radial gradient;
                        // null becomes empty so the palette or explicit fill is kept.
                        rangeGradientColor = this.GetRadialGradientColor(eachRange, itr) ?? string.Empty;
                    }

                    range.Add(new RectOptions
                    {
                        RadialColor = this.radialColorString,
                        LinearColor = this.linearColorString,
                        AxisIndex = axisIndex,
                        Path = rangeCollection![axisIndex][itr].Path,
                        Fill = !string.IsNullOrEmpty(rangeGradientColor) ? rangeGradientColor : rangeCollection![axisIndex][itr].Fill,
                        Id = this.parent?.ID + "_AxisIndex_" + axisIndex + "_Range_" + itr,
                        Stroke = eachRange.Border != null ? eachRange.Border.Color : string.Empty,
                        StrokeWidth = eachRange.Border != null ? eachRange.Border.Width : 0,
                        Opacity = 1,
                        DashArray = eachRange.Border != null ? eachRange.Border.DashArray : string.Empty,
                    });
                }
            }

            // One option list is appended per axis, in call order.
            this.parent?.AxisRender?.RangeOptions?.Add(range);
        }

        /// <summary>
        /// Gets the linear gradient color id based on the range option's Id, start value, and end value defined in the
        /// linear gauge range options.
        /// </summary>
        /// <param name="range">Represents the index of a range within gauge.</param>
        /// <param name="index">Index.</param>
        /// <returns>The linear gradient color id.</returns>
        internal string GetLinearGradientColor(LinearGaugeRange range, int index)
        {
            // Clears the previous call's id first, so a range without usable values yields an
            // empty id.
            this.linearColorString = string.Empty;
            if (range.LinearGradient != null)
            {
                // Normalises StartValue in place: 30 becomes 30%, 30% is kept and empty stays
                // empty. int.Parse throws for a non-integer such as 30.5. Because the result is
                // written back, later calls see the percent form and leave it unchanged.
                range.LinearGradient.StartValue = !string.IsNullOrEmpty(range.LinearGradient.StartValue) ? range.LinearGradient.StartValue.Contains('%', StringComparison.InvariantCulture) ? range.LinearGradient.StartValue : int.Parse(range.LinearGradient.StartValue, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture) + "%" : string.Empty;
                // EndValue is normalised the same way.
                range.LinearGradient.EndValue = !string.IsNullOrEmpty(range.LinearGradient.EndValue) ? range.LinearGradient.EndValue.Contains('%', StringComparison.InvariantCulture) ? range.LinearGradient.EndValue : int.Parse(range.LinearGradient.EndValue, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture) + "%" : string.Empty;
                // An id exists when either value is set. For example, parent ID g and index 1 give
                // g_LinearGradient_range1, returned as url(#g_LinearGradient_range1).
                this.linearColorString = !string.IsNullOrEmpty(range.LinearGradient.StartValue) || !string.IsNullOrEmpty(range.LinearGradient.EndValue) ? this.parent?.ID + "_LinearGradient_range" + index : string.Empty;
            }

            if (string.IsNullOrEmpty(this.linearColorString))
            {
                return string.Empty;
            }

            return "url(#" + this.linearColorString + ")";
        }

        /// <summary>
        /// Gets the radial gradient color id based on the range option's Id, start value, and end value defined in the
        /// linear gauge range options.
        /// </summary>
        /// <param name="range">Represents the index of a range within gauge.</param>
        /// <param name="index">Index.</param>
        /// <returns>The radial gradient color id, or <c>null</c> when the range has no radial gradient.</returns>
        internal string? GetRadialGradientColor(LinearGaugeRange range, int index)
        {
            // Clears the previous id. A missing radial gradient returns null rather than an empty
            // string.
            this.radialColorString = string.Empty;
            if (range.RadialGradient == null)
            {
                return null;
            }

            RadialGradient radialGradient = range.RadialGradient;
            // Radius and both positions are rewritten in place as percentages through
            // ProcessGradientString, with empty values kept empty.
            radialGradient.Radius = !string.IsNullOrEmpty(radialGradient.Radius) ? this.ProcessGradientString(radialGradient.Radius) : string.Empty;
            if (radialGradient.OuterPosition != null)
            {
                radialGradient.OuterPosition.X = !string.IsNullOrEmpty(radialGradient.OuterPosition.X) ? this.ProcessGradientString(radialGradient.OuterPosition.X) : string.Empty;
                radialGradient.OuterPosition.Y = !string.IsNullOrEmpty(radialGradient.OuterPosition.Y) ? this.ProcessGradientString(radialGradient.OuterPosition.Y) : string.Empty;
            }

            if (radialGradient.InnerPosition != null)
            {
                radialGradient.InnerPosition.X = !string.IsNullOrEmpty(radialGradient.InnerPosition.X) ? this.ProcessGradientString(radialGradient.InnerPosition.X) : string.Empty;
                radialGradient.InnerPosition.Y = !string.IsNullOrEmpty(radialGradient.InnerPosition.Y) ? this.ProcessGradientString(radialGradient.InnerPosition.Y) : string.Empty;
            }

            // The id is empty only when radius, outer X, inner X and inner Y are all empty; outer
            // Y is not checked. Parent g and index 1 give g_RadialGradient_range_1, with an
            // underscore before the index unlike the linear id.
            this.radialColorString = string.IsNullOrEmpty(radialGradient.Radius) && string.IsNullOrEmpty(radialGradient.OuterPosition?.X) && string.IsNullOrEmpty(radialGradient.InnerPosition?.X)
                && string.IsNullOrEmpty(radialGradient.InnerPosition?.Y) ? string.Empty : this.parent?.ID + "_RadialGradient_range_" + index;

            if (string.IsNullOrEmpty(this.radialColorString))
            {
                return string.Empty;
            }

            return "url(#" + this.radialColorString + ")";
        }

        /// <summary>
        /// Disposes the rendering engine and associated resources.
        /// </summary>
        internal void Dispose()
        {
            // Drops the parent reference, which is the only object this renderer holds.
            this.parent = null;
        }

        /// <summary>
        /// Processes the gradient string by ensuring it is formatted as a percentage value.
        /// </summary>
        /// <param name="gradientValue">The gradient value to process, either as a percentage or a numeric value.</param>
        /// <returns>The processed gradient value formatted as a percentage.</returns>
        private string ProcessGradientString(string gradientValue)
        {
            // Adds a percent sign to a plain integer, so 50 becomes 50%, while a value already
            // containing % is returned unchanged. int.Parse with invariant culture throws for
            // other text.
            return gradientValue.Contains('%', StringComparison.InvariantCulture) ? gradientValue : int.Parse(gradientValue, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture) + "%";
        }
    }

    /// <summary>
    /// Provides a base class for components that render their content statically,
    /// allowing for static rendering in hybrid applications or server-side rendering scenarios.
    /// </summary>
    public class StaticRenderer : SfOwningComponentBase
    {
        /// <summary>
        /// Gets or sets the Parent <see cref="SfLinearGauge"/> component instance.
        /// </summary>
        [CascadingParameter]
        internal SfLinearGauge? Parent { get; set; }

        /// <summary>
        /// Builds the render tree for the static linear gauge component.
        /// </summary>
        /// <param name="builder">The render tree builder used to construct the component's HTML structure.</param>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
        {
            // Builds the base render tree first, then asks the cascaded gauge to render
            // statically, but only once it has axes.
            base.BuildRenderTree(builder);
            if (this.Parent != null && this.Parent.Axes != null)
            {
                this.Parent.StaticComponentRender();
            }
        }

        /// <summary>
        /// Called when the component is initialized.
        /// </summary>
        protected override void OnInitialized()
        {
            // Adds nothing beyond the base initialisation.
            base.OnInitialized();
        }
    }
}
