/*
 * Reply carrying one float current, built the same way as the request, with nothing tying it to
 * the value that was requested.
 */
using System.Runtime.Serialization;
using Fdt.Dtm;

namespace Altatec.Device.Dtm.UserInterface.Messages
{
    [DataContract]
    public sealed class SetCurrentResponseMessage : DtmResponseMessage
    {
        public SetCurrentResponseMessage(float current)
        {
            Current = current;
        }

        #region Properties

        [DataMember]
        public float Current { get; private set; }

        #endregion
    }
}
