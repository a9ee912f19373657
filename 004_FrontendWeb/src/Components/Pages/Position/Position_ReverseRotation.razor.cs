/*
 * Renders a card whose header holds a title and an on/off switch for the motor's reverse rotation,
 * building the markup by hand with a RenderTreeBuilder. On initialization it reads the current
 * setting for ClientID through PositionClient, where 1 means on and any other value or a failed
 * request means off, and broadcasts that state through EventNotification. When the operator flips
 * the switch, the new state is broadcast twice, once as the current state and once as a user
 * toggle. It is then written back as 1 or 0, and a warning toast asks for recalibration. The
 * inline style block is emitted after the card on every render.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Cards;
using Frontend.Web.Data;
using Frontend.Web.Clients;

//
// PROJECT:   FrontendWeb
// CLASS:     Position_ReverseRotation.razor.cs
// LANGUAGES: C#, Blazor C#, HTML/CSHTML, CSS
// PLATFORM:  Windows & Unix
//
// DESCRIPTION:  Code-behind for the Position_ReverseRotation Blazor component,
//               which provides a Syncfusion card with a toggle switch for
//               controlling motor reverse rotation direction.
//

namespace Frontend.Web.Components.Pages.Position;

/// <summary>
/// Syncfusion card component with a toggle switch for enabling/disabling
/// motor reverse rotation direction on a client manager.
/// </summary>
[InteractiveServerRenderMode]
public class Position_ReverseRotation : ComponentBase
{
    //
    // Styles
    //
    private const string ComponentStyles = @"<style>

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
        font-weight: 500;
        font-size: 16px;
        font-family: 'Montserrat';
		color: black;
		width: 100%;
    }
    
    .const-card-switch.e-switch-wrapper {
        border: none !important;
        box-shadow: none !important;
        outline: none !important;
    }

    .const-card-switch.e-switch-wrapper .e-switch-inner.e-switch-active,
    .const-card-switch.e-switch-wrapper .e-switch-inner.e-switch-active .e-switch-on {
        background-color: #029993 !important;
        border-color: #029993 !important;
    }

</style>";

    //
    // Properties
    //

    /// <summary>
    /// Gets or sets the client ID for the manager instance.
    /// </summary>
    [Parameter] public string ClientID { get; set; } = "";

    /// <summary>
    /// Gets or sets the card title displayed in the header.
    /// </summary>
    [Parameter] public string CardTitle { get; set; } = "";

    /// <summary>
    /// Gets or sets the initial toggle switch state.
    /// </summary>
    [Parameter] public bool SwitchOn { get; set; }

    /// <summary>
    /// Gets or sets whether the toggle switch is disabled.
    /// </summary>
    [Parameter] public bool SwitchDisabled { get; set; }

    /// <summary>
    /// Gets or sets the card identifier.
    /// </summary>
    [Parameter] public int CardId { get; set; }

    /// <summary>
    /// Assigning a new ToastData to ToastMsg is how this component raises its recalibration
    /// warning.
    /// </summary>
    [Inject] private ToastNotification ToastNotification { get; set; } = null!;

    /// <summary>
    /// Reverse rotation is read and written here as an integer, with 1 meaning the switch is on.
    /// </summary>
    [Inject] private PositionClient PositionClient { get; set; } = null!;

    /// <summary>
    /// Receives both the plain state notification and the user-toggle notification, each keyed by
    /// ClientID.
    /// </summary>
    [Inject] private EventNotification EventNotification { get; set; } = null!;

    [Inject] private ClientIdentityProvider ClientIdentityProvider { get; set; } = null!;

    /// <inheritdoc/>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed literals, so Blazor's diff can match each frame across
        // renders; they must stay constant for each call site.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "style", "width: 100%; max-width: 750px;");
        builder.OpenComponent<SfCard>(2);
        builder.AddComponentParameter(3, "CssClass", "rounded-4");
        builder.AddComponentParameter(4, "style", "background-color: #E9E9F0;");
        // The card body is passed as a RenderFragment lambda. The header and content are further
        // nested fragments, each written through its own builder.
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(cardBuilder =>
        {
            cardBuilder.OpenComponent<CardHeader>(6);
            cardBuilder.AddAttribute(7, "ChildContent", (RenderFragment)(headerBuilder =>
            {
                headerBuilder.OpenElement(8, "table");
                headerBuilder.AddAttribute(9, "class", "III");
                headerBuilder.AddAttribute(10, "style", "height: 34px!important;");
                headerBuilder.OpenElement(11, "tr");

                headerBuilder.OpenElement(12, "td");
                headerBuilder.OpenElement(13, "div");
                headerBuilder.AddAttribute(14, "class", "const-card-title");
                headerBuilder.AddContent(15, CardTitle);
                headerBuilder.CloseElement();
                headerBuilder.CloseElement();

                headerBuilder.OpenElement(16, "td");
                // The switch is typed as bool?, so Checked is cast to a nullable value and
                // ValueChange receives ChangeEventArgs<bool?>.
                headerBuilder.OpenComponent<SfSwitch<bool?>>(17);
                headerBuilder.AddComponentParameter(18, "CssClass", "const-card-switch");
                headerBuilder.AddComponentParameter(19, "Checked", (bool?)SwitchOn);
                // Creating the callback with this as receiver makes the component re-render after
                // OnSwitchValueChange completes.
                headerBuilder.AddComponentParameter(20, "ValueChange", EventCallback.Factory.Create<ChangeEventArgs<bool?>>(this, OnSwitchValueChange));
                headerBuilder.AddComponentParameter(21, "Disabled", SwitchDisabled);
                headerBuilder.CloseComponent();
                headerBuilder.CloseElement();

                headerBuilder.CloseElement();
                headerBuilder.CloseElement();
            }));
            cardBuilder.CloseComponent();

            cardBuilder.OpenComponent<CardContent>(22);
            cardBuilder.AddAttribute(23, "ChildContent", (RenderFragment)(contentBuilder =>
            {
                // The card body is an empty placeholder; all interaction lives in the header.
                contentBuilder.AddMarkupContent(24, "<div></div>");
            }));
            cardBuilder.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
        // This is a plain style element, so its rules apply to the whole page and are not limited
        // to this card.
        builder.AddMarkupContent(25, ComponentStyles);
    }

    /// <inheritdoc/>
    protected override async Task OnInitializedAsync()
    {
        // Starting at 0 means the switch shows off when there is no client or the read fails.
        var reverseRotationStatus = 0;

        // A blank ClientID skips the read entirely and leaves the status at 0.
        if (!string.IsNullOrWhiteSpace(ClientID))
        {
            try
            {
                // The switch is only seeded here, so a transient API failure must not blank the page.
                reverseRotationStatus = await PositionClient.GetReverseRotationAsync(ClientID);
            }
            catch (HttpRequestException ex)
            {
                // Only HttpRequestException is caught; any other exception still propagates out of
                // initialization. StatusCode can be null when no response was received.
                Console.WriteLine($"Position_ReverseRotation.OnInitializedAsync: GetReverseRotationAsync failed ({ex.StatusCode}). Defaulting to 0.");
            }
        }

        // Only exactly 1 turns the switch on; for example 2 or -1 both give false.
        SwitchOn = reverseRotationStatus == 1;

        // Listeners are only told the state when there is a real client to attach it to.
        if (!string.IsNullOrWhiteSpace(ClientID))
        {
            EventNotification.NotifyOn_TurnOnReverseRotation(new Shared.Records.PairRecord<bool> { Id = ClientID, Data = SwitchOn });
        }

        // Re-renders so the switch reflects the fetched value rather than the parameter passed in
        // by the parent.
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Handles the toggle switch state change event.
    /// </summary>
    /// <param name="args">The change event arguments containing the new switch state.</param>
    private async Task OnSwitchValueChange(ChangeEventArgs<bool?> args)
    {
        // Only null stops the handler; an empty or blank ClientID still goes through to the
        // notifications and the write.
        if (ClientID == null) return;

        // A null Checked value is treated as off.
        SwitchOn = args.Checked ?? false;

        // Both notifications go out before the write, so listeners see the change even if
        // SetReverseRotationAsync later throws.
        EventNotification.NotifyOn_TurnOnReverseRotation(new Shared.Records.PairRecord<bool> { Id = ClientID, Data = SwitchOn });
        EventNotification.NotifyOn_UserToggledReverseRotation(new Shared.Records.PairRecord<bool> { Id = ClientID, Data = SwitchOn });

        // Sends 1 for on and 0 for off. If this call throws, the toast below is never set.
        await PositionClient.SetReverseRotationAsync(ClientID, SwitchOn ? 1 : 0);

        // Warn the operator that recalibration is needed after every direction change.
        ToastNotification.ToastMsg = new ToastData
        {
            Content = "Please calibrate after rotation direction change.",
            TimeOut = 5000,
            CssClass = "e-toast-warning",
            Icon = "e-warning toast-icons"
        };
    }

    /// <summary>
    /// Renders the component in interactive server mode.
    /// </summary>
    private sealed class InteractiveServerRenderModeAttribute : RenderModeAttribute
    {
        /// <summary>
        /// Fixes this component to interactive server rendering, which the switch's server-side
        /// event handler needs.
        /// </summary>
        public override IComponentRenderMode Mode => RenderMode.InteractiveServer;
    }
}
