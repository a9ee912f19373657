/*
 * Opens a CascadingValue<TValue> carrying Value and ChildContent, and C# infers TValue from the
 * value argument.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace __Blazor.Syncfusion.Blazor.Spreadsheet.SfSpreadsheet
{
    internal static class TypeInference
    {
        /// <summary>
        /// seq and each __seqN are render-tree sequence numbers. Blazor diffs frames by them, so
        /// each must stay the same for a given call site across renders.
        /// </summary>
        public static void CreateCascadingValue_0<TValue>(RenderTreeBuilder __builder, int seq, int __seq0, TValue __arg0, int __seq1, RenderFragment __arg1) {
            __builder.OpenComponent<Microsoft.AspNetCore.Components.CascadingValue<TValue>>(seq);
            __builder.AddComponentParameter(__seq0, "Value", __arg0);
            __builder.AddComponentParameter(__seq1, "ChildContent", __arg1);
            __builder.CloseComponent();
        }
    }
}
