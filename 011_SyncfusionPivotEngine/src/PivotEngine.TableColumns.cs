using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Collections.Concurrent;

namespace Syncfusion.Pivot.Engine
{
#if !SyncfusionCoreDocumentSDK
#pragma warning restore
    public partial class PivotEngine<TValue>
    {

        private void AddTableColumns(DataTable dataTable, List<dynamic> propertyInfos)
        {
            List<DataColumn> columns = new List<DataColumn>();
            foreach (var propertyInfo in propertyInfos)
            {
                var hasMatching = false;
                foreach (var group in DataSourceSettings.GroupSettings)
                {
                    if (group.Name.Replace(CUSTOM_GROUP_REGEX, string.Empty, StringComparison.Ordinal).Equals(propertyInfo.Name))
                    {
                        if (group.Type.Equals(GroupType.Custom) && group.CustomGroups != null && group.CustomGroups.Count > 0)
                        {
                            var hasItem = propertyInfos.Any(item => item.Name.Equals(propertyInfo.Name + CUSTOM_GROUP_REGEX));
                            if (!hasItem)
                            {
                                string fieldName = hasMatching ? (CUSTOM_GROUP_REGEX + string.Concat(Enumerable.Repeat(CUSTOM_GROUP_REGEX, columns.Count))) : CUSTOM_GROUP_REGEX;
                                columns.Add(new DataColumn(propertyInfo.Name + fieldName, typeof(object)));
                            }
                        }
                        if (group.Type.Equals(GroupType.Date) && group.GroupInterval != null && group.GroupInterval.Count > 0)
                        {
                            for (var i = 0; i < group.GroupInterval.Count - 1; i++)
                            {
                                var dateGroup = group.GroupInterval[i];
                                string fieldName = propertyInfo.Name + (dateGroup.Equals(DateGroup.Years) ? "_date_group_years" : dateGroup.Equals(DateGroup.Quarters) ? "_date_group_quarters" : dateGroup.Equals(DateGroup.QuarterYear) ? "_date_group_quarterYear" : dateGroup.Equals(DateGroup.Months) ? "_date_group_months" : dateGroup.Equals(DateGroup.Days) ? "_date_group_days" : dateGroup.Equals(DateGroup.Hours) ? "_date_group_hours" : dateGroup.Equals(DateGroup.Minutes) ? "_date_group_minutes" : dateGroup.Equals(DateGroup.Seconds) ? "_date_group_seconds" : string.Empty);

                                if (!propertyInfos.Any(item => item.Name.Equals(fieldName)))
                                    columns.Add(new DataColumn(fieldName, typeof(object)));
                            }
                        }
                        hasMatching = true;
                    }
                }
                dataTable.Columns.Add(propertyInfo.Name, hasMatching ? typeof(object) : propertyInfo.PropertyType);

            }
            columns.ForEach(column =>
            {
                dataTable.Columns.Add(column);
            });
        }
        private void SetHeaderValue(dynamic dataInfo, string property, int index, dynamic val, bool isDefaultValue = true)
        {
            PropHelper.SetHeaderValue(dataInfo, property, index, val, isDefaultValue);
        }
        internal object GetHeaderValue(dynamic dataInfo, string property, int index = 0)
        {
            return PropHelper.GetHeaderValue(dataInfo, property, index);
        }
    }
#endif
}
