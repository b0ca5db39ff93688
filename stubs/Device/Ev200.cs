// Part of the EV-200 stand-in (see Program.cs): the device itself. It keeps a table of 135 device variables (number
// -> units, classification, 4 value bytes, big-endian float or int32 as the device DTM reads each one), the dynamic
// variable assignment, the fixed loop current and the trim values, and computes each reply from them: the loop
// current and percent of range from the primary variable and the range variables 28/29 (or the fixed current),
// writes (cmds 79, 51, 40, 45, 46) are kept and read back, each write counts up the configuration change counter.

using System;
using System.Linq;

namespace Device
{
    internal class Ev200
    {
        private const int VariableCount = 135;
        private const byte PollingAddress = 0;
        private const byte NotUsed = 250;

        private readonly byte[][] _Values = new byte[VariableCount][];
        private readonly byte[] _Units = new byte[VariableCount];
        private readonly byte[] _Classes = new byte[VariableCount];
        private readonly byte[] _DynamicAssignment = { 0, 1, 2, 3 };
        private readonly byte[] _DeviceId = { 0x12, 0x34, 0x56 };
        private float _FixedCurrent;
        private float _ZeroTrim;
        private float _GainTrim;
        private int _ConfigurationChangeCounter;
        private int _DiagnosticWord;

        public Ev200()
        {
            DeviceType1 = 0x24;
            DeviceType2 = 0x29;
            _DiagnosticWord = 0x00040402;           // warnings: bits 1, 10 and 18
            for (int n = 0; n < VariableCount; n++)
            {
                Variable(n, 251, 0, 0f);
            }

            Variable(0, 19, 0x42, 12.5f);           // volume flow
            Variable(1, 19, 0x42, 12.4f);           // volume flow without temperature correction
            Variable(2, 19, 0x42, 12.3f);           // volume flow without correction
            Variable(3, 43, 0x44, 1523.75f);        // zero volume
            Variable(4, 43, 0x44, 48210.5f);        // full volume
            Variable(5, 32, 0x40, 21.5f);           // temperature
            Variable(6, 251, 0, 0.82f);             // amplification
            Variable(7, 38, 0x50, 145.2f);          // frequency
            Variable(8, 38, 0x50, 250f);            // frequency output
            Variable(9, 251, 0, 0.013f);            // dispersion
            for (int k = 0; k < 4; k++)
            {
                Variable(10 + k, 38, 0x50, 145.2f * (k + 1)); // spectrum frequencies 1-4
                Variable(14 + k, 251, 0, 0.82f / (1 << k));   // spectrum amplifications 1-4
            }
            Variable(18, 19, 0x42, 0.5f);           // minimum flow of the passport
            Variable(19, 19, 0x42, 50f);            // maximum flow of the passport
            Variable(20, 251, 0, 0.05f);            // minimum amplification
            Variable(21, 19, 0x42, 0.3f);           // minimum flow
            Variable(22, 251, 0, 0.5f);             // frequency calculation level
            Variable(23, 241, 0, 1f);               // K factor
            Variable(24, 251, 0, 1f);               // K factor coefficient
            Variable(25, 19, 0x42, 50f);            // maximum flow, liquid
            Variable(26, 19, 0x42, 500f);           // maximum flow, gas
            Variable(27, 19, 0x42, 50f);            // flow at the maximum output frequency
            Variable(28, 19, 0x42, 0f);             // flow at 4 mA
            Variable(29, 19, 0x42, 50f);            // flow at 20 mA
            Variable(30, 32, 0x40, 20f);            // base temperature
            Variable(31, 32, 0x40, 20f);            // area temperature
            Variable(32, 242, 0x6F, 0f);            // temperature coefficient
            Variable(33, 51, 0x46, 600f);           // counter write period, s
            for (int k = 0; k < 4; k++)
            {
                Variable(34 + k, 38, 0x50, 10f + 100f * k);   // band filter k+1, low
                Variable(38 + k, 38, 0x50, 90f + 100f * k);   // band filter k+1, high
                Variable(42 + k, 251, 0, 1f);                 // band filter k+1, coefficient
                Variable(46 + 2 * k, 38, 0x50, 50f * (k + 1)); // adaptive filter k+1, frequency
                Variable(47 + 2 * k, 251, 0, 0.1f);            // adaptive filter k+1, amplification
            }
            Variable(54, 41, 0x44, 0.01f);          // pulse weight
            Variable(55, 51, 0x46, 0.0005f);        // minimum pulse length, s
            for (int k = 0; k < 10; k++)
            {
                Variable(56 + 2 * k, 57, 0x6F, 5f * (k + 1));  // liquid table, flow point
                Variable(57 + 2 * k, 57, 0x6F, 1f);            // liquid table, coefficient
                Variable(76 + 2 * k, 57, 0x6F, 50f * (k + 1)); // gas table, flow point
                Variable(77 + 2 * k, 57, 0x6F, 1f);            // gas table, coefficient
            }
            Variable(96, 43, 0x44, 1530.25f);       // zero volume without correction
            Variable(97, 43, 0x44, 48300.75f);      // full volume without correction
            Variable(99, 251, 0, 0xC0);             // median filter: window 3
            Variable(100, 251, 0, 0x30303030);      // password "0000"
            Variable(101, 251, 0, 0x30303030);      // second password "0000"
            Variable(102, 251, 0, 2);               // number of points
            Variable(103, 251, 0, 1);               // frequency limit
            Variable(105, 251, 0, 50);              // diameter
            Variable(107, 251, 0, 0x1234);          // CRC 1
            Variable(108, 251, 0, 0xABCD);          // CRC 2
            Variable(110, 251, 0, 1f);              // K down
            Variable(111, 19, 0x42, 12.5f);         // volume flow, down
            Variable(112, 43, 0x44, 48210.5f);      // full volume, down
            Variable(113, 43, 0x44, 1523.75f);      // zero volume, down
            Variable(114, 19, 0x42, 50f);           // maximum output frequency flow, down
            Variable(115, 41, 0x44, 0.01f);         // pulse weight, down
            Variable(118, 51, 0x46, 5f);            // averaging time, s
            Variable(120, 251, 0, 1);               // display, second line
            Variable(121, 251, 0, 50);              // LCD contrast
            Variable(122, 251, 0, 1);               // LCD ratio
            Variable(123, 51, 0x46, 0);             // time
            Variable(124, 251, 0, 0x123456);        // unique id
            Variable(125, 251, 0, 3);               // LCD flow digits
            Variable(126, 251, 0, 0.1f);            // parasitic threshold
            Variable(127, 251, 0, 10f);             // cavitation amplification
            Variable(129, 19, 0x42, 0f);            // emulated consumption
        }

