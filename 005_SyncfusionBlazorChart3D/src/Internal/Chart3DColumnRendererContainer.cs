/*
 * Lays out the chart's columns side by side across the chart area and tells each column which
 * horizontal axes it hosts. During layout, HandleChartSizeChange walks the registered
 * Chart3DColumnRenderer instances from left to right. Each one sizes itself from the width still
 * unclaimed, and the running left edge then moves past it. AssignAxisToColumn clears every
 * column's Axes and refills them from the chart's axis renderer container, so both columns and
 * axes must be registered before it runs. When no column is declared, BuildRenderTree emits one
 * default renderer, and OnRendererAdded gives it a generated element that
 * RemoveDefaultColumnElement can later find by its key.
 */
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components;
using Syncfusion.Blazor.DataVizCommon;
using System.Collections.Generic;

namespace Syncfusion.Blazor.Chart3D.Internal
{
    /// <summary>
    /// Represents a container class that manages a collection of <see cref="Chart3DColumnRenderer"/> instances 
    /// for rendering column elements in a 3D chart.
    /// </summary>
    public class Chart3DColumnRendererContainer : Chart3DRendererContainer
    {
        #region OverrideMethods

        /// <summary>
        /// Handles the initialization logic when the column renderer container is first created.
        /// It registers the container with the chart's renderer system and sets up the SVG renderer.
        /// </summary>
        protected override void OnInitialized()
        {
            // Joins the chart's render queue and publishes this container on the chart. The column
            // renderers read that reference in their own OnInitialized to register themselves.
            this.AddToRenderQueue(this);
            if (this.Chart3D != null)
            {
                Chart3D.Chart3DColumnRendererContainer = this;
            }

            // Reuses the chart's SVG renderer; it stays null when there is no chart.
            SvgRenderer = Chart3D?.SvgRenderer;

        }

        /// <summary>
        /// Triggers a UI state change when a new column element is added to the container.
        /// The element is already added by the <see cref="Chart3DRendererContainer.AddElement(IChart3DElement, bool)"/> method.
        /// </summary>
        /// <param name="element">The column element that was added.</param>
        protected override void OnElementAdded(IChart3DElement element)
        {
            StateHasChanged();
        }

