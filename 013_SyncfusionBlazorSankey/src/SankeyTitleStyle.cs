/*
 * Resolves the chart title's font. Each property set on this instance is kept, and each null or
 * empty one is filled from the title text style of the chart's theme service. A new style object
 * is returned on every call.
 */
namespace Syncfusion.Blazor.Sankey
{
	using Microsoft.AspNetCore.Components;
	using Syncfusion.Blazor.Sankey.Internal;
	using System.ComponentModel;

	/// <summary>
	///  Provides option to customize the chart title font.
	/// </summary>
#pragma warning disable CA1724, CA1001
	public class SankeyTitleStyle : SankeyBaseTextStyle
	{
#pragma warning restore CA1724, CA1001

		/// <summary>
		/// Gets Font style for chart title  values.
		/// </summary>
		/// <returns> Returns the chart title font style properties.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public override ISankeyThemeTextStyle GetTextStyle()
		{
			// This is null when the chart or its theme service is absent, and every unset property
			// then resolves to an empty string.
			var themeTextStyle = SankeyChart?.ThemeService?.GetTitleTextStyle;
			SankeyThemeTextStyle textStyle = new SankeyThemeTextStyle();
			// Example: with FontFamily empty and the theme's family "serif", the result is
			// "serif". A non-empty FontFamily here always wins over the theme.
			textStyle.FontFamily = string.IsNullOrEmpty(this.FontFamily) ? (themeTextStyle?.FontFamily ?? string.Empty) : this.FontFamily;
			textStyle.FontSize = string.IsNullOrEmpty(this.FontSize) ? (themeTextStyle?.FontSize ?? string.Empty) : this.FontSize;
			textStyle.FontStyle = string.IsNullOrEmpty(this.FontStyle) ? (themeTextStyle?.FontStyle ?? string.Empty) : this.FontStyle;
			textStyle.FontWeight = string.IsNullOrEmpty(this.FontWeight) ? (themeTextStyle?.FontWeight ?? string.Empty) : this.FontWeight;
			// Color feeds FontColor, the only property whose name differs between this class and
			// the resolved style.
			textStyle.FontColor = string.IsNullOrEmpty(this.Color) ? (themeTextStyle?.FontColor ?? string.Empty) : this.Color;
			return textStyle;
		}
	}
}
