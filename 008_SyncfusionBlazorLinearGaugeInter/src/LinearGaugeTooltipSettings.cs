/*
 * The tooltip settings of the gauge: LinearGaugeTooltipSettings registers with the gauge under the
 * key "TooltipSettings" and covers pointer tooltips; LinearGaugeRangeTooltipSettings, nested in
 * it, covers range tooltips. Type lists the kinds that show a tooltip ("Pointer", "Range"); it
 * starts with "Pointer". A TooltipTemplate replaces the text with the page's own markup, which the
 * gauge renders inside its tooltip element.
 */
namespace Syncfusion.Blazor.LinearGauge
{
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;

    /// <summary>
    /// Represents the tooltip settings of the gauge.
    /// </summary>
    public class LinearGaugeTooltipSettings : LinearGaugeSettingsBase
    {
        /// <summary>Gets or sets a value indicating whether tooltips are shown.</summary>
        [Parameter]
        public bool Enable { get; set; }

        /// <summary>Gets or sets the value format: a numeric format, or text with "{value}".</summary>
        [Parameter]
        public string Format { get; set; } = string.Empty;

        /// <summary>Gets or sets the tooltip fill.</summary>
        [Parameter]
        public string Fill { get; set; } = string.Empty;

        /// <summary>Gets or sets a template given as a string; set, it drops the text styles.</summary>
        [Parameter]
        public string Template { get; set; } = string.Empty;

        /// <summary>Gets or sets the markup shown instead of the text.</summary>
        [Parameter]
        public RenderFragment? TooltipTemplate { get; set; }

        /// <summary>Gets or sets the kinds of element that show a tooltip: "Pointer" and "Range".</summary>
        [Parameter]
        public string[] Type { get; set; } = new[] { "Pointer" };

        /// <summary>Gets or sets a value indicating whether the tooltip follows the mouse.</summary>
        [Parameter]
        public bool ShowAtMousePosition { get; set; }

        /// <summary>Gets or sets where along a bar pointer the tooltip is anchored.</summary>
        [Parameter]
        public TooltipPosition Position { get; set; } = TooltipPosition.End;

        /// <summary>Gets or sets the tooltip border; null takes the theme's border.</summary>
        internal LinearGaugeTooltipBorder? Border { get; set; }

        /// <summary>Gets or sets the tooltip font; null takes the theme's font.</summary>
        internal LinearGaugeTooltipTextStyle? TextStyle { get; set; }

        /// <summary>Gets or sets the range tooltip settings.</summary>
        internal LinearGaugeRangeTooltipSettings? RangeSettings { get; set; }

        /// <inheritdoc />
        protected override void BuildRenderTree(RenderTreeBuilder builder) => this.CascadeChildContent(builder, this);

        /// <inheritdoc />
        internal override void Register()
        {
            this.LinearGauge?.UpdateChildProperties("TooltipSettings", this);
        }

        /// <inheritdoc />
        internal override void Unregister()
        {
            if (this.LinearGauge?.TooltipSettings == this)
            {
                this.LinearGauge.UpdateChildProperties("TooltipSettings", new LinearGaugeTooltipSettings());
            }
        }
    }

    /// <summary>
    /// Represents the range tooltip settings; set inside LinearGaugeTooltipSettings.
    /// </summary>
    public class LinearGaugeRangeTooltipSettings : LinearGaugeSettingsBase
    {
        [CascadingParameter]
        private LinearGaugeTooltipSettings? ParentTooltip { get; set; }

        /// <summary>Gets or sets the value format.</summary>
        [Parameter]
        public string Format { get; set; } = string.Empty;

        /// <summary>Gets or sets the tooltip fill.</summary>
        [Parameter]
        public string Fill { get; set; } = string.Empty;

        /// <summary>Gets or sets a template given as a string.</summary>
        [Parameter]
        public string? Template { get; set; }

        /// <summary>Gets or sets the markup shown instead of the text.</summary>
        [Parameter]
        public RenderFragment? TooltipTemplate { get; set; }

        /// <summary>Gets or sets a value indicating whether the tooltip follows the mouse.</summary>
        [Parameter]
        public bool ShowAtMousePosition { get; set; }

        /// <summary>Gets or sets where along the range the tooltip is anchored.</summary>
        [Parameter]
        public TooltipPosition Position { get; set; } = TooltipPosition.End;

        /// <summary>Gets or sets the tooltip border.</summary>
        internal LinearGaugeRangeTooltipBorder? Border { get; set; }

        /// <summary>Gets or sets the tooltip font.</summary>
        internal LinearGaugeRangeTooltipTextStyle? TextStyle { get; set; }

        /// <inheritdoc />
        protected override void BuildRenderTree(RenderTreeBuilder builder) => this.CascadeChildContent(builder, this);

        /// <inheritdoc />
        internal override void Register()
        {
            if (this.ParentTooltip != null)
            {
                this.ParentTooltip.RangeSettings = this;
            }
        }

        /// <inheritdoc />
        internal override void Unregister()
        {
            if (this.ParentTooltip?.RangeSettings == this)
            {
                this.ParentTooltip.RangeSettings = null;
            }
        }
    }
}
