/*
 * Drives a serial-port device protocol by packing connect, disconnect, info, reset and register
 * read/write commands and sending each with a 500 ms acknowledgement wait. Replies come back
 * through the port's AckEvent into PortAckEventHandler. There they are decoded by RecvDataParse
 * and raised to listeners as ProtocolRecvEventArgs on RecvResultEvent. Device settings live in
 * observable properties: a register-read reply overwrites them, and a register write sends them
 * after handing them to the injected parameter store. Each change of NetMode recomputes the six
 * ModeSelectEnable flags.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Collections.Generic;
using System.Text;
using SeltaVia.Tool;
using static Protocol.ProtocolV30Model;
using SeltaVia.Tool.Protocol;
using SeltaVia.Tool.Protocol.V20;

namespace Protocol
{
    public partial class ProtocolV20Model : ObservableObject
    {
        /// <summary>
        /// Each request code has its acknowledgement at the next value up, for example CONNECT 0x11
        /// and CONNECT_ACK 0x12, and RecvDataParse switches on the acknowledgement codes.
        /// </summary>
        public enum Cmd
        {
            ADV = 0x10,

            CONNECT = 0x11,
            CONNECT_ACK = 0x12,
            DISCONNECT = 0x13,
            DISCONNECT_ACK = 0x14,

            READ_INFO = 0x21,
            READ_INFO_ACK = 0x22,

            RESET = 0x25,
            RESET_ACK = 0x26,

            REG_WRITE = 0x35,
            REG_WRITE_ACK = 0x36,
            REG_READ = 0x37,
            REG_READ_ACK = 0x38,
        }

        /// <summary>
        /// 数据通用事件
        /// </summary>
        public EventHandler<ProtocolRecvEventArgs> RecvResultEvent;

        /// <summary>
        /// Keyed by the first payload byte of CONNECT_ACK and READ_INFO_ACK; a byte with no entry
        /// makes that reply parse as failed.
        /// </summary>
        public static readonly Dictionary<byte, string> DeviceTypeDict = new Dictionary<byte, string>()
        {
            { 0x01, "ZLA01[1/2/3]" },
            { 0x02, "ZLA014" },
            { 0x03, "ZLA0421" },
            { 0x04, "ZLA0441" },
            { 0x05, "ZLA015" },
        };

        /// <summary>
        /// Used both to send frames and, through its AckEvent, to deliver replies.
        /// </summary>
        ComPort _port;

        /// <summary>
        /// Parameter store that the update, reset and save methods hand this model to.
        /// </summary>
        ProtocolV20ParamsIF _V20Params;

        #region Parameters *************************************************************************************************
        [ObservableProperty]
        byte loraCh;

        [ObservableProperty]
        byte loraSpeed;

        [ObservableProperty]
        byte loraPower;

        [ObservableProperty]
        byte uartBaud;

        [ObservableProperty]
        byte uartBit;

        [ObservableProperty]
        byte uartParity;

        [ObservableProperty]
        byte uartStop;

        [ObservableProperty]
        byte netMode;

        [ObservableProperty]
        byte netAddOut;

        /// <summary>
        /// Sent and read as two bytes, high byte first.
        /// </summary>
        [ObservableProperty]
        UInt16 locolAdd;

        [ObservableProperty]
        UInt16 destAdd;

        [ObservableProperty]
        UInt16 relayAdd1;

        [ObservableProperty]
        UInt16 relayAdd2;

        [ObservableProperty]
        UInt16 relayAdd3;

        [ObservableProperty]
        UInt16 relayAdd4;

        [ObservableProperty]
        byte encrypt;

        /// <summary>
        /// Sent only when Encrypt is nonzero, as 16 ASCII bytes padded with '0'.
        /// </summary>
        [ObservableProperty]
        string password;


        /// <summary>
        /// Six flags chosen per NetMode value by OnNetModeChanging; the array is replaced, never
        /// edited in place.
        /// </summary>
        [ObservableProperty]
        bool[] modeSelectEnable = new bool[6];
        #endregion

        /// <summary>
        /// Assigning AckEvent with = replaces any handler the port already had, so this model
        /// becomes its only reply consumer.
        /// </summary>
        public ProtocolV20Model(ComPort port, ProtocolV20ParamsIF v20param)
        {
            _port = port;
            _port.AckEvent = PortAckEventHandler;

            _V20Params = v20param;

            UpdataParams();

            // The generated changing hook runs only when the setter sees a different value, so if
            // the loaded NetMode equals the default 0 it would never fire; calling it directly
            // makes ModeSelectEnable match the loaded mode.
            OnNetModeChanging(NetMode);
        }

        /// <summary>
        /// 串口数据处理通用回调函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="portRecvArg"></param>
        private void PortAckEventHandler(object sender, ComPortAckArgs portRecvArg)
        {
            // Starts as failed, so a port error or a success with no data reaches listeners with
            // Result false and no RecvCmd.
            ProtocolRecvEventArgs eventArgs = new ProtocolRecvEventArgs(false);

            if (portRecvArg.Result == ComPortAckArgs.ResultEnum.SUCCESS)
            {
                if (portRecvArg.Data == null)
                {
                    RecvResultEvent?.Invoke(this, eventArgs);
                    return;
                }

                eventArgs = RecvDataParse(portRecvArg.Data);
                RecvResultEvent?.Invoke(this, eventArgs);
            }
            else
            {
                RecvResultEvent?.Invoke(this, eventArgs);
            }
        }

        public void UpdataParams()
        {
            _V20Params.UpdataParams(this);
        }

        public void ResetParams()
        {
            _V20Params.ResetParams(this);
        }

        public void SaveParams()
        {
            _V20Params.SaveParams(this);
        }

        /// <summary>
        /// 发送连接
        /// </summary>
        /// <returns></returns>
        public bool SendConnect()
        {
            // The bool is whatever SendAck returns, or false when there is no port; the device's
            // answer is handled separately in PortAckEventHandler.
            byte[] sendBuff = Command.Pack((byte)Cmd.CONNECT);
            return _port?.SendAck(sendBuff, 500) ?? false;
        }

        /// <summary>
        /// 发送断连
        /// </summary>
        /// <returns></returns>
        public bool SendDisconnect()
        {
            byte[] sendBuff = Command.Pack((byte)Cmd.DISCONNECT);
            return _port?.SendAck(sendBuff, 500) ?? false;
        }

        /// <summary>
        /// 发送读取设备信息命令
        /// </summary>
        /// <returns></returns>
        public bool SendReadInfo()
        {
            byte[] sendBuff = Command.Pack((byte)Cmd.READ_INFO);
            return _port?.SendAck(sendBuff, 500) ?? false;
        }

        /// <summary>
        /// 发送设备复位命令
        /// </summary>
        /// <returns></returns>
        public bool SendReset()
        {
            byte[] sendBuff = Command.Pack((byte)Cmd.RESET);
            return _port?.SendAck(sendBuff, 500) ?? false;
        }

        /// <summary>
        /// 发送读参数命令
        /// </summary>
        /// <returns></returns>
        public bool SendReadReg()
        {
            // Requests the same six blocks, as start address and byte count, that SendWriteReg
            // writes; the 0x80 password block is not requested, so a read leaves Password
            // unchanged unless the reply includes it.
            List<RegisterElement> requestElements = new List<RegisterElement>();
            requestElements.Add(new RegisterElement(0x10, 3));
            requestElements.Add(new RegisterElement(0x20, 4));
            requestElements.Add(new RegisterElement(0x40, 2));
            requestElements.Add(new RegisterElement(0x50, 4));
            requestElements.Add(new RegisterElement(0x60, 8));
            requestElements.Add(new RegisterElement(0x70, 1));

            byte[] requests = Register.Pack(requestElements);

            byte[] sendBuff = Command.Pack((byte)Cmd.REG_READ, requests);

            return _port?.SendAck(sendBuff, 500) ?? false;
        }

        /// <summary>
        /// 发送写参数命令
        /// </summary>
        /// <returns></returns>
        public bool SendWriteReg()
        {
            // Persists the current values before building the frame, so the store holds them
            // whether or not the send succeeds.
            _V20Params.SaveParams(this);

            List<RegisterElement> requestElements = new List<RegisterElement>();
            byte[] buff;

            buff = new byte[3];
            buff[0] = LoraCh;
            buff[1] = LoraSpeed;
            buff[2] = LoraPower;
            requestElements.Add(new RegisterElement(0x10, 3, buff));

            buff = new byte[4];
            buff[0] = UartBaud;
            buff[1] = UartBit;
            buff[2] = UartParity;
            buff[3] = UartStop;
            requestElements.Add(new RegisterElement(0x20, 4, buff));

            buff = new byte[2];
            buff[0] = NetMode;
            buff[1] = NetAddOut;
            requestElements.Add(new RegisterElement(0x40, 2, buff));

            buff = new byte[4];
            // High byte first, for example LocolAdd 0x1234 becomes 0x12 then 0x34; RegDataParse
            // reverses this.
            buff[0] = (byte)(LocolAdd >> 8);
            buff[1] = (byte)(LocolAdd);
            buff[2] = (byte)(DestAdd >> 8);
            buff[3] = (byte)(DestAdd);
            requestElements.Add(new RegisterElement(0x50, 4, buff));

            buff = new byte[8];
            buff[0] = (byte)(RelayAdd1 >> 8);
            buff[1] = (byte)(RelayAdd1);
            buff[2] = (byte)(RelayAdd2 >> 8);
            buff[3] = (byte)(RelayAdd2);
            buff[4] = (byte)(RelayAdd3 >> 8);
            buff[5] = (byte)(RelayAdd3);
            buff[6] = (byte)(RelayAdd4 >> 8);
            buff[7] = (byte)(RelayAdd4);
            requestElements.Add(new RegisterElement(0x60, 8, buff));

            buff = new byte[1];
            buff[0] = Encrypt;
            requestElements.Add(new RegisterElement(0x70, 1, buff));

            // For example "abc" becomes "abc0000000000000"; the block is added only while Encrypt
            // is nonzero.
            string paddingPassword = Password.PadRight(16, '0');
            if (Encrypt != 0)
            {
                requestElements.Add(new RegisterElement(0x80, 16, Encoding.ASCII.GetBytes(paddingPassword)));
            }

            byte[] requests = Register.Pack(requestElements);

            byte[] sendBuff = Command.Pack((byte)Cmd.REG_WRITE, requests);

            return _port?.SendAck(sendBuff, 500) ?? false;
        }

        /// <summary>
        /// Returns Result false when the frame cannot be unpacked; otherwise RecvCmd is set from
        /// the raw command byte, and only the acknowledgement cases below can set Result true.
        /// </summary>
        public ProtocolRecvEventArgs RecvDataParse(byte[] data)
        {
            ProtocolRecvEventArgs portRecvArg = new ProtocolRecvEventArgs(false);
            Command command = Command.Unpack(data);

            if (command == null)
            {
                return portRecvArg;
            }
            portRecvArg.RecvCmd = (Cmd)command.cmd;

            // 根据命令解析数据
            switch ((Cmd)command.cmd)
            {
                case Cmd.CONNECT_ACK:
                    // Payload is one type byte, four version bytes and four ID bytes. A type byte
                    // that is not a key of DeviceTypeDict leaves Result false.
                    if (command.data_len == 9 && DeviceTypeDict.TryGetValue(command.data[0], out string connectType))
                    {
                        portRecvArg.DeviceType = connectType;
                        portRecvArg.Version = $"{command.data[1]}.{command.data[2]}.{command.data[3]}.{command.data[4]}";
                        portRecvArg.Uid = string.Format("{0:x2}{1:x2}{2:x2}{3:x2}", command.data[5], command.data[6], command.data[7], command.data[8]);
                        portRecvArg.Result = true;
                    }
                    break;
                case Cmd.DISCONNECT_ACK:
                    portRecvArg.Result = true;
                    break;
                case Cmd.READ_INFO_ACK:
                    if (command.data_len == 9 && DeviceTypeDict.TryGetValue(command.data[0], out string infoType))
                    {
                        portRecvArg.DeviceType = infoType;
                        portRecvArg.Version = $"{command.data[1]}.{command.data[2]}.{command.data[3]}.{command.data[4]}";
                        portRecvArg.Uid = string.Format("{0:x2}{1:x2}{2:x2}{3:x2}", command.data[5], command.data[6], command.data[7], command.data[8]);
                        portRecvArg.Result = true;
                    }
                    break;
                case Cmd.REG_WRITE_ACK:
                    // Any nonzero first payload byte counts as success.
                    portRecvArg.Result = Convert.ToBoolean(command.data[0]);
                    break;
                case Cmd.REG_READ_ACK:
                    // The register values are written straight into this model's properties, not
                    // copied into the event args.
                    if (RegDataParse(command.data))
                    {
                        portRecvArg.Result = true;
                    }
                    break;
                case Cmd.RESET_ACK:
                    portRecvArg.Result = true;
                    break;
                default:break;
            }

            return portRecvArg;
        }

        /// <summary>
        /// Returns false only for null data or an unpack failure. Blocks with an unknown address or
        /// an unexpected count are skipped, and the result stays true.
        /// </summary>
        private bool RegDataParse(byte[] data)
        {
            if (data == null)
            {
                return false;
            }

            List<RegisterElement> registers = Register.Unpack(data);
            if(registers == null)
            {
                return false;
            }

            foreach (var register in registers)
            {
                switch (register.RegAdd)
                {
                    case 0x10:
                        if (register.Count == 3 && register.Data != null)
                        {
                            LoraCh = register.Data[0];
                            LoraSpeed = register.Data[1];
                            LoraPower = register.Data[2];
                        }
                        break;
                    case 0x20:
                        if (register.Count == 4 && register.Data != null)
                        {
                            UartBaud = register.Data[0];
                            UartBit = register.Data[1];
                            UartParity = register.Data[2];
                            UartStop = register.Data[3];
                        }
                        break;
                    case 0x40:
                        if (register.Count == 2 && register.Data != null)
                        {
                            // Setting NetMode runs OnNetModeChanging, so ModeSelectEnable follows
                            // the mode read from the device.
                            NetMode = register.Data[0];
                            NetAddOut = register.Data[1];
                        }
                        break;
                    case 0x50:
                        if (register.Count == 4 && register.Data != null)
                        {
                            // Rebuilds each address from high then low byte, for example 0x12,
                            // 0x34 gives 0x1234.
                            LocolAdd = (ushort)((register.Data[0] << 8) + register.Data[1]);
                            DestAdd = (ushort)((register.Data[2] << 8) + register.Data[3]);
                        }
                        break;
                    case 0x60:
                        if (register.Count == 8 && register.Data != null)
                        {
                            RelayAdd1 = (ushort)((register.Data[0] << 8) + register.Data[1]);
                            RelayAdd2 = (ushort)((register.Data[2] << 8) + register.Data[3]);
                            RelayAdd3 = (ushort)((register.Data[4] << 8) + register.Data[5]);
                            RelayAdd4 = (ushort)((register.Data[6] << 8) + register.Data[7]);
                        }
                        break;
                    case 0x70:
                        if (register.Count == 1 && register.Data != null)
                        {
                            Encrypt = register.Data[0];
                        }
                        break;
                    case 0x80:
                        if (register.Count == 16 && register.Data != null)
                        {
                            // All 16 bytes are decoded, padding included, so a written "abc" reads
                            // back as "abc0000000000000".
                            Password = Encoding.ASCII.GetString(register.Data);
                        }
                        break;
                    default:
                        break;
                }
            }
            return true;
        }

        #region Parameters方法*************************************************************************************************
        /// <summary>
        /// Runs with the incoming value before it is stored. Modes other than the six listed leave
        /// the previous flags in place, for example 0x03 keeps whatever the last known mode set.
        /// Each case assigns a new array so the property setter sees a new reference and raises
        /// change notification.
        /// </summary>
        partial void OnNetModeChanging(byte value)
        {
            switch (value)
            {
                case 0x00:
                    ModeSelectEnable = new bool[] { true, false, false, false, false, true };
                    break;
                case 0x01:
                    ModeSelectEnable = new bool[] { true, false, true, false, false, true };
                    break;
                case 0x02:
                    ModeSelectEnable = new bool[] { true, true, false, false, false, true };
                    break;
                case 0x10:
                    ModeSelectEnable = new bool[] { false, false, false, true, false, false };
                    break;
                case 0x11:
                    ModeSelectEnable = new bool[] { false, false, false, true, true, false };
                    break;
                case 0x20:
                    ModeSelectEnable = new bool[] { false, false, false, false, false, false};
                    break;
                default:
                    break;
            }
        }

        partial void OnModeSelectEnableChanged(bool[] value)
        {
        }
        #endregion
    }
}
