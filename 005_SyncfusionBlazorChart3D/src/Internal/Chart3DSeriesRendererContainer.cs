/*
 * Hosts one renderer component per chart series, followed by one data-label component per series,
 * and keeps the Renderers list in the same order as Elements so that each renderer is paired with
 * its series by position. Each renderer gets a colour cycled from the chart palette unless its
 * series sets Fill, and it is registered in the chart's visible-series list and in the list of
 * axis-dependent renderers. ProcessData loads data into the renderers. If any processed series
 * stacks, it then computes start and end values for each stacking group in every pane formed by a
 * column and a row, in absolute or 100% mode, together with point percentages. A separate culture
 * pass builds lookup tables that map invariant or en-US date text and number symbols to those of
 * the current culture. SetChart3DDefaultRendererValues fixes the setup order: axes first, then
 * data and stacking, then legend, axis container and walls.
 */
namespace Syncfusion.Blazor.Chart3D.Internal
{
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text.RegularExpressions;
    using Syncfusion.Blazor.DataVizCommon;
    using global::System;
    using global::Microsoft.AspNetCore.Components.Rendering;
    using global::System.Threading.Tasks;
    using global::Syncfusion.Blazor.DataVizCommon;

    /// <summary>
    /// Represents the SeriesRendererContainer class.
    /// </summary>
    public class Chart3DSeriesRendererContainer : Chart3DRendererContainer
    {
        /// <summary>
        /// Characters used to split a date format into tokens, so "dd/MMM/yyyy" yields "dd", "MMM"
        /// and "yyyy".
        /// </summary>
        private static readonly char[] separator = new char[] { ',', '.', '-', '\\', '/', '_', ' ', ':' };

        /// <summary>
        /// Colours handed out by renderer index. It is set from the chart's custom Palettes when
        /// there are any, otherwise from the theme.
        /// </summary>
        private string[] palette;

        /// <summary>
        /// Gets or sets the required axis List.
        /// </summary>
        internal List<IChart3DRequireAxis> ElementsRequiredAxis { get; set; } = new List<IChart3DRequireAxis>();

        /// <summary>
        /// Gets or sets the DataLabelCollection List.
        /// </summary>
        internal List<Syncfusion.Blazor.DataVizCommon.Rect> DataLabelCollection { get; set; } = new List<Syncfusion.Blazor.DataVizCommon.Rect>();

        /// <summary>
        /// Gets or sets the Data.
        /// </summary>
        internal IEnumerable<object> Data { get; set; } = new List<object>();

        /// <summary>
        /// Types of the series that were actually reprocessed by the last ProcessData call.
        /// CalculateStacking reads only these.
        /// </summary>
        private List<Chart3DSeriesType> seriesType = new List<Chart3DSeriesType>();

        /// <summary>
        /// Gets or sets the DateValuePairs.
        /// </summary>
        internal Dictionary<string, string> DateValuePairs = new Dictionary<string, string>();

        /// <summary>
        /// Gets or sets the NumberValuePairs.
        /// </summary>
        internal Dictionary<string, string> NumberValuePairs = new Dictionary<string, string>();

        private int seriesIndex;

        #region Life cycle methods

        /// <inheritdoc />
        protected override void OnInitialized()
        {
            base.OnInitialized();
            // Queues the container itself and then makes it the chart's series container, so the
            // chart can reach it for data processing, stacking and theme changes.
            this.AddToRenderQueue(this);
            if (this.Chart3D != null)
            {
                this.Chart3D.Chart3DSeriesRendererContainer = this;
            }

            // A non-empty Palettes array takes precedence over theme colours. Without a chart, an
            // empty theme name is passed to the colour lookup.
            this.palette = this.Chart3D?.Palettes.Length > 0 ? this.Chart3D.Palettes : Chart3DHelper.Get3DSeriesColor(this.Chart3D?.Theme.ToString() ?? string.Empty);
        }

        /// <inheritdoc />
        protected override void OnParametersSet()
        {
            base.OnParametersSet();
            if (this.Chart3D != null)
            {
                // Registration is repeated on every parameter update so the chart's reference
                // always points at this instance.
                this.Chart3D.Chart3DSeriesRendererContainer = this;
            }
        }

        /// <summary>
        /// Method that triggers while adding an element
        /// </summary>
        /// <param name="element">element to add</param>
        protected override void OnElementAdded(IChart3DElement element)
        {
            // Only call StateHasChanged if chart has been initialized (prevents issues during initial creation)
            if (this.Chart3D?.InitialRect != null)
            {
                // Re-rendering is skipped until the chart has an initial rect. Once it has one, a
                // newly added series triggers a render so BuildRenderers emits its renderer.
                this.StateHasChanged();
            }
        }

