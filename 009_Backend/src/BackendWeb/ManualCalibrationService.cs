/*
 * Runs a per-client manual calibration of Quadro encoders as two flows that share one Session:
 * sine/cosine offset calculation, and CAA/MAA alignment-angle calculation. Each flow ends in a
 * burn-and-verify step. GetInfoAsync creates the session after reading the ECRs, channel limits
 * and current offsets. StartOffsets launches a background sampling task whose results
 * CalculateOffsets checks and ApplyOffsetsAsync burns, while Start, Continue and Stop calls sample
 * CAA points one by one for CalculateCaa and ApplyCaaAsync. Every device access holds the
 * session's Gate semaphore, the Sync lock guards the fields the browser polls, and Cancel removes
 * the session and returns the encoder to its position channel.
 */
using BusinessLogicLayer.Encoders;
using Shared.Dtos;
using static BusinessLogicLayer.Encoders.ManualCalibrationAlgorithms;
using static BusinessLogicLayer.Encoders.QuadroNcpCommand;
using Shared.Enums;

namespace BackendWeb;

/// <summary>
/// Manual calibration (offsets, CAA/MAA) for Quadro / QuadroN encoders. The operator rotates a shaft by hand while
/// this service samples.
/// </summary>
public class ManualCalibrationService
{
    /// <summary>
    /// Electrical-angle counts per full electrical turn: degrees become counts * 360 / 32768 and
    /// back with the inverse, so 8192 counts are 90 degrees.
    /// </summary>
    private const double EaResolution = 32768;
    /// <summary>
    /// Stored samples at or beyond these raw bounds are reported by CalculateOffsets as saturating
    /// the A/D.
    /// </summary>
    private const int AdcMin = -8192;
    private const int AdcMax = 8191;
    /// <summary>
    /// Burn-time sanity limit on the absolute offset in counts, checked by ApplyOffsetsAsync
    /// independently of the per-channel mV limit used during calculation.
    /// </summary>
    private const int OffsetBurnLimitCounts = 2400;
    /// <summary>
    /// Scales the per-channel movement threshold in SampleOffsetsAsync; the threshold is worked
    /// through there.
    /// </summary>
    private const double RotationThresholdCoefficient = 0.1;
    /// <summary>
    /// Once more than this many non-moving readings have been skipped, RotateWarning is raised for
    /// the front end.
    /// </summary>
    private const int RotationWarningSkippedPoints = 150;
    /// <summary>
    /// Minimum roundness percentage; a value at or below it fails the offset calculation when more
    /// than one channel is sampled.
    /// </summary>
    private const double RoundnessFactor = 85;
    /// <summary>
    /// Number of electrical-angle readings in each stability window of SamplePoint.
    /// </summary>
    private const int MedianQuantity = 11;
    /// <summary>
    /// Unstable windows allowed per channel before SamplePoint gives up on the point and sets
    /// SlipLimitReached.
    /// </summary>
    private const int MaxSlips = 10;
    /// <summary>
    /// Tolerance in degrees for being at a target shaft position, also used to decide the rotation
    /// direction after the second point.
    /// </summary>
    private const double DeviationDeg = 5;
    /// <summary>
    /// Mechanical movement in degrees allowed during one stability window; SamplePoint converts it
    /// per channel to electrical-angle counts using that channel's ECR.
    /// </summary>
    private const double FineSlipMechDeg = 0.05;
    private const double MediumSlipMechDeg = 0.25;
    private const double CoarseSlipMechDeg = 0.25;
    private const int ResetAttempts = 4;
    /// <summary>
    /// Upper bound on the points per channel that ThinPoints returns to the front end.
    /// </summary>
    private const int MaxPointsToDraw = 400;
    private const string NoShaftMovementText = "No shaft movement was detected during sampling.";
    private const string BurnErrorText =
        "Error detected." + "\n" + "Please reconnect encoder and try again." + "\n" + "If problem persists, contact customer support.";

    private readonly IEncoderConnectionManager encoderConnectionManager;
    private readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
    /// <summary>
    /// Sessions keyed by client id; the dictionary itself is the lock for every access, and an
    /// entry exists only between a successful GetInfoAsync and Cancel.
    /// </summary>
    private readonly Dictionary<string, Session> sessions = new();

    public ManualCalibrationService(IEncoderConnectionManager encoderConnectionManager)
    {
        this.encoderConnectionManager = encoderConnectionManager;
    }

    /// <summary>
    /// Converts raw counts to millivolts with the session's scale K times 1000; for example, with K
    /// = 0.000125, 2400 counts become 300 mV.
    /// </summary>
    private double CountsToMv(Session session, double counts) => counts * session.K * 1000;

    private Session? GetSession(string clientId)
    {
        lock (sessions)
        {
            return sessions.TryGetValue(clientId, out Session? session) ? session : null;
        }
    }

    /// <summary>
    /// Opens the manual calibration: aborts everything, validates the encoder, reads APMode / ECR / radius limits /
    /// offset limits and the current offsets.
    /// </summary>
    public async Task<ManualCalibrationInfoDto> GetInfoAsync(string clientId)
    {
        // Any existing session for this client is removed and its device restored first, so the
        // new session starts without background sampling or a switched channel.
        await Cancel(clientId);

        INCP ncp = this.encoderConnectionManager.GetNCP(clientId);

        if (ncp is not Quadro_NCP quadro)
        {
            return Failure("Manual calibration is available for Quadro encoders only.");
        }

        // The session is registered only after all reads succeed, so every early return leaves the
        // client without a session and later calls return null or a "not open" error.
        Session session = new Session { Ncp = quadro, K = quadro.GetK() };

        // Holding the Gate keeps other device users of this session out while the parameters are
        // read.
        await session.Gate.WaitAsync();

        try
        {
            string catalogNumber = quadro.GetCatlogNumber();

            if (catalogNumber.StartsWith("DL-", StringComparison.OrdinalIgnoreCase))
            {
                return Failure("The encoder has already been calibrated at the factory. Manual calibration is not available for DL encoders.");
            }

            // An unset APMode reads as 0, which falls into the default branches: every channel
            // sampled and the NM-mode restore.
            session.ApMode = quadro.ReadParameter((byte)ParameterId.AutoPosApMode) ?? 0;
            session.ThreeSpeed = quadro.IsMediumChannelAvailable();

            session.FineEcr = quadro.GetFineEcr();
            session.MediumEcr = session.ThreeSpeed ? quadro.GetMediumEcr() : 0;
            session.CoarseEcr = quadro.GetCoarseEcr();

            // Every ECR used must be positive because SampleOffsetsAsync and SamplePoint divide or
            // scale by it; the medium ECR matters only on three-speed encoders.
            if (session.FineEcr <= 0 || session.CoarseEcr <= 0 || (session.ThreeSpeed && session.MediumEcr <= 0))
            {
                return Failure("The encoder ECR parameters could not be read. Please reconnect the encoder and try again.");
            }

            // Channels are added in Fine, Medium, Coarse order, which is also the sampling and
            // calculation order used later.
            session.Channels.Add(ReadChannel(session, ChannelType.Fine));

            if (session.ThreeSpeed)
            {
                session.Channels.Add(ReadChannel(session, ChannelType.Medium));
            }

            session.Channels.Add(ReadChannel(session, ChannelType.Coarse));

            // Channels used for the electrical angle of the current AP-mode.
            foreach (ChannelState channel in session.Channels)
            {
                // APMode 1 samples only the fine channel and APMode 2 only the coarse one; any
                // other mode samples every channel, which also turns on the roundness check in
                // CalculateOffsets.
                channel.Sampled = session.ApMode switch
                {
                    1 => channel.Channel == ChannelType.Fine,
                    2 => channel.Channel == ChannelType.Coarse,
                    _ => true,
                };
            }

            // MidEcr is reported as the current position in degrees and, on three-speed encoders,
            // AutoPosApFmEcr as the current CAA; ApplyCaaAsync burns these same two parameters.
            int positionEcr = quadro.ReadParameter((byte)ParameterId.MidEcr) ?? 0;
            int? currentCaa = session.ThreeSpeed ? quadro.ReadParameter((byte)ParameterId.AutoPosApFmEcr) ?? 0 : null;

            lock (sessions)
            {
                sessions[clientId] = session;
            }

            logger.Info($"{clientId}: Manual calibration opened: {catalogNumber}, APMode={session.ApMode}, ThreeSpeed={session.ThreeSpeed}, " +
                $"ECR F/M/C={session.FineEcr}/{session.MediumEcr}/{session.CoarseEcr}");

            // MinSampleCount is four per coarse electrical cycle with a floor of three, so
            // CoarseEcr 1 gives 4 and CoarseEcr 2 gives 8; a MidEcr value of 16384 is reported as
            // 180 degrees.
            return new ManualCalibrationInfoDto(
                Supported: true,
                Message: null,
                ApMode: session.ApMode,
                ThreeSpeed: session.ThreeSpeed,
                FineEcr: session.FineEcr,
                MediumEcr: session.MediumEcr,
                CoarseEcr: session.CoarseEcr,
                Channels: session.Channels.Select(c => new ManualCalibrationChannelDto(
                    c.Channel,
                    c.Sampled,
                    c.MinRadiusMv,
                    c.MaxRadiusMv,
                    c.OffsetLimitMv,
                    CountsToMv(session, c.SineOffsetBefore),
                    CountsToMv(session, c.CosineOffsetBefore))).ToList(),
                CaaStageAvailable: session.ApMode != 1,
                CaaBeforeDeg: positionEcr * 360.0 / EaResolution,
                MaaBeforeDeg: currentCaa is null ? null : currentCaa.Value * 360.0 / EaResolution,
                RecommendedCaaPoints: Math.Max(3, (int)Math.Ceiling(session.CoarseEcr * 4.0)),
                DefaultSamplesPerChannel: 125);
        }
        catch (Exception ex)
        {
            // No session is stored on this path, so the client must open the calibration again.
            logger.Error(ex, $"{clientId}: Manual calibration info failed.");
            return Failure("The encoder could not be read. Please reconnect the encoder and try again.");
        }
        finally
        {
            // The Gate is released on every path, including the early Failure returns inside the
            // try.
            session.Gate.Release();
        }
    }

