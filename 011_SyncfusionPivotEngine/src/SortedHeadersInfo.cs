/*
 * Holds the row AxisSet list and the column AxisSet list as two separate lists.
 */
using System.Collections.Generic;

namespace Syncfusion.Pivot.Engine
{
    internal class SortedHeadersInfo
    {
        internal List<AxisSet> RowMembers { get; set; }

        internal List<AxisSet> ColumnMembers { get; set; }
    }
}
