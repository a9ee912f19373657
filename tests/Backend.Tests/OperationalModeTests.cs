/*
 * The operational mode against the device stand-in: a simulated NanoMIC box with a Quadro encoder
 * behind it on a pseudo-terminal, which device detection takes for a NanoMIC through its setting,
 * reached by the back end through its real NanoMIC code.
 */
using System.Net;
using System.Net.Http.Json;
using DeviceStandIn;
using Shared.Dtos;
using Shared.Enums;

namespace Backend.Tests;

public class OperationalModeTests : IClassFixture<BackendFactory>
{
    private readonly HttpClient client;

    public OperationalModeTests(BackendFactory factory)
    {
        client = factory.CreateClient();
    }

    [Fact]
    public async Task NanoMicOnSerialLine_StartReadStop()
    {
        using var line = new SerialLine(new NanoMicSimulator());
        Environment.SetEnvironmentVariable("DEVICEDETECTOR_EXTRA_DEVICES", line.PortName + "=03EB:2404");
        try
        {
            string clientId = Guid.NewGuid().ToString("N");
            Assert.True(await client.GetFromJsonAsync<bool>($"ncp/setncp/{clientId}/{NCPTYPE.Quadro_NCP}"));
            Assert.True(await client.GetFromJsonAsync<bool>($"ncp/connect/{clientId}/{line.PortName}"));
            Assert.True(await client.GetFromJsonAsync<bool>($"operationalmode/available/{clientId}"));

            Assert.True(await client.GetFromJsonAsync<bool>($"operationalmode/start/{clientId}"));
            // An SSI word of the single-turn encoder with its built-in test bit: no turns, no error.
            var sample = await client.GetFromJsonAsync<OperationalModeDataDto>($"operationalmode/read/{clientId}");
            Assert.Equal(0u, sample!.Turns);
            Assert.False(sample.BitRaised);
            var batch = await client.GetFromJsonAsync<OperationalModeBatchDto>($"operationalmode/readbatch/{clientId}/50");
            Assert.Equal((100u, 50), (batch!.SampleIntervalUs, batch.Counts.Length));
            Assert.All(batch.Valid, Assert.True);

            Assert.True(await client.GetFromJsonAsync<bool>($"operationalmode/stop/{clientId}"));
            Assert.Equal(HttpStatusCode.BadRequest, (await client.GetAsync($"operationalmode/read/{clientId}")).StatusCode);
            Assert.True(await client.GetFromJsonAsync<bool>($"ncp/disconnect/{clientId}"));
        }
        finally
        {
            Environment.SetEnvironmentVariable("DEVICEDETECTOR_EXTRA_DEVICES", null);
        }
    }
}
