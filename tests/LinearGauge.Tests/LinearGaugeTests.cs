/*
 * Tests a vertical 200 by 400 linear gauge with one axis from 0 to 600, major ticks every 100, a
 * range from 0 to 300 and a 10 by 10 circle pointer, rendered on a server renderer with loose
 * script interop. Most tests render it through RenderGauge, wait for the pointer marker, then
 * compare the circle's cy with the axis line bounds that AxisRender computed. Tooltip and drag
 * tests call the component's Trigger methods directly, passing element ids and DomRect bounds in
 * place of browser events. Margin and annotation tests read the layout that AxisRender holds, and
 * the last two call the GaugeHelper math with no rendering.
 */
using System.Globalization;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor;
using Syncfusion.Blazor.LinearGauge;
using Syncfusion.Blazor.LinearGauge.Internal;
using Xunit;

namespace LinearGauge.Tests;

/// <summary>
/// xUnit creates a new instance for each test, so every test starts with its own services and
/// script setup.
/// </summary>
public class LinearGaugeTests : BunitContext
{
    public LinearGaugeTests()
    {
        // No browser here: the script calls return nothing and the gauge lays itself out from
        // its Height and Width, as on an interactive server page.
        Services.AddSyncfusionBlazor();
        // In loose mode, script calls that were not set up return default values instead of
        // throwing. Only the drag test sets up a call that returns real data.
        JSInterop.Mode = JSRuntimeMode.Loose;
        SetRendererInfo(new RendererInfo("Server", true));
    }

    [Fact]
    public void Gauge_DrawsAxisRangeAndPointerAtItsValue()
    {
        IRenderedComponent<SfLinearGauge> cut = RenderGauge(300);

        // The layout may finish after the first render, so the test waits for the marker before it
        // checks the other elements.
        cut.WaitForAssertion(() => Assert.NotNull(cut.Find("#g_AxisIndex_0_MarkerPointer_0")));
        Assert.NotNull(cut.Find("path#g_AxisLine_0"));
        Assert.NotNull(cut.Find("path#g_MajorTicksLine_0"));
        Assert.NotEmpty(cut.Find("path#g_AxisIndex_0_Range_0").GetAttribute("d")!);
        // An interval of 100 from 0 to 600 gives labels 0, 100 and so on up to 600, seven in all.
        Assert.Equal(7, cut.FindAll("#g_AxisLabelsGroup_0 text").Count);
        RectOptions line = cut.Instance.AxisRender.LineBounds[0];
        // 300 is halfway along 0 to 600, so the marker centre sits at the middle of the axis line,
        // compared to three decimals.
        Assert.Equal(line.Y + (line.Height / 2), MarkerY(cut), 3);
    }

    [Fact]
    public void ChangingPointerValue_MovesThePointer_AndClampsItToTheAxis()
    {
        IRenderedComponent<SfLinearGauge> cut = RenderGauge(300);
        cut.WaitForAssertion(() => Assert.NotNull(cut.Find("#g_AxisIndex_0_MarkerPointer_0")));
        RectOptions line = cut.Instance.AxisRender.LineBounds[0];

        // Rendering again with new child content changes the pointer's PointerValue parameter. The
        // line bounds read before it stay valid because the axis does not change.
        cut.Render(parameters => parameters.AddChildContent(GaugeContent(150)));
        // On a vertical axis the coefficient is counted from the top: 150 gives (600 - 150) / 600
        // = 0.75, so the marker sits three quarters of the way down.
        cut.WaitForAssertion(() => Assert.Equal(line.Y + (line.Height * 0.75), MarkerY(cut), 3));
        Assert.Equal(150, cut.Instance.Axes[0].Pointers[0].CurrentValue);

        // Above the maximum the pointer stops at the top end of the axis.
        cut.Render(parameters => parameters.AddChildContent(GaugeContent(700)));
        // 700 is clamped to 600, whose coefficient is 0, so the marker centre lands on line.Y.
        cut.WaitForAssertion(() => Assert.Equal(line.Y, MarkerY(cut), 3));
    }

