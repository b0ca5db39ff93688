/*
 * Request carrying a single string, stored unchecked, so null or empty text is passed on as given.
 */
using System.Runtime.Serialization;
using Fdt.Dtm;

namespace Altatec.Device.Dtm.UserInterface.Messages
{
    [DataContract]
    public sealed class SendStringRequestMessage : DtmRequestMessage
    {
        public SendStringRequestMessage(string message)
        {
            Message = message;
        }

        #region Properties

        [DataMember]
        public string Message { get; private set; }

        #endregion
    }
}
