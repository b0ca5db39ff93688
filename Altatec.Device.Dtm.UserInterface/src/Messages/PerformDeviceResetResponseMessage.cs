/*
 * Adds no data members; the type alone signals the reset reply.
 */
using System.Runtime.Serialization;
using Fdt.Dtm;

namespace Altatec.Device.Dtm.UserInterface.Messages
{
    [DataContract]
    public sealed class PerformDeviceResetResponseMessage : DtmResponseMessage
    {
    }
}
