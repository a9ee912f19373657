/*
 * Maps the evaluationoptions route group. Each handler looks up the device object for a client id
 * through the connection manager and forwards one read or write to it. Single settings have their
 * own GET routes, writes included. The POST apply route sends working frequency, resolution and
 * protocol in that order and reports which settings were applied or ignored. Checks on protocol,
 * frequency and bit ranges run before any device call, so a rejected request never reaches the
 * device. Device exceptions are logged in full and answered with a generic problem response,
 * except in apply, which still answers 200 with a result object.
 */
using BackendWeb;

using BusinessLogicLayer.Encoders;

using MinimalApis.Extensions.Results;

using Shared.Dtos;
using Shared.Enums;

namespace Backend.Endpoints;

public static class EvaluationOptionsEndpoints
{
    // Setting names reported back for applied and ignored options
    private const string ShaftCounterSetting = "Shaft Counter";
    /// <summary>
    /// The applied and ignored lists of the apply result both use these exact strings, so a setting
    /// shows up under the same name in either list.
    /// </summary>
    private const string WorkingFrequencySetting = "Working Frequency";

    /// <summary>
    /// Upper bound for setresolution; a request outside 1..32 gets 400 before the device is
    /// touched.
    /// </summary>
    private const int MaxResolutionBits = 32;
    /// <summary>
    /// Only these two values pass setworkingfrequency, and apply picks between them from a boolean
    /// in the DTO; the number itself is what is passed to SetWorkingFrequency.
    /// </summary>
    private const uint WorkingFrequency30Khz = 30U;
    private const uint WorkingFrequency35Khz = 35U;

    // Resolution option constants
    private const int MinResolutionBits = 14;
    /// <summary>
    /// Added to log2 of the fine ECR, plus one, to give the capped resolution in
    /// getresolutionoptions.
    /// </summary>
    private const int InterpolatorBits = 12;
    /// <summary>
    /// The plain option list runs up to the capped resolution plus these two bits.
    /// </summary>
    private const int OversamplingBits = 2;
    /// <summary>
    /// Number of extra options appended above that list when UseIncreasedResolution returns true.
    /// </summary>
    private const int IncreasedResolutionBits = 2;

    // Catalog numbers holding this part at fw 6/1 leave the two increased-resolution bits out
    private const string NoIncreasedResolutionCatalogPart = "-35-";
    private const int NoIncreasedResolutionFwVersion = 6;
    private const int NoIncreasedResolutionFwRevision = 1;

    /// <summary>
    /// setshaftcounter accepts sizes 0..31 inclusive; 0 is passed to the device like any other
    /// size.
    /// </summary>
    private const int MaxShaftCounterBits = 31;

