/*
 * Lets one holder use a serial port that SerialPortManager shares. Dispose hands this holder's
 * reference back to the manager.
 */
using System.IO.Ports;

namespace CommunicationLayer.SerialPortUSB
{
    public class SerialPortHandle : ISerialPortHandle
    {
        private readonly Communication.ManagedSerialPort managedPort;
        private readonly string portName;
        private bool disposed;

        public SerialPortHandle(
            Communication.ManagedSerialPort managedPort,
            string portName)
        {
            this.managedPort = managedPort;
            this.portName = portName;
        }

        public SerialPort Port => managedPort.Port;

        public bool IsOpen => managedPort.Port?.IsOpen ?? false;

        public void Dispose()
        {
            // The flag makes Dispose run only once, so a second call does not release the shared
            // port again.
            if (!disposed)
            {
                SerialPortManager.Instance.Release(portName);
                disposed = true;
            }
        }
    }
}
