/*
 * Builds the field list (a dictionary from field name to Field settings) for the pivot engine,
 * then indexes each needed field's distinct values. GenerateFieldList takes either the saved field
 * list or fresh entries made from the data source, with types found by sampling the data. It then
 * lays the current report's rows, columns, values, filters, calculated fields and sort settings on
 * top. FillFieldMembers must run afterwards, because GenerateMembers reads FieldList by name. It
 * fills each field's Members and the shared valueMatrix, which holds a member ordinal and raw
 * value per data row and field. Fields, CastData, FieldList and valueMatrix are state shared by
 * all these methods.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.ComponentModel;
using System.Threading.Tasks;

namespace Syncfusion.Pivot.Engine
{
    /// <summary>
    /// Specifies the PivotEngine.
    /// </summary>
    /// <typeparam name="TValue">Type parameter <c>TValue</c>.</typeparam>
    public partial class PivotEngine<TValue>
    {
        /// <summary>
        /// Runs SetFormattedFields and GetCalculatedField before anything reaches GetFieldType,
        /// which reads FormatFields and calculatedFields.
        /// </summary>
        private void GenerateFieldList()
        {
            SetFormattedFields();
            GetCalculatedField();

            //Remove excluded fields from fields list
            for (int i = 0; i < DataSourceSettings.ExcludeFields?.Length; i++)
            {
                string field = DataSourceSettings.ExcludeFields[i];
                Fields.Remove(field);
                if (FieldList != null)
                    FieldList.Remove(field);
            }
            // A non-empty saved list is reused and refreshed; otherwise every current field gets a
            // new entry built from its mapping.
            if (SavedFieldList != null && SavedFieldList.Count > 0)
            {
                UpdateSavedFieldList();
            }
            else
            {
                //Generate field list based on the tabualr data source
                FieldList = new Dictionary<string, Field>();

                for (int i = 0; i < Fields.Count; i++)
                {
                    FieldOptions field = PivotUtils.GetFieldByName(DataSourceSettings.FieldMapping, Fields[i]);
                    CreateFieldSettings(i, field);
                }
            }

            // The report settings are applied last so they override defaults from either branch.
            UpdateFieldListByReport();
        }

        /// <summary>
        /// FieldList takes the same dictionary object as SavedFieldList, so the edits below change
        /// the saved entries themselves. Caption, Type, Id and Pid of a saved field are kept. Saved
        /// entries whose names are not in Fields stay in the list. Fields with no saved entry are
        /// created as new.
        /// </summary>
        private void UpdateSavedFieldList()
        {
            FieldList = SavedFieldList;

            for (int i = 0; i < Fields.Count; i++)
            {
                // The type is only used here to pick the default aggregate when the field has no
                // mapping.
                string type = GetFieldType(i);
                FieldOptions field = PivotUtils.GetFieldByName(DataSourceSettings.FieldMapping, Fields[i]);
                Field savedField;
                if (FieldList.TryGetValue(Fields[i], out savedField))
                {
                    savedField.IsSelected = false;
                    savedField.Index = i;
                    savedField.Filter = new List<string>();
                    savedField.Sort = DataSourceSettings.EnableSorting ? "Ascending" : "None";
                    savedField.IsExcelFilter = false;
                    savedField.FilterType = string.Empty;
                    savedField.ShowFilterIcon = field == null || field.ShowFilterIcon;
                    savedField.ShowRemoveIcon = field == null || field.ShowRemoveIcon;
                    savedField.ShowEditIcon = field == null || field.ShowEditIcon;
                    savedField.ShowSortIcon = field == null || field.ShowSortIcon;
                    savedField.ShowValueTypeIcon = field == null || field.ShowValueTypeIcon;
                    savedField.AllowDragAndDrop = field == null || field.AllowDragAndDrop;
                    savedField.IsCalculatedField = field != null && field.IsCalculatedField;
                    savedField.ShowNoDataItems = field != null && field.ShowNoDataItems;
                    savedField.ShowSubTotals = field == null || field.ShowSubTotals;
                    savedField.BaseItem = field?.BaseItem;
                    savedField.BaseField = field?.BaseField;
                    savedField.ExpandAll = field != null ? field.ExpandAll : false;
                    // With no mapping, a "datetime" or "string" field defaults to Count and
                    // anything else to Sum; with a mapping, its Type enum name is used.
                    savedField.AggregateType = field == null ? (type == "datetime" || type == "string" ? "Count" : "Sum") : field.Type.ToString();
                    // Members are cleared and marked unfilled only in these modes, so
                    // GenerateMembers builds them again; otherwise saved members are kept.
                    if ((isValueFiltersAvail && DataSourceSettings.AllowValueFilter) || allowDataCompression)
                    {
                        savedField.Members = new Dictionary<string, Members>();
                        savedField.IsMembersFilled = false;
                    }
                }
                else
                {
                    CreateFieldSettings(i, field);
                }
            }
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException if this name already has an entry. Pid comes
        /// from the mapping's GroupName first, then from GroupingFieldsInfo, else null. Type comes
        /// from the mapping's DataType first, else the detected type, where an empty result or
        /// "null" becomes "number". IsCustomField is set by a case-insensitive substring test on
        /// the field name.
        /// </summary>
        private void CreateFieldSettings(int index, FieldOptions field)
        {
            string type = GetFieldType(index);
            FieldList.Add(Fields[index], new Field()
            {
                Id = Fields[index],
                Pid = field != null && field.GroupName != null ? field.GroupName : GroupingFieldsInfo != null && Fields[index] != null && GroupingFieldsInfo.ContainsKey(Fields[index]) ? GroupingFieldsInfo[Fields[index]] : null,
                Caption = field == null ? Fields[index] : string.IsNullOrEmpty(field.Caption) ? Fields[index] : field.Caption,
                Type = field == null ? (string.IsNullOrEmpty(type) || type == "null" ? "number" : type) : string.IsNullOrEmpty(field.DataType) ? (string.IsNullOrEmpty(type) || type == "null" ? "number" : type) : field.DataType,
                FilterType = string.Empty,
                Index = index,
                Filter = new List<string>(),
                IsCustomField = Fields[index].Contains(CUSTOM_GROUP_REGEX, StringComparison.OrdinalIgnoreCase) || Fields[index].Contains("_date_group", StringComparison.OrdinalIgnoreCase),
                Sort = DataSourceSettings.EnableSorting ? "Ascending" : "None",
                IsSelected = false,
                ShowFilterIcon = field == null || field.ShowFilterIcon,
                ShowRemoveIcon = field == null || field.ShowRemoveIcon,
                ShowEditIcon = field == null || field.ShowEditIcon,
                ShowSortIcon = field == null || field.ShowSortIcon,
                ShowValueTypeIcon = field == null || field.ShowValueTypeIcon,
                AllowDragAndDrop = field == null || field.AllowDragAndDrop,
                IsCalculatedField = field != null && field.IsCalculatedField,
                ShowNoDataItems = field != null && field.ShowNoDataItems,
                ShowSubTotals = field == null || field.ShowSubTotals,
                BaseField = field?.BaseField,
                BaseItem = field?.BaseItem,
                ExpandAll = field != null ? field.ExpandAll : false,
                AggregateType = field == null ? (type == "datetime" || type == "string" ? "Count" : "Sum") : field.Type.ToString()
            });
        }

        /// <summary>
        /// Starts from the type stored in fieldType, or "string" when none is stored. A format
        /// setting decides number or datetime. Calculated fields without a format are not sampled.
        /// Any other field is judged by its first non-null value in CastData; if every value is
        /// null, the stored type stands.
        /// </summary>
        private string GetFieldType(int index)
        {
            string fieldType;
            fieldType = this.fieldType != null && this.fieldType.TryGetValue(Fields[index], out var fieldTypeValue) ? fieldTypeValue : "string";
            bool isFieldIsNumberType = false;
            bool isFieldIsDateType = false;
            if (FormatFields.TryGetValue(Fields[index], out FormatSettings formatField))
            {
                isFieldIsNumberType = formatField.Type.Equals(FormatType.Number);
                isFieldIsDateType = formatField.Type.Equals(FormatType.DateTime);
            }
            else if (!calculatedFields.ContainsKey(Fields[index]))
            {
                for (int i = 0, count = this.CastData.Count; i < count; i++)
                {
                    object value = this.GetHeaderValue(this.CastData[i], Fields[index], index);
                    if (value != null)
                    {
                        // Number parsing uses the invariant culture and date parsing the current
                        // culture. Both are tried on the same sample, and the number test wins
                        // below, so a value such as "12.5" gives "number".
                        isFieldIsNumberType = double.TryParse(PivotUtils.ConvertToString(value), NumberStyles.Any, CultureInfo.InvariantCulture, out double n);
                        isFieldIsDateType = DateTime.TryParse(value.ToString(), CultureInfo.CurrentCulture, DateTimeStyles.None, out var d);
                        break;
                    }
                }
            }

            // Either a number flag or one of these numeric type names yields "number"; otherwise a
            // date flag yields "datetime"; otherwise the stored type name is returned as is.
            fieldType = (isFieldIsNumberType || fieldType.Equals("Double", StringComparison.Ordinal) || fieldType.Equals("Int64", StringComparison.Ordinal) || fieldType.Equals("Int32", StringComparison.Ordinal) || fieldType.Equals("Int16", StringComparison.Ordinal) || fieldType.Equals("Decimal", StringComparison.Ordinal) || fieldType.Equals("Single", StringComparison.Ordinal) || fieldType.Equals("float", StringComparison.Ordinal)) ? "number" : (isFieldIsDateType ? "datetime" : fieldType);
            return fieldType;
        }

        //Update the field list values based on the saved report values
        private void UpdateFieldListByReport()
        {
            // Rows, Columns, Values and Filters must all be non-null, since the List constructor
            // and Concat throw on null. A field listed on more than one axis ends with the
            // settings of the last list, with Filters last.
            List<FieldOptions> fieldOptions = new List<FieldOptions>(DataSourceSettings.Rows);
            fieldOptions = fieldOptions.Concat(DataSourceSettings.Columns).Concat(DataSourceSettings.Values).Concat(DataSourceSettings.Filters).ToList();
            // Avoid sorting before update the report values
            for (int i = 0; i < Fields?.Count; i++)
            {
                // Every field is first cleared of selection and given the default sort, so only
                // fields named in the report end up selected.
                if (FieldList.TryGetValue(Fields[i], out var fields))
                {
                    fields.IsSelected = false;
                    fields.Sort = DataSourceSettings.EnableSorting ? "Ascending" : "None";
                }
            }
            for (int i = 0; i < fieldOptions?.Count; i++)
            {
                if (FieldList.TryGetValue(fieldOptions[i].Name, out var savedField))
                {
                    savedField.Caption = !string.IsNullOrEmpty(fieldOptions[i].Caption) ? fieldOptions[i].Caption : fieldOptions[i].Name;
                    savedField.IsSelected = true;
                    savedField.ShowNoDataItems = fieldOptions[i].ShowNoDataItems;
                    savedField.AggregateType = fieldOptions[i].Type.ToString();

                    savedField.BaseField = fieldOptions[i].BaseField;
                    savedField.BaseItem = fieldOptions[i].BaseItem;
                    savedField.AllowDragAndDrop = fieldOptions[i].AllowDragAndDrop;
                    savedField.ShowFilterIcon = fieldOptions[i].ShowFilterIcon;
                    savedField.ShowSortIcon = fieldOptions[i].ShowSortIcon;
                    savedField.ShowRemoveIcon = fieldOptions[i].ShowRemoveIcon;
                    savedField.ShowValueTypeIcon = fieldOptions[i].ShowValueTypeIcon;
                    savedField.ShowEditIcon = fieldOptions[i].ShowEditIcon;
                    savedField.ShowSubTotals = fieldOptions[i].ShowSubTotals;
                    savedField.ExpandAll = fieldOptions[i].ExpandAll;
                }
            }

            // Calculated fields are forced to a number type with the "CalculatedField" aggregate,
            // overriding what the axis loop set.
            for (int i = 0; i < DataSourceSettings.CalculatedFieldSettings?.Count; i++)
            {
                if (FieldList.TryGetValue(DataSourceSettings.CalculatedFieldSettings[i].Name, out var savedField))
                {
                    savedField.AggregateType = "CalculatedField";
                    savedField.IsCalculatedField = true;
                    savedField.Type = "number";
                    savedField.Formula = DataSourceSettings.CalculatedFieldSettings[i].Formula;
                }
            }

            // Sort settings run last so an explicit order replaces the default set above.
            for (int i = 0; i < DataSourceSettings.SortSettings?.Count; i++)
            {
                if (FieldList.TryGetValue(DataSourceSettings.SortSettings[i].Name, out var savedField))
                {
                    savedField.Sort = DataSourceSettings.SortSettings[i].Order.ToString();
                }
            }
        }

        // Fill the field members of the dataSource based on the FieldList
        private async Task FillFieldMembers(bool isInit = true)
        {
            // valueMatrix has one row per CastData record and one slot per field. It is allocated
            // only on the first init call. Later calls resize it to the current row count: with 10
            // rows before and 12 now, two empty rows are appended; with 8 now, only the first 8
            // are kept.
            if (isInit && valueMatrix == null)
            {
                valueMatrix = new ValueMatrixInfo[CastData.Count][];
                for (int i = 0, count = CastData.Count; i < count; i++)
                {
                    valueMatrix[i] = new ValueMatrixInfo[Fields.Count];
                }
            }
            else if (!(valueMatrix is null))
            {
                if (CastData.Count - valueMatrix.GetLength(0) > 0)
                {
                    for (int i = valueMatrix.GetLength(0), count = CastData.Count; i < count; i++)
                        valueMatrix = valueMatrix.Append(new ValueMatrixInfo[Fields.Count]).ToArray();
                }
                else
                {
                    valueMatrix = valueMatrix.Take(CastData.Count).ToArray();
                }
            }
            // Collects the positions of fields used by selected calculated fields, so their
            // members are filled even when those fields are not selected.
            HashSet<int> formulaFields = new HashSet<int>();
            if (calculatedFormulas?.Count > 0)
            {
                foreach (string key in calculatedFormulas.Keys)
                {
                    if (FieldList.TryGetValue(key, out Field field) && field.IsSelected)
                    {
                        formulaFields.UnionWith(calculatedFormulas[key].Select(item => item.Index));
                    }
                }
            }
            List<Task<bool>> calculateFieldMembers = new List<Task<bool>>();
            for (int i = 0; i < Fields.Count; i++)
            {
                // The value is copied into a local inside the loop so each task lambda captures
                // its own position rather than the shared loop variable.
                int fieldPosition = PivotUtils.ConvertToInt32(PivotUtils.ConvertToString(i));
                calculateFieldMembers.Add(Task.Run(() => isInit ? GenerateMembers(fieldPosition, formulaFields) : UpdateMembers(fieldPosition)));
            }
            // To fill the field members synchronously
            Task.WhenAll(calculateFieldMembers).Wait();
        }

        /// <summary>
        /// FieldList must hold an entry for every name in Fields, or the indexer throws
        /// KeyNotFoundException. Members are replaced with an empty dictionary when null or when
        /// data compression is on. Only selected or formula-referenced fields are filled, and only
        /// once until IsMembersFilled is cleared. Always returns true.
        /// </summary>
        private bool GenerateMembers(int fieldPosition, HashSet<int> formulaFields)
        {
            var fieldName = Fields[fieldPosition];
            var field = FieldList[fieldName];
            var members = field.Members;
            members = field.Members = members == null || allowDataCompression ? new Dictionary<string, Members>() : members;
            if (field.IsSelected || formulaFields.Contains(fieldPosition))
            {
                if (!field.IsMembersFilled)
                {
                    // If members already exist, no new ones are added and each value only looks up
                    // its ordinal. A value missing from them then makes members[memberKey] throw
                    // KeyNotFoundException.
                    bool containsMembers = members.Keys.Count > 0;
                    var membersCount = 0;
                    // Null values get the GroupOutOfRange text for grouped fields and the Null
                    // text otherwise, falling back to "OutOfRange" or "Null" when the locale has
                    // none.
                    var localeTextForNull = GroupedFields.ContainsKey(fieldName) ? Locale.GetValueOrDefault("GroupOutOfRange") == null ? "OutOfRange" : Locale.GetValueOrDefault("GroupOutOfRange") : Locale.GetValueOrDefault("Null") == null ? "Null" : Locale.GetValueOrDefault("Null");
                    for (int i = 0, count = CastData.Count; i < count; i++)
                    {
                        object rawValue = GetHeaderValue(CastData[i], fieldName, fieldPosition);
                        var isMemberNull = rawValue == null;
                        // Membername is used for construct the Formatted engine both current engine and DataManger, but here using the memberKey as the members name, So we are going to assign the formatted string to memberKey and rawValue to free up the memory improvement.
                        var formattedMember = !isMemberNull ? (field.Type == "datetime" ? rawValue.ToString() : PivotUtils.ConvertToString(rawValue)) : null;
                        // Every null value shares the key "null", so all null rows collapse into
                        // one member.
                        var memberKey = formattedMember ?? "null";
                        if (!containsMembers)
                        {
                            membersCount = UpdateDateMembers(fieldName, members, memberKey, formattedMember, membersCount, isMemberNull, localeTextForNull, i);
                        }
                        // Each cell keeps the member's ordinal together with the raw value, so
                        // grouping can work on ordinals without looking up strings.
                        ValueMatrixInfo memberOrdinal = new ValueMatrixInfo() { Ordinal = members[memberKey].Ordinal, Member = rawValue };
                        var info = valueMatrix[i];
                        // A row shorter than this field's position is extended by appending the
                        // cell and storing a new array in its place.
                        if (fieldPosition < info.Length)
                        {
                            info[fieldPosition] = memberOrdinal;
                        }
                        else
                        {
                            valueMatrix[i] = info.Append(memberOrdinal).ToArray();
                        }
                    }
                    field.IsMembersFilled = true;
                }
            }
            return true;
        }

        /// <summary>
        /// Adds row index to an existing member, or creates a member whose ordinal is the running
        /// count plus one. Values A, B, A give A ordinal 1 with indexes 0 and 2, and B ordinal 2
        /// with index 1. Caption uses the formatted text and Name the key; both fall back to the
        /// locale text for nulls. A new member is drilled when either isExpandAll or the field's
        /// own ExpandAll is true. Returns the updated count.
        /// </summary>
        private int UpdateDateMembers(string fieldName, Dictionary<string, Members> members, string memberKey, string formattedKey, int membersCount, bool isMemberNull, string localeText, int index)
        {
            if (members.TryGetValue(memberKey, out var valueMember))
            {
                valueMember.Index.Add(index);
            }
            else
            {
                membersCount++;
                var memberName = formattedKey ?? localeText;
                var name = !isMemberNull ? memberKey : localeText;
                //Here we are going to update the field members into the field list
                Members allMembers = new Members() { Index = new List<int>() { index }, Ordinal = membersCount, IsDrilled = (isExpandAll == true || FieldList[fieldName].ExpandAll == true), Caption = memberName, Name = name };
                members[memberKey] = allMembers;
            }
            return membersCount;
        }
    }
}
