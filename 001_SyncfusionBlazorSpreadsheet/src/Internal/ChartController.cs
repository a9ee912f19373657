/*
 * Keeps an in-memory store of spreadsheet charts, each a ChartInfo of settings paired with the
 * ChartSeriesData the Blazor chart draws, and copies every change onto the matching XlsIO chart
 * shape in the active worksheet. Insert, refresh and workbook load share one pipeline: the range
 * string becomes [startRow, startCol, endRow, endCol] indexes, ResolveAxisColumns finds the header
 * row and any category column, a series builder reads cells into ChartDataPoint lists, and
 * GetChartAxisHints classifies number formats to set axis types, bounds and label formats. User
 * edits call PushChartHistory before changing the ChartInfo, so the undo entry holds the old
 * state, and most then finish with PersistChartUpdate. XlsIO shapes are found by a Name equal to
 * the chart Id, except on removal, which matches the shape's data range address. Copy and paste
 * share CopiedChartInfo as a clipboard slot.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Charts;
using Syncfusion.XlsIO;
using Syncfusion.XlsIO.Implementation;
using Syncfusion.XlsIO.Interfaces;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// Manages the charts of the spreadsheet.
    /// </summary>
    internal class ChartController
    {
        /// <summary>
        /// Owning spreadsheet; it supplies the workbook, history manager and event aggregator that
        /// nearly every method uses. Dispose sets it to null, so no method may run after that.
        /// </summary>
        private SfSpreadsheet _parent;
        /// <summary>
        /// Chart store keyed by chart Id in the sheet-prefixed form built by GetChartId. Keys use
        /// the default ordinal comparer, so Ids are case-sensitive here even though XlsIO shapes
        /// are matched by name case-insensitively.
        /// </summary>
        private Dictionary<string, StoredChart> _charts = new Dictionary<string, StoredChart>();
        /// <summary>
        /// The controller holds no state besides the spreadsheet reference and the chart store, so
        /// it can be built before any workbook is loaded.
        /// </summary>
        internal ChartController(SfSpreadsheet spreadsheet)
        {
            _parent = spreadsheet;
        }

        /// <summary>
        /// Inserts a new chart.
        /// </summary>
        /// <param name="chartType">chartType.</param>
        /// <param name="range">range.</param>
        /// <param name="chartId">chartId.</param>
        /// <param name="theme">theme.</param>
        /// <param name="isSeriesInRows">isSeriesInRows.</param>
        internal async Task InsertChartAsync(string chartType, string range, string chartId = null, string theme = "Material", bool isSeriesInRows = false)
        {
            // Charts are always inserted into the active worksheet; the range argument is read
            // against that sheet.
            IWorksheet activeSheet = _parent.ExcelLibrary.GetActiveWorksheet();
            // The range is normalised before it becomes the four-element [startRow, startCol,
            // endRow, endCol] array. Every series and axis helper below indexes that array by
            // position, so its order must be kept.
            string selectedRange = SpreadsheetUtils.RearrangingSelectedRange(range);
            int[] indexes = SpreadsheetUtils.GetRangeIndexes(selectedRange);
            // Pie and doughnut are matched case-insensitively. They take the single-series pie
            // builder and skip axis hints because they have no category or value axis.
            bool isPieChart = chartType.Equals("Pie", StringComparison.OrdinalIgnoreCase) || chartType.Equals("Doughnut", StringComparison.OrdinalIgnoreCase);
            // Only the top-left cell of the selection sets the chart's pixel position; the size is
            // always the fixed default.
            var (top, left, chartWidth, chartHeight) = GetChartPosition(activeSheet, indexes);
            // The builder reads the sheet as it is now, so the chart shows a snapshot that later
            // changes only through RefreshChartAsync.
            ChartSeriesData series = isPieChart ? GetPieChartSeries(activeSheet, indexes) : GetChartSeries(activeSheet, indexes);
            if (!isPieChart)
            {
                // Axis hints write their results into the same series object, so this step must
                // run after the series are built and before the data is stored.
                GetChartAxisHints(series, activeSheet, indexes, chartType);
            }

            // With no explicit Id the name is "Chart_" plus the type and one more than the sheet's
            // chart count; a Line chart on a sheet holding two charts becomes "Chart_Line3". An
            // explicit Id is only trimmed here; GetChartId adds the sheet prefix next.
            string chartName = string.IsNullOrWhiteSpace(chartId) ? $"Chart_{chartType}{activeSheet.Charts.Count + 1}" : chartId.Trim();
            // A new chart starts with a legend and only the major horizontal gridlines shown;
            // every other gridline flag starts off.
            ChartInfo chartInfo = new ChartInfo
            {
                Id = GetChartId(activeSheet, chartName),
                Type = chartType,
                Range = selectedRange,
                Top = top,
                Left = left,
                Width = chartWidth,
                Height = chartHeight,
                Theme = theme,
                IsOrientationSwitched = isSeriesInRows,
                Elements = [ChartElement.Legends],
                PrimaryMajorHorizontalGridlinesVisible = true,
                PrimaryMajorVerticalGridlinesVisible = false,
                PrimaryMinorHorizontalGridlinesVisible = false,
                PrimaryMinorVerticalGridlinesVisible = false,
            };

            await InsertChartCoreAsync(activeSheet, chartInfo, series).ConfigureAwait(false);
        }

        /// <summary>
        /// Shared by InsertChartAsync and ClipPasteOperationAsync. The XlsIO shape is created
        /// first, then the chart is stored, then an Insert history entry and the insert and
        /// selection events follow.
        /// </summary>
        internal async Task InsertChartCoreAsync(IWorksheet worksheet, ChartInfo chartInfo, ChartSeriesData seriesData)
        {
            // CreateXlsIOChart names the shape after chartInfo.Id; later lookups by name, such as
            // UpdateChartPosition and ApplyChartInfoToXlsIOChart, depend on that.
            IChartShape chart = CreateXlsIOChart(worksheet, chartInfo.Range, chartInfo.Type, chartInfo.Width, chartInfo.Height, chartInfo.Top, chartInfo.Left, chartInfo);

            _parent.ChartController.AddOrUpdateChart(chartInfo, seriesData);
            // The Insert entry records the chart's current geometry as its "old" values, since the
            // chart did not exist before this call.
            _parent.HistoryManagerModule.BeginTransaction("Chart Insert");
            _parent.HistoryManagerModule.Push(new ChartCommand(
                this,
                _parent,
                _parent.ActiveSheet,
                ChartOperationType.Insert,
                chartInfo,
                seriesData,
                topOld: chartInfo.Top,
                leftOld: chartInfo.Left,
                widthOld: chartInfo.Width,
                heightOld: chartInfo.Height));
            // Clears the initial-load flag of the file handler once the user has inserted a chart.
            _parent.FileHandlingController.IsInitialWorkbookLoad = false;
            // Listeners receive the ChartInfo object held in the store, not a copy.
            _parent.EventAggregator.Notify("ChartInserted", chartInfo);
            // Selection only moves to the new chart when it has an Id; GetChartId never returns an
            // empty Id for a non-empty sheet name.
            if (!string.IsNullOrEmpty(chartInfo.Id))
            {
                _parent.EventAggregator.Notify("ChartSelectionChanged", chartInfo.Id);
            }

            // Nothing here waits on real work; the method finishes synchronously and keeps an
            // async signature for its callers.
            await Task.CompletedTask.ConfigureAwait(false);
        }

        /// <summary>
        /// Turns the top-left cell of a range into pixel offsets by adding the sizes of the rows
        /// above and the columns to the left. With 20-pixel rows and 64-pixel columns, a range
        /// starting at row 4, column 3 gives top 20×3 = 60 and left 64×2 = 128.
        /// </summary>
        private static (int Top, int Left, int ChartWidth, int ChartHeight) GetChartPosition(IWorksheet worksheet, int[] indexes)
        {
            // A null or short index array falls back to 0, which the loops below treat like row or
            // column 1: offset 0.
            int row = indexes != null && indexes.Length > 0 ? indexes[0] : 0;
            int col = indexes != null && indexes.Length > 1 ? indexes[1] : 0;

            // Negative indexes are clamped so the loops below never start past their bound and the
            // offsets stay at 0.
            if (row < 0)
            {
                row = 0;
            }
            if (col < 0)
            {
                col = 0;
            }

            // Rows are 1-based, so only rows 1 to row−1 lie above the anchor; row 1 itself gives a
            // top of 0.
            double top = 0;
            for (int r = 1; r < row; r++)
            {
                top += worksheet.GetRowHeightInPixels(r);
            }

            // The same sum across columns 1 to col−1 gives the left offset.
            double left = 0;
            for (int c = 1; c < col; c++)
            {
                left += worksheet.GetColumnWidthInPixels(c);
            }

            // The sums can only be negative if the sheet reports negative sizes; the clamp keeps
            // the chart on the sheet in that case.
            if (top < 0)
            {
                top = 0;
            }
            if (left < 0)
            {
                left = 0;
            }

            // Every inserted or pasted chart starts at 480 × 290 pixels, whatever the size of the
            // data range.
            int chartWidth = 480;
            int chartHeight = 290;
            return ((int)top, (int)left, chartWidth, chartHeight);
        }

        /// <summary>
        /// Builds the one-series pie data from a column layout: one point per data row, its value
        /// read from the second selected column (or the only one) and its X label a running number.
        /// Validation fixes the header and columns, the point builder reads the cells, and the
        /// series builder names the series.
        /// </summary>
        internal static ChartSeriesData GetPieChartSeries(IWorksheet worksheet, int[] indexes)
        {
            // Validate and prepare data
            (bool hasHeader, int firstDataRow, int valueColumn, int selectedColumnCount, bool allColumnsAreText) =
                ValidateAndPreparePieChartData(worksheet, indexes);

            // Extract data points from worksheet
            List<object> points = BuildPieChartDataPoints(worksheet, indexes, firstDataRow, valueColumn,
                                                           selectedColumnCount, allColumnsAreText);

            // Create chart series
            List<ChartSeries> series = CreatePieSeriesFromPoints(worksheet, indexes, hasHeader, valueColumn, points);

            // Return series with empty categories (pie chart uses data points)
            return new ChartSeriesData
            {
                Categories = new List<object>(),
                Series = series
            };
        }

        /// <summary>
        /// Builds pie chart series data when the orientation is switched (rows as series).
        /// </summary>
        internal static ChartSeriesData GetRowBasedPieChartSeries(IWorksheet worksheet, int[] indexes)
        {
            // Row-based pie: instead of one point per row, it reads the first data row across all
            // selected columns.
            var data = new List<object>();

            // Determine if we should skip the first row (treat as header)
            bool hasHeader = IsHeaderRow(worksheet, indexes[0], indexes[1], indexes[3]);
            // The header row is skipped only when a row below it exists; a one-row selection keeps
            // that row as data even if it looks like text.
            int firstDataRow = hasHeader && (indexes[0] + 1) <= indexes[2] ? indexes[0] + 1 : indexes[0];

            // X labels count only the points added, so a skipped cell leaves no gap: cells 5,
            // (date-formatted), 9 give X "1" and "2".
            int categoryIndex = 1;
            // Collect individual numeric values as data points
            for (int c = indexes[1]; c <= indexes[3]; c++)
            {
                // TryGetNumericFromCell returns null only for date-formatted cells, so those are
                // the cells skipped; blank or text cells become 0-valued slices.
                double? val = TryGetNumericFromCell(worksheet, firstDataRow, c);
                if (val.HasValue)
                {
                    data.Add(new ChartDataPoint
                    {
                        XValue = categoryIndex.ToString(CultureInfo.InvariantCulture),
                        YValue = val.Value,
                        DisplayText = worksheet.Range[firstDataRow, c].DisplayText,
                    });
                    // Example: header row "Jan", "Feb", "Mar" over values 5, 7, 9 gives points
                    // ("1", 5), ("2", 7), ("3", 9), each labelled with the cell's display text.
                    categoryIndex++;
                }
            }

            // Pie chart relies on data points, not categories. Use a single series named "Value".
            return new ChartSeriesData
            {
                Categories = new List<object>(),
                Series = new List<ChartSeries>
                {
                    new ChartSeries { Name = "Value", Data = data }
                }
            };
        }

        /// <summary>
        /// Validates pie chart data and determines header row and columns to use.
        /// </summary>
        private static (bool hasHeader, int firstDataRow, int valueColumn, int selectedColumnCount, bool allColumnsAreText) ValidateAndPreparePieChartData(IWorksheet worksheet, int[] indexes)
        {
            // Determine if we should treat the first row as a header (Name/Value) and skip it for data points
            bool hasHeader = IsHeaderRow(worksheet, indexes[0], indexes[1], indexes[3]);
            // If it's a single cell and looks like numeric, don't treat as header
            if (indexes[0] == indexes[2] && indexes[1] == indexes[3])
            {
                // A single-cell selection is always treated as data, even when its text would pass
                // IsHeaderRow, so it yields one point instead of none.
                hasHeader = false;
            }

            // As in the row-based builder, the header is only skipped when at least one row lies
            // below it.
            int firstDataRow = hasHeader && (indexes[0] + 1) <= indexes[2] ? indexes[0] + 1 : indexes[0];
            // The value column is the second selected column when there are two or more, else the
            // only one. For B2:D5 the values come from column C; for B2:B5 from column B.
            int valueColumn = Math.Min(indexes[1] + 1, indexes[3]);
            // Width of the selection; BuildPieChartDataPoints receives it alongside the other
            // values.
            int selectedColumnCount = indexes[3] - indexes[1] + 1;

            // Check if all columns are text
            bool allColumnsAreText = CheckAllColumnsAreText(worksheet, firstDataRow, indexes[2], indexes[1], indexes[3]);

            // The tuple is unpacked by GetPieChartSeries in this exact order.
            return (hasHeader, firstDataRow, valueColumn, selectedColumnCount, allColumnsAreText);
        }

        /// <summary>
        /// Checks if all columns in the selected range are text.
        /// </summary>
        private static bool CheckAllColumnsAreText(IWorksheet worksheet, int firstDataRow, int endRow, int startCol, int endCol)
        {
            // Stops at the first column that is not purely text, so one numeric or empty column
            // makes the whole result false.
            for (int col = startCol; col <= endCol; col++)
            {
                // IsTextColumn returns false for a column with no non-blank cells, so a blank
                // column also ends the check with false.
                if (!IsTextColumn(worksheet, firstDataRow, endRow, col))
                {
                    return false;
                }
            }
            // Reached only when every selected column holds text and no numbers; the point builder
            // then plots every slice as 0.
            return true;
        }

        /// <summary>
        /// Builds chart data points for pie chart from worksheet data.
        /// </summary>
        private static List<object> BuildPieChartDataPoints(IWorksheet worksheet, int[] indexes, int firstDataRow,
                                                             int valueColumn, int selectedColumnCount, bool allColumnsAreText)
        {
            // One point per row from the first data row to the range's last row, with no skipping
            // of hidden or blank rows.
            var points = new List<object>();
            for (int r = firstDataRow; r <= indexes[2]; r++)
            {
                // The value is always read from the resolved value column, whatever the other
                // selected columns hold.
                string cellAdd = SpreadsheetUtils.GetCellAddress(r, valueColumn);
                IRange pieRange = worksheet.Range[cellAdd];
                // Formula cells use their computed FormulaValue; plain cells use Value2.
                object pieRangeValue = pieRange.Formula != null
                    ? (pieRange as RangeImpl).FormulaValue
                    : (pieRange != null ? pieRange.Value2 : null);
                // When every column is text, each slice gets 0 without conversion; otherwise the
                // value is converted with the current culture, and a null value becomes 0.
                double yVal = allColumnsAreText ? 0
                    : (pieRange != null ? Convert.ToDouble(pieRangeValue, CultureInfo.CurrentCulture) : 0);

                // Calculate category value: continuous numbers starting from 1
                string formattedDate = (r - firstDataRow + 1).ToString(CultureInfo.CurrentCulture);
                // The label is the row's 1-based position among the data rows, e.g. the third data
                // row gives "3". It is never empty, so XValue is always that string.
                object xVal = !string.IsNullOrEmpty(formattedDate) ? (object)formattedDate : (r - firstDataRow);

                // DisplayText carries the running number too, not the cell's formatted text.
                points.Add(new ChartDataPoint
                {
                    XValue = xVal,
                    YValue = yVal,
                    DisplayText = formattedDate,
                });
            }
            return points;
        }

        /// <summary>
        /// Creates pie chart series from data points.
        /// </summary>
        private static List<ChartSeries> CreatePieSeriesFromPoints(IWorksheet worksheet, int[] indexes, bool hasHeader,
                                                                     int valueColumn, List<object> points)
        {
            var series = new List<ChartSeries>();
            // With a header, the series takes the header cell's display text from the value
            // column; without one, or if that text is null, it is named "Value".
            string seriesName = hasHeader ? worksheet.Range[indexes[0], valueColumn].DisplayText?.ToString() ?? "Value" : "Value";
            series.Add(new ChartSeries { Name = seriesName, Data = points });
            return series;
        }

        /// <summary>
        /// Builds column-oriented series for every non-pie chart: each value column becomes one
        /// series, with X values from the detected category column or from running numbers when
        /// there is none.
        /// </summary>
        internal static ChartSeriesData GetChartSeries(IWorksheet worksheet, int[] indexes)
        {
            // Guard: missing workbook or sheet — safe fallback
            if (worksheet == null)
            {
                // With no worksheet the caller gets empty lists rather than null, so code that
                // enumerates Series keeps working.
                return new ChartSeriesData { Categories = new List<object>(), Series = new List<ChartSeries>() };
            }
            // A one-cell selection enables the single-date special case in the no-category path.
            bool isSingleCell = indexes[0] == indexes[2] && indexes[1] == indexes[3];
            // Header, category column and value columns come from the same resolver the axis hints
            // use, so series and axes agree on which rows and columns are data.
            var (categoryColumn, valueColumn, hasHeader, firstDataRow) = ResolveAxisColumns(worksheet, indexes);

            // True only when the selection holds values and none parses as a number; it lets the
            // header cell name series even when that header cell is not itself a string.
            bool allStringValues = IsAllStringRange(worksheet, indexes);
            var series = new List<ChartSeries>();

            // -1 is the resolver's marker for "no category column".
            if (categoryColumn == -1)
            {
                // No-category case: each value column becomes its own series
                BuildSeriesWithoutCategoryColumn(series, worksheet, indexes, valueColumn, isSingleCell, firstDataRow, allStringValues, hasHeader);
            }
            else
            {
                // Category column present: one value column maps to series with the category column supplying X values
                BuildSeriesWithCategoryColumn(series, worksheet, indexes, valueColumn, firstDataRow, hasHeader, allStringValues, categoryColumn);
            }
            // Categories stay empty on this path; X values live inside each data point instead.
            return new ChartSeriesData
            {
                Categories = new List<object>(),
                Series = series,
            };
        }

        /// <summary>
        /// Each value column gets its own series whose X values are running numbers; a column
        /// yielding no points adds no series.
        /// </summary>
        private static void BuildSeriesWithoutCategoryColumn(List<ChartSeries> series, IWorksheet worksheet, int[] indexes, List<int> valueColumn,
            bool isSingleCell, int firstDataRow, bool allStringValues, bool hasHeader)
        {
            // ci is the column's position in the value list, and the fallback series name uses it.
            for (int ci = 0; ci < valueColumn.Count; ci++)
            {
                int value = valueColumn[ci];
                // The column's kind (Number, Date or General) decides how each Y value is read.
                CellFormating columnFormat = ClassifyValueColumn(worksheet, firstDataRow, indexes[2], value);
                // Only a single date cell takes the special path, because the regular builder
                // would drop it when it is not date-formatted in the strict sense.
                if (columnFormat == CellFormating.Date && valueColumn.Count == 1 && isSingleCell)
                {
                    ProcessSingleCellDateSeries(series, worksheet, indexes);
                    continue;
                }

                // An empty list means every row was hidden or gave no value, so no series is added
                // for that column.
                List<object> data = BuildChartDataPointsWithoutCategory(worksheet, indexes, value, columnFormat, firstDataRow);
                if (data.Count > 0)
                {
                    // Names come from the first selected row, header or not; see
                    // BuildChartSeriesName for the rules.
                    string seriesName = BuildChartSeriesName(worksheet, indexes, value, ci, hasHeader, allStringValues);
                    series.Add(new ChartSeries { Name = seriesName, Data = data });
                    // When the selection's top-left cell is merged, only the first series is kept
                    // and the remaining value columns are ignored.
                    if (worksheet.Range[indexes[0], indexes[1]].MergeArea != null)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Like the no-category path, but every series reads its X values from the category column,
        /// and the category column is classified once for all series.
        /// </summary>
        private static void BuildSeriesWithCategoryColumn(List<ChartSeries> series, IWorksheet worksheet, int[] indexes, List<int> valueColumn,
            int firstDataRow, bool hasHeader, bool allStringValues, int categoryColumn)
        {
            // The category column is classified over the data rows only, so a header above it does
            // not change the result.
            CellFormating categoryFormat = ClassifyValueColumn(worksheet, firstDataRow, indexes[2], categoryColumn);
            // A Date category makes the X values real DateTime values and drops rows whose date
            // cannot be read.
            bool xAxisIsDate = categoryFormat == CellFormating.Date;
            // ClassifyValueColumn yields only Number, Date or General, so this flag is true for
            // Number and Date columns.
            bool categoryIsNumeric = IsCategoryNumeric(categoryFormat);

            // Create one ChartSeries per value column, using categoryColumn for X values
            for (int i = 0; i < valueColumn.Count; i++)
            {
                // The category column is never in this list; ResolveAxisColumns removed it.
                int value = valueColumn[i];
                // Each value column is classified on its own, so one series may plot dates as
                // serial numbers while another plots plain numbers.
                CellFormating yFormat = ClassifyValueColumn(worksheet, firstDataRow, indexes[2], value);

                // Points without a Y value are dropped, so series may end up with different
                // lengths.
                List<object> data = BuildChartDataPointsWithCategory(worksheet, indexes, value, yFormat, firstDataRow,
                    categoryIsNumeric, xAxisIsDate, categoryColumn);
                if (data.Count > 0)
                {
                    string seriesName = BuildChartSeriesName(worksheet, indexes, value, i, hasHeader, allStringValues);
                    series.Add(new ChartSeries
                    {
                        Name = seriesName,
                        Data = data,
                    });
                }
            }
        }

        /// <summary>
        /// A lone date cell becomes one point at X 1 with its serial date number as Y. Nothing is
        /// added when the cell lacks a date number format, because TryGetDateTimeFromCell then
        /// returns null.
        /// </summary>
        private static void ProcessSingleCellDateSeries(List<ChartSeries> series, IWorksheet worksheet, int[] indexes)
        {
            // Handle special case: single cell with date value
            DateTime? dateVal = TryGetDateTimeFromCell(worksheet, indexes[0], indexes[1]);
            if (dateVal != null)
            {
                series.Add(new ChartSeries()
                {
                    Name = "series0",
                    Data = new List<object>
                    {
                        new ChartDataPoint()
                        {
                            // The cell's display text is kept so the point shows the date as
                            // formatted, not its serial number.
                            XValue = 1,
                            YValue = dateVal.Value.ToOADate(),
                            DisplayText = worksheet.Range[indexes[0], indexes[1]].DisplayText?.ToString()
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Builds chart data points without category axis (plain numeric Y-values indexed by row).
        /// </summary>
        private static List<object> BuildChartDataPointsWithoutCategory(IWorksheet worksheet, int[] indexes, int value,
            CellFormating format, int firstDataRow)
        {
            // Points are numbered in the order they are added, not by worksheet row.
            var data = new List<object>();
            // Because the counter only advances on an added point, hidden rows and empty values
            // leave no gaps: data rows 2–5 with row 3 hidden give X values 1, 2, 3.
            int index = 1;

            // Determine the last row to read from, accounting for merged areas
            IRange anchor = worksheet.Range[indexes[0], indexes[1]];
            // The last row normally comes from the selection's end row.
            int lastRowToRead = indexes[2];
            if ((anchor.MergeArea != null))
            {
                lastRowToRead = anchor.MergeArea.LastRow;
            }

            // Rows run from the first data row, so a detected header row is never plotted.
            for (int index2 = firstDataRow; index2 <= lastRowToRead; index2++)
            {
                // The row object is fetched with the row index minus one; no row is created when
                // none exists.
                var iRow = WorksheetHelper.GetOrCreateRow(worksheet as IInternalWorksheet, index2 - 1, false);
                // Rows hidden in the sheet are left out of the chart, as the user sees them.
                if (iRow?.IsHidden ?? false)
                {
                    continue;
                }
                // A null Y value, as from a cell that is not date-formatted in a Date column,
                // drops the row.
                object yValue = ExtractChartYValue(worksheet, index2, value, format);
                if (yValue != null)
                {
                    data.Add(new ChartDataPoint
                    {
                        XValue = index++,
                        YValue = yValue,
                        DisplayText = worksheet.Range[index2, value].DisplayText?.ToString()
                    });
                }
            }

            return data;
        }

        /// <summary>
        /// Builds chart data points with category axis (X values from category column, Y values from value column).
        /// </summary>
        private static List<object> BuildChartDataPointsWithCategory(IWorksheet worksheet, int[] indexes, int value,
            CellFormating format, int firstDataRow, bool categoryIsNumeric, bool xAxisIsDate, int categoryColumn)
        {
            // One point per visible row, pairing the category cell's value with the value cell.
            var data = new List<object>();

            // Unlike the no-category builder, this loop always stops at the selection's end row.
            for (int index2 = firstDataRow; index2 <= indexes[2]; index2++)
            {
                var iRow = WorksheetHelper.GetOrCreateRow(worksheet as IInternalWorksheet, index2 - 1, false);
                // Hidden rows are skipped here too, so they leave no point.
                if (iRow?.IsHidden ?? false)
                {
                    continue;
                }

                // For a Number category the X value is the running position; for a Date category
                // it is a DateTime; otherwise the category's display text.
                object xValue = ExtractChartXValue(worksheet, index2, categoryIsNumeric, xAxisIsDate, categoryColumn, firstDataRow);

                // A date axis cannot place a point without a date, so rows whose category gives no
                // date are dropped before the value is read.
                if (xAxisIsDate && xValue == null)
                {
                    continue;
                }

                // A missing Y value also drops the row, even when its category is valid.
                object yValue = ExtractChartYValue(worksheet, index2, value, format);
                if (yValue != null)
                {
                    data.Add(new ChartDataPoint
                    {
                        XValue = xValue,
                        YValue = yValue,
                        DisplayText = worksheet.Range[index2, value].DisplayText,
                    });
                }
            }

            return data;
        }

        /// <summary>
        /// Extracts chart X-value from worksheet cell based on category column properties.
        /// </summary>
        private static object ExtractChartXValue(IWorksheet worksheet, int row, bool categoryIsNumeric,
            bool xAxisIsDate, int categoryColumn, int firstDataRow)
        {
            // Starts at null so a date axis with an unreadable category returns null and the
            // caller skips the row.
            object xValue = null;

            // For numeric categories use sequence numbers (1..n); otherwise read the category column.
            if (categoryIsNumeric && !xAxisIsDate)
            {
                // Position among data rows, counting hidden ones: row 7 with first data row 5
                // gives 3. So a numeric category column does not supply its own values as X.
                xValue = row - firstDataRow + 1;
            }
            else
            {
                // Text categories yield the cell's display text; a date-formatted cell yields a
                // DateTime or null.
                xValue = GetCategoryValue(worksheet, row, categoryColumn);
            }

            // When the X-axis is a date, convert the extracted value into a real DateTime.
            // Non-date values (category strings) are passed through untouched.
            if (xAxisIsDate)
            {
                // A value already read as DateTime passes straight through.
                if (xValue is DateTime dtVal)
                {
                    return dtVal;
                }
                else
                {
                    // Numbers are treated as OLE Automation serial dates, where 1.0 is one day and
                    // fractions are times of day.
                    if (xValue is double dVal)
                    {
                        return DateTime.FromOADate(dVal);
                    }
                    else if (xValue != null && double.TryParse(xValue.ToString(), out double parsed))
                    {
                        return DateTime.FromOADate(parsed);
                    }
                    // Text that is not a number cannot be placed on a date axis.
                    return null;
                }
            }

            return xValue;
        }

        /// <summary>
        /// Extracts a chart Y-value from a cell; date columns yield their OLE automation value.
        /// </summary>
        private static double? ExtractChartYValue(IWorksheet worksheet, int row, int column, CellFormating format)
        {
            // A Date column yields the serial number of its date, or null when the cell is not
            // date-formatted.
            if (format == CellFormating.Date)
            {
                return TryGetDateTimeFromCell(worksheet, row, column)?.ToOADate();
            }

            // Every other kind goes through ExtractYValue, which returns 0 for blank cells.
            return ExtractYValue(worksheet, row, column, format);
        }

        /// <summary>
        /// Determines if a cell format is numeric for chart axis purposes.
        /// </summary>
        private static bool IsCategoryNumeric(CellFormating format)
        {
            // Lists every format kind that counts as numeric; from ClassifyValueColumn only Number
            // and Date ever arrive here.
            return format == CellFormating.Number ||
                   format == CellFormating.Decimal ||
                   format == CellFormating.Currency ||
                   format == CellFormating.Percentage ||
                   format == CellFormating.Date ||
                   format == CellFormating.Time ||
                   format == CellFormating.Fraction;
        }

        /// <summary>
        /// Builds the chart series name based on header presence and value types.
        /// </summary>
        private static string BuildChartSeriesName(IWorksheet worksheet, int[] indexes, int column, int seriesIndex, bool hasHeader, bool allStringValues)
        {
            // The name is taken from the first selected row, which is the header row when there is
            // one.
            string cellAdd = SpreadsheetUtils.GetCellAddress(indexes[0], column);
            IRange headerCell = worksheet.Range[cellAdd];
            // Formula cells are read by their computed value so a formula header counts as text
            // when it produces a string.
            object cellValue = headerCell.Formula != null
                ? (headerCell as RangeImpl).FormulaValue
                : (headerCell != null ? headerCell.Value2 : null);

            // A header names the series only when the whole range is text or that header cell
            // holds a string; a numeric header cell over numeric data gives the fallback name.
            if (hasHeader && (allStringValues || cellValue is string))
            {
                // The capitalised "Series" form is used only when the header cell's display text
                // is null.
                return worksheet.Range[indexes[0], column].DisplayText?.ToString() ?? $"Series{seriesIndex}";
            }
            // The index is the column's place in the value list: with a category column A and
            // values in B and C, the names are series0 and series1.
            return $"series{seriesIndex}";
        }

        /// <summary>
        /// Inspects data near the provided range to determine appropriate axis settings.
        /// </summary>
        /// <param name="data">Chart series data container.</param>
        /// <param name="worksheet">Worksheet containing the chart data.</param>
        /// <param name="indexes">Range as [r1,c1,r2,c2].</param>
        /// <param name="chartType">UI id for the chart type from ribbon items.</param>
        /// <param name="isRowBased">Whether the chart is row based.</param>
        internal static void GetChartAxisHints(ChartSeriesData data, IWorksheet worksheet, int[] indexes, string chartType, bool isRowBased = false)
        {
            // Resolve the canonical startRow/firstDataRow from ResolveAxisColumns.
            // firstDataRow is the true first data row (header skipped).
            var (categoryColumn, valueColumn, hasHeader, firstDataRow) = ResolveAxisColumns(worksheet, indexes);
            // Counts all data rows, hidden or not, from the first data row to the end.
            int dataPointCount = indexes[2] - firstDataRow + 1;

            // Configure X-axis
            if (isRowBased)
            {
                // For rows as series, the X-axis simply reflects the generated column category sequence.
                ConfigureXAxisForRowBased(data);
            }
            else
            {
                // Column layouts choose the X axis from the category column's number format, or
                // use plain categories when there is none.
                ConfigureXAxisHints(data, worksheet, indexes, categoryColumn, firstDataRow, dataPointCount, valueColumn);
            }

            // Configure Y-axis
            var valueColumns = valueColumn.Select(value => (value, ClassifyValueColumn(worksheet, firstDataRow, indexes[2], value))).ToList();
            // Every flag is set when at least one non-blank cell of that kind appears in the data
            // rows, the category column included. Example: dates in A and numbers in B set both
            // allD and allN.
            var (allStr, allD, allT, allN, allCurr, allPct, hasFrac) = GetRangeFormats(worksheet, firstDataRow, indexes[1], indexes[2], indexes[3]);
            // Detect category column type separately.
            var (isCatDate, isCatTime) = DetermineCategoryColumnFormat(worksheet, categoryColumn, firstDataRow);

            // Only apply the "all dates" or "all times" Y-axis heuristic when there is no
            // categoryColumn, or when the category column itself is also of that same kind.
            bool effectiveAllDate = allD && !allStr && !allN && !allT && (categoryColumn == -1 || isCatDate);
            // Time and date heuristics need that kind alone in the range. With date categories in
            // A and numbers in B, effectiveAllDate is false because allN is set, and mixedFormats
            // is true, so the mixed-format Y axis is used.
            bool effectiveAllTime = allT && !allStr && !allN && !allD && (categoryColumn == -1 || isCatTime);
            // Numeric Y settings need numbers without any text, date or time cell in the range.
            bool allNumeric = allN && !allStr && !allD && !allT;
            // Any two kinds present at once count as mixed, e.g. text labels next to numbers.
            bool mixedFormats = (allStr && allD) || (allStr && allN) || (allStr && allT) || (allD && allN) || (allD && allT) || (allT && allN);

            // The text flag is passed as hasGeneral, which keeps text-bearing ranges away from the
            // numeric Y branch.
            ConfigureYAxisHints(data, worksheet, firstDataRow, indexes[2], valueColumns, chartType, effectiveAllTime, effectiveAllDate, allNumeric, mixedFormats, allStr);

        }

        /// <summary>
        /// With no category column the X axis is a plain category sequence; otherwise the category
        /// column's number format decides the axis type.
        /// </summary>
        private static void ConfigureXAxisHints(ChartSeriesData data, IWorksheet worksheet, int[] indexes,
            int categoryColumn, int firstDataRow, int dataPointCount, List<int> valueColumn)
        {
            if (categoryColumn == -1)
            {
                ConfigureXAxisForNoCategory(data, indexes, firstDataRow, dataPointCount, valueColumn);
            }
            else
            {
                ConfigureXAxisForCategoryColumn(data, worksheet, categoryColumn, firstDataRow, indexes[2]);
            }
        }

        /// <summary>
        /// Row-based series carry their categories in data.Categories, so the axis settings are
        /// read from that list rather than from cells.
        /// </summary>
        private static void ConfigureXAxisForRowBased(ChartSeriesData data)
        {
            object firstCategory = data.Categories.FirstOrDefault();
            if (firstCategory is DateTime)
            {
                data.XAxisValueType = ChartAxisValueType.DateTime;
            }
            else if (firstCategory is double || firstCategory is float || firstCategory is decimal || firstCategory is int || firstCategory is long)
            {
                data.XAxisValueType = ChartAxisValueType.Double;
            }
            else
            {
                data.XAxisValueType = ChartAxisValueType.Category;
            }
            data.XAxisValueType = ChartAxisValueType.Category;
            // Bounds are cleared so the chart computes them from the header or number categories.
            data.XAxisMinimum = null;
            data.XAxisMaximum = null;
            // Interval type and label format are reset so earlier column-based settings do not
            // carry over after a row/column switch.
            data.XAxisIntervalType = IntervalType.Auto;
            data.XAxisLabelFormat = string.Empty;
        }

        /// <summary>
        /// Without a category column X values are running numbers, shown as evenly spaced
        /// categories starting at 0.
        /// </summary>
        private static void ConfigureXAxisForNoCategory(ChartSeriesData data, int[] indexes, int firstDataRow,
            int dataPointCount, List<int> valueColumn)
        {
            data.XAxisValueType = ChartAxisValueType.Category;
            data.XAxisMinimum = 0;
            data.XAxisLabelFormat = string.Empty;
        }

        /// <summary>
        /// Only the category cell in the first data row is inspected, so that one cell's format
        /// decides the axis type for the whole column.
        /// </summary>
        private static void ConfigureXAxisForCategoryColumn(ChartSeriesData data, IWorksheet worksheet, int categoryColumn,
            int firstDataRow, int endRow)
        {
            IRange categoryCell = worksheet.Range[firstDataRow, categoryColumn];
            // The style's number format is preferred; "General" is not filtered here, and it
            // classifies as General and falls to the category case.
            string formatStr = (categoryCell.CellStyle as IExtendedFormat)?.NumberFormat ?? categoryCell.NumberFormat ?? string.Empty;
            string xFormat = formatStr;
            CellFormating fmt = ClassifyNumberFormat(formatStr);

            // Date and time categories become DateTime axes; any numeric kind becomes a Double
            // axis with the column's min and max; anything else is a category axis.
            switch (fmt)
            {
                case CellFormating.Date:
                    ConfigureXAxisForDateFormat(data, worksheet, categoryColumn, firstDataRow, endRow, xFormat);
                    break;
                case CellFormating.Time:
                    ConfigureXAxisForTimeFormat(data, xFormat);
                    break;
                case CellFormating.Number:
                case CellFormating.Decimal:
                case CellFormating.Currency:
                case CellFormating.Percentage:
                case CellFormating.Fraction:
                    ConfigureXAxisForNumericFormat(data, worksheet, categoryColumn, firstDataRow, endRow, xFormat);
                    break;
                default:
                    ConfigureXAxisForCategoryFormat(data);
                    break;
            }
        }

        /// <summary>
        /// Sets a DateTime axis bounded by the earliest and latest dates in the category column.
        /// </summary>
        private static void ConfigureXAxisForDateFormat(ChartSeriesData data, IWorksheet worksheet, int categoryColumn,
            int firstDataRow, int endRow, string xFormat)
        {
            (DateTime minX, DateTime maxX) = GetColumnDateTimeRange(worksheet, firstDataRow, endRow, categoryColumn);
            data.XAxisValueType = ChartAxisValueType.DateTime;
            // GetColumnDateTimeRange returns MaxValue as the minimum when no date was found, which
            // becomes an open bound.
            data.XAxisMinimum = (minX == DateTime.MaxValue) ? null : minX;
            // Likewise MinValue as the maximum means no date was found.
            data.XAxisMaximum = (maxX == DateTime.MinValue) ? null : maxX;
            data.XAxisLabelFormat = xFormat;
            string lowerMutated = data.XAxisLabelFormat ?? string.Empty;
            // Every format classed as Date contains one of these letters, so in practice the label
            // format always becomes "MM/dd/yyyy"; a sheet format such as "dd-mmm-yy" is not kept.
            if (lowerMutated.Contains("d", StringComparison.Ordinal) || lowerMutated.Contains("D", StringComparison.Ordinal) || lowerMutated.Contains("M", StringComparison.Ordinal) || lowerMutated.Contains("m", StringComparison.Ordinal) || lowerMutated.Contains("y", StringComparison.Ordinal) || lowerMutated.Contains("Y", StringComparison.Ordinal))
            {
                data.XAxisLabelFormat = "MM/dd/yyyy";
            }
        }

        /// <summary>
        /// Time categories keep the sheet's own format string for their labels, with no bounds set.
        /// </summary>
        private static void ConfigureXAxisForTimeFormat(ChartSeriesData data, string xFormat)
        {
            data.XAxisValueType = ChartAxisValueType.DateTime;
            data.XAxisLabelFormat = xFormat;
        }

        /// <summary>
        /// A Double axis bounded by the smallest and largest values in the category column.
        /// </summary>
        private static void ConfigureXAxisForNumericFormat(ChartSeriesData data, IWorksheet worksheet, int categoryColumn,
            int firstDataRow, int endRow, string xFormat)
        {
            (double minX, double maxX) = GetColumnNumericRange(worksheet, firstDataRow, endRow, categoryColumn);
            data.XAxisValueType = ChartAxisValueType.Double;
            // NaN from the range helper means no numeric cell was found, leaving the axis open.
            data.XAxisMinimum = double.IsNaN(minX) ? null : minX;
            data.XAxisMaximum = double.IsNaN(maxX) ? null : maxX;
            data.XAxisLabelFormat = xFormat;
        }

        /// <summary>
        /// Text categories use a plain category axis that starts at 0 and has no label format.
        /// </summary>
        private static void ConfigureXAxisForCategoryFormat(ChartSeriesData data)
        {
            data.XAxisValueType = ChartAxisValueType.Category;
            data.XAxisMinimum = 0;
            data.XAxisLabelFormat = string.Empty;
        }

        /// <summary>
        /// Reports whether the category column is Date or Time so the Y-axis heuristics only apply
        /// when X and Y are of the same kind.
        /// </summary>
        private static (bool isCatDate, bool isCatTime) DetermineCategoryColumnFormat(IWorksheet worksheet, int categoryColumn, int firstDataRow)
        {
            // No category column means neither flag, which the caller's "categoryColumn == -1"
            // test covers on its own.
            if (categoryColumn == -1)
            {
                return (false, false);
            }

            // As on the X axis, only the first data row's cell decides the kind.
            IRange catCell = worksheet.Range[firstDataRow, categoryColumn];
            string formatStr = (catCell?.CellStyle as IExtendedFormat)?.NumberFormat ?? catCell?.NumberFormat ?? string.Empty;
            CellFormating fmt = ClassifyNumberFormat(formatStr);
            return (fmt == CellFormating.Date, fmt == CellFormating.Time);
        }

        /// <summary>
        /// The first matching branch wins, so the order matters: a 100% stacked type keeps its
        /// 0–100 axis even when its cells are dates or times.
        /// </summary>
        private static void ConfigureYAxisHints(ChartSeriesData data, IWorksheet worksheet, int firstDataRow,
            int endRow, List<(int index, CellFormating format)> valueColumns, string chartType,
            bool allTime, bool allDate, bool allNumeric, bool mixedFormats, bool hasGeneral)
        {
            // "100" in the type id marks the 100% stacked variants, such as "100StackedColumn".
            if (chartType.Contains("100", StringComparison.OrdinalIgnoreCase))
            {
                ConfigureYAxisForStackedPercentage(data);
            }
            else if (allTime)
            {
                ConfigureYAxisForTimeFormat(data, worksheet, firstDataRow, valueColumns);
            }
            else if (allDate)
            {
                ConfigureYAxisForDateFormat(data, worksheet, firstDataRow, valueColumns);
            }
            else if (!allTime && !allDate && allNumeric && !mixedFormats && !hasGeneral)
            {
                // Numeric bounds are only computed for ranges with no text, no dates, no times and
                // no mix of kinds.
                ConfigureYAxisForNumericFormat(data, worksheet, firstDataRow, endRow, valueColumns, chartType);
            }
            else if (hasGeneral && (allDate || allTime))
            {
                ConfigureYAxisForGeneralWithDateOrTime(data);
            }
            else if (mixedFormats)
            {
                // Mixed ranges still get a computed maximum but always start at 0.
                ConfigureYAxisForMixedFormats(data, worksheet, firstDataRow, endRow, valueColumns, chartType);
            }
            else
            {
                // Everything else, mainly text-only ranges, gets the fixed small axis, since text
                // cells plot as 0.
                ConfigureYAxisForStringOnly(data);
            }
        }

        /// <summary>
        /// 100% stacked series are shown as shares of 100, so the axis runs 0 to 100 in steps of
        /// 20: six gridlines.
        /// </summary>
        private static void ConfigureYAxisForStackedPercentage(ChartSeriesData data)
        {
            // Any earlier label format is cleared so the percentages are not shown in the sheet's
            // format.
            data.YAxisValueType = ChartAxisValueType.Double;
            data.YAxisMinimum = 0;
            data.YAxisMaximum = 100;
            data.YAxisInterval = 20;
            data.YAxisLabelFormat = string.Empty;
        }

        /// <summary>
        /// Time values are fractions of a day, so the axis spans one day: from today's midnight to
        /// the next midnight as serial numbers, in hour steps.
        /// </summary>
        private static void ConfigureYAxisForTimeFormat(ChartSeriesData data, IWorksheet worksheet, int firstDataRow,
            List<(int index, CellFormating format)> valueColumns)
        {
            data.YAxisValueType = ChartAxisValueType.Double;
            data.YAxisMinimum = DateTime.Today.AddHours(0).ToOADate();
            data.YAxisMaximum = DateTime.Today.AddHours(24).ToOADate();
            data.YAxisIntervalType = IntervalType.Hours;
            // The label format comes from the first value column's first data cell only.
            IRange firstCell = worksheet.Range[firstDataRow, valueColumns[0].index];
            data.AxisLabelFormat = (firstCell.CellStyle as IExtendedFormat)?.NumberFormat;
        }

        /// <summary>
        /// Dates use a fixed span of serial numbers with a step of 10000 days rather than bounds
        /// from the data.
        /// </summary>
        private static void ConfigureYAxisForDateFormat(ChartSeriesData data, IWorksheet worksheet, int firstDataRow,
            List<(int index, CellFormating format)> valueColumns)
        {
            data.YAxisValueType = ChartAxisValueType.Double;
            data.YAxisMinimum = new DateTime(1900, 1, 1).ToOADate();
            data.YAxisMaximum = new DateTime(2036, 11, 21).ToOADate();
            data.YAxisInterval = 10000;
            data.YAxisIntervalType = IntervalType.Days;
            // As for times, the first value cell's format labels the whole axis.
            IRange firstCell = worksheet.Range[firstDataRow, valueColumns[0].index];
            data.AxisLabelFormat = (firstCell.CellStyle as IExtendedFormat)?.NumberFormat;
        }

        /// <summary>
        /// Scans every value column for the smallest and largest value; both start at 0, so the
        /// axis always includes 0.
        /// </summary>
        private static void ConfigureYAxisForNumericFormat(ChartSeriesData data, IWorksheet worksheet, int firstDataRow,
            int endRow, List<(int index, CellFormating format)> valueColumns, string chartType)
        {
            // Example: values 5, 12 and −3 give the range −3 to 12; values 5 and 12 give 0 to 12.
            double yMin = 0, yMax = 0;
            string capturedFormat = string.Empty;

            foreach (int vc in valueColumns.Select(x => x.index))
            {
                CellFormating colFormat = ClassifyValueColumn(worksheet, firstDataRow, endRow, vc);
                // The format is taken from the first value column whose first data cell has one;
                // an empty format lets the next column supply it.
                if (string.IsNullOrEmpty(capturedFormat))
                {
                    IRange firstCellNum = worksheet.Range[firstDataRow, vc];
                    string capture = (firstCellNum.CellStyle as IExtendedFormat)?.NumberFormat ?? firstCellNum.NumberFormat ?? string.Empty;
                    capturedFormat = capture;
                }

                // Hidden rows are included here, unlike in the series builders, so a hidden row's
                // value can still set a bound.
                for (int r = firstDataRow; r <= endRow; r++)
                {
                    // Date columns add their serial date numbers; other columns add their numbers,
                    // with blanks counted as 0.
                    double? val = ExtractNumericOrDateValue(worksheet, r, vc, colFormat);
                    if (val.HasValue)
                    {
                        yMin = Math.Min(yMin, val.Value);
                        yMax = Math.Max(yMax, val.Value);
                    }
                }
            }

            // For stacked charts, the Y-axis maximum is the largest per-row sum of the stacked values.
            if (!string.IsNullOrEmpty(chartType) && chartType.Contains("Stacked", StringComparison.OrdinalIgnoreCase))
            {
                // A stacked chart piles values per row, so the maximum becomes the largest row
                // sum; the minimum found above stays.
                yMax = GetStackedChartYMaximum(worksheet, firstDataRow, endRow, valueColumns);
            }

            data.YAxisValueType = ChartAxisValueType.Double;
            data.YAxisMinimum = yMin > 0 ? 0 : yMin;
            data.YAxisMaximum = yMax;
            // A null interval type leaves the step to the chart.
            data.YAxisIntervalType = null;
            data.AxisLabelFormat = capturedFormat;
        }

        /// <summary>
        /// Fixed 0–50000 axis with a step of 10000 used for text mixed with dates or times.
        /// </summary>
        private static void ConfigureYAxisForGeneralWithDateOrTime(ChartSeriesData data)
        {
            data.YAxisValueType = ChartAxisValueType.Double;
            data.YAxisMinimum = 0;
            data.YAxisMaximum = 50000;
            data.YAxisInterval = 10000;
            data.YAxisLabelFormat = string.Empty;
        }

        /// <summary>
        /// Like the numeric case but only the maximum is computed; the minimum is always 0, so
        /// negative values fall below the axis.
        /// </summary>
        private static void ConfigureYAxisForMixedFormats(ChartSeriesData data, IWorksheet worksheet, int firstDataRow,
            int endRow, List<(int index, CellFormating format)> valueColumns, string chartType)
        {
            double yMax = 0;
            string capturedFormat = string.Empty;

            foreach (int vc in valueColumns.Select(x => x.index))
            {
                CellFormating colFormat = ClassifyValueColumn(worksheet, firstDataRow, endRow, vc);
                if (string.IsNullOrEmpty(capturedFormat))
                {
                    IRange firstCell = worksheet.Range[firstDataRow, vc];
                    string capture = (firstCell.CellStyle as IExtendedFormat)?.NumberFormat ?? firstCell.NumberFormat ?? string.Empty;
                    // Only a non-empty format is kept; otherwise the next value column is tried.
                    capturedFormat = !string.IsNullOrEmpty(capture) ? capture : capturedFormat;
                }

                for (int r = firstDataRow; r <= endRow; r++)
                {
                    // Each column is read by its own classification, so date columns add serial
                    // numbers and numeric columns add their values.
                    double? val = ExtractNumericOrDateValue(worksheet, r, vc, colFormat);
                    if (val.HasValue)
                    {
                        yMax = Math.Max(yMax, val.Value);
                    }
                }
            }

            // See the matching comment in ConfigureYAxisForNumericFormat: stacked computes the
            // sum of stacked values per row so the axis actually accommodates all stacked series.
            if (!string.IsNullOrEmpty(chartType) && chartType.Contains("Stacked", StringComparison.OrdinalIgnoreCase))
            {
                // Stacked types again replace the maximum with the largest per-row sum.
                yMax = GetStackedChartYMaximum(worksheet, firstDataRow, endRow, valueColumns);
            }

            data.YAxisValueType = ChartAxisValueType.Double;
            data.YAxisMinimum = 0;
            data.YAxisMaximum = yMax;
            // YAxisLabelFormat is cleared while AxisLabelFormat carries the captured cell format.
            data.YAxisLabelFormat = string.Empty;
            data.AxisLabelFormat = capturedFormat;
        }

        /// <summary>
        /// Text values give 0 as Y, so a small fixed axis from 0 to 1.4 in steps of 0.2 keeps those
        /// points visible.
        /// </summary>
        private static void ConfigureYAxisForStringOnly(ChartSeriesData data)
        {
            data.YAxisValueType = ChartAxisValueType.Double;
            data.YAxisMinimum = 0;
            data.YAxisMaximum = 1.4;
            data.YAxisInterval = 0.2;
            data.YAxisIntervalType = null;
        }

        /// <summary>
        /// Extracts a numeric or date value from a cell based on its format.
        /// </summary>
        private static double? ExtractNumericOrDateValue(IWorksheet worksheet, int row, int column, CellFormating format)
        {
            // Date-classified columns yield serial dates; other columns yield numbers, with blanks
            // and non-numeric text as 0 and date-formatted cells as null.
            return format == CellFormating.Date
                ? TryGetDateTimeFromCell(worksheet, row, column)?.ToOADate()
                : TryGetNumericFromCell(worksheet, row, column);
        }

        /// <summary>
        /// Calculates the Y-axis maximum for stacked charts by summing all values per row.
        /// </summary>
        private static double GetStackedChartYMaximum(IWorksheet worksheet, int firstDataRow, int endRow,
            List<(int index, CellFormating format)> valueColumns)
        {
            // Starts at 0, so when every row sums below zero the stacked maximum stays 0.
            double maxSum = 0;
            // Each row is summed over all value columns: rows (3, 4) and (5, 1) give sums 7 and 6,
            // so the maximum is 7.
            for (int r = firstDataRow; r <= endRow; r++)
            {
                double sum = 0;
                foreach ((int index, CellFormating format) in valueColumns)
                {
                    // The format stored with each value column decides whether a date cell adds
                    // its serial number.
                    double? val = ExtractNumericOrDateValue(worksheet, r, index, format);
                    if (val.HasValue)
                    {
                        // Null values, such as date-formatted cells in a non-date column, add
                        // nothing to the row's sum.
                        sum += val.Value;
                    }
                }
                maxSum = Math.Max(maxSum, sum);
            }
            return maxSum;
        }

        /// <summary>
        /// Inserts an <see cref="T:IChart"/> into the specified <see cref="T:IWorksheet"/> using the given data range.
        /// </summary>
        /// <param name="worksheet">Target worksheet in which the chart will be created.</param>
        /// <param name="range">Data range (A1 notation) that drives the chart series.</param>
        /// <param name="chartType">String token representing the desired chart type. Unknown values default to <c>Column</c>.</param>
        /// <returns>An <see cref="T:IChart"/> instance associated with the new chart shape.</returns>
        internal static IChartShape CreateXlsIOChart(IWorksheet worksheet, string range, string chartType, double width, double height, int top, int left, ChartInfo chartInfo)
        {
            // Adds a new chart shape to the sheet's chart collection; callers pass the sheet where
            // the chart should appear.
            IChartShape chartShape = worksheet.Charts.Add();

            // Basic configuration
            chartShape.ChartType = GetExcelChartType(chartType);
            // XlsIO builds the shape's series from this range and the orientation flag set next,
            // apart from the Blazor series kept in the store.
            chartShape.DataRange = worksheet.Range[range];
            // Honor row-as-series orientation, if the user has switched it
            chartShape.IsSeriesInRows = chartInfo.IsOrientationSwitched;
            // The Id becomes the shape's name, which is the key later lookups by name depend on.
            chartShape.Name = chartInfo.Id;
            // Width and height are truncated to whole pixels: 480.7 becomes 480.
            chartShape.Width = (int)width;
            chartShape.Height = (int)height;
            chartShape.Top = top;
            chartShape.Left = left;

            // A title is written only when there is text and it is marked visible.
            if (!string.IsNullOrEmpty(chartInfo.ChartTitle) && chartInfo.ChartTitleVisible)
            {
                chartShape.ChartTitle = chartInfo.ChartTitle;
            }
            chartShape.HasLegend = chartInfo.LegendVisible;

            // Legend position is only set when the legend is shown; an unknown position string
            // becomes Bottom.
            if (chartInfo.LegendVisible)
            {
                chartShape.Legend.Position = MapLegendPosition(chartInfo.LegendPosition);
            }

            // Pie / Doughnut charts don't have category/value axes — accessing them throws ArgumentException.
            bool isAxisCapableChartType = !(string.Equals(chartType, "Pie", StringComparison.OrdinalIgnoreCase) || string.Equals(chartType, "Doughnut", StringComparison.OrdinalIgnoreCase));

            // Axis settings are written only for charts that have axes.
            if (isAxisCapableChartType)
            {
                chartShape.PrimaryCategoryAxis.Visible = chartInfo.PrimaryHorizontalAxisVisible;
                chartShape.PrimaryValueAxis.Visible = chartInfo.PrimaryVerticalAxisVisible;
                chartShape.PrimaryValueAxis.HasMajorGridLines = chartInfo.PrimaryMajorHorizontalGridlinesVisible;
                chartShape.PrimaryCategoryAxis.HasMajorGridLines = chartInfo.PrimaryMajorVerticalGridlinesVisible;
                chartShape.PrimaryValueAxis.HasMinorGridLines = chartInfo.PrimaryMinorHorizontalGridlinesVisible;
                chartShape.PrimaryCategoryAxis.HasMinorGridLines = chartInfo.PrimaryMinorVerticalGridlinesVisible;
            }

            // Axis titles are written only when non-empty.
            if (!string.IsNullOrEmpty(chartInfo.PrimaryHorizontalAxisTitle))
            {
                chartShape.PrimaryCategoryAxis.Title = chartInfo.PrimaryHorizontalAxisTitle;
            }

            if (!string.IsNullOrEmpty(chartInfo.PrimaryVerticalAxisTitle))
            {
                chartShape.PrimaryValueAxis.Title = chartInfo.PrimaryVerticalAxisTitle;
            }

            return chartShape;
        }

        /// <summary>
        /// Get the chart id from the chart name.
        /// </summary>
        /// <param name="worksheet">Target worksheet in which the chart exists.</param>
        /// <param name="chartName">Chart name.</param>
        /// <returns>The chart id.</returns>
        internal static string GetChartId(IWorksheet worksheet, string chartName)
        {
            // Spaces are removed from both the chart name and the sheet name before comparing.
            string cleanChartName = chartName.Replace(" ", string.Empty, StringComparison.Ordinal);
            string expectedChartIdPrefix = worksheet.Name.Replace(" ", string.Empty, StringComparison.Ordinal) + "_";
            // The prefix test ignores case, so an Id that already starts with the sheet prefix is
            // not prefixed twice. Example: sheet "Sheet 1" and name "Chart_Line3" give
            // "Sheet1_Chart_Line3", and passing "Sheet1_Chart_Line3" again returns it unchanged.
            return cleanChartName.StartsWith(expectedChartIdPrefix, StringComparison.OrdinalIgnoreCase)
                ? cleanChartName : expectedChartIdPrefix + cleanChartName;
        }

        /// <summary>
        /// Gets the chart type.
        /// </summary>
        /// <param name="chartType">chartType.</param>
        private static ExcelChartType GetExcelChartType(string chartType)
        {
            // Type ids are matched case-insensitively; null or unknown ids become a clustered
            // column chart. GetChartType performs the reverse mapping.
            return (chartType?.ToUpperInvariant()) switch
            {
                "COLUMN" => ExcelChartType.Column_Clustered,
                "STACKEDCOLUMN" => ExcelChartType.Column_Stacked,
                "100STACKEDCOLUMN" => ExcelChartType.Column_Stacked_100,
                "BAR" => ExcelChartType.Bar_Clustered,
                "STACKEDBAR" => ExcelChartType.Bar_Stacked,
                "100STACKEDBAR" => ExcelChartType.Bar_Stacked_100,
                "LINE" => ExcelChartType.Line,
                "STACKEDLINE" => ExcelChartType.Line_Stacked,
                "100STACKEDLINE" => ExcelChartType.Line_Stacked_100,
                "LINEWITHMARKERS" => ExcelChartType.Line_Markers,
                "STACKEDLINEWITHMARKERS" => ExcelChartType.Line_Markers_Stacked,
                "100STACKEDLINEWITHMARKERS" => ExcelChartType.Line_Markers_Stacked_100,
                "AREA" => ExcelChartType.Area,
                "STACKEDAREA" => ExcelChartType.Area_Stacked,
                "100STACKEDAREA" => ExcelChartType.Area_Stacked_100,
                "PIE" => ExcelChartType.Pie,
                "DOUGHNUT" => ExcelChartType.Doughnut,
                "SCATTER" => ExcelChartType.Scatter_Markers,
                _ => ExcelChartType.Column_Clustered,
            };
        }

        /// <summary>
        /// Maps legend position string to an Excel legend position.
        /// </summary>
        /// <param name="position">Legend position value.</param>
        /// <returns>Excel legend position.</returns>
        private static ExcelLegendPosition MapLegendPosition(string position)
        {
            // Null, empty or unknown positions become Bottom; surrounding spaces and case are
            // ignored.
            return (position ?? "Bottom").Trim().ToUpperInvariant() switch
            {
                "TOP" => ExcelLegendPosition.Top,
                "BOTTOM" => ExcelLegendPosition.Bottom,
                "LEFT" => ExcelLegendPosition.Left,
                "RIGHT" => ExcelLegendPosition.Right,
                "CORNER" => ExcelLegendPosition.Corner,
                _ => ExcelLegendPosition.Bottom,
            };
        }



        /// <summary>
        /// Decides which rows and columns of a selection are data. It returns the category column
        /// (−1 when none), the value columns, whether the first row is a header and the first data
        /// row. Example: A1:C4 with text headers, names in A and numbers in B and C gives category
        /// A, values [B, C], header true, first data row 2.
        /// </summary>
        private static (int categoryColumn, List<int> valueColumn, bool hasHeader, int firstDataRow) ResolveAxisColumns(
            IWorksheet worksheet, int[] indexes)
        {
            //  Dimension calc ----
            // Number of columns in selection = right - left + 1
            int numColumns = indexes[3] - indexes[1] + 1;
            // A one-row selection never has a header, so its single row is always data.
            int numDataRows = indexes[2] - indexes[0] + 1;

            // Check whether the selection holds only non-numeric values
            bool stringCheck = IsAllStringRange(worksheet, indexes);


            // A merged top-left cell turns off category detection, so every selected column
            // becomes a value column.
            IRange startingCell = worksheet.Range[indexes[0], indexes[1]];

            // A data row is a header if it "looks like" text more than it "looks like" data
            bool hasHeader = numDataRows > 1
                         && IsHeaderRow(
                                worksheet: worksheet,
                                row: indexes[0],
                                startCol: indexes[1],
                                endCol: indexes[3]);

            // This is the row every builder and axis helper starts reading from.
            int firstDataRow = hasHeader ? indexes[0] + 1 : indexes[0];

            //  Detect category column ----
            // Only check columns if we have more than 1 data column AND no merged area
            int categoryColumn = -1;
            // One column can only be a value column, never a category.
            if (numColumns != 1)
            {
                if (startingCell.MergeArea == null)
                {
                    // Scan columns left-to-right; pick the first that's "category-like"
                    for (int col = indexes[1]; col <= indexes[3]; col++)
                    {
                        // Columns are scanned left to right and the first that is mostly text or
                        // dates wins; a text column further right is not chosen if an earlier one
                        // qualifies.
                        if (IsPredominantlyCategoryColumn(worksheet, firstDataRow, indexes[2], col))
                        {
                            categoryColumn = col;
                            break;
                        }
                    }
                }
            }
            //  Build value column list ----
            var valueColumn = new List<int>();
            for (int col = indexes[1]; col <= indexes[3]; col++)
            {
                // Every selected column other than the category column becomes a value column, in
                // left-to-right order.
                if (col != categoryColumn) valueColumn.Add(col);
            }
            // If no category detected, treat the full span as value columns
            if (categoryColumn == -1)
            {
                // With no category column the list covers every selected column.
                valueColumn = Enumerable.Range(indexes[1], numColumns).ToList();
            }

            return (categoryColumn, valueColumn, hasHeader, firstDataRow);
        }

        /// <summary>
        /// True only when the range holds at least one value and none of them parses as a number;
        /// an empty range gives false.
        /// </summary>
        private static bool IsAllStringRange(IWorksheet worksheet, int[] indexes)
        {
            bool containsString = false;
            for (int row = indexes[0]; row <= indexes[2]; row++)
            {
                for (int col = indexes[1]; col <= indexes[3]; col++)
                {
                    // Value2 is read directly, so formula cells are judged by Value2 and not by
                    // their computed value.
                    object value = worksheet.Range[row, col].Value2;
                    if (value != null)
                    {
                        containsString = true;
                        // The first value that parses as a double ends the scan with false.
                        if (double.TryParse(value.ToString(), out double _))
                        {
                            return false;
                        }
                    }
                }
            }
            return containsString;
        }

        /// <summary>
        /// Determines whether the selected range contains a predominantly category column (text or date)
        /// </summary>
        /// <param name="worksheet">The Worksheet object.</param>
        /// <param name="startRow">Index of start row</param>
        /// <param name="endRow">Index of end row</param>
        /// <param name="col">Index of column</param>
        /// <returns>Boolean type object for predominant data column.</returns>
        private static bool IsPredominantlyCategoryColumn(IWorksheet worksheet, int startRow, int endRow, int col)
        {
            // An empty row span, as for a header-only selection, has no categories.
            if (startRow > endRow)
            {
                return false;
            }

            // Date-formatted cells count as categories, since dates are placed on the X axis.
            int categoryCnt = 0, numericCnt = 0;
            for (int row = startRow; row <= endRow; row++)
            {
                string nf = SafeGetNumberFormat(worksheet, row, col);
                // A date format wins before the value is read, so a date column is a category
                // column even if its cells hold serial numbers.
                if (ClassifyNumberFormat(nf) == CellFormating.Date)
                {
                    categoryCnt++;
                    continue;
                }

                string cellAddress = SpreadsheetUtils.GetCellAddress(row, col);
                IRange cell = worksheet.Range[cellAddress];
                bool isFormula = cell.Formula != null;
                // Formula cells are judged by their computed value.
                object value = isFormula
                    ? (cell as RangeImpl).FormulaValue
                    : (cell != null ? cell.Value2 : null);

                // Blank cells count toward neither side.
                if (value == null || value is string sVal && string.IsNullOrWhiteSpace(sVal))
                {
                    continue;
                }

                if (IsNumericValue(value))
                {
                    numericCnt++;
                }
                else
                {
                    categoryCnt++;
                }
            }

            // Needs at least one category cell, and ties go to category: 2 text cells and 2
            // numbers make a category column, 1 text and 2 numbers do not.
            return categoryCnt > 0 && categoryCnt >= numericCnt;
        }

        /// <summary>   
        /// Converts an Excel cell value to a DateTime?. Handles native Excel serial dates (as double)
        /// and string representations. Returns null when conversion fails or value is empty.
        /// </summary>
        /// <param name="value">The value of the cell.</param>
        /// <returns>Nullable DateTime.</returns>
        private static DateTime? ConvertCellValueToDateTime(object value)
        {
            // Null means the cell is empty; callers treat that as no date.
            if (value == null)
            {
                return null;
            }

            if (value is DateTime dtVal)
            {
                return dtVal;
            }

            // Doubles are OLE Automation serial dates and are converted directly.
            if (value is double dVal)
            {
                return DateTime.FromOADate(dVal);
            }

            // Other values are parsed as numbers in the current culture; text that is a formatted
            // date rather than a number is not parsed and yields null.
            if (double.TryParse(value.ToString(), out double parsed))
            {
                return DateTime.FromOADate(parsed);
            }
            return null;
        }


        /// <summary>
        /// Resolves the category value of a single data row.
        /// </summary>
        /// <param name="worksheet">The <see cref="IWorksheet"/> containing the chart source data.</param>
        /// <param name="row">Worksheet row index from which to read the value.</param>
        /// <param name="col">Column index of the category column.</param>
        /// <returns>
        /// A DateTime for date-formatted cells; otherwise the cell's display text.
        /// </returns>
        private static object GetCategoryValue(IWorksheet worksheet, int row, int col)
        {
            // Only a date number format makes the category a DateTime; everything else is shown as
            // the cell's display text.
            CellFormating colFormat = ClassifyNumberFormat(SafeGetNumberFormat(worksheet, row, col));
            if (colFormat == CellFormating.Date)
            {
                return ConvertCellValueToDateTime(worksheet.Range[row, col].Value2);
            }

            // Display text keeps the category exactly as the sheet shows it, including number
            // formatting.
            return worksheet.Range[row, col].DisplayText;
        }

        /// <summary>
        /// Tries to get a numeric value from a cell; date-formatted cells yield null.
        /// </summary>
        private static double? TryGetNumericFromCell(IWorksheet worksheet, int rowIndex, int columnIndex)
        {
            // Returns null only for a missing sheet or cell or a date-formatted cell; blanks and
            // non-numeric text give 0, so callers that test HasValue treat those as data.
            if (worksheet == null)
            {
                return null;
            }
            IRange cell = worksheet.Range[rowIndex, columnIndex];
            if (cell == null)
            {
                return null;
            }

            // Guard: a cell with a date/time number format (e.g. dd-MM-yyyy, HH:mm) must not be
            // trusted as a numeric value.
            string numFmt = (cell.CellStyle as IExtendedFormat)?.NumberFormat ?? cell.NumberFormat;
            // "General" and empty formats skip classification, since they can never be Date.
            if (!string.IsNullOrEmpty(numFmt) && !string.Equals(numFmt, "General", StringComparison.OrdinalIgnoreCase))
            {
                var fmtClass = ClassifyNumberFormat(numFmt);
                // Date-formatted cells return null so they are not plotted as plain numbers; time
                // formats classify as Time and are read as numbers.
                if (fmtClass == CellFormating.Date)
                {
                    return null;
                }
            }

            bool isFormula = cell.Formula != null;
            // Formula cells are read by their computed value, so a formula cell plots its result.
            object cellValue = isFormula
                ? (cell as RangeImpl).FormulaValue
                : (cell != null ? cell.Value2 : null);

            if (cellValue == null)
            {
                // A blank cell counts as 0, which is why a blank cell still adds a 0-valued point.
                return 0;
            }

            if (cellValue is double dVal)
            {
                return dVal;
            }

            if (cellValue is int iVal)
            {
                return (double)iVal;
            }

            if (cellValue is DateTime date)
            {
                return date.ToOADate();
            }
            // Numeric text is parsed in the current culture.
            if (double.TryParse(cellValue.ToString(), out double parsed))
            {
                return parsed;
            }
            // Text that is not a number is plotted as 0.
            return 0;
        }

        /// <summary>
        /// Gets the min/max date range for a column within a row span.
        /// </summary>
        private static (DateTime Min, DateTime Max) GetColumnDateTimeRange(IWorksheet worksheet, int startRowIndex, int endRowIndex, int columnIndex)
        {
            // MaxValue and MinValue are sentinels, so any real date replaces them on the first
            // comparison.
            DateTime columnMin = DateTime.MaxValue;
            DateTime columnMax = DateTime.MinValue;
            int colCount = 0;
            for (int row = startRowIndex; row <= endRowIndex; row++)
            {
                // Only cells with a date number format give a value; other cells are ignored.
                DateTime? dateValue = TryGetDateTimeFromCell(worksheet, row, columnIndex);
                if (dateValue.HasValue)
                {
                    if (dateValue.Value < columnMin)
                    {
                        columnMin = dateValue.Value;
                    }
                    if (dateValue.Value > columnMax)
                    {
                        columnMax = dateValue.Value;
                    }
                    colCount++;
                }
            }
            // No date found: the sentinels are returned unchanged, and ConfigureXAxisForDateFormat
            // turns them into open bounds.
            if (colCount == 0)
            {
                return (DateTime.MaxValue, DateTime.MinValue);
            }
            // A single distinct date would give a zero-length axis, so the maximum is moved one
            // day past it.
            if (columnMin == columnMax)
            {
                columnMax = columnMin.AddDays(1); // Avoid zero-length axis
            }
            return (columnMin, columnMax);
        }

        /// <summary>
        /// Gets the min/max numeric range for a column within a row span.
        /// </summary>
        private static (double Min, double Max) GetColumnNumericRange(IWorksheet worksheet, int startRowIndex, int endRowIndex, int columnIndex)
        {
            // Infinities are sentinels replaced by the first value read.
            double? columnMin = double.PositiveInfinity;
            double? columnMax = double.NegativeInfinity;
            int colCount = 0;
            for (int row = startRowIndex; row <= endRowIndex; row++)
            {
                // Blank cells read as 0, so they take part in the range: values 5, blank, 9 give
                // the range 0 to 9.
                double? valueValue = TryGetNumericFromCell(worksheet, row, columnIndex);
                if (valueValue != null)
                {
                    if (valueValue < columnMin)
                    {
                        columnMin = valueValue;
                    }
                    if (valueValue > columnMax)
                    {
                        columnMax = valueValue;
                    }
                    colCount++;
                }
            }
            // NaN marks a column with no numeric cell, which the caller turns into open bounds.
            if (colCount == 0)
            {
                return (double.NaN, double.NaN);
            }
            // Equal bounds are widened by 1, so a column of 4s gives the range 4 to 5.
            if (columnMin == columnMax)
            {
                columnMax = columnMin + 1; // Avoid zero-length axis
            }
            return (columnMin.Value, columnMax.Value);
        }

        /// <summary>
        /// Classifies a value column by number-format heuristics and actual value types.
        /// </summary>
        private static CellFormating ClassifyValueColumn(IWorksheet worksheet, int startRowIndex, int endRowIndex, int columnIndex)
        {
            // An empty row span gives General, so its values are read as text-or-number.
            if (startRowIndex > endRowIndex)
            {
                return CellFormating.General;
            }

            // A column is classified as Number, Date or General only, even when its cells use
            // currency, percentage or decimal formats.
            int dateCnt = 0, numCnt = 0, strCnt = 0;
            for (int row = startRowIndex; row <= endRowIndex; row++)
            {
                string nf = SafeGetNumberFormat(worksheet, row, columnIndex);
                // An empty format counts as General.
                CellFormating cat = string.IsNullOrEmpty(nf) ? CellFormating.General : ClassifyNumberFormat(nf);
                if (cat == CellFormating.Date)
                {
                    dateCnt++;
                    continue;
                }

                object val = worksheet.Range[row, columnIndex].Value2;
                // Blank cells add to no count, so a column of blanks ends up General.
                if (val == null || val is string sVal && string.IsNullOrWhiteSpace(sVal))
                {
                    continue;
                }

                // Numbers are detected from the value text, so a currency- or percentage-formatted
                // number counts as a number here.
                if (IsNumericValue(val))
                {
                    numCnt++;
                }
                else
                {
                    strCnt++;
                }
            }

            // Numbers win ties with dates and text: 2 numbers and 2 dates give Number.
            if (numCnt >= dateCnt && numCnt >= strCnt && numCnt > 0)
            {
                return CellFormating.Number;
            }

            // Dates win ties with text: 1 date and 1 text cell give Date.
            if (dateCnt >= strCnt && dateCnt > 0)
            {
                return CellFormating.Date;
            }

            return CellFormating.General;
        }

        /// <summary>    
        /// Tries to parse a DateTime from a cell, strictly checking that the number format is a date/time.
        /// </summary>
        /// <param name="worksheet">The worksheet object.</param>
        /// <param name="rowIndex">The row index of the cell.</param>
        /// <param name="columnIndex">The column index of the cell.</param>
        /// <returns>Nullable DateTime.</returns>
        private static DateTime? TryGetDateTimeFromCell(IWorksheet worksheet, int rowIndex, int columnIndex)
        {
            // Unlike TryGetNumericFromCell, this returns a value only for cells with an explicit
            // date number format.
            if (worksheet == null)
            {
                return null;
            }
            IRange cell = worksheet.Range[rowIndex, columnIndex];
            if (cell == null)
            {
                return null;
            }

            string numFmt = (cell.CellStyle as IExtendedFormat)?.NumberFormat ?? cell.NumberFormat;
            // Empty, "General" or non-date formats give null, whatever the value, so a serial
            // number in a General cell is never read as a date.
            if (string.IsNullOrEmpty(numFmt) ||
                string.Equals(numFmt, "General", StringComparison.OrdinalIgnoreCase) ||
                ClassifyNumberFormat(numFmt) != CellFormating.Date)
            {
                return null;
            }

            // Value2 is read first, with Value as a fallback when it is null.
            return ConvertCellValueToDateTime(cell.Value2 ?? cell.Value);
        }

        /// <summary>
        /// Extracts a Y-value from a cell, handling date, string numeric, and numeric formats uniformly.
        /// </summary>
        private static double? ExtractYValue(IWorksheet worksheet, int rowIndex, int columnIndex, CellFormating format)
        {
            // Date columns go through the strict date check; a cell without a date format yields
            // null and drops the point.
            if (format == CellFormating.Date)
            {
                var dt = TryGetDateTimeFromCell(worksheet, rowIndex, columnIndex);
                return dt?.ToOADate();
            }

            // Handle string columns explicitly
            if (format == CellFormating.General)
            {
                IRange cell = worksheet.Range[rowIndex, columnIndex];
                // General columns read formula results by their computed value.
                object val = !string.IsNullOrEmpty(cell.Formula)
                    ? (cell as RangeImpl)?.FormulaValue
                    : (object)cell.Value2;

                // Blank cells in a text column become 0 points rather than being skipped.
                if (val == null || val is string sVal && string.IsNullOrWhiteSpace(sVal))
                {
                    return 0;
                }

                // Try to parse numeric strings
                if (double.TryParse(Convert.ToString(val, CultureInfo.CurrentCulture), out double parsedNum))
                {
                    // Numeric text in a General column is plotted as its number, e.g. the text
                    // "12" plots as 12.
                    return parsedNum;
                }
            }

            // Everything else, including non-numeric text that fell through above, goes through
            // TryGetNumericFromCell, which gives 0 for such text.
            return TryGetNumericFromCell(worksheet, rowIndex, columnIndex);
        }

        /// <summary>
        /// Returns true when all non-empty cells in the range are text (no numeric values).
        /// </summary>
        private static bool IsTextColumn(IWorksheet worksheet, int startRow, int endRow, int col)
        {
            // A null sheet or empty row span is not treated as text.
            if (worksheet == null || startRow > endRow)
            {
                return false;
            }
            bool hasText = false, hasNumeric = false;
            for (int r = startRow; r <= endRow; r++)
            {
                string cellAdd = SpreadsheetUtils.GetCellAddress(r, col);
                IRange cell = worksheet.Range[cellAdd];
                bool isFormula = cell.Formula != null;
                // Formula cells are judged by their computed value.
                object val = cell != null ? (isFormula
                        ? (cell as RangeImpl).FormulaValue
                        : (cell != null ? cell.Value2 : null))
                    : null;

                // Null and blank cells are skipped so they do not affect the result.
                if (val == null)
                {
                    continue;
                }

                if (val is string sV && string.IsNullOrWhiteSpace(sV))
                {
                    continue;
                }

                if (IsNumericValue(val))
                {
                    hasNumeric = true;
                }
                else
                {
                    hasText = true;
                }
            }

            // True only when some text was found and no number: "A", blank, "B" gives true, and
            // "A", 3 gives false.
            return hasText && !hasNumeric;
        }

        /// <summary>
        /// Aggregates worksheet number formats across a range to detect predominant formats.
        /// </summary>
        private static (bool allStringValues, bool allDate, bool allTime, bool allNumeric, bool allCurrency, bool allPercentage, bool hasFraction) GetRangeFormats(
            IWorksheet worksheet, int startRowIndex, int startColumnIndex, int endRowIndex, int endColumnIndex)
        {
            // Every flag means "at least one cell of this kind was seen", although the caller's
            // names read "all".
            bool allString = false;
            bool hasDate = false;
            bool hasTime = false;
            bool hasNum = false;
            bool hasCurr = false;
            bool hasPct = false;
            bool hasFrac = false;
            for (int row = startRowIndex; row <= endRowIndex; row++)
            {
                for (int col = startColumnIndex; col <= endColumnIndex; col++)
                {
                    IRange c = worksheet.Range[row, col];
                    object cellVal = c.Value2;
                    // Blank cells are skipped so an empty cell does not set the text flag.
                    if (cellVal == null || cellVal is string sV && string.IsNullOrWhiteSpace(sV))
                    {
                        continue;
                    }

                    string nf = SafeGetNumberFormat(worksheet, row, col);
                    // Unformatted cells are classed by their value: numbers set the numeric flag,
                    // anything else the text flag.
                    if (string.IsNullOrEmpty(nf))
                    {
                        if (IsNumericValue(cellVal))
                        {
                            hasNum = true;
                        }
                        else
                        {
                            allString = true;
                        }
                    }
                    else
                    {
                        CellFormating classified = ClassifyNumberFormat(nf);
                        switch (classified)
                        {
                            // A General-classified format, such as text-only formats, is also
                            // judged by the value.
                            case CellFormating.General:
                                if (IsNumericValue(cellVal))
                                {
                                    hasNum = true;
                                }
                                else
                                {
                                    allString = true;
                                }
                                break;
                            case CellFormating.Date:
                                hasDate = true;
                                break;
                            case CellFormating.Time:
                                hasTime = true;
                                break;
                            case CellFormating.Number:
                            case CellFormating.Decimal:
                                hasNum = true;
                                break;
                            case CellFormating.Currency:
                                // Currency and percentage cells set the numeric flag as well, so
                                // they count as numbers for the Y-axis choice.
                                hasCurr = true;
                                hasNum = true;
                                break;
                            case CellFormating.Percentage:
                                hasPct = true;
                                hasNum = true;
                                break;
                            case CellFormating.Fraction:
                                hasFrac = true;
                                hasNum = true;
                                break;
                        }
                    }
                }
            }

            return (allString, hasDate, hasTime, hasNum, hasCurr, hasPct, hasFrac);
        }

        /// <summary>
        /// Safely retrieves a cell's NumberFormat, returning null when unavailable or General.
        /// </summary>
        private static string SafeGetNumberFormat(IWorksheet worksheet, int row, int col)
        {
            if (worksheet == null)
            {
                return null;
            }
            IRange cell = worksheet.Range[row, col];
            if (cell == null)
            {
                return null;
            }
            // The style's number format is preferred, with the cell's own format as fallback.
            string value = (cell.CellStyle as IExtendedFormat)?.NumberFormat ?? cell.NumberFormat;

            // "General" is turned into null so callers handle it the same as no format.
            if (string.IsNullOrEmpty(value) || string.Equals(value, "General", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            return value;
        }

        /// <summary>
        /// Classifies a number format string into a high-level category, checked top to bottom.
        /// </summary>
        private static CellFormating ClassifyNumberFormat(string numberFormat)
        {
            // Null or empty formats classify as General.
            if (string.IsNullOrEmpty(numberFormat))
            {
                return CellFormating.General;
            }
            string norm = numberFormat.Trim();

            // Date and time tokens are matched in upper case, so "dd" and "DD" are treated alike.
            string upper = norm.ToUpperInvariant();
            // A date token must stand apart from other letters; see ContainsDate. Two-letter "MM"
            // is not a token, since it also means minutes.
            bool hasDate = ContainsDate(upper, "YYYY")
                        || ContainsDate(upper, "YY")
                        || ContainsDate(upper, "MMM")
                        || ContainsDate(upper, "DDDD")
                        || ContainsDate(upper, "DDD")
                        || ContainsDate(upper, "DD")
                        || ContainsDate(upper, "D ");
            // A time token makes the format Time only when no date token is present: "h:mm AM/PM"
            // is Time, while a format with "yyyy" plus "h:mm" is Date.
            if ((upper.Contains("H:", StringComparison.Ordinal) || upper.Contains("HH:", StringComparison.Ordinal) || upper.Contains("AM/PM", StringComparison.Ordinal) || upper.Contains("A/P", StringComparison.Ordinal)) && !hasDate)
            {
                return CellFormating.Time;
            }

            if (hasDate)
            {
                return CellFormating.Date;
            }

            // Currency symbols win over the checks below, so a currency format with decimals is
            // Currency, not Decimal.
            if (norm.Contains('$', StringComparison.Ordinal) || norm.Contains('€', StringComparison.Ordinal) ||
                norm.Contains('£', StringComparison.Ordinal) || norm.Contains('¥', StringComparison.Ordinal) || norm.Contains('₁', StringComparison.Ordinal))
            {
                return CellFormating.Currency;
            }

            // A slash with digit placeholders marks a fraction format such as "# ?/?".
            if (norm.Contains('/', StringComparison.Ordinal) && (norm.Contains('?', StringComparison.Ordinal) || norm.Contains('#', StringComparison.Ordinal)))
            {
                return CellFormating.Fraction;
            }

            // Only a trailing percent sign counts, so "0.00%" is Percentage and not Decimal.
            if (norm.EndsWith('%'))
            {
                return CellFormating.Percentage;
            }

            // A decimal point with digit placeholders, e.g. "#,##0.00", is Decimal.
            if (norm.Contains('.', StringComparison.Ordinal) && (norm.Contains('0', StringComparison.Ordinal) || norm.Contains('#', StringComparison.Ordinal)))
            {
                return CellFormating.Decimal;
            }

            // Remaining formats with digit placeholders, e.g. "0" or "#,##0", are Number; anything
            // else, such as "@", is General.
            if (norm.Contains('0', StringComparison.Ordinal) || norm.Contains('#', StringComparison.Ordinal))
            {
                return CellFormating.Number;
            }
            return CellFormating.General;
        }

        /// <summary>
        /// Checks for a date token and verifies there are no letters before or after it.
        /// </summary>
        /// <param name="stack">String.</param>
        /// <param name="index">The index value.</param>
        /// <returns>Boolean value.</returns>
        private static bool ContainsDate(string stack, string index)
        {
            // Checks each occurrence in turn until one is found with no letter on either side.
            int startIndex = 0;
            int foundIndex;
            while ((foundIndex = stack.IndexOf(index, startIndex, StringComparison.Ordinal)) >= 0)
            {
                // The token "YY" inside "YYYY" is found at index 0 with a letter after it and
                // rejected, then at index 2 with a letter before it and rejected, so "YY" matches
                // only a standalone two-letter year.
                bool letterBefore = foundIndex > 0 && char.IsLetter(stack[foundIndex - 1]);
                int endPos = foundIndex + index.Length;
                bool letterAfter = endPos < stack.Length && char.IsLetter(stack[endPos]);
                if (!letterBefore && !letterAfter)
                {
                    return true;
                }
                // The search resumes after the rejected match, so overlapping occurrences that
                // start inside it are not examined.
                startIndex = endPos;
            }

            return false;
        }

        /// <summary>
        /// Determines whether a specific row should be treated as a header row for chart generation.
        /// </summary>
        internal static bool IsHeaderRow(IWorksheet worksheet, int row, int startCol, int endCol)
        {
            // Counts text against numbers across one row and also collects the distinct non-blank
            // text values.
            int textCount = 0, numCount = 0;
            HashSet<string> distinctValues = new HashSet<string>();
            for (int col = startCol; col <= endCol; col++)
            {
                string cellAdd = SpreadsheetUtils.GetCellAddress(row, col);
                IRange cell = worksheet.Range[cellAdd];
                bool isFormula = cell.Formula != null;
                // Formula cells are judged by their computed value.
                object val = isFormula
                    ? (cell as RangeImpl).FormulaValue
                    : (cell != null ? cell.Value2 : null);
                string nf = SafeGetNumberFormat(worksheet, row, col);
                // Date-formatted cells count as data, so a row of dates is never a header.
                if (ClassifyNumberFormat(nf) == CellFormating.Date)
                {
                    numCount++;
                    continue;
                }

                if (IsNumericValue(val))
                {
                    numCount++;
                }
                else
                {
                    // Blank cells count as text but add no distinct value; they tip close cases
                    // toward a header without making one on their own.
                    textCount++;
                    if (val != null)
                    {
                        string sVal = val.ToString();
                        if (!string.IsNullOrWhiteSpace(sVal))
                        {
                            distinctValues.Add(sVal);
                        }
                    }
                }
            }
            if (textCount == 0)
            {
                return false;
            }

            // At least one non-blank text cell is needed: a row of blanks and numbers, such as
            // blank, blank, 5, is not a header.
            if (distinctValues.Count == 0)
            {
                return false;
            }

            // A header may hold numbers but not more numbers than text: "Name", blank, 10 gives 2
            // text and 1 number, so it is a header.
            if (numCount > textCount)
            {
                return false;
            }

            return true;
        }



        /// <summary>
        /// Determines whether a worksheet value should be treated as numeric using invariant number syntax.
        /// </summary>
        private static bool IsNumericValue(object value)
        {
            // Accepts an optional minus, digits, an optional '.' fraction part and an optional
            // "/number" part: "12", "-3.5" and "1/4" match, but "1,000", "1e5", "+2" and ".5" do
            // not.
            return value != null && Regex.IsMatch(value.ToString().Trim(), @"^-?\d+(\.\d+)?(\/-?\d+(\.\d+)?)?$");

        }

        /// <summary>
        /// Empties the chart store and drops the spreadsheet reference; the XlsIO shapes belong to
        /// the workbook and are left as they are.
        /// </summary>
        internal void Dispose()
        {
            _charts?.Clear();
            _parent = null;
        }

        /// <summary>
        /// Clipboard slot holding cloned chart data between copy or cut and paste; null when
        /// nothing can be pasted.
        /// </summary>
        internal CopiedChartInfo CopiedChartInfo { get; set; }

        internal string SelectedChartId { get; set; }

        /// <summary>
        /// Records the chart's state before an edit. Call it before changing chartInfo, because the
        /// clone taken here is what undo restores.
        /// </summary>
        private void PushChartHistory(
            ChartInfo chartInfo,
            ChartOperationType operationType,
            string transactionTitle,
            bool cloneSeries,
            string axis = null,
            string optionAxis = null)
        {
            // The ChartInfo is cloned so later edits to the stored object do not alter the history
            // entry.
            ChartInfo chartInfoOld = ChartInfoCloner.Clone(chartInfo);
            // Series are deep-copied only when the edit rebuilds or retypes them, as for
            // orientation and type changes; other edits keep the live series object.
            ChartSeriesData seriesDataOld = cloneSeries
                ? (GetChartData(chartInfo.Id) == null ? null : ChartSeriesDataCloner.Clone(GetChartData(chartInfo.Id)))
                : GetChartData(chartInfo.Id);

            _parent.HistoryManagerModule.BeginTransaction(transactionTitle);
            // The current geometry is recorded as the "old" position and size alongside the cloned
            // settings.
            _parent.HistoryManagerModule.Push(new ChartCommand(this, _parent, _parent.ActiveSheet, operationType, chartInfoOld, seriesDataOld, axis, optionAxis, topOld: chartInfo.Top, leftOld: chartInfo.Left, widthOld: chartInfo.Width, heightOld: chartInfo.Height));
        }

        /// <summary>
        /// Finishes an edit: stores the changed ChartInfo with its current series, writes the
        /// settings to the XlsIO shape and raises AddChartUpdate. isChartType tells listeners the
        /// chart's type changed.
        /// </summary>
        private void PersistChartUpdate(ChartInfo chartInfo, bool isChartType = false)
        {
            ChartSeriesData seriesData = GetChartData(chartInfo.Id);
            AddOrUpdateChart(chartInfo, seriesData);
            ApplyChartInfoToXlsIOChart(chartInfo);
            _parent.EventAggregator.Notify("AddChartUpdate", new { chartInfo.Id, isChartType });
        }

        /// <summary>
        /// Applies a chart-element menu choice. menuId selects the kind of change and text carries
        /// the option, such as a legend side. Each case records history before the helper changes
        /// the stored ChartInfo.
        /// </summary>
        internal async Task UpdateAddChartAsync(string chartId, string text, string menuId)
        {
            // GetChartInfo returns the stored object itself, so the helpers below change the same
            // ChartInfo that PersistChartUpdate writes back.
            ChartInfo info = _parent.ChartController.GetChartInfo(chartId);
            if (info == null)
            {
                return;
            }

            switch (menuId)
            {
                case "LegendsNone":
                case "LegendsLeft":
                case "LegendsTop":
                case "LegendsBottom":
                case "LegendsRight":
                    PushChartHistory(info, ChartOperationType.UpdateLegend, "Update Chart", cloneSeries: false, axis: null, optionAxis: null);
                    await UpdateChartLegendAsync(chartId, text).ConfigureAwait(false);
                    break;
                case "ChartTitleNone":
                case "ChartTitleAboveChart":
                    PushChartHistory(info, ChartOperationType.UpdateTitle, "Update Chart", cloneSeries: false, axis: null, optionAxis: null);
                    await UpdateChartTitleAsync(chartId, text).ConfigureAwait(false);
                    break;
                case "DataLabelsNone":
                case "DataLabelsInsideBase":
                case "DataLabelsOutsideEnd":
                case "DataLabelsCenter":
                case "DataLabelsInsideEnd":
                    PushChartHistory(info, ChartOperationType.UpdateDataLabels, "Update Chart", cloneSeries: false, axis: null, optionAxis: null);
                    await UpdateChartDataLabelsAsync(chartId, text).ConfigureAwait(false);
                    break;
                case "GridlinesPrimaryMajorHorizontal":
                case "GridlinesPrimaryMinorHorizontal":
                case "GridlinesPrimaryMajorVertical":
                case "GridlinesPrimaryMinorVertical":
                    // The gridline menu id is stored with the history entry so undo knows which
                    // gridline was flipped.
                    PushChartHistory(info, ChartOperationType.ToggleGridlines, "Update Chart", cloneSeries: false, axis: null, optionAxis: menuId);
                    await ToggleGridlinesAsync(chartId, text).ConfigureAwait(false);
                    break;
                case "PhAxes":
                case "PvAxes":
                    // Maps the menu id to the axis name that ToggleAxisVisibilityAsync and the
                    // history entry expect.
                    string axis = menuId switch
                    {
                        "PhAxes" => "PrimaryHorizontal",
                        "PvAxes" => "PrimaryVertical",
                        _ => null
                    };
                    PushChartHistory(info, ChartOperationType.ToggleAxisVisibility, "Update Chart", cloneSeries: false, axis: axis, optionAxis: null);
                    await ToggleAxisVisibilityAsync(chartId, axis).ConfigureAwait(false);
                    break;
            }

            // Runs for every menu id, including unknown ones, which then store and sync the chart
            // unchanged and leave no history entry.
            PersistChartUpdate(info);
        }

        /// <summary>
        /// Sets visibility and side from the option text, ignoring case and surrounding spaces;
        /// unknown text leaves the chart as it was.
        /// </summary>
        internal async Task UpdateChartLegendAsync(string chartId, string legendOption)
        {
            ChartInfo chartInfo = _parent.ChartController.GetChartInfo(chartId);
            switch (legendOption.Trim().ToUpperInvariant())
            {
                case "NONE":
                    chartInfo.LegendVisible = false;
                    // Hiding the legend leaves LegendPosition as it was.
                    chartInfo.LegendPosition = chartInfo.LegendPosition;
                    break;
                case "RIGHT":
                    chartInfo.LegendVisible = true;
                    chartInfo.LegendPosition = "Right";
                    break;
                case "LEFT":
                    chartInfo.LegendVisible = true;
                    chartInfo.LegendPosition = "Left";
                    break;
                case "BOTTOM":
                    chartInfo.LegendVisible = true;
                    chartInfo.LegendPosition = "Bottom";
                    break;
                case "TOP":
                    chartInfo.LegendVisible = true;
                    chartInfo.LegendPosition = "Top";
                    break;
            }
        }

        /// <summary>
        /// Spaces are removed before matching, so "Above Chart" and "AboveChart" both match.
        /// </summary>
        internal async Task UpdateChartTitleAsync(string chartId, string titleOption)
        {
            ChartInfo chartInfo = _parent.ChartController.GetChartInfo(chartId);
            switch (titleOption.Replace(" ", string.Empty, StringComparison.Ordinal).Trim().ToUpperInvariant())
            {
                case "NONE":
                    chartInfo.ChartTitleVisible = false;
                    break;

                // Only marks the title visible and asks the UI for the title dialog; the text
                // itself is set later by SetChartTitleAsync.
                case "ABOVECHART":
                    chartInfo.ChartTitleVisible = true;
                    _parent.EventAggregator.Notify("ShowChartAxisTitleDialog", new Tuple<string, string>(chartId, "ChartTitle"));
                    break;
            }
        }

        /// <summary>
        /// The position names are the ones MapDataLabelPosition later turns into XlsIO positions;
        /// unknown text changes nothing.
        /// </summary>
        internal async Task UpdateChartDataLabelsAsync(string chartId, string dataLabelOption)
        {
            ChartInfo chartInfo = _parent.ChartController.GetChartInfo(chartId);
            switch (dataLabelOption.Replace(" ", string.Empty, StringComparison.Ordinal).Trim().ToUpperInvariant())
            {
                case "NONE":
                    chartInfo.DataLabelsVisible = false;
                    chartInfo.DataLabelPosition = "None";
                    break;
                case "CENTER":
                    chartInfo.DataLabelsVisible = true;
                    chartInfo.DataLabelPosition = "Center";
                    break;
                case "INSIDEEND":
                    chartInfo.DataLabelsVisible = true;
                    chartInfo.DataLabelPosition = "InsideEnd";
                    break;
                case "INSIDEBASE":
                    chartInfo.DataLabelsVisible = true;
                    chartInfo.DataLabelPosition = "InsideBase";
                    break;
                case "OUTSIDEEND":
                    chartInfo.DataLabelsVisible = true;
                    chartInfo.DataLabelPosition = "OutsideEnd";
                    break;
            }
        }

        /// <summary>
        /// Sets the chart title.
        /// </summary>
        /// <param name="chartId">Chart id.</param>
        /// <param name="title">Title value.</param>
        internal async Task SetChartTitleAsync(string chartId, string title)
        {
            // Sets the title text and makes it visible, with a history entry recorded first.
            ChartInfo chartInfo = _parent.ChartController.GetChartInfo(chartId);
            if (string.IsNullOrEmpty(chartId) || chartInfo == null)
            {
                return;
            }
            // A null title becomes empty; an empty title leaves no XlsIO title, since
            // ApplyChartInfoToXlsIOChart writes one only for non-empty text.
            string titleVal = (title ?? string.Empty).Trim();
            PushChartHistory(chartInfo, ChartOperationType.SetTitle, "Set Chart Title", cloneSeries: false, axis: null, optionAxis: null);
            chartInfo.ChartTitle = titleVal;
            chartInfo.ChartTitleVisible = true;
            PersistChartUpdate(chartInfo);
        }



        /// <summary>
        /// Flips one gridline flag; each call inverts the current state, so calling it twice
        /// restores it.
        /// </summary>
        internal async Task ToggleGridlinesAsync(string chartId, string gridlineOption)
        {
            ChartInfo chartInfo = _parent.ChartController.GetChartInfo(chartId);
            // Names may contain spaces, e.g. "Primary Major Horizontal"; matching is
            // case-sensitive, and any other name returns without change.
            if (!(gridlineOption.Replace(" ", string.Empty, StringComparison.Ordinal) == "PrimaryMajorHorizontal" ||
                gridlineOption.Replace(" ", string.Empty, StringComparison.Ordinal) == "PrimaryMinorHorizontal" ||
                gridlineOption.Replace(" ", string.Empty, StringComparison.Ordinal) == "PrimaryMajorVertical" ||
                gridlineOption.Replace(" ", string.Empty, StringComparison.Ordinal) == "PrimaryMinorVertical"))
            {
                return;
            }
            switch (gridlineOption.Replace(" ", string.Empty, StringComparison.Ordinal))
            {
                case "PrimaryMajorHorizontal":
                    chartInfo.PrimaryMajorHorizontalGridlinesVisible = !chartInfo.PrimaryMajorHorizontalGridlinesVisible;
                    break;
                case "PrimaryMinorHorizontal":
                    chartInfo.PrimaryMinorHorizontalGridlinesVisible = !chartInfo.PrimaryMinorHorizontalGridlinesVisible;
                    break;
                case "PrimaryMajorVertical":
                    chartInfo.PrimaryMajorVerticalGridlinesVisible = !chartInfo.PrimaryMajorVerticalGridlinesVisible;
                    break;
                case "PrimaryMinorVertical":
                    chartInfo.PrimaryMinorVerticalGridlinesVisible = !chartInfo.PrimaryMinorVerticalGridlinesVisible;
                    break;
            }
        }

        /// <summary>
        /// Flips the visibility of one primary axis; the axis name is matched case-insensitively
        /// and any other name is ignored.
        /// </summary>
        internal async Task ToggleAxisVisibilityAsync(string chartId, string axis)
        {
            ChartInfo chartInfo = _parent.ChartController.GetChartInfo(chartId);
            if (!(axis.Equals("PrimaryHorizontal", StringComparison.OrdinalIgnoreCase) ||
                axis.Equals("PrimaryVertical", StringComparison.OrdinalIgnoreCase)))
            {
                return;
            }
            if (axis.Equals("PrimaryHorizontal", StringComparison.OrdinalIgnoreCase))
            {
                chartInfo.PrimaryHorizontalAxisVisible = !chartInfo.PrimaryHorizontalAxisVisible;
            }
            else
            {
                chartInfo.PrimaryVerticalAxisVisible = !chartInfo.PrimaryVerticalAxisVisible;
            }
        }

        /// <summary>
        /// Sets one primary axis title; unknown axis names return before any history is recorded.
        /// </summary>
        internal async Task SetAxisTitleAsync(string chartId, string axis, string title)
        {
            ChartInfo chartInfo = _parent.ChartController.GetChartInfo(chartId);
            string titleVal = (title ?? string.Empty).Trim(); if (!(axis.Equals("PrimaryHorizontal", StringComparison.OrdinalIgnoreCase) ||
                axis.Equals("PrimaryVertical", StringComparison.OrdinalIgnoreCase)))
            {
                return;
            }
            // The axis name is stored with the history entry so undo restores the right title.
            PushChartHistory(chartInfo, ChartOperationType.SetAxisTitle, "Set Axis Title", cloneSeries: false, axis: axis, optionAxis: null);
            if (axis.Equals("PrimaryHorizontal", StringComparison.OrdinalIgnoreCase))
            {
                chartInfo.PrimaryHorizontalAxisTitle = titleVal;
            }
            else
            {
                chartInfo.PrimaryVerticalAxisTitle = titleVal;
            }
            PersistChartUpdate(chartInfo);
        }

        /// <summary>
        /// Switches between columns-as-series and rows-as-series: validates the range, records
        /// history with cloned series, flips the flag, rebuilds series and axes, then syncs XlsIO
        /// and the store.
        /// </summary>
        internal async Task SwitchRowColumnAsync(string chartId)
        {
            ChartInfo chartInfo = _parent.ChartController.GetChartInfo(chartId);
            if (chartInfo == null)
            {
                return;
            }

            // The stored range is turned into [startRow, startCol, endRow, endCol] indexes, as on
            // insert.
            int[] indexes = SpreadsheetUtils.GetRangeIndexes(SpreadsheetUtils.RearrangingSelectedRange(chartInfo.Range));

            // Single-cell ranges have nothing to rearrange (no rows/columns to transpose), so we
            // silently return.
            if (indexes[0] == indexes[2] && indexes[1] == indexes[3])
            {
                // A single cell has nothing to transpose, so the request is dropped without
                // history.
                return;
            }

            IWorksheet worksheet = _parent.ExcelLibrary.GetActiveWorksheet();
            if (worksheet == null)
            {
                return;
            }

            // Pie and doughnut use their own builders and skip the numeric check.
            bool isPieChart = chartInfo.Type.Equals("Pie", StringComparison.OrdinalIgnoreCase) ||
                              chartInfo.Type.Equals("Doughnut", StringComparison.OrdinalIgnoreCase);

            // For non-pie charts, block the rearrange if there are no numeric columns to plot.
            // Rearranging text-only data would produce a chart with no meaningful Y values.
            // Reject text-only columns, for pie chart skip this check.
            if (!isPieChart)
            {
                // Reuse ResolveAxisColumns (same dimension + category-detection
                // logic as GetChartSeries / GetChartAxisHints), then verify at least one resolved
                // value column is Number/Decimal/Currency/Percentage.
                var (_, valueColumn, _, startRow) = ResolveAxisColumns(worksheet, indexes);
                // The resolver always returns at least one value column for a valid range; an
                // empty list ends the switch with no change.
                if (valueColumn == null || valueColumn.Count == 0)
                {
                    return;
                }
                // Blocking if no numeric columns to plot.
                bool foundNumeric = false;
                for (int i = 0; i < valueColumn.Count; i++)
                {
                    // ClassifyValueColumn only returns Number, Date or General, so in practice
                    // this needs one value column classed Number.
                    CellFormating fmt = ClassifyValueColumn(worksheet, startRow, indexes[2], valueColumn[i]);
                    if (fmt == CellFormating.Number ||
                        fmt == CellFormating.Decimal ||
                        fmt == CellFormating.Currency ||
                        fmt == CellFormating.Percentage)
                    {
                        foundNumeric = true;
                        break;
                    }
                }

                if (!foundNumeric)
                {
                    return;
                }
            }

            // History is recorded only after every check passed, with series deep-copied because
            // they are rebuilt below.
            PushChartHistory(chartInfo, ChartOperationType.UpdateOrientation, "Switch Chart Row/Column", true);

            // The flag is flipped first because the builders below pick their layout from it.
            chartInfo.IsOrientationSwitched = !chartInfo.IsOrientationSwitched;

            // For pie charts, use the orientation-specific series builder
            ChartSeriesData series;
            if (isPieChart)
            {
                // Pie charts read either the first data row across columns or one value per row.
                series = chartInfo.IsOrientationSwitched
                    ? GetRowBasedPieChartSeries(worksheet, indexes)
                    : GetPieChartSeries(worksheet, indexes);
            }
            else
            {
                // For all XY charts, use the standard series path.
                if (chartInfo.IsOrientationSwitched)
                {
                    // Rows become series with the value columns as categories, and the axis hints
                    // then use the row-based X configuration.
                    series = GetRowBasedSeries(worksheet, indexes[0], indexes[1], indexes[2], indexes[3]);
                    GetChartAxisHints(series, worksheet, indexes, chartInfo.Type, true);
                }
                else
                {
                    series = GetChartSeries(worksheet, indexes);
                    GetChartAxisHints(series, worksheet, indexes, chartInfo.Type);
                }
            }

            // Given the builders above this is only a guard; it restores the flag if no series
            // object came back.
            if (series == null || series.Series == null)
            {
                chartInfo.IsOrientationSwitched = !chartInfo.IsOrientationSwitched;
                return;
            }

            // The XlsIO shape's row/column flag is updated before the new series are stored.
            ApplyChartInfoToXlsIOChart(chartInfo);
            _parent.ChartController.AddOrUpdateChart(chartInfo, series);
            _parent.EventAggregator.Notify("AddChartUpdate", new { chartInfo.Id, isChartType = true });
        }

        /// <summary>
        /// Builds rows-as-series data: each data row becomes a series, and each numeric value
        /// column becomes a shared category. Example: A1:C3 with "Region", "Q1", "Q2" over "North",
        /// 5, 7 and "South", 3, blank gives categories ["Q1", "Q2"], series North (Q1 5, Q2 7) and
        /// South (Q1 3, Q2 0).
        /// </summary>
        internal static ChartSeriesData GetRowBasedSeries(IWorksheet worksheet, int startRow, int startCol, int endRow, int endCol)
        {
            var series = new List<ChartSeries>();
            var categories = new List<object>();

            // Guard: missing workbook or sheet — safe fallback
            if (worksheet == null)
            {
                // A null sheet yields empty categories and series rather than null.
                return new ChartSeriesData { Categories = categories, Series = series };
            }

            // The separate bounds are packed into the same index array the other helpers read.
            int[] indexes = new int[] { startRow, startCol, endRow, endCol };

            // Delegate structural column/header resolution to ResolveAxisColumns, which handles:
            //   • dimension math (numCols/numRows)
            //   • merge-cell area guard (no MergeArea ⇒ detect a category/X-axis column by content)
            //   • header row detection and firstDataRow
            //   • building the valueColumn list that excludes categoryColumn
            var (categoryColumn, valueColumn, hasHeader, firstDataRow) = ResolveAxisColumns(worksheet, indexes);

            // Guard: bail out when there are no usable value columns
            if (valueColumn == null || valueColumn.Count == 0)
                return new ChartSeriesData { Categories = categories, Series = series };

            // Filter valueColumn down to numeric ([Number/Decimal/Currency/Percentage])
            var numericColumns = new List<int>();
            {
                int seriesCountBefore = valueColumn.Count;
                for (int i = 0; i < seriesCountBefore; i++)
                {
                    int colIndex = valueColumn[i];
                    if (colIndex >= startCol && colIndex <= endCol)
                    {
                        // Only columns classified as numbers become categories; text and date
                        // columns are left out of a row-based chart.
                        CellFormating fmt = ClassifyValueColumn(worksheet, firstDataRow, endRow, colIndex);
                        if (fmt == CellFormating.Number || fmt == CellFormating.Decimal || fmt == CellFormating.Currency || fmt == CellFormating.Percentage)
                        {
                            numericColumns.Add(colIndex);
                        }
                    }
                }
            }

            int numericSeriesCount = numericColumns.Count;
            // With no numeric column there is nothing to plot, and the empty data is returned.
            if (numericSeriesCount == 0)
            {
                return new ChartSeriesData { Categories = categories, Series = series };
            }

            int categoryCount = 1;
            for (int i = 0; i < numericSeriesCount; i++)
            {
                int colIndex = numericColumns[i];

                // Use the header text as the category name when present; otherwise a running number.
                object cellValue = worksheet.Range[indexes[0], colIndex].Value2;
                // A header becomes a category name only if its cell holds a string; numeric
                // headers fall back to running numbers.
                bool hasStringHeader = cellValue is string;
                if (hasHeader && hasStringHeader)
                {
                    categories.Add(cellValue);
                }
                else
                {
                    // Running numbers start at 1 and only advance for columns without a string
                    // header.
                    categories.Add(categoryCount);
                    categoryCount++;
                }
            }
            int dataRowIndex = 0;
            // Reads every data row from the first data row, hidden rows included.
            for (int r = firstDataRow; r <= endRow; r++)
            {
                bool hasData = false;
                for (int i = 0; i < numericSeriesCount; i++)
                {
                    int column = numericColumns[i];
                    // TryGetNumericFromCell returns null only for date-formatted cells, so a row
                    // is skipped only when all its numeric-column cells are date-formatted.
                    if (TryGetNumericFromCell(worksheet, r, column).HasValue)
                    {
                        hasData = true;
                        break;
                    }
                }
                if (!hasData)
                {
                    continue;
                }

                string seriesName;
                // Rows are named by their category cell's display text when a category column
                // exists.
                if (categoryColumn != -1 && categoryColumn >= startCol && categoryColumn <= endCol)
                {
                    seriesName = worksheet.Range[r, categoryColumn].DisplayText.ToString();
                }
                else
                {
                    // Without one, names count only the series actually added: series0, series1,
                    // and so on.
                    seriesName = $"series{dataRowIndex}";
                }

                var data = new List<object>();
                for (int i = 0; i < numericSeriesCount; i++)
                {
                    int colIndex = numericColumns[i];
                    // Blank cells return 0 here, so they become 0-valued points rather than gaps.
                    double? val = TryGetNumericFromCell(worksheet, r, colIndex);
                    if (val.HasValue)
                    {
                        // The X value is the category of this column.
                        object xValue = categories[i];
                        // Each point keeps the cell's display text so labels show the sheet's
                        // formatting.
                        string displayText = worksheet.Range[r, colIndex].DisplayText;
                        data.Add(new ChartDataPoint
                        {
                            XValue = xValue,
                            YValue = val.Value,
                            DisplayText = displayText,
                        });
                    }
                }

                if (data.Count == 0)
                {
                    continue;
                }

                series.Add(new ChartSeries
                {
                    Name = seriesName,
                    Data = data
                });
                dataRowIndex++;
            }
            // Unlike GetChartSeries, this fills Categories, which ConfigureXAxisForRowBased reads.
            return new ChartSeriesData
            {
                Categories = categories,
                Series = series
            };
        }

        /// <summary>
        /// Updates the chart theme.
        /// </summary>
        /// <param name="chartId">chartId.</param>
        /// <param name="themeName">themeName.</param>
        internal async Task UpdateChartThemeAsync(string chartId, string themeName)
        {
            // Sets the theme name stored with the chart and records history first.
            ChartInfo chartInfo = _parent.ChartController.GetChartInfo(chartId);
            if (chartInfo == null)
            {
                return;
            }

            PushChartHistory(chartInfo, ChartOperationType.UpdateTheme, "Update Chart Theme", cloneSeries: false, axis: null, optionAxis: null);
            // A blank name is stored as "Material"; other names are stored as given and matched
            // when the chart resolves its theme.
            chartInfo.Theme = string.IsNullOrWhiteSpace(themeName) ? "Material" : themeName;
            PersistChartUpdate(chartInfo);
        }

        /// <summary>
        /// Resolves the Blazor Charts <see cref="Theme"/> from a chart info given, falling back to <see cref="Theme.Material"/> for empty names.
        /// </summary>
        /// <param name="chartId">The chart ID of the chart to resolve the theme for.</param>
        internal Theme ResolveChartTheme(string chartId)
        {
            // Looks up the stored theme name and maps it to a Blazor Charts theme; a missing Id,
            // chart or name gives Material.
            if (!string.IsNullOrEmpty(chartId))
            {
                var chartInfo = _parent.ChartController.GetChartInfo(chartId);
                if (chartInfo != null && !string.IsNullOrWhiteSpace(chartInfo.Theme))
                {
                    return MapThemeNameToEnum(chartInfo.Theme);
                }
            }
            return Theme.Material;
        }

        /// <summary>
        /// Changes the chart type and updates every series' SeriesType in place; the series were
        /// deep-copied into history first, so undo can restore their old types.
        /// </summary>
        internal async Task UpdateChartTypeAsync(string chartId, string chartType)
        {
            ChartInfo chartInfo = _parent.ChartController.GetChartInfo(chartId);
            if (chartInfo == null)
            {
                return;
            }

            PushChartHistory(chartInfo, ChartOperationType.UpdateType, "Update Chart Type", cloneSeries: true, axis: null, optionAxis: null);
            // The type id is stored as given; GetExcelChartType maps it when PersistChartUpdate
            // writes the XlsIO shape.
            chartInfo.Type = chartType;
            {
                ChartSeriesData seriesDataAfter = _parent.ChartController.GetChartData(chartId);
                if (seriesDataAfter?.Series != null)
                {
                    foreach (ChartSeries series in seriesDataAfter.Series)
                    {
                        // Existing points are kept and only their series type changes; they are
                        // not rebuilt from the sheet.
                        series.SeriesType = SpreadsheetUtils.MapSeriesType(chartType);
                    }
                }

                // 100% stacked chart types use a fixed 0-100 Y-axis without a label format.
                if (chartType.Contains("100", StringComparison.OrdinalIgnoreCase))
                {
                    // Only 100% stacked types reset the Y axis here; other types keep the axis
                    // settings computed before.
                    ConfigureYAxisForStackedPercentage(seriesDataAfter);
                    seriesDataAfter.AxisLabelFormat = "";
                }
                // isChartType is true so listeners know the chart type changed.
                PersistChartUpdate(chartInfo, true);
            }
        }

        /// <summary>
        /// Maps a theme id to a Theme enum.
        /// </summary>
        /// <param name="themeName">themeName.</param>
        private static Theme MapThemeNameToEnum(string themeName)
        {
            // Blank names give Material, as in ResolveChartTheme.
            if (string.IsNullOrWhiteSpace(themeName))
            {
                return Theme.Material;
            }

            // Spaces and case are ignored, so "Material 3 Dark" and "material3dark" both give
            // Material3Dark; unknown names give Material.
            string normalized = themeName.Trim().ToUpperInvariant().Replace(" ", string.Empty, StringComparison.Ordinal);
            return normalized switch
            {
                "MATERIAL" => Theme.Material,
                "FABRIC" => Theme.Fabric,
                "BOOTSTRAP" => Theme.Bootstrap,
                "HIGHCONTRASTLIGHT" => Theme.HighContrastLight,
                "MATERIALDARK" => Theme.MaterialDark,
                "FABRICDARK" => Theme.FabricDark,
                "HIGHCONTRAST" => Theme.HighContrast,
                "BOOTSTRAPDARK" => Theme.BootstrapDark,
                "BOOTSTRAP4" => Theme.Bootstrap4,
                "BOOTSTRAP5" => Theme.Bootstrap5,
                "BOOTSTRAP5DARK" => Theme.Bootstrap5Dark,
                "TAILWIND" => Theme.Tailwind,
                "TAILWINDDARK" => Theme.TailwindDark,
                "TAILWIND3" => Theme.Tailwind3,
                "TAILWIND3DARK" => Theme.Tailwind3Dark,
                "FLUENT" => Theme.Fluent,
                "FLUENTDARK" => Theme.FluentDark,
                "FLUENT2" => Theme.Fluent2,
                "FLUENT2DARK" => Theme.Fluent2Dark,
                "MATERIAL3" => Theme.Material3,
                "MATERIAL3DARK" => Theme.Material3Dark,
                _ => Theme.Material
            };
        }

        /// <summary>
        /// Determines whether the underlying Xls file already contains a chart object whose data range matches the specified range.
        /// </summary>
        /// <param name="worksheet">Open source workbook / worksheet.</param>
        /// <param name="chartInfo">Chart metadata expected in the sheet.</param>
        /// <returns><c>true</c> if a chart with the same range already exists; otherwise, <c>false</c>.</returns>
        private static bool XlsIOChartExists(IWorksheet worksheet, ChartInfo chartInfo)
        {
            // Looks for any shape whose data range address equals the chart's range, ignoring
            // case; the shape's name is not compared.
            if (worksheet?.Charts == null || worksheet.Charts.Count == 0)
            {
                return false;
            }

            string range = chartInfo.Range;
            int charts = worksheet.Charts.Count;
            for (int i = 0; i < charts; i++)
            {
                IChartShape chart = worksheet.Charts[i];
                if (chart == null)
                {
                    continue;
                }
                IRange dataRange = chart.DataRange;
                if (dataRange != null)
                {
                    {
                        // Two charts on the same range therefore both count as present.
                        if (string.Equals(dataRange.AddressLocal, range, StringComparison.OrdinalIgnoreCase))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        private async Task InvokeUpgradeChartToOverlayAsync(string chartId, string range)
        {
            // Calls the page's script through the spreadsheet, passing its DataId with the chart
            // Id and range.
            await _parent.InvokeMethod("sfBlazor.Spreadsheet.upgradeChartToOverlay", [_parent.DataId, chartId, range]).ConfigureAwait(false);
        }

        /// <summary>
        /// Removes the XlsIO chart whose DataRange matches the given ChartInfo.
        /// Returns true if a matching chart was found and removed; false otherwise.
        /// </summary>
        private bool TryRemoveXlsIOChart(ChartInfo chartInfo)
        {
            // Only the active worksheet is searched.
            IWorksheet sheet = _parent.ExcelLibrary.GetActiveWorksheet();
            if (sheet.Charts == null || sheet.Charts.Count == 0)
            {
                return false;
            }

            string range = chartInfo.Range;
            int index = -1;
            // The first shape whose data range address equals the chart's range is removed,
            // whatever its name.
            for (int i = 0; i < sheet.Charts.Count; i++)
            {
                IChartShape chart = sheet.Charts[i];
                if (chart == null)
                {
                    continue;
                }
                IRange dataRange = chart.DataRange;
                if (dataRange != null && string.Equals(dataRange.AddressLocal, range, StringComparison.OrdinalIgnoreCase))
                {
                    index = i;
                    break;
                }
            }
            // No match leaves the sheet's charts unchanged and returns false.
            if (index < 0)
            {
                return false;
            }

            sheet.Charts.RemoveAt(index);
            return true;
        }

        /// <summary>
        /// Converts an <see cref="ExcelLegendPosition"/> to its corresponding string.
        /// </summary>
        private static string MapLegendPositionToString(ExcelLegendPosition position)
        {
            // Corner and any other position become an empty string, which MapLegendPosition reads
            // back as Bottom.
            return position switch
            {
                ExcelLegendPosition.Top => "Top",
                ExcelLegendPosition.Bottom => "Bottom",
                ExcelLegendPosition.Left => "Left",
                ExcelLegendPosition.Right => "Right",
                _ => string.Empty,
            };
        }

        /// <summary>
        /// Refreshes the charts affected by a sheet change.
        /// </summary>
        /// <param name="sheetIndex">The sheet index.</param>
        /// <param name="row">The row index of the change.</param>
        /// <param name="col">The column index of the change.</param>
        /// <param name="series">The kind of change.</param>
        /// <param name="rowCount">The number of rows affected.</param>
        /// <param name="colCount">The number of columns affected.</param>
        /// <param name="count">The inserted count used to shift the chart data range; negative when an insert is undone.</param>
        /// <param name="cutRange">Optional source range [startRow, startCol, endRow, endCol] of
        /// the cells just cut. When non-null, charts overlapping the cut source are refreshed.</param>
        internal async Task RefreshChartAsync(int sheetIndex, int row, int col, ChartSeriesChange series, int rowCount = 1, int colCount = 1, int count = 1, int[] cutRange = null)
        {
            // Refreshes the charts in the store after a sheet edit: charts past inserted rows or
            // columns have their range shifted, and charts touching the changed cells or the cut
            // source have their series and axes rebuilt and are announced with AddChartUpdate.
            IWorksheet sheet = _parent.WorkBook.Worksheets[sheetIndex];
            // All stored charts are checked, whichever sheet they were built from; their ranges
            // are read against the sheet at sheetIndex.
            List<ChartInfo> allCharts = _parent.ChartController.GetAllCharts();
            if (allCharts == null)
            {
                return;
            }

            // Counts below 1 are raised to 1, so the changed area is at least one cell.
            int actualRowSpan = Math.Max(1, rowCount);
            int actualColSpan = Math.Max(1, colCount);
            // The changed rectangle runs from row to rowSpanEnd and col to colSpanEnd: row 5 with
            // rowCount 3 covers rows 5–7.
            int rowSpanEnd = row + actualRowSpan - 1;
            int colSpanEnd = col + actualColSpan - 1;

            bool hasCutRange = cutRange != null && cutRange.Length == 4;

            foreach (ChartInfo chartInfo in allCharts)
            {
                // Each chart's range is parsed again, since an earlier refresh may have shifted
                // it.
                int[] indexes = SpreadsheetUtils.GetRangeIndexes(SpreadsheetUtils.RearrangingSelectedRange(chartInfo.Range));
                if (indexes == null || indexes.Length != 4)
                {
                    continue;
                }

                IRange usedRange = sheet.UsedRange;
                // A chart whose range reaches outside the sheet's used range is skipped.
                if (usedRange != null && (indexes[0] < usedRange.Row || indexes[1] < usedRange.Column || indexes[2] > usedRange.LastRow || indexes[3] > usedRange.LastColumn))
                {
                    continue;
                }

                bool isAffected = false;
                switch (series)
                {
                    case ChartSeriesChange.RowInserted:
                        // A chart starting at or below the inserted row moves down by count: with
                        // row 3 and count 2, A5:C8 becomes A7:C10.
                        if (indexes[0] >= row)
                        {
                            isAffected = true;
                            indexes[0] += count;
                            indexes[2] += count;
                        }
                        break;
                    // Column insertion shifts a chart starting at or right of the inserted column
                    // the same way.
                    case ChartSeriesChange.ColumnInserted:
                        if (indexes[1] >= col)
                        {
                            isAffected = true;
                            indexes[1] += count;
                            indexes[3] += count;
                        }
                        break;
                    // Value, clear, paste and merge changes do not move the range; they are
                    // handled by the overlap test below.
                    case ChartSeriesChange.CellValueChanged:
                        break;
                    case ChartSeriesChange.RangeCleared:
                        break;
                    case ChartSeriesChange.RangePasted:
                        break;
                    case ChartSeriesChange.MergeCells:
                        break;
                }

                // An overlap test between the changed rectangle and the chart range, skipped for
                // charts already shifted.
                bool geometricOverlap = !isAffected &&
                                         row <= indexes[2] && rowSpanEnd >= indexes[0] &&
                                         col <= indexes[3] && colSpanEnd >= indexes[1];

                bool cutRangeOverlap = hasCutRange && cutRange[0] <= indexes[2] && cutRange[1] <= indexes[3];

                if (isAffected || geometricOverlap || cutRangeOverlap)
                {
                    string chartType = chartInfo.Type ?? string.Empty;
                    bool isPie = chartType.Equals("Pie", StringComparison.OrdinalIgnoreCase)
                              || chartType.Equals("Doughnut", StringComparison.OrdinalIgnoreCase);

                    // Series are rebuilt from the possibly shifted indexes, with the pie builder
                    // for pie and doughnut types.
                    ChartSeriesData data = isPie
                        ? GetPieChartSeries(sheet, indexes)
                        : GetChartSeries(sheet, indexes);
                    if (!isPie)
                    {
                        GetChartAxisHints(data, sheet, indexes, chartType, false);
                    }

                    // Only shifted charts get a new range, written back as an A1 address.
                    if (isAffected)
                    {
                        // Shift the chart's data range when rows or columns were inserted before it.
                        string dataAddress = $"{SpreadsheetUtils.GetCellAddress(indexes[0], indexes[1])}:{SpreadsheetUtils.GetCellAddress(indexes[2], indexes[3])}";
                        chartInfo.Range = dataAddress;
                    }

                    // The rebuilt series replace the stored ones; the ChartInfo object stays the
                    // same.
                    _parent.ChartController.AddOrUpdateChart(chartInfo, data);
                    _parent.EventAggregator.Notify("AddChartUpdate", new { chartInfo.Id, isChartType = true });
                }
            }
        }

        /// <summary>
        /// Loads charts for the specified worksheet from the Excel workbook, or for the active worksheet if none is provided.
        /// </summary>
        /// <param name="worksheet">The worksheet from which to load charts. If <c>null</c>, uses the currently active worksheet in the workbook.</param>
        internal void LoadChartAsync(IWorksheet worksheet = null)
        {
            // Builds store entries for every chart shape already in a worksheet, as when a
            // workbook is opened.
            if (worksheet == null)
            {
                worksheet = _parent.ExcelLibrary.GetActiveWorksheet();
            }

            // Each shape's stored settings are read back into a ChartInfo, and its series are
            // rebuilt from the sheet cells.
            foreach (IChartShape chartShape in worksheet.Charts)
            {
                // Pie/Doughnut charts have no axes in XlsIO.
                bool isPieOrDoughnut = chartShape.ChartType == ExcelChartType.Pie ||
                                       chartShape.ChartType == ExcelChartType.Doughnut;

                // Shapes without a data range cannot be rebuilt and are skipped.
                IRange dataRange = chartShape.DataRange;
                if (dataRange == null)
                {
                    continue;
                }

                // Chart types without a mapping load as "Column".
                string chartType = GetChartType(chartShape.ChartType);
                // The range address is read from the shape as is; unlike insert, it is not
                // normalised first.
                int[] indexes = SpreadsheetUtils.GetRangeIndexes(dataRange.AddressLocal);

                // Pie and doughnut charts use the pie series builder: one series with one
                // data point per data row.
                ChartSeriesData chartSeriesData = chartType.Equals("Pie", StringComparison.OrdinalIgnoreCase) || chartType.Equals("Doughnut", StringComparison.OrdinalIgnoreCase)
                    ? GetPieChartSeries(worksheet, indexes)
                    : GetChartSeries(worksheet, indexes);

                // For pie charts the X / Y type hints are skipped: there is no
                // category axis to classify.
                if (!isPieOrDoughnut)
                {
                    GetChartAxisHints(chartSeriesData, worksheet, indexes, chartType);
                }

                // Settings are copied from the XlsIO shape; for pie and doughnut every axis and
                // gridline flag is false and axis titles are empty, since those shapes have no
                // axes.
                ChartInfo chartInfo = new()
                {
                    Id = GetChartId(worksheet, chartShape.Name),
                    Type = chartType,
                    Range = dataRange.AddressLocal,
                    Width = chartShape.Width,
                    Height = chartShape.Height,
                    Left = chartShape.Left,
                    Top = chartShape.Top,
                    IsOrientationSwitched = chartShape.IsSeriesInRows,
                    ChartTitle = chartShape.ChartTitle ?? string.Empty,
                    ChartTitleVisible = !string.IsNullOrEmpty(chartShape.ChartTitle),
                    LegendVisible = chartShape.HasLegend,
                    LegendPosition = !isPieOrDoughnut && chartShape.HasLegend && chartShape.Legend != null
                                        ? MapLegendPositionToString(chartShape.Legend.Position)
                                        : "Bottom",
                    PrimaryHorizontalAxisVisible = !isPieOrDoughnut && chartShape.PrimaryCategoryAxis.Visible,
                    PrimaryVerticalAxisVisible = !isPieOrDoughnut && chartShape.PrimaryValueAxis.Visible,
                    PrimaryHorizontalAxisTitle = !isPieOrDoughnut && chartShape.PrimaryCategoryAxis != null
                        ? chartShape.PrimaryCategoryAxis.Title ?? string.Empty
                        : string.Empty,
                    PrimaryVerticalAxisTitle = !isPieOrDoughnut && chartShape.PrimaryValueAxis != null
                        ? chartShape.PrimaryValueAxis.Title ?? string.Empty
                        : string.Empty,
                    PrimaryMajorHorizontalGridlinesVisible = !isPieOrDoughnut && chartShape.PrimaryValueAxis.HasMajorGridLines,
                    PrimaryMajorVerticalGridlinesVisible = !isPieOrDoughnut && chartShape.PrimaryCategoryAxis.HasMajorGridLines,
                    PrimaryMinorHorizontalGridlinesVisible = !isPieOrDoughnut && chartShape.PrimaryValueAxis.HasMinorGridLines,
                    PrimaryMinorVerticalGridlinesVisible = !isPieOrDoughnut && chartShape.PrimaryCategoryAxis.HasMinorGridLines,
                };
                // A shape whose Id is already stored replaces that entry rather than adding a
                // second one.
                _parent.ChartController.AddOrUpdateChart(chartInfo, chartSeriesData);
                _parent.EventAggregator.Notify("ChartLoaded", chartInfo);
            }
        }

        /// <summary>
        /// Gets the chart type.
        /// </summary>
        /// <param name="chartType">chartType.</param>
        private static string GetChartType(ExcelChartType chartType)
        {
            // Reverse of GetExcelChartType; XlsIO types with no match load as "Column".
            return chartType switch
            {
                ExcelChartType.Column_Clustered => "Column",
                ExcelChartType.Column_Stacked => "StackedColumn",
                ExcelChartType.Column_Stacked_100 => "100StackedColumn",
                ExcelChartType.Bar_Clustered => "Bar",
                ExcelChartType.Bar_Stacked => "StackedBar",
                ExcelChartType.Bar_Stacked_100 => "100StackedBar",
                ExcelChartType.Line => "Line",
                ExcelChartType.Line_Stacked => "StackedLine",
                ExcelChartType.Line_Stacked_100 => "100StackedLine",
                ExcelChartType.Line_Markers => "LineWithMarkers",
                ExcelChartType.Line_Markers_Stacked => "StackedLineWithMarkers",
                ExcelChartType.Line_Markers_Stacked_100 => "100StackedLineWithMarkers",
                ExcelChartType.Area => "Area",
                ExcelChartType.Area_Stacked => "StackedArea",
                ExcelChartType.Area_Stacked_100 => "100StackedArea",
                ExcelChartType.Pie => "Pie",
                ExcelChartType.Doughnut => "Doughnut",
                ExcelChartType.Scatter_Markers => "Scatter",
                _ => "Column",
            };
        }

        /// <summary>
        /// Calls rearrange method to update the chart position.
        /// </summary>
        /// <param name="chartId">The chart id.</param>
        /// <param name="top">Top position of the chart.</param>
        /// <param name="left">Left position of the chart.</param>
        /// <param name="height">Height of the chart.</param>
        /// <param name="width">Width of the chart.</param>
        /// <param name="rowIndex">Visible-coordinate row index where the chart's top-left corner is anchored.</param>
        /// <param name="colIndex">Visible-coordinate column index where the chart's top-left corner is anchored.</param>
        internal async Task RearrangeChartAsync(string chartId, int top, int left, double height, double width, int rowIndex, int colIndex)
        {
            // Moves or resizes a chart; history is recorded only when position or size actually
            // changed.
            ChartInfo chartInfo = _parent.ChartController.GetChartInfo(chartId);
            if (string.IsNullOrEmpty(chartId) || chartInfo == null)
            {
                return;
            }
            {
                // Any difference in top, left, width or height counts as a change.
                if (chartInfo.Top != top || chartInfo.Left != left || chartInfo.Width != width || chartInfo.Height != height)
                {
                    ChartInfo before = ChartInfoCloner.Clone(chartInfo);
                    _parent.HistoryManagerModule.BeginTransaction("Rearrange Chart");
                    // The series are not needed to undo a move, so none are recorded.
                    _parent.HistoryManagerModule.Push(
                                        new ChartCommand(
                                            this,
                                            _parent,
                                            _parent.ActiveSheet,
                                            ChartOperationType.Rearrange,
                                            before,
                                            null,
                                            topOld: chartInfo.Top,
                                            leftOld: chartInfo.Left,
                                            widthOld: chartInfo.Width,
                                            heightOld: chartInfo.Height));
                }
                // The new geometry is always applied, even when unchanged, and written to the
                // XlsIO shape too.
                _parent.ChartController.UpdateChartPosition(chartId, top, left, width, height);
                _parent.EventAggregator.Notify("AddChartUpdate", new { Id = chartId, isChartType = false });
            }
        }

        /// <summary>
        /// Deletes the chart.
        /// </summary>
        /// <param name="chartId">chartId.</param>
        internal async Task DeleteChartAsync(string chartId)
        {
            // Deletes a chart after recording enough state to undo it.
            ChartInfo chartInfo = _parent.ChartController.GetChartInfo(chartId);
            if (string.IsNullOrEmpty(chartId) || chartInfo == null)
            {
                return;
            }

            ChartSeriesData chartSeriesData = _parent.ChartController.GetChartData(chartId);
            ChartInfo chartInfoOld = ChartInfoCloner.Clone(chartInfo);
            // A deep copy of the series is kept, or empty series when none are stored, so undo can
            // rebuild the chart.
            ChartSeriesData seriesDataOld = chartSeriesData == null
                ? new ChartSeriesData { Categories = new List<object>(), Series = new List<ChartSeries>() }
                : ChartSeriesDataCloner.Clone(chartSeriesData);

            _parent.HistoryManagerModule.BeginTransaction("Delete Chart");
            _parent.HistoryManagerModule.Push(
                new ChartCommand(
                    this,
                    _parent,
                    _parent.ActiveSheet,
                    ChartOperationType.Delete,
                    chartInfoOld,
                    seriesDataOld,
                    topOld: chartInfo.Top,
                    leftOld: chartInfo.Left,
                    widthOld: chartInfo.Width,
                    heightOld: chartInfo.Height));
            // The chart is removed from the store first, then its XlsIO shape is looked up by
            // range.
            bool removed = _parent.ChartController.RemoveChart(chartId);
            TryRemoveXlsIOChart(chartInfo);
            // Events are raised only when the store held the chart; the selection is cleared
            // before the delete is announced.
            if (removed)
            {
                NotifyChartEvent("ChartSelectionChanged", null);
                NotifyChartEvent("ChartDeleted", chartId);
            }
        }

        /// <summary>
        /// Calls the aggregator's handlers for an event directly.
        /// </summary>
        private void NotifyChartEvent(string eventName, object args)
        {
            if (_parent.EventAggregator._eventList.TryGetValue(eventName, out List<Action<object>> actions))
            {
                // Handlers run over a snapshot, so a handler that subscribes or unsubscribes does
                // not change the list being enumerated.
                foreach (Action<object> action in actions.ToList())
                {
                    action.Invoke(args);
                }
            }
        }

        /// <summary>
        /// Removes the chart without recording history.
        /// </summary>
        internal async Task RemoveChartNoHistoryAsync(string chartId)
        {
            // Removes a chart without history, for callers that are replaying or reversing an
            // action.
            ChartInfo chartInfo = _parent.ChartController.GetChartInfo(chartId);
            // An Id the store does not hold ends the call, and the XlsIO shape is left as it is.
            if (!_parent.ChartController.RemoveChart(chartId))
            {
                return;
            }
            if (chartInfo != null)
            {
                TryRemoveXlsIOChart(chartInfo);
            }
            NotifyChartEvent("ChartDeleted", chartId);
        }

        /// <summary>
        /// Re-inserts the chart with its existing Id without recording history.
        /// </summary>
        internal void ReInsertChartNoHistoryAsync(ChartInfo chartInfo, ChartSeriesData seriesData)
        {
            // Restores a chart under its existing Id without history; the XlsIO shape is created
            // only when no shape already covers the same range.
            if (chartInfo == null)
            {
                return;
            }

            IWorksheet sheet = _parent.ExcelLibrary?.GetActiveWorksheet();
            if (sheet != null && !XlsIOChartExists(sheet, chartInfo))
            {
                CreateXlsIOChart(sheet, chartInfo.Range, chartInfo.Type, chartInfo.Width, chartInfo.Height, chartInfo.Top, chartInfo.Left, chartInfo);
            }

            // Missing series become empty lists so the stored entry never holds null series.
            ChartSeriesData data = seriesData ?? new ChartSeriesData { Categories = new List<object>(), Series = new List<ChartSeries>() };
            _parent.ChartController.AddOrUpdateChart(chartInfo, data);
            _parent.EventAggregator.Notify("ChartInserted", chartInfo);
            // A chart with an Id is selected and the method ends here.
            if (!string.IsNullOrEmpty(chartInfo.Id))
            {
                _parent.EventAggregator.Notify("ChartSelectionChanged", chartInfo.Id);
                return;
            }
            InvokeUpgradeChartToOverlayAsync(chartInfo.Id, chartInfo.Range);
        }

        /// <summary>
        /// Copies or cuts a chart into CopiedChartInfo; a cut deletes the source afterwards through
        /// DeleteChartAsync, which records history.
        /// </summary>
        internal async Task ClipCopyOperationAsync(string chartId, string operation)
        {
            if (string.IsNullOrWhiteSpace(chartId) || string.IsNullOrWhiteSpace(operation))
            {
                return;
            }

            ChartInfo chartInfo = _parent.ChartController.GetChartInfo(chartId);
            if (chartInfo == null)
            {
                // An unknown Id clears the clipboard so a later paste does nothing.
                CopiedChartInfo = null;
                return;
            }
            ChartSeriesData chartSeriesData = _parent.ChartController.GetChartData(chartId);
            // Settings and series are cloned so later edits to the source chart do not change what
            // is pasted.
            CopiedChartInfo = new CopiedChartInfo
            {
                Id = chartInfo.Id,
                SheetIndex = _parent.GetActiveSheet().Index,
                IsCut = operation.Equals("Cut", StringComparison.OrdinalIgnoreCase),
                ChartInfo = ChartInfoCloner.Clone(chartInfo),
                SeriesData = chartSeriesData == null
                    ? new ChartSeriesData
                    {
                        Categories = new List<object>(),
                        Series = new List<ChartSeries>()
                    }
                    : ChartSeriesDataCloner.Clone(chartSeriesData),
            };
            // Tells the UI a chart paste is now available.
            _parent.EventAggregator.Notify("ModifyClipboardState", "EnableImagePaste");
            if (CopiedChartInfo.IsCut)
            {
                await DeleteChartAsync(chartId).ConfigureAwait(false);
            }
        }

        internal async Task ClipPasteOperationAsync(string pasteCellAddress, int scrollTop, int scrollLeft)
        {
            // Pastes only when something was copied; otherwise it returns with no change.
            if (CopiedChartInfo?.ChartInfo == null)
            {
                return;
            }
            IWorksheet activeSheet = _parent.ExcelLibrary.GetActiveWorksheet();
            if (activeSheet == null)
            {
                return;
            }
            // The paste position is the given address or, when none is given, the sheet's active
            // cell.
            int[] indexes = SpreadsheetUtils.GetRangeIndexes(string.IsNullOrWhiteSpace(pasteCellAddress)
                        ? _parent.GetActiveSheet().ActiveCell : SpreadsheetUtils.RearrangingSelectedRange(pasteCellAddress));
            // The pasted chart is anchored at the target cell with the default size, whatever the
            // copied chart's size.
            var (top, left, chartWidth, chartHeight) = GetChartPosition(activeSheet, indexes);

            // Each paste clones the clipboard again, so repeated pastes do not share objects.
            ChartInfo chartInfo = ChartInfoCloner.Clone(CopiedChartInfo.ChartInfo);
            ChartSeriesData chartSeriesData = ChartSeriesDataCloner.Clone(CopiedChartInfo.SeriesData);
            // The new name appends one more than the sheet's chart count to the copied Id.
            string chartName = $"{chartInfo.Id}_{activeSheet.Charts.Count + 1}";

            // On the same sheet "Sheet1_Chart_Column1" with one chart already present becomes
            // "Sheet1_Chart_Column1_2"; pasted into Sheet2 with one chart it becomes
            // "Sheet2_Sheet1_Chart_Column1_2", because the old prefix does not match the new
            // sheet.
            chartInfo.Id = GetChartId(activeSheet, chartName);
            chartInfo.Top = top;
            chartInfo.Left = left;
            chartInfo.Width = chartWidth;
            chartInfo.Height = chartHeight;

            // Goes through the normal insert path, so the paste creates an XlsIO shape and one
            // undo entry.
            await InsertChartCoreAsync(activeSheet, chartInfo, chartSeriesData).ConfigureAwait(false);

            // A cut can be pasted once: the clipboard is cleared and chart paste is turned off in
            // the UI.
            if (CopiedChartInfo.IsCut)
            {
                CopiedChartInfo = null;
                _parent.EventAggregator.Notify("ModifyClipboardState", "DisableImagePaste");
                return;
            }

            // A copy stays on the clipboard so it can be pasted again.
            _parent.EventAggregator.Notify("ModifyClipboardState", "EnableImagePaste");
        }

        /// <summary>
        /// Adds or replaces a chart's settings and series under its Id; an existing entry is
        /// updated in place rather than replaced.
        /// </summary>
        internal void AddOrUpdateChart(ChartInfo chartInfo, ChartSeriesData seriesData)
        {
            // chartInfo.Id must not be null, since dictionary keys cannot be null.
            if (_charts.TryGetValue(chartInfo.Id, out StoredChart storedChart))
            {
                storedChart.Info = chartInfo;
                storedChart.SeriesData = seriesData;
            }
            else
            {
                _charts.Add(chartInfo.Id, new StoredChart
                {
                    Info = chartInfo,
                    SeriesData = seriesData
                });
            }
        }

        /// <summary>
        /// Returns the stored ChartInfo itself, so changes to it change the store directly; an
        /// unknown Id gives null.
        /// </summary>
        internal ChartInfo GetChartInfo(string chartId)
        {
            _charts.TryGetValue(chartId, out StoredChart storedChart);
            return storedChart?.Info;
        }

        /// <summary>
        /// Never returns null: an unknown Id gives fresh empty data that is not added to the store.
        /// </summary>
        internal ChartSeriesData GetChartData(string chartId)
        {
            return _charts.TryGetValue(chartId, out StoredChart storedChart)
                ? storedChart.SeriesData
                : new ChartSeriesData { Categories = new List<object>(), Series = new List<ChartSeries>() };
        }

        /// <summary>
        /// Returns a new list of the stored ChartInfo objects; the list can be changed freely, but
        /// changing an item changes the store.
        /// </summary>
        internal List<ChartInfo> GetAllCharts()
        {
            return _charts.Values.Select(chart => chart.Info).ToList();
        }

        /// <summary>
        /// Returns false when the Id was not stored.
        /// </summary>
        internal bool RemoveChart(string chartId)
        {
            return _charts.Remove(chartId, out StoredChart storedChart);
        }

        /// <summary>
        /// Updates the stored geometry and, when a matching shape exists in the active sheet, the
        /// XlsIO shape's geometry too; an unknown Id changes nothing.
        /// </summary>
        internal void UpdateChartPosition(string chartId, int top, int left, double width, double height)
        {
            if (_charts.TryGetValue(chartId, out StoredChart storedChart))
            {
                storedChart.Info.Top = top;
                storedChart.Info.Left = left;
                storedChart.Info.Width = width;
                storedChart.Info.Height = height;

                // The shape is found by name equal to the chart Id, ignoring case.
                IShape chartShape = TryGetXlsIOChartByName(_parent.ExcelLibrary.GetActiveWorksheet(), chartId);
                if (chartShape != null)
                {
                    chartShape.Top = top;
                    chartShape.Left = left;
                    // XlsIO sizes are whole pixels, so fractional sizes are truncated while the
                    // store keeps the exact values.
                    chartShape.Width = (int)width;
                    chartShape.Height = (int)height;
                }
            }
        }

        /// <summary>
        /// Returns the first shape whose name equals the Id, ignoring case, or null when there is
        /// none.
        /// </summary>
        private static IChartShape TryGetXlsIOChartByName(IWorksheet worksheet, string chartId)
        {
            if (worksheet?.Charts == null || string.IsNullOrEmpty(chartId))
            {
                return null;
            }

            for (int i = 0; i < worksheet.Charts.Count; i++)
            {
                IChartShape chart = worksheet.Charts[i];
                if (chart != null && string.Equals(chart.Name, chartId, StringComparison.OrdinalIgnoreCase))
                {
                    return chart;
                }
            }

            return null;
        }

        /// <summary>
        /// Writes every stored setting onto the chart's XlsIO shape in the active sheet; a chart
        /// with no matching shape there is left as it is.
        /// </summary>
        internal void ApplyChartInfoToXlsIOChart(ChartInfo chartInfo)
        {
            if (chartInfo == null)
            {
                return;
            }

            IChartShape excelChart = TryGetXlsIOChartByName(_parent.ExcelLibrary.GetActiveWorksheet(), chartInfo.Id);
            if (excelChart == null)
            {
                return;
            }

            // Type and orientation are written first, then title, legend, axes and data labels.
            excelChart.ChartType = GetExcelChartType(chartInfo.Type);
            excelChart.IsSeriesInRows = chartInfo.IsOrientationSwitched;
            // A title is kept only when it is both visible and non-empty; otherwise XlsIO shows
            // none.
            excelChart.HasTitle = chartInfo.ChartTitleVisible && !string.IsNullOrEmpty(chartInfo.ChartTitle);
            if (excelChart.HasTitle)
            {
                excelChart.ChartTitle = chartInfo.ChartTitle;
            }

            // The legend position is only written while the legend is visible, so hiding it keeps
            // XlsIO's last position.
            excelChart.HasLegend = chartInfo.LegendVisible;
            if (chartInfo.LegendVisible)
            {
                excelChart.Legend.Position = MapLegendPosition(chartInfo.LegendPosition);
            }

            // Pie / Doughnut charts don't have category/value axes — accessing them throws ArgumentException.
            bool isAxisCapableChartType = !(string.Equals(chartInfo.Type, "Pie", StringComparison.OrdinalIgnoreCase)
                                                        || string.Equals(chartInfo.Type, "Doughnut", StringComparison.OrdinalIgnoreCase));

            if (isAxisCapableChartType)
            {
                excelChart.PrimaryCategoryAxis.Visible = chartInfo.PrimaryHorizontalAxisVisible;
                excelChart.PrimaryValueAxis.Visible = chartInfo.PrimaryVerticalAxisVisible;
                excelChart.PrimaryValueAxis.HasMajorGridLines = chartInfo.PrimaryMajorHorizontalGridlinesVisible;
                excelChart.PrimaryCategoryAxis.HasMajorGridLines = chartInfo.PrimaryMajorVerticalGridlinesVisible;
                excelChart.PrimaryValueAxis.HasMinorGridLines = chartInfo.PrimaryMinorHorizontalGridlinesVisible;
                excelChart.PrimaryCategoryAxis.HasMinorGridLines = chartInfo.PrimaryMinorVerticalGridlinesVisible;
                // Axis titles are always written here, with null stored as empty text.
                excelChart.PrimaryCategoryAxis.Title = chartInfo.PrimaryHorizontalAxisTitle ?? string.Empty;
                excelChart.PrimaryValueAxis.Title = chartInfo.PrimaryVerticalAxisTitle ?? string.Empty;
            }

            // The label setting is applied to the default data point of every XlsIO series.
            for (int i = 0; i < excelChart.Series.Count; i++)
            {
                // Labels show each point's value when visible; an unknown position keeps the
                // label's existing position.
                IChartDataLabels labels = excelChart.Series[i].DataPoints.DefaultDataPoint.DataLabels;
                labels.IsValue = chartInfo.DataLabelsVisible;
                if (chartInfo.DataLabelsVisible)
                {
                    ExcelDataLabelPosition? labelPosition = MapDataLabelPosition(chartInfo.DataLabelPosition);
                    if (labelPosition.HasValue)
                    {
                        labels.Position = labelPosition.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Maps stored label positions to XlsIO: InsideEnd to Inside, InsideBase to Below,
        /// OutsideEnd to Outside; "None", null or unknown give null so no position is set.
        /// </summary>
        private static ExcelDataLabelPosition? MapDataLabelPosition(string position)
        {
            return (position ?? "None").Trim().ToUpperInvariant() switch
            {
                "CENTER" => ExcelDataLabelPosition.Center,
                "INSIDEEND" => ExcelDataLabelPosition.Inside,
                "INSIDEBASE" => ExcelDataLabelPosition.Below,
                "OUTSIDEEND" => ExcelDataLabelPosition.Outside,
                _ => null,
            };
        }

        /// <summary>
        /// One store entry: a chart's settings and its current series, replaced together or one at
        /// a time by AddOrUpdateChart.
        /// </summary>
        private class StoredChart
        {
            internal ChartInfo Info { get; set; }

            internal ChartSeriesData SeriesData { get; set; }
        }
    }
}
