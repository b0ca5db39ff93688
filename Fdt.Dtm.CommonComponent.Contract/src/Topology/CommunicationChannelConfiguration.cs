using System;
using System.Linq;
using System.Collections.Generic;

namespace Fdt.Dtm.CommonComponent.Contract.Topology
{
	/// <summary>
	/// Exposes the parameters of communication channel.
	/// </summary>
	public sealed class CommunicationChannelConfiguration
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="CommunicationChannelConfiguration"/> class.
		/// </summary>
		/// <param name="id">The channel identification.</param>
		/// <param name="label">The channel label.</param>
		/// <param name="initiallySupportedProtocols">The initially supported protocols.</param>
		/// <exception cref="System.ArgumentException">Thrown when <paramref name="id"/> or <paramref name="label"/> is an empty string.</exception>
		/// <exception cref="System.ArgumentNullException">Thrown when <paramref name="initiallySupportedProtocols"/> is <c>null</c>.</exception>
		public CommunicationChannelConfiguration(string id, string label, IEnumerable<BusCategory> initiallySupportedProtocols)
		{
			if (string.IsNullOrEmpty(id))
			{
				throw new ArgumentException("The parameter value cannot be null or empty.", "id");
			}

			if (string.IsNullOrEmpty(label))
			{
				throw new ArgumentException("The parameter value cannot be null or empty.", "label");
			}

			if (initiallySupportedProtocols == null)
			{
				throw new ArgumentNullException("initiallySupportedProtocols");
			}

			if (!initiallySupportedProtocols.Any())
			{
				throw new ArgumentException("The collection cannot be empty.", "initiallySupportedProtocols");
			}

			this.Id = id;
			this.Label = label;
			this.InitiallySupportedProtocols = initiallySupportedProtocols;
			this.Description = null;
		}


		/// <summary>
		/// Initializes a new instance of the <see cref="CommunicationChannelConfiguration"/> class.
		/// </summary>
		/// <param name="id">The channel ID.</param>
		/// <param name="label">The channel label.</param>
		/// <param name="description">The Description of the Communication Channel.</param>
		/// <param name="initiallySupportedProtocols">The initially supported protocols.</param>
		public CommunicationChannelConfiguration(string id, string label, string description, IEnumerable<BusCategory> initiallySupportedProtocols):this(id,label,initiallySupportedProtocols)
		{
			this.Description = description;
		}

		/// <summary>
		/// Gets the channel identification.
		/// </summary>
		public string Id { get; private set; }
		public string Label { get; private set; }
		public string Description { get; private set; }
		public IEnumerable<BusCategory> InitiallySupportedProtocols { get; private set; }
	}
}
