/*
 * Builds a routed page component by hand as a render tree: a tab title component, then a div
 * holding one button whose click is wired back to a handler on the component. A nested attribute
 * class sets the render mode to interactive server, so the button's click event is delivered
 * through the live server connection.
 */
using Frontend.Web.Components.Pages.Common;
using Frontend.Web.Data;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Buttons;

namespace Frontend.Web.Components.Pages.TalranorTest
{
    [Route("/noamtest1"), TalranorTest1.InteractiveServerRenderMode]
    public class TalranorTest1 : ComponentBase, IDisposable
    {
        [Inject] private MainMenuModel? MainMenuShared { get; set; }
        [Inject] private EventNotification? EventNotification { get; set; }
        [Inject] private ToastNotification? ToastNotification { get; set; }
        [Inject] private UIApparence? UIApparence { get; set; }
        [Inject] private UIState? UIState { get; set; }

        /// <summary>
        /// Sequence numbers 0 to 9 must stay fixed per source position so the renderer can diff
        /// successive renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TabTitle>(0);
            builder.CloseComponent();
            builder.AddMarkupContent(1, "\r\n\r\n");
            builder.OpenElement(2, "div");
            builder.OpenComponent<SfButton>(3);
            builder.AddComponentParameter(4, "CssClass", "btn btn-primary rounded-5 dallerel-primary-button connection-button");
            builder.AddComponentParameter(5, "role", "button");
            // Creating the callback with this as receiver makes the component re-render after
            // OnButtonTest returns.
            builder.AddComponentParameter(6, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnButtonTest));
            builder.AddComponentParameter(7, "ChildContent", (RenderFragment)(content => content.AddContent(8, "Test 1")));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(9, "\r\n\r\n\r\n\r\n\r\n\r\n\r\n<style></style>");
        }

        protected override async Task OnInitializedAsync()
        {

        }

        public void Dispose()
        {

        }

        void IDisposable.Dispose()
        {

        }

        private void OnButtonTest()
        {
        }

        private sealed class InteractiveServerRenderModeAttribute : RenderModeAttribute
        {
            /// <summary>
            /// The framework reads Mode when it renders this component.
            /// </summary>
            public override IComponentRenderMode Mode => RenderMode.InteractiveServer;
        }
    }
}
