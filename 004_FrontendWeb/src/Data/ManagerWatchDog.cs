/*
 * Owns one WatchDogModel per client id. A model is made when the client's first connection is
 * established and started at once; after that the DoRunWatchDog event switches it on and off.
 * Closing the connection stops it.
 */
using Frontend.Web.Clients;
using Shared.Enums;
using Shared.Records;

namespace Frontend.Web.Data;

public class ManagerWatchDog
{
    public Dictionary<string, WatchDogModel> Dic = new();

    private readonly CommunicationClient communicationClient;
    private readonly EventNotification eventNotification;

    public ManagerWatchDog(CommunicationClient communicationClient, EventNotification eventNotification)
    {
        this.communicationClient = communicationClient;
        this.eventNotification = eventNotification;
        eventNotification.NewConnectionEstablished += OnNewConnectionEstablished;
        eventNotification.ConnectionClosed += OnConnectionClosed;
    }

    private void OnNewConnectionEstablished(object? sender, PairRecord<NCPTYPE> value)
    {
        WatchDogModel watchDog;
        lock (Dic)
        {
            if (!Dic.TryGetValue(value.Id, out watchDog))
            {
                watchDog = new WatchDogModel(communicationClient, eventNotification, value.Id);
                Dic.Add(value.Id, watchDog);
            }
        }
        watchDog.Start();
    }

    private void OnConnectionClosed(object? sender, PairRecord<string> value)
    {
        lock (Dic)
        {
            if (Dic.TryGetValue(value.Id, out WatchDogModel watchDog))
                watchDog.Stop();
        }
    }
}