    [Fact]
    public void HoveringAPointer_ShowsItsTooltip_AndLeavingHidesIt()
    {
        IRenderedComponent<SfLinearGauge> cut = RenderGauge(300);
        cut.WaitForAssertion(() => Assert.NotNull(cut.Find("#g_AxisIndex_0_MarkerPointer_0")));
        // Axis line bounds in page coordinates, with a height of 300 pixels starting 50 pixels
        // from the top.
        DomRect line = new DomRect { X = 100, Left = 100, Top = 50, Height = 300 };

        // Only the element id and the bounds are filled in. The last rect is the hovered marker's
        // box. The pointer value 300 replaces {value} in the tooltip Format, giving "300 mV".
        cut.InvokeAsync(() => cut.Instance.TriggerTooltip("g_AxisIndex_0_MarkerPointer_0", 0, 0, 0, 0, new DomRect(), line, new DomRect(), new DomRect { Top = 200, Left = 100, Width = 10, Height = 10 }));
        cut.WaitForAssertion(() => Assert.Equal("300 mV", cut.Find("#g_LinearGaugeTooltip .e-lineargauge-tooltip-text").TextContent));

        // An empty id with axis and pointer indices of -1 hits no pointer, so the tooltip element
        // is removed.
        cut.InvokeAsync(() => cut.Instance.TriggerTooltip(string.Empty, -1, -1, 0, 0, new DomRect(), new DomRect(), new DomRect(), new DomRect()));
        cut.WaitForAssertion(() => Assert.Empty(cut.FindAll("#g_LinearGaugeTooltip")));
    }

    [Fact]
    public void TooltipAfterSetPointerValue_ShowsTheNewValue_AlsoAfterThePageRendersAgain()
    {
        IRenderedComponent<SfLinearGauge> cut = RenderGauge(300);
        cut.WaitForAssertion(() => Assert.NotNull(cut.Find("#g_AxisIndex_0_MarkerPointer_0")));

        // The value is set through the component method, not through the PointerValue parameter.
        cut.InvokeAsync(() => cut.Instance.SetPointerValue(0, 0, 450));
        // The parent renders again with PointerValue still 300. The tooltip below shows that this
        // render does not replace 450.
        cut.Render(parameters => parameters.AddChildContent(GaugeContent(300)));
        cut.InvokeAsync(() => cut.Instance.TriggerTooltip("g_AxisIndex_0_MarkerPointer_0", 0, 0, 0, 0, new DomRect(), new DomRect { X = 100, Left = 100, Top = 50, Height = 300 }, new DomRect(), new DomRect { Top = 200, Left = 100, Width = 10, Height = 10 }));
        cut.WaitForAssertion(() => Assert.Equal("450 mV", cut.Find("#g_LinearGaugeTooltip .e-lineargauge-tooltip-text").TextContent));
    }

    [Fact]
    public void TooltipWithAGaugeFormat_FormatsTheValueInsideTheTooltipFormat()
    {
        // Format "N1" is applied to the number first, and the result then fills {value}: 300
        // becomes "300.0", then "300.0 mV".
        IRenderedComponent<SfLinearGauge> cut = Render<SfLinearGauge>(parameters => parameters
            .Add(gauge => gauge.ID, "g")
            .Add(gauge => gauge.Orientation, Orientation.Vertical)
            .Add(gauge => gauge.Height, "400")
            .Add(gauge => gauge.Width, "200")
            .Add(gauge => gauge.Format, "N1")
            .AddChildContent(GaugeContent(300)));
        cut.WaitForAssertion(() => Assert.NotNull(cut.Find("#g_AxisIndex_0_MarkerPointer_0")));

        cut.InvokeAsync(() => cut.Instance.TriggerTooltip("g_AxisIndex_0_MarkerPointer_0", 0, 0, 0, 0, new DomRect(), new DomRect { X = 100, Left = 100, Top = 50, Height = 300 }, new DomRect(), new DomRect { Top = 200, Left = 100, Width = 10, Height = 10 }));
        cut.WaitForAssertion(() => Assert.Equal("300.0 mV", cut.Find("#g_LinearGaugeTooltip .e-lineargauge-tooltip-text").TextContent));
    }

