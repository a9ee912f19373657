/*
 * Builds the panel's markup: a header with a title and action buttons, a chart with two line
 * series, a row of six readout groups, and a style block scoped to the panel. Everything shown is
 * read from state kept in the code-behind (axis ranges, zoom factors, the two point lists, zoom
 * availability and readout values), so rendering itself changes none of it. The chart is keyed by
 * chartInstanceKey and its reference is captured into chartRef, which the code-behind uses to swap
 * in a fresh chart on mode changes and to redraw after each sample batch. The integer passed with
 * each call is the sequence number the renderer diffs by, so each must stay unique and tied to its
 * position.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.Charts;

namespace Frontend.Web.Components.Pages.SignalAnalyzer;

[InteractiveServerRenderMode]
public partial class SignalAnalyzer_Scope : ComponentBase
{
    /// <summary>
    /// Runs on every render of the panel. It only reads component state, so it can run as often as
    /// the parent or StateHasChanged asks without side effects.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        {
            // The root div gets the extra sa-panel-expanded class only while Expanded is true, and
            // the stylesheet keys the larger layout off that class.
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "sa-panel sa-scope " + (this.Expanded ? "sa-panel-expanded" : ""));
            __builder.OpenElement(2, "div");
            __builder.AddAttribute(3, "class", "sa-panel-head");
            // The title is static markup, so it is emitted in one piece and the renderer does not
            // diff it.
            __builder.AddMarkupContent(4, "<h3 class=\"sa-panel-title\">Scope</h3>\n        ");
            __builder.OpenElement(5, "div");
            __builder.AddAttribute(6, "class", "sa-panel-actions");
            // Run and pause buttons appear only in the expanded view. Otherwise the parent's own
            // controls drive IsRunning.
            if (this.Expanded)
            {
                __builder.OpenComponent<SignalAnalyzer_RunButtons>(7);
                // The button shows the parent's IsRunning and reports clicks through RunChanged,
                // so the running state stays owned by the parent. A change then reaches this panel
                // as a new IsRunning, and OnParametersSetAsync reacts to it.
                __builder.AddComponentParameter(8, "IsRunning", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(this.IsRunning));
                // Wraps the parent's RunChanged callback so the run buttons can invoke it
                // directly.
                __builder.AddComponentParameter(9, "RunChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<bool>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<bool>(this, this.RunChanged)));
                __builder.CloseComponent();
            }
            // The expand button is always shown. Its Toggled event is forwarded unchanged to the
            // parent's ExpandToggled, and the parent decides the new Expanded value.
            __builder.OpenComponent<SignalAnalyzer_ExpandButton>(10);
            __builder.AddComponentParameter(11, "Expanded", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(this.Expanded));
            __builder.AddComponentParameter(12, "Toggled", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, this.ExpandToggled)));
            __builder.CloseComponent();
            __builder.CloseElement(); // sa-panel-actions
            __builder.CloseElement(); // sa-panel-head
            __builder.AddMarkupContent(13, "\n    ");
            __builder.OpenElement(14, "div");
            __builder.AddAttribute(15, "class", "sa-chart-holder");
            // The chart fills the holder div, so its size is set by the holder's CSS rather than
            // fixed pixel values.
            __builder.OpenComponent<SfChart>(16);
            __builder.AddComponentParameter(17, "Height", "100%");
            __builder.AddComponentParameter(18, "Width", "100%");
            // Animation is off, so each redraw after a sample batch appears at once instead of
            // tweening between old and new points.
            __builder.AddComponentParameter(19, "EnableAnimation", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(false));
            // All chart configuration is passed as child components inside this fragment. The
            // chart reads its axes, series, zoom and legend settings from them.
            __builder.AddAttribute(20, "ChildContent", (RenderFragment)((__builder2) => {
                __builder2.OpenComponent<ChartEvents>(21);
                // OnZoomEnd copies the user's zoom factor and position back into component fields.
                // Later renders then pass the same zoom to the axes instead of the stored
                // defaults.
                __builder2.AddComponentParameter(22, "OnZoomEnd", (global::System.Action<global::Syncfusion.Blazor.Charts.ZoomingEventArgs>)this.OnZoomEnd);
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(23, "\n            ");
                __builder2.OpenComponent<ChartTooltipSettings>(24);
                // Tooltips are disabled for both series, so hovering over a point never shows a
                // value.
                __builder2.AddComponentParameter(25, "Enable", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(false));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(26, "\n            ");
                __builder2.OpenComponent<ChartZoomSettings>(27);
                // The four zoom and pan switches all follow zoomEnabled, which is false while
                // running. So the chart can only be zoomed over a frozen, paused view.
                __builder2.AddComponentParameter(28, "EnableMouseWheelZooming", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(zoomEnabled));
                __builder2.AddComponentParameter(29, "EnablePinchZooming", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(zoomEnabled));
                __builder2.AddComponentParameter(30, "EnableSelectionZooming", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(zoomEnabled));
                __builder2.AddComponentParameter(31, "EnablePan", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(zoomEnabled));
                // XY mode lets a selection or wheel zoom act on both axes at once. OnZoomEnd
                // therefore can receive both axes in one event.
                __builder2.AddComponentParameter(32, "Mode", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Syncfusion.Blazor.Charts.ZoomMode>(ZoomMode.XY));
                // The toolbar offers Zoom, ZoomIn, ZoomOut, Pan and Reset from zoomToolbarItems.
                __builder2.AddComponentParameter(33, "ToolbarItems", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Collections.Generic.List<global::Syncfusion.Blazor.Charts.ToolbarItems>>(zoomToolbarItems));
                // With zoom disabled the toolbar is hidden entirely rather than shown inactive.
                __builder2.AddComponentParameter(34, "ToolbarDisplayMode", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Syncfusion.Blazor.Charts.ToolbarMode>(zoomEnabled ? ToolbarMode.Always : ToolbarMode.None));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(35, "\n            ");
                __builder2.OpenComponent<ChartPrimaryXAxis>(36);
                // The X axis carries only the running sample index, so it is hidden. Its labels
                // would just count samples.
                __builder2.AddComponentParameter(37, "Visible", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(false));
                // While running, the X bounds are axisMin..axisMax, the rolling window that
                // follows the newest sample. While paused they are the frozen window widened
                // threefold, so there is room to pan.
                __builder2.AddComponentParameter(38, "Minimum", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<object?>(this.XAxisRangeMin));
                __builder2.AddComponentParameter(39, "Maximum", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<object?>(this.XAxisRangeMax));
                // Factor and position come from the code-behind's zoom fields. When paused,
                // ResetZoomState sets these to a factor of 1/3 and a position of 1/3. Applied to
                // the widened range, that shows exactly the frozen window.
                __builder2.AddComponentParameter(40, "ZoomFactor", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<double>(xZoomFactor));
                __builder2.AddComponentParameter(41, "ZoomPosition", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<double>(xZoomPosition));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(42, "\n            ");
                __builder2.OpenComponent<ChartPrimaryYAxis>(43);
                // Format "0" shows whole millivolts on the Y axis labels.
                __builder2.AddComponentParameter(44, "LabelFormat", "0");
                __builder2.AddComponentParameter(45, "Title", "Voltage [mV]");
                // Y bounds are null while running, so no fixed range is passed. While paused they
                // are the frozen min and max with a 5 % margin, widened threefold like the X axis.
                __builder2.AddComponentParameter(46, "Minimum", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<object?>(this.YAxisRangeMin));
                __builder2.AddComponentParameter(47, "Maximum", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<object?>(this.YAxisRangeMax));
                __builder2.AddComponentParameter(48, "ZoomFactor", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<double>(yZoomFactor));
                __builder2.AddComponentParameter(49, "ZoomPosition", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<double>(yZoomPosition));
                // Lets the chart pick new label intervals when zoomed, so tick spacing follows the
                // visible range instead of the full widened one.
                __builder2.AddComponentParameter(50, "EnableAutoIntervalOnZooming", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                // Styles for the Y axis labels, title and grid lines.
                __builder2.AddAttribute(51, "ChildContent", (RenderFragment)((__builder3) => {
                    __builder3.OpenComponent<ChartAxisLabelStyle>(52);
                    __builder3.AddComponentParameter(53, "FontFamily", "Montserrat");
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(54, "\n                ");
                    __builder3.OpenComponent<ChartAxisTitleStyle>(55);
                    __builder3.AddComponentParameter(56, "FontFamily", "Montserrat");
                    __builder3.AddComponentParameter(57, "FontWeight", "400");
                    __builder3.AddComponentParameter(58, "Size", "14px");
                    __builder3.AddComponentParameter(59, "Color", "#6a6a6a");
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(60, "\n                ");
                    __builder3.OpenComponent<ChartAxisMajorGridLines>(61);
                    // A width of 0 hides the grid lines. Toggling ShowGrid needs the
                    // RefreshAsync(true) in OnParametersSetAsync before the chart shows the
                    // change.
                    __builder3.AddComponentParameter(62, "Width", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<double>((double)(this.ShowGrid ? 1 : 0)));
                    // Dash pattern for the grid lines.
                    __builder3.AddComponentParameter(63, "DashArray", "2,3");
                    __builder3.AddComponentParameter(64, "Color", "#c9c9c9");
                    __builder3.CloseComponent();
                }
                ));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(65, "\n            ");
                __builder2.OpenComponent<ChartSeriesCollection>(66);
                __builder2.AddAttribute(67, "ChildContent", (RenderFragment)((__builder3) => {
                    __builder3.OpenComponent<ChartSeries>(68);
                    // The same list object is passed on every render and is changed in place by
                    // AddSamplesAsync. AddSamplesAsync follows each batch with
                    // chartRef.RefreshAsync to redraw the series.
                    __builder3.AddComponentParameter(69, "DataSource", (object?)this.sinePoints);
                    // The chart reads each point's X and Y properties by these names, so they must
                    // match the TimePoint property names.
                    __builder3.AddComponentParameter(70, "XName", "X");
                    __builder3.AddComponentParameter(71, "YName", "Y");
                    __builder3.AddComponentParameter(72, "Type", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Syncfusion.Blazor.Charts.ChartSeriesType>(ChartSeriesType.Line));
                    __builder3.AddComponentParameter(73, "Width", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<double>(1.5));
                    // The line color comes from the SineColor constant, which also serves as the
                    // legend dot color.
                    __builder3.AddComponentParameter(74, "Fill", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(SignalAnalyzer_Scope.SineColor));
                    __builder3.AddAttribute(75, "ChildContent", (RenderFragment)((__builder4) => {
                        __builder4.OpenComponent<ChartMarker>(76);
                        // Markers are hidden, so at up to 300 points per series the curve is drawn
                        // as a plain line.
                        __builder4.AddComponentParameter(77, "Visible", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(false));
                        __builder4.CloseComponent();
                    }
                    ));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(78, "\n                ");
                    __builder3.OpenComponent<ChartSeries>(79);
                    // The second series uses the same settings, with cosinePoints and CosineColor.
                    __builder3.AddComponentParameter(80, "DataSource", (object?)this.cosinePoints);
                    __builder3.AddComponentParameter(81, "XName", "X");
                    __builder3.AddComponentParameter(82, "YName", "Y");
                    __builder3.AddComponentParameter(83, "Type", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Syncfusion.Blazor.Charts.ChartSeriesType>(ChartSeriesType.Line));
                    __builder3.AddComponentParameter(84, "Width", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<double>(1.5));
                    __builder3.AddComponentParameter(85, "Fill", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(SignalAnalyzer_Scope.CosineColor));
                    __builder3.AddAttribute(86, "ChildContent", (RenderFragment)((__builder4) => {
                        __builder4.OpenComponent<ChartMarker>(87);
                        __builder4.AddComponentParameter(88, "Visible", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(false));
                        __builder4.CloseComponent();
                    }
                    ));
                    __builder3.CloseComponent();
                }
                ));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(89, "\n            ");
                __builder2.OpenComponent<ChartLegendSettings>(90);
                // The chart legend is hidden. The readout row below, with its colored dots, serves
                // as the legend.
                __builder2.AddComponentParameter(91, "Visible", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(false));
                __builder2.CloseComponent();
            }
            ));
            // The key makes the renderer treat a new chartInstanceKey as a different component. It
            // discards the old chart and builds a fresh one that starts from the current axis
            // ranges and zoom fields. OnParametersSetAsync bumps the key when the running state,
            // the zoom tools or the expanded view change.
            __builder.SetKey((object?)this.chartInstanceKey);
            // chartRef is set only after the chart has rendered, so it stays null until the first
            // render completes. Each new keyed instance overwrites it.
            __builder.AddComponentReferenceCapture(92, (global::System.Action<object>)((__value) => {
                chartRef = (SfChart)__value;
            }
            ));
            __builder.CloseComponent();
            __builder.CloseElement(); // sa-chart-holder
            __builder.AddMarkupContent(93, "\n    ");
            // Six readout groups in one row, in this order: sine current, sine Min., sine Max.,
            // cosine current, cosine Min., cosine Max. The style block below targets the first and
            // fourth groups by position, so reordering them changes which values get the wider
            // minimum width.
            __builder.OpenElement(94, "div");
            __builder.AddAttribute(95, "class", "sa-readout sa-readout-row");
            __builder.OpenElement(96, "div");
            __builder.OpenElement(97, "div");
            __builder.AddAttribute(98, "class", "sa-readout-title");
            __builder.OpenElement(99, "span");
            __builder.AddAttribute(100, "class", "sa-dot");
            // This inline color repeats the SineColor value. If the line color changes, this dot
            // must be updated to match.
            __builder.AddAttribute(101, "style", "background-color:#4AA8E8");
            __builder.CloseElement();
            __builder.AddContent(102, "Sine");
            __builder.CloseElement(); // sa-readout-title
            __builder.AddMarkupContent(103, "\n            ");
            __builder.OpenElement(104, "div");
            __builder.AddAttribute(105, "class", "sa-readout-value");
            // The current value is always a number, so this readout shows "0.0 mV" before any
            // sample, never "--".
            __builder.AddContent(106, FormatMv(currentSine));
            __builder.CloseElement(); // sa-readout-value
            __builder.CloseElement(); // first readout group
            __builder.AddMarkupContent(107, "\n        ");
            __builder.OpenElement(108, "div");
            __builder.AddMarkupContent(109, "<div class=\"sa-readout-title\">Min.</div>\n            ");
            __builder.OpenElement(110, "div");
            __builder.AddAttribute(111, "class", "sa-readout-value");
            // Min. and Max. are null until the first sample since the last Clear, so FormatValue
            // shows "--" until then. They cover every sample since then, not just the 300 in the
            // window.
            __builder.AddContent(112, FormatValue(sineMin));
            __builder.CloseElement(); // sa-readout-value
            __builder.CloseElement(); // first Min group
            __builder.AddMarkupContent(113, "\n        ");
            __builder.OpenElement(114, "div");
            __builder.AddMarkupContent(115, "<div class=\"sa-readout-title\">Max.</div>\n            ");
            __builder.OpenElement(116, "div");
            __builder.AddAttribute(117, "class", "sa-readout-value");
            __builder.AddContent(118, FormatValue(sineMax));
            __builder.CloseElement(); // sa-readout-value
            __builder.CloseElement(); // first Max group
            __builder.AddMarkupContent(119, "\n        ");
            __builder.OpenElement(120, "div");
            __builder.OpenElement(121, "div");
            __builder.AddAttribute(122, "class", "sa-readout-title");
            __builder.OpenElement(123, "span");
            __builder.AddAttribute(124, "class", "sa-dot");
            // This inline color repeats the CosineColor value and must be kept in step with it.
            __builder.AddAttribute(125, "style", "background-color:#D98A72");
            __builder.CloseElement();
            __builder.AddContent(126, "Cosine");
            __builder.CloseElement(); // sa-readout-title
            __builder.AddMarkupContent(127, "\n            ");
            __builder.OpenElement(128, "div");
            __builder.AddAttribute(129, "class", "sa-readout-value");
            // Shows the last cosine value added, formatted with the mV unit.
            __builder.AddContent(130, FormatMv(currentCosine));
            __builder.CloseElement(); // sa-readout-value
            __builder.CloseElement(); // second readout group
            __builder.AddMarkupContent(131, "\n        ");
            __builder.OpenElement(132, "div");
            __builder.AddMarkupContent(133, "<div class=\"sa-readout-title\">Min.</div>\n            ");
            __builder.OpenElement(134, "div");
            __builder.AddAttribute(135, "class", "sa-readout-value");
            // Cosine minimum and maximum since the last Clear, without a unit, like the sine pair.
            __builder.AddContent(136, FormatValue(cosineMin));
            __builder.CloseElement(); // sa-readout-value
            __builder.CloseElement(); // second Min group
            __builder.AddMarkupContent(137, "\n        ");
            __builder.OpenElement(138, "div");
            __builder.AddMarkupContent(139, "<div class=\"sa-readout-title\">Max.</div>\n            ");
            __builder.OpenElement(140, "div");
            __builder.AddAttribute(141, "class", "sa-readout-value");
            __builder.AddContent(142, FormatValue(cosineMax));
            __builder.CloseElement(); // sa-readout-value
            __builder.CloseElement(); // second Max group
            // Closes the readout row. The next close ends the root panel div.
            __builder.CloseElement(); // sa-readout-row
            __builder.CloseElement(); // root element
            __builder.AddMarkupContent(143, "\n\n\n");
            // The rules are prefixed with .sa-scope, so they apply only inside this panel and not
            // to other panels that share the sa-readout classes.
            __builder.AddMarkupContent(144, "<style>\n    /* Six groups across one line, so the panel stays as short as the mockup's - and the gap ahead of\n       each channel's own group is what separates the two halves of the legend. */\n    .sa-scope .sa-readout-row {\n        flex-wrap: nowrap;\n        gap: 6px 12px;\n    }\n\n    .sa-scope .sa-readout-row > div:nth-child(4) {\n        margin-left: 8px;\n    }\n\n    /* The values update every poll: equal-width digits and a fixed width sized for the longest value\n       (\"-1234.5 mV\" / \"-1234.5\"), so a change in length or digits does not shift the groups after it. */\n    .sa-scope .sa-readout-value {\n        font-variant-numeric: tabular-nums;\n        min-width: 6.5ch;\n    }\n\n    .sa-scope .sa-readout-row > div:nth-child(1) .sa-readout-value,\n    .sa-scope .sa-readout-row > div:nth-child(4) .sa-readout-value {\n        min-width: 9.5ch;\n    }\n</style>");
        }
    }
}
