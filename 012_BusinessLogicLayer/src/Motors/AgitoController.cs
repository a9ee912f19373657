/*
 * Wraps one AAComm CommAPI session to a motor drive on a serial port and turns each operation into
 * a text command sent through it. Connect tests the link and then opens it. After that, every
 * command goes through SendCmd, which takes the shared lock and sends with a callback that only
 * reports error replies through OnError. Reads send a query and block on a TaskCompletionSource
 * that the reply callback fills. IsConnected and IsMotorOn are kept by these methods and are not
 * read back from the drive, and the motion methods enable the motor themselves when the flag says
 * it is off.
 */
using AAComm;
using AAComm.Services;
using AAComm.Shared;
using System;
using System.Diagnostics;
using System.IO.Ports;
using System.Threading;
using System.Threading.Tasks;

namespace BusinessLogicLayer.Motors 
{
    public class AgitoController : IDisposable
    {
        private readonly CommAPI api = new CommAPI();
        /// <summary>
        /// Serializes sends. ReadInt holds it only while queuing its query. EnsureAutoPhasing holds
        /// it for its whole run, so any other thread's send or read waits until phasing ends, which
        /// can take minutes.
        /// </summary>
        private readonly object sync = new object();

        private ConnectionData connection;

        public bool IsConnected { get; private set; }
        /// <summary>
        /// Set only by this class, after an enable or disable command was sent without an
        /// exception; the drive is never asked for its enabled state.
        /// </summary>
        public bool IsMotorOn { get; private set; }

        /// <summary>
        /// Raised for failed connects, error replies to fire-and-forget commands, exceptions
        /// swallowed by MotorOn, MotorOff, StopMotion, SetParameters, Begin and Disconnect, and the
        /// ZeroPositionAtStartup warning. Nothing is raised when no handler is attached.
        /// </summary>
        public event Action<Exception> OnError;

        // ---------------- CONNECT ----------------
        public bool Connect(
            string portName,
            int baud = 115200,
            Parity parity = Parity.None,
            int dataBits = 8,
            StopBits stopBits = StopBits.One)
        {
            // Either step failing, or any exception, returns false with the reason passed to
            // OnError. IsConnected becomes true only after both TestConnection and Connect return
            // MCC_OK.
            try
            {
                connection = new ConnectionData
                {
                    ControllerType = 5,
                    CommChannelType = ChannelType.RS232,
                    Rs232_PortName = portName,
                    Rs232_BaudRate = baud,
                    Rs232_Parity = parity,
                    Rs232_DataBits = dataBits,
                    Rs232_StopBit = stopBits
                };

                CommAPI.StartAACommServer("");
                ConnectResult test = api.TestConnection(connection, false);

                if (test != ConnectResult.MCC_OK)
                {
                    OnError?.Invoke(
                        new InvalidOperationException($"Agito TestConnection failed: {test}")
                    );
                    return false;
                }

                ConnectResult conn = api.Connect(connection, false);

                if (conn != ConnectResult.MCC_OK)
                {
                    OnError?.Invoke(
                        new InvalidOperationException($"Agito Connect failed: {conn}")
                    );
                    return false;
                }

                IsConnected = true;
                return true;
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex);
                return false;
            }
        }

