/*
 * Keeps one ManagedSerialPort per port name for the whole process and counts the holders of each.
 * Every Connect returns a new SerialPortHandle. Release is called from a handle's Dispose; it
 * lowers the count, and at zero it disposes the port and removes it. All dictionary and count
 * changes run under one lock.
 */
using Communication;
using System.IO.Ports;

namespace CommunicationLayer.SerialPortUSB
{
    public class SerialPortManager
    {
        private static readonly Lazy<SerialPortManager> instance =
            new Lazy<SerialPortManager>(() => new SerialPortManager());

        public static SerialPortManager Instance => instance.Value;

        private readonly Dictionary<string, ManagedSerialPort> ports =
            new Dictionary<string, ManagedSerialPort>();

        private readonly object lockObj = new object();

        private SerialPortManager()
        {
        }

        public ISerialPortHandle Connect(
            string portName,
            int baudRate = 115200,
            Parity parity = Parity.None)
        {
            lock (lockObj)
            {
                // An existing entry is reused as it is, so baudRate and parity only take effect on
                // the first Connect for a name. Lookups use the dictionary's default
                // case-sensitive comparer, so names that differ only in case get separate entries.
                if (!ports.TryGetValue(portName, out ManagedSerialPort? p))
                {
                    p = new ManagedSerialPort(portName, baudRate, parity);
                    ports[portName] = p;
                }

                p.IncrementReference();

                return new SerialPortHandle(p, portName);
            }
        }

        public void Release(string portName)
        {
            lock (lockObj)
            {
                if (ports.TryGetValue(portName, out ManagedSerialPort? p))
                {
                    p.DecrementReference();

                    if (p.ReferenceCount <= 0)
                    {
                        p.Dispose();
                        ports.Remove(portName);
                    }
                }
            }
        }
    }
}
