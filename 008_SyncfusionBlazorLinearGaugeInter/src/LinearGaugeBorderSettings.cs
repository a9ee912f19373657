/*
 * The border settings of the gauge and its parts (colour, width, dash pattern), the container
 * drawn behind the axes and the gauge margin. Each border component puts itself into the part it
 * is nested in; the gauge border, container and margin register with the gauge by key through
 * UpdateChildProperties. Tooltip borders start with a NaN width, which the tooltip code reads as
 * "take the theme's width".
 */
namespace Syncfusion.Blazor.LinearGauge
{
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;

    /// <summary>
    /// Represents a border: colour, width and dash pattern.
    /// </summary>
    public abstract class LinearGaugeBorderSettings : LinearGaugeSettingsBase
    {
        /// <summary>Gets or sets the border colour.</summary>
        [Parameter]
        public string Color { get; set; } = string.Empty;

        /// <summary>Gets or sets the border width.</summary>
        [Parameter]
        public double Width { get; set; }

        /// <summary>Gets or sets the dash pattern of the border.</summary>
        [Parameter]
        public string DashArray { get; set; } = string.Empty;
    }

    /// <summary>
    /// Represents the border of the whole gauge.
    /// </summary>
    public class LinearGaugeBorder : LinearGaugeBorderSettings
    {
        /// <inheritdoc />
        internal override void Register()
        {
            this.LinearGauge?.UpdateChildProperties("Border", this);
        }

        /// <inheritdoc />
        internal override void Unregister()
        {
            if (this.LinearGauge?.Border == this)
            {
                this.LinearGauge.UpdateChildProperties("Border", new LinearGaugeBorder());
            }
        }
    }

    /// <summary>
    /// Represents the border of the container; set inside LinearGaugeContainer.
    /// </summary>
    public class LinearGaugeContainerBorder : LinearGaugeBorderSettings
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LinearGaugeContainerBorder"/> class.
        /// </summary>
        public LinearGaugeContainerBorder()
        {
            this.Width = 1;
        }

        [CascadingParameter]
        private LinearGaugeContainer? ParentContainer { get; set; }

        /// <inheritdoc />
        internal override void Register()
        {
            if (this.ParentContainer != null)
            {
                this.ParentContainer.Border = this;
            }
        }

