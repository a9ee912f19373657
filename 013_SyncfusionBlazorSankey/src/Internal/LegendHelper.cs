/*
 * Lays out a Sankey chart's colour key as drawable pieces: a square swatch path, a text label and
 * a hit region per entry, plus title text, a background rectangle and an SVG translate string for
 * the whole key. CalculateLegendRendering drives the layout from the size limits worked out by the
 * private measuring helpers, flowing entries into rows when docked top or bottom and into columns
 * when docked left or right. It records the measured box in _legendBounds, then
 * CalculateLegendTranslation places that box and reserves room for the chart. GetNodeKeysAsLegend
 * builds the entries from SankeyNodeHelper's levels and writes each chosen colour back to its
 * node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using Syncfusion.Blazor.DataVizCommon;

namespace Syncfusion.Blazor.Sankey.Internal
{
    /// <summary>
    /// Provides helper methods for rendering and managing legend bounds and templates in the Sankey Chart.
    /// </summary>
    public class LegendHelper
    {
        /// <summary>
        /// Offset of the legend box, set by CalculateLegendTranslation and read by
        /// GetLegendBoundsRectOptions; both stay 0 until a layout has run.
        /// </summary>
        private double translateX;
        private double translateY;
        /// <summary>
        /// Entries in their given order; reversal for Reverse or right-to-left only affects a local
        /// copy, so GetLegendItemByIndex and GetColorByNodeId always see this order.
        /// </summary>
        private readonly List<LegendItem> _legendItems;
        private readonly ElementSize _renderingSize;
        private readonly SankeyLegendPosition _position;
        /// <summary>
        /// Measured width and height of the key from the last CalculateLegendRendering; null before
        /// that, which makes the background rectangle zero-sized.
        /// </summary>
        private ElementSize _legendBounds;
        private SankeyLegendSettings _legendSettings;
        private SfSankey _sankeyChart;

        /// <summary>
        /// A null item list becomes empty. The position is resolved once here and never changes, so
        /// _legendSettings and _renderingSize must be assigned before DetermineLegendPosition runs.
        /// </summary>
        public LegendHelper(List<LegendItem> legendItems, ElementSize renderingSize, SankeyLegendSettings legendSettings, SfSankey sankeyChart)
        {
            _legendItems = legendItems ?? new List<LegendItem>();
            _renderingSize = renderingSize;
            _legendSettings = legendSettings;
            _position = DetermineLegendPosition();
            _sankeyChart = sankeyChart;
        }

        /// <summary>
        /// Determines the final legend position with auto-detection support.
        /// </summary>
        public SankeyLegendPosition DetermineLegendPosition()
        {
            if (_legendSettings.Position == SankeyLegendPosition.Auto)
            {
                // Auto docks the key on the left for short areas and below otherwise: a height of
                // 300 gives Left, 350 or more gives Bottom.
                return _renderingSize.Height < 350 ? SankeyLegendPosition.Left : SankeyLegendPosition.Bottom;
            }
            else
            {
                return _legendSettings.Position;
            }
        }

        /// <summary>
        /// Calculates the positions, colors, and text for legend items, including bounds.
        /// </summary>
        public (List<PathOptions> ShapeOptions, List<TextOptions> TextOptions, string Translate, List<LegendRegion> legendRegions, TextOptions TitleOption) CalculateLegendRendering()
        {
            List<PathOptions> shapeOptionsCollection = new List<PathOptions>();
            List<TextOptions> textOptionsCollection = new List<TextOptions>();
            List<LegendRegion> legendRegions = new List<LegendRegion>();
            List<LegendItem> legendItems = _legendItems;
            // Reverse and right-to-left both flip display order; having both set still reverses
            // only once.
            if (_legendSettings.Reverse || _sankeyChart.IsRTL())
            {
                legendItems = _legendItems.AsEnumerable().Reverse().ToList();
            }

            double maxWidth = CalculateMaxWidth();
            double maxHeight = CalculateMaxHeight();
            // True means entries flow in rows (Top or Bottom); false means they stack in columns.
            bool hasWidth = _position == SankeyLegendPosition.Top || _position == SankeyLegendPosition.Bottom;

            // A missing margin is replaced with a default instance and stored back on the
            // settings, so later reads see it too.
            _legendSettings.Margin ??= new SankeyLegendMargin();
            SankeyLegendMargin margin = _legendSettings.Margin;
            double titleHeight = CalculateTitleHeight();
            // The first entry starts inside margin, padding and border; y also skips the title
            // band.
            double x = margin.Left + _legendSettings.Padding + _legendSettings.BorderWidth;
            double y = margin.Top + _legendSettings.Padding + titleHeight + _legendSettings.BorderWidth;
            double rowHeight = CalculateRowHeight();

            // track actual content bounds instead of pre-calculated size
            double maxX = margin.Left + _legendSettings.Padding + _legendSettings.BorderWidth * 2;
            double maxY = margin.Top + _legendSettings.Padding + titleHeight + _legendSettings.BorderWidth * 2;

            // Room left for entries once margins, padding and borders on both sides, and for
            // height the title band, are taken off the maximum.
            double availableWidth = maxWidth - (margin.Left + margin.Right + _legendSettings.Padding * 2 + _legendSettings.BorderWidth * 2);
            double availableHeight = maxHeight - (margin.Top + margin.Bottom + _legendSettings.Padding * 2 + _legendSettings.BorderWidth * 2) - titleHeight;
            int itemsRendered = 0;
            for (int i = 0; i < legendItems.Count; i++)
            {
                LegendItem item = legendItems[i];
                (double width, double height) = CalculateItemDimensions(item);

                if (hasWidth)
                {
                    // Row flow: an entry that would pass the right edge starts a new row back at
                    // the left padding.
                    if (x + width > availableWidth + margin.Left + _legendSettings.Padding)
                    {
                        // A new row is only opened if one more full row still fits: with rowHeight
                        // 30 the test is y plus 60 against the available height plus the top
                        // offsets. Otherwise the loop stops and this and every later entry are
                        // left out of the key.
                        if (y + rowHeight * 2 > availableHeight + margin.Top + _legendSettings.Padding + titleHeight)
                        {
                            break;
                        }
                        x = margin.Left + _legendSettings.Padding;
                        y += rowHeight;
                        // maxY grows by one row per wrap, which is how the key's height follows
                        // the number of rows.
                        maxY += rowHeight;
                    }
                    // update maxY to track vertical expansion within current row
                    maxY = Math.Max(maxY, margin.Top + titleHeight + rowHeight);
                }
                else
                {
                    // Column flow: when the next entry would pass the bottom, a new column starts
                    // at the top; if that column would pass the right edge, the loop stops and the
                    // remaining entries are dropped.
                    if (y + rowHeight > availableHeight + margin.Top + _legendSettings.Padding + titleHeight)
                    {
                        if (x + maxX + width > availableWidth + margin.Left + _legendSettings.Padding)
                        {
                            break;
                        }
                        y = margin.Top + _legendSettings.Padding + titleHeight;
                        // Shifts x right by maxX less the left offsets plus ItemPadding, then
                        // restarts maxX from the new x.
                        x += maxX - (margin.Left + _legendSettings.Padding) + _legendSettings.ItemPadding;
                        maxX = x;
                        // update maxY whenever we reset to top of column
                        maxY = Math.Max(maxY, y + rowHeight);
                    }
                }
                // Position shape based on inverted state: left for normal, right for inverted
                bool effectiveInverted = _sankeyChart.IsRTL() || _legendSettings.IsInversed;
                double shapeX = x + (!effectiveInverted ? 0 : width - _legendSettings.ShapeWidth);
                // Centres the swatch in the row less its padding: rowHeight 30 and Padding 8 put
                // the centre 7 below y, and a ShapeHeight of 10 then puts its top 2 below y.
                double centerY = y + (rowHeight - _legendSettings.Padding * 2) / 2;
                double shapeY = centerY - _legendSettings.ShapeHeight / 2;
                // Position text at the opposite end based on inverted state
                double textX = x + (effectiveInverted ? 0 : _legendSettings.ShapeWidth + _legendSettings.ShapePadding);

                // Shape ids use the index in display order, so when reversed legend_shape_0
                // belongs to the last original entry.
                shapeOptionsCollection.Add(GenerateShapePath(shapeX, shapeY, item.Color, i));
                textOptionsCollection.Add(GenerateTextOptions(item, textX, y, (width, height)));
                // The hit region spans the entry's width and the full row height, keyed by NodeId
                // rather than the displayed Name.
                legendRegions.Add(GenerateLegendRegion(item, x, y, (width, height), rowHeight));

                if (hasWidth)
                {
                    // Rows advance right by the entry width plus ItemPadding; columns advance down
                    // one row.
                    x += width + _legendSettings.ItemPadding;
                    maxX = Math.Max(maxX, x); // track horizontal expansion
                }
                else
                {
                    y += rowHeight;
                    // In columns, maxX keeps the widest entry plus both margins and twice the
                    // padding, and maxY the lowest bottom reached.
                    maxX = Math.Max(maxX, width + margin.Left + margin.Right + _legendSettings.Padding * 2);
                    maxY = Math.Max(maxY, y);
                }
                itemsRendered++;
            }

            // Closes the box on the right and bottom edges.
            maxX += margin.Right + _legendSettings.Padding;
            maxY += margin.Bottom;

            // Floors the height at one row plus title and vertical margins, so a key with no
            // entries still has one row of height.
            maxY = Math.Max(maxY, margin.Top + margin.Bottom + titleHeight + rowHeight);

            // The title wrap, the translation and the background rectangle all use this size.
            _legendBounds = new ElementSize(maxX, maxY);
            TextOptions titleOption = CalculateTitleTextOption(_legendBounds);
            // Must run after _legendBounds is set: it places the box and reduces the rendering
            // size so the chart fits in what remains.
            string translation = CalculateLegendTranslation(_renderingSize, _legendBounds, margin);
            return (shapeOptionsCollection, textOptionsCollection, translation, legendRegions, titleOption);
        }

        /// <summary>
        /// Height of the title band: the measured title height plus one Padding, or 0 with no
        /// title. The style falls back from TitleStyle to the theme's legend title style, then to a
        /// default style.
        /// </summary>
        private double CalculateTitleHeight()
        {
            if (string.IsNullOrEmpty(_legendSettings.Title)) return 0;

            ISankeyThemeTextStyle titleTextStyle = _legendSettings.TitleStyle?.GetTextStyle() ?? _sankeyChart.ThemeService?.GetLegendTitleTextStyle;

            var (width, height) = SankeyHelper.MeasureText(_legendSettings.Title, titleTextStyle ?? new SankeyThemeTextStyle());
            return height + _legendSettings.Padding;
        }

        /// <summary>
        /// Calculates the maximum width available for the legend.
        /// </summary>
        private double CalculateMaxWidth()
        {
            // The same Top or Bottom test as in the layout; it picks which dimension defaults to
            // the whole area.
            bool hasWidth = _position == SankeyLegendPosition.Top || _position == SankeyLegendPosition.Bottom;

            // Calculate maxWidth based on Width property or rendering size
            if (!string.IsNullOrWhiteSpace(_legendSettings.Width))
            {
                string widthStr = _legendSettings.Width;
                // Only px and % values are read, parsed with invariant culture: "120px" gives 120,
                // "50%" of an 800-wide area gives 400. Any other form, including a bare number,
                // falls through to the default, and a suffixed value with a non-numeric body makes
                // double.Parse throw.
                if (widthStr.EndsWith("px", StringComparison.InvariantCulture))
                {
                    return double.Parse(widthStr.TrimEnd('p', 'x'), CultureInfo.InvariantCulture);
                }
                if (widthStr.EndsWith('%'))
                {
                    double widthPercent = double.Parse(widthStr.TrimEnd('%'), CultureInfo.InvariantCulture) / 100;
                    return _renderingSize.Width * widthPercent;
                }
            }

            // Default: full width for rows; for columns 30% of the width capped at 200, so 800
            // gives 200 and 500 gives 150.
            return hasWidth ? _renderingSize.Width : Math.Min(_renderingSize.Width * 0.3, 200);
        }

        /// <summary>
        /// Calculates the maximum height available for the legend.
        /// </summary>
        private double CalculateMaxHeight()
        {
            bool hasWidth = _position == SankeyLegendPosition.Top || _position == SankeyLegendPosition.Bottom;

            // Calculate maxHeight based on Height property or rendering size
            if (!string.IsNullOrWhiteSpace(_legendSettings.Height))
            {
                // Same px and % parsing as the width.
                string heightStr = _legendSettings.Height;
                if (heightStr.EndsWith("px", StringComparison.InvariantCulture))
                {
                    return double.Parse(heightStr.TrimEnd('p', 'x'), CultureInfo.InvariantCulture);
                }
                if (heightStr.EndsWith('%'))
                {
                    double heightPercent = double.Parse(heightStr.TrimEnd('%'), CultureInfo.InvariantCulture) / 100;
                    return _renderingSize.Height * heightPercent;
                }
            }

            // Default: full height for columns; for rows 30% of the height capped at 100, so 500
            // gives 100 and 250 gives 75.
            return hasWidth ? Math.Min(_renderingSize.Height * 0.3, 100) : _renderingSize.Height;
        }

        /// <summary>
        /// Every row shares one height, measured from a fixed sample string in the legend text
        /// style, so an entry's own label height never changes its row. ShapeHeight 10, text height
        /// 14 and Padding 8 give 30.
        /// </summary>
        private double CalculateRowHeight()
        {
            ISankeyThemeTextStyle textStyle = _legendSettings.TextStyle?.GetTextStyle()
                                              ?? _sankeyChart.ThemeService?.GetLegendTextStyle;

            var (_, textHeight) = SankeyHelper.MeasureText("Sample", textStyle ?? new SankeyThemeTextStyle());
            return Math.Max(_legendSettings.ShapeHeight, textHeight) + _legendSettings.Padding * 2;
        }

        /// <summary>
        /// Entry width is swatch width plus swatch gap plus label width; height is the taller of
        /// swatch and label.
        /// </summary>
        private (double width, double height) CalculateItemDimensions(LegendItem item)
        {
            ISankeyThemeTextStyle textStyle = _legendSettings.TextStyle?.GetTextStyle()
                                              ?? _sankeyChart.ThemeService?.GetLegendTextStyle;

            var (textWidth, textHeight) = SankeyHelper.MeasureText(item.Name, textStyle ?? new SankeyThemeTextStyle());
            double width = _legendSettings.ShapeWidth + _legendSettings.ShapePadding + textWidth;
            double height = Math.Max(_legendSettings.ShapeHeight, textHeight);
            return (width, height);
        }

        /// <summary>
        /// Generates a square shape path for a legend item.
        /// </summary>
        private PathOptions GenerateShapePath(double x, double y, string color, int index)
        {
            // The swatch is a square whose side is ShapeWidth.
            return GenerateShapePath(x, y, _legendSettings.ShapeWidth, color, index);
        }

        /// <summary>
        /// Generates text options for a legend item.
        /// </summary>
        private TextOptions GenerateTextOptions(LegendItem item, double x, double y, (double width, double height) itemDimensions)
        {
            ISankeyThemeTextStyle textStyle = _legendSettings.TextStyle?.GetTextStyle()
                                              ?? _sankeyChart.ThemeService?.GetLegendTextStyle;
            // The label baseline sits three quarters of the entry height below the row top.
            return new TextOptions
            {
                Text = item.Name,
                X = x.ToString(CultureInfo.InvariantCulture),
                Y = (y + itemDimensions.height * 0.75).ToString(CultureInfo.InvariantCulture),
                FontSize = textStyle?.FontSize ?? string.Empty,
                FontFamily = textStyle?.FontFamily ?? string.Empty,
                FontWeight = textStyle?.FontWeight ?? string.Empty,
                FontStyle = textStyle?.FontStyle ?? string.Empty,
                Fill = textStyle?.FontColor ?? string.Empty,
                DominantBaseline = "middle",
                TextAnchor = "start",
                AccessibilityText = $"Highlight {item.Name}"
            };
        }

        /// <summary>
        /// Generates a legend region for a legend item.
        /// </summary>
        private static LegendRegion GenerateLegendRegion(LegendItem item, double x, double y, (double width, double height) itemDimensions, double rowHeight)
        {
            return new LegendRegion
            {
                ItemName = item.NodeId,
                X = x,
                Y = y,
                Width = itemDimensions.width,
                Height = rowHeight
            };
        }

        /// <summary>
        /// Background rectangle at the last translation; read before CalculateLegendRendering it is
        /// a zero-sized box at the origin.
        /// </summary>
        public RectOptions GetLegendBoundsRectOptions => new RectOptions()
        {
            Id = $"{_sankeyChart.ID}_legend_background_rect",
            X = translateX,
            Y = translateY,
            Width = _legendBounds?.Width ?? 0,
            Height = _legendBounds?.Height ?? 0,
            Fill = _legendSettings.Background,
            Stroke = _legendSettings.BorderColor,
            StrokeWidth = _legendSettings.BorderWidth,
            Opacity = _legendSettings.Opacity
        };

        /// <summary>
        /// Builds a closed square path clockwise from the top-left corner, with fill and stroke
        /// both in the entry colour; numbers use invariant culture so a comma decimal separator
        /// cannot break the path.
        /// </summary>
        private static PathOptions GenerateShapePath(double x, double y, double size, string color, int index)
        {
            double right = x + size;
            double bottom = y + size;
            
            string directionPath = $"M {x.ToString(CultureInfo.InvariantCulture)},{y.ToString(CultureInfo.InvariantCulture)} L {right.ToString(CultureInfo.InvariantCulture)},{y.ToString(CultureInfo.InvariantCulture)} L {right.ToString(CultureInfo.InvariantCulture)},{bottom.ToString(CultureInfo.InvariantCulture)} L {x.ToString(CultureInfo.InvariantCulture)},{bottom.ToString(CultureInfo.InvariantCulture)} Z";
            return new PathOptions()
            {
                Id = $"legend_shape_{index}",
                Direction = directionPath,
                Stroke = color,
                StrokeWidth = 1,
                Fill = color
            };
        }

        private string CalculateLegendTranslation(ElementSize renderingSize, ElementSize legendBounds, SankeyLegendMargin margin)
        {
            // Offsets are reset on each call, so a position with no case below leaves the box at
            // the origin and reserves no room.
            translateX = translateY = 0;
            // Border width is added to each margin both when placing the box and when reserving
            // room.
            double marginLeft = margin.Left + _legendSettings.BorderWidth;
            double marginRight = margin.Right + _legendSettings.BorderWidth;
            double marginBottom = margin.Bottom + _legendSettings.BorderWidth;
            double marginTop = margin.Top + _legendSettings.BorderWidth;

            switch (_position)
            {
                case SankeyLegendPosition.Top:
                    // Top and Bottom centre the box horizontally. Top puts it just under the top
                    // margin and takes its height plus both margins off the chart height.
                    translateX = (renderingSize.Width - legendBounds.Width) / 2;
                    translateY = marginTop;
                    renderingSize.ReduceHeight(legendBounds.Height + marginBottom + marginTop);
                    break;
                case SankeyLegendPosition.Bottom:
                    translateX = (renderingSize.Width - legendBounds.Width) / 2;
                    // Bottom puts the box's lower edge one bottom margin above the end of the
                    // area, measured from renderingSize.Y, and reserves the same height.
                    translateY = renderingSize.Y + renderingSize.Height - (legendBounds.Height + marginBottom);
                    renderingSize.ReduceDimensions(0, legendBounds.Height + marginBottom + marginTop);
                    break;
                case SankeyLegendPosition.Left:
                    // Left and Right centre the box vertically and take its width plus both
                    // margins off the chart width.
                    translateX = renderingSize.X + marginLeft;
                    translateY = (renderingSize.Height - legendBounds.Height) / 2;
                    renderingSize.ReduceWidth(legendBounds.Width + marginLeft + marginRight);
                    break;
                case SankeyLegendPosition.Right:
                    // Right puts the box's left edge at the area's right end, less the box width
                    // and the right margin.
                    translateX = renderingSize.X + renderingSize.Width - legendBounds.Width - marginRight;
                    translateY = (renderingSize.Height - legendBounds.Height) / 2;
                    renderingSize.ReduceDimensions(legendBounds.Width + marginLeft + marginRight, 0);
                    break;

            }
            // Returned as an SVG transform for the legend group, which is why title and entry
            // coordinates are relative to the box.
            return $"translate({translateX.ToString(CultureInfo.InvariantCulture)}, {translateY.ToString(CultureInfo.InvariantCulture)})";
        }

        private TextOptions CalculateTitleTextOption(ElementSize legendBounds)
        {
            // Returns null when there is no title or wrapping yields no line. Only the first
            // wrapped line is drawn, so a long title is cut to the key's width. It is centred at
            // half the box width, with its baseline three quarters of its height below the top
            // padding.
            if (string.IsNullOrEmpty(_legendSettings.Title)) return null;
            ISankeyThemeTextStyle titleTextStyle = _legendSettings.TitleStyle?.GetTextStyle() ?? _sankeyChart.ThemeService?.GetLegendTitleTextStyle;


            (double width, double height) = SankeyHelper.MeasureText(_legendSettings.Title, titleTextStyle ?? new SankeyThemeTextStyle());
            List<string> truncatedLines = SankeyHelper.WrapText(_legendSettings.Title, legendBounds.Width, titleTextStyle ?? new SankeyThemeTextStyle());
            if (truncatedLines.Count == 0)
            {
                return null;
            }

            return new TextOptions
            {
                Id = $"{_sankeyChart.ID}_legend_title",
                Text = truncatedLines[0],
                X = (legendBounds.Width / 2).ToString(CultureInfo.InvariantCulture),
                Y = (_legendSettings.Padding + height * 0.75).ToString(CultureInfo.InvariantCulture),
                FontSize = titleTextStyle?.FontSize ?? string.Empty,
                FontFamily = titleTextStyle?.FontFamily ?? string.Empty,
                FontWeight = titleTextStyle?.FontWeight ?? string.Empty,
                FontStyle = titleTextStyle?.FontStyle ?? string.Empty,
                Fill = titleTextStyle?.FontColor ?? string.Empty,
                TextAnchor = "middle"
            };
        }

        // Retrieves the legend item at the given index.
        internal LegendItem GetLegendItemByIndex(int index)
        {
            // Indexes the original order, not the reversed display order.
            return _legendItems[index];
        }

        /// <summary>
        /// Builds one entry per node with an id, walking the levels from CalculateNodeLevels; null
        /// or empty levels, or a null or empty palette, give an empty list.
        /// </summary>
        public static List<LegendItem> GetNodeKeysAsLegend(Dictionary<int, NodeLevel> nodeLevels, string[] paletteColors, SankeyNodeSettings node, Action<SankeyLegendRenderEventArgs> legendItemRendering = null)
        {
            var legendItems = new List<LegendItem>();

            if (nodeLevels == null || nodeLevels.Count == 0 || paletteColors == null || paletteColors.Length == 0)
            {
                return legendItems;
            }

            foreach (var level in nodeLevels.Values)
            {
                if (level?.Nodes == null) continue;
                foreach (var node1 in level.Nodes)
                {
                    if (node1 != null && !string.IsNullOrEmpty(node1.Id))
                    {
                        var nodeId = node1.Id;
                        // The palette index cycles on the count of entries kept so far: with three
                        // colours the fourth entry takes index 0. A cancelled entry is not
                        // counted, so the next entry reuses its index.
                        var colorIndex = legendItems.Count % paletteColors.Length; // Cycle through colors
                        var legendItem = new LegendItem
                        {
                            Name = nodeId,
                            NodeId = nodeId,
                            Color = !string.IsNullOrEmpty(node1.Color) ? node1.Color : (node?.Color ?? paletteColors[colorIndex])
                        };
                        if (legendItemRendering != null)
                        {
                            SankeyLegendRenderEventArgs itemRenderingArgs = new SankeyLegendRenderEventArgs()
                            {
                                Text = legendItem.Name,
                                Fill = legendItem.Color,
                                Cancel = false
                            };
                            // The callback may change text and fill or cancel. The node's colour
                            // is set to the returned fill even for a cancelled entry, so the node
                            // keeps that colour while its entry is left out.
                            legendItemRendering(itemRenderingArgs);
                            node1.Color = itemRenderingArgs.Fill;
                            if (itemRenderingArgs.Cancel) continue;
                            legendItem.Name = itemRenderingArgs.Text;
                            legendItem.Color = itemRenderingArgs.Fill;
                        }
                        else
                        {
                            // Without a callback the chosen colour is still written back to the
                            // node.
                            node1.Color = legendItem.Color;
                        }
                        legendItems.Add(legendItem);
                    }
                }
            }
            // Entries sharing a Name collapse to the first one, including names made equal by the
            // callback.
            return legendItems.GroupBy(item => item.Name).Select(group => group.First()).ToList();
        }

        internal string GetColorByNodeId(string id)
        {
            // Matches on Name, not NodeId, so an entry renamed by the callback is found under its
            // new text; returns an empty string when nothing matches.
            return _legendItems.Find(item => item.Name == id)?.Color ?? string.Empty;
        }
    }
}
