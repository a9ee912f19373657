/*
 * Gathers the plain data holders the spreadsheet passes around: the start-up options sent to the
 * client side, snapshots of a single cell or merged area with its value and alignment, and records
 * of a picture or chart that was copied or cut. None of these classes has behaviour; callers fill
 * the properties and read them back later. The cell and merge snapshots keep their values as
 * dynamic, so the value's type is only checked where it is used. The image and chart records keep
 * the source sheet index and an IsCut flag, which record where the item came from and whether it
 * was cut rather than copied.
 */
using System.Collections.Generic;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
	/// <summary>
	/// Provide the options to initialize the spreadsheet.
	/// </summary>
	public class SpreadsheetClientOptions
	{
		public Sheet currentSheet { get; set; }

		/// <summary>
		/// A numeric sheet index, while currentSheet carries the Sheet object itself; the two are
		/// set separately, so nothing in this class keeps them in step.
		/// </summary>
		public int activeSheet { get; set; }

		public int pageSize { get; set; }

		public int height { get; set; }

		public bool enableRtl { get; set; }

		public bool allowAutofill { get; set; }

		public bool enableClipboard { get; set; }

		public bool selectUnlockedCellsOnly { get; set; }

		public bool allowRowResize { get; set; }

		public bool allowEditing { get; set; }

		public bool allowOpen { get; set; }

		public bool allowSave { get; set; }

		public bool allowResizing { get; set; }

		public bool allowHyperlink { get; set; }

		public bool isPasswordProtected { get; set; }

		/// <summary>
		/// Last row and column of the used range; as plain ints with no initializer, both read zero
		/// until a caller assigns them.
		/// </summary>
		public int usedRangeLastRow { get; set; }

		public int usedRangeLastColumn { get; set; }

		/// <summary>
		/// Defaults to true, unlike every other flag here, so selection stays on unless a caller
		/// turns it off explicitly.
		/// </summary>
		public bool isSelectionAllowed { get; set; } = true;

		public bool isWorkbookProtected { get; set; }

		public bool isSheetSwitch { get; set; }

		public bool enableKeyboardShortcut { get; set; }

		public bool enableKeyboardNavigation { get; set; }

		/// <summary>
		/// Starts as an empty list rather than null, so a consumer can read its count or iterate it
		/// before anything has been added.
		/// </summary>
		public List<bool> hiddenRows { get; set; } = new List<bool>();
	}

	/// <summary>
	/// Represents the state of a cell, including its address, value, and horizontal alignment.
	/// </summary>
	internal class CellState
	{
		/// <summary>
		/// Gets or sets the address of the cell in A1 notation.
		/// </summary>
		public string Address { get; set; }

		/// <summary>
		/// Gets or sets the value of the cell.
		/// </summary>
		public dynamic Value { get; set; }

		/// <summary>
		/// Gets or sets the formula of the cell, or null or empty when it holds a plain value.
		/// </summary>
		public string Formula { get; set; }

		/// <summary>
		/// Gets or sets the horizontal alignment of the cell.
		/// </summary>
		public Syncfusion.XlsIO.ExcelHAlign HorizontalAlignment { get; set; }
	}

	/// <summary>
	/// Represents the state of a merged region of cells.
	/// </summary>
	internal class MergeRegionState
	{
		/// <summary>
		/// Gets or sets the address of the top-left cell of the merge region in A1 notation.
		/// </summary>
		public string Address { get; set; }

		/// <summary>
		/// Gets or sets the value of the top-left cell in the merged region.
		/// </summary>
		public dynamic TopLeftValue { get; set; }

		/// <summary>
		/// Gets or sets the horizontal alignment of the merged region.
		/// </summary>
		public Syncfusion.XlsIO.ExcelHAlign HorizontalAlignment { get; set; }
	}

	/// <summary>
	/// Represents information about an image that has been copied, including its dimensions, position, and associated properties.
	/// </summary>
	internal class CopiedImageInfo
	{
		/// <summary>
		/// Gets or sets the unique identifier for the copied image.
		/// </summary>
		internal string Id { get; set; }

		/// <summary>
		/// Gets or sets the top position of the image within its container.
		/// </summary>
		internal double Top { get; set; }

		/// <summary>
		/// Gets or sets the left position of the image within its container.
		/// </summary>
		internal double Left { get; set; }

		/// <summary>
		/// Gets or sets the width of the image.
		/// </summary>
		internal double Width { get; set; }

		/// <summary>
		/// Gets or sets the height of the image.
		/// </summary>
		internal double Height { get; set; }

		/// <summary>
		/// Gets or sets the index of the sheet in which the image was copied.
		/// </summary>
		internal int SheetIndex { get; set; }

		/// <summary>
		/// Gets or sets the top row index for the image.
		/// </summary>
		internal int TopRow { get; set; }

		/// <summary>
		/// Gets or sets the left column index for the image.
		/// </summary>
		internal int LeftColumn { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the image is cut (true) or copied (false).
		/// </summary>
		internal bool IsCut { get; set; }

		/// <summary>
		/// Gets or sets the image data stored as a byte array.
		/// </summary>
		internal byte[] ImageData { get; set; }
	}

	/// <summary>
	/// Represents information about a copied chart, including its identifier, data, and positioning.
	/// </summary>
	internal class CopiedChartInfo
	{
		/// <summary>
		/// Gets or sets the unique identifier for the copied chart.
		/// </summary>
		internal string Id { get; set; }

		/// <summary>
		/// Gets or sets the sheet index where the chart is located.
		/// </summary>
		internal int SheetIndex { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the chart is copied or cut.
		/// </summary>
		internal bool IsCut { get; set; }

		/// <summary>
		/// Gets or sets the chart information, including properties and data related to the chart.
		/// </summary>
		internal ChartInfo ChartInfo { get; set; }

		/// <summary>
		/// Gets or sets the series data of the chart.
		/// </summary>
		internal ChartSeriesData SeriesData { get; set; }
	}
}
