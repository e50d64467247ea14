/*
 * Drives a configuration session with a ZLA0421 device over a serial port, using a Stateless state
 * machine to sequence the steps. Operate opens the port or sends a read, write, info or reset
 * request through ProtocolV30Model, and fires a trigger depending on whether sending worked.
 * Replies come back through PortAckEventHandler, which fires the matching receive trigger and
 * updates the status and info texts. Any failure or stop leads to DISCONNECT, where a 100 ms timer
 * fires TIMEOUT to reach IDLE, whose entry closes the port. Port is shared with Proto, which both
 * sends and receives over it.
 */
using System;
using System.Windows;
using System.IO.Ports;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Resources;
using System.Windows.Controls;
using System.Timers;
using Stateless;
using Protocol;
using SeltaVia.Tool;
using SeltaVia.Tool.Protocol.V30;
using SeltaVia.Tool.Protocol;


namespace SeltaVia.Vm
{
    // do command
    public partial class ZLA0421VM : ObservableObject
    {
        /// <summary>
        /// IDLE is the starting state; SEND_CMD is not configured, so the machine never enters it.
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
        };



        /// <summary>
        /// Set only when a successful connect reply arrives, and cleared by IDLE entry and
        /// Unloaded; every command other than connect checks it first.
        /// </summary>
        [ObservableProperty]
        private bool isConnected = false;

