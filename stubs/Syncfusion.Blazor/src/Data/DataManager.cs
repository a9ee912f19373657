// Stand-in: Syncfusion.Blazor.Data.DataManager, DataResult, Group<T> and DataUtil (replace the
// vendor's data layer). Only local data is served: ExecuteQuery/ExecuteLocal filter, sort, skip
// and take the Json list in memory. A remote adaptor is not available here.
using System.Collections;
using System.Globalization;
using Microsoft.AspNetCore.Components;

namespace Syncfusion.Blazor.Data
{
    /// <summary>The adaptors a DataManager may name; the stand-in runs every query locally.</summary>
    public enum Adaptors
    {
        BlazorAdaptor,
        JsonAdaptor,
        ODataAdaptor,
        ODataV4Adaptor,
        UrlAdaptor,
        WebApiAdaptor,
        CustomAdaptor,
    }

    public partial class DataManager
    {
        /// <summary>The local records.</summary>
        public IEnumerable<object> Json { get; set; }

        public string Url { get; set; }

        /// <summary>Null for plain local data.</summary>
        public object Adaptor { get; set; }

        public bool Offline { get; set; } = true;

        /// <summary>True when the DataManager was given by the user (an SfDataManager), false when built over a DataSource.</summary>
        public bool IsDataManager { get; set; }

        /// <summary>Raised before offline data is used.</summary>
        public EventCallback<object> IsOfflineData { get; set; }

        /// <summary>Runs the query over Json: a List&lt;T&gt;, or a DataResult when the query requires a count.</summary>
        public Task<object> ExecuteQuery<T>(Query query)
        {
            // ExecuteQuery reads only Json, so Url, Adaptor and Offline have no effect. A
            // DataManager that has a Url but no Json gives an empty list in this stub.
            // Syncfusion's DataManager instead sends the query to the remote service through its
            // adaptor.
            return Task.FromResult(ExecuteLocal<T>(query, Json));
        }

        public object ExecuteLocal(Query query, object dataSource)
        {
            return ExecuteLocal<object>(query, dataSource as IEnumerable);
        }

        private static object ExecuteLocal<T>(Query query, IEnumerable source)
        {
            IEnumerable<object> items = source?.Cast<object>() ?? Enumerable.Empty<object>();
            QueryModel model = query?.Queries ?? new QueryModel();
            // Only the where filters, sorts, skip, take and the count flag of the query are
            // applied. Grouping, search and aggregates are not, and the DataResult's Aggregates
            // stays null. Syncfusion's local execution applies these and returns grouped records
            // and aggregate values.
            foreach (WhereFilter filter in model.Where)
            {
                items = items.Where(item => DataUtil.Matches(item, filter)).ToList();
            }
            IOrderedEnumerable<object> ordered = null;
            foreach (Sort sort in model.Sorted)
            {
                bool descending = string.Equals(sort.Direction, "Descending", StringComparison.OrdinalIgnoreCase);
                Func<object, object> key = item => DataUtil.GetObject(sort.Name, item);
                ordered = ordered == null
                    ? (descending ? items.OrderByDescending(key, DataUtil.ValueComparer) : items.OrderBy(key, DataUtil.ValueComparer))
                    : (descending ? ordered.ThenByDescending(key, DataUtil.ValueComparer) : ordered.ThenBy(key, DataUtil.ValueComparer));
            }
            List<object> all = (ordered ?? items).ToList();
            IEnumerable<object> page = all;
            if (model.Skip > 0)
            {
                page = page.Skip(model.Skip);
            }
            if (model.Take > 0)
            {
                page = page.Take(model.Take);
            }
            List<T> result = page.OfType<T>().ToList();
            if (model.IsCountRequired)
            {
                return new DataResult { Result = result, Count = all.Count };
            }
            return result;
        }
    }

    public partial class DataResult
    {
        public IEnumerable Result { get; set; }

        public int? Count { get; set; }

        public object Aggregates { get; set; }
    }

    public partial class DataResult<T>
    {
        public IEnumerable<T> Result { get; set; }

        public int Count { get; set; }
    }

    /// <summary>A group of records with the same key.</summary>
    public partial class Group<T>
    {
        public object Key { get; set; }

        public string Field { get; set; }

        public int CountItems { get; set; }

        public IEnumerable Items { get; set; }

        public object Aggregates { get; set; }
    }

