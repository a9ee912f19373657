/*
 * Groups the headers and field options of one axis with an integer position.
 */
using System.Collections.Generic;

namespace Syncfusion.Pivot.Engine
{
    internal class HeadersInfo
    {
        internal string Axis { get; set; }

        internal List<AxisSet> Headers { get; set; }

        internal List<FieldOptions> Fields { get; set; }

        internal int Position { get; set; }
    }
}
