/*
 * Checks the Sankey chart in two ways: through the static helper that assigns nodes to levels and
 * weights them, and through rendered charts. Every test starts from the same four nodes and four
 * links: Coal and Gas feed Power, Power feeds Homes, and Gas also feeds Homes directly. Pointer,
 * keyboard and export behaviour is driven by calling the chart's event entry points with
 * hand-built arguments. MoveOver and Number turn rendered SVG attributes into those arguments.
 * Loose script mode lets drawing proceed without answers from the browser, and one test sets up a
 * focus call that is answered late.
 */
using System.Globalization;
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using Syncfusion.Blazor;
using Syncfusion.Blazor.Sankey;
using Syncfusion.Blazor.Sankey.Internal;

namespace Components.Tests;

public class SankeyTests : BunitContext
{
    /// <summary>
    /// Returns a fresh list on each call, so a test can change its copy without affecting the
    /// others.
    /// </summary>
    private static List<SankeyDataNode> Nodes() => new()
    {
        new SankeyDataNode { Id = "Coal" },
        new SankeyDataNode { Id = "Gas" },
        new SankeyDataNode { Id = "Power" },
        new SankeyDataNode { Id = "Homes" },
    };

    /// <summary>
    /// Flows: Power receives 30 + 10 = 40 and sends 40, Gas sends 10 + 5 = 15, and Homes receives
    /// 40 + 5 = 45.
    /// </summary>
    private static List<SankeyDataLink> Links() => new()
    {
        new SankeyDataLink { SourceId = "Coal", TargetId = "Power", Value = 30 },
        new SankeyDataLink { SourceId = "Gas", TargetId = "Power", Value = 10 },
        new SankeyDataLink { SourceId = "Power", TargetId = "Homes", Value = 40 },
        new SankeyDataLink { SourceId = "Gas", TargetId = "Homes", Value = 5 },
    };

    public SankeyTests()
    {
        Services.AddSyncfusionBlazor();
        JSInterop.Mode = JSRuntimeMode.Loose;
        SetRendererInfo(new Microsoft.AspNetCore.Components.RendererInfo("Server", isInteractive: true));
    }

    [Fact]
    public void Nodes_are_levelled_by_their_longest_path_and_weighted_by_their_flow()
    {
        // Calls the helper without rendering anything.
        var levels = SankeyNodeHelper.CalculateNodeLevels(new SankeyDataModel { Nodes = Nodes(), Links = Links() });

        Assert.Equal(new[] { "Coal", "Gas" }, levels[0].Nodes.Select(n => n.Id));
        Assert.Equal(new[] { "Power" }, levels[1].Nodes.Select(n => n.Id));
        // Homes is reached from Gas directly and through Power: the longer path decides.
        Assert.Equal(new[] { "Homes" }, levels[2].Nodes.Select(n => n.Id));
        // Homes weighs 40 + 5 = 45, the sum of its incoming values.
        Assert.Equal(45, levels[2].Nodes[0].Weight);
        // Gas has no inflow, and its weight of 15 equals its outflow, 10 + 5.
        Assert.Equal(15, levels[0].Nodes.Single(n => n.Id == "Gas").Weight);
    }

    [Fact]
    public void A_link_to_an_unknown_node_is_refused()
    {
        var links = Links();
        links.Add(new SankeyDataLink { SourceId = "Coal", TargetId = "Nowhere", Value = 1 });

        // A TargetId with no matching node raises KeyNotFoundException rather than being skipped.
        Assert.Throws<KeyNotFoundException>(() => SankeyNodeHelper.CalculateNodeLevels(new SankeyDataModel { Nodes = Nodes(), Links = links }));
    }

