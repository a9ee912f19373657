/*
 * Manages encoder (NCP) connections over serial ports for each client. The NCP type is held
 * globally in a singleton service, and a connection is registered for the client when the type is
 * set. Connect, reconnect, disconnect and disconnect-all then act on the NCP that the connection
 * manager holds for that client. Two pieces of state captured by the route closures are shared by
 * every request: usedPortsList, which hides ports from the free-port list, and lastConnectedPorts,
 * a lock-guarded map from client to its last successful port. When the chosen port belongs to a
 * NanoMIC device, the Quadro NCP uses that device as its packet transport, and every disconnect
 * path clears the transport and releases the binding.
 */
using BackendWeb;
using BusinessLogicLayer.Encoders;
using Communication;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Net.Http.Headers;
using Shared.Code;
using Shared.Enums;
using Shared.Models;
using System.Collections.Generic;
using System.IO.Ports;

namespace Backend.Endpoints
{
    public static class NCPEndpoints
    {
        public static RouteGroupBuilder MapNCPEndpoints(this WebApplication app)
        {
            using var scope = app.Services.CreateScope();
            var s = scope.ServiceProvider;
            var httpSingletonService = s.GetRequiredService<IHttpSingletonService>();
            var encoderConnectionManager = s.GetRequiredService<IEncoderConnectionManager>();
            // A port is added here on each successful connect and is removed only by
            // /disconnectall.
            List<string> usedPortsList = new List<string>();
            ServiceLifetimeReporter serviceLifetimeReporter = s.GetRequiredService<ServiceLifetimeReporter>();
            serviceLifetimeReporter.ReportServiceLifetimeDetails("NCPEndpoints ID:          ");
            var logger = NLog.LogManager.GetCurrentClassLogger();
            logger.Debug("MapNCPEndpoints " + httpSingletonService.Id);
            var group = app.MapGroup("ncp");

            #region NCP

            // clientId is not used. The type comes from the singleton, so it is the same for every
            // client.
            group.MapGet("/{clientId}", async (string clientId) =>
            {
                var ncpType = httpSingletonService.GetNCPTYPE();
                logger.Debug("Get NCPType: " + ncpType.ToString());
                return Results.Ok(ncpType.ToString());
            });

            group.MapGet("/setncp/{clientId}/{ncpType}", async (string clientId, NCPTYPE ncpType) =>
            {
                httpSingletonService.SetNCP(ncpType);
                var ncptype = httpSingletonService.GetNCPTYPE();
                // SetNCP runs first, so the connection registered for this client uses the NCP
                // type just chosen. The route returns whether that registration succeeded.
                bool result = encoderConnectionManager.AddEncoderConnection(clientId, httpSingletonService.NCP);
                logger.Debug(clientId + ": Set NCPType= " + ncpType.ToString());
                return Results.Ok(result);
            });


            // Maps client id to the port of its last successful connect. It drives /reconnect,
            // /connectedclients and device filtering, and it is locked on every access because
            // requests can run concurrently.
            Dictionary<string, string> lastConnectedPorts = new Dictionary<string, string>();

            // Shared by /connect and /reconnect. existingNcp is dereferenced without a check, so
            // the client must already have an NCP registered through /setncp.
            bool ConnectClient(string clientId, string port)
            {
                // If this client is moving to another port, release its previous NanoMIC binding first.
                var existingNcp = encoderConnectionManager.GetNCP(clientId);
                // Any earlier NanoMIC binding and Quadro transport are dropped before the new port
                // is examined, so a client that switches ports never keeps the old device.
                encoderConnectionManager.ReleaseNanoMic(clientId);
                if (existingNcp is Quadro_NCP oldQuadroNcp)
                {
                    oldQuadroNcp.SetEncoderPacketTransport(null);
                }

                // The port counts as a NanoMIC only when device detection reports that exact port
                // with DeviceType "NanoMIC".
                bool useNanoMic = DeviceDetector.GetComDevices().Any(d => d.Port == port && d.DeviceType == "NanoMIC");
                if (useNanoMic)
                {
                    if (existingNcp is not Quadro_NCP quadroNcp)
                    {
                        // NanoMIC transport is wired only for Quadro (these NCPs expose SetEncoderPacketTransport).
                        logger.Warn(clientId + ": NanoMIC on port " + port + " is supported only with Quadro NCP (selected: " + existingNcp.GetNCPName() + ")");
                        // A non-Quadro NCP is refused before anything is opened, so there is
                        // nothing to undo.
                        return false;
                    }
                    try
                    {
                        var nanoMicBll = new BusinessLogicLayer.Devices.NanoMicBll(port);
                        // The binding is registered before power-on. If PowerOnInNcpMode or wiring
                        // the transport throws, the catch block can release it.
                        encoderConnectionManager.SetNanoMic(clientId, nanoMicBll);
                        nanoMicBll.PowerOnInNcpMode();
                        quadroNcp.SetEncoderPacketTransport(nanoMicBll);
                    }
                    catch (Exception ex)
                    {
                        logger.Error(clientId + ": Failed to open NanoMIC on port " + port + ": " + ex.Message);
                        encoderConnectionManager.ReleaseNanoMic(clientId);
                        return false;
                    }
                    logger.Debug(clientId + ": Connecting to encoder through NanoMIC on port: " + port);
                }

                // Connect runs on both paths. With a NanoMIC, the Quadro NCP talks through the
                // transport set above.
                bool connectResult = existingNcp.Connect(port);
                // Only the NanoMIC path needs rollback: disconnect, clear the transport and
                // release the device, so a failed attempt leaves no half-wired binding.
                if (!connectResult && useNanoMic)
                {
                    existingNcp.Disconnect();
                    (existingNcp as Quadro_NCP)?.SetEncoderPacketTransport(null);
                    encoderConnectionManager.ReleaseNanoMic(clientId);
                }

                if (connectResult)
                {
                    logger.Debug(clientId + ": Successfully connected to port: " + port);
                    // The check keeps the list free of duplicates when a client reconnects to the
                    // same port.
                    if (!usedPortsList.Contains(port))
                    {
                        usedPortsList.Add(port);
                    }
                    lock (lastConnectedPorts)
                    {
                        lastConnectedPorts[clientId] = port;
                    }
                }
                else
                {
                    logger.Debug(clientId + ": Failed connected to port: " + port);
                }
                return connectResult;
            }

            // The port is the rest of the path, so a Linux device path arrives whole:
            // ncp/connect/{clientId}//dev/ttyUSB0 gives "/dev/ttyUSB0".
            group.MapGet("/connect/{clientId}/{**port}", async (string clientId, string port) =>
            {
                logger.Debug(clientId + ": Connect request to port: " + port);
                bool connectResult = ConnectClient(clientId, port);
                return Results.Ok(connectResult);
            });


            // Returns "none" if the client has no recorded port or no registered connection.
            // Returns "waiting" if the port is missing from the OS port names and the detected
            // devices (compared case-insensitively) or the connect fails, and "reconnected" on
            // success.
            group.MapGet("/reconnect/{clientId}", async (string clientId) =>
            {
                string lastPort;
                lock (lastConnectedPorts)
                {
                    lastConnectedPorts.TryGetValue(clientId, out lastPort);
                }
                if (lastPort == null || !encoderConnectionManager.GetDictionary().ContainsKey(clientId))
                {
                    return Results.Ok("none");
                }
                // A port the device detector lists (off Windows also those named by
                // DEVICEDETECTOR_EXTRA_DEVICES) counts as present too, as in communicationinfo/portlost.
                bool portPresent = SerialPort.GetPortNames().Contains(lastPort, StringComparer.OrdinalIgnoreCase)
                    || DeviceDetector.GetComDevices().Exists(d => string.Equals(d.Port, lastPort, StringComparison.OrdinalIgnoreCase));
                if (!portPresent)
                {
                    return Results.Ok("waiting");
                }
                var ncp = encoderConnectionManager.GetNCP(clientId);
                // The current link is closed before ConnectClient reopens the same port, which
                // also resets any NanoMIC binding.
                ncp.Disconnect();

                bool connectResult = ConnectClient(clientId, lastPort);
                if (connectResult)
                {
                    logger.Info(clientId + ": Reconnected to port: " + lastPort);
                }
                return Results.Ok(connectResult ? "reconnected" : "waiting");
            });


            group.MapGet("/disconnect/{clientId}", async (string clientId) =>
            {
                var ncp = encoderConnectionManager.GetNCP(clientId);
                // Port and NCP name are read before Disconnect, so the log line shows what was
                // closed.
                string port = ncp.GetPortName();
                string ncpName = ncp.GetNCPName();
                ncp.Disconnect();
                (ncp as Quadro_NCP)?.SetEncoderPacketTransport(null);
                encoderConnectionManager.ReleaseNanoMic(clientId);
                lock (lastConnectedPorts)
                {
                    // Dropping the record makes a later /reconnect answer "none" for this client.
                    lastConnectedPorts.Remove(clientId);
                }
                logger.Debug(clientId + ": Disconnected NCP=" + ncpName + ", Port=" + port);
                return Results.Ok(true);
            });


            group.MapGet("/connectedclients", async () =>
            {
                // Lists only the clients with a recorded successful port, not every registered
                // connection.
                lock (lastConnectedPorts)
                {
                    return Results.Ok(lastConnectedPorts.Keys.ToList());
                }
            });


            group.MapGet("/disconnectall", async () =>
            {
                var encoderConnections = encoderConnectionManager.GetDictionary();
                foreach (var clientId in encoderConnections.Keys)
                {
                    var ncp = encoderConnectionManager.GetNCP(clientId);
                    ncp.Disconnect();
                    (ncp as Quadro_NCP)?.SetEncoderPacketTransport(null);
                    encoderConnectionManager.ReleaseNanoMic(clientId);
                }
                // Clearing the manager's dictionary together with lastConnectedPorts means
                // /reconnect answers "none" for every client until it registers and connects
                // again.
                encoderConnections.Clear();
                usedPortsList.Clear();
                lock (lastConnectedPorts)
                {
                    lastConnectedPorts.Clear();
                }
                logger.Debug("Disconnected Old Connection");
                return Results.Ok(true);
            });

            group.MapGet("/getncp/{clientId}", async (string clientId) =>
            {
                var ncpType = httpSingletonService.GetNCPTYPE();
                logger.Debug("Get NCPType: " + ncpType.ToString());
                // Same data as the "/{clientId}" route, but it returns the NCPTYPE value itself
                // rather than its ToString text.
                return Results.Ok(ncpType);
            });

            // Free ports are the OS port names minus usedPortsList. For example, OS ports COM3 and
            // COM4 with COM3 used give [COM4]. List.Remove uses exact string matching.
            group.MapGet("/portslist", async () =>
            {
                string[] portsList0 = SerialPort.GetPortNames();
                List<string> portsList = new List<string>();
                foreach (string port in portsList0)
                {
                    portsList.Add(port);
                }
                foreach (string port in usedPortsList)
                {
                    portsList.Remove(port);
                }
                return Results.Ok(portsList);
            });


            group.MapGet("/deviceslist/{clientId}", async (string clientId) =>
            {
                List<DeviceInfoModel> deviceInfoModelsList = DeviceDetector.GetComDevices();
                // Barcode scanners are never offered as encoder devices.
                deviceInfoModelsList.RemoveAll(d => d.DeviceType == "BarcodeScanner");
                HashSet<string> portsInUse;
                lock (lastConnectedPorts)
                {
                    // Only ports held by other clients are hidden, so the caller still sees its
                    // own device. For example, with A on COM3 and B on COM5, a request for A hides
                    // COM5 and keeps COM3.
                    portsInUse = lastConnectedPorts
                        .Where(entry => entry.Key != clientId)
                        .Select(entry => entry.Value)
                        .ToHashSet(StringComparer.OrdinalIgnoreCase);
                }
                deviceInfoModelsList.RemoveAll(d => portsInUse.Contains(d.Port));
                return Results.Ok(deviceInfoModelsList);
            });


            group.MapGet("/ncpstypelist", async () =>
            {
                logger.Debug("Get NCP Types List");
                List<NCPTYPE> ncpTypesList = new List<NCPTYPE>();
                // The selectable types are a fixed list of three, in this order.
                ncpTypesList.Add(NCPTYPE.Quadro_NCP);
                ncpTypesList.Add(NCPTYPE.TELTANOR_NCP);
                ncpTypesList.Add(NCPTYPE.Emulation_Quadro_NCP);
                return Results.Ok(ncpTypesList);
            });

            #endregion NCP
            return group;
        }
    }
}
