/*
 * Pairs a list of SelectedHeader entries with a list of value strings.
 */
using System.Collections.Generic;

namespace Syncfusion.Pivot.Engine
{
    internal class AggregateHeader
    {
        internal List<SelectedHeader> SelectedHeader { get; set; }
        internal List<string> Values { get; set; }
    }

}
