using System;

namespace Protocol
{
    /// <summary>
    /// One frame on the wire: 0xA5, cmd, len, data[len], sum, where sum is the low byte of cmd +
    /// len + every data byte.
    /// </summary>
    public class Command
    {
        const byte HEAD = 0xA5;

        public byte cmd;
        public byte data_len;
        public byte[] data;

        public static byte[] Pack(byte cmd)
        {
            return Pack(cmd, new byte[0]);
        }

        public static byte[] Pack(byte cmd, byte[] data)
        {
            byte[] frame = new byte[data.Length + 4];
            frame[0] = HEAD;
            frame[1] = cmd;
            frame[2] = (byte)data.Length;
            Array.Copy(data, 0, frame, 3, data.Length);
            frame[frame.Length - 1] = Sum(frame, 1, data.Length + 2);
            return frame;
        }

        /// <summary>
        /// Null for anything that is not one whole valid frame.
        /// </summary>
        public static Command Unpack(byte[] frame)
        {
            if (frame == null || frame.Length < 4 || frame[0] != HEAD)
                return null;
            if (frame[2] != frame.Length - 4)
                return null;
            if (Sum(frame, 1, frame.Length - 2) != frame[frame.Length - 1])
                return null;

            Command command = new Command();
            command.cmd = frame[1];
            command.data_len = frame[2];
            command.data = new byte[command.data_len];
            Array.Copy(frame, 3, command.data, 0, command.data_len);
            return command;
        }

        static byte Sum(byte[] bytes, int start, int count)
        {
            int sum = 0;
            for (int i = start; i < start + count; i++)
            {
                sum += bytes[i];
            }
            return (byte)sum;
        }
    }
}
