/*
 * Drives a serial-port configuration screen for a ZLA0452 device. UI commands send requests
 * through a ProtocolV33Model that shares this view model's ComPort, and the model's receive
 * callback reports each reply back here. A Stateless state machine tracks the session: it moves
 * from IDLE through CONNECT to READY, then alternates between READY and RECV_CMD_ACK for each
 * request and its reply. Failures and user stops pass through DISCONNECT, whose 100 ms timer fires
 * TIMEOUT to return to IDLE, where the port is closed.
 */
using System;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

using Newtonsoft.Json;

using Protocol;
using SeltaVia.Tool.Protocol.V33;

using Stateless;

namespace SeltaVia.Vm
{
    public partial class ZLA0452VM : ObservableObject
    {
        /// <summary>
        /// Set true only by a successful connect reply, and cleared on entering IDLE or on unload.
        /// Operate uses it both to choose between connect and disconnect and to refuse requests.
        /// </summary>
        [ObservableProperty]
        private bool isConnected;

        /// <summary>
        /// Created in the constructor over Port, so the protocol uses the same serial port the user
        /// opens.
        /// </summary>
        public ProtocolV33Model Proto { get; set; }

        [ObservableProperty]
        private string[] uartBaudItem = { "1200", "2400", "4800", "9600", "14400", "19200", "38400", "56000", "57600", "115200" };

        [ObservableProperty]
        private string[] uartBitItem = { "7", "8" };

        [ObservableProperty]
        private string[] uartParityItem = { "NONE无", "EVEN偶", "ODD奇" };

        [ObservableProperty]
        private string[] uartStopItem = { "1", "1.5", "2" };

        /// <summary>
        /// Each entry pairs a display label with the byte value 0 or 1.
        /// </summary>
        [ObservableProperty]
        private NetModeStruct[] netModes = { new NetModeStruct { Name = "透传模式", Value = 0 }, new NetModeStruct { Name = "组网模式", Value = 1 } };

        public class NetModeStruct
        {
            public string Name { get; set; } = null!;
            public byte Value { get; set; }
        }

        [ObservableProperty]
        private string statusText = "";

        [ObservableProperty]
        private string infoText = "";

        /// <summary>
        /// Drives the TIMEOUT trigger. Its interval is set only on entering DISCONNECT, and
        /// AutoReset keeps it firing until IDLE or unload stops it.
        /// </summary>
        private System.Timers.Timer _timer = new System.Timers.Timer();

        /// <summary>
        /// Initialized before the constructor body runs, so it is already set when passed to
        /// ProtocolV33Model.
        /// </summary>
        public ComPort Port { get; set; } = new();

        public enum VmState
        {
            IDLE,
            DISCONNECT,
            CONNECT,
            CONNECT_FAIL,
            READY,
            SEND_CMD,
            RECV_CMD_ACK
        }

        public enum VmTrigger
        {
            STOP,
            END,
            TIMEOUT,
            COM_OPEN_SUCCESS,
            COM_OPEN_FAIL,
            CONNECT_SUCCESS,
            SEND_SUCCESS,
            SEND_FAIL,
            RECV_FAIL,
            RECV_SUCCESS,
            NEXT
        }

        private StateMachine<VmState, VmTrigger> fsm = new(VmState.IDLE);

