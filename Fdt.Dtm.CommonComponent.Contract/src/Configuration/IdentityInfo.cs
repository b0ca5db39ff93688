using System;

namespace Fdt.Dtm.CommonComponent.Contract.Configuration
{
      /// <summary>
      /// This type represents the identity information of a DTM or a device type.
      /// </summary>
      public sealed class IdentityInfo
      {
            /// <summary>
            /// Constructor of the identity information object.
            /// </summary>
            /// <param name="id">string representation of a valid guid.</param>
            /// <param name="name">The name of the device.</param>
            /// <param name="vendor">The vendor of the device.</param>
            public IdentityInfo(string id, string name, string vendor) : this(id, name, vendor, null)
            {
            }

            /// <summary>
            /// Constructor of the identity information object.
            /// </summary>
            /// <param name="id">string representation of a valid guid.</param>
            /// <param name="name">The name of the device.</param>
            /// <param name="vendor">The vendor of the device.</param>
            /// <param name="version">The version of the device.</param>
            public IdentityInfo(string id, string name, string vendor, string version)
            {
                  Guid guid;

                  try
                  {
                        guid = new Guid(id);
                  }
                  catch (Exception ex)
                  {
                        throw new ArgumentException("An invalid GUID value is specified, but an unique identifier is expected.", "id", ex);
                  }

                  if (guid == Guid.Empty)
                  {
                        throw new ArgumentException("An empty GUID value is specified, but an unique identifier is expected.", "id");
                  }

                  if (string.IsNullOrEmpty(name))
                  {
                        throw new ArgumentException("The empty or null string is not supported.", "name");
                  }

                  if (string.IsNullOrEmpty(vendor))
                  {
                        throw new ArgumentException("The empty or null string is not supported.", "vendor");
                  }

                  Id = guid;
                  Name = name;
                  Vendor = vendor;
                  Version = version;
            }

            /// <summary>
            /// Gets the identifier of this object.
            /// </summary>
            public Guid Id { get; private set; }

            /// <summary>
            /// Gets the Name of the DTM.
            /// </summary>
            public string Name { get; private set; }

            /// <summary>
            /// Gets the vendor of the DTM.
            /// </summary>
            public string Vendor { get; private set; }

            /// <summary>
            /// Gets the version of the DTM (optional).
            /// </summary>
            public string Version { get; private set; }

            /// <summary>
            /// Gets if the Version is empty.
            /// </summary>
            internal bool IsVersionEmpty
            {
                  get { return string.IsNullOrEmpty(Version); }
            }

            /// <summary>
            /// Updates the Version property.
            /// </summary>
            /// <param name="version">The new Version.</param>
            /// <remarks>This property can only be initialized once! If this method is called a second time, 
            /// an exception will be thrown.</remarks>
            internal void UpdateEmptyVersion(string version)
            {
                  if (string.IsNullOrEmpty(version))
                  {
                        throw new ArgumentNullException("version");
                  }

                  if (!IsVersionEmpty)
                  {
                        throw new global::Fdt.FdtOperationFailedException("The Version property is already initialized.");
                  }

                  Version = version;
            }
      }
}
