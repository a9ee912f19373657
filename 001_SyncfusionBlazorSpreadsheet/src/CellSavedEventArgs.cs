using System;

namespace Syncfusion.Blazor.Spreadsheet
{
	/// <summary>
	/// Provides data for the <see cref="SfSpreadsheet.CellSaved"/> event.
	/// </summary>
	public class CellSavedEventArgs
    {
		/// <summary>
		/// Gets the address of the saved cell.
		/// </summary>
		public string? Address { get; internal set; }

        /// <summary>
        /// Gets the previous cell value.
        /// </summary>
        public object? OldValue { get; internal set; }

        /// <summary>
        /// Gets the new cell value.
        /// </summary>
        public object? Value { get; internal set; }

        /// <summary>
        /// Gets the display text shown in the cell.
        /// </summary>
        public string? DisplayText { get; internal set; }

        /// <summary>
        /// Gets the name of the Spreadsheet action that triggered the save.
        /// </summary>
        public string? Action { get; internal set; }
    }
}
