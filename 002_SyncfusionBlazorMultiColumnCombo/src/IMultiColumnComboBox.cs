/*
 * The non-generic face of SfMultiColumnComboBox that its column children reach through a cascading
 * value, so a MultiColumnComboboxColumns container can hand over its columns without knowing the
 * combo box's value and item types.
 */
using System.Threading.Tasks;

namespace Syncfusion.Blazor.MultiColumnComboBox
{
    /// <summary>
    /// Implemented by the MultiColumnComboBox component to receive the declared columns.
    /// </summary>
    public interface IMultiColumnComboBox
    {
        /// <summary>
        /// Adds the columns of the given container to the popup grid's columns.
        /// </summary>
        Task UpdateChildProperties(MultiColumnComboboxColumns properties);
    }
}
