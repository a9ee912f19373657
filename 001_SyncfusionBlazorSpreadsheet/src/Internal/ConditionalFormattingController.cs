/*
 * Adds and clears conditional formatting on the active XlsIO worksheet and keeps a dictionary of
 * rules, keyed by RuleId, that mirrors what the workbook holds. Each public action runs the same
 * gate: feature flags, a range and protection check, TriggerActionBegin and, when adding, the
 * cancellable ConditionalFormatting event. Only then does it push an undo command, update the
 * cache, change XlsIO, refresh the content and call TriggerActionComplete. The undo command is
 * built before anything changes so it captures the state as it was. The internal cache and XlsIO
 * helpers let those commands reverse or re-apply work without repeating the gate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Syncfusion.XlsIO;
using Syncfusion.XlsIO.Implementation;
using Syncfusion.XlsIO.Implementation.Collections;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// Controller for managing Conditional Formatting operations in the Spreadsheet control.
    /// Handles rule storage, CRUD operations, and interaction with XlsIO.
    /// </summary>
    internal class ConditionalFormattingController
    {
        /// <summary>
        /// Reference to the spreadsheet instance.
        /// </summary>
        private SfSpreadsheet _spreadsheet;

        /// <summary>
        /// Runtime dictionary storing CF rules. Key is RuleId (GUID).
        /// </summary>
        private Dictionary<string, ConditionalFormatRule> _ruleCache;

        /// <summary>
        /// Initializes a new instance of the ConditionalFormattingController class.
        /// </summary>
        /// <param name="spreadsheet">The spreadsheet instance.</param>
        internal ConditionalFormattingController(SfSpreadsheet spreadsheet)
        {
            // A null spreadsheet fails at construction, so later methods dereference _spreadsheet
            // without checks until Dispose clears it.
            _spreadsheet = spreadsheet ?? throw new ArgumentNullException(nameof(spreadsheet));
            // The cache starts empty and stays empty until LoadConditionalFormats or an add fills
            // it; it is not read from the workbook at this point.
            _ruleCache = new Dictionary<string, ConditionalFormatRule>();
        }

        /// <summary>
        /// Adds a conditional format rule to the specified range.
        /// </summary>
        /// <param name="rule">The conditional format rule to add.</param>
        /// <param name="range">The range to apply the format to.</param>
        /// <returns>A task representing the operation.</returns>
        internal async Task AddConditionalFormatAsync(ConditionalFormatRule rule, string range)
        {
            // Either disabled flag, a null rule or an empty range makes the call a silent no-op,
            // with no event, history or telemetry.
            if (!_spreadsheet.AllowConditionalFormat || !_spreadsheet.AllowCellFormatting || rule == null || string.IsNullOrEmpty(range))
            {
                return;
            }

            // Every later step targets whichever worksheet is active at this moment, so the rule
            // is stored under that sheet's name.
            IWorksheet worksheet = _spreadsheet.ExcelLibrary.GetActiveWorksheet();

            // Validate range and protection
            if (!ValidateRule(range, worksheet))
            {
                return;
            }

            // Set range and worksheet on rule for XlsIO storage
            // Extract the first range for both command creation and rule storage
            string firstRange = ExtractFirstRange(range);
            // The caller's rule object is changed here, before the begin trigger and the event, so
            // it keeps the narrowed Range and sheet name even if the action is then cancelled. For
            // a range such as "A1:B2,D4" only "A1:B2" is stored and applied.
            rule.Range = firstRange;
            rule.WorksheetName = worksheet.Name;

            // Begin trigger action
            if (!_spreadsheet.TriggerActionBegin("ConditionalFormat"))
            {
                return;
            }

            // Trigger event
            if (_spreadsheet.ConditionalFormatting.HasDelegate)
            {
                // The event reports the narrowed first range, not the full range string the caller
                // passed.
                ConditionalFormattingEventArgs ConditionalFormatArgs = new()
                {
                    ConditionalFormatType = rule.ConditionalFormatType,
                    Range = rule.Range,
                    Cancel = false
                };
                await _spreadsheet.ConditionalFormatting.InvokeAsync(ConditionalFormatArgs).ConfigureAwait(false);
                if (ConditionalFormatArgs.Cancel)
                {
                    // A handler that sets Cancel stops the action after TriggerActionBegin has
                    // run, and TriggerActionComplete is not called on this path.
                    return;
                }
            }

            // The transaction is opened and the command pushed before the cache and XlsIO change,
            // so the command is built from the state before the add. It receives both the first
            // range and the full range string.
            _spreadsheet.HistoryManagerModule.BeginTransaction("Add Conditional Format");
            // Create command before applying rule
            ConditionalFormattingCommand command = new(_spreadsheet, rule, firstRange, range, _spreadsheet.ActiveSheet, _spreadsheet.GetActiveSheet().ActiveCell, _spreadsheet.VirtualScrollController.ScrollTop, _spreadsheet.VirtualScrollController.ScrollLeft);
            // The command also records the active sheet, active cell and scroll offsets, so undo
            // can return the view to where the user was.
            _spreadsheet.HistoryManagerModule.Push(command);

            // Store rule in cache
            _ruleCache[rule.RuleId] = rule;

            // Apply rule using mapper
            ApplyRuleToXlsIO(worksheet, rule);

            // Log telemetry
            SpreadsheetTelemetry.LogTelemetry(_spreadsheet, true, "Conditional Formatting");

            // Refresh UI
            _spreadsheet.EventAggregator.Notify("ContentRefresh", null);
            _spreadsheet.TriggerActionComplete("ConditionalFormat");
        }

        /// <summary>
        /// Clears conditional formats from the specified range.
        /// </summary>
        /// <param name="range">The range to clear formats from.</param>
        /// <returns>A task representing the operation.</returns>
        internal async Task ClearConditionalFormatsAsync(string range)
        {
            // Unlike the add path, no null or empty check on range happens here; an empty range is
            // rejected inside ValidateRule.
            if (!_spreadsheet.AllowConditionalFormat || !_spreadsheet.AllowCellFormatting)
            {
                return;
            }

            IWorksheet worksheet = _spreadsheet.ExcelLibrary.GetActiveWorksheet();

            // Validate range and protection
            if (!ValidateRule(range, worksheet))
            {
                // Invalid ranges and protected sheets end the call before TriggerActionBegin, so
                // no begin or complete notification is raised for them.
                return;
            }

            if (!_spreadsheet.TriggerActionBegin("ConditionalFormat"))
            {
                return;
            }
            // The command receives the whole live cache and the full range, as selection and as
            // range to clear, before anything is removed, so it can work out which rules of every
            // listed range to put back on undo.
            _spreadsheet.HistoryManagerModule.BeginTransaction("Clear Conditional Format");
            // Create command before clearing CF
            ConditionalFormattingCommand command = new(_spreadsheet, _ruleCache, range, _spreadsheet.ActiveSheet,
                _spreadsheet.GetActiveSheet().ActiveCell, _spreadsheet.VirtualScrollController.ScrollTop, _spreadsheet.VirtualScrollController.ScrollLeft, range);
            _spreadsheet.HistoryManagerModule.Push(command);

            foreach (string part in SfSpreadsheet.NormalizeMultipleRanges(range).Replace(",", " ", StringComparison.Ordinal).Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                // Remove rules from cache for this range
                RemoveRulesForRange(worksheet, part);

                // Clear conditional formats from XlsIO
                worksheet.Range[part].ConditionalFormats.Remove();
            }

            // Log telemetry
            SpreadsheetTelemetry.LogTelemetry(_spreadsheet, true, "Conditional Formatting");

            // Refresh UI
            _spreadsheet.EventAggregator.Notify("ContentRefresh", null);
            _spreadsheet.TriggerActionComplete("ConditionalFormat");
        }

        /// <summary>
        /// Clears all conditional formats from the worksheet.
        /// </summary>
        /// <returns>A task representing the operation.</returns>
        internal async Task ClearAllConditionalFormatsAsync()
        {
            // Clearing everything takes no range, so only protection is checked, through
            // ValidateProtection rather than ValidateRule.
            if (!_spreadsheet.AllowConditionalFormat || !_spreadsheet.AllowCellFormatting)
            {
                return;
            }

            IWorksheet worksheet = _spreadsheet.ExcelLibrary.GetActiveWorksheet();

            // Validate protection
            if (!ValidateProtection(worksheet))
            {
                return;
            }

            if (!_spreadsheet.TriggerActionBegin("ConditionalFormat"))
            {
                return;
            }

            // Create command BEFORE clearing to capture affected ranges.
            _spreadsheet.HistoryManagerModule.BeginTransaction("Clear All Conditional Formats");
            // The current selection stands in as the command's range and the first range is null,
            // which separates a clear-all from a range clear when the command is replayed.
            ConditionalFormattingCommand command = new(_spreadsheet, _ruleCache, _spreadsheet.GetActiveSheet().SelectedRange, _spreadsheet.ActiveSheet,
                _spreadsheet.GetActiveSheet().ActiveCell, _spreadsheet.VirtualScrollController.ScrollTop, _spreadsheet.VirtualScrollController.ScrollLeft, null);
            _spreadsheet.HistoryManagerModule.Push(command);

            // Remove all rules for this worksheet
            RemoveAllRulesForWorksheet(worksheet);

            // Clear all conditional formats using UsedRange
            if (worksheet != null)
            {
                // Clearing through UsedRange reaches only cells inside the sheet's used area, and
                // the null check guards only this XlsIO call.
                worksheet.UsedRange.Clear(ExcelClearOptions.ClearConditionalFormats);
            }

            // Formats applied to cells outside the used area are cleared by their own addresses.
            if (worksheet is WorksheetImpl worksheetImpl && worksheetImpl.ConditionalFormats != null)
            {
                List<string> addresses = new();
                foreach (ConditionalFormats cfCollection in worksheetImpl.ConditionalFormats)
                {
                    addresses.Add(cfCollection.Address);
                }

                foreach (string address in addresses)
                {
                    RemoveRuleFromXlsIOInternal(address);
                }
            }

            // Log telemetry
            SpreadsheetTelemetry.LogTelemetry(_spreadsheet, true, "Conditional Formatting");

            // Refresh UI
            _spreadsheet.EventAggregator.Notify("ContentRefresh", null);
            _spreadsheet.TriggerActionComplete("ConditionalFormat");
        }

        /// <summary>
        /// Gets the rule cache.
        /// </summary>
        /// <returns>The rule cache dictionary.</returns>
        internal Dictionary<string, ConditionalFormatRule> GetRuleCache()
        {
            // The live dictionary is returned, not a copy, so callers that change it change the
            // controller's state directly.
            return _ruleCache;
        }

        /// <summary>
        /// Loads conditional formats from XlsIO into the local cache.
        /// </summary>
        internal void LoadConditionalFormats()
        {
            // The whole cache is emptied before loading, so rules cached for a previously active
            // sheet are dropped, not merged.
            _ruleCache.Clear();
            IWorksheet worksheet = _spreadsheet.ExcelLibrary.GetActiveWorksheet();
            LoadFormatsFromWorksheet(worksheet);
        }

        /// <summary>
        /// Loads conditional formats from a specified worksheet into the local cache.
        /// </summary>
        /// <param name="worksheet">XlsIO worksheet to load formats from.</param>
        private void LoadFormatsFromWorksheet(IWorksheet? worksheet)
        {
            // Loading needs the concrete WorksheetImpl to reach its ConditionalFormats collection;
            // any other IWorksheet implementation loads nothing.
            if (worksheet is not WorksheetImpl worksheetImpl || worksheetImpl.ConditionalFormats == null)
            {
                return;
            }

            if (worksheetImpl.ConditionalFormats.Count == 0)
            {
                return;
            }

            // Get worksheet name once for all rules
            string worksheetName = worksheet.Name;

            // Extract rules using mapper and add to cache
            // Each ConditionalFormats represents a format range with multiple rules

            foreach (ConditionalFormats cfCollection in worksheetImpl.ConditionalFormats)
            {
                // Extract and normalize the range from Address (handles absolute/relative references)
                string firstRange = ExtractFirstRange(cfCollection.Address);

                // Each ConditionalFormats collection contains multiple rules for the same range
                foreach (IConditionalFormat xlsioCF in cfCollection)
                {
                    // The mapper may return null for a format it cannot convert, and rules without
                    // a RuleId are skipped because the id is the cache key; a repeated id keeps
                    // the last rule read.
                    ConditionalFormatRule? rule = ConditionalFormattingXlsIOMapper.ConvertXlsIOToRule(xlsioCF, firstRange, worksheetName);
                    if (rule != null && !string.IsNullOrEmpty(rule.RuleId))
                    {
                        rule.XlsIOFormat = xlsioCF;
                        _ruleCache[rule.RuleId] = rule;
                    }
                }
            }
        }

        /// <summary>
        /// Adds a rule to the cache directly (used by re-apply operations).
        /// Validates that the rule belongs to the active worksheet.
        /// </summary>
        /// <param name="rule">The rule to add to cache.</param>
        internal void AddRuleToCache(ConditionalFormatRule rule)
        {
            // Rules without an id cannot be keyed and are ignored without any error.
            if (rule == null || string.IsNullOrEmpty(rule.RuleId))
            {
                return;
            }

            // Validate that the rule belongs to the currently active worksheet
            IWorksheet worksheet = _spreadsheet.ExcelLibrary.GetActiveWorksheet();
            // A rule recorded on another sheet is not cached while a different sheet is active,
            // and a null active worksheet rejects every rule.
            if (worksheet == null || rule.WorksheetName != worksheet.Name)
            {
                return;
            }

            _ruleCache[rule.RuleId] = rule;
        }

        /// <summary>
        /// Removes a rule from the cache directly (used by undo operations).
        /// </summary>
        /// <param name="ruleId">The ID of the rule to remove from cache.</param>
        internal void RemoveRuleFromCache(string ruleId)
        {
            if (!string.IsNullOrEmpty(ruleId))
            {
                // Removing an id that is not present is a no-op for Dictionary.Remove, so undo may
                // call this freely.
                _ruleCache.Remove(ruleId);
            }
        }

        /// <summary>
        /// Removes from a range the condition a rule last wrote or was read from, found by identity
        /// wherever it now sits in the range's collection; nothing when it is no longer there.
        /// </summary>
        /// <param name="range">The XlsIO range that holds the rule's condition.</param>
        /// <param name="rule">The rule whose condition is removed.</param>
        internal static void RemoveRuleFromXlsIO(IRange range, ConditionalFormatRule rule)
        {
            IConditionalFormats formats = range.ConditionalFormats;
            int index = formats.ToList().IndexOf(rule.XlsIOFormat);
            if (index >= 0)
            {
                formats.RemoveAt(index);
            }
        }

        /// <summary>
        /// Applies a rule to XlsIO format (used by re-apply operations).
        /// </summary>
        /// <param name="range">The range to apply the format to.</param>
        /// <param name="rule">The conditional format rule.</param>
        internal void ApplyRuleToXlsIOPublic(string range, ConditionalFormatRule rule)
        {
            // This path skips the feature flags, protection, events and history that the public
            // add path applies, because history replay calls it directly.
            if (rule == null)
            {
                return;
            }

            IWorksheet worksheet = _spreadsheet.ExcelLibrary.GetActiveWorksheet();

            // Set range on rule for XlsIO storage
            rule.Range = range;

            ApplyRuleToXlsIO(worksheet, rule);
        }

        /// <summary>
        /// Removes a rule from XlsIO format by range (used by undo operations).
        /// </summary>
        /// <param name="range">The range to remove the format from.</param>
        internal void RemoveRuleFromXlsIOInternal(string range)
        {
            if (string.IsNullOrEmpty(range))
            {
                return;
            }

            IWorksheet worksheet = _spreadsheet.ExcelLibrary.GetActiveWorksheet();

            if (worksheet == null)
            {
                return;
            }

            // Commas become spaces and empty pieces are dropped, so "A1:B2, D4" gives "A1:B2" and
            // "D4", and each piece is cleared separately.
            string[] parts = range.Replace(",", " ", StringComparison.Ordinal).Split(' ', StringSplitOptions.RemoveEmptyEntries);

            foreach (string part in parts)
            {
                IRange xlsioRange = worksheet.Range[part];
                if (xlsioRange != null)
                {
                    // All formats on each piece are removed, not only the rule being undone, and
                    // the cache is left untouched; callers must update it themselves.
                    xlsioRange.ConditionalFormats.Remove();
                }
            }
        }

        /// <summary>
        /// Captures CF rules that overlap with the target range.
        /// </summary>
        /// <param name="worksheet">The worksheet for range parsing.</param>
        /// <param name="targetRange">The range to check for overlapping CF rules.</param>
        /// <returns>Dictionary of RuleId to ConditionalFormatRule for rules that overlap.</returns>
        internal Dictionary<string, ConditionalFormatRule> CaptureCFRulesForRange(IWorksheet worksheet, string targetRange)
        {
            Dictionary<string, ConditionalFormatRule> capturedRules = new();

            // An empty target or an empty cache returns a new empty dictionary, never null, so
            // callers can iterate the result without a check.
            if (string.IsNullOrEmpty(targetRange) || _ruleCache.Count == 0)
            {
                return capturedRules;
            }
            IRange? range = worksheet.Range[targetRange];
            if (range == null)
            {
                return capturedRules;
            }

            // Check each rule for intersection with target range
            foreach (KeyValuePair<string, ConditionalFormatRule> rule in _ruleCache)
            {
                ConditionalFormatRule cfRule = rule.Value;
                IRange? cfRange = worksheet.Range[cfRule.Range];
                if (cfRange == null)
                {
                    continue;
                }
                // Check if CF range intersects with target range using XlsIO API
                if (RangeIntersects(worksheet, cfRule.Range, targetRange))
                {
                    // The captured dictionary holds the same rule objects as the cache, not
                    // copies.
                    capturedRules[rule.Key] = cfRule;
                }
            }

            return capturedRules;
        }

        /// <summary>
        /// Restores CF rules from a captured dictionary.
        /// </summary>
        /// <param name="rulesToRestore">Dictionary of CF rules to restore.</param>
        internal void RestoreCFRules(Dictionary<string, ConditionalFormatRule> rulesToRestore)
        {
            foreach (KeyValuePair<string, ConditionalFormatRule> ruleEntry in rulesToRestore)
            {
                // Cache insertion is skipped for rules recorded on another sheet, while the XlsIO
                // step below runs for every entry on the active worksheet.
                AddRuleToCache(ruleEntry.Value);
                ApplyRuleToXlsIOPublic(ruleEntry.Value.Range, ruleEntry.Value);
            }
        }

        /// <summary>
        /// Validates a conditional format rule.
        /// </summary>
        /// <param name="range">The range.</param>
        /// <param name="worksheet">The worksheet.</param>
        /// <returns>True if valid, false otherwise.</returns>
        private bool ValidateRule(string range, IWorksheet worksheet)
        {
            // Protection is checked before range syntax, so on a blocked protected sheet a
            // malformed range is never parsed.
            if (string.IsNullOrEmpty(range) || !ValidateProtection(worksheet))
            {
                return false;
            }
            return NamedRangeValidator.IsValidMultiRange(range);
        }

        /// <summary>
        /// Validates worksheet protection.
        /// </summary>
        /// <param name="worksheet">The worksheet.</param>
        /// <returns>True if allowed, false otherwise.</returns>
        private bool ValidateProtection(IWorksheet worksheet)
        {
            // A null worksheet passes this check; a password-protected sheet is blocked unless its
            // protection settings allow cell formatting.
            if (worksheet is not null && worksheet.IsPasswordProtected && !SpreadsheetProtectionDialog.GetProtectedSettings(_spreadsheet).FormatCells)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Extracts the first range from a multiple range string.
        /// </summary>
        /// <param name="range">The range string.</param>
        /// <returns>The first range.</returns>
        internal static string ExtractFirstRange(string range)
        {
            if (string.IsNullOrEmpty(range))
            {
                // Null or empty input comes back unchanged, so callers that pass null receive
                // null.
                return range;
            }

            string normalized = SfSpreadsheet.NormalizeMultipleRanges(range);
            // Split by comma or space and take the first element
            string[] parts = normalized.Replace(",", " ", StringComparison.Ordinal).Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // If normalization yields "A1:B2,C3:D4", the split gives "A1:B2" and "C3:D4" and
            // "A1:B2" is returned; the normalized string is the fallback only when nothing remains
            // after splitting.
            return parts.Length > 0 ? parts[0] : normalized;
        }

        /// <summary>
        /// Removes the rule for a range from the cache.
        /// </summary>
        /// <param name="worksheet">The worksheet.</param>
        /// <param name="range">The range.</param>
        private void RemoveRulesForRange(IWorksheet worksheet, string range)
        {
            if (string.IsNullOrEmpty(range))
            {
                return;
            }
            // Only rules stored under this sheet name are candidates, so rules from other
            // worksheets are never removed here.
            string worksheetName = worksheet.Name;
            // Find rules that overlap with the range
            List<string> rulesToRemove = [];
            foreach (KeyValuePair<string, ConditionalFormatRule> ruleEntry in _ruleCache)
            {
                // Only check rules from the same worksheet
                if (ruleEntry.Value.WorksheetName != worksheetName)
                {
                    continue;
                }

                if (RangeIntersects(worksheet, ruleEntry.Value.Range, range))
                {
                    // Ids are collected first and removed afterwards because removing from a
                    // Dictionary while enumerating it throws.
                    rulesToRemove.Add(ruleEntry.Key);
                }
            }

            // Remove the identified rules
            foreach (string ruleId in rulesToRemove)
            {
                _ruleCache.Remove(ruleId);
            }
        }

        /// <summary>
        /// Removes all rules for a worksheet from the cache.
        /// </summary>
        /// <param name="worksheet">The worksheet.</param>
        private void RemoveAllRulesForWorksheet(IWorksheet worksheet)
        {
            string worksheetName = worksheet.Name;
            // ToList fixes the matching keys before the loop below removes them, for the same
            // enumeration reason.
            List<string> rulesToRemove = _ruleCache.Where(ruleEntry => ruleEntry.Value.WorksheetName == worksheetName)
                                                   .Select(ruleEntry => ruleEntry.Key)
                                                   .ToList();

            foreach (string ruleId in rulesToRemove)
            {
                _ruleCache.Remove(ruleId);
            }
        }

        /// <summary>
        /// Checks if two ranges intersect using proper A1 notation parsing.
        /// </summary>
        /// <param name="worksheet">The worksheet for range parsing.</param>
        /// <param name="range1">The first range.</param>
        /// <param name="range2">The second range.</param>
        /// <returns>True if ranges intersect, false otherwise.</returns>
        internal static bool RangeIntersects(IWorksheet worksheet, string range1, string range2)
        {
            // An empty range on either side counts as no overlap rather than an error.
            if (string.IsNullOrEmpty(range1) || string.IsNullOrEmpty(range2))
            {
                return false;
            }

            // Use XlsIO to parse ranges properly
            IRange? xlsioRange1 = worksheet.Range[range1];
            IRange? xlsioRange2 = worksheet.Range[range2];

            // A range that XlsIO returns as null counts as no overlap.
            if (xlsioRange1 == null || xlsioRange2 == null)
            {
                return false;
            }

            // Ranges overlap when their row spans and column spans both overlap. A1:B3 against
            // B3:C5 gives 3>=3, 5>=1, 2>=2 and 3>=1, so true; A1:A2 against B1 fails because
            // column 1 is less than 2. Only each range's bounding rows and columns are compared.
            return (xlsioRange1.LastRow >= xlsioRange2.Row &&
                    xlsioRange2.LastRow >= xlsioRange1.Row &&
                    xlsioRange1.LastColumn >= xlsioRange2.Column &&
                    xlsioRange2.LastColumn >= xlsioRange1.Column);
        }

        /// <summary>
        /// Applies a rule to XlsIO format.
        /// </summary>
        /// <param name="worksheet">The worksheet.</param>
        /// <param name="rule">The rule.</param>
        private static void ApplyRuleToXlsIO(IWorksheet worksheet, ConditionalFormatRule rule)
        {
            if (rule == null)
            {
                return;
            }

            // The rule's Range must already be set, because it decides where the mapper writes the
            // definition. The rule keeps the condition written, which undoing its add removes.
            IRange? range = worksheet.Range[rule.Range];
            if (range is not null)
            {
                rule.XlsIOFormat = ConditionalFormattingXlsIOMapper.MapDefinitionToXlsIO(range, rule);
            }
        }

        /// <summary>
        /// Disposes the controller and releases all resources.
        /// </summary>
        internal void Dispose()
        {
            // After Dispose both fields are null, so any later call on this controller throws
            // NullReferenceException.
            _spreadsheet = null!;
            _ruleCache?.Clear();
            _ruleCache = null!;
        }
    }
}
