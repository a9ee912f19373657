/*
 * Holds two lists of XML nodes, one for value tuples and one for header tuples.
 */
using System.Collections.Generic;
using System.Xml;
using System.Data.Common;
namespace Syncfusion.Pivot.Engine
{
    internal class OrderedInfo
    {
        
        internal List<XmlNode> OrderedValueTuples { get; set; }
        
        internal List<XmlNode> OrderedHeaderTuples { get; set; }
    }
}
