/*
 * Draws a header strip with three icons: the device link, internet reachability and the user's
 * role, each with a hover tooltip. On initialization it subscribes to three EventNotification
 * events and fills ClientID from ClientIdentityProvider when no parameter was given. It then loads
 * the profile from ConfigService, reads the device link from ManagerConnectionInformation.Dic and
 * probes the internet. Each event handler drops events whose Id differs from ClientID, updates the
 * fields that the render reads, and redraws through InvokeAsync. Clicking the globe raises a
 * menu-selection event for this client.
 */
using Frontend.Web.Data;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Shared.Code;
using Shared.Enums;
using Shared.Models;
using Shared.Records;
using Syncfusion.Blazor.Popups;

namespace Frontend.Web.Components.Pages.MainComponents
{
    public class Main_Notifications : ComponentBase, IDisposable
    {
        private static string okColor = "#00DC00";
        private static string notDefinedColor = "#C8C8C8";

        private static string showStyle = "display: block; visibility: visible;";
        private static string hideStyle = "display: none; visibility: hidden;";
        /// <summary>
        /// The Expert role uses the green "ok" colour and Standard uses the grey "not defined"
        /// colour.
        /// </summary>
        private static string expertColor = okColor;
        private static string standardColor = notDefinedColor;

        private const string NotificationStyle = """
            <style>
                .notification-area {
                    margin-right: 30px;
                    margin-bottom: 14px;
                    font-family: 'Montserrat', sans-serif;
                }

                .notification-icon {
                    font-size: 24px;
                    font-weight: bold;
                    padding-left: 8px;
                    padding-right: 8px;
                    cursor: default;
                }

                /* Sized to match the 20px globe beside it; padding comes from .notification-icon. */
                .profile-notification-icon {
                    width: 22px;
                    height: 22px;
                    box-sizing: content-box;
                    vertical-align: middle;
                }

                .notification-icon-clickable {
                    cursor: pointer;
                }

                .notification-icon-image {
                    width: 48px;
                    height: 48px;
                    padding-left: 8px;
                    padding-right: 8px;
                    cursor: default;
                    vertical-align: middle;
                    object-fit: contain;
                    border: none !important;
                }

                .connection-tooltip {
                    background-color: white;
                    padding-left: 5px;
                    padding-right: 5px;
                    border-radius: 8px !important;
                    font-family: 'Montserrat', sans-serif !important;
                }

                .connection-tooltip * {
                    font-family: 'Montserrat', sans-serif !important;
                }

                .connection-tooltip-table {
                    table-layout: fixed;
                    width: 170px;
                    border-collapse: collapse;
                }

                .connection-tooltip-table td {
                    vertical-align: middle;
                }

                .connection-tooltip-label-cell {
                    width: 68px;
                    text-align: left;
                    padding-right: 8px;
                    white-space: nowrap;
                }

                .connection-tooltip-value-cell {
                    width: 102px;
                    text-align: left;
                    white-space: nowrap;
                }

            </style>
            """;

        [Inject]
        private ConfigService ConfigService { get; set; } = default!;

        [Inject]
        private ClientIdentityProvider ClientIdentityProvider { get; set; } = default!;

        [Inject]
        private ManagerConnectionInformation ManagerConnectionInformation { get; set; } = default!;

        [Inject]
        private EventNotification EventNotification { get; set; } = default!;

        [Parameter]
        public string ClientID { get; set; } = "";

        private string connectionPort = "";
        private string connectionStatus = "Not Connected";
        /// <summary>
        /// The Port row stays hidden until a connection is seen, so a disconnected link shows only
        /// its status.
        /// </summary>
        private string connectionStyle = hideStyle;
        private string internetConnectionStatus = "Not Connected";
        private string internetConnectionColor = notDefinedColor;
        private string profile = "Standard";
        private string profileColor = standardColor;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "notification-area");
            builder.OpenElement(2, "table");
            builder.OpenElement(3, "tr");

            builder.OpenElement(4, "td");
            builder.AddMarkupContent(5, "<div id=\"custom-connection\"><img id=\"connection-icon\" class=\"notification-icon-image\" src=\"images/EncoderConnectedImageTransparent.png\" alt=\"Encoder Connection\"></div>");
            // The region gives the helper its own sequence-number range, so each of the three
            // tooltips can number its frames from 0 without clashing with the outer numbers.
            builder.OpenRegion(6);
            AddTooltip(builder, "connection-icon", "custom-connection", "Encoder Connection", rows =>
            {
                AddTooltipRow(rows, 0, "Status:", connectionStatus, null, "font-size: 12px");
                // The Port row takes connectionStyle as its row style, which switches between
                // display none and block.
                AddTooltipRow(rows, 1, "Port:", connectionPort, connectionStyle, "font-size: 12px; padding-left: 31px;");
            });
            builder.CloseRegion();
            builder.CloseElement();

