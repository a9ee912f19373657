/*
 * Builds the chart's legend entries from the visible series or points, sizes and positions them,
 * and reacts to clicks, hover and keyboard focus on them. HandleChartSizeChange drives layout:
 * GetLegendOptions fills LegendCollection, then base-class bound calculation calls back into
 * Chart3DGetLegendBounds and Chart3DGetRenderPoint to measure, wrap, trim and place each entry.
 * Click3D and ProcessNavigation3DLegendEnter parse an item index out of the target element id and
 * pass it to Legend3DClick, which raises LegendClick and may toggle series or point visibility.
 * The Update* methods patch single entries after series changes and, for a custom-positioned
 * legend, re-render the custom legend renderer.
 */
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Syncfusion.Blazor.Internal;
using Syncfusion.Blazor.DataVizCommon;

#nullable enable
namespace Syncfusion.Blazor.Chart3D.Internal
{
    /// <summary>
    /// Represents the class that renders the legend of the <b>SfChart3D</b> component.
    /// </summary>
    /// <exclude />
    public partial class Chart3DLegendRenderer : Chart3DLegendBase, IChart3DLegendMethods
    {
        /// <summary> Specifies the available drawing area for rendering the chart3D legend. </summary>
        internal Rect? availableRect;
        /// <summary> Stores the series index of the currently interacted legend item. </summary>
        private int seriesIndex;
        /// <summary> Represents the unique identifier for the legend container. </summary>
        private string? legendId;
        /// <summary> Stores the calculated height of the rendered legend text element. </summary>
        internal double textHeight { get; set; }
        /// <summary> Indicates whether a legend item has been clicked in the <b>SfChart3D</b> legend. </summary>
        internal bool hasLegendClicked { get; set; }
        /// <summary> Defines the configuration options for the <b>SfChart3D</b> legend. </summary>
        internal Chart3DLegendSettings? LegendSettings { get; set; }
        /// <summary>
        /// Element-id prefixes for an entry's text, marker and shape, each followed by the item
        /// index. The marker prefix must come before the shape prefix: a marker id also contains
        /// the shape prefix, and splitting on that first would leave "marker_&lt;n&gt;", which
        /// int.Parse would reject.
        /// </summary>
        private List<string>? legendItemIds = new List<string>();
        /// <summary>
        /// Both start non-null, so readers need no null check before anything is added.
        /// </summary>
        internal List<ChartLegendRegionsAndIndexes> LegendRegionsAndIndexes { get; set; } = new List<ChartLegendRegionsAndIndexes>();
        internal string KeyboardFocusTarget { get; set; } = string.Empty;
        /// <summary> Initializes the chart3D legend rendering properties and processes the render queue. </summary>
        protected override void OnInitialized()
        {
            // Registration comes first, so the renderer is queued even when no chart is cascaded
            // in.
            this.AddToRenderQueue(this);
            if (Chart3D != null)
            {
                Chart3D.Chart3DLegendRenderer = this;
                this.SvgRenderer = Chart3D.SvgRenderer;
                this.ChartId = Chart3D.ID;
            }
            this.FivePixel = 5;
            // Paging and layout counters start from a clean state; CurrentPageNumber is 1-based.
            this.MaxWidth = this.RowCountPerPage = this.MaxColumns = 0;
            this.CurrentPageNumber = 1;
            this.IsTitle = this.IsTop = false;
            // Both arrow sizes are twice the page button plus five pixels on each side; with a
            // PageButtonSize of 8 that is 2 * (5 + 8 + 5) = 36.
            this.ArrowHeight = this.ArrowWidth = 2 * (this.FivePixel + this.PageButtonSize + this.FivePixel);
            // The first page is shown, so the backward arrow starts hidden and the forward arrow
            // visible.
            this.BackwardArrowOpacity = 0;
            this.ForwardArrowOpacity = 1;
            // When Chart3D is null the prefix is just "_chart_legend", and every item id derived
            // from it shares that prefix.
            this.legendId = Chart3D?.ID + "_chart_legend";
            this.legendItemIds = new List<string> { legendId + "_text_", legendId + "_shape_marker_", legendId + "_shape_" };
        }
        /// <summary>
        /// Layout is recomputed only for a non-null rect that differs from the last one stored. The
        /// option and paging lists are cleared before any early return, so a hidden or empty legend
        /// has nothing left to draw.
        /// </summary>
        public override void HandleChartSizeChange(Rect rect)
        {
            if (availableRect != rect && rect != null)
            {
                this.RendererShouldRender = true;
                this.LegendOptions = new List<LegendSymbols>();
                this.PagingOptions = new List<LegendSymbols>();
                if (LegendSettings != null && LegendSettings.Visible)
                {
                    GetLegendOptions();
                    if (LegendCollection.Count == 0)
                    {
                        // Returning here leaves availableRect unset, so a later call with the same
                        // rect still rebuilds the legend once entries exist.
                        return;
                    }
                    if (this.Chart3D != null)
                    {
                        CalculateLegendBounds(rect, this.Chart3D.AvailableSize!, this.Chart3D.Chart3DMargin, "Chart3D", null);
                    }
                    CalculateRenderTreeBuilderOptions();
                }
                // The rect is remembered only after a successful build, or when the legend is
                // hidden, so a repeated call with this rect becomes a no-op.
                availableRect = rect;
            }
        }
        /// <summary>
        /// Generates a key based on the font settings for the legend component.
        /// This key is used to manage unique styles for the legend.
        /// </summary>
        /// <returns>A string representing the font settings for the legend.</returns>
        internal string GetFontKey()
        {
            // SetDefaultStyle makes sure settings exist, so the key is never built from missing
            // settings. The key joins weight, style and family with underscores.
            SetDefaultStyle();
            return LegendSettings?.TextStyle.GetFontWeight(Chart3D?.Chart3DThemeStyle) + "_" + (LegendSettings?.TextStyle.FontStyle ?? string.Empty) + "_" + LegendSettings?.TextStyle.GetFontFamily(Chart3D?.Chart3DThemeStyle);
        }
        /// <summary>
        /// Creates default settings only when none were supplied, and points the base Legend at the
        /// same object so both views stay in step.
        /// </summary>
        private void SetDefaultStyle()
        {
            if (LegendSettings != null)
            {
                return;
            }
            LegendSettings = new Chart3DLegendSettings();
            Legend = LegendSettings;
        }
        /// <summary>
        /// Processes the render queue.
        /// </summary>
        public override void ProcessRenderQueue()
        {
            // This renderer draws only through its own render tree, so the queue work just
            // forwards to the custom legend renderer when one exists. StateHasChanged is
            // marshalled through InvokeAsync so it runs on the component's dispatcher.
            if (Chart3D?.Chart3DCustomLegendRenderer != null)
            {
                Chart3D.Chart3DCustomLegendRenderer.RendererShouldRender = true;
                Chart3D.Chart3DCustomLegendRenderer.ProcessRenderQueue();
                _ = InvokeAsync(StateHasChanged);
            }
        }
        /// <summary>
        /// Retrieves the legend options for the provided series.
        /// </summary>
        internal void GetLegendOptions()
        {
            // The collection is rebuilt from scratch on every call, so entries from a previous
            // layout never linger.
            LegendCollection = new List<Chart3DLegendOption>();
            this.BaseLegendRef = this;
            this.ThemeStyle = this.Chart3D?.Chart3DThemeStyle;
            this.Position = LegendSettings != null ? LegendSettings.Position : LegendPosition.Auto;
            this.IsRTL = Chart3D != null && Chart3D.SyncfusionService.options.EnableRtl;
            // Both inversion and reversal are forced off in right-to-left mode.
            this.IsInverse = LegendSettings != null && LegendSettings.IsInversed && !this.IsRTL;
            this.BorderWidth = LegendSettings != null ? LegendSettings.Border.Width : 0.0d;
            this.Reverse = LegendSettings != null && LegendSettings.Reverse && !this.IsRTL;
            // With more than one visible series the mode is forced to Series on the settings
            // object itself, so point mode only applies to a single visible series.
            if (Chart3D?.Chart3DVisibleSeriesRenderers.Count > 1 && this.Legend != null)
            {
                this.Legend.Mode = Chart3DLegendMode.Series;
            }
            if (Chart3D != null)
            {
                foreach (Chart3DSeriesRenderer seriesRenderer in Chart3D.Chart3DVisibleSeriesRenderers)
                {
                    var seriesRef = seriesRenderer.Series;
                    Chart3DSeries series = seriesRef!;
                    string legendType = series.Type.ToString();
                    if (Legend?.Mode == Chart3DLegendMode.Series)
                    {
                        // When a point colour mapping is set and points exist, the swatch takes
                        // the first point's interior, falling back to the series interior when
                        // that is empty.
                        string fillColor = !string.IsNullOrEmpty(series.PointColor) && seriesRenderer.Points?.Count > 0 ?
                            (string.IsNullOrEmpty(seriesRenderer.Points[0].Interior) ? seriesRenderer.Interior ?? string.Empty : seriesRenderer.Points[0].Interior) :
                            seriesRenderer.Interior ?? string.Empty;
                        // Unnamed series get no entry at all, so the legend can hold fewer entries
                        // than there are series.
                        if (!string.IsNullOrEmpty(series.Name))
                        {
                            LegendCollection.Add(new Chart3DLegendOption(series.Name, fillColor, series.LegendShape, series.Visible, legendType) { SeriesIndex = seriesRenderer.Index });
                        }
                    }
                    else if (Legend?.Mode == Chart3DLegendMode.Point && seriesRenderer.Points != null)
                    {
                        foreach (Chart3DPoint point in seriesRenderer.Points)
                        {
                            string pointFillColor = string.IsNullOrEmpty(point.Interior) ? seriesRenderer.Interior ?? string.Empty : point.Interior;
                            // Entries are keyed by the X value's text, so a repeated X adds only
                            // one entry; the first point with that X decides the fill and
                            // visibility.
                            if (!LegendCollection.Where(i => i.Text == point.X?.ToString()).Any())
                            {
                                LegendCollection.Add(new Chart3DLegendOption(point.X?.ToString() ?? string.Empty, pointFillColor, series.LegendShape, point.Visible, legendType) { SeriesIndex = seriesRenderer.Index, PointIndex = point.Index });
                            }
                        }
                    }
                }
            }
            // Reversal happens after the whole list is built, so SeriesIndex values stay attached
            // to their entries while display order flips.
            if (Reverse)
            {
                LegendCollection.Reverse();
            }
        }
        /// <summary>
        /// Returns true when the item would overflow the row, which makes the caller start a new
        /// row; half a shape width of slack is allowed. LTR example: rect X 10 and Width 200 with
        /// ShapeWidth 10 gives a limit of 215, so previousBound 180 plus textWidth 40 = 220
        /// overflows.
        /// </summary>
        private bool IsWithinBounds(double previousBound, double textWidth, Rect rect)
        {
            return !IsRTL ?
                previousBound + textWidth > (rect.X + rect.Width) + (Legend?.ShapeWidth ?? 0) / 2 :
                previousBound - textWidth < rect.X - (Legend?.ShapeWidth ?? 0) / 2;
        }
        /// <summary>
        /// Processes the specified legend item and calculates its render position.
        /// </summary>
        /// <param name="legendOption">The legend option to be processed.</param>
        /// <param name="start">The starting location for the legend.</param>
        /// <param name="textPadding">The padding applied to the legend text.</param>
        /// <param name="prevLegend">The previous legend option in the sequence.</param>
        /// <param name="rect">Rect value</param>
        /// <param name="count">Represents the count value</param>
        /// <param name="firstLegend">Represents the firstLegend value</param>
        public void Chart3DGetRenderPoint(Chart3DLegendOption legendOption, Chart3DEventLocation start, double textPadding, Chart3DLegendOption? prevLegend, Rect rect, int count, int firstLegend)
        {
            double legendPadding = Legend?.Padding ?? 0;
            // The step to the next slot uses the fixed MaximumLabelWidth when one is set,
            // otherwise the previous entry's measured text width; RTL subtracts it instead of
            // adding.
            double width = textPadding + ((Legend != null && Legend.MaximumLabelWidth != 0) ? Legend.MaximumLabelWidth : prevLegend?.TextSize.Width ?? 0);
            double previousBound = (prevLegend?.Location.X ?? 0) + (!IsRTL ? width : -width);
            if (legendOption == null || rect == null)
            {
                return;
            }
            // Vertical legends always take this branch, so every entry starts a new line at the
            // start X.
            if (IsWithinBounds(previousBound, ((Legend != null && Legend.MaximumLabelWidth != 0) ? Legend.MaximumLabelWidth : legendOption.TextSize.Width) + textPadding - this.ItemPadding, rect) || IsVertical)
            {
                legendOption.Location.X = start?.X ?? 0;
                // ChartRowCount starts at 1, so the first wrap makes it 2 and reads RowHeights[0],
                // the height of the row just finished.
                if (count != firstLegend)
                {
                    ChartRowCount++;
                }
                if (prevLegend != null)
                {
                    legendOption.Location.Y = count != firstLegend ? prevLegend.Location.Y + (!IsVertical ? (RowHeights?[ChartRowCount - 2] ?? 0) : prevLegend.TextSize.Height) + (IsVertical ? ItemPadding : legendPadding) : prevLegend.Location.Y;
                }
            }
            else
            {
                // For the first entry of a run there is no step: it sits at the previous entry's
                // X, or at previousBound when there is none.
                legendOption.Location.X = count == firstLegend ? prevLegend?.Location.X ?? previousBound : previousBound;
                legendOption.Location.Y = prevLegend?.Location.Y ?? 0;
            }
            // The width left for the label runs from the text start to the far edge of
            // LegendBounds, measured from the right in LTR and from the left in RTL.
            var legendWidth = !IsRTL ? LegendBounds.X + LegendBounds.Width - (legendOption.Location.X + textPadding - this.ItemPadding - (Legend?.ShapeWidth ?? 0) / 2) : legendOption.Location.X - textPadding + ItemPadding + (Legend?.ShapeWidth ?? 0) / 2 - LegendBounds.X;
            if (!IsVertical && IsPaging && Legend != null && !Legend.AllowPaging)
            {
                // When a horizontal legend overflows with paging disabled, the width is measured
                // from the item to the bounds width minus five pixels.
                legendWidth = LegendBounds.Width - legendOption.Location.X - FivePixel;
            }
            // A set MaximumLabelWidth caps the space left; without Legend the cap evaluates to
            // zero.
            legendWidth = Legend?.MaximumLabelWidth != 0 ? Math.Min(Legend?.MaximumLabelWidth ?? 0, legendWidth) : legendWidth;
            if (Legend?.TextOverflow == LabelOverflow.Ellipsis && Legend.TextWrap == TextWrap.NoWrap)
            {
                // Trimming applies only to ellipsis overflow without wrapping. The width is
                // rounded to four decimals through an invariant-format round trip before TextTrim
                // shortens the text to fit.
                legendOption.Text = Chart3DHelper.TextTrim(Convert.ToDouble(legendWidth.ToString("F4", culture), culture), legendOption.Text, LegendTextStyle);
            }
        }
        /// <summary>
        /// Calculates the preferred legend bounds based on the given chart3D bounds and total available size.
        /// </summary>
        /// <param name="availableSize">The total available size for rendering the legend.</param>
        /// <param name="legendBounds">The rectangle defining the bounds of the legend area.</param>
        public void Chart3DGetLegendBounds(Size availableSize, Rect legendBounds, Chart3DLegendSettings? legend)
        {
            var legendSettings = LegendSettings;
            // The title is measured first, because its size feeds titleHeight and the paging width
            // below.
            CalculateLegendTitle(legendSettings, LegendBounds);
            this.IsTitle = !string.IsNullOrEmpty(Legend?.Title);
            // Row counters and height lists are reset here, and Chart3DGetRenderPoint later
            // indexes RowHeights against ChartRowCount.
            this.ChartRowCount = 1;
            this.RowHeights = new List<double>();
            this.ColumnHeights = new List<double>();
            this.PageHeights = new List<double>();
            double legendPadding = Legend?.Padding ?? 0;
            Chart3DLegendTitlePosition? titlePosition = Legend?.TitlePosition;
            double legendHeight = 0;
            double legendWidth = 0;
            double arrowWidth = ArrowWidth;
            double arrowHeight = ArrowHeight;
            // A vertical legend without paging reserves arrow height for the paging symbols.
            double pagingSymbolHeight = IsVertical && Legend != null && !Legend.AllowPaging ? arrowHeight : 0;
            double titleHeight = IsTitle && titlePosition == Chart3DLegendTitlePosition.Top ? LegendTitleSize.Height + FivePixel : 0;
            // A title adds its height plus five pixels when it sits on top, or, in a vertical
            // legend, in any other position.
            titleHeight = IsTitle && IsVertical && titlePosition != Chart3DLegendTitlePosition.Top ? LegendTitleSize.Height + FivePixel : titleHeight;
            if (!IsVertical)
            {
                // Without an explicit size, five percent of the available size is added: an
                // available height of 450 adds 22.5 to a horizontal legend's height.
                legendHeight = string.IsNullOrEmpty(Legend?.Height) ? ((availableSize?.Height ?? 0) / 100) * 5 : 0;
            }
            else
            {
                legendWidth = string.IsNullOrEmpty(Legend?.Width) ? ((availableSize?.Width ?? 0) / 100) * 5 : 0;
            }
            LegendBounds.Height += legendHeight;
            LegendBounds.Width += legendWidth;
            double shapeWidth = Legend?.ShapeWidth ?? 0;
            double shapePadding = Legend?.ShapePadding ?? 0;
            double maximumColumnWidth = 0, rowWidth = 0, maximumItemWidth = 0, maxX = 0, columnCount = 0, pagingWidth = 0;
            bool isHeightAdded = false;
            LegendTextStyle = LegendSettings?.TextStyle.GetChartFontOptions(Chart3D?.Chart3DThemeStyle);
            // One item's height is the taller of a sample text measurement and the shape height;
            // GetLegendHeight multiplies it by the wrapped line count.
            MaxItemHeight = Math.Max(Chart3DHelper.MeasureText("MeasureText", LegendTextStyle!).Height, Legend?.ShapeHeight ?? 0);
            foreach (Chart3DLegendOption legendOption in LegendCollection)
            {
                // IndexOf runs per entry, so this loop is quadratic in the entry count.
                bool firstLegendItem = LegendCollection.IndexOf(legendOption) == 0;
                Chart3DLegendRenderEventArgs eventArgs = new Chart3DLegendRenderEventArgs()
                {
                    Name = "LegendItemRendering",
                    Text = legendOption.Text,
                    Fill = legendOption.Fill,
                    Shape = legendOption.Shape
                };
                if (Chart3D != null)
                {
                    // Handlers may replace the text, fill and shape or cancel the entry before
                    // anything is measured.
                    DataVizCommonHelper.InvokeEvent(Chart3D.LegendItemRendering, eventArgs);
                }
                // Text matching the subscript or superscript patterns is rewritten by GetUniCode
                // before measurement, so widths reflect the rewritten text.
                if (Chart3DConstants.REGSUB.IsMatch(eventArgs.Text))
                {
                    eventArgs.Text = Chart3DHelper.GetUniCode(eventArgs.Text, "~\\d+~", Chart3DConstants.REGSUB);
                }
                if (Chart3DConstants.REGSUP.IsMatch(eventArgs.Text))
                {
                    eventArgs.Text = Chart3DHelper.GetUniCode(eventArgs.Text, "\\^\\d+\\^", Chart3DConstants.REGSUP);
                }
                // A cancelled entry keeps its place in the collection but is skipped by the sizing
                // below.
                legendOption.Render = !eventArgs.Cancel;
                legendOption.Text = eventArgs.Text;
                legendOption.Fill = eventArgs.Fill;
                legendOption.Shape = eventArgs.Shape;
                legendOption.TextCollection = new List<string>();
                legendOption.TextSize = Chart3DHelper.MeasureText(legendOption.Text!, LegendTextStyle!);
                legendOption.TextStyle = LegendSettings?.TextStyle;
                // Empty text takes no shape width or padding, so an emptied entry adds no size.
                shapeWidth = string.IsNullOrEmpty(legendOption.Text) ? 0 : (this.Legend?.ShapeWidth ?? 0);
                shapePadding = string.IsNullOrEmpty(legendOption.Text) ? 0 : (this.Legend?.ShapePadding ?? 0);
                if (legendOption.Render && !string.IsNullOrEmpty(legendOption.Text))
                {
                    isHeightAdded = true;
                    double shapeToPadding = shapeWidth + shapePadding;
                    double textLength = (Legend != null && Legend.MaximumLabelWidth == 0) ? legendOption.TextSize.Width : Legend?.MaximumLabelWidth ?? 0;
                    // Horizontally only the first item uses the legend padding and later items use
                    // ItemPadding; vertical legends always use the legend padding.
                    double padding = !IsVertical ? firstLegendItem ? legendPadding : ItemPadding : legendPadding;
                    maximumItemWidth = shapeToPadding + textLength + padding;
                    rowWidth += maximumItemWidth;
                    // With paging disabled on a horizontal legend, room is reserved on the row for
                    // the arrows and for a side title plus five pixels.
                    if (Legend != null && !Legend.AllowPaging && !IsVertical)
                    {
                        pagingWidth = IsTitle && titlePosition != Chart3DLegendTitlePosition.Top ? LegendTitleSize.Width + FivePixel : 0;
                        pagingWidth += arrowWidth;
                    }
                    // Wrapping runs before the overflow test and updates TextSize.Height, so the
                    // row and column heights below include wrapped lines.
                    GetLegendHeight(legendOption, LegendSettings!, LegendBounds, rowWidth, MaxItemHeight, legendPadding);
                    // A vertical legend enters this branch for every item, giving one item per
                    // row.
                    if ((LegendBounds.Width) < legendPadding + rowWidth + pagingWidth || IsVertical)
                    {
                        // The recorded row width excludes the item that overflowed, because that
                        // item moves to the next row.
                        maximumColumnWidth = Math.Max(maximumColumnWidth, rowWidth + legendPadding + pagingWidth - (IsVertical ? 0 : maximumItemWidth));
                        // The first overflow counts the finished row as row 1 unless the
                        // overflowing item is alone. Two items then a third that overflows gives
                        // columnCount 0, then 1, then 2.
                        if (columnCount == 0 && maximumItemWidth != rowWidth)
                        {
                            columnCount = 1;
                        }
                        // The new row starts with the overflowing item's width, or at zero for
                        // vertical legends.
                        rowWidth = IsVertical ? 0 : maximumItemWidth;
                        columnCount++;
                        maxX = 0;
                        legendWidth = pagingSymbolHeight;
                    }
                    int index = (int)(columnCount > 0 ? columnCount - 1 : 0);
                    // RowHeights is inserted into rather than assigned, each insert holding the
                    // tallest text of that row so far; the count guard avoids indexing past the
                    // end.
                    RowHeights?.Insert(index, Math.Max(index >= 0 && index < (RowHeights?.Count ?? 0) ? RowHeights![index] : 0, legendOption.TextSize.Height));
                    // ColumnHeights accumulates text height plus padding per position in the row.
                    // Because maxX resets to 0 on every new row, vertical legends stack their
                    // running total at index 0; only the maximum is read afterwards.
                    ColumnHeights?.Insert((int)maxX, ((int)maxX >= 0 && (int)maxX < (ColumnHeights?.Count ?? 0) ? ColumnHeights![(int)maxX] : 0) + legendOption.TextSize.Height + (IsVertical ? firstLegendItem ? legendPadding : ItemPadding : legendPadding));
                    maxX++;
                }
            }
            // The stack height is the tallest column plus padding and title, but never less than
            // one item with padding on both sides.
            legendWidth = (ColumnHeights?.Count > 0 ? ColumnHeights!.Max() : 0) + legendPadding + titleHeight;
            legendWidth = Math.Max(legendWidth, MaxItemHeight + legendPadding + legendPadding + titleHeight);
            // Paging is needed once that height exceeds the height LegendBounds provides.
            IsPaging = LegendBounds.Height < legendWidth;
            if (IsPaging && Legend != null && !Legend.AllowPaging && !IsVertical)
            {
                // With paging disabled on a horizontal legend, the height collapses to a single
                // row plus a top title.
                legendWidth = MaxItemHeight + legendPadding + legendPadding + (titlePosition == Chart3DLegendTitlePosition.Top ? titleHeight : 0);
            }
            if (!IsPaging && !IsVertical)
            {
                // A side title widens an unpaged horizontal legend by its width plus five pixels
                // on each side.
                rowWidth = rowWidth + (IsTitle && titlePosition != Chart3DLegendTitlePosition.Top ? (FivePixel + LegendTitleSize.Width + FivePixel) : 0);
            }
            if (isHeightAdded)
            {
                // The width is the wider of the last row and the widest earlier row; when nothing
                // rendered the legend collapses to zero size.
                SetBounds(Math.Max(rowWidth + legendPadding, maximumColumnWidth), legendWidth, LegendSettings);
            }
            else
            {
                SetBounds(0, 0, LegendSettings);
            }
            // A page shows the rows that fit its clip window, one row fewer than RowCountPerPage
            // and at least one, so 4 rows at 2 a page make 2 pages.
            this.TotalPageCount = Math.Ceiling(columnCount / Math.Max(1, RowCountPerPage - 1));
            GetLocation(legendBounds, availableSize!, LegendSettings?.Margin, Chart3D?.Chart3DMargin, LegendSettings?.Border, LegendSettings?.Location);
        }
        /// <summary>
        /// Only Wrap and AnyWhere change anything; other modes leave TextCollection empty and the
        /// measured height untouched.
        /// </summary>
        internal void GetLegendHeight(Chart3DLegendOption legendOption, Chart3DLegendSettings legend, Rect bounds, double rowWidth, double legendHeight, double padding)
        {
            double width = legendOption.TextSize.Width;
            double shapeToPadding = legend.ShapePadding + padding * 2 + legend.ShapeWidth;
            switch (legend.TextWrap)
            {
                case TextWrap.Wrap:
                case TextWrap.AnyWhere:
                    // With MaximumLabelWidth 0 any text of positive width takes this path and
                    // wraps to the bounds width minus shape, shape padding and twice the padding.
                    if (width > legend.MaximumLabelWidth || width + rowWidth > bounds.Width)
                    {
                        legendOption.TextCollection = Chart3DHelper.TextWrap(legendOption.Text!, legend.MaximumLabelWidth != 0 ? Math.Min(legend.MaximumLabelWidth, bounds.Width - shapeToPadding) : bounds.Width - shapeToPadding, legend.TextStyle.GetChartFontOptions(this.Chart3D?.Chart3DThemeStyle), false);
                    }
                    else
                    {
                        legendOption.TextCollection?.Add(legendOption.Text!);
                    }
                    // Height is the line count times the per-item height, so three lines at 14
                    // give 42.
                    legendOption.TextSize.Height = legendHeight * (legendOption.TextCollection?.Count ?? 0);
                    break;
            }
        }
        internal void ProcessNavigation3DLegendEnter(string? targetId, bool isMouseMove = false)
        {
            if (LegendSettings != null && !LegendSettings.Visible)
            {
                return;
            }
            // The first matching prefix wins. The index is the text after the prefix: "_text_3"
            // after the chart's legend id gives 3. int.Parse throws if the rest is not a whole
            // number.
            foreach (string itemId in legendItemIds!)
            {
                if (targetId!.Contains(itemId!, StringComparison.InvariantCulture))
                {
                    seriesIndex = int.Parse(targetId!.Split(itemId!, StringSplitOptions.None)[1], null);
                    // Keyboard or hover entry reuses the click path, and isMouseMove keeps it from
                    // raising LegendClick or toggling visibility.
                    Legend3DClick(seriesIndex, isMouseMove);
                    break;
                }
            }
        }
        internal void Click3D(Chart3DInternalMouseEventArgs eventArgs, bool isMouseMove = false)
        {
            if (LegendSettings != null && !LegendSettings.Visible)
            {
                return;
            }
            string? elementId = eventArgs.Target;
            double pointX = eventArgs.MouseX;
            double pointY = eventArgs.MouseY;
            // Pointer positions inside the paging rectangle are not treated as item hits, so arrow
            // clicks never toggle an entry.
            if (!Chart3DHelper.WithInBounds(pointX, pointY, this.Chart3D?.Chart3DLegendRenderer?.PagingRect))
            {
                double pointX1 = eventArgs.MouseX;
                double pointY1 = eventArgs.MouseY;
                if (Chart3DHelper.WithInBounds(pointX1, pointY1, this.Chart3D?.Chart3DLegendRenderer?.LegendBounds) && LegendCollection.Count != 0)
                {
                    foreach (string itemId in legendItemIds!)
                    {
                        // AsSpan(itemId.Length) reads from the start of the id, so the index
                        // parses only when the id begins with the prefix. A failed parse leaves
                        // the loop searching the next prefix.
                        if (elementId!.Contains(itemId!, StringComparison.OrdinalIgnoreCase) && int.TryParse(elementId.AsSpan(itemId!.Length), out seriesIndex))
                        {
                            Legend3DClick(seriesIndex, isMouseMove);
                            break;
                        }
                    }
                }
            }
            // Page buttons are checked for every pointer event while paging is active, independent
            // of the item hit test above.
            if (IsPaging)
            {
                if (elementId!.Contains(legendId + "_pageup", StringComparison.OrdinalIgnoreCase))
                {
                    ChangePage(true);
                }
                else if (elementId!.Contains(legendId + "_pagedown", StringComparison.OrdinalIgnoreCase))
                {
                    ChangePage(false);
                }
            }
        }
        private void Legend3DClick(int index, bool isMouseMove)
        {
            // In point mode the index selects a point, and the series is always the first visible
            // one.
            int seriesIndex = Legend?.Mode == Chart3DLegendMode.Series ? index : 0;
            // The index is used directly into the visible series list, so it must lie within that
            // list.
            Chart3DSeriesRenderer? seriesRenderer = this.Chart3D?.Chart3DVisibleSeriesRenderers[seriesIndex];
            Chart3DLegendOption? legendOption = LegendCollection.Find(x => Legend?.Mode == Chart3DLegendMode.Series ? x.SeriesIndex == seriesIndex : x.PointIndex == index)!;
            Chart3DLegendClickEventArgs eventArgs = new Chart3DLegendClickEventArgs
            (
                "LegendClick",
                false,
                this.Chart3D,
                legendOption?.Shape ?? LegendShape.Circle,
                seriesRenderer!.Series,
                legendOption?.Text ?? string.Empty
            );
            // Only real clicks raise LegendClick, so hovering never calls user handlers.
            if (!isMouseMove && this.Chart3D?.LegendClick != null)
            {
                DataVizCommonHelper.InvokeEvent(this.Chart3D!.LegendClick, eventArgs);
            }
            if (!eventArgs.Cancel)
            {
                if (Legend?.Mode == Chart3DLegendMode.Series)
                {
                    Chart3DSeries? series = seriesRenderer!.Series;
                    // The handler's LegendShape is written back to the series, so a handler can
                    // change the marker.
                    series?.SetLegendShape(eventArgs.LegendShape);
                    if (series?.Fill != null)
                    {
                        seriesRenderer.Interior = series.Fill;
                    }
                    if (LegendSettings != null && LegendSettings.ToggleVisibility && !isMouseMove)
                    {
                        if (series != null)
                        {
                            // The series' current visibility is passed in, and
                            // Change3DSeriesVisiblity inverts it.
                            Change3DSeriesVisiblity(seriesRenderer, series.Visible);
                        }
                    }
                }
                else
                {
                    if (LegendSettings != null && LegendSettings.ToggleVisibility && !isMouseMove)
                    {
                        Change3DPointVisibility(seriesRenderer, index);
                    }
                }
                List<Chart3DSelectedDataIndex> selectedData = new List<Chart3DSelectedDataIndex>();
                if (this.Chart3D?.Chart3DSelectionModule != null)
                {
                    selectedData = this.Chart3D.SelectedDataIndexes;
                }
                // Existing selections are re-applied after the toggle, so highlighted points stay
                // in step with what is now drawn.
                if (this.Chart3D?.Chart3DSelectionModule != null && selectedData.Count > 0)
                {
                    this.Chart3D.Chart3DSelectionModule.SelectedDataIndexes = selectedData;
                    this.Chart3D.Chart3DSelectionModule.RedrawSelection();
                }
            }
        }
        /// <summary>
        /// Translates the chart3D legend by adjusting its position and updates the page number display accordingly.
        /// </summary>
        /// <param name="page">The new Y translation position representing the current legend page offset.</param>
        /// <param name="pageNumber">The new page number to display for navigation.</param>
        /// <param name="pageNumberEle">Optional text element that shows the current and total page numbers.</param>
        protected async void TranslatePage(double page, double pageNumber, SvgText? pageNumberEle = null)
        {
            // Each page scrolls the legend up by one clip height: ClipPathHeight 60 and page 2
            // give "translate(0,-120)".
            this.Transform = "translate(0,-" + (ClipPathHeight * page).ToString(culture) + ")";
            this.CurrentPageNumber = pageNumber;
            if (this.Chart3D != null)
            {
                try
                {
                    if (!this.IsDisposed)
                    {
                        // The transform is set in the browser directly instead of through a
                        // re-render; a disposed component skips the call.
                        await this.Chart3D.InvokeMethod("sfBlazor.Chart3D.set3DAttribute", new object[] { LegendTranslateID ?? string.Empty, "transform", this.Transform }).ConfigureAwait(true);
                    }
                }
                catch (Exception ex)
                when (ex is ObjectDisposedException or InvalidOperationException or TaskCanceledException or Microsoft.JSInterop.JSDisconnectedException)
                {
                    //Catch block is intentionally left blank and added to handle the JS exception.
                }
            }
            // The page label reads current/total, or total/current in right-to-left mode.
            pageNumberEle?.ChangeText(!this.IsRTL ? this.CurrentPageNumber.ToString() + "/" + this.TotalPageCount.ToString() : this.TotalPageCount.ToString() + "/" + this.CurrentPageNumber.ToString(), null);
        }
        private void Change3DSeriesVisiblity(Chart3DSeriesRenderer seriesRenderer, bool visibility)
        {
            // hasLegendClicked is set before the series is told to change.
            this.hasLegendClicked = true;
            // The renderer flag and the series call both receive the inverse of the visibility
            // passed in.
            seriesRenderer.IsLegendClicked = !visibility;
            seriesRenderer.Series?.OnLegend3DClick(!visibility);
        }
        private void Change3DPointVisibility(Chart3DSeriesRenderer? seriesRenderer, int index)
        {
            // A missing point or points list is ignored, so an out-of-range lookup on a null list
            // is skipped here.
            Chart3DPoint? point = seriesRenderer?.Points?[index];
            if (point == null)
            {
                return;
            }
            point.Visible = !point.Visible;
            // The legend entry at the same index and the renderer flag both follow the point's new
            // visibility, and UpdateRenderers then redraws the chart.
            LegendCollection[index].Visible = seriesRenderer!.IsLegendClicked = point.Visible;
            this.Chart3D?.UpdateRenderers();
        }
        private void UpdateLegendOptions(Chart3DLegendOption legendOption, int index)
        {
            // The first two symbol options are read, so CalculateLegendOptions must return at
            // least two. Entries are matched on LegendSymbols.Index, and no symbol with that index
            // means no change.
            List<SymbolOptions> symbolOptions = CalculateLegendOptions(legendOption, index);
            LegendSymbols? legendSymbol = LegendOptions.Find(x => x.Index == index);
            if (legendSymbol != null)
            {
                legendSymbol.FirstSymbol = symbolOptions[0];
                legendSymbol.SecondSymbol = symbolOptions[1];
            }
        }

