/*
 * Sends requests to a field device over a serial port and decodes the replies, which travel as
 * space-separated two-digit hex tokens. The expected order is Connect, then EndConnect, which
 * parses the identify reply and stores the device's long address, preamble count and identity
 * data. SendRequest and GetResponse rely on that stored state: requests are addressed with the
 * stored long address, and replies are accepted only if they echo it. Every frame ends in a
 * checksum that XORs all bytes from the delimiter onward. The caller is blocked while each reply
 * is awaited, and failures are reported through the frame application's message box.
 */
using System;
using FDT.Datatypes.Telralor.Dtm;
using Fdt.Dtm;
using Fdt.Dtm.Telralor;
using Fdt.Dtm.Network.Telralor;
using Fdt.Communication;
using Fdt.Communication.Telralor;
using Fdt.Dtm.CommonComponent.Contract;

namespace Altatec.Comm.Dtm.Infrastructure
{
    /// <summary>
    /// Builds TELRALOR request frames as space-separated hex strings, writes them to the COM port, and
    /// parses the replies into device identity, status and counters. One device is tracked at a
    /// time, and Address is only set by a successful identification.
    /// </summary>
    public class TelralorParser
    {
        #region Ошибки связи

        /// <summary>
        /// These texts are the Message values handed back by the parsers; EndConnect and
        /// GetResponse show them in a message box when a parse fails.
        /// </summary>
        private const string MessageCrcError = "Ошибка CRC";
        private const string MessageWrongAnswer = "Неверный ответ";
        private const string MessageWrongIdent = "Устройство не идентифицировано";

        #endregion

        #region private fields



        /// <summary>
        /// WriteData sends a hex string, IsComplete is polled until a reply has arrived, and
        /// Response holds that reply as hex tokens.
        /// </summary>
        private ComPort _ComPort;

        /// <summary>
        /// Used only to reach the frame UI so that parse failures can be shown as message boxes.
        /// </summary>
        private IDtmComponent _DtmComponent;


        #endregion

        #region public properties

        /// <summary>
        /// Получает или задает адрес устройства
        /// </summary>
        public TelralorDeviceAddress Address { get; private set; }

        /// <summary>
        /// Filled field by field by ParseCommand0 from the identify reply; before that it holds a
        /// freshly constructed, empty instance.
        /// </summary>
        public TelralorDeviceIdentInfo Info { get; private set; }

        /// <summary>
        /// Статус устройства
        /// </summary>
        public TelralorStatus Status { get; private set; }
        /// <summary>
        /// Флаг Ведущего
        /// </summary>
        public bool? PrimaryMaster { get; private set; }

        /// <summary>
        /// Флаг бёрст-режима
        /// </summary>
        public bool? BurstMode { get; private set; }


        /// <summary>
        /// Количество преамбул
        /// </summary>
        public int PreambleCount { get; private set; }

        /// <summary>
        /// Количество переменных, опрашиваемых TELRALOR - протоколом в данном устройстве
        /// </summary>
        public int DeviceVariables { get; private set; }

        /// <summary>
        /// Счётчик изменения конфигурации с последнего отправленного ответа
        /// </summary>
        public int ConfigurationChangeCounter { get; private set; }

        /// <summary>
        /// Built by ParseCommand0 from the device type bytes and the three device id bytes, and
        /// then stored inside Address.
        /// </summary>
        public TelralorLongAddress telralorLongAddress { get; private set; }
        #endregion

        #region ctors

        public TelralorParser(IDtmComponent dtmComponent, ComPort comPort)
        {
            // Address stays null until ParseCommand0 succeeds, so SendRequest and ParseCommand
            // cannot be used before a successful EndConnect.
            Address = null;
            _ComPort = comPort;
            _DtmComponent = dtmComponent;
            PrimaryMaster = true;
            // 34 preambles are used until an identify reply replaces this value with the count the
            // device reports.
            PreambleCount = 0x22;
            BurstMode = null;
            Status = new TelralorStatus();
            Info = new TelralorDeviceIdentInfo();
            telralorLongAddress = null;
        }

        #endregion

        #region public methods

