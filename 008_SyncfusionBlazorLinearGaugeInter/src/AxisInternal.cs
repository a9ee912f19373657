#nullable disable warnings
#pragma warning disable CS0414
#pragma warning disable CS1591

using System.Collections.Generic;
using Syncfusion.Blazor.Internal;

namespace Syncfusion.Blazor.LinearGauge.Internal
{
    /// <summary>
    /// Represents the calculated data for the axis internal properties.
    /// </summary>
    public class AxisInternal
    {
        /// <summary>Pointer Value.</summary>
        internal List<double> PointerValue { get; set; }
    }
}
#pragma warning restore CS0414
#pragma warning restore CS1591
