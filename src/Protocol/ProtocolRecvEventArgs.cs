/*
 * Carries the outcome of a received frame: a success flag given at construction, a
 * ProtocolV20Model command, and optional device type, version and Uid strings.
 */
using System;

namespace Protocol
{
    public class ProtocolRecvEventArgs : EventArgs
    {
        public bool Result;
        public ProtocolV20Model.Cmd RecvCmd { get; set; }
        public string? DeviceType { get; set; }
        public string? Version { get; set; }
        public string? Uid { get; set; }
        public ProtocolRecvEventArgs(bool result)
        {
            Result = result;
        }
    }
}
