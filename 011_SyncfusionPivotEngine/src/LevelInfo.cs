/*
 * Pairs an XML node with an integer index.
 */
using System.Xml;
using System.Data.Common;

namespace Syncfusion.Pivot.Engine
{
    internal class LevelInfo
    {
        
        internal int Index { get; set; }
        
        internal XmlNode Node { get; set; }
    }
}