        /**
                * @brief Ensures auto-phasing is completed for the Agito motor controller.
                *
                * This method stops any motion, disables motor power, checks the current
                * commutation status, and starts auto-phasing if it has not been completed.
                * It monitors the status until auto-phasing is successful or a timeout occurs.
                *
                * @param timeoutMs Maximum time in milliseconds to wait for auto-phasing (default: 120,000 ms).
                */
        public void EnsureAutoPhasing(int timeoutMs = 120_000)
        {
            if (!IsConnected)
                throw new InvalidOperationException("Agito not connected");

            lock (sync)
            {
                // 0) ensure idle + motor off
                api.Send(new AACommMessage(OnAnyReplyReceived, "AStop"));
                api.Send(new AACommMessage(OnAnyReplyReceived, "AMotorOn=0"));
                // The flag is cleared here, so after phasing the motor is off and must be enabled
                // again. StartJog and MoveRelativeAndWait do that themselves, while
                // PrepareRelativeMotion throws instead.
                this.IsMotorOn = false;
                Thread.Sleep(200);

                // 1) read current status first
                int st = ReadInt_NoLock("AComtStatus[1]", timeoutMs: 2000);

                // 100/200 = OK
                if (st == 100 || st == 200)
                    return;

                // 2) start auto-phasing
                api.Send(new AACommMessage(OnAnyReplyReceived, "AComtMode[1]=0"));   // reinit
                // The phasing commands are sent once and the loop below only polls. A drive
                // already at status 100 or 200 returned earlier, so ASave was never sent for it.
                api.Send(new AACommMessage(OnAnyReplyReceived, "AComtMode[5]=1282")); // start AA once

                var sw = Stopwatch.StartNew();
                // Each poll can block for up to 5000 ms and is followed by a 300 ms pause, so the
                // total time can exceed timeoutMs by several seconds. A poll that times out or
                // gets an error reply throws out of the loop rather than retrying.
                while (sw.ElapsedMilliseconds < timeoutMs)
                {
                    st = ReadInt_NoLock("AComtStatus[1]", timeoutMs: 5000);

                    if (st == 100 || st == 200)
                    {
                        api.Send(new AACommMessage(OnAnyReplyReceived, "ASave"));
                        Thread.Sleep(300);
                        return;
                    }

                    // A status that is zero or positive but not 100 or 200 keeps the loop polling;
                    // any negative value aborts at once.
                    if (st < 0)
                        throw new InvalidOperationException($"Auto-phasing failed. ComtStatus[1]={st}");

                    Thread.Sleep(300);
                }

                throw new TimeoutException("Auto-phasing timeout (ComtStatus[1] did not reach 100).");
            }
        }

        /// <summary>
        /// Callback for commands whose reply carries no data. Successful replies are ignored and
        /// only error replies reach OnError, with "(null)" standing in for a missing text.
        /// </summary>
        private void OnAnyReplyReceived(object sender, AACommEventArgs e)
        {
            var sent = e.MsgSent ?? "(null)";
            var recv = e.MsgReceived ?? "(null)";

            if (e.IsError)
                OnError?.Invoke(
                    new InvalidOperationException($"Agito error. Sent='{sent}', Reply='{recv}'")
                );
        }

        /// <summary>
        /// Unlike ReadInt, this skips the connection check and does not take sync. It runs inside
        /// EnsureAutoPhasing's lock, so the wait for the reply happens while that lock is held.
        /// </summary>
        private int ReadInt_NoLock(string cmd, int timeoutMs = 2000)
        {
            var tcs = new TaskCompletionSource<int>(
                TaskCreationOptions.RunContinuationsAsynchronously
            );

            api.Send(new AACommMessage((sender, e) =>
            {
                if (e.IsError)
                {
                    tcs.TrySetException(
                        new Exception($"ERR reply for '{e.MsgSent}': {e.MsgReceived}")
                    );
                    return;
                }

                // The reply must be plain integer text; "12.0" or an empty reply faults the task.
                // The TrySet calls keep a repeated callback from throwing.
                if (int.TryParse(e.MsgReceived, out int val))
                    tcs.TrySetResult(val);
                else
                    tcs.TrySetException(
                        new Exception($"Invalid int reply for '{e.MsgSent}': '{e.MsgReceived}'")
                    );
            }, cmd));

            // A faulted task makes Wait throw an AggregateException that wraps the error above,
            // not that exception itself. Only a missing reply gives TimeoutException, and ReadInt
            // behaves the same way.
            if (!tcs.Task.Wait(timeoutMs))
                throw new TimeoutException("Timeout waiting for " + cmd);

            return tcs.Task.Result;
        }

        public void Send(string cmd)
        {
            SendCmd(cmd);
        }

        /// <summary>
        /// MotorOn reports failures only through OnError, so the jog commands are still sent if
        /// enabling failed. ABegin has to come last, after mode, speed, acceleration and
        /// deceleration are set.
        /// </summary>
        public void StartJog(int speed, int accel, int decel)
        {
            if (!IsConnected)
                throw new InvalidOperationException("Agito not connected");

            // Must be velocity mode
            if (!IsMotorOn)
                this.MotorOn();

            SendCmd("AMotionMode=0");   // velocity
            SendCmd($"ASpeed={speed}");
            SendCmd($"AAccel={accel}");
            SendCmd($"ADecel={decel}");
            SendCmd("ABegin");
        }

