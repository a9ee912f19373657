/*
 * Draws the gauge's background container as a single SVG shape inside its own group, using
 * TypeContainerOptions from the cascaded gauge's AxisRender. The Normal container type becomes a
 * rect placed by X, Y, Width and Height. Every other type becomes a path drawn from the
 * precomputed Path string. Nothing renders until the gauge's Container has a positive width, so
 * layout must measure the gauge first.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using System;

namespace Syncfusion.Blazor.LinearGauge.Internal
{
    /// <summary>
    /// Container rendering page for Linear Gauge
    /// </summary>
    public class ContainerRender : ComponentBase
    {
        /// <summary>Gets or sets the linearGauge.</summary>
        /// <value>The linearGauge.</value>
        [CascadingParameter]
        private SfLinearGauge? LinearGauge { get; set; }

        /// <inheritdoc/>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            // A positive container width is the only gate: a null gauge or a zero or negative
            // width produces no markup.
            if (this.LinearGauge?.Container.Width > 0)
            {
                // The null-forgiving read relies on AxisRender and its TypeContainerOptions being
                // present whenever the container has width.
                RectOptions typeContainerOptions = this.LinearGauge.AxisRender?.TypeContainerOptions!;
                string animationOpacity = this.LinearGauge.AllowAnimation ? this.LinearGauge.ID + "_Animation" : "";
                // Only Normal uses rect geometry; all other types depend entirely on the Path
                // string for their outline.
                if (typeContainerOptions.Type == ContainerType.Normal)
                {
                    __builder.OpenElement(0, "g");
                    __builder.AddAttribute(1, "id", this.LinearGauge.ID + "_Container_Group");
                    __builder.OpenElement(2, "rect");
                    __builder.AddAttribute(3, "opacity", typeContainerOptions.Opacity);
                    __builder.AddAttribute(4, "id", typeContainerOptions.Id);
                    __builder.AddAttribute(5, "y", typeContainerOptions.Y.ToString(this.LinearGauge.Culture));
                    __builder.AddAttribute(6, "x", typeContainerOptions.X.ToString(this.LinearGauge.Culture));
                    __builder.AddAttribute(7, "fill", typeContainerOptions.Fill);
                    __builder.AddAttribute(8, "stroke", typeContainerOptions.Stroke);
                    __builder.AddAttribute(9, "stroke-width", typeContainerOptions.StrokeWidth);
                    __builder.AddAttribute(10, "stroke-dasharray", typeContainerOptions.DashArray);
                    __builder.AddAttribute(11, "height", typeContainerOptions.Height.ToString(this.LinearGauge.Culture));
                    __builder.AddAttribute(12, "width", typeContainerOptions.Width.ToString(this.LinearGauge.Culture));
                    // The animation class goes on the shape itself rather than on the group, and
                    // it matches the class used on the axis and range groups.
                    __builder.AddAttribute(13, "class", animationOpacity);
                    __builder.CloseElement();
                    __builder.CloseElement();
                }
                else
                {
                    // Both branches use the same group id, so changing the container type swaps
                    // only the inner element.
                    __builder.OpenElement(14, "g");
                    __builder.AddAttribute(15, "id", this.LinearGauge.ID + "_Container_Group");
                    __builder.OpenElement(16, "path");
                    __builder.AddAttribute(17, "id", typeContainerOptions.Id);
                    __builder.AddAttribute(18, "opacity", typeContainerOptions.Opacity);
                    __builder.AddAttribute(19, "fill", typeContainerOptions.Fill);
                    __builder.AddAttribute(20, "stroke", typeContainerOptions.Stroke);
                    __builder.AddAttribute(21, "stroke-width", typeContainerOptions.StrokeWidth);
                    __builder.AddAttribute(22, "d", typeContainerOptions.Path);
                    __builder.AddAttribute(23, "stroke-dasharray", typeContainerOptions.DashArray);
                    __builder.AddAttribute(24, "class", animationOpacity);
                    __builder.CloseElement();
                    __builder.CloseElement();
                }
            }
        }
    }
}
