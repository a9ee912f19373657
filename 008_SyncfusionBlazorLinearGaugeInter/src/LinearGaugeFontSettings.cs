/*
 * The font settings of the gauge: one base class holding size, colour, family, weight, style and
 * opacity, and one component per place a font is used (axis labels, title, annotations, marker
 * text, pointer and range tooltips). Empty strings mean "take the theme's value"; the renderers
 * fill them through UpdateFontStyle. GaugeHelper measures text with any of them.
 */
namespace Syncfusion.Blazor.LinearGauge
{
    using Microsoft.AspNetCore.Components;

    /// <summary>
    /// Represents the font settings of a gauge text.
    /// </summary>
    public class LinearGaugeFontSettings : LinearGaugeSettingsBase
    {
        /// <summary>Gets or sets the font size, for example "12px".</summary>
        [Parameter]
        public string Size { get; set; } = string.Empty;

        /// <summary>Gets or sets the text colour.</summary>
        [Parameter]
        public string Color { get; set; } = string.Empty;

        /// <summary>Gets or sets the font family.</summary>
        [Parameter]
        public string FontFamily { get; set; } = string.Empty;

        /// <summary>Gets or sets the font weight.</summary>
        [Parameter]
        public string FontWeight { get; set; } = string.Empty;

        /// <summary>Gets or sets the font style.</summary>
        [Parameter]
        public string FontStyle { get; set; } = string.Empty;

        /// <summary>Gets or sets the text opacity.</summary>
        [Parameter]
        public double Opacity { get; set; } = 1;

        /// <summary>
        /// Sets the size, family, style, weight and colour at once.
        /// </summary>
        /// <returns>This font.</returns>
        internal LinearGaugeFontSettings UpdateFontStyle(string size, string fontFamily, string fontStyle, string fontWeight, string color)
        {
            this.Size = size;
            this.FontFamily = fontFamily;
            this.FontStyle = fontStyle;
            this.FontWeight = fontWeight;
            this.Color = color;
            return this;
        }

        /// <inheritdoc />
        internal override void Register()
        {
        }

        /// <inheritdoc />
        internal override void Unregister()
        {
        }
    }

    /// <summary>
    /// Represents the font of the axis labels; set inside LinearGaugeAxisLabelStyle.
    /// </summary>
    public class LinearGaugeAxisLabelFont : LinearGaugeFontSettings
    {
        [CascadingParameter]
        private LinearGaugeAxisLabelStyle? ParentLabelStyle { get; set; }

        /// <inheritdoc />
        internal override void Register()
        {
            if (this.ParentLabelStyle != null)
            {
                this.ParentLabelStyle.Font = this;
            }
        }

        /// <inheritdoc />
        internal override void Unregister()
        {
            if (this.ParentLabelStyle?.Font == this)
            {
                this.ParentLabelStyle.Font = new LinearGaugeAxisLabelFont();
            }
        }
    }

    /// <summary>
    /// Represents the font of the gauge title.
    /// </summary>
    public class LinearGaugeTitleStyle : LinearGaugeFontSettings
    {
        /// <inheritdoc />
        internal override void Register()
        {
            this.LinearGauge?.UpdateChildProperties("TitleStyle", this);
        }

        /// <inheritdoc />
        internal override void Unregister()
        {
            if (this.LinearGauge?.TitleStyle == this)
            {
                this.LinearGauge.UpdateChildProperties("TitleStyle", new LinearGaugeTitleStyle());
            }
        }
    }

    /// <summary>
    /// Represents the font of an annotation; set inside LinearGaugeAnnotation.
    /// </summary>
    public class LinearGaugeAnnotationFont : LinearGaugeFontSettings
    {
        [CascadingParameter]
        private LinearGaugeAnnotation? ParentAnnotation { get; set; }

        /// <inheritdoc />
        internal override void Register()
        {
            if (this.ParentAnnotation != null)
            {
                this.ParentAnnotation.Font = this;
            }
        }

        /// <inheritdoc />
        internal override void Unregister()
        {
            if (this.ParentAnnotation?.Font == this)
            {
                this.ParentAnnotation.Font = new LinearGaugeAnnotationFont();
            }
        }
    }

    /// <summary>
    /// Represents the font of a text marker; set inside LinearGaugePointer.
    /// </summary>
    public class LinearGaugeMarkerTextStyle : LinearGaugeFontSettings
    {
        [CascadingParameter]
        private LinearGaugePointer? ParentPointer { get; set; }

        /// <summary>
        /// Sets the font family.
        /// </summary>
        /// <param name="fontFamily">The font family.</param>
        /// <returns>This font.</returns>
        internal LinearGaugeMarkerTextStyle UpdateMarkerTextStyle(string fontFamily)
        {
            this.FontFamily = fontFamily;
            return this;
        }

        /// <inheritdoc />
        internal override void Register()
        {
            if (this.ParentPointer != null)
            {
                this.ParentPointer.TextStyle = this;
            }
        }

        /// <inheritdoc />
        internal override void Unregister()
        {
            if (this.ParentPointer?.TextStyle == this)
            {
                this.ParentPointer.TextStyle = null;
            }
        }
    }

    /// <summary>
    /// Represents the font of pointer tooltips; set inside LinearGaugeTooltipSettings.
    /// </summary>
    public class LinearGaugeTooltipTextStyle : LinearGaugeFontSettings
    {
        [CascadingParameter]
        private LinearGaugeTooltipSettings? ParentTooltip { get; set; }

        /// <inheritdoc />
        internal override void Register()
        {
            if (this.ParentTooltip != null)
            {
                this.ParentTooltip.TextStyle = this;
            }
        }

        /// <inheritdoc />
        internal override void Unregister()
        {
            if (this.ParentTooltip?.TextStyle == this)
            {
                this.ParentTooltip.TextStyle = null;
            }
        }
    }

    /// <summary>
    /// Represents the font of range tooltips; set inside LinearGaugeRangeTooltipSettings.
    /// </summary>
    public class LinearGaugeRangeTooltipTextStyle : LinearGaugeFontSettings
    {
        [CascadingParameter]
        private LinearGaugeRangeTooltipSettings? ParentRangeTooltip { get; set; }

        /// <inheritdoc />
        internal override void Register()
        {
            if (this.ParentRangeTooltip != null)
            {
                this.ParentRangeTooltip.TextStyle = this;
            }
        }

        /// <inheritdoc />
        internal override void Unregister()
        {
            if (this.ParentRangeTooltip?.TextStyle == this)
            {
                this.ParentRangeTooltip.TextStyle = null;
            }
        }
    }
}
