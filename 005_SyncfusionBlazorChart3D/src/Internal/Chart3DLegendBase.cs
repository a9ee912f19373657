/*
 * Lays out and draws a chart legend as SVG. CalculateLegendBounds picks the position and the first
 * size. GetLocation places the box and takes its space out of the chart rectangle. SetBounds fits
 * the box to the measured content and works out how many rows fit on a page.
 * CalculateRenderTreeBuilderOptions then walks the legend items to build symbol, text and
 * hit-region data, plus the arrows and page counter when paging is on. RenderLegend emits the
 * stored data: a background, an optional title, a clipped and translated group of items, then the
 * navigation group. The methods share state through the properties below, so this call order
 * matters.
 */
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.Chart3D;
using Syncfusion.Blazor.DataVizCommon;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Syncfusion.Blazor.Chart3D.Internal
{
    /// <summary>
    /// Provides shared functionality, properties, and methods for Legend rendering and its operations in charts.
    /// </summary>
    public class Chart3DLegendBase : Chart3DRenderer
    {
        /// <summary>
        /// Gets position of legend.
        /// </summary>
        internal LegendPosition Position { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether gets a value indicating whether the legend is whether at the left or right
        /// </summary>
        protected bool IsVertical { get; set; }

        /// <summary>
        /// Gets or sets the height of legend max item.
        /// </summary>
        protected double MaxItemHeight { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the legend allows paging
        /// </summary>
        protected bool IsPaging { get; set; }

        /// <summary>
        /// Gets or sets the ID of legend.
        /// </summary>
        internal string LegendID { get; set; }

        /// <summary>
        /// Gets or sets the maximum width of the legend.
        /// </summary>
        protected double MaxWidth { get; set; }

        /// <summary>
        /// Gets or sets the maximum columns.
        /// </summary>
        protected double MaxColumns { get; set; }

        /// <summary>
        /// Gets or sets the height of the clip path.
        /// </summary>
        protected double ClipPathHeight { get; set; }

        /// <summary>
        /// Gets or sets the ID of the page up element used to navigate to the previous page.
        /// </summary>
        protected string PageUpID { get; set; }

        /// <summary>
        /// Gets or sets the ID of the page down element used to navigate to the next page.
        /// </summary>
        protected string PageDownID { get; set; }

        /// <summary>
        /// Gets or sets id of the page number element.
        /// </summary>
        protected string PageNumberID { get; set; }

        /// <summary>
        /// Gets or sets id of the translate element.
        /// </summary>
        protected string LegendTranslateID { get; set; }

        /// <summary>
        /// Gets or sets a reference to an object that provides the legend's appearance settings.
        /// </summary>
        protected IChart3DLegendMethods BaseLegendRef { get; set; }

        /// <summary>
        /// Gets or sets the total number of available pages for pagination.
        /// </summary>
        protected double TotalPageCount { get; set; }

        /// <summary>
        /// Gets or sets the number of items rendered per page based on pagination settings
        /// </summary>
        protected double RowCountPerPage { get; set; }

        /// <summary>
        /// Gets or sets an object representing the theme style configuration for the Chart3D component.
        /// </summary>
        protected Chart3DThemeStyle ThemeStyle { get; set; }

        /// <summary>
        /// Legend Settings
        /// </summary>
        internal IChart3DLegendBase Legend { get; set; }

        /// <summary>
        /// Gets or sets the region of the paging text.
        /// </summary>
        internal Rect PagingRect { get; set; }

        /// <summary>
        /// Legend bounds
        /// </summary>
        internal Rect LegendBounds { get; set; } = new Rect();

        /// <summary>
        /// Gets or sets the list of legend options used in the legend.
        /// </summary>
        protected List<Chart3DLegendOption> LegendCollection { get; set; } = new List<Chart3DLegendOption>();

        /// <summary>
        /// Gets or sets list of legend elements symbol options.
        /// </summary>
        internal List<LegendSymbols> LegendOptions { get; set; } = new List<LegendSymbols>();

        /// <summary>
        /// Gets or sets list of paging Options.
        /// </summary>
        protected List<LegendSymbols> PagingOptions { get; set; } = new List<LegendSymbols>();

        /// <summary>
        /// Gets or sets collection of Legend size.
        /// </summary>
        internal List<Rect> LegendCollectionRect { get; set; } = new List<Rect>();

        /// <summary>
        /// Gets or sets a collection of X-coordinates for each page to handle pagination within the legend.
        /// </summary>
        protected List<double> PageXCollections { get; set; } = new List<double>();

        /// <summary>
        /// Gets or sets the regions where paging controls (previous/next buttons) are rendered in the legend.
        /// </summary>
        protected List<Rect> PagingRegions { get; set; } = new List<Rect>();

        /// <summary>
        /// Gets or sets the size of paging buttons.
        /// </summary>
        protected double PageButtonSize { get; set; } = 8;

        /// <summary>
        /// Gets or sets the current page number in the paginated legend display.
        /// </summary>
        protected double CurrentPageNumber { get; set; } = 1;

        /// <summary>
        /// Gets or sets string that indicates the transform attribute value for the components that are to be rendered.
        /// </summary>
        protected string Transform { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the base component associated with the legend.
        /// </summary>
        private string baseControl { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the transform string applied to paging-related SVG elements.
        /// </summary>
        private string pagingTransform { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the lines of the legend title.
        /// </summary>
        protected List<string> LegendTitleCollections { get; set; } = new List<string>();

        /// <summary>
        /// Gets or sets the size of the legend title element.
        /// </summary>
        protected Size LegendTitleSize { get; set; } = new Size();

        /// <summary>
        /// Gets or sets the current culture information used for formatting and parsing legend-related values.
        /// </summary>
        protected CultureInfo culture { get; set; } = CultureInfo.InvariantCulture;

        /// <summary>
        /// Gets or sets a value indicating whether the legend title is positioned at the top.
        /// </summary>
        protected bool IsTop { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the legend has a title.
        /// </summary>
        protected bool IsTitle { get; set; }

        /// <summary>
        /// Gets or sets the height of each row within the legend layout.
        /// </summary>
        protected List<double> RowHeights { get; set; }

        /// <summary>
        /// Gets or sets the list of heights for each page in the legend.
        /// </summary>
        protected List<double> PageHeights { get; set; }

        /// <summary>
        /// Gets or sets the list of heights for each column in the legend layout.
        /// </summary>
        protected List<double> ColumnHeights { get; set; }

        /// <summary>
        /// Gets or sets the number of rows rendered in the legend.
        /// </summary>
        protected int ChartRowCount { get; set; }

        /// <summary>
        /// Gets or sets the width of the paging arrow.
        /// </summary>
        protected double ArrowWidth { get; set; }

        /// <summary>
        /// Gets or sets the height of the paging arrow.
        /// </summary>
        protected double ArrowHeight { get; set; }

        /// <summary>
        /// Gets or sets the 5 pixel padding applied around legend elements or paging buttons.
        /// </summary>
        protected double FivePixel { get; set; }

        /// <summary>
        /// Gets or sets the opacity value applied to the forward paging arrow.
        /// </summary>
        protected double ForwardArrowOpacity { get; set; }

        /// <summary>
        /// Gets or sets the opacity value applied to the backward paging arrow.
        /// </summary>
        protected double BackwardArrowOpacity { get; set; }

        /// <summary>
        /// Gets or sets the collection of regions associated with each legend item, used for layout and interaction.
        /// </summary>
        protected Dictionary<int, Rect> LegendRegions { get; set; }

        /// <summary>
        /// Gets or sets the padding applied to each legend item.
        /// </summary>
        protected double ItemPadding { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether gets a value indicating whether the legend layout is whether inverse
        /// </summary>
        protected bool IsInverse { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the legend layout direction is right-to-left.
        /// </summary>
        protected bool IsRTL { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the legend is based on reverse the series
        /// if the series are changed dynamically.
        /// </summary>
        protected bool Reverse { get; set; }

        /// <summary>
        /// Gets or sets the border width for legend paging indicator color.
        /// </summary>
        protected double BorderWidth { get; set; }

        /// <summary>
        /// Gets or sets the text style settings applied to legend labels.
        /// </summary>
        protected ChartFontOptions LegendTextStyle { get; set; }

        /// <summary>
        /// Gets or sets the starting Y-coordinate for the first page in the legend layout.
        /// </summary>
        protected double PageStartY { get; set; }

        /// <summary>
        /// Gets or sets the unique identifier associated with the chart.
        /// </summary>
        protected string ChartId { get; set; }
        /// <summary>
        /// Calculates the visual options to render a legend item's symbol or shape.
        /// </summary>
        /// <param name="location">A model that defines the legend location value.</param>
        /// <param name="shape">Defines the legend shape to be displayed. The available shapes are:
        /// <b>Circle</b> - The legend shape displays a circle symbol.
        /// <b>Triangle</b> - The legend shape displays a triangular symbol.
        /// <b>InvertedTriangle</b> - The legend shape displays an inverted triangular symbol.
        /// <b>Diamond</b> - The legend shape displays a diamond symbol.
        /// <b>Cross</b> - The legend shape displays a cross symbol.
        /// <b>Pentagon</b> - The legend shape displays a pentagon symbol.
        /// <b>HorizontalLine</b> - The legend shape displays a horizontal line symbol.
        /// <b>VerticalLine</b> - The legend shape displays a vertical line symbol.
        /// <b>Rectangle</b> - The legend shape displays a rectangular symbol.
        /// <b>Star</b> - The legend shape displays a star symbol.
        /// <b>None</b> - The legend shape won't display any symbol.
        /// <b>Custom</b> - The legend shape displays a custom symbol.
        /// </param>
        /// <param name="size">The size (width/height) of the shape.</param>
        /// <param name="url">The local file path or file url to be drawn when `shape` is `Image`, this is case sensitive. The supported image formats are [.jpg, .jpeg and .png].</param>
        /// <param name="option">Defines the drawing style of the shape drawn on the legend.</param>
        /// <returns>Returns the visual options for the legend item's symbol or shape.</returns>
        internal static SymbolOptions CalculateSymbol(Chart3DEventLocation location, string shape, Size size, string url, PathOptions option)
        {
           
                // The shared helper builds the shape geometry. Only the visibility of the incoming
                // path options is copied onto whichever sub-option matches the resolved shape
                // kind. Shape kinds other than path, circle and image come back exactly as the
                // helper made them.
                SymbolOptions options = Chart3DHelper.CalculateShapes(location, size, shape, url, option);
                if (options.ShapeName == ShapeName.Path)
                {
                    options.PathOption.Visibility = option.Visibility;
                }
                if (options.ShapeName == ShapeName.Circle)
                {
                    options.EllipseOption.Visibility = option.Visibility;
                }

                if (options.ShapeName == ShapeName.Image)
                {
                    options.ImageOption.Visibility = option.Visibility;
                }

                return options;
            
        }

        /// <summary>
        /// Used to calculate the SymbolOptions with respect to the legend render points.
        /// </summary>
        internal void CalculateRenderTreeBuilderOptions()
        {
            // With no legend items there is nothing to place, so LegendOptions,
            // LegendCollectionRect and the paging data keep whatever they already held.
            if (LegendCollection == null || LegendCollection.Count == 0) { return; }
            double titleHeight = 0d;
            double interval;
            Rect currentRect = new Rect(0, 0, 0, 0);
            Rect clipRect = new Rect(0, 0, 0, 0);
            // Index of the first item that is rendered and has text. It equals the item count when
            // no item qualifies, and the block below is then skipped.
            int position = FindFirstLegendPosition();
            double padding = Legend?.Padding ?? default(double);
            bool isAllowPaging = Legend?.AllowPaging ?? default(bool);
            Chart3DLegendTitlePosition? titlePosition = Legend?.TitlePosition;
            double pagingButtonSize = IsPaging && Legend != null && !Legend.AllowPaging && IsVertical ? this.PageButtonSize : 0;
            LegendRegions = new Dictionary<int, Rect>();
            ChartRowCount = 1;
            double height = 0d;
            // A title counts toward the vertical start only when it sits above the items or the
            // legend is vertical. A left or right title in a horizontal legend sits beside the
            // items, so it takes no height.
            titleHeight = string.IsNullOrEmpty(Legend?.Title) ? 0 : IsTop || IsVertical ? LegendTitleSize.Height : 0;
            double rowItemHeight = RowHeights?[0] ?? 0;
            foreach (Chart3DLegendOption option in LegendCollection)
            {
                if (!string.IsNullOrEmpty(option.Text))
                {
                    height = Math.Max(option.TextSize.Height, height);
                    break;
                }
            }

            // Calculate interval
            if (!isAllowPaging && IsPaging && !IsVertical)
            {
                // Calculate arrow location for series or points while it is rendered with paging
                // Initial legend shape start position is x text start position - the |shape padding + shape width/2 + container Padding,
                // So arrow should be translated with respect of the distance start position and x text start position,
                // Arrow size = page button size
                // Arrow left and right padding =  FivePixel
                interval = (!IsTitle ? 0 : titlePosition == Chart3DLegendTitlePosition.Left ? LegendTitleSize.Width : 0) +
                                    PageButtonSize + 2 * FivePixel;
            }
            else if (IsTitle && !IsPaging && !IsVertical
                && titlePosition == (!IsRTL ? Chart3DLegendTitlePosition.Left : Chart3DLegendTitlePosition.Right))
            {
                // In a horizontal legend without paging, a title on the leading side (left for
                // LTR, right for RTL) shifts the item start by its width plus FivePixel.
                interval = FivePixel + LegendTitleSize.Width;
            }
            else
            {
                // No paging arrow or leading title, so items start right after the padding.
                interval = 0;
            }

            if (position != LegendCollection.Count)
            {
                int j = 0;
                Chart3DLegendOption previousOption = LegendCollection[position];
                // Distance from the legend's leading edge to the first symbol centre. For example,
                // interval 0, padding 8, ShapeWidth 10 and left container padding 0 give 0 + 8 + 5
                // + 0 = 13. In RTL the same distance is measured back from the right edge.
                double xDValue = interval + padding + (Legend?.ShapeWidth ?? default(double)) / 2 + (Legend?.ContainerPadding.Left ?? default(double));
                Chart3DEventLocation eventLocation = new Chart3DEventLocation(
                    !IsRTL ? LegendBounds.X + xDValue : LegendBounds.X + LegendBounds.Width - xDValue,
                    LegendBounds.Y + titleHeight +
                    pagingButtonSize + padding + MaxItemHeight / 2 + (Legend?.ContainerPadding.Top ?? default(double)), 0);
                // Text anchor follows the service-wide RTL flag, so RTL text is anchored at its
                // end point.
                string anchor = Chart3D != null && Chart3D.SyncfusionService.options.EnableRtl ? "end" : "start";
                TextOptions option = new TextOptions
                {
                    Id = "",
                    X = eventLocation.X.ToString(culture),
                    Y = eventLocation.Y.ToString(culture),
                    TextAnchor = anchor
                };
                // Horizontal room one symbol takes, including the gaps around it. For example,
                // ShapePadding 8, ItemPadding 20 and ShapeWidth 10 give 38.
                double shapeWidth = (Legend?.ShapePadding ?? default(double)) + ItemPadding + (Legend?.ShapeWidth ?? default(double));
                // The page count is kept only when the base control is "Chart3D". Otherwise it is
                // reset to zero before the items are placed.
                TotalPageCount = baseControl == "Chart3D" ? TotalPageCount : default(double);
                PageXCollections = new List<double>();
                // The first visible item is pinned to the computed start location. Later items are
                // placed relative to it through previousOption.
                LegendCollection[position].Location = eventLocation;
                int l;
                if (Legend != null && !Legend.AllowPaging && isAllowPaging)
                {
                    double x = eventLocation.X - FivePixel;
                    double y = eventLocation.Y - FivePixel;
                    double titleWidth = (IsTitle && !IsVertical && titlePosition == Chart3DLegendTitlePosition.Left) ? LegendTitleSize.Width + FivePixel : 0;
                    double buttonHeight = IsVertical ? PageButtonSize + Math.Abs(y - LegendBounds.Y) : 0;
                    double titleWidth1 = IsTitle && !IsVertical && titlePosition == Chart3DLegendTitlePosition.Right ? LegendTitleSize.Width + FivePixel : 0;
                    titleWidth1 += IsTitle ? 0 : FivePixel + PageButtonSize + FivePixel;
                    clipRect = new Rect(x, y, LegendBounds.Width - titleWidth1 - titleWidth, LegendBounds.Height - buttonHeight);
                }
                else
                {
                    // The clip rectangle handed to the placement call is the full legend box.
                    clipRect = LegendBounds;
                }
                foreach (Chart3DLegendOption option1 in LegendCollection)
                {
                    if (option1.Render && !string.IsNullOrEmpty(option1.Text))
                    {
                        // l is the item's position counted from the end when Reverse is set. For
                        // example, with 5 items, j = 1 gives l = 3. In RTL, l decides how far left
                        // the hit region starts.
                        l = !Reverse ? j : LegendCollection.Count - 1 - j;
                        // Items are placed one by one. previousOption always refers to the last
                        // item that was actually rendered, and is passed along with the running
                        // eventLocation and clipRect. The hit region recorded next is built from
                        // option1.Location as it stands after this call.
                        BaseLegendRef?.Chart3DGetRenderPoint(option1, eventLocation, shapeWidth, previousOption, clipRect, j, position);
                        // Records a clickable region per rendered item, keyed by series index. It
                        // spans the symbol and text: the width is ShapeWidth plus text width plus
                        // half of ItemPadding, and the height is the renderer's text height
                        // centred on the item's Y. In RTL the left edge is pulled back by
                        // shapeWidth plus ItemPadding when l is 1, and by ShapePadding plus
                        // shapeWidth otherwise.
                        Chart3D?.Chart3DLegendRenderer?.LegendRegionsAndIndexes.Add(new ChartLegendRegionsAndIndexes(
                            !IsRTL ? option1.Location.X - (Legend?.ShapePadding ?? default(double)) :
                            (l == 1 ? option1.Location.X - (shapeWidth + ItemPadding) : option1.Location.X - ((Legend?.ShapePadding ?? default(double)) + shapeWidth)),
                            option1.Location.Y - Chart3D.Chart3DLegendRenderer.textHeight / 2,
                            (Legend?.ShapeWidth ?? default(double)) + option1.TextSize.Width + ItemPadding / 2,
                            Chart3D.Chart3DLegendRenderer.textHeight,
                            (int)option1.SeriesIndex));
                        // The item's index is the series index in Series mode and the point index
                        // otherwise; the shape, text and group ids all end with it.
                        int index = Legend?.Mode == Chart3DLegendMode.Series ? (int)option1.SeriesIndex : (int)option1.PointIndex;
                        List<SymbolOptions> symbol = CalculateLegendOptions(option1, index);
                        // Text colour falls back from the legend text style to the theme's legend
                        // label colour and then to an empty string. RenderLegend turns the stored
                        // Index into element ids.
                        LegendOptions.Add(new LegendSymbols { FirstSymbol = symbol[0], SecondSymbol = symbol[1], TextOption = CalculateText(option1, index, Legend?.TextStyle.Color ?? ThemeStyle?.LegendLabel ?? string.Empty), Index = index });
                        previousOption = option1;
                    }
                    j++;
                }
                j = 0;
                foreach (Chart3DLegendOption option2 in LegendCollection)
                {
                    // One rectangle per item, rendered or not, in collection order. Each starts
                    // ShapeWidth plus ItemPadding before the item's location and begins with zero
                    // size.
                    LegendCollectionRect.Add(new Rect(option2.Location.X - (Legend?.ShapeWidth ?? 0d) - ItemPadding, option2.Location.Y, 0, 0));
                    if (j < LegendCollection.Count - 1)
                    {
                        // Width is the horizontal gap to the next item. For example, items at X 50
                        // and 150 give the first one a width of 100. The gap is negative when the
                        // next item wraps to a new row further left.
                        LegendCollectionRect[j].Width = LegendCollection[j + 1].Location.X - LegendCollection[j].Location.X;
                    }
                    else
                    {
                        // The last item stretches to the legend's right edge, less ItemPadding.
                        LegendCollectionRect[j].Width = LegendBounds.X + LegendBounds.Width - ItemPadding -
                            LegendCollection[j].Location.X;
                    }
                    j++;
                }

                if (IsPaging)
                {
                    // The page counter reuses the first item's font settings, resolved against the
                    // chart theme, so the counter matches the item labels.
                    TextOptions pagingElements = new TextOptions
                    {
                        FontSize = LegendCollection[0].TextStyle.GetFontSize(this.Chart3D?.Chart3DThemeStyle),
                        FontFamily = LegendCollection[0].TextStyle.GetFontFamily(this.Chart3D?.Chart3DThemeStyle),
                        FontStyle = LegendCollection[0].TextStyle.FontStyle,
                        FontWeight = LegendCollection[0].TextStyle.GetFontWeight(this.Chart3D?.Chart3DThemeStyle),
                        TextAnchor = Chart3D != null && Chart3D.SyncfusionService.options.EnableRtl ? "end" : "start",
                        Fill = Legend?.TextStyle.Color ?? this.Chart3D?.Chart3DThemeStyle?.LegendLabel ?? string.Empty
                    };
                    CalculatePagingElements(pagingElements);
                }
            }
        }

        /// <summary>
        /// Used to calculate the SymbolOptions with respect to the legend page up, down element and paging indication.
        /// </summary>
        /// <param name="textOption">Legend text style</param>
        private void CalculatePagingElements(TextOptions textOption)
        {
            // Paging data is only built when there are items. Callers invoke this after the items
            // have been placed.
            if (LegendCollection == null || LegendCollection.Count == 0) { return; }
            // Height of the visible item window: one row fewer than RowCountPerPage, but never
            // less than one row. For example, RowCountPerPage 4, MaxItemHeight 20 and padding 8
            // give 3 × 28 = 84.
            ClipPathHeight = (Math.Max(1, RowCountPerPage - 1)) * (MaxItemHeight + (Legend?.Padding ?? default(double)));
            double padding = 8;
            PagingRegions = new List<Rect>();
            ChartFontOptions options = new ChartFontOptions()
            {
                Size = textOption.FontSize,
                Color = textOption.Fill,
                FontFamily = textOption.FontFamily,
                FontStyle = textOption.FontStyle,
                FontWeight = textOption.FontWeight
            };

            // Arrow colour depends only on the theme name: "#FFFFFF" when it contains "Dark" or
            // "Contrast" (case-insensitive), "#545454" otherwise, and null when there is no chart.
            string navigationColor = this.Chart3D == null ? null :
                this.Chart3D.Theme.ToString().Contains("Dark", StringComparison.OrdinalIgnoreCase)
                || this.Chart3D.Theme.ToString().Contains("Contrast", StringComparison.OrdinalIgnoreCase)
                    ? "#FFFFFF"
                    : "#545454";
            // In RTL the leading arrow takes the page-down id and the trailing arrow the page-up
            // id. This swaps which arrow moves forward so it matches the reading direction.
            string id1 = IsRTL ? PageDownID ?? string.Empty : PageUpID ?? string.Empty;
            PathOptions pathOptions = new PathOptions(
                id1,
                string.Empty,
                string.Empty,
                5,
                navigationColor,
                1,
                "transparent",
                string.Empty,
                string.Empty,
                "Legend paging",
                "-1",
                "",
                "",
                "Path Element");
            double titleHeight = LegendTitleSize.Height;
            double pageX = PageButtonSize;
            double pageUpX = LegendBounds.X + pageX / 2;
            // Centres the arrows vertically in the strip below the clip window. For example, Y 0,
            // clip height 84, title height 0 and legend height 100 give 84 + (0 + 100 − 84) / 2 =
            // 92.
            double pageUpY = LegendBounds.Y + ClipPathHeight + (titleHeight + LegendBounds.Height - ClipPathHeight) / 2;
            // Opacity 0 hides the back arrow on page 1 and the forward arrow on the last page.
            // With a single page, both are hidden.
            BackwardArrowOpacity = (CurrentPageNumber != 1) ? 1 : 0;
            ForwardArrowOpacity = (CurrentPageNumber != TotalPageCount) ? 1 : 0;
            // Measures "total/total" rather than the current text, so the reserved counter width
            // is set by the total page number and stays the same while the current page changes.
            Size pageTextSize = Chart3DHelper.MeasureText(TotalPageCount.ToString() + "/" + TotalPageCount.ToString(), options);
            // Horizontal offset of the navigation group. In LTR it pushes the arrows and counter
            // against the right edge. For example, width 400, button 8, padding 8 and text width
            // 20 give 400 − (2 × 16 + 8 + 20) = 340. In RTL the group sits just inside the left
            // border.
            double pagesTransformX = IsRTL ? BorderWidth + pageX / 2 :
                LegendBounds.Width - (2 * (PageButtonSize + padding) + padding + pageTextSize.Width);
            pagingTransform = "translate(" + pagesTransformX.ToString(culture) + ", " + (0).ToString() + ")";
            // Vertical layout with the legend's own AllowPaging off: the up arrow is centred
            // horizontally at the top, just below the title.
            if (IsVertical && Legend != null && !Legend.AllowPaging)
            {
                pageUpX = LegendBounds.X + (LegendBounds.Width / 2);
                pageUpY = LegendBounds.Y + pageX / 2 + padding / 2 + titleHeight;
                pathOptions.Opacity = BackwardArrowOpacity;
                PagingOptions.Add(new LegendSymbols
                {
                    FirstSymbol = CalculateSymbol(
                    new Chart3DEventLocation(pageUpX, pageUpY, 0), "UpArrow",
                    new Size(this.PageButtonSize, this.PageButtonSize), string.Empty, pathOptions)
                });
            }
            else
            {
                // Horizontal layout: the leading arrow is fully opaque when Legend.AllowPaging is
                // set. Otherwise it uses the backward opacity in LTR and the forward opacity in
                // RTL.
                pathOptions.Opacity = Legend != null && Legend.AllowPaging ? 1 :
                    !IsRTL ? BackwardArrowOpacity : ForwardArrowOpacity;
                PagingOptions.Add(new LegendSymbols
                {
                    FirstSymbol = CalculateSymbol(
                    new Chart3DEventLocation(pageUpX, pageUpY, 0), "LeftArrow",
                    new Size(this.PageButtonSize, this.PageButtonSize), string.Empty, pathOptions)
                });
            }
            // The hit region adds the same offset as pagingTransform. The arrow is drawn inside
            // the translated group, but this region is in legend coordinates, so the offset makes
            // it line up with where the arrow actually appears. The region is a PageButtonSize
            // square centred on the arrow.
            PagingRegions.Add(new Rect(!IsRTL ? pageUpX + LegendBounds.Width - (2 * (PageButtonSize + padding) + padding + pageTextSize.Width) - PageButtonSize * 0.5 : pageUpX, pageUpY - PageButtonSize * 0.5, PageButtonSize, PageButtonSize));
            // The counter text starts half a button plus padding to the right of the leading
            // arrow's centre. It is lowered by a quarter of its height so the text sits visually
            // centred on the arrow row.
            textOption.X = Convert.ToString(pageUpX + PageButtonSize / 2 + padding, culture);
            textOption.Y = Convert.ToString(pageUpY + pageTextSize.Height / 4, culture);
            textOption.Id = PageNumberID ?? string.Empty;
            // RTL writes the counter as total/current so it reads correctly right to left. For
            // example, page 2 of 5 shows "5/2".
            textOption.Text = !IsRTL ? CurrentPageNumber.ToString() + "/" + TotalPageCount.ToString() : TotalPageCount.ToString() + "/" + CurrentPageNumber.ToString();

            if (this.Chart3D != null)
            {
                // Dark and high-contrast themes force a fixed text colour. Other themes use the
                // legend text style colour.
                textOption.Fill = this.Chart3D.Theme.ToString().Contains("Dark", StringComparison.OrdinalIgnoreCase) ||
                                  this.Chart3D.Theme.ToString().Contains("Contrast", StringComparison.OrdinalIgnoreCase)
                                  ? "#FFFFFF"
                                  : this.LegendTextStyle?.Color ?? string.Empty;
            }
            // The counter text is stored on the same LegendSymbols entry as both arrows, so
            // RenderPagingElements draws all three together.
            PagingOptions[0].TextOption = textOption;
            // The trailing arrow sits after the counter: text start, plus padding, plus half a
            // button, plus the measured counter width.
            pageUpX = Convert.ToDouble(textOption.X, culture) + padding + (PageButtonSize / 2) + pageTextSize.Width;
            string fillValue2 = IsRTL ? PageUpID ?? string.Empty : PageDownID ?? string.Empty;
            pathOptions = new PathOptions(fillValue2, string.Empty, string.Empty, 5, "transparent", 1, navigationColor, "", "", "", "", "", "", "Path Element");
            if (IsPaging && Legend != null && !Legend.AllowPaging && !IsVertical)
            {
                // For a horizontal paged legend where AllowPaging is off, the trailing arrow is
                // pinned one button width from the right edge. It moves further in by the title
                // width plus FivePixel when a title sits on the right.
                pageUpX = LegendBounds.X + LegendBounds.Width - PageButtonSize - (!string.IsNullOrEmpty(Legend.Title) &&
                                                                                  Legend.TitlePosition == Chart3DLegendTitlePosition.Right ? LegendTitleSize.Width + FivePixel : 0);
            }
            // Opacity mirrors the leading arrow: forward opacity in LTR and backward opacity in
            // RTL, and always 1 when Legend.AllowPaging is set.
            pathOptions.Opacity = Legend != null && !Legend.AllowPaging ? (!IsRTL ? ForwardArrowOpacity : BackwardArrowOpacity) : 1;
            if (IsVertical && Legend != null && !Legend.AllowPaging)
            {
                // In vertical layout the down arrow is centred horizontally on the bottom edge,
                // half a button up so it stays inside the box.
                pageUpX = LegendBounds.X + (LegendBounds.Width / 2);
                pageUpY = LegendBounds.Y + LegendBounds.Height - PageButtonSize / 2;
                PagingOptions[0].SecondSymbol = CalculateSymbol(
                    new Chart3DEventLocation(pageUpX, pageUpY, 0),
                    "DownArrow", new Size(this.PageButtonSize, this.PageButtonSize), string.Empty, pathOptions);
            }
            else
            {
                PagingOptions[0].SecondSymbol = CalculateSymbol(
                    new Chart3DEventLocation(pageUpX, pageUpY, 0),
                    "RightArrow", new Size(this.PageButtonSize, this.PageButtonSize), string.Empty, pathOptions);
            }
            // Same translated-coordinate correction as the first region, so PagingRegions holds
            // the leading arrow first and the trailing arrow second.
            PagingRegions.Add(new Rect(!IsRTL ? pageUpX + (
                LegendBounds.Width - (2 * (PageButtonSize + padding) + padding + pageTextSize.Width) - PageButtonSize * 0.5) : pageUpX,
                pageUpY - PageButtonSize * 0.5, PageButtonSize, PageButtonSize));
            // Area covering the page counter. Its X matches the leading arrow's region left edge
            // with pageUpX taken as X plus half a button, and it is raised by a quarter of the
            // text height to match the text baseline offset.
            PagingRect = new Rect
            {
                X = (LegendBounds.X + PageButtonSize / 2) + LegendBounds.Width -
                    (2 * (PageButtonSize + 8) + 8 + pageTextSize.Width) - PageButtonSize * 0.5,
                Y = pageUpY - PageButtonSize * 0.5 - pageTextSize.Height / 4,
                Width = pageTextSize.Width * 2.7,
                Height = pageTextSize.Height
            };
        }

        /// <summary>
        /// Generate Id for Cartesian and Circular Charts
        /// </summary>
        /// <param name="prefix">Given legend prefix</param>
        /// <param name="count">Given count</param>
        /// <param name="option">Given legend option</param>
        /// <returns>Id for Cartesian - point Index wise and Circular - custom count </returns>
        internal string GenerateId(string prefix, int count, Chart3DLegendOption option = null)
        {
            // Chart3D ids use the supplied count, for example "_g_" and 2 give "_g_2". Other base
            // controls use the option's point index instead, or just the prefix when no option is
            // given.
            return baseControl == "Chart3D" ? prefix + count : prefix + (option != null ? option.PointIndex.ToString(culture) : "");
        }
        /// <summary>
        /// Draws one symbol by its shape kind: ellipse for circles, path for paths, image for
        /// images. Any other kind, or a missing SVG renderer, draws nothing.
        /// </summary>
        private void RenderSymbol(RenderTreeBuilder builder, SymbolOptions symbolOption)
        {
            if (this.Chart3D?.SvgRenderer != null)
            {
                if (symbolOption.ShapeName == ShapeName.Circle)
                {
                    this.Chart3D.SvgRenderer.RenderEllipse(builder, symbolOption.EllipseOption);
                }
                else
                {
                    if (symbolOption.ShapeName == ShapeName.Path)
                    {
                        this.Chart3D.SvgRenderer.RenderPath(builder, symbolOption.PathOption);
                    }
                    else
                    {
                        if (symbolOption.ShapeName == ShapeName.Image)
                        {
                            this.Chart3D.SvgRenderer.RenderImage(builder, symbolOption.ImageOption);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Renders the legend, including its background, title, symbols, and paging elements.
        /// </summary>
        /// <param name="builder">The render tree builder used to construct the legend's markup.</param>
        /// <param name="svgRenderer">Provides methods for rendering SVG shapes, including rectangles, text, and images.</param>
        /// <param name="border">Defines the border style properties (color, width) for the legend's main background rectangle.</param>
        internal void RenderLegend(RenderTreeBuilder builder, SvgRendering svgRenderer, Chart3DDefaultBorder border)
        {
            // Draws the background, the title and the clip path. It leaves two groups open (the
            // clipped collection and the translated group), and the two CloseElement calls below
            // close them.
            CreateLegendElements(builder, svgRenderer, border);
            foreach (LegendSymbols legendOptions in LegendOptions.ToArray())
            {
                // One group per item. Only the item with index 0 gets tab index "0", so keyboard
                // focus enters the legend at its first item. The accessible label is the legend's
                // description when set, otherwise "Show " plus the item text. The cursor is
                // "default" when visibility toggling is off.
                svgRenderer.OpenGroupElement(
                    builder,
                    LegendID + GenerateId("_g_", legendOptions.Index) ?? string.Empty,
                    string.Empty,
                    string.Empty,
                    "pointer-events: bounding-box; cursor: " + ((Legend != null && !Legend.ToggleVisibility) ? "default" : "pointer"),
                    legendOptions.Index == 0 ? "0" : "", (!string.IsNullOrEmpty(Legend?.AccessibilityDescription)) ? Legend.AccessibilityDescription : "Show " + legendOptions.TextOption?.Text);
                // Either symbol slot may be null. A null slot is skipped rather than drawn.
                if (legendOptions.FirstSymbol != null)
                {
                    RenderSymbol(builder, legendOptions.FirstSymbol);
                }
                if (legendOptions.SecondSymbol != null)
                {
                    RenderSymbol(builder, legendOptions.SecondSymbol);
                }
                if (legendOptions.TextOption != null)
                {
                    Chart3DHelper.TextElement(builder, svgRenderer, legendOptions.TextOption);
                }
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            // Navigation is emitted after the clipped groups are closed, so the arrows and counter
            // are neither clipped nor moved by Transform.
            if (IsPaging)
            {
                RenderPagingElements(builder, svgRenderer);
            }
        }

        /// <summary>
        /// Render paging components.
        /// </summary>
        /// <param name="builder">The RenderTreeBuilder to which the SVG markup will be appended.</param>
        /// <param name="svgRenderer">SVG rendering interface. Provides methods and properties for SVG rendering operations, including canvas extensions and clip path setting.</param>
        private void RenderPagingElements(RenderTreeBuilder builder, SvgRendering svgRenderer)
        {
            // The whole navigation group is shifted by pagingTransform, which is why PagingRegions
            // add the same offset.
            svgRenderer.OpenGroupElement(builder, LegendID + "_navigation", pagingTransform, string.Empty, "cursor: pointer;");
            foreach (LegendSymbols option in PagingOptions.ToArray())
            {
                // Makes the leading arrow keyboard-focusable. The trailing arrow keeps the tab
                // index given by its path options.
                option.FirstSymbol.PathOption.TabIndex = "0";
                RenderSymbol(builder, option.FirstSymbol);
                RenderSymbol(builder, option.SecondSymbol);
                svgRenderer.RenderText(builder, option.TextOption, "true", "");
            }
            builder.CloseElement();
        }

        /// <summary>
        /// Calculates the text options for a legend item.
        /// </summary>
        /// <param name="legendOption">Specifies the legend options.</param>
        /// <param name="i">index value.</param>
        /// <param name="legendLabelColor">The text color to use.</param>
        /// <returns>Returns the text options for legend item.</returns>
        protected TextOptions CalculateText(Chart3DLegendOption legendOption, int i, string legendLabelColor)
        {
            // A null option yields empty text options instead of throwing.
            if (legendOption == null)
            {
                return new TextOptions();
            }
            // Hidden items get the fixed "#D3D3D3" colour. Visible items resolve their own text
            // colour against the supplied label colour, and an empty result later falls back to
            // "black".
            string textColorCode = legendOption.Visible ? Chart3DHelper.FindThemeColor(legendOption.TextStyle.Color, legendLabelColor) : "#D3D3D3";
            // Only RTL needs the text width. When the text contains "..." its width is measured
            // again from the text itself; otherwise the stored TextSize width is used.
            double spaceWidth = !IsRTL ? 0 :
                !legendOption.Text.Contains("...", StringComparison.InvariantCulture) ? legendOption.TextSize.Width :
                Chart3DHelper.MeasureText(legendOption.Text, legendOption.TextStyle.GetChartFontOptions(this.Chart3D?.Chart3DThemeStyle)).Width;
            // Text X relative to the symbol centre. When IsInverse, it is half a shape width
            // before the symbol. In RTL it is moved left by the text width, half a shape and
            // ShapePadding. In LTR it starts half a shape plus ShapePadding after the symbol. For
            // example, X 100, ShapeWidth 10 and ShapePadding 8 give 113.
            string x = IsInverse ? Convert.ToString(legendOption.Location.X - (Legend?.ShapeWidth ?? default(double)) / 2, culture) :
                                  IsRTL ? Convert.ToString(legendOption.Location.X - (spaceWidth + (Legend?.ShapeWidth ?? default(double)) / 2 + Legend?.ShapePadding), culture) :
                                  Convert.ToString(legendOption.Location.X + (Legend?.ShapeWidth ?? default(double)) / 2 + Legend?.ShapePadding, culture);
            // Y is lowered by a quarter of MaxItemHeight so the baseline sits near the symbol
            // centre. For example, MaxItemHeight 20 adds 5. The empty anchor in LTR leaves the SVG
            // default start anchoring.
            TextOptions textOption = new TextOptions
            {
                Id = LegendID + GenerateId("_text_", i, legendOption),
                Text = legendOption.Text,
                X = x ?? string.Empty,
                Y = Convert.ToString(legendOption.Location.Y + (MaxItemHeight / 4), culture),
                Fill = !string.IsNullOrEmpty(textColorCode) ? textColorCode : "black",
                FontFamily = legendOption.TextStyle.GetFontFamily(this.Chart3D?.Chart3DThemeStyle),
                FontSize = legendOption.TextStyle.GetFontSize(this.Chart3D?.Chart3DThemeStyle),
                FontStyle = legendOption.TextStyle.FontStyle,
                FontWeight = legendOption.TextStyle.GetFontWeight(this.Chart3D?.Chart3DThemeStyle),
                TextAnchor = Chart3D != null && !Chart3D.SyncfusionService.options.EnableRtl ? string.Empty : "end",
                TextCollection = legendOption.TextCollection,
                Font = legendOption.TextStyle.GetChartFontOptions(this.Chart3D?.Chart3DThemeStyle),
                TabIndex = "-1"
            };
            return textOption;
        }

        /// <summary>
        /// Creates legend element for the chart and renders it in chart.
        /// </summary>
        /// <param name="builder">The RenderTreeBuilder to which the SVG markup will be appended.</param>
        /// <param name="svgRenderer">SVG rendering interface. Provides methods and properties for SVG rendering operations, including canvas extensions and clip path setting.</param>
        /// <param name="legendBorder">Specifies border for legend.</param>
        private void CreateLegendElements(RenderTreeBuilder builder, SvgRendering svgRenderer, Chart3DDefaultBorder legendBorder)
        {
            // Ids derive from LegendID, and the clip path is referenced by url(#id) further down,
            // so the id must match.
            string clipPathID = LegendID + "_clipPath";
            string legendElementID = LegendID + "_element";
            double x = LegendBounds.X;
            double y = LegendBounds.Y;
            double width = LegendBounds.Width;
            double height = LegendBounds.Height;
            double borderWidth = legendBorder?.Width ?? 1d;
            string borderColor = legendBorder?.Color;
            // One RectOptions object draws the background and is then reused for the clip
            // rectangle. The clip rectangle therefore inherits X and, unless paging changes it,
            // the full height.
            RectOptions option = new RectOptions(legendElementID, x, y, width, height, borderWidth, borderColor, Legend?.Background ?? string.Empty, 0, 0, Legend?.Opacity ?? 1d, string.Empty, "pointer-events: none; cursor: " + ((Legend != null && Legend.ToggleVisibility) ? "default" : "pointer"));
            if (svgRenderer != null)
            {
                svgRenderer.RenderRect(builder, option);
            }
            if (Legend != null && !string.IsNullOrEmpty(Legend.Title))
            {
                RenderLegendTitle(builder);
            }
            SvgRendering.OpenClipPath(builder, clipPathID);
            // A top title sits inside the box, so the clip window starts below it.
            option.Y += IsTop ? LegendTitleSize.Height : 0;
            option.Id = clipPathID + "_rect";
            option.Width = LegendBounds.Width;
            if (IsPaging)
            {
                // With paging, the clip height equals the ClipPathHeight formula, so only the rows
                // of the current page are visible and the rest are clipped away.
                option.Height = (Math.Max(1, RowCountPerPage - 1)) * (MaxItemHeight + (Legend?.Padding ?? default(double)));
            }
            if (svgRenderer != null)
            {
                svgRenderer.RenderRect(builder, option);
                // Closes the clip path before the item groups open, so the clip rectangle is not
                // part of the visible content.
                builder.CloseElement();
                svgRenderer.OpenGroupElement(builder, LegendID + "_collections", string.Empty, "url(#" + clipPathID + ")");
                // The translate group carries Transform, which shifts the item rows to show the
                // current page inside the fixed clip window.
                svgRenderer.OpenGroupElement(builder, LegendTranslateID ?? string.Empty, Transform);
            }
        }

        /// <summary>
        /// Calculates the legend options for a legend item.
        /// </summary>
        /// <param name="legendOption">Specifies the legend option for which the symbols are to be calculated.</param>
        /// <param name="i">index value.</param>
        /// <returns>Returns the legend options for the legend item.</returns>
        internal List<SymbolOptions> CalculateLegendOptions(Chart3DLegendOption legendOption, int i)
        {
            SymbolOptions symbolForLineSeries = null;
            SymbolOptions currentSymbol = null;
            string borderColor = string.Empty;
            string legendType = string.Empty;
            // Hidden items use the same fixed grey as their text.
            string fillColor = legendOption.Visible ? legendOption.Fill.ToString() : "#D3D3D3";
            // SeriesType shapes take the series type name as the shape. Any other shape uses its
            // enum name.
            legendType = legendOption.Shape == LegendShape.SeriesType ? legendOption.Type : (Convert.ToString(legendOption.Shape) ?? string.Empty);
            // A series type counts as a line when its name contains "line" but not "area",
            // compared case-insensitively. Line types draw the symbol with the series stroke
            // width; all others use width 1.
            bool isLineType = legendOption.Shape == LegendShape.SeriesType
                 && legendOption.Type.ToString(culture).ToLower(culture).Contains("line", StringComparison.InvariantCulture)
                 && !legendOption.Type.ToString(culture).ToLower(culture).Contains("area", StringComparison.InvariantCulture);
            bool borderNone = false;
            double borderWidth = isLineType ? legendOption.SeriesWidth : 1d;
            string borderDashArray = string.Empty;
            if (borderNone)
            {
                borderColor = !string.IsNullOrEmpty(legendOption.SeriesBorderColor) ? legendOption.SeriesBorderColor : fillColor;
                borderWidth = !double.IsNaN(legendOption.SeriesBorderWidth) ? legendOption.SeriesBorderWidth : 1;
            }
            Chart3DEventLocation location = new Chart3DEventLocation(0, 0, 0);
            // When IsInverse, the symbol is placed after the text: text width plus ShapePadding to
            // the right of the item location.
            location.X = IsInverse ?
                 legendOption.Location.X + legendOption.TextSize.Width + (Legend?.ShapePadding ?? default(double)) : legendOption.Location.X;
            location.Y = legendOption.Location.Y;
            PathOptions pathOption = new PathOptions(LegendID + GenerateId("_shape_", i, legendOption), string.Empty, borderDashArray, borderWidth, fillColor, 1, borderNone == true ? borderColor : fillColor, "", "", "", "", "", "", "Path Element");
            currentSymbol = CalculateSymbol(location, legendType, new Size(Legend?.ShapeWidth ?? default(double), Legend?.ShapeHeight ?? default(double)), string.Empty, pathOption);
            // The second slot stays null here, and RenderLegend skips null symbols.
            return new List<SymbolOptions> { currentSymbol, symbolForLineSeries };
        }

        /// <summary>
        /// Used to find the index of the first position which will be visible of the legend in the chart.
        /// </summary>
        /// <returns>Returns the index of first visible position.</returns>
        private int FindFirstLegendPosition()
        {
            // Returns the index of the first item that is rendered and has text. For example, with
            // items [hidden, empty text, visible] it returns 2, and it returns Count when none
            // qualify.
            int position = 0;
            foreach (Chart3DLegendOption option in LegendCollection.ToArray())
            {
                if (option.Render && !string.IsNullOrEmpty(option.Text))
                {
                    break;
                }
                position++;
            }
            return position;
        }

        /// <summary>
        /// Calculates the size and positioning bounds of the legend component based on the given container and chart context.
        /// </summary>
        /// <param name="rect">The layout rectangle representing the available region for the legend.</param>
        /// <param name="availableSize">The total size available for rendering the legend.</param>
        /// <param name="chartMargin">Margin values around the chart area.</param>
        /// <param name="baseComponent">The name of the base component for generating IDs or references.</param>
        /// <param name="seriesType">The type of series using the legend.</param>
        internal void CalculateLegendBounds(Rect rect, Size availableSize, Chart3DDefaultMargin chartMargin, string baseComponent, string seriesType)
        {
            // The base control name decides how GenerateId builds ids and whether the page count
            // survives placement.
            baseControl = baseComponent;
            // Every legend element id derives from ChartId. For example, ChartId "c1" gives
            // "c1_chart_legend_pageup" for the page-up arrow.
            LegendID = ChartId + "_chart_legend";
            PageUpID = LegendID + "_pageup";
            PageDownID = LegendID + "_pagedown";
            PageNumberID = LegendID + "_pagenumber";
            LegendTranslateID = LegendID + "_translate_g";
            GetPosition();
            LegendBounds = new Rect
            {
                X = rect.X,
                Y = rect.Y,
                Width = 0,
                Height = 0
            };
            // Default size for the cross dimension when the user sets none: "40%" for
            // "BulletChart", "20%" otherwise, passed as text to the size parser.
            string initialValue = baseControl == "BulletChart" ? "40%" : "20%";
            IsVertical = Position == LegendPosition.Left || Position == LegendPosition.Right;
            // An ItemPadding of zero means not set. It then defaults to 20 for horizontal legends
            // and to the legend padding (or 20) for vertical ones.
            ItemPadding = Legend == null || Legend.ItemPadding == 0d ? (!IsVertical ? 20 : Legend?.Padding ?? 20) : Legend.ItemPadding;
            if (IsVertical)
            {
                // Vertical legends take their height from the legend's Height setting against the
                // available height, less the top margin. When that margin is NaN, a fallback of 5
                // (device mode) or 10 is used instead.
                LegendBounds.Height = DataVizCommonHelper.StringToNumber(Legend?.Height ?? string.Empty, availableSize.Height - (rect.Y - (!double.IsNaN(chartMargin.Top) ? chartMargin.Top : (SyncfusionService != null && SyncfusionService.IsDeviceMode ? 5 : 10))));
                // A NaN result falls back to the chart rectangle's height.
                LegendBounds.Height = !double.IsNaN(LegendBounds.Height) ? LegendBounds.Height : rect.Height;
                LegendBounds.Width = DataVizCommonHelper.StringToNumber(Legend != null && !string.IsNullOrEmpty(Legend.Width) ? Legend.Width : initialValue, availableSize.Width);
            }
            else
            {
                LegendBounds.Width = DataVizCommonHelper.StringToNumber(Legend?.Width ?? string.Empty, availableSize.Width);
                // Same NaN fallback for horizontal legends, using the rectangle's width.
                LegendBounds.Width = !double.IsNaN(LegendBounds.Width) ? LegendBounds.Width : rect.Width;
                LegendBounds.Height = DataVizCommonHelper.StringToNumber(!string.IsNullOrEmpty(Legend?.Height) ? Legend.Height : initialValue, availableSize.Height);
            }
            // Hands the provisional bounds to the legend implementation so it can measure its
            // content.
            BaseLegendRef?.Chart3DGetLegendBounds(availableSize, rect, null);
        }

        /// <summary>
        /// Resolves the legend position, falling back to the top when it is automatic.
        /// </summary>
        private void GetPosition()
        {
            // Auto resolves to Top. Every other position is kept as set.
            Position = Position != LegendPosition.Auto ? Position : LegendPosition.Top;
        }

        /// <summary>
        /// Calculates and positions the legend based on layout margins and borders around the chart area.
        /// </summary>
        /// <param name="rect">The layout rectangle defining the drawable chart area.</param>
        /// <param name="availableSize">The total size available for rendering the chart.</param>
        /// <param name="legendMargin">Margin settings specific to the legend.</param>
        /// <param name="chartMargin">Margin settings for the chart area.</param>
        /// <param name="legendBorder">Border styling applied around the legend.</param>
        /// <param name="location">Default Position of the rendering area.</param>
        internal void GetLocation(Rect rect, Size availableSize, Chart3DDefaultMargin legendMargin, Chart3DDefaultMargin chartMargin, Chart3DDefaultBorder legendBorder, Chart3DDefaultLocation location)
        {
            // The reserved space includes the border and both margins. For example, height 40,
            // border 1 and top/bottom margins of 10 give 61.
            double borderWidth = legendBorder.Width;
            double legendHeight = LegendBounds.Height + borderWidth + legendMargin.Top + legendMargin.Bottom;
            double legendWidth = LegendBounds.Width + borderWidth + legendMargin.Left + legendMargin.Right;
            if (Position == LegendPosition.Bottom)
            {
                LegendBounds.X = AlignLegend(LegendBounds.X, availableSize.Width, LegendBounds.Width, (Legend?.Alignment ?? Alignment.Center));
                // Bottom legends are aligned horizontally across the full available width, then
                // placed so their margin box ends at the rectangle's bottom. That height is then
                // taken off the bottom of the chart rectangle.
                LegendBounds.Y = rect.Y + (rect.Height - legendHeight) + borderWidth + legendMargin.Top;
                Chart3DHelper.SubtractThickness(rect, new Thickness(0.0, 0.0, 0.0, legendHeight));
            }
            else if (Position == LegendPosition.Top)
            {
                LegendBounds.X = AlignLegend(LegendBounds.X, availableSize.Width, LegendBounds.Width, (Legend?.Alignment ?? Alignment.Center));
                // Top legends sit at the rectangle's top, offset by half the border and the top
                // margin. That height is taken off the top of the rectangle.
                LegendBounds.Y = rect.Y + (borderWidth / 2) + legendMargin.Top;
                Chart3DHelper.SubtractThickness(rect, new Thickness(0.0, 0.0, legendHeight, 0.0));
            }
            else if (Position == LegendPosition.Right)
            {
                LegendBounds.X = rect.X + (rect.Width - LegendBounds.Width) - legendMargin.Right;
                // Right legends hug the right edge inside the margin. They are aligned vertically
                // within the height that remains below rect.Y, less the bottom margin (5 or 10
                // when NaN), and their width is taken off the right.
                LegendBounds.Y = rect.Y + AlignLegend(0, (availableSize.Height - (rect.Y + ((!double.IsNaN(chartMargin.Bottom)) ? chartMargin.Bottom : (SyncfusionService != null && SyncfusionService.IsDeviceMode ? 5 : 10)))), LegendBounds.Height, (Legend?.Alignment ?? Alignment.Center));
                Chart3DHelper.SubtractThickness(rect, new Thickness(0.0, legendWidth, 0.0, 0.0));
            }
            else if (Position == LegendPosition.Left)
            {
                // Left legends keep their provisional X plus the left margin and take their width
                // off the left side.
                LegendBounds.X = LegendBounds.X + legendMargin.Left;
                LegendBounds.Y = rect.Y + AlignLegend(0, (availableSize.Height - (rect.Y + ((!double.IsNaN(chartMargin.Bottom)) ? chartMargin.Bottom : (SyncfusionService != null && SyncfusionService.IsDeviceMode ? 5 : 10)))), LegendBounds.Height, (Legend?.Alignment ?? Alignment.Center));
                Chart3DHelper.SubtractThickness(rect, new Thickness(legendWidth, 0.0, 0.0, 0.0));
            }
            else
            {
                // Any other position uses the supplied default location and reserves no space from
                // the chart rectangle.
                LegendBounds.X = location.X;
                LegendBounds.Y = location.Y;
                Chart3DHelper.SubtractThickness(rect, new Thickness(0.0, 0.0, 0.0, 0.0));
            }
        }

        /// <summary>
        /// Calculates the legend title size.
        /// </summary>
        /// <param name="legend">Specifies legend settings.</param>
        /// <param name="legendBounds">Specifies legend bounds rect.</param>
        protected void CalculateLegendTitle(Chart3DLegendSettings legend, Rect legendBounds)
        {
            // Does nothing when the settings or bounds are null, so LegendTitleSize keeps its
            // previous value in that case.
            if (legend is null || legendBounds is null)
            {
                return;
            }
            if (!string.IsNullOrEmpty(legend.Title))
            {
                ChartFontOptions titleFont = legend.TitleStyle.GetFontOptions(this.Chart3D?.Chart3DThemeStyle);
                IsTop = legend.TitlePosition == Chart3DLegendTitlePosition.Top;
                // Trimmed titles leave room for padding on both sides.
                double padding = legend.TitleStyle.TextOverflow == TextOverflow.Trim ? 2 * legend.Padding : 0;
                if (IsTop || IsVertical)
                {
                    // Top or vertical titles are split into lines that fit the legend width, less
                    // that padding.
                    LegendTitleCollections = Chart3DHelper.GetTitle(legend.Title, titleFont, (legendBounds.Width - padding));
                }
                else
                {
                    // Side titles are trimmed to a single line within MaximumTitleWidth.
                    LegendTitleCollections = new List<string> { Chart3DHelper.TextTrim(legend.MaximumTitleWidth, legend.Title, titleFont) };
                }
                string titleText = IsTop ? legend.Title : this.LegendTitleCollections[0];
                LegendTitleSize = Chart3DHelper.MeasureText(titleText, titleFont);
                // Total title height is the height of one measured line times the line count. For
                // example, 2 lines of 15 give 30.
                LegendTitleSize.Height *= this.LegendTitleCollections.Count;
            }
            else
            {
                LegendTitleSize = new Size(0, 0);
            }
        }

        /// <summary>
        /// Calculates and renders the legend title, including position and alignment based on chart configuration.
        /// </summary>
        /// <param name="builder">The render tree builder.</param>
        protected void RenderLegendTitle(RenderTreeBuilder builder)
        {
            if (Legend != null && !string.IsNullOrEmpty(Legend.Title))
            {
                double legendPadding = Legend.Padding;
                Alignment alignment = this.Legend.TitleStyle.TextAlignment;
                // Recomputed here because Top placement also drives the Y calculation below,
                // independent of earlier layout.
                IsTop = Legend.TitlePosition == Chart3DLegendTitlePosition.Top;
                string anchor = Chart3DHelper.GetTextAnchor(alignment, Chart3D != null && Chart3D.SyncfusionService.options.EnableRtl);
                double titleLocationX = Chart3DHelper.TitlePositionX(LegendBounds, alignment);
                anchor = IsTop || IsVertical ? anchor : Chart3D != null && Chart3D.SyncfusionService.options.EnableRtl ? "end" : "";
                // Near and Far alignments are pulled in by the legend padding. Centre alignment
                // keeps the helper's X.
                titleLocationX = alignment == Alignment.Center ? titleLocationX : alignment == Alignment.Far ? titleLocationX - legendPadding : titleLocationX + legendPadding;
                // Side titles ignore alignment. They start 5 inside the left edge, or end 5 inside
                // the right edge by subtracting the title width.
                titleLocationX = IsTop || IsVertical ? titleLocationX : LegendBounds.X + (Legend.TitlePosition == Chart3DLegendTitlePosition.Left ? 5
                    : (LegendBounds.Width - LegendTitleSize.Width - 5));
                // Side titles are centred vertically in the box, lowered by a quarter of the title
                // height to place the baseline.
                double titleY = (LegendBounds.Height / 2) + (LegendTitleSize.Height / 4);
                // Top and vertical titles put the first baseline one line height below the box
                // top. For example, a total height of 30 over 2 lines gives 15.
                double legendTitlePositionY = LegendBounds.Y + ((!IsTop && !IsVertical) ? titleY : LegendTitleSize.Height / this.LegendTitleCollections.Count);
                string x = titleLocationX.ToString(culture);
                string y = legendTitlePositionY.ToString(culture);
                string color = Legend.TitleStyle.Color ?? ThemeStyle?.LegendTitle ?? string.Empty;
                TextOptions legendTitleOptions = new TextOptions(
                    x,
                    y,
                    color,
                    Legend.TitleStyle.GetFontOptions(ThemeStyle ?? null),
                    Legend.Title,
                    anchor,
                    LegendID + "_title",
                    "",
                    "0",
                    "undefined",
                    "",
                    "text",
                    "",
                    "")
                {
                    TextCollection = LegendTitleCollections
                };
                Chart3DHelper.TextElement(builder, SvgRenderer ?? null, legendTitleOptions);
            }
        }

        /// <summary>
        /// Aligns the legend along the axis according to the legend alignment property.
        /// </summary>
        /// <param name="start">The suggested start position from where the legend will be rendered.</param>
        /// <param name="size">The total size that is available to render the legend.</param>
        /// <param name="legendSize">The size required by the legend.</param>
        /// <param name="alignment">Specifies the position at which the legend has to render.</param> 
        /// <returns>The position from where the legend has to render </returns>
        internal static double AlignLegend(double start, double size, double legendSize, Alignment alignment)
        {
            if (alignment == Alignment.Far)
            {
                // Far alignment measures back from the end. For example, size 800, legend 200 and
                // start 10 give 590.
                start = size - legendSize - start;
            }
            else if (alignment == Alignment.Center)
            {
                // Centre alignment ignores start. For example, (800 − 200) / 2 = 300. Any other
                // alignment returns start unchanged.
                start = (size - legendSize) / 2;
            }
            return start;
        }

        /// <summary>
        /// Used to set the available size for the legend.
        /// </summary>
        /// <param name="computedWidth">Computed width</param>
        /// <param name="computedHeight">Computed height</param>
        /// <param name="legendSettings">Legend settings</param>
        internal void SetBounds(double computedWidth, double computedHeight, Chart3DLegendSettings legendSettings)
        {
            // Height reserved for a top title plus a FivePixel gap. A vertical legend that pages
            // without AllowPaging also reserves a row for the up arrow.
            double titleHeight = !string.IsNullOrEmpty(Legend?.Title) && Legend.TitlePosition == Chart3DLegendTitlePosition.Top ? LegendTitleSize.Height + FivePixel : 0;
            if (IsVertical && IsPaging && Legend != null && !Legend.AllowPaging)
            {
                titleHeight += PageButtonSize + FivePixel;
            }
            // Measured content never exceeds the provisional bounds.
            computedWidth = Math.Min(computedWidth, LegendBounds.Width);
            computedHeight = Math.Min(computedHeight, LegendBounds.Height);
            // Sizes the user set explicitly are kept. Only unset dimensions shrink to the measured
            // content.
            LegendBounds.Width = !string.IsNullOrEmpty(Legend?.Width) ? LegendBounds.Width : computedWidth;
            LegendBounds.Height = !string.IsNullOrEmpty(Legend?.Height) ? LegendBounds.Height : computedHeight;
            if (IsTop && Legend?.TitleStyle.TextOverflow != TextOverflow.None)
            {
                CalculateLegendTitle(legendSettings, LegendBounds);
                // A wrapped top title measured over several lines adds its extra lines to the box
                // height. For example, 3 lines totalling 45 add 45 − 15 = 30.
                LegendBounds.Height += Legend?.TitleStyle.TextOverflow == TextOverflow.Wrap && this.LegendTitleCollections.Count > 1 ?
                    LegendTitleSize.Height - (LegendTitleSize.Height / this.LegendTitleCollections.Count) : 0;
            }
            // Rows per page, rounded up and at least 1. For example, height 100, padding 8, no
            // title and MaxItemHeight 20 give ceil(92 / 28) = 4. CalculatePagingElements and
            // CreateLegendElements derive the clip height from this value.
            RowCountPerPage = Math.Max(1, Math.Ceiling((LegendBounds.Height - (Legend?.Padding ?? 0) - titleHeight) / (MaxItemHeight + (Legend?.Padding ?? 0))));
        }
    }
}
