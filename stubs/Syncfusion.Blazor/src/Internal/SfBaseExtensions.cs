// Stand-in: the extension methods of Syncfusion.Blazor.Internal (replace the vendor's helpers):
// class-list edits on strings, type conversion, the position of an item in a sequence and setting
// a member of a dynamic object.
using System.Dynamic;
using System.Globalization;

namespace Syncfusion.Blazor.Internal
{
    public static partial class SfBaseExtensions
    {
        public static string AddClass(this string prevClass, string className) => SfBaseUtils.AddClass(prevClass, className);

        public static string RemoveClass(this string prevClass, string className) => SfBaseUtils.RemoveClass(prevClass, className);

        /// <summary>Converts a value to <paramref name="type"/> (nullable types, enums, Guid and IConvertible types).</summary>
        public static object ChangeType(this object value, Type type)
        {
            if (value == null || type == null)
            {
                return value;
            }
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            if (target.IsInstanceOfType(value))
            {
                return value;
            }
            if (target.IsEnum)
            {
                return value is string text ? Enum.Parse(target, text, true) : Enum.ToObject(target, value);
            }
            if (target == typeof(Guid))
            {
                return Guid.Parse(value.ToString());
            }
            if (target == typeof(string))
            {
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            if (value is IConvertible)
            {
                return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
            }
            return value;
        }

        /// <summary>The position of <paramref name="item"/> in the sequence, or -1.</summary>
        public static int IndexOf<T>(this IEnumerable<T> source, T item)
        {
            int index = 0;
            foreach (T current in source ?? Enumerable.Empty<T>())
            {
                if (EqualityComparer<T>.Default.Equals(current, item))
                {
                    return index;
                }
                index++;
            }
            return -1;
        }

        /// <summary>Sets a member of an ExpandoObject, a dictionary or (by reflection) a plain object.</summary>
        public static void SetValueToIDynamicMetaObject(this object item, string fieldName, object value)
        {
            if (item == null || string.IsNullOrEmpty(fieldName))
            {
                return;
            }
            switch (item)
            {
                case IDictionary<string, object> dictionary:
                    dictionary[fieldName] = value;
                    break;
                case DynamicObject dynamicObject:
                    dynamicObject.TrySetMember(new MemberSetter(fieldName), value);
                    break;
                default:
                    item.GetType().GetProperty(fieldName)?.SetValue(item, value);
                    break;
            }
        }

        private sealed class MemberSetter : SetMemberBinder
        {
            public MemberSetter(string name) : base(name, false)
            {
            }

            public override DynamicMetaObject FallbackSetMember(DynamicMetaObject target, DynamicMetaObject value, DynamicMetaObject errorSuggestion)
            {
                return errorSuggestion;
            }
        }
    }
}