        /// <summary>
        /// Отправка запроса на соедение
        /// </summary>
        /// <param name="request">ХАРТ запрос на соединение</param>
        public void Connect(TelralorConnectRequest request)
        {
            // Only short-frame addressing sends anything; for any other mode the method writes
            // nothing.
            if (request.Address.AddressingMode == TelralorDeviceAddress.AddressingModeSelection.ShortFrameAddress)
            {
                // Ten FF preamble bytes followed by a fixed five-byte frame whose last byte is the
                // XOR of the four before it (02^80^00^00 = 82), the same checksum rule SendRequest
                // applies.
                string rq = ("FF FF FF FF FF FF FF FF FF FF 02 80 00 00 82");
                _ComPort.WriteData(rq);
            }
        }
        /// <summary>
        /// Получение ответа на запрос на соедниение
        /// </summary>
        /// <returns>Состояние процедуры</returns>
        public bool EndConnect()
        {
            // Spins without sleeping and without a timeout, so the calling thread stays blocked
            // until the port sets IsComplete.
            do { } while (!_ComPort.IsComplete);
            string response = _ComPort.Response;
            bool good = false;
            string Message = "";
            // Status is cleared first so that a reply which fails before its status bytes are read
            // does not leave values from an earlier reply behind.
            Status.CommandStatus = null;
            Status.CommunicationStatus = null;
            Status.DeviceStatus = 0;
            // SetInfo sets Address, Info, Status and the counters as a side effect; good becomes
            // true only when the checksum matches.
            SetInfo(response, out good, out Message);
            if (!good)
            {
                this._DtmComponent.FrameApplication.FrameUi.ShowMessageBox(Message);
                return false;
            }
            else
                return true;
        }

        /// <summary>
        /// Отправка транзакции TELRALOR
        /// </summary>
        /// <param name="request">Запрос</param>
        public void SendRequest(TelralorTransactionRequest request)
        {
            // Address must already be set by a successful EndConnect, because the five
            // long-address bytes are read from it.
            TelralorDeviceAddress addr = this.Address;
            string rqString = "";
            int Ld;
            // The preamble count is the one the device reported during identification, or 34 if no
            // identify reply has been parsed.
            for (int i = 0; i < this.PreambleCount; i++)
            {
                rqString += "FF ";
            }
            // The running checksum starts with the delimiter byte and is then XORed with every
            // byte written after it. For command 03 with no data sent to long address 80 11 22 33
            // 44: 82^80^11^22^33^44 = 46, ^03 = 45, ^00 = 45, so the frame ends in "80 11 22 33 44
            // 03 00 45".
            Int32 addrByte = 0x82;
            rqString += "82 ";
            rqString += (addr.LongAddress.Address1.ToString("X2") + " ");
            rqString += (addr.LongAddress.Address2.ToString("X2") + " ");
            rqString += (addr.LongAddress.Address3.ToString("X2") + " ");
            rqString += (addr.LongAddress.Address4.ToString("X2") + " ");
            rqString += (addr.LongAddress.Address5.ToString("X2") + " ");
            addrByte ^= (addr.LongAddress.Address1 ^ addr.LongAddress.Address2 ^ addr.LongAddress.Address3 ^ addr.LongAddress.Address4 ^ addr.LongAddress.Address5);
            addrByte ^= request.CommandNumber;
            rqString += (request.CommandNumber.ToString("X2") + " ");
            // A null CommunicationData is sent as a zero byte count and no data bytes.
            Ld = 0;
            if (request.CommunicationData != null)
            {
                Ld = request.CommunicationData.Length;
            }
            addrByte ^= Ld;
            rqString += (Ld.ToString("X2") + " ");
            for (int i = 0; i < Ld; i++)
            {
                int val = request.CommunicationData[i];
                addrByte ^= val;
                rqString += (val.ToString("X2") + " ");
            }
            // Masking keeps the checksum to one byte, so it is written as exactly two hex digits,
            // and it is the last token, with no trailing space.
            rqString += ((addrByte & 0xFF).ToString("X2"));
            /// Отправка запроса
            _ComPort.WriteData(rqString);
        }
        /// <summary>
        /// Получение ответа на запрос TELRALOR
        /// </summary>
        /// <param name="communicationReference">ID запроса</param>
        /// <returns>Ответ на запрос</returns>
        public TelralorTransactionResponse GetResponse(Guid communicationReference)
        {
            // Waits the same way as EndConnect, with no timeout.
            do { } while (!_ComPort.IsComplete);
            string response = _ComPort.Response;
            bool good = false;
            string Message = "";
            Status.CommandStatus = null;
            Status.CommunicationStatus = null;
            Status.DeviceStatus = 0;
            // communicationReference is only copied into the returned response so that the caller
            // can match it with its request.
            TelralorTransactionResponse r = ParseResponse(response, out good, out Message, communicationReference);
            if (!good)
            {
                this._DtmComponent.FrameApplication.FrameUi.ShowMessageBox(Message);
                return null;
            }
            else
                return r;
        }
        #endregion

