/*
 * Tests of 003's AI assist view as the front end's AI chat uses it: a prompt typed in the editor
 * (reported by the browser script through UpdateFooterState) and sent with Enter raises
 * PromptRequested, and the handler's Markdown response is shown as HTML; an empty prompt is not
 * sent; a second view declared in AssistViews gets its own header tab, which shows its content
 * when clicked, and the chat editor is bound again only once the chat view is back on screen.
 * Stop turns the button back to Send at once, drops what the stopped handler still hands in (in
 * pieces or as its answer) and leaves the next prompt its own answer, even where the stopped
 * handler's pieces come after it; an attachment over the size limit shows the size failure, its
 * chip is shown as failed and sending is left to the typed text. The browser
 * side is absent (bunit's loose JS interop), as the component's interop calls allow.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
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

        private IRenderedComponent<SfAIAssistView> RenderChat(Func<AssistViewPromptRequestedEventArgs, Task> onPrompt)
        {
            return Render<SfAIAssistView>(parameters => parameters
                .Add(p => p.ID, "chat")
                .Add(p => p.ShowHeader, false)
                .Add(p => p.PromptRequested, onPrompt));
        }

        private static void Send(IRenderedComponent<SfAIAssistView> cut, string text)
        {
            Type(cut, text);
            cut.InvokeAsync(() => cut.Find(".e-assist-textarea").KeyDown(new KeyboardEventArgs { Key = "Enter" })).GetAwaiter().GetResult();
        }

        private static void ClickStop(IRenderedComponent<SfAIAssistView> cut)
        {
            cut.WaitForElement(".e-assist-stop");
            cut.InvokeAsync(() => cut.Find(".e-assist-stop").ParentElement!.Click()).GetAwaiter().GetResult();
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

        private IRenderedComponent<SfAIAssistView> RenderWithNotesView(Action<int> activeViewChanged)
        {
            return Render<SfAIAssistView>(parameters => parameters
                .Add(p => p.ID, "chat")
                .Add(p => p.ActiveViewChanged, activeViewChanged)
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
        }

        [Fact]
        public void SecondViewGetsAHeaderTabThatShowsItsContent()
        {
            int activeView = -1;
            var cut = RenderWithNotesView(view => activeView = view);

            var tabs = cut.FindAll(".e-view-header .e-toolbar-item");
            Assert.Equal(new[] { "Chat", "Notes" }, tabs.Select(tab => tab.TextContent.Trim()));
            Assert.Empty(cut.FindAll(".notes"));

            cut.Find(".e-custom-view-header button").Click();

            Assert.Equal(1, activeView);
            Assert.Equal("Saved notes", cut.Find(".e-custom-view .notes").TextContent);
            Assert.Empty(cut.FindAll(".e-assist-textarea"));
        }

        [Fact]
        public void ChatEditorIsBoundOnceTheChatViewIsBackOnScreen()
        {
            var cut = RenderWithNotesView(_ => { });
            bool? editorOnScreenWhenBound = null;
            JSInterop.SetupVoid("sfBlazor.AIAssistView.bindTextAreaEvent", _ =>
            {
                editorOnScreenWhenBound = cut.FindAll(".e-assist-textarea").Count > 0;
                return true;
            });

            cut.Find(".e-custom-view-header button").Click();
            cut.Find(".e-assist-view-header button").Click();

            cut.WaitForAssertion(() => Assert.True(editorOnScreenWhenBound));
        }

        [Fact]
        public void StopShowsSendAtOnceAndHaltsAnAnswerHandedInPieces()
        {
            var release = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            bool done = false;
            IRenderedComponent<SfAIAssistView> cut = null!;
            cut = RenderChat(async args =>
            {
                await cut.Instance.UpdateResponseAsync("First piece.");
                await release.Task;
                await cut.Instance.UpdateResponseAsync("First piece. Second piece.");
                done = true;
            });

            Send(cut, "Explain the encoder");
            cut.WaitForAssertion(() => Assert.Equal("First piece.", cut.Find(".e-response").TextContent.Trim()));
            ClickStop(cut);

            Assert.Empty(cut.FindAll(".e-assist-stop"));
            Assert.NotEmpty(cut.FindAll(".e-assist-send"));
            release.SetResult();
            cut.WaitForAssertion(() => Assert.True(done));
            Assert.Equal("First piece.", cut.Find(".e-response").TextContent.Trim());
        }

        [Fact]
        public void StoppedPromptGetsNoAnswerAndTheNextPromptGetsItsOwn()
        {
            var release = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            bool slowDone = false;
            var cut = RenderChat(async args =>
            {
                if (args.Prompt == "slow A")
                {
                    await release.Task;
                    args.Response = "Answer A";
                    slowDone = true;
                    return;
                }
                args.Response = "Answer B";
            });

            Send(cut, "slow A");
            ClickStop(cut);
            Send(cut, "quick B");
            cut.WaitForAssertion(() => Assert.Contains("Answer B", cut.Markup));
            release.SetResult();
            cut.WaitForAssertion(() => Assert.True(slowDone));

            Assert.True(string.IsNullOrEmpty(cut.Instance.Prompts[0].Response));
            Assert.Contains("Answer B", cut.Instance.Prompts[1].Response);
        }

        [Fact]
        public void PiecesOfAStoppedHandlerStayOutOfTheNextPromptsAnswer()
        {
            var release = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            bool slowDone = false;
            IRenderedComponent<SfAIAssistView> cut = null!;
            cut = RenderChat(async args =>
            {
                if (args.Prompt == "slow A")
                {
                    await cut.Instance.UpdateResponseAsync("First piece.");
                    await release.Task;
                    await cut.Instance.UpdateResponseAsync("First piece. Late piece.");
                    slowDone = true;
                    return;
                }
                args.Response = "Echo: new N0";
            });

            Send(cut, "slow A");
            cut.WaitForAssertion(() => Assert.Equal("First piece.", cut.Find(".e-response").TextContent.Trim()));
            ClickStop(cut);
            Send(cut, "new N0");
            cut.WaitForAssertion(() => Assert.Contains("Echo: new N0", cut.Instance.Prompts[1].Response));
            release.SetResult();
            cut.WaitForAssertion(() => Assert.True(slowDone));

            Assert.Contains("Echo: new N0", cut.Instance.Prompts[1].Response);
            Assert.DoesNotContain("Late piece", cut.Markup);
        }

        [Fact]
        public void AttachmentOverTheSizeLimitShowsTheSizeFailureAFailedChipAndSendingFollowsTheText()
        {
            var cut = Render<SfAIAssistView>(parameters => parameters
                .Add(p => p.ID, "chat")
                .Add(p => p.AttachmentSettings, new AssistViewAttachmentSettings { Enable = true, SaveUrl = "api/upload" })
                .Add(p => p.PromptRequested, (AssistViewPromptRequestedEventArgs _) => { }));

            // The part holds the selection while it shows the failure, so the upload runs beside the checks.
            var upload = Task.Run(() => cut.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromBinary(new byte[2_500_000], "scan.bin")));
            cut.WaitForElement(".e-upload-failure-alert .e-size-failure");
            upload.Wait();

            Assert.Equal("scan.bin", cut.Find(".e-attachment.e-attachment-failed .e-attachment-file-name").TextContent);
            Assert.NotEmpty(cut.FindAll(".e-assist-send.disabled"));
            Type(cut, "Summarize the scan");
            Assert.NotEmpty(cut.FindAll(".e-assist-send.enabled"));
        }
    }
}
