/*
 * Reply with no data; the explicit constructor takes no arguments and does nothing.
 */
using System.Runtime.Serialization;
using Fdt.Dtm;

namespace Altatec.Device.Dtm.UserInterface.Messages
{
    [DataContract]
    public sealed class SendStringResponseMessage : DtmResponseMessage
    {
        public SendStringResponseMessage()
        {
        }
    }
}
