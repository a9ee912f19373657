/*
 * Measures, lays out and draws the chart's title and optional subtitle as SVG border rectangles
 * with text. HandleChartSizeChange splits the title into lines for the given width and splits the
 * subtitle to the widest title line. It then reduces the passed rectangle by the space they need
 * on the title's side and stores it. That stored rectangle is what later lets BuildRenderTree
 * draw. RenderTitle computes the title's anchor point, anchor and rotation for each position, then
 * passes its text options to RenderSubTitle, which places the subtitle from the title's
 * coordinates. Default styles are created lazily, so font keys can be read before any style is
 * set.
 */
using System.Globalization;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.DataVizCommon;
namespace Syncfusion.Blazor.Chart3D.Internal;

/// <summary>
/// Represents the TitleChart3DRenderer
/// </summary>
public partial class Chart3DTitleRenderer : Chart3DRenderer
{
    /// <summary>
    /// Lines of the title as split by GetTitle for the rectangle's width; their count sets the
    /// height of the title block.
    /// </summary>
    private List<string> titleCollection = new List<string>();
    private List<string> subtitleCollection = new List<string>();
    /// <summary>
    /// Invariant culture, so coordinates are written with a dot decimal separator in SVG attributes
    /// whatever the user's locale.
    /// </summary>
    private CultureInfo culture = CultureInfo.InvariantCulture;
    /// <summary>
    /// Measured from the whole unsplit title, so Height is one line's height and Width is the full
    /// single-line width.
    /// </summary>
    private Size titleSize = new Size(0, 0);
    private Size subTitleSize = new Size(0, 0);
    /// <summary>
    /// Null until HandleChartSizeChange runs with a non-empty title; BuildRenderTree draws nothing
    /// while it is null.
    /// </summary>
    private Rect availableRect;
    /// <summary>
    /// Widest measured title line, kept across calls and only ever raised; it limits the subtitle's
    /// width and the subtitle layout.
    /// </summary>
    private double maxWidth;
    /// <summary>
    /// Gap reserved beside the title: 15 for top or bottom titles, otherwise 5.
    /// </summary>
    private int padding;
    internal Chart3DTitleStyle TitleStyle { get; set; }

    internal Chart3DSubTitleStyle SubTitleStyle { get; set; }

    /// <summary>
    /// Returns tabIndex value for chart.
    /// </summary>
    private double TabIndex => this.Chart3D?.TabIndex ?? 0;

    /// <summary>
    /// New age ITitleChart3DRenderer
    /// </summary>
    protected override void OnInitialized()
    {
        if (this.Chart3D != null)
        {
            // Registers this renderer on the chart and shares the chart's SVG renderer for
            // drawing.
            this.Chart3D.Chart3DTitleRenderer = this;
            this.SvgRenderer = this.Chart3D.SvgRenderer;
        }

        AddToRenderQueue(this);
    }

