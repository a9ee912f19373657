/*
 * Draws every axis of the gauge as SVG from the per-axis lists computed on the cascaded gauge's
 * AxisRender. For each axis index it emits, in order, the axis line path, a RangeRender child, the
 * major and minor tick paths, the label texts and a PointerRender child. This order puts ranges
 * beneath ticks and makes pointers paint last. MajorTickOptions, MinorTickOptions and
 * AxisLabelOptions are read with the same index as AxisLineOptions, so each needs one entry per
 * axis. Animation is signalled by a class name on the outer group.
 */
namespace Syncfusion.Blazor.LinearGauge.Internal
{
    using Microsoft.AspNetCore.Components;

    /// <summary>
    /// This page is Axis rendering page for Linear Gauge
    /// </summary>
    public class AxisRender : ComponentBase
    {
        /// <summary>Gets or sets the linearGauge.</summary>
        /// <value>The linearGauge.</value>
        [CascadingParameter]
        private SfLinearGauge? LinearGauge { get; set; }

        /// <inheritdoc/>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            if (this.LinearGauge?.AxisRender != null)
            {
                // With animation allowed, the outer group carries the class ID + "_Animation", the
                // same class used by the container and range groups; otherwise the class is empty.
                string animationOpacity = this.LinearGauge.AllowAnimation ? this.LinearGauge.ID + "_Animation" : "";
                __builder.OpenElement(0, "g");
                __builder.AddAttribute(1, "id", this.LinearGauge.ID + "_Axis_Collections");
                __builder.AddAttribute(2, "class", animationOpacity);
                // AxisLineOptions sets the number of axes drawn. A null list makes the comparison
                // false, which yields an empty collection group.
                for (int axisIndex = 0; axisIndex < this.LinearGauge.AxisRender.AxisLineOptions?.Count; axisIndex++)
                {
                    RectOptions axisRect = this.LinearGauge.AxisRender.AxisLineOptions[axisIndex];
                    RectOptions? majorRect = this.LinearGauge.AxisRender.MajorTickOptions?[axisIndex];
                    RectOptions? minorRect = this.LinearGauge.AxisRender.MinorTickOptions?[axisIndex];
                    __builder.OpenElement(3, "g");
                    __builder.AddAttribute(4, "id", this.LinearGauge.ID + "_Axis_Group_" + axisIndex.ToString());
                    __builder.OpenElement(5, "path");
                    __builder.AddAttribute(6, "id", axisRect.Id);
                    __builder.AddAttribute(7, "opacity", "1");
                    __builder.AddAttribute(8, "fill", axisRect.Fill);
                    __builder.AddAttribute(9, "stroke", axisRect.Stroke);
                    __builder.AddAttribute(10, "stroke-width", axisRect.StrokeWidth);
                    __builder.AddAttribute(11, "stroke-dasharray", axisRect.DashArray);
                    __builder.AddAttribute(12, "d", axisRect.Path);
                    __builder.CloseElement();
                    // A RangeRender is added for every axis whenever any axis has range options,
                    // and the child checks its own RangeIndex. Placing it after the axis line and
                    // before the ticks sets its paint order.
                    if (this.LinearGauge.AxisRender.RangeOptions?.Count > 0)
                    {
                        __builder.OpenComponent<Internal.RangeRender>(13);
                        __builder.AddComponentParameter(14, "RangeIndex", axisIndex);
                        __builder.CloseComponent();
                    }

                    // All major ticks of one axis are drawn as a single path, so the element count
                    // does not depend on the tick count.
                    __builder.OpenElement(15, "path");
                    __builder.AddAttribute(16, "id", majorRect.Id);
                    __builder.AddAttribute(17, "opacity", "1");
                    __builder.AddAttribute(18, "fill", majorRect.Fill);
                    __builder.AddAttribute(19, "stroke", majorRect.Stroke);
                    __builder.AddAttribute(20, "stroke-width", majorRect.StrokeWidth);
                    __builder.AddAttribute(21, "d", majorRect.Path);
                    __builder.CloseElement();
                    __builder.AddMarkupContent(22, "\r\n                ");
                    __builder.OpenElement(23, "path");
                    __builder.AddAttribute(24, "id", minorRect.Id);
                    __builder.AddAttribute(25, "opacity", "1");
                    __builder.AddAttribute(26, "fill", minorRect.Fill);
                    __builder.AddAttribute(27, "stroke", minorRect.Stroke);
                    __builder.AddAttribute(28, "stroke-width", minorRect.StrokeWidth);
                    __builder.AddAttribute(29, "d", minorRect.Path);
                    __builder.CloseElement();
                    __builder.AddMarkupContent(30, "\r\n                ");
                    __builder.OpenElement(31, "g");
                    __builder.AddAttribute(32, "id", this.LinearGauge.ID + "_AxisLabelsGroup_" + axisIndex.ToString());
                    // The labels of this axis come from AxisLabelOptions[axisIndex]. When that
                    // list is null, the comparison is false and the loop body never runs.
                    for (int labelIndex = 0; labelIndex < this.LinearGauge.AxisRender.AxisLabelOptions?[axisIndex].Count; labelIndex++)
                    {
                        TextOptions textOption = this.LinearGauge.AxisRender.AxisLabelOptions[axisIndex][labelIndex];
                        __builder.OpenElement(33, "text");
                        __builder.AddAttribute(34, "id", textOption.Id);
                        // Label coordinates are formatted with the gauge's Culture, like every
                        // numeric attribute in these components.
                        __builder.AddAttribute(35, "x", textOption.X.ToString(this.LinearGauge.Culture));
                        __builder.AddAttribute(36, "y", textOption.Y.ToString(this.LinearGauge.Culture));
                        __builder.AddAttribute(37, "fill", textOption.Fill);
                        __builder.AddAttribute(38, "opacity", textOption.Opacity);
                        __builder.AddAttribute(39, "text-anchor", textOption.TextAnchor);
                        // The label text is also its aria-label, with role region, so assistive
                        // tools expose each label separately.
                        __builder.AddAttribute(40, "aria-label", textOption.Text);
                        __builder.AddAttribute(41, "role", "region");
                        // user-select:none keeps label text from being selected while the user
                        // interacts with the gauge.
                        __builder.AddAttribute(42, "data-sf-style", "font-size:" + textOption.FontSize + "; font-style:" + textOption.FontStyle + "; font-family:" + textOption.FontFamily + "; font-weight:" + textOption.FontWeight + "; user-select:none;");
                        __builder.AddContent(43, textOption.Text);
                        __builder.CloseElement();
                    }

                    __builder.CloseElement();
                    // The PointerRender is added last inside the axis group so that pointers paint
                    // over the ticks and labels. Like ranges, it is added whenever any axis has
                    // pointer options.
                    if (this.LinearGauge.AxisRender.PointerRectOptions?.Count > 0)
                    {
                        __builder.OpenComponent<Internal.PointerRender>(44);
                        __builder.AddComponentParameter(45, "PointerIndex", axisIndex);
                        __builder.CloseComponent();
                    }

                    __builder.CloseElement();
                }

                __builder.CloseElement();
            }
        }
    }
}
