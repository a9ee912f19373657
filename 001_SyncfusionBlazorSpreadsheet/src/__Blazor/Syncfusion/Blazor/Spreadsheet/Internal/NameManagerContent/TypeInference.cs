/*
 * Opens an SfListView<TValue> with ID, DataSource, Height, CssClass and ChildContent. TValue comes
 * from the element type of the data source passed in.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Collections.Generic;

namespace __Blazor.Syncfusion.Blazor.Spreadsheet.Internal.NameManagerContent
{
    internal static class TypeInference
    {
        /// <summary>
        /// __seq0 to __seq4 pair with the parameters in order. Swapping them between parameters
        /// changes how Blazor matches frames on re-render.
        /// </summary>
        public static void CreateSfListView_0<TValue>(RenderTreeBuilder __builder, int seq, int __seq0, string __arg0, int __seq1, IEnumerable<TValue> __arg1, int __seq2, string __arg2, int __seq3, string __arg3, int __seq4, RenderFragment __arg4) {
            __builder.OpenComponent<global::Syncfusion.Blazor.Lists.SfListView<TValue>>(seq);
            __builder.AddComponentParameter(__seq0, "ID", __arg0);
            __builder.AddComponentParameter(__seq1, "DataSource", __arg1);
            __builder.AddComponentParameter(__seq2, "Height", __arg2);
            __builder.AddComponentParameter(__seq3, "CssClass", __arg3);
            __builder.AddComponentParameter(__seq4, "ChildContent", __arg4);
            __builder.CloseComponent();
        }
    }
}
