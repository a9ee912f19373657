/*
 * The signal and calibration screens through bUnit: the signal analyzer's potentiometer and the
 * automatic calibration against the back end hosted in memory on the emulated encoder, and the
 * manual calibration's offsets stage against a handler that answers as a Quadro encoder does
 * (the emulated encoder has no manual calibration), and the signal verification's collection
 * against a handler whose channel selection can fail and whose batch answers can be held back.
 * The settings file lives in a temp folder.
 */
using System.Net;
using System.Text;
using Frontend.Web.Clients;
using Frontend.Web.Components.Pages.Calibration;
using Frontend.Web.Components.Pages.SignalAnalyzer;
using Frontend.Web.Components.Pages.SignalVerification;
using Frontend.Web.Data;
using Microsoft.Extensions.DependencyInjection;
using Shared.Enums;
using Syncfusion.Blazor;

namespace Frontend.Tests;

/// <summary>
/// Each test gets its own instance of this class, and so its own bUnit context, service list and
/// settings folder, while the TestBackend fixture is shared by every test of the class; Dispose
/// removes the context and the folder.
/// </summary>
public class SignalAndCalibrationTests : IClassFixture<TestBackend>, IDisposable
{
    private readonly TestBackend backend;
    private readonly BunitContext ctx = new();
    /// <summary>
    /// A new Guid per instance, so tests never share or overwrite each other's settings file or
    /// output.
    /// </summary>
    private readonly string dataFolder = Path.Combine(Path.GetTempPath(), $"fe-sig-{Guid.NewGuid():N}");

    public SignalAndCalibrationTests(TestBackend backend)
    {
        this.backend = backend;
        // The settings file is loaded, pointed at the temp folder for output, and saved before any
        // component is rendered. Wait is used because a constructor cannot await, and it makes
        // sure the file is written before a test starts.
        var configService = new ConfigService(Path.Combine(dataFolder, "Config", "AppConfig.json"));
        var config = configService.Load();
        config.OutputFolder = dataFolder;
        configService.SaveAsync(config).Wait();
        // In loose mode, script calls that no test sets up return default values instead of
        // throwing, so the Syncfusion components can render without a browser.
        ctx.JSInterop.Mode = JSRuntimeMode.Loose;
        ctx.Services.AddSyncfusionBlazor();
        ctx.Services.AddSingleton(configService);
        ctx.Services.AddSingleton<EventNotification>();
        ctx.Services.AddSingleton<AutoCalibrationState>();
        ctx.Services.AddSingleton<ManagerEncoderInformation>();
        ctx.Services.AddScoped<ToastNotification>();
        ctx.Services.AddScoped<UIApparence>();
        ctx.Services.AddScoped<TabTitleState>();
    }

    [Fact]
    public async Task Potentiometer_ShowsTheEncoderLevels_AndAStepIsSaved()
    {
        // The client is registered before the render because the component gets it by injection
        // when it is created.
        string clientId = await backend.ConnectEmulatorAsync();
        var client = new PotentiometerClient(backend.CreateClient());
        ctx.Services.AddSingleton(client);

        var cut = ctx.Render<SignalAnalyzer_Potentiometer>(p => p
            .Add(c => c.ClientID, clientId)
            .Add(c => c.Channel, ChannelType.Fine)
            .Add(c => c.DeviceGate, new SemaphoreSlim(1, 1)));

        // The emulated encoder's fine level starts at 32. Up raises it to 33 on screen only,
        // marked "Not saved", and the save button writes it. The last check reads the value back
        // from the back end, so it shows 32 + 1 was stored there and not just on the page.
        cut.WaitForAssertion(() => Assert.Equal("32", cut.Find(".sa-pot-level").TextContent), TimeSpan.FromSeconds(10));
        cut.Find("button[title=Up]").Click();
        cut.WaitForAssertion(() => Assert.Contains("Not saved", cut.Find(".sa-pot-level").TextContent), TimeSpan.FromSeconds(10));
        cut.Find("button.sa-pot-save").Click();

        cut.WaitForAssertion(() => Assert.DoesNotContain("Not saved", cut.Find(".sa-pot-level").TextContent), TimeSpan.FromSeconds(10));
        Assert.Equal(33, (await client.GetInfoAsync(clientId)).Fine);
    }

