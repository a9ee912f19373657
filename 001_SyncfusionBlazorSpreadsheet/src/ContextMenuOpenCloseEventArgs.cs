using System.Collections.Generic;
using global::Microsoft.AspNetCore.Components;
using Syncfusion.Blazor.Navigations;

namespace Syncfusion.Blazor.Spreadsheet
{
	/// <summary>
	/// Represents the event argument class for the <see cref="SfSpreadsheet.BeforeOpenCloseContextMenu"/> event.
	/// </summary>
	public class ContextMenuOpenCloseEventArgs
	{
		/// <summary>
		/// Gets or sets a value indicating whether to cancel the <see cref="SfSpreadsheet.BeforeOpenCloseContextMenu"/> event.
		/// </summary>
		public bool Cancel { get; set; }

		/// <summary>
		/// Gets the element needs to be rendered in context menu.
		/// </summary>
		public ElementReference Element { get; internal set; }

		/// <summary>
		/// Gets the temporary <see cref="List{T}"/> collection that was used to rendered the context menu.
		/// </summary>
		public List<MenuItem>? Items { get; internal set; }

		/// <summary>
		/// Gets the name of the event.
		/// </summary>
		public string? Name { get; internal set; }

		/// <summary>
		/// Gets the parent <see cref="MenuItem">menu item</see>.
		/// </summary>
		public MenuItem? ParentItem { get; internal set; }

		/// <summary>
		/// Gets or sets the scroll height of the context menu to be open.
		/// </summary>
		public double ScrollHeight { get; set; }

		/// <summary>
		/// Gets or sets the horizontal scroll position to be open context menu.
		/// </summary>
		public double? Top { get; set; }

		/// <summary>
		/// Gets or sets the vertical scroll position to be open context menu.
		/// </summary>
		public double? Left { get; set; }
	}
}
