using System.Runtime.Serialization;

namespace Fdt.Dtm.CommonComponent.Contract.UserInterface.Messages
{
	/// <summary>
	/// Represents an event, used to confirm the unregistration request.
	/// </summary>
	[DataContract]
	public class GuiFunctionUnregistrationResponseMessage : GuiFunctionIdentificationResponseMessage
	{
	}
}
