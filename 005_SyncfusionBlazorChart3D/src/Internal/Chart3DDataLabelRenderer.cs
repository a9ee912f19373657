/*
 * Builds the data labels of one 3D series, either as text visuals handed to the chart's 3D
 * graphics renderer or as absolutely positioned template fragments. Size changes, visibility
 * toggles and value changes all lead to CalculateRenderTreeBuilderOptions, which clears the
 * pending template list and calls Draw3DDataLabel for every visible point. Draw3DDataLabel formats
 * the point's texts through GetLabelText, projects the point's 3D symbol location to the screen,
 * raises DataLabelRendering so handlers can edit or cancel the label, and then picks a readable
 * text colour. CalculateTemplateLabelSize turns a point into a styled template entry and uses the
 * chart-wide DataLabelCollection to reject overlapping labels. Re-renders are requested through
 * InvokeAsync, so they run on the component's dispatcher.
 */
using Syncfusion.Blazor.DataVizCommon;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using Microsoft.AspNetCore.Components;
using Syncfusion.Blazor.Internal;
namespace Syncfusion.Blazor.Chart3D.Internal
{
    /// <summary>
    /// Represents a data label class in a Chart3D component.
    /// </summary>
    public class Chart3DDataLabelRenderer : Chart3DRenderer, IChart3DElementRenderer
    {
        /// <summary>
        /// Gets or sets the Chart3DSeries associated with this data label.
        /// </summary>
        [Parameter]
        public Chart3DSeries? Series { get; set; }

        /// <summary>
        /// The internal series renderer for data label, storing render state of series and point and doing operations based on that.
        /// It also used to get the details of series and point in the renderer.
        /// </summary>
        internal Chart3DSeriesRenderer? SeriesRenderer { get; set; }

        /// <summary>
        /// Gets or sets the background color of the font.
        /// </summary>
        internal string? FontBackGround { get; set; }

        /// <summary>
        /// A dictionary that stores the size of the template with regard to the point index.
        /// </summary>
        internal Dictionary<int, Size>? TemplateSize { get; set; }

        /// <summary>
        /// Represents the culture information for formatting and parsing.
        /// </summary>
        private CultureInfo culture { get; set; } = CultureInfo.InvariantCulture;

        /// <summary>
        /// Gets or sets the list of template options for Chart3D data labels.
        /// </summary>
        internal List<Chart3DDatalabelTemplateOptions> templateOptions = new List<Chart3DDatalabelTemplateOptions>();

        /// <summary>
        /// Initializes the Chart3D component.
        /// </summary>
        protected override void OnInitialized()
        {
            base.OnInitialized();
            if (Chart3D != null)
            {
                // Registers this instance on both the chart and the series' data label, so other
                // chart parts can reach it; when a chart is present, Series and its DataLabel must
                // already be set.
                Chart3D.Chart3DDataLabelRenderer = Series.DataLabel.Renderer = this;
            }

            // Every new renderer starts with an empty per-point template size map.
            TemplateSize = new Dictionary<int, Size>();
        }

