/*
 * The enumerations of the linear gauge. They live in Syncfusion.Blazor.LinearGauge because the
 * gauge names Syncfusion.Blazor.LinearGauge.Orientation explicitly and pages import this namespace
 * beside Syncfusion.Blazor. The first member of each is its default value: the axis renderer, for
 * example, treats default(Orientation), which is Horizontal, as the orientation that wants fewer
 * labels per pixel.
 */
namespace Syncfusion.Blazor.LinearGauge
{
    /// <summary>
    /// Specifies the direction in which the axes of the gauge run.
    /// </summary>
    public enum Orientation
    {
        /// <summary>The axes run from left to right.</summary>
        Horizontal,

        /// <summary>The axes run from bottom to top.</summary>
        Vertical,
    }

    /// <summary>
    /// Specifies the shape of the container drawn behind the axes.
    /// </summary>
    public enum ContainerType
    {
        /// <summary>A plain rectangle.</summary>
        Normal,

        /// <summary>A tube with a bulb at the minimum end.</summary>
        Thermometer,

        /// <summary>A rectangle with rounded corners.</summary>
        RoundedRectangle,
    }

    /// <summary>
    /// Specifies how a pointer is drawn.
    /// </summary>
    public enum Point
    {
        /// <summary>A marker shape placed at the value.</summary>
        Marker,

        /// <summary>A bar running from the axis minimum to the value.</summary>
        Bar,
    }

    /// <summary>
    /// Specifies the shape of a marker pointer.
    /// </summary>
    public enum MarkerType
    {
        /// <summary>A triangle whose tip points at the value.</summary>
        Triangle,

        /// <summary>A triangle on the other side of its anchor, tip pointing back at the value.</summary>
        InvertedTriangle,

        /// <summary>A diamond.</summary>
        Diamond,

        /// <summary>A rectangle.</summary>
        Rectangle,

        /// <summary>A circle.</summary>
        Circle,

        /// <summary>An arrow whose head points at the value.</summary>
        Arrow,

        /// <summary>An arrow on the other side of its anchor.</summary>
        InvertedArrow,

        /// <summary>An image taken from the pointer's ImageUrl.</summary>
        Image,

        /// <summary>The pointer's Text.</summary>
        Text,
    }

    /// <summary>
    /// Specifies where an element sits across the axis, or how an annotation is aligned.
    /// </summary>
    public enum Placement
    {
        /// <summary>On the near side.</summary>
        Near,

        /// <summary>In the centre.</summary>
        Center,

        /// <summary>On the far side.</summary>
        Far,

        /// <summary>No alignment; only the offsets place the element.</summary>
        None,
    }

    /// <summary>
    /// Specifies on which side of the axis line ticks, labels, ranges and pointers are drawn.
    /// </summary>
    public enum Position
    {
        /// <summary>Inside the axis line.</summary>
        Inside,

        /// <summary>Outside the axis line.</summary>
        Outside,

        /// <summary>Across the axis line.</summary>
        Cross,

        /// <summary>Chosen by the gauge from the axis side.</summary>
        Auto,
    }

    /// <summary>
    /// Specifies where along a bar or range its tooltip is anchored.
    /// </summary>
    public enum TooltipPosition
    {
        /// <summary>At the start of the element.</summary>
        Start,

        /// <summary>At the end of the element.</summary>
        End,

        /// <summary>At the middle of the element.</summary>
        Center,
    }
}
