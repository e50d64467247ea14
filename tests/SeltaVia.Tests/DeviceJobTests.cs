using System;
using System.Linq;
using System.Text;
using SeltaVia.Vm;
using Xunit;

namespace SeltaVia.Tests
{
    /// <summary>
    /// Each view model created as its view creates it and driven through its commands, as the
    /// buttons drive it, against the stand-in device.
    /// </summary>
    [Collection("settings")]
    public class DeviceJobTests
    {
        /// <summary>
        /// Waiting for Busy to clear as well keeps the next Step from sending while the port is
        /// still busy, and such a send is refused. Wait.Until polls every 20 ms and fails the test
        /// after 10 s.
        /// </summary>
        static void Step(dynamic vm, string tag, string status)
        {
            vm.OperateCommand.Execute(tag);
            Wait.Until(() => vm.StatusText == status && !vm.Port.Busy, $"{tag}: {status} (now {vm.StatusText})");
        }

        /// <summary>
        /// connect, writeConfig, readConfig, readInfo, reset, then connect again to disconnect.
        /// </summary>
        static void Jobs(SerialPair pair, dynamic vm, Action change, byte[] written, byte[] deviceHolds,
            Func<bool> shown, Func<bool> isReset)
        {
            vm.Port.SelectComName = pair.AppEnd;
            Step(vm, "connect", "连接成功!");
            Assert.True(vm.IsConnected);
            Assert.Contains(pair.Device.Model, (string)vm.InfoText);

            // change starts with ResetParams, so written is the default image with only the
            // changed fields altered. For ZLA0421, M2Timeout 0x1234 replaces the default 0x03 0xE8
            // (1000) in the last two bytes.
            change();
            Step(vm, "writeConfig", "写配置成功!");
            Assert.Equal(written, pair.Device.Registers);

            // Putting different values on the device proves that readConfig fetches them rather
            // than keeping what was just written.
            pair.Device.Registers = deviceHolds;
            Step(vm, "readConfig", "读配置成功!");
            Assert.True(shown());

            Step(vm, "readInfo", "读版本号成功!");
            Assert.Contains("1.2.3.4", (string)vm.InfoText);

            Step(vm, "reset", "恢复出厂成功");
            Assert.True(isReset());

            // A connect on a connected view model disconnects it, and only IsConnected turning
            // false is awaited.
            vm.OperateCommand.Execute("connect");
            Wait.Until(() => !vm.IsConnected, "disconnect");
        }

        [Fact]
        public void ZLA0421Jobs()
        {
            using var pair = new SerialPair("ZLA0421");
            var vm = new ZLA0421VM();
            // The image is three groups, M1, M2 and S1, each of baud, a second byte, parity and
            // stop, followed by the M1 and M2 timeouts as big-endian 16-bit words. The held bytes
            // 0x27 0x10 read back as 10000.
            Jobs(pair, vm,
                () => { vm.Proto.ResetParams(); vm.Proto.M1Baud = 9; vm.Proto.S1Parity = 2; vm.Proto.M2Timeout = 0x1234; },
                new byte[] { 9, 1, 0, 0, 3, 1, 0, 0, 3, 1, 2, 0, 0x03, 0xE8, 0x12, 0x34 },
                new byte[] { 1, 0, 1, 2, 2, 0, 2, 1, 5, 1, 0, 0, 0x00, 0x64, 0x27, 0x10 },
                () => vm.Proto.M1Parity == 1 && vm.Proto.M2Stop == 1 && vm.Proto.S1Baud == 5 && vm.Proto.M1Timeout == 100 && vm.Proto.M2Timeout == 10000,
                () => vm.Proto.M1Parity == 0 && vm.Proto.S1Baud == 3 && vm.Proto.M1Timeout == 1000 && vm.Proto.M2Timeout == 1000);
        }

        [Fact]
        public void ZLA0441Jobs()
        {
            using var pair = new SerialPair("ZLA0441");
            var vm = new ZLA0441VM();
            // Five groups, M1 to M4 and then S1, come before four timeouts. The held bytes 0xFF
            // 0xFF must read back as 65535, so the timeout is unsigned.
            Jobs(pair, vm,
                () => { vm.Proto.ResetParams(); vm.Proto.M3Bit = 0; vm.Proto.S1Stop = 2; vm.Proto.M4Timeout = 500; },
                new byte[] { 3, 1, 0, 0, 3, 1, 0, 0, 3, 0, 0, 0, 3, 1, 0, 0, 3, 1, 0, 2, 0x03, 0xE8, 0x03, 0xE8, 0x03, 0xE8, 0x01, 0xF4 },
                new byte[] { 0, 0, 0, 0, 1, 1, 1, 1, 2, 0, 2, 2, 4, 1, 0, 1, 9, 1, 2, 0, 0, 1, 0, 2, 0, 3, 0xFF, 0xFF },
                () => vm.Proto.M2Parity == 1 && vm.Proto.M4Baud == 4 && vm.Proto.S1Baud == 9 && vm.Proto.M3Timeout == 3 && vm.Proto.M4Timeout == 0xFFFF,
                () => vm.Proto.M4Baud == 3 && vm.Proto.S1Baud == 3 && vm.Proto.M3Timeout == 1000 && vm.Proto.M4Timeout == 1000);
        }

