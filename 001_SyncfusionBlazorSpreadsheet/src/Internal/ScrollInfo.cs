namespace Syncfusion.Blazor.Spreadsheet.Internal
{
	/// <summary>
	/// Provides the information about worksheet scrollable container's position.
	/// </summary>
	public class ScrollInfo
	{
		/// <summary>
		/// Gets or sets the vertical position of the scrollbar, indicating how far the content has been scrolled from the top.
		/// </summary>
		public double ScrollTop { get; set; } = 0;

		/// <summary>
		/// Gets or sets the horizontal position of the scrollbar, indicating how far the content has been scrolled from the left.
		/// </summary>
		public double ScrollLeft { get; set; } = 0;
	}
}
