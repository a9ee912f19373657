/*
 * Renders a colgroup for the window of columns currently scrolled into view on the active sheet,
 * and rebuilds it whenever the parent raises "UpdateWidthController" or "ContentStateChange". The
 * window starts at the virtual scroll controller's StartColumnIndex and spans up to 41 column
 * indexes. Each column's width is replaced by the width in the sheet's ResizedColumnWidths when
 * that holds an entry for its index. When no columns fall in the window, forty 64-pixel columns
 * are written instead.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// Represents the class that handles column width resizing and initial width initialization during scrolling.
    /// </summary>
    public class WidthSetter : ComponentBase, IDisposable
    {
        /// <summary>
        /// Renders column elements and adjusts their width based on the spreadsheet's resized column widths.
        /// </summary>
        /// <param name="__builder"></param>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "colgroup");
            var columns = GetColumns();

            if (columns.Count == 0)
            {
                for (int k = 0; k < 40; k++)
                {
                    __builder.AddMarkupContent(1, "<col style=\"width: 64px;\">");
                }
            }
            else
            {
                var resizedWidths = Parent.Spreadsheets[Parent.ActiveSheet].ResizedColumnWidths;
                // When ResizedColumnWidths is null, no col elements are written even though
                // columns exist.
                if (resizedWidths != null)
                {
                    foreach (var column in columns)
                    {
                        // The width is written back onto the column object, so it persists after
                        // rendering; for example, index 5 resized to 120 renders as "width:
                        // 120px".
                        column.Width = resizedWidths.TryGetValue(column.Index, out var width) ? width : column.Width;
                        __builder.OpenElement(2, "col");
                        __builder.AddAttribute(3, "style", $"width: {column.Width}px");
                        __builder.CloseElement();
                    }
                }
            }
            __builder.CloseElement();
        }

        /// <summary>
        /// Gets or sets the parent spreadsheet component.
        /// </summary>
        [CascadingParameter]
        public SfSpreadsheet Parent { get; set; }

        private List<SpreadsheetColumn> GetColumns()
        {
            int startColumn = Parent.VirtualScrollController.StartColumnIndex;
            // Both bounds are inclusive, so a StartColumnIndex of 10 selects indexes 10 through
            // 50, which is at most 41 columns.
            return Parent.GetActiveSheet().Columns.Where(col => col.Index >= startColumn && col.Index <= startColumn + 40).ToList();
        }

        /// <summary>
        /// Initializes the component and adds events to handle width updates and content state changes.
        /// </summary>
        protected override void OnInitialized()
        {
            // Both events only trigger a re-render, and a null Parent skips the subscription.
            Parent?.EventAggregator.Add("UpdateWidthController", InvokeStateChange);
            Parent?.EventAggregator.Add("ContentStateChange", InvokeStateChange);
        }

        private void InvokeStateChange(object args)
        {
            // InvokeAsync moves StateHasChanged onto the renderer's context, because the events
            // may be raised from elsewhere.
            InvokeAsync(() =>
            {
                StateHasChanged();
            });
        }

        /// <summary>
        /// Releases the resources used by the <see cref="WidthSetter"/> component.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the resources used by the <see cref="WidthSetter"/> component.
        /// </summary>
        /// <param name="disposing">True if the method is called from Dispose(), false if called from a finalizer.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unsubscribes before Parent is cleared, because removal goes through it.
                Parent?.EventAggregator.Remove("UpdateWidthController", InvokeStateChange);
                Parent?.EventAggregator.Remove("ContentStateChange", InvokeStateChange);
                Parent = null;
            }
        }
    }
}