        public ZLA0452VM()
        {
            Proto = new ProtocolV33Model(Port, new ParamsZLA0452());

            // Assigned rather than added, so this handler replaces any earlier one; every protocol
            // reply reaches the state machine through it.
            Proto.RecvResultEvent = new EventHandler<ProtocolV33RecvEventArgs>(PortAckEventHandler);
            _timer.AutoReset = true;
            _timer.Elapsed += Timer_Elapsed;

            // Stateless throws on a trigger the current state does not permit. This empty handler
            // drops such triggers instead, so COM_OPEN_FAIL in IDLE or TIMEOUT outside DISCONNECT
            // does nothing.
            fsm.OnUnhandledTrigger((state, trigger) => { });

            fsm.Configure(VmState.IDLE)
                .OnEntry(FsmIdleEntry)
                .Permit(VmTrigger.COM_OPEN_SUCCESS, VmState.CONNECT);

            // Entering CONNECT sends the connect frame. A connect reply moves to READY, while a
            // failed send or receive goes through CONNECT_FAIL.
            fsm.Configure(VmState.CONNECT)
                .OnEntry(FsmConnectEntry)
                .Permit(VmTrigger.SEND_FAIL, VmState.CONNECT_FAIL)
                .Permit(VmTrigger.RECV_FAIL, VmState.CONNECT_FAIL)
                .Permit(VmTrigger.CONNECT_SUCCESS, VmState.READY)
                .Permit(VmTrigger.STOP, VmState.DISCONNECT)
                .Permit(VmTrigger.END, VmState.IDLE);
                

            // Its entry fires NEXT at once, so this state only posts the failure message before
            // passing on to DISCONNECT.
            fsm.Configure(VmState.CONNECT_FAIL)
                .OnEntry(FsmConnectFailEntry)
                .Permit(VmTrigger.NEXT, VmState.DISCONNECT)
                .Permit(VmTrigger.END, VmState.IDLE);

            fsm.Configure(VmState.DISCONNECT)
                .OnEntry(FsmDisconnectEntry)
                .Permit(VmTrigger.TIMEOUT, VmState.IDLE)
                .Permit(VmTrigger.END, VmState.IDLE);

            // READY has no entry action and waits for a request command; a successful send moves
            // it to RECV_CMD_ACK.
            fsm.Configure(VmState.READY)
                .Permit(VmTrigger.SEND_SUCCESS, VmState.RECV_CMD_ACK)
                .Permit(VmTrigger.SEND_FAIL, VmState.DISCONNECT)
                .Permit(VmTrigger.STOP, VmState.DISCONNECT)
                .Permit(VmTrigger.END, VmState.IDLE);

            // A failed reply returns to READY just like a successful one, so the session stays
            // open after a single failed request.
            fsm.Configure(VmState.RECV_CMD_ACK)
                .Permit(VmTrigger.RECV_SUCCESS, VmState.READY)
                .Permit(VmTrigger.RECV_FAIL, VmState.READY)
                .Permit(VmTrigger.STOP, VmState.DISCONNECT)
                .Permit(VmTrigger.END, VmState.IDLE);
        }

        /// <summary>
        /// Params are saved before the port closes. END then moves any state other than IDLE to
        /// IDLE, whose entry closes the port and stops the timer again; in IDLE, END is dropped.
        /// </summary>
        public void Unloaded(object sender, RoutedEventArgs e)
        {
            SetStatusText("断开连接", "");
            Proto.SaveParams();
            Port.Close();
            _timer.Stop();
            IsConnected = false;
            fsm.Fire(VmTrigger.END);
        }

        /// <summary>
        /// With AutoReset true this repeats each interval, but only DISCONNECT acts on TIMEOUT.
        /// </summary>
        private void Timer_Elapsed(object? sender, System.Timers.ElapsedEventArgs e)
        {
            fsm.Fire(VmTrigger.TIMEOUT);
        }

        /// <summary>
        /// A null argument leaves that text unchanged, while an empty string clears it. For
        /// example, (null, "x") keeps the status line and replaces only the info line.
        /// </summary>
        private void SetStatusText(string? sta, string? info)
        {
            if (sta != null)
            {
                StatusText = sta;
            }

            if (info != null)
            {
                InfoText = info;
            }
        }

        /// <summary>
        /// An unknown or null tag matches no case and does nothing.
        /// </summary>
        [RelayCommand]
        private void Operate(string? tag)
        {
            switch (tag)
            {
                case "connect":
                    {
                        // Opening the port alone does not set IsConnected; that waits for the
                        // device's connect reply.
                        if (IsConnected == false)
                        {
                            if (Port.Open())
                            { //串口连接成功
                                SetStatusText("打开串口成功", "");
                                fsm.Fire(VmTrigger.COM_OPEN_SUCCESS);
                            }
                            else
                            { //串口连接失败
                                SetStatusText("打开串口失败", "请检查串口号");
                                // IDLE has no COM_OPEN_FAIL transition, so the machine stays in
                                // IDLE.
                                fsm.Fire(VmTrigger.COM_OPEN_FAIL);
                            }
                        }
                        else
                        { //串口已连接后，再次点击操作，执行断开
                            // STOP leads from CONNECT, READY or RECV_CMD_ACK to DISCONNECT, and
                            // 100 ms later to IDLE.
                            fsm.Fire(VmTrigger.STOP);
                            SetStatusText("断开连接！", "");
                        }
                    }
                    break;
                case "readConfig":
                    {
                        // The && short-circuits, so nothing is sent while disconnected. Either
                        // failure fires STOP and ends the session.
                        if (IsConnected && Proto.SendReadReg())
                        {
                            SetStatusText("读取配置...", null);
                            fsm.Fire(VmTrigger.SEND_SUCCESS);
                        }
                        else
                        {
                            SetStatusText(null, "串口操作失败");
                            fsm.Fire(VmTrigger.STOP);
                        }
                    }
                    break;
                case "writeConfig":
                    {
                        if (IsConnected && Proto.SendWriteReg())
                        {
                            fsm.Fire(VmTrigger.SEND_SUCCESS);
                            SetStatusText("写入配置...", null);
                        }
                        else
                        {
                            SetStatusText(null, "串口操作失败");
                            fsm.Fire(VmTrigger.STOP);
                        }
                    }
                    break;
                case "readInfo":
                    {
                        if (IsConnected && Proto.SendReadInfo())
                        {
                            SetStatusText("读取版本号...", "");
                            fsm.Fire(VmTrigger.SEND_SUCCESS);
                        }
                        else
                        {
                            SetStatusText(null, "串口操作失败");
                            fsm.Fire(VmTrigger.STOP);
                        }
                    }
                    break;
                case "reset":
                    {
                        if (IsConnected && Proto.SendReset())
                        {
                            SetStatusText("恢复出厂设置...", null);
                            fsm.Fire(VmTrigger.SEND_SUCCESS);
                            // Defaults are also applied to the local parameters right after the
                            // reset is sent, without waiting for its reply.
                            ResetParams();
                        }
                        else
                        {
                            SetStatusText(null, "串口操作失败");
                            fsm.Fire(VmTrigger.STOP);
                        }
                    }
                    break;
            }
        }

