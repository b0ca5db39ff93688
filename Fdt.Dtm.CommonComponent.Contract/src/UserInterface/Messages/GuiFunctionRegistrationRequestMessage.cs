using System;
using System.Runtime.Serialization;

namespace Fdt.Dtm.CommonComponent.Contract.UserInterface.Messages
{
	/// <summary>
	/// Represents an event to make a request for a registration a specific GUI function.
	/// </summary>
	[DataContract]
	public class GuiFunctionRegistrationRequestMessage : GuiFunctionIdentificationRequestMessage
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="GuiFunctionRegistrationRequestMessage"/> class.
		/// </summary>
		public GuiFunctionRegistrationRequestMessage()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="GuiFunctionRegistrationRequestMessage" /> class.
		/// </summary>
		/// <param name="functionId">The identifier of the GUI function which is to be identified.</param>
		/// <param name="invokeId">The invoke identifier, which is to be used to cancel the request.</param>
		public GuiFunctionRegistrationRequestMessage(int functionId, Guid invokeId)
		: base(functionId, invokeId)
		{
		}
	}
}
