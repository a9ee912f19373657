namespace Syncfusion.Blazor.LinearGauge.Internal
{
    /// <summary>
    /// Represents the visible range configuration for axis bounds, interval, and delta values.
    /// </summary>
    public class VisibleRange
    {
        /// <summary>Delta.</summary>
        internal double Delta { get; set; }

        /// <summary>Interval.</summary>
        internal double Interval { get; set; }

        /// <summary>Max bound value.</summary>
        internal double Max { get; set; }

        /// <summary>Min bound value.</summary>
        internal double Min { get; set; }
    }
}
