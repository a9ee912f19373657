/*
 * Handles backend-wide calls: reading and caching the backend version, probing whether the backend
 * answers, and software or hardware resets of a device. The version is cached in
 * AppVersion.BackendVersion, so only calls made while the cache is empty reach the network. Both
 * reset calls wait an extra two seconds after the backend replies before returning its result.
 */
namespace Frontend.Web.Clients {
    using NLog;
    using System.Net.Http.Json;

    public class GeneralClient {
        private readonly HttpClient _httpClient;
        private readonly Logger logger;

        public GeneralClient(HttpClient httpClient) {
            _httpClient = httpClient;
            logger = LogManager.GetCurrentClassLogger();
        }

        public async Task<string> GetBusinessLogicLayerVersionAsync() {
            string version = string.Empty;
            try {
                // An empty cached value means the version has not been fetched yet; a JSON null
                // reply caches an empty string, so the next call fetches again.
                if (AppVersion.BackendVersion == "") {
                    version =  await _httpClient.GetFromJsonAsync<string>("general/version") ?? string.Empty;
                    AppVersion.BackendVersion = version;
                    logger.Debug("Get Version from Backend: " + version);
                } else {
                    version = AppVersion.BackendVersion;
                    logger.Debug("Use existing Version.");
                }                
            } catch (Exception e) {
                // On failure the exception message is returned in place of a version and nothing
                // is cached, so the next call retries the request.
                version = e.Message;
            }
            return version;
        }

        public async Task<bool> IsBackendAvailableAsync(bool logFailure = true) {
            try {
                // A three-second timeout bounds the probe; when it expires the request is
                // cancelled, and the resulting exception lands in the catch, which returns false
                // like any other failure.
                using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(3));
                using var response = await _httpClient.GetAsync("general/version", cts.Token);
                // Any success status counts as available; the body is never read, and the response
                // is disposed on leaving the scope.
                return response.IsSuccessStatusCode;
            } catch (Exception x) {
                if (logFailure) {
                    logger.Error($"Backend not found at {_httpClient.BaseAddress}: {x.GetType().Name}: {x.Message}");
                }
                return false;
            }
        }

        public async Task<bool> EncoderSoftwareResetAsync(string clientId) {
            Console.WriteLine("GeneralClient: SoftwareResetAsync()");
            bool result = await _httpClient.GetFromJsonAsync<bool>("general/resetsoftware/" + clientId) ;

            // wait for 2 seconds to make sure the device is really reset
            await Task.Delay(2000);
            return result;
        }

        public async Task<bool> EncoderHardwareResetAsync(string clientId) {
            bool result = await _httpClient.GetFromJsonAsync<bool>("general/resethardware/" + clientId);

            // wait for 2 seconds to make sure the device is really reset
            await Task.Delay(2000);
            return result;
        }
    }
}
