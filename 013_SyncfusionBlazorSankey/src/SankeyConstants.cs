/*
 * Holds the JavaScript interop function names the chart calls and the separator used to split
 * element ids.
 */
namespace Syncfusion.Blazor.Sankey
{
    /// <summary>
    /// Contains the constants of Sankey.
    /// </summary>
    public static class SankeyConstants
    {
        internal const string SANKEYCHARTINTROP = "sfBlazor.Sankey.";

        internal const string INITIALIZE = "sfBlazor.Sankey.initializeSankey";

        internal const string GET_SANKEY_PARENT_SIZE = "sfBlazor.Sankey.getSankeyParentSize";

        internal const string GET_CHAR_COLLECTION_SIZE = "sfBlazor.Sankey.getSankeyCharCollectionSize";

        internal static string REMOVE_CLIP_PATHS_FROM_GROUPS = "sfBlazor.Sankey.removeClipPathsFromGroups";

        /// <summary>
        /// Split character for node and link element ids in the tooltip hit tests.
        /// </summary>
        internal static string UNDERSCORE = "_";
    }
}
