using System;

namespace Fdt.Dtm.CommonComponent.Contract.Configuration
{
	/// <summary>
	/// Exposes essential attributes for a DTM, which implements the functionality of a block type.
	/// </summary>
	public sealed class BlockTypeConfiguration : TypeConfiguration, IBlockTypeConfiguration
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="BlockTypeConfiguration"/> class.
		/// </summary>
		/// <param name="deviceTypeIdentity">Identity of the device type.</param>
		/// <param name="datasetFormatId">The dataset format ID.</param>
		/// <param name="busCategory">Bus category.</param>
		/// <param name="communicationSupport">Communication capability.</param>
		/// <param name="category">Specifies the type of the block.</param>
		/// <param name="profile">Is used to identify and categorize the block.</param>
		/// <param name="profileRevision">Identifies the revision of the Profile attribute.</param>
		/// <exception cref="System.ArgumentNullException">Thrown when <paramref name="category"/> is <c>null</c>
		/// or the exception has been raised by the base class constructor.</exception>
		public BlockTypeConfiguration(
			IdentityInfo deviceTypeIdentity,
			DatasetFormatId datasetFormatId,
			BusCategory busCategory,
			CommunicationCapability communicationSupport,
			BlockTypeCategory category,
			int profile,
			int profileRevision)
			:
			base(deviceTypeIdentity, datasetFormatId, busCategory, communicationSupport)
		{
			if ((object)category == null)
			{
				throw new ArgumentNullException("category");
			}

			this.Category = category;
			this.Profile = profile;
			this.ProfileRevision = profileRevision;
		}

		#region IBlockTypeConfiguration Members

		/// <summary>
		/// Gets the type of the block.
		/// </summary>
		public BlockTypeCategory Category { get; private set; }

		/// <summary>
		/// Gets the profile of the block.
		/// </summary>
		public int Profile { get; private set; }

		/// <summary>
		/// Gets the revision of the profile.
		/// </summary>
		public int ProfileRevision { get; private set; }

		#endregion
	}
}
