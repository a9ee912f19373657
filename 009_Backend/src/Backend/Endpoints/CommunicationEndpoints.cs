/*
 * Maps a "communicationinfo" group of GET endpoints that report on and rebuild the serial link to
 * the encoder named by clientId. The services are resolved once, when the group is mapped, and
 * every handler captures them, so all requests share the same connection manager and singleton
 * service. Most handlers fetch the per-client object through GetNCP. The port-lost check reads the
 * manager's dictionary instead, so an unknown clientId gets false rather than reaching GetNCP.
 */
using BackendWeb;
using BusinessLogicLayer.Encoders;
using NLog;
using Shared.Dtos;
using System;
using System.IO.Ports;

namespace Backend.Endpoints;

public static class CommunicationEndpoints
{
    public static RouteGroupBuilder MapStatusInfoEndpoints(this WebApplication app)
    {

        using (var scope = app.Services.CreateScope())
        {
            var services = scope.ServiceProvider;
            var httpSingletonService = services.GetRequiredService<IHttpSingletonService>();
            var encoderConnectionManager = services.GetRequiredService<IEncoderConnectionManager>();
            var lifetimeReporter = services.GetRequiredService<ServiceLifetimeReporter>();
            lifetimeReporter.ReportServiceLifetimeDetails("CommunicationEndpoints ID:");

            var logger = LogManager.GetCurrentClassLogger();
            logger.Debug("MapCommunicationEndpoints " + httpSingletonService.Id.ToString());

            var group = app.MapGroup("communicationinfo");

            // Returns the communication status of the encoder.
            group.MapGet("/{clientId}", async (string clientId) =>
            {
              Console.WriteLine(clientId + ": Get Communication Status");

              // Each GetNCP call repeats the lookup for clientId; both flags come from the same
              // per-client object.
              bool isCommunicationEstablished = encoderConnectionManager.GetNCP(clientId).IsCommunicationEstablished();
              bool isCommunicationAlive = encoderConnectionManager.GetNCP(clientId).IsCommunicationAlive();

              // The type value comes from the shared singleton service, not from the per-client
              // object.
              CommunicationDto communication = new CommunicationDto(isCommunicationEstablished, isCommunicationAlive, httpSingletonService.GetNCPTYPE());
              return Results.Ok(communication);
            });


            // Checks whether the communication is still alive.
            group.MapGet("/communicationalive/{clientId}", async (string clientId) =>
            {
              bool isCommunicationAlive = encoderConnectionManager.GetNCP(clientId).IsCommunicationAlive();

              if(!isCommunicationAlive)
              {
                Console.WriteLine(clientId + ": The Communication was lost !");
              }

              return Results.Ok(isCommunicationAlive);
            });


            // Checks whether the serial port device is still physically accessible (port may disappear when device is unplugged).
            group.MapGet("/portlost/{clientId}", async (string clientId) =>
            {
              // An unknown clientId is reported as "not lost" (false) rather than as an error.
              if (!encoderConnectionManager.GetDictionary().TryGetValue(clientId, out INCP? ncp))
              {
                return Results.Ok(false);
              }
              // An emulated encoder has no physical port to disappear, so it is never reported as
              // lost.
              if (ncp is Emulation_Quadro_NCP)
              {
                return Results.Ok(false);
              }

              string portName = ncp.GetPortName();
              // With no port name there is nothing to look for, so the answer is false.
              if (string.IsNullOrEmpty(portName))
              {
                return Results.Ok(false);
              }

              // Lost means the name is missing from the ports the system lists right now, compared
              // without case, so "COM3" matches "com3", and from the devices the detector lists
              // (which off Windows also holds the ports named by DEVICEDETECTOR_EXTRA_DEVICES).
              bool isPortLost = !Array.Exists(SerialPort.GetPortNames(), p => string.Equals(p, portName, StringComparison.OrdinalIgnoreCase))
                  && !Communication.DeviceDetector.GetComDevices().Exists(d => string.Equals(d.Port, portName, StringComparison.OrdinalIgnoreCase));

              if (isPortLost)
              {
                logger.Warn(clientId + ": Port " + portName + " was lost, the encoder is disconnected");
              }


              return Results.Ok(isPortLost);
            });


            // Drops and rebuilds the connection, then checks once whether the communication is alive.
            group.MapGet("/restablished/{clientId}", async (string clientId) =>
            {

                // Disconnect returns the port name in use, and that name is passed to Connect, so
                // the same port is reopened; Disconnect must run first to supply it.
                string portName = encoderConnectionManager.GetNCP(clientId).Disconnect();
                bool isconnect = encoderConnectionManager.GetNCP(clientId).Connect(portName);

                bool isCommunicationAlive = false;
                // Aliveness is checked only after a successful Connect; a failed Connect returns
                // false.
                if (isconnect)
                {
                    isCommunicationAlive = encoderConnectionManager.GetNCP(clientId).IsCommunicationAlive();
                }

                if (isCommunicationAlive)
                {
                    Console.WriteLine(clientId + ": The Communication was restablished !");
                }

                return Results.Ok(isCommunicationAlive);
            });


            // The group is returned so the caller can configure it further.
            return group;
        }
    }
}
