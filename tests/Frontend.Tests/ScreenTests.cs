/*
 * One short test per screen: the page renders with the real clients against the back end hosted in
 * memory, for a tab whose client id is connected to the emulated encoder, and shows what the
 * encoder (or the shipped data) holds; the ordering code generator builds a part number from the
 * chosen options, and the AI chat answers a prompt. Services are registered as Program.cs does.
 */
using Frontend.Web.Clients;
using Frontend.Web.Data;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.FileProviders;
using Shared.Models;
using Syncfusion.Blazor;
using Syncfusion.Blazor.InteractiveChat;
using Pages = Frontend.Web.Components.Pages;

namespace Frontend.Tests;

/// <summary>
/// Renders single screens in bUnit against the in-memory back end, each for a tab connected to the
/// emulated encoder. ConnectedTabAsync must run before any render. It connects the emulator and
/// makes the JS call that yields the tab's instance id return that client id. It also writes a
/// settings file in a per-instance temp folder, registers the services, stores the encoder's
/// information for the tab and marks the renderer as interactive. RenderPage then renders any page
/// type, passing ClientID only when the page declares it as a parameter, and each test polls the
/// markup or the shared state until the expected value shows.
/// </summary>
public class ScreenTests : IClassFixture<TestBackend>, IDisposable
{
    private readonly TestBackend backend;
    private readonly BunitContext ctx = new();
    private readonly string dataFolder = Path.Combine(Path.GetTempPath(), $"fe-screens-{Guid.NewGuid():N}");

    public ScreenTests(TestBackend backend)
    {
        this.backend = backend;
        ctx.JSInterop.Mode = JSRuntimeMode.Loose;
    }

    /// <summary>Registers the front end's services on the in-memory back end and connects a tab to the emulator.</summary>
    private async Task<string> ConnectedTabAsync()
    {
        string clientId = await backend.ConnectEmulatorAsync();
        // Components that ask the browser for their instance id receive the connected client id,
        // so the page and the emulator use one id.
        ctx.JSInterop.Setup<string>("clientIds.getInstanceId").SetResult(clientId);
        var configService = new ConfigService(Path.Combine(dataFolder, "Config", "AppConfig.json"));
        var config = configService.Load();
        config.OutputFolder = dataFolder;
        await configService.SaveAsync(config);

        var s = ctx.Services;
        s.AddSyncfusionBlazor();
        s.AddSingleton<IConfiguration>(new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?> { ["BackendUrl"] = "http://127.0.0.1:5100/" }).Build());
        // Unlike the temp host used in the other test classes, this one points at the front end's
        // real web root, so shipped files can be read.
        s.AddSingleton<IWebHostEnvironment>(new WebRoot());
        s.AddSingleton(configService);
        // Every client gets its own HttpClient on the in-memory server.
        s.AddSingleton(new AssistantClient(backend.CreateClient()));
        s.AddSingleton(new AutoCalibrationClient(backend.CreateClient()));
        s.AddSingleton(new CommunicationClient(backend.CreateClient()));
        s.AddSingleton(new ConstantsClient(backend.CreateClient()));
        s.AddSingleton(new EncoderInfoClient(backend.CreateClient()));
        s.AddSingleton(new EvaluationOptionsClient(backend.CreateClient()));
        s.AddSingleton(new FiltersClient(backend.CreateClient()));
        s.AddSingleton(new GeneralClient(backend.CreateClient()));
        s.AddSingleton(new ManualCalibrationClient(backend.CreateClient()));
        s.AddSingleton(new NCPClient(backend.CreateClient()));
        s.AddSingleton(new OperationalModeClient(backend.CreateClient()));
        s.AddSingleton(new PositionClient(backend.CreateClient()));
        s.AddSingleton(new PotentiometerClient(backend.CreateClient()));
        s.AddSingleton<EventNotification>();
        s.AddSingleton<AppVersion>();
        s.AddSingleton<ScreenRecorder>();
        s.AddSingleton<AutoCalibrationState>();
        s.AddSingleton<ManagerEncoderInformation>();
        s.AddSingleton<ManagerConnectionInformation>();
        s.AddSingleton<ManagerConfiguration>();
        s.AddSingleton<ManagerPositionAndCount>();
        s.AddSingleton<ManagerPositionRecorded>();
        s.AddSingleton<ManagerEvaluationOptions>();
        s.AddSingleton<ManagerOrderingCodeRequest>();
        s.AddSingleton<ManagerWatchDog>();
        s.AddScoped<ToastNotification>();
        s.AddScoped<ClientIdentityProvider>();
        s.AddScoped<UIApparence>();
        s.AddScoped<UIState>();
        s.AddScoped<TabTitleState>();
        s.AddScoped<ConnectionInfo>();
        s.AddScoped<StepperState>();
        s.AddScoped<ChannelState>();
        s.AddScoped<MainMenuModel>();
        s.AddScoped<PositionNotification>();
        s.AddScoped<EncoderInformationModel>();
        s.AddScoped<ConnectionAutoConnector>();