        #region helpers

        /// <summary>
        /// Skips the leading FF tokens, XORs the remaining tokens as hex bytes and returns the low
        /// byte as two hex digits; for "FF FF 02 80 00 00" the result is "82". The input must
        /// contain at least one token that is not FF, because the scan does not check the array
        /// end.
        /// </summary>
        private string AddCRC(string s)
        {
            string[] cmd = s.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            int i = 0;
            while (cmd[i++] == "FF") ;
            i--;
            Int32 n = 0;
            for (; i < cmd.Length; i++)
            {
                n ^= Int32.Parse(cmd[i], System.Globalization.NumberStyles.HexNumber);
            }
            return ((n & 0xFF).ToString("X2"));
        }

        /// <summary>
        /// Rejects a null or empty reply as an unidentified device, and then locates the delimiter
        /// after the preambles.
        /// </summary>
        private void SetInfo(string response, out bool good, out string Message)
        {
            good = false;
            Message = "";
            if (string.IsNullOrEmpty(response))
            {
                Message = MessageWrongIdent;
                return;
            }
            string[] resp = response.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            int i = 0;
            while (i < resp.Length && resp[i] == "FF") i++;
            // A reply needs at least one preamble and at least one token after the preambles;
            // otherwise it is treated as a wrong answer.
            if (i < 1 || i >= resp.Length)
            {
                Message = MessageWrongAnswer;
                return;
            }
            // Only a delimiter with bit 7 clear is parsed as an identify reply. If bit 7 is set,
            // nothing is parsed, good stays false and Message stays empty, so EndConnect reports
            // failure with an empty message. A token that is not valid hex makes int.Parse throw a
            // FormatException.
            if (((int.Parse(resp[i], System.Globalization.NumberStyles.HexNumber)) & 0x80) == 0)
            {
                ParseCommand0(resp, i, ref good, ref Message);
            }
        }

        /// <summary>
        /// Finds the delimiter with the same preamble checks as SetInfo and then hands the tokens
        /// to ParseCommand for a long-frame reply.
        /// </summary>
        private TelralorTransactionResponse ParseResponse(string response, out bool good, out string Message, Guid communicationReference)
        {
            good = false;
            Message = "";
            if (string.IsNullOrEmpty(response))
            {
                Message = MessageWrongIdent;
                return null;
            }
            string[] resp = response.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            int i = 0;
            while (i < resp.Length && resp[i] == "FF") i++;
            if (i < 1 || i >= resp.Length)
            {
                Message = MessageWrongAnswer;
                return null;
            }
            int pc = int.Parse(resp[i], System.Globalization.NumberStyles.HexNumber);
            return ParseCommand(resp, i, ref good, ref Message, communicationReference);
        }

        #region ParseCommand

