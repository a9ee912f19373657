/*
 * Draws the pointers of one axis, chosen by PointerIndex, from
 * AxisRender.PointerRectOptions[PointerIndex] on the cascaded gauge. Each option is matched by
 * position with the pointer model Axes[AxisIndex].Pointers[i] to read its gradient settings. Any
 * linear or radial gradient is emitted as a defs block before the shape, so the shape's fill can
 * refer to the LinearColor or RadialColor id. The shape follows from the marker type and the id:
 * path, rect, image, text or circle. With animation allowed, the group and every shape start
 * hidden.
 */
using Microsoft.AspNetCore.Components;
using System;
using System.Linq;

namespace Syncfusion.Blazor.LinearGauge.Internal
{
    /// <summary>
    /// Pointer rendering page for Linear Gauge
    /// </summary>
    public class PointerRender : ComponentBase
    {
        /// <summary>Gets or sets the linearGauge.</summary>
        /// <value>The linearGauge.</value>
        [CascadingParameter]
        private SfLinearGauge? LinearGauge { get; set; }

        /// <summary>Gets or sets the PointerIndex</summary>
        /// <value>The PointerIndex.</value>
        [Parameter]
        public int PointerIndex { get; set; }

        /// <inheritdoc/>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            // Nothing renders when the pointer lists are missing or hold no entry at PointerIndex,
            // so an axis without pointer options produces no group.
            if (this.LinearGauge?.AxisRender?.PointerRectOptions?.Count > PointerIndex)
            {
                // PointerIndex also indexes Axes, so it must be a valid axis index as well. An
                // empty option list for the axis produces no group.
                if (this.LinearGauge.AxisRender.PointerRectOptions[PointerIndex]?.Count > 0 && PointerIndex < this.LinearGauge.Axes.Count)
                {
                    // Opacity holds a CSS visibility keyword: "hidden" while animation is allowed
                    // and "visible" otherwise. It is applied to the group and to each shape.
                    string Opacity = this.LinearGauge.AllowAnimation ? "hidden" : "visible";
                    __builder.OpenElement(0, "g");
                    __builder.AddAttribute(1, "id", this.LinearGauge.ID + "_PointersGroup_" + PointerIndex.ToString());
                    __builder.AddAttribute(2, "data-sf-style", "visibility: " + Opacity);
                    // The loop variable pointerIndex walks the pointers of this axis. It differs
                    // from the PointerIndex parameter only in letter case.
                    for (int pointerIndex = 0; pointerIndex < this.LinearGauge.AxisRender.PointerRectOptions[PointerIndex].Count; pointerIndex++)
                    {
                        RectOptions pointerRectSetting = this.LinearGauge.AxisRender.PointerRectOptions[PointerIndex][pointerIndex];
                        // A null entry is skipped, and later entries keep their own positions.
                        if (pointerRectSetting != null)
                        {
                            // Shapes render only when this axis's option count equals its pointer
                            // count, which keeps the positional match with the pointer models
                            // below. Any mismatch suppresses every pointer of the axis. The models
                            // are read from Axes[AxisIndex] while the count is checked on
                            // Axes[PointerIndex], so both indexes must refer to the same axis.
                            if (this.LinearGauge.Axes[pointerRectSetting.AxisIndex].Pointers?.Count > 0 && this.LinearGauge.AxisRender.PointerRectOptions[PointerIndex].Count == this.LinearGauge.Axes[PointerIndex].Pointers?.Count)
                            {
                                LinearGradient? pointerLinearGradient = this.LinearGauge.Axes[pointerRectSetting.AxisIndex].Pointers?[pointerIndex].LinearGradient;
                                // A linear gradient is emitted only when the option carries a
                                // LinearColor id for the shape's fill to reference.
                                if (pointerLinearGradient != null && !String.IsNullOrEmpty(pointerRectSetting.LinearColor))
                                {
                                    // At least one of StartValue and EndValue must be set; with
                                    // both empty, no gradient block is written.
                                    if (!String.IsNullOrEmpty(pointerLinearGradient.StartValue) || !String.IsNullOrEmpty(pointerLinearGradient.EndValue))
                                    {
                                        if (pointerLinearGradient.ColorStop != null)
                                        {
                                            __builder.OpenElement(3, "defs");
                                            __builder.OpenElement(4, "linearGradient");
                                            __builder.AddAttribute(5, "id", pointerRectSetting.LinearColor);
                                            // StartValue and EndValue become x1 and x2 while y1
                                            // and y2 stay at 0%, so the blend always runs
                                            // horizontally; 0% to 100% blends left to right across
                                            // the pointer.
                                            __builder.AddAttribute(6, "x1", pointerLinearGradient.StartValue);
                                            __builder.AddAttribute(7, "x2", pointerLinearGradient.EndValue);
                                            __builder.AddAttribute(8, "y1", "0%");
                                            __builder.AddAttribute(9, "y2", "0%");
                                            // Each color stop becomes one stop element, in list
                                            // order. An empty list gives a gradient with no stops.
                                            for (int index = 0; index < pointerLinearGradient.ColorStop.Count; index++)
                                            {
                                                ColorStop colorstop = pointerLinearGradient.ColorStop[index];
                                                __builder.OpenElement(10, "stop");
                                                __builder.AddAttribute(11, "offset", colorstop.Offset);
                                                __builder.AddAttribute(12, "stop-color", colorstop.Color);
                                                // Stop opacity is numeric here and is formatted with
                                                // the gauge's Culture.
                                                __builder.AddAttribute(13, "stop-opacity", colorstop.Opacity.ToString(this.LinearGauge.Culture));
                                                __builder.AddAttribute(14, "data-sf-style", colorstop.Style);
                                                __builder.CloseElement();
                                            }

                                            __builder.CloseElement();
                                            __builder.CloseElement();
                                        }
                                    }
                                }

                                // This read repeats the pointer-count guard and yields null when
                                // the axis has no pointers, which skips the radial block.
                                RadialGradient? pointerRadialGradient = this.LinearGauge.Axes[pointerRectSetting.AxisIndex].Pointers?.Count > 0 ? this.LinearGauge.Axes[pointerRectSetting.AxisIndex].Pointers?[pointerIndex].RadialGradient : null;
                                // A radial block needs four things together: a model, a
                                // RadialColor id, a non-empty Radius and a color-stop list.
                                if (pointerRadialGradient != null && !String.IsNullOrEmpty(pointerRectSetting.RadialColor) && !String.IsNullOrEmpty(pointerRadialGradient.Radius) && pointerRadialGradient.ColorStop != null)
                                {
                                    __builder.OpenElement(15, "defs");
                                    __builder.OpenElement(16, "radialGradient");
                                    __builder.AddAttribute(17, "id", pointerRectSetting.RadialColor);
                                    __builder.AddAttribute(18, "r", pointerRadialGradient.Radius.ToString(this.LinearGauge.Culture));
                                    // OuterPosition supplies the centre cx and cy, and
                                    // InnerPosition supplies the focal fx and fy. A missing
                                    // position leaves the value null, and Blazor then omits that
                                    // attribute.
                                    __builder.AddAttribute(19, "cx", pointerRadialGradient.OuterPosition?.X.ToString(this.LinearGauge.Culture));
                                    __builder.AddAttribute(20, "cy", pointerRadialGradient.OuterPosition?.Y.ToString(this.LinearGauge.Culture));
                                    __builder.AddAttribute(21, "fx", pointerRadialGradient.InnerPosition?.X);
                                    __builder.AddAttribute(22, "fy", pointerRadialGradient.InnerPosition?.Y);
                                    for (int index = 0; index < pointerRadialGradient.ColorStop.Count; index++)
                                    {
                                        ColorStop colorstop = pointerRadialGradient.ColorStop[index];
                                        __builder.OpenElement(23, "stop");
                                        __builder.AddAttribute(24, "offset", colorstop.Offset);
                                        __builder.AddAttribute(25, "stop-color", colorstop.Color);
                                        __builder.AddAttribute(26, "stop-opacity", colorstop.Opacity.ToString(this.LinearGauge.Culture));
                                        __builder.AddAttribute(27, "data-sf-style", colorstop.Style);
                                        __builder.CloseElement();
                                    }

                                    __builder.CloseElement();
                                    __builder.CloseElement();
                                }

                                // A path is drawn for any option with a Path string. It is also
                                // drawn for bar pointers (an id containing "Bar") of
                                // RoundedRectangle or Thermometer type, even with an empty Path.
                                // The shape checks below are independent ifs, so one option
                                // meeting several conditions emits several elements.
                                if (!String.IsNullOrEmpty(pointerRectSetting.Path) || (!String.IsNullOrEmpty(pointerRectSetting.Id) && pointerRectSetting.Id.Contains("Bar") && (pointerRectSetting.Type == ContainerType.RoundedRectangle || pointerRectSetting.Type == ContainerType.Thermometer)))
                                {
                                    __builder.OpenElement(28, "path");
                                    __builder.AddAttribute(29, "id", pointerRectSetting.Id);
                                    __builder.AddAttribute(30, "opacity", pointerRectSetting.Opacity);
                                    __builder.AddAttribute(31, "fill", pointerRectSetting.Fill);
                                    __builder.AddAttribute(32, "stroke", pointerRectSetting.Stroke);
                                    __builder.AddAttribute(33, "stroke-width", pointerRectSetting.StrokeWidth);
                                    // Each shape carries its Label as aria-label with role region,
                                    // so assistive tools can announce the pointer.
                                    __builder.AddAttribute(34, "aria-label", pointerRectSetting.Label);
                                    __builder.AddAttribute(35, "role", "region");
                                    __builder.AddAttribute(36, "stroke-dasharray", pointerRectSetting.DashArray);
                                    __builder.AddAttribute(37, "d", pointerRectSetting.Path);
                                    // The shape repeats the group's visibility value, so it stays
                                    // hidden even if only the group's visibility is changed.
                                    __builder.AddAttribute(38, "data-sf-style", "visibility: " + Opacity);
                                    __builder.CloseElement();
                                }

                                // A rect covers rectangle markers and bar pointers of Normal type,
                                // placed by X and Y with Width and Height.
                                if (pointerRectSetting.MarkType == MarkerType.Rectangle || (!String.IsNullOrEmpty(pointerRectSetting.Id) && pointerRectSetting.Id.Contains("Bar") && pointerRectSetting.Type == ContainerType.Normal))
                                {
                                    __builder.OpenElement(39, "rect");
                                    __builder.AddAttribute(40, "opacity", pointerRectSetting.Opacity);
                                    __builder.AddAttribute(41, "id", pointerRectSetting.Id);
                                    __builder.AddAttribute(42, "y", pointerRectSetting.Y.ToString(this.LinearGauge.Culture));
                                    __builder.AddAttribute(43, "x", pointerRectSetting.X.ToString(this.LinearGauge.Culture));
                                    __builder.AddAttribute(44, "fill", pointerRectSetting.Fill);
                                    __builder.AddAttribute(45, "stroke", pointerRectSetting.Stroke);
                                    __builder.AddAttribute(46, "stroke-width", pointerRectSetting.StrokeWidth);
                                    __builder.AddAttribute(47, "stroke-dasharray", pointerRectSetting.DashArray);
                                    __builder.AddAttribute(48, "height", pointerRectSetting.Height.ToString(this.LinearGauge.Culture));
                                    __builder.AddAttribute(49, "width", pointerRectSetting.Width.ToString(this.LinearGauge.Culture));
                                    __builder.AddAttribute(50, "aria-label", pointerRectSetting.Label);
                                    __builder.AddAttribute(51, "role", "region");
                                    __builder.AddAttribute(52, "data-sf-style", "visibility: " + Opacity);
                                    __builder.CloseElement();
                                }

                                // Image markers use ImageUrl as href and the same X, Y, Width and
                                // Height box as the rect.
                                if (pointerRectSetting.MarkType == MarkerType.Image)
                                {
                                    __builder.OpenElement(53, "image");
                                    __builder.AddAttribute(54, "height", pointerRectSetting.Height.ToString(this.LinearGauge.Culture));
                                    __builder.AddAttribute(55, "width", pointerRectSetting.Width.ToString(this.LinearGauge.Culture));
                                    __builder.AddAttribute(56, "href", pointerRectSetting.ImageUrl);
                                    __builder.AddAttribute(57, "x", pointerRectSetting.X.ToString(this.LinearGauge.Culture));
                                    __builder.AddAttribute(58, "y", pointerRectSetting.Y.ToString(this.LinearGauge.Culture));
                                    __builder.AddAttribute(59, "id", pointerRectSetting.Id);
                                    __builder.AddAttribute(60, "visibility", "undefined");
                                    __builder.AddAttribute(61, "aria-label", pointerRectSetting.Label);
                                    __builder.AddAttribute(62, "role", "region");
                                    __builder.AddAttribute(63, "data-sf-style", "visibility: " + Opacity);
                                    __builder.CloseElement();
                                }

                                if (pointerRectSetting.MarkType == MarkerType.Text)
                                {
                                    // The anchor depends on orientation: horizontal gauges centre
                                    // the text on X, and vertical ones start it at X.
                                    // alignment-baseline middle centres the text vertically on Y.
                                    string anchor = this.LinearGauge.Orientation == Orientation.Horizontal ? "middle" : "start";
                                    // TextStyle is joined directly before the visibility
                                    // declaration, so it must end with a semicolon for that
                                    // declaration to apply.
                                    string style = pointerRectSetting.TextStyle + "visibility: " + Opacity;
                                    __builder.OpenElement(64, "text");
                                    __builder.AddAttribute(65, "id", pointerRectSetting.Id);
                                    __builder.AddAttribute(66, "y", pointerRectSetting.Y.ToString(this.LinearGauge.Culture));
                                    __builder.AddAttribute(67, "x", pointerRectSetting.X.ToString(this.LinearGauge.Culture));
                                    __builder.AddAttribute(68, "fill", pointerRectSetting.Fill);
                                    __builder.AddAttribute(69, "opacity", pointerRectSetting.Opacity);
                                    __builder.AddAttribute(70, "stroke", pointerRectSetting.Stroke);
                                    __builder.AddAttribute(71, "stroke-width", pointerRectSetting.StrokeWidth);
                                    __builder.AddAttribute(72, "stroke-dasharray", pointerRectSetting.DashArray);
                                    __builder.AddAttribute(73, "aria-label", pointerRectSetting.Label);
                                    __builder.AddAttribute(74, "role", "region");
                                    __builder.AddAttribute(75, "data-sf-style", style);
                                    __builder.AddAttribute(76, "text-anchor", anchor);
                                    __builder.AddAttribute(77, "alignment-baseline", "middle");
                                    __builder.AddContent(78, pointerRectSetting.Text);
                                    __builder.CloseElement();
                                }

                                // Circle markers use X and Y as the centre and Radius as r,
                                // whereas the rect and image markers treat X and Y as the top-left
                                // corner.
                                if (pointerRectSetting.MarkType == MarkerType.Circle)
                                {
                                    __builder.OpenElement(79, "circle");
                                    __builder.AddAttribute(80, "id", pointerRectSetting.Id);
                                    __builder.AddAttribute(81, "opacity", pointerRectSetting.Opacity);
                                    __builder.AddAttribute(82, "fill", pointerRectSetting.Fill);
                                    __builder.AddAttribute(83, "stroke", pointerRectSetting.Stroke);
                                    __builder.AddAttribute(84, "stroke-width", pointerRectSetting.StrokeWidth);
                                    __builder.AddAttribute(85, "stroke-dasharray", pointerRectSetting.DashArray);
                                    __builder.AddAttribute(86, "r", pointerRectSetting.Radius.ToString(this.LinearGauge.Culture));
                                    __builder.AddAttribute(87, "cx", pointerRectSetting.X.ToString(this.LinearGauge.Culture));
                                    __builder.AddAttribute(88, "cy", pointerRectSetting.Y.ToString(this.LinearGauge.Culture));
                                    __builder.AddAttribute(89, "aria-label", pointerRectSetting.Label);
                                    __builder.AddAttribute(90, "role", "region");
                                    __builder.AddAttribute(91, "data-sf-style", "visibility: " + Opacity);
                                    __builder.CloseElement();
                                }
                            }
                        }
                    }

                    // Closes the pointers group; each axis index gets at most one such group.
                    __builder.CloseElement();
                }
            }
        }
    }
}
