/*
 * Opens a CascadingValue<TValue> with Value, IsFixed and ChildContent set, so the caller passes
 * only the value and C# infers TValue from it.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace __Blazor.Syncfusion.Blazor.Spreadsheet.SpreadsheetWebMcpSettings
{
    internal static class TypeInference
    {
        public static void CreateCascadingValue_0<TValue>(RenderTreeBuilder __builder, int seq, int __seq0, TValue __arg0, int __seq1, bool __arg1, int __seq2, RenderFragment __arg2) {
            __builder.OpenComponent<Microsoft.AspNetCore.Components.CascadingValue<TValue>>(seq);
            __builder.AddComponentParameter(__seq0, "Value", __arg0);
            // With IsFixed true, Blazor does not track subscribers, so later changes to Value are
            // not pushed to descendants.
            __builder.AddComponentParameter(__seq1, "IsFixed", __arg1);
            __builder.AddComponentParameter(__seq2, "ChildContent", __arg2);
            __builder.CloseComponent();
        }
    }
}
