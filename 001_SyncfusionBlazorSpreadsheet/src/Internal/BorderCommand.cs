/*
 * Records the border edges a border action will touch, or every edge of a range for a plain
 * snapshot, so the worksheet can be put back after the change. Each constructor captures the
 * current borders as it runs, so it must be built before the border is applied. Each capture reads
 * the four edges of every affected cell, plus the matching edge of the neighbour that shares it.
 * When run, a command first pushes a fresh copy of itself onto the opposite history stack, so that
 * copy holds the state being replaced. It then restores its saved edges or reapplies the border,
 * and refreshes the selection and the cell display.
 */
using Syncfusion.Blazor.Spreadsheet.Internal;
using Syncfusion.Drawing;
using Syncfusion.XlsIO;
using System;
using System.Collections.Generic;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// Command class to handle border applications in undo/redo operations.
    /// </summary>
    internal class BorderCommand : HistoryCommandBase
    {
        /// <summary>
        /// Gets the action name of the command.
        /// </summary>
        public override string Description => "Apply Border";

        /// <summary>
        /// Action name, line style and colour are kept only so a redo can reapply the same border
        /// through the range-level border helper.
        /// </summary>
        private readonly string _borderAction;
        private readonly ExcelLineStyle _appliedLineStyle;
        private readonly Color _appliedColor;

        // Whether this command is a state snapshot only (for Redo/Undo restore help)
        private readonly bool _snapshotOnly;

        // cell → saved border state (null edge = not captured)
        private readonly Dictionary<(int Row, int Column), CellBorderState> _borderStates
            = new Dictionary<(int Row, int Column), CellBorderState>();

        /// <summary>
        /// When set, a snapshot restore skips resetting scroll position, selection and active cell,
        /// and only raises the cell refresh.
        /// </summary>
        private bool _isFromAutofill { get; set; }

        /// <summary>
        /// Which side of a cell an edge sits on, used to pick the XlsIO border index and the
        /// neighbour that shares the edge.
        /// </summary>
        private enum BorderEdge { Top, Bottom, Left, Right }

        /// <summary>
        /// Flags derived once from the action name. The Affects flags say which outer sides or
        /// inner grid lines the action changes, and the Specific flags mark single-side actions.
        /// </summary>
        private sealed class BorderAffectFlags
        {
            public bool NoBorder { get; init; }
            public bool AllBorders { get; init; }
            public bool OutsideBorders { get; init; }
            public bool InsideBorders { get; init; }
            public bool HorizontalBorders { get; init; }
            public bool VerticalBorders { get; init; }
            public bool TopSpecific { get; init; }
            public bool BottomSpecific { get; init; }
            public bool LeftSpecific { get; init; }
            public bool RightSpecific { get; init; }
            public bool AffectsTop { get; init; }
            public bool AffectsBottom { get; init; }
            public bool AffectsLeft { get; init; }
            public bool AffectsRight { get; init; }
            public bool AffectsInsideHorizontal { get; init; }
            public bool AffectsInsideVertical { get; init; }
        }

        /// <summary>
        /// One edge's line style and colour as read from XlsIO, copied so later edits to the
        /// worksheet don't change it.
        /// </summary>
        private struct BorderEdgeState
        {
            public ExcelLineStyle LineStyle;
            public Color Color;
        }

        /// <summary>
        /// A nullable edge means that side was never captured, so a restore leaves it as it is
        /// rather than overwriting it.
        /// </summary>
        private class CellBorderState
        {
            public BorderEdgeState? Top { get; set; }
            public BorderEdgeState? Bottom { get; set; }
            public BorderEdgeState? Left { get; set; }
            public BorderEdgeState? Right { get; set; }
        }

        /// <summary>
        /// Builds an undoable border action and captures the edges it will change right away, so it
        /// must run before the border is applied.
        /// </summary>
        internal BorderCommand(
            SfSpreadsheet sfSpreadsheet,
            IRange range,
            string selectedRange,
            int sheetIndex,
            string activeCell,
            double scrollTop,
            double scrollLeft,
            string borderAction,
            ExcelLineStyle lineStyle,
            Color color)
        {
            SfSpreadsheet = sfSpreadsheet ?? throw new ArgumentNullException(nameof(sfSpreadsheet));
            Range = range ?? throw new ArgumentNullException(nameof(range));
            SelectedRange = selectedRange ?? string.Empty;
            SheetIndex = sheetIndex;
            ActiveCell = activeCell ?? string.Empty;
            ScrollTop = scrollTop;
            ScrollLeft = scrollLeft;
            _borderAction = borderAction;
            _appliedLineStyle = lineStyle;
            _appliedColor = color;
            _snapshotOnly = false;

            CaptureBorderStates();
        }

        /// <summary>
        /// Builds a snapshot-only command that captures all four edges of every cell in the range,
        /// whatever the action was.
        /// </summary>
        internal BorderCommand(
            SfSpreadsheet sfSpreadsheet,
            IRange range,
            string selectedRange,
            int sheetIndex,
            string activeCell,
            double scrollTop,
            double scrollLeft,
            bool isFromAutofill)
        {
            SfSpreadsheet = sfSpreadsheet ?? throw new ArgumentNullException(nameof(sfSpreadsheet));
            Range = range ?? throw new ArgumentNullException(nameof(range));
            SelectedRange = selectedRange ?? string.Empty;
            SheetIndex = sheetIndex;
            ActiveCell = activeCell ?? string.Empty;
            ScrollTop = scrollTop;
            ScrollLeft = scrollLeft;
            // The action name is a fixed placeholder here, because snapshot capture and restore
            // never read it.
            _borderAction = "Snapshot";
            _appliedLineStyle = default(ExcelLineStyle);
            _appliedColor = Color.Empty;
            _snapshotOnly = true;
            _isFromAutofill = isFromAutofill;

            CaptureBorderStates();
        }


        /// <summary>
        /// Executes or reverses the border application command.
        /// </summary>
        /// <param name="mode">The execution mode (Redo/Undo).</param>
        public override void Execute(CommandMode mode)
        {
            // Guard only; both values are checked in the constructors, so this returns early only
            // if they are cleared later.
            if (SfSpreadsheet == null || Range == null)
            {
                return;
            }

            // Switches to the recorded sheet first, because the restore and the reapply both write
            // to the active worksheet.
            SfSpreadsheet.ActiveSheet = SheetIndex;

            // Undo pushes onto the redo stack and redo onto the undo stack, so the pushed copy can
            // reverse this step.
            var targetStack = mode == CommandMode.Undo
                ? SfSpreadsheet.HistoryManagerModule.RedoStack
                : SfSpreadsheet.HistoryManagerModule.UndoStack;

            if (_snapshotOnly)
            {
                // The new snapshot captures the borders as they are now, before the restore below,
                // so running it later brings back the current look.
                targetStack.Push(new BorderCommand(
                    SfSpreadsheet, Range, SelectedRange, SheetIndex,
                    ActiveCell, ScrollTop, ScrollLeft, _isFromAutofill));
                RestoreBorderStates();
                if (!_isFromAutofill)
                {
                    SfSpreadsheet.HistoryManagerModule.UpdateSheetProperties(ScrollTop, ScrollLeft, SelectedRange, ActiveCell);
                }
                SfSpreadsheet.EventAggregator?.Notify("CellStateChanged", SelectedRange);
                return;
            }

            // The copy is built before anything changes, so it holds the current edges. After an
            // undo it reapplies the border on redo, and after a redo it restores these edges on
            // the next undo.
            targetStack.Push(new BorderCommand(
                SfSpreadsheet,
                Range,
                SelectedRange,
                SheetIndex,
                ActiveCell,
                ScrollTop,
                ScrollLeft,
                _borderAction,
                _appliedLineStyle,
                _appliedColor));

            // Undo writes back the saved edges, and redo reapplies the action to the whole range
            // instead of replaying saved values.
            if (mode == CommandMode.Undo)
            {
                RestoreBorderStates();
            }
            else
            {
                FontStyleController.ApplyBorderToRange(
                    Range, _borderAction, _appliedLineStyle, _appliedColor,
                    SfSpreadsheet.ExcelLibrary.GetActiveWorksheet());
            }

            // Restores the saved scroll position, selection and active cell, then tells listeners
            // the selected cells changed so they are redrawn.
            SfSpreadsheet.HistoryManagerModule.UpdateSheetProperties(ScrollTop, ScrollLeft, SelectedRange, ActiveCell);
            SfSpreadsheet.EventAggregator?.Notify("CellStateChanged", SelectedRange);
        }

        /// <summary>
        /// Reads the sheet by the stored index rather than the active one. A snapshot takes every
        /// edge, while an action takes only the edges its flags name.
        /// </summary>
        private void CaptureBorderStates()
        {
            if (!TryGetWorksheet(out IWorksheet worksheet))
            {
                return;
            }

            (int startRow, int startCol, int endRow, int endCol) = GetRangeBounds();

            if (_snapshotOnly)
            {
                CaptureSnapshotBorders(startRow, startCol, endRow, endCol, worksheet);
                return;
            }

            var flags = ComputeAffectFlags();
            CaptureActionableBorders(startRow, startCol, endRow, endCol, flags, worksheet);
        }

        /// <summary>
        /// Looks the sheet up by the stored index; the result is false only when that lookup gives
        /// null.
        /// </summary>
        private bool TryGetWorksheet(out IWorksheet worksheet)
        {
            worksheet = SfSpreadsheet.WorkBook.Worksheets[SheetIndex];
            return worksheet != null;
        }

        /// <summary>
        /// Row and column bounds are 1-based and inclusive, as XlsIO gives them; a single cell
        /// gives equal start and end values.
        /// </summary>
        private (int startRow, int startCol, int endRow, int endCol) GetRangeBounds()
        {
            return (Range.Row, Range.Column, Range.LastRow, Range.LastColumn);
        }

        /// <summary>
        /// Tracks every side of every cell with its neighbour, so a snapshot also covers the ring
        /// of cells just outside the range.
        /// </summary>
        private void CaptureSnapshotBorders(int startRow, int startCol, int endRow, int endCol, IWorksheet worksheet)
        {
            for (int r = startRow; r <= endRow; r++)
            {
                for (int c = startCol; c <= endCol; c++)
                {
                    TrackEdgeAndNeighbor(r, c, BorderEdge.Top, worksheet);
                    TrackEdgeAndNeighbor(r, c, BorderEdge.Bottom, worksheet);
                    TrackEdgeAndNeighbor(r, c, BorderEdge.Left, worksheet);
                    TrackEdgeAndNeighbor(r, c, BorderEdge.Right, worksheet);
                }
            }
        }

        /// <summary>
        /// Action names match without regard to case. An unknown name leaves every flag false, so
        /// nothing is captured and an undo changes nothing.
        /// </summary>
        private BorderAffectFlags ComputeAffectFlags()
        {
            // Both names mean clearing borders, which can touch every outer side and inner line.
            var isNoBorder = IsBorderAction("NoBorder", "None");
            var isAll = IsBorderAction("AllBorders");
            var isOutside = IsBorderAction("OutsideBorders");
            var isInside = IsBorderAction("InsideBorders");
            var isHorizontal = IsBorderAction("HorizontalBorders");
            var isVertical = IsBorderAction("VerticalBorders");
            var isTopSpecific = IsBorderAction("TopBorder");
            var isBottomSpecific = IsBorderAction("BottomBorder");
            var isLeftSpecific = IsBorderAction("LeftBorder");
            var isRightSpecific = IsBorderAction("RightBorder");

            return new BorderAffectFlags
            {
                NoBorder = isNoBorder,
                AllBorders = isAll,
                OutsideBorders = isOutside,
                InsideBorders = isInside,
                HorizontalBorders = isHorizontal,
                VerticalBorders = isVertical,
                TopSpecific = isTopSpecific,
                BottomSpecific = isBottomSpecific,
                LeftSpecific = isLeftSpecific,
                RightSpecific = isRightSpecific,
                AffectsTop = isNoBorder || isTopSpecific || isAll || isOutside,
                AffectsBottom = isNoBorder || isBottomSpecific || isAll || isOutside,
                AffectsLeft = isNoBorder || isLeftSpecific || isAll || isOutside,
                AffectsRight = isNoBorder || isRightSpecific || isAll || isOutside,
                AffectsInsideHorizontal = isNoBorder || isInside || isAll || isHorizontal,
                AffectsInsideVertical = isNoBorder || isInside || isAll || isVertical,
            };
        }

        /// <summary>
        /// Walks each cell once and tracks only the edges the action can change, each with its
        /// neighbour. For rows 2–4 and columns 1–3 with OutsideBorders, it takes the tops of row 2,
        /// the bottoms of row 4, the lefts of column 1 and the rights of column 3.
        /// </summary>
        private void CaptureActionableBorders(
            int startRow, int startCol, int endRow, int endCol,
            BorderAffectFlags flags,
            IWorksheet worksheet)
        {
            for (int r = startRow; r <= endRow; r++)
            {
                for (int c = startCol; c <= endCol; c++)
                {
                    // Outer sides are tracked only on the range's first or last row or column, so
                    // the whole outline is taken in one pass.
                    if (flags.AffectsTop && r == startRow)
                    {
                        TrackEdgeAndNeighbor(r, c, BorderEdge.Top, worksheet);
                    }

                    if (flags.AffectsBottom && r == endRow)
                    {
                        TrackEdgeAndNeighbor(r, c, BorderEdge.Bottom, worksheet);
                    }

                    if (flags.AffectsLeft && c == startCol)
                    {
                        TrackEdgeAndNeighbor(r, c, BorderEdge.Left, worksheet);
                    }

                    if (flags.AffectsRight && c == endCol)
                    {
                        TrackEdgeAndNeighbor(r, c, BorderEdge.Right, worksheet);
                    }

                    // An inner horizontal line is the bottom of every row but the last; with its
                    // neighbour, the top of the next row is captured too. For rows 2–4 that is the
                    // bottoms of rows 2 and 3 and the tops of rows 3 and 4.
                    if (flags.AffectsInsideHorizontal && r < endRow)
                    {
                        TrackEdgeAndNeighbor(r, c, BorderEdge.Bottom, worksheet);
                    }

                    // Same rule for inner vertical lines: the right side of every column but the
                    // last, plus the left side of the next column.
                    if (flags.AffectsInsideVertical && c < endCol)
                    {
                        TrackEdgeAndNeighbor(r, c, BorderEdge.Right, worksheet);
                    }

                    // Single-side actions track that side on every cell of the range, not only on
                    // the outer row or column.
                    if (flags.TopSpecific)
                    {
                        TrackEdgeAndNeighbor(r, c, BorderEdge.Top, worksheet);
                    }

                    if (flags.BottomSpecific)
                    {
                        TrackEdgeAndNeighbor(r, c, BorderEdge.Bottom, worksheet);
                    }

                    if (flags.LeftSpecific)
                    {
                        TrackEdgeAndNeighbor(r, c, BorderEdge.Left, worksheet);
                    }

                    if (flags.RightSpecific)
                    {
                        TrackEdgeAndNeighbor(r, c, BorderEdge.Right, worksheet);
                    }
                }
            }
        }

        /// <summary>
        /// Records one edge of one cell unless the cell lies outside the active sheet's row or
        /// column count. Row or column 0, which a neighbour lookup can give at the sheet edge, is
        /// skipped.
        /// </summary>
        private void TrackEdge(int row, int column, BorderEdge edge, IWorksheet worksheet)
        {
            if (row < 1 || column < 1 || row > SfSpreadsheet.GetActiveSheet().RowCount || column > SfSpreadsheet.GetActiveSheet().ColumnCount)
            {
                return;
            }

            (int, int) key = (row, column);
            // A cell entry is created even when the edge is already held, so every tracked cell
            // gets a dictionary entry.
            if (!_borderStates.TryGetValue(key, out CellBorderState? state))
            {
                state = new CellBorderState();
                _borderStates[key] = state;
            }

            var borders = worksheet.Range[row, column].Borders;
            IBorder top = borders[ExcelBordersIndex.EdgeTop];
            IBorder bottom = borders[ExcelBordersIndex.EdgeBottom];
            IBorder left = borders[ExcelBordersIndex.EdgeLeft];
            IBorder right = borders[ExcelBordersIndex.EdgeRight];

            switch (edge)
            {
                case BorderEdge.Top:
                    // Only the first capture of an edge is kept, so an edge reached twice by
                    // overlapping rules or a neighbour lookup is not overwritten.
                    if (state.Top == null)
                    {
                        state.Top = new BorderEdgeState { LineStyle = top.LineStyle, Color = top.ColorRGB };
                    }
                    break;
                case BorderEdge.Bottom:
                    if (state.Bottom == null)
                    {
                        state.Bottom = new BorderEdgeState { LineStyle = bottom.LineStyle, Color = bottom.ColorRGB };
                    }
                    break;
                case BorderEdge.Left:
                    if (state.Left == null)
                    {
                        state.Left = new BorderEdgeState { LineStyle = left.LineStyle, Color = left.ColorRGB };
                    }
                    break;
                case BorderEdge.Right:
                    if (state.Right == null)
                    {
                        state.Right = new BorderEdgeState { LineStyle = right.LineStyle, Color = right.ColorRGB };
                    }
                    break;
            }
        }

        /// <summary>
        /// A shared edge can be drawn from either cell, so both sides are captured. For example,
        /// the top of (3,2) also captures the bottom of (2,2), and the right of (3,2) captures the
        /// left of (3,3).
        /// </summary>
        private void TrackEdgeAndNeighbor(int row, int column, BorderEdge edge, IWorksheet worksheet)
        {
            TrackEdge(row, column, edge, worksheet);

            int neighborRow = row;
            int neighborCol = column;
            BorderEdge neighborEdge;

            switch (edge)
            {
                case BorderEdge.Top:
                    neighborRow = row - 1;
                    neighborCol = column;
                    neighborEdge = BorderEdge.Bottom;
                    break;
                case BorderEdge.Bottom:
                    neighborRow = row + 1;
                    neighborCol = column;
                    neighborEdge = BorderEdge.Top;
                    break;
                case BorderEdge.Left:
                    neighborRow = row;
                    neighborCol = column - 1;
                    neighborEdge = BorderEdge.Right;
                    break;
                default:
                    neighborRow = row;
                    neighborCol = column + 1;
                    neighborEdge = BorderEdge.Left;
                    break;
            }

            // A neighbour off the sheet is dropped by the bounds check in TrackEdge.
            TrackEdge(neighborRow, neighborCol, neighborEdge, worksheet);
        }

        /// <summary>
        /// Writes each captured edge back to the active worksheet, which Execute has set to the
        /// recorded sheet. Edges that were not captured are left as they are.
        /// </summary>
        private void RestoreBorderStates()
        {
            IWorksheet worksheet = SfSpreadsheet.ExcelLibrary.GetActiveWorksheet();
            if (worksheet == null)
            {
                return;
            }

            foreach (var kvp in _borderStates)
            {
                int row = kvp.Key.Row;
                int col = kvp.Key.Column;
                var borders = worksheet.Range[row, col].Borders;
                IBorder top = borders[ExcelBordersIndex.EdgeTop];
                IBorder bottom = borders[ExcelBordersIndex.EdgeBottom];
                IBorder left = borders[ExcelBordersIndex.EdgeLeft];
                IBorder right = borders[ExcelBordersIndex.EdgeRight];

                // Line style is written before colour for each edge, using the values copied when
                // the command was built.
                if (kvp.Value.Top.HasValue)
                {
                    BorderEdgeState s = kvp.Value.Top.Value;
                    top.LineStyle = s.LineStyle;
                    top.ColorRGB = s.Color;
                }

                if (kvp.Value.Bottom.HasValue)
                {
                    BorderEdgeState s = kvp.Value.Bottom.Value;
                    bottom.LineStyle = s.LineStyle;
                    bottom.ColorRGB = s.Color;
                }

                if (kvp.Value.Left.HasValue)
                {
                    BorderEdgeState s = kvp.Value.Left.Value;
                    left.LineStyle = s.LineStyle;
                    left.ColorRGB = s.Color;
                }

                if (kvp.Value.Right.HasValue)
                {
                    BorderEdgeState s = kvp.Value.Right.Value;
                    right.LineStyle = s.LineStyle;
                    right.ColorRGB = s.Color;
                }
            }
        }

        /// <summary>
        /// Returns true when the stored action equals any of the given names, using ordinal
        /// comparison that ignores case.
        /// </summary>
        private bool IsBorderAction(params string[] actions)
        {
            foreach (string action in actions)
            {
                if (_borderAction.Equals(action, System.StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
