using Protocol;
using SeltaVia.Tool.LteQuery;
using SeltaVia.Tool.Protocol;
using Xunit;

namespace SeltaVia.Tests
{
    public class CommandTests
    {
        [Fact]
        public void PackedFrameHoldsHeadCmdLenDataAndSumAndUnpacksBack()
        {
            byte[] frame = Command.Pack(0x31, new byte[] { 0x03, 0xE8, 0xFF });

            // sum = 0x31 + 0x03 + 0x03 + 0xE8 + 0xFF = 0x21E, low byte 0x1E
            Assert.Equal(new byte[] { 0xA5, 0x31, 0x03, 0x03, 0xE8, 0xFF, 0x1E }, frame);
            Command command = Command.Unpack(frame);
            Assert.Equal(0x31, command.cmd);
            Assert.Equal(3, command.data_len);
            Assert.Equal(new byte[] { 0x03, 0xE8, 0xFF }, command.data);
            Assert.Empty(Command.Unpack(Command.Pack(0x11)).data);
        }

        [Theory]
        [InlineData(new byte[] { 0xA5, 0x11, 0x00 })]             // fewer than 4 bytes
        [InlineData(new byte[] { 0x5A, 0x11, 0x00, 0x11 })]       // wrong first byte
        [InlineData(new byte[] { 0xA5, 0x11, 0x02, 0x01, 0x14 })] // len says 2, frame holds 1
        [InlineData(new byte[] { 0xA5, 0x11, 0x01, 0x01, 0x14 })] // wrong sum
        public void UnpackRejectsWhatIsNotOneWholeValidFrame(byte[] frame)
        {
            Assert.Null(Command.Unpack(frame));
        }

        [Fact]
        public void RegisterUnpackOfTruncatedElementIsNull()
        {
            // block 0x0010 says 3 data bytes, only 2 follow
            Assert.Null(Register.Unpack(new byte[] { 0x00, 0x10, 0x03, 0x01, 0x02 }));
        }
    }

    public class CryptTests
    {
        [Fact]
        public void AuthkeyIsLowercaseHexHmacSha256OfUsernameKeyedWithPassword()
        {
            // RFC 4231 test case 2: key "Jefe", data "what do ya want for nothing?"
            Assert.Equal("5bdcc146bf60754e6a042426089575c75a003f089d2739839dec58b964ec3843",
                Crypt.GetLoginAuthkey("what do ya want for nothing?", "Jefe"));
        }

        [Fact]
        public void EmptyPasswordGivesNoAuthkey()
        {
            Assert.Null(Crypt.GetLoginAuthkey("user", ""));
        }
    }
}
