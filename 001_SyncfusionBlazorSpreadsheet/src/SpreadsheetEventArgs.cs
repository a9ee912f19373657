namespace Syncfusion.Blazor.Spreadsheet
{
    #region ColumnResizedEventArgs

    /// <summary>
	/// Provides information about the column resize event which occurs when resizing the column.
	/// </summary>
	public class ColumnResizedEventArgs
	{
		/// <summary>
		/// Gets the index of the column being resized.
		/// </summary>
		public int ColumnIndex { get; internal set; }

		/// <summary>
		/// Gets the width value of the column.
		/// </summary>
		public double ColumnWidth { get; internal set; }

		/// <summary>
		/// Gets the column name of the given row or column.
		/// </summary>
		public string? ColumnName { get; internal set; }
	}
	#endregion ColumnResizedEventArgs

    #region RowResizedEventArgs

    /// <summary>
	/// Provides information about the row resizing event, including the row's index and the height value before and after resizing.
	/// </summary>
	public class RowResizingEventArgs : RowResizedEventArgs
	{
		/// <summary>
		/// Gets or sets a value indicating whether the row resizing action should be canceled.
		/// </summary>
		/// <remarks>
		/// Set this property to <c>true</c> to cancel the row resizing operation.
		/// </remarks>
		public bool Cancel { get; set; }
	}

    /// <summary>
	/// Provides the information about the row resize event which occurs when resizing the row.
	/// </summary>
	public class RowResizedEventArgs
	{
		/// <summary>
		/// Gets the index of the row being resized.
		/// </summary>
		public int RowIndex { get; internal set; }

		/// <summary>
		/// Gets the height value of the row.
		/// </summary>
		public double RowHeight { get; internal set; }
	}
	#endregion RowResizedEventArgs

	#region HyperlinkCreatingEventArgs

	/// <summary>
	/// Provides information about the hyperlink creating event, which occurs before a hyperlink is created within the spreadsheet cell. This event allows control over whether the hyperlink is added, postponed, or modified based on the user's choice.
	/// </summary>
	public class HyperlinkCreatingEventArgs
	{
		/// <summary>
		/// Gets or sets the hyperlink URI.
		/// </summary>
		public string? Uri { get; set; }

		/// <summary>
		/// Gets or sets the cell address where the link will be created.
		/// </summary>
		public string? CellAddress { get; set; }

		/// <summary>
		/// Gets or sets text to display in the cell instead of the Url value.
		/// </summary>
		public string? DisplayText { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether to cancel the hyperlink creation.
		/// </summary>
		public bool Cancel { get; set; }
	}
	#endregion HyperlinkCreatingEventArgs

	#region HyperlinkCreatedEventArgs

	/// <summary>
	/// Provides information about the hyperlink created event, which occurs after a hyperlink is successfully created within the spreadsheet cell.
	/// </summary>
	public class HyperlinkCreatedEventArgs
	{
		/// <summary>
		/// Gets the hyperlink URI.
		/// </summary>
		public string? Uri { get; internal set; }

		/// <summary>
		/// Gets the cell address where the link is created.
		/// </summary>
		public string? CellAddress { get; internal set; }

		/// <summary>
		/// Gets text to display in the cell instead of the Url value.
		/// </summary>
		public string? DisplayText { get; internal set; }
	}

    /// <summary>
	/// Provides information about the hyperlink clicked event, which occurs on clicking a hyperlink that extends the <see cref="HyperlinkCreatedEventArgs" />.
	/// </summary>
	public class HyperlinkClickEventArgs : HyperlinkCreatedEventArgs
    {
    }
	#endregion HyperlinkCreatedEventArgs

	#region AutofillActionBeginEventArgs

	/// <summary>
	/// Provides information about the AutofillActionBegin event that occurs when the autofill action is performed in the spreadsheet.
	/// </summary>
	public class AutofillActionBeginEventArgs : AutofillActionEndEventArgs
	{
		/// <summary>
		/// Gets or sets the value indicating whether the autofill action needs to be canceled.
		/// </summary>
		public bool Cancel { get; set; }
	}

    /// <summary>
	/// Provides information about the AutofillActionEnd event that occurs when the autofill action is performed in the spreadsheet.
	/// </summary>
	public class AutofillActionEndEventArgs
	{
		/// <summary>
		/// Gets the data range from which autofill is performed.
		/// </summary>
		public string? DataRange { get; internal set; }

		/// <summary>
		/// Gets the Fill range of autofill.
		/// </summary>
		public string? FillRange { get; internal set; }

		/// <summary>
		/// The direction in which the autofill action is performed. The possible directions are "Up", "Down", "Left", or "Right".
		/// </summary>
		public string? Direction { get; internal set; }
	}

    #endregion

    #region SelectedEventArgs

    /// <summary>
	/// Provides information about the selected event, which occurs when selects the cell. 
	/// </summary>
	public class SelectedEventArgs
    {
		/// <summary>
		/// Gets the Selected Range with Sheet Name.
		/// </summary>
		public string? Range { get; internal set; }
    }

    #endregion

    #region CellEditingEventArgs

    /// <summary>
	/// Provides information about the cell editing event that occurs before the cell goes into edit mode.
	/// </summary>
	public class CellEditingEventArgs
    {
        /// <summary>
        /// Gets the address of the current active cell in A1 format (e.g., "A1", "B3", etc.).
        /// </summary>
        public string? Address { get; internal set; }

        /// <summary>
        /// Gets the current value of the cell being edited.
        /// </summary>
        public object? Value { get; internal set; }

		/// <summary>
		/// Gets the row index of the cell being edited.
		/// </summary>
		public int RowIndex { get; internal set; }

		/// <summary>
		/// Gets the column index of the cell being edited.
		/// </summary>
		public int ColumnIndex { get; internal set; }

		/// <summary>
		/// Gets or sets a value indicating whether the cell editing action needs to be canceled.
		/// </summary>
		public bool Cancel { get; set; }
    }
	#endregion
}
