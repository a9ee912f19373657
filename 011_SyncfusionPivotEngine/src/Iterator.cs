/*
 * Holds a list of indexes and an int-to-int SortedList that keeps its keys in ascending order.
 */
using System;
using System.Collections.Generic;

namespace Syncfusion.Pivot.Engine
{
    internal class Iterator
    {
        internal List<int> Index { get; set; }

        internal System.Collections.Generic.SortedList<int, int> IndexObject { get; set; }
    }
}