    public static RouteGroupBuilder MapEvaluationOptionsEndpoints(this WebApplication app)
    {
        // The scope ends when mapping returns, but the services resolved from it are captured by
        // every handler below and used on every later request.
        using var scope = app.Services.CreateScope();
        var services = scope.ServiceProvider;
        var http = services.GetRequiredService<IHttpSingletonService>();
        var encoderConnectionManager = services.GetRequiredService<IEncoderConnectionManager>();
        var reporter = services.GetRequiredService<ServiceLifetimeReporter>();
        reporter.ReportServiceLifetimeDetails($"EvaluationOptionsEndpoints ID:  ");

        var logger = NLog.LogManager.GetCurrentClassLogger();
        logger.Debug($"MapEvaluationOptionsEndpoints {http.Id}");

        // Every route below is prefixed with this segment, e.g.
        // evaluationoptions/getbuiltintest/{clientId}.
        var apiGroup = app.MapGroup($"evaluationoptions");

        apiGroup.MapGet("/getbuiltintest/{clientId}",
            (string clientId) =>
            {
                try
                {
                    // GetNCP runs per request, so the device is looked up by clientId each time;
                    // an exception from the lookup or the device lands in the catch and becomes a
                    // 500 problem with a generic message, while the log keeps the details.
                    var builtInTestEnabled = encoderConnectionManager.GetNCP(clientId).GetBuiltInTest();
                    logger.Debug($"{clientId}: BIT={builtInTestEnabled}");
                    return Results.Ok(builtInTestEnabled);
                }
                catch (Exception ex)
                {
                    logger.Error(ex, $"{clientId}: Get BIT failed.");
                    return Results.Problem($"Get BIT failed for client {clientId}.");
                }
            });

        // The write is exposed as a GET with the flag in the path, and the response is the device
        // call's own result.
        apiGroup.MapGet("/setbuiltintest/{clientId}/{builtInTestEnabled}",
            (string clientId, bool builtInTestEnabled) =>
            {
                try
                {
                    var result = encoderConnectionManager.GetNCP(clientId).SetBuiltInTest(builtInTestEnabled);
                    logger.Debug($"{clientId}: Set BIT={builtInTestEnabled} result={result}");
                    return Results.Ok(result);
                }
                catch (Exception ex)
                {
                    logger.Error(ex, $"{clientId}: Set BIT failed.");
                    return Results.Problem($"Set BIT failed for client {clientId}.");
                }
            });

        // resetLastTime is not in the template, so it binds from the query string; when it is
        // absent, true is passed to GetErrorFlags.
        apiGroup.MapGet("/geterrorflags/{clientId}",
            (string clientId, bool? resetLastTime) =>
            {
                try
                {
                    var errorFlags = encoderConnectionManager.GetNCP(clientId)
                        .GetErrorFlags(resetLastTime ?? true);
                    // A null result answers 204 rather than 200 with an empty body.
                    if (errorFlags == null)
                    {
                        return Results.NoContent();
                    }

                    // Logging only when OccurredLastTime is nonzero keeps repeated polling out of
                    // the debug log.
                    if (errorFlags.OccurredLastTime != 0U)
                    {
                        logger.Debug($"{clientId}: Error flags current=0x{errorFlags.Current:X} " +
                            $"last=0x{errorFlags.OccurredLastTime:X} begin=0x{errorFlags.OccurredFromBegin:X}");
                    }

                    return Results.Ok(errorFlags);
                }
                catch (Exception ex)
                {
                    logger.Error(ex, $"{clientId}: Get error flags failed.");
                    return Results.Problem($"Get error flags failed for client {clientId}.");
                }
            });

        apiGroup.MapGet("/geterrorstatistics/{clientId}",
            (string clientId) =>
            {
                try
                {
                    // Only Quadro_NCP devices have error statistics; any other device type answers
                    // 204, the same as a Quadro_NCP that returns null.
                    if (encoderConnectionManager.GetNCP(clientId) is not Quadro_NCP quadroNCP)
                    {
                        return Results.NoContent();
                    }

                    var errorStatistics = quadroNCP.GetErrorStatistics();
                    return errorStatistics == null ? Results.NoContent() : Results.Ok(errorStatistics);
                }
                catch (Exception ex)
                {
                    logger.Error(ex, $"{clientId}: Get error statistics failed.");
                    return Results.Problem($"Get error statistics failed for client {clientId}.");
                }
            });

        apiGroup.MapGet("/reseterrorstatistics/{clientId}",
            (string clientId) =>
            {
                try
                {
                    if (encoderConnectionManager.GetNCP(clientId) is not Quadro_NCP quadroNCP)
                    {
                        // A device without statistics answers 200 with false rather than an error,
                        // and true is returned only after ResetErrorStatistics has returned.
                        return Results.Ok(false);
                    }

                    quadroNCP.ResetErrorStatistics();
                    logger.Debug($"{clientId}: Error statistics reset");
                    return Results.Ok(true);
                }
                catch (Exception ex)
                {
                    logger.Error(ex, $"{clientId}: Reset error statistics failed.");
                    return Results.Problem($"Reset error statistics failed for client {clientId}.");
                }
            });

        apiGroup.MapGet("/getworkingfrequency/{clientId}",
            (string clientId) =>
            {
                try
                {
                    var workingFrequencyHz = encoderConnectionManager.GetNCP(clientId).GetWorkingFrequency();
                    logger.Debug($"{clientId}: Working frequency={workingFrequencyHz} Hz");
                    return Results.Ok(workingFrequencyHz);
                }
                catch (Exception ex)
                {
                    logger.Error(ex, $"{clientId}: Get working frequency failed.");
                    return Results.Problem($"Get working frequency failed for client {clientId}.");
                }
            });

        apiGroup.MapGet("/setworkingfrequency/{clientId}/{frequencyHz:int}",
            (string clientId, int frequencyHz) =>
            {
                // The route constraint rejects non-numbers before this point; of the integers,
                // only 30 and 35 pass, and everything else, negatives included, gets 400.
                if (frequencyHz != WorkingFrequency30Khz && frequencyHz != WorkingFrequency35Khz)
                {
                    return Results.BadRequest($"Working frequency {frequencyHz} Hz cannot be set.");
                }

                try
                {
                    var result = encoderConnectionManager.GetNCP(clientId).SetWorkingFrequency(frequencyHz);
                    logger.Debug($"{clientId}: Set working frequency={frequencyHz} Hz result={result}");
                    return Results.Ok(result);
                }
                catch (Exception ex)
                {
                    logger.Error(ex, $"{clientId}: Set working frequency failed.");
                    return Results.Problem($"Set working frequency failed for client {clientId}.");
                }
            });

        apiGroup.MapGet("/getprotocol/{clientId}",
            (string clientId) =>
            {
                try
                {
                    var protocolType = encoderConnectionManager.GetNCP(clientId).GetProtocol();
                    logger.Debug($"{clientId}: Protocol={protocolType}");
                    // The enum is cast so the response carries the numeric protocol value, the
                    // same kind of number the set routes take.
                    return Results.Ok((int)protocolType);
                }
                catch (Exception ex)
                {
                    logger.Error(ex, $"{clientId}: Get protocol failed.");
                    return Results.Problem($"Get protocol failed for client {clientId}.");
                }
            });

        apiGroup.MapGet("/getresolutionoptions/{clientId}",
            (string clientId) =>
            {
                try
                {
                    // Kept in a variable because UseIncreasedResolution queries the same device
                    // again below.
                    var ncp = encoderConnectionManager.GetNCP(clientId);
                    var fineEcr = ncp.GetFineEcr();
                    // Below 1 there is no usable logarithm, so the answer is 200 with an empty
                    // array rather than an error.
                    if (fineEcr < 1)
                    {
                        logger.Warn($"{clientId}: No fine ECR to derive the resolution options from.");
                        return Results.Ok(Array.Empty<int>());
                    }

                    // The cast truncates: fine ECR 2048 gives 11 + 12 + 1 = 24, so the first
                    // increased value is 26; fine ECR 3000 gives about 24.55, which truncates to
                    // 24 as well.
                    var cappedResolutionBits = (int)(Math.Log(fineEcr, 2.0) + InterpolatorBits + 1);
                    var firstIncreasedResolutionBits = cappedResolutionBits + OversamplingBits;

                    var resolutionOptions = new List<int>();
                    // With fine ECR at least 1 the first increased value is at least 15, so the
                    // list always holds 14 and 15; for 2048 it is 14..26, and then 27 and 28 if
                    // allowed.
                    for (var bits = MinResolutionBits; bits <= firstIncreasedResolutionBits; bits++)
                    {
                        resolutionOptions.Add(bits);
                    }

                    if (UseIncreasedResolution(ncp))
                    {
                        for (var bits = 1; bits <= IncreasedResolutionBits; bits++)
                        {
                            resolutionOptions.Add(firstIncreasedResolutionBits + bits);
                        }
                    }

                    logger.Debug($"{clientId}: Resolution options [{string.Join(", ", resolutionOptions)}] " +
                        $"from fine ECR {fineEcr}");
                    return Results.Ok(resolutionOptions.ToArray());
                }
                catch (Exception ex)
                {
                    logger.Error(ex, $"{clientId}: Get resolution options failed.");
                    return Results.Problem($"Get resolution options failed for client {clientId}.");
                }
            });

        apiGroup.MapGet("/setresolution/{clientId}/{protocolType:int}/{resolutionBits:int}",
            (string clientId, int protocolType, int resolutionBits) =>
            {
                // Only ssi and biss resolutions can be written; any other protocol number gets
                // 400.
                if (protocolType != (int)ProtocolType.SSi && protocolType != (int)ProtocolType.BiSS)
                {
                    return Results.BadRequest($"Resolution cannot be written for protocol {protocolType}.");
                }

                if (resolutionBits < 1 || resolutionBits > MaxResolutionBits)
                {
                    return Results.BadRequest($"Resolution {resolutionBits} is out of range.");
                }

                try
                {
                    var ncp = encoderConnectionManager.GetNCP(clientId);
                    // The return value of SetResolution is not used; the response is read back
                    // from the device, so it shows what the device reports after the write, not an
                    // echo of the request.
                    ncp.SetResolution(protocolType, resolutionBits);
                    // The read-back uses the getter that matches the protocol chosen in the path.
                    var reading = protocolType == (int)ProtocolType.BiSS ? ncp.GetBissResolution() : ncp.GetSsiResolution();
                    logger.Debug($"{clientId}: Set resolution={resolutionBits} protocol={protocolType} reading={reading}");
                    return Results.Ok(reading);
                }
                catch (Exception ex)
                {
                    logger.Error(ex, $"{clientId}: Set resolution failed.");
                    return Results.Problem($"Set resolution failed for client {clientId}.");
                }
            });

        apiGroup.MapGet("/setshaftcounter/{clientId}/{enabled:bool}/{sizeBits:int}",
            (string clientId, bool enabled, int sizeBits) =>
            {
                if (sizeBits < 0 || sizeBits > MaxShaftCounterBits)
                {
                    return Results.BadRequest($"Shaft Counter size {sizeBits} is out of range.");
                }

                try
                {
                    // The route speaks of a Shaft Counter, while the device call is SetMultiTurn
                    // with the flag and the size.
                    var result = encoderConnectionManager.GetNCP(clientId).SetMultiTurn(enabled, sizeBits);
                    logger.Debug($"{clientId}: Set Shaft Counter enabled={enabled} size={sizeBits} result={result}");
                    return Results.Ok(result);
                }
                catch (Exception ex)
                {
                    logger.Error(ex, $"{clientId}: Set Shaft Counter failed.");
                    return Results.Problem($"Set Shaft Counter failed for client {clientId}.");
                }
            });

        apiGroup.MapGet("/setprotocol/{clientId}/{protocolType:int}",
            (string clientId, int protocolType) =>
            {
                if (protocolType != (int)ProtocolType.SSi && protocolType != (int)ProtocolType.BiSS)
                {
                    return Results.BadRequest($"Protocol {protocolType} cannot be set.");
                }

                try
                {
                    var result = encoderConnectionManager.GetNCP(clientId).SetProtocol(protocolType);
                    logger.Debug($"{clientId}: Set protocol={protocolType} result={result}");
                    return Results.Ok(result);
                }
                catch (Exception ex)
                {
                    logger.Error(ex, $"{clientId}: Set protocol failed.");
                    return Results.Problem($"Set protocol failed for client {clientId}.");
                }
            });

        // Unlike the single routes, apply takes its settings as a JSON body and answers with an
        // EvaluationOptionsApplyResultDto.
        apiGroup.MapPost("/apply/{clientId}",
            async (string clientId, EvaluationOptionsDto evaluationOptionsDto) =>
            {
                logger.Debug($"{clientId}: Apply Evaluation Options {evaluationOptionsDto}");
                // Checked first, so an invalid protocol sends nothing to the device and gets 400
                // instead of a result object.
                if (evaluationOptionsDto.ProtocolType != (int)ProtocolType.SSi &&
                    evaluationOptionsDto.ProtocolType != (int)ProtocolType.BiSS)
                {
                    return Results.BadRequest($"Protocol {evaluationOptionsDto.ProtocolType} cannot be set.");
                }

                if (evaluationOptionsDto.ResolutionBits < 1 || evaluationOptionsDto.ResolutionBits > MaxResolutionBits)
                {
                    return Results.BadRequest($"Resolution {evaluationOptionsDto.ResolutionBits} is out of range.");
                }

                var applied = new List<string>();
                var ignored = new List<string>();

                // The shaft counter is never sent to the device here: when enabled it is only
                // listed as ignored, and when disabled it appears in neither list.
                if (evaluationOptionsDto.ShaftCounterEnabled)
                {
                    ignored.Add(ShaftCounterSetting);
                }

                try
                {
                    var ncp = encoderConnectionManager.GetNCP(clientId);

                    // The inner try confines a working frequency exception to that setting, which
                    // is marked ignored, so resolution and protocol are still sent.
                    try
                    {
                        var workingFrequencyHz = evaluationOptionsDto.WorkingFrequency35Khz
                            ? (int)WorkingFrequency35Khz
                            : (int)WorkingFrequency30Khz;
                        // A false return puts the setting in neither list; it only logs a warning.
                        if (ncp.SetWorkingFrequency(workingFrequencyHz))
                        {
                            applied.Add(WorkingFrequencySetting);
                        }
                        else
                        {
                            logger.Warn($"{clientId}: Evaluation Options could not set the " +
                                $"working frequency to {workingFrequencyHz} Hz.");
                        }
                    }
                    catch (Exception ex)
                    {
                        ignored.Add(WorkingFrequencySetting);
                        logger.Warn(ex, $"{clientId}: No working frequency command on this device.");
                    }

                    // Resolution counts as applied once the call returns without throwing, because
                    // its return value is not checked.
                    ncp.SetResolution(evaluationOptionsDto.ProtocolType, evaluationOptionsDto.ResolutionBits);
                    applied.Add("Resolution");

                    // The protocol is sent after the resolution, using the same protocol number
                    // the resolution was written for.
                    if (ncp.SetProtocol(evaluationOptionsDto.ProtocolType))
                    {
                        applied.Add("Protocol");
                    }
                    else
                    {
                        logger.Warn($"{clientId}: Evaluation Options could not set protocol " +
                            $"{evaluationOptionsDto.ProtocolType}.");
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions from GetNCP, SetResolution or SetProtocol still answer 200, with
                    // success false and the lists holding what was done before the failure, e.g.
                    // only Working Frequency if SetResolution throws.
                    logger.Error(ex, $"{clientId}: Apply Evaluation Options failed.");
                    return Results.Ok(new EvaluationOptionsApplyResultDto(false, applied.ToArray(), ignored.ToArray()));
                }

                // Also written to the console, apart from the NLog output.
                Console.WriteLine($"{clientId}: Applied Evaluation Options [{string.Join(", ", applied)}]");
                // Success means at least one setting was applied: if frequency and protocol both
                // return false but resolution goes through, the result is success with just
                // Resolution.
                return Results.Ok(new EvaluationOptionsApplyResultDto(applied.Count > 0, applied.ToArray(),
                    ignored.ToArray()));
            });

        return apiGroup;
    }

    /// <summary>
    /// Decides whether the two increased-resolution options are offered. It returns false only when
    /// the catalog number contains the part and the firmware reads exactly 6.1; a null catalog
    /// number is treated as empty, so it returns true.
    /// </summary>
    private static bool UseIncreasedResolution(INCP ncp)
    {
        var catalogNumber = ncp.GetCatlogNumber() ?? string.Empty;
        if (!catalogNumber.Contains(NoIncreasedResolutionCatalogPart))
        {
            return true;
        }

        // If the firmware version cannot be read, the options are offered.
        if (!ncp.GetFirmwareVersion(out var fwVersion, out var fwRevision))
        {
            return true;
        }

        return fwVersion != NoIncreasedResolutionFwVersion || fwRevision != NoIncreasedResolutionFwRevision;
    }
}
