/*
 * The Quadro-only routes against the device stand-in: a simulated Quadro encoder on a pseudo-terminal,
 * reached by the back end through its real serial code.
 */
using System.Net;
using System.Net.Http.Json;
using DeviceStandIn;
using Shared.Dtos;
using Shared.Enums;
using Shared.Models;

namespace Backend.Tests;

/// <summary>
/// All tests in this class share one back end through the class fixture.
/// </summary>
public class DeviceStandInTests : IClassFixture<BackendFactory>
{
    private readonly HttpClient client;

    public DeviceStandInTests(BackendFactory factory)
    {
        client = factory.CreateClient();
    }

    [Fact]
    public async Task QuadroOnSerialLine_ManualCalibrationAndErrorStatistics()
    {
        // The pseudo-terminal with the simulated encoder lives until the test ends and is closed
        // on dispose.
        using var line = new SerialLine();
        // A fresh client id keeps this session apart from any other using the same back end.
        string clientId = Guid.NewGuid().ToString("N");
        // The driver type is set before connecting; connect opens the pseudo-terminal by name.
        Assert.True(await client.GetFromJsonAsync<bool>($"ncp/setncp/{clientId}/{NCPTYPE.Quadro_NCP}"));
        Assert.True(await client.GetFromJsonAsync<bool>($"ncp/connect/{clientId}/{line.PortName}"));

        var info = await client.GetFromJsonAsync<EncoderInformationModel>($"encoderinfo/{clientId}");
        Assert.Equal("VLP-170", info!.Family);
        var manual = await client.GetFromJsonAsync<ManualCalibrationInfoDto>($"manualcalibration/info/{clientId}");
        Assert.True(manual!.Supported);
        Assert.Equal(3, manual.Channels.Count);
        var statistics = await client.GetAsync($"evaluationoptions/geterrorstatistics/{clientId}");
        Assert.Equal(HttpStatusCode.OK, statistics.StatusCode);

        // Disconnecting releases the port before the line is disposed.
        Assert.True(await client.GetFromJsonAsync<bool>($"ncp/disconnect/{clientId}"));
    }
}
