/*
 * Builds a downloadable workbook from a pivot view's bound data, with a raw data sheet, a pivot
 * table over that sheet and an optional pivot chart. ExportAsPivot drives the flow: FillRawData
 * reads the records and their field names, then writes them to the data sheet. CreatePivotTable
 * then builds a pivot cache over exactly that written range, applies layout and per-field settings
 * through SetFieldAxesOptions, and finally hands the objects to an optional caller hook. The
 * fields itemProperties, Fields and OriginalData carry state between these steps, so FillRawData
 * must run before CreatePivotTable on the same instance.
 */
using System;
using System.Collections;
using Syncfusion.XlsIO;
using System.IO;
using System.Collections.Generic;
using Microsoft.AspNetCore.Mvc;
using System.Linq;
using Syncfusion.XlsIO.Implementation.PivotTables;
using System.ComponentModel;
using System.Reflection;
using System.Linq.Expressions;
using System.Dynamic;
using System.Data;
using System.Text.RegularExpressions;

namespace Syncfusion.Pivot.Engine
{
    /// <summary>
    /// Represents the pivot export engine.
    /// </summary>
    public class PivotExportEngine<TValue>
    {
        #region Internal Variables

        /// <summary>
        /// Property descriptors of the records, set by UpdateHeadersInfo for DataTable and
        /// typed-object sources; FillRawData takes field names from them when the records are not
        /// dynamic or CSV rows.
        /// </summary>
        private List<PropertyDescriptor> itemProperties;

        #endregion

        #region Private Properties

        /// <summary>
        /// Ordered field names; position i is written as column i + 1 of the data sheet, and the
        /// count sets the width of the pivot cache range.
        /// </summary>
        internal List<string> Fields { get; set; }

