/*
 * Shows the sine and cosine offsets of the Fine, optional Medium and Coarse channels as a table of
 * millivolt values, with a switch under it for offset compensation. The offsets are fetched
 * through AutoCalibrationClient when a ClientID first arrives. They are kept in a name-keyed
 * dictionary that the render reads, and RefreshOffsetsAsync fetches them again on demand. The
 * switch holds no state of its own: it shows OffsetsCompensated and reports changes through
 * OffsetsCompensatedChanged, leaving the value to the parent.
 */
using Frontend.Web.Clients;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Shared.Code;
using Syncfusion.Blazor.Buttons;

namespace Frontend.Web.Components.Pages.SignalAnalyzer;

/// <summary>
/// The nested attribute makes the component render interactively on the server, so the switch's
/// change event reaches OnOffsetsSwitchChanged.
/// </summary>
[SignalAnalyzer_Offsets.InteractiveServerRenderModeAttribute]
public class SignalAnalyzer_Offsets : ComponentBase
{
    private const string Styles = """
        <style>
            .sa-offsets-table {
                width: 100%;
                border-collapse: collapse;
                font-size: 13px;
                table-layout: fixed;
            }

            .sa-offsets-table th,
            .sa-offsets-table td {
                text-align: left;
                padding: 7px 6px;
                color: #1a1a2e;
            }

            .sa-offsets-table thead th {
                color: #4a4a55;
                font-weight: 600;
            }

            /* The switch that says whether the figures above are already taken out of the samples. */
            .sa-offsets-switch-row {
                display: flex;
                align-items: center;
                justify-content: space-between;
                gap: 16px;
                margin-top: 16px;
                padding-top: 16px;
                border-top: 1px solid #ececf1;
            }

            .sa-offsets-switch-label {
                font-size: 13px;
                color: #1a1a2e;
            }

            .sa-offsets-switch.e-switch-wrapper {
                border: none !important;
                box-shadow: none !important;
                outline: none !important;
            }

            .sa-offsets-switch.e-switch-wrapper .e-switch-inner.e-switch-active,
            .sa-offsets-switch.e-switch-wrapper .e-switch-inner.e-switch-active .e-switch-on {
                background-color: #029993 !important;
                border-color: #029993 !important;
            }
        </style>
        """;

    /// <summary>
    /// While this is null or empty, nothing is fetched and every cell shows "--".
    /// </summary>
    [Parameter]
    public string? ClientID { get; set; }

    /// <summary>
    /// Only decides whether the Medium row is drawn.
    /// </summary>
    [Parameter]
    public bool MediumChannelAvailable { get; set; }

    /// <summary>
    /// The component never assigns this itself, so the switch keeps showing whatever value the
    /// parent passes back after OffsetsCompensatedChanged.
    /// </summary>
    [Parameter]
    public bool OffsetsCompensated { get; set; } = true;

    [Parameter]
    public EventCallback<bool> OffsetsCompensatedChanged { get; set; }

    [Inject]
    private AutoCalibrationClient AutoCalibrationClient { get; set; } = null!;

    /// <summary>
    /// Keyed by parameter names such as "Coarse Sine Offset". Empty means not yet loaded, and
    /// OnParametersSetAsync uses that as its cue to fetch.
    /// </summary>
    private Dictionary<string, double> offsets = new();

    /// <summary>
    /// Sequence numbers are fixed literals, so the optional Medium row at 8 drops out without
    /// shifting the Coarse row at 9 or the elements after it.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "sa-panel sa-offsets");
        builder.AddMarkupContent(2, "<div class=\"sa-panel-head\"><h3 class=\"sa-panel-title\">Offset (mV)</h3></div>");

        builder.OpenElement(3, "table");
        builder.AddAttribute(4, "class", "sa-offsets-table");
        builder.AddMarkupContent(5, "<thead><tr><th></th><th>Sine</th><th>Cosine</th></tr></thead>");
        builder.OpenElement(6, "tbody");
        AddOffsetRow(builder, 7, "Fine");

        if (MediumChannelAvailable)
        {
            AddOffsetRow(builder, 8, "Medium");
        }

        AddOffsetRow(builder, 9, "Coarse");
        // Closes tbody, then table.
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "sa-offsets-switch-row");
        builder.AddMarkupContent(12, "<span class=\"sa-offsets-switch-label\">Offset Compensation</span>");
        builder.OpenComponent<SfSwitch<bool?>>(13);
        builder.AddComponentParameter(14, "CssClass", "sa-offsets-switch");
        // The cast matches the switch's bool? type parameter.
        builder.AddComponentParameter(15, "Checked", (bool?)OffsetsCompensated);
        builder.AddComponentParameter(16, "ValueChange", EventCallback.Factory.Create<ChangeEventArgs<bool?>>(this, OnOffsetsSwitchChanged));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(17, Styles);
    }

    /// <summary>
    /// The region gives each row its own sequence scope, so the inner numbers 0 to 6 can repeat
    /// across rows without clashing in diffing.
    /// </summary>
    private void AddOffsetRow(RenderTreeBuilder builder, int sequence, string channel)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "tr");
        builder.OpenElement(1, "td");
        builder.AddContent(2, channel);
        builder.CloseElement();
        builder.OpenElement(3, "td");
        // Builds the lookup key, for example "Medium" gives "Medium Sine Offset".
        builder.AddContent(4, FormatOffset(channel + " Sine Offset"));
        builder.CloseElement();
        builder.OpenElement(5, "td");
        builder.AddContent(6, FormatOffset(channel + " Cosine Offset"));
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// A null Checked value is reported as false.
    /// </summary>
    private Task OnOffsetsSwitchChanged(ChangeEventArgs<bool?> args)
        => OffsetsCompensatedChanged.InvokeAsync(args.Checked ?? false);

    protected override async Task OnParametersSetAsync()
    {
        // Fetches once. If the call returns no named parameters, the dictionary stays empty and
        // the next parameter set fetches again.
        if (!string.IsNullOrEmpty(ClientID) && offsets.Count == 0)
        {
            await RefreshOffsetsAsync();
        }
    }

    /// <summary>
    /// Public so the page can reload the figures. Exceptions from the client propagate to the
    /// caller.
    /// </summary>
    public async Task RefreshOffsetsAsync()
    {
        if (string.IsNullOrEmpty(ClientID))
        {
            return;
        }

        var parameters = await AutoCalibrationClient.GetOffsetParametersListAsync(ClientID);
        // Entries without a name are dropped. A duplicate name makes ToDictionary throw, and the
        // old dictionary is kept.
        offsets = parameters.Where(p => p.Name is not null).ToDictionary(p => p.Name!, p => p.Value);
        // Needed when a caller outside the render cycle invokes this method.
        StateHasChanged();
    }

    /// <summary>
    /// A missing name shows "--". Otherwise the value goes through ConvertCountToMilliVolt with the
    /// fixed factor, and the result is rounded to two decimals, so 1.236 shows as "1.24".
    /// </summary>
    private string FormatOffset(string name)
        => offsets.TryGetValue(name, out var value)
            ? Utilities.ConvertCountToMilliVolt(value, 0.000071806618).ToString("0.00")
            : "--";

    private sealed class InteractiveServerRenderModeAttribute : RenderModeAttribute
    {
        public override IComponentRenderMode Mode => RenderMode.InteractiveServer;
    }
}
