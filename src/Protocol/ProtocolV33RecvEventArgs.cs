/*
 * Carries one parsed V33 reply to listeners: the command received, the device type, version and
 * hex ID strings, and the Result flag. Only Result is set by the constructor; the rest stay unset
 * until a parser fills them.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using SeltaVia.Tool.Protocol;
using SeltaVia.Tool.Protocol.V33;

namespace Protocol
{
    public class ProtocolV33RecvEventArgs : EventArgs
    {
        //通用
        public ProtocolV33Model.Cmd RecvCmd { get; set; } //收到的命令
        //设备信息
        public string DeviceType { get; set; }//设备类型
        public string Version { get; set; }//版本号,x.x.x.x
        public string Uid { get; set; }//十六进制机器码,32bit
        //通信处理成功结果
        public bool Result;

        public ProtocolV33RecvEventArgs(bool result)
        {
            Result = result;
        }

    }
}
