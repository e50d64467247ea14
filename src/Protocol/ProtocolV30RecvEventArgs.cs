/*
 * Carries the outcome of a ProtocolV30Model reply: a success flag, the received command, and the
 * decoded device type, version and UID.
 */
using System;

namespace Protocol
{
    public class ProtocolV30RecvEventArgs : EventArgs
    {
        public bool Result;

        public ProtocolV30Model.Cmd RecvCmd { get; set; }

        public string DeviceType { get; set; }

        public string Version { get; set; }

        public string Uid { get; set; }   

        public ProtocolV30RecvEventArgs(bool result)
        {
            Result = result;
        }
    }
}
