/*
 * Render bases of the chart: Chart3DRenderer (a child component with a render queue),
 * Chart3DRendererContainer (turns its elements into renderer components and pairs each renderer
 * with its element), the axis layout base, the axis container, and the interfaces the renderers and
 * elements implement. Renderers and elements are kept as dynamic lists because each container
 * reads them through its own concrete types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.Chart3D.Internal
{
    public interface IChart3DElement
    {
        /// <summary>
        /// The container records this key once a renderer is paired with the element. A null key is
        /// recorded as the empty string, so two elements with null keys share one entry and only
        /// the first of them can be paired.
        /// </summary>
        string RendererKey { get; set; }

        /// <summary>
        /// BuildRenderers opens a component of this type for the element. An element whose type is
        /// null gets no renderer component.
        /// </summary>
        Type RendererType { get; set; }
    }

    public interface IChart3DElementRenderer
    {
        void InvalidateRender();

        void HandleLayoutChange();
    }

    /// <summary>
    /// A marker interface with no members. AssignAxisToSeries receives lists of it and uses only
    /// the series renderers in them.
    /// </summary>
    public interface IChart3DRequireAxis
    {
    }

    public interface IChart3DSubcomponentTracker
    {
        void PushSubcomponent();

        void PopSubcomponent();
    }

    public interface IChart3DLegendMethods
    {
        void Chart3DGetRenderPoint(Chart3DLegendOption legendOption, Chart3DEventLocation start, double textPadding, Chart3DLegendOption prevLegend, Rect rect, int count, int firstLegend);

        void Chart3DGetLegendBounds(Size availableSize, Rect legendBounds, Chart3DLegendSettings legend);
    }

    public class Chart3DRenderer : SfOwningComponentBase
    {
        /// <summary>
        /// Holds child renderers that wait for ProcessRenderQueue. Each renderer appears at most
        /// once, and the list is emptied after every pass.
        /// </summary>
        private readonly List<Chart3DRenderer> renderQueue = new List<Chart3DRenderer>();

        [CascadingParameter]
        internal SfChart3D Chart3D { get; set; }

        /// <summary>
        /// Drives ShouldRender. While false, Blazor re-renders of this component are suppressed;
        /// queueing the renderer sets it back to true.
        /// </summary>
        internal bool RendererShouldRender { get; set; } = true;

        internal SvgRendering SvgRenderer { get; set; }

        /// <summary>A renderer queueing itself joins the chart's renderers; any other renderer is queued for the next ProcessRenderQueue.</summary>
        internal void AddToRenderQueue(Chart3DRenderer renderer)
        {
            if (renderer == null)
            {
                return;
            }
            // This is set before the self check, so both branches mark the renderer for its next
            // render.
            renderer.RendererShouldRender = true;
            // A renderer that queues itself goes into the chart's renderer list, once and only
            // when a chart is cascaded. It never goes into its own queue, where ProcessRenderQueue
            // would call itself again.
            if (renderer == this)
            {
                if (Chart3D != null && !Chart3D.Chart3DRenderers.Contains(this))
                {
                    Chart3D.Chart3DRenderers.Add(this);
                }
            }
            else if (!renderQueue.Contains(renderer))
            {
                renderQueue.Add(renderer);
            }
        }

        public virtual void ProcessRenderQueue()
        {
            // A snapshot is enumerated, so children can queue renderers during the pass. Anything
            // queued during the pass is also dropped by the Clear that follows.
            foreach (Chart3DRenderer renderer in renderQueue.ToArray())
            {
                renderer.ProcessRenderQueue();
            }
            renderQueue.Clear();
            // The re-render is dispatched through InvokeAsync so it runs on the component's
            // dispatcher. It is skipped once the component is disposed.
            if (RendererShouldRender && !IsDisposed)
            {
                InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Does nothing here. The axis container overrides it to lay out its axes for the new rect.
        /// </summary>
        public virtual void HandleChartSizeChange(Rect rect)
        {
        }

        internal virtual void SetChart3DDefaultRendererValues()
        {
        }

        /// <summary>Called when the element this renderer draws is paired with it; a series renderer takes the series' local data as its current view.</summary>
        internal virtual void OnParentParameterSet()
        {
            // The view is filled only when the series has data and its current view is empty, so a
            // view that is already populated is kept.
            if (this is Chart3DSeriesRenderer renderer && renderer.Series?.DataSource != null && !renderer.Series.CurrentViewData.Any())
            {
                renderer.Series.CurrentViewData = renderer.Series.DataSource;
                renderer.UpdateCurrentViewData(renderer.Series.DataSource);
            }
        }

        internal bool IsStaticSSR() => IsStaticServerRendering();

        protected override bool ShouldRender() => RendererShouldRender;

        internal override void ComponentDispose()
        {
            // Removes the registration that AddToRenderQueue made when the renderer queued itself.
            Chart3D?.Chart3DRenderers?.Remove(this);
        }
    }

    public class Chart3DRendererContainer : Chart3DRenderer
    {
        /// <summary>
        /// Holds the RendererKey values of elements that already have a renderer. AddRenderer skips
        /// these when it looks for a free element.
        /// </summary>
        private readonly HashSet<string> pairedKeys = new HashSet<string>();

        /// <summary>
        /// Maps each renderer that found no free element to the element it was recorded against. A
        /// later renderer of the same runtime type can then take its place.
        /// </summary>
        private readonly Dictionary<IChart3DElementRenderer, IChart3DElement> defaultRenderers = new Dictionary<IChart3DElementRenderer, IChart3DElement>();

        internal List<dynamic> Elements { get; set; } = new List<dynamic>();

        internal List<dynamic> Renderers { get; set; } = new List<dynamic>();

        internal int Count { get; set; }

        internal bool ContainerPrerender { get; set; }

        internal bool ContainerUpdate { get; set; } = true;

        internal virtual List<Type> DefaultRendererType { get; set; } = new List<Type>();

        internal void AddElement(IChart3DElement element)
        {
            // Null and duplicate elements are ignored, so OnElementAdded fires once per element.
            if (element != null && !Elements.Contains(element))
            {
                Elements.Add(element);
                OnElementAdded(element);
            }
        }

        internal void RemoveElement(IChart3DElement element)
        {
            if (element != null && Elements.Remove(element))
            {
                // Frees the key so a new element with the same key can be paired again, then drops
                // every default-renderer entry for this element. The matches are copied to a list
                // first, because removing from the dictionary while enumerating it would throw.
                pairedKeys.Remove(element.RendererKey);
                foreach (IChart3DElementRenderer renderer in defaultRenderers.Where(pair => pair.Value == element).Select(pair => pair.Key).ToList())
                {
                    defaultRenderers.Remove(renderer);
                }
                OnElementRemoved(element);
            }
        }

        /// <summary>
        /// Takes a new renderer and pairs it with the first element that has none yet. Without one, a
        /// renderer of the same type that was drawn as a default (before its element existed) is
        /// replaced by the new one; otherwise the renderer is a default one (element null).
        /// </summary>
        public virtual void AddRenderer(IChart3DElementRenderer renderer)
        {
            if (renderer == null || Renderers.Contains(renderer))
            {
                return;
            }
            IChart3DElement element = null;
            // Picks the first element, in insertion order, whose key is not yet paired. For
            // example, with elements A and B where A is paired, B is chosen.
            foreach (IChart3DElement item in Elements)
            {
                if (!pairedKeys.Contains(item.RendererKey ?? string.Empty))
                {
                    element = item;
                    break;
                }
            }
            if (element == null)
            {
                // With no free element, an existing default renderer of exactly the same runtime
                // type is swapped out. The new renderer takes its list position and its element,
                // and the element's key stays paired.
                IChart3DElementRenderer replaced = defaultRenderers.Keys.FirstOrDefault(r => r.GetType() == renderer.GetType());
                if (replaced != null)
                {
                    element = defaultRenderers[replaced];
                    defaultRenderers.Remove(replaced);
                    int index = Renderers.IndexOf(replaced);
                    Renderers.Remove(replaced);
                    // If the replaced renderer is not in the list, IndexOf returns -1 and the new
                    // renderer is appended instead.
                    Renderers.Insert(index < 0 ? Renderers.Count : index, renderer);
                    OnRendererAdded(renderer, element);
                    return;
                }
            }
            if (element != null)
            {
                pairedKeys.Add(element.RendererKey ?? string.Empty);
            }
            Renderers.Add(renderer);
            OnRendererAdded(renderer, element);
            // A renderer that found no element is recorded as a default against the last element,
            // so a later renderer of its type replaces it. That element's key is already paired,
            // since no element was free. With no elements at all, the renderer stays unpaired.
            if (element == null && Elements.Count > 0)
            {
                var added = (IChart3DElement)Elements[Elements.Count - 1];
                pairedKeys.Add(added.RendererKey ?? string.Empty);
                defaultRenderers[renderer] = added;
            }
        }

        public virtual void RemoveRenderer(IChart3DElementRenderer renderer)
        {
            // OnRendererRemoved fires only when the renderer was actually in the list.
            if (renderer != null && Renderers.Remove(renderer))
            {
                OnRendererRemoved(renderer);
            }
        }

        protected virtual void OnElementAdded(IChart3DElement element)
        {
        }

        protected virtual void OnElementRemoved(IChart3DElement element)
        {
        }

        protected virtual void OnRendererAdded(IChart3DElementRenderer renderer, IChart3DElement element)
        {
        }

        protected virtual void OnRendererRemoved(IChart3DElementRenderer renderer)
        {
        }

        /// <summary>Renders the renderer components once all sub-components have set their parameters.</summary>
        internal void Prerender()
        {
            // The flags and RendererShouldRender are set before the re-render is queued, so
            // ShouldRender lets that render through.
            ContainerPrerender = true;
            ContainerUpdate = true;
            RendererShouldRender = true;
            if (!IsDisposed)
            {
                InvokeAsync(StateHasChanged);
            }
        }

        internal void Set3DDefaultRendererContainerValues()
        {
            // Does nothing until the chart has an initial rect.
            if (Chart3D?.InitialRect != null)
            {
                HandleChartSizeChange(Chart3D.InitialRect);
            }
        }

        /// <summary>One renderer per element, in element order (the first in the same place as a default renderer, so that it is kept).</summary>
        protected virtual void BuildRenderers(RenderTreeBuilder builder)
        {
            // A snapshot is enumerated, so changes to Elements while the tree is built do not
            // break the loop. Using sequence number 0 for every component is the usual pattern for
            // components opened from one loop site.
            foreach (IChart3DElement element in Elements.ToArray())
            {
                if (element.RendererType != null)
                {
                    builder.OpenComponent(0, element.RendererType);
                    builder.CloseComponent();
                }
            }
        }

        /// <summary>Rows and columns render their renderers directly; the series and axis containers cascade themselves to theirs.</summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (builder == null)
            {
                return;
            }
            if (this is Chart3DRowRendererContainer || this is Chart3DColumnRendererContainer)
            {
                BuildRenderers(builder);
                return;
            }
            // IsFixed tells Blazor the cascaded value never changes, so descendants take the
            // container once and do not subscribe to updates.
            builder.OpenComponent<CascadingValue<Chart3DRendererContainer>>(0);
            builder.AddComponentParameter(1, "Value", this);
            builder.AddComponentParameter(2, "IsFixed", true);
            builder.AddComponentParameter(3, "ChildContent", (RenderFragment)BuildRenderers);
            builder.CloseComponent();
        }
    }

    internal abstract class Chart3DAxisLayout
    {
        internal SfChart3D Chart { get; set; }

        internal Rect SeriesClipRect { get; set; }

        /// <summary>
        /// A null list sums to 0, and so does an empty one.
        /// </summary>
        internal static double Sum(List<double> values) => values?.Sum() ?? 0;

        internal virtual void ClearAxes()
        {
        }

        internal virtual void AddAxis(Chart3DAxis axis)
        {
        }

        internal virtual void RemoveAxis(Chart3DAxis axis)
        {
        }

        internal virtual void ComputePlotAreaBounds(Rect rect)
        {
        }

        internal virtual void AxisRenderingCalculation(Chart3DAxisRenderer renderer)
        {
        }
    }

    /// <summary>Holds the chart's axes (the two primary ones by default), one typed axis renderer per axis, and the layout that places them.</summary>
    public class Chart3DAxisRendererContainer : Chart3DRendererContainer
    {
        /// <summary>
        /// Axes are keyed by name. A null name is stored under the empty string, so only one
        /// unnamed axis is kept at a time.
        /// </summary>
        internal Dictionary<string, Chart3DAxis> Axes { get; set; } = new Dictionary<string, Chart3DAxis>();

        /// <summary>
        /// This hides the base list with a typed one. Code that works through the base type, such
        /// as the inherited RemoveRenderer, reaches the inherited list and not this one.
        /// </summary>
        internal new List<Chart3DAxisRenderer> Renderers { get; set; } = new List<Chart3DAxisRenderer>();

        internal Chart3DAxisLayout AxisLayout { get; set; }

        protected override void OnInitialized()
        {
            AddToRenderQueue(this);
            if (Chart3D != null)
            {
                Chart3D.Chart3DAxisRendererContainer = this;
            }
            SvgRenderer = Chart3D?.SvgRenderer;
            // The layout starts as Cartesian. Its Chart reference is assigned again on every size
            // change.
            AxisLayout = new Chart3DCartesianAxisLayout { Chart = Chart3D };
            // These default axes give FindRenderer's fallback to PrimaryXAxis and PrimaryYAxis an
            // axis to find.
            AddDefaultAxis("PrimaryXAxis");
            AddDefaultAxis("PrimaryYAxis");
        }

        private void AddDefaultAxis(string name)
        {
            // An axis already registered under this name is kept and not replaced by a default.
            if (!Axes.ContainsKey(name))
            {
                var axis = new Chart3DAxis { Name = name, Container = Chart3D, IsDefaultAxis = true };
                axis.RendererType = Chart3DAxisRenderer.GetRendererType(axis.ValueType);
                Axes[name] = axis;
                // Calls the base AddElement directly, which bypasses this class's same-name
                // replacement logic.
                base.AddElement(axis);
            }
        }

        /// <summary>A user axis named PrimaryXAxis or PrimaryYAxis replaces the default one.</summary>
        internal new void AddElement(IChart3DElement element)
        {
            // Elements that are not axes are ignored entirely.
            if (element is Chart3DAxis axis)
            {
                // When a different axis already has this name, the old one is replaced. Its
                // element (which frees its paired key) and its renderer are both removed, so the
                // new axis can be paired afresh. Adding the same axis again leaves the map
                // unchanged, and the base ignores the duplicate.
                if (Axes.TryGetValue(axis.Name ?? string.Empty, out Chart3DAxis old) && old != axis)
                {
                    base.RemoveElement(old);
                    if (old.Renderer != null)
                    {
                        Renderers.Remove(old.Renderer);
                    }
                }
                Axes[axis.Name ?? string.Empty] = axis;
                base.AddElement(axis);
            }
        }

        internal new void RemoveElement(IChart3DElement element)
        {
            if (element is Chart3DAxis axis)
            {
                Axes.Remove(axis.Name ?? string.Empty);
                if (axis.Renderer != null)
                {
                    Renderers.Remove(axis.Renderer);
                }
                base.RemoveElement(axis);
            }
        }

        /// <summary>
        /// Each added axis triggers a re-render, so BuildRenderers opens a renderer component for
        /// it.
        /// </summary>
        protected override void OnElementAdded(IChart3DElement element)
        {
            if (!IsDisposed)
            {
                InvokeAsync(StateHasChanged);
            }
        }

        public override void AddRenderer(IChart3DElementRenderer renderer)
        {
            // Renderers that are not axis renderers, and renderers already held, are ignored.
            if (renderer is not Chart3DAxisRenderer axisRenderer || Renderers.Contains(axisRenderer))
            {
                return;
            }
            // Pairs the renderer with the first axis that has no renderer yet and whose
            // RendererType matches the renderer's exact type. If no axis matches, the renderer is
            // still added with Axis left null, and AddAxis receives null.
            Chart3DAxis axis = Axes.Values.FirstOrDefault(a => a.Renderer == null && a.RendererType == axisRenderer.GetType());
            if (axis != null)
            {
                axisRenderer.Axis = axis;
                axis.Renderer = axisRenderer;
                axisRenderer.Chart = Chart3D;
            }
            // The index is the renderer's position when added: 0 for the first renderer, 1 for the
            // second, and so on.
            axisRenderer.Index = Renderers.Count;
            Renderers.Add(axisRenderer);
            AxisLayout?.AddAxis(axis);
        }

        /// <summary>Gives each series its x and y axis renderers and each axis renderer its orientation and series.</summary>
        internal void AssignAxisToSeries(List<IChart3DRequireAxis> elements, bool isSeriesUpdate)
        {
            bool inverted = Chart3D != null && Chart3D.RequireInvertedAxis;
            foreach (Chart3DAxisRenderer renderer in Renderers)
            {
                // Every call rebuilds each renderer's series list from scratch.
                renderer.SeriesRenderer.Clear();
                // The != acts as an exclusive or. An axis is vertical when it is PrimaryYAxis or
                // is some series' y axis, and inverted charts flip that. For example, PrimaryYAxis
                // on an inverted chart gives true != true, which is Horizontal. A renderer without
                // an axis is Horizontal.
                renderer.Orientation = renderer.Axis == null ? Orientation.Horizontal
                    : (renderer.Axis.Name == "PrimaryYAxis" || IsVerticalAxis(renderer.Axis, elements)) != inverted ? Orientation.Vertical : Orientation.Horizontal;
                // Renderers without an axis default to Double.
                renderer.Type = renderer.Axis?.ValueType ?? ValueType.Double;
            }
            foreach (Chart3DSeriesRenderer seriesRenderer in elements.OfType<Chart3DSeriesRenderer>())
            {
                if (seriesRenderer.Series == null)
                {
                    continue;
                }
                // Falls back to the primary axis when the named axis is missing or has no renderer
                // yet.
                seriesRenderer.XAxisRenderer = FindRenderer(seriesRenderer.Series.XAxisName, "PrimaryXAxis");
                seriesRenderer.YAxisRenderer = FindRenderer(seriesRenderer.Series.YAxisName, "PrimaryYAxis");
                // A series that ended up without an axis renderer is not added to any list.
                seriesRenderer.XAxisRenderer?.SeriesRenderer.Add(seriesRenderer);
                seriesRenderer.YAxisRenderer?.SeriesRenderer.Add(seriesRenderer);
            }
        }

        private static bool IsVerticalAxis(Chart3DAxis axis, List<IChart3DRequireAxis> elements)
        {
            return elements.OfType<Chart3DSeriesRenderer>().Any(s => s.Series != null && s.Series.YAxisName == axis.Name);
        }

        private Chart3DAxisRenderer FindRenderer(string name, string fallback)
        {
            // A null or empty name goes straight to the fallback. If the fallback axis is missing
            // or has no renderer, this returns null.
            if (!string.IsNullOrEmpty(name) && Axes.TryGetValue(name, out Chart3DAxis axis) && axis.Renderer != null)
            {
                return axis.Renderer;
            }
            return Axes.TryGetValue(fallback, out Chart3DAxis primary) ? primary.Renderer : null;
        }

        /// <summary>Lays the axes out in the rect left by the title and legend, then computes their grid lines, ticks, labels and titles.</summary>
        public override void HandleChartSizeChange(Rect rect)
        {
            if (rect == null || AxisLayout == null)
            {
                return;
            }
            RendererShouldRender = true;
            AxisLayout.Chart = Chart3D;
            // The plot area bounds are computed once. Then each renderer, in Renderers order,
            // takes the rect and runs its layout calculation.
            AxisLayout.ComputePlotAreaBounds(rect);
            foreach (Chart3DAxisRenderer renderer in Renderers)
            {
                renderer.HandleChartSizeChange(rect);
                AxisLayout.AxisRenderingCalculation(renderer);
            }
        }

        public override void ProcessRenderQueue()
        {
            // Axis renderers are processed before the container's own queue and its re-render.
            foreach (Chart3DAxisRenderer renderer in Renderers)
            {
                renderer.ProcessRenderQueue();
            }
            base.ProcessRenderQueue();
        }

        internal void OnChart3DThemeChanged()
        {
            foreach (Chart3DAxisRenderer renderer in Renderers)
            {
                renderer.OnThemeChange();
            }
            // After each axis renderer has applied the theme, the chart updates its renderers.
            Chart3D?.UpdateRenderers();
        }

        protected override void BuildRenderers(RenderTreeBuilder builder)
        {
            foreach (Chart3DAxis axis in Axes.Values.ToArray())
            {
                // When an axis has no renderer type, it is filled from the axis value type before
                // the component is opened.
                axis.RendererType ??= Chart3DAxisRenderer.GetRendererType(axis.ValueType);
                builder.OpenComponent(0, axis.RendererType);
                // The key ties each renderer component to its axis. Blazor then keeps the same
                // instance across rebuilds while that axis's key is unchanged, rather than
                // matching components by position.
                builder.SetKey(axis.RendererKey + "_Renderer");
                builder.CloseComponent();
            }
        }
    }
}
