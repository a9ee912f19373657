/*
 * On load, resolves the client instance ID and loads the saved app config to choose a profile
 * view. It shows the setup view when no profile has been stored yet and the update view otherwise.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Shared.Records;

using Frontend.Web.Components.Pages.Common;
using Frontend.Web.Data;
using Frontend.Web.Clients;

namespace Frontend.Web.Components.Pages.Profile
{
    public partial class Profile
    {
        private bool ShowAsWelcome = false;

        [Inject]
        private ConfigService? ConfigService { get; set; }

        [Inject]
        private ClientIdentityProvider? ClientIdentityProvider { get; set; }

        private string clientId = "";
        private AppConfig config = new AppConfig();


        protected override async Task OnInitializedAsync()
        {

            clientId = (await ClientIdentityProvider!.GetAsync()).InstanceId;

            config = await ConfigService!.LoadAsync();

            // A null or empty Profile means no role has been chosen yet.
            if (!string.IsNullOrEmpty(config.Profile))
            {
                ShowAsWelcome = false;
            }
            else
            {
                ShowAsWelcome = true;
            }
        }
    }
}
