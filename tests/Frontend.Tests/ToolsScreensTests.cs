/*
 * The recording tool, evaluation options, parameters and angle conversion screens through bUnit,
 * with the typed clients on the back end hosted in memory (emulated encoder). The data folder of
 * each test is a temp folder named in its own settings file.
 */
using Frontend.Web.Clients;
using Frontend.Web.Components.Pages.Constants;
using Frontend.Web.Components.Pages.EvaluationOptions;
using Frontend.Web.Components.Pages.RecordingTool;
using Frontend.Web.Components.Pages.Tools;
using Frontend.Web.Data;
using Microsoft.Extensions.DependencyInjection;
using Shared.Enums;
using Shared.Models;
using Shared.Records;
using Syncfusion.Blazor;

namespace Frontend.Tests;

public class ToolsScreensTests : IClassFixture<TestBackend>, IDisposable
{
    private readonly TestBackend backend;
    private readonly BunitContext ctx = new();
    private readonly string dataFolder = Path.Combine(Path.GetTempPath(), $"fe-tools-{Guid.NewGuid():N}");
    private readonly ConfigService configService;

    public ToolsScreensTests(TestBackend backend)
    {
        this.backend = backend;
        configService = new ConfigService(Path.Combine(dataFolder, "Config", "AppConfig.json"));
        var config = configService.Load();
        config.OutputFolder = dataFolder;
        configService.SaveAsync(config).Wait();
        ctx.JSInterop.Mode = JSRuntimeMode.Loose;

        var s = ctx.Services;
        s.AddSyncfusionBlazor();
        s.AddSingleton(configService);
        s.AddSingleton(new GeneralClient(backend.CreateClient()));
        s.AddSingleton(new FiltersClient(backend.CreateClient()));
        s.AddSingleton(new ConstantsClient(backend.CreateClient()));
        s.AddSingleton(new AutoCalibrationClient(backend.CreateClient()));
        s.AddSingleton(new EvaluationOptionsClient(backend.CreateClient()));
        s.AddSingleton(new PositionClient(backend.CreateClient()));
        s.AddSingleton(new OperationalModeClient(backend.CreateClient()));
        s.AddSingleton<EventNotification>();
        s.AddSingleton<AutoCalibrationState>();
        s.AddSingleton<ManagerEncoderInformation>();
        s.AddSingleton<ManagerConfiguration>();
        s.AddSingleton<ManagerPositionAndCount>();
        s.AddSingleton<ManagerPositionRecorded>();
        s.AddSingleton<ManagerEvaluationOptions>();
        s.AddSingleton<ManagerOrderingCodeRequest>();
        s.AddScoped<ToastNotification>();
        s.AddScoped<ClientIdentityProvider>();
        s.AddScoped<TabTitleState>();
    }

    private async Task<string> ConnectAsync(string serial)
    {
        string clientId = await backend.ConnectEmulatorAsync();
        ctx.Services.GetRequiredService<ManagerEncoderInformation>().Dic[clientId] =
            new EncoderInformationModel { SerialNumber = serial, CatalogNumber = "VLP-140-SH-S0-EVL", Resolution = "19 bit" };
        return clientId;
    }

    [Fact]
    public async Task RecordingTool_OpensTheNewestRecordingOfTheEncoder_WithItsStatistics()
    {
        string clientId = await ConnectAsync("SN7");
        string logs = Path.Combine(dataFolder, "Position_Logs");
        Directory.CreateDirectory(logs);
        File.WriteAllLines(Path.Combine(logs, "Position_SN7_2026-01-02_10-00-00.csv"),
        [
            "Serial Number,SN7", "Timestamp,Position_deg,Counts",
            "2026-01-02 10:00:00.000,10.0000,100", "2026-01-02 10:00:01.000,30.0000,300", "2026-01-02 10:00:02.000,20.0000,200",
        ]);

        // The min/max markers are series of their own: the render has to settle, not redraw for ever.
        var render = Task.Run(() => ctx.Render<RecordingTool>(p => p.Add(c => c.ClientID, clientId)));
        Assert.True(render.Wait(TimeSpan.FromSeconds(30)), "the recording tool did not finish rendering");
        var cut = render.Result;

        cut.WaitForAssertion(() =>
        {
            Assert.Contains("Position recorded on", cut.Markup);
            var statistics = cut.FindComponent<RecordingTool_Statistics>().Instance;
            Assert.Equal((3, 10.0, 30.0), (statistics.PointCount, statistics.MinYValue, statistics.MaxYValue));
        }, TimeSpan.FromSeconds(10));
    }

