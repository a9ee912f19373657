#nullable disable warnings
#pragma warning disable CS0414
#pragma warning disable CS1591

using Syncfusion.Blazor.Internal;

namespace Syncfusion.Blazor.LinearGauge.Internal
{
    /// <summary>
    /// Represents the properties related to the style and position of an annotation.
    /// </summary>
    public class AnnotationSettings
    {
        /// <summary>Gets or sets the left.</summary>
        internal string Left { get; set; }

        /// <summary>Gets or sets the top.</summary>
        internal string Top { get; set; }

        /// <summary>Gets or sets the z index.</summary>
        internal string Zindex { get; set; }

        /// <summary>Gets or sets the position.</summary>
        internal string Position { get; set; }

        /// <summary>Gets or sets the id.</summary>
        internal string Id { get; set; }

        /// <summary>Gets or sets the Accessibility text.</summary>
        internal string Description { get; set; } = "Annotation";

        /// <summary>Gets or sets the annotation content.</summary>
        internal string Text { get; set; }

        /// <summary>Gets or sets the LinearGaugeAnnotationFont.</summary>
        internal LinearGaugeAnnotationFont TextOptions { get; set; }
    }
}
#pragma warning restore CS0414
#pragma warning restore CS1591