        internal void UpdateLegendFill(Chart3DSeriesRenderer? seriesRenderer, string? seriesFill = null)
        {
            Chart3DSeries? series = seriesRenderer!.Series;
            Chart3DLegendOption? legendOption = LegendCollection.Find(x => x.SeriesIndex == seriesRenderer.Index);
            if (!string.IsNullOrEmpty(series!.Name) && legendOption != null)
            {
                // A series without a renderer-side Series counts as hidden here.
                bool visible = seriesRenderer.Series?.Visible ?? false;
                int index = (int)legendOption.SeriesIndex;
                legendOption.Visible = visible;
                // An empty seriesFill keeps the existing swatch colour.
                legendOption.Fill = !string.IsNullOrEmpty(seriesFill) ? seriesFill : legendOption.Fill;
                UpdateLegendOptions(legendOption, (int)legendOption.SeriesIndex);
                LegendSymbols? legendSymbol = LegendOptions.Find(x => x.Index == index);
                if (legendSymbol != null)
                {
                    // Visible entries get the theme legend label colour; hidden ones get a fixed
                    // colour that marks them as toggled off.
                    legendSymbol.TextOption!.Fill = visible ? Chart3DHelper.FindThemeColor(legendOption.TextStyle!.Color, this.ThemeStyle?.LegendLabel ?? string.Empty) : "#D3D3D3";
                }
                // Changes reach the custom renderer only when the legend is in custom position.
                if (Chart3D?.Chart3DCustomLegendRenderer != null && Position == LegendPosition.Custom)
                {
                    Chart3D.Chart3DCustomLegendRenderer.RendererShouldRender = true;
                    Chart3D.Chart3DCustomLegendRenderer.ProcessRenderQueue();
                }
            }
        }

