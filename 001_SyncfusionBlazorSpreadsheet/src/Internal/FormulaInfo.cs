using System.Text.Json.Serialization;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// Spreadsheet Formula Info.
    /// </summary>
    internal class FormulaInfo
    {
        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the Category.
        /// </summary>
        public string Category { get; set; }

        /// <summary>
        /// Gets or sets the Description.
        /// </summary>
        public string Description { get; set; }
    }
}