        /// <summary>
        /// Method that triggers While removing an element
        /// </summary>
        /// <param name="element">Element to remove</param>
        protected override void OnElementRemoved(IChart3DElement element)
        {
            if (element != null && !this.IsDisposed)
            {
                // Every element handled here is treated as a Chart3DSeries, and its renderer is
                // detached before the re-render.
                this.RemoveRenderer(((Chart3DSeries)element).Renderer);
                if (this.Chart3D != null && !this.Chart3D.Chart3DDisposed())
                {
                    // InvokeAsync schedules the re-render on the component's dispatcher, and no
                    // re-render is requested once the chart reports disposal.
                    this.InvokeAsync(() => this.StateHasChanged());
                }
            }
        }

        /// <inheritdoc />
        public override void AddRenderer(IChart3DElementRenderer renderer)
        {
            // Null or already-registered renderers are ignored, so a renderer is never inserted
            // twice.
            if (renderer != null && !this.Renderers.Contains(renderer))
            {
                this.ContainerPrerender = false;
                this.RendererShouldRender = true;
                // The insert position is the RendererIndex that CreateSeriesElements set from the
                // element's position in Elements. This keeps Renderers aligned with Elements, so
                // the index found next selects the matching series.
                this.Renderers.Insert(((Chart3DSeriesRenderer)renderer).RendererIndex, renderer);
                var index = this.Renderers.IndexOf(renderer);
                // The placeholder renderer emitted when there are no series has no element to pair
                // with, so a new Chart3DSeries instance is passed in its place.
                if (renderer.GetType().Equals(typeof(Default3DSeriesRenderer)))
                {
                    Chart3DSeries defaultSeries;
                    using (Chart3DSeries series = new Chart3DSeries())
                    {
                        defaultSeries = series;
                    }

                    this.OnRendererAdded(renderer, defaultSeries);
                }
                else
                {
                    this.OnRendererAdded(renderer, this.Elements[index]);
                }
            }
        }

        /// <inheritdoc />
        protected override void OnRendererAdded(IChart3DElementRenderer renderer, IChart3DElement element)
        {
            if (renderer is IChart3DRequireAxis series)
            {
                // Renderers that need axes are collected so the axis setup can find them.
                this.ElementsRequiredAxis.Add(series);
            }

            if (renderer is Chart3DSeriesRenderer seriesRenderer)
            {
                // Index mirrors the element position and drives palette selection below.
                seriesRenderer.Index = seriesRenderer.RendererIndex;
                seriesRenderer.Series = (Chart3DSeries)element;
                seriesRenderer.XAxisName = seriesRenderer.Series.XAxisName;
                seriesRenderer.YAxisName = seriesRenderer.Series.YAxisName;
                // An empty Fill falls back to the palette and wraps around. With a 10-colour
                // palette, Index 12 gets palette[2].
                seriesRenderer.Interior = string.IsNullOrEmpty(seriesRenderer.Series.Fill) ? this.palette?[seriesRenderer.Index % this.palette.Length] : seriesRenderer.Series.Fill;

                if (seriesRenderer.Series.Container == null)
                {
                    // A series with no container is bound to the owning chart.
                    seriesRenderer.Series.Container = this.Chart3D;
                }
            }

            // The placeholder renderer is kept out of the chart's visible-series list. Only real
            // series renderers are added to it.
            if (renderer != null && renderer is Chart3DSeriesRenderer && !renderer.GetType().Equals(typeof(Default3DSeriesRenderer)))
            {
                this.Chart3D?.Chart3DVisibleSeriesRenderers.Add((Chart3DSeriesRenderer)renderer);
            }
        }

        /// <inheritdoc />
        public override void HandleChartSizeChange(Syncfusion.Blazor.DataVizCommon.Rect rect)
        {
            // Data-label rectangles collected for the old size are dropped before each renderer
            // recomputes its layout for the new rect.
            this.DataLabelCollection.Clear();
            foreach (Chart3DRenderer renderer in this.Renderers)
            {
                renderer.HandleChartSizeChange(rect);
            }
        }

        /// <inheritdoc />
        public override void ProcessRenderQueue()
        {
            foreach (Chart3DRenderer renderer in this.Renderers)
            {
                // Each series renderer processes its own queue, in Renderers order.
                renderer.ProcessRenderQueue();
            }
        }

        /// <inheritdoc />
        protected override void OnRendererRemoved(IChart3DElementRenderer renderer)
        {
            // The renderer leaves the visible list and the axis-dependent list. In the second case
            // the series counter drops by one as well.
            this.Chart3D?.Chart3DVisibleSeriesRenderers.Remove((Chart3DSeriesRenderer)renderer);
            if (renderer is IChart3DRequireAxis series)
            {
                this.ElementsRequiredAxis.Remove(series);
                this.seriesIndex--;
            }
        }

