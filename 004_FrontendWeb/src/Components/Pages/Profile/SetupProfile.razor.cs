/*
 * Role-selection page shown on first use. It loads the stored config, decides whether Expert may
 * be offered, and preselects the saved role if it is still valid. A click on an allowed role saves
 * it into the config once. It then raises a profile-changed event and a menu-selection event
 * carrying "AutoConnect", both keyed by this client's instance ID.
 */
using Frontend.Web.Clients;
using Frontend.Web.Data;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Frontend.Web.Components.Pages.Common;
using Shared.Records;

namespace Frontend.Web.Components.Pages.Profile
{
    [Route("/profile")]
    public partial class SetupProfile : IDisposable
    {
        /// <summary>
        /// Set by the first accepted SelectRole call; later clicks return early, so the save and
        /// the events happen at most once per instance.
        /// </summary>
        private bool transitioned = false;

        [Parameter]
        public bool AllowAllRoles { get; set; }
        [Inject]
        private ConfigService? ConfigService { get; set; }

        [Inject]
        private ClientIdentityProvider? ClientIdentityProvider { get; set; }

        [Inject]
        private EventNotification? EventNotification { get; set; }

        [Inject]    
        private ConnectionInfo? ConnectionInfo { get; set; }

        [Inject]
        private ToastNotification? ToastNotification { get; set; }

        [Inject]
        private NCPClient? NCPClient { get; set; }

        [Inject]
        private UIApparence? UIApparence { get; set; }

        [Inject]
        private NavigationManager? NavigationManager { get; set; }


        /// <summary>
        /// Gives the display order and the valid role names; a saved profile is restored only if it
        /// matches one of these names.
        /// </summary>
        private readonly List<RoleOption> roles = new()
        {
            new RoleOption("Standard", "Performs installation, testing, troubleshooting, and maintenance of products while ensuring quality and customer satisfaction."),
            new RoleOption("Expert", "Provides technical expertise by supporting product integration, application design, and advanced technical solutions.")
        };

        private string selectedRole = "Standard";
        private const string EXPERT_DISABLED_TOOLTIP = "Available only to a user in the Dallerel domain";
        private string clientId = "";
        private AppConfig config = new AppConfig();

        private bool expertAllowed = false;

        /// <summary>
        /// Expert is offered only to a user in the Dallerel domain. AllowAllRoles
        /// bypasses the check.
        /// </summary>
        private bool IsRoleAllowed(string name) => name != "Expert" || expertAllowed;

        protected override async Task OnInitializedAsync()
        {
            clientId = (await ClientIdentityProvider!.GetAsync()).InstanceId;
            config = await ConfigService!.LoadAsync();
            // Must be set before the saved-role check below, because IsRoleAllowed reads it; a
            // stored Expert profile for a user who fails the domain check falls back to Standard.
            expertAllowed = AllowAllRoles || StartupProfile.IsDallerelDomainUser();

            if (!string.IsNullOrEmpty(config.Profile) &&
                roles.Any(r => r.Name == config.Profile) &&
                IsRoleAllowed(config.Profile))
            {
                selectedRole = config.Profile;
            }
        }

        private record RoleOption(string Name, string Description);

        private async Task SelectRole(string name)
        {
            if (transitioned || !IsRoleAllowed(name))
            {
                return;
            }

            // Set before any await, so a second click handled while SaveAsync is pending is
            // rejected by the guard above.
            transitioned = true;
            selectedRole = name;
            config.Profile = name;
            // Both events are raised only after the save completes; if SaveAsync throws, neither
            // fires and transitioned stays true.
            await ConfigService!.SaveAsync(config);
            EventNotification!.NotifyOn_ProfileChanged(new PairRecord<string> { Id = clientId, Data = name });
            EventNotification.NotifyOn_SelectingMenuItem(new PairRecord<string> { Id = clientId, Data = "AutoConnect" });
        }

        public void Dispose()
        {
        }
    }
}
