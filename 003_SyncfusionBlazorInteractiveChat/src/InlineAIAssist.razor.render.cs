/*
 * Builds the component's markup by hand with RenderTreeBuilder. A CascadingValue exposes this
 * instance to ChildContent, and next to that content sits a hidden root div holding the response
 * area, the footer (the built-in editor or EditorTemplate), and the command and response mention
 * lists. The built-in footer is a contenteditable div, a hidden textarea and an SfToolbar whose
 * items come from footerToolbarItems; the speech item hosts an SfSpeechToText. The references
 * captured here (root div, speech component, both mentions) are what the component logic calls
 * into. Every sequence number is a fixed literal, as Blazor's diffing needs stable positions.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Internal;

namespace Syncfusion.Blazor.InteractiveChat
{
    public partial class SfInlineAIAssist
    {
        /// <inheritdoc />
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Rendered first, outside the cascading value.
            builder.OpenComponent<CspStyleSourceProvider>(0);
            builder.CloseComponent();
            builder.AddMarkupContent(1, "\r\n");
            // Cascades this instance, which is how components placed in ChildContent can obtain
            // it.
            builder.OpenComponent<CascadingValue<SfInlineAIAssist>>(2);
            builder.AddComponentParameter(3, "Value", this);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)BuildComponentContent);
            builder.CloseComponent();
        }

        private void BuildComponentContent(RenderTreeBuilder builder)
        {
            // ChildContent is rendered ahead of the root div, outside it.
            builder.AddContent(5, ChildContent);
            builder.AddMarkupContent(6, "\r\n    ");
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "id", ID);
            builder.AddAttribute(9, "class", containerClass);
            // The root starts hidden; ShowPopupAsync asks the script to display it.
            builder.AddAttribute(10, "style", "display: none");
            // The captured reference is the element passed to the script in the first-render
            // initialize call.
            builder.AddElementReferenceCapture(11, value => inlineAIAssist = value);

            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "e-inline-assist-container");

            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "e-content");
            // Popup mode only: the response block appears once currentResponse has text. Inline
            // mode never renders a response block here.
            if (ResponseMode == ResponseDisplayMode.Popup && !string.IsNullOrEmpty(currentResponse))
            {
                builder.OpenElement(16, "div");
                builder.AddAttribute(17, "class", "e-output-container");
                // A ResponseTemplate receives the HTML together with the response items and
                // replaces the default block completely.
                if (ResponseTemplate != null)
                {
                    builder.AddContent(18, ResponseTemplate(new ResponseTemplateContext() { Response = currentResponse, ResponseItems = responseItems }));
                }
                else
                {
                    builder.OpenElement(19, "div");
                    builder.AddAttribute(20, "class", "e-response-text");
                    // Cast to MarkupString, so the HTML produced in UpdateResponseAsync is
                    // inserted without escaping.
                    builder.AddContent(21, (MarkupString)currentResponse);
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            // Three shimmer bars of 100%, 75% and 50% width, shown while a Popup-mode request
            // waits for its first text. Their sizes are carried in data-sf-style attributes, not
            // style.
            if (isLoaded)
            {
                builder.AddMarkupContent(22, "<div class=\"e-output-container\"><div class=\"e-output\" data-sf-style=\"width: 70%\"><div class=\"e-loading-body\"><div class=\"e-skeleton e-skeleton-text e-shimmer-wave\" data-sf-style=\"height: 15px; width: 100%;\"></div>\r\n                                <div class=\"e-skeleton e-skeleton-text e-shimmer-wave\" data-sf-style=\"height: 15px; width: 75%;\"></div>\r\n                                <div class=\"e-skeleton e-skeleton-text e-shimmer-wave\" data-sf-style=\"height: 15px; width: 50%;\"></div></div></div></div>");
            }
            builder.CloseElement();

            builder.AddMarkupContent(23, "\r\n            ");
            builder.OpenElement(24, "div");
            // FooterClass carries the focus, expanded and position tokens. The extra class depends
            // on whether a template replaces the built-in editor.
            builder.AddAttribute(25, "class", FooterClass + " " + (EditorTemplate != null ? "e-footer-template" : "e-footer-focus-wave-effect"));
            if (EditorTemplate != null)
            {
                builder.AddContent(26, EditorTemplate);
            }
            else
            {
                BuildFooterEditor(builder);
            }
            builder.CloseElement();

            builder.CloseElement();

            // The command mention is rendered only when commands exist, so
            // commandActionsMentionRef stays null otherwise. The response mention is always
            // rendered, since responseItems holds at least Accept and Discard.
            if (commandItems != null && commandItems.Count > 0)
            {
                BuildCommandMention(builder);
            }
            BuildResponseMention(builder);

            builder.CloseElement();
        }

        /// <summary>
        /// Builds the default editor: the editable div with its optional typing indicator, a hidden
        /// textarea mirroring Prompt, and the toolbar wrapper whose pointer and focus handlers keep
        /// editor blur from resetting the focused style during a button click.
        /// </summary>
        private void BuildFooterEditor(RenderTreeBuilder builder)
        {
            builder.OpenElement(27, "div");
            builder.AddAttribute(28, "class", "e-textarea-icons-wrapper");

            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "e-assist-textarea" + (isTypingIndicatorVisible ? " e-response-indicator-active" : ""));
            // This id must match the textAreaID sent to initialize and the Target selector of both
            // mentions.
            builder.AddAttribute(31, "id", "assistTextContainer-" + ID);
            // Editing is switched off while the typing indicator is shown, so the user cannot type
            // into the indicator text.
            builder.AddAttribute(32, "contenteditable", !isTypingIndicatorVisible);
            builder.AddAttribute(33, "placeholder", Placeholder);
            builder.AddAttribute(34, "role", "textbox");
            builder.AddAttribute(35, "aria-multiline", "true");
            builder.AddAttribute(36, "aria-label", Placeholder);
            // Only the Enter key is handled here. The text itself is not bound; it comes back
            // through the JS-invokable UpdateFooterState.
            builder.AddAttribute(37, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, (Func<KeyboardEventArgs, Task>)(e => HandleKeyDownAction(e, "textarea"))));
            builder.AddAttribute(38, "onfocus", EventCallback.Factory.Create<FocusEventArgs>(this, HandleFooterFocus));
            builder.AddAttribute(39, "onblur", EventCallback.Factory.Create<FocusEventArgs>(this, HandleFooterBlur));
            if (isTypingIndicatorVisible)
            {
                builder.OpenElement(40, "span");
                builder.AddAttribute(41, "class", "e-assist-response-indicator");
                builder.OpenElement(42, "span");
                builder.AddAttribute(43, "class", "e-assist-indicator-text");
                builder.AddContent(44, typingIndicatorText);
                builder.CloseElement();
                builder.AddMarkupContent(45, "\r\n                                    <span class=\"e-assist-indicator\"></span>\r\n                                    <span class=\"e-assist-indicator\"></span>\r\n                                    <span class=\"e-assist-indicator\"></span>");
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.AddMarkupContent(46, "\r\n                        ");
            // Mirrors Prompt under the form field name userPrompt.
            builder.OpenElement(47, "textarea");
            builder.AddAttribute(48, "class", "e-hidden-textarea");
            builder.AddAttribute(49, "name", "userPrompt");
            builder.AddAttribute(50, "value", Prompt);
            builder.CloseElement();

            builder.AddMarkupContent(51, "\r\n                        ");
            builder.OpenElement(52, "div");
            builder.AddAttribute(53, "class", "e-footer-icons-wrapper");
            // Pointer handlers sit on the wrapper around the toolbar, so any press on a toolbar
            // item starts the interaction window.
            builder.AddAttribute(54, "onpointerdown", EventCallback.Factory.Create<PointerEventArgs>(this, BeginToolbarInteraction));
            builder.AddAttribute(55, "onpointerup", EventCallback.Factory.Create<PointerEventArgs>(this, EndToolbarInteractionAsync));
            builder.AddAttribute(56, "onfocusin", EventCallback.Factory.Create<FocusEventArgs>(this, HandleFooterToolbarFocusIn));
            builder.AddAttribute(57, "onfocusout", EventCallback.Factory.Create<FocusEventArgs>(this, HandleFooterToolbarFocusOut));
            builder.OpenComponent<Navigations.SfToolbar>(58);
            builder.AddComponentParameter(59, "Width", "100%");
            builder.AddComponentParameter(60, "aria-label", "assist-footer-toolbar");
            builder.AddAttribute(61, "ChildContent", (RenderFragment)(toolbarBuilder =>
            {
                toolbarBuilder.OpenComponent<Navigations.ToolbarItems>(62);
                toolbarBuilder.AddAttribute(63, "ChildContent", (RenderFragment)BuildFooterToolbarItemsContent);
                toolbarBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Renders footerToolbarItems in order. Speech items use their own builder, items with a
        /// Template pass it through, and plain items render their text and icon.
        /// </summary>
        private void BuildFooterToolbarItemsContent(RenderTreeBuilder builder)
        {
            for (int index = 0; index < footerToolbarItems.Count; index++)
            {
                InlineToolbarItem item = footerToolbarItems[index];
                // The first item is given tab index 0 so keyboard users can reach the toolbar. For
                // example, with items [speech, send] the speech item gets 0 and send keeps its own
                // TabIndex.
                int tabIndex = index == 0 ? 0 : item.TabIndex;
                if (IsSpeechToTextIcon(item.IconCss))
                {
                    BuildSpeechToTextToolbarItem(builder, item, tabIndex);
                }
                else if (item.Template != null)
                {
                    builder.OpenComponent<Navigations.ToolbarItem>(91);
                    builder.AddComponentParameter(92, "Align", item.Align);
                    builder.AddComponentParameter(93, "Text", item.Text);
                    builder.AddComponentParameter(94, "PrefixIcon", item.IconCss);
                    builder.AddComponentParameter(95, "Type", item.Type);
                    builder.AddComponentParameter(96, "Visible", item.Visible);
                    builder.AddComponentParameter(97, "Disabled", item.Disabled);
                    builder.AddComponentParameter(98, "TooltipText", item.Tooltip);
                    builder.AddComponentParameter(99, "CssClass", item.CssClass);
                    builder.AddComponentParameter(100, "TabIndex", tabIndex);
                    builder.AddComponentParameter(101, "HtmlAttributes", item.HtmlAttributes);
                    // Every item gets the same click callback; HandleFooterToolbarItemClick tells
                    // items apart by their icon.
                    builder.AddComponentParameter(102, "OnClick", CreateToolbarClickCallback());
                    builder.AddAttribute(103, "Template", (RenderFragment)(templateBuilder => templateBuilder.AddContent(104, item.Template)));
                    builder.CloseComponent();
                }
                else
                {
                    builder.OpenComponent<Navigations.ToolbarItem>(105);
                    builder.AddComponentParameter(106, "Align", item.Align);
                    builder.AddComponentParameter(107, "Text", item.Text);
                    builder.AddComponentParameter(108, "PrefixIcon", item.IconCss);
                    builder.AddComponentParameter(109, "Type", item.Type);
                    builder.AddComponentParameter(110, "Visible", item.Visible);
                    builder.AddComponentParameter(111, "Disabled", item.Disabled);
                    builder.AddComponentParameter(112, "TooltipText", item.Tooltip);
                    builder.AddComponentParameter(113, "CssClass", item.CssClass);
                    builder.AddComponentParameter(114, "TabIndex", tabIndex);
                    builder.AddComponentParameter(115, "HtmlAttributes", item.HtmlAttributes);
                    builder.AddComponentParameter(116, "OnClick", CreateToolbarClickCallback());
                    builder.CloseComponent();
                }
            }
        }

        /// <summary>
        /// The handler is wrapped in an Action that discards the returned task, so the toolbar does
        /// not wait for the send or stop work to finish.
        /// </summary>
        private EventCallback<Navigations.ClickEventArgs> CreateToolbarClickCallback()
        {
            return EventCallback.Factory.Create<Navigations.ClickEventArgs>(this, (Action<Navigations.ClickEventArgs>)(args => _ = OnFooterToolbarClicked(args)));
        }

        /// <summary>
        /// The item's own Tooltip wins. Otherwise the tooltip follows recognitionStarted, for
        /// example the localized "Stop listening" while recognition is running.
        /// </summary>
        private void BuildSpeechToTextToolbarItem(RenderTreeBuilder builder, InlineToolbarItem item, int tabIndex)
        {
            string tooltipText = !string.IsNullOrEmpty(item.Tooltip)
                ? item.Tooltip
                : recognitionStarted
                    ? (Localizer!.GetText("InlineAIAssist_SpeechRecognitionStop") ?? "Stop listening")
                    : (Localizer!.GetText("InlineAIAssist_SpeechRecognitionStart") ?? "Start listening");

            builder.OpenComponent<Navigations.ToolbarItem>(64);
            builder.AddComponentParameter(65, "Align", item.Align);
            builder.AddComponentParameter(66, "Text", item.Text);
            builder.AddComponentParameter(67, "PrefixIcon", item.IconCss);
            builder.AddComponentParameter(68, "Type", item.Type);
            builder.AddComponentParameter(69, "Visible", item.Visible);
            builder.AddComponentParameter(70, "Disabled", item.Disabled);
            builder.AddComponentParameter(71, "TooltipText", tooltipText);
            builder.AddComponentParameter(72, "CssClass", item.CssClass);
            builder.AddComponentParameter(73, "TabIndex", tabIndex);
            builder.AddComponentParameter(74, "HtmlAttributes", item.HtmlAttributes);
            builder.AddComponentParameter(75, "OnClick", CreateToolbarClickCallback());
            // An item Template replaces the SfSpeechToText entirely, and speechToTextRef is then
            // never captured.
            builder.AddAttribute(76, "Template", (RenderFragment)(templateBuilder =>
            {
                if (item.Template != null)
                {
                    templateBuilder.AddContent(77, item.Template);
                    return;
                }

                templateBuilder.OpenComponent<SfSpeechToText>(78);
                templateBuilder.AddComponentParameter(79, "Language", speechToTextSettings?.Language);
                // Without settings the component starts Inactive and allows interim results.
                templateBuilder.AddComponentParameter(80, "ListeningState", speechToTextSettings?.ListeningState ?? SpeechToTextState.Inactive);
                templateBuilder.AddComponentParameter(81, "AllowInterimResults", speechToTextSettings?.AllowInterimResults ?? true);
                // The tooltip is already supplied to the toolbar item, so the inner component
                // shows none.
                templateBuilder.AddComponentParameter(82, "ShowTooltip", false);
                templateBuilder.AddComponentParameter(83, "CssClass", "e-inline-assist-speech-to-text e-tbar-btn " + speechToTextSettings?.CssClass);
                templateBuilder.AddComponentParameter(84, "TranscriptChanging", EventCallback.Factory.Create<TranscriptChangeEventArgs>(this, OnSpeechToTextTranscriptChanging));
                templateBuilder.AddComponentParameter(85, "SpeechRecognitionStarted", EventCallback.Factory.Create<SpeechRecognitionStartedEventArgs>(this, OnSpeechToTextStarted));
                templateBuilder.AddComponentParameter(86, "SpeechRecognitionStopped", EventCallback.Factory.Create<SpeechRecognitionStoppedEventArgs>(this, OnSpeechToTextStopped));
                templateBuilder.AddComponentParameter(87, "SpeechRecognitionError", EventCallback.Factory.Create<SpeechRecognitionErrorEventArgs>(this, OnSpeechToTextError));
                // Transcript and TranscriptChanged together form a two-way binding to
                // liveTranscript.
                templateBuilder.AddComponentParameter(88, "Transcript", liveTranscript);
                templateBuilder.AddComponentParameter(89, "TranscriptChanged", EventCallback.Factory.Create<string>(this, (Action<string>)(value => liveTranscript = value)));
                // The captured reference lets GenerateContent and OnPopupCloseAsync stop
                // listening.
                templateBuilder.AddComponentReferenceCapture(90, value => speechToTextRef = (SfSpeechToText)value);
                templateBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Attaches the command list to the editor through a CSS id selector. ValueSelecting routes
        /// each choice to OnCommandItemSelecting, which cancels the insertion.
        /// </summary>
        private void BuildCommandMention(RenderTreeBuilder builder)
        {
            builder.OpenComponent<SfMention<CommandItem>>(117);
            builder.AddComponentParameter(118, "ID", "command-mention-" + ID);
            builder.AddComponentParameter(119, "Target", "#assistTextContainer-" + ID);
            builder.AddComponentParameter(120, "DataSource", (IEnumerable<CommandItem>)commandItems);
            // Command and response mentions use different trigger characters, so each list answers
            // only to its own.
            builder.AddComponentParameter(121, "MentionChar", '\uE001');
            // This method runs only when commandItems is non-empty, and commandSettingsModel is
            // assigned in the same call that fills commandItems.
            builder.AddComponentParameter(122, "PopupWidth", commandSettingsModel!.PopupWidth);
            builder.AddComponentParameter(123, "PopupHeight", commandSettingsModel!.PopupHeight);
            builder.AddComponentParameter(124, "ValueSelecting", EventCallback.Factory.Create<MentionValueSelectingEventArgs<CommandItem>>(this, OnCommandItemSelecting));
            builder.AddAttribute(125, "ChildContent", (RenderFragment)(fieldBuilder =>
            {
                // Grouped settings add a GroupBy field mapping; otherwise only the label, disabled
                // and icon fields are mapped.
                if (hasCommandGroupBy)
                {
                    fieldBuilder.OpenComponent<MentionFieldSettings>(126);
                    fieldBuilder.AddComponentParameter(127, "Text", "Label");
                    fieldBuilder.AddComponentParameter(128, "GroupBy", "GroupBy");
                    fieldBuilder.AddComponentParameter(129, "Disabled", "Disabled");
                    fieldBuilder.AddComponentParameter(130, "IconCss", "IconCss");
                    fieldBuilder.CloseComponent();
                    return;
                }

                fieldBuilder.OpenComponent<MentionFieldSettings>(131);
                fieldBuilder.AddComponentParameter(132, "Text", "Label");
                fieldBuilder.AddComponentParameter(133, "Disabled", "Disabled");
                fieldBuilder.AddComponentParameter(134, "IconCss", "IconCss");
                fieldBuilder.CloseComponent();
            }));
            builder.AddComponentReferenceCapture(135, value => commandActionsMentionRef = (SfMention<CommandItem>)value);
            builder.CloseComponent();
        }

        /// <summary>
        /// Same structure as the command mention but bound to responseItems, without popup size
        /// parameters, with its own trigger character and its own selection handler.
        /// </summary>
        private void BuildResponseMention(RenderTreeBuilder builder)
        {
            builder.OpenComponent<SfMention<ResponseItem>>(136);
            builder.AddComponentParameter(137, "ID", "response-mention-" + ID);
            builder.AddComponentParameter(138, "Target", "#assistTextContainer-" + ID);
            builder.AddComponentParameter(139, "DataSource", (IEnumerable<ResponseItem>)responseItems);
            builder.AddComponentParameter(140, "MentionChar", '\uE002');
            builder.AddComponentParameter(141, "ValueSelecting", EventCallback.Factory.Create<MentionValueSelectingEventArgs<ResponseItem>>(this, OnResponseItemSelecting));
            builder.AddAttribute(142, "ChildContent", (RenderFragment)(fieldBuilder =>
            {
                // Grouping here depends on hasResponseGroupBy, which BuildResponseSettingsItems
                // computes over the defaults and custom items together.
                if (hasResponseGroupBy)
                {
                    fieldBuilder.OpenComponent<MentionFieldSettings>(143);
                    fieldBuilder.AddComponentParameter(144, "Text", "Label");
                    fieldBuilder.AddComponentParameter(145, "GroupBy", "GroupBy");
                    fieldBuilder.AddComponentParameter(146, "Disabled", "Disabled");
                    fieldBuilder.AddComponentParameter(147, "IconCss", "IconCss");
                    fieldBuilder.CloseComponent();
                    return;
                }

                fieldBuilder.OpenComponent<MentionFieldSettings>(148);
                fieldBuilder.AddComponentParameter(149, "Text", "Label");
                fieldBuilder.AddComponentParameter(150, "Disabled", "Disabled");
                fieldBuilder.AddComponentParameter(151, "IconCss", "IconCss");
                fieldBuilder.CloseComponent();
            }));
            // OnResponseItemSelecting, ShowResponseActionPopup and HideMentionPopupsAsync all use
            // this reference.
            builder.AddComponentReferenceCapture(152, value => responseActionsMentionRef = (SfMention<ResponseItem>)value);
            builder.CloseComponent();
        }
    }
}