    [Fact]
    public void DraggingAPointer_ReportsTheValueBeforeTheDragAsPreviousValue()
    {
        // Stays null until OnDragEnd fires, so the wait below ends only once the drag has
        // finished.
        PointerDragEventArgs? dragEnd = null;
        IRenderedComponent<SfLinearGauge> cut = RenderGauge(300, builder =>
        {
            // LinearGaugeEvents is added next to the axes, and its OnDragEnd callback stores the
            // event args.
            builder.OpenComponent<LinearGaugeEvents>(10);
            builder.AddComponentParameter(11, "OnDragEnd", EventCallback.Factory.Create<PointerDragEventArgs>(this, args => dragEnd = args));
            builder.CloseComponent();
        });
        cut.WaitForAssertion(() => Assert.NotNull(cut.Find("#g_AxisIndex_0_MarkerPointer_0")));
        RectOptions line = cut.Instance.AxisRender.LineBounds[0];
        // The dropped marker's bounds put its centre a quarter down the axis line, at 450.
        double y = line.Y + (line.Height * 0.25);
        // This setup overrides loose mode for this identifier and marker id only. Its rect is
        // centred on y: Top y - 5 plus half of Height 10.
        JSInterop.Setup<DomRect>("sfBlazor.LinearGauge.getElementBounds", "g_AxisIndex_0_MarkerPointer_0").SetResult(new DomRect { Top = y - 5, Height = 10 });

        // Start, drag and end are called in this order, the same order the browser script would
        // report.
        cut.InvokeAsync(() => cut.Instance.TriggerDragStart(0, 0));
        cut.InvokeAsync(() => cut.Instance.TriggerDrag("g_AxisIndex_0_MarkerPointer_0", 0, 0, line.X, y));
        cut.InvokeAsync(() => cut.Instance.TriggerDragEnd(0, 0, "g", "g_AxisIndex_0_MarkerPointer_0", line.X, y));

        cut.WaitForAssertion(() => Assert.NotNull(dragEnd));
        // PreviousValue keeps the 300 from before the drag, even though the pointer has moved by
        // then.
        Assert.Equal(300, dragEnd!.PreviousValue);
        // A quarter down the vertical axis is coefficient 0.25, so the value is 600 - 0.25 × 600 =
        // 450, compared to three decimals.
        Assert.Equal(450, dragEnd.CurrentValue, 3);
    }

    [Fact]
    public void UnequalMargins_KeepTheGaugeSize_AndInsetThePlotAreaByEachMargin()
    {
        // Left and right margins differ, and so do top and bottom, so a swapped or doubled margin
        // would change the checked sizes.
        IRenderedComponent<SfLinearGauge> cut = RenderGauge(300, builder =>
        {
            builder.OpenComponent<LinearGaugeMargin>(20);
            builder.AddComponentParameter(21, "Left", 10d);
            builder.AddComponentParameter(22, "Right", 30d);
            builder.AddComponentParameter(23, "Top", 5d);
            builder.AddComponentParameter(24, "Bottom", 25d);
            builder.CloseComponent();
        });
        cut.WaitForAssertion(() => Assert.NotNull(cut.Find("#g_AxisIndex_0_MarkerPointer_0")));

        AxisRenderer axis = cut.Instance.AxisRender;
        // AvailableSize stays the full Width and Height given to the gauge. The margins do not
        // shrink it.
        Assert.Equal(200, axis.AvailableSize!.Width);
        Assert.Equal(400, axis.AvailableSize.Height);
        // The plot area is inset by each margin: 200 - 10 - 30 = 160 wide and 400 - 5 - 25 = 370
        // high.
        Assert.Equal(160, axis.ActualRect.Width);
        Assert.Equal(370, axis.ActualRect.Height);
    }

