/*
 * Extends the shared device type description with a block category, a profile number and that
 * profile's revision.
 */
using Fdt.Dtm.CommonComponent.Contract.Configuration;

namespace Fdt.Dtm.CommonComponent.Contract.Configuration
{
      public interface IBlockTypeConfiguration : ITypeConfiguration
      {
            BlockTypeCategory Category { get; }

            int Profile { get; }

            int ProfileRevision { get; }
      }
}