    /// <inheritdoc/>
    public override void HandleChartSizeChange(Rect rect)
    {
        // With an empty title or a null rect nothing happens: availableRect stays unchanged and
        // the plot area is not reduced.
        if (!string.IsNullOrEmpty(this.Chart3D?.Title) && rect != null)
        {
            this.SetTitleCollection(rect);
            this.padding = this.TitleStyle?.Position == Chart3DTitlePosition.Top || this.TitleStyle?.Position == Chart3DTitlePosition.Bottom ? 15 : 5;
            // Space needed by the title, e.g. a 20-high line wrapped to 2 lines at Top gives 20 *
            // 2 + 15 = 55.
            double height = (this.titleSize.Height * this.titleCollection.Count) + this.padding;

            if (!string.IsNullOrEmpty(this.Chart3D.SubTitle))
            {
                double textWidth;
                // The subtitle is split to the widest title line, so it never wraps wider than the
                // title above it.
                foreach (string title in this.titleCollection)
                {
                    textWidth = Chart3DHelper.MeasureText(title, this.GetTitleFontOptions()).Width;
                    this.maxWidth = textWidth > this.maxWidth ? textWidth : this.maxWidth;
                }

                this.subtitleCollection = Chart3DHelper.GetTitle(this.Chart3D.SubTitle, this.GetSubTitleFontOptions(), this.maxWidth);
                this.subTitleSize = Chart3DHelper.MeasureText(this.Chart3D.SubTitle, this.GetSubTitleFontOptions());
                // The extra 15 separates the subtitle from the title, e.g. one 16-high subtitle
                // line turns 55 into 55 + 16 + 15 = 86.
                height += (this.subTitleSize.Height * this.subtitleCollection.Count) + 15;
            }

            // Both border widths are added, e.g. borders of 1 and 2 turn 86 into 89.
            double height1 = height + (this.TitleStyle?.Border.Width ?? 0) + (this.SubTitleStyle?.Border.Width ?? 0);
            // The rect is reduced by height1 on the title's side: Top moves Y down and shrinks
            // Height, Bottom only shrinks Height, Left moves X right and shrinks Width. Custom
            // matches no case and leaves the rect as it is.
            switch (this.TitleStyle?.Position)
            {
                case Chart3DTitlePosition.Top:
                    {
                        rect.Y += height1;
                        rect.Height -= height1;
                        break;
                    }

                case Chart3DTitlePosition.Bottom:
                    {
                        rect.Height -= height1;
                        break;
                    }

                case Chart3DTitlePosition.Left:
                    {
                        rect.X += height1;
                        rect.Width -= height1;
                        break;
                    }

                case Chart3DTitlePosition.Right:
                    {
                        // For Right, X moves by the difference of the two border widths instead of
                        // height1, e.g. borders 2 and 1 move X left by 1.
                        rect.X -= this.TitleStyle.Border.Width - (this.SubTitleStyle?.Border.Width ?? 0);
                        rect.Width -= height1;
                        break;
                    }
            }

            // Marks the renderer for redraw; the stored rect below is what BuildRenderTree checks
            // before drawing.
            this.RendererShouldRender = true;
            if (this.availableRect != rect)
            {
                this.availableRect = rect;
            }
        }
    }

    internal void SetTitleCollection(Rect rect)
    {
        // Re-split and re-measured on every call, so a new width or title text replaces the
        // previous lines.
        this.titleCollection = Chart3DHelper.GetTitle(this.Chart3D?.Title ?? string.Empty, this.GetTitleFontOptions(), rect.Width);
        this.titleSize = Chart3DHelper.MeasureText(this.Chart3D?.Title ?? string.Empty, this.GetTitleFontOptions());
    }

    /// <summary>
    /// To get key for title font.
    /// </summary>
    internal string GetTitleFontKey()
    {
        // Creates the default style first so the key, weight_style_family, is read from a real
        // style and not from null values.
        this.SetDefaultTitleStyle();
        return this.TitleStyle?.GetFontWeight(this.Chart3D?.Chart3DThemeStyle) + "_" + this.TitleStyle?.FontStyle + "_" + this.TitleStyle?.GetFontFamily(this.Chart3D?.Chart3DThemeStyle);
    }

    /// <summary>
    /// To get key for subTitle font.
    /// </summary>
    internal string GetSubTitleFontKey()
    {
        // Same as the title key, but for the subtitle style.
        this.SetDefaultSubTitleStyle();
        return this.SubTitleStyle?.GetFontWeight(this.Chart3D?.Chart3DThemeStyle) + "_" + this.SubTitleStyle?.FontStyle + "_" + this.SubTitleStyle?.GetFontFamily(this.Chart3D?.Chart3DThemeStyle);
    }

    /// <summary>
    /// Set the default title style
    /// </summary>
    private void SetDefaultTitleStyle()
    {
        if (this.TitleStyle != null)
        {
            return;
        }

        this.TitleStyle = new Chart3DTitleStyle();
    }

    /// <summary>
    /// Set the default subTitle style
    /// </summary>
    private void SetDefaultSubTitleStyle()
    {
        if (this.SubTitleStyle != null)
        {
            return;
        }

        this.SubTitleStyle = new Chart3DSubTitleStyle();
    }

    private ChartFontOptions GetTitleFontOptions()
    {
        // Creates no default style; if TitleStyle is null, the values fall back to empty strings,
        // center alignment and wrapping.
        ChartFontOptions options = new ChartFontOptions
        {
            Color = this.TitleStyle?.Color ?? string.Empty,
            Size = this.TitleStyle?.GetFontSize(this.Chart3D?.Chart3DThemeStyle) ?? string.Empty,
            FontFamily = this.TitleStyle?.GetFontFamily(this.Chart3D?.Chart3DThemeStyle) ?? string.Empty,
            FontWeight = this.TitleStyle?.GetFontWeight(this.Chart3D?.Chart3DThemeStyle) ?? string.Empty,
            FontStyle = this.TitleStyle?.FontStyle ?? string.Empty,
            TextAlignment = this.TitleStyle?.TextAlignment ?? Alignment.Center,
            TextOverflow = this.TitleStyle?.TextOverflow ?? TextOverflow.Wrap
        };

        return options;
    }

