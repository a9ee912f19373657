/*
 * Test of 003's inline assistant on its own: a prompt typed in its editor and sent with Enter
 * raises PromptRequested, and the response the handler hands back through UpdateResponseAsync is
 * shown in the popup, Markdown converted to HTML. With streaming, an answer handed in pieces shows
 * Accept/Discard only after its final piece, and in inline mode after the final update; a popup
 * closed by the script (Escape, outside click) and opened again shows the commands, not the old
 * response actions.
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

        private const string ResponseActions = "#response-mention-inline_popup";

        private IRenderedComponent<SfInlineAIAssist> RenderOpen(Action<ComponentParameterCollectionBuilder<SfInlineAIAssist>> parameters)
        {
            var cut = Render<SfInlineAIAssist>(builder => { builder.Add(p => p.ID, "inline"); parameters(builder); });
            // The browser script reports the popup as shown this way.
            cut.InvokeAsync(() => cut.Instance.OnPopupOpenAsync()).Wait();
            return cut;
        }

        private static void Send(IRenderedComponent<SfInlineAIAssist> cut, string text)
        {
            cut.InvokeAsync(() => cut.Instance.UpdateFooterState(text, false, false, true)).Wait();
            cut.Find(".e-assist-textarea").KeyDown(new KeyboardEventArgs { Key = "Enter" });
        }

        [Fact]
        public void StreamedPiecesShowTheResponseActionsOnlyAfterTheFinalPiece()
        {
            var release = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            bool firstPieceShown = false;
            IRenderedComponent<SfInlineAIAssist> cut = null;
            cut = RenderOpen(parameters => parameters
                .Add(p => p.EnableStreaming, true)
                .Add(p => p.PromptRequested, async (PromptRequestedEventArgs args) =>
                {
                    await cut.Instance.UpdateResponseAsync("Use two", false);
                    firstPieceShown = true;
                    await release.Task;
                    await cut.Instance.UpdateResponseAsync("Use two sensors.");
                }));

            Send(cut, "Shorten this");
            cut.WaitForAssertion(() => Assert.True(firstPieceShown));
            Assert.Equal("Use two", cut.Find(".e-response-text").TextContent.Trim());
            Assert.Empty(cut.FindAll(ResponseActions));

            release.SetResult();
            cut.WaitForAssertion(() => Assert.NotEmpty(cut.FindAll(ResponseActions)));
            Assert.Equal("Use two sensors.", cut.Find(".e-response-text").TextContent.Trim());
        }

        [Fact]
        public void InlineModeWithStreamingShowsTheResponseActions()
        {
            IRenderedComponent<SfInlineAIAssist> cut = null;
            cut = RenderOpen(parameters => parameters
                .Add(p => p.EnableStreaming, true)
                .Add(p => p.ResponseMode, ResponseDisplayMode.Inline)
                .Add(p => p.PromptRequested, async (PromptRequestedEventArgs args) => await cut.Instance.UpdateResponseAsync("Use two sensors.")));

            Send(cut, "Shorten this");

            cut.WaitForAssertion(() => Assert.Equal(new[] { "Accept", "Discard" }, cut.FindAll(ResponseActions + " li").Select(item => item.TextContent)));
        }

        [Fact]
        public void PopupClosedByTheScriptAndOpenedAgainShowsTheCommandsOnly()
        {
            IRenderedComponent<SfInlineAIAssist> cut = null;
            cut = RenderOpen(parameters => parameters
                .Add(p => p.PromptRequested, async (PromptRequestedEventArgs args) => await cut.Instance.UpdateResponseAsync("Use two sensors."))
                .Add<CommandMenu>(p => p.ChildContent, menu => menu.Add(m => m.Commands, new List<CommandItem> { new CommandItem { Label = "Shorten", Prompt = "Shorten" } })));
            Send(cut, "Shorten this");
            cut.WaitForElement(ResponseActions);

            // Escape or an outside click: the script hides the popup and reports it closed.
            cut.InvokeAsync(() => cut.Instance.OnPopupCloseAsync()).Wait();
            cut.InvokeAsync(() => cut.Instance.OnPopupOpenAsync()).Wait();
            cut.InvokeAsync(() => cut.Instance.ShowPopupAsync()).Wait();

            cut.WaitForElement("#command-mention-inline_popup");
            Assert.Empty(cut.FindAll(ResponseActions));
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
