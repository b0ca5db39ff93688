/*
 * Data-contract request and response messages for changing the COM port; the request carries only
 * the new port name.
 */
using Fdt.Dtm;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Altatec.Comm.Dtm.UserInterface.Messages
{
    [DataContract]
    public sealed class SetComPortRequestMessage : DtmRequestMessage
    {
        public SetComPortRequestMessage(string newPort)
        {
            NewPort = newPort;
        }

        /// <summary>
        /// Serialized as a data member; only the constructor assigns it.
        /// </summary>
        [DataMember]
        public string NewPort { get; private set; }
    }

    [DataContract]
    public sealed class SetComPortResponseMessage : DtmResponseMessage
    {
        public SetComPortResponseMessage()
        {
        }
    }
}
