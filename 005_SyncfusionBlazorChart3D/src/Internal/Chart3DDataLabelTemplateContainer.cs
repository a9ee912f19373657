/*
 * Renders an HTML overlay for templated data labels, with one positioned div per visible series
 * and that series' template divs inside it. Each wrapper is positioned from the owner chart's
 * element offsets, and each template div uses its own template option's style. InvalidateRender
 * rebuilds the overlay through the component's dispatcher.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor;
using System.Globalization;

namespace Syncfusion.Blazor.Chart3D.Internal
{
    /// <summary>
    /// Represents the container of all visible data label templates.
    /// </summary>
    public class Chart3DDataLabelTemplateContainer : SfOwningComponentBase
    {
        #region Properties
        /// <summary>
        /// Gets or sets the culture information.
        /// </summary>
        private CultureInfo culture { get; set; } = CultureInfo.InvariantCulture;

        /// <summary>
        /// Cascading parameter for accessing the chart instance from external containers.
        /// </summary>
        [CascadingParameter]
        internal SfChart3D Owner { get; set; }

        #endregion

        #region Public Methods

        /// <inheritdoc/>
        protected override void OnInitialized()
        {
            base.OnInitialized();
            // Registers itself on the owner chart. Without a cascaded owner it stays unregistered
            // and renders nothing.
            if (this.Owner != null)
            {
                this.Owner.Chart3DDataLabelTemplateContainer = this;
            }
        }

        /// <inheritdoc/>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (builder == null)
            {
                return;
            }
            base.BuildRenderTree(builder);
            if (this.Owner?.Chart3DSeriesRendererContainer?.Elements != null)
            {
                foreach (var item in this.Owner.Chart3DSeriesRendererContainer.Elements)
                {
                    // A series qualifies only if it is visible and has both a data label renderer
                    // and a series renderer; the series renderer's Index names the wrapper div.
                    if (item.Visible && item.DataLabel.Renderer != null && item.Renderer != null)
                    {
                        // Sequence numbers restart at 0 for each series, and every series emits
                        // the same element structure.
                        var i = 0;
                        builder.OpenElement(i++, "div");
                        builder.AddAttribute(i++, "id", this.GetDatalabelTemplateParentId(item.Renderer.Index));
                        // The wrapper is shifted by the distance between the SVG element and the
                        // chart element. Example: SvgElementOffset.Left 120 and ElementOffset.Left
                        // 100 give left: 20px. Invariant culture keeps '.' as the decimal
                        // separator in the CSS, and pointer-events none lets mouse events pass
                        // through to the chart beneath.
                        builder.AddAttribute(i++, "style", "position: relative; left: " + (this.Owner.SvgElementOffset.Left - this.Owner.ElementOffset.Left).ToString(this.culture) + "px; top: " + (this.Owner.SvgElementOffset.Top - this.Owner.ElementOffset.Top).ToString(this.culture) + "px; pointer-events: none");
                        if (item.DataLabel.Renderer?.templateOptions != null)
                        {
                            foreach (var templateOption in item.DataLabel.Renderer.templateOptions)
                            {
                                // Each template option becomes a child div carrying its own id and
                                // inline style, with the template as its content.
                                builder.OpenElement(i++, "div");
                                builder.AddAttribute(i++, "id", templateOption.Id);
                                builder.AddAttribute(i++, "style", templateOption.style);
                                builder.AddContent(i++, templateOption.Template);
                                builder.CloseElement();
                            }
                        }
                        builder.CloseElement();
                    }
                }
            }
        }

        /// <summary>
        /// Invoke the DataLabelTemplateContainer renderer from the chart renderer to update its position at first render
        /// and to reset its position when the chart size changes.
        /// </summary>
        internal void InvalidateRender()
        {
            // InvokeAsync lets this be called from outside the component's dispatcher.
            this.InvokeAsync(this.StateHasChanged);
        }

        /// <summary>
        /// Gets the id for the datalabel container.
        /// </summary>
        /// <param name="index">Retrieves the index of the series.</param>
        /// <returns>Retrieves the id of the datalabel template container.</returns>
        private string GetDatalabelTemplateParentId(int index)
        {
            // Example: chart ID "chart" and index 2 give "chart-series-2-data-label-collections".
            return this.Owner?.ID + "-series-" + index.ToString() + "-data-label-collections";
        }

        #endregion
    }
}