    /// <summary>
    /// Builds one channel's limits and current offsets from that channel's own parameter set,
    /// falling back to fixed mV values when a limit parameter is unset or not positive.
    /// </summary>
    private ChannelState ReadChannel(Session session, ChannelType channel)
    {
        Quadro_NCP ncp = session.Ncp;

        // Radius parameters hold squared counts, so the square root is taken before conversion:
        // 1,000,000 becomes 1000 counts, which is 125 mV with K = 0.000125. Zero, negative or
        // unreadable values use the fallback.
        double RadiusMv(ParameterId id, double fallback)
        {
            int squaredCounts = ncp.ReadParameter((byte)id) ?? 0;

            return squaredCounts <= 0 ? fallback : Math.Round(CountsToMv(session, Math.Sqrt(squaredCounts)));
        }

        // Parameters per channel, and the fallback radius and offset limits (mV) used when a parameter is not set.
        (ParameterId maxRadius, ParameterId minRadius, ParameterId offsetLimit, ParameterId sineOffset, ParameterId cosineOffset,
            double fallbackMin, double fallbackMax, (double OffsetLimit, int Ecr) specific) = channel switch
        {
            ChannelType.Medium => (ParameterId.MidMaximumRadius, ParameterId.MidMinimumRadius, ParameterId.CaaOffsetLimit,
                ParameterId.MidSineOffset, ParameterId.MidCosineOffset, 200, 400, (50, session.MediumEcr)),
            ChannelType.Coarse => (ParameterId.MCaaMaximumRadius, ParameterId.MCaaMinimumRadius, ParameterId.MCaaOffsetLimit,
                ParameterId.MCaaSineOffset, ParameterId.MCaaCosineOffset, 200, 500, (35, session.CoarseEcr)),
            _ => (ParameterId.ApMaximumRadius, ParameterId.ApminimumRadius, ParameterId.PositionOffsetLimit,
                ParameterId.PositionSineOffset, ParameterId.PositionCosineOffset, 300, 500, (25, session.FineEcr)),
        };

        // Unlike the radii, the offset limit parameter holds plain counts.
        int offsetLimitCounts = ncp.ReadParameter((byte)offsetLimit) ?? 0;

        // The Before offsets are the values currently on the device; sampling adds them to raw
        // readings, and ApplyOffsetsAsync replaces them after a successful burn.
        return new ChannelState
        {
            Channel = channel,
            Ecr = specific.Ecr,
            MinRadiusMv = RadiusMv(minRadius, fallbackMin),
            MaxRadiusMv = RadiusMv(maxRadius, fallbackMax),
            OffsetLimitMv = offsetLimitCounts > 0 ? Math.Round(CountsToMv(session, offsetLimitCounts)) : specific.OffsetLimit,
            SineOffsetBefore = ncp.ReadParameter((byte)sineOffset) ?? 0,
            CosineOffsetBefore = ncp.ReadParameter((byte)cosineOffset) ?? 0,
        };
    }

    /// <summary>Aborts everything and closes the manual calibration.</summary>
    public Task Cancel(string clientId)
    {
        // The session is removed under the dictionary lock, so concurrent and later calls see no
        // session; a completed task is returned when none exists.
        Session? session;

        lock (sessions)
        {
            if (!sessions.Remove(clientId, out session))
            {
                return Task.CompletedTask;
            }
        }

        // Cancelling the token makes a running SampleOffsetsAsync stop at its next check and
        // release the Gate.
        session.SamplingCts?.Cancel();

        logger.Info($"{clientId}: Manual calibration closed.");

        // The restore waits on the Gate, so it runs only after any sampling, burn or CAA step in
        // progress has released the device; errors are only logged because the session is already
        // gone.
        return Task.Run(async () =>
        {
            await session.Gate.WaitAsync();

            try
            {
                RestorePositionChannel(session);
            }
            catch (Exception ex)
            {
                logger.Warn($"{clientId}: Manual calibration restore channel failed: {ex.Message}");
            }
            finally
            {
                session.Gate.Release();
            }
        });
    }

    /// <summary>Starts offsets sampling.</summary>
    public bool StartOffsets(string clientId, int samplesPerChannel)
    {
        Session? session = GetSession(clientId);

        if (session is null)
        {
            return false;
        }

        lock (session.Sync)
        {
            // A second start is refused while sampling or burning; from Idle, Calculated, Failed or
            // Applied, all buffers and results are reset.
            if (session.OffsetsPhase is ManualCalibrationPhase.Sampling or ManualCalibrationPhase.Applying)
            {
                return false;
            }

            foreach (ChannelState channel in session.Channels)
            {
                channel.Sine.Clear();
                channel.Cosine.Clear();
                channel.SineOffsetAfter = null;
                channel.CosineOffsetAfter = null;
                // Required is clamped to 3..5000 for sampled channels, so 10000 becomes 5000 and 1
                // becomes 3; unsampled channels need 0 and keep empty buffers.
                channel.Required = channel.Sampled ? Math.Clamp(samplesPerChannel, 3, 5000) : 0;
            }

            session.FineOnlyShiftCounts = null;
            session.OffsetsError = null;
            session.RotateWarning = false;
            session.OffsetsPhase = ManualCalibrationPhase.Sampling;
            session.OffsetsMessage = "Continue rotating the shaft until the sampling is finished.";
            session.SamplingCts = new CancellationTokenSource();
        }

        // The token is taken from the source just created for this run under the lock.
        CancellationToken token = session.SamplingCts!.Token;

        // Fire-and-forget sampling; the frontend polls the status.
        _ = Task.Run(() => SampleOffsetsAsync(clientId, session, token));

        logger.Info($"{clientId}: Manual calibration offsets sampling started, {samplesPerChannel} samples per channel.");

        return true;
    }

