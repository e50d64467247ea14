/*
 * Wraps one serial port and one parameter store for a device protocol. Send methods pack a Cmd
 * byte, with a 28-byte register block for writes, and pass it to the port's SendAck. The port's
 * acknowledgement callback feeds RecvDataParse and raises RecvResultEvent with the decoded
 * outcome. Register values live in observable properties: SendWriteReg serializes them, and a
 * valid READ_ACK reply overwrites them, so bound views see device reads directly. The parameter
 * store is loaded in the constructor and saved before each write.
 */
using System.Linq;
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using SeltaVia.Tool.Protocol;
using SeltaVia.Tool.Protocol.V31;

namespace Protocol
{
    /// <summary>
    /// Outcome of one reply; every path in ProtocolV31Model builds it with false and sets Result
    /// true only after a reply validates.
    /// </summary>
    public class ProtocolV31RecvEventArgs : EventArgs
    {
        /// <summary>
        /// Stays at its default of 0 when the port reports failure or no data, and 0 matches no Cmd
        /// member.
        /// </summary>
        public ProtocolV31Model.Cmd RecvCmd { get; set; }

        public bool Result;

        public string DeviceType { get; set; }
        public string Version { get; set; }

        public string Uid { get; set; }

        public ProtocolV31RecvEventArgs(bool result)
        {
            Result = result;
        }
    }
    public partial class ProtocolV31Model : ObservableObject
    {
        /// <summary>
        /// Raised once per port acknowledgement, on failure as well as success, so subscribers must
        /// check Result.
        /// </summary>
        public EventHandler<ProtocolV31RecvEventArgs> RecvResultEvent;
        private ComPort? _port;
        private ParamsZLA0441? _Params;

        public ProtocolV31Model(ComPort port, ParamsZLA0441 V31params)
        {
            this._port = port;
            // Assigned with =, so this model replaces any acknowledgement handler already set on
            // the port.
            this._port.AckEvent = PortAckEventHandler;
            this._Params = V31params;
            // Must come after the _Params assignment, since UpdataParams dereferences it with the
            // null-forgiving operator.
            UpdataParams();
        }

        private void PortAckEventHandler(object? sender, ComPortAckArgs portRecvArg)
        {
            // Starts false so the failure and null-data paths report a failed reply with no fields
            // filled.
            ProtocolV31RecvEventArgs args = new(false);
            //串口接收成功，数据校验通过才算真正收到数据
            if (portRecvArg.Result == ComPortAckArgs.ResultEnum.SUCCESS)
            {
                if (portRecvArg.Data == null)
                {
                    RecvResultEvent?.Invoke(this, args);
                    return;
                }

                //数据解析
                args = RecvDataParse(portRecvArg.Data);

                //消息通知
                RecvResultEvent?.Invoke(this, args);
            }
            else
            {
                //消息通知
                RecvResultEvent?.Invoke(this, args);
            }
        }

        public void UpdataParams()
        {
            this._Params!.UpdataParams(this);
        }
        public void ResetParams()
        {
            this._Params!.ResetParams(this);
        }
        public void SaveParams()
        {
            this._Params!.SaveParams(this);
        }

        public bool SendConnect()
        {
            byte[] buff = Command.Pack((byte)Cmd.CONNECT);
            if (_port == null) return false;
            // Decoded replies are reported through RecvResultEvent, not through this return value.
            return _port.SendAck(buff, 500);
        }

        public bool SendReadInfo()
        {
            byte[] buff = Command.Pack((byte)Cmd.READ_INFO);
            if (_port == null) return false;
            return _port.SendAck(buff, 500);
        }


        public bool SendReset()
        {
            byte[] buff = Command.Pack((byte)Cmd.RESET);
            if (_port == null) return false;
            return _port.SendAck(buff, 500);
        }

        public bool SendReadReg()
        {
            byte[] buff = Command.Pack((byte)Cmd.READ);
            if (_port == null) return false;
            return _port.SendAck(buff, 500);
        }

