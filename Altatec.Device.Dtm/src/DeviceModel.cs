/*
 * Builds the EV-200 device model's parts once in Initialize and exposes them to the framework
 * through the IDeviceModel properties. The communication controller and the UI connector both
 * receive this model rather than each other, so each reaches the other through its properties.
 * Initialize must run first: the fields stay null until then, and the Begin methods dereference
 * _DtmComponent. Release and role-access closing run as parallel DTM operations that callers
 * finish with the matching End method.
 */
using System;
using System.Linq;
using Altatec.Comm.Dtm.Infrastructure;
using Altatec.Device.Dtm.UserInterface;
using Fdt;
using Fdt.Dtm;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Contract.Configuration;
using Fdt.Dtm.CommonComponent.Contract.DtmOperations;
using Fdt.Dtm.CommonComponent.Contract.Topology;
using Fdt.Dtm.CommonComponent.Contract.UserInterface;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Dtm.Functions;

namespace Altatec.Device.Dtm
{
    /// <summary>
    /// The device model of the EV-200 device DTM: the CommunicationController that goes online through the parent
    /// TELRALOR channel and polls the observer screens, the UserInterfaceConnector that turns the screens' requests
    /// into device commands, and the UI functions (Functions) declared to the framework.
    /// </summary>
    [DtmDeviceModel]
    public class DeviceModel : IDeviceModel
    {
        /// <summary>
        /// Assigned only in Initialize, so BeginRelease or BeginCloseDeviceModelRoleAccess called
        /// earlier throws a NullReferenceException.
        /// </summary>
        private IDtmComponent _DtmComponent;
        private CommunicationController _CommunicationController;
        private IUserInterfaceConnector _UserInterfaceConnector;
        private Fdt.Dtm.DataAccess.IInstanceData _InstanceData;
        private IReporting _Reporting;
        private Fdt.Dtm.Network.IPorts _Ports;
        private IHardwareInformation _HardwareInformation;

        public void Initialize(IDtmComponent dtmComponent, DatasetState datasetState, FdtList<Fdt.Frame.ChangedTopologyNodes> newChildTopology, ProgressCallback progressCallback)
        {
            _DtmComponent = dtmComponent;

            // Passing this lets UserInterfaceConnector find the controller later through the
            // CommunicationController property, which returns this field.
            _CommunicationController = new CommunicationController(dtmComponent, this);
            _UserInterfaceConnector = new UserInterfaceConnector(dtmComponent, this);
            _InstanceData = new InstanceData(dtmComponent);
            _Reporting = new Reporting(dtmComponent);
            _Ports = new Ports(dtmComponent);
            _HardwareInformation = new HardwareInformation(dtmComponent);

            // One UI function per function id (the ids the manifest names for the function classes).
            var functionItems = new FdtList<FunctionItem>();
            // Each value of the Functions enum becomes one UiFunction with that value as its id.
            // Cast<int> unboxes each value directly, which works only while the enum's underlying
            // type is int.
            functionItems.AddRange(Enum.GetValues(typeof(Functions)).Cast<int>().Select(functionId => new UiFunction { FunctionId = functionId }));
            // The list is built from every enum value, so a value added to Functions is declared
            // here with no further change.
            dtmComponent.Functions.SetFunctions(new FunctionInfo { FunctionItems = functionItems });
        }

        /// <summary>
        /// Stops the observation, waiting for its loop to return, before the DTM is released.
        /// </summary>
        public IAsyncResult BeginRelease(bool deleteInstance, ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            DtmOperation dtmOperation = new DtmOperation("DeviceModel.Release", (context) =>
            {
                // Passing true makes this call return only after the polling loop has stopped.
                _CommunicationController.StopObservation(true);
            }, callback, asyncState);
            // Parallel execution keeps release from queuing behind operations running sequentially
            // on the Messaging queue.
            _DtmComponent.DtmOperation.Start(dtmOperation, DtmOperationExecutionType.Parallel);
            // EndRelease must receive this same object, because DtmOperation.End finishes the
            // operation it is given.
            return dtmOperation;
        }

        public void EndRelease(IAsyncResult asyncResult)
        {
            DtmOperation.End(asyncResult);
        }

        public IUserInterfaceConnector UserInterfaceConnector
        {
            get { return _UserInterfaceConnector; }
        }

        public ICommandFunction CommandFunction
        {
            // Like the other null-returning members here, the model supplies no implementation for
            // this part of the interface.
            get { return null; }
        }

        public IOnlineOperation OnlineOperations
        {
            get { return null; }
        }

        public IDtmMessageConnector DtmMessageConnector
        {
            get { return null; }
        }

        public Fdt.Dtm.Network.INetworkData NetworkData
        {
            get { return null; }
        }

        public Fdt.Dtm.DataAccess.IInstanceData InstanceData
        {
            get { return _InstanceData; }
        }

        public Fdt.Dtm.IO.IProcessData ProcessData
        {
            get { return null; }
        }

        public Fdt.Dtm.ProcessImage.IProcessImage ProcessImage
        {
            get { return null; }
        }

        public INetworkInfoValidation NetworkInfoValidation
        {
            get { return null; }
        }

        public Fdt.Dtm.AccessControl.IDeviceCustomConfiguration DeviceCustomConfiguration
        {
            get { return null; }
        }

        public Fdt.Dtm.AccessControl.IInstanceCustomConfiguration InstanceCustomConfiguration
        {
            get { return null; }
        }

        public IReporting Reporting
        {
            get { return _Reporting; }
        }

        public IHardwareInformation HardwareInformation
        {
            get { return _HardwareInformation; }
        }

        public Fdt.Dtm.DataAccess.IDeviceData DeviceData
        {
            get { return null; }
        }

        public IComparison Comparison
        {
            get { return null; }
        }

        public Fdt.Dtm.Network.IPorts Ports
        {
            get { return _Ports; }
        }

        /// <summary>
        /// The EV-200 has no devices below it.
        /// </summary>
        public ChildCommunicationChannel ChildCommunicationChannel
        {
            get { return null; }
        }

        public IChildDtmEvents ChildDtmEvents
        {
            get { return null; }
        }

        public ICommunicationController CommunicationController
        {
            // UserInterfaceConnector casts this value back to CommunicationController, so
            // returning any other ICommunicationController implementation would make those casts
            // throw.
            get { return _CommunicationController; }
        }

        /// <summary>
        /// The DTM has no roles of its own.
        /// </summary>
        public IDeviceModelRoleAccess CreateDeviceModelRoleAccess(Guid roleId)
        {
            return null;
        }

        public IAsyncResult BeginCloseDeviceModelRoleAccess(Guid roleId, AsyncCallback callback, object asyncState)
        {
            // The empty action still runs as an operation, so EndCloseDeviceModelRoleAccess has a
            // real IAsyncResult to pass to DtmOperation.End.
            DtmOperation dtmOperation = new DtmOperation("DeviceModel.CloseDeviceModelRoleAccess", (context) => { }, callback, asyncState);
            _DtmComponent.DtmOperation.Start(dtmOperation, DtmOperationExecutionType.Parallel);
            return dtmOperation;
        }

        public void EndCloseDeviceModelRoleAccess(IAsyncResult asyncResult)
        {
            DtmOperation.End(asyncResult);
        }

        /// <summary>
        /// Deadlock reports are accepted and ignored.
        /// </summary>
        public void PossibleDeadlockDetected(DtmDiagnosticInformation diagnosticInformation)
        {
        }
    }
}
