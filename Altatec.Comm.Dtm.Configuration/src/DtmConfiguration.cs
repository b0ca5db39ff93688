/*
 * Describes a DTM to the host framework: a fixed identity, one compatible dataset format, and a
 * list of device types that is built on first request and cached in a field. GetDeviceType and
 * GetDeviceTypes each build the list if it is missing, so either may be called first. Initialize
 * does nothing, so no setup call is needed before them. The list holds a single communication
 * device type for the TELRALOR FSK bus.
 */
using System;
using System.Collections.Generic;
using Fdt;
using Fdt.Dtm;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Contract.Configuration;

using Bus = Fdt.Telralor;

using System.Linq;

namespace Altatec.Comm.Dtm.Configuration
{
    [DtmConfigurationAttribute("Altatec", "CommDtm")]
    public class DtmConfiguration : IDtmConfiguration
    {

        #region Constants

        private const string DtmId = "{72B83E2D-01FD-4699-9451-B2A535A499F1}";
        private const string DtmName = "Communication Dtm";
        private const string DtmVendor = "Altatec";

        private const string DatasetId = "{E02E4090-6726-4DE1-8EFD-22DA143F0496}";

        private const string DeviceTypeId = "{7B7087B6-387D-4E77-9600-5D2D5D38C5C3}";
        private const string DeviceTypeName = "TELRALOR Communication";
        private const string DeviceTypeVendor = "Altatec";

        #endregion

        #region Private Variables

        /// <summary>
        /// Null until the first device type request; after that it holds the cached list that both
        /// lookups share.
        /// </summary>
        private List<TypeConfiguration> _TypeConfigurations;

        #endregion

        #region IDtmConfiguration Members

        public IdentityInfo DtmIdentity
        {
            // A new IdentityInfo is created from the constants on every read.
            get { return new IdentityInfo(DtmId, DtmName, DtmVendor); }
        }
        public IEnumerable<CompatibleDatasetFormat> CompatibleDatasetFormats
        {
            get
            {
                return new List<CompatibleDatasetFormat>
                    {
                        new CompatibleDatasetFormat("FormatXY")
                    };
            }
        }
        public TypeConfiguration GetDeviceType(Guid identifier)
        {
            if (_TypeConfigurations == null) _TypeConfigurations = CreateDeviceTypeList();

            // First throws InvalidOperationException when no entry matches, so an unknown
            // identifier fails rather than returning null.
            return _TypeConfigurations.First(tc => tc.Identity.Id == identifier);
        }
        public IEnumerable<TypeConfiguration> GetDeviceTypes(ProgressCallback progressCallback)
        {
            // progressCallback is not used. The ?? assignment fills the cache on the first call,
            // and later calls return that same list instance.
            return _TypeConfigurations ?? (_TypeConfigurations = CreateDeviceTypeList());
        }

        public void Initialize(string dtmRootPath, IDtmCustomSettings customSettings, IDtmLogger dtmLogger)
        {

        }


        #endregion


        private static List<TypeConfiguration> CreateDeviceTypeList()
        {
            var identity = new IdentityInfo(
                DeviceTypeId,
                DeviceTypeName,
                DeviceTypeVendor);
            // The TELRALOR FSK bus is offered as a supported category; together with the
            // classification below it defines the one communication device type.
            var bc = Bus.TelralorFskInfo.CreateBusCategory(BusCategory.CategoryType.Supported);
            // The device type is classified as a PLC and marked below as an active communication
            // device.
            var dc = new DeviceClassification(DeviceClassification.ClassificationId.PLC);
            var tc = new DeviceTypeConfiguration(
                DeviceTypeCategory.Communication, identity, new DatasetFormatId(DatasetId),
                bc, CommunicationCapability.ActiveDevice, dc);

            var typeConfigurations = new List<TypeConfiguration> { tc };
            return typeConfigurations;
        }
    }
}