    private ChartFontOptions GetSubTitleFontOptions()
    {
        ChartFontOptions options = new ChartFontOptions
        {
            Color = this.SubTitleStyle?.Color ?? string.Empty,
            Size = this.SubTitleStyle?.GetFontSize(this.Chart3D?.Chart3DThemeStyle) ?? string.Empty,
            FontFamily = this.SubTitleStyle?.GetFontFamily(this.Chart3D?.Chart3DThemeStyle) ?? string.Empty,
            FontWeight = this.SubTitleStyle?.GetFontWeight(this.Chart3D?.Chart3DThemeStyle) ?? string.Empty,
            FontStyle = this.SubTitleStyle?.FontStyle ?? string.Empty,
            TextAlignment = this.SubTitleStyle?.TextAlignment ?? Alignment.Center,
            TextOverflow = this.SubTitleStyle?.TextOverflow ?? TextOverflow.Wrap
        };

        return options;
    }

    /// <summary>
    /// To Render Title Element for Chart
    /// </summary>
    private void RenderTitle(RenderTreeBuilder builder)
    {
        Chart3DMargin titleMargin = this.Chart3D?.Chart3DMargin ?? null;
        int padding = 5;
        string titleTransform = string.Empty;
        if (!string.IsNullOrEmpty(this.Chart3D?.Title))
        {
            string anchor = Chart3DHelper.GetTextAnchor(this.TitleStyle?.TextAlignment ?? Alignment.Center, this.Chart3D!.SyncfusionService.options.EnableRtl);
            // Spans the available width minus the left and right margins; a NaN margin counts as 5
            // in device mode, else 10. E.g. width 600 with NaN margins gives X 10 and width 580.
            Rect titleRect = new Rect(!double.IsNaN(this.Chart3D.Chart3DMargin.Left) ? this.Chart3D.Chart3DMargin.Left : this.SyncfusionService != null && this.SyncfusionService.IsDeviceMode ? 5 : 10, 0, this.Chart3D.AvailableSize.Width - (!double.IsNaN(this.Chart3D.Chart3DMargin.Left) ? this.Chart3D.Chart3DMargin.Left : this.SyncfusionService != null && this.SyncfusionService.IsDeviceMode ? 5 : 10) - (!double.IsNaN(this.Chart3D.Chart3DMargin.Right) ? this.Chart3D.Chart3DMargin.Right : this.SyncfusionService != null && this.SyncfusionService.IsDeviceMode ? 5 : 10), 0);
            double borderWidth = this.TitleStyle?.Border.Width ?? 0;
            Alignment anchors = this.TitleStyle?.TextAlignment ?? Alignment.Center;
            double x = Chart3DHelper.TitlePositionX(titleRect, this.TitleStyle?.TextAlignment ?? Alignment.Center);
            // Baseline of the first line: top margin (or 5/10) plus three quarters of a line
            // height, e.g. 10 + 20 * 3 / 4 = 25.
            double y = !double.IsNaN(this.Chart3D.Chart3DMargin.Top) ? this.Chart3D.Chart3DMargin.Top + (this.titleSize.Height * 3 / 4) : (this.SyncfusionService != null && this.SyncfusionService.IsDeviceMode ? 5 : 10) + (this.titleSize.Height * 3 / 4);
            switch (this.TitleStyle?.Position)
            {
                case Chart3DTitlePosition.Top:
                    {
                        y += (borderWidth * 0.5);
                        // A start anchor shifts right by half the title border plus the chart
                        // border; an end anchor shifts left by twice the title border plus the
                        // chart border; middle stays put.
                        x += anchor == "start" ? borderWidth * 0.5 + (this.Chart3D.Chart3DBorderRenderer?.ChartBorder?.Width ?? 0) : anchor == "end" ? (-borderWidth * 2) - (this.Chart3D.Chart3DBorderRenderer?.ChartBorder?.Width ?? 0) : 0;
                        break;
                    }

                case Chart3DTitlePosition.Bottom:
                    {
                        x += anchor == "start" ? borderWidth * 0.5 + (this.Chart3D.Chart3DBorderRenderer?.ChartBorder?.Width ?? 0) : anchor == "end" ? (-borderWidth * 2) - (this.Chart3D.Chart3DBorderRenderer?.ChartBorder?.Width ?? 0) : 0;
                        // Measured up from the bottom edge, leaving room for the subtitle below.
                        // E.g. height 400, bottom margin 10, subtitle 16, title 20, border 1 gives
                        // 400 - 10 - 16 - 10 - 0.5 = 363.5. subTitleSize stays 0 while no subtitle
                        // has been measured.
                        y = this.Chart3D.AvailableSize.Height - (!double.IsNaN(this.Chart3D.Chart3DMargin.Bottom) ? this.Chart3D.Chart3DMargin.Bottom : 0) - this.subTitleSize.Height - (this.titleSize.Height / 2) - (borderWidth * 0.5) - ((this.SubTitleStyle?.Border.Width ?? 0) * 0.5);
                        break;
                    }

                case Chart3DTitlePosition.Left:
                    {
                        // The rotated title sits just inside the left margin: three quarters of a
                        // line height plus half the border from it.
                        x = (!double.IsNaN(titleMargin.Left) ? titleMargin.Left : 0) + (this.titleSize.Height * 3 / 4) + (borderWidth * 0.5);
                        // Far places the point near the bottom edge, Near places it at the bottom
                        // margin (or the borders when that margin is NaN), and any other alignment
                        // places it at mid-height.
                        y = anchors == Alignment.Far ? this.Chart3D.AvailableSize.Height - (!double.IsNaN(titleMargin.Bottom) ? titleMargin.Bottom : 0) - (borderWidth * 0.5) - (this.Chart3D.Chart3DBorderRenderer?.ChartBorder?.Width ?? 0) : anchors == Alignment.Near ? double.IsNaN(titleMargin.Bottom) ? 0 + (borderWidth * 0.5) + (this.Chart3D.Chart3DBorderRenderer?.ChartBorder?.Width ?? 0) : titleMargin.Bottom : this.Chart3D.AvailableSize.Height / 2;
                        // Anchors are reassigned for text turned by -90 degrees, and RTL then
                        // swaps start and end.
                        anchor = anchors == Alignment.Far ? "start" : anchors == Alignment.Near ? "end" : "middle";
                        anchor = this.Chart3D.SyncfusionService.options.EnableRtl ? anchor == "end" ? "start" : anchor == "start" ? "end" : anchor : anchor;
                        // Rotation is about the anchor point itself, so x and y stay where the
                        // text starts.
                        titleTransform = "rotate(" + -90 + "," + x.ToString(this.culture) + "," + y.ToString(this.culture) + ")";
                        break;
                    }

                case Chart3DTitlePosition.Right:
                    {
                        x = this.Chart3D.AvailableSize.Width - (!double.IsNaN(titleMargin.Right) ? titleMargin.Right : 0) - (this.titleSize.Height * 3 / 4) - (borderWidth * 0.5);
                        y = anchors == Alignment.Far ? this.Chart3D.AvailableSize.Height - (!double.IsNaN(titleMargin.Bottom) ? titleMargin.Bottom : 0) - (borderWidth * 0.5) - (this.Chart3D.Chart3DBorderRenderer?.ChartBorder?.Width ?? 0) : anchors == Alignment.Near ? (!double.IsNaN(titleMargin.Bottom) ? titleMargin.Bottom : 0) + (borderWidth * 0.5) + (this.Chart3D.Chart3DBorderRenderer?.ChartBorder?.Width ?? 0) : this.Chart3D.AvailableSize.Height / 2;
                        // Mirrors the Left case for text turned by +90 degrees, so Far and Near
                        // map to the opposite anchors.
                        anchor = anchors == Alignment.Far ? "end" : anchors == Alignment.Near ? "start" : "middle";
                        anchor = this.Chart3D.SyncfusionService.options.EnableRtl ? anchor == "end" ? "start" : anchor == "start" ? "end" : anchor : anchor;
                        titleTransform = "rotate(" + 90 + "," + x.ToString(this.culture) + "," + y.ToString(this.culture) + ")";
                        break;
                    }

                case Chart3DTitlePosition.Custom:
                    {
                        // Custom takes the style's coordinates as they are, keeping the anchor
                        // derived from alignment and RTL.
                        x = this.TitleStyle.X;
                        y = this.TitleStyle.Y;
                        break;
                    }
            }

            // The left edge backs off from x by half the width (middle), the full width (end) or
            // only the padding of 5 (start). The top is y minus three quarters of a line, since y
            // is a baseline, and the height is one line per split line. E.g. middle x 300, width
            // 100, height 20: X 245, width 110, height 20.
            RectOptions options = new RectOptions(
                this.Chart3D.ID + "-chart-title-border",
                x - (anchor == "middle" ? (this.titleSize.Width / 2) + padding : anchor == "end" ? this.titleSize.Width + padding : padding),
                y - this.titleSize.Height + (this.titleSize.Height / 4),
                this.titleSize.Width + (padding * 2),
                this.titleSize.Height * this.titleCollection.Count,
                borderWidth,
                this.TitleStyle?.Border.Color ?? string.Empty,
                this.TitleStyle?.Background ?? string.Empty,
                this.TitleStyle?.Border.CornerRadius ?? 0.8,
                this.TitleStyle?.Border.CornerRadius ?? 0.8,
                1.0,
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                "true",
                "Rect Element");
            // The border gets the same rotation as the text so both turn together.
            options.Transform = !string.IsNullOrEmpty(titleTransform) ? titleTransform : string.Empty;
            this.SvgRenderer?.RenderRect(builder, options);

            string xValue = Convert.ToString(x, this.culture);
            string yValue = Convert.ToString(y, this.culture);
            // An empty or null title color falls back to the theme's title color.
            TextOptions textOptions = new TextOptions(xValue, yValue, string.IsNullOrEmpty(this.TitleStyle?.Color) ? this.Chart3D.Chart3DThemeStyle?.ChartTitle ?? string.Empty : this.TitleStyle.Color, this.GetTitleFontOptions(), this.Chart3D.Title, anchor, this.Chart3D.ID + "-chart-title", string.Empty, titleTransform, "auto", this.Chart3D.Title, string.Empty, this.TabIndex.ToString(this.culture), string.Empty);
            // Sets the split lines, so each entry of titleCollection is drawn as its own line.
            textOptions.TextCollection = this.titleCollection;
            textOptions.Font = this.GetTitleFontOptions();
            Chart3DHelper.TextElement(builder, this.Chart3D.SvgRenderer, textOptions);
            if (!string.IsNullOrEmpty(this.Chart3D.SubTitle))
            {
                // The subtitle is drawn only inside the title branch, so a subtitle never appears
                // without a title.
                this.RenderSubTitle(builder, textOptions);
            }
        }
    }

