/*
 * Event message carrying four frequency values and four amplify values, numbered 1 to 4, each
 * copied once into a private-setter DataMember property.
 */
using System.Runtime.Serialization;
using Fdt.Dtm;

namespace Altatec.Device.Dtm.UserInterface.Messages
{
    [DataContract]
    public sealed class SpectrumEventMessage : DtmEventMessage
    {
        /// <summary>
        /// Takes all four frequencies first and then all four amplify values, not alternating
        /// pairs; eight floats in a row let a misplaced argument compile.
        /// </summary>
        public SpectrumEventMessage(float frequency1, float frequency2, float frequency3, float frequency4,
            float amplify1, float amplify2, float amplify3, float amplify4)
        {
            Frequency1 = frequency1;
            Frequency2 = frequency2;
            Frequency3 = frequency3;
            Frequency4 = frequency4;
            Amplify1 = amplify1;
            Amplify2 = amplify2;
            Amplify3 = amplify3;
            Amplify4 = amplify4;
        }

        #region Properties

        /// <summary>
        /// Without an Order setting these are serialized alphabetically, so the Amplify members
        /// come before the Frequency ones.
        /// </summary>
        [DataMember]
        public float Frequency1 { get; private set; }

        [DataMember]
        public float Frequency2 { get; private set; }

        [DataMember]
        public float Frequency3 { get; private set; }

        [DataMember]
        public float Frequency4 { get; private set; }

        [DataMember]
        public float Amplify1 { get; private set; }

        [DataMember]
        public float Amplify2 { get; private set; }

        [DataMember]
        public float Amplify3 { get; private set; }

        [DataMember]
        public float Amplify4 { get; private set; }

        #endregion
    }
}
