/*
 * Drives a request and acknowledge exchange with a device over a ComPort. The Send methods pack a
 * Cmd into a frame and send it, and acknowledgements arrive through PortAckEventHandler, which
 * parses them and raises RecvResultEvent once with the outcome. Twenty byte-sized observable
 * settings mirror the device's register block: SendWriteReg copies them out in a fixed order, and
 * a READ_ACK writes them back in the same order. The constructor and the three params methods hand
 * the model to a ParamsZLA0452 object that exchanges settings with it.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Collections.Generic;
using SeltaVia.Tool.Protocol;
using SeltaVia.Tool.Protocol.V33;
namespace Protocol
{
    public partial class ProtocolV33Model : ObservableObject
    {
        /// <summary>
        /// Raised once for each acknowledgement that reaches PortAckEventHandler, carrying the
        /// parsed outcome; it is a plain delegate field, so subscribers assign or combine it
        /// directly.
        /// </summary>
        public EventHandler<ProtocolV33RecvEventArgs> RecvResultEvent;
        private ComPort _port;
        private ParamsZLA0452 _Params;

        /// <summary>
        /// Each request code is odd and its reply is the request code plus one, e.g. CONNECT 0x11
        /// is answered by CONNECT_ACK 0x12.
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

        /// <summary>
        /// Each numbered group 1 to 4 holds four raw byte codes (baud, bit, parity, stop) that the
        /// model stores and sends unchanged without interpreting them; the generated properties
        /// raise change notifications, so assignments in cmdDataParse reach any bound view.
        /// </summary>
        [ObservableProperty]
        private byte s1Baud;
        [ObservableProperty]
        private byte s1Bit;
        [ObservableProperty]
        private byte s1Parity;
        [ObservableProperty]
        private byte s1Stop;

        [ObservableProperty]
        private byte s2Baud;
        [ObservableProperty]
        private byte s2Bit;
        [ObservableProperty]
        private byte s2Parity;
        [ObservableProperty]
        private byte s2Stop;

        [ObservableProperty]
        private byte s3Baud;
        [ObservableProperty]
        private byte s3Bit;
        [ObservableProperty]
        private byte s3Parity;
        [ObservableProperty]
        private byte s3Stop;

        [ObservableProperty]
        private byte s4Baud;
        [ObservableProperty]
        private byte s4Bit;
        [ObservableProperty]
        private byte s4Parity;
        [ObservableProperty]
        private byte s4Stop;

        /// <summary>
        /// The four address bytes follow the sixteen group bytes, at register offsets 16 to 19.
        /// </summary>
        [ObservableProperty]
        private byte s1Add;
        [ObservableProperty]
        private byte s2Add;
        [ObservableProperty]
        private byte s3Add;
        [ObservableProperty]
        private byte s4Add;

        public ProtocolV33Model(ComPort port, ParamsZLA0452 V33params)
        {
            _port = port;
            // Assigned with = rather than +=, so this model replaces any handler the port already
            // had and becomes the only receiver of its acknowledgements.
            _port.AckEvent = PortAckEventHandler;
            _Params = V33params;
            // Runs last, once _Params is set, because UpdataParams hands the model to it.
            UpdataParams();
        }

        private void PortAckEventHandler(object sender, ComPortAckArgs portRecvArg)
        {
            // Starts as a failure so that a failed send, or a success with no data, is still
            // reported with Result false.
            ProtocolV33RecvEventArgs eventArgs = new ProtocolV33RecvEventArgs(false);
            if (portRecvArg.Result==ComPortAckArgs.ResultEnum.SUCCESS)
            {
                if (portRecvArg.Data == null)
                {
                    RecvResultEvent?.Invoke(this, eventArgs);
                    return;
                }
                // Replaces the default args, so the parse alone decides Result.
                eventArgs=RecvDataParse(portRecvArg.Data);
                RecvResultEvent?.Invoke(this, eventArgs);
            }
            else//发送失败
            {
                RecvResultEvent?.Invoke(this, eventArgs);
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
        public void SaveParams()//严格来说，不是保存，是UI到内存
        {
            _Params.SaveParams(this);
        }
        /// <summary>
        /// The frame is built before the null check; with no port the call returns false and
        /// nothing is sent, so no acknowledgement follows.
        /// </summary>
        public bool SendConnect()
        {
            byte[] data = Command.Pack((byte)Cmd.CONNECT);
            if (_port == null)
            {
                return false;
            }
            return _port.SendAck(data, 500);
        }
        public bool SendReadInfo()
        {
            byte[] data = Command.Pack((byte)Cmd.READ_INFO);
            if (_port == null)
            {
                return false;
            }
            return _port.SendAck(data, 500);
        }
        public bool SendReset()
        {
            byte[] data = Command.Pack((byte)Cmd.RESET);
            if (_port == null)
            {
                return false;
            }
            return _port.SendAck(data, 500);
        }
        public bool SendReadReg()
        {
            byte[] data = Command.Pack((byte)Cmd.READ);
            if (_port == null)
            {
                return false;
            }
            return _port.SendAck(data, 500);
        }
        public bool SendWriteReg()
        {
            // Runs SaveParams first, so any values it sets on the model are the ones packed below.
            _Params.SaveParams(this);
            //打包成8位的列表
            byte[] regData = new byte[20];
            // Groups 1 to 4 sit at offsets 0-3, 4-7, 8-11 and 12-15, each as baud, bit, parity,
            // stop; cmdDataParse reads a READ_ACK in exactly this order, so both must change
            // together.
            regData[0] = S1Baud;
            regData[1] = S1Bit;
            regData[2] = S1Parity;
            regData[3] = S1Stop;
            regData[4] = S2Baud;
            regData[5] = S2Bit;
            regData[6] = S2Parity;
            regData[7] = S2Stop;
            regData[8] = S3Baud;
            regData[9] = S3Bit;
            regData[10] = S3Parity;
            regData[11] = S3Stop;
            regData[12] = S4Baud;
            regData[13] = S4Bit;
            regData[14] = S4Parity;
            regData[15] = S4Stop;
            regData[16] = S1Add;
            regData[17] = S2Add;
            regData[18] = S3Add;
            regData[19] = S4Add;
            //打包成幀
            byte[] data = Command.Pack((byte)Cmd.WRITE, regData);
            if (_port == null)
            {
                return false;
            }
            return _port.SendAck(data, 500);
        }
        public ProtocolV33RecvEventArgs RecvDataParse(byte[] data)
        {
            ProtocolV33RecvEventArgs eventArgs = new ProtocolV33RecvEventArgs(false);
            // A null from Unpack gives Result false with RecvCmd left at its default.
            Command cmd = Command.Unpack(data);
            if (cmd == null)
            {
                return eventArgs;
            }
            // Set before the switch, so even unhandled commands report which code arrived; casting
            // a byte outside Cmd does not throw but yields an unnamed value.
            eventArgs.RecvCmd= (Cmd)cmd.cmd;
            switch ((Cmd)cmd.cmd)
            {
                case Cmd.CONNECT_ACK:
                    // Nine bytes are expected: type, four version parts and a four-byte ID. Other
                    // lengths, or an unknown type byte, leave Result false.
                    if (cmd.data_len == 9 && DeviceType.Dict.TryGetValue(cmd.data[0], out string connectType))
                    {
                        eventArgs.DeviceType = connectType;
                        // Only types whose name contains ZLA0452 fill the fields; any other known
                        // type sets DeviceType but leaves Result false.
                        if (eventArgs.DeviceType.Contains("ZLA0452"))
                        {
                            // Bytes 1 to 4 become a dotted decimal string, e.g. 1, 0, 12, 3 gives
                            // 1.0.12.3.
                            eventArgs.Version = cmd.data[1].ToString() + "."
                                               + cmd.data[2].ToString() + "."
                                               + cmd.data[3].ToString() + "."
                                               + cmd.data[4].ToString();
                            // Bytes 5 to 8 become eight lowercase, zero-padded hex digits, e.g.
                            // 0x0A, 0xFF, 0x01, 0x20 gives 0aff0120.
                            eventArgs.Uid = string.Format("{0:x2}{1:x2}{2:x2}{3:x2}",
                                            cmd.data[5], cmd.data[6], cmd.data[7], cmd.data[8]);
                            eventArgs.Result = true;
                        }
                    }
                    break;
                case Cmd.READ_INFO_ACK:
                    // Unlike the connect reply, any known device type is accepted here.
                    if (cmd.data_len == 9 && DeviceType.Dict.TryGetValue(cmd.data[0], out string infoType))
                    {
                        eventArgs.DeviceType = infoType;
                        eventArgs.Version = cmd.data[1].ToString() + "."
                                           + cmd.data[2].ToString() + "."
                                           + cmd.data[3].ToString() + "."
                                           + cmd.data[4].ToString();
                        eventArgs.Uid = string.Format("{0:x2}{1:x2}{2:x2}{3:x2}",
                                        cmd.data[5], cmd.data[6], cmd.data[7], cmd.data[8]);
                        eventArgs.Result = true;
                    }
                    break;
                case Cmd.WRITE_ACK:
                    // Any nonzero first byte counts as success, and zero gives false.
                    eventArgs.Result = Convert.ToBoolean(cmd.data[0]);
                    break;
                case Cmd.READ_ACK:
                    // Success needs a payload of exactly 20 bytes, which cmdDataParse then copies
                    // into the properties.
                    if (cmdDataParse(cmd.data))
                    {
                        eventArgs.Result = true;
                    }
                    break;
                // The reset reply's payload is not checked, and it always counts as success.
                case Cmd.RESET_ACK:
                    eventArgs.Result = true;
                    break;
                // Request codes that come back are recognised but leave Result false.
                case Cmd.READ_INFO:
                    break;
                case Cmd.RESET:
                    break;
                default:
                    break;

            }
            return eventArgs;
        }
        /// <summary>
        /// Returns false for null or any length other than 20 without changing a property;
        /// otherwise it assigns all twenty in the layout SendWriteReg uses, raising change
        /// notifications for values that differ.
        /// </summary>
        private bool cmdDataParse(byte[] data)
        {
            if (data == null)
            {
                return false;
            }
            if (data.Length != 20)
            {
                return false;
            }
            S1Baud = data[0];
            S1Bit = data[1];
            S1Parity = data[2];
            S1Stop = data[3];
            S2Baud = data[4];
            S2Bit = data[5];
            S2Parity = data[6];
            S2Stop = data[7];
            S3Baud = data[8];
            S3Bit = data[9];
            S3Parity = data[10];
            S3Stop = data[11];
            S4Baud = data[12];
            S4Bit = data[13];
            S4Parity = data[14];
            S4Stop = data[15];
            S1Add = data[16];
            S2Add = data[17];
            S3Add = data[18];
            S4Add = data[19];

            return true;
        }
    }
}
