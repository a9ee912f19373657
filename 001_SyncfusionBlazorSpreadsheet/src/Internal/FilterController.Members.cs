/*
 * Members of the filter module that the newer filter code (FilterByCellValueAsync,
 * ClearAllFiltersAsync of SfSpreadsheet, ReapplyFiltersAsync and FilterCommand's undo) reaches:
 * the active sheet's hidden-row state, its filtered columns and their values, applying a column's
 * stored cell-value filter, and clearing filters without a history transaction of their own.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Syncfusion.XlsIO;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    internal partial class FilterController
    {
        /// <summary>The row indexes the filters hide on the active sheet.</summary>
        internal HashSet<int> FilteredHiddenRows => this.Parent.GetActiveSheet().HiddenRow;

        /// <summary>The hidden flags of the active sheet's rows.</summary>
        internal List<bool> HiddenRows => this.Parent.GetActiveSheet().HiddenRows;

        /// <summary>The filtered columns of the active sheet.</summary>
        internal IDictionary<int, SpreadsheetColumn> FilterColumns => this.Parent.GetActiveSheet().FilteredColumns;

        /// <summary>The selected values of each filtered column of the active sheet.</summary>
        internal IDictionary<int, List<string>> FilterValues => this.GetFilterStateValue(this.FilterColumns ?? new Dictionary<int, SpreadsheetColumn>());

        /// <summary>
        /// Applies the cell-value filter stored on the active sheet's column (0-based index): its
        /// first condition operator with its first filter value.
        /// </summary>
        internal Task ApplyFilterAsync(int columnIndex)
        {
            SpreadsheetColumn column = this.Parent.GetActiveSheet().FilteredColumns[columnIndex];
            column.Index = columnIndex + 1;
            string operator1 = column.FilterCondition != null && column.FilterCondition.TryGetValue(Constants.LOGICALOPERATIONOPERATOR1, out string op) ? op : Constants.OPERATOREQUAL;
            object value1 = column.FilterValue?.FirstOrDefault() ?? string.Empty;
            return this.ApplyFilterAsync(column, operator1, value1, null, null);
        }

        /// <summary>Removes every filter condition of the active worksheet and its sheet model state.</summary>
        internal void ClearAllFilters()
        {
            ClearAllWorksheetFilters(this.Parent.ExcelLibrary.GetActiveWorksheet());
            ClearActiveSheetFilterState(this.Parent.GetActiveSheet());
        }

        /// <summary>Clears every column filter of the worksheet and sets its filter range again.</summary>
        private Task ClearAndResetFiltersAsync(IWorksheet worksheet, IRange filterRange)
        {
            ClearAllWorksheetFilters(worksheet);
            worksheet.AutoFilters.FilterRange = filterRange;
            return Task.CompletedTask;
        }
    }
}
