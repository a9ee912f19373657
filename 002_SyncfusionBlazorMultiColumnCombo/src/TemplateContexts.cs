/*
 * The contexts passed to the combo box's templates: GroupTemplate receives a group caption (built
 * from the grid's caption context), FooterTemplate a footer context.
 */
namespace Syncfusion.Blazor.MultiColumnComboBox
{
    /// <summary>
    /// The context of GroupTemplate: one group of the popup grid.
    /// </summary>
    public class GroupTemplateContext
    {
        /// <summary>
        /// The number of items in the group.
        /// </summary>
        public int Count { get; set; }

        /// <summary>
        /// The group's key, the shared value of the group field.
        /// </summary>
        public object Key { get; set; }

        /// <summary>
        /// The group field.
        /// </summary>
        public string Field { get; set; }

        /// <summary>
        /// The header text of the group field's column.
        /// </summary>
        public string HeaderText { get; set; }
    }

    /// <summary>
    /// The context of FooterTemplate, shown at the foot of the popup.
    /// </summary>
    public class FooterTemplateContext
    {
    }
}
