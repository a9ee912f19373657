// Stand-in: the settings tags of Syncfusion.Blazor.Charts (replace the vendor's chart child
// components): events, area, margin, title styles, axes with their styles, legend, tooltip, zoom,
// series with marker, border and animation. Each tag hands its values to its owner (chart, axis,
// series or marker) and asks it to redraw only when a value really changed.
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.Charts
{
    /// <summary>A settings tag: registers with its owner and redraws it when one of its values changed.</summary>
    public abstract class ChartSettingsBase : ComponentBase, IDisposable
    {
        private static readonly ConditionalWeakTable<Type, PropertyInfo[]> ParameterCache = new ConditionalWeakTable<Type, PropertyInfo[]>();
        private string lastSignature;

        [CascadingParameter]
        internal SfChart Chart { get; set; }

        internal abstract void Register();

        internal virtual void Unregister()
        {
        }

        protected override void OnParametersSet()
        {
            Register();
            string signature = Signature(this);
            if (signature != lastSignature)
            {
                lastSignature = signature;
                Chart?.Refresh();
            }
        }

        public void Dispose()
        {
            Unregister();
            Chart?.Refresh();
        }

        /// <summary>The parameter values (references for objects, items for lists) as one string.</summary>
        internal static string Signature(object settings)
        {
            PropertyInfo[] properties = ParameterCache.GetValue(settings.GetType(), type => type
                .GetProperties(BindingFlags.Instance | BindingFlags.Public)
                .Where(property => property.GetCustomAttribute<ParameterAttribute>() != null && !typeof(Delegate).IsAssignableFrom(property.PropertyType) && !property.PropertyType.Name.StartsWith("EventCallback", StringComparison.Ordinal))
                .ToArray());
            var text = new System.Text.StringBuilder();
            foreach (PropertyInfo property in properties)
            {
                object value = property.GetValue(settings);
                text.Append(property.Name).Append('=');
                switch (value)
                {
                    case null:
                        break;
                    case string or System.ValueType:
                        text.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
                        break;
                    case IList list when list.Count < 64 && property.Name != "DataSource":
                        foreach (object item in list)
                        {
                            text.Append(item).Append(',');
                        }
                        break;
                    // A data source counts by its items, so a new list of the same points (a
                    // parent that builds its list on each render) does not redraw the chart again.
                    case IEnumerable items when property.Name == "DataSource":
                        foreach (object item in items)
                        {
                            text.Append('#').Append(item == null ? 0 : RuntimeHelpers.GetHashCode(item)).Append(',');
                        }
                        break;
                    default:
                        text.Append('#').Append(RuntimeHelpers.GetHashCode(value));
                        break;
                }
                text.Append(';');
            }
            return text.ToString();
        }
    }

    /// <summary>The chart's events. The handlers are plain actions.</summary>
    public partial class ChartEvents : ChartSettingsBase
    {
        [Parameter]
        public Action<LoadedEventArgs> Loaded { get; set; }

        [Parameter]
        public Action<AxisLabelRenderEventArgs> OnAxisLabelRender { get; set; }

        [Parameter]
        public Action<ZoomingEventArgs> OnZoomEnd { get; set; }

        [Parameter]
        public Action<ExportEventArgs> OnExportComplete { get; set; }

        internal override void Register()
        {
            if (Chart != null)
            {
                Chart.Events = this;
            }
        }
    }

    /// <summary>Holds the plot area's border tag.</summary>
    public partial class ChartArea : ComponentBase
    {
        [Parameter]
        public string Background { get; set; }

        [Parameter]
        public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddContent(0, ChildContent);
        }
    }

    public partial class ChartAreaBorder : ChartSettingsBase
    {
        [Parameter]
        public double Width { get; set; } = 1;

        [Parameter]
        public string Color { get; set; }

        internal override void Register()
        {
            if (Chart != null)
            {
                Chart.AreaBorder = this;
            }
        }
    }

    public partial class ChartMargin : ChartSettingsBase
    {
        [Parameter]
        public double Left { get; set; } = 10;

        [Parameter]
        public double Right { get; set; } = 10;

        [Parameter]
        public double Top { get; set; } = 10;

        [Parameter]
        public double Bottom { get; set; } = 10;

        internal override void Register()
        {
            if (Chart != null)
            {
                Chart.Margin = this;
            }
        }
    }

    /// <summary>Font settings shared by the title, subtitle and axis text tags.</summary>
    public abstract class ChartFontSettings : ChartSettingsBase
    {
        [Parameter]
        public string Color { get; set; }

        [Parameter]
        public string FontFamily { get; set; }

        [Parameter]
        public string FontWeight { get; set; }

        [Parameter]
        public string FontStyle { get; set; }

        [Parameter]
        public string Size { get; set; }

        [Parameter]
        public TextOverflow TextOverflow { get; set; } = TextOverflow.Wrap;
    }

    public partial class ChartTitleStyle : ChartFontSettings
    {
        internal override void Register()
        {
            if (Chart != null)
            {
                Chart.TitleStyle = this;
            }
        }
    }

    public partial class ChartSubTitleStyle : ChartFontSettings
    {
        internal override void Register()
        {
            if (Chart != null)
            {
                Chart.SubTitleStyle = this;
            }
        }
    }

    /// <summary>An axis of the chart; its style tags are its child content.</summary>
    public abstract class ChartAxis : ChartSettingsBase
    {
        [Parameter]
        public string Name { get; set; }

        [Parameter]
        public string Title { get; set; }

        [Parameter]
        public ValueType ValueType { get; set; } = ValueType.Double;

        [Parameter]
        public object Minimum { get; set; }

        [Parameter]
        public object Maximum { get; set; }

        [Parameter]
        public double Interval { get; set; } = double.NaN;

        [Parameter]
        public string LabelFormat { get; set; }

        [Parameter]
        public bool Visible { get; set; } = true;

        [Parameter]
        public double ZoomFactor { get; set; } = 1;

        [Parameter]
        public double ZoomPosition { get; set; }

        [Parameter]
        public EdgeLabelPlacement EdgeLabelPlacement { get; set; }

        [Parameter]
        public bool EnableAutoIntervalOnZooming { get; set; } = true;

        [Parameter]
        public bool OpposedPosition { get; set; }

        [Parameter]
        public RenderFragment ChildContent { get; set; }

        internal ChartAxisLabelStyle LabelStyle { get; set; }

        internal ChartAxisLineStyle LineStyle { get; set; }

        internal ChartAxisMajorGridLines MajorGridLines { get; set; }

        internal ChartAxisMinorGridLines MinorGridLines { get; set; }

        internal ChartAxisTitleStyle TitleStyle { get; set; }

        internal abstract bool IsX { get; }

        /// <summary>The zoom in use: the parameters, or what the user zoomed to since they last changed.</summary>
        internal double CurrentZoomFactor { get; set; } = 1;

        internal double CurrentZoomPosition { get; set; }

        private double lastZoomFactor = double.NaN;
        private double lastZoomPosition = double.NaN;

        internal override void Register()
        {
            if (lastZoomFactor != ZoomFactor || lastZoomPosition != ZoomPosition)
            {
                lastZoomFactor = ZoomFactor;
                lastZoomPosition = ZoomPosition;
                CurrentZoomFactor = Math.Clamp(double.IsNaN(ZoomFactor) ? 1 : ZoomFactor, 0.0001, 1);
                CurrentZoomPosition = Math.Clamp(double.IsNaN(ZoomPosition) ? 0 : ZoomPosition, 0, 1);
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<CascadingValue<ChartAxis>>(0);
            builder.AddComponentParameter(1, "Value", this);
            builder.AddComponentParameter(2, "IsFixed", true);
            builder.AddComponentParameter(3, "ChildContent", ChildContent);
            builder.CloseComponent();
        }
    }

    public partial class ChartPrimaryXAxis : ChartAxis
    {
        internal override bool IsX => true;

        internal override void Register()
        {
            base.Register();
            if (Chart != null)
            {
                Chart.XAxis = this;
            }
        }
    }

    public partial class ChartPrimaryYAxis : ChartAxis
    {
        internal override bool IsX => false;

        internal override void Register()
        {
            base.Register();
            if (Chart != null)
            {
                Chart.YAxis = this;
            }
        }
    }

    /// <summary>A style tag inside an axis.</summary>
    public abstract class ChartAxisPart : ChartSettingsBase
    {
        [CascadingParameter]
        internal ChartAxis Axis { get; set; }
    }

    public partial class ChartAxisLabelStyle : ChartAxisPart
    {
        [Parameter]
        public string Color { get; set; }

        [Parameter]
        public string FontFamily { get; set; }

        [Parameter]
        public string FontWeight { get; set; }

        [Parameter]
        public string Size { get; set; }

        internal override void Register()
        {
            if (Axis != null)
            {
                Axis.LabelStyle = this;
            }
        }
    }

    public partial class ChartAxisTitleStyle : ChartAxisPart
    {
        [Parameter]
        public string Color { get; set; }

        [Parameter]
        public string FontFamily { get; set; }

        [Parameter]
        public string FontWeight { get; set; }

        [Parameter]
        public string Size { get; set; }

        internal override void Register()
        {
            if (Axis != null)
            {
                Axis.TitleStyle = this;
            }
        }
    }

    public partial class ChartAxisLineStyle : ChartAxisPart
    {
        [Parameter]
        public string Color { get; set; }

        [Parameter]
        public double Width { get; set; } = 1;

        [Parameter]
        public string DashArray { get; set; }

        internal override void Register()
        {
            if (Axis != null)
            {
                Axis.LineStyle = this;
            }
        }
    }

    public partial class ChartAxisMajorGridLines : ChartAxisPart
    {
        [Parameter]
        public string Color { get; set; }

        [Parameter]
        public string DashArray { get; set; }

        [Parameter]
        public double Width { get; set; } = 1;

        internal override void Register()
        {
            if (Axis != null)
            {
                Axis.MajorGridLines = this;
            }
        }
    }

    public partial class ChartLegendSettings : ChartSettingsBase
    {
        [Parameter]
        public bool Visible { get; set; } = true;

        internal override void Register()
        {
            if (Chart != null)
            {
                Chart.Legend = this;
            }
        }
    }

    public partial class ChartTooltipSettings : ChartSettingsBase
    {
        [Parameter]
        public bool Enable { get; set; }

        [Parameter]
        public bool EnableHighlight { get; set; }

        [Parameter]
        public bool ShowNearestTooltip { get; set; }

        [Parameter]
        public string Format { get; set; }

        [Parameter]
        public string Header { get; set; }

        internal override void Register()
        {
            if (Chart != null)
            {
                Chart.Tooltip = this;
            }
        }
    }

    public partial class ChartZoomSettings : ChartSettingsBase
    {
        [Parameter]
        public bool EnableMouseWheelZooming { get; set; }

        [Parameter]
        public bool EnablePan { get; set; }

        [Parameter]
        public bool EnablePinchZooming { get; set; }

        [Parameter]
        public bool EnableSelectionZooming { get; set; }

        [Parameter]
        public ZoomMode Mode { get; set; } = ZoomMode.XY;

        [Parameter]
        public ToolbarMode ToolbarDisplayMode { get; set; } = ToolbarMode.Hide;

        [Parameter]
        public List<ToolbarItems> ToolbarItems { get; set; }

        internal override void Register()
        {
            if (Chart != null)
            {
                Chart.Zoom = this;
            }
        }
    }

    /// <summary>Holds the series tags.</summary>
    public partial class ChartSeriesCollection : ComponentBase
    {
        [Parameter]
        public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddContent(0, ChildContent);
        }
    }

    /// <summary>One data series; DataSource items give X (XName), Y (YName) or High/Low values.</summary>
    public partial class ChartSeries : ChartSettingsBase
    {
        [Parameter]
        public object DataSource { get; set; }

        [Parameter]
        public string XName { get; set; }

        [Parameter]
        public string YName { get; set; }

        [Parameter]
        public string High { get; set; }

        [Parameter]
        public string Low { get; set; }

        [Parameter]
        public string Name { get; set; }

        [Parameter]
        public ChartSeriesType Type { get; set; } = ChartSeriesType.Line;

        [Parameter]
        public string Fill { get; set; }

        [Parameter]
        public double Width { get; set; } = 1;

        [Parameter]
        public double Opacity { get; set; } = 1;

        [Parameter]
        public double ColumnWidth { get; set; } = 0.7;

        [Parameter]
        public bool EnableTooltip { get; set; } = true;

        [Parameter]
        public bool Visible { get; set; } = true;

        [Parameter]
        public string PointColorMapping { get; set; }

        [Parameter]
        public RenderFragment ChildContent { get; set; }

        internal ChartMarker Marker { get; set; }

        internal ChartSeriesBorder Border { get; set; }

        internal ChartSeriesAnimation Animation { get; set; }

        internal override void Register()
        {
            if (Chart != null && !Chart.Series.Contains(this))
            {
                Chart.Series.Add(this);
            }
        }

        internal override void Unregister()
        {
            Chart?.Series.Remove(this);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<CascadingValue<ChartSeries>>(0);
            builder.AddComponentParameter(1, "Value", this);
            builder.AddComponentParameter(2, "IsFixed", true);
            builder.AddComponentParameter(3, "ChildContent", ChildContent);
            builder.CloseComponent();
        }
    }

    /// <summary>A tag inside a series.</summary>
    public abstract class ChartSeriesPart : ChartSettingsBase
    {
        [CascadingParameter]
        internal ChartSeries Series { get; set; }
    }

    public partial class ChartSeriesAnimation : ChartSeriesPart
    {
        [Parameter]
        public bool Enable { get; set; } = true;

        internal override void Register()
        {
            if (Series != null)
            {
                Series.Animation = this;
            }
        }
    }

    public partial class ChartSeriesBorder : ChartSeriesPart
    {
        [Parameter]
        public string Color { get; set; }

        [Parameter]
        public double Width { get; set; }

        internal override void Register()
        {
            if (Series != null)
            {
                Series.Border = this;
            }
        }
    }

    public partial class ChartMarker : ChartSeriesPart
    {
        [Parameter]
        public bool Visible { get; set; }

        [Parameter]
        public double Width { get; set; } = 5;

        [Parameter]
        public double Height { get; set; } = 5;

        [Parameter]
        public ChartShape Shape { get; set; } = ChartShape.Circle;

        [Parameter]
        public string Fill { get; set; }

        [Parameter]
        public bool IsFilled { get; set; }

        [Parameter]
        public RenderFragment ChildContent { get; set; }

        internal ChartMarkerBorder Border { get; set; }

        internal ChartDataLabel DataLabel { get; set; }

        internal override void Register()
        {
            if (Series != null)
            {
                Series.Marker = this;
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<CascadingValue<ChartMarker>>(0);
            builder.AddComponentParameter(1, "Value", this);
            builder.AddComponentParameter(2, "IsFixed", true);
            builder.AddComponentParameter(3, "ChildContent", ChildContent);
            builder.CloseComponent();
        }
    }

    public partial class ChartMarkerBorder : ChartSettingsBase
    {
        [CascadingParameter]
        internal ChartMarker Marker { get; set; }

        [Parameter]
        public string Color { get; set; }

        [Parameter]
        public double Width { get; set; } = 1;

        internal override void Register()
        {
            if (Marker != null)
            {
                Marker.Border = this;
            }
        }
    }
}
