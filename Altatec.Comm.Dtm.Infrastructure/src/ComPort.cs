using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Threading;

namespace Altatec.Comm.Dtm.Infrastructure
{
    /// <summary>
    /// The serial port that TelralorParser talks through. WriteData takes a request as space-separated
    /// hex tokens and writes its bytes; a read thread collects the reply (Mono never raises
    /// SerialPort.DataReceived), IsComplete turns true when the whole reply frame has arrived or the
    /// reply timeout has passed, and Response gives the received bytes as upper-case hex tokens.
    /// </summary>
    public class ComPort
    {
        /// <summary>
        /// Time a reply may take from the end of the request to its last byte.
        /// </summary>
        private const int ReplyTimeout = 2000;

        private const int BaudRate = 1200;

        private readonly object _SyncObject;
        private readonly List<byte> _Received;
        private SerialPort _SerialPort;
        private Thread _ReadThread;
        private DateTime _WriteTime;
        private bool _FrameComplete;

        public ComPort()
        {
            _SyncObject = new object();
            _Received = new List<byte>();
            _SerialPort = null;
            _ReadThread = null;
            _WriteTime = DateTime.MinValue;
            _FrameComplete = false;
        }

        /// <summary>
        /// Gets the name of the open port, or null when no port is open.
        /// </summary>
        public string PortName
        {
            get
            {
                lock (_SyncObject)
                {
                    return _SerialPort != null ? _SerialPort.PortName : null;
                }
            }
        }

        /// <summary>
        /// Gets whether the reply to the last request is complete or its time is up.
        /// </summary>
        public bool IsComplete
        {
            get
            {
                lock (_SyncObject)
                {
                    if (_FrameComplete || (DateTime.UtcNow - _WriteTime).TotalMilliseconds > ReplyTimeout)
                    {
                        return true;
                    }

                    // Callers poll this property in a loop: wait a little for the read thread.
                    Monitor.Wait(_SyncObject, 5);
                    return _FrameComplete;
                }
            }
        }

        /// <summary>
        /// Gets the bytes received since the last request as upper-case hex tokens separated by spaces.
        /// </summary>
        public string Response
        {
            get
            {
                lock (_SyncObject)
                {
                    return string.Join(" ", _Received.Select(b => b.ToString("X2")));
                }
            }
        }

        /// <summary>
        /// Opens the port of the given name (a device path such as /dev/ttyS0 or COM1); a port that is
        /// open already is closed first.
        /// </summary>
        public void Open(string portName)
        {
            Close();

            SerialPort serialPort = new SerialPort(portName, BaudRate);
            serialPort.ReadTimeout = 100;
            serialPort.Open();

            Thread readThread = new Thread(() => ReadLoop(serialPort));
            readThread.IsBackground = true;
            readThread.Name = "ComPort " + portName;

            lock (_SyncObject)
            {
                _SerialPort = serialPort;
                _ReadThread = readThread;
            }
            readThread.Start();
        }

        /// <summary>
        /// Closes the port, if one is open.
        /// </summary>
        public void Close()
        {
            SerialPort serialPort;
            Thread readThread;
            lock (_SyncObject)
            {
                serialPort = _SerialPort;
                readThread = _ReadThread;
                _SerialPort = null;
                _ReadThread = null;
            }

            if (serialPort != null)
            {
                // The read thread sees that its port is no longer the current one and ends.
                readThread.Join();
                serialPort.Close();
            }
        }

        /// <summary>
        /// Writes a request given as space-separated hex tokens, e.g. "FF FF 02 80 00 00 82". The reply to
        /// an earlier request is dropped.
        /// </summary>
        public void WriteData(string data)
        {
            byte[] bytes = data.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(token => byte.Parse(token, System.Globalization.NumberStyles.HexNumber))
                .ToArray();

            SerialPort serialPort;
            lock (_SyncObject)
            {
                _Received.Clear();
                _FrameComplete = false;
                _WriteTime = DateTime.UtcNow;
                serialPort = _SerialPort;
            }

            if (serialPort == null)
            {
                throw new InvalidOperationException("No COM port is open.");
            }

            serialPort.Write(bytes, 0, bytes.Length);

            lock (_SyncObject)
            {
                // The reply time counts from the end of the request.
                _WriteTime = DateTime.UtcNow;
            }
        }

        private void ReadLoop(SerialPort serialPort)
        {
            byte[] buffer = new byte[256];
            while (true)
            {
                lock (_SyncObject)
                {
                    if (_SerialPort != serialPort)
                    {
                        return;
                    }
                }

                int count;
                try
                {
                    count = serialPort.Read(buffer, 0, buffer.Length);
                }
                catch (TimeoutException)
                {
                    continue;
                }
                catch (System.IO.IOException)
                {
                    // The line is gone (e.g. the other end of a pty pair closed): replies time out from now on.
                    return;
                }

                lock (_SyncObject)
                {
                    for (int i = 0; i < count; i++)
                    {
                        _Received.Add(buffer[i]);
                    }
                    _FrameComplete = IsFrameComplete(_Received);
                    Monitor.PulseAll(_SyncObject);
                }
            }
        }

        /// <summary>
        /// A frame is FF preambles, a delimiter (bit 7 set: 5 address bytes, else 1), the command, the
        /// byte count, that many bytes and the checksum.
        /// </summary>
        private static bool IsFrameComplete(List<byte> received)
        {
            int i = 0;
            while (i < received.Count && received[i] == 0xFF)
            {
                i++;
            }

            if (i == 0 || i >= received.Count)
            {
                return false;
            }

            int addressLength = (received[i] & 0x80) == 0x80 ? 5 : 1;
            int byteCountIndex = i + 1 + addressLength + 1;
            if (byteCountIndex >= received.Count)
            {
                return false;
            }

            return received.Count >= byteCountIndex + 1 + received[byteCountIndex] + 1;
        }
    }
}
