/*
 * Records totals for a set of XML members: an overall count, a start position that stays null
 * until it is set, an ordinal, and drill details.
 */
using System.Collections.Generic;
using System.Xml;
using System.Data.Common;
namespace Syncfusion.Pivot.Engine
{
    internal class TotalCollection
    {   
        internal int AllCount { get; set; }
        
        internal System.Nullable<int> AllStartPosition { get; set; }
        
        internal int Ordinal { get; set; }
        
        internal XmlNodeList Members { get; set; }
        
        internal List<DrillInfo> DrillInfo { get; set; }
    }
}
