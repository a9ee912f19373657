/*
 * Computes where the gauge's container sits and what shape it takes, then stores the result on the
 * parent gauge's axis renderer for drawing. RenderContainer reads the container settings, axes,
 * orientation, theme and the axis renderer's ActualRect. From these it derives a bounding box,
 * writes it to ContainerBounds, and fills TypeContainerOptions with either plain rectangle
 * coordinates or a path string from GetBox. GetBox turns a box into an SVG path for thermometer or
 * rounded-rectangle shapes. It can also take a pointer value and Point type, and returns an empty
 * string when that value is outside the accepted axis range. All state comes through Parent, which
 * Dispose clears.
 */
using System;
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Syncfusion.PdfExport;
using Syncfusion.Blazor.LinearGauge.Internal;

namespace Syncfusion.Blazor.LinearGauge.Internal
{
    /// <summary>
    /// Renders the Linear Gauge container and its associated SVG path elements.
    /// Handles layout calculation, path generation, and drawing for container shapes.
    /// </summary>
    internal sealed class ContainerRenderer
    {
        // * Private fields
        /// <summary>
        /// Used to separate path properties.
        /// </summary>
        private const string SPACE = " ";

        /// <summary>
        /// It contains the culture info.
        /// </summary>
        private System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.InvariantCulture;

        // * Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ContainerRenderer"/> class for rendering Linear Gauge containers.
        /// </summary>
        internal ContainerRenderer()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ContainerRenderer"/> class for rendering Linear Gauge containers.
        /// </summary>
        /// <param name="parentEle">The <see cref="SfLinearGauge" /> build the container</param>
        internal ContainerRenderer(SfLinearGauge parentEle)
        {
            // Only this constructor supplies Parent; with the parameterless one, every
            // null-conditional Parent access in RenderContainer yields zeros or nulls until Parent
            // is assigned.
            Parent = parentEle;
        }

        // * Public API (properties)

        /// <summary>
        /// Gets or sets parent reference.
        /// </summary>
        [CascadingParameter]
        internal SfLinearGauge? Parent { get; set; }

        // * Public API (methods)

