/*
 * Holds optional callbacks for the export and for its header and body cells; each one stays null
 * until it is assigned.
 */
using System;

namespace Syncfusion.Pivot.Engine
{
    public class PivotViewEvents
    {
        public Action<ExcelHeaderQueryCellInfoEventArgs> ExcelHeaderQueryCellInfo { get; set; }

        public Action<ExcelQueryCellInfoEventArgs> ExcelQueryCellInfo { get; set; }

        public Action<PivotExportEventArgs> OnPivotExporting { get; set; }

    }

}