        public void StopJog()
        {
            // Keep it simple: stop motion, keep drive enabled
            this.StopMotion();
        }

        public void ZeroPositionAtStartup(bool verify = true)
        {
            if (!IsConnected)
                throw new InvalidOperationException("Agito not connected");

            // Safe: stop motion and disable motor while setting reference
            SendCmd("AStop");
            System.Threading.Thread.Sleep(50);
            SendCmd("AMotorOn=0");
            IsMotorOn = false;
            System.Threading.Thread.Sleep(100);

            // Try common zeroing/preset options
            TryPreset("APresetPos=0");
            // Each candidate command is sent regardless of the others; any the drive rejects only
            // shows up as an OnError call through OnAnyReplyReceived.
            TryPreset("ASetPos=0");
            TryPreset("APosPreset=0");
            TryPreset("ARefPos=0");

            // Some controllers use an offset command:
            TryPreset("APosOfst=0");
            TryPreset("AOffsetPos=0");

            if (verify)
            {
                try
                {
                    int p = ReadInt("APos", 2000);
                    // A position more than 100 counts from zero raises an OnError warning without
                    // throwing, and a failed read is ignored.
                    if (Math.Abs(p) > 100)
                        OnError?.Invoke(new Exception($"ZeroPositionAtStartup: APos is {p} (may be normal if preset affects reference counter only)."));
                }
                catch { /* ignore */ }
            }
        }

        private void TryPreset(string cmd)
        {
            SendCmd(cmd);
        }

        public int ReadInTargetStat(int timeoutMs = 2000)
        {
            return ReadInt("AInTargetStat", timeoutMs);
        }

        // ---------------- DISCONNECT ----------------

