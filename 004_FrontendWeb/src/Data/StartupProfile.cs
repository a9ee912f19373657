/*
 * Picks the page the app opens on and records the user's profile first. If a JS helper reports
 * that Ctrl was held at startup, the method returns the Profile target at once and does no profile
 * work. Otherwise the profile follows the account's domain. It is saved through ConfigService only
 * when it differs and is always announced through EventNotification before AutoConnect is
 * returned.
 */
using Microsoft.JSInterop;
using System;
using System.Threading.Tasks;

namespace Frontend.Web.Data
{
    // Decides which UI target the app opens at startup, and persists the user's Profile
    // (Standard / Expert) determined from how they sign in to the machine: accounts on the
    // Dallerel (NETZERP) domain get Expert, any other account gets Standard.
    // Holding Ctrl at startup opens the Profile target instead.
    public static class StartupProfile
    {
        private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        public const string PROFILE_TARGET      = "Profile";
        public const string AUTO_CONNECT_TARGET = "AutoConnect";

        private const string DALLEREL_DOMAIN = "NETZERP";

        // Returns the startup target and keeps the persisted Profile consistent with this machine.
        public static async Task<string> GetStartupTargetAsync(IJSRuntime jsRuntime, ConfigService configService,
                                                               EventNotification eventNotification, string clientId)
        {
            bool ctrlAtStartup = false;
            try
            {
                // Any interop failure is swallowed and leaves ctrlAtStartup false, so startup
                // carries on as if Ctrl were not held.
                ctrlAtStartup = await jsRuntime.InvokeAsync<bool>("globalKeys.wasCtrlAtStartup");
            }
            catch { /* no JS runtime / detector — fall through to normal startup */ }

            if (ctrlAtStartup)
            {
                return PROFILE_TARGET;
            }

            string profile = IsDallerelDomainUser() ? "Expert" : "Standard";

            // Persist the profile (idempotent), then notify so subscribers re-read the value.
            AppConfig config = await configService.LoadAsync();
            // Saving only on a difference keeps repeated startups from rewriting an unchanged
            // config.
            if (config.Profile != profile)
            {
                logger.Info(clientId + ": Profile set to " + profile + " from the user's domain (was '" + config.Profile + "')");
                config.Profile = profile;
                await configService.SaveAsync(config);
            }
            // Raised even when nothing was saved, so every subscriber learns the profile, tagged
            // with clientId, on each normal startup.
            eventNotification.NotifyOn_ProfileChanged(new Shared.Records.PairRecord<string> { Id = clientId, Data = profile });
            return AUTO_CONNECT_TARGET;
        }

        public static bool IsDallerelDomainUser()
        {
            try
            {
                // Case-insensitive ordinal comparison against the private domain constant; any
                // other domain, including a local machine name, yields false.
                return string.Equals(System.Environment.UserDomainName, DALLEREL_DOMAIN, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception ex)
            {
                // A failed read falls back to false, which makes the caller choose Standard.
                logger.Warn("Reading the user's domain failed: " + ex.Message);
                return false;
            }
        }
    }
}
