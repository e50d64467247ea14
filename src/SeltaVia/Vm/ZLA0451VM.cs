/*
 * A view model for a serial-port configuration tool. It turns button commands into protocol
 * requests and tracks the link with a Stateless state machine. Operate opens the port or sends a
 * request through Proto, then fires a trigger. Replies come back through PortAckEventHandler,
 * which fires the matching receive trigger and updates the two status strings. The shared timer
 * only drives the short DISCONNECT-to-IDLE step. Entry actions for IDLE and DISCONNECT close the
 * port, clear IsConnected and manage that timer.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Stateless;
using System;
using System.Timers;
using System.Windows;
using Protocol;
using SeltaVia.Tool.Protocol.V32;
using static Protocol.ProtocolV32Model;

namespace SeltaVia.Vm
{
    public partial class ZLA0451VM : ObservableObject
    {
        public ProtocolV32Model Proto { get; set; }
        /// <summary>
        /// Created here and passed to the protocol model in the constructor, so Proto and the view
        /// model both use the same port object.
        /// </summary>
        public ComPort Port { get; set; } = new ComPort();

        [ObservableProperty]
        string[] uartBaudItem = { "1200", "2400", "4800", "9600", "14400", "19200", "38400", "56000", "57600", "115200"};

        [ObservableProperty]
        string[] uartBitItem = { "7", "8" };

        [ObservableProperty]
        string[] uartParityItem = { "NONE无", "EVEN偶", "ODD奇" };

        [ObservableProperty]
        string[] uartStopItem = { "1", "1.5", "2" };

        public class NetModeStruct
        {
            public string Name { get; set; }
            public byte Value{ get; set; }
        }

        /// <summary>
        /// The Value bytes 0 and 1 are what the binding receives for the two listed modes.
        /// </summary>
        [ObservableProperty]
        NetModeStruct[] netModes = new NetModeStruct[] { new NetModeStruct { Name= "透传模式", Value = 0},
            new NetModeStruct { Name= "组网模式", Value = 1} };


        [ObservableProperty]
        string statusText = "";

        [ObservableProperty]
        string infoText = "";

        [ObservableProperty]
        bool isConnected;

        /// <summary>
        /// Only started in DISCONNECT. With AutoReset on, it keeps raising TIMEOUT every 100 ms
        /// until FsmIdleEntry stops it.
        /// </summary>
        System.Timers.Timer _timer = new();

        /// <summary>
        /// The tag chooses the action. A tag that matches no case does nothing.
        /// </summary>
        [RelayCommand]
        void Operate(string tag)
        {
            switch (tag)
            {
                case "connect":
                    // When connected, STOP moves READY, CONNECT or RECV_CMD_ACK to DISCONNECT, and
                    // the timer then completes the move to IDLE.
                    if (IsConnected)
                    {
                        fsm.Fire(VmTrigger.STOP);
                        SetStatusText("断开连接！", "");
                    }
                    else
                    {
                        // A successful open moves IDLE to CONNECT, whose entry action sends the
                        // connect request. IsConnected stays false until CONNECT_ACK arrives.
                        if (Port.Open())
                        {
                            SetStatusText("打开串口成功", "");
                            fsm.Fire( VmTrigger.COM_OPEN_SUCCESS );
                        }
                        else
                        {
                            SetStatusText("打开串口失败", "请检查串口号");
                            fsm.Fire(VmTrigger.COM_OPEN_FAIL);
                        }
                    }
                    break;
                case "readConfig":
                    // IsConnected is checked first, so no request is sent while disconnected. STOP
                    // is then fired in IDLE, where the machine has no transition for it and
                    // ignores it.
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
                    break;
                case "writeConfig":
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
                    break;
                case "readInfo":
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
                    break;
                case "reset":
                    if (IsConnected && Proto.SendReset())
                    {
                        SetStatusText("恢复出厂设置...", null);
                        fsm.Fire(VmTrigger.SEND_SUCCESS);
                        // Proto's parameters are reset on the host side right after the
                        // factory-reset request is sent, without waiting for RESET_ACK.
                        ResetParams();
                    }
                    else
                    {
                        SetStatusText(null, "串口操作失败");
                        fsm.Fire(VmTrigger.STOP);
                    }
                    break;
            }
        }

        [RelayCommand]
        void ResetParams()
        {
            Proto.ResetParams();
        }

        [RelayCommand]
        void UpdateCom()
        {
            Port.UpdataNames();
        }

        /// <summary>
        /// Teardown when the view unloads. Parameters are saved before the port is closed.
        /// </summary>
        public void Unloaded(object sender, RoutedEventArgs e)
        {
            SetStatusText("断开连接", "");
            Proto.SaveParams();
            Port.Close();
            _timer.Stop();
            IsConnected = false;
            // END goes to IDLE from every non-IDLE state. If the machine is already in IDLE, the
            // trigger is ignored.
            fsm.Fire( VmTrigger.END );
        }

        /// <summary>
        /// 定时器设计
        /// </summary>
        private void Timer_Elapsed(object? sender, ElapsedEventArgs e)
        {
            // Only DISCONNECT handles TIMEOUT. In any other state the unhandled-trigger hook
            // swallows it.
            fsm.Fire(VmTrigger.TIMEOUT);
        }

        /// <summary>
        /// 界面状态更新
        /// </summary>
        /// <param name="sta"></param>
        /// <param name="info"></param>
        private void SetStatusText(string sta, string info)
        {
            // Passing null leaves that text as it is, while passing "" clears it.
            if (sta != null)
            {
                StatusText = sta;
            }
            if (info != null)
            {
                InfoText = info;
            }
        }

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
            NEXT,
        }

        /// <summary>
        /// Every trigger in this class goes to this single machine, which starts in IDLE.
        /// </summary>
        private StateMachine<VmState, VmTrigger> fsm = new StateMachine<VmState, VmTrigger>(VmState.IDLE);
        public ZLA0451VM()
        {
            Proto = new ProtocolV32Model(Port, new ParamsZLA0451());
            // Every reply or receive error from the protocol model comes to PortAckEventHandler.
            Proto.RecvResultEvent = PortAckEventHandler;

            _timer.AutoReset = true;
            _timer.Elapsed += Timer_Elapsed;

            // A trigger with no transition in the current state is dropped silently instead of
            // throwing. Operate relies on this when it fires STOP while idle.
            fsm.OnUnhandledTrigger((VmState, VmTrigger) => { });

            fsm.Configure(VmState.IDLE)
                .OnEntry(FsmIdleEntry)
                .Permit(VmTrigger.COM_OPEN_SUCCESS, VmState.CONNECT);

            // CONNECT waits for the connect reply. A send failure or RECV_FAIL goes to
            // CONNECT_FAIL, and CONNECT_ACK fires CONNECT_SUCCESS to reach READY.
            fsm.Configure(VmState.CONNECT)
                .OnEntry(FsmConnectEntry)
                .Permit(VmTrigger.SEND_FAIL, VmState.CONNECT_FAIL)
                .Permit(VmTrigger.RECV_FAIL, VmState.CONNECT_FAIL)
                .Permit(VmTrigger.CONNECT_SUCCESS, VmState.READY)
                .Permit(VmTrigger.STOP, VmState.DISCONNECT)
                .Permit(VmTrigger.END, VmState.IDLE);

            fsm.Configure(VmState.CONNECT_FAIL)
                .OnEntry(FsmConnectFailEntry)
                .Permit(VmTrigger.NEXT, VmState.DISCONNECT)
                .Permit(VmTrigger.END, VmState.IDLE);

            // DISCONNECT is a short pause. Its entry action starts the timer, and the first
            // TIMEOUT moves the machine to IDLE.
            fsm.Configure(VmState.DISCONNECT)
                .OnEntry(FsmDisconnectEntry)
                .Permit(VmTrigger.TIMEOUT, VmState.IDLE)
                .Permit(VmTrigger.END, VmState.IDLE);

            // Only READY accepts a new request. SEND_SUCCESS fired from any other state is
            // ignored, so the state stays unchanged.
            fsm.Configure(VmState.READY)
                .Permit(VmTrigger.SEND_SUCCESS, VmState.RECV_CMD_ACK)
                .Permit(VmTrigger.SEND_FAIL, VmState.DISCONNECT)
                .Permit(VmTrigger.STOP, VmState.DISCONNECT)
                .Permit(VmTrigger.END, VmState.IDLE);

            // Both a good and a failed reply return to READY, so a failed read or write keeps the
            // link open.
            fsm.Configure(VmState.RECV_CMD_ACK)
                .Permit(VmTrigger.RECV_SUCCESS, VmState.READY)
                .Permit(VmTrigger.RECV_FAIL, VmState.READY)
                .Permit(VmTrigger.STOP, VmState.DISCONNECT)
                .Permit(VmTrigger.END, VmState.IDLE);
        }

        /// <summary>
        /// Runs on every entry to IDLE, including after END. Closing the port again there follows
        /// the port close already done in Unloaded.
        /// </summary>
        private void FsmIdleEntry()
        {
            Port.Close();
            _timer.Stop();
            IsConnected = false;
        }

        private void FsmDisconnectEntry()
        {
            // The interval is set and the timer restarted so the 100 ms count starts from this
            // entry.
            _timer.Interval = 100;
            _timer.Stop();
            _timer.Start();
        }

        /// <summary>
        /// SEND_FAIL fired here moves CONNECT to CONNECT_FAIL. A successful send leaves the machine
        /// waiting for the reply.
        /// </summary>
        private void FsmConnectEntry()
        {
            if (false == Proto.SendConnect())
            {
                fsm.Fire(VmTrigger.SEND_FAIL);
            }
        }

        /// <summary>
        /// The failure message is shown, then NEXT leads to DISCONNECT. Path: CONNECT_FAIL →
        /// DISCONNECT → (100 ms) → IDLE.
        /// </summary>
        private void FsmConnectFailEntry()
        {
            SetStatusText("建立连接失败", "检查主机是否进入配置模式");
            fsm.Fire(VmTrigger.NEXT);
        }

        private void PortAckEventHandler(object sender, ProtocolV32RecvEventArgs protoArg)
        {
            // A failed result fires RECV_FAIL whatever the command was. In CONNECT it leads to
            // CONNECT_FAIL, and in RECV_CMD_ACK it returns to READY.
            if (false == protoArg.Result)
            {
                fsm.Fire(VmTrigger.RECV_FAIL);
                SetStatusText("操作执行失败", null);
                return;
            }

            // Each known acknowledgement fires RECV_SUCCESS, except CONNECT_ACK, which fires
            // CONNECT_SUCCESS. An unknown command changes neither the state nor the texts.
            switch (protoArg.RecvCmd)
            {
                case Cmd.CONNECT_ACK:
                    if (protoArg.Result)
                    {
                        // IsConnected is set only here, before CONNECT_SUCCESS moves the machine
                        // to READY, so commands are accepted from then on.
                        IsConnected = true;
                        string info = "设备：" + protoArg.DeviceType + "-" + protoArg.Uid + " | 固件版本号：" + protoArg.Version;
                        SetStatusText("连接成功!", info);
                        fsm.Fire( VmTrigger.CONNECT_SUCCESS );
                    }
                    break;
                case Cmd.READ_ACK:
                    fsm.Fire(VmTrigger.RECV_SUCCESS);
                    SetStatusText("读配置成功!", null);
                    break;
                case Cmd.WRITE_ACK:
                    fsm.Fire(VmTrigger.RECV_SUCCESS);
                    SetStatusText("写配置成功!", null);
                    break;
                // Unlike the connect message, this info line uses a fixed device prefix rather
                // than protoArg.DeviceType.
                case Cmd.READ_INFO_ACK:
                    {
                        string info = "设备：ZLA0451-" + protoArg.Uid + " | 固件版本号：" + protoArg.Version;
                        SetStatusText("读版本号成功!", info);
                        fsm.Fire(VmTrigger.RECV_SUCCESS);
                    }
                    break;
                case Cmd.RESET_ACK:
                    SetStatusText("恢复出厂成功", null);
                    fsm.Fire(VmTrigger.RECV_SUCCESS);
                    break;
                default:
                    break;
            }
        }
    }
}
