/*
 * Restores earlier contents and number formats for one cell or a rectangle of cells, and records
 * the reverse step. Execute first reads what CurrentCellAddress holds now. That is a single value
 * and format, or a per-cell list when the address contains a colon. It pushes a new
 * CellValueCommand with this onto the opposite history stack. It then writes back OldValue or each
 * CellUpdates entry, running text that begins with = as a formula, and raises a cell save event
 * per written cell. Calculation is paused around the writes unless the workbook is in manual mode.
 */
using Syncfusion.XlsIO;
using System.Collections.Generic;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
	/// <summary>
	/// Execute uses OldValue when it is a formula, otherwise CellUpdates when it has entries,
	/// otherwise OldValue as plain text.
	/// </summary>
	internal class CellValueCommand : HistoryCommandBase
	{
		/// <summary>
		/// Human-readable command description.
		/// </summary>
		public override string Description { get { return "Edit Cell Value"; } }

		/// <summary>
		/// Gets or sets the cell previous value.
		/// </summary>
		internal string OldValue { get; set; }

		/// <summary>
		/// Gets or sets the cell previous number format.
		/// </summary>
		internal string OldNumberFormat { get; set; }

		/// <summary>
		/// Gets or sets the previous values of the cells in a range.
		/// </summary>
		internal List<CellUpdateItem> CellUpdates { get; set; }

		internal CellValueCommand(SfSpreadsheet sfSpreadsheet, IRange range, string oldValue, string oldNumberFormat, List<CellUpdateItem> cellUpdates, int sheetIndex, double scrollTop, double scrollLeft, string selectedRange, string currentCellAddress, string activeCell)
		{
			this.SfSpreadsheet = sfSpreadsheet;
			this.Range = range;
			// Nulls become empty strings, so the IsNullOrEmpty and StartsWith checks in Execute
			// never meet null.
			this.OldValue = oldValue ?? string.Empty;
			this.OldNumberFormat = oldNumberFormat ?? string.Empty;
			this.CellUpdates = cellUpdates;
			this.SheetIndex = sheetIndex;
			this.ScrollTop = scrollTop;
			this.ScrollLeft = scrollLeft;
			this.SelectedRange = selectedRange ?? string.Empty;
			this.ActiveCell = activeCell ?? string.Empty;
			this.CurrentCellAddress = currentCellAddress ?? string.Empty;
		}

		public override void Execute(CommandMode mode)
		{
			this.SfSpreadsheet.ActiveSheet = this.SheetIndex;
			IWorksheet worksheet = this.SfSpreadsheet.ExcelLibrary.GetActiveWorksheet();
			// The same manual-mode test decides whether calculation is re-enabled after the
			// writes, so a manual workbook is left as it was.
			if (this.SfSpreadsheet.WorkBook.CalculationOptions.CalculationMode != ExcelCalculationMode.Manual)
				worksheet.DisableSheetCalculations();

			IRange sheet = this.SfSpreadsheet.ExcelLibrary.GetRangeOfActiveSheet();
			IRange currentRange = sheet[CurrentCellAddress];
			var oldAddress = CurrentCellAddress;
			var oldSelectedRange = SelectedRange;
			string oldValueUpdate = string.Empty;
			List<CellUpdateItem> oldCellUpdates = new List<CellUpdateItem>();
			string oldCellNumberFormat;
			// A colon marks a range: its cells are captured one by one, and the single value and
			// format stay empty. Otherwise the one cell's Value and number format are captured.
			if (CurrentCellAddress.Contains(':', System.StringComparison.Ordinal))
			{
				oldCellUpdates = GetOldValueCollections(CurrentCellAddress, worksheet);
				oldCellNumberFormat = string.Empty;
			}
			else
			{
				oldValueUpdate = sheet[CurrentCellAddress].Value;
				oldCellNumberFormat = sheet[CurrentCellAddress].NumberFormat;
			}
			
			Stack<HistoryCommandBase> commandStack = mode == CommandMode.Undo ? this.SfSpreadsheet.HistoryManagerModule.RedoStack : this.SfSpreadsheet.HistoryManagerModule.UndoStack;
			// The inverse targets the same address, selection and scroll, so repeated undo and
			// redo alternate over the same cells.
			commandStack.Push(new CellValueCommand(this.SfSpreadsheet, currentRange, oldValueUpdate, oldCellNumberFormat, oldCellUpdates, currentRange.Worksheet.Index, this.ScrollTop, this.ScrollLeft, oldSelectedRange, oldAddress, this.ActiveCell));
			int[] oldAddressInd = SpreadsheetUtils.GetCellIndexes(CurrentCellAddress);

			// If cell contains a formula, execute it as a formula when restoring
			if (!string.IsNullOrEmpty(this.OldValue) && this.OldValue.StartsWith('='))
			{
				object oldValue = worksheet[CurrentCellAddress].Value2;
				string oldDisplayText = worksheet[CurrentCellAddress].NumberFormat;
				
				ExcelLibrary.SetWorkSheetFormula(sheet, oldAddressInd[0], oldAddressInd[1], this.OldValue);
				ExcelLibrary.GetCalculatedValueFromWorksheet(sheet, oldAddressInd[0], oldAddressInd[1], true);
				
				// Restore the formula
				worksheet[CurrentCellAddress].Value = this.OldValue;
				// Restore number format if available
				if (!string.IsNullOrEmpty(this.OldNumberFormat))
				{
					worksheet[CurrentCellAddress].NumberFormat = this.OldNumberFormat;
				}
				
				this.SfSpreadsheet.TriggerCellSaveEvent(worksheet.Name + "!" + CurrentCellAddress, oldValue, worksheet[CurrentCellAddress].Value2, worksheet[CurrentCellAddress].DisplayText ?? string.Empty, mode == CommandMode.Undo ? "Undo" : "Redo");
			}
			else if (CellUpdates != null && CellUpdates.Count > 0)
			{
				// Entries with a null address are skipped. Each value becomes text through
				// ToString, so a stored number 5 is written back as "5", and text starting with =
				// first goes through the formula path.
				foreach (var cellUpdate in CellUpdates)
				{
					if (cellUpdate.CellAddress != null)
					{
						object oldValue = worksheet[cellUpdate.CellAddress].Value2;
						string cellValue = cellUpdate.Value?.ToString();
						if (!string.IsNullOrEmpty(cellValue) && cellValue.StartsWith('='))
						{
							int[] cellIndexes = SpreadsheetUtils.GetCellIndexes(cellUpdate.CellAddress);
							ExcelLibrary.SetWorkSheetFormula(sheet, cellIndexes[0], cellIndexes[1], cellValue);
							ExcelLibrary.GetCalculatedValueFromWorksheet(sheet, cellIndexes[0], cellIndexes[1], true);
							worksheet[cellUpdate.CellAddress].Value = cellValue;
						}
						else
						{
							worksheet[cellUpdate.CellAddress].Value = cellValue;
						}
						// Restore number format if available
						if (!string.IsNullOrEmpty(cellUpdate.NumberFormat))
						{
							worksheet[cellUpdate.CellAddress].NumberFormat = cellUpdate.NumberFormat;
						}
						
						this.SfSpreadsheet.TriggerCellSaveEvent(worksheet.Name + "!" + cellUpdate.CellAddress, oldValue, worksheet[cellUpdate.CellAddress].Value2, worksheet[cellUpdate.CellAddress].DisplayText ?? string.Empty, mode == CommandMode.Undo ? "Undo" : "Redo");
					}
				}
			}
			else
			{
				// Plain single-cell restore: OldValue is written as text, which is empty when the
				// original value was null.
				object oldValue = worksheet[CurrentCellAddress].Value2;
				worksheet[CurrentCellAddress].Value = this.OldValue;
				// Restore number format if available
				if (!string.IsNullOrEmpty(this.OldNumberFormat))
				{
					worksheet[CurrentCellAddress].NumberFormat = this.OldNumberFormat;
				}
				
				this.SfSpreadsheet.TriggerCellSaveEvent(worksheet.Name + "!" + CurrentCellAddress, oldValue, worksheet[CurrentCellAddress].Value2, worksheet[CurrentCellAddress].DisplayText ?? string.Empty, mode == CommandMode.Undo ? "Undo" : "Redo");
			}
			
			if (this.SfSpreadsheet.WorkBook.CalculationOptions.CalculationMode != ExcelCalculationMode.Manual)
				SpreadsheetUtils.EnableCalculations(worksheet);

			// Selection, active cell and scroll are put back last, after all writes.
			this.SfSpreadsheet.HistoryManagerModule.UpdateSheetProperties(this.ScrollTop, this.ScrollLeft, this.SelectedRange, this.ActiveCell);
		}

		/// <summary>
		/// Captures the previous values for each cell in the specified range so that undo/redo scenarios can restore the exact cell contents.
		/// </summary>
		/// <param name="cellAddress">The A1-style range address (for example, "A1:C3") whose previous values will be collected.</param>
		/// <param name="worksheet">The <see cref="IWorksheet"/> used to read the cell values.</param>
		/// <returns>
		/// A <see cref="List{T}"/> of <see cref="CellUpdateItem"/> with one entry per cell in the supplied address. The collection reflects the values currently stored in the workbook prior to the command being executed.
		/// </returns>
		private static List<CellUpdateItem> GetOldValueCollections(string cellAddress, IWorksheet worksheet)
		{
			// Empty input returns null, though Execute only calls this with an address containing
			// a colon.
			if (string.IsNullOrEmpty(cellAddress))
			{
				return null;
			}

			int[] indexes = SpreadsheetUtils.GetRangeIndexes(cellAddress);
			int startRow = indexes[0];
			int startColumn = indexes[1];
			int endRow = indexes[2];
			int endColumn = indexes[3];

			List<CellUpdateItem> cellUpdates = new List<CellUpdateItem>();
			// Cells are listed row by row, left to right, each with its Value2 and number format.
			// For example, A1:B2 yields A1, B1, A2, B2.
			for (int row = startRow; row <= endRow; row++)
			{
				for (int column = startColumn; column <= endColumn; column++)
				{
					string address = SpreadsheetUtils.GetCellAddress(row, column);
					IRange cell = worksheet.Range[row, column];
					cellUpdates.Add(new CellUpdateItem {
						CellAddress = address,
						Value = cell.Value2,
						NumberFormat = cell.NumberFormat
					});
				}
			}
			return cellUpdates;
		}
	}
}
