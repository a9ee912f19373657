// Stand-in: the pivot table and chart classes of Syncfusion.XlsIO (replace the vendor's
// Implementation.PivotTables and chart shapes). A pivot table records its settings and is laid
// out as a ClosedXML pivot table when the workbook is saved: row, column and page (report filter)
// fields with their captions and sort order, data fields with their summary (Sum, Count, Average,
// Min, Max, Product, StdDev, Var...) and number format, header captions, grand totals, layout and
// tooltips. What ClosedXML cannot write stays a plain record and is not saved: calculated fields,
// caption/value/date filters, field drag options, the field-list flag, auto-format, a data field
// over a column that is also a row, column or page field, and the pivot charts (a chart keeps its
// settings but no chart is drawn). ClosedXML lays out no pivot values: the spreadsheet program
// fills the table when it opens the file (the cache refreshes on load), so the pivot table's
// sheet holds no cells, and a CSV saved from it is empty.
using System;
using System.Collections.Generic;
using System.Linq;
using ClosedXML.Excel;

namespace Syncfusion.XlsIO.Implementation.PivotTables
{
    /// <summary>The source range of pivot tables; its first row holds the field names.</summary>
    public class PivotCacheImpl : IPivotCache
    {
        internal PivotCacheImpl(RangeImpl range)
        {
            Range = range;
        }

        internal RangeImpl Range { get; }

        public IRange SourceRange => Range;
    }

    /// <summary>The pivot tables of a worksheet.</summary>
    public class PivotTablesImpl : IPivotTables
    {
        private readonly WorksheetImpl sheet;
        private readonly List<PivotTableImpl> tables = new List<PivotTableImpl>();

        internal PivotTablesImpl(WorksheetImpl sheet)
        {
            this.sheet = sheet;
        }

        public int Count => tables.Count;

        public IPivotTable this[int index] => tables[index];

        public IPivotTable Add(string name, IRange location, IPivotCache pivotCache)
        {
            var table = new PivotTableImpl(sheet, name, (RangeImpl)location, (PivotCacheImpl)pivotCache);
            tables.Add(table);
            return table;
        }

        internal void Build()
        {
            foreach (var table in tables)
            {
                table.Build();
            }
        }
    }

    /// <summary>Display options of a pivot table.</summary>
    public class PivotTableOptions : IPivotTableOptions
    {
        public bool ShowTooltips { get; set; } = true;

        public string RowHeaderCaption { get; set; }

        public string ColumnHeaderCaption { get; set; }

        /// <summary>Recorded only: ClosedXML has no field-list setting.</summary>
        public bool ShowFieldList { get; set; } = true;

        public PivotTableRowLayout RowLayout { get; set; } = PivotTableRowLayout.Compact;

        /// <summary>Recorded only: ClosedXML has no auto-format setting.</summary>
        public bool IsAutoFormat { get; set; } = true;
    }

    /// <summary>A pivot table, laid out in ClosedXML when its workbook is saved.</summary>
    public class PivotTableImpl : IPivotTable, IPivotFields, IPivotDataFields, IPivotCalculatedFields
    {
        private readonly WorksheetImpl sheet;
        private readonly RangeImpl location;
        private readonly PivotCacheImpl cache;
        private readonly List<PivotFieldImpl> fields = new List<PivotFieldImpl>();
        private readonly List<PivotFieldImpl> axisOrder = new List<PivotFieldImpl>();
        private readonly List<PivotDataFieldImpl> dataFields = new List<PivotDataFieldImpl>();
        private readonly List<PivotFieldImpl> calculatedFields = new List<PivotFieldImpl>();
        private IXLPivotTable built;

        internal PivotTableImpl(WorksheetImpl sheet, string name, RangeImpl location, PivotCacheImpl cache)
        {
            this.sheet = sheet;
            this.location = location;
            this.cache = cache;
            Name = name;
            var source = cache.Range;
            for (int column = source.Column; column <= source.LastColumn; column++)
            {
                string header = source.Worksheet.Range[source.Row, column].Text;
                fields.Add(new PivotFieldImpl(this, header));
            }
        }

        public string Name { get; set; }

