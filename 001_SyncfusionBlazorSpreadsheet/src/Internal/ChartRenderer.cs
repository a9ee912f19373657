/*
 * Renders workbook charts as Blazor chart components, with one class in two roles. A container
 * instance has no ChartId; it keeps the ids of the active sheet's charts and emits one keyed child
 * instance per id. Each child fetches its ChartInfo and ChartSeriesData from the parent's
 * ChartController and builds either an SfAccumulationChart for pie and doughnut or an SfChart for
 * the column, bar, area, line and scatter family. Every instance subscribes to the same insert,
 * delete, selection and update events, but only the container's id list drives rendering, and only
 * the child whose ChartId matches an update reloads. Many small getters map options to chart
 * parameters with fixed defaults; the series-type lookup also sets ShowMarker as a side effect
 * that is read later in the same render.
 */
using Microsoft.AspNetCore.Components;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.Charts;
using Syncfusion.XlsIO;
using LegendPosition = Syncfusion.Blazor.Charts.LegendPosition;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    /// <summary>
    /// Chart renderer for individual Blazor charts.
    /// </summary>
    public class ChartRenderer : ComponentBase, IDisposable
    {
        /// <summary>
        /// Infrastructure
        /// </summary>
        /// <value>The parent ID.</value>
        [CascadingParameter]
        private SfSpreadsheet _parent { get; set; }

        /// <summary>
        /// Represents the ID of the chart to be rendered.
        /// </summary>
        /// <value>The chart ID.</value>
        [Parameter] public string ChartId { get; set; }

        /// <summary>
        /// Determines track marker is visible or not
        /// </summary>
        /// <value>The chart marker visibility.</value>
        private bool ShowMarker { get; set; }

        /// <summary>
        /// List to track which charts are currently visible.
        /// </summary>
        private List<string> _visibleCharts = new List<string>();
        /// <summary>
        /// True from a sheet-change event until the container's next after-render; while it is true
        /// the container renders no children at all.
        /// </summary>
        private bool _isSheetSwitching;
        /// <summary>
        /// Set by selection events and cleared when that chart is deleted or when the sheet's
        /// charts are reloaded.
        /// </summary>
        private string _selectedChartId;
        /// <summary>
        /// Placement, type, title, axis, gridline, label and legend options for a child's chart;
        /// stays null in the container.
        /// </summary>
        private ChartInfo _chartInfo;
        /// <summary>
        /// Series points and axis settings (value types, intervals, ranges, formats) for a child's
        /// chart; also read by the label and tooltip callbacks.
        /// </summary>
        private ChartSeriesData _chartSeriesData;
        private ElementReference chartContainer;
        /// <summary>
        /// Component references captured during rendering so HandleChartUpdate can refresh the live
        /// chart in place.
        /// </summary>
        private SfChart _sfChart;
        private SfAccumulationChart _accumulationChart;
        /// <summary>
        /// Key of the SfChart component; incrementing it makes Blazor discard the current chart and
        /// build a new one.
        /// </summary>
        private int _chartKey;

        /// <summary>
        /// Initializes the parent and subscribes to relevant events.
        /// </summary>
        protected override void OnInitialized()
        {
            // Every instance, container or child, registers these four handlers. A child therefore
            // also receives insert and delete events, but BuildRenderTree reads _visibleCharts
            // only when ChartId is empty, so a child's list never produces output.
            _parent.EventAggregator.Add("ChartInserted", HandleChartInserted);
            _parent.EventAggregator.Add("ChartDeleted", HandleChartDeleted);
            _parent.EventAggregator.Add("ChartSelectionChanged", HandleChartSelectionChanged);
            _parent.EventAggregator.Add("AddChartUpdate", HandleChartUpdate);

            // Subscribe to sheet change events for switching between sheets
            if (string.IsNullOrEmpty(ChartId))
            {
                // Only the container listens for sheet switches, because it owns the list of
                // rendered ids; Dispose removes this subscription under the same condition.
                _parent.EventAggregator.Add("ChartSheetChanged", HandleSheetChanged);
            }
        }

        /// <summary>
        /// Handles parameter changes, including fetching chart data when ChartId is provided.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            // The container has nothing to fetch. A child reloads info and series data on every
            // parameter set; when the controller returns no info for the id, the previous
            // _chartInfo and _chartSeriesData are kept and rendering continues with them.
            if (!string.IsNullOrEmpty(ChartId))
            {
                if (_parent?.ChartController != null)
                {
                    ChartInfo chartInfo = _parent.ChartController.GetChartInfo(ChartId);
                    if (chartInfo != null)
                    {
                        _chartInfo = chartInfo;
                        _chartSeriesData = _parent.ChartController.GetChartData(ChartId);
                    }
                }
            }
        }

        /// <summary>
        /// The container uses this hook only to finish a sheet switch; a child uses it to turn its
        /// rendered div into an overlay through the parent's InvokeMethod.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // Handle the main ChartRenderer (container component)
            if (string.IsNullOrEmpty(ChartId))
            {
                // Second half of a sheet switch. The render that just finished emitted no
                // children, so every old child was disposed; clearing the flag and re-rendering
                // creates new child instances for the new sheet's ids, each running OnInitialized,
                // OnParametersSetAsync and the overlay call again.
                if (_isSheetSwitching)
                {
                    // Reset flag and refresh the container to show new sheet's charts
                    _isSheetSwitching = false;
                    await InvokeAsync(StateHasChanged).ConfigureAwait(false);
                }
                return;
            }
            // Runs after every child render, not only the first, so the overlay call repeats
            // whenever the chart re-renders. The initial-load flag from the file handling
            // controller is passed along with the call.
            bool isInitialLoad = _parent.FileHandlingController.IsInitialWorkbookLoad;

            // After chart is rendered, initialize overlay mode functionality
            if (_chartInfo.Range != null)
            {
                // A chart without a range stays a plain div and gets no overlay call.
                await _parent.InvokeMethod("sfBlazor.Spreadsheet.upgradeChartToOverlay",
                    _parent.DataId, ChartId, _chartInfo.Range, isInitialLoad).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Builds the chart container, or the individual chart when ChartId is provided.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed literals per call site so Blazor's diff can match frames
            // between renders. Inside the loop the same numbers repeat, and SetKey on the chart id
            // lets the diff keep, move or drop each child by id rather than by position.
            if (string.IsNullOrEmpty(ChartId))
            {
                // Container: render one child renderer per visible chart
                if (!_isSheetSwitching)
                {
                    foreach (string chartId in _visibleCharts)
                    {
                        builder.OpenComponent<ChartRenderer>(0);
                        builder.AddComponentParameter(1, "ChartId", chartId);
                        builder.SetKey(chartId);
                        builder.CloseComponent();
                    }
                }
                return;
            }

            // The div takes the chart id as its element id, and the placement values from
            // ChartInfo are written as data attributes; the captured element reference is stored
            // in chartContainer.
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "id", ChartId);
            builder.AddAttribute(4, "data-chart-top", (object)_chartInfo?.Top);
            builder.AddAttribute(5, "data-chart-left", (object)_chartInfo?.Left);
            builder.AddAttribute(6, "data-chart-width", (object)_chartInfo?.Width);
            builder.AddAttribute(7, "data-chart-height", (object)_chartInfo?.Height);
            builder.AddElementReferenceCapture(8, value => chartContainer = value);

            // The type string picks the component: 'Pie' and 'Doughnut', in any letter case, go to
            // the accumulation chart. Any other type goes to SfChart only when IsSfChartRenderable
            // finds series data and a mapped series type; otherwise the div is left empty.
            if (IsPieOrDoughnut(_chartInfo.Type))
            {
                builder.OpenComponent<SfAccumulationChart>(9);
                builder.AddComponentParameter(10, "Title", GetChartTitle());
                builder.AddComponentParameter(11, "Theme", GetChartTheme());
                builder.AddComponentParameter(12, "ID", ChartId + "_chart");
                builder.AddComponentParameter(13, "Width", "100%");
                builder.AddComponentParameter(14, "Height", "100%");
                builder.AddAttribute(15, "ChildContent", (RenderFragment)(chartBuilder =>
                {
                    chartBuilder.OpenComponent<AccumulationChartSeriesCollection>(16);
                    chartBuilder.AddAttribute(17, "ChildContent", (RenderFragment)(collectionBuilder =>
                    {
                        collectionBuilder.OpenComponent<AccumulationChartSeries>(18);
                        // Only the first series is plotted. XValue and YValue name the properties
                        // that are read from each ChartDataPoint.
                        collectionBuilder.AddComponentParameter(19, "DataSource", (IEnumerable<object>)GetAccumulationData());
                        collectionBuilder.AddComponentParameter(20, "XName", "XValue");
                        collectionBuilder.AddComponentParameter(21, "YName", "YValue");
                        // Pie and doughnut both use the Pie series type; the doughnut hole comes
                        // only from InnerRadius, which is '40%' for Doughnut and '0%' otherwise.
                        collectionBuilder.AddComponentParameter(22, "Type", AccumulationType.Pie);
                        collectionBuilder.AddComponentParameter(23, "InnerRadius", GetAccumulationInnerRadius());
                        collectionBuilder.AddAttribute(24, "ChildContent", (RenderFragment)(seriesBuilder =>
                        {
                            seriesBuilder.OpenComponent<AccumulationDataLabelSettings>(25);
                            seriesBuilder.AddComponentParameter(26, "Visible", GetDataLabelVisible());
                            seriesBuilder.AddComponentParameter(27, "Position", GetAccumulationDataLabelPosition());
                            seriesBuilder.CloseComponent();
                        }));
                        collectionBuilder.CloseComponent();
                    }));
                    chartBuilder.CloseComponent();

                    chartBuilder.OpenComponent<AccumulationChartLegendSettings>(29);
                    chartBuilder.AddComponentParameter(30, "Visible", GetChartLegendVisible());
                    chartBuilder.AddComponentParameter(31, "Position", GetChartLegendPosition());
                    // Caps each legend label at 120 pixels inside a legend 180 pixels wide.
                    chartBuilder.AddComponentParameter(32, "MaximumLabelWidth", 120d);
                    chartBuilder.AddComponentParameter(33, "Width", "180");
                    chartBuilder.CloseComponent();

                    chartBuilder.OpenComponent<AccumulationChartTooltipSettings>(35);
                    chartBuilder.AddComponentParameter(36, "Enable", true);
                    chartBuilder.CloseComponent();
                }));
                // HandleChartUpdate uses this reference to call Refresh on the accumulation chart.
                builder.AddComponentReferenceCapture(37, value => _accumulationChart = (SfAccumulationChart)value);
                builder.CloseComponent();
            }
            else if (IsSfChartRenderable())
            {
                builder.OpenComponent<SfChart>(38);
                builder.AddComponentParameter(39, "Title", GetChartTitle());
                builder.AddComponentParameter(40, "Width", "100%");
                builder.AddComponentParameter(41, "Height", "100%");
                builder.AddComponentParameter(42, "Theme", GetChartTheme());
                builder.AddAttribute(43, "ChildContent", (RenderFragment)(chartBuilder =>
                {
                    // Axis label and tooltip text are rewritten through these callbacks using the
                    // series data's AxisLabelFormat. The accumulation chart registers no such
                    // callbacks, so pie and doughnut text keeps the library's default formatting.
                    chartBuilder.OpenComponent<ChartEvents>(44);
                    chartBuilder.AddComponentParameter(45, "OnAxisLabelRender", new Action<AxisLabelRenderEventArgs>(OnAxisLabelRender));
                    chartBuilder.AddComponentParameter(46, "TooltipRender", new Action<TooltipRenderEventArgs>(OnTooltipRender));
                    chartBuilder.CloseComponent();

                    chartBuilder.OpenComponent<ChartArea>(48);
                    chartBuilder.AddAttribute(49, "ChildContent", (RenderFragment)(areaBuilder =>
                    {
                        // A zero-width border removes the plot area outline.
                        areaBuilder.OpenComponent<ChartAreaBorder>(50);
                        areaBuilder.AddComponentParameter(51, "Width", 0d);
                        areaBuilder.CloseComponent();
                    }));
                    chartBuilder.CloseComponent();

                    // The X axis takes its value type, interval, range and format from
                    // ChartSeriesData, and its title, label size and gridlines from ChartInfo. Its
                    // gridlines use the 'Vertical' gridline getters, because lines drawn from
                    // horizontal-axis ticks run vertically.
                    chartBuilder.OpenComponent<ChartPrimaryXAxis>(53);
                    chartBuilder.AddComponentParameter(54, "ValueType", GetXAxisValueType());
                    chartBuilder.AddComponentParameter(55, "Title", GetPrimaryHorizontalAxisTitle());
                    chartBuilder.AddComponentParameter(56, "Interval", GetXAxisInterval());
                    chartBuilder.AddComponentParameter(57, "IntervalType", GetXAxisIntervalType());
                    // Minor ticks are 4 per interval only when minor vertical gridlines are on,
                    // since minor gridlines are drawn at minor ticks; with 0 ticks, no minor lines
                    // appear.
                    chartBuilder.AddComponentParameter(58, "MinorTicksPerInterval", GetPrimaryMinorVerticalMinorTicksPerInterval());
                    chartBuilder.AddComponentParameter(59, "Minimum", GetXAxisMinimum());
                    chartBuilder.AddComponentParameter(60, "Maximum", GetXAxisMaximum());
                    chartBuilder.AddComponentParameter(61, "LabelFormat", GetXAxisLabelFormat());
                    chartBuilder.AddAttribute(62, "ChildContent", (RenderFragment)(axisBuilder =>
                    {
                        axisBuilder.OpenComponent<ChartAxisLabelStyle>(63);
                        // Axis visibility is expressed as label font size: '12px' shows the tick
                        // labels and '0px' hides them while the axis itself stays in place.
                        axisBuilder.AddComponentParameter(64, "Size", GetPrimaryHorizontalAxisVisible());
                        axisBuilder.CloseComponent();

                        axisBuilder.OpenComponent<ChartAxisLineStyle>(66);
                        // Axis lines are always hidden, so only gridlines and labels mark the
                        // axis.
                        axisBuilder.AddComponentParameter(67, "Width", 0d);
                        axisBuilder.CloseComponent();

                        axisBuilder.OpenComponent<ChartAxisMajorGridLines>(69);
                        axisBuilder.AddComponentParameter(70, "Width", GetPrimaryMajorVerticalGridlineWidth());
                        axisBuilder.CloseComponent();

                        axisBuilder.OpenComponent<ChartAxisMinorGridLines>(72);
                        axisBuilder.AddComponentParameter(73, "Width", GetPrimaryMinorVerticalGridlineWidth());
                        axisBuilder.CloseComponent();
                    }));
                    chartBuilder.CloseComponent();

                    chartBuilder.OpenComponent<ChartPrimaryYAxis>(75);
                    // Shift moves the first and last value labels inside the chart area so they
                    // are not cut at the edge.
                    chartBuilder.AddComponentParameter(76, "EdgeLabelPlacement", Syncfusion.Blazor.Charts.EdgeLabelPlacement.Shift);
                    chartBuilder.AddComponentParameter(77, "Title", GetPrimaryVerticalAxisTitle());
                    chartBuilder.AddComponentParameter(78, "ValueType", GetYAxisValueType());
                    chartBuilder.AddComponentParameter(79, "Interval", GetYAxisInterval());
                    chartBuilder.AddComponentParameter(80, "MinorTicksPerInterval", GetPrimaryMinorHorizontalMinorTicksPerInterval());
                    // The minimum and maximum are passed as boxed nullables, so an unset value
                    // arrives as null and the chart computes that end of the range itself.
                    chartBuilder.AddComponentParameter(81, "Minimum", (object)GetYAxisMinimum());
                    chartBuilder.AddComponentParameter(82, "Maximum", (object)GetYAxisMaximum());
                    chartBuilder.AddComponentParameter(83, "LabelFormat", GetYAxisLabelFormat());
                    chartBuilder.AddAttribute(84, "ChildContent", (RenderFragment)(axisBuilder =>
                    {
                        axisBuilder.OpenComponent<ChartAxisLabelStyle>(85);
                        axisBuilder.AddComponentParameter(86, "Size", GetPrimaryVerticalAxisVisible());
                        axisBuilder.CloseComponent();

                        axisBuilder.OpenComponent<ChartAxisLineStyle>(88);
                        axisBuilder.AddComponentParameter(89, "Width", 0d);
                        axisBuilder.CloseComponent();

                        axisBuilder.OpenComponent<ChartAxisMajorGridLines>(91);
                        axisBuilder.AddComponentParameter(92, "Width", GetPrimaryMajorHorizontalGridlineWidth());
                        axisBuilder.CloseComponent();

                        axisBuilder.OpenComponent<ChartAxisMinorGridLines>(94);
                        axisBuilder.AddComponentParameter(95, "Width", GetPrimaryMinorHorizontalGridlineWidth());
                        axisBuilder.CloseComponent();
                    }));
                    chartBuilder.CloseComponent();

                    chartBuilder.OpenComponent<ChartTooltipSettings>(97);
                    chartBuilder.AddComponentParameter(98, "Enable", true);
                    chartBuilder.CloseComponent();

                    chartBuilder.OpenComponent<ChartSeriesCollection>(100);
                    chartBuilder.AddAttribute(101, "ChildContent", (RenderFragment)(collectionBuilder =>
                    {
                        // GetAllSeriesData runs inside this fragment, so it is evaluated each time
                        // the series collection renders. It also calls GetChartSeriesType again,
                        // which resets and then sets ShowMarker before the marker fragment below
                        // reads it.
                        foreach (PreparedSeriesData seriesData in GetAllSeriesData())
                        {
                            collectionBuilder.OpenComponent<Syncfusion.Blazor.Charts.ChartSeries>(102);
                            // Each series carries its own type, so one chart can mix types, such
                            // as columns together with a line series.
                            collectionBuilder.AddComponentParameter(103, "DataSource", (IEnumerable<object>)seriesData.Data);
                            collectionBuilder.AddComponentParameter(104, "XName", "XValue");
                            collectionBuilder.AddComponentParameter(105, "YName", "YValue");
                            collectionBuilder.AddComponentParameter(106, "Name", seriesData.Name);
                            collectionBuilder.AddComponentParameter(107, "Type", seriesData.SeriesType);
                            collectionBuilder.AddComponentParameter(108, "EnableTooltip", true);
                            collectionBuilder.AddAttribute(109, "ChildContent", (RenderFragment)(seriesBuilder =>
                            {
                                // Markers show only for the three 'WithMarkers' line types,
                                // because ShowMarker holds what the last GetChartSeriesType call
                                // set. The data label settings are nested inside the marker
                                // settings.
                                seriesBuilder.OpenComponent<ChartMarker>(110);
                                seriesBuilder.AddComponentParameter(111, "Visible", ShowMarker);
                                seriesBuilder.AddAttribute(112, "ChildContent", (RenderFragment)(markerBuilder =>
                                {
                                    markerBuilder.OpenComponent<ChartDataLabel>(113);
                                    markerBuilder.AddComponentParameter(114, "Visible", GetDataLabelVisible());
                                    markerBuilder.AddComponentParameter(115, "Position", GetDataLabelPosition());
                                    markerBuilder.CloseComponent();
                                }));
                                seriesBuilder.CloseComponent();
                            }));
                            collectionBuilder.CloseComponent();
                        }
                    }));
                    chartBuilder.CloseComponent();

                    chartBuilder.OpenComponent<ChartLegendSettings>(117);
                    chartBuilder.AddComponentParameter(118, "Visible", GetChartLegendVisible());
                    chartBuilder.AddComponentParameter(119, "Position", GetChartLegendPosition());
                    chartBuilder.CloseComponent();
                }));
                // The key changes whenever HandleChartUpdate reports a type change, so Blazor
                // disposes this SfChart and creates a new one rather than updating the existing
                // instance.
                builder.SetKey(_chartKey);
                // HandleChartUpdate uses this reference to refresh the chart in place when only
                // the data or options changed.
                builder.AddComponentReferenceCapture(120, value => _sfChart = (SfChart)value);
                builder.CloseComponent();
            }

            builder.CloseElement();
        }

        /// <summary>
        /// Build the complete chart series list from all available series data.
        /// </summary>
        private List<PreparedSeriesData> GetAllSeriesData()
        {
            // Returns an empty list, never null, when either the chart info or the series list is
            // missing.
            List<PreparedSeriesData> seriesList = new List<PreparedSeriesData>();

            if (_chartInfo == null || _chartSeriesData?.Series == null)
            {
                return seriesList;
            }

            bool isPieOrDoughnut = IsPieOrDoughnut(_chartInfo.Type);
            // This is null for pie, for doughnut and for any type missing from the mapping; the
            // type chain below then falls back further.
            ChartSeriesType? chartSeriesType = GetChartSeriesType(_chartInfo.Type);

            // These are the workbook-side series from ChartSeriesData, not the Blazor series
            // component, which the render tree names with its full namespace.
            foreach (ChartSeries series in _chartSeriesData.Series)
            {
                if (series?.Data == null)
                {
                    continue;
                }

                // Cast throws if any data item is not a ChartDataPoint. A series with no points
                // but a name is kept; a series with no points and a blank name is dropped.
                List<ChartDataPoint> dataList = series.Data.Cast<ChartDataPoint>().ToList();
                if (dataList.Count == 0 && string.IsNullOrWhiteSpace(series.Name))
                {
                    continue;
                }

                // The series type is chosen in this order: the series' own type, then the chart's
                // mapped type, then Column. Example: in a 'Line' chart whose second series has
                // Column set, that series is plotted as columns and the rest as lines. Blank names
                // all become 'Series0', so several unnamed series share that name.
                seriesList.Add(new PreparedSeriesData
                {
                    Name = string.IsNullOrWhiteSpace(series.Name) ? "Series0" : series.Name,
                    Data = dataList,
                    SeriesType = series.SeriesType ?? chartSeriesType ?? ChartSeriesType.Column,
                    IsAccumulation = isPieOrDoughnut,
                    ChartType = _chartInfo.Type
                });
            }

            return seriesList;
        }

        /// <summary>
        /// Extract data for accumulation charts (Pie, Doughnut) from first series.
        /// </summary>
        private List<ChartDataPoint> GetAccumulationData()
        {
            // Further series are ignored, and a missing first series or null data gives an empty
            // list.
            ChartSeries series = _chartSeriesData?.Series?.FirstOrDefault();
            if (series?.Data == null)
            {
                return new List<ChartDataPoint>();
            }

            return series.Data.Cast<ChartDataPoint>().ToList();
        }

        /// <summary>
        /// Validate whether the current chart model can be rendered by the SfChart line/column family.
        /// </summary>
        private bool IsSfChartRenderable()
        {
            if (_chartInfo == null || _chartSeriesData == null || _chartSeriesData.Series == null)
            {
                return false;
            }

            // Mapping the type also updates ShowMarker. An empty type maps to Column and counts as
            // renderable; pie, doughnut and unmapped strings do not.
            ChartSeriesType? chartSeriesType = GetChartSeriesType(_chartInfo.Type);
            if (!chartSeriesType.HasValue)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Handles chart insertion events for custom chart rendering.
        /// </summary>
        /// <param name="args">The chart information that was inserted.</param>
        private void HandleChartInserted(object args)
        {
            // Handle chart insertion for custom embedded chart rendering
            if (args is ChartInfo chartInfo)
            {
                // The Contains check keeps ids unique, so a repeated insert event for the same
                // chart adds no second child.
                if (!_visibleCharts.Contains(chartInfo.Id))
                {
                    _visibleCharts.Add(chartInfo.Id);
                }

                // InvokeAsync runs StateHasChanged on the renderer's synchronization context,
                // because aggregator events need not arrive there; the returned task is not
                // awaited.
                InvokeAsync(StateHasChanged);
            }
        }

        private void HandleChartLoaded(object args)
        {
            ChartInfo chartInfo = args as ChartInfo;
            if (chartInfo == null) { return; }
            if (!_visibleCharts.Contains(chartInfo.Id))
            {
                _visibleCharts.Add(chartInfo.Id);
            }
        }

        /// <summary>
        /// Handles chart deletion events.
        /// </summary>
        /// <param name="args">The ID of the deleted chart.</param>
        private void HandleChartDeleted(object args)
        {
            // Handle chart deletion
            if (args is string chartId)
            {
                // Only an instance whose list holds the id removes it and asks for that chart's
                // overlay to be removed. The InvokeMethod call is not awaited.
                if (_visibleCharts.Contains(chartId))
                {
                    _visibleCharts.Remove(chartId);
                    _parent.InvokeMethod("sfBlazor.Spreadsheet.removeChartOverlay", _parent.DataId, chartId);

                    if (_selectedChartId == chartId)
                    {
                        _selectedChartId = null;
                    }
                }
            }

            // A re-render is requested even when the id was unknown or the argument was not a
            // string.
            InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Handles sheet change events to switch the rendered charts.
        /// </summary>
        /// <param name="args">The sheet change event arguments.</param>
        private void HandleSheetChanged(object args)
        {
            // Reload charts when sheet changes
            if (_parent?.ChartController != null)
            {
                // Use InvokeAsync to handle the async operation
                _ = InvokeAsync(async () =>
                {
                    // Set flag to hide charts during sheet switching
                    _isSheetSwitching = true;

                    // Ensure charts are loaded for the current sheet
                    await ReloadChartsAsync();

                    // Trigger a refresh to re-render with the new sheet's charts
                    StateHasChanged();
                });
            }
        }

        /// <summary>
        /// Reloads charts for the currently active sheet and updates visible charts.
        /// </summary>
        private async Task ReloadChartsAsync()
        {
            // The visible ids become the controller's charts whose ids match a chart shape on the
            // active worksheet, with each shape's id built by ChartController.GetChartId from the
            // sheet and the shape name. No await occurs here, so the method completes
            // synchronously.
            List<ChartInfo> allCharts = _parent.ChartController.GetAllCharts();

            // Ensure visible charts reflect the charts on the active sheet
            IWorksheet activeWorksheet = _parent.ExcelLibrary.GetActiveWorksheet();
            // A HashSet keeps each membership test in the filter below constant time.
            HashSet<string> activeChartIds = activeWorksheet.Charts.Cast<IChartShape>()
                .Select(chart => ChartController.GetChartId(activeWorksheet, chart.Name))
                .ToHashSet();

            // The list is replaced, not edited. Controller charts missing from the active sheet
            // are left out, and the order follows GetAllCharts.
            _visibleCharts = allCharts
                .Where(chart => activeChartIds.Contains(chart.Id))
                .Select(chart => chart.Id)
                .ToList();

            // Selection is cleared because the charts of the previous sheet are no longer shown.
            _selectedChartId = null;
        }

        /// <summary>
        /// Handles chart selection state changes (primarily for charts currently being rendered).
        /// </summary>
        /// <param name="args">The chart ID being selected, or null if deselecting.</param>
        private void HandleChartSelectionChanged(object args)
        {
            // Every instance with chart info handles this event, whatever id is passed; the
            // container has no chart info and ignores it. A null argument removes the selection
            // around each child's own range, and neither InvokeMethod call is awaited.
            if (args == null && _chartInfo != null)
            {
                _parent.InvokeMethod("sfBlazor.Spreadsheet.removeChartSelection", _parent.DataId, _chartInfo.Range, true).ConfigureAwait(false);
            }
            // Handle chart selection changes (for charts being rendered)
            if (args is string chartId && _chartInfo != null)
            {
                // Each child stores the passed id and re-applies the overlay for its own chart;
                // this call omits the initial-load flag that OnAfterRenderAsync passes.
                _selectedChartId = chartId;
                _parent.InvokeMethod("sfBlazor.Spreadsheet.upgradeChartToOverlay", _parent.DataId, _chartInfo.Id, _chartInfo.Range)
                   .ConfigureAwait(false);
            }
        }
        
        /// <summary>
        /// Handles chart updates for custom chart rendering.
        /// </summary>
        /// <param name="args">The updated chart information.</param>
        private void HandleChartUpdate(object args)
        {
            if (args == null)
            {
                return;
            }

            // The argument's type is not fixed, so Id and isChartType are read by reflection. A
            // missing Id property gives a null id, and a missing or non-boolean isChartType counts
            // as false.
            PropertyInfo chartIdProp = args.GetType().GetProperty("Id");
            PropertyInfo typeChange = args.GetType().GetProperty("isChartType");
            string chartId = chartIdProp?.GetValue(args)?.ToString();
            bool isChartType = typeChange?.GetValue(args) as bool? ?? false;
            // Every instance receives the event; only the instance whose ChartId equals the id
            // goes on to reload.
            if (ChartId != chartId)
            {
                return;
            }

            // Update chart with new data
            _chartInfo = _parent.ChartController.GetChartInfo(chartId);
            _chartSeriesData = _parent.ChartController.GetChartData(chartId);

            // A type change bumps the SfChart key so the next render builds a new chart; otherwise
            // the existing chart is refreshed in place, and RefreshAsync is not awaited. Example:
            // changing Column to Line with isChartType true moves the key from 0 to 1.
            if (isChartType)
            {
                _chartKey++;
            } else {
                _ = _sfChart?.RefreshAsync(false);
            }
            // The accumulation chart, when present, is refreshed with the type-change flag, and
            // the render below applies the new info and data. A change between pie and a
            // column-family type switches branches in BuildRenderTree whatever the key.
            _accumulationChart?.Refresh(isChartType);

            InvokeAsync(StateHasChanged);
        }

        // ================================================================
        // Helper Methods — direct 1:1 mapping to chart properties
        // ================================================================

        /// <summary>
        /// Determines whether the given chart type is a pie or doughnut chart.
        /// </summary>
        internal static bool IsPieOrDoughnut(string chartType)
        {
            // The comparison ignores case, so 'pie', 'Pie' and 'PIE' all match; null or empty
            // matches neither.
            if (string.IsNullOrEmpty(chartType))
            {
                return false;
            }
            string type = chartType.ToUpperInvariant();
            return type == "PIE" || type == "DOUGHNUT";
        }

        private void OnAxisLabelRender(AxisLabelRenderEventArgs args)
        {
            // Only the value axis is reformatted; X-axis labels keep the text produced by their
            // own LabelFormat.
            if (args.Axis.Name != "PrimaryYAxis") { return; }
            string labelFormat = _chartSeriesData?.AxisLabelFormat ?? string.Empty;
            // An empty format, or 'General' in any case, keeps the chart's default label.
            if (string.IsNullOrEmpty(labelFormat) || string.Equals(labelFormat, "General", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }
            // A format containing d, M or y (case-sensitive) is treated as a date: the value is
            // read as an OLE Automation date and written as month/day/year, whatever the exact
            // format, so 2 becomes 01/01/1900 with the current culture's date separator. Any other
            // format is applied as a .NET numeric format, so '0.00' turns 3.14159 into 3.14.
            double numericValue = Convert.ToDouble(args.Value);
            // Check if the format corresponds to a date type
            if (labelFormat.Contains('d', StringComparison.Ordinal) ||
                labelFormat.Contains('M', StringComparison.Ordinal) ||
                labelFormat.Contains('y', StringComparison.Ordinal))
            {
                args.Text = DateTime.FromOADate(numericValue).ToString("MM/dd/yyyy", System.Globalization.CultureInfo.CurrentCulture);
            }
            else
            {
                args.Text = numericValue.ToString(labelFormat, System.Globalization.CultureInfo.CurrentCulture);
            }
        }

        /// <summary>
        /// Applies the line-chart axis label format to tooltip values so the tooltip
        /// matches the rounded tick labels from the chart.
        /// </summary>
        private void OnTooltipRender(TooltipRenderEventArgs args)
        {
            // Uses the same format rules as the axis labels, applied to the point's Y value on any
            // series. A null or unparsable Y leaves the default tooltip; parsing and formatting
            // both use the current culture, so the number round-trips.
            string labelFormat = _chartSeriesData?.AxisLabelFormat ?? string.Empty;
            if (string.IsNullOrEmpty(labelFormat) || string.Equals(labelFormat, "General", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }
            if (!double.TryParse(args.Data?.PointY?.ToString(), out double numericValue))
            {
                return;
            }
            // Check if the format corresponds to a date type
            if (labelFormat.Contains('d', StringComparison.Ordinal) ||
                labelFormat.Contains('M', StringComparison.Ordinal) ||
                labelFormat.Contains('y', StringComparison.Ordinal))
            {
                args.Text = DateTime.FromOADate(numericValue).ToString("MM/dd/yyyy", System.Globalization.CultureInfo.CurrentCulture);
            }
            else
            {
                args.Text = numericValue.ToString(labelFormat, System.Globalization.CultureInfo.CurrentCulture);
            }
        }

        /// <summary>
        /// Inner radius for accumulation charts: "0%" for Pie, small value for Doughnut.
        /// </summary>
        private string GetAccumulationInnerRadius()
        {
            // Missing info or type gives '0%', a full pie.
            if (_chartInfo == null || string.IsNullOrEmpty(_chartInfo.Type))
            {
                return "0%";
            }
            return string.Equals(_chartInfo.Type, "Doughnut", StringComparison.OrdinalIgnoreCase) ? "40%" : "0%";
        }

        /// <summary>
        /// Resolves the SfChart series type from the ChartInfo type string.
        /// </summary>
        private ChartSeriesType? GetChartSeriesType(string chartType)
        {
            // An empty type returns Column before ShowMarker is reset, so ShowMarker keeps
            // whatever the previous call set.
            if (string.IsNullOrEmpty(chartType))
            {
                return ChartSeriesType.Column;
            }
            // Every non-empty type clears ShowMarker first; only the three WithMarkers types set
            // it again through the local function.
            if (ShowMarker)
            {
                ShowMarker = false;
            }
            if (IsPieOrDoughnut(chartType))
            {
                return null;
            }

            // Matching is case-insensitive on exact names. Example: '100StackedLineWithMarkers'
            // becomes '100STACKEDLINEWITHMARKERS', returns StackingLine100 and sets ShowMarker to
            // true; an unlisted name returns null, so IsSfChartRenderable is false and the div
            // stays empty.
            return chartType.ToUpperInvariant() switch
            {
                "COLUMN" => ChartSeriesType.Column,
                "STACKEDCOLUMN" => ChartSeriesType.StackingColumn,
                "100STACKEDCOLUMN" => ChartSeriesType.StackingColumn100,
                "BAR" => ChartSeriesType.Bar,
                "STACKEDBAR" => ChartSeriesType.StackingBar,
                "100STACKEDBAR" => ChartSeriesType.StackingBar100,
                "AREA" => ChartSeriesType.Area,
                "STACKEDAREA" => ChartSeriesType.StackingArea,
                "100STACKEDAREA" => ChartSeriesType.StackingArea100,
                "LINE" => ChartSeriesType.Line,
                "STACKEDLINE" => ChartSeriesType.StackingLine,
                "100STACKEDLINE" => ChartSeriesType.StackingLine100,
                "LINEWITHMARKERS" => SetMarkerVisible(ChartSeriesType.Line),
                "STACKEDLINEWITHMARKERS" => SetMarkerVisible(ChartSeriesType.StackingLine),
                "100STACKEDLINEWITHMARKERS" => SetMarkerVisible(ChartSeriesType.StackingLine100),
                "SCATTER" => ChartSeriesType.Scatter,
                _ => null
            };

            // The local function lets a switch arm both set ShowMarker and return the type.
            ChartSeriesType? SetMarkerVisible(ChartSeriesType type)
            {
                ShowMarker = true;
                return type;
            }
        }

        /// <summary>
        /// Returns the chart title string, or empty if not visible.
        /// </summary>
        private string GetChartTitle()
        {
            // Title text is shown only when ChartTitleVisible is true; a null title becomes empty.
            if (_chartInfo == null || !_chartInfo.ChartTitleVisible)
            {
                return string.Empty;
            }
            return _chartInfo.ChartTitle ?? string.Empty;
        }

        /// <summary>
        /// Maps XAxisValueType from Internal to top-level namespace.
        /// </summary>
        private Syncfusion.Blazor.Charts.ValueType GetXAxisValueType()
        {
            // The X axis defaults to Category when there is no series data; any value besides
            // Double and DateTime also maps to Category.
            ChartAxisValueType xAxisValueType = _chartSeriesData?.XAxisValueType ?? ChartAxisValueType.Category;
            switch (xAxisValueType)
            {
                case ChartAxisValueType.Double:
                    return Syncfusion.Blazor.Charts.ValueType.Double;
                case ChartAxisValueType.DateTime:
                    return Syncfusion.Blazor.Charts.ValueType.DateTime;
                default:
                    return Syncfusion.Blazor.Charts.ValueType.Category;
            }
        }

        /// <summary>
        /// Gets XAxisInterval directly from ChartSeriesData.
        /// Returns NaN if not set (SfChart treats NaN as auto-calculate).
        /// </summary>
        private double GetXAxisInterval()
        {
            // NaN is used when there is no series data or the interval is unset.
            return _chartSeriesData?.XAxisInterval ?? double.NaN;
        }

        /// <summary>
        /// Gets XAxisMinimum directly from ChartSeriesData.
        /// Returns null if not set (SfChart treats null as auto).
        /// </summary>
        private object GetXAxisMinimum()
        {
            // Passed through unchanged, and null when there is no series data; the same holds for
            // the maximum below.
            return _chartSeriesData?.XAxisMinimum;
        }

        /// <summary>
        /// Gets XAxisMaximum directly from ChartSeriesData.
        /// Returns null if not set (SfChart treats null as auto).
        /// </summary>
        private object GetXAxisMaximum()
        {
            return _chartSeriesData?.XAxisMaximum;
        }

        /// <summary>
        /// Gets XAxisLabelFormat directly from ChartSeriesData.
        /// </summary>
        private string GetXAxisLabelFormat()
        {
            return _chartSeriesData?.XAxisLabelFormat ?? string.Empty;
        }

        /// <summary>
        /// Gets YAxisInterval directly from ChartSeriesData.
        /// Returns NaN if not set (SfChart treats NaN as auto-calculate).
        /// </summary>
        private double GetYAxisInterval()
        {
            return _chartSeriesData?.YAxisInterval ?? double.NaN;
        }

        /// <summary>
        /// Gets YAxisMinimum directly from ChartSeriesData.
        /// Returns null if not set (SfChart treats null as auto).
        /// </summary>
        private double? GetYAxisMinimum()
        {
            return _chartSeriesData?.YAxisMinimum;
        }

        /// <summary>
        /// Gets YAxisMaximum directly from ChartSeriesData.
        /// Returns null if not set (SfChart treats null as auto).
        /// </summary>
        private double? GetYAxisMaximum()
        {
            return _chartSeriesData?.YAxisMaximum;
        }

        /// <summary>
        /// Gets YAxisLabelFormat directly from ChartSeriesData.
        /// </summary>
        private string GetYAxisLabelFormat()
        {
            return _chartSeriesData?.YAxisLabelFormat ?? string.Empty;
        }

        /// <summary>
        /// Maps YAxisValueType from Internal to top-level namespace.
        /// </summary>
        private Syncfusion.Blazor.Charts.ValueType GetYAxisValueType()
        {
            // The Y axis defaults to Double when there is no series data, unlike the X axis; any
            // value besides Double and DateTime maps to Category.
            ChartAxisValueType yAxisValueType = _chartSeriesData?.YAxisValueType ?? ChartAxisValueType.Double;
            switch (yAxisValueType)
            {
                case ChartAxisValueType.Double:
                    return Syncfusion.Blazor.Charts.ValueType.Double;
                case ChartAxisValueType.DateTime:
                    return Syncfusion.Blazor.Charts.ValueType.DateTime;
                default:
                    return Syncfusion.Blazor.Charts.ValueType.Category;
            }
        }

        /// <summary>
        /// Gets the X-axis IntervalType, defaulting to Auto (0).
        /// </summary>
        private Syncfusion.Blazor.Charts.IntervalType GetXAxisIntervalType()
        {
            // Auto is used when there is no series data or no interval type is set.
            return _chartSeriesData?.XAxisIntervalType ?? IntervalType.Auto;
        }

        // --- Primary Horizontal Axis (X-axis) ---

        /// <summary>
        /// Returns "12px" if Primary Horizontal Axis title should be visible, "0px" otherwise.
        /// </summary>
        private string GetPrimaryHorizontalAxisVisible()
        {
            // Both axes count as visible when there is no chart info.
            return (_chartInfo?.PrimaryHorizontalAxisVisible ?? true) ? "12px" : "0px";
        }

        /// <summary>
        /// Returns "12px" if Primary Vertical Axis title should be visible, "0px" otherwise.
        /// </summary>
        private string GetPrimaryVerticalAxisVisible()
        {
            return (_chartInfo?.PrimaryVerticalAxisVisible ?? true) ? "12px" : "0px";
        }

        /// <summary>
        /// Gets the X-axis (horizontal) title text.
        /// </summary>
        private string GetPrimaryHorizontalAxisTitle()
        {
            return _chartInfo?.PrimaryHorizontalAxisTitle ?? string.Empty;
        }

        /// <summary>
        /// Gets the Y-axis (vertical) title text.
        /// </summary>
        private string GetPrimaryVerticalAxisTitle()
        {
            return _chartInfo?.PrimaryVerticalAxisTitle ?? string.Empty;
        }

        /// <summary>
        /// Returns the vertical major gridline width (value axis gridlines between near/far categories).
        /// </summary>
        private double GetPrimaryMajorHorizontalGridlineWidth()
        {
            // Width 1 draws a gridline and 0 hides it. Only these major lines default to on when
            // chart info is missing; minor lines and all vertical gridlines default to off.
            return (_chartInfo?.PrimaryMajorHorizontalGridlinesVisible ?? true) ? 1 : 0;
        }

        /// <summary>
        /// Returns the vertical minor gridline width (value axis gridlines between near/far categories).
        /// </summary>
        private double GetPrimaryMinorHorizontalGridlineWidth()
        {
            return (_chartInfo?.PrimaryMinorHorizontalGridlinesVisible ?? false) ? 1 : 0;
        }

        /// <summary>
        /// Gets the minor ticks count for the vertical (value) axis.
        /// </summary>
        private double GetPrimaryMinorHorizontalMinorTicksPerInterval()
        {
            // Kept in step with the minor horizontal gridline flag: 4 ticks when it is on, 0 when
            // it is off.
            return (_chartInfo?.PrimaryMinorHorizontalGridlinesVisible ?? false) ? 4 : 0;
        }

        // --- Primary Vertical Axis (Y-axis) ---
        // Note: SfChart is a vertical (column) chart with horizontal category axis.
        // These properties control the Y axis (value axis that's vertical).

        /// <summary>
        /// Returns the horizontal major gridline width (lines across vertical axis).
        /// </summary>
        private double GetPrimaryMajorVerticalGridlineWidth()
        {
            return (_chartInfo?.PrimaryMajorVerticalGridlinesVisible ?? false) ? 1 : 0;
        }

        /// <summary>
        /// Returns the horizontal minor gridline width (lines across vertical axis).
        /// </summary>
        private double GetPrimaryMinorVerticalGridlineWidth()
        {
            return (_chartInfo?.PrimaryMinorVerticalGridlinesVisible ?? false) ? 1 : 0;
        }

        /// <summary>
        /// Gets the minor ticks count for the horizontal (value) axis.
        /// </summary>
        private double GetPrimaryMinorVerticalMinorTicksPerInterval()
        {
            return (_chartInfo?.PrimaryMinorVerticalGridlinesVisible ?? false) ? 4 : 0;
        }

        // --- Data Label ---

        /// <summary>
        /// Returns whether data labels are visible on the chart series.
        /// </summary>
        private bool GetDataLabelVisible()
        {
            // Labels stay hidden when there is no chart info.
            return _chartInfo?.DataLabelsVisible ?? false;
        }

        /// <summary>
        /// Gets the data label position for standard (non-accumulation) charts.
        /// </summary>
        private Syncfusion.Blazor.Charts.LabelPosition GetDataLabelPosition()
        {
            // Position names match case-sensitively; 'None', null and any other value give Auto.
            // Example: 'OutsideEnd' gives Outer and 'Center' gives Middle.
            string position = _chartInfo?.DataLabelPosition ?? "None";
            return position switch
            {
                "Center" => Syncfusion.Blazor.Charts.LabelPosition.Middle,
                "InsideEnd" => Syncfusion.Blazor.Charts.LabelPosition.Top,
                "InsideBase" => Syncfusion.Blazor.Charts.LabelPosition.Bottom,
                "OutsideEnd" => Syncfusion.Blazor.Charts.LabelPosition.Outer,
                _ => Syncfusion.Blazor.Charts.LabelPosition.Auto
            };
        }

        /// <summary>
        /// Gets the data label position for accumulation charts (Pie/Doughnut).
        /// </summary>
        private AccumulationLabelPosition GetAccumulationDataLabelPosition()
        {
            // Only 'OutsideEnd' places labels outside the slices; every other value, including
            // missing info, puts them inside.
            string position = _chartInfo?.DataLabelPosition ?? "None";
            return position switch
            {
                "Center" => AccumulationLabelPosition.Inside,
                "InsideEnd" => AccumulationLabelPosition.Inside,
                "InsideBase" => AccumulationLabelPosition.Inside,
                "OutsideEnd" => AccumulationLabelPosition.Outside,
                _ => AccumulationLabelPosition.Inside
            };
        }

        // --- Legend ---
        /// <summary>
        /// Returns whether the legend is visible.
        /// </summary>
        private bool GetChartLegendVisible()
        {
            // The legend is shown when there is no chart info.
            return _chartInfo?.LegendVisible ?? true;
        }

        /// <summary>
        /// Gets the legend position from the chart info.
        /// </summary>
        private LegendPosition GetChartLegendPosition()
        {
            // Whitespace is trimmed and case ignored, so ' right ' gives Right; null and unknown
            // values give Bottom.
            string pos = (_chartInfo?.LegendPosition ?? "Bottom").Trim();
            return pos.ToUpperInvariant() switch
            {
                "RIGHT" => LegendPosition.Right,
                "LEFT" => LegendPosition.Left,
                "BOTTOM" => LegendPosition.Bottom,
                "TOP" => LegendPosition.Top,
                _ => LegendPosition.Bottom
            };
        }

        /// <summary>
        /// Resolves the per-chart theme from the chart info.
        /// </summary>
        private Theme GetChartTheme()
        {
            // The container, or a renderer without a controller, falls back to Material3; a child
            // asks the controller to resolve the theme of its own chart.
            if (_parent?.ChartController == null || string.IsNullOrEmpty(ChartId))
            {
                return Theme.Material3;
            }
            return _parent.ChartController.ResolveChartTheme(ChartId);
        }

        #region IDisposable Support

        /// <summary>
        /// Releases all resources used by this <see cref="ChartRenderer"/> instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the unmanaged resources used by this <see cref="ChartRenderer"/> and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Unsubscribing mirrors OnInitialized, including the container-only sheet-change
            // handler, so the aggregator keeps no handlers of a disposed renderer. References are
            // cleared afterwards, and _parent is nulled last because the removals above need it.
            if (disposing)
            {
                // Unsubscribe
                _parent.EventAggregator.Remove("ChartSelectionChanged", HandleChartSelectionChanged);
                _parent.EventAggregator.Remove("ChartLoaded", HandleChartLoaded);
                _parent.EventAggregator.Remove("ChartInserted", HandleChartInserted);
                _parent.EventAggregator.Remove("ChartDeleted", HandleChartDeleted);
                _parent.EventAggregator.Remove("AddChartUpdate", HandleChartUpdate);
                if (string.IsNullOrEmpty(ChartId))
                {
                    _parent.EventAggregator.Remove("ChartSheetChanged", HandleSheetChanged);
                }

                _sfChart = null;
                _accumulationChart = null;
                _visibleCharts?.Clear();
                _selectedChartId = null;
                _chartInfo = null;
                _chartSeriesData = null;
                _parent = null;
            }
        }
        #endregion
    }
}
