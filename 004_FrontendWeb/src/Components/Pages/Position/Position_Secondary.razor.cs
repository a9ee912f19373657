/*
 * Lays out the position setup cards as rows of one table inside a scrollable container, in a fixed
 * order: options, five expandable cards, the reverse rotation card, then the shaft counter. Which
 * expandable cards are open is kept for each client in a set of card titles held by
 * ManagerConfiguration. Each expandable card gets Expand from membership in that set and reports
 * clicks back through OnToggleRequested. The handler edits the set, re-renders, then saves it for
 * the client. When the client's AutoCollapse flag is on, the set holds at most one title.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Frontend.Web.Data;

//
// PROJECT:   FrontendWeb
// CLASS:     Position_Secondary.razor.cs
// LANGUAGES: C#, Blazor C#, HTML/CSHTML, CSS
// PLATFORM:  Windows & Unix
//
// DESCRIPTION:  Code-behind for the Position_Secondary Blazor component,
//               which composes secondary position configuration cards
//               (options, encoder info, record, user zero, BIT, operational
//               mode, rotation direction, shaft counter).
//

namespace Frontend.Web.Components.Pages.Position;

/// <summary>
/// Parent component containing all secondary position configuration sub-cards,
/// including options, encoder information, record position, user zero position,
/// built-in test, operational mode, rotation direction and shaft counter.
/// </summary>
public class Position_Secondary : ComponentBase
{
    //
    // Card title constants
    //
    private const string EncoderInformationCardTitle = "Encoder Information";
    /// <summary>
    /// The titles double as keys in the expanded-card set, so renaming one stops it matching titles
    /// already saved for a client.
    /// </summary>
    private const string RecordPositionCardTitle = "Record Position";
    private const string UserZeroPositionCardTitle = "User Zero Position";
    private const string BuiltInTestCardTitle = "Built-In Test";
    private const string OperationalModeCardTitle = "Operational Mode";
    private const string ShaftCounterCardTitle = "Shaft Counter";

    //
    // Layout constants
    //
    private const string CardCellStyle = "padding-top:10px!important;";

    /// <summary>
    /// The container height is capped at 722px and otherwise tracks the viewport minus 190px; the
    /// dvh line overrides the vh line where browsers support it.
    /// </summary>
    private const string ComponentStyles = @"<style>

	.UUU table, tr, td {
			/* border: 1px solid #000000!important; */
		}

    #position-secondary-container {
        display: flex;
        align-items: flex-start!important;
        /* Prevent the global page from overflowing on shorter viewports */
        height: min(722px, calc(100vh - 190px));
        height: min(722px, calc(100dvh - 190px));
        overflow-y: auto; /* vertical scroll */
        overflow-x: hidden; /* optional */
        /* border: 1px solid #ccc; */
        border: 1px solid #F2F2F8;
        padding-right: 10px;
        /* background-color: orangered; */
        /*border-radius: 25px;    */
    }

    /* Let the cards follow the column width as the window narrows. A fixed table layout keeps the
       column at the panel's width: with the default auto layout the column grows to fit its widest
       card content (the Built-In Test grid's fixed columns), and the panel's hidden x-overflow then
       cuts off the right side of every card. */
    #position-secondary-container > table {
        width: 100%;
        min-width: 0;
        table-layout: fixed;
    }

    #position-secondary-container > table > tbody > tr > td {
        min-width: 0;
        overflow: hidden;
    }

    /* Pin each card's header action (chevron / switch) to the right edge, regardless of title length. */
    #position-secondary-container .e-card-header table td:last-child {
        width: 1%;
        white-space: nowrap;
        text-align: right;
    }