        /// <summary>
        /// Draw the container and its settings such as layout calculation and appending the boxes for its types like normal, thermometer, and roundedrectangle.
        /// </summary>
        internal void RenderContainer()
        {
            // Thermometer bulb length, width plus width/2/π: with Container.Width 30 this is 30 +
            // 15/π ≈ 34.77, and GetBox uses the same formula for the bulb arc radius.
            double radiusToWidth = (Parent?.Container.Width ?? 0) + ((Parent?.Container.Width ?? 0) / 2D / Math.PI);
            // Half the container width, the radius of the thermometer's far end cap; 15 for a
            // width of 30.
            double offset = (Parent?.Container.Width ?? 0) / 2D;
            // The box is laid out only when at least one axis spans a non-empty range; with no
            // axes, or only axes whose Minimum equals Maximum, ContainerBounds gets a default
            // DomRect instead of the computed box.
            bool enableContainer = false;
            for (int i = 0; i < Parent?.Axes.Count; i++)
            {
                if (Parent.Axes[i].Minimum != Parent.Axes[i].Maximum)
                {
                    enableContainer = true;
                }
            }

            // Container Calculation - Start
            double marginValue = 20;
            // Border allowance when margins are off: the vertical layout subtracts it for every
            // shape, the horizontal layout only for thermometers.
            double borderStroke = 10;
            double x, y, width, height;
            string boxPath;
            // The themed ContainerBackground is used only when BackgroundColor is exactly
            // "transparent" and Theme is one of the listed themes; in every other case, including
            // transparent under another theme, BackgroundColor is used as given.
            var backgroundColor = Parent?.Container.BackgroundColor != "transparent" || (Parent?.Theme != Theme.HighContrast && Parent?.Theme != Theme.HighContrastLight && Parent?.Theme != Theme.MaterialLight && Parent?.Theme != Theme.Material3 && Parent?.Theme != Theme.Material3Dark && Parent?.Theme != Theme.Bootstrap5Dark && Parent?.Theme != Theme.FluentDark && Parent?.Theme != Theme.TailwindDark && Parent?.Theme != Theme.BootstrapDark && Parent?.Theme != Theme.FabricDark) ? Parent?.Container.BackgroundColor : Parent?.AxisRender?.ThemeStyle?.ContainerBackground;
            // Parent?.Orientation equals Vertical only when Parent is not null, so this branch
            // dereferences Parent directly.
            if (Parent?.Orientation == Orientation.Vertical)
            {
                if (Parent.AllowMargin)
                {
                    height = Parent.AxisRender?.ActualRect.Height ?? 0;
                    // A positive Container.Height fixes the length; otherwise the container takes
                    // three quarters of the axis area, since (h/2 - h/8) * 2 = 0.75h, e.g. 300 for
                    // a height of 400.
                    height = (Parent.Container.Height > 0 ? Parent.Container.Height : ((height / 2 - height / 2 / 4) * 2));
                    width = Parent.Container.Width;
                    // Thermometers shorten the tube so the bulb and end cap fit: with height 300
                    // and width 30, 300 - 2 * 34.77 - 15 ≈ 215.45.
                    height = Parent.Container.Type == ContainerType.Thermometer ? height - (radiusToWidth * 2) - offset : height;
                }
                else
                {
                    // Without margins the length is the axis area height less the title's Y
                    // position, then less the border allowance.
                    height = (Parent.AxisRender?.ActualRect.Height ?? 0) - (Parent.AxisRender?.TitleOptions?.Y ?? 0);
                    width = Parent.Container.Width;
                    height = Parent.Container.Type == ContainerType.Thermometer ? height - (radiusToWidth * 2) - offset - borderStroke
                       : height - borderStroke;
                }

                // Centres the container across the axis area's width, then shifts it by
                // Container.Offset.
                x = (Parent.AxisRender?.ActualRect.X ?? 0) + (((Parent.AxisRender?.ActualRect.Width ?? 0) / 2) - (Parent.Container.Width / 2)) + Parent.Container.Offset;
                // Centres along the height; for thermometers the centred length is the tube plus
                // twice the bulb length less the cap, so the whole shape is centred, not just the
                // tube.
                y = (Parent.AxisRender?.ActualRect.Y ?? 0) + (((Parent.AxisRender?.ActualRect.Height ?? 0) / 2) - (Parent.Container.Type == ContainerType.Thermometer ? (height + (radiusToWidth * 2) - offset) / 2 : height / 2D));
            }
            else
            {

                // In horizontal layout Container.Height sets the length along the axis and
                // Container.Width becomes the thickness.
                if (Parent != null && Parent.AllowMargin)
                {
                    // Same three-quarter rule as the vertical case, applied to the axis area
                    // width.
                    width = Parent.Container.Height > 0 ? Parent.Container.Height : (((Parent.AxisRender?.ActualRect.Width ?? 0) / 2 - (Parent.AxisRender?.ActualRect.Width ?? 0) / 2 / 4) * 2);
                    width = Parent.Container.Type == ContainerType.Thermometer ? width - (radiusToWidth * 2) - offset : width;
                }
                else
                {
                    // Without margins the length is the axis area width less a fixed 20; only
                    // thermometers also lose the border allowance and the bulb and cap lengths.
                    width = (Parent?.AxisRender?.ActualRect.Width ?? 0) - marginValue;
                    width = Parent?.Container.Type == ContainerType.Thermometer ? width - (radiusToWidth * 2) - offset - borderStroke
                       : width;
                }

                // Centres the shape horizontally; for thermometers the half-length subtracted is
                // (width - 2 * bulb length + cap) / 2.
                x = (Parent?.AxisRender?.ActualRect.X ?? 0) + ((Parent?.AxisRender?.ActualRect.Width ?? 0) / 2 - ((Parent?.Container.Type == ContainerType.Thermometer) ? ((width) - (radiusToWidth * 2) + offset) / 2 : width / 2D));
                // Centres a band of Container.Width thickness across the axis area's height,
                // shifted by Container.Offset.
                y = (Parent?.AxisRender?.ActualRect.Y ?? 0) + ((Parent?.AxisRender?.ActualRect.Height ?? 0) / 2 - (Parent?.Container.Width ?? 0) / 2) + (Parent?.Container.Offset ?? 0);
                // The horizontal container's height is always the configured thickness.
                height = Parent?.Container.Width ?? 0;
            }

            // Bounds are stored only when an axis renderer exists; the drawing options below read
            // them back from it.
            if (Parent?.AxisRender != null)
            {
                Parent.AxisRender.ContainerBounds = !enableContainer ? new DomRect() : new DomRect()
                {
                    X = x,
                    Y = y,
                    Width = width,
                    Height = height
                };
            }

            // A null renderer or null bounds makes this lifted comparison false, and so does a
            // non-positive width, for example after the bulb and margin subtractions on a small
            // area; nothing is built then.
            if (Parent?.AxisRender?.ContainerBounds?.Width > 0)
            {
                // Normal containers are drawn from plain coordinates, so no path is generated.
                if (Parent.Container.Type == ContainerType.Normal)
                {
                    // Id joins gauge ID and type, e.g. gauge1_Normal_Layout; a null or empty
                    // border colour falls back to the theme's ContainerBorderColor.
                    Parent.AxisRender.TypeContainerOptions = new RectOptions
                    {
                        Type = ContainerType.Normal,
                        Id = Parent.ID + "_" + Parent.Container.Type + "_Layout",
                        Fill = backgroundColor,
                        Opacity = 1,
                        Stroke = string.IsNullOrEmpty(Parent.Container.Border?.Color) ? Parent.AxisRender.ThemeStyle?.ContainerBorderColor : Parent.Container.Border.Color,
                        StrokeWidth = Parent.Container.Border?.Width ?? 0,
                        X = x,
                        Y = y,
                        Height = height,
                        Width = width,
                        DashArray = Parent.Container.Border?.DashArray
                    };
                }
                else
                {
                    // No pointer value is passed, so GetBox's range check always passes; type and
                    // containerWidth are both 0, and Axes[0] supplies the range and IsInversed
                    // flag.
                    boxPath = GetBox(Parent.AxisRender.ContainerBounds, Parent.Container.Type, Parent.Orientation, 0, 0, Parent.Axes[0], Parent.Container.RoundedCornerRadius);
                    // Same styling as the plain rectangle, but the outline is carried in Path
                    // instead of X, Y, Width and Height.
                    Parent.AxisRender.TypeContainerOptions = new RectOptions
                    {
                        Type = Parent.Container.Type,
                        Id = Parent.ID + "_" + Parent.Container.Type + "_Layout",
                        Fill = backgroundColor,
                        Opacity = 1,
                        Stroke = string.IsNullOrEmpty(Parent?.Container?.Border?.Color) ? Parent?.AxisRender.ThemeStyle?.ContainerBorderColor : Parent.Container.Border.Color,
                        StrokeWidth = Parent?.Container.Border?.Width ?? 0,
                        Path = boxPath,
                        DashArray = Parent?.Container.Border?.DashArray
                    };

                }
            }
        }

