/*
 * The WebMCP tool commands. Each built-in member's EnumMember value is the tool's wire name,
 * the name WebMcpToolCommandJsonConverter reads and writes and WebMcpAdapter.DispatchBuiltIn
 * dispatches on. None stands for no command and Custom for a tool the application adds.
 */
using System.Runtime.Serialization;
using System.Text.Json.Serialization;

namespace Syncfusion.Blazor.Spreadsheet
{
    /// <summary>The built-in WebMCP tools of the spreadsheet, named by their wire names.</summary>
    [JsonConverter(typeof(WebMcpToolCommandJsonConverter))]
    public enum SpreadsheetWebMcpToolCommand
    {
        /// <summary>
        /// None comes first, so its value is 0 and it is what any field or variable of this type
        /// holds until it is set. Like Custom, it has no EnumMember value and so no wire name of
        /// the kind the built-in tools carry.
        /// </summary>
        None,

        /// <summary>
        /// Custom has the value 1, and one member covers every tool the application adds, whatever
        /// that tool's name is.
        /// </summary>
        Custom,

        /// <summary>
        /// Each wire name is the member name with its first letter made lower-case, so
        /// GetActiveSheet becomes getActiveSheet. Changing a Value renames that tool on the wire
        /// for every client that calls it.
        /// </summary>
        [EnumMember(Value = "getActiveSheet")]
        GetActiveSheet,

        [EnumMember(Value = "getSelection")]
        GetSelection,

        [EnumMember(Value = "getCellValue")]
        GetCellValue,

        [EnumMember(Value = "getWorkbookInfo")]
        GetWorkbookInfo,

        [EnumMember(Value = "getRangeData")]
        GetRangeData,

        /// <summary>
        /// UpdateCell and UpdateCells differ on the wire only by the final s, so the name must
        /// match exactly to reach the single-cell tool.
        /// </summary>
        [EnumMember(Value = "updateCell")]
        UpdateCell,

        [EnumMember(Value = "updateCells")]
        UpdateCells,

        [EnumMember(Value = "selectRange")]
        SelectRange,

        [EnumMember(Value = "sortRange")]
        SortRange,

        [EnumMember(Value = "filterByCellValue")]
        FilterByCellValue,

        [EnumMember(Value = "clearAllFilters")]
        ClearAllFilters,

        [EnumMember(Value = "reapplyFilters")]
        ReapplyFilters,

        [EnumMember(Value = "clearFilter")]
        ClearFilter,

        [EnumMember(Value = "mergeCells")]
        MergeCells,

        [EnumMember(Value = "unmergeCells")]
        UnmergeCells,

        [EnumMember(Value = "setBorders")]
        SetBorders,

        [EnumMember(Value = "addHyperlink")]
        AddHyperlink,

        [EnumMember(Value = "removeHyperlink")]
        RemoveHyperlink,

        [EnumMember(Value = "setColumnWidth")]
        SetColumnWidth,

        [EnumMember(Value = "setRowHeight")]
        SetRowHeight,

        [EnumMember(Value = "insertSheet")]
        InsertSheet,

        [EnumMember(Value = "deleteSheet")]
        DeleteSheet,

        [EnumMember(Value = "setNumberFormat")]
        SetNumberFormat,

        /// <summary>
        /// Save has a one-word wire name, so save is its whole name, with no prefix.
        /// </summary>
        [EnumMember(Value = "save")]
        Save,

        [EnumMember(Value = "autofill")]
        Autofill,

        [EnumMember(Value = "calculate")]
        Calculate,

        [EnumMember(Value = "refresh")]
        Refresh,

        [EnumMember(Value = "undo")]
        Undo,

        [EnumMember(Value = "redo")]
        Redo,

        [EnumMember(Value = "clearRange")]
        ClearRange,

        [EnumMember(Value = "setCellFormat")]
        SetCellFormat,

        [EnumMember(Value = "replace")]
        Replace,

        [EnumMember(Value = "clearConditionalFormats")]
        ClearConditionalFormats,

        [EnumMember(Value = "removeDataValidation")]
        RemoveDataValidation,

        [EnumMember(Value = "addDefinedName")]
        AddDefinedName,

        [EnumMember(Value = "removeDefinedName")]
        RemoveDefinedName,

        [EnumMember(Value = "duplicateSheet")]
        DuplicateSheet,

        [EnumMember(Value = "moveSheet")]
        MoveSheet,

        [EnumMember(Value = "insertColumn")]
        InsertColumn,

        [EnumMember(Value = "insertRow")]
        InsertRow,

        [EnumMember(Value = "protectSheet")]
        ProtectSheet,

        [EnumMember(Value = "unprotectSheet")]
        UnprotectSheet,

        /// <summary>
        /// Find and FindAll, like UpdateCell and UpdateCells, differ only by a suffix, so the wire
        /// names find and findAll pick different tools.
        /// </summary>
        [EnumMember(Value = "find")]
        Find,

        [EnumMember(Value = "findAll")]
        FindAll,

        [EnumMember(Value = "addConditionalFormat")]
        AddConditionalFormat,

        [EnumMember(Value = "addDataValidation")]
        AddDataValidation,

        [EnumMember(Value = "insertChart")]
        InsertChart,

        [EnumMember(Value = "deleteChart")]
        DeleteChart,

        /// <summary>
        /// Members are numbered in declaration order. Adding a tool after this one leaves every
        /// earlier number unchanged, while inserting one in the middle shifts the numbers of all
        /// the members after it.
        /// </summary>
        [EnumMember(Value = "listCharts")]
        ListCharts,
    }
}
