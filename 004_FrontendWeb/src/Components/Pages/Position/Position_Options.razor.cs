/*
 * Loads a client's reverse-rotation status from PositionClient when the card initialises and maps
 * it to SwitchOn, falling back to off when ClientID is blank or the request fails. The options
 * button raises an EventNotification event that carries ClientID, so a listener can open the
 * settings dialog. The toggle handler works out the new direction from SwitchOn, raises two
 * EventNotification events, sends the value as 1 or 0 and then posts a calibration warning toast.
 * Both handlers return without doing anything when ClientID is blank.
 */
using System;
using System.Threading.Tasks;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

using Syncfusion.Blazor.Cards;

using Frontend.Web.Clients;
using Frontend.Web.Data;

namespace Frontend.Web.Components.Pages.Position
{
    /// <summary>
    /// Expandable card that shows the current reverse-rotation status for a client and
    /// allows the user to toggle it. The "three-dots" button raises EventNotification.NotifyOn_ShowPositionSettingsDlg
    /// so the MainLayout can show the settings dialog.
    /// </summary>
    public partial class Position_Options : ComponentBase
    {
        #region Parameters
        [Parameter]
        public bool SwitchOn { get; set; }
        /// <summary>
        /// Bound to the Disabled attribute of the three-dots button in the markup.
        /// </summary>
        [Parameter]
        public bool SwitchDisabled { get; set; }        
        [Parameter]
        public string ClientID { get; set; } = "";
        [Parameter]
        public string CardTitle { get; set; } = "";
        [Parameter]
        public int CardId { get; set; } = 0;
        #endregion

        #region Injects
        [Inject]
        private ToastNotification ToastNotification { get; set; } = null!;

        [Inject]
        private PositionClient PositionClient { get; set; } = null!;
        [Inject] private EventNotification EventNotification { get; set; } = null!;
        [Inject] private ClientIdentityProvider ClientIdentityProvider { get; set; } = null!;
        #endregion

        #region Lifecycle
        /// <summary>
        /// Queries the current reverse-rotation status for the selected client and
        /// initialises the switch accordingly.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // Stays 0, and so off, when ClientID is blank or the request throws.
            int reverseRotationStatus = 0;

            if (!string.IsNullOrWhiteSpace(ClientID))
            {
                try
                {
                    reverseRotationStatus = await PositionClient.GetReverseRotationAsync(ClientID);
                }
                catch (System.Net.Http.HttpRequestException ex)
                {
                    Console.WriteLine($"Position_Options.OnInitializedAsync: " +
                        $"GetReverseRotationAsync failed ({ex.StatusCode}). Defaulting to 0.");
                }
            }

            // Only a status of exactly 1 means on; 0 or 2, for example, both leave the switch off.
            SwitchOn = reverseRotationStatus == 1;

            await InvokeAsync(StateHasChanged);
        }
        #endregion

        #region UI event handlers
        private void OnOptionsClick()
        {
            if (!string.IsNullOrWhiteSpace(ClientID))
            {
                // Notify the MainLayout: show the settings modal for this client.
                EventNotification.NotifyOn_ShowPositionSettingsDlg(
                    new Shared.Records.PairRecord<bool>
                    {
                        Id   = ClientID,
                        Data = true
                    });
            }
        }

        /// <summary>
        /// Flips the reverse-rotation setting for the selected client, notifies
        /// listeners and reminds the user to recalibrate.
        /// </summary>
        private async Task OnSwitchValueChange(bool? args)
        {
            if (string.IsNullOrWhiteSpace(ClientID))
            {
                return;
            }

            // The new value is the inverse of SwitchOn: if SwitchOn is true, turnOn is false and 0
            // is sent.
            bool turnOn = !SwitchOn;

            // Both events are raised before the server call, so listeners see the new value even
            // if that call later fails.
            EventNotification.NotifyOn_TurnOnReverseRotation(
                new Shared.Records.PairRecord<bool>
                {
                    Id   = ClientID,
                    Data = turnOn
                });
            EventNotification.NotifyOn_UserToggledReverseRotation(
                new Shared.Records.PairRecord<bool>
                {
                    Id   = ClientID,
                    Data = turnOn
                });

            await PositionClient.SetReverseRotationAsync(ClientID, turnOn ? 1 : 0);

            ToastData toastData = new ToastData
            {
                Content  = "Please calibrate after rotation direction change.",
                TimeOut  = 5000,
                CssClass = "e-toast-warning",
                Icon     = "e-warning toast-icons"
            };
            // Setting ToastMsg shows a warning toast with a timeout of 5000.
            ToastNotification.ToastMsg = toastData;
        }
        #endregion
    }
}
