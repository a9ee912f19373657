/*
 * Public enums of the spreadsheet that its callers name but no file declared: cell-format text
 * alignment and decoration, data-validation rule kinds and operators, find options and the action
 * names raised through ActionBegin/ActionComplete.
 */
namespace Syncfusion.Blazor.Spreadsheet
{
    /// <summary>Horizontal text alignment of a cell format.</summary>
    public enum TextAlign
    {
        Left,
        Center,
        Right,
    }

    /// <summary>Text decoration of a cell format.</summary>
    public enum TextDecoration
    {
        None,
        Underline,
        LineThrough,
    }

    /// <summary>Vertical alignment of a cell format.</summary>
    public enum VerticalAlign
    {
        Top,
        Middle,
        Bottom,
    }

    /// <summary>The kind of value a data-validation rule allows.</summary>
    public enum ValidationType
    {
        Any,
        WholeNumber,
        Decimal,
        List,
        Date,
        Time,
        TextLength,
        Custom,
    }

    /// <summary>The comparison a data-validation rule applies.</summary>
    public enum ValidationOperator
    {
        Between,
        NotBetween,
        EqualTo,
        NotEqualTo,
        GreaterThan,
        LessThan,
        GreaterThanOrEqualTo,
        LessThanOrEqualTo,
    }

    /// <summary>The order in which find walks the cells.</summary>
    public enum SearchBy
    {
        ByRows,
        ByColumns,
        Address,
    }

    /// <summary>What find looks in.</summary>
    public enum SearchContentType
    {
        Text,
        Values,
        Formulas,
    }

    /// <summary>Action names raised through ActionBegin and ActionComplete.</summary>
    public enum ActionType
    {
        NameManager,
    }
}
