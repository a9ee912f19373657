/*
 * Stacks the chart's rows from the bottom of the chart area upward and tells each row which
 * vertical axes it hosts. HandleChartSizeChange starts at the bottom edge and lets each
 * Chart3DRowRenderer size itself from the height still unclaimed. It then moves the running
 * position up by the height that row claimed. AssignAxisToRow clears every row's Axes and rebuilds
 * them from the chart's axis renderer container, so rows and axes must both be registered first.
 * With no row declared, BuildRenderTree emits one default row renderer, which OnRendererAdded
 * pairs with a generated element that RemoveDefaultRowElement later finds by its key.
 */
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components;
using Syncfusion.Blazor.DataVizCommon;
using System.Collections.Generic;

namespace Syncfusion.Blazor.Chart3D.Internal
{
    /// <summary>
    /// Represents a container for managing 3D chart row renderers in a <see cref="SfChart3D"/> component.
    /// </summary>
    public class Chart3DRowRendererContainer : Chart3DRendererContainer
    {
        #region OverrideMethods

        /// <summary>
        /// Handles the initialization logic when the row renderer container is first created.
        /// </summary>
        protected override void OnInitialized()
        {
            // Joins the chart's render queue and publishes this container on the chart, where row
            // renderers look it up to register themselves.
            this.AddToRenderQueue(this);
            if (this.Chart3D != null)
            {
                Chart3D.Chart3DRowRendererContainer = this;
            }
            SvgRenderer = Chart3D?.SvgRenderer;
        }

        /// <summary>
        /// Triggers a UI state change when a new row element is added to the container.
        /// The element is already added by the <see cref="Chart3DRendererContainer.AddElement(IChart3DElement, bool)"/> method.
        /// </summary>
        /// <param name="element">The row element that was added.</param>
        protected override void OnElementAdded(IChart3DElement element)
        {
            StateHasChanged();
        }

        /// <summary>
        /// Method to update the chart after the element is removed.
        /// The element is already removed by the <see cref="Chart3DRendererContainer.RemoveElement(IChart3DElement)"/> method.
        /// </summary>
        /// <param name="element">The row element that was removed.</param>
        protected override void OnElementRemoved(IChart3DElement element)
        {
            if (!IsDisposed)
            {
                // Skipped once disposed. The removed element's renderer leaves Renderers so that
                // later size passes ignore it; the cast means only row elements are expected here.
                Renderers.Remove(((Chart3DRow)element)?.Renderer);
                // The refresh is queued through InvokeAsync without being awaited, and it is
                // skipped while the chart is being disposed.
                if (Chart3D != null && !Chart3D.Chart3DDisposed())
                {
                    //// To update the chart once the component is removed.
                    this.InvokeAsync(StateHasChanged);
                }
            }
        }
        #endregion

        #region PublicMethods

        /// <summary>
        /// Adjusts the height and top positions of each row renderer based on the starting bottom of the chart area.
        /// </summary>
        /// <param name="rect">The rectangle representing the total chart area.</param>
        public override void HandleChartSizeChange(Rect rect)
        {
            if (rect != null)
            {
                // Row 0 is the bottom row: rowTop starts at the bottom edge and decreases. The
                // flag is true for every row but the final one, which takes all remaining height.
                // Example: with Y=10, Height=400 and rows "25%" and "50%", the first gets height
                // 100 with top 310. That leaves 300 with rowTop at 310, so the second, being
                // final, gets 300 with top 10.
                double remainingHeight = System.Math.Max(0, rect.Height);
                double rowTop = rect.Y + rect.Height;
                Chart3DRowRenderer currentRenderer;
                int renderersCount = Renderers.Count;
                for (int i = 0; i < renderersCount; i++)
                {
                    currentRenderer = (Chart3DRowRenderer)Renderers[i];
                    currentRenderer.HandleChartSizeChange(rect, remainingHeight, rowTop, i != (renderersCount - 1));
                    // Both running values shrink by the claimed height, so the next row sits
                    // directly above this one.
                    remainingHeight -= currentRenderer.ComputedHeight;
                    rowTop -= currentRenderer.ComputedHeight;
                }
            }
        }


        /// <summary>
        /// Builds the Blazor render tree by either constructing custom elements or using default renderers if none exist.
        /// </summary>
        /// <param name="builder">The <see cref="RenderTreeBuilder"/> used to create UI .</param>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            var i = 0;
            // Declared elements are rendered by the base class. With none declared and no renderer
            // registered, a single default Chart3DRowRenderer component is emitted. Nothing is
            // emitted when ContainerUpdate is false, and unlike the column container this method
            // leaves RendererShouldRender unchanged.
            if (ContainerUpdate && Elements.Count > 0)
            {
                base.BuildRenderTree(builder);
            }
            else if (ContainerUpdate && Renderers.Count == 0)
            {
                foreach (var item in DefaultRendererType)
                {
                    builder?.OpenComponent(i++, item);
                    builder?.CloseComponent();
                }
            }
        }