    /// <summary>Stops offsets sampling.</summary>
    public void StopOffsets(string clientId)
    {
        Session? session = GetSession(clientId);

        if (session is null)
        {
            return;
        }

        lock (session.Sync)
        {
            // Only an active run can be stopped; the phase becomes Idle here at once, and the
            // background task then only restores the channel when it sees the cancellation.
            if (session.OffsetsPhase != ManualCalibrationPhase.Sampling)
            {
                return;
            }

            session.SamplingCts?.Cancel();
            session.OffsetsPhase = ManualCalibrationPhase.Idle;
            session.CurrentChannel = ChannelType.None;
            session.RotateWarning = false;
            session.OffsetsMessage = "Sampling stopped. Press the \"Start\" button and start to rotate the shaft";
        }
    }

    /// <summary>
    /// Runs on a worker thread, holding the Gate for the whole run. It fills each sampled channel's
    /// buffer to Required in turn, then restores the position channel, calculates the offsets and
    /// publishes the outcome under Sync.
    /// </summary>
    private async Task SampleOffsetsAsync(string clientId, Session session, CancellationToken token)
    {
        try
        {
            // Waiting with the token lets a Stop or Cancel that arrives before the Gate is free
            // end the task through the outer catch without touching the device.
            await session.Gate.WaitAsync(token);

            try
            {
                Quadro_NCP ncp = session.Ncp;

                foreach (ChannelState channelState in session.Channels.Where(c => c.Sampled))
                {
                    SwitchChannel(ncp, channelState.Channel);

                    lock (session.Sync)
                    {
                        session.CurrentChannel = channelState.Channel;
                        session.RotateWarning = false;
                        session.OffsetsMessage = $"Sampling the {channelState.Channel} channel...";
                    }

                    double stepDeg = 360.0 / channelState.Ecr;
                    // Movement threshold in radians of signal angle, 0.1 * 2π / (360 / Ecr): for
                    // Ecr 64 the step is 5.625 degrees and the threshold about 0.112 rad, and for
                    // Ecr 1 it is about 0.0017 rad.
                    double slipThresholdRad = RotationThresholdCoefficient * (2 * Math.PI / stepDeg);

                    // Starting both at zero makes Atan2(0, 0), which is 0, the first reference
                    // angle.
                    int lastSine = 0;
                    int lastCosine = 0;
                    int skipped = 0;
                    int readFailures = 0;

                    while (channelState.Sine.Count < channelState.Required)
                    {
                        token.ThrowIfCancellationRequested();

                        // Up to 50 consecutive failed reads are tolerated; the counter resets on
                        // each success, and the 51st failure in a row fails the run.
                        if (!ncp.GetSinCos(out int sine, out int cosine))
                        {
                            if (++readFailures > 50)
                            {
                                throw new InvalidOperationException("The encoder signals could not be read.");
                            }

                            continue;
                        }

                        readFailures = 0;

                        // The angle change is measured against the last stored reading, since
                        // lastSine and lastCosine move only when a point is kept, so a resting
                        // shaft adds no new points.
                        double signalChangeRad = Math.Abs(Math.Atan2(sine, cosine) - Math.Atan2(lastSine, lastCosine));

                        if (signalChangeRad < slipThresholdRad)
                        {
                            // Shaft is not moving - skipping until the shaft rotates again.
                            if (++skipped > RotationWarningSkippedPoints)
                            {
                                lock (session.Sync)
                                {
                                    session.RotateWarning = true;
                                }
                            }

                            continue;
                        }

                        if (session.RotateWarning)
                        {
                            skipped = 0;
                        }

                        // The token is checked again inside the lock so no point is added after
                        // StopOffsets has set Idle under the same lock.
                        lock (session.Sync)
                        {
                            token.ThrowIfCancellationRequested();

                            session.RotateWarning = false;
                            // Each stored value is the raw reading plus the channel's current
                            // device offset; CalculateOffsets and the plotted points both work on
                            // these sums.
                            channelState.Sine.Add(sine + channelState.SineOffsetBefore);
                            channelState.Cosine.Add(cosine + channelState.CosineOffsetBefore);
                        }

                        lastSine = sine;
                        lastCosine = cosine;
                    }
                }

                // The position channel is restored before the calculation so the encoder is back
                // in position mode whatever the result.
                RestorePositionChannel(session);

                string? error = CalculateOffsets(session);

                lock (session.Sync)
                {
                    session.CurrentChannel = ChannelType.None;
                    session.RotateWarning = false;
                    session.OffsetsError = error;
                    // A calculation error gives Failed, which ApplyOffsetsAsync refuses; the
                    // message is the same either way and the error goes to OffsetsError.
                    session.OffsetsPhase = error is null ? ManualCalibrationPhase.Calculated : ManualCalibrationPhase.Failed;
                    session.OffsetsMessage = "Sampling is finished";
                }

                logger.Info($"{clientId}: Manual calibration offsets: " +
                    string.Join(", ", session.Channels.Where(c => c.Sampled).Select(c => $"{c.Channel} {c.SineOffsetAfter}/{c.CosineOffsetAfter}")) +
                    (session.FineOnlyShiftCounts is null ? "" : $", AP shift {session.FineOnlyShiftCounts}") +
                    (error is null ? "" : " - " + error));
            }
            catch (OperationCanceledException)
            {
                // After a Stop or Cancel the phase stays as the caller set it; only the channel is
                // restored.
                TryRestorePositionChannel(clientId, session);
            }
            catch (Exception ex)
            {
                logger.Error(ex, $"{clientId}: Manual calibration offsets sampling failed.");
                TryRestorePositionChannel(clientId, session);

                lock (session.Sync)
                {
                    session.CurrentChannel = ChannelType.None;
                    session.RotateWarning = false;
                    session.OffsetsError = "Failed to obtain data from the encoder. Please reconnect the encoder and try again.";
                    session.OffsetsPhase = ManualCalibrationPhase.Failed;
                }
            }
            finally
            {
                session.Gate.Release();
            }
        }
        catch (OperationCanceledException)
        {
            // Cancelled by "Stop" or by closing the page.
        }
    }

