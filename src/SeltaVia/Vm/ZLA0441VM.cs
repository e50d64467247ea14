/*
 * Drives a device configuration screen over a serial port by pairing UI commands with a Stateless
 * state machine that tracks connection and command progress. Operate opens the port or sends
 * protocol requests through Proto, which shares the same Port, and fires triggers on whether the
 * send succeeded. Replies come back through PortAckEventHandler, which sets status text and fires
 * the triggers that return the machine to READY or tear the connection down. A disconnect passes
 * through DISCONNECT, where a 100 ms timer fires TIMEOUT to reach IDLE, whose entry closes the
 * port and clears IsConnected.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Newtonsoft.Json;
using Stateless;
using System.Diagnostics.CodeAnalysis;
using Protocol;
using System.Timers;
using System.Windows;
using Timer = System.Timers.Timer;
using SeltaVia.Tool;
using SeltaVia.Tool.Protocol.V31;

namespace SeltaVia.Vm
{
    public partial class ZLA0441VM : ObservableObject
    {
        /// <summary>
        /// Baud rate choices offered as strings for the serial settings selector.
        /// </summary>
        [ObservableProperty]
        private string[] uartBaudItem = { "1200", "2400", "4800", "9600", "14400", "19200", "38400", "56000", "57600", "115200" };

        [ObservableProperty]
        private string[] uartBitItem = { "7", "8" };
        [ObservableProperty]
        private string[] uartParityItem = { "NONE无", "EVEN偶", "ODD奇" };
        [ObservableProperty]
        private string[] uartStopItem = { "1", "1.5", "2" };
        [ObservableProperty]
        private NetModeStruct[] netModes = new NetModeStruct[]{
            new NetModeStruct(){
                Name="透传模式",
                Value=0,
            },
            new NetModeStruct()
            {
                Name="组网模式",
                Value=1
            },
        };
        /// <summary>
        /// Status and info texts are updated together through SetStatusText, where null leaves a
        /// text unchanged and an empty string clears it.
        /// </summary>
        [ObservableProperty]
        private string statusText = "";
        [ObservableProperty]
        private string infoText = "";
        public ComPort Port { get; set; } = new ComPort();
        /// <summary>
        /// Built in the constructor around the same Port instance, so protocol sends go out on the
        /// port that Operate opens and closes.
        /// </summary>
        public ProtocolV31Model Proto { get; set; }

        /// <summary>
        /// Only started on entry to DISCONNECT; each tick fires TIMEOUT, which is permitted only
        /// from DISCONNECT and otherwise ignored.
        /// </summary>
        private Timer _timer = new Timer();

        /* 配置设备状态机 */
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
        /// Starts in IDLE; any trigger not permitted in the current state is discarded by the
        /// handler registered in the constructor.
        /// </summary>
        private StateMachine<VmState, VmTrigger> fsm = new StateMachine<VmState, VmTrigger>(VmState.IDLE);
        [ObservableProperty]
        private bool isConnected;

        /// <summary>
        /// Item type for the network mode selector; Value is a byte.
        /// </summary>
        public class NetModeStruct
        {
            public string Name { get; set; }
            public byte Value { get; set; }
        }

        public ZLA0441VM()
        {
            // Registers PortAckEventHandler as the reply callback so every received reply is
            // routed back into the state machine.
            Proto = new ProtocolV31Model(Port, new ParamsZLA0441());
            Proto.RecvResultEvent = PortAckEventHandler;
            //init timer
            _timer.AutoReset = true;
            _timer.Elapsed += Timer_Elapsed;

            // Swallows unpermitted triggers instead of throwing, for example COM_OPEN_FAIL, which
            // no state permits, or END while already in IDLE.
            fsm.OnUnhandledTrigger((_, _) => { });
            fsm.Configure(VmState.IDLE)
                .OnEntry(FsmIdleEntry)
                .Permit(VmTrigger.COM_OPEN_SUCCESS, VmState.CONNECT);

            // Entering CONNECT sends the connect request; a failed send or failed reply goes
            // through CONNECT_FAIL to DISCONNECT, while CONNECT_SUCCESS from the reply handler
            // moves on to READY.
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

            // READY and RECV_CMD_ACK alternate per command: a successful send moves to
            // RECV_CMD_ACK, and any reply result, success or failure, returns to READY.
            fsm.Configure(VmState.READY)
                .Permit(VmTrigger.SEND_SUCCESS, VmState.RECV_CMD_ACK)
                .Permit(VmTrigger.SEND_FAIL, VmState.DISCONNECT)
                .Permit(VmTrigger.STOP, VmState.DISCONNECT)
                .Permit(VmTrigger.END, VmState.IDLE);

            fsm.Configure(VmState.RECV_CMD_ACK)
                .Permit(VmTrigger.RECV_SUCCESS, VmState.READY)
                .Permit(VmTrigger.RECV_FAIL, VmState.READY)
                .Permit(VmTrigger.STOP, VmState.DISCONNECT)
                .Permit(VmTrigger.END, VmState.IDLE);

        }

        /// <summary>
        /// Saves parameters before closing the port, then fires END so the machine reaches IDLE
        /// from any other state; IDLE's entry repeats the close and timer stop.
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
        /// Fires TIMEOUT, completing DISCONNECT to IDLE; System.Timers.Timer raises this on a
        /// thread-pool thread rather than the UI thread.
        /// </summary>
        private void Timer_Elapsed(object? sender, ElapsedEventArgs e)
        {
            fsm.Fire(VmTrigger.TIMEOUT);
        }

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

        [RelayCommand]
        private void Operate(string tag)
        {
            //connect process
            if (tag == "connect")
            {
                // IsConnected only becomes true after a CONNECT_ACK reply, so this branch decides
                // between opening the port and disconnecting.
                if (!IsConnected)
                {
                    if (Port.Open())
                    {
                        SetStatusText("打开串口成功", "");
                        // Moves IDLE to CONNECT, whose entry sends the connect request; in any
                        // other state the trigger is ignored.
                        fsm.Fire(VmTrigger.COM_OPEN_SUCCESS);
                    }
                    else
                    {
                        SetStatusText("打开串口失败", "请检查串口号");
                        fsm.Fire(VmTrigger.COM_OPEN_FAIL);
                    }
                }
                else
                {
                    // STOP leads to DISCONNECT, and the timer then takes the machine to IDLE about
                    // 100 ms later, where the port is closed.
                    fsm.Fire(VmTrigger.STOP);
                    SetStatusText("断开连接！", "");
                }
                return;
            }

            if (tag == "readConfig")
            {
                // The send is only attempted when connected because && short-circuits; either a
                // failed check or a failed send fires STOP and drops the connection.
                if (IsConnected && Proto.SendReadReg())
                {
                    SetStatusText("读取配置...", null);
                    // READY to RECV_CMD_ACK; the reply handler later returns the machine to READY.
                    fsm.Fire(VmTrigger.SEND_SUCCESS);
                }
                else
                {
                    SetStatusText(null, "串口操作失败");
                    fsm.Fire(VmTrigger.STOP);
                }
                return;
            }
            if (tag == "writeConfig")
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
                return;
            }
            if (tag == "readInfo")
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
                return;
            }

            if (tag == "reset")
            {
                if (IsConnected && Proto.SendReset())
                {
                    SetStatusText("恢复出厂设置...", null);
                    fsm.Fire(VmTrigger.SEND_SUCCESS);
                    // Resets the local parameter set right after the reset request is sent,
                    // without waiting for the RESET_ACK reply.
                    ResetParams();
                }
                else
                {
                    SetStatusText(null, "串口操作失败");
                    fsm.Fire(VmTrigger.STOP);
                }
                return;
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

        /// <summary>
        /// Clears all connection resources: closes the port, stops the disconnect timer and marks
        /// the session as not connected.
        /// </summary>
        void FsmIdleEntry()
        {
            Port.Close();
            _timer.Stop();
            IsConnected = false;
        }

        private void FsmDisconnectEntry()
        {
            // Stop then Start restarts the 100 ms countdown from zero even if the timer was
            // already running.
            _timer.Interval = 100;
            _timer.Stop();
            _timer.Start();
        }

        private void FsmConnectEntry()
        {
            // Only a failed send is handled here; a successful send waits for CONNECT_ACK or a
            // failed result in the reply handler.
            if (Proto.SendConnect() == false)
            {
                fsm.Fire(VmTrigger.SEND_FAIL);
            }
        }

        private void FsmConnectFailEntry()
        {
            SetStatusText("建立连接失败", "检查主机是否进入配置模式");
            // Moves straight on to DISCONNECT so the timed shutdown to IDLE runs after the failure
            // message is shown.
            fsm.Fire(VmTrigger.NEXT);
        }

        /// <summary>
        /// 处理设备返回,对不同命令分别处理
        /// </summary>
        private void PortAckEventHandler(object sender, ProtocolV31RecvEventArgs protoArg)
        {
            // A failed result fires RECV_FAIL, which from CONNECT leads through CONNECT_FAIL to
            // DISCONNECT and from RECV_CMD_ACK returns to READY.
            if (!protoArg.Result)
            {
                fsm.Fire(VmTrigger.RECV_FAIL);
                SetStatusText("操作执行失败", null);
                return;
            }
            switch (protoArg.RecvCmd)
            {
                //Connect 告知设备准备好
                case ProtocolV31Model.Cmd.CONNECT_ACK:
                    if (protoArg.Result)
                    {
                        // Set before firing CONNECT_SUCCESS so the connect command toggles to
                        // disconnect once the machine is in READY.
                        IsConnected = true;
                        string infoString = "设备：" + protoArg.DeviceType + "-" + protoArg.Uid + " | 固件版本号：" + protoArg.Version;
                        SetStatusText("连接成功!", infoString);
                        fsm.Fire(VmTrigger.CONNECT_SUCCESS);
                    }
                    break;

                //读取配置应答
                case ProtocolV31Model.Cmd.READ_ACK:
                    // Each acknowledgement of a read, write, info or reset request fires
                    // RECV_SUCCESS, returning RECV_CMD_ACK to READY.
                    fsm.Fire(VmTrigger.RECV_SUCCESS);
                    SetStatusText("读配置成功!", null);
                    break;

                //写入配置应答
                case ProtocolV31Model.Cmd.WRITE_ACK:
                    fsm.Fire(VmTrigger.RECV_SUCCESS);
                    SetStatusText("写配置成功!", null);
                    break;

                //读信息应答
                case ProtocolV31Model.Cmd.READ_INFO_ACK:
                    {
                        // Unlike CONNECT_ACK, the device type here is the fixed text ZLA0441
                        // rather than a value taken from the reply.
                        string infoString = "设备：ZLA0441-" + protoArg.Uid + " | 固件版本号：" + protoArg.Version;
                        SetStatusText("读版本号成功!", infoString);
                        fsm.Fire(VmTrigger.RECV_SUCCESS);
                        break;
                    }

                //恢复出厂设置应答
                case ProtocolV31Model.Cmd.RESET_ACK:
                    SetStatusText("恢复出厂成功", null);
                    fsm.Fire(VmTrigger.RECV_SUCCESS);
                    break;
                //读取设备信息（目前无用）
                case ProtocolV31Model.Cmd.READ_INFO:

                    // Replies with this command code change neither the status nor the state.
                    break;
                //恢复出厂设置（发送命令，收到ACK后不操作）
                case ProtocolV31Model.Cmd.RESET:

                    break;
            }
        }
    }
}
