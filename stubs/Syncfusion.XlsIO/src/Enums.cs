// Stand-in: the Syncfusion.XlsIO enums that the parts use (replaces the vendor package's enums).
// Values follow the Excel file format where it names them (border indexes), else their order here.
namespace Syncfusion.XlsIO
{
    /// <summary>File format a new workbook is saved in.</summary>
    public enum ExcelVersion
    {
        Excel97to2003,
        Excel2007,
        Excel2010,
        Excel2013,
        Excel2016,
        Xlsx
    }

    /// <summary>Horizontal cell alignment.</summary>
    public enum ExcelHAlign
    {
        HAlignGeneral,
        HAlignLeft,
        HAlignCenter,
        HAlignRight,
        HAlignFill,
        HAlignJustify,
        HAlignCenterAcrossSelection,
        HAlignDistributed
    }

    /// <summary>Vertical cell alignment.</summary>
    public enum ExcelVAlign
    {
        VAlignTop,
        VAlignCenter,
        VAlignBottom,
        VAlignJustify,
        VAlignDistributed
    }

    /// <summary>Named colours; each name other than None is resolved as a known colour name.</summary>
    public enum ExcelKnownColors
    {
        None,
        Black,
        White,
        Red,
        Green,
        Blue,
        Yellow,
        Magenta,
        Cyan,
        Brown,
        Orange,
        Pink,
        Purple,
        Violet,
        Gray,
        Silver,
        Gold,
        Lime,
        Navy,
        Olive,
        Teal,
        Maroon,
        Indigo,
        Aqua,
        Turquoise,
        Lavender,
        Tan,
        DarkBlue,
        DarkGreen,
        DarkRed,
        LightBlue,
        LightGreen,
        LightYellow,
        SkyBlue
    }

    /// <summary>Border line style.</summary>
    public enum ExcelLineStyle
    {
        None,
        Thin,
        Medium,
        Dashed,
        Dotted,
        Thick,
        Double,
        Hair
    }

    /// <summary>Font underline.</summary>
    public enum ExcelUnderline
    {
        None,
        Single,
        Double
    }

    /// <summary>Which border of a cell (the Excel file format's border indexes).</summary>
    public enum ExcelBordersIndex
    {
        DiagonalDown = 5,
        DiagonalUp = 6,
        EdgeLeft = 7,
        EdgeTop = 8,
        EdgeBottom = 9,
        EdgeRight = 10,
        InsideVertical = 11,
        InsideHorizontal = 12
    }

    /// <summary>The area of a pivot table a field stands in.</summary>
    public enum PivotAxisTypes
    {
        None,
        Row,
        Column,
        Page,
        Data
    }

    /// <summary>How a pivot data field summarizes its values.</summary>
    public enum PivotSubtotalTypes
    {
        None,
        Sum,
        Count,
        Average,
        Max,
        Min,
        Product,
        CountNums,
        Stdev,
        Stdevp,
        Var,
        Varp
    }

    /// <summary>Sort order of a pivot field's items.</summary>
    public enum PivotFieldSortType
    {
        Manual,
        Ascending,
        Descending
    }

    /// <summary>Row layout of a pivot table.</summary>
    public enum PivotTableRowLayout
    {
        Compact,
        Outline,
        Tabular
    }

    /// <summary>Label (caption), value and date filters of a pivot field.</summary>
    public enum PivotFilterType
    {
        CaptionEqual,
        CaptionNotEqual,
        CaptionBeginsWith,
        CaptionNotBeginsWith,
        CaptionEndsWith,
        CaptionNotEndsWith,
        CaptionContains,
        CaptionNotContains,
        CaptionGreaterThan,
        CaptionGreaterThanOrEqual,
        CaptionLessThan,
        CaptionLessThanOrEqual,
        CaptionBetween,
        CaptionNotBetween,
        ValueEqual,
        ValueNotEqual,
        ValueGreaterThan,
        ValueGreaterThanOrEqual,
        ValueLessThan,
        ValueLessThanOrEqual,
        ValueBetween,
        ValueNotBetween,
        DateEqual,
        DateNotEqual,
        DateBetween,
        DateNotBetween
    }

    /// <summary>Chart types.</summary>
    public enum ExcelChartType
    {
        Column_Clustered,
        Column_Stacked,
        Column_Stacked_100,
        Column_3D,
        Bar_Clustered,
        Bar_Stacked,
        Bar_Stacked_100,
        Line,
        Line_Stacked,
        Line_Stacked_100,
        Line_Markers,
        Line_Markers_Stacked,
        Line_Markers_Stacked_100,
        Pie,
        Doughnut,
        Area,
        Area_Stacked,
        Area_Stacked_100,
        Scatter_Markers,
        Scatter_Line,
        Bubble,
        Radar,
        Funnel,
        Pareto,
        Pyramid_Clustered
    }
}