    public static partial class DataUtil
    {
        /// <summary>Reads a (dotted) member of a record: dictionaries, tuples, structs and plain objects.</summary>
        public static object GetObject(string nameSpace, object from)
        {
            if (from == null || string.IsNullOrEmpty(nameSpace))
            {
                return from;
            }
            object value = from;
            foreach (string part in nameSpace.Split('.'))
            {
                if (value == null)
                {
                    return null;
                }
                switch (value)
                {
                    case IDictionary<string, object> dictionary:
                        value = dictionary.TryGetValue(part, out object entry) ? entry : null;
                        break;
                    case IDictionary dictionary:
                        value = dictionary.Contains(part) ? dictionary[part] : null;
                        break;
                    default:
                        Type type = value.GetType();
                        var property = type.GetProperty(part);
                        if (property != null)
                        {
                            value = property.GetValue(value);
                            break;
                        }
                        var field = type.GetField(part);
                        value = field?.GetValue(value);
                        break;
                }
            }
            return value;
        }

        internal static readonly IComparer<object> ValueComparer = Comparer<object>.Create(CompareValues);

        internal static int CompareValues(object left, object right)
        {
            if (left == null)
            {
                return right == null ? 0 : -1;
            }
            if (right == null)
            {
                return 1;
            }
            if (left is IComparable comparable && left.GetType() == right.GetType())
            {
                return comparable.CompareTo(right);
            }
            if (IsNumber(left) && IsNumber(right))
            {
                return Convert.ToDouble(left, CultureInfo.InvariantCulture).CompareTo(Convert.ToDouble(right, CultureInfo.InvariantCulture));
            }
            return string.Compare(Convert.ToString(left, CultureInfo.InvariantCulture), Convert.ToString(right, CultureInfo.InvariantCulture), StringComparison.CurrentCulture);
        }

        private static bool IsNumber(object value) => value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint || value is long || value is ulong || value is float || value is double || value is decimal;

        /// <summary>True when <paramref name="item"/> satisfies <paramref name="filter"/>. An empty filter value matches everything.</summary>
        internal static bool Matches(object item, WhereFilter filter)
        {
            if (filter == null)
            {
                return true;
            }
            if (filter.IsComplex)
            {
                var children = filter.predicates ?? new List<WhereFilter>();
                if (children.Count == 0)
                {
                    return true;
                }
                return string.Equals(filter.Condition, "or", StringComparison.OrdinalIgnoreCase)
                    ? children.Any(child => Matches(item, child))
                    : children.All(child => Matches(item, child));
            }
            object actual = string.IsNullOrEmpty(filter.Field) ? item : GetObject(filter.Field, item);
            object expected = filter.value;
            string op = (filter.Operator ?? "equal").ToLowerInvariant();
            if (expected == null || (expected is string empty && empty.Length == 0))
            {
                if (op is "equal" or "equals" or "notequal" or "isnull" or "isnotnull")
                {
                    bool isNull = actual == null;
                    return op is "notequal" or "isnotnull" ? !isNull : (op == "isnull" || expected == null ? isNull : true);
                }
                return true;
            }
            StringComparison comparison = filter.IgnoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            string actualText = Convert.ToString(actual, CultureInfo.InvariantCulture) ?? string.Empty;
            string expectedText = Convert.ToString(expected, CultureInfo.InvariantCulture) ?? string.Empty;
            switch (op)
            {
                case "contains":
                    return actualText.Contains(expectedText, comparison);
                case "doesnotcontain":
                    return !actualText.Contains(expectedText, comparison);
                case "startswith":
                    return actualText.StartsWith(expectedText, comparison);
                case "endswith":
                    return actualText.EndsWith(expectedText, comparison);
                case "notequal":
                case "notequals":
                    return !ValuesEqual(actual, expected, actualText, expectedText, comparison);
                case "greaterthan":
                    return CompareValues(actual, expected) > 0;
                case "greaterthanorequal":
                    return CompareValues(actual, expected) >= 0;
                case "lessthan":
                    return CompareValues(actual, expected) < 0;
                case "lessthanorequal":
                    return CompareValues(actual, expected) <= 0;
                default:
                    return ValuesEqual(actual, expected, actualText, expectedText, comparison);
            }
        }

        private static bool ValuesEqual(object actual, object expected, string actualText, string expectedText, StringComparison comparison)
        {
            if (IsNumber(actual) && IsNumber(expected))
            {
                return CompareValues(actual, expected) == 0;
            }
            return string.Equals(actualText, expectedText, comparison);
        }
    }
}
