/*
 * Draws the coloured ranges of one axis, chosen by RangeIndex, from
 * AxisRender.RangeOptions[RangeIndex] on the cascaded gauge. The result is one SVG group with a
 * path per range. Each option is paired by position with the range model
 * Axes[AxisIndex].Ranges[i]. Optional linear and radial gradients from that model are written as
 * defs blocks just before the range's path, so the path's fill can reference the LinearColor or
 * RadialColor id. AxisRender places this component inside each axis group, between the axis line
 * and the ticks.
 */
using Microsoft.AspNetCore.Components;

namespace Syncfusion.Blazor.LinearGauge.Internal
{
    /// <summary>
    /// Range rendering page for Linear Gauge
    /// </summary>
    public class RangeRender : ComponentBase
    {
        /// <summary>Gets or sets the linearGauge.</summary>
        /// <value>The linearGauge.</value>
        [CascadingParameter]
        private SfLinearGauge? LinearGauge { get; set; }

        /// <summary>Gets or sets the RangeIndex</summary>
        /// <value>The RangeIndex.</value>
        [Parameter]
        public int RangeIndex { get; set; }

        /// <inheritdoc/>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            // RangeIndex has to fall within both RangeOptions and Axes, and an empty option list
            // for the axis renders nothing.
            if (this.LinearGauge?.AxisRender?.RangeOptions?[RangeIndex].Count > 0 && RangeIndex < this.LinearGauge.Axes.Count)
            {
                // The option count must equal the axis's Ranges count, which keeps the positional
                // pairing. A mismatch, or a null Ranges list, drops every range of the axis.
                if (this.LinearGauge.Axes[RangeIndex].Ranges?.Count == this.LinearGauge.AxisRender.RangeOptions[RangeIndex].Count)
                {
                    // Opacity holds a class name, not an opacity: ID + "_Animation" when animation
                    // is allowed and empty otherwise, the same as the axis collection group.
                    string Opacity = this.LinearGauge.AllowAnimation ? this.LinearGauge.ID + "_Animation" : "";
                    __builder.OpenElement(0, "g");
                    __builder.AddAttribute(1, "id", this.LinearGauge.ID + "_RangesGroup" + RangeIndex.ToString());
                    __builder.AddAttribute(2, "class", Opacity);
                    // Each range's defs blocks come before its path, so a gradient id is already
                    // defined in document order when the fill uses it.
                    for (int rangeIndex = 0; rangeIndex < this.LinearGauge.AxisRender.RangeOptions[RangeIndex].Count; rangeIndex++)
                    {
                        RectOptions rangeRectSetting = this.LinearGauge.AxisRender.RangeOptions[RangeIndex][rangeIndex];
                        // The range model is looked up on the option's own AxisIndex, with the
                        // loop position used as the index into Ranges.
                        LinearGradient? rangeLinearGradient = this.LinearGauge.Axes[rangeRectSetting.AxisIndex].Ranges?[rangeIndex].LinearGradient;
                        if (rangeLinearGradient != null && !string.IsNullOrEmpty(rangeRectSetting.LinearColor))
                        {
                            // At least one of StartValue or EndValue is required. The resulting
                            // gradient runs horizontally, since y1 and y2 are fixed at 0%.
                            if (!string.IsNullOrEmpty(rangeLinearGradient.StartValue) || !string.IsNullOrEmpty(rangeLinearGradient.EndValue))
                            {
                                if (rangeLinearGradient.ColorStop != null)
                                {
                                    __builder.OpenElement(3, "defs");
                                    __builder.OpenElement(4, "linearGradient");
                                    __builder.AddAttribute(5, "id", rangeRectSetting.LinearColor);
                                    __builder.AddAttribute(6, "x1", rangeLinearGradient.StartValue);
                                    __builder.AddAttribute(7, "x2", rangeLinearGradient.EndValue);
                                    __builder.AddAttribute(8, "y1", "0%");
                                    __builder.AddAttribute(9, "y2", "0%");
                                    for (int index = 0; index < rangeLinearGradient.ColorStop.Count; index++)
                                    {
                                        ColorStop colorstop = rangeLinearGradient.ColorStop[index];
                                        __builder.OpenElement(10, "stop");
                                        __builder.AddAttribute(11, "offset", colorstop.Offset);
                                        __builder.AddAttribute(12, "stop-color", colorstop.Color);
                                        // Stop opacity is passed as the raw value here, without
                                        // the Culture formatting that the pointer gradients apply.
                                        __builder.AddAttribute(13, "stop-opacity", colorstop.Opacity);
                                        __builder.AddAttribute(14, "data-sf-style", colorstop.Style);
                                        __builder.CloseElement();
                                    }

                                    __builder.CloseElement();
                                    __builder.CloseElement();
                                }
                            }
                        }

                        RadialGradient? rangeRadialGradient = this.LinearGauge.Axes[rangeRectSetting.AxisIndex].Ranges?[rangeIndex].RadialGradient;
                        // A radial block needs a model, a RadialColor id, a non-empty Radius and a
                        // color-stop list all at once.
                        if (rangeRadialGradient != null && !string.IsNullOrEmpty(rangeRectSetting.RadialColor) && !string.IsNullOrEmpty(rangeRadialGradient.Radius) && rangeRadialGradient.ColorStop != null)
                        {
                            __builder.OpenElement(15, "defs");
                            __builder.OpenElement(16, "radialGradient");
                            __builder.AddAttribute(17, "id", rangeRectSetting.RadialColor);
                            __builder.AddAttribute(18, "r", rangeRadialGradient.Radius);
                            // Missing Outer or Inner positions leave cx, cy, fx or fy null, and
                            // Blazor omits null-valued attributes.
                            __builder.AddAttribute(19, "cx", rangeRadialGradient.OuterPosition?.X);
                            __builder.AddAttribute(20, "cy", rangeRadialGradient.OuterPosition?.Y);
                            __builder.AddAttribute(21, "fx", rangeRadialGradient.InnerPosition?.X);
                            __builder.AddAttribute(22, "fy", rangeRadialGradient.InnerPosition?.Y);
                            for (int index = 0; index < rangeRadialGradient.ColorStop.Count; index++)
                            {
                                ColorStop colorstop = rangeRadialGradient.ColorStop[index];
                                __builder.OpenElement(23, "stop");
                                __builder.AddAttribute(24, "offset", colorstop.Offset);
                                __builder.AddAttribute(25, "stop-color", colorstop.Color);
                                __builder.AddAttribute(26, "stop-opacity", colorstop.Opacity);
                                __builder.AddAttribute(27, "data-sf-style", colorstop.Style);
                                __builder.CloseElement();
                            }

                            __builder.CloseElement();
                            __builder.CloseElement();
                        }

                        // The path is emitted for every range, whether or not a gradient was
                        // written. Its Fill carries whatever colour or gradient reference the
                        // options hold.
                        __builder.OpenElement(28, "path");
                        __builder.AddAttribute(29, "id", rangeRectSetting.Id);
                        __builder.AddAttribute(30, "opacity", rangeRectSetting.Opacity);
                        __builder.AddAttribute(31, "fill", rangeRectSetting.Fill);
                        __builder.AddAttribute(32, "stroke", rangeRectSetting.Stroke);
                        __builder.AddAttribute(33, "stroke-width", rangeRectSetting.StrokeWidth);
                        __builder.AddAttribute(34, "d", rangeRectSetting.Path);
                        __builder.AddAttribute(35, "stroke-dasharray", rangeRectSetting.DashArray);
                        __builder.CloseElement();
                    }

                    __builder.CloseElement();
                }
            }
        }
    }
}
