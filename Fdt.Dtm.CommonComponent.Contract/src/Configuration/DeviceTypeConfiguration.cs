using System;
using System.Collections.Generic;

namespace Fdt.Dtm.CommonComponent.Contract.Configuration
{
	/// <summary>
	/// Exposes essential attributes for a DTM, which implements the functionality of a device type.
	/// </summary>
	public sealed class DeviceTypeConfiguration : TypeConfiguration, IDeviceTypeConfiguration
	{
		private readonly IList<DeviceClassification> _DeviceClassifications;

		/// <summary>
		/// Initializes a new instance of the <see cref="DeviceTypeConfiguration"/> class.
		/// </summary>
		/// <param name="category">Catefory.</param>
		/// <param name="deviceTypeIdentity">Identity of the device type.</param>
		/// <param name="datasetFormatId">The dataset format ID.</param>
		/// <param name="busCategory">Bus category.</param>
		/// <param name="communicationSupport">Communication capability.</param>
		/// <param name="classification">The classification.</param>
		/// <exception cref="System.ArgumentNullException">Thrown when <paramref name="classification"/> is <c>null</c>
		/// or the exception has been raised by the base class constructor.</exception>
		public DeviceTypeConfiguration(
			DeviceTypeCategory category,
			IdentityInfo deviceTypeIdentity,
			DatasetFormatId datasetFormatId,
			BusCategory busCategory,
			CommunicationCapability communicationSupport,
			DeviceClassification classification)
			:
			base(deviceTypeIdentity, datasetFormatId, busCategory, communicationSupport)
		{
			if ((object)classification == null)
			{
				throw new ArgumentNullException("classification");
			}

			this.Category = category;
			this._DeviceClassifications = new List<DeviceClassification>() { classification };
		}

		/// <summary>
		/// Adds the device classification.
		/// </summary>
		/// <param name="classification">The classification.</param>
		/// <exception cref="System.ArgumentNullException">Thrown when <paramref name="classification"/> is <c>null</c>.</exception>
		public void AddDeviceClassification(DeviceClassification classification)
		{
			if ((object)classification == null)
			{
				throw new ArgumentNullException("classification");
			}

			this._DeviceClassifications.Add(classification);
		}

		#region IBaseDeviceTypeConfiguration Members

		/// <summary>
		/// Specifies the device type category. 
		/// </summary>
		public DeviceTypeCategory Category { get; private set; }

		/// <summary>
		/// Gets the device classifications.
		/// </summary>
		/// <value>
		/// The device classifications.
		/// </value>
		public IEnumerable<DeviceClassification> DeviceClassifications
		{
			get
			{
				return this._DeviceClassifications;
			}
		}

		#endregion
	}
}
