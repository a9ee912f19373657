/*
 * Checkbox option item that pairs an Id and a label with a checked state.
 */
namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    internal class SheetOptionItem
    {
        public string Id { get; set; }

        public string Label { get; set; }

        public bool IsChecked { get; set; }
    }
}
