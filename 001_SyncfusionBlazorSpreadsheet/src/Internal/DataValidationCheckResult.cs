/*
 * Carries three results of a data-validation check as one value type: the HasMultipleValidations
 * and HasNormalCell flags and the ValidationCount count.
 */
using global::System;
using global::System.Collections.Generic;
using global::System.Text;
using global::System.Threading.Tasks;
using Syncfusion.Blazor.Lists;
using Syncfusion.Blazor.Navigations;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    internal struct DataValidationCheckResult
    {
        internal bool HasMultipleValidations { get; set; }
        internal bool HasNormalCell { get; set; }
        internal int ValidationCount { get; set; }
    }
}
