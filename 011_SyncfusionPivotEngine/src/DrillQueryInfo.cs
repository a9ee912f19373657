/*
 * Pairs a query string with a collection of related strings.
 */
using System.Collections.Generic;

namespace Syncfusion.Pivot.Engine
{
    internal class DrillQueryInfo
    {
        internal string Query { get; set; }

        internal List<string> Collection { get; set; }
    }
}
