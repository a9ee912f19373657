namespace Syncfusion.Blazor.Spreadsheet.Internal
{
	/// <summary>
	/// Provides information about the rendering content.
	/// </summary>
	public class SpreadsheetContentParameters
	{
		/// <summary>
		/// Current sheet of the spreadsheet that need to be rendered.
		/// </summary>
		internal string CurrentSheet { get; set; }

		/// <summary>
		/// Row start index of the spreadsheet that need to be rendered.
		/// </summary>
		internal int RowStartIndex { get; set; }

		/// <summary>
		/// Row end index of the spreadsheet that need to be rendered.
		/// </summary>
		internal int RowEndIndex { get; set; }
	}
}
