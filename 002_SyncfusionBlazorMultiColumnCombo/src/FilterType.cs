/*
 * How typed text is matched against the items. The lower-case member names are the operators
 * that the component's query and its in-memory filter use (startswith, endswith, contains, equals).
 */
namespace Syncfusion.Blazor.MultiColumnComboBox
{
    /// <summary>
    /// Specifies how the typed text is matched when filtering.
    /// </summary>
    public enum FilterType
    {
        /// <summary>The item text starts with the typed text.</summary>
        StartsWith,
        /// <summary>The item text ends with the typed text.</summary>
        EndsWith,
        /// <summary>The item text contains the typed text.</summary>
        Contains,
        /// <summary>The item text equals the typed text.</summary>
        Equals
    }
}
