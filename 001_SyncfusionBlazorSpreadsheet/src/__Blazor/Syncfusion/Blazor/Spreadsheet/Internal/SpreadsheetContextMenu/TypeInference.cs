/*
 * Opens an SfContextMenu<TValue> with Target, Items, EnableScrolling and ChildContent, then
 * captures the created menu. TValue is inferred from the List<TValue> of items.
 */
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Collections.Generic;

namespace __Blazor.Syncfusion.Blazor.Spreadsheet.Internal.SpreadsheetContextMenu
{
    internal static class TypeInference
    {
        public static void CreateSfContextMenu_0<TValue>(RenderTreeBuilder __builder, int seq, int __seq0, string __arg0, int __seq1, List<TValue> __arg1, int __seq2, bool __arg2, int __seq3, RenderFragment __arg3, int __seq4, Action<global::Syncfusion.Blazor.Navigations.SfContextMenu<TValue>> __arg4) {
            __builder.OpenComponent<global::Syncfusion.Blazor.Navigations.SfContextMenu<TValue>>(seq);
            __builder.AddComponentParameter(__seq0, "Target", __arg0);
            __builder.AddComponentParameter(__seq1, "Items", __arg1);
            __builder.AddComponentParameter(__seq2, "EnableScrolling", __arg2);
            __builder.AddComponentParameter(__seq3, "ChildContent", __arg3);
            // The callback receives the component as object, casts it to SfContextMenu<TValue> and
            // hands it to __arg4. The capture frame follows every parameter frame, because Blazor
            // accepts parameters only directly after the open frame.
            __builder.AddComponentReferenceCapture(__seq4, (__value) => {
            __arg4((global::Syncfusion.Blazor.Navigations.SfContextMenu<TValue>)__value);
        }
        );
            __builder.CloseComponent();
        }
    }
}
