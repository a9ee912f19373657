/*
 * Describes one chosen header by name, level, axis, value, unique name and summary type. It nests
 * child headers through ChildMembers, so the entries can form a tree of any depth.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;

namespace Syncfusion.Pivot.Engine
{
    internal class SelectedHeader
    {
        internal string Name { get; set; }

        internal int Level { get; set; }

        internal string Axis { get; set; }

        internal bool IsChild { get; set; }

        internal int ValueCount { get; set; }

        internal List<AxisSet> AggregateHeaders { get; set; }

        internal List<SelectedHeader> ChildMembers { get; set; }

        internal string Value { get; set; }

        internal SummaryTypes Type { get; set; }
        internal string UniqueName { get; set; }
    }
}
