using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Syncfusion.Pivot.Engine
{
    /// <summary>
    /// The engine's output handed to the exports: the bound data, the field list, the formats, the
    /// locale texts, the cell matrix and its counts.
    /// </summary>
    public class EngineProperties
    {
        /// <summary>
        /// Gets or sets the bound data (the engine's Data).
        /// </summary>
        [JsonPropertyName("data")]
        public dynamic Data { get; set; }

        /// <summary>
        /// Gets or sets the field list.
        /// </summary>
        [JsonPropertyName("fieldList")]
        public Dictionary<string, Field> FieldList { get; set; }

        /// <summary>
        /// Gets or sets the format settings, by field name.
        /// </summary>
        [JsonPropertyName("formatFields")]
        public Dictionary<string, FormatSettings> FormatFields { get; set; }

        /// <summary>
        /// Gets or sets the locale texts, by key.
        /// </summary>
        [JsonPropertyName("locale")]
        public Dictionary<string, string> Locale { get; set; }

        /// <summary>
        /// Gets or sets the pivot cell matrix.
        /// </summary>
        [JsonPropertyName("pivotValues")]
        public Matrix<Matrix<AxisSet>> PivotValues { get; set; }

        /// <summary>
        /// Gets or sets the column counts of the matrix.
        /// </summary>
        [JsonPropertyName("pivotCount")]
        public PivotCount PivotCount { get; set; }
    }

    /// <summary>
    /// The column counts of a pivot matrix.
    /// </summary>
    public class PivotCount
    {
        /// <summary>
        /// Gets or sets the number of value columns.
        /// </summary>
        [JsonPropertyName("columnCount")]
        public int ColumnCount { get; set; }

        /// <summary>
        /// Gets or sets the number of column headers.
        /// </summary>
        [JsonPropertyName("columnHeadersCount")]
        public int ColumnHeadersCount { get; set; }
    }

    /// <summary>
    /// A request to the engine: the report, the component's properties and the export settings.
    /// </summary>
    public class FetchData
    {
        /// <summary>
        /// Gets or sets the report.
        /// </summary>
        [JsonPropertyName("dataSourceSettings")]
        public DataOptions DataSourceSettings { get; set; }

        /// <summary>
        /// Gets or sets the component's properties.
        /// </summary>
        [JsonPropertyName("internalProperties")]
        public CustomProperties InternalProperties { get; set; }

        /// <summary>
        /// Gets or sets the export settings.
        /// </summary>
        [JsonPropertyName("excelExportProperties")]
        public ExcelExportProperties ExcelExportProperties { get; set; }
    }

    /// <summary>
    /// One cell of the value matrix: a member's ordinal in its field and its raw value.
    /// </summary>
    internal class ValueMatrixInfo
    {
        internal int Ordinal { get; set; }

        internal object Member { get; set; }
    }

    /// <summary>
    /// A member's raw value, its display text and its unformatted text.
    /// </summary>
    internal class FormattedMember
    {
        internal object ActualText { get; set; }

        internal string FormattedText { get; set; }

        internal string DateText { get; set; }
    }
}
