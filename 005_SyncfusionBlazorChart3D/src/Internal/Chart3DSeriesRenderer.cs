/*
 * Base renderer for the bar and column series types, including stacked and 100% stacked ones. On
 * initialization it registers with the series container, binds its X and Y axis renderers and
 * calls ProcessData. ProcessData dispatches on the first row's runtime type, and every row passes
 * through GetSetXValue, PushData and SetEmptyPoint, which fill Points, XData and YData and widen
 * the XMin/XMax/YMin/YMax bounds. Stacking types then have the container compute stacked values.
 * On a data change, UpdateSeriesData reloads and reprocesses the rows and chooses between a full
 * layout change, widening an axis range, or a simple re-render. The renderer also builds the clip
 * path, the entry animation info and the comma-joined series descriptor handed to the SVG
 * renderer.
 */
using System.Threading.Tasks;using Microsoft.AspNetCore.Components.Rendering;using Syncfusion.Blazor.DataVizCommon;using System.Text.Json;using Syncfusion.Blazor.Internal;using System.Dynamic;using System.Reflection;
using System.ComponentModel;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Components;
namespace Syncfusion.Blazor.Chart3D.Internal
{
    /// <summary>
    /// Defines the Chart3D Series renderer.
    /// </summary>
    public abstract class Chart3DSeriesRenderer : Chart3DRenderer, IChart3DElementRenderer, IChart3DRequireAxis
    {
        /// <summary>
        /// Buffer that GetYValues recreates and fills with the YValue of each visible point.
        /// </summary>
        private List<double> xValues = new List<double>();

        /// <summary>
        /// Buffer that GetXValues recreates and fills with the XValue of each visible point.
        /// </summary>
        private List<double> yValues = new List<double>();

        /// <summary>
        /// Gets a collection of series templateID in chart3D series.
        /// </summary>
        internal List<string> SeriesTemplateID { get; set; } = new List<string>();

        /// <summary>
        /// Gets the JSON serializer options used for Chart3D points.
        /// </summary>
        internal JsonSerializerOptions JsonOptions = new() { NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals };
        /// <summary>
        /// Gets or sets the cascading parameter that connects series to their parent chart container.
        /// </summary>
        [CascadingParameter]
        internal Chart3DRendererContainer? Container { get; set; }

        /// <summary>
        /// Gets or sets the unique index identifier for this series renderer.
        /// </summary>
        [Parameter]
        public int RendererIndex { get; set; }

        /// <summary>
        /// Gets or sets the unique key identifier for this series renderer.
        /// </summary>
        [Parameter]
        public string? RendererKey { get; set; }

        /// <summary>
        /// Gets or sets the culture information used for number formatting and parsing.
        /// </summary>
        protected CultureInfo Culture { get; set; } = CultureInfo.InvariantCulture;

        /// <summary>
        /// Gets or sets the series configuration model.
        /// </summary>
        internal Chart3DSeries? Series { get; set; }

        /// <summary>
        /// Gets or sets the collection of data points rendered in this series.
        /// </summary>
        internal List<Chart3DPoint> Points { get; set; }

        /// <summary>
        /// Gets or sets the collection of stacked point values for stacking series types.
        /// </summary>
        internal Dictionary<double, double> StackedPointValues { get; set; } = new Dictionary<double, double>();

        /// <summary>
        /// Gets or sets the zero-based index of this series in the chart's series collection.
        /// </summary>
        internal int Index { get; set; }

        /// <summary>
        /// Gets or sets the fill color or pattern applied to the series points.
        /// </summary>
        internal string? Interior { get; set; }

        /// <summary>
        /// Gets or sets the numeric values extracted from the X field for each data point.
        /// </summary>
        public List<double> XData { get; set; }

        /// <summary>
        /// Gets or sets the numeric values extracted from the Y field for each data point.
        /// </summary>
        public List<double> YData { get; set; }

        /// <summary>
        /// Gets or sets the minimum X-axis value across all series data points.
        /// </summary>
        public double XMin { get; set; }

        /// <summary>
        /// Gets or sets the maximum X-axis value across all series data points.
        /// </summary>
        public double XMax { get; set; }

        /// <summary>
        /// Gets or sets the minimum Y-axis value across all series data points.
        /// </summary>
        public double YMin { get; set; }

        /// <summary>
        /// Gets or sets the maximum Y-axis value across all series data points.
        /// </summary>
        public double YMax { get; set; }

        /// <summary>
        /// Gets or sets the fully resolved renderer instance for the X-axis.
        /// </summary>
        public Chart3DAxisRenderer? XAxisRenderer { get; set; }

        /// <summary>
        /// Gets or sets the fully resolved renderer instance for the Y-axis.
        /// </summary>
        public Chart3DAxisRenderer? YAxisRenderer { get; set; }

        /// <summary>
        /// Gets or sets the name identifier of the X-axis.
        /// </summary>
        public string? XAxisName { get; set; }

        /// <summary>
        /// Gets or sets the name identifier of the Y-axis.
        /// </summary>
        public string? YAxisName { get; set; }

        /// <summary>
        /// Gets or sets the computed numeric range of X-axis values for this series.
        /// </summary>
        public DoubleRange? XRange { get; set; }

