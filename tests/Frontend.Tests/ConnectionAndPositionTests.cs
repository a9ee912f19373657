/*
 * The connection card and the position dashboard through bUnit, with the real clients on the back
 * end (009) hosted in memory on the emulated encoder: connect, disconnect and the port list, last
 * session, the step list, the status strip, reverse rotation, recording to CSV, and a failed
 * amplitude read. The settings file and data folder of each test live in a temp folder.
 */
using System.Globalization;
using System.Net;
using Frontend.Web.Clients;
using Frontend.Web.Components.Pages.Connection;
using Frontend.Web.Components.Pages.Position;
using Frontend.Web.Data;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.FileProviders;
using Shared.Enums;
using Shared.Models;
using Shared.Records;
using Syncfusion.Blazor;
using Syncfusion.Blazor.MultiColumnComboBox;

namespace Frontend.Tests;

/// <summary>
/// Renders the connection and position components in a bUnit context whose services follow the
/// app's registrations. The typed clients point at the in-memory back end or at a stub handler. The
/// constructor writes a settings file whose output folder is a per-instance temp folder, and it
/// points GlobalsShared.DataRootFolder there, so files the components write land where the test
/// reads them and Dispose removes them. Each test calls AddServices with its own HTTP client
/// factory before rendering; that is how one test records request paths and another makes every
/// read fail. Some tests stub child components they do not inspect.
/// </summary>
public class ConnectionAndPositionTests : IClassFixture<TestBackend>, IDisposable
{
    private readonly TestBackend backend;
    /// <summary>
    /// xUnit creates a new instance for each test, so each test gets its own context and temp
    /// folder.
    /// </summary>
    private readonly BunitContext ctx = new();
    private readonly string dataFolder = Path.Combine(Path.GetTempPath(), $"fe-pos-{Guid.NewGuid():N}");
    private readonly ConfigService configService;

    public ConnectionAndPositionTests(TestBackend backend)
    {
        this.backend = backend;
        configService = new ConfigService(Path.Combine(dataFolder, "Config", "AppConfig.json"));
        var config = configService.Load();
        config.OutputFolder = dataFolder;
        // Uses Wait because a constructor cannot await, and the file must exist before any
        // component loads it.
        configService.SaveAsync(config).Wait();
        // This is a static value, so each test instance sets it again to its own folder.
        GlobalsShared.DataRootFolder = dataFolder;
        // In loose mode, JS interop calls with no setup return default values instead of throwing.
        ctx.JSInterop.Mode = JSRuntimeMode.Loose;
    }

    /// <summary>The services Program.cs registers that these cards use, every client on the given HTTP client factory.</summary>
    private void AddServices(Func<HttpClient> http)
    {
        var s = ctx.Services;
        s.AddSyncfusionBlazor();
        s.AddSingleton(configService);
        // Each client takes its own HttpClient from the factory, so a handler instance that the
        // factory shares sees the requests of every client.
        s.AddSingleton(new CommunicationClient(http()));
        s.AddSingleton(new NCPClient(http()));
        s.AddSingleton(new EncoderInfoClient(http()));
        s.AddSingleton(new PositionClient(http()));
        s.AddSingleton(new EvaluationOptionsClient(http()));
        s.AddSingleton(new OperationalModeClient(http()));
        // Gives components a content root and web root inside the temp folder, both backed by
        // empty file providers.
        s.AddSingleton<IWebHostEnvironment>(new TestHostEnvironment(dataFolder));
        s.AddSingleton<EventNotification>();
        s.AddSingleton<AutoCalibrationState>();
        s.AddSingleton<ManagerEncoderInformation>();
        s.AddSingleton<ManagerConnectionInformation>();
        s.AddSingleton<ManagerConfiguration>();
        s.AddSingleton<ManagerPositionAndCount>();
        s.AddSingleton<ManagerPositionRecorded>();
        s.AddSingleton<ManagerEvaluationOptions>();
        s.AddSingleton<ManagerWatchDog>();
        s.AddScoped<ToastNotification>();
        s.AddScoped<ClientIdentityProvider>();
        s.AddScoped<UIApparence>();
        s.AddScoped<UIState>();
        s.AddScoped<TabTitleState>();
        s.AddScoped<ConnectionInfo>();
        s.AddScoped<PositionNotification>();
        s.AddScoped<EncoderInformationModel>();
        // Marks rendering as interactive in Server mode, for components that check RendererInfo.
        ctx.Renderer.SetRendererInfo(new RendererInfo("Server", true));
    }

    /// <summary>
    /// Clicks the first button whose trimmed text matches exactly; First throws if no button
    /// matches.
    /// </summary>
    private static void ClickButton(IRenderedComponent<IComponent> cut, string text) =>
        cut.FindAll("button").First(b => b.TextContent.Trim() == text).Click();