        /// <summary>
        /// Decodes a short-frame identify reply relative to the delimiter at index. The layout is:
        /// the address byte at +1, the command at +2, which must be 0, the byte count at +3, which
        /// must be 24, then 24 bytes at +4..+27 and the checksum at +28. This is why 29 tokens from
        /// index are required.
        /// </summary>
        private void ParseCommand0(string[] resp, int index, ref bool good, ref string Message)
        {
            int checksum;// checksum byte
            int has;     // master/slave; burst mode
            if (resp.Length < index + 29)
            {
                Message = MessageWrongAnswer;
                return;
            }
            checksum = int.Parse(resp[index], System.Globalization.NumberStyles.HexNumber);
            // In the address byte, bit 7 is the primary-master flag, bit 6 is the burst-mode flag
            // and the low six bits are the polling address.
            has = int.Parse(resp[index + 1], System.Globalization.NumberStyles.HexNumber);
            checksum ^= has;
            if ((has & 0x80) == 0x80)
                PrimaryMaster = true;
            else
                PrimaryMaster = false;

            if ((has & 0x40) == 0x40)
                BurstMode = true;
            else
                BurstMode = false;
            // анализируем как есть или преобразовываем в адрес

            int pollingAddress = (has & 0x3F);
            // The command byte must be zero; any other command in this position is rejected before
            // Info is touched.
            if ((int.Parse(resp[index + 2], System.Globalization.NumberStyles.HexNumber)) != 0)
            {
                Message = MessageWrongAnswer;
                return;
            }
            int answerLength = int.Parse(resp[index + 3], System.Globalization.NumberStyles.HexNumber);
            checksum ^= answerLength;
            if (answerLength != 0x18)
            {
                Message = MessageWrongAnswer;
                return;
            }
            int CommNumber = int.Parse(resp[index + 4], System.Globalization.NumberStyles.HexNumber);
            checksum ^= CommNumber;

            // The first status byte is stored as a communication status when bit 7 is set and as a
            // command status otherwise, never as both.
            if ((CommNumber & 0x80) == 0x80)
            {
                Status.CommandStatus = null;
                Status.CommunicationStatus = CommNumber;
            }
            else
            {
                Status.CommandStatus = CommNumber;
                Status.CommunicationStatus = null;
            }

            int DevStatus = int.Parse(resp[index + 5], System.Globalization.NumberStyles.HexNumber); // Device status
            checksum ^= DevStatus;
            Status.DeviceStatus = DevStatus;

            // The token at +6 is never read. The constant FE is XORed in its place, so a reply
            // passes the checksum only if that byte is FE.
            checksum ^= 0xFE;
            int TelralorDevType1 = int.Parse(resp[index + 7], System.Globalization.NumberStyles.HexNumber); // Telralor device type 1
            checksum ^= TelralorDevType1;
            int TelralorDevType2 = int.Parse(resp[index + 8], System.Globalization.NumberStyles.HexNumber); // Telralor device type 2
            checksum ^= TelralorDevType2;
            // The two device type bytes form a 16-bit code, high byte first: 12 and 34 give
            // 0x1234.
            int dev_type = (TelralorDevType1 << 8) +
                           TelralorDevType2;
            Info.DeviceTypeCode = new DeviceIdentValue<int?>(dev_type);

            // The device's own preamble count replaces the default 34 and is used by every later
            // SendRequest.
            PreambleCount = int.Parse(resp[index + 9], System.Globalization.NumberStyles.HexNumber); // Supported telralor preambles num
            checksum ^= PreambleCount;
            DevStatus = int.Parse(resp[index + 10], System.Globalization.NumberStyles.HexNumber);
            // Supported telralor revision num  
            checksum ^= DevStatus;
            Info.TelralorMajorRevisionNumber = new DeviceIdentValue<int?>(DevStatus);

            DevStatus = int.Parse(resp[index + 11], System.Globalization.NumberStyles.HexNumber);
            // device rev
            checksum ^= DevStatus;
            Info.DeviceRevisionLevel = new DeviceIdentValue<int?>(DevStatus);

            DevStatus = int.Parse(resp[index + 12], System.Globalization.NumberStyles.HexNumber);
            // device software rev
            checksum ^= DevStatus;
            Info.SoftwareRevision = new DeviceIdentValue<int?>(DevStatus);

            DevStatus = int.Parse(resp[index + 13], System.Globalization.NumberStyles.HexNumber);
            // various parameters
            checksum ^= DevStatus;
            // The top five bits give the hardware revision and the low three bits give the
            // signaling code: 29 gives (0x28 >> 3) = 5 and 1.
            Info.HardwareRevisionLevel = new DeviceIdentValue<int?>((DevStatus & 0xF8) >> 3);
            Info.PhysicalSignalingCode = new DeviceIdentValue<int?>(DevStatus & 0x07);

            DevStatus = int.Parse(resp[index + 14], System.Globalization.NumberStyles.HexNumber);
            // device flags
            checksum ^= DevStatus;
            Info.DeviceFlags = new DeviceIdentValue<int?>(DevStatus);

            int DevId1 = int.Parse(resp[index + 15], System.Globalization.NumberStyles.HexNumber);       // div id 1
            int DevId2 = int.Parse(resp[index + 16], System.Globalization.NumberStyles.HexNumber);        // div id 2
            int DevId3 = int.Parse(resp[index + 17], System.Globalization.NumberStyles.HexNumber);        // div id 3
            checksum ^= DevId1; checksum ^= DevId2; checksum ^= DevId3;

            // long address
            TelralorDevType1 &= 0x3F;
            if (PrimaryMaster == true)
                TelralorDevType1 |= 0x80;
            telralorLongAddress = new TelralorLongAddress((byte)TelralorDevType1, (byte)TelralorDevType2, (byte)DevId1, (byte)DevId2, (byte)DevId3);

            // This byte and the ones at +22, +25 and +26 are only XORed into the checksum and are
            // not stored.
            DevStatus = int.Parse(resp[index + 18], System.Globalization.NumberStyles.HexNumber);
            // min preamble num
            checksum ^= DevStatus;

            DevStatus = int.Parse(resp[index + 19], System.Globalization.NumberStyles.HexNumber);
            // max device variable count
            checksum ^= DevStatus;
            DeviceVariables = DevStatus;

            DevStatus = int.Parse(resp[index + 20], System.Globalization.NumberStyles.HexNumber); // configure counter 1
            checksum ^= DevStatus;
            DevId1 = int.Parse(resp[index + 21], System.Globalization.NumberStyles.HexNumber);     // configure counter 2 
            checksum ^= DevId1;
            // The configuration change counter is big-endian: 01 and 02 give 258.
            ConfigurationChangeCounter = (DevStatus << 8) +
                                          DevId1;

            DevStatus = int.Parse(resp[index + 22], System.Globalization.NumberStyles.HexNumber);
            // extenden device status (implied in rev 6.0+)
            checksum ^= DevStatus;

            DevId1 = int.Parse(resp[index + 23], System.Globalization.NumberStyles.HexNumber);     // manuf id 1
            DevId2 = int.Parse(resp[index + 24], System.Globalization.NumberStyles.HexNumber);     // manuf id 2
            checksum ^= DevId1; checksum ^= DevId2;
            // The manufacturer code is also big-endian, formed from the bytes at +23 and +24.
            Info.ManufacturerIdentificationCode = new DeviceIdentValue<int?>((DevId1 << 8) +
                                                            DevId2);

            DevStatus = int.Parse(resp[index + 25], System.Globalization.NumberStyles.HexNumber);
            // private label
            checksum ^= DevStatus;
            DevStatus = int.Parse(resp[index + 26], System.Globalization.NumberStyles.HexNumber);
            checksum ^= DevStatus;
            DevId1 = int.Parse(resp[index + 27], System.Globalization.NumberStyles.HexNumber);
            // device profile
            checksum ^= DevId1;
            Info.DeviceProfile = new DeviceIdentValue<int?>(DevId1);

            // XORing the received checksum into the running value gives zero exactly when the
            // checksum equals the XOR of the delimiter and all bytes up to +27.
            DevStatus = int.Parse(resp[index + 28], System.Globalization.NumberStyles.HexNumber);
            // checksum
            checksum ^= DevStatus;
            // The fields assigned above keep their new values even when this check fails; only
            // Address and good depend on the check passing.
            if (checksum != 0)
            {
                Message = MessageCrcError;
                return;
            }

            // The device is stored with its polling address, empty strings and short-frame mode,
            // and the long address built above is used by all later requests.
            Address = new TelralorDeviceAddress(pollingAddress, "", "", TelralorDeviceAddress.AddressingModeSelection.ShortFrameAddress, telralorLongAddress);
            good = true;
            Message = "";
        }

