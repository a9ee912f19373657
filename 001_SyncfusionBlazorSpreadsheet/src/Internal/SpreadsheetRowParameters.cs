/*
 * Carries the index of the row header that is being rendered.
 */
namespace Syncfusion.Blazor.Spreadsheet.Internal
{
	/// <summary>
	/// Provide the row details while rendering row header contents.
	/// </summary>
	public class SpreadsheetRowParameters
	{
		internal int RowHeaderIndex { get; set; }
	}
}
