// Stand-in: the Syncfusion.XlsIO interfaces and members that the 001 spreadsheet calls beyond those
// declared in Interfaces.cs (replaces more of the vendor package's object model). The classes in
// Implementation/Spreadsheet*.cs carry them out through ClosedXML.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Syncfusion.Drawing;
using Syncfusion.XlsIO.Calculate;
using Syncfusion.XlsIO.Implementation;

namespace Syncfusion.XlsIO
{
    public partial interface IApplication
    {
        /// <summary>Raised when a font is missing while a workbook is drawn (PDF export).</summary>
        event SubstituteFontEventHandler SubstituteFont;
    }

    /// <summary>Handles IApplication.SubstituteFont.</summary>
    public delegate void SubstituteFontEventHandler(object sender, SubstituteFontEventArgs args);

    public partial interface IWorkbooks
    {
        /// <summary>Opens a password-protected (encrypted) workbook; encrypted files cannot be read here.</summary>
        IWorkbook Open(Stream stream, ExcelParseOptions options, bool isReadOnly, string password);
    }

    public partial interface IWorkbook
    {
        IWorksheet ActiveSheet { get; }

        int ActiveSheetIndex { get; set; }

        ICalculationOptions CalculationOptions { get; }

        bool IsCellProtection { get; }

        bool IsWindowProtection { get; }

        INames Names { get; }

        string PasswordToOpen { get; set; }

        void Close();

        IDataSort CreateDataSorter();

        void Protect(bool isProtectWindow, bool isProtectContent, string password);

        void Unprotect(string password);
    }

    public partial interface IWorksheets
    {
        IWorksheet Create();

        IWorksheet Create(string name);

        IWorksheet AddCopy(IWorksheet sheet);

        void Remove(int index);

        void Remove(IWorksheet sheet);

        int IndexOf(IWorksheet sheet);
    }

    public partial interface ITabSheet
    {
        IWorkbook Workbook { get; }

        int Index { get; }

        bool IsPasswordProtected { get; }

        ExcelSheetProtection Protection { get; }

        WorksheetVisibility Visibility { get; set; }

        IPictures Pictures { get; }

        ICharts Charts { get; }

        void Protect(string password, ExcelSheetProtection options);

        void Unprotect(string password);
    }

    public partial interface IWorksheet
    {
        /// <summary>A cell or block by A1 address.</summary>
        IRange this[string name] { get; }

        IAutoFilters AutoFilters { get; }

        CalcEngine CalcEngine { get; }

        IDataSort DataSorter { get; }

        IHyperLinks HyperLinks { get; }

        IRange[] MergedCells { get; }

        INames Names { get; }

        IPageSetup PageSetup { get; }

        double StandardHeight { get; set; }

        double StandardWidth { get; set; }

        IRange UsedRange { get; }

        bool UsedRangeIncludesFormatting { get; set; }

        void AutofitRow(int rowIndex);

        void Calculate();

        IRanges CreateRangesCollection();

        void DeleteColumn(int index, int count);

        void DeleteRow(int index, int count);

        void DisableSheetCalculations();

        void EnableSheetCalculations();

        DataTable ExportDataTable(IRange range, ExcelExportDataTableOptions options);

        int ImportDataTable(DataTable dataTable, bool isFieldNameShown, int firstRow, int firstColumn);

        IRange[] FindAll(string findValue, ExcelFindType flags, ExcelFindOptions findOptions);

        int GetColumnWidthInPixels(int iColumnIndex);

        int GetRowHeightInPixels(int iRowIndex);

        void InsertColumn(int index, int count, ExcelInsertOptions options);

        void InsertRow(int index, int count, ExcelInsertOptions options);

        void SaveAs(Stream stream, string separator);

        void SetRowHeight(int iRowIndex, double value);

        void SetRowHeightInPixels(int iRowIndex, double value);
    }

    public partial interface IRange : IEnumerable<IRange>
    {
        /// <summary>A cell or block by A1 address, optionally with a sheet name ("Sheet1!A1:B2").</summary>
        IRange this[string name] { get; }

        string Address { get; }

        string AddressLocal { get; }

        string CalculatedValue { get; }

        IRange[] Cells { get; }

        IRange[] Columns { get; }

        IRange[] Rows { get; }

        IConditionalFormats ConditionalFormats { get; }

        IDataValidation DataValidation { get; }

        string DisplayText { get; }

        IRange EntireRow { get; }

        string Formula { get; set; }

        bool HasDataValidation { get; }

        bool HasDateTime { get; }

        bool HasFormula { get; }

        bool HasFormulaBoolValue { get; }

        bool HasFormulaNumberValue { get; }

        string HtmlString { get; }

