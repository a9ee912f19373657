/*
 * Records and replays conditional formatting changes on one sheet for undo and redo. An Add
 * command keeps the added rule and its range. A Clear or ClearAll command snapshots, when it is
 * built, the active worksheet's rules it is about to remove: all of them, or only those touching
 * the cleared range. Execute switches to the recorded sheet, pushes an inverse copy of itself onto
 * the opposite history stack, and then removes or re-applies rules in both the controller's cache
 * and the XlsIO worksheet. It ends by requesting a content refresh and putting back the recorded
 * scroll position, selection and active cell.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// Represents a history command for Conditional Formatting operations (Add, Clear, ClearAll).
    /// Supports Undo/Redo by snapshot-swap: each Execute pushes an inverse command to the opposite
    /// stack and applies the reverse operation.
    /// </summary>
    internal class ConditionalFormattingCommand : HistoryCommandBase
    {
        #region Properties

        /// <inheritdoc/>
        public override string Description
        {
            get
            {
                // Any value outside the three known operation types falls back to the generic
                // label instead of throwing.
                return OperationType switch
                {
                    ConditionalFormattingOperationType.Add      => "Add Conditional Format",
                    ConditionalFormattingOperationType.Clear    => "Clear Conditional Format",
                    ConditionalFormattingOperationType.ClearAll => "Clear All Conditional Formats",
                    _ => "Conditional Format Change"
                };
            }
        }

        /// <summary>
        /// Gets or sets the type of conditional formatting operation performed.
        /// </summary>
        internal ConditionalFormattingOperationType OperationType { get; set; }

        /// <summary>
        /// Gets or sets the rule that was added (used for Undo of Add operation).
        /// </summary>
        internal ConditionalFormatRule AddRule { get; set; }

        /// <summary>
        /// Gets or sets the range for which the rule was added.
        /// </summary>
        internal string AddRange { get; set; }

        /// <summary>
        /// Gets or sets the range that was cleared (used for Undo of Clear operation).
        /// </summary>
        internal string ClearedRange { get; set; }

        /// <summary>
        /// Gets or sets the dictionary of rules that were cleared, keyed by RuleId (used for Undo of Clear/ClearAll).
        /// </summary>
        internal Dictionary<string, ConditionalFormatRule> ClearedRulesSnapshot { get; set; } = new();

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new, empty instance of <see cref="ConditionalFormattingCommand"/>.
        /// </summary>
        internal ConditionalFormattingCommand()
        {
        }

        /// <summary>
        /// Initializes a new instance for the Add operation.
        /// </summary>
        /// <param name="sfSpreadsheet">The spreadsheet control instance.</param>
        /// <param name="rule">The rule that was added (used for Undo).</param>
        /// <param name="range">The range the rule was applied to.</param>
        /// <param name="selectedRange">The selected range at time of operation (for history restore).</param>
        /// <param name="sheetIndex">The sheet index.</param>
        /// <param name="activeCell">The active cell at time of operation.</param>
        /// <param name="scrollTop">The vertical scroll position.</param>
        /// <param name="scrollLeft">The horizontal scroll position.</param>
        internal ConditionalFormattingCommand(
            SfSpreadsheet sfSpreadsheet,
            ConditionalFormatRule rule,
            string range,
            string selectedRange,
            int sheetIndex,
            string activeCell,
            double scrollTop,
            double scrollLeft)
        {
            // Nothing is applied here; the rule and range are only stored, and Execute later
            // decides from its mode whether to remove or re-add them.
            this.OperationType = ConditionalFormattingOperationType.Add;
            this.SfSpreadsheet = sfSpreadsheet;
            this.AddRule = rule;
            this.AddRange = range;
            this.SelectedRange = selectedRange;
            this.SheetIndex = sheetIndex;
            this.ActiveCell = activeCell;
            this.ScrollTop = scrollTop;
            this.ScrollLeft = scrollLeft;
        }

        /// <summary>
        /// Initializes a new instance for the Clear or ClearAll operation.
        /// Snapshots all existing rules before clearing so they can be restored on Undo.
        /// </summary>
        /// <param name="sfSpreadsheet">The spreadsheet control instance.</param>
        /// <param name="currentRuleCache">
        /// The full cache of all current conditional format rules for the sheet.
        /// </param>
        /// <param name="selectedRange">The selected range at time of operation.</param>
        /// <param name="sheetIndex">The sheet index.</param>
        /// <param name="activeCell">The active cell at time of operation.</param>
        /// <param name="scrollTop">The vertical scroll position.</param>
        /// <param name="scrollLeft">The horizontal scroll position.</param>
        /// <param name="rangeToClear">
        /// The specific range being cleared. Null or empty for ClearAll.
        /// </param>
        internal ConditionalFormattingCommand(
            SfSpreadsheet sfSpreadsheet,
            Dictionary<string, ConditionalFormatRule> currentRuleCache,
            string selectedRange,
            int sheetIndex,
            string activeCell,
            double scrollTop,
            double scrollLeft,
            string rangeToClear = null)
        {
            // Unlike the Add constructor, this one reads live state: the snapshot is taken from
            // the passed cache now, so it must run before the rules are actually cleared, or the
            // snapshot will hold nothing to restore.
            this.SfSpreadsheet = sfSpreadsheet;
            this.SelectedRange = selectedRange;
            this.SheetIndex = sheetIndex;
            this.ActiveCell = activeCell;
            this.ScrollTop = scrollTop;
            this.ScrollLeft = scrollLeft;

            // The worksheet found here is used for both the name filter and the range-intersection
            // test in the Clear case.
            var worksheet = this.SfSpreadsheet.ExcelLibrary.GetActiveWorksheet();
            string currentWorksheetName = worksheet?.Name ?? "";

            // A null or empty range selects ClearAll; for example "A1:C5" selects Clear and
            // snapshots only the rules on this sheet whose range meets A1:C5.
            if (string.IsNullOrEmpty(rangeToClear))
            {
                this.OperationType = ConditionalFormattingOperationType.ClearAll;
                SnapshotRulesForWorksheet(currentRuleCache, currentWorksheetName);
            }
            else
            {
                this.OperationType = ConditionalFormattingOperationType.Clear;
                this.ClearedRange = rangeToClear;
                SnapshotRulesForRange(currentRuleCache, worksheet, rangeToClear, currentWorksheetName);
            }
        }

        #endregion

        #region Public/Internal Methods

        /// <inheritdoc/>
        public override void Execute(CommandMode mode)
        {
            // The sheet is made active first because every later lookup, including the worksheet
            // and its XlsIO ranges, goes through the active worksheet, so the change lands on the
            // sheet where it was recorded.
            this.SfSpreadsheet.ActiveSheet = this.SheetIndex;

            var cfController = GetController();
            var activeWorksheet = this.SfSpreadsheet.ExcelLibrary.GetActiveWorksheet();

            // The inverse is built before anything changes, and throwing here for an unknown type
            // leaves both stacks untouched. For Add the inverse is an identical Add command, and
            // for Clear it carries a copy of the same snapshot, because the mode passed to
            // Execute, not the command, decides the direction.
            var inverseCommand = CreateInverseCommand(cfController, activeWorksheet);
            // Undo sends the inverse to the redo stack; any other mode sends it to the undo stack,
            // so the entry lands where it will be replayed from next.
            if (mode == CommandMode.ExecuteUndo)
            {
                this.SfSpreadsheet.HistoryManagerModule.RedoStack.Push(inverseCommand);
            }
            else
            {
                this.SfSpreadsheet.HistoryManagerModule.UndoStack.Push(inverseCommand);
            }

            switch (this.OperationType)
            {
                case ConditionalFormattingOperationType.Add:
                    ExecuteAddOperation(cfController, mode);
                    break;
                case ConditionalFormattingOperationType.Clear:
                case ConditionalFormattingOperationType.ClearAll:
                    ExecuteClearOperation(cfController, activeWorksheet, mode);
                    break;
            }

            // The refresh comes after both the cache and the workbook are updated, so rendering
            // sees the final rule set. The recorded viewport and selection are put back after
            // that.
            this.SfSpreadsheet.EventAggregator.Notify("ContentRefresh", null);
            this.SfSpreadsheet.HistoryManagerModule.UpdateSheetProperties(this.ScrollTop, this.ScrollLeft, this.SelectedRange, this.ActiveCell);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Executes the Add operation: Undo removes the rule; Redo re-applies it.
        /// </summary>
        /// <param name="cfController">The conditional formatting controller.</param>
        /// <param name="mode">The execution mode.</param>
        private void ExecuteAddOperation(ConditionalFormattingController cfController, CommandMode mode)
        {
            // Undo of an Add removes the rule by its RuleId and the stored range; any other mode
            // adds it back to both the cache and the worksheet.
            if (mode == CommandMode.ExecuteUndo)
            {
                RemoveRuleFromCacheAndXlsIO(cfController, this.AddRule.RuleId, this.AddRange);
            }
            else
            {
                AddRuleToCacheAndXlsIO(cfController, this.AddRule, this.AddRange);
            }
        }

        /// <summary>
        /// Executes the Clear or ClearAll operation.
        /// Undo re-applies all previously snapshotted rules. Redo clears them again.
        /// </summary>
        /// <param name="cfController">The conditional formatting controller.</param>
        /// <param name="worksheet">The active worksheet.</param>
        /// <param name="mode">The execution mode.</param>
        private void ExecuteClearOperation(ConditionalFormattingController cfController, Syncfusion.XlsIO.IWorksheet worksheet, CommandMode mode)
        {
            // Undo of a clear re-adds each snapshotted rule at the range stored on the rule
            // itself, not at ClearedRange. An empty snapshot therefore restores nothing.
            if (mode == CommandMode.ExecuteUndo)
            {
                /* Restore all previously snapshotted rules */
                foreach (var kvp in this.ClearedRulesSnapshot)
                {
                    AddRuleToCacheAndXlsIO(cfController, kvp.Value, kvp.Value.Range);
                }
            }
            else
            {
                /* Redo: clear again */
                foreach (var kvp in this.ClearedRulesSnapshot)
                {
                    cfController.RemoveRuleFromCache(kvp.Key);
                    // For Clear with a range, redo removes formats at ClearedRange, and it does so
                    // once for each snapshotted rule. For ClearAll it removes formats at each
                    // rule's own range.
                    if (this.OperationType == ConditionalFormattingOperationType.Clear && !string.IsNullOrEmpty(ClearedRange))
                    {
                        cfController.RemoveRuleFromXlsIOInternal(ClearedRange);
                    }
                    else
                    {
                        cfController.RemoveRuleFromXlsIOInternal(kvp.Value.Range);
                    }
                }
            }
        }

        /// <summary>
        /// Creates the inverse history command to push to the opposite stack.
        /// </summary>
        private ConditionalFormattingCommand CreateInverseCommand(ConditionalFormattingController cfController, Syncfusion.XlsIO.IWorksheet activeWorksheet)
        {
            // The inverse keeps the same operation type; only the mode handed to its Execute
            // reverses the effect.
            switch (this.OperationType)
            {
                case ConditionalFormattingOperationType.Add:
                    return new ConditionalFormattingCommand(
                        this.SfSpreadsheet, 
                        this.AddRule, 
                        this.AddRange, 
                        this.SelectedRange, 
                        this.SheetIndex, 
                        this.ActiveCell, 
                        this.ScrollTop, 
                        this.ScrollLeft);
                    
                case ConditionalFormattingOperationType.Clear:
                case ConditionalFormattingOperationType.ClearAll:
                    return CreateClearInverseCommand(this.OperationType);
                    
                default:
                    throw new InvalidOperationException($"Unknown operation type: {this.OperationType}");
            }
        }

        private ConditionalFormattingCommand CreateClearInverseCommand(ConditionalFormattingOperationType operationType)
        {
            // The snapshot dictionary is copied, so each command in the undo/redo chain owns its
            // own dictionary, while the rule objects inside are shared between them.
            return new ConditionalFormattingCommand
            {
                SfSpreadsheet = this.SfSpreadsheet,
                OperationType = operationType,
                ClearedRulesSnapshot = new Dictionary<string, ConditionalFormatRule>(this.ClearedRulesSnapshot),
                ClearedRange = this.ClearedRange,
                SelectedRange = this.SelectedRange,
                SheetIndex = this.SheetIndex,
                ActiveCell = this.ActiveCell,
                ScrollTop = this.ScrollTop,
                ScrollLeft = this.ScrollLeft
            };
        }

        /// <summary>
        /// Snapshots all rules in the cache that intersect the given range.
        /// Called in the Clear constructor to capture state before clearing.
        /// </summary>
        /// <param name="ruleCache">The full rule cache.</param>
        /// <param name="worksheet">The active worksheet used for the intersection test.</param>
        /// <param name="rangeToClear">The range being cleared.</param>
        /// <param name="currentWorksheetName">The name of the current worksheet.</param>
        private void SnapshotRulesForRange(
            Dictionary<string, ConditionalFormatRule> ruleCache,
            Syncfusion.XlsIO.IWorksheet worksheet,
            string rangeToClear,
            string currentWorksheetName)
        {
            // A null cache or an empty range leaves the snapshot empty, so a later undo has
            // nothing to restore.
            if (string.IsNullOrEmpty(rangeToClear) || ruleCache == null)
            {
                return;
            }

            /* Capture all keys for the current worksheet whose rule range intersects with cleared range */
            string[] ranges = rangeToClear.Replace(",", " ", StringComparison.Ordinal).Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // rangeToClear may list several areas separated by commas or spaces. For example
            // "A1:B2, D4" becomes "A1:B2  D4" and splits into ["A1:B2", "D4"], with the empty
            // entry between the two spaces dropped.
            foreach (var rule in ruleCache.Values)
            {
                // Only rules of the active worksheet are considered, matched by worksheet name.
                if (rule.WorksheetName != currentWorksheetName)
                {
                    continue;
                }

                // A rule is kept if its range meets any one of the listed areas; RangeIntersects
                // decides overlap against the active worksheet.
                if (ranges.Any(singleRange => ConditionalFormattingController.RangeIntersects(worksheet, rule.Range, singleRange)))
                {
                    // Keying by RuleId stores a rule only once, even when it meets several of the
                    // listed areas.
                    this.ClearedRulesSnapshot[rule.RuleId] = rule;
                }
            }
        }

        /// <summary>
        /// Snapshots all rules in the cache that belong to the given worksheet.
        /// Called in the ClearAll constructor to capture state before clearing.
        /// </summary>
        private void SnapshotRulesForWorksheet(
            Dictionary<string, ConditionalFormatRule> ruleCache,
            string worksheetName)
        {
            // With a null cache the snapshot stays empty; otherwise every rule of the named
            // worksheet is kept, whatever its range.
            if (ruleCache == null)
            {
                return;
            }

            foreach (var rule in ruleCache.Values)
            {
                if (rule.WorksheetName == worksheetName)
                {
                    this.ClearedRulesSnapshot[rule.RuleId] = rule;
                }
            }
        }

        /// <summary>
        /// The cache is updated first, then the XlsIO worksheet. The range argument, not
        /// rule.Range, decides where the format is written: AddRange on redo of an Add, and the
        /// rule's own range on undo of a clear.
        /// </summary>
        private static void AddRuleToCacheAndXlsIO(ConditionalFormattingController cfController, ConditionalFormatRule rule, string range)
        {
            cfController.AddRuleToCache(rule);
            cfController.ApplyRuleToXlsIOPublic(range, rule);
        }

        private void RemoveRuleFromCacheAndXlsIO(
            ConditionalFormattingController cfController,
            string ruleId,
            string range)
        {
            // Without a rule id or a range there is nothing to locate, so neither the cache nor
            // the worksheet is touched.
            if (string.IsNullOrEmpty(ruleId) || string.IsNullOrEmpty(range))
            {
                return;
            }

            /* Remove from cache first */
            cfController.RemoveRuleFromCache(ruleId);

            /* Remove from XLSIO */
            var xlsIorange = this.SfSpreadsheet.ExcelLibrary.GetActiveWorksheet().Range[range];
            if (xlsIorange != null)
            {
                // The worksheet side is removed by identity: the condition this Add last wrote,
                // wherever it now sits in the range's collection, since restores after a clear may
                // have written the range's formats in another order. When that condition is no
                // longer there, nothing is removed.
                ConditionalFormattingController.RemoveRuleFromXlsIO(xlsIorange, this.AddRule);
            }
        }

        /// <summary>
        /// Gets the <see cref="ConditionalFormattingController"/> for this spreadsheet control.
        /// </summary>
        private ConditionalFormattingController GetController()
        {
            // The controller is looked up on the spreadsheet each time Execute runs rather than
            // being kept in the command.
            return this.SfSpreadsheet.ConditionalFormattingController;
        }

        #endregion
    }
}
