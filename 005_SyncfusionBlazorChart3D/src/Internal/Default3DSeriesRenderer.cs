using Microsoft.AspNetCore.Components;

namespace Syncfusion.Blazor.Chart3D.Internal
{
    /// <summary>
    /// Represents the default renderer for Chart3D series.
    /// This class is used to render the series components in the chart.
    /// </summary>
    internal sealed class Default3DSeriesRenderer : Chart3DSeriesRenderer
    {
    }

    /// <summary>
    /// Represents the template options for data labels in a 3D chart.
    /// </summary>
    internal sealed class Chart3DDatalabelTemplateOptions
    {
        /// <summary>
        /// Gets or sets the unique identifier for the template.
        /// </summary>
        public string Id { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the style for the template in render time.
        /// </summary>
        public string style { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the template content for the data label.
        /// </summary>
        public RenderFragment? Template { get; set; }
    }
}
