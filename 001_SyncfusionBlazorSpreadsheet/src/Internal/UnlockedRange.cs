/*
 * Record that identifies a range by Id and Name, with its Value string.
 */
namespace Syncfusion.Blazor.Spreadsheet.Internal
{
    internal class UnlockedRange
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Value { get; set; }
    }
}