    [Fact]
    public void ConnectionControl_ConnectsToTheEmulator_DisconnectsWithANewPortList_AndLastSessionReconnects()
    {
        AddServices(backend.CreateClient);
        IRenderedComponent<IComponent> cut = ctx.Render<Connection_Control>();

        // No device on this machine: the emulated port is offered and connected at once.
        cut.WaitForAssertion(() => Assert.Contains(cut.FindAll("button"), b => b.TextContent.Trim() == "Disconnect"), TimeSpan.FromSeconds(10));
        // The connect also stores the emulated port in the settings file, which is read back here
        // from disk.
        Assert.Equal("COM100", configService.Load().Port);
        var combo = cut.FindComponent<SfMultiColumnComboBox<string, Connection_Control.PortInfo>>();
        // Kept by reference: NotSame passes only once the component assigns a new list after
        // Disconnect, not when it edits this one.
        var listWhileConnected = combo.Instance.DataSource;

        ClickButton(cut, "Disconnect");
        cut.WaitForAssertion(() => Assert.NotSame(listWhileConnected, combo.Instance.DataSource), TimeSpan.FromSeconds(10));
        Assert.Contains(cut.FindAll("button"), b => b.TextContent.Trim() == "Connect");
        // After disconnecting, the list holds exactly one entry, the emulated port.
        var port = Assert.Single(combo.Instance.DataSource);
        Assert.Equal(("COM100", "Quadro Emulation"), (port.Port, port.Type));

        ClickButton(cut, "Last Session");
        cut.WaitForAssertion(() => Assert.Contains(cut.FindAll("button"), b => b.TextContent.Trim() == "Disconnect"), TimeSpan.FromSeconds(10));
    }

    [Fact]
    public void ConnectionStepper_ShowsTheStepSetBeforeItRendered()
    {
        AddServices(backend.CreateClient);
        // The step is set on the scoped state before the first render. Connected then marks two
        // list items as completed.
        ctx.Services.GetRequiredService<ConnectionInfo>().Step = ConnectionStep.Connected;

        var cut = ctx.Render<Connection_Stepper>();

        Assert.Equal(2, cut.FindAll("li.is-completed").Count);
    }

    [Fact]
    public async Task PositionMain_ShowsTheStatusStrip_AndReverseRotationReachesTheEncoder()
    {
        // One shared handler instance serves every client, so Paths collects the requests of all
        // of them.
        var sent = new RecordingHandler(backend.Server.CreateHandler());
        AddServices(() => new HttpClient(sent) { BaseAddress = backend.Server.BaseAddress });
        string clientId = await backend.ConnectEmulatorAsync();
        // The gauge and amplitude card are stubbed; only the main card's own markup and styles are
        // checked.
        ctx.ComponentFactories.AddStub<Position_Gauge>();
        ctx.ComponentFactories.AddStub<Position_SignalAmplitude>();

        var main = ctx.Render<Position_Main>(p => p.Add(c => c.ClientID, clientId));
        Assert.Contains("CW Rotation", main.Markup);
        // The strip's own rule shows it, and no other ".hidden" rule on the page hides it.
        Assert.DoesNotMatch(@"\.hidden \{\s*visibility: hidden", main.Markup);
        Assert.Matches(@"\.hidden \{\s*visibility: visible", main.Markup);

        // Rendered on its own, with the same title the main card showed, so its switch can be
        // clicked directly.
        var card = ctx.Render<Position_ReverseRotation>(p => p.Add(c => c.ClientID, clientId).Add(c => c.CardTitle, "CW Rotation"));
        // The card seeds its switch from the encoder first; the click comes after that read.
        card.WaitForState(() => card.RenderCount >= 2, TimeSpan.FromSeconds(10));
        card.Find(".e-switch-track").Click();
        // The emulated encoder keeps no direction, so the request itself is checked.
        card.WaitForAssertion(() => Assert.Contains($"/position/setreverserotation/{clientId}/1", sent.Paths), TimeSpan.FromSeconds(10));
    }

