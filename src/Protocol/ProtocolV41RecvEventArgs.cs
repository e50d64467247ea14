/*
 * Carries the outcome of a V41 reply: a success flag given at construction, plus the received
 * command and parsed device details.
 */
using System;

namespace Protocol
{
    public class ProtocolV41RecvEventArgs : EventArgs
    {
        public bool Result;
        public ProtocolV41Model.Cmd RecvCmd { get; set; }
        public string DeviceType { get; set; }
        public string Version { get; set; }
        public string DevName { get; set; }
        public ProtocolV41RecvEventArgs(bool result)
        {
            Result = result;
        }
    }
}
