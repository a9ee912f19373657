/*
 * Drives the ribbon component through bUnit. The shared fixture registers the component services,
 * runs script calls in loose mode and declares an interactive server renderer. Small builders turn
 * ids and captions into a render tree of tabs, groups, collections and items. Each test renders
 * that tree through RenderRibbon, which returns only after the ribbon stops loading. Button items
 * append their id to a shared click list, which tests compare with what they clicked. Tests act
 * through clicks, the component's public methods or its layout callback, then wait on the markup
 * or on the events the ribbon raised.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using Syncfusion.Blazor;
using Syncfusion.Blazor.Ribbon;

namespace Components.Tests;

public class RibbonTests : BunitContext
{
    /// <summary>
    /// Upper bound for every WaitForState and WaitForAssertion below; a wait that runs past it
    /// throws and fails the test.
    /// </summary>
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(5);

    /// <summary>
    /// Ids of button items in click order, filled by the Clicked callbacks that Button builds.
    /// xUnit creates a new instance for each test, so every test starts with an empty list.
    /// </summary>
    private readonly List<string> clicks = new();

    /// <summary>
    /// Runs before each test, before anything is rendered, so the services and renderer settings
    /// are in place for the first Render call.
    /// </summary>
    public RibbonTests()
    {
        Services.AddSyncfusionBlazor();
        // In loose mode, script calls that have no setup return default results instead of
        // throwing, so the ribbon's layout calls cannot fail a render.
        JSInterop.Mode = JSRuntimeMode.Loose;
        // Reports the renderer as an interactive server circuit, the mode in which the component
        // handles the clicks these tests send.
        SetRendererInfo(new RendererInfo("Server", isInteractive: true));
    }

    /// <summary>A component of type T with the given parameters and child content.</summary>
    private static RenderFragment Node<T>(RenderFragment? child, params (string Name, object Value)[] parameters) where T : IComponent => builder =>
    {
        // All parameters share sequence number 1 because they come from a runtime list rather than
        // from fixed source positions.
        builder.OpenComponent<T>(0);
        foreach (var (name, value) in parameters)
        {
            builder.AddComponentParameter(1, name, value);
        }
        // A null child adds no ChildContent parameter at all; leaf settings such as
        // RibbonButtonSettings are built this way.
        if (child != null)
        {
            builder.AddComponentParameter(2, "ChildContent", child);
        }
        builder.CloseComponent();
    };

    /// <summary>
    /// Emits the fragments in argument order, so the order of tabs, groups or items passed here is
    /// the order the ribbon receives, and the ordering assertions depend on it. For example,
    /// Many(a, b) renders a, then b.
    /// </summary>
    private static RenderFragment Many(params RenderFragment[] parts) => builder =>
    {
        foreach (RenderFragment part in parts)
        {
            builder.AddContent(0, part);
        }
    };

    /// <summary>
    /// For example, Button("copy", "Copy") yields an item with ID copy whose click appends "copy"
    /// to clicks. Passing this as the receiver ties the callback to this instance's list.
    /// </summary>
    private RenderFragment Button(string id, string text) =>
        Node<RibbonItem>(
            Node<RibbonButtonSettings>(null, ("Content", text), ("Clicked", EventCallback.Factory.Create<MouseEventArgs>(this, () => clicks.Add(id)))),
            ("ID", id), ("Type", RibbonItemType.Button));

    /// <summary>
    /// Every group gets exactly one collection, whose ID is the group id plus _col. For example,
    /// clipboard gives clipboard_col, the id used in selectors such as #clipboard_col
    /// .e-ribbon-item.
    /// </summary>
    private static RenderFragment Group(string id, string header, params RenderFragment[] items) =>
        Node<RibbonGroup>(Node<RibbonCollections>(Node<RibbonCollection>(Node<RibbonItems>(Many(items)), ("ID", id + "_col"))), ("ID", id), ("HeaderText", header));

    /// <summary>
    /// The tab id reappears in rendered ids such as e-item-insert and insert_header, which the
    /// tests click.
    /// </summary>
    private static RenderFragment Tab(string id, string header, params RenderFragment[] groups) =>
        Node<RibbonTab>(Node<RibbonGroups>(Many(groups)), ("ID", id), ("HeaderText", header));

    /// <summary>
    /// By default this renders ribbon rb with Home (Clipboard: Paste, Copy) and Insert (Tables:
    /// Table); tabs replaces that tree. The caller's parameters run after ID and child content, so
    /// an extra AddChildContent adds to the tab tree rather than replacing it, as the file menu
    /// test relies on.
    /// </summary>
    private IRenderedComponent<SfRibbon> RenderRibbon(Action<ComponentParameterCollectionBuilder<SfRibbon>>? parameters = null, RenderFragment? tabs = null)
    {
        RenderFragment tree = Node<RibbonTabs>(tabs ?? Many(
            Tab("home", "Home", Group("clipboard", "Clipboard", Button("paste", "Paste"), Button("copy", "Copy"))),
            Tab("insert", "Insert", Group("tables", "Tables", Button("table", "Table")))));
        var ribbon = Render<SfRibbon>(p =>
        {
            p.Add(r => r.ID, "rb").AddChildContent(tree);
            parameters?.Invoke(p);
        });
        // Loading ends after the first layout pass.
        ribbon.WaitForState(() => !ribbon.Instance.IsLoading, Wait);
        return ribbon;
    }

    [Fact]
    public void The_tree_renders_tabs_groups_and_items_and_a_button_item_raises_its_click()
    {
        var ribbon = RenderRibbon();

        // Tab headers render as toolbar items, in tree order.
        Assert.Equal(new[] { "Home", "Insert" }, ribbon.FindAll(".e-toolbar-item").Select(h => h.TextContent.Trim()));
        Assert.Equal("Clipboard", ribbon.Find("#clipboard_header").TextContent.Trim());
        // Both clipboard buttons sit in the single collection that Group created.
        Assert.Equal(2, ribbon.FindAll("#clipboard_col .e-ribbon-item").Count);
        // Two items stacked in a Column group cannot be large.
        Assert.Contains("e-ribbon-medium-item", ribbon.Find("#paste_container").ClassName);
        // The unselected Insert tab renders none of its groups.
        Assert.Empty(ribbon.FindAll("#tables"));

        ribbon.Find("button#copy").Click();

        // Only the clicked button reports; Paste stays out of the list.
        Assert.Equal(new[] { "copy" }, clicks);
    }

    [Fact]
    public void Selecting_a_tab_raises_the_tab_events_and_shows_its_groups()
    {
        var events = new List<string>();
        var ribbon = RenderRibbon(p => p
            .Add(r => r.TabSelecting, args => events.Add($"selecting {args.PreviousIndex}->{args.SelectedIndex}"))
            .Add(r => r.TabSelected, args => events.Add($"selected {args.PreviousIndex}->{args.SelectedIndex}")));

        // The click runs on the renderer's dispatcher, and the test blocks until it completes
        // before waiting on the markup.
        ribbon.InvokeAsync(() => ribbon.Find("#e-item-insert").Click()).GetAwaiter().GetResult();

        ribbon.WaitForAssertion(() => Assert.NotNull(ribbon.Find("#tables")), Wait);
        // TabSelecting comes before TabSelected, and both carry previous index 0 and new index 1.
        Assert.Equal(new[] { "selecting 0->1", "selected 0->1" }, events);
        Assert.Equal(1, ribbon.Instance.SelectedTab);
        // Home's groups leave the markup once Insert is shown.
        Assert.Empty(ribbon.FindAll("#clipboard"));
        Assert.Equal("Table", ribbon.Find("button#table").TextContent.Trim());
    }

    [Fact]
    public void The_layout_switcher_toggles_between_classic_and_simplified()
    {
        var layouts = new List<RibbonLayout>();
        // ActiveLayoutChanged records each switch, so the list shows both the direction and the
        // count of switches.
        var ribbon = RenderRibbon(p => p.Add(r => r.ActiveLayoutChanged, layout => layouts.Add(layout)));
        Assert.NotEmpty(ribbon.FindAll("#clipboard_header"));

        // The same collapse button switches the layout in both directions.
        ribbon.Find("#rb_tab_collapsebutton").Click();

        ribbon.WaitForAssertion(() => Assert.Contains("e-ribbon-simplified-mode", ribbon.Find("#rb").ClassName), Wait);
        Assert.Equal(new[] { RibbonLayout.Simplified }, layouts);
        // The simplified layout drops the group headers and shows every item at most medium.
        Assert.Empty(ribbon.FindAll("#clipboard_header"));
        Assert.Contains("e-ribbon-simplified-group", ribbon.Find("#clipboard_container").ClassName);

        // Waits for the ribbon to leave its loading state after the first switch before switching
        // back, as RenderRibbon does after the first render.
        ribbon.WaitForState(() => !ribbon.Instance.IsLoading, Wait);
        ribbon.Find("#rb_tab_collapsebutton").Click();

        ribbon.WaitForAssertion(() => Assert.DoesNotContain("e-ribbon-simplified-mode", ribbon.Find("#rb").ClassName), Wait);
        Assert.Equal(new[] { RibbonLayout.Simplified, RibbonLayout.Classic }, layouts);
        Assert.NotEmpty(ribbon.FindAll("#clipboard_header"));
    }

    [Fact]
    public void Items_are_added_disabled_enabled_and_removed_through_the_public_calls()
    {
        var ribbon = RenderRibbon();
        var ribbonInstance = ribbon.Instance;
        // Built in code, so the same object can be compared with what GetItem returns.
        var cutItem = new RibbonItem { ID = "cut", Type = RibbonItemType.Button, ButtonSettings = new RibbonButtonSettings { Content = "Cut" } };

        // With isAfter true, cut goes directly after paste, which places it between paste and
        // copy.
        ribbon.InvokeAsync(() => ribbonInstance.AddItem(cutItem, "clipboard_col", "paste", isAfter: true));
        // Re-renders so the markup reflects the change before it is queried.
        ribbon.Render();

        // Expected order after insertion: paste, cut, copy.
        Assert.Equal(new[] { "paste_container", "cut_container", "copy_container" }, ribbon.FindAll("#clipboard_col .e-ribbon-item").Select(e => e.Id));
        Assert.Same(cutItem, ribbonInstance.GetItem("cut"));

        ribbon.InvokeAsync(() => ribbonInstance.DisableItem("paste"));
        ribbon.Render();
        // Disabling reaches both the button element and its container.
        Assert.True(ribbon.Find("button#paste").HasAttribute("disabled"));
        Assert.Contains("e-disabled", ribbon.Find("#paste_container").ClassName);

        ribbon.InvokeAsync(() => ribbonInstance.EnableItem("paste"));
        ribbon.Render();
        Assert.False(ribbon.Find("button#paste").HasAttribute("disabled"));

        ribbon.InvokeAsync(() => ribbonInstance.RemoveItem("cut"));
        ribbon.Render();
        Assert.Empty(ribbon.FindAll("#cut_container"));
        Assert.Null(ribbonInstance.GetItem("cut"));
        // An unknown collection is ignored.
        ribbon.InvokeAsync(() => ribbonInstance.AddItem(new RibbonItem { ID = "lost" }, "nowhere"));
        // The ignored add leaves no item registered under that id.
        Assert.Null(ribbonInstance.GetItem("lost"));

        // An item added to a collection that was added empty is disabled and removed the same way.
        ribbon.InvokeAsync(() => ribbonInstance.AddCollection(new RibbonCollection { ID = "more_col" }, "clipboard"));
        // Reuses the id cut, which the earlier removal freed.
        ribbon.InvokeAsync(() => ribbonInstance.AddItem(new RibbonItem { ID = "cut", Type = RibbonItemType.Button, ButtonSettings = new RibbonButtonSettings { Content = "Cut" } }, "more_col"));
        ribbon.Render();
        // The new item renders inside the added collection.
        Assert.NotNull(ribbon.Find("#more_col #cut_container"));

        ribbon.InvokeAsync(() => ribbonInstance.DisableItem("cut"));
        ribbon.Render();
        Assert.True(ribbon.Find("button#cut").HasAttribute("disabled"));

        ribbon.InvokeAsync(() => ribbonInstance.RemoveItem("cut"));
        ribbon.Render();
        Assert.Empty(ribbon.FindAll("#cut_container"));
        Assert.Null(ribbonInstance.GetItem("cut"));
    }

    [Fact]
    public async Task A_FileMenuOpening_handler_that_sets_Cancel_after_an_await_keeps_the_file_menu_or_its_sub_menu_closed()
    {
        // While true, every file menu opening is cancelled; once false, only openings that carry a
        // ParentItem, that is sub-menus, are cancelled.
        bool cancelAll = true;
        var items = new List<Syncfusion.Blazor.Navigations.MenuItem> { new() { Text = "Open", Items = new() { new() { Text = "Recent" } } } };
        var ribbon = RenderRibbon(p => p.AddChildContent(Node<RibbonFileMenuSettings>(null, ("Visible", true), ("MenuItems", items),
            ("FileMenuOpening", EventCallback.Factory.Create<FileMenuOpenEventArgs>(this, async args =>
            {
                bool cancel = cancelAll || args.ParentItem != null;
                // The yield moves the Cancel assignment past an await, so the ribbon must await
                // the handler before it reads Cancel.
                await Task.Yield();
                args.Cancel = cancel;
            })))));

        await ribbon.Find("#rb_filemenu").ClickAsync(new MouseEventArgs());
        // The cancelled top-level opening leaves no menu in the markup.
        Assert.Empty(ribbon.FindAll(".e-ribbon-menu"));

        cancelAll = false;
        await ribbon.Find("#rb_filemenu").ClickAsync(new MouseEventArgs());
        // Clicks the first entry, Open, whose sub-menu opening carries it as ParentItem and is
        // therefore cancelled.
        await ribbon.Find(".e-ribbon-menu li > div").ClickAsync(new MouseEventArgs());

        // The Recent sub-menu never appears.
        Assert.DoesNotContain("Recent", ribbon.Find(".e-ribbon-menu").TextContent);
    }

    [Fact]
    public void The_layout_callback_collapses_a_group_into_a_drop_down_and_expands_it_again()
    {
        var ribbon = RenderRibbon();
        // One JSON entry of the kind the layout pass reports: group clipboard, no item, value
        // true, and isItem false for a whole group.
        const string collapse = """[{"groupId":"clipboard","itemId":"","value":true,"isItem":false}]""";

        // Calls the callback directly, standing in for the script's layout pass.
        ribbon.InvokeAsync(() => ribbon.Instance.ToggleOverflowDropdownsInBulk(collapse)).GetAwaiter().GetResult();

        // The collapsed group's collection leaves the markup.
        ribbon.WaitForAssertion(() => Assert.Empty(ribbon.FindAll("#clipboard_col")), Wait);
        ribbon.InvokeAsync(() => ribbon.Find("#clipboard_overflow_dropdown").Click()).GetAwaiter().GetResult();
        // Items stay clickable from the drop-down, and their clicks land in the same click list.
        ribbon.InvokeAsync(() => ribbon.Find("button#copy").Click()).GetAwaiter().GetResult();
        Assert.Equal(new[] { "copy" }, clicks);

        // Only the value field contains true, so Replace produces the same entry with value false,
        // which expands the group.
        ribbon.InvokeAsync(() => ribbon.Instance.ToggleOverflowDropdownsInBulk(collapse.Replace("true", "false"))).GetAwaiter().GetResult();

        ribbon.WaitForAssertion(() => Assert.Empty(ribbon.FindAll("#clipboard_overflow_dropdown")), Wait);
        // Both items are back in the collection.
        Assert.Equal(2, ribbon.FindAll("#clipboard_col .e-ribbon-item").Count);
    }

    [Fact]
    public void The_layout_callback_lists_the_moved_items_in_the_overflow_popup_in_the_ribbon_order()
    {
        // Simplified layout with a custom tree: one tab with two groups, Clipboard (Paste, Copy)
        // and Counter (Add).
        var ribbon = RenderRibbon(p => p.Add(r => r.ActiveLayout, RibbonLayout.Simplified), Tab("home", "Home",
            Group("clipboard", "Clipboard", Button("paste", "Paste"), Button("copy", "Copy")), Group("counter", "Counter", Button("add", "Add"))));
        // Moved from the end, as the layout pass moves them.
        const string move = """[{"groupId":"counter","itemId":"add","value":true,"isItem":true},{"groupId":"clipboard","itemId":"copy","value":true,"isItem":true}]""";

        ribbon.InvokeAsync(() => ribbon.Instance.ToggleOverflowDropdownsInBulk(move)).GetAwaiter().GetResult();
        // The overflow button's id is built from the ribbon id rb.
        ribbon.WaitForAssertion(() => Assert.NotNull(ribbon.Find("#rb_tab_sim_ovrl_overflow")), Wait);
        ribbon.InvokeAsync(() => ribbon.Find("#rb_tab_sim_ovrl_overflow").Click()).GetAwaiter().GetResult();

        // Add was moved first, yet the popup follows ribbon order: Clipboard header, copy, Counter
        // header, add.
        ribbon.WaitForAssertion(() => Assert.Equal(new[] { "Clipboard", "copy_container", "Counter", "add_container" },
            ribbon.FindAll("#home_overflow .e-ribbon-overflow-header, #home_overflow .e-ribbon-item").Select(e => e.ClassName == "e-ribbon-overflow-header" ? e.TextContent : e.Id)), Wait);
    }

    [Fact]
    public void A_tab_selection_cancelled_in_TabSelecting_keeps_the_current_tab()
    {
        var events = new List<string>();
        var ribbon = RenderRibbon(p => p
            .Add(r => r.TabSelecting, args => { events.Add("selecting"); args.Cancel = true; })
            .Add(r => r.TabSelected, args => events.Add("selected")));

        // Presses on the header before clicking it, as a pointer would.
        ribbon.InvokeAsync(() => ribbon.Find("#insert_header").MouseDown()).GetAwaiter().GetResult();
        ribbon.InvokeAsync(() => ribbon.Find("#e-item-insert").Click()).GetAwaiter().GetResult();

        // Cancelling suppresses TabSelected.
        Assert.Equal(new[] { "selecting" }, events);
        // The cancelled selection leaves no overlay behind.
        Assert.Empty(ribbon.FindAll(".e-ribbon-overlay"));
        Assert.Equal(0, ribbon.Instance.SelectedTab);
        Assert.NotEmpty(ribbon.FindAll("#clipboard"));
        // Insert's groups are never rendered.
        Assert.Empty(ribbon.FindAll("#tables"));
    }

    [Fact]
    public void A_click_outside_the_gallery_popup_raises_PopupClosing_and_its_button_then_opens_it_again()
    {
        var events = new List<string>();
        // Gallery item with one group of two entries, whose callbacks log popup opening and
        // closing.
        var gallery = Node<RibbonItem>(
            Node<RibbonGallerySettings>(null,
                ("Groups", new List<GalleryGroup> { new() { Items = new() { new() { Content = "Normal" }, new() { Content = "Title" } } } }),
                ("PopupOpening", EventCallback.Factory.Create<GalleryPopupOpenEventArgs>(this, () => events.Add("opening"))),
                ("PopupClosing", EventCallback.Factory.Create<GalleryPopupCloseEventArgs>(this, () => events.Add("closing")))),
            ("ID", "gallery"), ("Type", RibbonItemType.Gallery));
        var ribbon = RenderRibbon(tabs: Tab("home", "Home", Group("styles", "Styles", gallery)));
        // Opens the popup, which logs the first "opening".
        ribbon.InvokeAsync(() => ribbon.Find("#gallery_popupButton").Click()).GetAwaiter().GetResult();

        // Calls the handler for a document click outside the popup, as the script would; the test
        // expects it to return false.
        bool cancel = ribbon.InvokeAsync(() => ribbon.Instance.GalleryPopupDocumentClickHandler(new MouseEventArgs(), "gallery")).GetAwaiter().GetResult();

        Assert.False(cancel);
        // The popup button loses its active class once the popup closes.
        ribbon.WaitForAssertion(() => Assert.DoesNotContain("e-gallery-button-active", ribbon.Find("#gallery_popupButton").ClassName), Wait);
        ribbon.InvokeAsync(() => ribbon.Find("#gallery_popupButton").Click()).GetAwaiter().GetResult();
        // The second click reopens the popup and logs "opening" again.
        Assert.Equal(new[] { "opening", "closing", "opening" }, events);
    }

    [Fact]
    public void The_gallery_bar_shows_ItemCount_items_counted_over_its_groups()
    {
        var groups = new List<GalleryGroup>
        {
            new() { Items = new() { new() { Content = "Normal" }, new() { Content = "Title" } } },
            new() { Items = new() { new() { Content = "Heading 1" }, new() { Content = "Heading 2" }, new() { Content = "Quote" } } },
        };
        // ItemCount 3 caps the bar. The count runs across groups, so the bar shows both entries of
        // the first group and the first entry of the second.
        var gallery = Node<RibbonItem>(Node<RibbonGallerySettings>(null, ("Groups", groups), ("ItemCount", 3)), ("ID", "gallery"), ("Type", RibbonItemType.Gallery));

        var ribbon = RenderRibbon(tabs: Tab("home", "Home", Group("styles", "Styles", gallery)));

        // Popup copies of the items have ids starting with popup_ and are excluded, so only the
        // bar items are counted.
        Assert.Equal(new[] { "Normal", "Title", "Heading 1" },
            ribbon.FindAll("li.e-ribbon-gallery-item:not([id^='popup_'])").Select(li => li.TextContent.Trim()));
    }

    [Fact]
    public async Task Hiding_the_selected_contextual_tab_selects_another_tab_and_shows_its_groups()
    {
        // Builds the two normal tabs plus a contextual Format tab whose visibility is the
        // argument, so re-rendering with false hides only Format.
        RenderFragment Tree(bool formatVisible) => Many(
            Node<RibbonTabs>(Many(
                Tab("home", "Home", Group("clipboard", "Clipboard", Button("paste", "Paste"))),
                Tab("insert", "Insert", Group("tables", "Tables", Button("table", "Table"))))),
            Node<RibbonContextualTabs>(Node<RibbonContextualTab>(
                Node<RibbonTabs>(Tab("format", "Format", Group("arrange", "Arrange", Button("forward", "Forward")))), ("Visible", formatVisible))));
        // Rendered directly rather than through RenderRibbon, because the tree also needs
        // RibbonContextualTabs next to RibbonTabs.
        var ribbon = Render<SfRibbon>(p => p.Add(r => r.ID, "rb").AddChildContent(Tree(true)));
        ribbon.WaitForState(() => !ribbon.Instance.IsLoading, Wait);
        await ribbon.InvokeAsync(() => ribbon.Find("#e-item-format").Click());
        // The Arrange group shows once Format is selected.
        ribbon.WaitForAssertion(() => Assert.NotNull(ribbon.Find("#arrange")), Wait);

        // Re-renders with Format hidden while it is the selected tab.
        ribbon.Render(p => p.AddChildContent(Tree(false)));

        // Selection moves to Insert, at index 1.
        ribbon.WaitForAssertion(() => Assert.Equal("Insert", ribbon.Find(".e-toolbar-item.e-active").TextContent.Trim()), Wait);
        Assert.Equal(1, ribbon.Instance.SelectedTab);
        ribbon.WaitForAssertion(() => Assert.NotNull(ribbon.Find("#tables")), Wait);
        Assert.Empty(ribbon.FindAll("#arrange"));
    }
}
