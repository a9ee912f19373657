/*
 * Renders a collapsible Syncfusion card for one encoder, identified by ClientID, showing its
 * shaft-counter type, counter width and value range, with the render tree built by hand in C#. The
 * card never expands or collapses itself. Clicks only raise OnToggleRequested, and the incoming
 * Expand parameter drives both the body and the header styling through SetExpandedState. On start
 * it reads the unit from config and subscribes to unit and encoder-information events. Once the
 * encoder's information is known, it derives the family and fetches the multi-turn model a single
 * time. Whenever multi-turn display turns on, it broadcasts a notification keyed by ClientID so
 * other panels can react.
 */
using Frontend.Web.Clients;
using Frontend.Web.Data;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Shared.Enums;
using Shared.Models;
using Shared.Records;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Cards;
using Syncfusion.Blazor.Popups;

namespace Frontend.Web.Components.Pages.Position
{
    public class Position_ShaftCounter : ComponentBase, IDisposable
    {
        /// <summary>
        /// Fetches the multi-turn model for an encoder; it is called at most once per component
        /// because of multiTurnStatusLoaded.
        /// </summary>
        [Inject] PositionClient PositionClient { get; set; } = null!;
        [Inject] ToastNotification ToastNotification { get; set; } = null!;
        [Inject] ConfigService ConfigService { get; set; } = null!;
        /// <summary>
        /// Holds the per-encoder information in Dic keyed by ClientID; the family check and the
        /// multi-turn load both wait until it has an entry.
        /// </summary>
        [Inject] ManagerEncoderInformation ManagerEncoderInformation { get; set; } = null!;
        [Inject] EventNotification EventNotification { get; set; } = null!;
        [Parameter] public bool Expand { get; set; } = false;
        /// <summary>
        /// Identifies the encoder; it must match EncoderInformationModel.Id for events to be
        /// handled, and when blank no notifications are sent at all.
        /// </summary>
        [Parameter] public string ClientID { get; set; } = "";
        [Parameter] public string CardTitle { get; set; } = "Shaft Counter";
        /// <summary>
        /// Receives CardTitle, not displayTitle, so the parent identifies the card by its
        /// configured title even when a VLM-60 shows "Multi-Turn Counter".
        /// </summary>
        [Parameter] public EventCallback<string> OnToggleRequested { get; set; }

        /// <summary>
        /// The expanded card shows the up chevron and the collapsed card the down chevron;
        /// SetExpandedState picks one.
        /// </summary>
        string closeIcon = "bi bi-chevron-up";
        string openIcon = "bi bi-chevron-down";
        private string expandIcon { get; set; } = "";
        string closeBackgroundColor = "background-color: #E9E9F0;";
        string openBackgroundColor = "background-color: white;";
        private string expandBackgroundColor { get; set; } = "";
        private string expandButtonCss { get; set; } = "e-flat icon-only-btn";

        private string unitStr { get; set; } = "##.## Degrees";
        private double step { get; set; } = 0.01;
        private AppConfig config = new AppConfig();
        /// <summary>
        /// Mirrors what was last broadcast through NotifyOn_ShowPositionMultiTurnInformation for
        /// this encoder.
        /// </summary>
        private bool isMultiTurnSwitchOn { get; set; }
        private bool isVlm60 { get; set; }
        private string displayTitle => isVlm60 ? "Multi-Turn Counter" : CardTitle;
        private bool isMultiTurnEncoder { get; set; }
        /// <summary>
        /// Hardware takes precedence, so a VLM-60 reads "Hardware" even if the fetched model also
        /// reports Exists.
        /// </summary>
        private string multiTurnType => isVlm60 ? "Hardware" : (isMultiTurnEncoder ? "Software" : "None");
        private bool isMultiTurnActive => isVlm60 || isMultiTurnEncoder;
        /// <summary>
        /// Set the first time VLM-60 defaults are applied, so the forced switch-on and its
        /// broadcast happen once even though ApplyFamilyDefaults runs on every parameter update.
        /// </summary>
        private bool familyDefaultsApplied;
        /// <summary>
        /// Set before the fetch is awaited, so a second caller arriving mid-request returns early;
        /// a null result is therefore not retried.
        /// </summary>
        private bool multiTurnStatusLoaded;
        /// <summary>
        /// Stays null unless the fetched model reports Supported, which makes size and range show
        /// "NA".
        /// </summary>
        private int? counterRotationBits;
        private string counterRotationSize => isMultiTurnActive && counterRotationBits is { } _b ? $"{_b} bit" : "NA";
        /// <summary>
        /// The range is 0 to 2^bits - 1; for example, 12 bits gives "0 - 4095" and 16 bits gives "0
        /// - 65535".
        /// </summary>
        private string counterRotationRange => isMultiTurnActive && counterRotationBits is { } _b ? $"0 - {((1 << _b) - 1)}" : "NA";
        private string typeTooltip => isVlm60 ? "Hardware type: the Multi-Turn Counter count is retained by the encoder even when disconnected."
                                     : (isMultiTurnEncoder ? "At the software type, the value will reset when disconnected." : "This encoder does not support Shaft-Counter.");

