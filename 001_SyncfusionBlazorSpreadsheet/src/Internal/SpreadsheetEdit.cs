/*
 * Renders a contenteditable div that serves as the spreadsheet's in-cell text box, forwards every
 * keydown to the cascaded parent's edit controller along with a reference to that div, and lets
 * the controller rewrite the div when the parent raises "EditedcellValueChanged". The subscription
 * is added on initialization and removed on disposal, and key handling and updates both assume the
 * parent is set.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Spreadsheet.Internal;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Syncfusion.Blazor.Spreadsheet.Internal
{
#nullable enable

    /// <summary>
    /// This class is responsible for rendering an interactive edit cell component.
    /// It accepts user input, passes key presses to the edit controller,
    /// and updates the spreadsheet's cell value.
    /// </summary>
    public class SpreadsheetEdit : ComponentBase, IDisposable
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "e-spreadsheet-edit");
            builder.AddAttribute(2, "id", SpreadsheetUtils.GetElementID(_parent, "_edit"));
            builder.AddAttribute(3, "contenteditable", "true");
            builder.AddAttribute(4, "role", "textbox");
            builder.AddAttribute(5, "spellcheck", "false");
            builder.AddAttribute(6, "aria-multiline", "true");
            builder.AddAttribute(7, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, KeyDownHandler));
            // Stops keydown from bubbling, so keys typed in the editor do not also reach handlers
            // on enclosing elements.
            builder.AddEventStopPropagationAttribute(8, "onkeydown", true);
            // The controller gets this captured reference, which holds a default value until the
            // first render completes.
            builder.AddElementReferenceCapture(9, value => editorDiv = value);
            builder.CloseElement();
        }

        private ElementReference editorDiv { get; set; }
        [CascadingParameter] private SfSpreadsheet? _parent { get; set; }
        protected override void OnInitialized()
        {
            _parent?.EventAggregator.Add("EditedcellValueChanged", UpdateEditedcell);
        }

        private async Task KeyDownHandler(KeyboardEventArgs e)
        {
            await _parent!.EditController.HandleKeyDown(e, editorDiv);
        }

        internal void UpdateEditedcell(object? args)
        {
            // The task is discarded so this synchronous event handler returns at once, and a null
            // argument passes a null value.
            _ = _parent!.EditController.UpdateCellAsync(editorDiv, args?.ToString(), true);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Removes the same handler that OnInitialized added, then clears the parent so
                // that a second Dispose call does nothing.
                _parent?.EventAggregator.Remove("EditedcellValueChanged", UpdateEditedcell);
                _parent = null;
            }
        }
    }
}
