/*
 * Three helpers with the same shape each open a ValidationMessage<TValue> that is bound through
 * For to one field expression. TValue is inferred from the expression's return type, and each call
 * site uses its own numbered helper.
 */
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Linq.Expressions;

namespace __Blazor.Syncfusion.Blazor.Spreadsheet.Internal.SpreadsheetFooter
{
    internal static class TypeInference
    {
        public static void CreateValidationMessage_0<TValue>(RenderTreeBuilder __builder, int seq, int __seq0, Expression<Func<TValue>> __arg0) {
            __builder.OpenComponent<Microsoft.AspNetCore.Components.Forms.ValidationMessage<TValue>>(seq);
            // ValidationMessage shows the messages that the enclosing EditContext holds for the
            // field the expression points at, so it needs a cascaded EditContext above it.
            __builder.AddComponentParameter(__seq0, "For", __arg0);
            __builder.CloseComponent();
        }
        /// <summary>
        /// Same parameters as CreateValidationMessage_0.
        /// </summary>
        public static void CreateValidationMessage_1<TValue>(RenderTreeBuilder __builder, int seq, int __seq0, Expression<Func<TValue>> __arg0) {
            __builder.OpenComponent<Microsoft.AspNetCore.Components.Forms.ValidationMessage<TValue>>(seq);
            __builder.AddComponentParameter(__seq0, "For", __arg0);
            __builder.CloseComponent();
        }
        public static void CreateValidationMessage_2<TValue>(RenderTreeBuilder __builder, int seq, int __seq0, Expression<Func<TValue>> __arg0) {
            __builder.OpenComponent<Microsoft.AspNetCore.Components.Forms.ValidationMessage<TValue>>(seq);
            __builder.AddComponentParameter(__seq0, "For", __arg0);
            __builder.CloseComponent();
        }
    }
}