        internal void UpdateLegendShape(Chart3DSeriesRenderer seriesRenderer)
        {
            Chart3DSeries? series = seriesRenderer.Series;
            if (!string.IsNullOrEmpty(series!.Name))
            {
                // With Reverse on, the series index is mirrored: with 4 entries, series 1 maps to
                // position 2.
                int index = !Reverse ? seriesRenderer.Index : LegendCollection.Count - 1 - seriesRenderer.Index;
                Chart3DLegendOption? legendOption = LegendCollection.Find(x => x.SeriesIndex == seriesRenderer.Index);
                // The mirrored index must fall inside the collection before the entry is updated.
                if (index < LegendCollection.Count && legendOption != null)
                {
                    legendOption.Type = series.Type.ToString();
                    legendOption.Shape = series.LegendShape;
                    UpdateLegendOptions(legendOption, index);
                }
                if (Chart3D?.Chart3DCustomLegendRenderer != null && Position == LegendPosition.Custom)
                {
                    Chart3D.Chart3DCustomLegendRenderer.RendererShouldRender = true;
                    Chart3D.Chart3DCustomLegendRenderer.ProcessRenderQueue();
                }
            }
        }

        internal void UpdateLegendWidth(Chart3DSeriesRenderer? seriesRenderer, double width)
        {
            if (seriesRenderer == null)
            {
                return;
            }
            Chart3DLegendOption? legendOption =  LegendCollection.Find(x => x.SeriesIndex == seriesRenderer.Index);
            if (!string.IsNullOrEmpty(seriesRenderer.Series?.Name) && legendOption != null)
            {
                bool visible = seriesRenderer.Series!.Visible;
                legendOption.Visible = visible;
                // The new series width is stored on the entry before the symbols are rebuilt, so
                // CalculateLegendOptions can use it.
                legendOption.SeriesWidth = width;
                UpdateLegendOptions(legendOption, (int)legendOption.SeriesIndex);
                if (Chart3D?.Chart3DCustomLegendRenderer != null && Position == LegendPosition.Custom)
                {
                    Chart3D.Chart3DCustomLegendRenderer.RendererShouldRender = true;
                    Chart3D.Chart3DCustomLegendRenderer.ProcessRenderQueue();
                }
            }
        }

