/*
 * Talks to a serial-attached device using framed commands and keeps fourteen link settings (twelve
 * one-byte fields and two 16-bit timeouts) as observable properties that are loaded from and saved
 * to _Params. The constructor routes the port's acknowledgement callback into PortAckEventHandler,
 * which sends each reply through RecvDataParse and raises RecvResultEvent with the outcome. The
 * Send methods each pack one command and send it with a 500 timeout. SendWriteReg and cmdDataParse
 * use the same 16-byte register layout, so a read reply fills the properties in the same order a
 * write sends them.
 */
using System.Text;
using CommunityToolkit.Mvvm.ComponentModel;
using SeltaVia.Tool.Protocol.V30;

namespace Protocol
{
    public partial class ProtocolV30Model : ObservableObject
    {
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
            READ_ACK = 0x34
        }

        /// <summary>
        /// Raised once per acknowledgement the port reports, including failures, so subscribers
        /// always get a result to act on.
        /// </summary>
        public System.EventHandler<ProtocolV30RecvEventArgs> RecvResultEvent;
        private ComPort _port;
        private ParamsZLA0421 _Params;
        [ObservableProperty]
        byte m1Baud;
        [ObservableProperty]
        byte m1Bit;
        [ObservableProperty]
        byte m1Parity;
        [ObservableProperty]
        byte m1Stop;
        [ObservableProperty]
        byte m2Baud;
        [ObservableProperty]
        byte m2Bit;
        [ObservableProperty]
        byte m2Parity;
        [ObservableProperty]
        byte m2Stop;
        [ObservableProperty]
        byte s1Baud;
        [ObservableProperty]
        byte s1Bit;
        [ObservableProperty]
        byte s1Parity;
        [ObservableProperty]
        byte s1Stop;
        [ObservableProperty]
        ushort m1Timeout;
        [ObservableProperty]
        ushort m2Timeout;


        public ProtocolV30Model(ComPort port, ParamsZLA0421 V30params)
        {
            _port = port;
            // Plain assignment, so any handler previously put on AckEvent is replaced by this one.
            _port.AckEvent = PortAckEventHandler;
            _Params = V30params;
            // Fills the observable properties from the stored parameters before any command is
            // sent.
            UpdataParams();

        }

        //com口数据接收处理
        private void PortAckEventHandler(object sender, ComPortAckArgs portRecvArg)
        {
            // Starts as a failed result and is reused unchanged for both the empty-data and the
            // non-success paths.
            ProtocolV30RecvEventArgs args = new ProtocolV30RecvEventArgs(false);

            if (portRecvArg.Result == ComPortAckArgs.ResultEnum.SUCCESS)
            {
                if (portRecvArg.Data == null)
                {
                    RecvResultEvent?.Invoke(this, args);
                    return;
                }
                else
                {
                    args = RecvDataParse(portRecvArg.Data);
                    RecvResultEvent?.Invoke(this, args);
                }
            }
            else
            {
                //超时处理
                RecvResultEvent?.Invoke(this, args);
            }
        }

        public void UpdataParams()
        {
            _Params.UpdataParams(this);
        }

        public void ResetParams()
        {
            _Params.ResetParams(this);

        }

        public void SaveParams()
        {
            _Params.SaveParams(this);
        }

        /// <summary>
        /// Returns false when there is no port; otherwise it returns whatever SendAck reports for
        /// the packed CONNECT frame.
        /// </summary>
        public bool SendConnect()
        {
            byte[] data = Command.Pack((byte)Cmd.CONNECT);

            if (_port == null)
                return false;

            return _port.SendAck(data, 500);
        }

        public bool SendReadInfo()
        {
            byte[] data = Command.Pack((byte)Cmd.READ_INFO);

            if (_port == null)
                return false;

            return _port.SendAck(data, 500);
        }

        public bool SendReset()
        {
            byte[] data = Command.Pack((byte)Cmd.RESET);
            if (_port == null)
                return false;

            return _port.SendAck(data, 500);
        }

        public bool SendReadReg()
        {
            byte[] data = Command.Pack((byte)Cmd.READ);

            if (_port == null)
                return false;

            return _port.SendAck(data, 500);

        }

