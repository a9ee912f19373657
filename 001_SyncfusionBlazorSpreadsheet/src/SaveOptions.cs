using System.Text.Json.Serialization;

namespace Syncfusion.Blazor.Spreadsheet
{
    /// <summary>
    /// Configures the save settings for exporting a spreadsheet.
    /// </summary>
    public class SaveOptions
    {
        /// <summary>
        /// Gets or sets the type of file to be saved.
        /// </summary>
        public SaveType SaveType { get; set; }

        /// <summary>
        /// Gets or sets the name of the file.
        /// </summary>
        public string FileName { get; set; } = "Spreadsheet";
    }
}
