/*
 * Wraps the backend's autocalibration endpoints, each a GET under autocalibration/ with the client
 * id in the path, resolved against the HttpClient's base address. Jitter, offset and amplitude
 * calibration each come in fine, medium and coarse variants that return an AutoCalibrationModel;
 * the parameter lists, rotation, measurement range, amplitude check and cancel follow the same
 * pattern. GetAmplitudeCheckErrorAsync builds on CheckAmplitudeAsync to turn a check into text for
 * the user. Non-success status codes surface as exceptions from GetFromJsonAsync.
 */
using Shared.Dtos;
using Shared.Models;
using System.Net.Http.Json;

namespace Frontend.Web.Clients
{
    public class AutoCalibrationClient
    {
        private readonly HttpClient httpClient;

        public AutoCalibrationClient(HttpClient httpClient)
        {
            this.httpClient = httpClient;
        }

        /// <summary>
        /// Fetches the fine-tier jitter result; each call reaches the backend, because nothing is
        /// cached here.
        /// </summary>
        public async Task<AutoCalibrationModel> GetFineJitterAsync(string clientId)
        {
            // Writes the method name to the console before each request.
            Console.WriteLine("AutoCalibrationClient: GetFineJitterAsync()");
            // A JSON null body becomes an InvalidOperationException naming the URL, so callers
            // never receive null; every method ending in ?? throw follows this pattern.
            return await httpClient.GetFromJsonAsync<AutoCalibrationModel>($"autocalibration/finejitter/{clientId}")
                ?? throw new InvalidOperationException($"Response from 'autocalibration/finejitter/{clientId}' was null.");
        }

        public async Task<AutoCalibrationModel> GetMediumJitterAsync(string clientId)
        {
            Console.WriteLine("AutoCalibrationClient: GetMediumJitterAsync()");
            return await httpClient.GetFromJsonAsync<AutoCalibrationModel>($"autocalibration/mediumjitter/{clientId}")
                ?? throw new InvalidOperationException($"Response from 'autocalibration/mediumjitter/{clientId}' was null.");
        }

        public async Task<AutoCalibrationModel> GetCoarseJitterAsync(string clientId)
        {
            Console.WriteLine("AutoCalibrationClient: GetCoarseJitterAsync()");
            return await httpClient.GetFromJsonAsync<AutoCalibrationModel>($"autocalibration/coarsejitter/{clientId}")
                ?? throw new InvalidOperationException($"Response from 'autocalibration/coarsejitter/{clientId}' was null.");
        }

        /// <summary>
        /// Offset calibration per tier; the tiers differ only in the path segment and the logged
        /// name.
        /// </summary>
        public async Task<AutoCalibrationModel> GetFineOffsetsAsync(string clientId)
        {
            Console.WriteLine("AutoCalibrationClient: GetFineOffsetsAsync()");
            return await httpClient.GetFromJsonAsync<AutoCalibrationModel>($"autocalibration/fineoffsets/{clientId}")
                ?? throw new InvalidOperationException($"Response from 'autocalibration/fineoffsets/{clientId}' was null.");
        }

        public async Task<AutoCalibrationModel> GetMediumOffsetsAsync(string clientId)
        {
            Console.WriteLine("AutoCalibrationClient: GetMediumOffsetsAsync()");
            return await httpClient.GetFromJsonAsync<AutoCalibrationModel>($"autocalibration/mediumoffsets/{clientId}")
                ?? throw new InvalidOperationException($"Response from 'autocalibration/mediumoffsets/{clientId}' was null.");
        }

        public async Task<AutoCalibrationModel> GetCoarseOffsetsAsync(string clientId)
        {
            Console.WriteLine("AutoCalibrationClient: GetCoarseOffsetsAsync()");
            return await httpClient.GetFromJsonAsync<AutoCalibrationModel>($"autocalibration/coarseoffsets/{clientId}")
                ?? throw new InvalidOperationException($"Response from 'autocalibration/coarseoffsets/{clientId}' was null.");
        }

        public async Task<AutoCalibrationModel> GetFineAmplitudeCalibrationAsync(string clientId)
        {
            Console.WriteLine("AutoCalibrationClient: GetFineAmplitudeCalibrationAsync()");
            return await httpClient.GetFromJsonAsync<AutoCalibrationModel>($"autocalibration/fineamplitudecalibration/{clientId}")
                ?? throw new InvalidOperationException($"Response from 'autocalibration/fineamplitudecalibration/{clientId}' was null.");
        }

        public async Task<AutoCalibrationModel> GetMediumAmplitudeCalibrationAsync(string clientId)
        {
            Console.WriteLine("AutoCalibrationClient: GetMediumamplitudeCalibrationAsync()");
            return await httpClient.GetFromJsonAsync<AutoCalibrationModel>($"autocalibration/mediumamplitudecalibration/{clientId}")
                ?? throw new InvalidOperationException($"Response from 'autocalibration/mediumamplitudecalibration/{clientId}' was null.");
        }

