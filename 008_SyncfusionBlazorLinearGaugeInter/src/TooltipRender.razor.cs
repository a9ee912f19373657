/*
 * Draws the gauge's tooltip as HTML over the SVG, from the cascaded gauge's Tooltip.TooltipSetting
 * that TooltipRenderer filled. The gauge opens this component only while one of IsPointer, IsRange
 * or IsTitle is set. The outer div {ID}_LinearGaugeTooltip sits at TooltipSetting.Location, which
 * is relative to the gauge and so to the relatively placed {ID}_Secondary_Element holding it. On a
 * vertical gauge the box opens away from the labels of the nearest axis, to the left of an opposed
 * axis and to the right of the others; on a horizontal gauge below or above. A template is shown
 * inside {ID}_LinearGaugeTooltipparent_template; otherwise the text (pointer value, or the range's
 * start and end with a line break) is shown in a box with the tooltip fill, border and font, inside
 * an element of class e-lineargauge-tooltip-text, with a small arrow pointing at the anchor. A
 * tooltip cancelled in TooltipRendering is not drawn.
 */
using System;
using System.Globalization;
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.LinearGauge.Internal
{
    /// <summary>
    /// This page is tooltip rendering page for Linear Gauge.
    /// </summary>
    public class TooltipRender : ComponentBase
    {
        /// <summary>Gap between the anchor and the box, in pixels.</summary>
        private const double ArrowSize = 8;

        /// <summary>Gets or sets the linearGauge.</summary>
        [CascadingParameter]
        private SfLinearGauge? LinearGauge { get; set; }

        /// <inheritdoc/>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            TooltipCollection? setting = this.LinearGauge?.Tooltip?.TooltipSetting;
            if (this.LinearGauge == null || setting?.Location == null || (setting.IsPointer && setting.PointerTooltip) || (setting.IsRange && setting.RangeTooltip))
            {
                return;
            }

            CultureInfo culture = CultureInfo.InvariantCulture;
            string side = this.GetSide(setting);
            string transform = side switch
            {
                "Left" => "translate(calc(-100% - " + ArrowSize.ToString(culture) + "px), -50%)",
                "Right" => "translate(" + ArrowSize.ToString(culture) + "px, -50%)",
                "Top" => "translate(-50%, calc(-100% - " + ArrowSize.ToString(culture) + "px))",
                _ => "translate(-50%, " + ArrowSize.ToString(culture) + "px)",
            };
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "id", this.LinearGauge.ID + "_LinearGaugeTooltip");
            __builder.AddAttribute(2, "class", "e-lineargauge-tooltip");
            __builder.AddAttribute(3, "style", "position:absolute; left:" + setting.Location.X.ToString(culture) + "px; top:" + setting.Location.Y.ToString(culture) + "px; transform:" + transform + "; z-index:1000; pointer-events:none; white-space:nowrap;");
            string type = setting.IsPointer ? "Pointer" : setting.IsRange ? "Range" : "Title";
            bool isTemplate = setting.IsTitle || (setting.IsPointer && this.LinearGauge.TooltipSettings.TooltipTemplate != null) || (setting.IsRange && this.LinearGauge.TooltipSettings.RangeSettings?.TooltipTemplate != null);
            if (isTemplate)
            {
                __builder.OpenElement(4, "div");
                __builder.AddAttribute(5, "id", this.LinearGauge.ID + "_LinearGaugeTooltipparent_template");
                __builder.AddContent(6, this.LinearGauge.Tooltip!.RenderTooltipTemplate(type));
                __builder.CloseElement();
            }
            else
            {
                bool isRange = setting.IsRange;
                string fill = isRange && !string.IsNullOrEmpty(setting.RangeTooltipFill) ? setting.RangeTooltipFill : setting.TooltipColor;
                string stroke = isRange ? setting.RangeTooltipStroke : setting.TooltipStroke;
                double strokeWidth = isRange ? setting.RangeTooltipStrokeWidth : setting.TooltipStrokeWidth;
                string dashArray = isRange ? setting.RangeTooltipStrokeDashArray : setting.TooltipStrokeDashArray;
                __builder.OpenElement(7, "div");
                __builder.AddAttribute(8, "style", "position:relative; background-color:" + fill + "; border:" + strokeWidth.ToString(culture) + "px " + (string.IsNullOrEmpty(dashArray) ? "solid" : "dashed") + " " + (string.IsNullOrEmpty(stroke) ? "transparent" : stroke) + "; border-radius:4px; padding:4px 8px;");
                __builder.OpenElement(9, "span");
                __builder.AddAttribute(10, "class", "e-lineargauge-tooltip-text");
                __builder.AddAttribute(11, "style", isRange
                    ? this.FontStyle(setting.RangeFontColor, setting.RangeFontSize, setting.RangeFontFamily, setting.RangeFontStyle, setting.RangeFontWeight, setting.RangeFontOpacity)
                    : this.FontStyle(setting.PointerFontColor, setting.PointerFontSize, setting.PointerFontFamily, setting.PointerFontStyle, setting.PointerFontWeight, setting.PointerFontOpacity));
                if (isRange)
                {
                    // The range text carries a line break as HTML.
                    __builder.AddMarkupContent(12, setting.RangeTooltipStart);
                }
                else
                {
                    __builder.AddContent(13, setting.PointerValue);
                }

                __builder.CloseElement();
                __builder.OpenElement(14, "div");
                __builder.AddAttribute(15, "style", this.ArrowStyle(side, fill));
                __builder.CloseElement();
                __builder.CloseElement();
            }

            __builder.CloseElement();
        }

        /// <summary>
        /// Chooses the side of the anchor the box opens on.
        /// </summary>
        private string GetSide(TooltipCollection setting)
        {
            if (setting.IsTitle)
            {
                return "Bottom";
            }

            bool vertical = this.LinearGauge!.Orientation == Orientation.Vertical;
            System.Collections.Generic.List<RectOptions>? lines = this.LinearGauge.AxisRender?.LineBounds;
            int nearest = -1;
            double distance = double.MaxValue;
            for (int i = 0; i < (lines?.Count ?? 0) && i < this.LinearGauge.Axes.Count; i++)
            {
                double gap = Math.Abs(vertical ? lines![i].X - setting.Location.X : lines![i].Y - setting.Location.Y);
                if (gap < distance)
                {
                    distance = gap;
                    nearest = i;
                }
            }

            bool opposed = nearest >= 0 && this.LinearGauge.Axes[nearest].OpposedPosition;
            return vertical ? (opposed ? "Left" : "Right") : (opposed ? "Top" : "Bottom");
        }

        /// <summary>
        /// Writes the inline font style of the tooltip text.
        /// </summary>
        private string FontStyle(string color, string size, string family, string style, string weight, double opacity)
        {
            return "color:" + color + "; font-size:" + size + "; font-family:" + family + "; font-style:" + style + "; font-weight:" + weight + "; opacity:" + opacity.ToString(CultureInfo.InvariantCulture) + ";";
        }

        /// <summary>
        /// Writes the inline style of the arrow, a rotated square at the edge facing the anchor.
        /// </summary>
        private string ArrowStyle(string side, string fill)
        {
            string position = side switch
            {
                "Left" => "right:-4px; top:50%; margin-top:-4px;",
                "Right" => "left:-4px; top:50%; margin-top:-4px;",
                "Top" => "bottom:-4px; left:50%; margin-left:-4px;",
                _ => "top:-4px; left:50%; margin-left:-4px;",
            };
            return "position:absolute; width:8px; height:8px; transform:rotate(45deg); background-color:" + fill + "; " + position;
        }
    }
}
