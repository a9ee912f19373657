// Stand-in drawing code of SfChart (part of the Syncfusion.Blazor.Charts stand-in): computes the
// axis ranges from the data (or Minimum/Maximum/Interval and the zoom), lays out titles, axes and
// legend, and writes the SVG elements of axes and series.
using System.Collections.Concurrent;
using System.Globalization;
using System.Reflection;
using System.Text;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.Internal;

namespace Syncfusion.Blazor.Charts
{
    internal sealed class ChartRenderer
    {
        private static readonly ConcurrentDictionary<(Type, string), Func<object, object>> Accessors = new ConcurrentDictionary<(Type, string), Func<object, object>>();
        private static readonly double[] TimeSteps =
        {
            1, 2, 5, 10, 20, 50, 100, 200, 500, 1000, 2000, 5000, 10000, 15000, 30000, 60000, 120000, 300000, 600000, 900000, 1800000,
            3600000, 7200000, 10800000, 21600000, 43200000, 86400000, 172800000, 604800000, 2592000000, 7776000000, 31536000000,
        };

        private readonly SfChart chart;
        private readonly double width;
        private readonly double height;
        private readonly List<string> categories = new List<string>();

        internal ChartRenderer(SfChart chart, double width, double height)
        {
            this.chart = chart;
            this.width = width;
            this.height = height;
        }

        private sealed class Point
        {
            public double X;
            public double Y;
            public double High = double.NaN;
            public double Low = double.NaN;
            public string Color;
        }

        private static string F(double value) => double.IsFinite(value) ? value.ToString("0.##", CultureInfo.InvariantCulture) : "0";

        private static object Read(object item, string name)
        {
            if (item == null || string.IsNullOrEmpty(name))
            {
                return null;
            }
            if (item is IDictionary<string, object> || name.Contains('.'))
            {
                return Data.DataUtil.GetObject(name, item);
            }
            Func<object, object> accessor = Accessors.GetOrAdd((item.GetType(), name), key =>
            {
                PropertyInfo property = key.Item1.GetProperty(key.Item2, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (property != null)
                {
                    return property.GetValue;
                }
                FieldInfo field = key.Item1.GetField(key.Item2, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                return field != null ? field.GetValue : _ => null;
            });
            return accessor(item);
        }

        private static double ToMilliseconds(DateTime value) => (value - DateTime.UnixEpoch).TotalMilliseconds;

        private double ToNumber(object value, ValueType type)
        {
            switch (value)
            {
                case null:
                    return double.NaN;
                case DateTime dateTime:
                    return ToMilliseconds(dateTime);
                case DateTimeOffset offset:
                    return ToMilliseconds(offset.DateTime);
                case DateOnly date:
                    return ToMilliseconds(date.ToDateTime(TimeOnly.MinValue));
                case string text when type == ValueType.Category || type == ValueType.DateTimeCategory:
                    int index = categories.IndexOf(text);
                    if (index < 0)
                    {
                        categories.Add(text);
                        index = categories.Count - 1;
                    }
                    return index;
                case string text when type == ValueType.DateTime && DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime parsed):
                    return ToMilliseconds(parsed);
                case string text:
                    return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double number) ? number : double.NaN;
                case IConvertible convertible:
                    try
                    {
                        return convertible.ToDouble(CultureInfo.InvariantCulture);
                    }
                    catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
                    {
                        return double.NaN;
                    }
                default:
                    return double.NaN;
            }
        }

        private List<Point> PointsOf(ChartSeries series, ValueType xType)
        {
            var points = new List<Point>();
            if (series.DataSource is not System.Collections.IEnumerable items || series.DataSource is string)
            {
                return points;
            }
            bool range = series.Type == ChartSeriesType.RangeArea;
            int index = 0;
            foreach (object item in items)
            {
                double x = string.IsNullOrEmpty(series.XName) ? index : ToNumber(Read(item, series.XName), xType);
                index++;
                var point = new Point { X = x };
                if (range)
                {
                    point.High = ToNumber(Read(item, series.High), ValueType.Double);
                    point.Low = ToNumber(Read(item, series.Low), ValueType.Double);
                    point.Y = point.High;
                }
                else
                {
                    point.Y = ToNumber(Read(item, series.YName), ValueType.Double);
                }
                if (!string.IsNullOrEmpty(series.PointColorMapping))
                {
                    point.Color = Read(item, series.PointColorMapping)?.ToString();
                }
                points.Add(point);
            }
            return points;
        }

        private static double NiceStep(double span, double count)
        {
            if (!(span > 0) || !double.IsFinite(span))
            {
                return 1;
            }
            double raw = span / Math.Max(1, count);
            double magnitude = Math.Pow(10, Math.Floor(Math.Log10(raw)));
            double normal = raw / magnitude;
            double step = normal <= 1 ? 1 : normal <= 2 ? 2 : normal <= 2.5 ? 2.5 : normal <= 5 ? 5 : 10;
            return step * magnitude;
        }

        private static double TimeStep(double span, double count)
        {
            double raw = span / Math.Max(1, count);
            foreach (double step in TimeSteps)
            {
                if (step >= raw)
                {
                    return step;
                }
            }
            return TimeSteps[^1];
        }

