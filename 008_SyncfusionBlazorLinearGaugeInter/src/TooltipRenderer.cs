/*
 * Builds the data for a linear gauge tooltip that shows a pointer's value, a range's start and
 * end, or the title. RenderTooltip is the entry point: it reads the gauge's bounds through
 * JavaScript interop, fills the shared TooltipSetting with text, theme-backed styles, a location
 * and a rectangle, then raises the host's TooltipRendering event so the page can change the
 * content or cancel. GetTooltipLocation, GetTooltipPosition and CreateTooltipRect turn element
 * bounds and axis options into coordinates. RenderTooltipTemplate supplies the markup for the
 * title and for templated tooltips. Dispose drops every reference, after which RenderTooltip
 * returns empty arguments.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.Core;

namespace Syncfusion.Blazor.LinearGauge.Internal;

internal sealed class TooltipRenderer
{
    /// <summary>
    /// The owning gauge. It is null when the parameterless constructor is used or after Dispose,
    /// which is why every read goes through a null-conditional.
    /// </summary>
    private SfLinearGauge? parent;
    /// <summary>
    /// Holds the state that RenderTooltip computes. Each call resets the kind flags and overwrites
    /// the fields that belong to the chosen kind, so it reflects only the most recent tooltip.
    /// </summary>
    internal TooltipCollection? TooltipSetting { get; set; } = new TooltipCollection();

    internal DomRect? TooltipBounds { get; set; } = new DomRect();

    internal TooltipRenderer()
    {
    }

    internal TooltipRenderer(SfLinearGauge parentEle)
    {
        this.parent = parentEle;
    }

    /// <summary>
    /// Create Tooltip render args.
    /// </summary>
    /// <param name="content">string content</param>
    /// <param name="location">Tooltip location</param>
    /// <returns>TooltipRenderEventArgs.</returns>
    public async Task<TooltipRenderEventArgs> CreateTooltipRenderEventArguments(string content, Points location)
    {
        // The host receives the proposed content and location. Whatever it writes back, including
        // Cancel, is what the callers read from the returned object.
        TooltipRenderEventArgs tooltipEventargs = new TooltipRenderEventArgs();
        tooltipEventargs.Content = content;
        tooltipEventargs.Location = location;
        // With no gauge, no events object or no subscriber, the arguments come back unchanged and
        // Cancel keeps its default.
        if (this.parent?.LinearGaugeEvents?.TooltipRendering.HasDelegate == true)
        {
            await this.parent.LinearGaugeEvents.TooltipRendering.InvokeAsync(tooltipEventargs).ConfigureAwait(false);
        }

        return tooltipEventargs;
    }

    internal RenderFragment RenderTooltipTemplate(string type)
    {
        // Builds a single div. A "Title" type gets a fixed inline style and the gauge Title.
        // "Pointer" wraps the pointer TooltipTemplate. Any other value wraps the range
        // TooltipTemplate.
        return builder =>
        {
            int index = 0;

            builder.OpenElement(index++, "div");
            if (type == "Title")
            {
                var attributes = new Dictionary<string, object>
                {
                    { "ID", this.parent?.ID + "_titleTooltip" },
                    { "Style", "border:1px solid rgb(112, 112, 112); color: black; font-size: 12px; background-color: rgb(255, 255, 255); padding:2px;" },
                };
                builder.AddMultipleAttributes(index++, attributes);
                builder.AddContent(index++, this.parent?.Title);
            }
            else
            {
                builder.AddAttribute(index++, "id", this.parent?.ID + "_Tooltip_TooltipTemplate");
                builder.AddContent(index++, type == "Pointer" ? this.parent?.TooltipSettings.TooltipTemplate : this.parent?.TooltipSettings.RangeSettings?.TooltipTemplate);
            }

            builder.CloseElement();
        };
    }

    /// <summary>
    /// Renders tooltip for pointer and range.
    /// </summary>
    /// <param name="mouseLocation">Mouse position.</param>
    /// <param name="axisIndex">Axis index.</param>
    /// <param name="index">Pointer or range index.</param>
    /// <param name="isRange">Is range tooltip.</param>
    /// <param name="isPointer">Is pointer tooltip.</param>
    /// <param name="isTitle">Is title tooltip.</param>
    /// <param name="pointerId">Pointer id.</param>
    /// <param name="parentElement">Parent element rect.</param>
    /// <param name="lineElement">Line element rect.</param>
    /// <param name="tickElement">Tick element rect.</param>
    /// <param name="pointElement">Point element rect.</param>
    /// <returns>TooltipRenderEventArgs.</returns>
    internal async Task<TooltipRenderEventArgs> RenderTooltip(
        Points mouseLocation,
        int axisIndex,
        int index,
        bool isRange,
        bool isPointer,
        bool isTitle,
        string pointerId,
        DomRect parentElement,
        DomRect lineElement,
        DomRect tickElement,
        DomRect pointElement)
    {
        // After Dispose the settings object is null, so an empty argument object is returned and
        // nothing is computed.
        if (this.TooltipSetting == null)
        {
            return new TooltipRenderEventArgs();
        }

        // Clears all three kind flags so that only the branch taken below sets one of them.
        this.TooltipSetting.IsRange = this.TooltipSetting.IsTitle = this.TooltipSetting.IsPointer = false;
        // An out-of-range axisIndex gives a null axis instead of an exception. That is fatal only
        // for the pointer and range kinds, which need the axis.
        LinearGaugeAxis? axis = this.parent != null && axisIndex >= 0 && axisIndex < this.parent.Axes.Count ? this.parent.Axes[axisIndex] : null;
        if (axis == null && (isPointer || isRange))
        {
            return new TooltipRenderEventArgs();
        }

        // Reads the gauge element's bounds from the browser. Mouse coordinates are made relative
        // to this rectangle, and its size feeds the tooltip rectangle's width and height.
        DomRect areaRect = this.parent != null ? await this.parent.InvokeMethod<DomRect>("sfBlazor.LinearGauge.getElementBounds", false, this.parent.ID).ConfigureAwait(true) : new DomRect();
        if (areaRect == null)
        {
            areaRect = new DomRect();
        }

        TooltipRenderEventArgs? result = null;
        if (isPointer)
        {
            this.TooltipSetting.IsPointer = true;
            // Three cases apply to a pointer value of 40. With no Format the text is "40". With
            // Format "N2", which has no placeholder, it is formatted as a .NET numeric format:
            // "40.00". With Format "{value} km" the placeholder is replaced: "40 km", or, with a
            // gauge Format "N1", by the value in that format: "40.0 km".
            this.TooltipSetting.PointerValue = string.IsNullOrEmpty(this.parent?.TooltipSettings.Format) ? axis?.Pointers?[index].CurrentValue.ToString(CultureInfo.InvariantCulture) :
                                                !this.parent.TooltipSettings.Format.Contains("{value}", StringComparison.InvariantCulture) ? this.parent.Axes[axisIndex].Pointers?[index].CurrentValue.ToString(this.parent.TooltipSettings.Format, CultureInfo.InvariantCulture) :
                                                this.parent.TooltipSettings.Format.Replace("{value}", !string.IsNullOrEmpty(this.parent.Format) ? this.parent.AxisRender?.Helper?.TextFormatter(string.Empty, axis?.Pointers?[index].CurrentValue ?? 0, this.parent.Format) : axis?.Pointers?[index].CurrentValue.ToString(CultureInfo.InvariantCulture), StringComparison.InvariantCulture);
            LinearGaugeTooltipTextStyle? pointerTextSetting = this.parent?.TooltipSettings.TextStyle;
            // The explicit text size wins. Otherwise the theme's tooltip font size is used, and
            // the template branch below reads this value back.
            this.TooltipSetting.PointerFontSize = pointerTextSetting != null && !string.IsNullOrEmpty(pointerTextSetting.Size) ? pointerTextSetting.Size : this.parent?.AxisRender?.ThemeStyle?.TooltipFontSize;
            // The text styles only apply when neither a template string nor a TooltipTemplate
            // fragment is set. Each style falls back to the theme, except font style, which falls
            // back to an empty string.
            if ((string.IsNullOrEmpty(this.parent?.TooltipSettings.Template) && this.parent?.TooltipSettings.TooltipTemplate == null))
            {
                this.TooltipSetting.PointerFontColor = pointerTextSetting != null && !string.IsNullOrEmpty(pointerTextSetting.Color) ? pointerTextSetting.Color : this.parent?.AxisRender?.ThemeStyle?.TooltipFontColor;
                this.TooltipSetting.PointerFontFamily = pointerTextSetting != null && !string.IsNullOrEmpty(pointerTextSetting.FontFamily) ? pointerTextSetting.FontFamily : this.parent?.AxisRender?.ThemeStyle?.FontFamily;
                this.TooltipSetting.PointerFontStyle = pointerTextSetting != null && !string.IsNullOrEmpty(pointerTextSetting.FontStyle) ? pointerTextSetting.FontStyle : string.Empty;
                this.TooltipSetting.PointerFontWeight = pointerTextSetting != null && !string.IsNullOrEmpty(pointerTextSetting.FontWeight) ? pointerTextSetting.FontWeight : this.parent?.AxisRender?.ThemeStyle?.FontWeight;
                this.TooltipSetting.PointerFontOpacity = pointerTextSetting != null ? pointerTextSetting.Opacity : 1;
            }
            else
            {
                // For templated tooltips the size is normalised to a number plus "px" and written
                // back onto the user TextStyle. For example, "14px" becomes 14 and is stored as
                // "14px", and "14" is also stored as "14px".
                double fontValue = !string.IsNullOrEmpty(this.TooltipSetting.PointerFontSize) && this.TooltipSetting.PointerFontSize.Contains("px", StringComparison.InvariantCulture) ? float.Parse(this.TooltipSetting.PointerFontSize.Replace("px", string.Empty, StringComparison.InvariantCulture), CultureInfo.InvariantCulture) : float.Parse(this.TooltipSetting.PointerFontSize ?? string.Empty, CultureInfo.InvariantCulture);
                if (this.parent?.TooltipSettings.TextStyle != null)
                {
                    this.parent.TooltipSettings.TextStyle.Size = fontValue.ToString(CultureInfo.InvariantCulture) + "px";
                }
            }

            // A mouse at (150, 80) over a gauge area starting at (100, 50) gives (50, 30). The
            // other case is an anchor computed from the element bounds.
            this.TooltipSetting.Location = this.parent != null && this.parent.TooltipSettings.ShowAtMousePosition ? new Points()
            {
                X = mouseLocation.X - areaRect.X,
                Y = mouseLocation.Y - areaRect.Y,
            } : this.GetTooltipLocation(axisIndex, index, pointerId, parentElement, lineElement, tickElement, pointElement);
            TooltipRenderEventArgs pointerTooltipArgs = await this.CreateTooltipRenderEventArguments(this.TooltipSetting.PointerValue ?? string.Empty, this.TooltipSetting.Location).ConfigureAwait(false);
            // Records whether the host cancelled the pointer tooltip.
            this.TooltipSetting.PointerTooltip = pointerTooltipArgs.Cancel;
            result = pointerTooltipArgs;
            // When the gauge Format is set and the tooltip Format has no placeholder, the content,
            // possibly changed by the host, is parsed back to a double and re-formatted. It must
            // therefore still be numeric text in that case. With a placeholder the gauge Format
            // has already formatted the value inside the text.
            this.TooltipSetting.PointerValue = !string.IsNullOrEmpty(this.parent?.Format) && this.parent.TooltipSettings.Format?.Contains("{value}", StringComparison.InvariantCulture) != true ?
            this.parent.AxisRender?.Helper?.TextFormatter(string.Empty, Convert.ToDouble(pointerTooltipArgs.Content, CultureInfo.InvariantCulture), this.parent.Format) :
            pointerTooltipArgs.Content;
            string? pointPosition = this.GetTooltipPosition(axis ?? null);
            // The rectangle starts one pixel past the anchor, except horizontally for an opposed
            // axis and vertically for the "Top" position. A "Right" position limits the width to
            // the gap between the area's left edge and the anchor.
            this.TooltipSetting.TooltipRect = new DomRect()
            {
                X = axis != null && axis.OpposedPosition ? this.TooltipSetting.Location.X : this.TooltipSetting.Location.X + 1,
                Y = pointPosition == "Top" ? this.TooltipSetting.Location.Y : this.TooltipSetting.Location.Y + 1,
                Width = pointPosition == "Right" ? Math.Abs(areaRect.Left - this.TooltipSetting.Location.X) : areaRect.Width,
                Height = areaRect.Height,
            };
            // The arrow is inverted only for the Left and Right positions, which occur on vertical
            // gauges.
            this.TooltipSetting.ArrowInverted = (pointPosition == "Top" || pointPosition == "Bottom") ? false : true;
        }
        else if (isRange)
        {
            this.TooltipSetting.IsRange = true;
            LinearGaugeRangeTooltipSettings? rangeTooltipSettings = this.parent?.TooltipSettings.RangeSettings;
            // These indexes are not bounds-checked here. Without a gauge both values are 0.
            double start = this.parent?.Axes[axisIndex].Ranges?[index].Start ?? 0;
            double end = this.parent?.Axes[axisIndex].Ranges?[index].End ?? 0;
            string startValue = !string.IsNullOrEmpty(this.parent?.Format) ? this.parent.AxisRender?.Helper?.TextFormatter(string.Empty, start, this.parent.Format) : start.ToString(CultureInfo.InvariantCulture);
            string endValue = !string.IsNullOrEmpty(this.parent?.Format) ? this.parent.AxisRender?.Helper?.TextFormatter(string.Empty, end, this.parent.Format) : end.ToString(CultureInfo.InvariantCulture);
            // This is the default range text, in HTML with a line break. For a range 0–30 it is
            // "Start: 0<br>End: 30".
            this.TooltipSetting.RangeTooltipStart = $"Start: {startValue}<br>End: {endValue}";
            // Text-style overrides are read only when both RangeSettings and its TextStyle exist.
            // Otherwise every font value falls back to the theme.
            bool limitLabelStyles = this.parent?.TooltipSettings.RangeSettings != null && this.parent.TooltipSettings.RangeSettings.TextStyle != null;
            LinearGaugeRangeTooltipTextStyle? rangeTooltipTextSettings = limitLabelStyles ? this.parent?.TooltipSettings.RangeSettings?.TextStyle : null;
            this.TooltipSetting.RangeFontSize = limitLabelStyles && !string.IsNullOrEmpty(rangeTooltipTextSettings?.Size) ? rangeTooltipTextSettings.Size : this.parent?.AxisRender?.ThemeStyle?.TooltipFontSize;
            // Fill, border and font are computed only when the range has neither a Template nor a
            // TooltipTemplate.
            if ((this.parent?.TooltipSettings.RangeSettings?.Template == null && this.parent?.TooltipSettings.RangeSettings?.TooltipTemplate == null))
            {
                if (!string.IsNullOrEmpty(rangeTooltipSettings?.Format))
                {
                    try
                    {
                        // Substitutes the raw, unformatted numbers into the placeholders. For
                        // example, "From {start} to {end}" with 0 and 30 gives "From 0 to 30".
                        string format = rangeTooltipSettings.Format!.Replace("{start}", start.ToString(CultureInfo.InvariantCulture), StringComparison.InvariantCulture)
                                        .Replace("{end}", end.ToString(CultureInfo.InvariantCulture), StringComparison.InvariantCulture);
                        startValue = !string.IsNullOrEmpty(this.parent?.Format) ? this.parent.AxisRender?.Helper?.TextFormatter(string.Empty, start, this.parent.Format) : start.ToString(CultureInfo.InvariantCulture);
                        endValue = !string.IsNullOrEmpty(this.parent?.Format) ? this.parent.AxisRender?.Helper?.TextFormatter(string.Empty, end, this.parent.Format) : end.ToString(CultureInfo.InvariantCulture);
                        // If the substitution produces the same text as the default string, the
                        // default is rebuilt from the formatted values. Otherwise the custom text
                        // is used.
                        this.TooltipSetting.RangeTooltipStart = format == this.TooltipSetting.RangeTooltipStart ? $"Start: {startValue}<br>End: {endValue}" : format;
                    }
                    catch (Exception ex)
                    {
                        // Any failure in formatting is rethrown as InvalidOperationException, with
                        // the original exception kept as the inner one.
                        throw new InvalidOperationException("An error occurred while processing the Range tooltip.", ex);
                    }
                }

                this.TooltipSetting.RangeTooltipFill = this.parent?.TooltipSettings.RangeSettings != null && !string.IsNullOrEmpty(this.parent.TooltipSettings.RangeSettings.Fill) ? this.parent.TooltipSettings.RangeSettings.Fill : this.parent?.AxisRender?.ThemeStyle?.TooltipFillColor;
                // Border colour is resolved in three steps: the range border colour, then the
                // theme border colour, then "transparent".
                this.TooltipSetting.RangeTooltipStroke = this.parent?.TooltipSettings.RangeSettings != null && this.parent.TooltipSettings.RangeSettings.Border != null && !string.IsNullOrEmpty(this.parent.TooltipSettings.RangeSettings.Border.Color) ? this.parent.TooltipSettings.RangeSettings.Border.Color : !string.IsNullOrEmpty(this.parent?.AxisRender?.ThemeStyle?.TooltipBorderColor) ? this.parent.AxisRender.ThemeStyle.TooltipBorderColor : "transparent";
                // A NaN width counts as unset and falls through to the theme width, or 0 if there
                // is no theme.
                this.TooltipSetting.RangeTooltipStrokeWidth = this.parent?.TooltipSettings.RangeSettings != null && this.parent.TooltipSettings.RangeSettings.Border != null && !double.IsNaN(this.parent.TooltipSettings.RangeSettings.Border.Width) ? this.parent.TooltipSettings.RangeSettings.Border.Width : this.parent?.AxisRender?.ThemeStyle?.TooltipBorderWidth ?? 0;
                this.TooltipSetting.RangeTooltipStrokeDashArray = this.parent?.TooltipSettings.RangeSettings != null && this.parent.TooltipSettings.RangeSettings.Border != null ? this.parent.TooltipSettings.RangeSettings.Border.DashArray : string.Empty;
                this.TooltipSetting.RangeFontColor = limitLabelStyles && !string.IsNullOrEmpty(rangeTooltipTextSettings?.Color) ? rangeTooltipTextSettings.Color : this.parent?.AxisRender?.ThemeStyle?.TooltipFontColor;
                this.TooltipSetting.RangeFontFamily = limitLabelStyles && !string.IsNullOrEmpty(rangeTooltipTextSettings?.FontFamily) ? rangeTooltipTextSettings.FontFamily : this.parent?.AxisRender?.ThemeStyle?.FontFamily;
                this.TooltipSetting.RangeFontStyle = limitLabelStyles && !string.IsNullOrEmpty(rangeTooltipTextSettings?.FontStyle) ? rangeTooltipTextSettings.FontStyle : string.Empty;
                this.TooltipSetting.RangeFontWeight = limitLabelStyles && !string.IsNullOrEmpty(rangeTooltipTextSettings?.FontWeight) ? rangeTooltipTextSettings.FontWeight : this.parent?.AxisRender?.ThemeStyle?.FontWeight;
                this.TooltipSetting.RangeFontOpacity = limitLabelStyles && rangeTooltipTextSettings != null ? rangeTooltipTextSettings.Opacity : 1;
            }
            else
            {
                double fontValue = this.TooltipSetting.RangeFontSize != null && this.TooltipSetting.RangeFontSize.Contains("px", StringComparison.InvariantCulture) ? float.Parse(this.TooltipSetting.RangeFontSize.Replace("px", string.Empty, StringComparison.InvariantCulture), CultureInfo.InvariantCulture) : float.Parse(this.TooltipSetting.RangeFontSize ?? string.Empty, CultureInfo.InvariantCulture);
                if (this.parent?.TooltipSettings.RangeSettings?.TextStyle != null)
                {
                    this.parent.TooltipSettings.RangeSettings.TextStyle.Size = fontValue.ToString(CultureInfo.InvariantCulture) + "px";
                }
            }

            // Only the range's own ShowAtMousePosition applies here, not the pointer setting.
            this.TooltipSetting.Location = this.parent?.TooltipSettings.RangeSettings != null && this.parent.TooltipSettings.RangeSettings.ShowAtMousePosition ? new Points()
            {
                X = mouseLocation.X - areaRect.X,
                Y = mouseLocation.Y - areaRect.Y,
            } : this.GetTooltipLocation(axisIndex, index, pointerId, parentElement, lineElement, tickElement, pointElement);
            // On vertical gauges an anchored range tooltip is lifted 3 pixels. Mouse-placed
            // tooltips keep the mouse position.
            this.TooltipSetting.Location.Y = (this.parent?.Orientation == Orientation.Vertical && (this.parent?.TooltipSettings.RangeSettings != null && !this.parent.TooltipSettings.RangeSettings.ShowAtMousePosition)) ? this.TooltipSetting.Location.Y - 3 : this.TooltipSetting.Location.Y;
            TooltipRenderEventArgs rangeTooltipArgs = await this.CreateTooltipRenderEventArguments(this.TooltipSetting.RangeTooltipStart ?? string.Empty, this.TooltipSetting.Location).ConfigureAwait(false);
            // Records whether the host cancelled the tooltip. The host's content then replaces the
            // range text.
            this.TooltipSetting.RangeTooltip = rangeTooltipArgs.Cancel;
            result = rangeTooltipArgs;
            this.TooltipSetting.RangeTooltipStart = rangeTooltipArgs.Content;
            string? pointPosition = this.GetTooltipPosition(axis ?? null);
            // Unlike the pointer rectangle, X is the anchor itself, with no one-pixel offset.
            this.TooltipSetting.TooltipRect = new DomRect()
            {
                X = this.TooltipSetting.Location.X,
                Y = pointPosition == "Top" ? this.TooltipSetting.Location.Y : this.TooltipSetting.Location.Y + 1,
                Width = pointPosition == "Right" ? Math.Abs(areaRect.Left - this.TooltipSetting.Location.X) : areaRect.Width,
                Height = areaRect.Height,
            };
            this.TooltipSetting.ArrowInverted = (pointPosition == "Top" || pointPosition == "Bottom") ? false : true;
        }
        else
        {
            if (isTitle)
            {
                this.TooltipSetting.IsTitle = true;
                // The title tooltip keeps the raw mouse position and is not made relative to the
                // gauge area.
                this.TooltipSetting.Location = mouseLocation;
            }
        }

        // For templated pointer or range tooltips, the location is recomputed and the event raised
        // again. The result is a rectangle built by CreateTooltipRect instead of the one above.
        if ((this.parent != null && this.parent.TooltipSettings.TooltipTemplate != null) && isPointer ||
            (this.parent != null && this.parent.TooltipSettings.TooltipTemplate != null) && isPointer ||
            (this.parent != null && this.parent.TooltipSettings.RangeSettings != null && this.parent.TooltipSettings.RangeSettings.TooltipTemplate != null) && isRange)
        {
                // The mouse placement here is offset by 10 pixels. Using the earlier example, (50,
                // 30) becomes (60, 40). Either the pointer or the range ShowAtMousePosition turns
                // this on.
                this.TooltipSetting.Location = this.parent != null && this.parent.TooltipSettings.ShowAtMousePosition
                || (this.parent != null && this.parent.TooltipSettings.RangeSettings != null && this.parent.TooltipSettings.RangeSettings.ShowAtMousePosition) ? new Points()
            {
                X = mouseLocation.X - areaRect.X + 10,
                Y = mouseLocation.Y - areaRect.Y + 10,
            } : this.GetTooltipLocation(axisIndex, index, pointerId, parentElement, lineElement, tickElement, pointElement);
            TooltipRenderEventArgs args = await this.CreateTooltipRenderEventArguments((isPointer ? this.TooltipSetting.PointerValue : this.TooltipSetting.RangeTooltipStart) ?? string.Empty, this.TooltipSetting.Location).ConfigureAwait(false);
            result = args;
            // The content returned by the host becomes the value shown for the template.
            this.TooltipSetting.PointerValue = args.Content;
            string? pointPosition = this.GetTooltipPosition(axis ?? null);
            this.TooltipSetting.TooltipRect = this.CreateTooltipRect(pointPosition, areaRect);
        }

        // Fill and border come from the main tooltip settings and are applied after every branch,
        // the title included. Each falls back to the theme, and the colour finally falls back to
        // "transparent".
        this.TooltipSetting.TooltipColor = !string.IsNullOrEmpty(this.parent?.TooltipSettings.Fill) ? this.parent.TooltipSettings.Fill : this.parent?.AxisRender?.ThemeStyle?.TooltipFillColor;
        this.TooltipSetting.TooltipStroke = this.parent?.TooltipSettings.Border != null && !string.IsNullOrEmpty(this.parent.TooltipSettings.Border.Color) && !string.IsNullOrEmpty(this.parent.TooltipSettings.Border.Color) ? this.parent.TooltipSettings.Border.Color : !string.IsNullOrEmpty(this.parent?.AxisRender?.ThemeStyle?.TooltipBorderColor) ? this.parent.AxisRender.ThemeStyle?.TooltipBorderColor : "transparent";
        this.TooltipSetting.TooltipStrokeWidth = this.parent?.TooltipSettings.Border != null && !double.IsNaN(this.parent.TooltipSettings.Border.Width) ? this.parent.TooltipSettings.Border.Width : this.parent?.AxisRender?.ThemeStyle?.TooltipBorderWidth ?? 0;
        this.TooltipSetting.TooltipStrokeDashArray = this.parent?.TooltipSettings.Border != null ? this.parent.TooltipSettings.Border.DashArray : string.Empty;
        return result ?? new TooltipRenderEventArgs();
    }

    internal void Dispose()
    {
        // Drops all references. A later RenderTooltip call stops at its first null check.
        this.parent = null;
        this.TooltipSetting = null;
        this.TooltipBounds = null;
    }

    private DomRect CreateTooltipRect(string? tooltipPos, DomRect areaRect)
    {
        // On vertical gauges narrower than 600, X moves left by half the shortfall plus the left
        // margin. With a width of 500 and a margin of 10, X is areaRect.Left − 60. Horizontal
        // gauges use the anchor X.
        return new DomRect
        {
            X = this.parent?.Orientation == Orientation.Vertical ? areaRect.Left - ((this.parent?.AxisRender?.AvailableSize?.Width < 600) ? ((600 - this.parent.AxisRender.AvailableSize.Width) / 2) + (this.parent?.Margin?.Left ?? 0) : 0) : this.TooltipSetting?.Location?.X ?? 0,
            Y = this.parent?.Orientation == Orientation.Vertical
                ? this.TooltipSetting?.Location?.Y ?? 0
                : tooltipPos == "Bottom"
                    ? this.TooltipSetting?.Location?.Y ?? 0
                    : areaRect.Top,
            Width = tooltipPos == "Right" ? Math.Abs(areaRect.Left - (this.TooltipSetting?.Location?.X ?? 0)) : areaRect.Width,
            Height = areaRect.Height,
        };
    }

    private string GetTooltipPosition(LinearGaugeAxis? axis)
    {
        // Picks the side facing away from the axis. A vertical non-opposed axis gives "Right", and
        // a horizontal one gives "Bottom". A null axis fails the comparison with false and so
        // gives "Left" or "Top".
        return this.parent?.Orientation == Orientation.Vertical
            ? (axis?.OpposedPosition == false) ? "Right" : "Left"
            : (axis?.OpposedPosition == false) ? "Bottom" : "Top";
    }

    /// <summary>
    /// Returns an anchor point relative to parentElement. The axis line fixes the coordinate across
    /// the axis, and the hovered element fixes the coordinate along it.
    /// </summary>
    private Points GetTooltipLocation(int axisIndex, int pointerIndex, string pointerId, DomRect parentElement, DomRect lineElement, DomRect tickElement, DomRect pointElement)
    {
        double x, y, lineX, lineY, width, height, ticksize = 0;
        DomRect targetElementBounds = lineElement;
        // A line rectangle with X equal to 0 is taken as absent. The tick rectangle is then used
        // instead.
        if (targetElementBounds.X != 0)
        {
            lineX = lineElement.Left;
            lineY = lineElement.Top;
        }
        else
        {
            targetElementBounds = tickElement;
            // For a non-opposed axis the far edges of the tick rectangle, its right and bottom,
            // are used. For an opposed axis the near edges are used.
            lineX = (this.parent != null && !this.parent.Axes[axisIndex].OpposedPosition) ? targetElementBounds.Left + targetElementBounds.Width : targetElementBounds.Left;
            lineY = (this.parent != null && !this.parent.Axes[axisIndex].OpposedPosition) ? targetElementBounds.Top + targetElementBounds.Height : targetElementBounds.Top;
        }

        targetElementBounds = pointElement;
        DomRect parentElementBounds = parentElement;
        // Starts from the hovered element's offset within the parent. One of these coordinates is
        // then replaced by the axis-line coordinate.
        x = targetElementBounds.Left - parentElementBounds.Left;
        y = targetElementBounds.Top - parentElementBounds.Top;
        height = targetElementBounds.Height;
        width = targetElementBounds.Width;
        // An id containing "Range" uses the range Position, and any other id uses the pointer
        // Position. Both default to End.
        TooltipPosition position = pointerId.Contains("Range", StringComparison.InvariantCulture) ? (this?.parent?.TooltipSettings.RangeSettings?.Position ?? TooltipPosition.End) : (this?.parent?.TooltipSettings.Position ?? TooltipPosition.End);
        if (this.parent?.Orientation == Orientation.Vertical)
        {
            x = lineX - parentElementBounds.Left;
            if (pointerId.Contains("Range", StringComparison.InvariantCulture) || pointerId.Contains("Bar", StringComparison.InvariantCulture))
            {
                // For a vertical range or bar with y = 40 and height = 100, not inversed: End
                // gives 40, Start gives 140 and any other position gives 90. Inversed swaps End
                // and Start.
                y = this.parent != null && this.parent.Axes[axisIndex].IsInversed ? position == TooltipPosition.End ? y + height + ticksize : position == TooltipPosition.Start ? y + ticksize : (y + (height / 2)) + ticksize : position == TooltipPosition.End ? y + ticksize : position == TooltipPosition.Start ? y + height + ticksize : (y + (height / 2)) + ticksize;
            }
            else
            {
                // A marker is anchored at its vertical middle. Other pointers are anchored at the
                // top edge, or at the bottom edge when the axis is inversed.
                y = (this.parent.Axes[axisIndex].Pointers?[pointerIndex].Type == Point.Marker) ? y + (height / 2) + ticksize : !this.parent.Axes[axisIndex].IsInversed ? y + ticksize : y + height + ticksize;
            }
        }
        else
        {
            y = lineY - parentElementBounds.Top;
            if (pointerId.Contains("Range", StringComparison.InvariantCulture) || pointerId.Contains("Bar", StringComparison.InvariantCulture))
            {
                // For a horizontal range or bar with x = 20 and width = 60, not inversed: End
                // gives 80, Start gives 20 and any other position gives 50. Inversed swaps End and
                // Start.
                x = this.parent != null && !this.parent.Axes[axisIndex].IsInversed ? position == TooltipPosition.End ? x + width + ticksize : position == TooltipPosition.Start ? x : (x + (width / 2)) + ticksize : position == TooltipPosition.End ? x + ticksize : position == TooltipPosition.Start ? x + width + ticksize : (x + (width / 2)) + ticksize;
            }
            else
            {
                // A marker is anchored at its horizontal centre. Other pointers are anchored at
                // the right edge, or at the left edge when the axis is inversed.
                x = (this.parent != null && this.parent.Axes[axisIndex].Pointers?[pointerIndex].Type == Point.Marker) ? x + (width / 2) + ticksize : (this.parent != null && !this.parent.Axes[axisIndex].IsInversed) ? x + width + ticksize : x + ticksize;
            }
        }

        return new Points
        {
            X = x,
            Y = y,
        };
    }
}
