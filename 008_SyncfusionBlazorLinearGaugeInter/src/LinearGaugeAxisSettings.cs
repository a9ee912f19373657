/*
 * The axis settings of the gauge: the axis collection and each axis with its line, ticks, label
 * style, ranges and pointers. LinearGaugeAxes sends its list to the gauge under the key "Axes";
 * each axis, range and pointer adds itself to the list of the collection it is nested in, in the
 * order they are first rendered. An axis keeps AxisValues.PointerValue with one entry per pointer,
 * which the pointer renderer fills with the clamped values. A pointer copies PointerValue into
 * CurrentValue; when only PointerValue changes, it hands the value to SfLinearGauge.SetPointerValue,
 * which moves that pointer, and any other change redraws the gauge.
 */
namespace Syncfusion.Blazor.LinearGauge
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using Syncfusion.Blazor.LinearGauge.Internal;

    /// <summary>
    /// Represents the collection of gauge axes.
    /// </summary>
    public class LinearGaugeAxes : LinearGaugeSettingsBase
    {
        /// <summary>Gets the axes in this collection.</summary>
        internal List<LinearGaugeAxis> Axes { get; } = new List<LinearGaugeAxis>();

        /// <inheritdoc />
        protected override void BuildRenderTree(RenderTreeBuilder builder) => this.CascadeChildContent(builder, this);

        /// <inheritdoc />
        internal override void Register()
        {
            this.LinearGauge?.UpdateChildProperties("Axes", this.Axes);
        }

        /// <inheritdoc />
        internal override void Unregister()
        {
            if (this.LinearGauge?.Axes == this.Axes)
            {
                this.LinearGauge.UpdateChildProperties("Axes", new List<LinearGaugeAxis>());
            }
        }
    }

    /// <summary>
    /// Represents one axis of the gauge.
    /// </summary>
    public class LinearGaugeAxis : LinearGaugeSettingsBase
    {
        [CascadingParameter]
        private LinearGaugeAxes? ParentAxes { get; set; }

        /// <summary>Gets or sets the axis minimum.</summary>
        [Parameter]
        public double Minimum { get; set; }

        /// <summary>Gets or sets the axis maximum.</summary>
        [Parameter]
        public double Maximum { get; set; } = 100;

        /// <summary>Gets or sets a value indicating whether the axis runs from maximum to minimum.</summary>
        [Parameter]
        public bool IsInversed { get; set; }

        /// <summary>Gets or sets a value indicating whether the axis is drawn on the opposite side.</summary>
        [Parameter]
        public bool OpposedPosition { get; set; }

        /// <summary>Gets or sets a value indicating whether the maximum gets a label when the interval misses it.</summary>
        [Parameter]
        public bool ShowLastLabel { get; set; }

        /// <summary>Gets or sets the axis line.</summary>
        internal LinearGaugeLine Line { get; set; } = new LinearGaugeLine();

        /// <summary>Gets or sets the major ticks.</summary>
        internal LinearGaugeMajorTicks MajorTicks { get; set; } = new LinearGaugeMajorTicks();

        /// <summary>Gets or sets the minor ticks.</summary>
        internal LinearGaugeMinorTicks MinorTicks { get; set; } = new LinearGaugeMinorTicks();

        /// <summary>Gets or sets the label style.</summary>
        internal LinearGaugeAxisLabelStyle LabelStyle { get; set; } = new LinearGaugeAxisLabelStyle();

        /// <summary>Gets or sets the pointers of the axis.</summary>
        internal List<LinearGaugePointer> Pointers { get; set; } = new List<LinearGaugePointer>();

        /// <summary>Gets or sets the ranges of the axis.</summary>
        internal List<LinearGaugeRange> Ranges { get; set; } = new List<LinearGaugeRange>();

        /// <summary>Gets or sets the values computed for the axis, one pointer value per pointer.</summary>
        internal AxisInternal AxisValues { get; set; } = new AxisInternal { PointerValue = new List<double>() };

        /// <inheritdoc />
        protected override void BuildRenderTree(RenderTreeBuilder builder) => this.CascadeChildContent(builder, this);

        /// <summary>
        /// Adds a pointer and its value entry.
        /// </summary>
        /// <param name="pointer">The pointer.</param>
        internal void AddPointer(LinearGaugePointer pointer)
        {
            this.Pointers.Add(pointer);
            this.AxisValues.PointerValue.Add(pointer.CurrentValue);
        }

        /// <summary>
        /// Removes a pointer and its value entry.
        /// </summary>
        /// <param name="pointer">The pointer.</param>
        internal void RemovePointer(LinearGaugePointer pointer)
        {
            int index = this.Pointers.IndexOf(pointer);
            if (index >= 0)
            {
                this.Pointers.RemoveAt(index);
                this.AxisValues.PointerValue.RemoveAt(index);
            }
        }

        /// <inheritdoc />
        internal override void Register()
        {
            this.ParentAxes?.Axes.Add(this);
        }

        /// <inheritdoc />
        internal override void Unregister()
        {
            this.ParentAxes?.Axes.Remove(this);
        }
    }

    /// <summary>
    /// Represents the line of an axis.
    /// </summary>
    public class LinearGaugeLine : LinearGaugeSettingsBase
    {
        [CascadingParameter]
        private LinearGaugeAxis? ParentAxis { get; set; }

        /// <summary>Gets or sets the line thickness; 0 hides the line.</summary>
        [Parameter]
        public double Width { get; set; } = 2;

        /// <summary>Gets or sets the line length; 0 takes the container length.</summary>
        [Parameter]
        public double Height { get; set; }

        /// <summary>Gets or sets the shift of the line across the axis.</summary>
        [Parameter]
        public double Offset { get; set; }

        /// <summary>Gets or sets the line colour.</summary>
        [Parameter]
        public string Color { get; set; } = string.Empty;

        /// <summary>Gets or sets the dash pattern of the line and major ticks.</summary>
        [Parameter]
        public string DashArray { get; set; } = string.Empty;

        /// <inheritdoc />
        internal override void Register()
        {
            if (this.ParentAxis != null)
            {
                this.ParentAxis.Line = this;
            }
        }

        /// <inheritdoc />
        internal override void Unregister()
        {
            if (this.ParentAxis?.Line == this)
            {
                this.ParentAxis.Line = new LinearGaugeLine();
            }
        }
    }

    /// <summary>
    /// Represents the ticks of an axis; the base of the major and minor ticks.
    /// </summary>
    public abstract class LinearGaugeTicks : LinearGaugeSettingsBase
    {
        /// <summary>Gets or sets the tick interval; 0 lets the gauge choose one.</summary>
        [Parameter]
        public double Interval { get; set; }

        /// <summary>Gets or sets the tick length; -1 takes the default length.</summary>
        [Parameter]
        public double Height { get; set; } = -1;

        /// <summary>Gets or sets the tick stroke width; -1 takes the default width.</summary>
        [Parameter]
        public double Width { get; set; } = -1;

        /// <summary>Gets or sets the tick colour.</summary>
        [Parameter]
        public string Color { get; set; } = string.Empty;

        /// <summary>Gets or sets the shift of the ticks across the axis.</summary>
        [Parameter]
        public double Offset { get; set; }

        /// <summary>Gets or sets the side of the axis line the ticks are drawn on.</summary>
        [Parameter]
        public Position Position { get; set; } = Position.Auto;

        [CascadingParameter]
        private protected LinearGaugeAxis? ParentAxis { get; set; }

        /// <summary>
        /// Sets the tick length the layout resolved.
        /// </summary>
        /// <param name="height">The tick length.</param>
        internal void UpdateValue(double height)
        {
            this.Height = height;
        }
    }

    /// <summary>
    /// Represents the major ticks of an axis.
    /// </summary>
    public class LinearGaugeMajorTicks : LinearGaugeTicks
    {
        /// <inheritdoc />
        internal override void Register()
        {
            if (this.ParentAxis != null)
            {
                this.ParentAxis.MajorTicks = this;
            }
        }

        /// <inheritdoc />
        internal override void Unregister()
        {
            if (this.ParentAxis?.MajorTicks == this)
            {
                this.ParentAxis.MajorTicks = new LinearGaugeMajorTicks();
            }
        }
    }

    /// <summary>
    /// Represents the minor ticks of an axis.
    /// </summary>
    public class LinearGaugeMinorTicks : LinearGaugeTicks
    {
        /// <inheritdoc />
        internal override void Register()
        {
            if (this.ParentAxis != null)
            {
                this.ParentAxis.MinorTicks = this;
            }
        }

        /// <inheritdoc />
        internal override void Unregister()
        {
            if (this.ParentAxis?.MinorTicks == this)
            {
                this.ParentAxis.MinorTicks = new LinearGaugeMinorTicks();
            }
        }
    }

    /// <summary>
    /// Represents the label style of an axis.
    /// </summary>
    public class LinearGaugeAxisLabelStyle : LinearGaugeSettingsBase
    {
        [CascadingParameter]
        private LinearGaugeAxis? ParentAxis { get; set; }

        /// <summary>Gets or sets the label format; "{value}" stands for the number.</summary>
        [Parameter]
        public string Format { get; set; } = string.Empty;

        /// <summary>Gets or sets the shift of the labels across the axis.</summary>
        [Parameter]
        public double Offset { get; set; }

        /// <summary>Gets or sets the side of the axis the labels are drawn on.</summary>
        [Parameter]
        public Position Position { get; set; } = Position.Auto;

        /// <summary>Gets or sets a value indicating whether each label takes the colour of its range.</summary>
        [Parameter]
        public bool UseRangeColor { get; set; }

        /// <summary>Gets or sets the label font.</summary>
        internal LinearGaugeAxisLabelFont Font { get; set; } = new LinearGaugeAxisLabelFont();

        /// <inheritdoc />
        protected override void BuildRenderTree(RenderTreeBuilder builder) => this.CascadeChildContent(builder, this);

        /// <inheritdoc />
        internal override void Register()
        {
            if (this.ParentAxis != null)
            {
                this.ParentAxis.LabelStyle = this;
            }
        }

        /// <inheritdoc />
        internal override void Unregister()
        {
            if (this.ParentAxis?.LabelStyle == this)
            {
                this.ParentAxis.LabelStyle = new LinearGaugeAxisLabelStyle();
            }
        }
    }

    /// <summary>
    /// Represents the collection of ranges of an axis.
    /// </summary>
    public class LinearGaugeRanges : LinearGaugeSettingsBase
    {
        [CascadingParameter]
        internal LinearGaugeAxis? ParentAxis { get; set; }

        /// <inheritdoc />
        protected override void BuildRenderTree(RenderTreeBuilder builder) => this.CascadeChildContent(builder, this);

        /// <inheritdoc />
        internal override void Register()
        {
        }

        /// <inheritdoc />
        internal override void Unregister()
        {
            this.ParentAxis?.Ranges.Clear();
        }
    }

    /// <summary>
    /// Represents a coloured range of an axis.
    /// </summary>
    public class LinearGaugeRange : LinearGaugeSettingsBase
    {
        [CascadingParameter]
        private LinearGaugeRanges? ParentRanges { get; set; }

        /// <summary>Gets or sets the start value.</summary>
        [Parameter]
        public double Start { get; set; }

        /// <summary>Gets or sets the end value.</summary>
        [Parameter]
        public double End { get; set; }

        /// <summary>Gets or sets the width at the start value.</summary>
        [Parameter]
        public double StartWidth { get; set; } = 10;

        /// <summary>Gets or sets the width at the end value.</summary>
        [Parameter]
        public double EndWidth { get; set; } = 10;

        /// <summary>Gets or sets the fill; empty takes the palette colour.</summary>
        [Parameter]
        public string Color { get; set; } = string.Empty;

        /// <summary>Gets or sets the shift of the range across the axis, in pixels or percent.</summary>
        [Parameter]
        public string Offset { get; set; } = "0";

        /// <summary>Gets or sets the side of the axis line the range is drawn on.</summary>
        [Parameter]
        public Position Position { get; set; } = Position.Outside;

        /// <summary>Gets or sets the border of the range.</summary>
        internal LinearGaugeRangeBorder Border { get; set; } = new LinearGaugeRangeBorder();

        /// <summary>Gets or sets the linear gradient fill.</summary>
        internal LinearGradient? LinearGradient { get; set; }

        /// <summary>Gets or sets the radial gradient fill.</summary>
        internal RadialGradient? RadialGradient { get; set; }

        /// <inheritdoc />
        protected override void BuildRenderTree(RenderTreeBuilder builder) => this.CascadeChildContent(builder, this);

        /// <inheritdoc />
        internal override void Register()
        {
            this.ParentRanges?.ParentAxis?.Ranges.Add(this);
        }

        /// <inheritdoc />
        internal override void Unregister()
        {
            this.ParentRanges?.ParentAxis?.Ranges.Remove(this);
        }
    }

    /// <summary>
    /// Represents the collection of pointers of an axis.
    /// </summary>
    public class LinearGaugePointers : LinearGaugeSettingsBase
    {
        [CascadingParameter]
        internal LinearGaugeAxis? ParentAxis { get; set; }

        /// <inheritdoc />
        protected override void BuildRenderTree(RenderTreeBuilder builder) => this.CascadeChildContent(builder, this);

        /// <inheritdoc />
        internal override void Register()
        {
        }

        /// <inheritdoc />
        internal override void Unregister()
        {
            this.ParentAxis?.Pointers.Clear();
            this.ParentAxis?.AxisValues.PointerValue.Clear();
        }
    }

    /// <summary>
    /// Represents a pointer of an axis.
    /// </summary>
    public class LinearGaugePointer : LinearGaugeSettingsBase
    {
        [CascadingParameter]
        private LinearGaugePointers? ParentPointers { get; set; }

        /// <summary>Gets or sets the value the pointer shows.</summary>
        [Parameter]
        public double PointerValue { get; set; }

        /// <summary>Gets or sets how the pointer is drawn.</summary>
        [Parameter]
        public Point Type { get; set; } = Point.Marker;

        /// <summary>Gets or sets the marker shape.</summary>
        [Parameter]
        public MarkerType MarkerType { get; set; } = MarkerType.InvertedTriangle;

        /// <summary>Gets or sets where the marker sits across the axis when Position is Auto.</summary>
        [Parameter]
        public Placement Placement { get; set; } = Placement.Far;

        /// <summary>Gets or sets the side of the axis line the pointer is drawn on.</summary>
        [Parameter]
        public Position Position { get; set; } = Position.Auto;

        /// <summary>Gets or sets the pointer width; nothing is drawn while it is 0.</summary>
        [Parameter]
        public double Width { get; set; } = 20;

        /// <summary>Gets or sets the pointer height.</summary>
        [Parameter]
        public double Height { get; set; } = 20;

        /// <summary>Gets or sets the pointer opacity.</summary>
        [Parameter]
        public double Opacity { get; set; } = 1;

        /// <summary>Gets or sets the fill; empty takes the theme colour.</summary>
        [Parameter]
        public string Color { get; set; } = string.Empty;

        /// <summary>Gets or sets the shift of the pointer across the axis.</summary>
        [Parameter]
        public string Offset { get; set; } = "0";

        /// <summary>Gets or sets a value indicating whether the pointer can be dragged.</summary>
        [Parameter]
        public bool EnableDrag { get; set; }

        /// <summary>Gets or sets the duration of the value change animation in milliseconds; 0 moves at once.</summary>
        [Parameter]
        public double AnimationDuration { get; set; }

        /// <summary>Gets or sets the image of an Image marker.</summary>
        [Parameter]
        public string ImageUrl { get; set; } = string.Empty;

        /// <summary>Gets or sets the text of a Text marker.</summary>
        [Parameter]
        public string Text { get; set; } = string.Empty;

        /// <summary>Gets or sets the corner radius of a bar pointer.</summary>
        [Parameter]
        public double RoundedCornerRadius { get; set; } = 10;

        /// <summary>Gets or sets the font of a Text marker.</summary>
        internal LinearGaugeMarkerTextStyle? TextStyle { get; set; }

        /// <summary>Gets or sets the border of the pointer.</summary>
        internal LinearGaugePointerBorder Border { get; set; } = new LinearGaugePointerBorder();

        /// <summary>Gets or sets the linear gradient fill.</summary>
        internal LinearGradient? LinearGradient { get; set; }

        /// <summary>Gets or sets the radial gradient fill.</summary>
        internal RadialGradient? RadialGradient { get; set; }

        /// <summary>Gets or sets the value the gauge draws the pointer at.</summary>
        internal double CurrentValue { get; set; }

        /// <summary>Gets or sets the value the next animation starts from.</summary>
        internal double PreviousValue { get; set; }

        /// <inheritdoc />
        protected override void BuildRenderTree(RenderTreeBuilder builder) => this.CascadeChildContent(builder, this);

        /// <inheritdoc />
        internal override void Register()
        {
            this.CurrentValue = this.PointerValue;
            this.ParentPointers?.ParentAxis?.AddPointer(this);
        }

        /// <inheritdoc />
        internal override void Unregister()
        {
            this.ParentPointers?.ParentAxis?.RemovePointer(this);
        }

        /// <inheritdoc />
        internal override async Task OnSettingsChangedAsync(IReadOnlyCollection<string> names)
        {
            LinearGaugeAxis? axis = this.ParentPointers?.ParentAxis;
            int axisIndex = axis != null && this.LinearGauge != null ? this.LinearGauge.Axes.IndexOf(axis) : -1;
            if (names.Count == 1 && names.Contains(nameof(this.PointerValue)) && axisIndex >= 0)
            {
                // Only the value moved: the gauge moves this pointer without a full layout.
                this.CurrentValue = this.PointerValue;
                await this.LinearGauge!.SetPointerValue(axisIndex, axis!.Pointers.IndexOf(this), this.PointerValue).ConfigureAwait(true);
            }
            else
            {
                this.CurrentValue = names.Contains(nameof(this.PointerValue)) ? this.PointerValue : this.CurrentValue;
                await base.OnSettingsChangedAsync(names).ConfigureAwait(true);
            }
        }
    }
}
