/*
 * Turns the column definitions from child content into grid columns for the popup, and packs the
 * settings the script needs to size, position and enable the popup and input.
 */
#region NameSpace
using Microsoft.AspNetCore.Components;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Inputs;
using System.Text.Json;
using System.Threading.Tasks;
#endregion
namespace Syncfusion.Blazor.MultiColumnComboBox
{
    public partial class SfMultiColumnComboBox<TValue, TItem> : SfDataBoundComponent, IMultiColumnComboBox
    {
        public async Task UpdateChildProperties(MultiColumnComboboxColumns properties)
        {
            // Each call appends to Columns rather than replacing it, and each column's
            // TextOverflowMode becomes the grid column's ClipMode.
            foreach (var column in properties?.ComboboxColumns)
            {
                Columns.Add(new GridColumn()
                {
                    Field = column.Field,
                    HeaderText = column.Header,
                    Format = column.Format,
                    Width = column.Width,
                    CustomAttributes = column.CustomAttributes,
                    DisplayAsCheckBox = column.DisplayAsCheckBox,
                    TextAlign = column.TextAlign,
                    Template = column.Template,
                    HeaderTemplate = column.HeaderTemplate,
                    ClipMode =  column.TextOverflowMode
                });
            }
        }

        internal ClientProperties GetProperty()
        {
            // RTL is on when either the stored flag or the global option is set, and Value is sent
            // as its ToString() text, or null when there is no value.
            var clientElement = new ClientProperties()
            {
                EnableRtl = EnableRtl || SyncfusionService.options.EnableRtl,
                ZIndex = this.ZIndex,
                PopupHeight = this.PopupHeight,
                PopupWidth = PopupWidth,
                Width = Width,
                Enabled = !Disabled,
                AllowFiltering = AllowFiltering,
                Value = Value != null ? Value.ToString() : null,
            };
            return clientElement;
        }
    }
}
