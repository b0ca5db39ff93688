/*
 * Builds the communication DTM's parts in Initialize and gives them to the framework through its
 * properties. Properties for parts the DTM does not provide return null. Initialize creates a
 * closed ComPort and one TelralorParser bound to it. ChildCommunication reaches both through this
 * instance and locks PortSyncObject around every exchange, and BeginRelease takes the same lock to
 * close the port. Because the fields and _DtmComponent are set only in Initialize, the framework
 * must call it before any other member. BeginRelease before Initialize would fail on the null
 * component.
 */
using System;
using Fdt;
using Fdt.Dtm;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Contract.Configuration;
using Fdt.Dtm.CommonComponent.Contract.DtmOperations;
using Fdt.Dtm.CommonComponent.Contract.Topology;
using Fdt.Dtm.CommonComponent.Contract.UserInterface;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Dtm.Functions;
using Fdt.Telralor;

namespace Altatec.Comm.Dtm.Infrastructure
{
    /// <summary>
    /// The device model of the TELRALOR communication DTM: one COM port with its TelralorParser, offered to
    /// the device DTMs below it as one TELRALOR channel, and the COM-port settings screen (function 101).
    /// </summary>
    [DtmDeviceModel]
    public class DeviceModel : IDeviceModel
    {
        /// <summary>
        /// The id of the one communication channel.
        /// </summary>
        public const string ChannelId = "TELRALOR";

        /// <summary>
        /// The id of the COM-port settings screen (WpfSettingsFunction).
        /// </summary>
        public const int SettingsFunctionId = 101;

        /// <summary>
        /// Set in Initialize and used to start the release and role-access operations.
        /// </summary>
        private IDtmComponent _DtmComponent;
        /// <summary>
        /// Bundles the channel's communication and topology parts; created once in Initialize.
        /// </summary>
        private ChildCommunicationChannel _ChildCommunicationChannel;
        private IChildDtmEvents _ChildDtmEvents;
        private IUserInterfaceConnector _UserInterfaceConnector;
        private ICommunicationController _CommunicationController;
        private Fdt.Dtm.DataAccess.IInstanceData _InstanceData;
        private IReporting _Reporting;
        private Fdt.Dtm.Network.IPorts _Ports;
        private IHardwareInformation _HardwareInformation;

        /// <summary>
        /// The lock object is created here rather than in Initialize, so it exists and is never
        /// null for the whole life of the model.
        /// </summary>
        public DeviceModel()
        {
            PortSyncObject = new object();
        }

        /// <summary>
        /// Gets the COM port that the parser writes to.
        /// </summary>
        internal ComPort ComPort { get; private set; }

        /// <summary>
        /// Gets the parser of the one device on the port.
        /// </summary>
        internal TelralorParser Parser { get; private set; }

        /// <summary>
        /// Held while a request is on the port or the port is being moved, so one request is on the port at a
        /// time.
        /// </summary>
        internal object PortSyncObject { get; private set; }

        /// <summary>
        /// All parts are built before the channel and functions are announced, so none of the
        /// properties is still null once the framework learns of the channel.
        /// </summary>
        public void Initialize(IDtmComponent dtmComponent, DatasetState datasetState, FdtList<Fdt.Frame.ChangedTopologyNodes> newChildTopology, ProgressCallback progressCallback)
        {
            _DtmComponent = dtmComponent;

            // The port stays closed until the settings screen chooses one (SetComPortRequestMessage).
            ComPort = new ComPort();
            // The parser writes through this ComPort instance; ChildCommunication uses the same
            // parser through the Parser property.
            Parser = new TelralorParser(dtmComponent, ComPort);

            // ChildCommunication receives this model to reach Parser, ComPort and PortSyncObject;
            // both channel parts start their operations through the same dtmComponent.
            _ChildCommunicationChannel = new ChildCommunicationChannel(new ChildCommunication(dtmComponent, this), new ChildSubTopology(dtmComponent));
            _ChildDtmEvents = new ChildDtmEvents();
            // The connector also receives this model, which gives it the same access to the port
            // and parser that ChildCommunication has.
            _UserInterfaceConnector = new UserInterfaceConnector(dtmComponent, this);
            _CommunicationController = new CommunicationController(dtmComponent);
            _InstanceData = new InstanceData(dtmComponent);
            _Reporting = new Reporting(dtmComponent);
            _Ports = new Ports(dtmComponent);
            _HardwareInformation = new HardwareInformation(dtmComponent);

            // Announces exactly one channel, with id ChannelId. It supports the TELRALOR FSK bus
            // category, the same category the device type configuration lists.
            dtmComponent.Channels.SetCommunicationChannels(new[]
            {
                new CommunicationChannelConfiguration(ChannelId, "TELRALOR", new[] { TelralorFskInfo.CreateBusCategory(BusCategory.CategoryType.Supported) })
            });

            // The only function offered is the COM-port settings screen, with id 101.
            dtmComponent.Functions.SetFunctions(new FunctionInfo
            {
                FunctionItems = new FdtList<FunctionItem> { new UiFunction { FunctionId = SettingsFunctionId } }
            });
        }

        public IAsyncResult BeginRelease(bool deleteInstance, ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            // Closing inside PortSyncObject waits for any connect or transaction in progress. A
            // request after that finds no port, and ComPort.WriteData throws
            // InvalidOperationException. Closing an already closed port does nothing.
            // deleteInstance does not change what happens.
            DtmOperation dtmOperation = new DtmOperation("DeviceModel.Release", (context) =>
            {
                lock (PortSyncObject)
                {
                    ComPort.Close();
                }
            }, callback, asyncState);
            _DtmComponent.DtmOperation.Start(dtmOperation, DtmOperationExecutionType.Parallel);
            return dtmOperation;
        }

        public void EndRelease(IAsyncResult asyncResult)
        {
            DtmOperation.End(asyncResult);
        }

        /// <summary>
        /// Returns the connector built in Initialize, or null before Initialize.
        /// </summary>
        public IUserInterfaceConnector UserInterfaceConnector
        {
            get { return _UserInterfaceConnector; }
        }

        /// <summary>
        /// Returns null, like the other null-returning properties below: the model builds only the
        /// parts created in Initialize.
        /// </summary>
        public ICommandFunction CommandFunction
        {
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
        /// Exposes the one channel announced in Initialize, with its communication and topology
        /// parts.
        /// </summary>
        public ChildCommunicationChannel ChildCommunicationChannel
        {
            get { return _ChildCommunicationChannel; }
        }

        public IChildDtmEvents ChildDtmEvents
        {
            get { return _ChildDtmEvents; }
        }

        public ICommunicationController CommunicationController
        {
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
            // There is nothing to close, since CreateDeviceModelRoleAccess never creates a role
            // access; the operation completes with no result.
            DtmOperation dtmOperation = new DtmOperation("DeviceModel.CloseDeviceModelRoleAccess", (context) => { }, callback, asyncState);
            _DtmComponent.DtmOperation.Start(dtmOperation, DtmOperationExecutionType.Parallel);
            return dtmOperation;
        }

        public void EndCloseDeviceModelRoleAccess(IAsyncResult asyncResult)
        {
            DtmOperation.End(asyncResult);
        }

        /// <summary>
        /// No action is taken on the report; the model keeps no state that would need resetting.
        /// </summary>
        public void PossibleDeadlockDetected(DtmDiagnosticInformation diagnosticInformation)
        {
        }
    }
}