    /// <summary>Calculates the offsets of the sampled channels - returns an error or null.</summary>
    private string? CalculateOffsets(Session session)
    {
        // Sampled channels are processed in Fine, Medium, Coarse order and the method returns at
        // the first failing check, so earlier channels may already hold After values when a later
        // one fails.
        List<ChannelState> sampled = session.Channels.Where(c => c.Sampled).ToList();

        const int adcMin = AdcMin;
        const int adcMax = AdcMax;

        // Inverse of CountsToMv, used to compare radii in counts against mV limits; with K =
        // 0.000125 it is 8 counts per mV, so a 300 mV minimum radius is 2400 counts.
        double countsPerMv = 1.0 / (session.K * 1000);

        foreach (ChannelState channel in sampled)
        {
            double[] sine = channel.Sine.ToArray();
            double[] cosine = channel.Cosine.ToArray();

            string name = channel.Channel.ToString();

            // The negated algorithm results are the values stored and burned, and each point's
            // radius is measured from the point (radiusOffsetSine, radiusOffsetCosine).
            if (!ManualCalibrationAlgorithms.CalculateOffsets(sine, cosine, 1, out double offsetSine, out double offsetCosine, out _))
            {
                return "An internal error occurred. Repeat the calibration process.";
            }

            double radiusOffsetSine = -offsetSine;
            double radiusOffsetCosine = -offsetCosine;

            double[] uniformRadius = new double[sine.Length];

            for (int i = 0; i < sine.Length; i++)
            {
                // Saturation is checked on every point, cosine before sine, before its radius is
                // used; a value equal to a limit already counts as saturated.
                if (cosine[i] >= adcMax || cosine[i] <= adcMin)
                {
                    return "Error! The " + name + " Cosine signal is saturating the A/D!";
                }

                if (sine[i] >= adcMax || sine[i] <= adcMin)
                {
                    return "Error! The " + name + " Sine signal is saturating the A/D!";
                }

                uniformRadius[i] = Math.Sqrt(Math.Pow(sine[i] - radiusOffsetSine, 2) + Math.Pow(cosine[i] - radiusOffsetCosine, 2));

                // Every single point must lie inside the channel's radius band; one point outside
                // fails the whole calculation.
                if (uniformRadius[i] < channel.MinRadiusMv * countsPerMv)
                {
                    return $"Error! {name} radius was lower than {channel.MinRadiusMv:N1} mV!";
                }

                if (uniformRadius[i] > channel.MaxRadiusMv * countsPerMv)
                {
                    return $"Error! {name} radius was higher than {channel.MaxRadiusMv:N1} mV!";
                }
            }

            // Offsets are rounded to whole counts before the mV limit check, so the limit applies
            // to the values that would be burned.
            channel.SineOffsetAfter = RoundToInt(radiusOffsetSine);
            channel.CosineOffsetAfter = RoundToInt(radiusOffsetCosine);

            if (Math.Abs(CountsToMv(session, channel.SineOffsetAfter.Value)) > channel.OffsetLimitMv)
            {
                return $"Error! {name} Sine offset is higher than {channel.OffsetLimitMv} mV!";
            }

            if (Math.Abs(CountsToMv(session, channel.CosineOffsetAfter.Value)) > channel.OffsetLimitMv)
            {
                return $"Error! {name} Cosine offset is higher than {channel.OffsetLimitMv} mV!";
            }

            // The roundness is checked only when more than one channel is sampled.
            if (sampled.Count > 1)
            {
                // A single sampled channel (APMode 1 or 2) skips this check; a roundness of
                // exactly 85% already fails.
                double roundness = RoundnessPercent(uniformRadius);

                if (roundness <= RoundnessFactor)
                {
                    return $"Error! {name} roundness factor was {roundness:N2}% which is less than {RoundnessFactor}%!";
                }
            }

            // In AP-mode 1 the fine channel samples also give the fine-only shift.
            if (session.ApMode == 1 && channel.Channel == ChannelType.Fine)
            {
                double shiftDeg = FineOnlyShiftDeg(sine, cosine);

                // The shift in degrees becomes counts on the 32768 scale; for example 1.5 degrees
                // gives 136.53, rounded to 137.
                session.FineOnlyShiftCounts = RoundToInt(shiftDeg * EaResolution / 360.0);
            }
        }

        return null;
    }

    /// <summary>The polling payload, with thinned points.</summary>
    public ManualCalibrationOffsetsStatusDto? GetOffsetsStatus(string clientId)
    {
        Session? session = GetSession(clientId);

        if (session is null)
        {
            return null;
        }

        // Built under Sync so sample counts, points and phase come from one moment while the
        // sampling task keeps appending.
        lock (session.Sync)
        {
            return new ManualCalibrationOffsetsStatusDto(
                Phase: session.OffsetsPhase,
                CurrentChannel: session.CurrentChannel,
                RotateWarning: session.RotateWarning,
                Message: session.OffsetsMessage,
                Error: session.OffsetsError,
                Channels: session.Channels.Select(c => new ManualCalibrationOffsetsChannelDto(
                    c.Channel,
                    c.Sine.Count,
                    c.Required,
                    ThinPoints(session, c),
                    c.SineOffsetAfter is null ? null : CountsToMv(session, c.SineOffsetAfter.Value),
                    c.CosineOffsetAfter is null ? null : CountsToMv(session, c.CosineOffsetAfter.Value))).ToList());
        }
    }

    private List<ManualCalibrationPointDto> ThinPoints(Session session, ChannelState channel)
    {
        int sampleCount = channel.Sine.Count;
        // The stride is the smallest whole number that keeps at most MaxPointsToDraw points: 1000
        // samples give stride 3 and 334 points (indices 0, 3, ..., 999). Up to 400 samples keep
        // every point, and zero samples give an empty list.
        int thinning = Math.Max(1, (int)Math.Ceiling(sampleCount / (double)MaxPointsToDraw));
        List<ManualCalibrationPointDto> points = new List<ManualCalibrationPointDto>(sampleCount / thinning + 1);

        for (int i = 0; i < sampleCount; i += thinning)
        {
            points.Add(new ManualCalibrationPointDto(CountsToMv(session, channel.Sine[i]), CountsToMv(session, channel.Cosine[i])));
        }

        return points;
    }

    /// <summary>Burns the calculated offsets.</summary>
    public async Task<ManualCalibrationResultDto> ApplyOffsetsAsync(string clientId)
    {
        Session? session = GetSession(clientId);

        if (session is null)
        {
            return new ManualCalibrationResultDto(false, "The manual calibration is not open.");
        }

        List<ChannelState> sampled;

        lock (session.Sync)
        {
            // Only a completed calculation can be burned; the list of sampled channels is copied
            // under Sync.
            if (session.OffsetsPhase != ManualCalibrationPhase.Calculated)
            {
                return new ManualCalibrationResultDto(false, "There are no calculated offsets to apply.");
            }

            sampled = session.Channels.Where(c => c.Sampled).ToList();
        }

        string sanityProblem = "";

        // Every channel is checked and each offset beyond 2400 counts is listed before refusing,
        // so nothing is written if any one of them is too high.
        foreach (ChannelState channel in sampled)
        {
            string name = channel.Channel.ToString();

            // The null-forgiving accesses rely on CalculateOffsets setting both After values for
            // every sampled channel whenever it leaves the phase at Calculated.
            if (Math.Abs(channel.SineOffsetAfter!.Value) > OffsetBurnLimitCounts)
            {
                sanityProblem += $"{name} sine offset {channel.SineOffsetAfter} is too high.\n";
            }

            if (Math.Abs(channel.CosineOffsetAfter!.Value) > OffsetBurnLimitCounts)
            {
                sanityProblem += $"{name} cosine offset {channel.CosineOffsetAfter} is too high.\n";
            }
        }

        if (sanityProblem.Length > 0)
        {
            return new ManualCalibrationResultDto(false, sanityProblem + "\nPlease contact customer support.");
        }

        // Writes go sine then cosine per channel, with the fine-only shift last when APMode 1
        // produced it; BurnAsync writes and verifies them in this order.
        List<(ParameterId Id, int Value)> writes = new List<(ParameterId Id, int Value)>();

        foreach (ChannelState channel in sampled)
        {
            var (sineParameter, cosineParameter) = channel.Channel switch
            {
                ChannelType.Medium => (ParameterId.MidSineOffset, ParameterId.MidCosineOffset),
                ChannelType.Coarse => (ParameterId.MCaaSineOffset, ParameterId.MCaaCosineOffset),
                _ => (ParameterId.PositionSineOffset, ParameterId.PositionCosineOffset),
            };

            writes.Add((sineParameter, channel.SineOffsetAfter!.Value));
            writes.Add((cosineParameter, channel.CosineOffsetAfter!.Value));
        }

        if (session.FineOnlyShiftCounts is not null)
        {
            writes.Add((ParameterId.AutoPosApFineOnlyShift, session.FineOnlyShiftCounts.Value));
        }

        // The setter routes BurnAsync's phase changes to OffsetsPhase: Applying, then Applied, or
        // back to Calculated.
        ManualCalibrationResultDto result = await BurnAsync(clientId, session, writes,
            phase => session.OffsetsPhase = phase);

        if (result.Success)
        {
            foreach (ChannelState channel in sampled)
            {
                // The burned offsets become the Before values, so a later sampling run adds them
                // to the raw readings.
                channel.SineOffsetBefore = channel.SineOffsetAfter!.Value;
                channel.CosineOffsetBefore = channel.CosineOffsetAfter!.Value;
            }
        }

        return result;
    }