    [Fact]
    public async Task AutoCalibration_RunsEveryStepAndShowsTheResults()
    {
        string clientId = await backend.ConnectEmulatorAsync();
        ctx.Services.AddSingleton(new AutoCalibrationClient(backend.CreateClient()));
        ctx.Services.AddSingleton(new GeneralClient(backend.CreateClient()));
        ctx.Services.AddSingleton(new ManualCalibrationClient(backend.CreateClient()));
        ctx.Services.AddSingleton(new PositionClient(backend.CreateClient()));

        var cut = ctx.Render<Calibration>(p => p.Add(c => c.ClientID, clientId));
        // Continue leads to the step with Start. WaitForAssertion retries the lambda until First
        // stops throwing, which is how the test waits for the button to appear.
        cut.FindAll("button").First(b => b.TextContent.Trim() == "Continue").Click();
        cut.WaitForAssertion(() => cut.FindAll("button").First(b => b.TextContent.Trim() == "Start"), TimeSpan.FromSeconds(10));
        cut.FindAll("button").First(b => b.TextContent.Trim() == "Start").Click();

        // The whole automatic run goes through the back end, so it gets a longer wait than the
        // single screen steps.
        cut.WaitForAssertion(() => Assert.Contains("Calibration Results", cut.Markup), TimeSpan.FromSeconds(30));
        Assert.Contains("Fine Sine Offset", cut.Markup);
        Assert.Contains("MAA", cut.Markup);
    }

    [Fact]
    public void ManualCalibration_ShowsTheOffsets_AndApplyMovesOnToCaa()
    {
        var handler = new QuadroManualCalibrationHandler();
        // Both clients share one handler, so Requests records the routes of both. The base address
        // is never contacted, because the handler answers every request itself.
        ctx.Services.AddSingleton(new ManualCalibrationClient(new HttpClient(handler) { BaseAddress = new Uri("http://127.0.0.1:5100/") }));
        ctx.Services.AddSingleton(new PositionClient(new HttpClient(handler) { BaseAddress = new Uri("http://127.0.0.1:5100/") }));

        var cut = ctx.Render<ManualCalibration>(p => p.Add(c => c.ClientID, "c1"));

        // 2.87 is the sineOffsetAfterMv the handler's status answer gives for each channel, so its
        // appearance shows the finished offsets stage was read and shown.
        cut.WaitForAssertion(() => Assert.Contains("2.87", cut.Markup), TimeSpan.FromSeconds(10));
        cut.FindAll("button").First(b => b.TextContent.Trim() == "CAA / MAA").Click();

        cut.WaitForAssertion(() => Assert.Contains("Start calibration", cut.Markup), TimeSpan.FromSeconds(10));
        // The handler stores paths without their leading slash, so the expected route is written
        // without one.
        Assert.Contains("manualcalibration/offsets/apply/c1", handler.Requests);
    }

    [Fact]
    public async Task SignalVerification_AFailedChannelChange_LeavesTheCollectionRunning()
    {
        ctx.Services.AddSingleton(new PositionClient(new HttpClient(new SinCosHandler()) { BaseAddress = new Uri("http://127.0.0.1:5100/") }));
        var cut = ctx.Render<SignalVerification_Lissajous>(p => p.Add(c => c.ClientID, "c1"));
        int samples = 0;
        // The callback keeps the last sample count it was given. It is reset after the failed
        // switch, so the second wait only passes when a batch arrives after that switch.
        await cut.InvokeAsync(() => cut.Instance.StartSinCosSamplingBatchAsync("c1", count => { samples = count; return Task.CompletedTask; }));
        cut.WaitForState(() => samples > 0, TimeSpan.FromSeconds(10));

        // The instrument refuses the coarse channel; the switch fails, and collection goes on.
        await Assert.ThrowsAsync<HttpRequestException>(() => cut.InvokeAsync(() => cut.Instance.ChangeCollectionChannelAsync("Coarse")));
        // Without this reset, the count left over from before the switch would pass the next wait
        // at once.
        samples = 0;
        cut.WaitForState(() => samples > 0, TimeSpan.FromSeconds(10));
        cut.Instance.StopSinCosSampling();
    }