        public bool SendWriteReg()
        {
            // Stores the current property values before they are packed, so the saved parameters
            // match what is sent.
            _Params.SaveParams(this);
            byte[] regData = new byte[16];

            regData[0] = M1Baud;
            regData[1] = M1Bit;
            regData[2] = M1Parity;
            regData[3] = M1Stop;
            regData[4] = M2Baud;
            regData[5] = M2Bit;
            regData[6] = M2Parity;
            regData[7] = M2Stop;
            regData[8] = S1Baud;
            regData[9] = S1Bit;
            regData[10] = S1Parity;
            regData[11] = S1Stop;
            // Timeouts go high byte first: 1000 (0x03E8) becomes 0x03 then 0xE8.
            regData[12] = (byte)(M1Timeout >> 8);
            regData[13] = (byte)(M1Timeout & 0xFF);
            regData[14] = (byte)(M2Timeout >> 8);
            regData[15] = (byte)(M2Timeout & 0xFF);

            // Bytes 0–11 hold the M1, M2 and S1 settings in baud, bit, parity, stop order,
            // followed by the two big-endian timeouts.
            byte[] data = Command.Pack((byte)Cmd.WRITE, regData);

            if (_port == null)
                return false;

            return _port.SendAck(data, 500);

        }

        public ProtocolV30RecvEventArgs RecvDataParse(byte[] data)
        {
            ProtocolV30RecvEventArgs args = new ProtocolV30RecvEventArgs(false);

            // If the frame cannot be unpacked, the caller gets a failed result with RecvCmd left
            // unset.
            Command cmd = Command.Unpack(data);
            if (cmd == null)
            {
                return args;
            }
            // Any code is recorded, even one with no case below, and such codes keep Result false.
            args.RecvCmd = (Cmd)cmd.cmd;
            switch ((Cmd)cmd.cmd)
            {
                case Cmd.CONNECT_ACK:
                    // Succeeds if the reply text contains the marker anywhere; otherwise Result
                    // stays false.
                    if (Encoding.ASCII.GetString(cmd.data).Contains("ZLA0421"))
                    {
                        args.DeviceType = "ZLA0421";
                        args.Result = true;
                    }
                    break;

                case Cmd.READ_INFO_ACK:
                    if (cmd.data_len == 0x04)
                    {
                        args.Version = cmd.data[0] + "." + cmd.data[1] + "." + cmd.data[2] + "." + cmd.data[3];
                        args.Result = true;
                    }
                    break;

                case Cmd.WRITE_ACK:
                    // Any nonzero first payload byte counts as success, and zero counts as
                    // failure.
                    args.Result = System.Convert.ToBoolean(cmd.data[0]);
                    break;

                case Cmd.READ_ACK:
                    // Only a well-formed 16-byte payload updates the properties and reports
                    // success.
                    if (cmdDataParse(cmd.data) == true)
                    {
                        args.Result = true;
                    }
                    break;

                case Cmd.RESET_ACK:
                    args.Result = true;
                    break;

                default:
                    break;
            }

            return args;
        }


        private bool cmdDataParse(byte[] data)
        {
            if (data == null)
                return false;

            // Any length other than 16 is rejected before a property is touched, so a short reply
            // leaves the current values unchanged.
            if (data.Length != 16)
                return false;

            M1Baud = data[0];
            M1Bit = data[1];
            M1Parity = data[2];
            M1Stop = data[3];
            M2Baud = data[4];
            M2Bit = data[5];
            M2Parity = data[6];
            M2Stop = data[7];
            S1Baud = data[8];
            S1Bit = data[9];
            S1Parity = data[10];
            S1Stop = data[11];
            // Rebuilds the big-endian value: 0x03 and 0xE8 give 768 + 232 = 1000. The largest
            // possible sum is 65535, so the conversion cannot overflow.
            M1Timeout = System.Convert.ToUInt16((data[12] << 8) + data[13]);
            M2Timeout = System.Convert.ToUInt16((data[14] << 8) + data[15]);
            return true;
        }
    }
}
