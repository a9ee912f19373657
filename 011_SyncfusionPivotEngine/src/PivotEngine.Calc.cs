/*
 * Builds the engine's inputs for calculated fields and for the raw data source. Calculated field
 * settings are copied into the calculatedFields lookup, each field is added to Fields and its
 * formula's Type(Field) tokens to calculatedFormulas. OnCalcOperation then registers a new or
 * edited calculated field, rescales the header counts and rebuilds the engine.
 * GetCalculatedFieldValue substitutes aggregated numbers into a field's formula text and evaluates
 * it. UpdateCalcExpressionInfo creates or drops the cached regexes used on formula text.
 * UpdateDataSource detects the data's shape and captures field names or property descriptors, plus
 * a dynamic row list.
 */
namespace Syncfusion.Pivot.Engine
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Dynamic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Threading.Tasks;

    /// <summary>
    /// Represents PivotEngine class.
    /// </summary>
    /// <typeparam name="TValue"></typeparam>
    public partial class PivotEngine<TValue>
    {
        #region UpdateCalculation


        private void GetCalculatedField()
         {
            // Entries go through AddOrUpdateItem keyed by Name, so a repeated name is stored under
            // the same key; ActualFormula starts out equal to Formula.
            for (int index = 0; index < this.DataSourceSettings.CalculatedFieldSettings.Count; index++)
            {
                this.calculatedFields.AddOrUpdateItem(this.DataSourceSettings.CalculatedFieldSettings[index].Name, new CalculatedFields
                {
                    Name = this.DataSourceSettings.CalculatedFieldSettings[index].Name,
                    Formula = this.DataSourceSettings.CalculatedFieldSettings[index].Formula,
                    FormatString = this.DataSourceSettings.CalculatedFieldSettings[index].FormatString,
                    HierarchyUniqueName = this.DataSourceSettings.CalculatedFieldSettings[index].HierarchyUniqueName,
                    ActualFormula = this.DataSourceSettings.CalculatedFieldSettings[index].Formula
                });

                // The field joins Fields, so the field list gives it an entry at its own position.
                // Each Type(Field) token over a known field, quotes included, is recorded with its
                // aggregate type and the field's position: "Sum(Amount)"/"Sum(Units)" gives Sum
                // over Amount and Sum over Units, and each token is later replaced by its number.
                string name = this.DataSourceSettings.CalculatedFieldSettings[index].Name;
                if (!this.Fields.Contains(name))
                {
                    this.Fields.Add(name);
                }
                this.calculatedFormulas[name] = Regex.Matches(this.DataSourceSettings.CalculatedFieldSettings[index].Formula, "\"?(\\w+)\\(([^()\"]+)\\)\"?")
                    .Where(match => this.Fields.Contains(match.Groups[2].Value))
                    .Select(match => new CalculatedFormulas { Formula = match.Value, Type = match.Groups[1].Value, Index = this.Fields.IndexOf(match.Groups[2].Value) }).ToList();
            }
        }

        internal async Task OnCalcOperation(CalculatedFields field, DataOptions dataSourceSettings)
        {
            #region update datasourceSettings
            // Settings are applied before members are re-read from HeaderInfo and formatted fields
            // are reset, so the later field lookups see the new configuration.
            this.UpdateDataSourceSettings(dataSourceSettings);
            this.RowMembers = this.HeaderInfo.RowHeaders;
            this.ColumnMembers = this.HeaderInfo.ColumnHeaders;
            this.SetFormattedFields();

            #endregion

            #region Update ValueList

            this.GetCalculatedField();

            // An existing field only takes the new formula; header counts stay unchanged because
            // the value count is unchanged.
            if (this.FieldList.TryGetValue(field.Name, out Field value))
            {
                value.Formula = field.Formula;
            }
            else
            {
                this.FieldList[field.Name] = new Field
                {
                    Id = field.Name,
                    Caption = field.Name,
                    Type = "number",
                    AggregateType = "CalculatedField",
                    FilterType = string.Empty,
                    Index = this.Fields.Count - 1,
                    Filter = new List<string>(),
                    Sort = this.DataSourceSettings.EnableSorting ? "Ascending" : "None",
                    IsSelected = true,
                    IsExcelFilter = false,
                    Formula = field.Formula
                };

                // The count includes the newly added value field, so the old per-value block count
                // is RowCount divided by count minus one. For example, RowCount 30 with 3 valid
                // values gives 30 / 2 * 3 = 45 header rows.
                List<FieldOptions> validValues = this.GetValidFields(this.DataSourceSettings.Values, false);
                if (this.DataSourceSettings.ValueAxis.Equals("row", StringComparison.Ordinal))
                {
                    this.HeaderInfo.RowHeadersCount = this.ScrollPageInfo.RowCount =
                        (this.ScrollPageInfo.RowCount / Math.Max(validValues.Count - 1, 1)) * validValues.Count;
                }
                else
                {
                    this.HeaderInfo.ColumnHeadersCount = this.ScrollPageInfo.ColumnCount =
                        (this.ScrollPageInfo.ColumnCount / Math.Max(validValues.Count - 1, 1)) * validValues.Count;
                }
            }

            #endregion
            // Members are refilled before UpdateEngine, so the rebuilt table includes the new
            // field's values.
            await this.FillFieldMembers(true);
            this.UpdateEngine();
        }

        /// <summary>
        /// Resolves the calculated field at valueIndex, replaces each recorded formula token in its
        /// formula text with the aggregated value at this row and column, then evaluates the
        /// resulting string.
        /// </summary>
        private double? GetCalculatedFieldValue(List<int> rowIndex, SortedList<int, int> columnIndex, int valueIndex)
        {
            bool isSuccess = true;
            CalculatedFields field = this.calculatedFields[this.Fields[valueIndex]];
            string formula = field.Formula;
            Dictionary<string, double?> formulaValues = new Dictionary<string, double?>();
            bool isNull = false;
            if (this.calculatedFormulas.TryGetValue(field.Name, out List<CalculatedFormulas> formulas))
            {
                for (int i = 0; i < formulas.Count; i++)
                {
                    // Entries sharing the same token text reuse the first aggregate from
                    // formulaValues; a null aggregate is cached as 0, so only its first occurrence
                    // marks the result as null.
                    double? value = formulaValues.TryGetValue(formulas[i].Formula, out double? oldValue) ? oldValue : null;
                    // Entries with a negative Index and no cached value stay null; they are
                    // written as "0" and mark isNull.
                    if (value == null && formulas[i].Index >= 0)
                    {
                        value = this.GetAggregatedValue(rowIndex, columnIndex, formulas[i].Index, formulas[i].Type, this.FieldList[this.Fields[formulas[i].Index]].Type);
                        formulaValues.Add(formulas[i].Formula, value ?? 0);
                    }

                    string stringValue = value.HasValue ? PivotUtils.ConvertToString(value ?? 0) : null;
                    // Replace rewrites every occurrence of the token in the text. For example, a
                    // token aggregating to 12.5 becomes the converted string of 12.5 wherever it
                    // appears.
                    formula = formula.Replace(formulas[i].Formula, stringValue == null ? "0" : stringValue, StringComparison.Ordinal);

                    if (!isNull && stringValue == null)
                    {
                        isNull = true;
                    }
                }
            }

            // Spaces are stripped before evaluation, and isNull tells Evaluate that at least one
            // operand had no value.
            double? data = this.Evaluate(formula.Replace(" ", string.Empty, StringComparison.Ordinal), isNull);

            if (!isSuccess)
            {
                return null;
            }

            return data;
        }

        /// <summary>
        /// Creates each regex once and reuses it on later calls; passing true sets them all to
        /// null. The number pattern accepts an optional minus, digits, and an exponent only after a
        /// fractional part, or Infinity and NaN. The patterns match the innermost parenthesised
        /// group, a named math function with its innermost arguments, True or False followed by
        /// ?a:b, two numbers around a comparison or around + - * /, and True or False joined by OR
        /// or AND.
        /// </summary>
        private void UpdateCalcExpressionInfo(bool isDestroyed = false)
        {
            this.bracesRegex = isDestroyed ? null : this.bracesRegex ?? new Regex(@"\(([^\(\)]*)\)", RegexOptions.CultureInvariant);
            this.mathRegex = isDestroyed ? null : this.mathRegex ?? new Regex(@"(\bMath.\b)?(\bPow|Round|Sqrt|Cbrt|Abs|Min|Max|Floor|Sin|Cos|Tan|Exp|Log|Log10|Ceiling\b)+\(([^\(\)]*)\)", RegexOptions.CultureInvariant);
            this.ternaryRegex = isDestroyed ? null : this.ternaryRegex ?? new Regex(@"(True|False)\??(-?\d+(?:\.\d+(?:E\d+)?)?|[-]?Infinity|NaN)\:(-?\d+(?:\.\d+(?:E\d+)?)?|[-]?Infinity|NaN)", RegexOptions.CultureInvariant);
            this.relationalRegex = isDestroyed ? null : this.relationalRegex ?? new Regex(@"(-?\d+(?:\.\d+(?:E\d+)?)?|[-]?Infinity|NaN)\s*([!\<\>]+[=]{0,1}|[=]{2})[\s+]?(-?\d+(?:\.\d+(?:E\d+)?)?|[-]?Infinity|NaN)", RegexOptions.CultureInvariant);
            this.arithmeticRegex = isDestroyed ? null : this.arithmeticRegex ?? new Regex(@"(-?\d+(?:\.\d+(?:E\d+)?)?|[-]?Infinity|NaN)\s*([-+\/\*])[\s+]?(-?\d+(?:\.\d+(?:E\d+)?)?|[-]?Infinity|NaN)", RegexOptions.CultureInvariant);
            this.logicalRegex = isDestroyed ? null : this.logicalRegex ?? new Regex(@"(True|False)+(OR|AND)+(True|False)", RegexOptions.CultureInvariant);
        }
        #endregion

        #region Private Properties

        /// <summary>
        /// Raw source supplied by the caller, which can be a DataTable, DataRowView items, Expando
        /// or Dynamic objects, an IQueryable, a typed list or string arrays.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public dynamic Data { get; set; }

        /// <summary>
        /// Row list the engine reads after UpdateDataSource, holding DataRowView items for tables
        /// and the list items otherwise.
        /// </summary>
        internal List<dynamic> CastData { get; set; }

        #endregion

        #region DataSource

        /// <summary>
        /// Method to apply the datasource.
        /// </summary>
        /// <returns></returns>
        private void UpdateDataSource()
        {
            bool isExternal = (this.Data != null) ? true : false;

            // Runs only when data is present and has not already been compressed under
            // compression; otherwise the existing helper and rows are kept.
            if (isExternal && (!this.allowDataCompression || !this.IsDataCompressed))
            {
                // The previous helper is disposed and replaced, so the detected type and
                // properties always describe the current Data.
                this.PropHelper?.Dispose();
                this.PropHelper = new PropertyInfoHelper<TValue>();

                // if the Data is a DataTable or a collection of DataRowView
                if ((this.Data is DataTable && (this.Data as DataTable).DefaultView != null) || ((IEnumerable<dynamic>)this.Data).FirstOrDefault() is DataRowView)
                {
                    // A DataRowView collection is swapped for the table behind its first row's
                    // view, so the rest of the method only deals with a DataTable.
                    if ((this.Data as DataTable)?.DefaultView == null && ((IEnumerable<dynamic>)this.Data).FirstOrDefault() is DataRowView)
                    {
                        this.Data = ((IEnumerable<DataRowView>)this.Data).FirstOrDefault().DataView.Table;
                    }

                    this.PropHelper.DataType = DataType.DataTable;
                    if (!this.IsGroupingUpdated)
                    {
                        this.itemProperties = ((ITypedList)(this.Data as DataTable).DefaultView).GetItemProperties(null).Cast<PropertyDescriptor>().ToList();
                    }
                    else
                    {
                        this.ConvertToDataTable(typeof(DataTable));
                    }
                }
                // if the Data is collectionview(dynamic,expando)
                else if (((IEnumerable<dynamic>)this.Data).FirstOrDefault() is ExpandoObject)
                {
                    this.PropHelper.DataType = DataType.ExpandoObject;
                    var list = new List<dynamic>();
                    list.Add(((IEnumerable<dynamic>)this.Data).FirstOrDefault());
                    // Field names come from the first object only, so keys present only on later
                    // rows are not picked up.
                    this.Fields = DataUtil.GetColumnType(list, true, null).Select(item => item.Key).ToList();
                }
                else if (((IEnumerable<dynamic>)this.Data).FirstOrDefault() is DynamicObject)
                {
                    this.PropHelper.DataType = DataType.DynamicObject;
                    this.Fields = PivotUtils.GetDynamicDataType(((IEnumerable<dynamic>)this.Data).FirstOrDefault() as DynamicObject).Select(item => item.Key).ToList();
                }
                else
                {
                    // A query is materialised into a list because the steps below cast Data to
                    // IList.
                    if (this.Data is IQueryable)
                        this.Data = (this.Data as IQueryable<TValue>).ToList();

                    if (!this.IsGroupingUpdated)
                    {
                        // For an empty list, or a helper type other than Object, properties come
                        // from TValue rather than the first item's runtime type.
                        this.itemProperties = (this.PropHelper.DataType == DataType.Object && (this.Data as IList).Count > 0) ?
                                TypeDescriptor.GetProperties((this.Data as IList)[0].GetType()).Cast<PropertyDescriptor>().ToList() :
                                TypeDescriptor.GetProperties(typeof(TValue)).Cast<PropertyDescriptor>().ToList();
                    }
                    else
                    {
                        this.ConvertToDataTable(null);
                    }
                }

                this.CastData = this.Data is DataTable ? (this.Data as DataTable).DefaultView.Cast<dynamic>().ToList() : (this.Data as IList).Cast<dynamic>().ToList();

                // To handle csv type data
                if (!(this.Data is DataTable) && (this.Data as IList).Count > 0 && (this.Data as IList)[0] is string[])
                {
                    this.PropHelper.DataType = DataType.CSV;
                    this.Fields = (this.CastData[0] as string[]).ToList();
                    this.CastData.RemoveAt(0);
                }
            }
        }
        #endregion
    }
}
