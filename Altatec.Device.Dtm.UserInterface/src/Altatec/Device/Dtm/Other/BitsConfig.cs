/*
 * The four bytes of one device variable, seen as bytes, as a float, as an int or as a bit mask. All views share the
 * same storage, so writing one changes the others (no numeric conversion); byte1 is the least significant byte.
 */
using System;
using System.Runtime.InteropServices;

namespace Altatec.Device.Dtm.Other
{
    [StructLayout(LayoutKind.Explicit)]
    public struct BitsConfig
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
        [FieldOffset(0)]
        public ConfigMask mask;
    }

    /// <summary>
    /// The bits of a bit-word variable (filters, corrections, error masks, diagnostics): BitN is 1 &lt;&lt; N.
    /// </summary>
    [Flags]
    public enum ConfigMask : int
    {
        None = 0,
        Bit0 = 1 << 0,
        Bit1 = 1 << 1,
        Bit2 = 1 << 2,
        Bit3 = 1 << 3,
        Bit4 = 1 << 4,
        Bit5 = 1 << 5,
        Bit6 = 1 << 6,
        Bit7 = 1 << 7,
        Bit8 = 1 << 8,
        Bit9 = 1 << 9,
        Bit10 = 1 << 10,
        Bit11 = 1 << 11,
        Bit12 = 1 << 12,
        Bit13 = 1 << 13,
        Bit14 = 1 << 14,
        Bit16 = 1 << 16,
        Bit17 = 1 << 17,
        Bit18 = 1 << 18,
    }

    /// <summary>
    /// The value type of a device variable, chosen from its number (DeviceVariables.InitVariable).
    /// </summary>
    public enum VarType
    {
        Float,
        SFloat,
        BitEnum,
        Enumerated,
        Int16,
        Int32,
        Time,
    }
}
