/*
 * Pairs a level position with a hierarchy position.
 */
namespace Syncfusion.Pivot.Engine
{
    internal class HierarchyCollectionInfo
    {
        internal int LevelPosition { get; set; }

        internal int HierarchyPosition { get; set; }
    }
}
