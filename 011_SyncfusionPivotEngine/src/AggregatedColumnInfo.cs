/*
 * Pairs an AxisSet header with a double that may be null.
 */
using System;

namespace Syncfusion.Pivot.Engine
{
    internal class AggregatedColumnInfo
    {
        internal AxisSet Header { get; set; }

        internal System.Nullable<double> Value { get; set; }
    }

}
