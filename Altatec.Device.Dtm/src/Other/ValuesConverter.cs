/*
 * Reads big-endian 2-, 3- and 4-byte integers and 4-byte floats from byte arrays, and swaps bits
 * between int and float, through one overlapping-field struct kept in a field. Each public getter
 * first writes into that struct and then reads the overlapping member, so every call overwrites
 * the previous one's state.
 */
using System.Runtime.InteropServices;

namespace Altatec.Device.Dtm.Other
{
    public class ValuesConverter
    {
        /// <summary>
        /// All members share the first four bytes, so on a little-endian host byte1 is the least
        /// significant byte of i and f.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        private struct Bytes
        {
            [FieldOffset(0)]
            public byte byte1;
            [FieldOffset(1)]
            public byte byte2;
            [FieldOffset(2)]
            public byte byte3;
            [FieldOffset(3)]
            public byte byte4;

            [FieldOffset(0)]
            public float f;
            [FieldOffset(0)]
            public int i;
        }

        private Bytes ss;

        /// <summary>
        /// Reverses byte order so bytes[startIndex] becomes the most significant byte, e.g.
        /// {0x3F,0x80,0,0} reads as 1.0f.
        /// </summary>
        private void Set(byte[] bytes, int startIndex)
        {
            ss.byte1 = bytes[startIndex + 3];
            ss.byte2 = bytes[startIndex + 2];
            ss.byte3 = bytes[startIndex + 1];
            ss.byte4 = bytes[startIndex];
        }

        private void Set16(byte[] bytes, int startIndex)
        {
            ss.byte1 = bytes[startIndex + 1];
            ss.byte2 = bytes[startIndex];
            // Clearing the upper bytes drops leftovers from earlier calls and keeps the result
            // unsigned, e.g. {0x12,0x34} gives 4660.
            ss.byte3 = 0;
            ss.byte4 = 0;
        }

        private void Set24(byte[] bytes, int startIndex)
        {
            ss.byte1 = bytes[startIndex + 2];
            ss.byte2 = bytes[startIndex + 1];
            ss.byte3 = bytes[startIndex];
            ss.byte4 = 0;
        }

        private void Set(int value)
        {
           ss.i = value;          
        }

        private void Set(float value)
        {
            ss.f = value;
        }


        public float GetFloat(byte[] bytes, int startIndex = 0)
        {
            Set(bytes, startIndex);
            return ss.f;
        }
        public int GetInt(byte[] bytes, int startIndex = 0)
        {
            Set(bytes, startIndex);
            return ss.i;
        }

        public int GetInt16(byte[] bytes, int startIndex = 0)
        {
            Set16(bytes, startIndex);
            return ss.i;
        }

        public int GetInt24(byte[] bytes, int startIndex = 0)
        {
            Set24(bytes, startIndex);
            return ss.i;
        }

        public float GetFloat(int value)
        {
            Set(value);
            return ss.f;
        }

        public int GetInt(float value)
        {
            Set(value);
            return ss.i;
        }

    }
}
