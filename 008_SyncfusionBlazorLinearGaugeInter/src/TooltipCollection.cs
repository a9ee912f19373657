/*
 * Holds the settings for one gauge tooltip and has no logic of its own. It carries the anchor
 * location, the stroke, dash and fill of the tooltip and of the range tooltip, and flags for which
 * kind it is. It also keeps two separate sets of font colour, family, style, size, weight and
 * opacity, one for pointer tooltips and one for range tooltips. Every member starts at its type
 * default except TooltipRect, which starts as a new, empty DomRect rather than null. A tooltip
 * with neither font set filled gets null strings and zero opacities.
 */
namespace Syncfusion.Blazor.LinearGauge.Internal
{
    /// <summary>
    /// Represents the tooltip collection properties with positioning and styling.
    /// </summary>
    public class TooltipCollection
    {
        /// <summary>Represents the location.</summary>
        internal Points Location { get; set; }

        /// <summary>Gets or sets the tooltip stroke.</summary>
        internal string TooltipStroke { get; set; }

        /// <summary>Gets or sets the tooltip stroke width.</summary>
        internal double TooltipStrokeWidth { get; set; }

        /// <summary>Gets or sets the tooltip stroke dash array.</summary>
        internal string TooltipStrokeDashArray { get; set; }

        /// <summary>Gets or sets the tooltip color.</summary>
        internal string TooltipColor { get; set; }

        /// <summary>Gets or sets whether the arrow is inverted or not.</summary>
        internal bool ArrowInverted { get; set; }

        /// <summary>Gets or sets whether the tooltip is range or not.</summary>
        internal bool IsRange { get; set; }

        /// <summary>Gets or sets whether the tooltip is pointer or not.</summary>
        internal bool IsPointer { get; set; }

        /// <summary>
        /// Gets or sets whether the tooltip is for the title. It sits beside IsRange and IsPointer,
        /// and nothing in this class stops more than one of these flags being true.
        /// </summary>
        internal bool IsTitle { get; set; }

        /// <summary>Gets or sets the range tooltip start.</summary>
        internal string RangeTooltipStart { get; set; }

        /// <summary>Gets or sets the range tooltip fill.</summary>
        internal string RangeTooltipFill { get; set; }

        /// <summary>Gets or sets the range tooltip stroke.</summary>
        internal string RangeTooltipStroke { get; set; }

        /// <summary>Gets or sets the range tooltip stroke width.</summary>
        internal double RangeTooltipStrokeWidth { get; set; }

        /// <summary>Gets or sets the range tooltip stroke dash array.</summary>
        internal string RangeTooltipStrokeDashArray { get; set; }

        /// <summary>Gets or sets the pointer value.</summary>
        internal string PointerValue { get; set; }

        /// <summary>Gets or sets the pointer font color.</summary>
        internal string PointerFontColor { get; set; }

        /// <summary>Gets or sets the pointer font family.</summary>
        internal string PointerFontFamily { get; set; }

        /// <summary>Gets or sets the pointer font style.</summary>
        internal string PointerFontStyle { get; set; }

        /// <summary>Gets or sets the pointer fontSize.</summary>
        internal string PointerFontSize { get; set; }

        /// <summary>Gets or sets the pointer font weight.</summary>
        internal string PointerFontWeight { get; set; }

        /// <summary>Gets or sets the pointer font opacity.</summary>
        internal double PointerFontOpacity { get; set; }

        /// <summary>Gets or sets the pointer tooltip.</summary>
        internal bool PointerTooltip { get; set; }

        /// <summary>Gets or sets the range font color.</summary>
        internal string RangeFontColor { get; set; }

        /// <summary>Gets or sets the range font family.</summary>
        internal string RangeFontFamily { get; set; }

        /// <summary>Gets or sets the range font style.</summary>
        internal string RangeFontStyle { get; set; }

        /// <summary>Gets or sets the range fontSize.</summary>
        internal string RangeFontSize { get; set; }

        /// <summary>Gets or sets the range font weight.</summary>
        internal string RangeFontWeight { get; set; }

        /// <summary>Gets or sets the range font opacity.</summary>
        internal double RangeFontOpacity { get; set; }

        /// <summary>Gets or sets the range tooltip.</summary>
        internal bool RangeTooltip { get; set; }

        /// <summary>Gets or sets the the tooltip rect.</summary>
        internal DomRect TooltipRect { get; set; } = new DomRect();
    }
}