        /// <summary>
        /// Calculates the SVG path string (d attribute) used to draw the container (e.g., normal box, thermometer, or rounded rectangle),
        /// based on the gauge's layout and pointer position.
        /// </summary>
        /// <param name="location">The bounding box defining the gauge container's layout region (in SVG coordinates).</param>
        /// <param name="boxName">Specifies the type of container shape to generate  (e.g., Normal, Thermometer, or RoundedRectangle).</param>
        /// <param name="orientation">Defines whether the gauge is vertically or horizontally.</param>
        /// <param name="type">Determines the gauge element type being rendered, typically used to distinguish between a bar or background layout.</param>
        /// <param name="containerWidth">The width (in pixels) of the container.</param>
        /// <param name="axis">The gauge axis model from which minimum and maximum range values are retrieved.</param>
        /// <param name="cornerRadius">Specifies the corner curvature (in pixels) used when rendering a rounded rectangle container.</param>
        /// <param name="pointerValue">The pointer (bar) value used to determine whether a path is generated for the given range.</param>
        /// <returns>
        /// A string containing the complete SVG <c>d</c> path command sequence representing the container's shape geometry.
        /// The returned path uses a combination of M (move), L (line), Q (quadratic Bézier curve), and A (arc) commands.
        /// </returns>
        internal string GetBox(DomRect location, ContainerType boxName, Orientation orientation, Point type, double containerWidth, LinearGaugeAxis axis, double cornerRadius, double? pointerValue = null)
        {
            // Stays empty for Normal containers and for pointer values outside the accepted range.
            var boxPath = string.Empty;
            // With a pointer value, thermometers accept Minimum ≤ value ≤ Maximum, while rounded
            // rectangles need value > Minimum, so a value at the minimum gets no rounded path; a
            // null value always passes.
            if (((pointerValue >= axis.Minimum && pointerValue <= axis.Maximum) && boxName == ContainerType.Thermometer) || (pointerValue == null) || ((pointerValue > axis.Minimum && pointerValue <= axis.Maximum) && boxName == ContainerType.RoundedRectangle))
            {
                if (boxName == ContainerType.Thermometer)
                {
                    // Thickness across the axis: the box's width when vertical, its height when
                    // horizontal.
                    var width = orientation == Orientation.Vertical ? location.Width : location.Height;
                    // Bulb arc radius, thickness plus thickness/2/π; 34.77 for a thickness of 30.
                    var negativeThermometerValue = width + ((width / 2D) / Math.PI);
                    // Radius of the semicircular cap at the tube's other end.
                    var negativeThermometerWidth = width / 2D;
                    if (orientation == Orientation.Vertical)
                    {
                        // Bulb length for containerWidth minus this box's bulb radius, applied to
                        // bars only; with containerWidth 0 it equals minus the bulb radius.
                        var lengthBeforeNegativeValue = (containerWidth + ((containerWidth / 2D) / Math.PI)) - negativeThermometerValue;
                        var lowerXAxis = type == Point.Bar ? location.Y + lengthBeforeNegativeValue : location.Y;
                        // Bars move their top end in by r - r/π, e.g. 15 - 4.77 ≈ 10.23 for a cap
                        // radius of 15.
                        var lowerXAxisProgress = type == Point.Bar ? location.Y + (negativeThermometerWidth - (negativeThermometerWidth / Math.PI)) : location.Y;
                        var lengthBetweenNegativeValue = location.Height;
                        // Starts bottom-left, draws the bulb arc (large-arc 1, sweep 0) across the
                        // bottom to the right edge, runs up the right side, closes the top with a
                        // semicircle back to the left edge, and closes the path; invariant culture
                        // keeps a decimal point, never a comma, in the SVG data.
                        boxPath = "M" +
                            (location.X).ToString(culture) + SPACE +
                            (lowerXAxis + lengthBetweenNegativeValue).ToString(culture) + " A " + negativeThermometerValue.ToString(culture) + SPACE +
                            (negativeThermometerValue).ToString(culture) + ", 0, 1, 0, " + (location.X + location.Width).ToString(culture) + SPACE +
                            (lowerXAxis + lengthBetweenNegativeValue).ToString(culture) + " L " + (location.X + location.Width).ToString(culture) + SPACE +
                            (lowerXAxisProgress).ToString(culture) + " A " + negativeThermometerWidth.ToString(culture) + SPACE +
                            (negativeThermometerWidth).ToString(culture) + ", 0, 1, 0, " + (location.X).ToString(culture) + SPACE +
                            (lowerXAxisProgress).ToString(culture) + " z ";

                    }
                    else
                    {
                        // Horizontal thermometers put the bulb on the left; a non-inversed bar
                        // shifts the start by the same bulb-length difference as the vertical
                        // case, otherwise it starts at the box's X.
                        var lengthBeforeNegativeValue = type == Point.Bar && !axis.IsInversed ? location.X - ((containerWidth + ((containerWidth / 2D) / Math.PI)) - negativeThermometerValue) : location.X;
                        // Bars shorten the run by r - r/π, as the vertical case does at its top
                        // end.
                        var lengthBetweenNegativeValue = type == Point.Bar ? location.Width - (negativeThermometerWidth - (negativeThermometerWidth / Math.PI)) : location.Width;
                        // Bulb arc from top to bottom at the start, line along the bottom, cap arc
                        // back up at the far end, then close.
                        boxPath = "M" +
                            (lengthBeforeNegativeValue).ToString(culture) + SPACE +
                            (location.Y).ToString(culture) + " A " + negativeThermometerValue.ToString(culture) + SPACE +
                            (negativeThermometerValue).ToString(culture) + ", 0, 1, 0, " + (lengthBeforeNegativeValue).ToString(culture) + SPACE +
                            (location.Y + location.Height).ToString(culture) + " L " + ((type == Point.Bar ? location.X : lengthBeforeNegativeValue) + lengthBetweenNegativeValue).ToString(culture) + SPACE +
                            (location.Y + location.Height).ToString(culture) + " A " + negativeThermometerWidth.ToString(culture) + SPACE +
                            (negativeThermometerWidth).ToString(culture) + ", 0, 1, 0, " + ((type == Point.Bar ? location.X : lengthBeforeNegativeValue) + lengthBetweenNegativeValue).ToString(culture) + SPACE +
                            (location.Y).ToString(culture) + " z ";
                    }
                }
                else if (boxName == ContainerType.RoundedRectangle)
                {
                    double x = location.X, y = location.Y, width = location.Width, height = location.Height;
                    // Corner points inset by cornerRadius from each edge; each corner becomes a
                    // quadratic curve whose control point is the box's real corner.
                    double right = x + width - cornerRadius, bottom = y + height - cornerRadius, y1 = cornerRadius + y, x1 = cornerRadius + x;
                    // The clamp is skipped when the box has no length along the axis, leaving
                    // those corners to the bar handling below.
                    if ((orientation == Orientation.Vertical && height != 0) || (orientation == Orientation.Horizontal && width != 0))
                    {
                        // Clamps the radius to half the box in each direction, so an oversized
                        // radius turns an end into one curve; e.g. x 0, width 20, radius 15 gives
                        // x1 = right = 10.
                        if (x1 > x + (width / 2))
                            right = x1 = x + (width / 2);
                        if (y1 > y + (height / 2))
                            bottom = y1 = y + (height / 2);
                    }

                    if (type == Point.Bar)
                    {
                        if ((orientation == Orientation.Vertical && height == 0) || (orientation == Orientation.Horizontal && width == 0))
                        {
                            // For a zero-length bar, corner points shorter than half the radius
                            // are pushed outside the box toward the side set by IsInversed; with
                            // radius 8 and a non-inversed axis, right moves out by 8 + 4 = 12.
                            if (width < cornerRadius / 2 && !axis.IsInversed)
                            {
                                right = right + cornerRadius + cornerRadius / 2;
                            }
                            else if (width < cornerRadius / 2 && axis.IsInversed)
                            {
                                // Math.Ceiling(r/4) gives 2 for a radius of 8.
                                x1 = x - Math.Ceiling(cornerRadius / 4);
                            }
                            if (height < cornerRadius / 2 && !axis.IsInversed)
                            {
                                y1 = y - Math.Ceiling(cornerRadius / 4);
                            }
                            else if (height < cornerRadius / 2 && axis.IsInversed)
                            {
                                bottom = bottom + cornerRadius + cornerRadius / 2;
                            }
                        }
                    }

                    // Outline goes left side to top-left curve, top edge, top-right curve, right
                    // edge, bottom-right curve, bottom edge, bottom-left curve, and back to the
                    // start.
                    boxPath = "M " + x.ToString(culture) + " " + y1.ToString(culture) + " Q " + x.ToString(culture) + " " + y.ToString(culture) + " " + x1.ToString(culture) + " " + y.ToString(culture) + " " +
                        " L  " + right.ToString(culture) + " " + y.ToString(culture) + " Q " + (x + width).ToString(culture) + " " + y.ToString(culture) + " " + (x + width).ToString(culture) + " " + y1.ToString(culture) + " " +
                        " L " + (x + width).ToString(culture) + " " + bottom.ToString(culture) + " Q " + (x + width).ToString(culture) + " " + (y + height).ToString(culture) + " " + right.ToString(culture) + " " + (y + height).ToString(culture) + " " +
                        " L " + x1.ToString(culture) + " " + (y + height).ToString(culture) + " Q " + x.ToString(culture) + " " + (y + height).ToString(culture) + " " + x.ToString(culture) + " " + bottom.ToString(culture) + " " +
                        " L  " + x.ToString(culture) + " " + y1.ToString(culture) + "  z ";
                }
            }

            // An empty result means no shape; a partial path is never returned.
            return boxPath;
        }

        /// <summary>
        /// To dispose internal reference to parent LinearGauge.
        /// </summary>
        internal void Dispose()
        {
            // After this, RenderContainer finds no axis renderer through the null-conditional
            // accesses, so it stores no bounds and no options.
            Parent = null;
        }
    }

}
