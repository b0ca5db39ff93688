/*
 * Response carrying eleven integers that describe the device, each copied from the constructor
 * into a private-setter DataMember property.
 */
using System.Runtime.Serialization;
using Fdt.Dtm;

namespace Altatec.Device.Dtm.UserInterface.Messages
{
    [DataContract]
    public sealed class TelralorReviewResponseMessage : DtmResponseMessage
    {
        /// <summary>
        /// Parameters arrive as manufacturer, type, longAddress, while the assignments start with
        /// LongAddress; assignment order has no effect, but positional callers must follow the
        /// parameter list, and eleven ints let a swap compile.
        /// </summary>
        public TelralorReviewResponseMessage(int manufacturer, int type, int longAddress, int crc1, int crc2, int hardwarerev, int softwarerev, int numvars, int day, int month, int year)
        {
            LongAddress = longAddress;
            Manufacturer = manufacturer;
            Type = type;
            CRC1 = crc1;
            CRC2 = crc2;
            HardwareRev = hardwarerev;
            SoftwareRev = softwarerev;
            NumVars = numvars;
            Day = day;
            Month = month;
            Year = year;
        }

        #region Properties

        [DataMember]
        public int LongAddress { get; private set; }

        [DataMember]
        public int Manufacturer { get; private set; }

        [DataMember]
        public int Type { get; private set; }

        [DataMember]
        public int CRC1 { get; private set; }

        [DataMember]
        public int CRC2 { get; private set; }

        [DataMember]
        public int HardwareRev { get; private set; }

        [DataMember]
        public int SoftwareRev { get; private set; }

        [DataMember]
        public int NumVars { get; private set; }

        /// <summary>
        /// Day, Month and Year are three separate ints with no range check, so any value, zero or
        /// negative included, is passed on as given.
        /// </summary>
        [DataMember]
        public int Day { get; private set; }

        [DataMember]
        public int Month { get; private set; }

        [DataMember]
        public int Year { get; private set; }

        #endregion
    }
}
