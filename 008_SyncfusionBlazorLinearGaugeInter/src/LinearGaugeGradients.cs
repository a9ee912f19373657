/*
 * Gradient fills for pointers and ranges. A LinearGradient or RadialGradient nested in a
 * LinearGaugePointer or LinearGaugeRange becomes that element's gradient; ColorStop, InnerPosition
 * and OuterPosition nested in a gradient fill it. Values are percentages ("30" or "30%"); the
 * renderers add the percent sign.
 */
namespace Syncfusion.Blazor.LinearGauge
{
    using System.Collections.Generic;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;

    /// <summary>
    /// Represents the part a gradient and its colour stops share: the owning pointer or range.
    /// </summary>
    public abstract class LinearGaugeGradient : LinearGaugeSettingsBase
    {
        [CascadingParameter]
        private protected LinearGaugePointer? ParentPointer { get; set; }

        [CascadingParameter]
        private protected LinearGaugeRange? ParentRange { get; set; }

        /// <summary>Gets or sets the colour stops.</summary>
        internal List<ColorStop> ColorStop { get; set; } = new List<ColorStop>();
    }

    /// <summary>
    /// Represents a linear gradient fill.
    /// </summary>
    public class LinearGradient : LinearGaugeGradient
    {
        /// <summary>Gets or sets where the gradient starts, in percent.</summary>
        [Parameter]
        public string StartValue { get; set; } = string.Empty;

        /// <summary>Gets or sets where the gradient ends, in percent.</summary>
        [Parameter]
        public string EndValue { get; set; } = string.Empty;

        /// <inheritdoc />
        protected override void BuildRenderTree(RenderTreeBuilder builder) => this.CascadeChildContent<LinearGaugeGradient>(builder, this);

        /// <inheritdoc />
        internal override void Register()
        {
            if (this.ParentRange != null)
            {
                this.ParentRange.LinearGradient = this;
            }
            else if (this.ParentPointer != null)
            {
                this.ParentPointer.LinearGradient = this;
            }
        }

        /// <inheritdoc />
        internal override void Unregister()
        {
            if (this.ParentRange?.LinearGradient == this)
            {
                this.ParentRange.LinearGradient = null;
            }
            else if (this.ParentPointer?.LinearGradient == this)
            {
                this.ParentPointer.LinearGradient = null;
            }
        }
    }

    /// <summary>
    /// Represents a radial gradient fill.
    /// </summary>
    public class RadialGradient : LinearGaugeGradient
    {
        /// <summary>Gets or sets the radius, in percent.</summary>
        [Parameter]
        public string Radius { get; set; } = string.Empty;

        /// <summary>Gets or sets the centre of the gradient.</summary>
        internal OuterPosition? OuterPosition { get; set; }

        /// <summary>Gets or sets the focal point of the gradient.</summary>
        internal InnerPosition? InnerPosition { get; set; }

        /// <inheritdoc />
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<CascadingValue<RadialGradient>>(0);
            builder.AddComponentParameter(1, "Value", this);
            builder.AddComponentParameter(2, "IsFixed", true);
            builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(inner => this.CascadeChildContent<LinearGaugeGradient>(inner, this)));
            builder.CloseComponent();
        }

        /// <inheritdoc />
        internal override void Register()
        {
            if (this.ParentRange != null)
            {
                this.ParentRange.RadialGradient = this;
            }
            else if (this.ParentPointer != null)
            {
                this.ParentPointer.RadialGradient = this;
            }
        }

        /// <inheritdoc />
        internal override void Unregister()
        {
            if (this.ParentRange?.RadialGradient == this)
            {
                this.ParentRange.RadialGradient = null;
            }
            else if (this.ParentPointer?.RadialGradient == this)
            {
                this.ParentPointer.RadialGradient = null;
            }
        }
    }

    /// <summary>
    /// Represents a colour stop of a gradient.
    /// </summary>
    public class ColorStop : LinearGaugeSettingsBase
    {
        [CascadingParameter]
        private LinearGaugeGradient? ParentGradient { get; set; }

        /// <summary>Gets or sets the stop colour.</summary>
        [Parameter]
        public string Color { get; set; } = string.Empty;

        /// <summary>Gets or sets the stop opacity.</summary>
        [Parameter]
        public double Opacity { get; set; } = 1;

        /// <summary>Gets or sets where the stop sits, in percent.</summary>
        [Parameter]
        public string Offset { get; set; } = "0%";

        /// <summary>Gets or sets an inline style for the stop.</summary>
        [Parameter]
        public string Style { get; set; } = string.Empty;

        /// <inheritdoc />
        internal override void Register()
        {
            this.ParentGradient?.ColorStop.Add(this);
        }

        /// <inheritdoc />
        internal override void Unregister()
        {
            this.ParentGradient?.ColorStop.Remove(this);
        }
    }

    /// <summary>
    /// Represents a point of a radial gradient: X and Y in percent.
    /// </summary>
    public abstract class LinearGaugeGradientPosition : LinearGaugeSettingsBase
    {
        [CascadingParameter]
        private protected RadialGradient? ParentRadialGradient { get; set; }

        /// <summary>Gets or sets the X position, in percent.</summary>
        [Parameter]
        public string X { get; set; } = "0%";

        /// <summary>Gets or sets the Y position, in percent.</summary>
        [Parameter]
        public string Y { get; set; } = "0%";
    }

    /// <summary>
    /// Represents the centre of a radial gradient.
    /// </summary>
    public class OuterPosition : LinearGaugeGradientPosition
    {
        /// <inheritdoc />
        internal override void Register()
        {
            if (this.ParentRadialGradient != null)
            {
                this.ParentRadialGradient.OuterPosition = this;
            }
        }

        /// <inheritdoc />
        internal override void Unregister()
        {
            if (this.ParentRadialGradient?.OuterPosition == this)
            {
                this.ParentRadialGradient.OuterPosition = null;
            }
        }
    }

    /// <summary>
    /// Represents the focal point of a radial gradient.
    /// </summary>
    public class InnerPosition : LinearGaugeGradientPosition
    {
        /// <inheritdoc />
        internal override void Register()
        {
            if (this.ParentRadialGradient != null)
            {
                this.ParentRadialGradient.InnerPosition = this;
            }
        }

        /// <inheritdoc />
        internal override void Unregister()
        {
            if (this.ParentRadialGradient?.InnerPosition == this)
            {
                this.ParentRadialGradient.InnerPosition = null;
            }
        }
    }
}