    [Fact]
    public void Repeated_links_are_drawn_as_one_band_and_nodes_in_a_closed_loop_are_placed_at_the_first_level()
    {
        var links = Links();
        // A second Coal to Power link, of value 5.
        links.Add(new SankeyDataLink { SourceId = "Coal", TargetId = "Power", Value = 5 });
        var chart = Render<SfSankey>(p => p.Add(s => s.ID, "flow").Add(s => s.Width, "600px").Add(s => s.Height, "400px").Add(s => s.Nodes, Nodes()).Add(s => s.Links, links));

        // Only one band is drawn, and its label shows the summed value 30 + 5 = 35.
        chart.WaitForAssertion(() => Assert.Single(chart.FindAll("path[aria-label^='Link: Coal 35 to Power']")));

        var loop = SankeyNodeHelper.CalculateNodeLevels(new SankeyDataModel
        {
            Nodes = new() { new SankeyDataNode { Id = "A" }, new SankeyDataNode { Id = "B" } },
            Links = new() { new SankeyDataLink { SourceId = "A", TargetId = "B", Value = 1 }, new SankeyDataLink { SourceId = "B", TargetId = "A", Value = 1 } },
        });
        // A and B feed each other, and both are placed at level 0.
        Assert.Equal(new[] { "A", "B" }, loop[0].Nodes.Select(n => n.Id));
    }

