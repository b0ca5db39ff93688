/*
 * Adds no data members; the type itself is the whole reset request.
 */
using System.Runtime.Serialization;
using Fdt.Dtm;

namespace Altatec.Device.Dtm.UserInterface.Messages
{
    [DataContract]
    public sealed class PerformDeviceResetRequestMessage : DtmRequestMessage
    {
    }
}
