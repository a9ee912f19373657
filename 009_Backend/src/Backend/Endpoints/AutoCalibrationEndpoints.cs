/*
 * Exposes HTTP calibration controls for one connected encoder per request under the
 * autocalibration route group. Each handler takes a client id, gets that device's object from the
 * shared connection manager, and calls a single calibration action on it. Ten routes each start
 * one calibration step (fine, medium or coarse jitter, offsets or amplitude, plus Caamaa). The
 * other routes report idle time, cancel a step, read or set the measurement range, check
 * amplitude, or list offset and Caamaa parameters. Results go back as 200 JSON, and no handler
 * catches exceptions.
 */
using BackendWeb;
using Shared.Dtos;
using Microsoft.AspNetCore.Http.HttpResults;
using NLog;
using Shared.Enums;
using Shared.Models;


namespace Backend.Endpoints;

    public static class AutoCalibrationEndpoints
    {
        public static RouteGroupBuilder MapAutoCalibrationEndpoints(this WebApplication app)
        {
            // The scope is needed only to resolve services while mapping; the captured connection
            // manager is a singleton and outlives it.
            using var scope = app.Services.CreateScope();
            var serviceProvider = scope.ServiceProvider;

            var httpSingletonService = serviceProvider.GetRequiredService<IHttpSingletonService>();

            // Every handler below shares this one instance, so all clients are looked up through
            // the same manager.
            var encoderConnectionManager = serviceProvider.GetRequiredService<IEncoderConnectionManager>();

            var serviceLifetimeReporter = serviceProvider.GetRequiredService<ServiceLifetimeReporter>();
            serviceLifetimeReporter.ReportServiceLifetimeDetails("AutoCalibrationEndpoints ID:  ");


            var logger = NLog.LogManager.GetCurrentClassLogger();
            logger.Debug("MapAutoCalibrationEndpoints " + httpSingletonService.Id);

            var group = app.MapGroup("autocalibration");

            // The ten step routes differ only in the enum value passed to RunCalibrationStep; its
            // DTO is returned unchanged.
            group.MapGet("/finejitter/{clientId}", async (string clientId) =>
            {
                var autoCalibrationDto = encoderConnectionManager.GetNCP(clientId).RunCalibrationStep(AutoCalibrationStateEnums.FineJitterTest);
                return Results.Ok(autoCalibrationDto);
            });

            group.MapGet("/mediumjitter/{clientId}", async (string clientId) =>
            {
                var autoCalibrationDto = encoderConnectionManager.GetNCP(clientId).RunCalibrationStep(AutoCalibrationStateEnums.MediumJitterTest);
                return Results.Ok(autoCalibrationDto);
            });

            group.MapGet("/coarsejitter/{clientId}", async (string clientId) =>
            {
                var autoCalibrationDto = encoderConnectionManager.GetNCP(clientId).RunCalibrationStep(AutoCalibrationStateEnums.CoarseJitterTest);
                return Results.Ok(autoCalibrationDto);
            });

            group.MapGet("/fineoffsets/{clientId}", async (string clientId) =>
            {
                var autoCalibrationDto = encoderConnectionManager.GetNCP(clientId).RunCalibrationStep(AutoCalibrationStateEnums.FineOffsetsCalibration);
                return Results.Ok(autoCalibrationDto);
            });

            group.MapGet("/mediumoffsets/{clientId}", async (string clientId) =>
            {
                var autoCalibrationDto = encoderConnectionManager.GetNCP(clientId).RunCalibrationStep(AutoCalibrationStateEnums.MediumOffsetsCalibration);
                return Results.Ok(autoCalibrationDto);
            });

            group.MapGet("/coarseoffsets/{clientId}", async (string clientId) =>
            {
                var autoCalibrationDto = encoderConnectionManager.GetNCP(clientId).RunCalibrationStep(AutoCalibrationStateEnums.CoarseOffsetsCalibration);
                return Results.Ok(autoCalibrationDto);
            });

            group.MapGet("/fineamplitudecalibration/{clientId}", async (string clientId) =>
            {
                var autoCalibrationDto = encoderConnectionManager.GetNCP(clientId).RunCalibrationStep(AutoCalibrationStateEnums.FineAmplitudeCalibration);
                return Results.Ok(autoCalibrationDto);
            });

            group.MapGet("/mediumamplitudecalibration/{clientId}", async (string clientId) =>
            {
                var autoCalibrationDto = encoderConnectionManager.GetNCP(clientId).RunCalibrationStep(AutoCalibrationStateEnums.MediumAmplitudeCalibration);
                return Results.Ok(autoCalibrationDto);
            });

            group.MapGet("/coarseamplitudecalibration/{clientId}", async (string clientId) =>
            {
                var autoCalibrationDto = encoderConnectionManager.GetNCP(clientId).RunCalibrationStep(AutoCalibrationStateEnums.CoarseAmplitudeCalibration);
                return Results.Ok(autoCalibrationDto);
            });

            // After this step, its parameters can be read through the caamaaparameterslist route.
            group.MapGet("/caamaa/{clientId}", async (string clientId) =>
            {
                var autoCalibrationDto = encoderConnectionManager.GetNCP(clientId).RunCalibrationStep(AutoCalibrationStateEnums.CaaMaa);
                return Results.Ok(autoCalibrationDto);
            });

        // Reports the calibration idle time in seconds, or null when unknown.
        group.MapGet("/rotation/{clientId}", (string clientId) =>
        {
            // secs is nullable. For example, 12.345 is logged as "12.3" while the DTO carries the
            // full value. Null is logged as "unknown" and sent as null.
            var secs = encoderConnectionManager.GetNCP(clientId).GetCalibrationIdleSeconds();
            logger.Debug($"{clientId}: calibration rotation idle=" + (secs?.ToString("F1") ?? "unknown"));
            return Results.Ok(new CalibrationRotationDto(secs));
        });

        // Cancels the running calibration step.
        group.MapGet("/cancel/{clientId}", (string clientId) =>
            {
                logger.Info($"{clientId}: cancel calibration step");
                // The response is always true, whatever the cancel call found.
                encoderConnectionManager.GetNCP(clientId).CancelCalibrationStep();
                return Results.Ok(true);
            });

        // Returns the calibration measurement range of the encoder.
        group.MapGet("/measurementrange/{clientId}", (string clientId) =>
            {
                // A null range is logged as "unknown" and still returned with status 200.
                var range = encoderConnectionManager.GetNCP(clientId).GetCalibrationMeasurementRange();
                logger.Debug($"{clientId}: calibration measurement range " + (range?.ToString() ?? "unknown"));
                return Results.Ok(range);
            });

        // Sets the calibration measurement range, optionally limited to a section,
        // and returns whether it succeeded.
        group.MapGet("/setmeasurementrange/{clientId}/{limitedSection}", (string clientId, bool limitedSection) =>
            {
                var ok = encoderConnectionManager.GetNCP(clientId).SetCalibrationMeasurementRange(limitedSection);
                logger.Info($"{clientId}: set calibration measurement range limitedSection=" + limitedSection + " result=" + ok);
                return Results.Ok(ok);
            });

        group.MapGet("/amplitudecheck/{clientId}", (string clientId) =>
            {
                // The DTO appears in the log through its ToString.
                var amplitudeCheckDto = encoderConnectionManager.GetNCP(clientId).CheckCalibrationAmplitude();
                logger.Debug($"{clientId}: calibration amplitude check " + amplitudeCheckDto);
                return Results.Ok(amplitudeCheckDto);
            });

            group.MapGet("/offsetparameterslist/{clientId}", async (string clientId) =>
            {
                // Entries with a null Name are dropped and the rest keep their order. For example,
                // three entries with the middle name null yield two DTOs, and an empty list yields
                // an empty JSON array.
                var list = encoderConnectionManager.GetNCP(clientId).GetOffsetsList();

                List<ParameterDto> parameterDtos =new List<ParameterDto>();
                for (int i = 0; i < list.Count; i++)
                {
                    var name = list[i].Name;
                    if (name != null)
                    {
                        var parameterDto = new ParameterDto(name, list[i].Value);
                        parameterDtos.Add(parameterDto);
                    }
                }
                return Results.Ok(parameterDtos);
            });
            group.MapGet("/caamaaparameterslist/{clientId}", async (string clientId) =>
            {
                // The same name filter applies here: only entries with a non-null Name are turned
                // into parameter DTOs.
                var list = encoderConnectionManager.GetNCP(clientId).GetCaaMaaList();
                List<ParameterDto> parameterDtos = new List<ParameterDto>();
                for (int i = 0; i < list.Count; i++)
                {
                    var name = list[i].Name;
                    if (name != null)
                    {
                        var parameterDto = new ParameterDto(name, list[i].Value);
                        parameterDtos.Add(parameterDto);
                    }
                }
                return Results.Ok(parameterDtos);
            });

            // The group is returned so a caller could add filters or metadata; Program ignores it.
            return group;
        }
    }
