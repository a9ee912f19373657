/*
 * The engine's own state: the working fields that the other pieces of PivotEngine read and
 * write, the names the formula evaluator compares its regex groups with, and the suffix of
 * custom-group fields. InitProperties and RenderEngine set the fields at the start of a render;
 * ClearProperties and Dispose drop them again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Syncfusion.Pivot.Engine
{
    public partial class PivotEngine<TValue>
    {
        #region Constants

        // Function names as the math regex captures them (group 2).
        private const string ROUND = "Round";
        private const string SQRT = "Sqrt";
        private const string CBRT = "Cbrt";
        private const string ABS = "Abs";
        private const string FLOOR = "Floor";
        private const string SIN = "Sin";
        private const string COS = "Cos";
        private const string TAN = "Tan";
        private const string EXP = "Exp";
        private const string LOG = "Log";
        private const string LOG10 = "Log10";
        private const string CEILING = "Ceiling";
        private const string POW = "Pow";
        private const string MIN = "Min";
        private const string MAX = "Max";

        // Operators as the logical and relational regexes capture them (group 2), and the text a
        // true comparison is written back as (bool.ToString()).
        private const string AND = "AND";
        private const string OR = "OR";
        private const string TRUE = "True";
        private const string GREATER_THAN_EQUAL = ">=";
        private const string LESS_THEN_EQUAL = "<=";
        private const string EQUALS = "==";
        private const string NOT_EQUALS = "!=";

        /// <summary>
        /// The suffix that names the field a custom group adds to its base field.
        /// </summary>
        internal const string CUSTOM_GROUP_REGEX = PivotConstant.CUSTOM_GROUP;

        #endregion

        #region Fields

        /// <summary>
        /// One row per record and one cell per field: the member's ordinal and raw value.
        /// </summary>
        private ValueMatrixInfo[][] valueMatrix;

        /// <summary>
        /// Raw-data indexes of the records that pass the filters.
        /// </summary>
        private List<int> filterMembers = new List<int>();

        /// <summary>
        /// The same indexes, keyed by their text.
        /// </summary>
        private Dictionary<string, int> filterMembersPosition = new Dictionary<string, int>();

        /// <summary>
        /// Member filter state per field name.
        /// </summary>
        private Dictionary<string, FilterInfo> fieldBasedFilterInfo = new Dictionary<string, FilterInfo>();

        /// <summary>
        /// Field types the caller supplied ("string", "number", "datetime"...), by field name.
        /// </summary>
        private Dictionary<string, string> fieldType;

        /// <summary>
        /// Property descriptors of the bound records (DataTable columns or object properties).
        /// </summary>
        private List<PropertyDescriptor> itemProperties;

        /// <summary>
        /// Headers selected by the advanced summary types (parent totals, difference-from).
        /// </summary>
        private AggregateHeader aggregateHeaderInfo;

        /// <summary>
        /// The figure each advanced value cell shows, kept until every base and total has been
        /// read and then written to the cell's Value, so that an export writes what the grid shows.
        /// </summary>
        private readonly Dictionary<AxisSet, double> advancedCellValues = new Dictionary<AxisSet, double>();

        /// <summary>
        /// Headers a value filter keeps.
        /// </summary>
        private List<AxisSet> valueFilteredHeaders;

        private AxisSet rowGrandTotal;

        private AxisSet columnGrandTotal;

        /// <summary>
        /// The caller's callback that may override each value cell.
        /// </summary>
        private Func<AggregateEventArgs, Task<AggregateEventArgs>> getValueCellInfo;

        /// <summary>
        /// Deepest row level in the tabular layout.
        /// </summary>
        private int rowMaxLevel;

        /// <summary>
        /// Width of a row when sub-totals stand at the top.
        /// </summary>
        private int reformAxisCount;

        // The formula evaluator's regexes; UpdateCalcExpressionInfo builds them and drops them.
        private Regex mathRegex;
        private Regex bracesRegex;
        private Regex ternaryRegex;
        private Regex relationalRegex;
        private Regex logicalRegex;
        private Regex arithmeticRegex;

        private bool allowDataCompression;
        private bool enablePaging;
        private bool enableVirtualization;
        private bool enableOptimizedRendering;
        private bool enableDrillThrough;
        private bool isTabular;
        private bool isEditing;
        private bool isExpandAll;
        private bool isHeadersFramed;
        private bool isLastMemberAdded;
        private bool isValueFilterApplied;
        private bool isValueFiltersAvail;
        private bool showSubTotalsAtTop;
        private bool showSubTotalsAtBottom;

        #endregion
    }
}