        private SfChart.AxisScale Scale(ChartAxis axis, IEnumerable<double> values, double count, bool includeZero, double padding)
        {
            ValueType type = axis?.ValueType ?? ValueType.Double;
            bool time = type == ValueType.DateTime;
            double dataMin = double.PositiveInfinity;
            double dataMax = double.NegativeInfinity;
            foreach (double value in values)
            {
                if (double.IsFinite(value))
                {
                    dataMin = Math.Min(dataMin, value);
                    dataMax = Math.Max(dataMax, value);
                }
            }
            if (double.IsInfinity(dataMin))
            {
                dataMin = 0;
                dataMax = time ? 60000 : 1;
            }
            if (includeZero)
            {
                dataMin = Math.Min(dataMin, 0);
                dataMax = Math.Max(dataMax, 0);
            }
            dataMin -= padding;
            dataMax += padding;
            if (dataMax <= dataMin)
            {
                double spread = time ? 1000 : (Math.Abs(dataMin) > 0 ? Math.Abs(dataMin) * 0.1 : 1);
                dataMin -= spread;
                dataMax += spread;
            }
            double fixedMin = ToNumber(axis?.Minimum, type);
            double fixedMax = ToNumber(axis?.Maximum, type);
            // A category axis keeps room for the columns beside its first and last category.
            double edge = type == ValueType.Category ? padding : 0;
            double min = double.IsFinite(fixedMin) ? fixedMin - edge : dataMin;
            double max = double.IsFinite(fixedMax) ? fixedMax + edge : dataMax;
            if (max <= min)
            {
                max = min + (time ? 1000 : 1);
            }
            double interval = axis != null && double.IsFinite(axis.Interval) && axis.Interval > 0 ? axis.Interval : (time ? TimeStep(max - min, count) : NiceStep(max - min, count));
            if (!time && type != ValueType.Category)
            {
                if (!double.IsFinite(fixedMin))
                {
                    min = Math.Floor(Math.Round(min / interval, 9)) * interval;
                }
                if (!double.IsFinite(fixedMax))
                {
                    max = Math.Ceiling(Math.Round(max / interval, 9)) * interval;
                }
            }
            var scale = new SfChart.AxisScale { Min = min, Max = max, Interval = interval };
            double factor = axis?.CurrentZoomFactor ?? 1;
            double position = axis?.CurrentZoomPosition ?? 0;
            (scale.VisibleMin, scale.VisibleMax) = scale.VisibleFor(factor, position);
            if (factor < 1 && (axis?.EnableAutoIntervalOnZooming ?? true))
            {
                double span = scale.VisibleMax - scale.VisibleMin;
                scale.Interval = time ? TimeStep(span, count) : NiceStep(span, count);
            }
            return scale;
        }

        private string Label(ChartAxis axis, double value)
        {
            ValueType type = axis?.ValueType ?? ValueType.Double;
            string format = axis?.LabelFormat;
            switch (type)
            {
                case ValueType.DateTime:
                    DateTime time = DateTime.UnixEpoch.AddMilliseconds(value);
                    try
                    {
                        // Without a LabelFormat, a DateTime label is always shown as hours,
                        // minutes and seconds, whatever the span or interval. Syncfusion picks its
                        // default date label format from the axis interval type (for example years
                        // or days).
                        return time.ToString(string.IsNullOrEmpty(format) ? "HH:mm:ss" : format, CultureInfo.CurrentCulture);
                    }
                    catch (FormatException)
                    {
                        return time.ToString(CultureInfo.CurrentCulture);
                    }
                case ValueType.Category:
                case ValueType.DateTimeCategory:
                    int index = (int)Math.Round(value);
                    return index >= 0 && index < categories.Count && Math.Abs(value - index) < 1e-9 ? categories[index] : null;
                default:
                    double rounded = Math.Abs(value) < 1e-12 ? 0 : Math.Round(value, 10);
                    return string.IsNullOrEmpty(format) ? rounded.ToString("0.##########", CultureInfo.CurrentCulture) : Intl.GetNumericFormat(rounded, format);
            }
        }

        private List<(double Value, string Text)> Ticks(ChartAxis axis, SfChart.AxisScale scale)
        {
            var ticks = new List<(double, string)>();
            double span = scale.VisibleMax - scale.VisibleMin;
            if (!(scale.Interval > 0) || !(span > 0))
            {
                return ticks;
            }
            double first = Math.Ceiling(Math.Round((scale.VisibleMin - scale.Min) / scale.Interval, 9)) * scale.Interval + scale.Min;
            if (axis?.ValueType == ValueType.Category)
            {
                // Categories are ticked at their own (whole) positions.
                first = Math.Ceiling(Math.Round(scale.VisibleMin, 9));
            }
            double epsilon = scale.Interval * 1e-9;
            for (int i = 0; i < 500; i++)
            {
                double value = first + (i * scale.Interval);
                if (value > scale.VisibleMax + epsilon)
                {
                    break;
                }
                string text = Label(axis, value);
                if (text == null)
                {
                    continue;
                }
                var args = new AxisLabelRenderEventArgs { AxisName = axis?.IsX == false ? "primaryYAxis" : "primaryXAxis", Value = value, Text = text };
                chart.Events?.OnAxisLabelRender?.Invoke(args);
                ticks.Add((value, args.Cancel ? string.Empty : args.Text));
            }
            return ticks;
        }

        private static string FontStyle(string family, string size, string weight, string color, string defaultSize, string defaultColor)
        {
            var style = new StringBuilder();
            style.Append("font-size:").Append(string.IsNullOrEmpty(size) ? defaultSize : size).Append(';');
            if (!string.IsNullOrEmpty(family))
            {
                style.Append("font-family:").Append(family).Append(';');
            }
            if (!string.IsNullOrEmpty(weight))
            {
                style.Append("font-weight:").Append(weight).Append(';');
            }
            style.Append("fill:").Append(string.IsNullOrEmpty(color) ? defaultColor : color);
            return style.ToString();
        }

        private static void Text(RenderTreeBuilder builder, double x, double y, string text, string anchor, string style, string transform = null, string cssClass = null)
        {
            builder.OpenElement(0, "text");
            builder.AddAttribute(1, "x", F(x));
            builder.AddAttribute(2, "y", F(y));
            builder.AddAttribute(3, "text-anchor", anchor);
            builder.AddAttribute(4, "style", style);
            builder.AddAttribute(5, "transform", transform);
            builder.AddAttribute(6, "class", cssClass);
            builder.AddContent(7, text);
            builder.CloseElement();
        }

        private static void Line(RenderTreeBuilder builder, double x1, double y1, double x2, double y2, string stroke, double strokeWidth, string dash = null)
        {
            builder.OpenElement(0, "line");
            builder.AddAttribute(1, "x1", F(x1));
            builder.AddAttribute(2, "y1", F(y1));
            builder.AddAttribute(3, "x2", F(x2));
            builder.AddAttribute(4, "y2", F(y2));
            builder.AddAttribute(5, "stroke", stroke);
            builder.AddAttribute(6, "stroke-width", F(strokeWidth));
            builder.AddAttribute(7, "stroke-dasharray", string.IsNullOrEmpty(dash) ? null : dash);
            builder.CloseElement();
        }

        private static double TextWidth(string text, double fontSize) => (text?.Length ?? 0) * fontSize * 0.58;

        private static double FontSize(string size, double fallback)
        {
            if (string.IsNullOrEmpty(size))
            {
                return fallback;
            }
            string text = size.Trim().Replace("px", string.Empty, StringComparison.OrdinalIgnoreCase);
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double value) ? value : fallback;
        }

