/*
 * Carries one snapshot of nineteen float readings as an event message. The constructor copies each
 * argument into a property with a private setter, so the values are fixed once the message is
 * built. Each property is marked DataMember, so DataContract serialization writes it out under its
 * property name.
 */
using System.Runtime.Serialization;
using Fdt.Dtm;

namespace Altatec.Device.Dtm.UserInterface.Messages
{
    [DataContract]
    public sealed class GetVariablesEventMessage : DtmEventMessage
    {
        /// <summary>
        /// All nineteen parameters are float, so the compiler cannot catch two transposed
        /// arguments. The parameter order also differs from the property order: amplify comes
        /// before temperature and dispersion here. Positional callers must follow this parameter
        /// list, and named arguments keep the values in the right properties.
        /// </summary>
        public GetVariablesEventMessage(float current, float percent, float flow, float flowNoCorrT, float flowNoCorr, float zeroVolume, float fullVolume, float zeroVolumeNoCorr, float fullVolumeNoCorr, float frequency, float freqOut, float amplify, float temperature, float dispersion, float volumeFlowDown, float fullVolumeDown, float zeroVolumeDown, float maxFreqOutDown, float pulseWeightDown)
        {
            Current = current;
            Percent = percent;
            Flow = flow;
            FlowNoCorrT = flowNoCorrT;
            FlowNoCorr = flowNoCorr;
            ZeroVolume = zeroVolume;
            FullVolume = fullVolume;
            ZeroVolumeNoCorr = zeroVolumeNoCorr;
            FullVolumeNoCorr = fullVolumeNoCorr;
            Frequency = frequency;
            FreqOut = freqOut;
            Amplify = amplify;
            Temperature = temperature;
            Dispersion = dispersion;
            VolumeFlowDown = volumeFlowDown;
            FullVolumeDown = fullVolumeDown;
            ZeroVolumeDown = zeroVolumeDown;
            MaxFreqOutDown = maxFreqOutDown;
            PulseWeightDown = pulseWeightDown;
        }

        #region Properties

        /// <summary>
        /// None of these DataMember attributes sets Order, so the members are serialized
        /// alphabetically rather than in declaration order. Renaming a property changes its
        /// contract name, and the receiving side must match it.
        /// </summary>
        [DataMember]
        public float Current { get; private set; }

        [DataMember]
        public float Percent { get; private set; }

        [DataMember]
        public float Flow { get; private set; }

        [DataMember]
        public float FlowNoCorrT { get; private set; }

        [DataMember]
        public float FlowNoCorr { get; private set; }

        [DataMember]
        public float ZeroVolume { get; private set; }

        [DataMember]
        public float FullVolume { get; private set; }

        [DataMember]
        public float ZeroVolumeNoCorr { get; private set; }

        [DataMember]
        public float FullVolumeNoCorr { get; private set; }

        [DataMember]
        public float Frequency { get; private set; }

        [DataMember]
        public float FreqOut { get; private set; }

        [DataMember]
        public float Temperature { get; private set; }

        [DataMember]
        public float Dispersion { get; private set; }

        [DataMember]
        public float Amplify { get; private set; }

        [DataMember]
        public float VolumeFlowDown { get; private set; }

        [DataMember]
        public float FullVolumeDown { get; private set; }

        [DataMember]
        public float ZeroVolumeDown { get; private set; }

        [DataMember]
        public float MaxFreqOutDown { get; private set; }

        [DataMember]
        public float PulseWeightDown { get; private set; }

        #endregion
    }
}
