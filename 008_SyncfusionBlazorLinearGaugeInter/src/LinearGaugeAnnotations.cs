/*
 * The annotations of the gauge: LinearGaugeAnnotations sends its list to the gauge under the key
 * "Annotations" and each LinearGaugeAnnotation adds itself to it. An annotation shows Content (or
 * ContentTemplate) either at AxisValue on the axis AxisIndex, or by its alignments within the
 * gauge; X and Y shift it in pixels.
 */
namespace Syncfusion.Blazor.LinearGauge
{
    using System.Collections.Generic;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;

    /// <summary>
    /// Represents the collection of annotations.
    /// </summary>
    public class LinearGaugeAnnotations : LinearGaugeSettingsBase
    {
        /// <summary>Gets the annotations in this collection.</summary>
        internal List<LinearGaugeAnnotation> Annotations { get; } = new List<LinearGaugeAnnotation>();

        /// <inheritdoc />
        protected override void BuildRenderTree(RenderTreeBuilder builder) => this.CascadeChildContent(builder, this);

        /// <inheritdoc />
        internal override void Register()
        {
            this.LinearGauge?.UpdateChildProperties("Annotations", this.Annotations);
        }

        /// <inheritdoc />
        internal override void Unregister()
        {
            if (this.LinearGauge?.Annotations == this.Annotations)
            {
                this.LinearGauge.UpdateChildProperties("Annotations", new List<LinearGaugeAnnotation>());
            }
        }
    }

    /// <summary>
    /// Represents an annotation.
    /// </summary>
    public class LinearGaugeAnnotation : LinearGaugeSettingsBase
    {
        [CascadingParameter]
        private LinearGaugeAnnotations? ParentAnnotations { get; set; }

        /// <summary>Gets or sets the text of the annotation.</summary>
        [Parameter]
        public string Content { get; set; }

        /// <summary>Gets or sets the markup of the annotation.</summary>
        [Parameter]
        public RenderFragment? ContentTemplate { get; set; }

        /// <summary>Gets or sets the index of the axis the annotation is placed on.</summary>
        [Parameter]
        public int AxisIndex { get; set; }

        /// <summary>Gets or sets the axis value the annotation is placed at.</summary>
        [Parameter]
        public double AxisValue { get; set; }

        /// <summary>Gets or sets the horizontal shift in pixels.</summary>
        [Parameter]
        public double X { get; set; }

        /// <summary>Gets or sets the vertical shift in pixels.</summary>
        [Parameter]
        public double Y { get; set; }

        /// <summary>Gets or sets the stacking order of the annotation.</summary>
        [Parameter]
        public string ZIndex { get; set; } = "-1";

        /// <summary>Gets or sets the horizontal alignment within the gauge.</summary>
        [Parameter]
        public Placement HorizontalAlignment { get; set; } = Placement.None;

        /// <summary>Gets or sets the vertical alignment within the gauge.</summary>
        [Parameter]
        public Placement VerticalAlignment { get; set; } = Placement.None;

        /// <summary>Gets or sets the font of the annotation.</summary>
        internal LinearGaugeAnnotationFont Font { get; set; } = new LinearGaugeAnnotationFont();

        /// <inheritdoc />
        protected override void BuildRenderTree(RenderTreeBuilder builder) => this.CascadeChildContent(builder, this);

        /// <inheritdoc />
        internal override void Register()
        {
            this.ParentAnnotations?.Annotations.Add(this);
        }

        /// <inheritdoc />
        internal override void Unregister()
        {
            this.ParentAnnotations?.Annotations.Remove(this);
        }
    }
}
