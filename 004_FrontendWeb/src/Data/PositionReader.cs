/*
 * Reads position, counts and signal amplitude of one client from the backend for the components
 * that poll them (the dial, the amplitude card, the recording tool). A reading is stored in
 * ManagerPositionAndCount and announced through EventNotification and the reader's own events;
 * while recording, each reading is also appended to the client's list in ManagerPositionRecorded.
 */
using Frontend.Web.Clients;
using Shared.Enums;
using Shared.Models;
using Shared.Records;

namespace Frontend.Web.Data;

public class PositionReader
{
    private readonly string clientId;
    private readonly PositionClient positionClient;
    private readonly ManagerPositionAndCount managerPositionAndCount;
    private readonly ManagerPositionRecorded managerPositionRecorded;
    private readonly EventNotification eventNotification;
    private int tickCounter;

    /// <summary>Raised after a new position reading is stored.</summary>
    public event Func<Task>? PositionUpdated;
    /// <summary>Raised with each signal amplitude read.</summary>
    public event Func<double, Task>? SignalAmplitudeUpdated;

    public PositionReader(string clientId, PositionClient positionClient, ManagerPositionAndCount managerPositionAndCount,
        ManagerPositionRecorded managerPositionRecorded, EventNotification eventNotification)
    {
        this.clientId = clientId;
        this.positionClient = positionClient;
        this.managerPositionAndCount = managerPositionAndCount;
        this.managerPositionRecorded = managerPositionRecorded;
        this.eventNotification = eventNotification;
    }

    /// <summary>
    /// Counts one tick and returns true on every interval-th tick (then the caller reads the signal
    /// amplitude instead of the position). An interval of 0 or less never signals.
    /// </summary>
    public bool RegisterTickAndCheckSignal(int interval)
    {
        if (interval <= 0)
            return false;
        tickCounter++;
        if (tickCounter < interval)
            return false;
        tickCounter = 0;
        return true;
    }

    public async Task ReadPositionAndCountsAsync(int resolution, PositionUnit unit)
    {
        await ReadAsync(resolution, unit);
    }

    public async Task ReadAndRecordPositionAndCountsAsync(int resolution, PositionUnit unit)
    {
        PositionAndCountModel model = await ReadAsync(resolution, unit);
        if (model == null)
            return;

        PositionDataRecord record = new() { CurrentTime = DateTime.Now, Value = model.Position, Counts = model.Counts };
        if (managerPositionRecorded.Dic.TryGetValue(clientId, out PositionDataRecordListModel list))
        {
            lock (list.PositionDataRecordList)
            {
                list.PositionDataRecordList.Add(record);
            }
        }
        eventNotification.NotifyOn_NewPositionDataRecord(new PairRecord<PositionDataRecord> { Id = clientId, Data = record });
    }

    /// <summary>
    /// Reads the amplitude and raises SignalAmplitudeUpdated; a value outside okLow..okHigh also
    /// raises SignalAmplitudeOutOfRange. Limits of 0 and 0 (not loaded yet) check nothing.
    /// </summary>
    public async Task ReadSignalAmplitudeAsync(double okLow, double okHigh)
    {
        double amplitude = await positionClient.GetSignalAmplitudeAsync(clientId);
        if (okHigh > 0 && (amplitude < okLow || amplitude > okHigh))
            eventNotification.NotifyOn_SignalAmplitudeOutOfRange(new PairRecord<bool> { Id = clientId, Data = true });
        if (SignalAmplitudeUpdated != null)
            await SignalAmplitudeUpdated.Invoke(amplitude);
    }

    private async Task<PositionAndCountModel> ReadAsync(int resolution, PositionUnit unit)
    {
        PositionAndCountModel model = await positionClient.GetPositionAndCountsAsync(clientId, resolution, unit);
        if (model == null)
            return null;
        model.Id = clientId;
        managerPositionAndCount.AddPositionAndCount(clientId, model);
        eventNotification.NotifyOn_NewPositionAndCount(model);
        if (PositionUpdated != null)
            await PositionUpdated.Invoke();
        return model;
    }
}
