/*
 * Computes the aggregate for each pivot cell from a set of raw records, and rewrites the header
 * and value grids around those results. GetAggregatedValue picks one routine by type name. Each
 * routine walks the row header's record list and keeps only records that are also keys of the
 * column header's IndexObject. It reads each kept record's member from valueMatrix and passes the
 * record to PivotUtils.AddOrUpdateItem with rawDataIndexPosition. The header passes fill blank
 * column header slots with spanned copies and subtotal cells, add grand total headers, and turn a
 * selected field's cells into running totals in both the value grid and AggregateValueMatrix.
 * OnAggregation stores a changed aggregation type and reruns the engine through UpdateEngine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Text.Json;
using System.Collections;
using Syncfusion.XlsIO;

namespace Syncfusion.Pivot.Engine
{
    public partial class PivotEngine<TValue>
    {
        #region Internal Methods

        /// <summary>
        /// Turns the cells of one value field into running totals. For the row axis the work goes
        /// to UpdateTotalValueOnRow. Otherwise the sum runs across each row in the order of
        /// AggregateHeaders. Data rows sit valueCount rows below their headers, so row header m
        /// pairs with data row m + valueCount.
        /// </summary>
        private void UpdateRunningTotals(SelectedHeader selectedHeader, List<int> columnIndex, Matrix<AxisSet> rowheads, Matrix<Matrix<AxisSet>> data, int valueCount, Dictionary<string, int[]> pivotIndex, Matrix<AxisSet> activeColumn)
        {
            if (selectedHeader.Axis == "row")
                UpdateTotalValueOnRow(selectedHeader, columnIndex, rowheads, data, valueCount, pivotIndex);
            else
            {
                var aggregateHeaders = selectedHeader.AggregateHeaders;
                // The running sum restarts at zero for every row header. Example: if three
                // aggregate headers match cells of 10, 20 and 5, those cells show 10, 30 and 35.
                for (var m = 0; m < rowheads.Count(); m++)
                {
                    if (rowheads[m] != null && data[m + valueCount] != null)
                    {
                        // With lifted double? addition, sum becomes null as soon as a null Value
                        // is added and stays null for the rest of the row; the matrix then records
                        // 0 for those cells.
                        double? sum = 0;
                        for (int n = 0; n < aggregateHeaders.Count; n++)
                        {
                            object obj;
                            // Only the first active column that carries the aggregate header's
                            // level name and holds a value cell of the selected field is used; the
                            // break ends the scan for this aggregate header.
                            for (int o = 0; o < activeColumn.Count(); o++)
                            {
                                if (activeColumn[o] != null && activeColumn[o].ValueSort.TryGetValue((string)aggregateHeaders[n].ValueSort["levelName"], out obj) && data[m + valueCount][o].Axis == "value" && PivotUtils.ConvertToString(data[m + valueCount][o].ActualText) == selectedHeader.Value)
                                {
                                    // Grand total columns add nothing to the running sum, but
                                    // their pivotIndex entry is still removed below.
                                    if (activeColumn[o].Type != "grand sum")
                                    {
                                        sum += data[m + valueCount][o].Value;
                                        data[m + valueCount][o].FormattedText = GetFormattedValue(sum, selectedHeader.Value).FormattedText;
                                        // Matrix rows are allocated on first use, with the width
                                        // of the first PivotValues row.
                                        if (AggregateValueMatrix[m + valueCount] == null)
                                        {
                                            AggregateValueMatrix[m + valueCount] = new double[PivotValues[0].Count()];
                                        }

                                        AggregateValueMatrix[m + valueCount][o] = sum == null ? 0 : (double)sum;
                                        advancedCellValues[data[m + valueCount][o]] = AggregateValueMatrix[m + valueCount][o];
                                    }
                                    // pivotIndex keys have the form "row,column", so this drops
                                    // the entry of the cell just handled.
                                    pivotIndex.Remove((m + valueCount).ToString() + "," + o.ToString());
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Works like the column branch of UpdateRunningTotals, but the sum runs down each listed
        /// column over the row headers, in the order of AggregateHeaders. A row header must also
        /// sit at the aggregate header's Level to match. The sum restarts at zero for each column.
        /// </summary>
        private void UpdateTotalValueOnRow(SelectedHeader selectedHeader, List<int> columnIndex, Matrix<AxisSet> rowheads, Matrix<Matrix<AxisSet>> data, int valueCount, Dictionary<string, int[]> pivotIndex)
        {
            var aggregateHeaders = selectedHeader.AggregateHeaders;
            for (var k = 0; k < columnIndex.Count; k++)
            {
                double? sum = 0;
                for (int x = 0; x < aggregateHeaders.Count; x++)
                {
                    object levelName;
                    for (var i = 0; i < rowheads.Count(); i++)
                    {
                        if (rowheads[i] != null && rowheads[i].ValueSort.TryGetValue((string)aggregateHeaders[x].ValueSort["levelName"], out levelName) && rowheads[i].Level == aggregateHeaders[x].Level && data[i + valueCount][columnIndex[k]].Axis == "value" && PivotUtils.ConvertToString(data[i + valueCount][columnIndex[k]].ActualText) == selectedHeader.Value)
                        {
                            // Grand total rows keep their own value and add nothing to the running
                            // sum.
                            if (rowheads[i].Type != "grand sum")
                            {
                                sum += data[i + valueCount][columnIndex[k]].Value;
                                data[i + valueCount][columnIndex[k]].FormattedText = GetFormattedValue(sum, selectedHeader.Value).FormattedText;
                                if (AggregateValueMatrix[i + valueCount] == null)
                                {
                                    AggregateValueMatrix[i + valueCount] = new double[PivotValues[0].Count()];
                                }

                                AggregateValueMatrix[i + valueCount][columnIndex[k]] = sum == null ? 0 : (double)sum;
                                advancedCellValues[data[i + valueCount][columnIndex[k]]] = AggregateValueMatrix[i + valueCount][columnIndex[k]];
                            }
                            pivotIndex.Remove((i + valueCount).ToString() + "," + columnIndex[k].ToString());
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds one synthetic column header whose Index and IndexObject are the union of every
        /// header whose levelName starts with name, using ordinal comparison. Index is re-sorted
        /// after each merge. If two matching headers share an IndexObject key, ToDictionary throws
        /// ArgumentException. With no match the result has empty collections.
        /// </summary>
        private static AxisSet GetSelectedColumn(string name, List<AxisSet> columnHeaders)
        {
            AxisSet columnMembers = new AxisSet() { Axis = "column", Index = new List<int>(), IndexObject = new SortedList<int, int>() };
            foreach (var ch in columnHeaders)
            {
                object levelName = null;
                if (ch != null && ch.ValueSort.TryGetValue("levelName", out levelName) && PivotUtils.ConvertToString(levelName).StartsWith(name, StringComparison.Ordinal))
                {
                    columnMembers.Index = columnMembers.Index.Concat(ch.Index).ToList();
                    columnMembers.Index.Sort();
                    columnMembers.IndexObject = new SortedList<int, int>(columnMembers.IndexObject.Concat(ch.IndexObject).ToDictionary(k => k.Key, v => v.Value));
                }
            }
            return columnMembers;
        }

        /// <summary>
        /// Returns the first row header whose levelName equals name under ordinal comparison. A
        /// null or empty name also matches the first header of type grand sum. Null entries are
        /// skipped, and null is returned when nothing matches.
        /// </summary>
        private static AxisSet GetSelectedRow(string name, List<AxisSet> rowHeaders)
        {
            foreach (var rh in rowHeaders)
            {
                object levelName = null;
                if (rh == null)
                    continue;
                if ((rh.ValueSort.TryGetValue("levelName", out levelName) && PivotUtils.ConvertToString(levelName).Equals(name, StringComparison.Ordinal)) || (string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(rh.Type) && rh.Type.Equals("grand sum", StringComparison.Ordinal)))
                {
                    return rh;
                }
                }
            return null;
        }

        /// <summary>
        /// Applies a changed aggregation for a value field. The field list entry takes the new type
        /// as a string, and the first value setting with the same Name is replaced by field. If no
        /// setting matches, only the field list changes. With compression on, the compressed data
        /// and the valueMatrix read by the aggregation routines are rebuilt before the members are
        /// reset from HeaderInfo and the engine reruns.
        /// </summary>
        internal void OnAggregation(FieldOptions field)
        {
            FieldList[field.Name].AggregateType = field.Type.ToString();
            for (var i = 0; i < DataSourceSettings.Values.Count; i++)
            {
                if (DataSourceSettings.Values[i].Name == field.Name)
                {
                    DataSourceSettings.Values[i] = field;
                    break;
                }
            }

            if (allowDataCompression)
            {
                CastData = GenerateCompressedData();
                this.valueMatrix = GenerateValueMatrix();
            }
            RowMembers = HeaderInfo.RowHeaders;
            ColumnMembers = HeaderInfo.ColumnHeaders;
            this.UpdateEngine();
        }

        /// <summary>
        /// Selects the routine from the lower-cased type name. A null type and unlisted names such
        /// as sum or avg fall through to GetValue, which handles avg itself. Every routine returns
        /// null when no record of rowIndex is a key of columnIndex, so an empty cell stays distinct
        /// from a zero result.
        /// </summary>
        private double? GetAggregatedValue(List<int> rowIndex, SortedList<int, int> columnIndex, int valueIndex, string type, string fieldType)
        {
            switch (type?.ToLowerInvariant())
            {
                case "populationstdev":
                case "samplestdev":
                case "populationvar":
                case "samplevar":
                    return GetRootedValue(rowIndex, columnIndex, valueIndex, type, fieldType);
                case "count":
                    return GetCountValue(rowIndex, columnIndex, valueIndex, fieldType);
                case "distinctcount":
                    return GetDistinctCountValue(rowIndex, columnIndex, valueIndex, fieldType);
                case "product":
                    return GetProductValue(rowIndex, columnIndex, valueIndex, fieldType);
                case "min":
                    return GetMinimumValue(rowIndex, columnIndex, valueIndex, fieldType);
                case "max":
                    return GetMaximumValue(rowIndex, columnIndex, valueIndex, fieldType);
                case "calculatedfield":
                    return GetCalculatedFieldValue(rowIndex, columnIndex, valueIndex);
                case "median":
                    return GetMedianValue(rowIndex, columnIndex, valueIndex, fieldType);
                default:
                    return GetValue(rowIndex, columnIndex, valueIndex, type, fieldType);
            }
        }

        /// <summary>
        /// Counts matched records whose member is not null. With data compression on a number
        /// field, it adds the member's numeric value instead of 1. Example without compression:
        /// matched members 4, null and 9 give 2.
        /// </summary>
        private double? GetCountValue(List<int> rowIndex, SortedList<int, int> columnIndex, int valueIndex, string fieldType)
        {
            double? currentValue = 0;
            bool isDataMatch = false;
            bool isFieldNumber = fieldType.Equals("number", StringComparison.Ordinal);
            for (int i = 0, len = rowIndex.Count; i < len; i++)
            {
                int row = rowIndex[i];
                if (columnIndex.ContainsKey(row))
                {
                    isDataMatch = true;
                    PivotUtils.AddOrUpdateItem(rawDataIndexPosition, row);
                    var value = valueMatrix[row][valueIndex].Member;
                    currentValue = currentValue + (value == null ? 0 : allowDataCompression && isFieldNumber ? Convert.ToDouble(value, CultureInfo.InvariantCulture) : 1);
                }
            }
            return isDataMatch ? currentValue : null;
        }

        /// <summary>
        /// Counts the distinct string forms of matched members. For number fields, a value that
        /// does not parse as a double is skipped and never enters the collection. Example without
        /// compression: 5, 5 and 7 give 2. With compression, the parsed value of each new distinct
        /// entry is added instead of 1.
        /// </summary>
        private double? GetDistinctCountValue(List<int> rowIndex, SortedList<int, int> columnIndex, int valueIndex, string fieldType)
        {
            double? currentValue = 0;
            bool isDataMatch = false;
            bool isFieldNumber = fieldType.Equals("number", StringComparison.Ordinal);
            SortedList<string, double?> distinctCollection = new SortedList<string, double?>();
            for (int i = 0, len = rowIndex.Count; i < len; i++)
            {
                int row = rowIndex[i];
                if (columnIndex.ContainsKey(row))
                {
                    PivotUtils.AddOrUpdateItem(rawDataIndexPosition, row);
                    isDataMatch = true;
                    var actualValue = valueMatrix[row][valueIndex]?.Member != null ? PivotUtils.ConvertToString(valueMatrix[row][valueIndex].Member) : null;
                    if (actualValue != null && distinctCollection.Count >= 0 && !distinctCollection.ContainsKey(actualValue))
                    {
                        // For non-number fields validValue is always 1, so every distinct non-null
                        // string counts.
                        double? validValue = isFieldNumber ? (double.TryParse(actualValue, NumberStyles.Any, CultureInfo.InvariantCulture, out double x) ? x : null) : 1;
                        if (validValue != null)
                        {
                            currentValue = currentValue + (allowDataCompression ? validValue : 1);
                            distinctCollection.Add(actualValue, validValue);
                        }
                    }
                }
            }
            return isDataMatch ? currentValue : null;
        }

        /// <summary>
        /// Multiplies the parsed values of matched records. For non-number fields each non-null
        /// member parses as "1", so the product is 1. Example for a number field: 2, 3 and 4 give
        /// 24.
        /// </summary>
        private double? GetProductValue(List<int> rowIndex, SortedList<int, int> columnIndex, int valueIndex, string fieldType)
        {
            double? currentValue = 0;
            var initial = true;
            bool isDataMatch = false;
            bool isFieldNumber = fieldType.Equals("number", StringComparison.Ordinal);
            for (int i = 0, len = rowIndex.Count; i < len; i++)
            {
                int row = rowIndex[i];
                if (columnIndex.ContainsKey(row))
                {
                    PivotUtils.AddOrUpdateItem(rawDataIndexPosition, row);
                    isDataMatch = true;
                    var value = valueMatrix[row][valueIndex].Member;
                    double? actualValue = value != null && double.TryParse(isFieldNumber ? PivotUtils.ConvertToString(value) : "1", NumberStyles.Any, CultureInfo.InvariantCulture, out double x) ? x : null;
                    if (actualValue != null)
                    {
                        // currentValue starts at 0, so the first usable value restarts the product
                        // at 1. If the first matched record was unusable, currentValue is null
                        // here and the product also restarts at 1.
                        currentValue = (initial || currentValue == null) ? 1 : currentValue;
                        currentValue = currentValue * actualValue;
                    }
                    else if (initial)
                    {
                        // A first record without a usable value leaves the cell null until a
                        // usable value appears.
                        currentValue = null;
                    }
                    initial = false;
                }
            }
            return isDataMatch ? currentValue : null;
        }

        /// <summary>
        /// Computes a variance or standard deviation in two passes: it first collects the usable
        /// values and their sum, then adds the squared deviations from the mean. Population forms
        /// divide by the record count and sample forms by count minus one. Example: 2, 4 and 6 have
        /// mean 4 and squared deviations totalling 8, so populationvar is about 2.667, samplevar 4,
        /// samplestdev 2 and populationstdev about 1.633.
        /// </summary>
        private double? GetRootedValue(List<int> rowIndex, SortedList<int, int> columnIndex, int valueIndex, string type, string fieldType)
        {
            double? currentValue = 0;
            bool isDataMatch = false;
            int recordCount = 0;
            double sum = 0;
            bool isFieldNumber = fieldType.Equals("number", StringComparison.Ordinal);
            List<double> storedValues = new List<double>();
            double x = 0;
            for (int i = 0, len = rowIndex.Count; i < len; i++)
            {
                int row = rowIndex[i];
                if (columnIndex.ContainsKey(row))
                {
                    isDataMatch = true;
                    PivotUtils.AddOrUpdateItem(rawDataIndexPosition, row);
                    var value = valueMatrix[row][valueIndex].Member;
                    double? actualValue = value != null && double.TryParse(isFieldNumber ? PivotUtils.ConvertToString(value) : "1", NumberStyles.Any, CultureInfo.InvariantCulture, out double d) ? d : null;
                    if (actualValue != null)
                    {
                        sum = sum + (double)actualValue;
                        storedValues.Add((double)actualValue);
                        recordCount = recordCount + 1;
                    }
                }
            }
            if (recordCount > 0)
            {
                double average = sum / recordCount;
                for (int i = 0; i < storedValues.Count; i++)
                {
                    x = x + Math.Pow((storedValues[i] - average), 2);
                }
                double rootValue;
                var aggregationOptions = new List<string>() { "populationstdev", "samplestdev" };
                // Standard deviation forms take the square root of the matching variance.
                if (aggregationOptions.IndexOf(type.ToLowerInvariant()) != -1)
                {
                    rootValue = Math.Sqrt(x / (type.Equals("populationstdev", StringComparison.OrdinalIgnoreCase) ? recordCount : recordCount - 1));
                }
                else
                {
                    rootValue = x / (type.Equals("populationvar", StringComparison.OrdinalIgnoreCase) ? recordCount : recordCount - 1);
                }
                // A zero result, as with identical values, is reported as NaN rather than 0.
                currentValue = rootValue == 0 ? double.NaN : rootValue;
            }
            else
            {
                // Matched records with no usable value leave sum at 0, so the cell shows 0 rather
                // than null.
                currentValue = sum;
            }
            return isDataMatch ? currentValue : null;
        }

        /// <summary>
        /// Keeps the smallest parsed value of matched records. A null member, or one that does not
        /// parse in a number field, is skipped and does not count as a match. The first usable
        /// value seeds the result, and later values replace it only when smaller. For non-number
        /// fields every present member reads as 1, so the minimum is 1.
        /// </summary>
        private double? GetMinimumValue(List<int> rowIndex, SortedList<int, int> columnIndex, int valueIndex, string fieldType)
        {
            double? currentValue = null;
            bool isFieldNumber = fieldType.Equals("number", StringComparison.Ordinal);
            bool isDataMatch = false;
            bool isInitial = true;
            for (int i = 0, len = rowIndex.Count; i < len; i++)
            {
                int row = rowIndex[i];
                var value = valueMatrix[row][valueIndex].Member;
                if (columnIndex.ContainsKey(row))
                {
                    if (double.TryParse(isFieldNumber ? value != null ? PivotUtils.ConvertToString(value) : null : value != null ? "1" : null, NumberStyles.Any, CultureInfo.InvariantCulture, out double result))
                    {
                        isDataMatch = true;
                        PivotUtils.AddOrUpdateItem(rawDataIndexPosition, row);
                        if (currentValue == null && value == null)
                        {
                            currentValue = result;
                        }
                        else if (isInitial)
                        {
                            currentValue = result;
                            isInitial = false;
                        }
                        else
                        {
                            currentValue = result < currentValue && currentValue != null ? result : currentValue;
                        }
                    }
                }
            }
            return isDataMatch ? currentValue : null;
        }

        /// <summary>
        /// Works like GetMinimumValue but keeps the largest value. currentValue starts at 0, yet
        /// the first usable value overwrites it, so -5 and -2 yield -2 rather than 0.
        /// </summary>
        private double? GetMaximumValue(List<int> rowIndex, SortedList<int, int> columnIndex, int valueIndex, string fieldType)
        {
            double? currentValue = 0;
            bool isFieldNumber = fieldType.Equals("number", StringComparison.Ordinal);
            bool isDataMatch = false;
            bool isInitial = true;
            for (int i = 0, len = rowIndex.Count; i < len; i++)
            {
                int row = rowIndex[i];
                var value = valueMatrix[row][valueIndex].Member;
                if (columnIndex.ContainsKey(row))
                {
                    if (double.TryParse(isFieldNumber ? value != null ? PivotUtils.ConvertToString(value) : null : value != null ? "1" : null, NumberStyles.Any, CultureInfo.InvariantCulture, out double result))
                    {
                        isDataMatch = true;
                        PivotUtils.AddOrUpdateItem(rawDataIndexPosition, row);
                        if (isInitial)
                        {
                            currentValue = result;
                            isInitial = false;
                        }
                        else
                        {
                            currentValue = result > currentValue && currentValue != null ? result : currentValue;
                        }
                    }
                }
            }
            return isDataMatch ? currentValue : null;
        }

        /// <summary>
        /// Collects the usable values, sorts them and takes the middle one. Example: 2, 9 and 4
        /// sort to 2, 4 and 9, and position (3 + 1) / 2 - 1 = 1 gives 4. For an even count the two
        /// middle values are averaged: 1, 3, 5 and 7 use positions 1 and 2 and give 4. The cell is
        /// null when no value is usable, because only parsed values set isDataMatch.
        /// </summary>
        private double? GetMedianValue(List<int> rowIndex, SortedList<int, int> columnIndex, int valueIndex, string fieldType)
        {
            double? currentValue = 0;
            bool isDataMatch = false;
            bool isFieldNumber = fieldType.Equals("number", StringComparison.Ordinal);
            List<double> medianValues = new List<double>();
            int medianPosition = 0;
            for (int i = 0, len = rowIndex.Count; i < len; i++)
            {
                int row = rowIndex[i];
                var value = valueMatrix[row][valueIndex].Member;
                if (columnIndex.ContainsKey(row))
                {
                    if (double.TryParse(isFieldNumber ? value != null ? PivotUtils.ConvertToString(value) : null : value != null ? "1" : null, NumberStyles.Any, CultureInfo.InvariantCulture, out double result))
                    {
                        isDataMatch = true;
                        PivotUtils.AddOrUpdateItem(rawDataIndexPosition, row);
                        medianValues.Add(result);
                    }
                }
            }
            var count = medianValues.Count;

            if (count > 0)
            {
                medianValues.Sort();

                if (count % 2 == 0)
                {
                    // For two values count / 2 is 1, which the guard maps to position 0, the same
                    // as count / 2 - 1.
                    medianPosition = (count / 2) <= 1 ? 0 : (count / 2) - 1;
                    currentValue = (medianValues[medianPosition] + medianValues[medianPosition + 1]) / 2;
                }
                else
                {
                    medianPosition = ((count + 1) / 2) <= 1 ? 0 : ((count + 1) / 2) - 1;
                    currentValue = medianValues[medianPosition];
                }
            }
            return isDataMatch ? currentValue : null;
        }

        /// <summary>
        /// Sums the parsed values of matched records. For avg it divides by the number of records
        /// that had a usable value. Example: 4, null and 8 give a sum of 12 and an avg of 6. If
        /// every matched member is unusable, the cell stays null.
        /// </summary>
        private double? GetValue(List<int> rowIndex, SortedList<int, int> columnIndex, int valueIndex, string type, string fieldType)
        {
            double? currentValue = null;
            var recordCount = 0;
            var isDataMatch = false;
            bool isFieldNumber = fieldType.Equals("number", StringComparison.Ordinal);
            for (int i = 0, len = rowIndex.Count; i < len; i++)
            {
                int row = rowIndex[i];
                if (columnIndex.ContainsKey(row))
                {
                    isDataMatch = true;
                    PivotUtils.AddOrUpdateItem(rawDataIndexPosition, row);
                    var value = valueMatrix[row][valueIndex].Member;
                    double? actualValue = value != null && double.TryParse(isFieldNumber ? PivotUtils.ConvertToString(value) : "1", NumberStyles.Any, CultureInfo.InvariantCulture, out double x) ? x : (double?)null;
                    if (currentValue == null && actualValue == null)
                    {
                        currentValue = actualValue;
                    }
                    else
                    {
                        if (currentValue == null)
                        {
                            currentValue = 0;
                        }
                        currentValue = currentValue + (actualValue ?? 0);
                    }
                    if (actualValue != null)
                    {
                        recordCount++;
                    }
                }
            }
            // A zero or null total skips the division and is returned as is. A non-zero total
            // always comes with at least one counted record, so recordCount is never zero here.
            if (type != null && type.Equals("avg", StringComparison.OrdinalIgnoreCase) && currentValue != 0 && currentValue != null)
            {
                return currentValue / recordCount;
            }
            return isDataMatch ? currentValue : null;
        }

        /// <summary>
        /// Fills the blank slots of each column header row in PivotValues so that every column has
        /// a header, and sets the spans. A null slot gets a copy of the most recent member together
        /// with that member's Index and IndexObject. With showSubTotalsAtTop the walk runs left to
        /// right from column 1 to reformAxisCount, and a member leads its run. Otherwise it runs
        /// right to left from the last column down to column 1, and a member closes its run.
        /// UpdateSavedCell adds the subtotal cells below each member.
        /// </summary>
        private void InsertSubTotals()
        {
            for (int valueCount = 0; valueCount < PivotValues.Count(); valueCount++)
            {
                var rowCellArray = PivotValues[valueCount];
                if (rowCellArray != null && rowCellArray.Count() > 0)
                {
                    AxisSet savedCell = null;
                    int cellSpanLength = 1;
                    Iterator index = new Iterator() { Index = new List<int>(), IndexObject = new SortedList<int, int>() };
                    var rowCount = 1;
                    var rowLength = showSubTotalsAtTop ? reformAxisCount : rowCellArray.Count();
                    var row = showSubTotalsAtTop ? rowCount : rowLength - 1;
                    var topLoopSpanCount = 0;
                    var topLoopCount = 0;
                    for (; rowCount < rowLength; rowCount++)
                    {
                        var cell = rowCellArray[row];
                        if (cell != null)
                        {
                            // The previous member's span is closed with the number of slots
                            // collected since it was saved.
                            if (savedCell != null)
                            {
                                savedCell.ColSpan = cellSpanLength;
                                savedCell.ColIndex = showSubTotalsAtTop ? savedCell.ColIndex + (cellSpanLength - 1) : savedCell.ColIndex - (cellSpanLength - 1);
                            }
                            if (showSubTotalsAtTop)
                            {
                                topLoopCount = GetMembersSpanCount(rowCellArray, row);
                                topLoopSpanCount = topLoopCount;
                            }
                            // The member's index collections are set aside and emptied while
                            // FrameHeaderWithKeys builds savedCell, then restored on the member.
                            index = new Iterator() { Index = cell.Index, IndexObject = cell.IndexObject };
                            cell.Index = new List<int>();
                            cell.IndexObject = new SortedList<int, int>();
                            savedCell = PivotUtils.FrameHeaderWithKeys(cell, false, true);
                            cell.Index = index.Index;
                            cell.IndexObject = index.IndexObject;
                            savedCell = UpdateSavedCell(valueCount, row, savedCell, cell);
                            cellSpanLength = 1;
                        }
                        else
                        {
                            // Filled slots are written to both PivotValues and ColumnHeaders,
                            // sharing the member's index collections.
                            rowCellArray[row] = ColumnHeaders[valueCount][row] = PivotUtils.FrameHeaderWithKeys(savedCell, false, true);
                            rowCellArray[row].Index = ColumnHeaders[valueCount][row].Index = index.Index;
                            rowCellArray[row].IndexObject = ColumnHeaders[valueCount][row].IndexObject = index.IndexObject;
                            ColumnHeaders[valueCount][row].IndexObject = index.IndexObject;
                            cellSpanLength++;

                            // At the top, each later slot takes the span still remaining: a member
                            // spanning 3 slots leaves fills with ColSpan 2, then 1.
                            if (showSubTotalsAtTop)
                            {
                                topLoopCount--;
                                rowCellArray[row].ColSpan = topLoopCount;
                                rowCellArray[row].ColIndex = rowCellArray[row].ColIndex + (cellSpanLength - 1);
                            }
                            else
                            {
                                // At the bottom, each fill's copied ColIndex moves back by one
                                // more than the previous fill's, because cellSpanLength grows with
                                // every blank slot.
                                rowCellArray[row].ColSpan = cellSpanLength;
                                rowCellArray[row].ColIndex = rowCellArray[row].ColIndex - (cellSpanLength - 1);
                            }
                        }
                        // Column 1 is the last slot of the bottom walk, so the open member's span
                        // is closed here. At the top, the full run length from GetMembersSpanCount
                        // is used.
                        if (row == 1 && savedCell != null)
                        {
                            if (showSubTotalsAtTop)
                            {
                                savedCell.ColSpan = topLoopSpanCount;
                                savedCell.ColIndex += cellSpanLength - 1;
                            }
                            else
                            {
                                savedCell.ColSpan = cellSpanLength;
                                savedCell.ColIndex -= cellSpanLength - 1;
                            }
                        }
                        if (showSubTotalsAtTop)
                        {
                            // When the run ends at the next member or at reformAxisCount, the
                            // first slot of the run receives the full span.
                            if (rowCellArray[row + 1] != null || row + 1 == reformAxisCount)
                            {
                                PivotValues[valueCount][row - cellSpanLength + 1].ColSpan = topLoopSpanCount;
                            }
                        }
                        row = showSubTotalsAtTop ? row + 1 : row - 1;
                    }
                }
            }
        }

        /// <summary>
        /// Counts the member at cellIndex plus the null slots after it, stopping at the next member
        /// or at reformAxisCount. Example: with reformAxisCount 5, a member at 1 and nulls at 2 and
        /// 3 before a member at 4 give 3.
        /// </summary>
        private int GetMembersSpanCount(Matrix<AxisSet> rowCellArray, int cellIndex)
        {
            int j = 1;
            for (int i = cellIndex + 1; i < reformAxisCount; i++)
            {
                if (rowCellArray[i] != null)
                {
                    break;
                }
                j++;
            }
            return j;
        }

        /// <summary>
        /// Walks down the header rows below row index at column columnCount while they are empty,
        /// and puts a subtotal header in each. A sum or grand sum member keeps its own type and
        /// text; any other member gets type sum and its text plus " Total". Each new cell has level
        /// -1 and shares the member's ValueSort dictionary. The walk stops at the first header row
        /// that is missing or already filled.
        /// </summary>
        private AxisSet UpdateSavedCell(int index, int columnCount, AxisSet savedCell, AxisSet cell)
        {
            for (int i = (index + 1); PivotValues[i] != null && PivotValues[i][columnCount] == null; i++)
            {
                // An undrilled member grows its RowSpan to cover every row walked so far. Example:
                // a member in row 0 with rows 1 and 2 empty ends with RowSpan 3, on both the grid
                // cell and savedCell.
                if (PivotValues[index][columnCount].IsDrilled == false)
                {
                    PivotValues[index][columnCount].RowSpan = i - index + 1;
                    savedCell.RowSpan = i - index + 1;
                }
                var content = new AxisSet()
                {
                    Type = (cell.Type == "sum" || cell.Type == "grand sum") ? cell.Type : "sum",
                    FormattedText = (cell.Type == "sum" || cell.Type == "grand sum") ? cell.FormattedText : cell.FormattedText + " Total",
                    Axis = "column",
                    Level = -1,
                    ColIndex = columnCount,
                    RowIndex = i,
                    ValueSort = cell.ValueSort
                };
                ColumnHeaders[i][columnCount] = content;
                PivotValues[i][columnCount] = content;
                // If the member carries the value-sort header text, the value sort is pointed at
                // this column.
                if (cell.ValueSort != null && DataSourceSettings.ValueSortSettings.HeaderText != null && cell.ValueSort.ContainsKey(DataSourceSettings.ValueSortSettings.HeaderText))
                {
                    DataSourceSettings.ValueSortSettings.ColumnIndex = columnCount;
                }
                // This expression is grand sum only when the member itself is a grand sum, and
                // such a member also spans all walked rows.
                if (((cell.Type == "sum" || cell.Type == "grand sum") ? cell.Type : "sum") == "grand sum")
                {
                    PivotValues[index][columnCount].RowSpan = i - index + 1;
                    savedCell.RowSpan = i - index + 1;
                }
                else if (PivotValues[index][columnCount].Type != "sum" && PivotValues[index][columnCount].IsDrilled)
                {
                    // For a drilled member that is not a sum, the first subtotal cell below it
                    // spans the rows walked below the member.
                    PivotValues[index + 1][columnCount].RowSpan = i - index;
                }
                else
                {
                    PivotValues[i][columnCount].RowSpan = -1;
                }
                // From the second walked row on, cells under a sum member or a drilled member get
                // RowSpan -1, whichever branch ran above.
                if (i > (index + 1))
                {
                    if (PivotValues[index][columnCount].Type == "sum" || (PivotValues[index][columnCount].Type != "sum" && PivotValues[index][columnCount].IsDrilled))
                    {
                        PivotValues[i][columnCount].RowSpan = -1;
                    }
                }
            }
            return savedCell;
        }

        /// <summary>
        /// Adds grand total headers to RowMembers and ColumnMembers. A row grand total is shown
        /// when grand totals are on for rows, or when the rows have no valid fields, and the scroll
        /// row count then grows by RowValuesLength. Otherwise the grand total is built on a
        /// throwaway list and kept only in rowGrandTotal. Columns follow the same rule.
        /// </summary>
        private void InsertAllMembersCommon()
        {
            // Both fields are reset so that a hidden grand total from an earlier run does not
            // remain once the total is shown.
            rowGrandTotal = columnGrandTotal = null;
            bool isRowEligible = ((this.DataSourceSettings.ShowGrandTotals && this.DataSourceSettings.ShowRowGrandTotals) || (GetValidFields(this.DataSourceSettings.Rows, false).Count <= 0));
            bool isColumnEligible = ((this.DataSourceSettings.ShowGrandTotals && this.DataSourceSettings.ShowColumnGrandTotals) || (GetValidFields(this.DataSourceSettings.Columns, false).Count <= 0));
            SortedList<int, int> indexObject = null;
            // filterMembers becomes a sorted lookup keyed and valued by each record index,
            // matching the shape of IndexObject. A duplicate record index makes ToDictionary
            // throw.
            if (filterMembers?.Count > 0)
            {
                indexObject = new SortedList<int, int>(filterMembers.ToDictionary(x => x, x => x));
            }
            if (isRowEligible)
            {
                this.InsertAllMembers(this.RowMembers, filterMembers, indexObject, "row");
                this.ScrollPageInfo.RowCount += this.ScrollPageInfo.RowValuesLength;
            }
            else
            {
                rowGrandTotal = InsertAllMembers(new List<AxisSet>(), filterMembers, indexObject, "row")?[0];
            }
            if (isColumnEligible)
            {
                this.InsertAllMembers(this.ColumnMembers, filterMembers, indexObject, "column");
                this.ScrollPageInfo.ColumnCount += this.ScrollPageInfo.ColumnValuesLength;
            }
            else
            {
                columnGrandTotal = InsertAllMembers(new List<AxisSet>(), filterMembers, indexObject, "column")?[0];
            }
        }

        /// <summary>
        /// Creates a grand total header over the filtered records and places it in headers:
        /// appended at the end when GrandTotalsPosition is Bottom, and inserted first otherwise.
        /// Ordinal is the header count before insertion. The same list is returned, so a caller
        /// that passes an empty list reads the new header at position 0.
        /// </summary>
        private List<AxisSet> InsertAllMembers(List<AxisSet> headers, List<int> index, SortedList<int, int> indexObject, string axis)
        {
            var isTopPosition = this.DataSourceSettings.GrandTotalsPosition == GrandTotalsPosition.Bottom;
            AxisSet axisSet = new AxisSet()
            {
                Index = index,
                Axis = axis,
                IndexObject = indexObject == null ? new SortedList<int, int>() : indexObject,
                Members = new List<AxisSet>(),
                FormattedText = "Grand Total",
                Ordinal = headers.Count,
                Type = "grand sum",
                ValueSort = new Dictionary<string, object>()
            };
            if (isTopPosition)
            {
                headers.Add(axisSet);
            }
            else
            {
                headers.Insert(0, axisSet);
            }
            // ^1 picks the last element, which is the header just appended.
            AxisSet set = headers[isTopPosition ? ^1 : 0];
            // These entries let GetSelectedRow and GetSelectedColumn find the grand total by a
            // levelName equal to its FormattedText.
            set.ValueSort.Add(set.FormattedText, 1);
            set.ValueSort.Add("levelName", set.FormattedText);
            return headers;
        }
        #endregion
    }
}
