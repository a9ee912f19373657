/*
 * Flat tree-view node record: Id and ParentId link nodes into a hierarchy, alongside a folder name
 * and expand flags.
 */
namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    internal class TreeviewSheetDetails
    {
        public string Id { get; set; }
        public string ParentId { get; set; }
        public string FolderName { get; set; }
        public bool Expanded { get; set; }
        public bool HasSubFolders { get; set; }
    }
}
