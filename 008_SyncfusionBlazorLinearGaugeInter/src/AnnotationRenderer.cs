/*
 * Turns each gauge annotation into positioning and style data, and builds the div that hosts a
 * templated annotation. RenderAnnotationElements clears the AnnotationSettings list on the
 * parent's AxisRender, then awaits CreateAnnotationTemplate for each annotation that has content
 * or a template. CreateAnnotationTemplate raises AnnotationRendering, where a handler may change
 * the content and font or cancel the annotation. It then works out pixel coordinates, either along
 * the axis line or by alignment within the available size, and appends one AnnotationSettings. The
 * axis rendering must already have filled the VisibleRange, LineBounds, AvailableSize and
 * ThemeStyle that these steps read.
 */
namespace Syncfusion.Blazor.LinearGauge.Internal
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    
    /// <summary>
    /// Renders the annotation for linear gauge.
    /// </summary>
    internal sealed class AnnotationRenderer
    {
        /// <summary>
        /// Stays null until the second constructor sets it, and again after Dispose. Every method
        /// checks it before reading gauge state.
        /// </summary>
        private SfLinearGauge? parent;

        /// <summary>
        /// Formats the pixel strings with a '.' decimal point whatever the server culture, so 12.5
        /// becomes "12.5px" and never "12,5px".
        /// </summary>
        private CultureInfo culture = CultureInfo.InvariantCulture;

        /// <summary>
        /// Initializes a new instance of the <see cref="AnnotationRenderer"/> class.
        /// </summary>
        internal AnnotationRenderer()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AnnotationRenderer"/> class.
        /// </summary>
        /// <param name="parentEle">The parent element.</param>
        internal AnnotationRenderer(SfLinearGauge? parentEle)
        {
            this.parent = parentEle;
        }

        /// <summary>
        /// Renders the annotation secondary elements.
        /// </summary>
        /// <param name="annotationValue">The annotation value.</param>
        /// <param name="annotationIndex">The index.</param>
        /// <returns>A <see cref="RenderFragment"/> representing the rendered output.</returns>
        internal RenderFragment RenderSecondaryElements(LinearGaugeAnnotation annotationValue, double annotationIndex)
        {
            // The delegate runs on every render and reads the parent and axis state as it is at
            // that moment, not when the fragment was created.
            return builder =>
            {
                // The counter restarts at 0 on each render, so the div, class, id and content
                // always get sequence numbers 0, 1, 2 and 3.
                int sequence = 0;
                builder.OpenElement(sequence++, "div");
                builder.AddAttribute(sequence++, "class", "e-lineargauge-annotation");
                // With ID "gauge" and index 2 the id is "gauge_Annotation_2_ContentTemplate". With
                // a null parent it starts at "_Annotation_".
                builder.AddAttribute(sequence++, "id", this.parent?.ID + "_Annotation_" + annotationIndex.ToString() + "_ContentTemplate");
                int axisIndex = annotationValue.AxisIndex;
                // The template goes in only for a valid axis whose Minimum differs from its
                // Maximum. Otherwise the div is left empty but keeps its id.
                if (this.parent != null && axisIndex >= 0 && axisIndex < this.parent.Axes.Count && this.parent.Axes[axisIndex].Minimum != this.parent.Axes[axisIndex].Maximum)
                {
                    builder.AddContent(sequence++, annotationValue.ContentTemplate);
                }

                builder.CloseElement();
            };
        }

        /// <summary>
        /// Renders the annotation elements.
        /// </summary>
        /// <returns>A task that represents the asynchronous operation.</returns>
        internal async Task RenderAnnotationElements()
        {
            if (this.parent != null && this.parent.AxisRender != null)
            {
                // A fresh list on each pass drops the entries of the earlier render instead of
                // adding duplicates.
                this.parent.AxisRender.AnnotationSettings = new List<AnnotationSettings>();
            }

            // Comparing with a null count is false, so the loop does not run when the parent or
            // its Annotations is null.
            for (int i = 0; i < this.parent?.Annotations?.Count; i++)
            {
                if (this.parent.Annotations[i].Content != null || this.parent.Annotations[i].ContentTemplate != null)
                {
                    // Each annotation is awaited in turn, so entries are added in annotation
                    // order. Skipped annotations leave no entry, so list positions can differ from
                    // annotation indexes.
                    await CreateAnnotationTemplate(i).ConfigureAwait(false);
                }
            }

            if (this.parent?.Annotations.Count > 0 && this.parent.AxisRender != null)
            {
                // Incremented once per pass whenever any annotation exists, however many entries
                // were actually added.
                this.parent.AxisRender.SplitAnimationCount++;
            }
        }

        /// <summary>
        /// Creates the annotation template.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>Tasks.</returns>
        internal async Task CreateAnnotationTemplate(int index)
        {
            // An out-of-range index returns without adding anything.
            if (this.parent != null && index >= 0 && index < this.parent.Annotations.Count)
            {
                LinearGaugeAnnotation annotationValue = this.parent.Annotations[index];
                if (annotationValue.AxisIndex >= 0 && annotationValue.AxisIndex < this.parent.Axes.Count)
                {
                    double x = 0;
                    double y = 0;

                    // The args start with the annotation's own content and font, and the handler
                    // may replace either one.
                    AnnotationRenderEventArgs evenArgs = new AnnotationRenderEventArgs()
                    {
                        Content = annotationValue.Content,
                        TextStyle = annotationValue.Font,
                    };
                    // The event is raised only when a handler is attached. Otherwise the defaults
                    // above are used as they stand.
                    if (this.parent.LinearGaugeEvents?.AnnotationRendering.HasDelegate == true)
                    {
                        await this.parent.LinearGaugeEvents.AnnotationRendering.InvokeAsync(evenArgs).ConfigureAwait(false);
                    }

                    // A cancelled annotation adds no entry to the list.
                    if (!evenArgs.Cancel)
                    {
                        // Placement by axis value is used when the annotation has a numeric
                        // AxisValue and either a template or non-empty content after the event.
                        // With a NaN AxisValue it falls to alignment instead.
                        if (!double.IsNaN(annotationValue.AxisValue) && (annotationValue.ContentTemplate != null || !string.IsNullOrEmpty(evenArgs.Content)))
                        {
                            // The check above already ensures AxisIndex is at least 0, so this is
                            // always AxisIndex.
                            double axisIndex = annotationValue.AxisIndex >= 0 ? annotationValue.AxisIndex : 0;
                            LinearGaugeAxis? axis = this.parent.Axes[Convert.ToInt32(axisIndex)];
                            VisibleRange? visibleRange = this.parent.AxisRender?.VisibleRange?[Convert.ToInt32(axisIndex)];
                            RectOptions? axisLineBounds = this.parent.AxisRender?.LineBounds?[Convert.ToInt32(axisIndex)];
                            if (this.parent.Orientation == Orientation.Vertical)
                            {
                                x = axisLineBounds.X + annotationValue.X;
                                // The ValueToCoefficient fraction is scaled by the line height and
                                // shifted by its top. A fraction of 0.25, line Y 40, height 200
                                // and annotation Y 5 give 40 + 50 + 5 = 95.
                                y = (GaugeHelper.ValueToCoefficient(annotationValue.AxisValue, axis, this.parent.Orientation, visibleRange, this.parent.Container.Type) * axisLineBounds.Height) + axisLineBounds.Y;
                                y += annotationValue.Y;
                            }

                            if (this.parent.Orientation == Orientation.Horizontal)
                            {
                                // A fraction of 0.5, line X 20, width 300 and annotation X 10 give
                                // 150 + 20 + 10 = 180.
                                x = (GaugeHelper.ValueToCoefficient(annotationValue.AxisValue, axis, this.parent.Orientation, visibleRange, this.parent.Container.Type) * axisLineBounds.Width) + axisLineBounds.X;
                                x += annotationValue.X;
                                y = axisLineBounds.Y + annotationValue.Y;
                            }
                        }
                        else
                        {
                            // Positions start at 0. For Placement.None the offset is added here,
                            // and since the switches below have no None case, the offset is never
                            // added twice.
                            x = annotationValue.HorizontalAlignment == Placement.None ? x + annotationValue.X : x;
                            y = annotationValue.VerticalAlignment == Placement.None ? y + annotationValue.Y : y;
                            switch (annotationValue.VerticalAlignment)
                            {
                                case Placement.Near:
                                    y = y + annotationValue.Y;
                                    break;
                                case Placement.Center:
                                    // Center adds half the available height, so Y 10 with height
                                    // 400 gives 210.
                                    y = y + annotationValue.Y + ((this.parent.AxisRender?.AvailableSize?.Height ?? 0) / 2);
                                    break;
                                case Placement.Far:
                                    // Far adds the full available height, so Y 10 with height 400
                                    // gives 410.
                                    y = (y + this.parent.AxisRender?.AvailableSize?.Height).GetValueOrDefault() + annotationValue.Y;
                                    break;
                            }

                            switch (annotationValue.HorizontalAlignment)
                            {
                                case Placement.Near:
                                    x = x + annotationValue.X;
                                    break;
                                case Placement.Center:
                                    // Center adds half the available width, so X 10 with width 600
                                    // gives 310.
                                    x = x + annotationValue.X + (this.parent.AxisRender?.AvailableSize?.Width / 2).GetValueOrDefault();
                                    break;
                                case Placement.Far:
                                    // Far adds the full width, so X 10 with width 600 gives 610.
                                    x = x + (this.parent.AxisRender?.AvailableSize?.Width).GetValueOrDefault() + annotationValue.X;
                                    break;
                            }
                        }

                        // Each font value is taken from the handler's TextStyle when it is
                        // non-empty, otherwise from the theme, otherwise an empty string. Colour
                        // falls back to the theme's LabelColor.
                        string font = string.IsNullOrEmpty(evenArgs.TextStyle?.FontFamily) ? this.parent.AxisRender?.ThemeStyle?.FontFamily ?? string.Empty : evenArgs.TextStyle.FontFamily;
                        string fontSize = string.IsNullOrEmpty(evenArgs.TextStyle?.Size) ? this.parent.AxisRender?.ThemeStyle?.FontSize ?? string.Empty : evenArgs.TextStyle.Size;
                        string style = string.IsNullOrEmpty(evenArgs.TextStyle?.FontStyle) ? this.parent.AxisRender?.ThemeStyle?.FontStyle ?? string.Empty : evenArgs.TextStyle.FontStyle;
                        string weight = string.IsNullOrEmpty(evenArgs.TextStyle?.FontWeight) ? this.parent.AxisRender?.ThemeStyle?.FontWeight ?? string.Empty : evenArgs.TextStyle.FontWeight;
                        string color = string.IsNullOrEmpty(evenArgs.TextStyle?.Color) ? this.parent.AxisRender?.ThemeStyle?.LabelColor ?? string.Empty : evenArgs.TextStyle.Color;
                        // Opacity becomes 1 only when TextStyle itself is null, so an explicit 0
                        // is kept.
                        double opacity = evenArgs.TextStyle?.Opacity ?? 1;
                        // Without an AxisRender the list is null and nothing is recorded.
                        List<AnnotationSettings>? templateList = this.parent.AxisRender?.AnnotationSettings;
                        // An Id looks like "gauge_axis_0_Annotation_3". When the axis Minimum
                        // equals its Maximum, the entry is still positioned but its Text is empty.
                        templateList?.Add(new AnnotationSettings
                        {
                            Left = x.ToString(this.culture) + "px",
                            Top = y.ToString(this.culture) + "px",
                            Id = this.parent.ID + "_axis_" + annotationValue.AxisIndex.ToString() + "_Annotation_" + index.ToString(),
                            Position = "absolute",
                            Zindex = annotationValue.ZIndex,
                            Text = this.parent.Axes[annotationValue.AxisIndex].Minimum != this.parent.Axes[annotationValue.AxisIndex].Maximum ? evenArgs.Content : string.Empty,
                            TextOptions = new LinearGaugeAnnotationFont
                            {
                                Color = color,
                                Size = fontSize,
                                FontFamily = font,
                                FontStyle = style,
                                FontWeight = weight,
                                Opacity = opacity,
                            },
                        });
                    }
                }
            }
        }

        /// <summary>
        /// To dispose the annotation renderer.
        /// </summary>
        internal void Dispose()
        {
            // After this, RenderAnnotationElements does nothing, and RenderSecondaryElements emits
            // only an empty div.
            this.parent = null;
        }
    }
}
