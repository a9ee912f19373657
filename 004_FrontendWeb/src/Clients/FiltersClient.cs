/*
 * Fetches all filter settings from the backend in a single call and returns the deserialized
 * FiltersDto, which is null when the backend sends JSON null.
 */
namespace Frontend.Web.Clients {
    using NLog;
    using System.Net.Http.Json;
    using global::Shared.Dtos;

    public class FiltersClient {
        private readonly HttpClient _httpClient;

        public FiltersClient(HttpClient httpClient) {
            _httpClient = httpClient;
        }

        public async Task<FiltersDto> GetFiltersAsync() {
            var filters = await _httpClient.GetFromJsonAsync<FiltersDto>("filters/getall");
            return filters;
        }
    }
}
