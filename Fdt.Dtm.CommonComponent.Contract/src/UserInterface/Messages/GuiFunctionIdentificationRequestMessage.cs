using System;
using System.Runtime.Serialization;

namespace Fdt.Dtm.CommonComponent.Contract.UserInterface.Messages
{
	/// <summary>
	/// Represents an event to make a request to indentify a specific GUI function.
	/// </summary>
	[DataContract]
	public class GuiFunctionIdentificationRequestMessage : DtmRequestMessage
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="GuiFunctionIdentificationRequestMessage" /> class.
		/// </summary>
		public GuiFunctionIdentificationRequestMessage()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="GuiFunctionIdentificationRequestMessage"/> class.
		/// </summary>
		/// <param name="functionId">The identifier of the GUI function which is to be identified.</param>
		/// <param name="invokeId">The invoke identifier, which is to be used to cancel the request.</param>
		public GuiFunctionIdentificationRequestMessage(int functionId, Guid invokeId)
		{
			this.FunctionId = functionId;
			this.InvokeId = invokeId;
		}

		/// <summary>
		///  Gets or sets the GUI function identification.
		/// </summary>
		[DataMember]
		public int FunctionId { get; set; }

		/// <summary>
		///  Gets or sets the invoke identifier, which is to be used to cancel the request.
		/// </summary>
		[DataMember]
		public Guid InvokeId { get; set; }
	}
}
