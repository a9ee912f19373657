/*
 * Calls the backend's constants routes for one client. Each method appends the client id, and for
 * the encoder information calls also a catalog number, to a fixed relative route. It then
 * deserializes the JSON reply with GetFromJsonAsync, which throws on a failure status. List and
 * string results are never null: a JSON null body becomes an empty list or an empty string.
 */
namespace Frontend.Web.Clients {
    using Shared.Models;
    using System.Net.Http.Json;
    using System.Collections.Generic;

    public class ConstantsClient {
        /// <summary>
        /// The injected client supplies the BaseAddress that the relative routes resolve against;
        /// the class holds no other state, so its calls need no particular order.
        /// </summary>
        private readonly HttpClient _httpClient;

        public ConstantsClient(HttpClient httpClient) {
            _httpClient = httpClient;
        }

        /// <summary>
        /// The body must be a bare JSON boolean; a JSON null cannot map to bool and makes
        /// deserialization throw instead of returning false.
        /// </summary>
        public async Task<bool> IsMediumChannelAvailableAsync(string clientId) {
            bool mediumChannelAvailable = await _httpClient.GetFromJsonAsync<bool>("constants/ismediumChannelavailable/" + clientId);
            return mediumChannelAvailable;
        }

        public async Task<List<ParameterModel>> GetEcrParametersListAsync(string clientId){
            Console.WriteLine("ConstantsClient: GetEcrParametersListAsync()");
            // The client id is appended as given, so id A requests constants/ecrparameterslist/A;
            // a JSON null reply yields an empty list rather than null.
            List<ParameterModel> ECRParametersList = await _httpClient.GetFromJsonAsync<List<ParameterModel>>("constants/ecrparameterslist/" + clientId) ?? [];
            return ECRParametersList;
        }

        public async Task<List<ParameterModel>> GetOffsetParametersListAsync(string clientId) {
            Console.WriteLine("ConstantsClient: GetOffsetParametersListAsync()");
            List<ParameterModel> OffsetParametersList = await _httpClient.GetFromJsonAsync<List<ParameterModel>>("constants/offsetparameterslist/" + clientId) ?? [];
            return OffsetParametersList;
        }

        /// <summary>
        /// The route has the shape constants/features/{clientId}/{catalogNumber}; the reply is a
        /// JSON string, and a JSON null becomes an empty string so callers can bind it directly.
        /// </summary>
        public async Task<string> GetEncoderInfoFeaturesAsync(string clientId, string catalogNumber) {
            string featuresInformation = await _httpClient.GetFromJsonAsync<string>("constants/features/" + clientId + "/" + catalogNumber) ?? "";
            return featuresInformation;
        }

        public async Task<string> GetEncoderInfoUniqueValuesAsync(string clientId, string catalogNumber) {
            string uniqueValuesInformation = await _httpClient.GetFromJsonAsync<string>("constants/uniquevalues/" + clientId + "/" + catalogNumber) ?? "";
            return uniqueValuesInformation;
        }

        public async Task<string> GetEncoderInfoGeneralAsync(string clientId, string catalogNumber) {
            string generalInformation = await _httpClient.GetFromJsonAsync<string>("constants/general/" + clientId + "/" + catalogNumber) ?? "";
            return generalInformation;
        }

        public async Task<string> GetEncoderInfoMechanicalAsync(string clientId, string catalogNumber) {
            string mechanicalInformation = await _httpClient.GetFromJsonAsync<string>("constants/mechanical/" + clientId + "/" + catalogNumber) ?? "";
            return mechanicalInformation;
        }

        public async Task<string> GetEncoderInfoElectricalAsync(string clientId, string catalogNumber) {
            string electricalInformation = await _httpClient.GetFromJsonAsync<string>("constants/electrical/" + clientId + "/" + catalogNumber) ?? "";
            return electricalInformation;
        }

        public async Task<string> GetEncoderInfoEnvironmentalAsync(string clientId, string catalogNumber) {
            string environmentalInformation = await _httpClient.GetFromJsonAsync<string>("encoderinfo/environmental/" + clientId + "/" + catalogNumber) ?? "";
            return environmentalInformation;
        }
    }
}