        public ProtocolV30Model Proto { get; set; }

        
        [RelayCommand]
        private void Operate(string tag)
        {
            switch (tag)
            {
                case "connect":
                    // send connect cmd
                    // waiting -> ack to determine
                    if (!IsConnected)
                    {
                        // A successful open moves IDLE to CONNECT, whose entry action sends the
                        // connect request.
                        if (Port.Open())
                        {
                            SetStatusText("打开串口成功", "");
                            fsm.Fire(VmTrigger.COM_OPEN_SUCCESS);
                        }
                        else
                        {
                            SetStatusText("打开串口失败", "请检查串口号");
                            // No state permits COM_OPEN_FAIL, so the empty unhandled-trigger
                            // handler absorbs it and the machine stays where it was.
                            fsm.Fire(VmTrigger.COM_OPEN_FAIL);
                        }


                    }
                    else
                    {
                        // STOP leads to DISCONNECT, whose timer then moves on to IDLE, which
                        // closes the port and clears IsConnected.
                        fsm.Fire(VmTrigger.STOP);
                        SetStatusText("断开连接！", "");
                    }
                    break;
                case "readConfig":
                    // Short-circuit evaluation means nothing is sent when not connected; either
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
                        // Local parameters are reset right after the request is sent, without
                        // waiting for the device's reply.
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
        private void ResetParams()
        {
            Proto.ResetParams();
        }
    }



    // Protocol and ui
    public partial class ZLA0421VM : ObservableObject 
    {

        StateMachine<VmState, VmTrigger> fsm = new StateMachine<VmState, VmTrigger>(VmState.IDLE);

        [ObservableProperty]
        string[] uartBaudItem = { "1200", "2400", "4800", "9600", "14400", "19200", "38400", "56000", "57600", "115200" };

        [ObservableProperty]
        string[] uartBitItem = { "7", "8" };

        [ObservableProperty]
        string[] uartParityItem = { "NONE无", "EVEN偶", "ODD奇", };

        [ObservableProperty]
        string[] uartStopItem = { "1", "1.5", "2" };

        public class NetModeStruct
        {
            public string Name { get; set; }
            public byte Value { get; set; }
        }


        [ObservableProperty]
        NetModeStruct[] netModes = { new NetModeStruct { Name = "透传模式", Value = 0 }, new NetModeStruct { Name = "组网模式", Value = 1 } };

        [ObservableProperty]
        string statusText = "";

        [ObservableProperty]
        string infoText = "";

        /// <summary>
        /// The same port object is handed to Proto, so opening and closing it here affects the
        /// protocol's traffic.
        /// </summary>
        public ComPort Port { get; set; } = new ComPort();

        public ZLA0421VM()
        {

            Proto = new ProtocolV30Model(Port, new ParamsZLA0421());
            // All device replies, including failures, arrive through this handler.
            Proto.RecvResultEvent = new EventHandler<ProtocolV30RecvEventArgs>(PortAckEventHandler);

            // Field initializers run before the constructor body, so _timer already exists here
            // even though it is declared further down.
            _timer.AutoReset = true;
            _timer.Elapsed += Timer_Elapsed;

            // Stateless throws on a trigger the current state does not permit; this empty handler
            // turns such triggers into no-ops, for example END while IDLE or TIMEOUT while READY.
            fsm.OnUnhandledTrigger((state, trigger) =>
            {
            });


            fsm.Configure(VmState.IDLE)
                         .OnEntry(FsmIdleEntry)
                         .Permit(VmTrigger.COM_OPEN_SUCCESS, VmState.CONNECT)
                         ;

                // A connect attempt ends in READY on a good reply, in CONNECT_FAIL if sending or
                // receiving fails, or in DISCONNECT on STOP.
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

            fsm.Configure(VmState.DISCONNECT)
               .OnEntry(FsmDisconnectEntry)
                   .Permit(VmTrigger.TIMEOUT, VmState.IDLE)
                   .Permit(VmTrigger.END, VmState.IDLE);




            // From READY only one request can be outstanding: a sent command moves to RECV_CMD_ACK
            // until its reply comes back.
            fsm.Configure(VmState.READY)
                         .Permit(VmTrigger.SEND_SUCCESS, VmState.RECV_CMD_ACK)
                         .Permit(VmTrigger.SEND_FAIL, VmState.DISCONNECT)
                         .Permit(VmTrigger.STOP, VmState.DISCONNECT)
                         .Permit(VmTrigger.END, VmState.IDLE)
                         ;

            // A failed reply returns to READY like a good one, so the session stays open after a
            // rejected command.
            fsm.Configure(VmState.RECV_CMD_ACK)
                         .Permit(VmTrigger.RECV_SUCCESS, VmState.READY)
                         .Permit(VmTrigger.RECV_FAIL, VmState.READY)
                         .Permit(VmTrigger.STOP, VmState.DISCONNECT)
                         .Permit(VmTrigger.END, VmState.IDLE)
                         ;



        }


        Timer _timer = new Timer();
        public void Unloaded(object sender, RoutedEventArgs e)
        {
            // Parameters are saved while the port is still open; END then moves any state except
            // IDLE to IDLE, whose entry closes the port a second time.
            SetStatusText("断开连接", "");
            Proto.SaveParams();
            Port.Close();
            _timer.Stop();
            IsConnected = false;
            fsm.Fire(VmTrigger.END);

        }

        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Only DISCONNECT permits TIMEOUT; System.Timers raises Elapsed on a thread-pool
            // thread, so this transition runs off the UI thread.
            fsm.Fire(VmTrigger.TIMEOUT);
        }

        /// <summary>
        /// A null argument leaves that text unchanged, while an empty string clears it.
        /// </summary>
        private void SetStatusText(string sta, string info)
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
        [RelayCommand]
        private void UpdateCom()
        {
            Port.UpdataNames();
        }

            /// <summary>
            /// Entering IDLE tears the session down: closes the port, stops the disconnect timer
            /// and marks the device as not connected.
            /// </summary>
            private void FsmIdleEntry()
            {
                Port.Close();
                _timer.Stop();
                IsConnected = false;
            }


        private void FsmDisconnectEntry()
        {

            // Stop then Start restarts the countdown, so TIMEOUT fires 100 ms after each entry
            // into DISCONNECT.
            _timer.Interval = 100;
            _timer.Stop();
            _timer.Start();
        }

        private void FsmConnectEntry()
        {
            // A failed send fires SEND_FAIL, which leads CONNECT to CONNECT_FAIL and from there
            // through DISCONNECT to IDLE.
            if (!Proto.SendConnect())
            {
                fsm.Fire(VmTrigger.SEND_FAIL);
            }
        }

        private void FsmConnectFailEntry()
        {
            SetStatusText("建立连接失败", "检查主机是否进入配置模式");
            // NEXT passes straight on to DISCONNECT once the message is shown, so the failed
            // attempt ends with the port closed.
            fsm.Fire(VmTrigger.NEXT);
        }

        private void PortAckEventHandler(object sender, ProtocolV30RecvEventArgs protoArg)
        {
            // RECV_FAIL moves CONNECT to CONNECT_FAIL but moves RECV_CMD_ACK back to READY, so a
            // failed reply only ends the session during connecting.
            if (!protoArg.Result)
            {
                fsm.Fire(VmTrigger.RECV_FAIL);
                SetStatusText("操作执行失败", null);
                return;
            }
            switch (protoArg.RecvCmd)
            {
                case ProtocolV30Model.Cmd.CONNECT_ACK:
                    if (protoArg.Result)
                    {
                        IsConnected = true;
                        string info = "设备：" + protoArg.DeviceType;
                        SetStatusText("连接成功!", info);
                        fsm.Fire(VmTrigger.CONNECT_SUCCESS);
                    }
                    break;
                case ProtocolV30Model.Cmd.READ_ACK:
                    fsm.Fire(VmTrigger.RECV_SUCCESS);
                    SetStatusText("读配置成功!", null);

                    break;
                case ProtocolV30Model.Cmd.WRITE_ACK:
                    fsm.Fire(VmTrigger.RECV_SUCCESS);
                    SetStatusText("写配置成功!", null);
                    break;
                case ProtocolV30Model.Cmd.READ_INFO_ACK:
                    // The info text joins the fixed device name with the version the reply
                    // carries, for example "设备：ZLA0421|固件版本号：" followed by that version.
                    string info_ = "设备：ZLA0421" + "|固件版本号：" + protoArg.Version;
                    SetStatusText("读版本号成功!", info_);
                    fsm.Fire(VmTrigger.RECV_SUCCESS);
                    break;
                case ProtocolV30Model.Cmd.RESET_ACK:
                    SetStatusText("恢复出厂成功", null);
                    fsm.Fire(VmTrigger.RECV_SUCCESS);
                    break;

            }
        }

    }
}