        /// <summary>
        /// Records to export, one per data-sheet row starting at row 2; for CSV input the header
        /// row has already been removed.
        /// </summary>
        internal List<object> OriginalData { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// To export elements to file(XLSX/CSV)
        /// </summary>
        /// <returns>Returns file result</returns>
        public ActionResult ExportAsPivot(ExportType exportType, EngineProperties engineProp, FetchData param, PivotViewEvents exportEvents = null)
        {
            // Any failure while building or saving propagates unchanged to the caller; no partial
            // file is returned.
            try
            {
                // The workbook is created as XLSX by default, and CSV output is produced from that
                // same workbook when saving.
                IApplication application = new ExcelEngine { ThrowNotSavedOnDestroy = true }.Excel;
                application.DefaultVersion = ExcelVersion.Xlsx;
                // A third sheet is created only when a pivot chart is requested, so
                // pivotChartSheet stays null otherwise and every later chart step checks
                // ShowPivotChart first.
                IWorkbook book = application.Workbooks.Create(param.InternalProperties.ShowPivotChart ? 3 : 2);
                IWorksheet dataSheet = book.Worksheets[0];
                IWorksheet pivotSheet = book.Worksheets[1];
                IWorksheet pivotChartSheet = param.InternalProperties.ShowPivotChart ? book.Worksheets[2] : null;
                dataSheet.Name = "PivotData";
                // The data sheet must be filled before the pivot table is created, because the
                // cache range is sized from the Fields and OriginalData that this call sets.
                this.FillRawData(engineProp, dataSheet);
                pivotSheet.Name = "PivotTable";
                this.CreatePivotTable(book, pivotSheet, param, dataSheet, exportEvents, engineProp, pivotChartSheet);
                // The sheets are reordered after building, giving the tab order pivot table, then
                // chart if present, then data last.
                pivotSheet.Move(0);
                if (param.InternalProperties.ShowPivotChart) pivotChartSheet.Move(1);
                dataSheet.Move(book.Worksheets.Count - 1);
                // A missing or empty FileName falls back to "default".
                string fileName = !string.IsNullOrEmpty(param.ExcelExportProperties?.FileName) ? param.ExcelExportProperties.FileName : "default";
                MemoryStream stream = new MemoryStream();
                if (exportType == ExportType.CSV)
                {
                    book.SaveAs(stream, ",");
                }
                else {
                    book.SaveAs(stream);
                }
                // The stream is rewound after saving so the download starts from its first byte;
                // FileStreamResult then owns the stream and disposes it once the response is
                // written.
                stream.Position = 0;
                string contentType = "Application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
                var fileStreamResult = new FileStreamResult(stream, contentType);
                // Only the text before the first dot is kept, so "q1.sales" becomes "q1.xlsx", or
                // "q1.csv" for a CSV export.
                fileStreamResult.FileDownloadName = fileName.Split('.')[0] + (exportType == ExportType.CSV ? ".csv" : ".xlsx");
                return fileStreamResult;
            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Expects at least one record, because the branch below inspects OriginalData[0].
        /// </summary>
        private void FillRawData(EngineProperties engineProp, IWorksheet dataSheet)
        {
            this.UpdateHeadersInfo(engineProp.Data);
            // For ExpandoObject, DynamicObject or string-array records, the field names
            // UpdateHeadersInfo already read from the first record or header row are kept;
            // otherwise names come from the property descriptors.
            if ((OriginalData[0] is ExpandoObject || OriginalData[0] is DynamicObject) || ((engineProp.Data as IList) is IList && (engineProp.Data as IList)[0] is string[]))
            {
                Fields = Fields;
            }
            else
            {
                Fields = itemProperties.Select(key => key.Name).ToList();
            }
            // Field order is fixed at this point, and UpdateDataSource writes the columns in that
            // same order.
            this.UpdateDataSource(dataSheet, engineProp.FieldList);
        }

        private void CreatePivotTable(IWorkbook book, IWorksheet pivotSheet, FetchData param, IWorksheet dataSheet, PivotViewEvents exportEvents, EngineProperties engineProp, IWorksheet pivotChartSheet)
        {
            Dictionary<string, Field> fieldList = engineProp.FieldList;
            Dictionary<string, string> locale = engineProp.Locale;
            // The cache spans one header row plus one row per record across all fields; for 10
            // records and 4 fields that is A1:D11 of the data sheet.
            IPivotCache cache = book.PivotCaches.Add(dataSheet.Range[1, 1, OriginalData.Count + 1, Fields.Count]);
            IPivotTable pivotTable = pivotSheet.PivotTables.Add("PivotTable", pivotSheet.Range[1, 1], cache);
            if (param.InternalProperties.ShowPivotChart)
            {
                // The chart is bound to the pivot table through PivotSource, so its series follow
                // the table's fields instead of a cell range.
                IChartShape chartShape = pivotChartSheet.Charts.Add();
                pivotChartSheet.Name = "PivotChart";
                chartShape.PivotSource = pivotTable;
                chartShape.ChartTitle = param.InternalProperties.ChartSettings?.Title;
                // The legend is hidden when no legend settings are supplied.
                chartShape.HasLegend = param.InternalProperties.ChartSettings?.LegendSettings != null ? param.InternalProperties.ChartSettings.LegendSettings.Visible : false;
                chartShape.PivotChartType = this.GetChartType(param.InternalProperties.ChartType);
                chartShape.ShowAllFieldButtons = param.InternalProperties.ShowGroupingBar;
                chartShape.ShowReportFilterFieldButtons = param.InternalProperties.ShowFieldList;
            }
            pivotTable.Options.ShowTooltips = param.InternalProperties.ShowToolTip;
            // Auto-fit takes priority over a fixed width; a fixed width of 110 pixels becomes (110
            // - 5) / 7 = 15, and a width of 0 leaves the default widths and auto-format untouched.
            if (param.InternalProperties.EnableAutoFit)
            {
                pivotSheet.Range[1, 1, OriginalData.Count + 1, Fields.Count].AutofitColumns();
            }
            else if (param.InternalProperties.GridSettings.ColumnWidth != 0)
            {
                //Gets the width in pixel and converts into XlsIO width.
                pivotSheet.Range[1, 1, OriginalData.Count + 1, Fields.Count].ColumnWidth = (param.InternalProperties.GridSettings.ColumnWidth - 5) / 7;
                (pivotTable.Options as PivotTableOptions).IsAutoFormat = false;
            }
            // Row height, width and wrapping are applied to a range sized by the source data
            // (records + 1 rows by field count), not by the final pivot output.
            pivotSheet.Range[1, 1, OriginalData.Count + 1, Fields.Count].RowHeight = param.InternalProperties.GridSettings.RowHeight;
            // Any GridLines value other than the exact string "None" turns gridlines on; "None"
            // leaves the sheet's default.
            if (param.InternalProperties.GridSettings.GridLines != "None")
            {
                pivotSheet.IsGridLinesVisible = true;
            }
            pivotSheet.Range[1, 1, OriginalData.Count + 1, Fields.Count].CellStyle.WrapText = param.InternalProperties.GridSettings.AllowTextWrap;
            // Header captions come from the locale dictionary when it has the keys "Rows" and
            // "Columns", else the English words.
            pivotTable.Options.RowHeaderCaption = locale.TryGetValue("Rows", out string rows) ? rows : "Rows";
            pivotTable.Options.ColumnHeaderCaption = locale.TryGetValue("Columns", out string columns) ? columns : "Columns";
            pivotTable.Options.ShowFieldList = param.InternalProperties.ShowFieldList;
            // Only the exact value "row" places value fields on the row axis.
            pivotTable.ShowDataFieldInRow = param.DataSourceSettings.ValueAxis == "row";
            // When ShowGrandTotals is false both grand totals are hidden, whatever the per-axis
            // flags say.
            pivotTable.ShowColumnGrand = param.DataSourceSettings.ShowGrandTotals ? param.DataSourceSettings.ShowRowGrandTotals : false;
            pivotTable.ShowRowGrand = param.DataSourceSettings.ShowGrandTotals ? param.DataSourceSettings.ShowColumnGrandTotals : false;

            if (param.InternalProperties.IsTabular)
                pivotTable.Options.RowLayout = PivotTableRowLayout.Tabular;

            // All axes, values, filters and formats are set before the hook below runs, so the
            // caller sees and can change the finished table.
            this.SetFieldAxesOptions(pivotTable, param.DataSourceSettings, fieldList);

            var eventHandler = exportEvents?.OnPivotExporting;
            if (eventHandler != null)
            {
                PivotExportEventArgs args = new PivotExportEventArgs();
                args.PivotTable = pivotTable;
                args.DataSheet = dataSheet;
                // The hook receives the first chart on the chart sheet, or null when no chart
                // sheet exists.
                args.PivotChart = pivotChartSheet != null && pivotChartSheet.Charts.Count > 0 ? pivotChartSheet.Charts[0] : null;
                eventHandler.Invoke(args);
                // After the hook returns, the pivot sheet is renamed to the table's name and the
                // chart sheet to the chart's tab name, so names set in the hook become the tab
                // names.
                pivotSheet.Name = args.PivotTable.Name;
                if (param.InternalProperties.ShowPivotChart)
                    pivotChartSheet.Name = ((ITabSheet)args.PivotChart).Name;
            }
        }

        /// <summary>
        /// Applies settings in a fixed order: row and column fields, value fields, calculated
        /// fields, report filters, number formats and then pivot filters.
        /// </summary>
        private void SetFieldAxesOptions(IPivotTable pivotTable, DataOptions dataSourceSettings, Dictionary<string, Field> fieldList)
        {
            // Rows are placed before columns, and each axis is filled in list order.
            SetAxisFieldOptions(pivotTable, dataSourceSettings.Rows, fieldList, PivotAxisTypes.Row);
            SetAxisFieldOptions(pivotTable, dataSourceSettings.Columns, fieldList, PivotAxisTypes.Column);
            foreach (FieldOptions item in dataSourceSettings.Values)
            {
                // Value entries whose name is not a pivot field are skipped without error.
                var field = pivotTable.Fields[item.Name];
                if (field != null)
                {
                    var aggregateType = GetAggregateType(item.Type);
                    // The caption uses the enum name of the mapped aggregate, so an Avg entry
                    // captioned "Amount" becomes "Average of Amount".
                    pivotTable.DataFields.Add(field, string.Format("{0} of {1}", aggregateType, item.Caption ?? item.Name), aggregateType);
                    SetDragOptions(pivotTable, item);
                }
            }
            foreach (CalculatedFieldSettings calcField in dataSourceSettings.CalculatedFieldSettings)
            {
                // Removes double quotes around a letters(letters) token, so "\"Sum(Amount)\""
                // becomes Sum(Amount); the cleaned formula is written back into the caller's
                // settings object.
                calcField.Formula = System.Text.RegularExpressions.Regex.Replace(calcField.Formula, "\"([A-Za-z]+\\([A-Za-z]+\\))\"", "$1");
                pivotTable.CalculatedFields.Add(calcField.Name, calcField.Formula);
            }
            foreach (FieldOptions item in dataSourceSettings.Filters)
            {
                // Filter fields go to the page axis as report filters, then receive their caption
                // and drag settings.
                pivotTable.Fields[item.Name].Axis = PivotAxisTypes.Page;
                SetFieldOptions(pivotTable, item);
            }
            foreach (FormatSettings item in dataSourceSettings.FormatSettings)
            {
                // Date-time formats are used as given, while other formats are converted by
                // PivotUtils.GetNumberFormat using the culture from Intl.GetFormatCulture.
                if (item.Type == FormatType.DateTime)
                {
                    pivotTable.Fields[item.Name].NumberFormat = item.Format;
                }
                else
                {
                    var numericRegex = new Regex(@"\D+", RegexOptions.Compiled);
                    pivotTable.Fields[item.Name].NumberFormat = PivotUtils.GetNumberFormat(item.Format, null, Intl.GetFormatCulture(item), numericRegex);
                }
            }
            foreach (Filter item in dataSourceSettings.FilterSettings)
            {
                if (item.Type == FilterType.Label)
                {
                    // Label filters test the field's own captions against Value1 and Value2.
                    pivotTable.Fields[item.Name].PivotFilters.Add(GetLabelFilterType(item), pivotTable.Fields[item.Name], item.Value1, item.Value2);
                }
                else if (item.Type == FilterType.Value)
                {
                    // Value filters go on the named field but are evaluated against the field
                    // given in Measure.
                    pivotTable.Fields[item.Name].PivotFilters.Add(GetValueFilterType(item), pivotTable.Fields[item.Measure], item.Value1, item.Value2);
                }
                else
                {
                    DateTime date1; DateTime date2;
                    // A date filter is added only when both Value1 and Value2 parse as dates, so a
                    // condition such as Equals with an empty Value2 is skipped; the parsed dates
                    // are written back as text.
                    if (item.Type == FilterType.Date && DateTime.TryParse(item.Value1, out date1) && DateTime.TryParse(item.Value2, out date2))
                        pivotTable.Fields[item.Name].PivotFilters.Add(GetDateFilterType(item), pivotTable.Fields[item.Name], date1.ToString(), date2.ToString());
                }
            }
        }

        /// <summary>
        /// Moves each listed field onto the given axis, applies its caption and drag options, and
        /// then applies any sort order found in the field list.
        /// </summary>
        private void SetAxisFieldOptions(IPivotTable pivotTable, IList<FieldOptions> fieldOptions, Dictionary<string, Field> fieldList, PivotAxisTypes axis)
        {
            foreach (FieldOptions item in fieldOptions)
            {
                var field = pivotTable.Fields[item.Name];
                field.Axis = axis;
                SetFieldOptions(pivotTable, item);

                // Only the exact strings "Ascending" and "Descending" sort the field; any other
                // value or a missing entry leaves the library's default order.
                if (fieldList.TryGetValue(item.Name, out var fl))
                {
                    if (fl.Sort == "Ascending")
                    {
                        field.AutoSort(PivotFieldSortType.Ascending, 1);
                    }
                    else if (fl.Sort == "Descending")
                    {
                        field.AutoSort(PivotFieldSortType.Descending, 1);
                    }
                }
            }
        }

        /// <summary>
        /// The field is renamed to its caption, or keeps its name when no caption is set, before
        /// its drag options are applied.
        /// </summary>
        private void SetFieldOptions(IPivotTable pivotTable, FieldOptions field)
        {
            pivotTable.Fields[field.Name].Name = field.Caption ?? field.Name;
            SetDragOptions(pivotTable, field);
        }

        private void SetDragOptions(IPivotTable pivotTable, FieldOptions field)
        {
            // Drag flags are changed only to disable dragging; when dragging is allowed the
            // library defaults are left as they are.
            if (!field.AllowDragAndDrop)
            {
                pivotTable.Fields[field.Name].CanDragOff = field.AllowDragAndDrop;
                pivotTable.Fields[field.Name].CanDragToColumn = field.AllowDragAndDrop;
                pivotTable.Fields[field.Name].CanDragToData = field.AllowDragAndDrop;
                pivotTable.Fields[field.Name].CanDragToPage = field.AllowDragAndDrop;
                pivotTable.Fields[field.Name].CanDragToRow = field.AllowDragAndDrop;
            }
        }

        /// <summary>
        /// Writes the header into row 1 and the records from row 2 down, with count indexing Fields
        /// and cell being the 1-based column, so field i lands in column i + 1.
        /// </summary>
        private void UpdateDataSource(IWorksheet sheet, Dictionary<string, Field> fieldList)
        {
            int count = 0, cell = 1;
            while (count < Fields.Count)
            {
                string key = Fields[count];
                sheet.Range[1, cell].Text = key;
                // A field missing from the field list still gets its header but no values, leaving
                // its column empty.
                if (fieldList.TryGetValue(key, out var field))
                {
                    int loop = 0, index = 2;
                    while (loop < OriginalData.Count)
                    {
                        // Each cell value is read from the record by field name, with the column
                        // index also passed to PropertyInfoHelper.GetHeaderValue.
                        object currentData = new PropertyInfoHelper<TValue>().GetHeaderValue((dynamic)OriginalData[loop], key, count);
                        if (field.Type == "datetime" && currentData != null && currentData is DateTime)
                        {
                            var date = (DateTime)currentData;
                            sheet.Range[index, cell].DateTime = date;
                        }
                        // "string" fields are written through Text so their content is stored as
                        // text; other types are assigned through Value, and a null value gives an
                        // empty cell in both cases.
                        else if (field.Type == "string")
                        {
                            sheet.Range[index, cell].Text = currentData != null ? currentData.ToString() : null;
                        }
                        else
                        {
                            sheet.Range[index, cell].Value = currentData != null ? currentData.ToString() : null;
                        }
                        loop++;
                        index++;
                    }
                }
                count++;
                cell++;
            }
        }

        /// <summary>
        /// Works out the shape of the source data from its first item, sets OriginalData and,
        /// depending on the shape, either Fields or itemProperties; a null Data sets nothing.
        /// </summary>
        private void UpdateHeadersInfo(dynamic Data)
        {
            DataType type = DataType.Default;
            if (Data != null)
            {
                // Either a DataTable or a sequence whose first item is a DataRowView is handled as
                // table data.
                if ((Data is DataTable && (Data as DataTable).DefaultView != null) || ((IEnumerable<object>)Data).FirstOrDefault() is DataRowView)
                {
                    // For a DataRowView sequence the whole table behind the first row's view is
                    // used, so its DefaultView rather than the passed views decides which rows are
                    // exported.
                    Data = (Data as DataTable)?.DefaultView != null ? Data : !(((IEnumerable<object>)Data).FirstOrDefault() is DataRowView) ? Data : ((IEnumerable<DataRowView>)Data).FirstOrDefault().DataView.Table;
                    type = DataType.DataTable;
                    itemProperties = ((ITypedList)(Data as DataTable).DefaultView).GetItemProperties(null).Cast<PropertyDescriptor>().ToList();
                }
                else if (((IEnumerable<object>)Data).FirstOrDefault() is ExpandoObject)
                {
                    type = DataType.ExpandoObject;
                    var expandoObjectData = new List<object>();
                    expandoObjectData.Add(((IEnumerable<object>)Data).FirstOrDefault());
                    // Field names come from the first ExpandoObject only, so keys that appear only
                    // on later records are not exported.
                    Fields = DataUtil.GetColumnType(expandoObjectData, true).Select(item => item.Key).ToList();
                }
                else if (((IEnumerable<object>)Data).FirstOrDefault() is DynamicObject)
                {
                    type = DataType.DynamicObject;
                    // Dynamic objects likewise take their field names from the first record alone.
                    Fields = PivotUtils.GetDynamicDataType(((IEnumerable<object>)Data).FirstOrDefault() as DynamicObject).Select(item => item.Key).ToList();
                }
                else
                {
                    if (Data is IQueryable)
                    {
                        // An IQueryable is materialized to a List so the IList casts below can
                        // read it.
                        Data = (Data as IQueryable<TValue>).ToList();
                    }
                    // Property descriptors are read from a type rather than from each record, so
                    // every record is expected to share that type's properties.
                    itemProperties = TypeDescriptor.GetProperties(type == DataType.Object && (Data as IList).Count > 0 ? (Data as IList)[0].GetType() : typeof(TValue)).Cast<PropertyDescriptor>().ToList();
                }

                // DataTable rows are taken through DefaultView, so the view's current sort and row
                // filter apply; any other source must implement IList.
                OriginalData = Data is DataTable ? (Data as DataTable).DefaultView.Cast<dynamic>().ToList() : (Data as IList).Cast<dynamic>().ToList();
                // A first record that is a string array is treated as a CSV header row: it
                // supplies the field names and is removed from the data.
                if (!(Data is DataTable) && (Data as IList).Count > 0 && (Data as IList)[0] is string[])
                {
                    type = DataType.CSV;
                    Fields = ((IEnumerable<string>)(OriginalData[0] as string[])).ToList();
                    OriginalData.RemoveAt(0);
                }
            }
        }

        /// <summary>
        /// Maps the filter condition to a caption filter; any condition not listed falls back to
        /// CaptionNotEqual.
        /// </summary>
        private PivotFilterType GetLabelFilterType(Filter filterSetting)
        {
            PivotFilterType filterType = PivotFilterType.CaptionNotEqual;
            switch (filterSetting.Condition)
            {
                case Operators.Equals:
                    filterType = PivotFilterType.CaptionEqual;
                    break;
                case Operators.DoesNotEquals:
                    filterType = PivotFilterType.CaptionNotEqual;
                    break;
                case Operators.BeginWith:
                    filterType = PivotFilterType.CaptionBeginsWith;
                    break;
                case Operators.DoesNotBeginWith:
                    filterType = PivotFilterType.CaptionNotBeginsWith;
                    break;
                case Operators.EndsWith:
                    filterType = PivotFilterType.CaptionEndsWith;
                    break;
                case Operators.DoesNotEndsWith:
                    filterType = PivotFilterType.CaptionNotEndsWith;
                    break;
                case Operators.Contains:
                    filterType = PivotFilterType.CaptionContains;
                    break;
                case Operators.DoesNotContains:
                    filterType = PivotFilterType.CaptionNotContains;
                    break;
                case Operators.GreaterThan:
                    filterType = PivotFilterType.CaptionGreaterThan;
                    break;
                case Operators.GreaterThanOrEqualTo:
                    filterType = PivotFilterType.CaptionGreaterThanOrEqual;
                    break;
                case Operators.LessThan:
                    filterType = PivotFilterType.CaptionLessThan;
                    break;
                case Operators.LessThanOrEqualTo:
                    filterType = PivotFilterType.CaptionLessThanOrEqual;
                    break;
                case Operators.Between:
                    filterType = PivotFilterType.CaptionBetween;
                    break;
                case Operators.NotBetween:
                    filterType = PivotFilterType.CaptionNotBetween;
                    break;
            }
            return filterType;
        }

        /// <summary>
        /// Value filters support only comparison and range conditions; any other condition, such as
        /// Contains, falls back to ValueNotEqual.
        /// </summary>
        private PivotFilterType GetValueFilterType(Filter filterSetting)
        {
            PivotFilterType filterType = PivotFilterType.ValueNotEqual;
            switch (filterSetting.Condition)
            {
                case Operators.Equals:
                    filterType = PivotFilterType.ValueEqual;
                    break;
                case Operators.DoesNotEquals:
                    filterType = PivotFilterType.ValueNotEqual;
                    break;
                case Operators.GreaterThan:
                    filterType = PivotFilterType.ValueGreaterThan;
                    break;
                case Operators.GreaterThanOrEqualTo:
                    filterType = PivotFilterType.ValueGreaterThanOrEqual;
                    break;
                case Operators.LessThan:
                    filterType = PivotFilterType.ValueLessThan;
                    break;
                case Operators.LessThanOrEqualTo:
                    filterType = PivotFilterType.ValueLessThanOrEqual;
                    break;
                case Operators.Between:
                    filterType = PivotFilterType.ValueBetween;
                    break;
                case Operators.NotBetween:
                    filterType = PivotFilterType.ValueNotBetween;
                    break;
            }
            return filterType;
        }

        /// <summary>
        /// Date filters support only equality and range conditions; any other condition falls back
        /// to DateNotEqual.
        /// </summary>
        private PivotFilterType GetDateFilterType(Filter filterSetting)
        {
            PivotFilterType filterType = PivotFilterType.DateNotEqual;
            switch (filterSetting.Condition)
            {
                case Operators.Equals:
                    filterType = PivotFilterType.DateEqual;
                    break;
                case Operators.DoesNotEquals:
                    filterType = PivotFilterType.DateNotEqual;
                    break;
                case Operators.Between:
                    filterType = PivotFilterType.DateBetween;
                    break;
                case Operators.NotBetween:
                    filterType = PivotFilterType.DateNotBetween;
                    break;
            }
            return filterType;
        }

        /// <summary>
        /// Any summary type not listed here is exported as Sum.
        /// </summary>
        private PivotSubtotalTypes GetAggregateType(SummaryTypes aggregateType)
        {
            PivotSubtotalTypes aggregate = PivotSubtotalTypes.Sum;
            switch (aggregateType)
            {
                case SummaryTypes.Sum:
                    aggregate = PivotSubtotalTypes.Sum;
                    break;
                case SummaryTypes.Count:
                    aggregate = PivotSubtotalTypes.Count;
                    break;
                case SummaryTypes.Avg:
                    aggregate = PivotSubtotalTypes.Average;
                    break;
                case SummaryTypes.Min:
                    aggregate = PivotSubtotalTypes.Min;
                    break;
                case SummaryTypes.Max:
                    aggregate = PivotSubtotalTypes.Max;
                    break;
                case SummaryTypes.Product:
                    aggregate = PivotSubtotalTypes.Product;
                    break;
                case SummaryTypes.SampleStDev:
                    aggregate = PivotSubtotalTypes.Stdev;
                    break;
                case SummaryTypes.SampleVar:
                    aggregate = PivotSubtotalTypes.Var;
                    break;
            }
            return aggregate;
        }

        /// <summary>
        /// Chart types not listed fall back to Column_Clustered, while Column itself maps to
        /// Column_3D.
        /// </summary>
        private ExcelChartType GetChartType(ChartSeriesType chartType)
        {
            ExcelChartType aggregate = ExcelChartType.Column_Clustered;
            switch (chartType)
            {
                case ChartSeriesType.Column:
                    aggregate = ExcelChartType.Column_3D;
                    break;
                case ChartSeriesType.Area:
                    aggregate = ExcelChartType.Area;
                    break;
                case ChartSeriesType.Bar:
                    aggregate = ExcelChartType.Bar_Clustered;
                    break;
                case ChartSeriesType.Funnel:
                    aggregate = ExcelChartType.Funnel;
                    break;
                case ChartSeriesType.Line:
                    aggregate = ExcelChartType.Line;
                    break;
                case ChartSeriesType.Bubble:
                    aggregate = ExcelChartType.Bubble;
                    break;
                case ChartSeriesType.Doughnut:
                    aggregate = ExcelChartType.Doughnut;
                    break;
                case ChartSeriesType.Pie:
                    aggregate = ExcelChartType.Pie;
                    break;
                case ChartSeriesType.Scatter:
                    aggregate = ExcelChartType.Scatter_Line;
                    break;
                case ChartSeriesType.Pareto:
                    aggregate = ExcelChartType.Pareto;
                    break;
                case ChartSeriesType.StackingArea:
                    aggregate = ExcelChartType.Area_Stacked;
                    break;
                case ChartSeriesType.StackingArea100:
                    aggregate = ExcelChartType.Area_Stacked_100;
                    break;
                case ChartSeriesType.StackingBar:
                    aggregate = ExcelChartType.Bar_Stacked;
                    break;
                case ChartSeriesType.StackingBar100:
                    aggregate = ExcelChartType.Bar_Stacked_100;
                    break;
                case ChartSeriesType.StackingColumn:
                    aggregate = ExcelChartType.Column_Stacked;
                    break;
                case ChartSeriesType.StackingColumn100:
                    aggregate = ExcelChartType.Column_Stacked_100;
                    break;
                case ChartSeriesType.Pyramid:
                    aggregate = ExcelChartType.Pyramid_Clustered;
                    break;
                case ChartSeriesType.Radar:
                    aggregate = ExcelChartType.Radar;
                    break;
            }
            return aggregate;
        }

        #endregion
    }
}
