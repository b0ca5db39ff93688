/*
 * Routes incoming static-function signals to handlers that call into a lazily obtained
 * IDtmStaticFunction2 device model component, and records diagnostic snapshots around deadlock
 * detection. The constructor builds one logger, one ConcurrentSignalController and one
 * DeadlockDetector and hands them to an interaction controller, the execution engine and a DTM
 * operation manager, so all of them report into the same detector. Execute passes each signal to a
 * SignalProcessor whose handlers are registered in ConfigureSignalProcessing; the Begin-style
 * handlers run the device model call as a nested asynchronous operation through the interaction
 * controller. The deadlock detector calls back into DeadlockDetected and UpdateExecutionHistory,
 * which share the history list under a lock, and Release shuts everything down in a fixed order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Contract.Configuration;
using Fdt.Dtm.CommonComponent.Contract.DtmOperations;
using Fdt.Dtm.CommonComponent.Contract.Topology;
using Fdt.Dtm.CommonComponent.Core.Managers;
using Fdt.Dtm.CommonComponent.Core.Signals;
using Fdt.Dtm.CommonComponent.Core.SignalExecution;
using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;
using Fdt.Dtm.CommonComponent.Infrastructure;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Dtm.CommonComponent.Infrastructure.Runtime;
using Fdt.Dtm.Functions;

namespace Fdt.Dtm.CommonComponent.Core.StaticFunctions2
{
    /// <summary>
    /// Core component part which manages the execution of IDtmStaticFunction2 partial signals.
    /// The responsible task of this part is the mapping of partial signals outgoing from the 
    /// core component to DTMs IDtmStaticFunction2 interface.
    /// </summary>
    internal partial class StaticFunction2Manager : ISignalConnector
    {
        /// <summary>
        /// Maximum number of entries saved by the execution history.
        /// </summary>
        private const int MaxHistorySize = 50;

        /// <summary>
        /// Indicates whether the component is activated by using the unit test API or is executed normally without it.
        /// </summary>
        private readonly bool _IsComponentTestActivated;

        private readonly DtmLogger _Logger;

        private readonly SignalProcessor _SignalProcessor;

        private readonly InteractionControllerStateMachine _InteractionControllerStateMachine;

        private readonly InteractionController<InteractionControllerState> _InteractionController;

        private readonly StaticFunction2ExecutionRouter _ExecutionRouter;

        private readonly StaticFunction2ExecutionEngine _ExecutionEngine;
        
        private readonly ConcurrentSignalController _ConcurrentSignalController;

        /// <summary>
        /// Reference to the custom code part implementing the IDtmStaticFunction2 interface.
        /// </summary>
        private LazyReference<IDtmStaticFunction2> _DeviceModelStaticFunction2;

        /// <summary>
        /// Callback method which accepts a <see cref="DtmDiagnosticInformation"/> object and is
        /// called when a deadlock is detected in the component.
        /// </summary>
        private Action<DtmDiagnosticInformation> _DeadlockDetectedAction;

        /// <summary>
        /// Holds recent history entries related to the <see cref="DeadlockDetector"/> up to <see cref="MaxHistorySize"/> number of entries.
        /// </summary>
        private readonly List<CommonComponentState> _ExecutionHistory;

        /// <summary>
        /// Takes care of DTM operation management
        /// </summary>
        private readonly DtmOperationManager _DtmOperationManager;

        private StaticFunction2CommunicationManager _StaticFunction2CommunicationManager;

        private string _DtmRootPath;

        private Guid _DtmSystemTag;

        #region Constructors

        internal StaticFunction2Manager(IDtmStaticFunction2 testDeviceModelDtmStaticFunction2,
            ILogMessageWriter testLogMessageWriter)
        {
            this.ManifestFileName = "DtmConfiguration.manifest";

            this.TestDeviceModelDtmStaticFunction2 = testDeviceModelDtmStaticFunction2;
            this.TestLogMessageWriter = testLogMessageWriter;

            // Passing a non-null test instance is what switches the manager into test mode;
            // LazyDeviceModelStaticFunction2Initializer then returns that instance instead of
            // loading custom code.
            this._IsComponentTestActivated = testDeviceModelDtmStaticFunction2 != null;

            // This scheduler serves only the execution engine, which the base constructor receives
            // as both of its scheduler arguments, while the interaction controller below gets two
            // schedulers of its own.
            var deviceModelDtmStaticFunction2AsyncOperationScheduler = new DtmOperationThreadPoolScheduler();

            this._ConcurrentSignalController = new ConcurrentSignalController();

            // With a test writer, log output also goes to that writer; otherwise the default
            // logger is used.
            this._Logger = this.TestLogMessageWriter != null ? new DtmLogger(this.TestLogMessageWriter) : new DtmLogger();

            this._ExecutionHistory = new List<CommonComponentState>();

            // The detector has to exist before the interaction controller, the execution engine
            // and the operation manager, because each of them takes it as a constructor argument.
            // Its two callbacks are DeadlockDetected and UpdateExecutionHistory.
            this.DeadlockDetector = new DeadlockDetector(this._Logger, this.DeadlockDetected, this.UpdateExecutionHistory);

            this._ExecutionRouter = new StaticFunction2ExecutionRouter(this._Logger);
            // The router gets a back reference to this manager right after it is created, before
            // any component that uses the router is built.
            this._ExecutionRouter.StaticFunction2Manager = this;

            this._InteractionControllerStateMachine = new InteractionControllerStateMachine(this._Logger);

            // The interaction controller and the execution engine share the router and the
            // concurrent signal controller, so signals that either of them emits go through the
            // same connector.
            this._InteractionController = new InteractionController<InteractionControllerState>(
                this._Logger,
                "StaticFunction2ManagerInteractionController",
                this._ConcurrentSignalController,
                this.DeadlockDetector,
                new DtmOperationThreadPoolScheduler(),
                new DtmOperationThreadPoolScheduler(),
                this._ExecutionRouter,
                this._InteractionControllerStateMachine);
            
            // The engine gets its own StaticFunction2StateMachine. GetDtmDiagnosticInformation and
            // UpdateExecutionHistory read its current state next to the interaction controller's
            // state.
            this._ExecutionEngine = new StaticFunction2ExecutionEngine(
                this._Logger,
                this._ConcurrentSignalController,
                this.DeadlockDetector,
                deviceModelDtmStaticFunction2AsyncOperationScheduler,
                new StaticFunction2StateMachine(this._Logger),
                this._ExecutionRouter);

            this._DtmOperationManager = new DtmOperationManager(this._Logger, this.DeadlockDetector, false);

            this._SignalProcessor = new SignalProcessor(this._Logger, "StaticFunction2Manager");
            // Handlers must be registered before Execute is called; a signal type with no
            // registered action has no handler here.
            this.ConfigureSignalProcessing();

            // Nothing is loaded yet. The initializer runs only when the lazy value is created, so
            // it reads _DtmRootPath and ManifestFileName as they stand at that moment, not as they
            // stood at construction.
            this._DeviceModelStaticFunction2 = new LazyReference<IDtmStaticFunction2>(this.LazyDeviceModelStaticFunction2Initializer);

            this._Logger.LogVerbose(this, "StaticFunction2Manager created.");
        }

        #endregion

        #region Properties

        /// <summary>
        /// Assigned once in the constructor and disposed in Release.
        /// </summary>
        public DeadlockDetector DeadlockDetector { get; private set; }

        public StaticFunction2CommunicationManager StaticFunction2CommunicationManager
        {
            get
            {
                return this._StaticFunction2CommunicationManager;
            }
            set
            {
                this._StaticFunction2CommunicationManager = value;
            }
        }

        /// <summary>
        /// Name of manifest file used for DTM configuration. It will be read from the DTM adapter configuration when it's set
        /// before the Initialize function will be called.
        /// </summary>
        public string ManifestFileName { get; set; }

        public DtmLogger DtmLogger
        {
            get { return this._Logger; }
        }

        public StaticFunction2ExecutionEngine ExecutionEngine
        {
            get
            {
                return this._ExecutionEngine;
            }
        }

        public ConcurrentSignalController ConcurrentSignalController
        {
            get
            {
                return this._ConcurrentSignalController;
            }
        }

        #endregion

        #region Methods

        public StaticFunction2ExecutionRouter ExecutionRouter
        {
            get
            {
                return this._ExecutionRouter;
            }
        }

        /// <summary>
        /// Teardown order: check for running operations, move the interaction controller state
        /// machine to its released state, cancel DTM operations, release the interaction
        /// controller, run the caller's callback, release the engine, then dispose the detector and
        /// close the logger.
        /// </summary>
        public void Release(Action swithExecutionEngineToReleasedState)
        {
            if (swithExecutionEngineToReleasedState == null)
            {
                throw new ArgumentNullException("swithExecutionEngineToReleasedState");
            }

            // Runs first, while every component is still live, and passes the message to use if
            // operations are still running when Release starts.
            this._ExecutionEngine.CheckRunningOperations(this, "The IDtmStaticFunction2.<Release> is executed, but some running operations are still available.");

            // The state machine transition comes before the components themselves are released.
            this._InteractionControllerStateMachine.DoTransition(InternalSignal.Core.ReleaseInteractionController);

            // Release the DTM operation manager which cancels all running DTM operations
            this._DtmOperationManager.Release();

            this._InteractionController.Release();
            // The callback runs after the interaction controller is released but before the engine
            // is, so whatever it switches still has an unreleased engine.
            swithExecutionEngineToReleasedState.Invoke();

            this._ExecutionEngine.Release();

            // The detector and the logger are shut down last, so every earlier release step can
            // still log and be watched by the detector.
            this.DeadlockDetector.Dispose();
            this._Logger.Close();

            // Dropping the reference means this manager no longer holds the device model component
            // after release.
            this._DeviceModelStaticFunction2 = null;
        }

        /// <summary>
        /// Only BeginExecute and Release.Begin are processed asynchronously, because their handlers
        /// start nested asynchronous device model calls. Every other type, for example
        /// CancelExecute or Init, is processed synchronously under the signal's identifier.
        /// </summary>
        public void Execute(SignalExecutionContainer signalExecutionContainer)
        {
            if (signalExecutionContainer == null)
            {
                throw new ArgumentNullException("signalExecutionContainer");
            }

            if (signalExecutionContainer.Signal.Type == FdtSignal.Dtm.IStaticFunction2.BeginExecute
                || signalExecutionContainer.Signal.Type == FdtSignal.Dtm.IStaticFunction2.Release.Begin)
            {
                this._SignalProcessor.StartAsynchronousSignalProcessing(signalExecutionContainer.Signal.Identifier, signalExecutionContainer, false);
            }
            else
            {
                this._SignalProcessor.StartSynchronousSignalProcessing(signalExecutionContainer.Signal.Identifier, signalExecutionContainer);
            }
        }

        /// <summary>
        /// Maps each signal type to its handler. Every IStaticFunction type points to the same
        /// rejecting handler, so a caller of the deprecated interface gets an exception instead of
        /// an unhandled type.
        /// </summary>
        private void ConfigureSignalProcessing()
        {
            this._SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IStaticFunction2.BeginExecute, this.ProcessBeginExecuteCall);
            this._SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IStaticFunction2.CancelExecute, this.ProcessCancelExecuteCall);

            this._SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IStaticFunction2.Release.Begin, this.ProcessBeginReleaseCall);
            this._SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IStaticFunction2.Release.End, this.ProcessEndReleaseCall);

            this._SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IStaticFunction2.Init, this.ProcessInitCall);

            // IStaticFunction - This interface is deprecated, but all calls are rejected because only
            // IStaticFunction2 calls we are interested in.
            this._SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IStaticFunction.BeginExecute, this.ProcessStaticFunction1Call);
            this._SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IStaticFunction.CancelExecute, this.ProcessStaticFunction1Call);
            this._SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IStaticFunction.Release.Begin, this.ProcessStaticFunction1Call);
            this._SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IStaticFunction.Release.End, this.ProcessStaticFunction1Call);
            this._SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IStaticFunction.Init, this.ProcessStaticFunction1Call);
        }

        /// <summary>
        /// Responsible to load the custom code StaticFunctionProvider component lazily. Creating an instance of the component
        /// is in this way only executed when it's really needed.
        /// 
        /// If a test instance of the component is configured, this instance will be returned.
        /// Otherwise the component is created by the <see cref="CustomCodeLoader"/> and its deadlock
        /// detection timeout from the manifest is passed to the <see cref="DeadlockDetector"/> component.
        /// </summary>
        private IDtmStaticFunction2 LazyDeviceModelStaticFunction2Initializer()
        {
            // Test mode skips the CustomCodeLoader and the deadlock timeout setup entirely.
            if (this._IsComponentTestActivated)
            {
                this._Logger.LogInfo(this, "Custom code StaticFunctionProvider initialized with a test instance.");
                return this.TestDeviceModelDtmStaticFunction2;
            }

            // Copied into a local so the same path is passed to the loader and written into the
            // failure message.
            string dtmRootPath = this._DtmRootPath;

            var customCodeLoader = new CustomCodeLoader(
                this._Logger,
                dtmRootPath,
                this.ManifestFileName,
                null);

            try
            {
                // Creates the component and the manifest is then read, both inside the try, so a
                // failure in either one is wrapped below.
                IDtmStaticFunction2 deviceModelStaticFunction2 = customCodeLoader.CreateStaticFunctionProvider();
                this._Logger.LogInfo(this, "Custom code StaticFunctionProvider loaded successfully.");

                // The per-component deadlock timeout comes from the manifest and is registered
                // only for loaded components, never for a test instance.
                this.DeadlockDetector.SetCustomCodeDeadlockDetectionInterval(
                    deviceModelStaticFunction2,
                    customCodeLoader.Manifest.DeadlockDetectionTimeout);

                return deviceModelStaticFunction2;
            }
            catch (Exception e)
            {
                // Any loader or manifest failure is rethrown as an FDT operation-failed exception
                // whose message includes the DTM root path, with the original exception passed
                // along.
                throw ExceptionFactory.FdtOperationFailedException(
                    this, 
                    this._Logger, 
                    e, 
                    "Failed to create instance of custom code StaticFunction2Provider component. DTM root path={0}",
                    dtmRootPath);
            }
        }

        /// <summary>
        /// Provides an interface for unit tests in a custom code StaticFunctionProvider component.
        /// It can be used for test purposes instead of loading the real custom code StaticFunctionProvider component.
        /// </summary>
        internal IDtmStaticFunction2 TestDeviceModelDtmStaticFunction2 { get; private set; }

        /// <summary>
        /// Provides an interface for unit tests which allows writing log messages to custom destinations appended to the DTM core component log/
        /// </summary>
        internal ILogMessageWriter TestLogMessageWriter { get; private set; }

        /// <summary>
        /// Callback which is called by deadlock detector when a deadlock is detected
        /// </summary>
        public void DeadlockDetected()
        {
            // The snapshot is built before logging, so the two warnings and the consumer all see
            // the same state.
            DtmDiagnosticInformation dtmDiagnosticInformation = GetDtmDiagnosticInformation();

            this._Logger.LogWarning(this, "Possible Deadlock detected!");
            this._Logger.LogWarning(this, dtmDiagnosticInformation.ToString());

            try
            {
                // If no consumer is registered, a detected deadlock only produces the two
                // warnings.
                if (this._DeadlockDetectedAction != null)
                {
                    this._DeadlockDetectedAction(dtmDiagnosticInformation);
                }
            }
            // Any exception raised by the consumer is ignored by the core component.
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Gets the <see cref="DtmDiagnosticInformation"/> for the static function manager.
        /// </summary>
        public DtmDiagnosticInformation GetDtmDiagnosticInformation()
        {
            // Locking the history list keeps UpdateExecutionHistory from inserting or removing
            // entries while the snapshot and its copy of the history are built.
            lock (this._ExecutionHistory)
            {
                InteractionControllerInformation issmCommState = this._InteractionController.GetCurrentState();

                InteractionControllerInformation issmdCommState = this._ExecutionEngine.GetCurrentState();

                // The property-grid and lifetime-manager entries are new objects, not read from
                // any component; only the interaction controller, the engine and the operation
                // manager supply live state.
                var propertyGridCallsCommState2 = new InteractionControllerInformation();

                var lifetimeManagerInformation = new LifetimeManagerInformation(
                    new InteractionControllerInformation(),
                    new InteractionControllerInformation());

                DtmOperationInformation dtmOperationInformation = this._DtmOperationManager.GetCurrentStatus();

                var commonComponentState = new CommonComponentState(
                    DateTime.Now,
                    dtmOperationInformation,
                    issmdCommState,
                    lifetimeManagerInformation,
                    propertyGridCallsCommState2,
                    issmCommState);

                // The history is copied into a new list, so later inserts by
                // UpdateExecutionHistory do not change the list held by the returned object.
                return new DtmDiagnosticInformation(this._DtmSystemTag, null, string.Empty, commonComponentState, new List<CommonComponentState>(this._ExecutionHistory));
            }
        }

        /// <summary>
        /// Adds a <see cref="CommonComponentState"/> entry at the front of <see cref="_ExecutionHistory"/> and drops
        /// the oldest entry when <see cref="MaxHistorySize"/> is reached.
        /// </summary>
        private void UpdateExecutionHistory()
        {
            // Uses the same lock and the same kind of snapshot as GetDtmDiagnosticInformation, so
            // the history holds entries shaped like the current-state part of a diagnostic report.
            lock (this._ExecutionHistory)
            {
                InteractionControllerInformation issmCommState = this._InteractionController.GetCurrentState();

                InteractionControllerInformation issmdCommState = this._ExecutionEngine.GetCurrentState();

                var lifetimeManagerInformation = new LifetimeManagerInformation(
                    new InteractionControllerInformation(),
                    new InteractionControllerInformation());

                InteractionControllerInformation propertyGridCallsCommState2 = new InteractionControllerInformation();

                DtmOperationInformation dtmOperationInformation = this._DtmOperationManager.GetCurrentStatus();

                var commonComponentState = new CommonComponentState(
                    DateTime.Now,
                    dtmOperationInformation,
                    issmdCommState,
                    lifetimeManagerInformation,
                    propertyGridCallsCommState2,
                    issmCommState);

                // Entries are added only here and one at a time under the lock, so the count never
                // goes past the cap. Example: with 50 entries, index 49, the oldest, is removed
                // and the new entry is inserted at index 0, leaving 50.
                if (this._ExecutionHistory.Count == StaticFunction2Manager.MaxHistorySize)
                {
                    this._ExecutionHistory.RemoveAt(this._ExecutionHistory.Count - 1);
                }

                // Newest first: index 0 is always the most recent snapshot.
                this._ExecutionHistory.Insert(0, commonComponentState);
            }
        }

        #region Signal Processing

        /// <summary>
        /// Every deprecated IStaticFunction signal, including Init and Release, ends in this
        /// exception.
        /// </summary>
        private void ProcessStaticFunction1Call(ISignal processingSignal)
        {
            throw ExceptionFactory.FdtOperationFailedException(
                this, 
                this._Logger, 
                "The IStaticFunction interface is deprecated. Please use IStaticFunction2 instead.");
        }

        /// <summary>
        /// The three local functions share the captured dtmStaticFunction2. BeforeNestedOperation1
        /// assigns it and the begin and finish functions read it, so they depend on the before step
        /// running first.
        /// </summary>
        private void ProcessBeginExecuteCall(ISignal processingSignal)
        {
            Signal<FdtSignal.Dtm.IStaticFunction2.BeginExecuteParameters, Functions.FunctionResult> signal
                = FdtSignal.Dtm.IStaticFunction2.BeginExecute.Cast(processingSignal);

            int functionId = signal.Parameters.FunctionId;
            FdtList<FunctionArgument> functionArguments = signal.Parameters.Parameters;

            IDtmStaticFunction2 dtmStaticFunction2 = null;

            this._SignalProcessor.StartNestedAsyncSignal(
                CustomCodeSignal.DeviceModel.IDtmStaticFunction2.BeginExecute,
                signal,
                this._Logger,
                this._InteractionController,
                BeforeNestedOperation1,
                BeginNestedOperation1,
                FinishNestedOperation1,
                null);

            void BeforeNestedOperation1()
            {
                // Execute does not create the device model. If the lazy value has not been created
                // yet, the call is refused instead of running the initializer.
                if (!this._DeviceModelStaticFunction2.IsValueCreated)
                {
                    throw ExceptionFactory.FdtOperationFailedException(
                        this,
                        this._Logger,
                        "Device model doesn't provide a static function interface. Executing static functions is not possible.");
                }

                dtmStaticFunction2 = this._DeviceModelStaticFunction2.Value;

                // A null argument list is passed through to the device model unchanged. An empty
                // list is rejected and a non-empty list is verified. For example, null goes
                // through, [] throws, and [arg] is checked by Verify.
                if (functionArguments != null)
                {
                    if (!functionArguments.Any())
                    {
                        throw ExceptionFactory.FdtOperationFailedException(
                            this,
                            this._Logger,
                            "Failed to process IStaticFunction2.<Execute> call. Function arguments contains empty list.");
                    }

                    // Verify inbound data
                    functionArguments.Verify();
                }
            }

            IAsyncResult BeginNestedOperation1(ProgressCallback progressCallback, AsyncCallback asyncCallback)
            {
                // The state argument is null; the progress and completion callbacks come from the
                // signal processor.
                return dtmStaticFunction2.BeginExecute(functionId, functionArguments, progressCallback, asyncCallback, null);
            }

            void FinishNestedOperation1(IAsyncResult asyncResult)
            {
                // EndExecute uses the IAsyncResult that BeginNestedOperation1 returned, so it ends
                // the same call on the same component.
                Functions.FunctionResult functionResult = dtmStaticFunction2.EndExecute(asyncResult);

                if (functionResult == null)
                {
                    throw ExceptionFactory.FdtOperationFailedException(
                        this,
                        this._Logger,
                        "Failed to process IStaticFunction2.<Execute> call. Function result is missing.");
                }

                // Null ResultParameters is accepted but an empty list is rejected, the same rule
                // the inbound arguments follow.
                if (functionResult.ResultParameters != null && !functionResult.ResultParameters.Any())
                {
                    throw ExceptionFactory.FdtOperationFailedException(
                        this,
                        this._Logger,
                        "Failed to process IStaticFunction2.<Execute> call. Result parameters is an empty list.");
                }

                // Verify outbound data
                functionResult.Verify();

                // The result is set only after it has passed the null, empty and Verify checks.
                signal.SetExecutionResult(functionResult);
            }
        }

        /// <summary>
        /// Cancels the running nested Execute identified by the cancel signal's CancellingSignal
        /// parameter. The processor hands that operation's IAsyncResult to the callback, which
        /// passes it to the device model's CancelExecute.
        /// </summary>
        private void ProcessCancelExecuteCall(ISignal processingSignal)
        {
            Signal<CancelSignalParameters, VoidSignalResult> signal
                = FdtSignal.Dtm.IStaticFunction2.CancelExecute.Cast(processingSignal);

            // Without a created device model there is nothing to cancel, and this case throws a
            // cancel-failed exception rather than an operation-failed one.
            if (!this._DeviceModelStaticFunction2.IsValueCreated)
            {
                throw ExceptionFactory.FdtCancelFailedException(
                    this,
                    this._Logger,
                    "Device model doesn't provide a static function interface. Cancellation of static function is not possible.");
            }

            this._SignalProcessor.CancelNestedOperation(
                signal.Parameters.CancellingSignal,
                (IAsyncResult asyncResult) => 
                {
                    // The device model's CancelExecute runs as a custom code signal through the
                    // interaction controller's outgoing connector, the same controller that
                    // started the nested Execute.
                    SignalExecutionExtension.Execute(
                        CustomCodeSignal.DeviceModel.IDtmStaticFunction2.CancelExecute,
                        () =>
                        {
                            this._DeviceModelStaticFunction2.Value.CancelExecute(asyncResult);
                        },
                        this._Logger,
                        this._InteractionController.OutgoingSignalConnector,
                        null,
                        true);
                });

            // The cancel signal gets its void result as soon as CancelNestedOperation returns.
            signal.SetExecutionResult(VoidSignalResult.Value);
        }

        private void ProcessBeginReleaseCall(ISignal processingSignal)
        {
            var signal = FdtSignal.Dtm.IStaticFunction2.Release.Begin.Cast(processingSignal);

            // The device model is released only if it was ever created; otherwise release
            // completes at once without loading it.
            if (this._DeviceModelStaticFunction2.IsValueCreated)
            {
                // Execute BeginRelease call in device model static function component
                this._SignalProcessor.StartNestedAsyncSignal(
                    CustomCodeSignal.DeviceModel.IDtmStaticFunction2.BeginRelease,
                    signal, 
                    this._Logger, 
                    this._InteractionController, 
                    null, 
                    BeginNestedOperation1, 
                    FinishNestedOperation1, 
                    null);

                // Called with a null state object, like BeginExecute.
                IAsyncResult BeginNestedOperation1(ProgressCallback progressCallback, AsyncCallback asyncCallback)
                {
                    return this._DeviceModelStaticFunction2.Value.BeginRelease(progressCallback, asyncCallback, null);
                }
                void FinishNestedOperation1(IAsyncResult asyncResult)
                {
                    this._DeviceModelStaticFunction2.Value.EndRelease(asyncResult);
                    // The release signal completes only after the device model's EndRelease
                    // returns.
                    signal.SetExecutionResult(VoidSignalResult.Value);
                }
            }
            else
            {
                // Without a device model, setting the result is wrapped in BeginProcessSignal and
                // EndProcessSignal with the same identifier Execute used to start asynchronous
                // processing.
                this._SignalProcessor.BeginProcessSignal(signal.Identifier);

                signal.SetExecutionResult(VoidSignalResult.Value);

                this._SignalProcessor.EndProcessSignal(signal.Identifier);
            }

        }

        /// <summary>
        /// All release work happens in ProcessBeginReleaseCall; the End signal only receives a void
        /// result.
        /// </summary>
        private void ProcessEndReleaseCall(ISignal processingSignal)
        {
            var signal = FdtSignal.Dtm.IStaticFunction2.Release.End.Cast(processingSignal);

            signal.SetExecutionResult(VoidSignalResult.Value);
        }

        #endregion

        #endregion
    }
}
