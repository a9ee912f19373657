/*
 * Holds settings for ribbon items in two forms, each placed in a group by a GroupId string, which
 * completes the chain from tab to group to item. SpreadsheetRibbonItem names an item by ItemId and
 * carries a nullable Order, a visibility flag and a nullable enabled flag.
 * SpreadsheetCustomRibbonItem carries a GroupId, an Index that defaults to -1, and a public
 * RenderFragment for the item's markup. Ids and positions are plain strings and numbers with no
 * checks here, so mismatches surface only where they are consumed.
 */
using Microsoft.AspNetCore.Components;

namespace Syncfusion.Blazor.Spreadsheet
{
	/// <summary>
    /// Represents a ribbon item used to customize existing ribbon items or to add new items in a Spreadsheet ribbon group.
    /// </summary>
    /// <remarks>
    /// Use <see cref="SpreadsheetRibbonItem"/> to identify a built-in item through <see cref="ItemId"/> or define a custom item with a unique identifier.
    /// The <see cref="GroupId"/> property specifies the group in which the item should be displayed. <see cref="Order"/> controls its position within the group,
    /// and <see cref="IsVisible"/> controls whether the item is displayed.
    /// </remarks>
    public class SpreadsheetRibbonItem
	{
        /// <summary>
        /// Gets or sets the unique identifier of the ribbon item.
        /// </summary>
        /// <remarks>
        /// This value must match the identifier of a built-in ribbon item or the identifier of a new custom ribbon item.
        /// </remarks>
        public string ItemId { get; set; } = string.Empty;

		/// <summary>
		/// Gets or sets the identifier of the ribbon group that contains the item.
		/// </summary>
		/// <remarks>
		/// This value must match the identifier of an existing ribbon group.
		/// </remarks>
		public string GroupId { get; set; } = string.Empty;

		/// <summary>
		/// Gets or sets the zero-based position of the ribbon item within its group.
		/// </summary>
        public int? Order { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the ribbon item is visible.
        /// </summary>
        /// <remarks>
        /// Set this value to false to hide a built-in item or to hide an item from the first rendering.
        /// </remarks>
        public bool IsVisible { get; set; } = true;

		/// <summary>
        /// Gets or sets a value indicating whether the ribbon item is enabled.
        /// </summary>
        /// <remarks>
        /// Set this value to false to disable a built-in item or to disable an item from the first rendering.
        /// </remarks>
        public bool? IsEnabled { get; set; }

		/// <summary>
		/// Internal, so only code in this assembly can give an item identified by ItemId its own
		/// markup. Consumers who need content use SpreadsheetCustomRibbonItem, whose Template is
		/// public.
		/// </summary>
		internal RenderFragment? Template { get; set; }

		/// <summary>
		/// Consumers can read it but cannot set it, and it starts true. Every item created outside
		/// the assembly therefore reports as built-in, even if its ItemId is new, until library
		/// code sets it to false.
		/// </summary>
		public bool IsBuiltIn { get; internal set; } = true;
	}

    /// <summary>
    /// Represents a custom ribbon item with a custom render content for the <see cref="SfSpreadsheet"/> ribbon.
    /// </summary>
    /// <remarks>
    /// Use <see cref="SpreadsheetCustomRibbonItem"/> to add a fully custom ribbon item and define its content.
    /// The <see cref="GroupId"/> property specifies the group in which the item should be displayed.
    /// </remarks>
    public class SpreadsheetCustomRibbonItem
    {
        /// <summary>
        /// Gets or sets the identifier of the ribbon group that contains the custom ribbon item.
        /// </summary>
        /// <remarks>
        /// This value must match the identifier of an existing ribbon group.
        /// </remarks>
        public string GroupId { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the zero-based position of the custom ribbon item within its group.
        /// </summary>
        /// <remarks>
        /// A value of -1 uses the default position available for the group.
        /// </remarks>
        public int Index { get; set; } = -1;

        /// <summary>
        /// Gets or sets the render content to customize the ribbon item.
        /// </summary>
        /// <remarks>
        /// Use Razor syntax in Blazor markup or specify a <c>RenderFragment</c> in a code-behind Blazor component to define the custom item markup.
        /// </remarks>
        public RenderFragment? Template { get; set; }
    }
}
