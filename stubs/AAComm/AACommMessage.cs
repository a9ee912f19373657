/*
 * Stand-in for the AAComm library's message types (replaces the vendor's AAComm.AACommMessage and
 * AACommEventArgs): a text command plus the callback that receives the drive's reply.
 */
namespace AAComm
{
    public class AACommEventArgs : EventArgs
    {
        public string MsgSent { get; set; }
        public string MsgReceived { get; set; }
        public bool IsError { get; set; }
    }

    public class AACommMessage
    {
        public AACommMessage(Action<object, AACommEventArgs> callback, string command)
        {
            Callback = callback;
            Command = command;
        }

        public Action<object, AACommEventArgs> Callback { get; }
        public string Command { get; }
    }
}
