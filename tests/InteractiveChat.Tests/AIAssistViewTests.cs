/*
 * Tests of 003's AI assist view as the front end's AI chat uses it: a prompt typed in the editor
 * (reported by the browser script through UpdateFooterState) and sent with Enter raises
 * PromptRequested, and the handler's Markdown response is shown as HTML; an empty prompt is not
 * sent; a second view declared in AssistViews gets its own header tab, which shows its content
 * when clicked. The browser
 * side is absent (bunit's loose JS interop), as the component's interop calls allow.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor;
using Syncfusion.Blazor.InteractiveChat;
using Xunit;

namespace InteractiveChat.Tests
{
    public class AIAssistViewTests : BunitContext
    {
        public AIAssistViewTests()
        {
            JSInterop.Mode = JSRuntimeMode.Loose;
            Services.AddSyncfusionBlazor();
        }

        private IRenderedComponent<SfAIAssistView> RenderChat(List<string> prompts)
        {
            return Render<SfAIAssistView>(parameters => parameters
                .Add(p => p.ID, "chat")
                .Add(p => p.ShowHeader, false)
                .Add(p => p.PromptRequested, (AssistViewPromptRequestedEventArgs args) =>
                {
                    prompts.Add(args.Prompt);
                    args.Response = "An **encoder** reports the `position`.";
                })
                .Add(p => p.ChildContent, (RenderFragment)(views =>
                {
                    views.OpenComponent<AssistViews>(0);
                    views.AddAttribute(1, "ChildContent", (RenderFragment)(view =>
                    {
                        view.OpenComponent<AssistView>(2);
                        view.AddAttribute(3, "BannerTemplate", (RenderFragment)(banner => banner.AddMarkupContent(4, "<p class=\"greeting\">Hi!</p>")));
                        view.CloseComponent();
                    }));
                    views.CloseComponent();
                })));
        }

        private static void Type(IRenderedComponent<SfAIAssistView> cut, string text)
        {
            // The browser script reports each change of the editor's text this way.
            cut.InvokeAsync(() => cut.Instance.UpdateFooterState(text, false, false, true)).Wait();
        }

        [Fact]
        public void TypedPromptIsSentOnEnterAndTheMarkdownResponseShowsAsHtml()
        {
            var prompts = new List<string>();
            var cut = RenderChat(prompts);
            Assert.NotEmpty(cut.FindAll(".greeting"));

            Type(cut, "What does an encoder do?");
            cut.Find(".e-assist-textarea").KeyDown(new KeyboardEventArgs { Key = "Enter" });

            cut.WaitForAssertion(() => Assert.Contains("<strong>encoder</strong>", cut.Find(".e-response").InnerHtml));
            Assert.Equal(new[] { "What does an encoder do?" }, prompts);
            Assert.Equal("What does an encoder do?", cut.Find(".e-prompt-text").TextContent);
            Assert.Contains("<code>position</code>", cut.Find(".e-response").InnerHtml);
            Assert.Empty(cut.FindAll(".greeting"));
        }

        [Fact]
        public void EmptyPromptIsNotSent()
        {
            var prompts = new List<string>();
            var cut = RenderChat(prompts);

            Type(cut, "   ");
            cut.Find(".e-assist-textarea").KeyDown(new KeyboardEventArgs { Key = "Enter" });
            cut.InvokeAsync(() => cut.Instance.ExecutePromptAsync(string.Empty)).Wait();

            Assert.Empty(prompts);
            Assert.Empty(cut.FindAll(".e-prompt-container"));
        }

        [Fact]
        public void SecondViewGetsAHeaderTabThatShowsItsContent()
        {
            int activeView = -1;
            var cut = Render<SfAIAssistView>(parameters => parameters
                .Add(p => p.ID, "chat")
                .Add(p => p.ActiveViewChanged, (int view) => activeView = view)
                .Add(p => p.ChildContent, (RenderFragment)(views =>
                {
                    views.OpenComponent<AssistViews>(0);
                    views.AddAttribute(1, "ChildContent", (RenderFragment)(view =>
                    {
                        view.OpenComponent<AssistView>(2);
                        view.AddAttribute(3, "Header", "Chat");
                        view.CloseComponent();
                        view.OpenComponent<CustomView>(4);
                        view.AddAttribute(5, "Header", "Notes");
                        view.AddAttribute(6, "ViewTemplate", (RenderFragment)(content => content.AddMarkupContent(7, "<p class=\"notes\">Saved notes</p>")));
                        view.CloseComponent();
                    }));
                    views.CloseComponent();
                })));

            var tabs = cut.FindAll(".e-view-header .e-toolbar-item");
            Assert.Equal(new[] { "Chat", "Notes" }, tabs.Select(tab => tab.TextContent.Trim()));
            Assert.Empty(cut.FindAll(".notes"));

            cut.Find(".e-custom-view-header button").Click();

            Assert.Equal(1, activeView);
            Assert.Equal("Saved notes", cut.Find(".e-custom-view .notes").TextContent);
            Assert.Empty(cut.FindAll(".e-assist-textarea"));
        }
    }
}