    [Theory]
    [InlineData("en-US")]
    [InlineData("de-DE")]
    public async Task RecordCard_StartAndStop_WritesTheRecordedPositionsToCsv(string culture)
    {
        // A decimal comma must not split the position into two columns of either file.
        CultureInfo.CurrentCulture = new CultureInfo(culture);
        AddServices(backend.CreateClient);
        string clientId = await backend.ConnectEmulatorAsync();
        // The record card needs the encoder's information in the manager. Its Id is set to the
        // client id it is stored under.
        var info = await new EncoderInfoClient(backend.CreateClient()).GetEncoderInfoAsync(clientId);
        info.Id = clientId;
        ctx.Services.GetRequiredService<ManagerEncoderInformation>().AddEncoderInformation(clientId, info);

        // The gauge and record card render together as real components, and each writes its own
        // CSV file.
        var cut = ctx.Render(builder =>
        {
            builder.OpenComponent<Position_Gauge>(0);
            builder.AddComponentParameter(1, "ClientID", clientId);
            builder.CloseComponent();
            builder.OpenComponent<Position_Record>(2);
            builder.AddComponentParameter(3, "ClientID", clientId);
            builder.AddComponentParameter(4, "Expand", true);
            builder.CloseComponent();
        });
        cut.FindAll("button").First(b => b.TextContent.Trim() == "Start").Click();
        // Real time passes so that several readings arrive between Start and Stop; the check for
        // more than three lines depends on this.
        await Task.Delay(1500);
        cut.FindAll("button").First(b => b.TextContent.Trim() == "Stop").Click();

        string folder = Path.Combine(dataFolder, "Position_Logs");
        // The files appear after Stop, so the count is polled until both exist.
        cut.WaitForAssertion(() => Assert.Equal(2, Directory.GetFiles(folder, "*.csv").Length), TimeSpan.FromSeconds(10));
        string card = Directory.GetFiles(folder, "Position_*.csv").Single();
        string[] lines = File.ReadAllLines(card);
        // The first line is left unchecked, the column names are on the second, and data starts on
        // the third.
        Assert.Equal("Timestamp,Position_deg,Counts", lines[1]);
        Assert.True(lines.Length > 3);
        // Exactly three fields per line. A position written as 12,5 under de-DE would split into
        // 12 and 5 and give four.
        Assert.All(lines.Skip(2), line => Assert.Equal(3, line.Split(',').Length));
        string gauge = Directory.GetFiles(folder, "*.csv").Single(f => f != card);
        // Every line of the gauge's file, including the first, must have four fields.
        Assert.All(File.ReadAllLines(gauge), line => Assert.Equal(4, line.Split(',').Length));
    }

    [Fact]
    public async Task SignalAmplitude_AFailedReadIsLogged_AndTheCardKeepsRunning()
    {
        // FailingHandler answers every request itself; the address only lets relative request
        // paths resolve.
        AddServices(() => new HttpClient(new FailingHandler()) { BaseAddress = new Uri("http://127.0.0.1:5100/") });
        // A random id with no connection behind it; the handler answers 500 whatever the id.
        string clientId = Guid.NewGuid().ToString("N");
        var log = new StringWriter();
        var console = Console.Out;
        // Console output is captured in a TextWriter.Synchronized wrapper, so writes from the
        // component and ToString calls from the test are serialized.
        Console.SetOut(TextWriter.Synchronized(log));
        try
        {
            var cut = ctx.Render<Position_SignalAmplitude>(p => p.Add(c => c.ClientID, clientId));
            var events = ctx.Services.GetRequiredService<EventNotification>();

            // A read the back end answers with 500 is logged, and the next trigger reads again.
            string line = $"{clientId}: GetSignalAmplitude error: Response status code does not indicate success: 500";
            for (int reads = 1; reads <= 2; reads++)
            {
                await cut.InvokeAsync(() => events.NotifyOn_GetSignalAmplitude(clientId));
                // Counts the exact error line by splitting on it: n occurrences give n + 1 pieces.
                // The second pass expects 2, which shows the card read again after the first
                // failure.
                cut.WaitForAssertion(() => Assert.Equal(reads, log.ToString().Split(line).Length - 1), TimeSpan.FromSeconds(10));
            }
        }
        finally
        {
            // Restores the console even when an assertion fails.
            Console.SetOut(console);
        }
    }

    public void Dispose()
    {
        ctx.Dispose();
        // An IOException during deletion is ignored so cleanup does not fail the test.
        try { Directory.Delete(dataFolder, true); } catch (IOException) { }
    }

    /// <summary>A back end that answers 500 to everything, as it does while operational mode starts.</summary>
    private sealed class FailingHandler : HttpMessageHandler
    {
        /// <summary>
        /// Answers 500 with no body to every request, whatever its path.
        /// </summary>
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken) =>
            Task.FromResult(new HttpResponseMessage(HttpStatusCode.InternalServerError));
    }

    /// <summary>Passes every request on to the back end and keeps its path.</summary>
    private sealed class RecordingHandler(HttpMessageHandler inner) : DelegatingHandler(inner)
    {
        public List<string> Paths { get; } = new();

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // Locked because clients may send requests from several threads at once.
            lock (Paths) Paths.Add(request.RequestUri!.AbsolutePath);
            return base.SendAsync(request, cancellationToken);
        }
    }

    private sealed class TestHostEnvironment(string root) : IWebHostEnvironment
    {
        /// <summary>
        /// Both roots sit in the test's temp folder, and the null providers serve no files.
        /// </summary>
        public string WebRootPath { get; set; } = Path.Combine(root, "wwwroot");
        public IFileProvider WebRootFileProvider { get; set; } = new NullFileProvider();
        public string ApplicationName { get; set; } = "Frontend.Web";
        public IFileProvider ContentRootFileProvider { get; set; } = new NullFileProvider();
        public string ContentRootPath { get; set; } = root;
        public string EnvironmentName { get; set; } = "Development";
    }
}