        IHyperLinks Hyperlinks { get; }

        bool IsBlank { get; }

        bool IsMerged { get; }

        IRange MergeArea { get; }

        double Number { get; set; }

        object Value2 { get; set; }

        void Activate();

        void AutoFill(IRange destination, ExcelAutoFillType fillType);

        void BorderAround(ExcelLineStyle borderLine);

        void BorderAround(ExcelLineStyle borderLine, Color borderColor);

        void BorderInside(ExcelLineStyle borderLine);

        void BorderInside(ExcelLineStyle borderLine, Color borderColor);

        void Clear();

        void Clear(ExcelClearOptions option);

        void Clear(bool isClearFormat);

        void CopyTo(IRange destination);

        IRange[] GetDependents();

        void MoveTo(IRange destination);

        void UnMerge();
    }

    public partial interface IStyle : IExtendedFormat
    {
        bool Locked { get; set; }
    }

    /// <summary>A cell format: fill, font and number format.</summary>
    public interface IExtendedFormat
    {
        Color Color { get; set; }

        ExcelKnownColors ColorIndex { get; set; }

        IFont Font { get; }

        string NumberFormat { get; set; }
    }

    public partial interface IFont
    {
        bool Strikethrough { get; set; }
    }

    public partial interface IPictures : IEnumerable<IPictureShape>
    {
        IPictureShape this[int index] { get; }

        IPictureShape this[string name] { get; }
    }

    public partial interface IPictureShape : IShape
    {
        Image Picture { get; }
    }

    /// <summary>A shape on a worksheet; position and size in pixels.</summary>
    public interface IShape
    {
        string Name { get; set; }

        int Left { get; set; }

        int Top { get; set; }

        int Width { get; set; }

        int Height { get; set; }

        void Remove();
    }

    public partial interface ICharts : IEnumerable<IChartShape>
    {
        void RemoveAt(int index);
    }

    public partial interface IChartShape : IShape
    {
        ExcelChartType ChartType { get; set; }

        IRange DataRange { get; set; }

        bool HasTitle { get; set; }

        bool IsSeriesInRows { get; set; }

        IChartLegend Legend { get; }

        IChartCategoryAxis PrimaryCategoryAxis { get; }

        IChartValueAxis PrimaryValueAxis { get; }

        IChartSeries Series { get; }
    }

    /// <summary>An axis of a chart.</summary>
    public interface IChartAxis
    {
        bool HasMajorGridLines { get; set; }

        bool HasMinorGridLines { get; set; }

        string Title { get; set; }

        bool Visible { get; set; }
    }

    public interface IChartCategoryAxis : IChartAxis
    {
    }

    public interface IChartValueAxis : IChartAxis
    {
    }

    public interface IChartLegend
    {
        ExcelLegendPosition Position { get; set; }
    }

    public interface IChartSeries
    {
        int Count { get; }

        IChartSerie this[int index] { get; }
    }

    public interface IChartSerie
    {
        IChartDataPoints DataPoints { get; }
    }

    public interface IChartDataPoints
    {
        IChartDataPoint DefaultDataPoint { get; }
    }

    public interface IChartDataPoint
    {
        IChartDataLabels DataLabels { get; }
    }

    public interface IChartDataLabels
    {
        bool IsValue { get; set; }

        ExcelDataLabelPosition Position { get; set; }
    }

    /// <summary>Calculation settings of a workbook.</summary>
    public interface ICalculationOptions
    {
        ExcelCalculationMode CalculationMode { get; set; }
    }

    /// <summary>The auto-filters of a worksheet, one per column of FilterRange.</summary>
    public interface IAutoFilters
    {
        int Count { get; }

        IAutoFilter this[int index] { get; }

        IRange FilterRange { get; set; }

        IDataSort DataSorter { get; }
    }

    /// <summary>The filter of one column.</summary>
    public interface IAutoFilter
    {
        IAutoFilterCondition FirstCondition { get; }

        IAutoFilterCondition SecondCondition { get; }

        bool IsAnd { get; set; }

        bool IsFiltered { get; }

        object FilteredItems { get; }

        void AddTextFilter(string filterValue);

        void AddTextFilter(IEnumerable<string> filterValues);

        void AddDynamicFilter(DynamicFilterType dateFilterType);
    }

    /// <summary>One condition of a column filter.</summary>
    public interface IAutoFilterCondition
    {
        ExcelFilterCondition ConditionOperator { get; set; }

        ExcelFilterDataType DataType { get; set; }

        string String { get; set; }

        double Double { get; set; }

        string Value { get; set; }

        void Clear();
    }

    /// <summary>Sorts a range by its sort fields.</summary>
    public interface IDataSort
    {
        IRange SortRange { get; set; }