</style>";

    /// <summary>
    /// Gets or sets the client ID for the manager instance.
    /// </summary>
    [Parameter] public string ClientID { get; set; } = "";

    /// <summary>
    /// Per-client configuration entry, used as the source of truth for which
    /// position cards are currently expanded <i>and</i> for the auto-collapse
    /// behavior that lets only one position card be expanded at a time.
    /// </summary>
    private HashSet<string> expandedCards => ManagerConfiguration.GetOrCreate(ClientID ?? string.Empty).ExpandedPositionCards;

    /// <inheritdoc/>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The id ties this container to the scoped rules in ComponentStyles.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "id", "position-secondary-container");
        builder.AddAttribute(2, "class", "rounded-4");
        builder.OpenElement(3, "table");

        builder.OpenElement(4, "tr");
        builder.OpenElement(5, "td");
        // The Options card is not expandable and takes no part in the expanded set; it gets fixed
        // switch parameters instead.
        builder.OpenComponent<Position_Options>(6);
        builder.AddComponentParameter(7, "ClientID", ClientID);
        builder.AddComponentParameter(8, "CardTitle", "Options");
        builder.AddComponentParameter(9, "SwitchOn", false);
        builder.AddComponentParameter(10, "SwitchDisabled", false);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        // Each helper call opens its own region, so the sequence numbers used inside the helper
        // can repeat across rows.
        AddExpandableCardRow<Position_EncoderInformation>(builder, 11, EncoderInformationCardTitle);
        AddExpandableCardRow<Position_Record>(builder, 12, RecordPositionCardTitle);
        AddExpandableCardRow<Position_UserZeroPosition>(builder, 13, UserZeroPositionCardTitle);
        AddExpandableCardRow<Position_BuiltInTest>(builder, 14, BuiltInTestCardTitle);
        AddExpandableCardRow<Position_OperationalMode>(builder, 15, OperationalModeCardTitle);

        builder.OpenElement(16, "tr");
        builder.OpenElement(17, "td");
        builder.AddAttribute(18, "style", CardCellStyle);
        // The reverse rotation card receives SwitchOn false, but its own initialization replaces
        // that with the value read for the client.
        builder.OpenComponent<Position_ReverseRotation>(19);
        builder.AddComponentParameter(20, "ClientID", ClientID);
        builder.AddComponentParameter(21, "CardTitle", "CW Rotation");
        builder.AddComponentParameter(22, "SwitchOn", false);
        builder.AddComponentParameter(23, "SwitchDisabled", false);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        // The shaft counter row reuses the helper with sequence 24, after the non-expandable
        // rotation row.
        AddExpandableCardRow<Position_ShaftCounter>(builder, 24, ShaftCounterCardTitle);

        builder.CloseElement();
        builder.CloseElement();
        // The styles are added after the container on every render, as the last frame at top
        // level.
        builder.AddMarkupContent(25, ComponentStyles);
    }

    /// <summary>
    /// Renders one table row holding an expandable position card.
    /// </summary>
    private void AddExpandableCardRow<TCard>(RenderTreeBuilder builder, int sequence, string cardTitle) where TCard : IComponent
    {
        // OpenRegion gives each row its own sequence space, so the literals 0 to 7 below do not
        // clash between rows.
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "tr");
        builder.OpenElement(1, "td");
        builder.AddAttribute(2, "style", CardCellStyle);
        builder.OpenComponent<TCard>(3);
        builder.AddComponentParameter(4, "ClientID", ClientID);
        builder.AddComponentParameter(5, "CardTitle", cardTitle);
        // Expand is true only when this card's title is in the client's set.
        builder.AddComponentParameter(6, "Expand", expandedCards.Contains(cardTitle));
        // The card reports its own title back, which is the key the handler toggles.
        builder.AddComponentParameter(7, "OnToggleRequested", EventCallback.Factory.Create<string>(this, OnCardToggleRequested));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Handles a toggle request from one of the position cards. When AutoCollapse is on, the
    /// clicked card becomes the single expanded card and every other position card is
    /// collapsed in the same render cycle; when AutoCollapse is off the click toggles that
    /// card independently. The resulting card-title set is saved for the current client.
    /// </summary>
    private async Task OnCardToggleRequested(string cardTitle)
    {
        // The flag is read on every click, so changing AutoCollapse takes effect on the next
        // toggle.
        bool autoCollapse = IsAutoCollapseEnabled();

        if (autoCollapse)
        {
            // Clicking the card that is already open closes it, leaving no card expanded.
            if (expandedCards.Contains(cardTitle))
            {
                expandedCards.Remove(cardTitle);
            }
            else
            {
                // For example, with {Record Position} open, clicking Built-In Test leaves the set
                // as {Built-In Test}.
                expandedCards.Clear();
                expandedCards.Add(cardTitle);
            }
        }
        else
        {
            // Each card toggles on its own; for example, with {Record Position} open, clicking
            // Built-In Test gives {Record Position, Built-In Test}.
            if (expandedCards.Contains(cardTitle)) expandedCards.Remove(cardTitle);
            else expandedCards.Add(cardTitle);
        }

        // Re-rendering before the save lets the cards show the new Expand values without waiting
        // on the save.
        await InvokeAsync(StateHasChanged);

        // With a blank ClientID the set is still edited and rendered, but no save is attempted.
        if (!string.IsNullOrWhiteSpace(ClientID))
        {
            await ManagerConfiguration.SaveExpandedPositionCardsAsync(ClientID);
        }
    }

    /// <summary>
    /// Whether per-client AutoCollapse is on for the current ClientID. Defaults to false when no
    /// client is selected, so each card toggles independently.
    /// </summary>
    private bool IsAutoCollapseEnabled()
    {
        // Returns early so no configuration entry is looked up or created for a blank ClientID.
        if (string.IsNullOrWhiteSpace(ClientID)) return false;
        var entry = ManagerConfiguration.GetOrCreate(ClientID);
        return entry.AutoCollapse;
    }

    /// <summary>
    /// The same service supplies both the expanded-card set and the AutoCollapse flag, and it saves
    /// the set.
    /// </summary>
    [Inject] private ManagerConfiguration ManagerConfiguration { get; set; } = null!;
}