        public bool SendWriteReg()
        {
            // Saves the current property values to the parameter store before packing, so the
            // store is written even if the port is null or the send fails.
            _Params!.SaveParams(this);

            // Layout shared with cmdDataParse: five groups of four bytes (baud, bit, parity, stop)
            // for M1 to M4 and then S1 at offsets 0-19, followed by the four timeouts as
            // big-endian 16-bit pairs at 20-27.
            byte[] regData = new byte[28];
            regData[0] = M1Baud;
            regData[1] = M1Bit;
            regData[2] = M1Parity;
            regData[3] = M1Stop;
            regData[4] = M2Baud;
            regData[5] = M2Bit;
            regData[6] = M2Parity;
            regData[7] = M2Stop;
            regData[8] = M3Baud;
            regData[9] = M3Bit;
            regData[10] = M3Parity;
            regData[11] = M3Stop;
            regData[12] = M4Baud;
            regData[13] = M4Bit;
            regData[14] = M4Parity;
            regData[15] = M4Stop;
            regData[16] = S1Baud;
            regData[17] = S1Bit;
            regData[18] = S1Parity;
            regData[19] = S1Stop;
            // High byte first: M1Timeout 1000 (0x03E8) gives regData[20]=0x03 and
            // regData[21]=0xE8.
            regData[20] = (byte)((M1Timeout >> 8) & 0xff);
            regData[21] = (byte)(M1Timeout & 0xff);
            regData[22] = (byte)((M2Timeout >> 8) & 0xff);
            regData[23] = (byte)(M2Timeout & 0xff);
            regData[24] = (byte)((M3Timeout >> 8) & 0xff);
            regData[25] = (byte)(M3Timeout & 0xff);
            regData[26] = (byte)((M4Timeout >> 8) & 0xff);
            regData[27] = (byte)(M4Timeout & 0xff);


            byte[] buff = Command.Pack((byte)Cmd.WRITE, regData);
            if (_port == null) return false;
            return _port.SendAck(buff, 500);
        }

        /// <summary>
        /// 接收到串口数据，进行解析
        /// </summary>
        /// <param name="data">串口数据</param>
        /// <returns></returns>
        public ProtocolV31RecvEventArgs RecvDataParse(byte[] data)
        {
            ProtocolV31RecvEventArgs args = new(false);
            // A null result means the frame could not be unpacked, so args goes back with Result
            // false and RecvCmd unset.
            Command? command = Command.Unpack(data);
            if (command == default) return args;

            // Set before the switch, so a recognized command with a bad payload still reports its
            // RecvCmd alongside Result false. Codes the switch does not handle also return Result
            // false.
            args.RecvCmd = (Cmd)command.cmd;

            switch ((Cmd)command.cmd)
            {
                case Cmd.CONNECT_ACK:
                    // Only a 9-byte reply is parsed: byte 0 is the device type code, bytes 1-4 the
                    // version, bytes 5-8 the ID. An unknown type code leaves Result false.
                    if (command.data_len == 9 && DeviceType.Dict.TryGetValue(command.data[0], out string connectType))
                    {
                        args.DeviceType = connectType;
                        // A known type code whose name lacks ZLA0441 still fills DeviceType but
                        // leaves Version, Uid and Result unset.
                        if (args.DeviceType.Contains("ZLA0441"))
                        {
                            args.Version = $"{command.data[1]}.{command.data[2]}.{command.data[3]}.{command.data[4]}";
                            args.Uid = $"{command.data[5]:x2}{command.data[6]:x2}{command.data[7]:x2}{command.data[8]:x2}";
                            args.Result = true;
                        }
                    }
                    break;
                case Cmd.READ_INFO_ACK:
                    // Unlike CONNECT_ACK, any type code found in DeviceType.Dict is accepted here.
                    if (command.data_len == 9 && DeviceType.Dict.TryGetValue(command.data[0], out string infoType))
                    {
                        args.DeviceType = infoType;
                        args.Version = $"{command.data[1]}.{command.data[2]}.{command.data[3]}.{command.data[4]}";
                        args.Uid = $"{command.data[5]:x2}{command.data[6]:x2}{command.data[7]:x2}{command.data[8]:x2}";
                        args.Result = true;
                    }
                    break;
                case Cmd.WRITE_ACK:
                    // Any nonzero first data byte counts as success, and zero as failure.
                    args.Result = Convert.ToBoolean(command.data![0]);
                    break;
                case Cmd.READ_ACK:
                    // Success here has also overwritten every register property from the reply.
                    if (cmdDataParse(command.data!))
                    {
                        args.Result = true;
                    }
                    break;
                case Cmd.RESET_ACK:
                    args.Result = true;
                    break;
            }

            return args;
        }



