/*
 * Drives a V41 module over a serial port. The Send methods pack a one-byte command, with a
 * register payload only for writes, and pass it to the port. Replies come back through the port's
 * AckEvent into PortAckEventHandler, are decoded by RecvDataParse and are reported through
 * RecvResultEvent. The five register values and the bind name live in notifying properties shared
 * by two paths: the write path reads them into its payload and the read-reply path overwrites
 * them. Loading, resetting and saving parameters are delegated to the ParamsZLA0811 object, which
 * is handed this model.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Linq;
using System.Text;
using SeltaVia.Tool.Protocol;
using SeltaVia.Tool.Protocol.V41;

/*
接口
public bool SendConnect()
public bool SendReadInfo()
public bool SendReset()
public bool SendReadReg()
public bool SendWriteReg()

//外界获取属性参数值
Baud
Bit
Parity
Stop
Mode
BindName

*/
namespace Protocol
{
    /// <summary>
    /// V41模块数据模型
    /// </summary>
    public partial class ProtocolV41Model : ObservableObject
    {
        /// <summary>
        ///V41模块数据事件 
        /// </summary>
        public EventHandler<ProtocolV41RecvEventArgs> RecvResultEvent = null;

        ComPort _port = null;                               //串口
        ParamsZLA0811 _Params = null;                       //终端模块参数
        /// <summary>
        /// Each reply code is its request code plus one; for example, CONNECT 0x11 is answered by
        /// CONNECT_ACK 0x12. RecvDataParse switches on these values.
        /// </summary>
        public enum Cmd : int                               //模块自定义通信指令
        {
            CONNECT = 0x11,
            CONNECT_ACK = 0x12,

            READ_INFO = 0x13,
            READ_INFO_ACK = 0x14,

            RESET = 0x15,
            RESET_ACK = 0x16,

            WRITE = 0x31,
            WRITE_ACK = 0x32,

            READ = 0x33,
            READ_ACK = 0x34,
        };

        /// <summary>
        /// The generated properties Baud, Bit, Parity, Stop and Mode hold the five register bytes
        /// in payload order. DevName is filled from a connect reply, and BindName is used only when
        /// Mode is 1.
        /// </summary>
        [ObservableProperty]
        private byte baud;
        [ObservableProperty]
        private byte bit;
        [ObservableProperty]
        private byte parity;
        [ObservableProperty]
        private byte stop;
        [ObservableProperty]
        private byte mode;
        [ObservableProperty]
        private string devName;
        [ObservableProperty]
        private string bindName;

        public ProtocolV41Model(ComPort port, ParamsZLA0811 V41params)
        {
            _port = port;       //串口
            _port.AckEvent = PortAckEventHandler;      //串口接收响应
            _Params = V41params;//响应参数
            // _Params has to be assigned on the line above before this call, since UpdataParams
            // goes straight through it.
            UpdataParams();     //更新参数
        }

