/*
 * Reads CR-terminated barcode lines from a serial port on a background task and reports them
 * through events. Start always calls Stop first, opens the port and launches ReadLoop. ReadLoop
 * blocks on ReadLine until Stop cancels the token and closes the port. That close makes the
 * pending read throw, which the loop treats as a normal shutdown. Failures are reported through
 * OnError and are not thrown.
 */
using System.IO.Ports;

namespace BusinessLogicLayer.Devices
{
    /// <summary>
    /// Reads barcode strings from a serial-port barcode scanner (lines terminated with CR).
    /// Decoded strings are raised on a thread-pool thread via <see cref="OnBarcodeScanned"/>;
    /// subscribers must marshal to UI themselves.
    /// </summary>
    public class BarcodeScannerController : IDisposable
    {
        /// <summary>
        /// Start replaces these three fields together, and Stop sets them back to null.
        /// </summary>
        private SerialPort port;
        private CancellationTokenSource cancelSource;
        private Task readTask;

        /// <summary>
        /// Scanner is considered running while the serial port reports itself as open.
        /// </summary>
        public bool IsRunning => port != null && port.IsOpen;

        /// <summary>
        /// Fires on the serial reader thread for every line terminated with CR by the scanner.
        /// Subscribers must NOT block - hand off to the UI thread via Invoke and return immediately.
        /// </summary>
        public event Action<string> OnBarcodeScanned;

        public event Action<string> OnError;

        /// <summary>
        /// Opens the COM port and starts a background read loop. Returns false if the port could not be opened.
        /// </summary>
        public bool Start(string comPort, int baud = 9600)
        {
            try
            {
                // Stopping first means a repeated Start closes the old port and ends the old loop
                // before the new port opens.
                Stop();

                port = new SerialPort(comPort, baud)
                {
                    Parity = Parity.None,
                    StopBits = StopBits.One,
                    DataBits = 8,
                    Handshake = Handshake.None,
                    NewLine = "\r"
                };

                port.Open();

                cancelSource = new CancellationTokenSource();
                readTask = Task.Run(() => ReadLoop(cancelSource.Token));

                return true;
            }
            catch (Exception ex)
            {
                // If Open throws, the port object stays assigned but closed, so IsRunning is false
                // and the next Stop disposes it.
                OnError?.Invoke($"BarcodeScanner start failed: {ex.Message}");
                return false;
            }
        }

        private void ReadLoop(CancellationToken token)
        {
            try
            {
                while (!token.IsCancellationRequested)
                {
                    // The local copy keeps the open check and ReadLine on the same instance while
                    // Stop may set the field to null.
                    SerialPort currentPort = port;
                    if (currentPort is null || !currentPort.IsOpen) break;

                    string line = currentPort.ReadLine();
                    // A line that arrives while Stop is running is dropped rather than raised.
                    if (token.IsCancellationRequested) break;

                    if (!string.IsNullOrWhiteSpace(line))
                    {
                        OnBarcodeScanned?.Invoke(line.Trim());
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions after cancellation or port closure end the loop silently. Any other
                // exception is reported once, and the loop is not restarted.
                if (token.IsCancellationRequested) return;

                // Port closed during ReadLine - expected during Stop.
                if (port is null || !port.IsOpen) return;

                OnError?.Invoke($"BarcodeScanner read error: {ex.Message}");
            }
        }

        public void Stop()
        {
            try
            {
                cancelSource?.Cancel();

                if (port != null)
                {
                    try { port.Close(); } catch { }
                    port.Dispose();
                }

                // Stop waits at most 200 ms for the loop. A loop still blocked after that is left
                // to end on its own.
                try { readTask?.Wait(200); } catch { }
            }
            finally
            {
                port = null;
                cancelSource?.Dispose();
                cancelSource = null;
                readTask = null;
            }
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
