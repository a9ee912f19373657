/*
 * Base of the gauge's settings components (axes, ticks, ranges, pointers, fonts, borders...). Each
 * one is both a child component that a page opens inside SfLinearGauge and the model object the
 * renderers read. It finds the gauge through the gauge's cascading value, so it may sit at any
 * depth, even inside another settings component. The first parameter set registers it with its
 * parent (Register); disposal takes it out again (Unregister). Later parameter sets compare the
 * values the page supplied with the last ones, leaving out cascading values, render fragments and
 * callbacks; when something changed, OnSettingsChangedAsync asks the gauge to redraw. Values that
 * the layout writes back into a settings object (tick heights, theme fonts) are therefore not
 * taken for changes by the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.LinearGauge
{
    /// <summary>
    /// Represents the base of the linear gauge settings components.
    /// </summary>
    public abstract class LinearGaugeSettingsBase : ComponentBase, IDisposable
    {
        /// <summary>
        /// The values the page supplied at the last parameter set; null until the first one.
        /// </summary>
        private Dictionary<string, object?>? suppliedValues;

        /// <summary>
        /// The names of the values that changed at the last parameter set.
        /// </summary>
        private List<string> changedNames = new List<string>();

        /// <summary>
        /// Gets or sets the gauge that holds this setting.
        /// </summary>
        [CascadingParameter]
        internal SfLinearGauge? LinearGauge { get; set; }

        /// <summary>
        /// Gets or sets the nested settings.
        /// </summary>
        [Parameter]
        public RenderFragment? ChildContent { get; set; }

        /// <summary>
        /// Gets a value indicating whether this setting has been registered with its parent.
        /// </summary>
        internal bool IsRegistered { get; private set; }

        /// <inheritdoc />
        public override Task SetParametersAsync(ParameterView parameters)
        {
            Dictionary<string, object?> values = new Dictionary<string, object?>();
            foreach (ParameterValue parameter in parameters)
            {
                // Cascading values, render fragments and callbacks say nothing about the drawing.
                if (!parameter.Cascading && parameter.Value is not Delegate && parameter.Value is not EventCallback)
                {
                    values[parameter.Name] = parameter.Value;
                }
            }

            this.changedNames = this.suppliedValues == null ? new List<string>() : values.Keys.Union(this.suppliedValues.Keys)
                .Where(name => !values.TryGetValue(name, out object? value) || !this.suppliedValues.TryGetValue(name, out object? previous) || !Equals(value, previous)).ToList();
            this.suppliedValues = values;
            return base.SetParametersAsync(parameters);
        }

        /// <summary>
        /// Disposes the setting and takes it out of its parent.
        /// </summary>
        public void Dispose()
        {
            if (this.IsRegistered)
            {
                this.IsRegistered = false;
                this.Unregister();
                _ = this.LinearGauge?.PropertyChangeHandler();
            }
        }

        /// <inheritdoc />
        protected override async Task OnParametersSetAsync()
        {
            if (!this.IsRegistered)
            {
                this.IsRegistered = true;
                this.Register();
                // Before the first layout this does nothing; a setting added later is drawn.
                if (this.LinearGauge != null)
                {
                    await this.LinearGauge.PropertyChangeHandler().ConfigureAwait(true);
                }
            }
            else if (this.changedNames.Count > 0)
            {
                await this.OnSettingsChangedAsync(this.changedNames).ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Renders the nested settings.
        /// </summary>
        /// <param name="builder">The render tree builder.</param>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddContent(0, this.ChildContent);
        }

        /// <summary>
        /// Renders the nested settings with this setting as their cascading parent.
        /// </summary>
        /// <typeparam name="T">The type the nested settings ask for.</typeparam>
        /// <param name="builder">The render tree builder.</param>
        /// <param name="value">This setting.</param>
        protected void CascadeChildContent<T>(RenderTreeBuilder builder, T value)
        {
            builder.OpenComponent<CascadingValue<T>>(0);
            builder.AddComponentParameter(1, "Value", value);
            builder.AddComponentParameter(2, "IsFixed", true);
            builder.AddComponentParameter(3, "ChildContent", this.ChildContent);
            builder.CloseComponent();
        }

        /// <summary>
        /// Puts this setting into its parent.
        /// </summary>
        internal abstract void Register();

        /// <summary>
        /// Takes this setting out of its parent.
        /// </summary>
        internal abstract void Unregister();

        /// <summary>
        /// Called when the page changed one of the supplied values; redraws the gauge.
        /// </summary>
        /// <param name="names">The names of the changed parameters.</param>
        /// <returns>The <see cref="Task"/> representing the asynchronous operation.</returns>
        internal virtual Task OnSettingsChangedAsync(IReadOnlyCollection<string> names)
        {
            return this.LinearGauge?.PropertyChangeHandler() ?? Task.CompletedTask;
        }
    }
}
