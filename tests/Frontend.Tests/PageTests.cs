/*
 * The front end's screens through bUnit: the start page finding the back end (or showing the
 * not-found dialog), the shell's menu, settings button and first-run auto-connect, and the
 * problem report. The typed clients talk to the back end hosted in memory on the emulated
 * encoder, or to a handler that fails as an absent back end does or that lists one port on which
 * no encoder answers. The settings file of each test lives in a temp folder.
 */
using Frontend.Web.Clients;
using Frontend.Web.Components.Pages;
using Frontend.Web.Components.Pages.Contianer;
using Frontend.Web.Components.Pages.Help;
using Frontend.Web.Components.Pages.MainComponents;
using Frontend.Web.Data;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Shared.Records;
using Syncfusion.Blazor;
using Bunit.TestDoubles;

namespace Frontend.Tests;

/// <summary>
/// Renders the start page, the main shell and a help page in bUnit. The typed clients point either
/// at the in-memory back end or at stub handlers that imitate an absent back end or a device that
/// never answers. The constructor gives each test instance a settings file in its own temp folder;
/// tests that need other settings load, change and save it before rendering. Child pages the tests
/// do not inspect are replaced with bUnit stubs, so assertions read the parameters the shell passes
/// to them. Menu and encoder changes are driven by raising events on the singleton
/// EventNotification through the renderer's InvokeAsync.
/// </summary>
public class PageTests : IClassFixture<TestBackend>, IDisposable
{
    private readonly TestBackend backend;
    private readonly BunitContext ctx = new();
    private readonly string dataFolder = Path.Combine(Path.GetTempPath(), $"fe-pages-{Guid.NewGuid():N}");
    private readonly ConfigService configService;

    public PageTests(TestBackend backend)
    {
        this.backend = backend;
        configService = new ConfigService(Path.Combine(dataFolder, "Config", "AppConfig.json"));
        var config = configService.Load();
        config.OutputFolder = dataFolder;
        configService.SaveAsync(config).Wait();
        ctx.JSInterop.Mode = JSRuntimeMode.Loose;
    }

