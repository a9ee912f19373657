/*
 * Applies a saved set of cell states, row heights, merged areas and conditional formatting rules
 * to the active worksheet, and pushes a command that puts back what was there before. Execute
 * drives the whole flow. It unmerges overlapping merged areas and sets row heights. For each cell
 * it captures the current state, clears links and writes the target state. It then re-merges the
 * stored regions, swaps the conditional rules, turns calculation back on and raises one cell save
 * event per cell. Every capture feeds the new inverse command, so undo and redo alternate by
 * pushing onto the opposite stack. Charts, view settings and the footer aggregate are refreshed
 * last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syncfusion.XlsIO;
using Syncfusion.XlsIO.Implementation;
using Syncfusion.XlsIO.Implementation.Collections;
using Syncfusion.XlsIORenderer;
using XlsHorizontalAlignment = Syncfusion.XlsIO.ExcelHAlign;
using XlsVerticalAlignment = Syncfusion.XlsIO.ExcelVAlign;
using XlsLinkType = Syncfusion.XlsIO.ExcelHyperLinkType;
using Syncfusion.XlsIO.Interfaces;
using Syncfusion.XlsIO.Parser.Biff_Records;
using StyleColor = Syncfusion.Drawing.Color;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
	/// <summary>
	/// Represents a command that applies multiple cell states and captures inverse states for undo/redo.
	/// </summary>
	internal class BulkCellStateCommand : HistoryCommandBase
	{
		/// <summary>
		/// Captures the normalized target range represented by the command.
		/// </summary>
		internal string TargetRange { get; set; } = string.Empty;

		/// <summary>
		/// Gets or sets the cell states keyed by cell address.
		/// </summary>
		internal Dictionary<string, CellStyleAndContent> CellStates { get; set; }

		/// <summary>
		/// Gets or sets the previous row heights keyed by row index.
		/// </summary>
		internal Dictionary<int, double> ModifiedRowHeights { get; set; }

		/// <summary>
		/// Gets or sets the data range of autofill.
		/// </summary>
		private string _autofilldataRange { get; set; }

		/// <summary>
		/// Captures merged region definitions within the target range.
		/// </summary>
		internal List<MergeRegionState> MergedRegions { get; set; } = new List<MergeRegionState>();

		/// <summary>
		/// Captures CF rules that overlap the target range before deletion, keyed by original range string.
		/// </summary>
		internal Dictionary<string, ConditionalFormatRule> ClearedCFRules { get; set; } = new Dictionary<string, ConditionalFormatRule>();

		/// <summary>
		/// Initializes a new instance of the <see cref="BulkCellStateCommand"/> class.
		/// </summary>
		/// <param name="spreadsheet">The owning spreadsheet instance.</param>
		/// <param name="cellStates">Cell states to apply.</param>
		/// <param name="modifiedRowHeights">Row heights to apply.</param>
		/// <param name="sheetIndex">Target sheet index.</param>
		/// <param name="selectedRange">Selected range after execution.</param>
		/// <param name="activeCell">Active cell address.</param>
		/// <param name="scrollTop">Scroll top offset.</param>
		/// <param name="scrollLeft">Scroll left offset.</param>
		/// <param name="autofillSelectedRange">The data range of autofill.</param>
		internal BulkCellStateCommand(SfSpreadsheet spreadsheet, Dictionary<string, CellStyleAndContent> cellStates, Dictionary<int, double> modifiedRowHeights, int sheetIndex, string selectedRange, string activeCell, double scrollTop, double scrollLeft, string autofillSelectedRange = null)
		{
			SfSpreadsheet = spreadsheet;
			CellStates = cellStates;
			ModifiedRowHeights = modifiedRowHeights;
			SheetIndex = sheetIndex;
			// Nulls become empty strings, so the inverse command and later string checks always
			// get a non-null selection and active cell.
			SelectedRange = selectedRange ?? string.Empty;
			ActiveCell = activeCell ?? string.Empty;
			ScrollTop = scrollTop;
			ScrollLeft = scrollLeft;
			_autofilldataRange = autofillSelectedRange;
		}

		/// <summary>
		/// Gets a human readable description of the command.
		/// </summary>
		public override string Description
		{
			get { return "Bulk cell state command"; }
		}

		/// <summary>
		/// Executes or reverts the command depending on the supplied mode.
		/// </summary>
		/// <param name="mode">Execution mode.</param>
		public override void Execute(CommandMode mode)
		{
			// The sheet is switched first because every later worksheet access goes through the
			// active worksheet.
			SfSpreadsheet.ActiveSheet = SheetIndex;
			var worksheet = SfSpreadsheet.ExcelLibrary.GetActiveWorksheet();
			// Calculation stays off while many cells change and is turned back on only after
			// cells, merges and rules are all written.
			worksheet.DisableSheetCalculations();
			// An undo records its reverse on the redo stack, and any other mode records it on the
			// undo stack, so each run moves one step across.
			Stack<HistoryCommandBase> commandStack = mode == CommandMode.Undo
				? SfSpreadsheet.HistoryManagerModule.RedoStack
				: SfSpreadsheet.HistoryManagerModule.UndoStack;

			var inverseCellStates = new Dictionary<string, CellStyleAndContent>();
			var inverseRowHeights = new Dictionary<int, double>();
			var cellSaveEvents = new List<(string Address, object OldValue)>();

			// Capture merged regions for undo before the delete/restore operation
			List<MergeRegionState> inverseRegions = null;
			// Merged areas overlapping the target are recorded and then unmerged, so the cell
			// writes below reach every cell. The recorded list becomes the inverse command's
			// MergedRegions. With an empty TargetRange, inverseRegions stays null, and the next
			// run skips re-merging through its null check.
			if (!string.IsNullOrEmpty(TargetRange))
			{
				inverseRegions = GetMergedRegions(worksheet, TargetRange);
				UnmergeRange(worksheet, TargetRange);
			}

			// Heights are set before cell states. AdjustRowHeightIfNeeded may then refit rows for
			// each written cell unless RequestType is "Delete".
			ApplyRowHeights(worksheet, inverseRowHeights);
			ApplyCellStates(worksheet, inverseCellStates, cellSaveEvents);

			// Restore merged regions (for redo: re-merge after data deletion)
			if (MergedRegions != null && MergedRegions.Count > 0)
			{
				RestoreMergedRegions(worksheet, MergedRegions);
			}

			// Capture CF rules in the target range for undo before deleting them, from the cache
			// and as the condition each last wrote, so the range ends with this command's rules
			// alone and a restore never writes a rule twice.
			Dictionary<string, ConditionalFormatRule> inverseCFRules = CaptureCFRulesInTargetRange(worksheet);
			foreach (ConditionalFormatRule rule in inverseCFRules.Values)
			{
				SfSpreadsheet.ConditionalFormattingController.RemoveRuleFromCache(rule.RuleId);
				ConditionalFormattingController.RemoveRuleFromXlsIO(worksheet.Range[rule.Range], rule);
			}

			// Restore CF rules that were cleared during delete
			if (ClearedCFRules.Count > 0)
			{
				RestoreCFRules(worksheet, ClearedCFRules);
			}

			// Calculation is re-enabled before the save events, so those events read values with
			// calculation back on.
			SpreadsheetUtils.EnableCalculations(worksheet);
			TriggerCellSaveEvents(worksheet, cellSaveEvents, mode);

			// The inverse reuses this command's selection, scroll and autofill range, so view
			// settings match in both directions; only states, heights, merges and rules are
			// swapped.
			var inverse = new BulkCellStateCommand(SfSpreadsheet, inverseCellStates, inverseRowHeights, worksheet.Index, SelectedRange, ActiveCell, ScrollTop, ScrollLeft, _autofilldataRange);
			inverse.TargetRange = TargetRange;
			inverse.MergedRegions = inverseRegions;
			inverse.ClearedCFRules = inverseCFRules;
			commandStack.Push(inverse);
			string updateDataRange = SelectedRange;
			// For an autofill, undo selects the autofill data range while redo keeps
			// SelectedRange.
			if (_autofilldataRange != null)
			{
				updateDataRange = mode == CommandMode.Undo ? _autofilldataRange : SelectedRange;
			}

			if (SfSpreadsheet.ChartController.GetAllCharts().Count > 0)
			{
				// TargetRange is preferred over SelectedRange. Indexes are start row, start
				// column, end row, end column, so the counts are end minus start plus one. For
				// example, indexes {1,1,4,3} refresh 4 rows and 3 columns.
				int[] rearrangedRange = SpreadsheetUtils.GetRangeIndexes(SpreadsheetUtils.RearrangingSelectedRange(!string.IsNullOrEmpty(TargetRange) ? TargetRange : SelectedRange));
				SfSpreadsheet.ChartController.RefreshChartAsync(worksheet.Index, rearrangedRange[0], rearrangedRange[1], ChartSeriesChange.CellValueChanged, rearrangedRange[2] - rearrangedRange[0] + 1, rearrangedRange[3] - rearrangedRange[1] + 1);
			}

			SfSpreadsheet.HistoryManagerModule.UpdateSheetProperties(ScrollTop, ScrollLeft, updateDataRange, ActiveCell);

			// Notify aggregate update
			if (SfSpreadsheet.ShowAggregate)
			{
				SfSpreadsheet.EventAggregator.Notify("UpdateFooterAggregate", SelectedRange);
			}
		}

		/// <summary>
		/// Each cell's state is captured before anything is written, so the inverse dictionary
		/// holds the exact pre-run state under the same addresses. Links are cleared before writing
		/// because ApplyStateToCell adds a link rather than replacing one.
		/// </summary>
		private void ApplyCellStates(IWorksheet worksheet, Dictionary<string, CellStyleAndContent> inverseCellStates, List<(string Address, object OldValue)> cellSaveEvents)
		{
			var cells = worksheet.Range;
			foreach (var kvp in CellStates)
			{
				string address = kvp.Key;
				CellStyleAndContent target = kvp.Value;
				IRange cell = cells[address];
				CellStyleAndContent inverseState = CaptureInverseState(cell);
				inverseCellStates[address] = inverseState;
				object oldValue = cell.Value2;
				ClearHyperlinks(cell);
				ApplyStateToCell(cell, target, worksheet);
				AdjustRowHeightIfNeeded(cell, worksheet);
				cellSaveEvents.Add((address, oldValue));
			}
		}

		/// <summary>
		/// Only the first link of a cell is recorded. The fill is kept as a color and also as
		/// ColorIndex plus XfIndex, so a no-fill cell can be reset by format index. Formula is null
		/// when empty, which is how ApplyStateToCell tells formula cells apart.
		/// </summary>
		private static CellStyleAndContent CaptureInverseState(IRange cell)
		{
			IStyle style = cell.CellStyle;
			IFont font = style.Font;

			var state = new CellStyleAndContent
			{
				Value = cell.Value2,
				Formula = string.IsNullOrEmpty(cell.Formula) ? null : cell.Formula,
				Format = cell.NumberFormat,
				Background = style.Color,
				FontColor = font.Color,
				NoFill = style.ColorIndex == ExcelKnownColors.None,
				ColorIndex = style.ColorIndex,
				XfIndex = (cell as RangeImpl).ExtendedFormatIndex,
				FontName = font.FontName,
				FontSize = font.Size,
				Bold = font.Bold,
				Italic = font.Italic,
				Underline = font.Underline,
				Strikethrough = font.Strikethrough,
				HorizontalAlignment = style.HorizontalAlignment,
				VerticalAlignment = style.VerticalAlignment,
				WrapText = style.WrapText,
				HasHyperlinks = cell.Hyperlinks.Count > 0,
				Validation = DataValidationController.GetValidationRuleForCell(cell)
			};
			if (state.HasHyperlinks)
			{
				IHyperLink hyperlink = cell.Hyperlinks[0];
				state.LinkType = hyperlink.Type;
				state.HyperlinkAddress = hyperlink.Address;
				state.TextToDisplay = hyperlink.TextToDisplay;
			}
			return state;
		}

		private static void ClearHyperlinks(IRange cell)
		{
			// Repeatedly removes index 0 until the collection is empty.
			while (cell.Hyperlinks.Count > 0)
			{
				cell.Hyperlinks.RemoveAt(0);
			}
		}

		private void ApplyStateToCell(IRange cell, CellStyleAndContent state, IWorksheet worksheet)
		{
			IStyle style = cell.CellStyle;
			// For a formula state, the stored value is written first and the formula after it, so
			// the formula is what remains on the cell.
			if (!string.IsNullOrEmpty(state.Formula))
			{
				var index = SpreadsheetUtils.GetCellIndexes(cell.AddressLocal);
				cell.Value2 = state.Value;
				cell.Formula = state.Formula;
			}
			else
			{
				// For a plain state, any existing formula is cleared before the value is set, so
				// the old formula does not stay on the cell.
				if (!string.IsNullOrEmpty(cell.Formula))
				{
					cell.Formula = string.Empty;
				}

				cell.Value2 = state.Value;
			}

			// A null saved format is written as an empty string.
			cell.NumberFormat = state.Format ?? string.Empty;
			// No fill is restored by resetting ColorIndex and putting back the captured extended
			// format index. Otherwise the index and then the exact color are set.
			if (state.NoFill)
			{
				style.ColorIndex = ExcelKnownColors.None;
				(cell as RangeImpl).ExtendedFormatIndex = state.XfIndex;
			}
			else
			{
				style.ColorIndex = state.ColorIndex;
				style.Color = state.Background;
			}

			style.Font.Color = state.FontColor;
			style.Font.FontName = state.FontName;
			style.Font.Size = state.FontSize;
			style.Font.Bold = state.Bold;
			style.Font.Italic = state.Italic;
			style.Font.Underline = state.Underline;
			style.Font.Strikethrough = state.Strikethrough;
			style.HorizontalAlignment = state.HorizontalAlignment;
			style.VerticalAlignment = state.VerticalAlignment;
			style.WrapText = state.WrapText;
			// Validation is written back for every cell using the rule captured by
			// CaptureInverseState.
			this.SfSpreadsheet.DataValidationController.RestoreValidationState(worksheet, cell.AddressLocal, state.Validation);
			if (state.HasHyperlinks)
			{
				IHyperLink hyperlink = worksheet.HyperLinks.Add(cell);
				hyperlink.Type = state.LinkType;
				hyperlink.Address = state.HyperlinkAddress;
				hyperlink.TextToDisplay = state.TextToDisplay;
			}
		}

		private void AdjustRowHeightIfNeeded(IRange cell, IWorksheet worksheet)
		{
			Sheet sheet = SfSpreadsheet.GetActiveSheet();
			// Rows are fitted to content per written cell except during a "Delete" request, so a
			// delete keeps the heights ApplyRowHeights set.
			if (SfSpreadsheet.RequestType != "Delete")
			{
				SpreadsheetUtils.FitRowHeight(cell.AddressLocal, worksheet, sheet);
			}
		}

		/// <summary>
		/// Keys are row numbers passed straight to the pixel height calls, while the row storage
		/// lookup uses row - 1. The previous height is recorded for every row, but the new height
		/// is set only on rows with storage that are not hidden.
		/// </summary>
		private void ApplyRowHeights(IWorksheet worksheet, Dictionary<int, double> inverseRows)
		{
			foreach (var entry in ModifiedRowHeights)
			{
				int row = entry.Key;
				double target = entry.Value;
				inverseRows[row] = worksheet.GetRowHeightInPixels(row);
				RowStorage rowFill = WorksheetHelper.GetOrCreateRow(worksheet as IInternalWorksheet, row - 1, false);
				if (rowFill != null && !rowFill.IsHidden)
				{
					worksheet.SetRowHeightInPixels(row, target);
				}
			}
		}

		/// <summary>
		/// Runs after all cells are written, so each event reports the final Value2 and display
		/// text. The address is qualified with the sheet name, and any mode other than Undo is
		/// reported as "Redo".
		/// </summary>
		private void TriggerCellSaveEvents(IWorksheet worksheet, List<(string Address, object OldValue)> cellSaveEvents, CommandMode mode)
		{
			foreach (var entry in cellSaveEvents)
			{
				var cell = worksheet.Range[entry.Address];
				SfSpreadsheet.TriggerCellSaveEvent(worksheet.Name + "!" + entry.Address, entry.OldValue, cell.Value2, cell.DisplayText ?? string.Empty, mode == CommandMode.Undo ? "Undo" : "Redo");
			}
		}

		/// <summary>
		/// Overlapping areas are collected first and unmerged afterwards, so MergedCells is not
		/// walked while it changes. An area overlaps unless it lies wholly left, right, above or
		/// below the target. For example, merged C1:D2 against A1:B5 is skipped because its first
		/// column 3 is past the target's last column 2.
		/// </summary>
		private static void UnmergeRange(IWorksheet worksheet, string normalizedRange)
		{
			var mergedRanges = worksheet.MergedCells;
			if (mergedRanges == null || mergedRanges.Length == 0) return;
			IRange targetRange = worksheet.Range[normalizedRange];
			List<string> addresses = new List<string>();
			for (int i = 0; i < mergedRanges.Length; i++)
			{
				IRange merged = mergedRanges[i];
				if (merged.LastColumn < targetRange.Column || merged.Column > targetRange.LastColumn) continue;
				if (merged.LastRow < targetRange.Row || merged.Row > targetRange.LastRow) continue;
				addresses.Add(merged.AddressLocal);
			}

			for (int i = 0; i < addresses.Count; i++)
			{
				worksheet.Range[addresses[i]].UnMerge();
			}
		}

		/// <summary>
		/// Each region's address starts with its top-left cell. After merging, that cell's
		/// alignment and value are put back. This runs after the cell states, so it overwrites what
		/// was written to those top-left cells.
		/// </summary>
		private static void RestoreMergedRegions(IWorksheet worksheet, List<MergeRegionState> regions)
		{
			foreach (var region in regions)
			{
				worksheet.Range[region.Address].Merge();
				string firstAddress = region.Address.Split(':')[0];
				IRange topLeftCell = worksheet.Range[firstAddress];
				topLeftCell.CellStyle.HorizontalAlignment = region.HorizontalAlignment;
				// Restore top-left value
				topLeftCell.Value2 = region.TopLeftValue;
			}
		}

		/// <summary>
		/// Uses the same overlap test as UnmergeRange and records only the address, the top-left
		/// value and its horizontal alignment.
		/// </summary>
		private static List<MergeRegionState> GetMergedRegions(IWorksheet worksheet, string normalizedRange)
		{
			List<MergeRegionState> result = new List<MergeRegionState>();
			IRange targetRange = worksheet.Range[normalizedRange];
			var mergedRanges = worksheet.MergedCells;
			if (mergedRanges == null || mergedRanges.Length == 0) return result;
			foreach (var merged in mergedRanges)
			{
				if (merged.LastColumn < targetRange.Column || merged.Column > targetRange.LastColumn) continue;
				if (merged.LastRow < targetRange.Row || merged.Row > targetRange.LastRow) continue;
				IRange topLeftCell = worksheet.Range[merged.Row, merged.Column];
				result.Add(new MergeRegionState
				{
					Address = merged.AddressLocal,
					TopLeftValue = topLeftCell.Value2,
					HorizontalAlignment = topLeftCell.CellStyle.HorizontalAlignment
				});
			}

			return result;
		}

		/// <summary>
		/// Captures CF rules overlapping the target range before deletion, keyed by first matching original range string.
		/// </summary>
		private Dictionary<string, ConditionalFormatRule> CaptureCFRulesInTargetRange(IWorksheet worksheet)
		{
			return this.SfSpreadsheet.ConditionalFormattingController.CaptureCFRulesForRange(worksheet, TargetRange);
		}

		/// <summary>
		/// Restores CF rules that were cleared during a delete operation by re-applying them to the grid.
		/// </summary>
		private void RestoreCFRules(IWorksheet worksheet, Dictionary<string, ConditionalFormatRule> rulesToRestore)
		{
			ConditionalFormattingController cfController = this.SfSpreadsheet.ConditionalFormattingController;
			// Returns without work when there is no controller or no rule to restore.
			if (cfController == null || rulesToRestore.Count == 0)
			{
				return;
			}
			cfController.RestoreCFRules(rulesToRestore);
		}
	}
}
