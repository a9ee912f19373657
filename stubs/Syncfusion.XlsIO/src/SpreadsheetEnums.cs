// Stand-in: the Syncfusion.XlsIO enums that the 001 spreadsheet uses beyond those in Enums.cs
// (replaces more of the vendor package's enums). Values are their order here unless noted.
using System;

namespace Syncfusion.XlsIO
{
    public enum CFTimePeriods { Today, Yesterday, Tomorrow, Last7Days, ThisWeek, LastWeek, NextWeek, ThisMonth, LastMonth, NextMonth }

    public enum ConditionValueType { None, Number, LowestValue, HighestValue, Percent, Formula, Percentile, Automatic }

    public enum DynamicFilterType { None, Today, Tomorrow, Yesterday, ThisWeek, NextWeek, LastWeek, ThisMonth, NextMonth, LastMonth, ThisQuarter, NextQuarter, LastQuarter, ThisYear, NextYear, LastYear }

    public enum ExcelAutoFillType { FillDefault, CopyCells, FillCopy, FillSeries, FillFormatting, FillWithoutFormatting }

    // The spreadsheet writes AboveAverage/BelowAverage and evaluates Above/Below: the same kinds.
    public enum ExcelCFAverageType { Above, Below, AboveAverage = Above, BelowAverage = Below }

    public enum ExcelCFTopBottomType { Top, Bottom }

    public enum ExcelCFType { CellValue, Formula, ColorScale, DataBar, IconSet, Blank, NoBlanks, SpecificText, ContainsErrors, NotContainsErrors, TimePeriod, Duplicate, DuplicateValues, Unique, UniqueValues, TopBottom, AboveBelowAverage }

    public enum ExcelCalculationMode { Automatic, Manual }

    [Flags]
    public enum ExcelClearOptions { ClearContent = 1, ClearFormat = 2, ClearComments = 4, ClearConditionalFormats = 8, ClearDataValidations = 16, ClearAll = 31, ClearFormatting = ClearFormat }

    public enum ExcelComparisonOperator { None, Between, NotBetween, Equal, NotEqual, Greater, Less, GreaterOrEqual, LessOrEqual, ContainsText }

    public enum ExcelDataLabelPosition { Automatic, Outside, Inside, Center, Below, Above }

    public enum ExcelDataType { Any, Integer, Decimal, User, Date, Time, TextLength, Formula }

    public enum ExcelDataValidationComparisonOperator { Between, NotBetween, Equal, NotEqual, Greater, Less, GreaterOrEqual, LessOrEqual }

    public enum ExcelExportDataTableOptions { None, ComputedFormulaValues }

    /// <summary>Column filter operators (the spreadsheet's FilterOperatorType takes these values).</summary>
    public enum ExcelFilterCondition { Less = 0, Equal = 1, LessOrEqual = 2, Greater = 3, NotEqual = 4, GreaterOrEqual = 5, Contains = 6, DoesNotContain = 7, BeginsWith = 8, DoesNotBeginWith = 9, EndsWith = 10, DoesNotEndWith = 11 }

    public enum ExcelFilterDataType { NotUsed, FloatingPoint, String, Boolean, ErrorCode, MatchAllBlanks, MatchAllNonBlanks }

    [Flags]
    public enum ExcelFindOptions { None = 0, MatchCase = 1, MatchEntireCellContent = 2 }

    [Flags]
    public enum ExcelFindType { Text = 1, Formula = 2, FormulaStringValue = 4, Error = 8, Number = 16, FormulaValue = 32, Values = 64, Comments = 128 }

    public enum ExcelFormatType { Unknown, General, Text, Number, DateTime }

    public enum ExcelHyperLinkType { None, Url, File, Unc, Workbook }

    public enum ExcelIconSetType { ThreeArrows, ThreeArrowsGray, ThreeFlags, ThreeTrafficLights1, ThreeTrafficLights2, ThreeSigns, ThreeSymbols, ThreeSymbols2, FourArrows, FourArrowsGray, FourRedToBlack, FourRating, FourTrafficLights, FiveArrows, FiveArrowsGray, FiveRating, FiveQuarters, ThreeStars, ThreeTriangles, FiveBoxes }

    public enum ExcelInsertOptions { FormatDefault, FormatAsBefore, FormatAsAfter }

    public enum ExcelLegendPosition { Bottom, Corner, Top, Right, Left, NotDocked }

    public enum ExcelPageOrientation { Portrait, Landscape }

    public enum ExcelParseOptions { Default }

    [Flags]
    public enum ExcelSheetProtection
    {
        None = 0,
        Objects = 1,
        Scenarios = 2,
        FormattingCells = 4,
        FormatCells = FormattingCells,
        FormattingColumns = 8,
        FormatColumns = FormattingColumns,
        FormattingRows = 16,
        FormatRows = FormattingRows,
        InsertingColumns = 32,
        InsertColumns = InsertingColumns,
        InsertingRows = 64,
        InsertRows = InsertingRows,
        InsertingHyperlinks = 128,
        InsertHyperlinks = InsertingHyperlinks,
        DeletingColumns = 256,
        DeletingRows = 512,
        LockedCells = 1024,
        Sorting = 2048,
        Filtering = 4096,
        UsingPivotTables = 8192,
        UnLockedCells = 16384,
        Content = 32768,
        All = 65535,
    }

    public enum OrderBy { Ascending, Descending }

    public enum WorksheetVisibility { Visible, Hidden, StrongHidden }

    /// <summary>What a sort field sorts on.</summary>
    public enum SortOn { Values, CellColor, FontColor }
}

namespace Syncfusion.XlsIORenderer
{
    public enum GridLinesDisplayStyle { Auto, Visible, Invisible }

    public enum LayoutOptions { Automatic, FitSheetOnOnePage, FitAllRowsOnOnePage, FitAllColumnsOnOnePage, CustomScaling, NoScaling }
}
