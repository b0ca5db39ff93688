// Part of the EV-200 stand-in (see Program.cs): the Telralor frame layout.
// A frame is FF preambles, a delimiter (0x02/0x82 master to device, 0x06/0x86 device to master; bit 7 set means a
// 5-byte long address, else one address byte), the command, the byte count, that many bytes and a checksum, the XOR
// of every byte from the delimiter to the last data byte.

using System.Collections.Generic;
using System.Linq;

namespace Device
{
    internal static class Frame
    {
        /// <summary>
        /// Takes the first whole request frame (without preambles) out of the received bytes, or returns null if
        /// none is complete yet. Bytes that cannot start a request and frames with a wrong checksum are dropped.
        /// </summary>
        public static byte[] Take(List<byte> received)
        {
            while (true)
            {
                int i = 0;
                while (i < received.Count && received[i] == 0xFF)
                {
                    i++;
                }

                if (i >= received.Count)
                {
                    return null;
                }

                if (i == 0 || (received[i] != 0x02 && received[i] != 0x82))
                {
                    received.RemoveRange(0, i + 1);
                    continue;
                }

                int length = CommandIndex(received[i]) + 2;
                if (received.Count < i + length)
                {
                    return null;
                }

                length += received[i + length - 1] + 1;
                if (received.Count < i + length)
                {
                    return null;
                }

                byte[] frame = received.GetRange(i, length).ToArray();
                received.RemoveRange(0, i + length);
                if (Checksum(frame, frame.Length - 1) == frame[frame.Length - 1])
                {
                    return frame;
                }
            }
        }

        public static int CommandIndex(byte delimiter)
        {
            return (delimiter & 0x80) == 0x80 ? 6 : 2;
        }

        public static int CommandIndex(byte[] frame)
        {
            return CommandIndex(frame[0]);
        }

        /// <summary>
        /// The reply: 5 preambles, the reply delimiter, the request's address, its command, the byte count, the
        /// two status bytes, the data and the checksum.
        /// </summary>
        public static byte[] Reply(byte[] request, byte status1, byte status2, byte[] data)
        {
            int commandIndex = CommandIndex(request);
            var frame = new List<byte> { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF };
            frame.Add((byte)(request[0] | 0x04));
            frame.AddRange(request.Skip(1).Take(commandIndex));
            frame.Add((byte)(data.Length + 2));
            frame.Add(status1);
            frame.Add(status2);
            frame.AddRange(data);
            byte[] withoutChecksum = frame.Skip(5).ToArray();
            frame.Add(Checksum(withoutChecksum, withoutChecksum.Length));
            return frame.ToArray();
        }

        public static byte Checksum(byte[] bytes, int count)
        {
            byte checksum = 0;
            for (int i = 0; i < count; i++)
            {
                checksum ^= bytes[i];
            }
            return checksum;
        }

        public static string ToHex(byte[] bytes)
        {
            return string.Join(" ", bytes.Select(b => b.ToString("X2")));
        }
    }
}