        public IPivotTableOptions Options { get; } = new PivotTableOptions();

        public IPivotFields Fields => this;

        public IPivotDataFields DataFields => this;

        public IPivotCalculatedFields CalculatedFields => this;

        public bool ShowDataFieldInRow { get; set; }

        public bool ShowRowGrand { get; set; } = true;

        public bool ShowColumnGrand { get; set; } = true;

        int IPivotFields.Count => fields.Count;

        IPivotField IPivotFields.this[int index] => fields[index];

        IPivotField IPivotFields.this[string name] => fields.FirstOrDefault(f => f.SourceName == name) ?? calculatedFields.FirstOrDefault(f => f.SourceName == name);

        int IPivotDataFields.Count => dataFields.Count;

        public IPivotDataField Add(IPivotField field, string name, PivotSubtotalTypes subtotal)
        {
            var dataField = new PivotDataFieldImpl((PivotFieldImpl)field) { Name = name, Subtotal = subtotal };
            dataFields.Add(dataField);
            return dataField;
        }

        int IPivotCalculatedFields.Count => calculatedFields.Count;

        /// <summary>Recorded only: ClosedXML cannot write calculated pivot fields.</summary>
        public IPivotField Add(string name, string formula)
        {
            var field = new PivotFieldImpl(this, name) { Formula = formula };
            calculatedFields.Add(field);
            return field;
        }

        internal void MoveToAxis(PivotFieldImpl field)
        {
            axisOrder.Remove(field);
            axisOrder.Add(field);
        }

        internal void Build()
        {
            if (built != null)
            {
                return;
            }
            var source = cache.Range;
            var sourceRange = source.WorksheetImpl.Sheet.Range(source.Row, source.Column, source.LastRow, source.LastColumn);
            built = sheet.Sheet.PivotTables.Add(Name, sheet.Sheet.Cell(location.Row, location.Column), sourceRange);
            var options = (PivotTableOptions)Options;
            if (options.RowHeaderCaption != null)
            {
                built.RowHeaderCaption = options.RowHeaderCaption;
            }
            if (options.ColumnHeaderCaption != null)
            {
                built.ColumnHeaderCaption = options.ColumnHeaderCaption;
            }
            built.ShowContextualTooltips = options.ShowTooltips;
            built.Layout = options.RowLayout == PivotTableRowLayout.Tabular ? XLPivotLayout.Tabular : options.RowLayout == PivotTableRowLayout.Outline ? XLPivotLayout.Outline : XLPivotLayout.Compact;
            built.ShowGrandTotalsRows = ShowRowGrand;
            built.ShowGrandTotalsColumns = ShowColumnGrand;
            foreach (var field in axisOrder)
            {
                IXLPivotFields target = field.Axis switch
                {
                    PivotAxisTypes.Row => built.RowLabels,
                    PivotAxisTypes.Column => built.ColumnLabels,
                    PivotAxisTypes.Page => built.ReportFilters,
                    _ => null
                };
                if (target == null)
                {
                    continue;
                }
                var added = target.Add(field.SourceName, field.Name);
                if (field.SortType != PivotFieldSortType.Manual)
                {
                    added.SetSort(field.SortType == PivotFieldSortType.Ascending ? XLPivotSortType.Ascending : XLPivotSortType.Descending);
                }
            }
            if (dataFields.Count > 1)
            {
                // With more than one data field, the values header goes on the rows or the columns;
                // it is placed before the values, since ClosedXML puts it on the columns itself at the second value.
                (ShowDataFieldInRow ? built.RowLabels : built.ColumnLabels).Add(XLConstants.PivotTable.ValuesSentinalLabel);
            }
            foreach (var dataField in dataFields)
            {
                if (axisOrder.Contains(dataField.Field) && dataField.Field.Axis != PivotAxisTypes.None)
                {
                    // ClosedXML takes a source column either on an axis or as a value, not both.
                    continue;
                }
                var value = built.Values.Add(dataField.Field.SourceName, dataField.Name).SetSummaryFormula(ToSummary(dataField.Subtotal));
                string format = dataField.NumberFormat ?? dataField.Field.NumberFormat;
                if (!string.IsNullOrEmpty(format))
                {
                    value.NumberFormat.SetFormat(format);
                }
            }
        }

