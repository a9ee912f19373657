using System;
using System.IO.Ports;

namespace CommunicationLayer.SerialPortUSB
{
    /// <summary>
    /// Interface for a SerialPort handle.
    /// Provides a way to access and manage a serial port.
    /// </summary>
    public interface ISerialPortHandle : IDisposable
    {
        // Property to access the underlying SerialPort
        SerialPort Port { get; }
        
        // Property to check if the port is open
        bool IsOpen { get; }
    }

}