    /// <summary>The services Program.cs registers, with every client on the given HTTP client factory.</summary>
    private void AddServices(Func<HttpClient> http)
    {
        var s = ctx.Services;
        s.AddSyncfusionBlazor();
        // An in-memory configuration supplies BackendUrl, set to the same address the stub
        // handlers' clients use as BaseAddress.
        s.AddSingleton<IConfiguration>(new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?> { ["BackendUrl"] = "http://127.0.0.1:5100/" }).Build());
        s.AddSingleton(configService);
        s.AddSingleton(new GeneralClient(http()));
        s.AddSingleton(new CommunicationClient(http()));
        s.AddSingleton(new NCPClient(http()));
        s.AddSingleton(new EncoderInfoClient(http()));
        s.AddSingleton<EventNotification>();
        s.AddSingleton<AppVersion>();
        s.AddSingleton<AutoCalibrationState>();
        s.AddSingleton<ManagerWatchDog>();
        s.AddSingleton<ManagerEncoderInformation>();
        s.AddSingleton<ManagerConnectionInformation>();
        s.AddScoped<ToastNotification>();
        s.AddScoped<ClientIdentityProvider>();
        s.AddScoped<UIApparence>();
        s.AddScoped<TabTitleState>();
        s.AddScoped<MainMenuModel>();
        // Resolved from the container in the auto-connect test, so it gets the clients registered
        // above.
        s.AddScoped<ConnectionAutoConnector>();
    }

    [Fact]
    public void StartPage_ShowsBackendNotFoundDialog_WhenTheBackendIsAbsent()
    {
        // Every client goes through a handler that fails the way an unreachable back end does, so
        // the start page's check cannot succeed.
        AddServices(() => new HttpClient(new AbsentBackendHandler()) { BaseAddress = new Uri("http://127.0.0.1:5100/") });
        // The main page is stubbed, so whether the start page moved on shows as the number of stub
        // instances.
        ctx.ComponentFactories.AddStub<MainPage>();

        var cut = ctx.Render<StartPage>();

        cut.WaitForAssertion(() => Assert.Contains("Backend Not Found", cut.Markup), TimeSpan.FromSeconds(10));
        // No stub instance means the start page stayed on the dialog and never rendered the main
        // page.
        Assert.Empty(cut.FindComponents<Stub<MainPage>>());
    }

    [Fact]
    public void StartPage_FindsTheBackendAndGoesOnToTheMainPage()
    {
        AddServices(backend.CreateClient);
        ctx.ComponentFactories.AddStub<MainPage>();

        var cut = ctx.Render<StartPage>();

        cut.WaitForAssertion(() => Assert.Single(cut.FindComponents<Stub<MainPage>>()), TimeSpan.FromSeconds(10));
        Assert.DoesNotContain("Backend Not Found", cut.Markup);
    }

    [Fact]
    public async Task MainPage_MenuEventsChooseTheSubPage_AndAutoConnectReachesPosition()
    {
        AddServices(backend.CreateClient);
        var config = configService.Load();
        // Saved before rendering, so the shell reads these values when it first loads.
        config.DisableAutoStart = 2;
        config.ManualEncoderConnection = 0;
        await configService.SaveAsync(config);
        // Everything around the sub-page container is stubbed; the test reads the container's
        // parameters, not its content.
        ctx.ComponentFactories.AddStub<ContianerPage>();
        ctx.ComponentFactories.AddStub<Main_Notifications>();
        ctx.ComponentFactories.AddStub<Main_Support>();
        ctx.ComponentFactories.AddStub<Main_AIChat>();
        ctx.ComponentFactories.AddStub<Main_Clock>();
        ctx.ComponentFactories.AddStub<Frontend.Web.Components.Pages.Common.Toast>();
        ctx.ComponentFactories.AddStub<Frontend.Web.Components.Pages.Common.DallerelLogo>();
        // A fresh id for this tab. An event carrying a different Id leaves the sub-page unchanged,
        // as checked below.
        string clientId = Guid.NewGuid().ToString("N");
        var events = ctx.Services.GetRequiredService<EventNotification>();

        var cut = ctx.Render<MainPage>(p => p.Add(c => c.ClientID, clientId));
        // Local helper that returns the SubPage parameter the shell last passed to the stubbed
        // container.
        string SubPage() => (string)cut.FindComponent<Stub<ContianerPage>>().Instance.Parameters["SubPage"]!;
        // With the settings above, the first sub-page is InternetApproval.
        Assert.Equal("InternetApproval", SubPage());

        // The Recording Tool card's "enlarge" opens the Analysis group and its page.
        await cut.InvokeAsync(() => events.NotifyOn_SelectingMenuItem(new PairRecord<string> { Id = clientId, Data = "Recording Tool" }));
        Assert.Equal("Recording Tool", SubPage());
        Assert.Contains("Signal Verification", cut.Markup);

        // Another tab's event changes nothing here.
        await cut.InvokeAsync(() => events.NotifyOn_SelectingMenuItem(new PairRecord<string> { Id = "other", Data = "About" }));
        Assert.Equal("Recording Tool", SubPage());

        // Family and CatalogNumber differ here, which shows that the container's
        // CatalogNumberTitle receives the family value.
        var enc = new Shared.Models.EncoderInformationModel { Family = "VLP-140", SerialNumber = "1", CatalogNumber = "C" };
        // Stored first and announced afterwards, so the manager already holds the model when the
        // shell handles the event.
        ctx.Services.GetRequiredService<ManagerEncoderInformation>().AddEncoderInformation(clientId, enc);
        await cut.InvokeAsync(() => events.NotifyOn_NewEncoderInformation(enc));
        Assert.Equal("VLP-140", (string)cut.FindComponent<Stub<ContianerPage>>().Instance.Parameters["CatalogNumberTitle"]!);

        // Auto-connect finds the emulated encoder (no device on this machine) and opens Position.
        await cut.InvokeAsync(() => events.NotifyOn_SelectingMenuItem(new PairRecord<string> { Id = clientId, Data = "AutoConnect" }));
        // Connecting goes over HTTP to the emulator, so the switch to Position is polled.
        cut.WaitForAssertion(() => Assert.Equal("Position", SubPage()), TimeSpan.FromSeconds(10));
    }

    [Fact]
    public async Task AutoConnect_ASingleDeviceThatAnswersNeitherType_IsDisconnectedAgain()
    {
        // The handler is kept so its recorded paths can be read after the call.
        var handler = new SilentDeviceHandler();
        AddServices(() => new HttpClient(handler) { BaseAddress = new Uri("http://127.0.0.1:5100/") });
        var config = configService.Load();
        config.ManualEncoderConnection = 0;
        await configService.SaveAsync(config);
        string clientId = Guid.NewGuid().ToString("N");

        // Called directly on the scoped service, with no component rendered.
        bool connected = await ctx.Services.GetRequiredService<ConnectionAutoConnector>().TryAutoConnectSingleEncoderAsync(clientId);

        // The port opens with either type but no encoder answers: neither attempt stays connected.
        Assert.False(connected);
        // The last request is the disconnect for this client id, recorded without a leading slash.
        Assert.Equal($"ncp/disconnect/{clientId}", handler.Paths[^1]);
    }

    [Fact]
    public async Task SettingsButton_AsksForTheSettingsOfItsOwnSubPage()
    {
        AddServices(backend.CreateClient);
        var events = ctx.Services.GetRequiredService<EventNotification>();
        PairRecord<string>? asked = null;
        // Captures the payload of the dialog request the click raises.
        events.ShowSettingsDialog += (_, value) => asked = value;
        var cut = ctx.Render<SettingsButton>(p => p.Add(c => c.ClientID, "tab").Add(c => c.SubPage, "Calibration"));

        // The event is raised before the click, with the same tab id and sub-page the button was
        // given.
        await cut.InvokeAsync(() => events.NotifyOn_ShowSettingButton(new PairRecord<string> { Id = "tab", Data = "Calibration" }));
        cut.Find("button").Click();

        Assert.Equal("Calibration", asked?.Data);
    }

    [Fact]
    public void ReportAnIssue_WritesTheReportIntoProblemReports()
    {
        AddServices(backend.CreateClient);
        var cut = ctx.Render<ReportAnIssue>();

        cut.Find("#report-name").Change("Tester");
        cut.Find("#report-description").Change("The dial stops after a reconnect.");
        cut.Find("button.help-report-save").Click();

        // The report is written asynchronously after the click; the page shows its path once saved.
        cut.WaitForAssertion(() => Assert.Contains("Saved:", cut.Markup), TimeSpan.FromSeconds(10));
        // The report folder lies under the settings file's output folder, which is this instance's
        // temp folder. Single also shows that exactly one report was written.
        string report = Directory.GetFiles(Path.Combine(configService.Load().OutputFolder, "Problem_Reports")).Single();
        Assert.Contains("The dial stops after a reconnect.", File.ReadAllText(report));
        // Saving the report also stores the reporter's name in the settings file.
        Assert.Equal("Tester", configService.Load().ReporterName);
    }

    /// <summary>One listed device whose port opens with every NCP type, but on which no encoder answers.</summary>
    private sealed class SilentDeviceHandler : HttpMessageHandler
    {
        public List<string> Paths { get; } = new();

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // The leading slash is removed, so the switch and the recorded paths both use the
            // relative form.
            string path = request.RequestUri!.AbsolutePath.TrimStart('/');
            lock (Paths) Paths.Add(path);
            // The device list returns one port, and communication info reports no established
            // connection. Every other call answers true, so open, connect and disconnect requests
            // all report success.
            string json = path switch
            {
                _ when path.StartsWith("ncp/deviceslist/") => """[{"port":"/dev/ttyUSB0","vid":"0403","pid":"6014"}]""",
                _ when path.StartsWith("communicationinfo/") => """{"communicationEstablished":false}""",
                _ => "true",
            };
            return Task.FromResult(new HttpResponseMessage(System.Net.HttpStatusCode.OK) { Content = new StringContent(json, System.Text.Encoding.UTF8, "application/json") });
        }
    }

    public void Dispose()
    {
        ctx.Dispose();
        // Removes the temp folder, with the settings file and any reports.
        if (Directory.Exists(dataFolder))
            Directory.Delete(dataFolder, true);
    }
}
