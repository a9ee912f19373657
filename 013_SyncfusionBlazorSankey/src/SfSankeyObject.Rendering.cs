/*
 * Builds the chart's SVG from the option collections that the layout filled, plus small helpers
 * for ids, background and the reveal animation. The tree cascades the component to child content
 * and draws gradients, a reveal clip, a text shadow filter and the background. It then draws
 * titles, nodes, links, labels and the legend, and ends with a style block of focus outlines and
 * wipe keyframes. Nodes, links and labels are clipped by a rectangle animated by
 * GetAnimationEffect, and the element references captured here feed keyboard focus.
 */
using System;
using System.Globalization;
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.Internal;
using Syncfusion.Blazor.DataVizCommon;
using Syncfusion.Blazor.Sankey.Internal;

namespace Syncfusion.Blazor.Sankey
{
    /// <summary>
    /// Represents the Sankey chart component for data visualization.
    /// </summary>
    public partial class SfSankey
    {
        /// <summary>
        /// The id of the svg element, which ExportAsync also uses to find what to export.
        /// </summary>
        private string SvgId()
        {
            return ID + "_svg";
        }

        internal string GetAnimationEffect()
        {
            if (!ShouldAnimate())
            {
                return "none";
            }
            // The direction follows orientation and RTL: horizontal wipes grow from the left, or
            // from the right under RTL, and vertical wipes grow from the top, or from the bottom
            // under RTL.
            string effectName = IsVertical()
                ? (IsRTL() ? "wipeEffectVerticalBTT" : "wipeEffectVerticalTTB")
                : (IsRTL() ? "wipeEffectHorizontalRTL" : "wipeEffectHorizontalLTR");
            // Milliseconds become seconds, formatted with the invariant culture so CSS never gets
            // a decimal comma. For example, duration 2000 and delay 500 give the effect name
            // followed by 2s ease 0.5s forwards, and forwards keeps the fully revealed end state.
            return FormattableString.Invariant($"{effectName} {AnimationDuration / 1000d}s ease {AnimationDelay / 1000d}s forwards");
        }

        internal bool ShouldAnimate()
        {
            // Animation needs the chart flag, a positive duration and a global mode of Default or
            // Enable. Any other global mode turns it off for every chart.
            return EnableAnimation && AnimationDuration > 0d &&
                (SyncfusionService!.options.Animation == GlobalAnimationMode.Default || SyncfusionService.options.Animation == GlobalAnimationMode.Enable);
        }

        internal void DisableAnimation()
        {
            // Writes the backing field directly instead of using the setter. Animation stays off
            // until EnableAnimation is assigned true again.
            _enableAnimation = false;
        }

        private bool IsVertical()
        {
            return Orientation == SankeyOrientation.Vertical;
        }

        private string GetBackground()
        {
            // The fill is chosen in order: the explicit color, then the theme background when
            // there is no image, and otherwise a reference to the element with id
            // ID_background_img.
            if (!string.IsNullOrWhiteSpace(BackgroundColor))
            {
                return BackgroundColor;
            }
            if (string.IsNullOrWhiteSpace(BackgroundImage))
            {
                return ThemeService?.GetBackgroundColor ?? string.Empty;
            }
            return "url(#" + ID + "_background_img)";
        }

        private static string GetInvariantString(double value)
        {
            // SVG numbers need a dot as decimal separator. The invariant culture keeps 12.5 from
            // turning into 12,5 under cultures that use a comma.
            return value.ToString(CultureInfo.InvariantCulture);
        }

        private string GetFilterByColor(string color)
        {
            // Only labels whose fill is exactly white get the black shadow filter defined in defs,
            // and every other color gets none.
            if (color == "white")
            {
                return "url(#" + ID + "_text-black-shadow)";
            }
            return "";
        }

