using Syncfusion.Blazor.Spreadsheet.Internal;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// One adapter belongs to one SfSpreadsheet. The tool catalog and the schema arrays are static,
    /// so every adapter instance shares them. The effective-tool cache and the alias-map cache
    /// belong to each instance and are keyed by the settings object they were built from.
    /// </summary>
    internal class WebMcpAdapter
    {
        /// <summary>
        /// Chart type names advertised in the insertChart input schema. HandleInsertChart forwards
        /// chartType to ChartModel as a plain string, so this list is the only place these names
        /// appear in this class. Adding a type here changes only what clients are told they may
        /// send.
        /// </summary>
        private static readonly string[] SchemaEnumChartTypes = new[] { "Column", "StackedColumn", "100StackedColumn", "Bar", "StackedBar", "100StackedBar", "Line", "StackedLine", "100StackedLine", "LineWithMarkers", "StackedLineWithMarkers", "100StackedLineWithMarkers", "Area", "StackedArea", "100StackedArea", "Pie", "Doughnut", "Scatter" };

        /// <summary>
        /// Option words for clearRange. HandleClearRange trims the value, upper-cases it and maps
        /// each of these four words to a ClearOperationType member in a switch. A word added here
        /// also needs a matching arm there, or it is rejected with InvalidArgument.
        /// </summary>
        private static readonly string[] SchemaEnumClearOptions = new[] { "Contents", "Formats", "Hyperlinks", "All" };

        /// <summary>
        /// Insert positions for insertColumn. HandleInsertColumn parses the value into
        /// ColumnPosition ignoring case and defaults to Right when the argument is absent.
        /// </summary>
        private static readonly string[] SchemaEnumColumnInsertPositions = new[] { "Left", "Right" };

        /// <summary>
        /// Operator names for addDataValidation. HandleAddDataValidation parses the value with
        /// Enum.TryParse on ValidationOperator ignoring case and throws InvalidArgument when
        /// parsing fails, so every string here must name a member of that enum.
        /// </summary>
        private static readonly string[] SchemaEnumComparisonOperators = new[] { "Between", "NotBetween", "EqualTo", "NotEqualTo", "GreaterThan", "LessThan", "GreaterThanOrEqualTo", "LessThanOrEqualTo" };

        /// <summary>
        /// Rule types advertised by addConditionalFormat. HandleAddConditionalFormat keeps its own
        /// local array with the same nine names and checks it with an ordinal lookup, so the two
        /// lists must be edited together.
        /// </summary>
        private static readonly string[] SchemaEnumConditionalFormatTypes = new[] { "GreaterThan", "LessThan", "Between", "EqualTo", "ContainsText", "Duplicate", "Unique", "Top10Items", "Bottom10Items" };

        /// <summary>
        /// Validation type names for addDataValidation. The handler parses these into
        /// ValidationType ignoring case. A value that does not parse is not an error: the rule
        /// keeps its WholeNumber default.
        /// </summary>
        private static readonly string[] SchemaEnumDataValidationTypes = new[] { "Any", "WholeNumber", "Decimal", "Date", "Time", "TextLength", "List", "Custom" };

        /// <summary>
        /// Find direction names. HandleFind parses them into FindOption and uses Next when the
        /// argument is omitted.
        /// </summary>
        private static readonly string[] SchemaEnumFindOptions = new[] { "Next", "Previous" };

        /// <summary>
        /// Merge kinds for mergeCells. HandleMergeCells parses them into MergeType ignoring case
        /// and rejects anything else before any merge happens.
        /// </summary>
        private static readonly string[] SchemaEnumMergeTypes = new[] { "Cells", "Across", "Center" };

        /// <summary>
        /// Scope values that appear only in the output schemas of protectSheet and unprotectSheet.
        /// The handlers report 'workbook' when sheetName is absent or blank and 'sheet' otherwise.
        /// </summary>
        private static readonly string[] SchemaEnumProtectionScopes = new[] { "workbook", "sheet" };

        /// <summary>
        /// Row insert positions for insertRow. HandleInsertRow parses them into RowPosition and
        /// defaults to Above.
        /// </summary>
        private static readonly string[] SchemaEnumRowColumnPositions = new[] { "Above", "Below" };

        /// <summary>
        /// Search orders for find. HandleFind parses them into SearchDirection and uses ByRows when
        /// the argument is omitted.
        /// </summary>
        private static readonly string[] SchemaEnumSearchDirections = new[] { "ByRows", "ByColumns" };

        /// <summary>
        /// Search scopes shared by find, findAll and replace. Each handler defaults to CurrentSheet
        /// and parses the value into SearchScope ignoring case.
        /// </summary>
        private static readonly string[] SchemaEnumSearchScopes = new[] { "CurrentSheet", "EntireWorkbook" };

        /// <summary>
        /// Sort directions are written in lower case for the schema. HandleSortRange parses them
        /// into SortDirection ignoring case, so capitalised input is accepted too.
        /// </summary>
        private static readonly string[] SchemaEnumSortDirections = new[] { "ascending", "descending" };

        /// <summary>
        /// The SchemaRequired* arrays supply the 'required' lists for input and output schemas, and
        /// tools share them. For example, SchemaRequiredSuccessMessage is referenced by the output
        /// schema of most write tools, and SchemaRequiredCellAddressValue by both updateCell and
        /// each updateCells item, so editing one array changes every schema that points at it.
        /// </summary>
        private static readonly string[] SchemaRequiredActiveCellSelectedRangeSheetName = new[] { "activeCell", "selectedRange", "sheetName" };

        private static readonly string[] SchemaRequiredBorderTypeLineStyleBorderColor = new[] { "borderType", "lineStyle", "borderColor" };

        private static readonly string[] SchemaRequiredCellAddress = new[] { "cellAddress" };

        private static readonly string[] SchemaRequiredCellAddressUri = new[] { "cellAddress", "uri" };

        private static readonly string[] SchemaRequiredCellAddressValue = new[] { "cellAddress", "value" };

        private static readonly string[] SchemaRequiredCellRange = new[] { "cellRange" };

        private static readonly string[] SchemaRequiredCellRangeDirection = new[] { "cellRange", "direction" };

        private static readonly string[] SchemaRequiredCellRangeMergeType = new[] { "cellRange", "mergeType" };

        private static readonly string[] SchemaRequiredChartId = new[] { "chartId" };

        private static readonly string[] SchemaRequiredColumnIndex = new[] { "columnIndex" };

        private static readonly string[] SchemaRequiredColumnIndexWidth = new[] { "columnIndex", "width" };

        private static readonly string[] SchemaRequiredField = new[] { "field" };

        private static readonly string[] SchemaRequiredFillRange = new[] { "fillRange" };

        private static readonly string[] SchemaRequiredFormatCode = new[] { "formatCode" };

        private static readonly string[] SchemaRequiredIdChartTypeRange = new[] { "id", "chartType", "range" };

        private static readonly string[] SchemaRequiredIdTypeRange = new[] { "id", "type", "range" };

        private static readonly string[] SchemaRequiredName = new[] { "name" };

        private static readonly string[] SchemaRequiredNameIndexIsVisibleRowCountColumnCount = new[] { "name", "index", "isVisible", "rowCount", "columnCount" };

        private static readonly string[] SchemaRequiredNameRange = new[] { "name", "range" };

        private static readonly string[] SchemaRequiredOptions = new[] { "options" };

        private static readonly string[] SchemaRequiredRangeSheetNameRowsColumnsValues = new[] { "range", "sheetName", "rows", "columns", "values" };

        private static readonly string[] SchemaRequiredRowIndex = new[] { "rowIndex" };

        private static readonly string[] SchemaRequiredRowIndexHeight = new[] { "rowIndex", "height" };

        private static readonly string[] SchemaRequiredRuleTypeRange = new[] { "ruleType", "range" };

        private static readonly string[] SchemaRequiredSaveType = new[] { "saveType" };

        private static readonly string[] SchemaRequiredSearchText = new[] { "searchText" };

        private static readonly string[] SchemaRequiredSearchTextReplacementText = new[] { "searchText", "replacementText" };

        /// <summary>
        /// Required keys for the getWorkbookInfo output. HandleGetWorkbookInfo returns all four
        /// keys, including when no workbook is loaded.
        /// </summary>
        private static readonly string[] SchemaRequiredSheetCountActiveSheetIndexUsedRangeIsPasswordProtected = new[] { "sheetCount", "activeSheetIndex", "usedRange", "isPasswordProtected" };

        private static readonly string[] SchemaRequiredStyle = new[] { "style" };

        /// <summary>
        /// Required keys for the findAll output. HandleFindAll always returns all four, using an
        /// empty array and a count of 0 when nothing matches.
        /// </summary>
        private static readonly string[] SchemaRequiredSuccessCountAddressesMessage = new[] { "success", "count", "addresses", "message" };

        private static readonly string[] SchemaRequiredSuccessCountCharts = new[] { "success", "count", "charts" };

        private static readonly string[] SchemaRequiredSuccessMessage = new[] { "success", "message" };

        private static readonly string[] SchemaRequiredUpdates = new[] { "updates" };

        /// <summary>
        /// Required keys for the getCellValue output. The formula key is deliberately absent, yet
        /// the handler always returns it, as an empty string when the cell has no formula.
        /// </summary>
        private static readonly string[] SchemaRequiredValueDisplayTextAddressSheetName = new[] { "value", "displayText", "address", "sheetName" };

        /// <summary>
        /// The shared catalog that InitializeTools fills from the static constructor. FindTool,
        /// GetTools, ResolveEffectiveTools and ApplyDefaultEnabledFilter all read this one list.
        /// Its order is the order in which tools are advertised, with custom tools placed after it.
        /// </summary>
        private static List<ISpreadsheetWebMcpTool> webMcpTools = new List<ISpreadsheetWebMcpTool>();

        /// <summary>
        /// The spreadsheet whose API every handler calls. GetEventAggregator and
        /// InvokeBeforeExecuteAsync treat a null parent as having no host hooks; the handlers and
        /// RegisterWebMcpToolsAsync assume it is set.
        /// </summary>
        private readonly SfSpreadsheet _parent;

        private static string SerializeSchema(object schema)
        {
            // Accept JSON strings as they are and serialize typed schema objects
            // (anonymous types, dictionaries, etc.) to JSON via System.Text.Json.
            return schema is string s ? s : JsonSerializer.Serialize(schema);
        }

        /// <summary>
        /// Appends every built-in tool in a fixed order: read tools first, then write tools. Each
        /// name must equal an arm in DispatchBuiltIn to run. To map to a command for the
        /// OnWebMcpExecute event, it must also equal an EnumMember value on
        /// SpreadsheetWebMcpToolCommand. Two annotations are read elsewhere. A readOnlyHint of true
        /// lets ExecuteHandlerCore skip the confirmation dialog, and a defaultEnabled of false
        /// keeps a tool out of the default list until the host enables it.
        /// </summary>
        private static void InitializeTools()
        {
            // READ TOOLS
            webMcpTools.Add(new WebMcpTool(
                name: "getActiveSheet",
                description: "Get the active worksheet's name, index, visibility, and dimensions.")
            {
                InputSchema = SerializeSchema(new { type = "object", properties = new { }, required = System.Array.Empty<string>() }),
                OutputSchema = new { type = "object", properties = new { name = new { type = "string" }, index = new { type = "integer" }, isVisible = new { type = "boolean" }, rowCount = new { type = "integer" }, columnCount = new { type = "integer" } }, required = SchemaRequiredNameIndexIsVisibleRowCountColumnCount },
                Annotations = new Dictionary<string, object> { ["readOnlyHint"] = true }
            });

            // HandleGetSelection reads ActiveCell and SelectedRange from the sheet model returned
            // by GetActiveSheet. Each of the three output fields falls back to an empty string,
            // and an empty result is returned when there is no active sheet.
            webMcpTools.Add(new WebMcpTool(
                name: "getSelection",
                description: "Get the current cell selection: active cell address and selected range.")
            {
                InputSchema = SerializeSchema(new { type = "object", properties = new { }, required = System.Array.Empty<string>() }),
                OutputSchema = new { type = "object", properties = new { activeCell = new { type = "string" }, selectedRange = new { type = "string" }, sheetName = new { type = "string" } }, required = SchemaRequiredActiveCellSelectedRangeSheetName },
                Annotations = new Dictionary<string, object> { ["readOnlyHint"] = true }
            });

            // Here sheetName only chooses the worksheet, through ResolveWorksheet; it is not
            // prefixed to the address as updateCell does. A name that matches no sheet falls back
            // to the active sheet instead of failing.
            webMcpTools.Add(new WebMcpTool(
                name: "getCellValue",
                description: "Read a single cell's raw value, formula, and display text.")
            {
                InputSchema = SerializeSchema(new
                {
                    type = "object",
                    properties = new
                    {
                        cellAddress = new { type = "string", description = "Cell address (e.g. 'A1' or 'Sheet1!B2')." },
                        sheetName = new { type = "string", description = "Optional sheet name. Defaults to the active sheet." }
                    },
                    required = SchemaRequiredCellAddress
                }),
                OutputSchema = new { type = "object", properties = new { value = new { type = "string" }, formula = new { type = "string" }, displayText = new { type = "string" }, address = new { type = "string" }, sheetName = new { type = "string" } }, required = SchemaRequiredValueDisplayTextAddressSheetName },
                Annotations = new Dictionary<string, object> { ["readOnlyHint"] = true }
            });

            // The usedRange in this output is not A1 text. HandleGetWorkbookInfo formats it as
            // numbers in the form first row:first column-last row:last column.
            webMcpTools.Add(new WebMcpTool(
                name: "getWorkbookInfo",
                description: "Aggregate workbook metadata: sheet count, active sheet index, used range, and protection state.")
            {
                InputSchema = SerializeSchema(new { type = "object", properties = new { }, required = System.Array.Empty<string>() }),
                OutputSchema = new { type = "object", properties = new { sheetCount = new { type = "integer" }, activeSheetIndex = new { type = "integer" }, usedRange = new { type = "string" }, isPasswordProtected = new { type = "boolean" } }, required = SchemaRequiredSheetCountActiveSheetIndexUsedRangeIsPasswordProtected },
                Annotations = new Dictionary<string, object> { ["readOnlyHint"] = true }
            });

            // This is the only catalog entry with defaultEnabled false. ResolveEffectiveTools
            // leaves it out of the default list, and ExecuteHandlerCore answers UnknownTool for
            // it, until the host enables its command in WebMcpSettings.
            webMcpTools.Add(new WebMcpTool(
                name: "getRangeData",
                description: "Read a bounded 2D array of cell values for a range. Disabled by default; opt in via SpreadsheetWebMcpTool Enabled=\"true\".")
            {
                InputSchema = SerializeSchema(new
                {
                    type = "object",
                    properties = new
                    {
                        cellRange = new { type = "string", description = "Range in A1 notation, e.g. 'A1:C10'." },
                        maxRows = new { type = "integer", description = "Maximum rows to return. Defaults to 100." },
                        sheetName = new { type = "string", description = "Optional sheet name. Defaults to the active sheet." }
                    },
                    required = SchemaRequiredCellRange
                }),
                OutputSchema = new { type = "object", properties = new { range = new { type = "string" }, sheetName = new { type = "string" }, rows = new { type = "integer" }, columns = new { type = "integer" }, values = new { type = "array", items = new { type = "array", items = new { type = "string" } } } }, required = SchemaRequiredRangeSheetNameRowsColumnsValues },
                Annotations = new Dictionary<string, object> { ["readOnlyHint"] = true, ["defaultEnabled"] = false }
            });

            // WRITE TOOLS
            webMcpTools.Add(new WebMcpTool(
                name: "updateCell",
                description: "Write a value to a single cell. Modifies workbook state.")
            {
                InputSchema = SerializeSchema(new
                {
                    type = "object",
                    properties = new
                    {
                        cellAddress = new { type = "string", description = "Cell address. A bare address like 'A1' is resolved against the active sheet; a sheet-qualified address like 'Sheet1!B2' targets that sheet explicitly." },
                        value = new { type = "string", description = "Value to write into the cell." },
                        sheetName = new { type = "string", description = "Optional sheet name. If supplied, prepended to a bare cellAddress as 'SheetName!cellAddress'." }
                    },
                    required = SchemaRequiredCellAddressValue
                }),
                OutputSchema = new { type = "object", properties = new { success = new { type = "boolean" }, message = new { type = "string" } }, required = SchemaRequiredSuccessMessage },
                Annotations = new Dictionary<string, object> { ["readOnlyHint"] = false, ["requiresConfirmation"] = true }
            });

            // ReadUpdateItems reads the items. It skips entries that are not objects and entries
            // with a blank cellAddress, and it passes each value on as the received object rather
            // than converting it to a string.
            webMcpTools.Add(new WebMcpTool(
                name: "updateCells",
                description: "Update multiple cells. Provide a list of {cellAddress, value} items.")
            {
                InputSchema = SerializeSchema(new
                {
                    type = "object",
                    properties = new
                    {
                        updates = new
                        {
                            type = "array",
                            description = "List of {cellAddress, value} pairs. Each cellAddress may be bare (e.g. 'A1') or sheet-qualified (e.g. 'Sheet1!A1'); bare addresses are resolved against the active sheet.",
                            items = new
                            {
                                type = "object",
                                properties = new
                                {
                                    cellAddress = new { type = "string", description = "Cell address (bare or sheet-qualified)." },
                                    value = new { type = "string" }
                                },
                                required = SchemaRequiredCellAddressValue
                            }
                        }
                    },
                    required = SchemaRequiredUpdates
                }),
                OutputSchema = new { type = "object", properties = new { success = new { type = "boolean" }, message = new { type = "string" } }, required = SchemaRequiredSuccessMessage },
                Annotations = new Dictionary<string, object> { ["readOnlyHint"] = false, ["requiresConfirmation"] = true }
            });

            // HandleSelectRange passes cellAddress straight to SelectRangeAsync without adding a
            // sheet prefix.
            webMcpTools.Add(new WebMcpTool(
                name: "selectRange",
                description: "Programmatically select a cell or range on the active sheet.")
            {
                InputSchema = SerializeSchema(new
                {
                    type = "object",
                    properties = new
                    {
                        cellAddress = new { type = "string", description = "Cell or range address." },
                        sheetName = new { type = "string" }
                    },
                    required = SchemaRequiredCellAddress
                }),
                OutputSchema = new { type = "object", properties = new { success = new { type = "boolean" }, message = new { type = "string" } }, required = SchemaRequiredSuccessMessage },
                Annotations = new Dictionary<string, object> { ["readOnlyHint"] = false, ["requiresConfirmation"] = true }
            });

            // direction is checked twice: the client sees the schema enum, and HandleSortRange
            // parses the value into SortDirection ignoring case. The handler's success message
            // repeats the caller's own spelling.
            webMcpTools.Add(new WebMcpTool(
                name: "sortRange",
                description: "Sort a range ascending or descending.")
            {
                InputSchema = SerializeSchema(new
                {
                    type = "object",
                    properties = new
                    {
                        cellRange = new { type = "string", description = "Range to sort, e.g. 'A1:D10'." },
                        direction = new { type = "string", @enum = SchemaEnumSortDirections }
                    },
                    required = SchemaRequiredCellRangeDirection
                }),
                OutputSchema = new { type = "object", properties = new { success = new { type = "boolean" }, message = new { type = "string" } }, required = SchemaRequiredSuccessMessage },
                Annotations = new Dictionary<string, object> { ["readOnlyHint"] = false, ["requiresConfirmation"] = true }
            });

            // When cellValue is empty, the handler reads the header cell from the active worksheet
            // after dropping any 'Sheet!' prefix, and uses the cell's display text as the filter
            // value. If that cell is empty too, the call fails with InvalidArgument.
            webMcpTools.Add(new WebMcpTool(
                name: "filterByCellValue",
                description: "Apply an auto-filter that shows only rows whose column matches the supplied value. Always operates on the active worksheet.")
            {
                InputSchema = SerializeSchema(new
                {
                    type = "object",
                    properties = new
                    {
                        cellAddress = new { type = "string", description = "Column header cell, e.g. 'A1' or 'Sheet1!A1'. Filtering always runs on the active worksheet; a sheet-qualified address is accepted but its 'Sheet!' prefix is ignored. The cell MUST already contain the value to filter on (or the same value must be supplied in 'cellValue')." },
                        cellValue  = new { type = "string", description = "Value to filter by. If omitted or empty, the cell's current display text is used as the filter criterion." }
                    },
                    required = SchemaRequiredCellAddress
                }),
                OutputSchema = new { type = "object", properties = new { success = new { type = "boolean" }, message = new { type = "string" } }, required = SchemaRequiredSuccessMessage },
                Annotations = new Dictionary<string, object> { ["readOnlyHint"] = false, ["requiresConfirmation"] = true }
            });

            // HandleClearAllFilters takes no arguments and makes a single ClearAllFiltersAsync
            // call.
            webMcpTools.Add(new WebMcpTool(
                name: "clearAllFilters",
                description: "Remove all auto-filters on the active sheet.")
            {
                InputSchema = SerializeSchema(new { type = "object", properties = new { }, required = System.Array.Empty<string>() }),
                OutputSchema = new { type = "object", properties = new { success = new { type = "boolean" }, message = new { type = "string" } }, required = SchemaRequiredSuccessMessage },
                Annotations = new Dictionary<string, object> { ["readOnlyHint"] = false, ["requiresConfirmation"] = true }
            });

            // HandleReapplyFilters takes no arguments and makes a single ReapplyFiltersAsync call.
            webMcpTools.Add(new WebMcpTool(
                name: "reapplyFilters",
                description: "Re-apply the current auto-filter state to refresh the visible rows.")
            {
                InputSchema = SerializeSchema(new { type = "object", properties = new { }, required = System.Array.Empty<string>() }),
                OutputSchema = new { type = "object", properties = new { success = new { type = "boolean" }, message = new { type = "string" } }, required = SchemaRequiredSuccessMessage },
                Annotations = new Dictionary<string, object> { ["readOnlyHint"] = false, ["requiresConfirmation"] = true }
            });

            // field may be a number or column letters. HandleClearFilter first tries an invariant
            // integer parse and only asks SpreadsheetUtils.GetColumnIndex when that parse fails.
            webMcpTools.Add(new WebMcpTool(
                name: "clearFilter",
                description: "Clear the auto-filter for a specific field/column.")
            {
                InputSchema = SerializeSchema(new
                {
                    type = "object",
                    properties = new
                    {
                        field = new { type = "string", description = "Column letter or header to clear, e.g. 'B'." }
                    },
                    required = SchemaRequiredField
                }),
                OutputSchema = new { type = "object", properties = new { success = new { type = "boolean" }, message = new { type = "string" } }, required = SchemaRequiredSuccessMessage },
                Annotations = new Dictionary<string, object> { ["readOnlyHint"] = false, ["requiresConfirmation"] = true }
            });

            // The merge type is validated into MergeType before MergeAsync is called, so an
            // invalid type changes nothing.
            webMcpTools.Add(new WebMcpTool(
                name: "mergeCells",
                description: "Merge cells in the supplied range with the chosen merge type.")
            {
                InputSchema = SerializeSchema(new
                {
                    type = "object",
                    properties = new
                    {
                        cellRange = new { type = "string", description = "Range to merge, e.g. 'A1:C3'." },
                        mergeType = new { type = "string", @enum = SchemaEnumMergeTypes }
                    },
                    required = SchemaRequiredCellRangeMergeType
                }),
                OutputSchema = new { type = "object", properties = new { success = new { type = "boolean" }, message = new { type = "string" } }, required = SchemaRequiredSuccessMessage },
                Annotations = new Dictionary<string, object> { ["readOnlyHint"] = false, ["requiresConfirmation"] = true }
            });

            // HandleUnmergeCells forwards cellRange as given to UnmergeAsync.
            webMcpTools.Add(new WebMcpTool(
                name: "unmergeCells",
                description: "Unmerge a previously merged range.")
            {
                InputSchema = SerializeSchema(new
                {
                    type = "object",
                    properties = new { cellRange = new { type = "string" } },
                    required = SchemaRequiredCellRange
                }),
                OutputSchema = new { type = "object", properties = new { success = new { type = "boolean" }, message = new { type = "string" } }, required = SchemaRequiredSuccessMessage },
                Annotations = new Dictionary<string, object> { ["readOnlyHint"] = false, ["requiresConfirmation"] = true }
            });

            // borderType and lineStyle are free strings in the schema. The handler requires them
            // to parse into BorderType and ExcelLineStyle, ignoring case, and forwards borderColor
            // unchecked.
            webMcpTools.Add(new WebMcpTool(
                name: "setBorders",
                description: "Apply borders to a range with a specific line style and color.")
            {
                InputSchema = SerializeSchema(new
                {
                    type = "object",
                    properties = new
                    {
                        borderType = new { type = "string", description = "Border type (e.g. 'OutsideBorders', 'AllBorders', 'TopBorder')." },
                        lineStyle = new { type = "string", description = "ExcelLineStyle (e.g. 'Thin', 'Medium', 'Dashed')." },
                        borderColor = new { type = "string", description = "Color in hex or CSS format, e.g. '#000000'." },
                        cellRange = new { type = "string", description = "Optional range; defaults to current selection." }
                    },
                    required = SchemaRequiredBorderTypeLineStyleBorderColor
                }),
                OutputSchema = new { type = "object", properties = new { success = new { type = "boolean" }, message = new { type = "string" } }, required = SchemaRequiredSuccessMessage },
                Annotations = new Dictionary<string, object> { ["readOnlyHint"] = false, ["requiresConfirmation"] = true }
            });

            // displayText is optional and reaches AddHyperlinkAsync as null when it is omitted.
            // uri is required and passed through as given.
            webMcpTools.Add(new WebMcpTool(
                name: "addHyperlink",
                description: "Add a hyperlink to a cell or range.")
            {
                InputSchema = SerializeSchema(new
                {
                    type = "object",
                    properties = new
                    {
                        cellAddress = new { type = "string" },
                        uri = new { type = "string", description = "Target URL or cell reference." },
                        displayText = new { type = "string", description = "Optional text to display in the cell." }
                    },
                    required = SchemaRequiredCellAddressUri
                }),
                OutputSchema = new { type = "object", properties = new { success = new { type = "boolean" }, message = new { type = "string" } }, required = SchemaRequiredSuccessMessage },
                Annotations = new Dictionary<string, object> { ["readOnlyHint"] = false, ["requiresConfirmation"] = true }
            });

            // HandleRemoveHyperlink reads only cellAddress and passes it to RemoveHyperlinkAsync.
            webMcpTools.Add(new WebMcpTool(
                name: "removeHyperlink",
                description: "Remove a hyperlink from a cell or range.")
            {
                InputSchema = SerializeSchema(new
                {
                    type = "object",
                    properties = new { cellAddress = new { type = "string" }, sheetName = new { type = "string" } },
                    required = SchemaRequiredCellAddress
                }),
                OutputSchema = new { type = "object", properties = new { success = new { type = "boolean" }, message = new { type = "string" } }, required = SchemaRequiredSuccessMessage },
                Annotations = new Dictionary<string, object> { ["readOnlyHint"] = false, ["requiresConfirmation"] = true }
            });

            // HandleSetColumnWidth forwards columnIndex as given. Width may arrive as a number or
            // a numeric string, which ReadDouble converts.
            webMcpTools.Add(new WebMcpTool(
                name: "setColumnWidth",
                description: "Set the width of a single column (1-based index).")
            {
                InputSchema = SerializeSchema(new
                {
                    type = "object",
                    properties = new { columnIndex = new { type = "integer", description = "1-based column index." }, width = new { type = "number", description = "Width in pixels." }, sheetName = new { type = "string" } },
                    required = SchemaRequiredColumnIndexWidth
                }),
                OutputSchema = new { type = "object", properties = new { success = new { type = "boolean" }, message = new { type = "string" } }, required = SchemaRequiredSuccessMessage },
                Annotations = new Dictionary<string, object> { ["readOnlyHint"] = false, ["requiresConfirmation"] = true }
            });

            // Works like setColumnWidth: rowIndex is forwarded as given, and height is read by
            // ReadDouble.
            webMcpTools.Add(new WebMcpTool(
                name: "setRowHeight",
                description: "Set the height of a single row (1-based index).")
            {
                InputSchema = SerializeSchema(new
                {
                    type = "object",
                    properties = new { rowIndex = new { type = "integer", description = "1-based row index." }, height = new { type = "number", description = "Height in pixels." }, sheetName = new { type = "string" } },
                    required = SchemaRequiredRowIndexHeight
                }),
                OutputSchema = new { type = "object", properties = new { success = new { type = "boolean" }, message = new { type = "string" } }, required = SchemaRequiredSuccessMessage },
                Annotations = new Dictionary<string, object> { ["readOnlyHint"] = false, ["requiresConfirmation"] = true }
            });

            // No property is required. With a non-blank name, the handler insists that count is 1
            // and calls InsertNamedWorksheetAsync. Without a name, it inserts count unnamed sheets
            // through InsertSheetAsync(index, count).
            webMcpTools.Add(new WebMcpTool(
                name: "insertSheet",
                description: "Create new worksheets. Supply name to create one new worksheet with that name (at the end unless index is supplied). This tool never renames existing worksheets. If asked to rename an existing sheet, explain that renaming is unsupported and do not call this tool.")
            {
                InputSchema = SerializeSchema(new
                {
                    type = "object",
                    properties = new
                    {
                        name = new { type = "string", description = "Optional name for one new worksheet. This creates a worksheet; it does not rename an existing one. When supplied, count must be omitted or 1." },
                        index = new { type = "integer", description = "Optional zero-based insertion index. Defaults to the end, including when name is supplied." },
                        count = new { type = "integer", description = "Number of unnamed worksheets to insert. Defaults to 1; use only when name is omitted." }
                    }
                }),
                OutputSchema = new { type = "object", properties = new { success = new { type = "boolean" }, message = new { type = "string" } }, required = SchemaRequiredSuccessMessage },
                Annotations = new Dictionary<string, object> { ["readOnlyHint"] = false, ["requiresConfirmation"] = true }
            });

            // sheetIndex takes precedence when both properties are given. Only when it is absent
            // or null does the handler require sheetName.
            webMcpTools.Add(new WebMcpTool(
                name: "deleteSheet",
                description: "Delete a worksheet by name or by 1-based index.")
            {
                InputSchema = SerializeSchema(new
                {
                    type = "object",
                    properties = new
                    {
                        sheetName = new { type = "string" },
                        sheetIndex = new { type = "integer" }
                    }
                }),
                OutputSchema = new { type = "object", properties = new { success = new { type = "boolean" }, message = new { type = "string" } }, required = SchemaRequiredSuccessMessage },
                Annotations = new Dictionary<string, object> { ["readOnlyHint"] = false, ["requiresConfirmation"] = true }
            });

            // formatCode is passed verbatim to NumberFormatAsync. An omitted cellRange reaches
            // that call as null.
            webMcpTools.Add(new WebMcpTool(
                name: "setNumberFormat",
                description: "Apply a number format code to a range (e.g. '0.00%', 'm/d/yyyy').")
            {
                InputSchema = SerializeSchema(new
                {
                    type = "object",
                    properties = new
                    {
                        formatCode = new { type = "string" },
                        cellRange = new { type = "string", description = "Optional range; defaults to current selection." }
                    },
                    required = SchemaRequiredFormatCode
                }),
                OutputSchema = new { type = "object", properties = new { success = new { type = "boolean" }, message = new { type = "string" } }, required = SchemaRequiredSuccessMessage },
                Annotations = new Dictionary<string, object> { ["readOnlyHint"] = false, ["requiresConfirmation"] = true }
            });

            // saveType is parsed into SaveType ignoring case, and a blank or missing fileName
            // becomes 'Spreadsheet'.
            webMcpTools.Add(new WebMcpTool(
                name: "save",
                description: "Save the workbook to a file. saveType accepts 'Xlsx', 'Pdf', 'Csv', 'Xls'.")
            {
                InputSchema = SerializeSchema(new
                {
                    type = "object",
                    properties = new
                    {
                        saveType = new { type = "string" },
                        fileName = new { type = "string", description = "Optional file name override." }
                    },
                    required = SchemaRequiredSaveType
                }),
                OutputSchema = new { type = "object", properties = new { success = new { type = "boolean" }, message = new { type = "string" } }, required = SchemaRequiredSuccessMessage },
                Annotations = new Dictionary<string, object> { ["readOnlyHint"] = false, ["requiresConfirmation"] = true }
            });

            // A missing dataRange is passed on as null to AutofillAsync.
            webMcpTools.Add(new WebMcpTool(
                name: "autofill",
                description: "Auto-fill a fillRange from a dataRange. If dataRange is omitted, the active cell is used.")
            {
                InputSchema = SerializeSchema(new
                {
                    type = "object",
                    properties = new { fillRange = new { type = "string" }, dataRange = new { type = "string" } },
                    required = SchemaRequiredFillRange
                }),
                OutputSchema = new { type = "object", properties = new { success = new { type = "boolean" }, message = new { type = "string" } }, required = SchemaRequiredSuccessMessage },
                Annotations = new Dictionary<string, object> { ["readOnlyHint"] = false, ["requiresConfirmation"] = true }
            });

            // HandleCalculate takes no arguments and makes a single CalculateAsync call.
            webMcpTools.Add(new WebMcpTool(
                name: "calculate",
                description: "Recalculate all formulas in the active workbook.")
            {
                InputSchema = SerializeSchema(new { type = "object", properties = new { }, required = System.Array.Empty<string>() }),
                OutputSchema = new { type = "object", properties = new { success = new { type = "boolean" }, message = new { type = "string" } }, required = SchemaRequiredSuccessMessage },
                Annotations = new Dictionary<string, object> { ["readOnlyHint"] = false, ["requiresConfirmation"] = true }
            });

            // HandleRefresh takes no arguments and makes a single RefreshAsync call.
            webMcpTools.Add(new WebMcpTool(
                name: "refresh",
                description: "Refresh the spreadsheet view (re-render cells).")
            {
                InputSchema = SerializeSchema(new { type = "object", properties = new { }, required = System.Array.Empty<string>() }),
                OutputSchema = new { type = "object", properties = new { success = new { type = "boolean" }, message = new { type = "string" } }, required = SchemaRequiredSuccessMessage },
                Annotations = new Dictionary<string, object> { ["readOnlyHint"] = false, ["requiresConfirmation"] = true }
            });

            // The undone flag is not a return value of Undo. HandleUndo compares the size of the
            // undo stack before and after the call.
            webMcpTools.Add(new WebMcpTool(
                name: "undo",
                description: "Undo the most recent user or programmatic change to the spreadsheet via the internal history stack. This restores the prior state of cell values, formats, formulas, and structural edits in a single operation. Use this tool whenever the user says 'undo'. Do NOT emulate undo by re-applying the inverse of the previous tool (e.g. toggling bold off) — the agent does not know the prior state, and this loses cell values, formulas, and other non-format changes. If the undo stack is empty the call is a no-op and the response reports 'Nothing to undo'.")
            {
                InputSchema = SerializeSchema(new { type = "object", properties = new { }, required = System.Array.Empty<string>() }),
                OutputSchema = new { type = "object", properties = new { success = new { type = "boolean" }, undone = new { type = "boolean" }, message = new { type = "string" } }, required = SchemaRequiredSuccessMessage },
                Annotations = new Dictionary<string, object> { ["readOnlyHint"] = false, ["requiresConfirmation"] = true }
            });

            // The redone flag is found the same way as undone, by comparing the redo stack's size
            // before and after Redo.
            webMcpTools.Add(new WebMcpTool(
                name: "redo",
                description: "Redo the most recently undone action via the internal history stack. Use this tool whenever the user says 'redo'. If the redo stack is empty the call is a no-op and the response reports 'Nothing to redo'.")
            {
                InputSchema = SerializeSchema(new { type = "object", properties = new { }, required = System.Array.Empty<string>() }),
                OutputSchema = new { type = "object", properties = new { success = new { type = "boolean" }, redone = new { type = "boolean" }, message = new { type = "string" } }, required = SchemaRequiredSuccessMessage },
                Annotations = new Dictionary<string, object> { ["readOnlyHint"] = false, ["requiresConfirmation"] = true }
            });

            // HandleClearRange trims and upper-cases options before matching, so ' formats ' is
            // accepted. An empty range is forwarded as null.
            webMcpTools.Add(new WebMcpTool(
                name: "clearRange",
                description: "Clear cell contents, formats, hyperlinks, or all.")
            {
                InputSchema = SerializeSchema(new
                {
                    type = "object",
                    properties = new
                    {
                        options = new { type = "string", @enum = SchemaEnumClearOptions, description = "Type of clearing to perform." },
                        range = new { type = "string", description = "A1 range. Empty uses the current selection." }
                    },
                    required = SchemaRequiredOptions
                }),
                OutputSchema = new { type = "object", properties = new { success = new { type = "boolean" }, message = new { type = "string" } }, required = SchemaRequiredSuccessMessage },
                Annotations = new Dictionary<string, object> { ["readOnlyHint"] = false, ["requiresConfirmation"] = true }
            });

            // The style object is read key by key. Values that are not strings, or enum names that
            // do not parse, are dropped without an error instead of being rejected.
            webMcpTools.Add(new WebMcpTool(
                name: "setCellFormat",
                description: "Apply a built-in cell style (background color, font, alignment) to a range.")
            {
                InputSchema = SerializeSchema(new
                {
                    type = "object",
                    properties = new
                    {
                        style = new { type = "object", description = "CellFormat POCO. Any subset of { backgroundColor, color, fontSize, fontStyle, fontWeight, textAlign, fontFamily } may be supplied.", additionalProperties = true },
                        cellRange = new { type = "string", description = "A1 range. Empty uses the current selection." }
                    },
                    required = SchemaRequiredStyle
                }),
                OutputSchema = new { type = "object", properties = new { success = new { type = "boolean" }, message = new { type = "string" } }, required = SchemaRequiredSuccessMessage },
                Annotations = new Dictionary<string, object> { ["readOnlyHint"] = false, ["requiresConfirmation"] = true }
            });

            // replaceAll, matchCase and matchEntireCell default to false, and searchScope defaults
            // to CurrentSheet. The success payload never includes replacementsMade, even though
            // the output schema lists it.
            webMcpTools.Add(new WebMcpTool(
                name: "replace",
                description: "Substitute values across a sheet or workbook.")
            {
                InputSchema = SerializeSchema(new
                {
                    type = "object",
                    properties = new
                    {
                        searchText = new { type = "string", description = "Text to find." },
                        replacementText = new { type = "string", description = "Text to substitute." },
                        searchScope = new { type = "string", @enum = SchemaEnumSearchScopes },
                        matchCase = new { type = "boolean" },
                        matchEntireCell = new { type = "boolean" },
                        replaceAll = new { type = "boolean" }
                    },
                    required = SchemaRequiredSearchTextReplacementText
                }),
                OutputSchema = new { type = "object", properties = new { success = new { type = "boolean" }, replacementsMade = new { type = "integer" }, message = new { type = "string" } }, required = SchemaRequiredSuccessMessage },
                Annotations = new Dictionary<string, object> { ["readOnlyHint"] = false, ["requiresConfirmation"] = true }
            });

            // An absent range is forwarded as null, and the success message then names 'active
            // sheet'.
            webMcpTools.Add(new WebMcpTool(
                name: "clearConditionalFormats",
                description: "Remove all conditional formatting rules in a range.")
            {
                InputSchema = SerializeSchema(new
                {
                    type = "object",
                    properties = new
                    {
                        range = new { type = "string", description = "A1 range. Empty means the active sheet." }
                    },
                    required = System.Array.Empty<string>()
                }),
                OutputSchema = new { type = "object", properties = new { success = new { type = "boolean" }, message = new { type = "string" } }, required = SchemaRequiredSuccessMessage },
                Annotations = new Dictionary<string, object> { ["readOnlyHint"] = false, ["requiresConfirmation"] = true }
            });

            // Works like clearConditionalFormats: an absent range goes to
            // RemoveDataValidationAsync as null.
            webMcpTools.Add(new WebMcpTool(
                name: "removeDataValidation",
                description: "Remove data validation rules from a range.")
            {
                InputSchema = SerializeSchema(new
                {
                    type = "object",
                    properties = new
                    {
                        range = new { type = "string", description = "A1 range. Empty means the active sheet." }
                    },
                    required = System.Array.Empty<string>()
                }),
                OutputSchema = new { type = "object", properties = new { success = new { type = "boolean" }, message = new { type = "string" } }, required = SchemaRequiredSuccessMessage },
                Annotations = new Dictionary<string, object> { ["readOnlyHint"] = false, ["requiresConfirmation"] = true }
            });

            // name and range are required by the handler as well as by the schema; scope is an
            // optional free string passed verbatim.
            webMcpTools.Add(new WebMcpTool(
                name: "addDefinedName",
                description: "Create a named range that can be referenced from formulas.")
            {
                InputSchema = SerializeSchema(new
                {
                    type = "object",
                    properties = new
                    {
                        name = new { type = "string", description = "Name (no spaces; Excel naming rules)." },
                        range = new { type = "string", description = "A1 range, optionally sheet-qualified (e.g. 'Sheet1!A1:B5')." },
                        scope = new { type = "string", description = "Optional scope: workbook-level or sheet-level." }
                    },
                    required = SchemaRequiredNameRange
                }),
                OutputSchema = new { type = "object", properties = new { success = new { type = "boolean" }, message = new { type = "string" } }, required = SchemaRequiredSuccessMessage },
                Annotations = new Dictionary<string, object> { ["readOnlyHint"] = false, ["requiresConfirmation"] = true }
            });

            // HandleRemoveDefinedName passes the name straight to RemoveDefinedNameAsync.
            webMcpTools.Add(new WebMcpTool(
                name: "removeDefinedName",
                description: "Remove a named range by name.")
            {
                InputSchema = SerializeSchema(new
                {
                    type = "object",
                    properties = new
                    {
                        name = new { type = "string", description = "Name to remove." }
                    },
                    required = SchemaRequiredName
                }),
                OutputSchema = new { type = "object", properties = new { success = new { type = "boolean" }, message = new { type = "string" } }, required = SchemaRequiredSuccessMessage },
                Annotations = new Dictionary<string, object> { ["readOnlyHint"] = false, ["requiresConfirmation"] = true }
            });

            // The newSheetName returned is composed by the handler. It is the source name with '
            // (copy)' appended, or '(by index)' when the sheet was chosen by index.
            webMcpTools.Add(new WebMcpTool(
                name: "duplicateSheet",
                description: "Clone a sheet by name or 1-based index.")
            {
                InputSchema = SerializeSchema(new
                {
                    type = "object",
                    properties = new
                    {
                        sheetName = new { type = "string", description = "Name of the sheet to duplicate." },
                        sheetIndex = new { type = "integer", description = "1-based index of the sheet to duplicate." }
                    }
                }),
                OutputSchema = new { type = "object", properties = new { success = new { type = "boolean" }, newSheetName = new { type = "string" }, message = new { type = "string" } }, required = SchemaRequiredSuccessMessage },
                Annotations = new Dictionary<string, object> { ["readOnlyHint"] = false, ["requiresConfirmation"] = true }
            });

            // The name pair is used only when both source and destination names are non-blank.
            // Otherwise both indexes are required, and the handler shifts each down by one before
            // the call.
            webMcpTools.Add(new WebMcpTool(
                name: "moveSheet",
                description: "Reorder a sheet by name or 1-based index.")
            {
                InputSchema = SerializeSchema(new
                {
                    type = "object",
                    properties = new
                    {
                        sourceSheetName = new { type = "string", description = "Name of the source sheet." },
                        sourceIndex = new { type = "integer", description = "1-based index of the source sheet." },
                        destinationSheetName = new { type = "string", description = "Name of the destination sheet (the moved sheet will be placed before this one)." },
                        destinationIndex = new { type = "integer", description = "1-based index of the destination position." }
                    }
                }),
                OutputSchema = new { type = "object", properties = new { success = new { type = "boolean" }, message = new { type = "string" } }, required = SchemaRequiredSuccessMessage },
                Annotations = new Dictionary<string, object> { ["readOnlyHint"] = false, ["requiresConfirmation"] = true }
            });

            // columnIndex is 1-based here, and HandleInsertColumn subtracts one before calling
            // InsertColumnAsync. count and position default to 1 and Right.
            webMcpTools.Add(new WebMcpTool(
                name: "insertColumn",
                description: "Insert empty columns at the specified 1-based column index.")
            {
                InputSchema = SerializeSchema(new
                {
                    type = "object",
                    properties = new
                    {
                        columnIndex = new { type = "integer", description = "1-based column index." },
                        count = new { type = "integer", description = "Number of columns to insert. Defaults to 1." },
                        position = new { type = "string", @enum = SchemaEnumColumnInsertPositions, description = "Position relative to the index. Defaults to Right." },
                        sheetName = new { type = "string", description = "Optional sheet name. Defaults to the active sheet." }
                    },
                    required = SchemaRequiredColumnIndex
                }),
                OutputSchema = new { type = "object", properties = new { success = new { type = "boolean" }, message = new { type = "string" } }, required = SchemaRequiredSuccessMessage },
                Annotations = new Dictionary<string, object> { ["readOnlyHint"] = false, ["requiresConfirmation"] = true }
            });

            // Mirrors insertColumn: rowIndex is shifted to 0-based, and position defaults to
            // Above.
            webMcpTools.Add(new WebMcpTool(
                name: "insertRow",
                description: "Insert empty rows at the specified 1-based row index.")
            {
                InputSchema = SerializeSchema(new
                {
                    type = "object",
                    properties = new
                    {
                        rowIndex = new { type = "integer", description = "1-based row index." },
                        count = new { type = "integer", description = "Number of rows to insert. Defaults to 1." },
                        position = new { type = "string", @enum = SchemaEnumRowColumnPositions, description = "Position relative to the index. Defaults to Above." },
                        sheetName = new { type = "string", description = "Optional sheet name. Defaults to the active sheet." }
                    },
                    required = SchemaRequiredRowIndex
                }),
                OutputSchema = new { type = "object", properties = new { success = new { type = "boolean" }, message = new { type = "string" } }, required = SchemaRequiredSuccessMessage },
                Annotations = new Dictionary<string, object> { ["readOnlyHint"] = false, ["requiresConfirmation"] = true }
            });

            // An absent or blank sheetName gives scope 'workbook' in the output; otherwise scope
            // is 'sheet'.
            webMcpTools.Add(new WebMcpTool(
                name: "protectSheet",
                description: "Protect the active workbook structure or a named sheet. Uses the current protection settings (no password argument).")
            {
                InputSchema = SerializeSchema(new
                {
                    type = "object",
                    properties = new
                    {
                        sheetName = new { type = "string", description = "Optional. Sheet to protect. Omit to protect workbook structure." }
                    }
                }),
                OutputSchema = new { type = "object", properties = new { success = new { type = "boolean" }, scope = new { type = "string", @enum = SchemaEnumProtectionScopes }, sheetName = new { type = "string" }, message = new { type = "string" } }, required = SchemaRequiredSuccessMessage },
                Annotations = new Dictionary<string, object> { ["readOnlyHint"] = false, ["requiresConfirmation"] = true }
            });

            // Mirrors protectSheet and reports its scope the same way.
            webMcpTools.Add(new WebMcpTool(
                name: "unprotectSheet",
                description: "Remove protection from the active workbook or a named sheet. Cannot bypass password-protected sheets.")
            {
                InputSchema = SerializeSchema(new
                {
                    type = "object",
                    properties = new
                    {
                        sheetName = new { type = "string", description = "Optional. Sheet to unprotect. Omit to remove workbook-level protection." }
                    }
                }),
                OutputSchema = new { type = "object", properties = new { success = new { type = "boolean" }, scope = new { type = "string", @enum = SchemaEnumProtectionScopes }, sheetName = new { type = "string" }, message = new { type = "string" } }, required = SchemaRequiredSuccessMessage },
                Annotations = new Dictionary<string, object> { ["readOnlyHint"] = false, ["requiresConfirmation"] = true }
            });

            // searchDirection defaults to ByRows and findOption to Next. The active cell moves
            // inside FindAsync.
            webMcpTools.Add(new WebMcpTool(
                name: "find",
                description: "Search for the next/previous occurrence of text and navigate the active cell to the result.")
            {
                InputSchema = SerializeSchema(new
                {
                    type = "object",
                    properties = new
                    {
                        searchText = new { type = "string", description = "Text to find. Required." },
                        searchScope = new { type = "string", @enum = SchemaEnumSearchScopes },
                        matchCase = new { type = "boolean" },
                        matchEntireCell = new { type = "boolean" },
                        searchDirection = new { type = "string", @enum = SchemaEnumSearchDirections },
                        findOption = new { type = "string", @enum = SchemaEnumFindOptions }
                    },
                    required = SchemaRequiredSearchText
                }),
                OutputSchema = new { type = "object", properties = new { success = new { type = "boolean" }, matchFound = new { type = "boolean" }, message = new { type = "string" } }, required = SchemaRequiredSuccessMessage },
                Annotations = new Dictionary<string, object> { ["readOnlyHint"] = false, ["requiresConfirmation"] = true }
            });

            // This tool is marked read-only, so ExecuteHandlerCore skips the confirmation dialog
            // for it even when the host sets ShowConfirmationDialog.
            webMcpTools.Add(new WebMcpTool(
                name: "findAll",
                description: "Search for all occurrences of text and return the sheet-qualified addresses as an array.")
            {
                InputSchema = SerializeSchema(new
                {
                    type = "object",
                    properties = new
                    {
                        searchText = new { type = "string", description = "Text to find. Required." },
                        searchScope = new { type = "string", @enum = SchemaEnumSearchScopes },
                        matchCase = new { type = "boolean" },
                        matchEntireCell = new { type = "boolean" }
                    },
                    required = SchemaRequiredSearchText
                }),
                OutputSchema = new { type = "object", properties = new { success = new { type = "boolean" }, count = new { type = "integer" }, addresses = new { type = "array", items = new { type = "string" } }, message = new { type = "string" } }, required = SchemaRequiredSuccessCountAddressesMessage },
                Annotations = new Dictionary<string, object> { ["readOnlyHint"] = true, ["requiresConfirmation"] = false }
            });

            // Both ruleType and range are required. The handler does not check whether
            // primaryValue or secondaryValue is present for the chosen rule type.
            webMcpTools.Add(new WebMcpTool(
                name: "addConditionalFormat",
                description: "Add a conditional formatting rule to a single A1 range. Curated subset of rule types (highlight cells + top/bottom).")
            {
                InputSchema = SerializeSchema(new
                {
                    type = "object",
                    properties = new
                    {
                        ruleType = new { type = "string", @enum = SchemaEnumConditionalFormatTypes, description = "Required. Curated subset of ConditionalFormatType." },
                        primaryValue = new { type = "string", description = "Threshold / left-hand value. Required for all except Duplicate and Unique." },
                        secondaryValue = new { type = "string", description = "Required for Between." },
                        range = new { type = "string", description = "Single A1 range. Required." },
                        format = new { type = "object", additionalProperties = true, description = "CellFormat subset: { backgroundColor, color, fontSize, fontStyle, fontWeight, fontFamily }." }
                    },
                    required = SchemaRequiredRuleTypeRange
                }),
                OutputSchema = new { type = "object", properties = new { success = new { type = "boolean" }, message = new { type = "string" } }, required = SchemaRequiredSuccessMessage },
                Annotations = new Dictionary<string, object> { ["readOnlyHint"] = false, ["requiresConfirmation"] = true }
            });

            // No property is required. Anything omitted keeps the handler's defaults: WholeNumber,
            // Between, value1 and value2 '0', and ignoreBlank and showInCellDropdown true.
            webMcpTools.Add(new WebMcpTool(
                name: "addDataValidation",
                description: "Add a data validation rule to a range (or to the active selection if range is omitted).")
            {
                InputSchema = SerializeSchema(new
                {
                    type = "object",
                    properties = new
                    {
                        range = new { type = "string", description = "A1 range. Optional; defaults to the active selection." },
                        type = new { type = "string", @enum = SchemaEnumDataValidationTypes },
                        @operator = new { type = "string", @enum = SchemaEnumComparisonOperators },
                        value1 = new { type = "string" },
                        value2 = new { type = "string", description = "Required for Between / NotBetween." },
                        listSource = new { type = "string", description = "Comma-separated values or a cell range; used when type=List." },
                        ignoreBlank = new { type = "boolean" },
                        showInCellDropdown = new { type = "boolean" }
                    }
                }),
                OutputSchema = new { type = "object", properties = new { success = new { type = "boolean" }, message = new { type = "string" } }, required = SchemaRequiredSuccessMessage },
                Annotations = new Dictionary<string, object> { ["readOnlyHint"] = false, ["requiresConfirmation"] = true }
            });

            // theme defaults to 'Material' and isSeriesInRows to false. id, chartType and range go
            // into ChartModel as given.
            webMcpTools.Add(new WebMcpTool(
                name: "insertChart",
                description: "Insert a chart into the active worksheet from a data range. The agent supplies a unique chart id; discover existing ids via listCharts.")
            {
                InputSchema = SerializeSchema(new
                {
                    type = "object",
                    properties = new
                    {
                        id = new { type = "string", description = "Required. Unique chart id; used by deleteChart." },
                        chartType = new { type = "string", @enum = SchemaEnumChartTypes, description = "Required." },
                        range = new { type = "string", description = "Required. Single A1 data range." },
                        theme = new { type = "string", description = "Chart theme. Default: 'Material'." },
                        isSeriesInRows = new { type = "boolean" }
                    },
                    required = SchemaRequiredIdChartTypeRange
                }),
                OutputSchema = new { type = "object", properties = new { success = new { type = "boolean" }, chartId = new { type = "string" }, chartType = new { type = "string" }, message = new { type = "string" } }, required = SchemaRequiredSuccessMessage },
                Annotations = new Dictionary<string, object> { ["readOnlyHint"] = false, ["requiresConfirmation"] = true }
            });

            // chartExisted is computed from the chart list before deletion is attempted, and
            // DeleteChartAsync is called either way.
            webMcpTools.Add(new WebMcpTool(
                name: "deleteChart",
                description: "Delete a chart by id. Discover ids via listCharts.")
            {
                InputSchema = SerializeSchema(new
                {
                    type = "object",
                    properties = new
                    {
                        chartId = new { type = "string", description = "Required. Chart id to delete." }
                    },
                    required = SchemaRequiredChartId
                }),
                OutputSchema = new
                    {
                        type = "object",
                        properties = new
                        {
                            success = new { type = "boolean" },
                            chartExisted = new { type = "boolean" },
                            message = new { type = "string" }
                        },
                        required = SchemaRequiredSuccessMessage
                    },
                Annotations = new Dictionary<string, object> { ["readOnlyHint"] = false, ["requiresConfirmation"] = true }
            });

            // Marked read-only, so it never triggers the confirmation dialog. The handler reports
            // an empty list when there is no chart controller.
            webMcpTools.Add(new WebMcpTool(
                name: "listCharts",
                description: "List every chart currently registered with the active spreadsheet. Use this to discover chart ids before calling deleteChart or insertChart.")
            {
                InputSchema = SerializeSchema(new { type = "object", properties = new { }, required = System.Array.Empty<string>() }),
                OutputSchema = new { type = "object", properties = new { success = new { type = "boolean" }, count = new { type = "integer" }, charts = new { type = "array", items = new { type = "object", properties = new { id = new { type = "string" }, type = new { type = "string" }, range = new { type = "string" }, top = new { type = "integer" }, left = new { type = "integer" }, width = new { type = "number" }, height = new { type = "number" } }, required = SchemaRequiredIdTypeRange } } }, required = SchemaRequiredSuccessCountCharts },
                Annotations = new Dictionary<string, object> { ["readOnlyHint"] = true, ["requiresConfirmation"] = false }
            });
        }

        /// <summary>
        /// Asks the user to approve a tool call through the confirmation dialog. Returns
        /// <c>false</c> when no dialog handler is registered.
        /// </summary>
        protected virtual async Task<bool> RequestConfirmation(string toolName, Dictionary<string, object> args)
        {
            // The aggregator comes through the virtual GetEventAggregator, so a subclass can
            // supply its own without touching this method.
            var aggregator = GetEventAggregator();
            // With no ShowMcpConfirmationDialog handler registered, nobody can answer, so the
            // request counts as denied and ExecuteHandlerCore returns a cancelled response.
            if (aggregator == null || !aggregator.HasHandler("ShowMcpConfirmationDialog"))
            {
                return false;
            }

            // RunContinuationsAsynchronously stops the code after the await from running inline
            // inside the dialog's callback when it calls SetResult. The callback must be called
            // exactly once: a second SetResult throws InvalidOperationException, and until the
            // first call the await does not complete.
            var completion = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            // The notification payload is a boxed tuple of (prompt text, Action<bool>). The dialog
            // handler must unpack exactly that shape and call the action with true to approve or
            // false to deny.
            aggregator.Notify("ShowMcpConfirmationDialog", (object)(BuildConfirmationPrompt(toolName, args), new Action<bool>(completion.SetResult)));
            // Like every await in this class, this one resumes on the captured context.
            return await completion.Task.ConfigureAwait(true);
        }

        protected virtual EventAggregator GetEventAggregator()
        {
            // A null parent gives a null aggregator, which RequestConfirmation treats the same as
            // a missing handler.
            return _parent?.EventAggregator;
        }

        private static string BuildConfirmationPrompt(string command, Dictionary<string, object> args)
        {
            // The prompt names only the tool; none of the argument values appear in the text shown
            // to the user.
            return "The AI assistant is requesting permission to update the document. Requested operation: " + command + ". Do you want to allow this change?";
        }

        /// <summary>
        /// Returns the publicly shared list of built-in tool definitions.
        /// </summary>
        internal static IReadOnlyList<ISpreadsheetWebMcpTool> GetTools()
        {
            // Returns the static catalog list itself, not a copy. That list includes tools that
            // are off by default, such as getRangeData.
            return webMcpTools;
        }

        // Per-settings cached effective tool list + alias map. Keyed by the
        // settings instance; cleared via InvalidateEffectiveToolsCache().
        private readonly Dictionary<object, IReadOnlyList<ISpreadsheetWebMcpTool>> _effectiveToolsCache = new Dictionary<object, IReadOnlyList<ISpreadsheetWebMcpTool>>();

        /// <summary>
        /// Each alias map is stored next to its tool list under the same key.
        /// GetEffectiveToolsCached always fills both together, and GetAliasMapCached relies on that
        /// when it reads the map straight after a rebuild.
        /// </summary>
        private readonly Dictionary<object, IReadOnlyDictionary<string, string>> _aliasMapCache = new Dictionary<object, IReadOnlyDictionary<string, string>>();

        /// <summary>
        /// Serves as the dictionary key when settings is null, because Dictionary does not accept a
        /// null key.
        /// </summary>
        private static readonly object CacheKeyForNullSettings = new object();

        // Marker returned to the model when the host OnWebMcpExecute handler
        // cancels a tool call or the user denies confirmation.
        private const string UserCancelledSentinel = "[USER_CANCELLED]";

        /// <summary>
        /// Applies only to response payloads. The camelCase policy renames C# properties with
        /// Pascal-case names; the anonymous types built by the handlers already use camelCase
        /// names.
        /// </summary>
        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
        {
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase
        };

        // Build the tool catalog once, when the type is first used.
        static WebMcpAdapter()
        {
            // InitializeTools appends to the list, so running it twice would duplicate every tool
            // name. This guard keeps the catalog filled once.
            if (webMcpTools.Count == 0)
            {
                InitializeTools();
            }
        }

        /// <summary>
        /// The parent is stored as given. Settings, the active sheet and the workbook are read from
        /// it on every call, never copied here.
        /// </summary>
        internal WebMcpAdapter(SfSpreadsheet parent)
        {
            _parent = parent;
        }

        /// <summary>Gets the parent spreadsheet that owns this adapter.</summary>
        protected SfSpreadsheet Parent => _parent;

        /// <summary>
        /// Invokes the host <c>OnWebMcpExecute</c> event before a tool executes.
        /// An <see cref="InvalidOperationException"/> thrown by a subscriber is logged and
        /// does not abort tool execution. Cancellation set by the handler is honoured by the dispatcher.
        /// </summary>
        protected virtual async Task InvokeBeforeExecuteAsync(SpreadsheetWebMcpExecuteEventArgs eventArgs)
        {
            // With no parent or no subscriber, the event args keep their defaults: not cancelled,
            // no confirmation, no result.
            if (_parent == null || !_parent.OnWebMcpExecute.HasDelegate)
            {
                return;
            }

            try
            {
                // The subscriber gets the same eventArgs object that the dispatcher inspects
                // afterwards, so any change it makes to Cancel, ShowConfirmationDialog,
                // CancellationResponse or Result takes effect.
                await _parent.OnWebMcpExecute.InvokeAsync(eventArgs).ConfigureAwait(true);
            }
            catch (InvalidOperationException ex)
            {
                // Only InvalidOperationException is absorbed here. Any other exception from the
                // subscriber leaves this method, and ExecuteHandlerCore does not catch around this
                // call, so it reaches ExecuteHandlerCore's caller.
                Debug.WriteLine($"[WebMCP] OnWebMcpExecute threw: {ex.Message}");
            }
        }

        internal IReadOnlyList<ISpreadsheetWebMcpTool> GetEffectiveToolsCached(SpreadsheetWebMcpSettings settings)
        {
            // The key is the settings object itself, compared with its Equals and GetHashCode.
            // Changing a settings object in place does not refresh its entry until
            // InvalidateEffectiveToolsCache runs.
            var key = (object)settings ?? CacheKeyForNullSettings;
            if (_effectiveToolsCache.TryGetValue(key, out var cached))
            {
                return cached;
            }

            // On a miss, the tool list and its alias map are both rebuilt and stored under the
            // same key, which keeps the two caches in step.
            var fresh = ResolveEffectiveTools(settings);
            _effectiveToolsCache[key] = fresh;
            _aliasMapCache[key] = BuildAliasMap(settings, fresh);
            return fresh;
        }

        internal IReadOnlyDictionary<string, string> GetAliasMapCached(SpreadsheetWebMcpSettings settings)
        {
            var key = (object)settings ?? CacheKeyForNullSettings;
            if (_aliasMapCache.TryGetValue(key, out var cached))
            {
                return cached;
            }

            // Triggers a cache miss + rebuild through the existing API path.
            GetEffectiveToolsCached(settings);
            // The indexer cannot miss here, because the call above always stores an alias map
            // under this key before returning.
            return _aliasMapCache[key];
        }

        internal void InvalidateEffectiveToolsCache()
        {
            // Both caches are cleared together so neither outlives the other.
            // RegisterWebMcpToolsAsync calls this before every registration.
            _effectiveToolsCache.Clear();
            _aliasMapCache.Clear();
        }

        /// <summary>
        /// Registers the built-in WebMCP tools with the browser's
        /// WebMCP Model Context API (<c>navigator.modelContext</c>).
        /// When <paramref name="prefix"/> is supplied it overrides the
        /// <c>WebMcpSettings.Name</c>-derived prefix.
        /// </summary>
        /// <param name="prefix">The optional WebMCP tool name prefix; falls back to settings or spreadsheet ID when null.</param>
        internal async Task RegisterWebMcpToolsAsync(string prefix = null)
        {
            // With WebMCP disabled, nothing is sent to JavaScript, the dirty flag keeps its value
            // and the caches are left as they were.
            if (!_parent.EnableWebMcp)
            {
                return;
            }

            // Acknowledge the dirty flag so future re-registration only repaints
            // when the user truly mutated WebMcpSettings after this call.
            if (_parent.HasWebMcpSettingsChanges)
            {
                _parent.HasWebMcpSettingsChanges = false;
            }

            // After this, the next ExecuteHandler call rebuilds the caches from the current
            // settings, so dispatch accepts the same tools that are about to be registered.
            InvalidateEffectiveToolsCache();
            // The list is resolved afresh here from the parent's current WebMcpSettings, not read
            // from the cache.
            var effectiveTools = ResolveEffectiveTools(_parent.WebMcpSettings);
            // Prefix precedence is the explicit argument, then WebMcpSettings.Name, then the
            // component ID. Only when the ID is empty is a name built from DataId. For example,
            // with no argument, no settings name, an empty ID and a DataId of 'x7', the prefix is
            // 'SfSpreadsheet-x7'.
            var toolPrefix = prefix ?? _parent.WebMcpSettings?.Name
                ?? (string.IsNullOrEmpty(_parent.ID) ? $"SfSpreadsheet-{_parent.DataId}" : _parent.ID);

            // Sends the DataId, the tool objects and the prefix to the JavaScript function
            // registerWebMcpTools. JS interop serializes the tool objects, so their public
            // property shapes are what the browser receives.
            await Syncfusion.Blazor.Internal.SfBaseUtils.InvokeMethod(
                _parent.JSRuntime,
                "sfBlazor.Spreadsheet.registerWebMcpTools",
                _parent.DataId,
                effectiveTools,
                toolPrefix).ConfigureAwait(true);
        }

        private static Dictionary<string, string> BuildAliasMap(
            SpreadsheetWebMcpSettings userSettings,
            IReadOnlyList<ISpreadsheetWebMcpTool> effective)
        {
            // The ordinal comparer matches tool names case-sensitively, so 'GetCellValue' does not
            // resolve to 'getCellValue'.
            var map = new Dictionary<string, string>(StringComparer.Ordinal);

            // Only tools in the effective list resolve; each name maps to itself.
            // Overridden builtins keep their catalog name (override only changes description),
            // and enabled custom entries register their own name.
            if (effective != null)
            {
                // Null entries and blank names are skipped, and a repeated name just overwrites
                // its own identical entry.
                foreach (var tool in effective)
                {
                    if (tool != null && !string.IsNullOrWhiteSpace(tool.Name))
                    {
                        map[tool.Name] = tool.Name;
                    }
                }
            }

            return map;
        }

        /// <summary>
        /// Executes a WebMCP tool handler by command name.
        /// </summary>
        /// <returns>A <see cref="WebMcpToolResponse"/> serialized for the JS call result.</returns>
        internal Task<WebMcpToolResponse> ExecuteHandler(string command, Dictionary<string, object> args)
        {
            // Dispatch follows whatever settings object the component holds at call time, which
            // selects the cached tool list and alias map for that object.
            return ExecuteHandlerCore(command, args, _parent.WebMcpSettings);
        }

        /// <summary>
        /// Core dispatcher. Resolves the command via the alias map, fires the
        /// host <c>OnWebMcpExecute</c> hook (which can cancel and / or supply an
        /// override response), optionally requests user confirmation, then runs the
        /// matching built-in handler and turns handler failures into structured
        /// error responses.
        /// </summary>
        internal async Task<WebMcpToolResponse> ExecuteHandlerCore(
            string command,
            Dictionary<string, object> args,
            SpreadsheetWebMcpSettings settings)
        {
            // The stopwatch only feeds the Debug.WriteLine messages on the cancel and deny paths;
            // its time is never returned.
            var sw = Stopwatch.StartNew();
            // From here on, args is never null, including the dictionary handed to the host event
            // and to handlers.
            args ??= new Dictionary<string, object>();
            // For example, 'Sheet1Tools_getCellValue' becomes 'getCellValue', and a name without
            // an underscore is used as it is.
            var baseCommand = StripPrefix(command);

            // Resolve the catalog name through the cached alias map for these settings.
            Dictionary<string, string> aliasMap = (Dictionary<string, string>)GetAliasMapCached(settings);
            var strippedCandidate = baseCommand;
            while (!aliasMap.ContainsKey(strippedCandidate) && strippedCandidate.Contains('_', StringComparison.Ordinal))
            {
                strippedCandidate = StripPrefix(strippedCandidate);
            }

            if (aliasMap.ContainsKey(strippedCandidate))
            {
                baseCommand = strippedCandidate;
            }
            // Tools that are disabled, or off by default and not enabled, are absent from the
            // alias map. They fail here with UnknownTool even though the static catalog still
            // holds them.
            if (!aliasMap.TryGetValue(baseCommand, out var catalogName))
            {
                return CreateStructuredErrorResponse(
                    WebMcpErrorCode.UnknownTool,
                    baseCommand,
                    $"Unknown tool: '{baseCommand}'.");
            }

            // Locate the underlying ISpreadsheetWebMcpTool. Custom entries are not in
            // the static catalog, so look them up in the effective tool list.
            ISpreadsheetWebMcpTool tool = FindTool(catalogName);
            // The alias map maps every name to itself, so catalogName equals baseCommand. FindTool
            // searches the static catalog first, which means a custom entry with the same name as
            // a built-in resolves to the built-in.
            if (tool == null)
            {
                // Custom tools exist only in the effective list built from settings, so a miss in
                // the catalog is retried there.
                foreach (var candidate in GetEffectiveToolsCached(settings))
                {
                    if (string.Equals(candidate.Name, baseCommand, StringComparison.Ordinal))
                    {
                        tool = candidate;
                        break;
                    }
                }
            }

            if (tool == null)
            {
                return CreateStructuredErrorResponse(
                    WebMcpErrorCode.UnknownTool,
                    baseCommand,
                    $"Unknown tool: '{baseCommand}'.");
            }

            // Map the catalog name back to its enum command (None for custom tools).
            var resolvedCommand = ResolveCommandFromCatalogName(catalogName);

            // The host never sees None as the command: anything not matched to a built-in enum
            // member is reported as Custom. Cancel and ShowConfirmationDialog start false, so when
            // no host handler changes them the call runs without confirmation.
            var eventArgs = new SpreadsheetWebMcpExecuteEventArgs
            {
                Name = baseCommand,
                Arguments = args,
                Cancel = false,
                ShowConfirmationDialog = false,
                Command = resolvedCommand == SpreadsheetWebMcpToolCommand.None
                    ? SpreadsheetWebMcpToolCommand.Custom
                    : resolvedCommand,
            };

            // Let the host inspect, cancel or answer the call; the handler may mutate eventArgs.
            await InvokeBeforeExecuteAsync(eventArgs).ConfigureAwait(true);

            // Cancel path: return the host's cancellation response verbatim if
            // present, otherwise emit the canonical sentinel with IsError = false.
            if (eventArgs.Cancel)
            {
                // For example, cancelling 'updateCell' without a custom response returns
                // '[USER_CANCELLED] Tool "updateCell" was cancelled by host. This is final. Do NOT
                // retry.'
                var marker = !string.IsNullOrEmpty(eventArgs.CancellationResponse)
                    ? eventArgs.CancellationResponse
                    : $"{UserCancelledSentinel} Tool \"{baseCommand}\" was cancelled by host. This is final. Do NOT retry.";
                sw.Stop();
                Debug.WriteLine($"[WebMCP] {baseCommand} cancelled in {sw.ElapsedMilliseconds}ms.");
                // Cancellation comes back with IsError false, so the client sees a normal result
                // whose text starts with the sentinel, not a tool failure.
                return CreateCancelledResponse(marker);
            }

            // Confirmation path: skip on read-only tools; when no dialog listener is
            // wired the request is denied.
            if (!IsReadOnly(tool) && eventArgs.ShowConfirmationDialog)
            {
                // Only the host's ShowConfirmationDialog flag triggers the dialog; the tool's
                // requiresConfirmation annotation is not read here. Tools with readOnlyHint true
                // skip the dialog even when it is requested, and custom tools, annotated as not
                // read-only, always show it when asked.
                var approved = false;
                try
                {
                    approved = await RequestConfirmation(baseCommand, args).ConfigureAwait(true);
                }
                catch (Exception ex) when (ex is InvalidOperationException or OperationCanceledException)
                {
                    // If the dialog throws or is cancelled, that counts as a denial, so the tool
                    // runs only after an explicit approval.
                    Debug.WriteLine($"[WebMCP] RequestConfirmation threw: {ex.Message}. Denying.");
                    approved = false;
                }

                if (!approved)
                {
                    sw.Stop();
                    Debug.WriteLine($"[WebMCP] {baseCommand} denied by user in {sw.ElapsedMilliseconds}ms.");
                    return CreateCancelledResponse(
                        $"{UserCancelledSentinel} User denied confirmation for \"{baseCommand}\". This is final. Do NOT retry.");
                }
            }

            // Override path: return the supplied response unchanged.
            if (eventArgs.Result != null)
            {
                // A host-supplied Result replaces the built-in handler completely, and it is
                // checked after confirmation, so a denied call never returns it. A string result
                // is returned as it is; any other object is serialized to camelCase JSON. Custom
                // tools must answer this way, because DispatchBuiltIn has no arm for them.
                sw.Stop();
                return CreateSuccessResponse(eventArgs.Result);
            }

            // Fallback path: dispatch by catalog name to the built-in handler.
            try
            {
                // For built-ins, catalogName equals the prefix-free command name, which
                // DispatchBuiltIn matches exactly.
                var payload = await DispatchBuiltIn(catalogName, args).ConfigureAwait(true);
                sw.Stop();
                return CreateSuccessResponse(payload);
            }
            catch (WebMcpException ex)
            {
                sw.Stop();
                // A WebMcpException keeps its own code and message. For failures wrapped by a
                // handler, that means ExecutionFailed with the handler's short message; the inner
                // exception's text is not included.
                return CreateErrorResponse(ex);
            }
            catch (Exception ex) when (ex is ArgumentException or InvalidOperationException or NotSupportedException or FormatException)
            {
                sw.Stop();
                // Exceptions of other types are not caught here and propagate to the caller of
                // ExecuteHandlerCore.
                return CreateStructuredErrorResponse(
                    WebMcpErrorCode.ExecutionFailed,
                    baseCommand,
                    $"Failed to execute tool '{baseCommand}': {ex.Message}");
            }
        }

        /// <summary>
        /// Drops everything up to and including the first underscore, and only the first. For
        /// example, 'my_sheet_getCellValue' becomes 'sheet_getCellValue'; ExecuteHandlerCore
        /// strips again while the alias lookup fails, so the result resolves to 'getCellValue'.
        /// </summary>
        private static string StripPrefix(string command)
        {
            if (string.IsNullOrEmpty(command))
            {
                // A null or empty command becomes an empty name, which no alias map holds, so the
                // caller returns UnknownTool.
                return string.Empty;
            }

            var underscoreIdx = command.IndexOf('_', StringComparison.Ordinal);
            return underscoreIdx >= 0 ? command.Substring(underscoreIdx + 1) : command;
        }

        /// <summary>
        /// A linear, ordinal search of the static catalog only. Custom tools are never found here;
        /// an overridden tool is found as its catalog entry, because the two share a name.
        /// </summary>
        private static ISpreadsheetWebMcpTool FindTool(string name)
        {
            foreach (var t in webMcpTools)
            {
                if (string.Equals(t.Name, name, StringComparison.Ordinal))
                {
                    return t;
                }
            }

            return null;
        }

        private static bool IsReadOnly(ISpreadsheetWebMcpTool tool)
        {
            // Built-in tools carry annotations inside the object; the interface
            // exposes only the POCO shape on the catalog. Inspect directly when
            // available.
            if (tool is WebMcpTool concrete && concrete.Annotations is Dictionary<string, object> ann
                && ann.TryGetValue("readOnlyHint", out var ro) && ro is bool b)
            {
                return b;
            }

            // Anything that is not a WebMcpTool with a boolean readOnlyHint counts as writable,
            // which makes it eligible for the confirmation dialog.
            return false;
        }

        /// <summary>
        /// Handlers return the structured payload (record / anonymous type) that
        /// will be serialized into a single text content block.
        /// </summary>
        private Task<object> DispatchBuiltIn(string baseCommand, Dictionary<string, object> args)
        {
            // Each arm's string must match a catalog name exactly. A catalog entry without an arm,
            // or any custom tool, falls to the default arm; the resulting UnknownTool
            // WebMcpException is turned into an error response by ExecuteHandlerCore.
            return baseCommand switch
            {
                "getActiveSheet" => HandleGetActiveSheet(args),
                "getSelection" => HandleGetSelection(args),
                "getCellValue" => HandleGetCellValue(args),
                "getWorkbookInfo" => HandleGetWorkbookInfo(args),
                "getRangeData" => HandleGetRangeData(args),
                "updateCell" => HandleUpdateCell(args),
                "updateCells" => HandleUpdateCells(args),
                "selectRange" => HandleSelectRange(args),
                "sortRange" => HandleSortRange(args),
                "filterByCellValue" => HandleFilterByCellValue(args),
                "clearAllFilters" => HandleClearAllFilters(args),
                "reapplyFilters" => HandleReapplyFilters(args),
                "clearFilter" => HandleClearFilter(args),
                "mergeCells" => HandleMergeCells(args),
                "unmergeCells" => HandleUnmergeCells(args),
                "setBorders" => HandleSetBorders(args),
                "addHyperlink" => HandleAddHyperlink(args),
                "removeHyperlink" => HandleRemoveHyperlink(args),
                "setColumnWidth" => HandleSetColumnWidth(args),
                "setRowHeight" => HandleSetRowHeight(args),
                "insertSheet" => HandleInsertSheet(args),
                "deleteSheet" => HandleDeleteSheet(args),
                "setNumberFormat" => HandleSetNumberFormat(args),
                "save" => HandleSave(args),
                "autofill" => HandleAutofill(args),
                "calculate" => HandleCalculate(args),
                "refresh" => HandleRefresh(args),
                "undo" => HandleUndo(args),
                "redo" => HandleRedo(args),
                "clearRange" => HandleClearRange(args),
                "setCellFormat" => HandleSetCellFormat(args),
                "replace" => HandleReplace(args),
                "clearConditionalFormats" => HandleClearConditionalFormats(args),
                "removeDataValidation" => HandleRemoveDataValidation(args),
                "addDefinedName" => HandleAddDefinedName(args),
                "removeDefinedName" => HandleRemoveDefinedName(args),
                "duplicateSheet" => HandleDuplicateSheet(args),
                "moveSheet" => HandleMoveSheet(args),
                "insertColumn" => HandleInsertColumn(args),
                "insertRow" => HandleInsertRow(args),
                "protectSheet" => HandleProtectSheet(args),
                "unprotectSheet" => HandleUnprotectSheet(args),
                "find" => HandleFind(args),
                "findAll" => HandleFindAll(args),
                "addConditionalFormat" => HandleAddConditionalFormat(args),
                "addDataValidation" => HandleAddDataValidation(args),
                "insertChart" => HandleInsertChart(args),
                "deleteChart" => HandleDeleteChart(args),
                "listCharts" => HandleListCharts(args),
                _ => throw new WebMcpException(
                    WebMcpErrorCode.UnknownTool,
                    baseCommand,
                    $"Unknown tool: '{baseCommand}'."),
            };
        }

        private async Task<object> HandleGetActiveSheet(Dictionary<string, object> args)
        {
            try
            {
                // The sheet model comes from GetActiveSheet, but the reported index comes from the
                // parent's ActiveSheet property.
                var sheet = _parent.GetActiveSheet();
                if (sheet is null)
                {
                    // With no active sheet, the tool still succeeds and reports index -1 and zero
                    // dimensions instead of raising an error.
                    return new
                    {
                        name = string.Empty,
                        index = -1,
                        isVisible = false,
                        rowCount = 0,
                        columnCount = 0,
                    };
                }

                // isVisible compares the State text with 'Visible' ignoring case, so any other
                // state, such as a hidden one, reads as false.
                return new
                {
                    name = sheet.Name ?? string.Empty,
                    index = _parent.ActiveSheet,
                    isVisible = string.Equals(sheet.State, "Visible", StringComparison.OrdinalIgnoreCase),
                    rowCount = sheet.RowCount,
                    columnCount = sheet.ColumnCount,
                };
            }
            catch (Exception ex)
            {
                // Every failure, including one thrown by the parent, is rewrapped as
                // ExecutionFailed with the original kept as the inner exception. Awaiting the
                // completed task adds no real wait.
                await Task.CompletedTask;
                throw new WebMcpException(WebMcpErrorCode.ExecutionFailed, "getActiveSheet", "Failed to read the active sheet.", ex);
            }
        }

        private async Task<object> HandleGetSelection(Dictionary<string, object> args)
        {
            try
            {
                var sheet = _parent.GetActiveSheet();
                if (sheet is null)
                {
                    // As in getActiveSheet, a missing sheet gives empty strings, not an error.
                    return new { activeCell = string.Empty, selectedRange = string.Empty, sheetName = string.Empty };
                }

                return new
                {
                    activeCell = sheet.ActiveCell ?? string.Empty,
                    selectedRange = sheet.SelectedRange ?? string.Empty,
                    sheetName = sheet.Name ?? string.Empty,
                };
            }
            catch (Exception ex)
            {
                await Task.CompletedTask;
                throw new WebMcpException(WebMcpErrorCode.ExecutionFailed, "getSelection", "Failed to read the current selection.", ex);
            }
        }

        private async Task<object> HandleGetCellValue(Dictionary<string, object> args)
        {
            try
            {
                args ??= new Dictionary<string, object>();
                var cellAddress = DictionaryExtensions.GetString(args, "getCellValue", "cellAddress");
                var sheetName = DictionaryExtensions.GetStringOrNull(args, "sheetName");

                // ResolveWorksheet may throw its own WebMcpException when no worksheet can be
                // found; the catch below rethrows it unchanged.
                var worksheet = ResolveWorksheet(sheetName, "getCellValue");
                // The address is used exactly as given, both for this lookup and in the returned
                // 'address' field.
                var range = worksheet.Range[cellAddress];

                object rawValue = null;
                try
                {
                    // If reading Value2 throws, the value is reported as empty, and the formula
                    // and display text are still returned.
                    rawValue = range.Value2;
                }
                catch (Exception)
                {
                    rawValue = null;
                }

                var formula = range.Formula ?? string.Empty;
                var displayText = range.DisplayText ?? string.Empty;

                await Task.CompletedTask;
                // value is Value2 converted with ToString, so numeric values follow the current
                // culture's formatting, while displayText carries the cell's own formatted text.
                return new
                {
                    value = rawValue?.ToString() ?? string.Empty,
                    formula,
                    displayText,
                    address = cellAddress,
                    sheetName = worksheet.Name ?? string.Empty,
                };
            }
            catch (WebMcpException)
            {
                // Errors already shaped as WebMcpException keep their code and message. That is
                // why every handler rethrows them before the generic catch that wraps everything
                // else as ExecutionFailed.
                throw;
            }
            catch (Exception ex)
            {
                await Task.CompletedTask;
                throw new WebMcpException(WebMcpErrorCode.ExecutionFailed, "getCellValue", "Failed to read the cell value.", ex);
            }
        }

        private async Task<object> HandleGetWorkbookInfo(Dictionary<string, object> args)
        {
            try
            {
                // With no workbook loaded, the tool reports zero sheets and index -1 instead of
                // failing.
                if (_parent.WorkBook == null)
                {
                    return new
                    {
                        sheetCount = 0,
                        activeSheetIndex = -1,
                        usedRange = string.Empty,
                        isPasswordProtected = false,
                    };
                }

                // usedRange and the protection flag come from the ExcelLibrary's active worksheet;
                // when that is null they fall back to an empty string and false.
                var worksheet = _parent.ExcelLibrary?.GetActiveWorksheet();

                // For example, a used range from A1 to D10 gives '1:1-10:4': first row, first
                // column, last row and last column as 1-based numbers.
                var usedRangeStr = worksheet?.UsedRange is { } usedRange
                    ? $"{usedRange.Row}:{usedRange.Column}-{usedRange.LastRow}:{usedRange.LastColumn}"
                    : string.Empty;

                await Task.CompletedTask;
                return new
                {
                    sheetCount = _parent.WorkBook.Worksheets.Count,
                    activeSheetIndex = _parent.ActiveSheet,
                    usedRange = usedRangeStr,
                    isPasswordProtected = worksheet?.IsPasswordProtected ?? false,
                };
            }
            catch (Exception ex)
            {
                await Task.CompletedTask;
                throw new WebMcpException(WebMcpErrorCode.ExecutionFailed, "getWorkbookInfo", "Failed to read workbook metadata.", ex);
            }
        }

        private async Task<object> HandleGetRangeData(Dictionary<string, object> args)
        {
            try
            {
                args ??= new Dictionary<string, object>();
                var cellRange = DictionaryExtensions.GetString(args, "getRangeData", "cellRange");
                // maxRows defaults to 100 and is raised to 1 when zero or negative. Only rows are
                // capped; every column of the range is returned.
                var maxRows = Math.Max(1, DictionaryExtensions.GetIntOrDefault(args, "maxRows", 100));
                var sheetName = DictionaryExtensions.GetStringOrNull(args, "sheetName");

                var worksheet = ResolveWorksheet(sheetName, "getRangeData");
                var range = worksheet.Range[cellRange];

                // For example, 'A1:C250' gives rowSpan 250 and columnSpan 3. With the default cap
                // the result holds 100 rows of 3 strings, and 'rows' reports 100, not 250.
                var rowSpan = (range.LastRow - range.Row) + 1;
                var columnSpan = (range.LastColumn - range.Column) + 1;

                var rowsToReturn = Math.Min(rowSpan, maxRows);
                var columnsToReturn = columnSpan;

                var values = new List<string[]>(rowsToReturn);
                for (int r = 0; r < rowsToReturn; r++)
                {
                    var rowOut = new string[columnsToReturn];
                    for (int c = 0; c < columnsToReturn; c++)
                    {
                        // The worksheet indexer is called with absolute sheet coordinates offset
                        // from the range's first row and column.
                        var cell = worksheet.Range[range.Row + r, range.Column + c];
                        // DisplayText is preferred. Value2 is used only when DisplayText is null,
                        // and an empty string when both are missing, so 'values' never contains
                        // null.
                        rowOut[c] = cell?.DisplayText ?? cell?.Value2?.ToString() ?? string.Empty;
                    }

                    values.Add(rowOut);
                }

                await Task.CompletedTask;
                return new
                {
                    range = cellRange,
                    sheetName = worksheet.Name ?? string.Empty,
                    rows = rowsToReturn,
                    columns = columnsToReturn,
                    values,
                };
            }
            catch (WebMcpException)
            {
                throw;
            }
            catch (Exception ex)
            {
                await Task.CompletedTask;
                throw new WebMcpException(WebMcpErrorCode.ExecutionFailed, "getRangeData", "Failed to read the requested range.", ex);
            }
        }

        /// <summary>
        /// Resolves a worksheet: when <paramref name="sheetName"/> is supplied and matches a
        /// sheet by name (case-insensitive), that target sheet is returned. Otherwise the
        /// currently-visible sheet wins, then the spreadsheet's ActiveSheet.
        /// </summary>
        private Syncfusion.XlsIO.IWorksheet ResolveWorksheet(string sheetName, string toolName)
        {
            // The name is matched case-insensitively against the component's sheet models, and the
            // index found is then used on WorkBook.Worksheets. The two collections must therefore
            // list sheets in the same order.
            if (!string.IsNullOrWhiteSpace(sheetName) && _parent.Spreadsheets != null)
            {
                var idx = _parent.Spreadsheets.FindIndex(s => string.Equals(s.Name, sheetName, StringComparison.OrdinalIgnoreCase));
                // An unknown name is not an error: the lookup falls through to the active sheet,
                // so a misspelled sheetName reads from the active sheet.
                if (idx >= 0 && _parent.WorkBook != null)
                {
                    return _parent.WorkBook.Worksheets[idx];
                }
            }

            // Second choice is the worksheet that ExcelLibrary reports as active.
            var active = _parent.ExcelLibrary?.GetActiveWorksheet();
            if (active != null)
            {
                return active;
            }

            var workBook = _parent.WorkBook;
            // Last choice is the workbook sheet at the parent's ActiveSheet index, used only when
            // that index lies within the worksheet count.
            if (workBook != null && _parent.ActiveSheet >= 0 && _parent.ActiveSheet < workBook.Worksheets.Count)
            {
                return workBook.Worksheets[_parent.ActiveSheet];
            }

            throw new WebMcpException(WebMcpErrorCode.ExecutionFailed, toolName, "No active worksheet is available.");
        }

        private async Task<object> HandleFindAll(Dictionary<string, object> args)
        {
            try
            {
                args ??= new Dictionary<string, object>();
                var searchText = DictionaryExtensions.GetString(args, "findAll", "searchText");
                // searchScope defaults to CurrentSheet and is parsed ignoring case. Enum.TryParse
                // also accepts numeric text, so digits are read as an enum value rather than
                // rejected.
                var scopeStr = DictionaryExtensions.GetStringOrNull(args, "searchScope") ?? "CurrentSheet";
                if (!Enum.TryParse<SearchScope>(scopeStr, true, out var scope))
                {
                    throw new WebMcpException(
                        WebMcpErrorCode.InvalidArgument,
                        "findAll",
                        $"Argument 'searchScope' must be CurrentSheet or EntireWorkbook (got '{scopeStr}').");
                }

                var matchCase = DictionaryExtensions.GetBoolOrDefault(args, "matchCase", false);
                var matchEntireCell = DictionaryExtensions.GetBoolOrDefault(args, "matchEntireCell", false);

                // FindAllAsync does the search. A null result is treated as no matches, giving
                // count 0 and an empty addresses array.
                var results = await _parent.FindAllAsync(searchText, scope, matchCase, matchEntireCell).ConfigureAwait(true);
                var addresses = results ?? Array.Empty<string>();
                return new
                {
                    success = true,
                    count = addresses.Length,
                    addresses,
                    message = $"Found {addresses.Length} match(es) for '{searchText}'.",
                };
            }
            catch (WebMcpException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new WebMcpException(WebMcpErrorCode.ExecutionFailed, "findAll", "Failed to execute findAll.", ex);
            }
        }

        /// <summary>
        /// This handler is not async: the payload is wrapped with Task.FromResult, so an exception
        /// surfaces synchronously from DispatchBuiltIn, which is still inside ExecuteHandlerCore's
        /// try block.
        /// </summary>
        private Task<object> HandleListCharts(Dictionary<string, object> args)
        {
            try
            {
                // Without a chart controller there can be no charts, so the tool reports an empty
                // list rather than an error.
                if (_parent.ChartController == null)
                {
                    return Task.FromResult<object>(new
                    {
                        success = true,
                        count = 0,
                        charts = Array.Empty<object>(),
                    });
                }

                var rawList = _parent.ChartController.GetAllCharts();
                // Each chart record is projected into a plain anonymous object, so the JSON holds
                // only its id, type, range, position and size.
                var chartList = new List<object>(rawList.Count);
                foreach (var info in rawList)
                {
                    chartList.Add(new
                    {
                        id = info.Id,
                        type = info.Type,
                        range = info.Range,
                        top = info.Top,
                        left = info.Left,
                        width = info.Width,
                        height = info.Height,
                    });
                }

                return Task.FromResult<object>(new
                {
                    success = true,
                    count = chartList.Count,
                    charts = chartList.ToArray(),
                });
            }
            catch (WebMcpException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new WebMcpException(WebMcpErrorCode.ExecutionFailed, "listCharts", "Failed to list charts.", ex);
            }
        }

        private async Task<object> HandleUpdateCell(Dictionary<string, object> args)
        {
            try
            {
                args ??= new Dictionary<string, object>();
                var cellAddress = DictionaryExtensions.GetString(args, "updateCell", "cellAddress");
                // A missing value writes an empty string rather than failing.
                var value = DictionaryExtensions.GetStringOrNull(args, "value");

                // For example, 'B2' with sheetName 'Data' becomes 'Data!B2'. With no sheetName and
                // active sheet 'Sheet1', it becomes 'Sheet1!B2'. 'Sheet3!C1' is kept as it is.
                cellAddress = QualifyWithActiveSheet(cellAddress, "updateCell", args, "sheetName");

                await _parent.UpdateCellAsync(cellAddress, value ?? string.Empty).ConfigureAwait(true);
                return new { success = true, message = $"Cell '{cellAddress}' updated." };
            }
            catch (WebMcpException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new WebMcpException(WebMcpErrorCode.ExecutionFailed, "updateCell", "Failed to update the cell.", ex);
            }
        }

        private async Task<object> HandleUpdateCells(Dictionary<string, object> args)
        {
            try
            {
                args ??= new Dictionary<string, object>();
                // Bare addresses are qualified with the active sheet name inside ReadUpdateItems.
                // Unlike updateCell, no sheetName argument is consulted.
                List<CellUpdateItem> updates = ReadUpdateItems(args, "updateCells");
                // The check runs after filtering, so a list whose items are all malformed or lack
                // an address is rejected the same way as an empty list.
                if (updates.Count == 0)
                {
                    throw new WebMcpException(
                        WebMcpErrorCode.InvalidArgument,
                        "updateCells",
                        "'updates' must contain at least one {cellAddress, value} item.");
                }

                // The whole batch goes to the parent in one UpdateCellsAsync call rather than one
                // call per cell.
                await _parent.UpdateCellsAsync(updates).ConfigureAwait(true);
                return new { success = true, message = $"Updated {updates.Count} cell(s)." };
            }
            catch (WebMcpException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new WebMcpException(WebMcpErrorCode.ExecutionFailed, "updateCells", "Failed to update the cells.", ex);
            }
        }

        /// <summary>
        /// Reads the <c>updates</c> array from the supplied arguments and qualifies every
        /// address that lacks a sheet prefix using the spreadsheet's active sheet name.
        /// Missing / non-list arguments raise <see cref="WebMcpException"/> with the named tool.
        /// </summary>
        private List<CellUpdateItem> ReadUpdateItems(Dictionary<string, object> args, string toolName)
        {
            // The argument must already be deserialized into List<object>. Any other shape, an
            // object[] for instance, fails with InvalidArgument.
            var updates = args.TryGetValue("updates", out var updatesRaw) && updatesRaw is List<object> updatesList
                ? updatesList
                : throw new WebMcpException(
                    WebMcpErrorCode.InvalidArgument,
                    toolName,
                    "'updates' is required and must be a list of {cellAddress, value} items.");

            var list = new List<CellUpdateItem>();
            // The active sheet name is read once for the whole batch, not once per item.
            var worksheet = _parent.GetActiveSheet();
            var activeSheetName = worksheet?.Name;
            foreach (var item in updates)
            {
                // Items that are not dictionaries are skipped without an error.
                if (item is not Dictionary<string, object> dict)
                {
                    continue;
                }

                var addr = dict.TryGetValue("cellAddress", out var a) ? a?.ToString() : null;
                // The value is kept as the raw object, so numbers and booleans reach
                // UpdateCellsAsync untouched rather than as strings.
                var val = dict.TryGetValue("value", out var v) ? v : null;
                if (!string.IsNullOrWhiteSpace(addr))
                {
                    // For example, with active sheet 'Sheet1', 'A1' becomes 'Sheet1!A1' and
                    // 'Sheet2!B1' stays. With no active sheet name, the bare address is kept
                    // instead of rejected, unlike in QualifyWithActiveSheet.
                    if (!addr.Contains('!', StringComparison.Ordinal) && !string.IsNullOrEmpty(activeSheetName))
                    {
                        addr = $"{activeSheetName}!{addr}";
                    }

                    list.Add(new CellUpdateItem { CellAddress = addr, Value = val });
                }
            }

            return list;
        }

        private async Task<object> HandleSelectRange(Dictionary<string, object> args)
        {
            try
            {
                args ??= new Dictionary<string, object>();
                var cellAddress = DictionaryExtensions.GetString(args, "selectRange", "cellAddress");
                // The address, bare or sheet-qualified, is passed through unchanged.
                await _parent.SelectRangeAsync(cellAddress).ConfigureAwait(true);
                return new { success = true, message = $"Selected '{cellAddress}'." };
            }
            catch (WebMcpException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new WebMcpException(WebMcpErrorCode.ExecutionFailed, "selectRange", "Failed to select the range.", ex);
            }
        }

        private async Task<object> HandleSortRange(Dictionary<string, object> args)
        {
            try
            {
                args ??= new Dictionary<string, object>();
                var cellRange = DictionaryExtensions.GetString(args, "sortRange", "cellRange");
                var directionStr = DictionaryExtensions.GetString(args, "sortRange", "direction");
                // Parsed ignoring case, so 'Ascending' and 'ascending' both work.
                if (!Enum.TryParse<SortDirection>(directionStr, true, out var direction))
                {
                    throw new WebMcpException(
                        WebMcpErrorCode.InvalidArgument,
                        "sortRange",
                        $"'direction' must be 'ascending' or 'descending', got '{directionStr}'.");
                }

                await _parent.SortRangeAsync(cellRange, direction).ConfigureAwait(true);
                return new { success = true, message = $"Sorted '{cellRange}' {directionStr}." };
            }
            catch (WebMcpException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new WebMcpException(WebMcpErrorCode.ExecutionFailed, "sortRange", "Failed to sort the range.", ex);
            }
        }

        private async Task<object> HandleFilterByCellValue(Dictionary<string, object> args)
        {
            try
            {
                args ??= new Dictionary<string, object>();
                var cellAddress = DictionaryExtensions.GetString(args, "filterByCellValue", "cellAddress");
                var cellValue = DictionaryExtensions.GetStringOrNull(args, "cellValue");

                // The handler reads the cell itself only when no value is supplied; an explicit
                // value is passed on without checking the cell.
                if (string.IsNullOrEmpty(cellValue))
                {
                    // The value is always read from the active worksheet. A sheet prefix on the
                    // address is dropped, never used to choose a sheet.
                    var worksheet = _parent.ExcelLibrary?.GetActiveWorksheet();
                    if (worksheet == null)
                    {
                        throw new WebMcpException(
                            WebMcpErrorCode.InvalidArgument,
                            "filterByCellValue",
                            "Argument 'cellValue' is required when no active worksheet is available to read the current cell value from.");
                    }

                    // For example, 'Sheet2!A1' becomes 'A1' and is read from the active sheet, not
                    // from Sheet2.
                    var bareAddress = cellAddress.Contains('!', StringComparison.Ordinal)
                        ? cellAddress.Split('!', StringSplitOptions.None)[1]
                        : cellAddress;

                    Syncfusion.XlsIO.IRange range;
                    try
                    {
                        // A reference the Range indexer cannot read becomes InvalidArgument rather
                        // than ExecutionFailed, because the address came from the caller.
                        range = worksheet.Range[bareAddress];
                    }
                    catch (Exception ex)
                    {
                        throw new WebMcpException(
                            WebMcpErrorCode.InvalidArgument,
                            "filterByCellValue",
                            $"Argument 'cellAddress' is not a valid cell reference: '{cellAddress}'.",
                            ex);
                    }

                    // The criterion is the cell's displayed text; Value2 is used only when
                    // DisplayText is null.
                    cellValue = range?.DisplayText ?? range?.Value2?.ToString();
                    if (string.IsNullOrEmpty(cellValue))
                    {
                        throw new WebMcpException(
                            WebMcpErrorCode.InvalidArgument,
                            "filterByCellValue",
                            $"Cell '{cellAddress}' is empty. Provide 'cellValue' explicitly or ensure the cell contains the value to filter on.");
                    }
                }

                // FilterByCellValueAsync receives the original cellAddress, prefix included.
                await _parent.FilterByCellValueAsync(cellAddress, cellValue).ConfigureAwait(true);
                return new { success = true, message = $"Filter applied on column '{cellAddress}' with value '{cellValue}'." };
            }
            catch (WebMcpException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new WebMcpException(WebMcpErrorCode.ExecutionFailed, "filterByCellValue", "Failed to apply the filter.", ex);
            }
        }

        /// <summary>
        /// Prefixes <paramref name="cellAddress"/> with a sheet name when the address is bare. Strategy:
        ///  * address already contains '!' → returned as-is;
        ///  * <paramref name="sheetNameKey"/> supplied in <paramref name="args"/> → first;
        ///  * spreadsheet active sheet → second fallback.
        /// Throws WebMcpException(InvalidArgument) when no active sheet is available and no
        /// qualifier is present, so the caller knows the qualification cannot be resolved.
        /// </summary>
        private string QualifyWithActiveSheet(string cellAddress, string toolName, Dictionary<string, object> args, string sheetNameKey)
        {
            // Any '!' counts as a sheet qualifier, whatever text comes before it.
            if (!string.IsNullOrEmpty(cellAddress) && cellAddress.Contains('!', StringComparison.Ordinal))
            {
                return cellAddress;
            }

            // The explicit sheet argument must be a non-blank string. Any other type is ignored,
            // and the address falls back to the active sheet.
            if (args != null && args.TryGetValue(sheetNameKey, out var sheetNameRaw)
                && sheetNameRaw is string sheetName
                && !string.IsNullOrWhiteSpace(sheetName))
            {
                return $"{sheetName}!{cellAddress}";
            }

            var fallbackSheet = _parent.GetActiveSheet();
            var fallbackName = fallbackSheet?.Name;
            // Without an active sheet name there is nothing to prefix, so a bare address is
            // rejected here instead of being sent on unqualified.
            if (string.IsNullOrEmpty(fallbackName))
            {
                throw new WebMcpException(
                    WebMcpErrorCode.InvalidArgument,
                    toolName,
                    $"Argument 'cellAddress' must include a sheet name (e.g., 'Sheet1!{cellAddress}') " +
                    $"when no sheet is active. Provide a sheet-qualified address or specify '{sheetNameKey}'.");
            }

            return $"{fallbackName}!{cellAddress}";
        }

        private async Task<object> HandleClearAllFilters(Dictionary<string, object> args)
        {
            try
            {
                await _parent.ClearAllFiltersAsync().ConfigureAwait(true);
                return new { success = true, message = "All filters cleared." };
            }
            catch (WebMcpException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new WebMcpException(WebMcpErrorCode.ExecutionFailed, "clearAllFilters", "Failed to clear all filters.", ex);
            }
        }

        private async Task<object> HandleReapplyFilters(Dictionary<string, object> args)
        {
            try
            {
                await _parent.ReapplyFiltersAsync().ConfigureAwait(true);
                return new { success = true, message = "Filters re-applied." };
            }
            catch (WebMcpException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new WebMcpException(WebMcpErrorCode.ExecutionFailed, "reapplyFilters", "Failed to re-apply filters.", ex);
            }
        }

        private async Task<object> HandleClearFilter(Dictionary<string, object> args)
        {
            try
            {
                args ??= new Dictionary<string, object>();
                var field = DictionaryExtensions.GetString(args, "clearFilter", "field");
                // For example, field '3' parses to 3 and is passed on as it is, while field 'B'
                // fails the integer parse and is converted by GetColumnIndex. The invariant
                // culture keeps digit parsing independent of the user's locale.
                if (!int.TryParse(field, NumberStyles.Integer, CultureInfo.InvariantCulture, out var columnIndex1))
                {
                    columnIndex1 = SpreadsheetUtils.GetColumnIndex(field);
                }

                await _parent.ClearFilterAsync(columnIndex1).ConfigureAwait(true);
                return new { success = true, message = $"Filter cleared for column {field}." };
            }
            catch (WebMcpException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new WebMcpException(WebMcpErrorCode.ExecutionFailed, "clearFilter", "Failed to clear the filter.", ex);
            }
        }

        private async Task<object> HandleMergeCells(Dictionary<string, object> args)
        {
            try
            {
                args ??= new Dictionary<string, object>();
                var cellRange = DictionaryExtensions.GetString(args, "mergeCells", "cellRange");
                var mergeTypeStr = DictionaryExtensions.GetString(args, "mergeCells", "mergeType");
                // The merge type is parsed ignoring case, and a failure is reported before
                // MergeAsync runs.
                if (!Enum.TryParse<MergeType>(mergeTypeStr, true, out var mergeType))
                {
                    throw new WebMcpException(
                        WebMcpErrorCode.InvalidArgument,
                        "mergeCells",
                        $"'mergeType' must be 'Cells', 'Across', or 'Center', got '{mergeTypeStr}'.");
                }

                await _parent.MergeAsync(mergeType, cellRange).ConfigureAwait(true);
                return new { success = true, message = $"Merged '{cellRange}' as {mergeTypeStr}." };
            }
            catch (WebMcpException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new WebMcpException(WebMcpErrorCode.ExecutionFailed, "mergeCells", "Failed to merge the cells.", ex);
            }
        }

        private async Task<object> HandleUnmergeCells(Dictionary<string, object> args)
        {
            try
            {
                args ??= new Dictionary<string, object>();
                var cellRange = DictionaryExtensions.GetString(args, "unmergeCells", "cellRange");
                await _parent.UnmergeAsync(cellRange).ConfigureAwait(true);
                return new { success = true, message = $"Unmerged '{cellRange}'." };
            }
            catch (WebMcpException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new WebMcpException(WebMcpErrorCode.ExecutionFailed, "unmergeCells", "Failed to unmerge the cells.", ex);
            }
        }

        private async Task<object> HandleSetBorders(Dictionary<string, object> args)
        {
            try
            {
                args ??= new Dictionary<string, object>();
                var borderTypeStr = DictionaryExtensions.GetString(args, "setBorders", "borderType");
                var lineStyleStr = DictionaryExtensions.GetString(args, "setBorders", "lineStyle");
                var borderColor = DictionaryExtensions.GetString(args, "setBorders", "borderColor");
                var cellRange = DictionaryExtensions.GetStringOrNull(args, "cellRange");

                // Both enum values are validated before SetBordersAsync is called, so invalid
                // input causes no change through this handler.
                if (!Enum.TryParse<BorderType>(borderTypeStr, true, out var borderType))
                {
                    throw new WebMcpException(
                        WebMcpErrorCode.InvalidArgument,
                        "setBorders",
                        $"'borderType' value '{borderTypeStr}' is not a valid BorderType.");
                }

                if (!Enum.TryParse<Syncfusion.XlsIO.ExcelLineStyle>(lineStyleStr, true, out var lineStyle))
                {
                    throw new WebMcpException(
                        WebMcpErrorCode.InvalidArgument,
                        "setBorders",
                        $"'lineStyle' value '{lineStyleStr}' is not a valid ExcelLineStyle.");
                }

                // A null cellRange is passed on unchanged.
                await _parent.SetBordersAsync(borderType, lineStyle, borderColor, cellRange).ConfigureAwait(true);
                return new { success = true, message = $"Borders applied ({borderTypeStr}, {lineStyleStr})." };
            }
            catch (WebMcpException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new WebMcpException(WebMcpErrorCode.ExecutionFailed, "setBorders", "Failed to apply borders.", ex);
            }
        }

        private async Task<object> HandleAddHyperlink(Dictionary<string, object> args)
        {
            try
            {
                args ??= new Dictionary<string, object>();
                var cellAddress = DictionaryExtensions.GetString(args, "addHyperlink", "cellAddress");
                var uri = DictionaryExtensions.GetString(args, "addHyperlink", "uri");
                // displayText is optional and is passed as null when absent.
                var displayText = DictionaryExtensions.GetStringOrNull(args, "displayText");
                await _parent.AddHyperlinkAsync(cellAddress, uri, displayText).ConfigureAwait(true);
                return new { success = true, message = $"Hyperlink added to '{cellAddress}'." };
            }
            catch (WebMcpException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new WebMcpException(WebMcpErrorCode.ExecutionFailed, "addHyperlink", "Failed to add the hyperlink.", ex);
            }
        }

        private async Task<object> HandleRemoveHyperlink(Dictionary<string, object> args)
        {
            try
            {
                args ??= new Dictionary<string, object>();
                var cellAddress = DictionaryExtensions.GetString(args, "removeHyperlink", "cellAddress");
                await _parent.RemoveHyperlinkAsync(cellAddress).ConfigureAwait(true);
                return new { success = true, message = $"Hyperlink removed from '{cellAddress}'." };
            }
            catch (WebMcpException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new WebMcpException(WebMcpErrorCode.ExecutionFailed, "removeHyperlink", "Failed to remove the hyperlink.", ex);
            }
        }

        private async Task<object> HandleSetColumnWidth(Dictionary<string, object> args)
        {
            try
            {
                args ??= new Dictionary<string, object>();
                // columnIndex is passed on as given; unlike insertColumn, no shift from 1-based to
                // 0-based happens here.
                var columnIndex = DictionaryExtensions.GetInt(args, "setColumnWidth", "columnIndex");
                // ReadDouble accepts 64, 64.5 and '64.5' alike.
                var width = ReadDouble(args, "setColumnWidth", "width");
                // The null sheet index leaves the choice of target sheet to SetColumnWidthAsync.
                var sheetIndex = TryReadSheetIndex(args);
                await _parent.SetColumnWidthAsync(width, columnIndex, sheetIndex).ConfigureAwait(true);
                return new { success = true, message = $"Column {columnIndex} width set to {width}." };
            }
            catch (WebMcpException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new WebMcpException(WebMcpErrorCode.ExecutionFailed, "setColumnWidth", "Failed to set the column width.", ex);
            }
        }

        private async Task<object> HandleSetRowHeight(Dictionary<string, object> args)
        {
            try
            {
                args ??= new Dictionary<string, object>();
                // Same pattern as setColumnWidth: rowIndex is not shifted, and height is read by
                // ReadDouble.
                var rowIndex = DictionaryExtensions.GetInt(args, "setRowHeight", "rowIndex");
                var height = ReadDouble(args, "setRowHeight", "height");
                var sheetIndex = TryReadSheetIndex(args);
                await _parent.SetRowHeightAsync(height, rowIndex, sheetIndex).ConfigureAwait(true);
                return new { success = true, message = $"Row {rowIndex} height set to {height}." };
            }
            catch (WebMcpException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new WebMcpException(WebMcpErrorCode.ExecutionFailed, "setRowHeight", "Failed to set the row height.", ex);
            }
        }

        private async Task<object> HandleInsertSheet(Dictionary<string, object> args)
        {
            try
            {
                args ??= new Dictionary<string, object>();
                var name = DictionaryExtensions.GetStringOrNull(args, "name");
                // index is optional. Convert.ToInt32 accepts numbers and numeric strings and
                // rounds a fractional double to the nearest integer with ties to even, so 2.5
                // becomes 2.
                int? index = args.TryGetValue("index", out var indexRaw) && indexRaw != null
                    ? Convert.ToInt32(indexRaw, CultureInfo.InvariantCulture)
                    : (int?)null;
                var count = DictionaryExtensions.GetIntOrDefault(args, "count", 1);

                if (!string.IsNullOrWhiteSpace(name))
                {
                    // A named request creates exactly one sheet, so a count of 0 or 2 alongside a
                    // name is rejected before anything is inserted.
                    if (count != 1)
                    {
                        throw new WebMcpException(
                            WebMcpErrorCode.InvalidArgument,
                            "insertSheet",
                            "Argument 'count' must be 1 when 'name' is supplied. A named request creates one new worksheet.");
                    }

                    // The named path goes through the virtual InsertNamedWorksheetAsync, so a
                    // subclass can replace how it inserts.
                    await InsertNamedWorksheetAsync(index, name).ConfigureAwait(true);
                    var where = index.HasValue ? $" at index {index.Value}" : " at the end";
                    return new { success = true, message = $"Created worksheet '{name}'{where}." };
                }

                // On the unnamed path, index stays null when not supplied, which leaves placement
                // to InsertSheetAsync.
                await _parent.InsertSheetAsync(index, count).ConfigureAwait(true);
                return new { success = true, message = $"Inserted {count} worksheet(s)." };
            }
            catch (WebMcpException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new WebMcpException(WebMcpErrorCode.ExecutionFailed, "insertSheet", "Failed to insert the sheet.", ex);
            }
        }

        /// <summary>
        /// A null index means append: with three sheet models, the new sheet is inserted at index
        /// 3.
        /// </summary>
        protected virtual Task InsertNamedWorksheetAsync(int? index, string name)
        {
            return _parent.InsertSheetAsync(index ?? _parent.Spreadsheets.Count, name);
        }

        private async Task<object> HandleDeleteSheet(Dictionary<string, object> args)
        {
            try
            {
                args ??= new Dictionary<string, object>();
                // sheetIndex takes precedence. A sheetIndex that is present but null falls through
                // to the name path, which then requires sheetName.
                if (args.TryGetValue("sheetIndex", out var idxRaw) && idxRaw != null)
                {
                    // The number is passed on without any conversion between 1-based and 0-based
                    // counting.
                    var idx = Convert.ToInt32(idxRaw, CultureInfo.InvariantCulture);
                    await _parent.DeleteSheetAsync((int?)idx).ConfigureAwait(true);
                }
                else
                {
                    var sheetName = DictionaryExtensions.GetString(args, "deleteSheet", "sheetName");
                    await _parent.DeleteSheetAsync(sheetName).ConfigureAwait(true);
                }

                return new { success = true, message = "Sheet deleted." };
            }
            catch (WebMcpException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new WebMcpException(WebMcpErrorCode.ExecutionFailed, "deleteSheet", "Failed to delete the sheet.", ex);
            }
        }

        private async Task<object> HandleSetNumberFormat(Dictionary<string, object> args)
        {
            try
            {
                args ??= new Dictionary<string, object>();
                var formatCode = DictionaryExtensions.GetString(args, "setNumberFormat", "formatCode");
                // Without cellRange, null is passed, and the range choice is left to
                // NumberFormatAsync.
                var cellRange = DictionaryExtensions.GetStringOrNull(args, "cellRange");
                await _parent.NumberFormatAsync(formatCode, cellRange).ConfigureAwait(true);
                return new { success = true, message = $"Number format '{formatCode}' applied." };
            }
            catch (WebMcpException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new WebMcpException(WebMcpErrorCode.ExecutionFailed, "setNumberFormat", "Failed to apply the number format.", ex);
            }
        }

        private async Task<object> HandleSave(Dictionary<string, object> args)
        {
            try
            {
                args ??= new Dictionary<string, object>();
                var saveTypeStr = DictionaryExtensions.GetString(args, "save", "saveType");
                if (!Enum.TryParse<SaveType>(saveTypeStr, true, out var saveType))
                {
                    throw new WebMcpException(
                        WebMcpErrorCode.InvalidArgument,
                        "save",
                        $"'saveType' value '{saveTypeStr}' is not a valid SaveType.");
                }

                var fileName = DictionaryExtensions.GetStringOrNull(args, "fileName");
                // A blank or absent fileName becomes 'Spreadsheet', and saveType selects the
                // output format.
                var saveOptions = new SaveOptions
                {
                    SaveType = saveType,
                    FileName = string.IsNullOrWhiteSpace(fileName) ? "Spreadsheet" : fileName,
                };

                await _parent.SaveAsync(saveOptions).ConfigureAwait(true);
                return new { success = true, message = $"Workbook saved as {saveType}." };
            }
            catch (WebMcpException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new WebMcpException(WebMcpErrorCode.ExecutionFailed, "save", "Failed to save the workbook.", ex);
            }
        }

        private async Task<object> HandleAutofill(Dictionary<string, object> args)
        {
            try
            {
                args ??= new Dictionary<string, object>();
                var fillRange = DictionaryExtensions.GetString(args, "autofill", "fillRange");
                // A missing dataRange is forwarded as null to AutofillAsync.
                var dataRange = DictionaryExtensions.GetStringOrNull(args, "dataRange");
                await _parent.AutofillAsync(fillRange, dataRange).ConfigureAwait(true);
                return new { success = true, message = $"Auto-filled '{fillRange}'." };
            }
            catch (WebMcpException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new WebMcpException(WebMcpErrorCode.ExecutionFailed, "autofill", "Failed to perform auto-fill.", ex);
            }
        }

        private async Task<object> HandleCalculate(Dictionary<string, object> args)
        {
            try
            {
                // Takes no arguments; any failure is wrapped as ExecutionFailed.
                await _parent.CalculateAsync().ConfigureAwait(true);
                return new { success = true, message = "Formulas recalculated." };
            }
            catch (WebMcpException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new WebMcpException(WebMcpErrorCode.ExecutionFailed, "calculate", "Failed to recalculate formulas.", ex);
            }
        }

        private async Task<object> HandleRefresh(Dictionary<string, object> args)
        {
            try
            {
                // Takes no arguments and only re-renders through RefreshAsync.
                await _parent.RefreshAsync().ConfigureAwait(true);
                return new { success = true, message = "Spreadsheet view refreshed." };
            }
            catch (WebMcpException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new WebMcpException(WebMcpErrorCode.ExecutionFailed, "refresh", "Failed to refresh the spreadsheet.", ex);
            }
        }

        private async Task<object> HandleUndo(Dictionary<string, object> args)
        {
            try
            {
                args ??= new Dictionary<string, object>();
                // A missing history module or stack counts as size 0, so undo then reports that
                // there is nothing to undo.
                var beforeCount = _parent.HistoryManagerModule?.UndoStack?.Count ?? 0;
                // Undo is a synchronous call; this handler awaits nothing.
                _parent.Undo();
                var afterCount = _parent.HistoryManagerModule?.UndoStack?.Count ?? 0;
                // For example, 3 entries before and 2 after gives undone true, while 0 before and
                // 0 after gives 'Nothing to undo.'. success is true in both cases.
                var changed = afterCount < beforeCount;
                return new
                {
                    success = true,
                    undone = changed,
                    message = changed
                        ? "Undid the last action."
                        : "Nothing to undo.",
                };
            }
            catch (WebMcpException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new WebMcpException(WebMcpErrorCode.ExecutionFailed, "undo", "Failed to undo the last action.", ex);
            }
        }

        private async Task<object> HandleRedo(Dictionary<string, object> args)
        {
            try
            {
                args ??= new Dictionary<string, object>();
                var beforeCount = _parent.HistoryManagerModule?.RedoStack?.Count ?? 0;
                _parent.Redo();
                var afterCount = _parent.HistoryManagerModule?.RedoStack?.Count ?? 0;
                // Mirrors undo on the redo stack. For example, a count that goes from 1 to 0 gives
                // redone true, and an unchanged count reports 'Nothing to redo.'.
                var changed = afterCount < beforeCount;
                return new
                {
                    success = true,
                    redone = changed,
                    message = changed
                        ? "Redid the last undone action."
                        : "Nothing to redo.",
                };
            }
            catch (WebMcpException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new WebMcpException(WebMcpErrorCode.ExecutionFailed, "redo", "Failed to redo the last undone action.", ex);
            }
        }

        private static double ReadDouble(Dictionary<string, object> args, string toolName, string key)
        {
            // The indexer below reads args[key] only after ValidateRequired has been run for the
            // key.
            DictionaryExtensions.ValidateRequired(args, toolName, key);
            var raw = args[key];
            // Accepted shapes are double, int, long, or a string in invariant format. For example,
            // '12.5' gives 12.5, but '12,5' fails because the Float style allows no group
            // separators. A boxed float or decimal also fails, and every failure becomes
            // InvalidArgument.
            double value = raw switch
            {
                double d => d,
                int i => i,
                long l => l,
                string s when double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var parsed) => parsed,
                _ => throw new WebMcpException(
                    WebMcpErrorCode.InvalidArgument,
                    toolName,
                    $"Argument '{key}' must be a number for tool '{toolName}'."),
            };
            return value;
        }

        /// <summary>
        /// Returns no sheet index, so the underlying API uses the spreadsheet's own active sheet.
        /// </summary>
        private static int? TryReadSheetIndex(Dictionary<string, object> args)
        {
            return null;
        }

        private async Task<object> HandleClearRange(Dictionary<string, object> args)
        {
            try
            {
                args ??= new Dictionary<string, object>();
                var optionsStr = DictionaryExtensions.GetString(args, "clearRange", "options");
                // For example, ' formats ' is trimmed and upper-cased to 'FORMATS' and maps to
                // ClearFormats.
                var normalized = optionsStr.Trim().ToUpperInvariant();
                Syncfusion.Blazor.Spreadsheet.ClearOperationType options = normalized switch
                {
                    "CONTENTS" => Syncfusion.Blazor.Spreadsheet.ClearOperationType.ClearContents,
                    "FORMATS" => Syncfusion.Blazor.Spreadsheet.ClearOperationType.ClearFormats,
                    "HYPERLINKS" => Syncfusion.Blazor.Spreadsheet.ClearOperationType.ClearHyperlinks,
                    "ALL" => Syncfusion.Blazor.Spreadsheet.ClearOperationType.ClearAll,
                    _ => throw new WebMcpException(WebMcpErrorCode.InvalidArgument, "clearRange", $"Argument 'options' must be one of [Contents, Formats, Hyperlinks, All] (got '{optionsStr}')."),
                };
                // A null range is forwarded, and the message then says 'active selection'.
                string range = DictionaryExtensions.GetStringOrNull(args, "range");
                await _parent.ClearAsync(options, range).ConfigureAwait(true);
                // {options} prints the enum member name, such as ClearFormats, not the word the
                // caller sent.
                return new { success = true, message = $"Cleared {options} on '{range ?? "active selection"}'." };
            }
            catch (WebMcpException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new WebMcpException(WebMcpErrorCode.ExecutionFailed, "clearRange", "Failed to clear range.", ex);
            }
        }

        private async Task<object> HandleSetCellFormat(Dictionary<string, object> args)
        {
            try
            {
                args ??= new Dictionary<string, object>();
                DictionaryExtensions.ValidateRequired(args, "setCellFormat", "style");
                // style must already be a deserialized dictionary; a string containing JSON text
                // is rejected with InvalidArgument.
                if (args["style"] is not Dictionary<string, object> styleDict)
                {
                    throw new WebMcpException(WebMcpErrorCode.InvalidArgument, "setCellFormat", "Argument 'style' must be an object.");
                }

                var format = new CellFormat();
                if (styleDict.TryGetValue("backgroundColor", out var bg) && bg is string bgStr)
                {
                    format.BackgroundColor = bgStr;
                }

                if (styleDict.TryGetValue("color", out var col) && col is string colStr)
                {
                    format.Color = colStr;
                }

                // fontSize is copied only when it is a string, so a numeric 12 is ignored while
                // '12' is used.
                if (styleDict.TryGetValue("fontSize", out var fs) && fs is string fsStr)
                {
                    format.FontSize = fsStr;
                }

                // Enum-valued keys are parsed ignoring case, and a value that does not parse is
                // dropped without an error.
                if (styleDict.TryGetValue("fontStyle", out var fstyle) && fstyle is string fstyleStr && Enum.TryParse<FontStyle>(fstyleStr, true, out var fontStyleEnum))
                {
                    format.FontStyle = fontStyleEnum;
                }

                if (styleDict.TryGetValue("fontWeight", out var fw) && fw is string fwStr && Enum.TryParse<FontWeight>(fwStr, true, out var fontWeightEnum))
                {
                    format.FontWeight = fontWeightEnum;
                }

                if (styleDict.TryGetValue("textAlign", out var ta) && ta is string taStr && Enum.TryParse<TextAlign>(taStr, true, out var taAlign))
                {
                    format.TextAlign = taAlign;
                }

                if (styleDict.TryGetValue("fontFamily", out var ff) && ff is string ffStr && Enum.TryParse<FontFamily>(ffStr, true, out var fontFamilyEnum))
                {
                    format.FontFamily = fontFamilyEnum;
                }

                string cellRange = DictionaryExtensions.GetStringOrNull(args, "cellRange");
                // A style with no usable keys still calls CellFormatAsync, passing an empty
                // CellFormat.
                await _parent.CellFormatAsync(format, cellRange).ConfigureAwait(true);
                return new { success = true, message = $"Applied cell format to '{cellRange ?? "active selection"}'." };
            }
            catch (WebMcpException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new WebMcpException(WebMcpErrorCode.ExecutionFailed, "setCellFormat", "Failed to apply cell format.", ex);
            }
        }

        private async Task<object> HandleReplace(Dictionary<string, object> args)
        {
            try
            {
                args ??= new Dictionary<string, object>();
                var searchText = DictionaryExtensions.GetString(args, "replace", "searchText");
                var replacementText = DictionaryExtensions.GetString(args, "replace", "replacementText");
                // searchScope defaults to CurrentSheet; both texts are required by GetString.
                var scopeStr = DictionaryExtensions.GetStringOrNull(args, "searchScope") ?? "CurrentSheet";
                if (!Enum.TryParse<SearchScope>(scopeStr, true, out var scope))
                {
                    throw new WebMcpException(WebMcpErrorCode.InvalidArgument, "replace", $"Argument 'searchScope' must be CurrentSheet or EntireWorkbook (got '{scopeStr}').");
                }

                var matchCase = DictionaryExtensions.GetBoolOrDefault(args, "matchCase", false);
                var matchEntireCell = DictionaryExtensions.GetBoolOrDefault(args, "matchEntireCell", false);
                // The payload reports only the replaceAll flag and the search text, not how many
                // cells changed.
                var replaceAll = DictionaryExtensions.GetBoolOrDefault(args, "replaceAll", false);
                await _parent.ReplaceAsync(searchText, replacementText, scope, matchCase, matchEntireCell, replaceAll).ConfigureAwait(true);
                return new { success = true, message = $"Performed replace (replaceAll={replaceAll}) of '{searchText}'." };
            }
            catch (WebMcpException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new WebMcpException(WebMcpErrorCode.ExecutionFailed, "replace", "Failed to perform replacement.", ex);
            }
        }

        private async Task<object> HandleClearConditionalFormats(Dictionary<string, object> args)
        {
            try
            {
                args ??= new Dictionary<string, object>();
                // A null range is forwarded, and the message names 'active sheet' in its place.
                string range = DictionaryExtensions.GetStringOrNull(args, "range");
                await _parent.ClearConditionalFormatsAsync(range).ConfigureAwait(true);
                return new { success = true, message = $"Cleared conditional formats on '{range ?? "active sheet"}'." };
            }
            catch (WebMcpException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new WebMcpException(WebMcpErrorCode.ExecutionFailed, "clearConditionalFormats", "Failed to clear conditional formats.", ex);
            }
        }

        private async Task<object> HandleRemoveDataValidation(Dictionary<string, object> args)
        {
            try
            {
                args ??= new Dictionary<string, object>();
                // Same shape as clearConditionalFormats: a null range is forwarded and reported as
                // 'active sheet'.
                string range = DictionaryExtensions.GetStringOrNull(args, "range");
                await _parent.RemoveDataValidationAsync(range).ConfigureAwait(true);
                return new { success = true, message = $"Removed data validation on '{range ?? "active sheet"}'." };
            }
            catch (WebMcpException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new WebMcpException(WebMcpErrorCode.ExecutionFailed, "removeDataValidation", "Failed to remove data validation.", ex);
            }
        }

        private async Task<object> HandleAddDefinedName(Dictionary<string, object> args)
        {
            try
            {
                args ??= new Dictionary<string, object>();
                var name = DictionaryExtensions.GetString(args, "addDefinedName", "name");
                var range = DictionaryExtensions.GetString(args, "addDefinedName", "range");
                // scope is an optional free string passed verbatim; the handler does not check it.
                string scope = DictionaryExtensions.GetStringOrNull(args, "scope");
                await _parent.AddDefinedNameAsync(name, range, scope).ConfigureAwait(true);
                return new { success = true, message = $"Added defined name '{name}' → '{range}'." };
            }
            catch (WebMcpException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new WebMcpException(WebMcpErrorCode.ExecutionFailed, "addDefinedName", "Failed to add defined name.", ex);
            }
        }

        private async Task<object> HandleRemoveDefinedName(Dictionary<string, object> args)
        {
            try
            {
                args ??= new Dictionary<string, object>();
                var name = DictionaryExtensions.GetString(args, "removeDefinedName", "name");
                await _parent.RemoveDefinedNameAsync(name).ConfigureAwait(true);
                return new { success = true, message = $"Removed defined name '{name}'." };
            }
            catch (WebMcpException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new WebMcpException(WebMcpErrorCode.ExecutionFailed, "removeDefinedName", "Failed to remove defined name.", ex);
            }
        }

        private async Task<object> HandleDuplicateSheet(Dictionary<string, object> args)
        {
            try
            {
                args ??= new Dictionary<string, object>();
                string newSheetName = string.Empty;

                // A non-blank sheetName wins over sheetIndex when both are supplied.
                if (args.TryGetValue("sheetName", out var nameRaw) && nameRaw is string nameVal && !string.IsNullOrWhiteSpace(nameVal))
                {
                    await _parent.DuplicateSheetAsync(nameVal).ConfigureAwait(true);
                    // The reported name is composed here from the source name, not read back from
                    // the workbook.
                    newSheetName = nameVal + " (copy)";
                }
                else if (args.TryGetValue("sheetIndex", out var idxRaw))
                {
                    // Convert the 1-based argument to the 0-based index of the underlying API.
                    int oneBased = idxRaw switch
                    {
                        int i => i,
                        long l => (int)l,
                        double d => (int)d,
                        string s when int.TryParse(s, out var parsed) => parsed,
                        _ => throw new WebMcpException(WebMcpErrorCode.InvalidArgument, "duplicateSheet", "Argument 'sheetIndex' must be a positive integer."),
                    };
                    // For example, sheetIndex 2, '2' or 2.9 (the cast truncates it to 2)
                    // duplicates the sheet at 0-based index 1. Zero and negative values are
                    // rejected.
                    if (oneBased < 1)
                    {
                        throw new WebMcpException(WebMcpErrorCode.InvalidArgument, "duplicateSheet", "Argument 'sheetIndex' must be 1-based (>= 1).");
                    }

                    int? index0 = oneBased - 1;
                    await _parent.DuplicateSheetAsync(index0).ConfigureAwait(true);
                    newSheetName = "(by index)";
                }
                else
                {
                    // With neither argument there is no sheet to copy, so the call fails before
                    // touching the workbook.
                    throw new WebMcpException(WebMcpErrorCode.InvalidArgument, "duplicateSheet", "Provide either 'sheetName' or 'sheetIndex'.");
                }

                return new { success = true, newSheetName, message = "Sheet duplicated." };
            }
            catch (WebMcpException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new WebMcpException(WebMcpErrorCode.ExecutionFailed, "duplicateSheet", "Failed to duplicate sheet.", ex);
            }
        }

        private async Task<object> HandleMoveSheet(Dictionary<string, object> args)
        {
            try
            {
                args ??= new Dictionary<string, object>();

                string ssnStr = null;
                string dsnStr = null;
                // A name is taken only when it is a non-blank string.
                if (args.TryGetValue("sourceSheetName", out var sSnRaw) && sSnRaw is string sSn && !string.IsNullOrWhiteSpace(sSn))
                {
                    ssnStr = sSn;
                }

                if (args.TryGetValue("destinationSheetName", out var dSnRaw) && dSnRaw is string dSn && !string.IsNullOrWhiteSpace(dSn))
                {
                    dsnStr = dSn;
                }

                // Name-based path.
                if (ssnStr is not null && dsnStr is not null)
                {
                    // The name path runs only when both names are present. A single name falls
                    // through to the index path and plays no part there.
                    await _parent.MoveSheetAsync(ssnStr, dsnStr).ConfigureAwait(true);
                    return new { success = true, message = $"Moved sheet '{ssnStr}' before '{dsnStr}'." };
                }

                // Index path: the adapter receives 1-based inputs; the underlying API is 0-based.
                int? srcIdx1 = null;
                int? dstIdx1 = null;
                if (args.TryGetValue("sourceIndex", out var sIdxRaw))
                {
                    // Each index accepts an int, a long, a double (truncated) or an integer
                    // string; anything else is InvalidArgument.
                    srcIdx1 = sIdxRaw switch
                    {
                        int i => i,
                        long l => (int)l,
                        double d => (int)d,
                        string s when int.TryParse(s, out var ps) => ps,
                        _ => throw new WebMcpException(WebMcpErrorCode.InvalidArgument, "moveSheet", "Argument 'sourceIndex' must be an integer."),
                    };
                }

                if (args.TryGetValue("destinationIndex", out var dIdxRaw))
                {
                    dstIdx1 = dIdxRaw switch
                    {
                        int i => i,
                        long l => (int)l,
                        double d => (int)d,
                        string s when int.TryParse(s, out var ps) => ps,
                        _ => throw new WebMcpException(WebMcpErrorCode.InvalidArgument, "moveSheet", "Argument 'destinationIndex' must be an integer."),
                    };
                }

                // A missing index on either side is reported with a message that covers both ways
                // of calling the tool.
                if (!srcIdx1.HasValue || !dstIdx1.HasValue)
                {
                    throw new WebMcpException(WebMcpErrorCode.InvalidArgument, "moveSheet", "Provide either both 'sourceSheetName' + 'destinationSheetName' or both 'sourceIndex' + 'destinationIndex'.");
                }

                if (srcIdx1.Value < 1 || dstIdx1.Value < 1)
                {
                    throw new WebMcpException(WebMcpErrorCode.InvalidArgument, "moveSheet", "Index arguments must be 1-based (>= 1).");
                }

                // For example, sourceIndex 3 and destinationIndex 1 become 2 and 0, which moves
                // the third sheet to the front.
                int? s0 = srcIdx1.Value - 1;
                int d0 = dstIdx1.Value - 1;
                await _parent.MoveSheetAsync(s0, d0).ConfigureAwait(true);
                return new { success = true, message = $"Moved sheet {srcIdx1} before {dstIdx1}." };
            }
            catch (WebMcpException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new WebMcpException(WebMcpErrorCode.ExecutionFailed, "moveSheet", "Failed to move sheet.", ex);
            }
        }

        private async Task<object> HandleInsertColumn(Dictionary<string, object> args)
        {
            try
            {
                args ??= new Dictionary<string, object>();
                int index1 = DictionaryExtensions.GetInt(args, "insertColumn", "columnIndex");
                int count = DictionaryExtensions.GetIntOrDefault(args, "count", 1);
                string positionStr = DictionaryExtensions.GetStringOrNull(args, "position") ?? "Right";
                // The position is checked before the index and the count, so an invalid position
                // is reported first.
                if (!Enum.TryParse<Syncfusion.Blazor.Spreadsheet.ColumnPosition>(positionStr, true, out var position))
                {
                    throw new WebMcpException(WebMcpErrorCode.InvalidArgument, "insertColumn", $"Argument 'position' must be Left or Right (got '{positionStr}').");
                }

                if (index1 < 1)
                {
                    throw new WebMcpException(WebMcpErrorCode.InvalidArgument, "insertColumn", "Argument 'columnIndex' must be 1-based (>= 1).");
                }

                if (count < 1)
                {
                    throw new WebMcpException(WebMcpErrorCode.InvalidArgument, "insertColumn", "Argument 'count' must be >= 1.");
                }

                // For example, columnIndex 3 with position Right becomes 0-based 2. The null
                // argument leaves the choice of sheet to InsertColumnAsync.
                int zeroBased = index1 - 1;
                await _parent.InsertColumnAsync(zeroBased, count, null, position).ConfigureAwait(true);
                return new { success = true, message = $"Inserted {count} column(s) at index {index1} ({position})." };
            }
            catch (WebMcpException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new WebMcpException(WebMcpErrorCode.ExecutionFailed, "insertColumn", "Failed to insert column(s).", ex);
            }
        }

        private async Task<object> HandleInsertRow(Dictionary<string, object> args)
        {
            try
            {
                args ??= new Dictionary<string, object>();
                int index1 = DictionaryExtensions.GetInt(args, "insertRow", "rowIndex");
                int count = DictionaryExtensions.GetIntOrDefault(args, "count", 1);
                string positionStr = DictionaryExtensions.GetStringOrNull(args, "position") ?? "Above";
                if (!Enum.TryParse<Syncfusion.Blazor.Spreadsheet.RowPosition>(positionStr, true, out var position))
                {
                    throw new WebMcpException(WebMcpErrorCode.InvalidArgument, "insertRow", $"Argument 'position' must be Above or Below (got '{positionStr}').");
                }

                if (index1 < 1)
                {
                    throw new WebMcpException(WebMcpErrorCode.InvalidArgument, "insertRow", "Argument 'rowIndex' must be 1-based (>= 1).");
                }

                if (count < 1)
                {
                    throw new WebMcpException(WebMcpErrorCode.InvalidArgument, "insertRow", "Argument 'count' must be >= 1.");
                }

                // For example, rowIndex 1 with position Above becomes 0-based 0, inserting before
                // the first row.
                int zeroBased = index1 - 1;
                await _parent.InsertRowAsync(zeroBased, count, null, position).ConfigureAwait(true);
                return new { success = true, message = $"Inserted {count} row(s) at index {index1} ({position})." };
            }
            catch (WebMcpException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new WebMcpException(WebMcpErrorCode.ExecutionFailed, "insertRow", "Failed to insert row(s).", ex);
            }
        }

        private async Task<object> HandleProtectSheet(Dictionary<string, object> args)
        {
            try
            {
                args ??= new Dictionary<string, object>();
                string sheetName = DictionaryExtensions.GetStringOrNull(args, "sheetName");
                await _parent.ProtectSheetAsync(sheetName).ConfigureAwait(true);
                // scope is 'workbook' when sheetName is absent or blank and 'sheet' otherwise;
                // sheetName goes to ProtectSheetAsync as received.
                var scopeStr = string.IsNullOrWhiteSpace(sheetName) ? "workbook" : "sheet";
                return new { success = true, scope = scopeStr, sheetName = sheetName ?? string.Empty, message = sheetName is null ? "Workbook protection applied." : $"Sheet '{sheetName}' protected." };
            }
            catch (WebMcpException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new WebMcpException(WebMcpErrorCode.ExecutionFailed, "protectSheet", "Failed to protect sheet.", ex);
            }
        }

        private async Task<object> HandleUnprotectSheet(Dictionary<string, object> args)
        {
            try
            {
                args ??= new Dictionary<string, object>();
                string sheetName = DictionaryExtensions.GetStringOrNull(args, "sheetName");
                await _parent.UnprotectSheetAsync(sheetName).ConfigureAwait(true);
                // Same scope rule as protectSheet, applied after UnprotectSheetAsync completes.
                var scopeStr = string.IsNullOrWhiteSpace(sheetName) ? "workbook" : "sheet";
                return new { success = true, scope = scopeStr, sheetName = sheetName ?? string.Empty, message = sheetName is null ? "Workbook protection removed." : $"Sheet '{sheetName}' unprotected." };
            }
            catch (WebMcpException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new WebMcpException(WebMcpErrorCode.ExecutionFailed, "unprotectSheet", "Failed to unprotect sheet.", ex);
            }
        }

        private async Task<object> HandleFind(Dictionary<string, object> args)
        {
            try
            {
                args ??= new Dictionary<string, object>();
                var searchText = DictionaryExtensions.GetString(args, "find", "searchText");
                var scopeStr = DictionaryExtensions.GetStringOrNull(args, "searchScope") ?? "CurrentSheet";
                if (!Enum.TryParse<SearchScope>(scopeStr, true, out var scope))
                {
                    throw new WebMcpException(WebMcpErrorCode.InvalidArgument, "find", $"Argument 'searchScope' must be CurrentSheet or EntireWorkbook (got '{scopeStr}').");
                }

                var matchCase = DictionaryExtensions.GetBoolOrDefault(args, "matchCase", false);
                var matchEntireCell = DictionaryExtensions.GetBoolOrDefault(args, "matchEntireCell", false);
                // searchDirection defaults to ByRows and findOption to Next, and each is parsed
                // ignoring case.
                var dirStr = DictionaryExtensions.GetStringOrNull(args, "searchDirection") ?? "ByRows";
                if (!Enum.TryParse<SearchDirection>(dirStr, true, out var direction))
                {
                    throw new WebMcpException(WebMcpErrorCode.InvalidArgument, "find", $"Argument 'searchDirection' must be ByRows or ByColumns (got '{dirStr}').");
                }

                var optStr = DictionaryExtensions.GetStringOrNull(args, "findOption") ?? "Next";
                if (!Enum.TryParse<FindOption>(optStr, true, out var option))
                {
                    throw new WebMcpException(WebMcpErrorCode.InvalidArgument, "find", $"Argument 'findOption' must be Next or Previous (got '{optStr}').");
                }

                await _parent.FindAsync(searchText, scope, matchCase, matchEntireCell, direction, option).ConfigureAwait(true);
                var foundAddresses = await _parent.FindAllAsync(searchText, scope, matchCase, matchEntireCell).ConfigureAwait(true);
                var matchFound = foundAddresses != null && foundAddresses.Length > 0;

                return new { success = true, matchFound, message = $"Find executed for '{searchText}' ({optStr})." };
            }
            catch (WebMcpException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new WebMcpException(WebMcpErrorCode.ExecutionFailed, "find", "Failed to execute find.", ex);
            }
        }

        private async Task<object> HandleAddConditionalFormat(Dictionary<string, object> args)
        {
            try
            {
                args ??= new Dictionary<string, object>();
                var ruleTypeStr = DictionaryExtensions.GetString(args, "addConditionalFormat", "ruleType");
                // There are two checks. Enum.TryParse ignores case, but the curated lookup below
                // is ordinal, so 'greaterthan' passes the first and fails the second; only the
                // exact spellings are accepted.
                if (!Enum.TryParse<Syncfusion.Blazor.Spreadsheet.ConditionalFormatType>(ruleTypeStr, true, out var ruleType))
                {
                    throw new WebMcpException(WebMcpErrorCode.InvalidArgument, "addConditionalFormat", $"Argument 'ruleType' must be one of the curated enum values (got '{ruleTypeStr}').");
                }

                var curatedRuleTypes = new[] { "GreaterThan", "LessThan", "Between", "EqualTo", "ContainsText", "Duplicate", "Unique", "Top10Items", "Bottom10Items" };
                if (Array.IndexOf(curatedRuleTypes, ruleTypeStr) < 0)
                {
                    throw new WebMcpException(WebMcpErrorCode.InvalidArgument, "addConditionalFormat",
                        $"Argument 'ruleType' must be one of [{string.Join(", ", curatedRuleTypes)}] (got '{ruleTypeStr}').");
                }

                // range is read after the rule type, so a missing range is reported only once the
                // type is valid.
                var range = DictionaryExtensions.GetString(args, "addConditionalFormat", "range");
                var rule = new Syncfusion.Blazor.Spreadsheet.ConditionalFormatRule
                {
                    ConditionalFormatType = ruleType,
                    Range = range,
                };
                // primaryValue and secondaryValue are copied only when they are strings, and the
                // handler does not enforce which rule types need them.
                if (args.TryGetValue("primaryValue", out var p) && p is string pStr)
                {
                    rule.PrimaryValue = pStr;
                }

                if (args.TryGetValue("secondaryValue", out var s) && s is string sStr)
                {
                    rule.SecondaryValue = sStr;
                }

                // The format object takes the same keys as setCellFormat except textAlign;
                // non-string values and unparseable names are skipped.
                if (args.TryGetValue("format", out var f) && f is Dictionary<string, object> fDict)
                {
                    var fmt = new CellFormat();
                    if (fDict.TryGetValue("backgroundColor", out var bg) && bg is string bgStr)
                    {
                        fmt.BackgroundColor = bgStr;
                    }

                    if (fDict.TryGetValue("color", out var col) && col is string colStr)
                    {
                        fmt.Color = colStr;
                    }

                    if (fDict.TryGetValue("fontSize", out var fs) && fs is string fsStr)
                    {
                        fmt.FontSize = fsStr;
                    }

                    if (fDict.TryGetValue("fontStyle", out var fstyle) && fstyle is string fstyleStr && Enum.TryParse<FontStyle>(fstyleStr, true, out var fs2))
                    {
                        fmt.FontStyle = fs2;
                    }

                    if (fDict.TryGetValue("fontWeight", out var fw) && fw is string fwStr && Enum.TryParse<FontWeight>(fwStr, true, out var fw2))
                    {
                        fmt.FontWeight = fw2;
                    }

                    if (fDict.TryGetValue("fontFamily", out var ff) && ff is string ffStr && Enum.TryParse<FontFamily>(ffStr, true, out var ff2))
                    {
                        fmt.FontFamily = ff2;
                    }

                    rule.Format = fmt;
                }

                await _parent.ConditionalFormatAsync(rule).ConfigureAwait(true);
                return new { success = true, message = $"Applied conditional format '{ruleTypeStr}' to '{range}'." };
            }
            catch (WebMcpException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new WebMcpException(WebMcpErrorCode.ExecutionFailed, "addConditionalFormat", "Failed to add conditional format.", ex);
            }
        }

        private async Task<object> HandleAddDataValidation(Dictionary<string, object> args)
        {
            try
            {
                args ??= new Dictionary<string, object>();
                // These defaults apply to anything the caller omits: WholeNumber, Between, both
                // values '0', and ignoreBlank and showInCellDropdown true.
                var rule = new Syncfusion.Blazor.Spreadsheet.ValidationRule
                {
                    Type = Syncfusion.Blazor.Spreadsheet.ValidationType.WholeNumber,
                    Operator = Syncfusion.Blazor.Spreadsheet.ValidationOperator.Between,
                    IgnoreBlank = true,
                    ShowInCellDropdown = true,
                    Value1 = "0",
                    Value2 = "0",
                };
                // A blank or missing range leaves Range null, which the message reports as 'active
                // selection'.
                if (args.TryGetValue("range", out var rangeRaw) && rangeRaw is string rangeStr && !string.IsNullOrWhiteSpace(rangeStr))
                {
                    rule.Range = rangeStr;
                }

                // An unrecognised type keeps WholeNumber without an error, whereas an unrecognised
                // operator throws below.
                if (args.TryGetValue("type", out var typeRaw) && typeRaw is string typeStr && Enum.TryParse<Syncfusion.Blazor.Spreadsheet.ValidationType>(typeStr, true, out var typeEnum))
                {
                    rule.Type = typeEnum;
                }

                if (args.TryGetValue("operator", out var opRaw) && opRaw is string opStr)
                {
                    if (Enum.TryParse<Syncfusion.Blazor.Spreadsheet.ValidationOperator>(opStr, true, out var opEnum))
                    {
                        rule.Operator = opEnum;
                    }
                    else
                    {
                        throw new WebMcpException(WebMcpErrorCode.InvalidArgument, "addDataValidation", $"Argument 'operator' value '{opStr}' is not a valid ValidationOperator.");
                    }
                }

                // value1 and value2 are taken only as strings, so a numeric 10 leaves the default
                // '0' in place.
                if (args.TryGetValue("value1", out var v1) && v1 is string v1Str)
                {
                    rule.Value1 = v1Str;
                }

                if (args.TryGetValue("value2", out var v2) && v2 is string v2Str)
                {
                    rule.Value2 = v2Str;
                }

                if (args.TryGetValue("listSource", out var ls) && ls is string lsStr)
                {
                    rule.ListSource = lsStr;
                }

                // The booleans override the defaults only when they arrive as real booleans; a
                // string 'false' is ignored.
                if (args.TryGetValue("ignoreBlank", out var ib) && ib is bool ibBool)
                {
                    rule.IgnoreBlank = ibBool;
                }

                if (args.TryGetValue("showInCellDropdown", out var sd) && sd is bool sdBool)
                {
                    rule.ShowInCellDropdown = sdBool;
                }

                await _parent.AddDataValidationAsync(rule).ConfigureAwait(true);
                return new { success = true, message = $"Data validation ({rule.Type}, {rule.Operator}) applied to '{rule.Range ?? "active selection"}'." };
            }
            catch (WebMcpException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new WebMcpException(WebMcpErrorCode.ExecutionFailed, "addDataValidation", "Failed to add data validation.", ex);
            }
        }

        private async Task<object> HandleInsertChart(Dictionary<string, object> args)
        {
            try
            {
                args ??= new Dictionary<string, object>();
                var id = DictionaryExtensions.GetString(args, "insertChart", "id");
                var chartType = DictionaryExtensions.GetString(args, "insertChart", "chartType");
                var range = DictionaryExtensions.GetString(args, "insertChart", "range");
                // theme defaults to 'Material', and isSeriesInRows to false.
                var theme = DictionaryExtensions.GetStringOrNull(args, "theme") ?? "Material";
                var isSeriesInRows = DictionaryExtensions.GetBoolOrDefault(args, "isSeriesInRows", false);
                // id, chartType and range are passed as given; checking that the id is unique is
                // left to InsertChartAsync.
                var model = new Syncfusion.Blazor.Spreadsheet.ChartModel
                {
                    Id = id,
                    ChartType = chartType,
                    Range = range,
                    Theme = theme,
                    IsSeriesInRows = isSeriesInRows,
                };
                await _parent.InsertChartAsync(model).ConfigureAwait(true);
                return new { success = true, chartId = id, chartType, message = $"Chart '{id}' inserted ({chartType}, range '{range}')." };
            }
            catch (WebMcpException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new WebMcpException(WebMcpErrorCode.ExecutionFailed, "insertChart", "Failed to insert chart.", ex);
            }
        }

        private async Task<object> HandleDeleteChart(Dictionary<string, object> args)
        {
            try
            {
                args ??= new Dictionary<string, object>();
                var chartId = DictionaryExtensions.GetString(args, "deleteChart", "chartId");

                var chartExisted = false;
                if (_parent.ChartController != null)
                {
                    // Existence is checked with an ordinal id comparison before deletion, and
                    // DeleteChartAsync is called even when the id is absent; the flag only chooses
                    // the message.
                    var charts = _parent.ChartController.GetAllCharts();
                    chartExisted = charts.Any(c => string.Equals(c.Id, chartId, StringComparison.Ordinal));
                }

                await _parent.DeleteChartAsync(chartId).ConfigureAwait(true);

                return new
                {
                    success = true,
                    chartExisted,
                    message = chartExisted
                        ? $"Chart '{chartId}' deleted."
                        : $"No chart with id '{chartId}' found; operation is a no-op.",
                };
            }
            catch (WebMcpException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new WebMcpException(WebMcpErrorCode.ExecutionFailed, "deleteChart", "Failed to delete chart.", ex);
            }
        }

        private static WebMcpToolResponse CreateSuccessResponse(object payload)
        {
            // String payloads, including string results from the host, pass through untouched, and
            // a null payload becomes '{}'.
            var text = payload is string s ? s : JsonSerializer.Serialize(payload ?? new { }, JsonOptions);
            return new WebMcpToolResponse
            {
                Content = new List<WebMcpToolResponse.ContentItem>
                {
                    new WebMcpToolResponse.ContentItem { Type = "text", Text = text },
                },
                IsError = false,
            };
        }

        private static WebMcpToolResponse CreateErrorResponse(WebMcpException ex)
        {
            // Only ex.Message is used, so an inner exception's details never reach the client.
            return CreateStructuredErrorResponse(ex.Code, ex.ToolName, ex.Message);
        }

        private static WebMcpToolResponse CreateStructuredErrorResponse(WebMcpErrorCode code, string toolName, string message)
        {
            // For example, an unknown tool 'foo' gives
            // {"code":"UnknownTool","tool":"foo","message":"Unknown tool: 'foo'."}, where the code
            // is the enum member's name.
            var payload = new { code = code.ToString(), tool = toolName, message };
            var text = JsonSerializer.Serialize(payload, JsonOptions);
            return new WebMcpToolResponse
            {
                Content = new List<WebMcpToolResponse.ContentItem>
                {
                    new WebMcpToolResponse.ContentItem { Type = "text", Text = text },
                },
                IsError = true,
            };
        }

        /// <summary>
        /// Builds a non-error response carrying the <see cref="UserCancelledSentinel"/>
        /// marker so MCP / AI clients can observe a user denial distinct from a
        /// handler failure.
        /// </summary>
        private static WebMcpToolResponse CreateCancelledResponse(string message)
        {
            // The text is the plain message, not JSON, so clients match the sentinel at its start.
            return new WebMcpToolResponse
            {
                Content = new List<WebMcpToolResponse.ContentItem>
                {
                    new WebMcpToolResponse.ContentItem { Type = "text", Text = message },
                },
                IsError = false,
            };
        }

        /// <summary>
        /// Resolves the EnumMember value declared on the supplied
        /// <see cref="SpreadsheetWebMcpToolCommand"/> member, falling back to the
        /// member name when no attribute is present.
        /// </summary>
        internal static string GetEnumMemberValue(SpreadsheetWebMcpToolCommand command)
        {
            var name = command.ToString();
            // Reflects on the public static field named by ToString. For a value that names no
            // member, ToString yields digits, no field is found, and those digits are returned.
            var field = typeof(SpreadsheetWebMcpToolCommand).GetField(name, BindingFlags.Public | BindingFlags.Static);
            if (field is not null)
            {
                var attr = field.GetCustomAttribute<EnumMemberAttribute>(inherit: false);
                if (attr is not null && !string.IsNullOrEmpty(attr.Value))
                {
                    return attr.Value;
                }
            }

            return name;
        }

        /// <summary>
        /// Reverse-resolves an enum EnumMember wire name (e.g. <c>"getActiveSheet"</c>)
        /// to the matching <see cref="SpreadsheetWebMcpToolCommand"/> member, or
        /// <see cref="SpreadsheetWebMcpToolCommand.None"/> if no built-in matches.
        /// </summary>
        internal static SpreadsheetWebMcpToolCommand ResolveCommandFromCatalogName(string catalogName)
        {
            if (string.IsNullOrEmpty(catalogName))
            {
                return SpreadsheetWebMcpToolCommand.None;
            }

            // None and Custom are skipped, so a custom tool's name never maps to them. Each
            // candidate costs one reflection lookup on every call.
            foreach (var candidate in Enum.GetValues<SpreadsheetWebMcpToolCommand>())
            {
                if (candidate == SpreadsheetWebMcpToolCommand.None || candidate == SpreadsheetWebMcpToolCommand.Custom)
                {
                    continue;
                }

                if (string.Equals(GetEnumMemberValue(candidate), catalogName, StringComparison.Ordinal))
                {
                    return candidate;
                }
            }

            return SpreadsheetWebMcpToolCommand.None;
        }

        /// <summary>
        /// Resolves the effective WebMCP tool list by combining the built-in catalog with
        /// <paramref name="userSettings"/>. Disabled entries filter out the matching built-in
        /// tool; enabled entries override the description without changing the
        /// input schema; enabled custom entries are appended.
        /// </summary>
        /// <param name="userSettings">User-supplied WebMCP settings; <c>null</c> returns the default-enabled catalog.</param>
        /// <returns>The resolved read-only list of tools.</returns>
        internal static IReadOnlyList<ISpreadsheetWebMcpTool> ResolveEffectiveTools(SpreadsheetWebMcpSettings userSettings)
        {
            // With no settings, or an empty tools collection, the result is the catalog minus
            // tools that are off by default, which drops getRangeData.
            if (userSettings is null || userSettings.tools is null || userSettings.tools.Count == 0)
            {
                return ApplyDefaultEnabledFilter(webMcpTools).AsReadOnly();
            }

            // Ordinal, case-sensitive lookups for disabled names and overrides.
            var disabledNames = new HashSet<string>(StringComparer.Ordinal);
            var overridesByName = new Dictionary<string, SpreadsheetWebMcpTool>(StringComparer.Ordinal);
            var enabledCustom = new List<SpreadsheetWebMcpTool>();

            foreach (var entry in userSettings.tools)
            {
                // Null entries and entries whose IsValid is false are ignored completely.
                if (entry is null || !entry.IsValid)
                {
                    continue;
                }

                // Map the command's EnumMember wire name to the catalog name.
                var builtInName = GetEnumMemberValue(entry.Command);

                // Disabling wins. A disabled name is skipped in the catalog loop before overrides
                // are looked at, whatever the order of the entries. A disabled Custom entry is
                // simply never appended.
                if (!entry.Enabled)
                {
                    disabledNames.Add(builtInName);
                    continue;
                }

                if (entry.Command == SpreadsheetWebMcpToolCommand.Custom)
                {
                    enabledCustom.Add(entry);
                    continue;
                }

                // A later enabled entry for the same command replaces an earlier one.
                overridesByName[builtInName] = entry;
            }

            var result = new List<ISpreadsheetWebMcpTool>(webMcpTools.Count + enabledCustom.Count);
            foreach (var catalogEntry in webMcpTools)
            {
                if (disabledNames.Contains(catalogEntry.Name))
                {
                    continue;
                }

                // An enabled override also turns on a tool that is off by default, because
                // overrides are checked before IsDefaultEnabled. For example, an enabled entry for
                // getRangeData's command adds getRangeData, with the user's description if one is
                // given.
                if (overridesByName.TryGetValue(catalogEntry.Name, out var overriddenEntry))
                {
                    result.Add(BuildOverriddenTool(catalogEntry, overriddenEntry));
                }
                else if (IsDefaultEnabled(catalogEntry))
                {
                    result.Add(catalogEntry);
                }
            }

            foreach (var customEntry in enabledCustom)
            {
                var toolName = customEntry.Name;
                // Custom entries without a name are dropped. The rest are marked writable and
                // custom, carry no output schema, and follow all built-ins in settings order.
                if (!string.IsNullOrWhiteSpace(toolName))
                {
                    result.Add(new WebMcpTool(toolName, customEntry.Description ?? string.Empty)
                    {
                        InputSchema = customEntry.InputSchema,
                        OutputSchema = null,
                        Annotations = new Dictionary<string, object> { ["readOnlyHint"] = false, ["custom"] = true },
                    });
                }
            }

            return result.AsReadOnly();
        }

        private static List<ISpreadsheetWebMcpTool> ApplyDefaultEnabledFilter(List<ISpreadsheetWebMcpTool> tools)
        {
            // Builds a new list, so the static catalog itself is never filtered.
            var filtered = new List<ISpreadsheetWebMcpTool>(tools.Count);
            foreach (var t in tools)
            {
                if (IsDefaultEnabled(t))
                {
                    filtered.Add(t);
                }
            }
            return filtered;
        }

        private static bool IsDefaultEnabled(ISpreadsheetWebMcpTool tool)
        {
            // Built-ins may carry a "defaultEnabled" annotation (false for getRangeData);
            // any annotation-less tool defaults to enabled.
            if (tool is WebMcpTool concrete
                && concrete.Annotations is Dictionary<string, object> ann
                && ann.TryGetValue("defaultEnabled", out var de)
                && de is bool b)
            {
                return b;
            }

            return true;
        }

        private static WebMcpTool BuildOverriddenTool(ISpreadsheetWebMcpTool source, SpreadsheetWebMcpTool userEntry)
        {
            var name = source.Name;
            // For example, a blank user description keeps the catalog text. Only the description
            // can change: the name and schemas come from the catalog, and the Annotations
            // dictionary is the catalog entry's own instance, not a copy.
            var description = string.IsNullOrWhiteSpace(userEntry.Description)
                ? source.Description
                : userEntry.Description;
            return new WebMcpTool(name, description)
            {
                InputSchema = source.InputSchema,
                OutputSchema = (source as WebMcpTool)?.OutputSchema,
                Annotations = (source as WebMcpTool)?.Annotations,
            };
        }
    }
}
