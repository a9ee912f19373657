/*
 * Shows the column filter dialog for the column whose filter icon was clicked, and re-renders
 * whenever a FilterComponentUpdate event is published. It subscribes once through the parent's
 * event aggregator and reads the parent's filter state on every render, so the dialog appears or
 * disappears with that state.
 */
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// Represents a filter render.
    /// </summary>
    public class FilterRender : ComponentBase
    {
        /// <summary>
        /// Gets or sets parent node
        /// </summary>
        [CascadingParameter]
        public SfSpreadsheet? Parent { get; set; }

        /// <inheritdoc/>
        protected override void OnInitialized()
        {
            base.OnInitialized();
            // Needs the cascaded spreadsheet; if Parent is missing, this line throws.
            Parent!.EventAggregator.Add("FilterComponentUpdate", FilterCompUpdate);
        }

        internal async void FilterCompUpdate(object? args)
        {
            // InvokeAsync runs StateHasChanged on the renderer's context, so the event can be
            // raised from any thread.
            await InvokeAsync(StateHasChanged);
        }

        /// <inheritdoc/>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // The dialog renders only when both the clicked flag and the column are set.
            if (Parent!.FilterModule.IsFilterIconClicked == true && Parent.FilterModule.FilterIconColumn != null)
            {
                __builder.OpenComponent<ExcelFilterDialog>(0);
                __builder.AddComponentParameter(1, "Column", Parent.FilterModule.FilterIconColumn);
                __builder.CloseComponent();
            }
        }
    }
}
