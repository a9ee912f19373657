/*
 * Shares one opened SerialPort among several users and counts how many hold it. The constructor
 * opens the port immediately with a 200 ms write timeout, so an Open failure surfaces as an
 * exception from new. Increment and decrement run under refLock so concurrent updates are not
 * lost. Dispose closes and disposes the port without consulting ReferenceCount.
 */
using System;
using System.IO.Ports;

namespace Communication
{
    /// <summary>
    /// Wrapper around a SerialPort instance that adds reference counting
    /// for shared use across multiple components.
    /// Automatically opens the port on creation and closes it when disposed.
    /// Enables safe sharing of a single port between NanoMIC, Encoder, and scanner.
    /// </summary>
    public class ManagedSerialPort : IDisposable
    {
        public SerialPort Port { get; private set; }

        public int ReferenceCount { get; private set; }

        private readonly object refLock = new();

        public ManagedSerialPort(string portName, int baudRate, Parity parity = Parity.None)
        {
            Port = new SerialPort(portName, baudRate, parity);
            Port.WriteTimeout = 200;
            Port.Open();
        }

        public void IncrementReference()
        {
            lock (refLock)
                ReferenceCount++;
        }

        public void DecrementReference()
        {
            lock (refLock)
                ReferenceCount--;
        }

        public void Dispose()
        {
            Port?.Close();
            Port?.Dispose();
        }
    }
}
