/*
 * Pairs a list of TotalCollection entries with a count that is stored separately from the list.
 */
using System.Collections.Generic;

namespace Syncfusion.Pivot.Engine
{
    internal class HeaderGroupInfo
    {
        internal List<TotalCollection> Collection { get; set; }

        internal int Count { get; set; }
    }
}
