/*
 * Drives manual calibration on the backend for one client through GET requests. It covers an info
 * call, an offsets workflow of start, status polling, stop and apply, and a CAA workflow of start,
 * status, continue, stop and apply, plus a general cancel. The class keeps no state, so the
 * backend tracks which step a run is in. Each method maps one step to its route and returns the
 * status or result DTO the backend sends.
 */
namespace Frontend.Web.Clients {
    using global::Shared.Dtos;
    using global::Shared.Enums;
    using System.Net.Http.Json;

    public class ManualCalibrationClient {
        private readonly HttpClient _httpClient;

        public ManualCalibrationClient(HttpClient httpClient) {
            _httpClient = httpClient;
        }

        public async Task<ManualCalibrationInfoDto> GetInfoAsync(string clientId) {
            var info = await _httpClient.GetFromJsonAsync<ManualCalibrationInfoDto>("manualcalibration/info/" + clientId);
            return info;
        }

        public async Task CancelAsync(string clientId) {
            // The boolean reply is read and discarded, so a caller learns of a failure only
            // through the exception GetFromJsonAsync throws on a failure status.
            await _httpClient.GetFromJsonAsync<bool>("manualcalibration/cancel/" + clientId);
        }

        public async Task<bool> StartOffsetsAsync(string clientId, int samplesPerChannel) {
            bool result = await _httpClient.GetFromJsonAsync<bool>("manualcalibration/offsets/start/" + clientId + "/" + samplesPerChannel);
            return result;
        }

        public async Task<ManualCalibrationOffsetsStatusDto> GetOffsetsStatusAsync(string clientId) {
            var status = await _httpClient.GetFromJsonAsync<ManualCalibrationOffsetsStatusDto>("manualcalibration/offsets/status/" + clientId);
            return status;
        }

        public async Task StopOffsetsAsync(string clientId) {
            // As with CancelAsync, the reply is discarded and only HTTP failures reach the caller.
            await _httpClient.GetFromJsonAsync<bool>("manualcalibration/offsets/stop/" + clientId);
        }

        public async Task<ManualCalibrationResultDto> ApplyOffsetsAsync(string clientId) {
            var result = await _httpClient.GetFromJsonAsync<ManualCalibrationResultDto>("manualcalibration/offsets/apply/" + clientId);
            return result;
        }

        public async Task<ManualCalibrationCaaStatusDto> StartCaaAsync(string clientId,
            ManualCalibrationCaaMode mode, int points, double sector) {

            // The mode enum is appended by its name through ToString. The sector is formatted with
            // invariant culture so the decimal separator is always a period: 22.5 gives the
            // segment 22.5 rather than 22,5 under a comma-decimal culture.
            var status = await _httpClient.GetFromJsonAsync<ManualCalibrationCaaStatusDto>(
                "manualcalibration/caa/start/" + clientId + "/" + mode + "/" + points + "/"
                + sector.ToString(System.Globalization.CultureInfo.InvariantCulture));
            return status;
        }

        public async Task<ManualCalibrationCaaStatusDto> GetCaaStatusAsync(string clientId) {
            var status = await _httpClient.GetFromJsonAsync<ManualCalibrationCaaStatusDto>("manualcalibration/caa/status/" + clientId);
            return status;
        }

        public async Task<ManualCalibrationCaaStatusDto> ContinueCaaAsync(string clientId) {
            var status = await _httpClient.GetFromJsonAsync<ManualCalibrationCaaStatusDto>("manualcalibration/caa/continue/" + clientId);
            return status;
        }

        public async Task<ManualCalibrationCaaStatusDto> StopCaaAsync(string clientId, bool abort) {
            // abort is appended as True or False; both variants return the CAA status the backend
            // reports after stopping.
            var status = await _httpClient.GetFromJsonAsync<ManualCalibrationCaaStatusDto>(
                "manualcalibration/caa/stop/" + clientId + "/" + abort);
            return status;
        }

        public async Task<ManualCalibrationResultDto> ApplyCaaAsync(string clientId) {
            var result = await _httpClient.GetFromJsonAsync<ManualCalibrationResultDto>("manualcalibration/caa/apply/" + clientId);
            return result;
        }
    }
}
