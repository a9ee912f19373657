/*
 * Maps the general route group: a version route that needs no device, and two reset routes that
 * look up the client's device object and call its software or hardware reset. Parameter validation
 * from MinimalApis.Extensions applies to the whole group.
 */
using BackendWeb;

using BusinessLogicLayer.Encoders;
using static BusinessLogicLayer.Version;

using MinimalApis.Extensions.Results;

using Shared.Dtos;

namespace Backend.Endpoints;

public static class GeneralEndpoints
{
    public static RouteGroupBuilder MapGeneralEndpoints(this WebApplication app)
    {
        using var scope = app.Services.CreateScope();
        var services = scope.ServiceProvider;
        var http = services.GetRequiredService<IHttpSingletonService>();
        var encoderConnectionManager = services.GetRequiredService<IEncoderConnectionManager>();
        var reporter = services.GetRequiredService<ServiceLifetimeReporter>();
        reporter.ReportServiceLifetimeDetails($"GeneralEndpoints ID:          ");

        var logger = NLog.LogManager.GetCurrentClassLogger();
        logger.Debug($"MapGeneralEndpoints {http.Id}");

        var apiGroup = app.MapGroup($"general")
            .WithParameterValidation();

        apiGroup.MapGet("/version", async () =>
        {
            // The version string comes from BusinessLogicLayerVersion and is returned as a plain
            // string in a 200 response.
            var dtoVersion = BusinessLogicLayerVersion.ToString();
            logger.Debug($"Get SW Version: {dtoVersion}");

            return Results.Ok(dtoVersion);
        });

        apiGroup.MapGet("/resetsoftware/{clientId}",
            async (string clientId) =>
            {
                // There is no try/catch here, so exceptions from GetNCP or the reset leave the
                // handler for the ASP.NET Core pipeline; a false result still answers 200, and
                // only the log level differs.
                var reset = encoderConnectionManager.GetNCP(clientId).SoftwareReset();
                if (reset)
                {
                    logger.Debug($"Software Reset successful for client {clientId}");
                }
                else
                {
                    logger.Warn($"Software Reset failed for client {clientId}");
                }

                return Results.Ok(reset);
            });

        apiGroup.MapGet("/resethardware/{clientId}",
            async (string clientId) =>
            {
                // Same flow as the software reset, calling HardwareReset instead.
                var reset = encoderConnectionManager.GetNCP(clientId).HardwareReset();
                if (reset)
                {
                    logger.Debug($"Hardware Reset successful for client {clientId}");
                }
                else
                {
                    logger.Warn($"Hardware Reset failed for client {clientId}");
                }

                return Results.Ok(reset);
            });

        return apiGroup;
    }
}
