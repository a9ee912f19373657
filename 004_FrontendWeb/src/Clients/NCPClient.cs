/*
 * Manages device connections through the backend's ncp routes. It chooses the NCPTYPE, connects a
 * client id to a port, reconnects, disconnects one or all clients, and lists ports, devices and
 * connected clients. Every call is a GET relative to the injected HttpClient. Only the list of NCP
 * types is cached, in the process-wide GlobalsShared.NCPList, so every instance shares it after
 * the first fetch.
 */
namespace Frontend.Web.Clients {
    using global::Shared.Enums;
    using global::Shared.Models;
    using NLog;
    using System.Net.Http.Json;

    public class NCPClient {
        private readonly HttpClient _httpClient;
        private readonly global::NLog.Logger logger;

        public NCPClient(HttpClient httpClient) {
            _httpClient = httpClient;
            logger = LogManager.GetCurrentClassLogger();
        }

        public async Task<NCPTYPE> GetNcpAsync(string clientId) {
            NCPTYPE ncpType = await _httpClient.GetFromJsonAsync<NCPTYPE>("ncp/getncp/" + clientId);
            return ncpType;
        }

        public async Task<bool> SetNcpAsync(string clientId, NCPTYPE ncpType) {
            // Interpolation places the enum's name, not its number, in the path, giving
            // ncp/setncp/{clientId}/{name}.
            bool result = await _httpClient.GetFromJsonAsync<bool>($"ncp/setncp/{clientId}/{ncpType}");
            return result;
        }

        public async Task<bool> ConnectAsync(string clientId, string port) {
            // The port text is appended as given, so the route is ncp/connect/{clientId}/{port};
            // the bool reply carries the backend's verdict.
            bool result = await _httpClient.GetFromJsonAsync<bool>("ncp/connect/" + clientId + "/" + port);    
            return result;
        }

        public async Task<string> ReconnectAsync(string clientId) {
            string reconnectMessage = await _httpClient.GetFromJsonAsync<string>("ncp/reconnect/" + clientId);
            return reconnectMessage;
        }

        public async Task<bool> DisconnectAsync(string clientId) {
            bool result = await _httpClient.GetFromJsonAsync<bool>("ncp/disconnect/" + clientId);
            return result;
        }

        public async Task<bool> DisconnectAllAsync() {
            bool result = await _httpClient.GetFromJsonAsync<bool>("ncp/disconnectall");
            return result;
        }

        public async Task<List<string>> GetConnectedClientsAsync() {
            List<string> clientsList = await _httpClient.GetFromJsonAsync<List<string>>("ncp/connectedclients");
            return clientsList;
        }

        public async Task<string[]> GetPortsListAsync() {
            logger.Debug("GetPortsListAsync");
            // A JSON null reply becomes an empty array.
            string[] result = await _httpClient.GetFromJsonAsync<string[]>("ncp/portslist") ?? [];
            return result;
        }

        public async Task<List<DeviceInfoModel>> GetDevicesListAsync(string clientId) {
            logger.Debug("GetDevicesListAsync");
            List<DeviceInfoModel> listDevices = await _httpClient.GetFromJsonAsync<List<DeviceInfoModel>>("ncp/deviceslist/" + clientId) ?? [];
            return listDevices;
        }

        public async Task<List<NCPTYPE>> GetNcpsTypeListAsync() {
            List<NCPTYPE> listResult = [];
            // An empty cached list means the types are not loaded yet; if the backend itself
            // returns an empty list, the cache stays empty and the next call fetches again.
            if (Frontend.Web.Data.GlobalsShared.NCPList.Count == 0) {
                listResult = await _httpClient.GetFromJsonAsync<List<NCPTYPE>>("ncp/ncpstypelist") ?? [];
                // The fetched list instance itself is stored, so later callers receive the same
                // object.
                Frontend.Web.Data.GlobalsShared.NCPList = listResult;
            } else {
                listResult = Frontend.Web.Data.GlobalsShared.NCPList;
            }
            return listResult;
        }
    }
}
