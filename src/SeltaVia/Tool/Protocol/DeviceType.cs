using System.Collections.Generic;

namespace SeltaVia.Tool.Protocol
{
    /// <summary>
    /// Device type names, keyed by the type byte of connect and info replies.
    /// </summary>
    public static class DeviceType
    {
        public static readonly Dictionary<byte, string> Dict = new Dictionary<byte, string>()
        {
            { 0x01, "ZLA01[1/2/3]" },
            { 0x02, "ZLA014" },
            { 0x03, "ZLA0421" },
            { 0x04, "ZLA0441" },
            { 0x05, "ZLA015" },
            { 0x06, "ZLA0451" },
            { 0x07, "ZLA0452" },
            { 0x08, "ZLA0811" },
        };
    }
}
