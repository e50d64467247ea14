/*
 * Gives the V1.1 command bytes, which clash with ProtocolV31Model's: 0x13 is DISCONNECT here but
 * READ_INFO there.
 */
namespace Protocol
{
    /// <summary>
    /// The V1.1 protocol's commands, which are those of V2.0.
    /// </summary>
    public class ProtocolV11Model
    {
        public enum Cmd
        {
            ADV = 0x10,

            /// <summary>
            /// Each reply code is its request code plus one, e.g. CONNECT 0x11 gets CONNECT_ACK
            /// 0x12; ADV has no reply code.
            /// </summary>
            CONNECT = 0x11,
            CONNECT_ACK = 0x12,
            DISCONNECT = 0x13,
            DISCONNECT_ACK = 0x14,

            READ_INFO = 0x21,
            READ_INFO_ACK = 0x22,

            RESET = 0x25,
            RESET_ACK = 0x26,

            REG_WRITE = 0x35,
            REG_WRITE_ACK = 0x36,
            REG_READ = 0x37,
            REG_READ_ACK = 0x38,
        }
    }
}
