/*
 * Reads and sets a client's position data through the backend's "position" routes: position and
 * counts, sin/cos (single, batch, raw batch), electric angle batches, signal amplitude and its
 * limits, reverse rotation, channel, user zero position and the multi-turn model. Every call is a
 * GET; enum values travel in the path by name.
 */
using Shared.Enums;
using Shared.Models;
using Shared.Records;
using System.Net.Http.Json;

namespace Frontend.Web.Clients
{
    /// <summary>
    /// Every route below is relative, so the injected HttpClient needs a BaseAddress pointing at
    /// the backend; otherwise each call fails before any request is sent.
    /// </summary>
    public class PositionClient
    {
        private readonly HttpClient httpClient;

        public PositionClient(HttpClient httpClient)
        {
            this.httpClient = httpClient;
        }

        public async Task<PositionAndCountModel> GetPositionAndCountsAsync(string clientId, int resolution, PositionUnit unit)
        {
            // Both numbers and the enum go into the path as text, so clientId "A" with resolution
            // 4096 builds "position/positionandcounts/A/4096/" followed by the unit's name; a JSON
            // null body comes back as null here.
            return await httpClient.GetFromJsonAsync<PositionAndCountModel>($"position/positionandcounts/{clientId}/{resolution}/{unit}");
        }

        public async Task<PositionSinCosModel> GetPositionSinCosAsync(string clientId, ChannelType channelType)
        {
            return await httpClient.GetFromJsonAsync<PositionSinCosModel>($"position/positionsincos/{clientId}/{channelType}");
        }

        public async Task<List<PositionSinCosModel>> GetPositionSinCosBatchAsync(string clientId, ChannelType channelType, int count)
        {
            // A JSON null body becomes an empty list, so callers can iterate the result without a
            // null check.
            return await httpClient.GetFromJsonAsync<List<PositionSinCosModel>>($"position/positionsincosbatch/{clientId}/{channelType}/{count}") ?? [];
        }

        public async Task<List<PositionSinCosModel>> GetPositionSinCosBatchRawAsync(string clientId, ChannelType channelType, int count)
        {
            // Same shape and null handling as GetPositionSinCosBatchAsync; only the route differs.
            return await httpClient.GetFromJsonAsync<List<PositionSinCosModel>>($"position/positionsincosbatchraw/{clientId}/{channelType}/{count}") ?? [];
        }

        public async Task<List<ElectricAngleModel>> GetElectricAngleBatchAsync(string clientId, int count)
        {
            return await httpClient.GetFromJsonAsync<List<ElectricAngleModel>>($"position/electricanglebatch/{clientId}/{count}") ?? [];
        }

        /// <summary>The signal amplitude in mV.</summary>
        public async Task<double> GetSignalAmplitudeAsync(string clientId)
        {
            // The amplitude arrives wrapped in a ValueRecord rather than as a bare number.
            var value = await httpClient.GetFromJsonAsync<ValueRecord<double>>($"position/signalamplitude/{clientId}");
            // A null record or null Data yields 0 mV rather than an exception.
            return value?.Data ?? 0;
        }

        public async Task<double> GetSignalAmplitudeMinLimitAsync(string clientId, ChannelType channelType)
        {
            // Unlike the amplitude, the limits are read as a bare JSON number.
            return await httpClient.GetFromJsonAsync<double>($"position/getsignalamplitudeminlimit/{clientId}/{channelType}");
        }

        public async Task<double> GetSignalAmplitudeMaxLimitAsync(string clientId, ChannelType channelType)
        {
            return await httpClient.GetFromJsonAsync<double>($"position/getsignalamplitudemaxlimit/{clientId}/{channelType}");
        }

        /// <summary>
        /// Reads both limits, reading again up to sampleSteps times while the maximum is below
        /// thresholdN (a limit not yet readable reads as near zero). Returns the last pair read.
        /// </summary>
        public async Task<(double max, double min)> GetSignalAmplitudeLimitsAsync(string clientId, ChannelType channelType, double thresholdN, int sampleSteps)
        {
            // If sampleSteps is negative the loop never runs and (0, 0) is returned.
            double max = 0, min = 0;
            // The bound is inclusive, so sampleSteps 2 gives steps 0, 1 and 2, up to three reads
            // with a 100 ms pause after each one that misses.
            for (int step = 0; step <= sampleSteps; step++)
            {
                max = await GetSignalAmplitudeMaxLimitAsync(clientId, channelType);
                min = await GetSignalAmplitudeMinLimitAsync(clientId, channelType);
                // Only the maximum is tested, by magnitude, so a max of -5 passes thresholdN 5;
                // with thresholdN 0 the first read always ends the loop.
                if (Math.Abs(max) >= thresholdN)
                    break;
                await Task.Delay(100);
            }
            // The pair is returned with max first, matching the tuple names.
            return (max, min);
        }

        public async Task<int> GetReverseRotationAsync(string clientId)
        {
            return await httpClient.GetFromJsonAsync<int>($"position/getreverserotation/{clientId}");
        }

        public async Task<bool> SetReverseRotationAsync(string clientId, int reverseRotation)
        {
            // The new value is sent in the path of a GET, and the result is the bool the backend
            // returns.
            return await httpClient.GetFromJsonAsync<bool>($"position/setreverserotation/{clientId}/{reverseRotation}");
        }

        public async Task<bool> SetChannelAsync(string clientId, ChannelType channelType)
        {
            return await httpClient.GetFromJsonAsync<bool>($"position/setchannel/{clientId}/{channelType}");
        }

        public async Task<int> GetUZPAsync(string clientId)
        {
            return await httpClient.GetFromJsonAsync<int>($"position/getuzp/{clientId}");
        }

        public async Task<bool> SetUZPAsync(string clientId, int counts)
        {
            // The user zero position is sent as a count in the path.
            return await httpClient.GetFromJsonAsync<bool>($"position/setuzp/{clientId}/{counts}");
        }

        public async Task<MultiTurnModel> GetMultiTurnModelAsync(string clientId)
        {
            return await httpClient.GetFromJsonAsync<MultiTurnModel>($"position/getmultiturnmodel/{clientId}");
        }
    }
}
