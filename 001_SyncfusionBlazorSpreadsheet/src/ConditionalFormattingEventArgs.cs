namespace Syncfusion.Blazor.Spreadsheet
{
	/// <summary>
	/// Represents the event argument class for conditional formatting.
	/// </summary>
	public class ConditionalFormattingEventArgs
    {
		/// <summary>
		/// Gets or sets a value indicating whether the conditional format should be canceled.
		/// </summary>
		public bool Cancel { get; set; }

		/// <summary>
		/// Gets the type of the conditional formatting rule.
		/// </summary>
		public ConditionalFormatType ConditionalFormatType { get; internal set; }

		/// <summary>
		/// Gets the range for the conditional formatting.
		/// </summary>
		public string? Range { get; internal set; }
    }
}