    /// <summary>
    /// Writes the parameters, resets the encoder (4 attempts), reads the parameters back and verifies them.
    /// On failure the phase goes back to Calculated.
    /// </summary>
    private async Task<ManualCalibrationResultDto> BurnAsync(string clientId, Session session,
        List<(ParameterId Id, int Value)> writes, Action<ManualCalibrationPhase> setPhase)
    {
        // Sets the final phase under Sync: Applied on success, Calculated on failure so the same
        // results can be applied again.
        ManualCalibrationResultDto Result(bool success, string message)
        {
            lock (session.Sync)
            {
                setPhase(success ? ManualCalibrationPhase.Applied : ManualCalibrationPhase.Calculated);
            }

            return new ManualCalibrationResultDto(success, message);
        }

        // Applying is set before waiting on the Gate, so polls already show it while another
        // device user finishes.
        lock (session.Sync)
        {
            setPhase(ManualCalibrationPhase.Applying);
        }

        await session.Gate.WaitAsync();

        try
        {
            Quadro_NCP ncp = session.Ncp;

            foreach ((ParameterId id, int value) in writes)
            {
                // The loop stops at the first failed write; earlier writes in the list have
                // already been sent.
                if (!ncp.WriteParameter((byte)id, value))
                {
                    logger.Error($"{clientId}: Manual calibration write {id}={value} failed.");
                    return Result(false, BurnErrorText);
                }
            }

            bool alive = false;

            // Up to four reset attempts; the loop ends at the first attempt where the reset
            // succeeds and communication answers.
            for (int attempt = 0; attempt < ResetAttempts && !alive; attempt++)
            {
                alive = ncp.ResetDevice(ResetKind.Reset) && ncp.IsCommunicationAlive();
            }

            if (!alive)
            {
                logger.Error($"{clientId}: Manual calibration reset after burn failed.");
                return Result(false, "Please disconnect and reconnect the encoder then restart the application.");
            }

            // Each value is read back after the reset and compared with what was written; an
            // unreadable value counts as different.
            foreach ((ParameterId id, int value) in writes)
            {
                int? read = ncp.ReadParameter((byte)id);

                if (read != value)
                {
                    logger.Error($"{clientId}: Manual calibration verify {id}: wrote {value}, read {(read is null ? "nothing" : read.Value.ToString())}.");
                    return Result(false, BurnErrorText);
                }
            }

            // The position channel is restored only on the success path.
            RestorePositionChannel(session);

            logger.Info($"{clientId}: Manual calibration burned " + string.Join(", ", writes.Select(w => $"{w.Id}={w.Value}")));

            return Result(true, "Saved.");
        }
        catch (Exception ex)
        {
            logger.Error(ex, $"{clientId}: Manual calibration burn failed.");

            return Result(false, BurnErrorText);
        }
        finally
        {
            session.Gate.Release();
        }
    }

    /// <summary>Starts CAA or MAA calibration.</summary>
    public async Task<ManualCalibrationCaaStatusDto?> StartCaaAsync(string clientId, ManualCalibrationCaaMode mode, int points, double sector)
    {
        Session? session = GetSession(clientId);

        // APMode 1 has no CAA calibration, as ThreeSpeedModeAvailable in GetInfoAsync reports;
        // null is returned then, as when no session exists.
        if (session is null || session.ApMode == 1)
        {
            return null;
        }

        await session.Gate.WaitAsync();

        try
        {
            Quadro_NCP ncp = session.Ncp;

            // The resolution must parse as 1..30 bits so that 1 << bits can serve as the position
            // mask in ReadPosition; 16 bits gives 65536 counts per turn.
            if (!int.TryParse(ncp.GetResolutionAsStr(), out int resolutionBits) || resolutionBits <= 0 || resolutionBits > 30)
            {
                lock (session.Sync)
                {
                    session.CaaPhase = ManualCalibrationPhase.Failed;
                    session.CaaError = "The encoder resolution could not be read.";
                }

                return BuildCaaStatus(session);
            }

            lock (session.Sync)
            {
                session.CaaMode = mode;
                // Free mode has no target count (0) and ends on Stop; the other modes need 3..9999
                // points and a sector of 1..360 degrees.
                session.CaaTotal = mode == ManualCalibrationCaaMode.Free ? 0 : Math.Clamp(points, 3, 9999);
                session.CaaSector = Math.Clamp(sector, 1, 360);
                session.CaaSampled = 0;
                session.Direction = null;
                session.Resolution = 1L << resolutionBits;
                session.SlipLimitReached = false;
                session.CaaError = null;
                session.CaaAfterCounts = null;
                session.MaaAfterCounts = null;
                session.FineEa.Clear();
                session.MediumEa.Clear();
                session.CoarseEa.Clear();
                session.ShaftMovementMessage = NoShaftMovementText;
                session.CaaPhase = ManualCalibrationPhase.Sampling;
            }

            RestorePositionChannel(session);

            // The zero position Uzp is read on the position channel and IncPos restarts at 0;
            // LimitedSection takes Uzp again when ContinueCaaAsync samples its first point.
            session.Uzp = ReadPosition(session);
            session.IncPos = 0;

            if (mode == ManualCalibrationCaaMode.LimitedSection)
            {
                lock (session.Sync)
                {
                    session.CaaMessage = "Rotate the shaft to the left or right side of the sector and press Continue.";
                }
            }
            else
            {
                // The other modes immediately sample the first point.
                SamplePoint(clientId, session);
            }

            logger.Info($"{clientId}: Manual calibration CAA started: {mode}, points={session.CaaTotal}, sector={session.CaaSector}");
        }
        catch (Exception ex)
        {
            logger.Error(ex, $"{clientId}: Manual calibration CAA start failed.");
            SetCaaFailed(session, "Failed to obtain data from the encoder. Please reconnect the encoder and try again.");
        }
        finally
        {
            session.Gate.Release();
        }

        return BuildCaaStatus(session);
    }