        // As the connection page does: the encoder's information is kept for the tab.
        var info = await new EncoderInfoClient(backend.CreateClient()).GetEncoderInfoAsync(clientId);
        ctx.Services.GetRequiredService<ManagerEncoderInformation>().AddEncoderInformation(clientId, info);
        // Called after registration, so every screen renders as interactive in Server mode.
        ctx.SetRendererInfo(new RendererInfo("Server", true));
        return clientId;
    }

    /// <summary>
    /// Wraps the page in a render fragment, so the component type can be chosen at run time.
    /// </summary>
    private IRenderedComponent<Bunit.Rendering.ContainerFragment> RenderPage(Type page, string clientId) =>
        ctx.Render(builder =>
        {
            builder.OpenComponent(0, page);
            // Reflection checks that ClientID exists and carries [Parameter]. Blazor throws when
            // given an attribute that a component has no parameter for.
            if (page.GetProperty("ClientID") is { } property && property.GetCustomAttributes(typeof(ParameterAttribute), true).Length > 0)
                builder.AddAttribute(1, "ClientID", clientId);
            builder.CloseComponent();
        });

    /// <summary>
    /// Each row names a screen and a string its markup must contain once loaded.
    /// </summary>
    [Theory]
    [InlineData(typeof(Pages.EncoderInformation.EncoderInformation_Description), "VLP-140")]
    [InlineData(typeof(Pages.EncoderInformation.EncoderInformation_Specification), "Resolution")]
    [InlineData(typeof(Pages.Constants.Constants), "value=\"64\"")]
    [InlineData(typeof(Pages.Help.About), "00.01.00.01")]
    [InlineData(typeof(Pages.Help.ReleaseNotes), "- Tools: angle conversion and ordering-code generator.")]
    [InlineData(typeof(Pages.Position.Position_Secondary), "225100064")]
    public async Task Screen_ShowsWhatTheEmulatedEncoderHolds(Type page, string expected)
    {
        string clientId = await ConnectedTabAsync();

        var cut = RenderPage(page, clientId);

        // Polled because pages fill in their data after the first render.
        cut.WaitForAssertion(() => Assert.Contains(expected, cut.Markup), TimeSpan.FromSeconds(10));
    }

    [Fact]
    public async Task OrderingCodeGenerator_BuildsThePartNumberFromTheChosenOptions()
    {
        await ConnectedTabAsync();
        // The id passed here is ignored unless the page declares a ClientID parameter.
        var cut = RenderPage(typeof(Pages.Tools.OrderingCodeGenerator), "");

        // The sample encoder of data/OrderingCodes: 50 mm, 20 bit, 12 bit shaft counter, BiSS.
        cut.WaitForState(() => cut.FindAll("select.ocg-select").Count == 5);
        // The select at index 0 keeps its rendered value, and selects 1 to 4 each receive one
        // option id in turn.
        foreach (var (index, id) in new[] { (1, "od-50"), (2, "res-20"), (3, "stc-12"), (4, "if-biss") })
            await cut.FindAll("select.ocg-select")[index].ChangeAsync(new ChangeEventArgs { Value = id });
        await cut.FindAll("button").Single(b => b.TextContent.Trim() == "Copy").ClickAsync(new MouseEventArgs());

        // Copy calls navigator.clipboard.writeText, which loose mode records. Its first argument
        // is the generated part number.
        Assert.Equal("SE-50-20M12-B", ctx.JSInterop.VerifyInvoke("navigator.clipboard.writeText").Arguments[0]);
    }

    [Fact]
    public async Task AIChat_AnswersAboutTheConnectedEncoder()
    {
        await ConnectedTabAsync();
        var configService = ctx.Services.GetRequiredService<ConfigService>();
        var config = configService.Load();
        // Changed in the settings file before the chat component is rendered, so the component can
        // read the new value.
        config.ForceOfflineInternetConnection = 1;
        await configService.SaveAsync(config);
        var cut = ctx.Render<Pages.MainComponents.Main_AIChat>();

        // Typed (as the browser script reports it) and sent with Enter. The question names no
        // encoder: the chat sends the catalog number the tab holds.
        var view = cut.FindComponent<SfAIAssistView>().Instance;
        await cut.InvokeAsync(() => view.UpdateFooterState("What is the max speed?", false, false, true));
        cut.Find(".e-assist-textarea").KeyDown(new KeyboardEventArgs { Key = "Enter" });

        cut.WaitForAssertion(() => Assert.Contains("your connected encoder (VLP-140)", cut.Find(".ai-answer-text").TextContent), TimeSpan.FromSeconds(10));
        Assert.Equal("VLP-140", cut.Find(".ai-product-name").TextContent);
    }

    [Fact]
    public async Task PositionMain_TheDialPollsThePositionOfTheTurningEncoder()
    {
        string clientId = await ConnectedTabAsync();
        // The same singleton the dial writes its readings into.
        var positions = ctx.Services.GetRequiredService<ManagerPositionAndCount>();

        var cut = RenderPage(typeof(Pages.Position.Position_Main), clientId);

        Assert.NotEmpty(cut.FindAll(".e-circulargauge"));
        // Counts moving away from 0 shows that the dial kept polling the turning encoder.
        cut.WaitForAssertion(() => Assert.NotEqual(0, positions.Dic[clientId].Counts), TimeSpan.FromSeconds(10));
    }

    [Fact]
    public async Task SignalAnalyzer_SamplesReachTheScopeAndTheElectricAngle()
    {
        string clientId = await ConnectedTabAsync();

        var cut = RenderPage(typeof(Pages.SignalAnalyzer.SignalAnalyzer), clientId);

        // The emulated signals swing between -300 and 300 mV; the angle readout leaves "--" once fed.
        cut.WaitForAssertion(() => Assert.Contains("-300.0", cut.Find(".sa-scope").TextContent), TimeSpan.FromSeconds(10));
        cut.WaitForAssertion(() => Assert.DoesNotContain("--", cut.Find(".sa-angle .sa-readout-value").TextContent), TimeSpan.FromSeconds(10));
    }

    public void Dispose()
    {
        ctx.Dispose();
        if (Directory.Exists(dataFolder))
            Directory.Delete(dataFolder, true);
    }

    /// <summary>The front end's web root (004_FrontendWeb/wwwroot), found above the test's folder.</summary>
    private sealed class WebRoot : IWebHostEnvironment
    {
        public WebRoot()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            // Walks up from the test's output folder until a parent directory holds
            // 004_FrontendWeb/wwwroot.
            while (dir != null && !Directory.Exists(Path.Combine(dir.FullName, "004_FrontendWeb", "wwwroot")))
                dir = dir.Parent;
            ContentRootPath = Path.Combine(dir!.FullName, "004_FrontendWeb");
            WebRootPath = Path.Combine(ContentRootPath, "wwwroot");
            // Physical providers serve the real files of the web root and content root.
            WebRootFileProvider = new PhysicalFileProvider(WebRootPath);
            ContentRootFileProvider = new PhysicalFileProvider(ContentRootPath);
        }

        public string WebRootPath { get; set; }
        public IFileProvider WebRootFileProvider { get; set; }
        public string ApplicationName { get; set; } = "Frontend.Web";
        public IFileProvider ContentRootFileProvider { get; set; }
        public string ContentRootPath { get; set; }
        public string EnvironmentName { get; set; } = "Test";
    }
}
