/*
 * Polls the backend once a second to see whether this client's communication is alive and reports
 * changes through EventNotification. The timer starts disabled and runs only after Start or after
 * a DoRunWatchDog event carrying this clientId with Data true; Stop, or the same event with false,
 * halts it. Only transitions are reported, so a long outage yields one lost notification and
 * recovery yields one restored notification.
 */
using Frontend.Web.Clients;
using Shared.Records;
using System;
using System.Timers;

namespace Frontend.Web.Data
{
    public class WatchDogModel : IDisposable
    {
        CommunicationClient? communicationClient;
        EventNotification eventNotification;
        string clientId;
        System.Timers.Timer timer;
        Shared.Models.CommunicationModel communicationModel;
        bool isAlive = false;
        /// <summary>
        /// True while a loss has been reported and not yet cleared; this flag limits notifications
        /// to transitions.
        /// </summary>
        bool communicationErrorFound;

        public WatchDogModel(CommunicationClient communicationClient, EventNotification eventNotification, string clientId)
        {
            this.communicationModel = new Shared.Models.CommunicationModel();
            this.communicationClient = communicationClient;
            this.clientId = clientId;
            
            this.eventNotification = eventNotification;
            timer = new System.Timers.Timer();
            timer.Elapsed += new System.Timers.ElapsedEventHandler(OnTimerEvent);

            timer.Interval = 1000;
            timer.AutoReset = true;
            timer.Enabled = false;

            eventNotification.DoRunWatchDog += RunWatchDog;

        }

        /// <summary>
        /// Runs as async void on a timer thread; exceptions from IsAlive are caught below, so a
        /// failing or unreachable backend counts as not alive.
        /// </summary>
        private async void OnTimerEvent(object? source, ElapsedEventArgs e)
        {
            try
            {
                isAlive = await communicationClient!.IsAlive(clientId);
            }
            catch (Exception)
            {
                isAlive = false;
            }

            // For example, ticks reading alive, dead, dead, alive send Data true on the second
            // tick and Data false on the fourth.
            if (!isAlive)
            {
                if (!communicationErrorFound)
                {
                    eventNotification.NotifyOn_LostCommunication(new PairRecord<bool> { Id = clientId, Data = true });
                    communicationErrorFound = true;
                }
            }
            else
            {
                if (communicationErrorFound)
                {
                    eventNotification.NotifyOn_LostCommunication(new PairRecord<bool> { Id = clientId, Data = false });
                    communicationErrorFound = false;
                }
            }
        }

        public void Start()
        {
            timer.Enabled = true;
        }

        public void Stop()
        {
            timer.Enabled = false;
        }

        private void RunWatchDog(object? sender, PairRecord<bool> value)
        {
            // Records for other client ids are ignored.
            if (value.Id == clientId)
                if (value.Data)
                    timer.Enabled = true;
                else
                    timer.Enabled = false;
        }

        public void Dispose()
        {
            // Unsubscribing first keeps the event from enabling a timer that is about to be
            // disposed.
            eventNotification.DoRunWatchDog -= RunWatchDog;
            timer.Enabled = false;
            timer.Dispose();
        }
    }
}
