/*
 * Decides for one client whether to connect automatically and, if so, establishes the connection
 * and publishes it. TryAutoConnectSingleEncoderAsync reads the connection preference, prepares the
 * client's connection record, lists devices and tries NCP types in order through TryNcpAsync. The
 * first success goes to CompleteConnectionAsync, which marks the record connected, fetches and
 * stores encoder information, saves the port and serial number to the config, resets the
 * calibration flags and raises three notifications.
 */
using Frontend.Web.Clients;
using Shared;
using Shared.Code;
using Shared.Enums;
using Shared.Models;
using Shared.Records;

namespace Frontend.Web.Data;

// Auto-connect flow: lists the NCP devices, honours AppConfig.ManualEncoderConnection and
// connects when exactly one device is listed, trying EncoderNCP before EncoderNCPCoordinator.
internal sealed class ConnectionAutoConnector {
    private const string EmulationPort = "COM100";

    private readonly NCPClient ncpClient;
    private readonly EncoderInfoClient encoderInfoClient;
    private readonly CommunicationClient communicationClient;
    private readonly ManagerConnectionInformation managerConnectionInformation;
    private readonly ManagerEncoderInformation managerEncoderInformation;
    private readonly ConfigService configService;
    private readonly EventNotification eventNotification;
    private readonly AutoCalibrationState autoCalibrationState;

    public ConnectionAutoConnector(NCPClient ncpClient, EncoderInfoClient encoderInfoClient, CommunicationClient communicationClient,
        ManagerConnectionInformation managerConnectionInformation, ManagerEncoderInformation managerEncoderInformation,
        ConfigService configService, EventNotification eventNotification, AutoCalibrationState autoCalibrationState) {
        this.ncpClient = ncpClient;
        this.encoderInfoClient = encoderInfoClient;
        this.communicationClient = communicationClient;
        this.managerConnectionInformation = managerConnectionInformation;
        this.managerEncoderInformation = managerEncoderInformation;
        this.configService = configService;
        this.eventNotification = eventNotification;
        this.autoCalibrationState = autoCalibrationState;
    }

    // Decides whether to auto-connect, then connects if exactly one device is listed and the
    // preference is not manual.
    public async Task<bool> TryAutoConnectSingleEncoderAsync(string clientId) {
        // Returns true only when the client ends up connected; false covers manual mode, a device
        // count other than one, and failed attempts.
        AppConfig config = await this.configService.LoadAsync();

        // A value of 1 keeps connection manual every time; 0, and any value other than 1 or 2,
        // falls through to automatic.
        if (config.ManualEncoderConnection == 1)
            return false;

        // One-shot manual mode: switch back to automatic and skip this time.
        if (config.ManualEncoderConnection == 2) {
            // For example, a stored 2 is saved as 0 and this call returns false; the next call
            // proceeds automatically.
            config.ManualEncoderConnection = 0;
            await this.configService.SaveAsync(config);
            return false;
        }

        // If this client is already connected there is nothing left to establish.
        // Otherwise add an empty record for it.
        if (this.managerConnectionInformation.IsConnectionInformationExist(clientId) &&
            this.managerConnectionInformation.Dic[clientId].ConnectionStatus == STATUS.StatusOk) {
            return true;
        }
        if (!this.managerConnectionInformation.IsConnectionInformationExist(clientId)) {
            if (this.managerConnectionInformation.Dic.Count == 0) {
                // First client: clear any leftover connections.
                await this.ncpClient.DisconnectAllAsync();
            }
            this.managerConnectionInformation.AddConnectionInformation(clientId, new ConnectionInformationModel());
        }

        List<DeviceInfoModel> devicesInfoList = await this.ncpClient.GetDevicesListAsync(clientId);

        // In emulation mode with no listed device, try the emulator's port.
        if (devicesInfoList.Count == 0 && config.EmulationMode == 1) {
            bool emulationConnected = await TryNcpAsync(clientId, NCPTYPE.Emulation_Quadro_NCP, EmulationPort);
            if (emulationConnected) {
                await CompleteConnectionAsync(clientId, NCPTYPE.Emulation_Quadro_NCP, EmulationPort);
                return true;
            }

            // The failed emulator attempt is disconnected before returning false.
            await this.ncpClient.DisconnectAsync(clientId);
            return false;
        }

        // Zero devices without emulation mode, or two or more listed devices, return false without
        // trying any port.
        if (devicesInfoList.Count != 1)
            return false;

        DeviceInfoModel deviceInfo = devicesInfoList[0];

        string port = deviceInfo.Port;
        bool connectedWithEncoderNCP = await TryNcpAsync(clientId, NCPTYPE.TELTANOR_NCP, port);
        if (connectedWithEncoderNCP) {
            await CompleteConnectionAsync(clientId, NCPTYPE.TELTANOR_NCP, port);
            return true;
        }

        // Drops the failed EncoderNCP attempt before the coordinator is tried on the same port.
        await this.ncpClient.DisconnectAsync(clientId);

        bool connectedWithCoordinator = await TryNcpAsync(clientId, NCPTYPE.Quadro_NCP, port);
        if (connectedWithCoordinator) {
            await CompleteConnectionAsync(clientId, NCPTYPE.Quadro_NCP, port);
            return true;
        }

        // The failed coordinator attempt is disconnected before returning false.
        await this.ncpClient.DisconnectAsync(clientId);
        return false;
    }

