/*
 * Bundles the computed pivot output. Values are held in a dense two-level Matrix. Row and column
 * headers are held in a dense outer Matrix of sparse ContentMatrix rows. The field list and an
 * update flag are kept alongside.
 */
using System.Collections.Generic;

namespace Syncfusion.Pivot.Engine
{
    internal class EngineInfo
    {
        
        internal Matrix<Matrix<AxisSet>> PivotValues { get; set; }
        
        internal Matrix<ContentMatrix<AxisSet>> ColumnHeaders { get; set; }
        
        internal Matrix<ContentMatrix<AxisSet>> RowHeaders { get; set; }
        
        internal Dictionary<string, Field> FieldList { get; set; }
        
        internal bool IsEngineUpdated { get; set; }
    }
}
