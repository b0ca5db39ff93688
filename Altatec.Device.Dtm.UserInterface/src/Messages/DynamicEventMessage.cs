/*
 * Event message carrying a loop current, a percent of range and up to four values, fixed at
 * construction and serialized through their DataMember properties.
 */
using System.Runtime.Serialization;
using Fdt.Dtm;

namespace Altatec.Device.Dtm.UserInterface.Messages
{
    [DataContract]
    public sealed class DynamicEventMessage : DtmEventMessage
    {
        /// <summary>
        /// sv, tv and qv default to 0, so a call with three arguments sends zeros that a receiver
        /// cannot tell apart from real zero readings.
        /// </summary>
        public DynamicEventMessage(float loopCurrent, float percentOfRange, float pv, float sv = 0, float tv = 0, float qv = 0)
        {
            LoopCurrent = loopCurrent;
            PercentOfRange = percentOfRange;
            PV = pv;
            SV = sv;
            TV = tv;
            QV = qv;
        }

        #region Properties

        [DataMember]
        public float LoopCurrent { get; private set; }

        [DataMember]
        public float PercentOfRange { get; private set; }

        [DataMember]
        public float PV { get; private set; }

        [DataMember]
        public float SV { get; private set; }

        [DataMember]
        public float TV { get; private set; }

        [DataMember]
        public float QV { get; private set; }

        #endregion
    }
}
