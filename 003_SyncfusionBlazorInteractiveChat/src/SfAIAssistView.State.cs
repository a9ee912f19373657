/*
 * Holds the state of the AI assist panel alongside its public parameters. That state covers the
 * working prompt and prompt list, per-message prompt and response toolbar item lists, and left,
 * right and custom footer items. It also keeps upload details and uploaded files, the TTS indices,
 * and the maps of regenerated and original responses. The declarative toolbar and custom view
 * lists are internal, so other types in this assembly can fill them; everything else is private to
 * the component. Several integer fields start at -1, which is no valid list position, so nothing
 * is selected before a message is chosen.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Syncfusion.Blazor;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.InteractiveChat;
using Syncfusion.Blazor.InteractiveChat.Internal;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.Spinner;
using Syncfusion.Blazor.SplitButtons;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Syncfusion.Office.Markdown;
#nullable disable
namespace Syncfusion.Blazor.InteractiveChat
{
    /// <summary>
    /// Represents the Blazor AI Assist View component
    /// </summary>
    public partial class SfAIAssistView : SfBaseComponent
    {
        #region Inject
        [Inject]
        private ISyncfusionStringLocalizer Localizer { get; set; }
        #endregion
        #region Fields

        /// <summary>
        /// The declarative lists start empty rather than null, so code can enumerate or add to them
        /// without a null check.
        /// </summary>
        internal List<CustomView> customViewTemplate { get; set; } = new List<CustomView>();

        internal List<AssistViewToolbarItem> assistToolbarItemViewTemplate { get; set; } = new List<AssistViewToolbarItem>();

        internal List<AssistViewToolbarItem> promptToolbarItemViewTemplate { get; set; } = new List<AssistViewToolbarItem>();

        internal List<AssistViewToolbarItem> responseToolbarItemViewTemplate { get; set; } = new List<AssistViewToolbarItem>();

        /// <summary>
        /// Two maps from a string key to a toolbar item list, one for prompts and one for
        /// responses. Reading a missing key through the indexer throws KeyNotFoundException, so a
        /// lookup needs TryGetValue or ContainsKey.
        /// </summary>
        private Dictionary<string, List<AssistViewToolbarItem>> promptToolbarItemsState = new Dictionary<string, List<AssistViewToolbarItem>>();

        private Dictionary<string, List<AssistViewToolbarItem>> responseToolbarItemsState = new Dictionary<string, List<AssistViewToolbarItem>>();

        internal List<AssistViewToolbarItem> defaultPromptToolbarItem { get; set; } = new List<AssistViewToolbarItem>();

        internal List<AssistViewToolbarItem> defaultResponseToolbarItem { get; set; } = new List<AssistViewToolbarItem>();

        /// <summary>
        /// Footer items are kept in three lists (left, right and custom), each empty until filled.
        /// </summary>
        private List<AssistViewFooterToolbarItem> leftFooterToolbarItems { get; set; } = new List<AssistViewFooterToolbarItem>();

        private List<AssistViewFooterToolbarItem> rightFooterToolbarItems { get; set; } = new List<AssistViewFooterToolbarItem>();

        private List<AssistViewFooterToolbarItem> customFooterToolbarItems { get; set; } = new List<AssistViewFooterToolbarItem>();

        /// <summary>
        /// One Markdown-to-HTML converter is created with each component instance.
        /// </summary>
        private MarkdownToHtmlConverter MarkdownObj = new MarkdownToHtmlConverter();

        private string containerClass = string.Empty;

        private string dataId = string.Empty;

        private string attachmentID = string.Empty;

        private string viewContainerID = string.Empty;

        private string fabTargetID = string.Empty;

        private string aiAssistStyles = string.Empty;

        /// <summary>
        /// _prompt is a separate private field from the Prompt parameter, so the parameter value
        /// and this working value can differ.
        /// </summary>
        private string _prompt = string.Empty;

        private List<AssistViewPrompt> _promptsData { get; set; } = new List<AssistViewPrompt>();

        private string textAreaValue = string.Empty;

        private string FooterClass = "e-footer";

        private string ClearIconClass = "e-icons e-assist-clear-icon";

        /// <summary>
        /// Upload details keyed by a string: Dictionary.Add throws on a duplicate key, while
        /// assigning through the indexer replaces the existing entry.
        /// </summary>
        private Dictionary<string, AttachmentDetails> fileUploadProgress = new Dictionary<string, AttachmentDetails>();

        private List<Syncfusion.Blazor.Inputs.FileInfo> UploadedFiles { get; set; } = new List<Syncfusion.Blazor.Inputs.FileInfo>();

        private string failureMessage { get; set; } = string.Empty;

        private string failureType { get; set; } = string.Empty;

        /// <summary>
        /// Starts with the CSS class string hide-scrollbar until another value is assigned.
        /// </summary>
        private string scrollbarDisplay { get; set; } = "hide-scrollbar";

        private string liveTranscript { get; set; } = string.Empty;

        /// <summary>
        /// Both TTS indices start at -1, which matches no list position, so no item is selected
        /// yet.
        /// </summary>
        private int currentTTSResponseIndex = -1;

        private int currentTTSItemIndex = -1;


        /// <summary>
        /// One instance per built-in message action (edit, copy, like, dislike, read aloud), each
        /// created with the component so it is never null by default.
        /// </summary>
        private AssistViewToolbarItem editToolbarItem { get; set; } = new AssistViewToolbarItem();

        private AssistViewToolbarItem copyToolbarItem { get; set; } = new AssistViewToolbarItem();

        private AssistViewToolbarItem likeToolbarItem { get; set; } = new AssistViewToolbarItem();

        private AssistViewToolbarItem disLikeToolbarItem { get; set; } = new AssistViewToolbarItem();

        private AssistViewToolbarItem readAloudToolbarItem { get; set; } = new AssistViewToolbarItem();

        // Footer toolbar items
        private AssistViewFooterToolbarItem attachmentToolbarItem { get; set; } = new AssistViewFooterToolbarItem();

        /// <summary>
        /// The clear, send and stt footer items, like the attachment item, exist from construction
        /// and are never null by default.
        /// </summary>
        private AssistViewFooterToolbarItem clearButtonToolbarItem { get; set; } = new AssistViewFooterToolbarItem();

        private AssistViewFooterToolbarItem sendButtonToolbarItem { get; set; } = new AssistViewFooterToolbarItem();

        private AssistViewFooterToolbarItem sttButtonToolbarItem { get; set; } = new AssistViewFooterToolbarItem();

        /// <summary>
        /// All three regeneration maps use the same int key type, so one index can look up the list
        /// of regenerated texts, the position currently chosen in that list, and the original text.
        /// </summary>
        private Dictionary<int, List<string>> regeneratedResponses = new Dictionary<int, List<string>>();

        private Dictionary<int, int> currentRegeneratedIndex = new Dictionary<int, int>();

        private Dictionary<int, string> originalResponses = new Dictionary<int, string>();

        /// <summary>
        /// Starts at -1, which is no valid list index.
        /// </summary>
        private int regeneratingPromptIndex = -1;

        #endregion

        #region Parameters

        /// <summary>
        /// Gets or sets the Prompt that is used to specify the Prompt for the AssistView.
        /// </summary>
        [Parameter]
        public string Prompt { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the PromptPlaceholder that is used to specify the placeholder text for the prompt input.
        /// </summary>
        [Parameter]
        public string PromptPlaceholder { get; set; } = "Type prompt for assistance...";

        /// <summary>
        /// Gets or sets the Prompts that is used to specify the Prompts for the AssistView.
        /// </summary>
        [Parameter]
        public List<AssistViewPrompt> Prompts { get; set; } = new List<AssistViewPrompt>();

        /// <summary>
        /// Gets or sets the PromptSuggestionsHeader that is used to specify the PromptSuggestionsHeader for the AssistView.
        /// </summary>
        [Parameter]
        public string PromptSuggestionsHeader { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the Height of the AssistView. You can set the height in pixels or percentage.
        /// </summary>
        [Parameter]
        public string Height { get; set; } = "100%";

        /// <summary>
        /// Gets or sets the Width of the AssistView. You can set the width in pixels or percentage.
        /// </summary>
        [Parameter]
        public string Width { get; set; } = "100%";

        /// <summary>
        /// Gets or sets the CssClass that is used to specify the class name for the AssistView.
        /// </summary>
        [Parameter]
        public string CssClass { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the Attachment Settings.
        /// </summary>
        [Parameter]
        public AssistViewAttachmentSettings? AttachmentSettings { get; set; } = new AssistViewAttachmentSettings();

        /// <summary>
        /// Gets or sets the Prompt Icon CSS class for the AssistView.
        /// </summary>
        [Parameter]
        public string PromptIconCss { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the Response Icon CSS class for the AssistView.
        /// </summary>
        [Parameter]
        public string ResponseIconCss { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the ShowHeader property to show/hide the header section.
        /// </summary>
        [Parameter]
        public bool ShowHeader { get; set; } = true;

        /// <summary>
        /// Gets or sets the EnableScrollToBottom property to show/hide the scroll-to-bottom floating button.
        /// When enabled, a button appears in the viewport allowing the user to scroll to the newest content
        /// when messages exceed the visible area.
        /// </summary>
        [Parameter]
        public bool EnableScrollToBottom { get; set; } = true;

        #endregion

        #region Event Callback

        #endregion

        #region Public methods
        #endregion

        #region Events
        #endregion

        #region Private methods
        /// <summary>
        /// Matches either a paired element whose closing tag repeats the opening name through
        /// backreference \1, or a self-closing tag. IgnoreCase accepts "&lt;B&gt;x&lt;/b&gt;",
        /// Singleline lets the content span newlines, and the lazy (.*?) stops at the first
        /// matching close. For "&lt;b&gt;hi&lt;/b&gt;", group 1 is b and group 2 is hi; for
        /// "&lt;br/&gt;", group 3 is br; a bare "&lt;br&gt;" does not match. Nested same-name tags
        /// such as "&lt;i&gt;&lt;i&gt;x&lt;/i&gt;&lt;/i&gt;" match only up to the first
        /// "&lt;/i&gt;". Being static, one pattern object is shared by every instance.
        /// </summary>
        private static Regex HtmlTagRegex = new Regex("<([a-z][a-z0-9]*)\\b[^>]*>(.*?)</\\1>|<([a-z][a-z0-9]*)\\b[^>]*/>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        #endregion
    }
}
