/*
 * Lays out a gauge card hosting Position_Main beside a side column hosting Position_Secondary,
 * both given the browser client's instance ID. It also holds a modal Options dialog with
 * Position_Settings, and a style block whose media queries scale the gauge down on short windows.
 * Initialization obtains the client ID first, because every notification it sends and every event
 * it later accepts is matched against that ID. Open requests arrive as EventNotification events;
 * only those for this client set showSettingsDialog and bump a key so a fresh settings component
 * is built. Disposal removes the subscriptions and turns back on the watchdog that initialization
 * paused.
 */
namespace Frontend.Web.Components.Pages.Position
{
    using Frontend.Web.Clients;
    using Frontend.Web.Components.Pages.Common;
    using Frontend.Web.Data;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.AspNetCore.Components.Web;
    using Shared.Code;
    using Shared.Enums;
    using Shared.Records;
    using Syncfusion.Blazor.Cards;
    using Syncfusion.Blazor.Popups;

    [Route("/position")]
    [Position.RenderModeInteractiveServer]
    public class Position : ComponentBase, IDisposable
    {
        [Inject] private ClientIdentityProvider ClientIdentityProvider { get; set; } = default!;
        [Inject] private EventNotification EventNotification { get; set; } = default!;
        [Inject] private ToastNotification ToastNotification { get; set; } = default!;
        [Inject] private UIApparence UIApparence { get; set; } = default!;
        [Inject] private PositionNotification PositionNotification { get; set; } = default!;
        [Inject] private UIState UIState { get; set; } = default!;
        [Inject] private PositionClient PositionClient { get; set; } = default!;
        /// <summary>
        /// Empty until OnInitializedAsync sets it. If GetAsync does not complete at once,
        /// ComponentBase renders once before it is assigned, so the child components may first
        /// receive an empty ClientID.
        /// </summary>
        private string clientID { get; set; } = "";
        private bool showSettingsDialog { get; set; } = false;
        /// <summary>
        /// Used as the diffing key of Position_Settings, so each increment makes Blazor discard the
        /// old settings instance and build a new one instead of reusing its state.
        /// </summary>
        private int settingsDialogInstanceKey { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The integer arguments are diffing sequence numbers. Each must stay tied to its
            // position in this method, so renumbering or reusing them changes how Blazor matches
            // old and new frames.
            builder.OpenComponent<TabTitle>(0);
            builder.CloseComponent();
            builder.AddMarkupContent(1, "\r\n\r\n");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "id", "position-panel");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "id", "position-panel-main");
            builder.OpenComponent<SfCard>(6);
            builder.AddComponentParameter(7, "CssClass", "rounded-4 dallerel-general-card");
            // The height is declared twice: a browser that does not understand dvh drops the
            // second declaration and keeps the vh one, while others use dvh, which follows the
            // visible viewport on mobile.
            builder.AddComponentParameter(8, "style", "margin-top: 0!important; height: min(722px, calc(100vh - 190px)); height: min(722px, calc(100dvh - 190px)); box-sizing: border-box;");
            builder.AddAttribute(9, "ChildContent", (RenderFragment)(cardBuilder =>
            {
                cardBuilder.OpenComponent<CardContent>(10);
                cardBuilder.AddAttribute(11, "ChildContent", (RenderFragment)(contentBuilder =>
                {
                    contentBuilder.OpenComponent<Position_Main>(12);
                    // Position_Main and Position_Secondary get the same clientID, so events they
                    // raise or filter refer to the same browser client as this page.
                    contentBuilder.AddComponentParameter(13, "ClientID", clientID);
                    contentBuilder.CloseComponent();
                }));
                cardBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(14, "\r\n    ");
            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "id", "position-panel-secondary");
            builder.OpenComponent<Position_Secondary>(17);
            builder.AddComponentParameter(18, "ClientID", clientID);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(19, "\r\n\r\n");

            builder.OpenComponent<SfDialog>(20);
            // Visible and VisibleChanged form a two-way binding: closing through the close icon
            // reports false through VisibleChanged, which keeps showSettingsDialog in step with
            // the dialog.
            builder.AddComponentParameter(21, "Visible", showSettingsDialog);
            // Created with this page as receiver, so after the callback finishes ComponentBase
            // re-renders the page, and the new Visible value reaches the dialog without an
            // explicit StateHasChanged.
            builder.AddComponentParameter(22, "VisibleChanged", EventCallback.Factory.Create<bool>(this, OnSettingsDialogVisibleChanged));
            builder.AddComponentParameter(23, "Width", "420px");
            builder.AddComponentParameter(24, "IsModal", true);
            builder.AddComponentParameter(25, "ShowCloseIcon", true);
            builder.AddComponentParameter(26, "AllowDragging", false);
            builder.AddComponentParameter(27, "Closed", EventCallback.Factory.Create<CloseEventArgs>(this, OnSettingsDialogClosed));
            builder.AddComponentParameter(28, "CssClass", "position-settings-dialog");
            builder.AddAttribute(29, "ChildContent", (RenderFragment)(dialogBuilder =>
            {
                dialogBuilder.OpenComponent<DialogTemplates>(30);
                dialogBuilder.AddAttribute(31, "Header", (RenderFragment)(headerBuilder =>
                {
                    headerBuilder.AddContent(32, "Options");
                }));
                dialogBuilder.AddAttribute(33, "Content", (RenderFragment)(bodyBuilder =>
                {
                    bodyBuilder.OpenElement(34, "div");
                    bodyBuilder.AddAttribute(35, "class", "position-settings-dialog-content");
                    // Position_Settings exists only while the dialog is shown. Closing removes it
                    // from the tree and disposes it, so nothing inside it keeps running between
                    // openings.
                    if (showSettingsDialog)
                    {
                        bodyBuilder.OpenComponent<Position_Settings>(36);
                        bodyBuilder.AddComponentParameter(37, "ClientID", clientID);
                        bodyBuilder.AddComponentParameter(38, "RenderAsCard", false);
                        // Picking a property in the settings component closes the dialog through
                        // OnPropertySelected.
                        bodyBuilder.AddComponentParameter(39, "OnPropertySelected", EventCallback.Factory.Create<string>(this, OnPropertySelected));
                        // The key changes on every opening, so even two openings inside one render
                        // cycle give distinct instances.
                        bodyBuilder.SetKey(settingsDialogInstanceKey);
                        bodyBuilder.CloseComponent();
                    }
                    bodyBuilder.CloseElement();
                }));
                dialogBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(40, "\r\n\r\n\r\n\r\n\r\n");

            builder.OpenElement(41, "style");
            // The zoom steps follow the rule in the CSS comment. Zoom 1 needs 190 + 722 = 912px,
            // hence the 911px limit; 0.9 needs 839.8px, hence 839; 0.8 needs 767.6px, hence 767. A
            // 768px-tall window matches the 911 and 839 queries but not 767, and the later rule
            // wins, giving zoom 0.8. The min-width values are roughly 656px times the zoom, for
            // example 656 × 0.8 ≈ 525.
            builder.AddMarkupContent(42, "\r\n\r\n    table, tr, td {\r\n        /* border: 1px solid #000000 !important; */\r\n    }\r\n\r\n    /* Gauge card keeps its natural width; the card column beside it shrinks with the window\r\n       (down to a readable minimum) and only wraps below the gauge on very narrow windows. */\r\n    #position-panel {\r\n        display: flex;\r\n        flex-wrap: wrap;\r\n        align-items: flex-start;\r\n        gap: 10px clamp(12px, 2vw, 50px);\r\n        padding-left: clamp(10px, 2vw, 30px);\r\n        box-sizing: border-box;\r\n    }\r\n\r\n    /* Grows with the window like the original table column did (~770px at full screen),\r\n       never narrower than the gauge + signal amplitude content. */\r\n    #position-panel-main {\r\n        flex: 1 1 656px;\r\n        min-width: 656px;\r\n        max-width: 770px;\r\n    }\r\n\r\n    #position-panel-main > .e-card {\r\n        width: 100%;\r\n    }\r\n\r\n    /* Low-resolution screens (e.g. 1366x768). The card is min(722px, 100vh - 190px) tall, but the gauge\r\n       (480px) and the signal amplitude bar (440px) have fixed sizes, so on a short window the bottom of the\r\n       card was cut. Its content is scaled to fit instead: a step of zoom z is used while\r\n       100vh >= 190px + 722px * z. The column's minimum width shrinks with it. */\r\n    @media (max-height: 911px) {\r\n        #position-main-container { zoom: 0.9; }\r\n        #position-panel-main { min-width: 590px; }\r\n    }\r\n\r\n    @media (max-height: 839px) {\r\n        #position-main-container { zoom: 0.8; }\r\n        #position-panel-main { min-width: 525px; }\r\n    }\r\n\r\n    @media (max-height: 767px) {\r\n        #position-main-container { zoom: 0.7; }\r\n        #position-panel-main { min-width: 460px; }\r\n    }\r\n\r\n    @media (max-height: 694px) {\r\n        #position-main-container { zoom: 0.6; }\r\n        #position-panel-main { min-width: 395px; }\r\n    }\r\n\r\n    @media (max-height: 622px) {\r\n        #position-main-container { zoom: 0.55; }\r\n        #position-panel-main { min-width: 360px; }\r\n    }\r\n\r\n    #position-panel-secondary {\r\n        flex: 1 1 300px;\r\n        min-width: 300px;\r\n        /* 750px cards + the card list's 10px right padding, border and scrollbar. */\r\n        max-width: 780px;\r\n    }\r\n\r\n  \r\n\r\n\r\n    #position-panel {\r\n        display: flex;\r\n        align-items: flex-start;\r\n    }\r\n\r\n    .position-page-actions {\r\n        display: flex;\r\n        justify-content: flex-end;\r\n        width: 100%;\r\n        padding-right: 24px;\r\n        margin-top: 5px;\r\n        margin-bottom: 8px;\r\n    }\r\n\r\n    .position-settings-button.e-btn,\r\n    .position-settings-button.e-css.e-btn {\r\n        min-width: 40px;\r\n        width: 40px;\r\n        height: 40px;\r\n        border-radius: 999px;\r\n        background-color: #ffffff;\r\n        border: 1px solid #d1d5db;\r\n        color: #000000;\r\n        box-shadow: 0 4px 12px rgba(0, 0, 0, 0.08);\r\n    }\r\n\r\n    .position-settings-button.e-btn:hover,\r\n    .position-settings-button.e-css.e-btn:hover {\r\n        background-color: #f5f5f5;\r\n        border-color: #bdbdbd;\r\n    }\r\n\r\n    .position-settings-dialog.e-dialog {\r\n        border-radius: 24px !important;\r\n        overflow: hidden;\r\n    }\r\n\r\n    .position-settings-dialog .e-dlg-header-content {\r\n        padding: 1.25rem 1.5rem 1rem;\r\n    }\r\n\r\n    .position-settings-dialog .e-dlg-closeicon-btn {\r\n        width: 44px !important;\r\n        height: 44px !important;\r\n        min-width: 44px !important;\r\n        min-height: 44px !important;\r\n        padding: 0 !important;\r\n        border-radius: 999px !important;\r\n        display: inline-flex !important;\r\n        align-items: center;\r\n        justify-content: center;\r\n        overflow: visible !important;\r\n        position: relative;\r\n        background-color: transparent !important;\r\n    }\r\n\r\n    .position-settings-dialog .e-dlg-closeicon-btn .e-btn-icon {\r\n        width: 16px !important;\r\n        height: 16px !important;\r\n        padding: 0 !important;\r\n        display: inline-flex !important;\r\n        align-items: center;\r\n        justify-content: center;\r\n        position: relative;\r\n        z-index: 1;\r\n        line-height: 1;\r\n    }\r\n\r\n    .position-settings-dialog .e-dlg-closeicon-btn::after {\r\n        content: \"\";\r\n        position: absolute;\r\n        width: 38px;\r\n        height: 38px;\r\n        border-radius: 999px;\r\n        background-color: transparent;\r\n        transition: background-color 0.2s ease;\r\n        pointer-events: none;\r\n    }\r\n\r\n    .position-settings-dialog .e-dlg-closeicon-btn:hover {\r\n        background-color: transparent !important;\r\n    }\r\n\r\n    .position-settings-dialog .e-dlg-closeicon-btn:hover::after {\r\n        background-color: #f3f4f6 !important;\r\n    }\r\n\r\n    .position-settings-dialog .e-dlg-content {\r\n        padding: 0 1.25rem 1.25rem !important;\r\n    }\r\n\r\n    .position-settings-dialog-content {\r\n        padding-top: 0.25rem;\r\n    }\r\n\r\n    #position-title {\r\n        font-weight: ");
            // The title's font weight, text decoration and size are spliced into the CSS text from
            // UIApparence, so #position-title follows those injected appearance values.
            builder.AddContent(43, UIApparence.GeneralTitle_FontWeight);
            builder.AddMarkupContent(44, ";\r\n        text-decoration: ");
            builder.AddContent(45, UIApparence.GeneralTitle_TextDecoration);
            builder.AddMarkupContent(46, ";\r\n        font-size: ");
            builder.AddContent(47, UIApparence.GeneralTitle_FontSize);
            // The icon font is embedded as a base64 data URL inside the @font-face rule, so the
            // e-ddb-icons class needs no separate font file.
            builder.AddMarkupContent(48, ";\r\n    }\r\n\r\n    .e-settings-icon::before {\r\n        content: '\\e799';\r\n    }\r\n\r\n    @font-face {\r\n        font-family: 'e-ddb-icons';\r\n        src: url(data:application/x-font-ttf;charset=utf-8;base64,AAEAAAAKAIAAAwAgT1MvMj0gSRoAAAEoAAAAVmNtYXDnKOeOAAABrAAAAEhnbHlmqqpk9gAAAgwAAAdYaGVhZBBZg5UAAADQAAAANmhoZWEHmAN1AAAArAAAACRobXR4KxAAAAAAAYAAAAAsbG9jYQo6DGIAAAH0AAAAGG1heHABGgCYAAABCAAAACBuYW1lOLbQ+wAACWQAAAKFcG9zdGEaRb4AAAvsAAAAnQABAAADUv9qAFoEAAAA//8D6QABAAAAAAAAAAAAAAAAAAAACwABAAAAAQAAN2QAd18PPPUACwPoAAAAANapH2MAAAAA1qkfYwAAAAAD6QPqAAAACAACAAAAAAAAAAEAAAALAIwABQAAAAAAAgAAAAoACgAAAP8AAAAAAAAAAQPqAZAABQAAAnoCvAAAAIwCegK8AAAB4AAxAQIAAAIABQMAAAAAAAAAAAAAAAAAAAAAAAAAAAAAUGZFZABA5wDnCQNS/2oAWgPqAJYAAAABAAAAAAAABAAAAAPoAAAD6AAAA+gAAAPoAAAD6AAAA+gAAAPoAAAD6AAAA+gAAAPoAAAAAAACAAAAAwAAABQAAwABAAAAFAAEADQAAAAEAAQAAQAA5wn//wAA5wD//wAAAAEABAAAAAEAAgADAAQABQAGAAcACAAJAAoAAAAAAEQBGgFoAdICGAKUAvgDNgN+A6wABAAAAAAD6QPpAAgADAAYACQAAAEUFjI2NCYiBjUzESMFDgEHLgEnPgE3HgEFFgAXNgA3JgAnBgAB1hIaEhIaEj4+AdIE9rm59gQE9rm59vxdBQEb1NQBGwUF/uXU1P7lAToOEREbERFQARq8ufYEBPa5ufYEBPa51P7lBQUBG9TUARsFBf7lAAUAAAAAA+gD6QAIABQAMwBBAIsAAAEeATI2NCYiBhcOAQcuASc+ATceASUzMh8BBwYHIycHFwcGDwEnBxcVFB8BByEuATU+AT8BDgEHBicuASc+ATceAQUUFh8BBw4BBx4BFyEXNzM1NxcWHwEHFzcXFjI/ARc3Jzc2PwEXNyc3Nj0BNycHJyYvATcnBycmLwE1IxUnJi8BNz4BNS4BJw4BApEBIzUkJDUj2gJYQkNYAgJYQ0JY/i1LT0EKAg8OASgwKAIcDgE+Cz8PAhD+lyEsA5dy+QFFODAvOUQBAmJJSmL+aSolBgduiQICTzsBVgkcAR0BGyQEGDsYBRMmEwQYOhcDIxoDOiA5Ag8/Cz4BDRsEKTApBCQqAj4EN0IGBSYqAoZkZIUBGhokJDUjIxtCWAICWEJDWAEBWLcpBwEGCTEoMQMgKgILPgwEKyUECgEsIHKWA+s7WhENDRFaO0lhAQFhSTRbIQUCHax1PE4CEBABEQEgFAJCFkMBAwMBQxZBAhMfAyI3IQUlKwQLPgsDKB8FMSkxAhYGAUEpAyoRAQUhWzRjhQIDhAAAAgAAAAADqgPpACMALwAAAQ4BBx4BFz4BNy4BJyYOARYXHgEXDgEHLgEnPgE3PgEnJiciNxEUFjI2NRE0JiIGAStufAEE97q69wQBfG4MGAwHDF5rAQTUn5/UBAFrXgwHBgkSCKQSGhISGhIDOzvNfbn3BQX3uX3NOgYHGBgGMrBrn9QEBNSfa7AyBxcMEAGM/moOEREOAZYNEhIAAwAAAAADyQPpABEAIABAAAABMzIWFx4BFQ4BByEuASc+ATcBDgEHBiInLgEnPgE3HgEFHgEfATEOAQceARchPgE3LgEnLgEvATc+ATcuAScOAQH1Vz5wLTA0ATYp/ZQpNgEDtIgBJgFRRBw6HERRAQJ1WFh1/iUBNC8GhakDAllEAmxDWgIBPjonWzIEBi80AQOZcnOYAdYsKS11Qig0AQE0KIWwBAEJRWoUCAgUakZWcgMDclc9ayUFHciLQlgCAlhCTo42Iy8LAQUlaz1xlgMDlgACAAAAAAPpAxcAEwApAAABByMmIw4BFBYyNjc0JzU3NjQmIgEUFjI2Nz4BNx4BFx4BMjY1JgAnBgACy7oBDQ4hLCxCLAEFuQkTGf0tEhsRAQT3urr3BAERGxIF/uXU1P7lAiS6BQEsQiwsIQ4NAroKGRL+9g0SEg269wQE97oNEhIN1AEbBQX+5QAAAAQAAAAAA+ID3QAIADAAQABMAAAlDgEuAT4BMhYnBwYHJwYHFwYUFwcWFzcWHwEWMj8BNjcXNjcnNjQnNyYnByYvAS4BBRUhPgE3LgEnDgEiJicOARMeARc+ATcuAScOAQOAASo+KgEqPip1BhYSJSANHwICHwwgJREWBhUvFQYWEiUgDR8CAR4MICQSFgYVLvznAiUBYU0cVDImWmVaJVpzpwN5XFt5AwN5W1x5yCEsASxCKyyVKQkPECIvGwwYDBovIg4PCSkGBikIDw8iLxoMGAwaLyMPDwkpBgFVZ1aAGSgzBx0fHx0NgQF7W3oCAnpbW3oCAnoAAgAAAAADqgPpADQAQAAAAQYUHwEwMRcWHwEeARcOAQcuASc+AT8BNjcwMTY0LwEuASIHDgEHHgEXPgE3LgEvASYnIgYnER4BMjY3ES4BIgYCkQoKBQcICwM4QgEEsIWFsAQBST8CEQcCAgEGICsQV2UBBPe6uvcEAWdZAg8SERvkASM2IwEBIzYjAxAOJw8GBwgHAiuATYSxAwOxhFKGKwENFQgRBwIUGQ08unK59wUF97lzvTwBCQEQjf6KGyMjGwF2GyMjAAADAAAAAAPpA+kACAAUACAAACUOASImNDYyFgMRDgEiJicRPgEyFgEWABc2ADcmACcGAAI0ASM2IyM2IwEBIzQjAQEjNCP90AUBG9TUARsFBf7l1NT+5esaIyM1IyMB+v7SGiIiGgEuGiIi/tvU/uUFBQEb1NQBGwUF/uUAAgAAAAAD6QNMABMAKQAAAQcmIw4BBx4BFz4BNzQnNzY0JiIFHgEyNjc+ATceARceATI2NyYAJwYAAneBEBA1RwEBRzU1RgIFghIlMv12ASM1IwEE1J+f1AQBIzUjAQX+5tXV/uYCFIEEAUc1NUYCAkY1EQ+CEzImzhsjIxuf1AQE1J8bIyMb1AEaBgb+5gAAAgAAAAAD3QPqAA0AGQAANxUhNS4BJw4BIiYnDgETHgEXPgE3LgEnDgEQA84DknEvc39zL3GS1AOac3SaAwOadHOahIKCdaMRJCgoJBGjAeF0mgMDmnR0mgICmgAAABIA3gABAAAAAAAAAAEAAAABAAAAAAABAA8AAQABAAAAAAACAAcAEAABAAAAAAADAA8AFwABAAAAAAAEAA8AJgABAAAAAAAFAAsANQABAAAAAAAGAA8AQAABAAAAAAAKACwATwABAAAAAAALABIAewADAAEECQAAAAIAjQADAAEECQABAB4AjwADAAEECQACAA4ArQADAAEECQADAB4AuwADAAEECQAEAB4A2QADAAEECQAFABYA9wADAAEECQAGAB4BDQADAAEECQAKAFgBKwADAAEECQALACQBgyBEcm9wZG93bl9tZXRyb3BSZWd1bGFyRHJvcGRvd25fbWV0cm9wRHJvcGRvd25fbWV0cm9wVmVyc2lvbiAxLjBEcm9wZG93bl9tZXRyb3BGb250IGdlbmVyYXRlZCB1c2luZyBTeW5jZnVzaW9uIE1ldHJvIFN0dWRpb3d3dy5zeW5jZnVzaW9uLmNvbQAgAEQAcgBvAHAAZABvAHcAbgBfAG0AZQB0AHIAbwBwAFIAZQBnAHUAbABhAHIARAByAG8AcABkAG8AdwBuAF8AbQBlAHQAcgBvAHAARAByAG8AcABkAG8AdwBuAF8AbQBlAHQAcgBvAHAAVgBlAHIAcwBpAG8AbgAgADEALgAwAEQAcgBvAHAAZABvAHcAbgBfAG0AZQB0AHIAbwBwAEYAbwBuAHQAIABnAGUAbgBlAHIAYQB0AGUAZAAgAHUAcwBpAG4AZwAgAFMAeQBuAGMAZgB1AHMAaQBvAG4AIABNAGUAdAByAG8AIABTAHQAdQBkAGkAbwB3AHcAdwAuAHMAeQBuAGMAZgB1AHMAaQBvAG4ALgBjAG8AbQAAAAACAAAAAAAAAAoAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAsBAgEDAQQBBQEGAQcBCAEJAQoBCwEMAARJbmZvDVVzZXJfc2V0dGluZ3MGTG9nb3V0B1Byb2ZpbGUJRGFzaGJvYXJkDlVzZXJfc2V0dGluZ3MxB0xvZ291dDEFSW5mbzEKRGFzaGJvYXJkMQ11c2VyLXByb2ZpbGUxAAAAAAA=) format('truetype');\r\n        font-weight: normal;\r\n        font-style: normal;\r\n    }\r\n\r\n    .e-ddb-icons {\r\n        font-family: 'e-ddb-icons';\r\n        speak: none;\r\n        font-size: 55px;\r\n        font-style: normal;\r\n        font-weight: normal;\r\n        font-variant: normal;\r\n        text-transform: none;\r\n        line-height: 1;\r\n        -webkit-font-smoothing: antialiased;\r\n        -moz-osx-font-smoothing: grayscale;\r\n    }\r\n\r\n    .e-open-icon::before {\r\n        content: \"\\e8d1\";\r\n    }\r\n\r\n    /* Switch Styles */\r\n    /* .content-wrapper { */\r\n    /*     margin-top: 47px; */\r\n    /* } */\r\n\r\n    /* .switch-control .heading { */\r\n    /*     text-indent: 15px; */\r\n    /*     padding: 15px 0; */\r\n    /* } */\r\n\r\n    /* .switch-control div { */\r\n    /*     display: flex; */\r\n    /*     align-items: center; */\r\n    /* } */\r\n\r\n    /* .switch-control { */\r\n    /*     margin: 0 auto; */\r\n    /*     width: 275px; */\r\n    /* } */\r\n\r\n    /*     .switch-control label { */\r\n    /*         -webkit-tap-highlight-color: transparent; */\r\n    /*         cursor: pointer; */\r\n    /*         user-select: none; */\r\n    /*         font-weight: 400; */\r\n    /*         font-size: 13px; */\r\n    /*     } */\r\n\r\n    /*     .switch-control .e-disabled { */\r\n    /*         pointer-events: none; */\r\n    /*     } */\r\n\r\n\r\n    td, th {\r\n        /* border: 1px solid #dddddd; */\r\n        /* text-align: left; */\r\n        /* ///* padding: 2px; */ */\r\n        /* ///* width: auto; */ */\r\n        /* ///* height: auto; */ */\r\n    }\r\n");
            builder.CloseElement();
        }

        protected override async Task OnInitializedAsync()
        {
            // The client ID is fetched before anything else, because the toast, the watchdog and
            // hide-home notifications, the event handlers and the reverse-rotation request all
            // depend on clientID.
            var clientIdentity = await ClientIdentityProvider.GetAsync();
            clientID = clientIdentity.InstanceId;
            ToastNotification.ClearAllOpenedToast(true);
            // The wait notice times out after 20000 ms, so it disappears after 20 seconds unless
            // it is cleared first.
            ToastNotification.ToastMsg = new ToastData()
            {
                Title = "Initialization",
                Content = "Please wait ...",
                TimeOut = 20000,
                CssClass = "e-toast-info e-toast-title",
                Icon = "e-info toast-icons",
                ShowProgressBar = true,
            };
            // The path is built from the data root, the shared separator character and the
            // position-logs folder name, so the separator matches whatever GlobalsShared defines.
            Utilities.CreateFolder(GlobalsShared.DataRootFolder + GlobalsShared.FolderSeparatorChar + GlobalsShared.PositionLogsFolder);

            // Data = false pauses the watchdog for this client only; Dispose sends Data = true for
            // the same ID, so the two calls must stay paired.
            EventNotification.NotifyOn_RunWatchDog(new PairRecord<bool>() { Id = clientID, Data = false });
            EventNotification.NotifyOn_HideHomeButton(new PairRecord<string>() { Id = clientID, Data = "Position" });

            // The handlers are attached before the awaited reverse-rotation request, so events
            // raised while that request is in flight already reach this page.
            UIState.DataChanged += StateHasChanged;
            EventNotification.ShowPositionSettingsDlg += ShowPositionSettingsDlg;
            EventNotification.ShowSettingsDialog += ShowSettingsDialog;
            int reverseRotation;
            try
            {
                // Only a thrown HttpRequestException is handled; the page then falls back to 0,
                // the same as a reply that is not 1.
                reverseRotation = await PositionClient.GetReverseRotationAsync(clientID);
            }
            catch (HttpRequestException e)
            {
                // StatusCode is nullable and is empty when no HTTP response arrived, such as on a
                // connection failure, so the logged parentheses may be blank.
                Console.WriteLine($"Position.OnInitializedAsync: GetReverseRotationAsync failed ({e.StatusCode}). Defaulting to 0.");
                reverseRotation = 0;
            }
            // Only the value 1 turns reverse rotation on. Any other value, including the 0
            // fallback, sends false, so listeners always receive an explicit state for this
            // client.
            if (reverseRotation == 1)
                EventNotification.NotifyOn_TurnOnReverseRotation(new PairRecord<bool>() { Id = clientID, Data = true });
            else
                EventNotification.NotifyOn_TurnOnReverseRotation(new PairRecord<bool>() { Id = clientID, Data = false });
            // If the shared UI state is already DroppedInPositionPageState when initialization
            // ends, the page re-renders at once instead of waiting for the next DataChanged event.
            if (UIState.CurrentState == UIStateEnums.DroppedInPositionPageState)
                await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// This overload matches the UIState.DataChanged event signature. Inside it,
        /// InvokeAsync(StateHasChanged) resolves to ComponentBase's parameterless StateHasChanged,
        /// the only overload that fits Action, so it does not call itself.
        /// </summary>
        private async void StateHasChanged(object? sender, UIStateEnums value)
        {
            // Every other UIState value is ignored, so only entering DroppedInPositionPageState
            // causes a re-render.
            if (value == UIStateEnums.DroppedInPositionPageState)
                await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Handles requests that can open or close the dialog; events for other client IDs are
        /// ignored, so another browser tab cannot toggle this page's dialog.
        /// </summary>
        private async void ShowPositionSettingsDlg(object? sender, PairRecord<bool> value)
        {
            if (value.Id == clientID)
            {
                showSettingsDialog = value.Data;
                // The key is bumped only when opening. Closing leaves it unchanged, because the
                // settings component is removed anyway.
                if (showSettingsDialog)
                    settingsDialogInstanceKey++;
                // InvokeAsync moves the re-render onto the component's dispatcher, since the event
                // may be raised from another client's or a service's thread.
                await InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Always opens the dialog for the matching client; the string Data carried by the event is
        /// not used.
        /// </summary>
        private async void ShowSettingsDialog(object? sender, PairRecord<string> value)
        {
            if (value.Id == clientID)
            {
                showSettingsDialog = true;
                settingsDialogInstanceKey++;
                await InvokeAsync(StateHasChanged);
            }
        }

        private Task OnPropertySelected(string _)
        {
            // Only the flag is cleared. The EventCallback receiver re-renders the page afterwards,
            // which hides the dialog and removes Position_Settings.
            showSettingsDialog = false;
            return Task.CompletedTask;
        }

        private Task OnSettingsDialogVisibleChanged(bool visible)
        {
            // Mirrors the value the dialog reports, so a close done inside the dialog is not
            // undone when the page next renders with a stale true.
            showSettingsDialog = visible;
            return Task.CompletedTask;
        }

        private Task OnSettingsDialogClosed(CloseEventArgs _)
        {
            showSettingsDialog = false;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Blazor disposes components through the IDisposable interface, and such calls reach this
        /// explicit implementation.
        /// </summary>
        void IDisposable.Dispose()
        {
            showSettingsDialog = false;
            // Unsubscribing from the shared services stops them from keeping this disposed page
            // alive or calling InvokeAsync on it later.
            UIState.DataChanged -= StateHasChanged;
            EventNotification.ShowPositionSettingsDlg -= ShowPositionSettingsDlg;
            EventNotification.ShowSettingsDialog -= ShowSettingsDialog;
            // Re-enables the watchdog that OnInitializedAsync paused for the same clientID, so
            // leaving the page restores it.
            EventNotification.NotifyOn_RunWatchDog(new PairRecord<bool>() { Id = clientID, Data = true });
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// RenderModeAttribute is abstract. This subclass only fixes Mode to InteractiveServer, so
        /// applying it to the class gives the page that render mode.
        /// </summary>
        private sealed class RenderModeInteractiveServerAttribute : RenderModeAttribute
        {
            public override IComponentRenderMode Mode => RenderMode.InteractiveServer;
        }
    }
}
