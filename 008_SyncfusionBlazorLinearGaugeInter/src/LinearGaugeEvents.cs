/*
 * The events of the gauge. The component sets itself as the gauge's LinearGaugeEvents, which the
 * gauge and its renderers read when they raise an event; changing a handler never redraws.
 */
namespace Syncfusion.Blazor.LinearGauge
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Components;

    /// <summary>
    /// Represents the event handlers of the gauge.
    /// </summary>
    public class LinearGaugeEvents : LinearGaugeSettingsBase
    {
        /// <summary>Gets or sets the handler raised before each layout.</summary>
        [Parameter]
        public EventCallback<LoadEventArgs> OnLoad { get; set; }

        /// <summary>Gets or sets the handler raised after each layout.</summary>
        [Parameter]
        public EventCallback<LoadedEventArgs> Loaded { get; set; }

        /// <summary>Gets or sets the handler raised for each axis label.</summary>
        [Parameter]
        public EventCallback<AxisLabelRenderEventArgs> AxisLabelRendering { get; set; }

        /// <summary>Gets or sets the handler raised for each annotation.</summary>
        [Parameter]
        public EventCallback<AnnotationRenderEventArgs> AnnotationRendering { get; set; }

        /// <summary>Gets or sets the handler raised before a tooltip shows.</summary>
        [Parameter]
        public EventCallback<TooltipRenderEventArgs> TooltipRendering { get; set; }

        /// <summary>Gets or sets the handler raised while a pointer is dragged.</summary>
        [Parameter]
        public EventCallback<PointerDragEventArgs> OnDrag { get; set; }

        /// <summary>Gets or sets the handler raised when a drag starts.</summary>
        [Parameter]
        public EventCallback<PointerDragEventArgs> OnDragStart { get; set; }

        /// <summary>Gets or sets the handler raised when a drag ends.</summary>
        [Parameter]
        public EventCallback<PointerDragEventArgs> OnDragEnd { get; set; }

        /// <summary>Gets or sets the handler raised before a dragged value is applied.</summary>
        [Parameter]
        public EventCallback<ValueChangeEventArgs> ValueChange { get; set; }

        /// <summary>Gets or sets the handler raised on mouse down.</summary>
        [Parameter]
        public EventCallback<MouseEventArgs> OnGaugeMouseDown { get; set; }

        /// <summary>Gets or sets the handler raised on mouse up.</summary>
        [Parameter]
        public EventCallback<MouseEventArgs> OnGaugeMouseUp { get; set; }

        /// <summary>Gets or sets the handler raised when the mouse leaves the gauge.</summary>
        [Parameter]
        public EventCallback<MouseEventArgs> OnGaugeMouseLeave { get; set; }

        /// <summary>Gets or sets the handler raised before printing.</summary>
        [Parameter]
        public EventCallback<PrintEventArgs> OnPrint { get; set; }

        /// <summary>Gets or sets the handler raised when the gauge is resized.</summary>
        [Parameter]
        public EventCallback<ResizeEventArgs> Resizing { get; set; }

        /// <inheritdoc />
        internal override void Register()
        {
            if (this.LinearGauge != null)
            {
                this.LinearGauge.LinearGaugeEvents = this;
            }
        }

        /// <inheritdoc />
        internal override void Unregister()
        {
            if (this.LinearGauge?.LinearGaugeEvents == this)
            {
                this.LinearGauge.LinearGaugeEvents = new LinearGaugeEvents();
            }
        }

        /// <inheritdoc />
        internal override Task OnSettingsChangedAsync(IReadOnlyCollection<string> names)
        {
            return Task.CompletedTask;
        }
    }
}