    [Fact]
    public async Task SignalVerification_WhileThePageIsBusy_NoTickEditsThePlottedPoints()
    {
        var handler = new GatedSinCosHandler();
        ctx.Services.AddSingleton(new PositionClient(new HttpClient(handler) { BaseAddress = new Uri("http://127.0.0.1:5100/") }));
        var cut = ctx.Render<SignalVerification_Lissajous>(p => p.Add(c => c.ClientID, "c1"));
        int samples = 0;
        await cut.InvokeAsync(() => cut.Instance.StartSinCosSamplingBatchAsync("c1", count => { samples = count; return Task.CompletedTask; }));
        cut.WaitForState(() => samples > 0, TimeSpan.FromSeconds(10));
        // Close swaps in an open gate, so the next batch request holds. Waiting is released once a
        // batch request is actually parked, so the busy section below starts with a batch surely
        // pending.
        handler.Close();
        Assert.True(handler.Waiting.Wait(TimeSpan.FromSeconds(10)));

        // The next batch is answered while the page's thread is busy, as in a render or a channel
        // change; the chart's list must stay as it is until the page is free.
        bool edited = await cut.InvokeAsync(() =>
        {
            // This lambda runs on the renderer's dispatcher, which keeps the page's thread busy.
            // The gate is opened from there, and for up to one second the test watches whether the
            // plotted list changes. SpinUntil returns true only if it did.
            int count = cut.Instance.ChartPointsCurrentValues.Count;
            handler.Open();
            return SpinWait.SpinUntil(() => cut.Instance.ChartPointsCurrentValues.Count != count, TimeSpan.FromSeconds(1));
        });
        // Sampling is stopped before the assertion, so a failing assertion does not leave the loop
        // running.
        cut.Instance.StopSinCosSampling();

        Assert.False(edited);
    }