        /// <summary>
        /// 串口接收处理
        /// </summary>
        /// <param name="portRecvArg"></param>
        private void PortAckEventHandler(object sender, ComPortAckArgs portRecvArg)
        {
            //参数定义
            ProtocolV41RecvEventArgs recvArg = new ProtocolV41RecvEventArgs(false);

            //响应模块数据
            if(portRecvArg.Result == ComPortAckArgs.ResultEnum.SUCCESS)
            {
                //空数据
                if(portRecvArg.Data == null)
                {
                    // Every path raises RecvResultEvent once. A failed port result or a null
                    // payload gives Result false with RecvCmd left unset.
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
        /// 更新模块参数，界面赋值用
        /// </summary>
        public void UpdataParams()
        {
            _Params.UpdataParams(this);
        }

        /// <summary>
        /// 重置模块参数
        /// </summary>
        public void ResetParams()
        {
            _Params.ResetParams(this);
        }

        /// <summary>
        /// 保存模块参数
        /// </summary>
        public void SaveParams()
        {
            _Params.SaveParams(this);
        }


        /// <summary>
        /// 发送连接
        /// </summary>
        /// <returns></returns>
        public bool SendConnect()
        {
            // The connect, read-info, reset and read-register requests carry only the command
            // code, no payload. Their replies are handled in PortAckEventHandler.
            byte[] dataSend = Command.Pack((byte)Cmd.CONNECT);
            if (_port == null)
            {
                return false;
            }

            // Returns false when there is no port; otherwise it returns SendAck's result, with 500
            // passed as the second argument.
            return _port.SendAck(dataSend, 500);

        }

        /// <summary>
        /// 发送读取模块信息
        /// </summary>
        /// <returns></returns>
        public bool SendReadInfo()
        {
            byte[] dataSend = Command.Pack((byte)Cmd.READ_INFO);
            if (_port == null)
            {
                return false;
            }

            return _port.SendAck(dataSend, 500);
        }

        /// <summary>
        /// 发送模块复位
        /// </summary>
        /// <returns></returns>
        public bool SendReset()
        {
            byte[] dataSend = Command.Pack((byte)Cmd.RESET);
            if (_port == null)
            {
                return false;
            }

            return _port.SendAck(dataSend, 500);
        } 
        
        /// <summary>
        /// 发送读取寄存器
        /// </summary>
        /// <returns></returns>
        public bool SendReadReg()
        {
            byte[] dataSend = Command.Pack((byte)Cmd.READ);
            if (_port == null)
            {
                return false;
            }

            return _port.SendAck(dataSend, 500);
        }

        /// <summary>
        /// 发送写入寄存器
        /// </summary>
        /// <returns></returns>
        public bool SendWriteReg()
        {
            //保存参数
            _Params.SaveParams(this);

            //获取寄存器数据
            byte[] regData = new byte[5];
            // Parameters were already saved above, even if an empty bind name later stops the
            // send. The first five payload bytes follow the same order that cmdDataParse reads
            // back.
            regData[0] = Baud;
            regData[1] = Bit;
            regData[2] = Parity;
            regData[3] = Stop;
            regData[4] = Mode;

            byte[] data;
            // Mode 1 appends the ASCII bind name after the five register bytes. Baud 3, Bit 8,
            // Parity 0, Stop 1, Mode 1 and BindName "AB" give 03 08 00 01 01 41 42. Mode 1 with no
            // name returns false and sends nothing.
            if(Mode == 1)
            {
                if (string.IsNullOrEmpty(BindName))
                {
                    return false;
                }
                data = new byte[5 + BindName.Length];
                Array.Copy(regData, data, 5);
                byte[] bname = Encoding.ASCII.GetBytes(BindName);
                Array.Copy(bname, 0, data, 5, bname.Length);
            }
            else
            {
                // Any other mode sends exactly the five register bytes.
                data = regData;
            }


            //Command
            byte[] dataSend = Command.Pack((byte)Cmd.WRITE, data);
            
            //发送寄存器
            if (_port == null)
            {
                return false;
            }

            return _port.SendAck(dataSend, 500);
        }

        /// <summary>
        /// 解析接收数据
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public ProtocolV41RecvEventArgs RecvDataParse(byte[] data)
        {
            ProtocolV41RecvEventArgs recvEventArgs = new ProtocolV41RecvEventArgs(false);

            //模块协议解析
            Command recvcmd = Command.Unpack(data);
            if (recvcmd == null)
            {
                return recvEventArgs;
            }

            //接收指令
            recvEventArgs.RecvCmd = (Cmd)recvcmd.cmd;

            //内置协议
            switch ((Cmd)recvcmd.cmd)
            {
                //探测回复
                case Cmd.CONNECT_ACK:
                    // A reply shorter than the five header bytes, or of an unknown type, leaves
                    // Result false.
                    if (recvcmd.data_len < 5 || !DeviceType.Dict.TryGetValue(recvcmd.data[0], out string connectType))
                        break;
                    recvEventArgs.DeviceType = connectType;       //设备类型
                    // A known type without "ZLA0811" in its text still fills DeviceType, but it
                    // leaves Result false and DevName unchanged.
                    if (recvEventArgs.DeviceType.Contains("ZLA0811"))
                    {
                        recvEventArgs.Version = recvcmd.data[1].ToString() + "." +
                                                recvcmd.data[2].ToString() + "." +
                                                recvcmd.data[3].ToString() + "." +
                                                recvcmd.data[4].ToString();       //设备版本号

                        // The name is everything after the five header bytes.
                        recvEventArgs.DevName = Encoding.ASCII.GetString(recvcmd.data, 5, (recvcmd.data_len - 5));
                        // Only the connect reply copies the name into the model's DevName
                        // property. With data_len exactly 5 the name is an empty string.
                        DevName = recvEventArgs.DevName;    //设备名称
                        recvEventArgs.Result = true;        //回复合法
                    }
                    break;

                //信息回复
                case Cmd.READ_INFO_ACK:
                    if (recvcmd.data_len < 5 || !DeviceType.Dict.TryGetValue(recvcmd.data[0], out string infoType))
                        break;
                    // Same layout as the connect reply, but any known type is accepted and the
                    // model's DevName property is not updated.
                    recvEventArgs.DeviceType = infoType;       //设备类型
                    recvEventArgs.Version = recvcmd.data[1].ToString() + "." +
                                            recvcmd.data[2].ToString() + "." +
                                            recvcmd.data[3].ToString() + "." +
                                            recvcmd.data[4].ToString();       //设备版本号
                    recvEventArgs.DevName = Encoding.ASCII.GetString(recvcmd.data, 5, (recvcmd.data_len - 5));//设备名称
                    recvEventArgs.Result = true;        //回复合法
                    break;

                //写寄存器回复
                case Cmd.WRITE_ACK:
                    // A non-zero status byte counts as success and zero as failure.
                    recvEventArgs.Result = Convert.ToBoolean(recvcmd.data[0]);
                    break;

                //读寄存器回复
                case Cmd.READ_ACK:
                    // A valid register reply overwrites the model's register properties through
                    // cmdDataParse.
                    if (cmdDataParse(recvcmd.data))
                    {
                        recvEventArgs.Result = true;        //回复合法
                    }
                    break;

                //复位回复
                case Cmd.RESET_ACK:
                    // A reset reply is accepted without looking at its payload.
                    recvEventArgs.Result = true;        //回复合法
                    break;

                //其他指令
                case Cmd.READ_INFO:
                // Echoed request codes leave Result false, as does any code that has no case here.
                case Cmd.RESET:
                    break;
            }

            return recvEventArgs;
        }
        /// <summary>
        /// 解析读取到的参数
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private bool cmdDataParse(byte[] data)
        {
            // A null reply, or one under five bytes, is rejected before any property changes, so
            // earlier values stay intact.
            if(data == null)
            {
                return false;
            }

            if(data.Length < 5)
            {
                return false;
            }

            Baud = data[0];
            Bit = data[1];
            Parity = data[2];
            Stop = data[3];

            Mode = data[4];
            if (Mode == 1)
            {
                // The bytes after the fifth are the bind name; for example, 03 08 00 01 01 41 42
                // gives "AB". In other modes BindName keeps its previous value.
                BindName = Encoding.ASCII.GetString(data, 5, (data.Length - 5));
            }

            return true;
        }
    }
}
