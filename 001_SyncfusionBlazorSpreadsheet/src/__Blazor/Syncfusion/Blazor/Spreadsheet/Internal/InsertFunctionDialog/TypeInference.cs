/*
 * Opens an SfListView<TValue> with key and blur handlers, CssClass, DataSource, Height and
 * ChildContent. It then captures the instance so the caller can hold a reference to the list.
 */
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Collections.Generic;

namespace __Blazor.Syncfusion.Blazor.Spreadsheet.Internal.InsertFunctionDialog
{
    internal static class TypeInference
    {
        public static void CreateSfListView_0<TValue>(RenderTreeBuilder __builder, int seq, int __seq0, object __arg0, int __seq1, object __arg1, int __seq2, string __arg2, int __seq3, IEnumerable<TValue> __arg3, int __seq4, string __arg4, int __seq5, RenderFragment __arg5, int __seq6, Action<global::Syncfusion.Blazor.Lists.SfListView<TValue>> __arg6) {
            __builder.OpenComponent<global::Syncfusion.Blazor.Lists.SfListView<TValue>>(seq);
            // onkeydown and onblur are typed object, so any handler value the caller built is
            // forwarded unchanged as a named parameter.
            __builder.AddComponentParameter(__seq0, "onkeydown", __arg0);
            __builder.AddComponentParameter(__seq1, "onblur", __arg1);
            __builder.AddComponentParameter(__seq2, "CssClass", __arg2);
            __builder.AddComponentParameter(__seq3, "DataSource", __arg3);
            __builder.AddComponentParameter(__seq4, "Height", __arg4);
            __builder.AddComponentParameter(__seq5, "ChildContent", __arg5);
            // The captured component is cast back to SfListView<TValue> before __arg6 receives it.
            __builder.AddComponentReferenceCapture(__seq6, (__value) => {
            __arg6((global::Syncfusion.Blazor.Lists.SfListView<TValue>)__value);
        }
        );
            __builder.CloseComponent();
        }
    }
}
