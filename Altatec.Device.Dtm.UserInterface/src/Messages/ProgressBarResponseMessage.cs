/*
 * Adds no data members; the type alone is the progress reply.
 */
using System.Runtime.Serialization;
using Fdt.Dtm;

namespace Altatec.Device.Dtm.UserInterface.Messages
{
    [DataContract]
    public sealed class ProgressBarResponseMessage : DtmResponseMessage
    {
    }
}
