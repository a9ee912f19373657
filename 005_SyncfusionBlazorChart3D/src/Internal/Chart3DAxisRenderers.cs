/*
 * The typed axis renderers: numeric, date-time, category, date-time category and logarithmic.
 * Each computes its interval from the range, pads the range as the axis' range padding asks, and
 * generates its visible labels (value, text), then measures the widest label for the layout.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Syncfusion.Blazor.Chart3D.Internal
{
    /// <summary>
    /// Numeric axis: values map straight to positions, and labels fall on whole multiples of the
    /// interval that lie inside the visible range.
    /// </summary>
    public class Chart3DNumericAxisRenderer : Chart3DAxisRenderer
    {
        internal override double CalculateActualInterval(DoubleRange range)
        {
            // A positive, non-NaN Interval set on the axis is used as is. Otherwise, or when Axis
            // is null, the interval comes from the nice-interval helper applied to the range's
            // width.
            return Axis != null && !double.IsNaN(Axis.Interval) && Axis.Interval > 0 ? Axis.Interval : CalculateNumericNiceInterval(range.Delta);
        }

        /// <summary>None keeps the range; Round and Normal widen it to whole intervals (Normal adds an interval above a maximum that lands on one); Additional adds one interval on each side.</summary>
        protected override DoubleRange ApplyRangePadding(DoubleRange range, double interval)
        {
            // A fixed range is returned untouched, and so is any range when the interval is zero,
            // negative or NaN. Without that check the divisions below would produce infinities or
            // NaN.
            if (IsFixedRange() || interval <= 0 || double.IsNaN(interval))
            {
                return range;
            }
            double start = range.Start;
            double end = range.End;
            switch (GetRangePadding)
            {
                case ChartRangePadding.Additional:
                    start -= interval;
                    end += interval;
                    break;
                case ChartRangePadding.Round:
                    // Round example: range 3..17 with interval 5 becomes floor(0.6)*5 = 0 to
                    // ceil(3.4)*5 = 20.
                    start = Math.Floor(start / interval) * interval;
                    end = Math.Ceiling(end / interval) * interval;
                    break;
                case ChartRangePadding.Normal:
                    start = Math.Floor(start / interval) * interval;
                    double rounded = Math.Ceiling(end / interval) * interval;
                    // Normal example with interval 5: an end of 17 rounds to 20. An end of 20 is
                    // already on a multiple, so it becomes 25. An end of 0, or any end on a 100%
                    // stacked axis, is not extended.
                    end = rounded == end && end != 0 && !IsStack100 ? end + interval : rounded;
                    break;
            }
            // Each side is padded only when the user left it open. An explicit Minimum keeps the
            // original start, and an explicit Maximum keeps the original end.
            return new DoubleRange(Axis?.Minimum != null ? range.Start : start, Axis?.Maximum != null ? range.End : end);
        }

        internal override void GenerateVisibleLabels()
        {
            base.GenerateVisibleLabels();
            VisibleLabels = new List<Chart3DVisibleLabels>();
            // Falls back to a step of 1 when the visible interval is unusable. This keeps the loop
            // below from never advancing.
            double interval = VisibleInterval > 0 && !double.IsNaN(VisibleInterval) ? VisibleInterval : 1;
            // The small tolerance keeps float noise from skipping the first tick. A start of
            // 10.0000000001 with interval 5 gives ceil(2.00000000002 - 1e-9) = 2, so the first
            // label is 10, not 15.
            double start = Math.Ceiling((VisibleRange.Start / interval) - 1e-9) * interval;
            // The end bound is widened by a fraction of the interval, so the last tick survives
            // the error that builds up from repeated additions.
            for (double value = start; value <= VisibleRange.End + (interval * 1e-9); value += interval)
            {
                // Rounding to ten decimals removes drift such as 0.30000000000000004. Adding 0.0
                // turns a negative zero into positive zero, so the label is never formatted as
                // "-0".
                double rounded = Math.Round(value, 10) + 0.0;
                TriggerLabelRender(rounded, FormatValue(rounded));
            }
            GetMaxLabelWidth();
        }

        internal override bool IsDefaultRenderer() => true;
    }

    /// <summary>
    /// Logarithmic axis: its range, interval and label positions are all exponents of the log base,
    /// and only the label text is raised back to real values.
    /// </summary>
    public class Chart3DLogarithmicAxisRenderer : Chart3DAxisRenderer
    {
        /// <summary>
        /// A base of 1 or less has no usable logarithm, so the axis falls back to base 10.
        /// </summary>
        private double LogBaseValue => Axis != null && Axis.LogBase > 1 ? Axis.LogBase : 10;

        internal override DoubleRange InitializeDoubleRange()
        {
            DoubleRange range = base.InitializeDoubleRange();
            // Zero or negative bounds have no logarithm. They are replaced by 1, which is exponent
            // 0.
            double min = range.Start <= 0 ? 1 : range.Start;
            double max = range.End <= 0 ? 1 : range.End;
            // Example, base 10 and data 3..250: log 3 = 0.48 floors to 0, and log 250 = 2.40 ceils
            // to 3. The exponent range is therefore 0..3, which covers 1..1000.
            Min = Math.Floor(Chart3DHelper.LogBase(min, LogBaseValue));
            Max = Math.Ceiling(Chart3DHelper.LogBase(max, LogBaseValue));
            // When all values share one decade, for example every value is 100, Min and Max would
            // both be 2. Max is then pushed to 3 so the range is never empty.
            Max = Max <= Min ? Min + 1 : Max;
            return new DoubleRange(Min, Max);
        }

        internal override double CalculateActualInterval(DoubleRange range)
        {
            // The automatic step is floored and kept at least 1, so labels land on whole powers of
            // the base.
            return Axis != null && !double.IsNaN(Axis.Interval) && Axis.Interval > 0 ? Axis.Interval : Math.Max(1, Math.Floor(CalculateNumericNiceInterval(range.Delta)));
        }

        internal override void GenerateVisibleLabels()
        {
            base.GenerateVisibleLabels();
            VisibleLabels = new List<Chart3DVisibleLabels>();
            double interval = VisibleInterval > 0 ? VisibleInterval : 1;
            for (double value = VisibleRange.Start; value <= VisibleRange.End + 1e-9; value += interval)
            {
                // The label's position stays the exponent, while its text is base^value. For
                // example, exponent 2 in base 10 is formatted from 100.
                TriggerLabelRender(value, FormatValue(Math.Pow(LogBaseValue, value)));
            }
            GetMaxLabelWidth();
        }
    }

    /// <summary>
    /// Category axis: positions are indices into Labels, so point values are category numbers
    /// rather than data values.
    /// </summary>
    public class Chart3DCategoryAxisRenderer : Chart3DAxisRenderer
    {
        internal override double CalculateActualInterval(DoubleRange range)
        {
            // A user interval is rounded up to whole categories, so 1.5 becomes 2. The automatic
            // step is the range width over the desired label count, rounded up and at least 1. A
            // width of 11 with 5 desired labels gives ceil(2.2) = 3.
            return Axis != null && !double.IsNaN(Axis.Interval) && Axis.Interval > 0 ? Math.Ceiling(Axis.Interval) : Math.Max(1, Math.Ceiling(range.Delta / GetActualDesiredIntervalsCount()));
        }

        /// <summary>Labels sit between ticks: half a category is added on each side.</summary>
        protected override DoubleRange ApplyRangePadding(DoubleRange range, double interval)
        {
            if (IsFixedRange())
            {
                return range;
            }
            // A missing Axis is treated as BetweenTicks.
            bool betweenTicks = Axis == null || Axis.LabelPlacement == Syncfusion.Blazor.Common.Enums.LabelPlacement.BetweenTicks;
            // Categories 0..4 become the range -0.5..4.5, so each category sits centred in its own
            // slot.
            return betweenTicks ? new DoubleRange(range.Start - 0.5, range.End + 0.5) : range;
        }

        internal override void GenerateVisibleLabels()
        {
            base.GenerateVisibleLabels();
            VisibleLabels = new List<Chart3DVisibleLabels>();
            // The step is rounded to a whole number of categories and never drops below 1.
            int interval = (int)Math.Max(1, Math.Round(VisibleInterval));
            // Ceiling turns a padded start of -0.5 into index 0. Indices outside Labels are
            // skipped rather than shown.
            for (int index = (int)Math.Ceiling(VisibleRange.Start); index <= VisibleRange.End; index += interval)
            {
                if (index >= 0 && index < Labels.Count)
                {
                    TriggerLabelRender(index, LabelText(Labels[index]));
                }
            }
            GetMaxLabelWidth();
        }

        /// <summary>
        /// A null label renders as empty text. The date-time category axis overrides this to format
        /// the label as a date.
        /// </summary>
        internal virtual string LabelText(string label) => label ?? string.Empty;

        internal override bool IsCategory() => true;

        internal override object GetAxisData(double pointValue)
        {
            // A point value is rounded to the nearest category. A value with no matching label is
            // returned as the number itself.
            int index = (int)Math.Round(pointValue);
            return index >= 0 && index < Labels.Count ? Labels[index] : pointValue;
        }

        internal override object GetFormatText(object pointValue) => pointValue;
    }

    /// <summary>
    /// Category axis whose labels are stored as numeric time strings and displayed as formatted
    /// dates.
    /// </summary>
    public class Chart3DDateTimeCategoryAxisRenderer : Chart3DCategoryAxisRenderer
    {
        /// <summary>The .NET date format of the labels: the axis' label format, or a short date.</summary>
        internal string CustomFormat()
        {
            // LabelFormat takes precedence over Format. When both are empty, the current culture's
            // short date pattern is used; otherwise the chosen format goes through
            // SfChart3D.GetFormat.
            string format = !string.IsNullOrEmpty(Axis?.LabelFormat) ? Axis.LabelFormat : Axis?.Format;
            return string.IsNullOrEmpty(format) ? CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern : SfChart3D.GetFormat(format);
        }

        internal override string LabelText(string label)
        {
            // The label is parsed with the invariant culture, so the stored number reads the same
            // under any locale. Only the displayed date uses the current culture, and a label that
            // does not parse is shown unchanged.
            return double.TryParse(label, NumberStyles.Float, CultureInfo.InvariantCulture, out double time)
                ? Chart3DHelper.FromTime(time).ToString(CustomFormat(), CultureInfo.CurrentCulture)
                : label ?? string.Empty;
        }

        internal override object GetFormatText(object pointValue)
        {
            return pointValue is DateTime date ? date.ToString(CustomFormat(), CultureInfo.CurrentCulture) : pointValue;
        }
    }

    public class Chart3DDateTimeAxisRenderer : Chart3DAxisRenderer
    {
        /// <summary>
        /// All spans are in milliseconds. Month and Year are averages; they are used to pick the
        /// unit and to step sub-month units, while Step moves years and months by the calendar.
        /// </summary>
        private const double Second = 1000;
        private const double Minute = 60 * Second;
        private const double Hour = 60 * Minute;
        private const double Day = 24 * Hour;
        private const double Month = 30.44 * Day;
        private const double Year = 365.25 * Day;

        /// <summary>The interval in the unit of ActualIntervalType; VisibleInterval and DateTimeInterval hold it in milliseconds.</summary>
        internal override double CalculateActualInterval(DoubleRange range)
        {
            double desired = GetActualDesiredIntervalsCount();
            double delta = range.Delta;
            IntervalType type = Axis?.IntervalType ?? IntervalType.Auto;
            if (type == IntervalType.Auto)
            {
                // Auto picks the largest unit that still fits the desired label count. Example
                // with 90 days and 5 labels: 0.25 years and 2.96 months both fall short of 5, and
                // 90 days does not, so the unit is Days.
                type = delta / Year >= desired ? IntervalType.Years : delta / Month >= desired ? IntervalType.Months : delta / Day >= desired ? IntervalType.Days
                    : delta / Hour >= desired ? IntervalType.Hours : delta / Minute >= desired ? IntervalType.Minutes : IntervalType.Seconds;
            }
            ActualIntervalType = type;
            double unit = UnitOf(type);
            // Continuing the example, the count is ceil(90 / 5) = 18 days, and DateTimeInterval
            // becomes 18 times Day in milliseconds. An explicit axis Interval is taken as a count
            // of the chosen unit.
            double interval = Axis != null && !double.IsNaN(Axis.Interval) && Axis.Interval > 0 ? Axis.Interval : Math.Max(1, Math.Ceiling(delta / unit / desired));
            DateTimeInterval = interval * unit;
            // The label format is chosen here, alongside the unit, so that GenerateVisibleLabels
            // formats with a pattern that matches the step.
            DateFormat = !string.IsNullOrEmpty(Axis?.LabelFormat) ? SfChart3D.GetFormat(Axis.LabelFormat) : DefaultFormat(type);
            return DateTimeInterval;
        }

        private static double UnitOf(IntervalType type) => type switch
        {
            IntervalType.Years => Year,
            IntervalType.Months => Month,
            IntervalType.Days => Day,
            IntervalType.Hours => Hour,
            IntervalType.Minutes => Minute,
            _ => Second,
        };

        private static string DefaultFormat(IntervalType type) => type switch
        {
            IntervalType.Years => "yyyy",
            IntervalType.Months => "MMM yyyy",
            IntervalType.Days => "MMM d",
            IntervalType.Hours => "HH:mm",
            IntervalType.Minutes => "HH:mm",
            _ => "HH:mm:ss",
        };

        protected override DoubleRange ApplyRangePadding(DoubleRange range, double interval)
        {
            // Only Additional pads a date-time range, by one interval on each side. Round and
            // Normal fall through and leave the range as it is.
            if (IsFixedRange() || GetRangePadding == ChartRangePadding.None)
            {
                return range;
            }
            return GetRangePadding == ChartRangePadding.Additional ? new DoubleRange(range.Start - interval, range.End + interval) : range;
        }

        private DateTime Step(DateTime date, double count)
        {
            // Years and months step by the calendar, so month lengths vary correctly. Their count
            // is truncated to a whole number, and smaller units add a fixed number of
            // milliseconds.
            return ActualIntervalType switch
            {
                IntervalType.Years => date.AddYears((int)count),
                IntervalType.Months => date.AddMonths((int)count),
                _ => date.AddMilliseconds(count * UnitOf(ActualIntervalType)),
            };
        }

        private DateTime AlignStart(DateTime date)
        {
            // Truncates the date to the start of the current unit and keeps its Kind. For Months,
            // any time within a month becomes midnight on that month's first day.
            return ActualIntervalType switch
            {
                IntervalType.Years => new DateTime(date.Year, 1, 1, 0, 0, 0, date.Kind),
                IntervalType.Months => new DateTime(date.Year, date.Month, 1, 0, 0, 0, date.Kind),
                IntervalType.Days => date.Date,
                IntervalType.Hours => new DateTime(date.Year, date.Month, date.Day, date.Hour, 0, 0, date.Kind),
                IntervalType.Minutes => new DateTime(date.Year, date.Month, date.Day, date.Hour, date.Minute, 0, date.Kind),
                _ => new DateTime(date.Year, date.Month, date.Day, date.Hour, date.Minute, date.Second, date.Kind),
            };
        }

        internal override void GenerateVisibleLabels()
        {
            base.GenerateVisibleLabels();
            VisibleLabels = new List<Chart3DVisibleLabels>();
            // Turns the millisecond interval back into a whole count of units, at least 1. In the
            // example above this is 18.
            double count = Math.Max(1, Math.Round(DateTimeInterval / UnitOf(ActualIntervalType)));
            DateTime date = AlignStart(Chart3DHelper.FromTime(VisibleRange.Start));
            // Aligning to the unit start can land before the visible range. In that case one step
            // moves the first label inside it.
            if (Chart3DHelper.GetTime(date) < VisibleRange.Start)
            {
                date = Step(date, count);
            }
            // The guard caps the loop at 500 labels, even when the range is huge for the chosen
            // unit.
            for (int guard = 0; Chart3DHelper.GetTime(date) <= VisibleRange.End && guard < 500; guard++)
            {
                // The label's position is the date's time number, and its text uses DateFormat in
                // the current culture.
                TriggerLabelRender(Chart3DHelper.GetTime(date), date.ToString(DateFormat, CultureInfo.CurrentCulture));
                date = Step(date, count);
            }
            GetMaxLabelWidth();
        }
    }
}
