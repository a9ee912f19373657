namespace Syncfusion.Blazor.Spreadsheet
{
    /// <summary>
    /// Specifies the direction in which autofill should be applied.
    /// </summary>
    public enum AutofillDirection
    {
        /// <summary>
        /// Specifies that the autofill should be applied downwards.
        /// </summary>
        Down,

        /// <summary>
        /// Specifies that the autofill should be applied upwards.
        /// </summary>
        Up,

        /// <summary>
        /// Specifies that the autofill should be applied to the right.
        /// </summary>
        Right,

        /// <summary>
        /// Specifies that the autofill should be applied to the left.
        /// </summary>
        Left
    }

    /// <summary>
    /// Specifies the different types of borders available in Spreadsheet.
    /// </summary>
    public enum BorderType
    {
        /// <summary>
        /// Applies a border to all sides of the selected cells.
        /// </summary>
        AllBorders,

        /// <summary>
        /// Applies a border to the outer edges of the selected cell range.
        /// </summary>
        OutsideBorders,

        /// <summary>
        /// Applies borders to the inner edges between cells in the selected range.
        /// </summary>
        InsideBorders,

        /// <summary>
        /// Applies borders to the horizontal edges between cells in the selected range.
        /// </summary>
        HorizontalBorders,

        /// <summary>
        /// Applies borders to the vertical edges between cells in the selected range.
        /// </summary>
        VerticalBorders,

        /// <summary>
        /// Applies a border to the top edge of the selected cells.
        /// </summary>
        TopBorder,

        /// <summary>
        /// Applies a border to the bottom edge of the selected cells.
        /// </summary>
        BottomBorder,

        /// <summary>
        /// Applies a border to the left edge of the selected cells.
        /// </summary>
        LeftBorder,

        /// <summary>
        /// Applies a border to the right edge of the selected cells.
        /// </summary>
        RightBorder,

        /// <summary>
        /// Removes all borders from the selected cells.
        /// </summary>
        NoBorder
    }

    /// <summary>
    /// Defines the types of clear operations.
    /// </summary>
    public enum ClearOperationType
    {
        /// <summary>
        /// An option to clear cell content alone.
        /// </summary>
        ClearContents,

        /// <summary>
        /// An option to clear all properties of the cells including styles, contents and hyperlinks.
        /// </summary>
        ClearAll,

        /// <summary>
        /// An option to clear only the formatting.
        /// </summary>
        ClearFormats,

        /// <summary>
        /// An option to clear hyperlinks as well as the hyperlink styles applied for specific cells.
        /// </summary>
        ClearHyperlinks
    }

    /// <summary>
    /// Defines the clipboard action type performed on cells (Cut, Copy).
    /// </summary>
    public enum ClipboardAction
    {
        /// <summary>
        /// Specifies the cut action on cell data.
        /// </summary>
        Cut,

        /// <summary>
        /// Specifies the copy action on cell data.
        /// </summary>
        Copy
    }

    /// <summary>
    /// Defines the positions where a column can be inserted (Left or Right).
    /// </summary>
    public enum ColumnPosition
    {
        /// <summary>
        /// Specifies insertion placed to the right.
        /// </summary>
        Right,

        /// <summary>
        /// Specifies insertion placed to the left.
        /// </summary>
        Left
    }

    /// <summary>
    /// Specifies the color for conditional formatting.
    /// </summary>
    public enum ConditionalFormatColor
    {
        /// <summary>
        /// Red fill with dark red text conditional format.
        /// </summary>
        RedFillWithDarkRedText,

        /// <summary>
        /// Yellow fill with dark yellow text conditional format.
        /// </summary>
        YellowFillWithDarkYellowText,

        /// <summary>
        /// Green fill with dark green text conditional format.
        /// </summary>
        GreenFillWithDarkGreenText,

        /// <summary>
        /// Red color fill conditional format.
        /// </summary>
        RedFill,

        /// <summary>
        /// Red text conditional format.
        /// </summary>
        RedText
    }

    /// <summary>
    /// Specifies the different types of conditional formatting rules available in Spreadsheet.
    /// </summary>
    public enum ConditionalFormatType
    {
        /// <summary>
        /// Highlights cells where values are greater than a specified value.
        /// </summary>
        GreaterThan,

        /// <summary>
        /// Highlights cells where values are less than a specified value.
        /// </summary>
        LessThan,

        /// <summary>
        /// Highlights cells where values are between two specified values.
        /// </summary>
        Between,

        /// <summary>
        /// Highlights cells where values are equal to a specified value.
        /// </summary>
        EqualTo,

        /// <summary>
        /// Highlights cells containing text that matches a specified pattern.
        /// </summary>
        ContainsText,

        /// <summary>
        /// Highlights cells containing dates that occur within a specified period.
        /// </summary>
        DateOccur,

        /// <summary>
        /// Highlights cells that contain duplicate values.
        /// </summary>
        Duplicate,

        /// <summary>
        /// Highlights cells that contain unique (non-duplicate) values.
        /// </summary>
        Unique,

        /// <summary>
        /// Highlights the top 10 highest values in the selected range.
        /// </summary>
        Top10Items,

        /// <summary>
        /// Highlights the bottom 10 lowest values in the selected range.
        /// </summary>
        Bottom10Items,

        /// <summary>
        /// Highlights the top 10% highest values in the selected range.
        /// </summary>
        Top10Percentage,

        /// <summary>
        /// Highlights the bottom 10% lowest values in the selected range.
        /// </summary>
        Bottom10Percentage,

        /// <summary>
        /// Highlights values that are below the average of the selected range.
        /// </summary>
        BelowAverage,

        /// <summary>
        /// Highlights values that are above the average of the selected range.
        /// </summary>
        AboveAverage,

        /// <summary>
        /// Displays a blue data bar within cells to visually represent cell values.
        /// </summary>
        BlueDataBar,

        /// <summary>
        /// Displays a green data bar within cells to visually represent cell values.
        /// </summary>
        GreenDataBar,

        /// <summary>
        /// Displays a red data bar within cells to visually represent cell values.
        /// </summary>
        RedDataBar,

        /// <summary>
        /// Displays an orange data bar within cells to visually represent cell values.
        /// </summary>
        OrangeDataBar,

        /// <summary>
        /// Displays a light blue data bar within cells to visually represent cell values.
        /// </summary>
        LightBlueDataBar,

        /// <summary>
        /// Displays a purple data bar within cells to visually represent cell values.
        /// </summary>
        PurpleDataBar,

        /// <summary>
        /// Applies a color scale with gradient colors ranging from green to yellow to red based on cell values.
        /// </summary>
        GreenYellowRedColorScale,

        /// <summary>
        /// Applies a color scale with gradient colors ranging from red to yellow to green based on cell values.
        /// </summary>
        RedYellowGreenColorScale,

        /// <summary>
        /// Applies a color scale with gradient colors ranging from green to white to red based on cell values.
        /// </summary>
        GreenWhiteRedColorScale,

        /// <summary>
        /// Applies a color scale with gradient colors ranging from red to white to green based on cell values.
        /// </summary>
        RedWhiteGreenColorScale,

        /// <summary>
        /// Applies a color scale with gradient colors ranging from blue to white to red based on cell values.
        /// </summary>
        BlueWhiteRedColorScale,

        /// <summary>
        /// Applies a color scale with gradient colors ranging from red to white to blue based on cell values.
        /// </summary>
        RedWhiteBlueColorScale,

        /// <summary>
        /// Applies a color scale with gradient colors ranging from white to red based on cell values.
        /// </summary>
        WhiteRedColorScale,

        /// <summary>
        /// Applies a color scale with gradient colors ranging from red to white based on cell values.
        /// </summary>
        RedWhiteColorScale,

        /// <summary>
        /// Applies a color scale with gradient colors ranging from green to white based on cell values.
        /// </summary>
        GreenWhiteColorScale,

        /// <summary>
        /// Applies a color scale with gradient colors ranging from white to green based on cell values.
        /// </summary>
        WhiteGreenColorScale,

        /// <summary>
        /// Applies a color scale with gradient colors ranging from green to yellow based on cell values.
        /// </summary>
        GreenYellowColorScale,

        /// <summary>
        /// Applies a color scale with gradient colors ranging from yellow to green based on cell values.
        /// </summary>
        YellowGreenColorScale,

        /// <summary>
        /// Displays three directional arrow icons to indicate increasing, neutral, or decreasing values.
        /// </summary>
        ThreeArrows,

        /// <summary>
        /// Displays three gray directional arrow icons to indicate increasing, neutral, or decreasing values.
        /// </summary>
        ThreeArrowsGray,

        /// <summary>
        /// Displays four gray directional arrow icons to indicate increasing, neutral, or decreasing values.
        /// </summary>
        FourArrowsGray,

        /// <summary>
        /// Displays four directional arrow icons to indicate increasing, neutral, or decreasing values.
        /// </summary>
        FourArrows,

        /// <summary>
        /// Displays five gray directional arrow icons to indicate increasing or decreasing values.
        /// </summary>
        FiveArrowsGray,

        /// <summary>
        /// Displays five directional arrow icons to indicate increasing or decreasing values.
        /// </summary>
        FiveArrows,

        /// <summary>
        /// Displays three traffic light icons with bold borders (red, yellow, green) to indicate status levels.
        /// </summary>
        ThreeTrafficLights1,

        /// <summary>
        /// Displays three traffic light icons with thin borders (red, yellow, green) to indicate status levels.
        /// </summary>
        ThreeTrafficLights2,

        /// <summary>
        /// Displays three traffic sign icons (red octagon, yellow triangle, green circle) to indicate status levels.
        /// </summary>
        ThreeSigns,

        /// <summary>
        /// Displays four traffic light icons (red, yellow, light green, dark green) to indicate status levels.
        /// </summary>
        FourTrafficLights,

        /// <summary>
        /// Displays four gradient icons with a color range from red to black to indicate performance levels.
        /// </summary>
        FourRedToBlack,

        /// <summary>
        /// Displays three symbol icons (check mark, exclamation mark, cross mark) to indicate status.
        /// </summary>
        ThreeSymbols,

        /// <summary>
        /// Displays three symbol icons with square borders (check mark, exclamation mark, cross mark) to indicate status.
        /// </summary>
        ThreeSymbols2,

        /// <summary>
        /// Displays three flag icons (red, yellow, green) to indicate status.
        /// </summary>
        ThreeFlags,

        /// <summary>
        /// Displays four star icons to visually represent ratings.
        /// </summary>
        FourRating,

        /// <summary>
        /// Displays five quarter-circle icons to visually represent progress at quarter intervals.
        /// </summary>
        FiveQuarters,

        /// <summary>
        /// Displays five star icons to visually represent ratings.
        /// </summary>
        FiveRating,

        /// <summary>
        /// Displays three triangular shape icons to visually represent values.
        /// </summary>
        ThreeTriangles,

        /// <summary>
        /// Displays three star icons to visually represent ratings.
        /// </summary>
        ThreeStars,

        /// <summary>
        /// Displays five boxes to visually represent progress or completion levels.
        /// </summary>
        FiveBoxes
    }

    /// <summary>
    /// Specifies the direction in which a match search should be performed.
    /// </summary>
    public enum FindOption
    {
        /// <summary>
        /// Specifies searching for the next match.
        /// </summary>
        Next,

        /// <summary>
        /// Specifies searching for the previous match.
        /// </summary>
        Previous
    }

    /// <summary>
    /// Lists the available font family options.
    /// </summary>
    public enum FontFamily
    {
        /// <summary>
        /// Applies the Algerian font to the cell content.
        /// </summary>
        Algerian,
        /// <summary>
        /// Applies the Arial font to the cell content.
        /// </summary>
        Arial,
        /// <summary>
        /// Applies the Calibri font to the cell content.
        /// </summary>
        Calibri,
        /// <summary>
        /// Applies the Cambria font to the cell content.
        /// </summary>
        Cambria,
        /// <summary>
        /// Applies the Cambria Math font to the cell content.
        /// </summary>
        CambriaMath,
        /// <summary>
        /// Applies the Candara font to the cell content.
        /// </summary>
        Candara,
        /// <summary>
        /// Applies the Courier New font to the cell content.
        /// </summary>
        CourierNew,
        /// <summary>
        /// Applies the Georgia font to the cell content.
        /// </summary>
        Georgia,
        /// <summary>
        /// Applies the Impact font to the cell content.
        /// </summary>
        Impact,
        /// <summary>
        /// Applies the Segoe Print font to the cell content.
        /// </summary>
        SegoePrint,
        /// <summary>
        /// Applies the Segoe Script font to the cell content.
        /// </summary>
        SegoeScript,
        /// <summary>
        /// Applies the Segoe UI font to the cell content.
        /// </summary>
        SegoeUI,
        /// <summary>
        /// Applies the Symbol font to the cell content.
        /// </summary>
        Symbol,
        /// <summary>
        /// Applies the Times New Roman font to the cell content.
        /// </summary>
        TimesNewRoman,
        /// <summary>
        /// Applies the Verdana font to the cell content.
        /// </summary>
        Verdana,
        /// <summary>
        /// Applies the Wingdings font to the cell content. Previously it was incorrectly spelled.
        /// </summary>
        Wingdings,

        /// <summary>
        /// Applies the Wingdings font to the cell content.
        /// </summary>
        [System.Obsolete("This enum value is misspelled. Use Wingdings instead.")]
        Windings = Wingdings
    }

    /// <summary>
    /// Lists the available font style options.
    /// </summary>
    public enum FontStyle
    {
        /// <summary>
        /// Applies a normal font style to the cell content.
        /// </summary>
        Normal,

        /// <summary>
        /// Applies italic font style to the cell content.
        /// </summary>
        Italic
    }

    /// <summary>
    /// Lists out the available cell font style options that should be updated.
    /// </summary>
    internal enum FontStyleAction
    {
        /// <summary>
        /// Specifies the font style to be updated as Bold.
        /// </summary>
        Bold,

        /// <summary>
        /// Specifies the font style to be updated as Italic.
        /// </summary>
        Italic,

        /// <summary>
        /// Specifies the font style to be updated as Underline.
        /// </summary>
        Underline,

        /// <summary>
        /// Specifies the font style to be updated as Strikethrough.
        /// </summary>
        Strikethrough,

        /// <summary>
        /// Specifies the font style to be updated as WrapText.
        /// </summary>
        WrapText,

        /// <summary>
        /// Specifies the font style to be updated as HorizontalAlignment.
        /// </summary>
        HorizontalAlignment,

        /// <summary>
        /// Specifies the font style to be updated as VerticalAlignment.
        /// </summary>
        VerticalAlignment
    }

    /// <summary>
    /// Lists the available font weight options.
    /// </summary>
    public enum FontWeight
    {
        /// <summary>
        /// Applies a normal font weight to the cell content.
        /// </summary>
        Normal,

        /// <summary>
        /// Applies a bold font weight to the cell content.
        /// </summary>
        Bold
    }

    /// <summary>
    /// Defines a Spreadsheet tool exposed to AI assistants via WebMCP.
    /// </summary>
    public interface ISpreadsheetWebMcpTool
    {
        /// <summary>
        /// Gets the unique identifier for this tool (e.g., "BlazorSpreadsheet_SaveAsJson").
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the JSON Schema defining the input parameters for this tool.
        /// </summary>
        string InputSchema { get; }

        /// <summary>
        /// Gets a human-readable description of what this tool does, used by AI assistants to understand its purpose.
        /// </summary>
        string Description { get; }
    }

    /// <summary>
    /// Defines the different types of merging available in Spreadsheet.
    /// </summary>
    public enum MergeType
    {
        /// <summary>
        /// Merges all selected cells into a single cell, removing interior boundaries without combining content.
        /// </summary>
        Cells,

        /// <summary>
        /// Merges each row of cells in the selection into separate horizontally merged cells.
        /// </summary>
        Across,

        /// <summary>
        /// Merges all selected cells into a single cell and centers the combined content.
        /// </summary>
        Center
    }

    /// <summary>
    /// Defines the page orientation options for a PDF document.
    /// </summary>
    public enum PdfPageOrientation
    {
        /// <summary>
        /// Specifies the portrait orientation, where the viewing direction is longer vertically than horizontally.
        /// </summary>
        Portrait,
        /// <summary>
        /// Specifies the landscape orientation, where the viewing direction is longer horizontally than vertically.
        /// </summary>
        Landscape
    }

    /// <summary>
    /// Specifies the row insertion position.
    /// </summary>
    public enum RowPosition
    {
        /// <summary>
        /// Represents the row as inserted above the selected cells.
        /// </summary>
        Above,
        /// <summary>
        /// Represents the row as inserted below the selected cells.
        /// </summary>
        Below,

        /// <summary>
        /// The name newer callers use for Above.
        /// </summary>
        Top = Above,

        /// <summary>
        /// The name newer callers use for Below.
        /// </summary>
        Bottom = Below
    }

    /// <summary>
    /// Defines the types of formats that the spreadsheet workbook can be saved as.
    /// </summary>
    public enum SaveType
    {
        /// <summary>
        /// Specifies the workbook to be saved in the Excel Workbook Format (XLSX).
        /// </summary>
        Xlsx,
        /// <summary>
        /// Specifies the workbook to be saved in the legacy Excel Workbook Format (XLS).
        /// </summary>
        Xls,
        /// <summary>
        /// Specifies the workbook to be saved in a comma-separated values format (CSV).
        /// </summary>
        Csv,
        /// <summary>
        /// Specifies the workbook to be saved in a Portable Document Format (PDF).
        /// </summary>
        Pdf
    }

    /// <summary>
    /// Specifies the direction where the find match should be searched.
    /// </summary>
    public enum SearchDirection
    {
        /// <summary>
        /// Searches for match by Rows.
        /// </summary>
        ByRows,
        /// <summary>
        /// Searches for match by Columns.
        /// </summary>
        ByColumns
    }

    /// <summary>
    /// Specifies the area where the find search should happen.
    /// </summary>
    public enum SearchScope
    {
        /// <summary>
        /// Specifies searching in the current sheet.
        /// </summary>
        CurrentSheet,
        /// <summary>
        /// Specifies searching in the entire workbook.
        /// </summary>
        EntireWorkbook,

        /// <summary>
        /// The name newer callers use for CurrentSheet.
        /// </summary>
        Sheet = CurrentSheet,

        /// <summary>
        /// The name newer callers use for EntireWorkbook.
        /// </summary>
        Workbook = EntireWorkbook
    }

    /// <summary>
    /// Defines the sorting order for Sort.
    /// </summary>
    public enum SortDirection
    {
        /// <summary>
        /// Specifies the sorting order as ascending.
        /// </summary>
        Ascending,
        /// <summary>
        /// Specifies the sorting order as descending.
        /// </summary>
        Descending
    }
}
