/*
 * Opens a CascadingValue<TValue> with Value and ChildContent, and TValue is inferred from the
 * value passed in.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace __Blazor.Syncfusion.Blazor.Spreadsheet.SpreadsheetRibbon
{
    internal static class TypeInference
    {
        public static void CreateCascadingValue_0<TValue>(RenderTreeBuilder __builder, int seq, int __seq0, TValue __arg0, int __seq1, RenderFragment __arg1) {
            __builder.OpenComponent<Microsoft.AspNetCore.Components.CascadingValue<TValue>>(seq);
            __builder.AddComponentParameter(__seq0, "Value", __arg0);
            // IsFixed is not set, so it stays false and descendants re-render when Value changes.
            __builder.AddComponentParameter(__seq1, "ChildContent", __arg1);
            __builder.CloseComponent();
        }
    }
}
