/*
 * The front end's own services and clients: the settings file, the position and potentiometer
 * clients against the back end on the emulated encoder, and the position reader that the dial and
 * the recording use.
 */
using Frontend.Web.Clients;
using Frontend.Web.Data;
using Shared.Enums;

namespace Frontend.Tests;

/// <summary>
/// Exercises the front end's data services and typed clients directly, with no component rendered.
/// The shared TestBackend fixture hosts the back end in memory. Each client test first connects an
/// emulated encoder through it and passes the returned client id to every call. The settings test
/// needs no back end and works on its own temp file. The reader test wires PositionReader to real
/// manager objects and an EventNotification, so its stored readings and raised events can be
/// counted.
/// </summary>
public class ClientsAndDataTests : IClassFixture<TestBackend>
{
    private readonly TestBackend backend;

    public ClientsAndDataTests(TestBackend backend)
    {
        this.backend = backend;
    }

    [Fact]
    public async Task ConfigService_SavesAndLoadsTheSettingsFile()
    {
        // A new GUID folder makes the file absent at first, so Load must fall back to defaults.
        // The file sits two folders below that GUID folder, which the cleanup at the end deletes.
        string file = Path.Combine(Path.GetTempPath(), $"fe-config-{Guid.NewGuid():N}", "Config", "AppConfig.json");
        var service = new ConfigService(file);
        // Load on a path with no file still returns a config, here with the offline flag at -1.
        Assert.Equal(-1, service.Load().ForceOfflineInternetConnection);
        // The default data folder is absolute even where the documents folder does not exist yet.
        Assert.True(Path.IsPathRooted(new AppConfig().OutputFolder));

        AppConfig config = await service.LoadAsync();
        config.Profile = "Expert";
        config.ExpandedPositionCards.Add("Record");
        await service.SaveAsync(config);

        // A fresh ConfigService on the same path makes the check read what SaveAsync wrote, not
        // reuse the first object.
        AppConfig loaded = new ConfigService(file).Load();
        Assert.Equal("Expert", loaded.Profile);
        // The default entry stays ahead of the added one, so the order of the saved list is part
        // of the check.
        Assert.Equal(new[] { "Encoder Information", "Record" }, loaded.ExpandedPositionCards);
        // Deletes the GUID folder two levels above the file, with everything in it.
        Directory.Delete(Path.GetDirectoryName(Path.GetDirectoryName(file))!, true);
    }

    [Fact]
    public async Task PositionClient_ReadsAndSetsTheEmulatedEncoder()
    {
        string clientId = await backend.ConnectEmulatorAsync();
        var client = new PositionClient(backend.CreateClient());

        var position = await client.GetPositionAndCountsAsync(clientId, 20, PositionUnit.Degree);
        Assert.InRange(position.Position, 0, 360);
        Assert.Equal(50, (await client.GetPositionSinCosBatchAsync(clientId, ChannelType.Fine, 50)).Count);
        Assert.NotEmpty(await client.GetElectricAngleBatchAsync(clientId, 10));
        Assert.True(await client.GetSignalAmplitudeAsync(clientId) > 0);
        Assert.True(await client.SetUZPAsync(clientId, 1234));
        Assert.Equal(0, await client.GetUZPAsync(clientId)); // the emulator keeps no user zero position
        var (max, min) = await client.GetSignalAmplitudeLimitsAsync(clientId, ChannelType.Fine, 10.0, 3);
        Assert.True(max > min);
    }

    [Fact]
    public async Task PotentiometerClient_InfoStepAndAutoSetting()
    {
        string clientId = await backend.ConnectEmulatorAsync();
        var client = new PotentiometerClient(backend.CreateClient());

        var info = await client.GetInfoAsync(clientId);
        Assert.True(info.Supported);
        Assert.True(await client.StepAsync(clientId, ChannelType.Fine, true));
        var result = await client.AutoSettingAsync(clientId, ChannelType.Coarse, info.Coarse);
        Assert.InRange(result.Level, 0, info.Maximum);
    }

    [Fact]
    public async Task PositionReader_StoresReadingsAndRecordsWhileRecording()
    {
        string clientId = await backend.ConnectEmulatorAsync();
        var events = new EventNotification();
        var positions = new ManagerPositionAndCount();
        var recorded = new ManagerPositionRecorded();
        var reader = new PositionReader(clientId, new PositionClient(backend.CreateClient()), positions, recorded, events);
        int updates = 0, records = 0;
        reader.PositionUpdated += () => { updates++; return Task.CompletedTask; };
        // Counts only record events tagged with this test's client id.
        events.PositionDataRecordUpdated += (_, value) => records += value.Id == clientId ? 1 : 0;

        await reader.ReadPositionAndCountsAsync(20, PositionUnit.Degree);
        Assert.True(positions.IsPositionAndCountExist(clientId));

        recorded.AddPositionRecorded(clientId, new PositionDataRecordListModel { Id = clientId });
        // A record list is now registered for this client, so this read also appends one record.
        // The expected (2, 1) follows from that: both reads raised PositionUpdated, but only this
        // one raised a record event.
        await reader.ReadAndRecordPositionAndCountsAsync(20, PositionUnit.Degree);
        Assert.Single(recorded.Dic[clientId].PositionDataRecordList);
        Assert.Equal((2, 1), (updates, records));

        // Every third tick asks for the signal amplitude instead of the position.
        Assert.Equal(new[] { false, false, true }, new[] { reader.RegisterTickAndCheckSignal(3), reader.RegisterTickAndCheckSignal(3), reader.RegisterTickAndCheckSignal(3) });
    }
}