        /// <summary>
        /// Every series is plotted against the chart's single XAxis and YAxis, and a bar chart is
        /// chosen only when all visible series are bars. Syncfusion also lets a series name an
        /// extra axis from the chart's axes collection and draws it against that axis.
        /// </summary>
        internal void Render(RenderTreeBuilder builder)
        {
            ChartAxis xAxis = chart.XAxis;
            ChartAxis yAxis = chart.YAxis;
            ValueType xType = xAxis?.ValueType ?? ValueType.Double;
            var series = chart.Series.Where(item => item.Visible).ToList();
            var points = series.ToDictionary(item => item, item => PointsOf(item, xType));
            Stack(series, points);
            bool hasColumns = series.Any(item => IsColumn(item.Type));
            // A bar chart lays its categories up the vertical axis and its values along the horizontal one.
            bool bars = series.Count > 0 && series.All(item => IsBar(item.Type));
            ChartAxis hAxis = bars ? yAxis : xAxis;
            ChartAxis vAxis = bars ? xAxis : yAxis;

            double marginLeft = chart.Margin?.Left ?? 10;
            double marginRight = chart.Margin?.Right ?? 10;
            double marginTop = chart.Margin?.Top ?? 10;
            double marginBottom = chart.Margin?.Bottom ?? 10;
            double titleSize = FontSize(chart.TitleStyle?.Size, 15);
            double subTitleSize = FontSize(chart.SubTitleStyle?.Size, 12);
            double top = marginTop;
            double titleY = 0;
            double subTitleY = 0;
            if (!string.IsNullOrEmpty(chart.Title))
            {
                titleY = top + titleSize;
                top = titleY + 6;
            }
            if (!string.IsNullOrEmpty(chart.SubTitle))
            {
                subTitleY = top + subTitleSize;
                top = subTitleY + 6;
            }
            bool legend = (chart.Legend?.Visible ?? true) && series.Any(item => !string.IsNullOrEmpty(item.Name));
            // The legend takes a row below (or above) the plot, or a column of its names left or right of it.
            LegendPosition? legendSide = !legend ? null : chart.Legend?.Position is LegendPosition.Top or LegendPosition.Left or LegendPosition.Right ? chart.Legend.Position : LegendPosition.Bottom;
            double legendY = height - marginBottom - 6;
            double legendWidth = series.Select(item => 26 + TextWidth(item.Name, 12)).DefaultIfEmpty().Max();
            marginLeft += legendSide == LegendPosition.Left ? legendWidth : 0;
            marginRight += legendSide == LegendPosition.Right ? legendWidth : 0;
            if (legendSide == LegendPosition.Top)
            {
                legendY = top + 16;
                top += 22;
            }
            // Room for the data labels past the ends of the columns (or bars).
            bool dataLabels = series.Any(item => item.Marker?.DataLabel?.Visible == true);
            top += dataLabels && !bars ? 12 : 0;
            double bottom = height - marginBottom - (legendSide == LegendPosition.Bottom ? 22 : 0);
            double labelSizeX = FontSize(hAxis?.LabelStyle?.Size, 12);
            double labelSizeY = FontSize(vAxis?.LabelStyle?.Size, 12);
            double axisTitleSizeX = FontSize(hAxis?.TitleStyle?.Size, 13);
            double axisTitleSizeY = FontSize(vAxis?.TitleStyle?.Size, 13);
            bool xVisible = hAxis?.Visible ?? true;
            bool yVisible = vAxis?.Visible ?? true;
            if (xVisible)
            {
                bottom -= labelSizeX + 10;
                if (!string.IsNullOrEmpty(hAxis?.Title))
                {
                    bottom -= axisTitleSizeX + 6;
                }
            }

            // The vertical axis's scale is computed first with an estimated height, so the label width can be measured.
            double estimatedHeight = Math.Max(40, bottom - top);
            IEnumerable<double> yValues = points.Values.SelectMany(list => list.SelectMany(point => new[] { double.IsFinite(point.High) ? point.High : point.Y, point.Low }));
            var xValues = points.Values.SelectMany(list => list.Select(point => point.X)).Where(double.IsFinite).ToList();
            double padding = 0;
            if (hasColumns && xValues.Count > 0)
            {
                padding = MinSpacing(xValues) / 2;
            }
            SfChart.AxisScale xScale = bars ? Scale(xAxis, xValues, Math.Max(2, estimatedHeight / 45), false, padding) : null;
            SfChart.AxisScale yScale = bars ? null : Scale(yAxis, yValues, Math.Max(2, estimatedHeight / 45), hasColumns, 0);
            List<(double Value, string Text)> vTicks = Ticks(vAxis, bars ? xScale : yScale);
            double left = marginLeft;
            if (yVisible)
            {
                double labelWidth = vTicks.Count == 0 ? 10 : vTicks.Max(tick => TextWidth(tick.Text, labelSizeY));
                left += labelWidth + 10;
                if (!string.IsNullOrEmpty(vAxis?.Title))
                {
                    left += axisTitleSizeY + 8;
                }
            }
            double right = width - marginRight - (xVisible ? 10 : 0) - (dataLabels && bars ? 24 : 0);
            double plotWidth = Math.Max(10, right - left);
            double plotHeight = Math.Max(10, bottom - top);

            xScale ??= Scale(xAxis, xValues, Math.Max(2, plotWidth / 90), false, padding);
            yScale ??= Scale(yAxis, yValues, Math.Max(2, plotWidth / 90), hasColumns, 0);
            List<(double Value, string Text)> hTicks = Ticks(hAxis, bars ? yScale : xScale);
            var plotInfo = new SfChart.PlotInfo { Left = left, Top = top, Width = plotWidth, Height = plotHeight, X = xScale, Y = yScale };
            chart.SetPlot(plotInfo);

            double xSpan = xScale.VisibleMax - xScale.VisibleMin;
            SfChart.AxisScale hScale = bars ? yScale : xScale;
            SfChart.AxisScale vScale = bars ? xScale : yScale;
            double hSpan = hScale.VisibleMax - hScale.VisibleMin;
            double vSpan = vScale.VisibleMax - vScale.VisibleMin;
            // hx places a value across the plot and vy one up it; px places an x value and py a y
            // value: across and up the plot, or up and across it for bars.
            Func<double, double> hx = value => left + ((value - hScale.VisibleMin) / hSpan * plotWidth);
            Func<double, double> vy = value => top + plotHeight - ((value - vScale.VisibleMin) / vSpan * plotHeight);
            Func<double, double> px = bars ? vy : hx;
            Func<double, double> py = bars ? hx : vy;
            if (chart.Tooltip?.Enable == true)
            {
                plotInfo.TooltipPoints = TooltipPoints(series, points, px, py, xAxis, left, top, plotWidth, plotHeight, bars);
            }

            builder.OpenElement(0, "svg");
            builder.AddAttribute(1, "id", chart.ID + "_svg");
            builder.AddAttribute(2, "xmlns", "http://www.w3.org/2000/svg");
            builder.AddAttribute(3, "width", "100%");
            builder.AddAttribute(4, "height", "100%");
            builder.AddAttribute(5, "viewBox", "0 0 " + F(width) + " " + F(height));
            builder.AddAttribute(6, "style", "display:block;user-select:none");
            builder.AddAttribute(7, "role", "img");
            builder.AddAttribute(8, "aria-label", chart.Title);

            builder.OpenElement(9, "rect");
            builder.AddAttribute(10, "id", chart.ID + "_ChartBorder");
            builder.AddAttribute(11, "x", "0");
            builder.AddAttribute(12, "y", "0");
            builder.AddAttribute(13, "width", F(width));
            builder.AddAttribute(14, "height", F(height));
            builder.AddAttribute(15, "fill", string.IsNullOrEmpty(chart.Background) ? "transparent" : chart.Background);
            builder.CloseElement();

            if (!string.IsNullOrEmpty(chart.Title))
            {
                builder.OpenRegion(16);
                Text(builder, width / 2, titleY, chart.Title, "middle", FontStyle(chart.TitleStyle?.FontFamily, chart.TitleStyle?.Size, chart.TitleStyle?.FontWeight ?? "600", chart.TitleStyle?.Color, "15px", "#333"), cssClass: "e-chart-title");
                builder.CloseRegion();
            }
            if (!string.IsNullOrEmpty(chart.SubTitle))
            {
                builder.OpenRegion(17);
                Text(builder, width / 2, subTitleY, chart.SubTitle, "middle", FontStyle(chart.SubTitleStyle?.FontFamily, chart.SubTitleStyle?.Size, chart.SubTitleStyle?.FontWeight, chart.SubTitleStyle?.Color, "12px", "#666"), cssClass: "e-chart-subtitle");
                builder.CloseRegion();
            }

            // Grid lines: the y axis's by default, the x axis's when given a width; minor ones between the major ticks.
            builder.OpenRegion(18);
            foreach (bool across in new[] { true, false })
            {
                ChartAxis axis = across ? vAxis : hAxis;
                var ticks = across ? vTicks : hTicks;
                Func<double, double> at = across ? vy : hx;
                void GridLine(double position, string color, double lineWidth, string dash)
                {
                    if (across)
                    {
                        Line(builder, left, position, left + plotWidth, position, color, lineWidth, dash);
                    }
                    else
                    {
                        Line(builder, position, top, position, top + plotHeight, color, lineWidth, dash);
                    }
                }
                int minor = axis?.MinorGridLines?.Width > 0 ? (int)MinorTicks(axis) : 0;
                for (int i = 0; i + 1 < ticks.Count && minor > 0; i++)
                {
                    for (int m = 1; m <= minor; m++)
                    {
                        GridLine(at(ticks[i].Value + ((ticks[i + 1].Value - ticks[i].Value) * m / (minor + 1))), string.IsNullOrEmpty(axis.MinorGridLines.Color) ? "#f0f0f0" : axis.MinorGridLines.Color, axis.MinorGridLines.Width, null);
                    }
                }
                // A plot's own value axis draws major grid lines unless their width is 0. The
                // other axis draws them only when its MajorGridLines width is set above zero.
                // Syncfusion draws major grid lines on both axes by default, and a width of 0 is
                // what turns them off.
                if (across != bars ? axis?.MajorGridLines?.Width != 0 : axis?.MajorGridLines?.Width > 0)
                {
                    string gridColor = string.IsNullOrEmpty(axis?.MajorGridLines?.Color) ? "#e0e0e0" : axis.MajorGridLines.Color;
                    foreach (var tick in ticks)
                    {
                        GridLine(at(tick.Value), gridColor, axis?.MajorGridLines?.Width ?? 1, axis?.MajorGridLines?.DashArray);
                    }
                }
            }
            builder.CloseRegion();

            // Plot area border (its id lets page scripts find the plot area).
            builder.OpenElement(19, "rect");
            builder.AddAttribute(20, "id", chart.ID + "_ChartAreaBorder");
            builder.AddAttribute(21, "class", "e-chart-area-border");
            builder.AddAttribute(22, "x", F(left));
            builder.AddAttribute(23, "y", F(top));
            builder.AddAttribute(24, "width", F(plotWidth));
            builder.AddAttribute(25, "height", F(plotHeight));
            builder.AddAttribute(26, "fill", "transparent");
            builder.AddAttribute(27, "stroke", string.IsNullOrEmpty(chart.AreaBorder?.Color) ? "#cccccc" : chart.AreaBorder.Color);
            builder.AddAttribute(28, "stroke-width", F(chart.AreaBorder?.Width ?? 0.5));
            builder.CloseElement();

            // Axes.
            builder.OpenRegion(29);
            if (xVisible)
            {
                string lineColor = string.IsNullOrEmpty(hAxis?.LineStyle?.Color) ? "#b5b5b5" : hAxis.LineStyle.Color;
                Line(builder, left, top + plotHeight, left + plotWidth, top + plotHeight, lineColor, hAxis?.LineStyle?.Width ?? 1, hAxis?.LineStyle?.DashArray);
                string labelStyle = FontStyle(hAxis?.LabelStyle?.FontFamily, hAxis?.LabelStyle?.Size, hAxis?.LabelStyle?.FontWeight, hAxis?.LabelStyle?.Color, "12px", "#686868");
                foreach (var tick in hTicks)
                {
                    double x = hx(tick.Value);
                    Line(builder, x, top + plotHeight, x, top + plotHeight + 5, lineColor, 1);
                    if (string.IsNullOrEmpty(tick.Text))
                    {
                        continue;
                    }
                    double half = TextWidth(tick.Text, labelSizeX) / 2;
                    EdgeLabelPlacement edge = hAxis?.EdgeLabelPlacement ?? EdgeLabelPlacement.None;
                    if (edge == EdgeLabelPlacement.Shift)
                    {
                        x = Math.Clamp(x, half, width - half);
                    }
                    else if (edge == EdgeLabelPlacement.Hide && (x - half < 0 || x + half > width))
                    {
                        continue;
                    }
                    Text(builder, x, top + plotHeight + 8 + labelSizeX, tick.Text, "middle", labelStyle, cssClass: "e-axis-label");
                }
                if (!string.IsNullOrEmpty(hAxis?.Title))
                {
                    Text(builder, left + (plotWidth / 2), top + plotHeight + 14 + labelSizeX + axisTitleSizeX, hAxis.Title, "middle",
                        FontStyle(hAxis.TitleStyle?.FontFamily, hAxis.TitleStyle?.Size, hAxis.TitleStyle?.FontWeight, hAxis.TitleStyle?.Color, "13px", "#424242"), cssClass: "e-axis-title");
                }
            }
            if (yVisible)
            {
                string lineColor = string.IsNullOrEmpty(vAxis?.LineStyle?.Color) ? "#b5b5b5" : vAxis.LineStyle.Color;
                Line(builder, left, top, left, top + plotHeight, lineColor, vAxis?.LineStyle?.Width ?? 1, vAxis?.LineStyle?.DashArray);
                string labelStyle = FontStyle(vAxis?.LabelStyle?.FontFamily, vAxis?.LabelStyle?.Size, vAxis?.LabelStyle?.FontWeight, vAxis?.LabelStyle?.Color, "12px", "#686868");
                foreach (var tick in vTicks)
                {
                    double y = vy(tick.Value);
                    Line(builder, left - 5, y, left, y, lineColor, 1);
                    if (!string.IsNullOrEmpty(tick.Text))
                    {
                        Text(builder, left - 8, y + (labelSizeY / 3), tick.Text, "end", labelStyle, cssClass: "e-axis-label");
                    }
                }
                if (!string.IsNullOrEmpty(vAxis?.Title))
                {
                    double x = marginLeft + axisTitleSizeY;
                    double y = top + (plotHeight / 2);
                    Text(builder, x, y, vAxis.Title, "middle",
                        FontStyle(vAxis.TitleStyle?.FontFamily, vAxis.TitleStyle?.Size, vAxis.TitleStyle?.FontWeight, vAxis.TitleStyle?.Color, "13px", "#424242"),
                        "rotate(-90 " + F(x) + " " + F(y) + ")", "e-axis-title");
                }
            }
            builder.CloseRegion();

            // Series, clipped to the plot area.
            string clipId = chart.ID + "_ChartAreaClipRect";
            builder.OpenElement(30, "clipPath");
            builder.AddAttribute(31, "id", clipId);
            builder.OpenElement(32, "rect");
            builder.AddAttribute(33, "x", F(left));
            builder.AddAttribute(34, "y", F(top));
            builder.AddAttribute(35, "width", F(plotWidth));
            builder.AddAttribute(36, "height", F(plotHeight));
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(37, "g");
            builder.AddAttribute(38, "id", chart.ID + "SeriesCollection");
            builder.AddAttribute(39, "clip-path", "url(#" + clipId + ")");
            int index = 0;
            // Columns and bars stand side by side at an x, one slot a series, all stacked ones in one slot.
            var slots = series.Where(item => IsColumn(item.Type)).Select(item => IsStacked(item.Type) ? null : item).Distinct().ToList();
            var labels = new List<(double X, double Y, string Text)>();
            foreach (ChartSeries item in series)
            {
                builder.OpenRegion(40 + index);
                RenderSeries(builder, item, index, points[item], px, py, yScale, xValues, (bars ? plotHeight : plotWidth) / Math.Max(xSpan, double.Epsilon), slots.IndexOf(IsStacked(item.Type) ? null : item), slots.Count, labels);
                builder.CloseRegion();
                index++;
            }
            builder.CloseElement();

            // Data labels, outside the clip so that a label past a column's end shows.
            builder.OpenRegion(999);
            foreach (var label in labels)
            {
                Text(builder, label.X, label.Y, label.Text, "middle", "font-size:11px;fill:#424242", cssClass: "e-data-label");
            }
            builder.CloseRegion();

            if (legend)
            {
                builder.OpenRegion(1000);
                bool column = legendSide is LegendPosition.Left or LegendPosition.Right;
                RenderLegend(builder, series, column, legendSide == LegendPosition.Left ? chart.Margin?.Left ?? 10 : width - marginRight + 4, column ? top + (plotHeight / 2) : legendY);
                builder.CloseRegion();
            }
            builder.CloseElement();
        }