        /// <summary>
        /// Inverse of the SendWriteReg layout. It rejects anything but exactly 28 bytes before
        /// touching a property, so a short or long reply leaves all values unchanged.
        /// </summary>
        private bool cmdDataParse(byte[] data)
        {
            if (data == null) return false;

            if (data.Length != 28) return false;

            M1Baud = data[0];
            M1Bit = data[1];
            M1Parity = data[2];
            M1Stop = data[3];

            M2Baud = data[4];
            M2Bit = data[5];
            M2Parity = data[6];
            M2Stop = data[7];

            M3Baud = data[8];
            M3Bit = data[9];
            M3Parity = data[10];
            M3Stop = data[11];

            M4Baud = data[12];
            M4Bit = data[13];
            M4Parity = data[14];
            M4Stop = data[15];

            S1Baud = data[16];
            S1Bit = data[17];
            S1Parity = data[18];
            S1Stop = data[19];

            // Recombines a big-endian pair, so 0x03 and 0xE8 give 1000. The sum tops out at
            // 0xFFFF, so the conversion to ushort cannot overflow.
            M1Timeout = Convert.ToUInt16((data[20] << 8) + data[21]);
            M2Timeout = Convert.ToUInt16((data[22] << 8) + data[23]);
            M3Timeout = Convert.ToUInt16((data[24] << 8) + data[25]);
            M4Timeout = Convert.ToUInt16((data[26] << 8) + data[27]);

            return true;
        }

        /// <summary>
        /// Each [ObservableProperty] field gets a generated public property, such as m1Baud
        /// becoming M1Baud, that raises change notifications. The code above reads and writes those
        /// properties, not the fields.
        /// </summary>
        [ObservableProperty]
        private byte m1Baud;

        [ObservableProperty]
        private byte m1Bit;

        [ObservableProperty]
        private byte m1Parity;

        [ObservableProperty]
        private byte m1Stop;

        [ObservableProperty]
        private byte m2Baud;

        [ObservableProperty]
        private byte m2Bit;

        [ObservableProperty]
        private byte m2Parity;

        [ObservableProperty]
        private byte m2Stop;

        [ObservableProperty]
        private byte m3Baud;

        [ObservableProperty]
        private byte m3Bit;

        [ObservableProperty]
        private byte m3Parity;

        [ObservableProperty]
        private byte m3Stop;

        [ObservableProperty]
        private byte m4Baud;

        [ObservableProperty]
        private byte m4Bit;

        [ObservableProperty]
        private byte m4Parity;

        [ObservableProperty]
        private byte m4Stop;

        [ObservableProperty]
        private byte s1Baud;

        [ObservableProperty]
        private byte s1Bit;

        [ObservableProperty]
        private byte s1Parity;

        [ObservableProperty]
        private byte s1Stop;

        /// <summary>
        /// Timeouts are 16-bit, unlike the byte-sized line settings, and take two register bytes
        /// each.
        /// </summary>
        [ObservableProperty]
        private ushort m1Timeout;

        [ObservableProperty]
        private ushort m2Timeout;

        [ObservableProperty]
        private ushort m3Timeout;

        [ObservableProperty]
        private ushort m4Timeout;

        /// <summary>
        /// Requests use odd codes and each reply is the request code plus one, so CONNECT 0x11 is
        /// answered by CONNECT_ACK 0x12.
        /// </summary>
        public enum Cmd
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
        }
    }
}
