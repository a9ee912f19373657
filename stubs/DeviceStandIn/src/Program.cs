/*
 * Device stand-in (stubs/DeviceStandIn): replaces a real Quadro encoder on a USB serial port with a
 * simulated one on a Linux pseudo-terminal. It prints the port name to connect to; the back end
 * reaches it through its real serial code:
 *   ncp/setncp/{clientId}/Quadro_NCP, then ncp/connect/{clientId}/{port}
 * with the printed port (e.g. /dev/pts/3). Runs until Ctrl+C.
 */
using DeviceStandIn;

using var line = new SerialLine();
Console.WriteLine("Quadro encoder stand-in on port: " + line.PortName);
var stop = new ManualResetEventSlim();
Console.CancelKeyPress += (_, e) => { e.Cancel = true; stop.Set(); };
stop.Wait();
