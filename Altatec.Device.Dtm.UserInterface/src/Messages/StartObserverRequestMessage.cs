/*
 * Request carrying one int FunctionId, set in the constructor and passed on unchecked; any value,
 * zero included, is accepted.
 */
using System.Runtime.Serialization;
using Fdt.Dtm;

namespace Altatec.Device.Dtm.UserInterface.Messages
{
    [DataContract]
    public sealed class StartObserverRequestMessage : DtmRequestMessage
    {
        public StartObserverRequestMessage(int functionId)
        {
            FunctionId = functionId;
        }

        #region Properties

        [DataMember]
        public int FunctionId { get; private set; }

        #endregion
    }
}
