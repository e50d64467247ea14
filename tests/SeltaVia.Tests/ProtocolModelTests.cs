using System.Collections.Concurrent;
using System.Linq;
using System.Text;
using System.Threading;
using Protocol;
using SeltaVia.Tool.Protocol.V20;
using SeltaVia.Tool.Protocol.V30;
using SeltaVia.Tool.Protocol.V31;
using SeltaVia.Tool.Protocol.V33;
using SeltaVia.Tool.Protocol.V41;
using Xunit;

namespace SeltaVia.Tests
{
    /// <summary>
    /// The caller's parameters of ProtocolV20Model, kept in memory.
    /// </summary>
    class MemoryV20Params : ProtocolV20ParamsIF
    {
        /// <summary>
        /// Nothing is loaded, stored or reset here, so the model keeps exactly the values the test
        /// sets.
        /// </summary>
        public void UpdataParams(ProtocolV20Model model) { }
        public void ResetParams(ProtocolV20Model model) { }
        public void SaveParams(ProtocolV20Model model) { }
    }

    /// <summary>
    /// Shares the settings collection with DeviceJobTests, so xunit runs the tests of the two
    /// classes one at a time.
    /// </summary>
    [Collection("settings")]
    public class ProtocolModelTests
    {
        [Fact]
        public void ProtocolV20ConnectsWritesReadsResetsAndDisconnects()
        {
            using var pair = new SerialPair("ZLA011");
            var port = new ComPort { SelectComName = pair.AppEnd };
            var model = new ProtocolV20Model(port, new MemoryV20Params());
            var replies = new BlockingCollection<ProtocolRecvEventArgs>();
            model.RecvResultEvent = (s, e) => replies.Add(e);
            Assert.True(port.Open());
            ProtocolRecvEventArgs Reply()
            {
                Assert.True(replies.TryTake(out var reply, 3000), "no reply");
                // The reply is raised before the port clears Busy, and a send before that is refused.
                Wait.Until(() => !port.Busy, "port free");
                return reply;
            }

            Assert.True(model.SendConnect());
            var connect = Reply();
            Assert.True(connect.Result);
            Assert.Equal("ZLA01[1/2/3]", connect.DeviceType);
            Assert.Equal("1.2.3.4", connect.Version);
            Assert.Equal("0aff0001", connect.Uid);

            model.LoraCh = 5;
            model.NetMode = 0x01;
            model.LocolAdd = 0x1234;
            model.RelayAdd4 = 0xABCD;
            model.Encrypt = 1;
            model.Password = "abc";
            Assert.True(model.SendWriteReg());
            Assert.True(Reply().Result);
            var blocks = pair.Device.Blocks;
            // Writing sends exactly these seven blocks, keyed by register address.
            Assert.Equal(new ushort[] { 0x10, 0x20, 0x40, 0x50, 0x60, 0x70, 0x80 }, blocks.Keys.OrderBy(k => k));
            Assert.Equal(5, blocks[0x10][0]);
            // LocolAdd 0x1234 is stored big-endian in the first two bytes of the four-byte block
            // 0x50, and RelayAdd4 0xABCD in the last two bytes of the eight-byte block 0x60.
            Assert.Equal(new byte[] { 0x12, 0x34, 0, 0 }, blocks[0x50]);
            Assert.Equal(new byte[] { 0, 0, 0, 0, 0, 0, 0xAB, 0xCD }, blocks[0x60]);
            // The password is padded to 16 bytes with ASCII '0' characters.
            Assert.Equal("abc0000000000000", Encoding.ASCII.GetString(blocks[0x80]));

            blocks[0x40] = new byte[] { 0x11, 7 };
            blocks[0x50] = new byte[] { 0, 9, 0x56, 0x78 };
            Assert.True(model.SendReadReg());
            Assert.True(Reply().Result);
            Assert.Equal(0x11, model.NetMode);
            Assert.Equal(7, model.NetAddOut);
            Assert.Equal(9, model.LocolAdd);
            Assert.Equal(0x5678, model.DestAdd);
            Assert.Equal(new[] { false, false, false, true, true, false }, model.ModeSelectEnable);

            Assert.True(model.SendReset());
            Assert.Equal(ProtocolV20Model.Cmd.RESET_ACK, Reply().RecvCmd);
            Assert.Empty(pair.Device.Blocks);

            Assert.True(model.SendDisconnect());
            var disconnect = Reply();
            Assert.True(disconnect.Result);
            Assert.Equal(ProtocolV20Model.Cmd.DISCONNECT_ACK, disconnect.RecvCmd);
            port.Close();
        }

