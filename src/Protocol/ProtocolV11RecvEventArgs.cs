/*
 * Carries the outcome of a received frame: a success flag given at construction, a
 * ProtocolV11Model command, and optional device type, version and Uid strings.
 */
using System;

namespace Protocol
{ 
    public class ProtocolV11RecvEventArgs : EventArgs
    {
        public bool Result;
        public ProtocolV11Model.Cmd RecvCmd { get; set; }
        public string? DeviceType { get; set; }
        public string? Version { get; set; }
        public string? Uid { get; set; }
        public ProtocolV11RecvEventArgs(bool result)
        {
            Result = result;
        }
    }
}