        /// <summary>The visible points the tooltip can show: position, series name and the x and y texts (at most 1500).</summary>
        private List<object[]> TooltipPoints(List<ChartSeries> series, Dictionary<ChartSeries, List<Point>> points, Func<double, double> px, Func<double, double> py, ChartAxis xAxis, double left, double top, double width, double height, bool bars)
        {
            var result = new List<object[]>();
            foreach (ChartSeries item in series.Where(item => item.EnableTooltip))
            {
                foreach (Point point in points[item])
                {
                    // Tooltip data is collected once per render, and only the first 1500 points
                    // inside the plot area can show a tooltip. Syncfusion's tooltip finds the
                    // nearest point of any series when the pointer moves and has no such count
                    // limit.
                    if (result.Count >= 1500)
                    {
                        return result;
                    }
                    double x = px(point.X);
                    double y = py(double.IsFinite(point.High) ? point.High : point.Y);
                    if (bars)
                    {
                        (x, y) = (y, x);
                    }
                    if (!double.IsFinite(x) || !double.IsFinite(y) || x < left || x > left + width || y < top || y > top + height)
                    {
                        continue;
                    }
                    string xText = Label(xAxis, point.X) ?? F(point.X);
                    string yText = Math.Round(point.Y, 4).ToString(CultureInfo.CurrentCulture);
                    result.Add(new object[] { Math.Round(x, 1), Math.Round(y, 1), item.Name ?? string.Empty, xText, yText, chart.SeriesColor(item) });
                }
            }
            return result;
        }

