/*
 * Loads the client instance id and the saved app config. If ForceOfflineInternetConnection already
 * holds a choice (0, 1 or 2), the prompt is skipped and the computed startup target is announced
 * through EventNotification. Otherwise OnButtonOK maps the selected radio value to the same
 * numbers (Allow 0, Offline 1, Once 2), saves it, and announces the same target. Both paths share
 * the transitioned flag, so the hand-off happens only once per component.
 */
using Frontend.Web.Clients;
using Frontend.Web.Data;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Shared.Records;
using Syncfusion.Blazor.Buttons;

namespace Frontend.Web.Components.Pages.InternetApproval;

public partial class InternetApproval : IDisposable
{
    [Inject] private IJSRuntime JSRuntime { get; set; } = default!;
    [Inject] private ConfigService ConfigService { get; set; } = default!;
    [Inject] private ClientIdentityProvider ClientIdentityProvider { get; set; } = default!;
    [Inject] private EventNotification EventNotification { get; set; } = default!;
    [Inject] private ConnectionInfo ConnectionInfo { get; set; } = default!;
    [Inject] private ToastNotification ToastNotification { get; set; } = default!;
    [Inject] private NCPClient NCPClient { get; set; } = default!;
    [Inject] private UIApparence UIApparence { get; set; } = default!;
    [Inject] private NavigationManager NavigationManager { get; set; } = default!;

    private string selectedInternetApproval = "";
    private string clientId = "";
    private AppConfig config = new AppConfig();
    private bool transitioned;

    protected override async Task OnInitializedAsync()
    {
        clientId = (await ClientIdentityProvider.GetAsync()).InstanceId;
        config = await ConfigService.LoadAsync();

        // Any other stored value leaves the page up so the user can choose.
        if (config.ForceOfflineInternetConnection == 0
        || config.ForceOfflineInternetConnection == 1
        || config.ForceOfflineInternetConnection == 2
        )
        {
            // "Once" (2) is used up here: it is saved as 1, so the next start stays offline.
            if (config.ForceOfflineInternetConnection == 2)
            {
                config.ForceOfflineInternetConnection = 1;
                await ConfigService.SaveAsync(config);
            }

            // Set before the awaits below, so a Confirm click that arrives during them returns
            // early.
            transitioned = true;
            string link = await StartupProfile.GetStartupTargetAsync(JSRuntime, ConfigService, EventNotification, clientId);
            EventNotification.NotifyOn_SelectingMenuItem(new PairRecord<string>() { Id = clientId, Data = link });
        }
    }

    private async Task OnButtonOK()
    {
        // Ignores clicks after the first hand-off and clicks made while nothing is selected.
        if (transitioned || string.IsNullOrEmpty(selectedInternetApproval))
        {
            return;
        }

        transitioned = true;

        // A value outside these three cases leaves the config number unchanged, but the config is
        // still saved and the page still navigates.
        switch (selectedInternetApproval)
        {
            case "Allow": config.ForceOfflineInternetConnection = 0; break;
            case "Offline": config.ForceOfflineInternetConnection = 1; break;
            case "Once": config.ForceOfflineInternetConnection = 2; break;
        }

        // Saved before the target lookup, so the choice is kept even if that lookup throws.
        await ConfigService.SaveAsync(config);
        string link = await StartupProfile.GetStartupTargetAsync(JSRuntime, ConfigService, EventNotification, clientId);
        EventNotification.NotifyOn_SelectingMenuItem(new PairRecord<string>() { Id = clientId, Data = link });
    }

    public void Dispose()
    {
    }
}
