namespace Syncfusion.Blazor.Spreadsheet
{
	/// <summary>
	/// Provides data for the <see cref="SfSpreadsheet.ActionBegin"/> event.
	/// </summary>
	public class ActionBeginningEventArgs : ActionCompletedEventArgs
	{
		/// <summary>
		/// Gets or sets a value indicating whether to cancel the Spreadsheet action.
		/// </summary>
		public bool Cancel { get; set; }
	}
}