        private static XLPivotSummary ToSummary(PivotSubtotalTypes subtotal) => subtotal switch
        {
            PivotSubtotalTypes.Count => XLPivotSummary.Count,
            PivotSubtotalTypes.Average => XLPivotSummary.Average,
            PivotSubtotalTypes.Max => XLPivotSummary.Maximum,
            PivotSubtotalTypes.Min => XLPivotSummary.Minimum,
            PivotSubtotalTypes.Product => XLPivotSummary.Product,
            PivotSubtotalTypes.CountNums => XLPivotSummary.CountNumbers,
            PivotSubtotalTypes.Stdev => XLPivotSummary.StandardDeviation,
            PivotSubtotalTypes.Stdevp => XLPivotSummary.PopulationStandardDeviation,
            PivotSubtotalTypes.Var => XLPivotSummary.Variance,
            PivotSubtotalTypes.Varp => XLPivotSummary.PopulationVariance,
            _ => XLPivotSummary.Sum
        };
    }

    /// <summary>A pivot field: one source column (or a recorded calculated field).</summary>
    public class PivotFieldImpl : IPivotField, IPivotFilters
    {
        private readonly PivotTableImpl table;
        private readonly List<PivotFilterImpl> filters = new List<PivotFilterImpl>();
        private PivotAxisTypes axis;

        internal PivotFieldImpl(PivotTableImpl table, string sourceName)
        {
            this.table = table;
            SourceName = sourceName;
            Name = sourceName;
        }

        internal string SourceName { get; }

        internal string Formula { get; set; }

        internal PivotFieldSortType SortType { get; private set; }

        public PivotAxisTypes Axis
        {
            get => axis;
            set
            {
                axis = value;
                table.MoveToAxis(this);
            }
        }

        public string Name { get; set; }

        public string NumberFormat { get; set; }

        public bool CanDragOff { get; set; } = true;

        public bool CanDragToColumn { get; set; } = true;

        public bool CanDragToData { get; set; } = true;

        public bool CanDragToPage { get; set; } = true;

        public bool CanDragToRow { get; set; } = true;

        public IPivotFilters PivotFilters => this;

        public void AutoSort(PivotFieldSortType sortType, int dataFieldIndex)
        {
            SortType = sortType;
        }

        int IPivotFilters.Count => filters.Count;

        /// <summary>Recorded only: ClosedXML cannot write caption, value or date pivot filters.</summary>
        public IPivotFilter Add(PivotFilterType filterType, IPivotField dataField, string value1, string value2)
        {
            var filter = new PivotFilterImpl(filterType, value1, value2);
            filters.Add(filter);
            return filter;
        }
    }

    /// <summary>A data (value) field of a pivot table.</summary>
    public class PivotDataFieldImpl : IPivotDataField
    {
        internal PivotDataFieldImpl(PivotFieldImpl field)
        {
            Field = field;
        }

        internal PivotFieldImpl Field { get; }

        public string Name { get; set; }

        public PivotSubtotalTypes Subtotal { get; set; }

        public string NumberFormat { get; set; }
    }

    /// <summary>A recorded label, value or date filter.</summary>
    public class PivotFilterImpl : IPivotFilter
    {
        internal PivotFilterImpl(PivotFilterType filterType, string value1, string value2)
        {
            FilterType = filterType;
            Value1 = value1;
            Value2 = value2;
        }

        public PivotFilterType FilterType { get; }

        public string Value1 { get; }

        public string Value2 { get; }
    }
}

namespace Syncfusion.XlsIO.Implementation
{
    /// <summary>A recorded chart: it keeps its settings and its tab name, but no chart is drawn or saved.</summary>
    public partial class ChartShapeImpl : IChartShape, ITabSheet
    {
        public string Name { get; set; } = "Chart1";

        public string ChartTitle { get; set; }

        public bool HasLegend { get; set; }

        public IPivotTable PivotSource { get; set; }

        public ExcelChartType PivotChartType { get; set; }

        public bool ShowAllFieldButtons { get; set; }

        public bool ShowReportFilterFieldButtons { get; set; }
    }
}
