/*
 * Processes IStaticFunction signals routed back to it and dispatches each signal type to its own
 * handler. Execute, cancel and release are forwarded to the device model's static function object,
 * which is created lazily either from the test instance or by loading custom code named in the
 * manifest under the DTM root path. Begin-execute and begin-release run asynchronously; the other
 * signal types run synchronously. The deadlock detector asks for snapshots that fill a bounded,
 * newest-first execution history and, on a suspected deadlock, causes a diagnostic report. Release
 * tears everything down in a fixed order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Contract.DtmOperations;
using Fdt.Dtm.CommonComponent.Core.Managers;
using Fdt.Dtm.CommonComponent.Core.Signals;
using static Fdt.Dtm.CommonComponent.Core.Signals.FdtSignal.Dtm;
using Fdt.Dtm.CommonComponent.Core.SignalExecution;
using Fdt.Dtm.CommonComponent.Core.SignalExecution.SignalExtensions;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Dtm.CommonComponent.Infrastructure.Runtime;
using Fdt.Dtm.Functions;
using DeviceModel = Fdt.Dtm.CommonComponent.Core.Signals.CustomCodeSignal.DeviceModel;

namespace Fdt.Dtm.CommonComponent.Core.StaticFunctions
{
    /// <summary>
    /// Instances of this class represent the signal processing component of a static function server,
    /// the <see cref="T:CommonComponentCore.StaticFunction.StaticFunctionProvider" />.
    /// </summary>
    internal partial class StaticFunctionManager : ISignalConnector
    {
        #region Private constants

        /// <summary>
        /// Upper bound on the number of snapshots kept in _ExecutionHistory.
        /// </summary>
        private const int MaxHistorySize = 50;

        #endregion

        #region Private member

        /// <summary>
        /// True when the constructor got a test device model; the lazy initializer then returns
        /// that instance instead of loading custom code.
        /// </summary>
        private readonly bool _IsComponentTestActivated;

        private readonly DtmLogger _Logger;

        private readonly SignalProcessor _SignalProcessor;

        /// <summary>
        /// Drives the interaction controller below; Release moves it to the released state before
        /// anything else is released.
        /// </summary>
        private readonly InteractionControllerStateMachine _InteractionControllerStateMachine;

        /// <summary>
        /// Nested device model calls are started through this controller, and its outgoing
        /// connector carries the cancel call.
        /// </summary>
        private readonly InteractionController<InteractionControllerState> _InteractionController;

        private readonly StaticFunctionExecutionRouter _ExecutionRouter;

        private readonly StaticFunctionExecutionEngine _ExecutionEngine;

        /// <summary>
        /// The same instance is given to both the interaction controller and the execution engine.
        /// </summary>
        private readonly ConcurrentSignalController _ConcurrentSignalController;

        /// <summary>
        /// Not readonly because Release sets it to null. The handlers check IsValueCreated so that
        /// they never trigger loading themselves.
        /// </summary>
        private LazyReference<IDtmStaticFunction> _DeviceModelStaticFunction;

        /// <summary>
        /// Called with the diagnostic snapshot each time a deadlock is reported; it may be null.
        /// </summary>
        private Action<DtmDiagnosticInformation> _DeadlockDetectedAction;

        /// <summary>
        /// Newest snapshot at index 0. The list also serves as the lock that keeps snapshot taking
        /// and history copying consistent.
        /// </summary>
        private readonly List<CommonComponentState> _ExecutionHistory;

        /// <summary>
        /// Supplies the operation status for every snapshot and is passed to the device model's
        /// Initialize.
        /// </summary>
        private readonly DtmOperationManager _DtmOperationManager;

        /// <summary>
        /// Set by ProcessInitCall; the loader and Initialize use it.
        /// </summary>
        private string _DtmRootPath;

        /// <summary>
        /// Passed to the device model's Initialize and stamped on every diagnostic report.
        /// </summary>
        private Guid _DtmSystemTag;

        #endregion

        #region Internal properties

        /// <summary>
        /// Non-null only in component tests, where it replaces the custom code loaded from disk.
        /// </summary>
        internal IDtmStaticFunction TestDeviceModelDtmStaticFunction { get; private set; }

        internal ILogMessageWriter TestLogMessageWriter { get; private set; }

        #endregion

        #region Public properties

        public DeadlockDetector DeadlockDetector { get; private set; }

        /// <summary>
        /// Name of the manifest the loader reads from the DTM root path; the constructor sets the
        /// default. Changes only take effect before the lazy instance is created.
        /// </summary>
        public string ManifestFileName { get; set; }

        public DtmLogger DtmLogger
        {
            get
            {
                return _Logger;
            }
        }

        public StaticFunctionExecutionEngine ExecutionEngine
        {
            get
            {
                return _ExecutionEngine;
            }
        }

        public ConcurrentSignalController ConcurrentSignalController
        {
            get
            {
                return _ConcurrentSignalController;
            }
        }

        #endregion

        #region Constructor

        internal StaticFunctionManager(IDtmStaticFunction testDeviceModelDtmStaticFunction, ILogMessageWriter testLogMessageWriter)
        {
            // Assigned first so that the value is in place before any lazy load can read it.
            ManifestFileName = "DtmConfiguration.manifest";
            TestDeviceModelDtmStaticFunction = testDeviceModelDtmStaticFunction;
            TestLogMessageWriter = testLogMessageWriter;
            _IsComponentTestActivated = testDeviceModelDtmStaticFunction != null;

            // This scheduler goes only to the execution engine; the interaction controller gets
            // two separate thread pool schedulers of its own.
            var stateMachineFunctionScheduler = new DtmOperationThreadPoolScheduler();

            _ConcurrentSignalController = new ConcurrentSignalController();

            // Log output goes to the test writer when one is given, otherwise to the default
            // logger.
            _Logger = TestLogMessageWriter != null ? new DtmLogger(TestLogMessageWriter) : new DtmLogger();

            _ExecutionHistory = new List<CommonComponentState>();

            // The detector calls back DeadlockDetected when it suspects a deadlock and
            // UpdateExecutionHistory to record snapshots, so the history list must exist before
            // this line.
            DeadlockDetector = new DeadlockDetector(_Logger, DeadlockDetected, UpdateExecutionHistory);

            // Pointing the router at this manager closes the loop: IStaticFunction signals leaving
            // the controllers come back into Execute below.
            _ExecutionRouter = new StaticFunctionExecutionRouter(_Logger) { StaticFunctionManager = this };

            _InteractionControllerStateMachine = new InteractionControllerStateMachine(_Logger);

            _InteractionController = new InteractionController<InteractionControllerState>(_Logger,
                                                                                           "StaticFunctionManagerInteractionController",
                                                                                           _ConcurrentSignalController, DeadlockDetector,
                                                                                           new DtmOperationThreadPoolScheduler(),
                                                                                           new DtmOperationThreadPoolScheduler(),
                                                                                           _ExecutionRouter,
                                                                                           _InteractionControllerStateMachine);

            _ExecutionEngine = new StaticFunctionExecutionEngine(_Logger, _ConcurrentSignalController, DeadlockDetector,
                                                                 stateMachineFunctionScheduler,
                                                                 new StaticFunctionStateMachine(_Logger), _ExecutionRouter);

            _DtmOperationManager = new DtmOperationManager(_Logger, DeadlockDetector, false);

            _SignalProcessor = new SignalProcessor(_Logger, "StaticFunctionManager");

            // Handlers are registered before any signal can reach Execute, since Execute hands
            // every signal to this processor.
            ConfigureSignalProcessing();

            // Only a delegate is stored; nothing is loaded until Value is first read.
            _DeviceModelStaticFunction = new LazyReference<IDtmStaticFunction>(LazyDeviceModelStaticFunctionInitializer);

            _Logger.LogVerbose(this, "StaticFunctionManager created.");
        }

        #endregion

        #region Release method

        public void Release(Action swithExecutionEngineToReleasedState)
        {
            if (swithExecutionEngineToReleasedState == null)
            {
                throw new ArgumentNullException("swithExecutionEngineToReleasedState");
            }

            // The check runs before any component is torn down, while the engine still knows which
            // operations are running.
            _ExecutionEngine.CheckRunningOperations(this, "The IDtmStaticFunction.<Release> is executed, but some running operations are still available.");

            _InteractionControllerStateMachine.DoTransition(InternalSignal.Core.ReleaseInteractionController);

            _DtmOperationManager.Release();
            // The operation manager and the interaction controller are released before the engine
            // is switched to the released state.
            _InteractionController.Release();

            // The caller switches the engine to its released state; the engine's own Release
            // follows only afterwards.
            swithExecutionEngineToReleasedState();

            _ExecutionEngine.Release();

            // The detector and the logger go last, after every component that was given them has
            // been released.
            DeadlockDetector.Dispose();

            _Logger.Close();

            // Drops the device model reference, so the loaded instance is no longer held by this
            // manager.
            _DeviceModelStaticFunction = null;
        }

        #endregion

        #region ISignalConnector members

        public void Execute(SignalExecutionContainer signalExecutionContainer)
        {
            if (signalExecutionContainer == null)
            {
                throw new ArgumentNullException("signalExecutionContainer");
            }

            // Begin-execute and begin-release take the asynchronous path because they wait for
            // device model callbacks. Cancel, end-release and init are handled synchronously
            // through Execute.
            if ((signalExecutionContainer.Signal.Type == FdtSignal.Dtm.IStaticFunction.BeginExecute) ||
                (signalExecutionContainer.Signal.Type == FdtSignal.Dtm.IStaticFunction.Release.Begin))
            {
                _SignalProcessor.StartAsynchronousSignalProcessing(signalExecutionContainer.Signal.Identifier, signalExecutionContainer, false);
            }
            else
            {
                _SignalProcessor.StartSynchronousSignalProcessing(signalExecutionContainer.Signal.Identifier, signalExecutionContainer);
            }
        }

        #endregion

        #region Callback methods

        /// <summary>
        /// Each of the five IStaticFunction signal types is mapped to exactly one handler; a type
        /// missing here has no processing action.
        /// </summary>
        private void ConfigureSignalProcessing()
        {
            _SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IStaticFunction.BeginExecute, ProcessBeginExecuteCall);
            _SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IStaticFunction.CancelExecute, ProcessCancelExecuteCall);
            _SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IStaticFunction.Release.Begin, ProcessBeginReleaseCall);
            _SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IStaticFunction.Release.End, ProcessEndReleaseCall);
            _SignalProcessor.RegisterProcessingAction(FdtSignal.Dtm.IStaticFunction.Init, ProcessInitCall);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Runs at most once, on the first read of _DeviceModelStaticFunction.Value. In test mode
        /// it returns the injected instance; otherwise it loads the provider through
        /// CustomCodeLoader. It then applies the manifest's deadlock timeout to that instance. Any
        /// failure during creation, casting or the timeout setup is wrapped in an operation-failed
        /// exception that names the DTM root path.
        /// </summary>
        private IDtmStaticFunction LazyDeviceModelStaticFunctionInitializer()
        {
            if (_IsComponentTestActivated)
            {
                _Logger.LogInfo(this, "Custom code StaticFunctionProvider initialized with a test instance.");

                return TestDeviceModelDtmStaticFunction;
            }

            // The same local copy feeds both the loader and the error message, so the reported
            // path is always the one that was tried.
            var dtmRootPath = _DtmRootPath;
            var customCodeLoader = new CustomCodeLoader(_Logger, dtmRootPath, ManifestFileName, null);

            try
            {
                var staticFunction = (IDtmStaticFunction)customCodeLoader.CreateStaticFunctionProvider();

                _Logger.LogInfo(this, "Custom code StaticFunctionProvider loaded successfully.");

                // The detector gets a per-instance interval taken from this instance's manifest
                // entry.
                DeadlockDetector.SetCustomCodeDeadlockDetectionInterval(staticFunction,
                                                                        customCodeLoader.Manifest.DeadlockDetectionTimeout);

                return staticFunction;
            }
            catch (Exception exception)
            {
                throw ExceptionFactory.FdtOperationFailedException(this, _Logger, exception,
                                                                   "Failed to create instance of custom code StaticFunctionProvider component. " +
                                                                   "DTM root path={0}", dtmRootPath);
            }
        }

        #endregion

        #region Deadlock handling

        public void DeadlockDetected()
        {
            // The snapshot is taken before logging, so the report shows the state at the time of
            // detection.
            var info = GetDtmDiagnosticInformation();

            _Logger.LogWarning(this, "Possible Deadlock detected!");
            _Logger.LogWarning(this, info.ToString());

            // If this method throws an exception, the application might crash
            try
            {
                // _DeadlockDetectedAction is set by ProcessInitCall to the custom code's PossibleDeadlockDetected.
                if (_DeadlockDetectedAction != null)
                {
                    _DeadlockDetectedAction(info);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Builds a snapshot of the current state together with a copy of the history under the
        /// history lock. A concurrent UpdateExecutionHistory therefore cannot change the list while
        /// it is being copied. The input signal and lifetime manager parts are filled with new,
        /// default-constructed information objects.
        /// </summary>
        public DtmDiagnosticInformation GetDtmDiagnosticInformation()
        {
            lock (_ExecutionHistory)
            {
                var interactionControllerState = _InteractionController.GetCurrentState();
                var executionInteractionControllerState = _ExecutionEngine.GetCurrentState();

                var inputSignalInteractionControllerState = new InteractionControllerInformation();

                var lifetimeManagerInteractionControllerState = new LifetimeManagerInformation(new InteractionControllerInformation(),
                                                                                               new InteractionControllerInformation());
                var dtmOperationStatus = _DtmOperationManager.GetCurrentStatus();
                var currentState = new CommonComponentState(DateTime.Now, dtmOperationStatus, executionInteractionControllerState, lifetimeManagerInteractionControllerState,
                                                            inputSignalInteractionControllerState, interactionControllerState);

                // The history is passed as a new list, so later snapshots inserted into
                // _ExecutionHistory do not appear in a report already returned.
                var info = new DtmDiagnosticInformation(_DtmSystemTag, null, string.Empty, currentState,
                                                        new List<CommonComponentState>(_ExecutionHistory));
                return info;
            }
        }

        /// <summary>
        /// Called by the deadlock detector; it builds the same kind of snapshot as
        /// GetDtmDiagnosticInformation and puts it at the front of the history.
        /// </summary>
        private void UpdateExecutionHistory()
        {
            lock (_ExecutionHistory)
            {
                var interactionControllerState = _InteractionController.GetCurrentState();
                var executionInteractionControllerState = _ExecutionEngine.GetCurrentState();

                var lifetimeManagerInteractionControllerState = new LifetimeManagerInformation(new InteractionControllerInformation(),
                                                                                               new InteractionControllerInformation());

                var inputSignalInteractionControllerState = new InteractionControllerInformation();

                var dtmOperationStatus = _DtmOperationManager.GetCurrentStatus();
                var currentState = new CommonComponentState(DateTime.Now, dtmOperationStatus, executionInteractionControllerState, 
                                                            lifetimeManagerInteractionControllerState,
                                                            inputSignalInteractionControllerState, interactionControllerState);

                // Inserts happen here one at a time, so checking for equality keeps the count at
                // no more than 50. With 50 entries, the entry at index 49 (the oldest) is removed,
                // the new one goes to index 0, and the count stays at 50.
                if (_ExecutionHistory.Count == MaxHistorySize)
                {
                    _ExecutionHistory.RemoveAt(_ExecutionHistory.Count - 1);
                }

                _ExecutionHistory.Insert(0, currentState);
            }
        }

        #endregion

        #region Methods for callback processing

        /// <summary>
        /// Starts a nested asynchronous BeginExecute on the device model, using three delegates
        /// that run in order: a precheck, the begin call and the end handler. The local
        /// deviceModelStaticFunction is assigned in the precheck and read by the other two
        /// delegates, so the precheck must run first. The incoming signal's result is set only in
        /// the end handler, after the device model completes.
        /// </summary>
        private void ProcessBeginExecuteCall(ISignal processingSignal)
        {
            var fdtStaticFunctionBeginExecute = FdtSignal.Dtm.IStaticFunction.BeginExecute.Cast(processingSignal);

            var functionId = fdtStaticFunctionBeginExecute.Parameters.FunctionId;
            var functionArguments = fdtStaticFunctionBeginExecute.Parameters.Parameters;

            IDtmStaticFunction deviceModelStaticFunction = null;

            _SignalProcessor.StartNestedAsyncSignal<DeviceModel.IDtmStaticFunction>(DeviceModel.IDtmStaticFunction.BeginExecute, fdtStaticFunctionBeginExecute,
                                                                        _Logger, _InteractionController,
                                                                        () =>
                                                                            {
                                                                                // The precheck never creates the instance; it has to
                                                                                // exist already, otherwise execution fails.
                                                                                if (_DeviceModelStaticFunction.IsValueCreated == false)
                                                                                {
                                                                                    throw ExceptionFactory.FdtOperationFailedException(this, _Logger, "Device model doesn't provide a static function interface. " +
                                                                                                                                                      "Executing static functions is not possible.");
                                                                                }

                                                                                deviceModelStaticFunction = _DeviceModelStaticFunction.Value;

                                                                                // Null and empty argument lists are both rejected. A
                                                                                // list holding one item passes this check and then
                                                                                // goes through Verify.
                                                                                if (functionArguments == null || (functionArguments.Any() == false))
                                                                                {
                                                                                    throw ExceptionFactory.FdtOperationFailedException(this, _Logger,
                                                                                                                                        "Failed to process IStaticFunction.<Execute> call. " +
                                                                                                                                        "Function arguments is null or an empty list.");
                                                                                }

                                                                                functionArguments.Verify();
                                                                            },
                                                                        (progressCallback, asyncCallback) =>
                                                                        deviceModelStaticFunction.BeginExecute(functionId, functionArguments,
                                                                                                               progressCallback,
                                                                                                               asyncCallback, null),
                                                                        asyncResult =>
                                                                            {
                                                                                var functionResult = deviceModelStaticFunction.EndExecute(asyncResult);

                                                                                if (functionResult == null)
                                                                                {
                                                                                    throw ExceptionFactory.FdtOperationFailedException(this, _Logger,
                                                                                                                                        "Failed to process IStaticFunction.<Execute> call. " +
                                                                                                                                        "Function result is missing.");
                                                                                }

                                                                                // A null ResultParameters is accepted, but a
                                                                                // non-null empty list is rejected. For example, a
                                                                                // result with zero parameters fails here, while a
                                                                                // result with no parameter list at all goes on to
                                                                                // Verify.
                                                                                if ((functionResult.ResultParameters != null) && (functionResult.ResultParameters.Any() == false))
                                                                                {
                                                                                    throw ExceptionFactory.FdtOperationFailedException(this, _Logger,
                                                                                                                                        "Failed to process IStaticFunction.<Execute> call. " +
                                                                                                                                        "Result parameters is an empty list.");
                                                                                }

                                                                                functionResult.Verify();

                                                                                // The result is set only after all checks pass, so
                                                                                // an invalid result never reaches the caller.
                                                                                fdtStaticFunctionBeginExecute.SetExecutionResult(functionResult);
                                                                            });
        }

        /// <summary>
        /// Cancels the nested execute started for the signal named in CancellingSignal by calling
        /// the device model's CancelExecute with that operation's async result. The cancel call
        /// goes out through the interaction controller's outgoing connector.
        /// </summary>
        private void ProcessCancelExecuteCall(ISignal processingSignal)
        {
            var fdtStaticFunctionCancelExecute = FdtSignal.Dtm.IStaticFunction.CancelExecute.Cast(processingSignal);
            // The check comes before any access to Value, so cancelling can never cause the custom
            // code to load.
            if (_DeviceModelStaticFunction.IsValueCreated == false)
            {
                throw ExceptionFactory.FdtCancelFailedException(this, _Logger, "Device model doesn't provide a static function interface. " +
                                                                               "Cancellation of static function is not possible.");
            }

            _SignalProcessor.CancelNestedOperation(fdtStaticFunctionCancelExecute.Parameters.CancellingSignal,
                                                   asyncResult =>
                                                   DeviceModel.IDtmStaticFunction.CancelExecute.Execute(() => _DeviceModelStaticFunction.Value.CancelExecute(asyncResult), 
                                                                                            _Logger, _InteractionController.OutgoingSignalConnector,
                                                                                            null, true));

            // The cancel signal itself completes once the cancel request has been passed on; its
            // result is void.
            fdtStaticFunctionCancelExecute.SetExecutionResult(VoidSignalResult.Value);
        }

        /// <summary>
        /// Releases the device model only if it was created. Otherwise the signal is marked as
        /// begun, given a void result and marked as ended on the spot, because reading Value here
        /// would load custom code just to release it.
        /// </summary>
        private void ProcessBeginReleaseCall(ISignal processingSignal)
        {
            var fdtStaticFunctionRelease = FdtSignal.Dtm.IStaticFunction.Release.Begin.Cast(processingSignal);

            if (_DeviceModelStaticFunction.IsValueCreated)
            {
                // No precheck delegate is passed, because the created instance was confirmed just
                // above.
                _SignalProcessor.StartNestedAsyncSignal<DeviceModel.IDtmStaticFunction>(DeviceModel.IDtmStaticFunction.BeginRelease, fdtStaticFunctionRelease,
                                                                            _Logger, _InteractionController, null,
                                                                            (progressCallback, asyncCallback) => _DeviceModelStaticFunction.Value.BeginRelease(progressCallback, asyncCallback, null),
                                                                            asyncResult =>
                                                                                {
                                                                                    // EndRelease runs before the result is set, so the
                                                                                    // signal only completes after the device model has
                                                                                    // finished releasing.
                                                                                    _DeviceModelStaticFunction.Value.EndRelease(asyncResult);

                                                                                    fdtStaticFunctionRelease.SetExecutionResult(VoidSignalResult.Value);
                                                                                });
            }
            else
            {
                _SignalProcessor.BeginProcessSignal(fdtStaticFunctionRelease.Identifier);
                fdtStaticFunctionRelease.SetExecutionResult(VoidSignalResult.Value);
                _SignalProcessor.EndProcessSignal(fdtStaticFunctionRelease.Identifier);
            }
        }

        private void ProcessEndReleaseCall(ISignal processingSignal)
        {
            // Completes the end-release signal with a void result and does nothing else.
            FdtSignal.Dtm.IStaticFunction.Release.End.Cast(processingSignal).SetExecutionResult(VoidSignalResult.Value);
        }

        #endregion

        #region Temporale methoden

        /// <summary>
        /// The both arguments for the method Initialize are implemented.
        /// But the RCF doesn't support these and the DTM can't use the memory mapped file
        /// for logging because this messes up the IPC interface.
        /// </summary>
        private void InitializeDeviceModelStaticFunction()
        {
            // Reading Value here runs the lazy initializer if nothing has read it yet, so this is
            // where custom code gets loaded; _DtmRootPath must be set before this call.
            _DeviceModelStaticFunction.Value.Initialize(_DtmSystemTag, _DtmRootPath, _Logger.CustomCodeLogger, 
                                                        _DtmOperationManager);
        }

        #endregion
    }
}