    [Fact]
    public async Task EvaluationOptions_ApplyWritesTheChosenProtocol()
    {
        string clientId = await ConnectAsync("SN8");
        var client = ctx.Services.GetRequiredService<EvaluationOptionsClient>();
        Assert.Equal(ProtocolType.SSi, await client.GetProtocolAsync(clientId));

        var cut = ctx.Render<EvaluationOptions>(p => p.Add(c => c.ClientID, clientId));
        cut.WaitForAssertion(() => Assert.False(cut.FindAll("input[name=evo-protocol]")[1].HasAttribute("disabled")), TimeSpan.FromSeconds(10));
        await cut.InvokeAsync(() => cut.FindAll("input[name=evo-protocol]")[1].Change(true));
        cut.WaitForAssertion(() => Assert.False(cut.FindAll("button").Single(b => b.TextContent.Trim() == "Apply").HasAttribute("disabled")));
        await cut.InvokeAsync(() => cut.FindAll("button").Single(b => b.TextContent.Trim() == "Apply").Click());

        // The emulated encoder accepts the protocol write but always reports SSi, so the page's
        // summary of the accepted writes is what shows the apply.
        var toasts = ctx.Services.GetRequiredService<ToastNotification>();
        cut.WaitForAssertion(() => Assert.Contains("Protocol", toasts.ToastMsg?.Content ?? string.Empty), TimeSpan.FromSeconds(20));
    }

    [Fact]
    public async Task Parameters_ExportToExcelWritesTheEncodersParametersIntoExcelFiles()
    {
        string clientId = await ConnectAsync("SN9");
        var cut = ctx.Render<Constants>(p => p.Add(c => c.ClientID, clientId));
        cut.WaitForAssertion(() => Assert.Contains("mV", cut.Markup), TimeSpan.FromSeconds(10));

        await cut.InvokeAsync(() => ctx.Services.GetRequiredService<EventNotification>()
            .NotifyOn_ExportParametersToExcel(new PairRecord<bool> { Id = clientId, Data = true }));

        string folder = Path.Combine(dataFolder, "Excel_Files");
        cut.WaitForAssertion(() => Assert.Single(Directory.Exists(folder) ? Directory.GetFiles(folder, "Parameters_SN9_*.xlsx") : []), TimeSpan.FromSeconds(10));
        using var workbook = new ClosedXML.Excel.XLWorkbook(Directory.GetFiles(folder).Single());
        Assert.Contains(workbook.Worksheets.First().CellsUsed(), c => c.GetString() == "VLP-140-SH-S0-EVL");
    }

    [Fact]
    public void AngleConversion_ConvertsAQuarterRevolutionIntoEveryUnit()
    {
        var cut = ctx.Render<Tools_AngleConversion>();

        cut.Find(".angle-card input").Input("0.25");
        cut.FindAll("button").Single(b => b.TextContent.Trim() == "Convert").Click();

        cut.WaitForAssertion(() =>
        {
            Assert.Contains("90.000", cut.Markup);
            Assert.Contains("1.571", cut.Markup);
        });
    }

    public void Dispose()
    {
        ctx.Dispose();
        if (Directory.Exists(dataFolder))
            Directory.Delete(dataFolder, true);
    }
}