    /// <summary>The polling payload - the shaft position is updated while sampling.</summary>
    public async Task<ManualCalibrationCaaStatusDto?> GetCaaStatusAsync(string clientId)
    {
        Session? session = GetSession(clientId);

        if (session is null)
        {
            return null;
        }

        // WaitAsync(0) returns false at once when the Gate is busy, so a poll during a point being
        // sampled skips the update and reports the last IncPos.
        if (session.CaaPhase == ManualCalibrationPhase.Sampling && await session.Gate.WaitAsync(0))
        {
            try
            {
                long pos = ReadPosition(session);

                // Offset from the zero position wrapped into one turn. With Resolution 65536 and
                // Uzp 100, pos 100 gives 65535 counts (about 359.995 degrees, snapped to 0 below),
                // pos 16484 gives 16383 (about 89.995 degrees), and pos 0 gives 65435 (about
                // 359.45 degrees).
                double rawIncPos = 360.0 * ((pos - session.Uzp + session.Resolution - 1) % session.Resolution) / session.Resolution;

                // Values within 0.01 degrees of a full turn are shown as 0.
                session.IncPos = Math.Abs(rawIncPos - 360) < 0.01 ? 0 : rawIncPos;
            }
            catch (Exception ex)
            {
                logger.Warn($"{clientId}: Manual calibration position read failed: {ex.Message}");
            }
            finally
            {
                session.Gate.Release();
            }
        }

        return BuildCaaStatus(session);
    }

    /// <summary>"Continue" - samples the next point.</summary>
    public async Task<ManualCalibrationCaaStatusDto?> ContinueCaaAsync(string clientId)
    {
        Session? session = GetSession(clientId);

        // Continue acts only while sampling; in other phases the current status is returned
        // unchanged.
        if (session is null || session.CaaPhase != ManualCalibrationPhase.Sampling)
        {
            return session is null ? null : BuildCaaStatus(session);
        }

        await session.Gate.WaitAsync();

        try
        {
            if (session.CaaMode == ManualCalibrationCaaMode.LimitedSection && session.CaaSampled == 0)
            {
                // First point - the zero position is taken here.
                RestorePositionChannel(session);
                session.Uzp = ReadPosition(session);
                session.IncPos = 0;
            }

            SamplePoint(clientId, session);
        }
        catch (Exception ex)
        {
            logger.Error(ex, $"{clientId}: Manual calibration CAA sample failed.");
            SetCaaFailed(session, "Failed to obtain data from the encoder. Please reconnect the encoder and try again.");
        }
        finally
        {
            session.Gate.Release();
        }

        return BuildCaaStatus(session);
    }

    /// <summary>Stops CAA sampling - in automatic mode the CAA is calculated from the samples taken so far.</summary>
    public async Task<ManualCalibrationCaaStatusDto?> StopCaaAsync(string clientId, bool abort)
    {
        Session? session = GetSession(clientId);

        if (session is null)
        {
            return null;
        }

        await session.Gate.WaitAsync();

        try
        {
            if (session.CaaPhase == ManualCalibrationPhase.Sampling)
            {
                // In Free mode, Stop with at least three points calculates the result; an abort,
                // fewer points or any other mode returns to Idle without a result.
                if (!abort && session.CaaMode == ManualCalibrationCaaMode.Free && session.CaaSampled >= 3)
                {
                    CalculateCaa(clientId, session);
                }
                else
                {
                    lock (session.Sync)
                    {
                        session.CaaPhase = ManualCalibrationPhase.Idle;
                        session.SlipLimitReached = false;
                        session.CaaMessage = "Press Start to begin.";
                    }
                }
            }

            // The channel is restored in every case, even when the phase was not Sampling.
            RestorePositionChannel(session);
        }
        catch (Exception ex)
        {
            logger.Warn($"{clientId}: Manual calibration CAA stop: {ex.Message}");
        }
        finally
        {
            session.Gate.Release();
        }

        return BuildCaaStatus(session);
    }

    /// <summary>Samples one CAA point on every channel; a channel is sampled again while the shaft moves.</summary>
    private void SamplePoint(string clientId, Session session)
    {
        // Works through Fine, Medium and Coarse in turn, taking windows of readings until one is
        // stable, then records the angle from one sine/cosine read. The point is added to all
        // lists together only when every channel succeeds, so the lists keep equal length.
        Quadro_NCP ncp = session.Ncp;

        session.SlipLimitReached = false;

        List<(ChannelType Channel, int Ecr, double SlipMechDeg)> channels = new List<(ChannelType, int, double)>
        {
            (ChannelType.Fine, session.FineEcr, FineSlipMechDeg),
        };

        if (session.ThreeSpeed)
        {
            channels.Add((ChannelType.Medium, session.MediumEcr, MediumSlipMechDeg));
        }

        channels.Add((ChannelType.Coarse, session.CoarseEcr, CoarseSlipMechDeg));

        Dictionary<ChannelType, double> electricalAngleDeg = new Dictionary<ChannelType, double>();

        foreach ((ChannelType channel, int ecr, double slipMechDeg) in channels)
        {
            // Stability limit in counts, slip degrees * ECR / 360 * 32768: a fine ECR of 64 with
            // 0.05 degrees gives about 291 counts, and a coarse ECR of 1 with 0.25 degrees about
            // 23 counts.
            double slipThresholdCounts = slipMechDeg * ecr / 360.0 * EaResolution;

            int attempt = 0;

            while (true)
            {
                SwitchChannel(ncp, channel);

                // MedianQuantity samples at a fixed 25ms interval, a failed read is retried once.
                double[] electricalAngles = new double[MedianQuantity];

                for (int i = 0; i < MedianQuantity; i++)
                {
                    double electricalAngle = 0;
                    bool formatError = false;

                    // A failed read waits 150 ms and is retried once; a second failure for the
                    // same reading throws, which the caller turns into a failed CAA.
                    while (!ncp.GetElectricalAngle(out electricalAngle))
                    {
                        if (formatError)
                        {
                            throw new InvalidOperationException("The encoder electrical angle could not be read.");
                        }

                        formatError = true;
                        Thread.Sleep(150);
                    }

                    electricalAngles[i] = electricalAngle / 360.0 * EaResolution;
                    Thread.Sleep(25);
                }

                double spread = electricalAngles.Max() - electricalAngles.Min();

                // A spread at or below the limit is stable; a spread at or above 32768 minus the
                // limit is also accepted, since readings on both sides of the 0/360 wrap give a
                // near-full spread.
                if (spread <= slipThresholdCounts || spread >= EaResolution - slipThresholdCounts)
                {
                    break;
                }

                // The tenth unstable window ends the call without recording anything. The phase
                // stays Sampling and CaaSampled is unchanged, and BuildCaaStatus reports no
                // correct point until a later Continue succeeds.
                if (++attempt >= MaxSlips)
                {
                    session.SlipLimitReached = true;
                    RestorePositionChannel(session);

                    return;
                }

                session.ShaftMovementMessage = $"Shaft movement detected. Trying again. Try {attempt}/{MaxSlips}.";

                logger.Debug($"{clientId}: Manual calibration CAA slip on {channel}: {spread:F0} counts (limit {slipThresholdCounts:F0})");
            }

            if (!ncp.GetSinCos(out int sine, out int cosine))
            {
                throw new InvalidOperationException("The encoder signals could not be read.");
            }

            // The recorded angle comes from this single read; the stability windows only decide
            // when it is taken.
            electricalAngleDeg[channel] = ElectricAngleDeg(sine, cosine);
        }

        lock (session.Sync)
        {
            session.FineEa.Add(electricalAngleDeg[ChannelType.Fine]);

            if (session.ThreeSpeed)
            {
                session.MediumEa.Add(electricalAngleDeg[ChannelType.Medium]);
            }

            session.CoarseEa.Add(electricalAngleDeg[ChannelType.Coarse]);
            session.CaaSampled++;
            session.ShaftMovementMessage = NoShaftMovementText;

            // After the second point the rotation direction is detected from the distance
            // to the first target.
            if (session.CaaSampled == 2 && session.CaaMode != ManualCalibrationCaaMode.Free)
            {
                // Example: 4 points over a 90 degree sector put target 1 at 30 degrees forward, so
                // an IncPos of 28 gives Direction 1 and an IncPos of 331 gives -1.
                session.Direction = CircularDistance(session.IncPos, TargetDeg(session, 1, 1)) <= DeviationDeg ? 1 : -1;
            }
        }

        // Non-Free modes finish on the last point; CalculateCaa then sets Calculated or Failed, and
        // the channel is restored either way.
        if (session.CaaMode != ManualCalibrationCaaMode.Free && session.CaaSampled >= session.CaaTotal)
        {
            CalculateCaa(clientId, session);
            RestorePositionChannel(session);
        }
        else
        {
            RestorePositionChannel(session);

            lock (session.Sync)
            {
                session.CaaMessage = session.CaaMode == ManualCalibrationCaaMode.Free
                    ? "Press Continue to sample the next point, or press Stop to finish."
                    : "Rotate the shaft to " + NextPositionText(session) + ", and press Continue.";
            }
        }
    }

