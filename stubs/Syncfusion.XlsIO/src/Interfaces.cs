// Stand-in: the Syncfusion.XlsIO interfaces that the parts call (replaces the vendor package's
// object model). Only the members that callers in this repository use are declared; the classes
// in Implementation/ carry them out through ClosedXML.
using System;
using System.Collections.Generic;
using System.IO;
using Syncfusion.Drawing;

namespace Syncfusion.XlsIO
{
    /// <summary>The spreadsheet application: default file format and the workbooks it makes.</summary>
    public partial interface IApplication
    {
        ExcelVersion DefaultVersion { get; set; }

        IWorkbooks Workbooks { get; }
    }

    /// <summary>The workbooks of an application.</summary>
    public partial interface IWorkbooks
    {
        /// <summary>Creates a workbook with the given number of empty worksheets.</summary>
        IWorkbook Create(int worksheetsQuantity);

        /// <summary>Opens an xlsx workbook from a stream.</summary>
        IWorkbook Open(Stream stream);
    }

    /// <summary>A workbook.</summary>
    public partial interface IWorkbook
    {
        IApplication Application { get; }

        ExcelVersion Version { get; set; }

        IWorksheets Worksheets { get; }

        IPivotCaches PivotCaches { get; }

        /// <summary>Saves the workbook as xlsx.</summary>
        void SaveAs(Stream stream);

        /// <summary>Saves the first worksheet as delimited text (CSV), cells separated by separator.</summary>
        void SaveAs(Stream stream, string separator);
    }

    /// <summary>The worksheets of a workbook.</summary>
    public partial interface IWorksheets : IEnumerable<IWorksheet>
    {
        int Count { get; }

        IWorksheet this[int index] { get; }

        IWorksheet this[string sheetName] { get; }
    }

    /// <summary>A sheet tab: a worksheet or a chart sheet.</summary>
    public partial interface ITabSheet
    {
        string Name { get; set; }
    }

    /// <summary>A worksheet.</summary>
    public partial interface IWorksheet : ITabSheet
    {
        IWorkbook Workbook { get; }

        /// <summary>Cells by position (1-based): Range[row, column] and Range[row, column, lastRow, lastColumn].</summary>
        IRange Range { get; }

        IRange this[int row, int column] { get; }

        IRange this[int row, int column, int lastRow, int lastColumn] { get; }

        bool IsGridLinesVisible { get; set; }

        IPictures Pictures { get; }

        IPivotTables PivotTables { get; }

        ICharts Charts { get; }

        /// <summary>Moves the sheet to the given 0-based tab position.</summary>
        void Move(int iNewIndex);

        void SetColumnWidthInPixels(int iColumnIndex, int value);

        /// <summary>Column width in characters.</summary>
        double GetColumnWidth(int iColumnIndex);

        /// <summary>Row height in points.</summary>
        double GetRowHeight(int iRow);
    }

    /// <summary>A cell or a block of cells.</summary>
    public partial interface IRange
    {
        IWorksheet Worksheet { get; }

        IRange this[int row, int column] { get; }

        IRange this[int row, int column, int lastRow, int lastColumn] { get; }

        int Row { get; }

        int Column { get; }

        int LastRow { get; }

        int LastColumn { get; }

        /// <summary>The first cell's formula ("=...") or value as text; setting a text that starts with "=" stores a formula, else a number, a boolean or a date when the text reads as one, else the text.</summary>
        string Value { get; set; }

        /// <summary>The first cell's text; setting it always stores text.</summary>
        string Text { get; set; }

        DateTime DateTime { get; set; }

        string NumberFormat { get; set; }

        IStyle CellStyle { get; set; }

        IBorders Borders { get; }

        ExcelHAlign HorizontalAlignment { get; set; }

        ExcelVAlign VerticalAlignment { get; set; }

        /// <summary>Column width in characters.</summary>
        double ColumnWidth { get; set; }

        /// <summary>Row height in points.</summary>
        double RowHeight { get; set; }

        void Merge();

        void AutofitColumns();
    }

    /// <summary>The format of a range's cells.</summary>
    public partial interface IStyle
    {
        Color Color { get; set; }

        ExcelKnownColors ColorIndex { get; set; }

        IFont Font { get; }

        string NumberFormat { get; set; }

        ExcelHAlign HorizontalAlignment { get; set; }

        ExcelVAlign VerticalAlignment { get; set; }

        bool WrapText { get; set; }

        int IndentLevel { get; set; }

        IBorders Borders { get; }
    }

    /// <summary>The font of a range's cells.</summary>
    public partial interface IFont
    {
        Color RGBColor { get; set; }

        ExcelKnownColors Color { get; set; }

        string FontName { get; set; }

        double Size { get; set; }

        bool Bold { get; set; }

        bool Italic { get; set; }

        ExcelUnderline Underline { get; set; }
    }

    /// <summary>The borders of a range; setting Color or LineStyle here sets the four edges.</summary>
    public partial interface IBorders
    {
        IBorder this[ExcelBordersIndex index] { get; }

