using System.Collections.Generic;
using System.ComponentModel;

namespace Syncfusion.Pivot.Engine
{
    /// <summary>
    ///  Represents the class that is used to send and receive information between the PivotView component and PivotEngine 
    ///  while performing the respective actions like paging, sorting, exporting, etc.
    /// </summary>
    
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class CustomProperties
    {

        /// <summary>
        /// Indicates whether the paging option is enabled or disabled.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool EnablePaging { get; set; }

        /// <summary>
        /// Indicates whether the values sorting option is enabled or disabled.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool EnableValueSorting { get; set; }

        /// <summary>
        /// Indicates whether the pivot table optimized rendering option is enabled.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool EnableOptimizedRendering { get; set; }

        /// <summary>
        /// Indicates whether the tabular form is on or off.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsTabular { get; set; }

        /// <summary>
        /// Indicates whether the field list option is enabled in the pivot table.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShowFieldList { get; set; }

        /// <summary>
        /// Indicates the visibility of the grouping bar.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShowGroupingBar { get; set; }

        /// <summary>
        /// Indicates whether the auto fit option is enabled or disabled in the pivot table.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool EnableAutoFit { get; set; }

        /// <summary>
        /// Indicates whether the tooltip support is enabled or not in the pivot table.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShowToolTip { get; set; }

        /// <summary>
        /// Indicates whether to show or hide the pivot chart for the pivot table.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShowPivotChart { get; set; }

        /// <summary>
        /// Indicates the type of charts that are to be displayed for the pivot table.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ChartSeriesType ChartType { get; set; }

        /// <summary>
        /// Indicates virtualization support for engine.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool EnableVirtualization { get; set; }

        /// <summary>
        /// It holds the field list
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Dictionary<string, string> FieldType { get; set; }

        /// <summary>
        /// Indicates the underlying drillthrough support in the pivot table.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool EnableDrillThrough { get; set; }

        /// <summary>
        /// Specifies the locale
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string Locale { get; set; }

        /// <summary>
        /// it hold the mode as JSon or XMLA.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string Mode { get; set; }

        /// <summary>
        /// It holds the page Settings
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public PageSettings PageSettings { get; set; }

        /// <summary>
        /// It hold the saved fields
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Dictionary<string, Field> SavedFieldList { get; set; }

        /// <summary>
        /// It hold the saved fields
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public List<Field> SavedFieldListData { get; set; }

        /// <summary>
        /// It holds the chart Settings
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ChartSettings ChartSettings { get; set; }
        
        /// <summary>
        /// It holds the grid Settings.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public GridSettings GridSettings { get; set; }

        /// <summary>
        /// Indicates whether to consider the datasoure fieldsList or savedFieldList while performing compression
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool AllowDataCompression { get; set; }
    }

}
