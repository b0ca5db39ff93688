/*
 * Request carrying one int count of seconds, set once in the constructor; zero or negative values
 * are stored without any check.
 */
using System.Runtime.Serialization;
using Fdt.Dtm;

namespace Altatec.Device.Dtm.UserInterface.Messages
{
    [DataContract]
    public sealed class ProgressBarRequestMessage : DtmRequestMessage
    {
        public ProgressBarRequestMessage(int seconds)
        {
            Seconds = seconds;
        }

        #region Properties

        [DataMember]
        public int Seconds { get; private set; }

        #endregion
    }
}
