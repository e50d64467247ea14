/*
 * Drives configuration of a serial-attached device through a button command, a Stateless state
 * machine and acknowledgement events from the protocol model. Operate sends a request through
 * Proto and fires SEND_SUCCESS or a failure trigger. Proto raises RecvResultEvent on each reply,
 * and PortAckEventHandler maps the result to RECV_SUCCESS, RECV_FAIL or CONNECT_SUCCESS.
 * Disconnection passes through DISCONNECT, where a 100 ms timer fires TIMEOUT to reach IDLE, which
 * closes the port. Triggers not permitted in the current state are silently ignored.
 */
using HandyControl.Controls;
using Stateless;
using System;
using System.Timers;
using System.Windows;
using SeltaVia.Tool.Protocol;
using SeltaVia.Tool.Protocol.V41;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.ComponentModel;


namespace SeltaVia.Vm
{
    public partial class ZLA0811VM:ObservableObject
    {

        /// <summary>
        /// Set true only when a CONNECT_ACK arrives, and set false on IDLE entry and on unload.
        /// Every device command in Operate checks it first.
        /// </summary>
        [ObservableProperty]
        private bool isConnected;


        /// <summary>
        /// Choice lists for the UI's serial and mode selectors, exposed as observable properties.
        /// </summary>
        [ObservableProperty]
        private string[] uartBaudItem = new string[] { "1200", "2400", "4800","9600","14400","19200","38400","57600","115200" };
        [ObservableProperty]
        private string[] uartBitItem = new string[] { "7", "8" };
        [ObservableProperty]
        private string[] uartParityItem = new string[] { "NONE无", "EVEN偶", "ODD奇" };
        [ObservableProperty]
        private string[] uartStopItem = new string[] { "1", "1.5", "2" };
        [ObservableProperty]
        private string[] modeItem = new string[] { "主机模式", "从机模式" };

        /// <summary>
        /// This same port instance is handed to Proto in the constructor, so opening or closing it
        /// here affects the protocol's traffic.
        /// </summary>
        public Protocol.ComPort Port { get; set; } = new Protocol.ComPort();


        public Protocol.ProtocolV41Model Proto { get; set; }

        [ObservableProperty]
        private string statusText = "";

        [ObservableProperty]
        private string infoText = "";

        /// <summary>
        /// Used only to delay the move from DISCONNECT to IDLE. Elapsed runs on a thread-pool
        /// thread because no SynchronizingObject is set.
        /// </summary>
        private System.Timers.Timer _timer = new System.Timers.Timer();


        /// <summary>
        /// Starts in IDLE, and IDLE's entry action does not run for this initial state.
        /// </summary>
        StateMachine<VmState, VmTrigger> fsm = new(VmState.IDLE);


