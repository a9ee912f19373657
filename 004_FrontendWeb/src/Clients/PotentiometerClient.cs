/*
 * Reads and moves a client's digital potentiometers through the backend's "potentiometer" routes:
 * info, one step up or down, save a level, go to the limit and the auto setting of a channel.
 * Every call is a GET; the channel travels in the path by name.
 */
using Shared.Dtos;
using Shared.Enums;
using System.Net.Http.Json;

namespace Frontend.Web.Clients
{
    public class PotentiometerClient
    {
        private readonly HttpClient httpClient;

        public PotentiometerClient(HttpClient httpClient)
        {
            this.httpClient = httpClient;
        }

        public async Task<PotentiometerInfoDto> GetInfoAsync(string clientId)
        {
            return await httpClient.GetFromJsonAsync<PotentiometerInfoDto>($"potentiometer/info/{clientId}");
        }

        public async Task<bool> StepAsync(string clientId, ChannelType channel, bool up)
        {
            return await httpClient.GetFromJsonAsync<bool>($"potentiometer/step/{clientId}/{channel}/{up}");
        }

        public async Task<bool> SaveAsync(string clientId, ChannelType channel, int level)
        {
            return await httpClient.GetFromJsonAsync<bool>($"potentiometer/save/{clientId}/{channel}/{level}");
        }

        public async Task<bool> GoToLimitAsync(string clientId, ChannelType channel)
        {
            return await httpClient.GetFromJsonAsync<bool>($"potentiometer/gotolimit/{clientId}/{channel}");
        }

        public async Task<PotentiometerAutoSettingDto> AutoSettingAsync(string clientId, ChannelType channel, int currentLevel)
        {
            return await httpClient.GetFromJsonAsync<PotentiometerAutoSettingDto>($"potentiometer/autosetting/{clientId}/{channel}/{currentLevel}");
        }
    }
}
