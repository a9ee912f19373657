/*
 * Maps the "potentiometer" route group: the digital potentiometers of the client's encoder, one per
 * channel. Info, step and save pass straight to the driver. Go to limit steps the channel down until
 * level 0. Auto setting walks the channel from level 0 up to its maximum, reads the signal radius at
 * each level, and leaves the channel at the level whose radius is nearest the middle of the
 * channel's radius limits; like a step, it is not saved until save is called.
 */
using BackendWeb;
using BusinessLogicLayer.Encoders;
using Shared.Dtos;
using Shared.Enums;

namespace Backend.Endpoints;

public static class PotentiometerEndpoints
{
    /// <summary>Sin/cos readings averaged for one radius.</summary>
    private const int RadiusSamples = 8;

    public static RouteGroupBuilder MapPotentiometerEndpoints(this WebApplication app)
    {
        using var scope = app.Services.CreateScope();
        var services = scope.ServiceProvider;
        var httpSingletonService = services.GetRequiredService<IHttpSingletonService>();
        var encoderConnectionManager = services.GetRequiredService<IEncoderConnectionManager>();
        var reporter = services.GetRequiredService<ServiceLifetimeReporter>();
        reporter.ReportServiceLifetimeDetails("PotentiometerEndpoints ID:  ");

        var logger = NLog.LogManager.GetCurrentClassLogger();
        logger.Debug("MapPotentiometerEndpoints " + httpSingletonService.Id);

        var group = app.MapGroup("potentiometer");

        group.MapGet("/info/{clientId}", (string clientId) =>
        {
            PotentiometerInfoDto info = encoderConnectionManager.GetNCP(clientId).GetPotentiometerInfo();
            logger.Debug($"{clientId}: Potentiometer info {info}");
            return Results.Ok(info);
        });

        group.MapGet("/step/{clientId}/{channelType}/{up:bool}", (string clientId, ChannelType channelType, bool up) =>
        {
            bool moved = encoderConnectionManager.GetNCP(clientId).StepPotentiometer(channelType, up);
            logger.Debug($"{clientId}: Potentiometer {channelType} step {(up ? "up" : "down")} result={moved}");
            return Results.Ok(moved);
        });

        group.MapGet("/save/{clientId}/{channelType}/{level:int}", (string clientId, ChannelType channelType, int level) =>
        {
            bool saved = encoderConnectionManager.GetNCP(clientId).SavePotentiometer(channelType, level);
            logger.Info($"{clientId}: Potentiometer {channelType} save level={level} result={saved}");
            return Results.Ok(saved);
        });

        group.MapGet("/gotolimit/{clientId}/{channelType}", (string clientId, ChannelType channelType) =>
        {
            var ncp = encoderConnectionManager.GetNCP(clientId);
            bool reached = GoToLimit(ncp, channelType, ncp.GetPotentiometerInfo());
            logger.Debug($"{clientId}: Potentiometer {channelType} go to limit result={reached}");
            return Results.Ok(reached);
        });

        group.MapGet("/autosetting/{clientId}/{channelType}/{currentLevel:int}", (string clientId, ChannelType channelType, int currentLevel) =>
        {
            var result = AutoSetting(encoderConnectionManager.GetNCP(clientId), channelType, currentLevel);
            logger.Info($"{clientId}: Potentiometer {channelType} auto setting {result}");
            return Results.Ok(result);
        });

        return group;
    }

    /// <summary>
    /// Enough down-steps to reach level 0 from the maximum. True when every step was answered.
    /// </summary>
    private static bool GoToLimit(INCP ncp, ChannelType channelType, PotentiometerInfoDto info)
    {
        int step = Math.Max(1, info.Step);
        bool reached = true;
        for (int level = info.Maximum; level > 0; level -= step)
        {
            reached &= ncp.StepPotentiometer(channelType, false);
        }
        return reached;
    }

    private static PotentiometerAutoSettingDto AutoSetting(INCP ncp, ChannelType channelType, int currentLevel)
    {
        PotentiometerInfoDto info = ncp.GetPotentiometerInfo();
        double lowLimit = ncp.GetSignalAmplitudeMinLimit(channelType);
        double highLimit = ncp.GetSignalAmplitudeMaxLimit(channelType);
        if (!info.Supported || highLimit <= lowLimit)
        {
            string reason = info.Supported ? "the channel has no radius limits." : "the encoder has no digital potentiometer.";
            return new PotentiometerAutoSettingDto(false, reason, currentLevel, 0, 0, lowLimit, highLimit);
        }

        double target = (lowLimit + highLimit) / 2;
        int step = Math.Max(1, info.Step);
        if (!GoToLimit(ncp, channelType, info))
        {
            return new PotentiometerAutoSettingDto(false, "the potentiometer did not answer on the way to its limit.", 0, ReadRadius(ncp), target, lowLimit, highLimit);
        }

        // Walk up from level 0, one step at a time, and keep the level nearest the target.
        int bestLevel = 0;
        double bestRadius = ReadRadius(ncp);
        int level = 0;
        while (level + step <= info.Maximum && ncp.StepPotentiometer(channelType, true))
        {
            level += step;
            double radius = ReadRadius(ncp);
            if (Math.Abs(radius - target) < Math.Abs(bestRadius - target))
            {
                bestLevel = level;
                bestRadius = radius;
            }
        }

        // Walk back down to the best level.
        for (; level > bestLevel; level -= step)
        {
            ncp.StepPotentiometer(channelType, false);
        }

        bool inside = bestRadius >= lowLimit && bestRadius <= highLimit;
        string message = inside ? "The radius is inside the limits." : "No level brings the radius inside the limits.";
        return new PotentiometerAutoSettingDto(inside, message, bestLevel, bestRadius, target, lowLimit, highLimit);
    }

    /// <summary>
    /// The signal radius in mV, as the position group's signal amplitude computes it, averaged.
    /// </summary>
    private static double ReadRadius(INCP ncp)
    {
        double sum = 0;
        for (int i = 0; i < RadiusSamples; i++)
        {
            ncp.GetSinCos(out int sin, out int cos);
            sum += Math.Sqrt((double)sin * sin + (double)cos * cos);
        }
        return sum / RadiusSamples * ncp.GetK() * 1000;
    }
}
