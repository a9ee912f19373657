/*
 * Builds a pivot table in stages. RenderEngine resets all per-render state, loads the records and
 * works out the field names, and can compress the data. It then applies grouping and filter
 * validation, removes excluded fields from every axis, fills the field list and members, and
 * generates the table. UpdateEngine turns the row and column members into header and value
 * matrices, inserts subtotals, fills the cells, applies advanced aggregation and the tabular
 * layout, then calls ClearProperties to drop intermediate state. GetFormattedValue and
 * ApplyFormatting produce display text and conditional styles. Evaluate and its helpers reduce
 * calculated-field formula strings by repeated regex rewriting until no pattern matches. Dispose
 * nulls the shared fields, so an engine cannot be used after it.
 */
using Microsoft.CSharp.RuntimeBinder;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Dynamic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Syncfusion.Pivot.Engine
{
    public partial class PivotEngine<TValue>
    {
        /// <summary>
        /// InitProperties must run before anything else because it replaces every collection and
        /// DataSourceSettings. UpdateDataSource then fills CastData. When CastData is empty, none
        /// of the later steps run, IsEmptyData stays true from InitProperties, and the engine is
        /// returned with empty headers. The method always returns this, so the awaited result is
        /// the same instance.
        /// </summary>
        internal async Task<PivotEngine<TValue>> RenderEngine(DataOptions dataSourceSettings, CustomProperties customProperties = null, Func<AggregateEventArgs, Task<AggregateEventArgs>> getAggregateValueInfo = null)
        {
            InitProperties(dataSourceSettings, customProperties, getAggregateValueInfo);
            UpdateDataSource();
            if (CastData.Count > 0)
            {
                // Only the first record is checked. Expando or dynamic rows, and lists whose first
                // item is a string array, have no reflected properties, so Fields is left as it
                // is; otherwise the names come from itemProperties.
                bool isDynamicData = CastData[0] is ExpandoObject || CastData[0] is DynamicObject || (Data is IList && (Data as IList)[0] is string[]);
                Fields = isDynamicData ? this.Fields : itemProperties.Select(key => key.Name).ToList();
                // For dynamic rows with no known fields, the names are taken from the first record
                // alone, so a key that appears only in later records never becomes a field.
                if (Fields.Count == 0 && isDynamicData)
                {
                    List<object> items = new List<object>();
                    items.Add(CastData[0]);

                    Fields = DataUtil.GetColumnType(items, true).Select(item => item.Key).ToList();
                }

                // enablePaging and EnableValueSorting keep the false values set in InitProperties
                // unless customProperties is supplied. allowDataCompression is only true when
                // customProperties exists, so compression can only happen inside this block.
                if (customProperties != null)
                {
                    enablePaging = customProperties.EnablePaging;
                    EnableValueSorting = customProperties.EnableValueSorting;
                    enableOptimizedRendering = customProperties.EnableOptimizedRendering;
                    enableVirtualization = customProperties.EnableVirtualization;
                    enableDrillThrough = customProperties.EnableDrillThrough;
                    isTabular = customProperties.IsTabular;
                    if (allowDataCompression)
                    {
                        // The original records are kept in UncompressedData, and CastData is
                        // replaced, so every later step in this method works on the compressed
                        // rows.
                        IsDataCompressed = true;
                        UncompressedData = CastData;
                        CastData = GenerateCompressedData();
                    }
                }
                // Grouping runs before ValidateFilters and GenerateFieldList, so both of those
                // steps see the grouped data.
                if (IsGroupingUpdated)
                {
                    GenerateGroupData();
                }
                ValidateFilters();
                if (DataSourceSettings.ExcludeFields?.Length > 0)
                {
                    // The initializer stores the four axis lists themselves, not copies, so
                    // RemoveAt below edits DataSourceSettings directly.
                    List<List<FieldOptions>> flds = new List<List<FieldOptions>>()
                {
                    DataSourceSettings.Rows,
                    DataSourceSettings.Columns,
                    DataSourceSettings.Values,
                    DataSourceSettings.Filters
                };
                    for (int c = 0; c < flds.Count; c++)
                    {
                        for (int i = 0; i < flds[c].Count; i++)
                        {
                            if (DataSourceSettings.ExcludeFields.Contains(flds[c][i].Name))
                            {
                                flds[c].RemoveAt(i);
                                // Stepping i back keeps the loop from skipping the item that
                                // shifts into the removed slot. Example: excluding B from [A, B,
                                // C] removes index 1, i drops to 0 and then returns to 1, which
                                // now holds C.
                                i--;
                            }
                        }
                    }
                }
                // When value filters are both available and allowed, every header is expanded
                // whatever ExpandAll says; otherwise ExpandAll decides.
                isExpandAll = isValueFiltersAvail && DataSourceSettings.AllowValueFilter ? true : DataSourceSettings.ExpandAll;
                SavedFieldList = customProperties?.SavedFieldList;
                GenerateFieldList();
                List<FieldOptions> values = GetValidFields(DataSourceSettings.Values, false);
                // Only the axis named by ValueAxis gets the number of valid value fields; the
                // other axis stays at 1. Example: three value fields with ValueAxis "column" give
                // ColumnValuesLength 3 and RowValuesLength 1. Any other ValueAxis text leaves both
                // at 1.
                ScrollPageInfo.RowValuesLength = DataSourceSettings.ValueAxis.Equals("row", StringComparison.Ordinal) ? values.Count : 1;
                ScrollPageInfo.ColumnValuesLength = DataSourceSettings.ValueAxis.Equals("column", StringComparison.Ordinal) ? values.Count : 1;
                await FillFieldMembers(true);
                UpdateSortSettings();
                // filterMembers starts empty here so that UpdateFilterMembers refills it before
                // GenerateTableInfo and UpdateFilterPosition read it.
                filterMembers = new List<int>();
                UpdateFilterMembers();
                await GenerateTableInfo();
            }
            return this;
        }

        /// <summary>
        /// Runs at the end of UpdateEngine. Grand totals survive only when virtualization or paging
        /// is on. itemProperties survives when the data is compressed or drill-through is on.
        /// Value-filter headers are dropped only when value filtering is allowed.
        /// </summary>
        internal void ClearProperties()
        {
            if (!enableVirtualization && !enablePaging)
            {
                rowGrandTotal = null;
                columnGrandTotal = null;
            }
            aggregateHeaderInfo = null;
            if (!allowDataCompression || !IsDataCompressed)
            {
                if (!enableDrillThrough)
                {
                    itemProperties = null;
                }
            }
            if (DataSourceSettings.AllowValueFilter)
            {
                valueFilteredHeaders = null;
                saveDataHeaders = null;
            }
        }

        /// <summary>
        /// Puts every collection and flag back to a fresh state, so an engine that is rendered
        /// again carries nothing over from the previous settings. UpdateDataSourceSettings runs
        /// first so the rest of the render can rely on non-null axis lists.
        /// </summary>
        private void InitProperties(DataOptions dataSourceSettings, CustomProperties customProperties = null, Func<AggregateEventArgs, Task<AggregateEventArgs>> getAggregateValueInfo = null)
        {
            getValueCellInfo = getAggregateValueInfo;
            UpdateDataSourceSettings(dataSourceSettings);
            FormatFields = new Dictionary<string, FormatSettings>();
            calculatedFields = new Dictionary<string, CalculatedFields>();
            calculatedFormulas = new Dictionary<string, List<CalculatedFormulas>>();
            saveDataHeaders = new Dictionary<string, List<AxisSet>>();
            enablePaging = false;
            EnableValueSorting = false;
            HeaderInfo = new HeaderCollection
            {
                RowHeaders = new List<AxisSet>(),
                ColumnHeaders = new List<AxisSet>(),
                RowHeadersCount = 0,
                ColumnHeadersCount = 0
            };
            RowMembers = new List<AxisSet>();
            ColumnMembers = new List<AxisSet>();
            rowGrandTotal = null;
            columnGrandTotal = null;
            // Paging starts with one value row and one value column; RenderEngine sets the real
            // value lengths once the valid value fields are known.
            ScrollPageInfo = new PageInfo
            {
                MemberCount = -1,
                PageInLimit = false,
                EndPosition = 0,
                RemoveCount = 0,
                ColumnHeaderBufferCalculated = false,
                ColumnValuesLength = 1,
                RowValuesLength = 1,
                ColumnCount = 0,
                RowCount = 0,
                ColumnPageCount = 0,
                RowPageCount = 0,
                ColumnFirstLevel = 0,
                RowFirstLevel = 0,
                RowStartPosition = 0,
                ColumnStartPosition = 0
            };
            isValueFilterApplied = false;
            fieldBasedFilterInfo = new Dictionary<string, FilterInfo>();
            filterMembersPosition = new Dictionary<string, int>();
            aggregateHeaderInfo = new AggregateHeader
            {
                SelectedHeader = new List<SelectedHeader>(),
                Values = new List<string>()
            };
            rawDataIndexPosition = new SortedList<int, int>();
            fieldType = customProperties?.FieldType ?? new Dictionary<string, string>();
            isEditing = false;
            RowHeaders = new Matrix<ContentMatrix<AxisSet>>();
            Fields = new List<string>();
            IsEmptyData = true;
            // PageSettings is null without customProperties. With customProperties it is the
            // supplied settings, or the existing PageSettings when none are supplied.
            PageSettings = customProperties == null ? null : customProperties.PageSettings ?? PageSettings;
            allowDataCompression = customProperties != null && customProperties.AllowDataCompression;
            // Locale arrives as a JSON object string and is deserialized into a dictionary.
            // GetFormattedValue looks up the "Null" and "GroupOutOfRange" entries in it.
            Locale = customProperties?.Locale != null ? JsonSerializer.Deserialize<Dictionary<string, string>>(customProperties.Locale, (JsonSerializerOptions)null) : new Dictionary<string, string>();
        }

        /// <summary>
        /// Keeps the caller's object itself, not a copy, and replaces each null collection with an
        /// empty one, so the caller's settings are changed in place. The default ValueSortSettings
        /// uses "." as the delimiter that GetValueHeaderInfo joins header names with.
        /// </summary>
        private void UpdateDataSourceSettings(DataOptions dataSourceSettings)
        {
            DataSourceSettings = dataSourceSettings;
            DataSourceSettings.Rows = dataSourceSettings.Rows ?? new List<FieldOptions>();
            DataSourceSettings.Columns = dataSourceSettings.Columns ?? new List<FieldOptions>();
            DataSourceSettings.Values = dataSourceSettings.Values ?? new List<FieldOptions>();
            DataSourceSettings.Filters = dataSourceSettings.Filters ?? new List<FieldOptions>();
            DataSourceSettings.SortSettings = dataSourceSettings.SortSettings ?? new List<Sort>();
            DataSourceSettings.CalculatedFieldSettings = dataSourceSettings.CalculatedFieldSettings ?? new List<CalculatedFieldSettings>();
            DataSourceSettings.ValueSortSettings = dataSourceSettings.ValueSortSettings ?? new ValueSortSettings() { SortOrder = Sorting.None, HeaderDelimiter = ".", HeaderText = string.Empty };
            DataSourceSettings.FilterSettings = dataSourceSettings.FilterSettings ?? new List<Filter>();
            DataSourceSettings.GroupSettings = dataSourceSettings.GroupSettings ?? new List<GroupSettings>();
            DataSourceSettings.FormatSettings = dataSourceSettings.FormatSettings ?? new List<FormatSettings>();
            DataSourceSettings.FieldMapping = dataSourceSettings.FieldMapping ?? new List<FieldOptions>();
        }

        /// <summary>
        /// Keeps only the fields that exist in the data. Before FieldList is built, or when
        /// isDataCompressionEnabled is true, names are checked against Fields; afterwards they are
        /// checked against the FieldList keys. When Fields is null, the same list instance comes
        /// back unfiltered; otherwise a new list is returned, so removing items from it leaves the
        /// settings alone.
        /// </summary>
        private List<FieldOptions> GetValidFields(List<FieldOptions> collection, bool isDataCompressionEnabled = false)
        {
            if (FieldList == null || isDataCompressionEnabled)
            {
                if (Fields == null)
                {
                    return collection;
                }
                else
                {
                    return collection.Where(field => Fields.Contains(field.Name)).ToList();
                }
            }
            else
            {
                return collection.Where(field => FieldList.ContainsKey(field.Name)).ToList();
            }
        }

        /// <summary>
        /// Returns every row index of valueMatrix when the first valid row field or the first valid
        /// column field shows no-data items, and an empty array otherwise. Example: a valueMatrix
        /// with 3 rows gives [0, 1, 2]. It also records each filter member position under its
        /// string form.
        /// </summary>
        private int[] UpdateFilterPosition()
        {
            List<FieldOptions> rows = GetValidFields(DataSourceSettings.Rows, false);
            List<FieldOptions> columns = GetValidFields(DataSourceSettings.Columns, false);
            int[] members = new int[] { };
            if (rows.Count != 0 && (rows[0] != null && rows[0].ShowNoDataItems) || (columns.Count != 0 && (columns[0] != null && columns[0].ShowNoDataItems)))
            {
                int length = valueMatrix.GetLength(0);
                members = new int[length];
                for (int i = 0; i < length; i++)
                {
                    members[i] = i;
                }
            }
            for (int i = 0; i < filterMembers.Count; i++)
            {
                filterMembersPosition.AddOrUpdateItem(PivotUtils.ConvertToString(filterMembers[i]), filterMembers[i]);
            }
            return members;
        }

        private void UpdateEngine()
        {
            ScrollPageInfo.RemoveCount = 0;
            // Subtotals at the top need subtotals on, the Top position, column subtotals and a
            // non-tabular layout. Because && binds tighter than ||, the tabular layout always
            // turns bottom subtotals on.
            showSubTotalsAtTop = (DataSourceSettings.ShowSubTotals && DataSourceSettings.SubTotalsPosition == SubTotalsPosition.Top) && DataSourceSettings.ShowColumnSubTotals && (!isTabular);
            showSubTotalsAtBottom = (DataSourceSettings.ShowSubTotals && DataSourceSettings.SubTotalsPosition == SubTotalsPosition.Bottom) && DataSourceSettings.ShowRowSubTotals || (isTabular);
            CalculatePageSize();
            PivotValues = new Matrix<Matrix<AxisSet>>();
            ColumnHeaders = new Matrix<ContentMatrix<AxisSet>>();
            RowHeaders = new Matrix<ContentMatrix<AxisSet>>();
            Matrix<AxisSet> rowContent = new Matrix<AxisSet>();
            Matrix<AxisSet> columnContent = new Matrix<AxisSet>();
            List<FieldOptions> values = GetValidFields(DataSourceSettings.Values, false);
            ProcessAggregatedHeaders(GetValidFields(DataSourceSettings.Rows, false), GetValidFields(DataSourceSettings.Columns, false), RowMembers, ColumnMembers, values);
            // With values on the row axis, each column member spans one value column; otherwise it
            // spans one column per value field.
            GenerateHeaderData(ColumnMembers, columnContent, PivotValues, 0, DataSourceSettings.ValueAxis.Equals("row", StringComparison.Ordinal) ? 1 : values.Count);
            InsertSubTotals();
            bool showGrandTotalAtBottom = DataSourceSettings.GrandTotalsPosition == GrandTotalsPosition.Bottom;
            // When no grand total has been kept, it falls back to the last member if grand totals
            // sit at the bottom, and to the first member otherwise. RowMembers and ColumnMembers
            // must therefore hold at least one member.
            FillTableData(RowMembers, rowContent, columnContent, PivotValues, values.Count, rowGrandTotal ?? RowMembers[(showGrandTotalAtBottom ? ^1 : 0)], columnGrandTotal ?? ColumnMembers[(showGrandTotalAtBottom ? ^1 : 0)]);
            PerformAdvancedAggregation(rowContent, columnContent, PivotValues, values);
            if (isTabular)
            {
                // The tabular layout rebuilds PivotValues first, and SetRowSpan runs after that so
                // it works on the rebuilt matrix.
                PivotValues = GetTabularPivotValues();
                SetRowSpan();
            }
            IsEngineUpdated = true;
            // Emptiness is checked only after the matrices are built, and ClearProperties runs
            // last because the earlier steps still use the grand totals and header info it may
            // drop.
            CheckEmptyData(RowMembers, ColumnMembers);
            UpdateCalcExpressionInfo(true);
            ClearProperties();
        }

        /// <summary>
        /// Rows are checked before columns, so a field found on both axes reports "row". The result
        /// is "row", "column", or an empty string when the field is on neither axis or not valid.
        /// </summary>
        private string GetAxisByFieldName(string fieldName)
        {
            List<FieldOptions> rows = GetValidFields(DataSourceSettings.Rows, false);
            List<FieldOptions> columns = GetValidFields(DataSourceSettings.Columns, false);
            string axis = string.Empty;
            if (rows != null && rows.Count > 0)
            {
                axis = PivotUtils.GetFieldByName(rows, fieldName) != null ? "row" : string.Empty;
            }
            if (string.IsNullOrEmpty(axis) && columns != null && columns.Count > 0)
            {
                axis = PivotUtils.GetFieldByName(columns, fieldName) != null ? "column" : string.Empty;
            }
            return axis;
        }

        /// <summary>
        /// Creates the value header row the first time data[dataCount] is empty. The same AxisSet
        /// is stored in both data and RowHeaders[actualCount], so ValueSort changes show in both
        /// places. The Caption is used when it is non-empty; otherwise the Name.
        /// </summary>
        private Matrix<Matrix<AxisSet>> GetValueHeaderInfo(List<FieldOptions> values, Matrix<Matrix<AxisSet>> data, int actualCount, int dataCount, int index)
        {
            string header = !string.IsNullOrEmpty(values[index].Caption) ? values[index].Caption : values[index].Name;
            Matrix<AxisSet> content = data[dataCount];
            if (content == null)
            {
                data[dataCount] = new Matrix<AxisSet>();
                content = data[dataCount];
                RowHeaders[actualCount] = new ContentMatrix<AxisSet>();
                content[0] = RowHeaders[actualCount][0] = CreateAxisSet("row", values[index].Name, header, 0, dataCount, 0, new Dictionary<string, object>(), "value");
            }
            AxisSet temp = content[0];
            // Reads the levelName of the row index + 1 places above, which for consecutive value
            // rows is the same parent row. Example: parent "North", delimiter "." and header
            // "Sales" give "North.Sales". That text is stored both as a ValueSort key set to 1 and
            // as the new levelName.
            string currentValue = (string)data[dataCount - index - 1][0].ValueSort["levelName"] + DataSourceSettings.ValueSortSettings.HeaderDelimiter + header;
            temp.ValueSort[currentValue] = 1;
            temp.ValueSort["levelName"] = currentValue;
            return data;
        }

        /// <summary>
        /// The defaults leave ValueSort null, so callers that later read ValueSort, as
        /// GetValueHeaderInfo does, must pass a dictionary.
        /// </summary>
        private static AxisSet CreateAxisSet(string axis, object actualText, string formattedText, int columnIndex, int rowIndex, int level = 0, Dictionary<string, object> valueSort = null, string type = null, bool hasChild = false, int columnSpan = 0)
        {
            return new AxisSet()
            {
                Axis = axis,
                ActualText = actualText,
                FormattedText = formattedText,
                ColIndex = columnIndex,
                RowIndex = rowIndex,
                Level = level,
                ValueSort = valueSort,
                Type = type,
                HasChild = hasChild,
                ColSpan = columnSpan
            };
        }

        /// <summary>
        /// The data counts as empty when either axis has no members, when the last row member is a
        /// "grand sum" with no Index entries, or when the last column member is a "grand sum" with
        /// no IndexObject keys; otherwise it is not empty.
        /// </summary>
        private void CheckEmptyData(List<AxisSet> rowHeaders, List<AxisSet> columnHeaders)
        {
            IsEmptyData = false;
            if ((rowHeaders.Count > 0 && rowHeaders[^1].Type == "grand sum" && rowHeaders[^1].Index.Count == 0) || (columnHeaders.Count > 0 && columnHeaders[^1].Type == "grand sum" && columnHeaders[^1].IndexObject.Keys.Count == 0) || (rowHeaders.Count == 0 || columnHeaders.Count == 0))
            {
                IsEmptyData = true;
            }
        }

        internal void SetFormattedFields()
        {
            // When FormatSettings is null, the lifted comparison i < null is false, so the loop is
            // skipped without an exception.
            for (int i = 0; i < DataSourceSettings.FormatSettings?.Count; i++)
            {
                FormatFields.AddOrUpdateItem(DataSourceSettings.FormatSettings[i].Name, DataSourceSettings.FormatSettings[i]);
            }
        }

        /// <summary>
        /// A null value is shown as the locale's "GroupOutOfRange" text for grouped fields, or its
        /// "Null" text for other fields, with "OutOfRange" and "Null" as fallbacks when those
        /// entries are null. DateText always keeps the unformatted text. Formatting only applies
        /// when the field has a format and the value is not null.
        /// </summary>
        internal FormattedMember GetFormattedValue(object val, string fieldName)
        {
            object actualText = val ?? (GroupedFields != null && GroupedFields.ContainsKey(fieldName) ? Locale.GetValueOrDefault("GroupOutOfRange") != null ? Locale.GetValueOrDefault("GroupOutOfRange") : "OutOfRange" : Locale.GetValueOrDefault("Null") != null ? Locale.GetValueOrDefault("Null") : "Null");
            string formattedText = actualText != null ? PivotUtils.ConvertToString(actualText) : null;
            FormattedMember actualMemberObj = new FormattedMember()
            {
                FormattedText = formattedText,
                ActualText = actualText,
                DateText = formattedText
            };
            if (FormatFields.TryGetValue(fieldName, out FormatSettings format) && val != null)
            {
                // The FieldList lookup sits outside the try, so a field missing from FieldList
                // fails even for custom fields.
                bool isCustomField = FieldList[fieldName].IsCustomField;
                try
                {
                    if (format.Type.Equals(FormatType.DateTime))
                    {
                        // Dates are converted with the current culture, while numeric strings
                        // below are parsed with the invariant culture.
                        actualMemberObj.FormattedText = Intl.GetDateFormat(Convert.ToDateTime(val, CultureInfo.CurrentCulture), format.Format, null);
                    }
                    else if (val is string strVal)
                    {
                        // NumberStyles.Any with the invariant culture accepts thousands
                        // separators, so "1,234.5" parses as 1234.5. Text that is not a number is
                        // formatted as NaN.
                        if (double.TryParse(strVal, NumberStyles.Any, CultureInfo.InvariantCulture, out double result))
                        {
                            actualMemberObj.FormattedText = Intl.GetNumericFormat(result, format.Format, format);
                        }
                        else
                        {
                            actualMemberObj.FormattedText = Intl.GetNumericFormat(double.NaN, format.Format, format);
                        }
                    }
                    else
                    {
                        actualMemberObj.FormattedText = val != null ? Intl.GetNumericFormat(Convert.ToDouble(val, CultureInfo.InvariantCulture), format.Format, format) : null;
                    }
                    actualMemberObj.ActualText = val;
                    if (isCustomField)
                    {
                        actualMemberObj.FormattedText = actualMemberObj.FormattedText.Equals("NaN", StringComparison.Ordinal) ? formattedText : actualMemberObj.FormattedText;
                    }
                }
                catch (Exception)
                {
                    if (!isCustomField)
                    {
                        throw;
                    }
                }
                finally
                {
                    // The finally block runs even after a swallowed exception. A custom field
                    // whose text is empty or "NaN" falls back to the unformatted text, so it never
                    // shows "NaN".
                    if (isCustomField)
                    {
                        actualMemberObj.FormattedText = string.IsNullOrEmpty(actualMemberObj.FormattedText) || actualMemberObj.FormattedText.Equals("NaN", StringComparison.Ordinal) ? formattedText : actualMemberObj.FormattedText;
                    }
                }
            }
            return actualMemberObj;
        }

        /// <summary>
        /// Does not allocate valueMatrix. The matrix must already hold CastData.Count rows, each
        /// with a cell for every index in Fields, because column j stands for Fields[j]. Only
        /// fields whose members are filled get a Member, and the same array is returned.
        /// </summary>
        private ValueMatrixInfo[][] GenerateValueMatrix()
        {
            for (int i = 0, itemsLength = CastData.Count; i < itemsLength; i++)
            {
                for (int j = 0; j < Fields.Count; j++)
                {
                    string fieldName = Fields[j];
                    if (FieldList[fieldName].IsMembersFilled)
                    {
                        ValueMatrixInfo valueMatrixInfo = valueMatrix[i][j];
                        valueMatrixInfo.Member = GetHeaderValue(CastData[i], fieldName, j);
                    }
                }
            }
            return valueMatrix;
        }

        /// <summary>
        /// Advanced types are matched by the enum name text, so a type name must equal one of these
        /// strings exactly. The full Values list is checked, including fields missing from the
        /// data.
        /// </summary>
        private void ValidateValueFields()
        {
            IsValueHasAdvancedAggregate = false;
            HashSet<string> advancedAggregateTypes = new HashSet<string>()
            {
                "DifferenceFrom",
                "PercentageOfDifferenceFrom",
                "PercentageOfParentRowTotal",
                "PercentageOfParentColumnTotal",
                "PercentageOfParentTotal",
                "RunningTotals"
            };
            IsValueHasAdvancedAggregate = DataSourceSettings.Values.Any(value => advancedAggregateTypes.Contains(value.Type.ToString()));
        }

        /// <summary>
        /// Calling it twice is harmless, since the only call on a field is null-conditional; any
        /// other method used afterwards runs into the nulled fields.
        /// </summary>
        internal void Dispose()
        {
            //Disposing of fields and also set null for the fields
            GroupRawDataIndex = null;
            Locale = null;
            calculatedFields = null;
            calculatedFormulas = null;
            valueMatrix = null;
            fieldType = null;
            fieldBasedFilterInfo = null;
            filterMembers = null;
            filterMembersPosition = null;
            drilledMembersInfo = null;
            rawDataIndexPosition = null;
            framedHeadersInfo = null;
            aggregateHeaderInfo = null;
            AggregateValueMatrix = null;
            valueFilteredHeaders = null;
            saveDataHeaders = null;
            getValueCellInfo = null;
            itemProperties = null;
            SavedFieldList = null;
            DataSourceSettings = null;
            Data = null;
            CastData = null;
            UncompressedData = null;
            Fields = null;
            FieldList = null;
            PivotValues = null;
            RowMembers = null;
            ColumnMembers = null;
            ColumnHeaders = null;
            RowHeaders = null;
            ScrollPageInfo = null;
            HeaderInfo = null;
            PageSettings = null;
            GroupedFields = null;
            FormatFields = null;
            rowGrandTotal = columnGrandTotal = null;
            mathRegex = bracesRegex = ternaryRegex = relationalRegex = logicalRegex = arithmeticRegex = null;
            PropHelper?.Dispose();
            PropHelper = null;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public async Task ApplyFormatting()
        {
            if (PivotValues != null)
            {
                //Applying cell level Formatting
                for (int i = 0, j = PivotValues.Count(); i < j; i++)
                {
                    // Column 0 holds the row header. In tabular mode the first rowMaxLevel + 1
                    // columns are row headers, so value cells start after them.
                    for (int k = isTabular ? rowMaxLevel + 1 : 1; PivotValues[i] != null && k < PivotValues[i].Count(); k++)
                    {
                        if (PivotValues[i][k].Axis == "value" && !string.IsNullOrEmpty(PivotValues[i][k].FormattedText))
                        {
                            // Style and CssClass are cleared before the rules are checked, so a
                            // cell that no longer meets a rule loses the style from an earlier
                            // pass.
                            PivotValues[i][k].Style = null;
                            PivotValues[i][k].CssClass = null;
                            List<ConditionalFormatSettings> conditionalFormatSettings = DataSourceSettings.ConditionalFormatSettings;
                            for (int n = 0, o = conditionalFormatSettings != null ? conditionalFormatSettings.Count : 0; n < o; n++)
                            {
                                // Grand-sum cells, and cells without row or column header text,
                                // are styled only by rules with ApplyGrandTotals set.
                                if (conditionalFormatSettings[n].ApplyGrandTotals
                                                || (!PivotValues[i][k].IsGrandSum
                                                && (!string.IsNullOrEmpty((string)PivotValues[i][k].RowHeaders) ? true : false)
                                                && (!string.IsNullOrEmpty((string)PivotValues[i][k].ColumnHeaders) ? true : false)))
                                {
                                    if (PivotUtils.CheckCondition(PivotValues[i][k].Value, conditionalFormatSettings[n].Conditions, conditionalFormatSettings[n].Value1, conditionalFormatSettings[n].Value2))
                                    {
                                        // A null Measure matches every value field; otherwise the
                                        // cell's ActualText must equal it. Rules are tried in
                                        // order, so when several match, the last one's style and
                                        // "format" + n class win.
                                        if (conditionalFormatSettings[n].Measure == null || (string)PivotValues[i][k].ActualText == conditionalFormatSettings[n].Measure)
                                        {
                                            // A non-null Label must appear as text in the row's
                                            // levelName, the cell's row headers, or its column
                                            // headers.
                                            if ((conditionalFormatSettings[n].Measure == null || (!string.IsNullOrEmpty(conditionalFormatSettings[n].Measure)))
                                                && (conditionalFormatSettings[n].Label == null || (!string.IsNullOrEmpty(conditionalFormatSettings[n].Label) && (((string)PivotValues[i][0].ValueSort["levelName"]).IndexOf(conditionalFormatSettings[n].Label, StringComparison.Ordinal) > -1 || ((string)PivotValues[i][k].RowHeaders).IndexOf(conditionalFormatSettings[n].Label, StringComparison.Ordinal) > -1 || ((string)PivotValues[i][k].ColumnHeaders).IndexOf(conditionalFormatSettings[n].Label, StringComparison.Ordinal) > -1))))
                                            {
                                                if (conditionalFormatSettings[n].Style != null && !string.IsNullOrEmpty(conditionalFormatSettings[n].Style.BackgroundColor))
                                                {
                                                    // The colour check skips the first character, so for
                                                    // "#1a2b3c" only "1a2b3c" is tested. The result is
                                                    // written back into the shared settings, so every
                                                    // later cell and later call sees the converted
                                                    // value.
                                                    conditionalFormatSettings[n].Style.BackgroundColor = PivotUtils.IsHex(conditionalFormatSettings[n].Style.BackgroundColor.Substring(1)) ? conditionalFormatSettings[n].Style.BackgroundColor : PivotUtils.ColorNameToHex(conditionalFormatSettings[n].Style.BackgroundColor);
                                                }
                                                if (conditionalFormatSettings[n].Style != null && !string.IsNullOrEmpty(conditionalFormatSettings[n].Style.Color))
                                                {
                                                    conditionalFormatSettings[n].Style.Color = PivotUtils.IsHex(conditionalFormatSettings[n].Style.Color.Substring(1)) ? conditionalFormatSettings[n].Style.Color : PivotUtils.ColorNameToHex(conditionalFormatSettings[n].Style.Color);
                                                }
                                                PivotValues[i][k].Style = PivotUtils.GetDefinedItem(conditionalFormatSettings[n].Style, null);
                                                PivotValues[i][k].CssClass = "format" + n.ToString();
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The while loop keeps rewriting the formula, one step per pass through
        /// EvaluateExpression, until none of the six regexes match. isStringExpression records
        /// whether any rewriting happened.
        /// </summary>
        private double? Evaluate(string expression, bool isNullValue)
        {
            UpdateCalcExpressionInfo(false);
            bool isStringExpression = false;
            while (mathRegex.IsMatch(expression) || bracesRegex.IsMatch(expression) || relationalRegex.IsMatch(expression) || logicalRegex.IsMatch(expression) || ternaryRegex.IsMatch(expression) || arithmeticRegex.IsMatch(expression))
            {
                isStringExpression = true;
                expression = EvaluateExpression(expression);
            }

            // A null-valued formula that reduces to exactly "0" yields null rather than zero.
            if (isNullValue && expression == "0")
            {
                return null;
            }
            double result = PivotUtils.ConvertToDouble(expression);
            // A result of "NaN", "False" or TRUE yields null. A null-valued formula that was
            // rewritten and gives a number also yields null. Every other NaN result, and a
            // null-valued formula that needed no rewriting, throws.
            if (double.IsNaN(result) | isNullValue)
            {
                if (expression == "NaN" || expression == "False" || expression == TRUE)
                {
                    return null;
                }
                else if (!double.IsNaN(result) & isNullValue && isStringExpression)
                {
                    return null;
                }
                throw new InvalidOperationException("Invalid Calculated Field Formula");
            }

            // Either infinity comes back as positive infinity, so a negative infinite result loses
            // its sign.
            if (double.IsInfinity(result))
            {
                return double.PositiveInfinity;
            }
            return result;
        }

        /// <summary>
        /// Applies one rewrite per call, trying mathRegex first, then braces, relational, logical,
        /// ternary and arithmetic; only the first matching kind is applied. The text comes back
        /// unchanged when nothing matches, and Evaluate's loop repeats the call.
        /// </summary>
        private string EvaluateExpression(string expression)
        {
            if (mathRegex.IsMatch(expression))
            {
                expression = EvaluateMathExpression(expression);
            }
            else if (bracesRegex.IsMatch(expression))
            {
                expression = EvaluateBracesExpression(expression);
            }
            else if (relationalRegex.IsMatch(expression))
            {
                expression = EvaluateRelationalExpression(expression);
            }
            else if (logicalRegex.IsMatch(expression))
            {
                expression = EvaluateLogicalExpression(expression);
            }
            else if (ternaryRegex.IsMatch(expression))
            {
                expression = EvaluateTernaryExpression(expression);
            }
            else if (arithmeticRegex.IsMatch(expression))
            {
                expression = EvaluateArithmeticExpression(expression);
            }
            return expression;
        }

        private string EvaluateBracesExpression(string expression)
        {
            // The first capture group of each match is rewritten one step through
            // EvaluateExpression, which may leave it only partly reduced for Evaluate's loop to
            // finish. The match is walked from last to first.
            MatchCollection braces = bracesRegex.Matches(expression);
            if (braces.Count > 0)
            {
                StringBuilder sb = new StringBuilder(expression);
                for (int i = braces.Count - 1; i > -1; i--)
                {
                    if (braces[i].Success)
                    {
                        // StringBuilder.Replace changes every occurrence of the match text. When
                        // two matches share the same text, the first replacement changes both, and
                        // the later one finds nothing left to replace.
                        sb.Replace(braces[i].Value, EvaluateExpression(braces[i].Groups[1].Value));
                    }
                }
                expression = sb.ToString();
            }
            return expression;
        }
    }
}
