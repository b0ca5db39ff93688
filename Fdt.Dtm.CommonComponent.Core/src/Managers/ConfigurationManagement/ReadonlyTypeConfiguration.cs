/*
 * Forms the common base of the read-only type configuration wrappers and picks the right wrapper
 * for a given configuration. Wrap tests the argument against the device, module and block
 * interfaces and builds the matching wrapper. Each wrapper validates and stores the object, then
 * exposes it to this base through the abstract TypeConfiguration property. Every shared member
 * here forwards its read to that property, so the base holds no state of its own.
 */
namespace Fdt.Dtm.CommonComponent.Core.Managers.ConfigurationManagement {
    using System;
    using System.Collections.Generic;

    using Fdt;
    using Fdt.Dtm.CommonComponent.Contract.Configuration;
    using Fdt.Dtm.Functions;

    internal abstract class ReadonlyTypeConfiguration : ITypeConfiguration {
        /// <summary>
        /// Implemented by each subclass to return its stored, non-null configuration; every getter
        /// below reads through it.
        /// </summary>
        protected abstract ITypeConfiguration TypeConfiguration { get; }

        public static ITypeConfiguration Wrap(ITypeConfiguration typeConfiguration) {
            if (typeConfiguration == null) {
                throw new ArgumentNullException("typeConfiguration");
            }

            // The checks run in this order and the first match wins. An object implementing both
            // IModuleTypeConfiguration and IBlockTypeConfiguration therefore becomes a
            // ReadonlyModuleTypeConfiguration, and its block category and profile are not exposed
            // by that wrapper's own type.
            if (typeConfiguration is IDeviceTypeConfiguration) {
                return new ReadonlyDeviceTypeConfiguration((IDeviceTypeConfiguration)typeConfiguration);
            }

            if (typeConfiguration is IModuleTypeConfiguration) {
                return new ReadonlyModuleTypeConfiguration((IModuleTypeConfiguration)typeConfiguration);
            }

            if (typeConfiguration is IBlockTypeConfiguration) {
                return new ReadonlyBlockTypeConfiguration((IBlockTypeConfiguration)typeConfiguration);
            }

            // Any other ITypeConfiguration implementation, including one with none of the three
            // interfaces, is rejected with the object attached as the actual value.
            throw new ArgumentOutOfRangeException("typeConfiguration", (object)typeConfiguration
                                                , "The argument value is expected to be one of IDeviceTypeConfiguration, IModuleTypeConfiguration or IBlockTypeConfiguration types.");
        }

        public IdentityInfo Identity {
            get {
                return this.TypeConfiguration.Identity;
            }
        }

        public DatasetFormatId DatasetFormatId {
            get {
                return this.TypeConfiguration.DatasetFormatId;
            }
        }

        public IEnumerable<DatasetFormatId> SupportedDatasetFormats {
            get {
                return this.TypeConfiguration.SupportedDatasetFormats;
            }
        }

        public IEnumerable<BusCategory> BusCategories {
            get {
                return this.TypeConfiguration.BusCategories;
            }
        }

        public IEnumerable<Document> Documents {
            get {
                return this.TypeConfiguration.Documents;
            }
        }

        public IEnumerable<Role> DeviceRoles {
            get {
                return this.TypeConfiguration.DeviceRoles;
            }
        }

        public CommunicationCapability CommunicationSupport {
            get {
                return this.TypeConfiguration.CommunicationSupport;
            }
        }

        public string Date {
            get {
                return this.TypeConfiguration.Date;
            }
        }

        public string Descriptor {
            get {
                return this.TypeConfiguration.Descriptor;
            }
        }

        public IEnumerable<DeviceIdentInfo> GetDeviceIdentInfos(BusCategory busCategory) {
            return this.TypeConfiguration.GetDeviceIdentInfos(busCategory);
        }

        public IEnumerable<StaticFunctionDescription> StaticFunctions {
            get {
                return TypeConfiguration.StaticFunctions;
            }
        }
    }
}
