/*
 * Maps an "operationalmode" route group whose handlers look up per-client NanoMIC and NCP objects
 * through a connection manager resolved once at startup. The expected order is available, then
 * start, then any number of read or readbatch calls, then stop. Read and readbatch answer 400 for
 * a client that is not in operational mode. Start and stop return true when the client is already
 * in the requested state. Start reads the protocol, resolution, built-in test and multi-turn
 * settings over NCP and passes them to the NanoMIC. Stop ends acquisition and, for a Quadro NCP,
 * rebuilds the NanoMIC at 115200 baud and reconnects in NCP mode, and unexpected exceptions become
 * 500 problem responses.
 */
using System;
using System.Linq;
using BackendWeb;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;

using NLog;

using static BusinessLogicLayer.Encoders.QuadroNcpCommand;
using BusinessLogicLayer.Encoders;
using BusinessLogicLayer.Devices;

using Communication.Quadro;

using Shared.Enums;

namespace Backend.Endpoints;
public static class OperationalModeEndpoints {
    // Upper bound of the sample count of a single batch request.
    const int MAX_BATCH_SAMPLES = 5000;

    /// <summary>
    /// Returns the group so the caller can configure it further. Every handler captures the same
    /// encoderConnectionManager reference.
    /// </summary>
    public static RouteGroupBuilder MapOperationalModeEndpoints(this WebApplication app) {
        IEncoderConnectionManager encoderConnectionManager;
        Logger logger;
        using (var scope = app.Services.CreateScope()) {
            var serviceProvider = scope.ServiceProvider;
            encoderConnectionManager = serviceProvider.GetRequiredService<IEncoderConnectionManager>();
            logger = LogManager.GetCurrentClassLogger();

            //   available  -> is there a NanoMIC for this client?
            //   start      -> start the operational mode (idempotent).
            //   read       -> read one operational-mode sample.
            //   readbatch  -> read up to MAX_BATCH_SAMPLES samples in one request.
            //   stop       -> stop the operational mode and reconnect the encoder
            //                 in NCP mode.
            RouteGroupBuilder operationModeEp = app.MapGroup("operationalmode");
            // A client without a NanoMIC is an ordinary false in a 200 response, not an error.
            operationModeEp.MapGet("/available/{clientId}", (string clientId) => {
                return Results.Ok(encoderConnectionManager.GetNanoMic(clientId) != null);
            });
            operationModeEp.MapGet("/start/{clientId}", (string clientId) => {
                NanoMicBll? nanoMic = encoderConnectionManager.GetNanoMic(clientId);
                if (nanoMic == null) {
                    logger.Warn($"{clientId}: Operational mode needs an encoder connected through a NanoMIC.");
                    return Results.Ok(false);
                }

                // A second start returns true without re-reading the encoder, so the parameters of
                // the first start stay in effect.
                if (nanoMic.IsInOperationalMode) {
                    return Results.Ok(true);
                }

                try {
                    INCP ncpClient = encoderConnectionManager.GetNCP(clientId);
                    ProtocolType protocol = ncpClient.GetProtocol();
                    // The resolution is read with the command that matches the protocol. Any
                    // protocol other than BiSS or AqB is read as SSI.
                    int resolution = protocol switch {
                        ProtocolType.BiSS => ncpClient.GetBissResolution(),
                        ProtocolType.AqB => ncpClient.GetAqbResolution(),
                        _ => ncpClient.GetSsiResolution()
                    };

                    bool bitEnable = false;
                    // A failed BIT read is only logged, and start continues with BIT disabled.
                    try {
                        bitEnable = ncpClient.GetBuiltInTest();
                    } catch (Exception ex) {
                        logger.Warn($"{clientId}: Operational mode read BIT failed: {ex.Message}");
                    }

                    int multiTurnSize = 0;
                    try {
                        var multiTurnModel = ncpClient.GetMultiTurnModel();
                        // The size is used only when the model reports both Supported and Bit00.
                        // Otherwise it stays 0, and a failed read also leaves it 0.
                        if (multiTurnModel.Supported && multiTurnModel.Bit00) {
                            multiTurnSize = multiTurnModel.Size;
                        }
                    } catch (Exception ex) {
                        logger.Warn($"{clientId}: Operational mode read multi-turn failed: {ex.Message}");
                    }

                    // Only 1..32 inclusive is accepted. For example, 0 or 33 returns false with
                    // status 200 and the NanoMIC is never started. The check comes after the
                    // optional BIT and multi-turn reads.
                    if (resolution is <= 0 or > 32) {
                        logger.Warn($"{clientId}: Operational mode wrong resolution {resolution}.");
                        return Results.Ok(false);
                    }

                    // The endpoint reports the NanoMIC's own result, so false here means
                    // StartOperationalMode returned false rather than threw.
                    bool started = nanoMic.StartOperationalMode(protocol, resolution, bitEnable, multiTurnSize);
                    logger.Debug($"{clientId}: Operational mode start={started}, Protocol={protocol}, Resolution={resolution}, " +
                        $"BIT={bitEnable}, MT={multiTurnSize}");
                    return Results.Ok(started);
                } catch (Exception ex) {
                    logger.Error(ex, $"{clientId}: Operational mode start failed.");
                    // Exceptions from GetNCP, the protocol or resolution reads, or
                    // StartOperationalMode end here as a 500.
                    return Results.Problem($"Operational mode start failed for client {clientId}.");
                }
            });
            operationModeEp.MapGet("/read/{clientId}", (string clientId) => {
                NanoMicBll? nanoMic = encoderConnectionManager.GetNanoMic(clientId);
                if (nanoMic == null || !nanoMic.IsInOperationalMode) {
                    return Results.BadRequest($"Operational mode is not started for client {clientId}.");
                }

                try {
                    return Results.Ok(nanoMic.ReadOperationalModeData());
                } catch (Exception ex) {
                    logger.Error(ex, $"{clientId}: Operational mode read failed.");
                    return Results.Problem($"Operational mode read failed for client {clientId}.");
                }
            });
            // The int route constraint means a non-integer count does not match this route at all.
            operationModeEp.MapGet("/readbatch/{clientId}/{count:int}", (string clientId, int count) => {
                NanoMicBll? nanoMic = encoderConnectionManager.GetNanoMic(clientId);
                if (nanoMic == null || !nanoMic.IsInOperationalMode) {
                    return Results.BadRequest($"Operational mode is not started for client {clientId}.");
                }

                // Example: a count of 0 or -3 reads 1 sample, and 12000 reads 5000.
                int batchCount = Math.Clamp(count, 1, MAX_BATCH_SAMPLES);
                try {
                    var samples = nanoMic.ReadOperationalModeBatch(batchCount);
                    // Counts and Valid are parallel arrays in sample order, so index i of each
                    // describes the same sample. The sample interval travels with them.
                    return Results.Ok(new Shared.Dtos.OperationalModeBatchDto(
                        nanoMic.OperationalModeSampleIntervalUs,
                        samples.Select(sample => sample.Counts).ToArray(),
                        samples.Select(sample => sample.Valid).ToArray()));
                } catch (Exception ex) {
                    logger.Error(ex, $"{clientId}: Operational mode batch read of {batchCount} failed.");
                    return Results.Problem($"Operational mode batch read failed for client {clientId}.");
                }
            });
            operationModeEp.MapGet("/stop/{clientId}", (string clientId) => {
                NanoMicBll? nanoMic = encoderConnectionManager.GetNanoMic(clientId);
                if (nanoMic == null || !nanoMic.IsInOperationalMode) {
                    // Nothing running, including no NanoMIC for the client, counts as already
                    // stopped.
                    return Results.Ok(true);
                }

                string portName = string.Empty;
                ErrorBits errorBits = default;
                try {
                    // The port name is taken before stopping, because the replacement NanoMIC
                    // reopens the same port.
                    portName = nanoMic.PortName;
                    nanoMic.StopOperationalMode();

                    // If the NCP is not a Quadro_NCP, only StopOperationalMode runs and true is
                    // returned without reconnecting.
                    bool ncpMode = true;
                    if (encoderConnectionManager.GetNCP(clientId) is Quadro_NCP quadro_NCP) {
                        // The old NanoMIC is released and detached from the NCP before a new one
                        // is created on the same port.
                        encoderConnectionManager.ReleaseNanoMic(clientId);
                        quadro_NCP.SetEncoderPacketTransport(null);

                        var normalNanoMic = new NanoMicBll(portName, 115200);
                        // The new NanoMIC is registered for the client before power-on, so later
                        // lookups find it even if a following step throws.
                        encoderConnectionManager.SetNanoMic(clientId, normalNanoMic);
                        normalNanoMic.PowerOnInNcpMode(1000);
                        // The transport is attached only after power-on, and Connect then runs
                        // over it.
                        quadro_NCP.SetEncoderPacketTransport(normalNanoMic);
                        quadro_NCP.Connect(portName);
                        // The reported NCP mode is whether reading the error flags succeeded; the
                        // flag values themselves are not returned.
                        ncpMode = quadro_NCP.ReadErrorFlags(out errorBits);
                    }

                    logger.Debug($"{clientId}: Operational mode stopped, NCP mode={ncpMode}");
                    return Results.Ok(ncpMode);
                } catch (Exception ex) {
                    logger.Error(ex, $"{clientId}: Operational mode stop failed.");
                    // An exception from any step of the stop and reconnect sequence returns 500.
                    return Results.Problem($"Operational mode stop failed for client {clientId}.");
                }
            });

            return operationModeEp;
        }
    }
}
