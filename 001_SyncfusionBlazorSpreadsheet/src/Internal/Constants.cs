/*
 * The string constants the spreadsheet's own code names: filter condition keys and operator names,
 * action names raised through ActionBegin/ActionComplete, clipboard states of images, hyperlink
 * dialog messages, and the event names of the event aggregator (each equal to the name its
 * subscriber registers with EventAggregator.Add).
 */
namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>String constants of the spreadsheet.</summary>
    internal static class Constants
    {
        // Keys of a column's FilterCondition and the operator names compared in ReapplyFiltersAsync
        // (lower case, as the filter module names them).
        internal const string LOGICALOPERATIONOPERATOR1 = "LogicalOperationOperator1";
        internal const string LOGICALOPERATIONOPERATOR2 = "LogicalOperationOperator2";
        internal const string LOGICALOPERATOROPERATOR1 = "LogicalOperatorOperator1";
        internal const string LOGICALOPERATOROPERATOR2 = "LogicalOperatorOperator2";
        internal const string LOGICALOPERATORVALUE1 = "LogicalOperatorValue1";
        internal const string LOGICALOPERATORVALUE2 = "LogicalOperatorValue2";
        internal const string OPERATOREQUAL = "equal";
        internal const string VALUE1 = "value1";
        internal const string CONTAINS1 = "contains";
        internal const string NOTCONTAINS1 = "doesnotcontain";
        internal const string BEGINSWITH1 = "startswith";
        internal const string NOTBEGINSWITH1 = "doesnotstartwith";
        internal const string ENDSWITH1 = "endswith";
        internal const string NOTENDSWITH1 = "doesnotendwith";

        // Action and request names.
        internal const string APPLYFILTER = "sfBlazor.Spreadsheet.applyFilter";
        internal const string CLEAR_FILTER = "ClearFilter";
        internal const string REAPPLY_FILTER = "ReapplyFilter";
        internal const string FILTERACTION = "FilterAction";
        internal const string SheetCellReference = "SheetCellReference";

        // Image clipboard states (ModifyClipboardState) and the cut operation.
        internal const string Cut = "Cut";
        internal const string EnableImagePaste = "EnableImagePaste";
        internal const string DisableImagePaste = "DisableImagePaste";

        // Kinds of invalid hyperlink told to the hyperlink dialog.
        internal const string InvalidHyperlink = "InvalidHyperlink";
        internal const string InvalidCellReference = "InvalidCellReference";

        /// <summary>Action names raised through ActionBegin and ActionComplete.</summary>
        internal static class ActionBeginArgs
        {
            internal const string DeleteImage = "DeleteImage";
            internal const string Hyperlink = "Hyperlink";
            internal const string MoveSheet = "MoveSheet";
        }

        /// <summary>Separators of formula input.</summary>
        internal static class InputFormulaConstant
        {
            /// <summary>The range separator of an address such as A1:B2.</summary>
            internal const char Range = ':';
        }

        /// <summary>Event-aggregator names; each equals the name its subscriber registers.</summary>
        internal static class EventTypes
        {
            internal const string CellStateChanged = "CellStateChanged";
            internal const string CellValueChanged = "CellValueChanged";
            internal const string ContentStateChange = "ContentStateChange";
            internal const string HyperlinkInvalidDialogOpen = "HyperlinkInvalidDialogOpen";
            internal const string ModifyClipboardState = "ModifyClipboardState";
            internal const string ReflectCellStyleInRibbon = "ReflectCellStyleInRibbon";
            internal const string RefreshTab = "RefreshTab";
        }
    }
}
