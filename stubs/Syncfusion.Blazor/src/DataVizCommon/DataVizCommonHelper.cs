// Stand-in: Syncfusion.Blazor.DataVizCommon.DataVizCommonHelper (replaces the vendor's shared
// data-visualisation helpers): event raising, size strings ("50%", "300px") and data types.
using System.Globalization;

namespace Syncfusion.Blazor.DataVizCommon
{
    public static partial class DataVizCommonHelper
    {
        /// <summary>Raises an Action-style event when a handler is set.</summary>
        public static Task InvokeEvent<T>(Action<T> eventFn, T eventArgs)
        {
            eventFn?.Invoke(eventArgs);
            return Task.CompletedTask;
        }

        /// <summary>"50%" of 400 gives 200, "300px" or "300" gives 300; anything else gives NaN.</summary>
        public static double StringToNumber(string value, double containerSize)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return double.NaN;
            }
            value = value.Trim();
            if (value.EndsWith('%'))
            {
                return double.TryParse(value[..^1], NumberStyles.Float, CultureInfo.InvariantCulture, out double percent) ? containerSize * percent / 100 : double.NaN;
            }
            if (value.EndsWith("px", StringComparison.OrdinalIgnoreCase))
            {
                value = value[..^2];
            }
            return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double number) ? number : double.NaN;
        }

        /// <summary>The CLR type of a record's member (first non-null record), or null.</summary>
        public static Type FindDataType(IEnumerable<object> data, string fieldName)
        {
            object first = data?.FirstOrDefault(item => item != null && Data.DataUtil.GetObject(fieldName, item) != null);
            return first == null ? null : Data.DataUtil.GetObject(fieldName, first)?.GetType();
        }
    }
}
