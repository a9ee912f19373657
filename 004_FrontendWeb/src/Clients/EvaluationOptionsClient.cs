/*
 * Reads and changes a client's evaluation options on the backend: built-in test, error flags and
 * statistics, working frequency, protocol, resolution and shaft counter, plus a bulk apply.
 * Setters are also GET requests, with the new values appended as path segments, and they return
 * the backend's bool or int reply. Enums travel as their integer values and bools as their
 * ToString text. Only the error getters and ApplyAsync inspect the HTTP response themselves; the
 * rest rely on GetFromJsonAsync throwing on a failure status.
 */
namespace Frontend.Web.Clients {
    using System.Net.Http.Json;
    using global::Shared.Dtos;
    using global::Shared.Enums;

    public class EvaluationOptionsClient {
        private readonly HttpClient _httpClient;

        public EvaluationOptionsClient(HttpClient httpClient) {
            _httpClient = httpClient;
        }

        public async Task<bool> GetBuiltInTestAsync(string clientId) {
            bool builtInTestEnabled = await _httpClient.GetFromJsonAsync<bool>("evaluationoptions/getbuiltintest/" + clientId);
            return builtInTestEnabled;
        }

        public async Task<bool> SetBuiltInTestAsync(string clientId, bool builtInTestEnabled) {
            // bool.ToString yields True or False, so enabling requests
            // evaluationoptions/setbuiltintest/{clientId}/True.
            bool result = await _httpClient.GetFromJsonAsync<bool>("evaluationoptions/setbuiltintest/" + clientId + "/" + builtInTestEnabled);
            return result;
        }

        public async Task<ErrorFlagsDto> GetErrorFlagsAsync(string clientId, bool resetLastTime = true) {
            // The flag goes in the query string, so the default call sends ?resetLastTime=True.
            var response = await _httpClient.GetAsync("evaluationoptions/geterrorflags/" + clientId + "?resetLastTime=" + resetLastTime);
            // Both 204 No Content and any failure status return null instead of throwing, so
            // callers must test for null before reading the flags; only a successful body is
            // deserialized.
            if (response.StatusCode == System.Net.HttpStatusCode.NoContent || !response.IsSuccessStatusCode) {
                return null;
            }

            return await response.Content.ReadFromJsonAsync<ErrorFlagsDto>();
        }

        public async Task<ErrorStatisticsDto> GetErrorStatisticsAsync(string clientId) {
            var response = await _httpClient.GetAsync("evaluationoptions/geterrorstatistics/" + clientId);
            if (response.StatusCode == System.Net.HttpStatusCode.NoContent || !response.IsSuccessStatusCode) {
                return null;
            }

            return await response.Content.ReadFromJsonAsync<ErrorStatisticsDto>();
        }

        public async Task<bool> ResetErrorStatisticsAsync(string clientId) {
            bool result = await _httpClient.GetFromJsonAsync<bool>("evaluationoptions/reseterrorstatistics/" + clientId);
            return result;
        }

        public async Task<uint> GetWorkingFrequencyAsync(string clientId) {
            // The reply must be a non-negative JSON number that fits in uint, otherwise
            // deserialization throws.
            uint workingFrequency = await _httpClient.GetFromJsonAsync<uint>("evaluationoptions/getworkingfrequency/" + clientId);
            return workingFrequency;
        }

        public async Task<bool> SetWorkingFrequencyAsync(string clientId, int frequencyHz) {
            bool result = await _httpClient.GetFromJsonAsync<bool>("evaluationoptions/setworkingfrequency/" + clientId + "/" + frequencyHz);
            return result;
        }

        public async Task<ProtocolType> GetProtocolAsync(string clientId) {
            int protocol = await _httpClient.GetFromJsonAsync<int>("evaluationoptions/getprotocol/" + clientId);
            // The cast does no range check, so an integer with no matching ProtocolType member
            // yields an undefined enum value rather than an error.
            return (ProtocolType)protocol;
        }

        public async Task<int[]> GetResolutionOptionsAsync(string clientId) {
            int[] resolutionOptions = await _httpClient.GetFromJsonAsync<int[]>("evaluationoptions/getresolutionoptions/" + clientId);
            // A JSON null reply becomes an empty array, so callers can enumerate the result
            // without a null test.
            return resolutionOptions ?? Array.Empty<int>();
        }

        public async Task<int> SetResolutionAsync(string clientId, ProtocolType protocol, int resolutionBits) {
            // The protocol is sent as its integer: a protocol with value 2 and 12 bits requests
            // evaluationoptions/setresolution/{clientId}/2/12, and the int reply is returned
            // unchanged.
            int result = await _httpClient.GetFromJsonAsync<int>("evaluationoptions/setresolution/" + clientId + "/" + (int)protocol + "/" + resolutionBits);
            return result;
        }

        public async Task<bool> SetShaftCounterAsync(string clientId, bool enabled, int sizeBits) {
            bool result = await _httpClient.GetFromJsonAsync<bool>("evaluationoptions/setshaftcounter/" + clientId + "/" + enabled + "/" + sizeBits);
            return result;
        }

        public async Task<bool> SetProtocolAsync(string clientId, ProtocolType protocol) {
            bool result = await _httpClient.GetFromJsonAsync<bool>("evaluationoptions/setprotocol/" + clientId + "/" + (int)protocol);
            return result;
        }

        public async Task<EvaluationOptionsApplyResultDto> ApplyAsync(string clientId, EvaluationOptionsDto evaluationOptionsDto) {
            // The whole options DTO is sent as a JSON POST body, unlike the GET-based setters
            // above.
            var response = await _httpClient.PostAsJsonAsync("evaluationoptions/apply/" + clientId, evaluationOptionsDto);
            // A failure status throws HttpRequestException here, so only a successful body is
            // deserialized into the apply result.
            response.EnsureSuccessStatusCode();

            return await response.Content.ReadFromJsonAsync<EvaluationOptionsApplyResultDto>();
        }
    }
}
