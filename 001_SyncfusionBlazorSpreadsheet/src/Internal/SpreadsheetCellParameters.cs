namespace Syncfusion.Blazor.Spreadsheet.Internal
{
	/// <summary>
	/// Provide the cell information while rendering cell header contents.
	/// </summary>
	public class SpreadsheetCellParameters
	{
		/// <summary>
		/// Gets or sets the range information of a cell.
		/// </summary>
		internal Syncfusion.XlsIO.IRange Cell { get; set; }

		/// <summary>
		/// Gets or sets the range information of a row, including its cells and properties.
		/// </summary>
		internal Syncfusion.XlsIO.IRange Row { get; set; }

		/// <summary>
		/// Gets or sets the worksheet object.
		/// </summary>
		internal Syncfusion.XlsIO.IWorksheet Worksheet { get; set; }

		/// <summary>
		/// Gets or sets the currently active sheet in the spreadsheet.
		/// </summary>
		internal Sheet ActiveSheet { get; set; }
	}
}