        /// <summary>
        /// Handles the event when a renderer is added to the row container.
        /// </summary>
        /// <param name="renderer">The renderer instance that has been added.</param>
        /// <param name="element">The corresponding row element model.</param>
        protected override void OnRendererAdded(IChart3DElementRenderer renderer, IChart3DElement element)
        {
            if (renderer != null)
            {
                // A null element marks the default renderer. It receives a new Chart3DRow keyed
                // "chartrow_default" so that RemoveDefaultRowElement can find it. Every renderer
                // is then bound to its element, which its OnInitialized dereferences.
                if (element == null)
                {
                    element = new Chart3DRow();
                    element.RendererKey = "chartrow_default";
                    Elements.Add(element);
                }
                ((Chart3DRowRenderer)renderer).ChartRow = (Chart3DRow)element;
            }
        }

        /// <summary>
        /// Assigns Y-axis to row renderers and ensures correct span allocation across rows.
        /// </summary>
        internal void AssignAxisToRow()
        {
            // Row axes are rebuilt from nothing on each call, so repeating the call adds no
            // duplicates.
            Renderers.ForEach(rowRenderer => ((Chart3DRowRenderer)rowRenderer).Axes.Clear());
            if (Chart3D?.Chart3DAxisRendererContainer != null)
            {
                foreach (var item in Chart3D.Chart3DAxisRendererContainer.Renderers)
                {
                    // Only vertical axes are placed into rows; horizontal ones are handled by the
                    // column container.
                    if (item.Orientation == Orientation.Vertical)
                    {
                        var axis = item.Axis ?? null;
                        var actualRow = GetActualRow(axis);
                        var rowRenderer = (Chart3DRowRenderer)Renderers[actualRow];
                        item.SetInverseAndOpposedPosition();
                        rowRenderer.Axes.Add(axis);
                        {
                            // An axis spanning several rows is added to each following row, up to
                            // the row count. Example: with four rows, RowIndex 2 and Span 3, end =
                            // min(5, 4) = 4, so the axis sits in rows 2 and 3.
                            var end = (actualRow + (item.Axis?.Span ?? 0)) > Renderers.Count ? Renderers.Count : actualRow + axis.Span;
                            for (var i = (actualRow + 1); i < end; i++)
                            {
                                var renderer = (Chart3DRowRenderer)Renderers[i];
                                renderer.Axes.Add(axis);
                                Renderers[i] = renderer;
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region private methods

        /// <summary>
        /// Gets the actual row.
        /// </summary>
        /// <param name="axis">The axis.</param>
        /// <returns></returns>
        private int GetActualRow(Chart3DAxis axis)
        {
            // RowIndex is clamped to the existing rows. A negative index becomes 0, and one at or
            // beyond the count becomes the final row. Example: with 3 rows, RowIndex 7 gives 2.
            var rendererCount = Renderers.Count;
            int columnIndex = System.Convert.ToInt32(axis.RowIndex);
            if (columnIndex < rendererCount)
            {
                if (columnIndex >= 0)
                {
                    return columnIndex;
                }
                return 0;
            }
            else
            {
                return rendererCount - 1;
            }
        }

        /// <summary>
        /// Removes the default row element from the container and disposes it.
        /// </summary>
        internal void RemoveDefaultRowElement()
        {
            // Only the generated default carries this key, so declared rows are left alone. The
            // chart is set as its Container before it is disposed.
            var defaultElement = (Chart3DRow)Elements.Find(item => item.RendererKey == "chartrow_default");
            if (defaultElement != null)
            {
                defaultElement.Container = Chart3D;
                defaultElement.ComponentDispose();
            }
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// Sets the default row renderer values.
        /// </summary>
        internal override void SetChart3DDefaultRendererValues()
        {
            // Until the chart has an initial rect, a zero rect is used, so every row gets height 0
            // with top 0.
            HandleChartSizeChange(this.Chart3D?.InitialRect ?? new Rect(0, 0, 0, 0));
        }

        #endregion
        /// <summary>
        /// Gets or sets the type of the default renderer.
        /// </summary>
        /// <value>
        /// The type of the default renderer.
        /// </value>
        internal override List<System.Type> DefaultRendererType { get; set; } = new()
        {
            typeof(Chart3DRowRenderer)
        };
    }
}
