using Fdt.Dtm.CommonComponent.Contract.Configuration;
using Fdt.UserManagement;
using System;
using System.Collections.Generic;

namespace Fdt.Dtm.CommonComponent.Contract
{
      /// <summary>
      /// This interface provides access to DTM and device information.
      /// </summary>
      public interface IDtmRuntimeInformation
      {
            /// <summary>
            /// Get the identity information of the dtm.
            /// </summary>
            IdentityInfo DtmIdentity { get; }

            /// <summary>
            /// Gets currently used device type instantiated during the DTM initialization phase.
            /// </summary>
            Guid ActiveDeviceType { get; }

            /// <summary>
            /// Sets the currently used device type instantiated during the DTM Initialization phase.
            /// </summary>
            void SetActiveDeviceType(Guid deviceTypeId);

            /// <summary>
            /// Gets all device types provided by the DTM.
            /// </summary>
            /// <remarks>In case of a gateway or a composite device more than one device type 
            /// can be returned.
            /// </remarks>
            IEnumerable<ITypeConfiguration> GetDeviceTypes();

            /// <summary>
            /// Gets a device type for the specified type identifier.
            /// </summary>
            ITypeConfiguration GetDeviceType(Guid identifier);

            /// <summary>
            /// Gets a list of Dataset Formats that can be cloned
            /// into the dataset format which is used in this version.
            /// In addition, the current version can be appended.
            /// </summary>
            IEnumerable<CompatibleDatasetFormat> CompatibleDatasetFormats { get; }

            /// <summary>
            /// Gets the root path of the DTM.
            /// </summary>
            string DtmRootPath { get; }

            /// <summary>
            /// Gets the unique tagname of the DTM component instance defining a DTM system.
            /// </summary>
            Guid DtmSystemTag { get; }

            /// <summary>
            /// Gets the information provider to access custom settings data .
            /// </summary>
            IDtmCustomSettings CustomSettings { get; }

            /// <summary>
            /// Gets the information of the DTM user (optional).
            /// </summary>
            /// <remarks>If this information is not provided by the Frame, Null is returned.</remarks>
            UserInfo UserInfo { get; }

            /// <summary>
            /// Gets the user visible label of the associated device instance.
            /// </summary>
            string DtmSystemGuiLabel { get; }

            /// <summary>
            /// Event that is raised when the DtmSystemGuiLabel is changed.
            /// </summary>
            event DtmSystemGuiLabelChangedEventHandler DtmSystemGuiLabelChanged;

            /// <summary>
            /// Checks if the DTM is online.
            /// </summary>
            /// <remarks>
            /// If the DTM is not even running, a value of DtmState.Created is returned
            /// and a value of OnlineState.Offline is returned for DtmOnlineState
            /// </remarks>
            DtmState DtmState { get; }

            /// <summary>
            /// Returns the DTM online state.
            /// </summary>
            OnlineState DtmOnlineState { get; }
      }
}