        bool HasHeader { get; set; }

        ISortFields SortFields { get; }

        void Sort();
    }

    public interface ISortFields
    {
        int Count { get; }

        ISortField this[int index] { get; }

        ISortField Add(int key, SortOn sortBasedOn, OrderBy orderBy);
    }

    public interface ISortField
    {
        int Key { get; set; }

        OrderBy Order { get; set; }

        void SetPriority(int priority);
    }

    /// <summary>A collection of ranges.</summary>
    public interface IRanges : IRange
    {
        void Add(IRange range);
    }

    /// <summary>The conditional formats of a range.</summary>
    public interface IConditionalFormats : IEnumerable<IConditionalFormat>
    {
        int Count { get; }

        IConditionalFormat this[int index] { get; }

        IConditionalFormat AddCondition();

        void Remove();

        void RemoveAt(int index);
    }

    /// <summary>A conditional format rule.</summary>
    public interface IConditionalFormat
    {
        ExcelCFType FormatType { get; set; }

        ExcelComparisonOperator Operator { get; set; }

        string FirstFormula { get; set; }

        string SecondFormula { get; set; }

        string Text { get; set; }

        CFTimePeriods TimePeriodType { get; set; }

        Color BackColorRGB { get; set; }

        Color FontColorRGB { get; set; }

        bool IsBold { get; set; }

        bool IsItalic { get; set; }

        ITopBottom TopBottom { get; }

        IAboveBelowAverage AboveBelowAverage { get; }

        IDataBar DataBar { get; }

        IColorScale ColorScale { get; }

        IIconSet IconSet { get; }
    }

    public interface ITopBottom
    {
        ExcelCFTopBottomType Type { get; set; }

        bool Percent { get; set; }

        int Rank { get; set; }
    }

    public interface IAboveBelowAverage
    {
        ExcelCFAverageType AverageType { get; set; }
    }

    public interface IDataBar
    {
        Color BarColor { get; set; }

        bool ShowValue { get; set; }
    }

    public interface IConditionValue
    {
        ConditionValueType Type { get; set; }

        string Value { get; set; }
    }

    public interface IColorConditionValue : IConditionValue
    {
        Color FormatColorRGB { get; set; }
    }

    public interface IColorScale
    {
        IList<IColorConditionValue> Criteria { get; }

        void SetConditionCount(int count);
    }

    public interface IIconSet
    {
        ExcelIconSetType IconSet { get; set; }

        IList<IConditionValue> IconCriteria { get; }

        bool ShowIconOnly { get; set; }
    }

    /// <summary>The data validation of a range.</summary>
    public interface IDataValidation
    {
        ExcelDataType AllowType { get; set; }

        ExcelDataValidationComparisonOperator CompareOperator { get; set; }

        string FirstFormula { get; set; }

        string SecondFormula { get; set; }

        DateTime FirstDateTime { get; set; }

        DateTime SecondDateTime { get; set; }

        bool IsEmptyCellAllowed { get; set; }

        bool IsSuppressDropDownArrow { get; set; }

        string[] ListOfValues { get; set; }

        IRange DataRange { get; set; }
    }

    /// <summary>A hyperlink of a cell.</summary>
    public interface IHyperLink
    {
        ExcelHyperLinkType Type { get; set; }

        string Address { get; set; }

        string TextToDisplay { get; set; }

        IRange Range { get; }
    }

    /// <summary>The hyperlinks of a worksheet.</summary>
    public interface IHyperLinks : IEnumerable<IHyperLink>
    {
        int Count { get; }

        IHyperLink this[int index] { get; }

        void RemoveAt(int index);

        IHyperLink Add(IRange range);

        IHyperLink Add(IRange range, ExcelHyperLinkType type, string address, string screenTip);
    }

    /// <summary>A defined name.</summary>
    public interface IName
    {
        string Name { get; }

        IRange RefersToRange { get; set; }

        string Scope { get; }
    }

    /// <summary>The defined names of a workbook or worksheet.</summary>
    public interface INames : IEnumerable<IName>
    {
        int Count { get; }

        IName Add(string name);

        IName Add(string name, IRange namedRange);

        void Remove(string name);
    }

    /// <summary>Print settings of a worksheet.</summary>
    public interface IPageSetup
    {
        ExcelPageOrientation Orientation { get; set; }

        bool PrintGridlines { get; set; }
    }
}

namespace Syncfusion.XlsIO.Interfaces
{
    using Syncfusion.XlsIO.Implementation.Collections;

    /// <summary>Internal row access of a worksheet.</summary>
    public interface IInternalWorksheet
    {
        RowStorage GetOrCreateRow(int rowIndex, bool bCreate);
    }
}
