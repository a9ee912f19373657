/*
 * Maps a "noamtest" route group with one GET endpoint that checks whether a real encoder can be
 * reached. The endpoint selects the real-encoder NCP on a shared service, reconnects it on a fixed
 * serial port, reads the firmware version string and disconnects. It returns 200 on success and
 * 400 if the port cannot be opened. The service is resolved once from a temporary scope at startup
 * and captured by the handler, so every request uses that same instance. Request progress goes to
 * the console, and only the mapping step is logged through NLog.
 */
using System;
using BackendWeb;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;

using NLog;

using Shared.Enums;

namespace Backend.Endpoints;
public static class TalranorTestEndpoints {
    public static RouteGroupBuilder MapTalranorTestEndpoints(this WebApplication app) {
        IHttpSingletonService httpSingletonService;
        // The handler captures httpSingletonService, so the instance resolved here keeps serving
        // requests after this scope is disposed.
        using (var scope = app.Services.CreateScope()) {
            var serviceProvider = scope.ServiceProvider;
            httpSingletonService = serviceProvider.GetRequiredService<IHttpSingletonService>();
            var lifetimeReporter = serviceProvider.GetRequiredService<ServiceLifetimeReporter>();
            lifetimeReporter.ReportServiceLifetimeDetails("TalranorTestEndpoints ID:          ");

            var logger = NLog.LogManager.GetCurrentClassLogger();
            logger.Debug("MapTalranorTestEndpoints " + httpSingletonService.Id);

            const string COM_PORT_NAME = "COM11";
            var talranorEp = app.MapGroup("noamtest");
            talranorEp.MapGet("/", async () => {
                Console.WriteLine($"\nTalranor Test ==> Start");
                Console.WriteLine($"Talranor Test ==> SetNCP({NCPTYPE.TELTANOR_NCP}).");
                // SetNCP runs on every request before any connection check, so the NCP checked,
                // connected and read below is always the one selected here.
                httpSingletonService.SetNCP(NCPTYPE.TELTANOR_NCP);
                var ncpType = httpSingletonService.GetNCPTYPE();
                Console.WriteLine($"Talranor Test ==> {ncpType} was Defined.");
                var isConnected = httpSingletonService.NCP.IsCommunicationAlive();
                // An already open link is closed first, so Connect below always opens a fresh
                // connection.
                if (isConnected) {
                    httpSingletonService.NCP.Disconnect();
                    Console.WriteLine($"Talranor Test ==> Disconnecting Communication first.");
                }

                isConnected = httpSingletonService.NCP.Connect(COM_PORT_NAME);
                if (isConnected) {
                    Console.WriteLine($"Talranor Test ==> Succeeded Connecting to Port: {COM_PORT_NAME}");
                } else {
                    Console.WriteLine($"Talranor Test ==> Failed (!!!) Connecting to Port: {COM_PORT_NAME}");
                    // Returns 400 without a body and without reading the version.
                    return Results.BadRequest();
                }

                var fwVersionStr = httpSingletonService.NCP.GetFwVersionAsStr();
                Console.WriteLine($"Talranor Test ==> FW Version: {fwVersionStr}");
                // The port is released after every successful read, so nothing stays connected
                // between requests.
                httpSingletonService.NCP.Disconnect();
                Console.WriteLine($"Talranor Test ==> Disconnecting Communication.");
                Console.WriteLine($"Talranor Test ==> Finish\n");
                return Results.Ok("Talranor Test OK");
            });
            return talranorEp;
        }
    }
}
