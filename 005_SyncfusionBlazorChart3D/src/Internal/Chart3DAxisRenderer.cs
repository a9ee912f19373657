/*
 * Computes one chart axis's value range and tick interval, and measures its tick labels so the
 * layout can size the axis. ComputeSize stores the available size, then CalculateRangeAndInterval
 * runs four steps in order: CalculateActualRange, CalculateActualInterval, ApplyRangePadding and
 * CalculateVisibleRange. After that, GenerateVisibleLabels fills VisibleLabels. The base versions
 * of the interval, padding and label steps return trivial defaults, and overrides for each value
 * type supply the real logic, usually through CalculateNumericNiceInterval, FormatValue and
 * TriggerLabelRender. GetMaxLabelWidth then measures the labels and applies the axis's label
 * intersect action, and FindLabelSize turns title and label sizes into the space the axis needs.
 * Min and Max are running values that the series scan widens. VisibleInterval is written by the
 * range event and read by FormatValue, so labels must be formatted after the range is settled.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Syncfusion.Blazor.Chart3D.Internal
{
    /// <summary>
    /// Base renderer for 3D chart axes, handling core axis calculations including range computation, interval determination, label size measurement, visible label generation, and range padding rounding.
    /// </summary>
    public class Chart3DAxisRenderer : Chart3DRenderer, IChart3DElementRenderer
    {   
        #region  Properties

        /// <summary>
        /// Gets the renderer container cascade.
        /// </summary>
        [CascadingParameter]
        internal Chart3DRendererContainer Container { get; set; }

        /// <summary>
        /// Axis instance
        /// </summary>
        internal Chart3DAxis Axis { get; set; }

        /// <summary>
        /// Axis orientation
        /// </summary>
        internal Orientation Orientation { get; set; }

        /// <summary>
        /// AxisRendererSettings
        /// </summary>
        private Syncfusion.Blazor.DataVizCommon.Rect availableRect;

        /// <summary>
        /// Title Size
        /// </summary>
        internal Size TitleSize { get; set; }

        /// <summary>
        /// Culture
        /// </summary>
        protected CultureInfo culture { get; set; } = CultureInfo.InvariantCulture;

        /// <summary>
        /// Gets or sets the chart that holds the axis.
        /// </summary>
        internal SfChart3D Chart { get; set; }

        /// <summary>
        /// Minimum value of the axis
        /// </summary>
        internal double Min { get; set; }

        /// <summary>
        /// Maximum value of the axis
        /// </summary>
        internal double Max { get; set; }

        /// <summary>
        /// PaddingInterval
        /// </summary>
        protected double PaddingInterval { get; set; }

        /// <summary>
        /// Maximum points length
        /// </summary>
        internal int MaxPointLength { get; set; }

        /// <summary>
        /// Actual interval.
        /// </summary>
        internal double ActualInterval { get; set; }

        /// <summary>
        /// Actual rangeValue
        /// </summary>
        internal DoubleRange ActualRange { get; set; }

        /// <summary>
        /// Visible interval
        /// </summary>
        internal double VisibleInterval { get; set; }

        /// <summary>
        /// Gets or sets the visible range
        /// </summary>
        internal DoubleRange VisibleRange { get; set; }

        /// <summary>
        /// IsColumn
        /// </summary>
        protected double IsColumn { get; set; }

        /// <summary>
        /// IsStacking
        /// </summary>
        protected bool IsStacking { get; set; }

        /// <summary>
        /// Axis Available size
        /// </summary>
        internal Size AxisAvailabelSize { get; set; }

        /// <summary>
        /// Is stacking 100
        /// </summary>
        internal bool IsStack100 { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether determines if interval is in Decimal.
        /// </summary>
        internal bool IsIntervalInDecimal { get; set; } = true;

        /// <summary>
        /// MaximumLabelSize of the axis.
        /// </summary>
        internal Size MaxLabelSize { get; set; } = new Size(0, 0);

        /// <summary>
        /// AxisRenderers used to store the axis size and location
        /// </summary>
        internal Syncfusion.Blazor.DataVizCommon.Rect Rect { get; set; } = new Syncfusion.Blazor.DataVizCommon.Rect();

        /// <summary>
        /// SeriesRenderer
        /// </summary>
        internal List<Chart3DSeriesRenderer> SeriesRenderer { get; set; } = new List<Chart3DSeriesRenderer>();

        /// <summary>
        /// Angle
        /// </summary>
        internal double Angle { get; set; }

        /// <summary>
        /// RotatedLabel
        /// </summary>
        internal string RotatedLabel { get; set; }

        /// <summary>
        /// This is an internal property.
        /// It holds the ValueType denotes the type of the axis.
        /// </summary>
        internal ValueType Type { get; set; }

        /// <summary>
        /// This is an internal property.
        /// It holds the Index.
        /// </summary>
        internal int Index { get; set; }

        /// <summary>
        /// Indicates whether The property holds the IsDateOnly.
        /// </summary>
        internal bool IsDateOnly { get; set; }

        /// <summary>
        /// Indicates whether The property holds the IsTimeOnly.
        /// </summary>
        internal bool IsTimeOnly { get; set; }

        /// <summary>
        /// IntervalType enum value denotes the type of interval value.
        /// </summary>
        internal IntervalType ActualIntervalType { get; set; }

        /// <summary>
        /// Gets or sets DateFormat value.
        /// </summary>
        internal string DateFormat { get; set; }

        /// <summary>
        /// Gets or sets DateTimeInterval value.
        /// </summary>
        internal double DateTimeInterval { get; set; }

        /// <summary>
        /// IntervalDivs
        /// </summary>
        internal double[] IntervalDivs { get; set; } = new double[] { 10, 5, 2, 1 };

        /// <summary>
        /// Visible labels
        /// </summary>
        internal List<Chart3DVisibleLabels> VisibleLabels { get; set; } = [];

        /// <summary>
        /// Labels
        /// </summary>
        internal List<string> Labels { get; set; } = [];

        /// <summary>
        /// TitleCollection
        /// </summary>
        internal List<string> TitleCollection { get; set; } = [];
        #endregion

        #region Public Methods

        /// <summary>
        /// HandleLayoutChange.
        /// </summary>
        public void HandleLayoutChange()
        {
        }

        /// <summary>
        /// InvalidateRender.
        /// </summary>
        public void InvalidateRender()
        {
            // Asks Blazor to re-render this component; no layout values are recomputed here.
            base.StateHasChanged();
        }
        #endregion

        #region Lifecycle

        /// <summary>
        /// <inheritdoc/>
        /// </summary>
        protected override void OnInitialized()
        {
            // Registers with the axis renderer container so the layout pass can reach this
            // renderer; every access is null-conditional, so an absent chart skips registration.
            this.Chart3D?.Chart3DAxisRendererContainer?.AddRenderer(this);
            if (this.Chart3D?.SvgRenderer != null)
            {
                // The chart's SVG renderer replaces the current one only when it exists; otherwise
                // any renderer already set is kept.
                this.SvgRenderer = this.Chart3D.SvgRenderer;
            }

            if (this.Axis != null)
            {
                // Links the axis back to this renderer, which FindLabelSize and
                // GetActualDesiredIntervalsCount rely on through Axis.Renderer; Chart is taken
                // from the axis's container.
                this.Axis.Renderer = this;
                this.Chart = Axis.Container;
            }
        }

        #endregion

        /// <summary>
        /// HandleChartSizeChange.
        /// </summary>
        /// <param name="rect">Syncfusion.Blazor.DataVizCommon.Rect value.</param>
        public override void HandleChartSizeChange(Syncfusion.Blazor.DataVizCommon.Rect rect)
        {
                // A size change always marks the renderer for rendering, even when the stored rect
                // is kept because it does not differ.
                this.RendererShouldRender = true;
                if (availableRect != rect)
                {
                    availableRect = rect;
                }
        }

        internal void SetInverseAndOpposedPosition()
        {
            if (this.Axis != null)
            {
                // Right-to-left mode reverses horizontal axes on top of the axis's own IsInversed;
                // for example, IsInversed false with RTL on gives an inversed horizontal axis,
                // while a vertical axis stays as set.
                this.Axis.IsAxisInverse = this.Axis.IsInversed || (this.Chart3D != null && this.Chart3D.SyncfusionService.options.EnableRtl && this.Orientation == Orientation.Horizontal);
                // Resolves as follows: with RTL on and OpposedPosition true the result is false;
                // without RTL, OpposedPosition true stays true; when OpposedPosition is false the
                // result is true only for a vertical axis under RTL.
                this.Axis.IsAxisOpposedPosition = this.Chart3D != null && this.Chart3D.SyncfusionService.options.EnableRtl && this.Axis.OpposedPosition ? !this.Axis.OpposedPosition : this.Axis.OpposedPosition ? this.Axis.OpposedPosition : this.Chart3D != null && this.Chart3D.SyncfusionService.options.EnableRtl && this.Orientation == Orientation.Vertical;
            }
        }

        internal void CalculateRangeAndInterval()
        {
            // The interval is derived from the unpadded range, padding then uses that interval,
            // and the visible range starts from the padded range; reordering these steps would
            // change both the ticks and the range ends.
            DoubleRange tempInterval = this.CalculateActualRange();
            // ActualInterval and VisibleInterval start equal, so the range-rendered event can
            // change only the visible one.
            this.VisibleInterval = this.ActualInterval = this.CalculateActualInterval(tempInterval);
            this.ActualRange = this.ApplyRangePadding(tempInterval, ActualInterval);
            this.VisibleRange = this.CalculateVisibleRange(this.ActualRange);
        }

        /// <summary>
        /// Returns the thickness the axis needs across its length: title lines plus padding, a
        /// fixed 5, the axis's label padding, and the largest label extent; MaxLabelSize must
        /// already be measured by GetMaxLabelWidth.
        /// </summary>
        internal double FindLabelSize(double innerPadding, double axisWidth)
        {
            double maxHeight = 0;
            if (this.Axis != null && !string.IsNullOrEmpty(this.Axis.Title))
            {
                var rotationAngle = this.Axis.TitleRotationAngle;
                var titleStyle = this.Axis.TitleStyle;
                ChartFontOptions axisFont = titleStyle.GetChartFontOptions(this.Chart3D?.Chart3DThemeStyle);
                // A NaN rotation angle means the title is measured unrotated.
                if (double.IsNaN(rotationAngle))
                {
                    TitleSize = Chart3DHelper.MeasureText(Axis.Title, axisFont);
                    maxHeight = TitleSize.Height + innerPadding;
                }
                else
                {
                    TitleSize = Chart3DHelper.RotateTextSize(axisFont, Axis.Title, rotationAngle);
                    // On a vertical axis the rotated title's width lies across the axis, so width
                    // rather than height is counted.
                    maxHeight = (this.Orientation == Orientation.Vertical ? TitleSize.Width : TitleSize.Height) + innerPadding;
                }

                if (this.Axis.Renderer != null && !double.IsNaN(axisWidth))
                {
                    // Wraps the title into lines that fit axisWidth and multiplies the single-line
                    // height, inner padding included, by the line count; for example, height 14
                    // plus innerPadding 5 over two lines gives 38.
                    Axis.Renderer.TitleCollection = Chart3DHelper.GetTitle(Axis.Title, axisFont, axisWidth);
                    maxHeight *= Axis.Renderer.TitleCollection.Count;
                }
            }
            // For example, maxHeight 38, innerPadding 5 and LabelPadding 5 on a horizontal axis
            // whose tallest label is 16 gives 38 + 5 + 5 + 5 + 16 = 69; a vertical axis adds the
            // widest label's width instead.
            return maxHeight + innerPadding + 5 + (this.Axis?.LabelPadding ?? 0)
                + (this.Axis?.Renderer?.Orientation == Orientation.Vertical ? Axis.Renderer.MaxLabelSize.Width : this.Axis?.Renderer?.MaxLabelSize.Height ?? 0);
        }

        private DoubleRange CalculateActualRange()
        {
            // Min and Max are reset to NaN so FindMinMax treats the first series as the starting
            // extent instead of merging with a previous pass.
            this.Min = double.NaN;
            this.Max = double.NaN;
            // The series scan is skipped only when both Minimum and Maximum are set, because
            // InitializeDoubleRange then replaces both ends anyway.
            if ((this.Axis?.Minimum == null) || (this.Axis?.Maximum == null))
            {
                Chart3DAxis axis = Axis;
                // Iterates over an array snapshot of the renderer list rather than over the live
                // list.
                Chart3DSeriesRenderer[] tempSeriesRenderer = this.SeriesRenderer.ToArray();
                foreach (Chart3DSeriesRenderer seriesRenderer in tempSeriesRenderer)
                {
                    Chart3DSeries series = seriesRenderer.Series;
                    if (series.Visible)
                    {
                        // Reset for every series, so only a column or bar series over a numeric or
                        // date-time x axis adds padding to its own extent.
                        this.PaddingInterval = 0;
                        // Overwritten on each visible series, so after the loop it holds the point
                        // count of the last visible series scanned.
                        this.MaxPointLength = seriesRenderer.Points?.Count ?? 0;
                        string type = series?.Type.ToString() ?? Chart3DSeriesType.Column.ToString();
                        // Substring matching also catches stacking and other variants whose type
                        // names contain Column or Bar, covering category-direction axes for both
                        // orientations.
                        if ((type.Contains("Column", StringComparison.InvariantCulture) && this.Orientation == Orientation.Horizontal) ||
                            (type.Contains("Bar", StringComparison.InvariantCulture) && this.Orientation == Orientation.Vertical))
                        {
                            if (seriesRenderer.XAxisRenderer.Axis?.ValueType == ValueType.Double
                                || seriesRenderer.XAxisRenderer.Axis?.ValueType == ValueType.DateTime)
                            {
                                if (seriesRenderer.XAxisRenderer.Axis.RangePadding == ChartRangePadding.Auto)
                                {
                                    // Auto padding widens the x extent by half the smallest gap
                                    // between x values on each side; for example, x values 1, 2
                                    // and 3 give a gap of 1, padding 0.5 and a range of 0.5 to
                                    // 3.5, which leaves room for the end columns.
                                    this.PaddingInterval = Chart3DHelper.Get3DMinPointsDelta(seriesRenderer.XAxisRenderer.Axis, axis?.Renderer?.SeriesRenderer) * 0.5;
                                }
                            }
                        }

                        // A horizontal axis normally takes the x extent, but it takes the y extent
                        // when the chart requires inverted axes; the vertical branch below mirrors
                        // this.
                        if (this.Orientation == Orientation.Horizontal)
                        {
                            if (this.Chart != null && series != null && this.Chart.RequireInvertedAxis)
                            {
                                this.YAxisRange(series);
                            }
                            else
                            {
                                this.FindMinMax(
                                    seriesRenderer.XMin - this.PaddingInterval,
                                    seriesRenderer.XMax + this.PaddingInterval);
                            }
                        }

                        if (this.Orientation == Orientation.Vertical && series != null)
                        {
                            // IsColumn grows by one for each visible column or bar series seen on
                            // a vertical axis.
                            this.IsColumn += series.Type == Chart3DSeriesType.Column || series.Type == Chart3DSeriesType.Bar ? 1 : 0;
                            // Assigned rather than combined, so IsStacking reflects the last
                            // visible series scanned.
                            this.IsStacking = type.Contains("Stacking", StringComparison.InvariantCulture);
                            if (this.Chart != null && this.Chart.RequireInvertedAxis)
                            {
                                this.FindMinMax(
                                    seriesRenderer.XMin - this.PaddingInterval,
                                    seriesRenderer.XMax + this.PaddingInterval);
                            }
                            else
                            {
                                this.YAxisRange(series);
                            }
                        }
                    }
                }
            }

            return InitializeDoubleRange();
        }

        private void FindMinMax(double min, double max)
        {
            // Widens the running extent; NaN means nothing has been recorded yet, so the first
            // call takes min and max as given.
            Min = (double.IsNaN(Min) || Min > min) ? min : Min;
            Max = (double.IsNaN(Max) || Max < max) ? max : Max;
            // When no interval is set and the whole data collapses to one negative value, Max is
            // moved to 0 so the range has width; for example, -3 and -3 become -3 to 0.
            Max = Axis != null && double.IsNaN(Axis.Interval) && Max == Min && Max < 0 && Min < 0 ? 0 : Max;
        }

        private void YAxisRange(Chart3DSeries series)
        {
            // Uses the y extent already computed by the series renderer.
            this.FindMinMax(series.Renderer.YMin, series.Renderer.YMax);
        }

        internal virtual DoubleRange InitializeDoubleRange()
        {
            // Category axes index points by position, so an empty category axis takes its maximum
            // from the largest point count.
            bool isCategoryType = Axis?.ValueType == ValueType.Category || Axis?.ValueType == ValueType.DateTimeCategory;
            // Applies only when no visible series supplied an extent; for example, hidden series
            // with 4 and 6 points give Max = 5, the last index of the longer one.
            if (isCategoryType && double.IsNaN(Max) && !SeriesRenderer.Any(series => series.Series != null && series.Series.Visible))
            {
                if (Axis?.Maximum == null)
                {
                    List<int> max = new List<int>();
                    Chart3DSeriesRenderer[] tempSeriesRenderer = this.SeriesRenderer.ToArray();
                    foreach (var seriesRenderer in tempSeriesRenderer)
                    {
                        max.Add((seriesRenderer.Points?.Count ?? 0) - 1);
                    }
                    Max = max.Count > 0 ? max.Max() : Max;
                }
            }
            // A user Minimum always wins; otherwise a missing or positive-infinite Min becomes 0.
            this.Min = Axis?.Minimum != null ? Convert.ToDouble(Axis.Minimum, null) : (double.IsNaN(this.Min) || double.IsPositiveInfinity(Min)) ? 0 : this.Min;
            // A user Maximum always wins; otherwise a missing or negative-infinite Max becomes 5,
            // so an empty axis still spans 0 to 5.
            this.Max = Axis?.Maximum != null ? Convert.ToDouble(Axis.Maximum) : (double.IsNaN(this.Max) || double.IsNegativeInfinity(Max)) ? 5 : this.Max;

            // A zero-width numeric range is widened by one unit away from zero: 7 to 7 becomes 7
            // to 8, and -2 to -2 becomes -3 to -2; category axes keep a single-position range.
            if (this.Min == this.Max && !isCategoryType)
            {
                if (this.Min < 0)
                {
                    this.Min = this.Max - 1;
                }
                else
                {
                    this.Max = this.Min + 1;
                }
            }

            return new DoubleRange(Min, Max);
        }

        internal virtual double CalculateActualInterval(DoubleRange range)
        {
            // Base default of 1; overrides for each value type compute the real interval.
            return 1;
        }

        /// <summary>
        /// CalculatePaddingDoubleRange
        /// </summary>
        /// <param name="range">DoubleRange value.</param>
        /// <param name="interval">double value.</param>
        /// <returns>Double range.</returns>
        protected virtual DoubleRange ApplyRangePadding(DoubleRange range, double interval)
        {
            // Base default with no padding; overrides apply the padding chosen through
            // GetRangePadding.
            return range;
        }

        /// <summary>
        /// Generates visible labels for the axis, mapping data values to formatted label strings.
        /// </summary>
        internal virtual void GenerateVisibleLabels()
        {
            // Base version only flags a re-render; overrides fill VisibleLabels.
            this.RendererShouldRender = true;
        }

        /// <summary>
        /// Calculate visible range.
        /// </summary>
        /// <param name="actualRange">DoubleRange value.</param>
        /// <returns>Visible range.</returns>
        internal virtual DoubleRange CalculateVisibleRange(DoubleRange actualRange)
        {
            // The event is raised only when a handler is attached, so without one the padded range
            // is used unchanged.
            if (this.Chart?.AxisRangeRendered != null)
            {
                actualRange = this.TriggerRangeRender(actualRange);
            }

            return actualRange;
        }

        /// <summary>
        /// TriggerRangeRender.
        /// </summary>
        /// <param name="range">DoubleRange value.</param>
        /// <returns>DoubleRange value.</returns>
        protected DoubleRange TriggerRangeRender(DoubleRange range)
        {
            // The event carries the current range, VisibleInterval, axis rect and axis name; a
            // handler may change the minimum, maximum or interval.
            Chart3DAxisRangeRenderedEventArgs eventArgs = new Chart3DAxisRangeRenderedEventArgs("AxisRangeRendered", false, range.Start, range.End, this.VisibleInterval, this.Rect, this.Axis?.Name ?? string.Empty);
            this.Chart?.AxisRangeRendered.Invoke(eventArgs);
            // Cancelling keeps the incoming range and leaves VisibleInterval unchanged; otherwise
            // the handler's values replace both.
            if (!eventArgs.Cancel)
            {
                this.VisibleInterval = eventArgs.Interval;
                return new DoubleRange(eventArgs.Minimum, eventArgs.Maximum);
            }

            return range;
        }

        /// <summary>
        /// Method to set the size for axis.
        /// </summary>
        /// <param name="availableSize">azis avilabe size.</param>
        internal void ComputeSize(Size availableSize)
        {
            // Must be set before the range step, because GetActualDesiredIntervalsCount reads this
            // size to decide how many intervals fit.
            this.AxisAvailabelSize = availableSize;
            // The rect starts at the origin and is positioned later by the layout; here only its
            // width and height matter for label placement.
            this.Rect = new Syncfusion.Blazor.DataVizCommon.Rect(0, 0, availableSize.Width, availableSize.Height);
            this.CalculateRangeAndInterval();
            this.GenerateVisibleLabels();
        }

        /// <summary>
        /// Get actual desired intervals count.
        /// </summary>
        /// <returns>Desired interval count.</returns>
        protected double GetActualDesiredIntervalsCount()
        {
            // When DesiredIntervals is not set, the count follows the axis length: width × 0.533 ×
            // MaximumLabels / 100 for horizontal axes and height × MaximumLabels / 100 for
            // vertical ones, with a floor of 1.
            if (this.Axis != null && double.IsNaN(this.Axis.DesiredIntervals))
            {
                // For example, width 600 with MaximumLabels 3 gives about 9.59 intervals, and
                // height 400 with MaximumLabels 3 gives 12.
                return this.Axis.Renderer?.Orientation == Orientation.Horizontal ?
                    Math.Max(((this.AxisAvailabelSize?.Width ?? 0) * 0.533) * this.Axis.MaximumLabels / 100, 1) :
                    Math.Max((this.AxisAvailabelSize?.Height ?? 0) * this.Axis.MaximumLabels / 100, 1);
            }

            return this.Axis?.DesiredIntervals ?? 0;
        }

        /// <summary>
        /// Gets range padding details.
        /// </summary>
        protected ChartRangePadding GetRangePadding
        {
            get
            {
                // Any explicit padding other than Auto is returned as set.
                ChartRangePadding range = this.Axis != null ? this.Axis.RangePadding : ChartRangePadding.Auto;
                if (!(range == ChartRangePadding.Auto))
                {
                    return range;
                }

                // Auto resolves by which data the axis holds: the value axis (vertical normally,
                // horizontal when axes are inverted) gets Normal, or Round for 100% stacking, and
                // the other axis gets None; with no chart both resolve to None.
                switch (this.Orientation)
                {
                    case Orientation.Horizontal:
                        range = (this.Chart != null && this.Chart.RequireInvertedAxis)
                            ? (this.IsStack100 ? ChartRangePadding.Round : ChartRangePadding.Normal)
                            : ChartRangePadding.None;
                        break;
                    case Orientation.Vertical:
                        range = (this.Chart != null && !this.Chart.RequireInvertedAxis)
                            ? (this.IsStack100 ? ChartRangePadding.Round : ChartRangePadding.Normal)
                            : ChartRangePadding.None;
                        break;
                }

                return range;
            }
        }

        /// <summary>
        /// Calculate numeric nice interval.
        /// </summary>
        /// <param name="delta">Delta values.</param>
        /// <returns>Nice interval.</returns>
        protected double CalculateNumericNiceInterval(double delta)
        {
            double desiredIntervalsCount = this.GetActualDesiredIntervalsCount();
            // Starts from the raw interval, and minInterval is the power of ten at or below it;
            // for example, a raw 10.43 gives 10.
            double niceInterval = delta / desiredIntervalsCount;
            double minInterval = Math.Pow(10, Math.Floor(Chart3DHelper.LogBase(niceInterval, 10)));
            // A user-set DesiredIntervals returns the raw interval, so the tick count is honoured
            // exactly instead of being rounded to a nice step.
            if (this.Axis != null && !double.IsNaN(this.Axis.DesiredIntervals))
            {
                return niceInterval;
            }

            // Tries 10, 5, 2 and 1 times minInterval, largest first, and keeps the last step that
            // does not yield more intervals than desired; for example, delta 100 with 9.59 desired
            // accepts 100, 50 and 20 (5 intervals) but rejects 10 (10 intervals), so the result is
            // 20.
            foreach (var interval in this.IntervalDivs)
            {
                double currentInterval = minInterval * interval;
                if (desiredIntervalsCount < (delta / currentInterval))
                {
                    break;
                }

                niceInterval = currentInterval;
            }

            return niceInterval;
        }

        /// <summary>
        /// TriggerLabelRender.
        /// </summary>
        /// <param name="tempInterval">Temp interval.</param>
        /// <param name="text">Label text.</param>
        protected void TriggerLabelRender(double tempInterval, string text)
        {
            // The label font is resolved against the chart theme, and any missing font part
            // becomes an empty string in the event font.
            ChartFontOptions labelFont = this.Axis?.LabelStyle.GetChartFontOptions(this.Chart?.Chart3DThemeStyle);
            Chart3DEventFont font = new Chart3DEventFont()
            {
                Color = labelFont?.Color ?? string.Empty,
                FontFamily = labelFont?.FontFamily ?? string.Empty,
                FontStyle = labelFont?.FontStyle ?? string.Empty,
                FontWeight = labelFont?.FontWeight ?? string.Empty,
                Size = labelFont?.Size ?? string.Empty,
                TextAlignment = labelFont?.TextAlignment ?? Alignment.Center
            };

            Chart3DAxisLabelRenderEventArgs eventArgs = new (
             "AxisLabelRendering",
             false,
             this.Axis ?? null,
             text,
             tempInterval,
             font);
            // Raised only when a handler is attached; the handler may change the text, value and
            // style or cancel the label.
            if (this.Chart?.AxisLabelRendering != null)
            {
                this.Chart?.AxisLabelRendering.Invoke(eventArgs);
            }
			
            // A cancelled label is not added at all, so it is neither measured nor drawn.
            if (!eventArgs.Cancel)
            {
                // With EnableTrim the displayed text is trimmed to MaximumLabelWidth, while the
                // untrimmed event text is passed as well so later measuring can still use the full
                // text.
                this.VisibleLabels.Add(new Chart3DVisibleLabels(this.Axis != null && this.Axis.EnableTrim ? Chart3DHelper.TextTrim(this.Axis.MaximumLabelWidth, eventArgs.Text, this.Axis.LabelStyle.GetChartFontOptions(this.Chart?.Chart3DThemeStyle)) : eventArgs.Text, eventArgs.Value, eventArgs.LabelStyle.GetChartFontOptions(), eventArgs.Text, null, null, 1));
            }
        }

        internal string FormatValue(double tempInterval, bool isCustomlabel = true, int fractionCount = 2)
        {
            string format = string.Empty;
            if (isCustomlabel)
            {
                format = this.GetFormat();
            }

            Regex intervalRegex = new Regex("(?<=[\\.])[0-9]+");
            // Counts digits after the decimal point in the invariant string; more than two marks a
            // fraction, so 0.125 qualifies and 0.25 does not.
            bool isFraction = intervalRegex.Match(Convert.ToString(tempInterval, CultureInfo.InvariantCulture)).Value.Length > 2;
            var isNeedValue = format.Contains("{value}", StringComparison.InvariantCulture);
            var isNeedFormat = format.Contains('n', StringComparison.InvariantCulture) || format.Contains('p', StringComparison.InvariantCulture) || format.Contains('c', StringComparison.InvariantCulture);
            // The decimal count of VisibleInterval overrides fractionCount; for example, an
            // interval of 0.25 gives 2 decimals.
            if (Convert.ToString(this.VisibleInterval, CultureInfo.InvariantCulture).Contains('.', StringComparison.InvariantCulture))
            {
                fractionCount = Convert.ToString(this.VisibleInterval, CultureInfo.InvariantCulture).Split('.')[1].Length;
            }

            // Rounds fractional values to the interval's precision unless the format has its own
            // n, p or c letter; for example, 0.30000000000000004 with interval 0.1 becomes 0.3.
            if (isFraction && !isNeedFormat)
            {
                tempInterval = Convert.ToDouble(tempInterval.ToString("N" + fractionCount.ToString(), null), null);
            }

            // Numeric axes with UseGroupingSeparator and an empty or {value} format use N0, which
            // means digit grouping with no decimals; any other format passes through as written.
            var formatValue = this.Axis?.Renderer?.Type == ValueType.Double && (this.Chart != null ? this.Chart.UseGroupingSeparator : false) && (format.Contains("{value}", StringComparison.InvariantCulture) || string.IsNullOrEmpty(format)) ? "N0" : format;
            var val = Chart3DHelper.FormatValue(tempInterval, isNeedValue && !formatValue.Contains("N0", StringComparison.InvariantCulture), formatValue);

            // The formatted number replaces {value} inside the format; for example, "{value}°C"
            // with 25 gives "25°C", and a format without {value} returns the formatted number
            // alone.
            return isNeedValue ? format.Replace("{value}", val, StringComparison.InvariantCulture) : val;
        }

        internal string GetFormat()
        {
            // A user format always wins, except that on a 100% stacked axis a format containing p
            // without {value} is replaced by "{value}%".
            if (!string.IsNullOrEmpty(this.Axis?.LabelFormat))
            {
                if ((this.Axis.LabelFormat.Contains('p', StringComparison.InvariantCulture) && !this.Axis.LabelFormat.Contains("{value}", StringComparison.InvariantCulture)) && this.IsStack100)
                {
                    return "{value}%";
                }

                return this.Axis.LabelFormat;
            }
            else if (this.IsStack100)
            {
                return "{value}%";
            }

            return string.Empty;
        }

        /// <summary>
        /// Get the maximum label width from the visible labels collection.
        /// </summary>
        protected void GetMaxLabelWidth()
        {
            double currentEndX;
            double previousEndX = 0;
            // Once shouldRotate is set, the remaining labels skip the overlap checks, because one
            // overlap is enough to rotate all labels.
            bool shouldRotate = false;
            Angle = this.Axis?.LabelRotationAngle ?? 0;
            // Reset on every call, so the maximum reflects only the current VisibleLabels.
            this.MaxLabelSize = new Size(0, 0);
            bool isBreakLabels;
            var labelIntersectAction = this.Axis?.LabelIntersectAction;
            // A fixed 5 is added to each label's footprint when testing for overlap.
            double markWidth = 5;

            ChartFontOptions labelStyle = this.Chart != null && this.Axis != null && this.Chart.Chart3DThemeStyle != null
                ? this.Axis.LabelStyle.GetChartFontOptions(this.Chart.Chart3DThemeStyle)
                : this.Axis?.LabelStyle.GetChartFontOptions();

            // When the format contains {value}, its literal part is measured once here and reused
            // for every label through GetCustomFormatLabelSize.
            bool containsFormat = this.Axis?.LabelFormat.Contains("{value}", StringComparison.InvariantCulture) ?? false;
            string formatText = containsFormat && this.Axis != null
                ? Chart3DHelper.SplitLabelFormat(this.Axis.LabelFormat, "{value}")
                : string.Empty;
            Size formatTextSize = containsFormat && labelStyle != null
                ? Chart3DHelper.MeasureText(formatText, labelStyle)
                : null;

            for (int i = 0, length = VisibleLabels.Count; i < length; i++)
            {
                Chart3DVisibleLabels label = VisibleLabels[i];
                // A label containing <br> gets two sizes: one measured as a single line with
                // spaces, and one measured as broken text; the broken size drives the maximum and
                // overlap tests.
                isBreakLabels = label.OriginalText.Contains("<br>", StringComparison.InvariantCulture);
                if (isBreakLabels)
                {
                    label.Size = Chart3DHelper.MeasureText(label.OriginalText.Replace("<br>", " ", StringComparison.InvariantCulture), labelStyle);
                    label.BreakLabelSize = Chart3DHelper.MeasureText(this.Axis != null && this.Axis.EnableTrim ? String.Join("<br>", label.TextArray) : label.OriginalText, labelStyle);
                }
                else
                {
                    label.Size = !containsFormat ? Chart3DHelper.MeasureText(label.Text, labelStyle)
                        : GetCustomFormatLabelSize(label.Text, labelStyle, formatTextSize, formatText);
                }

                double width = isBreakLabels ? label.BreakLabelSize.Width : label.Size.Width;
                // The widest label is remembered in RotatedLabel, because rotated sizing later
                // measures only that label.
                if (width > this.MaxLabelSize.Width)
                {
                    this.MaxLabelSize.Width = width;
                    this.RotatedLabel = label.Text;
                }

                double height = isBreakLabels ? label.BreakLabelSize.Height : label.Size.Height;
                if (height > this.MaxLabelSize.Height)
                {
                    this.MaxLabelSize.Height = height;
                }

                if (isBreakLabels)
                {
                    // With trimming, the already trimmed text stays as a single line; otherwise
                    // the original text is split at each <br>.
                    label.TextArray = (this.Axis != null && this.Axis.EnableTrim) ? [label.Text] : label.OriginalText.Split("<br>");
                }

                // None, Hide and Trim need no layout work here, so only the rotate, multiple-row
                // and wrapping actions go on.
                if (!(labelIntersectAction == LabelIntersectAction.None || labelIntersectAction == LabelIntersectAction.Hide || labelIntersectAction == LabelIntersectAction.Trim))
                {
                    if ((labelIntersectAction == LabelIntersectAction.None) && (Angle % 360) != 0)
                    {
                        continue;
                    }

                    // Overlap handling applies only to horizontal axes with a positive width;
                    // vertical axes and zero-width rects skip to the next label.
                    if (this.Orientation == Orientation.Horizontal && this.Rect.Width > 0 && !shouldRotate)
                    {
                        double size = isBreakLabels ? label.BreakLabelSize.Width : label.Size.Width;
                        double breakSize = isBreakLabels ? label.BreakLabelSize.Height : label.Size.Height;
                        // Computes the label's left edge in pixels; for example, Rect X 50, width
                        // 500, coefficient 0.4 and label width 40 give 50 + 200 − 20 + 5 = 235,
                        // and the footprint size becomes 45.
                        currentEndX = Chart3DHelper.ValueToCoefficient3D(label.Value, this) * this.Rect.Width + this.Rect.X;
                        currentEndX -= size / 2;
                        currentEndX += markWidth;
                        size += markWidth;
                        // Shift keeps the first label from starting before the axis and pulls the
                        // last label back so it ends at the axis end.
                        if (this.Axis?.EdgeLabelPlacement == EdgeLabelPlacement.Shift)
                        {
                            if (i == 0 && currentEndX < this.Rect.X)
                            {
                                currentEndX = this.Rect.X;
                            }

                            if (i == VisibleLabels.Count - 1 && currentEndX + size > this.Rect.X + this.Rect.Width)
                            {
                                currentEndX = (this.Rect.X + this.Rect.Width) - size;
                            }
                        }

                        switch (labelIntersectAction)
                        {
                            case LabelIntersectAction.MultipleRows:
                                {
                                    if (i > 0)
                                    {
                                        this.FindMultiRows(i, currentEndX, label, isBreakLabels);
                                    }

                                    break;
                                }

                            case LabelIntersectAction.Rotate45:
                            case LabelIntersectAction.Rotate90:
                                {
                                    // Labels overlap when the current start reaches the previous
                                    // end; on an inversed axis, previousEndX holds the previous
                                    // start, so the test checks whether the current end reaches
                                    // it.
                                    if (i > 0 && ((this.Axis != null && !this.Axis.IsAxisInverse) ? currentEndX <= previousEndX : currentEndX + size >= previousEndX))
                                    {
                                        // The first overlap sets the angle for the whole axis, and
                                        // the size after the loop is measured at this angle.
                                        this.Angle = labelIntersectAction == LabelIntersectAction.Rotate45 ? 45 : 90;
                                        shouldRotate = true;
                                    }

                                    break;
                                }

                            default:
                                {
                                    // Other actions wrap each text line to an equal share of the
                                    // axis width; for example, width 600 with 6 labels allows 100
                                    // per label, and wrapped pieces are kept in line order.
                                    if (isBreakLabels)
                                    {
                                        List<string> breakLabels = new List<string>();
                                        for (int j = 0; j < label.TextArray.Length; j++)
                                        {
                                            string[] wrapLabels = Chart3DHelper.TextWrap(label.TextArray[j], this.Rect.Width / this.VisibleLabels.Count, labelStyle, false).ToArray();
                                            if (wrapLabels.Length > 1)
                                            {
                                                for (int k = 0; k < wrapLabels.Length; k++)
                                                {
                                                    var wrapLabel = wrapLabels[k];
                                                    breakLabels.Add(wrapLabel);
                                                }
                                            }
                                            else
                                            {
                                                breakLabels.Add(wrapLabels[0]);
                                            }
                                        }

                                        label.TextArray = breakLabels.ToArray();
                                    }
                                    else
                                    {
                                        label.TextArray = Chart3DHelper.TextWrap(label.Text, this.Rect.Width / this.VisibleLabels.Count, labelStyle, false).ToArray();
                                    }

                                    // The needed height is the measured label height times the
                                    // number of wrapped lines, and it raises MaxLabelSize.Height
                                    // when larger.
                                    double textHeight = breakSize * label.TextArray.Length;
                                    if (textHeight > this.MaxLabelSize.Height)
                                    {
                                        this.MaxLabelSize.Height = textHeight;
                                    }

                                    break;
                                }
                        }

                        // Stores the right edge normally and the left edge on an inversed axis,
                        // matching the comparison used for the next label.
                        previousEndX = (this.Axis != null && this.Axis.IsAxisInverse) ? currentEndX : (currentEndX + size);
                    }
                    else
                    {
                        continue;
                    }
                }
            }

            // A non-zero angle, whether set by the user or chosen above, replaces MaxLabelSize
            // with the rotated size of the widest label; a label containing <br> is measured
            // unrotated.
            if (Angle != 0 && this.Orientation == Orientation.Horizontal)
            {
                this.RotatedLabel = string.IsNullOrEmpty(this.RotatedLabel) ? string.Empty : this.RotatedLabel;
                if (this.RotatedLabel.Contains("<br>", StringComparison.InvariantCulture))
                {
                    MaxLabelSize = Chart3DHelper.MeasureText(this.RotatedLabel, labelStyle);
                }
                else
                {
                    MaxLabelSize = Chart3DHelper.RotateTextSize(labelStyle, this.RotatedLabel, Angle);
                }
            }
        }

        /// <summary>
        /// Assigns the current label a row stored in Index by checking every earlier label from
        /// nearest to farthest, then grows MaxLabelSize.Height to fit the rows.
        /// </summary>
        private void FindMultiRows(int length, double currentX, Chart3DVisibleLabels currentLabel, bool isBreakLabels)
        {
            Chart3DVisibleLabels previous;
            double tempX, labelSize;
            List<double> collection = new List<double>();
            for (int j = length - 1; j >= 0; j--)
            {
                previous = this.VisibleLabels[j];
                labelSize = isBreakLabels ? previous.BreakLabelSize.Width : previous.Size.Width;
                tempX = Chart3DHelper.ValueToCoefficient3D(previous.Value, this) * this.Rect.Width + this.Rect.X;
                // An overlap means the current start lies left of an earlier label's centre plus
                // half its width; on an inversed axis the current end is compared with that
                // label's centre minus half its width.
                if ((this.Axis != null && !this.Axis.IsAxisInverse) ? currentX < tempX + (labelSize * 0.5) : currentX + currentLabel.Size.Width > tempX - (labelSize * 0.5))
                {
                    collection.Add(previous.Index);
                    // An overlapping earlier label pushes the current label at least one row below
                    // it, and that row is recorded as taken.
                    currentLabel.Index = currentLabel.Index > previous.Index ? currentLabel.Index : previous.Index + 1;
                }
                else
                {
                    // Without overlap, the current label may move up to that earlier label's row
                    // unless an overlapping label already holds it; for example, with A in row 1
                    // and B in row 2, a label C starting in row 1 that overlaps only B first moves
                    // to row 3, then drops back to row 1 beside A.
                    currentLabel.Index = collection.IndexOf(previous.Index) > -1 ? currentLabel.Index : previous.Index;
                }
            }

            // Rows are stacked with a 5 gap; for example, row height 16 and Index 2 give 32 + 5 =
            // 37.
            double height = (isBreakLabels ? currentLabel.BreakLabelSize.Height : currentLabel.Size.Height) * currentLabel.Index + 5 * (currentLabel.Index - 1);
            if (height > MaxLabelSize.Height)
            {
                MaxLabelSize.Height = height;
            }
        }

        private static Size GetCustomFormatLabelSize(string label, ChartFontOptions labelStyle, Size formatTextSize, string formatText)
        {
            // Measures the label with the format's literal text removed, then adds the literal
            // part's measured width; the height is the larger of the two.
            Size labelSize = Chart3DHelper.MeasureText(Chart3DHelper.SplitLabelFormat(label, formatText), labelStyle);
            return new Size()
            {
                Width = formatTextSize.Width + labelSize.Width,
                Height = Math.Max(formatTextSize.Height, labelSize.Height)
            };
        }

        internal virtual bool IsDefaultRenderer()
        {
            // Base answer; overrides can report themselves as the default renderer.
            return false;
        }

        /// <summary>
        /// OnThemeChange.
        /// </summary>
        internal void OnThemeChange()
        {
            this.RendererShouldRender = true;
        }

        /// <summary>
        /// Maps each axis value type to its renderer class; an unlisted type yields null.
        /// </summary>
        internal static Type GetRendererType(ValueType type)
        {
            switch (type)
            {
                case ValueType.Double:
                    return typeof(Chart3DNumericAxisRenderer);
                case ValueType.DateTime:
                    return typeof(Chart3DDateTimeAxisRenderer);
                case ValueType.Category:
                    return typeof(Chart3DCategoryAxisRenderer);
                case ValueType.DateTimeCategory:
                    return typeof(Chart3DDateTimeCategoryAxisRenderer);
                case ValueType.Logarithmic:
                    return typeof(Chart3DLogarithmicAxisRenderer);
                default:
                    return null;
            }
        }

        internal virtual object GetAxisData(double pointValue)
        {
            // Base version returns the value unchanged; typed renderers convert it to their own
            // data form.
            return pointValue;
        }

        internal virtual bool IsCategory()
        {
            return false;
        }

        internal virtual double GetPointValue(double x)
        {
            return x;
        }

        internal void ChangeAxisRange(bool updateRange = true)
        {
            // Always regenerates the labels and reruns layout; the range is recomputed only when
            // updateRange is true, so a caller that has already set the range can pass false.
            this.RendererShouldRender = true;
            if (updateRange)
            {
                this.CalculateRangeAndInterval();
            }
            
            this.GenerateVisibleLabels();
            this.UpdateAxisRendering();
        }

        internal void UpdateAxisRendering()
        {
            this.RendererShouldRender = true;
            // Asks the shared axis layout to recalculate positions for this axis before queueing
            // the render.
            this.Chart3D?.Chart3DAxisRendererContainer?.AxisLayout?.AxisRenderingCalculation(this);
            this.ProcessRenderQueue();
        }

        internal virtual object GetFormatText(object pointValue)
        {
            // Without DateFormat the value passes through; otherwise it is converted to a string
            // and then to a DateTime using the renderer's culture, which is invariant by default,
            // and formatted with that pattern.
            return string.IsNullOrEmpty(this.DateFormat) ? pointValue : Syncfusion.Blazor.Internal.Intl.GetDateFormat(Convert.ToDateTime(Convert.ToString(pointValue, culture), culture), this.DateFormat);
        }

        internal bool IsFixedRange()
        {
            // A range counts as fixed only when both Minimum and Maximum are set.
            return Axis?.Minimum != null && Axis.Maximum != null;
        }

        internal bool NeedAxisLayoutChange(double min, double max)
        {
            // Compares only the character length of the longest range end; for example, 0 to 95
            // versus 0 to 105 changes from 2 to 3 characters and returns true, while 10 to 99
            // versus 20 to 80 returns false.
            var previousLenth = Math.Max(this.ActualRange.Start.ToString(CultureInfo.InvariantCulture).Length, this.ActualRange.End.ToString(CultureInfo.InvariantCulture).Length);
            return !(Math.Max(min.ToString(CultureInfo.InvariantCulture).Length, max.ToString(CultureInfo.InvariantCulture).Length) == previousLenth);
        }

        internal override void SetChart3DDefaultRendererValues()
        {
            // Falls back to an empty rect when the chart or its initial rect is absent.
            HandleChartSizeChange(this.Chart3D?.InitialRect ?? new Syncfusion.Blazor.DataVizCommon.Rect(0, 0, 0, 0));
            this.Container?.Set3DDefaultRendererContainerValues();
        }

        /// <summary>
        /// BuildRenderTree
        /// </summary>
        /// <param name="builder">RenderTreeBuilder value.</param>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
        {
            base.BuildRenderTree(builder);

            // Once an available rect is known, the render flag is cleared after building, so later
            // renders wait for the next size, range or theme change to set it again.
            if (this.availableRect != null && builder != null)
            {
                this.RendererShouldRender = false;
            }
        }
    }
}