        /// <summary>
        /// Builds the render tree for the Sankey chart component.
        /// </summary>
        /// <param name="__builder">The render tree builder.</param>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // The shared component counter goes up by one only while it is between 0 and 5.
            // Outside that range it stays as it is.
            SyncfusionService!.ComponentCount = SyncfusionService.ComponentCount +
                (SyncfusionService.ComponentCount < 0 || SyncfusionService.ComponentCount > 5 ? 0 : 1);
            // The module init component is emitted only by the first chart rendered with this
            // shared service.
            if (!SyncfusionService.IsModuleInitComponentInitialized)
            {
                SyncfusionService.IsModuleInitComponentInitialized = true;
                __builder.OpenComponent<ModuleInitComponent>(0);
                __builder.CloseComponent();
            }
            // Cascades this instance, so components in ChildContent receive the chart as a
            // cascading value.
            __builder.OpenComponent<CascadingValue<SfSankey>>(1);
            __builder.AddAttribute(2, "Value", this);
            __builder.AddAttribute(3, "ChildContent", (RenderFragment)((__builder2) => {
                    __builder2.OpenElement(4, "div");
                    __builder2.AddAttribute(5, "aria-label", this.AccessibilityDescription);
                    __builder2.AddAttribute(6, "role", "graphics-document");
                    __builder2.AddAttribute(7, "id", this.ID);
                    __builder2.AddAttribute(8, "class", "e-sankeychart e-control e-lib e-touch " + this.CssClass);
                    __builder2.AddAttribute(9, "tabindex", this.TabIndex);
                    // The element captured here is what OnAfterScriptRendered passes to the script
                    // and what PrintAsync prints by default.
                    __builder2.AddElementReferenceCapture(10, (__value) => {
                            this.Element  = __value;
                        }
                    );
                    __builder2.OpenComponent<SankeyTooltip>(11);
                    // The captured tooltip is the one InitializeTooltipHelper hands to the helper.
                    __builder2.AddComponentReferenceCapture(12, (__value) => {
                            this._sankeyTooltip  = (SankeyTooltip) __value;
                        }
                    );
                    __builder2.CloseComponent();
                    if (AvailableSize != null)
                    {
                    __builder2.OpenElement(13, "svg");
                    __builder2.AddAttribute(14, "id", SvgId());
                    __builder2.AddAttribute(15, "height", GetInvariantString(AvailableSize.Height));
                    __builder2.AddAttribute(16, "width", GetInvariantString(AvailableSize.Width));
                    __builder2.OpenElement(17, "defs");
                              if (_gradientInfoDictionary != null)
                              {
                                  foreach (var kvp in _gradientInfoDictionary)
                                  {
                                      string pathId = kvp.Key;
                                      var gradientInfo = kvp.Value;

                                      // Horizontal gradients run left to right (x2 at 100%) and
                                      // vertical ones top to bottom (y2 at 100%), from the source
                                      // color to the target color.
                                      if (!gradientInfo.IsVertical)
                                      {
                    __builder2.OpenElement(18, "linearGradient");
                    __builder2.AddAttribute(19, "id", pathId);
                    __builder2.AddAttribute(20, "x1", "0%");
                    __builder2.AddAttribute(21, "y1", "0%");
                    __builder2.AddAttribute(22, "x2", "100%");
                    __builder2.AddAttribute(23, "y2", "0%");
                    __builder2.OpenElement(24, "stop");
                    __builder2.AddAttribute(25, "offset", "0%");
                    __builder2.AddAttribute(26, "style", "stop-color:" + gradientInfo.SourceColor + ";stop-opacity:1");
                    __builder2.CloseElement();
                    __builder2.AddMarkupContent(27, "\r\n                                    ");
                    __builder2.OpenElement(28, "stop");
                    __builder2.AddAttribute(29, "offset", "100%");
                    __builder2.AddAttribute(30, "style", "stop-color:" + gradientInfo.TargetColor + ";stop-opacity:1");
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                                      }
                                      else
                                      {
                    __builder2.OpenElement(31, "linearGradient");
                    __builder2.AddAttribute(32, "id", pathId);
                    __builder2.AddAttribute(33, "x1", "0%");
                    __builder2.AddAttribute(34, "y1", "0%");
                    __builder2.AddAttribute(35, "x2", "0%");
                    __builder2.AddAttribute(36, "y2", "100%");
                    __builder2.OpenElement(37, "stop");
                    __builder2.AddAttribute(38, "offset", "0%");
                    __builder2.AddAttribute(39, "style", "stop-color:" + gradientInfo.SourceColor + ";stop-opacity:1");
                    __builder2.CloseElement();
                    __builder2.AddMarkupContent(40, "\r\n                                    ");
                    __builder2.OpenElement(41, "stop");
                    __builder2.AddAttribute(42, "offset", "100%");
                    __builder2.AddAttribute(43, "style", "stop-color:" + gradientInfo.TargetColor + ";stop-opacity:1");
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                                      }
                                  }
                              }
                    // The reveal rectangle starts empty along the flow: width 0 for horizontal
                    // charts and height 0 for vertical ones, starting at the far edge under RTL.
                    // The keyframes in the style block grow it to 100%.
                    __builder2.OpenElement(44, "clipPath");
                    __builder2.AddAttribute(45, "id", this.ID + "_revealClip");
                    __builder2.OpenElement(46, "rect");
                    __builder2.AddAttribute(47, "id", this.ID + "_revealRect");
                    __builder2.AddAttribute(48, "x", GetInvariantString(!IsVertical() && IsRTL() ? AvailableSize.Width : 0));
                    __builder2.AddAttribute(49, "y", GetInvariantString(IsVertical() && IsRTL() ? AvailableSize.Height : 0));
                    __builder2.AddAttribute(50, "width", IsVertical() ? "100%" : "0");
                    __builder2.AddAttribute(51, "height", IsVertical() ? "0" : "100%");
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                    __builder2.AddMarkupContent(52, "\r\n                        ");
                    // Shadow filter for white labels: an offset, blurred copy flooded black is
                    // merged under the original text.
                    __builder2.OpenElement(53, "filter");
                    __builder2.AddAttribute(54, "id", this.ID + "_text-black-shadow");
                    __builder2.AddAttribute(55, "x", "0");
                    __builder2.AddAttribute(56, "y", "0");
                    __builder2.AddAttribute(57, "width", "200%");
                    __builder2.AddAttribute(58, "height", "200%");
                    __builder2.AddMarkupContent(59, "<feOffset dx=\"0.5\" dy=\"0.5\" result=\"offset\"></feOffset>\r\n                            \r\n                            <feGaussianBlur in=\"offset\" stdDeviation=\"1.3\" result=\"blurred\"></feGaussianBlur>\r\n                            \r\n                            <feFlood flood-color=\"black\" flood-opacity=\"1\" result=\"shadowColor\"></feFlood>\r\n                            <feComposite in2=\"blurred\" operator=\"in\" result=\"shadow\"></feComposite>\r\n                            \r\n                            ");
                    __builder2.AddMarkupContent(60, "<feMerge><feMergeNode in=\"shadow\"></feMergeNode>\r\n                              <feMergeNode in=\"SourceGraphic\"></feMergeNode></feMerge>");
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                    // The image element is written only when an image URL is set.
                    if (!string.IsNullOrEmpty(BackgroundImage))
                    {
                    __builder2.OpenElement(61, "image");
                    __builder2.AddAttribute(62, "id", this.ID + "_background_img");
                    __builder2.AddAttribute(63, "href", BackgroundImage);
                    __builder2.AddAttribute(64, "x", "0");
                    __builder2.AddAttribute(65, "y", "0");
                    __builder2.AddAttribute(66, "width", GetInvariantString(AvailableSize.Width));
                    __builder2.AddAttribute(67, "height", GetInvariantString(AvailableSize.Height));
                    __builder2.AddAttribute(68, "visibility", "visible");
                    __builder2.AddAttribute(69, "preserveAspectRatio", "none");
                    __builder2.CloseElement();
                    }
                    // A rectangle covering the whole svg, filled by GetBackground and outlined
                    // with BorderColor and BorderWidth.
                    __builder2.OpenElement(70, "rect");
                    __builder2.AddAttribute(71, "id", this.ID + "_background");
                    __builder2.AddAttribute(72, "x", "0");
                    __builder2.AddAttribute(73, "y", "0");
                    __builder2.AddAttribute(74, "width", GetInvariantString(AvailableSize.Width));
                    __builder2.AddAttribute(75, "height", GetInvariantString(AvailableSize.Height));
                    __builder2.AddAttribute(76, "fill", GetBackground());
                    __builder2.AddAttribute(77, "stroke", BorderColor);
                    __builder2.AddAttribute(78, "stroke-width", GetInvariantString(BorderWidth));
                    __builder2.CloseElement();
                    __builder2.AddMarkupContent(79, "\r\n                ");
                    __builder2.OpenElement(80, "g");
                    __builder2.AddAttribute(81, "id", this.ID + "_titles_collection");
                      if (_textOptionsList != null)
                      {
                           foreach (var option in _textOptionsList)
                           {
                                  // Titles and labels share _textOptionsList. Ids containing
                                  // title_ are drawn in this group, and ids containing label_ in
                                  // the labels group.
                                  if (option.Id.IndexOf("title_") > -1)
                                  {
                    __builder2.OpenElement(82, "text");
                    __builder2.AddAttribute(83, "id", option.Id);
                    __builder2.AddAttribute(84, "x", option.X);
                    __builder2.AddAttribute(85, "y", option.Y);
                    __builder2.AddAttribute(86, "aria-hidden", "true");
                    __builder2.AddAttribute(87, "role", "text");
                    __builder2.AddAttribute(88, "font-size", option.FontSize);
                    __builder2.AddAttribute(89, "font-weight", option.FontWeight);
                    __builder2.AddAttribute(90, "font-style", option.FontStyle);
                    __builder2.AddAttribute(91, "font-family", option.FontFamily);
                    __builder2.AddAttribute(92, "fill", option.Fill);
                    __builder2.AddAttribute(93, "text-anchor", option.TextAnchor);
                    __builder2.AddContent(94, option.Text);
                    __builder2.CloseElement();
                                  }
                           }
                      }
                    __builder2.CloseElement();
                    __builder2.AddMarkupContent(95, "\r\n                ");
                    __builder2.OpenElement(96, "g");
                    __builder2.AddAttribute(97, "id", this.ID + "_nodes_collection");
                    // The clip is attached while EnableAnimation is on. A null value leaves the
                    // attribute off, so nothing is clipped.
                    __builder2.AddAttribute(98, "clip-path", EnableAnimation ? $"url(#{this.ID}_revealClip)" : null);
                      if (_rectOptionsList != null)
                      {
                           for (int i = 0; i < _rectOptionsList.Count; i++)
                           {
                                   // ElementAt walks the dictionary values in enumeration order,
                                   // so the legend rectangle added first is drawn first.
                                   var option = _rectOptionsList.Values.ElementAt(i);
                                   string nodeId = option.Id;
                    __builder2.OpenElement(99, "rect");
                    // The focus class goes on the element whose id matches the keyboard-focused
                    // id, which is why key handling ends with a render.
                    __builder2.AddAttribute(100, "class", _currentFocusedElementId == nodeId ? "e-sankeychart-focus" : "");
                    __builder2.AddAttribute(101, "id", nodeId);
                    // Only the entry enumerated second gets the chart's TabIndex, and never one
                    // whose id contains legend_background. All others get -1, so Tab reaches one
                    // node and arrow keys do the rest.
                    __builder2.AddAttribute(102, "tabindex", nodeId.IndexOf("legend_background") > -1 || i != 1 ? -1d : this.TabIndex);
                    __builder2.AddAttribute(103, "role", "graphics-symbol");
                    __builder2.AddAttribute(104, "aria-label", option.AccessibilityText);
                    __builder2.AddAttribute(105, "aria-roledescription", "Node");
                    __builder2.AddAttribute(106, "title", option.Title);
                    __builder2.AddAttribute(107, "aria-hidden", option.AriaHidden);
                    __builder2.AddAttribute(108, "x", GetInvariantString(option.X));
                    __builder2.AddAttribute(109, "y", GetInvariantString(option.Y));
                    __builder2.AddAttribute(110, "width", GetInvariantString(option.Width));
                    __builder2.AddAttribute(111, "height", GetInvariantString(option.Height));
                    __builder2.AddAttribute(112, "fill", option.Fill);
                    __builder2.AddAttribute(113, "stroke", option.Stroke);
                    __builder2.AddAttribute(114, "opacity", GetInvariantString(option.Opacity));
                    __builder2.AddAttribute(115, "stroke-width", GetInvariantString(option.StrokeWidth));
                    __builder2.AddAttribute(116, "style", "outline: none;");
                    __builder2.AddElementReferenceCapture(117, (__value) => {
                                // The reference is stored under the option's id, the key that
                                // FocusNode and FocusElement look up.
                                NodeRefs[nodeId] = __value;
                    }
                    );
                    __builder2.CloseElement();
                           }
                      }
                    __builder2.CloseElement();
                    __builder2.AddMarkupContent(118, "\r\n                ");
                    __builder2.OpenElement(119, "g");
                    __builder2.AddAttribute(120, "id", this.ID + "_links_collection");
                    __builder2.AddAttribute(121, "clip-path", EnableAnimation ? $"url(#{this.ID}_revealClip)" : null);
                       if (_linkPathOptionsList != null)
                       {
                             for (int i = 0; i < _linkPathOptionsList.Count; i++)
                             {
                                  var pathOption = _linkPathOptionsList.Values.ElementAt(i);
                                  string linkId = pathOption.Id;
                    __builder2.OpenElement(122, "path");
                    __builder2.AddAttribute(123, "class", _currentFocusedElementId == linkId ? "e-sankeychart-path-focus" : "");
                    __builder2.AddAttribute(124, "id", linkId);
                    // Only the first link is in the tab order, and arrow keys move between the
                    // rest.
                    __builder2.AddAttribute(125, "tabindex", i == 0 ? this.TabIndex : -1);
                    __builder2.AddAttribute(126, "role", "graphics-symbol");
                    __builder2.AddAttribute(127, "aria-roledescription", "Link");
                    __builder2.AddAttribute(128, "aria-label", pathOption.AccessibilityText);
                    __builder2.AddAttribute(129, "title", pathOption.Title);
                    __builder2.AddAttribute(130, "aria-hidden", "false");
                    __builder2.AddAttribute(131, "d", pathOption.Direction);
                    __builder2.AddAttribute(132, "stroke-dasharray", pathOption.StrokeDashArray);
                    __builder2.AddAttribute(133, "stroke", pathOption.Stroke);
                    __builder2.AddAttribute(134, "stroke-width", GetInvariantString(pathOption.StrokeWidth));
                    __builder2.AddAttribute(135, "fill", pathOption.Fill);
                    __builder2.AddAttribute(136, "opacity", GetInvariantString(pathOption.Opacity));
                    __builder2.AddAttribute(137, "style", "outline: none;");
                    __builder2.AddElementReferenceCapture(138, (__value) => {
                                 LinkRefs[linkId] = __value;
                    }
                    );
                    __builder2.CloseElement();
                             }
                       }
                    __builder2.CloseElement();
                    __builder2.AddMarkupContent(139, "\r\n                ");
                    __builder2.OpenElement(140, "g");
                    __builder2.AddAttribute(141, "id", this.ID + "_labels_collection");
                    // Labels ignore pointer events, so the pointer reaches the nodes and links
                    // beneath them for hit tests and clicks.
                    __builder2.AddAttribute(142, "style", "pointer-events: none;");
                    __builder2.AddAttribute(143, "clip-path", EnableAnimation ? $"url(#{this.ID}_revealClip)" : null);
                      if (_textOptionsList != null)
                      {
                           foreach (var option in _textOptionsList)
                           {
                               if (option.Id.IndexOf("label_") > -1)
                               {
                    __builder2.OpenElement(144, "text");
                    __builder2.AddAttribute(145, "id", option.Id);
                    __builder2.AddAttribute(146, "x", option.X);
                    __builder2.AddAttribute(147, "y", option.Y);
                    __builder2.AddAttribute(148, "aria-hidden", "true");
                    __builder2.AddAttribute(149, "role", "text");
                    __builder2.AddAttribute(150, "font-size", option.FontSize);
                    __builder2.AddAttribute(151, "font-weight", option.FontWeight);
                    __builder2.AddAttribute(152, "font-style", option.FontStyle);
                    __builder2.AddAttribute(153, "font-family", option.FontFamily);
                    __builder2.AddAttribute(154, "fill", option.Fill);
                    // White labels get the shadow filter, and other fills get an empty filter
                    // value.
                    __builder2.AddAttribute(155, "filter", GetFilterByColor(option.Fill));
                    __builder2.AddAttribute(156, "text-anchor", option.TextAnchor);
                    __builder2.AddAttribute(157, "dominant-baseline", option.DominantBaseline);
                    __builder2.AddContent(158, option.Text);
                    __builder2.CloseElement();
                               }
                           }
                      }
                    __builder2.CloseElement();
                    __builder2.AddMarkupContent(159, "\r\n                ");
                    __builder2.OpenElement(160, "g");
                    __builder2.AddAttribute(161, "id", this.ID + "_legend_collection");
                    // The same translate string that FindHitLegendItem parses, so drawn items and
                    // hit regions line up.
                    __builder2.AddAttribute(162, "transform", GetLegendTranslate());
                    __builder2.AddAttribute(163, "clip-path", "url(#" + ID + "_legend_background_rect)");
                     if (_legendShapePathOptions != null && _legendTextOptions != null)
                     {
                           if (_legendTitleTextOption != null)
                           {
                    __builder2.OpenElement(164, "text");
                    __builder2.AddAttribute(165, "id", _legendTitleTextOption.Id);
                    __builder2.AddAttribute(166, "aria-hidden", "true");
                    __builder2.AddAttribute(167, "role", "text");
                    __builder2.AddAttribute(168, "x", _legendTitleTextOption.X);
                    __builder2.AddAttribute(169, "y", _legendTitleTextOption.Y);
                    __builder2.AddAttribute(170, "fill", _legendTitleTextOption.Fill);
                    __builder2.AddAttribute(171, "font-family", _legendTitleTextOption.FontFamily);
                    __builder2.AddAttribute(172, "font-size", _legendTitleTextOption.FontSize);
                    __builder2.AddAttribute(173, "font-style", _legendTitleTextOption.FontStyle);
                    __builder2.AddAttribute(174, "font-weight", _legendTitleTextOption.FontWeight);
                    __builder2.AddAttribute(175, "text-anchor", "middle");
                    __builder2.AddContent(176, _legendTitleTextOption.Text);
                    __builder2.CloseElement();
                           }
                           // Items are drawn up to the shorter of the two lists. Each item is a
                           // group with id ID_legenditem_i, the form GetCurrentLegendIndex parses
                           // and LegendRefs is keyed by.
                           for (int i = 0; i < _legendShapePathOptions.Count && i < _legendTextOptions.Count; i++)
                           {
                                  string legendId = $"{ID}_legenditem_{i}";
                    __builder2.OpenElement(177, "g");
                    __builder2.AddAttribute(178, "id", legendId);
                    // Only the first legend item is in the tab order, and Left and Right move
                    // between the rest.
                    __builder2.AddAttribute(179, "tabindex", i == 0 ? this.TabIndex : -1);
                    __builder2.AddAttribute(180, "role", "presentation");
                    __builder2.AddAttribute(181, "aria-label", _legendShapePathOptions[i].AccessibilityText);
                    __builder2.AddAttribute(182, "class", _currentFocusedElementId == legendId ? "e-sankeychart-focus" : "");
                    __builder2.AddAttribute(183, "style", "cursor: pointer; outline: none;");
                    __builder2.AddElementReferenceCapture(184, (__value) => {
                                          LegendRefs[legendId] = __value;
                    }
                    );
                    __builder2.OpenElement(185, "path");
                    __builder2.AddAttribute(186, "id", _legendShapePathOptions[i].Id);
                    __builder2.AddAttribute(187, "d", _legendShapePathOptions[i].Direction);
                    __builder2.AddAttribute(188, "stroke", _legendShapePathOptions[i].Stroke);
                    __builder2.AddAttribute(189, "stroke-width", GetInvariantString(_legendShapePathOptions[i].StrokeWidth));
                    __builder2.AddAttribute(190, "fill", _legendShapePathOptions[i].Fill);
                    __builder2.CloseElement();
                    __builder2.AddMarkupContent(191, "\r\n                                \r\n                                ");
                    __builder2.OpenElement(192, "text");
                    __builder2.AddAttribute(193, "x", _legendTextOptions[i].X);
                    __builder2.AddAttribute(194, "y", _legendTextOptions[i].Y);
                    __builder2.AddAttribute(195, "role", "text");
                    __builder2.AddAttribute(196, "font-size", _legendTextOptions[i].FontSize);
                    __builder2.AddAttribute(197, "font-weight", _legendTextOptions[i].FontWeight);
                    __builder2.AddAttribute(198, "font-style", _legendTextOptions[i].FontStyle);
                    __builder2.AddAttribute(199, "font-family", _legendTextOptions[i].FontFamily);
                    __builder2.AddAttribute(200, "fill", _legendTextOptions[i].Fill);
                    __builder2.AddContent(201, _legendTextOptions[i].Text);
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                           }
                     }
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                    }
                    // The focus outline color comes from the theme's tab color. The wipe keyframes
                    // are written by every chart, while the animation rule targets only this
                    // chart's reveal rectangle by id.
                    __builder2.OpenElement(202, "style");
                    __builder2.AddMarkupContent(203, "\r\n    .e-sankeychart {\r\n        overflow: hidden !important;\r\n        cursor: auto;\r\n        user-select: none;\r\n        position: relative;\r\n        display: block;\r\n        width: 100%;\r\n        height: 100%;\r\n        outline: none !important;\r\n    }\r\n    .e-sankeychart:focus, .e-sankeychart-focus {\r\n        outline: 2px solid ");
                    __builder2.AddContent(204, ThemeService?.GetTabColor);
                    __builder2.AddMarkupContent(205, ";\r\n    }\r\n    .e-sankeychart-path-focus {\r\n        outline: none !important;\r\n        stroke-width: 3px !important;\r\n        stroke: ");
                    __builder2.AddContent(206, ThemeService?.GetTabColor);
                    __builder2.AddMarkupContent(207, " !important;\r\n    }\r\n    @keyframes wipeEffectHorizontalLTR {\r\n        0% { width: 0; }\r\n        100% { width: 100%; }\r\n    }\r\n    @keyframes wipeEffectHorizontalRTL {\r\n        0% { width: 0; x: 100%; }\r\n        100% { width: 100%; x: 0; }\r\n    }\r\n    @keyframes wipeEffectVerticalTTB {\r\n        0% { height: 0; }\r\n        100% { height: 100%; }\r\n    }\r\n    @keyframes wipeEffectVerticalBTT {\r\n        0% { height: 0; y: 100%; }\r\n        100% { height: 100%; y: 0; }\r\n    }\r\n\r\n    #");
                    __builder2.AddContent(208, ID);
                    __builder2.AddMarkupContent(209, "_revealRect {\r\n        animation: ");
                    // Becomes none when animation is off, which leaves the clip rectangle at its
                    // empty starting size until the scheduled clip-path removal.
                    __builder2.AddContent(210, GetAnimationEffect());
                    __builder2.AddMarkupContent(211, ";\r\n    }\r\n");
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                    __builder2.AddMarkupContent(212, "\r\n    ");
                    // ChildContent is rendered inside the cascading value, so configuration
                    // children can reach this chart.
                    __builder2.AddContent(213, ChildContent);
                }
            ));
            __builder.CloseComponent();
        }
    }
}