        private static bool IsBar(ChartSeriesType type) => type is ChartSeriesType.Bar or ChartSeriesType.StackingBar or ChartSeriesType.StackingBar100;

        private static bool IsColumn(ChartSeriesType type) => IsBar(type) || type is ChartSeriesType.Column or ChartSeriesType.StackingColumn or ChartSeriesType.StackingColumn100;

        private static bool IsStacked(ChartSeriesType type) => type.ToString().StartsWith("Stacking", StringComparison.Ordinal);

        private static double MinorTicks(ChartAxis axis) => axis is ChartPrimaryXAxis x ? x.MinorTicksPerInterval : (axis as ChartPrimaryYAxis)?.MinorTicksPerInterval ?? 0;

        /// <summary>
        /// Gives each point of a stacked series the Low and High its value spans on the stack of the
        /// series before it at its x (positive and negative values stack apart), in percent of the
        /// x's total for the 100% types.
        /// </summary>
        private static void Stack(List<ChartSeries> series, Dictionary<ChartSeries, List<Point>> points)
        {
            var stacked = series.Where(item => IsStacked(item.Type)).ToList();
            var valid = stacked.SelectMany(item => points[item]).Where(point => double.IsFinite(point.X) && double.IsFinite(point.Y)).ToHashSet();
            var totals = valid.GroupBy(point => point.X).ToDictionary(group => group.Key, group => group.Sum(point => Math.Abs(point.Y)));
            var ends = new Dictionary<(bool, double), double>();
            foreach (ChartSeries item in stacked)
            {
                bool percent = item.Type.ToString().EndsWith("100", StringComparison.Ordinal);
                foreach (Point point in points[item].Where(valid.Contains))
                {
                    double value = !percent ? point.Y : totals[point.X] > 0 ? point.Y / totals[point.X] * 100 : 0;
                    point.Low = ends.GetValueOrDefault((value >= 0, point.X));
                    point.High = ends[(value >= 0, point.X)] = point.Low + value;
                }
            }
        }

