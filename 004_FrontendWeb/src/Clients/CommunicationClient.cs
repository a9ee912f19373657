/*
 * Queries the backend's communicationinfo endpoints for one client: full details, liveness, port
 * loss and re-establishment.
 */
using Shared.Models;
using System.Net.Http.Json;

namespace Frontend.Web.Clients
{
    public class CommunicationClient
    {
        private readonly HttpClient httpClient;

        public CommunicationClient(HttpClient httpClient)
        {
            this.httpClient = httpClient;
        }

        public async Task<CommunicationModel> GetCommunicationInfoAsync(string clientId)
        {
            // A JSON null body becomes an InvalidOperationException naming the client, so callers
            // never get null.
            return await httpClient.GetFromJsonAsync<CommunicationModel>($"communicationinfo/{clientId}")
                ?? throw new InvalidOperationException($"Communication info for client '{clientId}' was not found.");
        }

        public async Task<bool> IsAlive(string clientId)
        {
            // WatchDogModel polls this every second and treats any exception from it as a lost
            // connection.
            return await httpClient.GetFromJsonAsync<bool>($"communicationinfo/CommunicationAlive/{clientId}");
        }

        public async Task<bool> IsPortLostAsync(string clientId)
        {
            return await httpClient.GetFromJsonAsync<bool>($"communicationinfo/portlost/{clientId}");
        }

        public async Task<bool> Restablished(string clientId)
        {
            // Returns the backend's bool as it is; non-success statuses throw from
            // GetFromJsonAsync.
            return await httpClient.GetFromJsonAsync<bool>($"communicationinfo/restablished/{clientId}");
        }

    }
}
