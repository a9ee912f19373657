/*
 * Four helpers build the checkbox and list view components used here. Each opens one component,
 * adds its parameters in a fixed order under the caller's sequence numbers, and closes it.
 * TChecked or TValue is inferred from the arguments, so callers never name it. The checkbox
 * helpers take the Checked value, its change callback and its expression together, which is the
 * trio that two-way binding on Checked needs.
 */
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace __Blazor.Syncfusion.Blazor.Spreadsheet.Internal.SpreadsheetProtectionDialog
{
    internal static class TypeInference
    {
        /// <summary>
        /// Checked, CheckedChanged and CheckedExpression must share TChecked, so a bool field
        /// yields SfCheckBox&lt;bool&gt;.
        /// </summary>
        public static void CreateSfCheckBox_0<TChecked>(RenderTreeBuilder __builder, int seq, int __seq0, string __arg0, int __seq1, TChecked __arg1, int __seq2, EventCallback<TChecked> __arg2, int __seq3, Expression<Func<TChecked>> __arg3) {
            __builder.OpenComponent<global::Syncfusion.Blazor.Buttons.SfCheckBox<TChecked>>(seq);
            __builder.AddComponentParameter(__seq0, "Label", __arg0);
            __builder.AddComponentParameter(__seq1, "Checked", __arg1);
            __builder.AddComponentParameter(__seq2, "CheckedChanged", __arg2);
            __builder.AddComponentParameter(__seq3, "CheckedExpression", __arg3);
            
            __builder.CloseComponent();
        }
        /// <summary>
        /// DataSource fixes TValue: an IEnumerable&lt;string&gt; gives SfListView&lt;string&gt;.
        /// CssClass and Height are passed through as strings.
        /// </summary>
        public static void CreateSfListView_1<TValue>(RenderTreeBuilder __builder, int seq, int __seq0, IEnumerable<TValue> __arg0, int __seq1, string __arg1, int __seq2, string __arg2, int __seq3, RenderFragment __arg3) {
            __builder.OpenComponent<global::Syncfusion.Blazor.Lists.SfListView<TValue>>(seq);
            __builder.AddComponentParameter(__seq0, "DataSource", __arg0);
            __builder.AddComponentParameter(__seq1, "CssClass", __arg1);
            __builder.AddComponentParameter(__seq2, "Height", __arg2);
            __builder.AddComponentParameter(__seq3, "ChildContent", __arg3);
            __builder.CloseComponent();
        }
        /// <summary>
        /// Same parameters as CreateSfListView_1. Each call site is given its own numbered helper.
        /// </summary>
        public static void CreateSfListView_2<TValue>(RenderTreeBuilder __builder, int seq, int __seq0, IEnumerable<TValue> __arg0, int __seq1, string __arg1, int __seq2, string __arg2, int __seq3, RenderFragment __arg3) {
            __builder.OpenComponent<global::Syncfusion.Blazor.Lists.SfListView<TValue>>(seq);
            __builder.AddComponentParameter(__seq0, "DataSource", __arg0);
            __builder.AddComponentParameter(__seq1, "CssClass", __arg1);
            __builder.AddComponentParameter(__seq2, "Height", __arg2);
            __builder.AddComponentParameter(__seq3, "ChildContent", __arg3);
            __builder.CloseComponent();
        }
        /// <summary>
        /// Adds a ValueChange callback whose ChangeEventArgs&lt;TChecked&gt; uses the same TChecked
        /// as Checked, alongside the binding trio.
        /// </summary>
        public static void CreateSfCheckBox_3<TChecked>(RenderTreeBuilder __builder, int seq, int __seq0, string __arg0, int __seq1, EventCallback<global::Syncfusion.Blazor.Buttons.ChangeEventArgs<TChecked>> __arg1, int __seq2, TChecked __arg2, int __seq3, EventCallback<TChecked> __arg3, int __seq4, Expression<Func<TChecked>> __arg4) {
            __builder.OpenComponent<global::Syncfusion.Blazor.Buttons.SfCheckBox<TChecked>>(seq);
            __builder.AddComponentParameter(__seq0, "Label", __arg0);
            __builder.AddComponentParameter(__seq1, "ValueChange", __arg1);
            __builder.AddComponentParameter(__seq2, "Checked", __arg2);
            __builder.AddComponentParameter(__seq3, "CheckedChanged", __arg3);
            __builder.AddComponentParameter(__seq4, "CheckedExpression", __arg4);
            __builder.CloseComponent();
        }
    }
}
