/*
 * Reads the shape of bound records (member names and types) and converts values to the type of
 * the property they are written into.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Dynamic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace Syncfusion.Pivot.Engine
{
    /// <summary>
    /// Helpers for the shape and values of bound data.
    /// </summary>
    public static class DataUtil
    {
        /// <summary>
        /// The member names and types of the records, in the order of the first record. An
        /// ExpandoObject gives its keys, a DynamicObject its dynamic members, a DataRowView its
        /// columns and any other object its public properties. With readAllRecords false only
        /// the first record is read; otherwise a later record adds the names the first lacks. A
        /// null member's type is taken from a later record when there is one, else object. With a
        /// column name only that member is kept.
        /// </summary>
        public static IDictionary<string, Type> GetColumnType(IEnumerable dataSource, bool readAllRecords, string columnName = null)
        {
            var types = new Dictionary<string, Type>();
            if (dataSource == null)
            {
                return types;
            }
            foreach (object record in dataSource)
            {
                if (record == null)
                {
                    continue;
                }
                foreach (KeyValuePair<string, object> member in GetMembers(record))
                {
                    if (columnName != null && member.Key != columnName)
                    {
                        continue;
                    }
                    if (!types.TryGetValue(member.Key, out Type type) || type == typeof(object))
                    {
                        types[member.Key] = member.Value?.GetType() ?? typeof(object);
                    }
                }
                if (!readAllRecords)
                {
                    break;
                }
            }
            return types;
        }

        private static IEnumerable<KeyValuePair<string, object>> GetMembers(object record)
        {
            switch (record)
            {
                case IDictionary<string, object> dictionary:
                    return dictionary;
                case DynamicObject dynamicObject:
                    return dynamicObject.GetDynamicMemberNames().Select(name => new KeyValuePair<string, object>(name, GetDynamicValue(dynamicObject, name)));
                case DataRowView rowView:
                    return rowView.Row.Table.Columns.Cast<DataColumn>().Select(column => new KeyValuePair<string, object>(column.ColumnName, rowView[column.ColumnName] is DBNull ? null : rowView[column.ColumnName]));
                default:
                    return record.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public)
                        .Where(property => property.GetIndexParameters().Length == 0)
                        .Select(property => new KeyValuePair<string, object>(property.Name, property.GetValue(record)));
            }
        }

        /// <summary>
        /// The member of a dynamic object, or null when it has none of that name.
        /// </summary>
        public static object GetDynamicValue(DynamicObject dynamicObject, string name)
        {
            if (dynamicObject != null && dynamicObject.TryGetMember(new DataMemberBinder(name, false), out object value))
            {
                return value;
            }
            return null;
        }

        /// <summary>
        /// The value converted to the type: null gives the type's default, a JSON element is read
        /// first, an enum is read by name or number, a nullable type takes its underlying type,
        /// and texts are read with the invariant culture.
        /// </summary>
        public static object ChangeType(object value, Type type)
        {
            if (value is JsonElement element)
            {
                value = JsonValueExtension.GetValue(element);
            }
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null || value is DBNull)
            {
                return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            }
            if (target.IsInstanceOfType(value))
            {
                return value;
            }
            if (target.IsEnum)
            {
                return value is string name ? Enum.Parse(target, name, true) : Enum.ToObject(target, value);
            }
            if (target == typeof(Guid))
            {
                return Guid.Parse(value.ToString());
            }
            if (target == typeof(DateTimeOffset))
            {
                return DateTimeOffset.Parse(value.ToString(), CultureInfo.InvariantCulture);
            }
            if (target == typeof(TimeSpan))
            {
                return TimeSpan.Parse(value.ToString(), CultureInfo.InvariantCulture);
            }
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(target))
            {
                return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
            }
            TypeConverter converter = TypeDescriptor.GetConverter(target);
            return converter.CanConvertFrom(value.GetType()) ? converter.ConvertFrom(null, CultureInfo.InvariantCulture, value) : value;
        }
    }
}