        private static double MinSpacing(List<double> values)
        {
            var sorted = values.Distinct().OrderBy(value => value).ToList();
            double spacing = double.PositiveInfinity;
            for (int i = 1; i < sorted.Count; i++)
            {
                spacing = Math.Min(spacing, sorted[i] - sorted[i - 1]);
            }
            return double.IsFinite(spacing) && spacing > 0 ? spacing : 1;
        }

        private void RenderSeries(RenderTreeBuilder builder, ChartSeries series, int index, List<Point> points, Func<double, double> px, Func<double, double> py, SfChart.AxisScale yScale, List<double> allX, double pixelsPerX, int slot, int slotCount, List<(double X, double Y, string Text)> labels)
        {
            bool stacked = IsStacked(series.Type);
            bool bar = IsBar(series.Type);
            ChartDataLabel dataLabel = series.Marker?.DataLabel?.Visible == true ? series.Marker.DataLabel : null;
            void AddLabel(Point point, double x, double y) => labels.Add((x, y + 4, Math.Round(point.Y, 4).ToString(CultureInfo.CurrentCulture)));
            string color = chart.SeriesColor(series);
            string opacity = F(series.Opacity);
            // A stacked line or area is drawn at its stacked values; its labels still show its own.
            var drawn = stacked ? points.Select(point => new Point { X = point.X, Y = point.High, Color = point.Color }).ToList() : points;
            builder.OpenElement(0, "g");
            builder.AddAttribute(1, "id", chart.ID + "SeriesGroup" + index);
            builder.AddAttribute(2, "class", "e-series e-series-" + series.Type.ToString().ToLowerInvariant());
            switch (series.Type)
            {
                case ChartSeriesType.Column:
                case ChartSeriesType.Bar:
                case ChartSeriesType.StackingColumn:
                case ChartSeriesType.StackingColumn100:
                case ChartSeriesType.StackingBar:
                case ChartSeriesType.StackingBar100:
                    double spacing = MinSpacing(allX.Count > 0 ? allX : points.Select(point => point.X).ToList());
                    double groupWidth = Math.Max(1, spacing * pixelsPerX * Math.Clamp(series.ColumnWidth, 0, 1));
                    double columnWidth = groupWidth / Math.Max(1, slotCount);
                    double zero = Math.Clamp(0, yScale.VisibleMin, yScale.VisibleMax);
                    var paths = new Dictionary<string, StringBuilder>();
                    foreach (Point point in points.Where(point => double.IsFinite(point.X) && double.IsFinite(point.Y)))
                    {
                        // x runs across the column (up the bar), y from its base to its end.
                        double x = px(point.X) - (groupWidth / 2) + (Math.Max(0, slot) * columnWidth);
                        double baseline = py(stacked ? point.Low : zero);
                        double y = py(stacked ? point.High : point.Y);
                        string fill = string.IsNullOrEmpty(point.Color) ? color : point.Color;
                        if (!paths.TryGetValue(fill, out StringBuilder path))
                        {
                            path = paths[fill] = new StringBuilder();
                        }
                        // A bar is a column with its x and y swapped.
                        var (cornerX, cornerY, sizeX, sizeY) = (x, Math.Min(y, baseline), columnWidth, Math.Abs(baseline - y));
                        if (bar)
                        {
                            (cornerX, cornerY, sizeX, sizeY) = (cornerY, cornerX, sizeY, sizeX);
                        }
                        path.Append('M').Append(F(cornerX)).Append(' ').Append(F(cornerY))
                            .Append('h').Append(F(sizeX)).Append('v').Append(F(sizeY)).Append('h').Append(F(-sizeX)).Append('Z');
                        if (dataLabel != null)
                        {
                            // Outer past the end, Top inside the end, Middle halfway, Bottom inside the base.
                            double room = bar ? (TextWidth(F(point.Y), 11) / 2) + 4 : 10;
                            double direction = Math.Sign(y - baseline);
                            double along = dataLabel.Position switch
                            {
                                LabelPosition.Top => y - (direction * room),
                                LabelPosition.Middle => (y + baseline) / 2,
                                LabelPosition.Bottom => baseline + (direction * room),
                                _ => y + (direction * room),
                            };
                            double across = x + (columnWidth / 2);
                            AddLabel(point, bar ? along : across, bar ? across : along);
                        }
                    }
                    foreach (var pair in paths)
                    {
                        builder.OpenElement(3, "path");
                        builder.AddAttribute(4, "d", pair.Value.ToString());
                        builder.AddAttribute(5, "fill", pair.Key);
                        builder.AddAttribute(6, "opacity", opacity);
                        builder.AddAttribute(7, "stroke", series.Border?.Width > 0 ? (series.Border.Color ?? color) : null);
                        builder.AddAttribute(8, "stroke-width", series.Border?.Width > 0 ? F(series.Border.Width) : null);
                        builder.CloseElement();
                    }
                    break;
                case ChartSeriesType.Area:
                case ChartSeriesType.RangeArea:
                case ChartSeriesType.StackingArea:
                case ChartSeriesType.StackingArea100:
                    // A stacked area fills between the stack below it (Low) and its own top (High).
                    bool isRange = series.Type == ChartSeriesType.RangeArea || stacked;
                    foreach (List<Point> segment in Segments(points, isRange))
                    {
                        var area = new StringBuilder();
                        double areaBase = py(Math.Clamp(0, yScale.VisibleMin, yScale.VisibleMax));
                        for (int i = 0; i < segment.Count; i++)
                        {
                            area.Append(i == 0 ? 'M' : 'L').Append(F(px(segment[i].X))).Append(' ').Append(F(py(isRange ? segment[i].High : segment[i].Y)));
                        }
                        for (int i = segment.Count - 1; i >= 0; i--)
                        {
                            area.Append('L').Append(F(px(segment[i].X))).Append(' ').Append(F(isRange ? py(segment[i].Low) : areaBase));
                        }
                        area.Append('Z');
                        builder.OpenElement(9, "path");
                        builder.AddAttribute(10, "d", area.ToString());
                        builder.AddAttribute(11, "fill", color);
                        builder.AddAttribute(12, "opacity", opacity);
                        builder.AddAttribute(13, "stroke", series.Border?.Width > 0 ? (series.Border.Color ?? color) : null);
                        builder.AddAttribute(14, "stroke-width", series.Border?.Width > 0 ? F(series.Border.Width) : null);
                        builder.CloseElement();
                    }
                    break;
                case ChartSeriesType.Scatter:
                    break;
                default:
                    // Every series type not listed in the cases above goes to RenderLines. It is
                    // drawn as a polyline, or as a step line or spline for those two types.
                    // Syncfusion instead draws each of its other series types, such as Bubble or
                    // Candle, with its own shape.
                    RenderLines(builder, series, drawn, px, py, color, opacity);
                    break;
            }
            if (dataLabel != null && !IsColumn(series.Type))
            {
                for (int i = 0; i < points.Count; i++)
                {
                    if (double.IsFinite(drawn[i].X) && double.IsFinite(drawn[i].Y))
                    {
                        AddLabel(points[i], px(drawn[i].X), py(drawn[i].Y) - 10);
                    }
                }
            }
            ChartMarker marker = series.Marker;
            bool scatter = series.Type == ChartSeriesType.Scatter;
            if (scatter || (marker != null && marker.Visible))
            {
                double markerWidth = marker?.Width ?? 5;
                double markerHeight = marker?.Height ?? 5;
                if (markerWidth > 0 && markerHeight > 0)
                {
                    RenderMarkers(builder, series, drawn, px, py, color, marker, markerWidth, markerHeight, scatter);
                }
            }
            builder.CloseElement();
        }

