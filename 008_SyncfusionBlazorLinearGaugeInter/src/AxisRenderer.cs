/*
 * Computes, for every axis of a linear gauge, where its line, major and minor ticks, labels,
 * ranges and pointers sit, then turns those bounds into path and text options ready for drawing.
 * Render runs a fixed sequence: size, border, title and margins, container, then CalculateBound
 * fills the per-axis bound lists and RenderAxisElements reads them back to build draw options.
 * Every per-axis list is appended in axis order and later read by axis index, so entry i of
 * LineBounds, MajorTickBounds, VisibleRange, LabelBounds and the others belongs to axis i. Label
 * text passes through the gauge's axis label rendering event, which may rewrite or cancel each
 * label.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Syncfusion.Blazor.Internal;
using static Syncfusion.Blazor.LinearGauge.Internal.GaugeHelper;

namespace Syncfusion.Blazor.LinearGauge.Internal
{
    /// <summary>
    /// Represents the renderer class of axis and its elements.
    /// </summary>
    internal sealed class AxisRenderer
    {
        /// <summary>
        /// Represents a constant for a single space character.
        /// </summary>
        private const string SPACE = " ";

        /// <summary>
        /// Represents the parent linear gauge.
        /// </summary>
        private SfLinearGauge? parent;

        /// <summary>
        /// Represents the culture used to format numbers.
        /// </summary>
        private CultureInfo culture = CultureInfo.InvariantCulture;

        /// <summary>
        /// Represents the alignment of each axis.
        /// </summary>
        private StringCollection checkAlign = new StringCollection();

        /// <summary>
        /// Gets or sets the container renderer.
        /// </summary>
        internal ContainerRenderer ContainerRender { get; set; } = new ContainerRenderer();

        /// <summary>
        /// Gets or sets the actual rectangle.
        /// </summary>
        internal DomRect ActualRect { get; set; } = new DomRect();

        /// <summary>
        /// Gets or sets the rectangle border.
        /// </summary>
        internal RectOptions RectBorder { get; set; } = new RectOptions();

        /// <summary>
        /// Gets or sets the theme style.
        /// </summary>
        internal ThemeStyle ThemeStyle { get; set; } = new ThemeStyle();

        /// <summary>
        /// Gets or sets the helper.
        /// </summary>
        internal GaugeHelper Helper { get; set; } = new GaugeHelper();

        /// <summary>
        /// Gets or sets the visible range.
        /// </summary>
        internal List<VisibleRange> VisibleRange { get; set; } = new List<VisibleRange>();

        /// <summary>
        /// Gets or sets the axis line options.
        /// </summary>
        internal List<RectOptions> AxisLineOptions { get; set; } = new List<RectOptions>();

        /// <summary>
        /// Gets or sets the minor tick options.
        /// </summary>
        internal List<RectOptions> MinorTickOptions { get; set; } = new List<RectOptions>();

        /// <summary>
        /// Gets or sets the major tick options.
        /// </summary>
        internal List<RectOptions> MajorTickOptions { get; set; } = new List<RectOptions>();

        /// <summary>
        /// Gets or sets the type container options.
        /// </summary>
        internal RectOptions TypeContainerOptions { get; set; } = new RectOptions();

        /// <summary>
        /// Gets or sets the title options.
        /// </summary>
        internal TextOptions TitleOptions { get; set; } = new TextOptions();

        /// <summary>
        /// Gets or sets the axis label options.
        /// </summary>
        internal List<List<TextOptions>> AxisLabelOptions { get; set; } = new List<List<TextOptions>>();

        /// <summary>
        /// Gets or sets the range options.
        /// </summary>
        internal List<List<RectOptions>> RangeOptions { get; set; } = new List<List<RectOptions>>();

        /// <summary>
        /// Gets or sets the range bound.
        /// </summary>
        internal List<List<RectOptions>> RangeBound { get; set; } = new List<List<RectOptions>>();

        /// <summary>
        /// Gets or sets the container boundaries.
        /// </summary>
        internal DomRect ContainerBounds { get; set; } = new DomRect();

        /// <summary>
        /// Gets or sets the line boundaries.
        /// </summary>
        internal List<RectOptions> LineBounds { get; set; } = new List<RectOptions>();

        /// <summary>
        /// Gets or sets the major tick boundaries.
        /// </summary>
        internal List<RectOptions> MajorTickBounds { get; set; } = new List<RectOptions>();

        /// <summary>
        /// Gets or sets the label boundaries.
        /// </summary>
        internal List<DomRect> LabelBounds { get; set; } = new List<DomRect>();

        /// <summary>
        /// Gets or sets the visible label.
        /// </summary>
        internal List<List<VisibleLabel>> VisibleLabel { get; set; } = new List<List<VisibleLabel>>();

        /// <summary>
        /// Gets or sets the maximum label size.
        /// </summary>
        internal List<Size> MaxLabelSize { get; set; } = new List<Size>();

        /// <summary>
        /// Gets or sets the pointer boundaries.
        /// </summary>
        internal List<List<DomRect>> PointerBounds { get; set; } = new List<List<DomRect>>();

        /// <summary>
        /// Gets or sets the pointer rectangle options.
        /// </summary>
        internal List<List<RectOptions>> PointerRectOptions { get; set; } = new List<List<RectOptions>>();

        /// <summary>
        /// Gets or sets the pointer renderer.
        /// </summary>
        internal PointerRenderer PointerRender { get; set; } = new PointerRenderer();

        /// <summary>
        /// Gets or sets the annotation renderer.
        /// </summary>
        internal AnnotationRenderer AnnotationRender { get; set; } = new AnnotationRenderer();

        /// <summary>
        /// Gets or sets the range renderer.
        /// </summary>
        internal RangeRenderer RangeRender { get; set; } = new RangeRenderer();

        /// <summary>
        /// Gets or sets the annotation settings.
        /// </summary>
        internal List<AnnotationSettings> AnnotationSettings { get; set; } = new List<AnnotationSettings>();

        /// <summary>
        /// Gets or sets the bounds.
        /// </summary>
        private List<RectOptions> Bounds { get; set; } = new List<RectOptions>();

        /// <summary>
        /// Gets or sets the title bounds.
        /// </summary>
        private DomRect TitleBounds { get; set; } = new DomRect();

        /// <summary>
        /// Gets or sets the minor tick boundaries.
        /// </summary>
        private List<RectOptions> MinorTickBounds { get; set; } = new List<RectOptions>();

        /// <summary>
        /// Initializes a new instance of the <see cref="AxisRenderer" /> class.
        /// </summary>
        internal AxisRenderer()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AxisRenderer" /> class.
        /// </summary>
        /// <param name="parentEle">The parent linear gauge element.</param>
        internal AxisRenderer(SfLinearGauge parentEle)
        {
            // Stores the owning gauge; the parameterless constructor leaves it null, and the
            // layout steps then fall back to zero sizes, the default theme and no axes.
            this.parent = parentEle;
        }

        /// <summary>
        /// Gets or sets available size of the linear gauge.
        /// </summary>
        internal Size? AvailableSize { get; set; }

        /// <summary>
        /// Gets or sets the initial available size.
        /// </summary>
        internal Size? InitialAvailableSize { get; set; }

        /// <summary>
        /// Gets or sets the split animation count.
        /// </summary>
        internal int SplitAnimationCount { get; set; }

        /// <summary>
        /// Method to render the linear gauge axis and elements.
        /// </summary>
        /// <returns>Returns the interior linear gauge axis and its elements.</returns>
        internal async Task Render()
        {
            // Without a parent the existing ContainerRender is kept, because building a new one
            // needs the gauge.
            if (this.parent != null)
            {
                this.ContainerRender = new ContainerRenderer(this.parent);
            }

            // The theme is resolved first because the border, title, labels, ticks and axis line
            // all fall back to its colors and fonts when the gauge leaves them empty.
            this.ThemeStyle = GaugeHelper.GetTheme(this.parent?.Theme ?? default(Theme));
            // CalculateSize must run before RenderBorder and RenderTitle, because both of them
            // size themselves from the AvailableSize it rewrites.
            this.CalculateSize();
            this.RenderBorder();
            this.RenderTitle();
            // The container is laid out before any axis bounds are computed, because
            // CalculateLineBounds places each axis line inside ContainerBounds.
            this.ContainerRender?.RenderContainer();
            // All axes get their line, tick, label, range and pointer bounds before any draw
            // options are built, since the drawing pass reads those bounds by axis index.
            await this.CalculateBound().ConfigureAwait(false);
            await this.RenderAxisElements().ConfigureAwait(false);
        }

        /// <summary>
        /// Method to dispose the axis renderer.
        /// </summary>
        internal void Dispose()
        {
            // Child renderers are disposed before their references are dropped, and the animation
            // counter is reset to zero.
            this.parent = null;
            this.AvailableSize = null;
            this.ContainerRender?.Dispose();
            this.PointerRender?.Dispose();
            this.RangeRender?.Dispose();
            this.AnnotationRender?.Dispose();
            this.ContainerRender = null;
            this.RectBorder = null;
            this.ThemeStyle = null;
            this.Helper = null;
            this.VisibleRange = null;
            this.AxisLineOptions = null;
            this.MinorTickOptions = null;
            this.MajorTickOptions = null;
            this.TypeContainerOptions = null;
            this.TitleOptions = null;
            this.AxisLabelOptions = null;
            this.RangeOptions = null;
            this.RangeBound = null;
            this.ContainerBounds = null;
            this.LineBounds = null;
            this.MajorTickBounds = null;
            this.LabelBounds = null;
            this.VisibleLabel = null;
            this.MaxLabelSize = null;
            this.PointerBounds = null;
            this.PointerRectOptions = null;
            this.PointerRender = null;
            this.AnnotationRender = null;
            this.RangeRender = null;
            this.AnnotationSettings = null;
            this.SplitAnimationCount = 0;
        }

        /// <summary>
        /// Method to calculate actual desired intervals count.
        /// </summary>
        /// <param name="size">The axis size.</param>
        /// <param name="orientation">The axis orientation.</param>
        /// <returns>Returns the actual desired intervals count.</returns>
        private static double GetActualDesiredIntervalsCount(double size, Syncfusion.Blazor.LinearGauge.Orientation orientation)
        {
            // When orientation equals the enum's default value the factor is 0.533 * 5 = 2.665
            // intervals per 100 pixels; otherwise it is 5 per 100 pixels. Example: a 400 pixel
            // axis with the non-default orientation gives max(400 * 0.05, 1) = 20, and the floor
            // of 1 keeps a very short axis from asking for less than one interval.
            double actualIntervalsCount = (orientation == default(Syncfusion.Blazor.LinearGauge.Orientation) ? 0.533 : 1) * 5;
            actualIntervalsCount = Math.Max(size * (actualIntervalsCount / 100), 1);
            return actualIntervalsCount;
        }

        /// <summary>
        /// Method to calculate nice interval.
        /// </summary>
        /// <param name="min">The minimum value.</param>
        /// <param name="max">The maximum value.</param>
        /// <param name="size">The size.</param>
        /// <param name="orientation">The axis orientation.</param>
        /// <returns>Returns the calculated nice interval.</returns>
        private static double CalculateNiceInterval(double min, double max, double size, Syncfusion.Blazor.LinearGauge.Orientation orientation)
        {
            // Example with min 0, max 100 and 20 desired intervals: niceInterval starts at 100 /
            // 20 = 5 and tempInterval is 1. The loop tries 10 (100 / 10 = 10 is not above 20, keep
            // 10), then 5 (20 is not above 20, keep 5), then 2 (50 exceeds 20, stop), so it
            // returns 5.
            double delta = max - min;
            double interval;
            int[] niceIntervals = new int[] { 10, 5, 2, 1 };
            double actualIntervalsCount = GetActualDesiredIntervalsCount(size, orientation);
            double niceInterval = delta / actualIntervalsCount;
            // Rounds the raw interval down to a power of ten, for example 5 gives 1 and 37 gives
            // 10, so the candidates below are 10, 5, 2 and 1 times that power.
            double tempInterval = Math.Pow(10, Math.Floor(Math.Log(niceInterval) / Math.Log(10)));
            int nice;
            // Candidates go from coarsest to finest and each accepted one overwrites niceInterval;
            // the loop stops at the first candidate that would yield more intervals than desired,
            // so the result is the finest step that still does not exceed the desired count.
            for (nice = 0; nice < niceIntervals.Length; nice++)
            {
                interval = tempInterval * niceIntervals[nice];
                if (actualIntervalsCount < (delta / interval))
                {
                    break;
                }

                niceInterval = interval;
            }

            return niceInterval;
        }

        /// <summary>
        /// Method to calculate the size of linear gauge axis.
        /// </summary>
        private void CalculateSize()
        {
            // Keeps the size passed in before margins are applied; a missing AvailableSize is
            // treated as zero by zero.
            this.InitialAvailableSize = new Size()
            {
                Width = this.AvailableSize?.Width ?? 0,
                Height = this.AvailableSize?.Height ?? 0,
            };

            // The available size stays the size passed in, whatever the margins: the border spans
            // all of it, and RenderTitle insets the plot area by the margins itself.
            this.AvailableSize = new Size()
            {
                Width = this.InitialAvailableSize.Width,
                Height = this.InitialAvailableSize.Height,
            };
        }

        /// <summary>
        /// Method to render the linear gauge border.
        /// </summary>
        private void RenderBorder()
        {
            double borderWidth = this.parent?.Border?.Width ?? 0;

            // A border rectangle is produced only when there is something to paint: a positive
            // border width, a gauge background, or a theme background color. Otherwise RectBorder
            // keeps its previous value.
            if (borderWidth > 0 || !string.IsNullOrEmpty(this.parent?.Background) || !string.IsNullOrEmpty(this.ThemeStyle?.BackgroundColor))
            {
                // The rectangle is shrunk by the border width and offset by half of it, because an
                // SVG stroke is centered on its edge; with a width of 4, X and Y become 2 so the
                // whole stroke stays within the available area.
                this.RectBorder = new RectOptions()
                {
                    Id = this.parent?.ID + "_LinearGaugeBorder",
                    Width = (this.AvailableSize?.Width ?? 0) - borderWidth,
                    Height = (this.AvailableSize?.Height ?? 0) - borderWidth,
                    Fill = string.IsNullOrEmpty(this.parent?.Background) ? this.ThemeStyle?.BackgroundColor : this.parent.Background,
                    Stroke = this.parent?.Border?.Color,
                    StrokeWidth = borderWidth,
                    X = (this.parent?.Border?.Width == 0) ? 0 : (this.parent?.Border?.Width / 2) ?? 0,
                    Y = (this.parent?.Border?.Width == 0) ? 0 : (this.parent?.Border?.Width / 2) ?? 0,
                    DashArray = this.parent?.Border?.DashArray,
                };
            }
        }

        /// <summary>
        /// Method to render linear gauge title.
        /// </summary>
        private void RenderTitle()
        {
            // Without a title, the plot area is the available size inset by all four margins.
            this.ActualRect = new DomRect()
            {
                X = this.parent?.Margin?.Left ?? 0,
                Y = this.parent?.Margin?.Top ?? 0,
                Width = (this.AvailableSize?.Width ?? 0) - (this.parent?.Margin?.Right ?? 0) - (this.parent?.Margin?.Left ?? 0),
                Height = (this.AvailableSize?.Height ?? 0) - (this.parent?.Margin?.Bottom ?? 0) - (this.parent?.Margin?.Top ?? 0),
            };

            // Title layout runs only for a non-empty title, so ActualRect keeps the margin-only
            // area otherwise.
            if (!string.IsNullOrEmpty(this.parent?.Title))
            {
                LinearGaugeTitleStyle titleStyle = this.parent.TitleStyle;
                // Writes the theme title font size into the gauge's own title style when it is
                // empty, so the trimming and measuring below use a concrete size.
                titleStyle.Size = string.IsNullOrEmpty(titleStyle.Size) ? this.ThemeStyle?.TitleFontSize ?? string.Empty : titleStyle.Size;
                // The title is trimmed to fit the full available width before it is measured, so
                // TitleBounds reflects the text that is actually shown.
                string trimTitleText = this.Helper?.TrimText(this.AvailableSize?.Width ?? 0, this.parent.Title, titleStyle) ?? string.Empty;
                Size? titleSize = this.Helper?.CalculateTextWidth(trimTitleText, titleStyle);
                titleSize ??= new Size { Width = 0, Height = 0 };
                // This first TitleOptions only fixes the anchor point: horizontally centered, and
                // vertically half the text height below the top margin.
                this.TitleOptions = new TextOptions()
                {
                    Id = this.parent.ID + "_LinearGaugeTitle",
                    X = (this.AvailableSize?.Width ?? 0) / 2,
                    Y = (this.parent?.Margin?.Top ?? 0) + (titleSize.Height / 2),
                    TextAnchor = "Middle",
                };

                // The bounds start half the text width to the left of the centered anchor, so they
                // cover the measured title.
                this.TitleBounds = new DomRect()
                {
                    X = this.TitleOptions.X - (titleSize.Width / 2),
                    Y = this.TitleOptions.Y,
                    Width = titleSize.Width,
                    Height = titleSize.Height,
                };

                // The plot area is recomputed with the title taken into account: when
                // TitleBounds.X is not zero its top becomes the title Y and its height shrinks by
                // the same amount; when TitleBounds.X is zero, the top margin is used as before.
                this.ActualRect = new DomRect()
                {
                    X = this.parent?.Margin?.Left ?? 0,
                    Y = this.TitleBounds.X == 0 ? this.parent?.Margin?.Top ?? 0 : this.TitleBounds.Y,
                    Width = (this.AvailableSize?.Width ?? 0) - (this.parent?.Margin?.Right ?? 0) - (this.parent?.Margin?.Left ?? 0),
                    Height = (this.AvailableSize?.Height ?? 0) - (this.parent?.Margin?.Bottom ?? 0) - (this.TitleBounds.X == 0 ? this.parent?.Margin?.Top ?? 0 : this.TitleBounds.Y),
                };

                // Each title font property uses the gauge title style when set and the theme value
                // otherwise.
                string titleFontSize = !string.IsNullOrEmpty(titleStyle.Size) ? titleStyle.Size : this.ThemeStyle?.TitleFontSize;
                string fontWeight = !string.IsNullOrEmpty(titleStyle.FontWeight) ? titleStyle.FontWeight : this.ThemeStyle?.TitleFontWeight;
                // The gauge description, when present, replaces the title as the text's
                // description; the visible text stays the trimmed title.
                string title = string.IsNullOrEmpty(this.parent.Description) ? this.parent.Title : this.parent.Description;
                string fontStyle = !string.IsNullOrEmpty(titleStyle.FontStyle) ? titleStyle.FontStyle : this.ThemeStyle?.TitleFontStyle;
                string fontFamily = !string.IsNullOrEmpty(titleStyle.FontFamily) ? titleStyle.FontFamily : this.ThemeStyle?.FontFamily;
                // An opacity of zero is treated as unset and becomes fully opaque.
                double titleOpacity = titleStyle.Opacity == 0 ? 1 : titleStyle.Opacity;
                string fontColor = !string.IsNullOrEmpty(titleStyle.Color) ? titleStyle.Color : this.ThemeStyle?.TitleFontColor;
                // Rebuilt with the same position as before plus all resolved style values,
                // replacing the anchor-only options created above.
                this.TitleOptions = new TextOptions()
                {
                    Id = this.parent.ID + "_LinearGaugeTitle",
                    X = (this.AvailableSize?.Width ?? 0) / 2,
                    Y = (this.parent?.Margin?.Top ?? 0) + (titleSize.Height / 2),
                    TextAnchor = "Middle",
                    Fill = fontColor,
                    FontFamily = fontFamily,
                    FontSize = titleFontSize,
                    FontStyle = fontStyle,
                    FontWeight = fontWeight,
                    Text = trimTitleText,
                    Opacity = titleOpacity,
                    Description = title,
                };
            }
        }

        /// <summary>
        /// Method to calculation bounds of line.
        /// </summary>
        /// <param name="axis">The axis.</param>
        /// <param name="axisIndex">The axis index.</param>
        private void CalculateLineBounds(LinearGaugeAxis? axis, int axisIndex)
        {
            int previousAxis = -1;
            double x = 0;
            double y = 0;
            // The configured line height counts only when the line has a positive width; otherwise
            // height becomes zero and the line later spans the whole container length.
            double height = axis?.Line?.Height ?? 0;
            Orientation orientation = this.parent?.Orientation ?? Orientation.Vertical;
            DomRect? container = this.ContainerBounds;
            height = (axis?.Line?.Width ?? 0) > 0 ? height : 0;
            // Along the axis direction the line is centered in the container. Example: vertical,
            // container Y 50 and height 400, line height 300 gives y = 50 + 200 - 150 = 100.
            if (orientation == Orientation.Vertical)
            {
                y = height == 0 ? container.Y : container.Y + ((container.Height / 2) - (height / 2));
            }
            else
            {
                x = height == 0 ? container.X : container.X + ((container.Width / 2) - (height / 2));
            }

            // Requires checkAlign to hold this axis's alignment already, which CalculateBound adds
            // just before this call; it finds the nearest earlier axis on the same side.
            previousAxis = this.CheckPreviousAxes(this.checkAlign![axisIndex] ?? string.Empty, axisIndex);

            // If previous axis not available
            if (previousAxis == -1)
            {
                // The first axis on its side sits on the container's near edge, or on the far edge
                // when opposed, shifted by the line offset.
                if (orientation == Orientation.Vertical)
                {
                    x = ((!axis!.OpposedPosition) ? container.X : container.X + container.Width) + (axis?.Line?.Offset ?? 0);
                }
                else
                {
                    y = ((!axis!.OpposedPosition) ? container.Y : container.Y + container.Height) + (axis?.Line?.Offset ?? 0);
                }
            }
            else if (orientation == Orientation.Vertical)
            {
                // Later axes on the same side are placed against the Bounds of the previous
                // same-side axis, its left edge or its right edge when opposed; if that axis has
                // equal minimum and maximum it has zero bounds, so the container edge is used
                // instead.
                x = ((parent!.Axes[previousAxis].Minimum == parent.Axes[previousAxis].Maximum) ? ((!axis!.OpposedPosition) ? container.X : container.X + container.Width) : (!axis!.OpposedPosition) ? Bounds![previousAxis].X : Bounds![previousAxis].X + Bounds[previousAxis].Width) + axis?.Line?.Offset ?? 0;
            }
            else
            {
                y = ((parent!.Axes[previousAxis].Minimum == parent.Axes[previousAxis].Maximum) ? ((!axis!.OpposedPosition) ? container.Y : container.Y + container.Height) : (!axis!.OpposedPosition) ? Bounds![previousAxis].Y : Bounds![previousAxis].Y + Bounds[previousAxis].Height) + axis?.Line?.Offset ?? 0;
            }

            // An axis whose minimum equals its maximum still gets an empty entry, keeping
            // LineBounds aligned with axis indexes.
            this.LineBounds?.Add(axis?.Minimum == axis?.Maximum ? new RectOptions() : new RectOptions
            {
                X = x,
                Y = y,
                Width = orientation == Orientation.Vertical ? axis?.Line?.Width ?? 0 : height == 0 ? container.Width : height,
                Height = orientation == Orientation.Vertical ? height == 0 ? container.Height : height : axis?.Line?.Width ?? 0,
            });
        }

        /// <summary>
        /// Method to check the previous axes.
        /// </summary>
        /// <param name="currentAlign">Specifies the current alignment.</param>
        /// <param name="axisIndex">The axis index.</param>
        /// <returns>Returns the check previous axes.</returns>
        private int CheckPreviousAxes(string currentAlign, int axisIndex)
        {
            // Walks backward recursively until an earlier axis with the same alignment is found.
            // Example: alignments Near, Far, Near; index 2 skips index 1 (Far) and returns 0;
            // index 1 finds no Far axis before it and returns -1.
            int previousIndex = axisIndex - 1;
            if (previousIndex >= 0)
            {
                previousIndex = this.checkAlign[previousIndex] == currentAlign ? previousIndex : this.CheckPreviousAxes(currentAlign, previousIndex);
            }
            else
            {
                previousIndex = -1;
            }

            return previousIndex;
        }

        /// <summary>
        /// Method to calculate the bounds of ticks.
        /// </summary>
        /// <param name="axis">The axis.</param>
        /// <param name="axisIndex">The axis index.</param>
        private void CalculateTickBounds(LinearGaugeAxis? axis, int axisIndex)
        {
            // Missing tick settings are replaced by fresh default objects, so the height updates
            // below then only affect these local instances.
            LinearGaugeMajorTicks majorTicks = axis?.MajorTicks ?? new LinearGaugeMajorTicks();
            LinearGaugeMinorTicks minorTicks = axis?.MinorTicks ?? new LinearGaugeMinorTicks();
            double x = 0;
            double y = 0;
            // Minimum and maximum are ordered so inversed settings still give min below max; equal
            // values become max - 1 and max, giving a range of 1 so interval and coefficient math
            // never divides by zero.
            double min = Math.Min(axis?.Minimum ?? 0, axis?.Maximum ?? 0);
            double max = Math.Max(axis?.Minimum ?? 0, axis?.Maximum ?? 0);
            min = min == max ? max - 1 : min;

            RectOptions? line = (this.LineBounds?[axisIndex]) ?? new RectOptions();
            double majorTickInterval = majorTicks.Interval;
            double minorTickInterval = minorTicks.Interval;
            // The length along the axis drives the interval, and half the line thickness is used
            // to keep ticks clear of the line's stroke.
            double lineSize = (this.parent?.Orientation == Orientation.Vertical) ? line.Height : line.Width;
            double lineOffSet = ((this.parent?.Orientation == Orientation.Vertical) ? line.Width : line.Height) / 2;
            // With no configured major interval, one is derived from the range and the line length
            // through CalculateNiceInterval.
            majorTickInterval = majorTickInterval == 0 ? CalculateNiceInterval(min, max, lineSize, this.parent?.Orientation ?? Orientation.Horizontal) : majorTicks.Interval;
            // One VisibleRange is appended per axis; labels, ticks and label coordinates later
            // read it by axis index.
            this.VisibleRange?.Add(new VisibleRange()
            {
                Min = min,
                Max = max,
                Interval = majorTickInterval,
                Delta = max - min,
            });
            // Minor ticks default to half the major interval, so with a major interval of 20 they
            // fall every 10.
            minorTickInterval = minorTickInterval == 0 ? majorTickInterval / 2 : minorTickInterval;
            // A tick height of -1 means unset; it is replaced by 20 for major ticks and 10 for
            // minor ticks before positions are computed.
            majorTicks.UpdateValue(majorTicks.Height == -1 ? 20 : majorTicks.Height);
            minorTicks.UpdateValue(minorTicks.Height == -1 ? 10 : minorTicks.Height);
            if (this.parent?.Orientation == Orientation.Vertical)
            {
                // Auto places the ticks outside the line: before it for a normal axis, after it
                // for an opposed one. Example: line X 100, width 2, major height 20, offset 0, not
                // opposed gives x = 100 - 1 - 20 = 79.
                x = (axis?.MajorTicks?.Position == Position.Auto) ? ((!axis.OpposedPosition) ? line.X - lineOffSet - majorTicks.Height : line.X + lineOffSet) + majorTicks.Offset : x;
                // For explicit positions, Cross centers the ticks on the line X, Inside on a
                // normal axis and Outside on an opposed axis put them before the line, and every
                // other case puts them after it; here the offset is subtracted, while Auto adds
                // it.
                x = (axis?.MajorTicks?.Position == Position.Auto) ? x : (axis?.MajorTicks?.Position == Position.Cross) ? line.X - (majorTicks.Height / 2) - majorTicks.Offset : ((axis?.MajorTicks?.Position == Position.Inside) && !axis.OpposedPosition) || ((axis?.MajorTicks?.Position == Position.Outside) && axis.OpposedPosition) ? line.X - lineOffSet - majorTicks.Height - majorTicks.Offset : line.X + lineOffSet + majorTicks.Offset;
                // For a vertical axis the tick height becomes the bound's width, and the bound
                // spans the full line height.
                this.MajorTickBounds?.Add(axis?.Minimum == axis?.Maximum ? new RectOptions() : new RectOptions
                {
                    X = x,
                    Y = line.Y,
                    Width = majorTicks.Height == -1 ? 20 : majorTicks.Height,
                    Height = line.Height,
                });
                // Minor ticks use the same placement rules as major ticks, with their own
                // position, height and offset.
                x = (axis?.MinorTicks?.Position == Position.Auto) ? ((!axis.OpposedPosition) ? line.X - lineOffSet - minorTicks.Height : line.X + lineOffSet) + minorTicks.Offset : x;
                x = (axis?.MinorTicks?.Position == Position.Auto) ? x : (axis?.MinorTicks?.Position == Position.Cross) ? line.X - (minorTicks.Height / 2) - minorTicks.Offset : ((axis?.MinorTicks?.Position == Position.Inside) && !axis.OpposedPosition) || ((axis?.MinorTicks?.Position == Position.Outside) && axis.OpposedPosition) ? line.X - lineOffSet - minorTicks.Height - minorTicks.Offset : line.X + lineOffSet + minorTicks.Offset;
                this.MinorTickBounds.Add(axis?.Minimum == axis?.Maximum ? new RectOptions() : new RectOptions
                {
                    X = x,
                    Y = line.Y,
                    Width = minorTicks.Height == -1 ? 10 : minorTicks.Height,
                    Height = line.Height,
                });
            }
            else
            {
                // The horizontal case mirrors the vertical one on the Y axis: before the line
                // means above it, and the tick height becomes the bound's height.
                y = (axis?.MajorTicks?.Position == Position.Auto) ? ((!axis.OpposedPosition) ? line.Y - lineOffSet - majorTicks.Height : line.Y + lineOffSet) + majorTicks.Offset : y;
                y = (axis?.MajorTicks?.Position == Position.Auto) ? y : (axis?.MajorTicks?.Position == Position.Cross) ? line.Y - (majorTicks.Height / 2) - majorTicks.Offset : ((axis?.MajorTicks?.Position == Position.Inside) && !axis.OpposedPosition) || ((axis?.MajorTicks?.Position == Position.Outside) && axis.OpposedPosition) ? line.Y - lineOffSet - majorTicks.Height - majorTicks.Offset : line.Y + lineOffSet + majorTicks.Offset;
                this.MajorTickBounds?.Add(axis?.Minimum == axis?.Maximum ? new RectOptions() : new RectOptions
                {
                    X = line.X,
                    Y = y,
                    Width = line.Width,
                    Height = majorTicks.Height == -1 ? 20 : majorTicks.Height,
                });

                // Minor tick placement for horizontal axes, following the same Auto, Cross, Inside
                // and Outside rules.
                y = (axis?.MinorTicks?.Position == Position.Auto) ? ((!axis.OpposedPosition) ? line.Y - lineOffSet - minorTicks.Height : line.Y + lineOffSet) + minorTicks.Offset : y;
                y = (axis?.MinorTicks?.Position == Position.Auto) ? y : (axis?.MinorTicks?.Position == Position.Cross) ? line.Y - (minorTicks.Height / 2) - minorTicks.Offset : ((axis?.MinorTicks?.Position == Position.Inside) && !axis.OpposedPosition) || ((axis?.MinorTicks?.Position == Position.Outside) && axis.OpposedPosition) ? line.Y - lineOffSet - minorTicks.Height - minorTicks.Offset : line.Y + lineOffSet + minorTicks.Offset;
                this.MinorTickBounds.Add(axis?.Minimum == axis?.Maximum ? new RectOptions() : new RectOptions
                {
                    X = line.X,
                    Y = y,
                    Width = line.Width,
                    Height = minorTicks.Height == -1 ? 10 : minorTicks.Height,
                });
            }
        }

        /// <summary>
        /// Method to calculate visible labels.
        /// </summary>
        /// <param name="axis">The axis.</param>
        /// <param name="axisIndex">The axis index.</param>
        /// <returns>Returns the visible labels.</returns>
        private async Task CalculateVisibleLabels(LinearGaugeAxis axis, int axisIndex)
        {
            List<VisibleLabel> visibleLabel = new List<VisibleLabel>();
            string format = this.parent?.Format ?? string.Empty;
            // The label walk starts at the visible minimum and uses the interval chosen in
            // CalculateTickBounds, so labels sit on major tick values.
            double x = this.VisibleRange?[axisIndex].Min ?? 0;
            double max = this.VisibleRange?[axisIndex].Max ?? 0;
            double interval = this.VisibleRange?[axisIndex].Interval ?? 0;
            LinearGaugeAxisLabelStyle? labelStyle = axis.LabelStyle;
            double maxRange = this.VisibleRange?[axisIndex].Max ?? 0;
            LinearGaugeAxisLabelFont? font = axis.LabelStyle?.Font;
            // Empty font properties are filled from the theme and written back into the axis font,
            // so later measuring and DrawAxisLabels see the resolved values.
            if (font != null)
            {
                string fontSize = string.IsNullOrEmpty(font.Size) ? this.ThemeStyle?.FontSize ?? string.Empty : font.Size;
                string fontWeight = string.IsNullOrEmpty(font.FontWeight) ? this.ThemeStyle?.FontWeight ?? string.Empty : font.FontWeight;
                string fontStyle = string.IsNullOrEmpty(font.FontStyle) ? this.ThemeStyle?.FontStyle ?? string.Empty : font.FontStyle;
                string fontFamily = string.IsNullOrEmpty(font.FontFamily) ? this.ThemeStyle?.FontFamily ?? string.Empty : font.FontFamily;
                string fontColor = string.IsNullOrEmpty(font.Color) ? this.ThemeStyle?.LabelColor ?? string.Empty : font.Color;
                font.UpdateFontStyle(fontSize, fontFamily, fontStyle, fontWeight, fontColor);
            }

            // The interval > 0 guard keeps a zero or negative interval from looping forever; with
            // such an interval no stepped labels are produced.
            for (double i = x; i <= max && interval > 0; i += interval)
            {
                double tempValue = i;
                string? labelValue;
                // Repeated addition can leave tiny residues such as a value printed in exponent
                // form near zero; when no gauge format is set, such a value is parsed as a decimal
                // and converted to an integer, which rounds it to the nearest whole number, for
                // example to 0.
                if (tempValue.ToString(this.culture).Contains('E', StringComparison.InvariantCulture) && string.IsNullOrEmpty(this.parent?.Format))
                {
                    decimal decimalValue = decimal.Parse(i.ToString(this.culture), System.Globalization.NumberStyles.Float, this.culture);
                    tempValue = Convert.ToInt32(decimalValue, this.culture);
                }

                // The gauge-level format is applied first; the axis label format below then wraps
                // that formatted number.
                labelValue = Syncfusion.Blazor.Internal.Intl.GetNumericFormat(tempValue, format, null, null);
                // A label format replaces every {value} placeholder with the formatted number, for
                // example a format of "{value} km" turns 20 into "20 km".
                AxisLabelRenderEventArgs args = new AxisLabelRenderEventArgs
                {
                    Text = string.IsNullOrEmpty(labelStyle?.Format) ? labelValue : labelStyle!.Format.Replace("{value}", labelValue, StringComparison.InvariantCulture),
                    AxisValue = tempValue,
                };

                // Handlers of the label rendering event may change Text or set Cancel before the
                // label is stored.
                if (this.parent?.LinearGaugeEvents?.AxisLabelRendering.HasDelegate == true)
                {
                    await this.parent.LinearGaugeEvents.AxisLabelRendering.InvokeAsync(args).ConfigureAwait(false);
                }

                // Cancelled labels are skipped entirely, so they neither draw nor count toward the
                // maximum label size.
                if (!args.Cancel)
                {
                    visibleLabel.Add(new VisibleLabel
                    {
                        Text = args.Text,
                        Index = tempValue,
                        Size = this.Helper?.CalculateTextWidth(args.Text, font),
                    });
                }

                args = null;
            }

            // Stepping can stop short of the maximum, for example min 0, max 95, interval 10 ends
            // at 90; when ShowLastLabel is set, the maximum gets its own label, passing through
            // the same format and event. An empty list compares with -1 and so also qualifies.
            if ((visibleLabel.Count > 0 ? visibleLabel[visibleLabel.Count - 1].Index : -1) != maxRange && axis.ShowLastLabel)
            {
                string? labelValue = Syncfusion.Blazor.Internal.Intl.GetNumericFormat(maxRange, format, null, null);
                AxisLabelRenderEventArgs args = new AxisLabelRenderEventArgs
                {
                    Text = string.IsNullOrEmpty(labelStyle?.Format) ? labelValue : labelStyle!.Format.Replace("{value}", labelValue, StringComparison.InvariantCulture),
                    AxisValue = maxRange,
                };

                if (this.parent?.LinearGaugeEvents?.AxisLabelRendering.HasDelegate == true)
                {
                    await this.parent.LinearGaugeEvents.AxisLabelRendering.InvokeAsync(args).ConfigureAwait(false);
                }

                if (!args.Cancel)
                {
                    visibleLabel.Add(new VisibleLabel
                    {
                        Text = args.Text,
                        Index = maxRange,
                        Size = this.Helper?.CalculateTextWidth(args.Text, font),
                    });
                }
            }

            // This axis's list is appended at index axisIndex, which the following size
            // calculation and DrawAxisLabels rely on.
            this.VisibleLabel?.Add(visibleLabel);
            this.GetMaxLabelWidth(axis, this.VisibleLabel?[axisIndex]!);
        }

        /// <summary>
        /// Method to get the maximum label width.
        /// </summary>
        /// <param name="axis">Represents the axis.</param>
        /// <param name="visibleLabel">Represents the visible labels.</param>
        private void GetMaxLabelWidth(LinearGaugeAxis axis, List<VisibleLabel> visibleLabel)
        {
            string? visibleText;
            Size actualTextSize = new Size()
            {
                Width = 0,
                Height = 0,
            };

            // Width and height maxima are tracked separately, so the result can combine the width
            // of one label with the height of another; with no labels it stays 0 by 0.
            for (int i = 0; i < visibleLabel.Count; i++)
            {
                visibleText = visibleLabel[i].Text ?? string.Empty;
                Size? labelSize = this.Helper?.CalculateTextWidth(visibleText, axis.LabelStyle?.Font);
                labelSize ??= new Size { Width = 0, Height = 0 };
                if (labelSize.Width > actualTextSize.Width)
                {
                    actualTextSize.Width = labelSize.Width;
                }

                if (labelSize.Height > actualTextSize.Height)
                {
                    actualTextSize.Height = labelSize.Height;
                }
            }

            // One size is stored per axis; CalculateLabelBounds reads it right after this to place
            // the label block.
            this.MaxLabelSize?.Add(new Size { Width = actualTextSize.Width, Height = actualTextSize.Height });
        }

        /// <summary>
        /// Method to calculate axis label bounds.
        /// </summary>
        /// <param name="axis">The axis.</param>
        /// <param name="axisIndex">The axis index.</param>
        private void DrawAxisLabels(LinearGaugeAxis axis, int axisIndex)
        {
            // Bounds are read through the gauge's AxisRender; entries missing at this index fall
            // back to empty defaults.
            RectOptions? line = this.parent?.AxisRender?.LineBounds?[axisIndex] ?? new RectOptions();
            DomRect? labelBounds = this.parent?.AxisRender?.LabelBounds?[axisIndex] ?? new DomRect();
            RectOptions? majorBound = this.parent?.AxisRender?.MajorTickBounds?[axisIndex] ?? new RectOptions();
            VisibleRange? visibleRange = this.parent?.AxisRender?.VisibleRange?[axisIndex] ?? new VisibleRange();
            double offset = axis.LabelStyle?.Offset ?? 0;
            Size? size;
            // Labels are offset 10 from their label bound, separate from the gap of 5 used between
            // ticks and labels in CalculateLabelBounds.
            double labelOffSet = 10;
            double x, y;
            List<TextOptions> axisTextOptions = new List<TextOptions>();
            AxisRenderer? axisRenderer = this.parent?.AxisRender;
            for (int i = 0; i < this.parent?.AxisRender?.VisibleLabel?[axisIndex].Count; i++)
            {
                size = axisRenderer?.VisibleLabel?[axisIndex][i].Size;
                // With UseRangeColor each label takes the color of the range containing its value;
                // otherwise the font color is used, falling back to the theme label color.
                string color = (axis.LabelStyle != null && axis.LabelStyle.UseRangeColor)
                    ? GaugeHelper.GetRangeColor(axisRenderer?.VisibleLabel?[axisIndex][i].Index ?? 0, axis.Ranges ?? null)
                    : !string.IsNullOrEmpty(axis.LabelStyle?.Font?.Color) ? axis.LabelStyle.Font.Color : this.parent.AxisRender.ThemeStyle?.LabelColor;
                if (this.parent.Orientation == Orientation.Vertical)
                {
                    // The label value becomes a fraction of the line through ValueToCoefficient
                    // and is scaled onto the line height. Example: a fraction of 0.25 on a line at
                    // Y 100 with height 400 gives y = 200.
                    y = (GaugeHelper.ValueToCoefficient(axisRenderer?.VisibleLabel?[axisIndex][i].Index ?? 0, axis, this.parent.Orientation, visibleRange, this.parent.Container.Type) * line.Height) + line.Y;
                    // Auto labels on a normal axis end at the major tick's left edge (its X minus
                    // the label width); opposed Auto labels and all explicit positions start 10
                    // past the label bound X. The label offset is added in every case.
                    double position = axis.LabelStyle?.Position == Position.Auto ? axis.OpposedPosition ? labelBounds.X + labelOffSet + offset : (majorBound.X - (size?.Width ?? 0)) + offset : (labelBounds.X + labelOffSet) + offset;
                    x = position;
                    // Moving down by a quarter of the text height brings the text roughly level
                    // with its tick, since text is positioned by its baseline.
                    y += (size?.Height ?? 0) / 4;
                }
                else
                {
                    x = (GaugeHelper.ValueToCoefficient(axisRenderer?.VisibleLabel?[axisIndex][i].Index ?? 0, axis, this.parent.Orientation, visibleRange, this.parent.Container.Type) * line.Width) + line.X;
                    y = labelBounds.Y;
                    // Without margin allowance and outside the thermometer container, the first
                    // and last labels are pulled inward by a quarter of the widest label when the
                    // matching side margin is zero; for an inversed axis the direction of the
                    // shift is reversed.
                    if (!this.parent.AllowMargin && this.parent.Container.Type != ContainerType.Thermometer)
                    {
                        if (i == 0 && this.parent.Margin?.Left == 0)
                        {
                            x = this.parent.Axes[axisIndex].IsInversed ? x - (labelBounds.Width / 4) : x + (labelBounds.Width / 4);
                        }

                        if (i == this.parent.AxisRender.VisibleLabel[axisIndex].Count - 1 && this.parent.Margin?.Right == 0)
                        {
                            x = this.parent.Axes[axisIndex].IsInversed ? x + (labelBounds.Width / 4) : x - (labelBounds.Width / 4);
                        }
                    }
                }

                LinearGaugeAxisLabelFont? font = axis.LabelStyle?.Font;
                font ??= new LinearGaugeAxisLabelFont();
                string fontSize = !string.IsNullOrEmpty(font.Size) ? font.Size : this.parent.AxisRender.ThemeStyle?.FontSize;
                string fontWeight = !string.IsNullOrEmpty(font.FontWeight) ? font.FontWeight : this.parent.AxisRender.ThemeStyle?.FontWeight;
                string fontStyle = !string.IsNullOrEmpty(font.FontStyle) ? font.FontStyle : this.parent.AxisRender.ThemeStyle?.FontStyle;
                string fontFamily = !string.IsNullOrEmpty(font.FontFamily) ? font.FontFamily : this.parent.AxisRender.ThemeStyle?.FontFamily;
                double opacity = font.Opacity == 0 ? 1 : font.Opacity;
                // With grouping separators turned off, commas are removed from the text, so 1,000
                // is shown as 1000.
                string visibleLabelText = this.parent.EnableGroupingSeparator ? axisRenderer?.VisibleLabel?[axisIndex][i].Text : axisRenderer?.VisibleLabel?[axisIndex][i].Text?.Replace(",", string.Empty, StringComparison.InvariantCulture);
                // An axis with equal minimum and maximum keeps its label entries but draws empty
                // text.
                visibleLabelText = (axis.Minimum != axis.Maximum) ? visibleLabelText : string.Empty;
                // Ids combine the gauge id, the axis index and the label index, so each label is
                // unique across axes.
                axisTextOptions.Add(new TextOptions()
                {
                    Id = this.parent.ID + "_AxisIndex_" + axisIndex.ToString() + "_AxisLabel_" + i.ToString(),
                    X = x,
                    Y = y,
                    TextAnchor = "Middle",
                    Fill = color,
                    FontFamily = fontFamily,
                    FontSize = fontSize,
                    FontStyle = fontStyle,
                    FontWeight = fontWeight,
                    Text = visibleLabelText,
                    Opacity = opacity,
                });
            }

            // Exactly one list is added per axis, even when it is empty, to keep AxisLabelOptions
            // aligned with axis indexes.
            this.AxisLabelOptions?.Add(axisTextOptions);
        }

        /// <summary>
        /// Method to calculate label bounds.
        /// </summary>
        /// <param name="axis">The axis.</param>
        /// <param name="axisIndex">The axis index.</param>
        private async Task CalculateLabelBounds(LinearGaugeAxis axis, int axisIndex)
        {
            double x = 0;
            double y = 0;
            double labelOffSet = 5;
            RectOptions line = this.LineBounds?[axisIndex];
            line ??= new RectOptions();
            // True only when the label, major ticks and minor ticks all have explicit positions,
            // none of them Auto.
            bool isRemainingTick = axis.LabelStyle?.Position != Position.Auto && ((axis.MajorTicks?.Position != Position.Auto) && axis.MinorTicks?.Position != Position.Auto);
            // Labels are measured from the minor tick bounds only when labels share the minor
            // ticks' position and the minor ticks differ from the major ones; every other case
            // uses the major tick bounds.
            RectOptions tick = isRemainingTick ? (axis.LabelStyle?.Position == axis.MinorTicks?.Position && axis.MinorTicks?.Position != axis.MajorTicks?.Position) ? this.MinorTickBounds[axisIndex] : (this.MajorTickBounds?[axisIndex]) : this.MajorTickBounds?[axisIndex];
            double offset = axis.LabelStyle?.Offset ?? 0;
            // Labels are generated and measured here, so MaxLabelSize for this axis exists before
            // the bounds below read it.
            await this.CalculateVisibleLabels(axis, axisIndex).ConfigureAwait(false);
            double textWidth = this.MaxLabelSize?[axisIndex].Width ?? 0;
            // Only half the tallest label height is used, both as the vertical gap and as the
            // stored bound height.
            double textHeight = (this.MaxLabelSize?[axisIndex].Height ?? 0) / 2;
            if (this.parent?.Orientation == Orientation.Vertical)
            {
                // Auto labels on a normal vertical axis end 5 before the tick; opposed ones start
                // 5 after its right edge. Example: tick X 79, widest label 30, offset 0 gives x =
                // 79 - 30 - 5 = 44.
                x = (axis.LabelStyle?.Position == Position.Auto) ? (!axis.OpposedPosition ? (tick.X - textWidth) - labelOffSet : tick.X + tick.Width + labelOffSet) + offset : x;
                double tickHeight = tick.X;
                // When either tick set is crossing, the half-thickness uses the larger of tick
                // width and line width, so labels clear whichever sticks out more.
                double tickOffSet = ((axis.MajorTicks?.Position == Position.Cross) || (axis.MinorTicks?.Position == Position.Cross)) ? tick.Width > line.Width ? tick.Width / 2 : line.Width / 2 : line.Width / 2;
                // Chooses the reference edge for explicit positions: the tick X when the label
                // shares a tick position; with crossing ticks, a point derived from the line X for
                // Inside and Outside labels; otherwise the tick X shifted by one line width.
                tickHeight = isRemainingTick ? ((axis.LabelStyle?.Position == axis.MinorTicks?.Position) || (axis.LabelStyle?.Position == axis.MajorTicks?.Position)) ? tick.X : ((axis.MinorTicks?.Position == Position.Cross) || (axis.MajorTicks?.Position == Position.Cross)) ? axis.LabelStyle?.Position == Position.Inside ? (line.X - tickOffSet) : axis.LabelStyle?.Position == Position.Outside ? (line.X - tick.Width + tickOffSet) : tick.X : (axis.LabelStyle?.Position == Position.Inside) ? (tick.X - line.Width) : axis.LabelStyle?.Position == Position.Outside ? (tick.X + line.Width) : tick.X : tick.X;
                // Cross labels are shifted a quarter of the widest label left of the line; Inside
                // on a normal axis or Outside on an opposed one go before the reference edge, and
                // the remaining cases go after the tick. The offset is subtracted for explicit
                // positions.
                x = axis.LabelStyle?.Position == Position.Auto ? x : ((axis.LabelStyle?.Position == Position.Cross) ? (line.X - ((this.MaxLabelSize?[axisIndex].Width ?? 0) / 4) - offset) : ((axis.LabelStyle?.Position == Position.Inside) && !axis.OpposedPosition) || ((axis.LabelStyle?.Position == Position.Outside) && axis.OpposedPosition) ? tickHeight - textWidth - labelOffSet - offset : tickHeight + tick.Width + labelOffSet + offset);
                y = line.Y;
            }
            else
            {
                // For horizontal axes, Auto labels sit 5 above the tick, or below it plus half the
                // label height when opposed, since text Y is its baseline.
                y = (axis.LabelStyle?.Position == Position.Auto) ? (!axis.OpposedPosition ? tick.Y - labelOffSet : tick.Y + tick.Height + labelOffSet + textHeight) + offset : y;
                double tickHeight = tick.Y;
                // Crossing ticks widen the clearance to the thicker of tick and line, mirroring
                // the vertical case.
                double tickOffSet = ((axis.MajorTicks?.Position == Position.Cross) || (axis.MinorTicks?.Position == Position.Cross)) ? tick.Height > line.Height ? tick.Height / 2 : line.Height / 2 : line.Height / 2;
                // Horizontal counterpart of the vertical reference edge choice, using Y and
                // heights instead of X and widths.
                tickHeight = isRemainingTick ? ((axis.LabelStyle?.Position == axis.MinorTicks?.Position) || (axis.LabelStyle?.Position == axis.MajorTicks?.Position)) ? tick.Y : ((axis.MinorTicks?.Position == Position.Cross) || (axis.MajorTicks?.Position == Position.Cross)) ? axis.LabelStyle?.Position == Position.Inside ? (line.Y - tickOffSet) : axis.LabelStyle?.Position == Position.Outside ? (line.Y - tick.Height + tickOffSet) : tick.Y : (axis.LabelStyle?.Position == Position.Inside) ? (tick.Y - line.Height) : axis.LabelStyle?.Position == Position.Outside ? (tick.Y + line.Height) : tick.Y : tick.Y;
                // Cross labels sit a quarter of the label height below the line Y; labels below
                // the tick also add half the label height so the baseline clears the tick.
                y = axis.LabelStyle?.Position == Position.Auto ? y : (axis.LabelStyle?.Position == Position.Cross) ? (line.Y + ((this.MaxLabelSize?[axisIndex].Height ?? 0) / 4) - offset) : ((axis.LabelStyle?.Position == Position.Inside) && !axis.OpposedPosition) || ((axis.LabelStyle?.Position == Position.Outside) && axis.OpposedPosition) ? tickHeight - labelOffSet - offset : tickHeight + tick.Height + labelOffSet + textHeight + offset;
                x = line.X;
            }

            // Equal minimum and maximum store an empty rectangle, keeping LabelBounds aligned with
            // axis indexes.
            this.LabelBounds?.Add(axis.Minimum == axis.Maximum ? new DomRect() : new DomRect()
            {
                X = x,
                Y = y,
                Width = textWidth,
                Height = textHeight,
            });
        }

        /// <summary>
        /// Method to calculate the bounds for all linear gauge elements.
        /// </summary>
        /// <returns>Returns the completion of bounds calculation.</returns>
        private async Task CalculateBound()
        {
            // Extra space of 10 added beyond the labels when building each axis's outer Bounds.
            double axisOffSet = 10;
            if (this.parent != null)
            {
                // Range and pointer renderers are created again on each layout pass, so they work
                // with the current gauge state.
                this.RangeRender = new RangeRenderer(this.parent);
                this.PointerRender = new PointerRenderer(this.parent);
            }

            for (int axisIndex = 0; axisIndex < this.parent?.Axes.Count; axisIndex++)
            {
                LinearGaugeAxis axis = this.parent.Axes[axisIndex];
                // The alignment must be recorded before CalculateLineBounds, which reads it at
                // this index to find earlier axes on the same side.
                this.checkAlign!.Add(axis.OpposedPosition ? "Far" : "Near");
                // Order matters: tick bounds read the line bounds, label bounds read the tick
                // bounds, and everything below reads all of these by axisIndex.
                this.CalculateLineBounds(axis, axisIndex);
                this.CalculateTickBounds(axis, axisIndex);
                await this.CalculateLabelBounds(axis, axisIndex).ConfigureAwait(false);
                this.RangeRender?.CalculateRangesBounds(axis, axisIndex);
                double x, y, height, width;
                if (axis.Pointers?.Count > 0)
                {
                    for (int i = 0; i < axis.Pointers.Count; i++)
                    {
                        // During a pointer value change, values come from the axis PointerValue
                        // list when it exists, matched by pointer index; otherwise the pointer
                        // keeps its current value.
                        axis.Pointers[i].CurrentValue = (this.parent.IsPointerValueChange) ? axis.AxisValues.PointerValue != null ? axis.AxisValues.PointerValue[i] : axis.Pointers[i].CurrentValue : axis.Pointers[i].CurrentValue;
                        // Clamps each value into the axis range. Example: minimum 0 and maximum
                        // 100 turn 120 into 100 and -5 into 0.
                        axis.Pointers[i].CurrentValue = (axis.Minimum <= axis.Pointers[i].CurrentValue && axis.Maximum >= axis.Pointers[i].CurrentValue) ? axis.Pointers[i].CurrentValue : (axis.Minimum >= axis.Pointers[i].CurrentValue) ? axis.Minimum : axis.Maximum;
                    }

                    // Pointer bounds are computed only after values are clamped, so no pointer is
                    // placed outside the line.
                    this.PointerRender?.CalculatePointerBounds(axis, axisIndex, false);
                    this.PointerBounds?.Add(this.PointerRender?.PointerBounds!);
                }
                else
                {
                    // A null placeholder keeps PointerBounds aligned with axis indexes for axes
                    // without pointers; RenderAxisElements checks for it.
                    this.PointerBounds?.Add(null!);
                }

                DomRect? labelBounds = this.LabelBounds?[axisIndex];
                labelBounds ??= new DomRect();
                if (this.parent.Orientation == Orientation.Vertical)
                {
                    // A vertical axis's outer area spans from 10 left of its labels to its line,
                    // or from the line to 10 past the labels' right edge when opposed. Example:
                    // label X 44, line X 100, not opposed gives x = 34 and width 66.
                    x = axis.OpposedPosition ? this.LineBounds?[axisIndex].X ?? 0 : labelBounds.X - axisOffSet;
                    y = this.LineBounds?[axisIndex].Y ?? 0;
                    height = this.LineBounds?[axisIndex].Height ?? 0;
                    width = Math.Abs(!axis.OpposedPosition ? (this.LineBounds?[axisIndex].X ?? 0) - x : (labelBounds.X + labelBounds.Width + axisOffSet) - x);
                }
                else
                {
                    // Horizontal axes span from above the labels (label Y minus label height minus
                    // 10) down to the line, or from the line down to 10 past the label Y when
                    // opposed.
                    y = axis.OpposedPosition ? this.LineBounds?[axisIndex].Y ?? 0 : (labelBounds.Y - labelBounds.Height - axisOffSet);
                    x = this.LineBounds?[axisIndex].X ?? 0;
                    width = this.LineBounds?[axisIndex].Width ?? 0;
                    height = Math.Abs(!axis.OpposedPosition ? Math.Abs((this.LineBounds?[axisIndex].Y ?? 0) - y) : (labelBounds.Y + axisOffSet) - y);
                }

                // These outer bounds are what CalculateLineBounds uses to stack the next axis on
                // the same side; an axis with equal minimum and maximum contributes a zero
                // rectangle.
                this.Bounds.Add(new RectOptions
                {
                    X = axis.Minimum == axis.Maximum ? 0 : x,
                    Y = axis.Minimum == axis.Maximum ? 0 : y,
                    Height = axis.Minimum == axis.Maximum ? 0 : height,
                    Width = axis.Minimum == axis.Maximum ? 0 : width,
                });
            }

            // The counter rises once when any axis exists and once more when at least one axis has
            // pointer bounds.
            if (this.parent?.AxisRender != null && this.parent.Axes.Count > 0)
            {
                this.parent.AxisRender.SplitAnimationCount++;
            }

            if (this.parent?.AxisRender != null && this.PointerBounds?.Count > 0)
            {
                if (this.PointerBounds.Any(subList => subList != null && subList.Count > 0))
                {
                    this.parent.AxisRender.SplitAnimationCount++;
                }
            }
        }

        /// <summary>
        /// Method to render the axis elements such as line, ticks, labels, ranges, pointers and annotations.
        /// </summary>
        /// <returns>Returns the completion of axis elements rendering.</returns>
        private async Task RenderAxisElements()
        {
            // A new annotation renderer and a fresh RangeOptions list are created on every drawing
            // pass.
            this.AnnotationRender = new AnnotationRenderer(this.parent!);
            this.RangeOptions = new List<List<RectOptions>>();
            for (int axisIndex = 0; axisIndex < this.parent?.Axes.Count; axisIndex++)
            {
                LinearGaugeAxis axis = this.parent.Axes[axisIndex];
                LinearGaugeMinorTicks minorTicks = axis.MinorTicks;
                LinearGaugeMajorTicks majorTicks = axis.MajorTicks;
                // The line is drawn first, then major ticks, minor ticks and labels, each
                // appending one entry to its list for this axis.
                this.DrawAxisLine(axis, axisIndex);
                this.DrawTicks(axis, majorTicks, "MajorTicks", this.MajorTickBounds?[axisIndex]!, minorTicks, axisIndex);
                this.DrawTicks(axis, majorTicks, "MinorTicks", this.MinorTickBounds[axisIndex], minorTicks, axisIndex);
                this.DrawAxisLabels(axis, axisIndex);
                // Ranges are drawn only when range bounds were produced for some axis.
                if (this.RangeBound?.Count > 0)
                {
                    this.RangeRender?.DrawRange(axis, axisIndex);
                }

                // Pointers are drawn only for axes that have non-empty pointer bounds, skipping
                // the null placeholders.
                if (this.PointerBounds?[axisIndex] != null && this.PointerBounds[axisIndex].Count > 0)
                {
                    this.PointerRender?.DrawPointers(axis, axisIndex);
                }

                // An entry is added for every axis, taken from the pointer renderer's current
                // options even when this axis has no pointers.
                this.PointerRectOptions?.Add(this.PointerRender?.PointerOptions!);
            }

            // Annotations are rendered once, after all axes, since they can be placed relative to
            // the finished axis layout.
            if (this.parent?.Annotations.Count > 0 && this.AnnotationRender != null)
            {
                await this.AnnotationRender.RenderAnnotationElements().ConfigureAwait(false);
            }

            if (this.parent != null)
            {
                // Clears the resize flag once the whole axis drawing pass has finished.
                this.parent.IsResize = false;
            }
        }

        /// <summary>
        /// Method to draw ticks.
        /// </summary>
        /// <param name="axis">Represents the axis.</param>
        /// <param name="majorTicks">Represents major ticks.</param>
        /// <param name="tickId">Represents the tick Id.</param>
        /// <param name="tickBounds">Represents the tick bounds.</param>
        /// <param name="minorTicks">Represents the minor ticks.</param>
        /// <param name="axisIndex">Represents axis index.</param>
        private void DrawTicks(LinearGaugeAxis axis, LinearGaugeMajorTicks majorTicks, string tickId, RectOptions tickBounds, LinearGaugeMinorTicks minorTicks, int axisIndex)
        {
            string pathDirection = string.Empty;
            double x, y;
            // An axis with equal minimum and maximum gets zero tick lengths and stroke widths, so
            // nothing visible is drawn.
            double minorHeight = (axis.Minimum != axis.Maximum) ? minorTicks.Height : 0;
            double minorWidth = (axis.Minimum != axis.Maximum) ? minorTicks.Width : 0;
            double majorHeight = (axis.Minimum != axis.Maximum) ? majorTicks.Height : 0;
            double majorWidth = (axis.Minimum != axis.Maximum) ? majorTicks.Width : 0;
            RectOptions? line = this.LineBounds?[axisIndex];
            line ??= new RectOptions();
            string majorTickColor = !string.IsNullOrEmpty(axis.MajorTicks?.Color) ? axis.MajorTicks.Color : this.ThemeStyle?.MajorTickColor;
            string minorTickColor = !string.IsNullOrEmpty(axis.MinorTicks?.Color) ? axis.MinorTicks.Color : this.ThemeStyle?.MinorTickColor;
            string tickColor = tickId == "MajorTicks" ? majorTickColor : minorTickColor;
            VisibleRange? visibleRange = this.VisibleRange?[axisIndex] ?? new VisibleRange();
            double interval = axis.MinorTicks?.Interval ?? 0;
            // Major ticks follow the visible range interval; minor ticks use their own interval or
            // half the major one. Example: range 0 to 100 with interval 20 gives 6 major ticks,
            // and minor ticks every 10 give 11, including positions shared with major ticks.
            interval = tickId == "MajorTicks" ? visibleRange.Interval : (interval == 0) ? visibleRange.Interval / 2 : interval;
            // The interval > 0 guard prevents an endless loop and leaves the path empty.
            for (double i = visibleRange.Min; i <= visibleRange.Max && interval > 0; i += interval)
            {
                if (this.parent?.Orientation == Orientation.Vertical)
                {
                    x = tickBounds.X;
                    y = (GaugeHelper.ValueToCoefficient(i, axis, this.parent.Orientation, visibleRange, this.parent.Container.Type) * line.Height) + line.Y;
                    // Each tick adds a move and line command to one shared path, running across
                    // the axis from the tick bound X by the tick length (20 or 10 when unset);
                    // invariant culture keeps a dot as decimal separator in the SVG path.
                    pathDirection += "M" + x.ToString(this.culture) + SPACE + y.ToString(this.culture) + " L" + (x + (tickId == "MajorTicks" ? majorHeight == -1 ? 20 : majorHeight : minorHeight == -1 ? 10 : minorHeight)).ToString(this.culture) + SPACE + y.ToString(this.culture) + SPACE;
                }
                else
                {
                    x = (GaugeHelper.ValueToCoefficient(i, axis, this.parent?.Orientation ?? Orientation.Vertical, visibleRange, this.parent?.Container.Type ?? default(ContainerType)) * line.Width) + line.X;
                    y = tickBounds.Y;
                    // Horizontal ticks run downward from the tick bound Y by the tick length, at
                    // the X given by the value's fraction of the line width.
                    pathDirection += "M" + x.ToString(this.culture) + SPACE + y.ToString(this.culture) + " L" + x.ToString(this.culture) + SPACE + (y + (tickId == "MajorTicks" ? majorHeight == -1 ? 20 : majorHeight : minorHeight == -1 ? 10 : minorHeight)).ToString(this.culture) + SPACE;
                }
            }

            if (tickId == "MajorTicks")
            {
                // Major ticks use stroke width 2 when unset and take the axis line's dash pattern;
                // minor ticks below use width 1 and no dash pattern.
                this.MajorTickOptions?.Add(new RectOptions
                {
                    Path = pathDirection,
                    Fill = tickColor,
                    Id = this.parent?.ID + "_" + tickId + "Line_" + axisIndex,
                    Stroke = tickColor,
                    StrokeWidth = majorWidth == -1 ? 2 : majorWidth,
                    DashArray = axis.Line?.DashArray,
                    Opacity = 1,
                });
            }
            else
            {
                this.MinorTickOptions?.Add(new RectOptions
                {
                    Path = pathDirection,
                    Fill = tickColor,
                    Id = this.parent?.ID + "_" + tickId + "Line_" + axisIndex,
                    Stroke = tickColor,
                    StrokeWidth = minorWidth == -1 ? 1 : minorWidth,
                    Opacity = 1,
                });
            }
        }

        /// <summary>
        /// DrawAxisLine method
        /// </summary>
        /// <param name="axis">Represents the axis.</param>
        /// <param name="axisIndex">Represents the axis index.</param>
        private void DrawAxisLine(LinearGaugeAxis axis, int axisIndex)
        {
            RectOptions? line = this.LineBounds?[axisIndex];
            line ??= new RectOptions();
            // The axis line color comes from the line settings, or the theme line color when
            // empty.
            string? lineColor = string.IsNullOrEmpty(axis.Line?.Color) ? this.ThemeStyle?.LineColor : axis.Line!.Color;
            // A single segment from the line origin to its far end, down the height for vertical
            // axes or across the width for horizontal ones, closed with z.
            string path = "M" + line.X.ToString(this.culture) + SPACE + line.Y.ToString(this.culture) + " L " + (this.parent?.Orientation == Orientation.Vertical ? line.X : line.X + line.Width).ToString(this.culture) + SPACE + (this.parent?.Orientation == Orientation.Vertical ? line.Y + line.Height : line.Y).ToString(this.culture) + "z";
            // Stroke width falls back to 2 only when the axis has no line settings at all.
            this.AxisLineOptions?.Add(new RectOptions
            {
                Path = path,
                Fill = lineColor,
                Id = this.parent?.ID + "_AxisLine_" + axisIndex.ToString(),
                Stroke = lineColor,
                StrokeWidth = axis.Line?.Width ?? 2,
                DashArray = axis.Line?.DashArray,
            });
        }
    }
}
