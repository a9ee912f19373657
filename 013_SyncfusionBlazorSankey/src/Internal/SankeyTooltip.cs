/*
 * Renders the Sankey chart's hover tooltip as a row of text items with colored squares, or as a
 * host-supplied node or link template, together with a style element holding its rules.
 * UpdateTooltipTheme is expected to run first, since it sets colors, fonts, the fade duration and
 * the region used to flip the tooltip at the edges. The update methods then load content, compute
 * a pixel position and request a render. HideTooltip switches to the fade-out class, waits, and
 * only then stops rendering content. Position and style values are kept in fields that
 * BuildRenderTree reads on every render.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.Sankey.Internal
{
    /// <summary>
    /// Class for handling tooltip of Sankey chart.
    /// </summary>
    public class SankeyTooltip : ComponentBase
    {
        /// <summary>
        /// Milliseconds HideTooltip waits between switching to the fade-out class and removing the
        /// content; UpdateTooltipTheme replaces it with the settings value.
        /// </summary>
        private double _fadeOutDuration = 1000;
        /// <summary>
        /// Class string on the text tooltip div; it also feeds GetTooltipClassStyle, so one
        /// stylesheet rule changes along with it.
        /// </summary>
        private string tooltipClass = "e-sankeychart-tooltip visible";
        /// <summary>
        /// Gates all content output in BuildRenderTree, while the style element is rendered either
        /// way.
        /// </summary>
        private bool isTooltipVisible;
        private int _showVersion;
        /// <summary>
        /// Parallel arrays filled by UpdateTooltipContent, already reversed for right-to-left, and
        /// read by index in RenderTooltipTexts.
        /// </summary>
        private string[] tooltipTexts = System.Array.Empty<string>();
        private string[] tooltipShapeColors = System.Array.Empty<string>();
        private RenderFragment<SankeyNodeContext>? NodeTemplate { get; set; }
        private RenderFragment<SankeyLinkContext>? LinkTemplate { get; set; }
        /// <summary>
        /// At most one of the node or link context/template pairs is set at a time, because both
        /// template update paths clear all four first.
        /// </summary>
        private SankeyNodeContext? NodeContext { get; set; }
        private SankeyLinkContext? LinkContext { get; set; }
        /// <summary>
        /// Off-screen starting position, kept until the first update computes a real one.
        /// </summary>
        private string left = "-100px";
        private string top = "-100px";
        /// <summary>
        /// Chart region whose Width and Height decide whether the tooltip flips; null until
        /// UpdateTooltipTheme runs.
        /// </summary>
        private ElementSize? _availableRegion;
        /// <summary>
        /// Fallback look used when no theme service is given; the theme overwrites it, and then the
        /// settings do.
        /// </summary>
        private string _backgroundColor = "WhiteSmoke";
        private string _fontStyle = "normal";
        private string _fontSize = "14px";
        private string _fontWeight = "normal";
        private string _fontFamily = "Arial, sans-serif";
        private string _fontColor = "black";
        /// <summary>
        /// Estimated tooltip size from the last text measurement; the template paths leave it
        /// unchanged, so they are placed using the previous text size, or zero before any text.
        /// </summary>
        private double _tooltipWidth;
        private double _tooltipHeight;
        internal bool _isRTL;
        private string? tooltipId;

        private void SetDefaultTooltipStyles(SankeyThemeService themeService)
        {
            SankeyThemeTextStyle textStyle = themeService!.GetTooltipTextStyle;
            this._backgroundColor = themeService.GetTooltipFill;
            this._fontStyle = textStyle.FontStyle;
            this._fontSize = textStyle.FontSize;
            this._fontWeight = textStyle.FontWeight;
            this._fontFamily = textStyle.FontFamily;
            this._fontColor = textStyle.FontColor;
        }

        /// <summary>
        /// Applies theme defaults first and then lets the settings override them, so each call
        /// starts from the theme again and earlier overrides are not kept. With a null theme
        /// service the current fields stay as they were.
        /// </summary>
        internal void UpdateTooltipTheme(
            SankeyTooltipSettings? tooltipSettings,
            SankeyThemeService themeService,
            ElementSize availableSize,
            bool isRTL,
            DomRect elementOffset)
        {
            if (themeService != null)
            {
                SetDefaultTooltipStyles(themeService);
            }

            this.SetAvailableRegion(availableSize, elementOffset);
            this._isRTL = isRTL;
            if (tooltipSettings != null)
            {
                // Taken whenever settings exist, even when it is zero, in which case HideTooltip
                // removes the content at once.
                this._fadeOutDuration = tooltipSettings.FadeOutDuration;
                // An empty Fill keeps the theme color.
                if (!string.IsNullOrEmpty(tooltipSettings.Fill))
                {
                    this._backgroundColor = tooltipSettings.Fill;
                }

                if (tooltipSettings.TextStyle != null)
                {
                    ISankeyThemeTextStyle theme = tooltipSettings.TextStyle.GetTextStyle();
                    // Null properties of the settings text style keep the themed value, so a
                    // partial text style still works.
                    this._fontStyle = theme.FontStyle ?? this._fontStyle;
                    this._fontSize = theme.FontSize ?? this._fontSize;
                    this._fontWeight = theme.FontWeight ?? this._fontWeight;
                    this._fontFamily = theme.FontFamily ?? this._fontFamily;
                    this._fontColor = theme.FontColor ?? this._fontColor;
                }
            }
        }

        /// <summary>
        /// Update the Tooltip content For Node Template
        /// </summary>
        /// <param name="context">Sankey Node Context</param>
        /// <param name="x">Position X value</param>
        /// <param name="y">Position Y value</param>
        /// <param name="nodeTemplate">Sankey Node Template</param>
        public void UpdateTooltipContentForNode(SankeyNodeContext context, double x, double y, RenderFragment<SankeyNodeContext> nodeTemplate)
        {
            // Clearing first matters because BuildRenderTree prefers a node template, and a
            // leftover node pair would hide a newly set link template.
            this.ClearTemplateContents();
            this.NodeContext = context;
            this.NodeTemplate = nodeTemplate;
            this.SetTooltipVisibility(true);
            this.UpdateTooltipPosition(x, y);
        }

        /// <summary>
        /// Update the Tooltip content For Link Template
        /// </summary>
        /// <param name="context">Sankey Link Context</param>
        /// <param name="x">Position X value</param>
        /// <param name="y">Position Y value</param>
        /// <param name="linkTemplate">Sankey Link Template</param>
        public void UpdateTooltipContentForLink(SankeyLinkContext context, double x, double y, RenderFragment<SankeyLinkContext> linkTemplate)
        {
            // Same sequence as the node path; the position is based on the last measured text
            // size.
            this.ClearTemplateContents();
            this.LinkContext = context;
            this.LinkTemplate = linkTemplate;
            this.SetTooltipVisibility(true);
            this.UpdateTooltipPosition(x, y);
        }

        /// <summary>
        /// Update the Tooltip content
        /// </summary>
        /// <param name="msg">Tooltip text content</param>
        /// <param name="colors">Tooltip text shape colors</param>
        /// <param name="x">Position X value</param>
        /// <param name="y">Position Y value</param>
        public void UpdateTooltipContent(string[] msg, string[] colors, double x, double y)
        {
            // Null or empty input returns before anything changes, leaving the previous content
            // and visibility in place.
            if (msg == null || colors == null || msg.Length == 0 || colors.Length == 0)
            {
                return;
            }

            this.SetTooltipVisibility(true);
            // Fresh arrays each time, so no entries from a longer earlier list survive.
            this.tooltipTexts = new string[msg.Length];
            this.tooltipShapeColors = new string[msg.Length];
            // Base size of 42 by 20 px, to which each measured text is added.
            this._tooltipWidth = 42;
            this._tooltipHeight = 20;
            // Built from the current font fields, so the measurement uses the same font the style
            // element renders.
            SankeyThemeTextStyle textStyle = new() { FontStyle = this._fontStyle, FontSize = this._fontSize, FontWeight = this._fontWeight, FontFamily = this._fontFamily, FontColor = this._fontColor };
            for (int i = 0; i < msg.Length; i++)
            {
                // In right-to-left mode entries are stored in reverse order, with text and color
                // moving together so each square stays with its text; with three items, item 0
                // goes to slot 2.
                int idx = this._isRTL ? msg.Length - 1 - i : i;
                this.tooltipTexts[idx] = msg[i];
                this.tooltipShapeColors[idx] = i < colors.Length ? colors[i] : "#000000";
                var (width, height) = SankeyHelper.MeasureText(this.tooltipTexts[idx], textStyle);
                // Width grows by each text plus i times 16 px, using the original index: two items
                // 50 and 60 px wide give 42 + 50 + 60 + 16 = 168. Height adds each line's height.
                this._tooltipWidth += width + (i * 16);
                this._tooltipHeight += height;
            }

            this.UpdateTooltipPosition(x, y);
        }

        /// <summary>
        /// Update the tooltip position
        /// </summary>
        /// <param name="x">Position X value</param>
        /// <param name="y">Position Y value</param>
        public void UpdateTooltipPosition(double x, double y)
        {
            // Flips to the left of the pointer when the tooltip would pass the region's right
            // edge, and otherwise offsets it 20 px right. With region width 400, tooltip width
            // 168, two texts and x 300: 300 + 168 + 20 = 488 > 400, so x = max(10, 300 - 168 - 28)
            // = 104. A null region makes the comparison false, so the tooltip goes right.
            if ((x + this._tooltipWidth + 20) > this._availableRegion?.Width)
            {
                // Math.Max keeps the left edge at least 10 px from the origin.
                x = Math.Max(10, x - this._tooltipWidth - (this.tooltipTexts.Length * 14));
            }
            else
            {
                x += 20;
            }

            // Same idea vertically: the tooltip goes above the pointer by its height plus 10 when
            // it would pass the bottom edge, and otherwise 20 px below; no minimum is applied
            // here.
            if ((y + this._tooltipHeight + 20) > this._availableRegion?.Height)
            {
                y = y - this._tooltipHeight - 10;
            }
            else
            {
                y += 20;
            }

            // Invariant culture keeps a period as the decimal separator, so the CSS value stays
            // valid under any current culture.
            this.left = x.ToString(CultureInfo.InvariantCulture) + "px";
            this.top = y.ToString(CultureInfo.InvariantCulture) + "px";
            // InvokeAsync runs the render request on the component's dispatcher, because callers
            // may be on another thread.
            this.InvokeAsync(this.StateHasChanged);
        }

        /// <summary>
        /// Changes both the render gate and the class; used when showing, and after the fade when
        /// hiding.
        /// </summary>
        private void SetTooltipVisibility(bool visibility)
        {
            this.isTooltipVisible = visibility;
            if (visibility)
            {
                this._showVersion++;
            }

            this.tooltipClass = visibility ? "e-sankeychart-tooltip visible" : "e-sankeychart-tooltip fade-out";
        }

        /// <summary>
        /// Changes only the class while the content stays rendered, so the CSS opacity transition
        /// can play during the fade.
        /// </summary>
        private void SetTooltipClass(bool visibility)
        {
            this.tooltipClass = visibility ? "e-sankeychart-tooltip visible" : "e-sankeychart-tooltip fade-out";
            this.InvokeAsync(this.StateHasChanged);
        }

        /// <summary>
        /// Hide the Tooltip by Fade Out.
        /// </summary>
        public async void HideTooltip()
        {
            // The fade class is applied first so the element is still present while it fades.
            this.SetTooltipClass(false);
            int version = this._showVersion;
            // The duration is truncated to whole milliseconds, e.g. 1500.9 becomes 1500.
            await Task.Delay((int)this._fadeOutDuration).ConfigureAwait(false);
            // The content is removed and the template state cleared only after the wait.
            // After ConfigureAwait(false) this may resume outside the renderer's context, so the
            // updates and render request go through InvokeAsync.
            await this.InvokeAsync(() =>
            {
                if (version != this._showVersion)
                {
                    return;
                }

                this.SetTooltipVisibility(false);
                this.ClearTemplateContents();
                this.StateHasChanged();
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Set Tooltip Id
        /// </summary>
        /// <param name="id">Tooltip ID</param>
        public void SetTooltipId(string id)
        {
            // Used for the div ids and every selector in the style element, so it needs to be set
            // before the first render.
            this.tooltipId = id;
        }

        /// <summary>
        /// Set Svg offset
        /// </summary>
        /// <param name="svgOffsetX">Svg offset X</param>
        public void SetSvgOffset(double svgOffsetX)
        {
            // Has no effect until UpdateTooltipTheme has created the region.
            if (this._availableRegion != null)
            {
                this._availableRegion.X = svgOffsetX;
            }
        }

        /// <summary>
        /// Id and class are joined without a space, so the rule matches only the element that
        /// carries both.
        /// </summary>
        private string GetTooltipSelector()
        {
            return "#" + this.tooltipId + ".e-sankeychart-tooltip";
        }

        /// <summary>
        /// Built from the live class string, so this rule's selector changes when the class
        /// switches between visible and fade-out.
        /// </summary>
        private string GetTooltipClassStyle()
        {
            return "#" + this.tooltipId + " > ." + this.tooltipClass;
        }

        private string GetTooltipTemplateSelector()
        {
            return "#" + this.tooltipId + ".e-sankeychart-tooltip-template";
        }

        private string GetVisibleTooltipSelector()
        {
            return "#" + this.tooltipId + ".e-sankeychart-tooltip.visible";
        }

        private string GetFadeOutTooltipSelector()
        {
            return "#" + this.tooltipId + ".e-sankeychart-tooltip.fade-out";
        }

        /// <summary>
        /// Resets both template pairs so BuildRenderTree falls back to text content.
        /// </summary>
        private void ClearTemplateContents()
        {
            this.NodeTemplate = null;
            this.LinkTemplate = null;
            this.NodeContext = null;
            this.LinkContext = null;
        }

        private void SetAvailableRegion(ElementSize availableSize, DomRect elementOffset)
        {
            this._availableRegion = new ElementSize(
                elementOffset != null && !double.IsNaN(elementOffset.Left) ? elementOffset.Left : 0,
                elementOffset != null && !double.IsNaN(elementOffset.Top) ? elementOffset.Top : 0,
                availableSize.Width,
                availableSize.Height);
        }

        /// <summary>
        /// Inline position for template divs; text tooltips take their position from the style
        /// element.
        /// </summary>
        private string GetPositionStyle()
        {
            return "left:" + this.left + "; top:" + this.top + ";";
        }

        /// <inheritdoc/>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // A complete node template pair wins over a link pair, and text is rendered when
            // neither pair is complete.
            if (this.isTooltipVisible)
            {
                if (this.NodeContext != null && this.NodeTemplate != null)
                {
                    // Sequence numbers are fixed literals per source position because Blazor's
                    // diffing matches frames by them; loop iterations reuse the same numbers,
                    // which is the expected pattern.
                    builder.OpenElement(0, "div");
                    builder.AddAttribute(1, "id", this.tooltipId);
                    builder.AddAttribute(2, "class", "e-sankeychart-tooltip-template node");
                    builder.AddAttribute(3, "style", this.GetPositionStyle());
                    builder.AddContent(4, this.NodeTemplate(this.NodeContext));
                    builder.CloseElement();
                }
                else if (this.LinkContext != null && this.LinkTemplate != null)
                {
                    builder.OpenElement(5, "div");
                    builder.AddAttribute(6, "id", this.tooltipId);
                    builder.AddAttribute(7, "class", "e-sankeychart-tooltip-template link");
                    builder.AddAttribute(8, "style", this.GetPositionStyle());
                    builder.AddContent(9, this.LinkTemplate(this.LinkContext));
                    builder.CloseElement();
                }
                else
                {
                    this.RenderTooltipTexts(builder);
                }
            }

            // Styles render even while the tooltip is hidden, so the rules for this id exist
            // before the tooltip element appears.
            this.RenderTooltipStyles(builder);
        }

        private void RenderTooltipTexts(RenderTreeBuilder builder)
        {
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "id", this.tooltipId);
            builder.AddAttribute(12, "class", this.tooltipClass);
            for (int i = 0; i < this.tooltipTexts.Length; i++)
            {
                string text = this.tooltipTexts[i];
                // A text with no matching color gets a fixed fallback color.
                string color = i < this.tooltipShapeColors.Length ? this.tooltipShapeColors[i] : "#000000";
                // Right-to-left puts the text before its square, with the margin on the square's
                // left side; left-to-right reverses both.
                if (this._isRTL)
                {
                    builder.OpenElement(13, "span");
                    builder.AddAttribute(14, "class", "tooltip-text");
                    builder.AddContent(15, text);
                    builder.CloseElement();
                    builder.AddMarkupContent(16, "\r\n                    ");
                    builder.OpenElement(17, "span");
                    builder.AddAttribute(18, "class", "tooltip-square");
                    builder.AddAttribute(19, "style", "background-color: " + color + "; margin-left: 4px;");
                    builder.CloseElement();
                }
                else
                {
                    builder.OpenElement(20, "span");
                    builder.AddAttribute(21, "class", "tooltip-square");
                    builder.AddAttribute(22, "style", "background-color: " + color + "; margin-right: 4px;");
                    builder.CloseElement();
                    builder.AddMarkupContent(23, "\r\n                    ");
                    builder.OpenElement(24, "span");
                    builder.AddAttribute(25, "class", "tooltip-text");
                    builder.AddContent(26, text);
                    builder.CloseElement();
                }

                // Separators go only between items, so two texts get one arrow, which points left
                // in right-to-left mode.
                if (i < this.tooltipTexts.Length - 1)
                {
                    builder.OpenElement(27, "span");
                    builder.AddAttribute(28, "class", "tooltip-separator");
                    builder.AddContent(29, this._isRTL ? "←" : "→");
                    builder.CloseElement();
                }
            }

            builder.CloseElement();
        }

        private void RenderTooltipStyles(RenderTreeBuilder builder)
        {
            // One style element holds every rule for this tooltip, each scoped by the tooltip id.
            // The base rule sets opacity 0 and the visible rule raises it to 1, so content shows
            // only while it has the visible class.
            builder.OpenElement(30, "style");
            builder.AddContent(31, this.GetTooltipSelector());
            builder.AddMarkupContent(32, " { width: fit-content; padding: 10px; border-radius: 4px; background-color: ");
            builder.AddContent(33, this._backgroundColor);
            builder.AddMarkupContent(34, "; position: absolute; left: ");
            builder.AddContent(35, this.left);
            builder.AddMarkupContent(36, "; top: ");
            builder.AddContent(37, this.top);
            builder.AddMarkupContent(38, "; transition: opacity 0.3s; opacity: 0; font-size: ");
            builder.AddContent(39, this._fontSize);
            builder.AddMarkupContent(40, "; font-family: ");
            builder.AddContent(41, this._fontFamily);
            builder.AddMarkupContent(42, "; color: ");
            builder.AddContent(43, this._fontColor);
            builder.AddMarkupContent(44, "; font-weight: ");
            builder.AddContent(45, this._fontWeight);
            builder.AddMarkupContent(46, "; font-style: ");
            builder.AddContent(47, this._fontStyle);
            builder.AddMarkupContent(48, "; pointer-events: none; }\r\n#");
            builder.AddContent(49, this.tooltipId);
            builder.AddMarkupContent(50, " > .tooltip-square { display: inline-block; width: 12px; height: 12px; vertical-align: middle; }\r\n#");
            builder.AddContent(51, this.tooltipId);
            builder.AddMarkupContent(52, " > .tooltip-text { vertical-align: middle; }\r\n#");
            builder.AddContent(53, this.tooltipId);
            builder.AddMarkupContent(54, " > .tooltip-separator { display: inline-block; margin: 0 6px; font-size: 18px; font-weight: 1000; vertical-align: middle; color: ");
            builder.AddContent(55, this._fontColor);
            builder.AddMarkupContent(56, "; }\r\n");
            builder.AddContent(57, this.GetTooltipClassStyle());
            builder.AddMarkupContent(58, " { display: flex; flex-wrap: wrap; align-items: center; }\r\n");
            builder.AddContent(59, this.GetTooltipTemplateSelector());
            builder.AddMarkupContent(60, " { width: fit-content; padding: 5px; margin: 10px; border: 2px solid black; border-radius: 5px; background-color: azure; position: absolute; left: ");
            builder.AddContent(61, this.left);
            builder.AddMarkupContent(62, "; top:");
            builder.AddContent(63, this.top);
            builder.AddMarkupContent(64, "; }\r\n");
            builder.AddContent(65, this.GetVisibleTooltipSelector());
            builder.AddMarkupContent(66, " { opacity: 1; }\r\n");
            builder.AddContent(67, this.GetFadeOutTooltipSelector());
            // The fade-out rule sets its own transition time, separate from the delay HideTooltip
            // waits.
            builder.AddMarkupContent(68, " { transition: opacity 5s ease-out; opacity: 0; }\r\n");
            builder.CloseElement();
        }
    }
}
