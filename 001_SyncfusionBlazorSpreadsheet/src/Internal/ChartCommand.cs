/*
 * Records one chart edit on a worksheet and replays it in either direction. The constructor
 * deep-copies the chart's settings and series data through ChartInfoCloner and
 * ChartSeriesDataCloner. It also keeps the prior position and size, the selection and the scroll
 * offsets. Execute switches to the recorded sheet and hands off to a handler chosen by the
 * operation type. Each handler first pushes a new ChartCommand that holds the chart's live state
 * onto the opposite stack (redo when undoing, undo when redoing), then copies the stored values
 * onto the live chart and refreshes it. Because every replay swaps the live and stored states,
 * undo and redo alternate without separate before and after copies; Execute ends by restoring
 * selection and scroll, writing the chart back to the XlsIO worksheet and raising a content change
 * notice.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// Represents a command for chart operations in the spreadsheet, supporting undo and redo functionality.
    /// </summary>
    internal class ChartCommand : HistoryCommandBase
    {
        #region Private Fields
        /// <summary>
        /// Used only by the insert and delete path to remove or reinsert the chart; Execute returns
        /// at once when it is null.
        /// </summary>
        private ChartController _controller;
        private ChartOperationType _operationType;
        /// <summary>
        /// Taken from the chart info's Id and left empty when no chart info is given, and an empty
        /// id makes Execute return before doing anything.
        /// </summary>
        private string _chartId;
        /// <summary>
        /// A private deep copy of the chart settings at record time; each handler reads from it
        /// only the properties its own operation restores.
        /// </summary>
        private ChartInfo _chartInfo; // Stored for restoration
        private ChartSeriesData _seriesData; // Stored for restoration
        /// <summary>
        /// These four values are read only by HandleRearrange, which moves and resizes the live
        /// chart back to them.
        /// </summary>
        private int _priorTop;
        private int _priorLeft;
        private double _priorWidth;
        private double _priorHeight;
        /// <summary>
        /// Picks which axis the axis title and axis visibility handlers restore; only
        /// PrimaryHorizontal and PrimaryVertical, compared without case, have any effect.
        /// </summary>
        private string _axisIdentifier;
        /// <summary>
        /// Names the single gridline setting that ApplyGridline restores; it must match one of its
        /// four case labels exactly.
        /// </summary>
        private string _optionIdentifier;
        #endregion

        #region Public Properties
        /// <inheritdoc/>
        public override string Description => $"Chart {_operationType}";
        #endregion

        #region Constructor
        /// <summary>
        /// Every handler calls this constructor during Execute to build the inverse command,
        /// passing the live chart and its current Top, Left, Width and Height as the prior values.
        /// </summary>
        internal ChartCommand(
            ChartController controller,
            SfSpreadsheet sfSpreadsheet,
            int sheetIndex,
            ChartOperationType operationType,
            ChartInfo chartInfo,
            ChartSeriesData seriesData,
            string axisIdentifier = null,
            string optionIdentifier = null,
            // To capture current state for prior state
            int topOld = 0, int leftOld = 0, double widthOld = 0, double heightOld = 0)
        {
            _controller = controller;
            SfSpreadsheet = sfSpreadsheet;
            SheetIndex = sheetIndex;
            _operationType = operationType;
            _chartId = chartInfo?.Id ?? string.Empty;
            // Cloning keeps this record fixed when the handlers later mutate the live chart object
            // that was passed in, which is the same object the inverse command is built from.
            _chartInfo = chartInfo != null ? ChartInfoCloner.Clone(chartInfo) : null;
            // A null series data argument stays null here; handlers other than insert/delete work
            // on the live series data and never read this copy.
            _seriesData = seriesData != null ? ChartSeriesDataCloner.Clone(seriesData) : null;
            _axisIdentifier = axisIdentifier;
            _optionIdentifier = optionIdentifier;
            _priorTop = topOld;
            _priorLeft = leftOld;
            _priorWidth = widthOld;
            _priorHeight = heightOld;

            // Capture current selection state for restoration
            if (sfSpreadsheet.GetActiveSheet() != null)
            {
                // When a handler builds the inverse command, Execute has already set ActiveSheet
                // to this command's sheet, so the inverse captures that sheet's selection and
                // active cell.
                SelectedRange = sfSpreadsheet.GetActiveSheet().SelectedRange;
                ActiveCell = sfSpreadsheet.GetActiveSheet().ActiveCell;
            }

            // Capture scroll state
            if (sfSpreadsheet.VirtualScrollController != null)
            {
                // Scroll offsets are only captured when the virtual scroll controller exists;
                // otherwise they keep whatever default the base class gives them.
                ScrollTop = sfSpreadsheet.VirtualScrollController.ScrollTop;
                ScrollLeft = sfSpreadsheet.VirtualScrollController.ScrollLeft;
            }
        }
        #endregion

        #region Methods
        /// <inheritdoc/>
        public override void Execute(CommandMode mode)
        {
            // Any missing piece stops the whole replay: no handler runs, no inverse command is
            // pushed and selection is not restored.
            if (SfSpreadsheet == null || _controller == null || string.IsNullOrEmpty(_chartId) || SfSpreadsheet.ChartController == null)
            {
                return;
            }

            // Handlers read and write the chart on the recorded sheet, so the sheet is made active
            // before any of them runs.
            SfSpreadsheet.ActiveSheet = SheetIndex;

            // An operation type without a case runs no handler, but selection restore, the XlsIO
            // write-back and the notification below still happen.
            switch (_operationType)
            {
                // Insert and Delete share one handler, which uses the operation type together with
                // the mode to decide whether to remove or reinsert.
                case ChartOperationType.Insert:
                case ChartOperationType.Delete:
                    HandleInsertOrDelete(mode, _operationType);
                    break;

                case ChartOperationType.UpdateType:
                    HandleUpdateType(mode);
                    break;

                case ChartOperationType.UpdateTheme:
                    HandleUpdateTheme(mode);
                    break;

                case ChartOperationType.UpdateOrientation:
                    HandleUpdateOrientation(mode);
                    break;

                case ChartOperationType.UpdateLegend:
                    HandleUpdateLegend(mode);
                    break;

                // AddElement is replayed the same way as UpdateTitle: only chart title visibility
                // is restored, and the inverse command is recorded as UpdateTitle.
                case ChartOperationType.UpdateTitle:
                case ChartOperationType.AddElement:
                    HandleUpdateTitleVisibility(mode);
                    break;

                case ChartOperationType.SetTitle:
                    HandleSetTitle(mode);
                    break;

                case ChartOperationType.SetAxisTitle:
                    HandleSetAxisTitle(mode);
                    break;

                case ChartOperationType.ToggleAxisVisibility:
                    HandleToggleAxisVisibility(mode);
                    break;

                case ChartOperationType.UpdateDataLabels:
                    HandleUpdateDataLabels(mode);
                    break;

                case ChartOperationType.ToggleGridlines:
                    HandleToggleGridlines(mode);
                    break;

                case ChartOperationType.Rearrange:
                    HandleRearrange(mode);
                    break;
            }

            // Restore selection and scroll position on the appropriate stack
            SfSpreadsheet.HistoryManagerModule.UpdateSheetProperties(ScrollTop, ScrollLeft, SelectedRange ?? string.Empty, ActiveCell ?? string.Empty);

            // XlsIO chart migration: apply the restored ChartInfo to the XlsIO worksheet chart for undo/redo
            ApplyChartInfoToXlsIOForUndoRedo();

            // Raised last so listeners see the chart after both the in-memory update and the XlsIO
            // write-back.
            SfSpreadsheet.EventAggregator.Notify("ContentStateChange", null);
        }

        /// <summary>
        /// Applies the restored ChartInfo to XlsIO chart after undo/redo operation.
        /// This ensures the XlsIO worksheet chart state matches the restored ChartInfo for correct serialization.
        /// </summary>
        private void ApplyChartInfoToXlsIOForUndoRedo()
        {
            // Reads the chart back after the handler has run, so the write-back uses the restored
            // state; nothing is written when the lookup returns null.
            ChartInfo restoredInfo = SfSpreadsheet.ChartController.GetChartInfo(_chartId);
            if (restoredInfo != null)
            {
                SfSpreadsheet.ChartController.ApplyChartInfoToXlsIOChart(restoredInfo);
            }
        }

        /// <summary>
        /// The inverse keeps the same operation type and only the mode flips. For example, undoing
        /// an Insert removes the chart and puts an Insert command holding the chart's live state on
        /// the redo stack; redoing that command reinserts the chart from the stored state.
        /// </summary>
        private void HandleInsertOrDelete(CommandMode mode, ChartOperationType operationType)
        {
            // The live state is read before any removal, so the inverse command can hold the chart
            // as it looked just before this step.
            ChartInfo currentInfo = SfSpreadsheet.ChartController.GetChartInfo(_chartId);
            ChartSeriesData currentData = SfSpreadsheet.ChartController.GetChartData(_chartId);

            // For history, store current state if we're removing (insert), 
            // or store restoration data if we're adding (delete)
            ChartInfo chartInfoForHistory = currentInfo ?? _chartInfo;
            // When the chart exists, its live info and data are recorded; when it is absent, this
            // command's own stored snapshot is passed on so a later replay can still reinsert it.
            ChartSeriesData seriesDataForHistory = currentInfo != null ? currentData : _seriesData;

            // Undo feeds the redo stack and redo feeds the undo stack, which is what lets the two
            // keep alternating.
            System.Collections.Generic.Stack<HistoryCommandBase> targetStack = mode == CommandMode.Undo ?
                SfSpreadsheet.HistoryManagerModule.RedoStack : SfSpreadsheet.HistoryManagerModule.UndoStack;

            // Push the current state to the other stack
            targetStack.Push(new ChartCommand(_controller, SfSpreadsheet, SheetIndex, _operationType, chartInfoForHistory, seriesDataForHistory, null, null,
                chartInfoForHistory.Top, chartInfoForHistory.Left, chartInfoForHistory.Width, chartInfoForHistory.Height));

            if (mode == CommandMode.Undo)
            {
                // Undo: reverse the original operation
                if (operationType == ChartOperationType.Insert)
                {
                    // Waits synchronously for the removal to finish before Execute goes on to
                    // restore selection and write the chart back.
                    _controller.RemoveChartNoHistoryAsync(_chartId).GetAwaiter().GetResult();
                }
                else if (_chartInfo != null)
                {
                    // Undoing a Delete puts the chart back from the stored snapshot; nothing is
                    // inserted when no snapshot was recorded.
                    _controller.ReInsertChartNoHistoryAsync(_chartInfo, _seriesData);
                }
            }
            else
            {
                // Redo: reapply the original operation
                if (operationType == ChartOperationType.Insert)
                {
                    // Redoing an Insert needs the stored snapshot, which is the chart as it was
                    // when the insert was undone.
                    if (_chartInfo != null)
                    {
                        _controller.ReInsertChartNoHistoryAsync(_chartInfo, _seriesData);
                    }
                }
                else
                {
                    // Redoing a Delete removes the chart by id, as the original delete did.
                    _controller.RemoveChartNoHistoryAsync(_chartId).GetAwaiter().GetResult();
                }
            }
        }

        /// <summary>
        /// Restores the chart type and retypes every series to match it. The inverse holds the
        /// current type, so undo and redo swap the two types back and forth.
        /// </summary>
        private void HandleUpdateType(CommandMode mode)
        {
            ChartInfo currentInfo = SfSpreadsheet.ChartController.GetChartInfo(_chartId);
            // Without a live chart there is nothing to restore, so no inverse command is pushed
            // either.
            if (currentInfo == null)
            {
                return;
            }

            ChartSeriesData currentData = SfSpreadsheet.ChartController.GetChartData(_chartId);

            // Push current state to opposite stack for redo/undo
            System.Collections.Generic.Stack<HistoryCommandBase> targetStack = mode == CommandMode.Undo ?
                SfSpreadsheet.HistoryManagerModule.RedoStack : SfSpreadsheet.HistoryManagerModule.UndoStack;

            // The inverse is built before currentInfo is changed; its constructor clones the
            // object, so the assignments below do not reach the pushed record.
            targetStack.Push(new ChartCommand(_controller, SfSpreadsheet, SheetIndex, ChartOperationType.UpdateType, currentInfo, currentData, null, null,
                currentInfo.Top, currentInfo.Left, currentInfo.Width, currentInfo.Height));

            // The chart type alone is not enough: each series carries its own series type, which
            // UpdateSeriesType sets next from the restored chart type.
            currentInfo.Type = _chartInfo.Type;
            UpdateSeriesType(currentData, currentInfo.Type);
            SfSpreadsheet.ChartController.AddOrUpdateChart(currentInfo, currentData);
            // isChartType is true only here; every other handler sends false.
            SfSpreadsheet.EventAggregator.Notify("AddChartUpdate", new { Id = _chartId, isChartType = true });
        }

        /// <summary>
        /// Gives every series the same series type, mapped from the chart type name by
        /// SpreadsheetUtils.MapSeriesType. Null series data or a null series list leaves everything
        /// unchanged.
        /// </summary>
        private static void UpdateSeriesType(ChartSeriesData seriesData, string chartType)
        {
            if (seriesData?.Series == null)
            {
                return;
            }

            // The mapped type is nullable and is assigned to every series as returned.
            Syncfusion.Blazor.Charts.ChartSeriesType? targetSeriesType = SpreadsheetUtils.MapSeriesType(chartType);
            foreach (ChartSeries series in seriesData.Series)
            {
                series.SeriesType = targetSeriesType;
            }
        }

        /// <summary>
        /// Restores only the theme; the series data is passed back unchanged.
        /// </summary>
        private void HandleUpdateTheme(CommandMode mode)
        {
            ChartInfo currentInfo = SfSpreadsheet.ChartController.GetChartInfo(_chartId);

            if (currentInfo == null)
            {
                return;
            }

            ChartSeriesData currentData = SfSpreadsheet.ChartController.GetChartData(_chartId);

            // Push current state to opposite stack for redo/undo
            System.Collections.Generic.Stack<HistoryCommandBase> targetStack = mode == CommandMode.Undo ?
                SfSpreadsheet.HistoryManagerModule.RedoStack : SfSpreadsheet.HistoryManagerModule.UndoStack;

            targetStack.Push(new ChartCommand(_controller, SfSpreadsheet, SheetIndex, ChartOperationType.UpdateTheme, currentInfo, currentData, null, null,
                currentInfo.Top, currentInfo.Left, currentInfo.Width, currentInfo.Height));

            // Only the theme is copied from the snapshot; all other settings keep their live
            // values.
            currentInfo.Theme = _chartInfo.Theme;
            SfSpreadsheet.ChartController.AddOrUpdateChart(currentInfo, currentData);
            SfSpreadsheet.EventAggregator.Notify("AddChartUpdate", new { Id = _chartId, isChartType = false });
        }

        /// <summary>
        /// Restores the orientation flag. The series data is not taken from any snapshot: it is
        /// rebuilt from the cells in the chart's range, so it reflects the current cell values.
        /// </summary>
        private void HandleUpdateOrientation(CommandMode mode)
        {
            ChartInfo currentInfo = SfSpreadsheet.ChartController.GetChartInfo(_chartId);

            if (currentInfo == null)
            {
                return;
            }

            ChartSeriesData currentData = SfSpreadsheet.ChartController.GetChartData(_chartId);

            // Push current state to opposite stack for redo/undo
            System.Collections.Generic.Stack<HistoryCommandBase> targetStack = mode == CommandMode.Undo ?
                SfSpreadsheet.HistoryManagerModule.RedoStack : SfSpreadsheet.HistoryManagerModule.UndoStack;

            targetStack.Push(new ChartCommand(_controller, SfSpreadsheet, SheetIndex, ChartOperationType.UpdateOrientation, currentInfo, currentData, null, null,
                currentInfo.Top, currentInfo.Left, currentInfo.Width, currentInfo.Height));

            // Apply the orientation state
            currentInfo.IsOrientationSwitched = _chartInfo.IsOrientationSwitched;

            // Rebuild series data directly from the active worksheet
            int[] rangeArray = SpreadsheetUtils.GetRangeIndexes(SpreadsheetUtils.RearrangingSelectedRange(currentInfo.Range));
            // The cells are read from the workbook's active sheet.
            Syncfusion.XlsIO.IWorksheet sheet = SfSpreadsheet.WorkBook.ActiveSheet;
            ChartSeriesData seriesData;
            // Pie and Doughnut, matched without case, always use the pie series builder, so the
            // orientation flag has no effect on their data.
            if (currentInfo.Type.Equals("Pie", StringComparison.OrdinalIgnoreCase) || currentInfo.Type.Equals("Doughnut", StringComparison.OrdinalIgnoreCase))
            {
                seriesData = ChartController.GetPieChartSeries(sheet, rangeArray);
            }
            else if (currentInfo.IsOrientationSwitched)
            {
                // Switched orientation builds the series from rows; the axis hints are then filled
                // in on the new series data.
                seriesData = ChartController.GetRowBasedSeries(sheet, rangeArray[0], rangeArray[1], rangeArray[2], rangeArray[3]);
                ChartController.GetChartAxisHints(seriesData, sheet, rangeArray, currentInfo.Type, false);
            }
            else
            {
                // The default orientation uses the standard series builder, followed by the same
                // axis hint step.
                seriesData = ChartController.GetChartSeries(sheet, rangeArray);
                ChartController.GetChartAxisHints(seriesData, sheet, rangeArray, currentInfo.Type, false);
            }

            // Re-apply all info
            SfSpreadsheet.ChartController.AddOrUpdateChart(currentInfo, seriesData);
            SfSpreadsheet.EventAggregator.Notify("AddChartUpdate", new { Id = _chartId, isChartType = false });
        }

        /// <summary>
        /// Restores legend visibility and legend position together, so both are undone as one step.
        /// </summary>
        private void HandleUpdateLegend(CommandMode mode)
        {
            ChartInfo currentInfo = SfSpreadsheet.ChartController.GetChartInfo(_chartId);

            if (currentInfo == null)
            {
                return;
            }

            ChartSeriesData currentData = SfSpreadsheet.ChartController.GetChartData(_chartId);

            // Push current state to opposite stack for redo/undo
            System.Collections.Generic.Stack<HistoryCommandBase> targetStack = mode == CommandMode.Undo ?
                SfSpreadsheet.HistoryManagerModule.RedoStack : SfSpreadsheet.HistoryManagerModule.UndoStack;

            targetStack.Push(new ChartCommand(_controller, SfSpreadsheet, SheetIndex, ChartOperationType.UpdateLegend, currentInfo, currentData, null, null,
                currentInfo.Top, currentInfo.Left, currentInfo.Width, currentInfo.Height));

            currentInfo.LegendVisible = _chartInfo.LegendVisible;
            currentInfo.LegendPosition = _chartInfo.LegendPosition;

            SfSpreadsheet.ChartController.AddOrUpdateChart(currentInfo, currentData);
            SfSpreadsheet.EventAggregator.Notify("AddChartUpdate", new { Id = _chartId, isChartType = false });
        }

        /// <summary>
        /// Restores only whether the title is shown; the title text keeps its live value.
        /// </summary>
        private void HandleUpdateTitleVisibility(CommandMode mode)
        {
            ChartInfo currentInfo = SfSpreadsheet.ChartController.GetChartInfo(_chartId);

            if (currentInfo == null)
            {
                return;
            }

            ChartSeriesData currentData = SfSpreadsheet.ChartController.GetChartData(_chartId);

            // Push current state to opposite stack for redo/undo
            System.Collections.Generic.Stack<HistoryCommandBase> targetStack = mode == CommandMode.Undo ?
                SfSpreadsheet.HistoryManagerModule.RedoStack : SfSpreadsheet.HistoryManagerModule.UndoStack;

            targetStack.Push(new ChartCommand(_controller, SfSpreadsheet, SheetIndex, ChartOperationType.UpdateTitle, currentInfo, currentData, null, null,
                currentInfo.Top, currentInfo.Left, currentInfo.Width, currentInfo.Height));

            currentInfo.ChartTitleVisible = _chartInfo.ChartTitleVisible;
            SfSpreadsheet.ChartController.AddOrUpdateChart(currentInfo, currentData);
            SfSpreadsheet.EventAggregator.Notify("AddChartUpdate", new { Id = _chartId, isChartType = false });
        }

        /// <summary>
        /// Restores the title text and its visibility together. For example, setting a title on a
        /// chart with no shown title is undone by restoring both the old text and the hidden state.
        /// </summary>
        private void HandleSetTitle(CommandMode mode)
        {
            ChartInfo currentInfo = SfSpreadsheet.ChartController.GetChartInfo(_chartId);

            if (currentInfo == null)
            {
                return;
            }

            ChartSeriesData currentData = SfSpreadsheet.ChartController.GetChartData(_chartId);

            // Push current state to opposite stack for redo/undo
            System.Collections.Generic.Stack<HistoryCommandBase> targetStack = mode == CommandMode.Undo ?
                SfSpreadsheet.HistoryManagerModule.RedoStack : SfSpreadsheet.HistoryManagerModule.UndoStack;

            targetStack.Push(new ChartCommand(_controller, SfSpreadsheet, SheetIndex, ChartOperationType.SetTitle, currentInfo, currentData, null, null,
                currentInfo.Top, currentInfo.Left, currentInfo.Width, currentInfo.Height));

            currentInfo.ChartTitle = _chartInfo.ChartTitle;
            currentInfo.ChartTitleVisible = _chartInfo.ChartTitleVisible;

            SfSpreadsheet.ChartController.AddOrUpdateChart(currentInfo, currentData);
            SfSpreadsheet.EventAggregator.Notify("AddChartUpdate", new { Id = _chartId, isChartType = false });
        }

        /// <summary>
        /// Restores the title of one axis, chosen by the axis identifier. The inverse command
        /// carries the same identifier so it touches the same axis.
        /// </summary>
        private void HandleSetAxisTitle(CommandMode mode)
        {
            ChartInfo currentInfo = SfSpreadsheet.ChartController.GetChartInfo(_chartId);

            if (currentInfo == null)
            {
                return;
            }

            ChartSeriesData currentData = SfSpreadsheet.ChartController.GetChartData(_chartId);

            // Push current state to opposite stack for redo/undo
            System.Collections.Generic.Stack<HistoryCommandBase> targetStack = mode == CommandMode.Undo ?
                SfSpreadsheet.HistoryManagerModule.RedoStack : SfSpreadsheet.HistoryManagerModule.UndoStack;

            // The inverse gets an explicit clone taken before ApplyAxisTitle runs, so it keeps the
            // old title, and it gets no series data because this handler always works on the live
            // data.
            targetStack.Push(new ChartCommand(_controller, SfSpreadsheet, SheetIndex, ChartOperationType.SetAxisTitle, ChartInfoCloner.Clone(currentInfo), null, _axisIdentifier, null,
                currentInfo.Top, currentInfo.Left, currentInfo.Width, currentInfo.Height));

            ApplyAxisTitle(currentInfo, _axisIdentifier, _chartInfo);
            SfSpreadsheet.ChartController.AddOrUpdateChart(currentInfo, currentData);
            SfSpreadsheet.EventAggregator.Notify("AddChartUpdate", new { Id = _chartId, isChartType = false });
        }

        /// <summary>
        /// Copies one axis title from the source, chosen by name without case, so PrimaryVertical
        /// and primaryvertical both restore PrimaryVerticalAxisTitle only. An empty name, any other
        /// name or a null source changes nothing.
        /// </summary>
        private static void ApplyAxisTitle(ChartInfo currentInfo, string axis, ChartInfo source)
        {
            if (string.IsNullOrEmpty(axis) || source == null)
            {
                return;
            }

            if (axis.Equals("PrimaryHorizontal", StringComparison.OrdinalIgnoreCase))
            {
                currentInfo.PrimaryHorizontalAxisTitle = source.PrimaryHorizontalAxisTitle;
            }
            else if (axis.Equals("PrimaryVertical", StringComparison.OrdinalIgnoreCase))
            {
                currentInfo.PrimaryVerticalAxisTitle = source.PrimaryVerticalAxisTitle;
            }
        }

        /// <summary>
        /// Follows the same pattern as the axis title handler but restores visibility. The inverse
        /// carries the same axis identifier and a clone taken before the change.
        /// </summary>
        private void HandleToggleAxisVisibility(CommandMode mode)
        {
            ChartInfo currentInfo = SfSpreadsheet.ChartController.GetChartInfo(_chartId);
            if (currentInfo == null)
            {
                return;
            }

            ChartSeriesData currentData = SfSpreadsheet.ChartController.GetChartData(_chartId);

            // Push current state to opposite stack for redo/undo
            System.Collections.Generic.Stack<HistoryCommandBase> targetStack = mode == CommandMode.Undo ?
                SfSpreadsheet.HistoryManagerModule.RedoStack : SfSpreadsheet.HistoryManagerModule.UndoStack;

            targetStack.Push(new ChartCommand(_controller, SfSpreadsheet, SheetIndex, ChartOperationType.ToggleAxisVisibility, ChartInfoCloner.Clone(currentInfo), null, _axisIdentifier, null,
                currentInfo.Top, currentInfo.Left, currentInfo.Width, currentInfo.Height));

            ApplyAxisVisibility(currentInfo, _axisIdentifier, _chartInfo);
            SfSpreadsheet.ChartController.AddOrUpdateChart(currentInfo, currentData);
            SfSpreadsheet.EventAggregator.Notify("AddChartUpdate", new { Id = _chartId, isChartType = false });
        }

        /// <summary>
        /// Copies visibility for the named primary axis only, matched without case. Unknown or
        /// empty names and a null source leave both axes as they are.
        /// </summary>
        private static void ApplyAxisVisibility(ChartInfo currentInfo, string axis, ChartInfo source)
        {
            if (string.IsNullOrEmpty(axis) || source == null)
            {
                return;
            }

            if (axis.Equals("PrimaryHorizontal", StringComparison.OrdinalIgnoreCase))
            {
                currentInfo.PrimaryHorizontalAxisVisible = source.PrimaryHorizontalAxisVisible;
            }
            else if (axis.Equals("PrimaryVertical", StringComparison.OrdinalIgnoreCase))
            {
                currentInfo.PrimaryVerticalAxisVisible = source.PrimaryVerticalAxisVisible;
            }
        }

        /// <summary>
        /// Restores whether data labels are shown and where they sit, as one step.
        /// </summary>
        private void HandleUpdateDataLabels(CommandMode mode)
        {
            ChartInfo currentInfo = this.SfSpreadsheet.ChartController?.GetChartInfo(this._chartId);

            if (currentInfo == null)
            {
                return;
            }

            ChartSeriesData currentData = this.SfSpreadsheet.ChartController?.GetChartData(this._chartId);

            // Push current state to opposite stack for redo/undo
            System.Collections.Generic.Stack<HistoryCommandBase> targetStack = mode == CommandMode.Undo ?
                this.SfSpreadsheet.HistoryManagerModule.RedoStack : this.SfSpreadsheet.HistoryManagerModule.UndoStack;

            targetStack.Push(new ChartCommand(this._controller, this.SfSpreadsheet, this.SheetIndex, ChartOperationType.UpdateDataLabels, currentInfo, currentData, null, null,
                currentInfo.Top, currentInfo.Left, currentInfo.Width, currentInfo.Height));

            // Visibility and position are copied together so an undo cannot leave labels shown at
            // a position from a different state.
            currentInfo.DataLabelsVisible = _chartInfo.DataLabelsVisible;
            currentInfo.DataLabelPosition = _chartInfo.DataLabelPosition;

            this.SfSpreadsheet.ChartController.AddOrUpdateChart(currentInfo, currentData);
            this.SfSpreadsheet.EventAggregator.Notify("AddChartUpdate", new { Id = _chartId, isChartType = false });
        }

        /// <summary>
        /// Restores one gridline flag, chosen by the option identifier. The inverse command carries
        /// the same option, passed in the option slot rather than the axis slot.
        /// </summary>
        private void HandleToggleGridlines(CommandMode mode)
        {
            ChartInfo currentInfo = SfSpreadsheet.ChartController.GetChartInfo(_chartId);

            if (currentInfo == null)
            {
                return;
            }

            ChartSeriesData currentData = SfSpreadsheet.ChartController.GetChartData(_chartId);

            // Push current state to opposite stack for redo/undo
            System.Collections.Generic.Stack<HistoryCommandBase> targetStack = mode == CommandMode.Undo ?
                SfSpreadsheet.HistoryManagerModule.RedoStack : SfSpreadsheet.HistoryManagerModule.UndoStack;

            // The identifier goes in the option slot, so the inverse command's ApplyGridline sees
            // the same gridline name.
            targetStack.Push(new ChartCommand(_controller, SfSpreadsheet, SheetIndex, ChartOperationType.ToggleGridlines, ChartInfoCloner.Clone(currentInfo), null, null, _optionIdentifier,
                currentInfo.Top, currentInfo.Left, currentInfo.Width, currentInfo.Height));

            ApplyGridline(currentInfo, _optionIdentifier, _chartInfo);
            SfSpreadsheet.ChartController.AddOrUpdateChart(currentInfo, currentData);
            SfSpreadsheet.EventAggregator.Notify("AddChartUpdate", new { Id = _chartId, isChartType = false });
        }

        /// <summary>
        /// Copies one gridline flag, matched by exact and case-sensitive name. For example,
        /// GridlinesPrimaryMinorVertical copies only PrimaryMinorVerticalGridlinesVisible; any
        /// other string changes nothing.
        /// </summary>
        private static void ApplyGridline(ChartInfo currentInfo, string option, ChartInfo source)
        {
            if (string.IsNullOrEmpty(option) || source == null)
            {
                return;
            }

            switch (option)
            {
                case "GridlinesPrimaryMajorHorizontal":
                    currentInfo.PrimaryMajorHorizontalGridlinesVisible = source.PrimaryMajorHorizontalGridlinesVisible;
                    break;

                case "GridlinesPrimaryMinorHorizontal":
                    currentInfo.PrimaryMinorHorizontalGridlinesVisible = source.PrimaryMinorHorizontalGridlinesVisible;
                    break;

                case "GridlinesPrimaryMajorVertical":
                    currentInfo.PrimaryMajorVerticalGridlinesVisible = source.PrimaryMajorVerticalGridlinesVisible;
                    break;

                case "GridlinesPrimaryMinorVertical":
                    currentInfo.PrimaryMinorVerticalGridlinesVisible = source.PrimaryMinorVerticalGridlinesVisible;
                    break;
            }
        }

        /// <summary>
        /// Moves and resizes the chart back to this command's prior values and records the current
        /// ones in the inverse. For example, if a chart was dragged from Top 100 to 300, undo sets
        /// Top to 100 and pushes a command whose prior Top is 300; redoing that command sets Top
        /// back to 300.
        /// </summary>
        private void HandleRearrange(CommandMode mode)
        {
            // IMPORTANT: Cloning Current State
            // We need to clone the object specifically so when we restore the "priorState", the variables aren't merged to the memory pointer.
            ChartInfo currentInfo = SfSpreadsheet.ChartController.GetChartInfo(_chartId);
            if (currentInfo == null)
            {
                return;
            }

            ChartSeriesData currentData = SfSpreadsheet.ChartController.GetChartData(_chartId);

            System.Collections.Generic.Stack<HistoryCommandBase> targetStack = mode == CommandMode.Undo ?
                SfSpreadsheet.HistoryManagerModule.RedoStack : SfSpreadsheet.HistoryManagerModule.UndoStack;

            // Clone is critical for Rearrange, otherwise the Redo stack will simply point to data that has already been updated to the latest state.
            ChartInfo stateToStore = ChartInfoCloner.Clone(currentInfo);
            // The current Top, Left, Width and Height become the inverse command's prior values,
            // so replaying the inverse moves the chart back here.
            targetStack.Push(new ChartCommand(_controller, SfSpreadsheet, SheetIndex, ChartOperationType.Rearrange, stateToStore, null, null, null,
                currentInfo.Top, currentInfo.Left, currentInfo.Width, currentInfo.Height));

            // These values come from the prior fields, not from the stored chart info, which still
            // holds the position as it was when the command was recorded.
            currentInfo.Top = _priorTop;
            currentInfo.Left = _priorLeft;
            currentInfo.Width = _priorWidth;
            currentInfo.Height = _priorHeight;

            SfSpreadsheet.ChartController.AddOrUpdateChart(currentInfo, currentData);
            SfSpreadsheet.EventAggregator.Notify("AddChartUpdate", new { Id = _chartId, isChartType = false });
        }
        #endregion
    }

    /// <summary>
    /// Clones ChartInfo objects with data
    /// </summary>
    internal static class ChartInfoCloner
    {
        /// <summary>
        /// Copies the listed chart settings into a new object. Elements is copied into a new list
        /// holding the same items. Properties not listed here are not carried, so no replay
        /// restores them. A null source gives null.
        /// </summary>
        internal static ChartInfo Clone(ChartInfo source)
        {
            if (source == null)
            {
                return null;
            }

            ChartInfo clone = new ChartInfo
            {
                Id = source.Id,
                Type = source.Type,
                Range = source.Range,
                Top = source.Top,
                Left = source.Left,
                Width = source.Width,
                Height = source.Height,
                Theme = source.Theme,
                IsOrientationSwitched = source.IsOrientationSwitched,
                Elements = source.Elements?.ToList(),
                // Axis visibility for AddElement (Axis Titles Horizontal/Vertical, etc.)
                PrimaryHorizontalAxisVisible = source.PrimaryHorizontalAxisVisible,
                PrimaryVerticalAxisVisible = source.PrimaryVerticalAxisVisible,
                // Axis titles
                PrimaryHorizontalAxisTitle = source.PrimaryHorizontalAxisTitle,
                PrimaryVerticalAxisTitle = source.PrimaryVerticalAxisTitle,
                // Legend state
                LegendVisible = source.LegendVisible,
                LegendPosition = source.LegendPosition,
                // Chart title
                ChartTitle = source.ChartTitle,
                ChartTitleVisible = source.ChartTitleVisible,
                // Gridlines
                PrimaryMajorHorizontalGridlinesVisible = source.PrimaryMajorHorizontalGridlinesVisible,
                PrimaryMajorVerticalGridlinesVisible = source.PrimaryMajorVerticalGridlinesVisible,
                PrimaryMinorHorizontalGridlinesVisible = source.PrimaryMinorHorizontalGridlinesVisible,
                PrimaryMinorVerticalGridlinesVisible = source.PrimaryMinorVerticalGridlinesVisible,
                // Data labels
                DataLabelsVisible = source.DataLabelsVisible,
                DataLabelPosition = source.DataLabelPosition
            };
            return clone;
        }
    }
    
    /// <summary>
    /// Provides a cloning mechanism for ChartSeriesData objects for undo/redo purposes
    /// </summary>
    internal static class ChartSeriesDataCloner
    {
        /// <summary>
        /// Deep clones a ChartSeriesData object for history storage
        /// </summary>
        internal static ChartSeriesData Clone(ChartSeriesData source)
        {
            // A null source gives empty category and series lists rather than null.
            if (source == null)
            {
                return new ChartSeriesData { Categories = new List<object>(), Series = new List<ChartSeries>() };
            }

            // Categories become a new list with the same items, each series is cloned through
            // CloneSeries, and the axis titles, ranges, intervals, formats and value types are
            // copied as values.
            ChartSeriesData clone = new ChartSeriesData
            {
                Categories = source.Categories?.ToList(),
                Series = source.Series?.Select(CloneSeries).ToList(),
                XAxisTitle = source.XAxisTitle,
                YAxisTitle = source.YAxisTitle,
                XAxisInterval = source.XAxisInterval,
                YAxisInterval = source.YAxisInterval,
                XAxisValueType = source.XAxisValueType,
                YAxisValueType = source.YAxisValueType,
                XAxisMinimum = source.XAxisMinimum,
                XAxisMaximum = source.XAxisMaximum,
                YAxisMinimum = source.YAxisMinimum,
                YAxisMaximum = source.YAxisMaximum,
                XAxisLabelFormat = source.XAxisLabelFormat,
                YAxisLabelFormat = source.YAxisLabelFormat,
                YAxisIntervalType = source.YAxisIntervalType,
                XAxisIntervalType = source.XAxisIntervalType
            };

            return clone;
        }

        /// <summary>
        /// Copies name and series type and builds a new data list. Each point goes through
        /// CloneDataPoint.
        /// </summary>
        private static ChartSeries CloneSeries(ChartSeries source)
        {
            ChartSeries clone = new ChartSeries
            {
                Name = source.Name,
                Data = source.Data?.Select(CloneDataPoint).ToList(),
                SeriesType = source.SeriesType
            };
            return clone;
        }

        /// <summary>
        /// ChartDataPoint items become new points with the same X value, Y value and display text,
        /// so later edits to live points do not reach the copy.
        /// </summary>
        private static object CloneDataPoint(object datapoints)
        {
            if (datapoints is ChartDataPoint point)
            {
                return new ChartDataPoint
                {
                    XValue = point.XValue,
                    YValue = point.YValue,
                    DisplayText = point.DisplayText
                };
            }

            // Any item that is not a ChartDataPoint is put in the copy as the same object.
            return datapoints;
        }
    }
}
