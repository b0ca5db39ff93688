using System;

namespace Fdt.Dtm.CommonComponent.Contract.Configuration
{
	/// <summary>
	/// Exposes compatible dataset format.
	/// </summary>
	public sealed class CompatibleDatasetFormat
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="CompatibleDatasetFormat"/> class.
		/// </summary>
		/// <param name="progId">The dataset format programming ID.</param>
		/// <exception cref="ArgumentException">Thrown when <paramref name="progId"/> is invalid.</exception>
		public CompatibleDatasetFormat(string progId)
		{
			if (string.IsNullOrEmpty(progId))
			{
				throw new ArgumentException("Invalid ProgID for CompatibleDatasetFormat", "progId");
			}

			this.ProgId = progId;
		}
		/// <summary>
		/// Gets a value of ProgID of dataset format, compatible with device type.
		/// </summary>
		public string ProgId { get; private set; }
	}
}
