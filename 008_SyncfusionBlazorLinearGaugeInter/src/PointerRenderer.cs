/*
 * Computes where each pointer on a linear gauge axis sits on screen and turns those positions into
 * drawable shape options. CalculatePointerBounds clamps each pointer's value into the axis range
 * and stores it in the axis's PointerValue list. It then hands each visible pointer to
 * CalculateMarkerBounds or CalculateBarBounds, which map the stored value to pixels with
 * GaugeHelper.ValueToCoefficient and the axis line bounds, and append a DomRect to PointerBounds.
 * DrawPointers then reads bounds from parent.AxisRender.PointerBounds and builds one RectOptions
 * per pointer into PointerOptions. The gradient methods rewrite gradient strings in place and set
 * the shared gradient-id fields, which the draw methods copy onto each option, so a gradient call
 * must come before the option that uses it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Syncfusion.Blazor.LinearGauge.Internal
{
    /// <summary>
    /// Holds no layout state of its own beyond the two result lists and the gradient ids; every
    /// coordinate comes from the parent gauge's axis renderer.
    /// </summary>
    internal sealed class PointerRenderer
    {
        /// <summary>
        /// Rebuilt on every CalculatePointerBounds call. Entries are added in pointer order, but
        /// only for pointers that pass the width and range check. So an entry's index equals its
        /// pointer index only when no earlier pointer on the axis was skipped.
        /// </summary>
        internal List<DomRect> PointerBounds { get; set; } = new List<DomRect>();

        /// <summary>
        /// Rebuilt on every DrawPointers call, with one entry per pointer that had bounds
        /// available.
        /// </summary>
        internal List<RectOptions> PointerOptions { get; set; } = new List<RectOptions>();

        /// <summary>
        /// Null when the parameterless constructor is used or after Dispose, which is why most
        /// reads below go through the null-conditional operator.
        /// </summary>
        private SfLinearGauge? parent;

        /// <summary>
        /// Clamped value of the pointer currently in the loop; it feeds the stored value and the
        /// visibility check for that same pointer.
        /// </summary>
        private double currentValue;

        /// <summary>
        /// Measures marker text and builds marker shapes; set to null by Dispose.
        /// </summary>
        private GaugeHelper? helper = new GaugeHelper();

        /// <summary>
        /// Gradient definition id set by GetPointerRadialGradientColor, empty when the gradient has
        /// no usable settings; reset only when that method runs.
        /// </summary>
        private string pointerRadialString = string.Empty;

        /// <summary>
        /// Gradient definition id set by GetPointerLinearGradientColor, empty when neither start
        /// nor end value is set; reset only when that method runs.
        /// </summary>
        private string pointerLinearstring = string.Empty;

        /// <summary>
        /// Formats numbers in labels and percentage strings, so output does not depend on the
        /// user's locale.
        /// </summary>
        private CultureInfo? culture = CultureInfo.InvariantCulture;

        /// <summary>
        /// Constructor for PointerRenderer class.
        /// </summary>
        /// <param name="parentEle">Parent control instance</param>
        internal PointerRenderer(SfLinearGauge parentEle)
        {
            // Every axis, container, theme and orientation read in this class goes through this
            // reference.
            this.parent = parentEle;
        }

        /// <summary>
        /// Default Constructor for PointerRenderer class.
        /// </summary>
        internal PointerRenderer()
        {

        }

        /// <summary>
        /// Checks whether the range value is within the start and end values.
        /// </summary>
        /// <param name="rangeValue">The current range value to validate.</param>
        /// <param name="start">The start boundary of the range.</param>
        /// <param name="end">The end boundary of the range.</param>
        /// <param name="max">The maximum value of the axis.</param>
        /// <param name="min">The minimum value of the axis.</param>
        /// <param name="type">The range bar type.</param>
        /// <returns>Returns true if the range value falls within the boundaries; otherwise, false.</returns>
        internal static bool WithinRange(double rangeValue, double start, double end, double max, double min, string type) => GaugeHelper.WithinRange(rangeValue, start, end, max, min, type);

        /// <summary>
        /// Calculates the pointer bounds based on axis settings and interaction mode.
        /// </summary>
        /// <param name="axis">Axis configuration containing pointer settings.</param>
        /// <param name="axisIndex">Index of the current axis within the gauge axes collection.</param>
        /// <param name="isDrag">Indicates whether the pointer value is overridden while drag interactions (true for drag, false otherwise).</param>
        /// <remarks>
        /// Populates <c>PointerBounds</c> with a <see cref="DomRect"/> for each valid pointer visible within the axis range.
        /// If axis boundaries are not set (<c>Minimum</c> equals <c>Maximum</c>), no pointer bounds are calculated.
        /// </remarks>
        /// <returns>None</returns>
        internal void CalculatePointerBounds(LinearGaugeAxis axis, int axisIndex, bool isDrag)
        {
            // The list is replaced before the early returns, so a degenerate axis or missing
            // visible range leaves an empty list instead of bounds from an earlier call.
            this.PointerBounds = new List<DomRect>();
            // With equal minimum and maximum there is no span to map a value onto, so no bounds
            // are produced.
            if (axis.Minimum == axis.Maximum)
            {
                return;
            }

            AxisRenderer? axisRenderer = this.parent?.AxisRender;
            // Guards the index into VisibleRange; an out-of-range axis index produces no bounds
            // rather than throwing.
            if (axisRenderer?.VisibleRange == null || axisIndex < 0 || axisIndex >= axisRenderer.VisibleRange.Count)
            {
                return;
            }

            VisibleRange visibleRange = axisRenderer.VisibleRange[axisIndex];
            // When Pointers is null the lifted comparison int < null is false, so the loop does
            // not run.
            for (int pointerIndex = 0; pointerIndex < axis.Pointers?.Count; pointerIndex++)
            {
                LinearGaugePointer pointer = axis.Pointers[pointerIndex];
                // Reads the value from the parent's own axis collection rather than the axis
                // argument, and falls back to 0 when any link in the chain is null.
                double value = this.parent?.Axes[axisIndex].Pointers?[pointerIndex].CurrentValue ?? 0;
                List<double>? pointerValue = this.parent?.Axes[axisIndex].AxisValues.PointerValue;
                if (pointerValue != null)
                {
                    // Clamps the value into the axis range: with Minimum 0 and Maximum 100, a
                    // value of 120 stores 100, -5 stores 0, and 40 stores 40.
                    pointerValue[pointerIndex] = value >= axis.Maximum ? axis.Maximum : value > axis.Minimum ? value : axis.Minimum;
                    // The start value is the pointer's previous value, except that a previous
                    // value of 0 on an axis whose minimum is not 0 starts from the minimum
                    // instead; SetPointerPreviousValue sets this previous value.
                    this.currentValue = ((this.parent?.Axes[axisIndex].Pointers?[pointerIndex].PreviousValue == 0) && (axis.Minimum != 0))
                    ? axis.Minimum : this.parent?.Axes[axisIndex].Pointers?[pointerIndex].PreviousValue ?? 0;

                    // Clamps again into [Minimum, Maximum]: with Minimum 10 and Maximum 50, a
                    // value of 5 gives 10, 60 gives 50, and 30 stays 30. This clamped value drives
                    // both the stored value and the visibility check below.
                    this.currentValue = (this.parent?.Axes[axisIndex].Minimum <= value && this.parent.Axes[axisIndex].Maximum >= value) ? value
                        : (this.parent?.Axes[axisIndex].Minimum >= value) ? this.parent.Axes[axisIndex].Minimum : (this.parent?.Axes[axisIndex].Maximum ?? 0);

                    // On interactive rendering the stored value is chosen with animation, drag and
                    // resize in mind; under static server rendering the clamped value is stored
                    // directly.
                    if (this.parent != null && !this.parent.IsStaticServerRendering())
                    {
                        // With pointer animation on and no drag, every branch yields a value
                        // inside [Minimum, Maximum]. During a drag the clamped value is stored so
                        // the pointer follows the drag directly.
                        pointerValue[pointerIndex] = (this.parent?.Axes[axisIndex].Pointers?[pointerIndex].AnimationDuration > 0 && !isDrag)
                            ? (this.currentValue == 0)
                                ? this.parent.Axes[axisIndex].Minimum != 0 ? this.currentValue : this.parent.Axes[axisIndex].Minimum
                                : (this.parent.Axes[axisIndex].Minimum <= this.currentValue && this.parent.Axes[axisIndex].Maximum >= this.currentValue)
                                    ? this.currentValue : (this.parent.Axes[axisIndex].Minimum >= value) ? this.parent.Axes[axisIndex].Minimum : this.parent.Axes[axisIndex].Maximum
                            : this.currentValue;
                        // Replaces the result above, also taking the gauge-level AnimationDuration
                        // into account together with AllowAnimation, or a stored value already
                        // equal to the minimum. A clamped value of 0 on an axis with a negative
                        // minimum stores the minimum: for an axis from -20 to 20 the stored value
                        // is -20.
                        pointerValue[pointerIndex] = (((this.parent?.Axes[axisIndex].Pointers?[pointerIndex].AnimationDuration > 0
                            || ((this.parent?.AnimationDuration > 0) && (this.parent.AllowAnimation || pointerValue[pointerIndex] == this.parent.Axes[axisIndex].Minimum)))) && !isDrag)
                            ? (this.currentValue == 0)
                                ? this.parent.Axes[axisIndex].Minimum >= 0 ? this.currentValue : this.parent.Axes[axisIndex].Minimum
                                : (this.parent.Axes[axisIndex].Minimum <= this.currentValue && this.parent.Axes[axisIndex].Maximum >= this.currentValue)
                                    ? this.currentValue : (this.parent.Axes[axisIndex].Minimum >= value) ? this.parent.Axes[axisIndex].Minimum : this.parent.Axes[axisIndex].Maximum
                            : this.currentValue;

                        // While resizing, the pointer's raw CurrentValue is stored. The exception
                        // is when gauge animation is on and that value is at or below 0; then the
                        // clamped value is used. In other cases the value chosen above is kept.
                        pointerValue[pointerIndex] = this.parent.IsResize ? (this.parent.AnimationDuration > 0 && pointer.CurrentValue <= 0)
                            ? this.currentValue : pointer.CurrentValue : pointerValue[pointerIndex];
                    }
                    else
                    {
                        pointerValue[pointerIndex] = this.currentValue;
                    }
                }

                // A pointer gets bounds only when it has a positive width and its clamped value
                // lies within the axis's visible range. The -1 start and end and the "pointer"
                // type are passed through to GaugeHelper.WithinRange as given.
                if (pointer.Width > 0 && PointerRenderer.WithinRange(this.currentValue, -1, -1, visibleRange.Max, visibleRange.Min, "pointer"))
                {
                    // Any pointer type other than Marker is laid out as a bar.
                    if (pointer.Type == Point.Marker)
                    {
                        this.CalculateMarkerBounds(axis, axisIndex, pointer, pointerIndex);
                    }
                    else
                    {
                        this.CalculateBarBounds(axis, axisIndex, pointer, pointerIndex);
                    }
                }
            }
        }

        /// <summary>
        /// Calculates the marker position bounds for a pointer.
        /// </summary>
        /// <param name="axis">Axis containing the pointer configuration.</param>
        /// <param name="axisIndex">Index of the current axis.</param>
        /// <param name="pointer">Pointer configuration providing marker settings.</param>
        /// <param name="pointerIndex">Index of the pointer within the axis.</param>
        /// <returns>None</returns>
        internal void CalculateMarkerBounds(LinearGaugeAxis axis, int axisIndex, LinearGaugePointer pointer, int pointerIndex)
        {
            AxisRenderer? axisRenderer = this.parent?.AxisRender;
            double x;
            double y;
            // The offset is converted with the invariant culture so the result does not depend on
            // the user's locale.
            double pointerOffset = Convert.ToDouble(pointer.Offset, CultureInfo.InvariantCulture);
            RectOptions? lineBounds = axisRenderer?.LineBounds?[axisIndex];
            // Missing axis render data is replaced with empty instances, so the position is still
            // computed instead of throwing on a null.
            RectOptions bounds = lineBounds ?? new RectOptions();
            VisibleRange? visibleRangeValue = axisRenderer?.VisibleRange?[axisIndex];
            VisibleRange visibleRange = visibleRangeValue ?? new VisibleRange();
            Placement placement = pointer.Placement;
            RectOptions? majorTickBoundsValue = axisRenderer?.MajorTickBounds?[axisIndex];
            RectOptions tickBounds = majorTickBoundsValue ?? new RectOptions();
            DomRect? labelBoundsValue = axisRenderer?.LabelBounds?[axisIndex];
            DomRect labelBounds = labelBoundsValue ?? new DomRect();
            // A pointer without a border gets a default one, so border.Width can be read without a
            // null check.
            LinearGaugePointerBorder border = pointer.Border != null ? pointer.Border :
                new LinearGaugePointerBorder();
            // Without an explicit text style, a default style in the theme's font family is used;
            // the text is measured with it.
            LinearGaugeMarkerTextStyle textStyle = (pointer.TextStyle != null) ? pointer.TextStyle : new LinearGaugeMarkerTextStyle().UpdateMarkerTextStyle(axisRenderer?.ThemeStyle?.FontFamily ?? string.Empty);
            LinearGaugeFontSettings font = new LinearGaugeFontSettings().UpdateFontStyle(textStyle.Size, textStyle.FontFamily, textStyle.FontStyle, textStyle.FontWeight, string.Empty);
            Size textSize = this.helper?.CalculateTextWidth(pointer.Text, font) ?? new Size();
            // For Text markers the measured text size replaces the configured size in the
            // cross-axis offsets below; other marker types use the configured width and height.
            double pointerWidthValue = (pointer.MarkerType == MarkerType.Text) ? textSize.Width : pointer.Width;
            double pointerHeightValue = (pointer.MarkerType == MarkerType.Text) ? textSize.Width : pointer.Height;

            // Vertical Placement
            if (this.parent?.Orientation == Orientation.Vertical)
            {
                if (pointer.Position == Position.Auto)
                {
                    // Auto position picks the cross-axis anchor from placement. On an opposed
                    // axis, Far sits right of the labels, Center right of the ticks, and anything
                    // else at the line. Otherwise Center uses the tick bounds' X, Near the label
                    // bounds' X, and anything else the line's X.
                    x = axis.OpposedPosition ? placement == Placement.Far ? labelBounds.X + labelBounds.Width : placement == Placement.Center ? tickBounds.X + tickBounds.Width : bounds.X : placement switch
                    {
                        Placement.Center => tickBounds.X,
                        Placement.Near => labelBounds.X,
                        _ => bounds.X,
                    };
                    // Shifts the marker by the border width, outward for Far on a normal axis and
                    // inward for Near on an opposed axis, then adds the offset.
                    x = !axis.OpposedPosition ? (pointer.Placement == Placement.Far ? x + border.Width : x - border.Width) + pointerOffset
                        : ((pointer.Placement == Placement.Near) ? x - border.Width : x + border.Width) + pointerOffset;
                }
                else
                {
                    // Explicit positions are measured from the line. Inside on a normal axis and
                    // Outside on an opposed axis step back by half the line width plus the marker
                    // width. Triangles do not step back the marker width: with X 100, line width 4
                    // and marker width 10, a circle gets 88 and a triangle 98.
                    x = pointer.Position switch
                    {
                        Position.Cross => bounds.X - (pointerWidthValue / 2) - pointerOffset,
                        Position.Inside when !axis.OpposedPosition => bounds.X - (bounds.Width / 2) - ((pointer.MarkerType != MarkerType.InvertedTriangle && pointer.MarkerType != MarkerType.Triangle) ? pointerWidthValue : 0) - pointerOffset,
                        Position.Outside when axis.OpposedPosition => bounds.X - (bounds.Width / 2) - ((pointer.MarkerType != MarkerType.InvertedTriangle && pointer.MarkerType != MarkerType.Triangle) ? pointerWidthValue : 0) - pointerOffset,
                        _ => bounds.X + (bounds.Width / 2) + pointerOffset,
                    };
                }

                // The stored value becomes a fraction of the axis line and is scaled into the
                // line's height: a coefficient of 0.25 on a line at Y 50 with height 200 gives Y
                // 100.
                y = GaugeHelper.ValueToCoefficient(this.parent.Axes[axisIndex].AxisValues.PointerValue?[pointerIndex] ?? 0, axis, this.parent.Orientation, visibleRange, this.parent.Container.Type) * bounds.Height + bounds.Y;
            }
            else
            {
                if (pointer.Position == Position.Auto)
                {
                    // Horizontal counterpart of the vertical anchor selection: on a normal axis
                    // Near places the marker one label height above the labels' Y.
                    y = axis.OpposedPosition ? (placement == Placement.Far) ? labelBounds.Y : (placement == Placement.Center) ? tickBounds.Y + tickBounds.Height : bounds.Y
                        : (placement switch
                        {
                            Placement.Center => tickBounds.Y,
                            Placement.Near => labelBounds.Y - labelBounds.Height,
                            _ => bounds.Y,
                        });
                    // Applies the border width and offset on the vertical axis, with the same
                    // rules as the vertical-orientation case.
                    y = !axis.OpposedPosition ? (pointer.Placement == Placement.Far ? y + border.Width : y - border.Width) + pointerOffset
                        : ((pointer.Placement == Placement.Near) ? y - border.Width : y + border.Width) + pointerOffset;
                }
                else
                {
                    // Explicit positions are measured from the line's Y. Inside on a normal axis
                    // and Outside on an opposed axis step up by half the line height plus the
                    // marker height, except for triangles.
                    y = pointer.Position switch
                    {
                        Position.Cross => bounds.Y - (pointerHeightValue / 2) - pointerOffset,
                        Position.Inside when !axis.OpposedPosition => bounds.Y - (bounds.Height / 2) - ((pointer.MarkerType != MarkerType.InvertedTriangle && pointer.MarkerType != MarkerType.Triangle) ? pointerHeightValue : 0) - pointerOffset,
                        Position.Outside when axis.OpposedPosition => bounds.Y - (bounds.Height / 2) - ((pointer.MarkerType != MarkerType.InvertedTriangle && pointer.MarkerType != MarkerType.Triangle) ? pointerHeightValue : 0) - pointerOffset,
                        _ => bounds.Y + (bounds.Height / 2) + pointerOffset,
                    };
                }

                // The stored value maps onto the line's width, so the marker moves along X in a
                // horizontal gauge.
                x = GaugeHelper.ValueToCoefficient(this.parent?.Axes[axisIndex].AxisValues.PointerValue?[pointerIndex] ?? 0, axis, this.parent?.Orientation ?? Orientation.Vertical, visibleRange, this.parent?.Container.Type ?? 0) * bounds.Width + bounds.X;
            }

            // PointerBounds is null after Dispose, so nothing is added then.
            if (this.PointerBounds == null)
            {
                return;
            }

            // The rectangle keeps the configured pointer width and height, not the measured text
            // size, which was only used for the offsets above.
            this.PointerBounds.Add((axis.Minimum == axis.Maximum) ? new DomRect() :
            new DomRect()
            {
                Height = pointer.Height,
                Width = pointer.Width,
                X = x,
                Y = y
            });
        }

        /// <summary>
        /// Calculates the bar position bounds for a pointer.
        /// </summary>
        /// <param name="axis">Axis containing the pointer configuration.</param>
        /// <param name="axisIndex">Index of the current axis.</param>
        /// <param name="pointer">Pointer configuration providing bar settings.</param>
        /// <param name="pointerIndex">Index of the pointer within the axis.</param>
        /// <returns>None</returns>
        internal void CalculateBarBounds(LinearGaugeAxis axis, int axisIndex, LinearGaugePointer pointer, int pointerIndex)
        {
            AxisRenderer? axisRenderer = this.parent?.AxisRender;
            axisRenderer ??= default!;
            double x, y;
            double interval;
            // Fixed gap between the axis line and the bar, used only when the container has no
            // width (vertical) or height (horizontal).
            double position = 10;
            double pointerOffset = Convert.ToDouble(pointer.Offset, CultureInfo.InvariantCulture);
            RectOptions? lineBoundsValue = axisRenderer.LineBounds?[axisIndex];
            RectOptions lineBounds = lineBoundsValue ?? new RectOptions();
            VisibleRange? visibleRangeValue = axisRenderer.VisibleRange?[axisIndex];
            VisibleRange visibleRange = visibleRangeValue ?? new VisibleRange();
            DomRect? containerBoundsValue = axisRenderer.ContainerBounds;
            DomRect containerBounds = containerBoundsValue ?? new DomRect();
            Orientation orientation = this.parent?.Orientation ?? Orientation.Vertical;
            double height, width;
            if (orientation == Orientation.Vertical)
            {
                if (pointer.Position == Position.Auto)
                {
                    // Auto position centres the bar in the container when the container has a
                    // width: container X 40 and width 30 with a 10-wide bar gives X 50. Without a
                    // container width, the bar sits beside the line, on the side set by
                    // OpposedPosition.
                    x = (containerBounds.Width > 0) ? containerBounds.X + ((containerBounds.Width / 2) - (pointer.Width / 2)) : !axis.OpposedPosition ? lineBounds.X + position : (lineBounds.X - pointer.Width - position);
                    x += pointerOffset;
                }
                else
                {
                    // Explicit positions follow the same rules as markers, always using the
                    // configured bar width.
                    x = pointer.Position switch
                    {
                        Position.Cross => lineBounds.X - (pointer.Width / 2) - pointerOffset,
                        Position.Inside when !axis.OpposedPosition => lineBounds.X - (lineBounds.Width / 2) - pointer.Width - pointerOffset,
                        Position.Outside when axis.OpposedPosition => lineBounds.X - (lineBounds.Width / 2) - pointer.Width - pointerOffset,
                        _ => lineBounds.X + (lineBounds.Width / 2) + pointerOffset,
                    };
                }

                // Bar Placement
                y = GaugeHelper.ValueToCoefficient(this.parent?.Axes[axisIndex].AxisValues.PointerValue?[pointerIndex] ?? 0, axis, orientation, visibleRange, this.parent?.Container.Type ?? 0) * lineBounds.Height + lineBounds.Y;
                // Pixel position of the visible minimum; the bar spans from here to the pointer
                // value.
                interval = GaugeHelper.ValueToCoefficient(visibleRange.Min, axis, orientation, visibleRange, this.parent?.Container.Type ?? 0) * lineBounds.Height + lineBounds.Y;
                // Bar length is the pixel distance between the minimum and the value: a minimum at
                // 300 and a value at 100 gives height 200 with top 100.
                height = Math.Abs(interval - y);
                // An inversed axis, outside a thermometer container, starts the bar at the
                // minimum's pixel instead of the value's pixel.
                y = ((this.parent?.Container.Type == ContainerType.Thermometer) || !axis.IsInversed) ? y : interval;
                width = pointer.Width;
            }
            else
            {
                if (pointer.Position == Position.Auto)
                {
                    // Horizontal counterpart of the auto centring, using the container height and
                    // bar height.
                    y = (containerBounds.Height > 0) ? containerBounds.Y + ((containerBounds.Height / 2) - (pointer.Height / 2)) : !axis.OpposedPosition ? lineBounds.Y + position : (lineBounds.Y - pointer.Height - position);
                    y += pointerOffset;
                }
                else
                {
                    // Explicit positions on a horizontal axis are measured from the line's Y with
                    // the configured bar height.
                    y = pointer.Position switch
                    {
                        Position.Cross => lineBounds.Y - (pointer.Height / 2) - pointerOffset,
                        Position.Inside when !axis.OpposedPosition => lineBounds.Y - (lineBounds.Height / 2) - pointer.Height - pointerOffset,
                        Position.Outside when axis.OpposedPosition => lineBounds.Y - (lineBounds.Height / 2) - pointer.Height - pointerOffset,
                        _ => lineBounds.Y + (lineBounds.Height / 2) + pointerOffset,
                    };
                }

                // Bar Placement
                height = pointer.Height;
                // The bar starts at the pixel of the visible minimum and extends to the pixel of
                // the stored value.
                x = GaugeHelper.ValueToCoefficient(visibleRange.Min, axis, orientation, visibleRange, this.parent?.Container.Type ?? 0) * lineBounds.Width + lineBounds.X;
                interval = GaugeHelper.ValueToCoefficient(this.parent?.Axes[axisIndex].AxisValues.PointerValue?[pointerIndex] ?? 0, axis, orientation, visibleRange, this.parent?.Container.Type ?? 0) * lineBounds.Width + lineBounds.X;
                // Absolute difference, so the width stays positive when the value maps left of the
                // minimum.
                width = Math.Abs(interval - x);
                // On an inversed axis outside a thermometer container, the left edge moves to the
                // value's pixel.
                x = ((this.parent?.Container.Type == ContainerType.Thermometer) || !axis.IsInversed) ? x : interval;
            }

            // PointerBounds is null after Dispose, so nothing is added then.
            if (this.PointerBounds == null)
            {
                return;
            }

            // The rectangle carries the span computed above rather than the configured pointer
            // length.
            this.PointerBounds.Add((axis.Minimum == axis.Maximum) ? new DomRect() :
            new DomRect()
            {
                X = x,
                Y = y,
                Height = height,
                Width = width,
            });
        }

        /// <summary>
        /// Builds draw options for each pointer from the bounds held by the parent's axis renderer;
        /// pointers with no bounds entry at their index are skipped.
        /// </summary>
        internal void DrawPointers(LinearGaugeAxis axis, int axisIndex)
        {
            // A fresh list keeps options from an earlier draw out of this one.
            this.PointerOptions = new List<RectOptions>();
            LinearGaugePointer pointer;
            for (int pointerIndex = 0; pointerIndex < axis.Pointers?.Count; pointerIndex++)
            {
                pointer = axis.Pointers[pointerIndex];
                // Also protects against a null renderer, a null bounds list or too few entries,
                // since a lifted comparison with null is false.
                if (this.parent?.AxisRender?.PointerBounds?[axisIndex]?.Count > pointerIndex)
                {
                    // Every type other than Bar is drawn as a marker.
                    if (pointer.Type == Point.Bar)
                    {
                        this.DrawBarPointer(axisIndex, pointer, pointerIndex);
                    }
                    else
                    {
                        this.DrawMarkerPointer(axis, axisIndex, pointer, pointerIndex);
                    }
                }
            }
        }

        /// <summary>
        /// To destroy the pointer renderer
        /// </summary>
        internal void Dispose()
        {
            // Drops every reference held by this instance; only the parameterless-constructor path
            // and null checks in the methods above avoid dereferencing them afterwards.
            this.parent = null;
            this.PointerBounds = null!;
            this.PointerOptions = null!;
            this.culture = null!;
            this.helper = null!;
        }

        /// <summary>
        /// Null or empty stroke, label and dash array become empty strings; path and image URL are
        /// stored as given.
        /// </summary>
        private static RectOptions CreateRectOptions(
        string id,
        string fill,
        double opacity,
        double x,
        double y,
        string? stroke,
        double strokeWidth,
        string? dashArray,
        string? path,
        double height,
        double width,
        ContainerType type,
        string rcolor,
        string lcolor,
        int index,
        string? label,
        string? image)
        {
            return new RectOptions
            {
                Id = id,
                Fill = fill,
                Opacity = opacity,
                X = x,
                Y = y,
                Stroke = string.IsNullOrEmpty(stroke) ? string.Empty : stroke,
                StrokeWidth = strokeWidth,
                Path = path,
                Height = height,
                Width = width,
                Type = type,
                RadialColor = rcolor,
                LinearColor = lcolor,
                AxisIndex = index,
                Label = string.IsNullOrEmpty(label) ? string.Empty : label,
                ImageUrl = image,
                DashArray = string.IsNullOrEmpty(dashArray) ? string.Empty : dashArray
            };
        }

        private void DrawMarkerPointer(LinearGaugeAxis axis, int axisIndex, LinearGaugePointer pointer, int pointerIndex)
        {
            string pointerColor = string.Empty;
            RectOptions options = new();
            // A linear gradient takes precedence over a radial one for markers.
            if (pointer.LinearGradient != null)
            {
                pointerColor = this.GetPointerLinearGradientColor(pointer);
            }

            // The radial gradient is used only when no linear colour was produced and a radius is
            // set.
            if (pointer.RadialGradient != null && string.IsNullOrEmpty(pointerColor) && !string.IsNullOrEmpty(pointer.RadialGradient.Radius))
            {
                pointerColor = this.GetPointerRadialGradientColor(pointer);
            }

            var markerType = pointer.MarkerType;
            // A triangle's direction follows its side. Triangle becomes InvertedTriangle for
            // Outside on a normal axis, Inside on an opposed axis, or Cross. InvertedTriangle
            // becomes Triangle for Inside on a normal axis or Outside on an opposed axis. All
            // other combinations keep the configured type.
            if (pointer.MarkerType == MarkerType.InvertedTriangle || pointer.MarkerType == MarkerType.Triangle)
            {
                markerType = ((pointer.Position == Position.Outside && !axis.OpposedPosition) ||
                     (pointer.Position == Position.Inside && axis.OpposedPosition) ||
                      pointer.Position == Position.Cross) && pointer.MarkerType == MarkerType.Triangle ? MarkerType.InvertedTriangle :
                      ((pointer.Position == Position.Inside && !axis.OpposedPosition) ||
                     (pointer.Position == Position.Outside && axis.OpposedPosition)) && pointer.MarkerType == MarkerType.InvertedTriangle ?
                      MarkerType.Triangle : pointer.MarkerType;
            }

            if (this.parent?.AxisRender?.PointerBounds?[axisIndex]?.Count > pointerIndex)
            {
                // The helper turns the bounds into a shape; a degenerate axis gets a zero size. If
                // the helper is null after Dispose, an empty option is used.
                options = this.helper?.CalculateShapes(
                    this.parent.AxisRender.PointerBounds[axisIndex][pointerIndex],
                    markerType,
                    (axis.Minimum == axis.Maximum) ? new Size()
                        : new Size()
                        {
                            Width = axis.Pointers?[pointerIndex].Width ?? 0,
                            Height = axis.Pointers?[pointerIndex].Height ?? 0
                        },
                    axis.Pointers?[pointerIndex].ImageUrl ?? string.Empty,
                    this.parent.Orientation,
                    axis,
                    axisIndex,
                    axis.Pointers?[pointerIndex] ?? new LinearGaugePointer(),
                    pointerIndex,
                    this.parent.ID ?? string.Empty,
                    this.parent.AxisRender.ThemeStyle?.FontFamily ?? string.Empty) ?? new RectOptions();

                options.AxisIndex = axisIndex;
                options.LinearColor = this.pointerLinearstring;
                options.RadialColor = this.pointerRadialString;
                // The marker label uses the pointer's own PointerValue, formatted with the
                // invariant culture.
                options.Label = "Pointer : " + pointer.PointerValue.ToString(this.culture);
                options.DashArray = string.IsNullOrEmpty(options.DashArray) ? string.Empty : options.DashArray;
                // Fill falls back from the gradient reference, to the pointer colour, to the
                // theme's pointer colour.
                options.Fill = !string.IsNullOrEmpty(pointerColor) ? pointerColor : !string.IsNullOrEmpty(pointer.Color) ? pointer.Color : this.parent.AxisRender.ThemeStyle?.PointerColor;
                this.PointerOptions?.Add(options);
            }
        }

        private void DrawBarPointer(int axisIndex, LinearGaugePointer pointer, int pointerIndex)
        {
            if (this.parent != null && this.parent.AxisRender != null)
            {
                string pointerColor = string.Empty;
                string path = string.Empty;
                ContainerRenderer pointerContainer = new ContainerRenderer();
                double? strokeWidth;
                // Both gradients are checked in turn. When both are set, the radial result
                // replaces the linear one, even when the radial result is empty because no radius
                // is set.
                if (pointer.LinearGradient != null)
                {
                    pointerColor = this.GetPointerLinearGradientColor(pointer);
                }

                if (pointer.RadialGradient != null)
                {
                    pointerColor = this.GetPointerRadialGradientColor(pointer);
                }

                RectOptions options;
                // Thermometer bars get no path and are drawn from the rectangle alone; other
                // container types get an outline path built from the bounds.
                if (this.parent.Container.Type == ContainerType.Thermometer)
                {
                    // Id joins the gauge id, axis index, pointer type and pointer index, for
                    // example "gauge_AxisIndex_0_Bar_1" for a gauge id "gauge".
                    string id = this.parent.ID + "_AxisIndex_" + axisIndex.ToString() + "_" + pointer.Type.ToString() + "_" + pointerIndex.ToString();
                    string colors = (!string.IsNullOrEmpty(pointerColor)) ? pointerColor : !string.IsNullOrEmpty(pointer.Color) ? pointer.Color : this.parent.AxisRender.ThemeStyle?.PointerColor ?? string.Empty;
                    double opacity = pointer.Opacity;
                    double pointerX = this.parent.AxisRender.PointerBounds != null ? this.parent.AxisRender.PointerBounds[axisIndex][pointerIndex].X : 0;
                    double pointerY = this.parent.AxisRender.PointerBounds != null ? this.parent.AxisRender.PointerBounds[axisIndex][pointerIndex].Y : 0;
                    string stroke = pointer.Border?.Color ?? string.Empty;
                    strokeWidth = pointer?.Border?.Width;
                    // A missing border width becomes 0.
                    double strokeWidthValue = strokeWidth != null ? strokeWidth ?? 0 : 0;
                    string dashArray = pointer?.Border?.DashArray ?? string.Empty;
                    double height = this.parent.AxisRender.PointerBounds != null ? this.parent.AxisRender.PointerBounds[axisIndex][pointerIndex].Height : 0;
                    double width = this.parent.AxisRender.PointerBounds != null ? this.parent.AxisRender.PointerBounds[axisIndex][pointerIndex].Width : 0;
                    ContainerType pointerToken = this.parent.Container.Type;
                    string radialColor = this.pointerRadialString;
                    string linearColor = this.pointerLinearstring;
                    int axisIndexValue = axisIndex;
                    // The bar label uses the value stored for this pointer by
                    // CalculatePointerBounds.
                    string label = "Pointer :" + this.parent.Axes[axisIndex].AxisValues.PointerValue?[pointerIndex].ToString(this.culture);
                    string image = pointer?.ImageUrl ?? string.Empty;
                    options = CreateRectOptions(id, colors, opacity, pointerX, pointerY, stroke, strokeWidthValue, dashArray, null, height, width, pointerToken, radialColor, linearColor, axisIndexValue, label, image);
                }
                else
                {
                    // The path depends on the container type, orientation, container width, corner
                    // radius and the stored pointer value, all passed to GetBox.
                    path = pointerContainer.GetBox(this.parent.AxisRender.PointerBounds?[axisIndex][pointerIndex] ?? new DomRect(), this.parent.Container.Type, this.parent.Orientation, Point.Bar, this.parent.Container.Width, this.parent.Axes[axisIndex], this.parent.Container.RoundedCornerRadius, this.parent.Axes[axisIndex].AxisValues.PointerValue?[pointerIndex]);
                    string id = this.parent.ID + "_AxisIndex_" + axisIndex.ToString() + "_" + pointer.Type.ToString() + "_" + pointerIndex.ToString();
                    string colors = (!string.IsNullOrEmpty(pointerColor)) ? pointerColor : !string.IsNullOrEmpty(pointer.Color) ? pointer.Color : this.parent.AxisRender.ThemeStyle?.PointerColor ?? string.Empty;
                    double opacity = pointer.Opacity;
                    double pointerX = this.parent.AxisRender.PointerBounds != null ? this.parent.AxisRender.PointerBounds[axisIndex][pointerIndex].X : 0;
                    double pointerY = this.parent.AxisRender.PointerBounds != null ? this.parent.AxisRender.PointerBounds[axisIndex][pointerIndex].Y : 0;
                    string stroke = pointer?.Border?.Color ?? string.Empty;
                    strokeWidth = pointer?.Border?.Width;
                    double strokeWidthValue = strokeWidth != null ? strokeWidth ?? 0 : 0;
                    string dashArray = pointer?.Border?.DashArray ?? string.Empty;
                    double height = this.parent.AxisRender.PointerBounds != null ? this.parent.AxisRender.PointerBounds[axisIndex][pointerIndex].Height : 0;
                    double width = this.parent.AxisRender.PointerBounds != null ? this.parent.AxisRender.PointerBounds[axisIndex][pointerIndex].Width : 0;
                    ContainerType pointerToken = this.parent.Container.Type;
                    string radialColor = this.pointerRadialString;
                    string linearColor = this.pointerLinearstring;
                    int axisIndexValue = axisIndex;
                    string label = "Pointer :" + this.parent.Axes[axisIndex].AxisValues.PointerValue?[pointerIndex].ToString(this.culture);
                    string image = pointer?.ImageUrl ?? string.Empty;
                    options = CreateRectOptions(id, colors, opacity, pointerX, pointerY, stroke, strokeWidthValue, dashArray, path, height, width, pointerToken, radialColor, linearColor, axisIndexValue, label, image);
                }

                this.PointerOptions?.Add(options);
            }
        }

        private string GetPointerRadialGradientColor(LinearGaugePointer pointer)
        {
            // Reset first, so an early return leaves no id from an earlier pointer.
            this.pointerRadialString = string.Empty;
            if (pointer.RadialGradient == null)
            {
                return string.Empty;
            }

            RadialGradient gradient = pointer.RadialGradient!;
            // Rewrites the gradient in place. A radius without '%' is parsed as an integer and
            // gets '%' appended, so "50" becomes "50%". Later calls then see "50%" and leave it
            // alone. A non-integer value such as "12.5" makes int.Parse throw a FormatException.
            gradient.Radius = !string.IsNullOrEmpty(gradient.Radius) ? gradient.Radius.Contains('%', StringComparison.InvariantCulture) ? gradient.Radius : int.Parse(gradient.Radius, CultureInfo.InvariantCulture).ToString(this.culture) + "%" : string.Empty;
            if (gradient.OuterPosition != null)
            {
                gradient.OuterPosition.X = !string.IsNullOrEmpty(gradient.OuterPosition.X) ? this.ProcessGradientString(gradient.OuterPosition.X) : string.Empty;
                gradient.OuterPosition.Y = !string.IsNullOrEmpty(gradient.OuterPosition.Y) ? this.ProcessGradientString(gradient.OuterPosition.Y) : string.Empty;
            }

            if (gradient.InnerPosition != null)
            {
                gradient.InnerPosition.X = !string.IsNullOrEmpty(gradient.InnerPosition.X) ? this.ProcessGradientString(gradient.InnerPosition.X) : string.Empty;
                gradient.InnerPosition.Y = !string.IsNullOrEmpty(gradient.InnerPosition.Y) ? this.ProcessGradientString(gradient.InnerPosition.Y) : string.Empty;
            }

            // The id is set when any of the gradient settings is non-empty, and built from the
            // gauge id.
            this.pointerRadialString = string.IsNullOrEmpty(gradient.Radius) && string.IsNullOrEmpty(gradient.OuterPosition?.X) && string.IsNullOrEmpty(gradient.OuterPosition?.Y) && string.IsNullOrEmpty(gradient.OuterPosition?.X) && string.IsNullOrEmpty(gradient.InnerPosition?.Y) ? string.Empty : this.parent?.ID + "_pointer_radialGradient";
            // The fill reference is returned only when a radius is set, even if the id was set
            // from positions alone.
            return !string.IsNullOrEmpty(gradient.Radius) ? "url(#" + this.pointerRadialString + ")" : string.Empty;
        }

        private string GetPointerLinearGradientColor(LinearGaugePointer pointer)
        {
            this.pointerLinearstring = string.Empty;
            // Callers only reach this when LinearGradient is non-null.
            LinearGradient gradient = pointer.LinearGradient!;
            gradient.StartValue = !string.IsNullOrEmpty(gradient.StartValue) ? this.ProcessGradientString(gradient.StartValue) : string.Empty;
            gradient.EndValue = !string.IsNullOrEmpty(gradient.EndValue) ? this.ProcessGradientString(gradient.EndValue) : string.Empty;
            // String concatenation treats a null gauge id as empty, giving
            // "_pointer_linearGradient" in that case.
            this.pointerLinearstring = (!string.IsNullOrEmpty(gradient.StartValue) || !string.IsNullOrEmpty(gradient.EndValue)) ? this.parent?.ID + "_pointer_linearGradient" : string.Empty;
            // The fill is a reference to the gradient definition, for example
            // "url(#gauge_pointer_linearGradient)" for a gauge id "gauge".
            return !string.IsNullOrEmpty(this.pointerLinearstring) ? "url(#" + this.pointerLinearstring + ")" : string.Empty;
        }

        private string ProcessGradientString(string gradientValue)
        {
            // Values that already contain '%' pass through unchanged; "30" becomes "30%"; a
            // non-integer such as "abc" makes int.Parse throw a FormatException.
            return gradientValue.Contains('%', StringComparison.InvariantCulture) ? gradientValue : int.Parse(gradientValue, CultureInfo.InvariantCulture).ToString(this.culture) + "%";
        }

        /// <summary>
        /// Resets each pointer's previous value to its axis minimum; CalculatePointerBounds reads
        /// this previous value when it picks a start value.
        /// </summary>
        internal void SetPointerPreviousValue()
        {
            if (this.parent != null)
            {
                // A null Axes collection gives a count of 0, so the loop does not run.
                for (int i = 0; i < (this.parent.Axes != null ? this.parent.Axes.Count : 0); i++)
                {
                    LinearGaugeAxis? pointerAxis = this.parent.Axes?[i];
                    pointerAxis ??= default!;
                    for (int pointerIndex = 0; pointerIndex < pointerAxis.Pointers?.Count; pointerIndex++)
                    {
                        // Null entries in the pointer collection are skipped.
                        if (pointerAxis.Pointers?[pointerIndex] != null)
                        {
                            pointerAxis.Pointers[pointerIndex].PreviousValue = pointerAxis.Minimum;
                        }
                    }
                }
            }
        }
    }
}