    /// <summary>
    ///  To Render SubTitle Element for Chart
    /// </summary>
    private void RenderSubTitle(RenderTreeBuilder builder, TextOptions options)
    {
        // Half of this padding, 5 via integer division, is used on each side of the subtitle.
        int padding = 10;
        string anchor = Chart3DHelper.GetTextAnchor(this.SubTitleStyle?.TextAlignment ?? Alignment.Center, this.Chart3D?.SyncfusionService.options.EnableRtl ?? false);
        Alignment alignment = this.TitleStyle?.TextAlignment ?? Alignment.Center;
        // Uses the title's alignment, not the subtitle's, to place a maxWidth-wide box under the
        // title. E.g. centered title x 300 with maxWidth 200 gives box X 200; Far ends the box at
        // the title's x.
        double x = alignment == Alignment.Far ? Convert.ToDouble(options.X, this.culture) - this.maxWidth : alignment == Alignment.Center ? Convert.ToDouble(options.X, this.culture) - (this.maxWidth * 0.5) : Convert.ToDouble(options.X, this.culture);
        Rect subTitleRect = new Rect(x, 0, this.maxWidth, 0);

        if (this.TitleStyle?.Position == Chart3DTitlePosition.Left)
        {
            // For a left title, the Far and Near cases are swapped compared with the default
            // placement; Far uses the left margin plus three quarters of a subtitle line.
            subTitleRect.X = alignment == Alignment.Far ? (this.Chart3D != null && !double.IsNaN(this.Chart3D.Chart3DMargin.Left) ? this.Chart3D.Chart3DMargin.Left : 0) + (this.subTitleSize.Height * 3 / 4) : alignment == Alignment.Center ? Convert.ToDouble(options.X, this.culture) - (this.maxWidth * 0.5) : Convert.ToDouble(options.X, this.culture) - this.maxWidth;
        }

        // Title baseline times title line count, plus one subtitle line, 5 padding and the
        // borders. E.g. 25 * 1 + 16 + 5 + 0 + 0 = 46.
        double y = (Convert.ToDouble(options.Y, this.culture) * options.TextCollection.Count) + this.subTitleSize.Height + (padding / 2) + (this.TitleStyle?.Border.Width ?? 0) + ((this.SubTitleStyle?.Border.Width ?? 0) * 0.5);
        if (this.TitleStyle?.Position == Chart3DTitlePosition.Bottom)
        {
            // For a bottom title, the subtitle uses half the title and subtitle heights instead of
            // the border widths.
            y = (Convert.ToDouble(options.Y, this.culture) * options.TextCollection.Count) + (padding / 2) + (this.titleSize.Height / 2) + (this.subTitleSize.Height / 2);
        }

        // Same backing-off rule as the title border, but with half padding and the subtitle's own
        // alignment within subTitleRect.
        RectOptions subTitleOptions = new RectOptions(this.Chart3D?.ID + "-chart-sub-title-border", Chart3DHelper.TitlePositionX(subTitleRect, this.SubTitleStyle?.TextAlignment ?? Alignment.Center) - (anchor == "middle" ? (this.subTitleSize.Width / 2) + (padding / 2) : anchor == "end" ? this.subTitleSize.Width + (padding / 2) : padding / 2), y - this.subTitleSize.Height + (this.subTitleSize.Height / 4), this.subTitleSize.Width + padding, this.subTitleSize.Height * this.subtitleCollection.Count, this.SubTitleStyle?.Border.Width ?? 0, this.SubTitleStyle?.Border.Color ?? string.Empty, this.SubTitleStyle?.Background ?? string.Empty, this.SubTitleStyle?.Border.CornerRadius ?? 0.8, this.SubTitleStyle?.Border.CornerRadius ?? 0.8, 1.0, string.Empty, string.Empty, string.Empty, string.Empty, "true", "Rect Element");
        // Shares the title's rotation, so a Left or Right subtitle turns with the title.
        subTitleOptions.Transform = options.Transform;
        this.SvgRenderer?.RenderRect(builder, subTitleOptions);

        string subTitleXValue = Chart3DHelper.TitlePositionX(subTitleRect, this.SubTitleStyle?.TextAlignment ?? Alignment.Center).ToString(this.culture);
        string subTitleYValue = Convert.ToString(y, this.culture);
        // Only a null subtitle color falls back to the theme color; an empty string is kept.
        TextOptions subTitleTextOptions = new TextOptions(subTitleXValue, subTitleYValue, this.SubTitleStyle?.Color ?? this.Chart3D?.Chart3DThemeStyle?.ChartSubTitle ?? string.Empty, this.GetSubTitleFontOptions(), this.Chart3D?.SubTitle ?? string.Empty, anchor, this.Chart3D?.ID + "-chart-sub-title", options.Transform, string.Empty, "auto", string.Empty, "text");
        subTitleTextOptions.TextCollection = this.subtitleCollection;
        subTitleTextOptions.Font = this.GetSubTitleFontOptions();
        Chart3DHelper.TextElement(builder, this.Chart3D?.SvgRenderer, subTitleTextOptions);
    }

    /// <summary>
    /// Build component tree
    /// </summary>
    /// <param name="builder">Rendertree builder</param>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        base.BuildRenderTree(builder);
        // Draws only after a size change has stored availableRect, then clears the redraw flag
        // until the next change.
        if (this.availableRect != null && builder != null)
        {
            this.RenderTitle(builder);
            this.RendererShouldRender = false;
        }
    }

    /// <summary>
    /// On theme change.
    /// </summary>
    internal void OnChart3DThemeChanged()
    {
        // Forces a redraw so theme-dependent colors and fonts are read again.
        this.RendererShouldRender = true;
        this.ProcessRenderQueue();
    }

    /// <inheritdoc/>
    internal override void SetChart3DDefaultRendererValues()
    {
        // Defaults are created before the size handling so the fonts used for measuring come from
        // real styles.
        this.SetDefaultTitleStyle();
        this.SetDefaultSubTitleStyle();
        if (this.Chart3D != null)
        {
            this.HandleChartSizeChange(this.Chart3D.InitialRect);
        }
    }
}
