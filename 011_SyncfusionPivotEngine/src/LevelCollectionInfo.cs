/*
 * Pairs a level position with a flag that says whether children exist.
 */
namespace Syncfusion.Pivot.Engine
{
    internal class LevelCollectionInfo
    {
        internal int Position { get; set; }

        internal bool HasChild { get; set; }
    }
}
