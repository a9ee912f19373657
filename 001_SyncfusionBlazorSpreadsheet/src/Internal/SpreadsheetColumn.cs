using System.Collections.Generic;
using System;
using System.ComponentModel;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Components;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// It represents the properties and methods of Spreadsheet columns.
    /// </summary>
    public class SpreadsheetColumn
    {
        /// <summary>
        /// Gets or sets the column index.
        /// </summary>
        /// <returns>
        /// Number.
        /// </returns>
        [JsonPropertyName("index")]
        public int Index { get; internal set; } = default(int);

        /// <summary>
        /// Gets or sets the column width.
        /// </summary>
        /// <returns>
        /// Number.
        /// </returns>
        [JsonPropertyName("width")]
        public double Width { get; internal set; } = default(double);

        /// <summary>
        /// Gets or sets the visibility of spreadsheet column.
        /// </summary>
        /// <returns>
        /// <c>true</c> if it is visible; otherwise, <c>false</c>.
        /// </returns>
        [JsonPropertyName("visible")]
        public bool Visible { get; internal set; } = true;

        /// <summary>
        /// Gets or sets the column UID.
        /// </summary>
        /// <returns>String.
        /// </returns>
        [JsonPropertyName("uid")]
        public string Uid { get; internal set; } = default(string);

        /// <summary>
        /// Gets or sets the field data to be binded with column.
        /// </summary>
        /// <returns>
        /// String.
        /// </returns>
        [Parameter]
        [JsonPropertyName("field")]
        [DefaultValue("")]
        public string Field { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the text of spreadsheet column header.
        /// </summary>
        /// <returns>
        /// String.
        /// </returns>
        [Parameter]
        [JsonPropertyName("headerText")]
        [DefaultValue(null)]
        public string HeaderText { get; set; }

        /// <summary>
        /// Gets or sets the number format.
        /// </summary>
        /// <returns>
        /// String.
        /// </returns>
        [Parameter]
        [JsonPropertyName("format")]
        [DefaultValue(null)]
        public string Format { get; set; }

        /// <summary>
        /// Gets or sets the value type of the cell in column.
        /// </summary>
        /// <returns>
        /// string|number|DateTime|boolean.
        /// </returns>
        [JsonIgnore]
        internal Type ValueType { get; set; } = null;

        /// <summary>
        /// Gets or sets the values the column is filtered by (FilterByCellValueAsync).
        /// </summary>
        [JsonIgnore]
        internal List<object> FilterValue { get; set; }

        /// <summary>
        /// Gets or sets the column's filter condition, keyed by the Constants filter keys.
        /// </summary>
        [JsonIgnore]
        internal Dictionary<string, string> FilterCondition { get; set; }
    }
}
