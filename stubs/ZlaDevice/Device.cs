// Stand-in for a ZLA module (a device) on a serial port: it answers each whole frame it reads with
// one frame, keeps its registers in memory and prints each exchange. A request it does not know
// gets no answer.
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Text;
using Protocol;
using SeltaVia.Tool.Protocol;

namespace ZlaDevice
{
    public class Device : IDisposable
    {
        static readonly byte[] Version = { 1, 2, 3, 4 };
        static readonly byte[] Id = { 0x0A, 0xFF, 0x00, 0x01 };
        static readonly byte[] PortDefaults = { 3, 1, 0, 0 };
        static readonly byte[] TimeoutDefault = { 0x03, 0xE8 };

        public string Model { get; }
        public string Name { get; } = "ZLA0811-0AFF0001";
        /// <summary>
        /// The register payload of ZLA0421, ZLA0441, ZLA0451, ZLA0452 and ZLA0811.
        /// </summary>
        public byte[] Registers { get; set; }
        /// <summary>
        /// The register blocks of ZLA011, by address.
        /// </summary>
        public Dictionary<ushort, byte[]> Blocks { get; } = new Dictionary<ushort, byte[]>();
        public int FramesRead { get; private set; }

        readonly SerialPort _port;
        readonly List<byte> _buffer = new List<byte>();

        public Device(string model, string portName)
        {
            Model = model;
            if (DefaultRegisters() == null && Model != "ZLA011")
                throw new ArgumentException("unknown model " + model);
            Reset();
            _port = new SerialPort(portName, 9600, Parity.None, 8, StopBits.One);
            _port.DataReceived += (s, e) => Receive();
            _port.Open();
        }

        public void Dispose()
        {
            _port.Close();
        }

        byte[] DefaultRegisters()
        {
            switch (Model)
            {
                case "ZLA0421": return Ports(3).Concat(Timeouts(2)).ToArray();
                case "ZLA0441": return Ports(5).Concat(Timeouts(4)).ToArray();
                case "ZLA0451": return Ports(4).Concat(new byte[] { 1, 1, 1, 2, 1, 3 }).ToArray();
                case "ZLA0452": return Ports(4).Concat(new byte[] { 1, 2, 3, 4 }).ToArray();
                case "ZLA0811": return PortDefaults.Concat(new byte[] { 0 }).ToArray();
                default: return null;
            }
        }

        static IEnumerable<byte> Ports(int count) => Enumerable.Repeat(PortDefaults, count).SelectMany(p => p);

        static IEnumerable<byte> Timeouts(int count) => Enumerable.Repeat(TimeoutDefault, count).SelectMany(p => p);

        void Reset()
        {
            Registers = DefaultRegisters();
            Blocks.Clear();
        }

        void Receive()
        {
            byte[] chunk = new byte[_port.BytesToRead];
            int read = _port.Read(chunk, 0, chunk.Length);
            lock (_buffer)
            {
                _buffer.AddRange(chunk.Take(read));
                while (true)
                {
                    int head = _buffer.IndexOf(0xA5);
                    _buffer.RemoveRange(0, head < 0 ? _buffer.Count : head);
                    if (_buffer.Count < 4 || _buffer.Count < _buffer[2] + 4)
                        return;
                    byte[] frame = _buffer.Take(_buffer[2] + 4).ToArray();
                    Command command = Command.Unpack(frame);
                    if (command == null)
                    {
                        _buffer.RemoveAt(0);
                        continue;
                    }
                    _buffer.RemoveRange(0, frame.Length);
                    FramesRead++;
                    Console.WriteLine($"{Model} R<<< {BitConverter.ToString(frame)}");
                    byte[] reply = Model == "ZLA011" ? AnswerV20(command) : Answer(command);
                    if (reply != null)
                    {
                        Console.WriteLine($"{Model} T>>> {BitConverter.ToString(reply)}");
                        _port.Write(reply, 0, reply.Length);
                    }
                }
            }
        }

        byte[] Info()
        {
            switch (Model)
            {
                case "ZLA0421": return Version;
                case "ZLA0811": return new byte[] { 0x08 }.Concat(Version).Concat(Encoding.ASCII.GetBytes(Name)).ToArray();
                default:
                    // ZLA011 goes by the family name ZLA01[1/2/3].
                    byte type = Model == "ZLA011" ? (byte)0x01 : DeviceType.Dict.First(d => d.Value == Model).Key;
                    return new byte[] { type }.Concat(Version).Concat(Id).ToArray();
            }
        }

        /// <summary>
        /// ZLA0421, ZLA0441, ZLA0451, ZLA0452 and ZLA0811: CONNECT 0x11, READ_INFO 0x13, RESET 0x15,
        /// WRITE 0x31, READ 0x33, each answered by its code plus one.
        /// </summary>
        byte[] Answer(Command command)
        {
            byte ack = (byte)(command.cmd + 1);
            switch (command.cmd)
            {
                case 0x11:
                    return Command.Pack(ack, Model == "ZLA0421" ? Encoding.ASCII.GetBytes(Model) : Info());
                case 0x13:
                    return Command.Pack(ack, Info());
                case 0x15:
                    Reset();
                    return Command.Pack(ack);
                case 0x31:
                    bool fits = Model == "ZLA0811" ? command.data.Length >= 5 : command.data.Length == Registers.Length;
                    if (fits)
                        Registers = command.data;
                    return Command.Pack(ack, new byte[] { (byte)(fits ? 1 : 0) });
                case 0x33:
                    return Command.Pack(ack, Registers);
                default:
                    return null;
            }
        }

        /// <summary>
        /// ZLA011: CONNECT 0x11, DISCONNECT 0x13, READ_INFO 0x21, RESET 0x25, REG_WRITE 0x35 and
        /// REG_READ 0x37, each answered by its code plus one.
        /// </summary>
        byte[] AnswerV20(Command command)
        {
            byte ack = (byte)(command.cmd + 1);
            switch (command.cmd)
            {
                case 0x11:
                case 0x21:
                    return Command.Pack(ack, Info());
                case 0x13:
                    return Command.Pack(ack);
                case 0x25:
                    Reset();
                    return Command.Pack(ack);
                case 0x35:
                    List<RegisterElement> written = Register.Unpack(command.data);
                    foreach (var reg in written ?? new List<RegisterElement>())
                        Blocks[reg.RegAdd] = reg.Data;
                    return Command.Pack(ack, new byte[] { (byte)(written != null ? 1 : 0) });
                case 0x37:
                    // Each request is the block's address, high byte first, and its count.
                    var asked = new List<RegisterElement>();
                    for (int i = 0; i + 3 <= command.data.Length; i += 3)
                    {
                        ushort add = (ushort)((command.data[i] << 8) + command.data[i + 1]);
                        if (Blocks.TryGetValue(add, out byte[] data))
                            asked.Add(new RegisterElement(add, (byte)data.Length, data));
                    }
                    return Command.Pack(ack, Register.Pack(asked));
                default:
                    return null;
            }
        }
    }
}
