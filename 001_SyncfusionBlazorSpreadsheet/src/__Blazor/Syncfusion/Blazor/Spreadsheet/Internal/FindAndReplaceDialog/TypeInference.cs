/*
 * Two helpers with the same shape each open an SfCheckBox<TChecked> with CssClass, Checked and
 * Label, then capture the created checkbox through a callback. Only the Checked value is passed,
 * with no CheckedChanged callback, so these parameters do not write a user's toggle back to the
 * caller's value.
 */
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace __Blazor.Syncfusion.Blazor.Spreadsheet.Internal.FindAndReplaceDialog
{
    internal static class TypeInference
    {
        public static void CreateSfCheckBox_0<TChecked>(RenderTreeBuilder __builder, int seq, int __seq0, string __arg0, int __seq1, TChecked __arg1, int __seq2, string __arg2, int __seq3, Action<global::Syncfusion.Blazor.Buttons.SfCheckBox<TChecked>> __arg3) {
            __builder.OpenComponent<global::Syncfusion.Blazor.Buttons.SfCheckBox<TChecked>>(seq);
            __builder.AddComponentParameter(__seq0, "CssClass", __arg0);
            __builder.AddComponentParameter(__seq1, "Checked", __arg1);
            __builder.AddComponentParameter(__seq2, "Label", __arg2);
            // The capture comes after the parameter frames, because Blazor accepts parameters only
            // directly after the open frame. __arg3 receives the instance cast to
            // SfCheckBox<TChecked>.
            __builder.AddComponentReferenceCapture(__seq3, (__value) => {
            __arg3((global::Syncfusion.Blazor.Buttons.SfCheckBox<TChecked>)__value);
        }
        );
            __builder.CloseComponent();
        }
        /// <summary>
        /// Same as CreateSfCheckBox_0. Each call site has its own numbered copy.
        /// </summary>
        public static void CreateSfCheckBox_1<TChecked>(RenderTreeBuilder __builder, int seq, int __seq0, string __arg0, int __seq1, TChecked __arg1, int __seq2, string __arg2, int __seq3, Action<global::Syncfusion.Blazor.Buttons.SfCheckBox<TChecked>> __arg3) {
            __builder.OpenComponent<global::Syncfusion.Blazor.Buttons.SfCheckBox<TChecked>>(seq);
            __builder.AddComponentParameter(__seq0, "CssClass", __arg0);
            __builder.AddComponentParameter(__seq1, "Checked", __arg1);
            __builder.AddComponentParameter(__seq2, "Label", __arg2);
            __builder.AddComponentReferenceCapture(__seq3, (__value) => {
            __arg3((global::Syncfusion.Blazor.Buttons.SfCheckBox<TChecked>)__value);
        }
        );
            __builder.CloseComponent();
        }
    }
}
