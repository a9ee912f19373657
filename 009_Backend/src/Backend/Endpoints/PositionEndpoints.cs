/*
 * Exposes HTTP GET routes under "position" that relay requests to the encoder selected by clientId
 * and shape the replies. Each request finds its encoder through encoderConnectionManager.GetNCP;
 * the position-list route uses httpSingletonService.NCP instead. Both services are resolved once,
 * when the routes are mapped, and are captured by every handler, so all requests share those
 * instances. Raw sin/cos counts get a per-channel offset where asked and are converted with one
 * scale factor. Position counts are split into revolutions and the count within one revolution.
 * Setter routes pass values straight to the encoder object and return its boolean result.
 */
using System.Runtime.CompilerServices;
using BackendWeb;
using BusinessLogicLayer.Encoders;
using NLog;
using Shared.Code;
using Shared.Dtos;
using Shared.Enums;
using Shared.Models;

namespace Backend.Endpoints;

public static class PositionEndpoints
{
    /// <summary>
    /// Scale factor given to Utilities.ConvertCountToMilliVolt1 for every sin and cos value in the
    /// single, batch and raw batch routes, so all three convert counts the same way.
    /// </summary>
    private const double SCALEFACTOR_SIN_COS = 7.1806618e-05;

    /// <summary>
    /// Extension method to call once at startup; the returned group lets the caller add more
    /// configuration to these routes.
    /// </summary>
    public static RouteGroupBuilder MapPositionEndpoints(this WebApplication app)
    {
        // Services are taken from a scope only at mapping time; the handlers below use these
        // captured references on every request.
        using var scope = app.Services.CreateScope();
        var services = scope.ServiceProvider;
        var httpSingletonService = services.GetRequiredService<IHttpSingletonService>();
        var encoderConnectionManager = services.GetRequiredService<IEncoderConnectionManager>();

        var reporter = services.GetRequiredService<ServiceLifetimeReporter>();
        reporter.ReportServiceLifetimeDetails("PositionEndpoints ID:     ");

        Logger logger = NLog.LogManager.GetCurrentClassLogger();
        logger.Debug("MapPositionEndpoints " + httpSingletonService.Id);

        var group = app.MapGroup("position");
        group.MapGet("/positionandcounts/{clientId}/{resolution}/{unit}", async (string clientId, int resolution, PositionUnit unit) =>
        {
            double position = 0;
            int counts = 0;

            // The boolean result is discarded, so position and counts hold whatever the call left
            // in them, or 0 if it did not assign them.
            _ = encoderConnectionManager.GetNCP(clientId).GetPositionAndCounts(out position, out counts, resolution, unit);

            int revolutions = 0;

            // Only resolutions 1 to 31 are split, because the mask and shift below need a shift
            // amount inside a 32-bit word; for any other resolution revolutions stays 0 and counts
            // and position are returned as read.
            if (resolution is > 0 and < 32)
            {  
                uint ticks = (uint)counts;
                uint mask = (1u << resolution) - 1u;  //CHANGED to avoid overflow in Shift
                // Example with resolution 12 and counts 20771: mask is 4095, revolutions = 20771
                // >> 12 = 5, and counts becomes 20771 & 4095 = 291.
                revolutions = (int)(ticks >> resolution); // vorzeichenloses Shift
                // When no whole revolution is present, counts already fit in one revolution, so
                // the position from the encoder is kept and not recomputed.
                if (revolutions != 0)
                {
                    counts = (int)(ticks & mask);
                    // Position is rebuilt from the remaining counts, so it describes the angle
                    // within the current revolution, not the total travel.
                    position = Utilities.ConvertCountsToPosition(counts, resolution, unit);
                }
            }

            var item = new PositionAndCountModel
            {
                Id = clientId,
                Position = position,
                Counts = counts,
                RotationCounter = revolutions
            };
            Console.WriteLine(item.ToString());
            return Results.Ok(item);
        });

        group.MapGet("/positionsincos/{clientId}/{channelType}", async (string clientId, ChannelType channelType) =>
        {
            Console.WriteLine("Get Position Sin & Cos");

            _ = encoderConnectionManager.GetNCP(clientId).GetSinCos(out int sin, out int cos);

            PositionSinCosDto positionSinCos;
            // A pair of exact zeros is returned as (0, 0) with no offset and no conversion, so a
            // missing signal does not come back as the offset value.
            if (sin == 0 && cos == 0)
            {
                positionSinCos = new PositionSinCosDto(0, 0);
            }
            else
            {
                // Achtung, es erfolgt hier eine Softwarekorrektur des Wertes sin und cos. !!!!
                switch (channelType)
                {
                    case ChannelType.Fine:
                        sin += encoderConnectionManager.GetNCP(clientId).GetFineSineOffset();
                        cos += encoderConnectionManager.GetNCP(clientId).GetFineCosineOffset();
                        break;
                    case ChannelType.Medium:
                        sin += encoderConnectionManager.GetNCP(clientId).GetMediumSineOffset();
                        cos += encoderConnectionManager.GetNCP(clientId).GetMediumCosineOffset();
                        break;
                    case ChannelType.Coarse:
                        sin += encoderConnectionManager.GetNCP(clientId).GetCoarseSineOffset();
                        cos += encoderConnectionManager.GetNCP(clientId).GetCoarseCosineOffset();
                        break;
                }

                positionSinCos = new PositionSinCosDto(Utilities.ConvertCountToMilliVolt1(sin, SCALEFACTOR_SIN_COS), Utilities.ConvertCountToMilliVolt1(cos, SCALEFACTOR_SIN_COS));
            }

            Console.WriteLine(positionSinCos.ToString());
            return Results.Ok(positionSinCos);
        });

        // High-frequency batch endpoint: reads N samples in one HTTP request and returns the sin/cos array.
        group.MapGet("/positionsincosbatch/{clientId}/{channelType}/{count}", (string clientId, ChannelType channelType, int count) =>
        {
            // The encoder object and its offsets are fetched once before sampling, so every sample
            // in the batch uses the same offsets.
            var ncp = encoderConnectionManager.GetNCP(clientId);

            int sOffset, cOffset;
            switch (channelType)
            {
                case ChannelType.Medium:
                    sOffset = ncp.GetMediumSineOffset();
                    cOffset = ncp.GetMediumCosineOffset();
                    break;
                case ChannelType.Coarse:
                    sOffset = ncp.GetCoarseSineOffset();
                    cOffset = ncp.GetCoarseCosineOffset();
                    break;
                // Unlike the single-sample route, any channel other than Medium or Coarse uses the
                // Fine offsets here.
                default:
                    sOffset = ncp.GetFineSineOffset();
                    cOffset = ncp.GetFineCosineOffset();
                    break;
            }

            // Samples per request are limited to 1 to 500, so a count of 0 or less yields one
            // sample and 1000 yields 500.
            int n = Math.Clamp(count, 1, 500);
            var result = new List<PositionSinCosDto>(n);

            for (int i = 0; i < n; i++)
            {
                int sin, cos;
                ncp.GetSinCos(out sin, out cos);

                // Zero pairs are skipped before the offset is added, matching the single-sample
                // route.
                if (sin == 0 && cos == 0)
                {
                    result.Add(new PositionSinCosDto(0, 0));
                    continue;
                }

                int sinCorrected = sin + sOffset;
                int cosCorrected = cos + cOffset;

                result.Add(new PositionSinCosDto(
                    Utilities.ConvertCountToMilliVolt1(sinCorrected, SCALEFACTOR_SIN_COS),
                    Utilities.ConvertCountToMilliVolt1(cosCorrected, SCALEFACTOR_SIN_COS)));
            }

            Console.WriteLine($"{clientId}: Sin/Cos batch of {result.Count} ({channelType})");
            return Results.Ok(result);
        });

        // Raw sin/cos batch without offset corrections
        group.MapGet("/positionsincosbatchraw/{clientId}/{channelType}/{count}", (string clientId, ChannelType channelType, int count) =>
        {
            var ncp = encoderConnectionManager.GetNCP(clientId);
            // The same 1 to 500 clamp as the corrected batch; channelType is only written to the
            // log line and selects no offset.
            int n = Math.Clamp(count, 1, 500);
            var result = new List<PositionSinCosDto>(n);

            for (int i = 0; i < n; i++)
            {
                ncp.GetSinCos(out int sin, out int cos);
                result.Add(sin == 0 && cos == 0
                    ? new PositionSinCosDto(0, 0)
                    : new PositionSinCosDto(
                        Utilities.ConvertCountToMilliVolt1(sin, SCALEFACTOR_SIN_COS),
                        Utilities.ConvertCountToMilliVolt1(cos, SCALEFACTOR_SIN_COS)));
            }

            Console.WriteLine($"{clientId}: Raw sin/cos batch of {result.Count} ({channelType})");
            return Results.Ok(result);
        });

        group.MapGet("/electricangle/{clientId}", async (string clientId) =>
        {
            // The boolean result is ignored, so the reply always carries the angle left in the out
            // value, even after a failed read.
            _ = encoderConnectionManager.GetNCP(clientId).GetElectricalAngle(out double angle);
            ElectricAngleDto electricAngle = new ElectricAngleDto(angle);
            return Results.Ok(electricAngle);
        });

        // High-frequency batch endpoint: reads N electric angle samples in one HTTP request.
        group.MapGet("/electricanglebatch/{clientId}/{count}", (string clientId, int count) =>
        {
            var ncp = encoderConnectionManager.GetNCP(clientId);
            int n = Math.Clamp(count, 1, 500);
            var result = new List<ElectricAngleDto>(n);

            // Failed reads are dropped instead of added as placeholders, so the list can be
            // shorter than n and may be empty.
            for (int i = 0; i < n; i++)
            {
                if (ncp.GetElectricalAngle(out double angle))
                    result.Add(new ElectricAngleDto(angle));
            }

            return Results.Ok(result);
        });

        group.MapGet("/getsignalamplitudeminlimit/{clientId}/{channelType}", async (string clientId, ChannelType channelType) =>
        {
            // The limit for the requested channel is returned as a bare number, not wrapped in a
            // DTO.
            double minLimit = encoderConnectionManager.GetNCP(clientId).GetSignalAmplitudeMinLimit(channelType);

            return Results.Ok(minLimit);
        });

        group.MapGet("/getsignalamplitudemaxlimit/{clientId}/{channelType}", async (string clientId, ChannelType channelType) =>
        {
            double maxLimit = encoderConnectionManager.GetNCP(clientId).GetSignalAmplitudeMaxLimit(channelType);

            return Results.Ok(maxLimit);
        });

        group.MapGet("/getreverserotation/{clientId}", async (string clientId) =>
        {
            var reverseRotation = encoderConnectionManager.GetNCP(clientId).GetReverseRotation();
            Console.WriteLine(clientId + ": Reverse Rotation=" + reverseRotation);
            return Results.Ok(reverseRotation);
        });

        group.MapGet("/setreverserotation/{clientId}/{newReverseRotation}", async (string clientId, int newReverseRotation) =>
        {
            // A state change reached through GET; the reply is the encoder's own success flag, and
            // the log line is written whether or not the call succeeded.
            var isSet = encoderConnectionManager.GetNCP(clientId).SetReverseRotation(newReverseRotation);
            Console.WriteLine(clientId + ": Set Reverse Rotation=" + newReverseRotation);
            return Results.Ok(isSet);
        });

        //setchannel/editorTestClientA/Coarse
        group.MapGet("/setchannel/{clientId}/{channelType}", async (string clientId, ChannelType channelType) =>
        {
            bool isSet = false;
            // Each case switches the encoder to one measuring channel; a value that names none of
            // the three, such as an undefined enum number, gets 400 Bad Request.
            switch (channelType)
            {
                case ChannelType.Fine:
                    isSet = encoderConnectionManager.GetNCP(clientId).SwitchToFineMode();
                    Console.WriteLine(clientId + ": Set Channel to Channel Fine");
                    break;
                case ChannelType.Medium:
                    isSet = encoderConnectionManager.GetNCP(clientId).SwitchToMidMode();
                    Console.WriteLine(clientId + ": Set Channel to Channel Medium");
                    break;
                case ChannelType.Coarse:
                    isSet = encoderConnectionManager.GetNCP(clientId).SwitchToCoarseMode();
                    Console.WriteLine(clientId + ": Set Channel to Channel Coarse");
                    break;
                default:
                    Console.WriteLine(clientId + ": Invalid channel type specified.");
                    return Results.BadRequest("Invalid channel type specified.");
            }

            return Results.Ok(isSet);
        });

        group.MapGet("/signalamplitude/{clientId}", async (string clientId) =>
        {
            // Amplitude is computed from the raw counts, with no channel offset and no special
            // case for a zero pair.
            _ = encoderConnectionManager.GetNCP(clientId).GetSinCos(out int sin, out int cos);

            // Vector length of the raw pair times the encoder's factor K times 1000; for sin 3 and
            // cos 4 this is 5 × K × 1000.
            var value = Math.Sqrt(Math.Pow(sin, 2) + Math.Pow(cos, 2)) *
                        encoderConnectionManager.GetNCP(clientId).GetK() * 1000;
            ValueDto<double> signalAmplitude = new() { Data = value };

            Console.WriteLine("Amplitude: " + signalAmplitude.Data);
            return Results.Ok(signalAmplitude);
        });


        group.MapGet("/setuzp/{clientId}/{counts}", async (string clientId, int counts) =>
        {
            // The counts are passed unchanged to SetUZP, and its boolean result is returned.
            bool isSet = encoderConnectionManager.GetNCP(clientId).SetUZP(counts);
            Console.WriteLine(clientId + ": Set UZP to " + counts);
            return Results.Ok(isSet);
        });

        group.MapGet("/getuzp/{clientId}", async (string clientId) =>
        {
            // Convert.ToInt32 throws OverflowException if the stored value lies outside the int
            // range, which ends the request with an error.
            int uzp = Convert.ToInt32(encoderConnectionManager.GetNCP(clientId).GetUZP());
            Console.WriteLine(clientId + ": UZP=" + uzp);
            return Results.Ok(uzp);
        });


        group.MapGet("/getmultiturnstatus/{clientId}", async (string clientId) =>
        {
            bool isMultiTurnEncoder = encoderConnectionManager.GetNCP(clientId).IsMultiTurnEncoder();
            Console.WriteLine(clientId + ": MultiTurn=" + isMultiTurnEncoder);
            return Results.Ok(isMultiTurnEncoder);
        });

        group.MapGet("/getmultiturnsize/{clientId}", async (string clientId) =>
        {
            int multiTurnSize = encoderConnectionManager.GetNCP(clientId).GetMultiTurnSize();
            Console.WriteLine(clientId + ": MultiTurnSize=" + multiTurnSize);
            return Results.Ok(multiTurnSize);
        });

        group.MapGet("/getmultiturnmodel/{clientId}", async (string clientId) =>
        {
            // The model is returned whole; the log line shows its Exists, Bit00, Bit01 and Size
            // fields.
            MultiTurnModel multiTurnModel = encoderConnectionManager.GetNCP(clientId).GetMultiTurnModel();
            Console.WriteLine(clientId + ": MultiTurnModel: Exists=" + multiTurnModel.Exists +", Bit00=" + multiTurnModel.Bit00 + ", Bit01=" + multiTurnModel.Bit01 + ", Size=" + multiTurnModel.Size);
            return Results.Ok(multiTurnModel);
        });


        group.MapGet("/positionslist/{clientId}", async (string clientId) =>
        {
            Console.WriteLine("Get List of Positions");

            // The points come from the NCP held by httpSingletonService, not from the encoder
            // found by clientId.
            List<PositionPointModel> positions = httpSingletonService.NCP.GetPositionsPointList();

            List<PositionPointDto> positionDtos = new List<PositionPointDto>();

            // Each point's X and Y are copied into a DTO in list order; an empty list gives an
            // empty JSON array.
            for (int i = 0; i < positions.Count; i++)
            {
                PositionPointDto dto = new PositionPointDto(positions[i].X, positions[i].Y);
                positionDtos.Add(dto);
            }

            return Results.Ok(positionDtos);
        }
    );

        return group;
    }
}