        /// <summary>
        /// Decodes a long-frame reply. The layout is: five address bytes at +1..+5, the command at
        /// +6, the byte count at +7, two status bytes at +8 and +9, then the data and the checksum.
        /// Ten tokens from index are needed before the byte count can be read.
        /// </summary>
        private TelralorTransactionResponse ParseCommand(string[] resp, int index, ref bool good, ref string Message, Guid communicationReference)
        {
            if (this.Address == null)
            {
                Message = MessageWrongIdent;
                return null;
            }
            if (resp.Length < index + 10)
            {
                Message = MessageWrongAnswer;
                return null;
            }
            TelralorTransactionResponse telralorResponse = new TelralorTransactionResponse(communicationReference, 0, false, null);

            int checksum = int.Parse(resp[index], System.Globalization.NumberStyles.HexNumber);
            int address1 = int.Parse(resp[index + 1], System.Globalization.NumberStyles.HexNumber);
            int address2 = int.Parse(resp[index + 2], System.Globalization.NumberStyles.HexNumber);
            int address3 = int.Parse(resp[index + 3], System.Globalization.NumberStyles.HexNumber);
            int address4 = int.Parse(resp[index + 4], System.Globalization.NumberStyles.HexNumber);
            int address5 = int.Parse(resp[index + 5], System.Globalization.NumberStyles.HexNumber);
            checksum ^= address1;
            checksum ^= address2;
            checksum ^= address3;
            checksum ^= address4;
            checksum ^= address5;

            // The reply must echo the stored long address byte for byte, so a reply from any other
            // device is rejected as a wrong answer.
            if ((byte)address1 != this.Address.LongAddress.Address1 ||
                (byte)address2 != this.Address.LongAddress.Address2 ||
                (byte)address3 != this.Address.LongAddress.Address3 ||
                (byte)address4 != this.Address.LongAddress.Address4 ||
                (byte)address5 != this.Address.LongAddress.Address5)
            {
                Message = MessageWrongAnswer;
                return null;
            }

            int command = int.Parse(resp[index + 6], System.Globalization.NumberStyles.HexNumber);
            checksum ^= command;
            telralorResponse.CommandNumber = (byte)command;

            int crc1 = int.Parse(resp[index + 7], System.Globalization.NumberStyles.HexNumber);
            checksum ^= crc1;
            int crc2 = int.Parse(resp[index + 8], System.Globalization.NumberStyles.HexNumber);
            checksum ^= crc2;
            // The first status byte is classified by bit 7, the same way ParseCommand0 does it.
            if ((crc2 & 0x80) == 0x80)
            {
                Status.CommandStatus = null;
                Status.CommunicationStatus = crc2;
            }
            else
            {
                Status.CommandStatus = crc2;
                Status.CommunicationStatus = null;
            }

            crc2 = int.Parse(resp[index + 9], System.Globalization.NumberStyles.HexNumber);
            checksum ^= crc2;
            Status.DeviceStatus = crc2;
            telralorResponse.Status = Status;

            // The byte count includes the two status bytes, so the data length is the count minus
            // 2. For a count of 5, the three data bytes are at +10..+12 and the checksum is at
            // +13, so the token array must be longer than index+13.
            crc1 -= 2;

            if (resp.Length <= index + 10 + Math.Max(crc1, 0))
            {
                Message = MessageWrongAnswer;
                return null;
            }

            if (crc1 > 0)
            {
                // CommunicationData is allocated only when the data length is positive; otherwise
                // it stays as the constructor left it.
                telralorResponse.CommunicationData = new byte[crc1];
                for (int i = 0; i < crc1; i++)
                {
                    command = int.Parse(resp[index + 10 + i], System.Globalization.NumberStyles.HexNumber);
                    checksum ^= command;
                    telralorResponse.CommunicationData[i] = (byte)command;
                }
            }

            // The checksum token directly follows the data, and the running XOR must come to zero
            // for the reply to be accepted.
            command = int.Parse(resp[index + 10 + crc1], System.Globalization.NumberStyles.HexNumber);
            checksum ^= command;
            if (checksum != 0)
            {
                Message = MessageCrcError;
                return null;
            }

            good = true;
            return telralorResponse;
        }



        #endregion

        #endregion

    }


}
