/*
 * Wraps a module type configuration so its module classifications and the shared members from
 * ReadonlyTypeConfiguration are read through forwarding getters rather than from the object
 * directly.
 */
namespace Fdt.Dtm.CommonComponent.Core.Managers.ConfigurationManagement {
    using System;
    using System.Collections.Generic;

    using Fdt.Dtm.CommonComponent.Contract.Configuration;

    internal sealed class ReadonlyModuleTypeConfiguration : ReadonlyTypeConfiguration, IModuleTypeConfiguration {
        private readonly IModuleTypeConfiguration _TypeConfiguration;

        /// <summary>
        /// A null argument is refused so the field read by both this class and the base getters is
        /// always set.
        /// </summary>
        public ReadonlyModuleTypeConfiguration(IModuleTypeConfiguration typeConfiguration)
        {
            if (typeConfiguration == null) {
                throw new ArgumentNullException("typeConfiguration");
            }

            this._TypeConfiguration = typeConfiguration;
        }

        protected override ITypeConfiguration TypeConfiguration {
            get {
                return this._TypeConfiguration;
            }
        }

        public IEnumerable<DeviceClassification> ModuleClassifications {
            get {
                return this._TypeConfiguration.ModuleClassifications;
            }
        }
    }
}
