/*
 * Runs a client's operational-mode read cycle on the backend: check availability, start, read
 * single samples or batches, then stop. Each call is a GET whose JSON reply is returned as
 * received. The class holds no state, so the backend, not this client, keeps track of whether the
 * mode was started.
 */
namespace Frontend.Web.Clients {
    using global::Shared.Dtos;
    using System.Net.Http.Json;

    public class OperationalModeClient {
        private readonly HttpClient _httpClient;

        public OperationalModeClient(HttpClient httpClient) {
            _httpClient = httpClient;
        }

        public async Task<bool> IsAvailableAsync(string clientId) {
            bool result = await _httpClient.GetFromJsonAsync<bool>("operationalmode/available/" + clientId);
            return result;
        }

        public async Task<bool> StartAsync(string clientId) {
            bool result = await _httpClient.GetFromJsonAsync<bool>("operationalmode/start/" + clientId);
            return result;
        }

        public async Task<OperationalModeDataDto> ReadAsync(string clientId) {
            var dto = await _httpClient.GetFromJsonAsync<OperationalModeDataDto>("operationalmode/read/" + clientId);
            return dto;            
        }

        public async Task<OperationalModeBatchDto> ReadBatchAsync(string clientId, int count) {
            // The count goes into the path: 50 requests operationalmode/readbatch/{clientId}/50,
            // so one round trip returns a batch DTO instead of repeated ReadAsync calls.
            var dto = await _httpClient.GetFromJsonAsync<OperationalModeBatchDto>(
                $"operationalmode/readbatch/{clientId}/{count}");
            return dto;
        }
        public async Task<bool> StopAsync(string clientId) {
            bool result = await _httpClient.GetFromJsonAsync<bool>("operationalmode/stop/" + clientId);
            return result;
        }
    }
}