        /// <summary>
        /// Gets or sets the device type bytes of the identification (the first two bytes of the long address).
        /// </summary>
        public byte DeviceType1 { get; set; }

        public byte DeviceType2 { get; set; }

        /// <summary>
        /// Answers a request frame (delimiter to checksum), or returns null if it is addressed to another device.
        /// </summary>
        public byte[] Answer(byte[] request)
        {
            int commandIndex = Frame.CommandIndex(request);
            if (commandIndex == 2)
            {
                if ((request[1] & 0x3F) != PollingAddress)
                {
                    return null;
                }
            }
            else if ((request[1] & 0x3F) != (DeviceType1 & 0x3F) || request[2] != DeviceType2 ||
                request[3] != _DeviceId[0] || request[4] != _DeviceId[1] || request[5] != _DeviceId[2])
            {
                return null;
            }

            byte command = request[commandIndex];
            byte[] data = request.Skip(commandIndex + 2).Take(request[commandIndex + 1]).ToArray();
            byte status = 0;
            byte[] reply;
            switch (command)
            {
                case 0:
                    reply = Identification();
                    break;
                case 2:
                    reply = Float(LoopCurrent()).Concat(Float(PercentOfRange())).ToArray();
                    break;
                case 3:
                    reply = Float(LoopCurrent())
                        .Concat(_DynamicAssignment.SelectMany(code => new[] { Units(code) }.Concat(Value(code))))
                        .ToArray();
                    break;
                case 9:
                    // Extended status, the records, the time stamp (time of day in 1/32 ms, big-endian).
                    uint time = (uint)(DateTime.Now.TimeOfDay.TotalMilliseconds * 32);
                    reply = new byte[] { 0 }.Concat(data.Take(8).SelectMany(Record))
                        .Concat(new[] { (byte)(time >> 24), (byte)(time >> 16), (byte)(time >> 8), (byte)time }).ToArray();
                    break;
                case 13:
                    reply = new byte[21];
                    reply[18] = 15;
                    reply[19] = 3;
                    reply[20] = 121;
                    break;
                case 40:
                case 45:
                case 46:
                    if (data.Length < 4)
                    {
                        return Frame.Reply(request, 5, DeviceStatus(), new byte[0]);
                    }
                    float value = ToFloat(data, 0);
                    if (command == 40)
                    {
                        _FixedCurrent = value;
                    }
                    else if (command == 45)
                    {
                        _ZeroTrim = value;
                    }
                    else
                    {
                        _GainTrim = value;
                    }
                    reply = data.Take(4).ToArray();
                    break;
                case 42:
                    _FixedCurrent = 0;
                    reply = new byte[0];
                    break;
                case 48:
                    reply = new byte[18];
                    BitConverter.GetBytes(_DiagnosticWord).CopyTo(reply, 14);
                    break;
                case 50:
                    reply = _DynamicAssignment.ToArray();
                    break;
                case 51:
                    if (data.Length < 4)
                    {
                        return Frame.Reply(request, 5, DeviceStatus(), new byte[0]);
                    }
                    Array.Copy(data, _DynamicAssignment, 4);
                    _ConfigurationChangeCounter++;
                    reply = _DynamicAssignment.ToArray();
                    break;
                case 79:
                    if (data.Length < 7)
                    {
                        return Frame.Reply(request, 5, DeviceStatus(), new byte[0]);
                    }
                    if (data[0] >= VariableCount)
                    {
                        return Frame.Reply(request, 17, DeviceStatus(), new byte[0]);
                    }
                    if (ToInt(_Values[128]) != 0)
                    {
                        return Frame.Reply(request, 7, DeviceStatus(), new byte[0]);
                    }
                    _Values[data[0]] = data.Skip(3).Take(4).ToArray();
                    _ConfigurationChangeCounter++;
                    reply = data.Take(8).ToArray();
                    break;
                default:
                    // Command not implemented.
                    return Frame.Reply(request, 64, DeviceStatus(), new byte[0]);
            }

            return Frame.Reply(request, status, DeviceStatus(), reply);
        }

