/*
 * Renders a fixed-width Syncfusion card whose header holds a title and a switch, and keeps that
 * switch in step with a device's reverse-rotation setting. On startup it asks the position client
 * for the stored value and maps it to the switch. A click then broadcasts the new state through
 * the event notification service and writes 1 or 0 back through the same client. The header is
 * built by a separate fragment method that the card's render tree calls into.
 */
namespace Frontend.Web.Components.Pages.Common;

using Frontend.Web.Clients;
using Frontend.Web.Data;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Shared.Records;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Cards;


[SwitchableCard.ServerRenderMode]
public class SwitchableCard : ComponentBase
{
    /// <summary>
    /// The style block is emitted as raw markup after the card, so it is global: its e-card and
    /// table rules reach every card and table on the page, not just this component.
    /// </summary>
    private const string Styles = """
<style>

    .III table, tr, td {
        /* border: 1px solid #000000 !important; */
    }
    
    .e-card .e-card-header .e-card-header-caption .e-card-header-title {
        font-size: 25px;
        line-height: 32px;
    }

    .e-card .e-card-header .e-card-header-caption .e-card-sub-title {
        font-size: 16px;
        line-height: 20px;
    }

    .e-card .e-card-content {
        padding-top: 0px;
    }
    
    .e-card-layout {
        display: flex;
        margin: auto;
        justify-content: center;
        align-items: center;
    }

    table {
        width: 100%;
    }

    .TextCenter {
        text-align: center;
    }

    .custom-card .card-header-container {
        display: flex;
        align-items: center;
        justify-content: space-between; /* pushes button to right */
        width: 100%;
    }
       
    .const-card-title {
        font-weight: Bold;
        font-size: 16px;
        font-family: 'Montserrat';
        color: black;
        width: 600px;
    }
    
    .const-card-switch .e-switch-wrapper {
        height: 70px!important;
        width: 60px;
    }

    .const-card-switch .e-switch-inner {
        height: 120%;
        width: 110%;
    }

    .const-card-switch .e-switch-handle {
        height: 18px;
        width: 18px;
    }

</style>
""";

    /// <summary>
    /// Used as the device key for both the read and the write; when blank or whitespace, the
    /// initial load is skipped and the switch starts off.
    /// </summary>
    [Parameter] public string ClientID { get; set; } = "";
    [Parameter] public string CardTitle { get; set; } = "";
    /// <summary>
    /// Overwritten in OnInitializedAsync, so a value the parent passes in is replaced by the loaded
    /// setting, or by false when nothing is loaded.
    /// </summary>
    [Parameter] public bool SwitchOn { get; set; } = false;
    [Parameter] public bool SwitchDisabled { get; set; } = false;
    [Parameter] public int CardId { get; set; }
    [Inject] private PositionClient PositionClient { get; set; } = default!;
    [Inject] private EventNotification EventNotification { get; set; } = default!;
    [Inject] private ClientIdentityProvider ClientIdentityProvider { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "style", "width: 750px;");
        builder.OpenComponent<SfCard>(2);
        builder.AddComponentParameter(3, "CssClass", "rounded-4");
        builder.AddComponentParameter(4, "style", "background-color: #E9E9F0;");
        // The card body is an empty div; all visible content lives in the header fragment rendered
        // by RenderHeader.
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(cardBuilder =>
        {
            cardBuilder.OpenComponent<CardHeader>(6);
            cardBuilder.AddAttribute(7, "ChildContent", (RenderFragment)RenderHeader);
            cardBuilder.CloseComponent();
            cardBuilder.OpenComponent<CardContent>(8);
            cardBuilder.AddAttribute(9, "ChildContent", (RenderFragment)(contentBuilder =>
            {
                contentBuilder.AddMarkupContent(10, "<div></div>");
            }));
            cardBuilder.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(11, Styles);
    }

    private void RenderHeader(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "table");
        builder.AddAttribute(1, "class", "III");
        builder.AddAttribute(2, "style", "height: 34px!important;");
        builder.OpenElement(3, "tr");
        builder.OpenElement(4, "td");
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "const-card-title");
        builder.AddContent(7, CardTitle);
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(8, "td");
        builder.OpenComponent<SfSwitch<bool>>(9);
        builder.AddComponentParameter(10, "CssClass", "const-card-switch");
        builder.AddComponentParameter(11, "style", "margin-top: 5px;");
        // Every click calls OnSwitchValueChange with a fixed true, so that method's null check on
        // its argument never stops it; the direction is decided from SwitchOn, not from this
        // argument.
        builder.AddComponentParameter(12, "onclick",
            EventCallback.Factory.Create<MouseEventArgs>(this, () => OnSwitchValueChange(true)));
        builder.AddComponentParameter(13, "Disabled", SwitchDisabled);
        builder.AddComponentParameter(14, "Checked", SwitchOn);
        // CheckedChanged and CheckedExpression together give the same two-way binding of SwitchOn
        // that @bind-Checked would generate in markup.
        builder.AddComponentParameter(15, "CheckedChanged",
            EventCallback.Factory.Create<bool>(this, (bool value) => { SwitchOn = value; }));
        builder.AddComponentParameter(16, "CheckedExpression",
            (System.Linq.Expressions.Expression<Func<bool>>)(() => SwitchOn));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    protected override async Task OnInitializedAsync()
    {
        // Starts at 0 so a blank ClientID or a failed request both leave the switch off.
        var reverseRotationStatus = 0;
        if (!string.IsNullOrWhiteSpace(ClientID))
        {
            try
            {
                reverseRotationStatus = await PositionClient.GetReverseRotationAsync(ClientID);
            }
            catch (HttpRequestException httpEx)
            {
                // Client may be restarting or not yet registered
                // Default to 0 (forward rotation) until assignment succeeds
                Console.WriteLine($"SwitchableCard.OnInitializedAsync: GetReverseRotationAsync failed ({httpEx.StatusCode}). Defaulting to 0.");
            }
        }

        // Only a status of exactly 1 turns the switch on; 0 and any other returned value turn it
        // off.
        if (reverseRotationStatus == 1)
        {
            SwitchOn = true;
        }
        else
        {
            SwitchOn = false;
        }
        await InvokeAsync(StateHasChanged);
    }

    private async Task OnSwitchValueChange(bool? args)
    {
        bool result = false;
        if (args == null || ClientID == null) return;

        // SwitchOn false sends true and stores 1; SwitchOn true sends false and stores 0. The
        // notification is raised before the save is awaited, so listeners hear the change even if
        // the save then throws or returns false.
        if (!SwitchOn)
        {
            EventNotification.NotifyOn_TurnOnReverseRotation(new PairRecord<bool>
            {
                Id = ClientID,
                Data = true
            });
            result = await PositionClient.SetReverseRotationAsync(ClientID, 1);
        }
        else
        {
            EventNotification.NotifyOn_TurnOnReverseRotation(new PairRecord<bool>
            {
                Id = ClientID,
                Data = false
            });
            result = await PositionClient.SetReverseRotationAsync(ClientID, 0);
        }
    }

    /// <summary>
    /// Applied to the class above, so the component runs in interactive server mode and its switch
    /// events reach this code over the server connection.
    /// </summary>
    private sealed class ServerRenderModeAttribute : RenderModeAttribute
    {
        public override IComponentRenderMode Mode => RenderMode.InteractiveServer;
    }
}
