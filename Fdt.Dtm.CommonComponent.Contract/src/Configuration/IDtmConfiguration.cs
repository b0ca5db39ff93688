using System.Collections.Generic;

namespace Fdt.Dtm.CommonComponent.Contract.Configuration
{
      /// <summary>
      /// The interface represents a description of the device type encapsulated by the DTM.
      /// </summary>
      /// <remarks>The implementation of this interface will be private for the DTM. Nobody else
      /// can exchange this information, because the protocol specific layer will access this information.
      /// This interface shall be seperatly exchangeable to support different protocol implementations easily.</remarks>
      public interface IDtmConfiguration
      {
            /// <summary>
            /// Gets the identity information of the DTM.
            /// </summary>
            IdentityInfo DtmIdentity { get; }

            /// <summary>
            /// Initalizes the DtmConfiguration.
            /// </summary>
            /// <remarks>The dtmRootPath argument is needed to access the embedded resource files.
            /// Use the customSettings to restore the device type state. e.g. the DtmConfiguration object can
            /// create an handshake token if needed to access additional data that has been transmitted with the current dataset.</remarks>
            void Initialize(string dtmRootPath, IDtmCustomSettings customSettings, IDtmLogger dtmLogger);

            /// <summary>
            /// Gets the device types.
            /// </summary>
            IEnumerable<TypeConfiguration> GetDeviceTypes(ProgressCallback progressCallback);

            TypeConfiguration GetDeviceType(global::System.Guid identifier);

            /// <summary>
            /// List of <see cref="CompatibleDatasetFormat" /> of the DTM. Only non-existing compatible formats shall be listed here.
            /// If a compatible dataset format is not listed here, cloning to it might not work as expected. 
            /// </summary>
            IEnumerable<CompatibleDatasetFormat> CompatibleDatasetFormats { get; }
      }
}
