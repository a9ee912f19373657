/*
 * Builds the components used by two dialogs, and declares a marker attribute. For the custom
 * filter dialog it opens a context menu, two radio buttons and a checkbox. For the data validation
 * dialog it opens two bound checkboxes. Each helper opens one component, adds its parameters under
 * the caller's sequence numbers, captures the instance where needed, and closes it. The generic
 * type is always inferred from the arguments.
 */
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace __Blazor.Syncfusion.Blazor.Spreadsheet.Internal.CustomFilterDialog
{
    internal static class TypeInference
    {
        /// <summary>
        /// EnableRtl is set first, and the Items list fixes TValue. The menu is captured so the
        /// caller can keep a reference to it.
        /// </summary>
        public static void CreateSfContextMenu_0<TValue>(RenderTreeBuilder __builder, int seq, int __seq0, bool __arg0, int __seq1, List<TValue> __arg1, int __seq2, RenderFragment __arg2, int __seq3, Action<global::Syncfusion.Blazor.Navigations.SfContextMenu<TValue>> __arg3) {
            __builder.OpenComponent<global::Syncfusion.Blazor.Navigations.SfContextMenu<TValue>>(seq);
            __builder.AddComponentParameter(__seq0, "EnableRtl", __arg0);
            __builder.AddComponentParameter(__seq1, "Items", __arg1);
            __builder.AddComponentParameter(__seq2, "ChildContent", __arg2);
            __builder.AddComponentReferenceCapture(__seq3, (__value) => {
            // Casts the captured component to SfContextMenu<TValue> before passing it to __arg3.
            __arg3((global::Syncfusion.Blazor.Navigations.SfContextMenu<TValue>)__value);
        }
        );
            __builder.CloseComponent();
        }
        /// <summary>
        /// TChecked is inferred from the Checked argument alone, while Label, Name and Value are
        /// passed as strings.
        /// </summary>
        public static void CreateSfRadioButton_1<TChecked>(RenderTreeBuilder __builder, int seq, int __seq0, string __arg0, int __seq1, object __arg1, int __seq2, bool __arg2, int __seq3, string __arg3, int __seq4, TChecked __arg4, int __seq5, string __arg5) {
            __builder.OpenComponent<global::Syncfusion.Blazor.Buttons.SfRadioButton<TChecked>>(seq);
            __builder.AddComponentParameter(__seq0, "Label", __arg0);
            // onclick is typed object, so whatever handler the caller built is forwarded as a
            // named parameter without conversion.
            __builder.AddComponentParameter(__seq1, "onclick", __arg1);
            __builder.AddComponentParameter(__seq2, "EnableRtl", __arg2);
            __builder.AddComponentParameter(__seq3, "Name", __arg3);
            __builder.AddComponentParameter(__seq4, "Checked", __arg4);
            __builder.AddComponentParameter(__seq5, "Value", __arg5);
            __builder.CloseComponent();
        }
        /// <summary>
        /// Identical in shape to CreateSfRadioButton_1. Each radio button call site keeps its own
        /// numbered helper.
        /// </summary>
        public static void CreateSfRadioButton_2<TChecked>(RenderTreeBuilder __builder, int seq, int __seq0, string __arg0, int __seq1, object __arg1, int __seq2, bool __arg2, int __seq3, string __arg3, int __seq4, TChecked __arg4, int __seq5, string __arg5) {
            __builder.OpenComponent<global::Syncfusion.Blazor.Buttons.SfRadioButton<TChecked>>(seq);
            __builder.AddComponentParameter(__seq0, "Label", __arg0);
            __builder.AddComponentParameter(__seq1, "onclick", __arg1);
            __builder.AddComponentParameter(__seq2, "EnableRtl", __arg2);
            __builder.AddComponentParameter(__seq3, "Name", __arg3);
            __builder.AddComponentParameter(__seq4, "Checked", __arg4);
            __builder.AddComponentParameter(__seq5, "Value", __arg5);
            __builder.CloseComponent();
        }
        /// <summary>
        /// Unlike the other checkbox helpers here, Checked comes first and ID is typed object, so
        /// any ID value passes through. No change callback is given.
        /// </summary>
        public static void CreateSfCheckBox_3<TChecked>(RenderTreeBuilder __builder, int seq, int __seq0, TChecked __arg0, int __seq1, object __arg1, int __seq2, string __arg2, int __seq3, Action<global::Syncfusion.Blazor.Buttons.SfCheckBox<TChecked>> __arg3) {
            __builder.OpenComponent<global::Syncfusion.Blazor.Buttons.SfCheckBox<TChecked>>(seq);
            __builder.AddComponentParameter(__seq0, "Checked", __arg0);
            __builder.AddComponentParameter(__seq1, "ID", __arg1);
            __builder.AddComponentParameter(__seq2, "Label", __arg2);
            __builder.AddComponentReferenceCapture(__seq3, (__value) => {
            __arg3((global::Syncfusion.Blazor.Buttons.SfCheckBox<TChecked>)__value);
        }
        );
            __builder.CloseComponent();
        }
    }
}
namespace __Blazor.Syncfusion.Blazor.Spreadsheet.Internal.DataValidationDialog
{
    /// <summary>
    /// A second class in the same file, in the data validation dialog's namespace, with its own
    /// numbered helpers.
    /// </summary>
    internal static class TypeInference
    {
        /// <summary>
        /// Passes Checked, CheckedChanged and CheckedExpression together. A checkbox bound to a
        /// field writes toggles back through the callback, and the expression identifies that
        /// field.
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
        /// Same parameters as CreateSfCheckBox_0, with a separate numbered copy per call site.
        /// </summary>
        public static void CreateSfCheckBox_1<TChecked>(RenderTreeBuilder __builder, int seq, int __seq0, string __arg0, int __seq1, TChecked __arg1, int __seq2, EventCallback<TChecked> __arg2, int __seq3, Expression<Func<TChecked>> __arg3) {
            __builder.OpenComponent<global::Syncfusion.Blazor.Buttons.SfCheckBox<TChecked>>(seq);
            __builder.AddComponentParameter(__seq0, "Label", __arg0);
            __builder.AddComponentParameter(__seq1, "Checked", __arg1);
            __builder.AddComponentParameter(__seq2, "CheckedChanged", __arg2);
            __builder.AddComponentParameter(__seq3, "CheckedExpression", __arg3);
            
            __builder.CloseComponent();
        }
    }
}
namespace Microsoft.Extensions.Validation.Embedded
{
    /// <summary>
    /// AttributeUsage limits it to classes. It has no members, so only whether a type carries it
    /// matters.
    /// </summary>
    [global::System.AttributeUsage(global::System.AttributeTargets.Class)]
    // Used to identify types without incurring a type reference to the attribute type within the attributed type.
    internal sealed class ValidatableTypeAttribute : global::System.Attribute
    {
    }
}