        ExcelKnownColors Color { get; set; }

        ExcelLineStyle LineStyle { get; set; }
    }

    /// <summary>One border of a range.</summary>
    public partial interface IBorder
    {
        ExcelKnownColors Color { get; set; }

        Color ColorRGB { get; set; }

        ExcelLineStyle LineStyle { get; set; }

        bool ShowDiagonalLine { get; set; }
    }

    /// <summary>The pictures of a worksheet.</summary>
    public partial interface IPictures
    {
        int Count { get; }

        /// <summary>Adds a picture read from a stream, its top-left corner at the given cell (1-based).</summary>
        IPictureShape AddPicture(int topRow, int leftColumn, Stream stream);
    }

    /// <summary>A picture on a worksheet; sizes in pixels.</summary>
    public partial interface IPictureShape
    {
        int Width { get; set; }

        int Height { get; set; }
    }

    /// <summary>The pivot caches of a workbook.</summary>
    public interface IPivotCaches
    {
        /// <summary>Adds a cache over a range whose first row holds the field names.</summary>
        IPivotCache Add(IRange range);
    }

    /// <summary>The source data of pivot tables.</summary>
    public interface IPivotCache
    {
        IRange SourceRange { get; }
    }

    /// <summary>The pivot tables of a worksheet.</summary>
    public interface IPivotTables
    {
        int Count { get; }

        IPivotTable this[int index] { get; }

        IPivotTable Add(string name, IRange location, IPivotCache pivotCache);
    }

    /// <summary>A pivot table.</summary>
    public interface IPivotTable
    {
        string Name { get; set; }

        IPivotTableOptions Options { get; }

        IPivotFields Fields { get; }

        IPivotDataFields DataFields { get; }

        IPivotCalculatedFields CalculatedFields { get; }

        bool ShowDataFieldInRow { get; set; }

        bool ShowRowGrand { get; set; }

        bool ShowColumnGrand { get; set; }
    }

    /// <summary>Display options of a pivot table.</summary>
    public interface IPivotTableOptions
    {
        bool ShowTooltips { get; set; }

        string RowHeaderCaption { get; set; }

        string ColumnHeaderCaption { get; set; }

        bool ShowFieldList { get; set; }

        PivotTableRowLayout RowLayout { get; set; }
    }

    /// <summary>The fields of a pivot table, one per source column, by name.</summary>
    public interface IPivotFields
    {
        int Count { get; }

        IPivotField this[int index] { get; }

        /// <summary>The field of the named source column, or null.</summary>
        IPivotField this[string name] { get; }
    }

    /// <summary>A pivot field.</summary>
    public interface IPivotField
    {
        PivotAxisTypes Axis { get; set; }

        /// <summary>The caption; starts as the source column's name.</summary>
        string Name { get; set; }

        string NumberFormat { get; set; }

        bool CanDragOff { get; set; }

        bool CanDragToColumn { get; set; }

        bool CanDragToData { get; set; }

        bool CanDragToPage { get; set; }

        bool CanDragToRow { get; set; }

        IPivotFilters PivotFilters { get; }

        void AutoSort(PivotFieldSortType sortType, int dataFieldIndex);
    }

    /// <summary>The data (value) fields of a pivot table.</summary>
    public interface IPivotDataFields
    {
        int Count { get; }

        IPivotDataField Add(IPivotField field, string name, PivotSubtotalTypes subtotal);
    }

    /// <summary>A data (value) field of a pivot table.</summary>
    public interface IPivotDataField
    {
        string Name { get; set; }

        PivotSubtotalTypes Subtotal { get; set; }

        string NumberFormat { get; set; }
    }

    /// <summary>The calculated fields of a pivot table.</summary>
    public interface IPivotCalculatedFields
    {
        int Count { get; }

        IPivotField Add(string name, string formula);
    }

    /// <summary>The label, value and date filters of a pivot field.</summary>
    public interface IPivotFilters
    {
        int Count { get; }

        IPivotFilter Add(PivotFilterType filterType, IPivotField dataField, string value1, string value2);
    }

    /// <summary>A label, value or date filter of a pivot field.</summary>
    public interface IPivotFilter
    {
        PivotFilterType FilterType { get; }

        string Value1 { get; }

        string Value2 { get; }
    }

    /// <summary>The charts of a worksheet.</summary>
    public partial interface ICharts
    {
        int Count { get; }

        IChartShape this[int index] { get; }

        IChartShape Add();
    }

    /// <summary>A chart.</summary>
    public partial interface IChart
    {
        string ChartTitle { get; set; }

        bool HasLegend { get; set; }
    }

    /// <summary>A chart placed on a worksheet, possibly fed by a pivot table.</summary>
    public partial interface IChartShape : IChart
    {
        IPivotTable PivotSource { get; set; }

        ExcelChartType PivotChartType { get; set; }

        bool ShowAllFieldButtons { get; set; }

        bool ShowReportFilterFieldButtons { get; set; }
    }
}
