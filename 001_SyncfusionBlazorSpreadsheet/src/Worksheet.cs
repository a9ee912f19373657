using System.Text.Json.Serialization;

namespace Syncfusion.Blazor.Spreadsheet
{
    /// <summary>
    /// Worksheet data model used to represent Spreadsheet sheet metadata in
    /// add, update and retrieval scenarios.
    /// </summary>
    public class Worksheet
    {
		/// <summary>
		/// Gets the worksheet name.
		/// </summary>
		[JsonPropertyName("name")]
        public string? Name { get; init; }

		/// <summary>
		/// Gets the maximum row count of the worksheet.
		/// </summary>
		[JsonPropertyName("rowCount")]
        public int RowCount { get; init; }

		/// <summary>
		/// Gets the zero-based worksheet index.
		/// </summary>
		[JsonPropertyName("index")]
        public int Index { get; init; }

		/// <summary>
		/// Gets the maximum column count of the worksheet.
		/// </summary>
		[JsonPropertyName("columnCount")]
        public int ColumnCount { get; init; }

		/// <summary>
		/// Gets the active cell address.
		/// </summary>
		[JsonPropertyName("activeCell")]
        public string? ActiveCell { get; init; }

		/// <summary>
		/// Gets the selected range.
		/// </summary>
		[JsonPropertyName("selectedRange")]
        public string? SelectedRange { get; init; }
    }
}