        /// <summary>
        /// Emits one renderer component for a series. The sequence numbers restart at 0 on every
        /// call, and the key built from RendererKey lets Blazor keep the same component instance
        /// when series are reordered. RendererIndex carries the element's position, which
        /// AddRenderer uses as its insert position.
        /// </summary>
        private void CreateSeriesElements(RenderTreeBuilder builder, IChart3DElement element)
        {
            int index = 0;
            builder.OpenComponent(index++, element.RendererType);
            builder.SetKey(element.RendererKey + "_Renderer");
            builder.AddAttribute(index++, "RendererIndex", this.Elements.IndexOf(element));
            builder.CloseComponent();
        }

        /// <summary>
        /// Returns the visible series bound to both an axis of the row and an axis of the column,
        /// that is, the series drawn in that pane. The row axes, their series and the column axes
        /// are crossed, so a series is added once for every pair of axes that both list it.
        /// </summary>
        internal static List<Chart3DSeries> FindSeriesCollection(Chart3DColumnRenderer columnRenderer, Chart3DRowRenderer rowRenderer)
        {
            List<Chart3DSeries> seriesCollection = new List<Chart3DSeries>();
            foreach (var rowAxis in rowRenderer.Axes)
            {
                if (rowAxis.Renderer != null)
                {
                    foreach (var rowSeries in rowAxis.Renderer.SeriesRenderer)
                    {
                        foreach (var colAxis in columnRenderer.Axes)
                        {
                            if (colAxis.Renderer != null)
                            {
                                foreach (var colSeries in colAxis.Renderer.SeriesRenderer)
                                {
                                    if (colSeries == rowSeries && colSeries.Series != null && colSeries.Series.Visible)
                                    {
                                        seriesCollection.Add(colSeries.Series);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return seriesCollection;
        }

        /// <summary>
        /// Builds, for each stacking group, a map from x value to the sum of absolute y values of
        /// every stacking series at that x. 100% stacking divides by this sum. Non-stacking series
        /// are skipped, but every series still sets its y axis's IsStack100 flag from whether its
        /// type name contains "100".
        /// </summary>
        private static Dictionary<string, Dictionary<double, double>> FindFrequencies(List<Chart3DSeries> seriesCollection)
        {
            Dictionary<string, Dictionary<double, double>> frequencies = new Dictionary<string, Dictionary<double, double>>();

            foreach (var series in seriesCollection)
            {
                series.Renderer.YAxisRenderer.IsStack100 = series.Type.ToString().Contains("100", StringComparison.InvariantCulture) ? true : false;
                List<Chart3DPoint>? point = series.Renderer.Points;
                point ??= null;
                // The visible points are walked by position j, and YData is read at that same
                // position.
                List<Chart3DPoint> visiblePoints = Chart3DHelper.GetVisible3DPoints(point);
                if (series.Type.ToString().Contains("Stacking", StringComparison.InvariantCulture))
                {
                    string? stackingGroup = series.StackingGroup;
                    if (!frequencies.TryGetValue(stackingGroup, out Dictionary<double, double>? value))
                    {
                        // The first series seen in a group gets a new, empty dictionary for it.
                        frequencies.Add(stackingGroup, null!);
                    }

                    if (frequencies[stackingGroup] is null)
                    {
                        frequencies[stackingGroup] = new Dictionary<double, double>();
                    }

                    for (int j = 0, len1 = visiblePoints.Count; j < len1; j++)
                    {
                        if (!frequencies[stackingGroup].ContainsKey(visiblePoints[j].XValue))
                        {
                            frequencies[stackingGroup].Add(visiblePoints[j].XValue, 0);
                        }

                        // Adds the absolute value of y, because a negative y is multiplied by -1.
                        // Values 30 and -10 at the same x in one group give a frequency of 40.
                        frequencies[stackingGroup][visiblePoints[j].XValue] = frequencies[stackingGroup][visiblePoints[j].XValue] +
                                                                                ((series.Renderer.YData != null && series.Renderer.YData[j] > 0) ? 1 : -1) *
                                                                                (series.Renderer.YData?[j] ?? 0);
                    }
                }
            }

            return frequencies;
        }

        /// <summary>
        /// Sets each visible point's percentage of the per-position total in values. In 100% mode
        /// the loop exits at once, because CalculateStackingValues has already set the percentages.
        /// </summary>
        private static void FindPercentageOfStacking(List<Chart3DSeries> stackingSeries, List<double> values, bool isStacking100)
        {
            foreach (var item in stackingSeries)
            {
                if (isStacking100)
                {
                    break;
                }

                List<Chart3DPoint>? point = item.Renderer.Points;
                point ??= null;
                foreach (var pointValue in Chart3DHelper.GetVisible3DPoints(point))
                {
                    if (item.Renderer.ChartPoints != null)
                    {
                        // Percentage is |y| divided by the total at the point's Index, times 100,
                        // rounded to two decimals through the N2 string. For y = -4 and a total of
                        // 24 this gives 16.67, written both to the visible point and to the
                        // ChartPoints entry at the same index.
                        item.Renderer.ChartPoints[pointValue.Index].Percentage = pointValue.Percentage = Convert.ToDouble(Math.Abs(Convert.ToDouble(pointValue.Y, null) / values[pointValue.Index] * 100).ToString("N2", null), null);
                    }
                }
            }
        }

        /// <summary>
        /// Computes start and end values for every stacking series in one pane. Each x in a
        /// stacking group has a positive running total and a negative running total, and each point
        /// starts where the total for its sign currently ends. In 100% mode each y is first scaled
        /// to a percentage of the group's absolute sum at that x.
        /// </summary>
        private static void CalculateStackingValues(List<Chart3DSeries> seriesCollection, bool isStacking100)
        {
            // For same position Stacking series pair value (Key: Stack group name, Value: Series data)
            Dictionary<string, Dictionary<double, double>> frequencies = new Dictionary<string, Dictionary<double, double>>();
            // Positive and negative values stack separately per group and x, so negative bars grow
            // downward from zero rather than from the top of the positive stack.
            Dictionary<string, Dictionary<double, double>> positiveValues = new Dictionary<string, Dictionary<double, double>>();
            Dictionary<string, Dictionary<double, double>> negativeValues = new Dictionary<string, Dictionary<double, double>>();

            if (isStacking100)
            {
                frequencies = FindFrequencies(seriesCollection);
            }

            double min, max, yMin, yMax;

            List<Chart3DSeries> stackingList = new List<Chart3DSeries>();
            // Per-position sum of absolute y over all stacking series in the pane, whatever their
            // group. It is used for percentages in absolute mode.
            List<double> totalSum = new List<double>();
            foreach (var item in seriesCollection)
            {
                if (item.Type.ToString().Contains("Stacking", StringComparison.InvariantCulture))
                {
                    // StackedPointValues is reset before the group's running totals are assigned
                    // to it below.
                    item.Renderer.StackedPointValues = new Dictionary<double, double>();
                    string? stackingGroup = item.StackingGroup;
                    if (!positiveValues.TryGetValue(stackingGroup, out Dictionary<double, double>? value))
                    {
                        positiveValues.Add(stackingGroup, null!);
                    }

                    if (!negativeValues.ContainsKey(stackingGroup))
                    {
                        negativeValues.Add(stackingGroup, null!);
                    }

                    if (positiveValues[stackingGroup] is null)
                    {
                        // Both sign maps for a group are created together the first time the group
                        // is seen.
                        positiveValues[stackingGroup] = new Dictionary<double, double>();
                        negativeValues[stackingGroup] = new Dictionary<double, double>();
                    }

                    List<double> startValues = new List<double>();
                    List<double> endValues = new List<double>();

                    stackingList.Add(item);
                    List<Chart3DPoint>? point = item.Renderer.Points;
                    point ??= null;
                    List<Chart3DPoint> visiblePoints = Chart3DHelper.GetVisible3DPoints(point);
                    for (int i = 0, len = visiblePoints.Count; i < len; i++)
                    {
                        double offsetValue = 0;
                        // A missing YData array or a NaN value counts as 0, so it adds nothing to
                        // the stack.
                        double yValue = item.Renderer.YData != null && !double.IsNaN(item.Renderer.YData[i]) ? item.Renderer.YData[i] : 0;
                        double xValue = visiblePoints[i].XValue;

                        // Ref325185-Rectangle highlight is not aligned properly with stacking column
                        if (!positiveValues[stackingGroup].TryGetValue(xValue, out double _))
                        {
                            // Each new x starts with a baseline of 0 in both sign maps.
                            positiveValues[stackingGroup].Add(xValue, 0);
                        }

                        if (!negativeValues[stackingGroup].TryGetValue(xValue, out double _))
                        {
                            negativeValues[stackingGroup].Add(xValue, 0);
                        }

                        if (isStacking100)
                        {
                            // With a frequency of 40, y = 30 becomes 75 and y = -10 becomes -25. A
                            // frequency of 0 gives 0/0 = NaN, which is replaced by 0.
                            yValue = (yValue / frequencies[stackingGroup][xValue]) * 100;
                            yValue = !double.IsNaN(yValue) ? yValue : 0;
                            if (item.Renderer.ChartPoints != null)
                            {
                                item.Renderer.ChartPoints[i].Percentage = visiblePoints[i].Percentage = Convert.ToDouble(yValue.ToString("N2", null), null);
                            }
                        }
                        else
                        {
                            // The first series to reach position i adds a slot for it, and later
                            // series accumulate into that slot.
                            if (totalSum.Count == i)
                            {
                                totalSum.Add(Math.Abs(yValue));
                            }
                            else
                            {
                                totalSum[i] += Math.Abs(yValue);
                            }
                        }

                        // Tracing series A = [10, 20] and then B = [5, -4] in one group: A ends at
                        // 10 and 20. B's 5 starts at 10 and ends at 15, while B's -4 starts at the
                        // negative total 0 and ends at -4.
                        if (yValue >= 0)
                        {
                            offsetValue = positiveValues[stackingGroup][xValue];
                            positiveValues[stackingGroup][xValue] += yValue;
                        }
                        else
                        {
                            offsetValue = negativeValues[stackingGroup][xValue];
                            negativeValues[stackingGroup][xValue] += yValue;
                        }

                        startValues.Add(offsetValue);
                        endValues.Add(yValue + offsetValue);
                        if (isStacking100 && endValues[i] > 100)
                        {
                            // In 100% mode the end value is capped at 100.
                            endValues[i] = 100;
                        }
                    }

                    item.Renderer.StackedValues = new StackValues(startValues, endValues);
                    // This assigns the group's positive-total dictionary itself. Every series in
                    // the group shares it, so after the loop it holds the group's final totals.
                    item.Renderer.StackedPointValues = positiveValues[stackingGroup];
                    min = (startValues.Count > 0) ? startValues.Min() : 0;
                    max = (startValues.Count > 0) ? startValues.Max() : 0;
                    yMin = (endValues.Count > 0) ? endValues.Min() : 0;
                    yMax = (endValues.Count > 0) ? endValues.Max() : 0;
                    // YMin starts as the lowest start value and YMax as the highest end value.
                    item.Renderer.YMin = min;
                    item.Renderer.YMax = yMax;
                    if (item.Renderer.YMin > yMin)
                    {
                        // If an end value dips below every start value, YMin moves down to that
                        // end value. In 100% mode it is pinned at -100 instead.
                        item.Renderer.YMin = isStacking100 ? -100 : yMin;
                    }

                    if (item.Renderer.YMax < max)
                    {
                        // If the highest end value is below the highest start value, YMax is set
                        // to 0.
                        item.Renderer.YMax = 0;
                    }
                }
            }

            // Runs after every series in the pane has added to totalSum, so each percentage uses
            // complete totals.
            FindPercentageOfStacking(stackingList, totalSum, isStacking100);
        }

        /// <summary>
        /// A renderer is skipped when its point count already matches its series' current view data
        /// count. The exception is a renderer with no points while Data has items, which is
        /// reloaded. Only reloaded renderers record their type, so stacking runs only when a
        /// reloaded series stacks.
        /// </summary>
        internal void ProcessData()
        {
            this.seriesType.Clear();
            foreach (var renderer in this.Renderers)
            {
                if (renderer is Chart3DSeriesRenderer seriesRenderer)
                {
                    if (seriesRenderer.Points?.Count == seriesRenderer.Series?.CurrentViewData.Count())
                    {
                        if (seriesRenderer.Points?.Count != 0 || !this.Data.Any())
                        {
                            continue;
                        }
                    }

                    seriesRenderer.SetCurrentViewData(this.Data);
                    seriesRenderer.ProcessData();
                    // A renderer without a series is recorded as Column and therefore never
                    // triggers stacking.
                    this.seriesType.Add(seriesRenderer.Series?.Type ?? Chart3DSeriesType.Column);
                }
            }

            this.CalculateStacking();
        }

        /// <summary>
        /// The first stacking type found decides the mode for every group, 100% or absolute, and
        /// stacking is computed once.
        /// </summary>
        internal void CalculateStacking()
        {
            bool isStacking = false;
            foreach (var item in this.seriesType)
            {
                if (item.ToString().Contains("Stacking", StringComparison.InvariantCulture) && !isStacking)
                {
                    this.CalculateStackedValue(item.ToString().Contains("100", StringComparison.InvariantCulture));
                    isStacking = true;
                    break;
                }
            }
        }

        /// <summary>
        /// The parameter selects 100% mode. Stacking runs for every pairing of a column renderer
        /// with a row renderer, so each pane stacks only its own series.
        /// </summary>
        internal void CalculateStackedValue(bool isStacking)
        {
            if (this.Chart3D?.Chart3DColumnRendererContainer != null)
            {
                foreach (var columnAxis in this.Chart3D.Chart3DColumnRendererContainer.Renderers)
                {
                    if (this.Chart3D.Chart3DRowRendererContainer != null)
                    {
                        foreach (var rowAxis in this.Chart3D.Chart3DRowRendererContainer.Renderers)
                        {
                            List<Chart3DSeries> seriesCollection = FindSeriesCollection(columnAxis, rowAxis);
                            CalculateStackingValues(seriesCollection, isStacking);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Emits the data-label component for a series that has a label renderer type. It passes
        /// the series and is keyed by RendererKey so it keeps its instance across renders.
        /// </summary>
        private static void CreateSeriesNestedElements(RenderTreeBuilder builder, Chart3DSeries element)
        {
            int index = 0;

            Chart3DSeries series = element;

            if (series.DataLabel.RendererType != null)
            {
                builder.OpenComponent(index++, series.DataLabel.RendererType);
                builder.AddAttribute(index++, "Series", series as Chart3DSeries);
                builder.SetKey(element.RendererKey + "_LabelRenderer");
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// Only visible series animate, using the shared animation info list.
        /// </summary>
        internal void PerformChart3DAnimation(List<Chart3DInitialAnimationInfo> animationInfo)
        {
            foreach (Chart3DSeriesRenderer renderer in this.Renderers)
            {
                Chart3DSeries? series = renderer.Series;
                if (series == null || !series.Visible)
                {
                    continue;
                }

                // Animation runs when the global mode is Enable, or when it is Default and the
                // series enables animation. With no service neither holds, so nothing animates.
                if ((series.Animation.Enable && this.SyncfusionService?.options.Animation == GlobalAnimationMode.Default) ||
                        this.SyncfusionService?.options.Animation == GlobalAnimationMode.Enable)
                {
                    renderer.Perform3DInitialAnimation(animationInfo);
                }
            }
        }

        /// <summary>
        /// Adds entries to DateValuePairs and NumberValuePairs that map text produced under
        /// defaultCulture to the text the current culture produces. A renderer without both axis
        /// renderers adds nothing.
        /// </summary>
        internal void GetGlobalizationOptions(Chart3DSeriesRenderer seriesRenderer, CultureInfo defaultCulture)
        {
            if (seriesRenderer.XAxisRenderer == null || seriesRenderer.YAxisRenderer == null)
            {
                return;
            }

            var current = CultureInfo.CurrentCulture;
            var xAxis = seriesRenderer.XAxisRenderer.Axis ?? null!;
            var yAxis = seriesRenderer.YAxisRenderer.Axis ?? null!;
            var xFormat = xAxis.LabelFormat;
            var yFormat = yAxis.LabelFormat;

            var xType = xAxis.ValueType;
            var xFormatValue = xAxis.Format;
            if (xType is Chart3DValueType.DateTime or Chart3DValueType.DateTimeCategory)
            {
                if (xType == Chart3DValueType.DateTime)
                {
                    // With no axis Format, DateFormat "d" becomes the current short date pattern,
                    // "T" becomes "hh:mm:ss tt", and any other value is used as it stands. An
                    // empty result falls back to the short date pattern.
                    string dateFormat = string.IsNullOrEmpty(xFormatValue) ? (seriesRenderer.XAxisRenderer.DateFormat?.ToString() == "d" ? current.DateTimeFormat.ShortDatePattern : (seriesRenderer.XAxisRenderer.DateFormat?.ToString() == "T" ? "hh:mm:ss tt" : seriesRenderer.XAxisRenderer.DateFormat?.ToString() ?? string.Empty)) : xFormatValue;
                    xFormatValue = string.IsNullOrEmpty(dateFormat) ? current.DateTimeFormat.ShortDatePattern : dateFormat;
                }
                else
                {
                    // Date-time category axes take the format from the axis renderer's
                    // CustomFormat.
                    xFormatValue = ((Chart3DDateTimeCategoryAxisRenderer)seriesRenderer.XAxisRenderer).CustomFormat();
                }

                List<DateTime> datalist = new List<DateTime>();
                // One date in each month, two of them with times of day, so every month name and
                // day-period text the format can produce gets rendered.
                datalist.Add(new DateTime(2022, 1, 2, 13, 30, 45));
                datalist.Add(new DateTime(2022, 2, 7, 10, 30, 45));
                datalist.Add(new DateTime(2022, 3, 1));
                datalist.Add(new DateTime(2022, 4, 6));
                datalist.Add(new DateTime(2022, 5, 5));
                datalist.Add(new DateTime(2022, 6, 3));
                datalist.Add(new DateTime(2022, 7, 2));
                datalist.Add(new DateTime(2022, 8, 1));
                datalist.Add(new DateTime(2022, 9, 1));
                datalist.Add(new DateTime(2022, 10, 1));
                datalist.Add(new DateTime(2022, 11, 1));
                datalist.Add(new DateTime(2022, 12, 1));
                string[] dateSeparators = xFormatValue.Split(separator);
                // The date separator pair is added first. TryAdd keeps the first mapping for a key
                // across all series.
                this.DateValuePairs.TryAdd(defaultCulture.DateTimeFormat.DateSeparator, current.DateTimeFormat.DateSeparator);
                foreach (DateTime date in datalist)
                {
                    foreach (string format in dateSeparators)
                    {
                        // Tokens that render as numbers are skipped, so only textual parts such as
                        // month names are mapped. A single-character token gets a "%" prefix so
                        // .NET reads it as a custom specifier rather than a standard format.
                        if (!double.TryParse(
                                format.Length == 1 ?
                                date.ToString("%" + format, defaultCulture) :
                                date.ToString(format, defaultCulture),
                                out double x1) || double.IsNaN(x1))
                        {
                            // Punctuation is stripped from both renderings before they are stored
                            // as a pair.
                            string first = Regex.Replace(date.ToString(format, defaultCulture), "[-.:,]", string.Empty);
                            string second = Regex.Replace(date.ToString(format, current), "[-.:,]", string.Empty);
                            this.DateValuePairs.TryAdd(first, second);
                        }
                    }
                }
            }
            else
            {
                // The currency symbol is mapped only when a non-category x axis or the y axis has
                // a label format, and at least one of the formats lacks "{value}".
                if ((xType != Chart3DValueType.Category && !string.IsNullOrEmpty(xFormat)) || !string.IsNullOrEmpty(yFormat))
                {
                    if (!xFormat.Contains("{value}", StringComparison.InvariantCulture) || !yFormat.Contains("{value}", StringComparison.InvariantCulture))
                    {
                        this.NumberValuePairs.TryAdd(defaultCulture.NumberFormat.CurrencySymbol, current.NumberFormat.CurrencySymbol);
                    }
                }
            }

            // Separator and percent symbols are mapped for every renderer that reaches this point,
            // whatever its axis type.
            this.NumberValuePairs.TryAdd(defaultCulture.NumberFormat.CurrencyDecimalSeparator, current.NumberFormat.CurrencyDecimalSeparator);
            this.NumberValuePairs.TryAdd(defaultCulture.NumberFormat.CurrencyGroupSeparator, current.NumberFormat.CurrencyGroupSeparator);
            this.NumberValuePairs.TryAdd(defaultCulture.NumberFormat.PercentSymbol, current.NumberFormat.PercentSymbol);
            this.NumberValuePairs.TryAdd(defaultCulture.NumberFormat.PercentDecimalSeparator, current.NumberFormat.PercentDecimalSeparator);
            this.NumberValuePairs.TryAdd(defaultCulture.NumberFormat.PercentGroupSeparator, current.NumberFormat.PercentGroupSeparator);
            this.NumberValuePairs.TryAdd(defaultCulture.NumberFormat.NumberDecimalSeparator, current.NumberFormat.NumberDecimalSeparator);
            this.NumberValuePairs.TryAdd(defaultCulture.NumberFormat.NumberGroupSeparator, current.NumberFormat.NumberGroupSeparator);
        }

        internal void SetGlobalizationValues()
        {
            // The default culture is invariant when the current culture is invariant, otherwise
            // en-US.
            CultureInfo defaultCulture = CultureInfo.InvariantCulture.Equals(CultureInfo.CurrentCulture) ? CultureInfo.InvariantCulture : CultureInfo.CreateSpecificCulture("en-US");
            this.DateValuePairs.Clear();
            // Both tables are rebuilt from scratch on every call, one renderer at a time.
            this.NumberValuePairs.Clear();
            foreach (IChart3DElementRenderer renderer in this.Renderers)
            {
                Chart3DSeriesRenderer? seriesRenderer = renderer as Chart3DSeriesRenderer;
                this.GetGlobalizationOptions(seriesRenderer!, defaultCulture);
            }
        }

        /// <summary>
        /// Returns the series renderers that appear in both axes' SeriesRenderer lists, in the x
        /// axis's order.
        /// </summary>
        internal static List<Chart3DSeriesRenderer> FindAxisToSeriesCollection(Chart3DAxisRenderer x_axisRenderer, Chart3DAxisRenderer y_axisRenderer)
        {
            List<Chart3DSeriesRenderer> renderersTojump = new List<Chart3DSeriesRenderer>();
            foreach (var xAxis in x_axisRenderer.SeriesRenderer)
            {
                foreach (var yAxis in y_axisRenderer.SeriesRenderer)
                {
                    if (xAxis == yAxis)
                    {
                        renderersTojump.Add(xAxis);
                    }
                }
            }

            return renderersTojump;
        }

        internal void UpdateStackingValues()
        {
            // Each visible stacking series triggers a full recompute over all panes using its own
            // mode. With several stacking series this repeats, and the last series' mode decides
            // the final values.
            foreach (Chart3DSeriesRenderer renderer in this.Renderers)
            {
                if (renderer.Series != null && renderer.Series.Visible)
                {
                    string type = renderer.Series.Type.ToString();
                    if (type.Contains("Stacking", StringComparison.InvariantCulture))
                    {
                        this.CalculateStackedValue(type.Contains("100", StringComparison.InvariantCulture));
                    }
                }
            }
        }

        internal void GetSeriesRendererInterior(Chart3DSeriesRenderer renderer)
        {
            // An existing Interior is kept. Only a null Interior takes the palette colour for the
            // renderer's index.
            renderer.Interior = renderer.Interior ?? this.palette?[renderer.Index % this.palette.Length];
        }

        internal void InitSeriesRendererFields()
        {
            foreach (Chart3DSeriesRenderer renderer in this.Renderers)
            {
                // The x-axis labels are cleared before each renderer resets its fields.
                renderer.XAxisRenderer.Labels.Clear();
                renderer.InitSeriesRendererFields();
            }

            if (this.Chart3D != null)
            {
                // Visible-series renderers are reset again through the chart's list.
                foreach (Chart3DSeriesRenderer renderer in this.Chart3D.Chart3DVisibleSeriesRenderers)
                {
                    renderer.InitSeriesRendererFields();
                }
            }
        }

        internal void OnChart3DThemeChanged()
        {
            // The palette is rebuilt for the new theme unless custom Palettes are set.
            this.palette = this.Chart3D?.Palettes.Length > 0 ? this.Chart3D.Palettes : Chart3DHelper.GetSeriesColor(this.Chart3D?.Theme.ToString() ?? string.Empty);
            foreach (Chart3DSeriesRenderer seriesRenderer in this.Renderers)
            {
                // A series Fill still wins over the palette. The new colour is pushed as a Fill
                // customization and rendered at once.
                seriesRenderer.Interior = !string.IsNullOrEmpty(seriesRenderer.Series?.Fill) ? seriesRenderer.Series.Fill : this.palette[seriesRenderer.Index % this.palette.Length];
                seriesRenderer.UpdateCustomization("Fill");
                seriesRenderer.ProcessRenderQueue();
            }
        }

        internal override void SetChart3DDefaultRendererValues()
        {
            // Axes are initialised before data processing, because stacking walks the row and
            // column axis renderers and their series lists.
            this.Chart3D?.InitiChart3DAxis();
            this.ProcessData();
            this.Chart3D?.Chart3DLegendRenderer?.SetChart3DDefaultRendererValues();
            this.Chart3D?.Chart3DAxisRendererContainer?.Set3DDefaultRendererContainerValues();
            // Walls are sized from the chart's initial rect after the legend and axes have been
            // set.
            this.Chart3D?.Chart3DWallUpdateRenderer?.HandleChartSizeChange(this.Chart3D.InitialRect);
        }

        #endregion

        /// <inheritdoc />
        protected override void BuildRenderers(RenderTreeBuilder builder)
        {
            // With no builder nothing is emitted.
            if (builder == null)
            {
                return;
            }

            int index = 0;

            // When chart type is updated dynamically we need to remove old data label
            if (this.Elements.Any(element => ((Chart3DSeries)element).NeedRendererRemove))
            {
                // When any series changed type, each flagged series loses its old renderer and its
                // flags are cleared. Every series then gets its renderer emitted again, whether it
                // was flagged or not.
                foreach (Chart3DSeries series in this.Elements)
                {
                    if (series.NeedRendererRemove)
                    {
                        series.NeedRendererRemove = false;
                        series.UpdateDataSource = false;
                        this.RemoveRenderer(series.Renderer);
                    }

                    this.CreateSeriesElements(builder, series);
                }

                // Label components are emitted after all series renderers, one per series.
                foreach (Chart3DSeries series in this.Elements)
                {
                    CreateSeriesNestedElements(builder, series);
                }
            }
            else
            {
                if (this.ContainerUpdate && this.Elements.Count == 0)
                {
                    // With no series after a container update, a placeholder renderer is emitted.
                    // AddRenderer pairs it with a new series object.
                    builder.OpenComponent(index++, typeof(Default3DSeriesRenderer));
                    builder.CloseComponent();
                }
                else
                {
                    foreach (var element in this.Elements)
                    {
                        // Elements without a renderer type emit nothing.
                        if (element.RendererType != null)
                        {
                            this.CreateSeriesElements(builder, element);
                        }
                    }

                    foreach (Chart3DSeries series in this.Elements)
                    {
                        // Only series with a renderer type get a label component, which keeps
                        // labels matched to emitted renderers.
                        if (series.RendererType != null)
                        {
                            CreateSeriesNestedElements(builder, series as Chart3DSeries);
                        }
                    }
                }
            }
        }
    }
}