        /// <inheritdoc />
        internal override void Unregister()
        {
            if (this.ParentContainer?.Border == this)
            {
                this.ParentContainer.Border = new LinearGaugeContainerBorder();
            }
        }
    }

    /// <summary>
    /// Represents the border of a pointer; set inside LinearGaugePointer.
    /// </summary>
    public class LinearGaugePointerBorder : LinearGaugeBorderSettings
    {
        [CascadingParameter]
        private LinearGaugePointer? ParentPointer { get; set; }

        /// <inheritdoc />
        internal override void Register()
        {
            if (this.ParentPointer != null)
            {
                this.ParentPointer.Border = this;
            }
        }

        /// <inheritdoc />
        internal override void Unregister()
        {
            if (this.ParentPointer?.Border == this)
            {
                this.ParentPointer.Border = new LinearGaugePointerBorder();
            }
        }
    }

    /// <summary>
    /// Represents the border of a range; set inside LinearGaugeRange.
    /// </summary>
    public class LinearGaugeRangeBorder : LinearGaugeBorderSettings
    {
        [CascadingParameter]
        private LinearGaugeRange? ParentRange { get; set; }

        /// <inheritdoc />
        internal override void Register()
        {
            if (this.ParentRange != null)
            {
                this.ParentRange.Border = this;
            }
        }

        /// <inheritdoc />
        internal override void Unregister()
        {
            if (this.ParentRange?.Border == this)
            {
                this.ParentRange.Border = new LinearGaugeRangeBorder();
            }
        }
    }

    /// <summary>
    /// Represents the border of pointer tooltips; set inside LinearGaugeTooltipSettings.
    /// </summary>
    public class LinearGaugeTooltipBorder : LinearGaugeBorderSettings
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LinearGaugeTooltipBorder"/> class.
        /// </summary>
        public LinearGaugeTooltipBorder()
        {
            this.Width = double.NaN;
        }

        [CascadingParameter]
        private LinearGaugeTooltipSettings? ParentTooltip { get; set; }

        /// <inheritdoc />
        internal override void Register()
        {
            if (this.ParentTooltip != null)
            {
                this.ParentTooltip.Border = this;
            }
        }

        /// <inheritdoc />
        internal override void Unregister()
        {
            if (this.ParentTooltip?.Border == this)
            {
                this.ParentTooltip.Border = null;
            }
        }
    }

    /// <summary>
    /// Represents the border of range tooltips; set inside LinearGaugeRangeTooltipSettings.
    /// </summary>
    public class LinearGaugeRangeTooltipBorder : LinearGaugeBorderSettings
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LinearGaugeRangeTooltipBorder"/> class.
        /// </summary>
        public LinearGaugeRangeTooltipBorder()
        {
            this.Width = double.NaN;
        }

        [CascadingParameter]
        private LinearGaugeRangeTooltipSettings? ParentRangeTooltip { get; set; }

        /// <inheritdoc />
        internal override void Register()
        {
            if (this.ParentRangeTooltip != null)
            {
                this.ParentRangeTooltip.Border = this;
            }
        }

        /// <inheritdoc />
        internal override void Unregister()
        {
            if (this.ParentRangeTooltip?.Border == this)
            {
                this.ParentRangeTooltip.Border = null;
            }
        }
    }

    /// <summary>
    /// Represents the container drawn behind the axes.
    /// </summary>
    public class LinearGaugeContainer : LinearGaugeSettingsBase
    {
        /// <summary>Gets or sets the container shape.</summary>
        [Parameter]
        public ContainerType Type { get; set; } = ContainerType.Normal;

        /// <summary>Gets or sets the thickness of the container; nothing is drawn while it is 0.</summary>
        [Parameter]
        public double Width { get; set; }

        /// <summary>Gets or sets the length of the container; 0 takes three quarters of the gauge.</summary>
        [Parameter]
        public double Height { get; set; }

        /// <summary>Gets or sets the shift of the container across the axis.</summary>
        [Parameter]
        public double Offset { get; set; }

        /// <summary>Gets or sets the corner radius of a rounded rectangle.</summary>
        [Parameter]
        public double RoundedCornerRadius { get; set; } = 10;

        /// <summary>Gets or sets the fill of the container.</summary>
        [Parameter]
        public string BackgroundColor { get; set; } = "transparent";

        /// <summary>Gets or sets the border of the container.</summary>
        internal LinearGaugeContainerBorder Border { get; set; } = new LinearGaugeContainerBorder();

        /// <inheritdoc />
        protected override void BuildRenderTree(RenderTreeBuilder builder) => this.CascadeChildContent(builder, this);

        /// <inheritdoc />
        internal override void Register()
        {
            this.LinearGauge?.UpdateChildProperties("Container", this);
        }

        /// <inheritdoc />
        internal override void Unregister()
        {
            if (this.LinearGauge?.Container == this)
            {
                this.LinearGauge.UpdateChildProperties("Container", new LinearGaugeContainer());
            }
        }
    }

    /// <summary>
    /// Represents the space between the gauge edge and its drawing.
    /// </summary>
    public class LinearGaugeMargin : LinearGaugeSettingsBase
    {
        /// <summary>Gets or sets the top margin.</summary>
        [Parameter]
        public double Top { get; set; } = 10;

        /// <summary>Gets or sets the bottom margin.</summary>
        [Parameter]
        public double Bottom { get; set; } = 10;

        /// <summary>Gets or sets the left margin.</summary>
        [Parameter]
        public double Left { get; set; } = 10;

        /// <summary>Gets or sets the right margin.</summary>
        [Parameter]
        public double Right { get; set; } = 10;

        /// <inheritdoc />
        internal override void Register()
        {
            this.LinearGauge?.UpdateChildProperties("Margin", this);
        }

        /// <inheritdoc />
        internal override void Unregister()
        {
            if (this.LinearGauge?.Margin == this)
            {
                this.LinearGauge.UpdateChildProperties("Margin", new LinearGaugeMargin());
            }
        }
    }
}
