namespace Syncfusion.Blazor.LinearGauge.Internal
{
    /// <summary>
    /// Represents the visible label properties with index, text, and size.
    /// </summary>
    public class VisibleLabel
    {
        /// <summary>Index.</summary>
        internal double Index { get; set; }

        /// <summary>Text.</summary>
        internal string Text { get; set; }

        /// <summary>Size.</summary>
        internal Size Size { get; set; }
    }
}
