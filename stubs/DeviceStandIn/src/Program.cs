/*
 * Device stand-in (stubs/DeviceStandIn): replaces a real Quadro encoder on a USB serial port, and a
 * real NanoMIC box with a Quadro encoder behind it, with simulated ones on two Linux
 * pseudo-terminals. It prints both port names; the back end reaches them through its real serial
 * code:
 *   ncp/setncp/{clientId}/Quadro_NCP, then ncp/connect/{clientId}/{port}
 * with a printed port (e.g. /dev/pts/3). The back end takes the NanoMIC port for a NanoMIC when
 * its environment names it (DEVICEDETECTOR_EXTRA_DEVICES=<port>=03EB:2404, as printed); then the
 * operationalmode routes work on that client. Runs until Ctrl+C.
 */
using DeviceStandIn;

using var line = new SerialLine();
Console.WriteLine("Quadro encoder stand-in on port: " + line.PortName);
using var nanoMicLine = new SerialLine(new NanoMicSimulator());
Console.WriteLine("NanoMIC stand-in on port: " + nanoMicLine.PortName);
Console.WriteLine("  start the back end with DEVICEDETECTOR_EXTRA_DEVICES=" + nanoMicLine.PortName + "=03EB:2404 to use it");
var stop = new ManualResetEventSlim();
Console.CancelKeyPress += (_, e) => { e.Cancel = true; stop.Set(); };
stop.Wait();
