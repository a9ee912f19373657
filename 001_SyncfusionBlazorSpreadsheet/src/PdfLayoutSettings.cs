using System.Text.Json.Serialization;

namespace Syncfusion.Blazor.Spreadsheet
{
    /// <summary>
    /// A layout used to organize how sheets are displayed when exporting or printing a workbook to a pdf document.
    /// </summary>
    public class PdfLayoutSettings
    {
        /// <summary>
        /// Gets or sets a value indicating whether to fit each sheet, including all its content, onto a single PDF page.
        /// </summary>
        public bool FitSheetOnOnePage { get; set; }

        /// <summary>
        /// Gets or sets the page orientation of the pdf document.
        /// </summary>
        public PdfPageOrientation Orientation { get; set; }
    }
}