    /// <summary>Calculates the CAA, and the MAA on three-speed encoders.</summary>
    private void CalculateCaa(string clientId, Session session)
    {
        // Uses every recorded point; the three-speed path also yields the MAA, and a not-found,
        // overflow or NaN result fails the run with one message.
        double[] fineEa = session.FineEa.ToArray();
        double[] coarseEa = session.CoarseEa.ToArray();

        bool foundCaa;
        bool overflow;
        double caaEa = double.NaN;

        double maaEa = double.NaN;

        if (session.ThreeSpeed)
        {
            foundCaa = CalculateCaaAndMaa(fineEa, session.MediumEa.ToArray(), coarseEa,
                session.FineEcr, session.MediumEcr, session.CoarseEcr, EaResolution,
                out caaEa, out maaEa, out overflow);
        }
        else
        {
            foundCaa = ManualCalibrationAlgorithms.CalculateCaa(fineEa, coarseEa, session.FineEcr, session.CoarseEcr,
                out caaEa, out overflow, out _);
        }

        if (!foundCaa || overflow || double.IsNaN(caaEa) || (session.ThreeSpeed && double.IsNaN(maaEa)))
        {
            logger.Warn($"{clientId}: Manual calibration CAA: no CAA found (overflow), {fineEa.Length} points.");
            SetCaaFailed(session, "No CAA was found. Overflow detected.");

            return;
        }

        lock (session.Sync)
        {
            // Degrees to counts: 90 degrees gives 8192, and 10.5 degrees gives 955.7, rounded to
            // 956.
            session.CaaAfterCounts = RoundToInt(caaEa * EaResolution / 360.0);
            session.MaaAfterCounts = session.ThreeSpeed ? RoundToInt(maaEa * EaResolution / 360.0) : null;
            session.CaaPhase = ManualCalibrationPhase.Calculated;
            session.CaaMessage = "Calibration is finished. Press Apply to save the results.";
        }

        logger.Info($"{clientId}: Manual calibration CAA={caaEa:F3}° ({session.CaaAfterCounts})" +
            (session.ThreeSpeed ? $", MAA={maaEa:F3}° ({session.MaaAfterCounts})" : "") + $", {fineEa.Length} points");
    }

    /// <summary>Burns the calculated CAA / MAA.</summary>
    public async Task<ManualCalibrationResultDto> ApplyCaaAsync(string clientId)
    {
        Session? session = GetSession(clientId);

        if (session is null)
        {
            return new ManualCalibrationResultDto(false, "The manual calibration is not open.");
        }

        List<(ParameterId Id, int Value)> writes = new List<(ParameterId Id, int Value)>();

        lock (session.Sync)
        {
            // Only a completed calculation can be burned; the CAA goes to MidEcr and, on
            // three-speed encoders, the MAA to AutoPosApFmEcr.
            if (session.CaaPhase != ManualCalibrationPhase.Calculated || session.CaaAfterCounts is null)
            {
                return new ManualCalibrationResultDto(false, "There is no calculated CAA to apply.");
            }

            writes.Add((ParameterId.MidEcr, session.CaaAfterCounts.Value));

            if (session.MaaAfterCounts is not null)
            {
                writes.Add((ParameterId.AutoPosApFmEcr, session.MaaAfterCounts.Value));
            }
        }

        // On failure BurnAsync sets CaaPhase back to Calculated, so Apply can be tried again.
        return await BurnAsync(clientId, session, writes, phase => session.CaaPhase = phase);
    }

    /// <summary>
    /// The collected points and any earlier results stay as they are; StartCaaAsync clears them on
    /// the next start.
    /// </summary>
    private void SetCaaFailed(Session session, string error)
    {
        lock (session.Sync)
        {
            session.CaaPhase = ManualCalibrationPhase.Failed;
            session.CaaError = error;
            session.CaaMessage = "Press Start to begin.";
        }
    }

    private ManualCalibrationCaaStatusDto BuildCaaStatus(Session session)
    {
        lock (session.Sync)
        {
            bool sampling = session.CaaPhase == ManualCalibrationPhase.Sampling && !session.SlipLimitReached;

            // CorrectPoint tells the front end whether Continue would sample at a valid position.
            // That is always true in Free and for the first LimitedSection point, otherwise only
            // within 5 degrees of a next target, and never once the slip limit is reached.
            bool correctPoint = sampling
                && (session.CaaMode == ManualCalibrationCaaMode.Free
                    || (session.CaaMode == ManualCalibrationCaaMode.LimitedSection && session.CaaSampled == 0)
                    || IsAtNextTarget(session));

            return new ManualCalibrationCaaStatusDto(
                Phase: session.CaaPhase,
                Mode: session.CaaMode,
                Sampled: session.CaaSampled,
                Total: session.CaaTotal,
                IncrementalPositionDeg: session.IncPos,
                NextPositionText: sampling && session.CaaMode != ManualCalibrationCaaMode.Free && session.CaaSampled > 0
                    ? NextPositionText(session) : "",
                ContinueEnabled: correctPoint,
                StopEnabled: session.CaaPhase == ManualCalibrationPhase.Sampling,
                Message: session.CaaMessage,
                ShaftMovementMessage: session.ShaftMovementMessage,
                SlipLimitReached: session.SlipLimitReached,
                Error: session.CaaError,
                CaaAfterDeg: session.CaaAfterCounts is null ? null : session.CaaAfterCounts.Value * 360.0 / EaResolution,
                MaaAfterDeg: session.MaaAfterCounts is null ? null : session.MaaAfterCounts.Value * 360.0 / EaResolution);
        }
    }

    /// <summary>
    /// Target k in degrees from the zero position. LimitedSection splits the sector into CaaTotal - 1
    /// steps, so sector 90 with 4 points gives 30 degrees per step and k = 2 is 60 forward or 300
    /// backward. Other modes spread CaaTotal points over a full turn, so 8 points give 45 degrees
    /// per step.
    /// </summary>
    private static double TargetDeg(Session session, int k, int direction)
    {
        double stepDeg = session.CaaMode == ManualCalibrationCaaMode.LimitedSection
            ? session.CaaSector / Math.Max(1, session.CaaTotal - 1) * k
            : 360.0 / session.CaaTotal * k;

        // The backward target is mirrored around zero, and the % 360 keeps k = 0 at 0 rather than
        // 360.
        return direction > 0 ? stepDeg : (360.0 - stepDeg) % 360;
    }

    private static IEnumerable<double> NextTargets(Session session)
    {
        // The next target index equals the number of points already taken, so after two points k
        // is 2.
        int k = session.CaaSampled;

        if (session.Direction is int direction)
        {
            yield return TargetDeg(session, k, direction);
        }
        else
        {
            // Rotation direction not known yet - both directions are valid.
            yield return TargetDeg(session, k, 1);
            yield return TargetDeg(session, k, -1);
        }
    }