    [Fact]
    public void TextAnnotationWithoutAxisValue_IsPlacedByItsAlignment()
    {
        // AxisValue NaN leaves the annotation without a position on the axis, so its alignments
        // place it.
        IRenderedComponent<SfLinearGauge> cut = RenderGauge(300, builder =>
        {
            builder.OpenComponent<LinearGaugeAnnotations>(20);
            builder.AddComponentParameter(21, "ChildContent", (RenderFragment)(annotations =>
            {
                annotations.OpenComponent<LinearGaugeAnnotation>(0);
                annotations.AddComponentParameter(1, "Content", "Peak");
                annotations.AddComponentParameter(2, "AxisValue", double.NaN);
                annotations.AddComponentParameter(3, "HorizontalAlignment", Placement.Center);
                annotations.AddComponentParameter(4, "VerticalAlignment", Placement.Far);
                annotations.CloseComponent();
            }));
            builder.CloseComponent();
        });

        cut.WaitForAssertion(() => Assert.Single(cut.Instance.AxisRender.AnnotationSettings!));
        // Center puts Left at half the 200 pixel width, which is 100px. Far puts Top at the full
        // 400 pixel height.
        Assert.Equal("100px", cut.Instance.AxisRender.AnnotationSettings![0].Left);
        Assert.Equal("400px", cut.Instance.AxisRender.AnnotationSettings[0].Top);
    }

    [Fact]
    public void ValueToCoefficient_FollowsOrientationInversionAndThermometer()
    {
        // The visible range spans 600 from 0 to 600, so 150 is a quarter of it.
        VisibleRange range = new VisibleRange { Min = 0, Max = 600, Delta = 600, Interval = 100 };
        LinearGaugeAxis axis = new LinearGaugeAxis { Minimum = 0, Maximum = 600 };
        LinearGaugeAxis inversed = new LinearGaugeAxis { Minimum = 0, Maximum = 600, IsInversed = true };

        // Vertical counts from the top, giving 0.75. Horizontal counts from the left, giving 0.25.
        // IsInversed swaps each of them in the next two lines.
        Assert.Equal(0.75, GaugeHelper.ValueToCoefficient(150, axis, Orientation.Vertical, range, ContainerType.Normal), 6);
        Assert.Equal(0.25, GaugeHelper.ValueToCoefficient(150, axis, Orientation.Horizontal, range, ContainerType.Normal), 6);
        Assert.Equal(0.25, GaugeHelper.ValueToCoefficient(150, inversed, Orientation.Vertical, range, ContainerType.Normal), 6);
        Assert.Equal(0.75, GaugeHelper.ValueToCoefficient(150, inversed, Orientation.Horizontal, range, ContainerType.Normal), 6);
        // A thermometer keeps its minimum in the bulb whatever IsInversed says.
        Assert.Equal(0.75, GaugeHelper.ValueToCoefficient(150, inversed, Orientation.Vertical, range, ContainerType.Thermometer), 6);
    }

    [Fact]
    public void WithinRange_ChecksPointerValuesAndRangeEnds()
    {
        // With -1 for range start and end, "pointer" checks the value against the axis ends 600
        // and 0. 600 itself is included and 600.5 is not.
        Assert.True(GaugeHelper.WithinRange(600, -1, -1, 600, 0, "pointer"));
        Assert.False(GaugeHelper.WithinRange(600.5, -1, -1, 600, 0, "pointer"));
        // "Range" ignores the first argument and checks the range ends. A start of 300 above an
        // end of 200 still passes.
        Assert.True(GaugeHelper.WithinRange(0, 100, 200, 600, 0, "Range"));
        Assert.True(GaugeHelper.WithinRange(0, 300, 200, 600, 0, "Range"));
        // After clamping to the axis, a range beyond it has its start past the maximum.
        Assert.False(GaugeHelper.WithinRange(0, 700, 600, 600, 0, "Range"));
    }

