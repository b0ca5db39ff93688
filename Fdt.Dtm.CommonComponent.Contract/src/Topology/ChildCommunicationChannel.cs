using System;

namespace Fdt.Dtm.CommonComponent.Contract.Topology
{
	/// <summary>
	/// Exposes the parameters of channels of the child communication interface.
	/// </summary>
	public sealed class ChildCommunicationChannel
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ChildCommunicationChannel"/> class.
		/// </summary>
		/// <param name="communication">Child communication.</param>
		/// <param name="subTopology">Child sub-topology.</param>
		/// <param name="scanning">Child scanning.</param>
		/// <param name="subscription">Child subscription.</param>
		/// <exception cref="System.ArgumentNullException">Thrown when <paramref name="communication"/>, <paramref name="subTopology"/>, <paramref name="scanning"/> or <paramref name="subscription"/> is <c>null</c>.</exception>
		public ChildCommunicationChannel(IChildCommunication communication, IChildSubTopology subTopology, IChildScanning scanning, IChildSubscription subscription)
		{
			if (communication == null)
			{
				throw new ArgumentNullException("communication");
			}

			if (subTopology == null)
			{
				throw new ArgumentNullException("subTopology");
			}

			if (scanning == null)
			{
				throw new ArgumentNullException("scanning");
			}

			if (subscription == null)
			{
				throw new ArgumentNullException("subscription");
			}

			this.Communication = communication;
			this.SubTopology = subTopology;
			this.Scanning = scanning;
			this.Subscription = subscription;
            this.UseSequentialCommunication = false;
        }
		/// <summary>
		/// Initializes a new instance of the <see cref="ChildCommunicationChannel"/> class.
		/// </summary>
		/// <param name="communication">Child communication.</param>
		/// <param name="subTopology">Child sub-topology.</param>
		/// <param name="subscription">Child subscription.</param>
		/// <exception cref="System.ArgumentNullException">Thrown when <paramref name="communication"/>, <paramref name="subTopology"/> or <paramref name="subscription"/> is <c>null</c>.</exception>
		public ChildCommunicationChannel(IChildCommunication communication, IChildSubTopology subTopology, IChildSubscription subscription)
		{
			if (communication == null)
			{
				throw new ArgumentNullException("communication");
			}

			if (subTopology == null)
			{
				throw new ArgumentNullException("subTopology");
			}

			if (subscription == null)
			{
				throw new ArgumentNullException("subscription");
			}

			this.Communication = communication;
			this.SubTopology = subTopology;
			this.Subscription = subscription;
			this.UseSequentialCommunication = false;
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="ChildCommunicationChannel"/> class.
		/// </summary>
		/// <param name="communication">Child communication.</param>
		/// <param name="subTopology">Child sub-topology.</param>
		/// <param name="scanning">Child scanning.</param>
		/// <exception cref="System.ArgumentNullException">Thrown when <paramref name="communication"/>, <paramref name="subTopology"/> or <paramref name="scanning"/> is <c>null</c>.</exception>
		public ChildCommunicationChannel(IChildCommunication communication, IChildSubTopology subTopology, IChildScanning scanning)
		{
			if (communication == null)
			{
				throw new ArgumentNullException("communication");
			}

			if (subTopology == null)
			{
				throw new ArgumentNullException("subTopology");
			}

			if (scanning == null)
			{
				throw new ArgumentNullException("scanning");
			}

			this.Communication = communication;
			this.SubTopology = subTopology;
			this.Scanning = scanning;
            this.Subscription = null;
			this.UseSequentialCommunication = false;
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="ChildCommunicationChannel"/> class.
		/// </summary>
		/// <param name="communication">Child communication.</param>
		/// <param name="subTopology">Child sub-topology.</param>
		/// <exception cref="System.ArgumentNullException">Thrown when <paramref name="communication"/> or <paramref name="subTopology"/> is <c>null</c>.</exception>
		public ChildCommunicationChannel(IChildCommunication communication, IChildSubTopology subTopology)
		{
			if (communication == null)
			{
				throw new ArgumentNullException("communication");
			}

			if (subTopology == null)
			{
				throw new ArgumentNullException("subTopology");
			}

			this.Communication = communication;
			this.SubTopology = subTopology;
			this.Scanning = null;
			this.Subscription = null;
			this.UseSequentialCommunication = false;
		}

        /// <summary>
        /// Gets or sets if sequentialCommunication should be used.
        /// </summary>
        public bool UseSequentialCommunication { get; set; }
		/// <summary>
		/// Gets the communication interface of child. Communication interface enables asynchronous communication with device.
		/// </summary>
		public IChildCommunication Communication { get; private set; }
		/// <summary>
		/// Gets the scanning interface of child. Scanning interface enables starting scanning on the communication channel.
		/// </summary>
		public IChildScanning Scanning { get; private set; }
		/// <summary>
		/// Gets the subscription interface of child. Subscription interface enables receiving device diagnostics.
		/// </summary>
		public IChildSubscription Subscription { get; private set; }
		/// <summary>
		/// Gets topology discovery interface of child.
		/// </summary>
		public IChildSubTopology SubTopology { get; private set; }
	}
}
