/*
 * Holds the outcome of one decoded reply for the V32 protocol, in the same shape as
 * ProtocolV31RecvEventArgs. Result comes from the constructor, RecvCmd takes a
 * ProtocolV32Model.Cmd code, and the string properties stay null until assigned.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SeltaVia.Tool.Protocol;
using SeltaVia.Tool.Protocol.V32;
using System;
using static Protocol.ProtocolV32Model;

namespace Protocol
{
    public class ProtocolV32RecvEventArgs : EventArgs
    {
        public ProtocolV32Model.Cmd RecvCmd { get; set; }
        public bool Result;

        /// <summary>
        /// Devtype:Ver.Build.Rervison
        /// </summary>
        public string DeviceType { get; set; }
        /// <summary>
        /// Ver.Build.Rervison
        /// </summary>
        public string Version { get; set; }

        public string Uid { get; set; }

        public ProtocolV32RecvEventArgs(bool result)
        {
            Result = result;
        }
    }
}
