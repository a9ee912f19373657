/*
 * Stand-in for the AAComm library's connection settings and result codes (replaces the vendor's
 * AAComm.Shared types). ChannelType lives here, not in the root namespace, so it does not clash
 * with Shared.Enums.ChannelType where both namespaces are imported.
 */
using System.IO.Ports;

namespace AAComm.Shared
{
    public enum ChannelType
    {
        RS232,
    }

    public enum ConnectResult
    {
        MCC_OK,
        /// <summary>
        /// The stand-in's answer: the vendor library, and so the drive, is not available.
        /// </summary>
        MCC_NotAvailable,
    }

    public class ConnectionData
    {
        public int ControllerType { get; set; }
        public ChannelType CommChannelType { get; set; }
        public string Rs232_PortName { get; set; }
        public int Rs232_BaudRate { get; set; }
        public Parity Rs232_Parity { get; set; }
        public int Rs232_DataBits { get; set; }
        public StopBits Rs232_StopBit { get; set; }
    }
}
