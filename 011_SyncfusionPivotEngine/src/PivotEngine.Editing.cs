/*
 * Applies edits from an editing view to the report's source data and to the working list the
 * engine reads. RemoveData reads row positions from key/value records and deletes rows from the
 * last entry backwards. AddData first turns the added records into TValue instances through
 * GetEventArgsData and then appends them. The working list is UncompressedData when
 * allowDataCompression is set and CastData otherwise. When Data is a DataTable, that list is
 * rebuilt from its DefaultView after every change.
 */
#region Using directives
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Mvc;
using System.Data;
using System.Dynamic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Collections;

#endregion
namespace Syncfusion.Pivot.Engine
{
    public partial class PivotEngine<TValue> 
    {
        /// <summary>
        /// Each record's "Value" entry gives the position of the row to delete in the working list,
        /// and both values are parsed with the invariant culture.
        /// </summary>
        private void RemoveData(List<ExpandoObject> removedData)
        {
            if (removedData.Count > 0)
            {
                List<KeyValuePair<int, int>> keyValues = new List<KeyValuePair<int, int>>();
                foreach (IDictionary<string, object> dic in removedData)
                {
                    if (dic != null && dic.TryGetValue("Key", out object key) && dic.TryGetValue("Value", out object value))
                    {
                        keyValues.Add(new KeyValuePair<int, int>(Convert.ToInt32(key, CultureInfo.InvariantCulture), Convert.ToInt32(value, CultureInfo.InvariantCulture)));
                    }
                    else
                    {
                        // A null record, or one lacking either key, is skipped and adds no pair.
                        continue;
                    }
                }
                var dataSource = allowDataCompression ? UncompressedData : CastData;
                // Walks the pairs from the last one back. If positions arrive in ascending order,
                // such as 2 then 5, row 5 goes first and position 2 still names the same row.
                for (var index = keyValues.Count - 1; index >= 0; index--)
                {
                    KeyValuePair<int, int> element = keyValues[index];
                    if (Data is DataTable)
                    {
                        // Positions outside the table's current rows are skipped rather than
                        // thrown on.
                        if (element.Value < 0 || element.Value >= (Data as DataTable).Rows.Count)
                        {
                            continue;
                        }
                        (Data as DataTable).Rows.RemoveAt(element.Value);
                        // Rebuilds the working list from the table's DefaultView, so it matches
                        // the table after each removal.
                        dataSource = (Data as DataTable).DefaultView.Cast<dynamic>().ToList();
                    }
                    else if (dataSource.Count != 0)
                    {
                        if (element.Value < 0 || element.Value >= dataSource.Count)
                        {
                            continue;
                        }
                        // Data is changed only when its first element has the same type as the
                        // working list's first element.
                        if (Data is IList && dataSource[0].GetType() == (Data as IList)[0].GetType())
                        {
                            // For string-array rows, Data holds one more row than the working
                            // list, so every position is shifted by one. Working position 3, for
                            // example, removes Data[4].
                            if (dataSource[0] is string[] && (Data as IList).Count == dataSource.Count + 1)
                            {
                                (Data as IList).RemoveAt(element.Value + 1);
                            }
                            else if ((Data as IList).Count == dataSource.Count)
                            {
                                (Data as IList).RemoveAt(element.Value);
                            }
                        }
                        // The working list loses the entry whether or not Data itself was changed.
                        dataSource.RemoveAt(element.Value);
                    }
                }
            }
        }

