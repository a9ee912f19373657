namespace Syncfusion.Pivot.Engine
{
    // The enums the report settings use. Their names travel as JSON strings (JsonStringEnumConverter)
    // and several are parsed from one another by name (Enum.Parse of a filter's Condition into
    // LabelOperators, ValueOperators or DateOperators), so the names must match exactly. Member 0
    // is the value an unset setting takes.

    /// <summary>
    /// The summary type of a value field. The engine compares Type.ToString() with these names.
    /// </summary>
    public enum SummaryTypes
    {
        Sum,
        Count,
        DistinctCount,
        Product,
        Min,
        Max,
        Avg,
        Median,
        Index,
        PopulationVar,
        SampleVar,
        PopulationStDev,
        SampleStDev,
        RunningTotals,
        PercentageOfGrandTotal,
        PercentageOfColumnTotal,
        PercentageOfRowTotal,
        PercentageOfParentColumnTotal,
        PercentageOfParentRowTotal,
        PercentageOfParentTotal,
        DifferenceFrom,
        PercentageOfDifferenceFrom,
        CalculatedField
    }

    /// <summary>
    /// The sort order of a field's members.
    /// </summary>
    public enum Sorting
    {
        Ascending,
        Descending,
        None
    }

    /// <summary>
    /// The parts a date field is grouped by.
    /// </summary>
    public enum DateGroup
    {
        Years,
        QuarterYear,
        Quarters,
        Months,
        Days,
        Hours,
        Minutes,
        Seconds
    }

    /// <summary>
    /// The kind of a group setting.
    /// </summary>
    public enum GroupType
    {
        Date,
        Number,
        Custom
    }

    /// <summary>
    /// The kind of a format setting (Number and DateTime are supported).
    /// </summary>
    public enum FormatType
    {
        Number,
        DateTime
    }

    /// <summary>
    /// The kind of a filter setting.
    /// </summary>
    public enum FilterType
    {
        Include,
        Exclude,
        Label,
        Date,
        Number,
        Value,
        And,
        LabelOr
    }

    /// <summary>
    /// The condition of a filter setting. Label, value and date filters parse it by name into
    /// their own operator enums.
    /// </summary>
    public enum Operators
    {
        Equals,
        DoesNotEquals,
        BeginWith,
        DoesNotBeginWith,
        EndsWith,
        DoesNotEndsWith,
        Contains,
        DoesNotContains,
        GreaterThan,
        GreaterThanOrEqualTo,
        LessThan,
        LessThanOrEqualTo,
        Before,
        BeforeOrEqualTo,
        After,
        AfterOrEqualTo,
        Between,
        NotBetween
    }

    /// <summary>
    /// The operators of a label filter; Equals and DoesNotEquals take the equality branch.
    /// </summary>
    public enum LabelOperators
    {
        Equals,
        DoesNotEquals,
        BeginWith,
        DoesNotBeginWith,
        EndsWith,
        DoesNotEndsWith,
        Contains,
        DoesNotContains,
        GreaterThan,
        GreaterThanOrEqualTo,
        LessThan,
        LessThanOrEqualTo,
        Between,
        NotBetween
    }

    /// <summary>
    /// The operators of a value (and number) filter; DoesNotEquals takes the not-equal branch.
    /// </summary>
    public enum ValueOperators
    {
        Equals,
        DoesNotEquals,
        GreaterThan,
        GreaterThanOrEqualTo,
        LessThan,
        LessThanOrEqualTo,
        Between,
        NotBetween
    }

    /// <summary>
    /// The operators of a date filter; Equals and DoesNotEquals take the equality branch.
    /// </summary>
    public enum DateOperators
    {
        Equals,
        DoesNotEquals,
        Before,
        BeforeOrEqualTo,
        After,
        AfterOrEqualTo,
        Between,
        NotBetween
    }

    /// <summary>
    /// The condition of a conditional format setting.
    /// </summary>
    public enum Condition
    {
        LessThan,
        GreaterThan,
        LessThanOrEqualTo,
        GreaterThanOrEqualTo,
        Equals,
        NotEquals,
        Between,
        NotBetween
    }

    /// <summary>
    /// The kind of data provider.
    /// </summary>
    public enum ProviderType
    {
        Relational,
        SSAS
    }

    /// <summary>
    /// Where sub-totals stand: Auto leaves them where the layout puts them.
    /// </summary>
    public enum SubTotalsPosition
    {
        Auto,
        Top,
        Bottom
    }

    /// <summary>
    /// Where grand totals stand; an unset report keeps them at the end.
    /// </summary>
    public enum GrandTotalsPosition
    {
        Bottom,
        Top
    }

    /// <summary>
    /// The shape of the bound data, as the engine works it out.
    /// </summary>
    public enum DataType
    {
        Default,
        DataTable,
        ExpandoObject,
        DynamicObject,
        Object,
        CSV,
        DirectType
    }

    /// <summary>
    /// The format of a remote data source.
    /// </summary>
    public enum DataSourceType
    {
        JSON,
        CSV
    }

    /// <summary>
    /// Horizontal alignment of an exported header or footer cell; General leaves it as it is.
    /// </summary>
    public enum ExcelHorizontalAlign
    {
        General,
        Left,
        Right,
        Center,
        Fill
    }

    /// <summary>
    /// Vertical alignment of an exported header or footer cell; Top is the default.
    /// </summary>
    public enum ExcelVerticalAlign
    {
        Top,
        Bottom,
        Center,
        Justify
    }

    /// <summary>
    /// Border line style of an exported header or footer cell.
    /// </summary>
    public enum LineStyle
    {
        None,
        Thin,
        Medium,
        Thick,
        Dashed,
        Dotted,
        Double
    }

    /// <summary>
    /// The file kind of an export.
    /// </summary>
    public enum ExportType
    {
        Excel,
        CSV
    }

    /// <summary>
    /// The series type of the chart that goes with a pivot export.
    /// </summary>
    public enum ChartSeriesType
    {
        Line,
        Column,
        Area,
        Bar,
        StackingColumn,
        StackingArea,
        StackingBar,
        StackingColumn100,
        StackingArea100,
        StackingBar100,
        Scatter,
        Bubble,
        Pareto,
        Radar,
        Pie,
        Doughnut,
        Funnel,
        Pyramid
    }
}
