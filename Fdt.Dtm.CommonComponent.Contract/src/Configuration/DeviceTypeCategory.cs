namespace Fdt.Dtm.CommonComponent.Contract.Configuration
{
      /// <summary>
      /// Defines the allowed device type categories.
      /// </summary>
      public enum DeviceTypeCategory
      {
            /// <summary>
            /// The category is a device.
            /// </summary>
            Device,

            /// <summary>
            /// The category is a communication module.
            /// </summary>
            Communication,

            /// <summary>
            /// The category is a gateway module.
            /// </summary>
            Gateway,

            /// <summary>
            /// The category is a composite device.
            /// </summary>
            CompositeDevice
      }
}
