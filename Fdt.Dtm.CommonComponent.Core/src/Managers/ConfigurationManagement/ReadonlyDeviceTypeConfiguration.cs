/*
 * Wraps a device type configuration so callers read its values through getters that forward to the
 * wrapped object. The device category and classifications are read here, while the shared members
 * come from ReadonlyTypeConfiguration.
 */
namespace Fdt.Dtm.CommonComponent.Core.Managers.ConfigurationManagement {
    using System;
    using System.Collections.Generic;

    using Fdt.Dtm.CommonComponent.Contract.Configuration;

    internal sealed class ReadonlyDeviceTypeConfiguration : ReadonlyTypeConfiguration, IDeviceTypeConfiguration {
        private readonly IDeviceTypeConfiguration _TypeConfiguration;

        public ReadonlyDeviceTypeConfiguration(IDeviceTypeConfiguration typeConfiguration)
        {
            if (typeConfiguration == null) {
                throw new ArgumentNullException("typeConfiguration");
            }

            this._TypeConfiguration = typeConfiguration;
        }

        /// <summary>
        /// Supplies the typed field to the base class, which forwards every common member through
        /// it.
        /// </summary>
        protected override ITypeConfiguration TypeConfiguration {
            get {
                return this._TypeConfiguration;
            }
        }

        public DeviceTypeCategory Category {
            get {
                return this._TypeConfiguration.Category;
            }
        }

        /// <summary>
        /// Returns the wrapped object's sequence itself, so the caller sees whatever that object
        /// yields.
        /// </summary>
        public IEnumerable<DeviceClassification> DeviceClassifications {
            get {
                return this._TypeConfiguration.DeviceClassifications;
            }
        }
    }
}
