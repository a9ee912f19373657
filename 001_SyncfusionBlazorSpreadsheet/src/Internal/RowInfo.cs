/*
 * Holds a row index, cell index and cell value; RowIndex starts at 1.
 */
namespace Syncfusion.Blazor.Spreadsheet.Internal
{
	internal class RowInfo
	{
		public int RowIndex { get; internal set; } = 1;

		public int CellIndex { get; internal set; }

		public object CellValue { get; internal set; }
	}
}
