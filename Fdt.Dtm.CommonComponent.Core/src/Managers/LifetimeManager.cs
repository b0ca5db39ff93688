/*
 * Owns the DTM's lifecycle. The constructor builds the logger, the deadlock detector, three
 * interaction controllers with their state machines, the execution router and engine, and the
 * configuration, topology, parameter, function and communication managers, then wires them to each
 * other. Incoming signals reach Execute, which passes them to a SignalProcessor whose handlers are
 * registered per signal type. Init stores the frame and configures the managers, and LoadData or
 * BeginConfiguration then creates and initializes the custom device model; later calls hand out
 * role-access adapters and answer capability queries. Shutdown runs as BeginRelease, which
 * releases the device model asynchronously, followed by Release, which tears the components down
 * in a fixed order.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Contract.Configuration;
using Fdt.Dtm.CommonComponent.Core.Managers.LifetimeManagement;
using Fdt.Dtm.CommonComponent.Core.Signals;
using Fdt.Dtm.CommonComponent.Core.Signals.FdtSignalAdapters;
using Fdt.Dtm.CommonComponent.Core.SignalExecution;
using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;
using Fdt.Dtm.CommonComponent.Core.StateMachines;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Dtm.CommonComponent.Infrastructure.Runtime;
using Fdt.Exceptions;
using Fdt.Frame;
using Fdt.Frame.AuditTrail;
using Fdt.Frame.Ui;
using Role = Fdt.Role;

namespace Fdt.Dtm.CommonComponent.Core.Managers
{
    /// <summary>
    /// A class that provides lifetime management for the DTM and its communication with a Frame Application.
    /// </summary>
    internal sealed partial class LifetimeManager : ISignalConnector
    {
        #region constants
        /// <summary>
        /// Upper bound on _ExecutionHistory entries. UpdateExecutionHistory drops the oldest entry
        /// once the list holds this many, so at most 50 snapshots are ever kept.
        /// </summary>
        private const int MaxHistorySize = 50;
        #endregion

        #region fields
        /// <summary>
        /// Manifest name passed together with DtmRootPath to the CustomCodeLoader. It falls back to
        /// DtmConfiguration.manifest when the test constructor gets no name.
        /// </summary>
        private readonly string _ManifestFileName;
        /// <summary>
        /// True only when a test device model was passed in. LazyDeviceModelInitializer then
        /// returns that instance instead of loading custom code.
        /// </summary>
        private readonly bool _IsComponentTestActivated;
        private readonly DtmLogger _Logger;
        private readonly SignalProcessor _SignalProcessor;
        /// <summary>
        /// Each of these three state machines drives the interaction controller of the same name.
        /// Release moves all three to their released state before it releases the controllers.
        /// </summary>
        private readonly InteractionControllerStateMachine _LifetimeManagerInteractionControllerStateMachine;
        private readonly InteractionControllerStateMachine _FrameApplicationInteractionControllerStateMachine;
        private readonly InteractionControllerStateMachine _DefaultInteractionControllerStateMachine;
        /// <summary>
        /// Carries the outgoing calls into the device model (Initialize,
        /// CreateDeviceModelRoleAccess, close and release). It is also the controller for the
        /// nested asynchronous signals started in this class.
        /// </summary>
        private readonly InteractionController<InteractionControllerState> _LifetimeManagerInteractionController;
        /// <summary>
        /// Given to FrameApplicationSignalAdapter, so calls that custom code makes on the frame
        /// adapter are routed through this controller.
        /// </summary>
        private readonly InteractionController<InteractionControllerState> _FrameApplicationInteractionController;
        /// <summary>
        /// Shared by the configuration, topology, parameter and function managers and by the device
        /// model interface wrappers.
        /// </summary>
        private readonly InteractionController<InteractionControllerState> _DefaultInteractionController;
        /// <summary>
        /// Container for the internal default role. It is created in the constructor and receives
        /// the device model interfaces in InitializeDeviceModel.
        /// </summary>
        private readonly DeviceRoleContainer _DefaultDeviceRoleContainer;
        private readonly ConfigurationManager _ConfigurationManager;
        private readonly ParameterManager _ParameterManager;
        private readonly TopologyManager _TopologyManager;
        private readonly FunctionManager _FunctionManager;
        private readonly DtmOperationManager _DtmOperationManager;
        private readonly CommunicationManager _CommunicationManager;
        private readonly ExecutionRouter _ExecutionRouter;
        private readonly ExecutionEngine _ExecutionEngine;
        private readonly ConcurrentSignalController _ConcurrentSignalController;

        /// <summary>
        /// Set by the Init handler. The frame getters and the audit trail handler dereference it,
        /// so they depend on Init having run first.
        /// </summary>
        private IFrame _FrameInterface;
        private FrameApplicationSignalAdapter _FrameApplicationSignalAdapter;
        /// <summary>
        /// Built on the first read of the CustomCodeLoader property rather than in the constructor.
        /// </summary>
        private readonly LazyReference<CustomCodeLoader> _CustomCodeLoader;
        /// <summary>
        /// Resolves to a test instance or to a model created by the CustomCodeLoader. Release sets
        /// it to null.
        /// </summary>
        private LazyReference<IDeviceModel> _DeviceModel;
        /// <summary>
        /// DtmComponent that InitializeDeviceModel passes to IDeviceModel.Initialize. It is built
        /// on first access, and Release sets it to null.
        /// </summary>
        private LazyReference<IDtmComponent> _DtmComponent;
        private readonly DtmOperationThreadPoolScheduler _DtmOperationScheduler;
        /// <summary>
        /// Holds the DeviceModelInitialized and DeviceModelReleased bits. ProcessBeginReleaseCall
        /// reads them to decide whether the device model still has to be released.
        /// </summary>
        private BitVector32 _StateFlags;
        /// <summary>
        /// Null until InitializeDeviceModel runs. The capability handlers and
        /// CheckDeviceModelRoleAccessInterfaces read it, so they depend on LoadData or
        /// BeginConfiguration having completed.
        /// </summary>
        private DeviceModelInterfaces _DeviceModelInterfaces;
        /// <summary>
        /// Keyed by role id. Every method that touches it locks on the dictionary itself.
        /// </summary>
        private readonly Dictionary<Guid, DeviceRoleContainer> _DeviceRoleContainers;
        /// <summary>
        /// Device model callback bound in InitializeDeviceModel. DeadlockDetected invokes it only
        /// when it is set.
        /// </summary>
        private Action<DtmDiagnosticInformation> _DeadlockDetectedAction;
        /// <summary>
        /// Snapshots of component state, newest first. UpdateExecutionHistory writes them and
        /// GetDtmDiagnosticInformation copies them, both under a lock on this list.
        /// </summary>
        private readonly List<CommonComponentState> _ExecutionHistory;

        /// <summary>
        /// BitVector32.CreateMask() returns 1 and CreateMask(1) returns 2, so the two flags occupy
        /// separate bits of _StateFlags.
        /// </summary>
        private static readonly int DeviceModelInitialized = BitVector32.CreateMask();
        private static readonly int DeviceModelReleased = BitVector32.CreateMask(DeviceModelInitialized);
        #endregion

        #region constructor/destructor
        /// <summary>
        /// Initializes a new instance of the LifetimeManager class.
        /// </summary>
        public LifetimeManager()
            : this(null)
        {
        }
        #endregion

        #region internal and private constructor
        /// <summary>
        /// Initializes a new instance of the LifetimeManager class with test instances.
        /// </summary>
        internal LifetimeManager(string testManifestFileName, DtmConfigurationManifest testDtmConfigurationManifest = null,
            IDeviceModel testDeviceModel = null, IDtmConfiguration testDtmConfiguration = null, Version testConfigurationAssemblyVersion = null,
            InfoBuilder.ResourceLoader.IDtmResourceLoader testDtmResourceLoader = null, ILogMessageWriter testLogMessageWriter = null)
        {
            // Test values are stored first because later steps read them: the logger checks
            // TestLogMessageWriter, and the lazy initializers read the test manifest and the test
            // device model.
            TestDtmConfigurationManifest = testDtmConfigurationManifest;
            TestDeviceModel = testDeviceModel;
            TestLogMessageWriter = testLogMessageWriter;

            // Component-test mode depends only on whether a device model was supplied, not on the
            // other test arguments.
            _IsComponentTestActivated = testDeviceModel != null;
            _ManifestFileName = testManifestFileName;
            // A null or empty name falls back to the default manifest file name.
            if (string.IsNullOrEmpty(_ManifestFileName))
            {
                _ManifestFileName = "DtmConfiguration.manifest";
            }

            _DtmOperationScheduler = new DtmOperationThreadPoolScheduler();
            _ConcurrentSignalController = new ConcurrentSignalController();

            _StateFlags = new BitVector32();

            // With a test writer the logger writes to it; otherwise the parameterless logger is
            // used.
            _Logger = TestLogMessageWriter != null
                ? new DtmLogger(TestLogMessageWriter)
                : new DtmLogger();

            // The history must exist before the DeadlockDetector is built. The detector is handed
            // UpdateExecutionHistory, which locks and fills this list.
            _ExecutionHistory = new List<CommonComponentState>();
            // Created ahead of the interaction controllers and the engine because each of them
            // receives it. It calls back into DeadlockDetected and UpdateExecutionHistory.
            DeadlockDetector = new DeadlockDetector(_Logger, DeadlockDetected, UpdateExecutionHistory);

            // The router is created before the managers and gets its manager references only after
            // they exist, because CommunicationManager takes the router in its constructor.
            _ExecutionRouter = new ExecutionRouter(_Logger);
            _DefaultInteractionControllerStateMachine = new InteractionControllerStateMachine(_Logger);
            // All three interaction controllers share the concurrent signal controller, the
            // deadlock detector and the router. Each gets its own state machine and two new
            // schedulers.
            _DefaultInteractionController = new InteractionController<InteractionControllerState>(
                _Logger,
                "DefaultInteractionController",
                _ConcurrentSignalController,
                DeadlockDetector,
                new DtmOperationThreadPoolScheduler(),
                new DtmOperationThreadPoolScheduler(),
                _ExecutionRouter,
                _DefaultInteractionControllerStateMachine);

            _LifetimeManagerInteractionControllerStateMachine = new InteractionControllerStateMachine(_Logger);
            _LifetimeManagerInteractionController = new InteractionController<InteractionControllerState>(
                _Logger,
                "LifetimeManagerInteractionController",
                _ConcurrentSignalController,
                DeadlockDetector,
                new DtmOperationThreadPoolScheduler(),
                new DtmOperationThreadPoolScheduler(),
                _ExecutionRouter,
                _LifetimeManagerInteractionControllerStateMachine);

            _FrameApplicationInteractionControllerStateMachine = new InteractionControllerStateMachine(_Logger);
            _FrameApplicationInteractionController = new InteractionController<InteractionControllerState>(
                _Logger,
                "FrameApplicationInteractionController",
                _ConcurrentSignalController,
                DeadlockDetector,
                new DtmOperationThreadPoolScheduler(),
                new DtmOperationThreadPoolScheduler(),
                _ExecutionRouter,
                _FrameApplicationInteractionControllerStateMachine);

            // ConfigurationManager comes first because the topology, parameter, function and
            // communication managers are each constructed with it. The optional test
            // configuration, assembly version and resource loader are forwarded to it.
            _ConfigurationManager = new ConfigurationManager(_Logger, _DefaultInteractionController, this,
                testDtmConfiguration, testConfigurationAssemblyVersion, testDtmResourceLoader);
            _TopologyManager = new TopologyManager(_Logger, _DefaultInteractionController, this, _ConfigurationManager);
            _ParameterManager = new ParameterManager(_Logger, _DefaultInteractionController, this, _ConfigurationManager, _TopologyManager);
            _FunctionManager = new FunctionManager(_Logger, _DefaultInteractionController, this, _ConfigurationManager);
            _CommunicationManager = new CommunicationManager(_Logger, this, _ConfigurationManager, _TopologyManager, _ExecutionRouter);

            // These back-references give the router access to this instance and to every manager
            // built above.
            _ExecutionRouter.LifetimeManager = this;
            _ExecutionRouter.ConfigurationManager = _ConfigurationManager;
            _ExecutionRouter.ParameterManager = _ParameterManager;
            _ExecutionRouter.FunctionManager = _FunctionManager;
            _ExecutionRouter.TopologyManager = _TopologyManager;
            _ExecutionRouter.CommunicationManager = _CommunicationManager;

            // The engine uses the shared scheduler field and its own DtmStateMachine, whose
            // current state the DtmState property exposes.
            _ExecutionEngine = new ExecutionEngine(_Logger, _ConcurrentSignalController, DeadlockDetector,
                _DtmOperationScheduler, new DtmStateMachine(_Logger), _ExecutionRouter);
            _DtmOperationManager = new DtmOperationManager(_Logger, DeadlockDetector, false);

            //These managers need access to the execution engine to know if they can shutdown
            _ParameterManager.ExecutionEngine = _ExecutionEngine;
            _ConfigurationManager.ExecutionEngine = _ExecutionEngine;
            _FunctionManager.ExecutionEngine = _ExecutionEngine;
            _TopologyManager.ExecutionEngine = _ExecutionEngine;

            //This guy raise events to frame
            var outgoingEventInvoker = new OutgoingEventInvoker();
            // One invoker instance is shared by all five managers and exposed through the
            // OutgoingEventInvoker property.
            OutgoingEventInvoker = outgoingEventInvoker;

            _ParameterManager.OutgoingEventInvoker = outgoingEventInvoker;
            _ConfigurationManager.OutgoingEventInvoker = outgoingEventInvoker;
            _FunctionManager.OutgoingEventInvoker = outgoingEventInvoker;
            _TopologyManager.OutgoingEventInvoker = outgoingEventInvoker;
            _CommunicationManager.OutgoingEventInvoker = outgoingEventInvoker;

            // Handlers are registered right after the processor is created, so Execute can
            // dispatch the configured signal types as soon as construction finishes.
            _SignalProcessor = new SignalProcessor(_Logger, "LifetimeManager");
            ConfigureSignalProcessing();

            // The frame adapter sends its calls through the frame-application interaction
            // controller. It must exist before DtmComponent is built lazily, because DtmComponent
            // takes it as an argument.
            _FrameApplicationSignalAdapter = new FrameApplicationSignalAdapter(_Logger, _FrameApplicationInteractionController);
            // These lazy references defer loading custom code until first use. The loader reads
            // DtmRootPath from ConfigurationManager at that moment, and the Init handler passes
            // its parameters, which carry that path, to ConfigurationManager.
            _CustomCodeLoader = new LazyReference<CustomCodeLoader>(LazyCustomCodeLoaderInitializer);
            _DeviceModel = new LazyReference<IDeviceModel>(LazyDeviceModelInitializer);
            _DtmComponent = new LazyReference<IDtmComponent>(LazyDtmComponentInitializer);

            _DeviceRoleContainers = new Dictionary<Guid, DeviceRoleContainer>();
            // For the default role id, GetDeviceRoleContainer skips the device-type lookup, so
            // this container can be created before any configuration is loaded.
            _DefaultDeviceRoleContainer = GetDeviceRoleContainer(DeviceRoleContainer.DefaultRoleId, true); //Use the default container always!

            _Logger.LogVerbose(this, "LifetimeManager created.");
        }
        #endregion

        #region internal and public properties
        /// <summary>
        /// Set once in the constructor and shared with all managers.
        /// </summary>
        public OutgoingEventInvoker OutgoingEventInvoker
        {
            get;
            private set;
        }

        public DtmLogger DtmLogger
        {
            get { return _Logger; }
        }

        /// <summary>
        /// The first read creates the loader through LazyCustomCodeLoaderInitializer.
        /// </summary>
        public CustomCodeLoader CustomCodeLoader
        {
            get { return _CustomCodeLoader.Value; }
        }

        public DeviceRoleContainer DefaultDeviceRoleContainer
        {
            get { return _DefaultDeviceRoleContainer; }
        }

        /// <summary>
        /// Null until InitializeDeviceModel has run.
        /// </summary>
        public DeviceModelInterfaces DeviceModel
        {
            get { return _DeviceModelInterfaces; }
        }

        public ExecutionEngine ExecutionEngine
        {
            get { return _ExecutionEngine; }
        }

        public ConcurrentSignalController ConcurrentSignalController
        {
            get { return _ConcurrentSignalController; }
        }

        /// <summary>
        /// The first read triggers LazyDtmComponentInitializer.
        /// </summary>
        public DtmComponent DtmComponent
        {
            get { return (DtmComponent)_DtmComponent.Value; }
        }

        /// <summary>
        /// Assigned once in the constructor and disposed by Release.
        /// </summary>
        public DeadlockDetector DeadlockDetector
        {
            get;
            private set;
        }
        #endregion

        #region internal, private and public methods
        /// <summary>
        /// Releases the DTM.
        /// </summary>
        public void Release(Action swithExecutionEngineToReleasedState)
        {
            // Final teardown. A null callback is rejected before anything is torn down. The
            // callback runs after every controller and manager is released but before the engine
            // itself, so the caller can switch the engine to its released state at that exact
            // point.
            if (swithExecutionEngineToReleasedState == null)
            {
                throw new ArgumentNullException("swithExecutionEngineToReleasedState");
            }

            // The engine receives the message to report if operations are still running when
            // Release starts.
            _ExecutionEngine.CheckRunningOperations(this, "The IDtm.<Release> is executed, but some running operations are still available.");

            //Do not allow transitions for the frame application anymore, because shutdown was initiated
            _FrameApplicationInteractionControllerStateMachine.DoTransition(InternalSignal.Core.ReleaseInteractionController);
            _DefaultInteractionControllerStateMachine.DoTransition(InternalSignal.Core.ReleaseInteractionController);
            _LifetimeManagerInteractionControllerStateMachine.DoTransition(InternalSignal.Core.ReleaseInteractionController);

            // The operation manager and the interaction controllers are released before the
            // managers they dispatch into.
            _DtmOperationManager.Release();
            _FrameApplicationInteractionController.Release();
            _DefaultInteractionController.Release();
            _LifetimeManagerInteractionController.Release();

            // Managers go in reverse dependency order. CommunicationManager, built from the
            // topology and configuration managers, is released first; ConfigurationManager, which
            // all other managers were built from, is released last.
            _CommunicationManager.Release();
            _TopologyManager.Release();
            _FunctionManager.Release();
            _ParameterManager.Release();
            _ConfigurationManager.Release();

            // Runs between the manager release and the engine release, as the parameter's contract
            // requires.
            swithExecutionEngineToReleasedState();
            _ExecutionEngine.Release();

            // The detector is disposed after the engine and controllers it watches are released.
            // The logger is closed last because every step above may log.
            DeadlockDetector.Dispose();

            _Logger.Close();

            // After these references are dropped, members that read them, such as DtmComponent,
            // the frame getters and the role-access handlers, no longer work on this instance.
            _FrameApplicationSignalAdapter = null;
            _DeviceModel = null;
            _DtmComponent = null;
            _FrameInterface = null;
        }

        /// <summary>
        /// Gets the DeviceRoleContainer with the specified roleId.
        /// </summary>
        public DeviceRoleContainer GetDeviceRoleContainer(Guid roleId, bool createOnDemand = false)
        {
            // An empty Guid is never a valid role. Any other non-default id must be listed among
            // the roles of the active device type, while the default id skips this check.
            // Validation runs before the lock, so only the lookup and insertion are serialized.
            if (roleId == Guid.Empty)
            {
                throw ExceptionFactory.FdtInvalidValueException(this, _Logger, "The 'roleId' is an empty Guid.");
            }

            if (roleId != DeviceRoleContainer.DefaultRoleId)
            {
                if (!_ConfigurationManager.GetActiveDeviceType().DeviceRoles.Any(role => role.RoleId == roleId))
                {
                    throw ExceptionFactory.FdtInvalidValueException(this, _Logger, "The devide type has no role with RoleId={0}.", roleId);
                }
            }

            DeviceRoleContainer deviceRoleContainer;
            // Lookup and creation share one lock, so two callers asking for the same new role get
            // the same container. With createOnDemand false, an id not yet in the dictionary
            // throws instead.
            lock (_DeviceRoleContainers)
            {
                if (!_DeviceRoleContainers.TryGetValue(roleId, out deviceRoleContainer))
                {
                    if (!createOnDemand)
                    {
                        throw ExceptionFactory.FdtInvalidValueException(this, _Logger, "Unknown RoleId={0}.", roleId);
                    }

                    deviceRoleContainer = new DeviceRoleContainer(roleId);
                    _DeviceRoleContainers.Add(roleId, deviceRoleContainer);
                }
            }

            return deviceRoleContainer;
        }

        /// <summary>
        /// Releases all DeviceRoleContainer instances that were created by GetDeviceRoleContainer.
        /// </summary>
        public void ReleaseAllDeviceRoleContainers()
        {
            // The values are copied and the dictionary cleared under the lock. The containers are
            // released afterwards, outside it, so no container Release runs while the lock is
            // held.
            IEnumerable<DeviceRoleContainer> deviceRoleContainers;
            lock (_DeviceRoleContainers)
            {
                deviceRoleContainers = _DeviceRoleContainers.Values.ToList();
                _DeviceRoleContainers.Clear();
            }

            //Also release the container for the default role. Creation must still be possible after release to support BeginConfiguration!
            foreach (DeviceRoleContainer deviceRoleContainer in deviceRoleContainers.Where(container => container.RoleId != DeviceRoleContainer.DefaultRoleId))
            {
                // The filter skips the default-role container, so it is removed from the
                // dictionary but not released here. ProcessBeginReleaseCall releases it after the
                // device model's EndRelease.
                deviceRoleContainer.Release();
            }
        }

        /// <summary>
        /// Determines if at least one IDtmRoleAccess instance supports the UI functionality for the specified function id.
        /// </summary>
        public bool IsUiFunctionAvailableOnAnyDeviceRoleContainer(int functionId)
        {
            // Returns true as soon as one container reports the function. With no containers the
            // result is false.
            lock (_DeviceRoleContainers)
            {
                return _DeviceRoleContainers.Values.Any(container => container.IsUiFunctionAvailable(functionId));
            }
        }

        /// <summary>
        /// Determines if at least one IDtmRoleAccess instance is still running.
        /// </summary>
        public bool HasActiveDeviceRoleContainers()
        {
            // A container counts as active while it still holds signal adapters.
            // ProcessBeginReleaseCall refuses to shut down while any container does.
            lock (_DeviceRoleContainers)
            {
                return _DeviceRoleContainers.Values.Any(container => container.HasSignalAdapters());
            }
        }

        /// <summary>
        /// Entry point for signals routed to this class. Release.Begin and IDtmRoleAccess.Dispose
        /// start asynchronous processing because their handlers launch nested asynchronous
        /// device-model calls; every other signal is processed synchronously. Both paths key the
        /// processing by the signal identifier.
        /// </summary>
        public void Execute(SignalExecutionContainer signalExecutionContainer)
        {
            if (signalExecutionContainer == null)
            {
                throw new ArgumentNullException("signalExecutionContainer");
            }

            if (signalExecutionContainer.Signal.Type == FdtSignal.Dtm.IDtm.Release.Begin ||
                signalExecutionContainer.Signal.Type == FdtSignal.Dtm.IDtmRoleAccess.Dispose)
            {
                _SignalProcessor.StartAsynchronousSignalProcessing(signalExecutionContainer.Signal.Identifier, signalExecutionContainer, false);
            }
            else
            {
                _SignalProcessor.StartSynchronousSignalProcessing(signalExecutionContainer.Signal.Identifier, signalExecutionContainer);
            }
        }

        /// <summary>
        /// Maps each signal type to its handler, in three groups: IDtm and IDtmRoleAccess calls
        /// from the frame, IFrameApplication interface getters requested by custom code, and audit
        /// trail notifications.
        /// </summary>
        private void ConfigureSignalProcessing()
        {
            //Configure processing for IDtm
            _SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IDtm.Init, ProcessInitCall);
            _SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IDtm.InitData, ProcessInitDataCall);
            _SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IDtm.LoadData, ProcessLoadDataCall);
            _SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IDtm.BeginConfiguration, ProcessBeginConfigurationCall);
            _SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IDtm.Run, ProcessRunCall);
            _SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IDtm.Release.Begin, ProcessBeginReleaseCall);
            _SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IDtm.Release.End, ProcessEndReleaseCall);
            _SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IDtm.NetworkData.Get, ProcessGetNetworkDataCall);
            _SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IDtm.Channels.Get, ProcessGetChannelsCall);
            _SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IDtm.CommandFunction.Get, ProcessGetCommandFunctionCall);
            _SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IDtm.DtmUiMessaging.Get, ProcessGetDtmUiMessagingCall);
            _SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IDtm.Comparison.Get, ProcessGetComparisonCall);
            _SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IDtm.ProcessData.Get, ProcessGetProcessDataCall);
            _SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IDtm.DeviceData.Get, ProcessGetDeviceDataCall);
            _SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IDtm.InstanceData.Get, ProcessGetInstanceDataCall);
            _SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IDtm.NetworkInfoValidation.Get, ProcessGetNetworkInfoValidationCall);
            _SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IDtm.DeviceCustomConfiguration.Get, ProcessGetDeviceCustomConfigurationCall);
            _SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IDtm.InstanceCustomConfiguration.Get, ProcessGetInstanceCustomConfigurationCall);
            _SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IDtm.OnlineOperations.Get, ProcessGetOnlineOperationCall);
            _SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IDtm.ProcessImage.Get, ProcessGetProcessImageCall);
            _SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IDtm.ChildDtmEvents.Get, ProcessGetChildDtmEventsCall);
            _SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IDtm.DtmMessaging.Get, ProcessGetDtmMessagingCall);
            _SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IDtm.Ports.Get, ProcessGetPortsCall);
            _SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IDtm.HardwareInformation.Get, ProcessGetHardwareInformationCall);
            _SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IDtm.DtmInformation.Get, ProcessGetDtmInformationCall);
            _SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IDtm.Reporting.Get, ProcessGetReportingCall);
            _SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IDtm.Functions.Get, ProcessGetFunctionsCall);
            _SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IDtm.TraceLevel.Get, ProcessGetTraceLevelCall);
            _SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IDtm.TraceLevel.Set, ProcessSetTraceLevelCall);
            _SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IDtm.GetDtmRoleAccess, ProcessGetDtmRoleAccessCall);
            _SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IDtmRoleAccess.Dispose, ProcessDtmRoleAccessDisposeCall);

            //Configure processing for IFrameApplication
            _SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.Frame.IFrameApplication.FrameUi.Get, ProcessGetFrameUiCall);
            _SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.Frame.IFrameApplication.Topology.Get, ProcessGetTopologyCall);
            _SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.Frame.IFrameApplication.AuditTrail.Get, ProcessGetAuditTrailCall);
            _SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.Frame.IFrameApplication.ProcessImageValidation.Get, ProcessGetProcessImageValidationCall);
            _SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.Frame.IFrameApplication.PhysicalTopology.Get, ProcessGetPhysicalTopologyCall);

            //Configure processing for IAuditTrail
            _SignalProcessor.RegisterProcessingAction(CustomCodeSignal.CommonComponent.Frame.IAuditTrail.Notify, ProcessNotifyCall);
        }

        /// <summary>
        /// Runs on the first CustomCodeLoader access. It reads the DTM root path from
        /// ConfigurationManager at that moment and passes the test manifest along when one is set.
        /// </summary>
        private CustomCodeLoader LazyCustomCodeLoaderInitializer()
        {
            return new CustomCodeLoader(_Logger, _ConfigurationManager.DtmRootPath, _ManifestFileName, TestDtmConfigurationManifest);
        }

        /// <summary>
        /// In component-test mode the supplied test instance is returned without touching custom
        /// code. Otherwise the loader creates the model, and the deadlock detection interval for
        /// that model is taken from the manifest.
        /// </summary>
        private IDeviceModel LazyDeviceModelInitializer()
        {
            if (_IsComponentTestActivated)
            {
                _Logger.LogInfo(this, "DeviceModel initialized with a test instance.");
                return TestDeviceModel;
            }

            try
            {
                IDeviceModel deviceModel = CustomCodeLoader.CreateDeviceModel();
                _Logger.LogInfo(this, "DeviceModel loaded successfully.");

                DeadlockDetector.SetCustomCodeDeadlockDetectionInterval(deviceModel, CustomCodeLoader.Manifest.DeadlockDetectionTimeout);
                return deviceModel;
            }
            catch (Exception exception)
            {
                // Any failure while loading, including the interval setup, is wrapped in an
                // operation-failed exception that names the root path.
                throw ExceptionFactory.FdtOperationFailedException(this, _Logger, exception, "Failed to create instance of custom IDeviceModel implementation. DTM RootPath={0}",
                    _ConfigurationManager.DtmRootPath);
            }
        }

        /// <summary>
        /// Collects the signal adapters owned by the managers, plus the frame adapter and the
        /// operation manager, into the DtmComponent handed to the device model. It logs through the
        /// custom-code logger.
        /// </summary>
        private IDtmComponent LazyDtmComponentInitializer()
        {
            return new DtmComponent(_Logger.CustomCodeLogger, _ConcurrentSignalController, _ConfigurationManager.DtmRuntimeInformationSignalAdapter, _FrameApplicationSignalAdapter,
                _ParameterManager.DatasetSignalAdapter, _FunctionManager.FunctionControllerSignalAdapter, _DtmOperationManager, _TopologyManager.ChannelControllerSignalAdapter);
        }

        internal DtmState DtmState
        {
            // Read from the engine's DtmStateMachine on every access, so it always reflects the
            // current state.
            get { return _ExecutionEngine.DtmStateMachine.CurrentState; }
        }

        internal OnlineState DtmOnlineState
        {
            // Taken from CommunicationManager on each read.
            get { return _CommunicationManager.FdtOnlineState; }
        }

        internal DtmConfigurationManifest TestDtmConfigurationManifest
        {
            // The three test properties are set only by the test constructor and stay null when
            // the public constructor is used.
            get;
            private set;
        }

        internal IDeviceModel TestDeviceModel
        {
            get;
            private set;
        }

        internal ILogMessageWriter TestLogMessageWriter
        {
            get;
            private set;
        }

        /// <summary>
        /// Invoked when a deadlock was detected.
        /// </summary>
        public void DeadlockDetected()
        {
            // Called by the DeadlockDetector. A diagnostic snapshot is built and logged first,
            // then passed to the device model's handler if InitializeDeviceModel has bound one.
            // Anything that handler throws is swallowed here.
            DtmDiagnosticInformation dtmDiagnosticInformation = GetDtmDiagnosticInformation();

            _Logger.LogWarning(this, "Possible Deadlock detected!");
            _Logger.LogWarning(this, dtmDiagnosticInformation.ToString());

            try
            {
                if (_DeadlockDetectedAction != null)
                {
                    _DeadlockDetectedAction(dtmDiagnosticInformation);
                }
            }
            catch (Exception)
            {
                //Was caught by subscriber!
            }
        }

        public DtmDiagnosticInformation GetDtmDiagnosticInformation()
        {
            // Uses the same lock as UpdateExecutionHistory, so the current snapshot and the
            // history copy are consistent with each other. The history is copied into a new list,
            // so the returned object does not change with later updates.
            lock (_ExecutionHistory)
            {
                //Update with current state
                InteractionControllerInformation defaultState = _DefaultInteractionController.GetCurrentState();
                InteractionControllerInformation executionEngineState = _ExecutionEngine.GetCurrentState();
                InteractionControllerInformation communicationState = _CommunicationManager.InteractionController.GetCurrentState();
                LifetimeManagerInformation lifetimeManagerState = new LifetimeManagerInformation(_LifetimeManagerInteractionController.GetCurrentState(),
                    _FrameApplicationInteractionController.GetCurrentState());
                DtmOperationInformation dtmOperationManagerStatus = _DtmOperationManager.GetCurrentStatus();
                CommonComponentState currentState = new CommonComponentState(System.DateTime.Now, dtmOperationManagerStatus, executionEngineState,
                    lifetimeManagerState, communicationState, defaultState);

                // The device type is read through SafeGetActiveDeviceType, in contrast to the
                // GetActiveDeviceType call used elsewhere in this class.
                return new DtmDiagnosticInformation(_ConfigurationManager.DtmSystemTag, _ConfigurationManager.SafeGetActiveDeviceType(),
                    _ConfigurationManager.DtmSystemGuiLabel, currentState, new List<CommonComponentState>(_ExecutionHistory));
            }
        }

        /// <summary>
        /// Updates the execution history.
        /// </summary>
        private void UpdateExecutionHistory()
        {
            // DeadlockDetector callback. Each call records one snapshot of the three lifetime
            // controllers, the engine, the communication controller and the operation manager.
            // Example: with 50 entries, the entry at index 49 (the oldest) is removed and the new
            // one is inserted at index 0, which leaves 50 entries, newest first.
            lock (_ExecutionHistory)
            {
                //Update with current state
                System.DateTime now = DateTime.Now;
                InteractionControllerInformation state = _DefaultInteractionController.GetCurrentState();
                InteractionControllerInformation executionEngineState = _ExecutionEngine.GetCurrentState();
                LifetimeManagerInformation lifetimeManagerState = new LifetimeManagerInformation(_LifetimeManagerInteractionController.GetCurrentState(),
                    _FrameApplicationInteractionController.GetCurrentState());
                InteractionControllerInformation communicationStatus = _CommunicationManager.InteractionController.GetCurrentState();
                DtmOperationInformation dtmOperationInformation = _DtmOperationManager.GetCurrentStatus();
                CommonComponentState currentState = new CommonComponentState(now, dtmOperationInformation, executionEngineState,
                    lifetimeManagerState, communicationStatus, state);

                //Remove from history if too many entries
                if (_ExecutionHistory.Count == MaxHistorySize)
                {
                    // Only the oldest entry is removed. The list grows by exactly one per call and
                    // shrinks at 50, so its count never exceeds MaxHistorySize and the equality
                    // test is enough.
                    _ExecutionHistory.RemoveAt(_ExecutionHistory.Count - 1);
                }

                //Save to history
                _ExecutionHistory.Insert(0, currentState);
            }
        }

        /// <summary>
        /// Invoked when signal was received to notify audit trail.
        /// </summary>
        private void ProcessNotifyCall(ISignal processingSignal)
        {
            // Validates an audit trail request from custom code before it reaches the frame. The
            // frame must expose AuditTrail, and the list must be non-null, non-empty and free of
            // null items. Every item is verified, and a parameter change must name the same
            // parameter before and after it unless BeforeChange is null.
            Signal<CustomCodeSignal.CommonComponent.Frame.IAuditTrail.NotifyParameters, VoidSignalResult> signal
                = CustomCodeSignal.CommonComponent.Frame.IAuditTrail.Notify.Cast(processingSignal);

            FdtList<AuditTrailNotification> auditTrailNotifications = signal.Parameters.AuditTrailNotifications;
            string description = signal.Parameters.Description;
            bool isOnlineNotification = signal.Parameters.IsOnlineNotification;

            //Check arguments and throw exceptions if validation failed
            if (_FrameInterface.AuditTrail == null)
            {
                throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "IFrameApplication.AuditTrail property is null.");
            }

            if (auditTrailNotifications == null)
            {
                throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The collection with audit trail notification cannot be null.");
            }

            if (auditTrailNotifications.Count == 0)
            {
                throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The collection with audit trail notification cannot be empty.");
            }

            foreach (AuditTrailNotification notification in auditTrailNotifications)
            {
                if (notification == null)
                {
                    throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The collection with audit trail notification cannot contain be null.");
                }

                notification.Verify();

                ParameterChangeNotification parameterChangeNotification = notification as ParameterChangeNotification;
                if (parameterChangeNotification != null)
                {
                    // Example: BeforeChange named A with AfterChange named B fails. A null
                    // BeforeChange passes whatever AfterChange is called.
                    if (parameterChangeNotification.BeforeChange != null &&
                        parameterChangeNotification.AfterChange.Name != parameterChangeNotification.BeforeChange.Name)
                    {
                        throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "Invalid parameter names are specified for AfterChange and BeforeChange fields. It shall be same.");
                    }
                }
            }

            // The frame is called only after every item has passed validation, so a rejected list
            // never reaches it. The call goes out as a signal through the engine's outgoing
            // connector.
            FdtSignal.Frame.IAuditTrail.Notification.Execute(() => _FrameInterface.AuditTrail.Notify(auditTrailNotifications, description, isOnlineNotification),
                _Logger, _ExecutionEngine.OutgoingSignalConnector, null, true);
            signal.SetExecutionResult(VoidSignalResult.Value);
        }

        /// <summary>
        /// Invoked when Dtm.init(...) was called and configures all other managers.
        /// </summary>
        private void ProcessInitCall(ISignal processingSignal)
        {
            // Validates the Init parameters in order: the root path must be non-empty and exist,
            // the system tag must not be empty, and user info, the frame and the frame's Trace
            // must be non-null. It then initializes logging before handing the frame and
            // parameters on.
            Signal<FdtSignal.Dtm.IDtm.InitParameters, VoidSignalResult> signal = FdtSignal.Dtm.IDtm.Init.Cast(processingSignal);

            //Do additional checks here that cannot be done by ConfigurationManager because the class cannot make assumptions about
            //the naming of DtmLogger.Initialize(...) parameters.
            if (string.IsNullOrEmpty(signal.Parameters.DtmRootPath))
            {
                throw ExceptionFactory.FdtInvalidValueException(this, _Logger, "The DTM RootPath cannot be empty string.");
            }

            // The directory must exist when Init runs, because the custom code loader later
            // resolves the manifest relative to this path through ConfigurationManager.
            if (!Directory.Exists(signal.Parameters.DtmRootPath))
            {
                throw ExceptionFactory.FdtInvalidValueException(this, _Logger, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                    "The DTM RootPath doesn't exist: {0}.", signal.Parameters.DtmRootPath));
            }

            if (signal.Parameters.DtmSystemTag == Guid.Empty)
            {
                throw ExceptionFactory.FdtInvalidValueException(this, _Logger, "The DTM DtmSystemTag cannot be empty Guid.");
            }

            if (signal.Parameters.UserInfo == null)
            {
                throw ExceptionFactory.FdtInvalidValueException(this, _Logger, "The DTM UserInfo cannot be null.");
            }

            if (signal.Parameters.Frame == null)
            {
                throw ExceptionFactory.FdtInvalidValueException(this, _Logger, "The FrameApplication parameter cannot be null.");
            }

            if (signal.Parameters.Frame.Trace == null)
            {
                throw ExceptionFactory.FdtInvalidValueException(this, _Logger, "The FrameApplication.Trace member cannot be null.");
            }

            // Logging is initialized with the frame's Trace, which is why Trace is checked above.
            DtmLogger.Initialize(DtmLoggerInstanceType.DTM, signal.Parameters.DtmSystemTag, signal.Parameters.DtmRootPath, signal.Parameters.Frame.Trace);

            IFrame frame = signal.Parameters.Frame;
            // The frame is stored for the frame getters and the audit trail handler and passed to
            // the function, topology and parameter managers.
            _FrameInterface = frame;
            _FunctionManager.SetFrameInterface(frame);
            _TopologyManager.SetFrameInterface(frame);
            _ParameterManager.SetFrameInterface(frame);
            _ConfigurationManager.ProcessSignalParameters(signal.Parameters);
            // Custom configuration is allowed only at the EngineeringExpert user level; every
            // other level turns it off.
            _ExecutionEngine.DtmStateMachine.CustomConfigurationAllowed = signal.Parameters.UserInfo.Level == UserInfo.UserLevel.EngineeringExpert;

            signal.SetExecutionResult(VoidSignalResult.Value);
        }

        /// <summary>
        /// Invoked when Dtm.initData(...) was called and configures all other managers.
        /// </summary>
        private void ProcessInitDataCall(ISignal processingSignal)
        {
            // Initial dataset parameters go only to ParameterManager; this handler does not create
            // the device model.
            Signal<FdtSignal.Dtm.IDtm.InitDataParameters, VoidSignalResult> signal = FdtSignal.Dtm.IDtm.InitData.Cast(processingSignal);
            _ParameterManager.ProcessSignalParameters(signal.Parameters);
            signal.SetExecutionResult(VoidSignalResult.Value);
        }

        /// <summary>
        /// Invoked when Dtm.loadData(...) was called and configures all other managers.
        /// </summary>
        private void ProcessLoadDataCall(ISignal processingSignal)
        {
            // ParameterManager derives the dataset state and the changed child topology from the
            // loaded data. Both are then handed to the device model's Initialize.
            Signal<FdtSignal.Dtm.IDtm.LoadDataParameters, VoidSignalResult> signal = FdtSignal.Dtm.IDtm.LoadData.Cast(processingSignal);

            DatasetState datasetState;
            FdtList<ChangedTopologyNodes> newChildTopology;
            _ParameterManager.ProcessSignalParameters(signal.Parameters, out datasetState, out newChildTopology);
            InitializeDeviceModel(datasetState, newChildTopology, signal.Progress);

            signal.SetExecutionResult(VoidSignalResult.Value);
        }

        /// <summary>
        /// Invoked when Dtm.BeginConfiguration(...) was called and configures all other managers.
        /// </summary>
        private void ProcessBeginConfigurationCall(ISignal processingSignal)
        {
            // A new configuration initializes the device model with DatasetState.Initialized and
            // no child topology. BeginConfigurationSucceed is set only after InitializeDeviceModel
            // returns, so a failing initialization leaves it unset.
            Signal<VoidSignalParameters, VoidSignalResult> signal = FdtSignal.Dtm.IDtm.BeginConfiguration.Cast(processingSignal);
            InitializeDeviceModel(DatasetState.Initialized, null, signal.Progress);
            _ExecutionEngine.DtmStateMachine.BeginConfigurationSucceed = true;
            signal.SetExecutionResult(VoidSignalResult.Value);
        }

        /// <summary>
        /// Creates the device model from the manifest, initializes it with the DTM component and connects its interfaces
        /// to the managers.
        /// </summary>
        private void InitializeDeviceModel(DatasetState datasetState, FdtList<ChangedTopologyNodes> newChildTopology, OperationProgress progress)
        {
            // Reading Value creates the device model lazily on the first call.
            IDeviceModel deviceModel = _DeviceModel.Value;

            //The interfaces are read from the device model on each access until they are initialized below,
            //so the device model can already declare its functions during IDeviceModel.Initialize(...).
            _DeviceModelInterfaces = new DeviceModelInterfaces(deviceModel, _Logger, _DefaultInteractionController);
            _FunctionManager.DeviceModel = _DeviceModelInterfaces;
            // Binds the device model's deadlock handler; until this line runs, DeadlockDetected
            // only logs.
            _DeadlockDetectedAction = deviceModel.PossibleDeadlockDetected;

            // Initialize runs as an outgoing custom code signal through the lifetime manager
            // controller. It receives the lazily built DtmComponent and the progress callback of
            // the calling signal.
            CustomCodeSignal.DeviceModel.IDeviceModel.Initialize.Execute(() =>
            {
                deviceModel.Initialize(DtmComponent, datasetState, newChildTopology, progress.ProgressCallback);
            }, _Logger, _LifetimeManagerInteractionController.OutgoingSignalConnector, null, true);
            // Set only after Initialize returns. If Initialize throws, the flag stays false and
            // ProcessBeginReleaseCall skips the device model release.
            _StateFlags[DeviceModelInitialized] = true;

            // Once the model is initialized, the interface wrapper is finished using the active
            // device type's category and communication support. The default container then gets
            // the wrapper, and the function and topology managers initialize against it.
            _DeviceModelInterfaces.Initialize(_ConfigurationManager.GetDeviceTypeCategory(), _ConfigurationManager.GetActiveDeviceType().CommunicationSupport);
            _DefaultDeviceRoleContainer.SetDeviceModelRoleAccess(_DeviceModelInterfaces);
            _FunctionManager.Initialize();
            _TopologyManager.Initialize();

            _Logger.LogVerbose(this, "DeviceModel initialized.");
        }

        private void ProcessRunCall(ISignal processingSignal)
        {
            // Run needs no work here; the signal is completed with a void result.
            Signal<VoidSignalParameters, VoidSignalResult> signal = FdtSignal.Dtm.IDtm.Run.Cast(processingSignal);
            signal.SetExecutionResult(VoidSignalResult.Value);
        }

        private void ProcessGetDtmRoleAccessCall(ISignal processingSignal)
        {
            // Returns a new role-access adapter on each call, for a role declared by the active
            // device type.
            Signal<FdtSignal.Dtm.IDtm.GetDtmRoleAccessParameters, IDtmRoleAccess> signal = FdtSignal.Dtm.IDtm.GetDtmRoleAccess.Cast(processingSignal);
            Guid roleId = signal.Parameters.RoleId;

            // The default role id is internal and cannot be requested through this call.
            if (roleId == DeviceRoleContainer.DefaultRoleId)
            {
                throw ExceptionFactory.FdtInvalidValueException(this, _Logger, "The RoleId='{0}' is reserved by DTM Common Component for internal use.", roleId);
            }

            // createOnDemand is true, so the first request for a valid role creates its container.
            // An id that the device type does not declare still throws inside
            // GetDeviceRoleContainer.
            DeviceRoleContainer deviceRoleContainer = GetDeviceRoleContainer(roleId, true);

            // The device model's role access is created once per container and reused by later
            // requests for the same role.
            if (deviceRoleContainer.DeviceModelRoleAccess == null)
            {
                IDeviceModelRoleAccess deviceModelRoleAccess = null;
                CustomCodeSignal.DeviceModel.IDeviceModel.CreateDeviceModelRoleAccess.Execute(() => 
                {
                    deviceModelRoleAccess = _DeviceModel.Value.CreateDeviceModelRoleAccess(roleId);
                }, _Logger, _LifetimeManagerInteractionController.OutgoingSignalConnector, null, true);

                DeviceModelRoleAccessInterfaces deviceModelRoleAccessInterfaces = new DeviceModelRoleAccessInterfaces(deviceModelRoleAccess, _Logger, _DefaultInteractionController);

                // The check runs before the wrapper is stored, so a null or inconsistent role
                // access is never kept and the next request asks the device model again.
                CheckDeviceModelRoleAccessInterfaces(roleId, deviceModelRoleAccess);

                deviceRoleContainer.SetDeviceModelRoleAccess(deviceModelRoleAccessInterfaces);
            }

            // A fresh adapter is created on the container for every call. A dispose signal later
            // removes it through ReleaseSignalAdapter.
            DtmRoleAccessSignalAdapter signalAdapter = deviceRoleContainer.CreateSignalAdapter(_Logger, ExecutionEngine, null);
            signal.SetExecutionResult(signalAdapter);
        }

        private void CheckDeviceModelRoleAccessInterfaces(Guid roleId, IDeviceModelRoleAccess deviceModelRoleAccess)
        {
            // Requires the role access to offer the same set of seven optional interfaces as the
            // device model: each must be present on both or absent on both. A null role access
            // fails first. Example: a device model with Comparison and a role access whose
            // Comparison is null fails the Comparison check, while both null passes.
            if (deviceModelRoleAccess == null)
            {
                throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The Device Model returned no DeviceModelRoleAccess interface for role Id {0}", roleId);
            }
            if (deviceModelRoleAccess.CommandFunction == null && _DeviceModelInterfaces.CommandFunction != null)
            {
                throw ExceptionFactory.FdtOperationFailedException(this, _Logger,
                    "The CommandFunction interface is not supported by DeviceModelRoleAccess, but it is supported by DeviceModel. RoleId={0}", roleId);
            }
            if (deviceModelRoleAccess.CommandFunction != null && _DeviceModelInterfaces.CommandFunction == null)
            {
                throw ExceptionFactory.FdtOperationFailedException(this, _Logger,
                    "The CommandFunction interface is supported by DeviceModelRoleAccess, but it is not supported by DeviceModel. RoleId={0}", roleId);
            }
            if (deviceModelRoleAccess.Comparison == null && _DeviceModelInterfaces.Comparison != null)
            {
                throw ExceptionFactory.FdtOperationFailedException(this, _Logger,
                    "The Comparison interface is not supported by DeviceModelRoleAccess, but it is supported by DeviceModel. RoleId={0}", roleId);
            }
            if (deviceModelRoleAccess.Comparison != null && _DeviceModelInterfaces.Comparison == null)
            {
                throw ExceptionFactory.FdtOperationFailedException(this, _Logger,
                    "The Comparison interface is supported by DeviceModelRoleAccess, but it is not supported by DeviceModel. RoleId={0}", roleId);
            }
            if (deviceModelRoleAccess.DeviceData == null && _DeviceModelInterfaces.DeviceData != null)
            {
                throw ExceptionFactory.FdtOperationFailedException(this, _Logger,
                    "The DeviceData interface is not supported by DeviceModelRoleAccess, but it is supported by DeviceModel. RoleId={0}", roleId);
            }
            if (deviceModelRoleAccess.DeviceData != null && _DeviceModelInterfaces.DeviceData == null)
            {
                throw ExceptionFactory.FdtOperationFailedException(this, _Logger,
                    "The DeviceData interface is supported by DeviceModelRoleAccess, but it is not supported by DeviceModel. RoleId={0}", roleId);
            }
            if (deviceModelRoleAccess.InstanceData == null && _DeviceModelInterfaces.InstanceData != null)
            {
                throw ExceptionFactory.FdtOperationFailedException(this, _Logger,
                    "The InstanceData interface is not supported by DeviceModelRoleAccess, but it is supported by DeviceModel. RoleId={0}", roleId);
            }
            if (deviceModelRoleAccess.InstanceData != null && _DeviceModelInterfaces.InstanceData == null)
            {
                throw ExceptionFactory.FdtOperationFailedException(this, _Logger,
                    "The InstanceData interface is supported by DeviceModelRoleAccess, but it is not supported by DeviceModel. RoleId={0}", roleId);
            }
            if (deviceModelRoleAccess.NetworkData == null && _DeviceModelInterfaces.NetworkData != null)
            {
                throw ExceptionFactory.FdtOperationFailedException(this, _Logger,
                    "The NetworkData interface is not supported by DeviceModelRoleAccess, but it is supported by DeviceModel. RoleId={0}", roleId);
            }
            if (deviceModelRoleAccess.NetworkData != null && _DeviceModelInterfaces.NetworkData == null)
            {
                throw ExceptionFactory.FdtOperationFailedException(this, _Logger,
                    "The NetworkData interface is supported by DeviceModelRoleAccess, but it is not supported by DeviceModel. RoleId={0}", roleId);
            }
            if (deviceModelRoleAccess.ProcessData == null && _DeviceModelInterfaces.ProcessData != null)
            {
                throw ExceptionFactory.FdtOperationFailedException(this, _Logger,
                    "The ProcessData interface is not supported by DeviceModelRoleAccess, but it is supported by DeviceModel. RoleId={0}", roleId);
            }
            if (deviceModelRoleAccess.ProcessData != null && _DeviceModelInterfaces.ProcessData == null)
            {
                throw ExceptionFactory.FdtOperationFailedException(this, _Logger,
                    "The ProcessData interface is supported by DeviceModelRoleAccess, but it is not supported by DeviceModel. RoleId={0}", roleId);
            }
            if (deviceModelRoleAccess.Reporting == null && _DeviceModelInterfaces.Reporting != null)
            {
                throw ExceptionFactory.FdtOperationFailedException(this, _Logger,
                    "The Reporting interface is not supported by DeviceModelRoleAccess, but it is supported by DeviceModel. RoleId={0}", roleId);
            }
            if (deviceModelRoleAccess.Reporting != null && _DeviceModelInterfaces.Reporting == null)
            {
                throw ExceptionFactory.FdtOperationFailedException(this, _Logger,
                    "The Reporting interface is supported by DeviceModelRoleAccess, but it is not supported by DeviceModel. RoleId={0}", roleId);
            }
        }

        private void ProcessDtmRoleAccessDisposeCall(ISignal processingSignal)
        {
            // Runs asynchronously, as Execute selects for this signal type. The device model
            // closes its role access first, and the adapter is released afterwards.
            Signal<FdtSignal.Dtm.IDtmRoleAccess.DisposeParameters, VoidSignalResult> signal = FdtSignal.Dtm.IDtmRoleAccess.Dispose.Cast(processingSignal);
            IDeviceRoleContainer roleContainer = signal.Parameters.RoleContainer;
            DtmRoleAccessSignalAdapter signalAdapter = signal.Parameters.SignalAdapter;

            _SignalProcessor.StartNestedAsyncSignal(CustomCodeSignal.DeviceModel.IDeviceModel.BeginCloseDeviceModelRoleAccess, signal, _Logger,
                _LifetimeManagerInteractionController, null,
                (progressCallback, asyncCallback) =>
                {
                    // RoleId is read inside the begin delegate, when the nested call actually
                    // starts.
                    Guid roleId = roleContainer.RoleId;
                    return _DeviceModel.Value.BeginCloseDeviceModelRoleAccess(roleId, asyncCallback, null);
                },
                asyncResult =>
                {
                    _DeviceModel.Value.EndCloseDeviceModelRoleAccess(asyncResult);

                    // Running operations are checked only after the device model has finished
                    // closing. If any remain for this adapter instance, the signal fails and the
                    // adapter stays registered.
                    if (_ExecutionEngine.HasDeviceRoleRunningOperations(roleContainer.SignalAdapterInstanceId))
                    {
                        throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "Cannot dispose IDtmRoleAccess instance due to still running operations. RoleId={0}, InstanceId={1}",
                            roleContainer.RoleId, roleContainer.SignalAdapterInstanceId);
                    }

                    roleContainer.ReleaseSignalAdapter(signalAdapter);
                    signal.SetExecutionResult(VoidSignalResult.Value);
                },
                null, null, false);
        }

        private void ProcessBeginReleaseCall(ISignal processingSignal)
        {
            // Shutdown is refused while UI functions are running or role-access adapters are still
            // held. Otherwise every non-default role container is released before the device
            // model.
            Signal<FdtSignal.Dtm.IDtm.BeginReleaseParameters, VoidSignalResult> signal = FdtSignal.Dtm.IDtm.Release.Begin.Cast(processingSignal);

            if (_FunctionManager.HasRunningFunctions)
            {
                throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The DTM cannot be shut down since there are still active UI functions.");
            }

            if (HasActiveDeviceRoleContainers())
            {
                throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "The DTM cannot be shut down since there are still active IDtmRoleAccess instances.");
            }
            ReleaseAllDeviceRoleContainers();

            // The device model is released only if it was initialized and not yet released. A
            // second BeginRelease, or one without a prior LoadData or BeginConfiguration, takes
            // the else branch.
            if (_StateFlags[DeviceModelInitialized] && !_StateFlags[DeviceModelReleased])
            {
                _SignalProcessor.StartNestedAsyncSignal(CustomCodeSignal.DeviceModel.IDeviceModel.BeginRelease, signal, _Logger,
                    _LifetimeManagerInteractionController, null,
                    (progressCallback, asyncCallback) =>
                    {
                        // The frame's DeleteInstance choice is passed through together with the
                        // progress and completion callbacks.
                        return _DeviceModel.Value.BeginRelease(signal.Parameters.DeleteInstance, progressCallback, asyncCallback, null);
                    },
                    asyncResult =>
                    {
                        try
                        {
                            _DeviceModel.Value.EndRelease(asyncResult);
                        }
                        finally
                        {
                            // The default container is released and the released flag is set even
                            // when EndRelease throws, so a later BeginRelease never calls into the
                            // device model again.
                            _DefaultDeviceRoleContainer.Release();
                            _StateFlags[DeviceModelReleased] = true;
                        }

                        signal.SetExecutionResult(VoidSignalResult.Value);
                    },
                    null, null, false);
            }
            else
            {
                //No DeviceModel was loaded, but the semaphore to synchronize with the Dtm.EndProcessing(...) must be released!
                _SignalProcessor.BeginProcessSignal(signal.Identifier);
                // Begin and End bracket the result without any nested call, so this identifier's
                // processing is still marked as finished.
                signal.SetExecutionResult(VoidSignalResult.Value);
                _SignalProcessor.EndProcessSignal(signal.Identifier);
            }
        }

        private void ProcessEndReleaseCall(ISignal processingSignal)
        {
            // Completes immediately with a void result.
            Signal<VoidSignalParameters, VoidSignalResult> signal = FdtSignal.Dtm.IDtm.Release.End.Cast(processingSignal);
            signal.SetExecutionResult(VoidSignalResult.Value);
        }

        private void ProcessGetProcessDataCall(ISignal processingSignal)
        {
            Signal<IDeviceRoleContainer, bool> signal = FdtSignal.Dtm.IDtm.ProcessData.Get.Cast(processingSignal);
            // The capability handlers answer from _DeviceModelInterfaces, so they assume the
            // device model has been initialized. The role container passed as a parameter plays no
            // part in the answer.
            signal.SetExecutionResult(_DeviceModelInterfaces.HasIProcessData);
        }

        private void ProcessGetChannelsCall(ISignal processingSignal)
        {
            Signal<VoidSignalParameters, bool> signal = FdtSignal.Dtm.IDtm.Channels.Get.Cast(processingSignal);
            signal.SetExecutionResult(_DeviceModelInterfaces.HasIChannels);
        }

        private void ProcessGetCommandFunctionCall(ISignal processingSignal)
        {
            Signal<IDeviceRoleContainer, bool> signal = FdtSignal.Dtm.IDtm.CommandFunction.Get.Cast(processingSignal);
            signal.SetExecutionResult(_DeviceModelInterfaces.HasICommandFunction);
        }

        private void ProcessGetDtmUiMessagingCall(ISignal processingSignal)
        {
            Signal<VoidSignalParameters, bool> signal = FdtSignal.Dtm.IDtm.DtmUiMessaging.Get.Cast(processingSignal);
            signal.SetExecutionResult(_DeviceModelInterfaces.HasIDtmUiMessaging);
        }

        private void ProcessGetComparisonCall(ISignal processingSignal)
        {
            Signal<IDeviceRoleContainer, bool> signal = FdtSignal.Dtm.IDtm.Comparison.Get.Cast(processingSignal);
            signal.SetExecutionResult(_DeviceModelInterfaces.HasIComparison);
        }

        private void ProcessGetInstanceDataCall(ISignal processingSignal)
        {
            Signal<IDeviceRoleContainer, VoidSignalResult> signal = FdtSignal.Dtm.IDtm.InstanceData.Get.Cast(processingSignal);
            // The void-result getters in this group complete without consulting the device model.
            signal.SetExecutionResult(VoidSignalResult.Value);
        }

        private void ProcessGetHardwareInformationCall(ISignal processingSignal)
        {
            Signal<VoidSignalParameters, VoidSignalResult> signal = FdtSignal.Dtm.IDtm.HardwareInformation.Get.Cast(processingSignal);
            signal.SetExecutionResult(VoidSignalResult.Value);
        }

        private void ProcessGetReportingCall(ISignal processingSignal)
        {
            Signal<IDeviceRoleContainer, VoidSignalResult> signal = FdtSignal.Dtm.IDtm.Reporting.Get.Cast(processingSignal);
            signal.SetExecutionResult(VoidSignalResult.Value);
        }

        private void ProcessGetFunctionsCall(ISignal processingSignal)
        {
            Signal<IDeviceRoleContainer, VoidSignalResult> signal = FdtSignal.Dtm.IDtm.Functions.Get.Cast(processingSignal);
            signal.SetExecutionResult(VoidSignalResult.Value);
        }

        private void ProcessGetDtmInformationCall(ISignal processingSignal)
        {
            Signal<VoidSignalParameters, VoidSignalResult> signal = FdtSignal.Dtm.IDtm.DtmInformation.Get.Cast(processingSignal);
            signal.SetExecutionResult(VoidSignalResult.Value);
        }

        private void ProcessGetNetworkInfoValidationCall(ISignal processingSignal)
        {
            Signal<VoidSignalParameters, bool> signal = FdtSignal.Dtm.IDtm.NetworkInfoValidation.Get.Cast(processingSignal);
            signal.SetExecutionResult(_DeviceModelInterfaces.HasINetworkInfoValidation);
        }

        private void ProcessGetDeviceCustomConfigurationCall(ISignal processingSignal)
        {
            Signal<VoidSignalParameters, bool> signal = FdtSignal.Dtm.IDtm.DeviceCustomConfiguration.Get.Cast(processingSignal);
            signal.SetExecutionResult(_DeviceModelInterfaces.HasIDeviceCustomConfiguration);
        }

        private void ProcessGetInstanceCustomConfigurationCall(ISignal processingSignal)
        {
            Signal<VoidSignalParameters, bool> signal = FdtSignal.Dtm.IDtm.InstanceCustomConfiguration.Get.Cast(processingSignal);
            signal.SetExecutionResult(_DeviceModelInterfaces.HasIInstanceCustomConfiguration);
        }

        private void ProcessGetOnlineOperationCall(ISignal processingSignal)
        {
            Signal<VoidSignalParameters, bool> signal = FdtSignal.Dtm.IDtm.OnlineOperations.Get.Cast(processingSignal);
            signal.SetExecutionResult(_DeviceModelInterfaces.HasIOnlineOperations);
        }

        private void ProcessGetProcessImageCall(ISignal processingSignal)
        {
            Signal<VoidSignalParameters, bool> signal = FdtSignal.Dtm.IDtm.ProcessImage.Get.Cast(processingSignal);
            signal.SetExecutionResult(_DeviceModelInterfaces.HasIProcessImage);
        }

        private void ProcessGetChildDtmEventsCall(ISignal processingSignal)
        {
            Signal<VoidSignalParameters, bool> signal = FdtSignal.Dtm.IDtm.ChildDtmEvents.Get.Cast(processingSignal);
            signal.SetExecutionResult(_DeviceModelInterfaces.HasIChildDtmEvents);
        }

        private void ProcessGetDtmMessagingCall(ISignal processingSignal)
        {
            Signal<VoidSignalParameters, bool> signal = FdtSignal.Dtm.IDtm.DtmMessaging.Get.Cast(processingSignal);
            signal.SetExecutionResult(_DeviceModelInterfaces.HasIDtmMessageConnector);
        }

        private void ProcessGetPortsCall(ISignal processingSignal)
        {
            Signal<VoidSignalParameters, bool> signal = FdtSignal.Dtm.IDtm.Ports.Get.Cast(processingSignal);
            signal.SetExecutionResult(_DeviceModelInterfaces.HasIPorts);
        }

        private void ProcessGetDeviceDataCall(ISignal processingSignal)
        {
            Signal<IDeviceRoleContainer, bool> signal = FdtSignal.Dtm.IDtm.DeviceData.Get.Cast(processingSignal);
            signal.SetExecutionResult(_DeviceModelInterfaces.HasIDeviceData);
        }

        private void ProcessGetNetworkDataCall(ISignal processingSignal)
        {
            Signal<IDeviceRoleContainer, VoidSignalResult> signal = FdtSignal.Dtm.IDtm.NetworkData.Get.Cast(processingSignal);
            signal.SetExecutionResult(VoidSignalResult.Value);
        }

        private void ProcessGetTraceLevelCall(ISignal processingSignal)
        {
            Signal<VoidSignalParameters, TraceEventType> signal = FdtSignal.Dtm.IDtm.TraceLevel.Get.Cast(processingSignal);
            // Reports the level the logger currently applies to frame tracing.
            signal.SetExecutionResult(_Logger.FrameTraceLevel);
        }

        private void ProcessSetTraceLevelCall(ISignal processingSignal)
        {
            Signal<TraceEventType, VoidSignalResult> signal = FdtSignal.Dtm.IDtm.TraceLevel.Set.Cast(processingSignal);
            TraceEventType traceLevel = signal.Parameters;
            // Changes the frame trace level on the shared logger, which affects every component
            // that logs through it from now on.
            _Logger.FrameTraceLevel = traceLevel;
            signal.SetExecutionResult(VoidSignalResult.Value);
        }

        /// <summary>
        /// Invoked when signal was received to get FrameUi.
        /// </summary>
        private void ProcessGetFrameUiCall(ISignal processingSignal)
        {
            // Each frame getter returns the frame application adapter, not the frame object, when
            // the frame exposes the interface, and null otherwise. Calls made through the adapter
            // go via the frame-application interaction controller.
            Signal<VoidSignalParameters, IFrameUi> signal = CustomCodeSignal.CommonComponent.Frame.IFrameApplication.FrameUi.Get.Cast(processingSignal);
            signal.SetExecutionResult(_FrameInterface.FrameUi == null ? null : _FrameApplicationSignalAdapter);
        }

        /// <summary>
        /// Invoked when signal was received to get Topology.
        /// </summary>
        private void ProcessGetTopologyCall(ISignal processingSignal)
        {
            Signal<VoidSignalParameters, ITopology> signal = CustomCodeSignal.CommonComponent.Frame.IFrameApplication.Topology.Get.Cast(processingSignal);
            // Same pattern: the adapter is returned only while the frame exposes Topology.
            signal.SetExecutionResult(_FrameInterface.Topology == null ? null : _FrameApplicationSignalAdapter);
        }

        /// <summary>
        /// Invoked when signal was received to get AuditTrail.
        /// </summary>
        private void ProcessGetAuditTrailCall(ISignal processingSignal)
        {
            Signal<VoidSignalParameters, IAuditTrail> signal = CustomCodeSignal.CommonComponent.Frame.IFrameApplication.AuditTrail.Get.Cast(processingSignal);
            // The audit trail handler above checks the same property again before each
            // notification.
            signal.SetExecutionResult(_FrameInterface.AuditTrail == null ? null : _FrameApplicationSignalAdapter);
        }

        /// <summary>
        /// Invoked when signal was received to get ProcessImageValidation.
        /// </summary>
        private void ProcessGetProcessImageValidationCall(ISignal processingSignal)
        {
            Signal<VoidSignalParameters, IProcessImageValidation>
                signal = CustomCodeSignal.CommonComponent.Frame.IFrameApplication.ProcessImageValidation.Get.Cast(processingSignal);
            // A null ProcessImageValidation on the frame gives custom code a null result.
            signal.SetExecutionResult(_FrameInterface.ProcessImageValidation == null ? null : _FrameApplicationSignalAdapter);
        }

        /// <summary>
        /// Invoked when signal was received to get PhysicalTopology.
        /// </summary>
        private void ProcessGetPhysicalTopologyCall(ISignal processingSignal)
        {
            Signal<VoidSignalParameters, IPhysicalTopology>
                signal = CustomCodeSignal.CommonComponent.Frame.IFrameApplication.PhysicalTopology.Get.Cast(processingSignal);
            // Same pattern for PhysicalTopology; the answer is read from the frame on every call,
            // not cached.
            signal.SetExecutionResult(_FrameInterface.PhysicalTopology == null ? null : _FrameApplicationSignalAdapter);
        }
        #endregion
    }
}
