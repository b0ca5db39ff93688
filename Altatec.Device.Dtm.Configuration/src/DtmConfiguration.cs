using System;
using Fdt.Dtm;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Contract.Configuration;
using System.Collections.Generic;
using System.Linq;
using Fdt;
using Fdt.Telralor;

namespace Altatec.Device.Dtm.Configuration
{
	[DtmConfiguration("Altatec", "DeviceDtm")]
	public class DtmConfiguration : IDtmConfiguration
	{
		#region private Constants

		/// <summary>
		/// Fixed GUID strings identify the DTM and its device type; changing them makes the types
		/// look new to the framework.
		/// </summary>
		private const string DtmId = "{3CE8DCA2-1A36-43F5-8312-BE5ACC7D4442}";
		private const string DtmName = "Device Dtm";
		private const string DtmVendor = "ALTATEC";
		private const string DeviceTypeId = "{60029636-B293-4769-89F3-F8AE196BF3C0}";
		private const string DeviceTypeName = "EV-200 v10";
		private const string DeviceTypeVendor = "ALTATEC";
		private const string DeviceTypeDatasetFormatId = "{6B69D86A-CDFD-4887-876E-8AC5AEFB2566}";

		#endregion private Constants

		#region private variables

		private List<TypeConfiguration> _TypeConfigurations;

		#endregion private variables

		#region Implementation of IDtmConfiguration

		/// <summary>
		/// Provides Information about the identity of the DTM.
		/// </summary>
		public IdentityInfo DtmIdentity
		{
			get { return new IdentityInfo(DtmId, DtmName, DtmVendor); }
		}

		/// <summary>
		/// Provides the DatasetFormats which should be supported by the DTM.
		/// </summary>
		public IEnumerable<CompatibleDatasetFormat> CompatibleDatasetFormats
		{
			get
			{
				// A new list is returned on every read, so callers can change it without affecting
				// later reads.
				return new List<CompatibleDatasetFormat>
				{
					new CompatibleDatasetFormat("FormatXY")
				};
			}
		}

		/// <summary>
		/// Creates the correct DeviceType/DeviceModule depending on the given GUID.
		/// </summary>
		/// <param name="identifier"></param>
		/// <returns></returns>
		public TypeConfiguration GetDeviceType(Guid identifier)
		{
			// If there is no list of Configurations yet, create one
			if (_TypeConfigurations == null)
			{
				// The lazy check is not locked, so two concurrent first calls can each build a
				// list and the last assignment wins.
				_TypeConfigurations = CreateDeviceTypeList();
			}

			// First throws InvalidOperationException when no type matches the identifier,
			// including any Guid other than the single device type's id; it never returns null.
			return _TypeConfigurations.First(tc => tc.Identity.Id == identifier);
		}

		/// <summary>
		/// Creates a list of all available device types for the dtm
		/// </summary>
		/// <param name="progressCallback"></param>
		/// <returns></returns>
		public IEnumerable<TypeConfiguration> GetDeviceTypes(ProgressCallback progressCallback)
		{
			// Shares the same cached list with GetDeviceType, so the device type list is built
			// only once whichever method is called first; the progress callback is not used.
			return _TypeConfigurations ?? (_TypeConfigurations = CreateDeviceTypeList());
		}

		public void Initialize(string dtmRootPath, IDtmCustomSettings customSettings, IDtmLogger dtmLogger)
		{
		}

		private static List<TypeConfiguration> CreateDeviceTypeList()
		{
			var identity = new IdentityInfo(DeviceTypeId, DeviceTypeName, DeviceTypeVendor);
			// Required TELRALOR FSK bus category; together with CommunicationCapability.ActiveDevice below
			// it describes a sensor type that talks over the TELRALOR bus.
			BusCategory busCategory = TelralorFskInfo.CreateBusCategory(BusCategory.CategoryType.Required);
			DeviceClassification classification = new DeviceClassification(DeviceClassification.ClassificationId.Sensor);

			var deviceType = new DeviceTypeConfiguration(DeviceTypeCategory.Device,
				identity,
				new DatasetFormatId(DeviceTypeDatasetFormatId),
				busCategory,
				CommunicationCapability.ActiveDevice,
				classification);
			
			return new List<TypeConfiguration>() { deviceType };
		}
		#endregion Implementation of IDtmConfiguration
	}
}
