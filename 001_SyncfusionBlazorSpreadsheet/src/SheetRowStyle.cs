/*
 * Groups the style entries of one row under the JSON key "cells", each entry pairing an HTML style
 * string with a value.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Syncfusion.Blazor.Spreadsheet
{
    /// <summary>
    /// Represents the SheetRowStyle class.
    /// </summary>
    public class SheetRowStyle
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SheetRowStyle" /> class.
        /// </summary>
        public SheetRowStyle()
        {
            // Starts with an empty list so callers can add cells without a null check.
            Cells = new List<SheetCellStyle>();
        }

        /// <summary>
        /// Gets or sets the SheetCellStyle.
        /// </summary>
        [JsonPropertyName("cells")]
        public List<SheetCellStyle> Cells { get; set; }
    }
}