        internal void UpdatePointLegendFill(Chart3DPoint point)
        {
            // Entries are found by point index alone, across whichever series produced them.
            Chart3DLegendOption? legendOption = LegendCollection.Find(x => x.PointIndex == point!.Index);
            // point.X is dereferenced without a check, so a null X throws here.
            if (!string.IsNullOrEmpty(point!.X!.ToString()) && legendOption != null)
            {
                bool visible = point.Visible;
                int index = (int)legendOption.PointIndex;
                legendOption.Visible = visible;
                // An empty point interior keeps the existing swatch colour.
                legendOption.Fill = !string.IsNullOrEmpty(point.Interior) ? point.Interior : legendOption.Fill;
                UpdateLegendOptions(legendOption, (int)legendOption.PointIndex);
                LegendSymbols? legendSymbol = LegendOptions.Find(x => x.Index == index);
                if (legendSymbol != null)
                {
                    legendSymbol.TextOption!.Fill = visible ? Chart3DHelper.FindThemeColor(legendOption.TextStyle!.Color, this.ThemeStyle?.LegendLabel ?? string.Empty) : "#D3D3D3";
                }
                if (Chart3D?.Chart3DCustomLegendRenderer != null && Position == LegendPosition.Custom)
                {
                    Chart3D.Chart3DCustomLegendRenderer.RendererShouldRender = true;
                    Chart3D.Chart3DCustomLegendRenderer.ProcessRenderQueue();
                }
            }
        }
        internal void OnChart3DThemeChanged()
        {
            this.RendererShouldRender = true;
            // One colour is applied to every entry's text: the theme label colour when the legend
            // is visible, otherwise the fixed hidden-entry colour.
            string fill = LegendSettings != null && LegendSettings.Visible ? Chart3DHelper.FindThemeColor(LegendSettings.TextStyle.Color, this.Chart3D?.Chart3DThemeStyle?.LegendLabel) : "#D3D3D3";
            LegendOptions.ForEach(option => option.TextOption!.Fill = fill);
            // The render flag is set first so the forwarded render picks up the new colours.
            this.ProcessRenderQueue();
        }
        internal override void SetChart3DDefaultRendererValues()
        {
            SetDefaultStyle();
            if (this.Chart3D != null)
            {
                // The chart's initial rect is used as the first layout size; HandleChartSizeChange
                // ignores it when unchanged.
                HandleChartSizeChange(this.Chart3D.InitialRect!);
                if (this.Chart3D.Chart3DCustomLegendRenderer != null)
                {
                    // The custom renderer is told to render only if this layout pass asked for it.
                    this.Chart3D.Chart3DCustomLegendRenderer.RendererShouldRender = this.RendererShouldRender;
                    this.Chart3D.Chart3DCustomLegendRenderer.ProcessRenderQueue();
                }
            }
        }
        /// <summary>/// Builds the render tree for the current component./// </summary>/// <param name="builder">The render tree builder that constructs the component's markup.</param>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Markup comes from the base class; this override only clears the flag afterwards.
            base.BuildRenderTree(builder);
            if (builder == null)
            {
                return;
            }
            // Cleared after each build, so the flag is true only between a change that sets it and
            // the next render.
            this.RendererShouldRender = false;
        }
        private bool IsPageNumberElement(SvgText element)
        {
            // Matches on the exact element id, not a prefix as item ids do.
            return element.Id == PageNumberID;
        }
    }
}
