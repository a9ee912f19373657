/*
 * Test of 003's inline assistant on its own: a prompt typed in its editor and sent with Enter
 * raises PromptRequested, and the response the handler hands back through UpdateResponseAsync is
 * shown in the popup, Markdown converted to HTML.
 */
using Bunit;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor;
using Syncfusion.Blazor.InteractiveChat;
using Xunit;

namespace InteractiveChat.Tests
{
    public class InlineAIAssistTests : BunitContext
    {
        public InlineAIAssistTests()
        {
            JSInterop.Mode = JSRuntimeMode.Loose;
            Services.AddSyncfusionBlazor();
        }

        [Fact]
        public void TypedPromptIsSentOnEnterAndTheResponseShowsAsHtml()
        {
            var prompts = new List<string>();
            IRenderedComponent<SfInlineAIAssist> cut = null;
            cut = Render<SfInlineAIAssist>(parameters => parameters
                .Add(p => p.ID, "inline")
                .Add(p => p.PromptRequested, async (PromptRequestedEventArgs args) =>
                {
                    prompts.Add(args.Prompt);
                    await cut.Instance.UpdateResponseAsync("Use **two** sensors.");
                }));

            cut.InvokeAsync(() => cut.Instance.UpdateFooterState("Shorten this", false, false, true)).Wait();
            cut.Find(".e-assist-textarea").KeyDown(new KeyboardEventArgs { Key = "Enter" });

            cut.WaitForAssertion(() => Assert.Contains("<strong>two</strong>", cut.Find(".e-response-text").InnerHtml));
            Assert.Equal(new[] { "Shorten this" }, prompts);
        }
    }
}
