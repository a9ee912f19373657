/*
 * Bundles the row and column header lists of AxisSet with their counts. The counts are set
 * separately, and nothing here ties them to the list lengths.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Syncfusion.Pivot.Engine
{
    [EditorBrowsable(EditorBrowsableState.Never )]
    public class HeaderCollection
    {
        public List<AxisSet> RowHeaders { get; set; }
        
        public List<AxisSet> ColumnHeaders { get; set; }
        
        public int RowHeadersCount { get; set; }
        
        public int ColumnHeadersCount { get; set; }
    }
}