    private static string NextPositionText(Session session)
    {
        List<double> targets = NextTargets(session).ToList();

        return targets.Count == 1 ? $"{targets[0]:N2} degrees" : $"{targets[0]:N2} or {targets[1]:N2} degrees";
    }

    /// <summary>
    /// No point taken yet means no target; otherwise any candidate within DeviationDeg counts as
    /// reached.
    /// </summary>
    private static bool IsAtNextTarget(Session session)
        => session.CaaSampled > 0 && NextTargets(session).Any(t => CircularDistance(session.IncPos, t) <= DeviationDeg);

    private static double CircularDistance(double a, double b)
    {
        // Shortest angular distance: 355 and 5 differ by 350, which is folded to 10.
        double distance = Math.Abs(a - b) % 360;

        return distance > 180 ? 360 - distance : distance;
    }

    private static void SwitchChannel(Quadro_NCP ncp, ChannelType channel)
    {
        // A failed switch throws, so sampling does not go on while the switch has failed; callers
        // turn the exception into a failed phase.
        bool switched = channel switch
        {
            ChannelType.Medium => ncp.SwitchToMidMode(),
            ChannelType.Coarse => ncp.SwitchToCoarseMode(),
            _ => ncp.SwitchToFineMode(),
        };

        if (!switched)
        {
            throw new InvalidOperationException($"Switching to the {channel} channel failed.");
        }
    }

    /// <summary>Switches back to the position channel: ap==1 -> fine mode, ap==2 -> coarse mode, otherwise NM-mode.</summary>
    private static void RestorePositionChannel(Session session)
    {
        // Return values are ignored here, unlike in SwitchChannel, so the cleanup paths that call
        // this do not stop on a failed switch; the NM result is discarded too.
        switch (session.ApMode)
        {
            case 1:
                session.Ncp.SwitchToFineMode();
                break;
            case 2:
                session.Ncp.SwitchToCoarseMode();
                break;
            default:
                session.Ncp.SwitchToFineMode();
                session.Ncp.RunNmAlgorithm(out _);
                break;
        }
    }

    /// <summary>
    /// Used in catch blocks, where a second exception must not escape; a failure is only logged.
    /// </summary>
    private void TryRestorePositionChannel(string clientId, Session session)
    {
        try
        {
            RestorePositionChannel(session);
        }
        catch (Exception ex)
        {
            logger.Warn($"{clientId}: Manual calibration restore channel failed: {ex.Message}");
        }
    }

    private static long ReadPosition(Session session)
    {
        if (!session.Ncp.GetAbsolutePosition(out int position))
        {
            throw new InvalidOperationException("The absolute position could not be read.");
        }

        // The signed reading is reinterpreted as unsigned and masked to the low resolution bits,
        // so with 16 bits a reading of -1 becomes 65535; StartCaaAsync sets Resolution before any
        // call.
        return (uint)position & (session.Resolution - 1);
    }

    /// <summary>
    /// Failed info result with every numeric field zeroed and no channels; only Supported and
    /// Message carry information.
    /// </summary>
    internal static ManualCalibrationInfoDto Failure(string message) => new ManualCalibrationInfoDto(
        Supported: false,
        Message: message,
        ApMode: 0,
        ThreeSpeed: false,
        FineEcr: 0,
        MediumEcr: 0,
        CoarseEcr: 0,
        Channels: new List<ManualCalibrationChannelDto>(),
        CaaStageAvailable: false,
        CaaBeforeDeg: 0,
        MaaBeforeDeg: null,
        RecommendedCaaPoints: 0,
        DefaultSamplesPerChannel: 0);

    /// <summary>
    /// Per-client state shared by the request handlers and the background sampling task. Gate
    /// serializes all device traffic and is held across whole operations, while Sync is a short
    /// lock for the fields that polling reads.
    /// </summary>
    private sealed class Session
    {
        public required Quadro_NCP Ncp;
        /// <summary>
        /// Scale from counts to volts, read once at open and used by CountsToMv.
        /// </summary>
        public double K;
        public int ApMode;
        public bool ThreeSpeed;
        public int FineEcr;
        public int MediumEcr;
        public int CoarseEcr;
        public readonly SemaphoreSlim Gate = new SemaphoreSlim(1, 1);
        public readonly object Sync = new object();

        // Offsets
        public List<ChannelState> Channels = new List<ChannelState>();
        public ManualCalibrationPhase OffsetsPhase = ManualCalibrationPhase.Idle;
        public string OffsetsMessage = "Press the \"Start\" button and start to rotate the shaft";
        public ChannelType CurrentChannel = ChannelType.None;
        public bool RotateWarning;
        public string? OffsetsError;
        /// <summary>
        /// Source for the current offsets run; StopOffsets and Cancel cancel it, and each start
        /// replaces it.
        /// </summary>
        public CancellationTokenSource? SamplingCts;
        /// <summary>
        /// Set only in APMode 1 when the fine channel calculation completes, and burned together
        /// with the offsets.
        /// </summary>
        public int? FineOnlyShiftCounts;

        // CAA/MAA
        public ManualCalibrationPhase CaaPhase = ManualCalibrationPhase.Idle;
        public ManualCalibrationCaaMode CaaMode;
        /// <summary>
        /// 0 in Free mode; otherwise the number of points that ends sampling.
        /// </summary>
        public int CaaTotal;
        public double CaaSector;
        public int CaaSampled;
        /// <summary>
        /// 2^bits counts per turn, also used as the position mask in ReadPosition.
        /// </summary>
        public long Resolution;
        /// <summary>
        /// Raw zero position that IncPos is measured from.
        /// </summary>
        public long Uzp;
        /// <summary>
        /// 1 forward, -1 backward, null until the second point of a non-Auto run.
        /// </summary>
        public int? Direction;
        /// <summary>
        /// Degrees in [0, 360) from Uzp, updated by polling while sampling.
        /// </summary>
        public double IncPos;
        public bool SlipLimitReached;
        public string CaaMessage = "Press Start to begin.";
        public string ShaftMovementMessage = NoShaftMovementText;
        public string? CaaError;
        public int? CaaAfterCounts;
        public int? MaaAfterCounts;
        /// <summary>
        /// One entry in degrees per recorded point; MediumEa stays empty on two-speed encoders.
        /// </summary>
        public List<double> FineEa = new List<double>();
        public List<double> MediumEa = new List<double>();
        public List<double> CoarseEa = new List<double>();
    }

    /// <summary>
    /// Per-channel limits, device offsets, samples and results for the offsets flow.
    /// </summary>
    private sealed class ChannelState
    {
        public ChannelType Channel;
        /// <summary>
        /// Whether the current APMode samples this channel, set once in GetInfoAsync.
        /// </summary>
        public bool Sampled;
        public double MinRadiusMv;
        public double MaxRadiusMv;
        public double OffsetLimitMv;
        public int SineOffsetBefore;
        public int CosineOffsetBefore;
        public int Ecr;
        /// <summary>
        /// Samples to collect in the current run, 0 for unsampled channels.
        /// </summary>
        public int Required;
        /// <summary>
        /// Null until CalculateOffsets reaches this channel in the current run.
        /// </summary>
        public int? SineOffsetAfter;
        public int? CosineOffsetAfter;
        /// <summary>
        /// Parallel buffers appended under Sync by SampleOffsetsAsync; Sine.Count is the progress
        /// reported to the front end.
        /// </summary>
        public List<double> Sine = new List<double>();
        public List<double> Cosine = new List<double>();
    }
}