    /// <summary>
    /// more is an optional fragment appended after the standard content, used for events, margins
    /// or annotations.
    /// </summary>
    private IRenderedComponent<SfLinearGauge> RenderGauge(double value, RenderFragment? more = null)
    {
        // RenderFragment is a delegate, so + combines both fragments into one that runs
        // GaugeContent and then more on the same builder. A null more leaves GaugeContent alone.
        return Render<SfLinearGauge>(parameters => parameters
            .Add(gauge => gauge.ID, "g")
            .Add(gauge => gauge.Orientation, Orientation.Vertical)
            .Add(gauge => gauge.Height, "400")
            .Add(gauge => gauge.Width, "200")
            .AddChildContent(GaugeContent(value) + more));
    }

    /// <summary>
    /// Builds the tooltip settings and a single axis with ticks, one range and one pointer at the
    /// given value. The tests above depend on these numbers.
    /// </summary>
    private static RenderFragment GaugeContent(double value) => builder =>
    {
        // Tooltip types are left at their default, which shows pointer tooltips.
        builder.OpenComponent<LinearGaugeTooltipSettings>(2);
        builder.AddComponentParameter(3, "Enable", true);
        // {value} is replaced by the pointer value, with the gauge Format applied first when one
        // is set.
        builder.AddComponentParameter(4, "Format", "{value} mV");
        builder.CloseComponent();
        builder.OpenComponent<LinearGaugeAxes>(0);
        builder.AddComponentParameter(1, "ChildContent", (RenderFragment)(axes =>
        {
            axes.OpenComponent<LinearGaugeAxis>(0);
            // Parameters set by name take an object and are not converted, so the limits are
            // written as double literals.
            axes.AddComponentParameter(1, "Minimum", 0d);
            axes.AddComponentParameter(2, "Maximum", 600d);
            axes.AddComponentParameter(3, "ChildContent", (RenderFragment)AxisContent);
            axes.CloseComponent();
        }));
        builder.CloseComponent();

        void AxisContent(RenderTreeBuilder axis)
        {
            axis.OpenComponent<LinearGaugeMajorTicks>(0);
            axis.AddComponentParameter(1, "Interval", 100d);
            axis.CloseComponent();
            // One range covering the lower half of the axis, from 0 to 300. Its path must have a
            // non-empty d attribute.
            axis.OpenComponent<LinearGaugeRanges>(2);
            axis.AddComponentParameter(3, "ChildContent", (RenderFragment)(ranges =>
            {
                ranges.OpenComponent<LinearGaugeRange>(0);
                ranges.AddComponentParameter(1, "Start", 0d);
                ranges.AddComponentParameter(2, "End", 300d);
                ranges.AddComponentParameter(3, "Color", "#039A94");
                ranges.CloseComponent();
            }));
            axis.CloseComponent();
            axis.OpenComponent<LinearGaugePointers>(4);
            axis.AddComponentParameter(5, "ChildContent", (RenderFragment)(pointers =>
            {
                pointers.OpenComponent<LinearGaugePointer>(0);
                // The only per-call input. Tests render again with a new value to move the
                // pointer.
                pointers.AddComponentParameter(1, "PointerValue", value);
                // A circle marker lets MarkerY read its centre from the cy attribute.
                pointers.AddComponentParameter(2, "MarkerType", MarkerType.Circle);
                pointers.AddComponentParameter(3, "Width", 10d);
                pointers.AddComponentParameter(4, "Height", 10d);
                pointers.CloseComponent();
            }));
            axis.CloseComponent();
        }
    };

    /// <summary>
    /// Reads the marker centre from the rendered SVG.
    /// </summary>
    private static double MarkerY(IRenderedComponent<SfLinearGauge> cut)
    {
        // The invariant culture parses the attribute's decimal point the same way under any
        // current culture.
        return double.Parse(cut.Find("circle#g_AxisIndex_0_MarkerPointer_0").GetAttribute("cy")!, CultureInfo.InvariantCulture);
    }
}