        private static IEnumerable<List<Point>> Segments(List<Point> points, bool range)
        {
            var segment = new List<Point>();
            foreach (Point point in points)
            {
                bool valid = double.IsFinite(point.X) && (range ? double.IsFinite(point.High) && double.IsFinite(point.Low) : double.IsFinite(point.Y));
                if (valid)
                {
                    segment.Add(point);
                }
                else if (segment.Count > 0)
                {
                    yield return segment;
                    segment = new List<Point>();
                }
            }
            if (segment.Count > 0)
            {
                yield return segment;
            }
        }

        private static void RenderLines(RenderTreeBuilder builder, ChartSeries series, List<Point> points, Func<double, double> px, Func<double, double> py, string color, string opacity)
        {
            double strokeWidth = series.Width;
            if (strokeWidth <= 0)
            {
                return;
            }
            bool colored = !string.IsNullOrEmpty(series.PointColorMapping) && points.Any(point => !string.IsNullOrEmpty(point.Color));
            foreach (List<Point> segment in Segments(points, false))
            {
                if (colored)
                {
                    // Runs of segments with the same colour become one polyline; a segment takes the colour of its end point.
                    int start = 0;
                    while (start < segment.Count - 1)
                    {
                        string runColor = segment[start + 1].Color ?? color;
                        int end = start + 1;
                        while (end + 1 < segment.Count && (segment[end + 1].Color ?? color) == runColor)
                        {
                            end++;
                        }
                        var run = new StringBuilder();
                        for (int i = start; i <= end; i++)
                        {
                            run.Append(F(px(segment[i].X))).Append(',').Append(F(py(segment[i].Y))).Append(' ');
                        }
                        Polyline(builder, run.ToString(), runColor, strokeWidth, opacity);
                        start = end;
                    }
                    continue;
                }
                if (series.Type == ChartSeriesType.Spline && segment.Count > 2)
                {
                    var path = new StringBuilder();
                    path.Append('M').Append(F(px(segment[0].X))).Append(' ').Append(F(py(segment[0].Y)));
                    for (int i = 0; i < segment.Count - 1; i++)
                    {
                        Point p0 = segment[Math.Max(0, i - 1)];
                        Point p1 = segment[i];
                        Point p2 = segment[i + 1];
                        Point p3 = segment[Math.Min(segment.Count - 1, i + 2)];
                        double c1x = px(p1.X) + ((px(p2.X) - px(p0.X)) / 6);
                        double c1y = py(p1.Y) + ((py(p2.Y) - py(p0.Y)) / 6);
                        double c2x = px(p2.X) - ((px(p3.X) - px(p1.X)) / 6);
                        double c2y = py(p2.Y) - ((py(p3.Y) - py(p1.Y)) / 6);
                        path.Append('C').Append(F(c1x)).Append(' ').Append(F(c1y)).Append(' ').Append(F(c2x)).Append(' ').Append(F(c2y)).Append(' ').Append(F(px(p2.X))).Append(' ').Append(F(py(p2.Y)));
                    }
                    builder.OpenElement(0, "path");
                    builder.AddAttribute(1, "d", path.ToString());
                    builder.AddAttribute(2, "fill", "none");
                    builder.AddAttribute(3, "stroke", color);
                    builder.AddAttribute(4, "stroke-width", F(strokeWidth));
                    builder.AddAttribute(5, "opacity", opacity);
                    builder.CloseElement();
                    continue;
                }
                var line = new StringBuilder();
                for (int i = 0; i < segment.Count; i++)
                {
                    if (series.Type == ChartSeriesType.StepLine && i > 0)
                    {
                        line.Append(F(px(segment[i].X))).Append(',').Append(F(py(segment[i - 1].Y))).Append(' ');
                    }
                    line.Append(F(px(segment[i].X))).Append(',').Append(F(py(segment[i].Y))).Append(' ');
                }
                Polyline(builder, line.ToString(), color, strokeWidth, opacity);
            }
        }

