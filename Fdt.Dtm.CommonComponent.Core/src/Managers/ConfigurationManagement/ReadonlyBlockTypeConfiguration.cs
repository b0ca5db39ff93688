/*
 * Presents a block type configuration through a wrapper that forwards each read to the wrapped
 * object. It adds the block-specific category, profile and profile revision to the shared members
 * inherited from ReadonlyTypeConfiguration.
 */
namespace Fdt.Dtm.CommonComponent.Core.Managers.ConfigurationManagement {
    using System;

    using Fdt.Dtm.CommonComponent.Contract.Configuration;

    internal sealed class ReadonlyBlockTypeConfiguration : ReadonlyTypeConfiguration, IBlockTypeConfiguration {
        private readonly IBlockTypeConfiguration _TypeConfiguration;

        /// <summary>
        /// Rejecting null here keeps every forwarding getter, including those in the base class,
        /// from dereferencing a null field.
        /// </summary>
        public ReadonlyBlockTypeConfiguration(IBlockTypeConfiguration typeConfiguration)
        {
            if (typeConfiguration == null) {
                throw new ArgumentNullException("typeConfiguration");
            }

            this._TypeConfiguration = typeConfiguration;
        }

        /// <summary>
        /// Hands the same instance to the base class so its shared getters read from it.
        /// </summary>
        protected override ITypeConfiguration TypeConfiguration {
            get {
                return this._TypeConfiguration;
            }
        }

        public BlockTypeCategory Category {
            get {
                return this._TypeConfiguration.Category;
            }
        }

        public int Profile {
            get {
                return this._TypeConfiguration.Profile;
            }
        }

        public int ProfileRevision {
            get {
                return this._TypeConfiguration.ProfileRevision;
            }
        }
    }
}
