/*
 * Reads and writes one named field on a single source record, picking the access path from a
 * DataType that the constructor derives from TValue. Expando objects are read as string-keyed
 * dictionaries, other dynamic objects through member binders, and typed records through
 * ValueAccessor. CSV rows are indexed by position and table rows by column name. GetHeaderValue
 * and SetHeaderValue switch on the same DataType, so a record must be read and written under the
 * same setting. In most branches a missing field reads as null rather than throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Data;
using System.Dynamic;
using System.Reflection;

namespace Syncfusion.Pivot.Engine
{
    /// <summary>
    /// This is a type in converting of data type of actual generic type to an IDictionary, CSV, DataTable  
    /// </summary>
    /// <typeparam name="TValue">Actual generic type</typeparam>
    public class PropertyInfoHelper<TValue> : ReflectionHelper<TValue>
    {
        /// <summary>
        /// This property is to detect or convert of actual generic type to IDictionary, CSV or DataTable
        /// </summary>
        internal DataType DataType { get; set; }

        /// <summary>
        /// ExpandoObject also implements IDynamicMetaObjectProvider, so it has to be tested inside
        /// the dynamic branch. For example, TValue of ExpandoObject gives ExpandoObject, a
        /// DynamicObject subclass gives DynamicObject, object gives Default and any typed record
        /// class gives DirectType. CSV and DataTable are never chosen here; they apply only when
        /// DataType is assigned afterwards through its internal setter.
        /// </summary>
        public PropertyInfoHelper()
        {
            if (typeof(IDynamicMetaObjectProvider).IsAssignableFrom(typeof(TValue)))
            {
                DataType = typeof(ExpandoObject).IsAssignableFrom(typeof(TValue)) ? DataType.ExpandoObject : DataType.DynamicObject;
            }
            else
            {
                DataType = typeof(TValue) == typeof(object) ? DataType.Default : DataType.DirectType;
            }
        }
        #region Internal Methods

        /// <summary>
        /// The index is used only by the CSV branch; every other branch looks the field up by name.
        /// </summary>
        internal object GetHeaderValue(object dataInfo, string property, int index = 0)
        {
            try
            {

                if (DataType == DataType.DirectType)
                {
                    return GetValueFromDirectType((TValue)dataInfo, property);
                }
                else if (DataType == DataType.DynamicObject)
                {
                    return GetValueFromDynamicObject((DynamicObject)dataInfo, property);
                }
                else if (DataType == DataType.ExpandoObject)
                {
                    return GetValueFromExpandoObject((IDictionary<string, object>)dataInfo, property);
                }
                else if (DataType == DataType.CSV)
                {
                    var csvValue = dataInfo as string[];
                    // A short row returns null instead of throwing; for example, a three-value row
                    // asked for index 5 yields null.
                    return csvValue.Length > index && csvValue[index] != null ? csvValue[index] : null;
                }
                else if (DataType == DataType.DataTable)
                {
                    var dataTable = dataInfo as DataRowView;
                    // A missing column, or a record that is not a DataRowView, returns null
                    // instead of reaching the indexer, which would throw.
                    if (dataTable != null && dataTable.Row.Table.Columns.Contains(property))
                    {
                        var value = dataTable[property];
                        // DBNull is turned into null so callers see one empty value for every
                        // record shape.
                        return value == System.DBNull.Value ? (object)null : value;
                    }
                    return null;
                }
                else
                {
                    return GetValue(dataInfo, property);
                }
            }
            catch (NullReferenceException)
            {
                throw;
            }
        }

        private static object GetValueFromExpandoObject(IDictionary<string, object> obj, string propertyName)
        {
            object value;
            if (obj.TryGetValue(propertyName, out value))
                return value;
            return null;
        }

        private static object GetValueFromDynamicObject(DynamicObject obj, string propertyName)
        {
            object value;
            // TryGetMember is called directly, so the subclass's override decides the result; a
            // false return gives null.
            if (obj.TryGetMember(new DataMemberBinder(propertyName, false), out value))
                return value;
            return null;
        }
        private object GetValueFromDirectType(TValue obj, string propertyName)
        {
            object value;
            if (ValueAccessor.TryGetValue(obj, propertyName, out value))
                return value;
            return null;
        }

        /// <summary>
        /// The index matters only for CSV rows and isDefaultValue only for Default. DirectType has
        /// no branch of its own, so it falls through to ReflectionExtension.SetValue.
        /// </summary>
        internal void SetHeaderValue(object dataInfo, string property, int index, dynamic val, bool isDefaultValue = true)
        {
            if (DataType == DataType.CSV)
            {
                var csvValue = dataInfo as string[];
                // CSV rows hold strings, so a non-null value is converted to a string before it is
                // stored; null is stored as it is.
                csvValue[index] = val == null ? val : PivotUtils.ConvertToString(val);
            }
            else if (DataType == DataType.DataTable)
            {
                var dataTable = dataInfo as DataRowView;
                dataTable[property] = val;
            }
            else if (DataType == DataType.ExpandoObject)
            {
                var expando = dataInfo as IDictionary<string, object>;
                expando[property] = val;
            }
            else if (DataType == DataType.DynamicObject)
            {
                var obj = dataInfo as DynamicObject;
                obj.TrySetMember(new DataSetMemberBinder(property, false), val);
            }
            else if ((DataType == DataType.Default) & isDefaultValue)
            {
                SetValueFromDirectType((TValue)dataInfo, property, val);
            }
            else
            {
                ReflectionExtension.SetValue(dataInfo, property, val, true);
            }
        }

        private void SetValueFromDirectType(TValue obj, string propertyName, dynamic val)
        {
            ValueAccessor.SetValue(obj, val, propertyName);
        }

        #endregion
    }
}
