/*
 * Stand-in for the AAComm library's CommAPI (replaces the vendor's AAComm.Services.CommAPI). The
 * vendor library is not part of this build, so no connection is ever made: TestConnection and
 * Connect answer MCC_NotAvailable, and Send answers every command with an error reply.
 */
using AAComm.Shared;

namespace AAComm.Services
{
    public class CommAPI
    {
        public static void StartAACommServer(string arguments)
        {
        }

        public ConnectResult TestConnection(ConnectionData connection, bool showDialog) => ConnectResult.MCC_NotAvailable;

        public ConnectResult Connect(ConnectionData connection, bool showDialog) => ConnectResult.MCC_NotAvailable;

        public void Send(AACommMessage message)
        {
            message.Callback?.Invoke(this, new AACommEventArgs
            {
                MsgSent = message.Command,
                MsgReceived = "not connected",
                IsError = true,
            });
        }

        public void Disconnect()
        {
        }

        public void CloseAACommServer(bool force)
        {
        }
    }
}
