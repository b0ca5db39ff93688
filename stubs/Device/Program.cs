// Stand-in for the EV-200 sensor (the device that the EV-200 device DTM talks to through the comm DTM), written from
// the frames that the code in this repository sends and the way it reads the replies (TelralorParser and the device
// DTM's CommunicationController and UserInterfaceConnector).
// It opens its end of a serial line (under Mono on a pty it needs the LD_PRELOAD shim of stubs/PtyShim), reads
// Telralor request frames one at a time and answers each from its own variable table (Ev200.cs).
//
//   mono Device.exe PORT [--type HHLL] [--bad-checksum CMD] [--no-reply CMD]
//
// --type HHLL       the two device type bytes of the identification (default 2429, which the device DTM accepts)
// --bad-checksum N  replies to command N carry a wrong checksum
// --no-reply N      requests of command N get no reply (the device does not answer them)
// It prints "EV-200 stand-in on PORT" when the port is open, one line per answered frame, and runs until killed.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO.Ports;

namespace Device
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: Device.exe PORT [--type HHLL] [--bad-checksum CMD] [--no-reply CMD]");
                return 2;
            }

            var device = new Ev200();
            int badChecksumCommand = -1;
            int noReplyCommand = -1;
            for (int i = 1; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--type")
                {
                    int type = int.Parse(args[i + 1], NumberStyles.HexNumber);
                    device.DeviceType1 = (byte)(type >> 8);
                    device.DeviceType2 = (byte)type;
                }
                else if (args[i] == "--bad-checksum")
                {
                    badChecksumCommand = int.Parse(args[i + 1]);
                }
                else if (args[i] == "--no-reply")
                {
                    noReplyCommand = int.Parse(args[i + 1]);
                }
            }

            var port = new SerialPort(args[0], 1200);
            port.ReadTimeout = 200;
            port.Open();
            Console.WriteLine("EV-200 stand-in on " + args[0]);

            var received = new List<byte>();
            var buffer = new byte[256];
            while (true)
            {
                int count;
                try
                {
                    count = port.Read(buffer, 0, buffer.Length);
                }
                catch (TimeoutException)
                {
                    continue;
                }

                for (int i = 0; i < count; i++)
                {
                    received.Add(buffer[i]);
                }

                byte[] request;
                while ((request = Frame.Take(received)) != null)
                {
                    if (request[Frame.CommandIndex(request)] == noReplyCommand)
                    {
                        Console.WriteLine("cmd {0}: {1} -> no reply", noReplyCommand, Frame.ToHex(request));
                        continue;
                    }

                    byte[] reply = device.Answer(request);
                    if (reply == null)
                    {
                        continue;
                    }

                    if (request[Frame.CommandIndex(request)] == badChecksumCommand)
                    {
                        reply[reply.Length - 1] ^= 0xFF;
                    }

                    port.Write(reply, 0, reply.Length);
                    Console.WriteLine("cmd {0}: {1} -> {2}", request[Frame.CommandIndex(request)], Frame.ToHex(request), Frame.ToHex(reply));
                }
            }
        }
    }
}