        public void Disconnect()
        {
            try
            {
                // Calling this while not connected does nothing and is not an error. The stop and
                // disable sends are best effort, each followed by a 100 ms pause before the link
                // is dropped.
                if (!IsConnected)
                    return;

                // Best-effort stop & disable
                try { SendCmd("AStop"); } catch { }
                Thread.Sleep(100);
                try { SendCmd("AMotorOn=0"); } catch { }
                Thread.Sleep(100);

                api.Disconnect();
                api.CloseAACommServer(false);

                // The flags are cleared only after both API calls return; if either throws, they
                // stay true and the exception goes to OnError.
                IsConnected = false;
                IsMotorOn = false;
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex);
            }
        }

        private void SendCmd(string cmd)
        {
            if (!IsConnected)
                throw new InvalidOperationException("Agito not connected");

            lock (sync)
            {
                api.Send(new AACommMessage(OnAnyReplyReceived, cmd));
            }
        }

        private int ReadInt(string cmd, int timeoutMs = 2000)
        {
            if (!IsConnected)
                throw new InvalidOperationException("Agito not connected");

            var tcs = new TaskCompletionSource<int>(
                TaskCreationOptions.RunContinuationsAsynchronously
            );

            // The lock covers only the send, so other commands can go out while this thread waits
            // for the reply.
            lock (sync)
            {
                api.Send(new AACommMessage((sender, e) =>
                {
                    if (e.IsError)
                    {
                        tcs.TrySetException(new InvalidOperationException($"Agito read error. Sent='{e.MsgSent}', Reply='{e.MsgReceived}'"));
                        return;
                    }

                    if (int.TryParse(e.MsgReceived, out int v))
                        tcs.TrySetResult(v);
                    else
                        tcs.TrySetException(new FormatException($"Agito reply not int. Sent='{e.MsgSent}', Reply='{e.MsgReceived}'"));
                }, cmd));
            }

            if (!tcs.Task.Wait(timeoutMs))
                throw new TimeoutException($"Timeout waiting for '{cmd}'");

            return tcs.Task.Result;
        }

        public int GetPositionOnce(int timeoutMs = 2000)
        {
            return ReadInt("APos", timeoutMs);
        }

        public void MotorOn()
        {
            try
            {
                SendCmd("AMotorOn=1");
                // The flag becomes true once the send succeeds; if SendCmd throws, it is left
                // unchanged and the exception goes to OnError.
                IsMotorOn = true;
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex);
            }
        }

        public void MotorOff()
        {
            try
            {
                // AStop goes first; if it throws, the disable is not sent and IsMotorOn keeps its
                // value.
                SendCmd("AStop");
                SendCmd("AMotorOn=0");
                IsMotorOn = false;
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex);
            }
        }

        public void StopMotion()
        {
            try
            {
                SendCmd("AStop");
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex);
            }
        }

        public void SetParameters(int speed, int accel, int decel, bool forceMotorOff = true)
        {
            try
            {
                // With the default forceMotorOff the motor ends up disabled, so the next StartJog
                // or MoveRelativeAndWait enables it again. Neither a motion mode nor ABegin is
                // sent here.
                if (forceMotorOff)
                {
                    MotorOff();
                    Thread.Sleep(100);
                }

                SendCmd($"ASpeed={speed}");
                SendCmd($"AAccel={accel}");
                SendCmd($"ADecel={decel}");
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex);
            }
        }

        public void Begin()
        {
            try
            {
                SendCmd("ABegin");
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex);
            }
        }

        public void PrepareRelativeMotion()
        {
            if (!IsConnected)
                throw new InvalidOperationException("Agito not connected");

            if (!IsMotorOn)
                throw new InvalidOperationException("Motor is OFF");

            SendCmd("AMotionMode=1");
        }

        public void MoveRelativeAndWait(int delta, CancellationToken ct = default)
        {
            // The enable happens before the zero check, so a zero delta still enables a motor that
            // is flagged as off.
            if (!IsMotorOn)
                MotorOn();

            if (delta == 0)
                return;

            SendCmd("AMotionMode=1");
            SendCmd($"ARelTrgt={delta}");
            SendCmd("ABegin");

            // Starting at -1 guarantees at least one poll. The loop ends only when AInTargetStat
            // reads 4, throws on 0, and keeps polling on any other value.
            int status = -1;
            const int intarget = 4;

            int readErrors = 0;

            while (status != intarget)
            {
                // Cancellation and exceptions end only the waiting; no AStop is sent, so the move
                // started above may still be running.
                ct.ThrowIfCancellationRequested();

                try
                {
                    status = ReadInt("AInTargetStat");
                    readErrors = 0; // reset on success
                }
                catch (TimeoutException)
                {
                    // Only consecutive timeouts count: ten in a row, at up to 2000 ms each, give
                    // up after about 20 s, and any successful read resets the count. Error replies
                    // arrive as AggregateException and are not caught here.
                    readErrors++;
                    if (readErrors >= 10)
                        throw new TimeoutException(
                            "Controller not responding while waiting for move completion.");
                }

                if (status == 0)
                    throw new InvalidOperationException("Motor OFF during move");

                Thread.Sleep(10);
            }
        }



        // -------------------------------------------------

        public void Dispose()
        {
            Disconnect();
        }

        public bool IsAgitoMotorOn()
        {
            return IsMotorOn;
        }

        /// <summary>
        /// Moves the motor to the shortest path to reference position (APos = 0 modulo one revolution).
        /// </summary>
        public void GoToZeroPosition(int countsPerRev = 6297600, CancellationToken ct = default)
        {
            if (countsPerRev <= 0)
                throw new ArgumentOutOfRangeException(nameof(countsPerRev));

            int pos = ReadInt("APos");
            // The double modulo maps negative positions into 0..countsPerRev-1. For example, with
            // countsPerRev 1000 and pos -250, rem is 750.
            int rem = ((pos % countsPerRev) + countsPerRev) % countsPerRev;
            if (rem == 0)
                return;

            int deltaForward = -rem;          // move backward
            int deltaBackward = countsPerRev - rem; // move forward

            // Continuing that example, deltaForward is -750 and deltaBackward is 250, so +250 is
            // chosen. At exactly half a revolution (rem 500) the tie picks -500.
            int chosen = (Math.Abs(deltaForward) <= Math.Abs(deltaBackward)) ? deltaForward : deltaBackward;

            MoveRelativeAndWait(chosen, ct);
        }
    }
}