        /// <summary>
        /// With expandoList, pivotData is read as a List&lt;ExpandoObject&gt; and each record
        /// becomes a TValue. Without it, pivotData is read as one dictionary and a single instance
        /// is returned. A null pivotData returns null.
        /// </summary>
        internal dynamic GetEventArgsData(object pivotData, bool expandoList = false)
        {
            if (pivotData != null & expandoList)
            {
                List<TValue> Value = new List<TValue>();
                foreach (ExpandoObject data in pivotData as List<ExpandoObject>)
                {
                    IDictionary<string, object> dic = data;
                    PropertyInfo[] infos = typeof(TValue).GetProperties();
                    object inst = System.Activator.CreateInstance(typeof(TValue));
                    // When TValue is ExpandoObject, the incoming record itself is returned. Its
                    // "__index" entry is removed from that same object, so the caller's record
                    // changes too.
                    if (inst.GetType() == typeof(ExpandoObject))
                    {
                        var result = data as IDictionary<string, object>;
                        if (dic.ContainsKey("__index"))
                        {
                            result.Remove("__index");
                        }
                        Value.Add((TValue)(object)result);
                    }
                    else if (inst is DynamicObject)
                    {
                        // Property names come from the first item of Data, and names missing from
                        // the record are set to null.
                        foreach (string prop in (PivotUtils.GetDynamicDataType(((IEnumerable<object>)Data).FirstOrDefault() as DynamicObject) as IEnumerable<KeyValuePair<string, Type>>).Select(item => item.Key).ToList())
                        {
                            object val = dic.ContainsKey(prop) ? dic[prop] : null;
                            ReflectionExtension.SetValue(inst, prop, val, true);
                        }
                        Value.Add((TValue)inst);
                    }
                    else
                    {
                        foreach (PropertyInfo info in infos)
                        {
                            object val = dic.ContainsKey(info.Name) ? dic[info.Name] : null;
                            // A property with no matching key gets null before conversion, and
                            // each value is converted to the property's own type.
                            val = DataUtil.ChangeType(val, info.PropertyType);
                            info.SetValue(inst, val);
                        }
                        Value.Add((TValue)inst);
                    }
                }
                return Value;
            }
            else if (pivotData != null && !expandoList)
            {
                IDictionary<string, object> dic = pivotData as IDictionary<string, object>;
                PropertyInfo[] infos = typeof(TValue).GetProperties();
                object inst = System.Activator.CreateInstance(typeof(TValue));
                foreach (PropertyInfo info in infos)
                {
                    object val = dic.ContainsKey(info.Name) ? dic[info.Name] : null;
                    val = DataUtil.ChangeType(val, info.PropertyType);
                    info.SetValue(inst, val);
                }
                return inst;
            }
            return null;
        }

        /// <summary>
        /// Records are converted once up front. Each one is then appended to the table, or to the
        /// working list and Data.
        /// </summary>
        private void AddData(List<ExpandoObject> addedData)
        {
            if (addedData.Count > 0)
            {
                List<TValue> eventArgsData = GetEventArgsData(addedData, true);
                var dataSource = allowDataCompression ? UncompressedData : CastData;
                var properties = TypeDescriptor.GetProperties(typeof(TValue));
                for (int addIndex = 0, count = eventArgsData.Count; addIndex < count; addIndex++)
                {
                    if (Data is DataTable)
                    {
                        var row = (Data as DataTable).NewRow();
                        foreach (PropertyDescriptor info in properties)
                        {
                            // Each TValue property is copied into the column with the same name,
                            // so the table needs a column for every property.
                            row[info.Name] = info.GetValue(eventArgsData[addIndex]);
                        }
                        (Data as DataTable).Rows.Add(row);
                        dataSource = (Data as DataTable).DefaultView.Cast<dynamic>().ToList();
                    }
                    else
                    {
                        if (dataSource.Count > 0 && dataSource[0] is string[])
                        {
                            List<string> temp = new List<string>();
                            // The array's values follow TValue's property order, and null property
                            // values stay null in the array.
                            foreach (PropertyDescriptor descriptor in properties)
                            {
                                var value = descriptor.GetValue(eventArgsData[addIndex]);
                                temp.Add(value != null ? value.ConvertToString() : null);
                            }
                            if (Data.GetType() == typeof(List<string[]>) && Data is IList && ((Data as IList).Count == dataSource.Count + 1))
                            {
                                (Data as IList).Add(temp.ToArray());
                            }
                            // The working list always receives the new array.
                            dataSource.Add(temp.ToArray());
                        }
                        else
                        {
                            // Data gets the item only when its type is List<TValue> and it holds
                            // as many rows as the working list, which keeps the two the same
                            // length.
                            if (eventArgsData.GetType() == Data.GetType() && Data is IList && ((Data as IList).Count == dataSource.Count))
                            {
                                (Data as IList).Add(eventArgsData[addIndex]);
                            }
                            // Added items go to the end of the working list, after the existing
                            // rows.
                            dataSource.Add(eventArgsData[addIndex]);
                        }
                    }
                }
            }
        }
    }
}
