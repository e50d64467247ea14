/*
 * Drives a serial-port command tool through a Stateless state machine and reports each step
 * through bound status text. The "connect" command opens the port and moves IDLE to READY. The
 * "send" command asks the protocol model to transmit and moves to RECV_CMD_ACK, and the model's
 * receive callback returns the machine to READY. Stopping moves to DISCONNECT, whose entry arms a
 * 100 ms timer; the timer's TIMEOUT then reaches IDLE, whose entry closes the port. Unloading
 * fires END to return to IDLE directly.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Windows;
using System;
using Stateless;
using System.Timers;
using Timer = System.Timers.Timer;
using System.IO.Ports;
using Newtonsoft.Json;
using System.Management;
using System.CodeDom;
using System.Windows.Interop;
using System.Net.Http;
using HandyControl.Controls;
using System.Windows.Media.Media3D;
using Protocol;
using CmdTool;

namespace SeltaVia
{
    public partial class CmdToolVM : ObservableObject
    {
        #region Utils
        /// <summary>
        /// Gates both branches of the connect and send commands; it becomes true only after
        /// Port.Open succeeds and is cleared on IDLE entry and on unload.
        /// </summary>
        [ObservableProperty] bool isConnected = false;
        /// <summary>
        /// Both texts are written through SetStatusText, where null leaves a property unchanged.
        /// </summary>
        [ObservableProperty] string infoText = "";
        [ObservableProperty] string statusText = "";
        
        // COM 端口实例
        public ComPort Port { get; set; } = new ComPort();
        
        // 协议模型实例
        public CmdProtocolModel Proto { get; set; }
        
        // 定时器
        private Timer _timer = new Timer();
        
        // 状态机
        public enum VmState
        {
            IDLE,
            DISCONNECT,
            READY,
            SEND_CMD,
            RECV_CMD_ACK
        };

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
        };

        /// <summary>
        /// Starts in IDLE; triggers the current state does not permit are swallowed by the handler
        /// registered in the constructor.
        /// </summary>
        StateMachine<VmState, VmTrigger> fsm = new StateMachine<VmState, VmTrigger>(VmState.IDLE);

        // 构造函数
        public CmdToolVM()
        {
            // 初始化协议模型
            Proto = new CmdProtocolModel(Port);
            // Receive results from the protocol model end the RECV_CMD_ACK wait.
            Proto.RecvResultEvent = PortAckEventHandler;

            // 定时器初始化
            _timer.AutoReset = true;
            // The timer is armed only by DISCONNECT entry; because AutoReset is true it keeps
            // firing until IDLE entry stops it.
            _timer.Elapsed += new System.Timers.ElapsedEventHandler(Timer_Elapsed);
            
            // fsm
            fsm.OnUnhandledTrigger((VmState, VmTrigger) => { });

            // IDLE entry releases the port and timer whenever the machine comes back from another
            // state.
            fsm.Configure(VmState.IDLE)
                .OnEntry(FsmIdleEntry)
                .Permit(VmTrigger.COM_OPEN_SUCCESS, VmState.READY);

            fsm.Configure(VmState.DISCONNECT)
                .OnEntry(FsmDisconnectEntry)
                .Permit(VmTrigger.TIMEOUT, VmState.IDLE)
                .Permit(VmTrigger.END, VmState.IDLE);

            // READY has no entry action; it waits for a send or for a stop.
            fsm.Configure(VmState.READY)
                .Permit(VmTrigger.SEND_SUCCESS, VmState.RECV_CMD_ACK)
                .Permit(VmTrigger.SEND_FAIL, VmState.DISCONNECT)
                .Permit(VmTrigger.STOP, VmState.DISCONNECT)
                .Permit(VmTrigger.END, VmState.IDLE);

            // Both receive outcomes return to READY, so another command can be sent after either a
            // success or a failure.
            fsm.Configure(VmState.RECV_CMD_ACK)
                .Permit(VmTrigger.RECV_SUCCESS, VmState.READY)
                .Permit(VmTrigger.RECV_FAIL, VmState.READY)
                .Permit(VmTrigger.STOP, VmState.DISCONNECT)
                .Permit(VmTrigger.END, VmState.IDLE);
        }

        /// <summary>
        /// Closes the port and stops the timer directly, then END moves to IDLE, whose entry
        /// repeats the same cleanup.
        /// </summary>
        public void Unloaded(object sender, RoutedEventArgs e)
        {
            SetStatusText("断开连接", "");
            Port.Close();
            _timer.Stop();
            IsConnected = false;
            fsm.Fire(VmTrigger.END);
        }

        /// <summary>
        /// Fires TIMEOUT from a System.Timers thread; only DISCONNECT permits it, which leads to
        /// IDLE.
        /// </summary>
        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            fsm.Fire(VmTrigger.TIMEOUT);
        }

        /// <summary>
        /// For example, SetStatusText(null, "x") changes only InfoText, while "" clears a property.
        /// </summary>
        private void SetStatusText(String sta, String info)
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

        #endregion

        #region Command
        [RelayCommand]
        void Operate(string tag)
        {
            switch (tag)
            {
                case "connect":
                    if (IsConnected == false)
                    {
                        if (Port.Open() == true)
                        {
                            IsConnected = true;
                            SetStatusText("打开串口成功", "");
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
                        // STOP leads to DISCONNECT, but IsConnected stays true until the timer's
                        // TIMEOUT reaches IDLE about 100 ms later.
                        fsm.Fire(VmTrigger.STOP);
                        SetStatusText("断开连接！", "");
                    }
                    break;

                case "send":
                    if (IsConnected == true)
                    {
                        // The result counts as success only if it equals the exact completion
                        // string; any other text is shown and the state is left unchanged.
                        String info = Proto.SendCommand();

                        if (info == "发送完成")
                        {
                            fsm.Fire(VmTrigger.SEND_SUCCESS);
                            SetStatusText("发送命令...", null);
                        }
                        else
                        {
                            SetStatusText(info, null);
                        }
                    }
                    else
                    {
                        SetStatusText(null, "发送失败");
                        // In IDLE, STOP is not permitted, so it is ignored.
                        fsm.Fire(VmTrigger.STOP);
                    }
                    break;

                case "clear":
                    Proto.LogText = "";
                    break;

                default:
                    break;
            }
        }

        [RelayCommand]
        void UpdateCom()
        {
            // Refreshes the list of serial port names available for selection.
            Port.UpdataNames();
        }

        // FSM Action
        private void FsmIdleEntry()
        {
            Port.Close();
            _timer.Stop();
            IsConnected = false;
        }

        private void FsmDisconnectEntry()
        {
            // The interval is set before the restart, so each entry gives a fresh 100 ms
            // countdown.
            _timer.Interval = 100;
            _timer.Stop();
            _timer.Start();
        }

        private void FsmConnectEntry()
        {
            fsm.Fire(VmTrigger.CONNECT_SUCCESS);
        }

        private void FsmConnectFailEntry()
        {
            SetStatusText("建立连接失败", "检查主机是否进入配置模式");
            fsm.Fire(VmTrigger.NEXT);
        }

        /// <summary>
        /// Fires the trigger before updating the text; outside RECV_CMD_ACK, both triggers are
        /// ignored.
        /// </summary>
        private void PortAckEventHandler(object sender, CmdProtocolRecvEventArgs protoArg)
        {
            if (protoArg.Result == false)
            {
                fsm.Fire(VmTrigger.RECV_FAIL);
                SetStatusText("接收失败", null);
            }
            else
            {
                fsm.Fire(VmTrigger.RECV_SUCCESS);
                SetStatusText("操作成功!", null);
            }
        }
        #endregion
    }
}
