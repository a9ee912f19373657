/*
 * Renders a linear gauge as an SVG inside a div, computing layout through renderer objects and
 * leaving measurement, animation, dragging, printing and image export to browser script reached
 * through JS interop. Parameters are copied into private fields so OnGaugeParametersSet can spot
 * real changes and call PropertyChangeHandler, which flags a refresh that OnAfterRenderAsync turns
 * into ComponentRender, UpdateCollection and ClientSideFunctions. The first pass runs in
 * OnAfterScriptRendered instead: it initializes the script, measures the host and renders with
 * IsFirstRender set, so pointers animate from the axis minimum. Script events come back through
 * the JSInvokable methods, and shared flags decide which redraw and animation run next.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using Syncfusion.Blazor;
using Syncfusion.Blazor.Internal.Export;
using Syncfusion.Blazor.LinearGauge.Internal;
using Syncfusion.Blazor.Internal;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Syncfusion.PdfExport;
using Internal = Syncfusion.Blazor.LinearGauge.Internal;

namespace Syncfusion.Blazor.LinearGauge
{
    /// <summary>
    /// Represents the linear gauge component.
    /// </summary>
    public class SfLinearGauge : SfBaseComponent
    {
        /// <summary>
        /// Gets or sets the id of the root element which is going to render. 
        /// </summary>
        [Parameter]
        public string ID { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets a value indicating whether to allow the margin of the control.
        /// </summary>
        [Parameter]
        public bool AllowMargin { get; set; } = true;

        /// <summary>
        /// Gets or sets the background color of the control.
        /// </summary>
        [Parameter]
        public string Background { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the description of the control.
        /// </summary>
        [Parameter]
        public string Description { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the format to apply for the labels.
        /// </summary>
        [Parameter]
        public string Format { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the height of the gauge.
        /// </summary>
        [Parameter]
        public string Height { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the orientation of the control.
        /// </summary>
        [Parameter]
        public Orientation Orientation { get; set; } = Orientation.Vertical;

        /// <summary>
        /// Gets or sets the tab index to control.
        /// </summary>
        [Parameter]
        public int TabIndex { get; set; } = 1;

        /// <summary>
        /// Gets or sets the title of the control.
        /// </summary>
        [Parameter]
        public string Title { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the width of the control.
        /// </summary>
        [Parameter]
        public string Width { get; set; } = string.Empty;

        // Private fields
        #region "Private fields"

        /// <summary>
        /// Storing the background color.
        /// </summary>
        private string background = string.Empty;

        /// <summary>
        /// Storing the format.
        /// </summary>
        private string format = string.Empty;

        /// <summary>
        /// Storing the height.
        /// </summary>
        private string height = string.Empty;

        /// <summary>
        /// Storing the orientation.
        /// </summary>
        private Orientation orientation = Orientation.Vertical;

        /// <summary>
        /// Storing the title.
        /// </summary>
        private string title = string.Empty;

        /// <summary>
        /// Storing the width.
        /// </summary>
        private string width = string.Empty;

        /// <summary>
        /// Used to use string comparison method in IndexOf().
        /// </summary>
        private StringComparison comparison = StringComparison.InvariantCulture;

        /// <summary>
        /// Used to set axisIndex.
        /// </summary>
        private double setPointerAxisIndex = double.NaN;

        /// <summary>
        /// Storing the image export option.
        /// </summary>
        private bool allowImageExport;

        /// <summary>
        /// Storing the PDF export option.
        /// </summary>
        private bool allowPdfExport;

        /// <summary>
        /// Storing the print option.
        /// </summary>
        private bool allowPrint;

        /// <summary>
        /// Storing the margin option.
        /// </summary>
        private bool allowMargin;

        /// <summary>
        /// Storing the theme.
        /// </summary>
        private Theme theme;

        /// <summary>
        /// Storing the grouping separator option.
        /// </summary>
        private bool enableGroupingSeparator;

        /// <summary>
        /// Gets or sets a value indicating whether the client side functions are to be called.
        /// </summary>
        private bool allowClientSideCall;

        /// <summary>
        /// Gets or sets a value indicating whether the animation is completed.
        /// </summary>
        private bool isAnimationCompleted;

        /// <summary>
        /// Gets or sets a value indicating whether the initial rendering is completed.
        /// </summary>
        private bool isInitialRenderCompleted;

        #endregion

        // Syncfusion Blazor Properties
        #region "Properties"

        /// <summary>
        /// Holds the value of title style properties.
        /// </summary>
        internal LinearGaugeTitleStyle TitleStyle { get; set; } = new LinearGaugeTitleStyle();

        /// <summary>
        /// Holds the values of tool tips.
        /// </summary>
        internal LinearGaugeTooltipSettings TooltipSettings { get; set; } = new LinearGaugeTooltipSettings();

        /// <summary>
        /// Used to access the value of annotation items.
        /// </summary>
        internal List<LinearGaugeAnnotation> Annotations { get; set; } = new List<LinearGaugeAnnotation>();

        /// <summary>
        /// Used to access the values of LinearGaugeAxis.
        /// </summary>
        internal List<LinearGaugeAxis> Axes { get; set; } = new List<LinearGaugeAxis>();

        /// <summary>
        /// Gets or sets the left, right, top and bottom border property of control.
        /// </summary>
        internal LinearGaugeBorder Border { get; set; } = new LinearGaugeBorder();

        /// <summary>
        /// Used to access the values of LinearGaugeContainer.
        /// </summary>
        internal LinearGaugeContainer Container { get; set; } = new LinearGaugeContainer();

        /// <summary>
        /// Gets or sets the content to be rendered inside the component.
        /// </summary>
        [Parameter]
        public RenderFragment? ChildContent { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the image export is enabled. By default, it is false.
        /// </summary>
        [Parameter]
        public bool AllowImageExport { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the PDF export is enabled. By default, it is false.
        /// </summary>
        [Parameter]
        public bool AllowPdfExport { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the printing option is enabled. By default, it is false.
        /// </summary>
        [Parameter]
        public bool AllowPrint { get; set; }

        /// <summary>
        /// Gets or sets the range palettes to control.
        /// </summary>
        [Parameter]
        public string[] RangePalettes { get; set; }

        /// <summary>
        /// Gets or sets the theme of the gauge.
        /// </summary>
        [Parameter]
        public Theme Theme { get; set; }

        /// <summary>
        /// Gets or sets the culture to the control.
        /// </summary>
        internal CultureInfo Culture { get; set; } = CultureInfo.InvariantCulture;

        /// <summary>
        /// Gets or sets a value indicating whether to group the labels.
        /// </summary>
        [Parameter]
        public bool EnableGroupingSeparator { get; set; }

        /// <summary>
        /// Holds value of Margin properties.
        /// </summary>
        internal LinearGaugeMargin Margin { get; set; } = new LinearGaugeMargin();

        /// <summary>
        /// Used to access the values of gauge events.
        /// </summary>
        internal LinearGaugeEvents LinearGaugeEvents { get; set; } = new LinearGaugeEvents();

        /// <summary>
        /// Gets or sets the duration of the gauge rendering animation.
        /// </summary>
        [Parameter]
        public double AnimationDuration { get; set; }

        /// <summary>
        /// Used to store the width of svg.
        /// </summary>
        private string svgWidth;

        /// <summary>
        /// Used to store the height of svg.
        /// </summary>
        private string svgHeight;

        /// <summary>
        /// Used to access the gauge axis renderer.
        /// </summary>
        internal Internal.AxisRenderer AxisRender { get; set; } = new Internal.AxisRenderer();

        /// <summary>
        /// Used to access the gauge pointer renderer.
        /// </summary>
        internal Internal.PointerRenderer Pointer { get; set; } = new Internal.PointerRenderer();

        /// <summary>
        /// Gets or sets a value indicating whether animation is enabled during pointer value change
        /// </summary>
        internal bool AllowPointerAnimation { get; set; } = true;

        /// <summary>
        /// Used to access values of tooltips in gauge.
        /// </summary>
        internal Internal.TooltipRenderer Tooltip { get; set; } = new Internal.TooltipRenderer();

        /// <summary>
        /// Gets or sets a value indicating whether enable the animation.
        /// </summary>
        internal bool AllowAnimation { get; set; }

        /// <summary>
        /// Gets or sets the reference of the root element.
        /// </summary>
        internal ElementReference Element { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether property changed.
        /// </summary>
        internal bool IsPropertyChanged { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether refresh.
        /// </summary>
        internal bool IsRefreshed { get; set; }

        /// <summary>
        /// Used to access the information of browser.
        /// </summary>
        internal BrowserType ElementInfo { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether window is resizing.
        /// </summary>
        internal bool IsResize { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether control is initially rendering.
        /// </summary>
        internal bool IsFirstRender { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether pointer value changing.
        /// </summary>
        internal bool IsPointerValueChange { get; set; }

        /// <summary>
        /// Used to access the dot net instance while perform the events for client side interaction with user.
        /// </summary>
        internal DotNetObjectReference<object> LinearGaugeDotNetReference { get; set; }

        #endregion

        #region "Constructor"

        /// <summary>
        /// Initializes a new instance of the <see cref="SfLinearGauge"/> class. 
        /// </summary>
        public SfLinearGauge()
        {
            // Starting with an empty array keeps RangePalettes non-null when the page supplies no
            // palette, so code reading it never meets null.
            RangePalettes = Array.Empty<string>();
        }

        #endregion "Constructor"

        /// <inheritdoc />
        internal override async Task OnAfterScriptRendered()
        {
            // Every awaited step below may run while the component is being torn down or the
            // circuit is gone, so those specific exceptions are swallowed and the method simply
            // stops.
            try
            {
                // First-time path: no browser measurement exists yet and the axis renderer has
                // never been given a size. Later calls, such as after a static server render that
                // already filled ElementInfo, take the else branch.
                if (ElementInfo == null && AxisRender != null && AxisRender.AvailableSize == null)
                {
                    // A fresh object reference lets the script call the JSInvokable methods of
                    // this instance; the script later asks for it to be released through
                    // DisposeDotNetReference.
                    LinearGaugeDotNetReference = DotNetObjectReference.Create<object>(this);
                    var instance = this.GetInstance();
                    // The script receives the root element, the raw Height and Width strings from
                    // GetInstance, the object reference, no inline style and the initial animation
                    // flag, and returns the measured size of the host.
                    ElementInfo = await InvokeMethod<BrowserType>("sfBlazor.LinearGauge.initialize", false, new object[] { this.Element, instance, LinearGaugeDotNetReference!, null, AllowAnimation }).ConfigureAwait(true);
                    // When the script returns nothing, the size falls back to the parameters,
                    // using 600 by 450 as the base for percentages: Width "50%" gives 300, Height
                    // "200px" gives 200, and an empty Height gives 450.
                    if (ElementInfo == null)
                    {
                        ElementInfo = new BrowserType();
                        ElementInfo.Width = !string.IsNullOrEmpty(Width) ? StringToNumber(Width, 600) : 600;
                        ElementInfo.Height = !string.IsNullOrEmpty(Height) ? StringToNumber(Height, 450) : 450;
                    }

                    // IsFirstRender makes PointerAnimation start every pointer from its axis
                    // minimum and keeps OnAfterRenderAsync from redrawing until
                    // ClientSideFunctions clears it.
                    IsFirstRender = true;
                    if (!IsDisposed)
                    {
                        // The gauge is laid out and drawn before the drag flags are sent, and each
                        // step is skipped if disposal happened during the previous await.
                        await this.ComponentRender().ConfigureAwait(true);
                    }

                    if (!IsDisposed)
                    {
                        await this.UpdateCollection().ConfigureAwait(true);
                    }
                }
                else
                {
                    // The size is already known, so the script is initialized with the inline size
                    // style from GetStyle and its returned measurement is ignored; ElementInfo
                    // keeps its current value.
                    LinearGaugeDotNetReference = DotNetObjectReference.Create<object>(this);
                    await InvokeMethod<BrowserType>("sfBlazor.LinearGauge.initialize", false, new object[] { this.Element, this.GetInstance(), LinearGaugeDotNetReference!, this.GetStyle(), AllowAnimation }).ConfigureAwait(true);
                    if (!IsDisposed)
                    {
                        await this.UpdateCollection().ConfigureAwait(true);
                    }
                }

                // Arming the one-shot flag and consuming it at once runs the pointer or initial
                // animation exactly once for this first render.
                allowClientSideCall = true;
                await this.ClientSideFunctions().ConfigureAwait(true);
            }
            catch (Exception ex) when (ex is ObjectDisposedException || ex is InvalidOperationException || ex is TaskCanceledException || ex is JSDisconnectedException)
            {
            }
        }

        /// <summary>
        /// Determines whether allow client Side Functions method.
        /// </summary>
        /// <returns>The <see cref="Task"/> representing the asynchronous operation.</returns>
        private async Task ClientSideFunctions()
        {
            // One-shot gate: the flag is cleared before awaiting, so a second caller arriving
            // while the animation starts finds it false and does nothing.
            if (allowClientSideCall)
            {
                allowClientSideCall = false;
                await this.InitiateAnimation().ConfigureAwait(false);
                // Clearing IsFirstRender only after the animation means later animations start
                // from each pointer's PreviousValue instead of the axis minimum, and lets
                // OnAfterRenderAsync handle later refreshes.
                IsFirstRender = false;
            }
        }

        /// <summary>
        /// Dispose method.
        /// </summary>
        /// <param name="disposing">The disposing.</param>
        protected override void Dispose(bool disposing)
        {
            // UnWireEvents calls the script's dispose only when IsDisposed is true, so local
            // cleanup follows the base disposal.
            base.Dispose(disposing);
            if (disposing)
            {
                try
                {
                    this.UnWireEvents();
                    // The renderer references and measured size are dropped; AxisRender is
                    // disposed first because it owns the layout lists the renderers filled.
                    this.Border = null;
                    this.Pointer = null!;
                    this.Margin = null;
                    if (AxisRender != null)
                    {
                        AxisRender.Dispose();
                        AxisRender = null!;
                    }

                    ElementInfo = null!;
                }
                catch (Exception ex) when (ex is ObjectDisposedException || ex is InvalidOperationException || ex is TaskCanceledException || ex is JSDisconnectedException)
                {
                }
            }
        }

        /// <inheritdoc />
        protected override async Task OnInitializedAsync()
        {
            // OnGaugeInitialized pushes the default child settings through UpdateChildProperties
            // and generates an ID when none was given, so the ID exists before the first
            // BuildRenderTree.
            await base.OnInitializedAsync().ConfigureAwait(false);

            // Data initialization.its Callback method
            await this.OnGaugeInitialized().ConfigureAwait(false);
            // ScriptModules tells the base component which script modules to load for this gauge.
            this.ScriptModules = (SfScriptModules)53;
            // The load animation is enabled only for a positive AnimationDuration; with 0 the
            // gauge appears at once and only pointers with their own AnimationDuration animate on
            // value changes.
            this.AllowAnimation = this.AnimationDuration > 0;
        }

        /// <inheritdoc />
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender).ConfigureAwait(true);
            // Redraws only when something set IsRefreshed and the first-render sequence in
            // OnAfterScriptRendered has finished; ComponentRender clears IsRefreshed, so this does
            // not repeat on every render.
            if (this.IsRefreshed && !this.IsFirstRender)
            {
                // A changed Height or Width is parsed against the current measurement: Height
                // "50%" with a measured 400 gives 200, while "300px" gives 300 whatever the
                // measurement. IsPropertyChanged is cleared so this runs once per change.
                if (this.ElementInfo != null && this.IsPropertyChanged)
                {
                    this.ElementInfo.Height = !string.IsNullOrEmpty(Height) ? StringToNumber(Height, this.ElementInfo.Height) : this.ElementInfo.Height;
                    this.ElementInfo.Width = !string.IsNullOrEmpty(Width) ? StringToNumber(Width, this.ElementInfo.Width) : this.ElementInfo.Width;
                    this.IsPropertyChanged = false;
                }

                await this.ComponentRender().ConfigureAwait(true);
                await this.UpdateCollection().ConfigureAwait(true);
                await this.ClientSideFunctions().ConfigureAwait(true);
                // Marks that a full render has happened, which lets PropertyChangeHandler cancel a
                // running load animation on later changes.
                this.isInitialRenderCompleted = true;
            }
        }

        /// <inheritdoc />
        protected override async Task OnParametersSetAsync()
        {
            await this.OnGaugeParametersSet().ConfigureAwait(false);
        }

        /// <summary>
        /// Sets the pointer value.
        /// </summary>
        /// <param name="axisIndex">The axis index.</param>
        /// <param name="pointerIndex">The pointer index.</param>
        /// <param name="pointerValue">The pointer value.</param>
        /// <returns>the <see cref="Task"/> representing the asynchronous operation.</returns>
        public async Task SetPointerValue(int axisIndex, int pointerIndex, double pointerValue)
        {
            // Recording the axis makes PointerAnimation animate only that axis; PointerAnimation
            // sets it back to NaN when it finishes.
            this.setPointerAxisIndex = axisIndex;
            // After the load animation has finished, the gauge is redrawn first so the pointer
            // update is computed on fresh layout, and the flag is cleared so this happens once.
            if (this.isAnimationCompleted)
            {
                this.isAnimationCompleted = false;
                await this.PropertyChangeHandler().ConfigureAwait(true);
            }

            // A non-drag update, so SetValueToPointer starts the pointer animation when the
            // pointer has a positive AnimationDuration.
            this.SetValueToPointer(axisIndex, pointerIndex, pointerValue, false);
        }

        /// <summary>
        /// Sets the Annotation value for the given annotation Index and content.
        /// </summary>
        /// <param name="annotationIndex">The annotation Index.</param>
        /// <param name="content">string.</param>
        /// <param name="axisValue">The axis value.</param>
        public void SetAnnotationValue(int annotationIndex, string content, int axisValue)
        {
            // Empty content and an index outside the Annotations list are ignored without any
            // change.
            if (!string.IsNullOrEmpty(content) && annotationIndex >= 0 && annotationIndex < this.Annotations.Count)
            {
                if (this.isAnimationCompleted)
                {
                    this.isAnimationCompleted = false;
                    this.PropertyChangeHandler();
                }

                if (AxisRender != null)
                {
                    // A new empty list makes the annotation renderer rebuild its settings; the
                    // render tree shows AnnotationRender whenever this list is non-null.
                    this.AxisRender.AnnotationSettings = new List<Internal.AnnotationSettings>();
                }

                this.Annotations[annotationIndex].AxisValue = axisValue;
                this.Annotations[annotationIndex].Content = content;
                if (this.AxisRender?.AnnotationRender != null)
                {
                    // Only the changed annotation's template is recreated, using the AxisValue and
                    // Content just stored.
                    this.AxisRender.AnnotationRender.CreateAnnotationTemplate(annotationIndex);
                }

                this.StateHasChanged();
            }
        }

        /// <summary>
        /// Method is used to trigger drag Started action.
        /// </summary>
        /// <param name="axisIndex">The axis index.</param>
        /// <param name="pointerIndex">The pointer index.</param>
        /// <returns>The <see cref="Task"/> representing the asynchronous operation.</returns>
        [JSInvokable]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public async Task TriggerDragStart(int axisIndex, int pointerIndex)
        {
            // The arguments carry the stored pointer value as both current and previous value,
            // since nothing has moved yet; the pointer keeps it as PreviousValue for the drag end.
            this.Axes[axisIndex].Pointers[pointerIndex].PreviousValue = this.GetDragEventArguments(axisIndex, pointerIndex).CurrentValue;
            if (this.LinearGaugeEvents?.OnDragStart.HasDelegate == true)
            {
                var pointerDragEventArgs = this.GetDragEventArguments(axisIndex, pointerIndex);
                await this.LinearGaugeEvents.OnDragStart.InvokeAsync(pointerDragEventArgs).ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Method is used to trigger drag end action.
        /// </summary>
        /// <param name="axisIndex">The axis Index.</param>
        /// <param name="pointerIndex">The pointer Index.</param>
        /// <param name="parentId">The parentId.</param>
        /// <param name="pointerId">The pointer Id.</param>
        /// <param name="x">The x-optn.</param>
        /// <param name="y">The y-optn.</param>
        /// <returns>the <see cref="Task"/>representing the asynchronous operation.</returns>
        [JSInvokable]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public async Task TriggerDragEnd(int axisIndex, int pointerIndex, string parentId, string pointerId, double x, double y)
        {
            // The value before the drag, which TriggerDragStart kept, is PreviousValue of the
            // drag-end event.
            PointerDragEventArgs dragEnd = new PointerDragEventArgs { AxisIndex = axisIndex, PointerIndex = pointerIndex, PreviousValue = this.Axes[axisIndex].Pointers[pointerIndex].PreviousValue };

            LinearGaugeEvents? eventCallback = this.LinearGaugeEvents;

            // The "Pointer" type makes ConvertPixelToValue measure the dropped pointer element's
            // on-screen bounds instead of using the mouse coordinates.
            dragEnd.CurrentValue = await this.ConvertPixelToValue(parentId, (pointerId ?? string.Empty).ToString()!, this.Orientation, this.Axes[axisIndex], "Pointer", new Points { X = x, Y = y }, axisIndex).ConfigureAwait(true);
            if (eventCallback?.OnDragEnd.HasDelegate == true)
            {
                await eventCallback.OnDragEnd.InvokeAsync(dragEnd).ConfigureAwait(true);
            }

            // The value is converted again from the same element bounds and offered to ValueChange
            // handlers, which may set Cancel.
            var valueArgs = new ValueChangeEventArgs { AxisIndex = axisIndex, PointerIndex = pointerIndex, Value = await this.ConvertPixelToValue(parentId, pointerId ?? string.Empty, this.Orientation, this.Axes[axisIndex], "Pointer", new Points { X = x, Y = y }, axisIndex).ConfigureAwait(true) };
            if (eventCallback?.ValueChange.HasDelegate == true)
            {
                await eventCallback.ValueChange.InvokeAsync(valueArgs).ConfigureAwait(true);
            }

            // Only an uncancelled change is written to the pointer, as a drag update, so no
            // animation is started.
            if (!valueArgs.Cancel)
            {
                this.SetValueToPointer(valueArgs.AxisIndex, valueArgs.PointerIndex, valueArgs.Value, true);
            }

            var pointerCollection = this.Axes[axisIndex].Pointers;
            if (pointerCollection != null)
            {
                // PreviousValue records the dropped value, so the next animation of this pointer
                // starts from where the drag left it.
                pointerCollection[pointerIndex].PreviousValue = valueArgs.Value;
            }

            // Setting IsRefreshed makes the next OnAfterRenderAsync redraw the whole gauge with
            // the final value.
            this.IsRefreshed = true;
        }

        /// <summary>
        /// Method is used to trigger bar drag action.
        /// </summary>
        /// <param name="id">string.</param>
        /// <param name="axisIndex">The axis index.</param>
        /// <param name="pointerIndex">The pointer index.</param>
        /// <param name="x">The x-optn.</param>
        /// <param name="y">The y-optn.</param>
        /// <returns>The <see cref="Task"/> representing the asynchronous operation.</returns>
        [JSInvokable]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public async Task TriggerDrag(string id, int axisIndex, int pointerIndex, double x, double y)
        {
            // Clearing IsRefreshed keeps OnAfterRenderAsync from redrawing the whole gauge on
            // every mouse move; only the dragged pointer is recalculated.
            this.IsRefreshed = false;
            this.isAnimationCompleted = false;
            // The script's element id decides the drag kind: ids containing "Bar" go to BarDrag
            // and ids containing "Marker" to MarkerDrag; both checks are independent, so an id
            // holding both words runs both.
            if (id?.IndexOf("Bar", this.comparison) > -1)
            {
                await this.BarDrag(this.Axes[axisIndex], axisIndex, new Points() { X = x, Y = y }, pointerIndex, id).ConfigureAwait(true);
            }

            if (!string.IsNullOrEmpty(id) && id.Contains("Marker", this.comparison))
            {
                await this.MarkerDrag(this.Axes[axisIndex], id, new Points() { X = x, Y = y }, axisIndex, pointerIndex).ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Method is used to trigger drag event.
        /// </summary>
        /// <param name="id">string.</param>
        /// <param name="axisIndex">The axis index.</param>
        /// <param name="pointerIndex">The pointer index.</param>
        /// <param name="x">The x-optn.</param>
        /// <param name="y">The y-optn.</param>
        /// <returns>the <see cref="Task"/> representing the asynchronous operation.</returns>
        private async Task TriggerDragEvent(string id, int axisIndex, int pointerIndex, double x, double y)
        {
            // The "drag" type converts the live mouse position, not element bounds, with the gauge
            // ID as the parent element; the event fires only when an OnDrag handler is attached.
            if (this.LinearGaugeEvents?.OnDrag.HasDelegate == true)
            {
                PointerDragEventArgs args = this.GetDragEventArguments(axisIndex, pointerIndex);

                PointerDragEventArgs dragEnd = new PointerDragEventArgs { AxisIndex = axisIndex, PointerIndex = pointerIndex, PreviousValue = args.CurrentValue };

                dragEnd.CurrentValue = await this.ConvertPixelToValue(this.ID, (id ?? string.Empty).ToString()!, this.Orientation, this.Axes[axisIndex], "drag", new Points { X = x, Y = y }, axisIndex).ConfigureAwait(true);
                PointerDragEventArgs dragArgs = dragEnd;

                await this.LinearGaugeEvents.OnDrag.InvokeAsync(dragArgs).ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Trigger the Tooltip method.
        /// </summary>
        /// <param name="id">string.</param>
        /// <param name="axisIndex">The axis index.</param>
        /// <param name="pointerIndex">The pointer index.</param>
        /// <param name="x">The x-optn.</param>
        /// <param name="y">The y-optn.</param>
        /// <param name="parentElement">The DomRect value.</param>
        /// <param name="lineElement">The DomRect value.</param>
        /// <param name="tickElement">The DomRect value.</param>
        /// <param name="pointElement">The DomRect value.</param>
        /// <returns>The <see cref="Task"/> representing the asynchronous operation.</returns>
        [JSInvokable]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public async Task TriggerTooltip(string id, int axisIndex, int pointerIndex, double x, double y, Internal.DomRect parentElement, Internal.DomRect lineElement, Internal.DomRect tickElement, Internal.DomRect pointElement)
        {
            // A new renderer is built for every hover so tooltip settings reflect the latest
            // layout.
            this.Tooltip = new Internal.TooltipRenderer(this);
            // A tooltip is shown when tooltips are enabled with a Range or Pointer type, or when
            // the hovered id is the title, which shows its tooltip even with tooltips disabled.
            if (((this.TooltipSettings.Type.AsQueryable().Contains("Range") || this.TooltipSettings.Type.AsQueryable().Contains("Pointer")) && this.TooltipSettings.Enable)
                || (id != null && id.Contains("LinearGaugeTitle", this.comparison)))
            {
                if (!this.IsDisposed)
                {
                    // Exactly which tooltip is chosen follows from the id: a "Range" id with Range
                    // type, a "Bar" or "Marker" id with Pointer type, or a "LinearGaugeTitle" id.
                    await this.Tooltip.RenderTooltip(
                        new Points { X = x, Y = y },
                        axisIndex,
                        pointerIndex,
                        id?.IndexOf("Range", this.comparison) > -1 && this.TooltipSettings.Type.AsQueryable().Contains("Range"),
                        this.TooltipSettings.Type.AsQueryable().Contains("Pointer") && (!string.IsNullOrEmpty(id) && id.Contains("Bar", this.comparison) || (!string.IsNullOrEmpty(id) && id.Contains("Marker", this.comparison))),
                        !string.IsNullOrEmpty(id) && id.Contains("LinearGaugeTitle", this.comparison),
                        id,
                        parentElement,
                        lineElement,
                        tickElement,
                        pointElement).ConfigureAwait(true);
                }

                // The render tree shows TooltipRender only while one of the IsRange, IsPointer or
                // IsTitle flags is set.
                this.StateHasChanged();
            }
            else if (string.IsNullOrEmpty(id))
            {
                this.RemoveTooltip();
            }
        }

        /// <summary>
        /// To print the gauge.
        /// </summary>
        /// <returns>Normal.</returns>
        public async Task PrintAsync()
        {
            // The OnPrint handler runs first, and printing then happens only when AllowPrint is
            // set; the script receives the gauge ID and the theme name.
            if (this.LinearGaugeEvents?.OnPrint.HasDelegate == true)
            {
                await this.LinearGaugeEvents.OnPrint.InvokeAsync(new PrintEventArgs { Cancel = false }).ConfigureAwait(true);
            }

            if (this.AllowPrint)
            {
                await this.InvokeMethod("sfExport.print", new object[] { this.ID, false, true, this.Theme.ToString() }).ConfigureAwait(true);
            }
        }

        /// <summary>
        /// To export the gauge image or PDF.
        /// </summary>
        /// <param name="type">Gets or sets the type to enable image export.</param>
        /// <param name="fileName">Gauge file name.</param>
        /// <param name="orientation">Gauge file export type.</param>
        /// <param name="allowDownload">Whether downlaod the file.</param>
        /// <returns>base64 string.</returns>
        public async Task<string> ExportAsync(ExportType type, string fileName, PdfPageOrientation? orientation = default, bool allowDownload = true)
        {
            // Image types are produced by the script from the SVG whose id is ID plus "_svg", the
            // same id BuildRenderTree gives the svg element.
            if (type != ExportType.PDF && this.AllowImageExport)
            {
                return await this.InvokeMethod<string>("sfExport.exportToImage", false, new object[] { type.ToString(), fileName, this.ID + "_svg", allowDownload, true, this.Theme.ToString() }).ConfigureAwait(true);
            }
            else if (type == ExportType.PDF && this.AllowPdfExport)
            {
                // Orientation defaults to portrait; ExportToPdf returns an empty string when
                // downloading and a data URL otherwise.
                orientation ??= PdfPageOrientation.Portrait;
                return await this.ExportToPdf(fileName, orientation.GetValueOrDefault(), allowDownload).ConfigureAwait(true);
            }

            // Reached when the export option matching the requested type is off, so callers get
            // null instead of data.
            return null!;
        }

        /// <summary>
        /// The trigger resize event call back.
        /// </summary>
        /// <param name="width">Height of the event.</param>
        /// <param name="height">Width of the event.</param>
        /// <returns>The <see cref="Task"/> representing the asynchronous operation.</returns>
        [JSInvokable]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public async Task TriggerResizeEvent(double width, double height)
        {
            // Ignored until the first layout has given the axis renderer a size.
            if (this.AxisRender?.AvailableSize != null)
            {
                // The previous size is captured before AvailableSize is replaced, so Resizing
                // handlers see both sizes.
                ResizeEventArgs eventArgs = new ResizeEventArgs() { PreviousSize = new Internal.Size() { Width = this.AxisRender.AvailableSize.Width, Height = this.AxisRender.AvailableSize.Height }, CurrentSize = new Internal.Size() { Width = width, Height = height } };

                // After a resize the pointers replay their value animation while the load
                // animation is turned off for good.
                if (this.AllowAnimation)
                {
                    this.AllowPointerAnimation = true;
                }

                this.IsRefreshed = true;
                this.IsResize = true;
                this.allowClientSideCall = true;
                this.AllowAnimation = false;
                this.isAnimationCompleted = false;
                // Only the width follows the new size; the height passed in is the previous
                // available height. A width of 0 becomes 600 in GetContainerSize.
                this.AxisRender.AvailableSize = this.GetContainerSize(this.AxisRender.AvailableSize.Height, width);
                if (this.ElementInfo != null)
                {
                    // ElementInfo is kept in step because the next ComponentRender derives
                    // AvailableSize from it.
                    this.ElementInfo.Width = this.AxisRender.AvailableSize.Width;
                }

                LinearGaugeEvents? eventCallback = this.LinearGaugeEvents;
                if (eventCallback?.Resizing.HasDelegate == true)
                {
                    await eventCallback.Resizing.InvokeAsync(eventArgs).ConfigureAwait(true);
                }

                // With IsRefreshed and allowClientSideCall set, the resulting OnAfterRenderAsync
                // redraws and runs the pointer animation once.
                this.StateHasChanged();
            }
        }

        /// <summary>
        /// Method is to refresh the component.
        /// </summary>
        /// <returns>The <see cref="Task"/> representing the asynchronous operation.</returns>
        public async Task RefreshAsync()
        {
            // Refresh never replays the load animation; the script remeasures the host so the
            // redraw uses its current size.
            this.isAnimationCompleted = false;
            this.AllowAnimation = false;
            await this.GetElementSize().ConfigureAwait(true);
            this.IsRefreshed = true;
            // InvokeAsync lets this public method be called from outside the renderer's
            // synchronization context.
            await this.InvokeAsync(() =>
            {
                this.StateHasChanged();
            }).ConfigureAwait(true);
        }

        /// <summary>
        /// Method is to trigger the gauge mouse down.
        /// </summary>
        /// <param name="mouseX">Used to access the value of mouse X.</param>
        /// <param name="mouseY">Used to access the value of mouse Y.</param>
        /// <param name="axisIndex">axis Index.</param>
        /// <param name="pointerIndex">pointer Index.</param>
        /// <param name="rangeIndex">range Index.</param>
        /// <param name="annotationIndex">annotation Index.</param>
        /// <returns>The <see cref="Task"/> representing the asynchronous operation.</returns>
        [JSInvokable]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public async Task TriggerMouseDownEvent(double mouseX, double mouseY, double axisIndex, double pointerIndex, double rangeIndex, double annotationIndex)
        {
            if (this.LinearGaugeEvents?.OnGaugeMouseDown.HasDelegate == true)
            {
                // Mouse arguments are built with Cancel false and the indices passed through
                // unchanged as doubles.
                await this.LinearGaugeEvents.OnGaugeMouseDown.InvokeAsync(SfLinearGauge.GetMouseEventArgs(false, mouseX, mouseY, axisIndex, pointerIndex, rangeIndex, annotationIndex)).ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Method is to trigger the gauge mouse up.
        /// </summary>
        /// <param name="mouseX">Used to access the value of mouse X.</param>
        /// <param name="mouseY">Used to access the value of mouse Y.</param>
        /// <param name="axisIndex">axis Index.</param>
        /// <param name="pointerIndex">pointer Index.</param>
        /// <param name="rangeIndex">range Index.</param>
        /// <param name="annotationIndex">annotation Index.</param>
        /// <returns>The <see cref="Task"/> representing the asynchronous operation.</returns>
        [JSInvokable]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public async Task TriggerMouseUpEvent(double mouseX, double mouseY, double axisIndex, double pointerIndex, double rangeIndex, double annotationIndex)
        {
            if (this.LinearGaugeEvents?.OnGaugeMouseUp.HasDelegate == true)
            {
                await this.LinearGaugeEvents.OnGaugeMouseUp.InvokeAsync(SfLinearGauge.GetMouseEventArgs(false, mouseX, mouseY, axisIndex, pointerIndex, rangeIndex, annotationIndex)).ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Method is to trigger the gauge mouse leave and to remove the tooltip.
        /// </summary>
        /// <param name="mouseX">Used to access the value of mouse X.</param>
        /// <param name="mouseY">Used to access the value of mouse Y.</param>
        /// <param name="axisIndex">axis Index.</param>
        /// <param name="pointerIndex">pointer Index.</param>
        /// <param name="rangeIndex">range Index.</param>
        /// <param name="annotationIndex">annotation Index.</param>
        /// <returns>The <see cref="Task"/> representing the asynchronous operation.</returns>
        [JSInvokable]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public async Task TriggerMouseLeaveEvent(double mouseX, double mouseY, double axisIndex, double pointerIndex, double rangeIndex, double annotationIndex)
        {
            if (this.LinearGaugeEvents?.OnGaugeMouseLeave.HasDelegate == true)
            {
                await this.LinearGaugeEvents.OnGaugeMouseLeave.InvokeAsync(SfLinearGauge.GetMouseEventArgs(false, mouseX, mouseY, axisIndex, pointerIndex, rangeIndex, annotationIndex)).ConfigureAwait(true);
            }

            // Leaving the gauge always hides the tooltip, whether or not a handler is attached.
            this.RemoveTooltip();
        }

        /// <summary>
        /// The Triggers the event to stop the animation.
        /// </summary>
        [JSInvokable]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void EndAnimation()
        {
            // Called by the script when the load animation ends, so later redraws do not play it
            // again.
            this.AllowAnimation = false;
        }

        /// <summary>
        /// To dispose the dotNetObjectReference.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [JSInvokable]
        public void DisposeDotNetReference()
        {
            // Called by the script once it no longer needs to call back into this instance.
            if (!IsDisposed || this.LinearGaugeDotNetReference?.Value != null)
            {
                this.LinearGaugeDotNetReference?.Dispose();
            }
        }

        /// <summary>
        /// Method is to convert the string to double.
        /// </summary>
        /// <param name="numberString">The number string.</param>
        /// <param name="size">The size.</param>
        /// <returns>The string to double convertion.</returns>
        internal static double StringToNumber(string numberString, double size)
        {
            // Empty or null input gives NaN; callers test for empty strings before calling.
            if (!string.IsNullOrEmpty(numberString))
            {
                // Without a "%" sign: "300px" gives 300 using invariant culture, "300" gives 300
                // through TryParse in the current culture, and unparsable text such as "auto"
                // gives 0.
                var flag = double.TryParse(numberString, out double result);
                if (!numberString.Contains('%', StringComparison.InvariantCulture))
                {
                    return numberString.Contains("px", StringComparison.InvariantCulture) ? double.Parse(numberString.Replace("px", string.Empty, StringComparison.InvariantCulture), CultureInfo.InvariantCulture) : flag ? result : 0;
                }

                // A percentage is taken of size: "50%" with size 600 gives 300. Invalid text
                // before the sign makes double.Parse throw a FormatException.
                return size / 100 * double.Parse(numberString.Replace("%", string.Empty, StringComparison.InvariantCulture), CultureInfo.InvariantCulture);
            }

            return double.NaN;
        }

        /// <summary>
        /// Method is to handle the property change.
        /// </summary>
        /// <returns>The <see cref="Task"/> representing the asynchronous operation.</returns>
        internal async Task PropertyChangeHandler()
        {
            // Acts only once layout exists, shown by non-empty LineBounds, or during static server
            // rendering; earlier changes are picked up by the first render anyway.
            if ((this.AxisRender != null && this.AxisRender.LineBounds?.Count > 0) || this.IsStaticServerRendering())
            {
                // A load animation still running after the first full render is stopped in the
                // script and switched off, so the redraw does not fight it.
                if (this.isInitialRenderCompleted && this.AllowAnimation)
                {
                    this.AllowAnimation = false;
                    try
                    {
                        if (!this.IsDisposed)
                        {
                            await this.InvokeMethod("sfBlazor.LinearGauge.cancelAnimation", new object[] { this.ID }).ConfigureAwait(true);
                        }
                    }
                    catch (Exception ex) when (ex is ObjectDisposedException || ex is TaskCanceledException || ex is JSDisconnectedException)
                    {
                    }
                }

                // These three flags make the next OnAfterRenderAsync redraw and then run the
                // pointer animation once.
                this.isAnimationCompleted = false;
                this.IsRefreshed = true;
                this.allowClientSideCall = true;
                await this.InvokeAsync(() => { this.StateHasChanged(); }).ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Method is used to set value to pointer.
        /// </summary>
        /// <param name="axisIndex">The axis index.</param>
        /// <param name="pointerIndex">The pointer index.</param>
        /// <param name="pointerValue">The pointer value.</param>
        /// <param name="isDrag">A boolean value indicating whether is drag.</param>
        internal async void SetValueToPointer(int axisIndex, int pointerIndex, double pointerValue, bool isDrag)
        {
            // Out-of-range axis or pointer indices, or a gauge with no pointer bounds yet, are
            // ignored without any change.
            if (this.AxisRender?.PointerBounds != null && axisIndex >= 0 && axisIndex < this.Axes.Count && pointerIndex >= 0 && pointerIndex < (this.Axes[axisIndex].Pointers?.Count ?? 0))
            {
                // The bound lists are rebuilt from scratch for every axis so their positions keep
                // matching axis indexes, which PointerAnimation relies on.
                this.AxisRender.PointerBounds = new List<List<Internal.DomRect>>();
                this.AxisRender.PointerRectOptions = new List<List<Internal.RectOptions>>();

                // AxisValues.PointerValue is what the drag event arguments read, so it is kept in
                // step with the pointer.
                var axisValues = this.Axes[axisIndex].AxisValues.PointerValue;
                if (axisValues != null && pointerIndex < axisValues.Count)
                {
                    axisValues[pointerIndex] = pointerValue;
                }

                var pointerCollection = this.Axes[axisIndex].Pointers;
                if (pointerCollection != null)
                {
                    // An animated pointer gets both PointerValue and CurrentValue; a pointer
                    // without animation only gets CurrentValue.
                    if (pointerCollection[pointerIndex].AnimationDuration > 0)
                    {
                        pointerCollection[pointerIndex].PointerValue = pointerValue;
                        pointerCollection[pointerIndex].CurrentValue = pointerValue;
                    }
                    else
                    {
                        pointerCollection[pointerIndex].CurrentValue = pointerValue;
                    }
                }

                for (int index = 0; index < this.Axes.Count; index++)
                {
                    // Each axis's pointer bounds and draw options are computed and appended in
                    // axis order.
                    this.AxisRender.PointerRender?.CalculatePointerBounds(this.Axes[index], index, isDrag);
                    this.AxisRender.PointerBounds.Add(this.AxisRender.PointerRender?.PointerBounds);
                    this.AxisRender.PointerRender?.DrawPointers(this.Axes[index], index);
                    this.AxisRender.PointerRectOptions.Add(this.AxisRender.PointerRender?.PointerOptions);
                }

                await this.InvokeAsync(() => { this.StateHasChanged(); }).ConfigureAwait(true);
                // Drags skip animation so the pointer follows the cursor; other updates animate
                // only when this pointer's own AnimationDuration is positive.
                if (!isDrag)
                {
                    this.AllowPointerAnimation = this.Axes[axisIndex].Pointers?[pointerIndex].AnimationDuration > 0;
                    await this.InitiateAnimation().ConfigureAwait(true);
                }
            }
        }

        /// <summary>
        /// Method is used to get the container size.
        /// </summary>
        /// <param name="height">The height.</param>
        /// <param name="width">The width.</param>
        /// <returns>Container size.</returns>
        internal Internal.Size GetContainerSize(double height, double width)
        {
            GaugeHelper gaugeHelper = new GaugeHelper();
            // Width 0 gives 600 and height 0 gives 450. Without a Height parameter, heights under
            // 450 are raised: 300 becomes 450. With Height "300px", 300 stays.
            return new Internal.Size() { Width = width != 0 ? width : 600, Height = height != 0 ? (string.IsNullOrEmpty(this.Height) && height < 450) ? 450 : height : 450 };
        }

        /// <summary>
        /// Method is used to get the style of gauge container.
        /// </summary>
        /// <returns>The gauge container style.</returns>
        internal string GetStyle()
        {
            string style = string.Empty;

            // Height "300px" and Width "50%" give "height:300px;width:50%;"; when both are empty
            // the style is empty.
            if (!string.IsNullOrEmpty(Width) || !string.IsNullOrEmpty(this.Height))
            {
                style += !string.IsNullOrEmpty(this.Height) ? "height:" + this.Height.ToString(this.Culture) + ";" : string.Empty;
                style += !string.IsNullOrEmpty(this.Width) ? "width:" + this.Width.ToString(this.Culture) + ";" : string.Empty;
            }

            return style;
        }

        /// <summary>
        /// Method is used to get the svg size.
        /// </summary>
        internal void GetSvgStyle()
        {
            // The SVG takes the available size as culture-formatted strings; before any layout it
            // is "0" by "0".
            if (this.AxisRender != null && this.AxisRender.AvailableSize != null)
            {
                if (!string.IsNullOrEmpty(this.Height) && !string.IsNullOrEmpty(this.Width) && this.Width.Contains("px", this.comparison) && this.Height.Contains("px", this.comparison))
                {
                    this.svgHeight = this.AxisRender.AvailableSize.Height.ToString(this.Culture);
                    this.svgWidth = this.AxisRender.AvailableSize.Width.ToString(this.Culture);
                }
                else
                {
                    this.svgHeight = this.AxisRender.AvailableSize.Height.ToString(this.Culture);
                    this.svgWidth = this.AxisRender.AvailableSize.Width.ToString(this.Culture);
                }
            }
            else
            {
                this.svgHeight = "0";
                this.svgWidth = "0";
            }
        }

        /// <summary>
        /// Method is used to update child properties.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="axisValue">The axis value.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void UpdateChildProperties(string key, object? axisValue)
        {
            // Child settings components push their values here by key; unknown keys are ignored,
            // and a value of the wrong type makes the cast throw InvalidCastException.
            switch (key)
            {
                case "Axes":
                    this.Axes = (List<LinearGaugeAxis>)axisValue!;
                    break;
                case "Annotations":
                    this.Annotations = (List<LinearGaugeAnnotation>)axisValue!;
                    break;
                case "Border":
                    this.Border = (LinearGaugeBorder)axisValue!;
                    break;
                case "Container":
                    this.Container = (LinearGaugeContainer)axisValue!;
                    break;
                case "Margin":
                    this.Margin = (LinearGaugeMargin)axisValue!;
                    break;
                case "TitleStyle":
                    this.TitleStyle = (LinearGaugeTitleStyle)axisValue!;
                    break;
                case "TooltipSettings":
                    this.TooltipSettings = (LinearGaugeTooltipSettings)axisValue!;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// calls after gauge initialized.
        /// </summary>
        /// <returns>The <see cref="Task"/> representing the asynchronous operation.</returns>
        protected async Task OnGaugeInitialized()
        {
            await base.OnInitializedAsync().ConfigureAwait(false);

            // The current defaults are sent back through the same switch used by child components.
            this.UpdateChildProperties("Border", this.Border ?? null);
            this.UpdateChildProperties("Container", this.Container);
            this.UpdateChildProperties("Margin", this.Margin ?? null);
            this.UpdateChildProperties("TitleStyle", this.TitleStyle);
            this.UpdateChildProperties("Axes", this.Axes);
            this.UpdateChildProperties("Tooltip", this.TooltipSettings);

            // The ID prefixes every element id and script call, so one is generated with a
            // "lineargauge" prefix when none was given.
            if (string.IsNullOrEmpty(this.ID))
            {
                this.ID = SfBaseUtils.GenerateID("lineargauge");
            }
        }

        /// <summary>
        /// calls after gauge parameter set.
        /// </summary>
        /// <returns>The <see cref="Task"/> representing the asynchronous operation.</returns>
        protected async Task OnGaugeParametersSet()
        {
            await base.OnParametersSetAsync().ConfigureAwait(false);
            // Only the parameters compared here trigger a redraw; changing any other parameter
            // alone leaves the gauge as drawn.
            if (this.Height != this.height || this.Width != this.width || this.AllowImageExport != this.allowImageExport || this.AllowPdfExport != this.allowPdfExport || this.AllowPrint != this.allowPrint || this.AllowMargin != this.allowMargin || this.Background != this.background || this.Format != this.format || this.Orientation != this.orientation || this.Theme != this.theme || this.Title != this.title || this.EnableGroupingSeparator != this.enableGroupingSeparator)
            {
                this.allowImageExport = this.AllowImageExport;
                this.allowPdfExport = this.AllowPdfExport;
                this.allowPrint = this.AllowPrint;
                this.allowMargin = this.AllowMargin;
                this.background = this.Background;
                this.format = this.Format;
                this.theme = this.Theme;
                this.title = this.Title;
                this.enableGroupingSeparator = this.EnableGroupingSeparator;
                // A size change is flagged so OnAfterRenderAsync reparses Height and Width before
                // the redraw.
                if (this.Height != this.height || this.Width != this.width)
                {
                    this.height = this.Height;
                    this.width = this.Width;
                    this.IsPropertyChanged = true;
                }

                // A new orientation replays the pointer animation from each pointer's previous
                // value, which the pointer renderer resets here.
                if (this.Orientation != this.orientation)
                {
                    this.orientation = this.Orientation;
                    this.AllowPointerAnimation = true;
                    this.Pointer?.SetPointerPreviousValue();
                }

                await this.PropertyChangeHandler().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// StaticComponentRender to render chart in server side rendering.
        /// </summary>
        /// <returns>The <see cref="Task"/> representing the asynchronous operation.</returns>
        internal async Task StaticComponentRender()
        {
            // Static server rendering has no script to measure the host, so the size comes from
            // the parameters with 600 by 450 defaults and percentage bases.
            if (this.ElementInfo == null)
            {
                this.ElementInfo = new BrowserType();
                this.ElementInfo.Width = !string.IsNullOrEmpty(Width) ? StringToNumber(Width, 600) : 600;
                this.ElementInfo.Height = !string.IsNullOrEmpty(Height) ? StringToNumber(Height, 450) : 450;
            }

            // Animation needs the script, so it is turned off, and nothing is laid out until child
            // components have supplied at least one axis.
            this.AllowAnimation = false;
            if (this.Axes.Count > 0)
            {
                await this.ComponentRender().ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Method is used to initiate animation.
        /// </summary>
        /// <returns>The <see cref="Task"/> representing the asynchronous operation.</returns>
        private async Task InitiateAnimation()
        {
            try
            {
                if (!this.IsDisposed)
                {
                    await this.PointerAnimation().ConfigureAwait(true);
                }
            }
            catch (Exception ex) when (ex is ObjectDisposedException || ex is TaskCanceledException || ex is JSDisconnectedException)
            {
            }

            // Pointer animation must be re-armed for each value change; isAnimationCompleted is
            // set only while the load animation is still enabled, so SetPointerValue and
            // SetAnnotationValue redraw before their next update.
            this.AllowPointerAnimation = false;
            if (this.AllowAnimation)
            {
                this.isAnimationCompleted = true;
            }
        }

        /// <summary>
        /// Method is used to perform animation for each axis index.
        /// </summary>
        /// <param name="linearGaugePointer">The linear gauge pointer.</param>
        /// <param name="pointerIndex">The pointer index.</param>
        /// <returns>The <see cref="Task"/> representing the asynchronous operation.</returns>
        private async Task AnimationRender(Dictionary<string, object> linearGaugePointer, int pointerIndex)
        {
            if (this.AllowAnimation)
            {
                var animationDataCollection = new List<Internal.AnimationSettings>();
                for (var i = 0; i < (this.Axes != null ? this.Axes.Count : 0); i++)
                {
                    var animation = new Dictionary<string, object>();
                    // The load animation time is split among the animation steps:
                    // AnimationDuration 3000 with a SplitAnimationCount of 3 gives 1000 per step.
                    double duration = this.AllowAnimation && this.AxisRender?.SplitAnimationCount > 0 ? this.AnimationDuration / this.AxisRender.SplitAnimationCount : this.AnimationDuration;
                    animationDataCollection.Add(new Internal.AnimationSettings { Duration = duration, AnimationId = this.ID + "_AxisLine_" + i });

                    // The settings list grows inside the loop, so the call for axis i carries
                    // settings for axes 0 through i, each with an id of ID plus "_AxisLine_" and
                    // the axis number.
                    animation.Add("axisAnimation", System.Text.Json.JsonSerializer.Serialize<List<Internal.AnimationSettings>>(animationDataCollection));
                    try
                    {
                        if (!this.IsDisposed)
                        {
                            await this.InvokeMethod("sfBlazor.LinearGauge.animationProcess", new object[] { this.ID, duration, this.AllowAnimation, animation, linearGaugePointer, pointerIndex, AnimationDuration }).ConfigureAwait(true);
                        }
                    }
                    catch (Exception ex) when (ex is ObjectDisposedException || ex is TaskCanceledException || ex is JSDisconnectedException)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Method is used to remove tooltip.
        /// </summary>
        private void RemoveTooltip()
        {
            if (this.Tooltip.TooltipSetting != null)
            {
                // Clearing the three flags makes the next render drop TooltipRender.
                this.Tooltip.TooltipSetting.IsPointer = this.Tooltip.TooltipSetting.IsTitle = this.Tooltip.TooltipSetting.IsRange = false;
            }

            this.StateHasChanged();
        }

        /// <summary>
        /// Component render method.
        /// </summary>
        /// <returns>The <see cref="Task"/> representing the asynchronous operation.</returns>
        private async Task ComponentRender()
        {
            try
            {
                if (this.IsDisposed)
                {
                    return;
                }

                // OnLoad runs before any layout, so handlers can still adjust settings that this
                // render uses.
                if (this.LinearGaugeEvents?.OnLoad.HasDelegate == true)
                {
                    await this.LinearGaugeEvents.OnLoad.InvokeAsync(new LoadEventArgs { Cancel = false }).ConfigureAwait(true);
                }

                // New renderers are built for every render, so no layout from an earlier pass is
                // reused.
                this.AxisRender = new AxisRenderer(this);
                this.Pointer = new PointerRenderer(this);
                if (this.ElementInfo != null && !this.IsDisposed)
                {
                    // The measured height and width are normalized by GetContainerSize, then the
                    // SVG size strings are derived before the axis renderer lays out the gauge.
                    this.AxisRender.AvailableSize = this.GetContainerSize(this.ElementInfo.Height, this.ElementInfo.Width);
                    this.GetSvgStyle();
                    await this.AxisRender.Render().ConfigureAwait(true);
                    // Clearing IsRefreshed stops OnAfterRenderAsync from rendering again for the
                    // same change; resize and value-change flags are also spent.
                    this.IsRefreshed = false;
                    this.IsResize = false;
                    this.IsPointerValueChange = false;
                    // Static server rendering produces markup once, so no further render is
                    // requested there.
                    if (!this.IsStaticServerRendering())
                    {
                        await this.InvokeAsync(() =>
                        {
                            this.StateHasChanged();
                        }).ConfigureAwait(true);
                    }

                    if (this.LinearGaugeEvents?.Loaded.HasDelegate == true)
                    {
                        // Loaded reports the final available size used for this layout.
                        await this.LinearGaugeEvents.Loaded.InvokeAsync(new LoadedEventArgs { Cancel = false, CurrentSize = new Internal.Size { Width = this.AxisRender.AvailableSize.Width, Height = this.AxisRender.AvailableSize.Height } }).ConfigureAwait(true);
                    }
                }
            }
            catch (Exception ex) when (ex is ObjectDisposedException || ex is TaskCanceledException || ex is JSDisconnectedException)
            {
            }
        }

        /// <summary>
        /// Method is used to trigger marker drag.
        /// </summary>
        /// <param name="axis">The axis.</param>
        /// <param name="id">Identifier.</param>
        /// <param name="points">The points.</param>
        /// <param name="axisIndex">Index of the axis.</param>
        /// <param name="pointerIndex">Index of the pointer.</param>
        /// <returns>The <see cref="Task"/> representing the asynchronous operation.</returns>
        private async Task MarkerDrag(LinearGaugeAxis axis, string id, Points points, int axisIndex, int pointerIndex)
        {
            // The mouse position is turned into an axis value; values outside the visible range,
            // or any value when no range exists yet, are ignored, so the marker stops at the axis
            // ends.
            double markerValue = await this.ConvertPixelToValue(this.ID, id, this.Orientation, axis, "drag", points, axisIndex).ConfigureAwait(true);
            if (PointerRenderer.WithinRange(markerValue, -1, -1, this.AxisRender?.VisibleRange?[axisIndex].Max ?? 0, this.AxisRender?.VisibleRange?[axisIndex].Min ?? 0, "pointer"))
            {
                await this.TriggerDragEvent(id, axisIndex, pointerIndex, points.X, points.Y).ConfigureAwait(true);
                // The stored bound follows the cursor along the drag direction: Y on a vertical
                // gauge, X on a horizontal one.
                if (this.AxisRender?.PointerBounds != null && this.orientation == Orientation.Vertical)
                {
                    this.AxisRender.PointerBounds[axisIndex][pointerIndex].Y = points.Y;
                }
                else if (this.AxisRender?.PointerBounds != null)
                {
                    this.AxisRender.PointerBounds[axisIndex][pointerIndex].X = points.X;
                }

                // PointerValue is updated here so drag event arguments report the new value.
                var axisValues = this.Axes[axisIndex].AxisValues.PointerValue;
                if (axisValues != null)
                {
                    axisValues[pointerIndex] = markerValue;
                }

                this.SetValueToPointer(axisIndex, pointerIndex, markerValue, true);
            }
        }

        /// <summary>
        /// Method is used to convert pixel to value.
        /// </summary>
        /// <param name="parentElement">The parent element.</param>
        /// <param name="pointerElement">The pointer element.</param>
        /// <param name="orientation">The orientation.</param>
        /// <param name="axis">The axis.</param>
        /// <param name="type">The type.</param>
        /// <param name="location">The location.</param>
        /// <param name="axisIndex">Index of the axis.</param>
        /// <returns>The <see cref="Task"/> representing the asynchronous operation.</returns>
        private async Task<double> ConvertPixelToValue(string parentElement, string pointerElement, Orientation orientation, LinearGaugeAxis axis, string type, Points location, int axisIndex)
        {
            // Both element rectangles come from the script; missing ones become empty rectangles.
            var elementRect = await this.InvokeMethod<DomRect>("sfBlazor.LinearGauge.getElementBounds", false, new object[] { parentElement }).ConfigureAwait(true);
            var pointerRect = await this.InvokeMethod<DomRect>("sfBlazor.LinearGauge.getElementBounds", false, new object[] { pointerElement }).ConfigureAwait(true);
            if (elementRect == null)
            {
                elementRect = new DomRect();
            }

            if (pointerRect == null)
            {
                pointerRect = new DomRect();
            }

            // Without line bounds for the axis there is no scale to measure against, so the value
            // is 0.
            RectOptions? rectOptions = this.AxisRender?.LineBounds?[axisIndex];
            if (rectOptions == null)
            {
                return 0f;
            }

            // A marker is measured at its centre, half its size. A bar is measured at its moving
            // end: the top on a vertical normal or thermometer axis (offset 0) and the right end
            // on a horizontal one (full width), and the opposite end when inversed.
            double diffHeight = pointerElement.Contains("MarkerPointer", this.comparison) ? pointerRect.Height / 2 : (this.Container.Type == ContainerType.Thermometer || !axis.IsInversed ? 0 : pointerRect.Height);
            double diffWidth = pointerElement.Contains("MarkerPointer", this.comparison) ? pointerRect.Width / 2 : (this.Container.Type == ContainerType.Thermometer || !axis.IsInversed ? pointerRect.Width : 0);
            Internal.Size size = new Internal.Size() { Width = rectOptions.Width, Height = rectOptions.Height };
            // For a drag, the mouse position is measured from the axis line start; for a dropped
            // pointer, its page position minus the parent's page position and the line start.
            var diffY = type == "drag" ? location.Y - rectOptions.Y : (pointerRect.Top + diffHeight) - elementRect.Top - rectOptions.Y;
            var diffX = type == "drag" ? location.X - rectOptions.X : (pointerRect.Left + diffWidth) - elementRect.Left - rectOptions.X;
            var total = orientation == Orientation.Vertical ? size.Height : size.Width;
            var point = orientation == Orientation.Vertical ? diffY : diffX;
            // Vertical normal axes rise upward, so the fraction is inverted: line Y 50, height
            // 200, mouse Y 100 gives 1 - 50/200 = 0.75. Horizontal normal axes use the fraction
            // directly; inversed axes swap these.
            double percent = orientation == Orientation.Vertical ? (this.Container.Type != ContainerType.Thermometer && axis.IsInversed) ? point / total : (1 - (point / total)) : (this.Container.Type != ContainerType.Thermometer && axis.IsInversed) ? 1 - (point / total) : (point / total);
            // The fraction is scaled by the visible range: 0.75 with Min 0 and Delta 100 gives 75.
            double value = (percent * (this.AxisRender?.VisibleRange?[axisIndex].Delta ?? 0)) + (this.AxisRender?.VisibleRange?[axisIndex].Min ?? 0);
            // Values above Max are capped at Max; values below Min are returned as computed.
            value = value > this.AxisRender?.VisibleRange?[axisIndex].Max ? this.AxisRender.VisibleRange[axisIndex].Max : value;
            return value;
        }

        /// <summary>
        /// Method is used to get the element size.
        /// </summary>
        /// <returns>The <see cref="Task"/> representing the asynchronous operation.</returns>
        private async Task GetElementSize()
        {
            try
            {
                if (!this.IsDisposed)
                {
                    // Replaces the measured size with the script's current reading of the host
                    // element, which the next ComponentRender uses.
                    this.ElementInfo = await this.InvokeMethod<BrowserType>("sfBlazor.LinearGauge.getElementSize", false, new object[] { this.ID }).ConfigureAwait(true);
                }
            }
            catch (Exception ex) when (ex is ObjectDisposedException || ex is TaskCanceledException || ex is JSDisconnectedException)
            {
            }
        }

        /// <summary>
        /// Method is used to perform bar drag.
        /// </summary>
        /// <param name="axis">The axis.</param>
        /// <param name="axisIndex">Index of the axis.</param>
        /// <param name="point">The point.</param>
        /// <param name="pointerIndex">Index of the pointer.</param>
        /// <param name="id">Identifier.</param>
        /// <returns>The <see cref="Task"/> representing the asynchronous operation.</returns>
        private async Task BarDrag(LinearGaugeAxis axis, int axisIndex, Points point, int pointerIndex, string id)
        {
            double pointerValue = await this.ConvertPixelToValue(this.ID, (id ?? string.Empty).ToString()!, this.Orientation, this.Axes[axisIndex], "drag", point, axisIndex).ConfigureAwait(true);
            RectOptions? rectOptions = this.AxisRender?.LineBounds?[axisIndex];
            VisibleRange? visibleRange = this.AxisRender?.VisibleRange?[axisIndex];
            // Without line bounds or a visible range for the axis there is nothing to drag
            // against.
            if (rectOptions == null || visibleRange == null)
            {
                return;
            }

            double total = this.orientation == Orientation.Vertical ? rectOptions.Height : rectOptions.Width;
            double origin = this.orientation == Orientation.Vertical ? rectOptions.Y : rectOptions.X;
            // The pixel positions of the range ends come from ValueToCoefficient scaled by the
            // line length and shifted by its start.
            double top = (GaugeHelper.ValueToCoefficient(visibleRange.Min, axis, this.orientation, visibleRange, this.Container.Type) * total) + origin;
            double bottom = (GaugeHelper.ValueToCoefficient(visibleRange.Max, axis, this.orientation, visibleRange, this.Container.Type) * total) + origin;
            // On a vertical normal or thermometer axis the cursor Y must lie between the Max and
            // Min pixels, and inversed axes swap the ends; on a horizontal gauge X is tested with
            // the ends the other way round.
            var withinBound = this.orientation == Orientation.Vertical ? (point.Y = this.Container.Type == ContainerType.Thermometer || !axis.IsInversed ? point.Y : point.Y) >= (this.Container.Type == ContainerType.Thermometer || !axis.IsInversed ? bottom : top) && point.Y <= (this.Container.Type == ContainerType.Thermometer || !axis.IsInversed ? top : bottom) : (point.X = this.Container.Type == ContainerType.Thermometer || !axis.IsInversed ? point.X : point.X) >= (this.Container.Type == ContainerType.Thermometer || !axis.IsInversed ? top : bottom) && point.X <= (this.Container.Type == ContainerType.Thermometer || !axis.IsInversed ? bottom : top);
            // A cursor outside the range leaves the bar where it is, so the bar stops at the axis
            // ends.
            if (withinBound)
            {
                await this.TriggerDragEvent(id, axisIndex, pointerIndex, point.X, point.Y).ConfigureAwait(true);
                this.SetValueToPointer(axisIndex, pointerIndex, pointerValue, true);
            }
        }

        /// <summary>
        /// method to unwire events.
        /// </summary>
        /// <returns>The <see cref="Task"/> representing the asynchronous operation.</returns>
        private async Task UnWireEvents()
        {
            try
            {
                // The script is told to release its handlers only for a gauge that has rendered
                // and is disposed.
                if (this.IsRendered && this.IsDisposed)
                {
                    await this.InvokeMethod("sfBlazor.LinearGauge.dispose", new object[] { this.ID }).ConfigureAwait(true);
                }
            }
            catch (Exception ex) when (ex is ObjectDisposedException || ex is InvalidOperationException || ex is TaskCanceledException || ex is JSDisconnectedException)
            {
            }
        }

        /// <summary>
        /// Method to update the collections.
        /// </summary>
        /// <returns>The <see cref="Task"/> representing the asynchronous operation.</returns>
        private async Task UpdateCollection()
        {
            if (this.AxisRender != null)
            {
                var updateCollection = new Dictionary<string, object>();
                var enableDragCollection = new List<List<bool>>();
                // One list per axis of the pointers' EnableDrag flags, such as
                // [[true,false],[false]], sent as a JSON string; an axis with no pointer list
                // gives an empty inner list.
                for (int i = 0; i < this.Axes.Count; i++)
                {
                    var dragCollection = new List<bool>();
                    for (int j = 0; j < this.Axes[i].Pointers?.Count; j++)
                    {
                        var enableDrag = this.Axes[i].Pointers?[j].EnableDrag ?? false;
                        dragCollection.Add(enableDrag);
                    }

                    enableDragCollection.Add(dragCollection);
                }

                updateCollection.Add("enableDragCollection", System.Text.Json.JsonSerializer.Serialize<List<List<bool>>>(enableDragCollection));
                try
                {
                    if (!this.IsDisposed)
                    {
                        await this.InvokeMethod("sfBlazor.LinearGauge.updateCollection", new object[] { this.ID, updateCollection }).ConfigureAwait(false);
                    }
                }
                catch (Exception ex) when (ex is ObjectDisposedException || ex is TaskCanceledException || ex is JSDisconnectedException)
                {
                }
            }
        }

        /// <summary>
        /// Method is used to perform pointer animation.
        /// </summary>
        /// <returns>The <see cref="Task"/> representing the asynchronous operation.</returns>
        private async Task PointerAnimation()
        {
            var linearGaugePointer = new Dictionary<string, object>();
            var animationDataCollection = new List<Internal.AnimationSettings>();
            int pointerIndex = 0;
            for (var index = 0; index < this.Axes?.Count; index++)
            {
                // NaN means every axis animates; otherwise only the axis recorded by
                // SetPointerValue does.
                if (double.IsNaN(this.setPointerAxisIndex) || (!double.IsNaN(this.setPointerAxisIndex) && this.setPointerAxisIndex == index))
                {
                    for (var j = 0; j < (this.Axes?[index].Pointers != null ? this.Axes[index].Pointers?.Count : 0); j++)
                    {
                        LinearGaugePointer? pointer = this.Axes?[index].Pointers?[j];
                        if (pointer != null)
                        {
                            // A pointer animates when it has its own positive duration and pointer
                            // animation is armed, or when the load animation is running.
                            if ((pointer.AnimationDuration > 0 && this.AllowPointerAnimation) || this.AllowAnimation)
                            {
                                // For gauge "g", axis 0, bar pointer 1, this gives
                                // "g_AxisIndex_0__Bar_1".
                                string animationId = this.ID + "_AxisIndex_" + index + "_" + (pointer.Type == Point.Bar ? "_Bar_" : "_MarkerPointer_") + j;
                                // Missing bounds become an empty rectangle and missing draw
                                // options become null, so a pointer not yet laid out still gets
                                // settings.
                                var pointerBounds = this.AxisRender?.PointerBounds?[index]?.Count > j ? this.AxisRender.PointerBounds[index][j] : new DomRect();
                                var optionsRect = this.AxisRender?.PointerRectOptions?[index]?.Count > j ? this.AxisRender.PointerRectOptions[index][j] : null;
                                // During the load animation a pointer without its own duration
                                // gets a share of the gauge duration: 3000 with a
                                // SplitAnimationCount of 3 gives 1000.
                                var duration = this.AllowAnimation && pointer.AnimationDuration <= 0 && this.AxisRender != null ? this.AnimationDuration / this.AxisRender.SplitAnimationCount : pointer.AnimationDuration;
                                // Text markers use the size of their draw options; other pointers
                                // use their computed bounds.
                                animationDataCollection.Add(new Internal.AnimationSettings()
                                {
                                    Duration = duration,
                                    AnimationId = this.ID + "_AxisIndex_" + index + "_" + (pointer.Type == Point.Bar ? "_Bar_" : "_MarkerPointer_") + j,
                                    ContainerType = this.Container?.Type.ToString() ?? string.Empty,
                                    ContainerWidth = this.Container != null ? this.Container.Width : 0,
                                    CornerRadius = this.Container != null ? this.Container.RoundedCornerRadius : 0,
                                    IsInversed = this.Axes != null && this.Axes[index].IsInversed,
                                    MarkerType = pointer.MarkerType.ToString(),
                                    Maximum = this.Axes?[index].Maximum ?? 100,
                                    Minimum = this.Axes?[index].Minimum ?? 0,
                                    OpposedPosition = this.Axes?[index].OpposedPosition ?? false,
                                    Orientation = this.Orientation.ToString(),
                                    Placement = pointer.Placement.ToString(),
                                    PointerBoundHeight = pointer.MarkerType.ToString() == "Text" ? optionsRect?.Height ?? 0 : pointerBounds.Height,
                                    PointerBoundWidth = pointer.MarkerType.ToString() == "Text" ? optionsRect?.Width ?? 0 : pointerBounds.Width,
                                    PointerBoundX = pointerBounds.X,
                                    PointerBoundY = pointerBounds.Y,
                                    PointerHeight = pointer.Height,
                                    PointerValue = this.Axes?[index].Minimum <= pointer.CurrentValue && this.Axes[index].Maximum >= pointer.CurrentValue ? pointer.CurrentValue : (this.Axes?[index].Minimum >= pointer.CurrentValue ? this.Axes[index].Minimum : this.Axes?[index].Maximum ?? 100),
                                    Position = pointer.Position.ToString(),
                                    PointerWidth = pointer.Width,
                                    PreviousPointerValue = this.IsFirstRender && this.Axes != null ? this.Axes[index].Minimum : pointer.PreviousValue,
                                    RectHeight = this.Orientation != Orientation.Vertical ? this.AxisRender?.LineBounds?[index].Width ?? 0 : this.AxisRender?.LineBounds?[index].Height ?? 0,
                                    RectY = this.Orientation != Orientation.Vertical ? this.AxisRender?.LineBounds?[index].X ?? 0 : this.AxisRender?.LineBounds?[index].Y ?? 0,
                                    PointerType = pointer.Type.ToString(),
                                    Delta = this.AxisRender?.VisibleRange?[index].Delta ?? 0,
                                });

                                // The target value is clamped to the axis: with Minimum 0 and
                                // Maximum 100, 120 becomes 100 and -5 becomes 0. Storing it as
                                // PreviousValue makes the next animation start where this one
                                // ends.
                                pointer.PreviousValue = this.Axes?[index].Minimum <= pointer.CurrentValue && this.Axes[index].Maximum >= pointer.CurrentValue ? pointer.CurrentValue : (this.Axes?[index].Minimum >= pointer.CurrentValue ? this.Axes[index].Minimum : this.Axes?[index].Maximum ?? 100);
                                pointerIndex++;
                            }
                        }
                    }
                }
            }

            linearGaugePointer.Add("animationSettings", System.Text.Json.JsonSerializer.Serialize<List<Internal.AnimationSettings>>(animationDataCollection));
            // The script pointer animation runs only for value changes; the load animation is
            // played by AnimationRender, which acts only while AllowAnimation is set.
            if (animationDataCollection.Count > 0 && !this.AllowAnimation && this.AllowPointerAnimation)
            {
                try
                {
                    if (!this.IsDisposed)
                    {
                        await this.InvokeMethod("sfBlazor.LinearGauge.pointerAnimationProcess", new object[] { this.ID, linearGaugePointer, pointerIndex }).ConfigureAwait(true);
                    }
                }
                catch (Exception ex) when (ex is ObjectDisposedException || ex is TaskCanceledException || ex is JSDisconnectedException)
                {
                }
            }

            await this.AnimationRender(linearGaugePointer, pointerIndex).ConfigureAwait(true);
            // The axis filter is reset so the next animation covers all axes unless
            // SetPointerValue records one again.
            this.setPointerAxisIndex = double.NaN;
        }

        /// <summary>
        /// Method is used to get mouse event arguments.
        /// </summary>
        /// <param name="cancel">A boolean value indicating whether to cancel the operation.</param>
        /// <param name="x">The x coordinatte.</param>
        /// <param name="y">The y coordinate.</param>
        /// <param name="axisIndex">Index of the axis.</param>
        /// <param name="pointerIndex">Index of the pointer.</param>
        /// <param name="rangeIndex">Index of the range.</param>
        /// <param name="annotationIndex">Index of the annotation.</param>
        /// <returns>Mouse event arguments.</returns>
        private static MouseEventArgs GetMouseEventArgs(bool cancel, double x, double y, double axisIndex, double pointerIndex, double rangeIndex, double annotationIndex)
        {
            return new MouseEventArgs() { Cancel = cancel, X = x, Y = y, AxisIndex = axisIndex, PointerIndex = pointerIndex, RangeIndex = rangeIndex, AnnotationIndex = annotationIndex };
        }

        /// <summary>
        /// Method is used to get drag event arguments.
        /// </summary>
        /// <param name="axisIndex">The axis index.</param>
        /// <param name="pointerIndex">The pointer index.</param>
        /// <returns>The pointer drag event args.</returns>
        private PointerDragEventArgs GetDragEventArguments(int axisIndex, int pointerIndex)
        {
            // A missing value list gives 0; current and previous values start equal and callers
            // overwrite whichever one changes.
            double pointerValue = this.Axes[axisIndex].AxisValues.PointerValue?[pointerIndex] ?? 0;
            return new PointerDragEventArgs() { AxisIndex = axisIndex, PointerIndex = pointerIndex, CurrentValue = (float)pointerValue, PreviousValue = (float)pointerValue };
        }

        /// <summary>
        /// Method is used to export as pdf.
        /// </summary>
        /// <param name="fileName">The file name.</param>
        /// <param name="orientation">The orientation.</param>
        /// <param name="allowDownload">A boolean value indicating whether to allow download the document.</param>
        /// <returns>The <see cref="Task"/> representing the asynchronous operation.</returns>
        private async Task<string> ExportToPdf(string fileName, PdfPageOrientation orientation, bool allowDownload)
        {
            // The chart is first rendered to PNG by the script without downloading; the result is
            // a data URL.
            var imageData = await this.JSRuntime.InvokeAsync<string>("sfExport.exportToImage", new object[] { "PNG", fileName, this.ID + "_svg", false, true, this.Theme.ToString() }).ConfigureAwait(true);
            // The part after "base64," is the image data; without it there is no image and the
            // export returns an empty string.
            var chartData = string.IsNullOrEmpty(imageData) ? Array.Empty<string>() : imageData.Split("base64,");
            if (chartData.Length < 2)
            {
                return string.Empty;
            }

            byte[] imageBytes = Convert.FromBase64String(chartData[1]);
            using (var initialStream = new MemoryStream(imageBytes))
            {
                // The PNG is drawn at the page origin on a single page with the requested
                // orientation.
                using (var document = new Syncfusion.PdfExport.PdfDocument())
                {
                    document.PageSettings.Orientation = orientation;
                    var page = document.Pages.Add();
                    var graphics = page.Graphics;
                    using (var image = new Syncfusion.PdfExport.PdfBitmap(initialStream))
                    {
                        graphics.DrawImage(image, 0, 0);
                        using Stream memoryStream = new MemoryStream();
                        document.Save(memoryStream);
                        // The stream is rewound after saving, and its bytes become the base64 PDF.
                        memoryStream.Position = 0;
                        imageData = Convert.ToBase64String(((MemoryStream)memoryStream).ToArray());
                        // When downloading, the script saves the file and the method returns an
                        // empty string; otherwise it returns a PDF data URL.
                        if (allowDownload)
                        {
                            await this.InvokeMethod("sfExport.downloadPdf", new object[] { imageData, fileName }).ConfigureAwait(true);
                            imageData = string.Empty;
                        }
                        else
                        {
                            imageData = "data:application/pdf;base64," + imageData;
                        }
                    }
                }
            }

            return imageData;
        }

        /// <summary>
        /// Method is used to get the instance.
        /// </summary>
        /// <returns>Dictionary of objects.</returns>
        private Dictionary<string, object> GetInstance()
        {
            // Sent to the script at initialization as the raw Height and Width parameter strings.
            var instance = new Dictionary<string, object>() { { "height", this.Height }, { "width", this.Width } };
            return instance;
        }

        /// <inheritdoc />
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed literals so the renderer can match frames across renders;
            // new elements need new unique numbers.
            builder.OpenComponent<CspStyleSourceProvider>(0);
            builder.CloseComponent();
            // The shared count rises by one per render while it is between 0 and 5, so 5 becomes 6
            // and stays 6; negative values stay unchanged.
            this.SyncfusionService.ComponentCount += (this.SyncfusionService.ComponentCount < 0 || this.SyncfusionService.ComponentCount > 5) ? 0 : 1;
            // The module init component is added once per shared service, by whichever component
            // renders first.
            if (!this.SyncfusionService.IsModuleInitComponentInitialized)
            {
                this.SyncfusionService.IsModuleInitComponentInitialized = true;
                builder.OpenComponent<ModuleInitComponent>(1);
                builder.CloseComponent();
            }

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "id", this.ID);
            // The size style is passed as data so the script can apply it, and the captured
            // element reference is what OnAfterScriptRendered passes to initialize.
            builder.AddAttribute(4, "data-sf-style", this.GetStyle());
            builder.AddElementReferenceCapture(5, value => this.Element = value);
            // Child settings components receive this gauge through the cascading value and push
            // their settings through UpdateChildProperties.
            builder.OpenComponent<CascadingValue<SfLinearGauge>>(6);
            builder.AddAttribute(7, "Value", this);
            builder.AddAttribute(8, "ChildContent", (RenderFragment)this.RenderGaugeContent);
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// Method is used to render the gauge content inside the cascading value.
        /// </summary>
        /// <param name="builder">The render tree builder.</param>
        private void RenderGaugeContent(RenderTreeBuilder builder)
        {
            // Child content is rendered first so settings components register before the layout
            // below is read.
            builder.AddContent(9, this.ChildContent);
            if (this.AxisRender != null)
            {
                if (this.IsStaticServerRendering())
                {
                    builder.OpenComponent<Internal.StaticRenderer>(10);
                    builder.CloseComponent();
                }

                // HTML overlays live in a relatively positioned div, so annotations and tooltips
                // can be placed over the SVG.
                builder.OpenElement(11, "div");
                builder.AddAttribute(12, "id", this.ID + "_Secondary_Element");
                builder.AddAttribute(13, "data-sf-style", "position:relative");
                if (this.AxisRender.AnnotationSettings != null)
                {
                    builder.OpenComponent<Internal.AnnotationRender>(14);
                    builder.CloseComponent();
                }

                if (this.Tooltip.TooltipSetting != null)
                {
                    if (this.Tooltip.TooltipSetting.IsRange || this.Tooltip.TooltipSetting.IsPointer || this.Tooltip.TooltipSetting.IsTitle)
                    {
                        builder.OpenComponent<Internal.TooltipRender>(15);
                        builder.CloseComponent();
                    }
                }

                builder.CloseElement();
            }

            if (this.AxisRender != null)
            {
                Internal.RectOptions? rectBorder = this.AxisRender.RectBorder;
                Internal.TextOptions? titleOptions = this.AxisRender.TitleOptions;
                builder.OpenElement(16, "svg");
                // The SVG id is ID plus "_svg", which image export, PDF export and printing use to
                // find the picture.
                builder.AddAttribute(17, "id", this.ID + "_svg");
                builder.AddAttribute(18, "height", this.svgHeight);
                builder.AddAttribute(19, "width", this.svgWidth);
                builder.OpenElement(20, "rect");
                builder.AddAttribute(21, "opacity", "1");
                builder.AddAttribute(22, "id", rectBorder?.Id);
                // Blazor omits attributes whose value is null, so without border layout the rect
                // has no position, size or colours.
                builder.AddAttribute(23, "y", rectBorder != null ? rectBorder.Y.ToString(this.Culture) : null);
                builder.AddAttribute(24, "x", rectBorder != null ? rectBorder.X.ToString(this.Culture) : null);
                builder.AddAttribute(25, "fill", rectBorder?.Fill);
                builder.AddAttribute(26, "stroke", rectBorder?.Stroke);
                builder.AddAttribute(27, "stroke-width", (object?)rectBorder?.StrokeWidth);
                builder.AddAttribute(28, "stroke-dasharray", rectBorder?.DashArray);
                builder.AddAttribute(29, "height", rectBorder != null ? rectBorder.Height.ToString(this.Culture) : null);
                builder.AddAttribute(30, "width", rectBorder != null ? rectBorder.Width.ToString(this.Culture) : null);
                builder.CloseElement();
                // The title text is drawn only when the axis renderer gave it an id, and its font
                // comes from the inline style data.
                if (!string.IsNullOrEmpty(titleOptions?.Id))
                {
                    builder.OpenElement(31, "text");
                    builder.AddAttribute(32, "id", titleOptions.Id);
                    builder.AddAttribute(33, "x", titleOptions.X.ToString(this.Culture));
                    builder.AddAttribute(34, "y", titleOptions.Y.ToString(this.Culture));
                    builder.AddAttribute(35, "fill", titleOptions.Fill);
                    builder.AddAttribute(36, "opacity", (object)titleOptions.Opacity);
                    builder.AddAttribute(37, "text-anchor", titleOptions.TextAnchor);
                    builder.AddAttribute(38, "aria-label", titleOptions.Description);
                    builder.AddAttribute(39, "role", "region");
                    builder.AddAttribute(40, "data-sf-style", "font-size:" + titleOptions.FontSize + "; font-style:" + titleOptions.FontStyle + "; font-family:" + titleOptions.FontFamily + "; font-weight:" + titleOptions.FontWeight + ";user-select:none;");
                    builder.AddContent(41, titleOptions.Text);
                    builder.CloseElement();
                }

                // The container shape is drawn only for a positive container width.
                if (this.Container.Width > 0)
                {
                    builder.OpenComponent<Internal.ContainerRender>(42);
                    builder.CloseComponent();
                }

                if (this.AxisRender != null)
                {
                    builder.OpenComponent<Internal.AxisRender>(43);
                    builder.CloseComponent();
                }

                builder.CloseElement();
            }
        }
    }
}
