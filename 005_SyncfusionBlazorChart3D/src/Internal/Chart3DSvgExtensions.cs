/*
 * The chart's own SVG elements: a face of the 3-D scene (a path lit by its side) and the clip path
 * of a series.
 */
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.Chart3D.Internal
{
    /// <summary>
    /// Extension methods on SvgRendering that write chart SVG through a RenderTreeBuilder. Sequence
    /// numbers restart at 0 in each method and are fixed per call site, so Blazor can diff repeated
    /// renders of these elements.
    /// </summary>
    internal static class Chart3DSvgExtensions
    {
        /// <summary>
        /// Writes one face as a path element. An empty fill becomes "none", and a NaN opacity
        /// becomes 1. The other optional strings are passed as null when empty, so Blazor leaves
        /// those attributes off the element. tabindex "0" is set only when id is exactly "0", so
        /// only that face joins the keyboard tab order.
        /// </summary>
        internal static void Render3DPath(this SvgRendering renderer, RenderTreeBuilder builder, Chart3DPathOptions option, string ariaLabel, string role, string className, string id, string clipPath)
        {
            // Adds one entry per rendered face, holding the id, path data and fill. The list grows
            // with every call, and nothing in this method clears it.
            renderer.Path3DElementList.Add(new PathOptions { Id = option.Id, Direction = option.Direction, Fill = option.Fill });
            builder.OpenElement(0, "path");
            builder.AddAttribute(1, "id", option.Id);
            builder.AddAttribute(2, "name", option.Name);
            builder.AddAttribute(3, "d", option.Direction);
            builder.AddAttribute(4, "fill", string.IsNullOrEmpty(option.Fill) ? "none" : option.Fill);
            builder.AddAttribute(5, "stroke", string.IsNullOrEmpty(option.Stroke) ? null : option.Stroke);
            builder.AddAttribute(6, "stroke-width", SvgRendering.Num(option.StrokeWidth));
            builder.AddAttribute(7, "opacity", SvgRendering.Num(double.IsNaN(option.Opacity) ? 1 : option.Opacity));
            builder.AddAttribute(8, "aria-label", string.IsNullOrEmpty(ariaLabel) ? null : ariaLabel);
            builder.AddAttribute(9, "role", string.IsNullOrEmpty(role) ? null : role);
            builder.AddAttribute(10, "data-wall", string.IsNullOrEmpty(className) ? null : className);
            builder.AddAttribute(11, "tabindex", id == "0" ? "0" : null);
            builder.AddAttribute(12, "clip-path", string.IsNullOrEmpty(clipPath) ? null : clipPath);
            builder.CloseElement();
        }

        /// <summary>
        /// Writes a defs block holding a clip path with one rectangle. The rect's id is the clip id
        /// plus "_Rect", so "s0_clip" gives "s0_clip_Rect".
        /// </summary>
        internal static void Render3DClipPath(this SvgRendering renderer, RenderTreeBuilder builder, string id, Rect rect, string visibility, string seriesData)
        {
            builder.OpenElement(0, "defs");
            SvgRendering.OpenClipPath(builder, id);
            // data-series is added right after OpenClipPath, so it lands on the element that call
            // leaves open. The three CloseElement calls at the end close the rect, that element
            // and defs, in that order.
            builder.AddAttribute(2, "data-series", seriesData);
            builder.OpenElement(3, "rect");
            builder.AddAttribute(4, "id", id + "_Rect");
            builder.AddAttribute(5, "x", SvgRendering.Num(rect.X));
            builder.AddAttribute(6, "y", SvgRendering.Num(rect.Y));
            builder.AddAttribute(7, "width", SvgRendering.Num(rect.Width));
            builder.AddAttribute(8, "height", SvgRendering.Num(rect.Height));
            builder.AddAttribute(9, "visibility", visibility);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