        private static void Polyline(RenderTreeBuilder builder, string points, string color, double strokeWidth, string opacity)
        {
            builder.OpenElement(0, "polyline");
            builder.AddAttribute(1, "points", points);
            builder.AddAttribute(2, "fill", "none");
            builder.AddAttribute(3, "stroke", color);
            builder.AddAttribute(4, "stroke-width", F(strokeWidth));
            builder.AddAttribute(5, "stroke-linejoin", "round");
            builder.AddAttribute(6, "opacity", opacity);
            builder.CloseElement();
        }

        private static void RenderMarkers(RenderTreeBuilder builder, ChartSeries series, List<Point> points, Func<double, double> px, Func<double, double> py, string color, ChartMarker marker, double w, double h, bool scatter)
        {
            ChartShape shape = marker?.Shape ?? ChartShape.Circle;
            if (shape == ChartShape.None)
            {
                return;
            }
            bool filled = scatter || (marker?.IsFilled ?? false);
            string defaultFill = filled ? color : "#ffffff";
            var paths = new Dictionary<string, StringBuilder>();
            foreach (Point point in points.Where(point => double.IsFinite(point.X) && double.IsFinite(point.Y)))
            {
                double x = px(point.X);
                double y = py(point.Y);
                string fill = !string.IsNullOrEmpty(marker?.Fill) ? marker.Fill : (!string.IsNullOrEmpty(point.Color) && filled ? point.Color : defaultFill);
                if (!paths.TryGetValue(fill, out StringBuilder path))
                {
                    path = paths[fill] = new StringBuilder();
                }
                double hw = w / 2;
                double hh = h / 2;
                switch (shape)
                {
                    case ChartShape.Rectangle:
                        path.Append('M').Append(F(x - hw)).Append(' ').Append(F(y - hh)).Append('h').Append(F(w)).Append('v').Append(F(h)).Append('h').Append(F(-w)).Append('Z');
                        break;
                    case ChartShape.Triangle:
                        path.Append('M').Append(F(x)).Append(' ').Append(F(y - hh)).Append('L').Append(F(x + hw)).Append(' ').Append(F(y + hh)).Append('L').Append(F(x - hw)).Append(' ').Append(F(y + hh)).Append('Z');
                        break;
                    case ChartShape.InvertedTriangle:
                        path.Append('M').Append(F(x)).Append(' ').Append(F(y + hh)).Append('L').Append(F(x + hw)).Append(' ').Append(F(y - hh)).Append('L').Append(F(x - hw)).Append(' ').Append(F(y - hh)).Append('Z');
                        break;
                    case ChartShape.Diamond:
                        path.Append('M').Append(F(x)).Append(' ').Append(F(y - hh)).Append('L').Append(F(x + hw)).Append(' ').Append(F(y)).Append('L').Append(F(x)).Append(' ').Append(F(y + hh)).Append('L').Append(F(x - hw)).Append(' ').Append(F(y)).Append('Z');
                        break;
                    case ChartShape.Cross:
                        path.Append('M').Append(F(x - hw)).Append(' ').Append(F(y - hh)).Append('L').Append(F(x + hw)).Append(' ').Append(F(y + hh)).Append('M').Append(F(x + hw)).Append(' ').Append(F(y - hh)).Append('L').Append(F(x - hw)).Append(' ').Append(F(y + hh));
                        break;
                    case ChartShape.HorizontalLine:
                        path.Append('M').Append(F(x - hw)).Append(' ').Append(F(y)).Append('h').Append(F(w));
                        break;
                    case ChartShape.VerticalLine:
                        path.Append('M').Append(F(x)).Append(' ').Append(F(y - hh)).Append('v').Append(F(h));
                        break;
                    case ChartShape.Pentagon:
                        for (int i = 0; i < 5; i++)
                        {
                            double angle = (-Math.PI / 2) + (i * 2 * Math.PI / 5);
                            path.Append(i == 0 ? 'M' : 'L').Append(F(x + (hw * Math.Cos(angle)))).Append(' ').Append(F(y + (hh * Math.Sin(angle))));
                        }
                        path.Append('Z');
                        break;
                    default:
                        path.Append('M').Append(F(x - hw)).Append(' ').Append(F(y)).Append('a').Append(F(hw)).Append(' ').Append(F(hh)).Append(" 0 1 0 ").Append(F(w)).Append(" 0a")
                            .Append(F(hw)).Append(' ').Append(F(hh)).Append(" 0 1 0 ").Append(F(-w)).Append(" 0");
                        break;
                }
            }
            string stroke = !string.IsNullOrEmpty(marker?.Border?.Color) ? marker.Border.Color : color;
            double strokeWidth = marker?.Border?.Width ?? 1;
            foreach (var pair in paths)
            {
                builder.OpenElement(0, "path");
                builder.AddAttribute(1, "class", "e-chart-marker");
                builder.AddAttribute(2, "d", pair.Value.ToString());
                builder.AddAttribute(3, "fill", pair.Key);
                builder.AddAttribute(4, "stroke", stroke);
                builder.AddAttribute(5, "stroke-width", F(strokeWidth));
                builder.AddAttribute(6, "opacity", F(series.Opacity));
                builder.CloseElement();
            }
        }

        /// <summary>Draws the legend in a row centred across the chart at y, or (column) from x in a column centred on y.</summary>
        private void RenderLegend(RenderTreeBuilder builder, List<ChartSeries> series, bool column, double x, double y)
        {
            var named = series.Where(item => !string.IsNullOrEmpty(item.Name)).ToList();
            double total = named.Sum(item => 20 + TextWidth(item.Name, 12) + 12);
            x = column ? x : Math.Max(4, (width - total) / 2);
            y = column ? y - (named.Count * 9) + 14 : y;
            builder.OpenElement(0, "g");
            builder.AddAttribute(1, "class", "e-chart-legend");
            foreach (ChartSeries item in named)
            {
                builder.OpenElement(2, "rect");
                builder.AddAttribute(3, "x", F(x));
                builder.AddAttribute(4, "y", F(y - 10));
                builder.AddAttribute(5, "width", "10");
                builder.AddAttribute(6, "height", "10");
                builder.AddAttribute(7, "fill", chart.SeriesColor(item));
                builder.CloseElement();
                Text(builder, x + 14, y, item.Name, "start", "font-size:12px;fill:#424242");
                x += column ? 0 : 20 + TextWidth(item.Name, 12) + 12;
                y += column ? 18 : 0;
            }
            builder.CloseElement();
        }
    }
}
