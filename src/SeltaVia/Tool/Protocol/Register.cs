/*
 * Converts between a list of register entries and a flat byte array. Each entry is laid out as a
 * two-byte big-endian address, a one-byte count, then the data bytes. Unpack reads back the layout
 * that Pack writes, and RegisterElement is the entry type both of them use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Policy;

namespace SeltaVia.Tool.Protocol
{
    public class Register
    {

        /// <summary>
        /// The address goes out high byte first, so 0x1234 gives 0x12 then 0x34. When Data is null,
        /// no bytes follow the count.
        /// </summary>
        public static byte[] Pack(List<RegisterElement> regList)
        {
            List<byte> bytes = new List<byte>();

            foreach(var reg in regList)
            {
                bytes.Add((byte)(reg.RegAdd >> 8));
                bytes.Add((byte)(reg.RegAdd & 0xff));
                bytes.Add(reg.Count);

                if (reg.Data != null)
                {
                    bytes.AddRange(reg.Data);
                }

            }

            return bytes.ToArray();
        }

        /// <summary>
        /// Returns null, not a partial list, if any entry is cut short, and returns an empty list
        /// for empty input. Example: 00 10 02 AA BB gives one entry with address 16, count 2 and
        /// data AA BB.
        /// </summary>
        public static List<RegisterElement> Unpack(byte[] data)
        {

            List<RegisterElement> regList = new List<RegisterElement>();

            int totalLength = data.Length;
            ushort regAdd = 0;
            byte count = 0;
            int curIndex = 0;

            while (totalLength > 0)
            {
                if (totalLength < 3)
                {
                    return null;
                }

                regAdd = (ushort)((data[curIndex] << 8) + data[curIndex + 1]);
                count = data[curIndex + 2];

                // The count may not exceed the bytes left after this entry's three-byte header.
                if (count > (totalLength - 3))
                {
                    return null;
                }

                curIndex = curIndex + 3;

                byte[] dataBytes = data.Skip(curIndex).Take(count).ToArray();

                RegisterElement reg = new RegisterElement(regAdd, count, dataBytes);

                regList.Add(reg);

                curIndex = curIndex + count;
                totalLength = totalLength - (3 + count);
            }

            return regList;

        }

    }

    public class RegisterElement
    {
        /// <summary>
        /// Because the address is 16-bit, Pack splits it into two bytes.
        /// </summary>
        public ushort RegAdd { get; set; }
        public byte Count { get; set; }
        public byte[] Data { get; set; }

        public RegisterElement(ushort regAdd, byte count, byte[] data = null)
        {
            this.RegAdd = regAdd;
            this.Count = count;
            this.Data = data;
        }
    }
}
