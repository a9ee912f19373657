/*
 * Rewrites this.Data in place before aggregation. A DataTable source is copied row by row into a
 * new table, and its property descriptors are read again from that copy. A CSV list of string
 * arrays, or a list of objects, becomes a list of string arrays whose first row holds the field
 * names. Custom fields from the group settings are added as extra header names, with null entries
 * on every data row. Both of those paths set PropHelper.DataType to CSV, so later stages handle
 * them the same way.
 */
using Microsoft.AspNetCore.Mvc.ModelBinding;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace Syncfusion.Pivot.Engine
{
    /// <summary>
    /// Processes the raw data and returns pivot table
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public partial class PivotEngine<TValue>
    {
        #region ConvertToDataTable
        /// <summary>
        /// ConvertTODataTable
        /// </summary>
        /// <param name="dataType">Data Type</param>
        private void ConvertToDataTable(Type dataType = null)
        {
            using (DataTable dt = new DataTable(typeof(TValue).Name))
            {
                if (dataType != null && dataType.Equals(typeof(DataTable)))
                {
                    // The descriptors come from the source's default view, and AddTableColumns
                    // uses them to build the schema of dt.
                    this.itemProperties = ((ITypedList)((DataTable)this.Data).DefaultView).GetItemProperties(null).Cast<PropertyDescriptor>().ToList();
                    AddTableColumns(dt, this.itemProperties.Cast<object>().ToList());
                    // Rows are read through DefaultView, so the copy follows the view's row order
                    // and filter, not the raw Rows collection.
                    foreach (DataRowView drv in ((DataTable)this.Data).DefaultView as DataView)
                    {
                        // ItemArray is added by position, so the columns of dt must be in the same
                        // order as the descriptors.
                        dt.Rows.Add(drv.Row.ItemArray);
                    }

                    this.Data = dt;
                    // The descriptors are read again so that they belong to the new table, not to
                    // the source it replaced.
                    this.itemProperties = ((ITypedList)((DataTable)this.Data).DefaultView).GetItemProperties(null).Cast<PropertyDescriptor>().ToList();
                }
                else if (((IList)this.Data).Count > 0 && ((IList)this.Data)[0] is string[] && string.IsNullOrEmpty(this.DataSourceSettings.Url))
                {
                    // Only a CSV source without a Url is converted; any other string-array source
                    // is left unchanged.
                    if (this.DataSourceSettings.Type.Equals(DataSourceType.CSV))
                    {
                        List<string> customFields = new List<string>();
                        List<string[]> array = new List<string[]>();
                        for (int i = 0; i < ((IList)this.Data).Count; i++)
                        {
                            object tempList = ((IList)this.Data)[i];
                            // Null rows are skipped, so the output can have fewer rows than the
                            // input.
                            if (tempList != null)
                            {
                                tempList = (tempList as string[]).ToList();
                                if (i == 0)
                                {
                                    // Custom fields are computed only from row 0; if row 0 is
                                    // null, none are added. Example: header ["Date","Sales"] with
                                    // one custom field becomes ["Date","Sales",custom], and each
                                    // later row gets one extra null.
                                    customFields = PivotUtils.GetCustomFields(tempList as List<string>, this.DataSourceSettings.GroupSettings);
                                    if (customFields.Count != 0)
                                    {
                                        (tempList as List<string>).AddRange(customFields);
                                    }
                                }
                                else if (customFields.Count != 0)
                                {
                                    (tempList as List<string>).AddRange(new string[customFields.Count]);
                                }

                                ((List<string[]>)array).Add(((List<string>)tempList).ToArray());
                            }
                        }

                        this.Data = array;
                        PropHelper.DataType = DataType.CSV;
                        return;
                    }
                }
                else if (((IList)this.Data).Count == 0 || !(((IList)this.Data)[0] is string[]))
                {
                    // For object data, the runtime type of the first item supplies the properties;
                    // otherwise the declared properties of TValue are used.
                    var type = PropHelper.DataType == DataType.Object && ((IList)this.Data).Count > 0 ? ((IList)this.Data)[0].GetType() : typeof(TValue);
                    var properties = type.GetProperties(BindingFlags.Instance | BindingFlags.Public);
                    List<string[]> array = new List<string[]>();
                    this.Fields = properties.Select(item => item.Name).ToList();
                    // Custom fields are added only when IsGroupingUpdated is set.
                    List<string> customFields = this.IsGroupingUpdated ? PivotUtils.GetCustomFields(this.Fields, this.DataSourceSettings.GroupSettings) : new List<string>();
                    // The field list is copied before the custom names are appended, so each row
                    // reads values only for real properties.
                    List<string> copyFields = PivotUtils.CloneList<string>(this.Fields);
                    if (customFields?.Count > 0)
                    {
                        this.Fields.AddRange(customFields);
                    }
                    array.Add(this.Fields.ToArray());
                    // Each item is cast to TValue, so an item of another type throws
                    // InvalidCastException.
                    foreach (TValue item in ((IList)this.Data))
                    {
                        List<string> tempList = copyFields.Select(field =>
                        {
                            var elements = GetHeaderValue(item, field, 0);
                            // A missing value stays null; every other value is stored as its
                            // string form.
                            return elements == null ? null : PivotUtils.ConvertToString<object>(elements);
                        }).ToList();
                        if (customFields?.Count > 0)
                        {
                            tempList.AddRange(new string[customFields.Count]);
                        }
                        array.Add(tempList.Select(field => field).ToArray());
                    }
                    this.Data = array;
                    PropHelper.DataType = DataType.CSV;
                }
            }
        }
        #endregion ConvertToDataTable
    }
}