    [Fact]
    public void The_chart_draws_nodes_and_link_bands_as_thick_as_their_values_and_a_legend_of_the_nodes()
    {
        var chart = Render<SfSankey>(p => p
            .Add(s => s.ID, "flow")
            .Add(s => s.Width, "600px")
            .Add(s => s.Height, "400px")
            .Add(s => s.Nodes, Nodes())
            .Add(s => s.Links, Links()));

        chart.WaitForAssertion(() => Assert.Equal(4, chart.FindAll("rect[aria-label^='Node:']").Count));
        double NodeHeight(string id) => Number(chart.Find($"rect[aria-label='Node: {id}']").GetAttribute("height"));
        // Node heights follow the weights: Coal's 30 against Gas's 15 gives a ratio of 2.
        Assert.Equal(2.0, NodeHeight("Coal") / NodeHeight("Gas"), 6);

        // Both bands leave their source at x = 30: Coal gives Power 30, Gas gives it 10.
        double SourceThickness(string label)
        {
            // Splits the path data on its command letters and spaces into x,y pairs, keeps the
            // points at x = 30 and returns their vertical spread.
            var points = chart.Find($"path[aria-label^='{label}']").GetAttribute("d")!
                .Split(new[] { 'M', 'C', 'L', 'Z', ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(p => p.Split(',')).Where(xy => Number(xy[0]) == 30).Select(xy => Number(xy[1])).ToList();
            return points.Max() - points.Min();
        }
        // The Gas label carries 15, but the band's thickness follows the link's 10, so the ratio
        // is 30 / 10 = 3.
        Assert.Equal(3.0, SourceThickness("Link: Coal 30 to Power") / SourceThickness("Link: Gas 15 to Power"), 6);

        var legend = chart.FindAll("path[id^='legend_shape_']");
        // One legend shape per node.
        Assert.Equal(4, legend.Count);
        var texts = chart.FindAll("text").Select(t => t.TextContent.Trim()).ToList();
        // Every node name appears somewhere in the chart's text.
        Assert.All(new[] { "Coal", "Gas", "Power", "Homes" }, name => Assert.Contains(name, texts));
    }

    [Fact]
    public async Task An_export_during_the_reveal_animation_drops_the_reveal_clip_before_the_picture_is_taken()
    {
        var chart = Render<SfSankey>(p => p.Add(s => s.ID, "flow").Add(s => s.Width, "600px").Add(s => s.Height, "400px").Add(s => s.Nodes, Nodes()).Add(s => s.Links, Links()));
        // The reveal clip is present while the animation runs.
        chart.WaitForAssertion(() => Assert.Contains("url(#flow_revealClip)", chart.Markup));

        await chart.InvokeAsync(() => chart.Instance.ExportAsync(SankeyExportType.PNG, "flow.png"));

        var calls = JSInterop.Invocations.ToList();
        int removal = calls.FindIndex(i => i.Identifier == "sfBlazor.Sankey.removeClipPathsFromGroups");
        // The clip removal has to come before the export call: its index must lie between 0 and
        // the export index minus one. A missing removal gives -1 and fails the check.
        Assert.InRange(removal, 0, calls.FindIndex(i => i.Identifier == "sfBlazor.SvgExport.export") - 1);
        // The removal is called with the chart's ID.
        Assert.Equal("flow", calls[removal].Arguments[0]);
    }

    [Fact]
    public void NodeLeave_and_LinkLeave_fire_on_every_leave_onto_a_link_another_link_or_off_the_chart()
    {
        var log = new List<string>();
        var chart = Render<SfSankey>(p => p.Add(s => s.ID, "flow").Add(s => s.Width, "600px").Add(s => s.Height, "400px").Add(s => s.Nodes, Nodes()).Add(s => s.Links, Links())
            .Add(s => s.NodeEnter, e => log.Add("enter " + e.Node.Id)).Add(s => s.NodeLeave, e => log.Add("leave " + e.Node.Id))
            .Add(s => s.LinkEnter, e => log.Add("enter " + e.Link.SourceId + ">" + e.Link.TargetId)).Add(s => s.LinkLeave, e => log.Add("leave " + e.Link.SourceId + ">" + e.Link.TargetId)));
        chart.WaitForAssertion(() => Assert.Equal(4, chart.FindAll("rect[aria-label^='Node:']").Count));

        MoveOver(chart, "rect[aria-label='Node: Coal']");
        MoveOver(chart, "path[aria-label^='Link: Coal 30 to Power']");
        MoveOver(chart, "path[aria-label^='Link: Gas 15 to Power']");
        // Leaving the chart with an empty target ends the last hover.
        chart.InvokeAsync(() => chart.Instance.OnChartMouseLeave(new SankeyMouseEventArgs { Type = "mouseleave", Target = "" }));

        // Each move onto a new element first closes the previous node or link, and leaving the
        // chart closes the last one.
        Assert.Equal(new[] { "enter Coal", "leave Coal", "enter Coal>Power", "leave Coal>Power", "enter Gas>Power", "leave Gas>Power" }, log);
    }

    [Fact]
    public void A_chart_whose_ID_has_underscores_finds_its_nodes_and_links_under_the_pointer()
    {
        var log = new List<string>();
        // The chart ID contains underscores; NodeEnter and LinkEnter must still name the hovered
        // node and link.
        var chart = Render<SfSankey>(p => p.Add(s => s.ID, "my_energy_flow").Add(s => s.Width, "600px").Add(s => s.Height, "400px").Add(s => s.Nodes, Nodes()).Add(s => s.Links, Links())
            .Add(s => s.NodeEnter, e => log.Add(e.Node.Id)).Add(s => s.LinkEnter, e => log.Add(e.Link.SourceId + ">" + e.Link.TargetId)));
        chart.WaitForAssertion(() => Assert.Equal(4, chart.FindAll("rect[aria-label^='Node:']").Count));

        MoveOver(chart, "rect[aria-label='Node: Gas']");
        MoveOver(chart, "path[aria-label^='Link: Power 40 to Homes']");

        Assert.Equal(new[] { "Gas", "Power>Homes" }, log);
    }

    [Fact]
    public void Hiding_the_legend_at_run_time_removes_its_drawing()
    {
        // Legend settings with a title, supplied through raw child content.
        var chart = Render<SfSankey>(p => p.Add(s => s.ID, "flow").Add(s => s.Width, "600px").Add(s => s.Height, "400px").Add(s => s.Nodes, Nodes()).Add(s => s.Links, Links())
            .Add(s => s.ChildContent, b => { b.OpenComponent<SankeyLegendSettings>(0); b.AddAttribute(1, "Title", "Sources"); b.CloseComponent(); }));
        chart.WaitForAssertion(() => Assert.Equal(4, chart.FindAll("path[id^='legend_shape_']").Count));

        // Re-renders only the settings child, with Visible set to false.
        chart.FindComponent<SankeyLegendSettings>().Render(p => p.Add(l => l.Visible, false));

        chart.WaitForAssertion(() => Assert.Empty(chart.FindAll("path[id^='legend_shape_']")));
        // The legend title goes along with the shapes.
        Assert.DoesNotContain("Sources", chart.Find("#flow_legend_collection").TextContent);
    }

    [Fact]
    public void Created_fires_once_however_often_the_chart_renders_again()
    {
        int created = 0;
        var chart = Render<SfSankey>(p => p.Add(s => s.ID, "flow").Add(s => s.Width, "600px").Add(s => s.Height, "400px").Add(s => s.Nodes, Nodes()).Add(s => s.Links, Links())
            .Add(s => s.Created, () => created++));
        chart.WaitForAssertion(() => Assert.Equal(4, chart.FindAll("rect[aria-label^='Node:']").Count));

        // Two hovers after the first render; Created must still have fired only once.
        MoveOver(chart, "rect[aria-label='Node: Coal']");
        MoveOver(chart, "rect[aria-label='Node: Gas']");

        Assert.Equal(1, created);
    }

    [Theory]
    [InlineData("Tab Tab", "Tab", "0.8 0.2 0.2 0.2")]
    [InlineData("Tab Tab Tab", "ArrowRight", "0.2 0.8 0.2 0.8")]
    public void The_legend_item_reached_by_Tab_or_an_arrow_is_highlighted_when_the_browser_answers_the_focus_call_later(string before, string key, string opacities)
    {
        var chart = Render<SfSankey>(p => p.Add(s => s.ID, "flow").Add(s => s.Width, "600px").Add(s => s.Height, "400px").Add(s => s.Nodes, Nodes()).Add(s => s.Links, Links()));
        chart.WaitForAssertion(() => Assert.Equal(4, chart.FindAll("path[id^='legend_shape_']").Count));
        // Keys sent before the focus call is set up, each on its own dispatcher turn.
        foreach (var k in before.Split(' '))
            chart.InvokeAsync(() => chart.Instance.OnChartKeyDown(new SankeyKeyboardEventArgs { Key = k }));

        // On a server the browser's answer comes back in a later dispatcher turn.
        var focus = JSInterop.SetupVoid("Blazor._internal.domWrapper.focus", _ => true);
        chart.InvokeAsync(() => chart.Instance.OnChartKeyDown(new SankeyKeyboardEventArgs { Key = key }));
        // Answers the focus call in a later turn than the key press.
        chart.InvokeAsync(() => focus.SetVoidResult());

        // Legend item 0 is Coal, item 1 is Gas; their links keep the highlight opacity, the others are dimmed.
        chart.WaitForAssertion(() => Assert.Equal(opacities.Split(' '), chart.FindAll("path[aria-label^='Link:']").Select(l => l.GetAttribute("opacity"))));
    }

    // Moves the pointer to the middle of an element, as the script reports it: position and the element under the pointer.
    private static void MoveOver(IRenderedComponent<SfSankey> chart, string selector)
    {
        // An element that matches no selector throws here, which fails the test.
        var element = chart.Find(selector);
        // Missing x, y, width or height attributes count as 0, so a path is reported at (0, 0),
        // and Target alone identifies it.
        double At(string name) => element.HasAttribute(name) ? Number(element.GetAttribute(name)) : 0;
        chart.InvokeAsync(() => chart.Instance.OnChartMouseMove(new SankeyMouseEventArgs
        {
            Type = "mousemove",
            MouseX = At("x") + At("width") / 2,
            MouseY = At("y") + At("height") / 2,
            Target = element.Id!,
        }));
    }

    /// <summary>
    /// Parses with the invariant culture so that SVG numbers with a dot read the same under any
    /// machine locale; a null attribute throws.
    /// </summary>
    private static double Number(string? text) => double.Parse(text!, CultureInfo.InvariantCulture);
}
