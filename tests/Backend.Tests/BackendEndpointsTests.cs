/*
 * One test per endpoint group of the back end, through HTTP against the emulated encoder (choose the
 * driver, connect, then read), and the error paths the groups rest on.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Shared.Code;
using Shared.Dtos;
using Shared.Enums;
using Shared.Models;

namespace Backend.Tests;

/// <summary>
/// Drives each endpoint group of the back end over HTTP through the in-memory host that
/// BackendFactory shares across the class. Tests that need an encoder first call
/// ConnectEmulatorAsync, which selects the emulated driver for a new client id and then connects
/// it, and then address that id in every route. Success paths read JSON bodies directly. Error
/// paths use GetAsync, because GetFromJsonAsync throws on a non-success status. They expect 400 for
/// rejected input and 500 for an unknown or unconnected client.
/// </summary>
public class BackendEndpointsTests : IClassFixture<BackendFactory>
{
    /// <summary>
    /// xUnit builds a new class instance per test, but the factory and its host are shared, so
    /// state kept per client id persists across tests.
    /// </summary>
    private readonly HttpClient client;

    public BackendEndpointsTests(BackendFactory factory)
    {
        client = factory.CreateClient();
    }

    /// <summary>Chooses the emulated encoder for a new client id and connects it on its port.</summary>
    private async Task<string> ConnectEmulatorAsync()
    {
        // A fresh id per call keeps tests from seeing each other's driver state; the "N" format
        // gives 32 hex digits without hyphens, which fits a single route segment.
        string clientId = Guid.NewGuid().ToString("N");
        // The driver is chosen before the connect call, the order this helper relies on; the enum
        // is interpolated into the route by its name.
        Assert.True(await client.GetFromJsonAsync<bool>($"ncp/setncp/{clientId}/{NCPTYPE.Emulation_Quadro_NCP}"));
        Assert.True(await client.GetFromJsonAsync<bool>($"ncp/connect/{clientId}/COM100"));
        return clientId;
    }

    [Fact]
    public async Task Ncp_SetConnectDisconnect()
    {
        string clientId = await ConnectEmulatorAsync();
        Assert.Equal(NCPTYPE.Emulation_Quadro_NCP, await client.GetFromJsonAsync<NCPTYPE>($"ncp/getncp/{clientId}"));
        Assert.Contains(clientId, await client.GetFromJsonAsync<List<string>>("ncp/connectedclients"));
        Assert.True(await client.GetFromJsonAsync<bool>($"ncp/disconnect/{clientId}"));
        // Once disconnected, the reconnect endpoint is expected to answer with the string "none".
        Assert.Equal("none", await client.GetFromJsonAsync<string>($"ncp/reconnect/{clientId}"));
    }

    [Fact]
    public async Task General_VersionAndReset()
    {
        // The reported version must equal the constant compiled into the business logic layer; no
        // client id is involved.
        Assert.Equal(BusinessLogicLayer.Version.BusinessLogicLayerVersion, await client.GetFromJsonAsync<string>("general/version"));
        string clientId = await ConnectEmulatorAsync();
        Assert.True(await client.GetFromJsonAsync<bool>($"general/resetsoftware/{clientId}"));
    }

    [Fact]
    public async Task CommunicationInfo_StatusAndWatchdog()
    {
        string clientId = await ConnectEmulatorAsync();
        var status = await client.GetFromJsonAsync<CommunicationDto>($"communicationinfo/{clientId}");
        Assert.True(status!.CommunicationEstablished);
        Assert.True(await client.GetFromJsonAsync<bool>($"communicationinfo/communicationalive/{clientId}"));
        // A connected emulator must not report its port as lost.
        Assert.False(await client.GetFromJsonAsync<bool>($"communicationinfo/portlost/{clientId}"));
    }

    [Fact]
    public async Task EncoderInfo_MergesDeviceAndCatalogue()
    {
        string clientId = await ConnectEmulatorAsync();
        var info = await client.GetFromJsonAsync<EncoderInformationModel>($"encoderinfo/{clientId}");
        Assert.Equal("VLP-140", info!.Family);
        Assert.False(string.IsNullOrEmpty(info.Description1));
        // The resolution comes back as text, and it must end with " bit".
        Assert.EndsWith(" bit", info.Resolution);
    }

    [Fact]
    public async Task Constants_EcrAndSpecifications()
    {
        string clientId = await ConnectEmulatorAsync();
        var ecrs = await client.GetFromJsonAsync<List<ParameterDto>>($"constants/ecrparameterslist/{clientId}");
        // The emulated encoder is expected to expose exactly three ECR parameters.
        Assert.Equal(3, ecrs!.Count);
        Assert.Contains("Resolution", await client.GetFromJsonAsync<string>($"constants/general/{clientId}/VLP-140-SH-S0-EVL"));
    }

    [Fact]
    public async Task Position_CountsAndAmplitude()
    {
        string clientId = await ConnectEmulatorAsync();
        var position = await client.GetFromJsonAsync<PositionAndCountModel>($"position/positionandcounts/{clientId}/19/{PositionUnit.Degree}");
        // With the Degree unit, the position must lie in 0 to 360; both bounds of InRange are
        // inclusive.
        Assert.InRange(position!.Position, 0, 360);
        var amplitude = await client.GetFromJsonAsync<ValueDto<double>>($"position/signalamplitude/{clientId}");
        Assert.InRange(amplitude!.Data, 250, 350);
    }

    [Fact]
    public async Task Position_SetChannelReportsTheSwitch()
    {
        string clientId = await ConnectEmulatorAsync();
        // All three channels are switched in turn on the same connection, and each switch must
        // report true.
        foreach (var channel in new[] { ChannelType.Fine, ChannelType.Medium, ChannelType.Coarse })
            Assert.True(await client.GetFromJsonAsync<bool>($"position/setchannel/{clientId}/{channel}"));
    }

    [Fact]
    public async Task AutoCalibration_StepAndParameters()
    {
        string clientId = await ConnectEmulatorAsync();
        Assert.Equal(new AutoCalibrationDto(true, ""), await client.GetFromJsonAsync<AutoCalibrationDto>($"autocalibration/finejitter/{clientId}"));
        // The emulated encoder's offsets before calibration, then after it.
        foreach (var expected in new[] { EmulationGeneratedData.ReadOffsetsBeforeCalibration(), EmulationGeneratedData.ReadOffsetsAfterCalibration() })
        {
            // The same request is sent on both passes, yet the first pass must return the before
            // set and the second the after set, so the order of the expected lists matters.
            var offsets = await client.GetFromJsonAsync<List<ParameterDto>>($"autocalibration/offsetparameterslist/{clientId}");
            // Each expected entry is projected to a ParameterDto, and the sequences are compared
            // element by element, in order.
            Assert.Equal(expected.Select(p => new ParameterDto(p.Name!, p.Value)), offsets!);
        }
    }

    [Fact]
    public async Task EvaluationOptions_ReadsAndRejectsBadFrequency()
    {
        string clientId = await ConnectEmulatorAsync();
        Assert.NotEmpty((await client.GetFromJsonAsync<int[]>($"evaluationoptions/getresolutionoptions/{clientId}"))!);
        // A working frequency of 40 must be refused with 400, not with a false body.
        var bad = await client.GetAsync($"evaluationoptions/setworkingfrequency/{clientId}/40");
        Assert.Equal(HttpStatusCode.BadRequest, bad.StatusCode);
        var apply = await client.PostAsJsonAsync($"evaluationoptions/apply/{clientId}",
            new EvaluationOptionsDto((int)ProtocolType.SSi, 19, false, 0, false, true));
        // Apply posts the full options object and reads its Success flag from the response body.
        Assert.True((await apply.Content.ReadFromJsonAsync<EvaluationOptionsApplyResultDto>())!.Success);
    }

    [Fact]
    public async Task Filters_AdditionalFiltersComeFromTheFile()
    {
        var filters = await client.GetFromJsonAsync<FiltersDto>("filters/getall");
        string file = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", "AdditionalFilters.json"));
        // The Additional list must equal the file in the output Data folder, deserialized with the
        // web defaults for camel-case names.
        Assert.Equal(JsonSerializer.Deserialize<FilterDto[]>(file, JsonSerializerOptions.Web), filters!.Additional);
    }

    [Fact]
    public async Task OperationalMode_NeedsNanoMic()
    {
        string clientId = await ConnectEmulatorAsync();
        // The emulator reports this mode as unavailable, and reading it is refused with 400.
        Assert.False(await client.GetFromJsonAsync<bool>($"operationalmode/available/{clientId}"));
        var read = await client.GetAsync($"operationalmode/read/{clientId}");
        Assert.Equal(HttpStatusCode.BadRequest, read.StatusCode);
    }

    [Fact]
    public async Task Assistant_AnswersOfflineAndFromSite()
    {
        var offline = await client.GetFromJsonAsync<AssistantAnswerDto>("assistant/ask/test?q=resolution%20of%20VLP-140&online=false");
        Assert.Contains(offline!.Products, p => p.Name == "VLP-140");
        // With online=false the answer comes only from the product catalogue, so no site pages
        // appear.
        Assert.Empty(offline.SitePages);
        var online = await client.GetFromJsonAsync<AssistantAnswerDto>("assistant/ask/test?q=resolution%20of%20VLP-140&online=true");
        // With online=true, the site search configured by BackendFactory returns one hit under
        // BaseAddress, so at least one page URL must start there.
        Assert.Contains(online!.SitePages, p => p.Url.StartsWith(SiteStandInHandler.BaseAddress));
    }

    [Fact]
    public async Task Assistant_FindsEncodersByANumberAfterAStopWord()
    {
        var answer = await client.GetFromJsonAsync<AssistantAnswerDto>("assistant/ask/test?q=which%20encoders%20have%20a%20resolution%20of%2020%20bits&online=false");
        // The number 20 follows the stop word "of" in the query, and the search must still match
        // products.
        Assert.NotEmpty(answer!.Products);
    }

    [Fact]
    public async Task ManualCalibration_RefusesEmulator()
    {
        string clientId = await ConnectEmulatorAsync();
        var info = await client.GetFromJsonAsync<ManualCalibrationInfoDto>($"manualcalibration/info/{clientId}");
        // The emulator is not supported for manual calibration, and the reason comes back in
        // Message.
        Assert.False(info!.Supported);
        Assert.False(string.IsNullOrEmpty(info.Message));
    }

    [Fact]
    public async Task Potentiometer_InfoAndAutoSetting()
    {
        string clientId = await ConnectEmulatorAsync();
        var info = await client.GetFromJsonAsync<PotentiometerInfoDto>($"potentiometer/info/{clientId}");
        Assert.True(info!.Supported);
        // The coarse value read from the info call is fed back as the starting value for the auto
        // setting.
        var result = await client.GetFromJsonAsync<PotentiometerAutoSettingDto>($"potentiometer/autosetting/{clientId}/{ChannelType.Coarse}/{info.Coarse}");
        Assert.True(result!.Success);
        // The radius found must lie within its own reported limits, inclusive.
        Assert.InRange(result.Radius, result.LowLimit, result.HighLimit);
    }

    [Fact]
    public async Task UnknownClient_IsAnErrorButNeverLost()
    {
        // This id is never given a driver, so every read has nothing to act on.
        string clientId = Guid.NewGuid().ToString("N");
        var response = await client.GetAsync($"constants/ecrparameterslist/{clientId}");
        Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
        var problem = await client.GetAsync($"evaluationoptions/getbuiltintest/{clientId}");
        Assert.Equal(HttpStatusCode.InternalServerError, problem.StatusCode);
        // Even for an unknown id, portlost answers false rather than failing.
        Assert.False(await client.GetFromJsonAsync<bool>($"communicationinfo/portlost/{clientId}"));
    }

    [Fact]
    public async Task DriverNotConnected_IsNotAliveAndReadsFail()
    {
        string clientId = Guid.NewGuid().ToString("N");
        // Selecting the hardware driver succeeds without a device, but no connect call follows.
        Assert.True(await client.GetFromJsonAsync<bool>($"ncp/setncp/{clientId}/{NCPTYPE.Quadro_NCP}"));
        Assert.False(await client.GetFromJsonAsync<bool>($"communicationinfo/communicationalive/{clientId}"));
        var problem = await client.GetAsync($"evaluationoptions/getbuiltintest/{clientId}");
        // Reads through a selected but unconnected driver fail with 500, just as they do for an
        // unknown id.
        Assert.Equal(HttpStatusCode.InternalServerError, problem.StatusCode);
    }
}