    /// <summary>
    /// Succeeds only when the port connects with the chosen NCP type and, except for the emulator,
    /// the communication client reports communication established.
    /// </summary>
    private async Task<bool> TryNcpAsync(string clientId, NCPTYPE ncpType, string port) {
        await this.ncpClient.SetNcpAsync(clientId, ncpType);

        bool isConnected = await this.ncpClient.ConnectAsync(clientId, port);
        if (!isConnected)
            return false;

        // The emulator has no communication leg to check.
        if (ncpType == NCPTYPE.Emulation_Quadro_NCP)
            return true;

        CommunicationModel communicationInfo = await this.communicationClient.GetCommunicationInfoAsync(clientId);
        return communicationInfo.CommunicationEstablished;
    }

    private async Task CompleteConnectionAsync(string clientId, NCPTYPE ncpType, string port) {
        string ncpName = NCPUtilities.GetNcpName(ncpType);

        // GetOrAdd covers a record that is missing at this point, so the status, NCP name and port
        // are still written.
        ConnectionInformationModel connectionInfo = this.managerConnectionInformation.GetOrAdd(clientId);
        connectionInfo.ConnectionStatus = STATUS.StatusOk;
        connectionInfo.NCPstr = ncpName;
        connectionInfo.Portstr = port;

        EncoderInformationModel encoderInfo = await this.encoderInfoClient.GetEncoderInfoAsync(clientId);
        this.managerEncoderInformation.AddEncoderInformation(clientId, encoderInfo);

        // Loads the config again rather than reusing the caller's copy, then stores the port and
        // serial number; a null serial number is saved as an empty string.
        AppConfig config = await this.configService.LoadAsync();
        config.Port = port;
        config.LastEncoderSN = encoderInfo.SerialNumber ?? "";
        await this.configService.SaveAsync(config);

        // Reset calibration results from any previous connection.
        this.autoCalibrationState.IsCalibrationSucceeded = false;
        this.autoCalibrationState.IsCalibrationStale = false;
        this.autoCalibrationState.IsCalibrationFailed = false;

        // Calibration is switched off for this client before the new encoder information and the
        // connection with its NCP type are announced.
        this.eventNotification.NotifyOn_TurnOnCalibration(new PairRecord<bool> { Id = clientId, Data = false });
        this.eventNotification.NotifyOn_NewEncoderInformation(encoderInfo);
        this.eventNotification.NotifyOn_NewConnectionEstablished(new PairRecord<NCPTYPE> { Id = clientId, Data = ncpType });
    }
}
