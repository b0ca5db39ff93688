/*
 * Reply carrying a list of DeviceVariables; it keeps the caller's list reference rather than a
 * copy, and DeviceVariables must itself be serializable for the message to serialize.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Altatec.Device.Dtm.Other;
using Fdt.Dtm;

namespace Altatec.Device.Dtm.UserInterface.Messages
{
    [DataContract]
    public sealed class SetVariablesResponseMessage : DtmResponseMessage
    {
        public SetVariablesResponseMessage(List<DeviceVariables> lst)
        {
            Lst = lst;
        }

        #region Properties

        [DataMember]
        public List<DeviceVariables> Lst { get; private set; }

        #endregion
    }
}
