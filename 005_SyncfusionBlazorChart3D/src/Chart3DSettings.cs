/*
 * The chart's configuration components and their defaults: the sub-component and data-bound bases,
 * the axis with its grid, tick, label and title settings, rows and columns, the series' data label,
 * empty point and animation settings, legend, tooltip, title styles, margin and border, and the
 * selected data index. Each one registers with the component that cascades to it (the chart, an
 * axis, a series, a data label or a legend) when it is initialized.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.Chart3D.Internal;
using Syncfusion.Blazor.Internal;

namespace Syncfusion.Blazor.Chart3D
{
    /// <summary>A child of the chart or of a series that counts itself in and out with its tracker while it sets its parameters.</summary>
    public class Chart3DSubComponent : SfBaseComponent
    {
        /// <summary>
        /// Set when OnInitialized has pushed to the tracker, so OnParametersSet pops exactly once
        /// for that push.
        /// </summary>
        private bool pushed;

        [CascadingParameter]
        internal IChart3DSubcomponentTracker Tracker { get; set; }

        [Parameter]
        public RenderFragment ChildContent { get; set; }

        /// <summary>
        /// Blazor calls OnInitialized before the first OnParametersSet, so the push here and the
        /// pop there bracket this component's first parameter pass. When no tracker is cascaded,
        /// nothing is pushed.
        /// </summary>
        protected override void OnInitialized()
        {
            base.OnInitialized();
            if (Tracker != null)
            {
                pushed = true;
                Tracker.PushSubcomponent();
            }
        }

        /// <summary>
        /// Pops only on the first pass after the push. Later parameter updates find pushed false
        /// and leave the tracker alone, and if the tracker has become null by then the flag is
        /// still cleared.
        /// </summary>
        protected override void OnParametersSet()
        {
            base.OnParametersSet();
            if (pushed)
            {
                pushed = false;
                Tracker?.PopSubcomponent();
            }
        }

        /// <summary>
        /// Renders no markup of its own, only its child content.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddContent(0, ChildContent);
        }
    }

    /// <summary>Base of the series: a data-bound component that cascades itself to its settings children.</summary>
    public class Chart3DDataBoundComponent : SfDataBoundComponent, IChart3DSubcomponentTracker
    {
        [Parameter]
        public RenderFragment ChildContent { get; set; }

        /// <summary>
        /// The series base implements the tracker with empty bodies, so children that push and pop
        /// against a series change nothing here.
        /// </summary>
        void IChart3DSubcomponentTracker.PushSubcomponent()
        {
        }

        void IChart3DSubcomponentTracker.PopSubcomponent()
        {
        }

        /// <summary>
        /// Cascades this instance under its runtime type, using CascadingValue&lt;T&gt; built with
        /// MakeGenericType. A child whose cascading parameter has the derived type, such as
        /// Chart3DSeries, or an implemented interface, such as IChart3DSubcomponentTracker,
        /// therefore receives it. IsFixed tells Blazor the value never changes, so children are not
        /// re-rendered through it.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent(0, typeof(CascadingValue<>).MakeGenericType(GetType()));
            builder.AddComponentParameter(1, "Value", this);
            builder.AddComponentParameter(2, "IsFixed", true);
            builder.AddComponentParameter(3, "ChildContent", ChildContent);
            builder.CloseComponent();
        }
    }

    /// <summary>Base of the settings components: plain components with the chart and their parents cascaded in.</summary>
    public abstract class Chart3DSettingsBase : ComponentBase, IDisposable
    {
        /// <summary>
        /// Cascaded by the chart, and null when a settings component is used outside one. The
        /// members in this file check for null before using it.
        /// </summary>
        [CascadingParameter]
        internal SfChart3D ChartInstance { get; set; }

        [Parameter]
        public RenderFragment ChildContent { get; set; }

        /// <summary>
        /// Overridden to true by settings that have their own settings children, namely the axis,
        /// data label, legend, tooltip and title styles. Those children then receive the instance
        /// as a cascading value.
        /// </summary>
        protected virtual bool CascadeSelf => false;

        /// <summary>
        /// With CascadeSelf set, the content is wrapped the same way Chart3DDataBoundComponent does
        /// it. Otherwise the component is transparent, and its children see only the values
        /// cascaded from above.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (CascadeSelf)
            {
                builder.OpenComponent(0, typeof(CascadingValue<>).MakeGenericType(GetType()));
                builder.AddComponentParameter(1, "Value", this);
                builder.AddComponentParameter(2, "IsFixed", true);
                builder.AddComponentParameter(3, "ChildContent", ChildContent);
                builder.CloseComponent();
            }
            else
            {
                builder.AddContent(4, ChildContent);
            }
        }

        /// <summary>
        /// Runs on every parameter set, but asks the chart to redo its layout only while
        /// IsChart3DFirstRender is true. At any other time, a parameter change here triggers
        /// nothing from this base.
        /// </summary>
        protected override void OnParametersSet()
        {
            if (ChartInstance != null && ChartInstance.IsChart3DFirstRender)
            {
                ChartInstance.ProcessOnChart3DLayoutChange();
            }
        }

        /// <summary>
        /// Hook for subclasses to unregister from the chart; axes, rows and columns override it.
        /// </summary>
        internal virtual void ComponentDispose()
        {
        }

        /// <summary>
        /// Blazor calls Dispose when the component leaves the render tree, so a subclass's
        /// unregistering in ComponentDispose runs at that point.
        /// </summary>
        public void Dispose()
        {
            ComponentDispose();
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>Font settings shared by the text styles; unset values come from the chart's theme.</summary>
    public abstract class Chart3DFontSettings : Chart3DSettingsBase
    {
        /// <summary>
        /// Unset (null or empty) font strings fall back to the virtual defaults below only when
        /// options are built, so the theme passed at that moment decides them.
        /// </summary>
        [Parameter]
        public string Color { get; set; }

        [Parameter]
        public string FontFamily { get; set; }

        /// <summary>
        /// FontStyle is the only font string with a real default, "Normal", so it never takes a
        /// value from the theme.
        /// </summary>
        [Parameter]
        public string FontStyle { get; set; } = "Normal";

        [Parameter]
        public string FontWeight { get; set; }

        [Parameter]
        public string Size { get; set; }

        [Parameter]
        public double Opacity { get; set; } = 1;

        [Parameter]
        public Alignment TextAlignment { get; set; } = Alignment.Center;

        [Parameter]
        public TextOverflow TextOverflow { get; set; } = TextOverflow.Wrap;

        /// <summary>
        /// These defaults belong to the axis label style, and subclasses override the ones that
        /// differ. With no theme, the fallbacks are weight "400", family "Segoe UI" and an empty
        /// color.
        /// </summary>
        internal virtual string DefaultSize => "12px";

        internal virtual string DefaultWeight(Chart3DThemeStyle theme) => theme?.AxisLabelFontWeight ?? "400";

        internal virtual string DefaultFamily(Chart3DThemeStyle theme) => theme?.AxisLabelFontFamily ?? "Segoe UI";

        internal virtual string DefaultColor(Chart3DThemeStyle theme) => theme?.AxisLabel ?? string.Empty;

        /// <summary>
        /// An explicit value always wins over the theme; for example, FontFamily "Arial" gives
        /// "Arial" whatever theme is passed.
        /// </summary>
        internal string GetFontFamily(Chart3DThemeStyle theme = null) => !string.IsNullOrEmpty(FontFamily) ? FontFamily : DefaultFamily(theme);

        internal string GetFontWeight(Chart3DThemeStyle theme = null) => !string.IsNullOrEmpty(FontWeight) ? FontWeight : DefaultWeight(theme);

        /// <summary>
        /// Size ignores the theme. When unset it is DefaultSize: "12px" here, "14px" for axis
        /// titles, "15px" for the chart title and "11px" for the subtitle.
        /// </summary>
        internal string GetFontSize(Chart3DThemeStyle theme = null) => !string.IsNullOrEmpty(Size) ? Size : DefaultSize;

        /// <summary>
        /// Builds a fresh options object on each call, combining the set parameters with the
        /// defaults. Opacity, alignment and overflow are copied as they are, since they always hold
        /// values.
        /// </summary>
        internal ChartFontOptions GetChartFontOptions(Chart3DThemeStyle theme = null)
        {
            return new ChartFontOptions
            {
                Color = !string.IsNullOrEmpty(Color) ? Color : DefaultColor(theme),
                FontFamily = GetFontFamily(theme),
                FontStyle = FontStyle ?? "Normal",
                FontWeight = GetFontWeight(theme),
                Size = GetFontSize(theme),
                Opacity = Opacity,
                TextAlignment = TextAlignment,
                TextOverflow = TextOverflow,
            };
        }

        /// <summary>
        /// Returns the same result as GetChartFontOptions under a second name.
        /// </summary>
        internal ChartFontOptions GetFontOptions(Chart3DThemeStyle theme = null) => GetChartFontOptions(theme);

        /// <summary>
        /// Goes through GetChartFontOptions, so the event font carries the resolved values rather
        /// than the raw parameters. Editing the result does not change this component.
        /// </summary>
        internal Chart3DEventFont GetChartDefaultFont(Chart3DThemeStyle theme = null)
        {
            ChartFontOptions font = GetChartFontOptions(theme);
            return new Chart3DEventFont { Color = font.Color, FontFamily = font.FontFamily, FontStyle = font.FontStyle, FontWeight = font.FontWeight, Size = font.Size, Opacity = font.Opacity, TextAlignment = font.TextAlignment, TextOverflow = font.TextOverflow };
        }

        /// <summary>
        /// Builds "weight_style_family", using the given weight and family wherever the component's
        /// own values are unset. For example, with nothing set, GetFontKey("600", "Segoe UI") gives
        /// "600_Normal_Segoe UI".
        /// </summary>
        internal string GetFontKey(string weight, string family)
        {
            return (string.IsNullOrEmpty(FontWeight) ? weight : FontWeight) + "_" + (FontStyle ?? "Normal") + "_" + (string.IsNullOrEmpty(FontFamily) ? family : FontFamily);
        }

        /// <summary>
        /// Builds the same kind of key from the theme-less defaults. An axis label style with
        /// nothing set gives "400_Normal_Segoe UI", and a legend title style gives
        /// "600_Normal_Segoe UI".
        /// </summary>
        internal string GetFontKey() => GetFontWeight() + "_" + (FontStyle ?? "Normal") + "_" + GetFontFamily();
    }

    /// <summary>
    /// Each side defaults to NaN rather than 0, so a side never set can be told apart from one set
    /// to 0. The data label and legend margins replace these NaNs with numbers when they are
    /// created.
    /// </summary>
    public class Chart3DDefaultMargin : Chart3DSettingsBase
    {
        [Parameter]
        public double Left { get; set; } = double.NaN;

        [Parameter]
        public double Right { get; set; } = double.NaN;

        [Parameter]
        public double Top { get; set; } = double.NaN;

        [Parameter]
        public double Bottom { get; set; } = double.NaN;
    }

    public class Chart3DDefaultBorder : Chart3DSettingsBase
    {
        [Parameter]
        public string Color { get; set; } = string.Empty;

        [Parameter]
        public double Width { get; set; }
    }

    /// <summary>
    /// X and Y default to NaN, like the margin sides.
    /// </summary>
    public class Chart3DDefaultLocation : Chart3DSettingsBase
    {
        [Parameter]
        public double X { get; set; } = double.NaN;

        [Parameter]
        public double Y { get; set; } = double.NaN;
    }

    /// <summary>The margin around the chart.</summary>
    public class Chart3DMargin : Chart3DDefaultMargin
    {
        /// <summary>
        /// Cascaded only when the margin sits inside a legend.
        /// </summary>
        [CascadingParameter]
        internal Chart3DLegendSettings Legend { get; set; }

        /// <summary>
        /// Inside a legend, the margin goes to the legend and the chart's own margin is left as it
        /// was; otherwise it becomes the chart margin. With neither one cascaded, it is not
        /// registered anywhere.
        /// </summary>
        protected override void OnInitialized()
        {
            if (Legend != null)
            {
                Legend.Margin = this;
            }
            else if (ChartInstance != null)
            {
                ChartInstance.Chart3DMargin = this;
            }
        }
    }

    /// <summary>The chart's outer border.</summary>
    public class Chart3DBorder : Chart3DDefaultBorder
    {
        /// <summary>
        /// Registers only if the chart already has its border renderer; otherwise this border is
        /// not stored.
        /// </summary>
        protected override void OnInitialized()
        {
            if (ChartInstance?.Chart3DBorderRenderer != null)
            {
                ChartInstance.Chart3DBorderRenderer.ChartBorder = this;
            }
        }
    }

    /// <summary>
    /// Line settings shared by the axis grid lines and tick lines, each of which receives the
    /// cascaded axis. Width defaults to 1 and Height to 5.
    /// </summary>
    public class Chart3DAxisLineSettings : Chart3DSettingsBase
    {
        [CascadingParameter]
        internal Chart3DAxis Axis { get; set; }

        [Parameter]
        public string Color { get; set; }

        [Parameter]
        public double Width { get; set; } = 1;

        [Parameter]
        public double Height { get; set; } = 5;
    }

    public class Chart3DMajorGridLines : Chart3DAxisLineSettings
    {
        protected override void OnInitialized()
        {
            if (Axis != null)
            {
                Axis.MajorGridLines = this;
            }
        }
    }

    public class Chart3DMinorGridLines : Chart3DAxisLineSettings
    {
        /// <summary>
        /// Setting Width in the constructor gives minor lines a default of 0.7. Blazor assigns
        /// parameters after construction, so an explicit Width still takes effect.
        /// </summary>
        public Chart3DMinorGridLines()
        {
            Width = 0.7;
        }

        protected override void OnInitialized()
        {
            if (Axis != null)
            {
                Axis.MinorGridLines = this;
            }
        }
    }

    public class Chart3DMajorTickLines : Chart3DAxisLineSettings
    {
        protected override void OnInitialized()
        {
            if (Axis != null)
            {
                Axis.MajorTickLines = this;
            }
        }
    }

    public class Chart3DMinorTickLines : Chart3DAxisLineSettings
    {
        public Chart3DMinorTickLines()
        {
            Width = 0.7;
        }

        protected override void OnInitialized()
        {
            if (Axis != null)
            {
                Axis.MinorTickLines = this;
            }
        }
    }

    public class Chart3DAxisLabelStyle : Chart3DFontSettings
    {
        [CascadingParameter]
        internal Chart3DAxis Axis { get; set; }

        /// <summary>
        /// Replaces the default label style object that Chart3DAxis creates for itself.
        /// </summary>
        protected override void OnInitialized()
        {
            if (Axis != null)
            {
                Axis.LabelStyle = this;
            }
        }
    }

    public class Chart3DAxisTitleStyle : Chart3DFontSettings
    {
        [CascadingParameter]
        internal Chart3DAxis Axis { get; set; }

        /// <summary>
        /// Axis titles default to 14px and weight 600, and use the theme's title family and color
        /// when a theme is given.
        /// </summary>
        internal override string DefaultSize => "14px";

        internal override string DefaultWeight(Chart3DThemeStyle theme) => theme?.AxisTitleFontWeight ?? "600";

        internal override string DefaultFamily(Chart3DThemeStyle theme) => theme?.AxisTitleFontFamily ?? "Segoe UI";

        internal override string DefaultColor(Chart3DThemeStyle theme) => theme?.AxisTitle ?? string.Empty;

        protected override void OnInitialized()
        {
            if (Axis != null)
            {
                Axis.TitleStyle = this;
            }
        }
    }

    /// <summary>An axis of the chart (the primary x and y axes unless named otherwise).</summary>
    public class Chart3DAxis : Chart3DSettingsBase, IChart3DElement
    {
        /// <summary>
        /// Backing field for ValueType, so that setting the value also picks the renderer type.
        /// </summary>
        private ValueType valueType = ValueType.Double;

        /// <summary>
        /// A second cascaded chart reference. OnInitialized falls back to ChartInstance, which has
        /// the same type, when this one is null.
        /// </summary>
        [CascadingParameter]
        internal SfChart3D Container { get; set; }

        internal bool IsDefaultAxis { get; set; }

        internal Chart3DAxisRenderer Renderer { get; set; }

        internal bool InternalVisibility { get; set; } = true;

        internal bool IsAxisOpposedPosition { get; set; }

        internal bool IsAxisInverse { get; set; }

        /// <summary>
        /// Axes cascade themselves so that their label, title, grid and tick children can register
        /// on them.
        /// </summary>
        protected override bool CascadeSelf => true;

        /// <summary>
        /// Defaults to "PrimaryXAxis", so an axis without a Name takes that name.
        /// </summary>
        [Parameter]
        public string Name { get; set; } = "PrimaryXAxis";

        [Parameter]
        public ValueType ValueType
        {
            get => valueType;
            // Every assignment, including Blazor's own parameter setting, recomputes RendererType
            // from the value. Any direct assignment to RendererType is overwritten by the next
            // ValueType set.
            set
            {
                valueType = value;
                RendererType = Chart3DAxisRenderer.GetRendererType(value);
            }
        }

        [Parameter]
        public bool Visible { get; set; } = true;

        [Parameter]
        public double RowIndex { get; set; }

        [Parameter]
        public double ColumnIndex { get; set; }

        [Parameter]
        public int Span { get; set; } = 1;

        /// <summary>
        /// Minimum and Maximum are typed object and stay null unless given.
        /// </summary>
        [Parameter]
        public object Minimum { get; set; }

        [Parameter]
        public object Maximum { get; set; }

        /// <summary>
        /// Interval, DesiredIntervals and the four side plot offsets default to NaN rather than 0,
        /// so an unset value can be told apart from a zero.
        /// </summary>
        [Parameter]
        public double Interval { get; set; } = double.NaN;

        [Parameter]
        public double DesiredIntervals { get; set; } = double.NaN;

        [Parameter]
        public IntervalType IntervalType { get; set; } = IntervalType.Auto;

        [Parameter]
        public ChartRangePadding RangePadding { get; set; } = ChartRangePadding.Auto;

        [Parameter]
        public bool IsIndexed { get; set; }

        [Parameter]
        public double LogBase { get; set; } = 10;

        [Parameter]
        public bool OpposedPosition { get; set; }

        [Parameter]
        public bool IsInversed { get; set; }

        [Parameter]
        public string LabelFormat { get; set; } = string.Empty;

        [Parameter]
        public string Format { get; set; } = string.Empty;

        [Parameter]
        public double LabelPadding { get; set; } = 5;

        [Parameter]
        public double LabelRotationAngle { get; set; }

        [Parameter]
        public LabelIntersectAction LabelIntersectAction { get; set; } = LabelIntersectAction.Trim;

        [Parameter]
        public Syncfusion.Blazor.Common.Enums.LabelPlacement LabelPlacement { get; set; } = Syncfusion.Blazor.Common.Enums.LabelPlacement.BetweenTicks;

        [Parameter]
        public EdgeLabelPlacement EdgeLabelPlacement { get; set; } = EdgeLabelPlacement.None;

        [Parameter]
        public double MaximumLabels { get; set; } = 3;

        [Parameter]
        public double MaximumLabelWidth { get; set; } = 34;

        [Parameter]
        public bool EnableTrim { get; set; }

        [Parameter]
        public string Title { get; set; } = string.Empty;

        [Parameter]
        public double TitlePadding { get; set; } = 5;

        [Parameter]
        public double TitleRotationAngle { get; set; }

        [Parameter]
        public double MinorTicksPerInterval { get; set; }

        [Parameter]
        public double PlotOffset { get; set; }

        [Parameter]
        public double PlotOffsetTop { get; set; } = double.NaN;

        [Parameter]
        public double PlotOffsetBottom { get; set; } = double.NaN;

        [Parameter]
        public double PlotOffsetLeft { get; set; } = double.NaN;

        [Parameter]
        public double PlotOffsetRight { get; set; } = double.NaN;

        /// <summary>
        /// Generated once per instance when the axis object is created, so each axis has its own
        /// key even when names are equal.
        /// </summary>
        public string RendererKey { get; set; } = SfBaseUtils.GenerateID("chart3daxis");

        /// <summary>
        /// Starts as the numeric axis renderer while valueType starts as Double, because a field
        /// initializer does not run the ValueType setter.
        /// </summary>
        public Type RendererType { get; set; } = typeof(Chart3DNumericAxisRenderer);

        /// <summary>
        /// These default style objects stay in use until a child settings component replaces them
        /// in its OnInitialized. They are never initialized as components, so they carry only their
        /// property defaults.
        /// </summary>
        internal Chart3DAxisLabelStyle LabelStyle { get; set; } = new Chart3DAxisLabelStyle();

        internal Chart3DAxisTitleStyle TitleStyle { get; set; } = new Chart3DAxisTitleStyle();

        internal Chart3DAxisLineSettings MajorGridLines { get; set; } = new Chart3DMajorGridLines();

        internal Chart3DAxisLineSettings MinorGridLines { get; set; } = new Chart3DMinorGridLines();

        internal Chart3DAxisLineSettings MajorTickLines { get; set; } = new Chart3DMajorTickLines();

        internal Chart3DAxisLineSettings MinorTickLines { get; set; } = new Chart3DMinorTickLines();

        /// <summary>
        /// Registers with the chart here and unregisters in ComponentDispose, so an axis removed
        /// from the markup also leaves the chart's axis list.
        /// </summary>
        protected override void OnInitialized()
        {
            Container ??= ChartInstance;
            Container?.AddAxis(this);
        }

        internal override void ComponentDispose()
        {
            Container?.RemoveAxis(this);
        }
    }

    /// <summary>A row of the plot area; vertical axes are placed in rows.</summary>
    public class Chart3DRow : Chart3DSettingsBase, IChart3DElement
    {
        [CascadingParameter]
        internal SfChart3D Container { get; set; }

        /// <summary>
        /// Height is a string such as "100%", not a number.
        /// </summary>
        [Parameter]
        public string Height { get; set; } = "100%";

        public string RendererKey { get; set; } = SfBaseUtils.GenerateID("chart3drow");

        public Type RendererType { get; set; } = typeof(Chart3DRowRenderer);

        internal Chart3DRowRenderer Renderer { get; set; }

        /// <summary>
        /// First asks the chart's row renderer container, if there is one, to remove its default
        /// row element, and only then registers this row.
        /// </summary>
        protected override void OnInitialized()
        {
            Container?.Chart3DRowRendererContainer?.RemoveDefaultRowElement();
            Container?.AddRow(this);
        }

        internal override void ComponentDispose()
        {
            Container?.RemoveRow(this);
        }
    }

    /// <summary>A column of the plot area; horizontal axes are placed in columns.</summary>
    public class Chart3DColumn : Chart3DSettingsBase, IChart3DElement
    {
        [CascadingParameter]
        internal SfChart3D Container { get; set; }

        [Parameter]
        public string Width { get; set; } = "100%";

        public string RendererKey { get; set; } = SfBaseUtils.GenerateID("chart3dcolumn");

        public Type RendererType { get; set; } = typeof(Chart3DColumnRenderer);

        internal Chart3DColumnRenderer Renderer { get; set; }

        /// <summary>
        /// Follows the same order as rows: the default column element is removed first, then this
        /// column is registered.
        /// </summary>
        protected override void OnInitialized()
        {
            Container?.Chart3DColumnRendererContainer?.RemoveDefaultColumnElement();
            Container?.AddColumn(this);
        }

        internal override void ComponentDispose()
        {
            Container?.RemoveColumn(this);
        }
    }

    /// <summary>
    /// Plain grouping components that render their children without cascading or registering
    /// anything.
    /// </summary>
    public class Chart3DRows : Chart3DSettingsBase
    {
    }

    public class Chart3DColumns : Chart3DSettingsBase
    {
    }

    public class Chart3DAxes : Chart3DSettingsBase
    {
    }

    public class Chart3DDataLabelFont : Chart3DFontSettings
    {
        [CascadingParameter]
        internal Chart3DDataLabel DataLabel { get; set; }

        /// <summary>
        /// Data label fonts default to 12px and an empty color, whatever the theme.
        /// </summary>
        internal override string DefaultSize => "12px";

        internal override string DefaultColor(Chart3DThemeStyle theme) => string.Empty;

        protected override void OnInitialized()
        {
            if (DataLabel != null)
            {
                DataLabel.Font = this;
            }
        }
    }

    public class Chart3DDataLabelBorder : Chart3DDefaultBorder
    {
        [CascadingParameter]
        internal Chart3DDataLabel DataLabel { get; set; }

        protected override void OnInitialized()
        {
            if (DataLabel != null)
            {
                DataLabel.Border = this;
            }
        }
    }

    public class Chart3DDataLabelMargin : Chart3DDefaultMargin
    {
        [CascadingParameter]
        internal Chart3DDataLabel DataLabel { get; set; }

        protected override void OnInitialized()
        {
            if (DataLabel != null)
            {
                DataLabel.Margin = this;
            }
        }
    }

    /// <summary>The data labels of a series.</summary>
    public class Chart3DDataLabel : Chart3DSettingsBase
    {
        [CascadingParameter]
        internal Chart3DSeries Series { get; set; }

        /// <summary>
        /// Cascades itself so that its font, border and margin children register on it.
        /// </summary>
        protected override bool CascadeSelf => true;

        [Parameter]
        public bool Visible { get; set; }

        [Parameter]
        public Chart3DDataLabelPosition Position { get; set; } = Chart3DDataLabelPosition.Middle;

        [Parameter]
        public string Format { get; set; } = string.Empty;

        [Parameter]
        public string Fill { get; set; } = "transparent";

        [Parameter]
        public double Opacity { get; set; } = 1;

        [Parameter]
        public string NameField { get; set; } = string.Empty;

        [Parameter]
        public double DataLabelAngle { get; set; }

        [Parameter]
        public RenderFragment<object> Template { get; set; }

        internal RenderFragment<object> Chart3DDataLabelTemplate => Template;

        internal Chart3DDefaultBorder Border { get; set; } = new Chart3DDataLabelBorder();

        internal Chart3DFontSettings Font { get; set; } = new Chart3DDataLabelFont();

        /// <summary>
        /// Unlike the NaN defaults of Chart3DDefaultMargin, the data label margin starts at 5 on
        /// every side.
        /// </summary>
        internal Chart3DDefaultMargin Margin { get; set; } = new Chart3DDataLabelMargin { Left = 5, Right = 5, Top = 5, Bottom = 5 };

        internal Chart3DDataLabelRenderer Renderer { get; set; }

        internal Type RendererType { get; set; } = typeof(Chart3DDataLabelRenderer);

        /// <summary>
        /// If the series already holds a different data label, this one takes over that label's
        /// renderer unless it has one of its own. After that, the series is updated under the key
        /// "DataLabel".
        /// </summary>
        protected override void OnInitialized()
        {
            if (Series?.DataLabel != null && Series.DataLabel != this)
            {
                Renderer ??= Series.DataLabel.Renderer;
            }
            Series?.UpdateSeriesProperties("DataLabel", this);
        }
    }

    /// <summary>How empty (null) points of a series are shown.</summary>
    public class Chart3DEmptyPointSettings : Chart3DSettingsBase
    {
        [CascadingParameter]
        internal Chart3DSeries Series { get; set; }

        [Parameter]
        public string Fill { get; set; } = string.Empty;

        [Parameter]
        public EmptyPointMode Mode { get; set; } = EmptyPointMode.Gap;

        /// <summary>
        /// Registers with the series under the key "EmptyPointSettings". Gap is the default mode.
        /// </summary>
        protected override void OnInitialized()
        {
            Series?.UpdateSeriesProperties("EmptyPointSettings", this);
        }
    }

    /// <summary>The initial animation of a series.</summary>
    public class Chart3DAnimation : Chart3DSettingsBase
    {
        [CascadingParameter]
        internal Chart3DSeries Series { get; set; }

        [Parameter]
        public bool Enable { get; set; } = true;

        [Parameter]
        public double Duration { get; set; } = 1000;

        [Parameter]
        public double Delay { get; set; }

        /// <summary>
        /// Registers with the series under the key "Animation". Enable true and Duration 1000 are
        /// the defaults.
        /// </summary>
        protected override void OnInitialized()
        {
            Series?.UpdateSeriesProperties("Animation", this);
        }
    }

    public class Chart3DLegendTextStyle : Chart3DFontSettings
    {
        [CascadingParameter]
        internal Chart3DLegendSettings Legend { get; set; }

        /// <summary>
        /// Legend text takes the theme's LegendLabel color when no color is set.
        /// </summary>
        internal override string DefaultColor(Chart3DThemeStyle theme) => theme?.LegendLabel ?? string.Empty;

        protected override void OnInitialized()
        {
            if (Legend != null)
            {
                Legend.TextStyle = this;
            }
        }
    }

    public class Chart3DLegendTitleStyle : Chart3DFontSettings
    {
        [CascadingParameter]
        internal Chart3DLegendSettings Legend { get; set; }

        /// <summary>
        /// Legend titles use weight 600 regardless of the theme, together with the theme's legend
        /// title color.
        /// </summary>
        internal override string DefaultWeight(Chart3DThemeStyle theme) => "600";

        internal override string DefaultColor(Chart3DThemeStyle theme) => theme?.LegendTitle ?? string.Empty;

        protected override void OnInitialized()
        {
            if (Legend != null)
            {
                Legend.TitleStyle = this;
            }
        }
    }

    public class Chart3DLegendBorder : Chart3DDefaultBorder
    {
        [CascadingParameter]
        internal Chart3DLegendSettings Legend { get; set; }

        protected override void OnInitialized()
        {
            if (Legend != null)
            {
                Legend.Border = this;
            }
        }
    }

    public class Chart3DLegendMargin : Chart3DDefaultMargin
    {
        [CascadingParameter]
        internal Chart3DLegendSettings Legend { get; set; }

        protected override void OnInitialized()
        {
            if (Legend != null)
            {
                Legend.Margin = this;
            }
        }
    }

    public class Chart3DLegendLocation : Chart3DDefaultLocation
    {
        [CascadingParameter]
        internal Chart3DLegendSettings Legend { get; set; }

        protected override void OnInitialized()
        {
            if (Legend != null)
            {
                Legend.Location = this;
            }
        }
    }

    /// <summary>
    /// A plain class, not a component; all four sides start at 0.
    /// </summary>
    public class Chart3DContainerPadding
    {
        public double Left { get; set; }
        public double Right { get; set; }
        public double Top { get; set; }
        public double Bottom { get; set; }
    }

    /// <summary>Legend members read by the shared legend base.</summary>
    public interface IChart3DLegendBase
    {
        /// <summary>
        /// The interface leaves out Position, IsInversed, Reverse, Border and Margin, so code typed
        /// to it cannot reach those members.
        /// </summary>
        bool Visible { get; set; }
        string Width { get; set; }
        string Height { get; set; }
        double Padding { get; set; }
        double ItemPadding { get; set; }
        double ShapeWidth { get; set; }
        double ShapeHeight { get; set; }
        double ShapePadding { get; set; }
        string Background { get; set; }
        double Opacity { get; set; }
        bool ToggleVisibility { get; set; }
        bool EnableHighlight { get; set; }
        string Title { get; set; }
        Chart3DLegendTitlePosition TitlePosition { get; set; }
        double MaximumLabelWidth { get; set; }
        LabelOverflow TextOverflow { get; set; }
        TextWrap TextWrap { get; set; }
        double MaximumTitleWidth { get; set; }
        Alignment Alignment { get; set; }
        bool AllowPaging { get; set; }
        string AccessibilityDescription { get; set; }
        Chart3DLegendMode Mode { get; set; }
        double TextSize { get; set; }
        Chart3DContainerPadding ContainerPadding { get; set; }
        Chart3DFontSettings TextStyle { get; set; }
        Chart3DFontSettings TitleStyle { get; set; }
        Chart3DDefaultLocation Location { get; set; }
    }

    /// <summary>The legend of the chart.</summary>
    public class Chart3DLegendSettings : Chart3DSettingsBase, IChart3DLegendBase
    {
        /// <summary>
        /// Cascades itself so that its text, title, border, margin and location children register
        /// on it.
        /// </summary>
        protected override bool CascadeSelf => true;

        [Parameter]
        public bool Visible { get; set; } = true;

        [Parameter]
        public string Width { get; set; }

        [Parameter]
        public string Height { get; set; }

        [Parameter]
        public LegendPosition Position { get; set; } = LegendPosition.Auto;

        [Parameter]
        public double Padding { get; set; } = 8;

        [Parameter]
        public double ItemPadding { get; set; }

        [Parameter]
        public double ShapeWidth { get; set; } = 10;

        [Parameter]
        public double ShapeHeight { get; set; } = 10;

        [Parameter]
        public double ShapePadding { get; set; } = 8;

        [Parameter]
        public string Background { get; set; } = "transparent";

        [Parameter]
        public double Opacity { get; set; } = 1;

        [Parameter]
        public bool ToggleVisibility { get; set; } = true;

        [Parameter]
        public bool EnableHighlight { get; set; }

        [Parameter]
        public string Title { get; set; } = string.Empty;

        [Parameter]
        public Chart3DLegendTitlePosition TitlePosition { get; set; } = Chart3DLegendTitlePosition.Top;

        [Parameter]
        public double MaximumLabelWidth { get; set; }

        [Parameter]
        public LabelOverflow TextOverflow { get; set; } = LabelOverflow.Ellipsis;

        [Parameter]
        public TextWrap TextWrap { get; set; } = TextWrap.Normal;

        [Parameter]
        public double MaximumTitleWidth { get; set; } = double.NaN;

        [Parameter]
        public Alignment Alignment { get; set; } = Alignment.Center;

        [Parameter]
        public bool AllowPaging { get; set; } = true;

        [Parameter]
        public bool IsInversed { get; set; }

        [Parameter]
        public bool Reverse { get; set; }

        [Parameter]
        public string AccessibilityDescription { get; set; } = string.Empty;

        [Parameter]
        public Chart3DLegendMode Mode { get; set; } = Chart3DLegendMode.Series;

        /// <summary>
        /// TextSize, ContainerPadding and the style objects are public but are not parameters. They
        /// are set from code or by child components, not by markup attributes.
        /// </summary>
        public double TextSize { get; set; }

        public Chart3DContainerPadding ContainerPadding { get; set; } = new Chart3DContainerPadding();

        public Chart3DFontSettings TextStyle { get; set; } = new Chart3DLegendTextStyle();

        public Chart3DFontSettings TitleStyle { get; set; } = new Chart3DLegendTitleStyle();

        public Chart3DDefaultLocation Location { get; set; } = new Chart3DLegendLocation();

        internal Chart3DDefaultBorder Border { get; set; } = new Chart3DLegendBorder();

        /// <summary>
        /// The legend margin starts at 0 on every side, not NaN.
        /// </summary>
        internal Chart3DDefaultMargin Margin { get; set; } = new Chart3DLegendMargin { Left = 0, Right = 0, Top = 0, Bottom = 0 };

        /// <summary>
        /// Sets both the legend renderer's LegendSettings and its Legend to this same instance. If
        /// the chart has no legend renderer yet, the legend is not registered.
        /// </summary>
        protected override void OnInitialized()
        {
            if (ChartInstance?.Chart3DLegendRenderer != null)
            {
                ChartInstance.Chart3DLegendRenderer.LegendSettings = this;
                ChartInstance.Chart3DLegendRenderer.Legend = this;
            }
        }
    }

    public class Chart3DTooltipTextStyle : Chart3DFontSettings
    {
        [CascadingParameter]
        internal Chart3DTooltipSettings Tooltip { get; set; }

        protected override void OnInitialized()
        {
            if (Tooltip != null)
            {
                Tooltip.TextStyle = this;
            }
        }
    }

    /// <summary>The tooltip of the chart.</summary>
    public class Chart3DTooltipSettings : Chart3DSettingsBase
    {
        /// <summary>
        /// Cascades itself so that a text style child can register on it.
        /// </summary>
        protected override bool CascadeSelf => true;

        [Parameter]
        public bool Enable { get; set; }

        [Parameter]
        public string Format { get; set; } = string.Empty;

        [Parameter]
        public string Header { get; set; }

        [Parameter]
        public string Fill { get; set; } = string.Empty;

        [Parameter]
        public double Opacity { get; set; } = 0.75;

        [Parameter]
        public bool EnableMarker { get; set; } = true;

        [Parameter]
        public double Duration { get; set; } = 300;

        [Parameter]
        public double FadeOutDuration { get; set; } = 1000;

        [Parameter]
        public RenderFragment<object> Template { get; set; }

        internal RenderFragment<object> Chart3DTooltipTemplate { get; set; }

        public Chart3DFontSettings TextStyle { get; set; } = new Chart3DTooltipTextStyle();

        /// <summary>
        /// Copies Template into Chart3DTooltipTemplate only here, once, so a later change of the
        /// Template parameter is not copied by this class.
        /// </summary>
        protected override void OnInitialized()
        {
            Chart3DTooltipTemplate = Template;
            if (ChartInstance != null)
            {
                ChartInstance.Chart3DTooltipSettings = this;
            }
        }
    }

    public class Chart3DTitleBorder : Chart3DDefaultBorder
    {
        /// <summary>
        /// Receives whichever title style it sits in, because both title styles cascade themselves
        /// as Chart3DTitleStyleBase.
        /// </summary>
        [CascadingParameter]
        internal Chart3DTitleStyleBase Style { get; set; }

        [Parameter]
        public double CornerRadius { get; set; }

        protected override void OnInitialized()
        {
            if (Style != null)
            {
                Style.Border = this;
            }
        }
    }

    public abstract class Chart3DTitleStyleBase : Chart3DFontSettings
    {
        protected override bool CascadeSelf => true;

        [Parameter]
        public string Background { get; set; } = "transparent";

        [Parameter]
        public Chart3DTitlePosition Position { get; set; } = Chart3DTitlePosition.Top;

        [Parameter]
        public double X { get; set; } = double.NaN;

        [Parameter]
        public double Y { get; set; } = double.NaN;

        internal Chart3DTitleBorder Border { get; set; } = new Chart3DTitleBorder();

        /// <summary>
        /// Always cascades under the base type Chart3DTitleStyleBase rather than the runtime type.
        /// This lets Chart3DTitleBorder, whose parameter has the base type, work inside both the
        /// title style and the subtitle style; this override does not consult CascadeSelf.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<CascadingValue<Chart3DTitleStyleBase>>(0);
            builder.AddComponentParameter(1, "Value", this);
            builder.AddComponentParameter(2, "IsFixed", true);
            builder.AddComponentParameter(3, "ChildContent", ChildContent);
            builder.CloseComponent();
        }
    }

    /// <summary>The chart title's font, background and border.</summary>
    public class Chart3DTitleStyle : Chart3DTitleStyleBase
    {
        /// <summary>
        /// The chart title defaults to 15px, weight 600 and the theme's chart title color.
        /// </summary>
        internal override string DefaultSize => "15px";

        internal override string DefaultWeight(Chart3DThemeStyle theme) => "600";

        internal override string DefaultColor(Chart3DThemeStyle theme) => theme?.ChartTitle ?? string.Empty;

        /// <summary>
        /// Registers only when the chart has a title renderer.
        /// </summary>
        protected override void OnInitialized()
        {
            if (ChartInstance?.Chart3DTitleRenderer != null)
            {
                ChartInstance.Chart3DTitleRenderer.TitleStyle = this;
            }
        }
    }

    /// <summary>The chart subtitle's font, background and border.</summary>
    public class Chart3DSubTitleStyle : Chart3DTitleStyleBase
    {
        /// <summary>
        /// The subtitle defaults to 11px and the theme's subtitle color. Its weight and family come
        /// from the base axis-label defaults.
        /// </summary>
        internal override string DefaultSize => "11px";

        internal override string DefaultColor(Chart3DThemeStyle theme) => theme?.ChartSubTitle ?? string.Empty;

        protected override void OnInitialized()
        {
            if (ChartInstance?.Chart3DTitleRenderer != null)
            {
                ChartInstance.Chart3DTitleRenderer.SubTitleStyle = this;
            }
        }
    }

    /// <summary>A point selected when the chart loads.</summary>
    public class Chart3DSelectedDataIndex : Chart3DSettingsBase
    {
        [Parameter]
        public int Series { get; set; }

        [Parameter]
        public int Point { get; set; }

        /// <summary>
        /// Adds itself unless an entry with the same Series and Point is already present, so two
        /// markup entries with Series 0 and Point 2 give one item. The entry is kept as a reference
        /// to this component, and nothing here removes it on dispose.
        /// </summary>
        protected override void OnInitialized()
        {
            if (ChartInstance != null && !ChartInstance.SelectedDataIndexes.Any(s => s.Series == Series && s.Point == Point))
            {
                ChartInstance.SelectedDataIndexes.Add(this);
            }
        }
    }

    /// <summary>
    /// A grouping component only: it renders its children and registers nothing itself.
    /// </summary>
    public class Chart3DSelectedDataIndexes : Chart3DSettingsBase
    {
    }
}