        [Fact]
        public void ZLA0451Jobs()
        {
            using var pair = new SerialPair("ZLA0451");
            var vm = new ZLA0451VM();
            // The second group is S2 and the fourth is M1. After the groups, S1DevAdd is byte 16,
            // S2MapAdd byte 19 and S3MapAdd byte 21.
            Jobs(pair, vm,
                () => { vm.Proto.ResetParams(); vm.Proto.S2Baud = 7; vm.Proto.M1Parity = 1; vm.Proto.S3MapAdd = 9; },
                new byte[] { 3, 1, 0, 0, 7, 1, 0, 0, 3, 1, 0, 0, 3, 1, 1, 0, 1, 1, 1, 2, 1, 9 },
                new byte[] { 0, 0, 0, 0, 1, 1, 1, 1, 2, 0, 2, 2, 4, 1, 0, 1, 5, 6, 7, 8, 9, 10 },
                () => vm.Proto.S2Parity == 1 && vm.Proto.M1Baud == 4 && vm.Proto.S1DevAdd == 5 && vm.Proto.S3MapAdd == 10,
                () => vm.Proto.M1Baud == 3 && vm.Proto.S1DevAdd == 1 && vm.Proto.S2MapAdd == 2 && vm.Proto.S3MapAdd == 3);
        }

        [Fact]
        public void ZLA0452Jobs()
        {
            using var pair = new SerialPair("ZLA0452");
            var vm = new ZLA0452VM();
            // Groups S1 to S4 are followed by address bytes 16 to 19: S1Add first, S3Add at byte
            // 18 and S4Add last.
            Jobs(pair, vm,
                () => { vm.Proto.ResetParams(); vm.Proto.S4Baud = 8; vm.Proto.S2Stop = 1; vm.Proto.S3Add = 30; },
                new byte[] { 3, 1, 0, 0, 3, 1, 0, 1, 3, 1, 0, 0, 8, 1, 0, 0, 1, 2, 30, 4 },
                new byte[] { 0, 0, 0, 0, 1, 1, 1, 1, 2, 0, 2, 2, 4, 1, 0, 1, 11, 12, 13, 14 },
                () => vm.Proto.S2Baud == 1 && vm.Proto.S3Parity == 2 && vm.Proto.S4Baud == 4 && vm.Proto.S1Add == 11 && vm.Proto.S4Add == 14,
                () => vm.Proto.S4Baud == 3 && vm.Proto.S1Add == 1 && vm.Proto.S4Add == 4);
        }

        [Fact]
        public void ZLA0811Jobs()
        {
            using var pair = new SerialPair("ZLA0811");
            var vm = new ZLA0811VM();
            Jobs(pair, vm,
                () => { vm.Proto.ResetParams(); vm.Proto.Mode = 1; vm.Proto.Parity = 2; vm.OperateCommand.Execute("copyName"); },
                new byte[] { 3, 1, 2, 0, 1 }.Concat(Encoding.ASCII.GetBytes(pair.Device.Name)).ToArray(),
                new byte[] { 5, 0, 1, 1, 1, (byte)'A', (byte)'B' },
                () => vm.Proto.Baud == 5 && vm.Proto.Stop == 1 && vm.Proto.Mode == 1 && vm.Proto.BindName == "AB",
                () => vm.Proto.Parity == 0 && vm.Proto.Mode == 0 && vm.Proto.BindName == "");
        }

        [Fact]
        public void ZLA0811RefusesModeOneWithoutBindName()
        {
            using var pair = new SerialPair("ZLA0811");
            var vm = new ZLA0811VM();
            vm.Port.SelectComName = pair.AppEnd;
            Step(vm, "connect", "连接成功!");
            int read = pair.Device.FramesRead;

            vm.Proto.Mode = 1;
            vm.Proto.BindName = "";
            vm.OperateCommand.Execute("writeConfig");

            Assert.Equal("写入配置失败.", vm.StatusText);
            System.Threading.Thread.Sleep(200);
            Assert.Equal(read, pair.Device.FramesRead);
            vm.Proto.ResetParams();
            vm.OperateCommand.Execute("connect");
        }

        [Fact]
        public void ReadConfigBeforeConnectingFails()
        {
            var vm = new ZLA0421VM();
            // No port was chosen or opened, so the command fails at once and reports the failure
            // in InfoText, not StatusText.
            vm.OperateCommand.Execute("readConfig");
            Assert.Equal("串口操作失败", vm.InfoText);
        }

        [Fact]
        public void CmdToolSendsFrameAndLogsReply()
        {
            using var pair = new SerialPair("ZLA0421");
            var vm = new CmdToolVM();
            vm.Port.SelectComName = pair.AppEnd;
            vm.OperateCommand.Execute("connect");
            Assert.True(vm.IsConnected);

            // Hex command 0x13 with no data packs to A5 13 00 13. The last byte of the reply is
            // its sum: 0x14 + 0x04 + 1 + 2 + 3 + 4 = 0x22.
            vm.Proto.CmdText = "13";
            vm.Proto.DataText = "";
            Step(vm, "send", "操作成功!");
            Assert.Contains("T>>>:A5 13 00 13", vm.Proto.LogText);
            Assert.Contains("R<<<:A5 14 04 01 02 03 04 22", vm.Proto.LogText);

            // Text that is not hex is refused with no wait: the status is already set when Execute
            // returns.
            vm.Proto.CmdText = "GG";
            vm.OperateCommand.Execute("send");
            Assert.Equal("命令错误", vm.StatusText);

            vm.Proto.CmdText = "7F";
            Step(vm, "send", "接收失败");
            vm.OperateCommand.Execute("connect");
        }
    }
}