        [RelayCommand]
        private void ResetParams()
        {
            Proto.ResetParams();
        }

        [RelayCommand]
        private void UpdateCom()
        {
            Port.UpdataNames();
        }

        private void FsmIdleEntry()
        {
            Port.Close();
            _timer.Stop();
            IsConnected = false;
        }

        /// <summary>
        /// Calling Stop before Start restarts the 100 ms countdown, so TIMEOUT comes a full
        /// interval after entry.
        /// </summary>
        private void FsmDisconnectEntry()
        {
            _timer.Interval = 100;
            _timer.Stop();
            _timer.Start();
        }

        /// <summary>
        /// A failed send is fired from inside this entry action and carries on to CONNECT_FAIL. On
        /// success, the machine waits in CONNECT for the reply.
        /// </summary>
        private void FsmConnectEntry()
        {
            if (Proto.SendConnect() == false)
            { //发送连接报文失败
                fsm.Fire(VmTrigger.SEND_FAIL);
            }
        }

        private void FsmConnectFailEntry()
        {
            SetStatusText("建立连接失败", "检查主机是否进入配置模式");
            fsm.Fire(VmTrigger.NEXT);
        }

        private void PortAckEventHandler(object? sender, ProtocolV33RecvEventArgs protoArg)
        {
            string info;

            // From CONNECT, RECV_FAIL leads through CONNECT_FAIL to DISCONNECT; from RECV_CMD_ACK,
            // it returns to READY.
            if (protoArg.Result == false)
            { //报文数据交互失败，给状态机发送指令
                fsm.Fire(VmTrigger.RECV_FAIL);
                SetStatusText("操作执行失败", null);
                return;
            }

            switch (protoArg.RecvCmd)
            {
                case ProtocolV33Model.Cmd.CONNECT_ACK: //连接设备的返回
                    {
                        if (protoArg.Result) //连接到设备
                        {
                            // This enables the request commands in Operate, and CONNECT_SUCCESS
                            // then moves CONNECT to READY.
                            IsConnected = true;
                            info = "设备：" + protoArg.DeviceType + "-" + protoArg.Uid + " | 固件版本号：" + protoArg.Version;
                            SetStatusText("连接成功!", info);

                            fsm.Fire(VmTrigger.CONNECT_SUCCESS);
                        }

                        break;
                    }
                case ProtocolV33Model.Cmd.READ_ACK:
                    {
                        // RECV_SUCCESS returns RECV_CMD_ACK to READY for the next request.
                        fsm.Fire(VmTrigger.RECV_SUCCESS);
                        SetStatusText("读配置成功!", null);
                        break;
                    }
                case ProtocolV33Model.Cmd.WRITE_ACK:
                    {
                        fsm.Fire(VmTrigger.RECV_SUCCESS);
                        SetStatusText("写配置成功!", null);
                        break;
                    }
                case ProtocolV33Model.Cmd.READ_INFO_ACK:
                    {
                        info = "设备：ZLA0452-" + protoArg.Uid + " | 固件版本号：" + protoArg.Version;
                        SetStatusText("读版本号成功!", info);
                        fsm.Fire(VmTrigger.RECV_SUCCESS);
                        break;
                    }
                case ProtocolV33Model.Cmd.RESET_ACK:
                    {
                        SetStatusText("恢复出厂成功", null);
                        fsm.Fire(VmTrigger.RECV_SUCCESS);
                        break;
                    }
                // Other commands leave both the state machine and the status text unchanged.
                default://解析的命令，并不是自己想要的返回码
                    break;
            }
        }
    }
}
