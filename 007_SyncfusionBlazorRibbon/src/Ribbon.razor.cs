/*
 * Holds the Ribbon's parameters, shared state, lifecycle and public API. Declarative child
 * components fill Tabs and ContextualTabs. After the first render, contextual tabs are appended to
 * Tabs, keytips are gathered into two dictionaries, and InitFirstRender starts the browser script,
 * registers every item by ID in itemInstances and applies any persisted layout. Later changes
 * follow the same path: a C# method changes the tab, group, collection and item tree or its flags,
 * pushes a props dictionary through UpdateRibbonClientProps, waits briefly, calls
 * RefreshLayoutAsync so the browser measures again, and clears IsLoading, which controls the
 * skeleton overlay. Lookups by ID walk Tabs or itemInstances, and most return nulls or do nothing
 * when no ID matches.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Internal;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.Notifications;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.Ribbon.Internal;
using Syncfusion.Blazor.SplitButtons;

namespace Syncfusion.Blazor.Ribbon
{
    /// <summary>
    /// The Ribbon is a graphical command area that displays on a header of an application for quick navigation to associated commands common to different program components.
    /// It composes a dynamic set of tasks with elements such as button, navigation, gallery, combobox and checkbox grouped into logical collections.
    /// They are further grouped into different ribbon tabs, enabling the developer to group commonly-used commands together functioning in a single bar.
    /// </summary>
    /// <example>
    /// <code lang="render">
    /// <![CDATA[
    /// @using Syncfusion.Blazor.Ribbon;
    /// @using Syncfusion.Blazor.SplitButtons;
    /// <SfRibbon>
    ///     <RibbonTabs>
    ///         <RibbonTab Id="hometab" HeaderText="HOME">
    ///             <RibbonGroups>
    ///                 <RibbonGroup Id="cliboard" HeaderText="Clipboard">
    ///                     <RibbonCollections>
    ///                         <RibbonCollection>
    ///                             <RibbonItems>
    ///                                 <RibbonItem Id="paste_options" Type="RibbonItemType.DropDownButton" DropDownButtonSettings="@ddbTemplate"></RibbonItem>
    ///                             </RibbonItems>
    ///                         </RibbonCollection>
    ///                     </RibbonCollections>
    ///                 </RibbonGroup>
    ///             </RibbonGroups>
    ///         </RibbonTab>
    ///     </RibbonTabs>
    /// </SfRibbon>
    /// @code {
    ///     DropDownButtonSettings ddbTemplate = new DropDownButtonSettings() {
    ///         Content = "Paste",
    ///         IconCss = "e-icons e-paste-2",
    ///         Items = new List<ItemModel>()
    ///         {
    ///             new ItemModel(){Text="Keep Source Format"},
    ///             new ItemModel(){Text="Merge Format"},
    ///             new ItemModel(){Text="Keep Text Only"},
    ///         }
    ///     };
    /// }
    /// ]]>
    /// </code>
    /// </example>
    public partial class SfRibbon : SfBaseComponent
    {
        /// <summary>
        /// Gets or sets the custom CSS class to be applied to the Ribbon for styling purposes.
        /// </summary>
        /// <value>
        /// A <see cref="string"/> that holds the custom CSS class name.
        /// </value>
        /// <remarks>
        /// Default value is <c>string.Empty</c>.
        /// </remarks>
        [Parameter]
        public string CssClass { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the unique identifier for the Ribbon component.
        /// </summary>
        /// <value>
        /// A <see cref="string"/> that represents the unique identifier for the Ribbon.
        /// </value>
        /// <remarks>
        /// Default value is <c>string.Empty</c>.
        /// </remarks>
        [Parameter]
        public string ID { get; set; } = string.Empty;
        /// <summary>
        /// Gets or sets the width of the Ribbon component.
        /// </summary>
        /// <value>
        /// A <see cref="string"/> that represents the width of the Ribbon.
        /// </value>
        /// <remarks>
        /// Default value is <c>"100%"</c>.
        /// </remarks>
        [Parameter]
        public string Width { get; set; } = "100%";
        /// <summary>
        /// Gets or sets the key tip for the layout switcher.
        /// </summary>
        /// <value>
        /// A <see cref="string"/> that represents the key tip for the layout switcher.
        /// </value>
        /// <remarks>
        /// Default value is <c>string.Empty</c>.
        /// </remarks>
        /// <example>
        /// <code lang="render">
        /// <![CDATA[
        /// @using Syncfusion.Blazor.Ribbon;
        /// @using Syncfusion.Blazor.SplitButtons;
        /// <SfRibbon>
        ///     <RibbonTabs>
        ///         <RibbonTab Id="hometab" HeaderText="HOME">
        ///             <RibbonGroups>
        ///                 <RibbonGroup Id="cliboard" HeaderText="Clipboard">
        ///                     <RibbonCollections>
        ///                         <RibbonCollection>
        ///                             <RibbonItems>
        ///                                 <RibbonItem Id="paste_options" Type="RibbonItemType.DropDownButton" DropDownButtonSettings="@ddbTemplate"></RibbonItem>
        ///                             </RibbonItems>
        ///                         </RibbonCollection>
        ///                     </RibbonCollections>
        ///                 </RibbonGroup>
        ///             </RibbonGroups>
        ///         </RibbonTab>
        ///     </RibbonTabs>
        /// </SfRibbon>
        /// @code {
        ///     DropDownButtonSettings ddbTemplate = new DropDownButtonSettings() {
        ///         Content = "Paste",
        ///         IconCss = "e-icons e-paste-2",
        ///         Items = new List<ItemModel>()
        ///         {
        ///             new ItemModel(){Text="Keep Source Format"},
        ///             new ItemModel(){Text="Merge Format"},
        ///             new ItemModel(){Text="Keep Text Only"},
        ///         }
        ///     };
        /// }
        /// ]]>
        /// </code>
        /// </example>
        [Parameter]
        public string LayoutSwitcherKeyTip { get; set; } = string.Empty;
        /// <summary>
        /// Gets or sets the animation settings for transitions between Ribbon tabs.
        /// </summary>
        /// <value>
        /// A <see cref="TabAnimationSettings"/> that defines the animation settings for tab transitions.
        /// </value>
        /// <remarks>
        /// Default value is <c>new TabAnimationSettings() { Previous = new TabAnimationPrevious() { Effect = AnimationEffect.SlideLeftIn, Duration = 300, Easing = "ease" }, Next = new TabAnimationNext() { Effect = AnimationEffect.SlideRightIn, Duration = 300, Easing = "ease" } }</c>.
        /// </remarks>
        /// <example>
        /// <code lang="render">
        /// <![CDATA[
        /// @using Syncfusion.Blazor.Ribbon;
        /// @using Syncfusion.Blazor.SplitButtons;
        /// <SfRibbon TabAnimation="@animation">
        ///     <RibbonTabs>
        ///         <RibbonTab Id="hometab" HeaderText="HOME">
        ///             <RibbonGroups>
        ///                 <RibbonGroup Id="cliboard" HeaderText="Clipboard">
        ///                     <RibbonCollections>
        ///                         <RibbonCollection>
        ///                             <RibbonItems>
        ///                                 <RibbonItem Id="paste_options" Type="RibbonItemType.DropDownButton" DropDownButtonSettings="@ddbTemplate"></RibbonItem>
        ///                             </RibbonItems>
        ///                         </RibbonCollection>
        ///                     </RibbonCollections>
        ///                 </RibbonGroup>
        ///             </RibbonGroups>
        ///         </RibbonTab>
        ///     </RibbonTabs>
        /// </SfRibbon>
        /// @code {
        ///     DropDownButtonSettings ddbTemplate = new DropDownButtonSettings() {
        ///         Content = "Paste",
        ///         IconCss = "e-icons e-paste-2",
        ///         Items = new List<ItemModel>()
        ///         {
        ///             new ItemModel(){Text="Keep Source Format"},
        ///             new ItemModel(){Text="Merge Format"},
        ///             new ItemModel(){Text="Keep Text Only"},
        ///         }
        ///     };
        ///     private TabAnimationSettings animation = new TabAnimationSettings() {
        ///         Previous = new TabAnimationPrevious() {
        ///             Effect = AnimationEffect.SlideLeftIn,
        ///             Duration = 300,
        ///             Easing = "ease"
        ///         },
        ///         Next = new TabAnimationNext() {
        ///             Effect = AnimationEffect.SlideRightIn,
        ///             Duration = 300,
        ///             Easing = "ease"
        ///         }
        ///     };
        /// }
        /// ]]>
        /// </code>
        /// </example>
        [Parameter]
        public TabAnimationSettings TabAnimation { get; set; } = new TabAnimationSettings()
        {
            Previous = new TabAnimationPrevious()
            {
                Effect = AnimationEffect.SlideLeftIn,
                Duration = 300,
                Easing = "ease"
            },
            Next = new TabAnimationNext()
            {
                Effect = AnimationEffect.SlideRightIn,
                Duration = 300,
                Easing = "ease"
            }
        };

        /// <summary>
        /// Gets or sets the child components of the ribbon, including any RibbonTabs elements.
        /// </summary>
        /// <value>
        /// A <see cref="RenderFragment"/> that defines the child content to be rendered within the ribbon.
        /// </value>
        /// <remarks>
        /// Default value is <c>null</c>.
        /// </remarks>
        /// <example>
        /// <code lang="render">
        /// <![CDATA[
        /// @using Syncfusion.Blazor.Ribbon;
        /// @using Syncfusion.Blazor.SplitButtons;
        /// <SfRibbon>
        ///     <RibbonTabs>
        ///         <RibbonTab Id="hometab" HeaderText="HOME">
        ///             <RibbonGroups>
        ///                 <RibbonGroup Id="cliboard" HeaderText="Clipboard">
        ///                     <RibbonCollections>
        ///                         <RibbonCollection>
        ///                             <RibbonItems>
        ///                                 <RibbonItem Id="paste_options" Type="RibbonItemType.DropDownButton" DropDownButtonSettings="@ddbTemplate"></RibbonItem>
        ///                             </RibbonItems>
        ///                         </RibbonCollection>
        ///                     </RibbonCollections>
        ///                 </RibbonGroup>
        ///             </RibbonGroups>
        ///         </RibbonTab>
        ///     </RibbonTabs>
        /// </SfRibbon>
        /// @code {
        ///     DropDownButtonSettings ddbTemplate = new DropDownButtonSettings() {
        ///         Content = "Paste",
        ///         IconCss = "e-icons e-paste-2",
        ///         Items = new List<ItemModel>()
        ///         {
        ///             new ItemModel(){Text="Keep Source Format"},
        ///             new ItemModel(){Text="Merge Format"},
        ///             new ItemModel(){Text="Keep Text Only"},
        ///         }
        ///     };
        /// }
        /// ]]>
        /// </code>
        /// </example>
        [Parameter]
        [EditorBrowsable(EditorBrowsableState.Never)]

        public RenderFragment ChildContent { get; set; }

        /// <summary>
        /// Trigger when the component is created.
        /// </summary>
        [Parameter]
        public EventCallback<EventArgs> Created { get; set; }

        /// <summary>
        /// Trigger when a tab is about to be selected.
        /// </summary>
        [Parameter]
        public EventCallback<TabSelectingEventArgs> TabSelecting { get; set; }

        /// <summary>
        /// Trigger when a ribbon tab is selected.
        /// </summary>
        [Parameter]
        public EventCallback<TabSelectedEventArgs> TabSelected { get; set; }

        /// <summary>
        /// Trigger before expanding Ribbon while switching to the Classic layout.
        /// </summary>
        [Parameter]
        public EventCallback<ExpandEventArgs> RibbonExpanding { get; set; }

        /// <summary>
        /// Trigger before collapsing Ribbon while switching to the Simplified layout.
        /// </summary>
        [Parameter]
        public EventCallback<CollapseEventArgs> RibbonCollapsing { get; set; }

        /// <summary>
        /// Trigger while clicking the Launcher option.
        /// </summary>
        [Parameter]
        public EventCallback<LauncherClickEventArgs> LauncherIconClick { get; set; }

        /// <summary>
        /// Trigger when the overflow dropdown (either group overflow or overall overflow) is opened.
        /// </summary>
        [Parameter]
        public EventCallback<OverflowPopupEventArgs> OverflowPopupOpening { get; set; }

        /// <summary>
        /// Triggers when the overflow dropdown (either group overflow or overall overflow) is closed.
        /// </summary>
        [Parameter]
        public EventCallback<OverflowPopupEventArgs> OverflowPopupClosing { get; set; }
        /// <summary>
        /// Gets or sets the layout type, either `Simplified` or `Classic`.
        /// </summary>
        /// <value>
        /// A <see cref="RibbonLayout"/> that represents the active layout.
        /// </value>
        /// <remarks>
        /// Default value is <c>RibbonLayout.Classic</c>.
        /// </remarks>
        [JsonConverter(typeof(JsonStringEnumConverter))]
        [Parameter]
        public RibbonLayout ActiveLayout { get; set; }

        /// <summary>
        /// Event that is triggered when the active layout is changed.
        /// </summary>
        [Parameter]
        public EventCallback<RibbonLayout> ActiveLayoutChanged { get; set; }

        /// <summary>
        /// Gets or sets whether to persist the Ribbon state and restore it on the subsequent use.
        /// </summary>
        /// <value>
        /// A <see cref="bool"/> value indicating whether persistence is enabled (`true`).
        /// </value>
        /// <remarks>
        /// Default value is <c>false</c>.
        /// </remarks>
        [Parameter]
        [JsonPropertyName("enablePersistence")]
        public bool EnablePersistence { get; set; }

        /// <summary>
        /// Gets or sets the index of the initially selected tab.
        /// </summary>
        /// <value>
        /// An <see cref="int"/> that represents the index of the initially selected ribbon tab.
        /// </value>
        /// <remarks>
        /// Default value is <c>0</c>.
        /// </remarks>
        [Parameter]
        public int SelectedTab { get; set; }

        /// <summary>
        /// Gets or sets an event that is triggered when the SelectedTab property changes.
        /// </summary>
        [Parameter]
        public EventCallback<int> SelectedTabChanged { get; set; }

        /// <summary>
        /// Gets or sets whether to hide the Layout Switcher icon.
        /// </summary>
        /// <value>
        /// A <see cref="bool"/> value indicating whether to show or hide the Layout Switcher icon.
        /// </value>
        /// <remarks>
        /// Default value is <c>false</c>.
        /// </remarks>
        [Parameter]
        public bool HideLayoutSwitcher { get; set; }

        /// <summary>
        /// Gets or sets whether to show the Ribbon in minimized mode.
        /// </summary>
        /// <value>
        /// A <see cref="bool"/> value indicating whether the minimize mode is enabled (`true`).
        /// </value>
        /// <remarks>
        /// Default value is <c>false</c>.
        /// </remarks>
        [Parameter]
        public bool IsMinimized { get; set; }

        /// <summary>
        /// Gets or sets whether to enable keytips.
        /// </summary>
        /// <value>
        /// A <see cref="bool"/> value indicating whether keytips are enabled (`true`).
        /// </value>
        /// <remarks>
        /// Default value is <c>false</c>.
        /// </remarks>
        /// <example>
        /// <code lang="render">
        /// <![CDATA[
        /// @using Syncfusion.Blazor.Ribbon;
        /// @using Syncfusion.Blazor.SplitButtons;
        /// <SfRibbon>
        ///     <RibbonTabs>
        ///         <RibbonTab Id="hometab" HeaderText="HOME">
        ///             <RibbonGroups>
        ///                 <RibbonGroup Id="cliboard" HeaderText="Clipboard">
        ///                     <RibbonCollections>
        ///                         <RibbonCollection>
        ///                             <RibbonItems>
        ///                                 <RibbonItem Id="paste_options" Type="RibbonItemType.DropDownButton" DropDownButtonSettings="@ddbTemplate"></RibbonItem>
        ///                             </RibbonItems>
        ///                         </RibbonCollection>
        ///                     </RibbonCollections>
        ///                 </RibbonGroup>
        ///             </RibbonGroups>
        ///         </RibbonTab>
        ///     </RibbonTabs>
        /// </SfRibbon>
        /// @code {
        ///     DropDownButtonSettings ddbTemplate = new DropDownButtonSettings() {
        ///         Content = "Paste",
        ///         IconCss = "e-icons e-paste-2",
        ///         Items = new List<ItemModel>()
        ///         {
        ///             new ItemModel(){Text="Keep Source Format"},
        ///             new ItemModel(){Text="Merge Format"},
        ///             new ItemModel(){Text="Keep Text Only"},
        ///         }
        ///     };
        /// }
        /// ]]>
        /// </code>
        /// </example>
        [Parameter]
        public bool EnableKeyTips { get; set; }

        /// <summary>
        /// Gets or sets the File menu settings.
        /// </summary>
        /// <value>
        /// A <see cref="RibbonFileMenuSettings"/> that defines whether to show the File menu and its configuration.
        /// </value>
        /// <remarks>
        /// Default value is <c>null</c>.
        /// </remarks>
        internal RibbonFileMenuSettings FileMenuSettings
        {
            // When no settings object has been assigned, each read returns a new default instance.
            // Callers therefore never see null, but changes made to that returned instance are not
            // kept, because the backing field stays null.
            get { return fileMenu ?? new RibbonFileMenuSettings(); }
            set { fileMenu = value; }
        }

        /// <summary>
        /// Gets or sets the Backstage settings.
        /// </summary>
        /// <value>
        /// A <see cref="RibbonBackstageMenuSettings"/> that defines whether to show the Backstage and its configuration.
        /// </value>
        /// <remarks>
        /// Default value is <c>null</c>.
        /// </remarks>
        internal RibbonBackstageMenuSettings BackstageSettings
        {
            // Same null fallback as FileMenuSettings: every read creates a new default backstage
            // settings object until one is assigned, so BackstageSettings.Visible can be read
            // during rendering without a null check.
            get { return backStage ?? new RibbonBackstageMenuSettings(); }
            set { backStage = value; }
        }

        /// <summary>
        /// Gets or sets the help pane template settings.
        /// </summary>
        /// <value>
        /// A <see cref="HelpPaneTemplate"/> where you can define custom content to be displayed in the Ribbon.
        /// </value>
        /// <remarks>
        /// Default value is <c>null</c>.
        /// </remarks>
        internal HelpPaneTemplate HelpPaneTemplateSettings
        {
            // Falls back to a new HelpPaneTemplate, so the render code can test ChildContent
            // directly when it decides whether to draw the help pane.
            get { return helpPaneTemplateSettings ?? new HelpPaneTemplate(); }
            set { helpPaneTemplateSettings = value; }
        }
        /// <summary>
        /// Gets or sets the Ribbon Tabs.
        /// </summary>
        /// <value>
        /// A <see cref="List{RibbonTab}"/> that represents the collection of Ribbon tabs.
        /// </value>
        /// <remarks>
        /// Default value is <c>null</c>.
        /// </remarks>
        [JsonInclude]
        internal List<RibbonTab> Tabs { get; set; } = new List<RibbonTab>();
        /// <summary>
        /// Gets or sets the Contextual Tabs for Ribbon.
        /// </summary>
        /// <value>
        /// A <see cref="List{RibbonContextualTab}"/> that represents the collection of Ribbon contextual tabs.
        /// </value>
        /// <remarks>
        /// Default value is <c>null</c>.
        /// </remarks>
        [JsonInclude]
        internal List<RibbonContextualTab> ContextualTabs { get; set; } = new List<RibbonContextualTab>();
        /// <summary>
        /// Gets or sets the retrieved ribbon tab settings.
        /// </summary>
        /// <value>
        /// A <see cref="RibbonTabs"/> that contains the settings for the retrieved Ribbon tabs.
        /// </value>
        /// <remarks>
        /// Default value is <c>null</c>.
        /// </remarks>
        internal RibbonTabs InternalTabs { get; set; } = new RibbonTabs();
        /// <summary>
        /// True while the skeleton overlay should cover tab content. It is set at initialization,
        /// on a mousedown that changes the tab, and on a layout toggle. It is cleared once the
        /// script's layout pass has had time to run, and the layout switcher renders disabled while
        /// it is true.
        /// </summary>
        internal bool IsLoading { get; set; }
        /// <summary>
        /// Reference to the RibbonContent rendered for a tab. It is captured during rendering, so
        /// it holds the most recently rendered content. UpdateDropdownPopupClosingState searches
        /// its classic group dropdowns by ID.
        /// </summary>
        internal RibbonContent ribbonContent { get; set; }
        /// <summary>
        /// Captured tab strip instance. Hide, show and enable calls go through it by tab index, so
        /// they are skipped while it is still null before the first render.
        /// </summary>
        internal SfTab ribbonTabRef { get; set; }
        internal ElementReference ribbonElement { get; set; }
        /// <summary>
        /// Raised when the browser script reports a document click that should close the backstage.
        /// Disposal sets it to null.
        /// </summary>
        internal event Action OnBackstageCloseFromDocumentClick;
        /// <summary>
        /// Raised with a gallery item's ID when a document click has closed that gallery's popup.
        /// </summary>
        internal event Action<string> OnGalleryPopupCloseFromDocumentClick;
    /// <summary>
    /// Generated per instance in OnInitializedAsync and sent with every script call, so the script
    /// can find the state it keeps for this ribbon.
    /// </summary>
    internal string dataId = string.Empty;
        /// <summary>
        /// Classes appended to the container div. OnParametersSetAsync rebuilds it from the
        /// parameters, and the layout toggle, minimize handling and persistence restore also edit
        /// it directly between parameter passes.
        /// </summary>
        private string ribbonClass = string.Empty;
        private string ribbonStyles = string.Empty;
        /// <summary>
        /// Set when a persisted layout is restored, so the next OnAfterRenderAsync runs
        /// HandleLayoutClick again for the new layout and then clears it.
        /// </summary>
        private bool isLayoutUpdated;
        internal int tabCount;
        internal int groupCount;
        internal int collectionCount;
        internal int itemCount;
        /// <summary>
        /// Cached result of CheckOverflowDisplayModeItem for the selected tab. It lets the overall
        /// overflow button render even before the script has moved any item into overflow.
        /// </summary>
        private bool IsDisplayOverflowItemExist;
        /// <summary>
        /// Makes sure the single overall overflow button keytip is added to DirectKeyTips only once
        /// for the life of the component.
        /// </summary>
        private bool isOverallOverflowKeytipAdded;
        /// <summary>
        /// False during the first render. InitFirstRender sets it after a short delay, which adds
        /// the file menu, backstage, help pane and layout switcher in the following render.
        /// </summary>
        internal bool isContentRendered;
        /// <summary>
        /// Set when the script reports item size changes. It forces the next tab change to show the
        /// skeleton even for a tab already visited, and PreShowSkeletonIfTabChange resets it.
        /// </summary>
        private bool isItemsResized;
        internal bool isGroupOverflow;
        internal string currentOpenPopupID;
        /// <summary>
        /// Indexes of tabs shown since the last layout toggle or item resize. A mousedown on one of
        /// these skips the skeleton, because its content is already measured.
        /// </summary>
        private readonly HashSet<int> VisitedTabs = new HashSet<int>();
        /// <summary>
        /// Widths reported by the script for the simplified layout, keyed by element ID. Only
        /// UpdateDataAttribute writes to it.
        /// </summary>
        internal Dictionary<string, string> simplifiedDataWidths = new Dictionary<string, string>();
        /// <summary>
        /// Overall overflow dropdowns keyed by tab ID. Reference capture during rendering fills it,
        /// and open, close and document-click handling use it to find the right popup.
        /// </summary>
        internal Dictionary<string, SfDropDownButton> overallOverflowDdbRefs = new Dictionary<string, SfDropDownButton>();
        /// <summary>
        /// Group overflow dropdowns keyed by dropdown ID. UpdateDropdownPopupClosingState searches
        /// it first when closing a popup after a document click.
        /// </summary>
        internal Dictionary<string, SfDropDownButton> groupOverflowDdbRefs = new Dictionary<string, SfDropDownButton>();
        /// <summary>
        /// Keytips not tied to one tab (layout switcher, file menu, backstage and its menu items,
        /// overall overflow button), grouped in lists under a kind name and sent to the script with
        /// the props.
        /// </summary>
        internal Dictionary<string, List<KeyTipDataType>> DirectKeyTips { get; set; } = new Dictionary<string, List<KeyTipDataType>>();
        /// <summary>
        /// Keytips per tab index, split by category inside KeyTipGroup. They are built from the
        /// tree on the first render and extended as groups and items move into overflow.
        /// </summary>
        internal Dictionary<int, KeyTipGroup> TabIndexBasedKeyTips { get; set; } = new Dictionary<int, KeyTipGroup>();
        /// <summary>
        /// IDs of gallery items that the script reports as hidden; replaced as a whole on each
        /// report.
        /// </summary>
        internal List<string> hiddenGalleryItems = new List<string>();
        /// <summary>
        /// Case-insensitive options used to read the overflow parameter JSON that the script sends
        /// to ToggleOverflowDropdownsInBulk.
        /// </summary>
        internal JsonSerializerOptions SerializingOptions = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
        /// <summary>
        /// Maps item ID to item instance for GetItem. It is filled in InitFirstRender and by
        /// AddItem; a later item with the same ID replaces the earlier entry.
        /// </summary>
        private Dictionary<string, RibbonItem> itemInstances = new Dictionary<string, RibbonItem>();
        /// <summary>
        /// Passed as the fallback cancel value when the overall overflow dropdown is about to
        /// close, so while it is true the close is always cancelled.
        /// </summary>
        internal bool canOverflowDDBClose;
        /// <summary>
        /// Private copy of ActiveLayout that NotifyPropertyChanges compares against, so
        /// OnParametersSetAsync can tell when a parent has changed the layout.
        /// </summary>
        private RibbonLayout activeLayout;
        private RibbonFileMenuSettings fileMenu;
        private RibbonBackstageMenuSettings backStage;
        private HelpPaneTemplate helpPaneTemplateSettings;
        /// <summary>
        /// Gets or sets the cascaded ribbon group container.
        /// </summary>
        [CascadingParameter][EditorBrowsable(EditorBrowsableState.Never)]
        public Internal.RibbonGroupContainer RibbonGroupContainer { get; set; }
        /// <summary>
        /// Invokes tab created event callback upon tab creation.
        /// </summary>
        private async Task TabCreated()
        {
            // A null tab list means there is nothing to create, so no visibility fix-up or hiding
            // happens.
            if (Tabs == null) { return; }
            // If tabs exist but none of the normal tabs is visible, the first normal tab is made
            // visible so the strip never starts empty. For example, normal tabs A and B both
            // marked not visible makes A visible, and B is hidden below.
            if (Tabs.Where(t => t.Visible && !t.isContextual).ToList().Count == 0 && Tabs.Count > 0)
            {
                RibbonTab firstTab = Tabs.FirstOrDefault(t => !t.isContextual);
                if (firstTab != null)
                {
                    await firstTab.UpdateVisibility(true).ConfigureAwait(true);
                }
            }
            // Hiding goes through the tab strip by index, so without its reference there is
            // nothing more to do.
            if (ribbonTabRef == null) { return; }
            // Hides by index every contextual tab whose contextual group is missing or not
            // visible, and every normal tab marked not visible. The indexes line up with the strip
            // because RenderTabItems renders Tabs in list order.
            for (int i = 0; i < Tabs?.Count; i++)
            {
                RibbonTab rt = Tabs[i];
                if (rt != null && rt.isContextual)
                {
                    if (!(rt.Parent?.ContextualParent?.Visible ?? false))
                    {
                        await ribbonTabRef.HideTabAsync(i, hide: true).ConfigureAwait(true);
                    }
                }
                else if ((rt != null && !rt.Visible))
                {
                    await ribbonTabRef.HideTabAsync(i, hide: true).ConfigureAwait(true);
                }
            }
        }

        /// <summary>
        /// To render skeleton on RibbonContent while switching between tabs.
        /// </summary>
        /// <param name="targetIndex">Actual target index.</param>
        private async Task PreShowSkeletonIfTabChange(int targetIndex)
        {
            // No skeleton for a mousedown on the tab already selected, or while a skeleton is
            // already showing.
            if (targetIndex == SelectedTab || IsLoading)
            {
                return;
            }
            // A tab shown since the last layout change appears at once unless items were resized
            // in between. For example, with SelectedTab 0 and tab 2 already visited and no resize,
            // a mousedown on tab 2 returns without loading.
            if (!isItemsResized && VisitedTabs.Contains(targetIndex))
            {
                return;
            }
            // The resize flag is used up here, so only the first tab change after a resize pays
            // for the skeleton. Later changes go back to the visited-tab rule.
            IsLoading = true;
            isItemsResized = false;
        }
        /// <summary>
        /// To update SelectedTab and Skeleton while tab item hover is second time.
        /// </summary>
        /// <param name="args">tabitem hover event args.</param>
        private async Task TabSelectedHandler(SelectEventArgs args)
        {
            // Marks the new tab as visited before anything else, so a quick second mousedown on it
            // does not start another skeleton.
            VisitedTabs.Add(args.SelectedIndex);
            // Reports the new index through SelectedTabChanged for two-way binding before the
            // public TabSelected event fires.
            await SelectedTabChanged.InvokeAsync(args.SelectedIndex).ConfigureAwait(true);
            // An index outside Tabs gives an empty ID, which reports the tab as non-contextual
            // unless an ID matches, and skips the contextual selection update below.
            string selectedTabId = (Tabs != null && args.SelectedIndex >= 0 && args.SelectedIndex < Tabs.Count) ? Tabs[args.SelectedIndex]?.ID ?? string.Empty : string.Empty;
            if (TabSelected.HasDelegate)
            {
                TabSelectedEventArgs eventArgs = new TabSelectedEventArgs
                {
                    PreviousIndex = args.PreviousIndex,
                    SelectedIndex = args.SelectedIndex,
                    IsContextual = IsContextualTab(selectedTabId)
                };
                await TabSelected.InvokeAsync(eventArgs).ConfigureAwait(true);
            }
            if (!string.IsNullOrEmpty(selectedTabId))
            {
                // Marks the contextual group that owns this tab as selected and clears the
                // selection of the others.
                await UpdateContextualSelectedState(selectedTabId).ConfigureAwait(true);
            }
            // The script receives the newly selected tab and the keytip data before the layout
            // pass. The 10 ms wait lets the new tab content render before RefreshLayoutAsync
            // measures it.
            await UpdateRibbonClientProps(GetRibbonProps()).ConfigureAwait(true);
            await Task.Delay(10).ConfigureAwait(true);
            await RefreshLayoutAsync().ConfigureAwait(true);
            // A longer wait on devices, 400 ms against 200 ms, gives the script's layout pass time
            // to finish before the overlay is removed.
            await Task.Delay(SyncfusionService.IsDeviceMode ? 400 : 200).ConfigureAwait(true);
            // The extra render is only needed when a skeleton was actually showing; otherwise the
            // content is already up to date.
            if (IsLoading)
            {
                IsLoading = false;
                await RefreshComponent().ConfigureAwait(true);
            }
        }
        /// <summary>
        /// To trigger tab selecting event.
        /// </summary>
        /// <param name="args">tab selecting event args.</param>
        private async Task TabSelectingHandler(SelectingEventArgs args)
        {
            // Uses the same bounds check as TabSelectedHandler to find the tab ID, so IsContextual
            // can be worked out for the public event args.
            string tabId = (Tabs != null && args.SelectedIndex >= 0 && args.SelectedIndex < Tabs.Count) ? Tabs[args.SelectedIndex]?.ID ?? string.Empty : string.Empty;
            if (TabSelecting.HasDelegate)
            {
                var eventArgs = new TabSelectingEventArgs
                {
                    Cancel = args.Cancel,
                    IsInteracted = args.IsInteracted,
                    PreviousIndex = args.PreviousIndex,
                    SelectedIndex = args.SelectedIndex,
                    IsContextual = IsContextualTab(tabId)
                };

                await TabSelecting.InvokeAsync(eventArgs).ConfigureAwait(true);
                args.Cancel = eventArgs.Cancel;
                // A cancelled change keeps the current tab, so the skeleton its mousedown put up
                // goes again.
                if (args.Cancel)
                {
                    IsLoading = false;
                }
            }
        }
        /// <summary>
        /// Handles the update for contextual selection.
        /// </summary>
        /// <param name="tabID">Ribbon contextual tab Id.</param>
        /// <returns></returns>
        private async Task UpdateContextualSelectedState(string tabID)
        {
            // Update the selection state of each contextual tab
            if (ContextualTabs != null && ContextualTabs.Count > 0)
            {
                // Each contextual group is marked selected exactly when one of its tabs has the
                // selected ID. Selecting a normal tab therefore deselects every contextual group.
                foreach (var contextualTab in ContextualTabs)
                {
                    if (contextualTab?.Tabs != null)
                    {
                        bool isSelected = contextualTab.Tabs.Any(tab => tab.ID == tabID);
                        await contextualTab.UpdateSelection(isSelected).ConfigureAwait(true);
                    }
                }
            }
        }
        /// <summary>
        /// To minimize Ribbon and hide active tab item.
        /// </summary>
        /// <param name="isMinimize">Actual target index.</param>
        private async Task HandleRibbonMinimize(bool isMinimize)
        {
            // No event when the state does not change, for example a single click on a header
            // while the ribbon is already expanded.
            if (IsMinimized == isMinimize)
            {
                return;
            }
            // RibbonCollapsing is raised before minimizing and RibbonExpanding before restoring. A
            // handler that sets Cancel returns early and leaves both the flag and the class
            // unchanged.
            if (isMinimize)
            {
                CollapseEventArgs collapseArgs = new CollapseEventArgs { Cancel = false };
                if (RibbonCollapsing.HasDelegate)
                {
                    await RibbonCollapsing.InvokeAsync(collapseArgs).ConfigureAwait(true);
                    if (collapseArgs.Cancel)
                    {
                        return;
                    }
                }
            }
            else
            {
                ExpandEventArgs expandArgs = new ExpandEventArgs { Cancel = false };
                if (RibbonExpanding.HasDelegate)
                {
                    await RibbonExpanding.InvokeAsync(expandArgs).ConfigureAwait(true);
                    if (expandArgs.Cancel)
                    {
                        return;
                    }
                }
            }
            // The class drives the minimized styling, and RenderTabItemContent renders no tab
            // content while IsMinimized is true.
            IsMinimized = isMinimize;
            ribbonClass = isMinimize ? SfBaseUtils.AddClass(ribbonClass, "e-ribbon-minimize") : SfBaseUtils.RemoveClass(ribbonClass, "e-ribbon-minimize");
        }

        /// <summary>
        /// Handles refreshing the component when the component changes.
        /// </summary>
        /// <returns></returns>
        internal async Task RefreshComponent()
        {
            // Goes through InvokeAsync because callers include JSInvokable methods and
            // continuations after Task.Delay, which may not be running on the renderer's
            // dispatcher.
            await InvokeAsync(() =>
            {
                StateHasChanged();
            }).ConfigureAwait(true);
        }
        /// <summary>
        /// Update the ActiveLayout.
        ///</summary>
        private async Task UpdateActiveLayout()
        {
            // Switches to the other layout and keeps the private copy equal to the parameter, so
            // the next OnParametersSetAsync does not treat this as an outside change and run
            // HandleLayoutClick again. Two-way binding is then notified.
            activeLayout = ActiveLayout = ActiveLayout == RibbonLayout.Simplified ? RibbonLayout.Classic : RibbonLayout.Simplified;
            await ActiveLayoutChanged.InvokeAsync(ActiveLayout).ConfigureAwait(true);
        }
        /// <summary>
        /// To invoke when layout switched.
        /// </summary>
        private async Task ToggleLayout()
        {
            // Loading goes on first, so the switcher renders disabled and the overlay shows. The
            // visited set is cleared because every tab must be measured again in the new layout.
            IsLoading = true;
            VisitedTabs.Clear();
            // Both classes are added or removed together, so the class list matches what
            // OnParametersSetAsync builds for the simplified layout.
            string simplifiedClass = "e-ribbon-simplified-mode e-ribbon-overflow";
            await UpdateActiveLayout().ConfigureAwait(true);
            // Only this pair of classes changes; any other classes already in ribbonClass are
            // kept.
            ribbonClass = ActiveLayout == RibbonLayout.Simplified ? SfBaseUtils.AddClass(ribbonClass, simplifiedClass) : SfBaseUtils.RemoveClass(ribbonClass, simplifiedClass);
            // Resets overflow and shrink state and lets every item switch its size for the new
            // layout, before the client props are sent.
            await HandleLayoutClick(true).ConfigureAwait(true);
            // The selected tab's explicit overflow items decide whether the overall overflow
            // button renders in the new layout.
            IsDisplayOverflowItemExist = CheckOverflowDisplayModeItem();
            // An out-of-range SelectedTab sends an empty RibbonTab, so the script always receives
            // an object for the tab.
            RibbonTab? tab = Tabs != null && Tabs.Count > 0 && SelectedTab >= 0 && SelectedTab < Tabs.Count ? Tabs[SelectedTab] : null;
            // Sends only the layout and the current tab rather than the full props; keytips and
            // the other settings are unchanged by a layout switch.
            await UpdateRibbonClientProps(new Dictionary<string, object> { {"dataId", dataId ?? string.Empty },
                    {"activeLayout", ActiveLayout.ToString() },
                    {"tab", tab ?? new RibbonTab() } }).ConfigureAwait(true);
            // Stores the new layout under the ribbon ID, so HandlePersistence restores it on the
            // next load.
            if (EnablePersistence)
            {
                await UpdatePersistData().ConfigureAwait(true);
            }
            // The short wait lets the re-render for the new layout happen before the script
            // measures it; loading ends only after the refresh call returns.
            await Task.Delay(10).ConfigureAwait(true);
            await RefreshLayoutAsync().ConfigureAwait(true);
            IsLoading = false;
        }

        /// <summary>
        /// Manages layout changes to optimize content displayed across RibbonTabs.
        /// </summary>
        /// <param name="convertSize">
        /// Determines whether item sizes should be updated for layout changes using `HandleLayoutSwitch`.
        /// </param>
        /// <returns>A task that handles the asynchronous processing of layout adjustment.</returns>
        private async Task HandleLayoutClick(bool convertSize)
        {
            // Callers may run before any tabs exist, so a null list ends the reset at once.
            if (Tabs == null) { return; }
            // Iterate through each RibbonTab
            foreach (RibbonTab? rt in Tabs)
            {
                // Stops partway if the component is disposed between awaited item switches, so no
                // disposed items are touched.
                if (IsDisposed) { return; }
                if (rt == null) { continue; }
                // Reset 'isOverallOverflow' for the current RibbonTab
                rt.isOverallOverflow = false;
                if (rt.Groups == null) { continue; }
                // Iterate through RibbonGroups in the current RibbonTab
                foreach (RibbonGroup rg in rt.Groups)
                {
                    // Reset 'isOverflowItem' and 'IsGroupOverflow' for the current group
                    rg.isOverflowItem = rg.IsGroupOverflow = false;
                    // Shrink data reported by the script is only thrown away when entering the
                    // simplified layout. In the classic layout, groups and collections keep it.
                    if (ActiveLayout == RibbonLayout.Simplified)
                    {
                        rg.shouldCreateShrink = false;
                        rg.shrinkData = null;
                    }
                    // Iterate through RibbonCollections within the current group
                    foreach (RibbonCollection rc in rg.Collections)
                    {
                        if (ActiveLayout == RibbonLayout.Simplified)
                        {
                            rc.shouldCreateShrink = false;
                            rc.shrinkData = null;
                        }
                        // Iterate through RibbonItems within the current collection
                        foreach (RibbonItem ri in rc.Items)
                        {
                            // Reset shrink states for overall overflow and group overflow
                            ri.IsOverallOverflowItem = ri.IsGroupOverflowItem = false;
                            // Shrinkable state on items is reset only for the simplified layout,
                            // matching the group and collection reset above.
                            if (ActiveLayout == RibbonLayout.Simplified)
                            {
                                ri.IsShrinkableItem = false;
                            }
                            // Switch layout for changed ribbon items
                            if (convertSize)
                            {
                                await ri.HandleLayoutSwitch().ConfigureAwait(true);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Updates Ribbon client side properties.
        /// </summary>
        /// <param name="props">Obect to be updated.</param>
        /// <returns>Returns Async operation.</returns>
        private async Task UpdateRibbonClientProps(Dictionary<string, object> props)
        {
            // Skipped after dispose, because the script state for this ribbon may already be gone.
            // The .NET reference is sent along so the script can call the JSInvokable methods
            // back.
            if (!IsDisposed)
            {
                await InvokeMethod("sfBlazor.Ribbon.updateRibbonProps", new object[] { props, DotnetObjectReference }).ConfigureAwait(true);
            }
        }
        /// <summary>
        /// Used to move contextual tab elements into main tab list.
        /// </summary>
        private void MergeContextualTabsIntoMain()
        {
            if (ContextualTabs != null && Tabs != null)
            {
                // Appends each contextual group's tabs after the normal tabs in declaration order,
                // so contextual tab indexes start at the number of normal tabs. For example,
                // normal Home and Insert plus contextual Design puts Design at index 2. Only the
                // first render calls this, since a second call would append them again.
                foreach (var contextualTab in ContextualTabs)
                {
                    if (contextualTab?.Tabs != null)
                    {
                        Tabs.AddRange(contextualTab.Tabs);
                    }
                }
            }
        }
        private bool ShouldRenderOverflowDropdown()
        {
            // With no tabs there is no selected tab and so no overflow dropdown.
            if (Tabs == null)
            {
                return false;
            }
            RibbonTab? tab = Tabs.Count > 0 && SelectedTab >= 0 && SelectedTab < Tabs.Count ? Tabs[SelectedTab] : null;
            if (tab?.Groups == null)
            {
                return false;
            }
            // True when any item of the selected tab has been moved into the overall overflow. A
            // null groups, collections or items list counts as empty.
            return tab.Groups.Any(group => group?.Collections != null && group.Collections.Any(collection => collection?.Items != null && collection.Items.Any(item => item.IsOverallOverflowItem)));
        }
        #region KeyTip
        /// <summary>
        /// Collects all DirectKeyTips and TabIndexBaseKeyTips data.
        /// </summary>
        private void GetAllKeyTipData()
        {
            // Direct keytips target fixed element IDs built from the ribbon ID. For example, ID
            // "rb" gives "rb_tab_collapsebutton", which is the ID the render code gives the layout
            // switcher span.
            if (!string.IsNullOrEmpty(LayoutSwitcherKeyTip))
            {
                AddKeyTipData("collapse", new KeyTipDataType
                { Id = $"{ID}_tab_collapsebutton", KeyTip = LayoutSwitcherKeyTip, Type = "collapse" }
                );
            }
            // The null test never fails, because the settings getters return defaults. Only a
            // non-empty KeyTip adds an entry.
            if (FileMenuSettings != null && !string.IsNullOrEmpty(FileMenuSettings.KeyTip))
            {
                AddKeyTipData("filemenu", new KeyTipDataType
                { Id = $"{ID}_filemenu", KeyTip = FileMenuSettings.KeyTip, Type = "filemenu" }
                );
            }
            if (BackstageSettings != null && !string.IsNullOrEmpty(BackstageSettings.KeyTip))
            {
                AddKeyTipData("backstage", new KeyTipDataType
                { Id = $"{ID}_backstage", KeyTip = BackstageSettings.KeyTip, Type = "backstage" });

                // Backstage menu items are collected only when the backstage itself has a keytip,
                // and each item needs its own non-empty keytip.
                if (BackstageSettings.BackstageMenuItems != null && BackstageSettings.BackstageMenuItems.backStageItems.Count > 0)
                {
                    BackstageSettings.BackstageMenuItems.backStageItems.ForEach(item =>
                    {
                        if (!string.IsNullOrEmpty(item.KeyTip))
                        {
                            AddKeyTipData("backstageMenu", new KeyTipDataType
                            { Id = item.ID, KeyTip = item.KeyTip, Type = "backstageMenu" });
                        }
                    });
                }
            }
            // Runs after MergeContextualTabsIntoMain in OnAfterRenderAsync, so contextual tabs get
            // keytips under their merged indexes. IndexOf gives the position of the tab instance
            // in the list.
            foreach (RibbonTab rt in Tabs)
            {
                CollectKeyTips(rt, Tabs.IndexOf(rt));
            }
        }

        /// <summary>
        /// Collect keytip data to add inside the keytip dictionary.
        /// </summary>
        /// <param name="item">Contains Next ribbon item</param>
        /// <param name="tabIndex">Tab index</param>
        private void CollectKeyTips(object item, int tabIndex)
        {
            // Walks tab, groups, then items, passing the same tab index down so every keytip lands
            // in that tab's KeyTipGroup.
            if (item is RibbonTab tab)
            {
                if (!string.IsNullOrEmpty(tab.KeyTip))
                {
                    // The tip targets the tab's header, e.g. tab "home" gives "home_header".
                    AddKeyTip(tabIndex, new KeyTipDataType
                    { Id = tab.ID + "_header", KeyTip = tab.KeyTip, Type = "tab" }, "tab");
                }

                // A tab's groups are walked even when the tab itself has no keytip, so item
                // keytips are collected regardless.
                foreach (var group in tab.Groups)
                {
                    CollectKeyTips(group, tabIndex);
                }
            }
            else if (item is RibbonGroup group)
            {
                if (!string.IsNullOrEmpty(group.KeyTip))
                {
                    AddKeyTip(tabIndex, new KeyTipDataType
                    { Id = group.ID, KeyTip = group.KeyTip, Type = "group" }, "group");
                }

                // The launcher keytip targets the group ID plus "_launcher", for example group
                // "clip" gives "clip_launcher".
                if (!string.IsNullOrEmpty(group.LauncherIconKeyTip))
                {
                    AddKeyTip(tabIndex, new KeyTipDataType
                    { Id = group.ID + "_launcher", KeyTip = group.LauncherIconKeyTip, Type = "launcher" }, "launcher");
                }

                // Collections add no keytips of their own; only their items are visited.
                foreach (var collection in group.Collections)
                {
                    foreach (var itemItem in collection.Items)
                    {
                        CollectKeyTips(itemItem, tabIndex);
                    }
                }
            }
            else if (item is RibbonItem itemItem)
            {
                if (itemItem.Type == RibbonItemType.GroupButton)
                {
                    // Each button of a group button gets its own keytip, targeting the item ID
                    // plus "_grpbtn" and the button's position. For example, the second button of
                    // item "align" gives "align_grpbtn1".
                    itemItem.GroupButtonSettings.Items?.ForEach(item =>
                    {
                        if (!string.IsNullOrEmpty(item.KeyTip))
                        {
                            string id = $"{itemItem.ID}_grpbtn{itemItem.GroupButtonSettings.Items.IndexOf(item)}";
                            AddKeyTip(tabIndex, new KeyTipDataType
                            { Id = id, KeyTip = item.KeyTip, Type = "item" }, "item");
                        }
                    });
                }

                // A group button item can also carry its own keytip, which is added after the ones
                // for its buttons.
                if (!string.IsNullOrEmpty(itemItem.KeyTip))
                {
                    string id = itemItem.ID;
                    // For a gallery the keytip targets its popup button element rather than the
                    // item element.
                    if (itemItem.Type == RibbonItemType.Gallery)
                    {
                        id += "_popupButton";
                    }
                    AddKeyTip(tabIndex, new KeyTipDataType
                    { Id = id, KeyTip = itemItem.KeyTip, Type = "item" }, "item");
                }
            }
        }


        /// <summary>
        /// Adds a KeytipDataType object to the specified ribbon.
        /// </summary>
        /// <param name="tabIndex">The index of the tab.</param>
        /// <param name="keyTipData">The keytip data needs to add.</param>
        /// <param name="category">The category of the keytip.</param>
        internal void AddKeyTip(int tabIndex, KeyTipDataType keyTipData, string category)
        {

            // Creates the tab's KeyTipGroup on first use, even when the category below matches
            // none of the cases.
            if (!TabIndexBasedKeyTips.TryGetValue(tabIndex, out var keyTipGroup))
            {
                keyTipGroup = new KeyTipGroup();
                TabIndexBasedKeyTips[tabIndex] = keyTipGroup;
            }

            // Category names are fixed strings. An unknown one is ignored, and there is no
            // duplicate check, so repeated calls add repeated entries.
            switch (category)
            {
                case "tab":
                    keyTipGroup.Tab.Add(keyTipData);
                    break;

                case "group":
                    keyTipGroup.Group.Add(keyTipData);
                    break;

                case "item":
                    keyTipGroup.Item.Add(keyTipData);
                    break;

                case "launcher":
                    keyTipGroup.Launcher.Add(keyTipData);
                    break;

                case "grpofbtn":
                    keyTipGroup.Grpofbtn.Add(keyTipData);
                    break;

                case "popupitem":
                    keyTipGroup.Popupitem.Add(keyTipData);
                    break;

                case "grpoverflow":
                    keyTipGroup.Grpoverflow.Add(keyTipData);
                    break;

                case "grpoverflowpopup":
                    keyTipGroup.Grpoverflowpopup.Add(keyTipData);
                    break;
            }
        }

        /// <summary>
        /// Adds a KeytipDataType object to the specified ribbon.
        /// </summary>
        /// <param name="key">The specific key to use in dictionary.</param>
        /// <param name="data">The keytip data needs to add.</param>
        private void AddKeyTipData(string key, KeyTipDataType data)
        {
            // Empty keytips are dropped. Each key's list is created on demand and can hold several
            // entries, for example one per backstage menu item.
            if (!string.IsNullOrEmpty(data.KeyTip))
            {
                if (!DirectKeyTips.TryGetValue(key, out var value))
                {
                    value = new List<KeyTipDataType>();
                    DirectKeyTips[key] = value;
                }

                value.Add(data);
            }
        }
        #endregion

        /// <summary>
        /// Updates ribbon tabs
        /// </summary>
        /// <param name="tabs">Contains ribbon tabs</param>
        internal void UpdateTabs(List<RibbonTab> tabs) => Tabs = tabs;
        /// <summary>
        /// Updates ribbon contextual tabs
        /// </summary>
        /// <param name="tabs">Contains ribbon contextual tabs</param>
        internal void UpdateContextualTabs(List<RibbonContextualTab> tabs) => ContextualTabs = tabs;
        /// <summary>
        /// Stores the given settings so the getter stops returning a new default; assigning null
        /// brings that fallback back.
        /// </summary>
        internal void UpdateFileMenuSettings(RibbonFileMenuSettings fileMenu) => FileMenuSettings = fileMenu;
        internal void UpdateBackstageSettings(RibbonBackstageMenuSettings backStage) => BackstageSettings = backStage;
        internal void UpdateHelpPaneTemplateSettings(HelpPaneTemplate helpPaneTemplate) => HelpPaneTemplateSettings = helpPaneTemplate;
        #region Public Methods
        /// <summary>
        /// Refreshes the layout.
        /// </summary>
        /// <returns></returns>
        public async Task RefreshLayoutAsync()
        {
            // Asks the browser script to measure and lay out the ribbon identified by dataId
            // again. Most structural or layout changes call it, usually after a short wait so the
            // new markup exists.
            await InvokeMethod("sfBlazor.Ribbon.refreshLayout", new object[] { new Dictionary<string, object>
                {
                    {"dataId", dataId ?? string.Empty },
                } }).ConfigureAwait(true);

        }
        /// <summary>
        /// Gets the RibbonItem based on given itemId.
        /// </summary>
        /// <param name="itemId">Pass the unique id as item id to get use RibbonItem</param>
        /// <returns>The retrieved RibbonItem.</returns>
        public RibbonItem GetItem(string itemId)
        {
            // Only items registered in itemInstances are found: every item at first render, plus
            // those added through AddItem. A missing ID yields null, and a null ID makes the
            // dictionary throw ArgumentNullException.
            itemInstances.TryGetValue(itemId, out RibbonItem item);
            return item;
        }
        /// <summary>
        /// Adds a tab to the Ribbon component.
        /// </summary>
        /// <param name="tab">Populate the RibbonTab argument with properties that needs to be added.</param>
        /// <param name="targetID">(Optional) Pass the unique target ribbon tab id where the new ribbon tab to be added. If targetID is given, then the new tab will be placed next to the target tab based on the isAfter parameter</param>
        /// <param name="isAfter">(Optional) The value false by default, New RibbonTab will be added before the target ribbon tab. If the value is true, new RibbonTab will be added after the targetID ribbon tab.</param>
        public void AddTab(RibbonTab tab, string? targetID = null, bool isAfter = false)
        {
            if (tab == null)
            {
                throw new ArgumentNullException("tab", "The tab parameter cannot be null.");
            }
            if (Tabs == null) { return; }
            // Position rule: no target or an unknown target appends. Otherwise the tab goes before
            // the target, or after it when isAfter is true. For example, tabs [A, B, C] with
            // target B and isAfter true gives index 2.
            int targetIndex = targetID == null ? -1 : Tabs.FindIndex(x => x.ID == targetID);
            targetIndex = targetIndex == -1 ? Tabs.Count : isAfter ? targetIndex + 1 : targetIndex;
            // Links the new tab to the tab container and, through BaseParent, to this ribbon, as
            // declared tabs are.
            tab.Parent = InternalTabs;
            // A tab with no groups gets an empty group container linked back to it, so a later
            // AddGroup has a parent to attach to.
            if (tab.Groups.Count == 0)
            {
                tab.InternalGroups = new RibbonGroups();
                tab.InternalGroups.Tab = tab;
            }
            tab.BaseParent = this;
            // Only the list changes here; the new tab appears when the component next renders.
            Tabs.Insert(targetIndex, tab);

            // Apply hide to the newly inserted tab if needed
            if (Tabs.Any(t => t.isHidden))
            {
                // Only needed when some tab is hidden: the tab strip tracks hidden state by index,
                // and the insert shifted the indexes after the insert point. The work is queued on
                // the dispatcher and yields, so it runs after this call returns. From the insert
                // point onward it calls HideTabAsync with a tab's own flag wherever that flag
                // differs from the next tab's.
                int insertedAt = targetIndex;
                _ = InvokeAsync(async () =>
                {
                    await Task.Yield();
                    if (ribbonTabRef != null)
                    {
                        for (int i = insertedAt; i < Tabs.Count; i++)
                        {
                            bool newTabHidden = Tabs[i].isHidden;
                            bool prevTabHidden = i + 1 < Tabs.Count && Tabs[i + 1].isHidden;
                            if (newTabHidden != prevTabHidden)
                            {
                                await ribbonTabRef.HideTabAsync(i, hide: newTabHidden).ConfigureAwait(true);
                            }
                        }
                    }
                });
            }
        }
        /// <summary>
        /// Removes a tab from the Ribbon component.
        /// </summary>
        /// <param name="tabID">Pass the unique tab Id to remove.</param>
        public void RemoveTab(string tabID)
        {
            // Removes every tab with the given ID. No script refresh is started here.
            Tabs.RemoveAll(x => x.ID == tabID);
        }
        /// <summary>
        /// Used to enable a Ribbon Tab.
        /// </summary>
        /// <param name="tabID">Pass the unique tab Id to enable.</param>
        public async Task EnableTabAsync(string tabID)
        {
            await EnableDisableTab(tabID, true).ConfigureAwait(true);
        }
        /// <summary>
        /// Used to disable a Ribbon Tab.
        /// </summary>
        /// <param name="tabID">Pass the unique tab id to disable.</param>
        public async Task DisableTabAsync(string tabID)
        {
            await EnableDisableTab(tabID, false).ConfigureAwait(true);
        }
        private async Task EnableDisableTab(string tabID, bool value)
        {
            // Nothing happens for an unknown ID or before the tab strip exists. isDisabled is set
            // only after the strip call, and it drives the e-disabled class on the tab header.
            int index = Tabs.FindIndex(x => x.ID == tabID);
            if (index >= 0 && index < Tabs.Count && ribbonTabRef != null)
            {
                await ribbonTabRef.EnableTabAsync(index, value).ConfigureAwait(true);
                Tabs[index].isDisabled = !value;
            }
        }

        /// <summary>
        /// Used to show a ribbon tab.
        /// </summary>
        /// <param name="tabID">Pass the unique tab id to show.</param>
        public async Task ShowTabAsync(string tabID)
        {
            await ToggleTabVisibility(tabID, shouldHide: false).ConfigureAwait(true);
        }
        /// <summary>
        /// Used to hide a ribbon tab.
        /// </summary>
        /// <param name="tabID">Pass the unique tab id to hide.</param>
        public async Task HideTabAsync(string tabID)
        {
            await ToggleTabVisibility(tabID, shouldHide: true).ConfigureAwait(true);
        }

        private async Task ToggleTabVisibility(string tabID, bool shouldHide)
        {
            // Unlike most lookups here, an unknown ID throws ArgumentException rather than being
            // ignored.
            var tab = Tabs.FirstOrDefault(x => x.ID == tabID);
            if (tab == null)
                throw new ArgumentException($"Tab with ID '{tabID}' does not exist.", nameof(tabID));

            bool isContextual = tab.isContextual;
            // Hide allowed if it's contextual or there exists another non-contextual tab that stays visible
            bool canHide = isContextual || Tabs.Count(t => (t.ID == tabID && shouldHide || t.Visible) && !t.isContextual) > 1;

            // Showing is always allowed. Hiding a normal tab needs more than one normal tab that
            // is either visible or this tab. For example, with Home and Insert visible, hiding
            // Insert counts 2 and goes ahead; with Home not visible it counts 1 and nothing
            // changes.
            if (!shouldHide || canHide)
            {
                // Update native hide parameters
                tab.isHidden = shouldHide;

                // Find visual index
                int index = Tabs.IndexOf(tab);
                if (index >= 0 && ribbonTabRef != null)
                {
                    // A short wait comes before the index-based hide, which has no effect until
                    // the tab strip reference exists.
                    await Task.Delay(10).ConfigureAwait(true);
                    await ribbonTabRef.HideTabAsync(index, hide: shouldHide).ConfigureAwait(true);
                }

                // Update visibility state of the contextual parent or of the tab itself
                if (IsContextualTab(tabID))
                {
                    // Hiding or showing one tab of a contextual group changes the visibility of
                    // the contextual group that owns it.
                    var ctx = tab.Parent?.ContextualParent;
                    if (ctx != null)
                        await ctx.UpdateVisibility(!shouldHide).ConfigureAwait(true);
                }
                if (IsRibbonTab(tabID))
                {
                    // For a normal tab, its own Visible state follows the change, which TabCreated
                    // and the canHide count read.
                    await tab.UpdateVisibility(!shouldHide).ConfigureAwait(true);
                }
            }
        }
        /// <summary>
        /// Used to add new ribbon group.
        /// </summary>
        /// <param name="group">Pass ribbon group.</param>
        /// <param name="tabID">Pass tab id where the group will be added.</param>
        /// <param name="targetID">(Optional) Pass the unique target ribbon group id in the particular tab where the new ribbon group to be added. If targetID is given, then the new group will be placed next to the target group based on the isAfter parameter.</param>
        /// <param name="isAfter">(Optional) The value false by default, New RibbonGroup will be added before the target ribbon group. If the value is true, new RibbonGroup will be added after the targetID ribbon group.</param>
        public void AddGroup(RibbonGroup group, string tabID, string? targetID = null, bool isAfter = false)
        {
            if (group == null)
            {
                throw new ArgumentNullException("group", "The group parameter cannot be null.");
            }

            // Unlike AddTab, an unknown or empty tab ID throws ArgumentOutOfRangeException. An
            // unknown or empty targetID just appends the group.
            int tabIndex = string.IsNullOrEmpty(tabID) ? -1 : Tabs.FindIndex(x => x.ID == tabID);
            if (tabIndex < 0) throw new ArgumentOutOfRangeException("tabID", $"No ribbon tab found with ID '{tabID}'.");
            var selectedTab = Tabs[tabIndex];
            int targetIndex = string.IsNullOrEmpty(targetID) ? -1 : selectedTab.Groups.FindIndex(x => x.ID == targetID);
            // The group is linked to the tab's group container, which GetGroupHierarchy later
            // needs to find it.
            group.Parent = selectedTab.InternalGroups;
            group.BaseParent = this;
            // A group with no collections gets an empty collection container linked back to it, so
            // AddCollection has somewhere to attach.
            if (group.Collections.Count == 0)
            {
                group.InternalCollections = new RibbonCollections();
                group.InternalCollections.Group = group;
            }
            if (targetIndex >= 0)
            {
                // Inserts before the target, or after it when isAfter is true. For example, groups
                // [G1, G2] with target G1 and isAfter true puts the new group at position 1.
                selectedTab.Groups.Insert(targetIndex + (isAfter ? 1 : 0), group);
            }
            else selectedTab.Groups.Add(group);
        }
        /// <summary>
        /// Used to remove ribbon group.
        /// </summary>
        /// <param name="groupID">Pass ribbon group id to be removed.</param>
        public void RemoveGroup(string groupID)
        {
            // An empty ID removes nothing.
            if (string.IsNullOrEmpty(groupID)) return;

            // Finds the group through its Parent links. A group whose Parent or Parent.Tab is
            // unset is not found, and nothing is removed.
            var (_, groups, parentTab) = GetGroupHierarchy(groupID);
            if (groups?.Groups == null || parentTab == null) return;

            var idx = groups.Groups.FindIndex(x => x.ID == groupID);
            if (idx >= 0 && idx < groups.Groups.Count)
            {
                groups.Groups.RemoveAt(idx);
                // The shortened list is handed back to the tab so it can update what it renders.
                parentTab.UpdateGroups(groups.Groups);
            }
        }
        /// <summary>
        /// Used to enable ribbon group.
        /// </summary>
        /// <param name="groupID">Pass ribbon group id to be enabled.</param>
        public void EnableGroup(string groupID) => EnableDisableGroup(groupID, false);
        /// <summary>
        /// Used to disable ribbon group.
        /// </summary>
        /// <param name="groupID">Pass ribbon group id to be disabled.</param>
        public void DisableGroup(string groupID) => EnableDisableGroup(groupID, true);
        /// <summary>
        /// value is the disabled state: EnableGroup passes false and DisableGroup passes true. The
        /// tab then receives its group list again so the change renders.
        /// </summary>
        private void EnableDisableGroup(string groupID, bool value)
        {
            var (group, groups, parentTab) = GetGroupHierarchy(groupID);
            if (group == null || groups == null || parentTab == null) return;

            group.IsDisabled = value;
            parentTab.UpdateGroups(groups.Groups);
        }
        /// <summary>
        /// Used to add ribbon collections.
        /// </summary>
        /// <param name="collection">Pass the ribbon collection.</param>
        /// <param name="groupID">Pass ribbon group id where the collection needs to be added.</param>
        /// <param name="targetID">(Optional) Pass the unique target ribbon collection id in the particular tab where the new ribbon collection to be added. If targetID is given, then the new collection will be placed next to the target collection based on the isAfter parameter.</param>
        /// <param name="isAfter">(Optional) The value false by default, New RibbonCollection will be added before the target ribbon collection. If the value is true, new RibbonCollection will be added after the targetID ribbon collection.</param>
        public void AddCollection(RibbonCollection collection, string groupID, string? targetID = null, bool isAfter = false)
        {
            if (collection == null)
            {
                throw new ArgumentNullException("collection", "The collection parameter cannot be null.");
            }

            // An unknown group ID is ignored silently rather than throwing.
            var (group, groupsParent, _) = GetGroupHierarchy(groupID);
            if (group == null || groupsParent == null) { return; }
            List<RibbonCollection> collectionsList = group.Collections;
            // Links the collection to the group's collection container and to this ribbon, which
            // GetCollectionHierarchy needs to find it later.
            collection.Parent = group.InternalCollections;
            collection.BaseParent = this;
            // A collection with no items gets an empty items container before it is inserted,
            // linked back to the collection and sharing its item list, as a rendered one does.
            if (collection.Items.Count == 0)
            {
                collection.InternalItems = new RibbonItems();
                collection.InternalItems.Collection = collection;
                collection.InternalItems.Items = collection.Items;
            }

            // Same position rule as AddGroup: an empty or unknown target appends; otherwise insert
            // before the target, or after it when isAfter is true.
            int targetIndex = string.IsNullOrEmpty(targetID) ? -1 : collectionsList.FindIndex(x => x.ID == targetID);
            if (targetIndex >= 0)
            {
                collectionsList.Insert(targetIndex + (isAfter ? 1 : 0), collection);
            }
            else collectionsList.Add(collection);
        }
        /// <summary>
        /// Used to remove ribbon collection.
        /// </summary>
        /// <param name="collectionID">Pass ribbon collection id to be removed.</param>
        public void RemoveCollection(string collectionID)
        {
            // An unknown collection, or one not linked to a parent group, leaves everything
            // unchanged.
            var (_, collections, parentGroup) = GetCollectionHierarchy(collectionID);
            if (collections == null || parentGroup == null) { return; }
            var idx = collections.Collections.FindIndex(x => x.ID == collectionID);
            if (idx != -1)
            {
                collections.Collections.RemoveAt(idx);
                // The parent group receives its shortened collection list so the change renders.
                parentGroup.UpdateCollections(collections.Collections);
            }
        }
        /// <summary>
        /// Used to add ribbon item.
        /// </summary>
        /// <param name="item">Pass the ribbon item.</param>
        /// <param name="collectionId">Pass ribbon collection id where the item needs to be added.</param>
        /// <param name="targetID">(Optional) Pass the unique target ribbon item id in the particular tab where the new ribbon item to be added. If targetID is given, then the new item will be placed next to the target item based on the isAfter parameter.</param>
        /// <param name="isAfter">(Optional) The value false by default, New RibbonItem will be added before the target ribbon item. If the value is true, new RibbonItem will be added after the targetID ribbon item.</param>
        public void AddItem(RibbonItem item, string collectionId, string? targetID = null, bool isAfter = false)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item", "The item parameter cannot be null.");
            }

            // An unknown collection ID is ignored.
            var (collection, collections, parentGroup) = GetCollectionHierarchy(collectionId);
            if (collection == null || collections == null || parentGroup == null) { return; }
            // Links the item to the collection's items container; GetItemHierarchy later needs
            // Parent.Collection to find its collection.
            item.Parent = collection.InternalItems;
            item.BaseParent = this;
            // A null targetID appends the item to the end of the collection.
            if (targetID == null)
            {
                collection.Items.Add(item);
            }
            else
            {
                int targetIndex = collection.Items.FindIndex(x => x.ID == targetID);
                if (targetIndex != -1)
                {
                    if (isAfter)
                    {
                        collection.Items.Insert(targetIndex + 1, item);
                    }
                    else
                    {
                        collection.Items.Insert(targetIndex, item);
                    }
                }
            }
            // The size is checked against the item's type, and the item is registered so GetItem,
            // RemoveItem and the script callbacks can find it by ID.
            item.ValidateItemSize();
            itemInstances[item.ID] = item;
            // The layout refresh is queued on the dispatcher and delayed 10 ms, so the script
            // measures after the new item has rendered. The method itself returns without waiting.
            _ = InvokeAsync(async () =>
            {
                await Task.Delay(10).ConfigureAwait(true);
                await RefreshLayoutAsync().ConfigureAwait(true);
            });
        }
        /// <summary>
        /// Used to remove ribbon item.
        /// </summary>
        /// <param name="itemID">Pass ribbon item id to be removed.</param>
        public void RemoveItem(string itemID)
        {
            // Only items in itemInstances can be removed, and they are found through their Parent
            // links.
            var (_, items, parentCollection) = GetItemHierarchy(itemID);
            if (items == null || parentCollection == null) { return; }
            var idx = items.Items.FindIndex(x => x.ID == itemID);
            if (idx != -1)
            {
                items.Items.RemoveAt(idx);
                parentCollection.UpdateItems(items.Items);
                // The entry is dropped from the registry, so later GetItem calls for this ID
                // return null.
                itemInstances.Remove(itemID);
            }
        }
        /// <summary>
        /// Used to enable Ribbon item.
        /// </summary>
        /// <param name="itemID">Pass the ribbon item id to be enabled.</param>
        public void EnableItem(string itemID) => EnableDisableItem(itemID, false);
        /// <summary>
        /// Used to disable Ribbon item.
        /// </summary>
        /// <param name="itemID">Pass ribbon item id to be disabled.</param>

        public void DisableItem(string itemID) => EnableDisableItem(itemID, true);
        private void EnableDisableItem(string itemID, bool value)
        {
            var (item, items, parentCollection) = GetItemHierarchy(itemID);
            if (item == null || items == null || parentCollection == null) { return; }
            // Both the public and internal disabled flags are set. DisabledChanged is started but
            // not awaited, and then the parent collection receives its items again so the change
            // renders.
            item.Disabled = item.isDisabled = value;
            item.DisabledChanged.InvokeAsync(item.Disabled).GetAwaiter();
            parentCollection.UpdateItems(items.Items);
        }
        /// <summary>
        /// Enables the keyboard interaction navigation.
        /// </summary>
        /// <param name="keyAction">The action to perform.</param>
        public async Task ShowKeyTipsAsync(string? keyAction = null)
        {
            // A null keyAction is sent as an empty string.
            await ShowHideKeyTips(showKeytip: true, keyAction).ConfigureAwait(true);
        }
        /// <summary>
        /// Disables the keyboard interaction navigation.
        /// </summary>
        public async Task HideKeyTipsAsync()
        {
            await ShowHideKeyTips(showKeytip: false, null).ConfigureAwait(true);
        }
        private async Task ShowHideKeyTips(bool showKeytip, string? keyAction)
        {
            // Full props go first, so the script has the current keytip dictionaries and the
            // EnableKeyTips flag before it shows or hides them.
            await UpdateRibbonClientProps(GetRibbonProps()).ConfigureAwait(true);
            await InvokeMethod("sfBlazor.Ribbon.showHideKeyTips", new object[] { new Dictionary<string, object>
                {
                    {"dataId", dataId ?? string.Empty },
                    {"keyAction", keyAction ?? string.Empty },
                    {"showKeytip", showKeytip}
                } }).ConfigureAwait(true);
        }
        #endregion
        #region Internal Method
        /// <summary>
        /// Determines whether the provided tab ID corresponds to a contextual tab.
        /// </summary>
        /// <param name="tabID">The ID of the tab to check.</param>
        /// <returns>True if the tab is a contextual tab, otherwise false.</returns>
        private bool IsContextualTab(string tabID)
        {
            // Checks the contextual groups' own tab lists rather than the isContextual flag, so
            // the answer does not depend on the tabs having been merged into Tabs.
            return ContextualTabs.Any(item => item.Tabs.Any(tab => tab.ID == tabID));
        }
        /// <summary>
        /// Determines whether the provided tab ID is a ribbon tab.
        /// </summary>
        /// <param name="tabID">The ID of the tab to check.</param>
        /// <returns>True if the tab is a ribbon tab, otherwise false.</returns>
        private bool IsRibbonTab(string tabID)
        {
            // True only for a normal tab in Tabs. ToggleTabVisibility uses it to decide whether to
            // update the tab's own visibility.
            return Tabs.Any(tab => !tab.isContextual && tab.ID == tabID);
        }
        /// <summary>
        /// Process dynamically added or changed items to update their heights.
        /// </summary>
        private void UpdateItemsInDictionary()
        {
            // Registers every item of every tab, including contextual tabs once merged.
            // InitFirstRender calls it after the first render, so all declared items exist by
            // then.
            foreach (RibbonTab? rt in Tabs)
            {
                foreach (RibbonGroup? rg in rt.Groups)
                {
                    foreach (RibbonCollection? rc in rg.Collections)
                    {
                        foreach (RibbonItem? ritem in rc.Items)
                        {
                            itemInstances[ritem.ID] = ritem;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Retries a Group based on given groupID.
        /// </summary>
        /// <param name="groupID">Group id to retrieve group</param>
        /// <returns>Returns RibbonGroup and RibbonGroups</returns>
        private (RibbonGroup group, RibbonGroups groups, RibbonTab tab) GetGroupHierarchy(string groupID)
        {
            for (int i = 0; Tabs.Count > i; i++)
            {
                for (int j = 0; Tabs[i].Groups.Count > j; j++)
                {
                    RibbonGroup group = Tabs[i].Groups[j];
                    // Matches only groups linked to a parent container that knows its tab. With no
                    // match it returns three nulls, which callers treat as "do nothing".
                    if (group != null && group.Parent != null && group.Parent.Tab != null && group.ID == groupID)
                    {
                        return (group, group.Parent, group.Parent.Tab);
                    }
                }
            }
            return (null, null, null);
        }
        /// <summary>
        /// Retriy a Collection based on given collectionID.
        /// </summary>
        /// <param name="collectionID">Collection id for retrive the collection.</param>
        /// <returns>Returns RibbonCollection and RibbonGroup and RibbonCollections</returns>
        private (RibbonCollection collection, RibbonCollections collections, RibbonGroup group) GetCollectionHierarchy(string collectionID)
        {
            for (int i = 0; Tabs.Count > i; i++)
            {
                for (int j = 0; Tabs[i].Groups.Count > j; j++)
                {
                    RibbonGroup group = Tabs[i].Groups[j];

                    for(int k =0; group.Collections.Count > k; k++)
                    {
                        RibbonCollection collection = group.Collections[k];
                        // Same rule one level down: the collection must be linked to a container
                        // that knows its group, or it is not found.
                        if (collection != null && collection.Parent != null && collection.Parent.Group != null && collection .ID == collectionID)
                        {
                            return (collection, collection.Parent, collection.Parent.Group);
                        }
                    }
                }
            }
            return (null, null, null);
        }
        /// <summary>
        /// Retrive a item based on itemID.
        /// </summary>
        /// <param name="itemID">Item id for retrive the Item.</param>
        /// <returns>Returns RibbonItem, RibbonItem and RibbonCollection.</returns>
        private (RibbonItem item, RibbonItems items, RibbonCollection collection) GetItemHierarchy(string itemID)
        {
            // Starts from the item registry rather than walking Tabs, so an unregistered item, or
            // one without Parent.Collection, gives three nulls.
            RibbonItem item = GetItem(itemID);
            if (item != null && item.Parent != null && item.Parent.Collection != null)
            {
                return (item, item.Parent, item.Parent.Collection);
            }
            return (null, null, null);
        }
        #endregion

        protected async override Task OnInitializedAsync()
        {
            // dataId is generated first. A ribbon without an ID takes dataId plus "_container",
            // which is also its local storage key when persistence is on.
            dataId = SfBaseUtils.GenerateID("ribbon");
            await base.OnInitializedAsync().ConfigureAwait(true);
            //Mapping Particular Module
            ScriptModules = SfScriptModules.RIBBON;
            ID = string.IsNullOrEmpty(ID) ? dataId + "_container" : ID;
            // Starts in the loading state, so the first render shows skeletons until
            // InitFirstRender finishes.
            IsLoading = true;
        }

        protected async override Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync().ConfigureAwait(true);
#pragma warning disable BL0005
            // Rebuilds the class list from the parameters on every pass. For example, CssClass
            // "custom", no right-to-left, switcher shown, Simplified and not minimized gives
            // "e-rbn custom e-ribbon-collapsible e-ribbon-simplified-mode e-ribbon-overflow".
            string ribbonCssClass = "e-rbn";
            // The width goes into a data attribute on the container rather than an inline style.
            ribbonStyles = "width:" + Width;
            if (!string.IsNullOrWhiteSpace(CssClass))
            {
                ribbonCssClass += " " + CssClass;
            }
            if (SyncfusionService.options.EnableRtl)
            {
                ribbonCssClass += " e-rtl";
            }
            if (!HideLayoutSwitcher)
            {
                ribbonCssClass += " e-ribbon-collapsible";
            }
            if (ActiveLayout == RibbonLayout.Simplified)
            {
                ribbonCssClass += " e-ribbon-simplified-mode e-ribbon-overflow";
            }
            // isGroupOverflow adds the overflow class on its own, so the classic layout can also
            // carry it.
            if (isGroupOverflow)
            {
                ribbonCssClass += " e-ribbon-overflow";
            }
            if (IsMinimized)
            {
                ribbonCssClass += " e-ribbon-minimize";
            }
            // ribbonClass is replaced only when the rebuilt value differs.
            if(ribbonCssClass != ribbonClass)
            {
                ribbonClass = ribbonCssClass;
            }
            // Records an ActiveLayout change against the private copy. When a parent changes the
            // layout, the handler below runs HandleLayoutClick to reset overflow state and switch
            // item sizes.
            activeLayout = NotifyPropertyChanges(nameof(ActiveLayout), ActiveLayout, activeLayout);
#pragma warning restore
            // This triggers the property change handler.
            if (((Dictionary<string, object>)PropertyChanges).Count > 0)
            {
                await OnPropertyChangeHandler().ConfigureAwait(true);
            }
        }
        protected async override Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender).ConfigureAwait(true);
            if (IsDisposed) { return; }
            if (firstRender)
            {
                // Order matters: contextual tabs are merged before the selection is chosen and
                // keytips are collected, so their indexes are final.
                MergeContextualTabsIntoMain();
                if (Tabs == null) { return; }
                // If a contextual group is marked selected, the first of its tabs in the merged
                // list becomes the selected tab.
                int selectIndex = Tabs.FindIndex(tab => tab != null && tab.Parent != null && tab.Parent.ContextualParent != null ? (tab.isContextual && tab.Parent.ContextualParent.IsSelected): false);
                if (selectIndex >= 0)
                {
                    SelectedTab = selectIndex;
                }
                // Keytips are gathered once, from the tree as it stands after the first render;
                // overflow keytips are added later by the script callbacks.
                GetAllKeyTipData();
            }
            // Applies a layout restored from storage once the render for it has happened, then
            // clears the flag so it runs only once.
            if (isLayoutUpdated)
            {
                await HandleLayoutClick(true).ConfigureAwait(true);
                isLayoutUpdated = false;
            }
            // Recomputed after every render, since the selected tab or item display options may
            // have changed.
            IsDisplayOverflowItemExist = CheckOverflowDisplayModeItem();
            if (firstRender)
            {
                // Runs last, after keytips and overflow state exist, because it sends them to the
                // script.
                await InitFirstRender().ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Executed after the first render to render text overflow.
        /// </summary>
        private async Task InitFirstRender()
        {
            if(IsDisposed)
            {
                return;
            }
            // The first render leaves out the file menu, backstage, help pane and switcher. After
            // a 10 ms wait the flag is set and a render adds them.
            if (!isContentRendered)
            {
                await Task.Delay(10).ConfigureAwait(true);
                isContentRendered = true;
                await RefreshComponent().ConfigureAwait(true);
            }
            if (IsDisposed)
            {
                return;
            }
            // The script is initialized with the container element, dataId and the .NET reference
            // only after that extra content exists.
            await InvokeMethod("sfBlazor.Ribbon.initialize", new object[] { new Dictionary<string, object>
                {
                    { "element", ribbonElement },
                    { "dataId", dataId ?? string.Empty },
                    { "dotNetRef", DotnetObjectReference },
                } }).ConfigureAwait(true);
            // Items are registered and layouts reset before persistence and props, so the script
            // receives the final layout and item sizes.
            UpdateItemsInDictionary();
            await HandleLayoutClick(true).ConfigureAwait(true);
            if (EnablePersistence)
            {
                // Restores or saves the stored layout before the props are sent, so the script
                // sees the restored layout.
                await HandlePersistence().ConfigureAwait(true);
            }
            await UpdateRibbonClientProps(GetRibbonProps()).ConfigureAwait(true);
            // The waits give the script time to apply the props and then to finish its layout pass
            // before the skeleton is removed. Device mode waits 400 ms instead of 200.
            await Task.Delay(50).ConfigureAwait(true);
            await RefreshLayoutAsync().ConfigureAwait(true);
            await Task.Delay(SyncfusionService.IsDeviceMode ? 400 : 200).ConfigureAwait(true);
            IsLoading = false;
            // The first shown tab is marked visited, so returning to it later skips the skeleton.
            if (SelectedTab >= 0 && SelectedTab < Tabs.Count)
            {
                VisitedTabs.Add(SelectedTab);
            }
            await RefreshComponent().ConfigureAwait(true);
            // Created fires last, after loading has ended and the component has rendered again.
            if (Created.HasDelegate)
            {
                await Created.InvokeAsync().ConfigureAwait(true);
            }
        }
        /// <summary>
        /// Restore ribbon layout from persisted state or save current layout if none is found.
        /// </summary>
        private async Task HandlePersistence()
        {
            // Retrieve stored ribbon state from local storage
            Dictionary<string, string>? storedState = await GetLocalStorage<Dictionary<string, string>>(ID).ConfigureAwait(true);

            // Nothing stored, or unreadable JSON, means first use, so the current layout is saved.
            if (storedState == null)
            {
                // First time initializing — store current layout state
                await UpdatePersistData().ConfigureAwait(true);
            }
            else
            {
                // Apply stored layout setting if it exists
                if (storedState.TryGetValue("activeLayout", out var layoutString) && !string.IsNullOrEmpty(layoutString))
                {
                    // Restores the stored layout: for example, {"activeLayout":"Simplified"} gives
                    // Simplified. Its classes are added and isLayoutUpdated is set, so the next
                    // render runs HandleLayoutClick again. A string that names no RibbonLayout
                    // makes Enum.Parse throw.
                    ActiveLayout = Enum.Parse<RibbonLayout>(layoutString);
                    isLayoutUpdated = true;
                    if (ActiveLayout == RibbonLayout.Simplified)
                    {
                        ribbonClass += " e-ribbon-simplified-mode e-ribbon-overflow";
                    }
                    // The render that follows is what lets OnAfterRenderAsync apply the restored
                    // layout.
                    await RefreshComponent().ConfigureAwait(true);
                }
            }
        }
        /// <summary>
        /// To check whether the overflow display mode items exist in the ribbon.
        /// </summary>
        internal bool CheckOverflowDisplayModeItem()
        {
            bool overflowExists = false;
            // With no tabs there is no selected tab, so the result is false.
            if(Tabs == null)
            {
                return overflowExists;
            }
            RibbonTab? selectedTab = Tabs.Count > 0 && SelectedTab >= 0 && SelectedTab < Tabs.Count ? Tabs[SelectedTab] : null;

            if (selectedTab != null && selectedTab.Groups != null)
            {
                foreach (RibbonGroup group in selectedTab.Groups)
                {
                    // Groups with their own group overflow are skipped, as
                    // RenderOverflowPopupContent also skips them.
                    if (!group.EnableGroupOverflow)
                    {
                        foreach (RibbonCollection collection in group.Collections)
                        {
                            foreach (RibbonItem item in collection.Items)
                            {
                                // DisplayOptions is a set of flags. Auto is excluded explicitly,
                                // and any other value with the Overflow bit counts; for example
                                // Classic|Overflow gives true. The method returns on the first
                                // match.
                                overflowExists = item.DisplayOptions != DisplayMode.Auto &&
                                    (item.DisplayOptions & DisplayMode.Overflow) == DisplayMode.Overflow;

                                if (overflowExists) { return overflowExists; }
                            }
                        }
                    }
                }
            }
            return overflowExists;
        }
        /// <summary>
        /// Runs as async void, so its awaits can finish after the base disposal has returned.
        /// </summary>
        internal override async void ComponentDispose()
        {
            base.ComponentDispose();
            // Cleanup only happens once rendered. Script teardown is skipped if the component is
            // already disposed, but the .NET references and lists are cleared either way.
            if (IsRendered)
            {
                if(!IsDisposed)
                {
                    // Invoke JS destroy first to resolve the timing issue of unobserving MutationObserver
                    await InvokeMethod("sfBlazor.Ribbon.destroy", new object[] { dataId ?? string.Empty }).ConfigureAwait(true);
                    // The script destroy call comes before the window instance disposal, as the
                    // existing note requires for the observer timing.
                    await WindowInstanceDispose(dataId ?? string.Empty).ConfigureAwait(true);
                }
                ribbonContent = null;
                OnBackstageCloseFromDocumentClick = null;
                OnGalleryPopupCloseFromDocumentClick = null;
                overallOverflowDdbRefs.Clear();
                groupOverflowDdbRefs.Clear();
                Tabs.Clear();
                simplifiedDataWidths?.Clear();
                hiddenGalleryItems?.Clear();
            }
        }
    }
}
