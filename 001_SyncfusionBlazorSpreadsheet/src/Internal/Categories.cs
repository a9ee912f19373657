using System.Text.Json.Serialization;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// Spreadsheet Categories.
    /// </summary>
    internal class Categories
    {
        /// <summary>
        /// Gets or sets the Category.
        /// </summary>
        public string Name { get; set; }
    }
}
