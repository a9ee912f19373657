/*
 * Renders the gauge's annotations as HTML divs. Placement comes from the cascaded gauge's
 * AxisRender.AnnotationSettings, and the annotation models come from its Annotations list, paired
 * by index. An annotation with a ContentTemplate is placed at its stored top and left and filled
 * by RenderSecondaryElements. Any other annotation is text, and its measured size shifts the
 * stored position. Nothing renders until AxisRender exists, so the settings must be computed
 * before this component renders.
 */
using Microsoft.AspNetCore.Components;
using System;
using System.Dynamic;

namespace Syncfusion.Blazor.LinearGauge.Internal
{
    /// <summary>
    /// This page is Annotation rendering page for Linear Gauge
    /// </summary>
    public class AnnotationRender : ComponentBase
    {
        /// <summary>Gets or sets the linearGauge.</summary>
        /// <value>The linearGauge.</value>
        [CascadingParameter]
        private SfLinearGauge? LinearGauge { get; set; }

        /// <inheritdoc/>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            // Without the axis layout object no markup is produced, so a render that runs before
            // layout leaves the annotation layer empty.
            if (this.LinearGauge?.AxisRender != null)
            {
                // With animation allowed the group starts at opacity 0 and is not visible;
                // otherwise annotations show at full opacity at once.
                string animationOpacity = this.LinearGauge.AllowAnimation ? "0" : "1";
                __builder.OpenElement(0, "div");
                __builder.AddAttribute(1, "id", this.LinearGauge.ID + "_AnnotationGroup");
                __builder.AddAttribute(2, "data-sf-style", "opacity: " + animationOpacity);
                // The loop stops at the shorter of the settings list and the Annotations list, so
                // unmatched entries on either side are skipped. A null settings list makes the
                // comparison false and leaves an empty group.
                for (int i = 0; i < this.LinearGauge.AxisRender.AnnotationSettings?.Count && i < this.LinearGauge.Annotations.Count; i++)
                {
                    AnnotationSettings annotationSetting = this.LinearGauge.AxisRender.AnnotationSettings[i];
                    // The font serves twice: it is used to measure the text for the position
                    // offset, and it supplies the inline text style of the inner div.
                    LinearGaugeAnnotationFont font = this.LinearGauge.AxisRender.AnnotationSettings[i].TextOptions ?? null!;
                    if (this.LinearGauge.Annotations[i].ContentTemplate != null)
                    {
                        __builder.OpenElement(3, "div");
                        __builder.AddAttribute(4, "id", annotationSetting.Id);
                        __builder.AddAttribute(5, "data-sf-style", "top:" + annotationSetting.Top + "; left:" + annotationSetting.Left + "; position:" + annotationSetting.Position + "; z-index:" + annotationSetting.Zindex + ";");
                        __builder.AddContent(6, this.LinearGauge.AxisRender.AnnotationRender?.RenderSecondaryElements(this.LinearGauge.Annotations[i], i));
                        __builder.CloseElement();
                    }
                    else
                    {
                        // Measures the annotation's Content with the font. Without a Helper the
                        // size falls back to a default Size, and no centring offset is applied.
                        Size size = this.LinearGauge.AxisRender.Helper?.CalculateTextWidth(this.LinearGauge.Annotations[i].Content, font) ?? new Size();
                        // The div width is the measured width plus the height, which gives room
                        // beyond the text itself; a 60 by 14 text gives "74px".
                        var textSize = (size.Width + size.Height).ToString(this.LinearGauge.Culture) + "px";
                        // On horizontal gauges, half the text width is subtracted so the text
                        // centres on Left; Left "100px" with width 60 gives "70px". Left must be a
                        // number with an optional px suffix, and a null Left converts to 0.
                        var textPositionX = (Convert.ToDouble(annotationSetting.Left?.Replace("px", string.Empty)) - (this.LinearGauge.Orientation == Orientation.Horizontal ? size.Width / 2 : 0)).ToString(this.LinearGauge.Culture) + "px";
                        // On vertical gauges, Top is raised by a quarter of the text width
                        // instead; Top "200px" with width 60 gives "185px".
                        var textPositionY = (Convert.ToDouble(annotationSetting.Top?.Replace("px", string.Empty)) - (this.LinearGauge.Orientation == Orientation.Vertical ? size.Width / 4 : 0)).ToString(this.LinearGauge.Culture) + "px";
                        __builder.OpenElement(7, "div");
                        __builder.AddAttribute(8, "id", annotationSetting.Id);
                        __builder.AddAttribute(9, "data-sf-style", "top:" + textPositionY + "; left:" + textPositionX + "; position:" + annotationSetting.Position + "; width:" + textSize + "; z-index:" + annotationSetting.Zindex);
                        __builder.OpenElement(10, "div");
                        __builder.AddAttribute(11, "data-sf-style", "color:" + font.Color + ";font-size:" + font.Size + "; font-style:" + font.FontStyle + "; font-family:" + font.FontFamily + "; font-weight:" + font.FontWeight + ";");
                        // The displayed text is the setting's Text, while the width was measured
                        // from the annotation's Content.
                        __builder.AddContent(12, annotationSetting.Text);
                        __builder.CloseElement();
                        __builder.CloseElement();
                    }
                }
                __builder.CloseElement();
            }
        }
    }
}
