namespace Syncfusion.Blazor.LinearGauge.Internal
{
    /// <summary>
    /// Represents the border properties with color and width.
    /// </summary>
    public class Border
    {
        /// <summary>Color.</summary>
        internal string Color { get; set; }

        /// <summary>Width.</summary>
        internal double Width { get; set; }
    }
}
