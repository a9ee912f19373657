/*
 * Holds one 3D chart series' settings and keeps the attached renderer, the legend and the axes in
 * step with them. Before a renderer is attached, setters only store values. After that, most
 * setters act on the renderer at once and also raise one of the flags refreshSeries, refreshRange,
 * needLayoutUpdate or UpdateDataSource. OnParametersSetAsync later consumes these flags to pick
 * one refresh path. Data reaches the series either through the gated DataSource setter or through
 * a DataManager query run by UpdateSeriesData. Observable collections and items call back into
 * RefreshSeries when they change. A legend click goes through OnLegend3DClick, which toggles
 * Visible and then consumes the same flags directly.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Dynamic;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Syncfusion.Blazor;
using Syncfusion.Blazor.Chart3D.Internal;
using Syncfusion.Blazor.Data;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Internal;
using System.ComponentModel.DataAnnotations;

namespace Syncfusion.Blazor.Chart3D
{
    /// <summary>
    /// Represents the series collection in the Chart3D.
    /// </summary>
    public class Chart3DSeries : Chart3DDataBoundComponent, Internal.IChart3DElement
    {
        /// <summary>
        /// Gets or sets the reference to the parent instance that the component resides inside 
        /// </summary>
        [CascadingParameter]
        internal SfChart3D? Container { get; set; }

        /// <summary>
        /// Set only by the Type setter when the new type does not involve a Bar type. When this
        /// flag and UpdateDataSource are both set, OnParametersSetAsync runs a full layout change
        /// and clears both.
        /// </summary>
        internal bool NeedRendererUpdate { get; set; }

        /// <summary>
        /// Set by every Type change that reaches the renderer container. While it is true,
        /// OnParametersSetAsync skips the plain data-reload branch. Nothing in this class resets
        /// it.
        /// </summary>
        internal bool NeedRendererRemove { get; set; }

        /// <summary>
        /// Raised when an assigned data source differs after the chart's first render, or by
        /// RefreshSeries. OnParametersSetAsync clears it in whichever of its first two branches
        /// runs.
        /// </summary>
        internal bool UpdateDataSource { get; set; }

        internal double Position { get; set; }

        internal double RectCount { get; set; }

        /// <summary>
        /// Gates the DataSource setter: each handled assignment sets it to false, and
        /// OnParametersSetAsync sets it back to true. As a result, at most one data source
        /// assignment is applied between two parameter passes.
        /// </summary>
        private bool shouldProcess = true;
        /// <summary>
        /// Raised when hiding or showing the series changes the text width of axis values (see
        /// FindLayoutChange). It takes priority over refreshRange in both OnLegend3DClick and
        /// OnParametersSetAsync.
        /// </summary>
        internal bool needLayoutUpdate;
        /// <summary>
        /// Asks for the X and Y axis ranges to be recomputed. It is raised by Visible and by a
        /// changed data source, and cleared once ChangeAxisRange has run.
        /// </summary>
        internal bool refreshRange;
        /// <summary>
        /// The lowest-priority refresh request. OnParametersSetAsync handles it only when neither
        /// needLayoutUpdate nor refreshRange is pending, and then it leads to
        /// ProcessOnChart3DLayoutChange.
        /// </summary>
        internal bool refreshSeries;

        /// <summary>
        /// Defines the field for XValue mapping.
        /// <para>The <see cref="Chart3DSeries.XName"/> property is used to map a field in the data source that represents the category value for each data point.</para>
        /// </summary>
        [Parameter]
        public string XName
        {
            get 
            {
                return x_Name;
            }

            set
            {
                // Before a renderer exists, the name is only stored. Once a renderer exists, the
                // series data is reloaded at once, and refreshSeries schedules a layout change for
                // the next parameter pass.
                if (x_Name != value)
                {
                    x_Name = value;

                    if (renderer != null)
                    {
                        this.refreshSeries = true;

                        if (Renderer != null)
                        {
                            this.Renderer.UpdateSeriesData(false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Defines the field for YValue mapping.
        /// <para>The <see cref="Chart3DSeries.YName"/> property is used to map a field in the data source that represents the numeric value for each data point.</para>
        /// </summary>
        [Parameter]
        public string YName
        {
            get 
            {
                return y_Name;
            }

            set
            {
                // Same flow as XName: store the value, reload the renderer's data immediately, and
                // flag a layout refresh.
                if (y_Name != value)
                {
                    y_Name = value;

                    if (renderer != null)
                    {
                        this.refreshSeries = true;

                        if (Renderer != null)
                        {
                            this.Renderer.UpdateSeriesData(false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Defines the point color. The <see cref="Chart3DSeries.PointColor"/> property is used to map a field in the data source that represents the point color for each data point.
        /// </summary>
        [Parameter]
        public string PointColor
        {
            get 
            {
                return pointColor;
            }

            set
            {
                if (pointColor != value)
                {
                    pointColor = value;

                    // The order matters: the renderer's field mappings are rebuilt first so
                    // ProcessData reads the new color field, and UpdateDirection then recomputes
                    // shapes from the processed points.
                    if (this.Renderer != null)
                    {
                        this.refreshSeries = true;
                        this.Renderer.InitSeriesRendererFields();
                        this.Renderer.ProcessData();
                        this.Renderer.UpdateDirection();
                    }
                }
            }
        }

        /// <summary>
        /// If false, the series will not get displayed in the chart.
        /// Default value is true.
        /// </summary>
        [Parameter]
        public bool Visible
        {
            get 
            {
                return visible;
            }

            set
            {
                if (visible != value)
                {
                    visible = value;

                    // FindLayoutChange runs while the other series keep their current ranges. If
                    // the width of their axis labels differs from this series', a full layout
                    // update is requested; otherwise only the axis ranges are refreshed.
                    if (this.Renderer != null)
                    {
                        if (this.FindLayoutChange())
                        {
                            this.needLayoutUpdate = true;
                        }
                        else
                        {
                            this.refreshRange = true;
                        }

                        // For category axes, the X label count is captured before and after
                        // UpdateCategoryData. OnLegend3DClick uses these two counts to detect the
                        // axis going from no labels to some labels, or back.
                        if (this.Renderer.IsCategoryAxis())
                        {
                            this.labelPreviousCount = this.Renderer.XAxisRenderer.Labels.Count;
                            this.Renderer.UpdateCategoryData();
                            this.labelCurrentCount = this.Renderer.XAxisRenderer.Labels.Count;
                            this.Renderer.XAxisRenderer.ChangeAxisRange(true);
                        }

                        // The legend fill is redrawn only when legend settings exist and the
                        // legend is visible. Passing null as the fill lets the legend renderer
                        // decide the colour for this series.
                        if (this.Container != null && this.Container.Chart3DLegendRenderer != null && this.Container.Chart3DLegendRenderer.LegendSettings != null && this.Container.Chart3DLegendRenderer.LegendSettings.Visible)
                        {
                            this.Container.Chart3DLegendRenderer.RendererShouldRender = true;
                            this.Container.Chart3DLegendRenderer.UpdateLegendFill(this.Renderer, null);
                            this.Container.Chart3DLegendRenderer.ProcessRenderQueue();
                        }

                        // Stacking values are recomputed last, after the visibility and category
                        // data have been updated.
                        this.Container?.Chart3DSeriesRendererContainer?.UpdateStackingValues();
                    }
                }
            }
        }

        /// <summary>
        /// The <see cref="Chart3DSeries.XAxisName"/> property is used to bind the associated XAxis for a series. If this property is null, first XAxis will 
        /// be taken as associated axis.
        /// </summary>
        [Parameter]
        public string XAxisName
        {
            get 
            {
                return x_AxisName;
            }

            set
            {
                if (x_AxisName != value)
                {
                    x_AxisName = value;
                }
            }
        }

        /// <summary>
        /// The <see cref="Chart3DSeries.YAxisName"/> property is used to bind the associated YAxis for a series. If this property is null, first YAxis will 
        /// be taken as associated axis.
        /// </summary>
        [Parameter]
        public string YAxisName
        {
            get 
            {
                return y_AxisName;
            }

            set
            {
                if (y_AxisName != value)
                {
                    y_AxisName = value;

                    // Moving the series to another Y axis changes the axis-to-series grouping, so
                    // the renderer takes the new name and the whole chart layout is reprocessed.
                    if (Renderer != null)
                    {
                        Renderer.YAxisName = y_AxisName;
                        Container?.ProcessOnChart3DLayoutChange();
                    }
                }
            }
        }

        internal Chart3DAnimation? Animation { get; set; } = new Chart3DAnimation();

        /// <summary>
        /// Gets or sets the series color.
        /// </summary>
        [Parameter]
        public string? Fill
        {
            get 
            {
                return this.fill;
            }

            set
            {
                // The renderer's Interior is updated first and then redrawn through the render
                // queue. The legend always receives the new fill value, whether or not the legend
                // is visible.
                if (this.fill != value)
                {
                    this.fill = value;
                    if (renderer != null)
                    {
                        this.refreshSeries = true;
                        if (Renderer != null)
                        {
                            this.Renderer.Interior = this.Fill;
                        }

                        this.Renderer?.UpdateCustomization("Fill");
                        this.Renderer?.Container?.AddToRenderQueue(Renderer);
                        Renderer?.ProcessRenderQueue();

                        if (Container != null && Container.Chart3DLegendRenderer != null)
                        {
                            Container.Chart3DLegendRenderer.RendererShouldRender = true;
                            Container.Chart3DLegendRenderer.UpdateLegendFill(Renderer, Fill);
                            Container.Chart3DLegendRenderer.ProcessRenderQueue(); 
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Defines the data source for a series.
        /// <para>The <see cref="Chart3DSeries.DataSource"/> is the collection of data that allows to dynamically populate the chart with data points.</para>
        /// </summary>
        [Parameter]
        public IEnumerable<object>? DataSource 
        {
            get 
            {
                if (this.dataSource == null)
                {
                    return null;
                }

                return this.dataSource;
            }

            set
            {
                // Null assignments are ignored, so the previous data stays. Non-null input is
                // handled only while shouldProcess is true, in one of three cases: no renderer
                // yet, renderer present after first render with changed data, or chart not yet
                // first-rendered.
                if (value != null && shouldProcess)
                {
                    // Starts from the pending refreshRange so an earlier range request is not
                    // lost. CheckDatasourceChanged may overwrite it through its out parameter.
                    bool length = refreshRange;

                    // Non-observable input is stored as an array snapshot; an existing object[] is
                    // used as is. This lets later assignments be compared with the old contents.
                    var newData = value as object[] ?? value.ToArray();

                    // Observable collections are kept by reference, not copied, so their change
                    // events match the stored data source.
                    var hasINotify = IsINotifyImplements(value);

                    IEnumerable<object>? temp;

                    // First assignment, before any renderer exists. The data is stored and bound
                    // to a DataManager, and event handlers are attached for observable data.
                    if (Renderer == null)
                    {
                        this.dataSource = !hasINotify ? (temp = newData) : value;

                        SetDataManager<object>(DataSource);

                        if (dataSource != null && IsINotifyImplements(dataSource))
                        {
                            ((INotifyCollectionChanged)dataSource).CollectionChanged += DataCollectionChanged;

                            // Item-level PropertyChanged handlers are attached only when the first
                            // item implements INotifyPropertyChanged. Every item is then treated
                            // as implementing it.
                            if (dataSource.Any() && dataSource.First() is INotifyPropertyChanged)
                            {
                                foreach (INotifyPropertyChanged? item in dataSource)
                                {
                                    item!.PropertyChanged += PropertyChanged;
                                }
                            }
                        }

                        shouldProcess = false;
                    }
                    else if (this.Renderer != null && this.Container != null && Container.IsChart3DFirstRender && (dataSource?.Count() != newData.Length || CheckDatasourceChanged(dataSource, value, out length)))
                    {
                        // Trace: with 5 old items and 6 new, the count check is true and
                        // CheckDatasourceChanged is skipped, so length becomes true from the count
                        // test. With 5 and 5 but changed contents, CheckDatasourceChanged sets
                        // length to true. A null old source also counts as a different count.
                        // Either way refreshRange ends up true in this branch.
                        length = (length || (dataSource?.Count()) != newData.Length);
                        this.dataSource = !hasINotify ? (temp = newData) : value;
                        CurrentViewData = !hasINotify ? (temp = newData.ToList()) : value;
                        SetDataManager<object>(DataSource);
                        UpdateDataSource = true;
                        this.refreshRange = length;
                        this.shouldProcess = false;
                    }
                    else if (this.Container != null && !Container.IsChart3DFirstRender)
                    {
                        // Before the chart's first render, the data is only stored. No DataManager
                        // is set and no refresh flag is raised.
                        this.dataSource = !hasINotify ? (temp = newData) : value;
                        CurrentViewData = !hasINotify ? (temp = newData) : value;
                        this.shouldProcess = false;
                    }
                }
            }
        }

        /// <summary>
        /// The data view handed to the renderer. It is replaced together with dataSource by the
        /// DataSource setter.
        /// </summary>
        internal IEnumerable<object> CurrentViewData { get; set; } = new List<object>();

        /// <summary>
        /// Return true if data source implements INotifyCollectionChanged
        /// </summary>
        /// <param name="data">The object as IEnumerable{object}</param>
        /// <returns><see cref="bool"/></returns>
        static bool IsINotifyImplements(IEnumerable<object> data)
        {
            return data is INotifyCollectionChanged;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        protected override async Task OnInitializedAsync()
        {
            // Registers with the parent chart and resolves the renderer type from Type before
            // loading data. UpdateSeriesData can replace dataSource with the query result.
            await base.OnInitializedAsync().ConfigureAwait(false);

            Container?.AddSeries(this);
            rendererType = Chart3DSeriesRenderer.GetRendererType(Type);

            await this.UpdateSeriesData().ConfigureAwait(false);
        }

        /// <summary>
        /// Defines the <see cref="Chart3DSeries.Query"/> property used to retrieve the data source from the specified Adaptor.
        /// </summary>
        [Parameter]
        public Query? Query
        {
            get 
            {
                if (this.query == null)
                {
                    return null;
                }

                return this.query;
            }

            set
            {
                // A changed query reloads the renderer's data at once, but only after a renderer
                // is attached; before that the query is only stored.
                if (this.query != value)
                {
                    query = value;

                    if (this.renderer != null)
                    {
                        this.refreshSeries = true;

                        if (Renderer != null)
                        {
                            Renderer.UpdateSeriesData(false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the name for series.
        /// </summary>
        [Parameter]
        public string? Name
        {
            get 
            {
                return name;
            }

            set
            {
                if (name != value)
                {
                    name = value;
                }
            }
        }

        /// <summary>
        /// Defines the name of the stacked group in which the series belongs. This property allows dynamic modification of the stacked group by changing the property value.
        /// The specified group name will be used to group the series.
        /// </summary>
        [Parameter]
        public string? StackingGroup
        {
            get 
            {
                return stackingGroup;
            }

            set
            {
                if (this.stackingGroup != value)
                {
                    stackingGroup = value;
                }
            }
        }

        /// <summary>
        /// Specifies the opacity for the series color.
        /// </summary>
        [Parameter]
        public double Opacity
        {
            get 
            {
                return opacity; 
            }

            set
            {
                // Unlike Fill, the opacity change is only queued on the renderer's container. It
                // is not processed here.
                if (this.opacity != value)
                {
                    opacity = value;

                    if (renderer != null)
                    {
                        this.refreshSeries = true;

                        this.Renderer?.UpdateCustomization("Opacity");
                        this.Renderer?.Container?.AddToRenderQueue(Renderer);
                    }
                }
            }
        }

        /// <summary>
        /// Specifies the column series type.
        /// </summary>
        [Parameter]
        public Chart3DSeriesType Type
        {
            get 
            {
                return type;
            }

            set
            {
                if (this.type != value)
                {
                    // Before the series is inside a chart, the type is only stored.
                    // OnInitializedAsync later derives the renderer type from it.
                    if (this.Container == null)
                    {
                        this.type = value;
                    }

                    if (this.Container != null && this.Container.Chart3DSeriesRendererContainer != null)
                    {
                        // If either the new or the old type name contains "Bar", the renderer is
                        // removed and prerendered again under the new renderer type, and the
                        // method returns early. In that case NeedRendererUpdate is not set and the
                        // legend is not touched.
                        if ((value.ToString()).Contains("Bar", StringComparison.InvariantCulture) || (type.ToString()).Contains("Bar", StringComparison.InvariantCulture))
                        {
                            type = value;
                            RendererType = Chart3DSeriesRenderer.GetRendererType(type);
                            this.NeedRendererRemove = true;
                            Container.Chart3DSeriesRendererContainer.RendererShouldRender = true;
                            Container.Chart3DSeriesRendererContainer.Prerender();
                            return;
                        }

                        // Other type changes also request a renderer update, then prerender. The
                        // legend shape is refreshed, and the legend is drawn only if the series is
                        // visible.
                        type = value;
                        RendererType = Chart3DSeriesRenderer.GetRendererType(type);
                        NeedRendererUpdate = true;
                        NeedRendererRemove = true;
                        this.Container.Chart3DSeriesRendererContainer.RendererShouldRender = true;
                        Container.Chart3DSeriesRendererContainer.Prerender();

                        if (Container.Chart3DLegendRenderer != null)
                        {
                            Container.Chart3DLegendRenderer.RendererShouldRender = visible;
                            Container.Chart3DLegendRenderer.UpdateLegendShape(Renderer);
                            Container.Chart3DLegendRenderer.ProcessRenderQueue();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// If true, tooltip for series will be visible.
        /// </summary>
        [Parameter]
        public bool EnableTooltip
        {
            get 
            {
                return enableTooltip;
            }

            set
            {
                if (this.enableTooltip != value)
                {
                    enableTooltip = value;
                }
            }
        }

        /// <summary>
        /// Gets the tooltip format string.
        /// </summary>
        public string? TooltipFormat
        {
            // This property has no [Parameter] attribute, so it can be set only from code, not
            // from markup.
            get 
            {
                return tooltipFormat; 
            }

            set
            {
                if (this.tooltipFormat != value)
                {
                    tooltipFormat = value;
                }
            }
        }

        /// <summary>
        /// Defines the field for tooltip mapping. The <see cref="Chart3DSeries.TooltipField"/> property is used to map a field in the data source that represents the tooltip for each data point.
        /// </summary>
        [Parameter]
        public string? TooltipField
        {
            get 
            {
                return tooltipField;
            }

            set
            {
                if (this.tooltipField != value)
                {
                    tooltipField = value;
                }
            }
        }

        /// <summary>
        /// Specifies the shape of the series in the legend.
        /// </summary>
        [Parameter]
        public LegendShape LegendShape
        {
            get 
            {
                return legendShape;
            }

            set
            {
                if (this.legendShape != value)
                {
                    // The legend is redrawn only when the series is visible; while hidden, only
                    // the shape is recorded.
                    legendShape = value;

                    if (Container != null && Container.Chart3DLegendRenderer != null)
                    {
                        Container.Chart3DLegendRenderer.RendererShouldRender = visible;
                        Container.Chart3DLegendRenderer.UpdateLegendShape(Renderer);
                        Container.Chart3DLegendRenderer.ProcessRenderQueue();
                    }
                }
            }
        }

        /// <summary>
        /// The width of the candle factor between 0 and 1.
        /// <para>The <see cref="Chart3DSeries.ColumnWidth"/> property is used to adjust the width of each data point.
        /// If it's set to 1, data points will be touched each other and if it's set to 0, width will be 0.</para>
        /// </summary>
        [Parameter]
        public double ColumnWidth
        {
            get
            {
                return columnWidth;
            }

            set
            {
                // The default is NaN, and NaN never equals itself, so assigning NaN always passes
                // this check and triggers a redirection.
                if (this.columnWidth != value)
                {
                    columnWidth = value;

                    if (this.Renderer != null)
                    {
                        this.refreshSeries = true;

                        this.Renderer?.UpdateDirection();
                        this.Renderer?.Container?.AddToRenderQueue(Renderer);
                    }
                }
            }
        }

        /// <summary>
        /// Defines the column facet type.
        /// </summary>
        [Parameter]
        public Chart3DShapeType ColumnFacet
        {
            get
            {
                return columnFacet;
            }

            set
            {
                if (this.columnFacet != value)
                {
                    // The facet affects the shape geometry, so the direction is recomputed and the
                    // renderer queued. The refresh itself happens later through refreshSeries.
                    this.columnFacet = value;

                    if (this.Renderer != null)
                    {
                        this.refreshSeries = true;

                        this.Renderer.UpdateDirection();
                        this.Renderer.Container?.AddToRenderQueue(Renderer);
                    }
                }
            }
        }

        /// <summary>
        /// Specifies the column spacing between two columns.
        /// </summary>
        [Parameter]
        public double ColumnSpacing
        {
            get
            {
                return columnSpacing;
            }

            set
            {
                if (this.columnSpacing != value)
                {
                    // Spacing feeds into each column's position, so the direction is recomputed
                    // just as it is for ColumnWidth.
                    columnSpacing = value;

                    if (this.Renderer != null)
                    {
                        this.refreshSeries = true;

                        this.Renderer?.UpdateDirection();
                        this.Renderer?.Container?.AddToRenderQueue(Renderer);
                    }
                }
            }
        }

        /// <summary>
        /// Internal; replaced through UpdateSeriesProperties with the "EmptyPointSettings" key.
        /// </summary>
        internal Chart3DEmptyPointSettings? EmptyPointSettings
        {
            get
            {
                return emptyPointSettings;
            }

            set
            {
                if (this.emptyPointSettings != value)
                {
                    this.emptyPointSettings = value;
                }
            }
        }

        /// <summary>
        /// Internal; replaced through UpdateSeriesProperties with the "DataLabel" key.
        /// </summary>
        internal Chart3DDataLabel? DataLabel
        {
            get
            {
                return dataLabel;
            }

            set
            {
                if (this.dataLabel != value)
                {
                    this.dataLabel = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the group name of the series.
        /// </summary>
        [Parameter]
        public string GroupName { get; set; } = string.Empty;

        /// <summary>
        /// Gets the type <see cref="System.Type"/> for a model class.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public Type? RendererType
        {
            get 
            {
                if (this.rendererType == null)
                {
                    return null;
                }

                return this.rendererType;
            }

            set
            {
                this.rendererType = value;
            }
        }

        /// <summary>
        /// Each instance gets its own generated identifier, prefixed with "chartseries".
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public string RendererKey { get; set; } = SfBaseUtils.GenerateID("chartseries");

        internal Chart3DSeriesRenderer? Renderer
        {
            get 
            {
                if (this.renderer == null)
                {
                    return null;
                }

                return this.renderer;
            }

            set
            {
                // Only a different renderer triggers OnParentParameterSet, so the newly attached
                // renderer is notified once. Assigning null just detaches it.
                if (this.renderer != value)
                {
                    this.renderer = value;
                    this.renderer?.OnParentParameterSet();
                }
            }
        }

        string x_Name = string.Empty;
        string y_Name = string.Empty;
        string pointColor = string.Empty;
        bool visible = true;
        /// <summary>
        /// Default axis names are used when XAxisName or YAxisName is never set.
        /// </summary>
        string x_AxisName = "PrimaryXAxis";
        string y_AxisName = "PrimaryYAxis";
        string name = string.Empty;
        string stackingGroup = string.Empty;
        double opacity = 1;
        bool enableTooltip = true;
        string tooltipField = string.Empty;
        Chart3DSeriesRenderer? renderer;
        System.Type? rendererType;
        LegendShape legendShape = LegendShape.SeriesType;
        private string? fill;
        private IEnumerable<object>? dataSource;
        private Syncfusion.Blazor.Data.Query? query;
        private Chart3DSeriesType type;
        private string? tooltipFormat;
        /// <summary>
        /// NaN marks "not set" for column width (see the ColumnWidth setter).
        /// </summary>
        double columnWidth = double.NaN;
        private Chart3DShapeType columnFacet = Chart3DShapeType.Rectangle;
        double columnSpacing = 0.1;
        private Chart3DEmptyPointSettings? emptyPointSettings = new Chart3DEmptyPointSettings();
        private Chart3DDataLabel? dataLabel = new Chart3DDataLabel();
        /// <summary>
        /// X-axis label counts taken after and before UpdateCategoryData in the Visible setter.
        /// OnLegend3DClick reads them.
        /// </summary>
        int labelCurrentCount;
        int labelPreviousCount;

        /// <summary>
        /// Obtains the data for the Data source with Query.
        /// </summary>
        /// <returns>Return <see cref="IEnumerable{T}"/> the element of ChartSeries.</returns>
        internal async Task<IEnumerable<object>> UpdateSeriesData()
        {
            // With no DataSource, nothing runs and the current dataSource is returned.
            if (this.DataSource != null)
            {
                // The query is cloned so that executing it does not alter the caller's Query
                // instance.
                var query = Query != null ? Query.Clone() : new Query();
                var result = ((await this.GenerateAndExecuteQuery(query).ConfigureAwait(false))!) as IEnumerable<object>;
                // Only a non-empty result is used. When DataManager is null,
                // GenerateAndExecuteQuery returns an empty list, so the previous data is kept. An
                // observable collection stays the data source, so a reload reads its changes.
                if (result!.Count() > 0)
                {
                    if (!IsINotifyImplements(this.dataSource!))
                    {
                        this.dataSource = result;
                    }

                    return result;
                }
            }

            return this.dataSource!;
        }

        internal void UpdateSeriesProperties(string key, object keyValue)
        {
            // Child components pass their settings in here by key. Keys other than these three
            // leave the series unchanged.
            switch (key)
            {
                case "Animation":
                    Animation = (Chart3DAnimation)keyValue;
                    break;
                case "EmptyPointSettings":
                    EmptyPointSettings = this.emptyPointSettings = (Chart3DEmptyPointSettings)keyValue;
                    break;
                case "DataLabel":
                    DataLabel = this.dataLabel = (Chart3DDataLabel)keyValue;
                    break;
            }
        }

        /// <summary>
        /// Execute the query and obtain the data for the Data source with Query.
        /// </summary>
        /// <param name="query">The query to be executed.</param>
        private async Task<object> GenerateAndExecuteQuery(Query? query)
        {
            // Without a DataManager, an empty list is returned instead of running the query.
            if (this.DataManager == null)
            {
                return new List<object>();
            }

            return (await this.DataManager.ExecuteQuery<object>(query!).ConfigureAwait(false))!;
        }

        internal void OnLegend3DClick(bool value)
        {
            // All collected SVG elements and the shared static axis layout state are cleared, so
            // the following render rebuilds the chart from scratch.
            this.Container?.SvgRenderer?.PathElementList?.Clear();
            this.Container?.SvgRenderer?.EllipseElementList?.Clear();
            this.Container?.SvgRenderer?.TextElementList?.Clear();
            this.Container?.SvgRenderer?.Path3DElementList?.Clear();
            Chart3DCartesianAxisLayout.previousAxisEnd = 0;
            Chart3DCartesianAxisLayout.previousAxis = null;
            // Setting Visible raises needLayoutUpdate or refreshRange and records label counts.
            // The branches below then consume those flags.
            this.Visible = value;

            if (this.needLayoutUpdate)
            {
                this.needLayoutUpdate = false;
                this.Container?.UpdateRenderers();
            }
            else if (refreshRange)
            {
                if (this.Renderer.IsCategoryAxis())
                {
                    // Trace: if labelPreviousCount is 0 and labelCurrentCount is 3, the category
                    // axis went from empty to populated. The renderers are then rebuilt without
                    // ChangeAxisRange, and the method returns.
                    if (labelPreviousCount > 0 && labelCurrentCount == 0 || labelPreviousCount == 0 && labelCurrentCount > 0)
                    {
                        refreshRange = false;
                        this.Container?.UpdateRenderers();
                        return;
                    }
                }

                // Otherwise both axes recompute their ranges before the renderers are updated.
                this.Renderer!.XAxisRenderer!.ChangeAxisRange(this.refreshRange);
                this.Renderer!.YAxisRenderer!.ChangeAxisRange(this.refreshRange);
                this.refreshRange = false;
                this.Container?.UpdateRenderers();
            }
        }

        /// <summary>
        /// Compares how wide the axis values of this series print against every other series on the
        /// same pair of axes. Values are formatted in the invariant culture, and the longer of min
        /// and max is taken.
        /// </summary>
        private bool FindLayoutChange()
        {
            int width = Math.Max(Renderer!.XMax.ToString(System.Globalization.CultureInfo.InvariantCulture).Length, Renderer.XMin.ToString(System.Globalization.CultureInfo.InvariantCulture).Length);
            int height = Math.Max(Renderer.YMax.ToString(System.Globalization.CultureInfo.InvariantCulture).Length, Renderer.YMin.ToString(System.Globalization.CultureInfo.InvariantCulture).Length);
            bool changedwidth = false;
            // When the X axis is vertical, X value widths are compared; otherwise Y value widths
            // are compared.
            var chartSeries = Chart3DSeriesRendererContainer.FindAxisToSeriesCollection(Renderer.XAxisRenderer!, Renderer.YAxisRenderer!);
            foreach (var element in chartSeries)
            {
                if (element != this.Renderer)
                {
                    int width1 = Math.Max(element.XMax.ToString(System.Globalization.CultureInfo.InvariantCulture).Length, element.XMin.ToString(System.Globalization.CultureInfo.InvariantCulture).Length);
                    int height1 = Math.Max(element.YMax.ToString(System.Globalization.CultureInfo.InvariantCulture).Length, element.YMin.ToString(System.Globalization.CultureInfo.InvariantCulture).Length);

                    if (Renderer.XAxisRenderer!.Orientation == Orientation.Vertical)
                    {
                        // Once any other series differs, the result stays true. Trace: this series
                        // has YMax 1000 and YMin 0, so its width is 4; another has YMax 50 and
                        // YMin 5, so width 2; the widths differ, so the method returns true.
                        changedwidth = width != width1 ? true : (width == width1 ? changedwidth : changedwidth);
                    }
                    else
                    {
                        changedwidth = height != height1 ? true : (height == height1 ? changedwidth : changedwidth);
                    }
                }
            }

            return changedwidth;
        }

        /// <summary>
        /// Reports a change if the old list has items missing from the new one, or if order or
        /// count differ. Items are compared with their Equals. Trace: [a,b] against [b,a] has an
        /// empty Except result, but SequenceEqual fails, so the result is true.
        /// </summary>
        static bool CheckDatasourceChanged(IEnumerable<object> previousdata, IEnumerable<object> currentData, out bool dataChanged)
        {
            List<object> datasource = previousdata.ToList();
            List<object> newDataSource = currentData.ToList();
            dataChanged = datasource.Except(newDataSource).Any() || !datasource.SequenceEqual(newDataSource);

            return dataChanged;
        }

        internal void SetLegendShape(LegendShape shape)
        {
            this.LegendShape = shape;
        }

        /// <summary>
        /// RefreshSeries acts only after the first render, on a renderer that has already rendered
        /// and has both axis renderers.
        /// </summary>
        private bool IsUpdateDataSource()
        {
            return this.Container != null
                && this.Container.IsChart3DFirstRender
                && this.Renderer != null
                && this.Renderer.IsSeriesRender
                && this.Renderer.XAxisRenderer != null
                && this.Renderer.YAxisRenderer != null;
        }

        internal void UpdateSeriesCollection()
        {
            // Every series on the same axes is updated, because a range change affects them all.
            // The data label collection is cleared first.
            var chartSeriesCollection = Chart3DSeriesRendererContainer.FindAxisToSeriesCollection(Renderer!.XAxisRenderer!, Renderer.YAxisRenderer!);
            this.Container?.Chart3DSeriesRendererContainer?.DataLabelCollection.Clear();
            foreach (var chartSeries in chartSeriesCollection)
            {
                UpdateSeries(chartSeries);
            }
        }

        private static void UpdateSeries(Internal.Chart3DSeriesRenderer seriesRenderer)
        {
            // Visible series recompute their geometry. Hidden series are only marked for render,
            // and their data label renderer follows the label's own Visible setting.
            if (seriesRenderer.Series != null && seriesRenderer.Series.Visible)
            {
                seriesRenderer.UpdateDirection();
            }
            else
            {
                seriesRenderer.RendererShouldRender = true;

                if (seriesRenderer.Series?.DataLabel.Renderer != null)
                {
                    seriesRenderer.Series.DataLabel.Renderer.RendererShouldRender = seriesRenderer.Series.DataLabel.Visible;
                }
            }

            seriesRenderer.ProcessRenderQueue();
        }

        /// <summary>
        /// Attached to each item in the DataSource setter. The task returned by RefreshSeries is
        /// not awaited here.
        /// </summary>
        internal void PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            this.RefreshSeries();
        }

        internal void DataCollectionChanged(object? source, NotifyCollectionChangedEventArgs e)
        {
            // Collection changes are forwarded once the container's first layout has run
            // (IsChart3DFirstRender); before that the first layout reads the data anyway.
            if (this.Container != null && Container.IsChart3DFirstRender)
            {
                 this.RefreshSeries();
            }
        }

        async Task RefreshSeries()
        {
            // Does nothing while the container reports isRefreshed.
            if(this.Container != null && this.Container.isRefreshed)
            {
                return;
            }
            
            if (this.IsUpdateDataSource())
            {
                this.Container?.SvgRenderer?.RefreshElementList();
                // Clearing IsSeriesRender makes IsUpdateDataSource false, so further notifications
                // are ignored until the renderer renders again.
                this.Renderer!.IsSeriesRender = false;

                // The series' own data source is preferred; the chart-level DataSource is used
                // only when the series has none.
                if (this.DataSource != null)
                {
                    this.SetDataManager<object>(DataSource);
                }
                else if (this.Container?.DataSource != null)
                {
                    this.SetDataManager<object>(Container.DataSource);
                }

                this.Container?.Chart3DSeriesRendererContainer?.AddToRenderQueue(Renderer);
                this.UpdateDataSource = true;

                // After the data reload, the user-interaction setup is applied again, but only
                // once the chart's script has loaded.
                await this.Renderer.UpdateSeriesData(false).ConfigureAwait(false);
                // The 3-D scene is drawn as a whole, so the chart redraws with the new points.
                await InvokeAsync(() => this.Container?.OnChart3DLayoutChange()).ConfigureAwait(false);
                if (this.Container != null && this.Container.IsScriptLoaded)
                {
                    this.Container.SetChart3DUserIntaeractionBase();
                }
            }
        }

        /// <summary>
        /// Method invoked when the component has received parameters from its parent in
        /// the render tree, and the incoming values have been assigned to properties.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        protected override async Task OnParametersSetAsync()
        {
            // Reopens the DataSource gate for the next parameter assignment.
            this.shouldProcess = true;
            await base.OnParametersSetAsync().ConfigureAwait(false);

            // A type change together with new data needs a full layout pass. New data alone, with
            // no renderer removal pending, reloads the data, drops selected elements and updates
            // the renderers.
            if (this.UpdateDataSource && this.NeedRendererUpdate)
            {
                this.NeedRendererUpdate = this.UpdateDataSource = false;
                this.Container?.ProcessOnChart3DLayoutChange();
            }
            else if (this.UpdateDataSource && !this.NeedRendererRemove)
            {
                this.Renderer?.UpdateSeriesData(false);
                this.Container?.Chart3DSelectionModule?.RemoveSelectedElements();
                this.Container?.UpdateRenderers();
                this.UpdateDataSource = false;
            }

            // Only one of these runs per pass, in priority order: layout update, then range
            // refresh, then series refresh. A lower flag that is still set waits for a later pass;
            // for example, with refreshRange and refreshSeries both set, refreshSeries is handled
            // on a later pass.
            if (needLayoutUpdate)
            {
                needLayoutUpdate = false;
                await Task.Delay(10).ConfigureAwait(true);
                this.Renderer?.Container?.Chart3D?.DelayChart3DLayoutChange();
            }
            else if (refreshRange && this.Renderer?.XAxisRenderer != null && this.Renderer.YAxisRenderer != null)
            {
                // The range refresh also requires both axis renderers. Otherwise the check falls
                // through to refreshSeries.
                this.Renderer.XAxisRenderer.ChangeAxisRange(this.refreshRange);
                this.Renderer.YAxisRenderer.ChangeAxisRange(this.refreshRange);
                this.refreshRange = false;
                this.UpdateSeriesCollection();
            }
            else if (refreshSeries)
            {
                refreshSeries = false;
                this.Container?.ProcessOnChart3DLayoutChange();
            }
        }

        internal override void ComponentDispose()
        {
            // Removes this series from the renderer container, then disposes its animation and
            // empty point settings.
            this.Container?.Chart3DSeriesRendererContainer?.RemoveElement(this);
            this.Animation?.ComponentDispose();
            this.emptyPointSettings?.ComponentDispose();
        }
    }
}
