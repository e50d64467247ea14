/*
 * Drives a serial device over a command/ack protocol. It packs commands for the port, parses the
 * replies the port hands back, and mirrors a 22-byte block of port settings and addresses in
 * observable properties for UI binding. Sends go through Command.Pack and ComPort.SendAck. The
 * port's ack callback, wired in the constructor, routes each reply through RecvDataParse and
 * raises RecvResultEvent once per ack. A READ_ACK overwrites the observable properties, while
 * SendWriteReg first calls _Params.SaveParams and then serialises the same properties in the same
 * byte order.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using SeltaVia.Tool.Protocol;
using SeltaVia.Tool.Protocol.V32;

namespace Protocol
{
    public partial class ProtocolV32Model : ObservableObject
    {
        /// Protocol V2.0 的命令
        public enum Cmd
        {
            /// <summary>
            /// Each acknowledgement code is its request code plus one, e.g. CONNECT 0x11 is
            /// answered by CONNECT_ACK 0x12.
            /// </summary>
            CONNECT = 0x11,       //建立连接
            CONNECT_ACK = 0x12,   //建立连接响应
            READ_INFO = 0x13,     //查询设备信息
            READ_INFO_ACK = 0x14, //查询设备信息响应
            RESET = 0x15,         //复位设备
            RESET_ACK = 0x16,     //复位设备响应
            WRITE = 0x31,         //写寄存器
            WRITE_ACK = 0x32,     //写寄存器响应
            READ = 0x33,          //读寄存器
            READ_ACK = 0x34,      //读寄存器响应
        }


        /// <summary>
        /// This is a public delegate field, not an event, so assigning it replaces any earlier
        /// subscriber; when it is null, results are dropped because every call site uses ?.Invoke.
        /// </summary>
        public EventHandler<ProtocolV32RecvEventArgs> RecvResultEvent;
        private ComPort? _port;

        ParamsZLA0451? _Params; //注意这个不能是只读的，否则updata不生效

        public ProtocolV32Model(ComPort port, ParamsZLA0451 V32params)
        {
            _port = port;
            // This is a plain assignment, so this model's handler takes the port's AckEvent slot
            // rather than adding to it.
            _port.AckEvent = PortAckEventHandler;
            _Params = V32params;
            // This runs once at construction, after _Params is set, so the first sync sees a fully
            // wired model.
            UpdataParams();
        }

        private void PortAckEventHandler(object? sender, ComPortAckArgs portRecvArg)
        {
            // The default is Result false, so a failed or empty ack still reaches listeners, just
            // marked unsuccessful.
            var protocolV32RecvArg = new ProtocolV32RecvEventArgs(false);

            if (portRecvArg.Result == ComPortAckArgs.ResultEnum.SUCCESS)
            {
                if (portRecvArg.Data == null)
                {
                    RecvResultEvent?.Invoke(this, protocolV32RecvArg);
                    return;
                }

                // Only a successful ack with data is parsed; every branch of this method ends in
                // exactly one RecvResultEvent call.
                protocolV32RecvArg = RecvDataParse(portRecvArg.Data);
                RecvResultEvent?.Invoke(this, protocolV32RecvArg);
            }
            else
            {
                RecvResultEvent?.Invoke(this, protocolV32RecvArg);
            }
        }



        //界面,>参数->UI
        public void UpdataParams()
        {
            // This hands the whole model to _Params, which reads or writes the generated
            // properties; the same holds for ResetParams and SaveParams below.
            _Params.UpdataParams(this);
        }
        //界面,<-参数->UI
        public void ResetParams()
        {
            _Params.ResetParams(this);
        }
        //界面->参数-<UI
        public void SaveParams()
        {
            _Params.SaveParams(this);
        }

        #region 发送
        /// 发送V2.0协议建立连接命令
        public bool SendConnect()
        {
            // The request-only commands carry no payload, only the command byte packed by
            // Command.Pack.
            var msg = Command.Pack((byte)Cmd.CONNECT);

            if (_port == null) return false;
            return _port.SendAck(msg, 500);
        }
        /// 发送V2.0协议读设备信息命令
        public bool SendReadInfo()
        {
            var msg = Command.Pack((byte)Cmd.READ_INFO);

            if (_port == null) return false;
            return _port.SendAck(msg, 500);
        }
        /// 发送V2.0协议复位命令
        public bool SendReset()
        {
            var msg = Command.Pack((byte)Cmd.RESET);

            if (_port == null) return false;
            return _port.SendAck(msg, 500);
        }
        /// 发送V2.0协议读寄存器命令
        public bool SendReadReg()
        {
            var msg = Command.Pack((byte)Cmd.READ);

            if (_port == null) return false;
            return _port.SendAck(msg, 500);
        }
        /// 发送V2.0协议写寄存器命令
        public bool SendWriteReg()
        {
            /* 参数处理 */
            _Params.SaveParams(this);//先从页面保存一次参数

            // 转换为对应的字节数组
            byte[] dataByteArray = new byte[22];
            //字节序列，端口参数
            dataByteArray[0] = S1Baud;
            // Bytes 0–15 are four groups of baud, bit, parity and stop for S1, S2, S3 and M1. This
            // order must match cmdDataParse, or a read-back will land in the wrong fields.
            dataByteArray[1] = S1Bit;
            dataByteArray[2] = S1Parity;
            dataByteArray[3] = S1Stop;
            dataByteArray[4] = S2Baud;
            dataByteArray[5] = S2Bit;
            dataByteArray[6] = S2Parity;
            dataByteArray[7] = S2Stop;        
            dataByteArray[8] = S3Baud;
            dataByteArray[9] = S3Bit;
            dataByteArray[10] = S3Parity;
            dataByteArray[11] = S3Stop;
            dataByteArray[12] = M1Baud;      
            dataByteArray[13] = M1Bit;
            dataByteArray[14] = M1Parity;
            dataByteArray[15] = M1Stop;
            //自定义地址
            dataByteArray[16] = S1DevAdd; 
            // Bytes 16–21 are device/map address pairs for S1, S2 and S3.
            dataByteArray[17] = S1MapAdd;
            dataByteArray[18] = S2DevAdd;
            dataByteArray[19] = S2MapAdd;        
            dataByteArray[20] = S3DevAdd;
            dataByteArray[21] = S3MapAdd;
                
            /* 打包成协议数据结构 */
            var msg = Command.Pack((byte)Cmd.WRITE, dataByteArray);

            if (_port == null) return false;
            return _port.SendAck(msg, 500);
        }
        #endregion

        #region 接收
        /// 接收V2.0协议命令
        /// <param name="data">收到的字节流</param>
        public ProtocolV32RecvEventArgs RecvDataParse(byte[] data)
        {
            // The result starts as false and only the recognised ack cases below can set it true;
            // RecvCmd stays at its default when unpacking fails.
            var protocolV32RecvArg = new ProtocolV32RecvEventArgs(false);
            //解析接收到的数据包
            var recvCmd = Command.Unpack(data);
            if (recvCmd == null)
                return protocolV32RecvArg;

            else
            {
                // Any byte value is cast to Cmd; a value with no matching case skips the switch
                // and returns Result false.
                protocolV32RecvArg.RecvCmd = (Cmd)recvCmd.cmd;

                //判断接收数据正确性
                switch ((Cmd)recvCmd.cmd)
                {
                    case Cmd.CONNECT_ACK://建立连接响应
                        // A 9-byte payload is one type byte, four version bytes and four ID bytes.
                        // Any other length, or an unknown type byte, leaves Result false.
                        if (recvCmd.data_len == 9 && DeviceType.Dict.TryGetValue(recvCmd.data[0], out string connectType))
                        {
                            protocolV32RecvArg.DeviceType = connectType;//获取设备类型
                            // Unlike READ_INFO_ACK, a connect only succeeds when the looked-up
                            // type name contains ZLA0451; otherwise DeviceType is set but Result
                            // stays false.
                            if (protocolV32RecvArg.DeviceType.Contains("ZLA0451"))//必须是特定的，否则失败
                            {
                                protocolV32RecvArg.Version = recvCmd.data[1] + "." + recvCmd.data[2] + "."
                                + recvCmd.data[3] + "." + recvCmd.data[4];//版本号
                                protocolV32RecvArg.Uid =
                                    $"{recvCmd.data[5]:x2}{recvCmd.data[6]:x2}{recvCmd.data[7]:x2}{recvCmd.data[8]:x2}";//机器码
                                protocolV32RecvArg.Result = true;
                            }

                        }
                        break;
                    case Cmd.READ_INFO_ACK://查询设备信息响应
                        if (recvCmd.data_len == 9 && DeviceType.Dict.TryGetValue(recvCmd.data[0], out string infoType))
                        {
                            protocolV32RecvArg.DeviceType = infoType;//获取设备类型
                            protocolV32RecvArg.Version = recvCmd.data[1] + "." + recvCmd.data[2] + "."
                                + recvCmd.data[3] + "." + recvCmd.data[4];//版本号
                            protocolV32RecvArg.Uid =
                                $"{recvCmd.data[5]:x2}{recvCmd.data[6]:x2}{recvCmd.data[7]:x2}{recvCmd.data[8]:x2}";//机器码
                            protocolV32RecvArg.Result = true;
                        }
                        break;
                    case Cmd.WRITE_ACK://写寄存器响应
                        // Convert.ToBoolean on a byte is true for any non-zero value, so only a
                        // first byte of 0 reports failure.
                        protocolV32RecvArg.Result = Convert.ToBoolean(recvCmd.data[0]);
                        break;

                    case Cmd.READ_ACK://读寄存器响应
                        // A valid payload overwrites all observable properties before Result is
                        // set.
                        if (cmdDataParse(recvCmd.data))
                            protocolV32RecvArg.Result = true;
                        break;
                    case Cmd.RESET_ACK://设备复位响应
                        // A reset ack counts as success whatever its payload holds.
                        protocolV32RecvArg.Result = true;
                        break;

                    // Receiving a request command rather than its ack is accepted silently with
                    // Result false.
                    case Cmd.READ_INFO:
                        break;
                    case Cmd.RESET:
                        break;


                }
            }
            //返回结构体
            return protocolV32RecvArg;
        }

        /// 解析收到的数据，如果符合协议要求则赋值
        /// <param name="data"></param>
        /// <returns></returns>
        private bool cmdDataParse(byte[] data)
        {
            if (data == null)
                return false;

            // The length check comes before any assignment, so a short or long payload leaves
            // every property unchanged instead of half-updated.
            if (data.Length != 22)//要解析读取的数据长度，必然是22
                return false;

            //串口1
            S1Baud = data[0];
            S1Bit = data[1];
            S1Parity = data[2];
            S1Stop = data[3];
            //串口2
            S2Baud = data[4];
            S2Bit = data[5];
            S2Parity = data[6];
            S2Stop = data[7];
            //串口3
            S3Baud = data[8];
            S3Bit = data[9];
            S3Parity = data[10];
            S3Stop = data[11];
            //主机
            M1Baud = data[12];
            M1Bit = data[13];
            M1Parity = data[14];
            M1Stop = data[15];
            //自定义地址
            S1DevAdd = data[16];
            S1MapAdd = data[17];
            S2DevAdd = data[18];
            S2MapAdd = data[19];
            S3DevAdd = data[20];
            S3MapAdd = data[21];

            return true;
        }
        #endregion
        #region 端口参数
        /// <summary>
        /// The toolkit generates a PascalCase property for each field below (s1Baud → S1Baud); the
        /// send and parse paths use those properties, not the fields.
        /// </summary>
        [ObservableProperty]
        byte s1Baud;
        [ObservableProperty]
        byte s1Bit;
        [ObservableProperty]
        byte s1Parity;
        [ObservableProperty]
        byte s1Stop;

        [ObservableProperty]
        byte s2Baud;
        [ObservableProperty]
        byte s2Bit;
        [ObservableProperty]
        byte s2Parity;
        [ObservableProperty]
        byte s2Stop;

        [ObservableProperty]
        byte s3Baud;
        [ObservableProperty]
        byte s3Bit;
        [ObservableProperty]
        byte s3Parity;
        [ObservableProperty]
        byte s3Stop;

        [ObservableProperty]
        byte m1Baud;
        [ObservableProperty]
        byte m1Bit;
        [ObservableProperty]
        byte m1Parity;
        [ObservableProperty]
        byte m1Stop;

        [ObservableProperty]
        byte s1DevAdd;
        [ObservableProperty]
        byte s1MapAdd;

        [ObservableProperty]
        byte s2DevAdd;
        [ObservableProperty]
        byte s2MapAdd;
        
        [ObservableProperty]
        byte s3DevAdd;
        [ObservableProperty]
        byte s3MapAdd;
        #endregion 端口参数

    }

}