    /// <summary>Answers sin/cos batches of a turning shaft and the amplitude limits; selecting the coarse channel fails with 500.</summary>
    private class SinCosHandler : HttpMessageHandler
    {
        /// <summary>
        /// A count shared by all batch answers, raised with Interlocked because requests may
        /// overlap. Sin is 300 + n % 100 while cos stays 300: the first reading gives 301 and the
        /// hundredth gives 300 again.
        /// </summary>
        private int reading;

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            string path = request.RequestUri!.AbsolutePath.TrimStart('/');
            // Only a switch to the coarse channel fails with 500; other channel changes answer
            // true.
            if (path.StartsWith("position/setchannel/") && path.EndsWith("/Coarse"))
                return Task.FromResult(new HttpResponseMessage(HttpStatusCode.InternalServerError));
            string json = path.StartsWith("position/positionsincosbatch")
                ? "[" + string.Join(",", Enumerable.Range(0, 10).Select(_ => $$"""{"sin":{{300 + Interlocked.Increment(ref reading) % 100}},"cos":300}""")) + "]"
                : path.Contains("limit/") ? "400" : "true";
            return Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(json, Encoding.UTF8, "application/json") });
        }
    }

    /// <summary>A SinCosHandler whose batch answers, after Close, wait until Open.</summary>
    private class GatedSinCosHandler : SinCosHandler
    {
        /// <summary>
        /// The gate is completed in the constructor, so batches flow freely until Close is called.
        /// </summary>
        private TaskCompletionSource gate = new();

        public GatedSinCosHandler() => gate.SetResult();

        public SemaphoreSlim Waiting { get; } = new(0);

        /// <summary>
        /// With RunContinuationsAsynchronously, Open's SetResult does not run the held request's
        /// continuation inline on the caller. Otherwise it would run on the dispatcher thread that
        /// the busy section is holding.
        /// </summary>
        public void Close() => gate = new(TaskCreationOptions.RunContinuationsAsynchronously);

        public void Open() => gate.SetResult();

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // The gate is copied to a local first, so a Close or Open that replaces the field
            // during the wait cannot change which task this request awaits. Only batch requests
            // ever wait.
            var current = gate;
            if (!current.Task.IsCompleted && request.RequestUri!.AbsolutePath.Contains("positionsincosbatch"))
            {
                Waiting.Release();
                await current.Task;
            }
            return await base.SendAsync(request, cancellationToken);
        }
    }

    /// <summary>Answers the manual calibration routes as the back end does for a Quadro encoder whose offsets were sampled.</summary>
    private class QuadroManualCalibrationHandler : HttpMessageHandler
    {
        /// <summary>
        /// Requests can arrive at the same time, and List is not thread-safe, so adding is done
        /// under a lock.
        /// </summary>
        public List<string> Requests { get; } = new();

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            string path = request.RequestUri!.AbsolutePath.TrimStart('/');
            lock (Requests)
                Requests.Add(path);
            // Three channels, each with 3 of 3 required points collected and after-offsets of 2.87
            // and -1.8 mV.
            string channels = string.Join(",", new[] { 1, 2, 3 }.Select(c =>
                $$"""{"channel":{{c}},"collected":3,"required":3,"points":[{"sin":300,"cos":0},{"sin":0,"cos":300},{"sin":-300,"cos":0}],"sineOffsetAfterMv":2.87,"cosineOffsetAfterMv":-1.8}"""));
            // The info answer reports a supported three-speed encoder with ECRs 64/16/3 and every
            // channel sampled. The status answer reports sampling finished, and apply reports
            // success. Any other route answers true.
            string json = path switch
            {
                _ when path.StartsWith("manualcalibration/info/") =>
                    """{"supported":true,"message":null,"apMode":0,"threeSpeed":true,"fineEcr":64,"mediumEcr":16,"coarseEcr":3,"channels":[{"channel":1,"sampled":true,"minRadiusMv":300,"maxRadiusMv":500,"offsetLimitMv":25,"sineOffsetBeforeMv":0,"cosineOffsetBeforeMv":0},{"channel":2,"sampled":true,"minRadiusMv":200,"maxRadiusMv":400,"offsetLimitMv":50,"sineOffsetBeforeMv":0,"cosineOffsetBeforeMv":0},{"channel":3,"sampled":true,"minRadiusMv":200,"maxRadiusMv":500,"offsetLimitMv":35,"sineOffsetBeforeMv":0,"cosineOffsetBeforeMv":0}],"caaStageAvailable":true,"caaBeforeDeg":13.18,"maaBeforeDeg":0,"recommendedCaaPoints":12,"defaultSamplesPerChannel":3}""",
                _ when path.StartsWith("manualcalibration/offsets/status/") =>
                    $$"""{"phase":2,"currentChannel":3,"rotateWarning":false,"message":"Sampling is finished","error":null,"channels":[{{channels}}]}""",
                _ when path.StartsWith("manualcalibration/offsets/apply/") => """{"success":true,"message":"The offsets were saved."}""",
                _ => "true",
            };
            return Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(json, Encoding.UTF8, "application/json") });
        }
    }

    /// <summary>
    /// The Exists check keeps Delete from throwing when the folder is missing. Delete is recursive,
    /// so it also removes the Config subfolder.
    /// </summary>
    public void Dispose()
    {
        ctx.Dispose();
        if (Directory.Exists(dataFolder))
            Directory.Delete(dataFolder, true);
    }
}
