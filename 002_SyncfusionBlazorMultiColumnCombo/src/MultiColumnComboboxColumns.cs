/*
 * Declares the columns of the combo box's popup grid in child content:
 * <MultiColumnComboboxColumns><MultiColumnComboboxColumn Field="..." Header="..."/></MultiColumnComboboxColumns>.
 * Each column adds itself to its container when it is initialized; after its first render the
 * container hands the whole list to the combo box once (UpdateChildProperties appends, so it is
 * called only once), which turns the columns into grid columns.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.Grids;

namespace Syncfusion.Blazor.MultiColumnComboBox
{
    /// <summary>
    /// The container of the popup grid's column definitions.
    /// </summary>
    public class MultiColumnComboboxColumns : ComponentBase
    {
        /// <summary>
        /// The combo box that owns the columns.
        /// </summary>
        [CascadingParameter] internal IMultiColumnComboBox Parent { get; set; }

        /// <summary>
        /// The column definitions.
        /// </summary>
        [Parameter] public RenderFragment ChildContent { get; set; }

        /// <summary>
        /// The columns declared in child content, in their order.
        /// </summary>
        public List<MultiColumnComboboxColumn> ComboboxColumns { get; set; } = new List<MultiColumnComboboxColumn>();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<CascadingValue<MultiColumnComboboxColumns>>(0);
            builder.AddComponentParameter(1, "Value", this);
            builder.AddComponentParameter(2, "IsFixed", true);
            builder.AddComponentParameter(3, "ChildContent", ChildContent);
            builder.CloseComponent();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            if (firstRender && Parent != null)
            {
                await Parent.UpdateChildProperties(this);
            }
        }
    }

    /// <summary>
    /// One column of the popup grid.
    /// </summary>
    public class MultiColumnComboboxColumn : ComponentBase
    {
        [CascadingParameter] internal MultiColumnComboboxColumns Parent { get; set; }

        /// <summary>
        /// The item field shown in the column.
        /// </summary>
        [Parameter] public string Field { get; set; }

        /// <summary>
        /// The column's header text.
        /// </summary>
        [Parameter] public string Header { get; set; }

        /// <summary>
        /// The format applied to the cell values.
        /// </summary>
        [Parameter] public string Format { get; set; }

        /// <summary>
        /// The column width, for example "120px" or "30%".
        /// </summary>
        [Parameter] public string Width { get; set; }

        /// <summary>
        /// Attributes added to the column's cells.
        /// </summary>
        [Parameter] public IDictionary<string, object> CustomAttributes { get; set; }

        /// <summary>
        /// Shows a boolean field as a check box.
        /// </summary>
        [Parameter] public bool DisplayAsCheckBox { get; set; }

        /// <summary>
        /// The alignment of the column's text.
        /// </summary>
        [Parameter] public TextAlign TextAlign { get; set; }

        /// <summary>
        /// The cell template; its context is the row's item.
        /// </summary>
        [Parameter] public RenderFragment<object> Template { get; set; }

        /// <summary>
        /// The header template.
        /// </summary>
        [Parameter] public RenderFragment<object> HeaderTemplate { get; set; }

        /// <summary>
        /// How overflowing cell text is shown.
        /// </summary>
        [Parameter] public TextOverflowMode TextOverflowMode { get; set; } = TextOverflowMode.Ellipsis;

        protected override void OnInitialized()
        {
            Parent?.ComboboxColumns.Add(this);
        }
    }
}
