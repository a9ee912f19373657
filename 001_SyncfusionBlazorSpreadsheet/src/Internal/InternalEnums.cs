/*
 * Internal enums of the spreadsheet that its own code uses but no file declared: history command
 * modes and operation kinds, chart refresh reasons and elements, autofill cell types, the column
 * classification of chart data, the filter operators and predicates of ReapplyFiltersAsync, and
 * the WebMCP error codes.
 */
namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>The mode a history command runs in (HistoryCommandBase.Execute, HistoryManager.Pop).</summary>
    public enum CommandMode
    {
        /// <summary>The command runs for the first time.</summary>
        Normal,

        /// <summary>The command is undone; its inverse goes to the redo stack.</summary>
        Undo,

        /// <summary>The command is redone; its inverse goes to the undo stack.</summary>
        Redo,

        /// <summary>The name some commands test for undo; the history manager undoes with Undo, so it is the same mode.</summary>
        ExecuteUndo = Undo,
    }

    /// <summary>The kind of change a chart history command records.</summary>
    internal enum ChartOperationType
    {
        Insert,
        Delete,
        AddElement,
        Rearrange,
        SetAxisTitle,
        SetTitle,
        ToggleAxisVisibility,
        ToggleGridlines,
        UpdateDataLabels,
        UpdateLegend,
        UpdateOrientation,
        UpdateTheme,
        UpdateTitle,
        UpdateType,
    }

    /// <summary>Why a chart's series must be read again from the sheet.</summary>
    internal enum ChartSeriesChange
    {
        CellValueChanged,
        ColumnInserted,
        RowInserted,
        MergeCells,
        RangeCleared,
        RangePasted,
    }

    /// <summary>The elements a chart shows.</summary>
    internal enum ChartElement
    {
        Title,
        Legends,
        DataLabels,
        Axes,
        Gridlines,
    }

    /// <summary>How a chart data column is classified for its axis (the name is spelt as its callers spell it).</summary>
    internal enum CellFormating
    {
        General,
        Number,
        Decimal,
        Currency,
        Percentage,
        Fraction,
        Date,
        Time,
    }

    /// <summary>The kind of content of a cell, for autofill series detection.</summary>
    internal enum CellType
    {
        String,
        Number,
        DateTime,
        TextWithNumber,
    }

    /// <summary>The kind of change a conditional-formatting history command records.</summary>
    internal enum ConditionalFormattingOperationType
    {
        Add,
        Clear,
        ClearAll,
    }

    /// <summary>The kind of change a data-validation history command records.</summary>
    internal enum DataValidationOperationType
    {
        Add,
        Clear,
    }

    /// <summary>
    /// Filter condition operators. The values equal those of XlsIO's ExcelFilterCondition of the
    /// same meaning, so that a value converts to it; the operators XlsIO lacks come after them.
    /// </summary>
    internal enum FilterOperatorType
    {
        Less = 0,
        Equal = 1,
        LessOrEqual = 2,
        Greater = 3,
        NotEqual = 4,
        GreaterOrEqual = 5,
        Contains = 6,
        NotContains = 7,
        BeginsWith = 8,
        NotBeginsWith = 9,
        EndsWith = 10,
        NotEndsWith = 11,
        Between = 12,
        NotBetween = 13,
        None = 14,
    }

    /// <summary>How the two conditions of a column filter combine.</summary>
    internal enum FilterPredicatesType
    {
        None,
        And,
        Or,
    }

    /// <summary>The error codes of a WebMCP tool call; the member name is the code on the wire.</summary>
    internal enum WebMcpErrorCode
    {
        UnknownTool,
        InvalidArgument,
        ExecutionFailed,
    }
}