        private const string StyleMarkup = """
<style>
    .III table, tr, td {
        /* border: 1px solid #000000 !important; */
    }

    .parameter-panel {
        padding: 10px;
        width: 100%;
        border: 1px solid gainsboro;
    }

    .parameter-title {
        padding-top: 10px;
        padding-left: 20px;
        color: gray;
        font-family: 'Montserrat';
        font-size: 11px;
        font-weight: 500;
        cursor: default;
    }

    .parameter-value {
        color: black;
        font-family: 'Montserrat';
        font-size: 16px;
        font-weight: 500;
        padding-left: 20px;
        cursor: default;
    }

    .multi-turn-switch-row {
        display: flex;
        align-items: center;
        gap: 12px;
        padding-left: 20px;
        padding-top: 10px;
    }

    .multi-turn-switch-title {
        padding-left: 0 !important;
        padding-top: 0 !important;
    }

    .use-multi-turn--switch.e-switch-wrapper {
        border: none !important;
        box-shadow: none !important;
        outline: none !important;
    }

    .use-multi-turn--switch.e-switch-wrapper .e-switch-inner.e-switch-active,
    .use-multi-turn--switch.e-switch-wrapper .e-switch-inner.e-switch-active .e-switch-on {
        background-color: #029993 !important;
        border-color: #029993 !important;
    }

    /* Disabled (VLM-60 hardware multi-turn): show a greyed, locked look even while on. */
    .use-multi-turn--switch.e-switch-wrapper.e-switch-disabled {
        opacity: 0.6;
        cursor: not-allowed !important;
    }

    .use-multi-turn--switch.e-switch-wrapper.e-switch-disabled .e-switch-inner.e-switch-active,
    .use-multi-turn--switch.e-switch-wrapper.e-switch-disabled .e-switch-inner.e-switch-active .e-switch-on {
        background-color: #9d9d9d !important;
        border-color: #9d9d9d !important;
    }

    .use-multi-turn--switch.e-switch-wrapper.e-switch-disabled .e-switch-handle {
        background-color: #f0f0f0 !important;
    }

    .icon-only-btn.e-btn,
    .icon-only-btn.e-btn.e-flat {
        width: 32px;
        height: 32px;
        min-width: 32px;
        padding: 0 !important;
        display: inline-flex !important;
        align-items: center !important;
        justify-content: center !important;
        border: none !important;
        border-radius: 50% !important;
        background-color: transparent !important;
        box-sizing: border-box;
        line-height: 1 !important;
    }

    .icon-only-btn.e-btn .e-btn-icon {
        margin: 0 !important;
        padding: 0 !important;
        width: auto !important;
        line-height: 1 !important;
    }

    .icon-only-btn.icon-only-btn-expanded.e-btn,
    .icon-only-btn.icon-only-btn-expanded.e-btn.e-flat {
        background-color: transparent !important;
    }
</style>
""";

