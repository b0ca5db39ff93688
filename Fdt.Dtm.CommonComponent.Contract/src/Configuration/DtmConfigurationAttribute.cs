using System;
using System.IO;

namespace Fdt.Dtm.CommonComponent.Contract.Configuration
{
	/// <summary>
	/// Marks a DTM device type type as a DTM with the common component runtime.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited=false)]
	public sealed class DtmConfigurationAttribute : Attribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DtmConfigurationAttribute"/> class.
		/// </summary>
		/// <param name="dtmRootPath">The DTM root directory.</param>
		/// <remarks>This attribute is specifies that this DTM is an remote DTM. The run-time system will use the run-time configuration file (LRC) in the root directory.</remarks>
		[Obsolete("The constructor with 'DtmRootPath' argument is obsolete. Please use constructor wint 'VendorName' and 'DtmName' arguments instead.", true)]
		public DtmConfigurationAttribute(string dtmRootPath)
		{
			this.DtmRootPath = dtmRootPath;
		}

		public DtmConfigurationAttribute(string vendorName, string dtmName) {
			this.VendorName = vendorName;
			this.DtmName = dtmName;
			this.DtmRootPath = Path.Combine(vendorName, dtmName);
		}

		/// <summary>
		/// Gets the DTM root directory which is in a DTM software package.
		/// Returned value is in the specified format: &lt;vendor-name&gt;\&lt;dtm-name&gt;
		/// </summary>
		public string DtmRootPath { get; private set; }

		/// <summary>
		/// Gets the vendor name of the DTM.
		/// </summary>
		public string VendorName { get; private set; }

		/// <summary>
		/// Gets the name of the DTM.
		/// </summary>
		public string DtmName { get; private set; }

		/// <summary>
		/// Gets and sets the init data of the DTM.
		/// </summary>
		public string DtmInitData { get; set; }
	}

}
