using System;

namespace Syncfusion.Blazor.Spreadsheet
{
    #region CutCopyActionBeginEventArgs

    /// <summary>
	/// Provides information about the <see cref="SfSpreadsheet.CellCutCopy"/> event that occurs when the cut or copy action is performed on cells.
	/// </summary>
	public class CutCopyActionBeginEventArgs
	{
		/// <summary>
		/// Gets a value indicating whether the cell action is a cut or copy.
		/// </summary>
		public string? ClipboardAction { get; internal set; }

		/// <summary>
		/// Gets or sets the value indicating whether the cut or copy action needs to be canceled.
		/// </summary>
		public bool Cancel { get; set; }

		/// <summary>
		/// Gets the copied/cut values while performing copy or cut actions.
		/// </summary>
		public string? CopiedRange { get; internal set; }
	}
	#endregion

	#region PastingEventArgs

	/// <summary>
		/// Provides information about the <b>Pasting</b> event that occurs when external data is being pasted into the spreadsheet.
		/// </summary>
	public class PastingEventArgs
	{
		/// <summary>
		/// Gets or sets a value indicating whether to cancel the pasting action.
		/// </summary>
		public bool Cancel { get; set; }

		/// <summary>
		/// Gets the external clipboard data being pasted into the spreadsheet.
		/// </summary>
		public string[]? ExternalClipboardData { get; internal set; }

		/// <summary>
		/// Gets the address of the cell or range that has been copied.
		/// </summary>
		public string? CopiedRange { get; internal set; }

		/// <summary>
		/// Gets the address of the cell or range to which the copied content will be pasted.
		/// </summary>
		public string? PasteRange { get; internal set; }
	}

	#endregion

	#region BeforeSaveEventArgs

	/// <summary>
	/// Provides information about the <see cref="SfSpreadsheet.BeforeSave"/> event that occurs before the save action is completed.
	/// </summary>
	public class BeforeSaveEventArgs
	{
        /// <summary>
        /// Gets or sets the file name to save the spreadsheet.
        /// </summary>
        /// <value>
        /// Represents the file name that specifies the name of the file to be saved. The default value is "Sample".
        /// </value>
        public string? FileName { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to cancel the save action.
        /// </summary>
        /// <remarks>
        /// Set this property to <c>true</c> to cancel the export action.
        /// </remarks>
        public bool Cancel { get; set; } = false;

		/// <summary>
        /// Gets or sets the file format of the spreadsheet to be saved.
        /// </summary>
        /// <remarks>
        /// This property determines the file type that will be saved.
        /// </remarks>
        /// <value>
        /// Represents the file format of the spreadsheet to be saved. The default value is <c>SaveType.Xlsx</c>.
        /// </value>
		public SaveType SaveType { get; set; }

        /// <summary>
        /// Gets or sets the layout settings used when exporting the spreadsheet as a PDF document.
        /// </summary>
        /// <remarks>
        /// This property defines the PDF page layout options such as page size, orientation, margins,
        /// and header/footer configuration for the generated PDF.
        /// </remarks>
        public PdfLayoutSettings? PdfLayoutSettings { get; set; }
	}
    #endregion BeforeSaveEventArgs

    #region ColumnResizedEventArgs

    /// <summary>
    /// Provides information about the column resizing event, including the column's index and the width value before and after resizing.
    /// </summary>
    public class ColumnResizingEventArgs : ColumnResizedEventArgs
	{
        /// <summary>
		/// Gets or sets a value indicating whether the column resizing action should be canceled.
		/// </summary>
		/// <remarks>
		/// Set this property to <c>true</c> to cancel the column resizing operation.
		/// </remarks>
		public bool Cancel { get; set; }
	}
	#endregion ColumnResizedEventArgs

	#region WorksheetAddingEventArgs

	/// <summary>
	/// Provides information about the WorksheetAdding event that occurs before a new worksheet is added to the Spreadsheet.
	/// </summary>
	public class WorksheetAddingEventArgs
	{
		/// <summary>
		/// The name of the worksheet.
		/// </summary>
		/// <value>
		/// The name of the worksheet is represented by the <c>Name</c> property.
		/// The default value is "Sheet{WorkSheetsCount}".
		/// </value>
		public string? Name { get; set; }

        /// <summary>
        /// Gets or sets the index position where the new worksheet will be added in the Spreadsheet.
        /// </summary>
        /// <value>
        /// The index is represented by the <c>Index</c> property.
        /// The default value is the total count of existing worksheets.
        /// </value>
        public int Index { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the worksheet addition should be canceled.
		/// </summary>
		/// <value>
		/// Represents whether the worksheet addition should be canceled.
		/// </value>
		/// <remarks>
		/// This property determines whether the worksheet addition operation should be canceled.
		/// </remarks>
		public bool Cancel { get; set; }
	}
	#endregion
}