        /// <summary>
        /// Sequence numbers restart inside each RenderFragment and must stay constant literals so
        /// the diffing algorithm can match elements between renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "expandable-panel");
            builder.AddAttribute(2, "style", "width: 100%; max-width: 750px;");
            builder.OpenComponent<SfCard>(3);
            builder.AddComponentParameter(4, "CssClass", "rounded-4");
            // The background style comes from SetExpandedState: grey while collapsed and white
            // while expanded.
            builder.AddComponentParameter(5, "style", expandBackgroundColor);
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(card =>
            {
                card.OpenComponent<CardHeader>(7);
                card.AddAttribute(8, "ChildContent", (RenderFragment)BuildHeader);
                card.CloseComponent();
                card.OpenComponent<CardContent>(9);
                card.AddAttribute(10, "ChildContent", (RenderFragment)BuildContent);
                card.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(11, StyleMarkup);
        }

        private void BuildHeader(RenderTreeBuilder header)
        {
            header.OpenElement(0, "table");
            header.AddAttribute(1, "class", "III");
            header.OpenElement(2, "tr");
            header.OpenElement(3, "td");
            // Clicking the title can only request expansion, because HeaderTitleClick ignores
            // clicks while expanded; the pointer cursor is shown only in that collapsed state.
            header.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HeaderTitleClick));
            header.AddAttribute(5, "style", Expand ? "" : "cursor: pointer;");
            header.OpenElement(6, "div");
            header.AddAttribute(7, "class", "expandable-card-title " + (Expand ? "expandable-card-title-expanded" : ""));
            header.AddContent(8, displayTitle);
            header.CloseElement();
            header.CloseElement();
            header.OpenElement(9, "td");
            header.OpenComponent<SfButton>(10);
            header.AddComponentParameter(11, "CssClass", expandButtonCss);
            header.AddComponentParameter(12, "IconCss", expandIcon);
            // The chevron button asks the parent to toggle in either direction.
            header.AddComponentParameter(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ExpandHandler));
            header.CloseComponent();
            header.CloseElement();
            header.CloseElement();
            header.CloseElement();
        }

        private void BuildContent(RenderTreeBuilder content)
        {
            // A collapsed card renders an empty CardContent, so the rows below exist only while
            // Expand is true.
            if (!Expand)
                return;

            content.OpenElement(0, "div");
            content.AddAttribute(1, "class", "rounded-4 parameter-panel");
            content.OpenElement(2, "table");
            content.AddAttribute(3, "style", "width: 100%; margin-bottom: 10px;");

            content.OpenElement(4, "tr");
            content.OpenElement(5, "td");
            content.OpenComponent<SfTooltip>(6);
            // The tooltip wraps the whole Type cell and explains the hardware, software or none
            // case shown in it.
            content.AddComponentParameter(7, "Content", typeTooltip);
            content.AddComponentParameter(8, "CssClass", "dallerel-tooltip");
            content.AddAttribute(9, "ChildContent", (RenderFragment)(tooltip =>
            {
                tooltip.OpenElement(10, "div");
                tooltip.AddMarkupContent(11, "<div class=\"parameter-title\">Type</div>");
                tooltip.OpenElement(12, "div");
                tooltip.AddAttribute(13, "class", "parameter-value");
                tooltip.AddContent(14, multiTurnType);
                tooltip.CloseElement();
                tooltip.CloseElement();
            }));
            content.CloseComponent();
            content.CloseElement();
            content.CloseElement();

            content.OpenElement(15, "tr");
            content.OpenElement(16, "td");
            content.AddMarkupContent(17, "<div class=\"parameter-title\">Counter Rotation Size</div>");
            content.OpenElement(18, "div");
            content.AddAttribute(19, "class", "parameter-value");
            content.AddContent(20, counterRotationSize);
            content.CloseElement();
            content.CloseElement();
            content.CloseElement();

            content.OpenElement(21, "tr");
            content.OpenElement(22, "td");
            content.AddMarkupContent(23, "<div class=\"parameter-title\">Counter Rotation Range</div>");
            content.OpenElement(24, "div");
            content.AddAttribute(25, "class", "parameter-value");
            content.AddContent(26, counterRotationRange);
            content.CloseElement();
            content.CloseElement();
            content.CloseElement();

            content.CloseElement();
            content.CloseElement();
        }

        protected override async Task OnInitializedAsync()
        {
            // Config must be loaded before SetUnit, because the initial unit comes from
            // config.Unit.
            await LoadConfig();
            SetUnit(((PositionUnit)config.Unit));

            // Subscribe unit change notifications
            EventNotification.ChangeUnit += ChangeUnit;
            // Subscribing before the multi-turn load means encoder information that arrives during
            // the awaited fetch still reaches OnNewEncoderInformation.
            EventNotification.NewEncoderInformation += OnNewEncoderInformation;
            ApplyFamilyDefaults();
            SetExpandedState(Expand);
            // This does nothing if the encoder's information is not yet registered; the
            // NewEncoderInformation handler retries the load when it arrives.
            await LoadMultiTurnStatus();
        }

        /// <summary>
        /// Events for other encoders are ignored. StateHasChanged goes through InvokeAsync because
        /// the event may be raised outside the component's dispatcher. Nothing awaits this handler,
        /// so a failed load is caught and logged.
        /// </summary>
        private async void OnNewEncoderInformation(object? sender, global::Shared.Models.EncoderInformationModel model)
        {
            if (model.Id == ClientID)
            {
                // A failed load (the back end answering 500 while connecting, or gone) is logged
                // here instead of ending the process.
                try
                {
                    ApplyFamilyDefaults();
                    await LoadMultiTurnStatus();
                    await InvokeAsync(StateHasChanged);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ClientID + ": OnNewEncoderInformation error: " + ex.Message);
                }
            }
        }

        private async Task LoadMultiTurnStatus()
        {
            if (multiTurnStatusLoaded || string.IsNullOrWhiteSpace(ClientID)) return;
            // Leaving multiTurnStatusLoaded false here lets a later NewEncoderInformation event
            // try again.
            if (!ManagerEncoderInformation.IsEncoderInformationExist(ClientID)) return;
            multiTurnStatusLoaded = true;
            var info = await PositionClient.GetMultiTurnModelAsync(ClientID);
            if (info == null) return;
            isMultiTurnEncoder = info.Exists;
            // The Size from the model is cast to an int bit count; it is kept only when the model
            // says the counter is supported.
            if (info.Supported) counterRotationBits = (int)info.Size;

            // A multi-turn encoder starts with the shaft-counter display switched on.
            if (info.Exists)
            {
                isMultiTurnSwitchOn = true;
                EventNotification.NotifyOn_ShowPositionMultiTurnInformation(new PairRecord<bool>() { Id = ClientID, Data = true });
            }
        }

        /// <summary>
        /// Parent-driven changes to Expand or ClientID arrive here, so the family check and the
        /// header visuals are refreshed on every parameter set.
        /// </summary>
        protected override void OnParametersSet()
        {
            ApplyFamilyDefaults();
            SetExpandedState(Expand);
        }

        private void ApplyFamilyDefaults()
        {
            // isVlm60 is recomputed only when information exists; otherwise the previous value is
            // kept. The comparison trims spaces and ignores case, so " vlm-60 " also matches.
            if (!string.IsNullOrWhiteSpace(ClientID) && ManagerEncoderInformation.IsEncoderInformationExist(ClientID))
            {
                var family = ManagerEncoderInformation.Dic[ClientID].Family ?? "";
                isVlm60 = family.Trim().Equals("VLM-60", StringComparison.OrdinalIgnoreCase);
            }

            if (isVlm60 && !familyDefaultsApplied)
            {
                familyDefaultsApplied = true;
                isMultiTurnSwitchOn = true;
                // Only a VLM-60 reaches this point, and only once per component instance.
                if (!string.IsNullOrWhiteSpace(ClientID))
                    EventNotification.NotifyOn_ShowPositionMultiTurnInformation(new PairRecord<bool>() { Id = ClientID, Data = true });
            }
        }

        private async Task ExpandHandler()
        {
            // Without a bound handler, clicks have no effect, because only the parent can change
            // Expand.
            if (OnToggleRequested.HasDelegate)
            {
                await OnToggleRequested.InvokeAsync(CardTitle);
            }
        }

        private async Task HeaderTitleClick()
        {
            if (!Expand)
            {
                await ExpandHandler();
            }
        }



        /// <summary>
        /// Touches only styling fields; whether the body renders depends directly on Expand in
        /// BuildContent.
        /// </summary>
        private void SetExpandedState(bool isExpanded)
        {
            expandIcon = isExpanded ? closeIcon : openIcon;
            expandBackgroundColor = isExpanded ? openBackgroundColor : closeBackgroundColor;
            expandButtonCss = isExpanded
                ? "e-flat icon-only-btn icon-only-btn-expanded"
                : "e-flat icon-only-btn";
        }

        private async Task OnMultiTurnChanged(Syncfusion.Blazor.Buttons.ChangeEventArgs<bool?> args)
        {
            if (string.IsNullOrWhiteSpace(ClientID))
                return;

            // A null Checked value is treated as off.
            isMultiTurnSwitchOn = args.Checked ?? false;

            // The new state is broadcast before the re-render, in both directions, so listening
            // panels hide or show multi-turn data to match the switch.
            EventNotification.NotifyOn_ShowPositionMultiTurnInformation(new PairRecord<bool>() { Id = ClientID, Data = isMultiTurnSwitchOn });

            if (isMultiTurnSwitchOn)
            {
                ToastNotification.ToastDebugMsg = new ToastData()
                {
                    Title = "Jordan:",
                    Content = "Not implemented yet.",
                    TimeOut = 0,
                    CssClass = "e-toast-debug",
                    Icon = "e-success toast-icons"
                };
            }

            await InvokeAsync(StateHasChanged);
        }

        private async Task LoadConfig()
        {
            config = await ConfigService.LoadAsync();
        }

        /// <summary>
        /// Raised by EventNotification when the position unit changes elsewhere.
        /// </summary>
        private void ChangeUnit(object? sender, PositionUnit value)
        {
            SetUnit(value);
        }

        /// <summary>
        /// Maps a unit to a display format and a step size. RadiansRatio uses one decimal with step
        /// 0.1, and every other value uses two decimals with step 0.01. It is async void so it can
        /// run from both the event handler and initialization; the re-render goes through
        /// InvokeAsync.
        /// </summary>
        private async void SetUnit(PositionUnit value)
        {
            switch (value)
            {
                case PositionUnit.Degree:
                    unitStr = "##.## Degrees";
                    step = 0.01;
                    break;
                case PositionUnit.Radian:
                    unitStr = "##.## Degrees";
                    step = 0.01;
                    break;
                case PositionUnit.MicroRadian:
                    unitStr = "##.# μRadian";
                    step = 0.1;
                    break;
                default:
                    unitStr = "##.## Degrees";
                    step = 0.01;
                    break;
            }

            await InvokeAsync(StateHasChanged);
        }

        private void OnButtonSet()
        {
            if (!string.IsNullOrWhiteSpace(ClientID))
                EventNotification.NotifyOn_ShowUserZeroPositionDlg(new PairRecord<bool>() { Id = ClientID, Data = false });
        }
        private void OnButtonReset()
        {
            if (!string.IsNullOrWhiteSpace(ClientID))
                EventNotification.NotifyOn_ShowUserZeroPositionDlg(new PairRecord<bool>() { Id = ClientID, Data = false });
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Runs when the component is disposed through IDisposable. It detaches both handlers added
        /// in OnInitializedAsync so EventNotification no longer holds or calls this instance.
        /// </summary>
        void IDisposable.Dispose()
        {
            // Unsubscribe from events
            EventNotification.ChangeUnit -= ChangeUnit;
            EventNotification.NewEncoderInformation -= OnNewEncoderInformation;
        }
    }
}
