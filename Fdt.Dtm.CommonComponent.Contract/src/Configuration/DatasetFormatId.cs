using System;

namespace Fdt.Dtm.CommonComponent.Contract.Configuration
{
	/// <summary>
	/// Exposes the dataset format ID.
	/// </summary>
	public sealed class DatasetFormatId
	{
		private readonly Guid _DatasetFormatId;

		/// <summary>
		/// Initializes a new instance of the <see cref="DatasetFormatId"/> class.
		/// </summary>
		/// <param name="datasetFormatId">The string representation of dataset format identifier.</param>
		/// <exception cref="ArgumentException">Thrown when <paramref name="datasetFormatId"/> can not be converted to GUID.</exception>
		public DatasetFormatId(string datasetFormatId)
		{
			Guid guid;
			try
			{
				guid = new Guid(datasetFormatId);
			}
			catch (Exception e)
			{
				throw new ArgumentException("An invalid GUID value is specified, but an unique identifier is expected.", "datasetFormatId", e);
			}

			if (guid == Guid.Empty)
			{
				throw new ArgumentException(
					"An empty GUID value is specified, but an unique identifier is expected.", 
					"datasetFormatId");
			}

			this._DatasetFormatId = guid;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DatasetFormatId"/> class.
		/// </summary>
		/// <param name="datasetFormatId">The representation of dataset format identifier.</param>
		/// <exception cref="ArgumentException">Thrown when <paramref name="datasetFormatId"/> is empty.</exception>
		public DatasetFormatId(Guid datasetFormatId)
		{
			if (datasetFormatId == Guid.Empty)
			{
				throw new ArgumentException(
					"An empty GUID value is specified, but an unique identifier is expected.", 
					"datasetFormatId");
			}

			this._DatasetFormatId = datasetFormatId;
		}

		/// <summary>
		/// Gets a value of dataset format.
		/// </summary>
		public Guid Value
		{
			get
			{
				return this._DatasetFormatId;
			}
		}
	}
}