        public ZLA0811VM()
        {
            Proto = new(Port, new ParamsZLA0811());
            // Every device reply reaches the state machine through this subscription.
            Proto.RecvResultEvent+=PortAckEventHandler;

            // With AutoReset the timer keeps firing TIMEOUT until IDLE entry stops it. Ticks in
            // states that do not permit TIMEOUT are ignored.
            _timer.AutoReset = true;
            _timer.Elapsed += Timer_Elapsed;

            // Without this no-op, Stateless throws InvalidOperationException for an unpermitted
            // trigger, such as COM_OPEN_FAIL in IDLE or END while already IDLE.
            fsm.OnUnhandledTrigger((a,b)=> { });

            fsm.Configure(VmState.IDLE)
                .OnEntry(FsmIdleEntry)
                .Permit(VmTrigger.COM_OPEN_SUCCESS,VmState.CONNECT);




            // Entering CONNECT sends the connect request. Its reply arrives later through
            // PortAckEventHandler.
            fsm.Configure(VmState.CONNECT)
            .OnEntry(FsmConnectEntry)
            .Permit(VmTrigger.SEND_FAIL,VmState.CONNECT_FAIL)
            .Permit(VmTrigger.RECV_FAIL,VmState.CONNECT_FAIL)
            .Permit(VmTrigger.CONNECT_SUCCESS,VmState.READY)
            .Permit(VmTrigger.STOP,VmState.DISCONNECT)
            .Permit(VmTrigger.END,VmState.IDLE);

            // The entry action immediately fires NEXT, so this state only reports the failure and
            // passes on to DISCONNECT.
            fsm.Configure(VmState.CONNECT_FAIL)
            .OnEntry(FsmConnectFailEntry)
            .Permit(VmTrigger.NEXT, VmState.DISCONNECT)
            .Permit(VmTrigger.END, VmState.IDLE);

            // Left only by TIMEOUT from the timer started on entry, or by END.
            fsm.Configure(VmState.DISCONNECT)
            .OnEntry(FsmDisconnectEntry)
            .Permit(VmTrigger.TIMEOUT,VmState.IDLE)
            .Permit(VmTrigger.END,VmState.IDLE);


            // Each sent command moves to RECV_CMD_ACK to wait for its acknowledgement.
            fsm.Configure(VmState.READY)
                 .Permit(VmTrigger.SEND_SUCCESS, VmState.RECV_CMD_ACK)
                 .Permit(VmTrigger.SEND_FAIL, VmState.DISCONNECT)
                 .Permit(VmTrigger.STOP, VmState.DISCONNECT)
                 .Permit(VmTrigger.END, VmState.IDLE);

            // A failed reply also returns to READY, so one bad acknowledgement does not drop the
            // connection.
            fsm.Configure(VmState.RECV_CMD_ACK)
                .Permit(VmTrigger.RECV_SUCCESS, VmState.READY)
                .Permit(VmTrigger.RECV_FAIL, VmState.READY)
                .Permit(VmTrigger.STOP, VmState.DISCONNECT)
                .Permit(VmTrigger.END, VmState.IDLE);
        }


        /// <summary>
        /// Saves parameters before closing the port. END then leads to IDLE, whose entry closes the
        /// port and stops the timer again. If the machine is already IDLE, END is ignored.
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


        private void Timer_Elapsed(object? sender, ElapsedEventArgs e)
        {
            fsm.Fire(VmTrigger.TIMEOUT);
        }

        private void SetStatusText(string? sta, string? info)
        {
            // A null argument leaves that text unchanged, while "" clears it.
            if (sta != null)
            {
                StatusText = sta;
            }
            if (info != null)
            {
                InfoText = info;
            }
        }


