/*
 * Exposes the manual calibration workflow as GET routes under "manualcalibration", each keyed by a
 * client id and forwarded to one shared ManualCalibrationService. The offsets flow is start (with
 * samples per channel), poll status, stop, then apply. The CAA flow is start (with mode, point
 * count and sector), poll status, continue, stop (optionally aborting), then apply. Routes whose
 * service call can return null answer 404 in that case, and the rest always answer 200 with the
 * service result. Both apply outcomes are logged with the client id, success flag and message.
 */
using BackendWeb;
using Shared.Dtos;
using Shared.Enums;
using static System.Runtime.InteropServices.JavaScript.JSType;


namespace Backend.Endpoints
{
    public static class ManualCalibrationEndpoints
    {
        public static RouteGroupBuilder MapManualCalibrationEndpoints(this WebApplication app)
        {
            // The service is resolved once, when the routes are mapped, and the lambdas capture
            // that single instance, so every request and client shares it rather than getting a
            // per-request one.
            using var scope = app.Services.CreateScope();
            var s = scope.ServiceProvider;
            ManualCalibrationService manualCalibrationService = s.GetRequiredService<ManualCalibrationService>();

            NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

            var group = app.MapGroup("manualcalibration");

            group.MapGet("/info/{clientId}", async (string clientId) =>
            {
                ManualCalibrationInfoDto manualCalibrationInfo = await manualCalibrationService.GetInfoAsync(clientId);
                return Results.Ok(manualCalibrationInfo);
            }
            );


            group.MapGet("/cancel/{clientId}", async (string clientId) =>
            {
                await manualCalibrationService.Cancel(clientId);
                // Whatever Cancel produces is not inspected; once the awaited call completes, the
                // route reports true.
                return Results.Ok(true);
            }
            );


            // samplesPerChannel is bound from the path as an int, so a segment that does not parse
            // is rejected by parameter binding before the handler runs.
            group.MapGet("/offsets/start/{clientId}/{samplesPerChannel}", (string clientId, int samplesPerChannel) =>
            {
                bool result = manualCalibrationService.StartOffsets(clientId, samplesPerChannel);
                return Results.Ok(result);
            }
            );


            group.MapGet("/offsets/status/{clientId}", (string clientId) =>
            {
                var result = manualCalibrationService.GetOffsetsStatus(clientId);
                // A null status is turned into 404, so a client with nothing in progress gets
                // NotFound instead of an empty 200.
                return result is null ? Results.NotFound() : Results.Ok(result);
            }
            );


            group.MapGet("/offsets/stop/{clientId}", (string clientId) =>
            {
                // Stopping reports true unconditionally; the offsets status route is the place to
                // see what state remains.
                manualCalibrationService.StopOffsets(clientId);
                return Results.Ok(true);
            }
            );


            group.MapGet("/offsets/apply/{clientId}", async (string clientId) =>
            {
                ManualCalibrationResultDto result = await manualCalibrationService.ApplyOffsetsAsync(clientId);
                // The apply result is logged before returning, so each applied or refused offset
                // set leaves a trace per client.
                logger.Info($"{clientId}: Manual calibration apply offsets: {result.Success} {result.Message}");
                return Results.Ok(result);
            }
            );


            // mode is parsed from the path as ManualCalibrationCaaMode and sector as a double, and
            // the service receives all three values unchanged.
            group.MapGet("/caa/start/{clientId}/{mode}/{points}/{sector}", async (string clientId, ManualCalibrationCaaMode mode, int points, double sector) =>
            {
                var result = await manualCalibrationService.StartCaaAsync(clientId, mode, points, sector);
                return result is null ? Results.NotFound() : Results.Ok(result);
            }
            );


            group.MapGet("/caa/status/{clientId}", async (string clientId) =>
            {
                var result = await manualCalibrationService.GetCaaStatusAsync(clientId);
                return result is null ? Results.NotFound() : Results.Ok(result);
            }
            );


            group.MapGet("/caa/continue/{clientId}", async (string clientId) =>
            {
                var result = await manualCalibrationService.ContinueCaaAsync(clientId);
                return result is null ? Results.NotFound() : Results.Ok(result);
            }
            );


            group.MapGet("/caa/stop/{clientId}/{abort}", async (string clientId, bool abort) =>
            {
                // abort is passed straight through, so one route serves both a normal stop and an
                // abort.
                var result = await manualCalibrationService.StopCaaAsync(clientId, abort);
                return result is null ? Results.NotFound() : Results.Ok(result);
            }
            );


            group.MapGet("/caa/apply/{clientId}", async (string clientId) =>
            {
                ManualCalibrationResultDto result = await manualCalibrationService.ApplyCaaAsync(clientId);
                logger.Info($"{clientId}: Manual calibration apply CAA: {result.Success} {result.Message}");
                return Results.Ok(result);
            }
            );

            // Returning the group lets the caller add further configuration to all manual
            // calibration routes at once.
            return group;
        }
    }
}
