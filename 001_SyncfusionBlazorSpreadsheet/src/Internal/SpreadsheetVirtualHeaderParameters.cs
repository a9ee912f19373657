namespace Syncfusion.Blazor.Spreadsheet.Internal
{
	/// <summary>
	/// Provides the information about header virtualization.
	/// </summary>
	public class SpreadsheetVirtualHeaderParameters
	{
		/// <summary>
		/// Gets the start column index of the virtual header viewport.
		/// </summary>
		internal int StartColumnIndex { get; set; }

		/// <summary>
		/// Gets the end column index of the virtual header viewport.
		/// </summary>
		internal int EndColumnIndex { get; set; }

		/// <summary>
		/// Gets the translate X value for the virtual header viewport.
		/// </summary>
		internal int TranslateX { get; set; }

		/// <summary>
		/// Gets the virtual table width.
		/// </summary>
		internal double VirtualTableWidth { get; set; }
	}
}
