using System.Collections.Generic;
using Syncfusion.Blazor.Navigations;

namespace Syncfusion.Blazor.Spreadsheet
{
	/// <summary>
	/// Represents the event argument class for the <see cref="SfSpreadsheet.BeforeFileMenuOpen"/> event.
	/// </summary>
	public class FileMenuOpenCloseEventArgs
	{
		/// <summary>
		/// Gets or sets a value indicating whether to cancel the file menu open event.
		/// </summary>
		public bool Cancel { get; set; }

		/// <summary>
		/// Gets or sets the items to be displayed in the Spreadsheet file menu. 
		/// </summary>
		public List<MenuItem>? Items { get; set; }

		/// <summary>
		/// Gets or sets a value representing the parent <see cref="MenuItem">menu item</see>.
		/// </summary>
		public MenuItem? ParentItem { get; set; }
	}
}
