using System.Text.Json.Serialization;
using Syncfusion.Pivot.Engine;
using Syncfusion.XlsIO;

namespace Syncfusion.Pivot.Engine
{
    /// <summary>
    /// It specifies the information for ExcelExport, PdfExport, WordExport and PowerpointExport event.
    /// PivotTable and DataSheet are being passed in this event argument which is being triggered on pivot client for exporting.
    /// </summary>
    public class PivotExportEventArgs
    {
        /// <summary>
        /// Gets or sets pivotTable.
        /// </summary>
        /// <summary>
        /// Get the PivotTable instance.
        /// </summary>
        [JsonPropertyName("pivotTable")]
        public Syncfusion.XlsIO.IPivotTable? PivotTable { get; set; }

        /// <summary>
        /// Gets or sets dataSheet.
        /// </summary>
        /// <summary>
        /// Get the data source is attached to the PivotTable.
        /// </summary>
        [JsonPropertyName("dataSheet")]
        public IWorksheet? DataSheet { get; set; }

        /// <summary>
        /// Gets or sets pivotChart.
        /// </summary>
        [JsonPropertyName("pivotChart")]
        public IChart? PivotChart { get; set; }
    }
}