        /// <summary>
        /// This method handles changes to the Chart3D component size.
        /// </summary>
        /// <param name="rect">The Rect object representing the chart size.</param>
        public override void HandleChartSizeChange(Rect rect)
        {
            /* Clear all the rendering options in chart */
            templateOptions.Clear();

            // Determine if the renderer should be re-rendered based on whether the DataLabel is visible or not
            RendererShouldRender = Series.DataLabel.Visible;
            // Refreshed on every size change, so the label pass reads the series renderer that is
            // current at that moment.
            SeriesRenderer = Series.Renderer;
            // Labels are rebuilt only when both the data label and the series are visible;
            // otherwise the template list stays empty after the clear above.
            if (RendererShouldRender && SeriesRenderer.Series != null && SeriesRenderer.Series.Visible)
            {
                CalculateRenderTreeBuilderOptions(SeriesRenderer.VisiblePoints);
            }
        }
        internal void CalculateRenderTreeBuilderOptions(List<Chart3DPoint>? visiblePoints)
        {
            // Without a series renderer, nothing is cleared or drawn.
            if (SeriesRenderer != null)
            {
                // Create a list of SeriesTemplateID to store the identifiers for the series and point of DataLabel template
                SeriesRenderer.SeriesTemplateID = new List<string>();
                // Cleared here too, because this method is also reached from value changes and
                // template repositioning, and each pass must start from an empty template list.
                templateOptions.Clear();
                foreach (Chart3DPoint point in visiblePoints!)
                {
                    // Points with Visible set to false get no label, even when they are in the
                    // visible list.
                    if (point.Visible)
                    {
                        Draw3DDataLabel(point.Index, point);
                    }
                }
            }
        }
        private void Draw3DDataLabel(int pointIndex, Chart3DPoint point)
        {
            double x;
            double y;
            double dx = 0;
            double dy = 0;
            // Bar and column drawing sets SymbolLocation to null when the point render event is
            // cancelled, so such points are never labelled.
            if (point.SymbolLocation != null)
            {
                // One point can yield several label texts; each one is measured, raised through
                // the event and placed separately at the same projected location.
                List<string> labelTexts = GetLabelText(point, SeriesRenderer);
                point.TemplateID = new List<string>();
                for (int i = 0; i < labelTexts.Count; i++)
                {
                    string labelText = labelTexts[i];
                    // The text is measured with the theme-resolved font, and its height is passed
                    // below when the text element is created.
                    Size elementSize = Chart3DHelper.MeasureText(labelText, Series.DataLabel?.Font.GetFontOptions(this.Chart3D?.Chart3DThemeStyle));

                    // Projects the 3D symbol location into 2D chart coordinates; a null result
                    // skips this label.
                    var location = Chart3DHelper.Transform3DToVisible(SeriesRenderer, point.SymbolLocation.X, point.SymbolLocation.Y, this.Chart3D);
                    if (location != null)
                    {
                        y = location.Y;
                        x = location.X;
                        // dx and dy stay 0 in this method, so x and y equal the projected
                        // location; a projection of (120, 80) gives an anchor of (120, 80) at
                        // every position.
                        if (Series.DataLabel?.Position == Chart3DDataLabelPosition.Bottom)
                        {
                            y = location.Y + dy;
                        }
                        else
                        {
                            y = location.Y - dy;
                        }
                        x = location.X + dx;

                        LabelLocation location1 = new LabelLocation(x, y);
                        // The handler may change the text, colour, border, template and font in
                        // these arguments; from here on, the values are read back from args and
                        // not from the series settings.
                        var args = new Chart3DTextRenderEventArgs(
                            nameof(SfChart3D.DataLabelRendering),
                            false,
                            Series,
                            point,
                            location1,
                            labelTexts[i],
                            Series.DataLabel?.Fill ?? String.Empty,
                            new Chart3DEventBorder { Width = Series.DataLabel?.Border.Width ?? 0, Color = Series.DataLabel?.Border.Color ?? String.Empty },
                            Series.DataLabel?.Chart3DDataLabelTemplate ?? default!,
                            Series.DataLabel?.Font.GetChartDefaultFont(this.Chart3D?.Chart3DThemeStyle) ?? default!,
                            SeriesRenderer?.Index ?? 0);
                        if (this.Chart3D?.DataLabelRendering != null)
                        {
                            this.Chart3D?.DataLabelRendering.Invoke(args);
                        }

                        // Sets the background used for contrast: at the Middle position, a
                        // transparent event colour falls back to the point's own colour, or to
                        // empty if the point has none; other positions use the event colour as it
                        // is.
                        FontBackGround = Series.DataLabel?.Position == Chart3DDataLabelPosition.Middle ? (args.Color == "transparent" ? point.Color ?? string.Empty : args.Color) : args.Color;
                        string type;
                        // This extra element, tagged dataLabel, is added only for non-template
                        // labels that have non-empty text and were not cancelled.
                        if (Series.DataLabel?.Chart3DDataLabelTemplate == null && !string.IsNullOrEmpty(args.Text) && !args.Cancel)
                        {
                            var dataLabelElement = new Chart3DLabelElement
                            {
                                /* Update the Tag, Series and Points of labelElement*/
                                Tag = "dataLabel",
                                Series = Series,
                                Point = point,
                                Id = this.Chart3D?.ID + SeriesRenderer?.Index + "-data-label" + pointIndex,
                                Child = this.Chart3D?.Element ?? default!,
                                PointIndex = pointIndex
                            };
                            this.Chart3D?.Chart3DGraphicsRenderer?.AddVisual(this.Chart3D?.Chart3DPolygonRenderer?.CreateTextElement(this.Chart3D.Chart3DVectorRenderer?.Vector(x, y, point.SymbolLocation.Z), dataLabelElement, 0, -elementSize.Height)!, this.Chart3D!);
                        }

                        // returns template or text based on the chart properties values
                        type = Series.DataLabel == null || Series.DataLabel.Chart3DDataLabelTemplate == null ? "text" : "template";
                        // A transparent background counts as black on themes whose name contains
                        // Dark or HighContrast, and as white otherwise, so the brightness test
                        // always has a colour to measure.
                        var nextColor = FontBackGround == "transparent" ?
                                ((this.Chart3D?.Theme.ToString().IndexOf("Dark", StringComparison.OrdinalIgnoreCase) > -1 ||
                                  this.Chart3D?.Theme.ToString().IndexOf("HighContrast", StringComparison.OrdinalIgnoreCase) > -1)
                                 ? "#000000" : "#FFFFFF") :
                                FontBackGround;
                        var colors = this.Chart3D?.Colors ?? default!;
                        // Named colours are resolved through the chart's colour table to hex, then
                        // split into red, green and blue components.
                        var nextColorValue = Chart3DHelper.HexToValue(Chart3DHelper.ColorNameToHex(nextColor, colors));
                        ChartFontOptions font = args.Font.GetChartFontOptions();
                        // Perceived brightness on a 0-255 scale: white gives (255*299 + 255*587 +
                        // 255*114) / 1000 = 255, and pure red (255, 0, 0) gives 76245 / 1000,
                        // rounded to 76.
                        var brightness = Math.Round((nextColorValue.Red * 299 + nextColorValue.Green * 587 + nextColorValue.Blue * 114) / 1000D);

                        // The element takes the measured size, the final event text and location,
                        // middle anchoring, the series data label angle, and a tag of text or
                        // template.
                        var labelElement = new Chart3DLabelElement();
                        {
                            labelElement.Width = elementSize.Width;
                            labelElement.Height = elementSize.Height;
                            labelElement.Element = new Chart3DDataElement { Text = args.Text, Location = new Chart3DInternalLocation { X = args.Location.X, Y = args.Location.Y }, Series = args.Series, PointIndex = point.Index, AlternativeText = args.Text };
                            labelElement.TextAnchor = "middle";
                            labelElement.Tag = type;
                            /* Update the Font, Angle of the labelElement */
                            labelElement.Font = font;
                            labelElement.Angle = Series.DataLabel?.DataLabelAngle;
                            labelElement.Id = this.Chart3D?.ID + "-svg-series-" + SeriesRenderer?.Index + "-point-" + pointIndex + "-data-label";
                            labelElement.Child = this.Chart3D?.Element ?? default!;
                        }
                        // Fill precedence: a font colour from the event wins, then fixed colours
                        // for Bootstrap5, Bootstrap5Dark, Fluent and FluentDark; otherwise a
                        // brightness of 128 or more gives black text and less gives white, so the
                        // red example (76) gets white text.

                        /* Update the fill color of the text label */
                        labelElement.Fill = !string.IsNullOrEmpty(args.Font.Color) ? args.Font.Color : this.Chart3D?.Theme == Theme.Bootstrap5 ? "#212529" : this.Chart3D?.Theme == Theme.Bootstrap5Dark ? "#DEE2E6" : this.Chart3D?.Theme == Theme.Fluent ? "#111827" : this.Chart3D?.Theme == Theme.FluentDark ? "#FFFFFF" : brightness >= 128 ? "#000000" : "#FFFFFF";
                        // The final event arguments and the series are kept on the element along
                        // with its text.
                        labelElement.ArgsData = args;
                        labelElement.Series = Series;

                        /* Adding the data label to the visuals of the 3D graphics renderer. */
                        if (!args.Cancel)
                        {
                            // Cancelled labels get no visual; the vector combines the projected x
                            // and y with the point's original depth Z.
                            this.Chart3D?.Chart3DGraphicsRenderer?.AddVisual(this.Chart3D?.Chart3DPolygonRenderer?.CreateTextElement(this.Chart3D.Chart3DVectorRenderer?.Vector(x, y, point.SymbolLocation.Z), labelElement, 0, -elementSize.Height)!, this.Chart3D!);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles the layout change event.
        /// </summary>
        public void HandleLayoutChange()
        {
            // Routed through the virtual OnLayoutChange, whose default only queues a re-render, so
            // derived renderers can replace the layout response.
            OnLayoutChange();
        }

        /// <summary>
        /// Called when the layout of the data label renderer changes.
        /// </summary>
        protected virtual void OnLayoutChange()
        {
            ProcessRenderQueue();
        }

        /// <summary>
        /// Invalidates the renderer, causing it to be re-rendered.
        /// </summary>
        public void InvalidateRender()
        {
            // InvokeAsync schedules StateHasChanged on the component's dispatcher, so this can be
            // called from outside the render context.
            InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Processes the render queue, updating the state and invalidating the Chart3D background.
        /// </summary>
        public override void ProcessRenderQueue()
        {
            InvokeAsync(StateHasChanged);
            // Templates are rendered by a separate container component, which must be invalidated
            // as well or template labels keep their previous markup.
            if (this.Chart3D?.Chart3DDataLabelTemplateContainer != null)
            {
                this.Chart3D?.Chart3DDataLabelTemplateContainer?.InvalidateRender();
            }
        }

        #region Utility Methods
        internal static string FormatValue(object formatValue, bool isCustom, string format)
        {
            // A value that is a double array yields the literal text NAN instead of a formatted
            // number.
            if (formatValue.GetType().Equals(typeof(double[])))
            {
                return "NAN";
            }

            // Custom formats pass an empty format string; the caller then places the result into
            // the {value} template.
            return Intl.GetNumericFormat(formatValue, isCustom ? string.Empty : format);
        }

        internal static List<string> GetLabelText(Chart3DPoint currentPoint, Chart3DSeriesRenderer seriesRenderer)
        {
            // Format precedence: the series data label format, then the y axis label format, then
            // empty.
            string format = seriesRenderer.Series?.DataLabel.Format == null ? seriesRenderer.YAxisRenderer.Axis?.LabelFormat ?? string.Empty : seriesRenderer.Series.DataLabel.Format;
            bool isCustom = format.Contains("{value}", StringComparison.InvariantCulture);
            List<string> texts = seriesRenderer.GetLabelText(currentPoint);
            // Texts are reformatted only when the point has no text of its own; when it does, the
            // renderer's texts are returned unchanged.
            if (string.IsNullOrEmpty(currentPoint.Text))
            {
                for (int i = 0; i < texts.Count; i++)
                {
                    // N0 is chosen for a double y axis whose chart enables grouping separators,
                    // but only when the format is empty or a {value} template; any other format is
                    // used as it is.
                    string labelFormat = seriesRenderer.YAxisRenderer.Type == Chart3DValueType.Double && seriesRenderer.YAxisRenderer.Chart != null && seriesRenderer.YAxisRenderer.Chart.UseGroupingSeparator && (format.Contains("{value}", StringComparison.InvariantCulture) || string.IsNullOrEmpty(format)) ? "N0" : format;
                    // With "{value}K" and no grouping, labelFormat stays "{value}K", FormatValue
                    // receives an empty format, and its result replaces {value}; with grouping,
                    // labelFormat is N0 and the custom flag becomes false, so N0 is applied. Each
                    // text is parsed with the invariant culture and must be numeric.
                    texts[i] = isCustom ? format.Replace("{value}", FormatValue(Convert.ToDouble(texts[i], CultureInfo.InvariantCulture), isCustom && !labelFormat.Contains("N0", StringComparison.InvariantCulture), labelFormat), StringComparison.InvariantCulture) : FormatValue(Convert.ToDouble(texts[i], CultureInfo.InvariantCulture), isCustom, labelFormat);
                }
            }

            return texts;
        }
        /// <summary>
        /// Centres the label horizontally on the location and lifts it by one text height; bar-type
        /// series also add the x axis plot offset to y.
        /// </summary>
        private Rect CalculateTextPosition(Size elementSize, Chart3DInternalLocation location)
        {
            double halfWidth = elementSize.Width / 2;
            double height = elementSize.Height;
            double x;
            double y;
            if (Series.Type.ToString().Contains("Bar", StringComparison.OrdinalIgnoreCase))
            {
                x = location.X - halfWidth;
                y = location.Y - height + (SeriesRenderer?.XAxisRenderer.Axis?.PlotOffset ?? default);
            }
            else
            {
                x = location.X - halfWidth;
                y = location.Y - height;
            }

            // Example: width 40 and height 12 at (100, 200) on a column series give x 80, y 188
            // and 120 as the third argument; the fourth is always 0.
            double right = location.X + halfWidth;
            Rect labelPosition = new Rect(x, y, right, 0);
            return labelPosition;
        }

        internal void CalculateTemplateLabelSize(Chart3DPoint point, Chart3DSeries series, Chart3DDataLabel dataLabel, Rect clip, bool redraw, Chart3DInternalLocation location, Chart3DTextRenderEventArgs data, int labelIndex)
        {
            // The local names are swapped: when the chart requires an inverted axis, xAxisRenderer
            // is the series x axis and its rect bounds the label's y; otherwise it is the y axis.
            var xAxisRenderer = this.Chart3D != null && this.Chart3D.RequireInvertedAxis ? series.Renderer.XAxisRenderer : series.Renderer.YAxisRenderer;
            var yAxisRenderer = this.Chart3D != null && this.Chart3D.RequireInvertedAxis ? series.Renderer.YAxisRenderer : series.Renderer.XAxisRenderer;

            // Only the first measured template size is used; with no size yet, the label is placed
            // from a zero size and hidden.
            Size labelSize = point.TemplateSize.Count > 0 ? point.TemplateSize[0] : new Size(0, 0);
            Rect labelPosition = CalculateTextPosition(labelSize, location);
            Rect rect = new Rect(labelPosition.X, labelPosition.Y, labelSize.Width, labelSize.Height);
            double labelX = labelPosition.X;
            double labelY = labelPosition.Y;
            // Coordinates are written with the invariant culture, so the CSS always uses a dot as
            // the decimal separator.
            string labelXString = labelX.ToString(culture) + "px";
            string labelYString = labelY.ToString(culture) + "px";

            // Animation applies when the series enables it under the Default global mode, or
            // whenever the global mode is Enable, and in both cases only while the chart is
            // animating series.
            bool shouldAnimateChart3DSeries = ((series.Animation.Enable &&
                SyncfusionService?.options.Animation == GlobalAnimationMode.Default) ||
                 SyncfusionService?.options.Animation == GlobalAnimationMode.Enable) &&
                this.Chart3D != null && this.Chart3D.ShouldAnimateChart3DSeries;

            // The label is hidden while no size has been measured or while the series animates,
            // and visible otherwise.
            string visibility = point.TemplateSize.Count <= 0 ? "hidden" :
                shouldAnimateChart3DSeries ? "hidden" : "visible";
            point.ArgsData = data;
            Rect temp = rect;

            /* Determines whether the labels overlap each other and check the label whether is inside visible range*/
            if (Chart3DHelper.IsCollide(temp, this.Chart3D?.Chart3DSeriesRendererContainer?.DataLabelCollection, clip, true))
            {
                // A colliding label is dropped whenever other labels are already recorded.
                if (this.Chart3D?.Chart3DSeriesRendererContainer?.DataLabelCollection.Count != 0)
                {
                    return;
                }

                var yValue = point.YValue;
                // With nothing recorded yet, a y value outside the visible range keeps its label
                // only for stacking types, or 100 types whose stacked end value is in range, and
                // then only if its x value and position lie inside the axis rectangles; a NaN y
                // skips these checks.
                if (!yValue.Equals(double.NaN) && !Chart3DHelper.WithIn(point.YValue, series.Renderer.YAxisRenderer.VisibleRange))
                {
                    if (!series.Type.ToString().Contains("Stacking", StringComparison.InvariantCulture) &&
                        !(series.Type.ToString().Contains("100", StringComparison.InvariantCulture) && Chart3DHelper.WithIn(series.Renderer.StackedValues?.EndValues[point.Index] ?? 0, series.Renderer.YAxisRenderer.VisibleRange)))
                    {
                        return;
                    }

                    if (!(Chart3DHelper.WithIn(point.XValue, series.Renderer.XAxisRenderer.VisibleRange) &&
                          labelY >= xAxisRenderer.Rect.Y && labelX >= yAxisRenderer.Rect.X &&
                          labelY <= xAxisRenderer.Rect.Y + xAxisRenderer.Rect.Height &&
                          labelX <= yAxisRenderer.Rect.X + yAxisRenderer.Rect.Width))
                    {
                        return;
                    }
                }
            }

            // Ids are numbered by labelIndex and not by point index, so each label needs its own
            // index to get a distinct template entry.
            string id = this.Chart3D?.ID + "-series-" + series.Renderer.Index + "-data-label-" + labelIndex;
            point.TemplateID.Add(id);
            // Recorded with the clip origin added, so later labels test against this rectangle.
            this.Chart3D?.Chart3DSeriesRendererContainer?.DataLabelCollection.Add(new Rect(rect.X + clip.X, rect.Y + clip.Y, rect.Width, rect.Height));
            // The data handed to the template holds the point's coordinates, index and text, plus
            // the series index and name.
            var args = new Chart3DDataPointInfo
            {
                X = point.X,
                Y = point.Y,
                PointX = point.X,
                PointY = point.Y,
                PointIndex = point.Index,
                PointText = point.Text,
                SeriesIndex = series.Renderer.Index,
                SeriesName = series.Name
            };

            /* creates a list of Chart3DDatalabelTemplateOptions objects, called templateOptions, which stores the identifier and style of the template */
            if (templateOptions.Count > 0 && templateOptions.Any(item => item.Id == id))
            {
                // An id already queued is not added twice; the point's id list and the collision
                // list above are updated before this check.
                return;
            }

            // Wraps the template in an absolutely positioned element styled with the event colour,
            // the border, the data label font, and the computed left, top and visibility.
            templateOptions.Add(new Chart3DDatalabelTemplateOptions()
            {
                Id = id,
                style = "position: absolute;background-color:" + data.Color + ";" + Chart3DHelper.Get3DFontStyle(dataLabel.Font) +
                        "border:" + data.Border.Width.ToString(culture) + "px solid " + data.Border.Color + ";left:" + labelXString + ";top:" + labelYString + ";visibility:" + visibility + ";",
                Template = data.Template.Invoke(args)
            });

            /* When label or template were animates, trackes the current template ID */
            if (shouldAnimateChart3DSeries)
            {
                // Ids of animated templates are kept on the series renderer, and
                // CalculateRenderTreeBuilderOptions resets that list on each pass.
                series.Renderer.SeriesTemplateID.Add(id);
            }
        }

        internal void CreateDataLabelTemplate(Chart3DSeries series, Chart3DDataLabel dataLabel, Chart3DPoint point, Chart3DTextRenderEventArgs data, int labelIndex, bool redraw, Chart3DInternalLocation location)
        {
            // Passes an all-zero clip, so the collision rectangles are recorded without an offset.
            Rect rect = new Rect(0, 0, 0, 0);
            CalculateTemplateLabelSize(point, series, dataLabel, rect, redraw, location, data, labelIndex);
        }

        /// <summary>
        /// Clears all the options in template
        /// </summary>
        private void ClearRenderingOptions()
        {
            templateOptions.Clear();
        }

        /// <summary>
        /// Updating the dataLabel provider with current renderer object
        /// </summary>
        internal void ToggleVisibility()
        {
            // Visible labels are recalculated through DatalabelValueChanged; hidden ones set
            // RendererShouldRender to true, clear their templates and render once so the old
            // labels disappear.
            if (Series.DataLabel.Visible)
            {
                DatalabelValueChanged();
            }
            else
            {
                RendererShouldRender = true;
                ClearRenderingOptions();
                InvalidateRender();
            }
        }

        /// <summary>
        /// Updates the data label based on the visibility of the label renderer.
        /// If the renderer should be rendered, clears the rendering options and 
        /// gets the visible points to calculate the render tree builder options.
        /// Invalidates the renderer.
        /// </summary>
        internal void DatalabelValueChanged()
        {
            // Visibility decides whether labels are rebuilt, but a render is requested either way.
            RendererShouldRender = Series.DataLabel.Visible;
            if (RendererShouldRender)
            {
                ClearRenderingOptions();
                CalculateRenderTreeBuilderOptions(Series.Renderer.VisiblePoints);
            }

            InvalidateRender();
        }

        /// <summary>
        /// Updates the positions of Chart3D data label templates.
        /// </summary>
        internal void UpdateChart3DDatalabelTemplatePosition()
        {
            // return when the data label template is null or data label visible is false
            if (Series.DataLabel.Chart3DDataLabelTemplate == null || !Series.DataLabel.Visible)
            {
                return;
            }

            // Clears the queued templates and the chart-wide collision rectangles, so the rebuild
            // starts fresh.
            ClearRenderingOptions();
            this.Chart3D?.Chart3DSeriesRendererContainer?.DataLabelCollection.Clear();
            // Removes every polygon in the chart whose label id contains data-label, so the
            // rebuild below does not duplicate them.
            this.Chart3D?.Chart3DPolygons.RemoveAll(polygon => polygon != null && polygon.LabelElement != null && polygon.LabelElement.Id.Contains("data-label", StringComparison.OrdinalIgnoreCase));
            CalculateRenderTreeBuilderOptions(Series.Renderer.VisiblePoints);
            // Collects the newly added data label polygons and draws each one as a template.
            var textElements = this.Chart3D?.Chart3DPolygons.Where(polygon => polygon != null && polygon.LabelElement != null && polygon.LabelElement.Id.Contains("data-label", StringComparison.OrdinalIgnoreCase)).ToList();
            foreach (var labelItem in textElements ?? Enumerable.Empty<Chart3DPolygon>())
            {
                this.Chart3D?.Chart3DGraphicsRenderer?.polygonObj.DrawTemplate(labelItem, this.Chart3D);
            }

            // Refreshes the template container last, so the new positions show.
            this.Chart3D?.Chart3DDataLabelTemplateContainer?.InvalidateRender();
        }
        #endregion
    }
}