        /// <summary>
        /// Gets or sets the computed numeric range of Y-axis values for this series.
        /// </summary>
        public DoubleRange? YRange { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this series is currently visible on the chart.
        /// </summary>
        public bool IsVisible { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the X data is of DateTimeOffset type.
        /// </summary>
        internal bool IsDateTimeOffset { get; set; } = false;

        /// <summary>
        /// Gets or sets the current data source view for this series.
        /// </summary>
        internal IEnumerable<object>? CurrentViewData { get; set; }

        /// <summary>
        /// Gets or sets the stacking and stack-100 calculated point values for stacking series types.
        /// </summary>
        internal StackValues? StackedValues { get; set; }

        /// <summary>
        /// Gets or sets the collection of data points currently visible in the rendered view.
        /// </summary>
        internal List<Chart3DPoint>? VisiblePoints { get; set; }

        /// <summary>
        /// Gets or sets the animation configuration options for this series renderer.
        /// </summary>
        protected AnimationOptions? AnimationOptions { get; set; }

        /// <summary>
        /// Gets or sets the clipping rectangle boundaries for series custom rendering.
        /// </summary>
        internal Rect? ClipRect { get; set; } = null;

        /// <summary>
        /// Gets or sets the buffered SVG or WebGL HTML content string for the chart's series data.
        /// </summary>
        internal StringBuilder? Chart3DPoints { get; set; }

        /// <summary>
        /// Gets or sets the collection of data points mapped for rendering.
        /// </summary>
        internal List<IChart3DPoint>? ChartPoints { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the legend has been clicked for this series.
        /// </summary>
        internal bool IsLegendClicked { get; set; } = false;

        /// <summary>
        /// Gets or sets a value indicating whether this series has been rendered in the rendering pipeline.
        /// </summary>
        internal bool IsSeriesRender { get; set; } = false;

        /// <summary>
        /// Called when the series renderer is initialized.
        /// </summary>
        protected override void OnInitialized()
        {
            // Fields are initialized before registration so that the container and the data steps
            // below never see null point lists or unset bounds.
            base.OnInitialized();
            InitSeriesRendererFields();
            // DateOnly and TimeOnly converters let AppendChart3DData serialize points whose X
            // values are of those types.
            JsonOptions.Converters.Add(new SfBaseUtils.DateOnlyConverter());
            JsonOptions.Converters.Add(new SfBaseUtils.TimeOnlyConverter());
            Chart3D?.Chart3DSeriesRendererContainer?.AddRenderer(this);
            // Takes the series' rows; UpdateCurrentViewData also writes them back to the series
            // when the series has none.
            UpdateCurrentViewData(Series?.CurrentViewData);
            if (Series is not null)
            {
                Series.Renderer = this;
            }
            SvgRenderer = Chart3D?.SvgRenderer;
            // Runs only when the chart already has an initial rect and the series asked for a
            // renderer update; the flag is cleared first so the block runs once.
            if (Chart3D?.InitialRect is not null && Series is not null && Series.NeedRendererUpdate)
            {
                Series.NeedRendererUpdate = false;
                // Axes are assigned to series again so the named axes below have renderers linked
                // to this series.
                Chart3D.Chart3DAxisRendererContainer?.AssignAxisToSeries(Chart3D.Chart3DSeriesRendererContainer?.ElementsRequiredAxis!, true);
                XAxisRenderer = Chart3D.Chart3DAxisRendererContainer?.Axes[Series.XAxisName!].Renderer;
                YAxisRenderer = Chart3D.Chart3DAxisRendererContainer?.Axes[Series.YAxisName!].Renderer;
                // 100% stacking is detected from the type name, e.g. StackingColumn100 sets
                // IsStack100 while StackingColumn clears it.
                YAxisRenderer!.IsStack100 = Series.Type.ToString().Contains("100", StringComparison.InvariantCulture);
                // Indexed category axes share one label list across all series, so every renderer
                // is reprocessed through UpdateCategoryData; other axes reprocess only this
                // series.
                if ((XAxisRenderer!.Axis?.ValueType == ValueType.Category || XAxisRenderer.Axis?.ValueType == ValueType.DateTimeCategory) && XAxisRenderer.Axis.IsIndexed)
                {
                    UpdateCategoryData();
                }
                else
                {
                    ProcessData();
                }
                if (Series.Type.ToString().Contains("Stacking", StringComparison.InvariantCulture))
                {
                    // Stacked values depend on every stacking series, so the container
                    // recalculates them after this series' points exist.
                    Chart3D.Chart3DSeriesRendererContainer?.CalculateStackedValue(Series.Type.ToString().Contains("100", StringComparison.InvariantCulture));
                }
                Chart3D.DelayChart3DLayoutChange();
            }
            else if (Chart3D?.InitialRect is not null)
            {
                // When the chart is already laid out but no renderer update was asked for, the
                // layout change runs at once instead of being delayed.
                Chart3D.ProcessOnChart3DLayoutChange();
            }
        }

        /// <inheritdoc/>
        public override void HandleChartSizeChange(Rect rect)
        {
            // Series are drawn again with the new size, then the data label renderer gets the same
            // rect so labels follow the new geometry.
            RendererShouldRender = true;
            RenderSeries();
            Series?.DataLabel.Renderer?.HandleChartSizeChange(rect);
        }

        /// <inheritdoc/>
        void IChart3DElementRenderer.InvalidateRender()
        {
            InvalidateRender();
        }

        /// <inheritdoc/>
        void IChart3DElementRenderer.HandleLayoutChange()
        {
            HandleLayoutChange();
        }

        /// <summary>
        /// Handles layout changes for the renderer.
        /// </summary>
        protected void HandleLayoutChange()
        {
            OnLayoutChange();
        }

        /// <summary>
        /// Invalidate the rendering for the Chart3D Renderers.
        /// </summary>
        protected void InvalidateRender()
        {
            StateHasChanged();
        }

        /// <summary>
        /// Callback method that is invoked when the layout changes.
        /// </summary>
        protected virtual void OnLayoutChange()
        {
            // Layout changes just run the base render queue; derived renderers may override this
            // hook.
            ProcessRenderQueue();
        }

        /// <summary>
        /// Process the render methods into the queue.
        /// </summary>
        public override void ProcessRenderQueue()
        {
            base.ProcessRenderQueue();
        }

        /// <summary>
        /// Initializes series collections and coordinate arrays.
        /// </summary>
        internal virtual void InitSeriesRendererFields()
        {
            Points = new List<Chart3DPoint>();
            Chart3DPoints = new StringBuilder();
            ChartPoints = new List<IChart3DPoint>();
            XData = new List<double>();
            YData = new List<double>();
            // Bounds start at +/- infinity so the first real value replaces them, e.g. X values 3
            // then 1 give XMin 1 and XMax 3; with no points they stay infinite.
            XMin = double.PositiveInfinity;
            XMax = double.NegativeInfinity;
            YMin = double.PositiveInfinity;
            YMax = double.NegativeInfinity;
        }

        /// <summary>
        /// Handles axis changes.
        /// </summary>
        public void OnAxisChanged()
        {
        }

        /// <summary>
        /// Sets data to the series.
        /// </summary>
        /// <param name="currentViewData">The current view data.</param>
        internal void UpdateCurrentViewData(IEnumerable<object>? currentViewData)
        {
            // The renderer's view is always replaced, but the series' own view is only filled when
            // it is empty, so series data that is already loaded is kept.
            CurrentViewData = currentViewData;

            if (Series is not null && !Series.CurrentViewData.Any())
            {
                Series.CurrentViewData = currentViewData;
            }
        }

        /// <summary>
        /// Sets data to the series.
        /// </summary>
        /// <param name="currentViewData">The current view data.</param>
        internal void SetCurrentViewData(IEnumerable<object>? currentViewData)
        {
            // Acts only when the renderer holds a non-null but empty view; a null or non-empty
            // view is left unchanged.
            if (CurrentViewData is not null && !CurrentViewData.Any())
            {
                UpdateCurrentViewData(currentViewData);
            }
        }

        /// <summary>
        /// Dispatch, validate, and push current view rows into the series.
        /// </summary>
        internal virtual void ProcessData()
        {
            // The SeriesRendering event receives the series rows and the current fill; a handler
            // may replace both, and they are read back from the args below.
            Chart3DSeriesRenderEventArgs arg = new("SeriesRendering", false, Interior!, Series?.CurrentViewData!, Series!);
            if (Chart3D?.SeriesRendering is not null)
            {
                DataVizCommonHelper.InvokeEvent(Chart3D.SeriesRendering, arg);
            }
            CurrentViewData = arg.Data;
            Interior = arg.Fill;
            int dataCount = CurrentViewData.Count();
            // With no rows, the method returns before XData is resized and before any points are
            // produced.
            if (dataCount == 0)
            {
                return;
            }
            // XData is pre-sized to the row count so that PushData can write each X value at its
            // point index.
            XData = new double[dataCount].ToList();
            // Only the first row's type picks the branch, so all rows are treated as having that
            // shape.
            Type? firstDataType = CurrentViewData.First().GetType();
            string xName = Series?.XName ?? string.Empty;
            string yName = Series?.YName ?? string.Empty;
            // Rows that are JSON elements, ExpandoObjects and DynamicObjects each need their own
            // field lookup; anything else is read through property accessors.
            switch (DataVizCommonHelper.FindDataType(firstDataType!))
            {
                case "JsonElement":
                    ProcessJObjectData(firstDataType!, xName, yName, CurrentViewData);
                    break;
                case "ExpandoObject":
                    ProcessExpandoObjectData(firstDataType!, xName, yName, CurrentViewData);
                    break;
                case "DynamicObject":
                    ProcessDynamicObjectData(firstDataType!, xName, yName, CurrentViewData);
                    break;
                default:
                    ProcessObjectData(firstDataType!, xName, yName, CurrentViewData);
                    break;
            }
        }

        /// <summary>
        /// Get text mapping value for Chart3D.
        /// </summary>
        /// <returns>Returns the string value of TextMapping</returns>
        internal virtual string GetTextMapping()
        {
            // The data label NameField supplies per-point text; an empty name means no text field
            // is read.
            return Series?.DataLabel?.NameField ?? string.Empty;
        }

        /// <summary>
        /// push data to chart3d points
        /// </summary>
        /// <param name="point">set data to point</param>
        /// <param name="i">index value</param>
        protected virtual void PushData(Chart3DPoint point, int i)
        {
            // A null point or an index past XData's count is ignored, and nothing is written.
            if (XData?.Count < i || point is null)
            {
                return;
            }

            point.Index = i;
            // A null Y becomes NaN, which FindVisibility later treats as an empty point.
            point.YValue = point.Y is not null ? Convert.ToDouble(point.Y, Culture) : double.NaN;
            if (XData is not null)
            {
                XData[i] = point.XValue;
            }
        }

        /// <summary>
        /// Pushes category axis data into the chart point.
        /// </summary>
        /// <param name="point">set data to point</param>
        /// <param name="index">index value</param>
        /// <param name="pointX">x value</param>
        internal void PushCategoryData(Chart3DPoint point, int index, string pointX)
        {
            // Category X values are placed only for visible series; a hidden series leaves XValue
            // unset.
            if (Series is not null && Series.Visible)
            {
                // Non-indexed axes deduplicate labels and use the label position as X, e.g. rows
                // "A", "B", "A" give labels [A, B] and X values 0, 1, 0.
                if (XAxisRenderer!.Axis is not null && !XAxisRenderer.Axis.IsIndexed)
                {
                    if (XAxisRenderer.Labels.IndexOf(pointX) < 0)
                    {
                        XAxisRenderer.Labels.Add(pointX);
                    }

                    point.XValue = XAxisRenderer.Labels.IndexOf(pointX);
                }
                else
                {
                    // Indexed axes put one label per row position and join the values from several
                    // series, e.g. "Jan" from one series and "Q1" from another at index 0 give
                    // "Jan, Q1"; X is the row index.
                    if (XAxisRenderer.Labels.Count - 1 >= index && !string.IsNullOrEmpty(XAxisRenderer.Labels[index]))
                    {
                        XAxisRenderer.Labels[index] += ", " + pointX;
                    }
                    else
                    {
                        XAxisRenderer.Labels.Add(pointX);
                    }

                    point.XValue = index;
                }
            }
        }

        /// <summary>
        /// Processes object collection data and maps it to chart points.
        /// </summary>
        /// <param name="firstDataType">The data item type.</param>
        /// <param name="xName">The X-field name.</param>
        /// <param name="yName">The Y-field name.</param>
        /// <param name="currentViewData">The data collection.</param>
        protected virtual void ProcessObjectData(Type firstDataType, string? xName, string? yName, IEnumerable<object> currentViewData)
        {
            int count = 0;

            if (firstDataType is not null && currentViewData is not null)
            {
                Chart3DPoint point;
                // The accessors are built once from the first row's type and disposed when the
                // loop ends, so every row must share that type.
                using (IPropertyAccessor propAccessorX = FastReflectionExtension.CreateAccessor(firstDataType, xName!))
                using (IPropertyAccessor propAccessorY = FastReflectionExtension.CreateAccessor(firstDataType, yName!))
                using (IPropertyAccessor propAccessorPointColor = FastReflectionExtension.CreateAccessor(firstDataType, Series?.PointColor ?? string.Empty))
                using (IPropertyAccessor propAccessorText = FastReflectionExtension.CreateAccessor(firstDataType, GetTextMapping()))
                using (IPropertyAccessor propAccessorTooltip = FastReflectionExtension.CreateAccessor(firstDataType, Series?.TooltipField ?? string.Empty))
                {
                    // These flags record the X property's type for GetSetXValue, which converts
                    // DateOnly, TimeOnly and DateTimeOffset through a string.
                    XAxisRenderer!.IsDateOnly = propAccessorX.PropertyInfo.PropertyType.Name == "DateOnly";
                    XAxisRenderer.IsTimeOnly = propAccessorX.PropertyInfo.PropertyType.Name == "TimeOnly";
                    IsDateTimeOffset = propAccessorX.PropertyInfo.PropertyType.Name == "DateTimeOffset";
                    object[] seriesData = currentViewData.ToArray();
                    // XData is resized to the full row count even though rows with a null X are
                    // skipped, so its trailing slots stay 0.
                    XData = new double[seriesData.Length].ToList();
                    foreach (object data in seriesData)
                    {
                        point = new Chart3DPoint
                        {
                            X = propAccessorX.GetValue(data),
                            Y = propAccessorY.PropertyInfo != null ? propAccessorY.GetValue(data) : GetPropertyValue(data, yName!),
                            Interior = Convert.ToString(propAccessorPointColor.GetValue(data), CultureInfo.InvariantCulture) ?? string.Empty,
                            Text = Convert.ToString(propAccessorText.GetValue(data), CultureInfo.InvariantCulture) ?? string.Empty,
                            Tooltip = Convert.ToString(propAccessorTooltip.GetValue(data), CultureInfo.InvariantCulture) ?? string.Empty
                        };
                        // Rows with a null X get no point and do not advance count, so point
                        // indices stay consecutive over the rows that are kept.
                        if (point.X is not null)
                        {
                            GetSetXValue(point, count);
                            SetEmptyPoint(point, count, firstDataType);
                            // ChartPoints gets a slim copy of each point's values after X mapping
                            // and empty-point handling.
                            ChartPoints?.Add(new IChart3DPoint
                            {
                                X = point.X,
                                Y = point.Y,
                                Text = point.Text,
                                Tooltip = point.Tooltip,
                                XValue = point.XValue,
                                YValue = point.YValue,
                            });
                            count++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Processes JSON element data and produces chart points.
        /// </summary>
        /// <param name="firstDataType">The data item type.</param>
        /// <param name="xName">The X-field name.</param>
        /// <param name="yName">The Y-field name.</param>
        /// <param name="currentViewData">The data collection.</param>
        protected virtual void ProcessJObjectData(Type firstDataType, string?
            xName, string? yName, IEnumerable<object> currentViewData)
        {
            int count = 0;

            Chart3DPoint point;
            string? pointColor = Series?.PointColor;
            string? tooltipField = Series?.TooltipField;
            if (currentViewData is not null)
            {
                foreach (JsonElement data in currentViewData.ToArray())
                {
                    point = new Chart3DPoint
                    {
                        X = Chart3DHelper.GetObjectValue(data.GetProperty(xName!)),
                        Y = data.GetProperty(yName!).ValueKind == JsonValueKind.Null ? double.NaN : Chart3DHelper.GetObjectValue(data.GetProperty(yName!)),
                        Interior = data.TryGetProperty(pointColor ?? string.Empty, out JsonElement interiorColor) ? Convert.ToString(data.GetProperty(pointColor ?? string.Empty).GetString(), CultureInfo.InvariantCulture) ?? string.Empty : string.Empty,
                        Text = data.TryGetProperty(GetTextMapping(), out JsonElement textValue) ? textValue.ToString() : string.Empty,
                        Tooltip = data.TryGetProperty(tooltipField ?? string.Empty, out JsonElement tooltipValue) ? Convert.ToString(data.GetProperty(tooltipField ?? string.Empty).GetString(), CultureInfo.InvariantCulture) ?? string.Empty : string.Empty
                    };
                    if (point.X is not null)
                    {
                        GetSetXValue(point, count);
                        SetEmptyPoint(point, count, firstDataType);
                        ChartPoints?.Add(new IChart3DPoint
                        {
                            X = point.X,
                            Y = point.Y,
                            Text = point.Text,
                            Tooltip = point.Tooltip,
                            XValue = point.XValue,
                            YValue = point.YValue,
                        });
                        count++;
                    }
                }
            }
        }

        /// <summary>
        /// Processes dynamic object collection data and maps it to chart points.
        /// </summary>
        /// <param name="firstDataType">The data item type.</param>
        /// <param name="xName">The x field name.</param>
        /// <param name="yName">The y field name.</param>
        /// <param name="currentViewData">The data source.</param>
        protected virtual void ProcessDynamicObjectData(Type firstDataType, string? xName, string? yName, IEnumerable<object> currentViewData)
        {
            int count = 0;

            Chart3DPoint point;
            string? pointColor = Series?.PointColor;
            string? tooltipField = Series?.TooltipField;
            if (currentViewData is not null)
            {
                foreach (object data in currentViewData)
                {
                    // Rows that are not DynamicObject give a null object for the lookups; unlike
                    // the object and JSON paths, no row is skipped for a null X.
                    DynamicObject? dynamicObject = data as DynamicObject;
                    point = new Chart3DPoint
                    {
                        X = ReflectionExtension.GetValueFromDynamicObject(dynamicObject, xName, false),
                        Y = ReflectionExtension.GetValueFromDynamicObject(dynamicObject, yName, false),
                        Interior = Chart3DHelper.GetDynamicStringValue(dynamicObject, pointColor ?? string.Empty),
                        Text = Chart3DHelper.GetDynamicStringValue(dynamicObject, GetTextMapping()),
                        Tooltip = Chart3DHelper.GetDynamicStringValue(dynamicObject, tooltipField ?? string.Empty),
                    };
                    GetSetXValue(point, count);
                    SetEmptyPoint(point, count, firstDataType);
                    ChartPoints?.Add(new IChart3DPoint
                    {
                        X = point.X,
                        Y = point.Y,
                        Text = point.Text,
                        Tooltip = point.Tooltip,
                        XValue = point.XValue,
                        YValue = point.YValue,
                    });
                    count++;
                }
            }
        }

        /// <summary>
        /// Processes expando object collection data and maps it to chart points.
        /// </summary>
        /// <param name="firstDataType">The data item type.</param>
        /// <param name="xName">The X-field name.</param>
        /// <param name="yName">The Y-field name.</param>
        /// <param name="currentViewData">The data collection.</param>
        protected virtual void ProcessExpandoObjectData(Type firstDataType, string? xName, string? yName, IEnumerable<object> currentViewData)
        {
            int count = 0;
            Chart3DPoint point;
            string pointColor = Series?.PointColor ?? string.Empty;
            string tooltipField = Series?.TooltipField ?? string.Empty;
            if (currentViewData is not null)
            {
                // Each row is read as a string-keyed dictionary; missing keys leave the value
                // null, and these become empty text or a null X or Y.
                foreach (IDictionary<string, object> data in currentViewData)
                {
                    data.TryGetValue(xName!, out var xValue);
                    data.TryGetValue(yName!, out var yValue);
                    data.TryGetValue(pointColor, out var interiorColor);
                    data.TryGetValue(GetTextMapping(), out var textValue);
                    data.TryGetValue(tooltipField, out var tooltipValue);
                    point = new Chart3DPoint
                    {
                        X = xValue ?? null,
                        Y = yValue ?? null,
                        Interior = Convert.ToString(interiorColor, CultureInfo.InvariantCulture) ?? string.Empty,
                        Text = Convert.ToString(textValue, CultureInfo.InvariantCulture) ?? string.Empty,
                        Tooltip = Convert.ToString(tooltipValue, CultureInfo.InvariantCulture) ?? string.Empty
                    };
                    GetSetXValue(point, count);
                    SetEmptyPoint(point, count, firstDataType);
                    ChartPoints?.Add(new IChart3DPoint
                    {
                        X = point.X ?? 0,
                        Y = point.Y ?? 0,
                        Text = point.Text,
                        Tooltip = point.Tooltip,
                        XValue = point.XValue,
                        YValue = point.YValue,
                    });
                    count++;
                }
            }
        }

        /// <summary>
        /// get and set x value for chart3d
        /// </summary>
        /// <param name="point">set data to point</param>
        /// <param name="index">index value</param>
        internal virtual void GetSetXValue(Chart3DPoint point, int index)
        {
            // Category X values become label positions via PushCategoryData; the string form of X
            // is the label.
            if (XAxisRenderer!.Axis?.ValueType == ValueType.Category)
            {
                PushCategoryData(point, index, point.X?.ToString() ?? string.Empty);
            }
            else if (XAxisRenderer!.Axis?.ValueType == ValueType.DateTime || XAxisRenderer.Axis?.ValueType == ValueType.DateTimeCategory)
            {
                // An empty or null date value hides the point and clears X, so FindVisibility
                // reports it as empty.
                if (!string.IsNullOrEmpty(Convert.ToString(point.X, Culture)))
                {
                    if (XAxisRenderer.Axis.ValueType == ValueType.DateTime)
                    {
                        // DateOnly, TimeOnly and DateTimeOffset do not implement IConvertible, so
                        // they are formatted as text and parsed back into a DateTime before being
                        // turned into a time value.
                        if (XAxisRenderer.IsDateOnly || XAxisRenderer.IsTimeOnly || IsDateTimeOffset)
                        {
                            point.XValue = Chart3DHelper.GetTime(Convert.ToDateTime(Convert.ToString(point.X, Culture), Culture));
                        }
                        else
                        {
                            point.XValue = Chart3DHelper.GetTime(Convert.ToDateTime(point.X, Culture));
                        }
                    }
                    else
                    {
                        // DateTimeCategory axes use the numeric time value, formatted as text, as
                        // the category label.
                        PushCategoryData(point, index, Chart3DHelper.GetTime(Convert.ToDateTime((XAxisRenderer.IsDateOnly || XAxisRenderer.IsTimeOnly || IsDateTimeOffset) ? Convert.ToString(point.X, Culture) : point.X, Culture)).ToString(Culture));
                    }
                }
                else
                {
                    point.Visible = false;
                    point.X = null;
                    point.XValue = double.NaN;
                }
            }
            else
            {
                // Any other axis type takes the numeric X value; a null provider means strings are
                // parsed with the current culture.
                point.XValue = Convert.ToDouble(point.X, null);
            }

            // Every processed point is added to Points, including hidden ones, so Points stays
            // aligned with XData and YData by index.
            PushData(point, index);
            Points?.Add(point);
        }

        /// <summary>
        /// Gets the value of a property from the source object, following dotted paths and nested objects.
        /// </summary>
        /// <param name="src">Specifies the source object.</param>
        /// <param name="propName">Specifies the property name.</param>
        internal static object? GetPropertyValue(object src, string propName)
        {
            // A null source or name yields null instead of throwing.
            if (src == null || propName == null)
            {
                return null;
            }

            string[] prop;
            // Dotted paths are resolved one segment at a time, e.g. "Sales.Total" reads Sales and
            // then Total on the result.
            if (propName.Contains('.', StringComparison.OrdinalIgnoreCase))
            {
                prop = propName.Split(".", 2);
                return GetPropertyValue(GetPropertyValue(src, prop[0])!, prop[1]);
            }

            PropertyInfo propInfo = src.GetType().GetProperty(propName)!;
            if (propInfo != null)
            {
                return propInfo.GetValue(src, null) ?? null;
            }
            else
            {
                object? value;
                // When the name is not a direct property, class-typed properties other than
                // strings are searched depth first, and the result from the first non-null nested
                // object is returned even if that result is null.
                foreach (PropertyInfo property in src.GetType().GetProperties())
                {
                    if (property.PropertyType != typeof(string) && property.PropertyType.IsClass)
                    {
                        value = src.GetType().GetProperty(property.Name)?.GetValue(src, null);
                        if (value is not null)
                        {
                            return GetPropertyValue(value, propName);
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        ///  Updates stored X and Y coordinate bounds for chart range calculation.
        /// </summary>
        /// <param name="xvalue">The x value</param>
        /// <param name="yvalue">The y value</param>
        protected virtual void SetXYMinMax(double xvalue, double yvalue)
        {
            // A log scale on either axis changes how Y values feed the lower bound.
            bool isLogAxis = YAxisRenderer!.Axis?.ValueType == ValueType.Logarithmic || XAxisRenderer!.Axis?.ValueType == ValueType.Logarithmic;
            bool rangePadding = yvalue < 0 || YAxisRenderer.Axis?.RangePadding == ChartRangePadding.None;
            // When the Y axis exists and SetChart3DRange returns false, a non-negative Y on a
            // linear axis whose padding is not None contributes 0 to YMin, so the range includes
            // zero: Y values 5 and 8 give YMin 0 and YMax 8. Negative values, None padding and log
            // axes keep the real value.
            double actualRange = YAxisRenderer.Axis is not null && !Chart3DHelper.SetChart3DRange(YAxisRenderer.Axis) ? isLogAxis ? yvalue : rangePadding ? yvalue : 0 : yvalue;
            XMin = double.IsNaN(xvalue) ? XMin : Math.Min(XMin, xvalue);
            XMax = double.IsNaN(xvalue) ? XMax : Math.Max(XMax, xvalue);
            // On log axes zero and NaN are ignored for YMin because zero cannot be placed on a
            // logarithmic scale; on other axes only NaN is ignored.
            YMin = isLogAxis ? Math.Min(YMin, double.IsNaN(actualRange) || actualRange == 0 ? YMin : actualRange) : Math.Min(YMin, double.IsNaN(actualRange) ? YMin : actualRange);
            YMax = Math.Max(YMax, double.IsNaN(yvalue) ? YMax : yvalue);
        }

        /// <summary>
        /// Finds series visibility.
        /// </summary>
        /// <param name="point">set data to point</param>
        /// <returns>Returns true when the point is empty.</returns>
        internal virtual bool FindVisibility(Chart3DPoint point)
        {
            if (point is null)
            {
                return false;
            }

            // Bounds and YData are updated for every point before the empty test, so YData gets
            // one entry per processed point and stays indexable by point index; NaN values leave
            // the bounds unchanged.
            SetXYMinMax(point.XValue, point.YValue);
            YData?.Add(point.YValue);
            // A point is empty when X is null, Y is null, or Y converts to NaN.
            return point.X is null || point.Y is null || double.IsNaN(Convert.ToDouble(point.Y, Culture));
        }

        /// <summary>
        /// Calculates the average of two neighboring Y values for a point.
        /// </summary>
        /// <param name="type">get series data type</param>
        /// <param name="name">get y value name </param>
        /// <param name="i">index value</param>
        /// <returns>Returns the average value.</returns>
        protected double GetAverage(Type? type, string? name, int i)
        {
            // The neighbours come from CurrentViewData at i - 1 and i + 1, and the Y property is
            // read by reflection on the given type.
            PropertyInfo? property = type?.GetProperty(name!);
            // Calculating the previous point double value.
            object previousPoint = ((i - 1) > -1 && CurrentViewData is not null) ? CurrentViewData.ElementAt(i - 1) : null!;

            // Calculating the next point double value.
            object nextPoint = ((i + 1) < CurrentViewData?.Count()) ? CurrentViewData.ElementAt(i + 1) : null!;
            // A missing, null or NaN neighbour counts as 0 and the sum is always halved, e.g.
            // neighbours 4 and 6 give 5, and 4 with a missing next row gives 2.
            return (((previousPoint is not null && property?.GetValue(previousPoint) is not null) ? (Convert.ToDouble(property.GetValue(previousPoint), Culture) is not double.NaN) ? Convert.ToDouble(property.GetValue(previousPoint), Culture) : 0 : 0) + ((nextPoint is not null && property?.GetValue(nextPoint) is not null) ? (Convert.ToDouble(property.GetValue(nextPoint), Culture) is not double.NaN) ? Convert.ToDouble(property.GetValue(nextPoint), Culture) : 0 : 0)) / 2;
        }

        /// <summary>
        /// Calculates and applies the average Y value for a data point in the series.
        /// </summary>
        /// <param name="point">set data to point</param>
        /// <param name="i">index value</param>
        /// <param name="type">set data to type</param>
        internal virtual void CalculateAverageValue(Chart3DPoint point, int i, Type type)
        {
            // The average replaces Y, YValue and the YData slot together so that stacking and
            // labels all see the same value.
            point.Y = point.YValue = YData![i] = GetAverage(type, Series?.YName ?? string.Empty, i);
            point.Visible = true;
        }

        /// <summary>
        /// Sets empty point
        /// </summary>
        /// <param name="point">set data to point</param>
        /// <param name="i">index value</param>
        /// <param name="type">set data to type</param>
        internal virtual void SetEmptyPoint(Chart3DPoint point, int i, Type? type)
        {
            // Points that are not empty become visible and skip the empty-point modes.
            if (!FindVisibility(point))
            {
                point.Visible = true;
                return;
            }

            // IsEmpty stays true whatever the mode, so SetPointColor can still apply the
            // empty-point fill to zeroed or averaged points.
            point.IsEmpty = true;
            if (Series?.EmptyPointSettings is not null)
            {
                switch (Series.EmptyPointSettings.Mode)
                {
                    case EmptyPointMode.Zero:
                        point.Visible = true;
                        point.Y = point.YValue = YData![i] = 0;
                        break;
                    case EmptyPointMode.Average:
                        CalculateAverageValue(point, i, type!);
                        break;
                    case EmptyPointMode.Drop:
                    case EmptyPointMode.Gap:
                        // Drop and Gap both hide the point but store 0 in YData so that stacked
                        // sums read from it stay numeric.
                        YData![i] = 0;
                        point.Visible = false;
                        break;
                }
            }
        }

        /// <summary>
        /// Retrives renderer type from series type.
        /// </summary>
        /// <param name="type">set chart series type to get renderer type</param>
        /// <returns>Returns the renderer type.</returns>
        internal static Type GetRendererType(Chart3DSeriesType type)
        {
            // Maps each supported series type to its concrete renderer component; any other type
            // throws NotImplementedException.
            switch (type)
            {
                case Chart3DSeriesType.Column:
                    return typeof(Chart3DColumnSeriesRenderer);
                case Chart3DSeriesType.Bar:
                    return typeof(Chart3DBarSeriesRenderer);
                case Chart3DSeriesType.StackingColumn:
                    return typeof(Chart3DStackingColumnSeriesRenderer);
                case Chart3DSeriesType.StackingColumn100:
                    return typeof(Chart3DStackingColumn100SeriesRenderer);
                case Chart3DSeriesType.StackingBar:
                    return typeof(Chart3DStackingBarSeriesRenderer);
                case Chart3DSeriesType.StackingBar100:
                    return typeof(Chart3DStackingBar100SeriesRenderer);
                default:
                    throw new NotImplementedException("Specified chart type is not implemented");
            }
        }

        /// <summary>
        /// Store Y value of points in this xValues variable
        /// </summary>
        /// <returns>List<double></returns>
        internal List<double> GetYValues()
        {
            // Returns a new list on each call; when VisiblePoints is null the list is empty.
            xValues = new List<double>();
            if (VisiblePoints is not null)
            {
                foreach (Chart3DPoint point in VisiblePoints)
                {
                    xValues.Add(point.YValue);
                }
            }

            return xValues;
        }

        /// <summary>
        /// Store X value of points in this yValues variable
        /// </summary>
        /// <returns>List<object></returns>
        internal List<double> GetXValues()
        {
            yValues = new List<double>();
            if (VisiblePoints is not null)
            {
                foreach (Chart3DPoint point in VisiblePoints)
                {
                    yValues.Add(point.XValue);
                }
            }
            return yValues;
        }

        /// <summary>
        /// Sets the point interior color or automatically applies point colors.
        /// </summary>
        /// <param name="point">The point.</param>
        /// <param name="color">The color.</param>
        /// <returns>Returns the point color.</returns>
        internal string? SetPointColor(Chart3DPoint point, string? color)
        {
            // A per-point color from the data wins over the series color; an empty point then
            // takes EmptyPointSettings.Fill when it is set. For example, an empty point with no
            // own color and Fill "gray" gets "gray" even when the series color is "red".
            color = !string.IsNullOrEmpty(point.Interior) ? point.Interior : color;
            return (!point.IsEmpty || string.IsNullOrEmpty(Series?.EmptyPointSettings.Fill)) ? color : Series.EmptyPointSettings.Fill;
        }

        /// <summary>
        /// Checks Rect series in the chart3D.
        /// </summary>
        /// <param name="series">Gets series</param>
        /// <param name="isStack">Gets isStack</param>
        /// <returns>Return bool value</returns>
        internal virtual bool RectSeriesInChart(Chart3DSeries series, bool isStack)
        {
            // The base renderer never counts as a rect series, so FindSeriesCollection collects
            // only series whose renderer overrides this.
            return false;
        }

        /// <summary>
        /// Find series collection between Columns and Rows.
        /// </summary>
        /// <param name="columnRenderer">column renderer</param>
        /// <param name="rowRenderer">row renderer</param>
        /// <param name="isStack">Specifies whether stacking series are looked for.</param>
        /// <returns>Returns the series.</returns>
        internal static List<Chart3DSeries> FindSeriesCollection(Chart3DColumnRenderer columnRenderer, Chart3DRowRenderer rowRenderer, bool isStack)
        {
            // A series is collected when its renderer is listed on both a row axis and a column
            // axis, is visible, and passes RectSeriesInChart for the requested stacking mode.
            List<Chart3DSeries> series = new();
            foreach (Chart3DAxis row in rowRenderer.Axes)
            {
                if (row.Renderer is not null)
                {
                    foreach (Chart3DSeriesRenderer rowSeries in row.Renderer.SeriesRenderer)
                    {
                        foreach (Chart3DAxis column in columnRenderer.Axes)
                        {
                            if (column.Renderer is not null)
                            {
                                foreach (Chart3DSeriesRenderer columnSeries in column.Renderer.SeriesRenderer)
                                {
                                    if (columnSeries == rowSeries && columnSeries.Series is not null && columnSeries.Series.Visible && columnSeries.RectSeriesInChart(columnSeries.Series, isStack))
                                    {
                                        series.Add(columnSeries.Series);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return series;
        }

        /// <summary>
        /// Rendering chart3d series.
        /// </summary>
        protected virtual void RenderSeries()
        {
            RendererShouldRender = true;
            // The serialized point buffer is cleared before drawing, and the clip rect is
            // recomputed from the current axis rects.
            Chart3DPoints = new StringBuilder();
            FindClipRect();
        }

        /// <summary>
        /// Set style to path.
        /// </summary>
        /// <returns>Return Chart style options.</returns>
        internal Chart3DStyleOptions SetStyle()
        {
            return new Chart3DStyleOptions { Interior = Interior ?? string.Empty, Opacity = Series?.Opacity ?? 1, DashArray = string.Empty };
        }

        /// <summary>
        /// Gets labels text.
        /// </summary>
        /// <param name="currentPoint">Gets current point</param>
        /// <returns>Return the data label text.</returns>
        internal virtual List<string> GetLabelText(Chart3DPoint currentPoint)
        {
            // Point text wins; otherwise the Y value is shown in invariant format, e.g. 12.5
            // becomes "12.5".
            return new List<string>() { !string.IsNullOrEmpty(currentPoint.Text) ? currentPoint.Text : currentPoint.YValue.ToString(CultureInfo.InvariantCulture) };
        }

        /// <summary>
        /// Finds clip rect.
        /// </summary>
        internal void FindClipRect()
        {
            // ClipRect is reset each time; without both axis renderers it stays a default Rect.
            Rect? clipRect = ClipRect = new Rect();
            if (XAxisRenderer is not null && YAxisRenderer is not null)
            {
                // With inverted axes (bars), the Y axis spans horizontally and the X axis
                // vertically, so their rect roles are swapped.
                if (Chart3D is not null && Chart3D.RequireInvertedAxis)
                {
                    clipRect.X = YAxisRenderer.Rect.X;
                    clipRect.Y = XAxisRenderer.Rect.Y;
                    clipRect.Width = YAxisRenderer.Rect.Width;
                    clipRect.Height = XAxisRenderer.Rect.Height;
                }
                else
                {
                    clipRect.X = XAxisRenderer.Rect.X;
                    clipRect.Y = YAxisRenderer.Rect.Y;
                    clipRect.Width = XAxisRenderer.Rect.Width;
                    clipRect.Height = YAxisRenderer.Rect.Height;
                }
            }
        }

        /// <summary>
        /// Gets clip path id.
        /// </summary> 
        /// <returns>Return the clip path id value.</returns>
        internal virtual string ClipPathId()
        {
            // Ids combine the chart ID with the series index so every series gets its own clip
            // path; ClipRectId appends "_Rect" and is the id recorded for the animation.
            return Chart3D?.ID + "_Chart3DSeriesClipRect_" + Index.ToString();
        }

        /// <summary>
        /// Gets clip rect id.
        /// </summary>
        /// <returns>Return the clip path value.</returns>
        internal virtual string ClipRectId()
        {
            return ClipPathId() + "_Rect";
        }

        /// <summary>
        /// Create the clip path element.
        /// </summary>
        /// <param name="builder">render tree</param>
        internal void CreateClipPathElement(RenderTreeBuilder builder)
        {
            if (builder is null)
            {
                return;
            }
            // The clip path covers the whole available size and starts hidden when an entry
            // animation will run, so the animation reveals the series; the series descriptor
            // string travels with it.
            SvgRenderer?.Render3DClipPath(builder, ClipPathId(), new Rect
            {
                X = 0,
                Y = 0,
                Width = Chart3D?.AvailableSize.Width ?? 0,
                Height = Chart3D?.AvailableSize.Height ?? 0
            }, Should3DAnimate() ? "hidden" : "visible", Get3DDatapoints());
        }

        /// <summary>
        /// Animates the series segments based on the rect positions.
        /// </summary>
        /// <param name="index">The integer value of the index.</param>
        /// <param name="point">The point.</param>
        /// <param name="animationInfo">The animation information.</param>
        /// <param name="animationInfoIndex">The animation information index.</param>
        private void AnimateRect(int index, Chart3DPoint point, List<Chart3DInitialAnimationInfo> animationInfo, int animationInfoIndex)
        {
            // Negative values grow from the opposite side, so the start corner flips with the sign
            // of Y.
            bool isOppositeCrossAxis = point.YValue < 0;
            double x = 0, y = 0;
            double height = Chart3D?.AvailableSize.Height ?? 0;
            double width = Chart3D?.AvailableSize.Width ?? 0;
            x += ClipRect?.X ?? 0;
            y += ClipRect?.Y ?? 0;
            double newX, newY;
            if (Chart3D is not null && !Chart3D.RequireInvertedAxis)
            {
                // Without inverted axes a positive value on a non-inverse axis starts at y +
                // height (the bottom), and a negative value starts at y; an inverse Y axis flips
                // that choice. Width and height are always the full available size.
                newY = (isOppositeCrossAxis != YAxisRenderer!.Axis?.IsAxisInverse) ? y : y + height;
                newX = isOppositeCrossAxis ? x : x + width;
            }
            else
            {
                // Inverted stacking series always start from the clip origin, whatever the sign.
                if (Series is not null && Series.Type.ToString().Contains("Stacking", StringComparison.OrdinalIgnoreCase))
                {
                    newX = x;
                    newY = y;
                }
                else
                {
                    newY = isOppositeCrossAxis ? y : y + height;
                    newX = (isOppositeCrossAxis != YAxisRenderer!.Axis?.IsAxisInverse) ? x + width : x;
                }
            }

            // The five lists are filled in parallel, so entry k of each list belongs to the k-th
            // visible point.
            animationInfo[animationInfoIndex].PointIndex.Add((double)index);
            animationInfo[animationInfoIndex].PointX.Add(newX);
            animationInfo[animationInfoIndex].PointY.Add(newY);
            animationInfo[animationInfoIndex].PointWidth.Add(width);
            animationInfo[animationInfoIndex].PointHeight.Add(height);
        }

        /// <summary>
        /// Performs a Chart3D bar or column series's animation for the overall series.
        /// </summary>
        /// <param name="animationInfo">The animation information.</param>
        internal void Perform3DInitialAnimation(List<Chart3DInitialAnimationInfo> animationInfo)
        {
            if (AnimationOptions is not null)
            {
                // Only Rect animations record info; other types add nothing for this series.
                if (AnimationOptions.Type == AnimationType.Rect)
                {
                    animationInfo.Add(new Chart3DInitialAnimationInfo
                    {
                        Type = AnimationOptions.Type.ToString(),
                        ClipPathId = ClipRectId(),
                        Duration = Series?.Animation.Duration ?? 2000,
                        Delay = Series?.Animation.Delay ?? 0,
                        IsInvertedAxis = Chart3D?.RequireInvertedAxis ?? false,
                        DataLabelVisible = Series?.DataLabel.Visible ?? false,
                        SeriesIndex = Index,
                    });
                    // The entry just added for this series is the last one, and AnimateRect
                    // appends to it by that index.
                    int animationInfoIndex = animationInfo.Count - 1;
                    int count = 0;
                    // Series.Renderer is this renderer once OnInitialized has run, so these are
                    // this series' own points.
                    List<Chart3DPoint>? visiblePoints = Series?.Renderer.Points;
                    foreach (Chart3DPoint point in Chart3DHelper.GetVisible3DPoints(visiblePoints))
                    {
                        // count is the position among the visible points, not the point's own
                        // Index, so hidden points leave no gaps in the lists.
                        AnimateRect(count, point, animationInfo, animationInfoIndex);
                        count++;
                    }
                }
            }
        }

        /// <summary>
        /// Append chart points to be rendered as SVG for series.
        /// </summary>
        /// <typeparam name="T">Accepts generic type.</typeparam>
        /// <param name="ChartPoint">Accepts as chart points.</param>
        internal void AppendChart3DData<T>(T ChartPoint)
        {
            try
            {
                // Each point is followed by a comma, so the buffer always ends with a trailing
                // comma. Serialize throws before anything is appended, so a point that fails to
                // serialize is left out completely and no exception escapes.
                Chart3DPoints?.Append(JsonSerializer.Serialize(ChartPoint, JsonOptions));
                Chart3DPoints?.Append(',');
            }
            catch (JsonException)
            {
            }
        }

        /// <summary>
        /// Get the data points for 3DChart.
        /// </summary>
        /// <returns>Returns mapped chart points.</returns>
        internal string Get3DDatapoints()
        {
            if (Series == null)
            {
                return string.Empty;
            }
            // Twelve fields are joined with commas in a fixed order; null values such as a missing
            // name or format become empty strings, and Opacity is formatted with the invariant
            // culture.
            var delimiter = ",";
            var values = new object[] {
                Series.Name,
                Series.Type.ToString(),
                Index,
                Series.XAxisName,
                Series.YAxisName,
                Series.ColumnFacet.ToString(),
                Series.TooltipFormat,
                Series.EnableTooltip ? "true" : "false",
                Series.DataLabel.Format,
                Interior,
                Series.Opacity.ToString(CultureInfo.InvariantCulture),
                Series.PointColor,
            };
            return string.Join(delimiter, values);
        }

        /// <summary>
        /// Updates the customization.
        /// </summary>
        /// <param name="property">The property.</param>
        internal virtual void UpdateCustomization(string property)
        {
            // Only visible series are marked for rendering; a Fill change also has the container
            // recompute this renderer's interior color.
            RendererShouldRender = Series?.Visible ?? false;
            if (property == "Fill")
            {
                Chart3D?.Chart3DSeriesRendererContainer?.GetSeriesRendererInterior(this);
            }
        }

        /// <summary>
        /// Determines whether the series primary X axis is category or date-time category.
        /// </summary>
        /// <returns>Returns true if the series primary X axis is category or date-time category.</returns>
        internal bool IsCategoryAxis()
        {
            // True for Category and DateTimeCategory X axes; the X axis renderer must already be
            // bound.
            return XAxisRenderer!.Axis?.ValueType == ValueType.Category || XAxisRenderer!.Axis?.ValueType == ValueType.DateTimeCategory;
        }

        /// <summary>
        /// Recalculates labels and data for all series on the shared category axis.
        /// </summary>
        internal void UpdateCategoryData()
        {
            // The shared label list is cleared once, then every registered renderer is reset and
            // reprocessed in container order, so the labels are rebuilt from all series together.
            XAxisRenderer!.Labels.Clear();
            if (Chart3D?.Chart3DSeriesRendererContainer is not null)
            {
                foreach (Chart3DSeriesRenderer seriesRenderer in Chart3D.Chart3DSeriesRendererContainer.Renderers)
                {
                    seriesRenderer.InitSeriesRendererFields();
                    seriesRenderer.ProcessData();
                }
            }
        }

        /// <summary>
        /// Get the accessibility text.
        /// </summary>
        /// <param name="point">Specifies the point.</param>
        /// <returns>Returns the accessibility text.</returns>
        internal virtual string CalculateAccessibilityText(Chart3DPoint point)
        {
            return XAxisRenderer!.GetFormatText(point.X)?.ToString() + ": " + YAxisRenderer!.GetFormatText(point.Y)?.ToString() + ", " + (!double.IsNaN(point.Percentage) ? point.Percentage.ToString() + ", " : "") + Series?.Name;
        }

        /// <summary>
        /// Reloads the series data and updates the axes, layout or series rendering as needed.
        /// </summary>
        /// <param name="isRemoteData">Specifies whether the data was already fetched remotely.</param>
        /// <returns>A task that completes when the series has been updated.</returns>
        internal async Task UpdateSeriesData(bool isRemoteData = false)
        {
            // Skips the reload when the caller already fetched remote data; ConfigureAwait(false)
            // means the rest of the method may run off the renderer's dispatcher.
            if (Series is not null && !isRemoteData)
            {
                UpdateCurrentViewData(await Series.UpdateSeriesData().ConfigureAwait(false));
            }

            if (XAxisRenderer is null || YAxisRenderer is null)
            {
                // Unbound axes are initialized first, because IsCategoryAxis and the range checks
                // below dereference XAxisRenderer.
                Chart3D?.InitiChart3DAxis();
            }

            // Category axes rebuild every series, since the labels are shared, and stacking values
            // are refreshed; other axes reprocess only this series after clearing its labels.
            if (IsCategoryAxis())
            {
                UpdateCategoryData();
                Chart3D?.Chart3DSeriesRendererContainer?.UpdateStackingValues();
            }
            else
            {
                XAxisRenderer?.Labels.Clear();
                InitSeriesRendererFields();
                ProcessData();
            }

            // The stacked totals are recalculated after the points are rebuilt, so that stacking
            // sees the new values.
            if (Series is not null && Series.Type.ToString().Contains("Stacking", StringComparison.InvariantCulture))
            {
                Chart3D?.Chart3DSeriesRendererContainer?.CalculateStackedValue(Series.Type.ToString().Contains("100", StringComparison.InvariantCulture));
            }

            // When both axes have fixed ranges, the axes cannot change, so only a re-render is
            // needed.
            if (XAxisRenderer is not null && XAxisRenderer.IsFixedRange() && YAxisRenderer is not null && YAxisRenderer.IsFixedRange())
            {
                ValidateUpdateDirection();
            }
            else if (YAxisRenderer is not null && !YAxisRenderer.IsFixedRange() && YAxisRenderer.NeedAxisLayoutChange(YMin, YMax))
            {
                Chart3D?.OnChart3DLayoutChange(true);
            }
            else
            {
                bool isRangeChanged = false;
                bool isLegendChanged = IsLegendChanged();
                // DateTime category X axes needing a new layout for XMin/XMax also trigger a full
                // layout.
                if (XAxisRenderer is Chart3DDateTimeCategoryAxisRenderer && !XAxisRenderer.IsFixedRange() && XAxisRenderer.NeedAxisLayoutChange(XMin, XMax))
                {
                    Chart3D?.OnChart3DLayoutChange(true);
                }
                else if ((XAxisRenderer is not null && !XAxisRenderer.IsFixedRange() && XMin < XAxisRenderer.ActualRange.Start) || XMax > XAxisRenderer?.ActualRange.End)
                {
                    XAxisRenderer!.ChangeAxisRange(true);
                    ValidateUpdateDirection();
                    isRangeChanged = true;
                }

                // The same check runs for Y, e.g. YMax 120 past an End of 100 widens the Y range.
                if ((YAxisRenderer is not null && !YAxisRenderer.IsFixedRange() && YMin < YAxisRenderer.ActualRange.Start) || YMax > YAxisRenderer?.ActualRange.End)
                {
                    YAxisRenderer!.ChangeAxisRange(true);
                    ValidateUpdateDirection();
                    isRangeChanged = true;
                }

                // A legend change always forces a layout, even after a range change; with no range
                // change and no legend change, only a redraw happens.
                if (!isRangeChanged || isLegendChanged)
                {
                    if (isLegendChanged)
                    {
                        Chart3D?.ProcessOnChart3DLayoutChange();
                    }
                    else
                    {
                        ValidateUpdateDirection();
                    }
                }
            }
        }

        /// <summary>
        /// Checks whether the legend's series visibility or order has changed.
        /// </summary>
        /// <returns>Returns true if the any changes is found in the legend.</returns>
        private bool IsLegendChanged()
        {
            // Visible series names are compared by position with the legend item texts; any
            // mismatch, such as a renamed or reordered series, counts as a change. No legend items
            // means no change.
            for (int i = 0; i < this.Chart3D?.Chart3DVisibleSeriesRenderers.Count; i++)
            {
                if (this.Chart3D.Chart3DLegendRenderer?.LegendOptions.Count > 0)
                {
                    if (this.Chart3D.Chart3DVisibleSeriesRenderers[i].Series?.Name != this.Chart3D.Chart3DLegendRenderer?.LegendOptions[i].TextOption.Text)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Updates the direction of the series render based on changes made in the chart.
        /// </summary>
        internal virtual void UpdateDirection()
        {
            RendererShouldRender = true;
            // StateHasChanged is posted through InvokeAsync because UpdateSeriesData may reach
            // here off the renderer's dispatcher after ConfigureAwait(false).
            InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Updates the direction of the series render with checking for updations.
        /// </summary>
        private void ValidateUpdateDirection()
        {
            // When labels are visible on a category axis, a full series-collection re-render is
            // forced instead of a single redraw.
            if (Series is not null && Series.DataLabel.Visible && IsCategoryAxis())
            {
                Series.UpdateSeriesCollection();
            }
            else
            {
                try
                {
                    UpdateDirection();
                }
                catch
                {
                    // Exceptions from the redraw are ignored when the series is flagged
                    // UpdateDataSource and rethrown otherwise.
                    if (Series is not null && !Series.UpdateDataSource)
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Return series values.
        /// </summary>
        /// <returns>Returns List of string values.</returns>
        internal virtual List<string> GetExcelExportColumns()
        {
            // The base export has only X and Y columns; derived renderers may add more.
            return new List<string>() { "X", "Y" };
        }

        /// <summary>
        /// Updates newly added empty point.
        /// </summary>
        internal void UpdateEmptyPoint()
        {
            // Hidden series skip the rebuild, and the same flag decides whether they are rendered.
            RendererShouldRender = Series?.Visible ?? false;
            if (RendererShouldRender)
            {
                InitSeriesRendererFields();
                ProcessData();
                if (Series is not null)
                {
                    if (Series.Type.ToString().Contains("Stacking", StringComparison.InvariantCulture))
                    {
                        // Stacked totals are recalculated for stacking types so that the new
                        // empty-point value is included.
                        Chart3D?.Chart3DSeriesRendererContainer?.CalculateStackedValue(Series.Type.ToString().Contains("100", StringComparison.InvariantCulture));
                    }
                }
                Series?.UpdateSeriesCollection();
            }
        }
        
        /// <summary>
        /// Determines whether the Chart3D owner allows series animation.
        /// </summary>
        /// <returns>Returns true when animation can run for the Chart3D rendering.</returns>
        protected virtual bool Should3DAnimate()
        {
            // Animation never runs in static SSR. Otherwise it needs either the series' own flag
            // under the Default global mode or the global Enable mode, and the chart must allow
            // series animation; the global Disable mode turns it off.
            return !IsStaticSSR() &&
                (((Series is not null && Series.Animation.Enable && SyncfusionService is not null && SyncfusionService.options.Animation == GlobalAnimationMode.Default) ||
                (SyncfusionService is not null && SyncfusionService.options.Animation == GlobalAnimationMode.Enable))
                    && Chart3D is not null && Chart3D.ShouldAnimateChart3DSeries);
        }

        /// <summary>
        /// Sets the default state of the Chart3D series renderer.
        /// </summary>
        internal override void SetChart3DDefaultRendererValues()
        {
            // Order matters: the container resets its defaults, the series is drawn for the
            // initial rect, and then view rendering starts.
            Container?.Set3DDefaultRendererContainerValues();
            HandleChartSizeChange(Chart3D?.InitialRect!);
            Chart3D?.InitializeChart3DViewRendering();
        }

        /// <summary>
        /// Called after the component has finished rendering.
        /// </summary>
        /// <param name="firstRender">Indicates whether this is the first render.</param>
        /// <returns>Returns after the renderer rendered.</returns>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // Every render reopens the data refresh that RefreshSeries closes while it reloads.
            IsSeriesRender = true;
            if (!firstRender)
            {
                // After later renders, a legend click makes the series container refresh its data
                // label templates; the flag is not reset here.
                if (Series?.Container is not null && IsLegendClicked)
                {
                    Series.Container.UpdateChart3DDatalabelTemplate();
                }
            }
        }
    }
}
