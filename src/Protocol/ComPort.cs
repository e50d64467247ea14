/*
 * Wraps a serial port fixed at 9600 baud, 8 data bits, no parity and one stop bit, and treats a 50
 * ms quiet gap on the line as the end of a packet. Port_DataReceived restarts the gap timer on
 * each arrival. Timer_Elapsed then reads the buffered bytes as one packet and passes it to
 * RecvPackHandler. If a SendAck request is pending, it also reports SUCCESS with that packet
 * through AckEvent. Otherwise the ack timer fires AckTimer_Elapsed, which reports TIMEOUT. Both
 * paths check and clear Busy under one lock, so exactly one of them answers each request.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Timers;

namespace Protocol
{
    public partial class ComPort : ObservableObject
    {
        /// <summary>
        /// One-shot gap timer that only elapses once no byte has arrived for 50 ms.
        /// </summary>
        private Timer _timer;
        private Timer _ackTimer;
        // Held while a reply or a timeout settles the pending request, so only one of them does.
        private readonly System.Threading.Lock _ackLock = new();
        private SerialPort _port;
        /// <summary>
        /// A single read takes at most 1024 bytes, and each packet is copied out of this buffer
        /// before handlers see it.
        /// </summary>
        private byte[] recvBuf = new byte[1024];
        public RecvPackProcess RecvPackHandler;
        public EventHandler<ComPortAckArgs> AckEvent;
        [ObservableProperty]
        private string selectComName;
        [ObservableProperty]
        private bool canOpen = true;
        [ObservableProperty]
        private List<string> allComName = new List<string>();
        /// <summary>
        /// True from a successful SendAck until a reply or a timeout clears it; while it is true,
        /// SendAck refuses new requests.
        /// </summary>
        [ObservableProperty]
        private bool busy;

        public ComPort()
        {
            _port = new SerialPort();
            _port.BaudRate = 9600;
            _port.Parity = Parity.None;
            _port.DataBits = 8;
            _port.StopBits = StopBits.One;
            // Bounds the Read in Timer_Elapsed; if that read throws, the data is dropped without
            // any report.
            _port.ReadTimeout = 500;
            _port.DataReceived += new SerialDataReceivedEventHandler(Port_DataReceived);

            _timer = new Timer(50);
            _timer.Elapsed += new ElapsedEventHandler(Timer_Elapsed);
            _timer.AutoReset = false;
            // AutoReset false: one TIMEOUT per unanswered request, unless a reply stops it first.
            _ackTimer = new Timer(500);
            _ackTimer.Elapsed += new ElapsedEventHandler(AckTimer_Elapsed);
            _ackTimer.AutoReset = false;

            // Fills AllComName at construction so a port can be chosen before Open.
            UpdataNames();
        }

        /// <summary>
        /// Opens SelectComName; any exception leaves CanOpen true and returns false instead of
        /// throwing.
        /// </summary>
        public bool Open()
        {
            try
            {
                _port.PortName = SelectComName;
                _port.Open();
                CanOpen = false;
                return true;
            }
            catch 
            { 
                CanOpen = true;
                return false;
            }
        }

        public void Close()
        {
            try
            {
                _port.Close();
            }
            catch { }
            CanOpen = true;
        }

        /// <summary>
        /// A closed port or a failed write sets CanOpen back to true so the port can be reopened,
        /// and returns false.
        /// </summary>
        public bool Send(byte[] data)
        {
            if (!_port.IsOpen)
            {
                CanOpen = true;
                return false;
            }
            try
            {
                _port.Write(data, 0, data.Length);
            }
            catch
            {
                CanOpen = true;
                return false;
            }
            return true;
        }

        public void UpdataNames()
        {
            var names = SerialPort.GetPortNames();
            AllComName = names.ToList();
        }

        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            int readCount = 0;
            try
            {
                readCount = _port.Read(recvBuf, 0, recvBuf.Length);
            }
            catch { return; }
            var recvPack = new byte[readCount];
            Array.Copy(recvBuf, recvPack, readCount);
            RecvPackHandler?.Invoke(recvPack);

            // RecvPackHandler has already run outside the lock; the lock only keeps a timeout
            // firing at the same moment from also answering.
            using var ackScope = _ackLock.EnterScope();
            if (Busy)
            {
                _ackTimer.Stop();
                var args = new ComPortAckArgs(ComPortAckArgs.ResultEnum.SUCCESS);
                args.Data = recvPack;
                if (AckEvent != null)
                {
                    AckEvent(this, args);
                }
                Busy = false;
            }
        }

        private void Port_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // Stop then Start restarts the countdown: bytes arriving at 0, 20 and 40 ms are read
            // together at about 90 ms.
            _timer.Stop();
            _timer.Start();
        }

        /// <summary>
        /// Returns false for null data, an already pending request or a failed send; Busy is set
        /// only after the write succeeds.
        /// </summary>
        public bool SendAck(byte[] data, int waitAckMs)
        {
            if(data == null)
            {
                return false;
            }
            if (Busy)
            {
                return false;
            }
            if (!Send(data))
            {
                return false;
            }
            Busy = true;
            // Timer.Interval rejects values of zero or less, so waitAckMs must be positive.
            _ackTimer.Interval = waitAckMs;
            _ackTimer.Stop();
            _ackTimer.Start();
            return true;
        }

        private void AckTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Checking Busy inside the lock makes this a no-op when a reply cleared it first.
            using var ackScope = _ackLock.EnterScope();
            if (!Busy)
            {
                return;
            }
            Busy = false;
            var args = new ComPortAckArgs(ComPortAckArgs.ResultEnum.TIMEOUT);
            if (AckEvent != null)
            {
                AckEvent(this, args);
            }
        }

        public delegate void RecvPackProcess(byte[] pack);
    }

    public class ComPortAckArgs : EventArgs
    {
        /// <summary>
        /// ComPort raises only SUCCESS and TIMEOUT.
        /// </summary>
        public enum ResultEnum
        {
            FAIL,
            SUCCESS,
            TIMEOUT
        }

        public ResultEnum Result { get; set; }

        /// <summary>
        /// Set to the received packet on SUCCESS; left null on TIMEOUT.
        /// </summary>
        public byte[]? Data { get; set; }

        public ComPortAckArgs(ResultEnum result)
        {
            Result = result;
        }
    }
}
