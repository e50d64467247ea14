/*
 * Parses a hex command byte and space-separated hex data bytes from bound text properties, packs
 * them into a frame, logs it and sends it over a serial port. It also turns each port reply into a
 * pass/fail event. SendCommand reports input and port problems as a returned status string instead
 * of throwing. Replies run from the port's AckEvent through PortAckEventHandler into RecvDataParse
 * and out through RecvResultEvent. Both directions append hex dumps to LogText, marked T>>> for
 * sent frames and R<<< for received ones.
 */
using Protocol;
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using SeltaVia.Tool.Protocol;

/*
 外部调用接口
public string SendCommand()
public CmdProtocolRecvEventArgs RecvDataParse(byte[] data)
*/
namespace CmdTool
{
    /// <summary>
    /// CMD通信数据类
    /// </summary>
    public class CmdProtocolRecvEventArgs : EventArgs
    {
        /// <summary>
        /// Stays false unless a reply parses. Info is never set by the code here, so handlers see
        /// null.
        /// </summary>
        public bool Result = false;
        public string Info = null;

        public CmdProtocolRecvEventArgs(bool result)
        {
            Result = result;
        }
    }

    public partial class CmdProtocolModel : ObservableObject
    {
        /// <summary>
        /// 接收指令的回复信息
        /// </summary>
        public EventHandler<CmdProtocolRecvEventArgs> RecvResultEvent = null;

        ComPort _port = null;
        /// <summary>
        /// The attribute generates the notifying properties CmdText, DataText and LogText from
        /// these fields. The defaults give command byte 0x41 with one data byte 0x01.
        /// </summary>
        [ObservableProperty]
        private string cmdText = "41";
        [ObservableProperty]
        private string dataText = "01";
        [ObservableProperty]
        private string logText = "";

        public CmdProtocolModel(ComPort port)
        {
            _port = port;
            _port.AckEvent = PortAckEventHandler;      //串口接收响应
        }

        /// <summary>
        /// 串口接收处理
        /// </summary>
        /// <param name="portRecvArg"></param>
        private void PortAckEventHandler(object sender, ComPortAckArgs portRecvArg)
        {
            //参数定义
            CmdProtocolRecvEventArgs recvArg = new CmdProtocolRecvEventArgs(false);

            //正常接收响应
            if (portRecvArg.Result == ComPortAckArgs.ResultEnum.SUCCESS)
            {
                //空数据
                if (portRecvArg.Data == null)
                {
                    // Every branch raises RecvResultEvent exactly once. A failed port result or a
                    // null payload both report Result false.
                    RecvResultEvent?.Invoke(this, recvArg);
                    return;
                }

                //解析成功
                recvArg = RecvDataParse(portRecvArg.Data);
                RecvResultEvent?.Invoke(this, recvArg);
            }
            else//响应失败
            {
                RecvResultEvent?.Invoke(this, recvArg);
            }

            return;
        }


        /// <summary>
        /// 发送指令
        /// </summary>
        /// <returns></returns>
        public string SendCommand()
        {
            //指令输入检查
            byte cmd;
            try
            {
                if (string.IsNullOrEmpty(CmdText))
                {
                    return "命令错误";
                }
                // Spaces are stripped first, so "4 1" reads as 0x41. Text that is not hex, or a
                // value above FF, throws and is reported as a command error.
                cmd = Convert.ToByte(CmdText.Replace(" ", ""), 16);
            }
            catch
            {
                return "命令错误";
            }

            //数据检查
            byte[] data = null;
            try
            {
                if (string.IsNullOrEmpty(DataText))
                {
                    //空数据
                }
                else
                {
                    // Blank entries are dropped, so "01  02" gives two bytes and an all-space text
                    // gives none. With none, data stays null and the frame is packed without a
                    // payload.
                    string[] byteTexts = DataText.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    int len = byteTexts.Length;

                    //空数据
                    if (len <= 0)
                    {

                    }
                    else
                    {
                        data = new byte[len];

                        for (int i = 0; i < len; i++)
                        {
                            // A single token that is not hex or does not fit a byte, such as
                            // "1FF", aborts the whole send with a data error before anything is
                            // logged.
                            data[i] = Convert.ToByte(byteTexts[i], 16);
                        }
                    }
                }
            }
            catch
            {
                return "数据错误";
            }

            //打包指令
            byte[] sendData;
            if (data == null)     //不含数据
            {
                sendData = Command.Pack(cmd);
            }
            else               //含数据
            {
                sendData = Command.Pack(cmd, data);
            }

            // The frame is logged before the port check, so a send that then fails with a port
            // error still appears in the log. BitConverter gives "41-01", which is shown as "41
            // 01".
            LogText += "T>>>:";
            LogText += BitConverter.ToString(sendData).Replace("-", " ");
            LogText += "\r\n";
            //发送数据
            if (_port == null)
            {
                return "串口错误";
            }

            // A false return from SendAck, called with 500 as its second argument, is reported the
            // same way as a missing port.
            if(!_port.SendAck(sendData, 500))
            {
                return "串口错误";
            }

            return "发送完成";
        }


        public CmdProtocolRecvEventArgs RecvDataParse(byte[] data)
        {
            CmdProtocolRecvEventArgs recvEventArgs = new CmdProtocolRecvEventArgs(false);

            //模块协议解析
            Command recvcmd = Command.Unpack(data);
            if (recvcmd == null)
            {
                return recvEventArgs;
            }


            // The whole received frame is logged, not just its payload, and only when Unpack
            // accepts it. A rejected frame leaves no log line and Result false.
            LogText += "R<<<:";
            LogText += BitConverter.ToString(data).Replace("-", " ");
            LogText += "\r\n";
            recvEventArgs.Result = true;

            return recvEventArgs;
        }
    }
}
