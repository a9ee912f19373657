/*
 * Resolves the tooltip font. Each property set on this instance is kept, and each null or empty
 * one is filled from the theme service's tooltip text style, or with an empty string when no theme
 * is reachable. It mirrors the title style logic except for where the fallback comes from.
 */
namespace Syncfusion.Blazor.Sankey
{
	using Microsoft.AspNetCore.Components;
	using Microsoft.JSInterop;
	using Syncfusion.Blazor.Internal;
	using Syncfusion.Blazor.Sankey.Internal;
	using System.ComponentModel;

	/// <summary>
	/// Provides customization options for the font style of the chart's tooltip.
	/// </summary>
	/// <remarks>
	/// This class enables configuration of the tooltip's font family, size, color, weight, and style,
	/// consistent with the other text style classes in the chart library.
	/// </remarks>
#pragma warning disable CA1724
	public class SankeyTooltipTextStyle : SankeyBaseTextStyle
	{
#pragma warning restore CA1724
		/// <summary>
		/// Retrieves the text style configuration for the chart's tooltip.
		/// </summary>
		/// <returns>Returns the tooltip font style properties.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public override ISankeyThemeTextStyle GetTextStyle()
		{
			// Fallbacks come from GetTooltipTextStyle, so a title and a tooltip with no values of
			// their own can resolve to different fonts.
			var themeTextStyle = SankeyChart?.ThemeService?.GetTooltipTextStyle;
			// A new object is built on each call, so callers can change the result without
			// affecting this instance.
			SankeyThemeTextStyle textStyle = new SankeyThemeTextStyle();
			textStyle.FontFamily = string.IsNullOrEmpty(this.FontFamily) ? (themeTextStyle?.FontFamily ?? string.Empty) : this.FontFamily;
			textStyle.FontSize = string.IsNullOrEmpty(this.FontSize) ? (themeTextStyle?.FontSize ?? string.Empty) : this.FontSize;
			textStyle.FontStyle = string.IsNullOrEmpty(this.FontStyle) ? (themeTextStyle?.FontStyle ?? string.Empty) : this.FontStyle;
			textStyle.FontWeight = string.IsNullOrEmpty(this.FontWeight) ? (themeTextStyle?.FontWeight ?? string.Empty) : this.FontWeight;
			textStyle.FontColor = string.IsNullOrEmpty(this.Color) ? (themeTextStyle?.FontColor ?? string.Empty) : this.Color;
			return textStyle;
		}
	}
}
