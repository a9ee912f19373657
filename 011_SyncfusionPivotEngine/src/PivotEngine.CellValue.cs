/*
 * Folds one incoming value into a pivot cell, writing results into existingData through
 * SetHeaderValue under the value field's name and index. It first seeds or normalises the cell
 * from existingValue. It then applies the summary type: count increments, min and max replace on a
 * strictly smaller or larger value, product multiplies and any other type adds. The seeding step
 * also assigns the seed to existingValue, so the switch works on the seeded value.
 */
using System;
using System.Linq;
using System.Text.Json;

namespace Syncfusion.Pivot.Engine
{
    /// <summary>
    /// Class to perform OLAP operation and to provide raw data.
    /// </summary>
    public partial class PivotEngine<TValue>
    {
                /// <exclude/>
				/// <summary>
				/// Gets the field value.
				/// </summary>
				/// <param name="valueField"> The value field. </param>
				/// <param name="existingData"> The existing data. </param>
				/// <param name="existingValue"> The existing value. </param>
				/// <param name="currentValue"> The current value. </param>
				/// <param name="index"> The index. </param>

		private Object GetFieldValue(FieldOptions valueField, dynamic existingData, dynamic existingValue, dynamic currentValue, Int32 index)
        {
            // When the data type is Default, arithmetic runs through dynamic operators on the raw
            // values; otherwise both operands go through PivotUtils.ConvertToDouble first.
            var defaultDataType = PropHelper.DataType == DataType.Default;
            var culInfo = System.Globalization.CultureInfo.InvariantCulture;
            double res;
            if (existingValue == null)
            {
                // An empty cell is seeded with the identity for its summary: 1 for product, null
                // for min and max, and 0 for everything else.
                existingValue = valueField.Type == SummaryTypes.Product ? (object)1 : (valueField.Type == SummaryTypes.Min || valueField.Type == SummaryTypes.Max ? null : (object)0);
                this.SetHeaderValue(existingData, valueField.Name, index, (object)existingValue);
            }
            else
            {
                // Parsing uses NumberStyles.Any with the invariant culture, so a string like
                // "1,234.5" counts as numeric, while any other unparsable value resets the cell to
                // 1.
                if (!(existingValue is double) && (existingValue == null || !double.TryParse(PivotUtils.ConvertToString(existingValue), System.Globalization.NumberStyles.Any, culInfo, out res)))
                    this.SetHeaderValue(existingData, valueField.Name, index, 1);
            }
            switch (valueField.Type)
            {
                case SummaryTypes.Count:
                    // Count ignores currentValue and adds one to the existing value, so 3 becomes
                    // 4.
                    this.SetHeaderValue(existingData, valueField.Name, index, (!defaultDataType ? PivotUtils.ConvertToDouble(existingValue) : existingValue) + 1);
                    break;
                case SummaryTypes.Min:
                    // With no existing value, min takes the current value.
                    if (existingValue == null)
                        this.SetHeaderValue(existingData, valueField.Name, index, !defaultDataType ? PivotUtils.ConvertToDouble(currentValue) : currentValue);
                    if (existingValue != null)
                    {
						var val1 = PivotUtils.ConvertToDouble(existingValue);
						var val2 = PivotUtils.ConvertToDouble(currentValue);
						// The comparison is strict, so a tie keeps the existing value.
						if (val1 > val2)
						{
							this.SetHeaderValue(existingData, valueField.Name, index, !defaultDataType ? PivotUtils.ConvertToDouble(currentValue) : currentValue);
						}
					}
                    break;
                case SummaryTypes.Max:
                    // With no existing value, max takes the current value.
                    if (existingValue == null)
                        this.SetHeaderValue(existingData, valueField.Name, index, !defaultDataType ? PivotUtils.ConvertToDouble(currentValue) : currentValue);
                    if (existingValue != null)
                    {
						var val1 = PivotUtils.ConvertToDouble(existingValue);
						var val2 = PivotUtils.ConvertToDouble(currentValue);
						if (val1 < val2)
						{
							this.SetHeaderValue(existingData, valueField.Name, index, !defaultDataType ? PivotUtils.ConvertToDouble(currentValue) : currentValue);
						}
                    }
                    break;
                case SummaryTypes.Product:
					// For example, an existing 2 and a current 3 give 6.
					this.SetHeaderValue(existingData, valueField.Name, index, !defaultDataType ? PivotUtils.ConvertToDouble(currentValue) * PivotUtils.ConvertToDouble(existingValue) : currentValue * existingValue);
                    break;
                default:
                    // Sum and every summary type not matched above fall through to addition.
                    this.SetHeaderValue(existingData, valueField.Name, index, !defaultDataType ? PivotUtils.ConvertToDouble(currentValue) + PivotUtils.ConvertToDouble(existingValue) : currentValue + existingValue);
                    break;
            }
            // The returned object is the existingData passed in.
            return existingData;
        }
    }
}