        public async Task<AutoCalibrationModel> GetCoarseAmplitudeCalibrationAsync(string clientId)
        {
            Console.WriteLine("AutoCalibrationClient: GetCoarseAmplitudeCalibrationAsync()");
            return await httpClient.GetFromJsonAsync<AutoCalibrationModel>($"autocalibration/coarseamplitudecalibration/{clientId}")
                ?? throw new InvalidOperationException($"Response from 'autocalibration/coarseamplitudecalibration/{clientId}' was null.");
        }

        public async Task<AutoCalibrationModel> GetCaaMaaAsync(string clientId)
        {
            Console.WriteLine("AutoCalibrationClient: GetCaaMaaAsync()");
            // Runs the CaaMaa step through the same null-checked pattern as the tier methods.
            return await httpClient.GetFromJsonAsync<AutoCalibrationModel>($"autocalibration/caamaa/{clientId}")
                ?? throw new InvalidOperationException($"Response from 'autocalibration/caamaa/{clientId}' was null.");
        }

        public async Task<CalibrationRotationDto?> GetRotationAsync(string clientId)
        {
            // Unlike the model methods, this passes a null body through as null, as its nullable
            // return type declares.
            return await httpClient.GetFromJsonAsync<CalibrationRotationDto>($"autocalibration/rotation/{clientId}");
        }

        public async Task CancelCalibrationStepAsync(string clientId)
        {
            Console.WriteLine("AutoCalibrationClient: CancelCalibrationStepAsync()");
            // The bool the endpoint returns is read and discarded, so the caller gets only
            // completion, not the value.
            await httpClient.GetFromJsonAsync<bool>($"autocalibration/cancel/{clientId}");
        }

        public async Task<CalibrationMeasurementRangeDto> GetMeasurementRangeAsync(string clientId)
        {
            return await httpClient.GetFromJsonAsync<CalibrationMeasurementRangeDto>($"autocalibration/measurementrange/{clientId}");
        }

        public async Task<bool> SetMeasurementRangeAsync(string clientId, bool limitedSection)
        {
            Console.WriteLine("AutoCalibrationClient: SetMeasurementRangeAsync()");
            // The bool is interpolated through its ToString, so the path ends in True or False,
            // e.g. autocalibration/setmeasurementrange/abc/True.
            return await httpClient.GetFromJsonAsync<bool>($"autocalibration/setmeasurementrange/{clientId}/{limitedSection}");
        }

        public async Task<CalibrationAmplitudeCheckDto> CheckAmplitudeAsync(string clientId)
        {
            // Returns the backend's verdict on whether the signal amplitude allows the action,
            // with the reading and limits that the message below uses.
            return await httpClient.GetFromJsonAsync<CalibrationAmplitudeCheckDto>($"autocalibration/amplitudecheck/{clientId}");
        }

        // Error text for a forbidden action, null when allowed
        public async Task<string> GetAmplitudeCheckErrorAsync(string clientId)
        {
            var check = await CheckAmplitudeAsync(clientId);
            // A null result or an allowed check yields null, which callers read as the action
            // being permitted.
            if (check == null || check.Allowed)
                return null;
            // A forbidden check without a reading gets the reconnect text instead of numbers.
            if (check.AmplitudeMv == null)
                return "This action is not allowed: the signal amplitude could not be read. Please reconnect the encoder and try again.";
            // The amplitude is shown with two decimals and the limits with none; for example,
            // 350.127, 400 and 600 give "Amplitude is 350.13 mV; must be 400 ... 600 mV."
            return $"This action is not allowed. Amplitude is {check.AmplitudeMv.Value:0.00} mV; " + $"must be {check.MinMv:0} ... {check.MaxMv:0} mV.";
        }

        public async Task<List<ParameterModel>> GetOffsetParametersListAsync(string clientId)
        {
            Console.WriteLine("AutoCalibrationClient: GetOffsetParametersListAsync()");
            // An empty JSON array gives an empty list, while a null body throws.
            return await httpClient.GetFromJsonAsync<List<ParameterModel>>($"autocalibration/offsetparameterslist/{clientId}")
                ?? throw new InvalidOperationException($"Response from 'autocalibration/offsetparameterslist/{clientId}' was null.");
        }

        public async Task<List<ParameterModel>> GetCaaMaaParametersListAsync(string clientId)
        {
            Console.WriteLine("AutoCalibrationClient: GetCaaMaaParametersListAsync()");
            // The CaaMaa list has the same contract: an empty array stays empty and null throws.
            return await httpClient.GetFromJsonAsync<List<ParameterModel>>($"autocalibration/caamaaparameterslist/{clientId}")
                ?? throw new InvalidOperationException($"Response from 'autocalibration/caamaaparameterslist/{clientId}' was null.");
        }
    }
}
