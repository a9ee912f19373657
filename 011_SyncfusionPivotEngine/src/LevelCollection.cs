/*
 * Holds one level's unique name, parent and member type as strings.
 */
using System.Data.Common;
namespace Syncfusion.Pivot.Engine
{
    internal class LevelCollection
    {
        
        internal string UniqueName { get; set; }
        
        internal string Parent { get; set; }
        
        internal string MemberType { get; set; }
    }
}