        /// <summary>
        /// The 22 data bytes of command 0.
        /// </summary>
        private byte[] Identification()
        {
            return new byte[]
            {
                0xFE, DeviceType1, DeviceType2,
                5,                                  // preambles the device wants in a request
                7,                                  // Telralor major revision
                1,                                  // device revision
                0x0A,                               // software revision
                0x4A,                               // hardware revision 9, physical signalling 2
                0,                                  // flags
                _DeviceId[0], _DeviceId[1], _DeviceId[2],
                5,                                  // preambles in a reply
                VariableCount,                      // number of device variables
                (byte)(_ConfigurationChangeCounter >> 8), (byte)_ConfigurationChangeCounter,
                0,                                  // extended device status
                0x00, 0x24,                         // manufacturer
                0x00, 0x24,                         // private label
                1                                   // device profile
            };
        }

        /// <summary>
        /// A cmd-9 record: number, classification, units, value, status (0xC0: good).
        /// </summary>
        private byte[] Record(byte number)
        {
            if (number >= VariableCount)
            {
                return new byte[] { number, 0, NotUsed, 0x7F, 0xA0, 0, 0, 0x30 };
            }
            return new[] { number, _Classes[number], _Units[number] }.Concat(_Values[number]).Concat(new byte[] { 0xC0 }).ToArray();
        }

        /// <summary>
        /// Device status: bit 3 while the loop current is fixed.
        /// </summary>
        private byte DeviceStatus()
        {
            return (byte)(_FixedCurrent != 0 ? 0x08 : 0);
        }

        private float PercentOfRange()
        {
            if (_FixedCurrent != 0)
            {
                return (_FixedCurrent - 4f) / 16f * 100f;
            }
            float lower = ToFloat(_Values[28], 0);
            float upper = ToFloat(_Values[29], 0);
            return (ToFloat(Value(_DynamicAssignment[0]), 0) - lower) / (upper - lower) * 100f;
        }

        private float LoopCurrent()
        {
            return _FixedCurrent != 0 ? _FixedCurrent : 4f + 16f * PercentOfRange() / 100f;
        }

        private byte Units(byte code)
        {
            return code < VariableCount ? _Units[code] : NotUsed;
        }

        private byte[] Value(byte code)
        {
            return code < VariableCount ? _Values[code] : new byte[] { 0x7F, 0xA0, 0, 0 };
        }

        private void Variable(int number, byte units, byte classification, float value)
        {
            _Units[number] = units;
            _Classes[number] = classification;
            _Values[number] = Float(value);
        }

        private void Variable(int number, byte units, byte classification, int value)
        {
            _Units[number] = units;
            _Classes[number] = classification;
            _Values[number] = new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
        }

        private static byte[] Float(float value)
        {
            byte[] bytes = BitConverter.GetBytes(value);
            Array.Reverse(bytes);
            return bytes;
        }

        private static float ToFloat(byte[] bytes, int index)
        {
            byte[] value = bytes.Skip(index).Take(4).Reverse().ToArray();
            return BitConverter.ToSingle(value, 0);
        }

        private static int ToInt(byte[] bytes)
        {
            return (bytes[0] << 24) | (bytes[1] << 16) | (bytes[2] << 8) | bytes[3];
        }
    }
}
