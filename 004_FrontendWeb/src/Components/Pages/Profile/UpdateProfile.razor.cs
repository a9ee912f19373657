/*
 * Lets the user pick a working role and stores it as the profile in the saved config.
 * OnInitializedAsync loads the instance id and the config, and decides whether Expert may be
 * chosen. It also checks whether a known profile already exists, which chooses between the welcome
 * layout and the sub page. SelectRole saves the choice once, announces it and asks for the next
 * menu item, all through EventNotification messages tagged with the instance id.
 */
namespace Frontend.Web.Components.Pages.Profile
{
    using Frontend.Web.Data;
    using Microsoft.AspNetCore.Components;
    using Shared.Records;

    public partial class UpdateProfile : ComponentBase, IDisposable
    {
        [Inject]
        private ConfigService ConfigService { get; set; } = null!;
        [Inject]
        private ClientIdentityProvider ClientIdentityProvider { get; set; } = null!;
        [Inject]
        private EventNotification EventNotification { get; set; } = null!;
        [Inject]
        private ConnectionInfo ConnectionInfo { get; set; } = null!;
        [Inject]
        private ToastNotification ToastNotification { get; set; } = null!;
        [Inject]
        private Clients.NCPClient NCPClient { get; set; } = null!;
        [Inject]
        private UIApparence UIApparence { get; set; } = null!;
        [Inject]
        private NavigationManager NavigationManager { get; set; } = null!;

        /// <summary>
        /// True until OnInitializedAsync finds a known stored profile; it picks both the layout and
        /// where SelectRole navigates after a choice.
        /// </summary>
        private bool ShowAsWelcome { get; set; } = true;

        /// <summary>
        /// Set once and never cleared, so only the first allowed click per page instance saves and
        /// navigates; every later click returns at once.
        /// </summary>
        private bool transitioned = false;

        // Profiles the user can pick. "Expert" is a privileged profile: it is only
        // offered on the Dallerel domain. Anywhere else it stays visible but greyed out
        // (see EXPERT_DISABLED_TOOLTIP); the select handler ignores it entirely, so its
        // enabled/disabled state cannot be bypassed by clicking it.
        private readonly List<RoleOption> roles = new()
        {
            new("Standard", "Performs installation, testing, troubleshooting, and maintenance of products while ensuring quality and customer satisfaction."),
            new("Expert", "Provides technical expertise by supporting product integration, application design, and advanced technical solutions."),
        };

        private const string EXPERT_DISABLED_TOOLTIP = "Available only to a user in the Dallerel domain";

        // Whether the current user may see/choose the Expert role. False (greyed out)
        // anywhere but the Dallerel domain; re-checked on every OnInitializedAsync.
        private bool expertAllowed = false;

        private string selectedRole = "Standard";

        private string clientId = "";

        /// <summary>
        /// Empty until OnInitializedAsync replaces it with the loaded config; SelectRole edits this
        /// same object, so its other settings are saved back as they were loaded.
        /// </summary>
        private AppConfig config = new AppConfig();

        private record RoleOption(string Name, string Description);

        /// <summary>
        /// Any name other than "Expert" is always allowed. For example, with expertAllowed false,
        /// "Expert" gives false and "Standard" gives true.
        /// </summary>
        private bool IsRoleAllowed(string name)
            => name != "Expert" || expertAllowed;

        protected override async Task OnInitializedAsync()
        {
            clientId = (await ClientIdentityProvider.GetAsync()).InstanceId;

            config = await ConfigService.LoadAsync();
            expertAllowed = StartupProfile.IsDallerelDomainUser();

            // The match is exact and case-sensitive, so a stored value such as "expert", or any
            // unknown name, counts as no profile and brings up the welcome layout.
            if (!string.IsNullOrEmpty(config.Profile)
                && roles.Any(r => r.Name == config.Profile))
            {
                // Never preselect a disallowed role. An Expert profile stored on a
                // non-Dallerel machine falls back to Standard.
                selectedRole = IsRoleAllowed(config.Profile) ? config.Profile : "Standard";
                ShowAsWelcome = false;
            }
            else
            {
                // No profile yet (first launch) — show the welcome layout.
                ShowAsWelcome = true;
            }

            if (!ShowAsWelcome)
            {
                // Re-opened from the left menu as a regular sub page.
                EventNotification.NotifyOn_ShowHomeButton(new PairRecord<string>() { Id = clientId, Data = "UpdateProfile" });
            }

        }

        private async Task SelectRole(string name)
        {
            if (transitioned)
                return;

            // A disallowed role (Expert outside the Dallerel domain) cannot be chosen.
            // This is the real gate; the UI also renders it as disabled.
            if (!IsRoleAllowed(name))
                return;

            // Set before the awaited save, so a second click that arrives while SaveAsync runs is
            // already rejected; if the save throws, the flag stays set and neither notification is
            // sent.
            transitioned = true;
            selectedRole = name;

            config.Profile = name;
            await ConfigService.SaveAsync(config);

            EventNotification.NotifyOn_ProfileChanged(new PairRecord<string>() { Id = clientId, Data = name });

            if (ShowAsWelcome)
            {
                // First launch: continue straight to Auto Connect.
                EventNotification.NotifyOn_SelectingMenuItem(new PairRecord<string>() { Id = clientId, Data = "AutoConnect"});
            }
            else
            {
                // Reached from the left menu: return to Position and leave the
                // profile sub page.
                EventNotification.NotifyOn_SelectingMenuItem(new PairRecord<string>() { Id = clientId, Data = "Position" });
            }
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// The framework disposes components through IDisposable, so this explicit implementation
        /// is the one that runs then; the public Dispose above is reached only by direct calls.
        /// </summary>
        void IDisposable.Dispose()
        {
            EventNotification.NotifyOn_HideHomeButton(new PairRecord<string>() { Id = clientId, Data = "UpdateProfile" });
        }


    }
}
