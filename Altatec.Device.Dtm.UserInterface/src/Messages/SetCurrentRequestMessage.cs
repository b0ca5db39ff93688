/*
 * Request carrying one float current, fixed at construction and serialized as the member Current;
 * the value has no range check.
 */
using System.Runtime.Serialization;
using Fdt.Dtm;

namespace Altatec.Device.Dtm.UserInterface.Messages
{
    [DataContract]
    public sealed class SetCurrentRequestMessage : DtmRequestMessage
    {
        public SetCurrentRequestMessage(float current)
        {
            Current = current;
        }

        #region Properties

        [DataMember]
        public float Current { get; private set; }

        #endregion
    }
}
