/*
 * Fetches encoder data for a connected client from the encoderinfo routes. One call returns the
 * whole EncoderInformationModel, and the others take a catalog number and return a single section
 * or the image as a JSON string. Each method is independent and uses only the injected HttpClient.
 * String results fall back to an empty string when the backend sends JSON null.
 */
namespace Frontend.Web.Clients {
    using Shared.Models;
    using System.Net.Http.Json;

    public class EncoderInfoClient {
        private readonly HttpClient _httpClient;

        public EncoderInfoClient(HttpClient httpClient) {
            _httpClient = httpClient;
        }

        public async Task<EncoderInformationModel> GetEncoderInfoAsync(string clientId) {
            var encoderInformation = await _httpClient.GetFromJsonAsync<EncoderInformationModel>("encoderinfo/" + clientId);
            // Unlike the string getters, a JSON null reply is not replaced by a default; it raises
            // an InvalidOperationException naming the client id, so callers always get a model or
            // an exception.
            return encoderInformation ?? throw new InvalidOperationException(clientId + ": encoderinfo returned no data");
        }

        public async Task<string> GetEncoderInfoFeaturesAsync(string clientId, string catalogNumber) {
            string featuresInformation = await _httpClient.GetFromJsonAsync<string>("encoderinfo/features/" + clientId + "/" + catalogNumber) ?? "";
            return featuresInformation;
        }

        public async Task<string> GetEncoderImageAsync(string clientId, string catalogNumber) {
            // The string is returned exactly as received, without decoding; a JSON null reply
            // becomes an empty string.
            string imageB64 = await _httpClient.GetFromJsonAsync<string>("encoderinfo/image/" + clientId + "/" + catalogNumber) ?? "";
            return imageB64;
        }

        public async Task<string> GetEncoderInfoUniqueValuesAsync(string clientId, string catalogNumber) {
            string uniqueValuesInformation = await _httpClient.GetFromJsonAsync<string>("encoderinfo/uniquevalues/" + clientId + "/" + catalogNumber) ?? "";
            return uniqueValuesInformation;
        }

        public async Task<string> GetEncoderInfoGeneralAsync(string clientId, string catalogNumber) {
            string generalInformation = await _httpClient.GetFromJsonAsync<string>("encoderinfo/general/" + clientId + "/" + catalogNumber) ?? "";
            return generalInformation;
        }

        public async Task<string> GetEncoderInfoMechanicalAsync(string clientId, string catalogNumber) {
            string mechanicalInformation = await _httpClient.GetFromJsonAsync<string>("encoderinfo/mechanical/" + clientId + "/" + catalogNumber) ?? "";
            return mechanicalInformation;
        }

        public async Task<string> GetEncoderInfoElectricalAsync(string clientId, string catalogNumber) {
            string electricalInformation = await _httpClient.GetFromJsonAsync<string>("encoderinfo/electrical/" + clientId + "/" + catalogNumber) ?? "";
            return electricalInformation;
        }

        public async Task<string> GetEncoderInfoEnvironmentalAsync(string clientId, string catalogNumber) {
            string environmentalInformation = await _httpClient.GetFromJsonAsync<string>("encoderinfo/environmental/" + clientId + "/" + catalogNumber) ?? "";
            return environmentalInformation;
        }
    }
}