        /// <summary>
        /// Handles the removal of a column element from the container.
        /// Updates the renderer list and triggers a UI refresh if the chart is not being disposed.
        /// </summary>
        /// <param name="element">The column element that was removed.</param>
        protected override void OnElementRemoved(IChart3DElement element)
        {
            // Nothing is touched once the container is disposed. The element is cast to
            // Chart3DColumn, so only column elements are expected here. Its renderer is dropped
            // from Renderers, so later size passes no longer lay it out.
            if (!IsDisposed)
            {
                Renderers.Remove(((Chart3DColumn)element)?.Renderer);
                // The refresh is scheduled through InvokeAsync without being awaited, and it is
                // skipped while the chart itself is being disposed.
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
        /// Recalculates the width and left positions of each column renderer based on the total available chart area.
        /// </summary>
        /// <param name="rect">The new rectangle defining the total chart area.</param>
        public override void HandleChartSizeChange(Rect rect)
        {
            // Each column is sized from the width still unclaimed and the left edge reached so
            // far. The flag passed is true for every renderer except the final one, which
            // therefore takes all remaining width. Example: with rect X=0, Width=600 and columns
            // "50%" and "40%", the first gets min(600, 300)=300 at left 0. That leaves 300, and
            // the second, being final, gets 300 at left 300 rather than 240.
            if (rect != null)
            {
                // A negative rect width is clamped to zero, so no column starts with a negative
                // budget.
                double remainingWidth = System.Math.Max(0, rect.Width);
                double columnLeft = rect.X;
                Chart3DColumnRenderer currentRenderer;
                for (int i = 0, s = Renderers.Count; i < s; i++)
                {
                    currentRenderer = (Chart3DColumnRenderer)Renderers[i];
                    currentRenderer.HandleChartSizeChange(rect, remainingWidth, columnLeft, i != s - 1);
                    // Both running values advance by what the renderer actually claimed, so the
                    // next column starts where this one ends.
                    remainingWidth -= currentRenderer.ComputedWidth;
                    columnLeft += currentRenderer.ComputedWidth;
                }
            }
        }

        /// <summary>
        /// Builds the Blazor render tree by either constructing custom column elements or using default renderers 
        /// if no elements are present.
        /// </summary>
        /// <param name="builder">The <see cref="RenderTreeBuilder"/> used to create UI.</param>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (builder == null)
            {
                return;
            }
            var i = 0;
            // When elements are declared, the base class renders them. When nothing is declared
            // and no renderer is registered yet, one component is emitted per DefaultRendererType
            // entry, which is a single Chart3DColumnRenderer. When ContainerUpdate is false,
            // nothing is emitted.
            if (ContainerUpdate && Elements.Count > 0)
            {
                base.BuildRenderTree(builder);
            }
            else if (ContainerUpdate && Renderers.Count == 0)
            {
                foreach (var item in DefaultRendererType)
                {
                    builder.OpenComponent(i++, item);
                    builder.CloseComponent();
                }
            }
            // Cleared after every build, so the container does not draw again until something
            // raises the flag.
            RendererShouldRender = false;
        }

        /// <summary>
        /// Handles the event when a renderer is added to the column container.
        /// </summary>
        /// <param name="renderer">The renderer instance that has been added.</param>
        /// <param name="element">The corresponding column element.</param>
        protected override void OnRendererAdded(IChart3DElementRenderer renderer, IChart3DElement element)
        {
            if (renderer != null)
            {
                // A renderer added without an element is the default one emitted by
                // BuildRenderTree. It gets a fresh Chart3DColumn tagged "chartcolumn_default", the
                // key RemoveDefaultColumnElement searches for. Every renderer is then bound to its
                // element, which the renderer's OnInitialized dereferences.
                if (element == null)
                {
                    element = new Chart3DColumn();
                    element.RendererKey = "chartcolumn_default";
                    Elements.Add(element);
                }
                ((Chart3DColumnRenderer)renderer).ChartColumn = (Chart3DColumn)element;
            }
        }

        /// <summary>
        /// Removes the default column element from the container and disposes it.
        /// </summary>
        internal void RemoveDefaultColumnElement()
        {
            // Only the generated default element carries this key, so declared columns are never
            // disposed here. The chart is set as its Container before ComponentDispose is called.
            var defaultElement = (Chart3DColumn)Elements.Find(item => item.RendererKey == "chartcolumn_default");
            if (defaultElement != null)
            {
                defaultElement.Container = Chart3D;
                defaultElement.ComponentDispose();
            }
        }

        /// <summary>
        /// Assigns X-axis to column renderers and ensures correct span allocation across columns.
        /// </summary>
        internal void AssignAxisToColumn()
        {
            // Axes are rebuilt from scratch on each call, so repeated calls do not pile up
            // duplicates.
            Renderers.ForEach(renderer => ((Chart3DColumnRenderer)renderer).Axes.Clear());
            if (Chart3D?.Chart3DAxisRendererContainer != null)
            {
                foreach (var item in Chart3D.Chart3DAxisRendererContainer.Renderers)
                {
                    // Only horizontal axes that have an Axis instance are placed into columns;
                    // vertical ones are handled by the row container.
                    if (item.Axis != null && item.Orientation == Orientation.Horizontal)
                    {
                        var axis = item.Axis;
                        var actualColumn = GetActualColumn(axis);
                        var columnRenderer = (Chart3DColumnRenderer)Renderers[actualColumn];
                        item.SetInverseAndOpposedPosition();
                        columnRenderer.Axes.Add(axis);
                        {
                            // An axis spanning several columns is also added to the following
                            // columns, clipped to the column count. Example: with three columns,
                            // ColumnIndex 1 and Span 3, end = min(4, 3) = 3, so the axis sits in
                            // columns 1 and 2. A span of 1 adds nothing beyond the first column.
                            var end = (actualColumn + item.Axis.Span) > Renderers.Count ? Renderers.Count : actualColumn + axis.Span;
                            for (var i = actualColumn + 1; i < end; i++)
                            {
                                var renderer = Renderers[i] as Chart3DColumnRenderer;
                                renderer?.Axes.Add(axis);
                                if (renderer != null)
                                {
                                    Renderers[i] = renderer;
                                }
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region InternalMethods

        /// <summary>
        /// Sets the default column renderer values.
        /// </summary>
        internal override void SetChart3DDefaultRendererValues()
        {
            // Until the chart has an initial rect, a zero-sized rect is laid out, which gives
            // every column zero width at X=0.
            HandleChartSizeChange(this.Chart3D?.InitialRect ?? new Rect(0, 0, 0, 0));
        }
        #endregion
        #region pivate methods

        /// <summary>
        /// Gets the actual column.
        /// </summary>
        /// <param name="axis">The axis.</param>
        /// <returns></returns>
        private int GetActualColumn(Chart3DAxis axis)
        {
            // Clamps the axis's ColumnIndex into the range of existing columns. A negative index
            // maps to 0, and one at or past the count maps to the final column. Example: with 2
            // columns, index 5 gives 1 and index -3 gives 0.
            var rendererCount = Renderers.Count;
            int columnIndex = System.Convert.ToInt32(axis.ColumnIndex);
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
        #endregion
        /// <summary>
        /// Gets or sets the type of the default renderer.
        /// </summary>
        /// <value>
        /// The type of the default renderer.
        /// </value>
        internal override List<System.Type> DefaultRendererType { get; set; } = new()
        {
            typeof(Chart3DColumnRenderer)
        };
    }
}
