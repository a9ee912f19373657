/*
 * Forms a linked chain in which each node holds a list of row data and points to a child node. The
 * constructor sets both, and a null child ends the chain.
 */
using System.Collections.Generic;

namespace Syncfusion.Pivot.Engine
{
    internal class ValueSortInfo
    {
        internal ValueSortInfo(List<dynamic> rowData, ValueSortInfo childMembers)
        {
            RowData = rowData;
            ChildMembers = childMembers;
        }

        internal List<dynamic> RowData { get; set; }

        internal ValueSortInfo ChildMembers { get; set; }
    }
}