        [RelayCommand]
        private void Operate(string tag)
        {
            switch (tag)
            {
                case "connect":
                    // The "connect" tag toggles: when not connected it opens the port, and
                    // otherwise it starts a disconnect.
                    if (!IsConnected)
                    {
                        //打开串口
                        if (Port.Open())
                        {
                            //发连接指令
                            SetStatusText("打开串口成功", "");
                            fsm.Fire(VmTrigger.COM_OPEN_SUCCESS);
                        }
                        else
                        {
                            SetStatusText("打开串口失败", "请检查串口号");
                            // IDLE does not permit COM_OPEN_FAIL, so the machine stays in IDLE.
                            fsm.Fire(VmTrigger.COM_OPEN_FAIL);
                        }
                    }
                    else
                    {
                        // STOP moves CONNECT, READY or RECV_CMD_ACK to DISCONNECT. IsConnected
                        // stays true until IDLE entry.
                        fsm.Fire(VmTrigger.STOP);
                        SetStatusText("断开连接！", "");
                    }
                    break;
                case "readConfig":
                    // Short-circuit evaluation sends the request only when connected. If the send
                    // fails, the connection is torn down.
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
                    if (IsConnected)
                    {

                        // Unlike the other commands, a failed write send only updates the status
                        // and keeps the state and connection.
                        if (Proto.SendWriteReg())
                        {
                            fsm.Fire(VmTrigger.SEND_SUCCESS);
                            SetStatusText("写入配置...", null);
                        }
                        else
                        {
                            SetStatusText("写入配置失败.", null);
                        }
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
                        // Device parameters held in Proto are reset locally only after the reset
                        // request was sent.
                        ResetParams();
                    }
                    else
                    {
                        SetStatusText(null, "串口操作失败");
                        fsm.Fire(VmTrigger.STOP);
                    }

                    break;
                case "copyName":
                    // Copies the device name into the bind name with no connection check.
                    Proto.BindName = Proto.DevName;
                    break;
                default:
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
            // Reached after a disconnect, a connect failure or an unload, so the port is closed on
            // every path back to IDLE.
            Port.Close();
            _timer.Stop();
            IsConnected =false;
        }

        private void FsmDisconnectEntry()
        {
            // Stop then Start restarts the countdown, so TIMEOUT comes about 100 ms after entering
            // DISCONNECT.
            _timer.Interval = 100;
            _timer.Stop();
            _timer.Start();
        }

        private void FsmConnectEntry()
        {
            // Only a failed send is handled here. On success the machine waits in CONNECT for
            // CONNECT_ACK or RECV_FAIL.
            if(!Proto.SendConnect())
            {
                fsm.Fire(VmTrigger.SEND_FAIL);
            }

        }

        private void FsmConnectFailEntry()
        {
            SetStatusText("建立连接失败", "检查主机是否进入配置模式");
            fsm.Fire(VmTrigger.NEXT);
        }


        private void PortAckEventHandler(object sender,Protocol.ProtocolV41RecvEventArgs protoArg)
        {
            string info;
            // A failed reply fires RECV_FAIL: in CONNECT this leads to CONNECT_FAIL and then
            // disconnect, and in RECV_CMD_ACK it returns to READY.
            if(!protoArg.Result)
            {
                fsm.Fire(VmTrigger.RECV_FAIL);
                SetStatusText("操作执行失败", null);
                return;
            }

            switch (protoArg.RecvCmd)
            {
                case Protocol.ProtocolV41Model.Cmd.CONNECT_ACK:
                    // Always true here because failed results returned above.
                    if (protoArg.Result)
                    {
                        IsConnected = true;
                        info = "设备：" + protoArg.DeviceType + " | 固件版本号：" + protoArg.Version;
                        SetStatusText("连接成功!", info);
                        fsm.Fire(VmTrigger.CONNECT_SUCCESS);
                    }
                    //设备连接上传递名称信号
                    WeakReferenceMessenger.Default.Send(new Tool.MessageDeviceName(Proto.DevName));
                    break;
                case Protocol.ProtocolV41Model.Cmd.READ_ACK:
                    // Each acknowledgement returns RECV_CMD_ACK to READY so the next command can
                    // be sent.
                    fsm.Fire(VmTrigger.RECV_SUCCESS);
                    SetStatusText("读配置成功!", null);
                    break;
                case Protocol.ProtocolV41Model.Cmd.WRITE_ACK:
                    fsm.Fire(VmTrigger.RECV_SUCCESS);
                    SetStatusText("写配置成功!", null);
                    break;
                case Protocol.ProtocolV41Model.Cmd.READ_INFO_ACK:
                    info = "设备：" + protoArg.DeviceType + " | 固件版本号：" + protoArg.Version;
                    SetStatusText("读版本号成功!", info);
                    fsm.Fire(VmTrigger.RECV_SUCCESS);
                    break;
                case Protocol.ProtocolV41Model.Cmd.RESET_ACK:
                    SetStatusText("恢复出厂成功", null);
                    fsm.Fire(VmTrigger.RECV_SUCCESS);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// SEND_CMD has no configuration, so no trigger moves the machine into it.
        /// </summary>
        public enum VmState
        {
            IDLE,
            DISCONNECT,
            CONNECT,
            CONNECT_FAIL,
            READY,
            SEND_CMD,
            RECV_CMD_ACK,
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
        /// Pairs a display name with the byte value it stands for.
        /// </summary>
        public class NetModeStruct
        {
            public string Name { get; set; }
            public byte Value { get; set; }
        }
    }
}
