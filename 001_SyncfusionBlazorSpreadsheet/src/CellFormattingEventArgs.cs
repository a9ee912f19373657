using System;

namespace Syncfusion.Blazor.Spreadsheet
{
	/// <summary>
	/// Represents the event argument class for cell formatting.
	/// </summary>
	public class CellFormattingEventArgs
    {
		/// <summary>
		/// Gets the targeted range.
		/// </summary>
		public string? Range { get; internal set; }

		/// <summary>
		/// Gets the type of formats applied to the cell. When configuring formats in <strong>number format</strong>, <strong>borders</strong> or <strong>cell style</strong> via the API, the equivalent name is returned for the <see cref="FormatType"/>. Refer to <c>UpdateFormatOnProperties</c> for <strong>cell style</strong> properties configuration. 
		/// <para></para>
		/// For <strong>border</strong> configuration: refer <c>UpdateFormatOnBorder</c>.
		/// <para></para> For <strong>number format</strong> configuration: refer <c>UpdateNumberFormatOnNumberProperties</c>.
		/// The following are the list of supported numeric formats for the <see cref="FormatType"/>:
		/// <list type="bullet">
		/// <item>
		/// <description>"Number" - Sets to <see cref="NumberFormat"/>.</description>
		/// </item>
		/// <item>
		/// <description>"Currency" - Sets to <code>Code.CurrencySymbol(Code)</code>.</description>
		/// </item>
		/// <item>
		/// <description>"Decimal2Integer" - Sets to <code>0.##</code>.</description>
		/// </item>
		/// <item>
		/// <description>"Decimal1Integer" - Sets to <code>0.0#</code>.</description>
		/// </item>
		/// <item>
		/// <description>"IntegerOnly" - Sets to <code>0</code>.</description>
		/// </item>
		/// <item>
		/// <description>"Decimal2Integer1000" - Sets to <code>#,##0.##</code>.</description>
		/// </item>
		/// <item>
		/// <description>"Decimal1Integer1000" - Sets to <code>#,##0.0#</code>.</description>
		/// </item>
		/// <item>
		/// <description>"IntegerOnly1000" - Sets to <code>#,##0</code>.</description>
		/// </item>
		/// <item>
		/// <description>"Percentage" - Sets to <code>0.00%</code>.</description>
		/// </item>
		/// <item>
		/// <description>"Short Date" - Sets to <code>m/d/yyyy</code>.</description>
		/// </item>
		/// <item>
		/// <description>"Long Date" - Sets to <code>dddd, mmmm d, yyyy</code>.</description>
		/// </item>
		/// <item>
		/// <description>"Time" - Sets to <code>h:mm:ss AM/PM</code>.</description>
		/// </item>
		/// <item>
		/// <description>"Scientific" - Sets to <code>0.00E+00</code>.</description>
		/// </item>
		/// <item>
		/// <description>"Accounting" - Sets to <code>_($* #,##0.00_);_($* (#,##0.00);_($* "-"??_);_(@_)</code>.</description>
		/// </item>
		/// <item>
		/// <description>"Fraction" -	Sets to <code> # ?/?</code>..</description>
		/// </item>
		/// </list>
		/// </summary>
		public string? FormatType { get; internal set; }

		/// <summary>
		/// Gets the format applied to the target <see cref="Range"/>.
		/// </summary>
		public CellStyle? Format { get; internal set; }

		/// <summary>
		/// Gets the number format applied to the cell.
		/// </summary>
		public string? NumberFormat { get; internal set; }

		/// <summary>
		/// Gets or sets a value indicating whether to cancel the cell formatting.
		/// </summary>
		public bool Cancel { get; set; }
    }
}
