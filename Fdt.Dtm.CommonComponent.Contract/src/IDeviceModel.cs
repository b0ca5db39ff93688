using Fdt.Dtm.ProcessImage;
using Fdt.Dtm.Topology;
using System;
using Fdt.Dtm.CommonComponent.Contract.Topology;
using Fdt.Dtm.Network;

namespace Fdt.Dtm.CommonComponent.Contract
{
      /// <summary>
      /// Interface of the device model
      /// </summary>
      public interface IDeviceModel
      {
            /// <summary>
            /// Initializes the fdtDTM device component during device component creation.
            /// </summary>
            /// <param name="dtmComponent">DTM System interface.</param>
            /// <param name="datasetState">The state of the dataset.</param>
            /// <param name="newChildTopology">New child topology</param>
            /// <param name="progressCallback">The callback for progress notifications.</param>
            /// <remarks>
            /// This interface is only available during the InitializeDeviceTypeManagerDelegate.
            /// When this callback function returns, the DTM is in state FDT_DTM_COMP_STATE_INITIALIZED.
            /// If this function fails, end of life cycle is reached and DTM component cannot be used any longer.
            /// The bus of the parent does not know yet, which children are attached.
            /// The parent bus may accept new children. In cooperation with the Frame application we want to allow,
            /// that the DTM detects a removed channel at this point already.
            /// Therefore we give the DTM the chance to add or remove children.
            /// The Frame application has also the chance to query the valid child devices and can add or
            /// remove children. But this happens asynchronously.
            /// This list parameter is owned by the calling Frame.
            /// DTM only returns one of the FDT_OPERATION_RESULT values, however Frames are advised to
            /// accept all other values as invalid. 
            /// </remarks>
            void Initialize(IDtmComponent dtmComponent, DatasetState datasetState, FdtList<Fdt.Frame.ChangedTopologyNodes> newChildTopology, ProgressCallback progressCallback);

            /// <summary>
            /// Releases the device model component.
            /// </summary>
            /// <param name="deleteInstance">Shall the instance with its depending data stored on the Frame be deleted.</param>
            /// <returns>The Result of the release request. Shall be E_OK after execution.</returns>
            IAsyncResult BeginRelease(bool deleteInstance, ProgressCallback progress, AsyncCallback callback, object asyncState);

            /// <summary>
            /// Releases the device model component.
            /// </summary>
            /// <param name="asyncResult">Result of the async operation.</param>
            void EndRelease(IAsyncResult asyncResult);

            /// <summary>
            /// Gets an information provider regarding user interface functions.
            /// </summary>
            Fdt.Dtm.CommonComponent.Contract.UserInterface.IUserInterfaceConnector UserInterfaceConnector { get; }

            /// <summary>
            /// Gets the command function controller.
            /// </summary>
            Fdt.Dtm.Functions.ICommandFunction CommandFunction { get; }

            /// <summary>
            /// Gets the controller for communication operations.
            /// </summary>
            IOnlineOperation OnlineOperations { get; }

            /// <summary>
            /// Connector for the Frame to request all messages which are addressed to the communication DTM of a 
            /// channel the device is connected to (addressed are defined using ChannelLevel). 
            /// The communications DTM will return a set of messages to be queued for transmission during the next Frame UpdateDeviceInformationData call.
            /// </summary>
            Fdt.Dtm.CommonComponent.Contract.Topology.IDtmMessageConnector DtmMessageConnector { get; }

            /// <summary>
            /// Gets the device network data.
            /// </summary>
            Fdt.Dtm.Network.INetworkData NetworkData { get; }

            /// <summary>
            /// Gets he device instance data.
            /// </summary>
            Fdt.Dtm.DataAccess.IInstanceData InstanceData { get; }

            /// <summary>
            /// Gets the device process data.
            /// </summary>
            Fdt.Dtm.IO.IProcessData ProcessData { get; }

            /// <summary>
            /// Get the device process image.
            /// </summary>
            Fdt.Dtm.ProcessImage.IProcessImage ProcessImage { get; }

            /// <summary>
            /// Gets the network information validation.
            /// </summary>
            Fdt.Dtm.INetworkInfoValidation NetworkInfoValidation { get; }

            /// <summary>
            /// Gets the device custom configuration.
            /// </summary>
            Fdt.Dtm.AccessControl.IDeviceCustomConfiguration DeviceCustomConfiguration { get; }

            /// <summary>
            /// Gets the instance custom configuration.
            /// </summary>
            Fdt.Dtm.AccessControl.IInstanceCustomConfiguration InstanceCustomConfiguration { get; }

            /// <summary>
            ///  Gets the reporting.
            /// </summary>
            Fdt.Dtm.IReporting Reporting { get; }

            /// <summary>
            /// Gets the hardware information
            /// </summary>
            Fdt.Dtm.IHardwareInformation HardwareInformation { get; }

            /// <summary>
            /// Gets the device data.
            /// </summary>
            Fdt.Dtm.DataAccess.IDeviceData DeviceData { get; }

            /// <summary>
            /// Gets the comparison.
            /// </summary>
            Fdt.Dtm.IComparison Comparison { get; }

            /// <summary>
            /// Gets the ports.
            /// </summary>
            Fdt.Dtm.Network.IPorts Ports { get; }

            /// <summary>
            /// Gets the child DTM Bus related operations.
            /// </summary>
            ChildCommunicationChannel ChildCommunicationChannel { get; }

            /// <summary>
            /// List of child Dtm events
            /// </summary>
            IChildDtmEvents ChildDtmEvents { get; }

            /// <summary>
            /// Gets the communication controller.
            /// </summary>
            ICommunicationController CommunicationController { get; }

            /// <summary>
            /// Creates a DeviceModel role access object for the specified role id.
            /// </summary>
            /// <param name="roleId">The role id.</param>
            IDeviceModelRoleAccess CreateDeviceModelRoleAccess(Guid roleId);

            /// <summary>
            /// Attemps to close the DeviceModelRoleAccess.
            /// </summary>
            IAsyncResult BeginCloseDeviceModelRoleAccess(Guid roleId, AsyncCallback callback, object asyncState);
            void EndCloseDeviceModelRoleAccess(IAsyncResult asyncResult);

            /// <summary>
            /// Method to receive possible deadlock events.
            /// </summary>
            /// <param name="diagnosticInformation">The diagnostic information.</param>
            /// <remarks>
            /// The members are executed in an arbitrary runtime call context. 
            /// The event is typically raised when the DTM invokes a nested Frame member. Frames can therefore require the DTM to commit all changes 
            /// and free all resources that could cause a deadlock.
            /// </remarks>
            void PossibleDeadlockDetected(DtmDiagnosticInformation diagnosticInformation);
      }
}
