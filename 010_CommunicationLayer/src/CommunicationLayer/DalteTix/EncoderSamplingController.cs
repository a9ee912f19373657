/*
 * Runs a background loop that asks NanoMIC for a batch of encoder-under-test words, decodes each
 * 4-byte word with EncoderProtocolDecoder and hands the batch to OnSamplesAvailable. The speed
 * settings are plain fields that the loop reads on every pass, so they can change while it runs.
 * Start launches the loop on a worker thread, and all three events are raised from there. Stop
 * cancels the loop and waits for it.
 */
using Shared.Enums;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace CommunicationLayer.DalteTix
{
    public class EncoderSamplingController : IDisposable
    {
        private readonly NanoMIC nanoMic;
        private readonly EncoderProtocolDecoder decoder;

        private CancellationTokenSource cancelSource;
        private Task samplingTask;

        private bool runAsFastAsPossible = true;
        private int samplesPerBatch = 1;

        private int intervalMs = 5;

        private double startTimestamp;
        private double lastBatchTime;

        public event Action<List<DecodedSample>> OnSamplesAvailable;
        public event Action<string> OnError;
        public event Action OnStopped;

        public bool IsRunning => samplingTask != null && !samplingTask.IsCompleted;

        public EncoderSamplingController(
            NanoMIC nanoMic,
            EncoderProtocolDecoder decoder)
        {
            this.nanoMic = nanoMic ?? throw new ArgumentNullException(nameof(nanoMic));
            this.decoder = decoder ?? throw new ArgumentNullException(nameof(decoder));
        }

        // ------------------------------------------------------------

        public void SetMaxSpeedMode(bool enabled)
        {
            runAsFastAsPossible = enabled;
        }

        public void SetIntervalMode(int ms)
        {
            runAsFastAsPossible = false;
            // Intervals of zero or less are raised to 1 ms, and choosing an interval always turns
            // max-speed mode off.
            intervalMs = Math.Max(1, ms);
        }

        public void SetSamplesPerBatch(int samples)
        {
            samplesPerBatch = Math.Max(1, samples);
        }

        // ------------------------------------------------------------

        public void Start(ProtocolType protocol)
        {
            if (IsRunning)
                return;

            cancelSource = new CancellationTokenSource();
            // TickCount64 counts milliseconds, so dividing by 1000 gives seconds; sample times are
            // measured from this point.
            startTimestamp = Environment.TickCount64 / 1000.0;
            lastBatchTime = 0.0;

            samplingTask = Task.Run(
                () => SamplingLoop(protocol, cancelSource.Token)
            );
        }

        /// <summary>
        /// OnStopped fires on every call, even when nothing is running. Wait returns after at most
        /// one second whether or not the loop has ended, and any exception it raises is swallowed.
        /// </summary>
        public void Stop()
        {
            if (!IsRunning)
            {
                OnStopped?.Invoke();
                return;
            }

            cancelSource.Cancel();

            try
            {
                samplingTask?.Wait(1000);
            }
            catch
            {
            }

            OnStopped?.Invoke();
        }

        // ------------------------------------------------------------

        private void SamplingLoop(
            ProtocolType protocol,
            CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                try
                {
                    if (!nanoMic.IsAlive)
                        throw new Exception("NanoMIC disconnected.");

                    int byteCount =
                        nanoMic.ReadUUTPositionBuffer(
                            samplesPerBatch,
                            out byte[] buf
                        );

                    // The continue skips the interval sleep at the bottom of the loop, so an empty
                    // read is retried at once.
                    if (byteCount <= 0)
                        continue;

                    int sampleCount = byteCount / 4;

                    if (sampleCount <= 0)
                        continue;

                    List<DecodedSample> batch =
                        new List<DecodedSample>(sampleCount);

                    double now =
                        Environment.TickCount64 / 1000.0 -
                        startTimestamp;

                    // Samples in a batch get times spread evenly over the span since the previous
                    // read, the last one at the read time. Four samples read at 2.0 s after a read
                    // at 1.0 s get 1.25, 1.5, 1.75 and 2.0.
                    double dt = (now - lastBatchTime) / sampleCount;

                    for (int i = 0; i < sampleCount; i++)
                    {
                        // BitConverter reads each 4-byte word in host byte order.
                        uint raw =
                            BitConverter.ToUInt32(buf, i * 4);

                        double t =
                            lastBatchTime + (i + 1) * dt;

                        DecodedSample sample =
                            decoder.Decode(
                                raw,
                                protocol,
                                t
                            );

                        batch.Add(sample);
                    }

                    lastBatchTime = now;

                    OnSamplesAvailable?.Invoke(batch);
                }
                catch (Exception ex)
                {
                    // Any failure, including a closed port, is reported only as a message, and the
                    // loop keeps going until it is cancelled.
                    OnError?.Invoke(ex.Message);
                }

                if (!runAsFastAsPossible)
                    Thread.Sleep(intervalMs);
            }
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
