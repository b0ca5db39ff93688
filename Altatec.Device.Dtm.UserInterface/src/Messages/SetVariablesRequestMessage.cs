/*
 * Request carrying a list of DeviceVariables; the constructor keeps the caller's list reference,
 * so the caller's later edits show through, and null is accepted.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Altatec.Device.Dtm.Other;
using Fdt.Dtm;

namespace Altatec.Device.Dtm.UserInterface.Messages
{
    [DataContract]
    public sealed class SetVariablesRequestMessage : DtmRequestMessage
    {
        public SetVariablesRequestMessage(List<DeviceVariables> lst)
        {
            Lst = lst;
        }

        #region Properties

        [DataMember]
        public List<DeviceVariables> Lst { get; private set; }

        #endregion
    }
}
