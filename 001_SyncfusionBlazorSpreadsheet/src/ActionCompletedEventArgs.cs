namespace Syncfusion.Blazor.Spreadsheet
{
	/// <summary>
	/// Provides data for the <see cref="SfSpreadsheet.ActionComplete"/> event.
	/// </summary>
	public class ActionCompletedEventArgs
    {
		/// <summary>
		/// Gets the name of the Spreadsheet action.
		/// </summary>
		public string? Action { get; internal set; }

		/// <summary>
		/// Gets the affected range for the Spreadsheet action.
		/// </summary>
		public string? Range { get; internal set; }

		/// <summary>
		/// Gets the worksheet name affected by the Spreadsheet action.
		/// </summary>
		public string? SheetName { get; internal set; }
    }
}
