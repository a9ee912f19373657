/*
 * Records a measure axis string, a measure index and a list of value strings.
 */
using System.Collections.Generic;
namespace Syncfusion.Pivot.Engine
{
    internal class MeasureInfo
    {
        
        internal string MeasureAxis { get; set; }
        
        internal int MeasureIndex { get; set; }
        
        internal List<string> ValueInfo { get; set; }
    }
}
