using System;

namespace Syncfusion.Blazor.Spreadsheet
{
	/// <summary>
	/// Provides data for the <see cref="SfSpreadsheet.OnActionFailure"/> event.
	/// </summary>
	public class ActionFailedEventArgs
    {
		/// <summary>
		/// Gets the name of the Spreadsheet action that failed.
		/// </summary>
		public string? Action { get; internal set; }

		/// <summary>
		/// Gets the exception that caused the Spreadsheet action to fail.
		/// </summary>
		public Exception? Error { get; internal set; }
    }
}
