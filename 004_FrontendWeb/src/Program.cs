/*
 * Starts the front end: Blazor Server (interactive server components), the typed HttpClients of
 * Clients/ pointed at the backend address of the "BackendUrl" setting, the Data/ services, the
 * component library, NLog, and the circuit handler that watches open tabs. State kept per client id
 * lives in singletons; state of one browser tab lives in scoped services.
 */
using Frontend.Web.Clients;
using Frontend.Web.Components;
using Frontend.Web.Data;
using Microsoft.AspNetCore.Components.Server.Circuits;
using NLog;
using NLog.Web;
using Shared.Models;
using Syncfusion.Blazor;

var builder = WebApplication.CreateBuilder(args);
// The scripts and styles of the component library are served from the build output in every
// environment, so the one start command works without a publish step.
builder.WebHost.UseStaticWebAssets();

// The application's own settings file; the data folder named there also takes the log files.
var configService = new ConfigService(ConfigService.DefaultFilePath);
GlobalDiagnosticsContext.Set("OutputFolder", configService.Load().OutputFolder);
GlobalsShared.DataRootFolder = configService.Load().OutputFolder;
builder.Logging.ClearProviders();
builder.Host.UseNLog();

// Page pictures sent back from the browser (Save to PDF) are far larger than the default 32 KB message.
builder.Services.AddRazorComponents().AddInteractiveServerComponents().AddHubOptions(o => o.MaximumReceiveMessageSize = 10 * 1024 * 1024);
builder.Services.AddSyncfusionBlazor();

// Typed clients of the backend, all on the address of the BackendUrl setting.
string backendUrl = builder.Configuration["BackendUrl"] ?? "http://127.0.0.1:5100/";
if (!backendUrl.EndsWith('/'))
    backendUrl += "/";
void Backend(HttpClient client) => client.BaseAddress = new Uri(backendUrl);
builder.Services.AddHttpClient<AssistantClient>(Backend);
builder.Services.AddHttpClient<AutoCalibrationClient>(Backend);
builder.Services.AddHttpClient<CommunicationClient>(Backend);
builder.Services.AddHttpClient<ConstantsClient>(Backend);
builder.Services.AddHttpClient<EncoderInfoClient>(Backend);
builder.Services.AddHttpClient<EvaluationOptionsClient>(Backend);
builder.Services.AddHttpClient<FiltersClient>(Backend);
builder.Services.AddHttpClient<GeneralClient>(Backend);
builder.Services.AddHttpClient<ManualCalibrationClient>(Backend);
builder.Services.AddHttpClient<NCPClient>(Backend);
builder.Services.AddHttpClient<OperationalModeClient>(Backend);
builder.Services.AddHttpClient<PositionClient>(Backend);
builder.Services.AddHttpClient<PotentiometerClient>(Backend);

// Shared by every tab: the event hub and the per-client-id managers.
builder.Services.AddSingleton(configService);
builder.Services.AddSingleton<EventNotification>();
builder.Services.AddSingleton<AppVersion>();
builder.Services.AddSingleton<ScreenRecorder>();
builder.Services.AddSingleton<AppShutdown>();
builder.Services.AddSingleton<AutoCalibrationState>();
builder.Services.AddSingleton<ManagerEncoderInformation>();
builder.Services.AddSingleton<ManagerConnectionInformation>();
builder.Services.AddSingleton<ManagerConfiguration>();
builder.Services.AddSingleton<ManagerPositionAndCount>();
builder.Services.AddSingleton<ManagerPositionRecorded>();
builder.Services.AddSingleton<ManagerEvaluationOptions>();
builder.Services.AddSingleton<ManagerOrderingCodeRequest>();
builder.Services.AddSingleton<ManagerWatchDog>();

// One per tab (circuit).
builder.Services.AddScoped<ToastNotification>();
builder.Services.AddScoped<ClientIdentityProvider>();
builder.Services.AddScoped<UIApparence>();
builder.Services.AddScoped<UIState>();
builder.Services.AddScoped<TabTitleState>();
builder.Services.AddScoped<ConnectionInfo>();
builder.Services.AddScoped<StepperState>();
builder.Services.AddScoped<ChannelState>();
builder.Services.AddScoped<MainMenuModel>();
builder.Services.AddScoped<PositionNotification>();
builder.Services.AddScoped<EncoderInformationModel>();
builder.Services.AddScoped<ConnectionAutoConnector>();
builder.Services.AddScoped<CircuitHandler, AppShutdownCircuitHandler>();

var app = builder.Build();

app.UseAntiforgery();
app.MapStaticAssets();
app.MapRazorComponents<App>()
    .AddInteractiveServerRenderMode();

app.Run();

public partial class Program { }