        [Fact]
        public void UnansweredRequestGivesExactlyOneTimeout()
        {
            // No model is given, so nothing listens on the other end and the request is never
            // answered.
            using var pair = new SerialPair();
            var port = new ComPort { SelectComName = pair.AppEnd };
            int timeouts = 0;
            // Ack events arrive on other threads, so the count is kept with Interlocked.
            port.AckEvent = (s, e) => { if (e.Result == ComPortAckArgs.ResultEnum.TIMEOUT) Interlocked.Increment(ref timeouts); };
            Assert.True(port.Open());

            Assert.True(port.SendAck(Command.Pack(0x11), 500));
            // Waiting three times the 500 ms timeout leaves room for a second TIMEOUT, which must
            // not come.
            Thread.Sleep(1500);

            Assert.Equal(1, timeouts);
            port.Close();
        }

        [Fact]
        public void RepliesThatMustNotBeTakenAsSuccess()
        {
            // V30: a READ_ACK of 15 bytes changes nothing
            var v30 = new ProtocolV30Model(new ComPort(), new ParamsZLA0421());
            v30.M1Baud = 3;
            v30.M2Timeout = 1000;
            // A ZLA0421 register image is 16 bytes, so 15 is one short, and the values set
            // beforehand must survive the rejected reply.
            Assert.False(v30.RecvDataParse(Command.Pack(0x34, Enumerable.Repeat((byte)7, 15).ToArray())).Result);
            Assert.Equal(3, v30.M1Baud);
            Assert.Equal(1000, v30.M2Timeout);

            // V31: a ZLA0451 answering a ZLA0441 connect is named but refused
            var v31 = new ProtocolV31Model(new ComPort(), new ParamsZLA0441());
            var connect = v31.RecvDataParse(Command.Pack(0x12, new byte[] { 0x06, 1, 2, 3, 4, 0x0A, 0xFF, 0, 1 }));
            Assert.Equal("ZLA0451", connect.DeviceType);
            Assert.False(connect.Result);

            // V41: READ_ACK in mode 0 keeps the bind name
            var v41 = new ProtocolV41Model(new ComPort(), new ParamsZLA0811());
            v41.BindName = "keep";
            // The payload is baud, a second byte, parity, stop and mode. With mode byte 0, the
            // trailing 'x' is not taken as a bind name.
            Assert.True(v41.RecvDataParse(Command.Pack(0x34, new byte[] { 4, 1, 0, 0, 0, (byte)'x' })).Result);
            Assert.Equal(4, v41.Baud);
            Assert.Equal("keep", v41.BindName);

            // V20: a REG_READ_ACK whose block is cut short
            var v20 = new ProtocolV20Model(new ComPort(), new MemoryV20Params());
            // Block 0x0010 declares 3 data bytes, but only 1 follows.
            Assert.False(v20.RecvDataParse(Command.Pack(0x38, new byte[] { 0x00, 0x10, 0x03, 0x01 })).Result);

            // V20 and V33: a connect reply with a type byte they do not know fails instead of throwing
            Assert.False(v20.RecvDataParse(Command.Pack(0x12, new byte[] { 0x06, 1, 2, 3, 4, 0x0A, 0xFF, 0, 1 })).Result);
            var v33 = new ProtocolV33Model(new ComPort(), new ParamsZLA0452());
            Assert.False(v33.RecvDataParse(Command.Pack(0x12, new byte[] { 0x09, 1, 2, 3, 4, 0x0A, 0xFF, 0, 1 })).Result);
        }
    }
}