            builder.OpenElement(7, "td");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "id", "custom-internet-connection");
            builder.OpenElement(10, "i");
            builder.AddAttribute(11, "id", "internet-connection-icon");
            builder.AddAttribute(12, "class", "bi bi-globe notification-icon notification-icon-clickable");
            builder.AddAttribute(13, "style", "color: " + internetConnectionColor + "; font-size: 20px;");
            // Clicking the globe raises a menu-selection event, not a new internet check.
            builder.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenInternetConnection));
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenRegion(15);
            AddTooltip(builder, "internet-connection-icon", "custom-internet-connection", "Internet Connection", rows =>
            {
                AddTooltipRow(rows, 0, "Status:", internetConnectionStatus, null, "font-size: 12px");
            });
            builder.CloseRegion();
            builder.CloseElement();

            builder.OpenElement(16, "td");
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "id", "custom-profile");
            builder.OpenElement(19, "svg");
            builder.AddAttribute(20, "id", "profile-icon");
            builder.AddAttribute(21, "class", "notification-icon profile-notification-icon");
            builder.AddAttribute(22, "viewBox", "0 0 24 24");
            builder.AddAttribute(23, "fill", "none");
            builder.AddAttribute(24, "xmlns", "http://www.w3.org/2000/svg");
            builder.AddAttribute(25, "style", "color: " + profileColor + ";");
            builder.AddAttribute(26, "aria-label", "Profile: " + profile);
            builder.AddMarkupContent(27, "<circle cx=\"12\" cy=\"8\" r=\"4\" stroke=\"currentColor\" stroke-width=\"2\"></circle><path d=\"M4 20c1.5-3.5 4.5-5 8-5s6.5 1.5 8 5\" stroke=\"currentColor\" stroke-width=\"2\" stroke-linecap=\"round\"></path>");
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenRegion(28);
            AddTooltip(builder, "profile-icon", "custom-profile", "Profile", rows =>
            {
                AddTooltipRow(rows, 0, "Role:", profile, null, "font-size: 12px");
            });
            builder.CloseRegion();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(29, NotificationStyle);
        }

        /// <summary>
        /// Wraps an SfTooltip around the element with id targetId, placed below it and kept inside
        /// the element with id containerId. The tooltip content is the bold title over a table
        /// whose rows the addRows callback writes. The title is inserted as raw markup, so callers
        /// pass fixed strings.
        /// </summary>
        private static void AddTooltip(RenderTreeBuilder builder, string targetId, string containerId, string title, Action<RenderTreeBuilder> addRows)
        {
            builder.OpenComponent<SfTooltip>(0);
            builder.AddComponentParameter(1, "Position", Syncfusion.Blazor.Popups.Position.BottomCenter);
            builder.AddComponentParameter(2, "Target", "#" + targetId);
            builder.AddComponentParameter(3, "WindowCollision", true);
            builder.AddComponentParameter(4, "TargetContainer", "#" + containerId);
            builder.AddComponentParameter(5, "CssClass", "connection-tooltip");
            // The RenderFragment runs each time the tooltip renders its content, so the rows read
            // the current field values rather than the values at the time the parent rendered.
            builder.AddAttribute(6, "ContentTemplate", (RenderFragment)(content =>
            {
                content.OpenElement(7, "div");
                content.AddMarkupContent(8, "<div align=\"center\" style='font-size: 14px; font-weight: bold;'>" + title + "</div>");
                content.OpenElement(9, "div");
                content.OpenElement(10, "table");
                content.AddAttribute(11, "class", "connection-tooltip-table");
                content.OpenRegion(12);
                addRows(content);
                content.CloseRegion();
                content.CloseElement();
                content.CloseElement();
                content.CloseElement();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Writes one label/value row. The label goes in as raw markup, while the value goes
        /// through AddContent and is shown as text. The caller's sequence number opens a region, so
        /// rows in the same table can use the same inner numbers 0 to 7.
        /// </summary>
        private static void AddTooltipRow(RenderTreeBuilder builder, int sequence, string label, string value, string? rowStyle, string valueStyle)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "tr");
            // A null rowStyle adds no style attribute, so only the Port row carries a show/hide
            // style.
            builder.AddAttribute(1, "style", rowStyle);
            builder.AddMarkupContent(2, "<td class=\"connection-tooltip-label-cell\"><div style=\"font-size: 12px;\">" + label + "</div></td>");
            builder.OpenElement(3, "td");
            builder.AddAttribute(4, "class", "connection-tooltip-value-cell");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "style", valueStyle);
            builder.AddContent(7, value);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        protected override async Task OnInitializedAsync()
        {
            // The handlers are attached before the awaits below, so an event raised while the
            // configuration loads is still handled.
            EventNotification.NewConnectionEstablished += NewConnectionEstablished;
            EventNotification.InternetConnectionChanged += OnInternetConnectionChanged;
            EventNotification.ProfileChanged += OnProfileChanged;

            await FixClientId();
            SetProfile((await ConfigService.LoadAsync()).Profile);
            // The link shows as connected only when a ClientID is known, Dic holds an entry for it
            // and that entry's status is STATUS.StatusOk. Otherwise the defaults stay: "Not Connected"
            // with the port hidden.
            if (!string.IsNullOrEmpty(ClientID) && ManagerConnectionInformation.Dic.TryGetValue(ClientID, out ConnectionInformationModel? connectionInformation) && connectionInformation.ConnectionStatus == STATUS.StatusOk)
            {
                connectionPort = connectionInformation.Portstr ?? "";
                connectionStyle = showStyle;
                connectionStatus = "Connected";
            }

            await RefreshInternetStatus();
        }

        /// <summary>
        /// Reloads the configuration on every call, so a change to the forced-offline setting
        /// applies at the next refresh. When the setting is 1, the status becomes "Offline Mode" in
        /// grey and no network probe runs.
        /// </summary>
        private async Task RefreshInternetStatus()
        {
            AppConfig config = await ConfigService.LoadAsync();

            if (config.ForceOfflineInternetConnection == 1)
            {
                internetConnectionStatus = "Offline Mode";
                internetConnectionColor = notDefinedColor;
                return;
            }

            // The synchronous reachability check runs on the thread pool so that it does not block
            // the component's dispatcher while it waits.
            bool isInternetAvailable = await Task.Run(Utilities.IsInternetAvailable);

            if (isInternetAvailable)
            {
                internetConnectionStatus = "Connected";
                internetConnectionColor = okColor;
            }
            else
            {
                internetConnectionStatus = "Not Connected";
                internetConnectionColor = notDefinedColor;
            }
        }

        /// <summary>
        /// Runs on the thread that raised the event. Events for other clients are ignored, and a
        /// matching one triggers a fresh probe rather than using the passed value.
        /// </summary>
        private async void OnInternetConnectionChanged(object? sender, PairRecord<int> value)
        {
            await FixClientId();
            if (value.Id == ClientID)
            {
                await RefreshInternetStatus();
                await InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Only the exact string "Expert" selects the Expert role. For example, null, "expert" or
        /// "Admin" all become "Standard" in grey.
        /// </summary>
        private void SetProfile(string? newProfile)
        {
            profile = newProfile == "Expert" ? "Expert" : "Standard";
            profileColor = profile == "Expert" ? expertColor : standardColor;
        }

        private async void OnProfileChanged(object? sender, PairRecord<string> value)
        {
            await FixClientId();
            if (value.Id == ClientID)
            {
                // The role comes from the event payload, not from the configuration.
                SetProfile(value.Data);
                await InvokeAsync(StateHasChanged);
            }
        }

        private async Task OpenInternetConnection()
        {
            await FixClientId();
            // No event is raised while no client id is known, either from the parameter or from
            // the provider.
            if (!string.IsNullOrWhiteSpace(ClientID))
            {
                EventNotification.NotifyOn_SelectingMenuItem(new PairRecord<string>()
                {
                    Id = ClientID,
                    Data = "InternetConnection"
                });
            }
        }

        /// <summary>
        /// Fills ClientID only when it is empty. Once it is set, by the parameter or by the
        /// provider's InstanceId, later calls skip the provider, so every handler compares events
        /// against the same id.
        /// </summary>
        private async Task FixClientId()
        {
            if (string.IsNullOrEmpty(ClientID))
            {
                ClientID = (await ClientIdentityProvider.GetAsync()).InstanceId;
            }
        }

        private async void NewConnectionEstablished(object? sender, PairRecord<NCPTYPE> value)
        {
            await FixClientId();
            if (value.Id == ClientID)
            {
                // The port is read again from Dic under this client's id, and a null Portstr shows
                // as an empty string.
                connectionPort = ManagerConnectionInformation.Dic[ClientID].Portstr ?? "";
                connectionStyle = showStyle;
                connectionStatus = "Connected";

                await InvokeAsync(StateHasChanged);
            }
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Blazor disposes the component through the IDisposable interface, so this explicit
        /// implementation is the one that detaches the three handlers. Without it,
        /// EventNotification would keep the component alive and keep calling it.
        /// </summary>
        void IDisposable.Dispose()
        {
            EventNotification.NewConnectionEstablished -= NewConnectionEstablished;
            EventNotification.InternetConnectionChanged -= OnInternetConnectionChanged;
            EventNotification.ProfileChanged -= OnProfileChanged;
        }
    }
}
